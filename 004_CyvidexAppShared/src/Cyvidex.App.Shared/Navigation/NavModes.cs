using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Navigation;

/// <summary>
/// The header mode switcher's reachability: for the ACTIVE tenant, which modes the signed-in
/// identity can switch to. This is what makes the switch an entitlement and nothing else
/// (spec §3.2) — a mode you may not inhabit is not shown, rather than shown-and-denied.
///
/// The pure core (<see cref="Satisfies"/>, <see cref="Available"/>, <see cref="Fallback(IReadOnlyList{NavMode})"/>)
/// takes plain values so it needs no DI, no fake claims and no seed to test.
/// </summary>
public static class NavModes
{
    /// <summary>
    /// One mode's rule. Internal: consumers ask <see cref="Satisfies"/> /
    /// <see cref="Available"/> rather than assembling a rule themselves, so the shape is
    /// free to move without a consumer edit.
    /// </summary>
    private readonly record struct Rule(OrgRole Required, OrganizationKind[]? Kinds);

    /// <summary>
    /// No entry for Member or Platform, so Satisfies is false for both. Available always adds
    /// Member, and adds Platform only through the global role. A null Kinds, as on Admin, accepts
    /// every kind.
    /// </summary>
    private static readonly Dictionary<NavMode, Rule> Rules = new()
    {
        [NavMode.Admin] = new Rule(OrgRole.Administrator, null),

        // Gym AND Pt: Pt orgs also use TrainerLead, so gating on kind Gym alone here
        // would strand every Pt org lead in Member mode.
        [NavMode.Trainer] = new Rule(OrgRole.Trainer, [OrganizationKind.Gym, OrganizationKind.PersonalTrainer]),

        // Fail-closed gates. Do not loosen them.
        [NavMode.Therapist] = new Rule(OrgRole.Therapist, [OrganizationKind.Practice]),
        [NavMode.Stylist] = new Rule(OrgRole.Stylist, [OrganizationKind.HairSalon]),
        [NavMode.Practitioner] = new Rule(OrgRole.Practitioner, [OrganizationKind.Spa, OrganizationKind.BeautySalon]),
    };

    /// <summary>
    /// Trainer and Therapist are USER-scoped trades: a personal trainer or a therapist who owns
    /// their own firm has a real claim to that mode through a global role, not only through an
    /// OrgRole in the active tenant. Gating their ENTRY on OrgRole alone would fence out
    /// exactly the person who set up as an independent trainer or therapist.
    ///
    /// Stylist and Practitioner stay identity-only deliberately: they are reached through
    /// org membership alone.
    /// </summary>
    private static readonly Dictionary<NavMode, UserRole> GlobalFallback = new()
    {
        [NavMode.Trainer] = UserRole.Trainer | UserRole.PlatformAdmin,
        [NavMode.Therapist] = UserRole.Therapist | UserRole.PlatformAdmin,
    };

    /// <summary>
    /// Tier → mode. Every organization tier lands in <see cref="NavMode.Admin"/>, each person
    /// tier in its own mode, <see cref="Tier.Platform"/> in <see cref="NavMode.Platform"/> and
    /// <see cref="Tier.Default"/> in <see cref="NavMode.Member"/>.
    /// </summary>
    private static readonly Dictionary<Tier, NavMode> ByTier = new()
    {
        [Tier.Default] = NavMode.Member,
        [Tier.Gym] = NavMode.Admin,
        [Tier.Pt] = NavMode.Admin,
        [Tier.Practice] = NavMode.Admin,
        [Tier.Club] = NavMode.Admin,
        [Tier.Spa] = NavMode.Admin,
        [Tier.HairSalon] = NavMode.Admin,
        [Tier.BeautySalon] = NavMode.Admin,
        [Tier.Trainer] = NavMode.Trainer,
        [Tier.Therapist] = NavMode.Therapist,
        [Tier.Stylist] = NavMode.Stylist,
        [Tier.Practitioner] = NavMode.Practitioner,
        [Tier.Platform] = NavMode.Platform,
    };

    /// <summary>
    /// Modes that URL inference can land on. Onboarding carries no mode: it is reached by
    /// navigation before any org exists.
    /// </summary>
    private static readonly HashSet<NavMode> Reachable = [.. ByTier.Values];

    /// <summary>
    /// True when <paramref name="rule"/> is kind-agnostic (its Kinds is null) or lists
    /// <paramref name="kind"/>.
    /// </summary>
    private static bool KindAllows(Rule rule, OrganizationKind kind)
        => rule.Kinds is null || rule.Kinds.Contains(kind);

    /// <summary>The mode a tier lands in; null for a tier that carries none.</summary>
    public static NavMode? FromTier(Tier tier)
        => ByTier.TryGetValue(tier, out var mode) ? mode : null;

    /// <summary>
    /// The destination for a mode. Admin's destination is per-kind, which is why the kind
    /// is a parameter.
    /// </summary>
    public static string Destination(NavMode mode, OrganizationKind? kind)
    {
        // Admin with no kind lands on the Gym dashboard. Any mode not listed, Member included,
        // goes to the root.
        return mode switch
        {
            NavMode.Admin => ContextKinds.DashboardRoute(kind ?? OrganizationKind.Gym),
            NavMode.Trainer => "/trainer",
            NavMode.Therapist => "/therapist",
            NavMode.Stylist => "/stylist",
            NavMode.Practitioner => "/practitioner",
            NavMode.Platform => AppRoutes.Platform.Analytics,
            _ => "/", // member
        };
    }

    /// <summary>
    /// Re-lands the shell in a mode the current identity may inhabit, preferring the one it is
    /// already in. An identity holding no other mode comes down to Member, never to a blank shell.
    /// </summary>
    public static NavMode Fallback(NavMode current, IReadOnlyList<NavMode> available)
        => available.Contains(current) ? current : Fallback(available);

    /// <summary>
    /// The fallback alone, for a caller that holds no current mode to prefer: picks the
    /// highest-privilege staff mode <paramref name="available"/> offers, otherwise
    /// <see cref="NavMode.Member"/>.
    /// </summary>
    public static NavMode Fallback(IReadOnlyList<NavMode> available)
    {
        // The first hit in ByPrivilege order wins, whatever the order of available. Platform is
        // not in ByPrivilege, so [Member, Platform] yields Member.
        foreach (var mode in ByPrivilege)
        {
            if (available.Contains(mode)) return mode;
        }
        // Reached for an empty list or one holding only Platform.
        return NavMode.Member;
    }

    /// <summary>
    /// This is the rank for Fallback only. Available sorts by enum value instead, so the two orders
    /// need not agree.
    /// </summary>
    private static readonly NavMode[] ByPrivilege =
    [
        NavMode.Admin,
        NavMode.Trainer,
        NavMode.Therapist,
        NavMode.Stylist,
        NavMode.Practitioner,
        NavMode.Member,
    ];

    /// <summary>
    /// Whether <paramref name="org"/> works as this mode: the row carries the mode's role and
    /// is of a kind that role can act on.
    /// Pure for the reason the class header gives: no DI, no claims, no seed to test.
    /// </summary>
    public static bool Satisfies(NavMode mode, OrgLocationDto org)
        => Rules.TryGetValue(mode, out var rule)
           && org.Roles.HasFlag(rule.Required)
           && KindAllows(rule, org.Kind);

    /// <summary>
    /// The modes the identity may inhabit: those the active tenant's row satisfies, then each
    /// global role's modes WHERE that mode is reachable, then Member — and Platform when the
    /// identity is a platform operator. The result is ordered by mode.
    ///
    /// Global fallbacks exist ONLY for modes URL inference can land on. A fallback for an
    /// unreachable mode would make the switcher offer a mode the UI can never enter.
    /// </summary>
    public static IReadOnlyList<NavMode> Available(OrgLocationDto? org, UserRole globalRoles)
    {
        var modes = new List<NavMode>();

        if (org is not null)
        {
            foreach (var mode in Rules.Keys)
            {
                // Every Rules key is a ByTier value, so the Reachable check only excludes a rule
                // added for a mode no tier maps to.
                if (Reachable.Contains(mode) && Satisfies(mode, org)) modes.Add(mode);
            }
        }

        // Global-fallback modes, with the kind rule applied to the active tenant: a hair
        // stylist (ActiveOrg = hair salon) must not be teleported to Trainer just because
        // they also hold a global trainer role. With no tenant present no fallback is offered.
        if (org is not null)
        {
            foreach (var (mode, role) in GlobalFallback)
            {
                // Any one flag of the fallback role is enough, so a PlatformAdmin counts too. The
                // tenant's kind must still pass the mode's rule, so a global trainer in a
                // HairSalon tenant gets no Trainer. A mode without a rule skips the kind check.
                // The Contains test stops a duplicate when the row already qualified.
                if (Reachable.Contains(mode)
                    && (globalRoles & role) != 0
                    && (!Rules.TryGetValue(mode, out var rule) || KindAllows(rule, org.Kind))
                    && !modes.Contains(mode))
                {
                    modes.Add(mode);
                }
            }
        }

        // Always present, so the list is never empty and Fallback always has Member to land on.
        modes.Add(NavMode.Member); // reachable for everyone, including the cardless device

        // A platform operator is also an org member in practice, so Member already renders. But
        // the seat exists even without that row — offer it rather than hide it.
        if (globalRoles.HasFlag(UserRole.PlatformAdmin)) modes.Add(NavMode.Platform);

        // Sorted by ascending NavMode value, so the result is the same whichever loop added a
        // mode.
        return modes.OrderBy(m => m).ToList();
    }

}

/// <summary>
/// A requested workspace, resolved from the route: the tier it belongs to and, where the
/// route names one, the organization kind.
///
/// Default is the no-org state, never a fault: member pages deliberately stay reachable before
/// onboarding completes, so a user with zero rows is LEGITIMATE on them.
/// </summary>
public readonly record struct RouteContext(Tier Tier, OrganizationKind? Kind)
{
    /// <summary>
    /// Keys match without regard to case: "GYM" and "gym" resolve alike. Onboarding has a tier but
    /// no ByTier entry, so FromTier returns null for it.
    /// </summary>
    private static readonly Dictionary<string, RouteContext> Map = new(StringComparer.OrdinalIgnoreCase)
    {
        // Kind is null for the contexts that carry no organization kind.
        ["gym"] = new(Tier.Gym, OrganizationKind.Gym),
        ["pt"] = new(Tier.Pt, OrganizationKind.PersonalTrainer),
        ["practice"] = new(Tier.Practice, OrganizationKind.Practice),
        ["club"] = new(Tier.Club, OrganizationKind.Club),
        ["spa"] = new(Tier.Spa, OrganizationKind.Spa),
        ["hair"] = new(Tier.HairSalon, OrganizationKind.HairSalon),
        ["beauty"] = new(Tier.BeautySalon, OrganizationKind.BeautySalon),
        ["trainer"] = new(Tier.Trainer, null),
        ["therapist"] = new(Tier.Therapist, null),
        ["stylist"] = new(Tier.Stylist, null),
        ["practitioner"] = new(Tier.Practitioner, null),
        ["platform"] = new(Tier.Platform, null),
        ["onboarding"] = new(Tier.Onboarding, null),
    };

    /// <summary>
    /// Tier.Default maps to Member through ByTier.
    /// </summary>
    public static RouteContext Default { get; } = new(Tier.Default, null);

    /// <summary>
    /// Resolves a context-relative path: the FIRST segment names the context — a fixed
    /// lookup, never a prefix heuristic. Unknown or empty paths resolve to <see cref="Default"/>.
    /// </summary>
    public static RouteContext Resolve(string? relativePath)
    {
        var segment = FirstSegment(relativePath);
        if (segment.Length == 0) return Default;
        // Unknown first segments fall to Default too: "/foo/bar" resolves like the empty path.
        return Map.TryGetValue(segment, out var context) ? context : Default;
    }

    /// <summary>
    /// The first path segment, case as-is (the caller's map compares ordinally-ignoring-case).
    /// Strips the query string and fragment so a deep link with params still resolves.
    /// </summary>
    private static string FirstSegment(string? relativePath)
    {
        if (string.IsNullOrWhiteSpace(relativePath)) return string.Empty;

        var span = relativePath.AsSpan();
        // Query and fragment are cut before trimming, so "/hair/staff?day=3#top" becomes
        // "/hair/staff" and "/?tab=2" ends up empty.
        var cut = span.IndexOfAny('?', '#');
        if (cut >= 0) span = span[..cut];
        // Trims every leading and trailing slash, so "//gym/" gives "gym". Whitespace is kept, so
        // " gym" finds no match.
        span = span.Trim('/');
        if (span.IsEmpty) return string.Empty;

        var slash = span.IndexOf('/');
        return (slash >= 0 ? span[..slash] : span).ToString();
    }
}
