/*
 * Renders a MudBlazor dialog that lets the user pick a new role for one organisation member and
 * sends it through the API client. The dialog host supplies Dialog as a cascading value, and the
 * caller passes OrgId, UserId, Kind and CurrentRole. OnParametersSet seeds the selection from
 * CurrentRole. The select writes each pick back into _selectedRole, and SaveAsync sends that
 * value. A successful change closes the dialog with Ok(true); a refused change leaves it open with
 * a warning.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components.Admin;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using MemberAdminResources = Cyvidex.App.Shared.Resources.Components.Admin.MemberAdminActions;

namespace Cyvidex.App.Shared.Components.Dialogs;

public class MemberRoleDialog : ComponentBase
{
    /// <summary>
    /// Role shown in the select and sent on save; it starts as CurrentRole and follows each pick.
    /// </summary>
    private OrgRole _selectedRole;
    /// <summary>
    /// True while the API call runs; it disables the Save button, so a repeated click during the
    /// request does nothing.
    /// </summary>
    private bool _busy;

    [CascadingParameter]
    private IMudDialogInstance Dialog { get; set; } = null!;

    [Parameter] public Guid OrgId { get; set; }
    [Parameter] public Guid UserId { get; set; }
    [Parameter] public OrganizationKind Kind { get; set; }
    [Parameter] public OrgRole CurrentRole { get; set; }

    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<MemberAdminResources> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Recomputed on every render from Kind, so the listed roles follow the organisation kind the
    /// caller passed.
    /// </summary>
    private OrgRole[] RoleOptions => MemberAdminActions.RoleOptionsFor(Kind);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so Blazor's diff can match frames across renders;
        // keep them unique and constant when adding elements.
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudSelect<OrgRole>>(2);
            content.AddAttribute(3, "Label", (string)L["RoleLabel"]);
            content.AddAttribute(4, "data-testid", "member-role-select");
            content.AddAttribute(5, "Value", _selectedRole);
            content.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<OrgRole>(this, value => _selectedRole = value));
            content.AddAttribute(7, "ChildContent", (RenderFragment)(items =>
            {
                // Every role in the loop reuses sequence numbers 8 to 11, which Blazor treats as
                // successive items of the same source position.
                foreach (var role in RoleOptions)
                {
                    items.OpenComponent<MudSelectItem<OrgRole>>(8);
                    items.AddAttribute(9, "Value", role);
                    items.AddAttribute(10, "ChildContent", (RenderFragment)(text => text.AddContent(11, role.ToString())));
                    items.CloseComponent();
                }
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(12, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(13);
            actions.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, (string)CL["Cancel"])));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(17);
            actions.AddAttribute(18, "Color", Color.Primary);
            actions.AddAttribute(19, "Variant", Variant.Filled);
            actions.AddAttribute(20, "Disabled", _busy);
            actions.AddAttribute(21, "data-testid", "member-role-save");
            actions.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            actions.AddAttribute(23, "ChildContent", (RenderFragment)(text => text.AddContent(24, (string)CL["Save"])));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs each time the parent supplies parameters, so a parent re-render resets the selection to
    /// CurrentRole and drops an unsaved pick.
    /// </summary>
    protected override void OnParametersSet() => _selectedRole = CurrentRole;

    private void Cancel() => Dialog.Cancel();

    private async Task SaveAsync()
    {
        _busy = true;
        try
        {
            // True means the role changed and false means the request was refused. An exception
            // skips both branches and propagates, but the finally still clears _busy.
            var changed = await Api.SetOrgMemberRoleAsync(OrgId, UserId, _selectedRole);
            if (changed)
            {
                Snackbar.Add(L["RoleChanged"], Severity.Success);
                // Ok(true) lets the opener tell a saved change from a cancel.
                Dialog.Close(DialogResult.Ok(true));
            }
            else
            {
                // The dialog stays open so the user can choose another role or cancel.
                Snackbar.Add(L["ActionRefused"], Severity.Warning);
            }
        }
        finally
        {
            _busy = false;
        }
    }
}
