/*
 * Lists the eleven value kinds a widget property can take, from plain text to table.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cyvidex.Sites.Widgets;

public enum WidgetPropType
{
    Text,
    RichText,
    Number,
    Boolean,
    Color,
    MediaId,
    Url,
    Enum,
    List,
    MediaIdList,
    Table,
}
