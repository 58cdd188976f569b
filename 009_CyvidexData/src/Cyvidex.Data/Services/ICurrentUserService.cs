namespace Cyvidex.Data.Services;

/// <summary>The signed-in user of the current request, if any.</summary>
public interface ICurrentUserService
{
    Guid? CurrentUserId { get; }
}
