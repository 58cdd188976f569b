/*
 * Renders the signup page shell and keeps its MudBlazor theme in step with the injected theme
 * provider. It builds the render tree by hand: theme, popover, dialog and snackbar providers come
 * first, then a layout with a branded app bar and the routed page body. _currentTheme is set on
 * initialization, set again after the provider's one-time async initialization on first render,
 * and updated whenever the provider raises Changed. The Changed subscription made in OnInitialized
 * is removed in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Localization;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Theming;

namespace Cyvidex.App.Shared.Layout;

public class SignupLayout : LayoutComponentBase, IDisposable
{
    [Inject] private ILogger<SignupLayout> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IThemeProvider Theme { get; set; } = default!;

    /// <summary>
    /// Light is only the starting value; RefreshTheme replaces it before the first render.
    /// </summary>
    private MudTheme _currentTheme = CyvidexTheme.Light;

    /// <summary>
    /// Sequence numbers are fixed literals that let the renderer match frames between renders, so
    /// each must stay unique and unchanged across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudThemeProvider>(0);
        builder.AddComponentParameter(1, "Theme", _currentTheme);
        // IsDarkMode is read from the provider on each render, alongside the chosen palette.
        builder.AddComponentParameter(2, "IsDarkMode", Theme.IsDarkMode);
        builder.CloseComponent();

        builder.OpenComponent<MudPopoverProvider>(4);
        builder.CloseComponent();

        builder.OpenComponent<MudDialogProvider>(6);
        builder.CloseComponent();

        builder.OpenComponent<MudSnackbarProvider>(8);
        builder.CloseComponent();

        builder.OpenComponent<MudLayout>(10);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<MudAppBar>(12);
            layout.AddComponentParameter(13, "Color", Color.Primary);
            layout.AddComponentParameter(14, "Elevation", 1);
            layout.AddComponentParameter(15, "Dense", true);
            layout.AddAttribute(16, "ChildContent", (RenderFragment)(appBar =>
            {
                appBar.OpenElement(17, "div");
                appBar.AddAttribute(18, "class", "d-flex align-center ms-2 brand");
                appBar.AddMarkupContent(19, "<img src=\"_content/Cyvidex.App.Shared/img/cyvidex-logo.svg\" alt=\"Cyvidex\" class=\"brand-logo\">");
                appBar.OpenComponent<MudText>(20);
                appBar.AddComponentParameter(21, "Typo", Typo.h6);
                appBar.AddComponentParameter(22, "Class", "brand-text d-none d-sm-block ms-2");
                appBar.AddAttribute(23, "ChildContent", (RenderFragment)(title =>
                {
                    // The localized title is looked up again on every render.
                    title.AddContent(24, (string)CL["AppTitle"]);
                }));
                appBar.CloseComponent();
                appBar.CloseElement();

                appBar.OpenComponent<MudSpacer>(26);
                appBar.CloseComponent();

                appBar.OpenElement(28, "div");
                appBar.AddAttribute(29, "class", "d-flex align-center gap-1 flex-grow-0 flex-shrink-0");
                appBar.OpenComponent<ThemeSwitcher>(30);
                appBar.CloseComponent();
                appBar.OpenComponent<LanguageSwitcher>(32);
                appBar.CloseComponent();
                appBar.CloseElement();
            }));
            layout.CloseComponent();

            layout.OpenComponent<MudMainContent>(34);
            layout.AddComponentParameter(35, "Class", "mt-4");
            layout.AddAttribute(36, "ChildContent", (RenderFragment)(main =>
            {
                // Body is the page content that this layout wraps.
                main.AddContent(37, Body);
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        RefreshTheme();
        Theme.Changed += OnThemeChanged;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            try
            {
                // Runs once, after the first render; any failure is swallowed, and IsDarkMode
                // keeps whatever value the provider already reports.
                await Theme.InitializeAsync();
            }
            catch
            {
                // Keep the signup page available if theme initialization fails.
            }

            RefreshTheme();
            // A re-render is needed because the first render used the value from before
            // initialization.
            StateHasChanged();
        }
    }

    private void OnThemeChanged()
    {
        // The event can arrive outside the renderer's context, so the work is marshalled through
        // InvokeAsync; the task is not awaited and goes to ObserveRenderTask with the logger and a
        // label.
        InvokeAsync(() =>
        {
            RefreshTheme();
            StateHasChanged();
        }).ObserveRenderTask(Logger, nameof(SignupLayout) + ".OnThemeChanged");
    }

    private void RefreshTheme()
    {
        // For example, IsDarkMode true selects CyvidexTheme.Dark.
        _currentTheme = Theme.IsDarkMode ? CyvidexTheme.Dark : CyvidexTheme.Light;
    }

    public void Dispose()
    {
        // Without this, the provider would keep calling back into a disposed component.
        Theme.Changed -= OnThemeChanged;
    }
}
