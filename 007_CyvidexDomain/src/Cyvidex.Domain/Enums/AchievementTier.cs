/*
 * Achievement tiers numbered 0 to 3 in ascending order, from Bronze to Platinum.
 */
namespace Cyvidex.Domain.Enums;

public enum AchievementTier
{
    Bronze = 0,
    Silver = 1,
    Gold = 2,
    Platinum = 3,
}
