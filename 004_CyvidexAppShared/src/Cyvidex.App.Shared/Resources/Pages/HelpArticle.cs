namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for HelpArticle localized resources.
/// </summary>
public sealed class HelpArticle;
