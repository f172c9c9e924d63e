using System.Collections.Generic;
using Core.Utility;
using GameCommon.Data;

// The advantages a VIP level adds, one a line: a shorter coplay cool time, more guerrilla region plays.
public static class VipExtensions
{
    private const int GuerrillaDoublePlayVipLevel = 2;

    public static string GetLevelAdvantageText(int level)
    {
        var lines = new List<string>();
        var reduces = GameRule.Data.VipCoplayCoolTimeReduceAmounts;
        if (reduces != null)
        {
            foreach (var reduce in reduces)
            {
                if (reduce.Item1 == level)
                {
                    lines.Add(Nls.Format("동료 쿨타임 {0}분 감소", (int)reduce.Item2.TotalMinutes));
                }
            }
        }
        if (level == GuerrillaDoublePlayVipLevel)
        {
            lines.Add(Nls.Str("게릴라 지역 입장 횟수 2배"));
        }
        return string.Join("\n", lines.ToArray());
    }
}
