using Ganss.Xss;
using Markdig;

namespace Cyvidex.App.Shared.Services;

public static class HelpMarkdown
{
    /// <summary>
    /// Built once and shared by every Render call; DisableHtml makes raw HTML in the source render
    /// as text.
    /// </summary>
    private static readonly MarkdownPipeline Pipeline =
        new MarkdownPipelineBuilder()
            .UseAdvancedExtensions()
            .DisableHtml()
            .Build();

    private static readonly HtmlSanitizer Sanitizer = new();

    public static string Render(string? markdown)
    {
        // Null or empty input returns empty without running the pipeline or the sanitizer.
        if (string.IsNullOrEmpty(markdown))
            return string.Empty;

        var html = Markdown.ToHtml(markdown, Pipeline);

        // Defence-in-depth: even with DisableHtml, sanitise output so anything
        // injected via a link target or table cell is also neutralised.
        return Sanitizer.Sanitize(html);
    }
}
