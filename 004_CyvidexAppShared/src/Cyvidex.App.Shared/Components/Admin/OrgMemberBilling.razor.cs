/*
 * Renders an organization's member billing view as a Blazor component whose render tree is built
 * by hand in code: a heading followed by a paged data grid that fetches its rows through the API
 * client for the current OrgId. On desktop each row is split into template columns, and the mobile
 * template packs the same data into one compact line. Shared helpers draw the avatar, body text
 * and status chip, each inside its own region. The grid reference captured during rendering lets
 * OnParametersSetAsync ask the grid to reload when OrgId changes. Formatting helpers turn missing
 * dates or invoices into a dash and turn amounts in cents into culture-formatted currency.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components.Data;
using Cyvidex.App.Shared.Resources.Components.Admin;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Admin;

public class OrgMemberBilling : ComponentBase
{
	/// <summary>
	/// Inline SVG path markup handed to EmptyState as its icon when the grid has no rows.
	/// </summary>
	private const string PaymentsIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 14V6c0-1.1-.9-2-2-2H3c-1.1 0-2 .9-2 2v8c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2zm-9-1c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm13-6v11c0 1.1-.9 2-2 2H4v-2h17V7h2z\"/>";

	[Inject] private ICyvidexApiClient Api { get; set; } = default!;
	[Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Admin.OrgMemberBilling> L { get; set; } = default!;

	[Parameter] public Guid OrgId { get; set; }

	/// <summary>
	/// Filled by the reference capture in BuildRenderTree, so it stays null until the first render
	/// has run.
	/// </summary>
	private CyvidexDataGrid<OrgMemberBillingRowDto>? _grid;
	/// <summary>
	/// OrgId value last seen by OnParametersSetAsync, compared against the new one to decide
	/// whether the grid must reload.
	/// </summary>
	private Guid _loadedOrgId;

	/// <summary>
	/// Sequence numbers are fixed literals because Blazor's diffing matches frames by sequence, so
	/// they must stay the same for the same position on every render.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudText>(0);
		builder.AddAttribute(1, "Typo", Typo.h6);
		builder.AddAttribute(2, "Style", "font-weight:700;");
		builder.AddAttribute(3, "Class", "mb-4");
		builder.AddAttribute(4, "ChildContent", (RenderFragment)(title => title.AddContent(5, L["Title"].Value)));
		builder.CloseComponent();

		builder.OpenComponent<CyvidexDataGrid<OrgMemberBillingRowDto>>(6);
		// The delegate reads OrgId at call time, so a grid refresh after a parameter change
		// fetches the new organization's members.
		builder.AddAttribute(7, "Load", new Func<PagedRequest, CancellationToken, Task<PagedResult<OrgMemberBillingRowDto>>>(LoadPageAsync));
		builder.AddAttribute(8, "TestId", "org-member-billing-grid");
		builder.AddAttribute(9, "Columns", (RenderFragment)BuildColumns);
		builder.AddAttribute(10, "MobileTemplate", (RenderFragment<OrgMemberBillingRowDto>)(row => mobile => BuildMobileRow(mobile, row)));
		builder.AddAttribute(11, "EmptyContent", (RenderFragment)BuildEmptyContent);
		// Keeps the grid instance so OnParametersSetAsync can call RefreshAsync on it.
		builder.AddComponentReferenceCapture(12, grid => _grid = (CyvidexDataGrid<OrgMemberBillingRowDto>)grid);
		builder.CloseComponent();
	}

	/// <summary>
	/// Only the member column supplies SortBy, so it is the only column the grid can sort, keyed on
	/// MemberName.
	/// </summary>
	private void BuildColumns(RenderTreeBuilder builder)
	{
		builder.OpenComponent<TemplateColumn<OrgMemberBillingRowDto>>(0);
		builder.AddAttribute(1, "Title", L["ColMember"].Value);
		builder.AddAttribute(2, "SortBy", new Func<OrgMemberBillingRowDto, object>(r => r.MemberName));
		builder.AddAttribute(3, "CellTemplate", (RenderFragment<CellContext<OrgMemberBillingRowDto>>)(context => cell =>
		{
			cell.OpenElement(4, "div");
			cell.AddAttribute(5, "class", "d-flex align-center gap-2");
			BuildAvatar(cell, 6, context.Item.MemberName);
			cell.OpenComponent<MudText>(7);
			cell.AddAttribute(8, "Typo", Typo.body2);
			cell.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(10, context.Item.MemberName)));
			cell.CloseComponent();
			cell.CloseElement();
		}));
		builder.CloseComponent();

		builder.OpenComponent<TemplateColumn<OrgMemberBillingRowDto>>(11);
		builder.AddAttribute(12, "Title", L["ColPlan"].Value);
		builder.AddAttribute(13, "CellTemplate", (RenderFragment<CellContext<OrgMemberBillingRowDto>>)(context => cell =>
			BuildBodyText(cell, 14, context.Item.PlanName ?? L["NoPlan"].Value)));
		builder.CloseComponent();

		builder.OpenComponent<TemplateColumn<OrgMemberBillingRowDto>>(15);
		builder.AddAttribute(16, "Title", L["ColStatus"].Value);
		builder.AddAttribute(17, "CellTemplate", (RenderFragment<CellContext<OrgMemberBillingRowDto>>)(context => cell =>
			BuildStatusChip(cell, 18, context.Item.Status)));
		builder.CloseComponent();

		builder.OpenComponent<TemplateColumn<OrgMemberBillingRowDto>>(19);
		builder.AddAttribute(20, "Title", L["ColPeriodEnd"].Value);
		builder.AddAttribute(21, "CellTemplate", (RenderFragment<CellContext<OrgMemberBillingRowDto>>)(context => cell =>
			BuildBodyText(cell, 22, FormatPeriodEnd(context.Item.CurrentPeriodEnd))));
		builder.CloseComponent();

		builder.OpenComponent<TemplateColumn<OrgMemberBillingRowDto>>(23);
		builder.AddAttribute(24, "Title", L["ColLastPayment"].Value);
		builder.AddAttribute(25, "CellTemplate", (RenderFragment<CellContext<OrgMemberBillingRowDto>>)(context => cell =>
			BuildBodyText(cell, 26, FormatLastPayment(context.Item.LastInvoice))));
		builder.CloseComponent();
	}

	/// <summary>
	/// Lays out the avatar and name on the left and the status chip on the right, with the last
	/// amount and period end in a caption line under the name.
	/// </summary>
	private void BuildMobileRow(RenderTreeBuilder builder, OrgMemberBillingRowDto row)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "d-flex justify-space-between align-center gap-2");
		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "d-flex align-center gap-2");
		BuildAvatar(builder, 4, row.MemberName);
		builder.OpenElement(5, "div");
		builder.OpenComponent<MudText>(6);
		builder.AddAttribute(7, "Typo", Typo.body1);
		builder.AddAttribute(8, "Style", "font-weight:600;");
		builder.AddAttribute(9, "ChildContent", (RenderFragment)(name => name.AddContent(10, row.MemberName)));
		builder.CloseComponent();
		builder.OpenComponent<MudText>(11);
		builder.AddAttribute(12, "Typo", Typo.caption);
		builder.AddAttribute(13, "Class", "mud-text-secondary");
		builder.AddAttribute(14, "ChildContent", (RenderFragment)(details =>
		{
			// With no invoice and no period end, the caption reads "— · " plus the localized
			// period-end label and ": —".
			details.AddContent(15, FormatAmountOnly(row.LastInvoice));
			details.AddContent(16, " · ");
			details.AddContent(17, L["ColPeriodEnd"].Value);
			details.AddContent(18, ": ");
			details.AddContent(19, FormatPeriodEnd(row.CurrentPeriodEnd));
		}));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();
		BuildStatusChip(builder, 20, row.Status);
		builder.CloseElement();
	}

	private void BuildEmptyContent(RenderTreeBuilder builder)
	{
		builder.OpenComponent<EmptyState>(0);
		builder.AddAttribute(1, "Icon", PaymentsIcon);
		builder.AddAttribute(2, "Message", L["NoMembersYet"].Value);
		builder.CloseComponent();
	}

	/// <summary>
	/// The region restarts sequence numbering at zero, so this helper can be dropped into any
	/// parent at a sequence chosen by the caller without clashing with the parent's numbers.
	/// </summary>
	private static void BuildAvatar(RenderTreeBuilder builder, int sequence, string memberName)
	{
		builder.OpenRegion(sequence);
		builder.OpenComponent<MudAvatar>(0);
		builder.AddAttribute(1, "Size", Size.Small);
		builder.AddAttribute(2, "Color", Color.Primary);
		// Shows the first character of the name, or '?' when the name is an empty string.
		builder.AddAttribute(3, "ChildContent", (RenderFragment)(avatar => avatar.AddContent(4, memberName.Length > 0 ? memberName[0] : '?')));
		builder.CloseComponent();
		builder.CloseRegion();
	}

	private static void BuildBodyText(RenderTreeBuilder builder, int sequence, string text)
	{
		builder.OpenRegion(sequence);
		builder.OpenComponent<MudText>(0);
		builder.AddAttribute(1, "Typo", Typo.body2);
		builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(3, text)));
		builder.CloseComponent();
		builder.CloseRegion();
	}

	/// <summary>
	/// A null status returns before opening a region, so that cell or the right side of the mobile
	/// row stays blank.
	/// </summary>
	private static void BuildStatusChip(RenderTreeBuilder builder, int sequence, OrgMemberSubscriptionStatus? status)
	{
		if (!status.HasValue)
		{
			return;
		}

		builder.OpenRegion(sequence);
		builder.OpenComponent<MudChip<string>>(0);
		builder.AddAttribute(1, "Size", Size.Small);
		builder.AddAttribute(2, "Color", StatusColor(status.Value));
		builder.AddAttribute(3, "data-testid", "status-chip");
		// The chip text is the enum member name itself, so it is not taken from the localizer.
		builder.AddAttribute(4, "ChildContent", (RenderFragment)(chip => chip.AddContent(5, status.Value.ToString())));
		builder.CloseComponent();
		builder.CloseRegion();
	}

	/// <summary>
	/// The grid is null on the first parameter set, so no refresh happens then and the grid
	/// performs its own initial load. Later, it reloads only when OrgId actually differs from the
	/// last value seen.
	/// </summary>
	protected override async Task OnParametersSetAsync()
	{
		if (_grid is not null && OrgId != _loadedOrgId)
		{
			await _grid.RefreshAsync();
		}
		_loadedOrgId = OrgId;
	}

	private Task<PagedResult<OrgMemberBillingRowDto>> LoadPageAsync(PagedRequest request, CancellationToken ct)
		=> Api.GetOrgMembersBillingPagedAsync(OrgId, request, ct);

	/// <summary>
	/// Canceled and any value not listed share the default color.
	/// </summary>
	private static Color StatusColor(OrgMemberSubscriptionStatus status)
		=> status switch
		{
		OrgMemberSubscriptionStatus.Active => Color.Success,
		OrgMemberSubscriptionStatus.PastDue => Color.Warning,
		OrgMemberSubscriptionStatus.Canceled => Color.Default,
			_ => Color.Default,
		};

	/// <summary>
	/// Converts to local time and uses the current culture's short date pattern "d". A missing date
	/// shows an em dash.
	/// </summary>
	private static string FormatPeriodEnd(DateTimeOffset? periodEnd)
		=> periodEnd?.ToLocalTime().ToString("d") ?? "—";

	private static string FormatAmount(OrgMemberInvoiceDto invoice)
	{
		// Cents are divided by 100 as a decimal, so 1999 becomes 19.99. EUR then formats with
		// de-DE as "19,99 €", and any unlisted currency code falls back to en-US and shows a
		// dollar sign.
		var amount = invoice.AmountCents / 100m;
		var culture = invoice.Currency switch
		{
			"EUR" => "de-DE",
			"USD" => "en-US",
			"GBP" => "en-GB",
			_ => "en-US",
		};
		return amount.ToString("C2", System.Globalization.CultureInfo.GetCultureInfo(culture));
	}

	/// <summary>
	/// Used by the mobile caption, which shows only the amount and not the payment date.
	/// </summary>
	private static string FormatAmountOnly(OrgMemberInvoiceDto? invoice)
	{
		if (invoice is null)
		{
			return "—";
		}

		return FormatAmount(invoice);
	}

	private static string FormatLastPayment(OrgMemberInvoiceDto? invoice)
	{
		if (invoice is null)
		{
			return "—";
		}

		// Prefers PaidAt and uses IssuedAt when the invoice has not been paid, producing text such
		// as "$19.99 (3/4/2024)" under en-US.
		var date = (invoice.PaidAt ?? invoice.IssuedAt).ToLocalTime().ToString("d");
		return $"{FormatAmount(invoice)} ({date})";
	}
}
