/*
 * Three Newtonsoft converters store Vector2f, Vector3i and Vector3f as bare JSON arrays of their
 * components in X, Y, Z order, and read such arrays back into the vector. Each converter also
 * handles the nullable form of its type. Reading accepts arrays of any length: a short array
 * leaves its trailing components at their default, and a long one is read through with the surplus
 * dropped.
 */
using System;
using Newtonsoft.Json;

namespace GameCommon.Data
{
    public class Vector2fJsonConverter : Newtonsoft.Json.JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var v = (Vector2f)value;

            writer.WriteStartArray();
            serializer.Serialize(writer, v.X);
            serializer.Serialize(writer, v.Y);
            writer.WriteEndArray();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Any token other than an array start yields null, and the reader is left on that
            // token unread.
            if (reader.TokenType != JsonToken.StartArray)
                return null;

            var v = new Vector2f();
            // Each Read moves onto the next element, and the loop stops at the closing bracket, so
            // the reader ends on the array's EndArray token whatever the array's length.
            for (int i = 0; reader.Read() && reader.TokenType != JsonToken.EndArray; ++i)
            {
                var comp = (float)serializer.Deserialize(reader, typeof(float));
                // The guard keeps the indexer within 0 and 1. For [1.5, 2, 9], X is 1.5 and Y is
                // 2, and the 9 is read but discarded; for [4], only X is set.
                if (i < 2)
                    v[i] = comp;
            }

            return v;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Vector2f) || objectType == typeof(Vector2f?);
        }
    }

    public class Vector3iJsonConverter : Newtonsoft.Json.JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var v = (Vector3i)value;

            writer.WriteStartArray();
            serializer.Serialize(writer, v.X);
            serializer.Serialize(writer, v.Y);
            serializer.Serialize(writer, v.Z);
            writer.WriteEndArray();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.StartArray)
                return null;

            var v = new Vector3i();
            for (int i = 0; reader.Read() && reader.TokenType != JsonToken.EndArray; ++i)
            {
                // Each element is read as an int, so the stored array for Vector3i holds whole
                // numbers.
                var comp = (int)serializer.Deserialize(reader, typeof(int));
                if (i < 3)
                    v[i] = comp;
            }

            return v;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Vector3i) || objectType == typeof(Vector3i?);
        }
    }

    public class Vector3fJsonConverter : Newtonsoft.Json.JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var v = (Vector3f)value;

            writer.WriteStartArray();
            serializer.Serialize(writer, v.X);
            serializer.Serialize(writer, v.Y);
            serializer.Serialize(writer, v.Z);
            writer.WriteEndArray();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.StartArray)
                return null;

            var v = new Vector3f();
            for (int i = 0; reader.Read() && reader.TokenType != JsonToken.EndArray; ++i)
            {
                var comp = (float)serializer.Deserialize(reader, typeof(float));
                if (i < 3)
                    v[i] = comp;
            }

            return v;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Vector3f) || objectType == typeof(Vector3f?);
        }
    }
}
