// Stand-in for 2D Toolkit (tk2dBaseSprite, tk2dSprite, tk2dTextMesh, tk2dUIProgressBar): keeps sprite, text,
// color, scale and progress values; draws nothing.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    string _spriteName;

    public Color color { get; set; } = Color.white;
    public Vector3 scale { get; set; } = Vector3.one;

    public void SetSprite(string spriteName)
    {
        _spriteName = spriteName;
    }

    public void MakePixelPerfect()
    {
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text { get; set; } = "";
    public Color color { get; set; } = Color.white;
}

public class tk2dUIProgressBar : MonoBehaviour
{
    float _value;

    public float Value
    {
        get { return _value; }
        set { _value = Mathf.Clamp01(value); }
    }
}
