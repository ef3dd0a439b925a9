/*
 * Sets up a group-aware force layout and a wrapper that runs it. Keo.VV registers three OXY stage
 * hooks and adds two forces: OXK pulls nodes toward their parent group, and OXS acts on the group
 * tree. OXY keeps that tree in V: OXw builds it, OXb and OXS read it, and OXh calls B on it and
 * clears it. OXT pushes unrelated nodes apart and OXM attracts nodes along edges. KeJ drives a KHv
 * engine: it prepares the strategy and an optional graph listener before a run, then undoes both
 * afterwards, and it can also run on its own thread or copy results back to the graph.
 */
using System;
using System.Threading;
using System.Xml;
using zaldaNia.jalsaTro.Algorithms;

namespace W
{

internal sealed partial class Keo : KiM
{
  /// <summary>
  /// After the base setup this turns off config.n and registers the three OXY hooks through b, c
  /// and P. It then adds two KiB-wrapped forces, each with KiB.W, 0 and 200. The OXS comes from the
  /// same OXY instance as the hooks, so it sees the tree that OXw stores in V.
  /// </summary>
  public override void VV(KiY config)
  {
    base.VV(config);

    config.n = false;

    OXY stages = new OXY();
    config.b(stages.a());

    config.c(stages.d());

    config.P(stages.b());

    config.a((Kir) new KiB(new OXK(), KiB.W, 0, 200));

    config.a((Kir) new KiB(stages.c(), KiB.W, 0, 200));
  }

  /// <summary>
  /// cv and cw cast J.d() to OXM, so J.d() must yield an OXM like the one made here, or the cast
  /// throws InvalidCastException.
  /// </summary>
  internal override Kir Yi()
  {
    return new OXM();
  }

  /// <summary>
  /// ct and cu depend on R.d() being an OXT in the same way that cv and cw depend on J.d().
  /// </summary>
  internal override Kir Yk()
  {
    return new OXT();
  }

  public override int ct()
  {
    return ((OXT) R.d()).a();
  }

  public override void cu(int value)
  {
    ((OXT) R.d()).a(value);
  }

  public override int cv()
  {
    return ((OXM) J.d()).a();
  }

  public override void cw(int value)
  {
    ((OXM) J.d()).a(value);
  }

  /// <summary>
  /// From state 4, round is reset and state becomes 0, since offsets[370] minus itself is zero. If
  /// (second ^ first) - 66, XORed with round (0 on this pass), is zero, InnerText is read. State 9
  /// then sets parity to 1806, and 1806*1806+1806 is even, so state 7 returns the text. Other paths
  /// take their next state from the byte tables.
  /// </summary>
  internal static string w<T>(T node, int first, int second)
         where T : XmlNode
  {
    IComparable text = default;
    int parity = default;
    int round = 0;
    int state = 4;
    byte[] table = lH.oz; int[] offsets = Kip.oo; byte[] choices = KM.OX.cy; byte[] jumps = KMs.OSR.oB;
    while (true)
    {
      switch (state)
      {
        case 4:
          round = 0;
          state = offsets[370] - offsets[370];
          break;
        case 0:
        case 3:
        case 5:
          state = ((second ^ first) - 66 ^ round) == 0 ? 1 : choices[152];
          break;
        case 1:
        case 6:
        case 11:
          text = node.InnerText;
          state = 9;
          break;
        case 8:
          text = null;
          state = jumps[60];
          break;
        case 9:
          round++;
          parity = 1806;
          state = (parity * parity + parity) % 2 == 0 ? 7 : table[189] - 28;
          break;
        case 2:
          state = (parity * parity + parity) % 2 == 0 ? 7 : table[189] - 28;
          break;
        case 7:
          return (string) text;
        default:
          state = table[87];
          break;
      }
    }
  }

  public Keo()
  {
  }

  internal sealed partial class OXY
  {
    /// <summary>
    /// V is null when no run has built a tree, when wT.I rejected the graph, or after OXh released
    /// it. Every reader must handle null.
    /// </summary>
    internal wT V;
    internal KiK O;
    internal KiK C;
    internal Kir I;

    public OXY()
    {
      O = new OXb(this);
      C = new OXw(this);
      I = new OXS(this);
    }

    public KiK d()
    {
      return O;
    }

    public KiK a()
    {
      return C;
    }

    public Kir c()
    {
      return I;
    }

    /// <summary>
    /// Unlike d, a and c, this makes a new OXh on each call. It still binds it to the same shared
    /// state.
    /// </summary>
    public KiK b()
    {
      return new OXh(this);
    }

    private sealed class OXh : KiK
    {
      private readonly OXY owner;

      public OXh(OXY owner)
      {
        this.owner = owner;
      }

      /// <summary>
      /// Calls B on the stored tree and then drops it. Until OXw builds a new one, OXS and OXb skip
      /// all group work. The null check makes a repeated call do nothing.
      /// </summary>
      public void Xn(Kis layout, Kic info)
      {
        if (owner.V != null)
        {
          owner.V.B();
          owner.V = null;
        }
      }
    }

    internal sealed class OXS : Kir
    {
      private readonly OXY owner;

      internal OXS(OXY owner)
      {
        this.owner = owner;
      }

      /// <summary>
      /// For a node that the tree marks as a group, this adds one vector toward each child listed
      /// by tree.N. exponent is fixed at 1, so factor is 1/radius. Example: radius 20 and a child
      /// offset of (10,0,0) add (0.5,0,0) through pa.
      /// </summary>
      public KiH pp(Kie node, Kis layout, Kiw force)
      {
        wT tree = owner.V; sH graphNode = node.h8();

        // With no tree, or a node that is not a group, the incoming force is returned unchanged.
        if (tree != null && tree.t(graphNode))
        {
          KiH position = node.h0();
          KHB infos = layout.d();
          double radius = node.ia();

          for (Kw cell = tree.N(graphNode).y; cell != null; cell = cell.i())
          {
            sH child = (sH) cell.w;
            Kie childInfo = infos.bm(child);
            KiH childPosition = childInfo.h0();
            double dx = childPosition.ex() - position.ex();
            double dy = childPosition.ez() - position.ez();
            double dz = childPosition.e1() - position.e1();
            double distance = KlY.W(dx * dx + dy * dy + dz * dz, 179, 222);

            // A child at almost the same position has no usable direction, so it adds nothing.
            if (distance < 0.001)
            {
              continue;
            }
            int exponent = 1;

            // A zero radius becomes 0.001 so the division stays finite. The new value holds for
            // the rest of the loop.
            if (radius == 0)
            {
              radius = 0.001;
            }
            double factor;

            switch (exponent)
            {
              case 1:
                factor = 1 / radius;

                break;
              case 2:
                factor = distance / (radius * radius);

                break;
              default:
                factor = KHT.A(distance / radius, exponent) / distance;

                break;
            }
            force.pa(dx * factor, dy * factor, dz * factor);
          }
        }
        return force;
      }
    }

    internal sealed class OXb : KiK
    {
      private readonly OXY owner;

      internal OXb(OXY owner)
      {
        this.owner = owner;
      }

      /// <summary>
      /// Walks the list in owner.L, skipping non-groups and nodes whose info reports hx(). For each
      /// group it folds every child's coordinates, plus and minus that child's radius, into the six
      /// bounds. It then sets a new value of 0.4 times the old ia() plus 0.6 times the combined
      /// half extent. Example: ia() 100 and half 60 give 40 + 36 = 76.
      /// </summary>
      public void Xn(Kis layout, Kic info)
      {
        wT tree = owner.V;

        if (tree != null)
        {
          for (Kw cell = owner.L.a; cell != null; cell = cell.K())
          {
            sH group = (sH) cell.w;

            if (!tree.t(group) || info.bm(group).hx())
            {
              continue;
            }
            ss children = tree.N(group);
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double minZ = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            double maxZ = double.MinValue;

            // If a group has no children, the bounds keep their starting extremes. half then
            // starts as double.MinValue minus double.MaxValue over two before it is combined.
            for (Kw child = children.y; child != null; child = child.i())
            {
              sH childNode = (sH) child.w;
              Kie childInfo = info.bm(childNode);
              double x = childInfo.h1();
              double y = childInfo.h2();
              double z = childInfo.h3();
              double childRadius = childInfo.ia();
              minX = ni.YK.C(minX, x - childRadius, 943, 952);
              maxX = Qf.aI.m(maxX, x + childRadius, '\u00E5', 139);
              minY = ni.YK.C(minY, y - childRadius, 872, 895);
              maxY = Qf.aI.m(maxY, y + childRadius, '\u00E8', 134);
              minZ = ni.YK.C(minZ, z - childRadius, 946, 933);
              maxZ = Qf.aI.m(maxZ, z + childRadius, '\u0117', 377);
            }
            Kic.OnT groupInfo = info.bO(group);
            double half = (maxX - minX) / 2;
            half = Qf.aI.m(half, (maxY - minY) / 2, '\u008F', 225);
            half = Qf.aI.m(half, (maxZ - minZ) / 2, '\u0082', 236);
            half = Qf.aI.m(50, half, '\u0329', 839);
            groupInfo.a(groupInfo.ia() * 0.4 + half * 0.6);
          }
        }
      }
    }

    internal sealed class OXw : KiK
    {
      private readonly OXY owner;

      internal OXw(OXY owner)
      {
        this.owner = owner;
      }

      /// <summary>
      /// V and L are cleared first, so a graph that wT.I rejects leaves no stale tree from an
      /// earlier run. For an accepted graph, every group node is marked, and every node whose tree
      /// parent is not the root G gets linked to that parent's info. The groups are then sized from
      /// their children.
      /// </summary>
      public void Xn(Kis layout, Kic info)
      {
        owner.V = null;
        owner.L = null;

        sv graph = info.@do();

        if (!wT.I(graph))
        {
          return;
        }
        wT tree = new wT(graph);
        owner.V = tree;
        sc nodes = graph.S();

        while (nodes.W)
        {
          sH node = nodes.I;
          Kic.OnT nodeInfo = info.bO(node);

          if (tree.t(node))
          {
            nodeInfo.a(true);
          }

          // The casts to object force a reference comparison, so no overloaded == on sH is used.
          if ((object) tree.L(node) != (object) tree.G)
          {
            nodeInfo.a(info.bm(tree.L(node)));
          }
          // The cursor is advanced only here, after the node has been fully handled.
          nodes.V();
        }
        owner.L = tree.A(tree.G);
        // baseRadius is the mean of layout.i() and layout.b().
        double baseRadius = layout.i() * 0.5 + layout.b() * 0.5;

        for (Kw cell = owner.L.a; cell != null; cell = cell.K())
        {
          sH group = (sH) cell.w;

          if (!tree.t(group) || info.bm(group).hx())
          {
            continue;
          }
          double area = 0;
          ss children = tree.N(group);
          double minX = double.MaxValue;
          double minY = double.MaxValue;
          double minZ = double.MaxValue;
          double maxX = double.MinValue;
          double maxY = double.MinValue;
          double maxZ = double.MinValue;

          for (Kw child = children.y; child != null; child = child.i())
          {
            sH childNode = (sH) child.w;
            Kie childInfo = info.bm(childNode);
            double size = childInfo.ia();
            // Each child adds 3 times its size squared. Example: two children of size 10 add 600,
            // and 600/(2+1) gives a spread of 200 before KlY.W.
            area += size * size * 3;
            double x = childInfo.h1();
            double y = childInfo.h2();
            double z = childInfo.h3();
            double childRadius = childInfo.ia();
            minX = ni.YK.C(minX, x - childRadius, 917, 898);
            maxX = Qf.aI.m(maxX, x + childRadius, '\u01CC', 418);
            minY = ni.YK.C(minY, y - childRadius, 286, 265);
            maxY = Qf.aI.m(maxY, y + childRadius, '\u0164', 266);
            minZ = ni.YK.C(minZ, z - childRadius, 260, 275);
            maxZ = Qf.aI.m(maxZ, z + childRadius, '\u0011', 127);
          }
          double spread = area / (children.W + 1);
          spread = KlY.W(spread, 8, 101) + baseRadius * 0.9;
          spread *= spread;
          double groupRadius = KlY.W(spread * children.W, 517, 616) * 0.5 + baseRadius;
          Kic.OnT groupInfo = info.bO(group);
          // The group's c value gets 0.9 of the computed radius. Its a value gets the combined
          // half extent directly, with no blending, unlike OXb.
          groupInfo.c(groupRadius * 0.9);
          double half = (maxX - minX) / 2;
          half = Qf.aI.m(half, (maxY - minY) / 2, '\u01AD', 451);
          half = Qf.aI.m(half, (maxZ - minZ) / 2, 'u', 27);
          half = Qf.aI.m(50, half, '\u0215', 635);
          groupInfo.a(half);
        }
      }
    }
  }

  /// <summary>
  /// Pulls a node toward its parent group only once it lies beyond half of the parent's ib(). The
  /// pull's magnitude is excess/halfSize. Example: ib() 100 gives halfSize 50. At distance 80 the
  /// excess is 30, factor is 30/(50*80) = 0.0075, and dx 80 yields 0.6. The force is added through
  /// pG, not pa.
  /// </summary>
  internal sealed class OXK : Kir
  {
    public KiH pp(Kie node, Kis layout, Kiw force)
    {
      Kie parent = node.hy();

      // A node with no parent, or whose parent reports hx(), gets no pull.
      if (parent != null && !parent.hx())
      {
        KiH position = node.h0();
        KiH parentPosition = parent.h0();
        double dx = parentPosition.ex() - position.ex();
        double dy = parentPosition.ez() - position.ez();
        double dz = parentPosition.e1() - position.e1();
        double distance = KlY.W(dx * dx + dy * dy + dz * dz, 164, 201);
        double excess = distance - parent.ib() * 0.5;

        if (excess < 0.001)
        {
          return force;
        }

        double halfSize = parent.ib() * 0.5;
        int exponent = 1;

        if (halfSize == 0)
        {
          halfSize = 0.001;
        }
        double factor;

        switch (exponent)
        {
          case 1:
            factor = excess / (halfSize * distance);

            break;
          case 2:
            factor = excess * excess / (halfSize * halfSize * distance);

            break;
          default:
            factor = KHT.A(excess / halfSize, exponent) / distance;

            break;
        }

        // When the parent's ia() exceeds its ib(), the pull is scaled again by KlY.W of their
        // ratio.
        if (parent.ia() > parent.ib())
        {
          factor *= KlY.W(parent.ia() / parent.ib(), 876, 769);
        }
        force.pG(dx * factor, dy * factor, dz * factor);
      }
      return force;
    }
  }

  /// <summary>
  /// Pushes the node away from every other node. Nodes reporting hx() are skipped, and so is any
  /// pair where one node is a group containing the other. Each call scans all nodes, so one full
  /// pass grows with the square of the node count.
  /// </summary>
  internal sealed class OXT : Kir
  {
    /// <summary>
    /// power picks the falloff. The default of 2 gives a magnitude of strength²/gap².
    /// </summary>
    private int power = 2;

    public int a()
    {
      return power;
    }

    public void a(int value)
    {
      power = value;
    }

    public KiH pp(Kie node, Kis layout, Kiw force)
    {
      sH graphNode = node.h8();
      KiH position = node.h0();
      KHB infos = layout.d();
      double radius = node.ia();

      for (sc nodes = infos.@do().S(); nodes.W; nodes.V())
      {
        sH other = nodes.I;

        if ((object) other == (object) graphNode)
        {
          continue;
        }
        Kie otherInfo = infos.bm(other);

        if (otherInfo.hx())
        {
          continue;
        }
        bool nested = false;

        // When this node is a group, the other node's ancestor chain is walked; if this node
        // appears in it, the pair is nested and gets no push.
        if (node.hz())
        {
          for (Kie ancestor = otherInfo.hy(); ancestor != null; ancestor = ancestor.hy())
          {
            if ((object) ancestor == (object) node)
            {
              nested = true;
              break;
            }
          }
        }

        if (!nested && otherInfo.hz())
        {
          for (Kie ancestor = node.hy(); ancestor != null; ancestor = ancestor.hy())
          {
            if ((object) ancestor == (object) otherInfo)
            {
              nested = true;
              break;
            }
          }
        }

        if (nested)
        {
          continue;
        }
        KiH otherPosition = otherInfo.h0();
        // Offsets run from the other node to this one, so positive factors push apart.
        double dx = position.ex() - otherPosition.ex();
        double dy = position.ez() - otherPosition.ez();
        double dz = position.e1() - otherPosition.e1();
        double distance = KlY.W(dx * dx + dy * dy + dz * dz, 242, 159);

        if (distance == 0)
        {
          continue;
        }
        double otherRadius = otherInfo.ia();
        // gap is the space left between the two spheres, passed with 0.001 to Qf.aI.m so that the
        // divisions below use the result instead of the raw difference.
        double gap = Qf.aI.m(distance - (radius + otherRadius), 0.001, '\u0379', 791);
        double strength = layout.b();
        double factor;

        // Example with strength 10 and gap 5: power 1 gives a magnitude of 2, and power 2 gives 4.
        switch (power)
        {
          case 1:
            factor = strength / (gap * distance);

            break;
          case 2:
            factor = strength * strength / (gap * gap * distance);

            break;
          default:
            factor = KHT.A(strength / gap, power) / distance;

            break;
        }
        force.pa(dx * factor, dy * factor, dz * factor);
      }
      return force;
    }
  }

  /// <summary>
  /// Attracts a node toward the other end of each of its edges, with the pull scaled by the edge's
  /// am() length.
  /// </summary>
  internal sealed class OXM : Kir
  {
    /// <summary>
    /// groupPower and groupScale apply when an edge crosses parents. Both stay 1 here, so such
    /// edges currently behave like any other.
    /// </summary>
    private int power = 1;
    private int groupPower = 1;
    private double groupScale = 1;

    public int a()
    {
      return power;
    }

    public void a(int value)
    {
      power = value;
    }

    /// <summary>
    /// Starting in state 0, the default case resets round and moves to state 4. If (seed ^ key) -
    /// 67, XORed with round, is zero, result is value's IndexOf(symbol), which needs T to be string
    /// or the cast throws; otherwise result is 2. If state 9 is reached, it also rewrites
    /// lX.L[123], a static array that other code can see.
    /// </summary>
    internal static int E<T>(T value, char symbol, short seed, char key)
         where T : class
    {
      int result = default, sum = default;
      int round = 0;
      int state = 0;
      byte[] jumps = lH.oz; char[] offsets = KYv.vy;
      while (true)
      {
        switch (state)
        {
          case 1:
          case 4:
          case 8:
            state = ((seed ^ key) - 67 ^ round) == 0 ? 3 : 11;
            break;
          case 3:
            result = ((string) (object) value).IndexOf(symbol);
            state = 5;
            break;
          case 11:
            result = 2;
            state = 5;
            break;
          case 5:
            round++;
            sum = seed * seed;
            sum = seed + sum;
            state = jumps[264];
            break;
          case 7:
            sum = seed + sum;
            state = jumps[264];
            break;
          case 9:
            int remainder = sum % 2;
            lX.L[123] = (char) (lX.L[123] * seed & 213);
            state = remainder != 0 ? offsets[16] - 62374 : 2;
            break;
          case 2:
            return result;
          default:
            round = 0;
            state = 4;
            break;
        }
      }
    }

    public KiH pp(Kie node, Kis layout, Kiw force)
    {
      sH graphNode = node.h8();
      KiH position = node.h0();
      Kie parent = node.hy();
      // force.Yl() is called on the force before any edge adds to it.
      force.Yl();

      for (sK edges = graphNode.K(); edges.W; edges.V())
      {
        Kz edge = edges.D;
        sH opposite = edge.g(graphNode);

        // The opposite end is compared by reference; when it is this same node, as on a self-loop,
        // the edge is skipped.
        if ((object) opposite == (object) graphNode)
        {
          continue;
        }
        KHB infos = layout.d();
        Kie oppositeInfo = infos.bm(opposite);
        double length = infos.bD(edge).am();
        int exponent = power;

        // Edges between nodes with different parents use the group scale and power. When such an
        // edge joins a group to a node nested inside it, the edge is skipped, so a group is never
        // pulled by its own members.
        if ((object) parent != (object) oppositeInfo.hy())
        {
          length *= groupScale;
          exponent = groupPower;

          if (node.hz() || oppositeInfo.hz())
          {
            bool nested = false;

            for (Kie ancestor = oppositeInfo.hy(); ancestor != null; ancestor = ancestor.hy())
            {
              if ((object) ancestor == (object) node)
              {
                nested = true;
                break;
              }
            }

            if (!nested)
            {
              for (Kie ancestor = parent; ancestor != null; ancestor = ancestor.hy())
              {
                if ((object) ancestor == (object) oppositeInfo)
                {
                  nested = true;
                  break;
                }
              }
            }

            if (nested)
            {
              continue;
            }
          }
        }
        KiH oppositePosition = oppositeInfo.h0();
        double dx = oppositePosition.ex() - position.ex();
        double dy = oppositePosition.ez() - position.ez();
        double dz = oppositePosition.e1() - position.e1();
        double distance = KlY.W(dx * dx + dy * dy + dz * dz, 701, 720);

        if (distance < 0.001)
        {
          continue;
        }

        if (length == 0)
        {
          length = 0.001;
        }
        double factor;

        // Example: for exponent 1, length 50 and dx 100 give 100/50 = 2. For exponent 2 the
        // magnitude is distance²/length².
        switch (exponent)
        {
          case 1:
            factor = 1 / length;

            break;
          case 2:
            factor = distance / (length * length);

            break;
          default:
            factor = KHT.A(distance / length, power) / distance;

            break;
        }
        force.pa(dx * factor, dy * factor, dz * factor);
      }
      return force;
    }
  }
}

/// <summary>
/// Wraps a KHv engine that is scheduled by a KHg. Hf runs the engine synchronously, q runs it on a
/// new thread, and A switches to a new graph without running. The last graph given stays current
/// until Finish clears it.
/// </summary>
public class KeJ : Hc
{
  private readonly KHv engine;
  private KHg schedule;
  /// <summary>
  /// This flag is read only in Prepare, so a change takes effect on the next run.
  /// </summary>
  private bool listenToGraph;
  private KeQ strategy;

  private sv currentGraph;

  /// <summary>
  /// graphListener is non-null only while it is registered on the Graph that the current aB wraps.
  /// </summary>
  private Ked graphListener;

  /// <summary>
  /// Both appliers are built lazily for the current graph and reset to null in Prepare, so they
  /// never carry over to another graph.
  /// </summary>
  private Kea.Ogp applier;

  private Kea.Ogn partialApplier;

  /// <summary>
  /// J is virtual, so an override runs here before a derived class's constructor body.
  /// </summary>
  public KeJ() : base()
  {
    strategy = KeQ.B;
    engine = new KHv(false);
    schedule = new KHg();

    ((KiY) engine).a((Kif) schedule);
    ((KiY) engine).a((Kin) new KiM());

    J();
  }

  public virtual void J()
  {
    engine.DU();
  }

  public virtual bool C
  {
    get
    {
      return listenToGraph;
    }
    set
    {
      listenToGraph = value;
    }
  }

  public virtual bool HU(sv graph)
  {
    return engine.HU(graph);
  }

  /// <summary>
  /// Finish sits in finally, so the listener is removed and currentGraph cleared even when the
  /// engine throws.
  /// </summary>
  public virtual void Hf(sv graph)
  {
    Prepare(graph);

    try
    {
      engine.Hf(graph);
    }
    finally
    {
      Finish(graph);
    }
  }

  private void Prepare(sv graph)
  {
    if (graphListener != null)
    {
      ((Graph) ((aB) currentGraph).a).z(graphListener);
    }
    currentGraph = graph;
    graphListener = null;
    applier = null;
    partialApplier = null;

    if (graph is aB)
    {
      aB copy = (aB) graph;
      Ho original = copy.a;

      if (listenToGraph && original is Graph)
      {
        graphListener = new Ked(engine, copy);
        ((Graph) original).L((Bp) graphListener);
      }
      engine.a((KHe) new KHd(engine));
    }
    else
    {
      engine.a((KHe) new Kee());
    }

    strategy.@in(engine);
    strategy.YO(engine, graph);
  }

  /// <summary>
  /// The listener is taken from graph, so callers must pass the graph that Prepare saw.
  /// </summary>
  private void Finish(sv graph)
  {
    strategy.YQ(engine, graph);

    if (graphListener != null)
    {
      ((Graph) ((aB) graph).a).z(graphListener);

      graphListener = null;
    }

    currentGraph = null;
  }

  /// <summary>
  /// OXL carries the owner and the graph into the thread. engine.b(true) is set before the thread
  /// starts. The thread is returned already started, so the caller can Join it.
  /// </summary>
  public virtual Thread q(sv graph)
  {
    OXL starter = new OXL();
    starter.Input = graph;
    starter.Owner = this;

    engine.b(true);
    Thread thread = new Thread(new ThreadStart(starter.Run));
    cJ.fR.O<Thread>(thread, true, 222, 221);

    thread.Start();
    return thread;
  }

  /// <summary>
  /// This closes the current session, passing Finish a null currentGraph if no graph is set, and
  /// prepares the new graph without running it. Any listener stays attached until the next Finish.
  /// </summary>
  public virtual OXR A(sv graph)
  {
    Finish(currentGraph);
    Prepare(graph);
    return engine.a(graph);
  }

  public virtual void c()
  {
    // With no result from the engine or no current graph there is nothing to copy, so this does
    // nothing. The applier is created once per graph and reused on later calls.
    if (!engine.r())
    {
      return;
    }

    if (currentGraph == null)
    {
      return;
    }

    if (applier == null)
    {
      applier = new Kea.Ogp(engine, currentGraph);
    }
    applier.d();
  }

  /// <summary>
  /// Returns 0 when the engine has no result or no graph is current. Otherwise the lazily built Ogn
  /// computes the value from the two arguments.
  /// </summary>
  public virtual double J(double first, double second)
  {
    if (!engine.r())
    {
      return 0;
    }

    if (currentGraph == null)
    {
      return 0;
    }

    if (partialApplier == null)
    {
      partialApplier = new Kea.Ogn(engine, currentGraph);
    }
    return partialApplier.d(first, second);
  }

  public virtual void B()
  {
    engine.F();
  }

  public virtual long R
  {
    get
    {
      return engine.k();
    }
  }

  /// <summary>
  /// The handler is not called here. It is queued on engine.h() as an OXe, which passes handler,
  /// null and args to Kpw.V when Ya runs.
  /// </summary>
  public virtual void g(EventHandler handler, EventArgs args)
  {
    engine.h().VO(new OXe(handler, args));
  }

  public virtual void N()
  {
    engine.M();
  }

  public virtual bool j
  {
    get
    {
      return engine.i();
    }
  }

  public virtual bool k
  {
    get
    {
      return engine.f();
    }
  }

  public virtual bool G
  {
    get
    {
      return engine.r();
    }
  }

  public virtual double Factor
  {
    get
    {
      return engine.m();
    }
    set
    {
      engine.a(value);
    }
  }

  public virtual double Limit
  {
    set
    {
      engine.c(value);
    }
  }

  public virtual double V
  {
    set
    {
      ((KiY) engine).b(value);
    }
  }

  /// <summary>
  /// This setter and the node setters below forward each value to the engine's h() object.
  /// </summary>
  public virtual void c(Kz edge, double value)
  {
    engine.h().Yj(edge, value);
  }

  public virtual void B(sH node, double value)
  {
    engine.h().Yl(node, value);
  }

  public virtual void J(sH node, double first, double second)
  {
    engine.h().pO(node, first, second);
  }

  public virtual void L(sH node, double value)
  {
    engine.h().Yi(node, value);
  }

  public virtual void N(sH node, double value)
  {
    engine.h().Ys(node, value);
  }

  /// <summary>
  /// A node the engine has no info for reads as 0.
  /// </summary>
  public virtual double Wn(sH node)
  {
    Kie info = engine.a((object) node);

    if (info == null)
    {
      return 0;
    }
    return info.h6();
  }

  public virtual void A(sH node, double value)
  {
    engine.h().YE(node, value);
  }

  public virtual void t(sH node, double value)
  {
    engine.h().Yb(node, value);
  }

  public virtual Ki WW(sH node)
  {
    return engine.a(node);
  }

  public virtual double WU(sH node)
  {
    return engine.a(node).w;
  }

  public virtual double Wf(sH node)
  {
    return engine.a(node).u;
  }

  /// <summary>
  /// P and p read and write the KHg schedule directly.
  /// </summary>
  public virtual long P
  {
    get
    {
      return schedule.d();
    }
    set
    {
      schedule.a(value);
    }
  }

  public virtual double p
  {
    get
    {
      return schedule.a();
    }
    set
    {
      schedule.b(value);
    }
  }

  public virtual void h()
  {
    Wp(false);
  }

  /// <summary>
  /// Returns quietly when the engine has no result or no graph is current. It throws
  /// InvalidOperationException if the graph is not an aB. Without wait, the copy task is only
  /// queued. With wait, the caller holds the task as monitor and repeats engine.F() and a 100-step
  /// Qf.aX.J call on it until the task reports Done or G turns false.
  /// </summary>
  public virtual void Wp(bool wait)
  {
    if (!G)
    {
      return;
    }

    if (currentGraph == null)
    {
      return;
    }

    if (!(currentGraph is aB))
    {
      throw new System.InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
    }

    OXC task = new OXC(this);
    if (!wait)
    {
      engine.h().VO(task);
    }
    else
    {
      object monitor = task;
      KfX.B<object>(monitor, 634, 551);
      try
      {
        engine.h().VO(task);

        do
        {
          engine.F();
          // Rechecking G stops the loop when the engine loses its result, so a task that never
          // runs cannot hang the caller.
          Qf.aX.J<object>(task, 100, 596, 525);
        }
        while (!task.Done && G);
      }
      finally
      {
        KiT.D<object>(monitor, 257, '\u0139');
      }
    }
  }

  public virtual KeQ Strategy
  {
    get
    {
      return strategy;
    }
    set
    {
      strategy = value;
    }
  }

  public virtual void z()
  {
    engine.Jk();
  }

  private sealed class OXe : KHw
  {
    private readonly EventHandler handler;
    private readonly EventArgs args;

    public OXe(EventHandler handler, EventArgs args)
    {
      this.handler = handler;
      this.args = args;
    }

    public void Ya()
    {
      Kpw.V<EventArgs, object, EventHandler>(handler, null, args, 409, 422);
    }
  }

  private sealed class OXC : KHw
  {
    private readonly KeJ owner;

    /// <summary>
    /// Done is written by the queued task and read by Wp's waiting loop; volatile makes the write
    /// visible across threads.
    /// </summary>
    internal volatile bool Done;

    public OXC(KeJ owner)
    {
      this.owner = owner;
    }

    /// <summary>
    /// J on the aB runs first. The finally then sets Done and calls KMX.OSa.j while holding this
    /// task's monitor, so Done is set even if J throws.
    /// </summary>
    public void Ya()
    {
      try
      {
        ((aB) owner.currentGraph).J();
      }
      finally
      {
        OXC monitor = this;
        KfX.B<object>(monitor, 461, 400);
        try
        {
          Done = true;
          KMX.OSa.j<object>(this, '\u0202', 608);
        }
        finally
        {
          Monitor.Exit(monitor);
        }
      }
    }
  }

  /// <summary>
  /// Owner and Input must be set before Run, and q sets both before starting the thread.
  /// </summary>
  private sealed class OXL
  {
    public KeJ Owner;
    public sv Input;

    public void Run()
    {
      Owner.Hf(Input);
    }
  }

  public interface OXR
  {
    void iH(long p0);
    void YO();
  }
}
}
