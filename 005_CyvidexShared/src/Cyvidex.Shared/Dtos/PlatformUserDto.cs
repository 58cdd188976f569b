using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>Platform-wide user row.</summary>
public record PlatformUserDto(
    Guid Id,
    string? DisplayName,
    string? Email,
    UserRole Roles,
    int GymCount,
    DateTimeOffset CreatedAt);
