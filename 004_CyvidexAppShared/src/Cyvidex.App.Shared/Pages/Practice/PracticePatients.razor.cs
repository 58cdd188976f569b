/*
 * Lists the patients returned by the practice patients endpoint in a data grid, with the shell
 * passed inside PracticeGuard. OnInitializedAsync loads the list once into _patients and then
 * clears _loading. RenderContent checks for a progress bar first, then an empty state, then the
 * grid. A failed load is only logged, so it ends in the same empty state as a practice with no
 * patients.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Practice;

/// <summary>The practice's patients (<c>/practice/patients</c>): name, email, joined, active treatment plans, open claims.</summary>
[Route("/practice/patients")]
public class PracticePatients : ComponentBase
{
    private const string EmptyStateIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 11c1.66 0 2.99-1.34 2.99-3S17.66 5 16 5c-1.66 0-3 1.34-3 3s1.34 3 3 3zm-8 0c1.66 0 2.99-1.34 2.99-3S9.66 5 8 5C6.34 5 5 6.34 5 8s1.34 3 3 3zm0 2c-2.33 0-7 1.17-7 3.5V19h14v-2.5c0-2.33-4.67-3.5-7-3.5zm8 0c-.29 0-.62.02-.97.05 1.16.84 1.97 1.97 1.97 3.45V19h6v-2.5c0-2.33-4.67-3.5-7-3.5z\"/>";

    [Inject] ILogger<PracticePatients> Logger { get; set; } = default!;
    [Inject] IStringLocalizer<Resources.Common> CL { get; set; } = default!;
    [Inject] IStringLocalizer<Resources.Pages.Practice.PracticePatients> L { get; set; } = default!;
    [Inject] ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Starts as an empty list, never null, and a successful load replaces it entirely.
    /// </summary>
    private List<PracticePatientDto> _patients = new();
    private bool _loading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        // The browser title is the app title and the page name joined by a dash added as markup.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, (string)CL["AppTitle"]);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, (string)L["PracticePatients"]);
        }));
        builder.CloseComponent();

        // The page title is emitted before and outside PracticeGuard. Only the shell and its
        // content are passed to the guard.
        builder.OpenComponent<PracticeGuard>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(8);
            guard.AddComponentParameter(9, "Title", (string)L["PracticePatients"]);
            guard.AddComponentParameter(10, "Subtitle", (string)L["PatientsSubtitle"]);
            guard.AddAttribute(11, "ChildContent", (RenderFragment)RenderContent);
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder shell)
    {
        // Checked first so the empty state is not shown while the request is still pending.
        if (_loading)
        {
            shell.OpenComponent<MudProgressLinear>(12);
            shell.AddComponentParameter(13, "Indeterminate", true);
            shell.AddComponentParameter(14, "Color", Color.Primary);
            shell.AddComponentParameter(15, "Class", "mb-4");
            shell.CloseComponent();
            return;
        }

        if (_patients.Count == 0)
        {
            shell.OpenComponent<EmptyState>(16);
            shell.AddComponentParameter(17, "Icon", EmptyStateIcon);
            shell.AddComponentParameter(18, "Message", L["NoPatients"].Value);
            shell.CloseComponent();
            return;
        }

        shell.OpenComponent<MudDataGrid<PracticePatientDto>>(19);
        shell.AddComponentParameter(20, "Items", (IEnumerable<PracticePatientDto>)_patients);
        shell.AddComponentParameter(21, "Dense", true);
        shell.AddComponentParameter(22, "Striped", true);
        shell.AddComponentParameter(23, "Hover", true);
        shell.AddComponentParameter(24, "Elevation", 2);
        shell.AddComponentParameter(25, "Style", "border-radius: 16px;");
        shell.AddAttribute(26, "Columns", (RenderFragment)RenderColumns);
        shell.CloseComponent();
    }

    private void RenderColumns(RenderTreeBuilder columns)
    {
        columns.OpenComponent<PropertyColumn<PracticePatientDto, string>>(27);
        // The explicit Expression cast is required because AddComponentParameter takes an object,
        // which gives the lambda no target type of its own.
        columns.AddComponentParameter(28, "Property", (Expression<Func<PracticePatientDto, string>>)(p => p.DisplayName));
        columns.AddComponentParameter(29, "Title", L["PatientName"].Value);
        columns.CloseComponent();

        columns.OpenComponent<PropertyColumn<PracticePatientDto, string>>(31);
        columns.AddComponentParameter(32, "Property", (Expression<Func<PracticePatientDto, string>>)(p => p.Email));
        columns.AddComponentParameter(33, "Title", L["Email"].Value);
        columns.CloseComponent();

        columns.OpenComponent<PropertyColumn<PracticePatientDto, string>>(34);
        // The joined column is text, not a date: JoinedAt is converted to local time and formatted
        // with "MMM d, yyyy", using the current culture's abbreviated month names.
        columns.AddComponentParameter(35, "Property",
            (Expression<Func<PracticePatientDto, string>>)(p => p.JoinedAt.ToLocalTime().ToString("MMM d, yyyy")));
        columns.AddComponentParameter(36, "Title", L["JoinedDate"].Value);
        columns.CloseComponent();

        columns.OpenComponent<PropertyColumn<PracticePatientDto, int>>(37);
        columns.AddComponentParameter(38, "Property", (Expression<Func<PracticePatientDto, int>>)(p => p.ActiveTreatmentPlanCount));
        columns.AddComponentParameter(39, "Title", L["ActivePlans"].Value);
        columns.CloseComponent();

        columns.OpenComponent<PropertyColumn<PracticePatientDto, int>>(40);
        columns.AddComponentParameter(41, "Property", (Expression<Func<PracticePatientDto, int>>)(p => p.OpenClaimCount));
        columns.AddComponentParameter(42, "Title", L["OpenClaims"].Value);
        columns.CloseComponent();
    }

    /// <summary>
    /// Blazor renders while the request is awaited, and that render shows the progress bar. The
    /// finally block clears _loading for the render that follows, whether the load succeeded or
    /// failed.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        try
        {
            var list = await Api.GetPracticePatientsAsync();
            // ToList builds a new list from the returned sequence for the grid to use.
            _patients = list.ToList();
            Logger.LogInformation("Practice.Patients.Load ok count={Count}", _patients.Count);
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Practice.Patients.Load failed");
        }
        finally
        {
            _loading = false;
        }
    }
}
