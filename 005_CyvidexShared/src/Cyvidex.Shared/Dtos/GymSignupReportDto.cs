/*
 * Report of weekly new-gym counts as points, alongside a separate total.
 */
namespace Cyvidex.Shared.Dtos;

public record GymSignupPointDto(DateOnly Week, int NewGyms);

public record GymSignupReportDto(IReadOnlyList<GymSignupPointDto> Points, int TotalNewGyms);
