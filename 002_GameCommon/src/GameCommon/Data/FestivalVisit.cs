/*
 * Describes a visit festival whose Rewards hold one array of goods per progress step, matched
 * index by index with the VIP level needed for a bonus on that step. Validate yields the base
 * Festival results first. It then reports every Rewards and BonusRequiredVipLevels problem it
 * finds instead of stopping at the first, and it runs only as the results are enumerated.
 * GetRewards and GetBonusToday index both arrays by progress directly, so they rely on these
 * checks having passed.
 */
using System.Collections.Generic;

namespace GameCommon.Data
{
    public class FestivalVisit : Festival
    {
        public Goods[][] Rewards { get; set; }
        public int[] BonusRequiredVipLevels { get; set; }
        public bool Strict { get; set; }

        public override IEnumerable<Festival.ValidationResult> Validate()
        {
            foreach(var v in base.Validate())yield return v;

            #region Rewards
            if ( Rewards == null )
            {
                yield return new Festival.ValidationResult
                {
                    ErrorMessage = "Rewards를 입력하지 않았거나 입력 포맷이 잘못되었습니다.",
                    PropertyNames = new string[] { "Rewards" }
                };
            }
            else
            {
                // Each step's array must be non-null and hold one or two goods; every bad step
                // yields its own result.
                foreach ( var ar in Rewards )
                {
                    if ( ar == null )
                    {
                        yield return new Festival.ValidationResult
                        {
                            ErrorMessage = "Rewards의 element는 Array Type 이어야 합니다.",
                            PropertyNames = new string[]{ "Rewards" }
                        };
                    }
                    else if ( ar.Length == 0 )
                    {
                        yield return new Festival.ValidationResult
                        {
                            ErrorMessage = "Rewards의 element는 빈 Array일 수 없습니다.",
                            PropertyNames = new string[] { "Rewards" }
                        };
                    }
                    else if ( ar.Length > 2 )
                    {
                        yield return new Festival.ValidationResult
                        {
                            ErrorMessage = "Rewards의 element의 크기는 2보다 클 수 없습니다.",
                            PropertyNames = new string[] { "Rewards" }
                        };
                    }
                }
            }
            #endregion

            #region BonusRequiredVipLevels
            if ( BonusRequiredVipLevels == null )
            {
                yield return new Festival.ValidationResult
                {
                    ErrorMessage = "BonusRequiredVipLevels를 입력하지 않았거나 포맷이 잘못되었습니다.",
                    PropertyNames = new string[] { "BonusRequiredVipLevels" }
                };
            }
            else
            {
                // The lengths are compared only when Rewards exists, so a missing Rewards is
                // reported once above and not again as a length mismatch.
                if
                (
                    Rewards != null &&
                    BonusRequiredVipLevels.Length != Rewards.Length
                )
                {
                    yield return new Festival.ValidationResult
                    {
                        ErrorMessage = "BonusRequiredVipLevels의 길이가 Rewards의 길이와 다릅니다.",
                        PropertyNames = new string[] { "Rewards", "BonusRequiredVipLevels" }
                    };
                }

                foreach ( var vl in BonusRequiredVipLevels )
                {
                    // Zero is allowed and means the step grants no bonus, as GetBonusToday shows.
                    if ( vl < 0 )
                    {
                        yield return new Festival.ValidationResult
                        {
                            ErrorMessage = "BonusRequiredVipLevels의 값들은 0보다 작을 수 없습니다. 보너스를 지정하지 않으려면 0을 입력하세요",
                            PropertyNames = new string[] { "BonusRequiredVipLevels" }
                        };
                    }
                }
            }
            #endregion
        }

        public Goods[] GetRewards(int progress)
        {
            // A progress outside 0 to Rewards.Length minus 1 throws IndexOutOfRangeException,
            // since nothing checks the bounds here.
            return Rewards[progress];
        }

        public bool GetBonusToday(int vipLevel, int progress)
        {
            // True only when the step has a positive requirement and the VIP level reaches it. A
            // requirement of 3 gives true for level 3 or 5 and false for level 2, and a
            // requirement of 0 gives false at any level.
            return BonusRequiredVipLevels[progress] > 0 && !(vipLevel < BonusRequiredVipLevels[progress]);
        }
    }
}
