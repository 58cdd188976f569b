using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>Body einer Anlegen-/Bearbeiten-Operation.</summary>
public sealed record HelpContentUpsertDto(
    HelpContentKind Kind,
    HelpCategory Category,
    string Slug,
    string TitleEn,
    string BodyEn,
    string TitleDe,
    string BodyDe,
    HelpContentStatus Status,
    int SortOrder,
    HelpContentScope? Scope = null,
    OrganizationKind? OrgKind = null,
    HelpAudience? Audience = null);
