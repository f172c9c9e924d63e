/*
 * Holds ruby gacha festival settings and picks the festival that applies to a user's country.
 * FestivalRubyGacha adds to the base Festival checks a check on its banner URL.
 * FestivalRubyGachaContext splits the festival list once, by FestivalType, into a Normal table and
 * a Special table keyed by country. The getters then resolve the user's country key in the
 * matching table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

using GameCommon.Model;
using TemplateTable;

namespace GameCommon.Data
{
    public class FestivalRubyGacha : Festival
    {
        public FestivalRubyGachaType FestivalType { get; set; }

        public float[] GradeProbs { get; set; }

        public int[] CharacterIds { get; set; }

        public string BannerImageUrl { get; set; }

        /// <summary>
        /// Yields every base Festival result first, then the banner check. A null or empty
        /// BannerImageUrl passes. A non-empty value must parse as an absolute URI, so a relative
        /// value such as "banner.png" yields an error.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate()
        {
            foreach (var result in base.Validate())
            {
                yield return result;
            }

            Uri url;
            if (!string.IsNullOrEmpty(this.BannerImageUrl) && !Uri.TryCreate(this.BannerImageUrl, UriKind.Absolute, out url))
            {
                yield return new ValidationResult { ErrorMessage = "잘못된 배너이미지 URL입니다.", PropertyNames = new[] { "BannerImageUrl" } };
            }
        }
    }

    public class FestivalRubyGachaContext
    {
        readonly Dictionary<string, FestivalRubyGacha> _normalFestival;

        readonly Dictionary<string, FestivalRubyGacha> _specialFestival;

        /// <summary>
        /// Materializes the sequence once with ToList, so both filters read the same list and the
        /// source is enumerated only once. A null argument is passed on as null to both table
        /// builders.
        /// </summary>
        public FestivalRubyGachaContext(IEnumerable<FestivalRubyGacha> festivals = null)
        {
            var festivalList = festivals == null ? null : festivals.ToList();
            this._normalFestival = CountryExtension.GetCountryFestivalTable(festivalList, f => f.FestivalType == FestivalRubyGachaType.Normal);
            this._specialFestival = CountryExtension.GetCountryFestivalTable(festivalList, f => f.FestivalType == FestivalRubyGachaType.Special);
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException when the table has no entry for the resolved
        /// key. GetSpecialFestival works the same way against the Special table.
        /// </summary>
        public FestivalRubyGacha GetNormalFestival(TrackableUserContext uc)
        {
            var key = this._normalFestival.GetCountryKey(uc);
            return this._normalFestival[key];
        }

        public FestivalRubyGacha GetSpecialFestival(TrackableUserContext uc)
        {
            var key = this._specialFestival.GetCountryKey(uc);
            return this._specialFestival[key];
        }
    }
}
