/*
 * Renders a member's row actions in an organization: a status chip, a Suspend or Reactivate
 * button, a role-change button and a Remove button. OnParametersSetAsync loads the membership once
 * per organization and user pair. BuildRenderTree draws nothing until that load returns a value.
 * Suspend and Remove first ask for confirmation through ConfirmDialog, while Reactivate calls the
 * API directly. Each successful action goes through ReloadAsync, which refetches the membership
 * and then raises OnChanged so the parent list can refresh.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using MemberAdminActionsResources = Cyvidex.App.Shared.Resources.Components.Admin.MemberAdminActions;

namespace Cyvidex.App.Shared.Components.Admin;

/// <summary>
/// Actions sur un membre d'orga (T2.1–T2.3) : statut, Suspendre / Réactiver, changement de rôle et Retirer.
/// Les appels passent par <see cref="ICyvidexApiClient"/>.
///
/// <para>Le <b>Suspendre</b> n'est proposé qu'à un membre <see cref="MembershipStatus.Active"/> ; sinon c'est
/// <b>Réactiver</b>. Un refus du serveur (ex. garde-fou dernier-owner, 409) est rapporté par un avertissement sans
/// retirer la ligne.
/// </para>
/// </summary>
public class MemberAdminActions : ComponentBase
{
    /// <summary>
    /// These inline SVG fragments are passed as the Icon parameter of the MudIconButton instances
    /// built below.
    /// </summary>
    private const string SuspendIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M12,2C6.48,2,2,6.48,2,12s4.48,10,10,10s10-4.48,10-10S17.52,2,12,2z M11,16H9V8h2V16z M15,16h-2V8h2V16z\"/></g></g>";
    private const string ReactivateIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M12,2C6.48,2,2,6.48,2,12s4.48,10,10,10s10-4.48,10-10S17.52,2,12,2z M9.5,16.5v-9l7,4.5L9.5,16.5z\"/></g>";
    private const string ChangeRoleIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><g><circle cx=\"10\" cy=\"8\" r=\"4\"/><path d=\"M10.67,13.02C10.45,13.01,10.23,13,10,13c-2.42,0-4.68,0.67-6.61,1.82C2.51,15.34,2,16.32,2,17.35V20h9.26 C10.47,18.87,10,17.49,10,16C10,14.93,10.25,13.93,10.67,13.02z\"/><path d=\"M20.75,16c0-0.22-0.03-0.42-0.06-0.63l1.14-1.01l-1-1.73l-1.45,0.49c-0.32-0.27-0.68-0.48-1.08-0.63L18,11h-2l-0.3,1.49 c-0.4,0.15-0.76,0.36-1.08,0.63l-1.45-0.49l-1,1.73l1.14,1.01c-0.03,0.21-0.06,0.41-0.06,0.63s0.03,0.42,0.06,0.63l-1.14,1.01 l1,1.73l1.45-0.49c0.32,0.27,0.68,0.48,1.08,0.63L16,21h2l0.3-1.49c0.4-0.15,0.76-0.36,1.08-0.63l1.45,0.49l1-1.73l-1.14-1.01 C20.72,16.42,20.75,16.22,20.75,16z M17,18c-1.1,0-2-0.9-2-2s0.9-2,2-2s2,0.9,2,2S18.1,18,17,18z\"/></g></g>";
    private const string RemoveIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M14,8c0-2.21-1.79-4-4-4S6,5.79,6,8s1.79,4,4,4S14,10.21,14,8z M17,10v2h6v-2H17z M2,18v2h16v-2c0-2.66-5.33-4-8-4 S2,15.34,2,18z\"/></g>";

    /// <summary>
    /// OnParametersSetAsync fetches nothing while this or UserId is Guid.Empty.
    /// </summary>
    [Parameter] public Guid OrgId { get; set; }
    [Parameter] public Guid UserId { get; set; }
    /// <summary>Nature publique de l'orga (pour borner le dialogue de changement de rôle — F2).</summary>
    [Parameter] public OrganizationKind Kind { get; set; }
    /// <summary>Rendu compact (ligne de tableau) : sans la puce de statut.</summary>
    [Parameter] public bool Dense { get; set; }
    /// <summary>Signalé après une action effective, pour recharger la liste parente.</summary>
    [Parameter] public EventCallback OnChanged { get; set; }

    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<MemberAdminActionsResources> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService Dialogs { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Stays null until the first fetch returns, and while it is null the component renders
    /// nothing.
    /// </summary>
    private OrgMemberMembershipDto? _membership;
    /// <summary>
    /// Holds the pair the last fetch was issued for, starting as (Empty, Empty), so parent
    /// re-renders with the same ids do not refetch.
    /// </summary>
    private (Guid, Guid) _loadedKey;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A null result from GetOrgMemberMembershipAsync leaves the component empty rather than
        // showing buttons that act on an unknown member.
        if (_membership is null)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center gap-1");
        builder.AddAttribute(2, "data-testid", "member-actions-menu");
        // Stops clicks on these buttons from bubbling to click handlers on enclosing elements.
        builder.AddEventStopPropagationAttribute(3, "onclick", true);

        // In dense mode only the action buttons are rendered.
        if (!Dense)
        {
            var status = _membership.Status;
            builder.OpenComponent<MudChip<string>>(4);
            builder.AddComponentParameter(5, "Size", (Size?)Size.Small);
            builder.AddComponentParameter(6, "data-testid", "member-status-chip");
            builder.AddComponentParameter(7, "Color", (Color?)StatusColor(status));
            // Only Active is outlined; Suspended and any other status get a filled chip, which
            // sets them apart visually.
            builder.AddComponentParameter(8, "Variant", (Variant?)(status == MembershipStatus.Active ? Variant.Outlined : Variant.Filled));
            // The label is the enum member's name from ToString, not a localized string.
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(content => content.AddContent(10, status.ToString())));
            builder.CloseComponent();
        }

        // Any status other than Active, not just Suspended, gets the Reactivate button instead of
        // Suspend.
        if (_membership.Status == MembershipStatus.Active)
        {
            builder.OpenComponent<MudIconButton>(11);
            builder.AddComponentParameter(12, "Icon", SuspendIcon);
            builder.AddComponentParameter(13, "Size", Size.Small);
            builder.AddComponentParameter(14, "aria-label", L["Suspend"]);
            builder.AddComponentParameter(15, "data-testid", "member-suspend");
            builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SuspendAsync));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudIconButton>(17);
            builder.AddComponentParameter(18, "Icon", ReactivateIcon);
            builder.AddComponentParameter(19, "Size", Size.Small);
            builder.AddComponentParameter(20, "aria-label", L["Reactivate"]);
            builder.AddComponentParameter(21, "data-testid", "member-reactivate");
            builder.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ReactivateAsync));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudIconButton>(23);
        builder.AddComponentParameter(24, "Icon", ChangeRoleIcon);
        builder.AddComponentParameter(25, "Size", Size.Small);
        builder.AddComponentParameter(26, "aria-label", L["ChangeRole"]);
        builder.AddComponentParameter(27, "data-testid", "member-role-change");
        builder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenRoleDialogAsync));
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(30);
        builder.AddComponentParameter(31, "Icon", RemoveIcon);
        builder.AddComponentParameter(32, "Size", Size.Small);
        builder.AddComponentParameter(33, "Color", Color.Error);
        builder.AddComponentParameter(34, "aria-label", L["Remove"]);
        builder.AddComponentParameter(35, "data-testid", "member-remove");
        builder.AddComponentParameter(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveAsync));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Loads only when the (OrgId, UserId) pair differs from _loadedKey and both ids are set. For
    /// example, a first pass with OrgId set and UserId empty fetches nothing, and the next pass
    /// with both ids set fetches once.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (_loadedKey != (OrgId, UserId) && OrgId != Guid.Empty && UserId != Guid.Empty)
        {
            // The key is recorded before the await, so a parameter pass that arrives while the
            // fetch is pending with the same ids does not start a second fetch.
            _loadedKey = (OrgId, UserId);
            _membership = await Api.GetOrgMemberMembershipAsync(OrgId, UserId);
        }
    }

    /// <summary>
    /// Passes the localized strings as plain text through Value, because ConfirmedActionAsync takes
    /// strings.
    /// </summary>
    private Task SuspendAsync() => ConfirmedActionAsync(
        L["SuspendConfirmBody"].Value, L["Suspend"].Value,
        () => Api.SuspendOrgMemberAsync(OrgId, UserId), L["Suspended"].Value);

    private Task RemoveAsync() => ConfirmedActionAsync(
        L["RemoveConfirmBody"].Value, L["Remove"].Value,
        () => Api.RemoveOrgMemberAsync(OrgId, UserId), L["Removed"].Value);

    /// <summary>
    /// Unlike Suspend and Remove, reactivation runs with no confirmation dialog. A false result
    /// shows the refusal warning and leaves the state unchanged.
    /// </summary>
    private async Task ReactivateAsync()
    {
        if (await Api.ReactivateOrgMemberAsync(OrgId, UserId))
        {
            Snackbar.Add(L["Reactivated"], Severity.Success);
            await ReloadAsync();
        }
        else
        {
            Snackbar.Add(L["ActionRefused"], Severity.Warning);
        }
    }

    /// <summary>Confirmation, exécution, toast de succès + rechargement parent. Un refus (ex. 409) remonte
    /// en avertissement sans retirer la ligne.</summary>
    private async Task ConfirmedActionAsync(string body, string confirmText,
        Func<Task<bool>> action, string successText)
    {
        // The keys must match the parameter names ConfirmDialog declares. The confirm text is used
        // both as the dialog title and as the button label.
        var parameters = new DialogParameters { ["Message"] = body, ["ConfirmText"] = confirmText };
        // The first await yields the dialog reference, and the second waits for the dialog to
        // close.
        var result = await (await Dialogs.ShowAsync<ConfirmDialog>(confirmText, parameters)).Result;
        // Cancelling, or a null result, returns before the API call, so nothing changes and no
        // toast appears.
        if (result is null || result.Canceled)
        {
            return;
        }
        // A false return shows a warning and skips ReloadAsync, so the row and the parent list
        // keep their current state.
        if (await action())
        {
            Snackbar.Add(successText, Severity.Success);
            await ReloadAsync();
        }
        else
        {
            Snackbar.Add(L["ActionRefused"], Severity.Warning);
        }
    }

    private async Task OpenRoleDialogAsync()
    {
        // MemberRoleDialog receives the ids and the organization kind and performs the change
        // itself. This method makes no API call.
        var parameters = new DialogParameters
        {
            ["OrgId"] = OrgId,
            ["UserId"] = UserId,
            ["Kind"] = Kind,
            ["CurrentRole"] = _membership?.RoleInOrg ?? OrgRole.Member,
        };
        var result = await (await Dialogs.ShowAsync<MemberRoleDialog>(L["ChangeRoleTitle"], parameters)).Result;
        // Any result that is not cancelled triggers a reload, even though this method does not
        // check whether the role actually changed.
        if (result is not null && !result.Canceled)
        {
            await ReloadAsync();
        }
    }

    /// <summary>
    /// The local membership is refetched before OnChanged fires, so the buttons reflect the new
    /// status even if the parent does not re-render this row.
    /// </summary>
    private async Task ReloadAsync()
    {
        _membership = await Api.GetOrgMemberMembershipAsync(OrgId, UserId);
        await OnChanged.InvokeAsync();
    }

    /// <summary>Options de rôle disponibles selon la nature de l'orga (aligné F2).</summary>
    internal static OrgRole[] RoleOptionsFor(OrganizationKind kind) => kind switch
    {
        _ => [OrgRole.Member, OrgRole.Administrator],
    };

    /// <summary>
    /// Active maps to Success and Suspended to Warning. Every other status falls back to Default.
    /// </summary>
    private static Color StatusColor(MembershipStatus status) => status switch
    {
        MembershipStatus.Active => Color.Success,
        MembershipStatus.Suspended => Color.Warning,
        _ => Color.Default,
    };
}
