/*
 * Tests build the real app through MauiProgram.CreateMauiApp and check three jobs. Every
 * registered service resolves from the app's configuration. An incoming app link either stores a
 * pending invite plus a navigation request or is ignored. Window lifecycle events drive the health
 * sync scheduler. The lifecycle test builds App directly with ActivatorUtilities, so a recording
 * scheduler and a DispatchProxy-based Apple Health double replace the registered ones. The invite
 * test clears the pending invite first, so a value left by another test cannot pass its null
 * checks.
 */
using System.Reflection;
using Cyvidex.App.Shared.Auth;
using Cyvidex.App.Shared.Localization;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Theming;
using Cyvidex.DeviceHealth;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Cyvidex.App.Tests;

/// <summary>The app shell's jobs, through the real <see cref="App"/> built by <see cref="MauiProgram"/> on the MAUI
/// stand-in (stubs/Maui). One class: the stand-in's preferences are one store for the process.</summary>
public class AppTests
{
    [Fact]
    public async Task The_app_builds_from_its_configuration_and_every_registered_service_resolves()
    {
        // The stand-in builds with ValidateOnBuild: every registration's dependencies are checked here.
        var maui = MauiProgram.CreateMauiApp();

        // The base URL comes from the app's configuration, so this fails whenever the configured
        // API address changes.
        Assert.Equal("http://127.0.0.1:5080/", maui.Services.GetRequiredService<IConfiguration>()["ApiBaseUrl"]);
        Assert.IsType<NoOpAuthState>(maui.Services.GetRequiredService<IAuthState>());
        Assert.NotNull(maui.Services.GetRequiredService<App>());
        await using var scope = maui.Services.CreateAsyncScope();
        // Each listed interface must resolve to an implementation defined in the app assembly
        // itself, not to a library default. Resolving inside a scope lets scoped registrations be
        // built too.
        foreach (var type in new[] { typeof(IFormFactor), typeof(ILanguageProvider), typeof(IThemeProvider), typeof(IStorageBackend),
                     typeof(AuthenticationStateProvider), typeof(IExternalBrowser), typeof(ICameraPermissionRequest), typeof(IBmpFilePicker) })
        {
            Assert.Equal(typeof(App).Assembly, scope.ServiceProvider.GetRequiredService(type).GetType().Assembly);
        }
        // The API client is only checked to resolve, not for the assembly it comes from.
        Assert.NotNull(scope.ServiceProvider.GetRequiredService<ICyvidexApiClient>());
    }

    [Fact]
    public async Task A_join_link_stores_the_pending_invite_and_requests_the_join_page_other_links_are_ignored()
    {
        var maui = MauiProgram.CreateMauiApp();
        var app = maui.Services.GetRequiredService<App>();
        var invite = maui.Services.GetRequiredService<IPendingInviteService>();
        var navigation = maui.Services.GetRequiredService<IPendingNavigationService>();
        await invite.ClearAsync();

        // None of these is a join link with a token: one has a different first segment, one ends
        // right after join/ with an empty token, and one says invite instead of join.
        foreach (var other in new[] { "https://app.cyvidex.example/settings", "https://app.cyvidex.example/join/", "https://app.cyvidex.example/invite/abc" })
        {
            app.SendOnAppLinkRequestReceived(new Uri(other));
        }
        Assert.Null(await invite.GetAsync());
        Assert.Null(navigation.TakePending());

        // The token is percent-encoded. The stored invite is the decoded Tk/1, while the
        // navigation request keeps the encoded path, so the slash stays inside one route segment.
        app.SendOnAppLinkRequestReceived(new Uri("https://app.cyvidex.example/join/Tk%2F1"));
        Assert.Equal("Tk/1", await invite.GetAsync());
        Assert.Equal("/join/Tk%2F1", navigation.TakePending());
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(false, false)]
    public void Window_lifecycle_drives_the_foreground_sync_and_background_delivery_only_with_available_apple_health(bool available, bool delivery)
    {
        var maui = MauiProgram.CreateMauiApp();
        var scheduler = new RecordingScheduler();
        // DispatchProxy.Create yields an IAppleHealthClient whose every call lands in
        // AppleHealthDouble.Invoke. Casting through object reaches the double's own properties.
        var apple = DispatchProxy.Create<IAppleHealthClient, AppleHealthDouble>();
        ((AppleHealthDouble)(object)apple).Available = available;
        // CreateInstance takes the scheduler and the double as explicit arguments and fills App's
        // other constructor parameters from the container. CreateWindow(null) gives the window
        // whose lifecycle methods are called next.
        IWindow window = (Window)((IApplication)ActivatorUtilities.CreateInstance<App>(maui.Services, scheduler, apple)).CreateWindow(null);

        window.Created();
        // Background delivery is registered only when the client reports itself available; the
        // double records the registration as OnNewData.
        Assert.Equal(delivery, ((AppleHealthDouble)(object)apple).OnNewData is not null);
        ((AppleHealthDouble)(object)apple).OnNewData?.Invoke();
        window.Activated();
        window.Stopped();
        window.Resumed();

        // Expected order: the sync from the callback (only when delivery was enabled), then
        // Activated starts foreground syncing, Stopped stops it, and Resumed starts it again.
        Assert.Equal([.. delivery ? ["sync fullWindow=False"] : Array.Empty<string>(), "start", "stop", "start"], scheduler.Calls);

        // The registered device health client (the no-op one) is no Apple Health client: nothing is enabled.
        var plain = new RecordingScheduler();
        // With no explicit Apple Health client, App gets the registered device health client from
        // the container.
        IWindow other = (Window)((IApplication)ActivatorUtilities.CreateInstance<App>(maui.Services, plain)).CreateWindow(null);
        other.Created();
        Assert.IsNotAssignableFrom<IAppleHealthClient>(maui.Services.GetRequiredService<IDeviceHealthClient>());
        Assert.Empty(plain.Calls);
    }

    /// <summary>
    /// Records scheduler calls as strings in call order, so one assertion checks both which calls
    /// happened and their sequence.
    /// </summary>
    private sealed class RecordingScheduler : IHealthSyncScheduler
    {
        public List<string> Calls { get; } = [];

        public Task SyncNowAsync(bool fullWindow, CancellationToken ct = default)
        {
            Calls.Add($"sync fullWindow={fullWindow}");
            return Task.CompletedTask;
        }

        public void StartForeground() => Calls.Add("start");
        public void StopForeground() => Calls.Add("stop");
    }

    /// <summary>An Apple Health client that only answers whether it is available and records the background callback.</summary>
    public class AppleHealthDouble : DispatchProxy
    {
        public bool Available { get; set; }
        public Func<Task>? OnNewData { get; private set; }

        /// <summary>
        /// Dispatches on the interface member name; a property getter arrives as get_IsAvailable.
        /// Any other member throws, so the test fails if App calls anything else on the client.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            switch (targetMethod!.Name)
            {
                case "get_IsAvailable":
                    return Available;
                case nameof(IAppleHealthClient.EnableBackgroundDeliveryAsync):
                    // The first argument is the callback App hands over. It is stored, not run, so
                    // the test decides when new data arrives.
                    OnNewData = (Func<Task>)args![0]!;
                    return Task.CompletedTask;
                default:
                    throw new NotSupportedException(targetMethod.Name);
            }
        }
    }
}
