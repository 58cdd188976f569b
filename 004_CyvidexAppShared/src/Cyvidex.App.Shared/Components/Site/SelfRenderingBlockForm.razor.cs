/*
 * Renders an editor for a self-rendering block by building its render tree in code: a localized
 * hint chosen by Kind, an optional button that links to team management, an enabled checkbox and a
 * save button. OnParametersSet copies the block's Id, Content and IsEnabled into private fields
 * only when a block with a different id arrives, so the parent re-rendering does not reset the
 * checkbox. SaveAsync passes the stored content back unchanged, together with the current flag,
 * through OnSave. While the parent's callback runs, the _saving flag disables the button and turns
 * away a second save.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System.Collections.Generic;
using System.Text.Json;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Components.Site;

/// <summary>
/// Editor for self-rendering blocks. A single save action hands the block's
/// `IsEnabled` flag and its unchanged content payload to the parent.
/// </summary>
public class SelfRenderingBlockForm : ComponentBase
{
	[Inject]
	private IStringLocalizer<Common> CL { get; set; } = null!;

	[Inject]
	private IStringLocalizer<SiteEditor> L { get; set; } = null!;

	/// <summary>The existing block to edit.</summary>
	[Parameter, EditorRequired]
	public EditorBlockDto Block { get; set; } = null!;

	/// <summary>The owning website's id.</summary>
	[Parameter]
	public Guid WebsiteId { get; set; }

	/// <summary>Which self-rendering block type this form edits.</summary>
	[Parameter, EditorRequired]
	public SelfRenderingBlockKind Kind { get; set; } = SelfRenderingBlockKind.Team;

	/// <summary>Invoked with the typed patch when the admin saves.</summary>
	[Parameter]
	public EventCallback<UpdateBlockRequest> OnSave { get; set; }

	/// <summary>Invoked when the admin picks "Manage in Team tab" (Team flavor only).</summary>
	[Parameter]
	public EventCallback OnManageTeam { get; set; }

	/// <summary>
	/// The link shows only for the Team and TeamList kinds, and only when the parent has bound
	/// OnManageTeam; any other kind yields false without checking the callback.
	/// </summary>
	private bool ShowManageTeamLink => Kind is SelfRenderingBlockKind.Team or SelfRenderingBlockKind.TeamList
		? OnManageTeam.HasDelegate
		: false;

	/// <summary>
	/// Serves as the paper's data-testid and as the prefix of the save button's id; for example,
	/// Pricing gives "pricing-block-form" and "pricing-block-form-save". Kinds not listed fall back
	/// to the generic id.
	/// </summary>
	private string FormTestId => Kind switch
	{
		SelfRenderingBlockKind.Team => "team-block-form",
		SelfRenderingBlockKind.TeamList => "teamlist-block-form",
		SelfRenderingBlockKind.Pricing => "pricing-block-form",
		SelfRenderingBlockKind.Courses => "courses-block-form",
		SelfRenderingBlockKind.Scheduler => "scheduler-block-form",
		SelfRenderingBlockKind.Contact => "contact-block-form",
		SelfRenderingBlockKind.ContactDetails => "contactdetails-block-form",
		SelfRenderingBlockKind.BlogList => "bloglist-block-form",
		SelfRenderingBlockKind.BlogPost => "blogpost-block-form",
		SelfRenderingBlockKind.BlogPostList => "blogpostlist-block-form",
		SelfRenderingBlockKind.BlogSidebar => "blogsidebar-block-form",
		SelfRenderingBlockKind.CourseDetail => "coursedetail-block-form",
		SelfRenderingBlockKind.TeamMemberDetails => "teammemberdetails-block-form",
		SelfRenderingBlockKind.DayPassCheckout => "daypasscheckout-block-form",
		SelfRenderingBlockKind.DayPassComplete => "daypasscomplete-block-form",
		SelfRenderingBlockKind.DayPassCancel => "daypasscancel-block-form",
		SelfRenderingBlockKind.PurchaseComplete => "purchasecomplete-block-form",
		SelfRenderingBlockKind.PurchaseCancel => "purchasecancel-block-form",
		_ => "self-rendering-block-form",
	};

	private string SaveTestId => FormTestId + "-save";

	/// <summary>
	/// Hints come from the SiteEditor resources; a kind not listed here gets an empty string, so
	/// the info alert renders with no text.
	/// </summary>
	private string HintText => Kind switch
	{
		SelfRenderingBlockKind.Team => L["SelfRenderingHint_Team"],
		SelfRenderingBlockKind.TeamList => L["SelfRenderingHint_TeamList"],
		SelfRenderingBlockKind.Pricing => L["SelfRenderingHint_Pricing"],
		SelfRenderingBlockKind.Courses => L["SelfRenderingHint_Courses"],
		SelfRenderingBlockKind.Scheduler => L["SelfRenderingHint_Scheduler"],
		SelfRenderingBlockKind.Contact => L["SelfRenderingHint_Contact"],
		SelfRenderingBlockKind.ContactDetails => L["SelfRenderingHint_ContactDetails"],
		SelfRenderingBlockKind.BlogList => L["SelfRenderingHint_BlogList"],
		SelfRenderingBlockKind.BlogPost => L["SelfRenderingHint_BlogPost"],
		SelfRenderingBlockKind.BlogPostList => L["SelfRenderingHint_BlogPostList"],
		SelfRenderingBlockKind.BlogSidebar => L["SelfRenderingHint_BlogSidebar"],
		SelfRenderingBlockKind.CourseDetail => L["SelfRenderingHint_CourseDetail"],
		SelfRenderingBlockKind.TeamMemberDetails => L["SelfRenderingHint_TeamMemberDetails"],
		SelfRenderingBlockKind.DayPassCheckout => L["SelfRenderingHint_DayPassCheckout"],
		SelfRenderingBlockKind.DayPassComplete => L["SelfRenderingHint_DayPassComplete"],
		SelfRenderingBlockKind.DayPassCancel => L["SelfRenderingHint_DayPassCancel"],
		SelfRenderingBlockKind.PurchaseComplete => L["SelfRenderingHint_PurchaseComplete"],
		SelfRenderingBlockKind.PurchaseCancel => L["SelfRenderingHint_PurchaseCancel"],
		_ => "",
	};

	/// <summary>
	/// Local copy of the checkbox state; the parent sees it only when SaveAsync passes it through
	/// OnSave.
	/// </summary>
	private bool _isEnabled;
	private bool _saving;
	/// <summary>
	/// Records which block seeded the fields, so OnParametersSet can tell a new block from a
	/// re-render of the same one.
	/// </summary>
	private Guid _loadedBlockId;
	/// <summary>
	/// Holds the block's content exactly as received, so a save never alters it.
	/// </summary>
	private JsonElement? _loadedContent;

	/// <summary>
	/// Sequence numbers are fixed literals; the conditional team button keeps its own range
	/// (12–19), so the diff stays aligned whether or not it renders.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudPaper>(0);
		builder.AddComponentParameter(1, "Class", "pa-5");
		builder.AddComponentParameter(2, "Elevation", 2);
		builder.AddComponentParameter(3, "Style", "border-radius:16px;");
		builder.AddComponentParameter(4, "data-testid", FormTestId);
		builder.AddAttribute(5, "ChildContent", (RenderFragment)(paper =>
		{
			paper.OpenComponent<MudAlert>(6);
			paper.AddComponentParameter(7, "Severity", Severity.Info);
			paper.AddComponentParameter(8, "Class", "mb-4");
			paper.AddComponentParameter(9, "data-testid", "self-rendering-hint");
			paper.AddAttribute(10, "ChildContent", (RenderFragment)(alert => alert.AddContent(11, HintText)));
			paper.CloseComponent();

			if (ShowManageTeamLink)
			{
				paper.OpenComponent<MudButton>(12);
				paper.AddComponentParameter(13, "Variant", Variant.Outlined);
				paper.AddComponentParameter(14, "StartIcon", Icons.Material.Filled.People);
				paper.AddComponentParameter(15, "Class", "mb-4");
				paper.AddComponentParameter(16, "data-testid", "self-rendering-manage-team");
				paper.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnManageTeam.InvokeAsync()));
				paper.AddAttribute(18, "ChildContent", (RenderFragment)(button => button.AddContent(19, L["ManageInTeamTab"].Value)));
				paper.CloseComponent();
			}

			paper.OpenComponent<MudDivider>(20);
			paper.AddComponentParameter(21, "Class", "mb-4");
			paper.CloseComponent();

			paper.OpenComponent<MudCheckBox<bool>>(22);
			paper.AddComponentParameter(23, "Label", L["IsEnabled"].Value);
			paper.AddComponentParameter(24, "Color", Color.Primary);
			paper.AddComponentParameter(25, "Class", "mb-4");
			paper.AddComponentParameter(26, "Value", _isEnabled);
			// Only updates the field; because the callback is created with this as receiver, the
			// component re-renders after the change.
			paper.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _isEnabled = value));
			paper.CloseComponent();

			paper.OpenComponent<MudButton>(28);
			paper.AddComponentParameter(29, "Color", Color.Primary);
			paper.AddComponentParameter(30, "Variant", Variant.Filled);
			paper.AddComponentParameter(31, "StartIcon", Icons.Material.Filled.Save);
			paper.AddComponentParameter(32, "Disabled", _saving);
			paper.AddComponentParameter(33, "data-testid", SaveTestId);
			// Binding SaveAsync through EventCallback re-renders the component after the save
			// completes, so the Disabled state and the label update.
			paper.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
			// The label switches to the shared "Loading" text while a save is in progress.
			paper.AddAttribute(35, "ChildContent", (RenderFragment)(button => button.AddContent(36, _saving ? CL["Loading"].Value : CL["Save"].Value)));
			paper.CloseComponent();
		}));
		builder.CloseComponent();
	}

	protected override void OnParametersSet()
	{
		// A null block is ignored, and the same id keeps the user's unsaved checkbox change
		// instead of reloading it from the parameter.
		if (Block is null || Block.Id == _loadedBlockId)
		{
			return;
		}

		_loadedBlockId = Block.Id;
		_loadedContent = Block.Content;
		_isEnabled = Block.IsEnabled;
	}

	private async Task SaveAsync()
	{
		// Stops a second save from starting while an earlier OnSave call is still awaited.
		if (_saving)
		{
			return;
		}

		_saving = true;
		try
		{
			// When the block has no content, an empty JSON object {} is sent, built from an empty
			// dictionary.
			JsonElement content = _loadedContent ?? JsonSerializer.SerializeToElement(new Dictionary<string, string?>());

			// Awaits the parent's handler, so _saving stays true until the parent's work finishes.
			await OnSave.InvokeAsync(new UpdateBlockRequest(content, _isEnabled));
		}
		finally
		{
			// Resets in finally, so the button is enabled again even if the parent's callback
			// throws; the exception still propagates.
			_saving = false;
		}
	}
}
