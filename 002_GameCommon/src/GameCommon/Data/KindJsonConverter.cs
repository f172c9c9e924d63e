/*
 * Reads JSON into the concrete class named by the object's Type member. It serves a declared base
 * type or interface whose JsonConverter attribute passes the two suffixes to the constructor.
 * Candidate classes are found once per base type by scanning that type's assembly and are cached
 * in a shared map. ReadJson loads the object, picks the class and fills a new instance, while
 * writing is left to the default serializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameCommon.Data
{
    // Reads a table object whose class is named by its "Type": the concrete class (of this assembly,
    // deriving from the declared type) named Type + one of the suffixes, or Type itself.
    public class KindJsonConverter : JsonConverter
    {
        /// <summary>
        /// Shared by all converter instances and guarded by the lock; within one base type, classes
        /// with the same short name keep only the first one found.
        /// </summary>
        static readonly Dictionary<Type, Dictionary<string, Type>> _types = new Dictionary<Type, Dictionary<string, Type>>();
        readonly string[] _suffixes;

        public KindJsonConverter(string suffix, string shortSuffix)
        {
            _suffixes = new[] { suffix, shortSuffix, string.Empty };
        }

        Type FindType(Type baseType, string kind)
        {
            Dictionary<string, Type> types;
            lock (_types)
            {
                if (!_types.TryGetValue(baseType, out types))
                    _types[baseType] = types = baseType.Assembly.GetTypes()
                        .Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
                        .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
            }
            Type type;
            // Example with the suffixes ShootingForm and Form: kind Basic tries BasicShootingForm,
            // then BasicForm, then Basic itself.
            foreach (var suffix in _suffixes)
                if (types.TryGetValue(kind + suffix, out type))
                    return type;
            throw new JsonSerializationException("No " + baseType.Name + " of type " + kind);
        }

        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            var obj = JObject.Load(reader);
            var kind = (string)obj["Type"];
            var type = kind != null ? FindType(objectType, kind) : objectType;
            // The chosen class needs a public parameterless constructor.
            var value = Activator.CreateInstance(type);
            using (var sub = obj.CreateReader())
                serializer.Populate(sub, value);
            return value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
