/*
 * Record for one organization search hit: its id, kind enum, name and slug.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record OrgSearchResultDto(Guid Id, OrganizationKind Kind, string Name, string Slug);
