// Stand-in for the Cyvidex API server, which is not in this repository. It holds JSON documents in memory, keyed by the
// request path under /api/v1/ (the query is ignored): PUT stores the body at the path and PATCH merges it into what is
// there; POST stores an object body under path/{id} (adding an "id" when it has none) and returns it; GET returns the
// document at the path, else the array of the documents directly under it, else 404; DELETE removes the path and
// everything under it. It starts empty: all data comes from requests.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

var app = WebApplication.CreateBuilder(args).Build();
var documents = new ConcurrentDictionary<string, JsonNode>(StringComparer.Ordinal);

app.Map("/api/v1/{**path}", async (HttpContext context, string? path) =>
{
    var key = (path ?? string.Empty).Trim('/');
    var request = context.Request;
    switch (request.Method)
    {
        case "GET":
            if (documents.TryGetValue(key, out var document))
            {
                return Results.Content(document.ToJsonString(), "application/json");
            }

            var prefix = key.Length == 0 ? string.Empty : key + "/";
            var children = documents
                .Where(d => d.Key.StartsWith(prefix, StringComparison.Ordinal) && !d.Key[prefix.Length..].Contains('/'))
                .OrderBy(d => d.Key, StringComparer.Ordinal)
                .Select(d => d.Value.DeepClone())
                .ToArray();
            return children.Length == 0 ? Results.NotFound() : Results.Content(new JsonArray(children).ToJsonString(), "application/json");

        case "PUT":
        case "PATCH":
            var body = await ReadBodyAsync(request);
            if (body is null)
            {
                return Results.BadRequest();
            }

            documents.AddOrUpdate(key, body, (_, existing) => request.Method == "PATCH" ? Merge(existing, body) : body);
            return Results.Content(documents[key].ToJsonString(), "application/json");

        case "POST":
            if (await ReadBodyAsync(request) is not JsonObject item)
            {
                return Results.NoContent();
            }

            item["id"] ??= Guid.NewGuid().ToString();
            var itemKey = (key.Length == 0 ? string.Empty : key + "/") + item["id"]!.ToString();
            documents[itemKey] = item;
            return Results.Content(item.ToJsonString(), "application/json", statusCode: StatusCodes.Status201Created);

        case "DELETE":
            foreach (var stored in documents.Keys.Where(k => k == key || k.StartsWith(key + "/", StringComparison.Ordinal)))
            {
                documents.TryRemove(stored, out _);
            }

            return Results.NoContent();

        default:
            return Results.StatusCode(StatusCodes.Status405MethodNotAllowed);
    }
});

app.Run();

static async Task<JsonNode?> ReadBodyAsync(HttpRequest request)
{
    using var reader = new StreamReader(request.Body);
    var text = await reader.ReadToEndAsync();
    return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
}

// JSON merge: the patch's properties replace or (for objects on both sides) merge into the stored ones.
static JsonNode Merge(JsonNode existing, JsonNode patch)
{
    if (existing is not JsonObject target || patch is not JsonObject changes)
    {
        return patch.DeepClone();
    }

    var merged = (JsonObject)target.DeepClone();
    foreach (var (name, value) in changes)
    {
        merged[name] = merged[name] is JsonObject inner && value is JsonObject ? Merge(inner, value) : value?.DeepClone();
    }

    return merged;
}
