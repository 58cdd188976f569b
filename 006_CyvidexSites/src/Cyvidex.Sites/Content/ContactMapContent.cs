/*
 * Immutable record carrying one map URL; the empty default allows construction without arguments.
 */
namespace Cyvidex.Sites.Content;

public record ContactMapContent(string MapUrl = "");
