namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Wire DTO for one Medical-Notes-folder row. Author identity is
/// surfaced as a snapshotted display name only.
/// </summary>
public record MedicalNoteDto(
    Guid                  Id,
    Guid                  PatientUserId,
    Guid                  AuthorUserId,
    string                AuthorDisplayName,
    Guid                  OrganizationId,
    string                Title,
    string                Body,
    DateTimeOffset        NoteAt,
    DateTimeOffset        CreatedAt);

/// <summary>
/// Wire DTO for the create path.
/// </summary>
public record MedicalNoteCreateDto(
    string         Title,
    string         Body,
    DateTimeOffset NoteAt);

/// <summary>
/// Wire DTO for the partial-update path. Null on a property means
/// "don't touch"; non-null overwrites. Author metadata
/// (<c>AuthorUserId</c>/<c>AuthorDisplayName</c>) and tenancy are
/// immutable — once a note is published there is no transfer path.
/// </summary>
public record MedicalNoteUpdateDto(
    string?         Title,
    string?         Body,
    DateTimeOffset? NoteAt);
