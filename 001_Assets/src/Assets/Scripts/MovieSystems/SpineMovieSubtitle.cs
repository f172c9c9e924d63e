/*
 * Defines subtitle records with an optional style and outline, plus a lazily loaded static table
 * of subtitles keyed by Id. The table is read from the game data file on first access, and Reset
 * drops it so the next access reloads it. When the loaded data includes a translation part, each
 * non-empty Text is replaced by its translated string.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using UnityEngine;

public class SpineMovieSubtitleOutline
{
	public float Width;

	public Color Color;
}
public class SpineMovieSubtitleStyle
{
	public int FontSize;

	/// <summary>
	/// Colors are on a 0–255 scale; SetSubtitle divides them by 255.
	/// </summary>
	public Color FontColor;

	public SpineMovieSubtitleOutline Outline;
}
public class SpineMovieSubtitle
{
	public enum SpineMovieType
	{
		Intro = 1,
		TutorialClear
	}

	public int Id;

	public SpineMovieType Type;

	/// <summary>
	/// Seconds on the movie's subtitle clock, which runs across all clips.
	/// </summary>
	public float Time;

	public float Duration;

	public string Text;

	/// <summary>
	/// When null, the game settings' default style is used.
	/// </summary>
	public SpineMovieSubtitleStyle Style;

	private static Dictionary<int, SpineMovieSubtitle> _table;

	public static Dictionary<int, SpineMovieSubtitle> Table => _table ?? (_table = LoadFromResource());

	public static void Reset()
	{
		_table = null;
	}

	private static Dictionary<int, SpineMovieSubtitle> LoadFromResource(string postfix = null)
	{
		System.Tuple<object, object> tuple = ResourceManager.LoadGameDataFile("SpineMovieSubtitle", withConv: true, "Data_", string.Empty, postfix);
		if (tuple != null)
		{
			List<SpineMovieSubtitle> list = JsonHelper.DeserializeObjectFromData<SpineMovieSubtitle[]>(tuple.Item1, JsonUnityHelper.DeserializerSettings).ToList();
			Dictionary<int, SpineMovieSubtitle> dictionary = new Dictionary<int, SpineMovieSubtitle>();
			foreach (SpineMovieSubtitle item in list)
			{
				// A duplicate Id keeps the later entry.
				dictionary[item.Id] = item;
			}
			if (tuple.Item2 != null)
			{
				TranslationTable translationTable = JsonHelper.DeserializeObjectFromData<TranslationTable>(tuple.Item2, JsonUnityHelper.DeserializerSettings);
				{
					// The dictionary holds these same objects, so translating the list also
					// updates the table.
					foreach (SpineMovieSubtitle subtitle in list)
					{
						if (!string.IsNullOrEmpty(subtitle.Text))
						{
							subtitle.Text = translationTable.Str(subtitle.Text);
						}
					}
					return dictionary;
				}
			}
			return dictionary;
		}
		// Missing data yields an empty table, so movies play with no subtitles.
		return new Dictionary<int, SpineMovieSubtitle>();
	}
}
