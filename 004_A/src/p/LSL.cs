/*
 * Decides which grid positions a moving box may take. V converts the region u and the obstacles in
 * h into grid units for a mover of a given size, keeping the shrunk region in region and the grown
 * obstacles in cjc. a(Ly) then tests positions against both, and X and o read the stored region,
 * so V has to run first. The regionEnabled flag, set by a(bool), switches the region test off
 * while obstacles still apply.
 */
using System;

namespace p
{
  internal sealed partial class LSL
  {
    public LM u;
    public bool K;
    private LM region;
    private bool regionEnabled;
    public bool b()
    {
      return regionEnabled;
    }

    public void a(bool c)
    {
      regionEnabled = c;
    }

    public LSL()
    {
      regionEnabled = true;
      u = null;
      h = new Lr();
      cjc = new Lr();
      region = null;
    }

    /// <summary>
    /// c is the mover and d the grid cell size. F rounds the region inwards and each obstacle
    /// outwards, so kept positions lie inside the region and any cell an obstacle touches is
    /// excluded.
    /// </summary>
    internal void V(LM c, double d)
    {
      double halfWidth = c.K / 2.0;
      double halfHeight = c.n / 2.0;
      if (u != null)
      {
        // The allowed centres shrink by the mover's size; if it is wider or taller than the region
        // only the centre column or centre row is left, and if both, nothing.
        if (c.K <= u.K)
        {
          if (c.n <= u.n)
          {
            LM inner = new LM(u.b_ + halfWidth, u.c_ + halfHeight, u.K - c.K, u.n - c.n);
            region = LSL.F(inner, d, false);
          }
          else
          {
            LM bottomRow = new LM(u.b_ + halfWidth, u.c_ + u.n / 2.0, u.K - c.K, 0.0);
            region = LSL.F(bottomRow, d, false);
          }
        }
        else if (c.n <= u.n)
        {
          LM centerColumn = new LM(u.b_ + u.K / 2.0, u.c_ + halfHeight, 0.0, u.n - c.n);
          region = LSL.F(centerColumn, d, false);
        }
        else
        {
          region = null;
        }
      }
      if (h != null)
      {
        LU cursor = h.s();
        while (cursor.u)
        {
          LM obstacle = (LM)cursor.K;
          // Growing each obstacle by half the mover's size on every side lets a centre point stand
          // for the whole mover: an obstacle at (10,10) sized 20x20 with a 6x4 mover becomes (7,8)
          // sized 26x24.
          LM grown = new LM(obstacle.b_ - halfWidth, obstacle.c_ - halfHeight, obstacle.K + c.K, obstacle.n + c.n);
          cjc.Add(LSL.F(grown, d, true));
          cursor.s();
        }
      }
    }

    /// <summary>
    /// Divides by d and rounds outward when e is true, inward otherwise, and an inward size is
    /// never below one cell. With d=10 and values 23, 5, 40, 15, outward gives 2, 0, 5, 3 and
    /// inward gives 3, 1, 3, 1.
    /// </summary>
    internal static LM F(LM c, double d, bool e)
    {
      if (c == null)
      {
        return null;
      }
      if (e)
      {
        return new LM(System.Math.Floor(c.X / d), System.Math.Floor(c.dn / d), System.Math.Ceiling(((LW)c).X / d) + 1.0, System.Math.Ceiling(((LW)c).t / d) + 1.0);
      }
      return new LM(System.Math.Ceiling(c.X / d), System.Math.Ceiling(c.dn / d), (double)System.Math.Max(1, (int)System.Math.Floor(((LW)c).X / d) - 1), (double)System.Math.Max(1, (int)System.Math.Floor(((LW)c).t / d) - 1));
    }

    internal bool X()
    {
      return u != null && this.region == null;
    }

    /// <summary>
    /// Gives int.MaxValue when there is no region; otherwise the ceiling of jU.u applied to the
    /// region's squared width plus squared height.
    /// </summary>
    internal int o()
    {
      if (this.region != null)
      {
        return (int)System.Math.Ceiling(jU.u(this.region.K * this.region.K + this.region.n * this.region.n, '\u0081', '\u0086'));
      }
      return 2147483647;
    }

    /// <summary>
    /// A position inside any grown obstacle is rejected before the region is looked at; otherwise
    /// it passes if the region test is off, if there is no region, or if Covers finds it inside the
    /// region, bounds included.
    /// </summary>
    internal bool a(Ly c)
    {
      if (cjc != null)
      {
        LU cursor = cjc.s();
        while (cursor.u)
        {
          LM e = (LM)cursor.K;
          if (LSL.Covers(e, c))
          {
            return false;
          }
          cursor.s();
        }
      }
      return !b() || this.region == null || LSL.Covers(this.region, c);
    }

    private static bool Covers(LM c, Ly d)
    {
      return c.X <= d.V && d.V - c.X <= ((LW)c).X && c.dn <= d.bi && d.bi - c.dn <= ((LW)c).t;
    }
  }
}
