namespace Cyvidex.App;

/// <summary>
/// Main page
/// </summary>
public partial class MainPage : global::Microsoft.Maui.Controls.ContentPage
{
    /// <summary>
    /// Create an instance of this page and update some of its
    /// properties.
    /// </summary>
    public MainPage()
    {
    	// Loads the content defined in this page's XAML.
    	InitializeComponent();
    
    }
}
