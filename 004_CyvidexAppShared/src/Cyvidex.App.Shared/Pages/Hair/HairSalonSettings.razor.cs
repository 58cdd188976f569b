/*
 * Renders the salon settings route: a browser tab title built from two localizers, then
 * HairSalonAdminGuard around a PageShell. The shell holds either a progress bar or the settings
 * form and invite link card. Unlike the sibling pages, it reads the org id itself from
 * IActiveGymState in OnInitialized rather than through ActiveOrgScope, so the id may be null.
 */
namespace Cyvidex.App.Shared.Pages.Hair;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Services;

using R = Cyvidex.App.Shared.Resources.Pages.Hair.HairSalonSettings;

/// <summary>
/// Salon Settings. Whole-page admin gate. The active org comes from the
/// active gym state.
/// </summary>
[Route("/hair/settings")]
public class HairSalonSettings: ComponentBase
{
	[Inject] private ILogger<HairSalonSettings> Logger { get; set; } = default!;
	/// <summary>
	/// CL reads shared Common strings such as AppTitle, while L reads this page's own resource R.
	/// </summary>
	[Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = default!;
	[Inject] private IStringLocalizer<R> L { get; set; } = default!;
	[Inject] private IActiveGymState ActiveGym { get; set; } = default!;

	/// <summary>
	/// Picks between the progress bar and the form. It starts true and is cleared in OnInitialized
	/// after _orgId has been read.
	/// </summary>
	private bool _loading = true;

	/// <summary>
	/// Copied once from ActiveGym.ActiveGymId in OnInitialized and not reread afterwards, so it is
	/// null whenever that property was null at initialization.
	/// </summary>
	private Guid? _orgId;

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<PageTitle>(0);
		__builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
// The tab title reads as the localized app name, a dash, then the localized page name.
__builder2.AddContent(2, CL["AppTitle"].Value);
__builder2.AddMarkupContent(3, " — ");
__builder2.AddContent(4, L["HairSalonSettings"].Value);
}));
		__builder.CloseComponent();
		__builder.AddMarkupContent(5, "\r\n\r\n");
		__builder.OpenComponent<HairSalonAdminGuard>(6);
		__builder.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
__builder2.OpenComponent<PageShell>(8);
__builder2.AddComponentParameter(9, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(L["HairSalonSettings"]));
__builder2.AddComponentParameter(10, "Subtitle", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(L["SettingsSubtitle"]));
__builder2.AddAttribute(11, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
if (_loading)
{
__builder3.OpenComponent<MudProgressLinear>(12);
__builder3.AddComponentParameter(13, "Indeterminate", true);
__builder3.AddComponentParameter(14, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Color>(Color.Primary));
__builder3.AddComponentParameter(15, "Class", "mb-4");
__builder3.CloseComponent();
}
else
{
__builder3.OpenElement(16, "div");
__builder3.AddAttribute(17, "data-testid", "hair-settings-form");
__builder3.OpenComponent<OrgSettingsForm>(18);
// The form gets the nullable id as it is, so it receives null when no id was read.
__builder3.AddComponentParameter(19, "OrgId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Guid?>(_orgId));
__builder3.CloseComponent();
__builder3.CloseElement();
__builder3.AddMarkupContent(20, "\r\n                ");
__builder3.OpenElement(21, "div");
__builder3.AddAttribute(22, "class", "mt-4");
__builder3.OpenComponent<InviteLinkCard>(23);
// InviteLinkCard takes a non-null Guid, so a null _orgId becomes Guid.Empty. In that case the card
// gets Guid.Empty while the form above gets null.
__builder3.AddComponentParameter(24, "OrganizationId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Guid>(_orgId ?? Guid.Empty));
__builder3.CloseComponent();
__builder3.CloseElement();
}
}));
__builder2.CloseComponent();
}));
		__builder.CloseComponent();
	}

	protected override void OnInitialized()
	{
		_orgId = ActiveGym.ActiveGymId;
		_loading = false;
		// Logs the id alongside a hasOrg flag, so a missing id shows up as hasOrg=False.
		Logger.LogInformation(
			"Hair.Settings.Page loaded for org {OrgId}, hasOrg={HasOrg}",
			_orgId, _orgId.HasValue);
	}
}
