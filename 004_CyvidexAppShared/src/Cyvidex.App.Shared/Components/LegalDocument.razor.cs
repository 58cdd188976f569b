/*
 * Renders a legal page inside PageShell. It shows an optional last-updated caption and an optional
 * info alert, then a card holding one heading and its paragraphs for each slug in SectionSlugs.
 * Section text comes from the host page's Localizer through keys built from each slug, and each
 * body is broken into paragraphs before rendering. The render methods nest through RenderFragment
 * delegates, in the order BuildRenderTree, RenderBody, RenderSections.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Chrome-less legal document body: title + last-updated + a glass card of sections, hosted in <c>PageShell</c>.
/// Section bodies are split on a blank line so multi-paragraph policies stay readable.
/// </summary>
public class LegalDocument : ComponentBase
{
    /// <summary>Page heading, passed on to <c>PageShell</c>.</summary>
    [Parameter, EditorRequired] public string Title { get; set; } = string.Empty;

    /// <summary>"Last updated …" label, or null/empty to hide the row.</summary>
    [Parameter] public string? LastUpdated { get; set; }

    /// <summary>Optional disclaimer banner above the sections, or null/empty to hide it.</summary>
    [Parameter] public string? DraftDisclaimer { get; set; }

    /// <summary>Ordered slug list (resource keys: Section_{slug}_Heading + Section_{slug}_Body).</summary>
    [Parameter, EditorRequired] public IEnumerable<string> SectionSlugs { get; set; } = System.Array.Empty<string>();

    /// <summary>Localizer supplied by the host page; resolves each section's heading and body.</summary>
    [Parameter, EditorRequired] public IStringLocalizer Localizer { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageShell>(0);
        builder.AddComponentParameter(1, "Title", Title);
        // RenderBody is passed as a delegate, so it runs when PageShell renders its child content
        // and reads the parameter values current at that time.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderBody);
        builder.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        // A whitespace-only value counts as empty, so the caption is not rendered.
        if (!string.IsNullOrWhiteSpace(LastUpdated))
        {
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.caption);
            builder.AddComponentParameter(2, "Class", "mud-text-secondary mb-4 d-block");
            builder.AddAttribute(3, "ChildContent", TextFragment(LastUpdated));
            builder.CloseComponent();
        }

        if (!string.IsNullOrWhiteSpace(DraftDisclaimer))
        {
            builder.OpenComponent<MudAlert>(4);
            builder.AddComponentParameter(5, "Severity", Severity.Info);
            builder.AddComponentParameter(6, "Variant", Variant.Outlined);
            builder.AddComponentParameter(7, "Class", "mb-6");
            builder.AddAttribute(8, "ChildContent", TextFragment(DraftDisclaimer));
            builder.CloseComponent();
        }

        // The card is always rendered, even when SectionSlugs is empty.
        builder.OpenComponent<MudPaper>(9);
        builder.AddComponentParameter(10, "Class", "x-glass pa-5 pa-md-7 mb-6");
        builder.AddComponentParameter(11, "Elevation", 0);
        builder.AddComponentParameter(12, "Style", "border-radius: 20px;");
        builder.AddAttribute(13, "ChildContent", (RenderFragment)RenderSections);
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers restart at 0 because this fragment has its own builder region; inside the
    /// loop the same numbers repeat for every section, which is how Blazor expects loop output to
    /// be diffed.
    /// </summary>
    private void RenderSections(RenderTreeBuilder builder)
    {
        foreach (var slug in SectionSlugs)
        {
            // The keys are built from the slug, so slug "cookies" reads Section_cookies_Heading
            // and Section_cookies_Body.
            var heading = Localizer[$"Section_{slug}_Heading"].Value;
            var body = Localizer[$"Section_{slug}_Body"].Value;

            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.h6);
            builder.AddComponentParameter(2, "Class", "mt-4 mb-2");
            builder.AddAttribute(3, "ChildContent", TextFragment(heading));
            builder.CloseComponent();

            foreach (var paragraph in SplitParagraphs(body))
            {
                builder.OpenComponent<MudText>(4);
                builder.AddComponentParameter(5, "Typo", Typo.body2);
                builder.AddComponentParameter(6, "Class", "mb-2");
                // pre-line keeps the single line breaks that are left inside a paragraph after the
                // split.
                builder.AddComponentParameter(7, "Style", "white-space: pre-line;");
                builder.AddAttribute(8, "ChildContent", TextFragment(paragraph));
                builder.CloseComponent();
            }
        }
    }

    /// <summary>
    /// Wraps plain text as child content, which renders it as text rather than markup.
    /// </summary>
    private static RenderFragment TextFragment(string? text) => inner => inner.AddContent(0, text);

    private static IEnumerable<string> SplitParagraphs(string body)
    {
        // An empty or whitespace-only body yields no paragraphs, so that section shows only its
        // heading.
        if (string.IsNullOrWhiteSpace(body)) yield break;
        // Literal backslash-n sequences become real newlines first, so "A\\n\\nB" becomes "A\n\nB"
        // and splits into "A" and "B"; empty pieces are dropped and each piece is trimmed.
        foreach (var raw in body.Replace("\\n", "\n").Split("\n\n", System.StringSplitOptions.RemoveEmptyEntries))
            yield return raw.Trim();
    }
}
