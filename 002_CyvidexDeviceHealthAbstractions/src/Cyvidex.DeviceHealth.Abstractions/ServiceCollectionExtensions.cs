/*
 * Registers the no-op client as the single shared IDeviceHealthClient and returns the same
 * collection so calls can be chained.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.DependencyInjection;

namespace Cyvidex.DeviceHealth;

[ExcludeFromCodeCoverage]
public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddDeviceHealth(this IServiceCollection services)
    {
        services.AddSingleton<IDeviceHealthClient, NoopDeviceHealthClient>();
        return services;
    }
}
