/*
 * Manages one organization's invite link from a card. Apart from the no-organization notice, the
 * card has three states: loading skeletons, an empty state with a default-role picker and a create
 * button, and the active link with copy, rotate and revoke actions. OnParametersSetAsync loads the
 * current invite whenever OrganizationId changes. LoadAsync, RotateAsync and RevokeAsync all write
 * the shared _invite field, and BuildRenderTree picks its state by testing OrganizationId, then
 * _loading, then _invite. The _busy flag disables the action buttons while a rotate or revoke call
 * is pending.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Owner-facing invite-link card for a single Organization: display the active token's URL with
/// a copy button, mint a new token (rotating any previous one), or revoke the org's link
/// entirely. Composable component — the host page passes
/// <see cref="OrganizationId"/>. Calls
/// <see cref="ICyvidexApiClient.GetOrgInviteAsync"/> /
/// <see cref="ICyvidexApiClient.RotateOrgInviteAsync"/> /
/// <see cref="ICyvidexApiClient.RevokeOrgInviteAsync"/>.
/// </summary>
public class InviteLinkCard : ComponentBase
{
    /// <summary>
    /// Roles offered in the empty-state picker, in display order; each one is shown by its enum
    /// name.
    /// </summary>
    private static readonly OrgRole[] AvailableRoles =
    [
        OrgRole.Member,
        OrgRole.Trainer,
        OrgRole.Administrator,
    ];

    /// <summary>
    /// Guid.Empty means no organization: the card shows a notice and makes no API call.
    /// </summary>
    [Parameter, EditorRequired]
    public Guid OrganizationId { get; set; }

    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IJSRuntime JS { get; set; } = null!;
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Starts true, so any render before the first load finishes shows skeletons. With an empty
    /// OrganizationId it stays true, but that branch is never reached because the no-organization
    /// check returns first.
    /// </summary>
    private bool _loading = true;
    private InviteLinkDto? _invite;
    /// <summary>
    /// Role sent with the next rotate. LoadAsync syncs it to the loaded invite's default role, so
    /// rotating an active link keeps that role, since the picker only appears in the empty state.
    /// </summary>
    private OrgRole _pendingRole = OrgRole.Member;
    private bool _busy;
    /// <summary>
    /// Organization whose invite was last loaded. Comparing against it stops the host's re-renders
    /// with the same id from refetching, and its initial Guid.Empty means an empty OrganizationId
    /// never triggers a load.
    /// </summary>
    private Guid _loadedFor = Guid.Empty;

    /// <summary>
    /// Builds the shareable link from the app's base address. The trailing slash is trimmed before
    /// "/join/" is appended, so a base ending in "/" does not produce a double slash. The value is
    /// an empty string while no invite exists.
    /// </summary>
    private string InviteUrl => _invite is null
        ? string.Empty
        : Nav.BaseUri.TrimEnd('/') + "/join/" + _invite.Token;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudCard>(0);
        __builder.AddComponentParameter(1, "Class", "x-elevated");
        __builder.AddComponentParameter(2, "Elevation", 0);
        __builder.AddComponentParameter(3, "Style", "border-radius: 20px;");
        __builder.AddComponentParameter(4, "data-testid", "invite-link-card");
        __builder.AddAttribute(5, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<MudCardContent>(6);
            __builder2.AddAttribute(7, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenElement(8, "div");
                __builder3.AddAttribute(9, "class", "d-flex align-center gap-2 mb-3");

                __builder3.OpenComponent<MudIcon>(10);
                __builder3.AddComponentParameter(11, "Icon", Icons.Material.Filled.Link);
                __builder3.AddComponentParameter(12, "Color", Color.Primary);
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(13, "\r\n            ");

                __builder3.OpenComponent<MudText>(14);
                __builder3.AddComponentParameter(15, "Typo", Typo.h6);
                __builder3.AddAttribute(16, "ChildContent", (RenderFragment)(__builder4 => __builder4.AddContent(17, CL["InviteCardTitle"].Value)));
                __builder3.CloseComponent();

                __builder3.CloseElement();

                // This return, and the two below it, exit only this ChildContent fragment, so the
                // card content and card opened outside it are still closed further down.
                if (OrganizationId == Guid.Empty)
                {
                    __builder3.OpenComponent<MudText>(18);
                    __builder3.AddComponentParameter(19, "Typo", Typo.body2);
                    __builder3.AddComponentParameter(20, "Class", "mud-text-secondary");
                    __builder3.AddAttribute(21, "ChildContent", (RenderFragment)(__builder4 => __builder4.AddContent(22, CL["InviteCardNoOrg"].Value)));
                    __builder3.CloseComponent();
                    return;
                }

                // Tested after the organization check and before the invite check, so while a new
                // organization loads, the card never shows the previous organization's invite.
                if (_loading)
                {
                    __builder3.OpenComponent<MudSkeleton>(23);
                    __builder3.AddComponentParameter(24, "Height", "40px");
                    __builder3.AddComponentParameter(25, "SkeletonType", SkeletonType.Rectangle);
                    __builder3.AddComponentParameter(26, "Class", "mb-2");
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(27, "\r\n            ");

                    __builder3.OpenComponent<MudSkeleton>(28);
                    __builder3.AddComponentParameter(29, "Height", "40px");
                    __builder3.AddComponentParameter(30, "SkeletonType", SkeletonType.Rectangle);
                    __builder3.AddComponentParameter(31, "Width", "60%");
                    __builder3.CloseComponent();
                    return;
                }

                if (_invite is null)
                {
                    __builder3.OpenComponent<MudText>(32);
                    __builder3.AddComponentParameter(33, "Typo", Typo.body2);
                    __builder3.AddComponentParameter(34, "Class", "mud-text-secondary mb-3");
                    __builder3.AddAttribute(35, "ChildContent", (RenderFragment)(__builder4 => __builder4.AddContent(36, CL["InviteCardEmpty"].Value)));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(37, "\r\n            ");

                    // The picker only writes _pendingRole; nothing is sent until the create button
                    // runs RotateAsync with that role.
                    __builder3.OpenComponent<MudSelect<OrgRole>>(38);
                    __builder3.AddComponentParameter(39, "Value", _pendingRole);
                    __builder3.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<OrgRole>(this, v => { _pendingRole = v; }));
                    __builder3.AddComponentParameter(41, "Label", CL["InviteCardDefaultRole"].Value);
                    __builder3.AddComponentParameter(42, "Variant", Variant.Outlined);
                    __builder3.AddComponentParameter(43, "Dense", true);
                    __builder3.AddComponentParameter(44, "Class", "mb-3");
                    __builder3.AddAttribute(45, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        foreach (var role in AvailableRoles)
                        {
                            __builder4.OpenComponent<MudSelectItem<OrgRole>>(46);
                            __builder4.AddComponentParameter(47, "Value", role);
                            __builder4.AddAttribute(48, "ChildContent", (RenderFragment)(__builder5 => __builder5.AddContent(49, role.ToString())));
                            __builder4.CloseComponent();
                        }
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(50, "\r\n            ");

                    __builder3.OpenComponent<MudButton>(51);
                    __builder3.AddComponentParameter(52, "Variant", Variant.Filled);
                    __builder3.AddComponentParameter(53, "Color", Color.Primary);
                    __builder3.AddComponentParameter(54, "StartIcon", Icons.Material.Filled.Add);
                    // Creating and rotating both go through RotateAsync, whose result replaces
                    // _invite and switches the card to the active state.
                    __builder3.AddComponentParameter(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RotateAsync));
                    __builder3.AddComponentParameter(56, "Disabled", _busy);
                    __builder3.AddComponentParameter(57, "data-testid", "invite-link-create");
                    __builder3.AddAttribute(58, "ChildContent", (RenderFragment)(__builder4 => __builder4.AddContent(59, CL["InviteCardGenerate"].Value)));
                    __builder3.CloseComponent();
                    return;
                }

                __builder3.OpenComponent<MudText>(60);
                __builder3.AddComponentParameter(61, "Typo", Typo.body2);
                __builder3.AddComponentParameter(62, "Class", "mud-text-secondary mb-2");
                __builder3.AddAttribute(63, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.AddContent(64, CL["InviteCardDefaultRole"].Value);
                    __builder4.AddContent(65, ": ");
                    __builder4.OpenElement(66, "strong");
                    __builder4.AddContent(67, _invite.DefaultRole);
                    __builder4.CloseElement();
                    // The joined count appears only once at least one redemption is recorded.
                    if (_invite.RedemptionCount > 0)
                    {
                        __builder4.OpenElement(68, "span");
                        __builder4.AddMarkupContent(69, " · ");
                        __builder4.AddContent(70, _invite.RedemptionCount);
                        __builder4.AddContent(71, " ");
                        __builder4.AddContent(72, CL["InviteCardJoined"].Value);
                        __builder4.CloseElement();
                    }
                }));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(73, "\r\n            ");

                __builder3.OpenComponent<MudTextField<string>>(74);
                __builder3.AddComponentParameter(75, "Value", InviteUrl);
                __builder3.AddComponentParameter(76, "Variant", Variant.Outlined);
                __builder3.AddComponentParameter(77, "ReadOnly", true);
                __builder3.AddComponentParameter(78, "Adornment", Adornment.End);
                __builder3.AddComponentParameter(79, "AdornmentIcon", Icons.Material.Filled.ContentCopy);
                // The copy icon is the only trigger for CopyAsync. It does not set _busy, so
                // copying still works while a rotate or revoke is pending.
                __builder3.AddComponentParameter(80, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyAsync));
                __builder3.AddComponentParameter(81, "Class", "mb-3");
                __builder3.AddComponentParameter(82, "data-testid", "invite-link-url");
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(83, "\r\n            ");

                __builder3.OpenElement(84, "div");
                __builder3.AddAttribute(85, "class", "d-flex gap-2 flex-wrap");

                __builder3.OpenComponent<MudButton>(86);
                __builder3.AddComponentParameter(87, "Variant", Variant.Outlined);
                __builder3.AddComponentParameter(88, "StartIcon", Icons.Material.Filled.Refresh);
                __builder3.AddComponentParameter(89, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RotateAsync));
                // All action buttons read the same _busy flag, so neither rotate nor revoke can
                // start while either call is in flight.
                __builder3.AddComponentParameter(90, "Disabled", _busy);
                __builder3.AddComponentParameter(91, "data-testid", "invite-link-rotate");
                __builder3.AddAttribute(92, "ChildContent", (RenderFragment)(__builder4 => __builder4.AddContent(93, CL["InviteCardRotate"].Value)));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(94, "\r\n                ");

                __builder3.OpenComponent<MudButton>(95);
                __builder3.AddComponentParameter(96, "Variant", Variant.Outlined);
                __builder3.AddComponentParameter(97, "Color", Color.Error);
                __builder3.AddComponentParameter(98, "StartIcon", Icons.Material.Filled.Block);
                __builder3.AddComponentParameter(99, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RevokeAsync));
                __builder3.AddComponentParameter(100, "Disabled", _busy);
                __builder3.AddComponentParameter(101, "data-testid", "invite-link-revoke");
                __builder3.AddAttribute(102, "ChildContent", (RenderFragment)(__builder4 => __builder4.AddContent(103, CL["InviteCardRevoke"].Value)));
                __builder3.CloseComponent();

                __builder3.CloseElement();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Runs on every parameter pass but loads only when OrganizationId differs from the last loaded
    /// id: A followed by A again skips the fetch, while A followed by B reloads.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (OrganizationId != _loadedFor)
        {
            _loadedFor = OrganizationId;
            // _loadedFor is updated before the await, so a parameter pass that arrives during the
            // fetch with the same id does not start a second load.
            await LoadAsync();
        }
    }

    /// <summary>
    /// Sets _loading before awaiting, so while the fetch is pending the card renders skeletons
    /// instead of the previous state.
    /// </summary>
    private async Task LoadAsync()
    {
        if (OrganizationId == Guid.Empty)
        {
            _invite = null;
            _loading = false;
            return;
        }

        _loading = true;
        try
        {
            _invite = await Api.GetOrgInviteAsync(OrganizationId);
            // Only a non-null default role overwrites the picker; when no invite comes back, the
            // last chosen role is kept.
            if (_invite?.DefaultRole is { } loadedRole)
            {
                _pendingRole = loadedRole;
            }
        }
        catch
        {
            // 404 ("no invite yet") drives the empty state — don't toast.
            _invite = null;
        }
        finally
        {
            // Cleared in finally, so the card leaves the loading state after both success and
            // failure.
            _loading = false;
        }
    }

    /// <summary>"Generate/Rotate invite link" — POST either way; backend revokes the old one.</summary>
    private async Task RotateAsync()
    {
        // Set before the await, so the render that runs while the call is pending shows the
        // buttons disabled. Clearing it in finally keeps a failure from leaving them disabled.
        _busy = true;
        try
        {
            _invite = await Api.RotateOrgInviteAsync(OrganizationId, _pendingRole);
            Snackbar.Add(CL["InviteCardRotated"].Value, Severity.Success);
        }
        catch
        {
            // On failure _invite is left unchanged, so the card keeps showing its previous state.
            Snackbar.Add(CL["InviteCardRotateFailed"].Value, Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }

    private async Task RevokeAsync()
    {
        _busy = true;
        try
        {
            await Api.RevokeOrgInviteAsync(OrganizationId);
            // Cleared only after the call succeeds, so a failed revoke keeps the link visible. On
            // success, the card falls back to the empty state with the picker holding the last
            // role.
            _invite = null;
            Snackbar.Add(CL["InviteCardRevoked"].Value, Severity.Info);
        }
        catch
        {
            Snackbar.Add(CL["InviteCardRevokeFailed"].Value, Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }

    /// <summary>
    /// Copies the same InviteUrl the field displays, using the browser Clipboard API through JS
    /// interop. A snackbar appears only on success.
    /// </summary>
    private async Task CopyAsync()
    {
        try
        {
            await JS.InvokeVoidAsync("navigator.clipboard.writeText", InviteUrl);
            Snackbar.Add(CL["InviteCardCopied"].Value, Severity.Success);
        }
        catch
        {
            // Clipboard write can throw on insecure contexts — the visible field still has the
            // URL for a manual copy.
        }
    }
}
