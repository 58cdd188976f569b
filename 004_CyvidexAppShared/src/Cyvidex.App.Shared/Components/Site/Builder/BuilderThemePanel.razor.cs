/*
 * Renders a site-builder panel for choosing and editing a website's theme: a grid of palette
 * presets, heading and body font pickers, numeric scale fields and a save button, all built by
 * hand in BuildRenderTree. On initialization it fetches the theme through the API client, copies
 * its values into private fields, and works out which preset, if any, the palette matches. Each
 * edit (a preset click, a font change or a size change) updates those fields and runs
 * PreviewAsync. PreviewAsync assembles a SiteTheme, computes the contrast of the primary color
 * against white, emits CSS and hands it to the parent through OnPreview. Saving sends the same
 * assembled theme back through the API and reports the outcome in a snackbar. An unthemed site
 * shows only the preset grid until a preset is chosen.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Sites.Content;
using Cyvidex.Sites.Theme;

namespace Cyvidex.App.Shared.Components.Site.Builder;

public class BuilderThemePanel : ComponentBase
{
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;
    [Inject] private ILogger<BuilderThemePanel> Logger { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Identifies the website for both the initial theme read and the save.
    /// </summary>
    [Parameter, EditorRequired] public Guid WebsiteId { get; set; }
    /// <summary>
    /// Read only by BuildTheme, where it picks the default preset used when no palette is set.
    /// </summary>
    [Parameter] public OrganizationKind OrgKind { get; set; }
    /// <summary>
    /// Receives the emitted CSS text on every successful preview. A failed emit does not invoke it,
    /// so the parent keeps the last valid CSS.
    /// </summary>
    [Parameter, EditorRequired] public EventCallback<string> OnPreview { get; set; }

    /// <summary>
    /// Starts true so the first render, which happens before OnInitializedAsync completes, shows
    /// the progress bar instead of the editors.
    /// </summary>
    private bool _loading = true;
    private bool _loadFailed;

    private SiteThemePalette? _palette;
    /// <summary>
    /// These defaults are what gets saved for fonts and scale when the site was unthemed and a
    /// preset was then picked. A preset replaces only the palette and the two fonts.
    /// </summary>
    private string _headingFont = "Poppins";
    private string _bodyFont = "Roboto";
    private int _baseFontPx = 16;
    /// <summary>
    /// This value and _containerMaxPx have no control in the panel. They are carried from the
    /// loaded theme, or from these defaults, into every preview and save unchanged.
    /// </summary>
    private double _scaleRatio = 1.25;
    private int _radiusPx = 8;
    private int _spacingUnitPx = 8;
    private int _containerMaxPx = 1200;

    /// <summary>
    /// The preset key for the current palette, or null when no preset matches
    /// - the org has a custom palette. Rendered as a "Custom" chip rather than forced
    /// onto an unrelated preset.
    /// </summary>
    private string? _presetKey;

    /// <summary>
    /// Contrast ratio of the primary color against white. Hardcoded per spec-level
    /// reality: all themed buttons render white text on the primary background.
    /// Null when no theme loaded yet or either color is malformed.
    /// </summary>
    private double? _contrastRatio;

    /// <summary>
    /// Only tested for null: a non-null value shows the L["ThemeInvalid"] alert and disables Save.
    /// The stored string itself is never displayed.
    /// </summary>
    private string? _emitError;
    /// <summary>
    /// Set for the duration of SaveAsync. It disables the button, and SaveAsync also checks it to
    /// ignore a second click that arrives before the re-render.
    /// </summary>
    private bool _saving;

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders. Each
    /// nested RenderFragment gets its own builder, which is why its numbering restarts at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "theme-panel");

        builder.OpenComponent<MudText>(2);
        builder.AddComponentParameter(3, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(4, "Class", "mb-2");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["ThemePanelHeading"].Value)));
        builder.CloseComponent();

        // The three top-level states are exclusive: loading, then load failure, then the editor.
        // The editor itself varies with whether a palette exists.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(6);
            builder.AddComponentParameter(7, "Indeterminate", true);
            builder.AddComponentParameter(8, "Color", Color.Primary);
            builder.AddComponentParameter(9, "data-testid", "theme-loading");
            builder.CloseComponent();
        }
        else if (_loadFailed)
        {
            builder.OpenComponent<MudAlert>(10);
            builder.AddComponentParameter(11, "Severity", Severity.Error);
            builder.AddComponentParameter(12, "Dense", true);
            builder.AddComponentParameter(13, "data-testid", "theme-load-error");
            builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["ThemeLoadFailed"].Value)));
            builder.CloseComponent();
        }
        else
        {
            if (_palette is null)
            {
                builder.OpenComponent<MudAlert>(15);
                builder.AddComponentParameter(16, "Severity", Severity.Info);
                builder.AddComponentParameter(17, "Class", "mb-3");
                builder.AddComponentParameter(18, "Dense", true);
                builder.AddComponentParameter(19, "data-testid", "theme-not-themed");
                builder.AddComponentParameter(20, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["ThemeNotThemedYet"].Value)));
                builder.CloseComponent();
            }
            else if (_presetKey is null)
            {
                builder.OpenComponent<MudChip<string>>(21);
                builder.AddComponentParameter(22, "Color", (Color?)Color.Default);
                builder.AddComponentParameter(23, "Size", (Size?)Size.Small);
                builder.AddComponentParameter(24, "Class", "mb-2");
                builder.AddComponentParameter(25, "data-testid", "theme-custom-palette");
                builder.AddComponentParameter(26, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["ThemeCustomPalette"].Value)));
                builder.CloseComponent();
            }

            builder.OpenComponent<MudGrid>(27);
            builder.AddComponentParameter(28, "Spacing", 2);
            builder.AddComponentParameter(29, "ChildContent", (RenderFragment)(grid =>
            {
                // The preset grid is rendered even when unthemed, because clicking a preset is the
                // only way to give the panel a palette.
                foreach (var preset in SitePalettePresets.All)
                {
                    grid.OpenComponent<MudItem>(0);
                    grid.AddComponentParameter(1, "xs", 4);
                    grid.AddComponentParameter(2, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudPaper>(0);
                        item.AddComponentParameter(1, "Outlined", true);
                        // Only the card whose key equals _presetKey gets the primary border. With
                        // a custom or missing palette no card is highlighted.
                        item.AddComponentParameter(2, "Class", "pa-2 cursor-pointer" + (preset.Key == _presetKey ? " border-primary" : ""));
                        item.AddComponentParameter(3, "data-testid", "theme-preset-" + preset.Key);
                        // The foreach variable is a fresh variable in each iteration, so every
                        // card's callback passes its own preset key.
                        item.AddComponentParameter(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectPresetAsync(preset.Key)));
                        item.AddComponentParameter(5, "ChildContent", (RenderFragment)(paper =>
                        {
                            paper.OpenElement(0, "div");
                            paper.AddAttribute(1, "class", "d-flex gap-1 mb-1");
                            paper.OpenElement(2, "div");
                            paper.AddAttribute(3, "style", "width:16px;height:16px;border-radius:50%;background:" + preset.Palette.Primary);
                            paper.CloseElement();
                            paper.OpenElement(4, "div");
                            paper.AddAttribute(5, "style", "width:16px;height:16px;border-radius:50%;background:" + preset.Palette.Secondary);
                            paper.CloseElement();
                            paper.OpenElement(6, "div");
                            paper.AddAttribute(7, "style", "width:16px;height:16px;border-radius:50%;background:" + preset.Palette.Accent);
                            paper.CloseElement();
                            paper.CloseElement();

                            paper.OpenComponent<MudText>(8);
                            paper.AddComponentParameter(9, "Typo", Typo.caption);
                            paper.AddComponentParameter(10, "ChildContent", (RenderFragment)(b => b.AddContent(0, L[preset.NameResourceKey].Value)));
                            paper.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }
            }));
            builder.CloseComponent();

            // The font, scale, warning and save controls appear only once a palette exists,
            // whether it came from the load or from a preset click.
            if (_palette is not null)
            {
                builder.OpenComponent<MudSelect<string>>(30);
                builder.AddComponentParameter(31, "Label", L["ThemeHeadingFont"].Value);
                builder.AddComponentParameter(32, "Value", _headingFont);
                // Each editor writes its field and then previews, so the parent's CSS tracks every
                // change before anything is saved.
                builder.AddComponentParameter(33, "ValueChanged", EventCallback.Factory.Create<string>(this, async v =>
                {
                    _headingFont = v;
                    await PreviewAsync();
                }));
                builder.AddComponentParameter(34, "Class", "mt-4");
                builder.AddComponentParameter(35, "data-testid", "theme-heading-font");
                builder.AddComponentParameter(36, "ChildContent", (RenderFragment)(select =>
                {
                    foreach (var font in FontAllowList.Allowed)
                    {
                        select.OpenComponent<MudSelectItem<string>>(0);
                        select.AddComponentParameter(1, "Value", font);
                        select.AddComponentParameter(2, "ChildContent", (RenderFragment)(b => b.AddContent(0, font)));
                        select.CloseComponent();
                    }
                }));
                builder.CloseComponent();

                builder.OpenComponent<MudSelect<string>>(37);
                builder.AddComponentParameter(38, "Label", L["ThemeBodyFont"].Value);
                builder.AddComponentParameter(39, "Value", _bodyFont);
                builder.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<string>(this, async v =>
                {
                    _bodyFont = v;
                    await PreviewAsync();
                }));
                builder.AddComponentParameter(41, "Class", "mt-2");
                builder.AddComponentParameter(42, "data-testid", "theme-body-font");
                builder.AddComponentParameter(43, "ChildContent", (RenderFragment)(select =>
                {
                    foreach (var font in FontAllowList.Allowed)
                    {
                        select.OpenComponent<MudSelectItem<string>>(0);
                        select.AddComponentParameter(1, "Value", font);
                        select.AddComponentParameter(2, "ChildContent", (RenderFragment)(b => b.AddContent(0, font)));
                        select.CloseComponent();
                    }
                }));
                builder.CloseComponent();

                builder.OpenComponent<MudText>(44);
                builder.AddComponentParameter(45, "Typo", Typo.subtitle2);
                builder.AddComponentParameter(46, "Class", "mt-4 mb-1");
                builder.AddComponentParameter(47, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["ThemeScaleHeading"].Value)));
                builder.CloseComponent();

                builder.OpenComponent<MudNumericField<int>>(48);
                builder.AddComponentParameter(49, "Label", L["ThemeBaseFontSize"].Value);
                builder.AddComponentParameter(50, "Value", _baseFontPx);
                builder.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<int>(this, async v =>
                {
                    _baseFontPx = v;
                    await PreviewAsync();
                }));
                // Min and Max limit entries in the numeric field only. Values from a loaded theme
                // are assigned without any range check.
                builder.AddComponentParameter(52, "Min", 12);
                builder.AddComponentParameter(53, "Max", 24);
                builder.AddComponentParameter(54, "data-testid", "theme-base-font-px");
                builder.CloseComponent();

                builder.OpenComponent<MudNumericField<int>>(55);
                builder.AddComponentParameter(56, "Label", L["ThemeRadius"].Value);
                builder.AddComponentParameter(57, "Value", _radiusPx);
                builder.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<int>(this, async v =>
                {
                    _radiusPx = v;
                    await PreviewAsync();
                }));
                builder.AddComponentParameter(59, "Min", 0);
                builder.AddComponentParameter(60, "Max", 32);
                builder.AddComponentParameter(61, "data-testid", "theme-radius-px");
                builder.CloseComponent();

                builder.OpenComponent<MudNumericField<int>>(62);
                builder.AddComponentParameter(63, "Label", L["ThemeSpacingUnit"].Value);
                builder.AddComponentParameter(64, "Value", _spacingUnitPx);
                builder.AddComponentParameter(65, "ValueChanged", EventCallback.Factory.Create<int>(this, async v =>
                {
                    _spacingUnitPx = v;
                    await PreviewAsync();
                }));
                builder.AddComponentParameter(66, "Min", 4);
                builder.AddComponentParameter(67, "Max", 16);
                builder.AddComponentParameter(68, "data-testid", "theme-spacing-px");
                builder.CloseComponent();

                // The pattern `is < 4.5` does not match null, so no warning shows while the ratio
                // is unknown. For example, 3.2 warns and exactly 4.5 does not.
                if (_contrastRatio is < 4.5)
                {
                    builder.OpenComponent<MudAlert>(69);
                    builder.AddComponentParameter(70, "Severity", Severity.Warning);
                    builder.AddComponentParameter(71, "Class", "mt-3");
                    builder.AddComponentParameter(72, "Dense", true);
                    builder.AddComponentParameter(73, "data-testid", "theme-contrast-warning");
                    builder.AddComponentParameter(74, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["ThemePoorContrast"].Value)));
                    builder.CloseComponent();
                }

                if (_emitError is not null)
                {
                    builder.OpenComponent<MudAlert>(75);
                    builder.AddComponentParameter(76, "Severity", Severity.Error);
                    builder.AddComponentParameter(77, "Class", "mt-3");
                    builder.AddComponentParameter(78, "Dense", true);
                    builder.AddComponentParameter(79, "data-testid", "theme-emit-error");
                    builder.AddComponentParameter(80, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["ThemeInvalid"].Value)));
                    builder.CloseComponent();
                }

                builder.OpenComponent<MudButton>(81);
                builder.AddComponentParameter(82, "Variant", Variant.Filled);
                builder.AddComponentParameter(83, "Color", Color.Primary);
                builder.AddComponentParameter(84, "Class", "mt-4");
                // Disabling on _emitError keeps a theme that failed CSS emission from being saved
                // with the button. SaveAsync does not check _emitError itself.
                builder.AddComponentParameter(85, "Disabled", _saving || _emitError is not null);
                builder.AddComponentParameter(86, "data-testid", "theme-save");
                builder.AddComponentParameter(87, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
                builder.AddComponentParameter(88, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["ThemeSave"].Value)));
                builder.CloseComponent();
            }
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Sets either a theme, the unthemed state (null palette) or _loadFailed, and always leaves
    /// _loading false so the render moves past the progress bar.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        SiteThemeResponse response;
        try
        {
            response = await Api.GetSiteThemeAsync(WebsiteId);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            Logger.LogWarning(ex, "SiteBuilder.ThemePanel: failed to load theme for website {WebsiteId}", WebsiteId);
            _loadFailed = true;
            _loading = false;
            return;
        }

        // A null response counts as a load failure rather than as unthemed. Execution then falls
        // through to clear _loading.
        if (response is null)
        {
            Logger.LogWarning("SiteBuilder.ThemePanel: theme read returned no response for website {WebsiteId}", WebsiteId);
            _loadFailed = true;
        }
        else if (response is { IsThemed: true, Theme: { } theme })
        {
            ApplyLoadedTheme(theme);
            // Previews right after loading so the parent renders the stored theme and the contrast
            // warning reflects it from the start.
            await PreviewAsync();
        }
        // IsThemed == false: _palette stays null - genuinely unthemed
        // before the first apply-theme run. Presets can still be picked:
        // preset choice turns it "themed" on the next Save.

        _loading = false;
    }

    /// <summary>
    /// Overwrites every field from the stored theme, including the two that have no control. It
    /// then recomputes _presetKey, so a saved preset palette shows as selected again.
    /// </summary>
    private void ApplyLoadedTheme(SiteTheme theme)
    {
        _palette = theme.Palette;
        _headingFont = theme.Fonts.Heading;
        _bodyFont = theme.Fonts.Body;
        _baseFontPx = theme.Scale.BaseFontPx;
        _scaleRatio = theme.Scale.ScaleRatio;
        _radiusPx = theme.Scale.RadiusPx;
        _spacingUnitPx = theme.Scale.SpacingUnitPx;
        _containerMaxPx = theme.Scale.ContainerMaxPx;
        _presetKey = MatchPresetKey(_palette);
    }

    /// <summary>
    /// Returns the key of the first preset in SitePalettePresets.All whose eight colors all match.
    /// If none match, the null-conditional yields null, which means a custom palette.
    /// </summary>
    private static string? MatchPresetKey(SiteThemePalette palette)
        => SitePalettePresets.All
            .FirstOrDefault(p => PaletteEquals(p.Palette, palette))?
            .Key;

    /// <summary>
    /// Compares all eight colors case-insensitively, so "#ff0000" matches "#FF0000". "#f00" does
    /// not match "#ff0000", because the strings differ and no color parsing happens.
    /// </summary>
    private static bool PaletteEquals(Cyvidex.Shared.Dtos.SitePaletteDto a, SiteThemePalette b)
        => string.Equals(a.Primary, b.Primary, StringComparison.OrdinalIgnoreCase)
           && string.Equals(a.Secondary, b.Secondary, StringComparison.OrdinalIgnoreCase)
           && string.Equals(a.Accent, b.Accent, StringComparison.OrdinalIgnoreCase)
           && string.Equals(a.Background, b.Background, StringComparison.OrdinalIgnoreCase)
           && string.Equals(a.Surface, b.Surface, StringComparison.OrdinalIgnoreCase)
           && string.Equals(a.Text, b.Text, StringComparison.OrdinalIgnoreCase)
           && string.Equals(a.TextMuted, b.TextMuted, StringComparison.OrdinalIgnoreCase)
           && string.Equals(a.Border, b.Border, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Copies the preset DTO's eight colors field by field into the theme's palette type.
    /// SelectPresetAsync and BuildTheme use it to turn a preset into a SiteThemePalette.
    /// </summary>
    private static SiteThemePalette MapPalette(Cyvidex.Shared.Dtos.SitePaletteDto dto)
        => new(
            Primary: dto.Primary,
            Secondary: dto.Secondary,
            Accent: dto.Accent,
            Background: dto.Background,
            Surface: dto.Surface,
            Text: dto.Text,
            TextMuted: dto.TextMuted,
            Border: dto.Border);

    /// <summary>
    /// Clicking a preset replaces the palette and both fonts but leaves the base size, radius,
    /// spacing and other scale values as they are. Setting _palette here is what makes the editors
    /// and the save button appear on an unthemed site.
    /// </summary>
    private async Task SelectPresetAsync(string key)
    {
        _presetKey = key;
        // The key always comes from a card built from SitePalettePresets.All, so it names an
        // existing preset.
        var preset = SitePalettePresets.Get(key);
        _palette = MapPalette(preset.Palette);
        _headingFont = preset.HeadingFont;
        _bodyFont = preset.BodyFont;
        await PreviewAsync();
    }

    /// <summary>
    /// Assembles the theme from the panel's current state. Fonts/Scale come
    /// from whatever is currently loaded (either from the read or from defaults
    /// if no apply-theme run has happened yet); palette comes from <see cref="_palette"/>,
    /// which is never null by the time Save is clickable.
    /// </summary>
    private SiteTheme BuildTheme()
    {
        var palette = _palette ?? MapPalette(SitePalettePresets.Get(SitePalettePresets.DefaultKeyFor(OrgKind)).Palette);
        // Fonts and scale are taken from the current field values, so edits made after a preset
        // click are kept.
        var fonts = new SiteThemeFonts(_headingFont, _bodyFont);
        var scale = new SiteThemeScale(_baseFontPx, _scaleRatio, _radiusPx, _spacingUnitPx, _containerMaxPx);
        return new SiteTheme(palette, fonts, scale);
    }

    /// <summary>
    /// Does nothing while unthemed. This means no contrast value and no CSS reach the parent until
    /// a palette exists.
    /// </summary>
    private async Task PreviewAsync()
    {
        if (_palette is null)
        {
            return;
        }

        var theme = BuildTheme();
        // Computed before emitting, so the contrast warning updates even when emission fails. The
        // second color is fixed to white.
        _contrastRatio = SiteContrastMath.TryContrastRatio(theme.Palette.Primary, "#FFFFFF");

        try
        {
            // If Emit succeeds, any previous error is cleared and Save is enabled again. If Emit
            // throws InvalidThemeException, the previous CSS stays with the parent and the error
            // alert appears.
            var css = ThemeCssEmitter.Emit(theme);
            _emitError = null;
            await OnPreview.InvokeAsync(css);
        }
        catch (InvalidThemeException)
        {
            _emitError = "invalid";
        }
    }

    /// <summary>
    /// Ignores the call while a save is running or while there is no palette. It then sends the
    /// same theme that the preview used.
    /// </summary>
    private async Task SaveAsync()
    {
        if (_saving || _palette is null)
        {
            return;
        }

        _saving = true;
        try
        {
            var theme = BuildTheme();
            await Api.UpdateSiteThemeAsync(WebsiteId, theme);
            Snackbar.Add(L["ThemeSaved"], Severity.Success);
        }
        catch
        {
            Snackbar.Add(L["ThemeSaveFailed"], Severity.Error);
        }
        finally
        {
            _saving = false;
        }
    }
}
