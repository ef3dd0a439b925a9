/*
 * Manages labels attached to nodes on behalf of a YOq algorithm that calls back through sR, sP, bR
 * and bP. bD reads label arrays from a data provider, sorts them, keeps them per node in w,
 * registers the edge map bnc under key J and subscribes to the algorithm; H undoes that and
 * belongs after it. Ry asks the style C for room for each node's labels, and while it runs sR
 * routes to p, which spaces the partner nodes and records a label and location for each partner
 * edge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.jalsaTro;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Styles;
using zaldaNia.jalsaTro.Algorithms.Util;
using zaldaNia.jalsaTro.Layout;
namespace b
{
  internal partial class YYb : YOn
  {
    protected Yin C;
    protected YOq x;
    protected RW T;
    protected Yz w;
    protected Rb bnc;
    protected GY G;
    protected Yz bnd;
    /// <summary>
    /// True only during Ry, so that sR calls p rather than d.
    /// </summary>
    protected bool bne;
    /// <summary>
    /// Spacing unit from bD; p rounds gaps down to a multiple of it, so it must be nonzero when p
    /// spaces nodes.
    /// </summary>
    protected int bnf;
    protected Wt U;
    /// <summary>
    /// Every label collected in bD, walked later by t(); created in the constructor.
    /// </summary>
    protected RG bng;
    /// <summary>
    /// Key under which bnc is registered on the graph in bD and removed again in H.
    /// </summary>
    public static readonly Object J = "EDGE_LABEL_REF";

    public virtual void bD(YOq algorithm, Yx data, int index)
    {
      x = algorithm;
      bnf = index;
      this.T = (RW) algorithm.k();
      w = this.T.fx();
      bnc = this.T.fY();
      this.G = null;
      this.T.l(J, bnc);
      Rq rd = this.T.fp();
      while (rd.h)
      {
        Yh node = rd.S;
        iW[] labelsToPlace = (iW[]) data.j(node);
        if (labelsToPlace != null)
        {
          Rt labels2 = new Rt(labelsToPlace.Length);
          for (int i = 0; i < labelsToPlace.Length; i++)
          {
            labels2.Add(labelsToPlace[i]);
          }
          // Each node's labels also go into bng so t() can reach them all, and are sorted by
          // sector with FIc before being stored in w.
          bng.x(labels2);
          YM.B(labels2, new FIc());
          w.j(node, labels2);
          // G comes from the first graph label of the first node, in fp() order, that has both
          // provided labels and graph labels.
          if (this.G == null)
          {
            jG[] labels = this.T.ya(node);
            if (labels != null && labels.Length > 0)
            {
              jG l = labels[0];
              this.G = l.U;
            }
          }
        }
        rd.G();
      }
      // Subscribes this object to the algorithm's callbacks; H unsubscribes it through x.a.
      algorithm.b(this);
      U = new Wt();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void a(Yz map)
    {
      bnd = map;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void a(Yin map)
    {
      C = map;
    }

    public virtual void H()
    {
      T.kR(J);
      T.kX(w);
      T.kv(bnc);
      x.a(this);
    }

    public virtual void Ry()
    {
      bne = true;
      Yh[] nodeArray = T.fA();
      for (int i = 0; i < nodeArray.Length; i++)
      {
        Yh node = nodeArray[i];
        // Nodes for which x.fD is true, and nodes without labels, get no room from C.F.
        if (x.fD(node))
        {
          continue;
        }
        Rt selfloops = (Rt) w.j(node);
        if (selfloops == null)
        {
          continue;
        }
        int size = selfloops.get_Count();
        if (size == 0)
        {
          continue;
        }
        C.F(node, size);
      }
      bne = false;
    }

    private static Yd Y(Yd rect, Yb point)
    {
      // The rectangle grows by 5 on every side before each edge is combined with the point; a 10
      // by 10 rectangle at (0, 0) becomes 20 by 20 at (-5, -5).
      Yd nodeRectangle = new Yd(rect.a_ - 5.0, rect.y - 5.0, rect.U + 10.0, rect.T + 10.0);
      double left = Eq.U(nodeRectangle.a_, point.D, 1007, 'ϩ');
      double top = Eq.U(nodeRectangle.y, point.i, 201, 'Ï');
      double right = Ybi.FSm.h(nodeRectangle.a_ + nodeRectangle.U, point.D, 649, 763);
      double bottom = Ybi.FSm.h(nodeRectangle.y + nodeRectangle.T, point.i, 761, 651);
      return new Yd(left, top, right - left, bottom - top);
    }

    private Yf t(Yd rect, Yf rects)
    {
      Yf e = new Yf();
      Yk cur = rects.v();
      while (cur.h)
      {
        Yd r = (Yd) cur.U;
        // A rectangle is kept if Yd.X holds for the pair or either one's ys holds on the other.
        if (Yd.X(r, rect) || r.ys(rect) || rect.ys(r))
        { e.Add(r); }
        cur.G();
      }
      return e;
    }

    public virtual void sR(Yh node, Yh[] partnerNodes)
    {
      if (bne)
      {
        p(node, partnerNodes);
      }
      else
      {
        d(node, partnerNodes);
      }
    }

    private static Yqi Y(double value)
    {
      Yqi eVar = new Yqi();
      eVar.H = 0.0;
      eVar.t = 0.0;
      eVar.u = value;
      return eVar;
    }

    public virtual void p(Yh node, Yh[] partnerNodes)
    {
      Rt labelsToPlace = (Rt) w.j(node);
      OU nodePort = p(node);
      // Spacing happens only when bnd holds bounds for the node; labels are still assigned to
      // partner edges below either way.
      if (bnd != null && bnd.j(node) != null)
      {
        Yqi bounds = (Yqi) bnd.j(node);
        int minPos = 0;
        for (int lCount = 0; lCount < labelsToPlace.get_Count(); lCount++)
        {
          iW lab = (iW) labelsToPlace.f(lCount);
          if (U != null)
          {
            U.H(T, lab, nodePort);
          }
          // The label's h counts as its width when the port's t is true, otherwise its C.
          double width = nodePort.t ? lab.h : lab.C;
          minPos = minPos + RO.HC(YCL.I(width, 'Ư', 388));
        }

        int available = RO.HC(YbO.Fxl.s(Ybi.FSm.h(bounds.H + bounds.t, bounds.u, 588, 574), 'Ɨ', 459));
        if (available > minPos)
        {
          // Integer division rounds the even share of spare room down to a multiple of bnf.
          // Example: available 100, minPos 40, two labels, bnf 5 gives 5 * (60 / 15) = 20; left is
          // 100 - 60 = 40, so the first partner gets 60 and later ones 20.
          int labelMargin = bnf*((available - minPos)/((labelsToPlace.get_Count() + 1)*bnf));
          int left = available - labelMargin*(labelsToPlace.get_Count() + 1);
          for (int labelPos = 0; labelPos < partnerNodes.Length; labelPos++)
          {
            int right = (labelPos == 0) ? labelMargin + left : labelMargin;
            bnd.j(partnerNodes[labelPos], Y((double) right));
          }
        }
      }

      // partnerNodes needs at least as many entries as there are labels; label i goes to the edge
      // of partner i.
      for (int i = 0; i < labelsToPlace.get_Count(); i++)
      {
        RL edge = partnerNodes[i].e;
        x.WZ(edge);
        iW origLabel = (iW) labelsToPlace.f(i);
        // Recording the label in bnc lets iD find it for that edge later.
        bnc.j(edge, origLabel);
        Yp loc = z(origLabel, node);
        T.S(edge, loc);
      }
    }

    private OU p(Yh node)
    {
      Yia nodePort = C.yu(node);
      if (Yia.w.Wx(nodePort))
      {
        return OU.K;
      }
      else if (Yia.X.Wx(nodePort))
      {
        return OU.I;
      }
      else if (Yia.G.Wx(nodePort))
      {
        return OU.y;
      }
      else if (Yia.bxv.Wx(nodePort))
      {
        return OU.R;
      }
      // Directions other than the four known ones give null, which z treats as needing no offset.
      return null;
    }

    private Yp z(iW origLabel, Yh partnerNode)
    {
      OU nodePort = p(partnerNode);
      fY label = origLabel.x;
      double firstX = origLabel.C;
      double firstY = origLabel.h;
      // When label.W holds, the label's C and h are used unchanged.
      if (label.W)
      {
        return new Yp(firstX, firstY);
      }
      else
      {
        if (nodePort == OU.y || nodePort == OU.K)
        {
          firstX += Ybi.FSm.h(0.0, label.T, 135, 245);
        }
        else if (nodePort == OU.R)
        {
          firstY += Ybi.FSm.h(0.0, label.T, 191, 205);
        }
        else if (nodePort == OU.I)
        {
          firstY += Ybi.FSm.h(0.0, label.T, 191, 205);
        }
      }
      return new Yp(firstX, firstY);
    }

    private void Yq(iW origLabel, RL partnerEdge)
    {
      Yh partnerNode = l(partnerEdge);
      double nodeX = T.lY(partnerNode).D;
      double nodeY = T.lY(partnerNode).i;
      fY label = origLabel.x;
      int dir = YY(partnerNode, label);
      double width = origLabel.C;
      double height = origLabel.h;
      double edgeX = T.u(partnerEdge);
      double edgeY = T.e(partnerEdge);
      double margin = Ybi.FSm.h(0.0, label.T, 280, 362);
      // dir picks the side: 1 and 0 set y below or above the node point, 2 and 3 set x right or
      // left of it; other values keep the edge coordinates. Example: nodeX 50, margin 4, width 20
      // with dir 3 gives edgeX 26.
      switch (dir)
      {
        case 1:
          edgeY = nodeY + margin;
          break;
        case 3:
          edgeX = nodeX - margin - width;
          break;
        case 0:
          edgeY = nodeY - margin - height;
          break;
        case 2:
          edgeX = nodeX + margin;
          break;
      }
      // The stored position is the label's centre, half its size past the corner computed above.
      Yb labelPos = new Yb(edgeX + width*0.5, edgeY + height*0.5);
      origLabel.R.p = labelPos;
    }

    public virtual void t()
    {
      // Without U nothing is done; otherwise every label from bng is passed to U.X.
      if (U != null)
      {
        Rk ce = ((RE) bng).y();
        while (ce.H)
        {
          iW jw = (iW) ce.M();
          U.X(T, jw);
        }
      }
    }

    public virtual void sP(Yh[] injPort, Yh corr)
    {
      Rt result = null;
      for (int i = 0; i < injPort.Length; i++)
      {
        Rt sl = (Rt) w.j(injPort[i]);
        if (sl == null)
        {
          continue;
        }
        // The first non-null list is reused and the others are appended into it, so that list
        // object changes; if all are null, corr gets null.
        if (result == null)
        {
          result = sl;
        }
        else
        {
          result.x(sl);
        }
      }
      w.j(corr, result);
    }

    public virtual void bR(Yh node, YfR[] outPorts, YfR[] inPorts)
    {
    }

    public virtual void bP(Yh node, YfR[] outPorts, YfR[] inPorts)
    {
    }

    private iW iD(RL edge)
    {
      return (iW) bnc.j(edge);
    }

    public YYb()
    {
      // bng must exist before bD adds labels to it.
      bng = new Rt();
    }

    internal sealed class FIc : IComparer
    {
      public int Compare(Object a, Object b)
      {
        iW fe = (iW) a;
        iW se = (iW) b;
        // Labels sort ascending by the sector position Y gives for their x value; equal positions
        // compare as 0.
        int firstsectorpos = Y(fe.x);
        int secondsectorpos = Y(se.x);
        if (firstsectorpos < secondsectorpos) return -1;
        else if (firstsectorpos > secondsectorpos) return 1;
        return 0;
      }
    }

    internal sealed class FIe : IComparer
    {
      /// <summary>
      /// Item to be compared on.
      /// </summary>
      private Rb g;
      /// <summary>
      /// Sort ascending or descending?
      /// </summary>
      private bool t;

      internal FIe(Rb item, bool descending)
      {
        g = item;
        t = descending;
      }

      public int Compare(Object a, Object b)
      {
        // Both items are measured by g.A; t flips the result so larger values come first.
        double val1 = g.A(a);
        double val2 = g.A(b);
        if (val1 < val2)
        {
          if (t)
            return 1;
          else
            return - 1;
        }
        if (val1 > val2)
        {
          if (t)
            return - 1;
          else
            return 1;
        }
        return 0;
      }
    }
  }
}
