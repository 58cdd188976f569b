using System;
using System.Collections.Generic;
using System.Net.Mail;

namespace Cyvidex.Sites.Forms
{
    /// <summary>
    /// Validates a form settings document. The settings are stored JSON, so a settings value may not make a
    /// working form: an email destination with no recipients, a recipient that is not an email address at all,
    /// every destination disabled, two fields sharing one name, or a field taking a reserved name.
    /// </summary>
    public static class FormSettingsValidator
    {
        /// <summary>
        /// Returns one message per problem, or none when the settings are usable. Every message is about a value
        /// the visitor cannot cause: it only trips when an administrator saved a bad configuration, so it is safe
        /// to show the administrator which values need fixing.
        /// </summary>
        public static IReadOnlyList<string> Validate(FormSettings settings)
        {
            ArgumentNullException.ThrowIfNull(settings);

            List<string> errors = new();

            // A destination with no recipient cannot deliver anything, and an email destination with nobody on
            // it routes every submission to a black hole. A form with no enabled destination at all collects
            // data the owner never sees.
            EmailDestination? email = settings.Destinations.Email;
            // A CRM destination counts only when it is present and enabled. A null CRM and a
            // disabled one both leave it out.
            bool crmEnabled = settings.Destinations.Crm is { Enabled: true };
            // The email destination counts as enabled just by being non-null. No enabled flag is
            // read for it here.
            if (email is null && !crmEnabled)
            {
                errors.Add("At least one destination (email or CRM) must be enabled.");
            }

            if (email is not null)
            {
                if (email.Recipients.Count == 0)
                {
                    errors.Add("The email destination must have at least one recipient.");
                }
                else
                {
                    // Each bad recipient gets its own message, so a single save lists all of them.
                    foreach (string recipient in email.Recipients)
                    {
                        if (!IsValidEmail(recipient))
                        {
                            errors.Add($"'{recipient}' is not a valid e-mail address.");
                        }
                    }
                }
            }

            // Names are compared case-insensitively, so "Email" and "email" collide. The
            // submission lookups match names with the same comparer.
            HashSet<string> seen = new(StringComparer.OrdinalIgnoreCase);
            foreach (FormField field in settings.Fields)
            {
                if (string.IsNullOrWhiteSpace(field.Name))
                {
                    errors.Add("A field's name must not be blank.");
                    // The continue keeps a blank name out of the duplicate check.
                    continue;
                }

                if (FormFieldNames.IsReserved(field.Name))
                {
                    errors.Add($"'{field.Name}' is a reserved field name and cannot be used by a form field.");
                    // A reserved name is never added to the set, so repeating it reports
                    // "reserved" each time and never "used by more than one field".
                    continue;
                }

                if (!seen.Add(field.Name))
                {
                    errors.Add($"'{field.Name}' is used by more than one field; field names must be unique.");
                }
            }

            return errors;
        }

        /// <summary>
        /// True when the settings are usable; otherwise the problems.
        /// </summary>
        public static bool TryValidate(
            FormSettings settings,
            out IReadOnlyList<string> errors)
        {
            errors = Validate(settings);
            return errors.Count == 0;
        }

        private static bool IsValidEmail(string value)
        {
            // MailAddress throws ArgumentException, not FormatException, on an empty string. The
            // catch below would not handle that, so blank values are screened out first.
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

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
    }
}
