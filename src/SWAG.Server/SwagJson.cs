/*
 * Reads values out of parsed JSON by dotted paths such as "bosses.killa.chance", matching each
 * property name without regard to case. GetBool, GetInt and GetString walk the path through
 * GetElement. They return the fallback, or null for strings, when the path is missing or holds a
 * value of another kind.
 */
using System.Text.Json;

namespace Swag.Server;

public static class SwagJson
{
    public static bool GetBool(JsonElement root, string path, bool fallback = false)
    {
        return GetElement(root, path)?.ValueKind switch
        {
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => fallback
        };
    }

    public static int GetInt(JsonElement root, string path, int fallback)
    {
        JsonElement? element = GetElement(root, path);
        // A number that is not a whole 32-bit value, such as 2.5 or 3000000000, also gives the
        // fallback.
        return element?.ValueKind == JsonValueKind.Number && element.Value.TryGetInt32(out int value)
                ? value
                : fallback;
    }

    public static string? GetString(JsonElement root, string path)
    {
        JsonElement? element = GetElement(root, path);
        return element?.ValueKind == JsonValueKind.String ? element.Value.GetString() : null;
    }

    public static JsonElement? GetElement(JsonElement root, string path)
    {
        JsonElement current = root;
        foreach (string name in path.Split('.'))
        {
            if (!TryGetPropertyCaseInsensitive(current, name, out current))
                return null;
        }

        return current;
    }

    public static bool TryGetPropertyCaseInsensitive(JsonElement element, string name, out JsonElement value)
    {
        if (element.ValueKind == JsonValueKind.Object)
        {
            // Properties are scanned in order and the first case-insensitive match wins, so with
            // both "Chance" and "chance" present the earlier one is returned.
            foreach (JsonProperty property in element.EnumerateObject())
            {
                if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    value = property.Value;
                    return true;
                }
            }
        }

        value = default;
        return false;
    }
}
