namespace Cyvidex.App.Shared.Resources.Pages.Trainer;

/// <summary>
/// Compile-only marker for Schedule localized resources.
/// </summary>
public sealed class Schedule;
