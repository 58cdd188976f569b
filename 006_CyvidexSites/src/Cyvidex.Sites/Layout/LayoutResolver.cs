using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Cyvidex.Sites.Layout;

/// <summary>
/// Renderer-agnostic computation helpers for layouts and themes. Defined in
/// this project alongside <see cref="StyleSet"/>, <see cref="Theme"/>, and the
/// rest of the <see cref="BlockLayout"/> aggregate (ADR 0005: every consumer —
/// the editor UI, the expander, and the renderer — touches these shapes; none
/// re-define them).
/// </summary>
/// <remarks>
/// <para>
/// These are pure functions, not aggregate methods: they only read/return
/// values from this project's aggregate types, carry no EF/ASP.NET-Core state
/// of their own (so no infrastructure host is needed), keeping every consumer
/// on a single shared copy of the resolution rules.
/// </para>
/// <para>
/// All three helpers are pure: no side effects, no persistence, no UI.
/// </para>
/// <para>
/// <b>Two clauses from <c>LayoutLinkSpec §13</c>:</b>
/// <list type="number">
///   <item><description>
///   <b>CSS-cascade decision — <see cref="ResolveEffectiveStyle"/>.</b>
///   Effective style on device breakpoint = desktop value, then tablet
///   override (if set), then phone override (if set). The full cascade is
///   named here once so consumers reference the function rather than
///   re-implementing its rules.
///   </description></item>
///   <item><description>
///   <b>Override-indicator predicate — <see cref="IsOverridden"/>.</b>
///   Yes iff <c>breakpoint != Desktop</c> AND the breakpoint's
///   <see cref="StyleSet"/> carries a value for the named property. Whether
///   this drives a filled/border marker (<c>LayoutLinkSpec §16</c> open
///   decision (c)) is a UI matter — this predicate is the Application
///   helper named in the spec.
///   </description></item>
/// </list>
/// </para>
/// </remarks>
public static class LayoutResolver
{
    /// <summary>Every <see cref="StyleSet"/> property name, for the string-keyed helpers.</summary>
    private static readonly IReadOnlyDictionary<string, PropertyInfo> StyleSetProperties =
        typeof(StyleSet).GetProperties().ToDictionary(p => p.Name);

    /// <summary>
    /// Resolves the effective <see cref="StyleSet"/> at a device breakpoint by
    /// overlaying the per-device <see cref="BreakpointOverrides"/> onto the
    /// base (desktop) style.
    /// </summary>
    /// <remarks>
    /// <para><b>Rules (<see cref="Breakpoint"/> member notes):</b></para>
    /// <list type="bullet">
    ///   <item><description>
    ///   <b><see cref="Breakpoint.Desktop"/></b> — returns
    ///   <paramref name="baseStyle"/> unchanged (the style source; overrides
    ///   are not consulted).
    ///   </description></item>
    ///   <item><description>
    ///   <b><see cref="Breakpoint.Tablet"/></b> — overlays
    ///   <c>overrides?.Tablet</c> onto <paramref name="baseStyle"/> (tablet
    ///   override wins where set, desktop value otherwise).
    ///   </description></item>
    ///   <item><description>
    ///   <b><see cref="Breakpoint.Phone"/></b> — overlays
    ///   <c>overrides?.Tablet</c> onto <paramref name="baseStyle"/>, then
    ///   overlays <c>overrides?.Phone</c> on top. Phone snapshots are
    ///   self-contained (full <see cref="StyleSet"/>) and settle every
    ///   colliding property per the MVP granularity decision.
    ///   </description></item>
    /// </list>
    /// <para>
    /// Overlay is non-destructive: the input <see cref="StyleSet"/> is never
    /// mutated, and a new <see cref="StyleSet"/> is constructed when an
    /// override is applied.
    /// </para>
    /// </remarks>
    /// <param name="baseStyle">The desktop-default <see cref="StyleSet"/>. Must not be <c>null</c>.</param>
    /// <param name="overrides">The per-breakpoint overrides for this element. May be <c>null</c>.</param>
    /// <param name="breakpoint">The device breakpoint to resolve for.</param>
    /// <returns>The <see cref="StyleSet"/> effective at <paramref name="breakpoint"/>.</returns>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <paramref name="breakpoint"/> is not a defined <see cref="Breakpoint"/> member.
    /// </exception>
    public static StyleSet ResolveEffectiveStyle(
        StyleSet baseStyle,
        BreakpointOverrides? overrides,
        Breakpoint breakpoint)
    {
        // Desktop returns the base instance itself and ignores any overrides. Phone overlays
        // tablet first, so a property unset on phone falls back to tablet, then desktop. With
        // PaddingTop A on desktop, B on tablet and unset on phone, phone resolves to B; setting C
        // on phone resolves to C. An undefined enum value throws.
        return breakpoint switch
        {
            Breakpoint.Desktop => baseStyle,
            Breakpoint.Tablet => Merge(baseStyle, overrides?.Tablet),
            Breakpoint.Phone => Merge(Merge(baseStyle, overrides?.Tablet), overrides?.Phone),
            _ => throw new ArgumentOutOfRangeException(nameof(breakpoint), breakpoint, null),
        };
    }

    /// <summary>
    /// Override-indicator predicate: whether <paramref name="breakpoint"/>'s
    /// <see cref="StyleSet"/> carries an explicit value for the named
    /// property (drives indicator rendering).
    /// </summary>
    /// <remarks>
    /// <para><b>Rule (<see cref="Breakpoint.Desktop"/> member notes):</b>
    /// the indicator asks "did the editor *explicitly* set a value at this
    /// breakpoint?" — the same question for every device. Desktop is the
    /// style source, so at desktop the only possible answer is <c>false</c>
    /// (nothing overrides the base). For tablet/phone, the answer is yes
    /// exactly when the corresponding override <see cref="StyleSet"/> is
    /// present and its named property is non-<c>null</c>. This
    /// predicate is the Application helper <c>LayoutLinkSpec §13</c> names;
    /// whether it drives a filled/border marker is an open UI decision
    /// (c) — this method is renderer-/UI-independent.
    /// </para>
    /// </remarks>
    /// <param name="overrides">The per-breakpoint overrides for this element. May be <c>null</c>.</param>
    /// <param name="breakpoint">The breakpoint to inspect.</param>
    /// <param name="propertyName">
    /// The name of the <see cref="StyleSet"/> property to test (e.g.
    /// <c>"PaddingTop"</c>). Matched case-sensitively against
    /// <see cref="StyleSet"/> members.
    /// </param>
    /// <returns>
    /// <c>true</c> iff <paramref name="breakpoint"/> is <see cref="Breakpoint.Tablet"/>
    /// or <see cref="Breakpoint.Phone"/> and the corresponding
    /// <see cref="StyleSet"/> is non-<c>null</c> and its
    /// <paramref name="propertyName"/> is non-<c>null</c>; otherwise
    /// <c>false</c>.
    /// </returns>
    public static bool IsOverridden(
        BreakpointOverrides? overrides,
        Breakpoint breakpoint,
        string propertyName)
    {
        // The name is resolved before the Desktop check, so an unknown property name throws
        // ArgumentException at every breakpoint, Desktop included.
        var property = ResolveProperty(propertyName);
        if (breakpoint == Breakpoint.Desktop)
        {
            // Desktop is the style source, so it is never reported as overridden, whatever the
            // container holds.
            return false;
        }

        // A null container and a null device slot both count as not overridden. Only a non-null
        // property value in the addressed slot returns true.
        var slot = SelectSlot(overrides, breakpoint);
        return slot != null && property.GetValue(slot) != null;
    }

    /// <summary>
    /// Clears one property's override at the given device breakpoint, handing
    /// the value back down to the effective-style cascade.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The pure complement of <see cref="ResolveEffectiveStyle"/> and
    /// <see cref="IsOverridden"/> — the "revert to the device default" action
    /// the editor's style inspector exposes per property per breakpoint. It
    /// mutates a copy of the addressed device-slot <see cref="StyleSet"/> with
    /// the property reset to <c>null</c> via record <c>with</c>-expression
    /// syntax, so the result honours the granularity decision (the colliding
    /// property is settled wholly in the slot — no per-property
    /// source-assignment tracking).
    /// </para>
    /// <para>
    /// <b>Desktop is the style source, not an override target:</b> clearing at
    /// <see cref="Breakpoint.Desktop"/> throws — there is no device-slot to reset
    /// and no overrides container to rebuild. A <c>null</c>
    /// <paramref name="overrides"/> at a device breakpoint stays <c>null</c>:
    /// there is no override to clear, so no container is materialised. A
    /// non-null container is rebuilt with
    /// <c>overrides with { Phone = resetPhone }</c> /
    /// <c>overrides with { Tablet = resetTablet }</c> — the chosen device slot
    /// swapped in, the other left untouched.
    /// </para>
    /// </remarks>
    /// <param name="overrides">The per-breakpoint overrides for this element. May be <c>null</c>.</param>
    /// <param name="breakpoint">
    /// The device breakpoint to clear at. Must be <see cref="Breakpoint.Tablet"/>
    /// or <see cref="Breakpoint.Phone"/>; <see cref="Breakpoint.Desktop"/> throws.
    /// </param>
    /// <param name="propertyName">
    /// The name of the <see cref="StyleSet"/> property to clear (e.g.
    /// <c>"PaddingTop"</c>). Matched case-sensitively against
    /// <see cref="StyleSet"/> members; an unknown name throws.
    /// </param>
    /// <returns>
    /// The <see cref="BreakpointOverrides"/> container with the named
    /// property's override at <paramref name="breakpoint"/> reset to
    /// <c>null</c>, the unchanged container when the addressed device slot is
    /// absent, or <c>null</c> when <paramref name="overrides"/> is <c>null</c>.
    /// All other slots and all other properties are preserved.
    /// </returns>
    /// <exception cref="InvalidOperationException">
    /// <paramref name="breakpoint"/> is <see cref="Breakpoint.Desktop"/> (the
    /// style source has no override to clear; clear a device breakpoint
    /// instead).
    /// </exception>
    /// <exception cref="ArgumentException">
    /// <paramref name="propertyName"/> is not the name of a
    /// <see cref="StyleSet"/> property.
    /// </exception>
    public static BreakpointOverrides? ClearOverride(
        BreakpointOverrides? overrides,
        Breakpoint breakpoint,
        string propertyName)
    {
        // This resolves before the Desktop check, so an unknown name raises ArgumentException even
        // at Desktop, where a valid name raises InvalidOperationException.
        var property = ResolveProperty(propertyName);
        if (breakpoint == Breakpoint.Desktop)
        {
            throw new InvalidOperationException(
                "Desktop is the style source and has no override to clear.");
        }

        if (overrides == null)
        {
            // No empty container is created. Clearing on an element without overrides leaves it
            // without overrides.
            return null;
        }

        var slot = SelectSlot(overrides, breakpoint);
        if (slot == null)
        {
            // With no slot there is nothing to clear, so the same container instance comes back
            // unchanged.
            return overrides;
        }

        // The with-expression copies the slot, so the reflective write below touches only the
        // copy. The slot the input container still references is left as it was, and every other
        // property keeps its override value.
        var reset = slot with { };
        property.SetValue(reset, null);
        // Desktop has already thrown, so any breakpoint other than Tablet reaching here is treated
        // as Phone. Only the addressed slot is swapped in; with carries the other slot over
        // untouched.
        return breakpoint == Breakpoint.Tablet
            ? overrides with { Tablet = reset }
            : overrides with { Phone = reset };
    }

    /// <summary>
    /// Tablet maps to the tablet slot and every other breakpoint to the phone slot. Callers must
    /// exclude Desktop before calling, since it has no slot.
    /// </summary>
    private static StyleSet? SelectSlot(BreakpointOverrides? overrides, Breakpoint breakpoint)
    {
        return breakpoint == Breakpoint.Tablet ? overrides?.Tablet : overrides?.Phone;
    }

    private static PropertyInfo ResolveProperty(string propertyName)
    {
        // Lookup uses the dictionary's default string comparer, so matching is ordinal and
        // case-sensitive: "paddingTop" throws where "PaddingTop" resolves.
        if (!StyleSetProperties.TryGetValue(propertyName, out var property))
        {
            throw new ArgumentException($"'{propertyName}' is not a StyleSet property.", nameof(propertyName));
        }

        return property;
    }

    /// <summary>
    /// This is a per-property overlay: a non-null override value wins and a null one falls through
    /// to the base. With no override, the base instance itself is returned, so callers must not
    /// assume a fresh copy.
    /// </summary>
    private static StyleSet Merge(StyleSet baseStyle, StyleSet? overrideStyle)
    {
        if (overrideStyle == null)
        {
            return baseStyle;
        }

        // A null base at runtime returns the override slot as-is, with its null properties left
        // null.
        if (baseStyle == null)
        {
            return overrideStyle;
        }

        // Each argument pairs one StyleSet property, in constructor order. A property added to
        // StyleSet needs its own line here, or it is not carried through the merge.
        return new StyleSet(
            overrideStyle.PaddingTop ?? baseStyle.PaddingTop,
            overrideStyle.PaddingRight ?? baseStyle.PaddingRight,
            overrideStyle.PaddingBottom ?? baseStyle.PaddingBottom,
            overrideStyle.PaddingLeft ?? baseStyle.PaddingLeft,
            overrideStyle.MarginTop ?? baseStyle.MarginTop,
            overrideStyle.MarginBottom ?? baseStyle.MarginBottom,
            overrideStyle.Background ?? baseStyle.Background,
            overrideStyle.TextColor ?? baseStyle.TextColor,
            overrideStyle.FontFamily ?? baseStyle.FontFamily,
            overrideStyle.FontSize ?? baseStyle.FontSize,
            overrideStyle.FontWeight ?? baseStyle.FontWeight,
            overrideStyle.TextAlign ?? baseStyle.TextAlign,
            overrideStyle.BorderRadius ?? baseStyle.BorderRadius,
            overrideStyle.Gap ?? baseStyle.Gap,
            overrideStyle.MinHeight ?? baseStyle.MinHeight,
            overrideStyle.Visible ?? baseStyle.Visible);
    }
}
