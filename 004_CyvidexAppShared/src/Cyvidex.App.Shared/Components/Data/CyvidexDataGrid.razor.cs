using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Data;

/// <summary>
/// One table, two personalities. Wide viewports get a proper <see cref="MudDataGrid{T}"/>; narrow
/// viewports get <see cref="MobileTemplate"/> cards, so a half-filled desktop table is never what a
/// small phone sees. Same paging contract either way.
///
/// Loading is a delegate rather than an injected client so the component stays transport-agnostic
/// and trivially testable.
/// </summary>
[CascadingTypeParameter(nameof(T))]
public class CyvidexDataGrid<T> : ComponentBase
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;

	/// <summary>Fetches one page. The host closes its shared client over this.</summary>
	[Parameter, EditorRequired] public Func<PagedRequest, CancellationToken, Task<PagedResult<T>>> Load { get; set; } = null!;

	/// <summary>The per-row column definitions, rendered straight into the wide grid.</summary>
	[Parameter, EditorRequired] public RenderFragment Columns { get; set; } = null!;

	/// <summary>Row renderer for narrow viewports. Without it the shell falls back to the row's ToString.</summary>
	[Parameter] public RenderFragment<T>? MobileTemplate { get; set; }

	/// <summary>Rendered in place of the grid when there are no rows.</summary>
	[Parameter] public RenderFragment? EmptyContent { get; set; }

	/// <summary>Extra toolbar actions, rendered at the end of the grid's own toolbar strip.</summary>
	[Parameter] public RenderFragment? Toolbar { get; set; }

	/// <summary>Whether to show the built-in debounced search box. Callers that pass their own search UI turn this off.</summary>
	[Parameter] public bool Searchable { get; set; } = true;

	/// <summary>Raised for a clicked row in either personality, so the call-site stays one code path.</summary>
	[Parameter] public EventCallback<T> RowClick { get; set; }

	/// <summary>Default sort key, forwarded to <see cref="PagedRequest.SortBy"/>.</summary>
	[Parameter] public string? SortBy { get; set; }

	/// <summary>Rows fetched per page request.</summary>
	[Parameter] public int PageSize { get; set; } = 25;

	/// <summary>Test id for the grid shell.</summary>
	[Parameter] public string TestId { get; set; } = "data-grid";

	/// <summary>Wide-table density.</summary>
	[Parameter] public bool Dense { get; set; } = true;

	/// <summary>
	/// Row count above which the wide grid virtualises instead of rendering every row at once.
	/// </summary>
	[Parameter] public int VirtualiseThreshold { get; set; } = 40;

	/// <summary>
	/// Placeholder until the first Load returns: an empty page 0 of size 25. Because _loading
	/// starts true, the empty state is not shown before a real answer arrives.
	/// </summary>
	private PagedResult<T> _page = PagedResult<T>.Empty(0, 25);
	private bool _loading = true;
	private string? _search;
	private CancellationTokenSource? _cts;

	private string RangeLabel
	{
		get
		{
			// Page is zero-based. Example: Page 2, PageSize 25, TotalCount 60 gives "51–60 / 60".
			// A zero total would read "0–0 / 0", but the footer only renders when TotalCount is
			// above zero.
			var from = _page.TotalCount == 0 ? 0 : (_page.Page * _page.PageSize) + 1;
			// The long cast keeps (Page + 1) * PageSize from overflowing int before Math.Min
			// clamps it to TotalCount.
			var to = Math.Min(((long)_page.Page + 1) * _page.PageSize, _page.TotalCount);
			return $"{from}–{to} / {_page.TotalCount}";
		}
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "x-grid");
		builder.AddAttribute(2, "data-testid", TestId);

		// The toolbar strip is emitted only when it has something to hold.
		if (Toolbar is not null || Searchable)
		{
			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "x-grid-toolbar");
			if (Searchable)
			{
				builder.OpenComponent<MudTextField<string>>(5);
				builder.AddComponentParameter(6, "Value", _search);
				builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSearchChanged));
				builder.AddComponentParameter(8, "Immediate", true);
				// Immediate makes the box report while the user types rather than on blur. The 300
				// ms debounce then sends one search per pause instead of one per keystroke.
				builder.AddComponentParameter(9, "DebounceInterval", 300d);
				builder.AddComponentParameter(10, "Placeholder", CL["Search"].Value);
				builder.AddComponentParameter(11, "Adornment", Adornment.Start);
				builder.AddComponentParameter(12, "AdornmentIcon", Icons.Material.Filled.Search);
				builder.AddComponentParameter(13, "Variant", Variant.Outlined);
				builder.AddComponentParameter(14, "Margin", Margin.Dense);
				builder.AddComponentParameter(15, "Class", "x-grid-search");
				builder.AddComponentParameter(16, "data-testid", "grid-search");
				builder.CloseComponent();
			}
			builder.AddContent(17, Toolbar);
			builder.CloseElement();
		}

		if (_loading)
		{
			builder.OpenComponent<MudProgressLinear>(18);
			builder.AddComponentParameter(19, "Indeterminate", true);
			builder.AddComponentParameter(20, "Color", Color.Primary);
			builder.AddComponentParameter(21, "Class", "mb-2");
			builder.AddComponentParameter(22, "data-testid", "grid-loading");
			builder.CloseComponent();
		}

		// While a fetch is running, the else branch keeps the previous page's rows under the
		// progress bar rather than flashing the empty state. On the very first load that means an
		// empty grid.
		if (!_loading && _page.TotalCount == 0)
		{
			builder.OpenElement(23, "div");
			builder.AddAttribute(24, "class", "x-grid-empty");
			builder.AddAttribute(25, "data-testid", "grid-empty");
			if (EmptyContent is not null)
			{
				builder.AddContent(26, EmptyContent);
			}
			else
			{
				builder.OpenComponent<MudText>(27);
				builder.AddComponentParameter(28, "Typo", Typo.body2);
				builder.AddComponentParameter(29, "Class", "mud-text-secondary");
				builder.AddComponentParameter(30, "ChildContent", (RenderFragment)(text => text.AddContent(0, CL["NoResults"].Value)));
				builder.CloseComponent();
			}
			builder.CloseElement();
		}
		else
		{
			// Both layouts go into the tree every render. Nothing here picks one by viewport
			// width, so which one shows rests on the x-grid-wide and x-grid-narrow classes.
			builder.OpenElement(31, "div");
			builder.AddAttribute(32, "class", "x-grid-wide");
			builder.OpenComponent<MudDataGrid<T>>(33);
			builder.AddComponentParameter(34, "Items", (IEnumerable<T>)_page.Items);
			builder.AddComponentParameter(35, "Dense", Dense);
			builder.AddComponentParameter(36, "Hover", true);
			builder.AddComponentParameter(37, "Elevation", 0);
			builder.AddComponentParameter(38, "Class", "x-glass");
			builder.AddComponentParameter(39, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<T>>(this, OnRowClick));
			builder.AddComponentParameter(40, "SortMode", SortMode.Single);
			// Only the current page is counted. With the defaults (PageSize 25, threshold 40),
			// virtualisation never switches on.
			builder.AddComponentParameter(41, "Virtualize", _page.Items.Count > VirtualiseThreshold);
			builder.AddComponentParameter(42, "Columns", Columns);
			builder.CloseComponent();
			builder.CloseElement();

			builder.OpenElement(43, "div");
			builder.AddAttribute(44, "class", "x-grid-narrow");
			builder.AddAttribute(45, "data-testid", "grid-cards");
			foreach (var item in _page.Items)
			{
				builder.OpenElement(46, "div");
				// onclick is always attached, but InvokeRowClick does nothing without a delegate.
				// The "clickable" class appears only when a handler is bound.
				builder.AddAttribute(47, "class", "x-glass x-grid-card " + (RowClick.HasDelegate ? "clickable" : null));
				builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => InvokeRowClick(item)));
				if (MobileTemplate is not null)
				{
					builder.AddContent(49, MobileTemplate(item));
				}
				else
				{
					builder.OpenComponent<MudText>(50);
					builder.AddComponentParameter(51, "Typo", Typo.body2);
					// A null row renders as empty text instead of throwing.
					builder.AddComponentParameter(52, "ChildContent", (RenderFragment)(text => text.AddContent(0, item?.ToString())));
					builder.CloseComponent();
				}
				builder.CloseElement();
			}
			builder.CloseElement();
		}

		if (_page.TotalCount > 0)
		{
			builder.OpenElement(53, "div");
			builder.AddAttribute(54, "class", "x-grid-foot");
			builder.OpenComponent<MudText>(55);
			builder.AddComponentParameter(56, "Typo", Typo.caption);
			builder.AddComponentParameter(57, "Class", "x-num mud-text-secondary");
			builder.AddComponentParameter(58, "data-testid", "grid-range");
			builder.AddComponentParameter(59, "ChildContent", (RenderFragment)(text => text.AddContent(0, RangeLabel)));
			builder.CloseComponent();

			builder.OpenComponent<MudPagination>(60);
			// MudPagination counts pages from 1 and _page.Page from 0, hence +1 here and -1 when
			// the selection changes.
			builder.AddComponentParameter(61, "Count", _page.TotalPages);
			builder.AddComponentParameter(62, "Selected", _page.Page + 1);
			builder.AddComponentParameter(63, "SelectedChanged", EventCallback.Factory.Create<int>(this, p => GoToPageAsync(p - 1)));
			builder.AddComponentParameter(64, "Rectangular", true);
			builder.AddComponentParameter(65, "Size", Size.Small);
			builder.AddComponentParameter(66, "data-testid", "grid-pagination");
			builder.CloseComponent();
			builder.CloseElement();
		}

		builder.CloseElement();
	}

	protected override Task OnInitializedAsync() => FetchAsync(0);

	private Task OnSearchChanged(string? value)
	{
		_search = value;
		// A new search always restarts at page 0. The old page index can lie past the end of the
		// filtered results.
		return FetchAsync(0);
	}

	private Task GoToPageAsync(int page) => FetchAsync(page);

	/// <summary>Cancellable fetch — a new navigation or search supersedes any call still in flight.</summary>
	private async Task FetchAsync(int page)
	{
		// The previous fetch keeps its own token copy, so cancelling here makes it drop its result
		// and leave _loading alone. The old source is disposed only after cancel has been
		// signalled.
		if (_cts is not null)
		{
			await _cts.CancelAsync();
			_cts.Dispose();
		}
		_cts = new CancellationTokenSource();
		var token = _cts.Token;

		_loading = true;
		// Explicit re-render so the progress bar appears before Load is awaited.
		StateHasChanged();
		try
		{
			// The direction is always Ascending. Only the sort key and search text vary. The
			// request is normalised before it reaches Load.
			var request = new PagedRequest(page, PageSize, SortBy, Cyvidex.Shared.Dtos.SortDirection.Ascending, _search).Normalised();
			var result = await Load(request, token);
			// A result that lands after a newer fetch has started is discarded, so a slow older
			// response can never overwrite newer data.
			if (!token.IsCancellationRequested)
			{
				_page = result;
			}
		}
		catch (OperationCanceledException)
		{
			// A newer fetch won the race — its own finally block owns the loading flag from here.
		}
		finally
		{
			// Exceptions other than cancellation still pass through this block, which clears the
			// flag and re-throws. _page keeps the previous result.
			if (!token.IsCancellationRequested)
			{
				_loading = false;
				StateHasChanged();
			}
		}
	}

	private Task InvokeRowClick(T item) => RowClick.HasDelegate ? RowClick.InvokeAsync(item) : Task.CompletedTask;

	private Task OnRowClick(DataGridRowClickEventArgs<T> args) => InvokeRowClick(args.Item);

	/// <summary>Reloads the current page in place — for callers after a mutation.</summary>
	public Task RefreshAsync() => FetchAsync(_page.Page);
}
