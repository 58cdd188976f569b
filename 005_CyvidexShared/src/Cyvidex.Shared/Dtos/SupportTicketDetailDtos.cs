/*
 * Declares record types for viewing, creating, replying to, escalating and updating support
 * tickets; the detail record bundles a ticket with its messages and per-viewer permission flags.
 */
using System;
using System.Collections.Generic;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record SupportTicketMessageDto(
    Guid Id,
    string AuthorName,
    bool IsInternal,
    bool IsMine,
    string Body,
    DateTimeOffset CreatedAt);

public record SupportTicketDetailDto(
    SupportTicketDto Ticket,
    IReadOnlyList<SupportTicketMessageDto> Messages,
    bool ViewerCanReply,
    bool ViewerIsHandler,
    bool ViewerCanEscalate);

/// <summary>
/// When Target is omitted, the ticket goes to SupportTicketHandler.Org; OrganizationId may be null.
/// </summary>
public record SupportTicketCreateDto(
    Guid? OrganizationId,
    string Subject,
    string Description,
    SupportTicketPriority Priority,
    SupportTicketHandler Target = SupportTicketHandler.Org);

public record TicketMessageCreateDto(string Body, bool IsInternal);

public record TicketEscalateDto(string? Note);

/// <summary>
/// Every member defaults to null, so a caller can supply only the fields it sets.
/// </summary>
public record SupportTicketUpdateDto(
    SupportTicketStatus? Status = null,
    SupportTicketPriority? Priority = null,
    Guid? AssignedToUserId = null,
    byte[]? RowVersion = null);
