/*
 * Immutable onboarding records: an organization's identity, a tier checkout request with billing
 * cadence, and a checkout session URL.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public sealed record OnboardingOrgDto(Guid OrgId, OrganizationKind Kind, string Slug);

public sealed record OnboardingCheckoutDto(Guid OrgId, Guid TierId, BillingCadence Cadence);

public sealed record OnboardingCheckoutSessionDto(string Url);
