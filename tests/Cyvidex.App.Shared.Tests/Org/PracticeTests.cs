/*
 * xUnit tests that render practice and therapist pages with bUnit inside a UiContext, whose fake
 * API answers requests by method and path. Each test signs in with AtPractice, stubs the responses
 * the page fetches, renders the page inside the MudBlazor providers, then clicks and types through
 * the UI. Assertions read the rendered markup and, through Sent, the JSON body of the one request
 * a save produced. Then makes a write swap the stubbed GET answer, so the page's reload after
 * saving shows the new state.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using AngleSharp.Dom;
using Bunit.Rendering;
using Cyvidex.App.Shared.Pages.Practice;
using Cyvidex.App.Shared.Pages.Therapist;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Cyvidex.App.Shared.Tests.Org;

/// <summary>A practice's therapists at work: patients, treatment plans and sessions, notes, profiles and insurance claims.</summary>
public class PracticeTests
{
    /// <summary>
    /// One patient id shared by the helpers below, so the detail path, the user in Detail, and the
    /// plans and notes all point at the same patient.
    /// </summary>
    private static readonly Guid Bo = Guid.NewGuid();

    /// <summary>Signs Tia in with <paramref name="role"/> at Riverside Physio (a practice), made the active organisation.</summary>
    private static async Task<Guid> AtPractice(UiContext ui, UserRole role = UserRole.Therapist)
    {
        // A fresh organisation id for each test; it is returned in case a test needs it.
        var org = Guid.NewGuid();
        // The signed-in member holds the Administrator org role at an organisation of the Practice
        // kind.
        var me = UiContext.Member("Tia", new OrgLocationDto(org, OrganizationKind.Practice, "Riverside Physio", "riverside-physio") { Roles = OrgRole.Administrator });
        // Stubs the current-user endpoint with Member plus the requested role, so passing
        // UserRole.Member yields a plain member with no extra role.
        ui.Api.Json("GET /api/v1/me", me with { User = me.User with { Roles = UserRole.Member | role } });
        // Makes the new organisation the active one before any page is rendered.
        await ui.Services.GetRequiredService<IActiveGymState>().SetAsync(org);
        return org;
    }

    /// <summary>The page inside the providers the layout gives it (popovers, dialogs, snackbars).</summary>
    private static IRenderedComponent<ContainerFragment> Show<TPage>(UiContext ui, params (string Name, object Value)[] parameters)
        where TPage : IComponent => ui.Render(b =>
    {
        // The providers come before the page so that the dialogs, popovers and snackbars the page
        // opens have somewhere to render.
        b.OpenComponent<MudPopoverProvider>(0); b.CloseComponent();
        b.OpenComponent<MudDialogProvider>(1); b.CloseComponent();
        b.OpenComponent<MudSnackbarProvider>(2); b.CloseComponent();
        b.OpenComponent<TPage>(3);
        // Every parameter uses sequence 4. They are attributes of the same component frame, and
        // repeating a sequence inside a loop is allowed.
        foreach (var (name, value) in parameters) b.AddComponentParameter(4, name, value);
        b.CloseComponent();
    });

    private static IElement Field(IRenderedComponent<ContainerFragment> cut, string label)
    {
        IElement? input = null;
        // Retries until some input control has a label equal to the given text, after trimming
        // spaces and a trailing required asterisk. First throws while no such control exists, and
        // WaitForAssertion treats that as "not yet". The match returns the control's input or
        // textarea.
        cut.WaitForAssertion(() => input = cut.FindAll(".mud-input-control")
            .First(c => c.QuerySelector("label")?.TextContent.Trim().TrimEnd('*').Trim() == label).QuerySelector("input, textarea")!);
        return input!;
    }

    private static IElement Button(IRenderedComponent<ContainerFragment> cut, string text)
    {
        IElement? button = null;
        // Matches on the whole trimmed text of the button, so a button whose text only contains
        // the given text does not count.
        cut.WaitForAssertion(() => button = cut.FindAll("button").First(b => b.TextContent.Trim() == text));
        return button!;
    }

    private static void Tab(IRenderedComponent<ContainerFragment> cut, string text) =>
        cut.WaitForAssertion(() => cut.FindAll(".mud-tab").First(t => t.TextContent.Contains(text)).Click());

    private static HttpResponseMessage Ok(object body) => new(HttpStatusCode.OK) { Content = JsonContent.Create(body) };

    /// <summary>Answers <paramref name="call"/> with <paramref name="answer"/>, after which <paramref name="get"/> reads <paramref name="after"/>.</summary>
    private static void Then(UiContext ui, string call, object answer, string get, object after) =>
        ui.Api.On(call, _ => { ui.Api.Json(get, after); return Ok(answer); });

    private static T Sent<T>(UiContext ui, string call) =>
        JsonSerializer.Deserialize<T>(Assert.Single(ui.Api.Calls, c => c.Call == call).Body!, JsonSerializerOptions.Web)!;

    private static string DetailPath => $"/api/v1/therapist/patients/{Bo}";

    /// <summary>
    /// Builds the detail DTO for Bo with one practice entry; plans and notes that are not passed
    /// become empty arrays.
    /// </summary>
    private static TherapistPatientDetailDto Detail(PatientProfileDto? profile = null, TreatmentPlanDto[]? plans = null, MedicalNoteDto[]? notes = null) => new(
        new UserDto(Bo, "bo@example.org", "Bo Berg", UserRole.Member, "en", true, DateTimeOffset.UtcNow),
        profile, [new GymDto(Guid.NewGuid(), "Riverside Physio", "riverside-physio", "")], plans ?? [], notes ?? [], []);

    /// <summary>
    /// An active plan that started seven days ago and has the given session count.
    /// </summary>
    private static TreatmentPlanDto Plan(Guid id, string title, int sessions = 0) => new(
        id, Bo, Guid.NewGuid(), "Tia", Guid.NewGuid(), title, "", "Run again", DateTimeOffset.UtcNow.AddDays(-7), null, TreatmentPlanStatus.Active, sessions);

    private static MedicalNoteDto Note(string title, string body) =>
        new(Guid.NewGuid(), Bo, Guid.NewGuid(), "Tia", Guid.NewGuid(), title, body, DateTimeOffset.UtcNow, DateTimeOffset.UtcNow);

    // ── The therapist's patients (/therapist/patients) ─────────────────────────────────────────

    [Fact]
    public async Task The_patient_list_shows_each_patient_with_their_practice_and_opens_one_on_click()
    {
        await using var ui = new UiContext();
        await AtPractice(ui);
        // The second patient has no email and no last-visit date, which checks that null values
        // still render as a row.
        ui.Api.Json("GET /api/v1/therapist/patients", new[]
        {
            new TherapistPatientSummaryDto(Bo, "Bo Berg", "bo@example.org", Guid.NewGuid(), "Riverside Physio", 2, 1, DateTimeOffset.UtcNow.AddDays(-3)),
            new TherapistPatientSummaryDto(Guid.NewGuid(), "Cy Chen", null, Guid.NewGuid(), "Harbour Clinic", 0, 0, null),
        });

        var cut = Show<Patients>(ui);

        // Waits until the second patient's name appears, so both rows exist before they are read.
        cut.WaitForAssertion(() => Assert.Contains("Cy Chen", cut.Markup));
        var rows = cut.FindAll("tbody tr");
        Assert.Contains("bo@example.org", rows[0].TextContent);
        Assert.Contains("Riverside Physio", rows[0].TextContent);
        Assert.Contains("Harbour Clinic", rows[1].TextContent);
        // Clicking the first row navigates to that patient's detail page.
        rows[0].Click();
        Assert.EndsWith($"/therapist/patients/{Bo}", ui.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task Someone_who_is_not_a_therapist_is_sent_away_from_the_patient_list()
    {
        await using var ui = new UiContext();
        // With Member alone, AtPractice adds no therapist role, and the list endpoint answers 403.
        await AtPractice(ui, UserRole.Member);
        ui.Api.Status("GET /api/v1/therapist/patients", HttpStatusCode.Forbidden);

        var cut = Show<Patients>(ui);

        cut.WaitForAssertion(() => Assert.Contains("This area is for therapists only.", cut.Markup));
        // The page sends the user to the site root and renders no page title.
        Assert.Equal("http://localhost/", ui.Services.GetRequiredService<NavigationManager>().Uri);
        Assert.DoesNotContain("data-testid=\"page-title\"", cut.Markup);
    }

    // ── Treatment plans and sessions (/therapist/patients/{UserId}) ────────────────────────────

    [Fact]
    public async Task Writing_a_treatment_plan_posts_it_for_the_patient_and_lists_it()
    {
        await using var ui = new UiContext();
        await AtPractice(ui);
        var plan = Plan(Guid.NewGuid(), "Knee rehab");
        ui.Api.Json("GET " + DetailPath, Detail());
        // Once the POST arrives, the detail GET returns the new plan, so the reloaded tab lists
        // it.
        Then(ui, $"POST {DetailPath}/treatment-plans", plan, "GET " + DetailPath, Detail(plans: [plan]));

        var cut = Show<PatientDetail>(ui, ("UserId", Bo));
        Tab(cut, "Treatment plans");
        Button(cut, "New treatment plan").Click();
        // The name field is found by its test id, and Goal by its label.
        cut.WaitForElement("input[data-testid=plan-name-input]").Change("Knee rehab");
        Field(cut, "Goal").Change("Run again");
        cut.Find("button[data-testid=plan-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Knee rehab", cut.Markup));
        Assert.Contains("Created", cut.Markup);
        var sent = Sent<TreatmentPlanCreateDto>(ui, $"POST {DetailPath}/treatment-plans");
        Assert.Equal(("Knee rehab", "Run again"), (sent.Title, sent.Goal));
        // The test expects the default start date as today at midnight with a zero offset.
        Assert.Equal(new DateTimeOffset(DateTime.Today, TimeSpan.Zero), sent.StartDate);
    }

    [Fact]
    public async Task A_treatment_plan_without_a_name_is_not_sent()
    {
        await using var ui = new UiContext();
        await AtPractice(ui);
        ui.Api.Json("GET " + DetailPath, Detail());

        var cut = Show<PatientDetail>(ui, ("UserId", Bo));
        Tab(cut, "Treatment plans");
        Button(cut, "New treatment plan").Click();
        Field(cut, "Goal").Change("Run again");
        cut.Find("button[data-testid=plan-save]").Click();

        // The dialog is still open, since the name input is present, and no POST was recorded.
        Assert.NotNull(cut.Find("input[data-testid=plan-name-input]"));
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call.StartsWith("POST"));
    }

    [Fact]
    public async Task Saving_a_plan_someone_else_changed_warns_of_the_conflict_and_keeps_the_dialog_open()
    {
        await using var ui = new UiContext();
        await AtPractice(ui);
        var id = Guid.NewGuid();
        ui.Api.Json("GET " + DetailPath, Detail(plans: [Plan(id, "Knee rehab")]));
        // Any PATCH to this plan answers 409 Conflict.
        ui.Api.Status($"PATCH /api/v1/therapist/treatment-plans/{id}", HttpStatusCode.Conflict);

        var cut = Show<PatientDetail>(ui, ("UserId", Bo));
        Tab(cut, "Treatment plans");
        cut.WaitForAssertion(() => cut.FindAll(".mud-list-item button")[1].Click());   // log session, edit, delete
        // The edit dialog opens already filled with the plan's current title.
        Assert.Equal("Knee rehab", cut.WaitForElement("input[data-testid=plan-name-input]").GetAttribute("value"));
        cut.Find("input[data-testid=plan-name-input]").Change("Knee rehab, phase 2");
        cut.Find("button[data-testid=plan-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Someone else changed this treatment plan. Refresh the page and try again.", cut.Markup));
        // The Save button is still there, so the dialog did not close after the conflict.
        Assert.NotNull(cut.Find("button[data-testid=plan-save]"));
        // The PATCH was still sent exactly once and carried the edited title.
        Assert.Equal("Knee rehab, phase 2", Sent<TreatmentPlanUpdateDto>(ui, $"PATCH /api/v1/therapist/treatment-plans/{id}").Title);
    }

    [Fact]
    public async Task Logging_a_session_posts_it_to_the_plan_and_shows_the_new_session_count()
    {
        await using var ui = new UiContext();
        await AtPractice(ui);
        var id = Guid.NewGuid();
        ui.Api.Json("GET " + DetailPath, Detail(plans: [Plan(id, "Knee rehab")]));
        var logged = new TreatmentPlanSessionDto(Guid.NewGuid(), id, DateTimeOffset.UtcNow, 60, Guid.NewGuid(), "Tia", "Less pain on stairs", "");
        // After the session POST, the reloaded detail shows the plan with a session count of one.
        Then(ui, $"POST /api/v1/therapist/treatment-plans/{id}/sessions", logged, "GET " + DetailPath, Detail(plans: [Plan(id, "Knee rehab", sessions: 1)]));

        var cut = Show<PatientDetail>(ui, ("UserId", Bo));
        Tab(cut, "Treatment plans");
        cut.WaitForElement("button[aria-label='Log session']").Click();
        cut.WaitForElement("button[data-testid=session-save]");
        Field(cut, "Duration (minutes)").Change("60");
        Field(cut, "Progress notes").Change("Less pain on stairs");
        cut.Find("button[data-testid=session-save]").Click();

        // "1 sessions" comes from the count on the reloaded plan, not from the session that was
        // posted.
        cut.WaitForAssertion(() => Assert.Contains("1 sessions", cut.Find(".mud-list-item").TextContent));
        var sent = Sent<TreatmentPlanSessionCreateDto>(ui, $"POST /api/v1/therapist/treatment-plans/{id}/sessions");
        Assert.Equal((60, "Less pain on stairs"), (sent.DurationMinutes, sent.ProgressNotes));
        Assert.Equal(new DateTimeOffset(DateTime.Today, TimeSpan.Zero), sent.SessionDate);
    }

    // ── Medical notes (/therapist/patients/{UserId}, MedicalNoteEditDialog) ────────────────────

    [Fact]
    public async Task Adding_a_medical_note_posts_its_subject_and_text_and_shows_it()
    {
        await using var ui = new UiContext();
        await AtPractice(ui);
        var note = Note("Knee check", "Swelling down, full extension.");
        ui.Api.Json("GET " + DetailPath, Detail());
        Then(ui, $"POST {DetailPath}/medical-notes", note, "GET " + DetailPath, Detail(notes: [note]));

        var cut = Show<PatientDetail>(ui, ("UserId", Bo));
        Tab(cut, "Medical notes");
        Button(cut, "New note").Click();
        // The subject field is found by test id, and the note body below by its label.
        cut.WaitForElement("input[data-testid=note-name-input]").Change("Knee check");
        Field(cut, "Note").Change("Swelling down, full extension.");
        cut.Find("button[data-testid=note-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Swelling down, full extension.", cut.Markup));
        var sent = Sent<MedicalNoteCreateDto>(ui, $"POST {DetailPath}/medical-notes");
        Assert.Equal(("Knee check", "Swelling down, full extension."), (sent.Title, sent.Body));
        Assert.Equal(new DateTimeOffset(DateTime.Today, TimeSpan.Zero), sent.NoteAt);
    }

    [Fact]
    public async Task A_medical_note_without_text_is_not_sent()
    {
        await using var ui = new UiContext();
        await AtPractice(ui);
        ui.Api.Json("GET " + DetailPath, Detail());

        var cut = Show<PatientDetail>(ui, ("UserId", Bo));
        Tab(cut, "Medical notes");
        Button(cut, "New note").Click();
        cut.WaitForElement("input[data-testid=note-name-input]").Change("Knee check");
        cut.Find("button[data-testid=note-save]").Click();

        // The dialog stays open and nothing is posted when the note body is empty.
        Assert.NotNull(cut.Find("button[data-testid=note-save]"));
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call.StartsWith("POST"));
    }

    // ── The patient's profile (/therapist/patients/{UserId}, PatientProfileEditDialog) ────────

    [Fact]
    public async Task Creating_a_patient_profile_puts_it_and_shows_the_allergy_warning()
    {
        await using var ui = new UiContext();
        await AtPractice(ui);
        // A profile whose only medical detail is an allergy note, which the page should raise as
        // an alert.
        var profile = new PatientProfileDto(Bo, "AOK", "A123", null, "Penicillin", null, null, null);
        ui.Api.Json("GET " + DetailPath, Detail());
        Then(ui, $"PUT {DetailPath}/profile", profile, "GET " + DetailPath, Detail(profile));

        var cut = Show<PatientDetail>(ui, ("UserId", Bo));
        // The first detail load has no profile, so the page offers to create one.
        cut.WaitForAssertion(() => Assert.Contains("This patient has no profile yet.", cut.Markup));
        Button(cut, "Create patient profile").Click();
        Field(cut, "Insurance provider").Change("AOK");
        Field(cut, "Insurance member ID").Change("A123");
        Field(cut, "Allergies").Change("Penicillin");
        cut.Find("button[data-testid=patient-profile-save]").Click();

        // After the PUT, the reloaded profile's allergy text appears inside an alert.
        cut.WaitForAssertion(() => Assert.Contains("Penicillin", cut.Find(".mud-alert").TextContent));
        var sent = Sent<PatientProfileUpsertDto>(ui, $"PUT {DetailPath}/profile");
        Assert.Equal(("AOK", "A123", "Penicillin"), (sent.InsuranceCarrier, sent.InsuranceMemberId, sent.AllergiesNote));
    }

    // ── Insurance claims (/practice/billing, InsuranceClaimEditDialog) ─────────────────────────

    private static InsuranceClaimDto Claim(string patient, string reference, int cents) => new(
        Guid.NewGuid(), Guid.NewGuid(), patient, null, null, "AOK", "A123", reference, "", cents, "EUR",
        DateTimeOffset.UtcNow, null, null, InsuranceClaimStatus.Draft, null);

    [Fact]
    public async Task Filing_an_insurance_claim_posts_it_for_the_patient_and_lists_it_with_the_others()
    {
        await using var ui = new UiContext();
        // Claims are filed under the practice-admin role rather than the therapist role.
        await AtPractice(ui, UserRole.PracticeAdmin);
        var existing = Claim("Cy Chen", "CL-1", 4500);
        ui.Api.Json("GET /api/v1/practice/claims", new[] { existing });
        ui.Api.Json("GET /api/v1/practice/patients", new[] { new PracticePatientDto(Bo, "Bo Berg", "bo@example.org", DateTimeOffset.UtcNow, 1, 0) });
        // The plan list for Bo is empty, so the dialog's plan load succeeds and offers only the
        // no-plan option.
        ui.Api.Json($"GET /api/v1/practice/patients/{Bo}/plans", Array.Empty<PracticeTreatmentPlanSummaryDto>());
        // After the POST, the claim list holds both the existing claim and the new one.
        Then(ui, "POST /api/v1/practice/claims", Claim("Bo Berg", "CL-2", 12050), "GET /api/v1/practice/claims", new[] { existing, Claim("Bo Berg", "CL-2", 12050) });

        var cut = Show<PracticeBilling>(ui);
        cut.WaitForAssertion(() => Assert.Contains("Cy Chen", cut.Find("[data-testid=claim-row]").TextContent));
        // 4500 cents render as €45.00.
        Assert.Contains("€45.00", cut.Markup);
        cut.Find("button[data-testid=claim-new]").Click();
        // No patient is picked here: the dialog preselects the only patient, Bo, and the sent
        // PatientUserId confirms it.
        Field(cut, "Insurance provider").Change("AOK");
        cut.WaitForElement("input[data-testid=claim-name-input]").Change("CL-2");
        // The typed 120.50 reaches the API as 12050 cents, and the currency keeps its EUR default.
        Field(cut, "Amount").Change("120.50");
        cut.Find("button[data-testid=claim-save]").Click();

        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("[data-testid=claim-row]").Count));
        Assert.Contains("€120.50", cut.Markup);
        var sent = Sent<InsuranceClaimCreateDto>(ui, "POST /api/v1/practice/claims");
        Assert.Equal((Bo, "AOK", "CL-2", 12050, "EUR"), (sent.PatientUserId, sent.CarrierName, sent.ClaimReference, sent.AmountCents, sent.Currency));
    }

    [Fact]
    public async Task Editing_a_claim_linked_to_a_plan_does_not_offer_an_unlink_that_saving_would_drop()
    {
        await using var ui = new UiContext();
        await AtPractice(ui, UserRole.PracticeAdmin);
        var plan = Guid.NewGuid();
        // The listed claim belongs to Bo and is already linked to a plan.
        ui.Api.Json("GET /api/v1/practice/claims", new[] { Claim("Bo Berg", "CL-1", 4500) with { PatientUserId = Bo, TreatmentPlanId = plan } });
        ui.Api.Json("GET /api/v1/practice/patients", new[] { new PracticePatientDto(Bo, "Bo Berg", "bo@example.org", DateTimeOffset.UtcNow, 1, 1) });
        ui.Api.Json($"GET /api/v1/practice/patients/{Bo}/plans", new[] { new PracticeTreatmentPlanSummaryDto(plan, "Knee rehab", TreatmentPlanStatus.Active, DateTimeOffset.UtcNow) });

        var cut = Show<PracticeBilling>(ui);
        cut.WaitForElement("button[data-testid=claim-edit]").Click();
        // In edit mode the patient is plain text, so the first select inside the dialog is the
        // plan selector; MouseDown opens its popover.
        cut.WaitForElement(".mud-dialog .mud-select .mud-input-control").MouseDown();

        cut.WaitForAssertion(() => Assert.Contains("Knee rehab", cut.Find(".mud-popover-open").TextContent));
        // The open list shows the linked plan but no entry for unlinking it.
        Assert.DoesNotContain("No treatment plan", cut.Find(".mud-popover-open").TextContent);
    }

    [Fact]
    public async Task A_claim_cannot_be_filed_while_the_practice_has_no_patients()
    {
        await using var ui = new UiContext();
        await AtPractice(ui, UserRole.PracticeAdmin);
        ui.Api.Json("GET /api/v1/practice/claims", Array.Empty<InsuranceClaimDto>());
        ui.Api.Json("GET /api/v1/practice/patients", Array.Empty<PracticePatientDto>());

        var cut = Show<PracticeBilling>(ui);
        cut.WaitForElement("button[data-testid=claim-new]").Click();

        // The page shows a message instead of the dialog, so no claim form input exists.
        cut.WaitForAssertion(() => Assert.Contains("You have no patients to bill yet.", cut.Markup));
        Assert.Empty(cut.FindAll("input[data-testid=claim-name-input]"));
    }

    // ── The practice's patients (/practice/patients) ──

    [Fact]
    public async Task The_practice_patient_list_shows_each_patient_with_their_plans_and_open_claims()
    {
        await using var ui = new UiContext();
        await AtPractice(ui, UserRole.PracticeAdmin);
        ui.Api.Json("GET /api/v1/practice/patients", new[]
        {
            new PracticePatientDto(Bo, "Bo Berg", "bo@example.org", DateTimeOffset.UtcNow, 2, 1),
            new PracticePatientDto(Guid.NewGuid(), "Cy Chen", "cy@example.org", DateTimeOffset.UtcNow, 0, 3),
        });

        var cut = Show<PracticePatients>(ui);

        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tbody tr").Count));
        var cells = cut.FindAll("tbody tr")[0].QuerySelectorAll("td").Select(td => td.TextContent.Trim()).ToList();
        // Compares name, email and the two counts; the third cell is not checked.
        Assert.Equal(["Bo Berg", "bo@example.org", "2", "1"], [cells[0], cells[1], cells[3], cells[4]]);
        Assert.Contains("cy@example.org", cut.FindAll("tbody tr")[1].TextContent);
    }

    [Fact]
    public async Task A_patient_list_the_server_cannot_give_shows_no_patients()
    {
        await using var ui = new UiContext();
        await AtPractice(ui, UserRole.PracticeAdmin);
        // The patient list endpoint answers 500.
        ui.Api.Status("GET /api/v1/practice/patients", HttpStatusCode.InternalServerError);

        var cut = Show<PracticePatients>(ui);

        // A failed load renders the same as an empty list, with no rows.
        cut.WaitForAssertion(() => Assert.Contains("No patients yet.", cut.Markup));
        Assert.Empty(cut.FindAll("tbody tr"));
    }
}
