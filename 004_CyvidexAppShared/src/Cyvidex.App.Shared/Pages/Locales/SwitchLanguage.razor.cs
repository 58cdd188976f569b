/*
 * Renders a language picker inside PageShell, with one clickable outlined row for each locale that
 * the injected language provider lists. The row whose locale matches the provider's current locale
 * gets the filled icon and success colour. Clicking a row passes that locale to the provider's
 * SetLocaleAsync, together with the returnUrl query value after it has gone through SafeReturnUrl.
 * SafeReturnUrl is public and static, so it can be called without a page instance.
 */
namespace Cyvidex.App.Shared.Pages.Locales;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Localization;
using Cyvidex.App.Shared.Resources.Pages.Locales;

/// <summary>Full-page language picker. Lists every supported locale, marks the current one, and on selection
/// sets the locale through the language provider, returning to the sanitised returnUrl. Language labels come
/// from .resx keys.</summary>
[Route("/switch-language")]
public class SwitchLanguage : ComponentBase
{
    /// <summary>
    /// SVG markup strings used as MudIcon's Icon value: CheckedIcon for the current locale and
    /// UncheckedIcon for every other row.
    /// </summary>
    private const string CheckedIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>";
    private const string UncheckedIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M12,2C6.47,2,2,6.47,2,12c0,5.53,4.47,10,10,10s10-4.47,10-10C22,6.47,17.53,2,12,2z M12,20c-4.42,0-8-3.58-8-8 c0-4.42,3.58-8,8-8s8,3.58,8,8C20,16.42,16.42,20,12,20z\"/></g>";

    [Inject] private IStringLocalizer<Resources.Pages.Locales.SwitchLanguage> L { get; set; } = null!;
    [Inject] private ILanguageProvider Language { get; set; } = null!;

    /// <summary>
    /// Blazor binds this from the query string, and it is null when there is no returnUrl. It
    /// reaches the provider only through SafeReturnUrl.
    /// </summary>
    [SupplyParameterFromQuery(Name = "returnUrl")]
    public string? ReturnUrl { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageShell>(0);
        builder.AddComponentParameter(1, "Title", this.L["Title"].Value);
        builder.AddComponentParameter(2, "Subtitle", this.L["Subtitle"].Value);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)this.BuildContent);
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        foreach (string locale in this.Language.SupportedLocales)
        {
            // The comparison ignores case, so a current locale of "EN" still marks the "en" row.
            bool active = string.Equals(locale, this.Language.CurrentLocale, StringComparison.OrdinalIgnoreCase);
            string label = this.LocaleLabel(locale);
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Outlined", true);
            builder.AddComponentParameter(2, "Class", "pa-3 mb-2 d-flex align-center gap-3");
            builder.AddComponentParameter(3, "Style", "cursor:pointer;");
            // Each foreach iteration gets a fresh variable, so every row's callback holds its own
            // locale. The callback is created with this as its receiver, so the page re-renders
            // after the handler runs.
            builder.AddComponentParameter(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.SelectAsync(locale)));
            builder.AddComponentParameter(5, "data-testid", "language-option-" + locale);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<MudIcon>(7);
                row.AddComponentParameter(8, "Icon", active ? CheckedIcon : UncheckedIcon);
                row.AddComponentParameter(9, "Color", active ? Color.Success : Color.Default);
                row.CloseComponent();
                row.OpenComponent<MudText>(10);
                row.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(12, label)));
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The return URL is cleaned at click time, not when the page renders.
    /// </summary>
    private Task SelectAsync(string locale) => this.Language.SetLocaleAsync(locale, SafeReturnUrl(this.ReturnUrl));

    /// <summary>Sanitises returnUrl (open-redirect defence) — must start with "/", and "//", backslash, scheme or control characters are rejected, falling back to
    /// "/".</summary>
    public static string SafeReturnUrl(string? candidate)
    {
        // Null, empty and whitespace-only input all fall back to "/".
        if (string.IsNullOrWhiteSpace(candidate))
        {
            return "/";
        }

        if (candidate[0] != '/')
        {
            return "/";
        }

        // Rejects "//host/x" and "/\host", where the second character would turn the path into a
        // host reference.
        if (candidate.Length > 1 && (candidate[1] == '/' || candidate[1] == '\\'))
        {
            return "/";
        }

        // A colon or backslash anywhere in the value is rejected, so "/a:b" and "/a\b" both return
        // "/".
        if (candidate.Contains(':', StringComparison.Ordinal) || candidate.Contains('\\', StringComparison.Ordinal))
        {
            return "/";
        }

        // Rejects embedded control characters, for example a newline in "/a\nb".
        if (candidate.Any(char.IsControl))
        {
            return "/";
        }

        // A value such as "/settings?tab=2" passes every check and is returned unchanged.
        return candidate;
    }

    /// <summary>
    /// The localizer result converts implicitly to string. A locale without a case of its own shows
    /// its upper-cased code, so "fr" becomes "FR".
    /// </summary>
    private string LocaleLabel(string locale) => locale switch
    {
        "en" => this.L["English"],
        "de" => this.L["German"],
        _ => locale.ToUpperInvariant(),
    };
}
