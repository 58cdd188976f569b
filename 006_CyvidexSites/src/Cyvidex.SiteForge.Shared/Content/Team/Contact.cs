/*
 * Holds contact details — email, phone, street, zip code, city — as plain strings defaulting to
 * empty.
 */
namespace Cyvidex.SiteForge.Shared.Content.Team;

public class Contact
{
    public string Email { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
    public string Street { get; set; } = string.Empty;
    public string ZipCode { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
}
