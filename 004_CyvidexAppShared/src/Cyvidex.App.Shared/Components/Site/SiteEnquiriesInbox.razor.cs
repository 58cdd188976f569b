/*
 * Renders an organization's website enquiries inbox as a hand-built Blazor render tree. When OrgId
 * changes, OnParametersSetAsync calls LoadAsync, which fills the loading, error, outcome, billing
 * and website-id fields. BuildBody reads those fields in a fixed order to choose one view: a
 * progress bar, an alert, an upgrade card, a link to the editor, or the filter chips plus a paged
 * grid. The grid pulls its rows through LoadPageAsync using the active status filter. The row
 * actions and the detail dialog call the submission APIs and then refresh the grid through the
 * reference it captured.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components.Data;
using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Site;

/// <summary>
/// Enquiries inbox for an org's website. Reads the site submission APIs
/// (<c>GetOrgWebsiteOutcomeAsync</c>, <c>GetOrgBillingAsync</c>,
/// <c>GetSiteFormSubmissionsAsync</c>, <c>UpdateSiteFormSubmissionStatusAsync</c>,
/// <c>DeleteSiteFormSubmissionAsync</c>) internally, keyed by <see cref="OrgId"/>,
/// and shows a status filter row and a grid of submissions.
/// </summary>
public class SiteEnquiriesInbox : ComponentBase
{
    /// <summary>
    /// SVG markup strings that are passed as the MudIconButton Icon parameter; MarkNewIcon is also
    /// reused as the empty-state icon.
    /// </summary>
    private const string MarkReadIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\" x=\"0\"/><path d=\"M12,19c0-3.87,3.13-7,7-7c1.08,0,2.09,0.25,3,0.68V6c0-1.1-0.9-2-2-2H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h8.08 C12.03,19.67,12,19.34,12,19z M4,6l8,5l8-5v2l-8,5L4,8V6z M17.34,22l-3.54-3.54l1.41-1.41l2.12,2.12l4.24-4.24L23,16.34L17.34,22z\"/></g>";
    private const string ArchiveIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20.54 5.23l-1.39-1.68C18.88 3.21 18.47 3 18 3H6c-.47 0-.88.21-1.16.55L3.46 5.23C3.17 5.57 3 6.02 3 6.5V19c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V6.5c0-.48-.17-.93-.46-1.27zM12 17.5L6.5 12H10v-2h4v2h3.5L12 17.5zM5.12 5l.81-1h12l.94 1H5.12z\"/>";
    private const string MarkNewIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M22,8.98V18c0,1.1-0.9,2-2,2H4c-1.1,0-2-0.9-2-2V6c0-1.1,0.9-2,2-2h10.1C14.04,4.32,14,4.66,14,5 c0,1.48,0.65,2.79,1.67,3.71L12,11L4,6v2l8,5l5.3-3.32C17.84,9.88,18.4,10,19,10C20.13,10,21.16,9.61,22,8.98z M16,5 c0,1.66,1.34,3,3,3s3-1.34,3-3s-1.34-3-3-3S16,3.34,16,5z\"/></g>";
    private const string EraseIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zm2.46-7.12l1.41-1.41L12 12.59l2.12-2.12 1.41 1.41L13.41 14l2.12 2.12-1.41 1.41L12 15.41l-2.12 2.12-1.41-1.41L10.59 14l-2.13-2.12zM15.5 4l-1-1h-5l-1 1H5v2h14V4z\"/>";

    /// <summary>
    /// Only a change from the last loaded value triggers a reload; see OnParametersSetAsync.
    /// </summary>
    [Parameter] public Guid OrgId { get; set; }

    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<SiteEnquiries> L { get; set; } = default!;
    [Inject] private ILogger<SiteEnquiriesInbox> Logger { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Starts true so the first render, which happens before LoadAsync finishes, shows the progress
    /// bar instead of an empty body.
    /// </summary>
    private bool _loading = true;
    private bool _loadError;
    private OrgWebsiteOutcome? _outcome;
    private OrgBillingDto? _billing;
    private OrganizationKind _orgKind;
    private Guid? _websiteId;
    private Guid _loadedOrgId;
    /// <summary>
    /// Set by the reference capture in BuildBody and replaced whenever the grid is recreated; null
    /// until the grid first renders, so every refresh call checks it first.
    /// </summary>
    private CyvidexDataGrid<SiteFormSubmissionDto>? _grid;
    /// <summary>
    /// The key drives which chip is highlighted and also keys the grid; the status beside it is
    /// what LoadPageAsync sends, with null meaning no status filter.
    /// </summary>
    private string _activeFilterKey = "all";
    private SiteFormSubmissionStatus? _activeStatus;

    /// <summary>
    /// One chip in the filter row: Key identifies it for highlighting, test ids and the grid key,
    /// and Status is the value sent to the API.
    /// </summary>
    private readonly record struct StatusFilter(string Key, string Label, SiteFormSubmissionStatus? Status);
    private List<StatusFilter> _statusFilters = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The page shell gets the localized heading, and BuildBody is passed as its ChildContent
        // so the body is rebuilt on each render.
        builder.OpenComponent<PageShell>(0);
        builder.AddComponentParameter(1, "Title", (string)L["EnquiriesHeading"]);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildBody);
        builder.CloseComponent();
    }

    private void BuildBody(RenderTreeBuilder builder)
    {
        // The checks run in priority order (loading, error, forbidden, not entitled, no website,
        // missing id), and each one returns early. A state later in the list never shows while an
        // earlier one holds.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(3);
            builder.AddComponentParameter(4, "Indeterminate", true);
            builder.AddComponentParameter(5, "Color", Color.Primary);
            builder.AddComponentParameter(6, "Class", "mb-4");
            builder.AddComponentParameter(7, "data-testid", "enquiries-loading");
            builder.CloseComponent();
            return;
        }

        if (_loadError)
        {
            builder.OpenComponent<MudAlert>(8);
            builder.AddComponentParameter(9, "Severity", Severity.Error);
            builder.AddComponentParameter(10, "data-testid", "enquiries-error");
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(12, (string)CL["ErrorOccurred"])));
            builder.CloseComponent();
            return;
        }

        if (_outcome == OrgWebsiteOutcome.Forbidden)
        {
            builder.OpenComponent<MudAlert>(13);
            builder.AddComponentParameter(14, "Severity", Severity.Warning);
            builder.AddComponentParameter(15, "data-testid", "enquiries-forbidden");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(17, (string)L["WebsiteAccessDenied"])));
            builder.CloseComponent();
            return;
        }

        if (_outcome == OrgWebsiteOutcome.NotEntitled)
        {
            builder.OpenComponent<SiteUpgradeCard>(18);
            // LoadAsync sets _loadError when billing comes back null, and the error branch runs
            // before this one, so the empty-string fallback only satisfies the nullable type.
            builder.AddComponentParameter(19, "CurrentTierName", _billing?.TierName ?? "");
            builder.AddComponentParameter(20, "Kind", _orgKind);
            builder.CloseComponent();
            return;
        }

        if (_outcome == OrgWebsiteOutcome.NoWebsite)
        {
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "data-testid", "enquiries-no-site");
            builder.OpenComponent<MudAlert>(23);
            builder.AddComponentParameter(24, "Severity", Severity.Info);
            builder.AddComponentParameter(25, "Class", "mb-3");
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(content => content.AddContent(27, (string)L["NoWebsiteYet"])));
            builder.CloseComponent();
            builder.OpenComponent<MudButton>(29);
            builder.AddComponentParameter(30, "Variant", Variant.Outlined);
            // Computed from the current URI on every render; see WebsiteEditorHref.
            builder.AddComponentParameter(31, "Href", WebsiteEditorHref);
            builder.AddComponentParameter(32, "data-testid", "enquiries-go-to-editor");
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(content => content.AddContent(34, (string)L["GoToWebsiteEditor"])));
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        // Reached when the outcome is Found but the API gave no website id, or when the outcome is
        // a value not handled above; the body then stays empty.
        if (_websiteId is null) return;

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "d-flex gap-2 flex-wrap mb-4");
        foreach (var filter in _statusFilters)
        {
            var active = _activeFilterKey == filter.Key;
            builder.OpenComponent<MudChip<string>>(37);
            builder.AddComponentParameter(38, "Color", (Color?)(active ? Color.Primary : Color.Default));
            builder.AddComponentParameter(39, "Variant", (Variant?)(active ? Variant.Filled : Variant.Outlined));
            // Each iteration captures its own filter variable, so every chip sets its own key and
            // status rather than the last one in the list.
            builder.AddComponentParameter(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetStatus(filter.Key, filter.Status)));
            builder.AddComponentParameter(41, "data-testid", "enquiries-filter-" + filter.Key);
            builder.AddAttribute(42, "ChildContent", (RenderFragment)(content => content.AddContent(43, filter.Label)));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenComponent<CyvidexDataGrid<SiteFormSubmissionDto>>(44);
        builder.AddComponentParameter(45, "Load", new Func<PagedRequest, CancellationToken, Task<PagedResult<SiteFormSubmissionDto>>>(LoadPageAsync));
        // Search is turned off because LoadPageAsync forwards only the page and page size, plus
        // the status filter.
        builder.AddComponentParameter(46, "Searchable", false);
        // Clicking a row opens the detail dialog, which may mark the submission Read first.
        builder.AddComponentParameter(47, "RowClick", EventCallback.Factory.Create<SiteFormSubmissionDto>(this, OpenDetailAsync));
        builder.AddComponentParameter(48, "TestId", "enquiries-grid");
        builder.AddAttribute(49, "Columns", (RenderFragment)BuildColumns);
        builder.AddAttribute(114, "MobileTemplate", (RenderFragment<SiteFormSubmissionDto>)(submission => row => BuildMobileRow(row, submission)));
        builder.AddAttribute(139, "EmptyContent", (RenderFragment)BuildEmptyContent);
        // Keying the grid on the filter key makes Blazor dispose the old grid and create a new one
        // when a chip changes the filter. The new grid starts with no old rows or paging and loads
        // through LoadPageAsync with the new _activeStatus.
        builder.SetKey(_activeFilterKey);
        // Runs again for each new grid instance, so _grid always points at the live grid that the
        // action handlers refresh.
        builder.AddComponentReferenceCapture(145, value => _grid = (CyvidexDataGrid<SiteFormSubmissionDto>)value);
        builder.CloseComponent();
    }

    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TemplateColumn<SiteFormSubmissionDto>>(50);
        builder.AddComponentParameter(51, "Title", CL["Status"].Value);
        builder.AddAttribute(52, "CellTemplate", (RenderFragment<CellContext<SiteFormSubmissionDto>>)(context => cell =>
        {
            cell.OpenComponent<MudChip<string>>(53);
            cell.AddComponentParameter(54, "Size", (Size?)Size.Small);
            // The chip color and label come from the same status mappings that the mobile row
            // uses, so both layouts look alike.
            cell.AddComponentParameter(55, "Color", (Color?)StatusColor(context.Item.Status));
            cell.AddComponentParameter(56, "Variant", (Variant?)Variant.Filled);
            cell.AddComponentParameter(57, "data-testid", "enquiry-status-chip");
            cell.AddAttribute(58, "ChildContent", (RenderFragment)(content => content.AddContent(59, StatusLabel(context.Item.Status))));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<SiteFormSubmissionDto, string>>(61);
        builder.AddComponentParameter(62, "Property", (Expression<Func<SiteFormSubmissionDto, string>>)(s => s.FormName));
        builder.AddComponentParameter(63, "Title", L["FormName"].Value);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<SiteFormSubmissionDto, string>>(65);
        // Submissions without a name show an em dash instead of an empty cell.
        builder.AddComponentParameter(66, "Property", (Expression<Func<SiteFormSubmissionDto, string>>)(s => s.SubmitterName ?? "—"));
        builder.AddComponentParameter(67, "Title", CL["Name"].Value);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<SiteFormSubmissionDto, string>>(69);
        builder.AddComponentParameter(70, "Property", (Expression<Func<SiteFormSubmissionDto, string>>)(s => s.SubmitterEmail ?? "—"));
        builder.AddComponentParameter(71, "Title", CL["Email"].Value);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<SiteFormSubmissionDto, string>>(73);
        // Shows the formatted UTC string; the fixed year-month-day hour:minute layout keeps
        // alphabetical order the same as time order.
        builder.AddComponentParameter(74, "Property", (Expression<Func<SiteFormSubmissionDto, string>>)(s => FormatTimestamp(s.CreatedAt)));
        builder.AddComponentParameter(75, "Title", CL["Created"].Value);
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<SiteFormSubmissionDto>>(77);
        builder.AddComponentParameter(78, "Title", L["Actions"].Value);
        builder.AddAttribute(79, "CellTemplate", (RenderFragment<CellContext<SiteFormSubmissionDto>>)(context => cell => BuildActions(cell, context.Item)));
        builder.CloseComponent();
    }

    private void BuildActions(RenderTreeBuilder builder, SiteFormSubmissionDto item)
    {
        builder.OpenElement(80, "div");
        builder.AddAttribute(81, "class", "d-flex gap-1");
        // Stops clicks on these buttons from bubbling up to the row, so an action does not also
        // fire RowClick and open the detail dialog.
        builder.AddEventStopPropagationAttribute(82, "onclick", true);

        builder.OpenComponent<MudIconButton>(83);
        builder.AddComponentParameter(84, "Icon", MarkReadIcon);
        builder.AddComponentParameter(85, "Size", Size.Small);
        // Each status button is disabled when the row already has that status, so only real
        // changes reach the update call.
        builder.AddComponentParameter(86, "Disabled", item.Status == SiteFormSubmissionStatus.Read);
        builder.AddComponentParameter(87, "data-testid", "enquiry-mark-read");
        builder.AddComponentParameter(88, "aria-label", L["MarkRead"]);
        builder.AddComponentParameter(89, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetSubmissionStatusAsync(item, SiteFormSubmissionStatus.Read)));
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(91);
        builder.AddComponentParameter(92, "Icon", ArchiveIcon);
        builder.AddComponentParameter(93, "Size", Size.Small);
        builder.AddComponentParameter(94, "Disabled", item.Status == SiteFormSubmissionStatus.Archived);
        builder.AddComponentParameter(95, "data-testid", "enquiry-mark-archived");
        builder.AddComponentParameter(96, "aria-label", L["MarkArchived"]);
        builder.AddComponentParameter(97, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetSubmissionStatusAsync(item, SiteFormSubmissionStatus.Archived)));
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(99);
        builder.AddComponentParameter(100, "Icon", MarkNewIcon);
        builder.AddComponentParameter(101, "Size", Size.Small);
        builder.AddComponentParameter(102, "Disabled", item.Status == SiteFormSubmissionStatus.New);
        builder.AddComponentParameter(103, "data-testid", "enquiry-mark-new");
        builder.AddComponentParameter(104, "aria-label", L["MarkNew"]);
        builder.AddComponentParameter(105, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetSubmissionStatusAsync(item, SiteFormSubmissionStatus.New)));
        builder.CloseComponent();

        // Erase is never disabled and is shown in the error color; EraseSubmissionAsync asks for
        // confirmation before deleting.
        builder.OpenComponent<MudIconButton>(107);
        builder.AddComponentParameter(108, "Icon", EraseIcon);
        builder.AddComponentParameter(109, "Size", Size.Small);
        builder.AddComponentParameter(110, "Color", Color.Error);
        builder.AddComponentParameter(111, "data-testid", "enquiry-erase");
        builder.AddComponentParameter(112, "aria-label", L["Erase"]);
        builder.AddComponentParameter(113, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EraseSubmissionAsync(item)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// The compact row for narrow screens shows a bold heading (the submitter name, or the form
    /// name if there is no submitter), a status chip, and a caption with the form name and UTC
    /// time. It has no action buttons, so actions there go through the row click.
    /// </summary>
    private void BuildMobileRow(RenderTreeBuilder builder, SiteFormSubmissionDto submission)
    {
        builder.OpenElement(115, "div");
        builder.AddAttribute(116, "data-testid", "enquiry-row");

        builder.OpenElement(117, "div");
        builder.AddAttribute(118, "class", "d-flex align-center justify-space-between gap-2");
        builder.OpenComponent<MudText>(119);
        builder.AddComponentParameter(120, "Typo", Typo.body1);
        builder.AddComponentParameter(121, "Style", "font-weight:600;");
        builder.AddAttribute(122, "ChildContent", (RenderFragment)(content => content.AddContent(123, submission.SubmitterName ?? submission.FormName)));
        builder.CloseComponent();
        builder.OpenComponent<MudChip<string>>(125);
        builder.AddComponentParameter(126, "Size", (Size?)Size.Small);
        builder.AddComponentParameter(127, "Color", (Color?)StatusColor(submission.Status));
        builder.AddComponentParameter(128, "Variant", (Variant?)Variant.Filled);
        builder.AddAttribute(129, "ChildContent", (RenderFragment)(content => content.AddContent(130, StatusLabel(submission.Status))));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<MudText>(132);
        builder.AddComponentParameter(133, "Typo", Typo.caption);
        builder.AddComponentParameter(134, "Class", "mud-text-secondary");
        builder.AddAttribute(135, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(136, submission.FormName);
            content.AddContent(137, " · ");
            content.AddContent(138, FormatTimestamp(submission.CreatedAt));
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void BuildEmptyContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(140, "div");
        builder.AddAttribute(141, "data-testid", "enquiries-empty");
        builder.OpenComponent<EmptyState>(142);
        builder.AddComponentParameter(143, "Icon", MarkNewIcon);
        // Shown by the grid when a page load returns no rows, which includes a filter that matches
        // nothing.
        builder.AddComponentParameter(144, "Message", L["NoEnquiriesYet"].Value);
        builder.CloseComponent();
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // Built here because the localizers are injected before OnInitialized runs. The list order
        // sets the chip order, and "all" carries a null status that is passed unchanged to the
        // submissions call.
        _statusFilters =
        [
            new("all", CL["All"].Value, null),
            new("new", L["StatusNew"].Value, SiteFormSubmissionStatus.New),
            new("read", L["StatusRead"].Value, SiteFormSubmissionStatus.Read),
            new("archived", L["StatusArchived"].Value, SiteFormSubmissionStatus.Archived),
        ];
    }

    protected override async Task OnParametersSetAsync()
    {
        // Reload whenever OrgId differs from what we last loaded for.
        if (OrgId != _loadedOrgId)
        {
            // The loaded id is recorded before the await, so another parameter set for the same
            // org during the load does not start a second load.
            _loadedOrgId = OrgId;
            await LoadAsync();
        }
    }

    private async Task LoadAsync()
    {
        // Clears everything from any previous org first, so a stale outcome, website id or billing
        // record cannot be shown while the new org loads or after it fails.
        _loading = true;
        _loadError = false;
        _outcome = null;
        _websiteId = null;
        _billing = null;
        try
        {
            var result = await Api.GetOrgWebsiteOutcomeAsync(OrgId);
            _outcome = result.Outcome;
            switch (result.Outcome)
            {
                // Only this case sets _websiteId, and that value is what lets BuildBody render the
                // filters and the grid.
                case OrgWebsiteOutcome.Found:
                    _websiteId = result.WebsiteId;
                    break;
                case OrgWebsiteOutcome.NotEntitled:
                    // Billing is fetched only for the not-entitled case, because it is needed just
                    // for the upgrade card's tier name and organization kind.
                    var billing = await Api.GetOrgBillingAsync(OrgId);
                    _billing = billing;
                    if (_billing is null)
                    {
                        _loadError = true;
                        return;
                    }
                    _orgKind = _billing.Kind;
                    break;
                case OrgWebsiteOutcome.NoWebsite:
                case OrgWebsiteOutcome.Forbidden:
                default:
                    break;
            }
        }
        catch (HttpRequestException)
        {
            _loadError = true;
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>
    /// Only the fields change here; the EventCallback re-renders afterwards, and the new key then
    /// recreates the grid with the chosen status.
    /// </summary>
    private void SetStatus(string key, SiteFormSubmissionStatus? status)
    {
        _activeFilterKey = key;
        _activeStatus = status;
    }

    /// <summary>
    /// The grid is rendered only after _websiteId is set, so this callback assumes it has a value
    /// when the grid asks for a page.
    /// </summary>
    private Task<PagedResult<SiteFormSubmissionDto>> LoadPageAsync(PagedRequest request, CancellationToken ct) =>
        Api.GetSiteFormSubmissionsAsync(_websiteId!.Value, _activeStatus, request.Page, request.PageSize, ct);

    /// <summary>
    /// Persists the new status, shows a success toast, then refreshes the grid so the row shows its
    /// new status or leaves a filtered view. Any exception is logged with the ids and shown as an
    /// error toast, and the grid is not refreshed then.
    /// </summary>
    private async Task SetSubmissionStatusAsync(SiteFormSubmissionDto submission, SiteFormSubmissionStatus status)
    {
        if (_websiteId is null) return;
        try
        {
            await Api.UpdateSiteFormSubmissionStatusAsync(_websiteId.Value, submission.Id, status);
            Snackbar.Add(CL["Updated"], Severity.Success);
            if (_grid is not null) await _grid.RefreshAsync();
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex,
                "SiteEnquiriesInbox.SetSubmissionStatus failed websiteId={WebsiteId} submissionId={SubmissionId} status={Status}",
                _websiteId, submission.Id, status);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
    }

    private async Task EraseSubmissionAsync(SiteFormSubmissionDto submission)
    {
        if (_websiteId is null) return;
        var parameters = new DialogParameters
        {
            ["Message"] = L["EraseConfirmBody"].Value,
            ["ConfirmText"] = L["EraseConfirmButton"].Value,
        };
        // Waits for the confirm dialog, and a null or cancelled result ends the method without
        // calling the API.
        var dialog = await DialogService.ShowAsync<ConfirmDialog>(L["EraseConfirmTitle"].Value, parameters);
        var result = await dialog.Result;
        if (result is null || result.Canceled) return;

        try
        {
            // Deletion happens only after confirmation; on success the grid is refreshed, and on
            // any exception the failure is logged and an error toast is shown.
            await Api.DeleteSiteFormSubmissionAsync(_websiteId.Value, submission.Id);
            Snackbar.Add(CL["Deleted"], Severity.Success);
            if (_grid is not null) await _grid.RefreshAsync();
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex,
                "SiteEnquiriesInbox.EraseSubmission failed websiteId={WebsiteId} submissionId={SubmissionId}",
                _websiteId, submission.Id);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
    }

    private async Task OpenDetailAsync(SiteFormSubmissionDto submission)
    {
        if (_websiteId is null) return;
        // Opening a submission auto-marks it `Read`. Persist server-side first
        // so the list reflects it, then update the local copy so the dialog
        // renders Read.
        if (submission.Status == SiteFormSubmissionStatus.New)
        {
            try
            {
                await Api.UpdateSiteFormSubmissionStatusAsync(_websiteId.Value, submission.Id, SiteFormSubmissionStatus.Read);
                // The record is copied with the new status so only the dialog's copy changes; the
                // row in the grid keeps its old data until the refresh after the dialog closes.
                submission = submission with { Status = SiteFormSubmissionStatus.Read };
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex,
                    "SiteEnquiriesInbox.OpenDetail mark-read failed websiteId={WebsiteId} submissionId={SubmissionId}",
                    _websiteId, submission.Id);
                // Best-effort — the dialog still renders the submission so a
                // failed update doesn't block the admin from reading the body.
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
            }
        }
        var parameters = new DialogParameters<SiteEnquiryDetailDialog>
        {
            { x => x.Submission, submission },
        };
        var dialog = await DialogService.ShowAsync<SiteEnquiryDetailDialog>(L["EnquiryDetailTitle"].Value, parameters);
        // Waits for the dialog to close, then refreshes whether or not the mark-read call
        // succeeded, so the grid shows whatever the server now holds.
        await dialog.Result;
        if (_grid is not null) await _grid.RefreshAsync();
    }

    /// <summary>
    /// Known statuses map to localized labels; any other enum value falls back to its name.
    /// </summary>
    private string StatusLabel(SiteFormSubmissionStatus status) => status switch
    {
        SiteFormSubmissionStatus.New => L["StatusNew"],
        SiteFormSubmissionStatus.Read => L["StatusRead"],
        SiteFormSubmissionStatus.Archived => L["StatusArchived"],
        _ => status.ToString(),
    };

    /// <summary>
    /// New stands out in the warning color, Read uses info, and Archived and any unknown value use
    /// the default color.
    /// </summary>
    private static Color StatusColor(SiteFormSubmissionStatus status) => status switch
    {
        SiteFormSubmissionStatus.New => Color.Warning,
        SiteFormSubmissionStatus.Read => Color.Info,
        SiteFormSubmissionStatus.Archived => Color.Default,
        _ => Color.Default,
    };

    /// <summary>
    /// Converts to UTC and formats with the invariant culture, so output does not depend on the
    /// user's locale. For example, 14:30 at offset +02:00 is shown as 12:30 UTC.
    /// </summary>
    private static string FormatTimestamp(DateTimeOffset ts) =>
        ts.ToUniversalTime().ToString("yyyy-MM-dd HH:mm 'UTC'", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Strip the trailing <c>/enquiries</c> from the current URI to link back
    /// to the organization page that holds the website editor.
    /// </summary>
    private string WebsiteEditorHref
    {
        get
        {
            // Uses AbsolutePath, so the query and fragment are left out. The comparison is ordinal
            // and case-sensitive, so "/org/123/enquiries" becomes "/org/123", while a path with a
            // trailing slash or different casing is returned unchanged.
            var path = new Uri(Nav.Uri).AbsolutePath;
            const string suffix = "/enquiries";
            return path.EndsWith(suffix, StringComparison.Ordinal)
                ? path[..^suffix.Length]
                : path;
        }
    }
}
