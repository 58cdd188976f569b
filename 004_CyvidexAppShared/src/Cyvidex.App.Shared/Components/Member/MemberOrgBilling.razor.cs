/*
 * Shows an organization member the organization's plans, their current subscription and recent
 * invoices, and sends them to an external checkout or billing page. Whenever the OrgId parameter
 * changes, LoadAsync fetches plans, subscription and payment options in parallel into private
 * fields. BuildRenderTree draws from those fields: a progress bar while loading, then a grid whose
 * plan, subscription and invoice sections each come from their own render method. Picking a plan
 * or the manage button asks the API for a URL and does a full-page navigation to it, or shows a
 * localized error when no URL comes back.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources.Components.Member;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Member;

/// <summary>
/// Builds its markup in code through BuildRenderTree rather than a Razor template. Each sequence
/// number given to the builder marks a fixed position in this source so the renderer can diff one
/// render against the next, so the numbers must stay constant literals rather than values computed
/// at run time.
/// </summary>
public class MemberOrgBilling : ComponentBase
{
    /// <summary>
    /// Setting this to a different organization makes OnParametersSetAsync reload everything;
    /// setting the same value again is ignored.
    /// </summary>
    [Parameter] public Guid OrgId { get; set; }
    /// <summary>
    /// Typed by the resource class that shares this component's name, so the type is written out in
    /// full; the short name would resolve to this component class itself.
    /// </summary>
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Member.MemberOrgBilling> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Starts true so the first render shows only the progress bar until the first load ends;
    /// LoadAsync sets it back to false even when a call throws.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Empty until loaded, and while empty the whole plans section is left out of the grid.
    /// </summary>
    private IReadOnlyList<OrgMemberPlanDto> _plans = Array.Empty<OrgMemberPlanDto>();
    /// <summary>
    /// Null means the member has no subscription: the subscription panel then shows a notice and
    /// the invoices section is not rendered.
    /// </summary>
    private OrgMemberSubscriptionDto? _subscription;
    /// <summary>
    /// Card alone until the payment options arrive, and LoadAsync also falls back to Card alone
    /// when the organization lists none, so this list is never empty.
    /// </summary>
    private IReadOnlyList<PaymentMethod> _allowedPaymentMethods = new[] { PaymentMethod.Card };
    /// <summary>
    /// Sent with every checkout request; set by LoadAsync, and by the member's pick when the
    /// selector is shown.
    /// </summary>
    private PaymentMethod _selectedPaymentMethod;
    /// <summary>
    /// OrgId of the last load, compared in OnParametersSetAsync so a parent re-render with the same
    /// org does not refetch. It starts as Guid.Empty, so an OrgId of Guid.Empty does not trigger a
    /// load and the progress bar stays.
    /// </summary>
    private Guid _loadedOrgId;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While loading, only the indeterminate bar is emitted and the render methods below are
        // not called.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddComponentParameter(1, "Indeterminate", true);
            builder.AddComponentParameter(2, "Color", Color.Primary);
            builder.AddComponentParameter(3, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.h6);
        builder.AddComponentParameter(6, "Style", "font-weight:700;");
        builder.AddComponentParameter(7, "Class", "mb-4");
        // ChildContent is added with AddAttribute as a RenderFragment lambda, which runs with its
        // own builder when MudText renders its content.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(title => title.AddContent(9, L["Title"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudGrid>(10);
        builder.AddComponentParameter(11, "Spacing", 3);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(grid =>
        {
            // The plans section appears only when the organization offers at least one plan.
            if (_plans.Count > 0)
            {
                grid.OpenComponent<MudItem>(13);
                grid.AddComponentParameter(14, "xs", 12);
                grid.AddAttribute(15, "ChildContent", (RenderFragment)RenderPlans);
                grid.CloseComponent();
            }

            // The subscription panel is always present; RenderSubscription chooses between the
            // empty notice and the details.
            grid.OpenComponent<MudItem>(76);
            grid.AddComponentParameter(77, "xs", 12);
            grid.AddAttribute(78, "ChildContent", (RenderFragment)RenderSubscription);
            grid.CloseComponent();

            // Invoices need a subscription, and this check is what lets RenderInvoices treat
            // _subscription as not null.
            if (_subscription is not null)
            {
                grid.OpenComponent<MudItem>(139);
                grid.AddComponentParameter(140, "xs", 12);
                grid.AddAttribute(141, "ChildContent", (RenderFragment)RenderInvoices);
                grid.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void RenderPlans(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(16);
        builder.AddComponentParameter(17, "Class", "pa-5");
        builder.AddComponentParameter(18, "Elevation", 2);
        builder.AddComponentParameter(19, "Style", "border-radius:16px;");
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudText>(21);
            paper.AddComponentParameter(22, "Typo", Typo.subtitle1);
            paper.AddComponentParameter(23, "Style", "font-weight:600;");
            paper.AddComponentParameter(24, "Class", "mb-3");
            paper.AddAttribute(25, "ChildContent", (RenderFragment)(title => title.AddContent(26, L["SubscribeTitle"].Value)));
            paper.CloseComponent();

            // With a single allowed method there is nothing to choose, so no selector appears and
            // the method pre-selected by LoadAsync is sent as is.
            if (_allowedPaymentMethods.Count > 1)
            {
                paper.OpenComponent<MudSelect<PaymentMethod>>(27);
                paper.AddComponentParameter(28, "Label", L["PaymentMethod"].Value);
                paper.AddComponentParameter(29, "Class", "mb-3");
                paper.AddComponentParameter(30, "data-testid", "payment-method-selector");
                // Value and ValueChanged together act as a two-way binding: the callback stores
                // the pick, and because the EventCallback is created with this as receiver, the
                // component re-renders afterwards.
                paper.AddComponentParameter(31, "Value", _selectedPaymentMethod);
                paper.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<PaymentMethod>(this, (PaymentMethod value) => { _selectedPaymentMethod = value; }));
                paper.AddAttribute(33, "ChildContent", (RenderFragment)(options =>
                {
                    // One option per allowed method, in the order the payment options returned
                    // them, labelled through PaymentMethodLabel.
                    foreach (PaymentMethod method in _allowedPaymentMethods)
                    {
                        options.OpenComponent<MudSelectItem<PaymentMethod>>(34);
                        options.AddComponentParameter(35, "Value", method);
                        options.AddAttribute(36, "ChildContent", (RenderFragment)(label => label.AddContent(37, PaymentMethodLabel(method))));
                        options.CloseComponent();
                    }
                }));
                paper.CloseComponent();
            }

            paper.OpenComponent<MudGrid>(38);
            paper.AddComponentParameter(39, "Spacing", 2);
            paper.AddAttribute(40, "ChildContent", (RenderFragment)(cards =>
            {
                foreach (OrgMemberPlanDto plan in _plans)
                {
                    // Finds the subscribed plan by comparing ids; the null-conditional keeps a
                    // missing subscription from throwing here.
                    bool isCurrentPlan = _subscription?.OrgPricingPlanId == plan.Id;
                    cards.OpenComponent<MudItem>(41);
                    cards.AddComponentParameter(42, "xs", 12);
                    // One card per row on extra-small screens, two from sm and three from md,
                    // since each width is out of 12 columns.
                    cards.AddComponentParameter(43, "sm", 6);
                    cards.AddComponentParameter(44, "md", 4);
                    // plan and isCurrentPlan are per-iteration locals, so each card's lambda keeps
                    // its own plan rather than the last one in the list.
                    cards.AddAttribute(45, "ChildContent", (RenderFragment)(item => RenderPlanCard(item, plan, isCurrentPlan)));
                    cards.CloseComponent();
                }
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderPlanCard(RenderTreeBuilder builder, OrgMemberPlanDto plan, bool isCurrentPlan)
    {
        builder.OpenComponent<MudPaper>(46);
        builder.AddComponentParameter(47, "Outlined", true);
        builder.AddComponentParameter(48, "Class", "pa-4");
        builder.AddComponentParameter(49, "Style", "border-radius:10px;");
        builder.AddAttribute(50, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudText>(51);
            card.AddComponentParameter(52, "Typo", Typo.subtitle2);
            card.AddComponentParameter(53, "Style", "font-weight:600;");
            card.AddComponentParameter(54, "Class", "mb-1");
            card.AddAttribute(55, "ChildContent", (RenderFragment)(name => name.AddContent(56, plan.Name)));
            card.CloseComponent();

            card.OpenComponent<MudText>(58);
            card.AddComponentParameter(59, "Typo", Typo.body2);
            card.AddComponentParameter(60, "Class", "mb-2");
            // The monthly price arrives in cents and is shown through FormatPrice with the plan's
            // currency.
            card.AddAttribute(61, "ChildContent", (RenderFragment)(price => price.AddContent(62, FormatPrice(plan.MonthlyPriceCents, plan.Currency))));
            card.CloseComponent();

            // The description line is added only when there is text; null and empty both skip it.
            if (!string.IsNullOrEmpty(plan.Description))
            {
                card.OpenComponent<MudText>(63);
                card.AddComponentParameter(64, "Typo", Typo.caption);
                card.AddComponentParameter(65, "Class", "mb-2 mud-text-secondary");
                card.AddAttribute(66, "ChildContent", (RenderFragment)(description => description.AddContent(67, plan.Description)));
                card.CloseComponent();
            }

            card.OpenComponent<MudButton>(68);
            card.AddComponentParameter(69, "Variant", Variant.Filled);
            // The current plan's button is greyed and disabled, so it cannot start a second
            // checkout for the same plan; every other plan gets a primary button.
            card.AddComponentParameter(70, "Color", isCurrentPlan ? Color.Default : Color.Primary);
            card.AddComponentParameter(71, "Disabled", isCurrentPlan);
            // The handler captures this card's plan and calls SubscribeAsync, which reads
            // _selectedPaymentMethod at click time, so a method picked in the selector after
            // rendering is the one sent.
            card.AddComponentParameter(72, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SubscribeAsync(plan)));
            // The test id carries the plan id so tests can target one plan's button.
            card.AddComponentParameter(73, "data-testid", $"subscribe-btn-{plan.Id}");
            card.AddAttribute(74, "ChildContent", (RenderFragment)(label =>
                label.AddContent(75, isCurrentPlan ? L["AlreadySubscribed"].Value : L["Subscribe"].Value)));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderSubscription(RenderTreeBuilder builder)
    {
        // Copied to a local so the nested lambdas all use the same non-null value that the check
        // below tests, and the compiler treats it as not null inside them.
        OrgMemberSubscriptionDto? subscription = _subscription;
        if (subscription is null)
        {
            builder.OpenComponent<MudPaper>(79);
            builder.AddComponentParameter(80, "Class", "pa-5");
            builder.AddComponentParameter(81, "Elevation", 1);
            builder.AddComponentParameter(82, "Style", "border-radius:16px;");
            builder.AddComponentParameter(83, "data-testid", "no-subscription");
            builder.AddAttribute(84, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudText>(85);
                paper.AddComponentParameter(86, "Typo", Typo.body1);
                paper.AddAttribute(87, "ChildContent", (RenderFragment)(text => text.AddContent(88, L["NoSubscription"].Value)));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudPaper>(89);
        builder.AddComponentParameter(90, "Class", "pa-5");
        builder.AddComponentParameter(91, "Elevation", 2);
        builder.AddComponentParameter(92, "Style", "border-radius:16px;");
        builder.AddComponentParameter(93, "data-testid", "subscription-panel");
        builder.AddAttribute(94, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudText>(95);
            paper.AddComponentParameter(96, "Typo", Typo.subtitle1);
            paper.AddComponentParameter(97, "Style", "font-weight:600;");
            paper.AddComponentParameter(98, "Class", "mb-3");
            paper.AddAttribute(99, "ChildContent", (RenderFragment)(title => title.AddContent(100, L["CurrentSubscriptionTitle"].Value)));
            paper.CloseComponent();

            // A plain div that sets the plan name and status chip side by side, wrapping on narrow
            // screens.
            paper.OpenElement(102, "div");
            paper.AddAttribute(103, "class", "d-flex align-center gap-3 mb-2 flex-wrap");

            paper.OpenComponent<MudText>(104);
            paper.AddComponentParameter(105, "Typo", Typo.body1);
            paper.AddComponentParameter(106, "data-testid", "subscription-plan-name");
            paper.AddAttribute(107, "ChildContent", (RenderFragment)(name => name.AddContent(108, subscription.PlanName)));
            paper.CloseComponent();

            paper.OpenComponent<MudChip<string>>(110);
            paper.AddComponentParameter(111, "Size", Size.Small);
            paper.AddComponentParameter(112, "Color", Color.Primary);
            paper.AddComponentParameter(113, "data-testid", "subscription-status-chip");
            // Status is passed as object, so it renders as its ToString text and does not go
            // through the localizer.
            paper.AddAttribute(114, "ChildContent", (RenderFragment)(status => status.AddContent(115, (object)subscription.Status)));
            paper.CloseComponent();

            paper.CloseElement();

            // The renewal line appears only when a period end is known; the date uses the short
            // "d" pattern of the current culture.
            if (subscription.CurrentPeriodEnd.HasValue)
            {
                paper.OpenComponent<MudText>(116);
                paper.AddComponentParameter(117, "Typo", Typo.body2);
                paper.AddComponentParameter(118, "Class", "mb-2");
                paper.AddComponentParameter(119, "data-testid", "subscription-renews");
                paper.AddAttribute(120, "ChildContent", (RenderFragment)(renews =>
                {
                    renews.AddContent(121, L["RenewsOn"].Value);
                    renews.AddContent(122, " ");
                    renews.AddContent(123, subscription.CurrentPeriodEnd.Value.ToString("d"));
                }));
                paper.CloseComponent();
            }

            // A warning shown when the subscription is set to end at the close of the current
            // period.
            if (subscription.CancelAtPeriodEnd)
            {
                paper.OpenComponent<MudText>(124);
                paper.AddComponentParameter(125, "Typo", Typo.body2);
                paper.AddComponentParameter(126, "Color", Color.Warning);
                paper.AddComponentParameter(127, "Class", "mb-2");
                paper.AddComponentParameter(128, "data-testid", "subscription-cancels");
                paper.AddAttribute(129, "ChildContent", (RenderFragment)(cancels => cancels.AddContent(130, L["CancelAtPeriodEnd"].Value)));
                paper.CloseComponent();
            }

            // The manage button appears only when HasStripeCustomer is true; ManagePaymentAsync
            // asks the API for a billing portal URL.
            if (subscription.HasStripeCustomer)
            {
                paper.OpenComponent<MudButton>(131);
                paper.AddComponentParameter(132, "Variant", Variant.Outlined);
                paper.AddComponentParameter(133, "Color", Color.Primary);
                paper.AddComponentParameter(134, "Class", "mt-2");
                paper.AddComponentParameter(135, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ManagePaymentAsync));
                paper.AddComponentParameter(136, "data-testid", "manage-payment-btn");
                paper.AddAttribute(137, "ChildContent", (RenderFragment)(label => label.AddContent(138, L["ManagePayment"].Value)));
                paper.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void RenderInvoices(RenderTreeBuilder builder)
    {
        // The ! relies on BuildRenderTree, which calls this only when _subscription is not null.
        OrgMemberSubscriptionDto subscription = _subscription!;

        builder.OpenComponent<MudPaper>(142);
        builder.AddComponentParameter(143, "Class", "pa-5");
        builder.AddComponentParameter(144, "Elevation", 2);
        builder.AddComponentParameter(145, "Style", "border-radius:16px;");
        builder.AddComponentParameter(146, "data-testid", "invoices-section");
        builder.AddAttribute(147, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudText>(148);
            paper.AddComponentParameter(149, "Typo", Typo.subtitle1);
            paper.AddComponentParameter(150, "Style", "font-weight:600;");
            paper.AddComponentParameter(151, "Class", "mb-3");
            paper.AddAttribute(152, "ChildContent", (RenderFragment)(title => title.AddContent(153, L["InvoicesTitle"].Value)));
            paper.CloseComponent();

            // With no invoices, a notice takes the table's place; the return leaves only this
            // lambda, and the paper is still closed after it.
            if (subscription.RecentInvoices.Count == 0)
            {
                paper.OpenComponent<MudText>(154);
                paper.AddComponentParameter(155, "Typo", Typo.body2);
                paper.AddComponentParameter(156, "data-testid", "no-invoices");
                paper.AddAttribute(157, "ChildContent", (RenderFragment)(text => text.AddContent(158, L["NoInvoices"].Value)));
                paper.CloseComponent();
                return;
            }

            paper.OpenComponent<MudSimpleTable>(159);
            paper.AddComponentParameter(160, "Dense", true);
            paper.AddComponentParameter(161, "Hover", true);
            paper.AddAttribute(162, "ChildContent", (RenderFragment)(table =>
            {
                // A header row with four columns; the last header reuses the ColInvoice text,
                // which also labels each link.
                table.OpenElement(163, "thead");
                table.OpenElement(164, "tr");
                table.OpenElement(165, "th");
                table.AddContent(166, L["ColDate"].Value);
                table.CloseElement();
                table.OpenElement(168, "th");
                table.AddContent(169, L["ColAmount"].Value);
                table.CloseElement();
                table.OpenElement(171, "th");
                table.AddContent(172, L["ColStatus"].Value);
                table.CloseElement();
                table.OpenElement(174, "th");
                table.AddContent(175, L["ColInvoice"].Value);
                table.CloseElement();
                table.CloseElement();
                table.CloseElement();

                table.OpenElement(177, "tbody");
                // Rows follow the order of RecentInvoices as returned.
                foreach (OrgMemberInvoiceDto invoice in subscription.RecentInvoices)
                {
                    table.OpenElement(178, "tr");
                    table.AddAttribute(179, "data-testid", "invoice-row");

                    table.OpenElement(180, "td");
                    table.AddContent(181, invoice.IssuedAt.ToString("d"));
                    table.CloseElement();

                    table.OpenElement(183, "td");
                    // Example: 4999 cents with "EUR" gives 49,99 € under de-DE.
                    table.AddContent(184, FormatAmount(invoice.AmountCents, invoice.Currency));
                    table.CloseElement();

                    table.OpenElement(186, "td");
                    table.AddContent(187, (object)invoice.Status);
                    table.CloseElement();

                    table.OpenElement(189, "td");
                    // The last cell is always emitted, and left empty when there is no hosted URL,
                    // so every row keeps four cells under the header.
                    if (!string.IsNullOrEmpty(invoice.HostedInvoiceUrl))
                    {
                        table.OpenElement(190, "a");
                        table.AddAttribute(191, "href", invoice.HostedInvoiceUrl);
                        // Opens the hosted invoice in a new tab; noopener noreferrer stops that
                        // page from reaching this window through window.opener and from receiving
                        // this page's address as referrer.
                        table.AddAttribute(192, "target", "_blank");
                        table.AddAttribute(193, "rel", "noopener noreferrer");
                        table.AddAttribute(194, "data-testid", "invoice-link");
                        table.AddContent(195, L["ColInvoice"].Value);
                        table.CloseElement();
                    }
                    table.CloseElement();

                    table.CloseElement();
                }
                table.CloseElement();
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on first render and on every parameter update; ComponentBase renders once while the
    /// returned task is pending, which shows the progress bar, and again when it completes.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (OrgId != _loadedOrgId)
        {
            // Recorded before loading, so if LoadAsync throws, the same OrgId is not retried on
            // the next parameter update.
            _loadedOrgId = OrgId;
            await LoadAsync();
        }
    }

    private async Task LoadAsync()
    {
        _loading = true;
        try
        {
            // All three requests start before any is awaited, so they run at the same time instead
            // of one after another.
            Task<IReadOnlyList<OrgMemberPlanDto>> plansTask = Api.GetMemberOrgPlansAsync(OrgId);
            Task<OrgMemberSubscriptionDto> subTask = Api.GetMemberSubscriptionAsync(OrgId);
            Task<OrgPaymentSettingsDto> optionsTask = Api.GetMemberPaymentOptionsAsync(OrgId);

            // WhenAll waits for all three; if any fails, its exception leaves LoadAsync before any
            // field below is updated, while the finally still clears _loading.
            await Task.WhenAll(plansTask, subTask, optionsTask);

            // The tasks are already complete here, so these awaits only unwrap the results.
            _plans = await plansTask;
            _subscription = await subTask;
            OrgPaymentSettingsDto options = await optionsTask;
            // An empty list from the organization falls back to Card alone, which keeps index 0
            // valid below.
            _allowedPaymentMethods = options.AllowedPaymentMethods.Count > 0
                ? options.AllowedPaymentMethods
                : new[] { PaymentMethod.Card };

            // Pre-select the already-chosen method when it is still allowed;
            // otherwise Card if it is allowed, else the first allowed method.
            PaymentMethod? chosen = _subscription?.ChosenPaymentMethod;
            // Example: with allowed methods SepaDirectDebit and PayPal and no chosen method, Card
            // is absent, so SepaDirectDebit is picked; with Card and PayPal allowed and PayPal
            // chosen, PayPal is picked.
            if (chosen.HasValue && _allowedPaymentMethods.Contains(chosen.Value))
            {
                _selectedPaymentMethod = chosen.Value;
            }
            else if (_allowedPaymentMethods.Contains(PaymentMethod.Card))
            {
                _selectedPaymentMethod = PaymentMethod.Card;
            }
            else
            {
                _selectedPaymentMethod = _allowedPaymentMethods[0];
            }
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>
    /// Starts a checkout for the plan with the selected payment method and expects back a URL to
    /// send the browser to.
    /// </summary>
    private async Task SubscribeAsync(OrgMemberPlanDto plan)
    {
        CheckoutUrlDto? dto = await Api.StartMemberCheckoutAsync(
            OrgId,
            new StartMemberCheckoutDto(plan.Id, _selectedPaymentMethod));
        // A null response and a null Url both end with a localized error snackbar and no
        // navigation.
        if (dto?.Url is null)
        {
            Snackbar.Add(L["CheckoutUnavailable"], Severity.Error);
            return;
        }

        // forceLoad makes the browser load the URL as a full page instead of routing it inside the
        // app.
        Nav.NavigateTo(dto.Url, forceLoad: true);
    }

    /// <summary>
    /// Follows the same flow as SubscribeAsync, but for the billing portal and with its own error
    /// text.
    /// </summary>
    private async Task ManagePaymentAsync()
    {
        CheckoutUrlDto? dto = await Api.StartMemberBillingPortalAsync(OrgId);
        if (dto?.Url is null)
        {
            Snackbar.Add(L["PortalUnavailable"], Severity.Error);
            return;
        }

        Nav.NavigateTo(dto.Url, forceLoad: true);
    }

    /// <summary>
    /// Turns cents into a decimal amount and formats it as currency in a culture picked from the
    /// currency code. The symbol comes from that culture, so codes other than EUR and GBP, and
    /// null, get the en-US dollar format.
    /// </summary>
    private static string FormatPrice(int cents, string currency)
    {
        var culture = currency switch
        {
            "EUR" => System.Globalization.CultureInfo.GetCultureInfo("de-DE"),
            "GBP" => System.Globalization.CultureInfo.GetCultureInfo("en-GB"),
            _ => System.Globalization.CultureInfo.GetCultureInfo("en-US"),
        };
        // Dividing by the decimal 100m keeps the amount exact, and C2 fixes two decimals. Example:
        // 1999 with "GBP" gives £19.99, and with "USD" gives $19.99.
        return (cents / 100m).ToString("C2", culture);
    }

    /// <summary>
    /// Invoice amounts use the same formatting as plan prices.
    /// </summary>
    private static string FormatAmount(int cents, string currency)
        => FormatPrice(cents, currency);

    /// <summary>
    /// Maps each known method to its localized label; any other value falls back to the enum name.
    /// </summary>
    private string PaymentMethodLabel(PaymentMethod method) => method switch
    {
        PaymentMethod.Card => L["PaymentMethod_Card"],
        PaymentMethod.SepaDirectDebit => L["PaymentMethod_SepaDirectDebit"],
        PaymentMethod.PayPal => L["PaymentMethod_PayPal"],
        PaymentMethod.Invoice => L["PaymentMethod_Invoice"],
        _ => method.ToString()
    };
}
