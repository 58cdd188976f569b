namespace Cyvidex.App.Shared.Theming;

/// <summary>The light/dark choice of the app shell. Each host supplies its own (the platform's or the
/// browser's preference); layouts read it and re-render on <see cref="Changed"/>.</summary>
public interface IThemeProvider
{
    /// <summary>
    /// Read it after InitializeAsync. Layouts re-read it each time Changed fires.
    /// </summary>
    bool IsDarkMode { get; }

    event Action? Changed;

    /// <summary>Reads the stored or system preference; called once the UI can run JS.</summary>
    Task InitializeAsync();

    /// <summary>Applies and remembers the user's choice (the theme switcher).</summary>
    Task SetDarkModeAsync(bool isDarkMode);
}
