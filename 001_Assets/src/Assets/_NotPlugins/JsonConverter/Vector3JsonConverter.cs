/*
 * Reads and writes a Unity Vector3 as a JSON array of x, y and z. CanConvert limits the converter
 * to Vector3 only.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

public class Vector3JsonConverter : JsonConverter
{
	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		var obj = (Vector3)value;

		writer.WriteStartArray();
		serializer.Serialize(writer, obj.x);
		serializer.Serialize(writer, obj.y);
		serializer.Serialize(writer, obj.z);
		writer.WriteEndArray();
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		// Any token other than an array start yields null rather than a vector.
		if (reader.TokenType != JsonToken.StartArray)
			return null;

		var resultVector = new Vector3();
		var index = 0;
		while (reader.Read())
		{
			if (reader.TokenType == JsonToken.EndArray)
				break;

			var x = (float)serializer.Deserialize(reader, typeof(float));
			// Extra elements are still consumed but dropped; missing ones stay 0, so [1,2] reads
			// as (1,2,0).
			if (index < 3)
				resultVector[index] = x;

			index++;
		}

		return resultVector;
	}

	public override bool CanConvert(Type objectType)
	{
		return objectType == typeof(Vector3);
	}
}
