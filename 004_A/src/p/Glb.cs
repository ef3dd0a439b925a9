/*
 * Keeps, per node, a first incoming and first outgoing edge and, per edge, an integer direction (0
 * for none, 1 and 2 for the two senses), both held in maps taken from the graph in the
 * constructor. After a(Gdb) links it to the planar information, the update methods keep these
 * values consistent when an edge is split into a chain (im) or a chain is merged into one edge
 * (ir). In both cases directions pass to the new edges and their reverses get the inverted value.
 * Any first-edge reference to a replaced edge moves to its replacement. o() and P() inspect the
 * result.
 */
namespace p{
internal sealed class Glb : GdR {
  #region fields
  protected WQ nodeInfos;
  protected WV edgeDirections;
  protected Gdb planarInfo;
  protected zaldaNia.jalsaTro.Algorithms.Graph graph;
  #endregion

  public Glb(zaldaNia.jalsaTro.Algorithms.Graph g)  {
    planarInfo = null;
    graph = null;
    graph = g;
    nodeInfos = g.Uk();
    edgeDirections = g.UV();
  }

#region DataProvider
  #region EdgeLists
  public void a(Gdb planarInterface) {
    planarInfo = planarInterface;
    // Registration is two-way: planarInterface receives this object through b. planarInfo must be
    // set before im, ir, Xq or the helpers are used, because they all call into it.
    planarInterface.b(this);
  }

  public void L() {
    graph.Uj(nodeInfos);
    graph.UY(edgeDirections);
  }

  /// <summary>
  /// Sets the node's first incoming edge; F below sets the first outgoing one, and a and E read
  /// them back.
  /// </summary>
  public void me(Wc n, GZ e) {
    GetNodeInfo(n).B(e);
  }

  public void F(Wc n, GZ e) {
    GetNodeInfo(n).E(e);
  }

  public GZ a(Wc n) {
    return GetNodeInfo(n).t();
  }

  public GZ E(Wc n) {
    return GetNodeInfo(n).x();
  }
  #endregion

  #region EdgeDirection
  public int a(GZ e) {
    return edgeDirections.U(e);
  }

  public void me(GZ e, int dir) {
    edgeDirections.J(e, dir);
  }

  /// <summary>
  /// Replaces path by the chain edges, which runs from path's source X to its target s. Each chain
  /// edge takes path's direction and its reverse the inverted one, so with pathDir 1 every chain
  /// edge gets 1 and every reverse gets 2.
  /// </summary>
  public void im(GZ path, GZ[] edges) {
    Wc source = path.X;
    Wc target = path.s;
    int pathDir = edgeDirections.U(path);
    int reverseDir = invert(pathDir);

    for (int i = 0; i < edges.Length; i++) {
      edgeDirections.J(edges[i], pathDir);
      edgeDirections.J(planarInfo.x(edges[i]), reverseDir);
    }

    GZ reversePath = planarInfo.x(path);
    GZ firstEdge = edges[0];
    // The far node sees the chain through the reverse of its last edge, so that reverse takes over
    // wherever reversePath was a first edge there.
    GZ lastEdge = planarInfo.x(edges[edges.Length-1]);


    if (path == a(source)) {
      me(source, firstEdge);
    }

    if (path == E(source)) {
      F(source, firstEdge);
    }


    // When path has no reverse, the target's first edges are left as they are.
    if (reversePath != null) {
      if (reversePath == a(target)) {
        me(target, lastEdge);
      }

      if (reversePath == E(target)) {
        F(target, lastEdge);
      }
    }
  }

  /// <summary>
  /// The reverse of the last path edge is the edge that starts at the far node, which is why it is used as the
  /// second anchor.
  /// </summary>
  public void ir(GZ[] path, GZ e) {

    GZ reverseEdge = planarInfo.x(e);

    // from leaves the near node and to, the reverse of the last edge, leaves the far node; each is
    // compared with the first edges stored at its own X node.
    GZ from = path[0];
    GZ to = planarInfo.x(path[path.Length-1]);

    if (E(from.X) == from) {
      F(from.X, e);
    }

    if (a(from.X) == from) {
      me(from.X, e);
    }

    if (E(to.X) == to) {
      F(to.X, reverseEdge);
    }

    if (a(to.X) == to) {
      me(to.X, reverseEdge);
    }

    // Directions are set after the first edges: e copies the first path edge's value and
    // reverseEdge gets the inverse, e.g. 2 gives 1.
    edgeDirections.J(e, edgeDirections.U(from));
    edgeDirections.J(reverseEdge, invert(edgeDirections.U(e)));
  }


  /// <summary>
  /// Mirrors e's current direction onto its reverse as the inverted value.
  /// </summary>
  public void Xq(GZ e, Gki[] inserted, Gki[] removed) {
    int newDir = edgeDirections.U(e);
    edgeDirections.J(planarInfo.x(e), invert(newDir));
  }
  #endregion

  #region NodeOrder
  public void Xm(GZ e, Gki[] inserted, Gki[] removed) {
  }
  #endregion

  #region Notifier

  public Gt e()  {
    return new EdgeDirectionProvider(this);
  }
  #endregion

  #region Consistency
  /// <summary>
  /// Nodes whose directed edges all have direction 2 count as sinks, and nodes whose directed edges
  /// all have direction 1 count as sources. Undirected edges are ignored, and a node with no
  /// directed edge counts toward neither. The result is true only for exactly one of each, and a
  /// node with directions 1 and 2 counts as neither.
  /// </summary>
  public bool o() {
    int sinkCount = 0;
    int sourceCount = 0;
    Wu nodes = graph.Ug();
    while (nodes.e) {
      int forwardCount = 0;
      int backwardCount = 0;
      WG edges = nodes.h.wk();
      while (((GA)edges).e) {
        int type = a(edges.e);
        if (type == 1) {
          forwardCount++;
        } else if (type == 2) {
          backwardCount++;
        }
        edges.V();
      }

      if (forwardCount == 0 && backwardCount > 0) {
        sinkCount++;
      } else if (forwardCount > 0 && backwardCount == 0) {
        sourceCount++;
      }
      nodes.V();
    }

    return sinkCount == 1 && sourceCount == 1;
  }

  #endregion

  #region Helpers
  /// <summary>
  /// For each node where both Gsy.jTf.G calls return false, walks the edge list with lb past
  /// undirected edges, then to the first edge whose direction differs from the first directed one,
  /// then on to the next edge with the first direction. Each edge found becomes first incoming when
  /// its direction is 2 and first outgoing otherwise. With directions 1,1,2,2, the third edge
  /// becomes first incoming.
  /// </summary>
  public void me(Wc excludedSource, Wc excludedTarget)  {
    zaldaNia.jalsaTro.Algorithms.Graph g = planarInfo.k();
    Wu nodes = g.Ug();

    while (nodes.e) {
      if (!Gsy.jTf.G<object, object>(excludedSource, nodes.h, 899, 1008)
          && !Gsy.jTf.G<object, object>(excludedTarget, nodes.h, 449, 434)) {
        WG edges = nodes.h.wk();

        // skip edges without direction
        while (((GA)edges).e && edgeDirections.U(edges.e) == 0) {
          edges.lb();
        }

        int firstDir = edgeDirections.U(edges.e);
        int otherDir = (firstDir == 2) ? 1 : 2;

        while (((GA)edges).e && edgeDirections.U(edges.e) != otherDir) {
          edges.lb();
        }
        if (edgeDirections.U(edges.e) == 2) {
          me(nodes.h, edges.e);
        } else {
          F(nodes.h, edges.e);
        }

        while (((GA)edges).e && edgeDirections.U(edges.e) != firstDir) {
          edges.lb();
        }
        if (edgeDirections.U(edges.e) == 2) {
          me(nodes.h, edges.e);
        } else {
          F(nodes.h, edges.e);
        }
      }
      nodes.V();
    }
  }
  #endregion
#endregion

  /// <summary>
  /// Builds a text listing each node of the planar information's graph with its first incoming and
  /// first outgoing edges.
  /// </summary>
  public string P() {
    System.Text.StringBuilder sb = new System.Text.StringBuilder("\n");
    Wu it = planarInfo.k().Ug();
    while (it.e) {
      Wc n = it.h;
      sb.Append("Node: ").Append(n).Append(" First Incoming: ").
          Append(a(n)).Append(" First Outgoing: ").Append(E(n)).Append("\n");
      it.V();
    }
    return sb.ToString();
  }

  /// <summary>
  /// Swaps 1 and 2, keeps 0, and maps any other value to -1.
  /// </summary>
  private static int invert(int dir) {
    switch (dir) {
      case 1: return 2;
      case 0: return 0;
      case 2: return 1;
    }
    return -1;
  }

  /// <summary>
  /// Holder for a node's two first edges; both stay null until set.
  /// </summary>
  public sealed class jia {
    private GZ firstIncoming;
    private GZ firstOutgoing;

    internal void B(GZ e) {
      firstIncoming = e;
    }

    internal void E(GZ e) {
      firstOutgoing = e;
    }

    internal GZ t()
    {
      return firstIncoming;
    }

    internal GZ x()
    {
      return firstOutgoing;
    }
  }

  /// <summary>
  /// Creates and stores a holder on first access, so reads for an unseen node return null edges
  /// rather than failing.
  /// </summary>
  protected jia GetNodeInfo(Wc n) {
    jia nc = (jia)nodeInfos.g(n);
    if (nc == null) {
      nc = CreateNodeInfo();
      nodeInfos.V(n, nc);
    }
    return nc;
  }

  protected jia CreateNodeInfo() {
    return new jia();
  } 

  /// <summary>
  /// Adapter that exposes the stored direction values through uW's U method.
  /// </summary>
  private sealed class EdgeDirectionProvider : uW {
    private readonly Glb owner;
    public EdgeDirectionProvider(Glb planarGraph)
    :
    base() {
      owner = planarGraph;
    }

    public override int U(object edge) {
      return owner.a((GZ)edge);
    }
  }
}
}
