/*
 * Chooses class and element sprites and tint for a character or leader skill, laid out according
 * to Style, then resizes them. SetIcon(LeaderSkill) reduces a skill to its first target class and
 * first target element and hands them to the three-argument SetIcon. That overload picks sprite
 * names by whether a class is present and by Style, and always ends in AdjustSize. Style,
 * ClassIcon and ElementIcon must be set before any SetIcon call.
 */
using System.Collections.Generic;
using GameCommon.Data;
using UnityEngine;

public class ClassElementIcon : MonoBehaviour
{
    public enum IconStyle
    {
        Small = 1,
        Large,
        Lobby,
        Loading,
        [System.ComponentModel.Description("파티정보 다이얼로그")]
        CharacterTeam,
        DetailDialog,
    }

    /// <summary>
    /// 클래스 엘레먼트 아이콘이 표시될 위치
    /// </summary>
    public IconStyle Style;

    public UISprite ClassIcon;
    public UISprite ElementIcon;
	public UISprite SubClassIcon;       // 듀얼버프 지원 관련 (엑셀 파싱 리스트의 가장 처음 클래스 다음 항목을 2번째 아이콘으로 보여준다)
	public UISprite SubElementIcon;     // 듀얼버프 지원 관련

	/// <summary>
	/// Returns the first item from inside the first loop pass, or default when the sequence is
	/// empty, without using LINQ.
	/// </summary>
	private static TSource AotFirstOrDefault<TSource>(IEnumerable<TSource> source)
	{
		foreach (var item in source)
			return item;

		return default(TSource);
	}

	public void SetIcon(LeaderSkill s)
	{
		if (s != null)
		{
			// A skill with neither target list skips the three-argument overload: the class icon
			// is hidden and the generic leader skill sprite with index 1 is shown.
			if (s.TargetClasses == null && s.TargetElements == null)
			{
				ClassIcon.gameObject.SetActive(false);
				ElementIcon.spriteName = string.Format("CharacterInfo_LeaderSkill{0}", 1);
				AdjustSize();
			}
			else
			{
				// Only the first target class and the first element are shown. A null list yields
				// default, which the three-argument overload reads as "no class".
				CharacterClass c1 = s.TargetClasses != null ? AotFirstOrDefault<CharacterClass>(s.TargetClasses) : default(CharacterClass);
				CharacterElement e = s.TargetElements != null ? AotFirstOrDefault<CharacterElement>(s.TargetElements) : default(CharacterElement);
				SetIcon(c1, default(CharacterClass), e);
			}
		}
		else
		{
			// A null skill passes all defaults, so the class icon is hidden and the element sprite
			// is built from the default element value.
			SetIcon(default(CharacterClass), default(CharacterClass), default(CharacterElement));
		}
	}

	public void SetIcon(CharacterClass c1, CharacterClass c2, CharacterElement e)
    {
        // The default class value means "no class", so only the element is shown.
        if (c1 != default(CharacterClass))
        {
            ClassIcon.gameObject.SetActive(true);
            switch (Style)
            {
                case IconStyle.Small:
                case IconStyle.Large:
				case IconStyle.Loading:
				case IconStyle.DetailDialog:
                    ClassIcon.spriteName = string.Format("CharacterInfo_Class{0}", (int) c1);
                    ElementIcon.spriteName = "CharacterInfo_Element_Stroke";
                    // A default element falls back to a white tint.
                    ElementIcon.color = e != default(CharacterElement) ? e.GetColor() : Color.white;
                    break;
                case IconStyle.Lobby:
					// Sub icons are null-checked only in the single-class branch. The dual branch
					// requires SubClassIcon and SubElementIcon to be assigned.
					if (c2 == default(CharacterClass))
					{
						ClassIcon.spriteName = string.Format("CharacterClass{0}", (int) c1);
						if (SubClassIcon != null) SubClassIcon.gameObject.SetActive(false);
						if (SubElementIcon != null) SubElementIcon.gameObject.SetActive(false);
						ElementIcon.spriteName = "CharacterElement";
						ElementIcon.color = e.GetColor();
					}
					else
					{
						ClassIcon.spriteName = string.Format("CharacterClass{0}", (int) c1);
						ElementIcon.spriteName = "CharacterElement_MultiClass";
						ElementIcon.color = e != default(CharacterElement) ? e.GetColor() : Color.white;
						SubClassIcon.gameObject.SetActive(true);
						// For example, a second class with value 3 gives "CharacterClass3".
						SubClassIcon.spriteName = string.Format("CharacterClass{0}", (int)c2);
						SubElementIcon.gameObject.SetActive(true);
						SubElementIcon.spriteName = "CharacterElement";
						SubElementIcon.color = e != default(CharacterElement) ? e.GetColor() : Color.white;
					}
                    break;
            }
        }
        else
        {
            ClassIcon.gameObject.SetActive(false);
            switch (Style)
            {
                case IconStyle.Small:
                case IconStyle.Large:
				case IconStyle.Loading:
				case IconStyle.DetailDialog:
                    // 조합형에서는 단일 속성아이콘을 사용한다.
                    ElementIcon.spriteName = string.Format("CharacterInfo_Element{0}_Icon", (int)e);
                    ElementIcon.color = Color.white;
                    break;
                case IconStyle.Lobby:
                    ElementIcon.spriteName = "CharacterElement";
                    ElementIcon.color = e.GetColor();
                    if (SubClassIcon != null) SubClassIcon.gameObject.SetActive(false);
                    if (SubElementIcon != null) SubElementIcon.gameObject.SetActive(false);
                    break;
            }
        }
        // Runs after the sprite names change, so sizing uses the new sprites.
        AdjustSize();
    }

    /// <summary>
    /// Each sprite is first made pixel-perfect and then scaled by Style: Small uses 0.76, Loading
    /// uses 1.24, and Large, DetailDialog and Lobby use 1.
    /// </summary>
    void AdjustSize()
    {
        ClassIcon.MakePixelPerfect();
        ElementIcon.MakePixelPerfect();

        switch (Style)
        {
            case IconStyle.Small:
                ClassIcon.transform.localScale = new Vector3(0.76f, 0.76f, 0.76f);
                ElementIcon.transform.localScale = new Vector3(0.76f, 0.76f, 0.76f);
                break;
            case IconStyle.Large:
			case IconStyle.DetailDialog:
                ClassIcon.transform.localScale = Vector3.one;
                ElementIcon.transform.localScale = Vector3.one;
                break;
            case IconStyle.Lobby:
                ClassIcon.transform.localScale = Vector3.one;
                ElementIcon.transform.localScale = Vector3.one;
                break;
            case IconStyle.Loading:
                ClassIcon.transform.localScale = new Vector3(1.24f, 1.24f, 1.24f);
                ElementIcon.transform.localScale = new Vector3(1.24f, 1.24f, 1.24f);
                break;
        }
    }
}
