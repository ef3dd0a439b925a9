/*
 * Holds a planar embedding's per-node first incoming and first outgoing edges and per-edge
 * directions (0, 1 or 2), and drives their computation. LrD keeps both in maps taken from the
 * graph and keeps them in step as edges are split, merged or reversed; Lrk.cu then runs a fixed
 * pipeline over it. That pipeline orients edges, builds a spanning structure, embeds and reroutes
 * the directed edges, derives first edges from directions, resets directions and routes the
 * remaining neutral edges. LrD.a(LkD) must be called before its edit methods, because they read
 * partner edges through info.N.
 */
namespace p{
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

/// <summary>
/// Internal class which is used to represent the embedding of a graph.
/// </summary>
sealed class LrD : LkP
{
  /// <summary>
  /// Maps each node to its TLT holder; entries are created lazily by getNodeInfo.
  /// </summary>
  protected ny nodeInfoMap;
  /// <summary>
  /// Per-edge direction values: 0 for none, 1 and 2 for the two orientations, which opposite swaps.
  /// </summary>
  protected nT edgeOrder;
  /// <summary>
  /// Set only by a(LkD); cm, cD, rG, mP(nD, nD) and X dereference it, so they need that call first.
  /// </summary>
  protected LkD info;
  protected Graph graph;

  /// <summary>
  /// Both maps come from the graph here and are handed back to it by p().
  /// </summary>
  public LrD(Graph g)
  {
    graph = g;
    nodeInfoMap = g.gn();
    edgeOrder = g.gx();
  }

  /// <summary>
  /// Stores the planar information, then registers this embedding with it through b(this).
  /// </summary>
  [SpecialName]
  public void a(LkD planarInformation)
  {
    info = planarInformation;
    planarInformation.b(this);
  }

  /// <summary>
  /// Returns the two maps from the constructor to the graph through RS and RY, pairing with the gn
  /// and gx calls there.
  /// </summary>
  public void p()
  {
    graph.RS(nodeInfoMap);
    graph.RY(edgeOrder);
  }

  /// <summary>
  /// Sets the first in-edge of <c>node</c> to edge <c>first</c>
  /// </summary>
  /// <param name="node">node of a graph</param>
  /// <param name="first">edge of a graph</param>
  public void mP(nD node, LZ first)
  {
    getNodeInfo(node).setFirstIncoming(first);
  }

  /// <summary>
  /// Sets the first out-edge of <c>node</c> to edge <c>first</c>
  /// </summary>
  /// <param name="node">node of a graph</param>
  /// <param name="first">edge of a graph</param>
  public void R(nD node, LZ first)
  {
    getNodeInfo(node).setFirstOutgoing(first);
  }

  /// <summary>
  /// Returns the first in-edge of <c>node</c>.
  /// </summary>
  public LZ a(nD node)
  {
    return getNodeInfo(node).getFirstIncoming();
  }

  /// <summary>
  /// Returns the first out-edge of <c>node</c>.
  /// </summary>
  public LZ p(nD node)
  {
    return getNodeInfo(node).getFirstOutgoing();
  }

  /// <summary>
  /// Returns the direction of <code>edge</code>.
  /// </summary>
  public int a(LZ edge)
  {
    return edgeOrder.J(edge);
  }

  /// <summary>
  /// Sets the direction of <code>edge</code> to <code>direction</code>.
  /// </summary>
  public void mP(LZ edge, int direction)
  {
    edgeOrder.J(edge, direction);
  }

  /// <summary>
  /// Embeds <code>newEdges</code> on <code>alreadyEmbedded</code>.
  /// </summary>
  /// <param name="alreadyEmbedded">edge of a graph</param>
  /// <param name="newEdges">edges of a graph</param>
  public void cm(LZ alreadyEmbedded, LZ[] newEdges)
  {
    // Needs at least one new edge: an empty array leaves the loop unused and then throws at
    // newEdges[0].
    nD source = alreadyEmbedded.b;
    nD target = alreadyEmbedded.w;
    // Each new edge takes the direction of alreadyEmbedded and its partner the opposite; e.g.
    // direction 1 gives new edges 1 and partners 2.
    int newDirection = edgeOrder.J(alreadyEmbedded);
    int oldDirection = opposite(newDirection);
    for (int i = 0; i < newEdges.Length; i++)
    {
      edgeOrder.J(newEdges[i], newDirection);
      edgeOrder.J(info.N(newEdges[i]), oldDirection);
    }

    // e1 is the partner of alreadyEmbedded, and o1 the partner of the last new edge, which takes
    // over the target's first-edge slots.
    LZ e1 = info.N(alreadyEmbedded);
    LZ first = newEdges[0];
    LZ o1 = info.N(newEdges[newEdges.Length - 1]);

    // Only slots that pointed at alreadyEmbedded are moved to the first new edge; the other slots
    // of source stay as they were.
    if ((object) alreadyEmbedded == (object) this.a(source))
    {
      mP(source, first);
    }

    if ((object) alreadyEmbedded == (object) this.p(source))
    {
      R(source, first);
    }

    // Without a partner, the target's first edges are left unchanged.
    if (e1 != null)
    {
      if ((object) e1 == (object) this.a(target))
      {
        mP(target, o1);
      }

      if ((object) e1 == (object) this.p(target))
      {
        R(target, o1);
      }
    }
  }

  /// <summary>
  /// Replaces the chain of edges <c>edges[0]</c> to <c>edges[edges.Length - 1]</c> by edge <c>replacement</c>.
  /// </summary>
  /// <param name="edges">edges of a graph</param>
  /// <param name="replacement">edge of a graph</param>
  public void cD(LZ[] edges, LZ replacement)
  {
    LZ e1 = info.N(replacement);
    LZ first = edges[0];
    // edges[0] starts at the chain's first node; the reverse of the last edge starts at the chain's
    // last node. Those nodes' first edges are redirected to the replacement and its reverse.
    LZ last = info.N(edges[edges.Length - 1]);

    // All four checks read the first-edge slots before any direction changes below, so they
    // compare against the chain's old edges.
    if ((object) this.p(first.b) == (object) first)
    {
      R(first.b, replacement);
    }

    if ((object) this.a(first.b) == (object) first)
    {
      mP(first.b, replacement);
    }

    if ((object) this.p(last.b) == (object) last)
    {
      R(last.b, e1);
    }

    if ((object) this.a(last.b) == (object) last)
    {
      mP(last.b, e1);
    }

    // The replacement inherits the direction of edges[0], and its partner gets the opposite, e.g.
    // 2 and 1.
    edgeOrder.J(replacement, edgeOrder.J(first));
    edgeOrder.J(e1, opposite(edgeOrder.J(replacement)));
  }

  /// <summary>
  /// Only restores the invariant that an edge's partner carries the opposite direction; the arrays
  /// are not read.
  /// </summary>
  public void rG(LZ edge, LDi[] first, LDi[] second)
  {
    int direction = edgeOrder.J(edge);
    edgeOrder.J(info.N(edge), opposite(direction));
  }

  /// <summary>
  /// Has no effect; the arrays are ignored.
  /// </summary>
  public void rm(LZ edge, LDi[] first, LDi[] second)
  {
  }

  /// <summary>
  /// The returned provider reads directions through a(LZ) on every call, so it reflects later
  /// changes to edgeOrder.
  /// </summary>
  [SpecialName]
  public Lc e()
  {
    return new DirectionProvider(this);
  }

  /// <summary>
  /// Returns whether exactly one node has only edges of direction 2 and
  /// exactly one node has only edges of direction 1.
  /// </summary>
  public bool o()
  {
    // Counts, per node, the edges of its cursor with direction 1 as outgoing and direction 2 as
    // incoming; edges with 0 are ignored.
    int sinkCount = 0;
    int sourceCount = 0;
    ng nc = graph.gp();
    while (((LU) nc).u)
    {
      int outgoingCount = 0;
      int incomingCount = 0;
      nD node = nc.u;
      nL ec = node.ss();
      while (ec.u)
      {
        int direction = a(ec.X);
        if (direction == 1)
        {
          outgoingCount++;
        }
        else if (direction == 2)
        {
          incomingCount++;
        }

        ec.s();
      }

      // A node with both kinds of edge, or none, counts as neither. A path u→v→w gives one source
      // u, one sink w, and true.
      if (outgoingCount == 0 && incomingCount > 0)
      {
        sinkCount++;
      }
      else if (outgoingCount > 0 && incomingCount == 0)
      {
        sourceCount++;
      }

      nc.s();
    }

    return sinkCount == 1 && sourceCount == 1;
  }

  /// <summary>
  /// Determines the first in- and out-edge of all nodes except <code>source</code>
  /// and <code>sink</code> from the edge directions.
  /// </summary>
  public void mP(nD source, nD sink)
  {
    // The guard tests each node against source and sink; nodes passing it get their first edges
    // derived from the rotation.
    Graph planarGraph = info.k();
    ng nc = planarGraph.gp();
    while (((LU) nc).u)
    {
      if (!vE.oU.r<object, object>(source, nc.u, 'ɧ', 546) && !vE.oU.r<object, object>(sink, nc.u, 'Ñ', 148))
      {
        nL ec = nc.u.ss();
        // Edges with direction 0 are skipped so that the first real direction decides where the
        // walk starts.
        while (ec.u && edgeOrder.J(ec.X) == 0)
        {
          ec.ny();
        }

        // Advancing to the first edge of the other direction finds where the run changes; that
        // edge becomes the first in (2) or first out (1).
        int firstDirection = edgeOrder.J(ec.X);
        int otherDirection = firstDirection == 2 ? 1 : 2;
        while (ec.u && edgeOrder.J(ec.X) != otherDirection)
        {
          ec.ny();
        }

        if (edgeOrder.J(ec.X) == 2)
        {
          mP(nc.u, ec.X);
        }
        else
        {
          R(nc.u, ec.X);
        }

        // The walk then continues to the next edge of the starting direction, which fills the
        // other slot, so each recorded edge starts a run.
        while (ec.u && edgeOrder.J(ec.X) != firstDirection)
        {
          ec.ny();
        }

        if (edgeOrder.J(ec.X) == 2)
        {
          mP(nc.u, ec.X);
        }
        else
        {
          R(nc.u, ec.X);
        }
      }

      nc.s();
    }
  }

  /// <summary>
  /// Returns a textual description of the embedding.
  /// </summary>
  public string X()
  {
    // Each node adds one entry built from the labels and values in the array: the node, its first
    // incoming and its first outgoing edge.
    StringBuilder result = new StringBuilder("\n");
    ng nc = info.k().gp();
    while (((LU) nc).u)
    {
      nD n = nc.u;
      LDM.D<StringBuilder, string>(result, LDM.P(new object[] { "Node: ", n, " First Incoming: ", a(n), " First Outgoing: ", this.p(n), "\n" }, '\u0094', 140), '·', 927);
      nc.s();
    }
    return result.ToString();
  }

  /// <summary>
  /// Maps an edge direction to the opposite direction.
  /// </summary>
  private static int opposite(int direction)
  {
    // Direction 0 stays 0; any value outside 0 to 2 yields -1.
    switch (direction)
    {
      case 1:
      {
        return 2;
      }
      case 0:
      {
        return 0;
      }
      case 2:
      {
        return 1;
      }
    }
    return -1;
  }

  /// <summary>
  /// Returns all embedding information for a node 
  /// </summary>
  protected TLT getNodeInfo(nD node)
  {
    // Reading a node also creates its holder, so getters on an untouched node return null edges
    // and leave an entry behind.
    TLT h = (TLT) nodeInfoMap.n(node);
    if (h == null)
    {
      h = createNodeInfo();
      nodeInfoMap.n(node, h);
    }

    return h;
  }

  protected TLT createNodeInfo()
  {
    return new TLT();
  }

  /// <summary>
  /// Adapts the embedding to gD so directions can be read with a plain object key; the cast throws
  /// for non-LZ keys.
  /// </summary>
  private sealed class DirectionProvider : gD
  {
    private readonly LrD owner;
    public DirectionProvider(LrD embedding)
    {
      owner = embedding;
    }

    public override int J(object edge)
    {
      return owner.a((LZ) edge);
    }
  }

  /// <summary>
  /// Helper class used to store the first in- and first out-edge for each node.
  /// </summary>
  public sealed class TLT
  {
    /// <summary>
    /// Both stay null until set; null means no first edge of that kind.
    /// </summary>
    private LZ firstIncoming;
    private LZ firstOutgoing;

    internal void setFirstIncoming(LZ e1)
    {
      firstIncoming = e1;
    }

    internal void setFirstOutgoing(LZ e1)
    {
      firstOutgoing = e1;
    }

    internal LZ getFirstIncoming()
    {
      return firstIncoming;
    }

    internal LZ getFirstOutgoing()
    {
      return firstOutgoing;
    }
  }
}
}


namespace p{
using System;
using System.Runtime.CompilerServices;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

/// <summary>
/// Internal class which computes edge directions and the first in- and out-edges
/// of the nodes of a planar embedded graph.
/// </summary>
sealed class Lrk : Lrv
{
  /// <summary>
  /// Must be set through e4 before cu, which throws otherwise.
  /// </summary>
  private LkD info;
  /// <summary>
  /// Must be set through hb before cu; it is both the embedding being filled and the source of
  /// directions.
  /// </summary>
  private LrD edgeOrder;
  private nT fatherNode;
  private nT totalOrder;
  private nT newEdges;
  private nT reversedEdges;
  private ny nodeData;
  private nT outerFace;
  private bool randomizationAllowed;
  /// <summary>
  /// Gates the final router.C pass in cu.
  /// </summary>
  private bool reroutingEnabled;
  /// <summary>
  /// Restarted before each phase; the phase times are read from c() into the three time fields.
  /// </summary>
  private LF timer;
  private int spanningTreeTime;
  private int embeddingTime;
  private int reroutingTime;
  private int processedEdgeCount;
  private int remainingEdgeCount;
  private bool checksEnabled;
  /// <summary>
  /// -1 is reported by outputHeader as no reroute iteration bound; the value is passed to router.C
  /// unchanged.
  /// </summary>
  private int reroutingBound = -1;
  /// <summary>
  /// Passed to the spanning-tree builder as its iteration bound.
  /// </summary>
  private int treeIterationBound = 50;

  public Lrk() 
  {
    edgeOrder = null;
    totalOrder = null;
    outerFace = null;
    fatherNode = null;
    reversedEdges = null;
    newEdges = null;
    nodeData = null;
    timer = new LF();
  }

  [SpecialName]
  public void e4(LkD value)
  {
    info = value;
  }

  [SpecialName]
  public void a(bool value)
  {
    reroutingEnabled = value;
  }

  [SpecialName]
  public int m()
  {
    return reroutingBound;
  }

  [SpecialName]
  public void b(int value)
  {
    reroutingBound = value;
  }

  [SpecialName]
  public bool i()
  {
    return randomizationAllowed;
  }

  [SpecialName]
  public void b(bool value)
  {
    randomizationAllowed = value;
  }

  [SpecialName]
  public int k()
  {
    return treeIterationBound;
  }

  [SpecialName]
  public void a(int value)
  {
    treeIterationBound = value;
  }

  [SpecialName]
  public void hb(LrD value)
  {
    edgeOrder = value;
  }

  [SpecialName]
  public void b(nT value)
  {
    totalOrder = value;
  }

  [SpecialName]
  public void a(ny value)
  {
    nodeData = value;
  }

  [SpecialName]
  public void e(nT value)
  {
    fatherNode = value;
  }

  [SpecialName]
  public void c(nT value)
  {
    reversedEdges = value;
  }

  [SpecialName]
  public void d(nT value)
  {
    newEdges = value;
  }

  [SpecialName]
  public void a(nT value)
  {
    outerFace = value;
  }

  [SpecialName]
  public int e()
  {
    return spanningTreeTime;
  }

  [SpecialName]
  public int f()
  {
    return embeddingTime;
  }

  [SpecialName]
  public int l()
  {
    return reroutingTime;
  }

  /// <summary>
  /// Number of directed spanning-structure edges queued for rerouting, taken before the queue is
  /// drained.
  /// </summary>
  [SpecialName]
  public int d()
  {
    return processedEdgeCount;
  }

  /// <summary>
  /// Number of neutral edges left after router.T.
  /// </summary>
  [SpecialName]
  public int g()
  {
    return remainingEdgeCount;
  }

  /// <summary>
  /// Determines the edge order and direction information.
  /// </summary>
  public void cu()
  {
    // Prints the settings first, so logging happens even when the null check below throws.
    outputHeader();
    if (info == null)
    {
      throw new Exception("Forgot to set PlanarInformation!");
    }

    // Registers the embedding with info so the partner lookups inside edgeOrder work for the rest
    // of the run.
    edgeOrder.a(info);
    // Marks of edges from the spanning structure; the map is returned to the graph by RY at the
    // end.
    nT markedEdges = info.k().gx();
    Lc directions = edgeOrder.e();
    LrU helper = new LrU(info);
    helper.e();
    // Edges without a direction before any orientation are collected here and later passed to
    // router.C.
    nk undirectedEdges = new nk();
    nL ec = info.k().gD();
    while (ec.u)
    {
      LZ edge = ec.X;
      if (edgeOrder.a(edge) == 0)
      {
        undirectedEdges.Add(edge);
      }

      ec.s();
    }

    // When the graph's P is 0 the orientation work is skipped: helper.X runs and info.d gets the
    // first face from info.J before returning.
    if (info.k().P == 0)
    {
      helper.X();
      info.d(info.J().hd());
      return;
    }

    LrP orientation = new LrP(info.k(), directions, totalOrder);
    orientation.mP();
    // spanningTreeTime covers only the construction and configuration of the spanning-tree builder
    // below.
    timer.N();
    LrQ spanningTree = new LrF();
    ((LrF) spanningTree).c(randomizationAllowed);
    ((LkO) (LrF) spanningTree).a(treeIterationBound);
    spanningTree.d6(edgeOrder);
    spanningTree.d7(totalOrder);
    spanningTree.sm(info);
    spanningTreeTime = (int) timer.c();
    // Throws only when checksEnabled is set; here it checks planarity, outer face, every direction
    // and the st property.
    verify(true, true);

    // Splits the structure's edges by current direction: neutral ones are routed later by LrM,
    // directed ones are rerouted one by one.
    nk neutralEdges = new nk();
    nk directedEdges = new nk();
    nL treeCursor = spanningTree.g().e();
    while (treeCursor.u)
    {
      LZ edge = treeCursor.X;
      if (directions.J(edge) == 0)
      {
        neutralEdges.Add(edge);
      }
      else
      {
        directedEdges.Add(edge);
      }

      treeCursor.s();
    }

    orientation.Q(info, neutralEdges, directedEdges);
    orientation.mI();
    Lrj embedder = new Lrj(nodeData, edgeOrder, fatherNode);
    embedder.U(info);
    // Edges from d2 and their partners are marked true; EdgeCostProvider, R and unmarkEdges read
    // these marks.
    nk reflectedEdges = spanningTree.d2();
    nL reflectedCursor = reflectedEdges.e();
    while (reflectedCursor.u)
    {
      markedEdges.L(reflectedCursor.X, true);
      markedEdges.L(info.N(reflectedCursor.X), true);
      reflectedCursor.s();
    }

    // This listener stays registered with info until the final info.a(listener).
    LkP listener = new LrA(info, totalOrder, reversedEdges, markedEdges, fatherNode, outerFace);
    info.b(listener);
    nD sink = spanningTree.d4();
    nD source = spanningTree.d3();
    timer.N();
    Lrx rerouter = new Lrx(info, edgeOrder, source, sink);
    rerouter.a(totalOrder);
    rerouter.b(newEdges);
    // Recorded before the loop; the loop runs until directedEdges.P and hands the list to
    // rerouter.e as well.
    processedEdgeCount = directedEdges.A;
    while (!directedEdges.P)
    {
      LZ edge = (LZ) directedEdges.c();
      rerouter.e(edge, directedEdges, reflectedEdges);
      verify(true, true);
    }

    // Must run after rerouting: it derives first edges from the final directions and only then
    // clears the marked edges' directions.
    R(edgeOrder, markedEdges, source, sink);
    helper.X();
    // Resets directions of the d5 edges and their related edges, then recomputes every node's
    // first edges.
    resetEdgeDirections(spanningTree.d5());
    embedder.Y(info);
    LrM router = new LrM(info);
    // Marked edges cost 1 and all others 10; the costs read markedEdges at call time, so they
    // follow the marks set above.
    nT edgeCosts = new EdgeCostProvider(markedEdges);
    router.a(edgeCosts);
    router.T(neutralEdges);
    verify(false, false);
    // Read after router.T, so it counts the neutral edges still left in the list.
    remainingEdgeCount = neutralEdges.A;
    embeddingTime = (int) timer.c();
    timer.N();
    // With rerouting off, reroutingTime is read right after the restart and covers no work.
    if (reroutingEnabled)
    {
      router.C(reroutingBound, undirectedEdges);
    }

    reroutingTime = (int) timer.c();
    ((LTZ) info).U();
    // Called before RY gives the mark map back to the graph.
    unmarkEdges(reflectedEdges, markedEdges);
    info.k().RY(markedEdges);
    info.a(listener);
  }

  /// <summary>
  /// Sets the first in- and out-edges of the nodes from the edge directions and
  /// resets the direction of the marked edges.
  /// </summary>
  public void R(LrD embedding, nT markedEdges, nD source, nD sink)
  {
    Graph graph = info.k();
    ng nc = graph.gp();
    while (((LU) nc).u)
    {
      nD node = nc.u;
      // Same derivation as LrD.mP(nD, nD), using the embedding argument; cu passes edgeOrder, so
      // both refer to one object.
      if (!vE.oU.r<object, object>(source, node, 'ć', 322) && !vE.oU.r<object, object>(sink, node, '\u033B', 894))
      {
        nL ec = node.ss();
        while (ec.u && embedding.a(ec.X) == 0)
        {
          ec.ny();
        }

        int firstDirection = embedding.a(ec.X);
        int otherDirection = firstDirection == 2 ? 1 : 2;
        while (ec.u && embedding.a(ec.X) != otherDirection)
        {
          ec.ny();
        }

        if (embedding.a(ec.X) == 2)
        {
          embedding.mP(node, ec.X);
        }
        else
        {
          embedding.R(node, ec.X);
        }

        while (ec.u && embedding.a(ec.X) != firstDirection)
        {
          ec.ny();
        }

        if (embedding.a(ec.X) == 2)
        {
          embedding.mP(node, ec.X);
        }
        else
        {
          embedding.R(node, ec.X);
        }
      }

      // Walks the rotation from the current first out and keeps the first unmarked edge with
      // direction 1; a non-1 edge ends the run and leaves the slot null.
      LZ firstOut = edgeOrder.p(node);
      if (firstOut != null)
      {
        edgeOrder.R(node, null);
        nL outCursor = node.V(firstOut);
        do
        {
          LZ edge = outCursor.X;
          // Example: from firstOut the directions read 1 (marked), 1 (unmarked), 2; the second
          // edge becomes first out.
          if (edgeOrder.a(edge) != 1)
          {
            break;
          }

          if (!markedEdges.L(edge))
          {
            edgeOrder.R(node, edge);
            break;
          }

          outCursor.ny();
        } while ((object) outCursor.X != (object) firstOut);
      }

      // Same walk for first in with direction 2, also done for source and sink.
      LZ firstIn = edgeOrder.a(node);
      if (firstIn != null)
      {
        edgeOrder.mP(node, (LZ) null);
        nL inCursor = node.V(firstIn);
        do
        {
          LZ edge = inCursor.X;
          if (edgeOrder.a(edge) != 2)
          {
            break;
          }

          if (!markedEdges.L(edge))
          {
            edgeOrder.mP(node, edge);
            break;
          }

          inCursor.ny();
        } while ((object) inCursor.X != (object) firstIn);
      }

      nc.s();
    }

    // Directions of marked edges are cleared only now, because the walks above still need their 1
    // or 2 values.
    nL edges = graph.gD();
    while (edges.u)
    {
      LZ edge = edges.X;
      if (markedEdges.L(edge))
      {
        edgeOrder.mP(edge, 0);
      }

      edges.s();
    }
  }

  /// <summary>
  /// Does nothing for an empty list; otherwise it passes the list to info.a and clears the mark of
  /// every graph edge, not only the listed ones.
  /// </summary>
  private void unmarkEdges(nk edges, nT markedEdges)
  {
    if (!edges.P)
    {
      info.a(edges);
      nL ec = info.k().gD();
      while (ec.u)
      {
        markedEdges.L(ec.X, false);
        ec.s();
      }

      ((LTZ) info).U();
    }
  }

  /// <summary>
  /// Clears each listed edge's direction, and both directions of every edge info.qZ relates to it.
  /// </summary>
  private void resetEdgeDirections(nL edges)
  {
    while (edges.u)
    {
      LZ edge = edges.X;
      edgeOrder.mP(edge, 0);
      nL relatedEdges = info.qZ(edge);
      while (relatedEdges.u)
      {
        edgeOrder.mP(relatedEdges.X, 0);
        edgeOrder.mP(info.N(relatedEdges.X), 0);
        relatedEdges.s();
      }

      edges.s();
    }

    // Unlike R, these walks scan the whole rotation, not just one run, and keep the first edge
    // with the wanted direction; none found gives null.
    ng nc = info.k().gp();
    while (((LU) nc).u)
    {
      nD node = nc.u;
      LZ firstIn = edgeOrder.a(node);
      LZ newFirstIn = null;
      if (firstIn != null)
      {
        nL inCursor = node.V(firstIn);
        do
        {
          LZ edge = inCursor.X;
          if (edgeOrder.a(edge) == 2)
          {
            newFirstIn = edge;
          }

          inCursor.ny();
        } while ((object) inCursor.X != (object) firstIn && newFirstIn == null);
      }

      edgeOrder.mP(node, newFirstIn);
      LZ firstOut = edgeOrder.p(node);
      LZ newFirstOut = null;
      if (firstOut != null)
      {
        nL outCursor = node.V(firstOut);
        do
        {
          LZ edge = outCursor.X;
          if (edgeOrder.a(edge) == 1)
          {
            newFirstOut = edge;
          }

          outCursor.ny();
        } while ((object) outCursor.X != (object) firstOut && newFirstOut == null);
      }

      edgeOrder.R(node, newFirstOut);
      nc.s();
    }
  }

  /// <summary>
  /// Calls U and then Gq on the planar information.
  /// </summary>
  public void ca()
  {
    info.U();
    info.Gq();
  }

  /// <summary>
  /// Checks the planar information, the edge directions and the st property if checks are enabled.
  /// </summary>
  protected void verify(bool checkDirections, bool checkStGraph)
  {
    // Returns at once when checksEnabled is false, so no check below runs.
    if (!checksEnabled)
    {
      return;
    }

    if (!info.p())
    {
      throw new Exception("Not Planar!");
    }

    if (!info.j())
    {
      throw new Exception("Outer Face not set !");
    }

    if (checkDirections)
    {
      checkEdgeDirections();
    }

    if (checkStGraph && !edgeOrder.o())
    {
      throw new Exception("Not an st graph !");
    }
  }

  /// <summary>
  /// Checks whether every edge has a direction.
  /// </summary>
  protected void checkEdgeDirections()
  {
    nL tempEdge = info.k().gD();
    while (tempEdge.u)
    {
      LZ edge = tempEdge.X;
      // Stops at the first edge with direction 0 and names it in the message.
      if (edgeOrder.a(edge) == 0)
      {
        throw new Exception(jQ.K<object, object, object>("Edge has no direction (", edge, ") !", '\u0382', 'σ'));
      }

      tempEdge.s();
    }
  }

  /// <summary>
  /// Header lines use level 0 and settings lines level 3 in the nr.V calls.
  /// </summary>
  private void outputHeader()
  {
    nr.V(this, 0, "***************************************");
    nr.V(this, 0, "********   PLANAR EMBEDDING    ********");
    nr.V(this, 0, "***************************************");
    nr.V(this, 3, "\nSETTINGS:");
    nr.V(this, 3, SW.P<object, object>("  edge rerouting enabled    : ", reroutingEnabled, 150, 229));
    if (reroutingBound == -1)
    {
      nr.V(this, 3, "  no reroute iterations bound");
    }
    else
    {
      nr.V(this, 3, SW.P<object, object>("  reroute iterations        : ", reroutingBound, 598, 549));
    }

    nr.V(this, 3, string.Concat("  allow randomization       : ", randomizationAllowed, "\n"));
  }

  private void outputEdgeDirections()
  {
    nr.P(0, "*** SHOWING EDGE DIRECTIONS ***");
    nL t2 = info.k().gD();
    while (t2.u)
    {
      nr.P(0, LDM.P(new object[] { " Edge: ", t2.X, " direction: ", edgeOrder.a(t2.X) }, 'g', 127));
      t2.s();
    }
  }

  /// <summary>
  /// Dumps every face, the outer face, each node's rotation with first in and first out, and every
  /// edge's direction.
  /// </summary>
  protected void outputPlanarEmbedding()
  {
    nr.P(0, "\n******************* DEBUG INFORMATION *******************");
    nr.P(0, "SHOWING FACES");
    LDk t2 = info.J();
    while (t2.u)
    {
      nr.P(0, SW.P<object, object>("  Face: ", t2.hd(), 109, 30));
      t2.s();
    }

    nr.P(0, SW.P<object, object>("  outer face: ", info.s(), 776, 891));

    ng x30 = info.k().gp();
    nr.P(0, "\nSHOWING CIRCULAR EDGE ORDER / FIRST IN AND FIRST OUT");

    while (((LU) x30).u)
    {
      nD tj = x30.u;
      nr.P(0, SW.P<object, object>("  currentNode: ", tj, 809, 858));
      nL x31 = tj.ss();
      while (x31.u)
      {
        nr.P(0, SW.P<object, object>("    outedge: ", x31.X, 410, 489));
        x31.s();
      }

      nr.P(0, SW.P<object, object>("  first in : ", edgeOrder.a(tj), 171, 216));
      nr.P(0, SW.P<object, object>("  first out: ", edgeOrder.p(tj), 644, 759));
      x30.s();
    }

    nr.P(0, "EDGE DIRECTIONS");
    outputEdgeDirections();
    nr.P(0, "**********************************************************");
  }

  /// <summary>
  /// Costs come from the live mark map, so clearing a mark raises that edge's cost from 1 to 10.
  /// </summary>
  internal sealed class EdgeCostProvider : Qc
  {
    private nT markedEdges;

    public EdgeCostProvider(nT marked)
    {
      markedEdges = marked;
    }

    public override int J(object edge)
    {
      if (markedEdges.L(edge))
      {
        return 1;
      }

      return 10;
    }
  }
}
}
