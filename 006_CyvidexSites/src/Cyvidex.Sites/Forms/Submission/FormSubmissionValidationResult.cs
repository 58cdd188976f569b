using System.Collections.Generic;

namespace Cyvidex.Sites.Forms
{
    /// <summary>
    /// The result of validating a submission against a form's field layout.
    /// </summary>
    /// <remarks>
    /// Validation runs before anything is stored or delivered. The values are only meaningful when
    /// <see cref="IsValid"/> is <c>true</c>.
    /// </remarks>
    public sealed record FormSubmissionValidationResult(
        IReadOnlyList<FormValidationError> Errors,
        IReadOnlyList<KeyValuePair<string, string>> Values)
    {
        /// <summary>
        /// IsValid reads only Errors. Values still holds the pairs that passed even when other
        /// fields failed, so check IsValid before using Values.
        /// </summary>
        public bool IsValid => Errors.Count == 0;
    }

    /// <summary>
    /// How a visitor's answer is rejected. <see cref="Code"/> is for the log; the visitor is still shown
    /// the form's generic message, because a message precise enough to be useful to a visitor is just as useful
    /// to a bot sending the same form.
    /// </summary>
    public sealed record FormValidationError(string FieldName, FormValidationErrorCode Code);
}
