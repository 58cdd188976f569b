// One command per library part; each computes its output from the arguments or the file it is given.
using Cyvidex.Dashboard;
using Cyvidex.DeviceHealth;
using Cyvidex.Domain.Enums;
using Cyvidex.Domain.FeatureFlags;
using Cyvidex.HealthConnect;
using Cyvidex.Shared.Bmp;
using Cyvidex.Sites;
using Cyvidex.Sites.Provisioning;
using Cyvidex.Sites.Theme;
using Microsoft.Extensions.DependencyInjection;

// With no arguments FirstOrDefault gives null, which falls to the usage branch. The top-level
// return value is the process exit code: 1 there, and 0 after any handled command.
switch (args.FirstOrDefault())
{
    case "dashboard": // dashboard <Member|Org|Platform|AllOrgs> [OrganizationKind]
        // ignoreCase is true, so member matches Member; a name outside the enum throws
        // ArgumentException and ends the run. The third argument is optional, and without it the
        // kind is null.
        var ctx = new DashboardScopeContext(Enum.Parse<DashboardScopeKind>(args[1], true),
            args.Length > 2 ? Enum.Parse<OrganizationKind>(args[2], true) : null, new(false, false, false, false, false, false));
        foreach (var item in new DefaultDashboardLayoutBuilder().Build(ctx))
            Console.WriteLine($"{item.Type,-20} x={item.X} y={item.Y} w={item.W} h={item.H} {item.Config?.GetRawText()}");
        // Distinct keeps each widget type once in the printed list.
        Console.WriteLine("can add: " + string.Join(", ", new WidgetCatalog().Available(ctx).Select(e => e.Type).Distinct()));
        break;
    case "sites": // sites <host> <baseDomain> <OrganizationKind> <primary hex> <heading font>
        // A null slug from SlugFromHost prints as (none).
        Console.WriteLine($"slug: {SiteSlugResolver.SlugFromHost(args[1], args[2]) ?? "(none)"}");
        foreach (var page in SiteBlueprints.Get(Enum.Parse<OrganizationKind>(args[3], true)).Pages)
            Console.WriteLine($"{page.Route,-20} {string.Join(", ", page.Blocks)}");
        // Only the primary colour and the heading font come from the arguments, and the rest of
        // the theme is fixed. InvalidThemeException is caught, so a refused theme prints its
        // reason instead of ending the run.
        try
        {
            Console.WriteLine(ThemeCssEmitter.Emit(new SiteTheme(
                new SiteThemePalette(args[4], "#64748B", "#10B981", "#FFFFFF", "#F8FAFC", "#0F172A", "#64748B", "#E2E8F0"),
                new SiteThemeFonts(args[5], "Inter"), new SiteThemeScale(16, 1.25, 8, 4, 1200))));
        }
        catch (InvalidThemeException e)
        {
            Console.WriteLine("theme refused: " + e.Message);
        }
        break;
    case "shared": // shared <bmp-payload.xml>
        var bmp = BmpUkfParser.Parse(File.ReadAllText(args[1]));
        // Checksum[..12] needs a checksum of at least 12 characters; a null Header prints an empty
        // author.
        Console.WriteLine($"parsed: {bmp.Success}, author: {bmp.Header?.IssuingPractitionerName}, checksum: {bmp.Checksum[..12]}…");
        // Entries and warnings print whatever Success says.
        foreach (var e in bmp.Entries)
            Console.WriteLine($"{e.Section,-12} {e.TradeName} {e.StrengthText} {e.FormLabel} {e.DosageMorning}-{e.DosageNoon}-{e.DosageEvening}-{e.DosageNight}");
        bmp.Warnings.ToList().ForEach(w => Console.WriteLine("warning: " + w));
        break;
    case "domain": // domain <flag key>
        var flag = FeatureFlagCatalog.Find(args[1]);
        Console.WriteLine(flag is null ? $"{args[1]}: unknown flag" : $"{flag.Key}: category {flag.Category}, default {(flag.Default ? "on" : "off")}");
        break;
    // Both command names run the same block, which builds one provider holding both registrations
    // and reads the last seven days from each client.
    case "devicehealth":
    case "healthconnect":
        using (var services = new ServiceCollection().AddDeviceHealth().AddHealthConnect().BuildServiceProvider())
        {
            var device = services.GetRequiredService<IDeviceHealthClient>();
            var connect = services.GetRequiredService<IHealthConnectClient>();
            var since = DateTimeOffset.UtcNow.AddDays(-7);
            Console.WriteLine($"device health: {device.Kind}, available {device.IsAvailable}, samples {(await device.ReadAsync(since, default)).Count}");
            Console.WriteLine($"health connect: available {connect.IsAvailable}, samples {(await connect.ReadAsync(since, default)).Count}");
        }
        break;
    case "data": // data <input.json> [Azurite blob connection string]
        // ElementAtOrDefault gives null when no third argument is given, and DataExample then
        // skips the media step.
        await Cyvidex.Examples.DataExample.RunAsync(args[1], args.ElementAtOrDefault(2));
        break;
    default:
        Console.WriteLine("usage: data <input.json> [blob connection] | dashboard <scope> [kind] | sites <host> <baseDomain> <kind> <primary> <font> | shared <bmp.xml> | domain <flag> | devicehealth");
        return 1;
}
return 0;
