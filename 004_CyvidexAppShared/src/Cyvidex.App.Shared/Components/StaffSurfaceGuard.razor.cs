/*
 * Gates its child content on the signed-in user, the current route's tier and the active gym, and
 * shares the resolved staff context with descendants. On init it loads the user from the me
 * provider, maps the route tier to a nav mode, and builds the context from that mode, the user's
 * locations and the active gym id. When a step yields nothing it navigates to the root, with a
 * warning snackbar except in the no-mode case. It subscribes to the gym state's Changed event at
 * init, rebuilds the context on each change, and unsubscribes in Dispose.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using Cyvidex.Domain.Entities;
using Cyvidex.Shared.Dtos;
using Cyvidex.App.Shared;
using L = Cyvidex.App.Shared.Resources.Components.StaffSurfaceGuard;
using CL = Cyvidex.App.Shared.Resources.Common;

namespace Cyvidex.App.Shared.Components
{
    /// <summary>
    /// Gates the in-gym staff surface (front desk / therapist) to staff whose
    /// roles include the surface's roles, and resolves the <see cref="global::Cyvidex.App.Shared.Navigation.StaffContext"/>
    /// from their Me.Locations.
    ///
    /// Cascading note: this component does NOT use [CascadingParameter] for the
    /// StaffContext. It provides it via CascadingValue in its own render tree
    /// instead, and resolves it again when the active gym changes so that the
    /// change propagates to consumers.
    /// </summary>
    public partial class StaffSurfaceGuard : ComponentBase, IDisposable
    {
        [Inject] private ILogger<StaffSurfaceGuard> Logger { get; set; } = default!;
        [Inject] private IStringLocalizer<CL> CL { get; set; } = default!;
        [Inject] private IStringLocalizer<L> L { get; set; } = default!;
        [Inject] private ISnackbar Snackbar { get; set; } = default!;
        [Inject] private NavigationManager Nav { get; set; } = default!;
        [Inject] private Services.IActiveGymState GymState { get; set; } = default!;
        [Inject] private Services.IMeProvider Me { get; set; } = default!;
        [Parameter] public RenderFragment? ChildContent { get; set; }

        private bool _loading = true;
        /// <summary>
        /// Null while loading, or when no staff context fits the mode, the user's locations and the
        /// active gym; the render tree then shows nothing.
        /// </summary>
        private global::Cyvidex.App.Shared.Navigation.StaffContext? _context;
        private MeDto? _me;
        private global::Cyvidex.App.Shared.Navigation.NavMode? _mode;
        private bool _disposed;

        protected override async Task OnInitializedAsync()
        {
            // Subscribed before the first await, so a gym change during loading still reaches
            // OnActiveGymChanged, where Resolve returns early until _me and _mode are set.
            GymState.Changed += OnActiveGymChanged;
            try
            {
                var me = await Me.GetMeAsync(CancellationToken.None);
                if (me is null)
                {
                    Snackbar.Add(CL["SignInRequired"], Severity.Warning);
                    Nav.NavigateTo("/");
                    return;
                }

                // The route is read from the base-relative path. A tier that FromTier maps to no
                // nav mode redirects to the root without a snackbar.
                var route = global::Cyvidex.App.Shared.Navigation.RouteContext.Resolve(Nav.ToBaseRelativePath(Nav.Uri));
                if (global::Cyvidex.App.Shared.Navigation.NavModes.FromTier(route.Tier) is not { } mode)
                {
                    Nav.NavigateTo("/");
                    return;
                }

                // Both fields are stored only after both checks pass, so Resolve and later
                // gym-change callbacks always have the inputs they need.
                _me = me;
                _mode = mode;
                Resolve();

                // A null result means StaffContext.Resolve found no context for this mode, these
                // locations and the current active gym id.
                if (_context is null)
                {
                    Snackbar.Add(L["StaffAccessOnly"], Severity.Warning);
                    Nav.NavigateTo("/");
                }
            }
            finally
            {
                // Runs on every exit path, including the redirects and any exception, so the
                // spinner is always replaced.
                _loading = false;
            }
        }

        /// <summary>
        /// Recomputes _context from the stored user and mode and the gym id read at call time. If
        /// either input is missing, the previous _context is left unchanged.
        /// </summary>
        private void Resolve()
        {
            if (_me is null || _mode is not { } mode)
            {
                return;
            }

            _context = global::Cyvidex.App.Shared.Navigation.StaffContext.Resolve(mode, _me.Locations, GymState.ActiveGymId);
        }

        /// <summary>
        /// The event may be raised outside the renderer's context, so the work is dispatched
        /// through InvokeAsync. The disposed flag is checked again inside because disposal can
        /// happen between dispatch and execution.
        /// </summary>
        private void OnActiveGymChanged()
        {
            if (_disposed)
            {
                return;
            }

            // The handler returns void, so the task is handed to ObserveRenderTask with the logger
            // and a label instead of being awaited.
            RenderTaskObservationExtensions.ObserveRenderTask(InvokeAsync(() =>
            {
                if (_disposed)
                {
                    return;
                }

                Resolve();
                StateHasChanged();
            }), Logger, "StaffSurfaceGuard.OnActiveGymChanged");
        }

        /// <summary>
        /// The flag is set before unsubscribing, so callbacks already queued through InvokeAsync
        /// skip Resolve and StateHasChanged.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
            GymState.Changed -= OnActiveGymChanged;
        }

		protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
		{
			// Three outcomes: a spinner while loading, the cascaded children when a context
			// exists, and nothing after a failed check or redirect.
			if (_loading) {
__builder.OpenComponent<global::MudBlazor.MudProgressCircular>(0);
__builder.AddComponentParameter(1, "Indeterminate", (object)(
true));
__builder.AddComponentParameter(2, "Color", (object)(
global::MudBlazor.Color.
Primary
));
__builder.AddComponentParameter(3, "Class", (object)(
"d-block mx-auto my-8"
));
__builder.CloseComponent();
}
else if (_context is not null) {
// Each re-render after a gym change passes the new _context to the CascadingValue, which pushes it
// to descendants that consume StaffContext.
__builder.OpenComponent<global::Microsoft.AspNetCore.Components.CascadingValue<global::Cyvidex.App.Shared.Navigation.StaffContext>>(4);
__builder.AddComponentParameter(5, "Value", (object)(_context));
__builder.AddComponentParameter(6, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)(
(__builder2) => {
__builder2.AddContent(7, ChildContent);
}
));
__builder.CloseComponent();
}
		}
    }
}
