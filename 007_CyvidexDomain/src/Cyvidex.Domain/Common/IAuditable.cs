/*
 * Contract for entities that carry creation and update timestamps, plus optional ids of the users
 * who made them.
 */
namespace Cyvidex.Domain.Common;

public interface IAuditable
{
    DateTimeOffset CreatedAt { get; set; }
    DateTimeOffset UpdatedAt { get; set; }
    Guid? CreatedBy { get; set; }
    Guid? UpdatedBy { get; set; }
}
