using System;

namespace Cyvidex.Sites.Content
{
    /// <summary>
    /// A short tagline shown under the brand name in the site header.
    ///
    /// <para><see cref="Image"/> is the media the tagline goes with, held as a guid; a tagline without one
    /// keeps the default empty guid.</para>
    /// </summary>
    public record SloganContent(
        string Text = "",
        Guid Image = default);
}
