/*
 * Handles incoming app links and window lifecycle events for the MAUI app. A link whose path is
 * /join/{token} is parsed, the token is saved as the pending invite, and navigation to the Join
 * route is requested. CreateWindow builds the single main window and subscribes the lifecycle
 * handlers: creation turns on Apple Health background delivery when available, activation and
 * resumption start foreground health sync, and stopping halts it and flushes Sentry. Every handler
 * works only through the services injected into the constructor.
 */
using Microsoft.Extensions.Logging;

namespace Cyvidex.App;

/// <summary>
/// Provides application-specific behavior to supplement the default Application class.
/// </summary>
public partial class App : global::Microsoft.Maui.Controls.Application
{
    private readonly global::Microsoft.Extensions.Logging.ILogger<global::Cyvidex.App.App> _logger;
    private readonly global::Cyvidex.App.Shared.Services.IPendingInviteService _pendingInvite;
    private readonly global::Cyvidex.App.Shared.Services.IPendingNavigationService _pendingNav;
    private readonly global::Cyvidex.App.Shared.Services.IHealthSyncScheduler _healthSync;
    private readonly global::Cyvidex.DeviceHealth.IDeviceHealthClient _deviceHealth;

    /// <summary>
    /// Services arrive through dependency injection and are stored before InitializeComponent runs.
    /// </summary>
    public App(
        global::Microsoft.Extensions.Logging.ILogger<global::Cyvidex.App.App> logger,
        global::Cyvidex.App.Shared.Services.IPendingInviteService pendingInvite,
        global::Cyvidex.App.Shared.Services.IPendingNavigationService pendingNav,
        global::Cyvidex.App.Shared.Services.IHealthSyncScheduler healthSync,
        global::Cyvidex.DeviceHealth.IDeviceHealthClient deviceHealth)
    {
    	_logger = logger;
    	_pendingInvite = pendingInvite;
    	_pendingNav = pendingNav;
    	_healthSync = healthSync;
    	_deviceHealth = deviceHealth;
    	InitializeComponent();
    }

    /// <summary>
    /// Fires when the OS hands us a URL we registered for. A /join/{token} link
    /// stores the token as the pending invite and opens the Join page.
    /// </summary>
    protected override void OnAppLinkRequestReceived(global::System.Uri uri)
    {
        base.OnAppLinkRequestReceived(uri);
        try
        {
        	// Links that are not join links are ignored without logging.
        	if (!TryExtractJoinToken(uri, out var token))
        	{
        		return;
        	}
        	_logger.LogInformation("AppLink: received join token host={Host}", uri.Host);
        
        	// The token is stored before navigation is requested, and the route escapes it again,
        	// so a decoded token "a b" becomes "/join/a%20b".
        	_pendingInvite.SetAsync(token, global::System.Threading.CancellationToken.None);
        	_pendingNav.Request($"/join/{(global::System.Uri.EscapeDataString(token))}");
        }
        catch (global::System.Exception ex)
        {
        	// The null-conditional guards a null uri, whose AbsolutePath access throws inside the
        	// try and is logged here instead of escaping.
        	_logger.LogWarning(ex, "AppLink: failed to handle link host={Host}", uri?.Host);
        }
    }

    /// <summary>
    /// Extracts the token from a path of the form /join/{token}.
    /// </summary>
    private static bool TryExtractJoinToken(global::System.Uri uri, out string token)
    {
        token = string.Empty;
        // Empty entries are dropped, so the path "/join/abc/extra" splits into
        // ["join","abc","extra"] and gives token "abc" with later segments ignored, while "/join/"
        // gives ["join"] and fails.
        var segments = uri.AbsolutePath.Split('/', global::System.StringSplitOptions.RemoveEmptyEntries);
        if (segments.Length < 2)
        {
            return false;
        }
        
        // The comparison is case-insensitive, so "/JOIN/abc" is accepted.
        if (!string.Equals(segments[0], "join", global::System.StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        
        // The segment is percent-decoded first, so a segment of "%20" decodes to a space and is
        // rejected as whitespace.
        token = global::System.Uri.UnescapeDataString(segments[1]);
        return !string.IsNullOrWhiteSpace(token);
    }

    protected override global::Microsoft.Maui.Controls.Window CreateWindow(global::Microsoft.Maui.IActivationState? activationState)
    {
    	var window = new global::Microsoft.Maui.Controls.Window(new global::Cyvidex.App.MainPage()) { Title = "Cyvidex.App" };
    	// Handlers are attached to each window this method creates.
    	window.Activated += OnWindowActivated;
    
    	window.Stopped += OnWindowStopped;
    
    	window.Resumed += OnWindowResumed;
    
    	window.Created += OnWindowCreated;
    
    	window.Destroying += OnWindowDestroying;
    
    	return window;
    }

    private void OnWindowCreated(object? sender, global::System.EventArgs e)
    {
    	_logger.LogInformation("MAUI window created");
    	global::Sentry.SentrySdk.AddBreadcrumb("MAUI window created", "lifecycle");
    
    	// Registers the background-delivery handler when Apple Health is available.
    	if (_deviceHealth is global::Cyvidex.DeviceHealth.IAppleHealthClient apple && apple.IsAvailable)
    	{
    		// Background deliveries trigger an incremental sync rather than a full-window one.
    		apple.EnableBackgroundDeliveryAsync(
    			() => _healthSync.SyncNowAsync(fullWindow: false),
    			global::System.Threading.CancellationToken.None);
    	}
    }

    private void OnWindowActivated(object? sender, global::System.EventArgs e)
    {
    	_logger.LogInformation("MAUI window activated (foreground)");
    	global::Sentry.SentrySdk.AddBreadcrumb("MAUI window activated", "lifecycle");
    	// App returned to the foreground — resume the foreground health sync.
    	_healthSync.StartForeground();
    }

    private void OnWindowResumed(object sender, global::System.EventArgs e)
    {
    	_logger.LogInformation("MAUI window resumed");
    	global::Sentry.SentrySdk.AddBreadcrumb("MAUI window resumed", "lifecycle");
    	// Resuming also restarts foreground sync, matching the Activated handler.
    	_healthSync.StartForeground();
    }

    private void OnWindowStopped(object? sender, global::System.EventArgs e)
    {
    	_logger.LogInformation("MAUI window stopped (background)");
    	global::Sentry.SentrySdk.AddBreadcrumb("MAUI window stopped", "lifecycle");
    
    	// App went to the background — stop the foreground health sync.
    	_healthSync.StopForeground();
    
    	try
    	{
    		// The flush blocks the lifecycle thread for up to two seconds before the app
    		// backgrounds, and any exception is swallowed so stopping never fails.
    		global::Sentry.SentrySdk.FlushAsync(global::System.TimeSpan.FromSeconds(2)).GetAwaiter().GetResult();
    	}
    	catch { }
    }

    private void OnWindowDestroying(object? sender, global::System.EventArgs e)
    {
    	_logger.LogInformation("MAUI window destroying");
    	global::Sentry.SentrySdk.AddBreadcrumb("MAUI window destroying", "lifecycle");
    }
}
