/*
 * Creates one ConditionItem for each value of enum T, in Enum.GetValues order; GetItem looks items
 * up by that array position, not by enum value.
 */
using System;
using System.Collections.Generic;

public class ConditionItemSet<T> where T : struct
{
	public ConditionItemSet()
	{
		var entities = Enum.GetValues(typeof(T));
		_items = new ConditionItem<T>[entities.Length];
		for (int i = 0; i < entities.Length; i++)
		{
			_items[i] = new ConditionItem<T>((T)entities.GetValue(i));
		}
	}

	public IEnumerable<ConditionItem<T>> Items
	{
		get
		{
			return _items;
		}
	}

	public ConditionItem<T> GetItem(int idx)
	{
		return _items[idx];
	}

	readonly ConditionItem<T>[] _items;
}
