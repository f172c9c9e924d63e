/*
 * Fills one result row. The CharacterId setter shows the grade as active stars and sets the name,
 * and the Count setter appends the count to that name text, so CharacterId has to be set first.
 */
using Core.Utility;
using TemplateTable;
using GameCommon.Data;
using UnityEngine;

public class DevGachaResult_CharacterInfo : MonoBehaviour
{
	public GameObject[] Stars;
	public UILabel CharacterNameLabel;

	public int CharacterId
	{
		set
		{
			var character = Character.Table.TryGet(value);
			// An unknown id leaves the stars and label untouched, and a later Count still appends
			// to the old text.
			if (character == null)
			{
				return;
			}

			for (int i = 0; i < Stars.Length; ++i)
			{
				Stars[i].gameObject.SetActive(i < character.Grade);
			}

			CharacterNameLabel.text = character.Name;
		}
	}

	public int Count
	{
		set
		{
			CharacterNameLabel.text += ": " + Nls.Format("{0}개", value);
		}
	}
}
