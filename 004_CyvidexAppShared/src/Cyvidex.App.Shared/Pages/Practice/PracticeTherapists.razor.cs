/*
 * Lists the practice's therapists in a MudBlazor data grid inside PracticeGuard and PageShell.
 * OnInitializedAsync fetches the list once into _therapists and then clears _loading.
 * RenderContent reads both fields to choose among three outputs: a progress bar while loading, an
 * EmptyState when the list is empty, or the grid. RenderColumns supplies four columns: a templated
 * name cell with an initial avatar, then email, join date and active patient count. A failed load
 * is only logged, so the page falls through to the empty state.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources.Pages.Practice;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Practice;

[Route("/practice/therapists")]
public class PracticeTherapists : ComponentBase
{
    /// <summary>
    /// Inner SVG markup handed to EmptyState as its Icon; it contains only drawing elements and has
    /// no outer svg tag.
    /// </summary>
    private const string EmptyStateIcon =
        "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M20,6h-4V4c0-1.1-0.9-2-2-2h-4C8.9,2,8,2.9,8,4v2H4C2.9,6,2,6.9,2,8v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V8 C22,6.9,21.1,6,20,6z M10,4h4v2h-4V4z M16,15h-3v3h-2v-3H8v-2h3v-3h2v3h3V15z\"/></g></g>";

    [Inject] ILogger<PracticeTherapists> Logger { get; set; } = default!;
    [Inject] IStringLocalizer<Resources.Common> CL { get; set; } = default!;
    [Inject] IStringLocalizer<Resources.Pages.Practice.PracticeTherapists> L { get; set; } = default!;
    [Inject] ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Starts as an empty list rather than null, so RenderContent can read Count even when the load
    /// fails before assignment.
    /// </summary>
    private List<PracticeTherapistDto> _therapists = new();
    /// <summary>
    /// True until OnInitializedAsync finishes, so the first render shows the progress bar, not the
    /// no-therapists message for a list that has not loaded yet.
    /// </summary>
    private bool _loading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, (string)CL["AppTitle"]);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, (string)L["PracticeTherapists"]);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PracticeGuard>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(8);
            guard.AddComponentParameter(9, "Title", (string)L["PracticeTherapists"]);
            guard.AddComponentParameter(10, "Subtitle", (string)L["TherapistsSubtitle"]);
            // The method group becomes the shell's child content, so RenderContent runs whenever
            // PageShell renders it and sees the current field values.
            guard.AddAttribute(11, "ChildContent", (RenderFragment)RenderContent);
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder shell)
    {
        if (_loading)
        {
            shell.OpenComponent<MudProgressLinear>(12);
            shell.AddComponentParameter(13, "Indeterminate", true);
            shell.AddComponentParameter(14, "Color", Color.Primary);
            shell.AddComponentParameter(15, "Class", "mb-4");
            shell.CloseComponent();
            return;
        }

        // Reached only after loading. An empty list, whether the API returned none or the call
        // failed and was swallowed, shows the no-therapists message instead of the grid.
        if (_therapists.Count == 0)
        {
            shell.OpenComponent<EmptyState>(16);
            shell.AddComponentParameter(17, "Icon", EmptyStateIcon);
            shell.AddComponentParameter(18, "Message", L["NoTherapists"].Value);
            shell.CloseComponent();
            return;
        }

        shell.OpenComponent<MudDataGrid<PracticeTherapistDto>>(19);
        shell.AddComponentParameter(20, "Items", (IEnumerable<PracticeTherapistDto>)_therapists);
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
        columns.OpenComponent<TemplateColumn<PracticeTherapistDto>>(27);
        columns.AddComponentParameter(28, "Title", L["TherapistName"].Value);
        // A template column has no property expression to sort on, so SortBy supplies the display
        // name as the sort key.
        columns.AddComponentParameter(29, "SortBy", new Func<PracticeTherapistDto, object>(t => t.DisplayName));
        columns.AddComponentParameter(30, "CellTemplate",
            (RenderFragment<CellContext<PracticeTherapistDto>>)(context => cell =>
            {
                cell.OpenElement(31, "div");
                cell.AddAttribute(32, "class", "d-flex align-center gap-2");
                cell.AddAttribute(33, "data-testid", "therapist-row");

                cell.OpenComponent<MudAvatar>(34);
                cell.AddComponentParameter(35, "Size", Size.Small);
                cell.AddComponentParameter(36, "Color", Color.Primary);
                // The avatar shows the first character of the display name, so a name "Ab" gives
                // 'A'; an empty name gives '?' and the avatar is never blank.
                cell.AddAttribute(37, "ChildContent", (RenderFragment)(avatar =>
                    avatar.AddContent(38, context.Item.DisplayName.Length > 0 ? context.Item.DisplayName[0] : '?')));
                cell.CloseComponent();

                cell.OpenComponent<MudText>(40);
                cell.AddComponentParameter(41, "Typo", Typo.body2);
                cell.AddAttribute(42, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(43, context.Item.DisplayName)));
                cell.CloseComponent();

                cell.CloseElement();
            }));
        columns.CloseComponent();

        columns.OpenComponent<PropertyColumn<PracticeTherapistDto, string>>(45);
        // A null email displays as a dash, not as an empty cell.
        columns.AddComponentParameter(46, "Property",
            (Expression<Func<PracticeTherapistDto, string>>)(t => t.Email ?? "—"));
        columns.AddComponentParameter(47, "Title", L["Email"].Value);
        columns.CloseComponent();

        columns.OpenComponent<PropertyColumn<PracticeTherapistDto, string>>(49);
        // Converts JoinedAt to the local time of the running process, then formats it as
        // abbreviated month, day and four-digit year.
        columns.AddComponentParameter(50, "Property",
            (Expression<Func<PracticeTherapistDto, string>>)(t => t.JoinedAt.ToLocalTime().ToString("MMM d, yyyy")));
        columns.AddComponentParameter(51, "Title", L["JoinedDate"].Value);
        columns.CloseComponent();

        columns.OpenComponent<PropertyColumn<PracticeTherapistDto, int>>(53);
        columns.AddComponentParameter(54, "Property",
            (Expression<Func<PracticeTherapistDto, int>>)(t => t.ActivePatientCount));
        columns.AddComponentParameter(55, "Title", L["ActivePatients"].Value);
        columns.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        try
        {
            var list = await Api.GetPracticeTherapistsAsync();
            // Copies the returned sequence into a List, the field's type, which the empty check
            // and the count log then read.
            _therapists = list.ToList();
            Logger.LogInformation("Practice.Therapists.Load ok count={Count}", _therapists.Count);
        }
        catch (Exception ex)
        {
            // Logged as a warning and not rethrown, so _therapists keeps its prior value (the
            // empty list on first load) and the page shows the no-therapists message.
            Logger.LogWarning(ex, "Practice.Therapists.Load failed");
        }
        finally
        {
            // Cleared on both success and failure, which moves RenderContent past the progress
            // bar.
            _loading = false;
        }
    }
}
