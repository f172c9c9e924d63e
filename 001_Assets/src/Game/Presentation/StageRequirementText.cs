using Core.Utility;

// The requirement of a content that opens once a stage is cleared: "1-5 스테이지 클리어 필요"
// (the region number and stage number the stage id holds).
public static class StageRequirementText
{
    public static string GetDescription(this int requiredStageId)
    {
        return Nls.Format("{0}-{1} 스테이지 클리어 필요", requiredStageId / 100 % 100, requiredStageId % 100);
    }
}
