/*
 * Describes an organization by id and name, with its kind and a role held in it, using domain
 * enums.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record OrgAffiliationDto(Guid Id, string Name, OrganizationKind Kind, OrgRole RoleInOrg);
