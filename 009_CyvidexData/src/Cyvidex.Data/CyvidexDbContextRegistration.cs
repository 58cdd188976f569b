/*
 * Registers the data layer's services. TryAdd registrations yield to any implementation the host
 * registered earlier, so NullCurrentUserService, which has no user, is only the fallback.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.EntityFrameworkCore;
using Cyvidex.Data.Interceptors;
using Cyvidex.Data.Services;
using Cyvidex.Data.Services.FeatureFlags;
using Cyvidex.Domain.Requests;

namespace Cyvidex.Data;

public static class CyvidexDbContextRegistration
{
    public static IServiceCollection AddCyvidexDataServices(this IServiceCollection services)
    {
        services.TryAddSingleton(TimeProvider.System);
        services.TryAddScoped<ICurrentUserService, NullCurrentUserService>();
        // Plain AddScoped, unlike the TryAdd calls, so calling this method twice registers
        // AuditingInterceptor twice.
        services.AddScoped<AuditingInterceptor>();
        services.TryAddScoped<ITranslationLookup, TranslationLookup>();
        services.AddMemoryCache();
        services.TryAddScoped<IFeatureFlagService, FeatureFlagService>();
        services.TryAddScoped<IUserDataWiper, UserDataWiper>();
        return services;
    }
}
