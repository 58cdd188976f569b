/*
 * Backs a MudBlazor dialog for picking one block type from a fixed list. Confirm closes the
 * cascaded dialog with the chosen type string as an Ok result, and Cancel dismisses it with no
 * result.
 */
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Components.Site;

public partial class AddBlockDialog
{
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = default!;
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;

    private static readonly string[] _palette = new[]
    {
        "Banner", "Features", "CustomerQuote", "ContactForm", "Map",
        "Team", "Courses", "Gallery", "Pricing", "Partner", "About", "Counter", "Discount",
    };

    /// <summary>
    /// Preselects the first palette entry, so confirming without a change returns Banner.
    /// </summary>
    private string _selected = "Banner";

    /// <summary>
    /// Builds the resource key from the type; for example, Map becomes BlockType_Map.
    /// </summary>
    private string TypeLabel(string type) => L["BlockType_" + type];

    private void Confirm() => Dialog.Close(DialogResult.Ok(_selected));
    private void Cancel() => Dialog.Cancel();
}
