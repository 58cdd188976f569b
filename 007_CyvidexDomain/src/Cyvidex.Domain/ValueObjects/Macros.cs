namespace Cyvidex.Domain.ValueObjects;

// Three distinct gram fields with an identical `int` shape; separately-named properties give callers nothing to
// ordinal-map, so Protein and Carbs can't be silently transposed.
public record Macros(int ProteinG, int CarbsG, int FatG);
