namespace Cyvidex.Data.Services;

/// <summary>
/// Default <see cref="ICurrentUserService"/> for paths where no HTTP request is in
/// scope — background workers, EF migrations, design-time tooling, etc.
/// </summary>
public sealed class NullCurrentUserService : ICurrentUserService
{
    /// <summary>
    /// Always null, so audit and ownership code must accept a missing user id.
    /// </summary>
    public Guid? CurrentUserId => null;
}
