/*
 * Defines two layout modes as an enum: template and grid.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cyvidex.Sites.Layout;

public enum LayoutMode
{
    Template,
    Grid,
}
