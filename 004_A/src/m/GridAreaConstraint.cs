/*
 * Turns an optional permitted area and a list of obstacle rectangles into grid-cell rectangles, so
 * a single cell can be tested as a position for a node's center. Compute shrinks the area by the
 * node size and grows every obstacle by the node size, mapping both through ToCells. Accepts then
 * rejects cells inside any grown obstacle and, while the area check is enabled, cells outside the
 * shrunk area. Compute must run before Accepts, IsInfeasible and GetCellDiagonal, since they read
 * the cell state it sets.
 */
using System;

namespace M
{
  /// <summary>
  /// Restricts the grid cells a node center may occupy to an optional area and keeps it out of enlarged obstacles.
  /// </summary>
  internal sealed class GridAreaConstraint
  {
    public BU Area;
    public bool Marked;
    private BU cellArea;
    private bool areaEnabled;
    internal BM Obstacles;
    private BM blockedCells;

    public bool AreaEnabled
    {
      get { return areaEnabled; }
      set { areaEnabled = value; }
    }

    internal void Compute(BU size, double cellSize)
    {
      double halfWidth = ((Bp) size).Y / 2d;
      double halfHeight = ((Bp) size).J / 2d;
      if (Area != null)
      {
        bool widthFits = ((Bp) size).Y <= ((Bp) Area).Y;
        bool heightFits = ((Bp) size).J <= ((Bp) Area).J;
        if (widthFits && heightFits)
        {
          // Both dimensions fit, so centers may range over the area inset by half the node size:
          // an area width of 100 and a node width of 30 give centers starting 15 in, with a range
          // of 70.
          BU centers = new BU(Area.J + halfWidth, Area.F + halfHeight, ((Bp) Area).Y - ((Bp) size).Y, ((Bp) Area).J - ((Bp) size).J);
          cellArea = ToCells(centers, cellSize, false);
        }
        else if (widthFits)
        {
          BU centers = new BU(Area.J + halfWidth, Area.F + ((Bp) Area).J / 2d, ((Bp) Area).Y - ((Bp) size).Y, 0d);
          cellArea = ToCells(centers, cellSize, false);
        }
        else if (heightFits)
        {
          BU centers = new BU(Area.J + ((Bp) Area).Y / 2d, Area.F + halfHeight, 0d, ((Bp) Area).J - ((Bp) size).J);
          cellArea = ToCells(centers, cellSize, false);
        }
        else
        {
          // Neither dimension fits, so no center is valid and IsInfeasible reports true.
          cellArea = null;
        }
      }
      if (Obstacles != null)
      {
        for (Bt cursor = Obstacles.w(); cursor.I; cursor.X())
        {
          BU obstacle = (BU) cursor.t;
          // The obstacle grows by half the node size on each side, so any center inside the grown
          // rectangle would make the node overlap the obstacle.
          BU enlarged = new BU(obstacle.J - halfWidth, obstacle.F - halfHeight, ((Bp) obstacle).Y + ((Bp) size).Y, ((Bp) obstacle).J + ((Bp) size).J);
          blockedCells.Add(ToCells(enlarged, cellSize, true));
        }
      }
    }

    /// <summary>
    /// Enlarged rectangles gain one cell in width and height. Shrunk ones lose one cell but keep at
    /// least one.
    /// </summary>
    internal static BU ToCells(BU rect, double cellSize, bool enlarge)
    {
      if (rect == null)
        return null;
      if (enlarge)
        return new BU(re.JF(BBr.b(rect.R / cellSize, 611, 'ȱ')), re.JF(BBr.b(rect.ca / cellSize, 823, 'ͥ')), re.JF(CU.JH.F(rect.cb / cellSize, 524, 594)) + 1, re.JF(CU.JH.F(rect.cc / cellSize, 890, 804)) + 1);
      return new BU(re.JF(CU.JH.F(rect.R / cellSize, 127, 33)), re.JF(CU.JH.F(rect.ca / cellSize, 697, 743)), Math.Max(1, re.JF(BBr.b(rect.cb / cellSize, 718, 'ʜ')) - 1), Math.Max(1, re.JF(Math.Floor(rect.cc / cellSize)) - 1));
    }

    internal bool IsInfeasible()
    {
      return Area != null && cellArea == null;
    }

    internal int GetCellDiagonal()
    {
      if (cellArea != null)
        return re.JF(CU.JH.F(pI.B(((Bp) cellArea).Y * ((Bp) cellArea).Y + ((Bp) cellArea).J * ((Bp) cellArea).J, 'ȳ', 577), 868, 826));
      return int.MaxValue;
    }

    internal bool Accepts(BS cell)
    {
      if (blockedCells != null)
      {
        for (Bt cursor = blockedCells.w(); cursor.I; cursor.X())
        {
          if (Contains((BU) cursor.t, cell))
            return false;
        }
      }
      // Blocked cells are rejected first, so obstacles still apply when the area check is off or
      // the area is infeasible.
      if (!AreaEnabled || cellArea == null)
        return true;
      return Contains(cellArea, cell);
    }

    private static bool Contains(BU rect, BS point)
    {
      return point.ax >= rect.R && point.ax - rect.R <= rect.cb && point.ay >= rect.ca && point.ay - rect.ca <= rect.cc;
    }

    public GridAreaConstraint()
    {
      areaEnabled = true;
      Area = null;
      Obstacles = new BM();
      blockedCells = new BM();
      cellArea = null;
    }
  }
}
