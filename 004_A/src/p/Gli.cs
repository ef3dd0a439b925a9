/*
 * Holds the settings for one run and carries it out in iN. iN builds an edge cost map and a mark
 * map, and attaches a GlA listener so both maps follow edges that are split or merged. It then
 * runs a GkP solver into a fresh map, picks a start edge and hands the result to cmo. Finally it
 * stores the solver's b1 value, detaches the listener and returns the temporary maps to cmn. iN
 * reads cmo, cmn, X, cmp, cmq and N without null checks, so the setters must run first.
 */
using System;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;

namespace p
{
  internal sealed partial class Gli : GVZ
  {
    protected WO cmn;
    protected GfR cmo;
    protected Gt N;
    protected bool J;
    private Glb X;
    private WV cmp;
    private WV cmq;
    private WV y;
    private WQ cmr;
    private Gkf cms;
    private int U;
    internal WV cmt;
    protected Gke C;

    public Gli()
    {
      cms = Gkf.k;
      cmt = null;
      C = new Gkl();
    }

    public void a(Gkf value)
    {
      cms = value;
    }

    /// <summary>
    /// cmn is taken from value.p() here and is not refreshed later.
    /// </summary>
    public void b0(GfR value)
    {
      cmo = value;
      cmn = (WO) value.p();
    }

    public void a(Glb value)
    {
      X = value;
    }

    public void d(WV value)
    {
      cmp = value;
    }

    public void a(WQ value)
    {
      cmr = value;
    }

    public int b1()
    {
      return U;
    }

    public void a(Gt value)
    {
      N = value;
    }

    public void e(WV value)
    {
      cmq = value;
    }

    public void c(WV value)
    {
      y = value;
    }

    public void a(bool value)
    {
      J = value;
    }

    public Gke a()
    {
      return C;
    }

    public void a(Gke value)
    {
      C = value;
    }

    public void iN()
    {
      WV markedEdges = cmn.UV();
      WV edgeCosts = cmn.UV();
      Gdb graphData = (Gdb) cmo.o();
      GdR listener = new GlA(graphData, cmp, cmq, markedEdges, edgeCosts);
      // The listener stays attached from before the costs are set until after cmo.Tn. Edges split
      // or merged anywhere in that span keep their marks and cost.
      graphData.b(listener);
      k(markedEdges);
      j(edgeCosts);
      GbQ helper = new GbQ();
      helper.a(cmo);
      helper.a(X);
      WQ nodeMap = cmn.Uk();
      helper.a(nodeMap);
      GkP solver = new GkP();
      solver.b0(cmo);
      solver.a((Gt) edgeCosts);
      solver.a(nodeMap);
      solver.b(markedEdges);
      solver.a(J);
      ((GGf) solver).a(C);
      WV resultMap = cmn.UV();
      solver.a(resultMap);
      solver.iN();
      // cmn.O is the fallback start. The loop takes the first edge in cmn.Ue order that passes x
      // and whose label passes the GlO.l check.
      GZ startEdge = cmn.O;
      WG edges = cmn.Ue();
      while (((GA) edges).e)
      {
        GZ edge = edges.e;
        string text = cmo.YJ(edge);
        if (x(edge) && text != null && GlO.l<string, string>(text, "^", 'Ŧ', 329))
        {
          startEdge = edge;
          break;
        }

        edges.V();
      }

      cmo.A(resultMap, startEdge, cms);
      cmo.TT();
      U = solver.b1();
      cmo.Tn();
      graphData.a(listener);
      // The maps are released only after the listener is removed, so it never writes to a released
      // map.
      cmn.UY(resultMap);
      cmn.UY(edgeCosts);
      cmn.UY(markedEdges);
      cmn.Uj(nodeMap);
    }

    private bool x(GZ edge)
    {
      return !cmq.z(edge) && X.a(edge) != 0;
    }

    private bool G(GZ edge)
    {
      return X.a(edge) == 1;
    }

    private bool A(GZ edge)
    {
      return X.a(edge) == 2;
    }

    private bool P(GZ edge)
    {
      if (X.a(edge) != 1)
        return X.a(edge) == 2;
      return true;
    }

    private bool I(GZ edge)
    {
      GZ partner = cmo.Ym(edge);
      return !cmp.z(edge) ? cmp.z(partner) : true;
    }

    private bool n(GZ edge)
    {
      GZ partner = cmo.Ym(edge);
      return !y.z(edge) ? y.z(partner) : true;
    }

    /// <summary>
    /// The first matching rule wins. An edge in cmp, or whose partner is, costs 700 even when X.a
    /// gives 1 or 2, which alone would give 500. N on either side gives 5, and anything else gives
    /// 1.
    /// </summary>
    private void j(WV costs)
    {
      WG edges = cmn.Ue();
      while (((GA) edges).e)
      {
        GZ edge = edges.e;
        if (I(edge))
          costs.J(edge, 700);
        else if (P(edge))
          costs.J(edge, 500);
        else if (N.z(edge))
          costs.J(edge, 5);
        else if (N.z(cmo.Ym(edge)))
          costs.J(edge, 5);
        else
          costs.J(edge, 1);
        edges.V();
      }
    }

    protected void j(GZ edge, string left, string right, string newtag)
    {
      if (!GlO.l<string, string>(left, right, 'ˀ', 751))
        return;
      cmo.qg(edge, newtag);
      cmo.YW(edge);
    }

    /// <summary>
    /// True only if all four strings pass B under the same mode, so a single null string makes it
    /// false.
    /// </summary>
    private bool F(int mode, string left, string right, string newtag, string unknown)
    {
      return B(mode, left) && B(mode, right) && B(mode, newtag) && B(mode, unknown);
    }

    /// <summary>
    /// Needs at least two characters, both from the pattern; the second is searched from the index
    /// of the first, so the offset is never negative.
    /// </summary>
    private bool B(int mode, string tag)
    {
      if (tag == null || tag.Length < 2)
        return false;
      // Mode 1 needs the second character one place after the first, and any other mode needs
      // three places. '^>' gives 0 and 1, which passes mode 1. '^<' gives 0 and 3, which passes
      // the other modes.
      char c1 = tag[0];
      char c2 = tag[1];
      int num1 = "^>_<^>_<".IndexOf(c1);
      int num2 = "^>_<^>_<".IndexOf(c2, num1);
      if (mode != 1)
        return num2 - num1 == 3;
      return num2 - num1 == 1;
    }

    private string L(string text)
    {
      StringBuilder stringBuilder = new StringBuilder();
      // Starting previous as a space drops leading spaces. Repeats of every character except '<'
      // and '>' are collapsed, so ' aa<<b' becomes 'a<<b'.
      char previous = ' ';
      for (int index = 0; index < text.Length; ++index)
      {
        char c = text[index];
        switch (c)
        {
          case '<':
          case '>':
            stringBuilder.Append(c);
            break;
          default:
            if (c != previous)
              stringBuilder.Append(c);
            break;
        }

        previous = c;
      }

      return stringBuilder.ToString();
    }
  }
}
