using System;
using System.Collections;

using A;


namespace A
{  
  /// <summary>
  /// Layout stage that temporarily hides the marked non-tree edges and some nodes, connects separate components,
  /// lets its core layout algorithm arrange the remaining graph and afterwards routes the reinserted edges
  /// with a separate edge router.
  /// </summary>
  public class TreeReductionStage : JG 
  {
	YCE myInnerCore;
	object myCoreDataMapKey;
    /// <summary>
    /// Initializes a new <see cref="TreeReductionStage"/> instance.
    /// </summary>
    public TreeReductionStage()
    {
    }
    /// <summary>
    /// Data provider key that marks the non-tree edges of the graph.
    /// </summary>
    public static readonly object NON_TREE_EDGES_DPKEY = "TreeReductionStage#NON_TREE_EDGES_DPKEY";

	/// <summary>
	/// Indicates if an instance of this stage is suited to layout the given layout graph, that is
	/// whether it is a compatible layout stage.
	/// </summary>
    /// <returns>
    /// true if this stage can layout graphs with the given characteristics, false otherwise.
    /// </returns>
    /// <param name="graph">the graph to be laid out</param>
	public override bool RF(FZE graph)
    {
      return true;
    }

    /// <summary>
    /// Creates edges between the component nodes of the children of the given node.
    /// </summary>
    static UBE CreateConnectingEdges(KSE root, OIC decomposition, OBE componentIds, KSE[] componentNodes)
    {
      UBE createdEdges = new UBE();
      zaldaNia.jalsaTro.Algorithms.Graph decompositionGraph = decomposition.K;
      KSE connector = null;
      for (REE nc = decomposition.M(root).OS(); nc.O; nc.G())
      {
        KSE node = nc.RE;
        if (!decomposition.D(node))
        {
          int component = componentIds.J(node);
          KSE componentNode = componentNodes[component];
          // The first child of this kind becomes the connector, and each later child with another
          // component node gets one edge to it.
          if (connector == null)
          {
            connector = componentNode;
          }
          else if (componentNode != connector)
          {
            createdEdges.M(decompositionGraph.ZE(connector, componentNode));
            // Later children of this kind that share the same component are joined through the
            // connector, so each pair gets at most one new edge.
            componentNodes[component] = connector;
          }
        }
      }
      return createdEdges;
    }

    /// <summary>
    /// Creates auxiliary edges that connect the separate components of the graph.
    /// </summary>
    static UBE ConnectComponents(FZE graph)
    {
      UBE createdEdges = new UBE();
      // Runs only when the OIC check holds and the PEE check fails. Otherwise no edges are created
      // and the list stays empty.
      if (OIC.EE(graph) && !PEE.T(graph))
      {
        IEE componentIds = TJC.L();
        int componentCount = PEE.S((zaldaNia.jalsaTro.Algorithms.Graph)graph, componentIds);
        KSE[] componentNodes = new KSE[componentCount];
        VDC componentFilter = new VDC(graph, componentIds);
        for (int i = 0; i < componentCount; i++)
        {
          componentFilter.Q(i);
          // While filter i is active, this picks the node from PCE.Q if PCE.F holds for that part,
          // and the first visible node otherwise.
          componentNodes[i] = PCE.F(graph) ? PCE.Q(graph) : graph.TS;
        }
        componentFilter.G();

        OIC decomposition = new OIC(graph);
        for (REE nc = decomposition.Q(decomposition.Z).OS(); nc.O; nc.G())
        {
          KSE node = nc.RE;
          if (decomposition.D(node))
          {
            createdEdges.BS(CreateConnectingEdges(node, decomposition, (OBE)componentIds, componentNodes));
          }
        }
        // Releases the decomposition before returning.
        decomposition.W();
      }
      return createdEdges;
    }

	/// <summary>
	/// Hides the marked non-tree edges, performs the core layout on the remaining graph
	/// and afterwards routes the reinserted edges.
	/// </summary>
	public override void PF(FZE graph)
    {
      OBE nonTreeEdgeMarks = graph.RE(NON_TREE_EDGES_DPKEY);
      UBE nonTreeEdges = new UBE();
      if (nonTreeEdgeMarks != null)
      {
        for (YBE ec = graph.ZS(); ec.O; ec.G())
        {
          if (nonTreeEdgeMarks.M(ec.PE))
          {
            graph.YE(ec.PE);
            nonTreeEdges.M(ec.PE);
          }
        }
      }

      UBE auxiliaryEdges = ConnectComponents(graph);
      VSE hiddenNodes = CollectHiddenNodes(graph);
      KDC nodeHider = null;
      if (!hiddenNodes.G)
      {
        nodeHider = new KDC(graph);
        nodeHider.J(hiddenNodes);
      }

      UBE prunedEdges = PEE.P(graph);
      UBE skippedEdges = BCE.R(graph);
      UBE routedEdges = new UBE(graph.ZS());
      routedEdges.ZE(skippedEdges);
      for (YBE ec = prunedEdges.DS(); ec.O; ec.G())
      {
        // Pruned edges are put back before the routed set is captured, so the core layout sees
        // them.
        graph.ME(ec.PE);
      }

      // The set is built before the hidden nodes come back, so it holds only the edges that were
      // visible up to this point.
      IAC routedEdgeSet = new IAC((DES)routedEdges);
      if (nodeHider != null)
      {
        nodeHider.Q();
        // Edges at the restored nodes are added to the routed set unless the set already holds
        // them, so no edge is listed twice.
        for (REE nc = hiddenNodes.OS(); nc.O; nc.G())
        {
          for (YBE ec = nc.RE.ME(); ec.O; ec.G())
          {
            ABE edge = ec.PE;
            if (routedEdgeSet.M(edge))
            {
              routedEdges.M(edge);
            }
          }
        }
      }

      // The routed edges are hidden only now, after the hidden nodes are back, so edges at those
      // nodes are hidden together with the rest.
      for (YBE ec = routedEdges.DS(); ec.O; ec.G())
      {
        graph.YE(ec.PE);
      }
      // Runs the core layout with the routed edges hidden, so it only arranges the graph that is
      // left.
      TK(graph);
      for (YBE ec = routedEdges.DS(); ec.O; ec.G())
      {
        // Reinserts the routed edges before the non-tree edges, in the reverse order of hiding.
        graph.OE(ec.PE);
      }
      for (YBE ec = nonTreeEdges.DS(); ec.O; ec.G())
      {
        graph.OE(ec.PE);
      }

      // The non-tree edges were hidden before the core layout, so they are routed as well.
      routedEdges.BS(nonTreeEdges);
      XBE routingMarks = graph.BC();
      for (YBE ec = routedEdges.DS(); ec.O; ec.G())
      {
        routingMarks.U(ec.PE, true);
      }
      // The auxiliary edges are removed before routing, so the router never sees the temporary
      // component links.
      for (YBE ec = auxiliaryEdges.DS(); ec.O; ec.G())
      {
        graph.ME(ec.PE);
      }
      RouteEdges(graph, routingMarks);
      // The node/edge map from BC is handed back through SC once routing is done.
      graph.SC(routingMarks);
    }

    /// <summary>
    /// Collects the nodes that are hidden during the core layout.
    /// </summary>
    static VSE CollectHiddenNodes(FZE graph)
    {
      VSE nodes = new VSE();
      if (OIC.EE(graph))
      {
        OIC decomposition = new OIC(graph);
        for (REE nc = graph.IS(); nc.O; nc.G())
        {
          KSE node = nc.RE;
          // A node is hidden only when both the D check holds and its child list from Q is not
          // empty.
          if (decomposition.D(node) && !decomposition.Q(node).G)
          {
            nodes.M(node);
          }
        }
        decomposition.W();
      }
      return nodes;
    }

    /// <summary>
    /// Routes the marked edges with the edge router, if one is set.
    /// </summary>
    protected virtual void RouteEdges(FZE graph, XBE edgeMarks)
    {
      // Without an edge router, the marked edges stay as the core layout left them.
      if (myInnerCore == null)
      {
        return;
      }
      // If a map was already registered under the key, it is saved here and registered again after
      // routing.
      OBE previousMarks = null;
      if (myCoreDataMapKey != null)
      {
        previousMarks = graph.RE(myCoreDataMapKey);
        graph.LC(myCoreDataMapKey, edgeMarks);
      }
      if (myInnerCore is MarkedEdgeRouter)
      {
        ((MarkedEdgeRouter)myInnerCore).MarkedEdges = edgeMarks;
      }
      myInnerCore.PF(graph);
      // TC runs even when the key is null.
      graph.TC(myCoreDataMapKey);
      if (previousMarks != null)
      {
        graph.LC(myCoreDataMapKey, previousMarks);
      }
    }

    /// <summary>
    /// The layout algorithm that routes the reinserted edges.
    /// </summary>
    public virtual YCE EdgeRouter
    {
      get
      {
        return myInnerCore;
      }
      set
      {
        myInnerCore = value;
      }
    }

    /// <summary>
    /// The data provider key under which the edges to route are marked for the edge router.
    /// </summary>
    public virtual object EdgeRouterDataMapKey
    {
      get
      {
        return myCoreDataMapKey;
      }
      set
      {
        myCoreDataMapKey = value;
      }
    }

    /// <summary>
    /// Creates the default edge router.
    /// </summary>
    public virtual YCE CreateEdgeRouter()
    {
      return new MarkedEdgeRouter();
    }

    internal class MarkedEdgeRouter : YCE
    {
      internal OBE MarkedEdges;

      public MarkedEdgeRouter()
      {
      }

      public virtual bool RF(FZE graph)
      {
        return true;
      }

      public virtual void PF(FZE graph)
      {
        if (MarkedEdges != null)
        {
          for (YBE ec = graph.ZS(); ec.O; ec.G())
          {
            if (MarkedEdges.M(ec.PE))
            {
              EJE.G(graph, ec.PE);
            }
          }
        }
      }
    }

  }

  /// <summary>
  /// Compares edges by a coordinate value of their source nodes.
  /// </summary>
  public class NODCByValueComparer : IComparer, TLE.GPE {

    public virtual int Compare(Object a, Object b) {
      KSE source1 = ((ABE)a).G;
      KSE source2 = ((ABE)b).G;
      FZE graph = (FZE) source1.H;
      // The factor 100 makes differences below one coordinate unit still count in the result. For
      // example, 0.3 becomes 30 before MAC.S is applied.
      double result = 100d*(graph.YC(source1) - graph.YC(source2));
     
      return MAC.S(result);
    }
	

  }
}
