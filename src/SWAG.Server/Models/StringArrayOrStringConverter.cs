/*
 * Reads a JSON value that is either one string or an array of strings into a string array, and
 * writes arrays back as a JSON array or null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Swag.Server.Models;

public sealed class StringArrayOrStringConverter : JsonConverter<string[]>
{
  public override string[] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
  {
    if (reader.TokenType == JsonTokenType.Null) return null;
    if (reader.TokenType == JsonTokenType.String)
    {
      var single = reader.GetString();
      // One string becomes a one-element array, so "a" reads as ["a"].
      return single == null ? null : [single];
    }

    if (reader.TokenType == JsonTokenType.StartArray)
    {
      List<string> list = [];
      while (reader.Read())
      {
        if (reader.TokenType == JsonTokenType.EndArray) break;
        // Numbers, booleans and nulls inside the array are skipped, and empty strings are dropped
        // below.
        if (reader.TokenType != JsonTokenType.String) continue;
        var current = reader.GetString();
        if (!string.IsNullOrEmpty(current)) list.Add(current);
      }

      // If nothing was kept, as with [] or [""], the result is null rather than an empty array.
      return list.Count == 0 ? null : list.ToArray();
    }

    throw new JsonException($"Unsupported BossZone token: {reader.TokenType}");
  }

  public override void Write(Utf8JsonWriter writer, string[] value, JsonSerializerOptions options)
  {
    if (value == null)
    {
      writer.WriteNullValue();
      return;
    }

    writer.WriteStartArray();
    foreach (var zone in value)
      writer.WriteStringValue(zone);
    writer.WriteEndArray();
  }
}
