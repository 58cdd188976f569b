namespace Cyvidex.Data.Migrations
{
    using System.Linq;

    /// <summary>
    /// Sql is built from DeveloperEmails during static initialization, so DeveloperEmails must stay
    /// declared above it. The IS NULL filter lets reruns skip memberships already holding
    /// OnboardedAt.
    /// </summary>
    public static class DeveloperOnboardedAtBackfill
    {
        /// <summary>
        /// Developer emails whose memberships get OnboardedAt set to match JoinedAt.
        /// </summary>
        public static readonly string[] DeveloperEmails =
        [
            "developer.one@studio.example",
            "developer.two@studio.example",
            "e2e@testing.example",
        ];

        /// <summary>
        /// The actual UPDATE SQL.  Filters to ONLY developer accounts —
        /// never modifies non-developer memberships.
        /// </summary>
        public static readonly string Sql =
            $"""
        UPDATE OrganizationMemberships
        SET    OnboardedAt = JoinedAt
        WHERE  OnboardedAt IS NULL
          AND  UserId IN (SELECT Id FROM Users WHERE Email IN ({string.Join(", ", DeveloperEmails.Select(e => $"'{e}'"))}));
        """;
    }
}
