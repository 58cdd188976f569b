using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A pending Withings PKCE authorization of a user, kept until the OAuth callback returns.</summary>
public class WithingsOAuthState : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    public string CodeVerifier { get; set; } = string.Empty;
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
