/*
 * Shows a MudBlazor dialog that builds one input per field descriptor and returns the edited
 * values as a JSON object. OnInitialized seeds `_values` before the first render, taking each
 * value from `CurrentConfig` or the field's default. BuildRenderTree binds every input to that
 * dictionary through a Value/ValueChanged pair. Save reads the dictionary back, drops blank
 * entries and closes the cascaded dialog with the result, while Cancel closes it with no result.
 */
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Resources;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard
{
    public class WidgetConfigDialog : ComponentBase
    {
        [CascadingParameter] private MudBlazor.IMudDialogInstance Dialog { get; set; }

        [Parameter, EditorRequired]
        public IReadOnlyList<WidgetConfigFieldDto> Fields { get; set; } = System.Array.Empty<WidgetConfigFieldDto>();

        [Parameter]
        public JsonElement? CurrentConfig { get; set; }

        [Inject] private IStringLocalizer<Common> CL { get; set; }

        /// <summary>
        /// Holds the current text for each field key. The indexer reads in BuildRenderTree depend
        /// on OnInitialized having added every key in `Fields`. If keys are duplicated, they share
        /// one entry.
        /// </summary>
        private readonly Dictionary<string, string> _values = new();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                foreach (var field in Fields)
                {
                    // A drop-down is rendered only when Type is exactly "Select". Any other Type,
                    // including null, renders a text field.
                    if (field.Type == "Select")
                    {
                        content.OpenComponent<MudSelect<string>>(2);
                        content.AddComponentParameter(3, "Label", field.Label);
                        content.AddComponentParameter(4, "Dense", true);
                        content.AddComponentParameter(5, "Class", "mb-2");
                        content.AddComponentParameter(6, "data-testid", "cfg-" + field.Key);
                        content.AddComponentParameter(7, "Value", _values[field.Key]);
                        // Writes the chosen value back into `_values`. The foreach variable is
                        // captured once per iteration, so each callback updates its own field's
                        // key.
                        content.AddComponentParameter(8, "ValueChanged",
                            EventCallback.Factory.Create<string>(this, value => { _values[field.Key] = value; }));
                        content.AddAttribute(9, "ChildContent", (RenderFragment)(items =>
                        {
                            // Null Options renders a select with no items instead of throwing.
                            foreach (var option in field.Options ?? new List<WidgetConfigOptionDto>())
                            {
                                items.OpenComponent<MudSelectItem<string>>(10);
                                items.AddComponentParameter(11, "Value", option.Value);
                                items.AddComponentParameter(12, "ChildContent",
                                    (RenderFragment)(label => label.AddContent(13, option.Label)));
                                items.CloseComponent();
                            }
                        }));
                        content.CloseComponent();
                    }
                    else
                    {
                        content.OpenComponent<MudTextField<string>>(14);
                        content.AddComponentParameter(15, "Label", field.Label);
                        // Limits typed text to 60 characters.
                        content.AddComponentParameter(16, "MaxLength", 60);
                        content.AddComponentParameter(17, "Class", "mb-2");
                        content.AddComponentParameter(18, "data-testid", "cfg-" + field.Key);
                        content.AddComponentParameter(19, "Value", _values[field.Key]);
                        content.AddComponentParameter(20, "ValueChanged",
                            EventCallback.Factory.Create<string>(this, value => { _values[field.Key] = value; }));
                        content.CloseComponent();
                    }
                }
            }));
            builder.AddAttribute(21, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(22);
                actions.AddComponentParameter(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddComponentParameter(24, "data-testid", "cfg-cancel");
                actions.AddAttribute(25, "ChildContent", (RenderFragment)(text => text.AddContent(26, (string)CL["Cancel"])));
                actions.CloseComponent();
                // Adds literal whitespace between the two buttons.
                actions.AddMarkupContent(27, "\r\n        ");
                actions.OpenComponent<MudButton>(28);
                actions.AddComponentParameter(29, "Color", Color.Primary);
                actions.AddComponentParameter(30, "Variant", Variant.Filled);
                actions.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                actions.AddComponentParameter(32, "data-testid", "cfg-save");
                actions.AddAttribute(33, "ChildContent", (RenderFragment)(text => text.AddContent(34, (string)CL["Save"])));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            foreach (var field in Fields)
            {
                string current = null;
                // A stored value is used only when `CurrentConfig` is a JSON object whose property
                // for this key is a string. For example, with Default "30d", the config
                // {"period":"7d"} yields "7d", {"period":7} yields "30d", and a missing property
                // with no default yields "".
                if (CurrentConfig is { ValueKind: JsonValueKind.Object } cfg &&
                    cfg.TryGetProperty(field.Key, out var prop) &&
                    prop.ValueKind == JsonValueKind.String)
                {
                    current = prop.GetString();
                }
                _values[field.Key] = current ?? field.Default ?? string.Empty;
            }
        }

        private void Cancel() => Dialog.Cancel();

        /// <summary>
        /// Builds the result from `Fields` rather than from `_values`, so only keys of declared
        /// fields can appear in the output.
        /// </summary>
        private void Save()
        {
            var result = new Dictionary<string, string>();
            foreach (var field in Fields)
            {
                // TryGetValue treats a key absent from `_values` as empty.
                var raw = _values.TryGetValue(field.Key, out var v) ? v : string.Empty;
                if (field.Type == "Select")
                {
                    // Select values are kept exactly as chosen, but only when not empty or
                    // whitespace.
                    if (!string.IsNullOrWhiteSpace(raw))
                        result[field.Key] = raw;
                }
                else
                {
                    // Text values are trimmed, so "  abc " is saved as "abc". Whitespace-only
                    // input leaves out that property entirely, unlike an empty string.
                    if (!string.IsNullOrWhiteSpace(raw))
                        result[field.Key] = raw.Trim();
                }
            }
            // The string dictionary serializes to a JSON object element with one string property
            // per kept field, and it is returned as the dialog's Ok data.
            Dialog.Close(DialogResult.Ok(JsonSerializer.SerializeToElement(result)));
        }
    }
}
