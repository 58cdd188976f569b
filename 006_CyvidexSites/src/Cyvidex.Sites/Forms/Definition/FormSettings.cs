using System.Collections.Generic;

namespace Cyvidex.Sites.Forms
{
    /// <summary>
    /// The authored settings of a form, held as one editable settings document in page draft content
    /// (<c>Cyvidex.Content.FormSettings</c>). The field layout, the consent wording, and the submission-destination
    /// configuration are one shared content object, edited together in one authoring surface with one
    /// form-scoped save, so they live together here rather than split into two. <see cref="Fields"/> is the
    /// field layout the visitor is rendered and validated against; <see cref="ConsentText"/> is the GDPR wording
    /// shown beside the form; <see cref="Destinations"/> is which ways a submission is delivered.
    /// </summary>
    public record FormSettings(
        IReadOnlyList<FormField> Fields,
        string ConsentText,
        FormDestination Destinations);
}
