namespace Cyvidex.Shared.Dtos;

using Cyvidex.Domain.Enums;

/// <summary>
/// A page in a website.
/// </summary>
public record PlatformWebsitePageDto(
    Guid PageId,
    string Key,
    string Route,
    string Title,
    string? MetaDescription,
    bool IsEnabled,
    int BlockCount);

/// <summary>
/// Full inspection view of a company website.
/// </summary>
public record PlatformWebsiteDetailDto(
    Guid WebsiteId,
    string Slug,
    Guid OrganizationId,
    string OrgName,
    OrganizationKind OrgKind,
    string TemplateKey,
    bool IsPublished,
    string? DefaultMetaTitle,
    string? DefaultMetaDescription,
    string? ThemeSummary,
    int MediaCount,
    int TeamCount,
    int CourseCount,
    int BlogPostCount,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt,
    IReadOnlyList<PlatformWebsitePageDto> Pages);

/// <summary>
/// Practice-level dashboard stats (patients, therapists, plans, claims).
/// </summary>
public record PracticeStatsDto(
    Guid OrganizationId,
    string OrganizationName,
    int PatientCount,
    int TherapistCount,
    int ActiveTreatmentPlanCount,
    int OpenClaimCount,
    int ClaimAmountSubmittedCents,
    int ClaimAmountPaidCents,
    IReadOnlyList<RecentPatientDto> RecentPatients);
