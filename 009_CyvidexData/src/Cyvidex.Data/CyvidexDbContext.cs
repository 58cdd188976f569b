/*
 * Defines the Entity Framework Core unit of work for the domain entities. The caller supplies the
 * provider and connection through the constructor's options, whether from dependency injection or
 * from the design-time factory that uses SQL Server. Each entity set is exposed as a read-only
 * property that asks the context for its set on every access. The table, key and relationship
 * mapping is not written here: it is gathered from the configuration classes compiled into the
 * same assembly when EF first builds the model.
 */
using Microsoft.EntityFrameworkCore;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data;

/// <summary>
/// Derives from DbContext, so an instance tracks the entities loaded or attached through it until
/// SaveChanges or disposal.
/// </summary>
public class CyvidexDbContext : DbContext
{
    /// <summary>
    /// Takes the generic DbContextOptions for this context so that dependency injection can
    /// register options for this context type apart from any other context. No provider is chosen
    /// inside the class, so the caller's options must already name one, such as the design-time
    /// factory's UseSqlServer call, before any query or migration can run.
    /// </summary>
    public CyvidexDbContext(DbContextOptions<CyvidexDbContext> options)
        : base(options)
    {
    }

    /// <summary>
    /// Each property returns Set&lt;T&gt;() when it is read instead of holding a stored field, and
    /// has no setter, so callers cannot swap the set. Because these are public DbSet properties,
    /// EF's conventions also include each listed type in the model. A new entity needs a property
    /// here, or a navigation from an included entity, to be part of the model.
    /// </summary>
    public DbSet<AuditLogEntry> AuditLogEntries => Set<AuditLogEntry>();
    public DbSet<FeatureFlag> FeatureFlags => Set<FeatureFlag>();
    public DbSet<Achievement> Achievements => Set<Achievement>();
    public DbSet<BodyMetric> BodyMetrics => Set<BodyMetric>();
    public DbSet<HealthMetricHour> HealthMetricHours => Set<HealthMetricHour>();
    public DbSet<EarnedAchievement> EarnedAchievements => Set<EarnedAchievement>();
    public DbSet<ExerciseCatalogItem> ExerciseCatalogItems => Set<ExerciseCatalogItem>();
    public DbSet<Organization> Organizations => Set<Organization>();
    public DbSet<OrganizationMembership> OrganizationMemberships => Set<OrganizationMembership>();
    public DbSet<Invoice> Invoices => Set<Invoice>();
    public DbSet<NutritionPlan> NutritionPlans => Set<NutritionPlan>();
    public DbSet<NutritionPlanMeal> NutritionPlanMeals => Set<NutritionPlanMeal>();
    public DbSet<PlanShare> PlanShares => Set<PlanShare>();
    public DbSet<PlatformPriceTier> PlatformPriceTiers => Set<PlatformPriceTier>();
    public DbSet<PlatformTierEntitlement> PlatformTierEntitlements => Set<PlatformTierEntitlement>();
    public DbSet<SeedFingerprint> SeedFingerprints => Set<SeedFingerprint>();
    public DbSet<Subscription> Subscriptions => Set<Subscription>();
    public DbSet<TrainingPlan> TrainingPlans => Set<TrainingPlan>();
    public DbSet<TrainingPlanExercise> TrainingPlanExercises => Set<TrainingPlanExercise>();
    public DbSet<Translation> Translations => Set<Translation>();
    public DbSet<User> Users => Set<User>();
    public DbSet<SupportTicket> SupportTickets => Set<SupportTicket>();
    public DbSet<SupportTicketMessage> SupportTicketMessages => Set<SupportTicketMessage>();
    public DbSet<TicketReplyToken> TicketReplyTokens => Set<TicketReplyToken>();
    public DbSet<WorkoutSession> WorkoutSessions => Set<WorkoutSession>();
    public DbSet<WorkoutSet> WorkoutSets => Set<WorkoutSet>();
    public DbSet<TreatmentPlan> TreatmentPlans => Set<TreatmentPlan>();
    public DbSet<TreatmentPlanSession> TreatmentPlanSessions => Set<TreatmentPlanSession>();
    public DbSet<MedicalNote> MedicalNotes => Set<MedicalNote>();
    public DbSet<PatientProfile> PatientProfiles => Set<PatientProfile>();
    public DbSet<PatientConsent> PatientConsents => Set<PatientConsent>();
    public DbSet<PatientPreferredTherapist> PatientPreferredTherapists => Set<PatientPreferredTherapist>();
    public DbSet<GymFitnessProfile> GymFitnessProfiles => Set<GymFitnessProfile>();
    public DbSet<PtFitnessProfile> PtFitnessProfiles => Set<PtFitnessProfile>();
    public DbSet<GymConsent> GymConsents => Set<GymConsent>();
    public DbSet<PtConsent> PtConsents => Set<PtConsent>();
    public DbSet<PtPreferredTrainer> PtPreferredTrainers => Set<PtPreferredTrainer>();
    public DbSet<InsuranceClaim> InsuranceClaims => Set<InsuranceClaim>();
    public DbSet<InviteLink> InviteLinks => Set<InviteLink>();
    public DbSet<BookableService> BookableServices => Set<BookableService>();
    public DbSet<ServiceAddOn> ServiceAddOns => Set<ServiceAddOn>();
    public DbSet<BookableResource> BookableResources => Set<BookableResource>();
    public DbSet<ServiceResourceRequirement> ServiceResourceRequirements => Set<ServiceResourceRequirement>();
    public DbSet<ServiceStaffEligibility> ServiceStaffEligibilities => Set<ServiceStaffEligibility>();
    public DbSet<StaffWorkingHours> StaffWorkingHours => Set<StaffWorkingHours>();
    public DbSet<StaffScheduleException> StaffScheduleExceptions => Set<StaffScheduleException>();
    /// <summary>
    /// Appointment, its items, the add-ons on those items and the resource reservations are
    /// separate sets. Whether saving or deleting one cascades to the others depends on the
    /// relationship mapping in the assembly's configuration classes, not on these properties.
    /// </summary>
    public DbSet<Appointment> Appointments => Set<Appointment>();
    public DbSet<AppointmentItem> AppointmentItems => Set<AppointmentItem>();
    public DbSet<AppointmentItemAddOn> AppointmentItemAddOns => Set<AppointmentItemAddOn>();
    public DbSet<AppointmentResourceReservation> AppointmentResourceReservations => Set<AppointmentResourceReservation>();
    public DbSet<PtSession> PtSessions => Set<PtSession>();
    public DbSet<PtTrainerWorkingHours> PtTrainerWorkingHours => Set<PtTrainerWorkingHours>();
    public DbSet<ClubEvent> ClubEvents => Set<ClubEvent>();
    public DbSet<EventRegistration> EventRegistrations => Set<EventRegistration>();
    public DbSet<MembershipPackage> MembershipPackages => Set<MembershipPackage>();
    public DbSet<PackageEntitlement> PackageEntitlements => Set<PackageEntitlement>();
    public DbSet<MemberPackage> MemberPackages => Set<MemberPackage>();
    public DbSet<MedicationPlan> MedicationPlans => Set<MedicationPlan>();
    public DbSet<MedicationPlanEntry> MedicationPlanEntries => Set<MedicationPlanEntry>();
    public DbSet<MedicationCategory> MedicationCategories => Set<MedicationCategory>();
    public DbSet<MedicationPlanShare> MedicationPlanShares => Set<MedicationPlanShare>();
    public DbSet<AccountDeletionRequest> AccountDeletionRequests => Set<AccountDeletionRequest>();
    public DbSet<DataExportRequest> DataExportRequests => Set<DataExportRequest>();
    public DbSet<IntegrationConnection> IntegrationConnections => Set<IntegrationConnection>();
    public DbSet<GoogleHealthOAuthState> GoogleHealthOAuthStates => Set<GoogleHealthOAuthState>();
    public DbSet<GlucoseReading> GlucoseReadings => Set<GlucoseReading>();
    public DbSet<GlucoseShare> GlucoseShares => Set<GlucoseShare>();
    public DbSet<BloodPressureReading> BloodPressureReadings => Set<BloodPressureReading>();
    public DbSet<HealthActivitySession> HealthActivitySessions => Set<HealthActivitySession>();
    public DbSet<HealthActivitySegment> HealthActivitySegments => Set<HealthActivitySegment>();
    public DbSet<NutritionEntry> NutritionEntries => Set<NutritionEntry>();
    public DbSet<HealthDataConsent> HealthDataConsents => Set<HealthDataConsent>();
    public DbSet<CycleEntry> CycleEntries => Set<CycleEntry>();
    public DbSet<AppleActivitySummary> AppleActivitySummaries => Set<AppleActivitySummary>();
    public DbSet<ElectrocardiogramReading> ElectrocardiogramReadings => Set<ElectrocardiogramReading>();
    public DbSet<WithingsBodyComposition> WithingsBodyCompositions => Set<WithingsBodyComposition>();
    public DbSet<WithingsOAuthState> WithingsOAuthStates => Set<WithingsOAuthState>();
    public DbSet<HelpContent> HelpContents => Set<HelpContent>();
    public DbSet<DashboardLayout> DashboardLayouts => Set<DashboardLayout>();
    public DbSet<UserActivityEvent> UserActivityEvents => Set<UserActivityEvent>();
    public DbSet<Website> Websites => Set<Website>();
    public DbSet<SitePage> SitePages => Set<SitePage>();
    public DbSet<SiteBlock> SiteBlocks => Set<SiteBlock>();
    public DbSet<SiteMedia> SiteMedia => Set<SiteMedia>();
    public DbSet<SiteFormSubmission> SiteFormSubmissions => Set<SiteFormSubmission>();
    public DbSet<SiteTeamMember> SiteTeamMembers => Set<SiteTeamMember>();
    public DbSet<SiteCourse> SiteCourses => Set<SiteCourse>();
    public DbSet<SiteBlogPost> SiteBlogPosts => Set<SiteBlogPost>();
    public DbSet<WebsitePageView> WebsitePageViews => Set<WebsitePageView>();
    public DbSet<WebsiteDailyMetric> WebsiteDailyMetrics => Set<WebsiteDailyMetric>();
    /// <summary>
    /// Like every other set here, this one is only a queryable and trackable view over its table.
    /// Any uniqueness or deduplication of stored rows has to come from the mapping or from the code
    /// that inserts them.
    /// </summary>
    public DbSet<StripeWebhookEvent> StripeWebhookEvents => Set<StripeWebhookEvent>();
    public DbSet<OrgPricingPlan> OrgPricingPlans => Set<OrgPricingPlan>();
    public DbSet<OrgPricingPlanFee> OrgPricingPlanFees => Set<OrgPricingPlanFee>();
    public DbSet<OrgPaymentSettings> OrgPaymentSettings => Set<OrgPaymentSettings>();
    public DbSet<OrgMemberSubscription> OrgMemberSubscriptions => Set<OrgMemberSubscription>();
    public DbSet<OrgMemberInvoice> OrgMemberInvoices => Set<OrgMemberInvoice>();
    public DbSet<AccountClaim> AccountClaims => Set<AccountClaim>();
    public DbSet<NotificationPreference> NotificationPreferences => Set<NotificationPreference>();
    public DbSet<ReleaseAnnouncementRecipient> ReleaseAnnouncementRecipients => Set<ReleaseAnnouncementRecipient>();
    public DbSet<ReleaseAnnouncementLog> ReleaseAnnouncementLogs => Set<ReleaseAnnouncementLog>();
    public DbSet<ClubMemberProfile> ClubMemberProfiles => Set<ClubMemberProfile>();
    public DbSet<ClubMemberActivityInterest> ClubMemberActivityInterests => Set<ClubMemberActivityInterest>();
    public DbSet<ClubConsent> ClubConsents => Set<ClubConsent>();
    public DbSet<ClubPreferredCoach> ClubPreferredCoaches => Set<ClubPreferredCoach>();
    public DbSet<SpaIntakeProfile> SpaIntakeProfiles => Set<SpaIntakeProfile>();
    public DbSet<HairIntakeProfile> HairIntakeProfiles => Set<HairIntakeProfile>();
    public DbSet<BeautyIntakeProfile> BeautyIntakeProfiles => Set<BeautyIntakeProfile>();
    public DbSet<SpaConsent> SpaConsents => Set<SpaConsent>();
    public DbSet<HairConsent> HairConsents => Set<HairConsent>();
    public DbSet<BeautyConsent> BeautyConsents => Set<BeautyConsent>();
    public DbSet<SpaPreferredPractitioner> SpaPreferredPractitioners => Set<SpaPreferredPractitioner>();
    public DbSet<HairPreferredStylist> HairPreferredStylists => Set<HairPreferredStylist>();
    public DbSet<BeautyPreferredPractitioner> BeautyPreferredPractitioners => Set<BeautyPreferredPractitioner>();
    public DbSet<SpaServiceInterest> SpaServiceInterests => Set<SpaServiceInterest>();
    public DbSet<HairServiceInterest> HairServiceInterests => Set<HairServiceInterest>();
    public DbSet<BeautyServiceInterest> BeautyServiceInterests => Set<BeautyServiceInterest>();
    public DbSet<AccessControlConnector> AccessControlConnectors => Set<AccessControlConnector>();
    public DbSet<AccessControlDevice> AccessControlDevices => Set<AccessControlDevice>();
    public DbSet<AccessCredential> AccessCredentials => Set<AccessCredential>();
    public DbSet<AccessEvent> AccessEvents => Set<AccessEvent>();
    public DbSet<ConnectorUpdatePolicy> ConnectorUpdatePolicies => Set<ConnectorUpdatePolicy>();
    public DbSet<GymDayPassOption> GymDayPassOptions => Set<GymDayPassOption>();
    public DbSet<DayPass> DayPasses => Set<DayPass>();
    public DbSet<MarketplaceProduct> MarketplaceProducts => Set<MarketplaceProduct>();
    public DbSet<MarketplaceProductPrice> MarketplaceProductPrices => Set<MarketplaceProductPrice>();

    /// <summary>
    /// EF calls this when it first needs the model for this context type. It caches the resulting
    /// model and reuses it for later instances, so changes made here take effect only when the
    /// application starts again, not per context instance.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // The base call runs before the assembly configurations are applied. Any mapping done in
        // the base would come first, and the more specific configurations that follow can then
        // refine it.
        base.OnModelCreating(modelBuilder);
        // Scans the assembly that defines CyvidexDbContext for concrete classes implementing
        // IEntityTypeConfiguration<T>, creates each one and applies it to the model builder. A
        // configuration class placed in another project is never picked up. A configuration class
        // without a parameterless constructor is not applied by this scan.
        modelBuilder.ApplyConfigurationsFromAssembly(typeof(CyvidexDbContext).Assembly);
    }
}
