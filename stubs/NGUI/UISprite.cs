// Stand-in for NGUI's UIBasicSprite, UISprite, UITexture, UI2DSprite, UI2DSpriteAnimation, UIAtlas, UISpriteData and UIFont:
// they keep their state (sprite name, fill, atlas, texture); nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    [SerializeField] protected float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); mChanged = true; }
    }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] private string mSpriteName;
    [SerializeField] private UIAtlas mAtlas;

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; mChanged = true; }
    }

    // A sprite without an atlas (no art here) uses the blank atlas.
    public UIAtlas atlas
    {
        get { return mAtlas ?? UIAtlas.blank; }
        set { mAtlas = value; mChanged = true; }
    }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] private Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; mChanged = true; }
    }

    public override void MakePixelPerfect()
    {
        if (mTexture != null)
        {
            width = mTexture.width;
            height = mTexture.height;
        }
    }
}

public class UI2DSprite : UIBasicSprite
{
}

public class UI2DSpriteAnimation : MonoBehaviour
{
}

public class UISpriteData
{
    public string name;
    public int x, y, width, height;
}

// An atlas with no sprite list is the placeholder for missing art: it answers every name with a blank sprite.
public class UIAtlas
{
    public static readonly UIAtlas blank = new UIAtlas();

    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        if (spriteList.Count == 0)
        {
            return new UISpriteData { name = name };
        }
        return spriteList.Find(s => s.name == name);
    }
}

public class UIFont : MonoBehaviour
{
}
