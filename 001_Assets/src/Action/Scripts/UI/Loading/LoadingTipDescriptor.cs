using UnityEngine;

// One row of the "LoadingTip" game data: a text, an image or a character tip, the ranks and screens it shows on,
// and its pick weight (raised by BonusProbability when the game loading asks for its ImageType).
public class LoadingTipDescriptor
{
    public int Id;
    public LoadingTipType Type;
    public string Message;
    public string ImageName;
    public int CharacterId;
    public string NamePrefix;
    public string Name;
    public string Description;
    public float CharacterScale = 1f;
    public Vector2 CharacterPositionOffset;
    public short RankMin;
    public short RankMax = short.MaxValue;
    public bool ShowOnPatchLoading;
    public bool ShowOnGameLoading;
    public float Probability = 1f;
    public LodingTipImageType ImageType;
    public float BonusProbability;

    public bool CanShow(LoadingScreenArgument arg)
    {
        switch (arg.Type)
        {
            case LoadingScreenType.Patch:
                return ShowOnPatchLoading;
            case LoadingScreenType.Game:
                return ShowOnGameLoading && arg.Rank >= RankMin && arg.Rank <= RankMax;
            default:
                return false;
        }
    }

    public float GetBonusProbability(LoadingScreenArgument arg)
    {
        return arg.ImageType != LodingTipImageType.None && arg.ImageType == ImageType ? BonusProbability : 0f;
    }
}
