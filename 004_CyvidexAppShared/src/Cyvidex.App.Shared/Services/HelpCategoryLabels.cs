/*
 * Maps each help category to its localized display label by looking up one fixed resource key per
 * enum value, so every caller shows the same text for a category.
 */
using Microsoft.Extensions.Localization;
using Cyvidex.Domain.Enums;

namespace Cyvidex.App.Shared.Services;

public static class HelpCategoryLabels
{
    /// <summary>
    /// Any enum value without its own arm, such as an integer cast to HelpCategory that matches no
    /// member, falls back to the Cat_General label instead of throwing.
    /// </summary>
    public static string Label(IStringLocalizer localizer, HelpCategory category) => category switch
    {
        HelpCategory.GettingStarted     => localizer["Cat_GettingStarted"],
        HelpCategory.Account            => localizer["Cat_Account"],
        HelpCategory.Profile            => localizer["Cat_Profile"],
        HelpCategory.HealthIntegrations => localizer["Cat_HealthIntegrations"],
        HelpCategory.Glucose            => localizer["Cat_Glucose"],
        HelpCategory.Nutrition          => localizer["Cat_Nutrition"],
        HelpCategory.Training           => localizer["Cat_Training"],
        HelpCategory.Billing            => localizer["Cat_Billing"],
        HelpCategory.Privacy            => localizer["Cat_Privacy"],
        HelpCategory.Notifications      => localizer["Cat_Notifications"],
        HelpCategory.OrgManagement      => localizer["Cat_OrgManagement"],
        HelpCategory.PlatformOps        => localizer["Cat_PlatformOps"],
        HelpCategory.AccessControl      => localizer["Cat_AccessControl"],
        _                               => localizer["Cat_General"],
    };
}
