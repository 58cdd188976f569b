/*
 * Integration tests for the data services against the in-memory SQLite fixture. They cover invite
 * links, notification preferences, feature flags, translation fallback, user provisioning from
 * sign-in claims, account deletion, audit stamping and site resolution, plus site media against a
 * running Azurite blob store. Most tests write through the fixture's scoped context, call a
 * service, then read back through FreshDb, so assertions see saved rows rather than entities
 * tracked in memory. SiteMediaTests is its own class and is the only one that takes the Azurite
 * class fixture.
 */
using Azure.Storage.Blobs;
using Cyvidex.Data;
using Cyvidex.Data.Services;
using Cyvidex.Data.Services.FeatureFlags;
using Cyvidex.Domain.Entities;
using Cyvidex.Domain.Enums;
using Cyvidex.Domain.Requests;
using Cyvidex.Sites;
using Cyvidex.Sites.Media;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging.Abstractions;

namespace Cyvidex.Tests;

public class DataServicesTests
{
    /// <summary>
    /// Saves a gym organization whose slug is the name lowercased with spaces turned into hyphens.
    /// SaveChanges runs at once, so the returned org already has its id and audit fields.
    /// </summary>
    private static Organization Org(CyvidexDbContext db, string name = "Riverside Gym")
    {
        var org = new Organization { Name = name, Slug = name.ToLowerInvariant().Replace(' ', '-'), Kind = OrganizationKind.Gym };
        db.Organizations.Add(org);
        db.SaveChanges();
        return org;
    }

    [Fact]
    public async Task Invite_links_rotate_revoke_preview_and_claim_for_an_org_and_the_neutral_link()
    {
        using var data = new DataFixture();
        var org = Org(data.Db);
        // Each call is its own request, as in the API.
        InviteLinkService Invites() => new(data.FreshDb());
        var admin = Guid.NewGuid();
        var member = Guid.NewGuid();

        // Rotating again replaces the org's link: the first token stops previewing and claiming,
        // and GetForOrgAsync returns the second link.
        var first = await Invites().RotateForOrgAsync(org.Id, OrgRole.Trainer, admin, default);
        var second = await Invites().RotateForOrgAsync(org.Id, OrgRole.Member, admin, default);
        Assert.NotEqual(first.Token, second.Token);
        Assert.Equal(admin, second.CreatedBy);
        Assert.Null(await Invites().PreviewAsync(first.Token, default));
        Assert.Equal("Riverside Gym", (await Invites().PreviewAsync(second.Token, default))!.Organization!.Name);
        Assert.Equal(second.Id, (await Invites().GetForOrgAsync(org.Id, default))!.Id);

        // Claiming twice as the same user raises the redemption count to 2 but leaves one
        // membership. Its role comes from the current link (Member), not from the first rotation's
        // Trainer role.
        Assert.Equal(1, (await Invites().ClaimAsync(second.Token, member, default))!.RedemptionCount);
        Assert.Equal(2, (await Invites().ClaimAsync(second.Token, member, default))!.RedemptionCount);
        var membership = await data.FreshDb().OrganizationMemberships.SingleAsync();
        Assert.Equal((member, org.Id, OrgRole.Member, MembershipStatus.Active), (membership.UserId, membership.OrganizationId, membership.RoleInOrg, membership.Status));
        // A rotated-out token and an unknown token both claim as null.
        Assert.Null(await Invites().ClaimAsync(first.Token, member, default));
        Assert.Null(await Invites().ClaimAsync("no-such-token", member, default));

        // After revocation the org has no link, and its last token stops working.
        await Invites().RevokeForOrgAsync(org.Id, admin, default);
        Assert.Null(await Invites().GetForOrgAsync(org.Id, default));
        Assert.Null(await Invites().ClaimAsync(second.Token, member, default));

        // The neutral link has no default role. Claiming it counts a redemption but adds no
        // membership, so the membership total stays at one.
        var neutral = await Invites().RotateNeutralAsync(admin, default);
        Assert.Null(neutral.DefaultRole);
        Assert.Equal(neutral.Id, (await Invites().GetNeutralAsync(default))!.Id);
        Assert.Equal(1, (await Invites().ClaimAsync(neutral.Token, Guid.NewGuid(), default))!.RedemptionCount);
        Assert.Equal(1, await data.FreshDb().OrganizationMemberships.CountAsync());
        await Invites().RevokeNeutralAsync(admin, default);
        Assert.Null(await Invites().GetNeutralAsync(default));
    }

    [Fact]
    public async Task Notification_preferences_default_on_update_and_list_email_opt_outs()
    {
        using var data = new DataFixture();
        var prefs = new NotificationPreferenceService(data.Db);
        // This email has surrounding spaces and capitals; the opt-out list expects it trimmed and
        // lowercased.
        var ada = new User { Email = " Ada@Example.org ", DisplayName = "Ada" };
        var bob = new User { Email = "bob@example.org", DisplayName = "Bob" };
        data.Db.Users.AddRange(ada, bob);
        await data.Db.SaveChangesAsync();

        var created = await prefs.GetOrCreateAsync(ada.Id);
        // Defaults: email, toast and push on; the other two channels off.
        Assert.Equal((true, true, true, false, false), (created.Email, created.Toast, created.Push, created.Sms, created.WhatsApp));
        // A second call returns the same tracked instance rather than another row.
        Assert.Same(created, await prefs.GetOrCreateAsync(ada.Id));

        // UpdateAsync sets only email, toast and push; the other two channels keep their false
        // defaults.
        await prefs.UpdateAsync(ada.Id, email: false, toast: true, push: false);
        await prefs.UpdateAsync(bob.Id, email: true, toast: false, push: false);
        var stored = await data.FreshDb().NotificationPreferences.SingleAsync(p => p.UserId == ada.Id);
        Assert.Equal((false, true, false, false, false), (stored.Email, stored.Toast, stored.Push, stored.Sms, stored.WhatsApp));
        // Only the user whose email is switched off appears in the list.
        Assert.Equal(["ada@example.org"], await prefs.GetEmailDisabledAddressesAsync());
    }

    [Fact]
    public async Task Feature_flags_take_the_database_override_then_configuration_then_the_catalog_default()
    {
        // Configuration turns GlucoseIntegration on. The other two keys are left to their catalog
        // defaults, which the next asserts expect as on and off.
        using var data = new DataFixture(new() { ["Features:GlucoseIntegration"] = "true" });
        var flags = data.Get<IFeatureFlagService>();
        var admin = Guid.NewGuid();

        Assert.True(await flags.IsEnabledAsync("Features:GlucoseIntegration"));
        Assert.True(await flags.IsEnabledAsync("Features:TierEntitlements"));
        Assert.False(await flags.IsEnabledAsync("Features:WithingsIntegration"));

        // SetAsync stores a database override that beats configuration. For a key outside the
        // catalog it returns false and saves nothing.
        Assert.True(await flags.SetAsync("Features:GlucoseIntegration", false, admin));
        Assert.False(await flags.IsEnabledAsync("Features:GlucoseIntegration"));
        Assert.False(await flags.SetAsync("Features:Teleport", true, admin));
        Assert.Null(await data.FreshDb().FeatureFlags.SingleOrDefaultAsync(f => f.Key == "Features:Teleport"));

        var glucose = (await flags.GetStatesAsync()).Single(s => s.Key == "Features:GlucoseIntegration");
        // The state reports the effective value, that an override exists, and who set it.
        Assert.Equal((false, true, admin), (glucose.Enabled, glucose.IsOverridden, glucose.UpdatedByUserId));
    }

    [Fact]
    public async Task Translations_fall_back_from_the_locale_to_english_then_to_none()
    {
        using var data = new DataFixture();
        var id = Guid.NewGuid();
        data.Db.Translations.AddRange(
            new Translation { EntityType = "Exercise", EntityId = id, Field = "Name", Locale = "en", Value = "Squat" },
            new Translation { EntityType = "Exercise", EntityId = id, Field = "Name", Locale = "de", Value = "Kniebeuge" },
            new Translation { EntityType = "Exercise", EntityId = id, Field = "Cue", Locale = "en", Value = "Knees out" });
        await data.Db.SaveChangesAsync();
        var lookup = data.Get<ITranslationLookup>();

        // Name exists in German, so the German text wins. Cue has only English, so it falls back
        // to English. Tip has neither, so the lookup returns null.
        Assert.Equal("Kniebeuge", await lookup.GetAsync("Exercise", id, "Name", "de"));
        Assert.Equal("Knees out", await lookup.GetAsync("Exercise", id, "Cue", "de"));
        Assert.Null(await lookup.GetAsync("Exercise", id, "Tip", "de"));
        Assert.Null(await lookup.GetAsync("Exercise", Guid.NewGuid(), "Name", "en"));
        // GetForEntityAsync applies the same fallback per field and omits fields that have no text
        // at all.
        Assert.Equal(new Dictionary<string, string> { ["Name"] = "Kniebeuge", ["Cue"] = "Knees out" },
            await lookup.GetForEntityAsync("Exercise", id, "de"));
    }

    [Fact]
    public async Task Sign_in_claims_create_then_update_the_user_and_a_placeholder_is_back_filled()
    {
        using var data = new DataFixture();
        var provisioning = new UserProvisioningService(data.Db, NullLogger<UserProvisioningService>.Instance);

        // Unknown role names are dropped and Member is added, so Trainer plus an unknown name
        // gives Member | Trainer.
        var ada = await provisioning.ProvisionFromClaimsAsync("auth0|ada", "ada@example.org", "Ada", ["Trainer", "Astronaut"], "de", default);
        Assert.Equal((UserRole.Member | UserRole.Trainer, "de", "Ada"), (ada.Roles, ada.Locale, ada.DisplayName));
        // A later sign-in with the same subject updates the same user: the display name changes,
        // roles drop to Member with no role claims, and the stored locale stays when the claim
        // gives none.
        var again = await provisioning.ProvisionFromClaimsAsync("auth0|ada", "ada@example.org", "Ada Lovelace", [], null, default);
        Assert.Equal((ada.Id, UserRole.Member, "de", "Ada Lovelace"), (again.Id, again.Roles, again.Locale, again.DisplayName));

        // A row seeded with the fixture subject prefix is taken over on sign-in with matching
        // details instead of being duplicated.
        var seeded = new User { AuthSubject = UserProvisioningService.FixtureAuthSubjectPrefix + "eve", Email = "eve@example.org", DisplayName = "Eve" };
        data.Db.Users.Add(seeded);
        await data.Db.SaveChangesAsync();
        Assert.Equal(seeded.Id, (await provisioning.ProvisionFromClaimsAsync("auth0|eve", "eve@example.org", "Eve", [], null, default)).Id);

        // With an empty email and name, the service makes up a placeholder address ending in the
        // known suffix and uses it as the display name too.
        var anonymous = await provisioning.ProvisionFromClaimsAsync("apple|bob", "", "", [], null, default);
        Assert.EndsWith(UserProvisioningService.PlaceholderEmailSuffix, anonymous.Email);
        Assert.Equal(anonymous.Email, anonymous.DisplayName);
        // Backfilling replaces the placeholder identity; the test expects the user to be flagged
        // as test data afterwards.
        await provisioning.BackfillPlaceholderIdentityAsync(anonymous.Id, "bob@cyvidex.test", "Bob", default);
        var bob = await data.FreshDb().Users.SingleAsync(u => u.Id == anonymous.Id);
        Assert.Equal(("bob@cyvidex.test", "Bob", true), (bob.Email, bob.DisplayName, bob.IsE2eTestData));

        // Three users: the first one provisioned, the taken-over seed, and the placeholder one.
        Assert.Equal(3, await data.FreshDb().Users.CountAsync());
        Assert.True(await provisioning.ExistsAsync(bob.Id, default));
        Assert.False(await provisioning.ExistsAsync(Guid.NewGuid(), default));
    }

    [Fact]
    public async Task Due_account_deletions_remove_the_users_data_and_leave_an_anonymous_tombstone()
    {
        using var data = new DataFixture();
        var db = data.Db;
        // The leaving user has identifying fields set, so the tombstone check can show they are
        // cleared.
        var leaving = new User { Email = "leaving@example.org", DisplayName = "Leaving", AuthSubject = "auth0|l", City = "Bonn" };
        var staying = new User { Email = "staying@example.org", DisplayName = "Staying" };
        db.Users.AddRange(leaving, staying);
        var org = Org(db);
        foreach (var user in new[] { leaving, staying })
        {
            db.OrganizationMemberships.Add(new OrganizationMembership { UserId = user.Id, OrganizationId = org.Id });
            db.BodyMetrics.Add(new BodyMetric { UserId = user.Id, WeightKg = 70 });
        }
        // Only the request scheduled in the past is due; the other is 29 days away.
        db.AccountDeletionRequests.AddRange(
            new AccountDeletionRequest { UserId = leaving.Id, ScheduledFor = DateTimeOffset.UtcNow.AddDays(-1) },
            new AccountDeletionRequest { UserId = staying.Id, ScheduledFor = DateTimeOffset.UtcNow.AddDays(29) });
        await db.SaveChangesAsync();

        // WipeDueAsync returns how many accounts it wiped.
        Assert.Equal(1, await data.Get<IUserDataWiper>().WipeDueAsync());

        var after = data.FreshDb();
        // The wiped user's membership and body metric rows are gone, while the other user's
        // remain.
        Assert.Equal([staying.Id], await after.OrganizationMemberships.Select(m => m.UserId).ToListAsync());
        Assert.Equal([staying.Id], await after.BodyMetrics.Select(m => m.UserId).ToListAsync());
        Assert.Equal([staying.Id], await after.Users.Select(u => u.Id).ToListAsync());
        // The user row itself survives as a soft-deleted tombstone that the default query filter
        // hides; IgnoreQueryFilters reaches it.
        var tombstone = await after.Users.IgnoreQueryFilters().SingleAsync(u => u.Id == leaving.Id);
        // The email becomes the user id in N format (32 hex digits, no hyphens) at cyvidex.local,
        // and the sign-in subject and city are cleared.
        Assert.Equal(($"{leaving.Id:N}@cyvidex.local", null, null), (tombstone.Email, tombstone.AuthSubject, tombstone.City));
        Assert.NotNull(tombstone.DeletedAt);
        Assert.Equal(AccountDeletionStatus.Completed, (await after.AccountDeletionRequests.SingleAsync(r => r.UserId == leaving.Id)).Status);
        // A second run finds nothing due, because the request is now marked Completed.
        Assert.Equal(0, await data.Get<IUserDataWiper>().WipeDueAsync());
    }

    /// <summary>
    /// A TimeProvider whose current time the test sets by hand.
    /// </summary>
    private sealed class FixedClock(DateTimeOffset now) : TimeProvider
    {
        public DateTimeOffset Now { get; set; } = now;
        public override DateTimeOffset GetUtcNow() => Now;
    }

    /// <summary>
    /// Reports a fixed user as signed in, so saves can be stamped with that id.
    /// </summary>
    private sealed class SignedIn(Guid id) : ICurrentUserService
    {
        public Guid? CurrentUserId => id;
    }

    [Fact]
    public async Task Saving_an_auditable_row_stamps_who_and_when_it_was_created_and_updated()
    {
        var editor = Guid.NewGuid();
        var clock = new FixedClock(new DateTimeOffset(2026, 3, 1, 9, 0, 0, TimeSpan.Zero));
        // Replace swaps the registered clock and current user after the data services are added,
        // so the DbContext stamps rows with these.
        using var data = new DataFixture(more: s => s
            .Replace(ServiceDescriptor.Singleton<TimeProvider>(clock))
            .Replace(ServiceDescriptor.Scoped<ICurrentUserService>(_ => new SignedIn(editor))));

        var org = Org(data.Db);
        // On insert, the created and updated fields get the same time and user.
        Assert.Equal((clock.Now, editor, clock.Now, editor), (org.CreatedAt, org.CreatedBy, org.UpdatedAt, org.UpdatedBy));

        var created = clock.Now;
        // Two hours later an edit moves only the update time; the creation time stays.
        clock.Now = clock.Now.AddHours(2);
        org.Name = "Riverside Fitness";
        await data.Db.SaveChangesAsync();
        var stored = await data.FreshDb().Organizations.SingleAsync();
        Assert.Equal((created, clock.Now, editor), (stored.CreatedAt, stored.UpdatedAt, stored.UpdatedBy));
    }

    [Fact]
    public async Task A_published_site_resolves_by_slug_into_the_request_tenant()
    {
        using var data = new DataFixture();
        var org = Org(data.Db);
        // The draft site is unpublished and belongs to another org.
        data.Db.Websites.AddRange(
            new Website { OrganizationId = org.Id, Slug = "riverside", TemplateKey = "gym", IsPublished = true, CheckoutEnabled = true },
            new Website { OrganizationId = Guid.NewGuid(), Slug = "draft", TemplateKey = "spa" });
        await data.Db.SaveChangesAsync();
        var resolver = new SiteResolver(data.Db);

        var site = (await resolver.ResolveAsync("riverside", default))!;
        Assert.Equal((org.Id, "gym", true), (site.OrganizationId, site.TemplateKey, site.CheckoutEnabled));
        // Unpublished and unknown slugs both resolve to null.
        Assert.Null(await resolver.ResolveAsync("draft", default));
        Assert.Null(await resolver.ResolveAsync("nowhere", default));

        // The tenant starts unresolved, and Set fills it in for the request.
        var tenant = new SiteTenantContext();
        Assert.False(tenant.Resolved);
        tenant.Set(site.WebsiteId, site.OrganizationId, site.Slug, site.TemplateKey, site.CheckoutEnabled);
        Assert.Equal((true, site.WebsiteId, "riverside"), (tenant.Resolved, tenant.WebsiteId, tenant.Slug));
    }
}

/// <summary>
/// Receives the shared Azurite fixture through its constructor, so every test here uses the same
/// running blob service.
/// </summary>
public class SiteMediaTests(AzuriteFixture azurite) : IClassFixture<AzuriteFixture>
{
    private static MemoryStream Bytes(string text) => new(System.Text.Encoding.UTF8.GetBytes(text));

    [Fact]
    public async Task Media_is_uploaded_listed_and_served_for_published_sites_only()
    {
        using var data = new DataFixture();
        var published = new Website { OrganizationId = Guid.NewGuid(), Slug = "open", TemplateKey = "gym", IsPublished = true };
        var draft = new Website { OrganizationId = Guid.NewGuid(), Slug = "draft", TemplateKey = "gym" };
        data.Db.Websites.AddRange(published, draft);
        await data.Db.SaveChangesAsync();
        var store = new AzureSiteMediaBlobStore(new BlobServiceClient(azurite.ConnectionString));
        var media = new SiteMediaService(store, data.Db);

        var logo = await media.UploadAsync(published.Id, Bytes("logo"), "image/png", "Logo", ".png", default);
        var hero = await media.UploadAsync(published.Id, Bytes("hero"), "image/jpeg", null, ".jpg", default);
        var hidden = await media.UploadAsync(draft.Id, Bytes("secret"), "image/png", null, ".png", default);

        // A blob path is the website id, then the media id with the given extension.
        Assert.Equal($"{published.Id}/{logo.Id}.png", logo.BlobPath);
        Assert.True(await store.ExistsAsync(logo.BlobPath, default));
        // The expected list is the published site's media in upload order; the draft's file does
        // not appear.
        Assert.Equal([logo.Id, hero.Id], (await media.ListAsync(published.Id, default)).Select(m => m.Id));

        var served = (await media.OpenAsync(logo.Id, default))!;
        Assert.Equal(("image/png", "logo"), (served.ContentType, await new StreamReader(served.Content).ReadToEndAsync()));
        // Media of an unpublished site opens as null, just like an unknown id.
        Assert.Null(await media.OpenAsync(hidden.Id, default));
        Assert.Null(await media.OpenAsync(Guid.NewGuid(), default));
        // Public URLs are built from the media id alone.
        Assert.Equal($"/_media/{hero.Id}", media.ResolveUrl(hero.Id));

        // EnsureBlobAsync leaves an existing blob unchanged, so hero still reads back as its first
        // content. It writes a blob that is missing.
        await media.EnsureBlobAsync(hero.BlobPath, Bytes("other"), "image/jpeg", default);
        Assert.Equal("hero", await new StreamReader((await media.OpenAsync(hero.Id, default))!.Content).ReadToEndAsync());
        await media.EnsureBlobAsync("restored/key.png", Bytes("restored"), "image/png", default);
        Assert.True(await store.ExistsAsync("restored/key.png", default));
    }
}
