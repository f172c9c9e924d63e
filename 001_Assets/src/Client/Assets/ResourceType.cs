using GameCommon.Data;

// The resource a purchase induction makes up for, passed as its parameter (the goods type's number).
public static class ResourceType
{
    public const int Gold = (int)GoodsType.Gold;
}
