/*
 * Builds per-country lookup tables from festival lists. A festival with no Countries runs
 * everywhere and feeds the "" entry, and every country named by any festival gets an entry of its
 * own. GetCountryKey picks the given country when the table has it and "" otherwise.
 * GetCountryFestivalTable keeps one festival for each key. GetCountryFestivalsTable keeps every
 * festival that runs in each country, and its keyed form indexes those by a caller's key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Model;

namespace GameCommon.Data
{
    // Festival tables per country. The key "" holds what runs everywhere; a country's own entry
    // adds its festivals to those (a single festival or a keyed one of its own replaces the global one).
    public static class CountryExtension
    {
        public const string DefaultCountry = "";

        public static string GetCountryKey<T>(this Dictionary<string, T> table, TrackableUserContext uc)
        {
            // A missing context or user falls back to the default key.
            return table.GetCountryKey(uc == null || uc.User == null ? null : uc.User.RegisterCountry);
        }

        public static string GetCountryKey<T>(this Dictionary<string, T> table, string country)
        {
            return !string.IsNullOrEmpty(country) && table.ContainsKey(country) ? country : DefaultCountry;
        }

        static IEnumerable<string> CountriesOf(IEnumerable<Festival> festivals)
        {
            return festivals.Where(f => f.Countries != null).SelectMany(f => f.Countries)
                .Where(c => !string.IsNullOrEmpty(c)).Distinct();
        }

        static bool RunsIn(Festival festival, string country)
        {
            return festival.Countries == null || festival.Countries.Length == 0 || festival.Countries.Contains(country);
        }

        static bool IsGlobal(Festival festival)
        {
            return festival.Countries == null || festival.Countries.Length == 0;
        }

        // One festival per country: the one running now, else the latest to start.
        public static Dictionary<string, T> GetCountryFestivalTable<T>(this List<T> festivals, Func<T, bool> predicate = null) where T : Festival
        {
            // Null entries and those the predicate rejects are dropped before any country is
            // looked at.
            var list = (festivals ?? new List<T>()).Where(f => f != null && (predicate == null || predicate(f))).ToList();
            var now = Clock.ServiceNow;
            // Active festivals sort first, then the latest StartTime. An empty set gives the
            // default value.
            Func<IEnumerable<T>, T> pick = fs => fs.OrderByDescending(f => f.IsActive(now)).ThenByDescending(f => f.StartTime).FirstOrDefault();

            var table = new Dictionary<string, T>();
            // This entry is the default value when no global festival passes the filter.
            table[DefaultCountry] = pick(list.Where(IsGlobal));
            foreach (var country in CountriesOf(list))
            {
                var own = pick(list.Where(f => !IsGlobal(f) && RunsIn(f, country)));
                // A country festival wins even when it is inactive and the global one is active.
                // The global pick is used only when the country has no festival of its own.
                table[country] = own ?? table[DefaultCountry];
            }
            return table;
        }

        public static Dictionary<string, T[]> GetCountryFestivalsTable<T>(this List<T> festivals) where T : Festival
        {
            var list = (festivals ?? new List<T>()).Where(f => f != null).ToList();
            var table = new Dictionary<string, T[]>();
            table[DefaultCountry] = list.Where(IsGlobal).ToArray();
            foreach (var country in CountriesOf(list))
                table[country] = list.Where(f => RunsIn(f, country)).ToArray();
            return table;
        }

        public static Dictionary<string, Dictionary<TKey, T>> GetCountryFestivalsTable<T, TKey>(this List<T> festivals, Func<T, TKey> keySelector) where T : Festival
        {
            var arrays = festivals.GetCountryFestivalsTable();
            var table = new Dictionary<string, Dictionary<TKey, T>>();
            foreach (var kv in arrays)
            {
                var byKey = new Dictionary<TKey, T>();
                // Global festivals are written first and then country ones, each group by
                // StartTime, so for a shared key the last write wins. A country festival beats a
                // global one, and within the same kind the later start wins.
                foreach (var f in kv.Value.OrderBy(f => IsGlobal(f) ? 0 : 1).ThenBy(f => f.StartTime))
                    byKey[keySelector(f)] = f;
                table[kv.Key] = byKey;
            }
            return table;
        }
    }
}
