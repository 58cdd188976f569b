namespace Cyvidex.Sites.Theme;

/// <summary>
/// Thrown by <see cref="ThemeCssEmitter"/> when the theme JSON is present but not safe to emit.
/// The emitter never returns a partial/unsafe CSS string on failure.
/// </summary>
public sealed class InvalidThemeException : Exception
{
    /// <summary>
    /// The message may quote the rejected theme value verbatim.
    /// </summary>
    public InvalidThemeException(string message) : base(message)
    {
    }
}
