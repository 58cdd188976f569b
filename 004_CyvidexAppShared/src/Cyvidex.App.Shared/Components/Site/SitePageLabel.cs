using Microsoft.Extensions.Localization;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Components.Site;

/// <summary>
/// Title for a page (tab / page-bar chip): prefer a translated page title from the
/// language file (<c>PageTab_{Key}</c>), otherwise the stored title,
/// and only fall back to the raw key when no title exists.
/// </summary>
public static class SitePageLabel
{
    public static string For(IStringLocalizer localizer, EditorPageDto page)
    {
        if (!string.IsNullOrWhiteSpace(page.Key))
        {
            var resource = "PageTab_" + page.Key;
            var localized = localizer[resource];
            // A resource whose text equals its own name counts as untranslated.
            if (!localized.ResourceNotFound && localized.Value != resource)
                return localized.Value;
        }

        // With both title and key blank, the blank key is returned unchanged.
        return string.IsNullOrWhiteSpace(page.Title) ? page.Key : page.Title;
    }
}
