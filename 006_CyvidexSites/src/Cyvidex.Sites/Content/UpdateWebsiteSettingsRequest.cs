/*
 * Carries one writable setting: whether checkout is enabled.
 */
namespace Cyvidex.Sites.Content;

public record UpdateWebsiteSettingsRequest(bool CheckoutEnabled);
