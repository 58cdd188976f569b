/*
 * Renders an admin panel for one organization's pricing plans and payment settings, built by hand
 * with RenderTreeBuilder instead of markup. When OrgId changes, the component clears its state,
 * and LoadAsync fetches plans and payment settings at the same time. A progress bar replaces
 * everything until that finishes. The header buttons, the per-row edit and delete icons and the
 * save button call the API or open dialogs, and each successful plan change or sync ends with a
 * fresh LoadAsync. Payment methods live in the _allowedMethods set, are toggled by checkboxes, and
 * reach the server only when save is clicked.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.Domain.Enums;
using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Admin;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Admin;

/// <summary>
/// Fixed sequence numbers let Blazor's diffing match frames across renders, so each literal must
/// stay tied to one source position. Helpers that take a starting sequence also use the next few
/// numbers, and callers leave gaps so those ranges do not overlap.
/// </summary>
public class OrgPricing : ComponentBase
{
    /// <summary>
    /// The organization whose plans and settings are shown; every API call and the plan edit dialog
    /// receive it.
    /// </summary>
    [Parameter]
    public Guid OrgId { get; set; }

    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Admin.OrgPricing> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IDialogService Dialogs { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Plans as last loaded, ordered by Rank then Name; the grid binds to this list, and each load
    /// replaces it with a new list.
    /// </summary>
    private List<OrgPricingPlanDto> _plans = new();
    /// <summary>
    /// Starts true, so the first render shows only the progress bar until the first load completes.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Id whose data is currently loaded; OnParametersSetAsync compares against it, so parent
    /// re-renders with the same OrgId do not refetch.
    /// </summary>
    private Guid _loadedOrgId = Guid.Empty;
    /// <summary>
    /// Payment methods ticked in the UI, including unsaved edits until SavePaymentSettingsAsync
    /// sends them; as a set, it keeps one entry per method.
    /// </summary>
    private HashSet<Domain.Enums.PaymentMethod> _allowedMethods = new();
    /// <summary>
    /// Net payment days for invoices, edited in the numeric field and saved together with the
    /// methods.
    /// </summary>
    private int _invoiceNetTermsDays;

    // Column sort-by functions

    private static readonly Func<OrgPricingPlanDto, object> _sortByName =
        p => p.Name;
    private static readonly Func<OrgPricingPlanDto, object> _sortByMonthlyPrice =
        p => p.MonthlyPriceCents;
    private static readonly Func<OrgPricingPlanDto, object> _sortBySetupFee =
        p => p.SetupFeeCents;
    /// <summary>
    /// Sorts on the number of fees, not on their contents.
    /// </summary>
    private static readonly Func<OrgPricingPlanDto, object> _sortByFeeCount =
        p => p.Fees.Count;
    /// <summary>
    /// Sorts by whether a Stripe product id is present, so unsynced plans (false) come before
    /// synced ones (true) in ascending order.
    /// </summary>
    private static readonly Func<OrgPricingPlanDto, object> _sortBySynced =
        p => p.StripeProductId is not null;
    private static readonly Func<OrgPricingPlanDto, object> _sortByActive =
        p => p.Active;

    /// <summary>
    /// Render order is header, then either the empty-state text or the grid, then the payment
    /// panel; while loading, the early return emits only the progress bar.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddComponentParameter(1, "Indeterminate", true);
            builder.AddComponentParameter(2, "Color", Color.Primary);
            builder.AddComponentParameter(3, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        BuildHeader(builder);

        // An empty plan list shows a localized message instead of an empty grid; the header and
        // payment panel still render.
        if (_plans.Count == 0)
        {
            builder.OpenComponent<MudText>(31);
            builder.AddComponentParameter(32, "Typo", Typo.body1);
            builder.AddComponentParameter(33, "data-testid", "org-pricing-empty");
            builder.AddComponentParameter(34, "ChildContent",
                (RenderFragment)(content => content.AddContent(35, L["NoPlansYet"].Value)));
            builder.CloseComponent();
        }
        else
        {
            BuildPlansGrid(builder);
        }

        BuildPaymentSettings(builder);
    }

    /// <summary>
    /// Title on one side and the sync and new-plan buttons on the other, in a flex row that may
    /// wrap.
    /// </summary>
    private void BuildHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "d-flex align-center justify-space-between flex-wrap gap-3 mb-4");

        builder.OpenComponent<MudText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.h6);
        builder.AddComponentParameter(8, "Style", "font-weight:700;");
        builder.AddComponentParameter(9, "ChildContent",
            (RenderFragment)(content => content.AddContent(10, L["Title"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(11, "\r\n        ");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "d-flex gap-2 flex-wrap");

        builder.OpenComponent<MudButton>(14);
        builder.AddComponentParameter(15, "Variant", Variant.Outlined);
        builder.AddComponentParameter(16, "Color", Color.Secondary);
        builder.AddComponentParameter(17, "StartIcon", Icons.Material.Filled.Sync);
        // EventCallback with this as receiver re-renders the component after the handler's task
        // finishes, so reloaded data appears.
        builder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SyncStripeAsync));
        builder.AddComponentParameter(19, "data-testid", "org-pricing-sync-btn");
        builder.AddComponentParameter(20, "ChildContent",
            (RenderFragment)(content => content.AddContent(21, L["SyncToStripe"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(22, "\r\n            ");

        builder.OpenComponent<MudButton>(23);
        builder.AddComponentParameter(24, "Variant", Variant.Filled);
        builder.AddComponentParameter(25, "Color", Color.Primary);
        builder.AddComponentParameter(26, "StartIcon", Icons.Material.Filled.Add);
        builder.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCreateAsync));
        builder.AddComponentParameter(28, "data-testid", "org-pricing-new-btn");
        builder.AddComponentParameter(29, "ChildContent",
            (RenderFragment)(content => content.AddContent(30, L["NewPlan"].Value)));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Six sortable columns are added through AddSortableColumn, each with its own sort function
    /// and cell template, then one untitled, unsortable actions column.
    /// </summary>
    private void BuildPlansGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDataGrid<OrgPricingPlanDto>>(36);
        // Receives the current _plans reference; because LoadAsync assigns a new list, the next
        // render hands the grid the new data.
        builder.AddComponentParameter(37, "Items", (IEnumerable<OrgPricingPlanDto>)_plans);
        builder.AddComponentParameter(38, "Dense", true);
        builder.AddComponentParameter(39, "Hover", true);
        builder.AddComponentParameter(40, "Elevation", 2);
        builder.AddComponentParameter(41, "Style", "border-radius: 16px;");
        builder.AddComponentParameter(42, "data-testid", "org-pricing-grid");
        builder.AddComponentParameter(43, "Columns", (RenderFragment)(columns =>
        {
            AddSortableColumn(columns, 44, L["ColName"].Value, _sortByName, NameCell);
            columns.AddMarkupContent(60, "\r\n                ");
            AddSortableColumn(columns, 61, L["ColMonthlyPrice"].Value, _sortByMonthlyPrice, MonthlyPriceCell);
            columns.AddMarkupContent(69, "\r\n                ");
            AddSortableColumn(columns, 70, L["ColSetupFee"].Value, _sortBySetupFee, SetupFeeCell);
            columns.AddMarkupContent(78, "\r\n                ");
            AddSortableColumn(columns, 79, L["ColFees"].Value, _sortByFeeCount, FeeCountCell);
            columns.AddMarkupContent(87, "\r\n                ");
            AddSortableColumn(columns, 88, L["ColSynced"].Value, _sortBySynced, SyncedCell);
            columns.AddMarkupContent(98, "\r\n                ");
            AddSortableColumn(columns, 99, L["ColStatus"].Value, _sortByActive, StatusCell);
            columns.AddMarkupContent(109, "\r\n                ");

            columns.OpenComponent<TemplateColumn<OrgPricingPlanDto>>(110);
            columns.AddComponentParameter(111, "Title", "");
            columns.AddComponentParameter(112, "Sortable", false);
            columns.AddComponentParameter(113, "CellTemplate", (RenderFragment<CellContext<OrgPricingPlanDto>>)ActionsCell);
            columns.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits one TemplateColumn using sequence through sequence + 3, so the next frame must start
    /// at least four numbers later; e.g. the name column at 44 uses 44 to 47.
    /// </summary>
    private static void AddSortableColumn(
        RenderTreeBuilder builder,
        int sequence,
        string title,
        Func<OrgPricingPlanDto, object> sortBy,
        RenderFragment<CellContext<OrgPricingPlanDto>> cellTemplate)
    {
        builder.OpenComponent<TemplateColumn<OrgPricingPlanDto>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Title", title);
        builder.AddComponentParameter(sequence + 2, "SortBy", sortBy);
        builder.AddComponentParameter(sequence + 3, "CellTemplate", cellTemplate);
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows the plan name in bold, with its slug as a secondary caption underneath.
    /// </summary>
    private RenderFragment NameCell(CellContext<OrgPricingPlanDto> context) => builder =>
    {
        builder.OpenElement(48, "div");

        builder.OpenComponent<MudText>(49);
        builder.AddComponentParameter(50, "Typo", Typo.body2);
        builder.AddComponentParameter(51, "Style", "font-weight:600;");
        builder.AddComponentParameter(52, "ChildContent",
            (RenderFragment)(content => content.AddContent(53, context.Item.Name)));
        builder.CloseComponent();
        builder.AddMarkupContent(54, "\r\n                            ");

        builder.OpenComponent<MudText>(55);
        builder.AddComponentParameter(56, "Typo", Typo.caption);
        builder.AddComponentParameter(57, "Class", "mud-text-secondary");
        builder.AddComponentParameter(58, "ChildContent",
            (RenderFragment)(content => content.AddContent(59, context.Item.Slug)));
        builder.CloseComponent();

        builder.CloseElement();
    };

    /// <summary>
    /// Price cells pass cents and the plan's currency to FormatPrice, so a zero amount appears as
    /// the localized Free text.
    /// </summary>
    private RenderFragment MonthlyPriceCell(CellContext<OrgPricingPlanDto> context) =>
        BodyTextCell(65, () => FormatPrice(context.Item.MonthlyPriceCents, context.Item.Currency));

    private RenderFragment SetupFeeCell(CellContext<OrgPricingPlanDto> context) =>
        BodyTextCell(74, () => FormatPrice(context.Item.SetupFeeCents, context.Item.Currency));

    private RenderFragment FeeCountCell(CellContext<OrgPricingPlanDto> context) =>
        BodyTextCell(83, () => context.Item.Fees.Count);

    /// <summary>
    /// Wraps a deferred value in a body2 MudText using sequence to sequence + 3; text runs only
    /// when the fragment renders. For example, MonthlyPriceCell passes 65, so frames 65 to 68 are
    /// used.
    /// </summary>
    private static RenderFragment BodyTextCell(int sequence, Func<object?> text) => builder =>
    {
        builder.OpenComponent<MudText>(sequence);
        builder.AddComponentParameter(sequence + 1, "Typo", Typo.body2);
        builder.AddComponentParameter(sequence + 2, "ChildContent",
            (RenderFragment)(content => content.AddContent(sequence + 3, text())));
        builder.CloseComponent();
    };

    private RenderFragment SyncedCell(CellContext<OrgPricingPlanDto> context) => builder =>
    {
        // Only plans with a non-empty Stripe product id get the chip; otherwise the cell stays
        // empty.
        if (!string.IsNullOrEmpty(context.Item.StripeProductId))
        {
            builder.OpenComponent<MudChip<string>>(92);
            builder.AddComponentParameter(93, "Size", Size.Small);
            builder.AddComponentParameter(94, "Color", Color.Success);
            builder.AddComponentParameter(95, "data-testid", "synced-chip");
            builder.AddComponentParameter(96, "ChildContent",
                (RenderFragment)(content => content.AddContent(97, L["Synced"].Value)));
            builder.CloseComponent();
        }
    };

    private RenderFragment StatusCell(CellContext<OrgPricingPlanDto> context) => builder =>
    {
        builder.OpenComponent<MudChip<string>>(103);
        builder.AddComponentParameter(104, "Size", Size.Small);
        // Active plans get a filled success chip and inactive ones an outlined default chip, so
        // status differs in color, style and label.
        builder.AddComponentParameter(105, "Color", context.Item.Active ? Color.Success : Color.Default);
        builder.AddComponentParameter(106, "Variant", context.Item.Active ? Variant.Filled : Variant.Outlined);
        builder.AddComponentParameter(107, "ChildContent",
            (RenderFragment)(content => content.AddContent(108,
                context.Item.Active ? L["Active"].Value : L["Inactive"].Value)));
        builder.CloseComponent();
    };

    private RenderFragment ActionsCell(CellContext<OrgPricingPlanDto> context) => builder =>
    {
        builder.OpenElement(114, "div");
        builder.AddAttribute(115, "class", "d-flex gap-1 justify-end");

        builder.OpenComponent<MudIconButton>(116);
        builder.AddComponentParameter(117, "Icon", Icons.Material.Filled.Edit);
        builder.AddComponentParameter(118, "Size", Size.Small);
        // The lambda captures context.Item, so each row's button acts on that row's plan.
        builder.AddComponentParameter(119, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditAsync(context.Item)));
        builder.AddComponentParameter(120, "data-testid", "edit-plan-btn");
        builder.CloseComponent();
        builder.AddMarkupContent(121, "\r\n                            ");

        builder.OpenComponent<MudIconButton>(122);
        builder.AddComponentParameter(123, "Icon", Icons.Material.Filled.Delete);
        builder.AddComponentParameter(124, "Size", Size.Small);
        builder.AddComponentParameter(125, "Color", Color.Error);
        builder.AddComponentParameter(126, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmDeleteAsync(context.Item)));
        builder.AddComponentParameter(127, "data-testid", "delete-plan-btn");
        builder.CloseComponent();

        builder.CloseElement();
    };

    private void BuildPaymentSettings(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(128);
        builder.AddComponentParameter(129, "Class", "pa-5 mt-6");
        builder.AddComponentParameter(130, "Elevation", 2);
        builder.AddComponentParameter(131, "Style", "border-radius:16px;");
        builder.AddComponentParameter(132, "data-testid", "org-pricing-payment-settings");
        builder.AddComponentParameter(133, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudText>(134);
            content.AddComponentParameter(135, "Typo", Typo.h6);
            content.AddComponentParameter(136, "Style", "font-weight:700;");
            content.AddComponentParameter(137, "Class", "mb-3");
            content.AddComponentParameter(138, "ChildContent",
                (RenderFragment)(title => title.AddContent(139, L["PaymentSettingsTitle"].Value)));
            content.CloseComponent();
            content.AddMarkupContent(140, "\r\n\r\n        ");

            // Each checkbox uses five sequence numbers (sequence to sequence + 4), hence starts
            // six apart with a whitespace frame between.
            AddPaymentMethodCheckBox(content, 141, Domain.Enums.PaymentMethod.Card, "PaymentMethodCard", "payment-method-card");
            content.AddMarkupContent(146, "\r\n        ");
            AddPaymentMethodCheckBox(content, 147, Domain.Enums.PaymentMethod.SepaDirectDebit, "PaymentMethodSepa", "payment-method-sepa");
            content.AddMarkupContent(152, "\r\n        ");
            AddPaymentMethodCheckBox(content, 153, Domain.Enums.PaymentMethod.PayPal, "PaymentMethodPayPal", "payment-method-paypal");
            content.AddMarkupContent(158, "\r\n        ");
            AddPaymentMethodCheckBox(content, 159, Domain.Enums.PaymentMethod.Invoice, "PaymentMethodInvoice", "payment-method-invoice");

            // The net terms field appears only while Invoice is ticked; unticking hides it but
            // keeps _invoiceNetTermsDays, which is still saved.
            if (IsMethodAllowed(Domain.Enums.PaymentMethod.Invoice))
            {
                content.OpenComponent<MudNumericField<int>>(164);
                content.AddComponentParameter(165, "Label", L["InvoiceNetTerms"].Value);
                // The field bounds input to 0 through 365 days.
                content.AddComponentParameter(166, "Min", 0);
                content.AddComponentParameter(167, "Max", 365);
                content.AddComponentParameter(168, "Class", "mt-3");
                content.AddComponentParameter(169, "Style", "max-width:200px");
                content.AddComponentParameter(170, "data-testid", "invoice-net-terms");
                content.AddComponentParameter(171, "Value", _invoiceNetTermsDays);
                // Manual two-way binding: ValueChanged writes the number back, and the callback's
                // re-render shows it.
                content.AddComponentParameter(172, "ValueChanged",
                    EventCallback.Factory.Create<int>(this, (int value) => _invoiceNetTermsDays = value));
                content.CloseComponent();
            }

            content.OpenElement(173, "div");
            content.AddAttribute(174, "class", "mt-4");
            content.OpenComponent<MudButton>(175);
            content.AddComponentParameter(176, "Variant", Variant.Filled);
            content.AddComponentParameter(177, "Color", Color.Primary);
            content.AddComponentParameter(178, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, SavePaymentSettingsAsync));
            content.AddComponentParameter(179, "data-testid", "save-payment-settings-btn");
            content.AddComponentParameter(180, "ChildContent",
                (RenderFragment)(label => label.AddContent(181, CL["Save"].Value)));
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The checked state is read from _allowedMethods on every render, and changes go through
    /// ToggleMethod, so the set decides what each box shows.
    /// </summary>
    private void AddPaymentMethodCheckBox(
        RenderTreeBuilder builder,
        int sequence,
        Domain.Enums.PaymentMethod method,
        string labelKey,
        string testId)
    {
        builder.OpenComponent<MudCheckBox<bool>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Value", IsMethodAllowed(method));
        builder.AddComponentParameter(sequence + 2, "ValueChanged",
            EventCallback.Factory.Create<bool>(this, (bool v) => ToggleMethod(method, v)));
        builder.AddComponentParameter(sequence + 3, "Label", L[labelKey].Value);
        builder.AddComponentParameter(sequence + 4, "data-testid", testId);
        builder.CloseComponent();
    }

    /// <summary>
    /// Reloads only when OrgId differs from the last loaded id. Methods and net terms are cleared
    /// first, so an organization with no stored settings does not show the previous one's values.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (OrgId != _loadedOrgId)
        {
            _loadedOrgId = OrgId;
            _allowedMethods = new();
            _invoiceNetTermsDays = 0;
            await LoadAsync();
        }
    }

    /// <summary>
    /// Both requests start before either is awaited, so they run concurrently. WhenAll surfaces a
    /// failure from either, and finally clears _loading even then. Reloads after create, edit,
    /// delete or sync also replace unsaved checkbox changes whenever settings are returned.
    /// </summary>
    private async Task LoadAsync()
    {
        _loading = true;
        try
        {
            var plansTask = Api.GetOrgPricingPlansAsync(OrgId);
            var settingsTask = Api.GetOrgPaymentSettingsAsync(OrgId);
            await Task.WhenAll(plansTask, settingsTask);
            // Rank orders the plans and Name breaks ties; e.g. ranks 1, 1, 2 named B, A, C display
            // as A, B, C.
            _plans = (await plansTask).OrderBy(p => p.Rank).ThenBy(p => p.Name).ToList();
            var settings = await settingsTask;
            // With no settings returned, the current set and net terms stay unchanged.
            if (settings is not null)
            {
                _allowedMethods = settings.AllowedPaymentMethods.ToHashSet();
                _invoiceNetTermsDays = settings.InvoiceNetTermsDays;
            }
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>
    /// Opens the plan dialog with a null Plan for creation; only a result that exists and is not
    /// canceled triggers the success message and a reload.
    /// </summary>
    private async Task OpenCreateAsync()
    {
        var parameters = new DialogParameters
        {
            ["OrgId"] = OrgId,
            ["Plan"] = null,
        };
        var dialog = await Dialogs.ShowAsync<OrgPricingPlanEditDialog>(L["NewPlanTitle"], parameters);
        var result = await dialog.Result;

        if (result is not null && !result.Canceled)
        {
            Snackbar.Add(CL["Created"], Severity.Success);
            await LoadAsync();
        }
    }

    /// <summary>
    /// Same flow as creation, but passes the existing plan to the dialog.
    /// </summary>
    private async Task OpenEditAsync(OrgPricingPlanDto plan)
    {
        var parameters = new DialogParameters
        {
            ["OrgId"] = OrgId,
            ["Plan"] = plan,
        };
        var dialog = await Dialogs.ShowAsync<OrgPricingPlanEditDialog>(L["EditPlanTitle"], parameters);
        var result = await dialog.Result;

        if (result is not null && !result.Canceled)
        {
            Snackbar.Add(CL["Updated"], Severity.Success);
            await LoadAsync();
        }
    }

    /// <summary>
    /// DeleteConfirmBody gets the plan name as its first format argument. The API delete runs only
    /// after confirmation; a dismissed or canceled dialog returns with nothing changed.
    /// </summary>
    private async Task ConfirmDeleteAsync(OrgPricingPlanDto plan)
    {
        var parameters = new DialogParameters
        {
            ["Message"] = string.Format(L["DeleteConfirmBody"].Value, plan.Name),
            ["ConfirmText"] = CL["ConfirmDelete"].Value,
        };
        var dialog = await Dialogs.ShowAsync<ConfirmDialog>(L["DeleteConfirmTitle"], parameters);
        var result = await dialog.Result;

        if (result is null || result.Canceled)
        {
            return;
        }

        await Api.DeleteOrgPricingPlanAsync(OrgId, plan.Id);
        Snackbar.Add(CL["Deleted"], Severity.Success);
        await LoadAsync();
    }

    /// <summary>
    /// A null result shows the ConnectNotReady info message. Otherwise SyncDone gets the synced
    /// count as {0} and the skipped count as {1}. The list reloads in both cases to pick up new
    /// Stripe product ids.
    /// </summary>
    private async Task SyncStripeAsync()
    {
        var result = await Api.SyncOrgPricingAsync(OrgId);
        if (result is null)
        {
            Snackbar.Add(L["ConnectNotReady"], Severity.Info);
        }
        else
        {
            Snackbar.Add(
                string.Format(L["SyncDone"].Value, result.Synced, result.Skipped),
                Severity.Success
            );
        }
        await LoadAsync();
    }

    private bool IsMethodAllowed(Domain.Enums.PaymentMethod method) =>
        _allowedMethods.Contains(method);

    /// <summary>
    /// Adding a method already present or removing one already absent leaves the set unchanged.
    /// </summary>
    private void ToggleMethod(Domain.Enums.PaymentMethod method, bool enabled)
    {
        if (enabled) _allowedMethods.Add(method);
        else _allowedMethods.Remove(method);
    }

    /// <summary>
    /// Methods are sent ordered by their numeric enum value, so the list order does not depend on
    /// the order they were ticked. Any exception from the call is caught and reported with the
    /// SaveError message instead of propagating.
    /// </summary>
    private async Task SavePaymentSettingsAsync()
    {
        try
        {
            var dto = new OrgPaymentSettingsDto(
                _allowedMethods.OrderBy(m => (int)m).ToList(),
                _invoiceNetTermsDays);
            await Api.SetOrgPaymentSettingsAsync(OrgId, dto);
            Snackbar.Add(L["SaveDone"], Severity.Success);
        }
        catch
        {
            Snackbar.Add(L["SaveError"], Severity.Error);
        }
    }

    /// <summary>
    /// Zero cents returns the localized Free text. Otherwise cents are divided by 100m, which is
    /// decimal division with no integer truncation. The amount is formatted in a culture chosen
    /// from the currency code, with en-US as the fallback; e.g. 1999 with EUR becomes 19.99 and
    /// renders as 19,99 € under de-DE.
    /// </summary>
    private string FormatPrice(int cents, string currency)
    {
        if (cents == 0)
        {
            return L["Free"];
        }

        var value = cents / 100m;
        var culture = currency switch
        {
            "EUR" => "de-DE",
            "USD" => "en-US",
            "GBP" => "en-GB",
            _ => "en-US",
        };

        // C2 takes the currency symbol, separators and two decimals from the chosen culture, not
        // from the currency string itself.
        return value.ToString("C2", System.Globalization.CultureInfo.GetCultureInfo(culture));
    }
}
