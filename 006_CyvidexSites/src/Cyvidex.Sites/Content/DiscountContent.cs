/*
 * Record for a discount block; ValidFrom and ValidUntil are optional dates, null when absent.
 */
namespace Cyvidex.Sites.Content;

public record DiscountContent(
    string Title = "",
    string Description = "",
    string Badge = "",
    DateOnly? ValidFrom = null,
    DateOnly? ValidUntil = null,
    string LinkUrl = "",
    string LinkText = "");
