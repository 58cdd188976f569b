using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>Edit-Sicht eines Eintrags.</summary>
public sealed record HelpContentEditDto(
    Guid Id,
    HelpContentKind Kind,
    HelpContentScope Scope,
    OrganizationKind? OrgKind,
    Guid? OrganizationId,
    HelpAudience Audience,
    HelpCategory Category,
    string Slug,
    string TitleEn,
    string BodyEn,
    string TitleDe,
    string BodyDe,
    HelpContentStatus Status,
    int SortOrder,
    bool IsSystemSeed);
