/*
 * Edits a tree of rows, columns and elements without changing the input layout. Each operation
 * copies the affected lists with ToList, replaces the changed node with a with-expression clone,
 * then rebuilds every parent up to a new BlockLayout. Nodes are found by Guid id, and a
 * NodeAddress picks the depth: no row id means the layout itself, a row id alone means a row,
 * adding a column id means a column, and adding an element id means an element. When a path does
 * not resolve, the Try methods return false and hand back the input layout unchanged.
 */
namespace Cyvidex.App.Shared.Components.Site.Builder;

using System.Text.Json.Nodes;

using Cyvidex.Sites.Layout;

/// <summary>
/// Immutable-tree helpers for editing a <see cref="BlockLayout"/>. Every mutation bottoms
/// out in one of the <c>with</c>-expression clones here and returns the new value.
/// </summary>
internal static class BlockLayoutTree
{
    /// <summary>
    /// Make sure the layout has at least one row with one column and no colour style, so
    /// <see cref="AppendElement"/> has a concrete target. Cheap no-op when the layout
    /// already has rows.
    /// </summary>
    public static BlockLayout Bootstrap(BlockLayout? existing)
    {
        var layout = existing ?? new BlockLayout();
        // A layout with rows but a mode other than Grid does not pass this check, so its rows are
        // discarded and replaced by the single default row. For example, a non-Grid layout with
        // three rows comes back as Grid with one row.
        if (layout.Mode == LayoutMode.Grid && layout.Rows.Count > 0)
        {
            return layout;
        }

        // Span 12 is the upper end of the 1..12 range that TryResizeColumn accepts, so this column
        // fills the row.
        var firstColumn = new ColumnLayout { Id = Guid.NewGuid(), Span = 12 };
        var firstRow = new RowLayout(Guid.NewGuid(), [firstColumn]);
        // The with-expression keeps the layout's other properties, such as Style and Overrides,
        // and swaps only Mode and Rows.
        return layout with { Mode = LayoutMode.Grid, Rows = [firstRow] };
    }

    /// <summary>
    /// Append <paramref name="element"/> under the currently-selected cell. Resolves down
    /// from the selected row when the column id is unknown — an empty row accepts the
    /// element and becomes its first child, same as Divi. Unmatched row falls back to the
    /// first row, and if even that is missing, <see cref="Bootstrap"/> creates a default.
    /// </summary>
    public static BlockLayout AppendElement(
        BlockLayout? existing,
        Guid? rowId,
        Guid? colId,
        ElementLayout element)
    {
        var layout = Bootstrap(existing);
        // Working on a copied list keeps the input layout's Rows untouched, so callers can still
        // hold on to the old value.
        var rows = layout.Rows.ToList();

        // With no row id this uses index 0, which always exists because Bootstrap has guaranteed
        // at least one row. An unknown id gives -1, which the check below also turns into 0.
        var rowIdx = rowId is { } rid ? rows.FindIndex(r => r.Id == rid) : 0;
        if (rowIdx < 0)
        {
            rowIdx = 0;
        }

        var row = rows[rowIdx];
        var columns = row.Columns.ToList();
        // A null column id maps to -1, just like an unknown id, so both cases take the new-column
        // branch below even when the row already has columns.
        var colIdx = colId is { } cid ? columns.FindIndex(c => c.Id == cid) : -1;

        // An empty row also yields -1 from FindIndex, so this branch covers every case where there
        // is no existing column to append to.
        if (colIdx < 0 || columns.Count == 0)
        {
            var fresh = new ColumnLayout
            {
                Id = Guid.NewGuid(),
                Span = 12,
                Elements = [element],
            };
            // On this path colIdx is always negative, so the clamp gives 0 and the new column goes
            // first. For example, a row with two columns and an unknown colId ends up with three
            // columns, the new full-span one at index 0.
            var insertAt = Math.Min(Math.Max(colIdx, 0), columns.Count);
            columns.Insert(insertAt, fresh);
        }
        else
        {
            var column = columns[colIdx];
            // The element goes to the end of the matched column, after any elements already there.
            columns[colIdx] = column with
            {
                Elements = [.. column.Elements, element],
            };
        }

        // The row is rebuilt with the edited column list, and then the layout is rebuilt with the
        // edited row list, so the change reaches the new root.
        rows[rowIdx] = row with { Columns = columns };
        return layout with { Rows = rows };
    }

    /// <summary>
    /// Update an element's props payload. No-op when the id is unknown.
    /// </summary>
    public static bool TryUpdateElementProps(
        BlockLayout layout,
        Guid elementId,
        JsonObject props,
        out BlockLayout updated)
    {
        // Rows are scanned in order and then columns, and only the first element with a matching
        // id is replaced. The scan stops there.
        var rows = layout.Rows.ToList();
        for (var r = 0; r < rows.Count; r++)
        {
            var columns = rows[r].Columns.ToList();
            for (var c = 0; c < columns.Count; c++)
            {
                var elements = columns[c].Elements.ToList();
                var idx = elements.FindIndex(e => e.Id == elementId);
                if (idx < 0)
                {
                    continue;
                }

                elements[idx] = elements[idx] with { Props = props };
                columns[c] = columns[c] with { Elements = elements };
                rows[r] = rows[r] with { Columns = columns };
                updated = layout with { Rows = rows };
                return true;
            }
        }

        // On a miss, updated is the same instance as the input, so callers can use either the bool
        // or a reference check.
        updated = layout;
        return false;
    }

    /// <summary>
    /// Move an element from one cell to another. When <paramref name="to"/> has no row/col
    /// the element is appended to the first cell of the first row — same bootstrap in
    /// reverse as <see cref="AppendElement"/>.
    /// </summary>
    public static bool TryMoveElement(
        BlockLayout layout,
        NodeAddress from,
        NodeAddress to,
        out BlockLayout updated)
    {
        // Setting this first means every false return hands back the untouched input.
        updated = layout;
        // Only element addresses can be moved. Row and column addresses are refused.
        if (!from.IsElement)
        {
            return false;
        }

        // The element is removed before the target is resolved, so target indices refer to the
        // layout without it. For example, moving the element at index 0 to sit before the element
        // at index 2 of the same column finds that target at index 1, and the moved element lands
        // directly before it.
        if (!TryRemoveElement(layout, from.ElementId!.Value, out var element, out var withoutElement))
        {
            return false;
        }

        var rows = withoutElement.Rows.ToList();
        // A null row id picks the first row, or -1 when there are no rows. An unknown row id also
        // gives -1.
        var rowIdx = to.RowId is { } rid
            ? rows.FindIndex(r => r.Id == rid)
            : (rows.Count > 0 ? 0 : -1);
        if (rowIdx < 0)
        {
            // When no row matches, a new row is added at the end. It reuses the requested row id
            // if one was given, so an unknown id becomes the id of this new row.
            rows.Add(new RowLayout(
                to.RowId ?? Guid.NewGuid(),
                [new ColumnLayout { Id = Guid.NewGuid(), Span = 12, Elements = [element] }]));
            updated = withoutElement with { Rows = rows };
            return true;
        }

        var columns = rows[rowIdx].Columns.ToList();
        // This is the same rule one level down: a null column id picks the first column, while an
        // unknown or missing column gives -1.
        var colIdx = to.ColId is { } cid
            ? columns.FindIndex(c => c.Id == cid)
            : (columns.Count > 0 ? 0 : -1);
        if (colIdx < 0)
        {
            // Unlike AppendElement, which puts its new column first, this adds the new column at
            // the end of the row.
            columns.Add(new ColumnLayout { Id = Guid.NewGuid(), Span = 12, Elements = [element] });
            rows[rowIdx] = rows[rowIdx] with { Columns = columns };
            updated = withoutElement with { Rows = rows };
            return true;
        }

        var elements = columns[colIdx].Elements.ToList();
        // The moved element is inserted before the target element. With no target, or a target
        // that is not found, it goes to the end of the column.
        var elementIdx = to.ElementId is { } eid
            ? elements.FindIndex(e => e.Id == eid)
            : -1;
        if (elementIdx < 0)
        {
            elementIdx = elements.Count;
        }

        elements.Insert(elementIdx, element);
        columns[colIdx] = columns[colIdx] with { Elements = elements };
        rows[rowIdx] = rows[rowIdx] with { Columns = columns };
        updated = withoutElement with { Rows = rows };
        return true;
    }

    /// <summary>
    /// Resize a column's span. Spans outside 1..12 are refused so the tree doesn't silently
    /// accept <c>span: 0</c> from a stale UI.
    /// </summary>
    public static bool TryResizeColumn(
        BlockLayout layout,
        Guid colId,
        int span,
        out BlockLayout updated)
    {
        updated = layout;
        // The range is checked before the search, so an out-of-range span never changes the tree,
        // even for an unknown column.
        if (span is < 1 or > 12)
        {
            return false;
        }

        var rows = layout.Rows.ToList();
        // Column ids are searched across every row, and the first row that contains the id wins.
        for (var r = 0; r < rows.Count; r++)
        {
            var columns = rows[r].Columns.ToList();
            var idx = columns.FindIndex(c => c.Id == colId);
            if (idx < 0)
            {
                continue;
            }

            columns[idx] = columns[idx] with { Span = span };
            rows[r] = rows[r] with { Columns = columns };
            updated = layout with { Rows = rows };
            return true;
        }

        return false;
    }

    /// <summary>
    /// This is used by TryMoveElement. It gives back the removed element together with the layout
    /// that no longer holds it, or null and the unchanged layout when the id is not found.
    /// </summary>
    private static bool TryRemoveElement(
        BlockLayout layout,
        Guid elementId,
        out ElementLayout? removed,
        out BlockLayout updated)
    {
        var rows = layout.Rows.ToList();
        for (var r = 0; r < rows.Count; r++)
        {
            var columns = rows[r].Columns.ToList();
            for (var c = 0; c < columns.Count; c++)
            {
                var elements = columns[c].Elements.ToList();
                var idx = elements.FindIndex(e => e.Id == elementId);
                if (idx < 0)
                {
                    continue;
                }

                removed = elements[idx];
                elements.RemoveAt(idx);
                columns[c] = columns[c] with { Elements = elements };
                rows[r] = rows[r] with { Columns = columns };
                updated = layout with { Rows = rows };
                return true;
            }
        }

        removed = null;
        updated = layout;
        return false;
    }

    /// <summary>
    /// The depth of the address decides what is removed: a row takes its columns and elements with
    /// it, and a column takes its elements. Parents are left in place even when they become empty.
    /// If the last row is deleted, the next AppendElement sees no rows and Bootstrap creates a
    /// default row again.
    /// </summary>
    public static bool TryDeleteNode(BlockLayout layout, NodeAddress address, out BlockLayout updated)
    {
        updated = layout;
        // Without a row id the address names the layout itself, and the layout cannot be deleted.
        if (address.RowId is not { } rowId)
        {
            return false;
        }

        var rows = layout.Rows.ToList();
        var rowIdx = rows.FindIndex(r => r.Id == rowId);
        if (rowIdx < 0)
        {
            return false;
        }

        if (address.ColId is not { } colId)
        {
            rows.RemoveAt(rowIdx);
            updated = layout with { Rows = rows };
            return true;
        }

        var columns = rows[rowIdx].Columns.ToList();
        var colIdx = columns.FindIndex(c => c.Id == colId);
        if (colIdx < 0)
        {
            return false;
        }

        if (address.ElementId is not { } elementId)
        {
            columns.RemoveAt(colIdx);
            rows[rowIdx] = rows[rowIdx] with { Columns = columns };
            updated = layout with { Rows = rows };
            return true;
        }

        var elements = columns[colIdx].Elements.ToList();
        var elementIdx = elements.FindIndex(e => e.Id == elementId);
        if (elementIdx < 0)
        {
            return false;
        }

        elements.RemoveAt(elementIdx);
        columns[colIdx] = columns[colIdx] with { Elements = elements };
        rows[rowIdx] = rows[rowIdx] with { Columns = columns };
        updated = layout with { Rows = rows };
        return true;
    }

    /// <summary>
    /// The copy is inserted immediately after the original at the same depth, and newAddress points
    /// to the copy so the caller can select it.
    /// </summary>
    public static bool TryDuplicateNode(
        BlockLayout layout,
        NodeAddress address,
        out BlockLayout updated,
        out NodeAddress? newAddress)
    {
        updated = layout;
        newAddress = null;

        if (address.RowId is not { } rowId)
        {
            return false;
        }

        var rows = layout.Rows.ToList();
        var rowIdx = rows.FindIndex(r => r.Id == rowId);
        if (rowIdx < 0)
        {
            return false;
        }

        if (address.ColId is not { } colId)
        {
            // CloneRow gives new ids to the row and to every nested column and element, so no id
            // in the copy clashes with the original.
            var clone = CloneRow(rows[rowIdx]);
            rows.Insert(rowIdx + 1, clone);
            updated = layout with { Rows = rows };
            newAddress = new NodeAddress(address.BlockId, clone.Id);
            return true;
        }

        var columns = rows[rowIdx].Columns.ToList();
        var colIdx = columns.FindIndex(c => c.Id == colId);
        if (colIdx < 0)
        {
            return false;
        }

        if (address.ElementId is not { } elementId)
        {
            var clone = CloneColumn(columns[colIdx]);
            columns.Insert(colIdx + 1, clone);
            rows[rowIdx] = rows[rowIdx] with { Columns = columns };
            updated = layout with { Rows = rows };
            newAddress = new NodeAddress(address.BlockId, rowId, clone.Id);
            return true;
        }

        var elements = columns[colIdx].Elements.ToList();
        var elementIdx = elements.FindIndex(e => e.Id == elementId);
        if (elementIdx < 0)
        {
            return false;
        }

        var dup = CloneElement(elements[elementIdx]);
        elements.Insert(elementIdx + 1, dup);
        columns[colIdx] = columns[colIdx] with { Elements = elements };
        rows[rowIdx] = rows[rowIdx] with { Columns = columns };
        updated = layout with { Rows = rows };
        newAddress = new NodeAddress(address.BlockId, rowId, colId, dup.Id);
        return true;
    }

    /// <summary>
    /// The row's Style and Overrides are passed through as they are, while element props are
    /// deep-cloned further down.
    /// </summary>
    private static RowLayout CloneRow(RowLayout row) =>
        new(Guid.NewGuid(), row.Columns.Select(CloneColumn).ToList(), row.Style, row.Overrides);

    private static ColumnLayout CloneColumn(ColumnLayout column) =>
        new()
        {
            Id = Guid.NewGuid(),
            Span = column.Span,
            Elements = column.Elements.Select(CloneElement).ToList(),
            Style = column.Style,
            Overrides = column.Overrides,
        };

    /// <summary>
    /// DeepClone makes a separate JSON tree, so later edits to the copy's props do not affect the
    /// original element.
    /// </summary>
    private static ElementLayout CloneElement(ElementLayout element) =>
        element with { Id = Guid.NewGuid(), Props = (JsonObject)element.Props.DeepClone() };

    /// <summary>Style slot on the row/column/element identified by <paramref name="address"/>, else null.</summary>
    public static (StyleSet? Style, BreakpointOverrides? Overrides) ResolveNode(BlockLayout layout, NodeAddress address)
    {
        // Without a row id the address refers to the layout itself, so the layout-level style slot
        // is returned.
        if (address.RowId is not { } rowId)
        {
            return (layout.Style, layout.Overrides);
        }

        var row = layout.Rows.FirstOrDefault(r => r.Id == rowId);
        if (row is null)
        {
            // An unresolved path returns (null, null), which callers cannot tell apart from a node
            // that simply has no style set.
            return (null, null);
        }

        if (address.ColId is not { } colId)
        {
            return (row.Style, row.Overrides);
        }

        var column = row.Columns.FirstOrDefault(c => c.Id == colId);
        if (column is null)
        {
            return (null, null);
        }

        if (address.ElementId is not { } elementId)
        {
            return (column.Style, column.Overrides);
        }

        var element = column.Elements.FirstOrDefault(e => e.Id == elementId);
        return element is null ? (null, null) : (element.Style, element.Overrides);
    }

    /// <summary>Set the style slot at <paramref name="address"/>. False when the path doesn't resolve.</summary>
    public static bool TrySetNodeStyle(
        BlockLayout layout,
        NodeAddress address,
        StyleSet? style,
        BreakpointOverrides? overrides,
        out BlockLayout updated)
    {
        // Style and Overrides are always replaced together, and passing null for either clears it.
        // The layout-level case always succeeds.
        if (address.RowId is not { } rowId)
        {
            updated = layout with { Style = style, Overrides = overrides };
            return true;
        }

        var rows = layout.Rows.ToList();
        var rowIdx = rows.FindIndex(r => r.Id == rowId);
        if (rowIdx < 0)
        {
            updated = layout;
            return false;
        }

        if (address.ColId is not { } colId)
        {
            rows[rowIdx] = rows[rowIdx] with { Style = style, Overrides = overrides };
            updated = layout with { Rows = rows };
            return true;
        }

        var columns = rows[rowIdx].Columns.ToList();
        var colIdx = columns.FindIndex(c => c.Id == colId);
        if (colIdx < 0)
        {
            updated = layout;
            return false;
        }

        if (address.ElementId is not { } elementId)
        {
            columns[colIdx] = columns[colIdx] with { Style = style, Overrides = overrides };
            rows[rowIdx] = rows[rowIdx] with { Columns = columns };
            updated = layout with { Rows = rows };
            return true;
        }

        var elements = columns[colIdx].Elements.ToList();
        var elementIdx = elements.FindIndex(e => e.Id == elementId);
        if (elementIdx < 0)
        {
            updated = layout;
            return false;
        }

        // Only the matched element's style slot changes. Its props and id are carried over by the
        // with-expression.
        elements[elementIdx] = elements[elementIdx] with { Style = style, Overrides = overrides };
        columns[colIdx] = columns[colIdx] with { Elements = elements };
        rows[rowIdx] = rows[rowIdx] with { Columns = columns };
        updated = layout with { Rows = rows };
        return true;
    }
}
