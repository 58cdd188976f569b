/*
 * Builds the access-control connector card in hand-written render code, driven by a few fields.
 * OnInitializedAsync calls LoadAsync, which fetches the overview for OrgId and sets _loading and
 * _loadError. RenderContent then shows skeletons, an error with a retry button, or the connector
 * view or the registration form. RegisterAsync and ConfirmRevokeAsync call the API, set _busy to
 * disable the action buttons while they run, report through the snackbar and reload the overview.
 * The registration result lives only in _registration and shows above everything else until the
 * user dismisses it or revokes the connector.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.AccessControl;

/// <summary>
/// The org's access-control connector on /gym/access-control: the on-site program that
/// talks to the door controllers. Shows the connector's connection status, last contact,
/// installed version and update state, and the doors/readers it reported. Without a
/// connector, registers one by name; the one-time key and the connector's appsettings.json
/// are shown once, to be copied. A registered connector can be revoked (its tap history
/// stays).
/// </summary>
public class ConnectorCard : ComponentBase
{
    /// <summary>
    /// Shared strings such as Retry come from CL, and the card's own strings come from L.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Components.AccessControl.ConnectorCard> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Every API call passes this id, but the overview is fetched only on initialization, on retry
    /// and after an action, so a changed OrgId alone does not reload the card.
    /// </summary>
    [Parameter] public Guid OrgId { get; set; }

    /// <summary>
    /// Stays null when the API returns nothing. A failed fetch leaves the previous value in place,
    /// but _loadError hides it.
    /// </summary>
    private AccessControlOverviewDto? _overview;
    /// <summary>
    /// Starts true, so the first render, before LoadAsync finishes, shows the skeletons.
    /// </summary>
    private bool _loading = true;
    private bool _loadError;
    /// <summary>
    /// True while a register or revoke call runs; it disables the register and revoke buttons.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Bound to the name field. RegisterAsync trims it and clears it after a successful
    /// registration.
    /// </summary>
    private string _newName = string.Empty;

    // The one-time registration result; shown until dismissed, never reloaded.
    private ConnectorRegistrationDto? _registration;

    /// <summary>
    /// Null both when the overview is null and when it carries no connector; either case shows the
    /// register form.
    /// </summary>
    private ConnectorDto? Connector => _overview?.Connector;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Style", "border-radius:20px;");
        builder.AddComponentParameter(3, "Class", "x-elevated");
        // data-testid is not a MudCard parameter; it reaches the markup through MudBlazor's
        // captured unmatched attributes.
        builder.AddComponentParameter(4, "data-testid", "connector-card");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(6);
            card.AddAttribute(7, "ChildContent", (RenderFragment)RenderContent);
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        // The header renders in every state, and only its status chip depends on the load result.
        RenderHeader(builder);

        if (_loading)
        {
            builder.OpenComponent<MudSkeleton>(0);
            builder.AddComponentParameter(1, "Height", "40px");
            builder.AddComponentParameter(2, "SkeletonType", SkeletonType.Rectangle);
            builder.AddComponentParameter(3, "Class", "mb-2");
            builder.CloseComponent();

            builder.OpenComponent<MudSkeleton>(4);
            builder.AddComponentParameter(5, "Height", "40px");
            builder.AddComponentParameter(6, "SkeletonType", SkeletonType.Rectangle);
            builder.AddComponentParameter(7, "Width", "60%");
            builder.CloseComponent();
            // While loading, nothing else renders, not even a pending registration panel.
            return;
        }

        if (_loadError)
        {
            builder.OpenComponent<MudAlert>(8);
            builder.AddComponentParameter(9, "Severity", Severity.Error);
            builder.AddComponentParameter(10, "data-testid", "connector-load-error");
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(alert => alert.AddContent(12, L["LoadError"].Value)));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(13);
            builder.AddComponentParameter(14, "Variant", Variant.Text);
            builder.AddComponentParameter(15, "Class", "mt-2");
            // Retry runs LoadAsync again. Through the EventCallback, the component re-renders when
            // the handler first yields, which shows the skeleton, and again when the load ends.
            builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(18, CL["Retry"].Value)));
            builder.CloseComponent();
            return;
        }

        // The registration panel sits above the connector row, which appears beneath it once the
        // reload after registering succeeds.
        if (_registration is not null)
        {
            RenderRegistration(builder, _registration);
        }

        if (Connector is { } connector)
        {
            RenderConnector(builder, connector);
            // A null device list in the overview renders as the empty-list message.
            RenderDevices(builder, _overview?.Devices ?? []);
        }
        else
        {
            RenderRegisterForm(builder);
        }
    }

    /// <summary>
    /// Each region uses its own range of sequence numbers on the shared builder: content 0–18,
    /// header 20–36, connector 40–84, devices 90–107, form 120–146 and registration 150–189.
    /// Because no two regions share a number, the diff never matches elements from different
    /// regions.
    /// </summary>
    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "d-flex align-center gap-2 mb-3");

        builder.OpenComponent<MudIcon>(22);
        builder.AddComponentParameter(23, "Icon", Icons.Material.Filled.Router);
        builder.AddComponentParameter(24, "Color", Color.Primary);
        builder.CloseComponent();

        builder.OpenComponent<MudText>(25);
        builder.AddComponentParameter(26, "Typo", Typo.h6);
        builder.AddAttribute(27, "ChildContent", (RenderFragment)(title => title.AddContent(28, L["Title"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudSpacer>(29);
        builder.CloseComponent();

        // The chip shows only when the load succeeded and a connector exists.
        if (!_loading && !_loadError && Connector is { } connector)
        {
            var (color, key) = StatusOf(connector);
            builder.OpenComponent<MudChip<string>>(30);
            builder.AddComponentParameter(31, "Size", (Size?)Size.Small);
            builder.AddComponentParameter(32, "Color", (Color?)color);
            builder.AddComponentParameter(33, "Variant", (Variant?)Variant.Filled);
            builder.AddComponentParameter(34, "data-testid", "connector-status");
            builder.AddAttribute(35, "ChildContent", (RenderFragment)(chip => chip.AddContent(36, L[key].Value)));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    private void RenderConnector(RenderTreeBuilder builder, ConnectorDto connector)
    {
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "d-flex align-center gap-3 flex-wrap mb-3");
        builder.AddAttribute(42, "data-testid", "connector-row");

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "flex-grow-1");

        builder.OpenComponent<MudText>(45);
        builder.AddComponentParameter(46, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(47, "Style", "font-weight:600;");
        builder.AddAttribute(48, "ChildContent", (RenderFragment)(text => text.AddContent(49, connector.Name)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(50);
        builder.AddComponentParameter(51, "Typo", Typo.caption);
        builder.AddComponentParameter(52, "Class", "mud-text-secondary d-block");
        builder.AddAttribute(53, "ChildContent", (RenderFragment)(text => text.AddContent(54, LastSeenText(connector.LastSeenAt))));
        builder.CloseComponent();

        if (!string.IsNullOrWhiteSpace(connector.InstalledVersion))
        {
            builder.OpenComponent<MudText>(55);
            builder.AddComponentParameter(56, "Typo", Typo.caption);
            builder.AddComponentParameter(57, "Class", "mud-text-secondary d-block");
            builder.AddComponentParameter(58, "data-testid", "connector-version");
            builder.AddAttribute(59, "ChildContent", (RenderFragment)(text =>
                text.AddContent(60, string.Format(L["Version"].Value, connector.InstalledVersion))));
            builder.CloseComponent();
        }

        builder.CloseElement();

        if (UpdateStateOf(connector.UpdateState) is { } update)
        {
            builder.OpenComponent<MudChip<string>>(61);
            builder.AddComponentParameter(62, "Size", (Size?)Size.Small);
            builder.AddComponentParameter(63, "Color", (Color?)update.Color);
            builder.AddComponentParameter(64, "Variant", (Variant?)Variant.Outlined);
            builder.AddComponentParameter(65, "data-testid", "connector-update-state");
            builder.AddAttribute(66, "ChildContent", (RenderFragment)(chip => chip.AddContent(67, L[update.Key].Value)));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudButton>(68);
        builder.AddComponentParameter(69, "Size", Size.Small);
        builder.AddComponentParameter(70, "Variant", Variant.Outlined);
        builder.AddComponentParameter(71, "Color", Color.Error);
        builder.AddComponentParameter(72, "StartIcon", Icons.Material.Filled.LinkOff);
        builder.AddComponentParameter(73, "Disabled", _busy);
        builder.AddComponentParameter(74, "data-testid", "connector-revoke");
        // The lambda captures the connector from this render, so the dialog names the connector
        // that was on screen when the button was clicked.
        builder.AddComponentParameter(75, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmRevokeAsync(connector)));
        builder.AddAttribute(76, "ChildContent", (RenderFragment)(text => text.AddContent(77, L["Revoke"].Value)));
        builder.CloseComponent();

        builder.CloseElement();

        // A Failed state with no error text shows only the update chip.
        if (connector.UpdateState == ConnectorUpdateState.Failed && !string.IsNullOrWhiteSpace(connector.LastUpdateError))
        {
            builder.OpenComponent<MudAlert>(78);
            builder.AddComponentParameter(79, "Severity", Severity.Warning);
            builder.AddComponentParameter(80, "Dense", true);
            builder.AddComponentParameter(81, "Class", "mb-3");
            builder.AddComponentParameter(82, "data-testid", "connector-update-error");
            builder.AddAttribute(83, "ChildContent", (RenderFragment)(alert => alert.AddContent(84, connector.LastUpdateError)));
            builder.CloseComponent();
        }
    }

    private void RenderDevices(RenderTreeBuilder builder, IReadOnlyList<AccessDeviceDto> devices)
    {
        builder.OpenComponent<MudText>(90);
        builder.AddComponentParameter(91, "Typo", Typo.subtitle2);
        builder.AddComponentParameter(92, "Class", "mb-1");
        builder.AddAttribute(93, "ChildContent", (RenderFragment)(text => text.AddContent(94, L["Devices"].Value)));
        builder.CloseComponent();

        if (devices.Count == 0)
        {
            builder.OpenComponent<MudText>(95);
            builder.AddComponentParameter(96, "Typo", Typo.body2);
            builder.AddComponentParameter(97, "Class", "mud-text-secondary");
            builder.AddAttribute(98, "ChildContent", (RenderFragment)(text => text.AddContent(99, L["NoDevices"].Value)));
            builder.CloseComponent();
            // An empty device list shows the message instead of an empty MudList.
            return;
        }

        builder.OpenComponent<MudList<AccessDeviceDto>>(100);
        builder.AddComponentParameter(101, "Dense", true);
        builder.AddComponentParameter(102, "ReadOnly", true);
        builder.AddAttribute(103, "ChildContent", (RenderFragment)(list =>
        {
            foreach (var device in devices)
            {
                list.OpenComponent<MudListItem<AccessDeviceDto>>(104);
                // Keying each item by device id lets a reload match items by device rather than by
                // position.
                list.SetKey(device.Id);
                list.AddComponentParameter(105, "Value", device);
                list.AddComponentParameter(106, "Icon", Icons.Material.Filled.DoorFront);
                list.AddAttribute(107, "ChildContent", (RenderFragment)(item => RenderDevice(item, device)));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void RenderDevice(RenderTreeBuilder builder, AccessDeviceDto device)
    {
        // This writes into each list item's own fragment, so its sequence numbers can restart at 0
        // without clashing with the card's.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center gap-2 flex-wrap");
        builder.AddAttribute(2, "data-testid", "access-device-row");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "flex-grow-1");

        builder.OpenComponent<MudText>(5);
        builder.AddComponentParameter(6, "Typo", Typo.body2);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(8, device.Label)));
        builder.CloseComponent();

        // With a location of "Front door", the caption reads "Front door · " followed by the
        // last-seen text. A blank location leaves only the last-seen text.
        var details = string.IsNullOrWhiteSpace(device.Location)
            ? LastSeenText(device.LastSeenAt)
            : $"{device.Location} · {LastSeenText(device.LastSeenAt)}";
        builder.OpenComponent<MudText>(9);
        builder.AddComponentParameter(10, "Typo", Typo.caption);
        builder.AddComponentParameter(11, "Class", "mud-text-secondary");
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, details)));
        builder.CloseComponent();

        builder.CloseElement();

        // Devices use the enum overload of StatusOf, while the connector's chip uses its Online
        // flag.
        var (color, key) = StatusOf(device.Status);
        builder.OpenComponent<MudChip<string>>(14);
        builder.AddComponentParameter(15, "Size", (Size?)Size.Small);
        builder.AddComponentParameter(16, "Color", (Color?)color);
        builder.AddComponentParameter(17, "Variant", (Variant?)Variant.Outlined);
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(chip => chip.AddContent(19, L[key].Value)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderRegisterForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(120);
        builder.AddComponentParameter(121, "Typo", Typo.body2);
        builder.AddComponentParameter(122, "Class", "mud-text-secondary mb-3");
        builder.AddComponentParameter(123, "data-testid", "connector-none");
        builder.AddAttribute(124, "ChildContent", (RenderFragment)(text => text.AddContent(125, L["NoConnector"].Value)));
        builder.CloseComponent();

        builder.OpenElement(126, "div");
        builder.AddAttribute(127, "class", "d-flex align-center gap-2 flex-wrap");

        builder.OpenComponent<MudTextField<string>>(128);
        builder.AddComponentParameter(129, "Label", L["ConnectorName"].Value);
        builder.AddComponentParameter(130, "Placeholder", L["ConnectorNamePlaceholder"].Value);
        builder.AddComponentParameter(131, "Variant", Variant.Outlined);
        builder.AddComponentParameter(132, "Margin", Margin.Dense);
        builder.AddComponentParameter(133, "MaxLength", 100);
        builder.AddComponentParameter(134, "Style", "min-width:240px;");
        builder.AddComponentParameter(135, "data-testid", "connector-name-input");
        builder.AddComponentParameter(136, "Value", _newName);
        // A null value from the field is stored as empty, so the Trim in RegisterAsync never sees
        // null.
        builder.AddComponentParameter(137, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _newName = value ?? string.Empty));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(138);
        builder.AddComponentParameter(139, "Variant", Variant.Filled);
        builder.AddComponentParameter(140, "Color", Color.Primary);
        builder.AddComponentParameter(141, "StartIcon", Icons.Material.Filled.Add);
        // RegisterAsync checks the trimmed name again before making any call.
        builder.AddComponentParameter(142, "Disabled", _busy || string.IsNullOrWhiteSpace(_newName));
        builder.AddComponentParameter(143, "data-testid", "connector-register");
        builder.AddComponentParameter(144, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RegisterAsync));
        builder.AddAttribute(145, "ChildContent", (RenderFragment)(text => text.AddContent(146, L["Register"].Value)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderRegistration(RenderTreeBuilder builder, ConnectorRegistrationDto registration)
    {
        builder.OpenElement(150, "div");
        builder.AddAttribute(151, "class", "mb-4");
        builder.AddAttribute(152, "data-testid", "connector-registration");

        builder.OpenComponent<MudAlert>(153);
        builder.AddComponentParameter(154, "Severity", Severity.Warning);
        builder.AddComponentParameter(155, "Class", "mb-3");
        builder.AddAttribute(156, "ChildContent", (RenderFragment)(alert => alert.AddContent(157, L["KeyShownOnce"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(158);
        builder.AddComponentParameter(159, "Label", L["ApiKey"].Value);
        builder.AddComponentParameter(160, "Variant", Variant.Outlined);
        builder.AddComponentParameter(161, "ReadOnly", true);
        // The field is read-only, and its end adornment copies the same text through CopyAsync.
        builder.AddComponentParameter(162, "Value", registration.Token);
        builder.AddComponentParameter(163, "Adornment", Adornment.End);
        builder.AddComponentParameter(164, "AdornmentIcon", Icons.Material.Filled.ContentCopy);
        builder.AddComponentParameter(165, "AdornmentAriaLabel", L["Copy"].Value);
        builder.AddComponentParameter(166, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyAsync(registration.Token)));
        builder.AddComponentParameter(167, "Class", "mb-3");
        builder.AddComponentParameter(168, "data-testid", "connector-token");
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(169);
        builder.AddComponentParameter(170, "Label", L["AppSettings"].Value);
        builder.AddComponentParameter(171, "HelperText", L["AppSettingsHelp"].Value);
        builder.AddComponentParameter(172, "Variant", Variant.Outlined);
        builder.AddComponentParameter(173, "ReadOnly", true);
        builder.AddComponentParameter(174, "Lines", 6);
        builder.AddComponentParameter(175, "Style", "font-family:monospace;");
        builder.AddComponentParameter(176, "Value", registration.AppSettingsJson);
        builder.AddComponentParameter(177, "Adornment", Adornment.End);
        builder.AddComponentParameter(178, "AdornmentIcon", Icons.Material.Filled.ContentCopy);
        builder.AddComponentParameter(179, "AdornmentAriaLabel", L["Copy"].Value);
        builder.AddComponentParameter(180, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyAsync(registration.AppSettingsJson)));
        builder.AddComponentParameter(181, "data-testid", "connector-appsettings");
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(182);
        builder.AddComponentParameter(183, "Variant", Variant.Text);
        builder.AddComponentParameter(184, "Color", Color.Primary);
        builder.AddComponentParameter(185, "Class", "mt-2");
        builder.AddComponentParameter(186, "data-testid", "connector-registration-done");
        // Dismissing drops the only copy of the key and the settings JSON, since LoadAsync never
        // fills _registration.
        builder.AddComponentParameter(187, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _registration = null));
        builder.AddAttribute(188, "ChildContent", (RenderFragment)(text => text.AddContent(189, L["KeySaved"].Value)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        // Setting _loading hides all content, the registration panel included, until the fetch
        // ends.
        _loading = true;
        _loadError = false;
        try
        {
            // Null = no connector registered for the org (404), or no admin access.
            _overview = await Api.GetAccessControlOverviewAsync(OrgId);
        }
        catch (Exception)
        {
            // Any exception turns into the retry view; nothing is logged and no snackbar is shown.
            _loadError = true;
        }
        finally
        {
            _loading = false;
        }
    }

    private async Task RegisterAsync()
    {
        var name = _newName.Trim();
        // A blank or all-space name returns before any call and leaves _busy untouched.
        if (name.Length == 0) return;

        _busy = true;
        try
        {
            var registration = await Api.RegisterAccessConnectorAsync(OrgId, new RegisterConnectorRequest(name));
            // A null result ends in the same RegisterFailed message as an exception, and the typed
            // name is kept.
            if (registration is null)
            {
                Snackbar.Add(L["RegisterFailed"].Value, Severity.Error);
                return;
            }

            // Set before the reload, so the panel shows once loading ends. If the reload fails,
            // the load-error view hides the panel until a retry succeeds, but the value is kept.
            _registration = registration;
            _newName = string.Empty;
            Snackbar.Add(L["Registered"].Value, Severity.Success);
            // LoadAsync catches its own errors, so a failed reload reaches neither the catch below
            // nor the RegisterFailed message.
            await LoadAsync();
        }
        catch (Exception)
        {
            Snackbar.Add(L["RegisterFailed"].Value, Severity.Error);
        }
        finally
        {
            // _busy stays true through the reload and is cleared only here, on every path after
            // the name check.
            _busy = false;
        }
    }

    private async Task ConfirmRevokeAsync(ConnectorDto connector)
    {
        var parameters = new DialogParameters
        {
            ["Message"] = string.Format(L["RevokeConfirmBody"].Value, connector.Name),
            ["ConfirmText"] = L["Revoke"].Value,
        };
        var dialog = await DialogService.ShowAsync<ConfirmDialog>(L["RevokeConfirmTitle"].Value, parameters);
        var result = await dialog.Result;
        // A closed or cancelled dialog ends the method here, without touching _busy or the API.
        if (result is null || result.Canceled) return;

        _busy = true;
        try
        {
            // If this throws, the catch shows RevokeFailed and no reload runs, so the current view
            // stays.
            await Api.RevokeAccessConnectorAsync(OrgId, connector.Id);
            // Clears any pending registration panel, so a key shown for the revoked connector goes
            // away with it.
            _registration = null;
            Snackbar.Add(L["Revoked"].Value, Severity.Success);
            await LoadAsync();
        }
        catch (Exception)
        {
            Snackbar.Add(L["RevokeFailed"].Value, Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }

    private async Task CopyAsync(string text)
    {
        try
        {
            // Calls the browser's navigator.clipboard.writeText through JS interop. When the
            // context does not allow clipboard access, the call throws into the empty catch.
            await JS.InvokeVoidAsync("navigator.clipboard.writeText", text);
            // The Copied message appears only after the write succeeds.
            Snackbar.Add(L["Copied"].Value, Severity.Success);
        }
        catch
        {
            // Clipboard write can throw on insecure contexts — the visible field still
            // holds the text for a manual copy.
        }
    }

    private string LastSeenText(DateTimeOffset? lastSeenAt)
        => lastSeenAt is { } at
            ? string.Format(L["LastSeen"].Value, at.ToLocalTime().ToString("g"))
            : L["NeverSeen"].Value;

    // The live connection decides: not connected is offline, unless the connector never
    // reported a status at all.
    private static (Color Color, string Key) StatusOf(ConnectorDto connector)
        => connector.Online
            ? (Color.Success, "StatusOnline")
            : connector.Status == AccessConnectivityStatus.Unknown
                ? (Color.Default, "StatusUnknown")
                : (Color.Error, "StatusOffline");

    /// <summary>
    /// Any value other than Online or Offline, Unknown included, gives the neutral chip. Unlike the
    /// connector overload, no Online flag overrides the status here.
    /// </summary>
    private static (Color Color, string Key) StatusOf(AccessConnectivityStatus status) => status switch
    {
        AccessConnectivityStatus.Online => (Color.Success, "StatusOnline"),
        AccessConnectivityStatus.Offline => (Color.Error, "StatusOffline"),
        _ => (Color.Default, "StatusUnknown"),
    };

    // Idle / Unknown show nothing; a pushed, running or failed update shows a chip.
    private static (Color Color, string Key)? UpdateStateOf(ConnectorUpdateState state) => state switch
    {
        ConnectorUpdateState.Pushed => (Color.Info, "UpdatePushed"),
        ConnectorUpdateState.Updating => (Color.Info, "UpdateUpdating"),
        ConnectorUpdateState.Failed => (Color.Warning, "UpdateFailed"),
        _ => null,
    };
}
