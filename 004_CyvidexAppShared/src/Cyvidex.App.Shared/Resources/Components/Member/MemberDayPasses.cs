namespace Cyvidex.App.Shared.Resources.Components.Member;

/// <summary>
/// Compile-only marker for MemberDayPasses localized resources.
/// </summary>
public sealed class MemberDayPasses;
