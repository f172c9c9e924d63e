// The tabs of MyPageDialog by their index in its TabController (0, the default, is the information tab).
public enum MyPageTab
{
    UserLevel = 1,
    Vip = 2,
    Option = 3,
}
