namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for AdminBookingDialog localized resources.
/// </summary>
public sealed class AdminBookingDialog;
