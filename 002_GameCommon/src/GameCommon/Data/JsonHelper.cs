/*
 * Wraps Newtonsoft.Json with one shared set of reading settings: every read method uses
 * DeserializerSettings unless it is given its own. The data-based methods first turn their input
 * into a JsonReader chosen by its runtime type. Writing uses the library defaults with
 * indentation.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameCommon.Data
{
    // JSON reading of tables and settings from whatever holds them: text, bytes, a stream, a reader or a JToken.
    public static class JsonHelper
    {
        /// <summary>
        /// Unknown JSON members are ignored and JSON nulls are not assigned, so field initializers
        /// (such as a default of true) survive a null in the data.
        /// </summary>
        public static JsonSerializerSettings DeserializerSettings = new JsonSerializerSettings
        {
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
        };

        public static T DeserializeObject<T>(string json, JsonSerializerSettings settings = null)
        {
            return JsonConvert.DeserializeObject<T>(json, settings ?? DeserializerSettings);
        }

        public static string SerializeObject(object value, Formatting formatting = Formatting.Indented)
        {
            return JsonConvert.SerializeObject(value, formatting);
        }

        public static T DeserializeObjectFromData<T>(object data, JsonSerializerSettings settings = null)
        {
            var serializer = JsonSerializer.Create(settings ?? DeserializerSettings);
            // Disposing the reader also closes a TextReader or Stream it wraps, since
            // JsonTextReader closes its input by default, so a passed stream is closed after the
            // read.
            using (var reader = CreateReader(data))
                return serializer.Deserialize<T>(reader);
        }

        public static void PopulateObjectFromData(object data, object target, JsonSerializerSettings settings = null)
        {
            var serializer = JsonSerializer.Create(settings ?? DeserializerSettings);
            using (var reader = CreateReader(data))
                serializer.Populate(reader, target);
        }

        static JsonReader CreateReader(object data)
        {
            if (data is JToken)
                return new JTokenReader((JToken)data);
            if (data is string)
                return new JsonTextReader(new StringReader((string)data));
            // Bytes and streams are decoded as UTF-8 unless a byte order mark names another
            // encoding.
            if (data is byte[])
                return new JsonTextReader(new StreamReader(new MemoryStream((byte[])data), Encoding.UTF8));
            if (data is Stream)
                return new JsonTextReader(new StreamReader((Stream)data, Encoding.UTF8));
            if (data is TextReader)
                return new JsonTextReader((TextReader)data);
            if (data is JsonReader)
                return (JsonReader)data;
            // Null or any type not matched above throws, with the type's full name in the message.
            throw new ArgumentException("No JSON source in " + (data == null ? "null" : data.GetType().FullName));
        }
    }
}
