namespace Cyvidex.App.Shared.Resources.Pages.ProfilePages;

/// <summary>
/// Compile-only marker for PersonalRecords localized resources.
/// </summary>
public sealed class PersonalRecords;
