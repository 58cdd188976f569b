using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

/// <summary>
/// Markdown composer for one help content entry across EN + DE, with a live preview. On the platform console
/// (<see cref="IsPlatform"/>) scope, org-kind and audience can be set as well.
/// </summary>
public partial class HelpContentEditDialog
{
    /// <summary>Null when creating a new entry, populated when editing an existing one.</summary>
    [Parameter] public HelpContentEditDto? Existing { get; set; }

    /// <summary>
    /// True when this form authors platform content (scope, org-kind and <see cref="HelpAudience"/> are
    /// adjustable and submitted); false for organization-level authoring.
    /// </summary>
    [Parameter] public bool IsPlatform { get; set; }

    [CascadingParameter]
    private IMudDialogInstance Dialog { get; set; } = null!;

    private MudForm _form = null!;

    private HelpContentKind _kind = HelpContentKind.Faq;

    private HelpCategory _category = HelpCategory.Other;
    private string _slug = string.Empty;
    private HelpContentStatus _status = HelpContentStatus.Draft;
    private int _sortOrder;
    private string _titleEn = string.Empty;
    private string _bodyEn = string.Empty;
    private string? _titleDe;
    private string? _bodyDe;

    private HelpContentScope _scope = HelpContentScope.Global;
    private OrganizationKind? _orgKind;
    private HelpAudience _audience;

    protected override void OnInitialized()
    {
        // When creating, the field defaults (Faq, Other, Draft, Global) stay in place.
        if (Existing is not null)
        {
            _kind = Existing.Kind;
            _category = Existing.Category;
            _slug = Existing.Slug;
            _status = Existing.Status;
            _sortOrder = Existing.SortOrder;
            _titleEn = Existing.TitleEn;
            _bodyEn = Existing.BodyEn;
            _titleDe = Existing.TitleDe;
            _bodyDe = Existing.BodyDe;
            _scope = Existing.Scope;
            _orgKind = Existing.OrgKind;
            _audience = Existing.Audience;
        }
    }

    private void Cancel() => Dialog.Cancel();

    private async Task Submit()
    {
        // Trigger a full validation pass explicitly so the field errors are shown.
        await _form.ValidateAsync();

        // Guard against a blank row ever getting through.
        if (string.IsNullOrWhiteSpace(_titleEn) || string.IsNullOrWhiteSpace(_bodyEn) || string.IsNullOrWhiteSpace(_slug))
        {
            Logger.LogWarning(
                "HelpContent.Edit.UI submit blocked by client validation (editing {IsEdit}, platform {IsPlatform})",
                Existing is not null, IsPlatform);
            // Returning leaves the dialog open so the user can correct the fields.
            return;
        }

        // Scope, org-kind and audience go out as null for organization authoring. Org-kind is kept
        // only for PlatformOwner scope, so a value picked under another scope is dropped. Bodies
        // are sent untrimmed, and blank German fields become null.
        var upsert = new HelpContentUpsertDto(
            Kind: _kind,
            Category: _category,
            Slug: _slug.Trim(),
            TitleEn: _titleEn.Trim(),
            BodyEn: _bodyEn,
            TitleDe: string.IsNullOrWhiteSpace(_titleDe) ? null : _titleDe.Trim(),
            BodyDe: string.IsNullOrWhiteSpace(_bodyDe) ? null : _bodyDe,
            Status: _status,
            SortOrder: _sortOrder,
            Scope: IsPlatform ? _scope : null,
            OrgKind: IsPlatform && _scope == HelpContentScope.PlatformOwner ? _orgKind : null,
            Audience: IsPlatform ? _audience : null);

        Logger.LogInformation(
            "HelpContent.Edit.UI confirmed upsert (editing {IsEdit}, platform {IsPlatform}, kind {Kind}, status {Status}, scope {Scope})",
            Existing is not null, IsPlatform, _kind, _status, IsPlatform ? _scope : null);

        // The caller receives the upsert DTO and is responsible for saving it.
        Dialog.Close(DialogResult.Ok(upsert));
    }

    private string CategoryLabel(HelpCategory category) => HelpCategoryLabels.Label(L, category);
}
