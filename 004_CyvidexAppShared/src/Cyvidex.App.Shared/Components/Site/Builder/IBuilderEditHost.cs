using System.Text.Json.Nodes;
using Cyvidex.Sites.Layout;

namespace Cyvidex.App.Shared.Components.Site.Builder;

/// <summary>
/// The edit surface the site builder commits its changes through. Every
/// method raises HostStateChanged when it made a real change, so the
/// toolbar can refresh its Undo/Redo state.
/// </summary>
public interface IBuilderEditHost
{
    Breakpoint Breakpoint { get; }
    /// <summary>
    /// Can be null, so callers must handle having nothing selected.
    /// </summary>
    NodeAddress? Selection { get; }

    /// <summary>Every built block's current layout, keyed by block id.</summary>
    IReadOnlyDictionary<Guid, BlockLayout> Layouts { get; }

    /// <summary>Every built block on this surface.</summary>
    IReadOnlyList<ReadyBlockSummary> Blocks { get; }

    /// <summary>Whether there is an edit to undo.</summary>
    bool CanUndo { get; }

    /// <summary>Whether there is an undone edit to redo.</summary>
    bool CanRedo { get; }

    /// <summary>
    /// Raised only after a real change, so a no-op call may raise nothing. Handlers must not count
    /// on one event per call.
    /// </summary>
    event Action? HostStateChanged;

    Task SetBreakpointAsync(Breakpoint breakpoint);
    Task SelectAsync(NodeAddress address);

    /// <param name="blockId">The content block the element joins.</param>
    Task AddElementAsync(Guid blockId, Guid? rowId, Guid? colId, string widgetKey);
    Task UpdateElementPropsAsync(Guid blockId, Guid elementId, JsonObject props);
    Task SetStylePropertyAsync(NodeAddress address, string propertyName, object? value);
    Task ResetStyleOverrideAsync(NodeAddress address, string propertyName);
    Task ReplaceBlockLayoutAsync(Guid blockId, BlockLayout layout);
    Task DeleteNodeAsync(NodeAddress address);
    Task DuplicateNodeAsync(NodeAddress address);
    /// <summary>
    /// The toolbar rereads CanUndo and CanRedo when HostStateChanged fires after a real change.
    /// </summary>
    Task UndoAsync();
    Task RedoAsync();
}
