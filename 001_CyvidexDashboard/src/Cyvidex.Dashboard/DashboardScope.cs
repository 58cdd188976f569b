namespace Cyvidex.Dashboard;

/// <summary>
/// Which admin console a dashboard lives on (spec 11.4). One substrate,
/// two control surfaces: the <em>member</em> dashboard is the workspace
/// (categorised surfaces — Me / My coaches / My organizations / per-plan —
/// each opening that one workspace's dashboard), the <em>org</em> admin
/// gets stock analytics for their org model, and the
/// <em>platform</em> admin sees fleet-wide admin widgets. <em>AllOrgs</em>
/// (spec 11.6) is the cross-org roll-up of every organization the caller
/// admins — consolidated via XIRC regardless of practice-model kind.
/// </summary>
public enum DashboardScopeKind
{
    /// <summary>The signed-in user's own workspace dashboard.</summary>
    Member = 0,
    /// <summary>One organization's admin dashboard, by org model.</summary>
    Org = 1,
    /// <summary>The platform admin dashboard (fleet + per-org revenue).</summary>
    Platform = 2,
    /// <summary>Every organization the caller admins, debited per org.</summary>
    AllOrgs = 3,
}
