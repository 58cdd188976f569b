using Cyvidex.Domain.Enums;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// App-wide registry of which kind of organization currently sets this
/// dashboard's navigation.
/// </summary>
public interface IExperienceModeState
{
    /// <summary>The current mode — see <see cref="InitializeAsync"/>.</summary>
    OrganizationKind CurrentMode { get; }

    /// <summary>Raised after every state change, including the initial load.</summary>
    event Action? Changed;

    /// <summary>Sets the current mode.</summary>
    Task SetAsync(OrganizationKind kind, CancellationToken ct = default);

    /// <summary>Settles the initial mode.</summary>
    Task InitializeAsync(CancellationToken ct = default);
}
