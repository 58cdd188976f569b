namespace Cyvidex.Domain.Enums;

/// <summary>
/// Help content kinds: Faq is zero and Article is one.
/// </summary>
public enum HelpContentKind
{
    Faq,
    Article,
}
