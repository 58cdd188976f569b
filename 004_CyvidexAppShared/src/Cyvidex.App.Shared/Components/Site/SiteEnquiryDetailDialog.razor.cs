/*
 * Renders a dialog that shows one form submission as "label: value" lines. It lists the submitter
 * details, the receipt time, each top-level field of the JSON payload, and the consent when given.
 * Line drops any line whose value is blank. The Done button closes the dialog through the cascaded
 * instance.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Site;

/// <summary>
/// Read-only view of one website enquiry: who sent it, when, the form fields and the consent.
/// </summary>
public class SiteEnquiryDetailDialog : ComponentBase
{
    /// <summary>
    /// Cascaded by the MudBlazor dialog host; when the component renders outside a dialog it stays
    /// null and Done does nothing.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance? Dialog { get; set; }
    [Parameter, EditorRequired] public SiteFormSubmissionDto? Submission { get; set; }
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<SiteEnquiries> L { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "DialogContent", (RenderFragment)RenderContent);
        builder.AddComponentParameter(2, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(0);
            actions.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Dialog?.Close()));
            actions.AddComponentParameter(2, "ChildContent", (RenderFragment)(text => text.AddContent(3, CL["Done"].Value)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        var s = Submission;
        // A null submission leaves the content empty, while the dialog and its Done button still
        // render.
        if (s is null) return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "enquiry-detail");
        Line(builder, 2, L["FormName"].Value, s.FormName);
        Line(builder, 3, L["SubmitterName"].Value, s.SubmitterName);
        Line(builder, 4, L["SubmitterEmail"].Value, s.SubmitterEmail);
        Line(builder, 5, L["SubmitterPhone"].Value, s.SubmitterPhone);
        // Shown in the local time of the machine rendering the component, using the current
        // culture's short date and time pattern "g".
        Line(builder, 6, L["ReceivedAt"].Value, s.CreatedAt.ToLocalTime().ToString("g"));
        foreach (var (name, value) in Fields(s.PayloadJson))
        {
            // Every payload field uses sequence 7, so Blazor matches these lines by position
            // between renders.
            Line(builder, 7, name, value);
        }
        if (s.ConsentGiven)
        {
            // The consent text wins over the consent time. ?? only replaces null, so an empty text
            // still wins, and Line then skips the entry.
            Line(builder, 8, L["Consent"].Value, s.ConsentText ?? s.ConsentAt?.ToLocalTime().ToString("g"));
        }
        builder.CloseElement();
    }

    private static void Line(RenderTreeBuilder builder, int seq, string label, string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return;
        builder.OpenComponent<MudText>(seq);
        // The offsets keep each line's parameter sequences apart: seq 2 uses 2, 102, 202 and 302.
        builder.AddComponentParameter(seq + 100, "Typo", Typo.body2);
        builder.AddComponentParameter(seq + 200, "Class", "mb-2");
        builder.AddComponentParameter(seq + 300, "ChildContent", (RenderFragment)(text =>
        {
            text.OpenElement(0, "strong");
            text.AddContent(1, label);
            text.CloseElement();
            text.AddContent(2, ": ");
            text.AddContent(3, value);
        }));
        builder.CloseComponent();
    }

    private static IEnumerable<(string Name, string? Value)> Fields(string? payloadJson)
    {
        if (string.IsNullOrWhiteSpace(payloadJson)) yield break;
        // C# allows no yield inside a try that has a catch, so the parse sits in its own try and
        // the iteration follows outside it.
        JsonElement root;
        try
        {
            root = JsonDocument.Parse(payloadJson).RootElement;
        }
        catch (JsonException)
        {
            yield break;
        }
        // A root that is an array or a scalar yields no fields.
        if (root.ValueKind != JsonValueKind.Object) yield break;
        foreach (var property in root.EnumerateObject())
        {
            // Strings yield their unquoted text and other kinds their JSON form;
            // {"msg":"Hi","age":30} yields ("msg", "Hi") and ("age", "30").
            yield return (property.Name, property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.ToString());
        }
    }
}
