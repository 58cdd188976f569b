/*
 * Enrolls an access credential for one member inside a MudBlazor dialog, by one of two routes:
 * typing a credential type and value, or picking a card recently presented at a connector device.
 * The markup is built by hand with RenderTreeBuilder, and both tabs sit inside the dialog content.
 * Both enroll paths send an EnrollCredentialRequest through EnrollAccessCredentialAsync, show a
 * snackbar, and close the dialog with Ok(true) only on success. All async handlers share the _busy
 * flag, which disables the buttons while a call is running. The swipe tab loads nothing until the
 * user asks, and its loaded, online and card-list state picks which of four views it renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.AccessControl;

public class EnrollCredentialDialog : ComponentBase
{
    [Inject] private IStringLocalizer<Common> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Cascaded from the enclosing dialog host; the enroll handlers and Cancel close the dialog
    /// through this instance.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = default!;

    [Parameter] public Guid OrgId { get; set; }
    /// <summary>
    /// When Member is null, both enroll handlers return early without calling the API, and the
    /// header text renders empty.
    /// </summary>
    [Parameter] public AccessMemberDto? Member { get; set; }
    /// <summary>
    /// The swipe route needs both ConnectorId and DeviceId; if either is missing the swipe tab is
    /// disabled and ReadRecentCardsAsync does nothing.
    /// </summary>
    [Parameter] public Guid? ConnectorId { get; set; }
    [Parameter] public string? DeviceId { get; set; }

    /// <summary>
    /// Manual-tab input state, kept in sync by the ValueChanged callbacks below; the type starts as
    /// Pin.
    /// </summary>
    private AccessCredentialType _manualType = AccessCredentialType.Pin;
    private string _manualValue = string.Empty;
    /// <summary>
    /// Set for the length of any API call so the enroll, read and refresh buttons render disabled
    /// until it finishes.
    /// </summary>
    private bool _busy;

    private List<RecentCardDto> _recentCards = new();
    /// <summary>
    /// Becomes true after the first read attempt, whether it succeeded or threw, and is never
    /// reset, so the tab never returns to its initial read-button view.
    /// </summary>
    private bool _swipeLoaded;
    private bool _swipeOnline;

    /// <summary>
    /// Uses the same test as the guard in ReadRecentCardsAsync; an empty DeviceId counts as
    /// missing.
    /// </summary>
    private bool SwipeUnavailable => ConnectorId is null || string.IsNullOrEmpty(DeviceId);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)RenderDialogContent);
        // Sequence numbers are fixed per call site so the renderer can match frames between
        // renders; the actions fragment starts at 110, after the content's range of 2 to 109.
        builder.AddAttribute(110, "DialogActions", (RenderFragment)RenderDialogActions);
        builder.CloseComponent();
    }

    private void RenderDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(2);
        builder.AddComponentParameter(3, "Typo", Typo.body2);
        builder.AddComponentParameter(4, "Class", "mb-3");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(6, Member?.DisplayName)));
        builder.CloseComponent();

        builder.OpenComponent<MudTabs>(8);
        builder.AddComponentParameter(9, "Elevation", 0);
        builder.AddComponentParameter(10, "Rounded", true);
        builder.AddComponentParameter(11, "ApplyEffectsToContainer", true);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(tabs =>
        {
            tabs.OpenComponent<MudTabPanel>(13);
            tabs.AddComponentParameter(14, "Text", L["AcxEnrollManual"].Value);
            tabs.AddAttribute(15, "ChildContent", (RenderFragment)RenderManualTab);
            tabs.CloseComponent();

            tabs.OpenComponent<MudTabPanel>(46);
            tabs.AddComponentParameter(47, "Text", L["AcxEnrollSwipe"].Value);
            // Disabling the tab panel keeps the swipe content out of reach when no connector and
            // device were given.
            tabs.AddComponentParameter(48, "Disabled", SwipeUnavailable);
            tabs.AddAttribute(49, "ChildContent", (RenderFragment)RenderSwipeTab);
            tabs.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderManualTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudSelect<AccessCredentialType>>(16);
        builder.AddComponentParameter(17, "Label", L["AcxCredentialType"].Value);
        builder.AddComponentParameter(18, "Variant", Variant.Outlined);
        builder.AddComponentParameter(19, "Dense", true);
        builder.AddComponentParameter(20, "Class", "mb-3");
        builder.AddComponentParameter(21, "Value", _manualType);
        // Value plus ValueChanged makes a two-way binding; because the callback is created with
        // this, the component re-renders after each change, which refreshes the submit button's
        // Disabled state.
        builder.AddComponentParameter(22, "ValueChanged",
            EventCallback.Factory.Create<AccessCredentialType>(this, value => _manualType = value));
        builder.AddAttribute(23, "ChildContent", (RenderFragment)(items =>
        {
            // Offers every enum value, labelled with its enum name rather than a localized string.
            foreach (var type in Enum.GetValues<AccessCredentialType>())
            {
                items.OpenComponent<MudSelectItem<AccessCredentialType>>(24);
                items.AddComponentParameter(25, "Value", type);
                items.AddAttribute(26, "ChildContent", (RenderFragment)(label => label.AddContent(27, type.ToString())));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(29);
        builder.AddComponentParameter(30, "Label", L["AcxCredentialValue"].Value);
        builder.AddComponentParameter(31, "Variant", Variant.Outlined);
        // The limit applies only to what the field accepts; EnrollManualAsync does not check
        // length itself.
        builder.AddComponentParameter(32, "MaxLength", 128);
        builder.AddComponentParameter(33, "Class", "mb-3");
        builder.AddComponentParameter(34, "Value", _manualValue);
        builder.AddComponentParameter(35, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => _manualValue = value));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(37);
        builder.AddComponentParameter(38, "Variant", Variant.Filled);
        builder.AddComponentParameter(39, "Color", Color.Primary);
        // Matches the blank-value guard in EnrollManualAsync, so a whitespace-only value such as "
        // " cannot be submitted.
        builder.AddComponentParameter(40, "Disabled", string.IsNullOrWhiteSpace(_manualValue) || _busy);
        builder.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EnrollManualAsync));
        builder.AddComponentParameter(42, "data-testid", "enroll-manual-submit");
        builder.AddAttribute(43, "ChildContent", (RenderFragment)(label => label.AddContent(44, L["AcxEnroll"].Value)));
        builder.CloseComponent();
    }

    private void RenderSwipeTab(RenderTreeBuilder builder)
    {
        // Four views follow from the state: not yet read shows a read button; read but offline
        // shows a warning with no button; online with no cards shows a dash and a retry button;
        // otherwise it shows the card list and a refresh button.
        if (!_swipeLoaded)
        {
            builder.OpenComponent<MudButton>(50);
            builder.AddComponentParameter(51, "Variant", Variant.Outlined);
            builder.AddComponentParameter(52, "StartIcon", Icons.Material.Filled.CreditCard);
            builder.AddComponentParameter(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ReadRecentCardsAsync));
            builder.AddComponentParameter(54, "Disabled", _busy);
            builder.AddComponentParameter(55, "data-testid", "enroll-swipe-read");
            builder.AddAttribute(56, "ChildContent", (RenderFragment)(label => label.AddContent(57, L["AcxReadRecentCards"].Value)));
            builder.CloseComponent();
            return;
        }

        // A failed read also lands here, because the catch in ReadRecentCardsAsync sets
        // _swipeOnline to false.
        if (!_swipeOnline)
        {
            builder.OpenComponent<MudAlert>(58);
            builder.AddComponentParameter(59, "Severity", Severity.Warning);
            builder.AddComponentParameter(60, "data-testid", "enroll-offline");
            builder.AddAttribute(61, "ChildContent", (RenderFragment)(label => label.AddContent(62, L["AcxConnectorOffline"].Value)));
            builder.CloseComponent();
            return;
        }

        if (_recentCards.Count == 0)
        {
            builder.OpenComponent<MudText>(63);
            builder.AddComponentParameter(64, "Typo", Typo.body2);
            builder.AddComponentParameter(65, "Class", "mud-text-secondary");
            // The dash is added as markup content, so it is written into the output as is and not
            // escaped.
            builder.AddAttribute(66, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(67, "—")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(69);
            builder.AddComponentParameter(70, "Variant", Variant.Outlined);
            builder.AddComponentParameter(71, "StartIcon", Icons.Material.Filled.Refresh);
            builder.AddComponentParameter(72, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ReadRecentCardsAsync));
            builder.AddComponentParameter(73, "Disabled", _busy);
            builder.AddComponentParameter(74, "Class", "mt-2");
            builder.AddComponentParameter(75, "data-testid", "enroll-swipe-read");
            builder.AddAttribute(76, "ChildContent", (RenderFragment)(label => label.AddContent(77, L["AcxReadRecentCards"].Value)));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudList<string>>(78);
        builder.AddComponentParameter(79, "Dense", true);
        builder.AddAttribute(80, "ChildContent", (RenderFragment)(list =>
        {
            // A foreach variable is a new variable on each pass, so each item's click lambda
            // captures and enrolls its own card.
            foreach (var card in _recentCards)
            {
                list.OpenComponent<MudListItem<string>>(81);
                list.AddComponentParameter(82, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => EnrollSwipeCardAsync(card)));
                list.AddAttribute(83, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenElement(84, "div");
                    item.AddAttribute(85, "class", "d-flex align-center gap-2");

                    item.OpenComponent<MudIcon>(86);
                    item.AddComponentParameter(87, "Icon", Icons.Material.Filled.CreditCard);
                    item.AddComponentParameter(88, "Size", Size.Small);
                    item.CloseComponent();

                    item.OpenComponent<MudText>(90);
                    item.AddComponentParameter(91, "Typo", Typo.body2);
                    item.AddAttribute(92, "ChildContent", (RenderFragment)(text => text.AddContent(93, card.CardId)));
                    item.CloseComponent();

                    item.OpenComponent<MudText>(95);
                    item.AddComponentParameter(96, "Typo", Typo.caption);
                    item.AddComponentParameter(97, "Class", "mud-text-secondary");
                    // "g" is the current culture's general short date and short time pattern.
                    item.AddAttribute(98, "ChildContent", (RenderFragment)(text => text.AddContent(99, card.PresentedAt.ToString("g"))));
                    item.CloseComponent();

                    item.CloseElement();
                }));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(101);
        builder.AddComponentParameter(102, "Variant", Variant.Outlined);
        builder.AddComponentParameter(103, "StartIcon", Icons.Material.Filled.Refresh);
        builder.AddComponentParameter(104, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ReadRecentCardsAsync));
        builder.AddComponentParameter(105, "Disabled", _busy);
        builder.AddComponentParameter(106, "Class", "mt-2");
        builder.AddComponentParameter(107, "data-testid", "enroll-swipe-read");
        builder.AddAttribute(108, "ChildContent", (RenderFragment)(label => label.AddContent(109, L["AcxReadRecentCards"].Value)));
        builder.CloseComponent();
    }

    private void RenderDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(111);
        // Only cancellation is offered here; a successful enrollment closes the dialog from its
        // handler instead.
        builder.AddComponentParameter(112, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(113, "ChildContent", (RenderFragment)(label => label.AddContent(114, L["Cancel"].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Blazor re-renders once the handler's synchronous part yields at the await, so _busy = true
    /// is visible and the buttons are disabled during the call; it re-renders again after the
    /// handler completes.
    /// </summary>
    private async Task EnrollManualAsync()
    {
        if (Member is null || string.IsNullOrWhiteSpace(_manualValue))
            return;
        _busy = true;
        try
        {
            var request = new EnrollCredentialRequest(Member.UserId, _manualType, _manualValue);
            await Api.EnrollAccessCredentialAsync(OrgId, request);
            Snackbar.Add(L["AcxEnrolled"], Severity.Success);
            // Ok(true) tells the caller that an enrollment happened; on failure the dialog stays
            // open with its input kept, so the user can retry.
            Dialog.Close(DialogResult.Ok(true));
        }
        catch
        {
            Snackbar.Add(L["AcxEnrollFailed"], Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }

    private async Task ReadRecentCardsAsync()
    {
        if (ConnectorId is null || string.IsNullOrEmpty(DeviceId))
            return;
        _busy = true;
        try
        {
            // Asks the API for cards recently presented at the given device on the given
            // connector.
            var result = await Api.GetRecentCardsAsync(OrgId, ConnectorId.Value, DeviceId);
            _swipeLoaded = true;
            // A null result is treated as offline with no cards, so the tab shows the offline
            // warning.
            _swipeOnline = result?.ConnectorOnline ?? false;
            _recentCards = result?.Cards?.ToList() ?? new();
        }
        catch
        {
            _swipeLoaded = true;
            _swipeOnline = false;
            _recentCards = new();
        }
        finally
        {
            _busy = false;
        }
    }

    private async Task EnrollSwipeCardAsync(RecentCardDto card)
    {
        if (Member is null)
            return;
        _busy = true;
        try
        {
            // The swipe route always enrolls the card as NfcCard and uses its CardId as the
            // credential value, whatever type is selected on the manual tab.
            var request = new EnrollCredentialRequest(Member.UserId, AccessCredentialType.NfcCard, card.CardId);
            await Api.EnrollAccessCredentialAsync(OrgId, request);
            Snackbar.Add(L["AcxEnrolled"], Severity.Success);
            Dialog.Close(DialogResult.Ok(true));
        }
        catch
        {
            Snackbar.Add(L["AcxEnrollFailed"], Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }

    /// <summary>
    /// Closes the dialog as cancelled without any API call, even while a request is still running.
    /// </summary>
    private void Cancel() => Dialog.Cancel();
}
