/*
 * Decodes base64url text into bytes, or returns false with an empty array when the text is
 * malformed.
 */
namespace Cyvidex.Shared.Sites;

public static partial class SiteEditToken
{
    private static bool TryFromBase64Url(string value, out byte[] bytes)
    {
        var base64 = value.Replace('-', '+').Replace('_', '/');
        // Pads to a multiple of four: a 6-character string gets two '=' signs.
        base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
        bytes = new byte[base64.Length * 3 / 4];
        if (!Convert.TryFromBase64String(base64, bytes, out var written))
        {
            bytes = [];
            return false;
        }

        bytes = bytes[..written];
        return true;
    }
}
