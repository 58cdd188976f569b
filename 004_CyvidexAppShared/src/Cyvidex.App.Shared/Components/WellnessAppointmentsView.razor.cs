/*
 * Renders, with a hand-built render tree, a status-filterable grid of wellness appointments for
 * one tier, plus a create button and per-row buttons that change an appointment's status.
 * OnInitializedAsync loads the appointments first, then the services, workers and clients that the
 * create dialog needs. Every render draws the header and the filter chips, then shows a progress
 * bar, an empty state or the grid. Status filtering runs in memory over the cached list. After a
 * successful create or status change, ReloadAsync refetches the whole appointment list; rows are
 * not patched locally.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components
{
    public class WellnessAppointmentsView : ComponentBase
    {
        [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = null!;
        [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.WellnessAppointmentsView> L { get; set; } = null!;
        [Inject] private ISnackbar Snackbar { get; set; } = null!;
        [Inject] private IDialogService DialogService { get; set; } = null!;
        [Inject] private ICyvidexApiClient Api { get; set; } = null!;

        /// <summary>
        /// Passed as the first argument to every API call, so it selects whose data is loaded and
        /// changed. The "spa" default applies only when the parent sets no value.
        /// </summary>
        [Parameter, EditorRequired] public string Tier { get; set; } = "spa";

        private List<WellnessAppointmentDto> _appointments = [];
        /// <summary>
        /// Services, workers and clients are fetched once, in OnInitializedAsync, and are not
        /// refreshed after a create. OpenCreateAsync needs all three to be non-empty.
        /// </summary>
        private List<WellnessServiceDto> _services = [];
        private List<WellnessWorkerDto> _workers = [];
        private List<WellnessClientDto> _clients = [];
        /// <summary>
        /// Starts true so that the first render, which happens before the initial fetches finish,
        /// shows the progress bar rather than the empty state.
        /// </summary>
        private bool _loading = true;
        /// <summary>
        /// Null means no filter, so every appointment is shown and the "All" chip is highlighted.
        /// </summary>
        private Cyvidex.Domain.Enums.WellnessAppointmentStatus? _statusFilter;

        /// <summary>
        /// Recomputed on each access, and a render that reaches the grid reads it twice: once for
        /// the empty check and once for the grid items. With no filter it returns the backing list
        /// itself.
        /// </summary>
        private IReadOnlyList<WellnessAppointmentDto> FilteredAppointments =>
            _statusFilter.HasValue ? _appointments.Where(a => a.Status == _statusFilter.Value).ToList() : _appointments;

        /// <summary>
        /// Each branch uses its own sequence range (0–20 header, 30–44 filters, 100s progress, 110s
        /// empty state, 120s grid), so the renderer's diff can tell them apart when the view
        /// switches between states.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RenderHeader(builder);
            RenderFilters(builder);

            if (_loading)
            {
                builder.OpenComponent<MudProgressLinear>(100);
                builder.AddComponentParameter(101, "Indeterminate", true);
                builder.AddComponentParameter(102, "Color", Color.Primary);
                builder.AddComponentParameter(103, "Class", "mb-4");
                builder.CloseComponent();
                return;
            }

            if (FilteredAppointments.Count == 0)
            {
                builder.OpenComponent<EmptyState>(110);
                builder.AddComponentParameter(111, "Icon", Icons.Material.Filled.EventAvailable);
                builder.AddComponentParameter(112, "Message", L["NoAppointments"].Value);
                builder.CloseComponent();
                return;
            }

            RenderGrid(builder);
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "x-hero-gradient x-elevated pa-5 mb-6");
            builder.AddAttribute(2, "style", "border-radius: 16px;");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex align-center flex-wrap gap-3");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "flex-grow-1");
            builder.OpenComponent<MudText>(7);
            builder.AddComponentParameter(8, "Typo", Typo.h5);
            builder.AddComponentParameter(9, "Style", "color: #fff; font-weight: 700;");
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["Appointments"].Value)));
            builder.CloseComponent();
            builder.OpenComponent<MudText>(11);
            builder.AddComponentParameter(12, "Typo", Typo.body2);
            builder.AddComponentParameter(13, "Style", "color: rgba(255,255,255,0.75);");
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["Subtitle"].Value)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<MudButton>(15);
            builder.AddComponentParameter(16, "Variant", Variant.Filled);
            builder.AddComponentParameter(17, "Color", Color.Secondary);
            builder.AddComponentParameter(18, "StartIcon", Icons.Material.Filled.Add);
            builder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCreateAsync));
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["NewAppointment"].Value)));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderFilters(RenderTreeBuilder builder)
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "d-flex gap-2 flex-wrap mb-4");

            // Only one chip can look selected: "All" when there is no filter, otherwise the chip
            // whose status equals the filter.
            var allSelected = !_statusFilter.HasValue;
            builder.OpenComponent<MudChip<string>>(32);
            builder.AddComponentParameter(33, "Color", (Color?)(allSelected ? Color.Primary : Color.Default));
            builder.AddComponentParameter(34, "Variant", (Variant?)(allSelected ? Variant.Filled : Variant.Outlined));
            builder.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetStatusFilter(null)));
            builder.AddAttribute(36, "ChildContent", (RenderFragment)(b => b.AddContent(0, CL["FilterAll"].Value)));
            builder.CloseComponent();

            // Adds one chip per enum value, in declaration order. All of them reuse sequences
            // 40–44, which is how a loop emits repeated blocks. The label is the raw enum name,
            // not a localized string.
            foreach (var status in Enum.GetValues<WellnessAppointmentStatus>())
            {
                var selected = _statusFilter == status;
                builder.OpenComponent<MudChip<string>>(40);
                builder.AddComponentParameter(41, "Color", (Color?)(selected ? StatusColor(status) : Color.Default));
                builder.AddComponentParameter(42, "Variant", (Variant?)(selected ? Variant.Filled : Variant.Outlined));
                // A foreach variable is fresh on each pass, so each chip's lambda sets its own
                // status and not the last one.
                builder.AddComponentParameter(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetStatusFilter(status)));
                builder.AddAttribute(44, "ChildContent", (RenderFragment)(b => b.AddContent(0, status.ToString())));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        private void RenderGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDataGrid<WellnessAppointmentDto>>(120);
            // The cast gives the value the declared IEnumerable type of the grid's Items
            // parameter.
            builder.AddComponentParameter(121, "Items", (IEnumerable<WellnessAppointmentDto>)FilteredAppointments);
            builder.AddComponentParameter(122, "Dense", true);
            builder.AddComponentParameter(123, "Striped", true);
            builder.AddComponentParameter(124, "Hover", true);
            builder.AddComponentParameter(125, "Elevation", 2);
            builder.AddComponentParameter(126, "Style", "border-radius: 16px;");
            builder.AddAttribute(127, "Columns", (RenderFragment)(columns =>
            {
                // Shows the time in the local zone of whatever runs the component, with the month
                // name from the current culture, e.g. "Mar 5, 14:30". The column sorts by this
                // string, not by the underlying date.
                AddPropertyColumn(columns, 0, a => a.StartsAt.ToLocalTime().ToString("MMM d, HH:mm"), L["When"].Value);
                AddPropertyColumn(columns, 10, a => a.ServiceName, L["Service"].Value);
                AddPropertyColumn(columns, 20, a => a.PractitionerDisplayName, L["Practitioner"].Value);
                AddPropertyColumn(columns, 30, a => a.CustomerDisplayName, L["Customer"].Value);

                columns.OpenComponent<TemplateColumn<WellnessAppointmentDto>>(40);
                columns.AddComponentParameter(41, "Title", L["Status"].Value);
                // Sorting uses the boxed enum, so rows are ordered by the enum's numeric values,
                // not by the displayed names.
                columns.AddComponentParameter(42, "SortBy", new Func<WellnessAppointmentDto, object>(a => a.Status));
                columns.AddComponentParameter(43, "CellTemplate", (RenderFragment<CellContext<WellnessAppointmentDto>>)StatusCell);
                columns.CloseComponent();

                // Has no title; each cell holds the row's status buttons.
                columns.OpenComponent<TemplateColumn<WellnessAppointmentDto>>(50);
                columns.AddComponentParameter(51, "CellTemplate", (RenderFragment<CellContext<WellnessAppointmentDto>>)ActionsCell);
                columns.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses three consecutive sequence numbers starting at sequence. Callers step by 10 (0, 10,
        /// 20, 30), so the ranges do not reach 40 and 50, which the template columns use.
        /// </summary>
        private static void AddPropertyColumn(RenderTreeBuilder builder, int sequence,
            System.Linq.Expressions.Expression<Func<WellnessAppointmentDto, string>> property, string title)
        {
            builder.OpenComponent<PropertyColumn<WellnessAppointmentDto, string>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Property", property);
            builder.AddComponentParameter(sequence + 2, "Title", title);
            builder.CloseComponent();
        }

        private RenderFragment StatusCell(CellContext<WellnessAppointmentDto> context) => builder =>
        {
            builder.OpenComponent<MudChip<string>>(0);
            builder.AddComponentParameter(1, "Size", (Size?)Size.Small);
            builder.AddComponentParameter(2, "Color", (Color?)StatusColor(context.Item.Status));
            builder.AddComponentParameter(3, "Variant", (Variant?)Variant.Filled);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(b => b.AddContent(0, context.Item.Status.ToString())));
            builder.CloseComponent();
        };

        /// <summary>
        /// Cancelled, NoShow and Completed rows render nothing. A Booked row gets Check in,
        /// Complete and Cancel. A CheckedIn row gets only Complete and Cancel. No button moves a
        /// row to NoShow.
        /// </summary>
        private RenderFragment ActionsCell(CellContext<WellnessAppointmentDto> context) => builder =>
        {
            var item = context.Item;
            if (IsTerminal(item.Status)) return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex gap-1");

            if (item.Status == WellnessAppointmentStatus.Booked)
            {
                builder.OpenComponent<MudButton>(2);
                builder.AddComponentParameter(3, "Size", Size.Small);
                builder.AddComponentParameter(4, "Variant", Variant.Outlined);
                // The lambda captures this row's item, so the click updates the row it was
                // rendered for.
                builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MoveAsync(item, WellnessAppointmentStatus.CheckedIn)));
                builder.AddAttribute(6, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["CheckIn"].Value)));
                builder.CloseComponent();
            }

            builder.OpenComponent<MudButton>(10);
            builder.AddComponentParameter(11, "Size", Size.Small);
            builder.AddComponentParameter(12, "Variant", Variant.Outlined);
            builder.AddComponentParameter(13, "Color", Color.Success);
            builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MoveAsync(item, WellnessAppointmentStatus.Completed)));
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(b => b.AddContent(0, L["Complete"].Value)));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(20);
            builder.AddComponentParameter(21, "Size", Size.Small);
            builder.AddComponentParameter(22, "Variant", Variant.Outlined);
            builder.AddComponentParameter(23, "Color", Color.Error);
            builder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MoveAsync(item, WellnessAppointmentStatus.Cancelled)));
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(b => b.AddContent(0, CL["Cancel"].Value)));
            builder.CloseComponent();

            builder.CloseElement();
        };

        /// <summary>
        /// The four fetches run one after another. Nothing calls StateHasChanged in between, so the
        /// progress bar stays until all of them finish, even though ReloadAsync clears _loading
        /// early. If one fetch throws, the lists after it stay empty, and the create button then
        /// only shows the missing-prerequisite warning.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ReloadAsync();
            var svcs = await Api.GetWellnessOrgServicesAsync(Tier);
            _services = svcs.ToList();
            var workers = await Api.GetWellnessWorkersAsync(Tier);
            _workers = workers.ToList();
            var clients = await Api.GetWellnessClientsAsync(Tier);
            _clients = clients.ToList();
        }

        /// <summary>
        /// When called from a click handler, the render that runs at the handler's first await
        /// shows the progress bar. If the fetch throws, _loading is left true.
        /// </summary>
        private async Task ReloadAsync()
        {
            _loading = true;
            var all = await Api.GetWellnessAppointmentsAsync(Tier);
            _appointments = all.ToList();
            _loading = false;
        }

        /// <summary>
        /// Needs no StateHasChanged: the chip's EventCallback is bound to this component, which
        /// re-renders once the handler returns.
        /// </summary>
        private void SetStatusFilter(Cyvidex.Domain.Enums.WellnessAppointmentStatus? status)
        {
            _statusFilter = status;
        }

        private async Task OpenCreateAsync()
        {
            // The dialog needs at least one service, worker and client to build an appointment, so
            // a missing one stops the flow here with a warning.
            if (_services.Count == 0 || _workers.Count == 0 || _clients.Count == 0)
            {
                Snackbar.Add(L["MissingPrereq"], Severity.Warning);
                return;
            }
            var parameters = new DialogParameters<WellnessAppointmentCreateDialog>
            {
                { x => x.Tier, Tier },
                { x => x.Services, _services },
                { x => x.Workers, _workers },
                { x => x.Clients, _clients }
            };
            var dialog = await DialogService.ShowAsync<WellnessAppointmentCreateDialog>(L["NewAppointment"], parameters);
            var result = await dialog.Result;
            // A null or cancelled result leaves the list as it is; only a confirmed dialog
            // triggers a refetch.
            if (result is not null && !result.Canceled) await ReloadAsync();
        }

        private async Task MoveAsync(WellnessAppointmentDto appt, Cyvidex.Domain.Enums.WellnessAppointmentStatus to)
        {
            // Only the target status is sent; the DTO's second value is left null.
            var body = new WellnessAppointmentStatusUpdateDto(to, null);
            var updated = await Api.UpdateWellnessAppointmentStatusAsync(Tier, appt.Id, body);
            // A null reply is treated as failure. The list is not reloaded, so the row keeps its
            // old status and buttons.
            if (updated is null) Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
            else await ReloadAsync();
        }

        /// <summary>
        /// These three statuses end an appointment. ActionsCell uses this check to hide every
        /// action button on such rows.
        /// </summary>
        private static bool IsTerminal(Cyvidex.Domain.Enums.WellnessAppointmentStatus s)
            => s is Cyvidex.Domain.Enums.WellnessAppointmentStatus.Cancelled
                or Cyvidex.Domain.Enums.WellnessAppointmentStatus.NoShow
                or Cyvidex.Domain.Enums.WellnessAppointmentStatus.Completed;

        /// <summary>
        /// Gives both the selected filter chip and the grid's status chip the same color for each
        /// status. Any enum value not listed falls back to Default.
        /// </summary>
        private static MudBlazor.Color StatusColor(Cyvidex.Domain.Enums.WellnessAppointmentStatus status) => status switch
        {
            Cyvidex.Domain.Enums.WellnessAppointmentStatus.Booked => MudBlazor.Color.Info,
            Cyvidex.Domain.Enums.WellnessAppointmentStatus.CheckedIn => MudBlazor.Color.Warning,
            Cyvidex.Domain.Enums.WellnessAppointmentStatus.Completed => MudBlazor.Color.Success,
            Cyvidex.Domain.Enums.WellnessAppointmentStatus.Cancelled => MudBlazor.Color.Dark,
            Cyvidex.Domain.Enums.WellnessAppointmentStatus.NoShow => MudBlazor.Color.Error,
            _ => MudBlazor.Color.Default
        };
    }
}
