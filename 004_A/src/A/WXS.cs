/*
 * Wraps another OXS planarizer and runs it on one block at a time, as split by PEE, while all
 * edges outside the current block are hidden. After each block, every node's in-edges, out-edges
 * and remaining edges are saved into four node maps that grow across blocks. Once every edge is
 * visible again and the removed ones are re-hidden, AssignCircularOrders rebuilds each node's edge
 * order from these maps. HE must be called before KE, Q throws until KE has finished, and P frees
 * the maps at the end of KE.
 */
using System;

namespace A
{
  internal class WXS : OXS
  {
    private OXS planarizer;
    private ABC planarInfo;
    private AGS subgraph;
    private zaldaNia.jalsaTro.Algorithms.Graph graph;
    private UBE planarEdges;
    private UBE removedEdges;
    private UBE extraEdges;
    /// <summary>
    /// Set only at the end of KE, and Q refuses to answer until it is true.
    /// </summary>
    private bool planarized;
    private IEE inOrderMap;
    private IEE outOrderMap;
    private IEE firstRestMap;
    private IEE secondRestMap;
    private XBE externalMap;
    private XBE componentMap;
    private XBE undirectedEdges;

    public WXS(OXS algorithm)
    {
      planarizer = algorithm;
      planarEdges = new UBE();
      removedEdges = new UBE();
      extraEdges = new UBE();
      planarized = false;
    }

    /// <summary>
    /// Computes the planarization for the given graph, one biconnected component at a time.
    /// </summary>
    public virtual void KE(AGS layoutGraph)
    {
      UBE allEdges = null;
      UBE blockEdges = null;
      UBE subgraphEdges;
      YBE edges;
      UBE[] blocks = null;
      VSE isolatedNodes = new VSE();
      subgraph = layoutGraph;
      graph = layoutGraph.Q();
      inOrderMap = graph.XS();
      outOrderMap = graph.XS();
      firstRestMap = graph.XS();
      secondRestMap = graph.XS();
      // Marks the edges whose direction in planarInfo is 0; SavePlanarization reads these marks.
      undirectedEdges = graph.BC();
      for (edges = graph.ZS(); edges.O; edges.G())
      {
        if (planarInfo.S(edges.PE) == 0)
          undirectedEdges.U(edges.PE, true);
      }
      ABE outerEdge = null;
      componentMap = graph.BC();
      blocks = this.S(layoutGraph, componentMap);
      // Every edge starts hidden, so each block below sees only its own edges.
      allEdges = HideAllEdges(graph);
      for (int blockIndex = 0; blockIndex < blocks.Length; blockIndex++)
      {
        blockEdges = blocks[blockIndex];
        for (edges = blockEdges.DS(); edges.O; edges.G())
        {
          graph.OE(edges.PE);
        }
        isolatedNodes.Clear();
        // Nodes whose KE is zero are hidden while the planarizer runs and unhidden afterwards, so
        // it sees only the nodes of this block.
        for (REE nodes = graph.IS(); nodes.O; nodes.G())
        {
          KSE node = nodes.RE;
          if (node.KE == 0)
          {
            isolatedNodes.M((object)node);
            graph.YE(nodes.RE);
          }
        }
        HDC.T((object)this, 0, (object)"Compute Planar Subgraph for biconnected component...");
        planarizer.KE(subgraph);
        HDC.T((object)("BCC " + blockIndex + ":" + graph));
        // Overwritten for each block, so only the last block's value reaches subgraph.T at the
        // end.
        outerEdge = subgraph.W().S().PE;
        HDC.T((object)this, 0, (object)"Save planarization...");
        SavePlanarization(inOrderMap, outOrderMap, firstRestMap, secondRestMap, undirectedEdges);
        HDC.T((object)this, 0, (object)"Store hidden edges...");
        subgraphEdges = planarizer.Q();
        for (edges = subgraphEdges.DS(); edges.O; edges.G())
        {
          planarEdges.M((object)edges.PE);
        }
        if (planarizer.DE() != null)
        {
          for (edges = planarizer.DE().DS(); edges.O; edges.G())
          {
            removedEdges.M((object)edges.PE);
            allEdges.M((object)edges.PE);
          }
        }
        if (planarizer.JE() != null)
          extraEdges.D((JU)planarizer.JE());
        for (REE nodes = isolatedNodes.OS(); nodes.O; nodes.G())
        {
          graph.OE(nodes.RE);
        }
        // Edges still visible that subgraph.W accepts are added to allEdges. Every visible edge is
        // then hidden, so the next block starts empty.
        for (edges = graph.ZS(); edges.O; edges.G())
        {
          if (subgraph.W(edges.PE))
            allEdges.M((object)edges.PE);
          graph.YE(edges.PE);
        }
      }
      for (edges = allEdges.DS(); edges.O; edges.G())
      {
        graph.OE(edges.PE);
      }
      // After every edge is unhidden, the removed edges are hidden, so the graph shows only the
      // edges the planarizer kept.
      for (edges = removedEdges.DS(); edges.O; edges.G())
      {
        graph.YE(edges.PE);
      }
      AssignCircularOrders();
      subgraph.H();
      subgraph.T(subgraph.G(outerEdge));
      planarized = true;
      // Frees the order maps, the component map and the undirected marks once AssignCircularOrders
      // has used them.
      P();
    }

    public virtual UBE Q()
    {
      if (planarized)
        return planarEdges;
      throw new System.Exception("Invalid Execution Order: call 'createPlanarization' first!");
    }

    private void SavePlanarization(IEE inMap, IEE outMap, IEE firstMap, IEE secondMap, XBE edgeMarks)
    {
      for (REE nodes = this.graph.IS(); nodes.O; nodes.G())
      {
        KSE node = nodes.RE;
        ABE firstIn = planarInfo.S(node);
        ABE firstOut = planarInfo.P(node);
        UBE inEdges = (UBE)inMap.Q(node);
        if (inEdges == null)
          inEdges = new UBE();
        UBE outEdges = (UBE)outMap.Q(node);
        if (outEdges == null)
          outEdges = new UBE();
        UBE firstEdges = (UBE)firstMap.Q(node);
        if (firstEdges == null)
          firstEdges = new UBE();
        UBE secondEdges = (UBE)secondMap.Q(node);
        if (secondEdges == null)
          secondEdges = new UBE();
        // allMarked stays true only if, for every edge from node.JE(), either the edge or its
        // subgraph.U counterpart is marked undirected.
        bool allMarked = true;
        for (YBE edges = node.JE(); edges.O; edges.G())
        {
          if (!undirectedEdges.M(edges.PE) && !undirectedEdges.M(this.subgraph.U(edges.PE)))
          {
            allMarked = false;
            break;
          }
        }
        // In-edges are collected from first-in up to first-in or first-out, and out-edges from
        // first-out up to first-in or first-out. Lists already stored for the node by earlier
        // blocks are extended.
        if ((firstIn != null || firstOut != null) && !allMarked)
        {
          if (firstIn != null)
          {
            UBE collected = new UBE();
            YBE cursor = node.JE(firstIn);
            do
            {
              collected.V(cursor.PE);
              cursor.LE();
            }
            while ((object)cursor.PE != (object)firstIn && (object)cursor.PE != (object)firstOut);
            for (YBE edges = collected.DS(); edges.O; edges.G())
            {
              inEdges.V(edges.PE);
            }
            inMap.H(node, inEdges);
          }
          if (firstOut != null)
          {
            YBE cursor = node.JE(firstOut);
            do
            {
              outEdges.M((object)cursor.PE);
              cursor.LE();
            }
            while ((object)cursor.PE != (object)firstIn && (object)cursor.PE != (object)firstOut);
            outMap.H(node, outEdges);
          }
        }
        else if (firstEdges.Count >= secondEdges.Count)
        {
          for (YBE edges = node.JE(); edges.O; edges.G())
          {
            secondEdges.M((object)edges.PE);
          }
          secondMap.H(node, secondEdges);
        }
        else
        {
          for (YBE edges = node.JE(); edges.O; edges.G())
          {
            firstEdges.M((object)edges.PE);
          }
          firstMap.H(node, firstEdges);
        }
      }
    }

    private void AssignCircularOrders()
    {
      UBE outEdges = null;
      YBE cursor = null;
      KSE node;
      for (REE nodes = graph.IS(); nodes.O; nodes.G())
      {
        node = nodes.RE;
        // The resulting order is in-edges, then the second rest list, then out-edges, then the
        // first rest list. First-in and first-out become JS of their lists, or null when a list is
        // missing or G reports it empty.
        UBE order = new UBE();
        UBE inEdges = (UBE)inOrderMap.Q(node);
        if (inEdges == null || inEdges.G)
        {
          planarInfo.S(node, (ABE)null);
        }
        else
        {
          planarInfo.S(node, inEdges.JS());
          for (cursor = inEdges.DS(); cursor.O; cursor.G())
          {
            order.M((object)cursor.PE);
          }
        }
        UBE secondEdges = (UBE)secondRestMap.Q(node);
        if (secondEdges != null)
          order.D((DES)secondEdges);
        outEdges = (UBE)outOrderMap.Q(node);
        if (outEdges == null || outEdges.G)
        {
          planarInfo.P(node, (ABE)null);
        }
        else
        {
          planarInfo.P(node, outEdges.JS());
          for (cursor = outEdges.DS(); cursor.O; cursor.G())
          {
            order.M((object)cursor.PE);
          }
        }
        UBE firstEdges = (UBE)firstRestMap.Q(node);
        if (firstEdges != null)
          order.D((DES)firstEdges);
        // Edges are sorted by their position in order.
        node.BS(new ListOrderComparer(order));
      }
    }

    public virtual UBE DE()
    {
      return removedEdges;
    }

    public virtual YBE JE()
    {
      return extraEdges.DS();
    }

    protected virtual UBE[] S(AGS layoutGraph, XBE components)
    {
      // The count that PEE.K writes into components is passed to PEE.F, which builds one edge list
      // per block.
      int count = PEE.K(layoutGraph.Q(), components);
      return PEE.F(layoutGraph.Q(), components, count);
    }

    private UBE HideAllEdges(zaldaNia.jalsaTro.Algorithms.Graph source)
    {
      ABE edge = null;
      UBE edges = new UBE();
      YBE cursor = source.ZS();
      // Each edge is recorded before being hidden, so the returned list can unhide all of them
      // later.
      cursor.BE();
      while (cursor.O)
      {
        edge = cursor.PE;
        edges.M((object)edge);
        source.YE(edge);
        cursor.G();
      }
      return edges;
    }

    public virtual void P()
    {
      graph.EC(inOrderMap);
      graph.EC(outOrderMap);
      graph.SC(componentMap);
      graph.EC(firstRestMap);
      graph.EC(secondRestMap);
      graph.SC(undirectedEdges);
    }

    public virtual void HE(ABC info)
    {
      planarInfo = info;
    }

    public virtual void UE(XBE map)
    {
      externalMap = map;
    }

    /// <summary>
    /// No source or target node is reported; both VE and FE return null.
    /// </summary>
    public virtual KSE VE()
    {
      return null;
    }

    public virtual KSE FE()
    {
      return null;
    }

    private sealed class ListOrderComparer : System.Collections.IComparer
    {
      private readonly UBE order;

      public ListOrderComparer(UBE order)
      {
        this.order = order;
      }

      public int Compare(object e1, object e2)
      {
        ABE first = (ABE)e1;
        ABE second = (ABE)e2;
        // Compares the two edges' indices in the order list through TLE.I.
        return TLE.I(order.IndexOf(first), order.IndexOf(second));
      }
    }
  }
}
