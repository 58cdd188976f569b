/*
 * Immutable user record, compared by value, including the glucose unit.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record UserDto(
    Guid        Id,
    string      Email,
    string      DisplayName,
    UserRole    Roles,
    string      Locale,
    bool        IsOnboarded,
    DateTimeOffset CreatedAt)
{
    /// <summary>
    /// Outside the positional constructor, so it keeps the enum default unless an initializer sets
    /// it.
    /// </summary>
    public GlucoseUnit PreferredGlucoseUnit { get; init; }
};
