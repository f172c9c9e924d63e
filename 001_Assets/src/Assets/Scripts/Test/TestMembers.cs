/*
 * Holds test party members read from the TestParty.json resource as an array of member arrays,
 * loaded on first access to TestMembersList and cached in a static field.
 */
using UnityEngine;

public class TestMember
{
    public int CharacterId;
    public short Level;
    public short PowerLevel;
    public int SkillId;
}

public class TestPartyDescriptor
{
    private static TestMember[][] _testMembersList;

    public static TestMember[][] LoadFromResource()
    {
        return JsonUnityHelper.LoadFromJson<TestMember[][]>("TestParty.json");
    }

    public static TestMember[][] TestMembersList
    {
        get { return _testMembersList ?? (_testMembersList = LoadFromResource()); }
    }
}
