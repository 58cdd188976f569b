/*
 * Gym edit request with an optional name and description and a non-nullable RowVersion byte array.
 */
namespace Cyvidex.Shared.Dtos;

public record GymUpdateDto(string? Name, string? Description, byte[] RowVersion);
