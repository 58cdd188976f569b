/*
 * Contract for entities whose deletion is recorded as a nullable timestamp.
 */
namespace Cyvidex.Domain.Common;

public interface ISoftDeletable
{
    DateTimeOffset? DeletedAt { get; set; }
}
