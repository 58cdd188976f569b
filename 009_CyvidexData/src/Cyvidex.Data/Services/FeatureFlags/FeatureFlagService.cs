/*
 * Reports whether a feature flag is on, lists every catalog flag with its state, and lets an admin
 * set one. Reads go through a per-key memory cache; a miss queries the flag table, resolves the
 * value with Resolve (database row, then configuration, then catalog default) and caches it.
 * SetAsync accepts only catalog keys, inserts or updates the row with who and when, saves, and
 * then evicts the cached value. GetStatesAsync skips the cache and loads all rows in one query.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Cyvidex.Domain.Entities;
using Cyvidex.Domain.FeatureFlags;

namespace Cyvidex.Data.Services.FeatureFlags;

internal sealed class FeatureFlagService : IFeatureFlagService
{
    // Short TTL so an admin flip propagates quickly; the explicit invalidation in
    // SetAsync is the fast path on this single-process server.
    internal static readonly TimeSpan CacheTtl = TimeSpan.FromSeconds(30);

    private readonly CyvidexDbContext _db;
    private readonly IMemoryCache _cache;
    private readonly IConfiguration _configuration;
    private readonly ILogger<FeatureFlagService> _logger;

    public FeatureFlagService(
        CyvidexDbContext db,
        IMemoryCache cache,
        IConfiguration configuration,
        ILogger<FeatureFlagService> logger)
    {
        _db = db;
        _cache = cache;
        _configuration = configuration;
        _logger = logger;
    }

    private static string CacheKey(string key) => "featureflag:" + key;

    public async Task<bool> IsEnabledAsync(string key, CancellationToken ct = default)
    {
        // A cached false is returned just like true, so flags with no row are also served from
        // cache until the TTL ends.
        if (_cache.TryGetValue<bool>(CacheKey(key), out var cached))
        {
            return cached;
        }

        var row = await _db.FeatureFlags.AsNoTracking().FirstOrDefaultAsync(f => f.Key == key, ct).ConfigureAwait(false);
        var enabled = Resolve(key, row);
        // Config and default fallbacks are cached too, so a configuration change can take up to
        // CacheTtl to show.
        _cache.Set(CacheKey(key), enabled, CacheTtl);
        _logger.LogDebug("FeatureFlag.Eval: key={Key} enabled={Enabled} source={Source}",
            key, enabled, row is not null ? "db-override" : "config-fallback");
        return enabled;
    }

    public async Task<IReadOnlyList<FeatureFlagState>> GetStatesAsync(CancellationToken ct = default)
    {
        var rows = await _db.FeatureFlags
            .AsNoTracking()
            .ToListAsync(ct)
            .ConfigureAwait(false);
        // Key must be unique across rows; ToDictionary throws on a repeated key.
        var rowsByKey = rows.ToDictionary(f => f.Key);

        var states = new List<FeatureFlagState>(FeatureFlagCatalog.All.Count);
        // Only catalog flags are listed; rows whose key is not in the catalog are left out.
        foreach (var def in FeatureFlagCatalog.All)
        {
            rowsByKey.TryGetValue(def.Key, out var row);
            var enabled = Resolve(def.Key, row);
            states.Add(new FeatureFlagState(
                def.Key,
                def.Category,
                enabled,
                row is not null,
                row?.UpdatedAt,
                row?.UpdatedByUserId));
        }

        return states;
    }

    public async Task<bool> SetAsync(string key, bool enabled, Guid? byUserId, CancellationToken ct = default)
    {
        if (!FeatureFlagCatalog.IsKnown(key))
        {
            _logger.LogWarning("FeatureFlag.Set: rejected unknown key={Key} byUserId={ByUserId}", key, byUserId);
            return false;
        }

        // Tracked query, so the edits below are written by SaveChangesAsync.
        var row = await _db.FeatureFlags.FirstOrDefaultAsync(f => f.Key == key, ct).ConfigureAwait(false);
        var old = row?.Enabled;
        if (row is null)
        {
            row = new FeatureFlag { Key = key };
            _db.FeatureFlags.Add(row);
        }

        row.Enabled = enabled;
        row.UpdatedAt = DateTimeOffset.UtcNow;
        row.UpdatedByUserId = byUserId;
        await _db.SaveChangesAsync(ct).ConfigureAwait(false);

        // Evicted only after a successful save; if the save throws, the old cached value stays.
        _cache.Remove(CacheKey(key));
        _logger.LogInformation("FeatureFlag.Toggle: key={Key} old={Old} new={Enabled} byUserId={ByUserId}",
            key, old, enabled, byUserId);
        return true;
    }

    /// <summary>
    /// A persisted DB row wins; without one fall back to typed config and then
    /// the catalog default (false). So a fresh DB — migrated but not yet
    /// startup-seeded (production) — never crashes or enables anything on its own.
    /// </summary>
    private bool Resolve(string key, FeatureFlag? row)
    {
        if (row is not null)
        {
            return row.Enabled;
        }

        var callerSuppliedDefault = FeatureFlagCatalog.Find(key)?.Default ?? false;
        // With no row, a config value of "true" or "False" wins; a missing or unparsable value
        // such as "yes" uses the catalog default, and a key not in the catalog gives false.
        return bool.TryParse(_configuration[key], out var configValue)
            ? configValue
            : callerSuppliedDefault;
    }
}
