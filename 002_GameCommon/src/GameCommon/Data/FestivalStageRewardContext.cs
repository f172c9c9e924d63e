/*
 * Holds stage reward festivals grouped by country and keyed by stage id. It answers lookups for
 * the country that GetCountryKey resolves from a user context. The table is built once in the
 * constructor and only read afterwards. Every lookup resolves the country first, then reads that
 * country's inner dictionary.
 */
using System.Collections.Generic;
using GameCommon.Model;
using System.Linq;

namespace GameCommon.Data
{
    public class FestivalStageRewardContext
    {
        private readonly Dictionary<string, Dictionary<int, FestivalStageReward>> _stageRewards;

        public FestivalStageRewardContext(IEnumerable<FestivalStageReward> festivals = null)
        {
            var festivalList = festivals == null ? null : festivals.ToList();
            _stageRewards = festivalList.GetCountryFestivalsTable(f => f.StageId);
        }

        public FestivalStageReward GetStageReward(TrackableUserContext uc, int stageId)
        {
            var country = _stageRewards.GetCountryKey(uc);
            FestivalStageReward reward;
            // Returns null when the country has no reward for this stage id.
            return _stageRewards[country].TryGetValue(stageId, out reward) ? reward : null;
        }
        
        public bool CheckRegionHasEventStage(TrackableUserContext uc, int regionId)
        {
            var country = _stageRewards.GetCountryKey(uc);
            return _stageRewards[country].Any(i => i.Key.GetRegionId() == regionId);
        }
        
        public Dictionary<int, FestivalStageReward> GetFestivals(TrackableUserContext uc)
        {
            var country = _stageRewards.GetCountryKey(uc);
            // Returns the stored dictionary itself, so changes made by a caller show up in later
            // lookups.
            return _stageRewards[country];
        }
    }
}
