namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Представление фичи для клиента и списка админки. <see cref="IsOverridden"/> — выставлен ли глобальный
/// override для текущей среды.
/// </summary>
public sealed record FeatureFlagDto(string Key, string Category, bool Enabled, bool IsOverridden, DateTimeOffset? UpdatedAt);

/// <summary>Глобальный переключатель фичи для текущей среды.</summary>
public sealed record SetFeatureFlagRequest(string Key, bool Enabled);
