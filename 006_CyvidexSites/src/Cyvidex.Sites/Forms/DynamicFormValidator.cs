/*
 * Declares two enums: six form field types and five validation error codes.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cyvidex.Sites.Forms;

public enum FormFieldType
{
    Text,
    Email,
    Phone,
    TextArea,
    Checkbox,
    Select,
}

public enum FormValidationErrorCode
{
    Required,
    TooLong,
    NotAnEmailAddress,
    NotAPhoneNumber,
    NotABoolean,
}
