namespace Cyvidex.Domain.Enums;

/// <summary>
/// Help categories numbered 0 to 13, with General at twelve and AccessControl last at thirteen.
/// </summary>
public enum HelpCategory
{
    GettingStarted,
    Account,
    Profile,
    HealthIntegrations,
    Glucose,
    Nutrition,
    Training,
    Billing,
    Privacy,
    Notifications,
    OrgManagement,
    PlatformOps,
    General,
    AccessControl
}
