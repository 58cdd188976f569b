/*
 * Loads the training plan list from the API when the page initializes and tracks whether that load
 * is still running. If the fetch throws, the error is swallowed and the list stays empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages;

[Route("/training-plans")]
public partial class TrainingPlans
{
    [Inject]
    private NavigationManager Nav { get; set; } = default!;

    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = default!;

    [Inject]
    private IStringLocalizer<Resources.Pages.TrainingPlans> L { get; set; } = default!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = default!;

    private List<TrainingPlanDto> _plans = new();
    /// <summary>
    /// Starts true and is cleared only after the fetch attempt ends.
    /// </summary>
    private bool _loading = true;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var plans = await Api.GetTrainingPlansAsync().ConfigureAwait(false);
            _plans = plans.ToList();
        }
        catch
        {
            /* Leeg laten bij fout */
        }
        finally
        {
            // In finally, so loading ends after failures too.
            _loading = false;
        }
    }
}
