// Resharper disable All
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;

namespace zaldaNia.Analysis
{
  /// <summary>
  /// A biconnected component is a maximum set of edges such that any two edges of this set
  /// lie on a common circle.
  /// </summary>
  /// <remarks>
  /// This class also computes articulation nodes of a graph.
  /// </remarks>
  public class BiconnectedComponents
  {
    /// <summary>
    /// Runs the algorithm synchronously on the given graph and returns the result.
    /// </summary>
    [NotNull]
    public BiconnectedComponents.Result Run([NotNull] IGraph graph)
    {
      // Delegates to the shared implementation so the synchronous and asynchronous entry points
      // compute identical results.
      return RunImpl(graph);
    }

    /// <summary>
    /// Runs the algorithm asynchronously on the given graph and returns the result via the
    /// <see cref="Task" />.
    /// </summary>
    [NotNull]
    public Task<BiconnectedComponents.Result> RunAsync([NotNull] IGraph graph)
    {
      // The graph is captured by the lambda, so it must not be modified until the returned task
      // has completed.
      return TaskUtilities.TaskFromResult(() => RunImpl(graph));
    }

    /// <summary>
    /// Runs the algorithm synchronously on the given graph and returns the result.
    /// </summary>
    [NotNull]
    private static BiconnectedComponents.Result RunImpl([NotNull] IGraph graph)
    {
      try
      {
        // The adapter mirrors the graph into the algorithm's own graph type; maps created from it
        // write results back keyed by the original edges and nodes.
        var graphAdapter = new TelriVanAdapter(graph);

        // create edge map
        DictionaryMapper<IEdge, int> componentIdEdgeMapper = new DictionaryMapper<IEdge, int>();

        // create node map
        var articulationMap = new DictionaryMapper<INode, bool>();

        // compute bi-connected components and store them in the edge and node maps
        int noOfComponents = zaldaNia.Algorithms.GraphConnectivity.BiconnectedComponents(graphAdapter.TelriVan,
            graphAdapter.CreateEdgeMap(componentIdEdgeMapper),
            graphAdapter.CreateNodeMap(articulationMap));

        // Nodes with no edges other than self-loops are not covered by any component from the
        // algorithm, so each gets its own single-node component appended after the computed ones.
        int noOfSingularComponents = graph.Nodes.Count(iNode => IsIsolated(graph, iNode));
        // For example, 3 computed components and 2 isolated nodes give 5 slots, with the isolated
        // nodes at indices 3 and 4.
        int noOfBccs = noOfComponents + noOfSingularComponents;

        // Slots are filled lazily below; a slot stays null only if no edge carries its id, and
        // such slots are checked for null when the components are built.
        List<IEdge>[] edgeLists = new List<IEdge>[noOfBccs]; // cycle edges and non-cycle edges per BCC
        List<INode>[] nodeLists = new List<INode>[noOfBccs];
        ISet<INode>[] nodeSets = new ISet<INode>[noOfBccs];
        List<INode>[] articulationNodeLists = new List<INode>[noOfBccs];
        var components = new BiconnectedComponent[noOfBccs];

        var biconnectedComponentMapping = new DictionaryMapper<IEdge, BiconnectedComponent>();

        // add edges and nodes to all components which are not singulars
        foreach (var edge in graph.Edges)
        {
          // A negative id marks an edge outside every component, such as a self-loop, which is
          // handled separately below.
          int id = componentIdEdgeMapper[edge];
          // Check if edge was assigned to a valid component.
          if (id >= 0)
          {
            if (edgeLists[id] == null)
            {
              edgeLists[id] = new List<IEdge>();
            }
            edgeLists[id].Add(edge);

            if (nodeLists[id] == null)
            {
              nodeLists[id] = new List<INode>();
              nodeSets[id] = new HashSet<INode>();
              articulationNodeLists[id] = new List<INode>();
            }

            INode n1 = edge.GetSourceNode();
            // The set keeps each node from being listed twice when several edges of the component
            // share it, while the list keeps the order in which nodes are first seen.
            if (nodeSets[id].Add(n1))
            {
              nodeLists[id].Add(n1);
              // An articulation node is recorded per component, so it appears in the articulation
              // list of every component it joins.
              if (articulationMap[n1])
              {
                articulationNodeLists[id].Add(n1);
              }
            }
            INode n2 = edge.GetTargetNode();
            if (nodeSets[id].Add(n2))
            {
              nodeLists[id].Add(n2);
              if (articulationMap[n2])
              {
                articulationNodeLists[id].Add(n2);
              }
            }

            if (components[id] == null)
            {
              components[id] = new BiconnectedComponent();
            }

            biconnectedComponentMapping[edge] = components[id];
          }
        }

        // Singular components take the indices directly after the computed components, in node
        // enumeration order, which matches the count from the IsIsolated check.
        int singularIndex = noOfComponents; // now the index of singular components
        // compute singulars
        foreach (var node in graph.Nodes)
        {
          // check if a node is not contained in any component
          if (graph.EdgesAt(node, AdjacencyTypes.All)
            .All(x => x.IsSelfloop()))
          {
            // create a new component
            components[singularIndex] = new BiconnectedComponent();

            // add the node to the nodes list and node set of this component
            nodeLists[singularIndex] = new List<INode>(1) { node };
            // Singular components get no articulation list, so that slot stays null and is turned
            // into an empty collection later.
            nodeSets[singularIndex] = new HashSet<INode> { node };
            // add a new list for the edges of this single component
            edgeLists[singularIndex] = new List<IEdge>();
            // increment singularIndex
            singularIndex++;
          }
        }

        // This must use the same predicate as the singular loop above, otherwise the array size
        // and the number of singular slots would disagree.
        bool IsIsolated(IGraph graph, INode node)
        {
          return graph.EdgesAt(node, AdjacencyTypes.All).All(x => x.IsSelfloop());
        }

        // add self-loops of non-articulation nodes to their components
        for (int i = 0; i < noOfBccs; i++)
        {
          var nodes = nodeLists[i];
          var edges = edgeLists[i];
          // Self-loops at an articulation node are skipped because that node belongs to several
          // components and the loop could not be assigned to just one. The query is lazy, so it is
          // evaluated again by the loop below.
          IEnumerable<IEdge> bccEdges = from node in nodes
                                        where !articulationMap[node]
                                        from edge in graph.EdgesAt(node, AdjacencyTypes.Incoming)
                                        where edge.IsSelfloop()
                                        select edge;

          // This assumes every slot has a node list; a slot left null by the edge pass would throw
          // here.
          edges.AddRange(bccEdges);

          foreach (var edge in bccEdges)
          {
            biconnectedComponentMapping[edge] = components[i];
            // This overwrites the negative id the algorithm gave the self-loop, so
            // EdgeComponentIds reports the owning component.
            componentIdEdgeMapper[edge] = i;
          }
        }

        // add components for nodes
        var nodeComponents = new DictionaryMapper<INode, List<BiconnectedComponent>>();
        for (int i = 0; i < noOfBccs; i++)
        {
          var bcc = components[i];

          var bccArticulationNodeList = articulationNodeLists[i];
          // Empty or missing lists become the shared Empty collection, so the properties are never
          // null.
          bcc.ArticulationNodes = bccArticulationNodeList != null && bccArticulationNodeList.Any()
            ? ResultItemCollection<INode>.Create(bccArticulationNodeList)
            : ResultItemCollection<INode>.Empty;

          var edgeList = edgeLists[i];
          bcc.Edges = edgeList != null && edgeList.Any()
            ? ResultItemCollection<IEdge>.Create(edgeList)
            : ResultItemCollection<IEdge>.Empty;

          var nodeList = nodeLists[i];
          bcc.Nodes = nodeList != null && nodeList.Any()
            ? ResultItemCollection<INode>.Create(nodeList)
            : ResultItemCollection<INode>.Empty;
          // Builds the reverse map from each node to all components containing it; an articulation
          // node ends up with more than one entry.
          if (nodeList != null && nodeList.Any())
          {
            foreach (var node in nodeList)
            {
              var nodeComponentList = nodeComponents[node];
              if (nodeComponentList == null)
              {
                nodeComponentList = nodeComponents[node] = new List<BiconnectedComponent>();
              }

              nodeComponentList.Add(bcc);
            }
          }
        }

        // create result
        return new BiconnectedComponents.Result(nodeComponents ){
          Components = ResultItemCollection<BiconnectedComponent>.Create(components),
          EdgeComponents = new ResultItemMapping<IEdge, BiconnectedComponent>(biconnectedComponentMapping),
          EdgeComponentIds = new ResultItemMapping<IEdge, int>(componentIdEdgeMapper),
          ArticulationNodes = ResultItemCollection<INode>.FromMapper(articulationMap),
        };
      }catch (Exception ex){
        // Any failure inside the algorithm surfaces as InvalidOperationException, with the
        // original exception kept as the inner exception.
        throw new InvalidOperationException(ex.Message, ex);
      }
    }

    /// <summary>
    /// Contains data provided by bi-connected components.
    /// </summary>
    public sealed class Result
    {
      [NotNull]
      private readonly DictionaryMapper<INode, List<BiconnectedComponent>> nodeComponentMapping;
      private ResultItemMapping<IEdge, int> edgeComponentIdMapping;
      private ResultItemMapping<IEdge, BiconnectedComponent> edgeComponentMapping;
      private ResultItemCollection<BiconnectedComponent> components;
      private ResultItemCollection<INode> articulationNodes;

      internal Result(DictionaryMapper<INode, List<BiconnectedComponent>> nodeComponents){
        nodeComponentMapping = nodeComponents;
      }

      /// <summary>
      /// A mapping which provides the component ID for the given edges.
      /// </summary>
      [NotNull]
      public ResultItemMapping<IEdge, int> EdgeComponentIds
      {
        get
        {
          return edgeComponentIdMapping;
        }
        set
        {
          edgeComponentIdMapping = value;
        }
      }

      /// <summary>
      /// A mapping which provides the component for the given edges.
      /// </summary>
      [NotNull]
      public ResultItemMapping<IEdge, BiconnectedComponent> EdgeComponents
      {
        get
        {
          return edgeComponentMapping;
        }
        set
        {
          edgeComponentMapping = value;
        }
      }

      /// <summary>
      /// The computed components.
      /// </summary>
      [NotNull]
      public ResultItemCollection<BiconnectedComponent> Components
      {
        get
        {
          return components;
        }
        set
        {
          components = value;
        }
      }

      /// <summary>
      /// The computed articulation nodes.
      /// </summary>
      [NotNull]
      public ResultItemCollection<INode> ArticulationNodes
      {
        get
        {
          return articulationNodes;
        }
        set
        {
          articulationNodes = value;
        }
      }

      /// <summary>
      /// Gets the list of components of the given node.
      /// </summary>
      [NotNull]
      public ResultItemCollection<BiconnectedComponent> GetNodeComponents([NotNull] INode node)
      {
        // Nodes that appear in no list return null from the mapper and are answered with the Empty
        // collection.
        var list = nodeComponentMapping[node];
        if (list != null && list.Any())
        {
          return ResultItemCollection<BiconnectedComponent>.Create(list);
        }
        return ResultItemCollection<BiconnectedComponent>.Empty;
      }

      /// <summary>
      /// Returns whether or not the given node is an articulation node.
      /// </summary>
      public bool IsArticulationNode([NotNull] INode node)
      {
        // This is a linear search over the collection rather than a map lookup.
        return ArticulationNodes.Contains(node);
      }
    }

    /// <summary>
    /// Represents a bi-connected component.
    /// </summary>
    /// <remarks>
    /// Two instances of this class should refer to the same component if and only if they refer
    /// to the same object instance.
    /// </remarks>
    public sealed class BiconnectedComponent
    {
      private ResultItemCollection<IEdge> edges;
      private ResultItemCollection<INode> nodes;
      private ResultItemCollection<INode> articulationNodes;
      /// <summary>
      /// Instances are only created by RunImpl, which fills every property before they are
      /// returned.
      /// </summary>
      internal BiconnectedComponent(){
      }

      /// <summary>
      /// The edges of this component.
      /// </summary>
      [NotNull]
      public ResultItemCollection<IEdge> Edges
      {
        get
        {
          return edges;
        }
        internal set
        {
          edges = value;
        }
      }

      /// <summary>
      /// The nodes of this component.
      /// </summary>
      [NotNull]
      public ResultItemCollection<INode> Nodes
      {
        get
        {
          return nodes;
        }
        internal set
        {
          nodes = value;
        }
      }

      /// <summary>
      /// The articulation nodes of this bi-connected component.
      /// </summary>
      /// <remarks>
      /// An articulation node is a node whose removal increases the number of connected
      /// components of the graph.
      /// </remarks>
      [NotNull]
      public ResultItemCollection<INode> ArticulationNodes
      {
        get
        {
          return articulationNodes;
        }
        internal set
        {
          articulationNodes = value;
        }
      }
    }
  }
}
