using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>Per-website row.</summary>
public record PlatformWebsiteDto(
    Guid WebsiteId,
    string Slug,
    Guid OrganizationId,
    string OrgName,
    OrganizationKind OrgKind,
    string TemplateKey,
    bool IsPublished,
    int PageCount,
    int MediaCount,
    int TeamCount,
    int CourseCount,
    int BlogPostCount,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt);
