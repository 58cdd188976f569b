/*
 * Registers the health-data client on a service collection and returns that collection so calls
 * can be chained.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.DependencyInjection;

namespace Cyvidex.HealthConnect;

/// <summary>Registers the no-op health-data client.</summary>
[ExcludeFromCodeCoverage]
public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddHealthConnect(this IServiceCollection services)
    {
        // As a singleton, every consumer resolves one shared no-op instance.
        services.AddSingleton<IHealthConnectClient, NoopHealthConnectClient>();
        return services;
    }
}
