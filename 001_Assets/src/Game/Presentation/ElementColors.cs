/*
 * Maps each element and awakening grade to a fixed colour and wraps its localised name in NGUI
 * colour markup built from that colour. The element tag texts reuse the coloured element name. Any
 * value the switches do not list is drawn white.
 */
using Core.Utility;
using GameCommon.Data;
using UnityEngine;

// The colours the client gives elements and awakening grades, and their texts in those colours
// (NGUI "[rrggbb]text[-]"); the endless tag buff of an element.
public static class ElementColors
{
    public static Color GetColor(this CharacterElement element)
    {
        switch (element)
        {
            // Channels are 0–1 floats with alpha 1. Colored turns them into the two-digit hex of
            // the markup.
            case CharacterElement.Neutral: return new Color(0.85f, 0.85f, 0.85f);
            case CharacterElement.Fire: return new Color(1f, 0.38f, 0.25f);
            case CharacterElement.Water: return new Color(0.3f, 0.62f, 1f);
            case CharacterElement.Wood: return new Color(0.38f, 0.85f, 0.3f);
            case CharacterElement.Earth: return new Color(0.86f, 0.66f, 0.3f);
            case CharacterElement.Dark: return new Color(0.65f, 0.42f, 0.9f);
            case CharacterElement.Holy: return new Color(1f, 0.95f, 0.55f);
            // Any element without a case here falls back to white, so its markup is
            // "[FFFFFF]…[-]".
            default: return Color.white;
        }
    }

    public static string ToColoredLocaleString(this CharacterElement element)
    {
        return Colored(element.GetColor(), element.ToLocaleString());
    }

    public static Color GetColor(this AwakeningGrade grade)
    {
        switch (grade)
        {
            // Only these three grades have a colour. Every other grade, including the lowest, is
            // white.
            case AwakeningGrade.Valuable: return new Color(0.45f, 0.9f, 0.35f);
            case AwakeningGrade.Rare: return new Color(0.35f, 0.65f, 1f);
            case AwakeningGrade.Legend: return new Color(1f, 0.6f, 0.1f);
            default: return Color.white;
        }
    }

    public static string ToColoredLocaleString(this AwakeningGrade grade)
    {
        return Colored(grade.GetColor(), grade.ToLocaleString());
    }

    // The team buff an endless tag of a leader of the element brings.
    public static string GetTagName(this CharacterElement element)
    {
        // The element's name is already coloured, so the tag name carries the element's markup
        // inside it.
        return Nls.Format("{0} 태그", element.ToColoredLocaleString());
    }

    public static string GetTagDescription(this CharacterElement element)
    {
        return Nls.Format("{0} 속성 몬스터에게 주는 피해 증가", Nls.Str(element.GetControllingElement()));
    }

    static string Colored(Color color, string text)
    {
        // Converting to Color32 gives 0–255 bytes, so white becomes FF, FF, FF. Alpha is dropped
        // from the markup.
        Color32 c = color;
        // "[-]" closes the colour, so text that follows returns to the label's own colour.
        return string.Format("[{0:X2}{1:X2}{2:X2}]{3}[-]", c.r, c.g, c.b, text);
    }
}
