/*
 * Newtonsoft.Json settings with a private converter that reads Vector2, Vector3 and Color either
 * from a JSON array or from an object with named components. A loader reads a Resources TextAsset
 * through those settings.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

// JSON settings for game data that holds Unity values (Vector2, Vector3, Color written as objects or arrays), and
// loading a JSON TextAsset from Resources.
public static class JsonUnityHelper
{
    public static readonly JsonSerializerSettings DeserializerSettings = new JsonSerializerSettings
    {
        MissingMemberHandling = MissingMemberHandling.Ignore,
        NullValueHandling = NullValueHandling.Ignore,
        Converters = { new UnityValueConverter() },
    };

    public static T LoadFromJson<T>(string path)
    {
        var asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
        if (asset == null)
        {
            // A missing asset gives default(T), which is null for class types, rather than an
            // exception.
            return default(T);
        }
        return JsonConvert.DeserializeObject<T>(asset.text, DeserializerSettings);
    }

    private class UnityValueConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Vector2) || objectType == typeof(Vector3) || objectType == typeof(Color);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var v = new float[4];
            var names = objectType == typeof(Color) ? new[] { "r", "g", "b", "a" } : new[] { "x", "y", "z", "w" };
            if (objectType == typeof(Color))
            {
                // Alpha defaults to 1, so a color given as [1, 0, 0] is opaque red.
                v[3] = 1f;
            }
            var token = JToken.Load(reader);
            var array = token as JArray;
            if (array != null)
            {
                // Extra elements are ignored and missing ones stay 0, so [1, 2] read as a Vector3
                // gives (1, 2, 0).
                for (var i = 0; i < Math.Min(4, array.Count); i++)
                {
                    v[i] = (float)array[i];
                }
            }
            else if (token.Type == JTokenType.Object)
            {
                for (var i = 0; i < 4; i++)
                {
                    // Lowercase names are tried before uppercase ones, so {"x": 1, "Y": 2} gives x
                    // 1 and y 2. A token that is neither an array nor an object leaves every
                    // component at its default.
                    var t = token[names[i]] ?? token[names[i].ToUpperInvariant()];
                    if (t != null)
                    {
                        v[i] = (float)t;
                    }
                }
            }
            if (objectType == typeof(Vector2))
            {
                return new Vector2(v[0], v[1]);
            }
            if (objectType == typeof(Vector3))
            {
                return new Vector3(v[0], v[1], v[2]);
            }
            return new Color(v[0], v[1], v[2], v[3]);
        }

        /// <summary>
        /// With CanWrite false the serializer never calls WriteJson and writes these values its own
        /// way.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
