using Cyvidex.Shared.Dtos.Privacy;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// App-wide registry of the caller's pending account-deletion request.
/// </summary>
public interface IAccountDeletionState
{
    /// <summary>Null until <see cref="InitializeAsync"/> resolves, or after <see cref="Clear"/>.</summary>
    AccountDeletionRequestDto? Pending { get; }

    /// <summary>Raised after every state change, including the initial load.</summary>
    event Action? Changed;

    /// <summary>Loads the caller's current pending request, if any.</summary>
    Task InitializeAsync(CancellationToken ct = default);

    /// <summary>Records a just-confirmed request without a round-trip.</summary>
    void SetPending(AccountDeletionRequestDto dto);

    /// <summary>Clears the pending request.</summary>
    void Clear();
}
