/*
 * Shared fixed spans: a 30-day activity window, a 5-minute heartbeat and a 10-minute online
 * window.
 */
namespace Cyvidex.Dashboard;

public static class MemberActivity
{
  public static readonly TimeSpan ActiveWindow = TimeSpan.FromDays(30);
  public static readonly TimeSpan HeartbeatInterval = TimeSpan.FromMinutes(5);
  public static readonly TimeSpan OnlineWindow = TimeSpan.FromMinutes(10);
}
