namespace Cyvidex.Sites.Forms;

// Each field type (ADR 024) carries a maximum length, so nothing here accepts
// unbounded text.

/// <summary>Maximum accepted length per field type (1.4.5).</summary>
public static class FormFieldLimits
{
    private const int TextLimit = 200;
    private const int EmailLimit = 254; // RFC 5321 path limit.
    private const int PhoneLimit = 40;
    private const int TextAreaLimit = 4_000;
    private const int SelectLimit = 100;
    private const int CheckboxLimit = 10; // "true"/"false"/"on"/"off".

    /// <summary>
    /// Any type without its own arm falls back to the 200-character text limit. A newly added field
    /// type is therefore still bounded, but it will be capped at 200 until it gets an arm here.
    /// </summary>
    public static int For(FormFieldType type) => type switch
    {
        FormFieldType.Text => TextLimit,
        FormFieldType.Email => EmailLimit,
        FormFieldType.Phone => PhoneLimit,
        FormFieldType.TextArea => TextAreaLimit,
        FormFieldType.Select => SelectLimit,
        FormFieldType.Checkbox => CheckboxLimit,
        _ => TextLimit,
    };
}

/// <summary>
/// Reserved form-field names. Names starting with <see cref="ReservedPrefix"/>
/// are used by the protocol itself (honeypot, consent, timestamp) and a declared
/// field may not shadow them.
/// </summary>
public static class FormFieldNames
{
    /// <summary>
    /// Honeypot, consent and timestamp all start with this prefix, so one prefix check blocks every
    /// reserved name.
    /// </summary>
    public const string ReservedPrefix = "x_";

    /// <summary>Honeypot — a plain input hidden from users; a non-empty value is
    /// silently diverted to the spam path (ADR 024).</summary>
    public const string Honeypot = "x_website";

    public const string Consent = "x_consent";
    public const string Timestamp = "x_ts";

    /// <summary>
    /// The comparison ignores case, so "X_Website" is reserved too. A declared name that differs
    /// from a protocol name only in case cannot slip past. The name must not be null, since the
    /// call is made on it.
    /// </summary>
    public static bool IsReserved(string name) =>
        name.StartsWith(ReservedPrefix, StringComparison.OrdinalIgnoreCase);
}

/// <summary>
/// A model-declared <i>input</i> field (ADR 024).
/// </summary>
public record FormField(string Name, string Label, FormFieldType Type, bool Required);

/// <summary>
/// Email destination (ADR 027). <see cref="Recipients"/> is the model's configured
/// list only — a submitter can never add one; <see cref="ReplyToField"/> optionally
/// names the field that supplies the reply-to address.
/// </summary>
public record EmailDestination(
    IReadOnlyList<string> Recipients,
    string Subject,
    string? ReplyToField = null);

/// <summary>
/// CRM destination (ADR 027) — the built-in CRM.
/// </summary>
public record CrmDestination(bool Enabled, CrmRecordKind Kind);

/// <summary>
/// A form's enabled, form-specific destinations. Either, both, or neither may be set.
/// </summary>
public record FormDestination(EmailDestination? Email = null, CrmDestination? Crm = null);
