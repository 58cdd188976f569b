/*
 * Lists the patients returned by the API client as a routable Blazor page, built with hand-written
 * render-tree code instead of Razor markup. OnInitializedAsync fetches the list once into
 * _patients and clears _loading. Each render then flows from BuildRenderTree through
 * TherapistGuard and PageShell into BuildContent, which shows a progress bar, an empty state or a
 * MudDataGrid depending on those two fields. BuildColumns, PatientCell and LastSessionCell
 * describe the grid's five columns. OnRowClick leaves the page for the clicked patient's route.
 */
namespace Cyvidex.App.Shared.Pages.Therapist;

using System.Linq.Expressions;
using Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Navigation;
using Resources;
using Services;
using Cyvidex.Shared.Dtos;

[Route("/therapist/patients")]
public class Patients : ComponentBase
{
    /// <summary>
    /// SVG markup passed as the EmptyState icon when the patient list is empty.
    /// </summary>
    private const string NoPatientsIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M8.65,5.82C9.36,4.72,10.6,4,12,4c2.21,0,4,1.79,4,4c0,1.4-0.72,2.64-1.82,3.35L8.65,5.82z M20,17.17 c-0.02-1.1-0.63-2.11-1.61-2.62c-0.54-0.28-1.13-0.54-1.77-0.76L20,17.17z M21.19,21.19L2.81,2.81L1.39,4.22l8.89,8.89 c-1.81,0.23-3.39,0.79-4.67,1.45C4.61,15.07,4,16.1,4,17.22V20h13.17l2.61,2.61L21.19,21.19z\"/></g>";

    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.Therapist.Patients> L { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Starts as an empty list so BuildContent can read Count before loading finishes; it is
    /// replaced, not appended to, once the API call returns.
    /// </summary>
    private List<TherapistPatientSummaryDto> _patients = new();
    /// <summary>
    /// True from construction, so the first render (while OnInitializedAsync is still awaiting)
    /// shows the progress bar rather than the empty state.
    /// </summary>
    private bool _loading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sets the document title to the app title and the page name, joined by a dash.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, CL["Patients"].Value);
        }));
        builder.CloseComponent();

        // The page content is nested inside TherapistGuard, so PageShell and the grid sit within
        // that component's child content.
        builder.OpenComponent<TherapistGuard>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(8);
            guard.AddComponentParameter(9, "Title", CL["Patients"].Value);
            guard.AddComponentParameter(10, "Subtitle", L["PatientsSubtitle"].Value);
            // BuildContent is passed as a method group, so it runs again on every render and
            // always reads the current _loading and _patients.
            guard.AddAttribute(11, "ChildContent", (RenderFragment)BuildContent);
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        // Loading takes precedence: while the fetch is pending, nothing else is rendered, even if
        // _patients already holds items.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(12);
            builder.AddComponentParameter(13, "Indeterminate", true);
            builder.AddComponentParameter(14, "Color", Color.Primary);
            builder.AddComponentParameter(15, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        // Reached only after loading finishes; a zero count shows the localized "no patients"
        // message instead of an empty grid.
        if (_patients.Count == 0)
        {
            builder.OpenComponent<EmptyState>(16);
            builder.AddComponentParameter(17, "Icon", NoPatientsIcon);
            builder.AddComponentParameter(18, "Message", L["NoPatients"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudDataGrid<TherapistPatientSummaryDto>>(19);
        // The grid binds directly to the list instance; reassigning _patients in
        // OnInitializedAsync followed by a re-render is what refreshes the rows.
        builder.AddComponentParameter(20, "Items", (IEnumerable<TherapistPatientSummaryDto>)_patients);
        builder.AddComponentParameter(21, "Dense", true);
        builder.AddComponentParameter(22, "Hover", true);
        builder.AddComponentParameter(23, "Elevation", 2);
        builder.AddComponentParameter(24, "Style", "border-radius: 16px;");
        // Ties row clicks to OnRowClick, with this component as the callback receiver so the page
        // re-renders after handling.
        builder.AddComponentParameter(25, "RowClick",
            EventCallback.Factory.Create<DataGridRowClickEventArgs<TherapistPatientSummaryDto>>(this, OnRowClick));
        builder.AddAttribute(26, "Columns", (RenderFragment)BuildColumns);
        builder.CloseComponent();
    }

    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TemplateColumn<TherapistPatientSummaryDto>>(27);
        builder.AddComponentParameter(28, "Title", L["ColPatient"].Value);
        // Sorting uses DisplayName even though the cell shows an avatar, the name and an email.
        builder.AddComponentParameter(29, "SortBy", new Func<TherapistPatientSummaryDto, object>(p => p.DisplayName));
        builder.AddComponentParameter(30, "CellTemplate", (RenderFragment<CellContext<TherapistPatientSummaryDto>>)PatientCell);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<TherapistPatientSummaryDto, string>>(52);
        builder.AddComponentParameter(53, "Property", (Expression<Func<TherapistPatientSummaryDto, string>>)(p => p.OrganizationName));
        builder.AddComponentParameter(54, "Title", L["ColPractice"].Value);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<TherapistPatientSummaryDto, int>>(56);
        builder.AddComponentParameter(57, "Property", (Expression<Func<TherapistPatientSummaryDto, int>>)(p => p.ActiveTreatmentPlanCount));
        builder.AddComponentParameter(58, "Title", L["ColActivePlans"].Value);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<TherapistPatientSummaryDto, int>>(60);
        builder.AddComponentParameter(61, "Property", (Expression<Func<TherapistPatientSummaryDto, int>>)(p => p.OpenMedicalNoteCount));
        builder.AddComponentParameter(62, "Title", L["ColNotes"].Value);
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<TherapistPatientSummaryDto>>(64);
        builder.AddComponentParameter(65, "Title", L["ColLastSession"].Value);
        // A missing LastSessionAt sorts as DateTimeOffset.MinValue, so patients with no session
        // come first in ascending order and last in descending order.
        builder.AddComponentParameter(66, "SortBy", new Func<TherapistPatientSummaryDto, object>(p => p.LastSessionAt ?? DateTimeOffset.MinValue));
        builder.AddComponentParameter(67, "CellTemplate", (RenderFragment<CellContext<TherapistPatientSummaryDto>>)LastSessionCell);
        builder.CloseComponent();
    }

    private RenderFragment PatientCell(CellContext<TherapistPatientSummaryDto> context) => builder =>
    {
        // The name is captured once and used for both the avatar letter and the bold text line.
        var displayName = context.Item.DisplayName;

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "d-flex align-center gap-2");

        builder.OpenComponent<MudAvatar>(33);
        builder.AddComponentParameter(34, "Size", Size.Small);
        builder.AddComponentParameter(35, "Color", Color.Success);
        builder.AddAttribute(36, "ChildContent", (RenderFragment)(avatar =>
            avatar.AddContent(37, displayName.Length > 0 ? displayName[0] : '?')));
        builder.CloseComponent();

        builder.OpenElement(39, "div");

        builder.OpenComponent<MudText>(40);
        builder.AddComponentParameter(41, "Typo", Typo.body2);
        builder.AddComponentParameter(42, "Style", "font-weight:600;");
        builder.AddAttribute(43, "ChildContent", (RenderFragment)(text => text.AddContent(44, displayName)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(46);
        builder.AddComponentParameter(47, "Typo", Typo.caption);
        builder.AddComponentParameter(48, "Class", "mud-text-secondary");
        // The secondary line shows the email, or a dash when Email is null.
        builder.AddAttribute(49, "ChildContent", (RenderFragment)(text => text.AddContent(50, context.Item.Email ?? "—")));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    };

    private RenderFragment LastSessionCell(CellContext<TherapistPatientSummaryDto> context) => builder =>
    {
        builder.OpenComponent<MudText>(68);
        builder.AddComponentParameter(69, "Typo", Typo.body2);
        builder.AddAttribute(70, "ChildContent", (RenderFragment)(text =>
            text.AddContent(71, context.Item.LastSessionAt?.ToLocalTime().ToString("MMM d, yyyy") ?? "—")));
        builder.CloseComponent();
    };

    protected override async Task OnInitializedAsync()
    {
        // The finally block clears _loading even if the API call throws; the exception still
        // propagates, and _patients keeps its initial empty list.
        try
        {
            var list = await Api.GetTherapistPatientsAsync();
            // ToList materialises the returned sequence, so the grid and Count work on a fixed
            // list instead of re-enumerating the API result.
            _patients = list.ToList();
        }
        finally
        {
            _loading = false;
        }
    }

    private void OnRowClick(DataGridRowClickEventArgs<TherapistPatientSummaryDto> args)
    {
        // Builds the target route from the clicked row's UserId via AppRoutes.
        Nav.NavigateTo(AppRoutes.Therapist.Patient(args.Item.UserId));
    }
}
