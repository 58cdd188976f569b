namespace Cyvidex.Domain.Requests;

/// <summary>Carries out account deletion requests once their grace period has passed: the user's own data is
/// removed and the account row anonymised.</summary>
public interface IUserDataWiper
{
    /// <summary>Wipes every user whose pending deletion request is due; returns how many were wiped.</summary>
    Task<int> WipeDueAsync(CancellationToken ct = default);
}
