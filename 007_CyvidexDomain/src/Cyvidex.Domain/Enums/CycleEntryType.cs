namespace Cyvidex.Domain.Enums;

/// <summary>One cycle-tracking data point: a period day, an ovulation-test result, or a cervical-mucus observation.</summary>
public enum CycleEntryType
{
    /// <summary>A period day. The category is the flow amount: light, medium, heavy, or spotting.</summary>
    MenstruationFlow = 0,

    /// <summary>An ovulation (LH) test result — negative, positive, or high.</summary>
    OvulationTest = 1,

    /// <summary>Cervical-mucus observation — dry, sticky, creamy, or egg white.</summary>
    CervicalMucus = 2,
}
