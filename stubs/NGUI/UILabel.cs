// Stand-in for NGUI's UILabel: keeps its text and style; draws nothing. The text is what the Player shows.
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }

    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    public Effect effectStyle = Effect.None;
    public Color effectColor = new Color(0f, 0f, 0f, 1f);
    public Vector2 effectDistance = new Vector2(1f, 1f);
    public Overflow overflowMethod = Overflow.ShrinkContent;
    public bool applyGradient;
    public Color gradientTop = new Color(1f, 1f, 1f, 1f);
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f, 1f);
    public FontStyle fontStyle = FontStyle.Normal;
    public int spacingX;
    public int spacingY;
    public UnityEngine.Object ambigiousFont;

    [SerializeField] private string mText = "";
    [SerializeField] private int mFontSize = 16;

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; mChanged = true; }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = Mathf.Clamp(value, 0, 256); mChanged = true; }
    }

    // No font metrics here: the text is never wrapped or shortened.
    public string processedText
    {
        get { return mText; }
    }

    // Estimated from the visible characters: half the font size per character, one font size per line.
    public Vector2 printedSize
    {
        get
        {
            var lines = StripSymbols(mText).Split('\n');
            int longest = 0;
            foreach (var line in lines)
            {
                longest = Mathf.Max(longest, line.Length);
            }
            return new Vector2(longest * (mFontSize * 0.5f + spacingX), lines.Length * (mFontSize + spacingY));
        }
    }

    /// <summary>
    /// Here characterIndex counts visible characters only, tags skipped; in NGUI it indexes the
    /// processed text, tags included. For example, with "[url=a]hi[/url]", index 0 skips the
    /// seven-character tag, sets url to "a", lands on 'h' and returns "a", while index 2 runs past
    /// "[/url]" and gives null.
    /// </summary>
    public string GetUrlAtCharacterIndex(int characterIndex)
    {
        string url = null;
        int visible = 0;
        for (int i = 0; i < mText.Length;)
        {
            int end = SymbolEnd(mText, i);
            if (end > i)
            {
                var symbol = mText.Substring(i + 1, end - i - 2);
                if (symbol.StartsWith("url="))
                {
                    url = symbol.Substring(4);
                }
                else if (symbol == "/url")
                {
                    url = null;
                }
                i = end;
                continue;
            }
            if (visible == characterIndex)
            {
                return url;
            }
            visible++;
            i++;
        }
        return null;
    }

    // Without glyph positions any point on the label stands for its first link.
    public string GetUrlAtPosition(Vector3 worldPos)
    {
        int start = mText.IndexOf("[url=");
        if (start < 0)
        {
            return null;
        }
        int end = mText.IndexOf(']', start);
        return end < 0 ? null : mText.Substring(start + 5, end - start - 5);
    }

    private static string StripSymbols(string text)
    {
        var sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length;)
        {
            int end = SymbolEnd(text, i);
            if (end > i)
            {
                i = end;
                continue;
            }
            sb.Append(text[i++]);
        }
        return sb.ToString();
    }

    // End index (exclusive) of the BBCode tag starting at i, or i when there is none.
    private static int SymbolEnd(string text, int i)
    {
        if (text[i] != '[')
        {
            return i;
        }
        int close = text.IndexOf(']', i + 1);
        if (close < 0)
        {
            return i;
        }
        var symbol = text.Substring(i + 1, close - i - 1);
        if (symbol == "-" || symbol == "b" || symbol == "/b" || symbol == "i" || symbol == "/i" || symbol == "u" || symbol == "/u"
            || symbol == "s" || symbol == "/s" || symbol == "c" || symbol == "/c" || symbol == "sub" || symbol == "/sub"
            || symbol == "sup" || symbol == "/sup" || symbol == "/url" || symbol.StartsWith("url=") || IsColor(symbol))
        {
            return close + 1;
        }
        return i;
    }

    private static bool IsColor(string symbol)
    {
        if (symbol.Length != 6 && symbol.Length != 8)
        {
            return false;
        }
        foreach (char c in symbol)
        {
            if (!System.Uri.IsHexDigit(c))
            {
                return false;
            }
        }
        return true;
    }
}
