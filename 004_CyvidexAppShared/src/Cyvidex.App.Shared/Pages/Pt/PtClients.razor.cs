/*
 * Shows the PT's clients in a data grid inside PtAdminGuard and a PageShell, fetching the rows
 * from the API when the page initializes. LoadAsync is the only writer of _clients and _loading,
 * and RenderBody reads those two fields to choose between a progress bar, an empty-state message
 * and the grid. Each row's actions column hands LoadAsync to MemberAdminActions as OnChanged, so
 * any member action refetches the whole list. Load failures are logged and then rethrown.
 */
namespace Cyvidex.App.Shared.Pages.Pt;

using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;

using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Admin;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages.Pt;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

/// <summary>
/// List of PT clients with a per‑row member‑actions menu.
/// </summary>
[Route("/pt/clients")]
public class PtClients : ComponentBase
{
    /// <summary>
    /// SVG path markup handed to EmptyState as its icon when the list has no clients.
    /// </summary>
    const string PeopleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 11c1.66 0 2.99-1.34 2.99-3S17.66 5 16 5c-1.66 0-3 1.34-3 3s1.34 3 3 3zm-8 0c1.66 0 2.99-1.34 2.99-3S9.66 5 8 5C6.34 5 5 6.34 5 8s1.34 3 3 3zm0 2c-2.33 0-7 1.17-7 3.5V19h14v-2.5c0-2.33-4.67-3.5-7-3.5zm8 0c-.29 0-.62.02-.97.05 1.16.84 1.97 1.97 1.97 3.45V19h6v-2.5c0-2.33-4.67-3.5-7-3.5z\"/>";

    List<PtClientDto> _clients = new();
    /// <summary>
    /// Starts true so the first render, which runs before OnInitializedAsync finishes, shows the
    /// progress bar instead of the no-clients message.
    /// </summary>
    bool _loading = true;

    [Inject] ILogger<PtClients> Logger { get; set; } = default!;
    [Inject] IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Pt.PtClients> L { get; set; } = default!;
    [Inject] IActiveGymState ActiveGym { get; set; } = default!;
    [Inject] ICyvidexApiClient Api { get; set; } = default!;

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, L["PtClients"].Value);
        }));
        builder.CloseComponent();

        // Nothing below, including the client grid, is rendered except through the guard's
        // ChildContent.
        builder.OpenComponent<PtAdminGuard>(5);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(7);
            guard.AddComponentParameter(8, "Title", L["PtClients"].Value);
            guard.AddComponentParameter(9, "Subtitle", L["ClientsSubtitle"].Value);
            guard.AddAttribute(10, "ChildContent", (RenderFragment)RenderBody);
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The loading check comes before the count check, so a list that is still empty during a fetch
    /// shows the progress bar, not the no-clients message.
    /// </summary>
    void RenderBody(RenderTreeBuilder body)
    {
        if (_loading)
        {
            body.OpenComponent<MudProgressLinear>(0);
            body.AddComponentParameter(1, "Indeterminate", true);
            body.AddComponentParameter(2, "Color", Color.Primary);
            body.AddComponentParameter(3, "Class", "mb-4");
            body.CloseComponent();
            return;
        }

        if (_clients.Count == 0)
        {
            body.OpenComponent<EmptyState>(4);
            body.AddComponentParameter(5, "Icon", PeopleIcon);
            body.AddComponentParameter(6, "Message", L["NoClients"].Value);
            body.CloseComponent();
            return;
        }

        body.OpenComponent<MudDataGrid<PtClientDto>>(7);
        // LoadAsync assigns a new list instead of changing this one, so after a reload the grid
        // receives a new Items reference.
        body.AddComponentParameter(8, "Items", (IEnumerable<PtClientDto>)_clients);
        body.AddComponentParameter(9, "Dense", true);
        body.AddComponentParameter(10, "Striped", true);
        body.AddComponentParameter(11, "Hover", true);
        body.AddComponentParameter(12, "Elevation", 2);
        body.AddAttribute(13, "data-testid", "client-grid");
        body.AddAttribute(14, "Style", "border-radius: 16px;");
        body.AddAttribute(15, "Columns", (RenderFragment)RenderColumns);
        body.CloseComponent();
    }

    void RenderColumns(RenderTreeBuilder columns)
    {
        columns.OpenComponent<TemplateColumn<PtClientDto>>(0);
        columns.AddComponentParameter(1, "Title", L["ClientName"].Value);
        // Sorting compares display names, although the cell itself renders an avatar and text.
        columns.AddComponentParameter(2, "SortBy", new Func<PtClientDto, object>(c => c.DisplayName));
        columns.AddComponentParameter(3, "CellTemplate", (RenderFragment<CellContext<PtClientDto>>)(context => cell =>
        {
            var name = context.Item.DisplayName;
            cell.OpenElement(4, "div");
            cell.AddAttribute(5, "class", "d-flex align-center gap-2");
            cell.AddAttribute(6, "data-testid", "client-row");
            cell.OpenComponent<MudAvatar>(7);
            cell.AddComponentParameter(8, "Size", Size.Small);
            cell.AddComponentParameter(9, "Color", Color.Primary);
            cell.AddAttribute(10, "ChildContent", (RenderFragment)(avatar =>
                avatar.AddContent(11, name.Length > 0 ? name[0] : '?')));
            cell.CloseComponent();
            cell.OpenComponent<MudText>(12);
            cell.AddComponentParameter(13, "Typo", Typo.body2);
            cell.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, name)));
            cell.CloseComponent();
            cell.CloseElement();
        }));
        columns.CloseComponent();

        columns.OpenComponent<PropertyColumn<PtClientDto, string>>(16);
        // A client with no email shows a dash in this column.
        columns.AddComponentParameter(17, "Property", (Expression<Func<PtClientDto, string>>)(c => c.Email ?? "—"));
        columns.AddComponentParameter(18, "Title", L["Email"].Value);
        columns.CloseComponent();

        columns.OpenComponent<PropertyColumn<PtClientDto, string>>(19);
        // JoinedAt is converted to the local time zone and shown as abbreviated month, day and
        // year.
        columns.AddComponentParameter(20, "Property", (Expression<Func<PtClientDto, string>>)(c => c.JoinedAt.ToLocalTime().ToString("MMM d, yyyy")));
        columns.AddComponentParameter(21, "Title", L["JoinedDate"].Value);
        columns.CloseComponent();

        columns.OpenComponent<TemplateColumn<PtClientDto>>(22);
        columns.AddComponentParameter(23, "CellTemplate", (RenderFragment<CellContext<PtClientDto>>)(context => cell =>
        {
            cell.OpenComponent<MemberAdminActions>(24);
            // When no gym is active, Guid.Empty is passed as the org ID.
            cell.AddComponentParameter(25, "OrgId", ActiveGym.ActiveGymId ?? Guid.Empty);
            cell.AddComponentParameter(26, "UserId", context.Item.UserId);
            cell.AddComponentParameter(27, "Kind", OrganizationKind.PersonalTrainer);
            cell.AddComponentParameter(28, "Dense", true);
            // Binding the callback to this component makes Blazor re-render the page once the
            // reload finishes.
            cell.AddComponentParameter(29, "OnChanged", EventCallback.Factory.Create(this, LoadAsync));
            cell.CloseComponent();
        }));
        columns.CloseComponent();
    }

    /// <inheritdoc />
    protected override async Task OnInitializedAsync() => await LoadAsync();

    /// <summary>
    /// Also called through OnChanged after a row action, so it must be safe to run again on a list
    /// that is already loaded.
    /// </summary>
    async Task LoadAsync()
    {
        // Set again on a reload, so the grid is swapped for the progress bar while the new rows
        // are fetched.
        _loading = true;
        try
        {
            var rows = await Api.GetPtClientsAsync();
            _clients = rows.ToList();
            Logger.LogInformation("Pt.Clients.Load succeeded, count={Count}", _clients.Count);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Pt.Clients.Load failed");
            // The exception still reaches the caller, either initialization or the row action's
            // callback, after it has been logged.
            throw;
        }
        finally
        {
            // Runs on both success and failure, so a failed fetch does not leave the progress bar
            // showing forever.
            _loading = false;
        }
    }
}
