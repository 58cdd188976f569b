/*
 * Shows its child content only to a signed-in user whose roles include PracticeAdmin or Therapist.
 * On init it fetches the current user once and redirects to the root with a localized warning when
 * there is no session or neither role is present. Rendering switches on two flags: a spinner while
 * loading, then the children only when authorized.
 */
using System;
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
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Cyvidex.App.Shared;
using L = Cyvidex.App.Shared.Resources.Components.TherapistGuard;
using CL = Cyvidex.App.Shared.Resources.Common;

namespace Cyvidex.App.Shared.Components
{
    /// <summary>
    /// Gates a therapist subtree — unlike AuthGuard (which only requires a session),
    /// this requires the therapist capability and redirects away otherwise.
    /// </summary>
    public partial class TherapistGuard : ComponentBase
    {
        [Inject] private IStringLocalizer<CL> CL { get; set; } = default!;
        [Inject] private IStringLocalizer<L> L { get; set; } = default!;
        [Inject] private ISnackbar Snackbar { get; set; } = default!;
        [Inject] private NavigationManager Nav { get; set; } = default!;
        [Inject] private Services.IMeProvider Me { get; set; } = default!;
        [Inject] private Services.ICyvidexApiClient Api { get; set; } = default!;
        [Parameter] public RenderFragment? ChildContent { get; set; }

        private bool _loading = true;
        /// <summary>
        /// Set only after both checks pass. It stays false on a redirect or an exception, so the
        /// children never render in those cases.
        /// </summary>
        private bool _authorized;

        protected override async Task OnInitializedAsync()
        {
            try
            {
                var me = await Me.GetMeAsync(CancellationToken.None);
                if (me is null)
                {
                    Snackbar.Add(CL["SignInRequired"], Severity.Warning);
                    Nav.NavigateTo("/");
                    return;
                }

                // The role test works on bit flags: it passes when the user's roles share any bit
                // with the allowed set. A user with only Trainer gives (Trainer & (PracticeAdmin |
                // Therapist)) == 0 and is redirected, while Therapist combined with any other role
                // passes.
                var allowedRoles = UserRole.PracticeAdmin | UserRole.Therapist;
                if ((me.User.Roles & allowedRoles) == 0)
                {
                    Snackbar.Add(L["TherapistAccessOnly"], Severity.Warning);
                    Nav.NavigateTo("/");
                    return;
                }

                _authorized = true;
            }
            finally
            {
                // Clears the flag on every exit path, so the spinner always gives way to either
                // the children or an empty render.
                _loading = false;
            }
        }

		protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
		{
			// Once loading ends without authorization, nothing renders while the navigation to the
			// root takes effect.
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
else if (_authorized) {
__builder.AddContent(4, ChildContent);
}
		}
    }
}
