// Stand-in for the MAUI platform's part in starting the app (there is no MAUI here; see stubs/Maui): builds the app
// through MauiProgram, creates its window, reports the window's lifecycle and delivers an app link given on the command
// line, as a device would. It prints the app's own log lines and what the app stored for the link.
using Cyvidex.App;
using Cyvidex.App.Shared.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

var mauiApp = MauiProgram.CreateMauiApp();
var services = mauiApp.Services;
services.GetRequiredService<ILoggerFactory>().AddProvider(new AppLogLines());

var app = services.GetRequiredService<App>();
var window = (Window)((IApplication)app).CreateWindow(activationState: null);
Console.WriteLine($"window \"{window.Title}\" showing {window.Page.GetType().Name}");

IWindow platform = window;
platform.Created();
platform.Activated();

if (args.Length > 0)
{
    Console.WriteLine($"app link: {args[0]}");
    app.SendOnAppLinkRequestReceived(new Uri(args[0]));
    var invite = await services.GetRequiredService<IPendingInviteService>().GetAsync();
    var navigation = services.GetRequiredService<IPendingNavigationService>().TakePending();
    Console.WriteLine($"pending invite: {invite ?? "(none)"}");
    Console.WriteLine($"navigation requested: {navigation ?? "(none)"}");
}

platform.Stopped();
platform.Resumed();
platform.Destroying();

/// <summary>Prints the app's own log lines (Cyvidex.*), information and above.</summary>
sealed class AppLogLines : ILoggerProvider, ILogger
{
    private string _category = string.Empty;

    public ILogger CreateLogger(string categoryName) => new AppLogLines { _category = categoryName };
    public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
    public bool IsEnabled(LogLevel logLevel) => logLevel >= LogLevel.Information && _category.StartsWith("Cyvidex.");

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        if (IsEnabled(logLevel))
        {
            Console.WriteLine($"[{_category}] {formatter(state, exception)}{(exception is null ? "" : $" ({exception.Message})")}");
        }
    }

    public void Dispose() { }
}
