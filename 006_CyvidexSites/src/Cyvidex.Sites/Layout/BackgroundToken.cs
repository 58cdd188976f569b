using System;

namespace Cyvidex.Sites.Layout;

/// <summary>
/// An element's background style: a kind discriminator plus the reference
/// payload matching that kind (a design-system colour token, a <c>Media</c>
/// reference, or a named gradient token).
/// </summary>
/// <remarks>
/// <b>Value object (no Entity, no identity). Init-only reference payload:
/// <c>MediaId</c> is non-owning (the asset library is site-global, not
/// block-owned).</b>
/// </remarks>
public record BackgroundToken
{
    /// <summary>
    /// Payload arguments default to null, so a caller passes only the one that matches Kind and
    /// leaves the other two unset.
    /// </summary>
    public BackgroundToken(BackgroundKind Kind, string? ColorToken = null, Guid? MediaId = null, string? GradientToken = null)
    {
        this.Kind = Kind;
        this.ColorToken = ColorToken;
        this.MediaId = MediaId;
        this.GradientToken = GradientToken;
    }


    public BackgroundKind Kind { get; init; }

    /// <summary>Non-null only for <see cref="BackgroundKind.Color"/>.</summary>
    public string? ColorToken { get; init; }

    /// <summary>Non-null only for <see cref="BackgroundKind.Media"/>.</summary>
    public Guid? MediaId { get; init; }

    /// <summary>Non-null only for <see cref="BackgroundKind.Gradient"/>.</summary>
    public string? GradientToken { get; init; }

    /// <summary>
    /// Out parameters follow the constructor's parameter order, so a positional pattern such as
    /// (BackgroundKind.Media, _, var id, _) binds the same slots the constructor fills.
    /// </summary>
    public void Deconstruct(out BackgroundKind Kind, out string? ColorToken, out Guid? MediaId, out string? GradientToken)
    {
        Kind = this.Kind;
        ColorToken = this.ColorToken;
        MediaId = this.MediaId;
        GradientToken = this.GradientToken;
    }
}
