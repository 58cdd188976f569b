namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>String-catalog marker for the wellness service
/// create/edit dialog.</summary>
public sealed class WellnessServiceEditDialog
{
}
