namespace Cyvidex.Shared.Dtos;

/// <summary>Edit token response: the token and its expiry.</summary>
public sealed record EditTokenResponse(string Token, DateTimeOffset ExpiresAt);
