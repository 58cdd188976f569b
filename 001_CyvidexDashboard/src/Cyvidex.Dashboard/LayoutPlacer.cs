/*
 * Places and repairs widgets on a column grid by marking taken cells in an Occupancy grid whose
 * rows grow downward on demand. PlaceNext marks the existing items and returns the first free
 * top-left slot, scanning rows from the top and columns from the left. Normalize re-places every
 * item in reading order. NormalizeIfBroken does so only when items overlap or fall outside the
 * grid.
 */
using Cyvidex.Shared.Dtos;

namespace Cyvidex.Dashboard;

public static class LayoutPlacer
{
  public const int DefaultColumns = 12;

  public static (int X, int Y) PlaceNext(IReadOnlyList<DashboardItemDto> existing, int w, int h, int columns = DefaultColumns)
  {
    // Inputs are clamped so the search can succeed: a widget wider than the grid is cut to the
    // column count.
    columns = Math.Max(1, columns);
    w = Math.Clamp(w, 1, columns);
    h = Math.Max(1, h);

    var occ = new Occupancy(columns);
    foreach (var it in existing)
    {
      occ.Occupy(it.X, it.Y, it.W, it.H);
    }
    return occ.FindFree(w, h);
  }

  public static bool HasOverlap(IReadOnlyList<DashboardItemDto> items)
  {
    for (var i = 0; i < items.Count; i++)
    {
      for (var j = i + 1; j < items.Count; j++)
      {
        if (Intersects(items[i], items[j]))
        {
          return true;
        }
      }
    }
    return false;
  }

  public static IReadOnlyList<DashboardItemDto> Normalize(IReadOnlyList<DashboardItemDto> items, int columns = DefaultColumns)
  {
    columns = Math.Max(1, columns);
    var occ = new Occupancy(columns);
    var outList = new List<DashboardItemDto>(items.Count);

    // Items go in by Y, then X, then original index for ties. Each then takes the first free slot
    // that fits, which closes gaps and pushes overlapping items down or aside.
    foreach (var it in items
      .Select((it, idx) => (it, idx))
      .OrderBy(t => t.it.Y)
      .ThenBy(t => t.it.X)
      .ThenBy(t => t.idx)
      .Select(t => t.it))
    {
      var w = Math.Clamp(it.W, 1, columns);
      var h = Math.Max(1, it.H);
      var (x, y) = occ.FindFree(w, h);
      occ.Occupy(x, y, w, h);
      outList.Add(it with { X = x, Y = y, W = w, H = h });
    }
    return outList;
  }

  public static IReadOnlyList<DashboardItemDto> NormalizeIfBroken(IReadOnlyList<DashboardItemDto> items, int columns = DefaultColumns)
  {
    // An empty list comes back unchanged. So does a list with no overlap, no negative coordinate
    // and no item past the right edge.
    if (items.Count <= 0 || (!HasOverlap(items) && !items.Any(i => i.W > columns || i.X + i.W > columns || i.X < 0 || i.Y < 0)))
    {
      return items;
    }
    return Normalize(items, columns);
  }

  /// <summary>
  /// Rectangles are half-open, so items that only share an edge do not intersect.
  /// </summary>
  static bool Intersects(DashboardItemDto a, DashboardItemDto b) =>
    a.X < b.X + b.W && a.X + a.W > b.X && a.Y < b.Y + b.H && a.Y + a.H > b.Y;

  sealed class Occupancy(int columns)
  {
    int _cc = columns;
    readonly List<bool[]> _rows = [];

    bool[] Row(int y)
    {
      while (_rows.Count <= y)
      {
        _rows.Add(new bool[_cc]);
      }
      return _rows[y];
    }

    public void Occupy(int x, int y, int w, int h)
    {
      // X is clamped into the grid and at least a 1x1 area is marked. Cells past the right edge
      // are dropped.
      x = Math.Clamp(x, 0, _cc - 1);
      y = Math.Max(0, y);
      for (var yy = y; yy < y + Math.Max(1, h); yy++)
      {
        var row = Row(yy);
        for (var xx = x; xx < Math.Min(x + Math.Max(1, w), _cc); xx++)
        {
          row[xx] = true;
        }
      }
    }

    public (int X, int Y) FindFree(int w, int h)
    {
      // There is no upper bound on y, because rows past the last marked one are empty. The loop
      // ends as long as w is at most the column count, which both callers ensure by clamping.
      for (var y = 0; ; y++)
      {
        for (var x = 0; x + w <= _cc; x++)
        {
          if (IsFree(x, y, w, h))
          {
            return (x, y);
          }
        }
      }
    }

    bool IsFree(int x, int y, int w, int h)
    {
      for (var yy = y; yy < y + h; yy++)
      {
        var row = Row(yy);
        for (var xx = x; xx < x + w; xx++)
        {
          if (row[xx])
          {
            return false;
          }
        }
      }
      return true;
    }
  }
}
