/*
 * Immutable record of a named fee, its amount as whole integer cents, and a recurring flag.
 */
namespace Cyvidex.Shared.Dtos;

public record PublicOrgPlanFeeDto(string Name, int AmountCents, bool Recurring);
