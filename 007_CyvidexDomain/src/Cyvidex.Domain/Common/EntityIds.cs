/*
 * Creates new entity identifiers as version 7 GUIDs, which begin with a millisecond timestamp and
 * so sort roughly by creation time.
 */
namespace Cyvidex.Domain.Common;

public static class EntityIds
{
    public static Guid New() => Guid.CreateVersion7();
}
