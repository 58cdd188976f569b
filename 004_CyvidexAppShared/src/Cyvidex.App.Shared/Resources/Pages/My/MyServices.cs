namespace Cyvidex.App.Shared.Resources.Pages.My;

/// <summary>
/// Resource marker for
/// <c>Cyvidex.App.Shared.Pages.My.MyServices</c>, used as the
/// <c>T</c> parameter of <see cref="Microsoft.Extensions.Localization.IStringLocalizer{T}"/>.
/// </summary>
public sealed class MyServices
{
}
