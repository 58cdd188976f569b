namespace Cyvidex.App.Shared.Resources.Pages.Admin;

/// <summary>
/// Compile-only marker for MemberDetail localized resources.
/// </summary>
public sealed class MemberDetail;
