/*
 * Renders a MudBlazor dialog that lists the glucose shares returned by the API, lets the user
 * revoke each one, and adds a new read-only share for one picked user or organization.
 * BuildRenderTree and BuildDialogContent build the tree by hand from the fields _shares, _loading,
 * _busy, _recipientType and the two selections. The async handlers change those fields, and Blazor
 * re-renders after each event callback. OnInitializedAsync loads the list first, and each
 * successful add or revoke calls ReloadAsync, so the list is refetched rather than patched
 * locally.
 */
namespace Cyvidex.App.Shared.Components.Dialogs;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Dialogs;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

/// <summary>
/// Caregiver-sharing dialog for glucose data: toggle user vs org,
/// autocomplete to pick the target, then create a GlucoseShare. PHI warning is
/// always displayed because sharing means the recipient will see PHI.
/// </summary>
public class GlucoseShareDialog : ComponentBase
{
    /// <summary>
    /// CL supplies shared strings such as Done and ErrorOccurred, while L supplies this dialog's
    /// own texts. Dialog is cascaded by the MudBlazor dialog host and is used only to close.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<GlucoseShareDialog> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = default!;

    /// <summary>
    /// Holds the last list fetched by ReloadAsync. It is replaced as a whole, never edited in
    /// place, so it reflects the server after each add or revoke.
    /// </summary>
    private List<GlucoseShareDto> _shares = [];
    /// <summary>
    /// Starts true so the first render, before OnInitializedAsync finishes, shows a progress bar
    /// instead of the empty-list message.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// True only while AddShareAsync awaits the create call. It disables the Add button so a second
    /// click cannot submit again.
    /// </summary>
    private bool _busy;
    private string _recipientType = "user"; // "user" | "org"

    /// <summary>
    /// Only the selection that matches _recipientType is read. OnRecipientTypeChanged resets both
    /// to null.
    /// </summary>
    private UserSearchResultDto? _selectedUser;
    private OrgSearchResultDto? _selectedOrg;

    /// <summary>
    /// Sequence numbers are fixed literals that Blazor uses to diff renders. Each must stay unique
    /// across this method and BuildDialogContent and must not be computed at run time.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "Style", "min-width: 560px;");
        builder.AddComponentParameter(2, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(3);
            title.AddComponentParameter(4, "Typo", Typo.h6);
            title.AddComponentParameter(5, "ChildContent", (RenderFragment)(b => b.AddContent(6, L["Title"].Value)));
            title.CloseComponent();
        }));
        // The body is built by BuildDialogContent, whose sequence numbers lie between the title
        // numbers and the action numbers.
        builder.AddComponentParameter(7, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddComponentParameter(101, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(102);
            actions.AddComponentParameter(103, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            actions.AddComponentParameter(104, "ChildContent", (RenderFragment)(b => b.AddContent(105, CL["Done"].Value)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildDialogContent(RenderTreeBuilder content)
    {
        content.OpenComponent<MudAlert>(8);
        content.AddComponentParameter(9, "Severity", Severity.Warning);
        content.AddComponentParameter(10, "Variant", Variant.Outlined);
        content.AddComponentParameter(11, "Dense", true);
        content.AddComponentParameter(12, "Class", "mb-3");
        content.AddComponentParameter(13, "ChildContent", (RenderFragment)(b => b.AddContent(14, L["PhiWarning"].Value)));
        content.CloseComponent();

        // While loading, the method returns right after the bar, so the list and the add form
        // disappear too. This also happens during each reload after an add or revoke.
        if (_loading)
        {
            content.OpenComponent<MudProgressLinear>(15);
            content.AddComponentParameter(16, "Indeterminate", true);
            content.AddComponentParameter(17, "Color", Color.Primary);
            content.CloseComponent();
            return;
        }

        if (_shares.Count == 0)
        {
            content.OpenComponent<MudText>(18);
            content.AddComponentParameter(19, "Typo", Typo.body2);
            content.AddComponentParameter(20, "Class", "mud-text-secondary mb-2");
            content.AddComponentParameter(21, "ChildContent", (RenderFragment)(b => b.AddContent(22, L["NoShares"].Value)));
            content.CloseComponent();
        }
        else
        {
            content.OpenComponent<MudList<GlucoseShareDto>>(23);
            content.AddComponentParameter(24, "Dense", true);
            content.AddComponentParameter(25, "ChildContent", (RenderFragment)(list =>
            {
                // Each foreach iteration gets its own s, so every delete lambda captures the id of
                // its own row.
                foreach (var s in _shares)
                {
                    list.OpenComponent<MudListItem<GlucoseShareDto>>(26);
                    list.AddComponentParameter(27, "Dense", (bool?)true);
                    list.AddComponentParameter(28, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenElement(29, "div");
                        item.AddAttribute(30, "class", "d-flex align-center gap-2 flex-wrap");

                        item.OpenComponent<MudIcon>(31);
                        // A share with a user id shows a person icon. Any other share, which
                        // includes organization shares, shows a business icon.
                        item.AddComponentParameter(32, "Icon", s.SharedWithUserId.HasValue
                            ? Icons.Material.Filled.Person
                            : Icons.Material.Filled.Business);
                        item.AddComponentParameter(33, "Color", Color.Primary);
                        item.AddComponentParameter(34, "Size", Size.Small);
                        item.CloseComponent();

                        item.OpenComponent<MudText>(36);
                        item.AddComponentParameter(37, "Typo", Typo.body2);
                        item.AddComponentParameter(38, "Class", "flex-grow-1");
                        item.AddComponentParameter(39, "ChildContent", (RenderFragment)(b =>
                            b.AddContent(40, s.SharedWithUserDisplayName ?? s.SharedWithOrganizationName ?? "(unknown)")));
                        item.CloseComponent();

                        item.OpenComponent<MudIconButton>(42);
                        item.AddComponentParameter(43, "Icon", Icons.Material.Filled.Delete);
                        item.AddComponentParameter(44, "Color", Color.Error);
                        item.AddComponentParameter(45, "Size", Size.Small);
                        item.AddComponentParameter(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RevokeAsync(s.Id)));
                        item.CloseComponent();

                        item.CloseElement();
                    }));
                    list.CloseComponent();
                }
            }));
            content.CloseComponent();
        }

        content.OpenComponent<MudDivider>(47);
        content.AddComponentParameter(48, "Class", "my-4");
        content.CloseComponent();

        content.OpenComponent<MudText>(50);
        content.AddComponentParameter(51, "Typo", Typo.subtitle2);
        content.AddComponentParameter(52, "Class", "mb-2");
        content.AddComponentParameter(53, "ChildContent", (RenderFragment)(b => b.AddContent(54, L["AddShare"].Value)));
        content.CloseComponent();

        content.OpenComponent<MudRadioGroup<string>>(55);
        // Picking a radio runs OnRecipientTypeChanged, which also clears both selections.
        content.AddComponentParameter(56, "Value", _recipientType);
        content.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<string>(this, OnRecipientTypeChanged));
        content.AddComponentParameter(58, "ChildContent", (RenderFragment)(radios =>
        {
            radios.OpenComponent<MudRadio<string>>(59);
            radios.AddComponentParameter(60, "Value", "user");
            radios.AddComponentParameter(61, "ChildContent", (RenderFragment)(b => b.AddContent(62, L["RecipientUser"].Value)));
            radios.CloseComponent();

            radios.OpenComponent<MudRadio<string>>(64);
            radios.AddComponentParameter(65, "Value", "org");
            radios.AddComponentParameter(66, "ChildContent", (RenderFragment)(b => b.AddContent(67, L["RecipientOrg"].Value)));
            radios.CloseComponent();
        }));
        content.CloseComponent();

        // Only the picker for the current type is rendered. Any value other than "user" gets the
        // organization picker.
        if (_recipientType == "user")
        {
            content.OpenComponent<MudAutocomplete<UserSearchResultDto>>(68);
            content.AddComponentParameter(69, "Value", _selectedUser);
            content.AddComponentParameter(70, "ValueChanged", EventCallback.Factory.Create<UserSearchResultDto>(this, u => _selectedUser = u));
            content.AddComponentParameter(71, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<UserSearchResultDto>>>(SearchUsersAsync));
            content.AddComponentParameter(72, "Label", L["UserPickerLabel"].Value);
            // Returns an empty string for null so a cleared picker shows no text. An entry without
            // email renders as "Name (no email)".
            content.AddComponentParameter(73, "ToStringFunc", new Func<UserSearchResultDto, string>(u =>
                u is null ? string.Empty : u.DisplayName + " (" + (u.Email ?? "no email") + ")"));
            // Clearing the text resets the value to null, which disables the Add button. With
            // MinCharacters 0 the search also runs on empty text, and typing waits 200 ms before
            // querying.
            content.AddComponentParameter(74, "ResetValueOnEmptyText", true);
            content.AddComponentParameter(75, "CoerceText", true);
            content.AddComponentParameter(76, "ShowProgressIndicator", true);
            content.AddComponentParameter(77, "DebounceInterval", 200);
            content.AddComponentParameter(78, "MinCharacters", 0);
            content.AddComponentParameter(79, "Class", "mt-2");
            content.CloseComponent();
        }
        else
        {
            content.OpenComponent<MudAutocomplete<OrgSearchResultDto>>(80);
            content.AddComponentParameter(81, "Value", _selectedOrg);
            content.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<OrgSearchResultDto>(this, o => _selectedOrg = o));
            content.AddComponentParameter(83, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<OrgSearchResultDto>>>(SearchOrgsAsync));
            content.AddComponentParameter(84, "Label", L["OrgPickerLabel"].Value);
            content.AddComponentParameter(85, "ToStringFunc", new Func<OrgSearchResultDto, string>(o =>
                o is null ? string.Empty : $"{o.Name} ({o.Kind})"));
            content.AddComponentParameter(86, "ResetValueOnEmptyText", true);
            content.AddComponentParameter(87, "CoerceText", true);
            content.AddComponentParameter(88, "ShowProgressIndicator", true);
            content.AddComponentParameter(89, "DebounceInterval", 200);
            content.AddComponentParameter(90, "MinCharacters", 0);
            content.AddComponentParameter(91, "Class", "mt-2");
            content.CloseComponent();
        }

        content.OpenComponent<MudButton>(92);
        content.AddComponentParameter(93, "Color", Color.Primary);
        content.AddComponentParameter(94, "Variant", Variant.Filled);
        content.AddComponentParameter(95, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddShareAsync));
        // Disabled while a create is in flight or when the picker for the current type has nothing
        // chosen. For example, with type "org" and only _selectedUser set, _selectedOrg is null,
        // so the button stays disabled.
        content.AddComponentParameter(96, "Disabled", _busy || (_recipientType == "user" ? _selectedUser is null : _selectedOrg is null));
        content.AddComponentParameter(97, "StartIcon", Icons.Material.Filled.Add);
        content.AddComponentParameter(98, "Class", "mt-3");
        content.AddComponentParameter(99, "ChildContent", (RenderFragment)(b => b.AddContent(100, L["AddShare"].Value)));
        content.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await ReloadAsync();
    }

    /// <summary>
    /// Sets the loading flag before the await so the render during the fetch shows the progress
    /// bar. Exceptions from the fetch go to the caller.
    /// </summary>
    private async Task ReloadAsync()
    {
        _loading = true;
        var list = await Api.GetGlucoseSharesAsync();
        _shares = list.ToList();
        _loading = false;
    }

    /// <summary>
    /// Clearing both selections means switching type never leaves a stale pick that AddShareAsync
    /// or the Disabled check could read.
    /// </summary>
    private void OnRecipientTypeChanged(string newType)
    {
        _recipientType = newType;
        _selectedUser = null;
        _selectedOrg = null;
    }

    /// <summary>
    /// Both searches ask for at most 20 hits with no kind filter. They pass the autocomplete's
    /// token so a query that a newer one supersedes can be cancelled.
    /// </summary>
    private async Task<IEnumerable<UserSearchResultDto>> SearchUsersAsync(string value, CancellationToken ct)
        => await Api.SearchUsersAsync(value, limit: 20, kind: null, ct: ct);

    private async Task<IEnumerable<OrgSearchResultDto>> SearchOrgsAsync(string value, CancellationToken ct)
        => await Api.SearchOrgsAsync(value, limit: 20, kind: null, ct: ct);

    /// <summary>
    /// Builds a create DTO with exactly one target id set and read permission, sends it, and on
    /// success clears the pick and reloads the list.
    /// </summary>
    private async Task AddShareAsync()
    {
        GlucoseShareCreateDto? newShare;

        if (_recipientType == "user")
        {
            // Repeats the button's disabled rule, so the handler does nothing if it runs without a
            // selection.
            if (_selectedUser is null) return;
            newShare = new GlucoseShareCreateDto(
                SharedWithUserId: _selectedUser.Id,
                SharedWithOrganizationId: null,
                Permission: PlanSharePermission.Read);
        }
        else
        {
            if (_selectedOrg is null) return;
            newShare = new GlucoseShareCreateDto(
                SharedWithUserId: null,
                SharedWithOrganizationId: _selectedOrg.Id,
                Permission: PlanSharePermission.Read);
        }

        // The finally block resets _busy on every exit, including the null-result return and any
        // exception from the API.
        _busy = true;
        try
        {
            var created = await Api.CreateGlucoseShareAsync(newShare);
            // A null result counts as failure. The error snackbar is shown and the selection is
            // kept so the user can try again.
            if (created is null)
            {
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }

            _selectedUser = null;
            _selectedOrg = null;
            await ReloadAsync();
        }
        finally
        {
            _busy = false;
        }
    }

    /// <summary>
    /// Unlike AddShareAsync, this sets no busy flag. Any exception from the delete or the reload is
    /// caught and shown as the error snackbar, and the list is refreshed only if the delete
    /// returned normally.
    /// </summary>
    private async Task RevokeAsync(Guid shareId)
    {
        try
        {
            await Api.DeleteGlucoseShareAsync(shareId);
            await ReloadAsync();
        }
        catch
        {
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
    }

    /// <summary>
    /// Closes with Ok(true) in every case. Adds and revokes are already saved by their own API
    /// calls, so nothing is committed here.
    /// </summary>
    private void Close() => Dialog.Close(DialogResult.Ok(true));
}
