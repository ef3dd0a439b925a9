using zaldaNia.Algorithms.Util;

using zaldaNia.Utils.Annotations;

namespace zaldaNia.Algorithms
{
  /// <summary>
  /// Breadth-first-search algorithm.
  /// </summary>
  public static class Bfs
  {
    /// <summary>
    /// Returns the list of layers (<code>NodeList</code>) labeled by their depth beginning with layer <code>0</code>.
    /// The <code>INodeMap</code> provided through <code>layerIDMap</code> is assigned the index
    /// of the layer for each visited node.
    /// Nodes are traversed from successors to predecessors (preferring successors
    /// over predecessors) and vice versa until the graph (or search tree) is
    /// exhausted. All edges are considered as undirected edges for BFS purposes.
    /// <para>
    /// Visited nodes are stored in the <code>NodeList</code> of the corresponding layer.
    /// </para>
    /// <para>
    /// The given corenodes constitute the core (layer 0) for the assignment of depth indices to nodes.
    /// </para>
    /// </summary>
    /// <param name="graph">the graph</param>
    /// <param name="coreNodes">the nodes to start with at depth 0</param>
    /// <returns>layers as an array of node lists</returns>
    /// <see cref="GetLayers(zaldaNia.Algorithms.Graph, zaldaNia.Algorithms.NodeList, INodeMap)"/>
    public static NodeList[] GetLayers([NotNull] Graph graph,
                                            [NotNull] NodeList coreNodes)
    {
      // A fresh array sized by node count is used when the caller supplies no map; the layer ids
      // are then only reachable through the returned layers.
      INodeMap layerIDMap = Maps.CreateIndexNodeMap(new int[graph.N]);
      return GetLayers(graph, coreNodes, layerIDMap);
    }

    /// <summary>
    /// Returns the list of layers (<code>NodeList</code>) labeled by their depth beginning with layer <code>0</code>.
    /// Nodes are traversed from successors to predecessors (preferring successors
    /// over predecessors) and vice versa until the graph (or search tree) is
    /// exhausted. All edges are considered as undirected edges for BFS purposes.
    /// <para>
    /// Visited nodes are stored in the <code>NodeList</code> of the corresponding layer.
    /// </para>
    /// <para>
    /// The core nodes, that is the {@link Node nodes} in layer 0, are determined by the
    /// <paramref name="isCoreNode"/> parameter, which must assign a value != <code>null</code> to each
    /// of them. In this way also nodes that are created later can be assigned depths, too, e.g. by means
    /// of a <see cref="NodeHashMap"/>.
    /// </para>
    /// </summary>
    /// <param name="graph">the graph</param>
    /// <param name="isCoreNode">the nodes to start with at depth 0</param>
    /// <returns>array containing the layers determined</returns>
    /// <see cref="GetLayers(zaldaNia.Algorithms.Graph, zaldaNia.Algorithms.NodeList, INodeMap)"/>
    public static NodeList[] GetLayers([NotNull] Graph graph,
                                           [NotNull] IDataProvider isCoreNode)
    {
      return GetLayers(graph, new NodeList(graph.GetNodeCursor(), isCoreNode));
    }

    /// <summary>
    /// Returns the list of layers (<code>NodeList</code>) labeled by their depth beginning with layer <code>0</code>.
    /// The given <paramref name="layerIDMap"/> is assigned the index of the layer for each visited node.
    /// Nodes are traversed from successors to predecessors (preferring successors
    /// over predecessors) and vice versa until the graph (or search tree) is
    /// exhausted. All edges are considered as undirected edges for BFS purposes.
    /// <para>
    /// Visited nodes are stored in the <code>NodeList</code> of the corresponding layer.
    /// </para>
    /// <para>
    /// The core nodes, that is the {@link Node nodes} in layer 0, are determined by the
    /// <paramref name="isCoreNode"/> parameter, which must assign a value != <code>null</code> to each
    /// of them. In this way also nodes that are created later can be assigned depths, too, e.g. by means
    /// of a <see cref="NodeHashMap"/>.
    /// </para>
    /// </summary>
    /// <param name="graph">the graph</param>
    /// <param name="isCoreNode">the nodes to start with at depth 0</param>
    /// <param name="layerIDMap">the INodeMap to assign layer IDs</param>
    /// <returns>layers as an array of node lists</returns>
    /// <seealso cref="GetLayers(zaldaNia.Algorithms.Graph, zaldaNia.Algorithms.NodeList, INodeMap)"/>
    public static NodeList[] GetLayers([NotNull] Graph graph,
                                           [NotNull] IDataProvider isCoreNode,
                                           [NotNull] INodeMap layerIDMap)
    {
      return GetLayers(graph, new NodeList(graph.GetNodeCursor(), isCoreNode), layerIDMap);
    }


    /// <summary>
    /// Returns the list of layers (<code>NodeList</code>) labeled by their depth beginning with layer <code>0</code>.
    /// The <code>INodeMap</code> provided through <code>layerIDMap</code> is assigned the index
    /// of the layer for each visited node.
    /// Nodes are traversed from successors to predecessors (preferring successors
    /// over predecessors) and vice versa until the graph (or search tree) is
    /// exhausted. All edges are considered as undirected edges for BFS purposes.
    /// <para>
    /// Visited nodes are stored in the <code>NodeList</code> of the corresponding layer.
    /// </para>
    /// <para>
    /// The given corenodes constitute the core (layer 0) for the assignment of depth indices to nodes.
    /// </para>
    /// </summary>
    /// <param name="graph">the graph</param>
    /// <param name="coreNodes">the nodes to start with at depth 0</param>
    /// <param name="layerIDMap">the INodeMap to assign layer IDs</param>
    /// <returns>layers as an array of node lists</returns>
    public static NodeList[] GetLayers([NotNull] Graph graph,
                                           [NotNull] NodeList coreNodes,
                                           [NotNull] INodeMap layerIDMap)
    {
      return GetLayers(graph, coreNodes, false, layerIDMap, 0);
    }

    /// <summary>
    /// Returns the list of layers (<code>NodeList</code>) labeled by their depth beginning with layer <code>0</code>.
    /// The <code>INodeMap</code> provided through <code>layerIDMap</code> is assigned the index of the layer for each visited node.
    /// <para>
    /// Visited nodes are stored in the <code>NodeList</code> of the corresponding layer.
    /// </para>
    /// <para>
    /// The given <paramref name="coreNodes"/> constitute the core (layer 0) for the assignment of depth indices to nodes.
    /// </para>
    /// <para>
    /// If <paramref name="directed"/> is <code>true</code>, the traversal will follow the orientation of the edges.
    /// If <paramref name="maxLayers"/> is a positive value, the bfs will cancel after the <code>maxLayers</code> layer has been computed.
    /// </para>
    /// </summary>
    /// <param name="graph">the graph</param>
    /// <param name="coreNodes">the nodes to start with at depth 0</param>
    /// <param name="directed">determines if edges should be followed according to their orientation</param>
    /// <param name="layerIDMap">the INodeMap to assign layer IDs</param>
    /// <param name="maxLayers">the maximum layer id or lower or equals 0 for unlimited</param>
    /// <returns>layers as an array of node lists</returns>
    public static NodeList[] GetLayers([NotNull] Graph graph,
                                           [NotNull] NodeList coreNodes,
                                           bool directed,
                                           [NotNull] INodeMap layerIDMap,
                                           int maxLayers = 0)
    {
      return GetLayers(graph, coreNodes, directed ? BfsDirection.POSITIVE : BfsDirection.BOTH, layerIDMap, maxLayers);
    }

    /// <summary>
    /// Returns the list of layers (<code>NodeList</code>) labeled by their depth beginning with layer <code>0</code>.
    /// The <code>INodeMap</code> provided through <code>layerIDMap</code> is assigned the index of the layer for each visited node.
    /// <para>
    /// Visited nodes are stored in the <code>NodeList</code> of the corresponding layer.
    /// </para>
    /// <para>
    /// The given <paramref name="coreNodes"/> constitute the core (layer 0) for the assignment of depth indices to nodes.
    /// </para>
    /// <para>
    /// If <paramref name="direction"/> is <see cref="BfsDirection.POSITIVE"/>, only the successors will be considered.
    /// Similarly for <see cref="BfsDirection.NEGATIVE"/> only the predecessors will be considered.
    /// The value <see cref="BfsDirection.BOTH"/> causes all neighbors to be considered - this has the same result as using the
    /// <see cref="GetLayers(zaldaNia.Algorithms.Graph, zaldaNia.Algorithms.NodeList, INodeMap)"/>.
    /// </para>
    /// <para>
    /// If <paramref name="maxLayerCount"/> is a positive value, the bfs will cancel after the <code>maxLayers</code> layer has been computed.
    /// </para>
    /// </summary>
    /// <param name="graph">the graph</param>
    /// <param name="coreNodes">the nodes to start with at depth 0</param>
    /// <param name="direction">concerns how the edges should be followed</param>
    /// <param name="layerIDMap">the INodeMap to assign layer IDs</param>
    /// <param name="maxLayerCount">the maximum layer id or lower or equals 0 for unlimited</param>
    /// <returns>layers as an array of node lists</returns>
    public static NodeList[] GetLayers([NotNull] Graph graph, [NotNull] NodeList coreNodes, [NotNull] BfsDirection direction, [NotNull] INodeMap layerIDMap,
                                       int maxLayerCount = 0)
    {
      // Rejects any value outside the three named directions before work starts, since the
      // traversal switch below has no default branch.
      switch (direction)
      {
        case BfsDirection.NEGATIVE:
        case BfsDirection.BOTH:
        case BfsDirection.POSITIVE:
          break;
        default:
          throw new System.ArgumentException("Unsupported direction: " + (sbyte)direction);
      }

      var layers = new YList();
      // An empty graph yields an empty array even if core nodes were passed.
      if (graph.Empty)
      {
        return new NodeList[0];
      }

      var layer = new NodeList();

      // initialize layering
      int layerID = 0;

      // Every node is reset to -1 first; -1 marks "not yet visited" and is tested before each node
      // is added to a layer.
      var it = graph.GetNodeCursor();
      while (it.Ok)
      {
        var v = it.Node;
        layerIDMap.SetInt(v, -1);
        it.Next();
      }
      var coreit = coreNodes.Nodes();
      while (coreit.Ok)
      {
        var v = coreit.Node;
        // A core node listed twice is added to layer 0 twice, since this loop does not test the
        // mark.
        layerIDMap.SetInt(v, layerID);
        layer.AddLast(v);
        coreit.Next();
      }

      while (!layer.IsEmpty())
      {
        // The finished layer is stored before the depth limit is tested, so with maxLayerCount 2
        // layers 0 and 1 are returned and no further nodes are marked.
        var oldlayer = layer;
        layers.AddLast(oldlayer);

        layer = new NodeList();
        layerID++;

        // break
        if (maxLayerCount > 0 && maxLayerCount == layerID)
        {
          break;
        }

        var nodes = oldlayer.Nodes();
        while (nodes.Ok)
        {
          Node actual = nodes.Node;

          // for each adjacent node....
          switch (direction)
          {
            case BfsDirection.NEGATIVE:
            {
              for (var ec = actual.GetPredecessorCursor(); ec.Ok; ec.Next())
              {
                var adj = ec.Node;
                // A node takes the depth at which it is first reached and is never reassigned,
                // which keeps each node in exactly one layer.
                if (layerIDMap.GetInt(adj) == -1)
                {
                  layerIDMap.SetInt(adj, layerID);
                  layer.AddLast(adj);
                }
              }
              break;
            }
            case BfsDirection.BOTH:
            {
              for (var ec = actual.GetNeighborCursor(); ec.Ok; ec.Next())
              {
                var adj = ec.Node;
                if (layerIDMap.GetInt(adj) == -1)
                {
                  layerIDMap.SetInt(adj, layerID);
                  layer.AddLast(adj);
                }
              }
              break;
            }
            case BfsDirection.POSITIVE:
            {
              for (var ec = actual.GetSuccessorCursor(); ec.Ok; ec.Next())
              {
                var adj = ec.Node;
                if (layerIDMap.GetInt(adj) == -1)
                {
                  layerIDMap.SetInt(adj, layerID);
                  layer.AddLast(adj);
                }
              }
              break;
            }
          }
          nodes.Next();
        }
      }

      // Nodes never reached keep the id -1 in layerIDMap and appear in no layer.
      return (NodeList[])layers.ToArray(new NodeList[layers.Count]);
    }
  }
}
