/*
 * Loads each game data set listed in Entries, in list order. Load asks OnLoad for each name, fills
 * GameRule or builds a template table, lays the localized fields over it, and stores the result in
 * the type's static Table. The first failure is reported through OnError and stops loading.
 * Validate then calls any OnValidate methods it finds by reflection on tables and rows, and hands
 * them a Lookup that finds rows of other tables by type and id. Patch merges server JSON into the
 * loaded data under the same names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace GameCommon.Data
{
    // Loads the game data (GameRule and the template tables) by name through OnLoad, which hands back
    // the main data and its localized additions (text or stream), validates the tables, and patches
    // them with the server's dynamic game data.
    public class DataLoader
    {
        /// <summary>
        /// OnLoad returns the main data and the localized additions, or null for the additions. A
        /// null tuple or null main data counts as missing.
        /// </summary>
        public Func<string, Tuple<object, object>> OnLoad;
        public Action<string, Exception> OnError;

        private class Entry
        {
            public string Name;
            public Action<object, object> Load;
            public Action<JToken> Patch;
            public Func<object> Table;
        }

        /// <summary>
        /// The order matters. Load stops at the first failure, so later entries keep their previous
        /// static tables, and Lookup takes the first entry whose row type matches.
        /// </summary>
        private static readonly List<Entry> Entries = new List<Entry>
        {
            new Entry { Name = "GameRule", Load = GameRule.Load, Patch = json => GameRule.Patch((JObject)json), Table = () => null },
            TableEntry<ShootingSkillTable, ShootingSkill>("ShootingSkill", t => ShootingSkill.Table = t, () => ShootingSkill.Table),
            TableEntry<ActiveSkillTable, ActiveSkill>("ActiveSkill", t => ActiveSkill.Table = t, () => ActiveSkill.Table),
            TableEntry<CharacterTable, Character>("Character", t => Character.Table = t, () => Character.Table),
            TableEntry<AwakeningTable, Awakening>("Awakening", t => Awakening.Table = t, () => Awakening.Table),
            TableEntry<SoulStoneTable, SoulStone>("SoulStone", t => SoulStone.Table = t, () => SoulStone.Table),
            TableEntry<UserLevelTable, UserLevel>("UserLevel", t => UserLevel.Table = t, () => UserLevel.Table),
            TableEntry<TankTable, Tank>("Tank", t => Tank.Table = t, () => Tank.Table),
            TableEntry<RegionTable, Region>("Region", t => Region.Table = t, () => Region.Table),
            TableEntry<StageTable, Stage>("Stage", t => Stage.Table = t, () => Stage.Table),
            TableEntry<MonsterTable, Monster>("Monster", t => Monster.Table = t, () => Monster.Table),
            TableEntry<FriendRaidTable, FriendRaid>("FriendRaid", t => FriendRaid.Table = t, () => FriendRaid.Table),
            TableEntry<NpcTable, Npc>("Npc", t => Npc.Table = t, () => Npc.Table),
            TableEntry<MissionTable, Mission>("Mission", t => Mission.Table = t, () => Mission.Table),
            TableEntry<ShopProductTable, ShopProduct>("ShopProduct", t => ShopProduct.Table = t, () => ShopProduct.Table),
            TableEntry<GachaTable, Gacha>("Gacha", t => Gacha.Table = t, () => Gacha.Table),
            TableEntry<RewardBagTable, RewardBag>("RewardBag", t => RewardBag.Table = t, () => RewardBag.Table),
            TableEntry<CharacterPickTicketTable, CharacterPickTicket>("CharacterPickTicket", t => CharacterPickTicket.Table = t, () => CharacterPickTicket.Table),
        };

        private static Entry TableEntry<TTable, TValue>(string name, Action<TTable> set, Func<TTable> get)
            where TTable : TemplateTable.TemplateTable<int, TValue>, new()
        {
            return new Entry
            {
                Name = name,
                Load = (data, additional) =>
                {
                    var table = new TTable();
                    // The fresh table is assigned to the static field only after the additions are
                    // applied, so an exception here leaves the old table in place.
                    table.Load(JsonHelper.DeserializeObjectFromData<List<TValue>>(data));
                    // Localized additions: { "id": { field: value, ... }, ... } over the rows.
                    if (additional != null)
                    {
                        foreach (var pair in JsonHelper.DeserializeObjectFromData<JObject>(additional))
                        {
                            TValue row;
                            // Keys are row ids written as text. A key that is not a number makes
                            // int.Parse throw, which fails this entry; ids missing from the table
                            // are ignored.
                            if (table.TryGetValue(int.Parse(pair.Key), out row))
                                JsonHelper.PopulateObjectFromData(pair.Value, row);
                        }
                    }
                    set(table);
                },
                Patch = json => get().Update(json.ToObject<List<TValue>>(Newtonsoft.Json.JsonSerializer.Create(JsonHelper.DeserializerSettings))),
                Table = () => get(),
            };
        }

        public bool Load(bool validate)
        {
            foreach (var entry in Entries)
            {
                try
                {
                    var data = OnLoad(entry.Name);
                    if (data == null || data.Item1 == null)
                        throw new FileNotFoundException("No data for " + entry.Name);
                    entry.Load(data.Item1, data.Item2);
                }
                catch (Exception e)
                {
                    if (OnError != null)
                        OnError(entry.Name, e);
                    // Returning here skips the remaining entries and validation.
                    return false;
                }
            }
            return !validate || Validate();
        }

        public void Patch(JObject json)
        {
            foreach (var entry in Entries)
            {
                JToken token;
                // Names absent from json are left untouched. GameRule gets the raw object, and
                // tables get rows read with JsonHelper.DeserializerSettings and passed to Update.
                if (json.TryGetValue(entry.Name, out token))
                    entry.Patch(token);
            }
        }

        // Each table's and row's OnValidate(errorCallback, dataLookup) reports what does not hold.
        private bool Validate()
        {
            var valid = true;
            foreach (var entry in Entries)
            {
                var table = entry.Table();
                if (table == null)
                    continue;
                var name = entry.Name;
                // The closure captures this entry's name and the shared valid flag. Any message
                // from any table makes the whole result false, while validation still goes on
                // through every table.
                Action<string> error = message =>
                {
                    valid = false;
                    if (OnError != null)
                        OnError(name, new InvalidDataException(message));
                };
                Invoke(table, error);
                // Rows are reached through a Values property found by reflection, because Table()
                // returns object.
                foreach (var row in (System.Collections.IEnumerable)table.GetType().GetProperty("Values").GetValue(table))
                    Invoke(row, error);
            }
            return valid;
        }

        private static void Invoke(object target, Action<string> error)
        {
            // Only a public OnValidate taking exactly (Action<string>, Func<Type, int, object>) is
            // called; targets without one are skipped.
            var method = target.GetType().GetMethod("OnValidate", new[] { typeof(Action<string>), typeof(Func<Type, int, object>) });
            if (method != null)
                method.Invoke(target, new object[] { error, (Func<Type, int, object>)Lookup });
        }

        private static object Lookup(Type type, int id)
        {
            // A table's row type is the second generic argument of its direct base,
            // TemplateTable<int, TValue>, and GameRule's null table is skipped. For example,
            // Lookup(typeof(Monster), 5) finds the Monster entry and calls TryGet(5) on its table.
            var entry = Entries.Find(e => e.Table() != null && e.Table().GetType().BaseType.GetGenericArguments()[1] == type);
            if (entry == null)
                return null;
            var table = entry.Table();
            return table.GetType().GetMethod("TryGet").Invoke(table, new object[] { id });
        }
    }
}
