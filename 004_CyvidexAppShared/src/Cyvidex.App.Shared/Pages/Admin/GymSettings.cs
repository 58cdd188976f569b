/*
 * Builds the gym settings page in code: a header, then either loading placeholders or a grid with
 * an edit form, a details card, an integrations placeholder and an invite-link card.
 * OnInitializedAsync subscribes to ActiveGym.Changed and calls LoadAsync. LoadAsync fetches the
 * gym list, keeps the entry whose Id matches ActiveGymId, and copies its name and description into
 * the edit buffers. The Save button runs SaveAsync, which sends the buffers and replaces _gym with
 * the server's result. The shared flags _loading and _saving decide which parts render, and
 * Dispose removes the event subscription.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Admin
{
    [Route("/admin/settings")]
    public class GymSettings : ComponentBase, IDisposable
    {
        /// <summary>
        /// SVG path markup strings, passed as icon content to EmptyState and to the Save button's
        /// StartIcon.
        /// </summary>
        private const string NoGymIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20.57 14.86L22 13.43 20.57 12 17 15.57 8.43 7 12 3.43 10.57 2 9.14 3.43 7.71 2 5.57 4.14 4.14 2.71 2.71 4.14l1.43 1.43L2 7.71l1.43 1.43L2 10.57 3.43 12 7 8.43 15.57 17 12 20.57 13.43 22l1.43-1.43L16.29 22l2.14-2.14 1.43 1.43 1.43-1.43-1.43-1.43L22 16.29z\"/>";
        private const string SaveIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>";
        private const string IntegrationsIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20.5 11H19V7c0-1.1-.9-2-2-2h-4V3.5C13 2.12 11.88 1 10.5 1S8 2.12 8 3.5V5H4c-1.1 0-1.99.9-1.99 2v3.8H3.5c1.49 0 2.7 1.21 2.7 2.7s-1.21 2.7-2.7 2.7H2V20c0 1.1.9 2 2 2h3.8v-1.5c0-1.49 1.21-2.7 2.7-2.7 1.49 0 2.7 1.21 2.7 2.7V22H17c1.1 0 2-.9 2-2v-4h1.5c1.38 0 2.5-1.12 2.5-2.5S21.88 11 20.5 11z\"/>";

        /// <summary>
        /// L resolves page-specific strings and CL resolves shared ones; keys are looked up again
        /// on every render.
        /// </summary>
        [Inject] private IStringLocalizer<Resources.Pages.Admin.GymSettings> L { get; set; } = default!;
        [Inject] private IStringLocalizer<Resources.Common> CL { get; set; } = default!;
        [Inject] private ISnackbar Snackbar { get; set; } = default!;
        [Inject] private Cyvidex.App.Shared.Services.IActiveGymState ActiveGym { get; set; } = default!;
        [Inject] private Cyvidex.App.Shared.Services.ICyvidexApiClient Api { get; set; } = default!;

        /// <summary>
        /// _gym stays null when the active id is missing from the fetched list, and the form area
        /// then shows EmptyState instead of the fields.
        /// </summary>
        private Cyvidex.Shared.Dtos.GymDto? _gym;
        /// <summary>
        /// _loading starts true, so any render before LoadAsync finishes shows the progress bar and
        /// skeleton. _saving disables the Save button and swaps its label while a save is in
        /// flight.
        /// </summary>
        private bool _loading = true, _saving;
        /// <summary>
        /// These edit buffers are bound to the text fields, so typing never changes _gym itself.
        /// They are overwritten only when a load finds a matching gym.
        /// </summary>
        private string _editName = string.Empty;
        private string? _editDescription;

        /// <summary>
        /// Sequence numbers are fixed literals, unique per source position, so Blazor's diff can
        /// match frames across renders even when branches such as _loading or _gym switch.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AdminGuard>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
            {
                guard.OpenElement(2, "div");
                guard.AddAttribute(3, "class", "x-hero-gradient x-elevated pa-5 mb-6");
                guard.AddAttribute(4, "style", "border-radius: 16px;");
                guard.OpenComponent<MudText>(5);
                guard.AddComponentParameter(6, "Typo", Typo.h5);
                guard.AddComponentParameter(7, "Style", "color: #fff; font-weight: 700;");
                guard.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, CL["GymSettings"].Value)));
                guard.CloseComponent();
                guard.OpenComponent<MudText>(10);
                guard.AddComponentParameter(11, "Typo", Typo.body2);
                guard.AddComponentParameter(12, "Style", "color: rgba(255,255,255,0.75);");
                guard.AddAttribute(13, "ChildContent", (RenderFragment)(text => text.AddContent(14, L["GymSettingsSubtitle"].Value)));
                guard.CloseComponent();
                guard.CloseElement();

                // While loading, only the placeholders render; the grid and everything inside it
                // are skipped.
                if (_loading)
                {
                    guard.OpenComponent<MudProgressLinear>(15);
                    guard.AddComponentParameter(16, "Indeterminate", true);
                    guard.AddComponentParameter(17, "Color", Color.Primary);
                    guard.AddComponentParameter(18, "Class", "mb-4");
                    guard.CloseComponent();
                    guard.OpenComponent<MudSkeleton>(19);
                    guard.AddComponentParameter(20, "Height", "200px");
                    guard.AddComponentParameter(21, "SkeletonType", SkeletonType.Rectangle);
                    guard.AddComponentParameter(22, "Style", "border-radius: 16px;");
                    guard.CloseComponent();
                }
                else
                {
                    guard.OpenComponent<MudGrid>(23);
                    guard.AddComponentParameter(24, "Spacing", 3);
                    guard.AddAttribute(25, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(26);
                        grid.AddComponentParameter(27, "xs", 12);
                        grid.AddComponentParameter(28, "md", 8);
                        grid.AddAttribute(29, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudPaper>(30);
                            item.AddComponentParameter(31, "Class", "pa-5");
                            item.AddComponentParameter(32, "Elevation", 2);
                            item.AddComponentParameter(33, "Style", "border-radius: 16px;");
                            item.AddAttribute(34, "ChildContent", (RenderFragment)(paper =>
                            {
                                paper.OpenComponent<MudText>(35);
                                paper.AddComponentParameter(36, "Typo", Typo.subtitle1);
                                paper.AddComponentParameter(37, "Class", "mb-4 mud-text-secondary");
                                paper.AddAttribute(38, "ChildContent", (RenderFragment)(text => text.AddContent(39, L["GymInfo"].Value)));
                                paper.CloseComponent();

                                // Even with no gym, the Info heading above still renders, and the
                                // Integrations and invite cards in the other grid items render
                                // too.
                                if (_gym is null)
                                {
                                    paper.OpenComponent<EmptyState>(40);
                                    paper.AddComponentParameter(41, "Icon", NoGymIcon);
                                    paper.AddComponentParameter(42, "Message", L["NoGymSelected"].Value);
                                    paper.CloseComponent();
                                }
                                else
                                {
                                    paper.OpenComponent<MudTextField<string>>(43);
                                    paper.AddComponentParameter(44, "Label", CL["Name"].Value);
                                    paper.AddComponentParameter(45, "Required", true);
                                    // MaxLength limits input in the field only; SaveAsync checks
                                    // just for a blank name, not for length.
                                    paper.AddComponentParameter(46, "MaxLength", 128);
                                    paper.AddComponentParameter(47, "Variant", Variant.Outlined);
                                    paper.AddComponentParameter(48, "Class", "mb-3");
                                    paper.AddComponentParameter(49, "Value", _editName);
                                    // ValueChanged only updates the buffer. Nothing is sent until
                                    // Save is clicked, and the EventCallback makes the component
                                    // re-render after each change.
                                    paper.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _editName = value));
                                    paper.CloseComponent();

                                    paper.OpenComponent<MudTextField<string>>(51);
                                    paper.AddComponentParameter(52, "Label", CL["Description"].Value);
                                    paper.AddComponentParameter(53, "Lines", 4);
                                    paper.AddComponentParameter(54, "MaxLength", 2000);
                                    paper.AddComponentParameter(55, "Variant", Variant.Outlined);
                                    paper.AddComponentParameter(56, "Class", "mb-4");
                                    paper.AddComponentParameter(57, "Value", _editDescription);
                                    paper.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _editDescription = value));
                                    paper.CloseComponent();

                                    paper.OpenComponent<MudButton>(59);
                                    paper.AddComponentParameter(60, "Color", Color.Primary);
                                    paper.AddComponentParameter(61, "Variant", Variant.Filled);
                                    // Because the EventCallback's receiver is this component,
                                    // Blazor re-renders it once SaveAsync first awaits and again
                                    // when it completes. That is how the disabled state and the
                                    // Loading label appear and then clear.
                                    paper.AddComponentParameter(62, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
                                    // Disabling during a save stops a second click from starting a
                                    // parallel UpdateGymAsync.
                                    paper.AddComponentParameter(63, "Disabled", _saving);
                                    paper.AddComponentParameter(64, "StartIcon", SaveIcon);
                                    paper.AddAttribute(65, "ChildContent", (RenderFragment)(button =>
                                        button.AddContent(66, _saving ? CL["Loading"].Value : CL["Save"].Value)));
                                    paper.CloseComponent();
                                }
                            }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();

                        grid.OpenComponent<MudItem>(67);
                        grid.AddComponentParameter(68, "xs", 12);
                        grid.AddComponentParameter(69, "md", 4);
                        grid.AddAttribute(70, "ChildContent", (RenderFragment)(item =>
                        {
                            // The details card needs a loaded gym for Slug and Id. The
                            // Integrations card below renders either way.
                            if (_gym is not null)
                            {
                                item.OpenComponent<MudPaper>(71);
                                item.AddComponentParameter(72, "Class", "pa-5 mb-3");
                                item.AddComponentParameter(73, "Elevation", 2);
                                item.AddComponentParameter(74, "Style", "border-radius: 16px;");
                                item.AddAttribute(75, "ChildContent", (RenderFragment)(paper =>
                                {
                                    paper.OpenComponent<MudText>(76);
                                    paper.AddComponentParameter(77, "Typo", Typo.subtitle2);
                                    paper.AddComponentParameter(78, "Class", "mb-3 mud-text-secondary");
                                    paper.AddAttribute(79, "ChildContent", (RenderFragment)(text => text.AddContent(80, L["GymDetails"].Value)));
                                    paper.CloseComponent();
                                    paper.OpenComponent<MudText>(81);
                                    paper.AddComponentParameter(82, "Typo", Typo.button);
                                    paper.AddComponentParameter(83, "Class", "mud-text-secondary");
                                    paper.AddAttribute(84, "ChildContent", (RenderFragment)(text => text.AddContent(85, CL["Slug"].Value)));
                                    paper.CloseComponent();
                                    paper.OpenComponent<MudText>(86);
                                    paper.AddComponentParameter(87, "Typo", Typo.body2);
                                    paper.AddComponentParameter(88, "Class", "mb-2");
                                    // The null-forgiving operator leans on the enclosing _gym
                                    // check; the fragment runs within the same render pass.
                                    paper.AddAttribute(89, "ChildContent", (RenderFragment)(text => text.AddContent(90, _gym!.Slug)));
                                    paper.CloseComponent();
                                    paper.OpenComponent<MudText>(91);
                                    paper.AddComponentParameter(92, "Typo", Typo.button);
                                    paper.AddComponentParameter(93, "Class", "mud-text-secondary");
                                    paper.AddAttribute(94, "ChildContent", (RenderFragment)(text => text.AddContent(95, "ID")));
                                    paper.CloseComponent();
                                    paper.OpenComponent<MudText>(96);
                                    paper.AddComponentParameter(97, "Typo", Typo.button);
                                    // The Guid goes through AddContent's object overload and is
                                    // shown as its string form.
                                    paper.AddAttribute(98, "ChildContent", (RenderFragment)(text => text.AddContent(99, _gym!.Id)));
                                    paper.CloseComponent();
                                }));
                                item.CloseComponent();
                            }

                            item.OpenComponent<MudPaper>(100);
                            item.AddComponentParameter(101, "Class", "pa-5");
                            item.AddComponentParameter(102, "Elevation", 2);
                            item.AddComponentParameter(103, "Style", "border-radius: 16px;");
                            item.AddAttribute(104, "ChildContent", (RenderFragment)(paper =>
                            {
                                paper.OpenComponent<MudText>(105);
                                paper.AddComponentParameter(106, "Typo", Typo.subtitle2);
                                paper.AddComponentParameter(107, "Class", "mb-3 mud-text-secondary");
                                paper.AddAttribute(108, "ChildContent", (RenderFragment)(text => text.AddContent(109, L["Integrations"].Value)));
                                paper.CloseComponent();
                                paper.OpenComponent<EmptyState>(110);
                                paper.AddComponentParameter(111, "Icon", IntegrationsIcon);
                                paper.AddComponentParameter(112, "Message", L["IntegrationsComingSoon"].Value);
                                paper.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();

                        grid.OpenComponent<MudItem>(113);
                        grid.AddComponentParameter(114, "xs", 12);
                        grid.AddAttribute(115, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<Cyvidex.App.Shared.Components.InviteLinkCard>(116);
                            // The invite card uses ActiveGymId directly, falling back to
                            // Guid.Empty, so it renders even when no matching gym was found.
                            item.AddComponentParameter(117, "OrganizationId", ActiveGym.ActiveGymId ?? Guid.Empty);
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    guard.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Subscribing before the first load means a gym switch during that load triggers another
        /// LoadAsync. Exceptions from this initial load are not caught here, unlike in the change
        /// handler.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            ActiveGym.Changed += OnActiveGymChanged;
            await LoadAsync();
        }

        /// <summary>
        /// The handler is async void to match the event's signature. InvokeAsync runs the reload on
        /// the renderer's synchronization context, because Changed may be raised outside a UI
        /// callback.
        /// </summary>
        private async void OnActiveGymChanged()
        {
            await InvokeAsync(async () =>
            {
                try
                {
                    await LoadAsync();
                }
                catch
                {
                    // LoadAsync sets _loading to true before its await, so a thrown exception
                    // would otherwise leave the placeholders showing forever.
                    _loading = false;
                    Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                }
                // An explicit re-render is required because this path is not a UI event, so Blazor
                // does not schedule one automatically.
                StateHasChanged();
            });
        }

        /// <summary>
        /// Example: if ActiveGymId is G and the list holds G, then _gym is set and both buffers
        /// take its values. If G is absent, _gym becomes null and the buffers keep their earlier
        /// contents. With no active id, no request is made.
        /// </summary>
        private async Task LoadAsync()
        {
            _loading = true;
            if (ActiveGym.ActiveGymId.HasValue)
            {
                var gyms = await Api.GetGymsAsync();
                // ActiveGymId is read again inside the predicate for each gym compared, after the
                // await has finished.
                _gym = gyms.FirstOrDefault(g => g.Id == ActiveGym.ActiveGymId.Value);
                if (_gym is not null)
                {
                    _editName = _gym.Name;
                    _editDescription = _gym.Description;
                }
            }
            _loading = false;
        }

        private async Task SaveAsync()
        {
            // A blank or whitespace-only name makes Save a silent no-op: no request, no snackbar,
            // and _saving is never set.
            if (_gym is null || string.IsNullOrWhiteSpace(_editName))
                return;

            _saving = true;
            try
            {
                var updated = await Api.UpdateGymAsync(_gym.Id,
                    new Cyvidex.Shared.Dtos.GymUpdateDto(_editName, _editDescription, null));
                // A null result leaves _gym as it was and reports a generic error; the buffers
                // still hold the user's edits.
                if (updated is not null)
                {
                    _gym = updated;
                    // On success _gym takes the server's copy. The buffers are not reloaded, since
                    // they already hold the values that were just sent.
                    Snackbar.Add(CL["Updated"], Severity.Success);
                }
                else
                {
                    Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                }
            }
            catch (InvalidOperationException)
            {
                Snackbar.Add(L["ConcurrencyConflict"], Severity.Warning);
            }
            catch
            {
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
            }
            finally
            {
                // The flag is cleared on every path, including exceptions, so the button always
                // re-enables and its label returns to Save.
                _saving = false;
            }
        }

        /// <summary>
        /// Removing the handler stops later Changed events from calling StateHasChanged on a
        /// component that has already been torn down.
        /// </summary>
        public void Dispose()
        {
            ActiveGym.Changed -= OnActiveGymChanged;
        }
    }
}
