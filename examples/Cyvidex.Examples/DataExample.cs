// The data services and website services, run against an in-memory SQLite database on the jobs an input file names.
using System.Text.Json;
using Azure.Storage.Blobs;
using Cyvidex.Data;
using Cyvidex.Data.Services;
using Cyvidex.Data.Services.FeatureFlags;
using Cyvidex.Data.Sqlite;
using Cyvidex.Domain.Entities;
using Cyvidex.Domain.Enums;
using Cyvidex.Domain.Requests;
using Cyvidex.Sites;
using Cyvidex.Sites.Media;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Cyvidex.Examples;

public static class DataExample
{
    /// <summary>
    /// Every input section is read with GetProperty, which throws KeyNotFoundException when a
    /// property is missing. Only a sign-in's locale may be left out, and so may the media section,
    /// which is read only when a blob connection is given.
    /// </summary>
    public static async Task RunAsync(string inputFile, string? blobConnection)
    {
        var input = JsonDocument.Parse(File.ReadAllText(inputFile)).RootElement;
        // An in-memory SQLite database lives only while its connection stays open. The connection
        // is opened here and shared by every context the provider creates, and the database and
        // all its data go when the connection is disposed at the end of the method.
        using var connection = new SqliteConnection("DataSource=:memory:");
        connection.Open();
        var settings = input.GetProperty("configuration").EnumerateObject().ToDictionary(p => p.Name, p => (string?)p.Value.GetString());
        using var services = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(settings).Build())
            .AddCyvidexDataServices()
            .AddCyvidexSqlite(connection)
            .BuildServiceProvider();
        // Each call opens a new scope, so every CyvidexDbContext obtained this way is a fresh
        // context with its own change tracker, while all of them share the one connection and
        // therefore the same data.
        T Request<T>() where T : notnull => services.CreateScope().ServiceProvider.GetRequiredService<T>();
        // Creates the tables straight from the model, with the SQLite mappings, before any query;
        // the in-memory database starts empty.
        Request<CyvidexDbContext>().Database.EnsureCreated();

        // Sign-ins: the first creates the user, the next updates it; one without an e-mail gets a placeholder.
        var provisioning = new UserProvisioningService(Request<CyvidexDbContext>(), Request<ILogger<UserProvisioningService>>());
        // Ends as the user of the final sign-in, which the back-fill, the invite claim and the
        // deletion request all act on.
        User? last = null;
        foreach (var signIn in input.GetProperty("signIns").EnumerateArray())
        {
            // A sign-in is matched by subject first, then by e-mail, but only against a user with
            // no subject or a fixture subject. A blank e-mail gives a new user whose e-mail is its
            // id plus the placeholder suffix, and whose name is that e-mail when the name is blank
            // too.
            last = await provisioning.ProvisionFromClaimsAsync(signIn.GetProperty("subject").GetString()!,
                signIn.GetProperty("email").GetString()!, signIn.GetProperty("name").GetString()!,
                signIn.GetProperty("roles").EnumerateArray().Select(r => r.GetString()!).ToList(),
                signIn.TryGetProperty("locale", out var l) ? l.GetString() : null, default);
            Console.WriteLine($"sign-in {signIn.GetProperty("subject").GetString()}: user {last.Id} '{last.DisplayName}' <{last.Email}> roles {last.Roles} created {last.CreatedAt:u}");
        }
        var backfill = input.GetProperty("backfill");
        // last! needs at least one sign-in in the input. The back-fill targets the final sign-in's
        // user, so the input ends with the e-mail-less sign-in for a placeholder to be upgraded.
        await provisioning.BackfillPlaceholderIdentityAsync(last!.Id, backfill.GetProperty("email").GetString()!, backfill.GetProperty("name").GetString()!, default);
        var db = Request<CyvidexDbContext>();
        Console.WriteLine($"back-filled placeholder: {string.Join(", ", db.Users.Select(u => u.DisplayName + " <" + u.Email + ">"))}");

        // Organisation, invite link, claim.
        var o = input.GetProperty("organization");
        // This Enum.Parse is case-sensitive, unlike the commands in Program.cs, so kind must match
        // an OrganizationKind name exactly or ArgumentException is thrown.
        var org = new Organization { Name = o.GetProperty("name").GetString()!, Slug = o.GetProperty("slug").GetString()!,
            Kind = Enum.Parse<OrganizationKind>(o.GetProperty("kind").GetString()!) };
        db.Organizations.Add(org);
        await db.SaveChangesAsync();
        // The query has no ordering, so the acting admin is whichever user the database returns
        // first; it acts for the rotation, the revocation and the flag changes.
        var adminId = db.Users.First().Id;
        // Rotate, preview, claim and revoke each get a service on a new context, so each step
        // reads what the previous one saved rather than entities still tracked in memory.
        var link = await new InviteLinkService(Request<CyvidexDbContext>()).RotateForOrgAsync(org.Id, OrgRole.Member, adminId, default);
        var preview = await new InviteLinkService(Request<CyvidexDbContext>()).PreviewAsync(link.Token, default);
        Console.WriteLine($"invite link for {preview?.Organization?.Name}: token {link.Token}");
        var claimed = await new InviteLinkService(Request<CyvidexDbContext>()).ClaimAsync(link.Token, last.Id, default);
        Console.WriteLine($"claimed by {last.DisplayName}: redemptions {claimed?.RedemptionCount}, memberships {Request<CyvidexDbContext>().OrganizationMemberships.Count()}");
        await new InviteLinkService(Request<CyvidexDbContext>()).RevokeForOrgAsync(org.Id, adminId, default);
        Console.WriteLine($"after revoke the token claims: {(await new InviteLinkService(Request<CyvidexDbContext>()).ClaimAsync(link.Token, adminId, default)) is not null}");

        // Notification preferences.
        var prefs = new NotificationPreferenceService(Request<CyvidexDbContext>());
        // ToList finishes the user query before any update runs; the preference service writes
        // through its own context.
        foreach (var user in Request<CyvidexDbContext>().Users.ToList())
        {
            // A user opts out only on an exact, case-sensitive match between their e-mail and one
            // of the input's strings.
            var optOut = input.GetProperty("emailOptOuts").EnumerateArray().Any(e => e.GetString() == user.Email);
            await prefs.UpdateAsync(user.Id, email: !optOut, toast: true, push: false);
        }
        Console.WriteLine($"e-mail disabled for: {string.Join(", ", await prefs.GetEmailDisabledAddressesAsync())}");

        // Feature flags: set what the input names, then read every flag's effective value.
        var flags = Request<IFeatureFlagService>();
        foreach (var flag in input.GetProperty("flags").EnumerateObject())
            Console.WriteLine($"set {flag.Name}={flag.Value.GetBoolean()}: {(await flags.SetAsync(flag.Name, flag.Value.GetBoolean(), adminId) ? "saved" : "refused (unknown key)")}");
        foreach (var state in await Request<IFeatureFlagService>().GetStatesAsync())
            Console.WriteLine($"  {state.Key,-36} {(state.Enabled ? "on" : "off")}{(state.IsOverridden ? " (override)" : "")}");

        // Translations of the organisation's fields.
        var tdb = Request<CyvidexDbContext>();
        foreach (var t in input.GetProperty("translations").EnumerateArray())
            tdb.Translations.Add(new Translation { EntityType = nameof(Organization), EntityId = org.Id, Field = t.GetProperty("field").GetString()!,
                Locale = t.GetProperty("locale").GetString()!, Value = t.GetProperty("value").GetString()! });
        await tdb.SaveChangesAsync();
        foreach (var locale in input.GetProperty("lookupLocales").EnumerateArray().Select(e => e.GetString()!))
        {
            var fields = await Request<ITranslationLookup>().GetForEntityAsync(nameof(Organization), org.Id, locale);
            Console.WriteLine($"translations in {locale}: {string.Join(", ", fields.Select(f => f.Key + "=" + f.Value))}");
        }

        // The website, resolved by slug, and its media when a blob store is given.
        var w = input.GetProperty("website");
        var website = new Website { OrganizationId = org.Id, Slug = w.GetProperty("slug").GetString()!,
            TemplateKey = w.GetProperty("templateKey").GetString()!, IsPublished = w.GetProperty("published").GetBoolean() };
        var wdb = Request<CyvidexDbContext>();
        wdb.Websites.Add(website);
        await wdb.SaveChangesAsync();
        var resolved = await new SiteResolver(Request<CyvidexDbContext>()).ResolveAsync(website.Slug, default);
        Console.WriteLine(resolved is null ? $"site '{website.Slug}': not published" : $"site '{resolved.Slug}': website {resolved.WebsiteId}, template {resolved.TemplateKey}");
        if (blobConnection is not null)
        {
            var m = input.GetProperty("media");
            var media = new SiteMediaService(new AzureSiteMediaBlobStore(new BlobServiceClient(blobConnection)), Request<CyvidexDbContext>());
            // The media file is found next to the input file, not in the working directory. For
            // input /data/in.json with file logo.png, this opens /data/logo.png, and
            // Path.GetExtension passes .png with its dot.
            var path = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(inputFile))!, m.GetProperty("file").GetString()!);
            await using var file = File.OpenRead(path);
            var uploaded = await media.UploadAsync(website.Id, file, m.GetProperty("contentType").GetString()!, m.GetProperty("alt").GetString(), Path.GetExtension(path), default);
            var served = await media.OpenAsync(uploaded.Id, default);
            Console.WriteLine($"media {media.ResolveUrl(uploaded.Id)} -> blob {uploaded.BlobPath}, served: {(served is null ? "no" : new StreamReader(served.Content).ReadToEnd().Length + " bytes " + served.ContentType)}");
        }

        // Account deletion: the placeholder user asks to be deleted; the wiper runs once the request is due.
        var ddb = Request<CyvidexDbContext>();
        // Setting ScheduledFor to the current time makes the request due by the time WipeDueAsync
        // runs just after.
        ddb.AccountDeletionRequests.Add(new AccountDeletionRequest { UserId = last.Id, RequestedAt = DateTimeOffset.UtcNow, ScheduledFor = DateTimeOffset.UtcNow });
        await ddb.SaveChangesAsync();
        // The users and memberships are read on fresh contexts after the wipe, so they show what
        // it removed.
        Console.WriteLine($"wiped {await Request<IUserDataWiper>().WipeDueAsync()} account(s); users left: {string.Join(", ", Request<CyvidexDbContext>().Users.Select(u => u.DisplayName))}; memberships left: {Request<CyvidexDbContext>().OrganizationMemberships.Count()}");
    }
}
