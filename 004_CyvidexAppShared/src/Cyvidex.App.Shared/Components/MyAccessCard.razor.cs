/*
 * Shows the signed-in member's access credentials for the active gym and lets them reveal, hide or
 * report each one lost. OnInitializedAsync loads the list once through the API client. The render
 * then branches on three states: loading skeletons, an empty notice, or one block per credential.
 * Reveal and report-lost share the _busy flag, which disables their buttons and rejects a second
 * call while one is in flight. Revealed values live only in _revealed, and for each credential
 * that map decides whether the value with a Hide button or a Reveal button is shown. After a
 * successful report-lost, the whole list is fetched again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Injected services are assigned before OnInitializedAsync runs, so the initial load can use Api
/// and ActiveGym directly.
/// </summary>
public class MyAccessCard : ComponentBase
{
    /// <summary>
    /// Null before loading finishes and also after a failed load; the render treats null the same
    /// as an empty list.
    /// </summary>
    private List<MyAccessDto>? _creds;
    /// <summary>
    /// One flag covers both API actions, so a reveal and a report-lost never overlap, even when
    /// they target different credentials.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Starts true so the first render, which happens while OnInitializedAsync is still awaiting,
    /// shows skeletons instead of the empty notice.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Maps a credential id to the value returned by the reveal call. Whether a key is present is
    /// what switches that credential between its Reveal button and its shown value with Hide.
    /// Entries exist only in this instance's memory.
    /// </summary>
    private readonly Dictionary<Guid, string> _revealed = new();

    /// <inheritdoc/>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Integers on the builder calls are fixed sequence numbers that Blazor's diff uses to
        // match output positions between renders.
        __builder.OpenComponent<global::MudBlazor.MudCard>(0);
        __builder.AddComponentParameter(1, "Elevation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(0));
        __builder.AddComponentParameter(2, "Style", "border-radius:20px;");
        __builder.AddComponentParameter(3, "Class", "x-elevated");
        // The data-testid values here and on each credential give tests stable hooks; the
        // per-credential ones embed CredentialId so each row can be addressed on its own.
        __builder.AddComponentParameter(4, "data-testid", "my-access-card");
        __builder.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<global::MudBlazor.MudCardContent>(6);
            __builder2.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenElement(8, "div");
                __builder3.AddAttribute(9, "class", "d-flex align-center gap-2 mb-3");
                __builder3.OpenComponent<global::MudBlazor.MudIcon>(10);
                __builder3.AddComponentParameter(11, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M21,10h-8.35C11.83,7.67,9.61,6,7,6c-3.31,0-6,2.69-6,6s2.69,6,6,6c2.61,0,4.83-1.67,5.65-4H13l2,2l2-2l2,2l4-4.04L21,10z M7,15c-1.65,0-3-1.35-3-3c0-1.65,1.35-3,3-3s3,1.35,3,3C10,13.65,8.65,15,7,15z\"/></g>"));
                __builder3.AddComponentParameter(12, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Color>(Color.Primary));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(13, "\r\n            ");
                __builder3.OpenComponent<global::MudBlazor.MudText>(14);
                __builder3.AddComponentParameter(15, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.h6));
                __builder3.AddAttribute(16, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.AddContent(17, L["MyAccessTitle"]);
                }
                ));
                __builder3.CloseComponent();
                __builder3.CloseElement();
                // Loading is tested first, so a null or empty list only shows the empty notice
                // once loading has ended.
                if (_loading)
                {
                    __builder3.OpenComponent<global::MudBlazor.MudSkeleton>(18);
                    __builder3.AddComponentParameter(19, "Height", "40px");
                    __builder3.AddComponentParameter(20, "SkeletonType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<SkeletonType>(SkeletonType.Rectangle));
                    __builder3.AddComponentParameter(21, "Class", "mb-2");
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(22, "\r\n            ");
                    __builder3.OpenComponent<global::MudBlazor.MudSkeleton>(23);
                    __builder3.AddComponentParameter(24, "Height", "40px");
                    __builder3.AddComponentParameter(25, "SkeletonType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<SkeletonType>(SkeletonType.Rectangle));
                    __builder3.AddComponentParameter(26, "Width", "60%");
                    __builder3.CloseComponent();
                }
                else
                if (_creds is null || _creds.Count == 0)
                {
                    __builder3.OpenComponent<global::Cyvidex.App.Shared.Components.EmptyState>(27);
                    __builder3.AddComponentParameter(28, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M21,10h-8.35C11.83,7.67,9.61,6,7,6c-3.31,0-6,2.69-6,6s2.69,6,6,6c2.61,0,4.83-1.67,5.65-4H13l2,2l2-2l2,2l4-4.04L21,10z M7,15c-1.65,0-3-1.35-3-3c0-1.65,1.35-3,3-3s3,1.35,3,3C10,13.65,8.65,15,7,15z\"/></g>"));
                    __builder3.AddComponentParameter(29, "Message", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(L["AcxNoAccess"]));
                    __builder3.CloseComponent();
                }
                else
                {
                    // Each iteration gets its own cred variable, so the click lambdas below
                    // capture the right credential id.
                    foreach (var cred in _creds)
                    {
                        __builder3.OpenElement(30, "div");
                        __builder3.AddAttribute(31, "data-testid", $"cred-{cred.CredentialId}");
                        __builder3.AddAttribute(32, "class", "mb-4");
                        __builder3.OpenElement(33, "div");
                        __builder3.AddAttribute(34, "class", "d-flex align-center gap-2 flex-wrap mb-1");
                        __builder3.OpenComponent<global::MudBlazor.MudText>(35);
                        __builder3.AddComponentParameter(36, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.subtitle2));
                        __builder3.AddAttribute(37, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            // Shown as the enum member's name; this text is not localized.
                            __builder4.AddContent(38, cred.Type.ToString());
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(39, "\r\n                        ");
                        __builder3.OpenComponent<global::MudBlazor.MudChip<string>>(40);
                        __builder3.AddComponentParameter(41, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Size?>(Size.Small));
                        // Only the Active status is shown in the success colour; every other
                        // status uses the error colour.
                        __builder3.AddComponentParameter(42, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Color?>(cred.Status == AccessCredentialStatus.Active ? Color.Success : Color.Error));
                        __builder3.AddComponentParameter(43, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant?>(Variant.Filled));
                        __builder3.AddAttribute(44, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            // The resource key is built from the enum name, so a status of Active
                            // looks up AcxStatusActive. Each status member therefore needs its own
                            // key.
                            __builder4.AddContent(45, L[$"AcxStatus{cred.Status}"]);
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(46, "\r\n                        ");
                        __builder3.OpenComponent<global::MudBlazor.MudChip<string>>(47);
                        __builder3.AddComponentParameter(48, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Size?>(Size.Small));
                        __builder3.AddComponentParameter(49, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Color?>(Color.Default));
                        __builder3.AddComponentParameter(50, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant?>(Variant.Outlined));
                        __builder3.AddAttribute(51, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            // Same pattern: the provisioning state's name is appended to
                            // AcxProvisioning.
                            __builder4.AddContent(52, L[$"AcxProvisioning{cred.ProvisioningState}"]);
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                        // The expiry line is left out entirely when there is no end date.
                        if (cred.ValidTo.HasValue)
                        {
                            __builder3.OpenComponent<global::MudBlazor.MudText>(53);
                            __builder3.AddComponentParameter(54, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.caption));
                            __builder3.AddComponentParameter(55, "Class", "mud-text-secondary");
                            __builder3.AddAttribute(56, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                __builder4.AddContent(57, L["AcxValidUntil"]);
                                __builder4.AddContent(58, ": ");
                                // Converted to local time, then formatted as a two-digit day, the
                                // current culture's abbreviated month name and a four-digit year.
                                __builder4.AddContent(59, cred.ValidTo.Value.ToLocalTime().ToString("dd MMM yyyy"));
                            }
                            ));
                            __builder3.CloseComponent();
                        }
                        // TryGetValue checks for a revealed value and fetches it in one lookup.
                        if (_revealed.TryGetValue(cred.CredentialId, out var revealedValue))
                        {
                            __builder3.OpenElement(60, "div");
                            __builder3.AddAttribute(61, "class", "d-flex align-center gap-2 mt-1");
                            __builder3.OpenComponent<global::MudBlazor.MudText>(62);
                            __builder3.AddComponentParameter(63, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.body2));
                            __builder3.AddAttribute(64, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                // Added as text, so the revealed value is encoded rather than
                                // rendered as markup.
                                __builder4.AddContent(65, revealedValue);
                            }
                            ));
                            __builder3.CloseComponent();
                            __builder3.AddMarkupContent(66, "\r\n                            ");
                            // Not tied to _busy, so hiding works while another request is running;
                            // it only changes local state.
                            __builder3.OpenComponent<global::MudBlazor.MudButton>(67);
                            __builder3.AddComponentParameter(68, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Size>(Size.Small));
                            __builder3.AddComponentParameter(69, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(Variant.Text));
                            __builder3.AddComponentParameter(70, "data-testid", $"hide-{cred.CredentialId}");
                            // Event callbacks created with this as receiver make Blazor re-render
                            // the component after the handler runs. That is why changes to
                            // _revealed, _creds or _busy appear without explicit StateHasChanged
                            // calls. For async handlers Blazor also re-renders while the task is
                            // pending, which is when the disabled buttons show.
                            __builder3.AddComponentParameter(71, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => HideCredential(cred.CredentialId))));
                            __builder3.AddAttribute(72, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                __builder4.AddContent(73, L["AcxHide"]);
                            }
                            ));
                            __builder3.CloseComponent();
                            __builder3.CloseElement();
                        }
                        __builder3.OpenElement(74, "div");
                        __builder3.AddAttribute(75, "class", "d-flex gap-2 mt-2 flex-wrap");
                        // Reveal is offered only while no value is held for this credential; after
                        // Hide it appears again.
                        if (!_revealed.ContainsKey(cred.CredentialId))
                        {
                            __builder3.OpenComponent<global::MudBlazor.MudButton>(76);
                            __builder3.AddComponentParameter(77, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Size>(Size.Small));
                            __builder3.AddComponentParameter(78, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(Variant.Outlined));
                            __builder3.AddComponentParameter(79, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Color>(Color.Primary));
                            __builder3.AddComponentParameter(80, "data-testid", $"reveal-{cred.CredentialId}");
                            // Disabled while any request runs; the guard inside RevealAsync still
                            // drops any call that arrives while busy.
                            __builder3.AddComponentParameter(81, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(_busy));
                            __builder3.AddComponentParameter(82, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => RevealAsync(cred.CredentialId))));
                            __builder3.AddAttribute(83, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                __builder4.AddContent(84, L["AcxReveal"]);
                            }
                            ));
                            __builder3.CloseComponent();
                        }
                        // Report-lost is offered on every credential, whatever its status and
                        // whether or not its value is revealed.
                        __builder3.OpenComponent<global::MudBlazor.MudButton>(85);
                        __builder3.AddComponentParameter(86, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Size>(Size.Small));
                        __builder3.AddComponentParameter(87, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(Variant.Outlined));
                        __builder3.AddComponentParameter(88, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Color>(Color.Warning));
                        __builder3.AddComponentParameter(89, "data-testid", $"report-lost-{cred.CredentialId}");
                        __builder3.AddComponentParameter(90, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(_busy));
                        __builder3.AddComponentParameter(91, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ReportLostAsync(cred.CredentialId))));
                        __builder3.AddAttribute(92, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(93, L["AcxReportLost"]);
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                    }
                }
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Runs once per instance. A failed load is logged and swallowed with no snackbar, and the card
    /// then falls through to the empty notice.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Passing default means this request cannot be cancelled by the component.
            _creds = await Api.GetMyAccessAsync(ActiveGym.ActiveGymId, default);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "AccessControl.MyAccess.UI: failed to load credentials for org {OrgId}.", ActiveGym.ActiveGymId);
        }
        // Placed after the try/catch so loading ends on success and failure alike.
        _loading = false;
    }

    /// <summary>
    /// Fetches the value of one credential and stores it for display. A null result leaves nothing
    /// revealed and shows no message; an exception is logged and reported in a snackbar.
    /// </summary>
    private async Task RevealAsync(Guid credentialId)
    {
        // Returns early instead of queueing, so a second click while busy is simply dropped.
        if (_busy)
        {
            return;
        }

        _busy = true;
        try
        {
            var result = await Api.RevealMyCredentialAsync(credentialId);
            if (result is not null)
            {
                // Assigning through the indexer replaces any earlier value for the same id instead
                // of throwing.
                _revealed[credentialId] = result.Value;
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "AccessControl.MyAccess.UI: reveal failed for credential {CredentialId}.", credentialId);
            Snackbar.Add(L["AcxRevealFailed"], Severity.Error);
        }
        finally
        {
            // Placed in finally so a thrown error cannot leave the buttons disabled.
            _busy = false;
        }
    }

    /// <summary>
    /// Purely local, with no API call. Removing an id that is not present does nothing.
    /// </summary>
    private void HideCredential(Guid credentialId)
    {
        _revealed.Remove(credentialId);
    }

    /// <summary>
    /// Reports the credential lost, then reloads the list so its new status and provisioning state
    /// appear.
    /// </summary>
    private async Task ReportLostAsync(Guid credentialId)
    {
        if (_busy)
        {
            return;
        }

        _busy = true;
        try
        {
            // If this call throws, nothing after it runs: no success message is shown, any
            // revealed value stays, and the list is not reloaded.
            await Api.ReportMyCredentialLostAsync(credentialId);
            Snackbar.Add(L["AcxCredentialMarkedLost"], Severity.Success);
            // Drops any value still shown for the credential once it has been reported lost.
            _revealed.Remove(credentialId);
            // A failure here also goes to the catch, so _creds keeps its earlier contents even
            // though the report itself succeeded and its success message has already been added.
            _creds = await Api.GetMyAccessAsync(ActiveGym.ActiveGymId, default);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "AccessControl.MyAccess.UI: report-lost failed for credential {CredentialId}.", credentialId);
            Snackbar.Add(L["AcxCredentialMarkLostFailed"], Severity.Error);
        }
        finally
        {
            // Same as in RevealAsync: the flag is cleared after success or failure.
            _busy = false;
        }
    }

    /// <summary>
    /// Set by Blazor's injection; default! only suppresses the nullability warning until then.
    /// </summary>
    [Inject]
    private ILogger<MyAccessCard> Logger { get; set; } = default!;

    /// <summary>
    /// Supplies all visible text, including keys such as AcxStatus and AcxProvisioning that are
    /// composed at render time.
    /// </summary>
    [Inject]
    private IStringLocalizer<Common> L { get; set; } = default!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;

    [Inject]
    private IActiveGymState ActiveGym { get; set; } = default!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = default!;
}
