/*
 * Single-value records for an enroll ticket request naming a factor, its ticket URL, and a
 * recovery code.
 */
namespace Cyvidex.Shared.Dtos;

public sealed record EnrollTicketRequestDto(string Factor);

public sealed record EnrollTicketDto(string TicketUrl);

public sealed record RecoveryCodeDto(string RecoveryCode);
