using System.Text.Json;

namespace Cyvidex.Sites.Content;

/// <summary>Reads and writes the JSON content of a site block (web defaults: camelCase, case-insensitive).</summary>
public static class SiteBlockContentJson
{
    public static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web);

    /// <summary>The content read as <typeparamref name="T"/>, or default when there is none or it is not of that shape.</summary>
    public static T? Deserialize<T>(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return default;
        }

        try
        {
            return JsonSerializer.Deserialize<T>(json, Options);
        }
        catch (JsonException)
        {
            return default;
        }
    }
}
