/*
 * Lets callers give nodes minimum margins on four sides, rounded to the grid, and keeps them per
 * node in a map registered on the graph under key r. After layout, c puts back each constrained
 * node's earlier graph.w value, shifts the node by its right and bottom margins, and moves its
 * edge end points outward. Call y for each node during setup, then call c once. c snapshots every
 * edge's end directions and points before any node moves, applies the constraints, and then
 * releases all the maps.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
  internal sealed partial class KXn
  {
    private sv graph;

    private int gridSize;

    /// <summary>
    /// The key under which the constructor registers nodeData and under which ReleaseMaps removes
    /// it.
    /// </summary>
    public static readonly string r = "MIN_DIST_DP_KEY";

    private si nodeData;

    /// <summary>
    /// Snapshots filled in c before any constraint is applied, so each F reads end points as they
    /// stood after layout.
    /// </summary>
    private sp sourceDirections;

    private sp targetDirections;

    private sp sourcePoints;

    private sp targetPoints;

    public KXn(sv graph, int gridSize)
    {
      this.graph = graph;
      this.gridSize = gridSize;
      this.sourceDirections = graph.Jq();
      this.targetDirections = graph.Jq();
      this.sourcePoints = graph.Jq();
      this.targetPoints = graph.Jq();
      this.nodeData = graph.Jh();
      graph.S(KXn.r, this.nodeData);
    }

    public KXn.OSV y(sH node, double bottom, double top, double right, double left)
    {
      // The constructor always assigns nodeData, so this returns early only if Jh gave null.
      if (this.nodeData == null) return null;
      KXn.OSV constraint = new KXn.OSV(this, node, bottom, top, right, left);
      this.nodeData.V(node, constraint);
      // The OSV constructor has already read graph.w for the node, before g() is applied to it
      // here through graph.c.
      this.graph.c(node, constraint.g());
      return constraint;
    }

    /// <summary>
    /// Maps from Jq go back through Of and the Jh map through OJ. nodeData keeps its reference
    /// afterwards, so y and c must not run after this.
    /// </summary>
    private void ReleaseMaps()
    {
      this.graph.Of(this.sourceDirections);
      this.graph.Of(this.targetDirections);
      this.graph.Of(this.sourcePoints);
      this.graph.Of(this.targetPoints);
      this.graph.Op(KXn.r);
      this.graph.OJ(this.nodeData);
    }

    private KwM GetDirection(Kz edge, bool atSource)
    {
      KY points = this.graph.tV(edge);
      if (!atSource)
      {
        // The direction comes from the first two points read; for the target end, points.D() is
        // called before reading them.
        points.D();
      }
      Ki first = (Ki)points.m();
      Ki second = (Ki)points.m();
      // Compares the first coordinate, then the second. Points (0,0) then (10,0) give KwM.W, and
      // (0,5) then (0,0) give KwM.n.
      if (first.w != second.w)
      {
        if (first.w < second.w) return KwM.W;
        return KwM.j;
      }
      if (first.u < second.u) return KwM.U;
      return KwM.n;
    }

    public void c()
    {
      if (this.nodeData == null) return;
      sK edges = this.graph.A();
      while (edges.W)
      {
        Kz edge = edges.D;
        this.sourceDirections.V(edge, this.GetDirection(edge, true));
        this.targetDirections.V(edge, this.GetDirection(edge, false));
        this.sourcePoints.V(edge, this.graph.tD(edge));
        this.targetPoints.V(edge, this.graph.ti(edge));
        edges.V();
      }
      sc nodes = this.graph.S();
      while (nodes.W)
      {
        sH node = nodes.I;
        KXn.OSV constraint = (KXn.OSV)this.nodeData.D(node);
        if (constraint != null)
        {
          constraint.F();
        }
        nodes.V();
      }
      this.ReleaseMaps();
    }

    public sealed partial class OSV
    {
      private sH node;

      /// <summary>
      /// Indices 0 to 3 hold bottom, top, right and left, returned by a, h, c and b.
      /// </summary>
      private int[] margins;

      private KQ originalSize;

      private readonly KXn owner;

      public OSV(KXn owner, sH node, double bottom, double top, double right, double left)
      {
        this.owner = owner;
        this.node = node;
        this.margins = new int[4];
        int bottomDistance = Hz.Xf.f(0, sf.Ce(Kw.O(bottom, 949, 989)), 707, 736);
        int topDistance = Hz.Xf.f(0, sf.Ce(Kw.O(top, 186, 210)), 533, 566);
        int rightDistance = Hz.Xf.f(0, sf.Ce(Kw.O(right, 515, 619)), 327, 356);
        int leftDistance = Hz.Xf.f(0, sf.Ce(Kw.O(left, 531, 635)), 183, 148);
        // Each distance is rounded up to a multiple of gridSize.
        int bottomExtra = bottomDistance % this.owner.gridSize == 0 ? 0 : this.owner.gridSize - bottomDistance % this.owner.gridSize;
        int topExtra = topDistance % this.owner.gridSize == 0 ? 0 : this.owner.gridSize - topDistance % this.owner.gridSize;
        // If the vertical total is an odd number of cells, one more cell goes to the side with the
        // smaller extra, with bottom winning ties. With gridSize 10, bottom 12 and top 5 give
        // extras 8 and 5, a total of 30, which is 3 cells. Top therefore gets 10 more, and both
        // margins become 20.
        if ((bottomDistance + bottomExtra + topDistance + topExtra) / this.owner.gridSize % 2 == 1)
        {
          if (bottomExtra <= topExtra)
          {
            bottomExtra += this.owner.gridSize;
          }
          else
          {
            topExtra += this.owner.gridSize;
          }
        }
        int rightExtra = rightDistance % this.owner.gridSize == 0 ? 0 : this.owner.gridSize - rightDistance % this.owner.gridSize;
        int leftExtra = leftDistance % this.owner.gridSize == 0 ? 0 : this.owner.gridSize - leftDistance % this.owner.gridSize;
        // The same parity rule applies horizontally, with right winning ties.
        if ((rightDistance + rightExtra + leftDistance + leftExtra) / this.owner.gridSize % 2 == 1)
        {
          if (rightExtra <= leftExtra)
          {
            rightExtra += this.owner.gridSize;
          }
          else
          {
            leftExtra += this.owner.gridSize;
          }
        }
        this.margins[0] = bottomDistance + bottomExtra;
        this.margins[1] = topDistance + topExtra;
        this.margins[2] = rightDistance + rightExtra;
        this.margins[3] = leftDistance + leftExtra;
        // Read here, before y applies g() to the node, so that F can put this value back.
        this.originalSize = this.owner.graph.w(node);
      }

      [System.Runtime.CompilerServices.SpecialName]
      public int a()
      {
        return this.margins[0];
      }

      [System.Runtime.CompilerServices.SpecialName]
      public int h()
      {
        return this.margins[1];
      }

      [System.Runtime.CompilerServices.SpecialName]
      public int c()
      {
        return this.margins[2];
      }

      [System.Runtime.CompilerServices.SpecialName]
      public int b()
      {
        return this.margins[3];
      }

      public void F()
      {
        // A node whose margins are all 0 is left as laid out.
        if (!this.r()) return;
        // The corner is read before the earlier value is put back. It is then shifted by the right
        // margin on the first coordinate and by the bottom margin on the second.
        Ki corner = this.owner.graph.o(this.node);
        Ki shifted = new Ki(corner.w + this.c(), corner.u + this.a());
        this.owner.graph.c(this.node, this.originalSize);
        this.owner.graph.D(this.node, shifted);
        sK outEdges = this.node.JJ();
        while (outEdges.W)
        {
          Kz edge = outEdges.D;
          Ki point = (Ki)this.owner.sourcePoints.D(edge);
          KwM direction = (KwM)this.owner.sourceDirections.D(edge);
          // Each outgoing edge's saved source point moves by the margin matching its saved
          // direction: KwM.n adds the bottom margin, KwM.U subtracts the top, KwM.j adds the right
          // and KwM.W subtracts the left.
          if (direction.im(KwM.n))
          {
            this.owner.graph.B(edge, new Ki(point.w, point.u + this.a()));
          }
          else if (direction.im(KwM.U))
          {
            this.owner.graph.B(edge, new Ki(point.w, point.u - this.h()));
          }
          else if (direction.im(KwM.j))
          {
            this.owner.graph.B(edge, new Ki(point.w + this.c(), point.u));
          }
          else if (direction.im(KwM.W))
          {
            this.owner.graph.B(edge, new Ki(point.w - this.b(), point.u));
          }
          outEdges.V();
        }
        sK inEdges = this.node.Jl();
        while (inEdges.W)
        {
          Kz edge = inEdges.D;
          Ki point = (Ki)this.owner.targetPoints.D(edge);
          KwM direction = (KwM)this.owner.targetDirections.D(edge);
          // Incoming edges get the same shift at their saved target points, set through N instead
          // of B.
          if (direction.im(KwM.n))
          {
            this.owner.graph.N(edge, new Ki(point.w, point.u + this.a()));
          }
          else if (direction.im(KwM.U))
          {
            this.owner.graph.N(edge, new Ki(point.w, point.u - this.h()));
          }
          else if (direction.im(KwM.j))
          {
            this.owner.graph.N(edge, new Ki(point.w + this.c(), point.u));
          }
          else if (direction.im(KwM.W))
          {
            this.owner.graph.N(edge, new Ki(point.w - this.b(), point.u));
          }
          inEdges.V();
        }
      }

      [System.Runtime.CompilerServices.SpecialName]
      public KQ d()
      {
        return this.originalSize;
      }

      public bool r()
      {
        for (int index = 0; index < this.margins.Length; index++)
        {
          if (this.margins[index] > 0)
          {
            return true;
          }
        }
        return false;
      }
    }
  }
}
