// Stand-in for the TemplateTable library: a read-mostly table of template rows keyed by their Id, loaded from JSON text or a list.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using TemplateTable.Json;
using TemplateTable.Row;

namespace TemplateTable
{
    public class TemplateTable<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        readonly Dictionary<TKey, TValue> _rows = new Dictionary<TKey, TValue>();

        public TValue this[TKey key]
        {
            get { return _rows[key]; }
        }

        public int Count
        {
            get { return _rows.Count; }
        }

        public Dictionary<TKey, TValue>.KeyCollection Keys
        {
            get { return _rows.Keys; }
        }

        public Dictionary<TKey, TValue>.ValueCollection Values
        {
            get { return _rows.Values; }
        }

        public bool ContainsKey(TKey key)
        {
            return _rows.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _rows.TryGetValue(key, out value);
        }

        public TValue TryGet(TKey key)
        {
            TValue value;
            return _rows.TryGetValue(key, out value) ? value : default(TValue);
        }

        public void Load(IEnumerable<TValue> rows)
        {
            _rows.Clear();
            Update(rows);
        }

        public void Load(string json, JsonSerializerSettings settings = null)
        {
            Load(JsonRows.Read<TValue>(json, settings));
        }

        // Adds new rows and replaces rows with the same key (patches).
        public void Update(IEnumerable<TValue> rows)
        {
            foreach (var row in rows)
                _rows[RowKey<TKey, TValue>.Of(row)] = row;
        }

        public void Update(string json, JsonSerializerSettings settings = null)
        {
            Update(JsonRows.Read<TValue>(json, settings));
        }

        public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
        {
            return _rows.GetEnumerator();
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return _rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _rows.GetEnumerator();
        }
    }

    public class ValidationResult
    {
        public string ErrorMessage { get; set; }
        public string[] PropertyNames { get; set; }
    }
}

namespace TemplateTable.Row
{
    // Reads a row's key from its Id field or property.
    public static class RowKey<TKey, TValue>
    {
        static readonly Func<TValue, TKey> _getter = MakeGetter();

        public static TKey Of(TValue row)
        {
            return _getter(row);
        }

        static Func<TValue, TKey> MakeGetter()
        {
            var field = typeof(TValue).GetField("Id");
            if (field != null)
                return row => (TKey)Convert.ChangeType(field.GetValue(row), typeof(TKey));
            var property = typeof(TValue).GetProperty("Id");
            if (property != null)
                return row => (TKey)Convert.ChangeType(property.GetValue(row, null), typeof(TKey));
            throw new InvalidOperationException(typeof(TValue) + " has no Id to key a template table by");
        }
    }
}

namespace TemplateTable.Json
{
    // Reads template rows from a JSON array, or from the values of a JSON object keyed by id.
    public static class JsonRows
    {
        public static List<TValue> Read<TValue>(string json, JsonSerializerSettings settings = null)
        {
            var serializer = JsonSerializer.Create(settings);
            var token = Newtonsoft.Json.Linq.JToken.Parse(json);
            var rows = new List<TValue>();
            var obj = token as Newtonsoft.Json.Linq.JObject;
            if (obj != null)
            {
                foreach (var property in obj.Properties())
                    rows.Add(property.Value.ToObject<TValue>(serializer));
            }
            else
            {
                foreach (var item in token)
                    rows.Add(item.ToObject<TValue>(serializer));
            }
            return rows;
        }
    }
}
