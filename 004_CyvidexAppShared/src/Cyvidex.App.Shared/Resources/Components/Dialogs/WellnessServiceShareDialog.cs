namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>String-catalog marker for the wellness service
/// share dialog.</summary>
public sealed class WellnessServiceShareDialog
{
}
