/*
 * Sizes and layers the sprites of an inventory slot cursor from Width, Height and Depth, and
 * switches between a highlighted look and a plain look. Refresh runs on enable and must be called
 * again after any public field changes.
 */
using UnityEngine;

public class SlotCursor : MonoBehaviour {

	public UISprite Frame;
	public UISprite Border;
	public UISprite Cursor;
	public UISprite AddSprite;
	public UISprite AddSpriteGlow;

	public int Width = 120;
	public int Height = 120;
	public int Depth;
	public bool Highlight;

	protected void OnEnable()
	{
		Refresh();
	}

	public void Refresh()
	{
		Frame.width = Width;
		Frame.height = Height;
		Frame.depth = Depth;

		// Border is 20 larger in each dimension, 10 per side, and is drawn 101 depths above Frame,
		// just under Cursor at +102.
		Border.width = Width + 20;
		Border.height = Height + 20;
		Border.depth = Depth + 101;

		// Cursor의 평소 높이는 약 8px인데, 선택시는 높이가 16px이라서 생기는 문제인 듯.
		Utility.SetLocalPositionY(Cursor.transform, Height / 2 - 4);
		Cursor.depth = Depth + 102;

		AddSprite.depth = Depth + 1;
		AddSpriteGlow.depth = Depth + 2;

		if (Highlight)
		{
			Border.gameObject.SetActive(true);
			Cursor.gameObject.SetActive(true);
			AddSprite.gameObject.SetActive(false);
			AddSpriteGlow.gameObject.SetActive(true);
		}
		else
		{
			Border.gameObject.SetActive(false);
			Cursor.gameObject.SetActive(false);
			AddSprite.gameObject.SetActive(true);
			AddSpriteGlow.gameObject.SetActive(false);
		}
	}

}
