/*
 * Festival entry with a single array of reward goods, checked only by the base Festival
 * validation.
 */
using System.Collections.Generic;

namespace GameCommon.Data
{
    public class FestivalTeamElement : Festival
    {
        public Goods[] Rewards { get; set; }

        public override IEnumerable<ValidationResult> Validate()
        {
            foreach (var v in base.Validate()) yield return v;
        }
    }
}
