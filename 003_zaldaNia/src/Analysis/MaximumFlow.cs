/*
 * Computes a maximum flow and a minimum cut for a graph from per-edge capacities and sets of
 * source and sink nodes. Run and RunAsync both call Prepare, which validates the configuration and
 * copies it into a FlowSetup, and then Compute. Compute builds a working copy through a
 * TelriVanAdapter, joins several sources or sinks to one added node each, and calls
 * NetworkFlows.CalcMaxFlowMinCut. It then maps the flow map and the source-side map back onto the
 * input graph's edges and nodes. The Result holds the flow per edge, both node partitions, the cut
 * edges and the flow value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Algorithms = zaldaNia.Algorithms;
using Annotations = zaldaNia.Annotations;
using Graph = zaldaNia.Graph;
using Layout = zaldaNia.Layout;

namespace zaldaNia.Analysis
{
  /// <summary>
  /// This class can be used to calculate the maximum flow through a supplied graph.
  /// </summary>
  /// <remarks>
  /// This class has to be configured with maximum capacities for each edge,
  /// plus a collection of sources and sinks.
  /// The maximum flow through the graph is then calculated by invoking the
  /// <see cref="Run"/> method. Optionally, the calculation could be executed
  /// asynchronously via <see cref="RunAsync"/>.
  /// </remarks>
  public class MaximumFlow
  {
    /// <summary>
    /// Reading creates an empty mapping on first access, and assigning null throws; Prepare reads
    /// the backing field directly, so a mapping that was never read or set reaches EnumerateMapping
    /// as null.
    /// </summary>
    [Annotations.NotNull]
    public Layout.ItemMapping<Graph.IEdge, int> Capacities
    {
      get { return capacities ?? (capacities = new Layout.ItemMapping<Graph.IEdge, int>()); }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        capacities = value;
      }
    }

    /// <summary>
    /// Same lazy-create, null-rejecting pattern as Capacities; Prepare requires this collection to
    /// have items.
    /// </summary>
    [Annotations.NotNull]
    public Layout.ItemCollection<Graph.INode> Sources
    {
      get { return sources ?? (sources = new Layout.ItemCollection<Graph.INode>()); }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        sources = value;
      }
    }

    /// <summary>
    /// Must have items for Prepare, and must share no resolved node with Sources.
    /// </summary>
    [Annotations.NotNull]
    public Layout.ItemCollection<Graph.INode> Sinks
    {
      get { return sinks ?? (sinks = new Layout.ItemCollection<Graph.INode>()); }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        sinks = value;
      }
    }


    [Annotations.NotNull]
    public Result Run([Annotations.NotNull] Graph.IGraph graph)
    {
      var setup = new FlowSetup();
      Prepare(graph, setup);
      return Compute(graph, setup);
    }

    [Annotations.NotNull]
    public Task<Result> RunAsync([Annotations.NotNull] Graph.IGraph graph)
    {
      // Prepare runs before the task is built, so configuration errors are thrown by RunAsync
      // itself, and the source and sink lists are fixed at this call.
      var asyncRun = new AsyncRun();
      asyncRun.InputGraph = graph;
      asyncRun.Setup = new FlowSetup();
      Prepare(asyncRun.InputGraph, asyncRun.Setup);
      return zaldaNia.Layout.TaskUtilities.TaskFromResult<Result>(asyncRun.Execute);
    }

    /// <summary>
    /// Checks run in the order sources, then sinks, then capacities, then overlap, so with nothing
    /// configured the message names Sources; with sources {A} and sinks {A, B} and capacities set,
    /// it fails on the overlap at A.
    /// </summary>
    private void Prepare(Graph.IGraph graph, FlowSetup setup)
    {
      if (sources != null && sources.HasItems())
      {
        if (sinks != null && sinks.HasItems())
        {
          // A null mapper from EnumerateMapping is reported as missing capacities.
          setup.CapacityMapper = zaldaNia.Layout.GraphAdapterMaps.EnumerateMapping<Graph.IEdge, int>(capacities, graph.Edges);
          if (setup.CapacityMapper == null)
          {
            throw new InvalidOperationException("Capacities has to be specified.");
          }

          // ToList copies the enumerations, so later edits to Sources or Sinks do not change this
          // setup.
          setup.SourceNodes = sources.AsEnumeration(graph.Nodes).ToList<Graph.INode>();
          setup.SinkNodes = sinks.AsEnumeration(graph.Nodes).ToList<Graph.INode>();
          // Only overlap between the two sides is rejected; duplicates within one side are not
          // checked.
          var hashSet = new HashSet<Graph.INode>(setup.SourceNodes);
          foreach (var item in setup.SinkNodes)
          {
            if (hashSet.Contains(item))
            {
              throw new InvalidOperationException("There must be no intersection between sources and sinks.");
            }
          }
          return;
        }
        throw new InvalidOperationException("Sinks has to be specified.");
      }
      throw new InvalidOperationException("Sources has to be specified.");
    }

    private static Result Compute(Graph.IGraph graph, FlowSetup setup)
    {
      var sourceCount = setup.SourceNodes.Count;
      var sinkCount = setup.SinkNodes.Count;
      // If either list came out empty, the empty Result at the end is returned with MaximumFlow 0
      // instead of running the algorithm.
      if (sourceCount != 0 && sinkCount != 0)
      {
        try
        {
          var sourceSelector = null as Func<Graph.INode, Algorithms.Node>;
          var sinkSelector = null as Func<Graph.INode, Algorithms.Node>;
          var context = new CopyContext();
          context.Adapter = new Layout.TelriVanAdapter(graph);
          var hasAuxiliaryNodes = false;
          Algorithms.Node sourceNode;
          if (sourceCount == 1)
          {
            sourceNode = context.Adapter.GetCopiedNode(setup.SourceNodes.First<Graph.INode>());
          }
          else
          {
            // With several sources, one new node gets an edge to each copied source, so for
            // sources A and B the algorithm starts at a single added node feeding A and B.
            var source = setup.SourceNodes;
            if (sourceSelector == null)
            {
              sourceSelector = new Func<Graph.INode, Algorithms.Node>(context.GetCopiedSourceNode);
            }
            var copiedSources = source.Select(sourceSelector);
            sourceNode = context.Adapter.TelriVan.CreateNode();
            var sourceEdges = new List<Algorithms.Edge>();
            foreach (var targetNode in copiedSources)
            {
              sourceEdges.Add(context.Adapter.TelriVan.CreateEdge(sourceNode, targetNode));
            }
            // Marks that the copy now holds edges with no counterpart in the input graph, which
            // decides how the capacity map is built below.
            hasAuxiliaryNodes = true;
          }
          Algorithms.Node sinkNode;
          if (sinkCount == 1)
          {
            sinkNode = context.Adapter.GetCopiedNode(setup.SinkNodes.First<Graph.INode>());
          }
          else
          {
            var sinkList = setup.SinkNodes;
            if (sinkSelector == null)
            {
              sinkSelector = new Func<Graph.INode, Algorithms.Node>(context.GetCopiedSinkNode);
            }
            var copiedSinks = sinkList.Select(sinkSelector);
            sinkNode = context.Adapter.TelriVan.CreateNode();
            var sinkEdges = new List<Algorithms.Edge>();
            foreach (var sourceNodeOfEdge in copiedSinks)
            {
              sinkEdges.Add(context.Adapter.TelriVan.CreateEdge(sourceNodeOfEdge, sinkNode));
            }
            hasAuxiliaryNodes = true;
          }
          // With added edges the map comes from GraphAdapterMaps.CreateEdgeMap with int.MaxValue
          // and false as extra arguments; otherwise the adapter's own CreateEdgeMap wraps the
          // capacity mapper.
          var capacityMap = hasAuxiliaryNodes
            ? zaldaNia.Layout.GraphAdapterMaps.CreateEdgeMap<int>(context.Adapter, setup.CapacityMapper, int.MaxValue, false)
            : context.Adapter.CreateEdgeMap<int>(setup.CapacityMapper);
          var flowMap = context.Adapter.TelriVan.CreateEdgeMap();
          var sourceSideMap = context.Adapter.TelriVan.CreateNodeMap();
          var maximumFlow = Algorithms.NetworkFlows.CalcMaxFlowMinCut(context.Adapter.TelriVan, sourceNode, sinkNode, capacityMap, flowMap, sourceSideMap);
          var flowMapper = context.Adapter.CreateMapper<int>(flowMap);
          // Stored on the context because IsOnSinkSide and CrossesCut read it when the partitions
          // and the cut are filtered below.
          context.SourceSide = context.Adapter.CreateMapper<bool>(sourceSideMap);
          return new Result
          {
            Flow = ResultItemMapping<Graph.IEdge, int>.Create(flowMapper, graph.Edges),
            SourcePartition = ResultItemCollection<Graph.INode>.FromFilter(context.SourceSide, graph.Nodes),
            SinkPartition = ResultItemCollection<Graph.INode>.FromList(graph.Nodes.Where<Graph.INode>(new Func<Graph.INode, bool>(context.IsOnSinkSide)).ToList()),
            MinimumCut = ResultItemCollection<Graph.IEdge>.FromList(graph.Edges.Where<Graph.IEdge>(new Func<Graph.IEdge, bool>(context.CrossesCut)).ToList()),
            MaximumFlow = maximumFlow
          };
        }
        catch (Exception ex)
        {
          // Any failure, including from the algorithm, is rethrown as InvalidOperationException
          // with the same message and the original as inner exception.
          throw new InvalidOperationException(ex.Message, ex);
        }
      }
      return new Result
      {
        Flow = ResultItemMapping<Graph.IEdge, int>.Empty,
        SourcePartition = ResultItemCollection<Graph.INode>.Empty,
        SinkPartition = ResultItemCollection<Graph.INode>.Empty,
        MinimumCut = ResultItemCollection<Graph.IEdge>.Empty,
        MaximumFlow = 0
      };
    }


    private Layout.ItemMapping<Graph.IEdge, int> capacities;

    private Layout.ItemCollection<Graph.INode> sources;

    private Layout.ItemCollection<Graph.INode> sinks;

    /// <summary>
    /// Snapshot made by Prepare, letting the static Compute work without the instance fields.
    /// </summary>
    private sealed class FlowSetup
    {
      public List<Graph.INode> SourceNodes;
      public List<Graph.INode> SinkNodes;
      public Graph.IMapper<Graph.IEdge, int> CapacityMapper;
    }

    /// <summary>
    /// Encapsulates the results of the computation.
    /// </summary>
    public sealed class Result
    {
      private int maximumFlow;

      private ResultItemMapping<Graph.IEdge, int> flow;

      private ResultItemCollection<Graph.INode> sourcePartition;

      private ResultItemCollection<Graph.INode> sinkPartition;

      private ResultItemCollection<Graph.IEdge> minimumCut;

      /// <summary>
      /// Only Compute creates instances, filling every property through the internal setters.
      /// </summary>
      internal Result()
      {
      }

      public int MaximumFlow
      {
        get { return maximumFlow; }
        internal set { maximumFlow = value; }
      }

      [Annotations.NotNull]
      public ResultItemMapping<Graph.IEdge, int> Flow
      {
        get { return flow; }
        internal set { flow = value; }
      }

      [Annotations.NotNull]
      public ResultItemCollection<Graph.INode> SourcePartition
      {
        get { return sourcePartition; }
        internal set { sourcePartition = value; }
      }

      [Annotations.NotNull]
      public ResultItemCollection<Graph.INode> SinkPartition
      {
        get { return sinkPartition; }
        internal set { sinkPartition = value; }
      }

      [Annotations.NotNull]
      public ResultItemCollection<Graph.IEdge> MinimumCut
      {
        get { return minimumCut; }
        internal set { minimumCut = value; }
      }
    }

    /// <summary>
    /// Carries the graph and prepared setup so Compute can be passed as a parameterless delegate to
    /// TaskUtilities.TaskFromResult.
    /// </summary>
    private sealed class AsyncRun
    {
      public FlowSetup Setup;
      public Graph.IGraph InputGraph;

      public Result Execute()
      {
        return Compute(InputGraph, Setup);
      }
    }

    /// <summary>
    /// Holds the adapter and, once the algorithm has run, the source-side mapper; its methods serve
    /// as delegates for Select and Where in Compute.
    /// </summary>
    private sealed class CopyContext
    {
      public Layout.TelriVanAdapter Adapter;
      public Graph.IMapper<Graph.INode, bool> SourceSide;

      public Algorithms.Node GetCopiedSourceNode(Graph.INode node)
      {
        return Adapter.GetCopiedNode(node);
      }

      public Algorithms.Node GetCopiedSinkNode(Graph.INode node)
      {
        return Adapter.GetCopiedNode(node);
      }

      /// <summary>
      /// Only valid after SourceSide is set; every node not on the source side counts as sink side,
      /// so the two partitions together cover graph.Nodes.
      /// </summary>
      public bool IsOnSinkSide(Graph.INode node)
      {
        return !SourceSide[node];
      }

      /// <summary>
      /// An edge is in the minimum cut exactly when it runs from the source side to the sink side.
      /// </summary>
      public bool CrossesCut(Graph.IEdge edge)
      {
        return SourceSide[Graph.GraphExtensions.GetSourceNode(edge)] && !SourceSide[Graph.GraphExtensions.GetTargetNode(edge)];
      }
    }
  }
}
