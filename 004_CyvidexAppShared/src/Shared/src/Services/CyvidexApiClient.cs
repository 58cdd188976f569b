using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Components.Forms;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Cyvidex.Shared.Dtos.Privacy;

namespace Cyvidex.App.Shared.Services;

/// <summary>Typed API client. Only Program.cs (native) and Cloud.App (WASM) instantiate it.</summary>
public interface ICyvidexApiClient
{
    Task<MeDto> GetMeAsync(CancellationToken ct = default);
    /// <summary>
    /// This no-argument form completes the caller's own onboarding. Org onboarding has its own
    /// CompleteOrgOnboardingAsync keyed by orgId.
    /// </summary>
    Task CompleteOnboardingAsync(CancellationToken ct = default);

    Task<IReadOnlyList<GymDto>> GetGymsAsync(CancellationToken ct = default);
    Task<IReadOnlyList<TrainingPlanDto>> GetTrainingPlansAsync(CancellationToken ct = default);
    Task<IReadOnlyList<NutritionPlanDto>> GetNutritionPlansAsync(CancellationToken ct = default);

    /// <summary>Seeded demo accounts for the one-click sign-in picker. Infrastructure-gated:
    /// the server only serves these when <c>DevAuth</c> is on, so this returns an empty list on
    /// any deployment without it — which is how the picker path keeps its seam out of every other
    /// build and earns its place in a security review.</summary>
    Task<IReadOnlyList<DevUserDto>> GetDevUsersAsync(CancellationToken ct = default);

    /// <summary>Seeded demo accounts, searchable and paged, optionally filtered by role.</summary>
    Task<DevUsersPageDto> GetDevUsersPagedAsync(
        string? search = null, UserRole? role = null, int skip = 0, int take = 30, CancellationToken ct = default);
    /// <summary>
    /// Part of the dev sign-in picker seam described above, together with DevSignOutAsync. It
    /// returns no DTO, so callers re-read GetMeAsync or GetDevWhoAmIAsync to see who they now act
    /// as.
    /// </summary>
    Task SwitchDevUserAsync(Guid userId, CancellationToken ct = default);
    Task DevSignOutAsync(CancellationToken ct = default);

    /// <summary>Who the current (dev) session is acting as and what it can reach — powers the
    /// floating "where am I / who do I want to test a page as" switcher. <c>null</c> when
    /// infrastructure dev auth is off. See <see cref="DevWhoAmIDto"/>.</summary>
    Task<DevWhoAmIDto?> GetDevWhoAmIAsync(CancellationToken ct = default);

    /// <summary>
    /// gymId is nullable but has no default. Every caller must pass null explicitly when the stats
    /// are not scoped to one gym, unlike the analytics reads below where null is the default.
    /// </summary>
    Task<AdminStatsDto> GetAdminStatsAsync(Guid? gymId, CancellationToken ct = default);

    Task<PlatformStatsDto> GetPlatformStatsAsync(CancellationToken ct = default);
    Task<IReadOnlyList<PlatformWebsiteDto>> GetPlatformWebsitesAsync(CancellationToken ct = default);
    Task<PlatformWebsiteDetailDto> GetPlatformWebsiteAsync(Guid websiteId, CancellationToken ct = default);
    /// <summary>
    /// days has no default, unlike the other windowed reads here (30 days, 12 weeks). Every caller
    /// picks the analytics window explicitly.
    /// </summary>
    Task<WebsiteAnalyticsDto> GetWebsiteAnalyticsAsync(Guid websiteId, int days, CancellationToken ct = default);

    Task<TrainingPlanDto> CreateTrainingPlanAsync(TrainingPlanCreateDto dto, CancellationToken ct = default);
    Task<TrainingPlanDto> UpdateTrainingPlanAsync(Guid id, TrainingPlanUpdateDto dto, CancellationToken ct = default);
    Task DeleteTrainingPlanAsync(Guid id, CancellationToken ct = default);

    Task<NutritionPlanDto> CreateNutritionPlanAsync(NutritionPlanCreateDto dto, CancellationToken ct = default);
    Task<NutritionPlanDto> UpdateNutritionPlanAsync(Guid id, NutritionPlanUpdateDto dto, CancellationToken ct = default);
    Task DeleteNutritionPlanAsync(Guid id, CancellationToken ct = default);

    Task<GymDto> CreateGymAsync(GymCreateDto dto, CancellationToken ct = default);
    Task<GymDto> UpdateGymAsync(Guid id, GymUpdateDto dto, CancellationToken ct = default);

    // Workout tracker (§6.4)
    Task<IReadOnlyList<ExerciseCatalogItemDto>> GetExerciseCatalogAsync(
        ExerciseCategory? category = null, MuscleGroup? muscle = null,
        EquipmentKind? equipment = null, CancellationToken ct = default);
    Task<ExerciseCatalogItemDto> GetExerciseAsync(Guid id, CancellationToken ct = default);
    /// <summary>
    /// limit defaults to 30. status null returns sessions in every WorkoutStatus.
    /// </summary>
    Task<IReadOnlyList<WorkoutSessionDto>> GetMyWorkoutSessionsAsync(
        WorkoutStatus? status = null, int limit = 30, CancellationToken ct = default);
    Task<WorkoutSessionDto> GetWorkoutSessionAsync(Guid id, CancellationToken ct = default);
    Task<WorkoutSessionDto> CreateWorkoutSessionAsync(WorkoutSessionCreateDto dto, CancellationToken ct = default);
    Task<WorkoutSessionDto> UpdateWorkoutSessionAsync(Guid id, WorkoutSessionUpdateDto dto, CancellationToken ct = default);
    Task DeleteWorkoutSessionAsync(Guid id, CancellationToken ct = default);
    /// <summary>
    /// The set is created under its session, so sessionId must be the owning session.
    /// </summary>
    Task<WorkoutSetDto> AddWorkoutSetAsync(Guid sessionId, WorkoutSetCreateDto dto, CancellationToken ct = default);
    /// <summary>
    /// A set is addressed by both its session and its own id.
    /// </summary>
    Task<WorkoutSetDto> UpdateWorkoutSetAsync(Guid sessionId, Guid setId, WorkoutSetUpdateDto dto, CancellationToken ct = default);

    // Body metrics (§6.4)
    Task<IReadOnlyList<BodyMetricDto>> GetMyBodyMetricsAsync(DateTimeOffset? since = null, CancellationToken ct = default);
    Task<BodyMetricDto> LogBodyMetricAsync(BodyMetricCreateDto dto, CancellationToken ct = default);

    // Achievements / gamification (§6.4)
    Task<IReadOnlyList<AchievementDto>> GetAchievementsAsync(CancellationToken ct = default);
    Task<IReadOnlyList<EarnedAchievementDto>> GetMyAchievementsAsync(CancellationToken ct = default);
    /// <summary>
    /// Defaults rank over the last 30 days and return the top 10 entries.
    /// </summary>
    Task<IReadOnlyList<LeaderboardEntryDto>> GetGymLeaderboardAsync(
        Guid gymId, int days = 30, int limit = 10, CancellationToken ct = default);

    // Audit trail (§6.5)
    Task<IReadOnlyList<AuditLogEntryDto>> GetAuditLogAsync(
        Guid? gymId = null, int days = 30, int limit = 100, CancellationToken ct = default);

    // Support tickets (§6.5)
    Task<IReadOnlyList<SupportTicketDto>> GetSupportTicketsAsync(
        Guid? gymId = null, SupportTicketStatus? status = null,
        int limit = 100, CancellationToken ct = default);
    Task<SupportTicketDto> CreateSupportTicketAsync(SupportTicketCreateDto dto, CancellationToken ct = default);
    Task<SupportTicketDto> UpdateSupportTicketAsync(Guid id, SupportTicketUpdateDto dto, CancellationToken ct = default);

    // Support (redesign) — my tickets, org inbox triage, platform inbox
    Task<IReadOnlyList<SupportTicketDto>> GetMySupportTicketsAsync(CancellationToken ct = default);
    /// <summary>
    /// Keyed by ticket id only. The "My" reads are scoped to the caller, not to an org.
    /// </summary>
    Task<SupportTicketDetailDto> GetMyTicketDetailAsync(Guid id, CancellationToken ct = default);
    /// <summary>
    /// Posts as the ticket's owner. Handlers post through PostHandlerTicketMessageAsync instead.
    /// </summary>
    Task<SupportTicketMessageDto> PostMyTicketMessageAsync(Guid id, TicketMessageCreateDto dto, CancellationToken ct = default);
    /// <summary>
    /// gymId is required here, unlike GetSupportTicketsAsync where it is optional. status null
    /// leaves the list unfiltered by status.
    /// </summary>
    Task<IReadOnlyList<SupportTicketDto>> GetOrgSupportTicketsAsync(Guid gymId, SupportTicketStatus? status = null, CancellationToken ct = default);
    /// <summary>
    /// No org parameter: this is the platform-wide inbox. A server-paged variant exists for large
    /// inboxes.
    /// </summary>
    Task<IReadOnlyList<SupportTicketDto>> GetPlatformSupportTicketsAsync(SupportTicketStatus? status = null, CancellationToken ct = default);
    /// <summary>
    /// platform picks the inbox: true for the platform inbox, false for the org inbox. Detail,
    /// message and update calls on one ticket should pass the same flag, so reads and writes target
    /// the same inbox.
    /// </summary>
    Task<SupportTicketDetailDto> GetHandlerTicketDetailAsync(bool platform, Guid id, CancellationToken ct = default);
    /// <summary>
    /// Same platform flag as the detail read. A handler reply posted with the wrong flag addresses
    /// the other inbox's route for this id.
    /// </summary>
    Task<SupportTicketMessageDto> PostHandlerTicketMessageAsync(bool platform, Guid id, TicketMessageCreateDto dto, CancellationToken ct = default);
    /// <summary>
    /// Same platform flag again. The status or assignee change goes through the inbox the ticket
    /// was opened from.
    /// </summary>
    Task<SupportTicketDto> UpdateHandlerTicketAsync(bool platform, Guid id, SupportTicketUpdateDto dto, CancellationToken ct = default);
    /// <summary>
    /// Returns a bool rather than the updated ticket. Callers check it before treating the ticket
    /// as moved, and re-read the ticket for its new state.
    /// </summary>
    Task<bool> EscalateSupportTicketAsync(Guid id, TicketEscalateDto dto, CancellationToken ct = default);

    // Notifications (§6.5)
    Task<IReadOnlyList<NotificationDto>> GetNotificationsAsync(CancellationToken ct = default);

    // Analytics dashboards (§6.6)
    Task<RevenueTrendDto> GetAdminRevenueAsync(Guid? gymId = null, int weeks = 12, CancellationToken ct = default);
    /// <summary>
    /// weeks defaults to 12, the same as GetAdminRevenueAsync, so the revenue and retention charts
    /// cover the same span unless a caller overrides one.
    /// </summary>
    Task<RetentionReportDto> GetAdminRetentionAsync(Guid? gymId = null, int weeks = 12, CancellationToken ct = default);

    Task<PlanAdoptionReportDto> GetAdminPlanAdoptionAsync(Guid? gymId = null, CancellationToken ct = default);
    Task<AdminOrgsSummaryDto> GetAdminOrgsSummaryAsync(CancellationToken ct = default);

    /// <summary>Organisation profile + invoice/tax/address details. Admin-scoped to the
    /// caller's org, platform-wide for a super admin.</summary>
    Task<OrgProfileDto> GetOrgProfileAsync(Guid orgId, CancellationToken ct = default);
    Task<OrgProfileDto> UpdateOrgProfileAsync(Guid orgId, OrgProfileUpdateDto dto, CancellationToken ct = default);

    /// <summary>
    /// Platform-wide counterpart of GetAdminRevenueAsync. It has no org parameter and the same
    /// 12-week default.
    /// </summary>
    Task<RevenueTrendDto> GetPlatformRevenueAsync(int weeks = 12, CancellationToken ct = default);
    /// <summary>
    /// Same 12-week default as the platform revenue read, so the two charts align.
    /// </summary>
    Task<GymSignupReportDto> GetPlatformGymSignupsAsync(int weeks = 12, CancellationToken ct = default);
    Task<PlanAdoptionReportDto> GetPlatformPlanAdoptionAsync(CancellationToken ct = default);

    // Platform pricing (§5.7.1) — super-admin CRUD on the price tiers.
    Task<IReadOnlyList<PlatformPriceTierDto>> GetPlatformPricingAsync(
        OrganizationKind? kind = null, bool includeInactive = false, CancellationToken ct = default);
    Task<PlatformPriceTierDto> CreatePlatformPriceTierAsync(
        PlatformPriceTierCreateDto dto, CancellationToken ct = default);
    Task<PlatformPriceTierDto> UpdatePlatformPriceTierAsync(
        Guid id, PlatformPriceTierUpdateDto dto, CancellationToken ct = default);
    Task DeletePlatformPriceTierAsync(Guid id, CancellationToken ct = default);
    /// <summary>
    /// Returns a non-null StripeSyncResultDto. SyncOrgPricingAsync, by contrast, returns null on
    /// its 204 (payments off), so code handling both syncs cannot share a null check.
    /// </summary>
    Task<StripeSyncResultDto> SyncStripePricingAsync(CancellationToken ct = default);

    // Paid-content marketplace (§5.8.3) — mapping review + catalogue refresh.
    Task<IReadOnlyList<MarketplaceProductDto>> GetMarketplaceCatalogueAsync(CancellationToken ct = default);
    Task<MarketplaceSyncOutcomeDto> SyncMarketplaceCatalogueAsync(CancellationToken ct = default);
    /// <summary>
    /// Returns a bool, not the updated product. Callers check it, then re-read the catalogue for
    /// the new mapping.
    /// </summary>
    Task<bool> UpdateMarketplaceProductAsync(Guid productId, UpdateMarketplaceProductRequest body, CancellationToken ct = default);

    // Feature flags (backend §8.2/§17). Controlled UI reads/writes — the kill-switch
    // console and `_release.md` rollout tracker use it. Write is super-admin + dev-auth only.
    Task<IReadOnlyList<FeatureFlagDto>> GetFeatureFlagsAsync(CancellationToken ct = default);
    /// <summary>
    /// The flag key is a plain string with no compile-time check. A bool comes back, so the console
    /// must inspect it before showing the toggle as flipped.
    /// </summary>
    Task<bool> SetFeatureFlagAsync(string key, bool enabled, CancellationToken ct = default);

    /// <summary>
    /// Flat list capped by limit (default 100). GetPlatformUsersPagedAsync is the paged variant for
    /// larger tables.
    /// </summary>
    Task<IReadOnlyList<PlatformUserDto>> GetPlatformUsersAsync(
        UserRole? role = null, string? search = null, int limit = 100, CancellationToken ct = default);
    Task<MemberAdminDetailDto> GetAdminMemberDetailAsync(Guid userId, CancellationToken ct = default);
    Task<TrainerAdminDetailDto> GetAdminTrainerDetailAsync(Guid userId, CancellationToken ct = default);
    Task<OrgMemberMembershipDto> GetOrgMemberMembershipAsync(Guid orgId, Guid userId, CancellationToken ct = default);

    // Org member management (§5.5.1). Org-admin-scoped.
    Task<bool> SuspendOrgMemberAsync(Guid orgId, Guid userId, CancellationToken ct = default);
    Task<bool> ReactivateOrgMemberAsync(Guid orgId, Guid userId, CancellationToken ct = default);
    Task<bool> RemoveOrgMemberAsync(Guid orgId, Guid userId, CancellationToken ct = default);
    /// <summary>
    /// role is an OrgRole. It sets the member's role within this org only.
    /// </summary>
    Task<bool> SetOrgMemberRoleAsync(Guid orgId, Guid userId, OrgRole role, CancellationToken ct = default);

    // Therapist workbench (§6.16).
    Task<IReadOnlyList<TherapistPatientSummaryDto>> GetTherapistPatientsAsync(CancellationToken ct = default);
    Task<TherapistPatientDetailDto> GetTherapistPatientDetailAsync(Guid userId, CancellationToken ct = default);

    /// <summary>Upsert a patient's profile (contact fields + therapist notes). F1.4 —
    /// lets a practice enter a patient's details after taking them on over the phone.</summary>
    Task<PatientProfileDto> UpsertPatientProfileAsync(Guid userId, PatientProfileUpsertDto dto, CancellationToken ct = default);
    /// <summary>
    /// A plan is created under a patient's user id. Later updates, deletes and sessions address it
    /// by planId alone.
    /// </summary>
    Task<TreatmentPlanDto> CreateTreatmentPlanAsync(Guid patientUserId, TreatmentPlanCreateDto dto, CancellationToken ct = default);
    Task<TreatmentPlanDto> UpdateTreatmentPlanAsync(Guid planId, TreatmentPlanUpdateDto dto, CancellationToken ct = default);
    Task DeleteTreatmentPlanAsync(Guid planId, CancellationToken ct = default);
    /// <summary>
    /// Sessions hang off a plan, so planId must be a plan returned by the create or detail reads.
    /// </summary>
    Task<TreatmentPlanSessionDto> AddTreatmentPlanSessionAsync(Guid planId, TreatmentPlanSessionCreateDto dto, CancellationToken ct = default);
    Task<IReadOnlyList<TreatmentPlanSessionDto>> GetTreatmentPlanSessionsAsync(Guid planId, CancellationToken ct = default);
    /// <summary>
    /// Notes are created under the patient. Update and delete address them by noteId alone.
    /// </summary>
    Task<MedicalNoteDto> CreateMedicalNoteAsync(Guid patientUserId, MedicalNoteCreateDto dto, CancellationToken ct = default);
    Task<MedicalNoteDto> UpdateMedicalNoteAsync(Guid noteId, MedicalNoteUpdateDto dto, CancellationToken ct = default);
    Task DeleteMedicalNoteAsync(Guid noteId, CancellationToken ct = default);

    // Practice workspace (§6.16) — practice-scoped workbench + insurance claims.
    Task<PracticeStatsDto> GetPracticeStatsAsync(Guid? organizationId = null, CancellationToken ct = default);
    Task<IReadOnlyList<PracticePatientDto>> GetPracticePatientsAsync(Guid? organizationId = null, CancellationToken ct = default);
    Task<IReadOnlyList<PracticeTreatmentPlanSummaryDto>> GetPracticePatientPlansAsync(Guid patientId, Guid? organizationId = null, CancellationToken ct = default);

    // Life-cycle verticals — live per-vertical dashboard reads. F0.8 replaces the
    // Clients/PtClients/Therapists mocks (see `_foundation.md` §7.1 F0.8); the remaining
    // getters still feed the dashboard mocks other agents own (`_design-mocks.md` §11).
    Task<ClubStatsDto> GetClubStatsAsync(Guid? organizationId = null, CancellationToken ct = default);
    Task<IReadOnlyList<RecentClubMemberDto>> GetClubMembersAsync(Guid? organizationId = null, CancellationToken ct = default);
    Task<PtStudioStatsDto> GetPtStudioStatsAsync(Guid? organizationId = null, CancellationToken ct = default);
    /// <summary>The team roster of the caller's spa, hair or beauty organisation (<paramref name="tier"/>: spa, hair, beauty).</summary>
    Task<IReadOnlyList<WellnessWorkerDto>> GetWellnessWorkersAsync(string tier, CancellationToken ct = default);
    /// <summary>The customers of the caller's spa, hair or beauty organisation.</summary>
    Task<IReadOnlyList<WellnessClientDto>> GetWellnessClientsAsync(string tier, CancellationToken ct = default);
    Task<IReadOnlyList<PtClientDto>> GetPtClientsAsync(Guid? organizationId = null, CancellationToken ct = default);

    /// <summary>Org reads/updates for the practice/PT/club settings page (the "Save failed"
    /// fix — F1.6). GET targets /organizations/{orgId}; PUT writes the same row.</summary>
    Task<OrgDto> GetOrgAsync(Guid orgId, CancellationToken ct = default);
    Task<OrgDto> UpdateOrgAsync(Guid orgId, OrgUpdateDto dto, CancellationToken ct = default);

    // Practice workspace reads (§6.16) — F1.1 replaces the Therapists mock.
    Task<IReadOnlyList<PracticeTherapistDto>> GetPracticeTherapistsAsync(Guid? organizationId = null, CancellationToken ct = default);
    Task<IReadOnlyList<InsuranceClaimDto>> GetPracticeClaimsAsync(Guid? organizationId = null, InsuranceClaimStatus? status = null, CancellationToken ct = default);
    /// <summary>
    /// organizationId is nullable yet positional with no default, unlike the practice reads above.
    /// Callers pass null explicitly when no org is named.
    /// </summary>
    Task<InsuranceClaimDto> CreateInsuranceClaimAsync(Guid? organizationId, InsuranceClaimCreateDto dto, CancellationToken ct = default);
    Task<InsuranceClaimDto> UpdateInsuranceClaimAsync(Guid claimId, InsuranceClaimUpdateDto dto, CancellationToken ct = default);
    Task DeleteInsuranceClaimAsync(Guid claimId, CancellationToken ct = default);

    /// <summary>
    /// Every filter is optional. limit null leaves the result size to the server.
    /// </summary>
    Task<IReadOnlyList<UserSearchResultDto>> SearchUsersAsync(string? q = null, int? limit = null, OrganizationKind? kind = null, CancellationToken ct = default);

    /// <summary>Orgs of a given <paramref name="kind"/>, for the practice-onboarding and
    /// forgot-password recovery-org pickers (docs/backend/_practice-recovery.md §3).</summary>
    Task<IReadOnlyList<OrgSearchResultDto>> SearchOrgsAsync(string? q = null, int? limit = null, OrganizationKind? kind = null, CancellationToken ct = default);

    // Medication plan register (me-app) — backend `_med-plan.md` §6.3.
    Task<MedicationPlanDto> GetMyMedicationPlanAsync(CancellationToken ct = default);
    Task<MedicationPlanDto> UpdateMyMedicationPlanAsync(MedicationPlanHeaderUpdateDto dto, CancellationToken ct = default);

    Task<MedicationPlanEntryDto> AddMedicationEntryAsync(MedicationPlanEntryCreateDto dto, CancellationToken ct = default);
    Task<MedicationPlanEntryDto> UpdateMedicationEntryAsync(Guid entryId, MedicationPlanEntryUpdateDto dto, CancellationToken ct = default);
    Task DeleteMedicationEntryAsync(Guid entryId, CancellationToken ct = default);

    Task<IReadOnlyList<MedicationCategoryDto>> GetMedicationCategoriesAsync(CancellationToken ct = default);
    Task<MedicationCategoryDto> CreateMedicationCategoryAsync(MedicationCategoryCreateDto dto, CancellationToken ct = default);
    Task<MedicationCategoryDto> UpdateMedicationCategoryAsync(Guid id, MedicationCategoryUpdateDto dto, CancellationToken ct = default);
    Task DeleteMedicationCategoryAsync(Guid id, CancellationToken ct = default);

    Task<IReadOnlyList<MedicationPlanShareDto>> GetMedicationPlanSharesAsync(CancellationToken ct = default);
    Task<MedicationPlanShareDto> CreateMedicationPlanShareAsync(MedicationPlanShareCreateDto dto, CancellationToken ct = default);
    Task DeleteMedicationPlanShareAsync(Guid shareId, CancellationToken ct = default);

    Task<IReadOnlyList<SharedMedicationPlanSummaryDto>> GetSharedMedicationPlansAsync(CancellationToken ct = default);
    /// <summary>
    /// Reads a plan by id, rather than the caller's own via GetMyMedicationPlanAsync. This is the
    /// read used for plans listed by GetSharedMedicationPlansAsync.
    /// </summary>
    Task<MedicationPlanDto> GetMedicationPlanAsync(Guid planId, CancellationToken ct = default);

    /// <summary>
    /// The scan is previewed first and applied as a separate call. The preview returns a
    /// BmpScanPreviewDto; only apply returns the resulting plan.
    /// </summary>
    Task<BmpScanPreviewDto> PreviewMedicationPlanScanAsync(BmpScanRequestDto dto, CancellationToken ct = default);
    /// <summary>
    /// Apply returns the whole MedicationPlanDto, so callers can replace their cached plan from
    /// this result.
    /// </summary>
    Task<MedicationPlanDto> ApplyMedicationPlanScanAsync(BmpScanApplyRequestDto dto, CancellationToken ct = default);

    /// <summary>Uploads a best-medication-plan photo or PDF (behind <c>base_medication_plan_scan</c>).</summary>
    Task<BmpScanUploadResponseDto> UploadMedicationPlanScanAsync(Stream fileContent, string fileName, string? contentType, CancellationToken ct = default);

    // Self-serve invite / join links (§5.5.4) — pilot unblocker. Admin-scoped create/rotate/revoke;
    // anonymous preview/redeem for person-invites (identifier-only). Non-dev-auth rejection on
    // create/rotate/revoke is the server's job and intentionally untested in the dev suite.
    Task<InviteLinkDto> GetOrgInviteAsync(Guid organizationId, CancellationToken ct = default);
    /// <summary>
    /// Rotating takes the defaultRole, so each rotation also sets the role a redeemed link grants.
    /// </summary>
    Task<InviteLinkDto> RotateOrgInviteAsync(Guid organizationId, OrgRole defaultRole, CancellationToken ct = default);
    /// <summary>
    /// Revoke returns nothing. Callers re-read GetOrgInviteAsync to show the link's new state.
    /// </summary>
    Task RevokeOrgInviteAsync(Guid organizationId, CancellationToken ct = default);
    /// <summary>
    /// Takes only the token and no org id. The token alone identifies the invite for preview and
    /// redeem.
    /// </summary>
    Task<InvitePreviewDto> PreviewInviteAsync(string token, CancellationToken ct = default);
    /// <summary>
    /// Same token as the preview. The result type says what the claim produced.
    /// </summary>
    Task<InviteClaimResultDto> RedeemInviteAsync(string token, CancellationToken ct = default);

    // Account privacy & erasure (§5.12.5) — /me/privacy/*.
    Task<AccountDeletionRequestDto?> GetMyDeletionAsync(CancellationToken ct = default);
    /// <summary>
    /// Returns the raw HttpResponseMessage, not a parsed DTO. The caller owns the response, reads
    /// the status code itself and must dispose it. confirmationPhrase is sent as given; nothing
    /// here normalises it.
    /// </summary>
    Task<HttpResponseMessage> RequestMyDeletionAsync(string confirmationPhrase, CancellationToken ct = default);
    /// <summary>
    /// The raw response comes back, as with the request above. The caller disposes it and decides
    /// from the status code whether the cancel took effect.
    /// </summary>
    Task<HttpResponseMessage> CancelMyDeletionAsync(CancellationToken ct = default);
    Task<IReadOnlyList<DataExportRequestDto>> ListMyExportsAsync(CancellationToken ct = default);
    /// <summary>
    /// The raw response comes back, as with the deletion calls. Dispose it after reading the
    /// status. The export list itself is read through ListMyExportsAsync.
    /// </summary>
    Task<HttpResponseMessage> RequestMyExportAsync(CancellationToken ct = default);

    // Glucose integration (§6.3 glucose)
    /// <summary>Service-picker connection state — never a credential. Mobile only
    /// (see <see cref="GlucoseRoute"/>); every other client reads the companion app's
    /// data through the share-gated routes instead.</summary>
    Task<GlucoseIntegrationStatusDto?> GetGlucoseStatusAsync(CancellationToken ct = default);
    /// <summary>Returns the response so callers can map a 401 (termsAccepted: false)
    /// without exception-parsing.</summary>
    Task<HttpResponseMessage> ConnectGlucoseAsync(ConnectGlucoseRequest dto, CancellationToken ct = default);
    Task DisconnectGlucoseAsync(CancellationToken ct = default);
    /// <summary>
    /// since and until are both optional. Leaving both null requests no window bound.
    /// </summary>
    Task<IReadOnlyList<GlucoseReadingDto>> GetMyGlucoseAsync(
        DateTimeOffset? since = null, DateTimeOffset? until = null, CancellationToken ct = default);
    /// <summary>Cached most-recent reading; null on 204 (not connected / ingest
    /// disabled). A UI concern, not a failure: no snackbar.</summary>
    Task<GlucoseLatestDto?> GetGlucoseLatestAsync(CancellationToken ct = default);
    /// <summary>Just-now freshness read: live Dexcom/LibreLinkUp source → server
    /// cache → GlucoseRow fallback, newly sensed samples ingested. Null = nothing
    /// anywhere. One attempt — the live gateway is unofficial and flaky, so the
    /// panel keeps <see cref="GetGlucoseLatestAsync"/> as its reliable floor.</summary>
    Task<GlucoseLatestDto?> GetGlucoseLiveAsync(CancellationToken ct = default);
    Task SetGlucoseUnitAsync(GlucoseUnit unit, CancellationToken ct = default);
    Task<IReadOnlyList<GlucoseShareDto>> GetGlucoseSharesAsync(CancellationToken ct = default);
    Task<GlucoseShareDto> CreateGlucoseShareAsync(GlucoseShareCreateDto dto, CancellationToken ct = default);
    Task DeleteGlucoseShareAsync(Guid shareId, CancellationToken ct = default);
    Task<IReadOnlyList<SharedGlucoseSummaryDto>> GetSharedGlucoseAsync(CancellationToken ct = default);
    /// <summary>
    /// Reads another user's readings by ownerUserId. This is the share-gated path, with the same
    /// optional window as the caller's own read.
    /// </summary>
    Task<IReadOnlyList<GlucoseReadingDto>> GetGlucoseForOwnerAsync(
        Guid ownerUserId, DateTimeOffset? since = null, DateTimeOffset? until = null,
        CancellationToken ct = default);

    // Health integration (§6.3 Android/Health Connect + iOS/HealthKit). Connect/disconnect
    // flip the consent marker and KeepHealthSyncJob's device registration; Sync is the
    // idempotent delta upload (backend assigns ids); series/today/persona/status feed the
    // cards, charts, and the future trainer integration point.
    Task ConnectHealthAsync(CancellationToken ct = default);
    Task DisconnectHealthAsync(CancellationToken ct = default);
    /// <summary>
    /// This samples-only overload has no source parameter, so the caller cannot choose which source
    /// the samples are recorded under. Use the full overload below when the source matters or when
    /// other kinds travel in the same upload.
    /// </summary>
    Task SyncHealthAsync(
        IReadOnlyList<HealthSampleDto> samples,
        CancellationToken ct = default);
    /// <summary>
    /// source defaults to GoogleHealthConnect. A HealthKit caller must pass its own
    /// BodyMetricSource explicitly, or its rows are attributed to Health Connect. Every list is a
    /// non-nullable type, so send an empty list for any kind with nothing new rather than null.
    /// </summary>
    Task SyncHealthAsync(
        IReadOnlyList<HealthSampleDto> samples,
        IReadOnlyList<HealthMetricHourDto> hourly,
        IReadOnlyList<BloodPressureReadingDto> bp,
        IReadOnlyList<HealthActivitySessionDto> sessions,
        IReadOnlyList<NutritionEntryDto> nutrition,
        IReadOnlyList<CycleEntryDto> cycle,
        IReadOnlyList<AppleActivitySummaryDto> appleActivity,
        IReadOnlyList<ElectrocardiogramDto> ecg,
        BodyMetricSource source = BodyMetricSource.GoogleHealthConnect,
        CancellationToken ct = default);
    /// <summary>
    /// Returns null rather than an empty series. Callers handle null before charting.
    /// </summary>
    Task<HealthMetricSeriesDto?> GetHealthSeriesAsync(
        HealthSeriesType type, DateTimeOffset from, DateTimeOffset to,
        CancellationToken ct = default);
    Task<IReadOnlyList<HealthMetricTodayDto>> GetHealthTodayAsync(CancellationToken ct = default);
    Task<IReadOnlyList<BloodPressureReadingDto>> GetBloodPressureAsync(
        DateTimeOffset? since = null, DateTimeOffset? until = null, CancellationToken ct = default);
    Task<IReadOnlyList<ElectrocardiogramDto>> GetEcgAsync(
        DateTimeOffset? since = null, DateTimeOffset? until = null, CancellationToken ct = default);
    /// <summary>
    /// day is a DateOnly, a calendar date with no time or offset.
    /// </summary>
    Task<IReadOnlyList<NutritionEntryDto>> GetNutritionAsync(DateOnly day, CancellationToken ct = default);
    /// <summary>
    /// limit defaults to 50. kind null returns sessions of every HealthActivityKind.
    /// </summary>
    Task<IReadOnlyList<HealthActivitySessionDto>> GetActivitySessionsAsync(
        HealthActivityKind? kind = null, int limit = 50, CancellationToken ct = default);
    /// <summary>
    /// Nullable like the other integration status reads. A null result means no status to show.
    /// </summary>
    Task<HealthIntegrationStatusDto?> GetHealthStatusAsync(CancellationToken ct = default);

    /// <summary>Latest synced weight / body fat / heart rate — feeds the expert trainer page.</summary>
    Task<BodyMetricsLatestDto?> GetBodyMetricsLatestAsync(CancellationToken ct = default);

    /// <summary>What the caller has consented to / is connected to.</summary>
    Task<HealthDataConsentDto?> GetHealthConsentAsync(CancellationToken ct = default);

    /// <summary>Consent state for one import kind (the per-kind Connect gate).</summary>
    Task<HealthDataConsentDto?> GetHealthConsentAsync(
        HealthDataConsentType consentType, CancellationToken ct = default);

    /// <summary>Grant a per-data-type consent — the required second hand-raise before the
    /// caller's copy of that import (blood pressure, ECG, …) is stored.</summary>
    Task GrantHealthConsentAsync(CancellationToken ct = default);

    /// <summary>Revoke a per-data-type consent (purges that kind's rows).</summary>
    Task RevokeHealthConsentAsync(CancellationToken ct = default);

    /// <summary>Synced menstrual-cycle entries (newest-first), optionally windowed.</summary>
    Task<IReadOnlyList<CycleEntryDto>> GetCycleAsync(
        DateTimeOffset? from = null, DateTimeOffset? to = null, CancellationToken ct = default);

    /// <summary>Fetches the PKCE authorize URL to navigate to. Method-gated by default —
    /// production must opt in (EnableGoogleHealthProd) to connect at all.</summary>
    Task<string> ConnectGoogleHealthAsync(CancellationToken ct = default);

    /// <summary>Google Health link state — distinct from Health Connect on device (a mobile distinction).</summary>
    Task<GoogleHealthIntegrationStatusDto?> GetGoogleHealthStatusAsync(CancellationToken ct = default);

    Task DisconnectGoogleHealthAsync(CancellationToken ct = default);

    // F2.3 — Withings OAuth (scales + blood pressure). The status / disconnect / series
    // reads stay in the dev-auth suite (all-respond: 200, or 204 service off).
    /// <summary>Fetches the PKCE authorize URL to navigate to. Method-gated by default —
    /// production opts in (EnableWithingsProd) on top of fault-domain isolation.</summary>
    Task<string> ConnectWithingsAsync(CancellationToken ct = default);

    /// <summary>Withings link state — distinct from Health Connect on device (a mobile distinction).</summary>
    Task<WithingsIntegrationStatusDto?> GetWithingsStatusAsync(CancellationToken ct = default);

    Task DisconnectWithingsAsync(CancellationToken ct = default);

    // Distribution channel (§5.10 §1) — in-app self-service help. The cache-then-network and
    // cached-JSON-snapshot-for-offline logic lives on the caller (HelpCacheStore in the Help
    // page), not the wire; this surface is the plain pass-through (see the §5.10 §1 design gist).
    /// <summary>The cached help catalogue, scoped to the caller's server-derived gym. Platform
    /// defaults when the caller is in no gym (both optional overrides ignored). Empty when in a
    /// gym with nothing authored and shipped off.</summary>
    Task<IReadOnlyList<HelpContentDto>> GetHelpContentAsync(string lang, Guid? gymId, CancellationToken ct = default);

    /// <summary>One item by slug, resolved through the same layered catalogue as
    /// <see cref="GetHelpContentAsync"/> — the in-app deep-link resolve
    /// (docs/backend/_practice-recovery.md §4). Null on 404 (typo / unshipped) — not an error.</summary>
    Task<HelpContentDto?> GetHelpItemAsync(string slug, string lang, Guid? gymId, CancellationToken ct = default);

    /// <summary>Shipped how-to guides, ordered for browsing — the marketing "How it works" tab.</summary>
    Task<IReadOnlyList<HelpContentDto>> GetHelpGuidesAsync(HelpAudience audience, string lang, Guid? gymId, CancellationToken ct = default);

    /// <summary>This org's self-authored items, draft and shipped — the admin authoring surface. Null on 403.</summary>
    Task<IReadOnlyList<HelpContentEditDto>?> ListOrgHelpAsync(Guid gymId, CancellationToken ct = default);
    Task<HelpContentEditDto> CreateOrgHelpAsync(Guid gymId, HelpContentUpsertDto dto, CancellationToken ct = default);
    /// <summary>
    /// Create and update return the non-null edit DTO, while the list read above is null on 403.
    /// </summary>
    Task<HelpContentEditDto> UpdateOrgHelpAsync(Guid gymId, Guid id, HelpContentUpsertDto dto, CancellationToken ct = default);
    /// <summary>False on 404 — already gone; treat as success. True on 204.</summary>
    Task<bool> DeleteOrgHelpAsync(Guid gymId, Guid id, CancellationToken ct = default);

    /// <summary>The shared platform catalogue, draft and shipped — the super admin authoring surface. Null on 403.</summary>
    Task<IReadOnlyList<HelpContentEditDto>?> ListPlatformHelpAsync(CancellationToken ct = default);
    Task<HelpContentEditDto> CreatePlatformHelpAsync(HelpContentUpsertDto dto, CancellationToken ct = default);
    /// <summary>
    /// Same pattern as the org authoring calls. Only the list read is nullable.
    /// </summary>
    Task<HelpContentEditDto> UpdatePlatformHelpAsync(Guid id, HelpContentUpsertDto dto, CancellationToken ct = default);
    /// <summary>False on 404 — already gone; treat as success. True on 204.</summary>
    Task<bool> DeletePlatformHelpAsync(Guid id, CancellationToken ct = default);

    // §6.10 — organization online presence (available services + bookings)
    Task<IReadOnlyList<BookableServiceDto>> GetAppointmentServicesAsync(Guid orgId, CancellationToken ct = default);
    Task<BookableServiceDto> CreateAppointmentServiceAsync(Guid orgId, BookableServiceCreateDto dto, CancellationToken ct = default);
    Task<BookableServiceDto> UpdateAppointmentServiceAsync(Guid orgId, Guid serviceId, BookableServiceUpdateDto dto, CancellationToken ct = default);
    Task DeleteAppointmentServiceAsync(Guid orgId, Guid serviceId, CancellationToken ct = default);

    // Service add-ons (§6.10.1a) — the services list owns its add-ons.
    Task<ServiceAddOnDto> CreateAppointmentAddOnAsync(Guid orgId, Guid serviceId, ServiceAddOnCreateDto dto, CancellationToken ct = default);
    /// <summary>
    /// An add-on is addressed under both its org and its service, so all three ids must belong
    /// together.
    /// </summary>
    Task<ServiceAddOnDto> UpdateAppointmentAddOnAsync(Guid orgId, Guid serviceId, Guid addOnId, ServiceAddOnUpdateDto dto, CancellationToken ct = default);
    Task DeleteAppointmentAddOnAsync(Guid orgId, Guid serviceId, Guid addOnId, CancellationToken ct = default);

    // Resources (§6.10.3 E-8).
    Task<IReadOnlyList<BookableResourceDto>> GetAppointmentResourcesAsync(Guid orgId, CancellationToken ct = default);
    Task<BookableResourceDto> CreateAppointmentResourceAsync(Guid orgId, BookableResourceCreateDto dto, CancellationToken ct = default);
    Task<BookableResourceDto> UpdateAppointmentResourceAsync(Guid orgId, Guid resourceId, BookableResourceUpdateDto dto, CancellationToken ct = default);
    Task DeleteAppointmentResourceAsync(Guid orgId, Guid resourceId, CancellationToken ct = default);
    /// <summary>
    /// Requirements are read per service within the org.
    /// </summary>
    Task<IReadOnlyList<ServiceResourceRequirementDto>> GetAppointmentRequirementsAsync(Guid orgId, Guid serviceId, CancellationToken ct = default);
    Task SetAppointmentRequirementsAsync(Guid orgId, Guid serviceId, IReadOnlyList<ServiceResourceRequirementDto> reqs, CancellationToken ct = default);

    /// <summary>Staff eligibility (§6.10.4 E-9) — absence = all staff qualify (E-1);
    /// list a set to restrict the service to those staff.</summary>
    Task<IReadOnlyList<StaffEligibilityDto>> GetAppointmentEligibilityAsync(Guid orgId, Guid serviceId, CancellationToken ct = default);

    /// <summary>
    /// The staff a client may book for a service (§6.10.4 E-9) — service-scoped and
    /// resource-aware, consumed by the picker when E-9 exists. Named away from
    /// <see cref="GetAppointmentStaffAsync(Guid, CancellationToken)"/> (the unscoped,
    /// merged team list) so the two never compete.
    /// </summary>
    Task<IReadOnlyList<StaffEligibilityDto>> GetEligibleStaffForServiceAsync(Guid orgId, Guid serviceId, CancellationToken ct = default);

    /// <summary>
    /// Replace a service's eligible staff wholesale — absence in the list means
    /// ineligible ("is this staff eligible?" is the unit of enforcement, §6.10.4 E-9).
    /// </summary>
    Task SetAppointmentEligibilityAsync(Guid orgId, Guid serviceId, IReadOnlyList<Guid> staffUserIds, CancellationToken ct = default);

    Task<IReadOnlyList<AppointmentStaffMemberDto>> GetAppointmentStaffAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>
    /// The org's full membership (all kinds incl. MEMBER) for the service-eligibility
    /// checklist — the staff list above filters members out (PT/gym-plan editors).
    /// </summary>
    Task<IReadOnlyList<AppointmentMemberDto>> GetAppointmentMembersAsync(Guid orgId, CancellationToken ct = default);
    /// <summary>
    /// Admin read of one staff member's hours. The staff member's own view uses
    /// GetMyStaffWorkingHoursAsync.
    /// </summary>
    Task<IReadOnlyList<StaffWorkingHoursDto>> GetStaffWorkingHoursAsync(Guid orgId, Guid staffUserId, CancellationToken ct = default);
    Task SetStaffWorkingHoursAsync(Guid orgId, Guid staffUserId, IReadOnlyList<StaffWorkingHoursDto> windows, CancellationToken ct = default);
    Task<IReadOnlyList<StaffScheduleExceptionDto>> GetStaffExceptionsAsync(Guid orgId, Guid staffUserId, CancellationToken ct = default);
    Task<StaffScheduleExceptionDto> AddStaffExceptionAsync(Guid orgId, Guid staffUserId, StaffScheduleExceptionCreateDto dto, CancellationToken ct = default);
    /// <summary>
    /// Admin delete of one staff member's exception. The staff self-service delete is
    /// DeleteMyStaffExceptionAsync.
    /// </summary>
    Task DeleteStaffExceptionAsync(Guid orgId, Guid staffUserId, Guid exceptionId, CancellationToken ct = default);

    /// <summary>One round trip: today's bookings + open requests + this week's load.</summary>
    Task<StaffDashboardDto> GetStaffDashboardAsync(
        Guid orgId, DateTimeOffset from, DateTimeOffset to, CancellationToken ct = default);

    /// <summary>The signed-in staff member's filtered schedule (Pending/Accepted/Completed).</summary>
    Task<IReadOnlyList<AppointmentDto>> GetStaffScheduleAsync(
        Guid orgId, DateTimeOffset from, DateTimeOffset to, CancellationToken ct = default);

    /// <summary>Staff client list with per-client session counts.</summary>
    Task<IReadOnlyList<StaffClientSummaryDto>> GetStaffClientsAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>One client: bookings vs this staff member + the service catalogue.</summary>
    Task<StaffClientDetailDto?> GetStaffClientAsync(Guid orgId, Guid clientUserId, CancellationToken ct = default);

    /// <summary>
    /// The signed-in staff member's own working hours in <paramref name="orgId"/> (an empty
    /// list = no override, falls back to the org default in effect).
    /// </summary>
    Task<IReadOnlyList<StaffWorkingHoursDto>> GetMyStaffWorkingHoursAsync(Guid orgId, CancellationToken ct = default);
    /// <summary>
    /// Self-service counterpart of SetStaffWorkingHoursAsync. The staff id comes from the signed-in
    /// caller, not a parameter.
    /// </summary>
    Task SetMyStaffWorkingHoursAsync(Guid orgId, IReadOnlyList<StaffWorkingHoursDto> windows, CancellationToken ct = default);
    Task<IReadOnlyList<StaffScheduleExceptionDto>> GetMyStaffExceptionsAsync(Guid orgId, CancellationToken ct = default);
    Task<StaffScheduleExceptionDto> AddMyStaffExceptionAsync(Guid orgId, StaffScheduleExceptionCreateDto dto, CancellationToken ct = default);
    Task DeleteMyStaffExceptionAsync(Guid orgId, Guid exceptionId, CancellationToken ct = default);

    /// <summary>
    /// The active services the signed-in staff member is individually eligible for — the
    /// per-staff service filter (eligibility is per staff member per service, §6.10.4 E-9;
    /// distinct from the org-wide <see cref="GetAppointmentServicesAsync"/>). Always 200;
    /// empty means no individual service eligibility.
    /// </summary>
    Task<IReadOnlyList<BookableServiceDto>> GetMyStaffServicesAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>
    /// Returns open times only. Booking is a separate call, so a time shown here is not held.
    /// </summary>
    Task<IReadOnlyList<OpenTimeDto>> GetAvailabilityAsync(Guid orgId, AvailabilityRequestDto dto, CancellationToken ct = default);
    Task<AppointmentDto> BookAppointmentAsync(Guid orgId, BookAppointmentRequestDto dto, CancellationToken ct = default);
    Task<IReadOnlyList<AppointmentDto>> GetMyAppointmentsAsync(Guid orgId, DateTimeOffset? from = null, DateTimeOffset? to = null, CancellationToken ct = default);
    Task<IReadOnlyList<AppointmentDto>> GetOrgAppointmentsAsync(Guid orgId, DateTimeOffset? from = null, DateTimeOffset? to = null, Guid? staffId = null, CancellationToken ct = default);
    /// <summary>
    /// Cancel returns the updated appointment, so callers can refresh the row from the result.
    /// </summary>
    Task<AppointmentDto> CancelAppointmentAsync(Guid appointmentId, CancellationToken ct = default);
    /// <summary>
    /// The status change travels in the DTO, and the updated appointment comes back.
    /// </summary>
    Task<AppointmentDto> UpdateAppointmentStatusAsync(Guid appointmentId, AppointmentStatusUpdateDto dto, CancellationToken ct = default);
    Task<IReadOnlyList<CalendarEntryDto>> GetMyCalendarAsync(DateTimeOffset? from = null, DateTimeOffset? to = null, CancellationToken ct = default);

    /// <summary>Open, server-derived PT trainer slots on a given day for <paramref name="durationMinutes"/>
    /// (org-kind-gated by the caller's app surface).</summary>
    Task<IReadOnlyList<DateTimeOffset>> GetPtOpenSlotsAsync(Guid orgId, Guid trainerId, DateOnly date, int durationMinutes, int granularityMinutes = 15, CancellationToken ct = default);

    /// <summary>Book a PT session (org-kind-gated by the caller's app surface).</summary>
    Task<PtSessionDto> BookPtSessionAsync(Guid orgId, BookPtSessionRequestDto dto, CancellationToken ct = default);

    /// <summary>The signed-in member's own PT sessions, window-filtered.</summary>
    Task<IReadOnlyList<PtSessionDto>> GetMyPtSessionsAsync(DateTimeOffset? from = null, DateTimeOffset? to = null, CancellationToken ct = default);

    /// <summary>Practice-scoped gym PT session view (org-kind-gated by the caller's app surface),
    /// the gym counterpart to <see cref="GetMyPtSessionsAsync"/>. <paramref name="trainerId"/>
    /// filters to one trainer's sessions (null = the whole org).</summary>
    Task<IReadOnlyList<PtSessionDto>> GetOrgPtSessionsAsync(Guid orgId, DateTimeOffset? from = null, DateTimeOffset? to = null, Guid? trainerId = null, CancellationToken ct = default);

    /// <summary>Cancel a PT session (org-kind-gated by the caller's app surface).</summary>
    Task<PtSessionDto> CancelPtSessionAsync(Guid sessionId, CancellationToken ct = default);

    /// <summary>Practice-side PT session status update (org-kind-gated by the caller's app surface).</summary>
    Task<PtSessionDto> UpdatePtSessionStatusAsync(Guid sessionId, PtSessionStatusUpdateDto dto, CancellationToken ct = default);

    /// <summary>Practice team list for the PT workspace (org-kind-gated by the caller's app surface).</summary>
    Task<IReadOnlyList<PtTrainerDto>> GetPtTrainersAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>Practice read of one trainer's working hours (org-kind-gated by the caller's app surface).</summary>
    Task<IReadOnlyList<PtTrainerWorkingHoursDto>> GetPtWorkingHoursAsync(Guid orgId, Guid trainerId, CancellationToken ct = default);

    /// <summary>Practice write of one trainer's working hours (org-kind-gated by the caller's app surface).</summary>
    Task<bool> SetPtWorkingHoursAsync(Guid orgId, Guid trainerId, IReadOnlyList<PtTrainerWorkingHoursDto> hours, CancellationToken ct = default);

    // Club events (§6.4 Club Operations)
    Task<IReadOnlyList<ClubEventDto>> GetOrgClubEventsAsync(Guid orgId, DateTimeOffset? from = null, DateTimeOffset? to = null, CancellationToken ct = default);
    Task<ClubEventDto> CreateClubEventAsync(Guid orgId, CreateClubEventRequestDto dto, CancellationToken ct = default);
    /// <summary>
    /// Both orgId and eventId address the event.
    /// </summary>
    Task<ClubEventDto> UpdateClubEventAsync(Guid orgId, Guid eventId, UpdateClubEventRequestDto dto, CancellationToken ct = default);
    /// <summary>False on 409 (the event has registrations — cancel it instead).</summary>
    Task<bool> DeleteClubEventAsync(Guid orgId, Guid eventId, CancellationToken ct = default);
    /// <summary>
    /// Admin read of an event's registrations. Members use RegisterForClubEventAsync and
    /// GetMyClubEventsAsync.
    /// </summary>
    Task<IReadOnlyList<EventRegistrationDto>> GetClubEventRegistrationsAsync(Guid orgId, Guid eventId, CancellationToken ct = default);

    /// <summary>Register for a club event (§6.4 Club Operations) — a club member's own POST.</summary>
    Task<EventRegistrationDto> RegisterForClubEventAsync(Guid eventId, CancellationToken ct = default);

    /// <summary>Cancel the caller's own club-event registration (§6.4 Club Operations).</summary>
    Task<EventRegistrationDto> CancelClubEventRegistrationAsync(Guid eventId, CancellationToken ct = default);

    /// <summary>The signed-in member's own registrations, nested with each event (§6.4 Club Operations).</summary>
    Task<IReadOnlyList<MyEventRegistrationDto>> GetMyClubEventsAsync(DateTimeOffset? from = null, DateTimeOffset? to = null, CancellationToken ct = default);

    // Membership packages (§6.4 Club Operations) — the gym's product/permission assembly.
    Task<IReadOnlyList<MembershipPackageDto>> GetMembershipPackagesAsync(Guid orgId, CancellationToken ct = default);
    Task<MembershipPackageDto> CreateMembershipPackageAsync(Guid orgId, MembershipPackageCreateDto dto, CancellationToken ct = default);
    Task<MembershipPackageDto> UpdateMembershipPackageAsync(Guid orgId, Guid packageId, MembershipPackageUpdateDto dto, CancellationToken ct = default);
    Task DeleteMembershipPackageAsync(Guid orgId, Guid packageId, CancellationToken ct = default);
    Task<IReadOnlyList<PackageEntitlementDto>> GetPackageEntitlementsAsync(Guid orgId, Guid packageId, CancellationToken ct = default);
    /// <summary>
    /// Entitlements are read and set per package within the org.
    /// </summary>
    Task SetPackageEntitlementsAsync(Guid orgId, Guid packageId, IReadOnlyList<PackageEntitlementDto> entitlements, CancellationToken ct = default);

    // Per-member package assignments (§5.5.2) — the admin member manager's Packages
    // column and assign dialog, and the assign panel on the existing-user picker.
    Task<PagedResult<MemberPackageDto>> GetMemberPackagesPagedAsync(
        Guid orgId, PagedRequest request, Guid? userId = null, CancellationToken ct = default);
    /// <summary>
    /// Assigning returns the new MemberPackageDto. Cancelling takes its memberPackageId, not the
    /// package id.
    /// </summary>
    Task<MemberPackageDto> AssignMemberPackageAsync(Guid orgId, AssignMemberPackageDto dto, CancellationToken ct = default);
    /// <summary>
    /// memberPackageId is the assignment's id, not the MembershipPackage id.
    /// </summary>
    Task CancelMemberPackageAsync(Guid orgId, Guid memberPackageId, CancellationToken ct = default);

    /// <summary>One read composing the active package's title, inclusions, plan-content
    /// shortcuts and period spend (§5.5.2) — the member dashboard's one-card entry point.
    /// Null on 204 (no membership / the <c>org_memberships_view</c> flag off).</summary>
    Task<MembershipSummaryDto?> GetMyMembershipAsync(Guid orgId, CancellationToken ct = default);

    // Dashboard layouts — the member's Customized Dashboard Layout (§11.2.3 Tier B).
    /// <summary>The caller's saved layout for a scope; the seeded default when none is saved.</summary>
    Task<DashboardLayoutDto> GetDashboardLayoutAsync(
        string scope = "member", string breakpoint = "lg", CancellationToken ct = default);

    /// <summary>Saves the layout. Returns the saved layout as echoed back.</summary>
    Task<DashboardLayoutDto> SaveDashboardLayoutAsync(
        string scope, IReadOnlyList<DashboardItemDto> items,
        string breakpoint = "lg", CancellationToken ct = default);

    /// <summary>Drops the caller's saved layout; the next read gets the seeded default.</summary>
    Task ResetDashboardLayoutAsync(string scope = "member", CancellationToken ct = default);

    /// <summary>The widget catalogue for a scope — what the caller may place / hide / resize.</summary>
    Task<IReadOnlyList<WidgetCatalogEntryDto>> GetDashboardCatalogAsync(
        string scope = "member", CancellationToken ct = default);

    /// <summary>Admin member/revenue read-out for an org — rhythm (WAU/MAU), total
    /// revenue + new/cancelled members (day/week/month), revenue run-rate and earned
    /// achievements. Admin-scoped per org (§5.5.4 + G10 threat model).</summary>
    Task<OrgStatsDto> GetOrgStatsAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>Booking volume + per-day breakdown (week/month) for an org (§5.13: Appointments).</summary>
    Task<BookingVolumeDto> GetOrgBookingVolumeAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>Paying members grouped by package (§5.13: Package assignments) — active subscriptions only, no member-id fields.</summary>
    Task<ActiveSubscriptionsDto> GetActiveSubscriptionsAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>Newest-first org audit feed (G10 threat model).</summary>
    Task<AuditFeedDto> GetOrgAuditFeedAsync(Guid orgId, int take = 20, CancellationToken ct = default);

    /// <summary>
    /// This read and GetOrgWebsiteAsync below both address the same org's site. This one yields an
    /// OrgWebsiteResult; the next yields the bare WebsiteRefDto.
    /// </summary>
    Task<OrgWebsiteResult> GetOrgWebsiteOutcomeAsync(Guid orgId, CancellationToken ct = default);

    Task<Cyvidex.Sites.Content.WebsiteRefDto> GetOrgWebsiteAsync(Guid orgId, CancellationToken ct = default);
    Task<Cyvidex.Sites.Content.SiteEditorDto> GetSiteEditorAsync(Guid websiteId, CancellationToken ct = default);
    Task UpdateSitePageAsync(Guid websiteId, Guid pageId, Cyvidex.Sites.Content.UpdatePageRequest req, CancellationToken ct = default);
    Task UpdateWebsiteSettingsAsync(Guid websiteId, Cyvidex.Sites.Content.UpdateWebsiteSettingsRequest req, CancellationToken ct = default);
    Task UpdateSiteBlockAsync(Guid websiteId, Guid blockId, Cyvidex.Sites.Content.UpdateBlockRequest req, CancellationToken ct = default);
    /// <summary>
    /// blockIds is sent in the order given. The sequence of the list is the page order being
    /// requested.
    /// </summary>
    Task ReorderSiteBlocksAsync(Guid websiteId, Guid pageId, IReadOnlyList<Guid> blockIds, CancellationToken ct = default);
    /// <summary>
    /// Returns the new block's id. order is optional; null leaves the position to the server.
    /// </summary>
    Task<Guid> AddSiteBlockAsync(Guid websiteId, Guid pageId, string type, int? order = null, CancellationToken ct = default);
    Task DeleteSiteBlockAsync(Guid websiteId, Guid blockId, CancellationToken ct = default);
    /// <summary>
    /// Returns the created team member's id. Create and update share UpsertTeamMemberRequest, and
    /// update adds the memberId.
    /// </summary>
    Task<Guid> CreateSiteTeamMemberAsync(Guid websiteId, Cyvidex.Sites.Content.UpsertTeamMemberRequest req, CancellationToken ct = default);
    Task UpdateSiteTeamMemberAsync(Guid websiteId, Guid memberId, Cyvidex.Sites.Content.UpsertTeamMemberRequest req, CancellationToken ct = default);
    Task DeleteSiteTeamMemberAsync(Guid websiteId, Guid memberId, CancellationToken ct = default);
    Task<IReadOnlyList<Cyvidex.Sites.Content.SiteMediaItemDto>> GetSiteMediaAsync(Guid websiteId, CancellationToken ct = default);
    /// <summary>
    /// contentType is required here, while UploadMedicationPlanScanAsync accepts a null content
    /// type.
    /// </summary>
    Task<Cyvidex.Sites.Content.SiteMediaItemDto> UploadSiteMediaAsync(Guid websiteId, Stream content, string fileName, string contentType, CancellationToken ct = default);

    /// <summary>Personal signup — creates the caller's own user + provisions a member site (no org).</summary>
    Task<bool> SignupAsync(OnboardingSignupDto dto, CancellationToken ct = default);

    /// <summary>Create app-specific business details for the new organization (§5.6).</summary>
    Task<OnboardingOrgDto> CreateOnboardingOrgAsync(OnboardingOrgCreateDto dto, CancellationToken ct = default);

    /// <summary>Start a Stripe Checkout Session; null when payments are off (route 204).</summary>
    Task<string?> StartCheckoutAsync(OnboardingCheckoutDto dto, CancellationToken ct = default);

    /// <summary>
    /// Resumable-onboarding resume decision for an org (business or practice) — which step the
    /// admin should land on, with the Stripe-state facts the decision hangs on. Admin of the org.
    /// </summary>
    Task<OrgBillingDto> GetOrgBillingAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>
    /// Start a Stripe Customer Billing Portal session, returning the hosted portal URL; null
    /// when payments are off or the org has no Stripe customer (route 204). The caller
    /// navigates to it (full redirect — the portal isn't the owner shell); Stripe's
    /// <c>return_url</c> brings the browser back to <c>my-business/overview</c>. Admin of the
    /// org; caller's own deployment base for the return URL.
    /// </summary>
    Task<string?> StartBillingPortalAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>
    /// Stripe-Connect status for an app org's Stripe account — feeds the settings page's
    /// "Get paid" card. Admin of the org.
    /// </summary>
    Task<OrgConnectStatusDto> GetOrgConnectStatusAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>
    /// Creates (or resumes) an org's Stripe Connect Express account and returns its
    /// onboarding-link URL; null when payments are off. Admin of the org.
    /// </summary>
    Task<string?> StartOrgConnectOnboardingAsync(Guid orgId, CancellationToken ct = default);

    // Per-org member pricing (§5.7.2) — admin CRUD on what the org charges its members.
    Task<IReadOnlyList<OrgPricingPlanDto>> GetOrgPricingPlansAsync(Guid orgId, CancellationToken ct = default);
    /// <summary>
    /// Create returns the stored plan. Update and delete address it by planId within the org.
    /// </summary>
    Task<OrgPricingPlanDto> CreateOrgPricingPlanAsync(Guid orgId, OrgPricingPlanCreateDto dto, CancellationToken ct = default);
    Task<OrgPricingPlanDto> UpdateOrgPricingPlanAsync(Guid orgId, Guid planId, OrgPricingPlanUpdateDto dto, CancellationToken ct = default);
    Task DeleteOrgPricingPlanAsync(Guid orgId, Guid planId, CancellationToken ct = default);

    // Payment settings (§6.3 org payment settings) — the two org toggles that arm member
    // trial and member checkout, plus the Stripe-Connect fee knob. Org-scoped admin.
    Task<OrgPaymentSettingsDto?> GetOrgPaymentSettingsAsync(Guid orgId, CancellationToken ct = default);
    /// <summary>
    /// Takes the same OrgPaymentSettingsDto type that GetOrgPaymentSettingsAsync returns. The
    /// natural edit is read, change and write back. The read can be null, so a caller must build a
    /// DTO itself when nothing is stored yet.
    /// </summary>
    Task SetOrgPaymentSettingsAsync(Guid orgId, OrgPaymentSettingsDto dto, CancellationToken ct = default);
    /// <summary>Platform admin — price every live org member plan (OrgPricingPlan AND
    /// MembershipPackage) through its per-org Connect account (204 = PaymentsOff).</summary>
    Task<StripeSyncResultDto?> SyncOrgPricingAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>Member checkout/billing — which, if any, org payment option is armed (§6.3).</summary>
    Task<OrgPaymentSettingsDto?> GetMemberPaymentOptionsAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>Member checkout — the org's live member plans, projected for the member checkout surface (§6.3).</summary>
    Task<IReadOnlyList<OrgMemberPlanDto>> GetMemberOrgPlansAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>Member checkout — the caller's exists-only org subscription (§6.3); 204 = none.</summary>
    Task<OrgMemberSubscriptionDto?> GetMemberSubscriptionAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>Member checkout — start a (subscription or one-time) checkout, resolving the URL (§6.3). 409/400 = platform checkout unreachable.</summary>
    Task<CheckoutUrlDto> StartMemberCheckoutAsync(Guid orgId, StartMemberCheckoutDto body, CancellationToken ct = default);

    /// <summary>Member checkout — open the caller's Stripe customer portal for the org (§6.3).</summary>
    Task<CheckoutUrlDto> StartMemberBillingPortalAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>Idempotent — the 204 just stamps the caller's completion again.</summary>
    Task CompleteOrgOnboardingAsync(Guid orgId, CancellationToken ct = default);

    // Per-vertical onboarding intake (§5.6.6 business/practice, §5.6.7 PT).
    Task<IReadOnlyList<PracticeTherapistPickerDto>> GetPracticeTherapistsAsync(Guid orgId, CancellationToken ct = default);
    /// <summary>
    /// The two GetPracticeTherapistsAsync overloads differ only by Guid versus Guid?. A call with a
    /// plain non-null Guid binds to the Guid overload just above and returns
    /// PracticeTherapistPickerDto rows. A call with no argument binds to the Guid? workspace read,
    /// since only that one has a default. To reach the workspace list for a known org, pass the id
    /// typed as Guid?.
    /// </summary>
    Task<PracticeIntakeDto> GetPracticeIntakeAsync(Guid orgId, CancellationToken ct = default);
    /// <summary>
    /// Intake is read and saved per org. The read returns a non-null DTO to resume from.
    /// </summary>
    Task SavePracticeIntakeAsync(Guid orgId, PracticeIntakeUpsertDto dto, CancellationToken ct = default);

    /// <summary>Gym intake read (F0.13) — the org's saved self-serve intake, for the
    /// aggregate onboarding page to resume from.</summary>
    Task<GymIntakeDto> GetGymIntakeAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>Gym intake write (§F0.13.2) — idempotent; org activated on its first successful pass.</summary>
    Task SaveGymIntakeAsync(Guid orgId, GymIntakeUpsertDto dto, CancellationToken ct = default);
    Task<IReadOnlyList<PtTrainerPickerDto>> GetPtOnboardingTrainersAsync(Guid orgId, CancellationToken ct = default);
    Task<PtIntakeDto> GetPtIntakeAsync(Guid orgId, CancellationToken ct = default);
    /// <summary>
    /// Same read-then-save intake pattern as the practice intake.
    /// </summary>
    Task SavePtIntakeAsync(Guid orgId, PtIntakeUpsertDto dto, CancellationToken ct = default);

    // Per-vertical onboarding intake — club (§5.6.8), spa, hair and beauty.
    Task<IReadOnlyList<ClubCoachPickerDto>> GetClubCoachesAsync(Guid orgId, CancellationToken ct = default);
    Task<ClubIntakeDto> GetClubIntakeAsync(Guid orgId, CancellationToken ct = default);
    /// <summary>
    /// Same intake pattern for clubs.
    /// </summary>
    Task SaveClubIntakeAsync(Guid orgId, ClubIntakeUpsertDto dto, CancellationToken ct = default);

    /// <summary>The org's spa/wellness practitioner team (role = practitioner), for the
    /// intake's assign-by-role picker and the therapist chip list. Org-scoped.</summary>
    Task<IReadOnlyList<SalonStaffPickerDto>> GetSpaStaffAsync(Guid orgId, CancellationToken ct = default);
    Task<SpaIntakeDto> GetSpaIntakeAsync(Guid orgId, CancellationToken ct = default);
    /// <summary>
    /// Same intake pattern for spas.
    /// </summary>
    Task SaveSpaIntakeAsync(Guid orgId, SpaIntakeUpsertDto dto, CancellationToken ct = default);

    /// <summary>The org's salon team, for the hair intake's staff step.</summary>
    Task<IReadOnlyList<SalonStaffPickerDto>> GetHairStaffAsync(Guid orgId, CancellationToken ct = default);
    Task<HairIntakeDto> GetHairIntakeAsync(Guid orgId, CancellationToken ct = default);
    /// <summary>
    /// Same intake pattern for hair salons.
    /// </summary>
    Task SaveHairIntakeAsync(Guid orgId, HairIntakeUpsertDto dto, CancellationToken ct = default);

    /// <summary>The org's beauty practitioners, for the beauty intake's staff step.</summary>
    Task<IReadOnlyList<SalonStaffPickerDto>> GetBeautyStaffAsync(Guid orgId, CancellationToken ct = default);
    Task<BeautyIntakeDto> GetBeautyIntakeAsync(Guid orgId, CancellationToken ct = default);
    /// <summary>
    /// Same intake pattern for beauty orgs.
    /// </summary>
    Task SaveBeautyIntakeAsync(Guid orgId, BeautyIntakeUpsertDto dto, CancellationToken ct = default);

    /// <summary>Org-member billing comparison (§6.4 Org payment settings) — the v1 per-member
    /// recorded-status rollup: each member's recorded status against the org's member-payment
    /// flags. Org-scoped admin, not super-admin.</summary>
    Task<OrgMembersBillingDto> GetOrgMembersBillingAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>Server-paged org-member billing table — the scalable variant for gyms with
    /// hundreds of members. Filter/sort/totals are shared with the analytics rollup, so the
    /// table can never disagree with the gating badge count. Org-scoped admin.</summary>
    Task<PagedResult<OrgMemberBillingRowDto>> GetOrgMembersBillingPagedAsync(
        Guid orgId, PagedRequest request, CancellationToken ct = default);
    /// <summary>Set the org's application-fee % (Stripe Connect). Org-scoped admin.</summary>
    Task SetOrgApplicationFeeAsync(Guid orgId, decimal applicationFeePercent, CancellationToken ct = default);

    /// <summary>
    /// Takes the claim token plus the details to set. The result type carries the outcome.
    /// </summary>
    Task<ClaimAccountResult> ClaimAccountAsync(string token, ClaimAccountDto dto, CancellationToken ct = default);
    /// <summary>
    /// Returns the server's version string as reported.
    /// </summary>
    Task<string> GetServerVersionAsync(CancellationToken ct = default);

    // Two-factor management (backend contract §8.13.2). MFA and email change need a second
    // factor on a possibly-fresh token; the enroll ticket is the client's half of that dance.
    Task<MfaStatusDto> GetMfaStatusAsync(CancellationToken ct = default);
    /// <summary>
    /// factor is a plain string naming the factor kind to enroll.
    /// </summary>
    Task<EnrollTicketDto> CreateEnrollTicketAsync(string factor, CancellationToken ct = default);
    /// <summary>
    /// methodId is a string id for an enrolled factor, not a Guid like most ids here.
    /// </summary>
    Task DeleteMfaFactorAsync(string methodId, CancellationToken ct = default);
    Task<RecoveryCodeDto> RegenerateRecoveryCodeAsync(CancellationToken ct = default);
    Task ChangePasswordAsync(string newPassword, CancellationToken ct = default);
    /// <summary>
    /// The new email is sent as a plain string. Per the note above, this change needs a second
    /// factor.
    /// </summary>
    Task ChangeEmailAsync(string newEmail, CancellationToken ct = default);

    /// <summary>Read the signed-in user's own profile details (§6.0 profile & account management).
    /// Null on 401 — the Profile page swaps to the sign-in prompt in that case.</summary>
    Task<ProfileDetailsDto?> GetProfileDetailsAsync(CancellationToken ct = default);

    /// <summary>Update the signed-in user's own profile details (§6.0 profile & account management);
    /// empty optional fields clear those details.</summary>
    Task UpdateProfileDetailsAsync(UpdateProfileDetailsDto details, CancellationToken ct = default);

    /// <summary>Read the signed-in user's per-category communication preferences (§6.0). Null on 401.</summary>
    Task<NotificationPreferencesDto?> GetNotificationPreferencesAsync(CancellationToken ct = default);

    /// <summary>Save the signed-in user's per-category communication preferences (§6.0);
    /// operational categories the caller sent as false are coerced to true on read.</summary>
    Task UpdateNotificationPreferencesAsync(NotificationPreferencesDto prefs, CancellationToken ct = default);

    /// <summary>Personal Billing payments ledger (§6.0.1) — the signed-in user's paid invoices
    /// across their orgs, newest first.</summary>
    Task<IReadOnlyList<ProfileBillingRowDto>> GetBillingAsync(CancellationToken ct = default);

    /// <summary>Org memberships (§6.0.2) — the signed-in user's active <c>OrganizationMember</c>
    /// rows across orgs, newest first, each with its current package assignment. Auth-only, not
    /// org-scoped.</summary>
    Task<IReadOnlyList<ProfileMembershipDto>> GetMembershipsAsync(CancellationToken ct = default);

    /// <summary>Leave an organization immediately (§5.5.5) — DELETE the caller's own
    /// OrganizationMember row + close any active member-package assignment. Returns the
    /// <c>personalSitePromoted</c> / <c>spilloverRedirectedTo</c> facts the confirm flow reads for
    /// its optional "your site is now live" sentence.</summary>
    Task<LeaveOrgOutcome> LeaveOrganizationAsync(Guid organizationId, CancellationToken ct = default);

    /// <summary>Stamp the caller's own membership to leave at period end (§5.5.5).</summary>
    Task<bool> ScheduleLeaveAsync(Guid organizationId, CancellationToken ct = default);

    /// <summary>Clear a previously-scheduled leave (§5.5.5).</summary>
    Task<bool> CancelScheduledLeaveAsync(Guid organizationId, CancellationToken ct = default);

    // --- Access control (§6.4) — access-control.md §9.3.1. Admin-scoped org management plus the
    // caller-scoped member reads ("Your access", badges, tap history) and the org's Events read.
    /// <summary>The org's connectors, credentials and recent local events (admin).</summary>
    Task<AccessControlOverviewDto> GetAccessControlOverviewAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>Registers (or re-adopts, by name) a connector — returns the one-time API key (admin).</summary>
    Task<ConnectorRegistrationDto> RegisterAccessConnectorAsync(Guid orgId, RegisterConnectorRequest body, CancellationToken ct = default);

    /// <summary>Revokes a connector's key; its lifetime tap history stays (admin).</summary>
    Task RevokeAccessConnectorAsync(Guid orgId, Guid connectorId, CancellationToken ct = default);
    /// <summary>
    /// deviceId is a string, while the connector is addressed by Guid.
    /// </summary>
    Task<RecentCardsResultDto> GetRecentCardsAsync(Guid orgId, Guid connectorId, string deviceId, CancellationToken ct = default);

    /// <summary>Active members with their active card/badge credentials (admin).</summary>
    Task<List<AccessMemberDto>> GetAccessMembersAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>Issues/replaces a member's active credential — the scan-or-type raw value rides in <c>body</c>; the server hashes it.</summary>
    Task<AccessCredentialDto> EnrollAccessCredentialAsync(Guid orgId, EnrollCredentialRequest body, CancellationToken ct = default);
    /// <summary>
    /// Revoke and mark-lost are separate calls on the same credential id.
    /// </summary>
    Task RevokeAccessCredentialAsync(Guid orgId, Guid credentialId, CancellationToken ct = default);
    Task MarkAccessCredentialLostAsync(Guid orgId, Guid credentialId, CancellationToken ct = default);

    /// <summary>The org's synced Mode-A tap history (admin), optionally by result.</summary>
    Task<List<AccessEventLogDto>> GetAccessEventsAsync(Guid orgId, AccessResult? result = null, int take = 100, CancellationToken ct = default);

    /// <summary>The org's day-pass menu, including inactive types (admin).</summary>
    Task<IReadOnlyList<DayPassOptionDto>> GetDayPassOptionsAsync(Guid orgId, CancellationToken ct = default);
    Task<DayPassOptionDto> CreateDayPassOptionAsync(Guid orgId, UpsertDayPassOptionDto body, CancellationToken ct = default);
    Task<DayPassOptionDto> UpdateDayPassOptionAsync(Guid orgId, Guid id, UpsertDayPassOptionDto body, CancellationToken ct = default);
    /// <summary>
    /// There is no delete for day-pass options, only deactivation. The admin read above still lists
    /// inactive types, while GetMemberDayPassOptionsAsync returns only active ones, so a
    /// deactivated type drops out of the buy flow but stays in the admin menu.
    /// </summary>
    Task DeactivateDayPassOptionAsync(Guid orgId, Guid id, CancellationToken ct = default);

    /// <summary>Active day-pass types for the member's buy flow (caller-scoped).</summary>
    Task<IReadOnlyList<DayPassOptionDto>> GetMemberDayPassOptionsAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>Starts a day-pass Checkout Session → Stripe URL (caller-scoped).</summary>
    Task<CheckoutUrlDto> StartDayPassCheckoutAsync(Guid orgId, StartDayPassCheckoutDto body, CancellationToken ct = default);

    /// <summary>The caller's day passes for the org, newest first (caller-scoped).</summary>
    Task<IReadOnlyList<MyDayPassDto>> GetMyDayPassesAsync(Guid orgId, CancellationToken ct = default);

    /// <summary>The org's sold day passes, newest first, optionally by status (admin).</summary>
    Task<IReadOnlyList<AdminDayPassDto>> GetSoldDayPassesAsync(Guid orgId, DayPassStatus? status = null, CancellationToken ct = default);
    /// <summary>
    /// Voiding is separate from refunding. Use RefundDayPassAsync when the money should go back;
    /// that call voids as well.
    /// </summary>
    Task VoidDayPassAsync(Guid orgId, Guid id, CancellationToken ct = default);

    /// <summary>Refunds + voids; true if Stripe refunded, false if voided without (no customer/session). Admin.</summary>
    Task<bool> RefundDayPassAsync(Guid orgId, Guid id, CancellationToken ct = default);
    /// <summary>
    /// The replacement credential travels in SwapCredentialDto.
    /// </summary>
    Task SwapDayPassCredentialAsync(Guid orgId, Guid id, SwapCredentialDto body, CancellationToken ct = default);

    /// <summary>The resolved badges/cards the caller holds (null orgId = all their orgs), caller-scoped.</summary>
    Task<List<MyAccessDto>> GetMyAccessAsync(Guid? orgId = null, CancellationToken ct = default);

    /// <summary>Just-in-time secret fetch when the member reveals a card (caller-scoped, logged).</summary>
    Task<RevealCredentialDto> RevealMyCredentialAsync(Guid credentialId, CancellationToken ct = default);
    /// <summary>
    /// Caller-scoped counterpart of MarkAccessCredentialLostAsync. It has no org parameter.
    /// </summary>
    Task ReportMyCredentialLostAsync(Guid credentialId, CancellationToken ct = default);

    // --- Paged reads (backend _api-pagination.md §11.5). Additive, like the day-pass
    // methods above: each server endpoint keeps serving its flat array too, so a client that
    // never adopts these is unaffected. Default page size is 25 rows (rows, not items).

    /// <summary>The org audit log, server-paged. Org-scoped admin / sysadmin-with-org-id →
    /// platform-wide. Count-first contract: <c>TotalCount</c> reflects the filter.</summary>
    Task<PagedResult<AuditLogEntryDto>> GetAuditLogPagedAsync(
        PagedRequest request, Guid? gymId = null, int days = 30, CancellationToken ct = default);

    /// <summary>Platform user table, server-paged. Super-admin (dev-auth in
    /// pre-production). No DoB/address fields on the row.</summary>
    Task<PagedResult<PlatformUserDto>> GetPlatformUsersPagedAsync(
        PagedRequest request, UserRole? role = null, CancellationToken ct = default);

    /// <summary>Org member table, server-paged. Org-scoped admin — the lightweight member
    /// record only; one member's membership stays <see cref="GetOrgMemberMembershipAsync"/>.</summary>
    /// <remarks>
    /// The member admin detail view reads <see cref="GetAdminMemberDetailAsync"/> instead.
    /// </remarks>
    Task<PagedResult<OrgMemberRowDto>> GetOrgMembersPagedAsync(
        Guid orgId, PagedRequest request, OrgRole? role = null, CancellationToken ct = default);

    /// <summary>Platform org (gym) table, server-paged. Super-admin (dev-auth in pre-production).</summary>
    Task<PagedResult<GymDto>> GetPlatformOrgsPagedAsync(
        PagedRequest request, OrganizationKind? kind = null, CancellationToken ct = default);

    /// <summary>Platform ticket inbox, server-paged. Super-admin (dev-auth in pre-production).</summary>
    Task<PagedResult<SupportTicketDto>> GetPlatformSupportTicketsPagedAsync(
        PagedRequest request, SupportTicketStatus? status = null, CancellationToken ct = default);

    // Site editor — block layouts, theme, edit tokens, provisioning and form submissions.
    Task UpdateSiteBlockLayoutAsync(Guid websiteId, Guid blockId, Cyvidex.Sites.Layout.BlockLayout layout, CancellationToken ct = default);
    Task<Cyvidex.Sites.Content.BlockLayoutResponse> GetSiteBlockLayoutAsync(Guid websiteId, Guid blockId, CancellationToken ct = default);
    Task<Cyvidex.Sites.Content.PageBlockLayoutsResponse> GetSitePageLayoutsAsync(Guid websiteId, Guid pageId, CancellationToken ct = default);
    Task UpdateSiteThemeAsync(Guid websiteId, Cyvidex.Sites.Theme.SiteTheme theme, CancellationToken ct = default);
    Task<Cyvidex.Sites.Content.SiteThemeResponse> GetSiteThemeAsync(Guid websiteId, CancellationToken ct = default);
    /// <summary>
    /// Returns an EditTokenResponse for the given site.
    /// </summary>
    Task<EditTokenResponse> CreateSiteEditTokenAsync(Guid websiteId, CancellationToken ct = default);
    /// <summary>
    /// Provisioning is keyed by orgId, not by a website id, since the site is created by this call.
    /// </summary>
    Task<ProvisionSiteResponse> ProvisionOrgWebsiteAsync(Guid orgId, ProvisionSiteRequest req, CancellationToken ct = default);
    /// <summary>
    /// page defaults to 0, so the first page is page 0. pageSize defaults to 25, the same page size
    /// the paged reads above use.
    /// </summary>
    Task<PagedResult<SiteFormSubmissionDto>> GetSiteFormSubmissionsAsync(
        Guid websiteId, SiteFormSubmissionStatus? status = null, int page = 0, int pageSize = 25, CancellationToken ct = default);
    /// <summary>
    /// Sets one submission's status to the given SiteFormSubmissionStatus.
    /// </summary>
    Task UpdateSiteFormSubmissionStatusAsync(Guid websiteId, Guid submissionId, SiteFormSubmissionStatus status, CancellationToken ct = default);
    Task DeleteSiteFormSubmissionAsync(Guid websiteId, Guid submissionId, CancellationToken ct = default);
}
