using Core.Utility;
using GameCommon.Data;

// Texts about regions.
public static class RegionExtensions
{
    // Shown when the user reaches the rank of the last normal region: every region is cleared for now.
    public static string GetLastRegionClearMessage(Region lastRegion, int maxRank)
    {
        return Nls.Format("{0}까지 모든 지역을 클리어했습니다!", lastRegion.Name) + "\n" +
               Nls.Format("랭크 {0}에서 도전할 새로운 지역이 곧 열립니다.", maxRank);
    }
}
