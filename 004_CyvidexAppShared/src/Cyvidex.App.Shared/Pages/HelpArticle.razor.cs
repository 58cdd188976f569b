/*
 * Shows one help article, chosen by the slug in the route. Each time parameters are set, the
 * article is fetched for the current locale and active gym, and `_loading` is flipped around the
 * call. The render tree is built by hand. It holds a browser title, a back link to the help index,
 * and a shell whose content comes from `RenderContent`. That content is a progress bar while
 * loading, an empty state when no article came back, or else the category chip, an optional
 * untranslated marker and the Markdown body.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Localization;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;
using CommonResources = Cyvidex.App.Shared.Resources.Common;
using HelpResources = Cyvidex.App.Shared.Resources.Pages.Help;
using HelpArticleResources = Cyvidex.App.Shared.Resources.Pages.HelpArticle;

namespace Cyvidex.App.Shared.Pages;

[Route("/help/{Slug}")]
public class HelpArticle : ComponentBase
{
    /// <summary>
    /// SVG path markup, handed to `EmptyState` as its icon in the not-found branch.
    /// </summary>
    private const string HelpIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 17h-2v-2h2v2zm2.07-7.75l-.9.92C13.45 12.9 13 13.5 13 15h-2v-.5c0-1.1.45-2.1 1.17-2.83l1.24-1.26c.37-.36.59-.86.59-1.41 0-1.1-.9-2-2-2s-2 .9-2 2H8c0-2.21 1.79-4 4-4s4 1.79 4 4c0 .88-.36 1.68-.93 2.25z\"/>";

    [Inject] private IStringLocalizer<CommonResources> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<HelpResources> HL { get; set; } = default!;
    [Inject] private IStringLocalizer<HelpArticleResources> L { get; set; } = default!;
    [Inject] private ILanguageProvider Lang { get; set; } = default!;
    [Inject] private IActiveGymState ActiveGym { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    [Parameter] public string Slug { get; set; } = "";

    private HelpContentDto? _item;
    private bool _loading = true;

    private string CurrentLang => Lang.CurrentLocale;

    /// <summary>
    /// Uses the localized "Help" text whenever `_item` is null, so the title and shell heading are
    /// never empty, including before the first fetch completes.
    /// </summary>
    private string PageHeading => _item?.Title ?? CL["Help"].Value;

    /// <summary>
    /// Runs on first load and again whenever `Slug` changes while the component stays mounted.
    /// Setting `_loading` before the await lets the render that happens while the task is pending
    /// show the progress bar.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        _loading = true;
        _item = await Api.GetHelpItemAsync(Slug, CurrentLang, ActiveGym.ActiveGymId);
        _loading = false;
    }

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match each frame across renders.
    /// Gaps between them are allowed, but a number must not be reused for a different frame or
    /// computed at runtime.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        // Builds the browser title as the app title, a dash and the heading. It shows the article
        // title once one is loaded.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, PageHeading);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PageBackLink>(6);
        builder.AddComponentParameter(7, "Href", "/help");
        builder.AddComponentParameter(8, "Label", L["BackToHelp"].Value);
        builder.AddComponentParameter(9, "Class", "mb-4");
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(11);
        builder.AddComponentParameter(12, "Title", PageHeading);
        builder.AddAttribute(13, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        // Checked before the null test because `_item` is also null until the first fetch returns.
        // Swapping the order would flash the not-found state on every load.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(14);
            builder.AddComponentParameter(15, "Indeterminate", true);
            builder.AddComponentParameter(16, "Color", Color.Primary);
            builder.AddComponentParameter(17, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        // Reached only after loading has finished and the API returned no item for this slug,
        // locale and gym.
        if (_item is null)
        {
            builder.OpenComponent<MudPaper>(18);
            builder.AddComponentParameter(19, "Class", "x-glass pa-5 mb-4");
            builder.AddComponentParameter(20, "Elevation", 0);
            builder.AddComponentParameter(21, "Style", "border-radius: 20px;");
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<EmptyState>(23);
                paper.AddComponentParameter(24, "Icon", HelpIcon);
                paper.AddComponentParameter(25, "Message", L["NotFound"].Value);
                paper.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        // Copied into a local so the lambdas below capture a value the compiler already treats as
        // non-null. That value cannot change if the field is reassigned before the fragments run.
        var item = _item;

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "d-flex align-center gap-2 mb-1");

        builder.OpenComponent<MudChip<string>>(28);
        builder.AddComponentParameter(29, "Size", (Size?)Size.Small);
        builder.AddComponentParameter(30, "Color", (Color?)Color.Primary);
        builder.AddComponentParameter(31, "Variant", (Variant?)Variant.Outlined);
        builder.AddAttribute(32, "ChildContent", (RenderFragment)(chip =>
            chip.AddContent(33, HelpCategoryLabels.Label(HL, item.Category))));
        builder.CloseComponent();

        // True when the API returned the article in a language other than `CurrentLang`. The extra
        // chip tells the reader the text is untranslated, and the test id lets tests find it.
        if (item.IsFallbackLanguage)
        {
            builder.OpenComponent<MudChip<string>>(34);
            builder.AddComponentParameter(35, "Size", (Size?)Size.Small);
            builder.AddComponentParameter(36, "Color", (Color?)Color.Default);
            builder.AddComponentParameter(37, "Variant", (Variant?)Variant.Outlined);
            builder.AddComponentParameter(38, "data-testid", "help-not-translated");
            builder.AddAttribute(39, "ChildContent", (RenderFragment)(chip =>
                chip.AddContent(40, L["NotTranslated"].Value)));
            builder.CloseComponent();
        }

        builder.CloseElement();

        builder.OpenComponent<MudPaper>(41);
        builder.AddComponentParameter(42, "Class", "pa-5");
        builder.AddComponentParameter(43, "Elevation", 1);
        builder.AddComponentParameter(44, "Style", "border-radius: 16px;");
        builder.AddComponentParameter(45, "data-testid", "help-article-body");
        builder.AddAttribute(46, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenElement(47, "div");
            paper.AddAttribute(48, "class", "x-help-body");
            // `MarkupString` makes Blazor write the rendered Markdown output as HTML instead of
            // escaping it as text.
            paper.AddContent(49, new MarkupString(HelpMarkdown.Render(item.BodyMarkdown)));
            paper.CloseElement();
        }));
        builder.CloseComponent();
    }
}
