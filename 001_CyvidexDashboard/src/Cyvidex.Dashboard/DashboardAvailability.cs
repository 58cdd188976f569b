namespace Cyvidex.Dashboard;

/// <summary>Which member signals are present, for widget availability checks.</summary>
public sealed record DashboardAvailability(
    bool GlucoseConnected,
    bool GoogleHealthConnected,
    bool HealthConnectConnected,
    bool WithingsConnected,
    bool CycleConsentGranted,
    bool EcgConsentGranted);
