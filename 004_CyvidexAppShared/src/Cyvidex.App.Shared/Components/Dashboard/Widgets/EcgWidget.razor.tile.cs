/*
 * Draws the ECG card from _latest. With a reading it shows a MudBlazor card holding an icon and
 * label row, the classification as a heading, the average heart rate when present, and the
 * recording time; with no reading it shows an empty-state card with the same icon, title and
 * color. The render code reads only _latest, so each refresh that calls StateHasChanged redraws
 * from whatever reading is kept there.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

public partial class EcgWidget
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {

        // The two branches use separate sequence ranges (0–36 with a reading, 37–41 without), so
        // Blazor's diff treats a switch between them as replacing one card with the other rather
        // than patching matched frames.
        if (_latest is { } reading)
        {
            {
                // The sequence number passed to each builder call must stay fixed for its position
                // across renders; renumbering would make Blazor's diff pair up the wrong frames
                // between renders.
                __builder.OpenComponent<MudBlazor.MudCard>(0);
                __builder.AddComponentParameter(1, "Class", (object)"x-elevated x-lift h-100");
                __builder.AddComponentParameter(2, "Elevation", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(0));
                __builder.AddComponentParameter(3, "Style", (object)"border-radius:20px;");
                // The data-testid widget-ecg marks this filled card, while the empty branch passes
                // TestKey ecg instead.
                __builder.AddComponentParameter(4, "data-testid", (object)"widget-ecg");
                __builder.AddAttribute(5, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    __builder2.OpenComponent<MudBlazor.MudCardContent>(6);
                    __builder2.AddAttribute(7, "ChildContent", (RenderFragment)((__builder3) =>
                    {
                        {
                            __builder3.OpenElement(8, "div");
                            __builder3.AddAttribute(9, "class", "d-flex align-center gap-2 mb-2");
                            __builder3.OpenComponent<MudBlazor.MudIcon>(10);
                            // Icon takes inline SVG markup as a plain string; the same string is
                            // repeated in the empty branch, so a change to one should be matched
                            // in the other.
                            __builder3.AddComponentParameter(11, "Icon", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M15.11,12.45L14,10.24l-3.11,6.21C10.73,16.79,10.38,17,10,17s-0.73-0.21-0.89-0.55L7.38,13H2v5c0,1.1,0.9,2,2,2h16 c1.1,0,2-0.9,2-2v-5h-6C15.62,13,15.27,12.79,15.11,12.45z\"/><path d=\"M20,4H4C2.9,4,2,4.9,2,6v5h6c0.38,0,0.73,0.21,0.89,0.55L10,13.76l3.11-6.21c0.34-0.68,1.45-0.68,1.79,0L16.62,11H22V6 C22,4.9,21.1,4,20,4z\"/></g></g>"));
                            __builder3.AddComponentParameter(12, "Color", Color.Error);
                            __builder3.CloseComponent();
                            // Whitespace text between elements keeps the spacing of the rendered
                            // HTML.
                            __builder3.AddMarkupContent(13, "\r\n                ");
                            __builder3.OpenComponent<MudBlazor.MudText>(14);
                            __builder3.AddComponentParameter(15, "Typo", Typo.subtitle2);
                            __builder3.AddComponentParameter(16, "Style", (object)"opacity:.72;");
                            __builder3.AddAttribute(17, "ChildContent", (RenderFragment)((__builder4) =>
                            {
                                __builder4.AddContent(18, "ECG");
                            }
                            ));
                            __builder3.CloseComponent();
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(19, "\r\n            ");
                            __builder3.OpenComponent<MudBlazor.MudText>(20);
                            __builder3.AddComponentParameter(21, "Typo", Typo.h5);
                            __builder3.AddComponentParameter(22, "Style", (object)"font-weight:700;");
                            __builder3.AddAttribute(23, "ChildContent", (RenderFragment)((__builder4) =>
                            {
                                // Classification is rendered as its ToString() text, with no
                                // localization applied here.
                                __builder4.AddContent(24, reading.Classification.ToString());
                            }
                            ));
                            __builder3.CloseComponent();
                            // The heart-rate line is left out entirely when AverageHeartRateBpm is
                            // null, so the card gets one line shorter rather than showing a
                            // placeholder.
                            if (reading.AverageHeartRateBpm is { } bpm)
                            {
                                __builder3.OpenComponent<MudBlazor.MudText>(25);
                                __builder3.AddComponentParameter(26, "Typo", Typo.body2);
                                __builder3.AddComponentParameter(27, "Style", (object)"opacity:.8;");
                                __builder3.AddAttribute(28, "ChildContent", (RenderFragment)((__builder4) =>
                                {
                                    // If AverageHeartRateBpm holds a fractional value, the int
                                    // cast drops the fraction toward zero, so 72.9 shows as 72
                                    // bpm.
                                    __builder4.AddContent(29, (string)$"{(int)bpm} bpm");
                                }
                                ));
                                __builder3.CloseComponent();
                            }
                            __builder3.OpenComponent<MudBlazor.MudText>(30);
                            __builder3.AddComponentParameter(31, "Typo", Typo.caption);
                            __builder3.AddComponentParameter(32, "Style", (object)"opacity:.6;");
                            __builder3.AddAttribute(33, "ChildContent", (RenderFragment)((__builder4) =>
                            {
                                __builder4.OpenComponent<Cyvidex.App.Shared.Components.LocalTime
>(34);
                                // LocalTime receives RecordedAt as a DateTimeOffset with format g,
                                // the .NET general date with short time pattern.
                                __builder4.AddComponentParameter(35, "Value", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.DateTimeOffset>(reading.RecordedAt));
                                __builder4.AddComponentParameter(36, "Format", (object)"g");
                                __builder4.CloseComponent();
                            }
                            ));
                            __builder3.CloseComponent();
                        }
                    }
                    ));
                    __builder2.CloseComponent();
                }
                ));
                __builder.CloseComponent();
            }
        }
        else
        {
            {
                // This branch is shown before the first fetch completes and while no reading has
                // ever arrived; once _latest is set it is not reached again, since refreshes never
                // clear it.
                __builder.OpenComponent<Cyvidex.App.Shared.Components.Dashboard.WidgetEmptyCard
>(37);
                __builder.AddComponentParameter(38, "Icon", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M15.11,12.45L14,10.24l-3.11,6.21C10.73,16.79,10.38,17,10,17s-0.73-0.21-0.89-0.55L7.38,13H2v5c0,1.1,0.9,2,2,2h16 c1.1,0,2-0.9,2-2v-5h-6C15.62,13,15.27,12.79,15.11,12.45z\"/><path d=\"M20,4H4C2.9,4,2,4.9,2,6v5h6c0.38,0,0.73,0.21,0.89,0.55L10,13.76l3.11-6.21c0.34-0.68,1.45-0.68,1.79,0L16.62,11H22V6 C22,4.9,21.1,4,20,4z\"/></g></g>"));
                __builder.AddComponentParameter(39, "Color", Color.Error);
                __builder.AddComponentParameter(40, "Title", (object)"ECG");
                __builder.AddComponentParameter(41, "TestKey", (object)"ecg");
                __builder.CloseComponent();
            }
        }
    
    }
}
