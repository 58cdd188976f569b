/*
 * Lists an organization's bookable resources in a grid and lets the user create, edit and delete
 * them. OnInitializedAsync loads the list through ReloadAsync, which sets _loading around the API
 * call. BuildRenderTree always draws the header with the create button, then a progress bar, an
 * empty state or the data grid whose columns come from BuildColumns. Create and edit open the same
 * ResourceEditDialog and reload after a result that is not cancelled. Delete calls the API
 * straight from the row button and then reloads. Load and delete failures are logged and rethrown.
 */
using System.Linq.Expressions;
using System.Net.Http.Json;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;

using MudBlazor;


using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

public class ResourcesConfigView : ComponentBase
{
    /// <summary>
    /// Replaced as a whole on each successful reload and never edited in place; the grid reads it
    /// as its Items.
    /// </summary>
    private List<BookableResourceDto> _resources = [];
    /// <summary>
    /// Starts true so the first render shows the progress bar until the initial load ends.
    /// </summary>
    private bool _loading = true;

    [Inject]
    private ILogger<ResourcesConfigView> Logger { get; set; } = default!;

    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = default!;

    [Inject]
    private IStringLocalizer<Resources.Components.ResourcesConfigView> L { get; set; } = default!;

    [Inject]
    private IDialogService DialogService { get; set; } = default!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Scopes every API call and is passed to the edit dialog; the list is fetched only at
    /// initialization and after actions, not when this value changes.
    /// </summary>
    [Parameter, EditorRequired]
    public Guid OrgId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per call site so Blazor's diff can match frames between
        // renders; keep them constant and unique when editing.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "pa-5 mb-6");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex align-center flex-wrap gap-3");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "flex-grow-1");

        builder.OpenComponent<MudText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.h5);
        builder.AddComponentParameter(8, "Style", "font-weight: 700;");
        // Child content goes in as a RenderFragment; the nested builder writes its own frames
        // inside the MudText.
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
            content.AddContent(10, L["Resources"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(12);
        builder.AddComponentParameter(13, "Typo", Typo.body2);
        builder.AddComponentParameter(14, "Class", "mud-text-secondary");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
            content.AddContent(16, L["Subtitle"].Value)));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenComponent<MudButton>(18);
        builder.AddComponentParameter(19, "Variant", Variant.Filled);
        builder.AddComponentParameter(20, "Color", Color.Secondary);
        builder.AddComponentParameter(21, "StartIcon",
            "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
        // The callback targets this component, so it re-renders after the handler, which shows the
        // reloaded list.
        builder.AddComponentParameter(22, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, OpenCreateAsync));
        builder.AddComponentParameter(23, "data-testid", "resource-new");
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(content =>
            content.AddContent(25, L["NewResource"].Value)));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        // The header above renders in every state, so the title and create button stay visible
        // while loading and when the list is empty.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(26);
            builder.AddComponentParameter(27, "Indeterminate", true);
            builder.AddComponentParameter(28, "Color", Color.Primary);
            builder.AddComponentParameter(29, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        // An empty result from a successful load shows the EmptyState message instead of an empty
        // grid.
        if (_resources.Count == 0)
        {
            builder.OpenComponent<EmptyState>(30);
            builder.AddComponentParameter(31, "Icon",
                "<path d=\"M14 6v15H3v-2h2V3h9v1h5v15h2v2h-4V6h-3zm-4 5v2h2v-2h-2z\"/>");
            builder.AddComponentParameter(32, "Message", L["NoResources"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudDataGrid<BookableResourceDto>>(33);
        // The cast only changes the static type; the grid receives this same list instance.
        builder.AddComponentParameter(34, "Items", (IEnumerable<BookableResourceDto>)_resources);
        builder.AddComponentParameter(35, "Dense", true);
        builder.AddComponentParameter(36, "Striped", true);
        builder.AddComponentParameter(37, "Hover", true);
        builder.AddComponentParameter(38, "Elevation", 2);
        builder.AddComponentParameter(39, "Style", "border-radius: 16px;");
        // The method group becomes the Columns fragment, so BuildColumns runs whenever the grid
        // renders its columns.
        builder.AddAttribute(40, "Columns", (RenderFragment)BuildColumns);
        builder.CloseComponent();
    }

    private void BuildColumns(RenderTreeBuilder columns)
    {
        // Five columns follow: name, kind, capacity, active state and row actions.
        columns.OpenComponent<PropertyColumn<BookableResourceDto, string>>(41);
        // An expression rather than a plain delegate, so the grid can read the property and sort
        // by it.
        columns.AddComponentParameter(42, "Property",
            (Expression<Func<BookableResourceDto, string>>)(r => r.Name));
        columns.AddComponentParameter(43, "Title", L["Name"].Value);
        // The custom cell wraps the name in a span carrying a test id for locating rows.
        columns.AddComponentParameter(44, "CellTemplate",
            (RenderFragment<CellContext<BookableResourceDto>>)(context => cell =>
            {
                cell.OpenElement(45, "span");
                cell.AddAttribute(46, "data-testid", "resource-row");
                cell.AddContent(47, context.Item.Name);
                cell.CloseElement();
            }));
        columns.CloseComponent();

        columns.OpenComponent<TemplateColumn<BookableResourceDto>>(49);
        columns.AddComponentParameter(50, "Title", L["Kind"].Value);
        // A template column has no bound property, so SortBy supplies the sort key, returned as
        // object.
        columns.AddComponentParameter(51, "SortBy",
            (Func<BookableResourceDto, object>)(r => r.Kind));
        columns.AddComponentParameter(52, "CellTemplate",
            (RenderFragment<CellContext<BookableResourceDto>>)(context => cell =>
            {
                cell.OpenComponent<MudChip<string>>(53);
                cell.AddComponentParameter(54, "Size", (Size?)Size.Small);
                cell.AddComponentParameter(55, "Color", (Color?)Color.Default);
                cell.AddComponentParameter(56, "Variant", (Variant?)Variant.Outlined);
                cell.AddAttribute(57, "ChildContent", (RenderFragment)(chip =>
                    chip.AddContent(58, context.Item.Kind.ToString())));
                cell.CloseComponent();
            }));
        columns.CloseComponent();

        columns.OpenComponent<PropertyColumn<BookableResourceDto, int>>(60);
        columns.AddComponentParameter(61, "Property",
            (Expression<Func<BookableResourceDto, int>>)(r => r.Capacity));
        columns.AddComponentParameter(62, "Title", L["Capacity"].Value);
        columns.CloseComponent();

        columns.OpenComponent<TemplateColumn<BookableResourceDto>>(64);
        columns.AddComponentParameter(65, "Title", L["Active"].Value);
        columns.AddComponentParameter(66, "CellTemplate",
            (RenderFragment<CellContext<BookableResourceDto>>)(context => cell =>
            {
                // Active resources get a success-coloured icon and return early; inactive ones
                // fall through to a default-coloured icon.
                if (context.Item.Active)
                {
                    cell.OpenComponent<MudIcon>(67);
                    cell.AddComponentParameter(68, "Icon",
                        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>");
                    cell.AddComponentParameter(69, "Color", Color.Success);
                    cell.AddComponentParameter(70, "Size", Size.Small);
                    cell.CloseComponent();
                    return;
                }

                cell.OpenComponent<MudIcon>(71);
                cell.AddComponentParameter(72, "Icon",
                    "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M12,2C6.48,2,2,6.48,2,12s4.48,10,10,10s10-4.48,10-10S17.52,2,12,2z M11,16H9V8h2V16z M15,16h-2V8h2V16z\"/></g></g>");
                cell.AddComponentParameter(73, "Color", Color.Default);
                cell.AddComponentParameter(74, "Size", Size.Small);
                cell.CloseComponent();
            }));
        columns.CloseComponent();

        // Action column with no title and no sort key.
        columns.OpenComponent<TemplateColumn<BookableResourceDto>>(76);
        columns.AddComponentParameter(77, "CellTemplate",
            (RenderFragment<CellContext<BookableResourceDto>>)(context => cell =>
            {
                cell.OpenElement(78, "div");
                cell.AddAttribute(79, "class", "d-flex gap-1");

                cell.OpenComponent<MudButton>(80);
                cell.AddComponentParameter(81, "Size", Size.Small);
                cell.AddComponentParameter(82, "Variant", Variant.Outlined);
                cell.AddComponentParameter(83, "StartIcon",
                    "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                cell.AddComponentParameter(84, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditAsync(context.Item)));
                cell.AddAttribute(85, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(86, CL["Edit"].Value)));
                cell.CloseComponent();

                cell.OpenComponent<MudButton>(88);
                cell.AddComponentParameter(89, "Size", Size.Small);
                cell.AddComponentParameter(90, "Variant", Variant.Outlined);
                cell.AddComponentParameter(91, "Color", Color.Error);
                cell.AddComponentParameter(92, "StartIcon",
                    "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                cell.AddComponentParameter(93, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                cell.AddComponentParameter(94, "data-testid", "resource-delete");
                cell.AddAttribute(95, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(96, CL["Delete"].Value)));
                cell.CloseComponent();

                cell.CloseElement();
            }));
        columns.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // An exception from the first load propagates out of initialization.
        await ReloadAsync();
    }

    private async Task ReloadAsync()
    {
        // During reloads started from a button, Blazor renders at the handler's first await, so
        // this makes the progress bar show during the fetch.
        _loading = true;
        try
        {
            IReadOnlyList<BookableResourceDto> items =
                await Api.GetAppointmentResourcesAsync(OrgId);
            // Copied into a list this component owns.
            _resources = items.ToList();
        }
        catch (Exception ex)
        {
            // Logged with the org id and rethrown; finally still clears _loading, and _resources
            // keeps its previous contents because it was not reassigned.
            Logger.LogWarning(ex, "Appointments.Resources.Load failed orgId={OrgId}", OrgId);
            throw;
        }
        finally
        {
            _loading = false;
        }
    }

    private async Task OpenCreateAsync()
    {
        DialogParameters<ResourceEditDialog> parameters = new()
        {
            { x => x.OrgId, OrgId },
        };
        // Awaiting Result waits until the dialog closes.
        IDialogReference dialog = await DialogService.ShowAsync<ResourceEditDialog>(L["NewResource"], parameters);
        DialogResult? result = await dialog.Result;
        // A null or cancelled result means nothing was saved, so no reload is made.
        if (result is not null && !result.Canceled)
        {
            await ReloadAsync();
        }
    }

    private async Task OpenEditAsync(BookableResourceDto resource)
    {
        // Same dialog as create, also given the existing resource to edit.
        DialogParameters<ResourceEditDialog> parameters = new()
        {
            { x => x.OrgId, OrgId },
            { x => x.Resource, resource },
        };
        IDialogReference dialog = await DialogService.ShowAsync<ResourceEditDialog>(L["EditResource"], parameters);
        DialogResult? result = await dialog.Result;
        if (result is not null && !result.Canceled)
        {
            await ReloadAsync();
        }
    }

    private async Task DeleteAsync(BookableResourceDto resource)
    {
        try
        {
            // If this throws, the catch rethrows, the reload below is skipped and the grid keeps
            // the row.
            await Api.DeleteAppointmentResourceAsync(OrgId, resource.Id);
            Logger.LogInformation("Appointments.Resources.Delete ok id={Id}", resource.Id);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Appointments.Resources.Delete failed id={Id}", resource.Id);
            throw;
        }
        // After a delete succeeds, the list is fetched again from the server rather than the row
        // being removed locally.
        await ReloadAsync();
    }
}
