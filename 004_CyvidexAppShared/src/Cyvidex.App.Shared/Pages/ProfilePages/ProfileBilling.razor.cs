/*
 * Renders a Blazor page at /profile/billing by building the tree in code instead of markup, and
 * loads the billing rows once when the page initializes. BuildRenderTree sets the browser title
 * and hands RenderContent to a PageShell. RenderContent shows a progress bar, an empty message or
 * a list, based on the current state. Each list entry is a card built by RenderRow, and RenderRow
 * passes each recent invoice to RenderInvoice. Two flags are shared: OnInitializedAsync clears
 * _loading after the fetch, and ManageAsync holds _busy while it asks the API for a billing portal
 * link and opens it in an external browser.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using ProfileBillingResources = Cyvidex.App.Shared.Resources.Pages.ProfilePages.ProfileBilling;

namespace Cyvidex.App.Shared.Pages.ProfilePages;

/// <summary>Profile → Billing: the signed-in member's subscription per paid org (their OWN billing).</summary>
[Route("/profile/billing")]
public class ProfileBilling : ComponentBase
{
    /// <summary>
    /// CL supplies app-wide strings, and here only AppTitle. L supplies the page strings, including
    /// keys built from enum names, so every enum member that can appear needs a matching resource
    /// entry.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<ProfileBillingResources> L { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private IExternalBrowser Browser { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;

    /// <summary>
    /// Starts empty and is replaced as a whole in OnInitializedAsync, so rendering never sees a
    /// partly filled list.
    /// </summary>
    private List<ProfileBillingRowDto> _rows = [];
    /// <summary>
    /// _loading starts true so the first render, which runs before the fetch finishes, shows the
    /// progress bar. _busy disables every Manage button on the page while any portal request is
    /// running, not only the button that was clicked.
    /// </summary>
    private bool _loading = true, _busy;

    /// <summary>
    /// Each sequence number is a fixed literal for one call site, and Blazor's diffing depends on
    /// it staying the same. Any new call should take an unused number instead of renumbering
    /// existing calls.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        // The title renders as "AppTitle — PageTitle". The dash goes in through AddMarkupContent,
        // so it is inserted as markup rather than escaped text.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, (string)CL["AppTitle"]);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, (string)L["PageTitle"]);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(6);
        builder.AddComponentParameter(7, "Title", (string)L["PageTitle"]);
        builder.AddComponentParameter(8, "Subtitle", (string)L["Intro"]);
        // Passed as a method group, so PageShell runs it as its child content and it reads
        // _loading and _rows each time it renders.
        builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        // While loading, only the indeterminate bar renders, and the early return skips the rest.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(10);
            builder.AddComponentParameter(11, "Indeterminate", true);
            builder.AddComponentParameter(12, "Color", Color.Primary);
            builder.AddComponentParameter(13, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        // Also reached when the fetch threw, because OnInitializedAsync then leaves _rows empty.
        if (_rows.Count == 0)
        {
            builder.OpenComponent<MudText>(14);
            builder.AddComponentParameter(15, "Typo", Typo.body1);
            builder.AddComponentParameter(16, "Class", "mud-text-secondary");
            builder.AddComponentParameter(17, "data-testid", "billing-empty");
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(text => text.AddContent(19, (string)L["Empty"])));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudList<ProfileBillingRowDto>>(20);
        builder.AddComponentParameter(21, "Class", "pa-0");
        builder.AddAttribute(22, "ChildContent", (RenderFragment)(list =>
        {
            // The foreach variable is a new variable on each pass, so each item's lambda keeps its
            // own row.
            foreach (var row in _rows)
            {
                list.OpenComponent<MudListItem<ProfileBillingRowDto>>(23);
                list.AddComponentParameter(24, "Class", "pa-0 mb-4");
                list.AddAttribute(25, "ChildContent", (RenderFragment)(item => RenderRow(item, row)));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds one card: a header with the org name, plan, status chip and Manage button, then the
    /// payment method, the period-end line and any recent invoices.
    /// </summary>
    private void RenderRow(RenderTreeBuilder builder, ProfileBillingRowDto row)
    {
        builder.OpenComponent<MudPaper>(26);
        builder.AddComponentParameter(27, "Class", "x-elevated pa-4");
        builder.AddComponentParameter(28, "Elevation", 0);
        builder.AddComponentParameter(29, "Style", "border-radius:16px;");
        builder.AddAttribute(30, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenElement(31, "div");
            paper.AddAttribute(32, "class", "d-flex align-center justify-space-between flex-wrap gap-2 mb-2");

            paper.OpenElement(33, "div");
            paper.OpenComponent<MudText>(34);
            paper.AddComponentParameter(35, "Typo", Typo.subtitle1);
            paper.AddComponentParameter(36, "Style", "font-weight:700;");
            paper.AddAttribute(37, "ChildContent", (RenderFragment)(text => text.AddContent(38, row.OrgName)));
            paper.CloseComponent();

            paper.OpenElement(40, "div");
            paper.AddAttribute(41, "class", "d-flex align-center gap-2 mt-1 flex-wrap");
            paper.OpenComponent<MudText>(42);
            paper.AddComponentParameter(43, "Typo", Typo.body2);
            paper.AddAttribute(44, "ChildContent", (RenderFragment)(text => text.AddContent(45, row.Subscription.PlanName)));
            paper.CloseComponent();
            paper.OpenComponent<MudChip<string>>(47);
            paper.AddComponentParameter(48, "Size", Size.Small);
            // Only Active gets the success colour; every other status uses the default colour.
            paper.AddComponentParameter(49, "Color",
                row.Subscription.Status == OrgMemberSubscriptionStatus.Active ? Color.Success : Color.Default);
            // The label key is "SubStatus_" plus the enum name, so Active looks up
            // "SubStatus_Active".
            paper.AddAttribute(50, "ChildContent", (RenderFragment)(chip =>
                chip.AddContent(51, (string)L["SubStatus_" + row.Subscription.Status.ToString()])));
            paper.CloseComponent();
            paper.CloseElement();
            paper.CloseElement();

            paper.OpenComponent<MudButton>(53);
            paper.AddComponentParameter(54, "Variant", Variant.Outlined);
            paper.AddComponentParameter(55, "Color", Color.Primary);
            paper.AddComponentParameter(56, "Disabled", _busy);
            // The component is passed as the receiver, so Blazor re-renders it around the handler.
            // That is how the buttons show as disabled while _busy is set and enabled again
            // afterwards.
            paper.AddComponentParameter(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ManageAsync(row)));
            paper.AddComponentParameter(58, "data-testid", "billing-manage");
            paper.AddAttribute(59, "ChildContent", (RenderFragment)(button => button.AddContent(60, (string)L["ManageInStripe"])));
            paper.CloseComponent();
            paper.CloseElement();

            paper.OpenComponent<MudText>(62);
            paper.AddComponentParameter(63, "Typo", Typo.caption);
            paper.AddComponentParameter(64, "Class", "mud-text-secondary");
            paper.AddAttribute(65, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(66, (string)L["PaymentMethodLabel"]);
                text.AddContent(67, ": ");
                // Built the same way as the status key, e.g. "PayMethod_" followed by the
                // ChosenPaymentMethod name.
                text.AddContent(68, (string)L["PayMethod_" + row.Subscription.ChosenPaymentMethod.ToString()]);
            }));
            paper.CloseComponent();

            paper.OpenComponent<MudText>(70);
            paper.AddComponentParameter(71, "Typo", Typo.caption);
            paper.AddComponentParameter(72, "Class", "mud-text-secondary d-block mb-3");
            paper.AddAttribute(73, "ChildContent", (RenderFragment)(text =>
            {
                // "d" is the short date pattern of the current culture. When CurrentPeriodEnd is
                // null, periodEnd is null and string.Format puts empty text in place of {0}.
                var periodEnd = row.Subscription.CurrentPeriodEnd?.ToString("d");
                // CancelAtPeriodEnd picks between the "CancelsOn" and "NextCharge" format strings.
                // Both receive the same date as {0}.
                if (row.Subscription.CancelAtPeriodEnd)
                    text.AddContent(74, string.Format((string)L["CancelsOn"], periodEnd));
                else
                    text.AddContent(75, string.Format((string)L["NextCharge"], periodEnd));
            }));
            paper.CloseComponent();

            // The heading and list appear only when at least one invoice exists, so there is no
            // empty "Invoices" section.
            if (row.Subscription.RecentInvoices.Count > 0)
            {
                paper.OpenComponent<MudText>(76);
                paper.AddComponentParameter(77, "Typo", Typo.subtitle2);
                paper.AddComponentParameter(78, "Class", "mb-1");
                paper.AddAttribute(79, "ChildContent", (RenderFragment)(text => text.AddContent(80, (string)L["InvoicesLabel"])));
                paper.CloseComponent();

                paper.OpenComponent<MudList<OrgMemberInvoiceDto>>(82);
                paper.AddComponentParameter(83, "Class", "pa-0");
                paper.AddAttribute(84, "ChildContent", (RenderFragment)(list =>
                {
                    foreach (var invoice in row.Subscription.RecentInvoices)
                    {
                        list.OpenComponent<MudListItem<OrgMemberInvoiceDto>>(85);
                        list.AddComponentParameter(86, "Class", "pa-0");
                        list.AddAttribute(87, "ChildContent", (RenderFragment)(item => RenderInvoice(item, invoice)));
                        list.CloseComponent();
                    }
                }));
                paper.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void RenderInvoice(RenderTreeBuilder builder, OrgMemberInvoiceDto invoice)
    {
        builder.OpenElement(88, "div");
        builder.AddAttribute(89, "class", "d-flex align-center gap-3 flex-wrap py-1");

        builder.OpenComponent<MudText>(90);
        builder.AddComponentParameter(91, "Typo", Typo.body2);
        builder.AddAttribute(92, "ChildContent", (RenderFragment)(text =>
            text.AddContent(93, $"{(decimal)invoice.AmountCents / 100m:0.00} {invoice.Currency}")));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(95);
        builder.AddComponentParameter(96, "Typo", Typo.caption);
        builder.AddComponentParameter(97, "Class", "mud-text-secondary");
        builder.AddAttribute(98, "ChildContent", (RenderFragment)(text => text.AddContent(99, invoice.IssuedAt.ToString("d"))));
        builder.CloseComponent();

        builder.OpenComponent<MudChip<string>>(101);
        builder.AddComponentParameter(102, "Size", Size.Small);
        // Only Paid gets the success colour. The label key follows the "InvStatus_" plus enum name
        // pattern.
        builder.AddComponentParameter(103, "Color", invoice.Status == InvoiceStatus.Paid ? Color.Success : Color.Default);
        builder.AddAttribute(104, "ChildContent", (RenderFragment)(chip =>
            chip.AddContent(105, (string)L["InvStatus_" + invoice.Status.ToString()])));
        builder.CloseComponent();

        // The View button appears only when the invoice has a hosted URL, and clicking it hands
        // that URL to the external browser.
        if (invoice.HostedInvoiceUrl is not null)
        {
            builder.OpenComponent<MudButton>(106);
            builder.AddComponentParameter(107, "Variant", Variant.Text);
            builder.AddComponentParameter(108, "Color", Color.Primary);
            builder.AddComponentParameter(109, "Size", Size.Small);
            builder.AddComponentParameter(110, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => Browser.OpenAsync(invoice.HostedInvoiceUrl)));
            builder.AddComponentParameter(111, "data-testid", "invoice-link");
            builder.AddAttribute(112, "ChildContent", (RenderFragment)(button => button.AddContent(113, (string)L["ViewInvoice"])));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Runs once per component instance. Any exception from the API leaves _rows empty, which
    /// renders the empty message, and finally clears _loading on both paths.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // The spread copies whatever the API returns into a new List assigned in one step.
            _rows = [.. await Api.GetBillingAsync().ConfigureAwait(false)];
        }
        catch { /* unreachable → empty */ }
        finally { _loading = false; }
    }

    /// <summary>
    /// Requests a portal session for the row's organization and opens its URL. A null result and an
    /// exception both show the same info snackbar. finally resets _busy so the Manage buttons
    /// enable again after either outcome.
    /// </summary>
    private async Task ManageAsync(ProfileBillingRowDto row)
    {
        _busy = true;
        try
        {
            var portal = await Api.StartMemberBillingPortalAsync(row.OrganizationId).ConfigureAwait(false);
            if (portal is not null) await Browser.OpenAsync(portal.Url).ConfigureAwait(false);
            else Snackbar.Add(L["PortalUnavailable"], Severity.Info);
        }
        catch { Snackbar.Add(L["PortalUnavailable"], Severity.Info); }
        finally { _busy = false; }
    }
}
