/*
 * Edits the team members of one website as a Blazor component whose render tree is built by hand.
 * When WebsiteId changes, it copies the Team parameter into a private list of mutable records.
 * Each record becomes a card whose inputs write straight into that record. The card's Save button
 * creates or updates the member through the API, and its Delete button removes it either locally
 * or through the API. A per-record Saving flag stops a second request while one is running and
 * greys out both buttons.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.App.Shared.Services;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Components.Site;

public class TeamEditor : ComponentBase
{
    /// <summary>
    /// SVG path markup passed as the StartIcon value of the save, delete and add buttons.
    /// </summary>
    private const string SaveIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";

    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;

    [Parameter] public Guid WebsiteId { get; set; }
    [Parameter] public IReadOnlyList<EditorTeamMemberDto> Team { get; set; } = Array.Empty<EditorTeamMemberDto>();

    /// <summary>
    /// Working copies that the cards edit, rendered in list order. AddMember and DeleteMemberAsync
    /// change this list; MapFromTeam rebuilds it.
    /// </summary>
    private readonly List<TeamMemberEdit> _members = new();
    /// <summary>
    /// The website the working list was built for. OnParametersSet compares against it so that
    /// re-renders of the parent do not wipe unsaved edits.
    /// </summary>
    private Guid _loadedWebsiteId;

    /// <summary>
    /// Every card reuses sequence numbers 6 to 9 and no key is set. The renderer therefore matches
    /// cards by their position in _members, so removing a member shifts the later cards down one
    /// slot.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "team-editor");

        builder.OpenComponent<MudText>(2);
        builder.AddComponentParameter(3, "Typo", Typo.h6);
        builder.AddComponentParameter(4, "Class", "mb-4");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(title => title.AddContent(0, L["TeamMembers"].Value)));
        builder.CloseComponent();

        foreach (var member in _members)
        {
            builder.OpenComponent<MudCard>(6);
            builder.AddComponentParameter(7, "Class", "mb-4");
            builder.AddAttribute(8, "data-testid", "team-card");
            builder.AddComponentParameter(9, "ChildContent", RenderMemberCard(member));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudButton>(10);
        builder.AddComponentParameter(11, "Variant", Variant.Outlined);
        builder.AddComponentParameter(12, "StartIcon", AddIcon);
        builder.AddComponentParameter(13, "Size", Size.Small);
        builder.AddComponentParameter(14, "Class", "mt-2");
        builder.AddAttribute(15, "data-testid", "team-add");
        // AddMember only appends a blank record; the event callback then re-renders the component,
        // which shows the new card.
        builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddMember));
        builder.AddComponentParameter(17, "ChildContent", (RenderFragment)(label => label.AddContent(0, L["AddTeamMember"].Value)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// The fragment closes over one record, so every ValueChanged callback inside it writes into
    /// that record. Nothing reaches the API until Save is clicked.
    /// </summary>
    private RenderFragment RenderMemberCard(TeamMemberEdit member) => builder =>
    {
        builder.OpenComponent<MudCardContent>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudGrid>(0);
            content.AddComponentParameter(1, "Spacing", 2);
            content.AddComponentParameter(2, "ChildContent", (RenderFragment)(grid =>
            {
                // Only the first-name field gets a test id.
                grid.AddContent(0, RenderTextFieldItem(L["FirstName"].Value, member.Name, value => member.Name = value, "team-name"));
                grid.AddContent(1, RenderTextFieldItem(L["LastName"].Value, member.LastName, value => member.LastName = value));
                grid.AddContent(2, RenderTextFieldItem(L["Position"].Value, member.Position, value => member.Position = value));
                grid.AddContent(3, RenderTextFieldItem(L["ShortBio"].Value, member.ShortDescription, value => member.ShortDescription = value));

                grid.OpenComponent<MudItem>(4);
                grid.AddComponentParameter(5, "xs", 12);
                grid.AddComponentParameter(6, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MediaField>(0);
                    item.AddComponentParameter(1, "WebsiteId", WebsiteId);
                    item.AddComponentParameter(2, "Label", L["Photo"].Value);
                    item.AddComponentParameter(3, "Value", member.ImageMediaId);
                    // MapFromTeam turns a missing photo into Guid.Empty, and SaveMemberAsync turns
                    // Guid.Empty back into null before sending.
                    item.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<Guid>(this, value => member.ImageMediaId = value));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(7);
                grid.AddComponentParameter(8, "xs", 12);
                grid.AddComponentParameter(9, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudCheckBox<bool>>(0);
                    item.AddComponentParameter(1, "Label", L["Expert"].Value);
                    item.AddComponentParameter(2, "Color", Color.Primary);
                    item.AddComponentParameter(3, "Value", member.Expert);
                    item.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => member.Expert = value));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudCardActions>(2);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(0);
            actions.AddComponentParameter(1, "Color", Color.Primary);
            actions.AddComponentParameter(2, "Variant", Variant.Filled);
            actions.AddComponentParameter(3, "StartIcon", SaveIcon);
            // Both buttons are disabled while this record's request runs, and the save label
            // switches to the loading text.
            actions.AddComponentParameter(4, "Disabled", member.Saving);
            actions.AddAttribute(5, "data-testid", "team-save");
            // The lambda captures this card's record, so each card saves only its own member.
            actions.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SaveMemberAsync(member)));
            actions.AddComponentParameter(7, "ChildContent", (RenderFragment)(label => label.AddContent(0, member.Saving ? CL["Loading"].Value : CL["Save"].Value)));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(8);
            actions.AddComponentParameter(9, "Color", Color.Error);
            actions.AddComponentParameter(10, "Variant", Variant.Outlined);
            actions.AddComponentParameter(11, "StartIcon", DeleteIcon);
            actions.AddComponentParameter(12, "Disabled", member.Saving);
            actions.AddAttribute(13, "data-testid", "team-delete");
            actions.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteMemberAsync(member)));
            actions.AddComponentParameter(15, "ChildContent", (RenderFragment)(label => label.AddContent(0, CL["Delete"].Value)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Wraps one text field in a grid item that is full width on xs and half width from sm up.
    /// Sequence 3 is emitted only when a test id is given, which the renderer accepts because the
    /// sequence numbers stay in increasing order.
    /// </summary>
    private RenderFragment RenderTextFieldItem(string label, string? value, Action<string> setValue, string? testId = null) => builder =>
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", 6);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudTextField<string>>(0);
            item.AddComponentParameter(1, "Label", label);
            item.AddComponentParameter(2, "Variant", Variant.Outlined);
            if (testId is not null)
            {
                item.AddAttribute(3, "data-testid", testId);
            }
            item.AddComponentParameter(4, "Value", value);
            item.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Runs on every parameter update from the parent. The list is rebuilt only when WebsiteId
    /// differs from the one last loaded, so a new Team list for the same site is not picked up.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (WebsiteId == _loadedWebsiteId)
        {
            return;
        }

        _loadedWebsiteId = WebsiteId;
        MapFromTeam();
    }

    /// <summary>
    /// Discards all current working copies, including unsaved ones, and copies each DTO field by
    /// field. Saving starts as false.
    /// </summary>
    private void MapFromTeam()
    {
        _members.Clear();
        foreach (var member in Team)
        {
            _members.Add(new TeamMemberEdit
            {
                Id = member.Id,
                Name = member.Name,
                LastName = member.LastName,
                Position = member.Position,
                ShortDescription = member.ShortDescription,
                ImageMediaId = member.ImageMediaId ?? Guid.Empty,
                Expert = member.Expert,
                Order = member.Order
            });
        }
    }

    private void AddMember()
    {
        // Order is the count before adding: with three cards, the new one gets Order 3. An empty
        // Id marks the record as not yet created.
        _members.Add(new TeamMemberEdit { Id = Guid.Empty, Order = _members.Count });
    }

    private async Task SaveMemberAsync(TeamMemberEdit member)
    {
        // A request for this record is already running, so a second click is ignored.
        if (member.Saving)
        {
            return;
        }

        // Set before the first await, so the re-render that follows it shows the buttons disabled.
        member.Saving = true;
        try
        {
            // The request takes the field values as they are at the moment of the click.
            var request = new UpsertTeamMemberRequest(
                Name: member.Name,
                LastName: member.LastName,
                Position: member.Position,
                ShortDescription: member.ShortDescription,
                ImageMediaId: member.ImageMediaId == Guid.Empty ? null : member.ImageMediaId,
                Expert: member.Expert,
                Order: member.Order);

            // The first save creates the member. Storing the returned id makes later saves of the
            // same card take the update branch instead of creating a duplicate.
            if (member.Id == Guid.Empty)
            {
                var created = await Api.CreateSiteTeamMemberAsync(WebsiteId, request);
                member.Id = created;
            }
            else
            {
                await Api.UpdateSiteTeamMemberAsync(WebsiteId, member.Id, request);
            }

            Snackbar.Add(CL["Updated"], Severity.Success);
        }
        catch
        {
            // Any exception from building the request or from either API call ends up here. The
            // record and its edits stay in the list, so the user can retry.
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            // Runs on success and on failure, so the buttons are always re-enabled.
            member.Saving = false;
        }
    }

    private async Task DeleteMemberAsync(TeamMemberEdit member)
    {
        if (member.Saving)
        {
            return;
        }

        // A record that was never created exists only in the list, so it is dropped without an API
        // call.
        if (member.Id == Guid.Empty)
        {
            _members.Remove(member);
            return;
        }

        // Saving is not reset on success because the record leaves the list. It is reset in the
        // catch so the card becomes usable again.
        member.Saving = true;
        try
        {
            await Api.DeleteSiteTeamMemberAsync(WebsiteId, member.Id);
            // Removal happens only after the API call succeeds, so a failed delete leaves the card
            // in place.
            _members.Remove(member);
            Snackbar.Add(CL["Deleted"], Severity.Success);
        }
        catch
        {
            member.Saving = false;
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
    }

    /// <summary>
    /// Mutable form state for one card. Saving is local UI state and is not part of the request.
    /// </summary>
    private sealed class TeamMemberEdit
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
        public string? LastName { get; set; }
        public string? Position { get; set; }
        public string? ShortDescription { get; set; }
        /// <summary>
        /// Not nullable, unlike the DTO and request fields, so Guid.Empty stands for no photo
        /// inside this component.
        /// </summary>
        public Guid ImageMediaId { get; set; }
        public bool Expert { get; set; }
        /// <summary>
        /// Sent back unchanged on save; nothing in this component reorders members.
        /// </summary>
        public int Order { get; set; }
        public bool Saving { get; set; }
    }
}
