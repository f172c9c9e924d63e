/*
 * Festival data for one stage, with a key bonus probability and a gold bonus ratio, checked only
 * by the base Festival validation.
 */
using System.Collections.Generic;
namespace GameCommon.Data
{
    public class FestivalStageReward : Festival
    {
        public int StageId { get; set; }
        public float KeyBonusProbability { get; set; }
        public float GoldBonusRatio { get; set; }

        public override IEnumerable<ValidationResult> Validate()
        {
            foreach (var v in base.Validate()) yield return v;
        }
    }
}
