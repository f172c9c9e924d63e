/*
 * Stores translations under a 32-bit hash of the source text instead of the text itself. Add
 * hashes each key with GetKeyHash, and Str hashes its argument the same way to find a translation.
 * Str gives back the source unchanged when no entry exists or the stored value is null. JSON comes
 * in either as a string through LoadTableFromText or through the nested Converter, and both paths
 * fill the table through Load; writing is refused.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Core.Utility
{
    // Translations keyed by the hash of their source text. Its JSON form is one object
    // { "source text": "translation", ... }, read both by LoadTableFromText and by a JSON deserializer.
    [JsonConverter(typeof(TranslationTable.Converter))]
    public class TranslationTable
    {
        public Dictionary<uint, string> Table = new Dictionary<uint, string>();

        // FNV-1a over the UTF-16 code units of the text.
        public static uint GetKeyHash(string text)
        {
            uint hash = 2166136261;
            foreach (var c in text ?? string.Empty)
            {
                // Each character contributes its low byte and then its high byte, so 'A' (0x0041)
                // is hashed as 0x41 followed by 0x00.
                hash = (hash ^ (c & 0xFFu)) * 16777619;
                hash = (hash ^ (uint)(c >> 8)) * 16777619;
            }
            return hash;
        }

        public void Add(string source, string translation)
        {
            // A later source with the same hash, or the same text added again, overwrites the
            // earlier translation.
            Table[GetKeyHash(source)] = translation;
        }

        public void LoadTableFromText(string jsonText)
        {
            Load(JObject.Parse(jsonText));
        }

        void Load(JObject json)
        {
            // Keys are the source texts. A JSON null value stores null, which Str treats as
            // untranslated.
            foreach (var kv in json)
                Add(kv.Key, (string)kv.Value);
        }

        public string Str(string source)
        {
            string translation;
            if (source != null && Table.TryGetValue(GetKeyHash(source), out translation) && translation != null)
                return translation;
            return source;
        }

        class Converter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(TranslationTable);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // When the deserializer passes an existing table, it is filled in place, so its
                // entries are kept and new ones are added or overwritten. A JSON null leaves the
                // table as it is.
                var table = existingValue as TranslationTable ?? new TranslationTable();
                if (reader.TokenType != JsonToken.Null)
                    table.Load(JObject.Load(reader));
                return table;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException("TranslationTable keeps only hashes of its source texts");
            }

            /// <summary>
            /// CanWrite false tells Json.NET not to use this converter for writing.
            /// </summary>
            public override bool CanWrite
            {
                get { return false; }
            }
        }
    }
}
