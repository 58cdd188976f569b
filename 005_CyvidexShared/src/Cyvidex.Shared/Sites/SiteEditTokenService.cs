using System.Security.Cryptography;

namespace Cyvidex.Shared.Sites;

/// <summary>
/// Outcome of a site edit token check.
/// </summary>
public enum SiteEditTokenFailure
{
    /// <summary>
    /// Valid is zero, so default(SiteEditTokenFailure) reads as a passing check.
    /// </summary>
    Valid = 0,
    Malformed = 1,
    BadSignature = 2,
    Expired = 3,
    WrongWebsite = 4,
}
