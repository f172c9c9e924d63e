/*
 * Writes Vector2i as a JSON integer array, X then Y, and reads it back for both Vector2i and
 * nullable Vector2i targets.
 */
using System;
using Newtonsoft.Json;

namespace GameCommon.Data
{
    public class Vector2iJsonConverter : JsonConverter
    {
        public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
        {
            var v = (Vector2i)value;
            writer.WriteStartArray();
            serializer.Serialize( writer, v.X );
            serializer.Serialize( writer, v.Y );
            writer.WriteEndArray();
        }

        public override object ReadJson( JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer )
        {
            // Any token other than an array start, such as a JSON null, gives null without the
            // reader moving.
            if ( reader.TokenType != JsonToken.StartArray ) return null;
            
            Vector2i v = default(Vector2i);

            int i = 0;
            // Reading continues to the closing bracket, so the whole array is consumed. For
            // example, [4,7,9] stores 4 and 7 and drops 9, and elements that are missing keep
            // their default value.
            while ( reader.Read() && reader.TokenType != JsonToken.EndArray )
            {
                var x = (int)serializer.Deserialize(reader, typeof(int));
                if(i < 2)v[i] = x;
                ++i;
            }

            return v;
        }

        public override bool CanConvert( Type objectType )
        {
            return objectType == typeof (Vector2i) || objectType == typeof (Vector2i?);
        }
    }
}
