using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Writes a Vector2 as its x and y only.
/// </summary>
public class Vector2Converter : JsonConverter<Vector2>
{
    public override void WriteJson(JsonWriter writer, Vector2 value, JsonSerializer serializer)
    {
        new JObject { { "x", value.x }, { "y", value.y } }.WriteTo(writer);
    }

    public override Vector2 ReadJson(JsonReader reader, Type objectType, Vector2 existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        JObject o = JObject.Load(reader);
        return new Vector2((float)o["x"], (float)o["y"]);
    }
}

/// <summary>
/// Writes a Vector3 as its x, y and z only.
/// </summary>
public class Vector3Converter : JsonConverter<Vector3>
{
    public override void WriteJson(JsonWriter writer, Vector3 value, JsonSerializer serializer)
    {
        new JObject { { "x", value.x }, { "y", value.y }, { "z", value.z } }.WriteTo(writer);
    }

    public override Vector3 ReadJson(JsonReader reader, Type objectType, Vector3 existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        JObject o = JObject.Load(reader);
        return new Vector3((float)o["x"], (float)o["y"], (float)o["z"]);
    }
}
