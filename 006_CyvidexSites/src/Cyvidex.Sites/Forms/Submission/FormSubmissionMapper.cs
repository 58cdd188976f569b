using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Cyvidex.Sites.Forms
{
    /// <summary>
    /// Maps a validated submission's values onto the form's configured submission destinations.
    ///
    /// Every method here takes the settings and the submitted values and returns an answer; none of them
    /// hold state or reach for storage. They key off <see cref="FormFieldType"/> rather than off the field's
    /// name: "the visitor's email" is the submitted value of the field whose TYPE is <see cref="FormFieldType.Email"/>,
    /// because an administrator is free to call that field anything, and a form that finds it by name would
    /// silently lose its CRM contact and its reply address whenever the name was changed.
    /// </summary>
    public static class FormSubmissionMapper
    {
        /// <summary>
        /// The submitter as found in the submitted values: the email and phone from the first fields typed for
        /// them, and the name from the field called "name", falling back to the first text field.
        /// </summary>
        public static FormSubmitterIdentity ExtractSubmitter(
            FormSettings settings,
            IReadOnlyList<KeyValuePair<string, string>> values)
        {
            ArgumentNullException.ThrowIfNull(settings);
            ArgumentNullException.ThrowIfNull(values);

            // The lookup is case-insensitive. If a name was submitted twice, the last value wins.
            Dictionary<string, string> byName = BuildLookup(values);

            string? email = null;
            string? phone = null;
            string? name = null;
            string? firstText = null;
            foreach (FormField field in settings.Fields)
            {
                // An empty submitted value is skipped so a blank field does not claim a slot. A
                // later field of the same type can still fill it.
                if (string.IsNullOrWhiteSpace(field.Name) || !byName.TryGetValue(field.Name, out string? value) || value.Length == 0)
                {
                    continue;
                }

                // These four checks are independent, not else-if, so one field can fill several
                // slots. For example, a Text field called "name" sets both name and firstText.
                if (email is null && field.Type == FormFieldType.Email)
                {
                    email = value;
                }

                if (phone is null && field.Type == FormFieldType.Phone)
                {
                    phone = value;
                }

                if (name is null && string.Equals(field.Name, "name", StringComparison.OrdinalIgnoreCase))
                {
                    name = value;
                }

                if (firstText is null && field.Type == FormFieldType.Text)
                {
                    firstText = value;
                }
            }

            // A field called "name" wins even when it comes later in the layout. With fields [Text
            // "company", Text "name"], Name is the "name" value. If that value is blank, Name
            // falls back to the "company" value.
            return new FormSubmitterIdentity(name ?? firstText, email, phone);
        }

        /// <summary>
        /// The address a relayed submission should be answered to: the field the form designates as the
        /// reply-to when there is one, otherwise the submitter's email found by field type.
        ///
        /// <para>This must not look the address up by the literal field name "email". The form lets an
        /// administrator rename that field, so the lookup has to be by type; a lookup by the literal name finds
        /// nothing on a renamed form and the relayed message then has no one to reply to. It routes through
        /// <see cref="ExtractSubmitter"/> so the two cannot disagree about which field is the visitor's.</para>
        /// </summary>
        public static string? ResolveReplyTo(
            FormSettings settings,
            IReadOnlyList<KeyValuePair<string, string>> values)
        {
            ArgumentNullException.ThrowIfNull(settings);
            ArgumentNullException.ThrowIfNull(values);

            string? designated = settings.Destinations.Email?.ReplyToField;
            // The designated field is found by the name stored in the settings. It is used only
            // when its submitted value is non-empty; otherwise the type-based lookup below
            // decides.
            if (!string.IsNullOrWhiteSpace(designated)
                && BuildLookup(values).TryGetValue(designated, out string? value)
                && value.Length > 0)
            {
                return value;
            }

            // Null when no Email-typed field has a non-empty value.
            return ExtractSubmitter(settings, values).Email;
        }

        /// <summary>
        /// The whole submission as JSON, one object per submitted value carrying the field's name, its
        /// authored label, and its submitted value.
        ///
        /// <para>The label is resolved against the configured fields rather than taken from the submission, and
        /// a value with no matching field still yields a row with an empty label.</para>
        /// </summary>
        public static string BuildPayloadJson(
            FormSettings settings,
            IReadOnlyList<KeyValuePair<string, string>> values)
        {
            ArgumentNullException.ThrowIfNull(settings);
            ArgumentNullException.ThrowIfNull(values);

            // TryAdd keeps the first label when two fields share a name, ignoring case.
            Dictionary<string, string> labels = new(StringComparer.OrdinalIgnoreCase);
            foreach (FormField field in settings.Fields)
            {
                labels.TryAdd(field.Name, field.Label);
            }

            using MemoryStream document = new();
            // The writer sits in its own using block so disposing it flushes into the stream
            // before the bytes are read below. Without that, the output would come back short or
            // empty.
            using (Utf8JsonWriter writer = new(document))
            {
                writer.WriteStartArray();
                // Rows follow the order of the submitted values, not the field layout. Every value
                // gets a row.
                foreach ((string name, string value) in values)
                {
                    writer.WriteStartObject();
                    writer.WriteString("name", name);
                    writer.WriteString("label", labels.TryGetValue(name, out string? label) ? label : string.Empty);
                    writer.WriteString("value", value);
                    writer.WriteEndObject();
                }

                writer.WriteEndArray();
            }

            return System.Text.Encoding.UTF8.GetString(document.ToArray());
        }

        private static Dictionary<string, string> BuildLookup(IReadOnlyList<KeyValuePair<string, string>> values)
        {
            Dictionary<string, string> lookup = new(StringComparer.OrdinalIgnoreCase);
            foreach ((string name, string value) in values)
            {
                // The indexer overwrites an earlier entry where Add would throw, so a repeated
                // name keeps its last value.
                lookup[name] = value;
            }

            return lookup;
        }
    }

    /// <summary>
    /// Who filled the form in, as named by the form's own field types rather than by the field names the
    /// administrator chose.
    /// </summary>
    public sealed record FormSubmitterIdentity(string? Name, string? Email, string? Phone);
}
