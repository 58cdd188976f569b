using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Theming;

namespace Cyvidex.App.Shared.Localization;

/// <summary>Toggles the light/dark theme of the app through <see cref="IThemeProvider"/>.</summary>
public class ThemeSwitcher : ComponentBase, IDisposable
{
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = null!;
    [Inject] private IThemeProvider Theme { get; set; } = null!;
    [Inject] private ILogger<ThemeSwitcher> Logger { get; set; } = null!;

    /// <summary>
    /// Paired with Dispose. Without the unsubscribe, the provider would keep this component and
    /// call it after it leaves the page.
    /// </summary>
    protected override void OnInitialized() => Theme.Changed += OnThemeChanged;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTooltip>(0);
        builder.AddComponentParameter(1, "Text", CL["ToggleTheme"].Value);
        builder.AddComponentParameter(2, "Arrow", true);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(tooltip =>
        {
            tooltip.OpenComponent<MudIconButton>(4);
            // Shows the mode a click switches to, so the LightMode icon appears while dark mode is
            // on.
            tooltip.AddComponentParameter(5, "Icon", Theme.IsDarkMode ? Icons.Material.Filled.LightMode : Icons.Material.Filled.DarkMode);
            tooltip.AddComponentParameter(6, "Color", Color.Inherit);
            tooltip.AddComponentParameter(7, "aria-label", CL["ToggleTheme"].Value);
            tooltip.AddComponentParameter(8, "data-testid", "theme-switcher");
            tooltip.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
                this, () => Theme.SetDarkModeAsync(!Theme.IsDarkMode)));
            tooltip.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Changed may be raised outside the renderer's context, hence InvokeAsync. This void handler
    /// cannot await, so the task goes to ObserveRenderTask with a label instead.
    /// </summary>
    private void OnThemeChanged() => InvokeAsync(StateHasChanged).ObserveRenderTask(Logger, nameof(ThemeSwitcher) + ".OnThemeChanged");

    public void Dispose() => Theme.Changed -= OnThemeChanged;
}
