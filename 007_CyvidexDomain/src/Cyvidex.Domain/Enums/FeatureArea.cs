/*
 * Feature areas, implicitly numbered 0 to 15 from BookingsOnlineSelfService to PracticeInvoicing.
 * Adding new members only at the end keeps existing values stable.
 */
namespace Cyvidex.Domain.Enums;

public enum FeatureArea
{
    BookingsOnlineSelfService,
    NotificationsSms,
    PaymentsBilling,
    MarketingCampaigns,
    AnalyticsAdvanced,
    StaffScheduling,
    SitesWebsite,
    SitesCustomDomainMedia,
    IntegrationsHealth,
    MultiLocation,
    ApiAccess,
    BrandingCustom,
    SupportPriority,
    ClubDues,
    PtPlanTemplates,
    PracticeInvoicing,
}
