/*
 * Drives the sign-up wizard, the checkout return page, the member intro, the gym and hair salon
 * onboarding wizards, account claiming and invite joining through rendered components. Every
 * backend call is answered by a response registered on UiContext's fake API. Tests assert on
 * rendered markup, on the navigation manager's URI and on the recorded call list, whose JSON
 * bodies carry enums as numbers. Responses must be registered before rendering. Wizard tests move
 * one step at a time and wait for async loads before clicking the next control. The ActiveGym,
 * ActiveHairSalon and Invite helpers set the shared state a page reads as it renders: the active
 * organisation, the current URI and the pending invite service.
 */
using System.Net;
using AngleSharp.Dom;
using Bunit.TestDoubles;
using Cyvidex.App.Shared.Pages;
using Cyvidex.App.Shared.Pages.Claim;
using Cyvidex.App.Shared.Pages.OnboardingKind;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using IntroPage = Cyvidex.App.Shared.Pages.Onboarding;
using SignupPage = Cyvidex.App.Shared.Pages.Signup;

namespace Cyvidex.App.Shared.Tests.Member;

public class OnboardingTests
{
    /// <summary>
    /// Finds the MudBlazor input control whose trimmed label text equals the given label and
    /// returns its input or textarea; First throws when no label matches, so a renamed label fails
    /// the test at the lookup.
    /// </summary>
    private static IElement Field<T>(IRenderedComponent<T> cut, string label) where T : IComponent =>
        cut.FindAll(".mud-input-control").First(c => c.QuerySelector("label")?.TextContent.Trim() == label).QuerySelector("input, textarea")!;

    /// <summary>
    /// Picks the first button in document order whose trimmed text matches exactly, so Continue
    /// resolves to whichever Continue button the current step renders first.
    /// </summary>
    private static IElement Button<T>(IRenderedComponent<T> cut, string text) where T : IComponent =>
        cut.FindAll("button").First(b => b.TextContent.Trim() == text);

    /// <summary>
    /// The NavigationManager from the test services; its Uri is where tests read the page's
    /// redirects.
    /// </summary>
    private static NavigationManager Nav(UiContext ui) => ui.Services.GetRequiredService<NavigationManager>();

    // ── Sign up (/signup) ────────────────────────────────────────────────

    [Fact]
    public async Task Signing_up_creates_the_account_then_the_chosen_kind_of_organisation_and_starts_checkout_for_the_plan()
    {
        await using var ui = new UiContext();
        // The sign-up flow is exercised as a signed-out visitor.
        ui.Auth.IsLoggedIn = false;
        var orgId = Guid.NewGuid();
        // 4900 monthly cents is what the plan step shows as EUR 49.00/mo: 4900 / 100 = 49.00,
        // prefixed by the currency code.
        var tier = new PlatformPriceTierDto(Guid.NewGuid(), OrganizationKind.Spa, "pro", "Spa Pro", 0, "EUR", null, true) { MonthlyPriceCents = 4900 };
        ui.Api.Status("POST /api/v1/onboarding/signup", HttpStatusCode.OK);
        ui.Api.Json("POST /api/v1/onboarding/org", new OnboardingOrgDto(orgId, OrganizationKind.Spa, "calm"));
        ui.Api.Json("GET /api/v1/platform/pricing", new[] { tier });
        ui.Api.Json("POST /api/v1/onboarding/checkout", new OnboardingCheckoutSessionDto("https://checkout.test/s/1"));
        // MudSelect shows its options inside the popover provider rather than in the page's own
        // markup, so the provider is rendered separately and queried for the Spa item.
        var popovers = ui.Render<MudPopoverProvider>();
        var cut = ui.Render<SignupPage>();

        Field(cut, "Display name").Change("Ada");
        Field(cut, "Email").Change("ada@example.org");
        Field(cut, "Password").Change("s3cret-pass!");
        Button(cut, "Continue").Click();
        cut.WaitForAssertion(() => Assert.Contains("Set up your organisation", cut.Markup));
        // MouseDown on the select's input control opens its option list.
        cut.Find(".mud-select .mud-input-control").MouseDown();
        popovers.WaitForAssertion(() => popovers.FindAll(".mud-list-item").First(i => i.TextContent.Trim() == "Spa").Click());
        Field(cut, "Organisation name").Change("Calm Spa");
        Field(cut, "Web address (slug)").Change("calm");
        Button(cut, "Continue").Click();
        cut.WaitForAssertion(() => Assert.Contains("EUR 49.00/mo", cut.Markup));
        Assert.Contains("Spa Pro", cut.Markup);
        Button(cut, "Continue").Click();

        // The final Continue sends the browser to the checkout URL returned by the checkout call.
        cut.WaitForAssertion(() => Assert.Equal("https://checkout.test/s/1", Nav(ui).Uri));
        Assert.Contains("\"email\":\"ada@example.org\"", ui.Api.Calls.Single(c => c.Call == "POST /api/v1/onboarding/signup").Body);
        var org = ui.Api.Calls.Single(c => c.Call == "POST /api/v1/onboarding/org").Body;
        // OrganizationKind is serialised as its numeric value, here the one the test expects for
        // Spa.
        Assert.Contains("\"kind\":4", org);
        Assert.Contains("\"slug\":\"calm\"", org);
        // The checkout request names the tier shown on the plan step by its id.
        Assert.Contains($"\"tierId\":\"{tier.Id}\"", ui.Api.Calls.Single(c => c.Call == "POST /api/v1/onboarding/checkout").Body);
    }

    [Fact]
    public async Task Going_back_from_the_plan_step_and_on_again_keeps_the_organisation_already_made()
    {
        await using var ui = new UiContext();
        ui.Auth.IsLoggedIn = false;
        ui.Api.Status("POST /api/v1/onboarding/signup", HttpStatusCode.OK);
        ui.Api.Json("POST /api/v1/onboarding/org", new OnboardingOrgDto(Guid.NewGuid(), OrganizationKind.Gym, "iron"));
        ui.Api.Json("GET /api/v1/platform/pricing", new[] { new PlatformPriceTierDto(Guid.NewGuid(), OrganizationKind.Gym, "starter", "Gym Starter", 0, "EUR", null, true) { MonthlyPriceCents = 2900 } });
        var cut = ui.Render<SignupPage>();

        Field(cut, "Email").Change("ada@example.org");
        Field(cut, "Password").Change("s3cret-pass!");
        Button(cut, "Continue").Click();
        // Field is looked up inside WaitForAssertion so the lookup is retried until the
        // organisation step has rendered; the display name is left empty in this test.
        cut.WaitForAssertion(() => Field(cut, "Organisation name").Change("Iron Gym"));
        Field(cut, "Web address (slug)").Change("iron");
        Button(cut, "Continue").Click();
        cut.WaitForAssertion(() => Assert.Contains("EUR 29.00/mo", cut.Markup));
        // Back from the plan step returns to the organisation step; Continue from there must reuse
        // the organisation already created rather than post it again, which the single-call
        // assertion below checks.
        Button(cut, "Back").Click();
        Button(cut, "Continue").Click();

        cut.WaitForAssertion(() => Assert.Contains("EUR 29.00/mo", cut.Markup));
        Assert.Single(ui.Api.Calls, c => c.Call == "POST /api/v1/onboarding/org");
    }

    [Fact]
    public async Task Signing_up_with_an_email_that_already_has_an_account_says_so_and_stays_on_the_account_step()
    {
        await using var ui = new UiContext();
        ui.Auth.IsLoggedIn = false;
        // Signup answers 409 Conflict, which the page reports as an existing account.
        ui.Api.Status("POST /api/v1/onboarding/signup", HttpStatusCode.Conflict);
        var snackbars = ui.Render<MudSnackbarProvider>();
        var cut = ui.Render<SignupPage>();

        Field(cut, "Email").Change("ada@example.org");
        Field(cut, "Password").Change("s3cret-pass!");
        Button(cut, "Continue").Click();

        snackbars.WaitForAssertion(() => Assert.Contains("An account with this email already exists. Sign in instead.", snackbars.Markup));
        // The page stays on the account step and never moves on to creating an organisation.
        Assert.Contains("Create your account", cut.Markup);
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call == "POST /api/v1/onboarding/org");
    }

    [Fact]
    public async Task Coming_back_from_checkout_with_a_session_shows_the_subscription_activating_and_leads_to_the_dashboard()
    {
        await using var ui = new UiContext();
        // The URI is set before rendering because the page reads session_id from the query as it
        // renders; a session id shows the activating state.
        Nav(ui).NavigateTo("/onboarding/complete?session_id=cs_123");

        var cut = ui.Render<OnboardingComplete>();

        Assert.Contains("Activating your subscription…", cut.Markup);
        Assert.Contains("Go to dashboard", cut.Find("a[href='/']").TextContent);
    }

    [Fact]
    public async Task Coming_back_from_a_canceled_checkout_says_so_and_offers_to_sign_up_again()
    {
        await using var ui = new UiContext();
        // Without session_id in the query the same page shows the canceled state with a link back
        // to /signup.
        Nav(ui).NavigateTo("/onboarding/complete");

        var cut = ui.Render<OnboardingComplete>();

        Assert.Contains("Checkout was canceled", cut.Markup);
        Assert.Contains("Try again", cut.Find("a[href='/signup']").TextContent);
    }

    // ── Member onboarding (/onboarding) ──────────────────────────────────

    [Fact]
    public async Task The_member_intro_walks_through_its_three_steps_and_ends_with_get_started()
    {
        await using var ui = new UiContext();
        var cut = ui.Render<IntroPage>();

        Assert.Contains("Train your way", cut.Markup);
        // Each Next click moves one step without any async load, so these assertions need no
        // waiting.
        Button(cut, "Next").Click();
        Assert.Contains("Follow your plan", cut.Markup);
        Button(cut, "Next").Click();

        Assert.Contains("Reach your goals", cut.Markup);
        // On the last step Next is gone and the way out is a Get started link to the home route.
        Assert.DoesNotContain(cut.FindAll("button"), b => b.TextContent.Trim() == "Next");
        Assert.Contains(cut.FindAll("a[href='/']"), a => a.TextContent.Trim() == "Get started");
    }

    // ── Organisation onboarding (/onboarding/gym; the other kinds share OnboardingWizardShell) ──

    private static async Task<Guid> ActiveGym(UiContext ui)
    {
        var orgId = Guid.NewGuid();
        // Sets the active organisation before the page renders; the intake routes below embed this
        // id, so the page builds its URLs from the active organisation.
        await ui.Services.GetRequiredService<IActiveGymState>().SetAsync(orgId);
        Nav(ui).NavigateTo("/onboarding/gym");
        // Prefilled intake with goal Strength and emergency contact Bob, which the finish test
        // expects to see carried into the saved body unchanged.
        ui.Api.Json($"GET /api/v1/member/org/{orgId}/onboarding/gym/intake", new GymIntakeDto(
            new GymFitnessProfileDto(Guid.NewGuid(), null, FitnessGoal.Strength, ExperienceLevel.Beginner, 3, 180m, 80m, null, null, "Bob", "+49 1"), false));
        // Returns the id so tests can register the POST routes for the same organisation.
        return orgId;
    }

    [Fact]
    public async Task Finishing_the_gym_onboarding_saves_the_prefilled_intake_with_the_accepted_waiver_and_completes_onboarding()
    {
        await using var ui = new UiContext();
        var orgId = await ActiveGym(ui);
        ui.Api.Status($"POST /api/v1/member/org/{orgId}/onboarding/gym/intake", HttpStatusCode.OK);
        ui.Api.Status($"POST /api/v1/member/org/{orgId}/onboarding/complete", HttpStatusCode.OK);
        var cut = ui.Render<GymOnboardingPage>();

        cut.WaitForAssertion(() => Assert.Contains("Welcome to the gym", cut.Markup));
        // Step one is the welcome screen; Next leads to the profile step, whose goal field must
        // show the prefilled Strength before the test goes on.
        cut.Find("[data-testid=onboarding-next]").Click();
        cut.WaitForAssertion(() => Assert.Contains("Strength", cut.Find("[data-testid=gym-goal]").OuterHtml));
        // Two Next clicks pass the goal step and the one after it, reaching the step with the
        // waiver checkbox and the finish button.
        cut.Find("[data-testid=onboarding-next]").Click();
        cut.Find("[data-testid=onboarding-next]").Click();
        // Ticking the waiver is what makes consentGranted true in the saved intake.
        cut.Find("input[data-testid=gym-waiver]").Change(true);
        cut.Find("[data-testid=onboarding-finish]").Click();

        cut.WaitForAssertion(() => Assert.Equal("http://localhost/", Nav(ui).Uri));
        var intake = ui.Api.Calls.Single(c => c.Call == $"POST /api/v1/member/org/{orgId}/onboarding/gym/intake").Body;
        // goal is the numeric value of Strength, and Bob comes straight from the prefilled
        // profile.
        Assert.Contains("\"goal\":4", intake);
        Assert.Contains("\"emergencyContactName\":\"Bob\"", intake);
        Assert.Contains("\"consentGranted\":true", intake);
        Assert.Contains(ui.Api.Calls, c => c.Call == $"POST /api/v1/member/org/{orgId}/onboarding/complete");
    }

    [Fact]
    public async Task When_the_intake_cannot_be_saved_the_wizard_says_so_and_does_not_complete_onboarding()
    {
        await using var ui = new UiContext();
        var orgId = await ActiveGym(ui);
        // The intake save fails with 500, so the wizard must report it and never reach the
        // complete call.
        ui.Api.Status($"POST /api/v1/member/org/{orgId}/onboarding/gym/intake", HttpStatusCode.InternalServerError);
        var snackbars = ui.Render<MudSnackbarProvider>();
        var cut = ui.Render<GymOnboardingPage>();

        cut.WaitForAssertion(() => Assert.Contains("Welcome to the gym", cut.Markup));
        cut.Find("[data-testid=onboarding-next]").Click();
        cut.WaitForAssertion(() => Assert.Contains("Strength", cut.Find("[data-testid=gym-goal]").OuterHtml));
        // Same two clicks as the success path, this time with the waiver left unticked before
        // finish.
        for (var i = 0; i < 2; i++) cut.Find("[data-testid=onboarding-next]").Click();
        cut.Find("[data-testid=onboarding-finish]").Click();

        snackbars.WaitForAssertion(() => Assert.Contains("Couldn't save your details. Please try again.", snackbars.Markup));
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call.EndsWith("/onboarding/complete"));
        // The URI and the finish button both show the wizard staying on its final step.
        Assert.Equal("http://localhost/onboarding/gym", Nav(ui).Uri);
        Assert.NotNull(cut.Find("[data-testid=onboarding-finish]"));
    }

    private static async Task<Guid> ActiveHairSalon(UiContext ui)
    {
        var orgId = Guid.NewGuid();
        // Same set-up as ActiveGym for the hair route, plus a one-entry staff list for the picker
        // on the last step; the prefill has hair type Curly and the Cut service already chosen,
        // with both consents false.
        await ui.Services.GetRequiredService<IActiveGymState>().SetAsync(orgId);
        Nav(ui).NavigateTo("/onboarding/hair");
        ui.Api.Json($"GET /api/v1/member/org/{orgId}/onboarding/hair/staff", new[] { new SalonStaffPickerDto(Guid.NewGuid(), "Sam") });
        ui.Api.Json($"GET /api/v1/member/org/{orgId}/onboarding/hair/intake", new HairIntakeDto(
            new HairIntakeProfileDto(Guid.NewGuid(), null, HairType.Curly, null, null, "Bob", null), [HairService.Cut], false, false, null));
        return orgId;
    }

    [Fact]
    public async Task Finishing_the_hair_salon_onboarding_saves_the_services_and_consents_and_completes_onboarding()
    {
        await using var ui = new UiContext();
        var orgId = await ActiveHairSalon(ui);
        ui.Api.Status($"POST /api/v1/member/org/{orgId}/onboarding/hair/intake", HttpStatusCode.OK);
        ui.Api.Status($"POST /api/v1/member/org/{orgId}/onboarding/complete", HttpStatusCode.OK);
        var cut = ui.Render<HairOnboardingPage>();

        cut.WaitForAssertion(() => Assert.Contains("Welcome to the salon", cut.Markup));
        cut.Find("[data-testid=onboarding-next]").Click();
        cut.WaitForAssertion(() => Assert.Contains("Curly", cut.Find("[data-testid=hair-type]").OuterHtml));
        cut.Find("[data-testid=onboarding-next]").Click();
        // Colour is ticked on the services step on top of the prefilled Cut, so the saved services
        // list holds both.
        cut.Find("input[data-testid=hair-service-Colour]").Change(true);
        cut.Find("[data-testid=onboarding-next]").Click();
        // Only the treatment consent is ticked; the patch-test consent stays at the prefilled
        // false.
        cut.Find("input[data-testid=hair-treatment]").Change(true);
        cut.Find("[data-testid=onboarding-next]").Click();
        // The test waits for the staff select to appear on the last step before finishing.
        cut.WaitForAssertion(() => Assert.NotNull(cut.Find("[data-testid=hair-staff-select]")));
        cut.Find("[data-testid=onboarding-finish]").Click();

        cut.WaitForAssertion(() => Assert.Equal("http://localhost/", Nav(ui).Uri));
        var intake = ui.Api.Calls.Single(c => c.Call == $"POST /api/v1/member/org/{orgId}/onboarding/hair/intake").Body;
        Assert.Contains("\"hairType\":2", intake);
        // Both services appear in the array, serialised as numbers.
        Assert.Contains("\"services\":[0,1]", intake);
        Assert.Contains("\"treatmentConsentGranted\":true", intake);
        Assert.Contains("\"patchTestConsentGranted\":false", intake);
        Assert.Contains(ui.Api.Calls, c => c.Call == $"POST /api/v1/member/org/{orgId}/onboarding/complete");
    }

    [Fact]
    public async Task When_the_hair_intake_cannot_be_saved_the_wizard_says_so_and_stays()
    {
        await using var ui = new UiContext();
        var orgId = await ActiveHairSalon(ui);
        ui.Api.Status($"POST /api/v1/member/org/{orgId}/onboarding/hair/intake", HttpStatusCode.InternalServerError);
        var snackbars = ui.Render<MudSnackbarProvider>();
        var cut = ui.Render<HairOnboardingPage>();

        cut.WaitForAssertion(() => Assert.Contains("Welcome to the salon", cut.Markup));
        // Four Next clicks walk past the welcome, profile, services and consent steps to the final
        // step, leaving all prefilled values untouched.
        for (var i = 0; i < 4; i++) cut.Find("[data-testid=onboarding-next]").Click();
        cut.Find("[data-testid=onboarding-finish]").Click();

        snackbars.WaitForAssertion(() => Assert.Contains("Couldn't save your details. Please try again.", snackbars.Markup));
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call.EndsWith("/onboarding/complete"));
        Assert.Equal("http://localhost/onboarding/hair", Nav(ui).Uri);
    }

    // ── Claim an account (/claim/{Token}) ────────────────────────────────

    [Fact]
    public async Task Claiming_an_account_sends_the_new_password_and_name_and_goes_to_sign_in()
    {
        await using var ui = new UiContext();
        ui.Api.Status("POST /api/v1/public/claim/tok-1", HttpStatusCode.OK);
        // The token arrives as a component parameter and becomes the last segment of the public
        // claim route.
        var cut = ui.Render<ClaimAccount>(p => p.Add(c => c.Token, "tok-1"));

        Assert.Contains("Claim your account", cut.Find("[data-testid=page-title]").TextContent);
        Field(cut, "Display name (optional)").Change("Ada");
        Field(cut, "Password").Change("long-enough-1");
        cut.Find("button[data-testid=claim-submit-button]").Click();

        // A successful claim sends the user to the sign-in page.
        cut.WaitForAssertion(() => Assert.Equal("http://localhost/Account/Login", Nav(ui).Uri));
        var claim = ui.Api.Calls.Single(c => c.Call == "POST /api/v1/public/claim/tok-1").Body;
        Assert.Contains("\"password\":\"long-enough-1\"", claim);
        Assert.Contains("\"displayName\":\"Ada\"", claim);
    }

    [Fact]
    public async Task Claiming_with_an_expired_link_shows_that_the_link_is_invalid_or_expired()
    {
        await using var ui = new UiContext();
        // 410 Gone for the token is shown as an invalid or expired link.
        ui.Api.Status("POST /api/v1/public/claim/old", HttpStatusCode.Gone);
        Nav(ui).NavigateTo("/claim/old");
        var cut = ui.Render<ClaimAccount>(p => p.Add(c => c.Token, "old"));

        Field(cut, "Password").Change("long-enough-1");
        cut.Find("button[data-testid=claim-submit-button]").Click();

        cut.WaitForAssertion(() => Assert.Contains("This link is invalid or has expired", cut.Markup));
        // After the failure the submit button is removed and the page does not navigate.
        Assert.Empty(cut.FindAll("[data-testid=claim-submit-button]"));
        Assert.Equal("http://localhost/claim/old", Nav(ui).Uri);
    }

    // ── Join by invite link (/join/{Token}) ──────────────────────────────

    private static void Invite(UiContext ui, Guid orgId)
    {
        // Registers the real PendingInviteService so the pending token round-trips through the
        // test storage; the preview answers for inv-1 with organisation Riverside and role Member.
        ui.Services.AddSingleton<IPendingInviteService, PendingInviteService>();
        Nav(ui).NavigateTo("/join/inv-1");
        ui.Api.Json("GET /api/v1/invites/preview/inv-1", new InvitePreviewDto(orgId, OrganizationKind.Gym, "Riverside", OrgRole.Member, false));
    }

    [Fact]
    public async Task A_signed_in_member_opening_an_invite_sees_the_organisation_and_is_joined_to_it()
    {
        await using var ui = new UiContext();
        var orgId = Guid.NewGuid();
        Invite(ui, orgId);
        ui.Api.Json("GET /api/v1/me", UiContext.Member("Ada"));
        ui.Api.Json("POST /api/v1/invites/redeem/inv-1", new InviteClaimResultDto(orgId, OrganizationKind.Gym, "Riverside", OrgRole.Member));
        // A pending token already stored for inv-1 must be cleared once the invite is redeemed.
        ui.Storage.Values["cyvidex.pendingInvite"] = "inv-1";

        var cut = ui.Render<JoinInvite>(p => p.Add(c => c.Token, "inv-1"));

        // A signed-in member is redeemed without any click: the page shows the preview, posts the
        // redeem call, makes the invited organisation active and goes home.
        cut.WaitForAssertion(() => Assert.Contains("Invitation accepted. Taking you there…", cut.Markup));
        Assert.Contains("You've been invited to join", cut.Markup);
        Assert.Contains("Riverside · Member", cut.Markup);
        Assert.Contains(ui.Api.Calls, c => c.Call == "POST /api/v1/invites/redeem/inv-1");
        Assert.Equal(orgId, ui.Services.GetRequiredService<IActiveGymState>().ActiveGymId);
        Assert.Null(ui.Storage.Values["cyvidex.pendingInvite"]);
        Assert.Equal("http://localhost/", Nav(ui).Uri);
    }

    [Fact]
    public async Task A_visitor_without_an_account_sees_the_invite_and_create_account_keeps_it_for_after_sign_up()
    {
        await using var ui = new UiContext();
        ui.Auth.IsLoggedIn = false;
        Invite(ui, Guid.NewGuid());
        // GET /me answering 401 marks the visitor as having no session, so the page offers account
        // creation instead of redeeming.
        ui.Api.Status("GET /api/v1/me", HttpStatusCode.Unauthorized);
        var cut = ui.Render<JoinInvite>(p => p.Add(c => c.Token, "inv-1"));

        cut.WaitForAssertion(() => Assert.Contains("Riverside · Member", cut.Markup));
        cut.Find("button[data-testid=join-invite-signup]").Click();

        // The button stores the token for after sign-up and sends the visitor to login with
        // returnUrl set to /join/inv-1, URL-encoded as %2Fjoin%2Finv-1, plus the signup screen
        // hint.
        Assert.Equal("inv-1", ui.Storage.Values["cyvidex.pendingInvite"]);
        Assert.Equal("http://localhost/Account/Login?returnUrl=%2Fjoin%2Finv-1&screenHint=signup", Nav(ui).Uri);
        // No POST of any kind happens before the account exists.
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call.StartsWith("POST"));
    }

    [Fact]
    public async Task An_unknown_invite_link_shows_that_the_invitation_is_not_valid()
    {
        await using var ui = new UiContext();
        ui.Services.AddSingleton<IPendingInviteService, PendingInviteService>();
        // No preview response is registered for the token nope, so the page ends in its invalid
        // state.
        var cut = ui.Render<JoinInvite>(p => p.Add(c => c.Token, "nope"));

        cut.WaitForAssertion(() => Assert.Contains("Invitation not valid", cut.Markup));
        Assert.Contains("Back to home", cut.Find("a[href='/']").TextContent);
        // An invalid invite stops before the page asks who the current member is.
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call == "GET /api/v1/me");
    }
}
