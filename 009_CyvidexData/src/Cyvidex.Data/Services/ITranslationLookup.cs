/*
 * Looks up translations by entity type, id and locale: one field's value, or a dictionary for the
 * whole entity.
 */
namespace Cyvidex.Data.Services;

public interface ITranslationLookup
{
    Task<string?> GetAsync(string entityType, Guid entityId, string field, string locale, CancellationToken ct = default);

    Task<IReadOnlyDictionary<string, string>> GetForEntityAsync(string entityType, Guid entityId, string locale, CancellationToken ct = default);
}
