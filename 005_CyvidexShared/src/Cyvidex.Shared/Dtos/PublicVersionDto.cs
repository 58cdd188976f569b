/*
 * Record wrapping a single version string; as a record, its instances compare by value.
 */
namespace Cyvidex.Shared.Dtos;

public record PublicVersionDto(string Version);
