namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for OrganisationCreateDialog localized resources.
/// </summary>
public sealed class OrganisationCreateDialog;
