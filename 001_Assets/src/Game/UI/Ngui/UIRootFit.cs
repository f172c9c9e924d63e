using UnityEngine;

public enum UiFitModeType
{
    Complete,
    WidthOverflow,
    HeightOverflow,
}

// Fits the UI root to the screen: the BaseWidth x BaseHeight layout keeps its aspect and the rest of the screen is
// letter-boxed, the bars filled with LetterBoxColor or LetterBoxTexture (LetterBoxVerticalFillMode says which).
public class UIRootFit : MonoBehaviour
{
    public enum LetterBoxFillType
    {
        Color,
        Texture,
    }

    public int BaseWidth = 1280;
    public int BaseHeight = 720;
    public Color LetterBoxColor = Color.black;
    public Texture2D LetterBoxTexture;
    public LetterBoxFillType LetterBoxVerticalFillMode = LetterBoxFillType.Color;

    public UiFitInfo FitInfo { get; private set; }

    protected void Start()
    {
        Fit();
    }

    public void Fit()
    {
        FitInfo = UiUtility.GetUiFitInfo(BaseWidth, BaseHeight);
        var root = GetComponent<UIRoot>();
        if (root != null)
        {
            root.manualHeight = FitInfo.AffectedHeight;
        }
    }
}
