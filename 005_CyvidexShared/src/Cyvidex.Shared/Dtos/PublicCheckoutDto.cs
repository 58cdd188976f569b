/*
 * Holds the plan id, email and payment method for a checkout.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record PublicCheckoutDto(Guid PlanId, string Email, PaymentMethod PaymentMethod);
