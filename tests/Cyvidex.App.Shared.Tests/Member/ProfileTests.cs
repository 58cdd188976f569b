/*
 * Exercises the member profile pages against a fake API held by a UiContext: notification
 * preferences, privacy (account deletion and data export), personal details, password change,
 * billing with memberships, and the theme switch in settings. Each test registers answers for the
 * routes the page calls and renders the MudBlazor providers the layout would host. It then drives
 * the page through data-testid selectors and checks both the visible markup or toast and the
 * request recorded in ui.Api.Calls. Where a page reloads after a write, the test registers the GET
 * again before the click so that the reload sees the new state.
 */
using System.Net;
using System.Net.Http.Json;
using Cyvidex.App.Shared.Pages.ProfilePages;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Theming;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Cyvidex.Shared.Dtos.Privacy;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Cyvidex.App.Shared.Tests.Member;

public class ProfileTests
{
    /// <summary>The host's system browser, which TwoFactorSection and ProfileBilling inject; UiContext doesn't register one.</summary>
    private sealed class NoBrowser : IExternalBrowser
    {
        /// <summary>
        /// Completes at once and opens nothing, so pages that launch a link can run inside the test
        /// without leaving it.
        /// </summary>
        public Task OpenAsync(string url, CancellationToken ct = default) => Task.CompletedTask;
    }

    /// <summary>The popover provider MainLayout hosts, and the snackbar provider whose markup shows the toasts.</summary>
    private static IRenderedComponent<MudSnackbarProvider> Providers(UiContext ui)
    {
        // Every test in this class calls this before rendering its page, so the popovers and
        // toasts the page raises have a host. Only the snackbar handle is returned, because toasts
        // are read from its markup, not the page's.
        ui.Render<MudPopoverProvider>();
        return ui.Render<MudSnackbarProvider>();
    }

    /// <summary>
    /// A pending deletion request created now and scheduled for the given moment, with a cancel
    /// link and a fresh Guid on each call.
    /// </summary>
    private static AccountDeletionRequestDto Pending(DateTimeOffset on) =>
        new(Guid.NewGuid(), DateTimeOffset.UtcNow, on, "https://cancel.test");

    // ── Notifications ────────────────────────────────────────────────────

    [Fact]
    public async Task Turning_on_push_notifications_saves_all_channels_and_confirms()
    {
        await using var ui = new UiContext();
        // The stored preferences load with email on and push off, which the first two assertions
        // then confirm.
        ui.Api.Json("GET /api/v1/profile/notifications", new NotificationPreferencesDto(true, true, false, false, false));
        // The PUT answers 204 No Content, so success can only show through the toast.
        ui.Api.Status("PUT /api/v1/profile/notifications", HttpStatusCode.NoContent);
        var toasts = Providers(ui);

        var cut = ui.Render<ProfileNotifications>();
        // The switches appear only after the preferences load, so the test waits for one before
        // reading any.
        cut.WaitForAssertion(() => cut.Find("input[data-testid=notif-push]"));
        Assert.True(cut.Find("input[data-testid=notif-email]").HasAttribute("checked"));
        Assert.False(cut.Find("input[data-testid=notif-push]").HasAttribute("checked"));
        // Toggles push on; the Assert.Single below also proves the toggle alone sends no PUT.
        cut.Find("input[data-testid=notif-push]").Change(true);
        cut.Find("button[data-testid=notif-save]").Click();

        toasts.WaitForAssertion(() => Assert.Contains("Your notification settings have been saved.", toasts.Markup));
        // Assert.Single fails if the save went out twice or not at all.
        var put = Assert.Single(ui.Api.Calls, c => c.Call == "PUT /api/v1/profile/notifications");
        // The body carries every channel, not just the changed one: email stays true from the
        // load, push is now true and sms remains false.
        Assert.Contains("\"email\":true", put.Body);
        Assert.Contains("\"push\":true", put.Body);
        Assert.Contains("\"sms\":false", put.Body);
    }

    [Fact]
    public async Task A_refused_notification_save_shows_the_error()
    {
        await using var ui = new UiContext();
        ui.Api.Json("GET /api/v1/profile/notifications", new NotificationPreferencesDto(true, true, false, false, false));
        // A 400 from the PUT must turn into an error toast.
        ui.Api.Status("PUT /api/v1/profile/notifications", HttpStatusCode.BadRequest);
        var toasts = Providers(ui);

        var cut = ui.Render<ProfileNotifications>();
        // Saves the loaded preferences unchanged; the button is looked up only after it has
        // rendered.
        cut.WaitForElement("button[data-testid=notif-save]").Click();

        toasts.WaitForAssertion(() => Assert.Contains("We couldn't save your notification settings.", toasts.Markup));
        // The success toast must not appear alongside the error one.
        Assert.DoesNotContain("have been saved", toasts.Markup);
    }

    // ── Privacy: account deletion ────────────────────────────────────────

    [Fact]
    public async Task Requesting_account_deletion_needs_the_typed_phrase_then_shows_the_scheduled_date()
    {
        await using var ui = new UiContext();
        // A fixed moment in UTC; the expected text below is derived from its local date, so the
        // test does not depend on the machine's time zone.
        var on = new DateTimeOffset(2030, 5, 14, 12, 0, 0, TimeSpan.Zero);
        ui.Api.Json("GET /api/v1/me/exports", Array.Empty<DataExportRequestDto>());
        // With no pending request at first, the page offers the delete button.
        ui.Api.Json("GET /api/v1/me/account/deletion", new GetDeletionResponse(null));
        ui.Api.Status("POST /api/v1/me/account/deletion", HttpStatusCode.Accepted);
        Providers(ui);
        // The confirmation dialog renders inside this provider, not inside the page, so its inputs
        // are looked up on dialogs.
        var dialogs = ui.Render<MudDialogProvider>();

        var cut = ui.Render<ProfilePrivacy>();
        cut.WaitForElement("button[data-testid=account-deletion-delete]").Click();
        dialogs.WaitForAssertion(() => dialogs.Find("input[data-testid=account-deletion-name-input]"));
        // Save stays disabled until the confirmation phrase has been typed.
        Assert.True(dialogs.Find("button[data-testid=account-deletion-save]").HasAttribute("disabled"));
        dialogs.Find("input[data-testid=account-deletion-name-input]").Input("DELETE");
        // Registered again before the click so that the reload after the POST returns the pending
        // request and the page switches to its scheduled state.
        ui.Api.Json("GET /api/v1/me/account/deletion", new GetDeletionResponse(Pending(on)));
        ui.Api.Latency = TimeSpan.FromMilliseconds(20);
        dialogs.Find("button[data-testid=account-deletion-save]").Click();

        // The page is expected to print the scheduled day in local time as yyyy-MM-dd, so the
        // expectation is converted the same way.
        var date = on.ToLocalTime().ToString("yyyy-MM-dd");
        cut.WaitForAssertion(() => Assert.Contains($"Your account is scheduled for deletion on {date}.", cut.Markup));
        var post = Assert.Single(ui.Api.Calls, c => c.Call == "POST /api/v1/me/account/deletion");
        // The typed phrase travels in the POST body as confirmationPhrase.
        Assert.Contains("\"confirmationPhrase\":\"DELETE\"", post.Body);
        // Once a deletion is scheduled, the page offers to cancel the pending request.
        Assert.NotNull(cut.Find("button[data-testid=account-deletion-cancel-pending]"));
    }

    [Fact]
    public async Task A_sole_admin_is_refused_deletion_and_shown_the_organisations_that_block_it()
    {
        await using var ui = new UiContext();
        ui.Api.Json("GET /api/v1/me/exports", Array.Empty<DataExportRequestDto>());
        ui.Api.Json("GET /api/v1/me/account/deletion", new GetDeletionResponse(null));
        // A 409 whose body carries code sole_admin and the organisations that would lose their
        // only administrator.
        ui.Api.On("POST /api/v1/me/account/deletion", _ => new HttpResponseMessage(HttpStatusCode.Conflict)
        {
            Content = JsonContent.Create(new { code = "sole_admin", blockingOrgs = new[] { new BlockingOrgDto(Guid.NewGuid(), "Riverside Gym", "Gym") } }),
        });
        Providers(ui);
        var dialogs = ui.Render<MudDialogProvider>();

        var cut = ui.Render<ProfilePrivacy>();
        cut.WaitForElement("button[data-testid=account-deletion-delete]").Click();
        dialogs.WaitForElement("input[data-testid=account-deletion-name-input]").Input("DELETE");
        dialogs.Find("button[data-testid=account-deletion-save]").Click();

        // Each blocking organisation is listed as its name followed by its kind in parentheses.
        dialogs.WaitForAssertion(() => Assert.Contains("Riverside Gym (Gym)", dialogs.Markup));
        Assert.Contains("only administrator of these organisations", dialogs.Markup);
        // The dialog drops its save button, so the request cannot be retried from it.
        Assert.Empty(dialogs.FindAll("button[data-testid=account-deletion-save]"));
        // The page itself must not switch to the scheduled state.
        Assert.DoesNotContain("scheduled for deletion", cut.Markup);
    }

    [Fact]
    public async Task Cancelling_a_pending_deletion_deletes_the_request_and_offers_deletion_again()
    {
        await using var ui = new UiContext();
        ui.Api.Json("GET /api/v1/me/exports", Array.Empty<DataExportRequestDto>());
        // The page loads already in the pending state, with deletion thirty days away.
        ui.Api.Json("GET /api/v1/me/account/deletion", new GetDeletionResponse(Pending(DateTimeOffset.UtcNow.AddDays(30))));
        ui.Api.Status("DELETE /api/v1/me/account/deletion", HttpStatusCode.NoContent);
        var toasts = Providers(ui);
        ui.Render<MudDialogProvider>();

        var cut = ui.Render<ProfilePrivacy>();
        cut.WaitForAssertion(() => Assert.Contains("scheduled for deletion on", cut.Markup));
        // The click alone sends the DELETE; the test confirms no dialog along the way.
        cut.Find("button[data-testid=account-deletion-cancel-pending]").Click();

        // After the DELETE the page offers deletion again.
        cut.WaitForAssertion(() => cut.Find("button[data-testid=account-deletion-delete]"));
        Assert.DoesNotContain("scheduled for deletion on", cut.Markup);
        Assert.Contains(ui.Api.Calls, c => c.Call == "DELETE /api/v1/me/account/deletion");
        toasts.WaitForAssertion(() => Assert.Contains("The deletion of your account has been cancelled.", toasts.Markup));
    }

    // ── Privacy: data export ─────────────────────────────────────────────

    [Fact]
    public async Task Requesting_a_data_export_posts_it_and_lists_the_exports_with_a_download_link()
    {
        await using var ui = new UiContext();
        // A finished export with a download URL and a size of 1024, and a queued one with neither.
        var ready = new DataExportRequestDto(Guid.NewGuid(), "Ready", DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow, null, "https://files.test/export.zip", 1024);
        var queued = new DataExportRequestDto(Guid.NewGuid(), "Queued", DateTimeOffset.UtcNow, null, null, null, null);
        ui.Api.Json("GET /api/v1/me/account/deletion", new GetDeletionResponse(null));
        ui.Api.Json("GET /api/v1/me/exports", new[] { ready });
        ui.Api.Status("POST /api/v1/me/exports", HttpStatusCode.Accepted);
        var toasts = Providers(ui);
        ui.Render<MudDialogProvider>();

        var cut = ui.Render<ProfilePrivacy>();
        // The ready export's link points straight at its file URL.
        cut.WaitForAssertion(() => Assert.Equal("https://files.test/export.zip", cut.Find("[data-testid=data-export-download]").GetAttribute("href")));
        // Registered again before the click so that the list reloaded after the POST shows both
        // exports, the queued one first.
        ui.Api.Json("GET /api/v1/me/exports", new[] { queued, ready });
        cut.Find("button[data-testid=data-export-new]").Click();

        toasts.WaitForAssertion(() => Assert.Contains("Your data export has been requested.", toasts.Markup));
        // The reload after the request lists both rows, so the new queued entry appears without a
        // page refresh.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("[data-testid=data-export-row]").Count));
        Assert.Contains("Queued", cut.Markup);
        // Exactly one POST, so the click does not submit twice.
        Assert.Single(ui.Api.Calls, c => c.Call == "POST /api/v1/me/exports");
    }

    [Fact]
    public async Task A_data_export_over_the_daily_limit_says_so()
    {
        await using var ui = new UiContext();
        ui.Api.Json("GET /api/v1/me/account/deletion", new GetDeletionResponse(null));
        ui.Api.Json("GET /api/v1/me/exports", Array.Empty<DataExportRequestDto>());
        // A 429 with code daily_limit, which the page must map to its own limit message.
        ui.Api.On("POST /api/v1/me/exports", _ => new HttpResponseMessage(HttpStatusCode.TooManyRequests)
        {
            Content = JsonContent.Create(new { code = "daily_limit" }),
        });
        var toasts = Providers(ui);
        ui.Render<MudDialogProvider>();

        var cut = ui.Render<ProfilePrivacy>();
        cut.WaitForElement("button[data-testid=data-export-new]").Click();

        toasts.WaitForAssertion(() => Assert.Contains("You have reached today's limit for data exports.", toasts.Markup));
        // No success toast may appear alongside the limit one.
        Assert.DoesNotContain("has been requested", toasts.Markup);
    }

    // ── Personal details ─────────────────────────────────────────────────

    private static ProfileDetailsDto Details() => new(
        "Ada Lovelace", "ada@example.org", "020 7946 0000", "12 St James's Square", null, "London", "SW1Y 4JH", null, "GB", new DateOnly(1990, 12, 10));

    [Fact]
    public async Task Editing_personal_details_shows_the_stored_ones_and_puts_the_changes()
    {
        await using var ui = new UiContext();
        // The form is filled from this GET before any edit.
        ui.Api.Json("GET /api/v1/profile/details", Details());
        ui.Api.Status("PUT /api/v1/profile/details", HttpStatusCode.NoContent);
        var toasts = Providers(ui);

        var cut = ui.Render<ProfileDetails>();
        cut.WaitForAssertion(() => Assert.Equal("Ada Lovelace", cut.Find("input[data-testid=details-name]").GetAttribute("value")));
        Assert.Equal("ada@example.org", cut.Find("input[data-testid=details-email]").GetAttribute("value"));
        // Only the name and city change; the rest of the form keeps the loaded values.
        cut.Find("input[data-testid=details-name]").Input("Ada King");
        cut.Find("input[data-testid=details-city]").Input("Cambridge");
        // Waits for submit to become enabled after the edits before clicking it.
        cut.WaitForAssertion(() => Assert.False(cut.Find("button[data-testid=details-submit]").HasAttribute("disabled")));
        cut.Find("button[data-testid=details-submit]").Click();

        toasts.WaitForAssertion(() => Assert.Contains("Your details have been saved.", toasts.Markup));
        var put = Assert.Single(ui.Api.Calls, c => c.Call == "PUT /api/v1/profile/details");
        // The PUT sends the whole record: the two edited fields plus unchanged ones, such as the
        // phone and the date of birth serialised as an ISO date.
        Assert.Contains("\"displayName\":\"Ada King\"", put.Body);
        Assert.Contains("\"city\":\"Cambridge\"", put.Body);
        Assert.Contains("\"dateOfBirth\":\"1990-12-10\"", put.Body);
        Assert.Contains("\"phone\":\"020 7946 0000\"", put.Body);
    }

    [Fact]
    public async Task Personal_details_without_a_name_are_refused_and_not_sent()
    {
        await using var ui = new UiContext();
        ui.Api.Json("GET /api/v1/profile/details", Details());
        Providers(ui);

        var cut = ui.Render<ProfileDetails>();
        // Clears the name; validation must then stop the submit click.
        cut.WaitForElement("input[data-testid=details-name]").Input("");
        cut.Find("button[data-testid=details-submit]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Please enter your name.", cut.Markup));
        // No PUT of any kind leaves the page when the name is empty.
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call.StartsWith("PUT"));
    }

    // ── Security ─────────────────────────────────────────────────────────

    private static UiContext SecurityContext()
    {
        // The caller owns the returned context and disposes of it with await using.
        var ui = new UiContext();
        // Added before any component renders, since the container must supply it when a section
        // that injects it is created.
        ui.Services.AddSingleton<IExternalBrowser>(new NoBrowser());
        ui.Api.Json("GET /api/v1/me", UiContext.Member("Ada"));
        // MFA status with nothing enrolled and IsDatabaseIdentity set; both security tests render
        // against this state.
        ui.Api.Json("GET /api/v1/profile/security/mfa", new MfaStatusDto([], false, ["otp"], false, IsDatabaseIdentity: true));
        ui.Api.Status("POST /api/v1/profile/security/password", HttpStatusCode.NoContent);
        return ui;
    }

    [Fact]
    public async Task Changing_the_password_posts_the_new_one_and_confirms()
    {
        await using var ui = SecurityContext();
        var toasts = Providers(ui);
        ui.Render<MudDialogProvider>();

        var cut = ui.Render<ProfileSecurity>();
        // Waits for the new-password input before typing into it.
        cut.WaitForElement("input[data-testid=password-new]").Input("correct horse");
        cut.Find("input[data-testid=password-confirm]").Input("correct horse");
        cut.WaitForAssertion(() => Assert.False(cut.Find("button[data-testid=password-change-submit]").HasAttribute("disabled")));
        // The click runs through the renderer's dispatcher and is awaited, so the submit handler
        // has started before the checks below.
        await cut.InvokeAsync(() => cut.Find("button[data-testid=password-change-submit]").Click());

        toasts.WaitForAssertion(() => Assert.Contains("Your password has been changed.", toasts.Markup));
        var post = Assert.Single(ui.Api.Calls, c => c.Call == "POST /api/v1/profile/security/password");
        // The new password goes out as newPassword.
        Assert.Contains("\"newPassword\":\"correct horse\"", post.Body);
        // The current-email field shows the address from the /me answer.
        Assert.Contains("ada@example.org", cut.Find("[data-testid=email-current]").TextContent);
    }

    [Fact]
    public async Task A_password_confirmation_that_does_not_match_is_refused_and_not_sent()
    {
        await using var ui = SecurityContext();
        Providers(ui);
        ui.Render<MudDialogProvider>();

        var cut = ui.Render<ProfileSecurity>();
        cut.WaitForElement("input[data-testid=password-new]").Input("correct horse");
        // Differs from the new password by its last letter only.
        cut.Find("input[data-testid=password-confirm]").Input("correct horsf");
        await cut.InvokeAsync(() => cut.Find("button[data-testid=password-change-submit]").Click());

        cut.WaitForAssertion(() => Assert.Contains("The passwords do not match.", cut.Markup));
        // A mismatch stops the POST before it is sent.
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call == "POST /api/v1/profile/security/password");
    }

    // ── Billing & memberships ────────────────────────────────────────────

    [Fact]
    public async Task Billing_and_memberships_show_the_subscriptions_invoices_and_organisations_the_api_returned()
    {
        await using var ui = new UiContext();
        ui.Services.AddSingleton<IExternalBrowser>(new NoBrowser());
        var periodEnd = new DateTimeOffset(2030, 7, 1, 12, 0, 0, TimeSpan.Zero);
        // 1990 in minor units, paid, with a pay link, issued a month before the period end.
        var invoice = new OrgMemberInvoiceDto(Guid.NewGuid(), 1990, "EUR", periodEnd.AddMonths(-1), null, InvoiceStatus.Paid, "https://pay.test/inv");
        // An active Gold plan paid by SEPA direct debit whose period ends at periodEnd.
        var sub = new OrgMemberSubscriptionDto(Guid.NewGuid(), Guid.NewGuid(), "Gold", OrgMemberSubscriptionStatus.Active,
            PaymentMethod.SepaDirectDebit, periodEnd, false, true, [invoice]);
        ui.Api.Json("GET /api/v1/profile/billing", new[] { new ProfileBillingRowDto(Guid.NewGuid(), "Riverside Gym", sub) });
        ui.Api.Json("GET /api/v1/profile/memberships", new[]
        {
            new ProfileMembershipDto(Guid.NewGuid(), "Riverside Gym", OrganizationKind.Gym, OrgRole.Member | OrgRole.Trainer, MembershipStatus.Active, periodEnd.AddYears(-1), true),
        });
        Providers(ui);

        var billing = ui.Render<ProfileBilling>();
        billing.WaitForAssertion(() => Assert.Contains("Gold", billing.Markup));
        Assert.Contains("Riverside Gym", billing.Markup);
        Assert.Contains("SEPA Direct Debit", billing.Markup);
        // Formatted with the current culture's short date pattern, as the page is expected to
        // print the next payment.
        Assert.Contains($"Next payment on {periodEnd:d}", billing.Markup);
        // 1990 minor units become 19.90; formatting through the current culture keeps the decimal
        // separator the same as the page's.
        Assert.Contains($"{19.90m:0.00} EUR", billing.Markup);
        Assert.Contains("Paid", billing.Markup);

        var memberships = ui.Render<ProfileMemberships>();
        memberships.WaitForAssertion(() => Assert.Single(memberships.FindAll("[data-testid=membership-row]")));
        var row = memberships.Find("[data-testid=membership-row]").TextContent;
        Assert.Contains("Riverside Gym", row);
        // The combined Member | Trainer role is expected as a comma-separated list.
        Assert.Contains("Role: Member, Trainer", row);
        Assert.Contains("Manage subscription", row);
    }

    // ── Settings ─────────────────────────────────────────────────────────

    [Fact]
    public async Task Switching_the_theme_in_settings_sets_dark_mode_on_the_theme_provider()
    {
        await using var ui = new UiContext();
        ui.Api.Json("GET /api/v1/me", UiContext.Member("Ada"));
        Providers(ui);
        // Resolved from the same container the page uses, so the page's change is visible here.
        var theme = ui.Services.GetRequiredService<IThemeProvider>();

        var cut = ui.Render<Settings>();
        // One click on the switcher must turn dark mode on, checked straight after the click
        // without waiting.
        cut.WaitForElement("button[data-testid=theme-switcher]").Click();

        Assert.True(theme.IsDarkMode);
    }
}
