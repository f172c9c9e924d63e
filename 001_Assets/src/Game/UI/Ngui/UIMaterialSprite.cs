using UnityEngine;

// A sprite drawn with a material of its own (e.g. a highlight shader) instead of its atlas's.
public class UIMaterialSprite : UISprite
{
    private Material _spriteMaterial;

    public Material SpriteMaterial
    {
        get { return _spriteMaterial; }
        set
        {
            _spriteMaterial = value;
            MarkAsChanged();
        }
    }

    public override Material material
    {
        get { return _spriteMaterial ?? base.material; }
        set { base.material = value; }
    }
}
