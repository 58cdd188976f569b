namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for OrganisationEditDialog localized resources.
/// </summary>
public sealed class OrganisationEditDialog;
