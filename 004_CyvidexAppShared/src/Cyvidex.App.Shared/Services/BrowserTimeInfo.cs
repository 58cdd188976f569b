namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Browser-reported time zone for the current circuit: a best-effort IANA identifier and the UTC offset now,
/// mirroring the JS <c>{ ianaId, offsetMinutes }</c> return of <c>cyvidex-browsertime.js</c>.
/// </summary>
public sealed record BrowserTimeInfo(string? IanaId, int OffsetMinutes);
