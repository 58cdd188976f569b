/*
 * Five field sets for a general content slot; About is default.
 */
namespace Cyvidex.App.Shared.Components.Site;

public enum GeneralContentFieldSet
{
    About,
    AboutIntro,
    Video,
    Gallery,
    Reasons,
}
