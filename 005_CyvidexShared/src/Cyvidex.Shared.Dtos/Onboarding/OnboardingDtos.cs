/*
 * Onboarding inputs for a user signup and for creating an organization.
 */
using System.Text;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public sealed record OnboardingSignupDto(string Email, string Password, string DisplayName)
{
    /// <summary>
    /// Replaces the generated member listing so that ToString leaves out Password.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Email = ").Append(Email);
        builder.Append(", DisplayName = ").Append(DisplayName);
        return true;
    }
}

public sealed record OnboardingOrgCreateDto(OrganizationKind Kind, string Name, string Slug);
