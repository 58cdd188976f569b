/*
 * Holds the injected services and the state for a member's own PT sessions, split into upcoming
 * and past lists with a loading flag.
 */
using Cyvidex.App.Shared.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Pt;

/// <summary>
/// “My PT sessions” — upcoming vs past with cancel-your-own.
/// </summary>
public partial class PtSessionsView
{
    [Inject] ISnackbar Snackbar { get; set; } = default!;
    [Inject] IDialogService DialogService { get; set; } = default!;
    [Inject] ICyvidexApiClient Api { get; set; } = default!;
    [Inject] IStringLocalizer<Common> CL { get; set; } = default!;

    /// <summary>
    /// Readonly fixes the list references only; their contents can still change.
    /// </summary>
    readonly List<PtSessionDto> _upcoming = new();
    readonly List<PtSessionDto> _past = new();
    /// <summary>
    /// Starts true, so the view begins in its loading state.
    /// </summary>
    bool _loading = true;
}
