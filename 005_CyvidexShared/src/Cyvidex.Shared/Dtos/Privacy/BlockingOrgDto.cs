/*
 * Immutable record identifying an organization by id, name and a kind string.
 */
namespace Cyvidex.Shared.Dtos.Privacy;

public sealed record BlockingOrgDto(
    Guid Id,
    string Name,
    string Kind);
