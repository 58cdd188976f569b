using Cyvidex.Sites.Layout;

namespace Cyvidex.App.Shared.Components.Site.Builder;

/// <summary>
/// Per-block undo/redo snapshots; client-only — resets on reload
/// [Design/USER_FLOWS.md §Rendering Behavior: resize]. Owned by
/// <see cref="BuilderViewModel"/>; discarding resets.
/// </summary>
public sealed class BuilderUndoStack
{
    private readonly Stack<Entry> _undo = new();
    private readonly Stack<Entry> _redo = new();

    public bool CanUndo => _undo.Count > 0;

    public bool CanRedo => _redo.Count > 0;

    public void Push(Guid blockId, BlockLayout before, BlockLayout after)
    {
        _undo.Push(new Entry(blockId, before, after));
        // A fresh edit starts a new branch of history, so redo steps recorded from the older state
        // no longer apply.
        _redo.Clear();
    }

    /// <summary>Pops the latch entry, re-pushes it on the redo stack, and returns it. Null when empty.</summary>
    public Entry? PopUndo()
    {
        if (_undo.Count == 0) return null;
        Entry entry = _undo.Pop();
        // The same entry moves between stacks unchanged; its Before and After let it be replayed
        // in either direction.
        _redo.Push(entry);
        return entry;
    }

    /// <summary>Pops the redo entry, re-pushes it on the undo stack, and returns it. Null when empty.</summary>
    public Entry? PopRedo()
    {
        if (_redo.Count == 0) return null;
        Entry entry = _redo.Pop();
        _undo.Push(entry);
        return entry;
    }

    /// <summary>
    /// Re-pushes a step back on the undo stack WITHOUT clearing the redo stack — used by the ViewModel to roll
    /// back <see cref="PopUndo"/> when the editor reports an error for the undone apply, so a failed undo never
    /// strands the latch (the block stays restored, the step stays on the Undo stack for a retry).
    /// </summary>
    public void PushBackToUndo(Entry entry)
    {
        // Drops the entry PopUndo just moved to redo. This relies on nothing touching the redo
        // stack between the pop and this rollback.
        _redo.TryPop(out _);
        _undo.Push(entry);
    }

    /// <summary>
    /// Re-pushes a step back on the redo stack WITHOUT clearing the undo stack — used by the ViewModel to roll
    /// back <see cref="PopRedo"/> when the editor reports an error for the redone apply.
    /// </summary>
    public void PushBackToRedo(Entry entry)
    {
        // Mirror of PushBackToUndo: drops the entry PopRedo just moved to undo.
        _undo.TryPop(out _);
        _redo.Push(entry);
    }

    public void Clear()
    {
        _undo.Clear();
        _redo.Clear();
    }

    public sealed record Entry(Guid BlockId, BlockLayout Before, BlockLayout After);
}
