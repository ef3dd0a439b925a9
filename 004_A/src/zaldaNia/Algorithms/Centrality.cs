using zaldaNia.Algorithms.Util;

using zaldaNia.Utils.Annotations;

namespace zaldaNia.Algorithms
{
  /// <summary> Offers methods for measuring centrality of nodes and edges in graphs.</summary>
  ///
  /// <remarks> Graph data can be modeled, depending on the exact notion one is using,
  /// as for example a network or an electrical conductor.
  /// In sociology for example, persons in a social network have a degree of power and influence among each other.
  /// In terms of networks, this corresponds to central vertices.
  /// In electrical conductors, emphasis can be put on the weight of a vertex instead.
  /// This class offers different methods in order to find central vertices and edges,
  /// taking into account different notions of centrality
  /// as well as weighting. Each algorithm is explained in a Javadoc for the specific method.</remarks>
  public static class Centrality
  {
    /// <summary>
    /// Calculate the betweenness of all nodes in an undirected graph.
    /// </summary>
    /// <remarks>
    /// calculate the node-betweenness of all
    /// nodes in an undirected graph.  available for weighted or unweighted
    /// graphs. after this the betweenness values are still in the same order than
    /// before. use normalize() to have them equal one as maximum. the betweenness
    /// of a node is the number of all paths between any two other nodes that pass
    /// thru the node of interest, ie. the higher the betweenness of a node the
    /// more important it is in the structure of the graph.
    /// </remarks>
    /// <param name="graph"> the graph</param>
    /// <param name="centrality">INodeMap that will hold the calculated values</param>
    /// <param name="directed">directed edges are considered if true</param>
    /// <param name="edgeCosts">  the lengths of the edges or null for unweighted</param>
    public static void NodeBetweenness(Graph graph, INodeMap centrality, bool directed, IDataProvider edgeCosts)
    {
      // All values are zeroed first because the compute routines add into the map instead of
      // overwriting it.
      INodeCursor nodesEnum = graph.GetNodeCursor();
      while (nodesEnum.Ok)
      {
        centrality.SetDouble(nodesEnum.Node, 0);
        nodesEnum.Next();
      }
      if (edgeCosts == null)
      {
        CentralityAlgorithms.ComputeUnweightedNodeBetweenness(graph, centrality, directed);
      }
      else
      {
        CentralityAlgorithms.ComputeWeightedNodeBetweenness(graph, centrality, edgeCosts, directed);
      }
    }

    /// <summary>
    /// Calculate the betweenness of all edges in an undirected graph.
    /// </summary>
    /// <remarks>
    /// calculate the edge-betweenness of all
    /// edges in an undirected graph.  available for weighted or unweighted
    /// graphs. after this the betweenness values are still in the same order than
    /// before. use normalize() to have them equal one as maximum. the betweenness
    /// of an edge is the number of all paths between any two other nodes that pass
    /// thru the edge of interest, ie. the higher the betweenness of an edge the
    /// more important it is in the structure of the graph.
    /// </remarks>
    /// <param name="graph"> the graph</param>
    /// <param name="centrality">IEdgeMap that will hold the calculated values.</param>
    /// <param name="directed">directed edges are considered if true</param>
    /// <param name="edgeCosts">the lengths of the edges or null for unweighted.</param>
    public static void EdgeBetweenness(Graph graph, IEdgeMap centrality, bool directed, IDataProvider edgeCosts)
    {
      // Zeroed first because the compute routines add into the map instead of overwriting it.
      IEdgeCursor edgesEnum = graph.GetEdgeCursor();
      while (edgesEnum.Ok)
      {
        centrality.SetDouble(edgesEnum.Edge, 0);
        edgesEnum.Next();
      }
      if (edgeCosts == null)
      {
        CentralityAlgorithms.ComputeUnweightedEdgeBetweenness(graph, centrality, directed);
      }
      else
      {
        CentralityAlgorithms.ComputeWeightedEdgeBetweenness(graph, centrality, edgeCosts, directed);
      }
    }

    /// <summary>
    /// Calculate the betweenness of all nodes and all edges in an undirected graph.
    /// </summary>
    /// <remarks>
    /// After this the betweenness values are still in the same order than before.
    /// use normalize() to have them equal one as maximum. the betweenness
    /// of a node is the number of all paths between any two other nodes that pass
    /// thru the node of interest, ie. the higher the betweenness of a node the
    /// more important it is in the structure of the graph.
    /// </remarks>
    /// <param name="graph"> the graph</param>
    /// <param name="nodeCentrality">INodeMap that will hold the calculated values for nodes</param>
    /// <param name="edgeCentrality">IEdgeMap that will hold the calculated values for edges.</param>
    /// <param name="directed">directed edges are considered if true</param>
    /// <param name="edgeCosts">the lengths of the edges or null for unweighted.</param>
    public static void NodeEdgeBetweenness(Graph graph, INodeMap nodeCentrality, IEdgeMap edgeCentrality,
                                           bool directed, IDataProvider edgeCosts)
    {
      // Both maps are zeroed first because the combined computation adds into them.
      INodeCursor nodesEnum = graph.GetNodeCursor();
      while (nodesEnum.Ok)
      {
        nodeCentrality.SetDouble(nodesEnum.Node, 0);
        nodesEnum.Next();
      }
      IEdgeCursor edgesEnum = graph.GetEdgeCursor();
      while (edgesEnum.Ok)
      {
        edgeCentrality.SetDouble(edgesEnum.Edge, 0);
        edgesEnum.Next();
      }
      if (edgeCosts == null)
      {
        CentralityAlgorithms.ComputeUnweightedNodeAndEdgeBetweenness(graph, nodeCentrality, edgeCentrality, directed);
      }
      else
      {
        CentralityAlgorithms.ComputeWeightedNodeAndEdgeBetweenness(graph, nodeCentrality, edgeCentrality, edgeCosts, directed);
      }
    }

    #region Closeness Centrality

    /// <summary>
    /// Closeness centrality calculation.
    /// </summary>
    /// <remarks>
    /// calculate the closeness centrality measures of all
    /// nodes in a graph.
    /// the higher the closeness the more central the note is.
    /// if no edge costs are given all edges are assumed to have the same unit cost.
    /// </remarks>
    /// <param name="graph">the graph</param>
    /// <param name="closeness">INodeMap that will hold the calculated values</param>
    /// <param name="directed">directed edges are considered if true</param>
    /// <param name="edgeCosts">the lengths of the edges or null for unweighted</param>
    public static void ClosenessCentrality(Graph graph, INodeMap closeness, bool directed, IDataProvider edgeCosts)
    {
      // A null cost provider selects the uniform variant, which treats every edge as cost one.
      if (edgeCosts != null)
      {
        global::ClosenessCentrality.SetClosenessFromAllPairs(graph, closeness, edgeCosts, directed);
      }
      else
      {
        global::ClosenessCentrality.SetClosenessFromUniform(graph, closeness, directed);
      }
    }

    #endregion
    #region Graph Centrality

    /// <summary>
    /// Graph centrality calculation.
    /// </summary>
    /// <remarks>
    /// calculate the graph centrality measures of all
    /// nodes in a graph.
    /// the higher the graph centrality the more central the note is.
    /// if no edge costs are given all edges are assumed to have the same unit cost.
    /// </remarks>
    /// <param name="graph">the graph</param>
    /// <param name="centrality">INodeMap that will hold the calculated values</param>
    /// <param name="directed">directed edges are considered if true</param>
    /// <param name="edgeCosts">the lengths of the edges or null for unweighted</param>
    public static void GraphCentrality(Graph graph, INodeMap centrality, bool directed, IDataProvider edgeCosts)
    {
      // A null cost provider selects the uniform variant, which treats every edge as cost one.
      if (edgeCosts != null)
      {
        CentralityCalculator.SetInverseEccentricities(graph, centrality, edgeCosts, directed);
      }
      else
      {
        CentralityCalculator.SetUniformInverseEccentricities(graph, centrality, directed);
      }
    }

    #endregion

    /// <summary>
    /// Degree centrality calculation.
    /// </summary>
    /// <remarks>
    /// calculate the degree centrality measures of all
    /// nodes in a graph.
    /// the higher the degree centrality the more central the note is.
    /// </remarks>
    /// <param name="graph">the graph</param>
    /// <param name="centrality">INodeMap that will hold the calculated values</param>
    /// <param name="considerInEdges">whether incoming edges are counted</param>
    /// <param name="considerOutEdges">whether outgoing edges are counted</param>
    public static void DegreeCentrality(Graph graph, INodeMap centrality, bool considerInEdges, bool considerOutEdges)
    {
      INodeCursor nodes = graph.GetNodeCursor();
      while (nodes.Ok)
      {
        var degree = 0;
        // With both flags set a self-loop counts twice, once as an in-edge and once as an
        // out-edge; with neither set every node gets 0.
        if (considerInEdges)
        {
          degree += nodes.Node.InDegree;
        }
        if (considerOutEdges)
        {
          degree += nodes.Node.OutDegree;
        }
        centrality.SetDouble(nodes.Node, degree);
        nodes.Next();
      }
    }

    /// <summary>
    /// Weight centrality calculation.
    /// </summary>
    /// <remarks>
    /// calculate the weight centrality measures of all
    /// nodes in a graph.
    /// the higher the weight centrality the more central the note is.
    /// degree centrality is the special case if all edge weights are 1.
    /// if no weights are given degree centrality is calculated.
    /// </remarks>
    /// <param name="graph">the graph</param>
    /// <param name="centrality">INodeMap that will hold the calculated values</param>
    /// <param name="considerInEdges">whether incoming edges are counted</param>
    /// <param name="considerOutEdges">whether outgoing edges are counted</param>
    /// <param name="edgeWeights">the weights of the edges or null</param>
    public static void WeightCentrality(Graph graph, INodeMap centrality, bool considerInEdges, bool considerOutEdges, IDataProvider edgeWeights)
    {
      // Without weights this is exactly degree centrality, i.e. every edge weighs 1.
      if (edgeWeights == null)
      {
        DegreeCentrality(graph, centrality, considerInEdges, considerOutEdges);
        return;
      }
      INodeCursor nodes = graph.GetNodeCursor();
      while (nodes.Ok)
      {
        // Weights are summed as given, so negative weights can lower a node below zero.
        double weight = 0;
        if (considerInEdges)
        {
          IEdgeCursor inEdges = nodes.Node.GetInEdgeCursor();
          while (inEdges.Ok)
          {
            weight += edgeWeights.GetDouble(inEdges.Edge);
            inEdges.Next();
          }
        }
        if (considerOutEdges)
        {
          IEdgeCursor outEdges = nodes.Node.GetOutEdgeCursor();
          while (outEdges.Ok)
          {
            weight += edgeWeights.GetDouble(outEdges.Edge);
            outEdges.Next();
          }
        }
        centrality.SetDouble(nodes.Node, weight);
        nodes.Next();
      }
    }

    /// <summary>
    /// Normalize the values stored in INodeMap to [0..1].
    /// </summary>
    /// <param name="graph"> the graph</param>
    /// <param name="centrality">INodeMap whose values will be normalized.</param>
    public static void Normalize(Graph graph, INodeMap centrality)
    {
      // Starting at double.MinValue lets an empty graph or all-negative values leave max
      // non-positive, so nothing is divided.
      var max = double.MinValue;
      var nodesEnum = graph.GetNodeCursor();
      while (nodesEnum.Ok)
      {
        if (centrality.GetDouble(nodesEnum.Node) > max)
        {
          max = centrality.GetDouble(nodesEnum.Node);
        }
        nodesEnum.Next();
      }
      // Values are only scaled when the maximum is positive; this avoids division by zero, e.g.
      // when every value is 0.
      if (max > 0)
      {
        nodesEnum = graph.GetNodeCursor();
        while (nodesEnum.Ok)
        {
          // Example: values 2, 4, 8 become 0.25, 0.5, 1.
          centrality.SetDouble(nodesEnum.Node, centrality.GetDouble(nodesEnum.Node) / max);
          nodesEnum.Next();
        }
      }
    }

    /// <summary>
    /// Normalize the values stored in IEdgeMap to [0..1].
    /// </summary>
    /// <param name="graph"> the graph</param>
    /// <param name="centrality">IEdgeMap whose values will be normalized.</param>
    public static void Normalize(Graph graph, IEdgeMap centrality)
    {
      // Starting at double.MinValue lets an empty graph or all-negative values leave max
      // non-positive, so nothing is divided.
      var max = double.MinValue;
      var edgesEnum = graph.GetEdgeCursor();
      while (edgesEnum.Ok)
      {
        if (centrality.GetDouble(edgesEnum.Edge) > max)
        {
          max = centrality.GetDouble(edgesEnum.Edge);
        }
        edgesEnum.Next();
      }
      // Values are only scaled when the maximum is positive; this avoids division by zero when
      // every value is 0.
      if (max > 0)
      {
        edgesEnum = graph.GetEdgeCursor();
        while (edgesEnum.Ok)
        {
          centrality.SetDouble(edgesEnum.Edge, centrality.GetDouble(edgesEnum.Edge) / max);
          edgesEnum.Next();
        }
      }
    }
  }
}
