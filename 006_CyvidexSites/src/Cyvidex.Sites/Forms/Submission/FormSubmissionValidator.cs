using System;
using System.Collections.Generic;
using System.Net.Mail;

namespace Cyvidex.Sites.Forms
{
    /// <summary>
    /// Validates a form submission against the field layout authored for the form (<see cref="FormSettings.Fields"/>)
    /// before anything is stored or delivered.
    /// </summary>
    /// <remarks>
    /// Kept apart from the renderer because a wrong check in this file is a data-integrity bug with no visible
    /// symptom: a required field that stops being enforced still accepts every submission, and the owner only
    /// notices when a form arrives with the person's name missing. Here it can be tested without standing up a
    /// request.
    /// </remarks>
    public static class FormSubmissionValidator
    {
        /// <summary>
        /// Matched after trimming and ignoring case, so " ON " counts as a tick.
        /// </summary>
        private static readonly HashSet<string> TruthyValues = new(StringComparer.OrdinalIgnoreCase) { "true", "on", "1" };
        /// <summary>
        /// The empty string is listed, so an optional box sent blank or as whitespace is stored as
        /// "false".
        /// </summary>
        private static readonly HashSet<string> FalsyValues = new(StringComparer.OrdinalIgnoreCase) { "false", "off", "0", "" };

        /// <summary>
        /// Validates every configured field of <paramref name="settings"/> against the submitted values, which the
        /// caller reads by name through <paramref name="readValue"/> (the HTTP request, in production).
        /// </summary>
        public static FormSubmissionValidationResult Validate(
            FormSettings settings,
            Func<string, string?> readValue)
        {
            ArgumentNullException.ThrowIfNull(settings);
            ArgumentNullException.ThrowIfNull(readValue);

            List<FormValidationError> errors = new();
            List<KeyValuePair<string, string>> values = new();
            // The first field with a given name wins, and later fields with the same name are
            // skipped silently. FormSettingsValidator is the one that reports them to the
            // administrator.
            HashSet<string> seen = new(StringComparer.OrdinalIgnoreCase);

            foreach (FormField field in settings.Fields)
            {
                // A blank name or a reserved/duplicate name is not something a visitor can cause (the
                // administrator chose it), so such a field is skipped rather than reported to the visitor.
                if (string.IsNullOrWhiteSpace(field.Name) || FormFieldNames.IsReserved(field.Name) || !seen.Add(field.Name))
                {
                    continue;
                }

                // A checkbox is a consent or opt-in TICK, so it is validated on its own terms rather than as text: a
                // truthy tick counts however it was spelled ("true", "on" or "1", matched case-insensitively), and it
                // is stored canonically as "true".
                if (field.Type == FormFieldType.Checkbox)
                {
                    ValidateCheckboxField(field, readValue(field.Name), errors, values);
                    continue;
                }

                ValidateOrdinaryField(field, readValue(field.Name), errors, values);
            }

            return new FormSubmissionValidationResult(errors, values);
        }

        /// <summary>
        /// Validates one checkbox field. The canonical value is the literal <c>true</c> or <c>false</c>, so the
        /// stored value is the same regardless of how the box was spelled at submission. A value that exceeds the
        /// checkbox maximum is rejected, and an absent optional box stores nothing.
        /// </summary>
        private static void ValidateCheckboxField(
            FormField field,
            string? raw,
            List<FormValidationError> errors,
            List<KeyValuePair<string, string>> values)
        {
            // A null value means the field was absent. An HTML form does not send an unticked
            // checkbox at all, so an absent required box is a Required error and an absent
            // optional box stores nothing.
            if (raw is null)
            {
                if (field.Required)
                {
                    errors.Add(new FormValidationError(field.Name, FormValidationErrorCode.Required));
                }

                return;
            }

            string trimmed = raw.Trim();
            bool truthy = TruthyValues.Contains(trimmed);

            if (field.Required)
            {
                // For a required box, anything other than a tick is reported as Required,
                // including "false" and unrecognised text; it is never reported as NotABoolean.
                if (!truthy)
                {
                    errors.Add(new FormValidationError(field.Name, FormValidationErrorCode.Required));
                    return;
                }

                // The limit is static, so the check is cheap and simply bounds what a tick stores.
                if (trimmed.Length > FormFieldLimits.For(FormFieldType.Checkbox))
                {
                    errors.Add(new FormValidationError(field.Name, FormValidationErrorCode.TooLong));
                    return;
                }

                values.Add(new KeyValuePair<string, string>(field.Name, "true"));
                return;
            }

            if (trimmed.Length > FormFieldLimits.For(FormFieldType.Checkbox))
            {
                errors.Add(new FormValidationError(field.Name, FormValidationErrorCode.TooLong));
                return;
            }

            if (truthy)
            {
                values.Add(new KeyValuePair<string, string>(field.Name, "true"));
                return;
            }

            if (FalsyValues.Contains(trimmed))
            {
                values.Add(new KeyValuePair<string, string>(field.Name, "false"));
                return;
            }

            // Any other value for an optional box, such as "yes", is rejected here.
            errors.Add(new FormValidationError(field.Name, FormValidationErrorCode.NotABoolean));
        }

        /// <summary>
        /// Validates one non-checkbox field (text-like, email, phone). An absent optional field stores no
        /// pair; a blank optional field stores its empty value.
        /// </summary>
        private static void ValidateOrdinaryField(
            FormField field,
            string? raw,
            List<FormValidationError> errors,
            List<KeyValuePair<string, string>> values)
        {
            if (raw is null)
            {
                if (field.Required)
                {
                    errors.Add(new FormValidationError(field.Name, FormValidationErrorCode.Required));
                }

                return;
            }

            string trimmed = raw.Trim();
            // An optional field sent blank goes on and stores "". The Length > 0 guards below skip
            // the format checks for it.
            if (field.Required && trimmed.Length == 0)
            {
                errors.Add(new FormValidationError(field.Name, FormValidationErrorCode.Required));
                return;
            }

            // Length is checked before format, so oversized input never reaches MailAddress or the
            // phone scan.
            if (trimmed.Length > FormFieldLimits.For(field.Type))
            {
                errors.Add(new FormValidationError(field.Name, FormValidationErrorCode.TooLong));
                return;
            }

            if (field.Type == FormFieldType.Email && trimmed.Length > 0 && !IsValidEmail(trimmed))
            {
                errors.Add(new FormValidationError(field.Name, FormValidationErrorCode.NotAnEmailAddress));
                return;
            }

            if (field.Type == FormFieldType.Phone && trimmed.Length > 0 && !IsValidPhone(trimmed))
            {
                errors.Add(new FormValidationError(field.Name, FormValidationErrorCode.NotAPhoneNumber));
                return;
            }

            values.Add(new KeyValuePair<string, string>(field.Name, trimmed));
        }

        private static bool IsValidEmail(string value)
        {
            try
            {
                _ = new MailAddress(value);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// True when the value holds only digits and common phone separators, with at least the minimum number of
        /// digits a real number has.
        /// </summary>
        private static bool IsValidPhone(string value)
        {
            const int MinimumPhoneDigits = 5;

            int digitCount = 0;
            // For example, "+44 (0) 20-1234" has nine digits and passes. "12-34" has only four
            // digits and fails. "555x1234" fails on the 'x'.
            foreach (char character in value)
            {
                // Only ASCII 0-9 count as digits. Any other digit character is not a listed
                // separator either, so it makes the value invalid.
                if (char.IsAsciiDigit(character))
                {
                    digitCount++;
                }
                else if (character is not (' ' or '(' or ')' or '+' or '-' or '.' or '/'))
                {
                    return false;
                }
            }

            return digitCount >= MinimumPhoneDigits;
        }
    }
}
