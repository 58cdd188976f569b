/*
 * Loads an organisation's bookable services, resources and staff once, then lets the user pick one
 * service and edit two independent things for it: a list of resource requirements and a set of
 * eligible staff. Selecting a service clears both editors and refills them from two API reads,
 * with a version counter so a late reply for an earlier pick is dropped. Each section has its own
 * save button and busy flag, and saves send the whole edited list or set for the selected service.
 * All UI is built in code through RenderTreeBuilder rather than markup, with a loading bar, an
 * empty state, or the picker plus two cards depending on state.
 */
namespace Cyvidex.App.Shared.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources.Components;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

/// Per-org service setup — one catalog selection drives BOTH requirements (what
/// it consumes) and eligibility (who may perform it).
public class ServiceSetupView : ComponentBase
{
    /// <summary>
    /// SVG path markup handed to MudBlazor components as their Icon parameter; the strings are used
    /// as-is and never parsed here.
    /// </summary>
    private const string ServicesIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 5v14H5V5h14m1.1-2H3.9c-.5 0-.9.4-.9.9v16.2c0 .4.4.9.9.9h16.2c.4 0 .9-.5.9-.9V3.9c0-.5-.5-.9-.9-.9zM11 7h6v2h-6V7zm0 4h6v2h-6v-2zm0 4h6v2h-6zM7 7h2v2H7zm0 4h2v2H7zm0 4h2v2H7z\"/>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";
    private const string CardStyle = "border-radius: 16px;";

    /// <summary>
    /// Marked EditorRequired because every API call in the component, both loads and saves, is
    /// scoped by this id.
    /// </summary>
    [Parameter, EditorRequired]
    public Guid OrgId
    {
        get;
        set;
    }

    /// <summary>
    /// Injected members are set by the framework before OnInitializedAsync runs, which is why the
    /// null-forgiving initialisers are enough.
    /// </summary>
    [Inject]
    private ILogger<ServiceSetupView> Logger
    {
        get;
        set;
    } = null!;

    [Inject]
    private IStringLocalizer<Resources.Components.ServiceSetupView> L
    {
        get;
        set;
    } = null!;

    [Inject]
    private ISnackbar Snackbar
    {
        get;
        set;
    } = null!;

    [Inject]
    private ICyvidexApiClient Api
    {
        get;
        set;
    } = null!;

    /// One authored requirement row. A boolean mode flag drives which field
    /// (resource or kind) is shown.
    private sealed class RequirementRow
    {
        /// <summary>
        /// True means the row names one resource through SpecificResourceId; false means it asks
        /// for any resource of RequiredKind. SetRowMode keeps only the field of the current mode
        /// set.
        /// </summary>
        public bool UseSpecific
        {
            get;
            set;
        }

        public Guid? SpecificResourceId
        {
            get;
            set;
        }

        public ResourceKind? RequiredKind
        {
            get;
            set;
        }

        /// <summary>
        /// Starts at 1; the numeric field has Min 1, and SaveRequirementsAsync also raises anything
        /// below 1 to 1 before sending.
        /// </summary>
        public int Quantity
        {
            get;
            set;
        } = 1;
    }

    /// <summary>
    /// Filled once by OnInitializedAsync; the three lists feed the service picker, the resource
    /// dropdown in each row and the staff multi-select.
    /// </summary>
    private List<BookableServiceDto> _services = new();
    private List<BookableResourceDto> _resources = new();
    private List<AppointmentStaffMemberDto> _staff = new();
    /// <summary>
    /// Readonly and mutated in place; row lambdas built during rendering capture individual
    /// RequirementRow objects, so edits land directly on the row objects and a delete removes by
    /// reference.
    /// </summary>
    private readonly List<RequirementRow> _requirements = new();
    /// <summary>
    /// Replaced with a new set rather than mutated, both on a service change and whenever the
    /// multi-select reports a new selection.
    /// </summary>
    private HashSet<Guid> _selectedStaff = new();
    private BookableServiceDto? _selected;
    private bool _loading = true;
    private bool _savingRequirements;
    private bool _savingEligibility;
    /// <summary>
    /// Incremented on each service pick; OnServiceChangedAsync compares its captured copy after
    /// each await to detect that a newer pick has happened.
    /// </summary>
    private int _selectionVersion;

    /// <summary>
    /// A row is valid when the field of its mode is filled. All returns true for an empty list, so
    /// saving with zero rows is allowed and sends an empty payload; a freshly added row (specific
    /// mode, no resource) makes this false until a resource is chosen.
    /// </summary>
    private bool RequirementsValid => _requirements.All(static r => (r.UseSpecific && r.SpecificResourceId != null)
        || (!r.UseSpecific && r.RequiredKind != null));

    /// <summary>
    /// Sequence numbers passed to the builder are constants per call site so Blazor's diff can
    /// match frames between renders; numbers need not be contiguous, only stable and increasing
    /// within each builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageShell>(0);
        builder.AddComponentParameter(1, "Title", L["Title"].Value);
        builder.AddComponentParameter(2, "Subtitle", L["Subtitle"].Value);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderBody);
        builder.CloseComponent();
    }

    /// <summary>
    /// Early returns give three states in order: still loading, no services at all, or the picker,
    /// followed by the two editor cards only once a service is selected.
    /// </summary>
    private void RenderBody(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(4);
            builder.AddComponentParameter(5, "Indeterminate", true);
            builder.AddComponentParameter(6, "Color", Color.Primary);
            builder.AddComponentParameter(7, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        if (_services.Count == 0)
        {
            builder.OpenComponent<EmptyState>(8);
            builder.AddComponentParameter(9, "Icon", ServicesIcon);
            builder.AddComponentParameter(10, "Message", L["NoServices"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudPaper>(11);
        builder.AddComponentParameter(12, "Class", "pa-4 mb-6");
        builder.AddComponentParameter(13, "Elevation", 2);
        builder.AddComponentParameter(14, "Style", CardStyle);
        builder.AddComponentParameter(15, "ChildContent", (RenderFragment)RenderServicePicker);
        builder.CloseComponent();

        if (_selected == null)
        {
            return;
        }

        // _selected cannot be null here because of the return above; the heading repeats the
        // chosen service's name.
        builder.OpenComponent<MudText>(29);
        builder.AddComponentParameter(30, "Typo", Typo.h6);
        builder.AddComponentParameter(31, "Class", "mb-4");
        builder.AddComponentParameter(32, "ChildContent", (RenderFragment)(content => content.AddContent(33, _selected.Name)));
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(34);
        builder.AddComponentParameter(35, "Class", "pa-4 mb-6");
        builder.AddComponentParameter(36, "Elevation", 2);
        builder.AddComponentParameter(37, "Style", CardStyle);
        builder.AddComponentParameter(38, "ChildContent", (RenderFragment)RenderRequirements);
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(124);
        builder.AddComponentParameter(125, "Class", "pa-4 mb-6");
        builder.AddComponentParameter(126, "Elevation", 2);
        builder.AddComponentParameter(127, "Style", CardStyle);
        builder.AddComponentParameter(128, "ChildContent", (RenderFragment)RenderEligibility);
        builder.CloseComponent();
    }

    /// <summary>
    /// Selecting an item raises OnServiceChangedAsync through an EventCallback bound to this
    /// component, so the component re-renders after the handler's awaits finish.
    /// </summary>
    private void RenderServicePicker(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudSelect<BookableServiceDto>>(16);
        builder.AddComponentParameter(17, "Value", _selected);
        builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<BookableServiceDto>(this, OnServiceChangedAsync));
        builder.AddComponentParameter(19, "Label", L["Service"].Value);
        // The select renders its current value through this function; with nothing selected the
        // value is null and the null-conditional yields an empty label.
        builder.AddComponentParameter(20, "ToStringFunc", new Func<BookableServiceDto, string>(static s => s?.Name ?? string.Empty));
        builder.AddComponentParameter(21, "Variant", Variant.Outlined);
        builder.AddComponentParameter(22, "Dense", true);
        builder.AddComponentParameter(23, "data-testid", "service-setup-select");
        builder.AddComponentParameter(24, "ChildContent", (RenderFragment)(items =>
        {
            // Items use the DTO instances themselves as values, so the current value matches an
            // item only when it is one of the objects in _services.
            foreach (var svc in _services)
            {
                items.OpenComponent<MudSelectItem<BookableServiceDto>>(25);
                items.AddComponentParameter(26, "Value", svc);
                items.AddComponentParameter(27, "ChildContent", (RenderFragment)(content => content.AddContent(28, svc.Name)));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void RenderRequirements(RenderTreeBuilder builder)
    {
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "d-flex align-center mb-3");

        builder.OpenComponent<MudText>(41);
        builder.AddComponentParameter(42, "Typo", Typo.h6);
        builder.AddComponentParameter(43, "Class", "flex-grow-1");
        builder.AddComponentParameter(44, "ChildContent", (RenderFragment)(content => content.AddContent(45, L["Requirements"].Value)));
        builder.CloseComponent();

        // Adding a row triggers a re-render via the EventCallback; the new row starts invalid,
        // which disables the save button below until it is filled.
        builder.OpenComponent<MudButton>(47);
        builder.AddComponentParameter(48, "Size", Size.Small);
        builder.AddComponentParameter(49, "Variant", Variant.Outlined);
        builder.AddComponentParameter(50, "StartIcon", AddIcon);
        builder.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddRequirementRow));
        builder.AddComponentParameter(52, "ChildContent", (RenderFragment)(content => content.AddContent(53, L["AddRequirement"].Value)));
        builder.CloseComponent();

        builder.CloseElement();

        if (_requirements.Count == 0)
        {
            builder.OpenComponent<MudText>(54);
            builder.AddComponentParameter(55, "Typo", Typo.body2);
            builder.AddComponentParameter(56, "Class", "mud-text-secondary");
            builder.AddComponentParameter(57, "ChildContent", (RenderFragment)(content => content.AddContent(58, L["NoRequirements"].Value)));
            builder.CloseComponent();
        }
        else
        {
            // Each row is emitted inline with the same sequence numbers; rows carry no key, so the
            // diff pairs them by position.
            foreach (var row in _requirements)
            {
                RenderRequirementRow(builder, row);
            }
        }

        builder.OpenElement(114, "div");
        builder.AddAttribute(115, "class", "d-flex justify-end mt-3");
        builder.OpenComponent<MudButton>(116);
        builder.AddComponentParameter(117, "Variant", Variant.Filled);
        builder.AddComponentParameter(118, "Color", Color.Primary);
        // Disabled while any row is incomplete or while a save is in flight, which blocks a second
        // submit during the await.
        builder.AddComponentParameter(119, "Disabled", !RequirementsValid || _savingRequirements);
        builder.AddComponentParameter(120, "data-testid", "service-requirements-save");
        builder.AddComponentParameter(121, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveRequirementsAsync));
        builder.AddComponentParameter(122, "ChildContent", (RenderFragment)(content => content.AddContent(123, L["SaveRequirements"].Value)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderRequirementRow(RenderTreeBuilder builder, RequirementRow row)
    {
        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "d-flex align-center flex-wrap gap-3 mb-3");

        builder.OpenComponent<MudRadioGroup<bool>>(61);
        builder.AddComponentParameter(62, "Value", row.UseSpecific);
        // Switching mode goes through SetRowMode so the field of the other mode is cleared at the
        // same time.
        builder.AddComponentParameter(63, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => SetRowMode(row, v)));
        builder.AddComponentParameter(64, "ChildContent", (RenderFragment)(radios =>
        {
            radios.OpenComponent<MudRadio<bool>>(65);
            radios.AddComponentParameter(66, "Value", true);
            radios.AddComponentParameter(67, "Size", Size.Small);
            radios.AddComponentParameter(68, "ChildContent", (RenderFragment)(content => content.AddContent(69, L["SpecificResource"].Value)));
            radios.CloseComponent();

            radios.OpenComponent<MudRadio<bool>>(71);
            radios.AddComponentParameter(72, "Value", false);
            radios.AddComponentParameter(73, "Size", Size.Small);
            radios.AddComponentParameter(74, "ChildContent", (RenderFragment)(content => content.AddContent(75, L["AnyOfKind"].Value)));
            radios.CloseComponent();
        }));
        builder.CloseComponent();

        if (row.UseSpecific)
        {
            builder.OpenComponent<MudSelect<Guid?>>(76);
            builder.AddComponentParameter(77, "Label", L["Resource"].Value);
            builder.AddComponentParameter(78, "Variant", Variant.Outlined);
            builder.AddComponentParameter(79, "Dense", true);
            builder.AddComponentParameter(80, "Style", "min-width: 180px;");
            builder.AddComponentParameter(81, "Value", row.SpecificResourceId);
            // Writes straight into the captured row object; the EventCallback then re-renders so
            // validity and the save button update.
            builder.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, v => row.SpecificResourceId = v));
            builder.AddComponentParameter(83, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var res in _resources)
                {
                    items.OpenComponent<MudSelectItem<Guid?>>(84);
                    items.AddComponentParameter(85, "Value", (Guid?)res.Id);
                    items.AddComponentParameter(86, "ChildContent", (RenderFragment)(content => content.AddContent(87, res.Name)));
                    items.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudSelect<ResourceKind?>>(88);
            builder.AddComponentParameter(89, "Label", L["Kind"].Value);
            builder.AddComponentParameter(90, "Variant", Variant.Outlined);
            builder.AddComponentParameter(91, "Dense", true);
            builder.AddComponentParameter(92, "Style", "min-width: 180px;");
            builder.AddComponentParameter(93, "Value", row.RequiredKind);
            builder.AddComponentParameter(94, "ValueChanged", EventCallback.Factory.Create<ResourceKind?>(this, v => row.RequiredKind = v));
            builder.AddComponentParameter(95, "ChildContent", (RenderFragment)(items =>
            {
                // Offers every ResourceKind value, labelled with its enum name via ToString rather
                // than a localized string.
                foreach (var kind in Enum.GetValues<ResourceKind>())
                {
                    items.OpenComponent<MudSelectItem<ResourceKind?>>(96);
                    items.AddComponentParameter(97, "Value", (ResourceKind?)kind);
                    items.AddComponentParameter(98, "ChildContent", (RenderFragment)(content => content.AddContent(99, kind.ToString())));
                    items.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudNumericField<int>>(100);
        builder.AddComponentParameter(101, "Label", L["Quantity"].Value);
        builder.AddComponentParameter(102, "Min", 1);
        builder.AddComponentParameter(103, "Variant", Variant.Outlined);
        builder.AddComponentParameter(104, "Margin", Margin.Dense);
        builder.AddComponentParameter(105, "Style", "max-width: 110px;");
        builder.AddComponentParameter(106, "Value", row.Quantity);
        builder.AddComponentParameter(107, "ValueChanged", EventCallback.Factory.Create<int>(this, v => row.Quantity = v));
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(109);
        builder.AddComponentParameter(110, "Icon", DeleteIcon);
        builder.AddComponentParameter(111, "Color", Color.Error);
        builder.AddComponentParameter(112, "Size", Size.Small);
        // Removes this exact row object; List.Remove uses reference equality for this class, so
        // only the clicked row goes even if another row holds identical values.
        builder.AddComponentParameter(113, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _requirements.Remove(row)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderEligibility(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(129);
        builder.AddComponentParameter(130, "Typo", Typo.h6);
        builder.AddComponentParameter(131, "Class", "mb-3");
        builder.AddComponentParameter(132, "ChildContent", (RenderFragment)(content => content.AddContent(133, L["Eligibility"].Value)));
        builder.CloseComponent();

        // With no staff the multi-select is replaced by a message, and the save button below is
        // disabled as well.
        if (_staff.Count == 0)
        {
            builder.OpenComponent<MudText>(134);
            builder.AddComponentParameter(135, "Typo", Typo.body2);
            builder.AddComponentParameter(136, "Class", "mud-text-secondary");
            builder.AddComponentParameter(137, "ChildContent", (RenderFragment)(content => content.AddContent(138, L["NoStaff"].Value)));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudSelect<Guid>>(139);
            builder.AddComponentParameter(140, "MultiSelection", true);
            // The HashSet is passed as the read-only collection; the change callback builds a
            // fresh HashSet from what the select reports instead of editing this one.
            builder.AddComponentParameter(141, "SelectedValues", (IReadOnlyCollection<Guid>)_selectedStaff);
            builder.AddComponentParameter(142, "SelectedValuesChanged", EventCallback.Factory.Create<IReadOnlyCollection<Guid>>(this, v => _selectedStaff = v.ToHashSet()));
            builder.AddComponentParameter(143, "Label", L["EligibleStaff"].Value);
            // Chips and summary text show display names; an id with no matching staff member falls
            // back to its Guid string via StaffName.
            builder.AddComponentParameter(144, "ToStringFunc", new Func<Guid, string>(StaffName));
            builder.AddComponentParameter(145, "Variant", Variant.Outlined);
            builder.AddComponentParameter(146, "Dense", true);
            builder.AddComponentParameter(147, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var member in _staff)
                {
                    items.OpenComponent<MudSelectItem<Guid>>(148);
                    items.AddComponentParameter(149, "Value", member.UserId);
                    items.AddComponentParameter(150, "ChildContent", (RenderFragment)(content => content.AddContent(151, member.DisplayName)));
                    items.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        builder.OpenElement(152, "div");
        builder.AddAttribute(153, "class", "d-flex justify-end mt-3");
        builder.OpenComponent<MudButton>(154);
        builder.AddComponentParameter(155, "Variant", Variant.Filled);
        builder.AddComponentParameter(156, "Color", Color.Primary);
        builder.AddComponentParameter(157, "Disabled", _staff.Count == 0 || _savingEligibility);
        builder.AddComponentParameter(158, "data-testid", "service-eligibility-save");
        builder.AddComponentParameter(159, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveEligibilityAsync));
        builder.AddComponentParameter(160, "ChildContent", (RenderFragment)(content => content.AddContent(161, L["SaveEligibility"].Value)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Loads run one after another in a fixed order: services, then resources, then staff. If any
    /// call throws, later lists stay empty, a warning is logged and the exception is rethrown,
    /// while finally still clears _loading so the spinner never stays up.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            var services = await Api.GetAppointmentServicesAsync(OrgId);
            _services = services.ToList();
            var resources = await Api.GetAppointmentResourcesAsync(OrgId);
            _resources = resources.ToList();
            var staff = await Api.GetAppointmentStaffAsync(OrgId);
            _staff = staff.ToList();
            Logger.LogInformation("Services.Setup.Load ok org={OrgId} services={Services} resources={Resources} staff={Staff}", OrgId, _services.Count, _resources.Count, _staff.Count);
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Services.Setup.Load failed org={OrgId}", OrgId);
            throw;
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>
    /// The selection, the cleared rows and the emptied staff set are applied before the first
    /// await, so the UI drops the previous service's data at once. Example: pick A (version 1),
    /// then B (version 2) before A's requirements arrive; A's handler then sees 1 != 2 and returns
    /// without touching the rows B is loading.
    /// </summary>
    private async Task OnServiceChangedAsync(BookableServiceDto service)
    {
        _selected = service;
        var version = ++_selectionVersion;
        _requirements.Clear();
        _selectedStaff = new HashSet<Guid>();
        var reqs = await Api.GetAppointmentRequirementsAsync(OrgId, service.Id);
        // Same check after the requirements read, so a stale reply adds no rows to the list now
        // owned by the newer selection.
        if (version != _selectionVersion)
        {
            return;
        }
        foreach (var req in reqs)
        {
            // A requirement counts as specific whenever it names a resource; its kind is then
            // discarded so the row holds only one mode's field, as SetRowMode would leave it.
            var useSpecific = req.SpecificResourceId != null;
            _requirements.Add(new RequirementRow
            {
                UseSpecific = useSpecific,
                SpecificResourceId = req.SpecificResourceId,
                RequiredKind = useSpecific ? null : req.RequiredKind,
                Quantity = req.Quantity,
            });
        }
        // Eligibility is read only after requirements are applied, so for a brief moment the rows
        // are shown with an empty staff selection.
        var eligibility = await Api.GetAppointmentEligibilityAsync(OrgId, service.Id);
        if (version != _selectionVersion)
        {
            return;
        }
        // Replaces the set built from the response; duplicate staff ids collapse into one entry.
        _selectedStaff = eligibility.Select(static e => e.StaffUserId).ToHashSet();
        Logger.LogInformation("Services.Setup.Selected org={OrgId} id={Id} requirements={Requirements} staff={Staff}", OrgId, service.Id, reqs.Count, eligibility.Count);
    }

    /// <summary>
    /// New rows start in specific-resource mode with no resource chosen, so RequirementsValid stays
    /// false until the user picks one or switches to a kind.
    /// </summary>
    private void AddRequirementRow() => _requirements.Add(new RequirementRow
    {
        UseSpecific = true,
        Quantity = 1,
    });

    /// <summary>
    /// Static because it touches only the passed row; clearing the other mode's field means a later
    /// switch back starts empty instead of reviving an old value.
    /// </summary>
    private static void SetRowMode(RequirementRow row, bool useSpecific)
    {
        row.UseSpecific = useSpecific;
        if (useSpecific)
        {
            row.RequiredKind = null;
        }
        else
        {
            row.SpecificResourceId = null;
        }
    }

    private async Task SaveRequirementsAsync()
    {
        // Repeats the guards that already disable the button, so a call without a selection or
        // with an incomplete row does nothing.
        if (_selected == null || !RequirementsValid)
        {
            return;
        }
        _savingRequirements = true;
        try
        {
            // The payload enforces one-field-per-mode again and raises quantities below 1 to 1.
            // Example: a kind row with Quantity 0 is sent as RequiredKind set, SpecificResourceId
            // null, Quantity 1; the row object itself keeps 0.
            var payload = _requirements.Select(static r => new ServiceResourceRequirementDto(
                SpecificResourceId: r.UseSpecific ? r.SpecificResourceId : null,
                RequiredKind: r.UseSpecific ? null : r.RequiredKind,
                Quantity: r.Quantity < 1 ? 1 : r.Quantity)).ToList();
            await Api.SetAppointmentRequirementsAsync(OrgId, _selected.Id, payload);
            Logger.LogInformation("Services.Setup.SaveRequirements ok org={OrgId} id={Id} rows={Rows}", OrgId, _selected.Id, payload.Count);
            // The success toast is shown only after the API call returns; on failure the error is
            // logged and rethrown with no toast.
            Snackbar.Add(L["RequirementsSaved"].Value, Severity.Success);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Services.Setup.SaveRequirements failed org={OrgId} id={Id}", OrgId, _selected.Id);
            throw;
        }
        finally
        {
            // Reset in finally so the save button comes back whether the call succeeds or throws.
            _savingRequirements = false;
        }
    }

    private async Task SaveEligibilityAsync()
    {
        // Only the selection is checked; an empty _selectedStaff is sent as an empty list.
        if (_selected == null)
        {
            return;
        }
        _savingEligibility = true;
        try
        {
            // Sends the whole current set as the full eligible list for the selected service,
            // including any ids that are not in _staff.
            await Api.SetAppointmentEligibilityAsync(OrgId, _selected.Id, _selectedStaff.ToList());
            Logger.LogInformation("Services.Setup.SaveEligibility ok org={OrgId} id={Id} staff={Staff}", OrgId, _selected.Id, _selectedStaff.Count);
            Snackbar.Add(L["EligibilitySaved"].Value, Severity.Success);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Services.Setup.SaveEligibility failed org={OrgId} id={Id}", OrgId, _selected.Id);
            throw;
        }
        finally
        {
            _savingEligibility = false;
        }
    }

    /// <summary>
    /// Linear lookup over _staff per call; an id not found there is shown as its Guid text instead
    /// of a name.
    /// </summary>
    private string StaffName(Guid userId) => _staff.FirstOrDefault(s => s.UserId == userId)?.DisplayName ?? userId.ToString();
}
