/*
 * Renders a wellness dashboard card by building the Blazor render tree directly in C#. On
 * initialization it loads the integration status from the API into _status, and that field plus
 * the device client's IsAvailable flag decide the conditional parts: the status chip, the
 * last-sync caption or the unavailable hint, and which of three buttons appears. Connect asks the
 * device for permission, registers the connection with the API, syncs and reloads the status.
 * SyncNow syncs and reloads. Both set _busy to disable the active button while they run, and both
 * swallow failures so the card keeps its last known status.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.DeviceHealth;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Wellness dashboard card for the Device Health integration:
/// a compact card with provider name, icon (heart), connection
/// status, and last sync timestamp. When the device health service is not
/// available, the card shows a hint and a disabled button instead.
///
/// NOTE: This is informational wellness data, NOT a regulated medical device.
/// </summary>
public class GoogleHealthCard : ComponentBase
{
    /// <summary>
    /// Card title, written as a literal; every other visible text comes from the localizer.
    /// </summary>
    private const string ProviderLabel = "Device Health";
    /// <summary>
    /// SVG inner markup passed as the MudIcon Icon value; MudBlazor draws such strings inside its
    /// own svg element.
    /// </summary>
    private const string ProviderIcon =
        "<rect fill=\"none\" height=\"24\" width=\"24\"/>" +
        "<path d=\"M10.5,13H8v-3h2.5V7.5h3V10H16v3h-2.5v2.5h-3V13z " +
        "M12,2L4,5v6.09c0,5.05,3.41,9.76,8,10.91c4.59-1.15,8-5.86,8-10.91V5L12,2 z\"/>";

    /// <summary>
    /// This and the next two strings are StartIcon markup, one for each button BuildActions can
    /// render.
    /// </summary>
    private const string SyncIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/>" +
        "<path d=\"M12 4V1L8 5l4 4V6c3.31 0 6 2.69 6 6 0 1.01-.25 1.97-.7 2.8l1.46 1.46C19.54 15.03 20 13.57 20 12c0-4.42-3.58-8-8-8zm0 14c-3.31 0-6-2.69-6-6 0-1.01.25-1.97.7-2.8L5.24 7.74C4.46 8.97 4 10.43 4 12c0 4.42 3.58 8 8 8v3l4-4-4-4v3z\"/>";

    private const string ConnectIcon =
        "<path d=\"M0 0h24v24H0\" fill=\"none\"/>" +
        "<path d=\"M8 11h8v2H8zm12.1 1H22c0-2.76-2.24-5-5-5h-4v1.9h4c1.71 0 3.1 1.39 3.1 3.1zM3.9 12c0-1.71 1.39-3.1 3.1-3.1h4V7H7c-2.76 0-5 2.24-5 5s2.24 5 5 5h4v-1.9H7c-1.71 0-3.1-1.39-3.1-3.1zM19 12h-2v3h-3v2h3v3h2v-3h3v-2h-3z\"/>";

    private const string UnavailableIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/>" +
        "<path d=\"M16 1H8C6.34 1 5 2.34 5 4v16c0 1.66 1.34 3 3 3h8c1.66 0 3-1.34 3-3V4c0-1.66-1.34-3-3-3zm-2 20h-4v-1h4v1zm3.25-3H6.75V4h10.5v14z\"/>";

    private const bool ShowSamsungHint = false;

    /// <summary>
    /// Keys resolve against the resources tied to the compile-only marker class of the same name,
    /// not against this component type.
    /// </summary>
    [Inject] private IStringLocalizer<Resources.Components.GoogleHealthCard> L { get; set; } = default!;
    [Inject] private IHealthSyncService HealthSync { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private IDeviceHealthClient HealthConnect { get; set; } = default!;

    /// <summary>
    /// Null until a load succeeds; every check uses Connected == true, so null reads as
    /// disconnected.
    /// </summary>
    private HealthIntegrationStatusDto? _status;
    /// <summary>
    /// True while Connect or SyncNow runs; bound to Disabled on both active buttons so a render
    /// during the call shows them disabled.
    /// </summary>
    private bool _busy;

    private Color StatusColor =>
        _status?.Connected == true ? Color.Success : Color.Default;

    private string StatusText =>
        _status?.Connected == true ? L["StatusConnected"].Value : L["StatusDisconnected"].Value;

    /// <summary>
    /// Sequence numbers are literal constants so Blazor's diffing can match frames between renders;
    /// gaps are allowed, but each number is used once.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Class", "x-elevated");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border-radius: 20px;");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(5);
            card.AddAttribute(6, "ChildContent", (RenderFragment)BuildContent);
            card.CloseComponent();

            // Starts at 57, after the content fragment's last number (55), which keeps numbers
            // unique across the whole card.
            card.OpenComponent<MudCardActions>(57);
            card.AddAttribute(58, "ChildContent", (RenderFragment)BuildActions);
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "d-flex align-center gap-3 mb-2");

        builder.OpenComponent<MudIcon>(9);
        builder.AddComponentParameter(10, "Icon", ProviderIcon);
        builder.AddComponentParameter(11, "Size", Size.Large);
        builder.AddComponentParameter(12, "Color", Color.Primary);
        builder.CloseComponent();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "flex-grow-1");

        builder.OpenComponent<MudText>(16);
        builder.AddComponentParameter(17, "Typo", Typo.h6);
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(b => b.AddContent(19, ProviderLabel)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(21);
        builder.AddComponentParameter(22, "Typo", Typo.body2);
        builder.AddComponentParameter(23, "Style", "opacity:0.7;");
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(b => b.AddContent(25, L["Desc"].Value)));
        builder.CloseComponent();

        builder.CloseElement();

        // The chip's colour and text both derive from _status, for example Success with the
        // connected text when Connected is true.
        if (HealthConnect.IsAvailable)
        {
            builder.OpenComponent<MudChip<string>>(26);
            builder.AddComponentParameter(27, "Size", (Size?)Size.Small);
            builder.AddComponentParameter(28, "Color", (Color?)StatusColor);
            builder.AddComponentParameter(29, "Variant", (Variant?)Variant.Filled);
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(b => b.AddContent(31, StatusText)));
            builder.CloseComponent();
        }

        builder.CloseElement();

        // The last-sync caption needs the device to be available and the status to say connected;
        // a null or disconnected status adds nothing here.
        if (HealthConnect.IsAvailable)
        {
            if (_status?.Connected == true)
            {
                builder.OpenComponent<MudText>(32);
                builder.AddComponentParameter(33, "Typo", Typo.caption);
                builder.AddComponentParameter(34, "Style", "opacity:0.7;");
                // With LastSyncAt set, the value is converted to local time, formatted with the
                // culture's short "g" pattern and placed into the LastSync resource's format slot;
                // with it null, NeverSynced is shown instead.
                builder.AddAttribute(35, "ChildContent", (RenderFragment)(b => b.AddContent(36,
                    _status?.LastSyncAt is { } lastSync
                        ? string.Format(L["LastSync"].Value, lastSync.LocalDateTime.ToString("g"))
                        : L["NeverSynced"].Value)));
                builder.CloseComponent();
            }
        }

        // On unavailable devices this hint takes the place of the chip and the sync caption.
        if (!HealthConnect.IsAvailable)
        {
            builder.OpenComponent<MudText>(37);
            builder.AddComponentParameter(38, "Typo", Typo.caption);
            builder.AddComponentParameter(39, "Class", "d-block");
            builder.AddComponentParameter(40, "Style", "opacity:0.7;");
            builder.AddAttribute(41, "ChildContent", (RenderFragment)(b => b.AddContent(42, L["UnavailableHint"].Value)));
            builder.CloseComponent();
        }

        // Added in every state, after whichever branch above ran.
        builder.OpenComponent<MudText>(50);
        builder.AddComponentParameter(51, "Typo", Typo.caption);
        builder.AddComponentParameter(52, "Class", "d-block mt-1");
        builder.AddComponentParameter(53, "Style", "opacity:0.6;");
        builder.AddAttribute(54, "ChildContent", (RenderFragment)(b => b.AddContent(55, L["InformationalOnly"].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Exactly one button is rendered: Sync now when available and connected, Connect when
    /// available and not connected (including a null status), or a disabled Unavailable button
    /// otherwise.
    /// </summary>
    private void BuildActions(RenderTreeBuilder builder)
    {
        if (HealthConnect.IsAvailable)
        {
            if (_status?.Connected == true)
            {
                builder.OpenComponent<MudButton>(59);
                builder.AddComponentParameter(60, "Variant", Variant.Filled);
                builder.AddComponentParameter(61, "Color", Color.Primary);
                builder.AddComponentParameter(62, "StartIcon", SyncIcon);
                builder.AddComponentParameter(63, "Disabled", _busy);
                builder.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SyncNow));
                // Attribute value that distinguishes which of the three buttons is on screen.
                builder.AddAttribute(65, "data-testid", "google-health-sync-now");
                builder.AddAttribute(66, "ChildContent", (RenderFragment)(b => b.AddContent(67, L["SyncNow"].Value)));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudButton>(68);
                builder.AddComponentParameter(69, "Variant", Variant.Filled);
                builder.AddComponentParameter(70, "Color", Color.Primary);
                builder.AddComponentParameter(71, "StartIcon", ConnectIcon);
                builder.AddComponentParameter(72, "Disabled", _busy);
                builder.AddComponentParameter(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Connect));
                builder.AddAttribute(74, "data-testid", "google-health-connect");
                builder.AddAttribute(75, "ChildContent", (RenderFragment)(b => b.AddContent(76, L["Connect"].Value)));
                builder.CloseComponent();
            }
        }
        else
        {
            builder.OpenComponent<MudButton>(77);
            builder.AddComponentParameter(78, "Variant", Variant.Outlined);
            builder.AddComponentParameter(79, "Color", Color.Default);
            builder.AddComponentParameter(80, "StartIcon", UnavailableIcon);
            // No OnClick is attached, and Disabled is fixed at true rather than tied to _busy.
            builder.AddComponentParameter(81, "Disabled", true);
            builder.AddAttribute(82, "data-testid", "google-health-unavailable");
            builder.AddAttribute(83, "ChildContent", (RenderFragment)(b => b.AddContent(84, L["Unavailable"].Value)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The first render happens before this finishes, so the card briefly shows the disconnected
    /// state; ComponentBase renders again once the task completes.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadAsync().ConfigureAwait(false);
    }

    private async Task LoadAsync()
    {
        // The catch-all means a failed request leaves _status unchanged, either null or the
        // previous successful result.
        try { _status = await Api.GetHealthStatusAsync().ConfigureAwait(false); }
        catch { /* offline shell keeps last known value */ }
    }

    private async Task Connect()
    {
        // The finally below resets the flag on success, denial and exception alike.
        _busy = true;
        try
        {
            // A false result skips the API, sync and reload calls, leaving the card disconnected
            // without an error.
            if (await HealthConnect.RequestPermissionsAsync(CancellationToken.None).ConfigureAwait(false))
            {
                // The connection is registered before the sync, and the reload comes last so the
                // card picks up the new Connected flag and sync time.
                await Api.ConnectHealthAsync().ConfigureAwait(false);
                await HealthSync.SyncNowAsync().ConfigureAwait(false);
                await LoadAsync().ConfigureAwait(false);
            }
        }
        catch
        {
            // Permission denied or hardware error: stays disconnected (offline-first,
            // no retry loop). The card simply shows Disconnected.
        }
        finally { _busy = false; }
    }

    private async Task SyncNow()
    {
        _busy = true;
        try
        {
            // An exception in the sync skips the reload, so the displayed status stays as it was.
            await HealthSync.SyncNowAsync().ConfigureAwait(false);
            await LoadAsync().ConfigureAwait(false);
        }
        catch { /* next opportunistic attempt retries */ }
        finally { _busy = false; }
    }
}
