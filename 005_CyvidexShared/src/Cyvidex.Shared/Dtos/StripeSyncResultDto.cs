namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Result of a Stripe sync operation.
/// </summary>
public sealed record StripeSyncResultDto(int Synced, int Skipped);
