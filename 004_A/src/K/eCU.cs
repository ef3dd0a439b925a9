/*
 * Builds an auxiliary grid graph A from the input graph bze. K gives each original node port nodes
 * and stores them in bzl: four ports when the node model bzf accepts the node through Ec, one port
 * otherwise. R gives each edge its own port node in bzm. The other methods add eCJ records between
 * these nodes into bzg. F(eCJ) and B(eCg, eCg) remap records written against original nodes onto
 * their ports, so K must run before them.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace K
{
  internal sealed partial class eCU
  {
    private static int T;
    private static bool bzd;
    protected Graph bze;
    protected eCg W;
    protected eQW bzf;
    protected Graph A;
    protected JJ V;
    protected eCp bzg;
    protected bool bzh;
    protected int bzj;
    private bool bzk;
    protected BR bzl;
    protected BU bzm;
    protected BU bzn;
    protected BU O;
    protected int bzo;
    protected int bzp;
    protected int bzq;

    /// <summary>
    /// The grid distance is stored before db(nodeModel) runs because models 0 to 2 are built with
    /// it. A distance below 1, or a model code outside 0 to 4, throws ArgumentException. k() and
    /// m() report -1 until bzo and bzp are assigned.
    /// </summary>
    public eCU(eCg graph, short nodeModel, int gridDistance)
    {
      this.bzh = true;
      this.bzo = -1;
      this.bzp = -1;
      this.bze = graph.p();
      this.W = graph;
      this.bzj = gridDistance;
      if (this.bzj < 1)
        throw new ArgumentException("Invalid grid distance !");
      this.bzf = this.db(nodeModel);
      if (this.bzf == null)
        throw new ArgumentException("Invalid node model !");
      this.bzh = this.bzf.a9();
    }

    /// <summary>
    /// Codes 0 to 2 build models that take the grid distance, and codes 3 and 4 build models
    /// without it. Any other code yields null, which the constructor turns into an exception.
    /// </summary>
    protected eQW db(short nodeModel)
    {
      switch (nodeModel)
      {
        case 0:
          return (eQW) new eQS(this.bzj);
        case 1:
          return (eQW) new eQv(this.bzj);
        case 2:
          return (eQW) new eQD(this.bzj);
        case 3:
          return (eQW) new eQO();
        case 4:
          return (eQW) new eQJ();
        default:
          return (eQW) null;
      }
    }

    public static void a(bool enabled)
    {
      if (enabled)
      {
        eCU.T = 1;
        eCU.bzd = true;
      }
      else
      {
        eCU.T = 0;
        eCU.bzd = false;
      }
    }

    public bool i()
    {
      return this.bzk;
    }

    public void b(bool value)
    {
      this.bzk = value;
    }

    public eCp g()
    {
      return this.bzg;
    }

    public eW h()
    {
      return (eW) this.bzi;
    }

    /// <summary>
    /// Copies every record from source into target, remapped by F(eCJ). bzl must already hold a
    /// port holder for every endpoint.
    /// </summary>
    private void B(eCg source, eCg target)
    {
      eX cursor = source.i();
      while (cursor.b)
      {
        target.a(this.F((eCJ) cursor.I));
        cursor.Q();
      }
    }

    /// <summary>
    /// Chooses ports by the record's direction. E runs from the source's XT to the target's Xc, and
    /// V from Xc to XT. L runs from Xk to Xc, and any other direction from Xc to Xk. The two
    /// numbers and the direction are copied unchanged. On a single-port eaU node all four accessors
    /// return the same node, so the choice only matters for four-port nodes.
    /// </summary>
    private eCJ F(eCJ edge)
    {
      BW sourceNode = edge.e();
      BW targetNode = edge.b();
      eCU.eag sourcePorts = (eCU.eag) this.bzl.H((object) sourceNode);
      eCU.eag targetPorts = (eCU.eag) this.bzl.H((object) targetNode);
      eCv ecv = edge.c();
      return ecv == eCv.E ? new eCJ(sourcePorts.XT(), targetPorts.Xc(), edge.d(), edge.a(), ecv) : (ecv == eCv.V ? new eCJ(sourcePorts.Xc(), targetPorts.XT(), edge.d(), edge.a(), ecv) : (ecv == eCv.L ? new eCJ(sourcePorts.Xk(), targetPorts.Xc(), edge.d(), edge.a(), ecv) : new eCJ(sourcePorts.Xc(), targetPorts.Xk(), edge.d(), edge.a(), ecv)));
    }

    protected void U()
    {
      if (this.bzf.XE())
        this.H();
      else
        this.F();
    }

    /// <summary>
    /// For a four-port node, the nodes created first to fourth become Xc, Xk, XL and XT, and each
    /// is marked through bzg.dS. A single-port node gets bzg.bf when W.bA or W.bQ holds, and bzg.bv
    /// when W.bz holds.
    /// </summary>
    private void K()
    {
      Bp bp = this.bze.vS();
      while (bp.b)
      {
        BW node = bp.m;
        if (this.bzf.Ec(node))
        {
          eCU.eaM ports = new eCU.eaM();
          BW first = this.A.D();
          this.bzg.dS(first);
          ports.G(first);
          BW second = this.A.D();
          this.bzg.dS(second);
          ports.j(second);
          BW third = this.A.D();
          this.bzg.dS(third);
          ports.i(third);
          BW fourth = this.A.D();
          this.bzg.dS(fourth);
          ports.p(fourth);
          this.bzl.H((object) node, (object) ports);
        }
        else
        {
          BW single = this.A.D();
          if (this.W.bA(node))
            this.bzg.bf(single);
          if (this.W.bz(node))
            this.bzg.bv(single);
          if (this.W.bQ(node))
            this.bzg.bf(single);
          this.bzl.H((object) node, (object) new eCU.eaU(single));
        }
        bp.Q();
      }
    }

    /// <summary>
    /// Returns null when c.r is 0. The first pass records which directions W.yr yields (they must
    /// lie in 0 to 3) and the smallest one. If several directions occur, the result is the first
    /// minimum-direction edge that follows an edge of another direction. For example, with
    /// directions 2, 0, 0, 1 the first loop stops at the 2 and the second returns the first 0. With
    /// only one direction, the first edge whose W.bf is 4 is returned. These loops never test b and
    /// rely on hf to keep yielding edges.
    /// </summary>
    protected BM db(BW c)
    {
      if (c.r == (byte) 0)
        return (BM) null;
      short[] numArray = new short[4];
      int minDirection = 4;
      BM edge = (BM) null;
      Ba pending1 = c.Fa();
      while (pending1.b)
      {
        edge = (BM) pending1.t;
        int direction = this.W.yr(edge);
        numArray[direction] = (short) 1;
        if (direction < minDirection)
          minDirection = direction;
        pending1.Q();
      }
      bool searching = true;
      if (numArray[0] + numArray[1] + numArray[2] + numArray[3] != 1)
      {
        Ba pending2 = c.Fa();
        while (searching)
        {
          edge = (BM) pending2.t;
          if (this.W.yr(edge) != minDirection)
            searching = false;
          pending2.hf();
        }
        searching = true;
        while (searching)
        {
          edge = (BM) pending2.t;
          if (this.W.yr(edge) == minDirection)
            searching = false;
          pending2.hf();
        }
        return edge;
      }
      Ba pending3 = c.Fa();
      while (searching)
      {
        edge = (BM) pending3.t;
        if (this.W.bf(edge) == 4)
          searching = false;
        pending3.hf();
      }
      return edge;
    }

    /// <summary>
    /// Adds two arcs in A: source to target with eCv.G(side).c(), and target to source with
    /// eCv.G(side).h(). Both get the same weight and cost, and the reverse arc is returned. When
    /// eBh.u holds for source and target, nothing is added and null is returned.
    /// </summary>
    private BM p(
      BW node,
      BW source,
      BW target,
      int side,
      double weight,
      int cost)
    {
      if (eBh.u<object, object>((object) source, (object) target, 359, 'ī'))
        return (BM) null;
      eCv ecv1 = eCv.G(side).c();
      eCv ecv2 = eCv.G(side).h();
      BM bm1 = (BM) this.A.V(source, target);
      this.bzg.MQ(bm1, Uh.K<object>((object) ecv1, 'Ǽ', 408));
      this.bzg.MQ(bm1, weight);
      this.bzg.MQ(bm1, cost);
      // The reverse arc is put in front of target's second edge, so right after its first; with
      // only one edge the reference is null and the arc is appended, the same spot. The forward
      // and reverse arcs are linked through MQ(bm1, bm).
      Ba pending = target.Fa();
      BM bm;
      if (pending.b)
      {
        pending.Q();
        BM bm2 = (BM) pending.t;
        bm = (BM) this.A.S(target, bm2, source, (BL) null, BL.m, BL.i);
      }
      else
        bm = (BM) this.A.V(target, source);
      this.bzg.MQ(bm, Uh.K<object>((object) ecv2, 'ł', 294));
      this.bzg.MQ(bm, weight);
      this.bzg.MQ(bm, cost);
      this.bzg.MQ(bm1, bm);
      return bm;
    }

    /// <summary>
    /// For each original node, walks its edges from the one db picks, advancing with W.o().kb. Each
    /// visited edge gets a new port node in bzm, taking as many edges per side as W.dc reports,
    /// sides 0 to 3 in order. The second loop sets each edge's bzn entry to the port node of its
    /// partner W.bv(edge), and the partner's entry to this edge's port node.
    /// </summary>
    private void R()
    {
      Bp bp = this.bze.vS();
      while (bp.b)
      {
        BW bw = bp.m;
        int[] numArray = this.W.dc(bw);
        BM bm = this.db(bw);
        for (int index1 = 0; index1 < 4; ++index1)
        {
          for (int index2 = 0; index2 < numArray[index1]; ++index2)
          {
            BW port = this.U(bm);
            this.bzm.H((object) bm, (object) port);
            bm = this.W.o().kb(bm);
          }
        }
        bp.Q();
      }
      Ba ba = this.bze.vH();
      while (ba.b)
      {
        BM bm1 = (BM) ba.t;
        BM bm2 = this.W.bv(bm1);
        this.bzn.H((object) bm1, this.bzm.H((object) bm2));
        this.bzn.H((object) bm2, this.bzm.H((object) bm1));
        ba.Q();
      }
    }

    /// <summary>
    /// For each four-port node, adds two records from Xc to XL: one with EL and direction L, the
    /// other with Ek and direction E. Both get 0 as second value when ET holds for the node,
    /// otherwise 1.
    /// </summary>
    private void t()
    {
      Bp bp = this.bze.vS();
      while (bp.b)
      {
        BW bw = bp.m;
        if (this.bzf.Ec(bw))
        {
          eCU.eag ports = (eCU.eag) this.bzl.H((object) bw);
          BW bwe1 = ports.Xc();
          BW bwe2 = ports.XL();
          int num = this.bzf.ET(bw) ? 0 : 1;
          eCJ first = new eCJ(bwe1, bwe2, this.bzf.EL(bw), num, eCv.L);
          this.bzg.a(first);
          eCJ edge = new eCJ(bwe1, bwe2, this.bzf.Ek(bw), num, eCv.E);
          this.bzg.a(edge);
        }
        bp.Q();
      }
    }

    /// <summary>
    /// For each cycle from bzg.D(), sets each edge through MI from eCv.G(yr value minus the D() of
    /// the previous edge's direction). The walk starts at the second edge, so the first edge is
    /// handled last, with the final edge as its predecessor. It stops when the cursor returns to
    /// the second edge.
    /// </summary>
    private void y()
    {
      eCk cycles = this.bzg.D();
      while (cycles.b)
      {
        eCZ cycle = cycles.hd();
        Ba edges = cycle.p();
        BM previous = (BM) edges.t;
        edges.Q();
        BM first = (BM) edges.t;
        do
        {
          BM current = (BM) edges.t;
          eCv ecv = this.bzg.yy(previous).d();
          int num = ecv.D();
          int edgeStyle = this.bzg.yr(current);
          this.bzg.MI(current, eCv.G(edgeStyle - num).D());
          previous = current;
          edges.hf();
        }
        while ((object) edges.t != (object) first);
        cycles.Q();
      }
    }

    /// <summary>
    /// For each four-port node and each side where W.dX gives a non-zero triple, lines up G's
    /// before group, the middle edge, then the after group. Consecutive edges' port nodes are then
    /// chained with records whose two numbers are 1. The direction is eCv.p('&gt;') when the side's
    /// g() holds, otherwise eCv.p('_').
    /// </summary>
    private void F()
    {
      BO.b((object) this, 1, (object) "Do not center edges !");
      Bp bp = this.bze.vS();
      while (bp.b)
      {
        BW node = bp.m;
        if (this.bzf.Ec(node))
        {
          int[][] numArray = this.W.dX(node);
          for (int index1 = 0; index1 < 4; ++index1)
          {
            eCv ecv = eCv.G(index1);
            int[] nums = numArray[index1];
            if (nums[0] + nums[1] + nums[2] != 0)
            {
              BD bd1 = new BD();
              BD bd2 = new BD();
              BM middle = this.G(node, ecv, bd1, bd2, nums);
              BD bd3 = new BD();
              bd3.Y((eX) bd1.F());
              bd3.Add(middle);
              bd3.Y((eX) bd2.F());
              char kind = ecv.g() ? '>' : '_';
              BM bm = (BM) null;
              Ba pending = bd3.F();
              while (pending.b)
              {
                BM previous = bm;
                bm = (BM) pending.t;
                if (previous != null)
                {
                  BW bwe1 = (BW) this.bzm.H((object) previous);
                  BW bwe2 = (BW) this.bzm.H((object) bm);
                  eCJ eCj = new eCJ(bwe1, bwe2, 1, 1, eCv.p(kind));
                  this.bzg.a(eCj);
                }
                pending.Q();
              }
            }
          }
        }
        bp.Q();
      }
    }

    /// <summary>
    /// Sorts the edges into segments + 1 buckets. Each edge gets two records from B, plus an offset
    /// in O that is also stored for its partner. With segments 0, every edge falls in the one
    /// bucket at coordinate origin, and the step is (length * spacing - reserve) / (2 * count). For
    /// example, count 3, length 2, spacing 10 and reserve 4 give 16 / 6 ≈ 2.67. That bucket is also
    /// the last, so offsets run -8, -5.33, -2.67, with signs flipped when ascending is false. A
    /// count of 0 returns at once.
    /// </summary>
    private void D(BD edges, eCU.eag ports, int length, int segments, int spacing, int reserve, int origin, bool ascending)
    {
      int count = edges.w;
      if (count == 0)
        return;
      int sign = ascending ? 1 : -1;
      int[] numArray = new int[segments + 1];
      double step = 1.0;
      if (segments > 0)
      {
        int num2 = Bv.Hk(eCR.eaO.G((double) count / (double) segments, 'ˇ', 685));
        int num3 = num2 * segments - count;
        numArray[0] = Bv.Hk(eCR.eaO.G((double) num2 * 0.5, 'Ϋ', 961));
        numArray[segments] = Bv.Hk(pC.O((double) num2 * 0.5, 414, 'ǩ'));
        for (int index = 1; index < segments; ++index)
          numArray[index] = num2;
        for (int index = 0; index < num3; ++index)
          --numArray[index];
        step = (double) spacing / (double) num2;
      }
      else
      {
        numArray[0] = count;
        step = length != 0 ? (double) (length * spacing - reserve) / ((double) count * 2.0) : 0.0;
      }
      Ba pending = edges.F();
      // Bucket i gets coordinate origin + i when ascending, otherwise origin + 2 * segments - i.
      // That coordinate is the source record's length, and length minus it is the target record's
      // length.
      int start = origin + segments;
      for (int index1 = 0; index1 < numArray.Length; ++index1)
      {
        double offset = 0.0;
        if (index1 > 0)
          offset = (double) -Bv.Hk(eCR.eaO.G(((double) numArray[index1] - 1.0) / 2.0, 'ɭ', 519)) * step;
        if (index1 == numArray.Length - 1)
          offset = (double) -numArray[index1] * step;
        for (int index2 = 0; index2 < numArray[index1]; ++index2)
        {
          BM edge = (BM) pending.t;
          int coord = start - sign * (segments - index1);
          this.B(edge, ports, coord, length - coord);
          pending.Q();
          this.O.k((object) edge, (double) sign * offset);
          this.O.k((object) this.W.bv(edge), (double) sign * offset);
          offset += step;
        }
      }
    }

    /// <summary>
    /// Connects the edge's bzm port node to two of the node's ports, chosen by W.yy(edge). k uses
    /// Xc then XT, and L uses Xk then XL, both with direction E. V uses Xc then Xk, and E uses XT
    /// then XL, both with direction L. The tests are not exclusive, so when several hold the last
    /// matching pair is the one added.
    /// </summary>
    private void B(BM edge, eCU.eag ports, int sourceLength, int targetLength)
    {
      eCJ source = (eCJ) null;
      eCJ target = (eCJ) null;
      BW bw = (BW) this.bzm.H((object) edge);
      eCv ecv = this.W.yy(edge);
      if (ecv.dv(eCv.k))
      {
        source = new eCJ(ports.Xc(), bw, sourceLength, 1, eCv.E);
        target = new eCJ(bw, ports.XT(), targetLength, 1, eCv.E);
      }
      if (ecv.dv(eCv.L))
      {
        source = new eCJ(ports.Xk(), bw, sourceLength, 1, eCv.E);
        target = new eCJ(bw, ports.XL(), targetLength, 1, eCv.E);
      }
      if (ecv.dv(eCv.V))
      {
        source = new eCJ(ports.Xc(), bw, sourceLength, 1, eCv.L);
        target = new eCJ(bw, ports.Xk(), targetLength, 1, eCv.L);
      }
      if (ecv.dv(eCv.E))
      {
        source = new eCJ(ports.XT(), bw, sourceLength, 1, eCv.L);
        target = new eCJ(bw, ports.XL(), targetLength, 1, eCv.L);
      }
      this.bzg.a(source);
      this.bzg.a(target);
    }

    /// <summary>
    /// Walks from db's start edge, keeping only edges whose direction matches, until the total of
    /// counts is reached. The first counts[2] edges go to one group, the next becomes the middle
    /// when counts[1] is 1, and the rest go to the other group. For k and E both groups are
    /// reversed and swapped. With no middle edge, one is taken from the larger of before and after,
    /// or from after on a tie. For example, counts {2, 0, 1} in another direction give before one
    /// edge and after two, and the middle comes from after.
    /// </summary>
    protected BM G(BW node, eCv direction, BD before, BD after, int[] counts)
    {
      before.Clear();
      after.Clear();
      BM bm = (BM) null;
      Ba pending = node.U(this.db(node));
      int index = 0;
      int num1 = counts[0] + counts[1] + counts[2];
      if (num1 == 0)
        return (BM) null;
      BD bd1 = new BD();
      BD bd2 = new BD();
      while (index < num1)
      {
        BM bm1 = (BM) pending.t;
        if (this.W.yy(bm1).dv(direction))
        {
          if (index < counts[2])
            bd1.Add(bm1);
          else if (index == counts[2] && counts[1] == 1)
            bm = bm1;
          else
            bd2.Add(bm1);
          ++index;
        }
        pending.hf();
      }
      if (direction.dv(eCv.k) || direction.dv(eCv.E))
      {
        bd1.O();
        bd2.O();
        before.Y((eX) bd2.F());
        after.Y((eX) bd1.F());
      }
      else
      {
        before.Y((eX) bd1.F());
        after.Y((eX) bd2.F());
      }
      if (bm == null)
      {
        if (before.w > after.w)
        {
          bm = before.t();
          before.HV(((eW) before).q);
        }
        else
        {
          bm = after.U();
          after.HV(((eW) after).T);
        }
      }
      return bm;
    }

    public int k()
    {
      return this.bzo;
    }

    public int m()
    {
      return this.bzp;
    }

    public int l()
    {
      return this.bzq;
    }

    static eCU()
    {
    }

    /// <summary>
    /// Port holder for a four-port node. Each setter fills the slot one accessor reads: G feeds Xc,
    /// p feeds XT, i feeds XL and j feeds Xk.
    /// </summary>
    internal sealed class eaM : eCU.eag
    {
      internal BW I;
      internal BW e;
      internal BW B;
      internal BW C;

      internal void G(BW node)
      {
        this.I = node;
      }

      internal void p(BW node)
      {
        this.e = node;
      }

      internal void i(BW node)
      {
        this.B = node;
      }

      internal void j(BW node)
      {
        this.C = node;
      }

      public BW Xc()
      {
        return this.I;
      }

      public BW XT()
      {
        return this.e;
      }

      public BW XL()
      {
        return this.B;
      }

      public BW Xk()
      {
        return this.C;
      }

      public eaM()
      {
      }
    }

    /// <summary>
    /// Port holder for a single-port node: every accessor returns the same node.
    /// </summary>
    internal sealed class eaU : eCU.eag
    {
      internal BW I;

      internal eaU(BW node)
      {
        this.I = node;
      }

      public BW Xc()
      {
        return this.I;
      }

      public BW XT()
      {
        return this.I;
      }

      public BW XL()
      {
        return this.I;
      }

      public BW Xk()
      {
        return this.I;
      }
    }

    internal interface eag
    {
      BW Xc();

      BW XT();

      BW XL();

      BW Xk();
    }
  }
}
