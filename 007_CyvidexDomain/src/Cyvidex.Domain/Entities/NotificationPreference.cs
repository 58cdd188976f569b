using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A user's notification channel choices; one row per user, every in-app channel and e-mail on by default.</summary>
public class NotificationPreference : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    public bool Email { get; set; } = true;
    public bool Toast { get; set; } = true;
    public bool Push { get; set; } = true;
    public bool Sms { get; set; }
    public bool WhatsApp { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
