/*
 * Holds the dark-mode flag and raises Changed when it moves. InitializeAsync reads the stored
 * choice, or the device theme when none is stored, and SetDarkModeAsync stores a new choice.
 */
using Cyvidex.App.Shared.Theming;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace Cyvidex.App.Services;

/// <summary>The user's dark-mode choice, kept in <see cref="Preferences"/>; until one is made, the device's theme.</summary>
public sealed class MauiThemeProvider : IThemeProvider
{
    private const string Key = "cyvidex.darkMode";

    public bool IsDarkMode { get; private set; }
    public event Action? Changed;

    public Task InitializeAsync()
    {
        var dark = Preferences.Default.ContainsKey(Key)
            ? Preferences.Default.Get(Key, false)
            : AppInfo.Current.RequestedTheme == AppTheme.Dark;
        // IsDarkMode starts false, so a light device with no stored choice raises no event here.
        if (dark != IsDarkMode)
        {
            IsDarkMode = dark;
            Changed?.Invoke();
        }
        return Task.CompletedTask;
    }

    public Task SetDarkModeAsync(bool isDarkMode)
    {
        IsDarkMode = isDarkMode;
        // Once this key is stored, InitializeAsync no longer looks at the device theme.
        Preferences.Default.Set(Key, isDarkMode);
        Changed?.Invoke();
        return Task.CompletedTask;
    }
}
