using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Admin gate for the "all orgs" surfaces. Denies the admin console to any
/// caller with no active Admin membership anywhere: a caller without one, or
/// an unauthenticated visitor, is redirected home, so deep links bounce
/// cleanly instead of rendering an empty page. Renders content only when
/// authorized; auth-first so no admin UI flashes.
/// </summary>
public class AllOrgsGuard : ComponentBase
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private IMeProvider Me { get; set; } = null!;

    [Parameter] public RenderFragment? ChildContent { get; set; }

    private bool _loading = true;
    private bool _authorized;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            builder.OpenComponent<MudProgressCircular>(0);
            builder.AddComponentParameter(1, nameof(MudProgressCircular.Indeterminate), true);
            builder.AddComponentParameter(2, nameof(MudProgressCircular.Color), Color.Primary);
            builder.AddComponentParameter(3, nameof(MudProgressCircular.Class), "d-block mx-auto my-8");
            builder.CloseComponent();
            return;
        }
        if (_authorized)
        {
            // Sequence 4 stays distinct from the spinner's 0–3 so the renderer tells the two
            // branches apart.
            builder.AddContent(4, ChildContent);
        }
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var me = await Me.GetMeAsync();
            // A null result is treated as not signed in.
            if (me is null)
            {
                Snackbar.Add(CL["SignInRequired"], Severity.Warning);
                Nav.NavigateTo("/", forceLoad: false, replace: false);
                return;
            }
            // Only Active memberships count, and HasFlag accepts any role value that includes
            // Administrator, so a combined role still qualifies.
            if (me.Memberships.Count(m => m.Status == MembershipStatus.Active
                && m.RoleInOrg.HasFlag(OrgRole.Administrator)) < 1)
            {
                Snackbar.Add(CL["AdminAccessOnly"], Severity.Warning);
                Nav.NavigateTo("/", forceLoad: false, replace: false);
                return;
            }
            _authorized = true;
        }
        finally
        {
            // Runs even when GetMeAsync throws, so the spinner always clears; an exception or
            // either redirect leaves _authorized false and nothing renders.
            _loading = false;
        }
    }
}
