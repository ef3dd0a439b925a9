/*
 * Arranges a tree in two recursive passes. RG rejects a non-tree with
 * InvalidGraphStructureException, takes the root from YYi and creates the node map S. PV fills an
 * FPz per node bottom-up with its subtree's size. PX then walks top-down, placing each child at
 * the arrangement corner plus its FPz offset, and routes the edge through p. S must be filled
 * before PX reads it and is released with kv before the edges from ER.yw go through Lp.g and kH.
 * Placement, routing and ratio come per node from data providers, falling back to H, t and K.
 */
using System;
 
namespace b {
  
  public partial class Yqj : tL {
    
    public static readonly object blj = "y.layout.tree.ARTreeLayouter.RATIO";
    public static readonly object blk = "y.layout.tree.ARTreeLayouter.ROOT_PLACEMENT";
    public static readonly object W = "y.layout.tree.ARTreeLayouter.PLACEMENT_TOP";
    public static readonly object L = "y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER";
    public static readonly object J = "y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER_SIDE";
    public static readonly object x = "y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER_TOP";
    public static readonly object I = "y.layout.tree.ARTreeLayouter.ROUTING_POLICY";
    public static readonly object bll = "y.layout.tree.ARTreeLayouter.ROUTING_HORIZONTAL";
    public static readonly object blm = "y.layout.tree.ARTreeLayouter.ROUTING_VERTICAL";
 
 
    
    private double bln = 10.0;
 
 
    
    /// <summary>
    /// Gap above the children, used instead of 2 * y when a node has at most one child and routing
    /// is not bll.
    /// </summary>
    private double blo = 10.0;
 
 
    
    /// <summary>
    /// Inset of the edge start from the parent's top or left side in corner placement.
    /// </summary>
    private double blp = 5.0;
 
 
    
    /// <summary>
    /// Default ratio handed to m when the blj provider gives no IConvertible value for a node.
    /// </summary>
    private double blq = 1.41;
 
 
    /// <summary>
    /// Spacing around arrangements and edge bends: most gaps are 2 * y, and bends sit y away from
    /// nodes.
    /// </summary>
    private double y = 20.0;

    private Rb S;
    private YYi P;
    protected RW w;
    
    private object n;
    private object o;
    
    internal sealed class FPz
    {
      internal double I;
      
      internal double k;
      
      internal double H;
      
      internal double U;
      
      internal Yp R;
      
      internal int bls;
      
      internal bool G;
    }
    
    /// <summary>
    /// Defaults to corner placement (L) and bll routing; if h is a tz, its q flag is cleared.
    /// </summary>
    public Yqj() {
      this.n = Yqj.L;
      this.o = Yqj.bll;
      LO layouter = this.h;
      if (layouter is tz) {
        ((tz) layouter).q = false;
      }
    }
    
    public virtual double Q {
      set { this.bln = value; }
      get { return this.bln; }
    }
    
    public virtual double G {
      set { this.blo = value; }
      get { return this.blo; }
    }
    
    public override void RG(RW graph) {
      if (!ER.ye(graph)) {
        throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
      }
      Lp.t(graph);
      this.w = graph;
      RU hiddenEdges = ER.yw(graph);
      this.P = new YYi(graph);
      RL root = this.P.b();
      this.S = graph.fY();
      // PV must finish for the whole tree first, since PX reads each child's FPz.
      this.PV(root);
      this.PX(root);
      graph.kv(this.S);
      while (!hiddenEdges.l) {
        Yh edge = hiddenEdges.e();
        Lp.g(graph.yj(edge));
        graph.kH(edge);
      }
      Lp.FL(graph);
    }
    
    public override bool RO(RW graph) {
      return ER.ye(graph);
    }
    
    /// <summary>
    /// A missing provider or a non-IConvertible value yields K; convertible values go through RO.Q.
    /// </summary>
    protected virtual double u(RL node) {
      Yx provider = this.w.yT(Yqj.blj);
      if (provider != null) {
        object value = provider.j(node);
        if (value is IConvertible) {
          return global::b.RO.Q((IConvertible) value);
        }
      }
      return this.K;
    }
    
    /// <summary>
    /// Leaves keep their own ll-by-lT size. Children are visited before m is called, so their FPz
    /// entries exist when the arrangement is built.
    /// </summary>
    private Yqj.FPz PV(RL node) {
      Yqj.FPz info = new Yqj.FPz();
      this.S.j(node, info);
      if (this.P.SF(node)) {
        info.I = this.w.ll(node);
        info.k = this.w.lT(node);
        return info;
      }
      object placement = this.Pl(node);
      object routing = this.PY(node);
      RR children = node.yX();
      while (children.h) {
        RL child = children.d;
        info.bls++;
        this.PV(child);
        children.G();
      }
      Yp arrangement = this.m(node, this.u(node));
      // Top placement puts the arrangement 2 * y below the node and takes the wider of node and
      // arrangement.
      if (Yqj.W.Equals(placement)) {
        info.k = this.w.lT(node) + 2.0 * this.y + arrangement.T;
        info.I = System.Math.Max(this.w.ll(node), arrangement.U);
      } else {
        double width = this.w.ll(node);
        double height = this.w.lT(node);
        // Corner placement compares the area of both shapes. For example, with a 30x20 node, y =
        // 20 and a 100x50 arrangement, stacking gives max(30,140)*(20+50+40) = 15400 and placing
        // beside gives (30+40+100)*max(20,90) = 15300.
        double stackedArea = System.Math.Max(width, arrangement.U + 2.0 * this.y) * (height + arrangement.T + 2.0 * this.y);
        double besideArea = (width + 2.0 * this.y + arrangement.U) * System.Math.Max(height, arrangement.T + 2.0 * this.y);
        double totalHeight;
        // Several children, or bll routing, need 2 * y above the arrangement; a single child with
        // other routing uses blo.
        if (info.bls > 1 || Yqj.bll.Equals(routing)) {
          totalHeight = 2.0 * this.y + arrangement.T;
        } else {
          totalHeight = this.blo + arrangement.T;
        }
        // L chooses beside unless stacking is strictly smaller, so the areas above give beside. J
        // always places beside, and any other value stacks.
        bool beside = Yqj.L.Equals(placement) ? !(stackedArea < besideArea) : Yqj.J.Equals(placement);
        double totalWidth;
        if (beside) {
          info.G = true;
          totalHeight = System.Math.Max(totalHeight, height);
          totalWidth = width + arrangement.U + 2.0 * this.y;
        } else {
          totalHeight += height;
          // A node wider than y lets the arrangement start 2 * y from its left; otherwise it
          // starts y past the node's right side. With y = 20, a 10-wide node and a 100-wide
          // arrangement give max(10, 130) = 130.
          if (this.y < width) {
            totalWidth = System.Math.Max(width, arrangement.U + 2.0 * this.y);
          } else {
            totalWidth = System.Math.Max(width, arrangement.U + this.y + width);
          }
        }
        info.I = totalWidth;
        info.k = totalHeight;
      }
      info.R = arrangement;
      return info;
    }
    
    /// <summary>
    /// Sorts the node's edges with blr when one is set, then returns its children.
    /// </summary>
    protected virtual RR PF(RL node) {
      if (this.blr != null) {
        node.ee(this.blr);
      }
      return node.yX();
    }

    internal System.Collections.IComparer blr;
    
    public virtual System.Collections.IComparer NodeComparer {
      get { return this.blr; }
      set { this.blr = value; }
    }
    
    /// <summary>
    /// Computes the top-left corner of the children's arrangement from the stored FPz, then places
    /// each child and routes its edge.
    /// </summary>
    private void PX(RL node) {
      Yqj.FPz info = (Yqj.FPz) this.S.j(node);
      object placement = this.Pl(node);
      object routing = this.PY(node);
      double left;
      double top;
      if (Yqj.W.Equals(placement)) {
        top = this.w.e(node) + this.w.lT(node) + 2.0 * this.y;
        // Centres the arrangement on l(node) by starting it half its width to the left.
        left = this.w.l(node) - info.R.U / 2.0;
      } else {
        double width = this.w.ll(node);
        bool horizontalRouting = info.bls > 1 || Yqj.bll.Equals(routing);
        if (info.G) {
          if (horizontalRouting) {
            top = this.w.e(node) + 2.0 * this.y;
          } else {
            top = this.w.e(node) + this.blo;
          }
          left = this.w.u(node) + width + 2.0 * this.y;
        } else {
          if (horizontalRouting) {
            top = this.w.e(node) + this.w.lT(node) + 2.0 * this.y;
          } else {
            top = this.w.e(node) + this.w.lT(node) + this.blo;
          }
          if (this.y < width) {
            left = this.w.u(node) + 2.0 * this.y;
          } else {
            left = this.w.u(node) + this.y + width;
          }
        }
      }
      Rq edges = node.yI();
      while (edges.h) {
        Yh edge = edges.S;
        RL child = edge.e;
        Yqj.FPz childInfo = (Yqj.FPz) this.S.j(child);
        // The child is moved before the recursion, because PX on it positions grandchildren from
        // the child's own coordinates.
        this.w.F(child, left + childInfo.H, top + childInfo.U);
        if (!this.P.SF(child)) {
          this.PX(child);
        }
        LV path = this.w.yj(edge);
        // Resets the bends so p builds the route from an empty path.
        path.bW();
        this.p(path, node, child, placement, routing);
        edges.G();
      }
    }
    
    /// <summary>
    /// In top placement the route starts y below the parent. With bll it drops to y above the child
    /// and turns across to l(child); otherwise it runs sideways to a column y beside the child and
    /// then to Q(child).
    /// </summary>
    protected virtual void p(LV path, RL parent, RL child, object placement, object routing) {
      Yqj.FPz info = (Yqj.FPz) this.S.j(parent);
      double width = this.w.ll(parent);
      double height = this.w.lT(parent);
      double startX;
      double startY;
      if (Yqj.W.Equals(placement)) {
        startX = this.w.l(parent);
        startY = this.w.e(parent) + height + this.y;
        path.yx(startX, startY);
        if (Yqj.bll.Equals(routing)) {
          double bendY = this.w.e(child) - this.y;
          path.yx(startX, bendY);
          path.yx(this.w.l(child), bendY);
          return;
        }
        double sideX;
        // A child whose l lies left of the start gets the column y to its right, otherwise y to
        // its left.
        if (this.w.l(child) < startX) {
          sideX = this.w.u(child) + this.w.ll(child) + this.y;
        } else {
          sideX = this.w.u(child) - this.y;
        }
        path.yx(sideX, startY);
        path.yx(sideX, this.w.Q(child));
        return;
      }
      if (info.G) {
        // The offset sits blp below the top, matching startY: for a 40-high parent and blp 5 it is
        // (0, -15).
        path.H = new Yb(0.0, -height / 2.0 + this.blp);
        startX = this.w.u(parent) + width + this.y;
        startY = this.w.e(parent) + this.blp;
      } else {
        path.H = new Yb(-width / 2.0 + this.blp, 0.0);
        startX = this.w.u(parent) + this.blp;
        startY = this.w.e(parent) + height + this.y;
      }
      path.yx(startX, startY);
      // bll drops to y above the child before turning; other routing turns first at the column y
      // left of the child.
      if (Yqj.bll.Equals(routing)) {
        double bendY = this.w.e(child) - this.y;
        path.yx(startX, bendY);
        path.yx(this.w.l(child), bendY);
      } else {
        double bendX = this.w.u(child) - this.y;
        path.yx(bendX, startY);
        path.yx(bendX, this.w.Q(child));
      }
    }
    
    /// <summary>
    /// A missing provider or null value yields t.
    /// </summary>
    protected virtual object PY(object node) {
      Yx provider = this.w.yT(Yqj.I);
      if (provider != null) {
        object value = provider.j(node);
        if (value != null) {
          return value;
        }
      }
      return this.t;
    }
    
    protected virtual object Pl(object node) {
      Yx provider = this.w.yT(Yqj.blk);
      if (provider != null) {
        object value = provider.j(node);
        if (value != null) {
          return value;
        }
      }
      return this.H;
    }
    
    
    public virtual double K {
      set { this.blq = value; }
      get { return this.blq; }
    }
    
    public virtual object H {
      set { this.n = value; }
      get { return this.n; }
    }
    
    public virtual object t {
      set { this.o = value; }
      get { return this.o; }

    }
    
    public virtual double a {
      set { this.y = value; }
      get { return this.y; }
    }
  }
}
