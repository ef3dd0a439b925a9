/*
 * Runs a planar embedding in fixed stages whose inputs are set beforehand through the setters; iV
 * throws unless e4 has supplied the planar information, and it uses planarGraph from hb. iV
 * planarizes the graph and reroutes the removed directed edges one at a time. It then fixes each
 * node's first edges, resets the directions made during planarization, and inserts the removed
 * undirected edges with costs from jif, optionally rerouting them afterwards. Finally it removes
 * the augmenting edges and hands the data provider back to planarInfo. The elapsed times of three
 * stages and the counts of handled edges are kept for the getters.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace p{
internal sealed class Gls : GlM {
  #region fields
  private Gdb planarInfo;
  private Glb planarGraph;
  private WV edgeMapX;
  private WV edgeMapG;
  private WV edgeMapY;
  private WV edgeMapL;
  private WQ nodeMapN;
  private WV edgeMapT;
  private bool randomize;
  private bool rerouteEnabled;
  private GM timer;
  private int planarizationTime;
  private int insertionTime;
  private int reroutingTime;
  private int directedEdgeCount;
  private int undirectedEdgeCount;
  private bool consistencyChecks;
  /// <summary>
  /// -1 means the reroute iterations are unbounded, as PrintSettings reports.
  /// </summary>
  private int maxRerouteIterations = -1;
  /// <summary>
  /// Passed to the planarizer through GdZ.a.
  /// </summary>
  private int iterationLimit = 50;

  #endregion

  public Gls() {
    planarGraph = null;
    edgeMapX = null;
    edgeMapG = null;
    edgeMapY = null;
    edgeMapL = null;
    nodeMapN = null;
    edgeMapT = null;
    timer = new GM();
  }

  #region Properties
  public void e4(Gdb value) { planarInfo = value; }

  public void a(bool value) { rerouteEnabled = value; }

  public int m() { return maxRerouteIterations; }
  public void b(int value) { maxRerouteIterations = value; }

  public bool i() { return randomize; }
  public void b(bool value) { randomize = value; }

  public int k() { return iterationLimit; }
  public void a(int value) { iterationLimit = value; }

  public void hb(Glb value) { planarGraph = value; }
  public void b(WV value) { edgeMapG = value; }
  public void a(WQ value) { nodeMapN = value; }
  public void e(WV value) { edgeMapX = value; }
  public void c(WV value) { edgeMapL = value; }
  public void d(WV value) { edgeMapY = value; }
  public void a(WV value) { edgeMapT = value; }

  public int e() { return planarizationTime; }
  public int f() { return insertionTime; }
  public int l() { return reroutingTime; }
  public int d() { return directedEdgeCount; }
  public int g() { return undirectedEdgeCount; }
  #endregion

  public void iV() {
    PrintSettings();

    if (this.planarInfo == null) throw new System.Exception("Forgot to set PlanarInformation!");

    // Linking planarGraph first makes it the direction store that every later stage reads and
    // writes.
    planarGraph.a(planarInfo);
    // Boolean edge map marking augmenting edges and their reverses; at the end it is passed back
    // to the graph through UY.
    WV reverseEdges = planarInfo.k().UV();
    Gt directionProvider = planarGraph.e();
    Glj randomizer = new Glj(planarInfo);
    randomizer.v();

    // edges without direction
    Wf undirectedEdges = new Wf();
    // Collected before planarization, so the optional rerouting at the end covers every edge that
    // started without a direction.
    WG edges = planarInfo.k().Ue();
    while (((GA)edges).e) {
      GZ edge = edges.e;
      if (planarGraph.a(edge) == 0) {
        undirectedEdges.Add(edge);
      }
      edges.V();
    }

    // When q is zero the planarization stages are skipped: only randomizer.n() runs, and the face
    // from P().hd() goes to planarInfo.d.
    if (planarInfo.k().q == 0) {
      randomizer.n();
      planarInfo.d(((Guc)planarInfo).P().hd());
      return;
    }

    // Planarity test
    GlR planarityTest = new GlR(planarInfo.k(), directionProvider, edgeMapG);
    planarityTest.s();

    // timer.B restarts the clock and timer.c reads it, so each stored time covers only the calls
    // after its own B.
    timer.B();
    Glh planarizer = new Glt();
    ((Glt)planarizer).c(randomize);
    ((GdZ)(Glt)planarizer).a(iterationLimit);
    planarizer.d6(planarGraph);
    planarizer.d7(edgeMapG);
    planarizer.Nd(planarInfo);
    planarizationTime = (int)timer.c();
    CheckConsistency(true, true);

    Wf undirectedRemoved = new Wf();
    Wf directedRemoved = new Wf();
    // Removed edges are split by direction: undirected ones are later inserted by GlO, while
    // directed ones are rerouted by Gly.
    WG removedEdges = planarizer.g().I();
    while (((GA)removedEdges).e) {
      GZ edge = removedEdges.e;
      if (directionProvider.U(edge) == 0) {
        undirectedRemoved.Add(edge);
      } else {
        directedRemoved.Add(edge);
      }
      removedEdges.V();
    }

    planarityTest.v(planarInfo, undirectedRemoved, directedRemoved);
    planarityTest.R();

    Gln network = new Gln(nodeMapN, planarGraph, edgeMapX);
    network.x(planarInfo);

    // mark augmenting edges and their reverse edges
    Wf augmentingEdges = planarizer.d2();
    WG augmentingIt = augmentingEdges.I();
    while (((GA)augmentingIt).e) {
      // Both the edge and its reverse are flagged, so a lookup on either sense finds the mark.
      reverseEdges.Y(augmentingIt.e, true);
      reverseEdges.Y(planarInfo.x(augmentingIt.e), true);
      augmentingIt.V();
    }

    // The GlX provider is installed with b here and passed again to planarInfo.a at the very end.
    GdR dataProvider = new GlX(planarInfo, edgeMapG, edgeMapL, reverseEdges, edgeMapX, edgeMapT);
    planarInfo.b(dataProvider);
    Wc target = planarizer.d4();
    Wc source = planarizer.d3();

    // insertionTime is read only after insertion, so it covers both the rerouting of directed
    // edges and the insertion of undirected ones.
    timer.B();
    Gly rerouter = new Gly(planarInfo, planarGraph, source, target);
    rerouter.a(edgeMapG);
    rerouter.b(edgeMapY);
    // Counted before the loop, which runs until the list's M reports it empty.
    directedEdgeCount = directedRemoved.w;
    while (!directedRemoved.M) {
      GZ edge = (GZ)directedRemoved.w();
      rerouter.E(edge, directedRemoved, augmentingEdges);
      CheckConsistency(true, true);
    }

    // First edges are fixed and reversed edges lose their direction before the undirected edges
    // are inserted.
    s(planarGraph, reverseEdges, source, target);
    randomizer.n();
    ResetEdgeDirections(planarizer.d5());
    network.E(planarInfo);

    GlO inserter = new GlO(planarInfo);
    // Costs for insertion: edges marked in reverseEdges cost 1, all others cost 10.
    WV edgeCosts = new Gls.jif(reverseEdges);
    inserter.a(edgeCosts);
    inserter.x(undirectedRemoved);
    CheckConsistency(false, false);
    undirectedEdgeCount = undirectedRemoved.w;
    insertionTime = (int)timer.c();

    timer.B();
    // The timer restarts even when rerouting is disabled, so reroutingTime then measures only this
    // check.
    if (rerouteEnabled) {
      inserter.x(maxRerouteIterations, undirectedEdges);
    }
    reroutingTime = (int)timer.c();

    ((Guc)planarInfo).Q();
    ClearAugmentation(augmentingEdges, reverseEdges);
    planarInfo.k().UY(reverseEdges);
    planarInfo.a(dataProvider);
  }

  /// <summary>
  /// For every node where both Gsy.jTf.G calls return false, resets the first incoming and outgoing
  /// edges the same way Glb.me does. Then, for every node, it moves the first outgoing edge forward
  /// past reversed edges, and the first incoming edge likewise. Last, every reversed edge's
  /// direction becomes 0.
  /// </summary>
  public void s(Glb embedding, WV reversed, Wc source, Wc target) {
    zaldaNia.jalsaTro.Algorithms.Graph g = planarInfo.k();
    Wu nit0 = g.Ug();

    // assure consistency in node order
    while (nit0.e) {
      Wc n = nit0.h;

      if (!Gsy.jTf.G<object, object>(source, n, 212, 167)
          && !Gsy.jTf.G<object, object>(target, n, 534, 613)) {
        WG edges = n.wk();

        // skip edges without direction
        while (((GA)edges).e && embedding.a(edges.e) == 0) {
          edges.lb();
        }

        int firstDir = embedding.a(edges.e);
        int otherDir = (firstDir == 2) ? 1 : 2;

        while (((GA)edges).e && embedding.a(edges.e) != otherDir) {
          edges.lb();
        }
        if (embedding.a(edges.e) == 2) {
          embedding.me(nit0.h, edges.e);
        } else {
          embedding.F(nit0.h, edges.e);
        }

        while (((GA)edges).e && embedding.a(edges.e) != firstDir) {
          edges.lb();
        }
        if (embedding.a(edges.e) == 2) {
          embedding.me(nit0.h, edges.e);
        } else {
          embedding.F(nit0.h, edges.e);
        }
      }

      // first outgoing edge must not be a reversed edge
      GZ firstOut = planarGraph.E(n);
      if (firstOut != null) {
        // Cleared first, so the node keeps null if the walk meets an edge whose direction is not 1
        // or comes back to the start without finding an unreversed edge.
        planarGraph.F(n, null);
        WG cursor = n.s(firstOut);
        while (true) {
          GZ edge = cursor.e;
          if (planarGraph.a(edge) != 1) break;
          if (!reversed.z(edge)) {
            planarGraph.F(n, edge);
            break;
          }
          cursor.lb();
          if (cursor.e == firstOut) break;
        }
      }

      // first incoming edge must not be a reversed edge
      GZ firstIn = planarGraph.a(n);
      if (firstIn != null) {
        // Same walk for incoming edges, which have direction 2.
        planarGraph.me(n, (GZ)null);
        WG cursor = n.s(firstIn);
        while (true) {
          GZ edge = cursor.e;
          if (planarGraph.a(edge) != 2) break;
          if (!reversed.z(edge)) {
            planarGraph.me(n, edge);
            break;
          }
          cursor.lb();
          if (cursor.e == firstIn) break;
        }
      }

      nit0.V();
    }

    // Runs after the node loop, because the walks above still need the directions of reversed
    // edges to pass over them.
    WG allEdges = g.Ue();
    while (((GA)allEdges).e) {
      GZ edge = allEdges.e;
      if (reversed.z(edge)) {
        planarGraph.me(edge, 0);
      }
      allEdges.V();
    }
  }

  /// <summary>
  /// Does nothing when there are no augmenting edges. Otherwise it passes them to planarInfo.a,
  /// clears the mark on every edge still in the graph, and calls Q.
  /// </summary>
  private void ClearAugmentation(Wf augmentingEdges, WV reverseEdges) {
    if (!augmentingEdges.M) {
      planarInfo.a(augmentingEdges);
      WG furtherEdges = planarInfo.k().Ue();
      while(((GA)furtherEdges).e) {
        reverseEdges.Y(furtherEdges.e, false);
        furtherEdges.V();
      }

      ((Guc)planarInfo).Q();
    }
  }

  /// <summary>
  /// Sets direction 0 on each given edge and on every edge of its Ne chain together with that
  /// edge's reverse. It then repairs first edges: from each node's old first incoming edge it walks
  /// at most one full circle with lb and takes the first edge of direction 2, or null if there is
  /// none. First outgoing edges are repaired the same way with direction 1.
  /// </summary>
  private void ResetEdgeDirections(WG edges) {
    GZ edge;
    while (((GA)edges).e) {
      edge = edges.e;
      planarGraph.me(edge, 0);
      WG chain = planarInfo.Ne(edge);
      while (((GA)chain).e) {
        planarGraph.me(chain.e, 0);
        planarGraph.me(planarInfo.x(chain.e), 0);
        chain.V();
      }
      edges.V();
    }

    Wu nodes = planarInfo.k().Ug();
    while (nodes.e) {
      Wc node = nodes.h;

      GZ firstIn = planarGraph.a(node);
      GZ newFirstIn = null;
      if (firstIn != null) {
        WG cursor = node.s(firstIn);
        // The do-while tests the starting edge itself before moving, and stops on returning to it
        // or once a match is found.
        do {
          GZ candidate = cursor.e;
          if (planarGraph.a(candidate) == 2) {
            newFirstIn = candidate;
          }
          cursor.lb();
        } while (cursor.e != firstIn && newFirstIn == null);
      }
      planarGraph.me(node, newFirstIn);

      GZ firstOut = planarGraph.E(node);
      GZ newFirstOut = null;
      if (firstOut != null) {
        WG cursor = node.s(firstOut);
        do {
          GZ candidate = cursor.e;
          if (planarGraph.a(candidate) == 1) {
            newFirstOut = candidate;
          }
          cursor.lb();
        } while (cursor.e != firstOut && newFirstOut == null);
      }
      planarGraph.F(node, newFirstOut);

      nodes.V();
    }
  }

  public void iY() {
    planarInfo.E();
    planarInfo.ql();
  }

#region private things
  /// <summary>
  /// Returns at once unless consistencyChecks is set. Otherwise it throws on the first failing
  /// test, in the order planarity, outer face, edge directions (when drawing), then one source and
  /// one sink (when stGraph).
  /// </summary>
  protected void CheckConsistency(bool drawing, bool stGraph) {
    if (!consistencyChecks) return;
    if (planarInfo.p()) {
      if (planarInfo.j()) {
        if (drawing) CheckEdgeDirections();
        if (stGraph) {
          if (!planarGraph.o()) throw new System.Exception("Not an st graph !");
        }
      } else {
        throw new System.Exception("Outer Face not set !");
      }
    } else {
      throw new System.Exception("Not Planar!");
    }
  }

  /// <summary>
  /// Throws at the first edge whose direction is still 0.
  /// </summary>
  protected void CheckEdgeDirections() {
    WG edges = planarInfo.k().Ue();
    while (((GA)edges).e) {
      if (planarGraph.a(edges.e) == 0)
        throw new System.Exception("Edge has no direction (" + edges.e + ") !");
      edges.V();
    }
  }

  /// <summary>
  /// Logs the settings through Wd.O at levels 0 and 3; a reroute bound of -1 is reported as no
  /// bound.
  /// </summary>
  private void PrintSettings() {
    Wd.O(this, 0, "***************************************");
    Wd.O(this, 0, "********   PLANAR EMBEDDING    ********");
    Wd.O(this, 0, "***************************************");
    Wd.O(this, 3, "\nSETTINGS:");
    Wd.O(this, 3, yu.R<object, object>("  edge rerouting enabled    : ", (object)rerouteEnabled, 'ǐ', 480));
    if (maxRerouteIterations == -1){
      Wd.O(this, 3, "  no reroute iterations bound");
    } else {
      Wd.O(this, 3, yu.R<object, object>("  reroute iterations        : ", (object)maxRerouteIterations, 'ʢ', 658));
    }
    Wd.O(this, 3, string.Concat((object)"  allow randomization       : ", (object)randomize, (object)"\n"));
  }

  private void PrintEdgeDirections() {
    Wd.j(0, "*** SHOWING EDGE DIRECTIONS ***");
    WG edges = planarInfo.k().Ue();
    GZ edge;
    while(((GA)edges).e) {
      edge = edges.e;
      Wd.j(0, " Edge: " + edge + " direction: " + planarGraph.a(edge));
      edges.V();
    }
  }

  /// <summary>
  /// Logs every face, the outer face, each node's edges with its first incoming and outgoing edges,
  /// and then all edge directions.
  /// </summary>
  protected void PrintDebugInformation() {
    Wd.j(0, "\n******************* DEBUG INFORMATION *******************");
    Wd.j(0, "SHOWING FACES");
    Gks faces = ((Guc)planarInfo).P();
    while (faces.e) {
      Wd.j(0, yu.R<object, object>("  Face: ", faces.hd(), 'ɹ', 585));
      faces.V();
    }

    Wd.j(0, yu.R<object, object>("  outer face: ", planarInfo.s(), 'Ɂ', 625));

    Wu nit0 = planarInfo.k().Ug();
    Wd.j(0, "\nSHOWING CIRCULAR EDGE ORDER / FIRST IN AND FIRST OUT");
    while(nit0.e) {
      Wc n = nit0.h;
      Wd.j(0, yu.R<object, object>("  currentNode: ", n, 'ç', 215));
      WG lit0 = n.wk();

      while (((GA)lit0).e) {
        Wd.j(0, yu.R<object, object>("    outedge: ", lit0.e, 'Ĝ', 300));
        lit0.V();
      }

      Wd.j(0, yu.R<object, object>("  first in : ", planarGraph.a(n), 'Ρ', 913));
      Wd.j(0, yu.R<object, object>("  first out: ", planarGraph.E(n), 'ϲ', 962));
      nit0.V();
    }

    Wd.j(0, "EDGE DIRECTIONS");
    PrintEdgeDirections();

    Wd.j(0, "**********************************************************");
  }


#endregion
  /// <summary>
  /// Edge cost map for GlO that returns 1 for edges marked in reversedEdges and 10 for any other
  /// edge.
  /// </summary>
  internal sealed class jif : Xf {
    private WV reversed;
    public jif(WV reversedEdges)
    :
    base() {
      reversed = reversedEdges;
    }

    public override int U(object edge) {
      if (reversed.z(edge)) return 1;
      return 10;
    }
  }
}
}
