/*
 * Maps an integration provider to the widget type and optional JSON config that headlines it.
 * Providers without a mapping return null.
 */
using System.Text.Json;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Dashboard;

public static class ProvisioningMap
{
  public static (string Type, JsonElement? Config)? HeadlineWidget(IntegrationProvider provider) => provider switch
  {
    IntegrationProvider.Dexcom => ("Glucose", null),
    IntegrationProvider.Withings => ("BodyMetric", JsonSerializer.SerializeToElement(new { key = "Weight" })),
    IntegrationProvider.GoogleHealth or IntegrationProvider.AppleHealth => ("Metric", JsonSerializer.SerializeToElement(new { series = "Steps" })),
    _ => null,
  };
}
