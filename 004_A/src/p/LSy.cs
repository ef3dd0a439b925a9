/*
 * Turns a guide rectangle into candidate segments between two layers. Each source in c paired with
 * each target in b gives a vertical and a horizontal offset. Each offset that is new to its set,
 * and whose shifted line falls inside the guide, adds a segment with an integer ep measured
 * against e.
 */
using System;

namespace p
{
  internal sealed class LSy
  {
    public LSn X(aq a, nn b, nn c, LSg.TWp d, Ly e, bool f)
    {
      LSn result = new LTh(LST.TLI.K);
      Lj LayoutC = yx.d(a,c.p());
      Lj LayoutB = yx.d(a,b.p());

      gS verticalOffsets = new gS();
      gS horizontalOffsets = new gS();
      // Horizontal segments span LayoutB's p to P, widened on each side by the graph's y times
      // LayoutC.E; vertical ones span T to D, widened by y times LayoutC.r.
      double x1 = LayoutB.p - ((zaldaNia.jalsaTro.Algorithms.Graph)a).y * LayoutC.E;
      double x2 = LayoutB.P + ((zaldaNia.jalsaTro.Algorithms.Graph)a).y * LayoutC.E;
      double xtop = LayoutB.T - ((zaldaNia.jalsaTro.Algorithms.Graph)a).y * LayoutC.r;
      double xbottom = LayoutB.D + ((zaldaNia.jalsaTro.Algorithms.Graph)a).y * LayoutC.r;
      bool v = false;
      for (ng sourceCursor = c.p(); ((LU)sourceCursor).u; sourceCursor.s())
      {
        nD source = sourceCursor.u;
        for (ng targetCursor = b.p(); ((LU)targetCursor).u; targetCursor.s())
        {
          nD target = targetCursor.u;
          double dy = a.i(target) - a.i(source);
          if (verticalOffsets.Add((object)dy))
          {
            double Y = LayoutC.V + dy;
            if (Y >= d.c_ && Y <= d.c_ + d.n)
            {
              int ep;
              if (!f)
              {
                ep = System.Convert.ToInt32(Ly.s(a.p(target), e));
              }
              else
              {
                // With f set, ep is the ceiling of the target's b.i minus e.E, so a target 2.3
                // past e gives 3; otherwise it comes from Ly.s.
                ep = System.Convert.ToInt32(System.Math.Ceiling(a.i(target) - e.E));
              }
              v = true;
              result.Add(new LST.TLI(new Ly(x1, Y), new Ly(x2, Y), ep));
            }
          }
          double dx = a.V(target) - a.V(source);
          if (horizontalOffsets.Add((object)dx))
          {
            double Xright = LayoutC.t + dx;
            if (Xright >= d.b_ && Xright <= d.b_ + d.K)
            {
              int ep = System.Convert.ToInt32(Ly.s(a.p(target), e));
              result.Add(new LST.TLI(new Ly(Xright, xtop), new Ly(Xright, xbottom), ep));
            }
          }
        }
      }
      // If f is set and no horizontal segment fell inside the guide, one is added at the guide
      // point's E coordinate.
      if (!v && f)
      {
        double X = d.a().E;
        int ep = System.Convert.ToInt32(System.Math.Ceiling(X - e.E));
        result.Add(new LST.TLI(new Ly(x1, X), new Ly(x2, X), ep));
      }
      return result;
    } // end of X()

    public LSy()
    {
    }
  }
}
