using Microsoft.EntityFrameworkCore;
using Cyvidex.Data;

namespace Cyvidex.Data.Services;

/// <summary>
/// EF-backed lookup over the Translation table. Resolution chain:
/// requested locale → fallback (en) → null. Callers MUST handle null by falling back on the base entity value.
///
/// All reads use AsNoTracking — translations are read-only at runtime.
/// </summary>
internal sealed class TranslationLookup : ITranslationLookup
{
    private readonly CyvidexDbContext db;
    private const string FallbackLocale = "en";

    public TranslationLookup(CyvidexDbContext db) => this.db = db;

    public async Task<string?> GetAsync(string entityType, Guid entityId, string field, string locale, CancellationToken ct = default)
    {
        // SingleOrDefaultAsync throws if two rows share entity, field and locale, so that key must
        // stay unique.
        var hit = await this.db.Translations
            .AsNoTracking()
            .Where(t => t.EntityType == entityType && t.EntityId == entityId && t.Field == field && t.Locale == locale)
            .Select(t => t.Value)
            .SingleOrDefaultAsync(ct);

        if (hit is not null) return hit;
        // The requested locale is already the fallback, so a second query would only repeat the
        // first.
        if (locale == FallbackLocale) return null;

        // Fallback to en if available — partial translation should still be readable.
        return await this.db.Translations
            .AsNoTracking()
            .Where(t => t.EntityType == entityType && t.EntityId == entityId && t.Field == field && t.Locale == FallbackLocale)
            .Select(t => t.Value)
            .SingleOrDefaultAsync(ct);
    }

    public async Task<IReadOnlyDictionary<string, string>> GetForEntityAsync(string entityType, Guid entityId, string locale, CancellationToken ct = default)
    {
        // Collect raw rows once, then layer the requested locale over en with plain LINQ.
        var rows = await this.db.Translations
            .AsNoTracking()
            .Where(t => t.EntityType == entityType && t.EntityId == entityId && (t.Locale == locale || t.Locale == FallbackLocale))
            .Select(t => new { t.Field, t.Locale, t.Value })
            .ToListAsync(ct);

        var merged = new Dictionary<string, string>();

        // English first (fallback layer); the requested locale then overrides on conflict.
        foreach (var r in rows.Where(r => r.Locale == FallbackLocale)) merged[r.Field] = r.Value;
        // Runs after the en loop so requested-locale values overwrite; with locale "en" both loops
        // write the same rows. No rows gives an empty map.
        foreach (var r in rows.Where(r => r.Locale == locale)) merged[r.Field] = r.Value;

        return merged;
    }
}
