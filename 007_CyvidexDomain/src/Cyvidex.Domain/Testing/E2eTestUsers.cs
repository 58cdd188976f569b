using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Testing;

/// <summary>A fixed E2E test-user persona: email, display name, and role set.
/// Single-role personas cover explicit role-gating assertions; multi-role
/// personas cover role switching and cross-role specs; the MFA persona drives
/// the MFA login path.</summary>
/// <remarks>Personas come from <see cref="E2eTestUsers.All" />.</remarks>
public sealed record E2ePersona(string Email, string DisplayName, UserRole Roles);

/// <summary>Fixed E2E test-user personas. <see cref="E2eTestUsers.All" /> is the
/// source of truth for every consumer of the test personas.</summary>
public static class E2eTestUsers
{
    public static readonly IReadOnlyList<E2ePersona> All =
    [
        new E2ePersona("e2e-member@cyvidex.test", "E2E Member", UserRole.Member),
        new E2ePersona("e2e-trainer@cyvidex.test", "E2E Trainer", UserRole.Member | UserRole.Trainer),
        new E2ePersona("e2e-gym-manager@cyvidex.test", "E2E Gym Manager", UserRole.Member | UserRole.Trainer | UserRole.GymManager),
        new E2ePersona("e2e-practice-admin@cyvidex.test", "E2E Practice Admin", UserRole.Member | UserRole.PracticeAdmin),
        new E2ePersona("e2e-platform-admin@cyvidex.test", "E2E Platform Admin", UserRole.PlatformAdmin),
        new E2ePersona("e2e-club-admin@cyvidex.test", "E2E Club Admin", UserRole.Member | UserRole.ClubAdmin),
        new E2ePersona("e2e-pt-admin@cyvidex.test", "E2E PT Admin", UserRole.Member | UserRole.Trainer),
        new E2ePersona("e2e-spa-admin@cyvidex.test", "E2E Spa Admin", UserRole.Member | UserRole.SpaAdmin),
        new E2ePersona("e2e-hair-admin@cyvidex.test", "E2E Hair Admin", UserRole.Member | UserRole.HairSalonAdmin),
        new E2ePersona("e2e-beauty-admin@cyvidex.test", "E2E Beauty Admin", UserRole.Member | UserRole.BeautySalonAdmin),
        new E2ePersona("e2e-mfa@cyvidex.test", "E2E MFA", UserRole.Member),
    ];

    /// <returns>The persona with <paramref name="email" /> (case-insensitive), or
    /// <c>null</c> when the email is not one of the fixed test personas.</returns>
    public static E2ePersona? Find(string? email) =>
        email is null
            ? null
            : All.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
}
