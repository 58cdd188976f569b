// Stand-in for Microsoft.Maui.Hosting (MauiApp, MauiAppBuilder, fonts) and AddMauiBlazorWebView, not the real MAUI:
// the builder is a service collection (with logging and the builder's configuration registered, as MAUI's is) and a
// configuration; fonts are only recorded; AddMauiBlazorWebView adds the real (platform-neutral) BlazorWebView services,
// with the navigation manager at MAUI's app origin since no web view attaches one.
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui.Hosting
{
    public sealed class MauiApp
    {
        private MauiApp(IServiceProvider services) => Services = services;

        public IServiceProvider Services { get; }

        public static MauiAppBuilder CreateBuilder() => new();

        internal static MauiApp Create(IServiceProvider services) => new(services);
    }

    public sealed class MauiAppBuilder
    {
        internal MauiAppBuilder()
        {
            Services.AddSingleton<IConfiguration>(Configuration);
            Services.AddLogging();
        }

        public IServiceCollection Services { get; } = new ServiceCollection();
        public ConfigurationManager Configuration { get; } = new();

        internal FontCollection Fonts { get; } = new();

        public MauiAppBuilder ConfigureFonts(Action<IFontCollection> configureDelegate)
        {
            configureDelegate(Fonts);
            return this;
        }

        /// <summary>Builds the services, checking every registration can be made (a missing dependency fails here).</summary>
        public MauiApp Build() => MauiApp.Create(Services.BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true }));
    }

    public interface IFontCollection
    {
        IFontCollection AddFont(string filename, string? alias = null);
    }

    internal sealed class FontCollection : List<(string File, string? Alias)>, IFontCollection
    {
        public IFontCollection AddFont(string filename, string? alias = null)
        {
            Add((filename, alias));
            return this;
        }
    }
}

namespace Microsoft.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Registers the app class (and it as the <see cref="Application"/>), as MAUI does.</summary>
        public static MauiAppBuilder UseMauiApp<TApp>(this MauiAppBuilder builder) where TApp : Application
        {
            builder.Services.TryAddSingleton<TApp>();
            builder.Services.TryAddSingleton<Application>(sp => sp.GetRequiredService<TApp>());
            return builder;
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        /// <summary>The BlazorWebView's services, as MAUI adds them (the real Microsoft.AspNetCore.Components.WebView ones;
        /// with no web view attached, JS calls fail), with a navigation manager already at MAUI's app origin.</summary>
        public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
        {
            services.AddBlazorWebView();
            services.Replace(ServiceDescriptor.Scoped<NavigationManager, AppNavigationManager>());
            return services;
        }

        /// <summary>Records where the app navigates; there is no web view to show it.</summary>
        private sealed class AppNavigationManager : NavigationManager
        {
            public AppNavigationManager() => Initialize("https://0.0.0.0/", "https://0.0.0.0/");

            protected override void NavigateToCore(string uri, NavigationOptions options)
                => Uri = ToAbsoluteUri(uri).ToString();
        }
    }
}
