using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Cyvidex.App.Shared.Components.Site.Builder;

// Sets a string value inside a JSON document addressed by a dotted path.
// Each segment is either a property name or a numeric array index. The walk
// follows every segment but the last; the last one names the property or
// array slot that receives the value.
internal static class JsonPathPatcher
{
    // Returns true when the value was written; false when the path was
    // malformed, did not match the shape of the document, or pointed at
    // something other than an object property or an existing array slot.
    public static bool TrySetString(JsonNode? root, string path, string value)
    {
        if (root is null || string.IsNullOrWhiteSpace(path))
        {
            return false;
        }

        // The format errors thrown while parsing land in the catch below, so a malformed path
        // returns false instead of throwing.
        try
        {
            var segments = ParseSegments(path);
            if (segments.Count == 0)
            {
                return false;
            }

            JsonNode? current = root;
            // The last segment is kept out of the walk so that a missing object property can be
            // created, while an array slot must already exist.
            for (var i = 0; i < segments.Count - 1; i++)
            {
                current = Step(current, segments[i]);
                if (current is null)
                {
                    return false;
                }
            }

            // For example, "items[2].title" parses to ("items", null), (null, 2), ("title", null).
            var (name, index) = segments[^1];
            if (name is not null && index is null && current is JsonObject obj)
            {
                return Assign(obj, name, value);
            }
            if (name is null && index is int position && current is JsonArray arr && position >= 0 && position < arr.Count)
            {
                return Assign(arr, position, value);
            }
            return false;
        }
        catch
        {
            return false;
        }
    }

    private static bool Assign(JsonObject obj, string name, string value)
    {
        // This creates the property or replaces any existing value, even an object or array.
        obj[name] = value;
        return true;
    }

    private static bool Assign(JsonArray arr, int index, string value)
    {
        arr[index] = value;
        return true;
    }

    private static JsonNode? Step(JsonNode? current, (string? name, int? index) segment)
    {
        return segment switch
        {
            (string name, null) when current is JsonObject obj => obj[name],
            (null, int i) when current is JsonArray arr && i >= 0 && i < arr.Count => arr[i],
            _ => null,
        };
    }

    // Grammar: dotted segments, each optionally followed by a numeric
    // subscript, e.g. `root.items[2].title`.
    private static List<(string? name, int? index)> ParseSegments(string path)
    {
        var out_ = new List<(string?, int?)>();
        // Empty entries are dropped, so "a..b" reads as "a.b", and a path of only dots yields no
        // segments.
        var parts = path.Split('.', StringSplitOptions.RemoveEmptyEntries);
        foreach (var part in parts)
        {
            var open = part.IndexOf('[');
            if (open < 0)
            {
                out_.Add((part, null));
                continue;
            }
            var head = part[..open];
            if (!string.IsNullOrEmpty(head))
            {
                out_.Add((head, null));
            }
            var close = part.IndexOf(']', open);
            if (close < 0)
            {
                throw new FormatException($"Malformed index in path segment '{part}'.");
            }
            // A negative subscript such as "[-1]" parses here but never matches, because both
            // array checks require 0 or more.
            if (!int.TryParse(part[(open + 1)..close], out var n))
            {
                throw new FormatException($"Non-numeric index in path segment '{part}'.");
            }
            out_.Add((null, n));
        }
        return out_;
    }
}
