namespace Cyvidex.Shared.Dtos.Privacy;

/// <summary>GET /api/v1/me/account/deletion: the caller's pending deletion request, if any.</summary>
public sealed record GetDeletionResponse(AccountDeletionRequestDto? PendingRequest);
