using System;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Support ticket information.
/// </summary>
public record SupportTicketDto(
    Guid Id,
    Guid RequesterUserId,
    string RequesterName,
    Guid? OrganizationId,
    string Subject,
    string Description,
    SupportTicketStatus Status,
    SupportTicketPriority Priority,
    Guid? AssignedToUserId,
    string AssignedToName,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt,
    int TicketNumber = 0,
    SupportTicketHandler HandledBy = SupportTicketHandler.Human,
    bool IsEscalated = false,
    int MessageCount = 0,
    Guid? EscalatedFromOrgId = null,
    string? EscalatedFromOrgName = null);
