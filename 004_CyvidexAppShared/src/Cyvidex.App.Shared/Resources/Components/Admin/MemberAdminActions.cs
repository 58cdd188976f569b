namespace Cyvidex.App.Shared.Resources.Components.Admin;

/// <summary>
/// Compile-only marker for MemberAdminActions localized resources.
/// </summary>
public sealed class MemberAdminActions;
