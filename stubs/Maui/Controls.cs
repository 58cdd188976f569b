// Stand-in for Microsoft.Maui.Controls (Application, Window, pages), not the real MAUI: no UI is made. The platform's
// part (creating the window, raising its lifecycle, delivering app links) is done through the same core interfaces
// MAUI's platform code uses (IApplication.CreateWindow, IWindow.Created() ..., Application.SendOnAppLinkRequestReceived).
namespace Microsoft.Maui
{
    /// <summary>What the platform hands to window creation (unused by the app).</summary>
    public interface IActivationState;

    /// <summary>The application as the platform sees it.</summary>
    public interface IApplication
    {
        IWindow CreateWindow(IActivationState? activationState);
    }

    /// <summary>A window as the platform sees it: the platform reports its lifecycle through these.</summary>
    public interface IWindow
    {
        void Created();
        void Activated();
        void Stopped();
        void Resumed();
        void Destroying();
    }
}

namespace Microsoft.Maui.Controls
{
    public class Application : IApplication
    {
        /// <summary>Stands in for the method MAUI generates from App.xaml (its resources are empty).</summary>
        protected void InitializeComponent() { }

        protected virtual Window CreateWindow(IActivationState? activationState)
            => throw new NotImplementedException("The app creates its window.");

        protected virtual void OnAppLinkRequestReceived(Uri uri) { }

        /// <summary>The platform delivers a link the app is registered for.</summary>
        public void SendOnAppLinkRequestReceived(Uri uri) => OnAppLinkRequestReceived(uri);

        IWindow IApplication.CreateWindow(IActivationState? activationState) => CreateWindow(activationState);
    }

    public class Window(Page page) : IWindow
    {
        public string? Title { get; set; }
        public Page Page { get; set; } = page;

        public event EventHandler? Created;
        public event EventHandler? Activated;
        public event EventHandler? Stopped;
        public event EventHandler? Resumed;
        public event EventHandler? Destroying;

        void IWindow.Created() => Created?.Invoke(this, EventArgs.Empty);
        void IWindow.Activated() => Activated?.Invoke(this, EventArgs.Empty);
        void IWindow.Stopped() => Stopped?.Invoke(this, EventArgs.Empty);
        void IWindow.Resumed() => Resumed?.Invoke(this, EventArgs.Empty);
        void IWindow.Destroying() => Destroying?.Invoke(this, EventArgs.Empty);
    }

    public class Page;

    public class ContentPage : Page
    {
        /// <summary>Stands in for the method MAUI generates from the page's XAML; nothing is rendered here.</summary>
        protected void InitializeComponent() { }
    }
}
