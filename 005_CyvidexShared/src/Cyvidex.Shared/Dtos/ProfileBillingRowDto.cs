using System;

namespace Cyvidex.Shared.Dtos;

/// <summary>One organization the caller may bill for, with its B2B enrollment snapshot.</summary>
public sealed record ProfileBillingRowDto(
    Guid OrganizationId,
    string OrgName,
    OrgMemberSubscriptionDto Subscription);
