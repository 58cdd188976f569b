/*
 * Renders a card that lets the user link the device's health store to their account, sync it now,
 * or unlink it. Everything hinges on Available: when the device client does not report the
 * expected store kind as available, status is never fetched and only a disabled button and hints
 * are shown. Otherwise OnInitializedAsync loads the integration status from the API, and its
 * Connected flag picks between the sync/disconnect pair and the single connect button. Each action
 * sets _busy to disable the buttons, calls the device, API or sync service, reloads status, and
 * swallows any exception so the card keeps the status it last loaded. The markup is built by hand
 * from nested fragments, with RenderText and RenderButton each wrapping one MudBlazor component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.DeviceHealth;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components
{
    public class HealthConnectCard : ComponentBase
    {
        /// <summary>
        /// The five icon constants hold inline SVG markup, passed unchanged as the Icon or
        /// StartIcon parameter of the icon and button components.
        /// </summary>
        private const string AndroidIcon = "<g><g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g></g><g><g><path d=\"M17.6,9.48l1.84-3.18c0.16-0.31,0.04-0.69-0.26-0.85c-0.29-0.15-0.65-0.06-0.83,0.22l-1.88,3.24 c-2.86-1.21-6.08-1.21-8.94,0L5.65,5.67c-0.19-0.29-0.58-0.38-0.87-0.2C4.5,5.65,4.41,6.01,4.56,6.3L6.4,9.48 C3.3,11.25,1.28,14.44,1,18h22C22.72,14.44,20.7,11.25,17.6,9.48z M7,15.25c-0.69,0-1.25-0.56-1.25-1.25 c0-0.69,0.56-1.25,1.25-1.25S8.25,13.31,8.25,14C8.25,14.69,7.69,15.25,7,15.25z M17,15.25c-0.69,0-1.25-0.56-1.25-1.25 c0-0.69,0.56-1.25,1.25-1.25s1.25,0.56,1.25,1.25C18.25,14.69,17.69,15.25,17,15.25z\"/></g></g>";
        private const string SyncIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4V1L8 5l4 4V6c3.31 0 6 2.69 6 6 0 1.01-.25 1.97-.7 2.8l1.46 1.46C19.54 15.03 20 13.57 20 12c0-4.42-3.58-8-8-8zm0 14c-3.31 0-6-2.69-6-6 0-1.01.25-1.97.7-2.8L5.24 7.74C4.46 8.97 4 10.43 4 12c0 4.42 3.58 8 8 8v3l4-4-4-4v3z\"/>";
        private const string LinkOffIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M17 7h-4v1.9h4c1.71 0 3.1 1.39 3.1 3.1 0 1.43-.98 2.63-2.31 2.98l1.46 1.46C20.88 15.61 22 13.95 22 12c0-2.76-2.24-5-5-5zm-1 4h-2.19l2 2H16zM2 4.27l3.11 3.11C3.29 8.12 2 9.91 2 12c0 2.76 2.24 5 5 5h4v-1.9H7c-1.71 0-3.1-1.39-3.1-3.1 0-1.59 1.21-2.9 2.76-3.07L8.73 11H8v2h2.73L13 15.27V17h1.73l4.01 4L20 19.74 3.27 3 2 4.27z\"/><path d=\"M0 24V0\" fill=\"none\"/>";
        private const string AddLinkIcon = "<path d=\"M0 0h24v24H0\" fill=\"none\"/><path d=\"M8 11h8v2H8zm12.1 1H22c0-2.76-2.24-5-5-5h-4v1.9h4c1.71 0 3.1 1.39 3.1 3.1zM3.9 12c0-1.71 1.39-3.1 3.1-3.1h4V7H7c-2.76 0-5 2.24-5 5s2.24 5 5 5h4v-1.9H7c-1.71 0-3.1-1.39-3.1-3.1zM19 12h-2v3h-3v2h3v3h2v-3h3v-2h-3z\"/>";
        private const string PhoneIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 1H8C6.34 1 5 2.34 5 4v16c0 1.66 1.34 3 3 3h8c1.66 0 3-1.34 3-3V4c0-1.66-1.34-3-3-3zm-2 20h-4v-1h4v1zm3.25-3H6.75V4h10.5v14z\"/>";

        [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.HealthConnectCard> L { get; set; } = default!;
        [Inject] private ICyvidexApiClient Api { get; set; } = default!;
        [Inject] private IDeviceHealthClient Device { get; set; } = default!;
        [Inject] private IHealthSyncService HealthSync { get; set; } = default!;

        /// <summary>
        /// Null until a load succeeds; every check compares Connected with true, so a null status
        /// reads as not connected.
        /// </summary>
        private HealthIntegrationStatusDto? _status;
        /// <summary>
        /// Passed as the Disabled value of every action button, so no second action can start while
        /// one is awaiting.
        /// </summary>
        private bool _busy;

        /// <summary>
        /// Re-read from the device client on every access, so content and actions follow its
        /// current report; both the kind match and IsAvailable are required.
        /// </summary>
        private bool Available => Device.Kind == HealthStoreKind.HealthConnect && Device.IsAvailable;

        private Color StatusColor => _status?.Connected == true ? Color.Success : Color.Default;
        private string StatusText => _status?.Connected == true ? L["StatusConnected"].Value : L["StatusDisconnected"].Value;

        protected override async Task OnInitializedAsync()
        {
            // With no usable store there is nothing to show a status for, so the API is not called
            // and _status stays null.
            if (Available)
            {
                await LoadAsync().ConfigureAwait(false);
            }
        }

        private async Task LoadAsync()
        {
            // On failure the assignment never runs, so _status keeps its previous value: null on
            // the first load, the older status on a later reload.
            try { _status = await Api.GetHealthStatusAsync().ConfigureAwait(false); }
            catch { /* status fetch failure → render the not-connected button */ }
        }

        private async Task Connect()
        {
            _busy = true;
            try
            {
                // A false result, such as a declined permission prompt, skips all three calls and
                // leaves the status unchanged.
                if (await Device.RequestPermissionsAsync(CancellationToken.None).ConfigureAwait(false))
                {
                    // Order matters for the display: the account is linked, one sync runs at once,
                    // and the reload then brings the new Connected and LastSyncAt into the chip
                    // and caption. If any step throws, the later steps are skipped.
                    await Api.ConnectHealthAsync().ConfigureAwait(false);
                    await HealthSync.SyncNowAsync().ConfigureAwait(false);
                    await LoadAsync().ConfigureAwait(false);
                }
            }
            catch { /* stay not-connected; the grant prompt is dismissible */ }
            finally { _busy = false; }
        }

        private async Task SyncNow()
        {
            _busy = true;
            // If the sync throws, the reload is skipped and the last sync time shown stays as it
            // was.
            try { await HealthSync.SyncNowAsync().ConfigureAwait(false); await LoadAsync().ConfigureAwait(false); }
            catch { }
            finally { _busy = false; }
        }

        private async Task Disconnect()
        {
            _busy = true;
            // A failed disconnect also skips the reload, so the card keeps showing the connected
            // actions.
            try { await Api.DisconnectHealthAsync().ConfigureAwait(false); await LoadAsync().ConfigureAwait(false); }
            catch { }
            finally { _busy = false; }
        }

        /// <summary>
        /// Content and actions are separate fragments rendered inside the card's body and action
        /// area; their sequence numbers only need to be stable within each builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCard>(0);
            builder.AddComponentParameter(1, "Class", "x-elevated");
            builder.AddComponentParameter(2, "Elevation", 0);
            builder.AddComponentParameter(3, "Style", "border-radius: 20px;");
            builder.AddComponentParameter(4, "data-testid", "health-connect-card");
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardContent>(6);
                card.AddComponentParameter(7, "ChildContent", (RenderFragment)BuildContent);
                card.CloseComponent();
                card.OpenComponent<MudCardActions>(8);
                card.AddComponentParameter(9, "ChildContent", (RenderFragment)BuildActions);
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex align-center gap-3 mb-2");

            builder.OpenComponent<MudIcon>(12);
            builder.AddComponentParameter(13, "Icon", AndroidIcon);
            builder.AddComponentParameter(14, "Size", Size.Large);
            builder.AddComponentParameter(15, "Color", Color.Primary);
            builder.CloseComponent();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "flex-grow-1");
            RenderText(builder, 18, Typo.h6, null, null, L["Name"]);
            RenderText(builder, 19, Typo.body2, null, "opacity:0.7;", L["Desc"]);
            builder.CloseElement();

            // The status chip appears only when the store is usable; its color and text both come
            // from the same Connected check.
            if (Available)
            {
                builder.OpenComponent<MudChip<string>>(20);
                builder.AddComponentParameter(21, "Size", Size.Small);
                builder.AddComponentParameter(22, "Color", StatusColor);
                builder.AddComponentParameter(23, "Variant", Variant.Filled);
                builder.AddComponentParameter(24, "data-testid", "health-connect-status");
                builder.AddComponentParameter(25, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, StatusText)));
                builder.CloseComponent();
            }

            builder.CloseElement();

            if (Available && _status?.Connected == true)
            {
                // Example: a LastSyncAt value is converted to the device's local time and
                // formatted with the short "g" pattern of the current culture before being placed
                // into the LastSync resource format; a null LastSyncAt shows the NeverSynced text
                // instead.
                var lastSync = _status!.LastSyncAt is { } at
                    ? string.Format(L["LastSync"].Value, at.LocalDateTime.ToString("g"))
                    : L["NeverSynced"].Value;
                RenderText(builder, 26, Typo.caption, null, "opacity:0.7;", lastSync);
            }

            // The unavailable and available hints are mutually exclusive, so exactly one of them
            // is rendered beside the always-present informational note below.
            if (!Available)
            {
                RenderText(builder, 27, Typo.caption, "d-block", "opacity:0.7;", L["UnavailableHint"]);
            }

            if (Available)
            {
                RenderText(builder, 28, Typo.caption, "d-block mt-1", "opacity:0.7;", L["SamsungHint"], "samsung-health-hint");
            }

            RenderText(builder, 29, Typo.caption, "d-block mt-1", "opacity:0.6;", L["InformationalOnly"]);
        }

        private void BuildActions(RenderTreeBuilder builder)
        {
            // Unavailable state: the button is disabled and gets no click handler, so it only
            // labels the situation.
            if (!Available)
            {
                RenderButton(builder, 30, Variant.Outlined, Color.Default, PhoneIcon, true, null, "health-connect-unavailable", L["Unavailable"]);
                return;
            }

            // Connected state shows two buttons sharing the one _busy flag, so a running sync also
            // blocks disconnect and the other way round.
            if (_status?.Connected == true)
            {
                RenderButton(builder, 31, Variant.Filled, Color.Primary, SyncIcon, _busy, SyncNow, "health-connect-sync-now", L["SyncNow"]);
                RenderButton(builder, 32, Variant.Outlined, Color.Error, LinkOffIcon, _busy, Disconnect, "health-connect-disconnect", L["Disconnect"]);
                return;
            }

            // Reached both when status is null, after a failed or skipped fetch, and when the API
            // reports not connected.
            RenderButton(builder, 33, Variant.Filled, Color.Primary, AddLinkIcon, _busy, Connect, "health-connect-connect", L["Connect"]);
        }

        /// <summary>
        /// Wrapping the component in a region gives it its own sequence space, so every call can
        /// reuse inner numbers 0 to 5 while callers keep distinct outer numbers. Class, Style and
        /// test id are left out entirely when null, so the component keeps its own defaults rather
        /// than receiving null.
        /// </summary>
        private static void RenderText(RenderTreeBuilder builder, int sequence, Typo typo, string? cssClass, string? style, string text, string? testId = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", typo);
            if (cssClass is not null)
            {
                builder.AddComponentParameter(2, "Class", cssClass);
            }
            if (style is not null)
            {
                builder.AddComponentParameter(3, "Style", style);
            }
            if (testId is not null)
            {
                builder.AddComponentParameter(4, "data-testid", testId);
            }
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Same region scheme as RenderText. A null onClick adds no OnClick parameter at all;
        /// otherwise the callback is created with this component as receiver, so Blazor re-renders
        /// the card when the action task completes and _busy has been reset.
        /// </summary>
        private void RenderButton(RenderTreeBuilder builder, int sequence, Variant variant, Color color, string icon, bool disabled, Func<Task>? onClick, string testId, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudButton>(0);
            builder.AddComponentParameter(1, "Variant", variant);
            builder.AddComponentParameter(2, "Color", color);
            builder.AddComponentParameter(3, "StartIcon", icon);
            builder.AddComponentParameter(4, "Disabled", disabled);
            if (onClick is not null)
            {
                builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            }
            builder.AddComponentParameter(6, "data-testid", testId);
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
