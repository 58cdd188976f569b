/*
 * Record for a legal text: a two-part heading and the body.
 */
namespace Cyvidex.Sites.Content;

public record LegalTextContent(string HeadingPrefix = "", string HeadingHighlight = "", string Body = "");
