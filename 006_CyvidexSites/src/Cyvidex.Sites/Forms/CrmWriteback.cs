/*
 * Defines two CRM record kinds: enquiry and registration.
 */
namespace Cyvidex.Sites.Forms;

public enum CrmRecordKind
{
    Enquiry,
    Registration,
}
