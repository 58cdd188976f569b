/*
 * Code-behind for a page where a handler views one support ticket, edits its status, priority and
 * assignee, posts replies and escalates it. LoadAsync fetches the ticket and copies its status,
 * priority and assignee into editable fields; when the ticket is found it also looks up the
 * current user's id. Each action sets its own busy flag, calls the API client, shows the outcome
 * in a snackbar and, on success, calls LoadAsync again so the fields match the server.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.App.Shared.Resources;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Gym;

public partial class SupportTicketDetail
{
    [Parameter]
    public Guid TicketId { get; set; }

    [Inject]
    private IStringLocalizer<Resources.Pages.Gym.SupportTicketDetail> L { get; set; } = default!;
    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;
    [Inject]
    private IDialogService Dialogs { get; set; } = default!;
    [Inject]
    private Services.IMeProvider Me { get; set; } = default!;
    [Inject]
    private Services.ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Starts true so the page counts as loading until the first LoadAsync finishes.
    /// </summary>
    private bool _loading = true;
    private bool _saving;
    private bool _sending;
    private bool _escalating;
    private SupportTicketDetailDto? _detail;
    /// <summary>
    /// These three hold unsaved edits; every LoadAsync overwrites them, so a successful reply or
    /// escalation also discards pending edits.
    /// </summary>
    private SupportTicketStatus _newStatus;
    private SupportTicketPriority _newPriority;
    private Guid? _assignee;
    private string _reply = string.Empty;
    private bool _isInternal;
    private Guid? _myUserId;

    /// <summary>
    /// False whenever either id is missing, including when the current-user lookup failed and
    /// _myUserId stayed null.
    /// </summary>
    private bool _assignedToMe => _assignee.HasValue && _assignee == _myUserId;

    /// <summary>
    /// Runs whenever parameters are set, so switching to another TicketId reloads the page data.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        _loading = true;
        _detail = await Api.GetHandlerTicketDetailAsync(false, TicketId);
        // If no ticket comes back, the edit fields and user id keep whatever values they held
        // before.
        if (_detail is not null)
        {
            _newStatus = _detail.Ticket.Status;
            _newPriority = _detail.Ticket.Priority;
            _assignee = _detail.Ticket.AssignedToUserId;
            // A failed current-user lookup is swallowed so the ticket still shows; AssignToMe then
            // has no id to use.
            try
            {
                var me = await Me.GetMeAsync();
                _myUserId = me?.User.Id;
            }
            catch
            {
                /* not fatal */
            }
        }

        _loading = false;
    }

    private void AssignToMe()
    {
        // Only changes the local selection; nothing reaches the server until SaveAsync.
        if (_myUserId is { } id)
        {
            _assignee = id;
        }
    }

    private async Task SendAsync()
    {
        // Blank or whitespace-only replies are ignored without any message.
        if (string.IsNullOrWhiteSpace(_reply))
        {
            return;
        }

        _sending = true;
        try
        {
            var msg = await Api.PostHandlerTicketMessageAsync(
                false,
                TicketId,
                new TicketMessageCreateDto(_reply, _isInternal));
            if (msg is null)
            {
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }

            // Cleared only after the server returned the new message, so a failed send keeps the
            // text for another try.
            _reply = string.Empty;
            _isInternal = false;
            await LoadAsync();
        }
        catch
        {
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            _sending = false;
        }
    }

    private async Task SaveAsync()
    {
        if (_detail is null)
        {
            return;
        }

        _saving = true;
        try
        {
            var resp = await Api.UpdateHandlerTicketAsync(
                false,
                TicketId,
                new SupportTicketUpdateDto(_newStatus, _newPriority, _assignee));
            if (resp is not null)
            {
                Snackbar.Add(CL["Updated"], Severity.Success);
                await LoadAsync();
            }
            else
            {
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
            }
        }
        catch (InvalidOperationException)
        {
            Snackbar.Add(L["RefreshAndRetry"], Severity.Warning);
        }
        catch
        {
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            _saving = false;
        }
    }

    private async Task EscalateAsync()
    {
        var dialog = await Dialogs.ShowAsync<EscalateTicketDialog>(L["EscalateToPlatform"]);
        var result = await dialog.Result;
        // A closed or cancelled dialog, or a result that is not a non-blank string, ends here with
        // no API call and no busy flag set.
        if (result is null || result.Canceled || result.Data is not string reason ||
            string.IsNullOrWhiteSpace(reason))
        {
            return;
        }

        _escalating = true;
        try
        {
            var ok = await Api.EscalateSupportTicketAsync(
                TicketId,
                new TicketEscalateDto(reason));
            // This call reports success as a bool, unlike the others, which return null on
            // failure.
            if (ok)
            {
                Snackbar.Add(L["EscalateSuccess"], Severity.Success);
                await LoadAsync();
            }
            else
            {
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
            }
        }
        catch
        {
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            _escalating = false;
        }
    }

    private static string Initial(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return "?";
        }

        // Trims first so leading spaces are skipped, e.g. "  ann" gives "A"; whitespace-only names
        // were already mapped to "?".
        return name.Trim()[..1].ToUpperInvariant();
    }

    /// <summary>
    /// Values without a case fall back to the enum member's name, unlocalized.
    /// </summary>
    private string StatusLabel(SupportTicketStatus status) => status switch
    {
        SupportTicketStatus.Open => L["StatusOpen"],
        SupportTicketStatus.InProgress => L["StatusInProgress"],
        SupportTicketStatus.WaitingForCustomer => L["StatusWaiting"],
        SupportTicketStatus.Resolved => L["StatusResolved"],
        SupportTicketStatus.Closed => L["StatusClosed"],
        _ => status.ToString(),
    };

    /// <summary>
    /// Closed and any status without a case share the default color.
    /// </summary>
    private static Color StatusColor(SupportTicketStatus status) => status switch
    {
        SupportTicketStatus.Open => Color.Warning,
        SupportTicketStatus.InProgress => Color.Info,
        SupportTicketStatus.WaitingForCustomer => Color.Primary,
        SupportTicketStatus.Resolved => Color.Success,
        SupportTicketStatus.Closed => Color.Default,
        _ => Color.Default,
    };

    /// <summary>
    /// Any priority other than Urgent, High or Normal gets the default color.
    /// </summary>
    private static Color PriorityColor(SupportTicketPriority priority) => priority switch
    {
        SupportTicketPriority.Urgent => Color.Error,
        SupportTicketPriority.High => Color.Warning,
        SupportTicketPriority.Normal => Color.Primary,
        _ => Color.Default,
    };
}
