/*
 * Renders the settings page for the active gym: an OrgSettingsForm, a details card built from a
 * GymDto fetched through the API, an integrations placeholder and an InviteLinkCard. On
 * initialization it subscribes to IActiveGymState.Changed and then loads the gym. Each later
 * change reloads it and re-renders through the renderer's dispatcher, and Dispose removes the
 * subscription. _gym is the only loaded state. The form and invite card read ActiveGym.ActiveGymId
 * directly at render time instead of using _gym, so they can show a gym whose details have not
 * loaded.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;
using Common = Cyvidex.App.Shared.Resources.Common;

namespace Cyvidex.App.Shared.Pages.Gym;

[Route("/gym/settings")]
public class GymSettings : ComponentBase, IDisposable
{
	/// <summary>
	/// Holds the result of the last successful LoadAsync. It is null when no gym is active or when
	/// the API list has no matching Id, and null hides the details card. A reload that throws
	/// leaves the earlier value in place.
	/// </summary>
	private GymDto? _gym;

	[Inject]
	private ILogger<GymSettings> Logger { get; set; } = default!;

	[Inject]
	private IStringLocalizer<Common> CL { get; set; } = default!;

	[Inject]
	private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Gym.GymSettings> L { get; set; } = default!;

	[Inject]
	private IActiveGymState ActiveGym { get; set; } = default!;

	[Inject]
	private ICyvidexApiClient Api { get; set; } = default!;

	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
	{
		// The page title is a sibling of GymGuard, not its child, so it is emitted whatever
		// GymGuard does with its own content.
		builder.OpenComponent<PageTitle>(0);
		builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2)
		{
			__builder2.AddContent(2, (object?)CL["AppTitle"]);
			__builder2.AddMarkupContent(3, " — ");
			__builder2.AddContent(4, (object?)CL["GymSettings"]);
		});
		builder.CloseComponent();
		builder.AddMarkupContent(5, "\r\n\r\n");
		builder.OpenComponent<GymGuard>(6);
		builder.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
		{
			__builder2.OpenComponent<PageShell>(8);
			// Both parameters take .Value so PageShell receives plain strings rather than
			// LocalizedString objects.
			__builder2.AddComponentParameter(9, "Title", (object?)CL["GymSettings"].Value);
			__builder2.AddComponentParameter(10, "Subtitle", (object?)L["GymSettingsSubtitle"].Value);
			__builder2.AddAttribute(11, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) =>
			{
				__builder3.OpenComponent<MudGrid>(12);
				__builder3.AddComponentParameter(13, "Spacing", (object?)3);
				__builder3.AddAttribute(14, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder4) =>
				{
					// In MudGrid's 12-column layout, lg 8 plus the side column's lg 4 fill one row
					// on large screens. Below lg, every item has xs 12 and takes the full width.
					__builder4.OpenComponent<MudItem>(15);
					__builder4.AddComponentParameter(16, "xs", (object?)12);
					__builder4.AddComponentParameter(17, "lg", (object?)8);
					__builder4.AddAttribute(18, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder5) =>
					{
						__builder5.OpenElement(19, "div");
						__builder5.AddAttribute(20, "data-testid", "gym-settings-form");
						__builder5.OpenComponent<OrgSettingsForm>(21);
						// Passes the nullable active id as read on each render, not _gym.Id. The
						// form therefore follows the active gym even while _gym is null or still
						// loading.
						__builder5.AddComponentParameter(22, "OrgId", (object?)ActiveGym.ActiveGymId);
						__builder5.CloseComponent();
						__builder5.CloseElement();
					}));
					__builder4.CloseComponent();
					__builder4.AddMarkupContent(23, "\r\n\r\n                ");
					__builder4.OpenComponent<MudItem>(24);
					__builder4.AddComponentParameter(25, "xs", (object?)12);
					__builder4.AddComponentParameter(26, "lg", (object?)4);
					__builder4.AddAttribute(27, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder5) =>
					{
						// The details card appears only after LoadAsync has found a matching
						// GymDto. Without one, the side column shows just the integrations card.
						if (_gym != null)
						{
							__builder5.OpenElement(28, "div");
							__builder5.AddAttribute(29, "class", "x-glass pa-5 mb-3");
							__builder5.AddAttribute(30, "data-testid", "gym-details");
							__builder5.OpenComponent<MudText>(31);
							__builder5.AddComponentParameter(32, "Typo", (object?)Typo.subtitle2);
							__builder5.AddComponentParameter(33, "Class", (object?)"mb-3");
							__builder5.AddAttribute(34, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6)
							{
								__builder6.AddContent(35, (object?)L["GymDetails"]);
							});
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(36, "\r\n                            ");
							__builder5.OpenComponent<MudText>(37);
							__builder5.AddComponentParameter(38, "Typo", (object?)Typo.caption);
							__builder5.AddComponentParameter(39, "Class", (object?)"mud-text-secondary");
							__builder5.AddAttribute(40, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6)
							{
								__builder6.AddContent(41, (object?)CL["Slug"]);
							});
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(42, "\r\n                            ");
							__builder5.OpenComponent<MudText>(43);
							__builder5.AddComponentParameter(44, "Typo", (object?)Typo.body2);
							__builder5.AddComponentParameter(45, "Class", (object?)"mb-2");
							__builder5.AddAttribute(46, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6)
							{
								__builder6.AddContent(47, (object?)_gym.Slug);
							});
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(48, "\r\n                            ");
							__builder5.OpenComponent<MudText>(49);
							__builder5.AddComponentParameter(50, "Typo", (object?)Typo.caption);
							__builder5.AddComponentParameter(51, "Class", (object?)"mud-text-secondary");
							__builder5.AddAttribute(52, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6)
							{
								__builder6.AddContent(53, (object?)"ID");
							});
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(54, "\r\n                            ");
							__builder5.OpenComponent<MudText>(55);
							__builder5.AddComponentParameter(56, "Typo", (object?)Typo.caption);
							__builder5.AddComponentParameter(57, "Class", (object?)"x-num");
							__builder5.AddAttribute(58, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6)
							{
								__builder6.AddContent(59, (object?)_gym.Id);
							});
							__builder5.CloseComponent();
							__builder5.CloseElement();
						}
						__builder5.OpenElement(60, "div");
						__builder5.AddAttribute(61, "class", "x-glass pa-5");
						__builder5.AddAttribute(62, "data-testid", "gym-integrations");
						__builder5.OpenComponent<MudText>(63);
						__builder5.AddComponentParameter(64, "Typo", (object?)Typo.subtitle2);
						__builder5.AddComponentParameter(65, "Class", (object?)"mb-3");
						__builder5.AddAttribute(66, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6)
						{
							__builder6.AddContent(67, (object?)L["Integrations"]);
						});
						__builder5.CloseComponent();
						__builder5.AddMarkupContent(68, "\r\n                        ");
						__builder5.OpenComponent<EmptyState>(69);
						// Icon takes raw SVG path markup as a string, not an icon name.
						__builder5.AddComponentParameter(70, "Icon", (object?)"<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20.5 11H19V7c0-1.1-.9-2-2-2h-4V3.5C13 2.12 11.88 1 10.5 1S8 2.12 8 3.5V5H4c-1.1 0-1.99.9-1.99 2v3.8H3.5c1.49 0 2.7 1.21 2.7 2.7s-1.21 2.7-2.7 2.7H2V20c0 1.1.9 2 2 2h3.8v-1.5c0-1.49 1.21-2.7 2.7-2.7 1.49 0 2.7 1.21 2.7 2.7V22H17c1.1 0 2-.9 2-2v-4h1.5c1.38 0 2.5-1.12 2.5-2.5S21.88 11 20.5 11z\"/>");
						__builder5.AddComponentParameter(71, "Message", (object?)L["IntegrationsComingSoon"].Value);
						__builder5.CloseComponent();
						__builder5.CloseElement();
					}));
					__builder4.CloseComponent();
					__builder4.AddMarkupContent(72, "\r\n\r\n                ");
					__builder4.OpenComponent<MudItem>(73);
					__builder4.AddComponentParameter(74, "xs", (object?)12);
					__builder4.AddAttribute(75, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder5) =>
					{
						__builder5.OpenComponent<InviteLinkCard>(76);
						Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder = __builder5;
						int sequence = 77;
						string name = "OrganizationId";
						Guid? activeGymId = ActiveGym.ActiveGymId;
						// The conditional turns a missing active id into default(Guid), so
						// InviteLinkCard always gets a non-nullable Guid, while OrgSettingsForm
						// above receives the nullable value unchanged.
						builder.AddComponentParameter(sequence, name, (object?)(activeGymId.HasValue ? activeGymId.GetValueOrDefault() : default(Guid)));
						__builder5.CloseComponent();
					}));
					__builder4.CloseComponent();
				}));
				__builder3.CloseComponent();
			}));
			__builder2.CloseComponent();
		}));
		builder.CloseComponent();
	}

	protected override async Task OnInitializedAsync()
	{
		// Subscribing before the first await means a gym change that happens during the initial
		// load still triggers its own reload.
		ActiveGym.Changed += OnActiveGymChanged;
		await LoadAsync();
	}

	/// <summary>
	/// This is async void because it is an event handler, and nothing awaits it, so the catch is
	/// the only place a failed reload is seen. InvokeAsync marshals StateHasChanged onto the
	/// renderer's dispatcher, because the event may be raised outside a Blazor lifecycle or UI
	/// callback.
	/// </summary>
	private async void OnActiveGymChanged()
	{
		try
		{
			await LoadAsync();
			await InvokeAsync(StateHasChanged);
		}
		catch (Exception ex)
		{
			Logger.LogWarning(ex, "Gym.Settings: refresh-on-org-change failed; kept last-good");
		}
	}

	private async Task LoadAsync()
	{
		// With no active gym, _gym is cleared and no API call is made.
		if (!ActiveGym.ActiveGymId.HasValue)
		{
			_gym = null;
			return;
		}
		// Fetches the full gym list and filters it on the client. The default token means the
		// request is not cancelled when the page is disposed.
		IReadOnlyList<GymDto> gyms = await Api.GetGymsAsync(default(CancellationToken));
		// FirstOrDefault yields null when no Id matches. For example, if the active id is absent
		// from the returned list, _gym becomes null and the details card is hidden.
		_gym = gyms.FirstOrDefault((GymDto g) => g.Id == ActiveGym.ActiveGymId!.Value);
	}

	public void Dispose()
	{
		// Unsubscribing stops the state service from holding a reference to this page and from
		// reloading it after it has been removed.
		ActiveGym.Changed -= OnActiveGymChanged;
	}
}
