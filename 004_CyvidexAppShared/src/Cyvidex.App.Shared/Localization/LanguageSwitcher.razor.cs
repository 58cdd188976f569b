/*
 * Renders a language picker as a MudBlazor menu wrapped in a tooltip, building the render tree by
 * hand instead of from markup. Each locale in the injected provider's supported list becomes a
 * menu item, and the active one carries a check icon. Clicking an item calls SwitchAsync, which
 * hands the new locale to the provider.
 */
#nullable enable

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;

namespace Cyvidex.App.Shared.Localization;

public class LanguageSwitcher : ComponentBase
{
    private const string TranslateIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12.87 15.07l-2.54-2.51.03-.03c1.74-1.94 2.98-4.17 3.71-6.53H17V4h-7V2H8v2H1v1.99h11.17C11.5 7.92 10.44 9.75 9 11.35 8.07 10.32 7.3 9.19 6.69 8h-2c.73 1.63 1.73 3.17 2.98 4.56l-5.09 5.02L4 19l5-5 3.11 3.11.76-2.04zM18.5 10h-2L12 22h2l1.12-3h4.75L21 22h2l-4.5-12zm-2.62 7l1.62-4.33L19.12 17h-3.24z\"/>";
    private const string CheckIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>";

    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.LanguageSwitcher> L { get; set; } = null!;
    [Inject] private ILanguageProvider Provider { get; set; } = null!;

    /// <summary>
    /// Sequence numbers are fixed literals tied to source position, so the loop below reuses the
    /// same numbers for every locale, as Blazor's diffing expects.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTooltip>(0);
        builder.AddComponentParameter(1, "Text", (string)L["Language"]);
        builder.AddComponentParameter(2, "Arrow", true);
        // The menu is passed as the tooltip's child content, so the tooltip wraps the menu's
        // button.
        builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderMenu);
        builder.CloseComponent();
    }

    private void RenderMenu(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudMenu>(4);
        builder.AddComponentParameter(5, "Icon", TranslateIcon);
        builder.AddComponentParameter(6, "Color", Color.Inherit);
        builder.AddComponentParameter(7, "aria-label", L["Language"]);
        builder.AddComponentParameter(8, "AnchorOrigin", (Origin?)Origin.BottomRight);
        builder.AddComponentParameter(9, "TransformOrigin", Origin.TopRight);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)RenderMenuItems);
        builder.CloseComponent();
    }

    private void RenderMenuItems(RenderTreeBuilder builder)
    {
        foreach (var locale in Provider.SupportedLocales)
        {
            // Plain string equality: only the exact match gets CheckIcon, and the other items pass
            // null and show no icon.
            var isCurrent = locale == Provider.CurrentLocale;
            builder.OpenComponent<MudMenuItem>(11);
            builder.AddComponentParameter(12, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => SwitchAsync(locale)));
            builder.AddComponentParameter(13, "Icon", isCurrent ? CheckIcon : null);
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(15, LocaleLabel(locale));
            }));
            builder.CloseComponent();
        }
    }

    private async Task SwitchAsync(string locale)
    {
        // Skips empty input or the already active locale, so the provider is not called for a
        // change that does nothing.
        if (string.IsNullOrEmpty(locale) || locale == Provider.CurrentLocale) return;
        await Provider.SetLocaleAsync(locale);
    }

    /// <summary>
    /// For example, "de" gives the localized "German" text, while an unlisted "fr" falls through to
    /// "FR".
    /// </summary>
    private string LocaleLabel(string locale) => locale switch
    {
        "en" => L["English"],
        "de" => L["German"],
        _    => locale.ToUpperInvariant(),
    };
}
