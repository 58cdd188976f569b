/*
 * Shows one client's details to staff under two route prefixes. The routed StaffClientDetail page
 * only nests StaffClientDetailBody inside StaffSurfaceGuard and passes along the ClientUserId
 * taken from the URL. The body waits for a cascaded StaffContext, then fetches the client through
 * the API client using that context's OrgId and the id. It keeps the result in _client alongside a
 * _loading flag. Rendering then picks one of three states: a spinner while loading, an empty state
 * when the fetch yields null, or a two-column grid with a summary and the visit history.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Staff;

/// <summary>
/// Both templates bind the same page. The :guid constraint means a segment that does not parse as a
/// Guid does not match this route, so ClientUserId always holds a parsed Guid here.
/// </summary>
[Route("/stylist/clients/{ClientUserId:guid}")]
[Route("/practitioner/clients/{ClientUserId:guid}")]
public class StaffClientDetail : ComponentBase
{
    [Parameter] public Guid ClientUserId { get; set; }

    /// <summary>
    /// Renders the guard with the body as its ChildContent fragment. The fragment reads
    /// ClientUserId each time it runs, so navigating to another client reaches the body as a new
    /// parameter value.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<StaffSurfaceGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<StaffClientDetailBody>(2);
            guard.AddComponentParameter(3, "ClientUserId", ClientUserId);
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}

public class StaffClientDetailBody : ComponentBase
{
    /// <summary>
    /// SVG markup handed to EmptyState's Icon parameter for the not-found state.
    /// </summary>
    private const string PersonOffIcon =
        "<rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M8.65,5.82C9.36,4.72,10.6,4,12,4c2.21,0,4,1.79,4,4c0,1.4-0.72,2.64-1.82,3.35L8.65,5.82z M20,17.17 c-0.02-1.1-0.63-2.11-1.61-2.62c-0.54-0.28-1.13-0.54-1.77-0.76L20,17.17z M21.19,21.19L2.81,2.81L1.39,4.22l8.89,8.89 c-1.81,0.23-3.39,0.79-4.67,1.45C4.61,15.07,4,16.1,4,17.22V20h13.17l2.61,2.61L21.19,21.19z\"/></g>";

    /// <summary>
    /// Supplied by an ancestor through cascading. While it is null the body never loads and
    /// _loading stays true, so only the spinner is shown.
    /// </summary>
    [CascadingParameter] public StaffContext? Staff { get; set; }

    [Parameter, EditorRequired] public Guid ClientUserId { get; set; }

    [Inject] private IStringLocalizer<Resources.Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.Staff.StaffClientDetail> L { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Null both before the first load finishes and when the API returns no client; _loading tells
    /// these two cases apart.
    /// </summary>
    private StaffClientDetailDto? _client;
    private bool _loading = true;

    /// <summary>
    /// Runs on first render and on every parameter change, such as moving from one client id to
    /// another. Setting _loading before the await lets the render Blazor performs at the first
    /// await show the spinner. The previous _client is kept until the call returns, so the title
    /// can still show the earlier name meanwhile.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (Staff is null) return;

        _loading = true;
        _client = await Api.GetStaffClientAsync(Staff.OrgId, ClientUserId);
        _loading = false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageShell>(0);
        // Falls back to the localized generic title while loading or when no client was found.
        builder.AddComponentParameter(1, "Title", _client?.DisplayName ?? L["StaffClientDetailTitle"].Value);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(shell =>
        {
            // Each branch returns early, so exactly one of spinner, empty state or grid is
            // emitted.
            if (_loading)
            {
                shell.OpenComponent<MudProgressCircular>(3);
                shell.AddComponentParameter(4, "Indeterminate", true);
                shell.AddComponentParameter(5, "Color", Color.Primary);
                shell.AddComponentParameter(6, "Class", "d-block mx-auto my-8");
                shell.CloseComponent();
                return;
            }

            if (_client is null)
            {
                shell.OpenComponent<EmptyState>(7);
                shell.AddComponentParameter(8, "Icon", PersonOffIcon);
                shell.AddComponentParameter(9, "Message", CL["ClientNotFound"].Value);
                shell.CloseComponent();
                return;
            }

            // Copied into a non-null local so that the nested fragments use the instance seen in
            // this render and pass null-state analysis. Those fragments run later, when their
            // child components render.
            var client = _client;

            shell.OpenComponent<MudGrid>(10);
            shell.AddAttribute(11, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(12);
                // Full width on extra-small screens and four of twelve columns from md up; the
                // history column takes the other eight.
                grid.AddComponentParameter(13, "xs", 12);
                grid.AddComponentParameter(14, "md", 4);
                grid.AddAttribute(15, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudPaper>(16);
                    item.AddComponentParameter(17, "Class", "pa-4");
                    item.AddComponentParameter(18, "data-testid", "staff-client-summary");
                    item.AddAttribute(19, "ChildContent", (RenderFragment)(paper =>
                    {
                        paper.OpenComponent<MudText>(20);
                        paper.AddComponentParameter(21, "Typo", Typo.body2);
                        paper.AddAttribute(22, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddContent(23, client.Email);
                        }));
                        paper.CloseComponent();

                        paper.OpenComponent<MudText>(25);
                        paper.AddComponentParameter(26, "Typo", Typo.body2);
                        paper.AddAttribute(27, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddContent(28, CL["VisitCount"].Value);
                            text.AddContent(29, ": ");
                            // The count is appended after the localized label and a colon, with no
                            // pluralisation.
                            text.AddContent(30, client.VisitCount);
                        }));
                        paper.CloseComponent();

                        // Visit dates are optional, and a null date omits its whole line. A
                        // present date is converted to local time and formatted with the current
                        // culture's short date pattern "d".
                        if (client.FirstVisitAt is { } first)
                        {
                            paper.OpenComponent<MudText>(31);
                            paper.AddComponentParameter(32, "Typo", Typo.body2);
                            paper.AddAttribute(33, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(34, CL["FirstVisit"].Value);
                                text.AddContent(35, ": ");
                                text.AddContent(36, first.ToLocalTime().ToString("d"));
                            }));
                            paper.CloseComponent();
                        }

                        if (client.LastVisitAt is { } last)
                        {
                            paper.OpenComponent<MudText>(37);
                            paper.AddComponentParameter(38, "Typo", Typo.body2);
                            paper.AddAttribute(39, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(40, CL["LastVisit"].Value);
                                text.AddContent(41, ": ");
                                text.AddContent(42, last.ToLocalTime().ToString("d"));
                            }));
                            paper.CloseComponent();
                        }
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(44);
                grid.AddComponentParameter(45, "xs", 12);
                grid.AddComponentParameter(46, "md", 8);
                grid.AddAttribute(47, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudText>(48);
                    item.AddComponentParameter(49, "Typo", Typo.h6);
                    item.AddAttribute(50, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(51, CL["VisitHistory"].Value);
                    }));
                    item.CloseComponent();

                    item.OpenComponent<MudList<AppointmentDto>>(53);
                    item.AddComponentParameter(54, "data-testid", "staff-client-visits");
                    item.AddAttribute(55, "ChildContent", (RenderFragment)(list =>
                    {
                        // An empty Appointments collection renders an empty list under the
                        // heading. Sequence numbers inside the loop repeat on each iteration,
                        // which Blazor permits for loops.
                        foreach (var visit in client.Appointments)
                        {
                            list.OpenComponent<MudListItem<AppointmentDto>>(56);
                            list.AddComponentParameter(57, "Value", visit);
                            list.AddAttribute(58, "ChildContent", (RenderFragment)(listItem =>
                            {
                                listItem.OpenComponent<MudText>(59);
                                listItem.AddComponentParameter(60, "Typo", Typo.body2);
                                listItem.AddAttribute(61, "ChildContent", (RenderFragment)(text =>
                                {
                                    // Format "g" gives the current culture's short date followed
                                    // by its short time.
                                    text.AddContent(62, visit.StartsAt.ToLocalTime().ToString("g"));
                                    // Added as markup, so the dash and its spaces are emitted as
                                    // raw HTML text rather than encoded content.
                                    text.AddMarkupContent(63, " — ");
                                    // Service names are joined in Sequence order, not stored
                                    // order. For example, items with Sequence 2 "Cut" and Sequence
                                    // 1 "Wash" display as "Wash, Cut".
                                    text.AddContent(64, string.Join(", ", visit.Items
                                        .OrderBy(i => i.Sequence)
                                        .Select(i => i.ServiceNameSnapshot)));
                                }));
                                listItem.CloseComponent();
                            }));
                            list.CloseComponent();
                        }
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            shell.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
