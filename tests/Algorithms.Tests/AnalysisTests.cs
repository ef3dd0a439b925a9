using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using zaldaNia.Algorithms;
using zaldaNia.Analysis;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using Bfs = zaldaNia.Analysis.Bfs;
using Paths = zaldaNia.Analysis.Paths;

namespace Algorithms.Tests
{
  /// <summary>
  /// 003's analysis jobs, each through its own Run(IGraph) on a DefaultGraph, behind the licence
  /// check (the test puts a valid licence result where the algorithm graph's constructor reads it).
  /// </summary>
  [Collection("Licence")]
  public partial class AnalysisTests
  {
    /// <summary>
    /// A DefaultGraph built from a spec: "ab bc" makes nodes a, b, c (tags "a", "b", "c") and
    /// edges a->b, b->c (tags "ab", "bc"); extra single letters are isolated nodes.
    /// </summary>
    private sealed class G
    {
      public readonly DefaultGraph Graph = new DefaultGraph();
      private readonly Dictionary<string, INode> nodes = new Dictionary<string, INode>();
      private readonly Dictionary<string, IEdge> edges = new Dictionary<string, IEdge>();

      public G(string spec)
      {
        LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
        foreach (string item in spec.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
          if (item.Length == 1)
          {
            Node(item);
          }
          else
          {
            edges[item] = Graph.CreateEdge(Node(item.Substring(0, 1)), Node(item.Substring(1, 1)), item);
          }
        }
      }

      private INode Node(string name)
      {
        if (!nodes.TryGetValue(name, out INode node))
        {
          nodes[name] = node = Graph.CreateNode(new RectD(0, 0, 30, 30), name);
        }
        return node;
      }

      public INode this[string name] => nodes[name];
      public IEdge E(string name) => edges[name];

      /// <summary>Edge values from a spec "ab:1 bc:2"; edges not named get 0.</summary>
      public MapperDelegate<IEdge, T> Values<T>(string spec, Func<string, T> parse)
      {
        var values = spec.Split(' ').Select(s => s.Split(':')).ToDictionary(p => edges[p[0]], p => parse(p[1]));
        return e => values.TryGetValue(e, out T v) ? v : default(T);
      }
    }

    private static MapperDelegate<IEdge, double> Costs(G g, string spec) => g.Values(spec, double.Parse);
    private static MapperDelegate<IEdge, int> Ints(G g, string spec) => g.Values(spec, int.Parse);

    /// <summary>Tags of the items, in the order given.</summary>
    private static string Seq<T>(IEnumerable<T> items) where T : ITagOwner => string.Join("", items.Select(i => (string)i.Tag));

    /// <summary>Tags of the items, sorted, so sets compare independently of order.</summary>
    private static string Set<T>(IEnumerable<T> items) where T : ITagOwner => string.Join(" ", items.Select(i => (string)i.Tag).OrderBy(s => s, StringComparer.Ordinal));

    private static string Groups<T>(IEnumerable<IEnumerable<T>> groups) where T : ITagOwner => string.Join(" | ", groups.Select(Set).OrderBy(s => s, StringComparer.Ordinal));

    [Fact]
    public void ShortestPathWithCostsAStarAndUniform()
    {
      var g = new G("ab bc ac cd");
      var costs = Costs(g, "ab:1 bc:1 ac:5 cd:1");
      // (costs, heuristic) -> distance and node sequence; without costs every edge counts 1.
      var cases = new (bool costs, Func<INode, INode, double> heuristic, double distance, string nodes)[]
      {
        (true, null, 3, "abcd"),
        (true, (n, t) => 0.5, 3, "abcd"),
        (false, null, 2, "acd"),
      };
      foreach (var c in cases)
      {
        var job = new ShortestPath { Source = { Item = g["a"] }, Sink = { Item = g["d"] }, Heuristic = c.heuristic };
        if (c.costs)
        {
          job.Costs = new zaldaNia.Layout.ItemMapping<IEdge, double> { Delegate = costs };
        }
        ShortestPath.Result result = job.Run(g.Graph);
        Assert.Equal(c.distance, result.Distance);
        Assert.Equal(c.nodes, Seq(result.Nodes));
        Assert.Same(g["a"], result.Path.Start);
        ShortestPath.Result async = job.RunAsync(g.Graph).Result;
        Assert.Equal(c.nodes, Seq(async.Nodes));
      }
      // directed: d has no way back to a
      Assert.Null(new ShortestPath { Source = { Item = g["d"] }, Sink = { Item = g["a"] } }.Run(g.Graph).Path);
      Assert.Equal("dca", Seq(new ShortestPath { Source = { Item = g["d"] }, Sink = { Item = g["a"] }, Directed = false }.Run(g.Graph).Nodes));
    }

    [Fact]
    public void AStarWithoutCostsCountsEachEdgeOne()
    {
      var g = new G("sa at sb bc ct");
      var result = new ShortestPath { Source = { Item = g["s"] }, Sink = { Item = g["t"] }, Heuristic = (n, t) => n == g["a"] ? 1 : 0 }.Run(g.Graph);
      Assert.Equal(2, result.Distance);
      Assert.Equal("sat", Seq(result.Nodes));
    }

    [Fact]
    public void ShortestPathChecksItsEndpoints()
    {
      var g = new G("ab");
      var other = new G("xy");
      Assert.Throws<InvalidOperationException>(() => new ShortestPath { Sink = { Item = g["b"] } }.Run(g.Graph));
      // RunAsync checks on the calling thread, before any task starts
      Assert.IsType<InvalidOperationException>(Record.Exception(() => { new ShortestPath { Source = { Item = g["a"] } }.RunAsync(g.Graph); }));
      Assert.Throws<InvalidOperationException>(() => new ShortestPath { Source = { Item = other["x"] }, Sink = { Item = g["b"] } }.Run(g.Graph));
    }

    [Fact]
    public void SingleSourceAndAllPairsShortestPaths()
    {
      var g = new G("ab bc ac cd e");
      var costs = new zaldaNia.Layout.ItemMapping<IEdge, double> { Delegate = Costs(g, "ab:1 bc:1 ac:5 cd:1") };
      var sssp = new SingleSourceShortestPaths { Source = { Item = g["a"] }, Sinks = { Items = new List<INode> { g["c"], g["d"], g["e"] } }, Costs = costs };
      SingleSourceShortestPaths.Result result = sssp.Run(g.Graph);
      Assert.Equal(new[] { 0.0, 1, 2, 3 }, new[] { "a", "b", "c", "d" }.Select(n => result.Distances[g[n]]));
      Assert.Equal(double.PositiveInfinity, result.Distances[g["e"]]);
      Assert.Equal("abcd", Seq(result.GetPathTo(g["d"]).Nodes));
      Assert.Null(result.GetPathTo(g["e"]));
      Assert.Equal(2, result.Paths.Count);
      Assert.Equal("abc", Seq(sssp.RunAsync(g.Graph).Result.GetPathTo(g["c"]).Nodes));

      var apsp = new AllPairsShortestPaths { Sources = { Items = new List<INode> { g["a"], g["b"] } }, Sinks = { Items = new List<INode> { g["d"] } }, Costs = costs };
      AllPairsShortestPaths.Result all = apsp.Run(g.Graph);
      Assert.Equal(3.0, all.GetDistanceBetween(g["a"], g["d"]));
      Assert.Equal(2.0, all.GetDistanceBetween(g["b"], g["d"]));
      Assert.Equal("bcd", Seq(all.GetPathBetween(g["b"], g["d"]).Nodes));
    }

    [Fact]
    public void NegativeCostsWorkDirectedAndFailUndirected()
    {
      var g = new G("ab bc ac");
      var costs = new zaldaNia.Layout.ItemMapping<IEdge, double> { Delegate = Costs(g, "ab:2 bc:-3 ac:1") };
      // Bellman-Ford on the directed graph: a->b->c costs -1, less than the direct edge.
      var job = new SingleSourceShortestPaths { Source = { Item = g["a"] }, Sinks = { Item = g["c"] }, Costs = costs };
      Assert.Equal(-1.0, job.Run(g.Graph).Distances[g["c"]]);
      // Undirected, the negative edge is a negative cycle by itself.
      job.Directed = false;
      Assert.Throws<InvalidOperationException>(() => job.Run(g.Graph));
      // Without a sink the job refuses to run.
      Assert.Throws<InvalidOperationException>(() => new SingleSourceShortestPaths { Source = { Item = g["a"] } }.Run(g.Graph));
    }

    [Fact]
    public void PathsChainsAndLongestPath()
    {
      var g = new G("ab bd ac cd de");
      var paths = new Paths { StartNodes = { Item = g["a"] }, EndNodes = { Item = g["d"] } }.Run(g.Graph);
      Assert.Equal(new[] { "abd", "acd" }, paths.GetAllPathsBetween(g["a"], g["d"]).Select(p => Seq(p.Nodes)).OrderBy(s => s));
      Assert.False(paths.HasPathBetween(g["d"], g["a"]));

      var chainGraph = new G("ab bc cd de eb");
      // b has degree 3; the cycle b-c-d-e-b is the chain through the degree-2 nodes c, d, e.
      var chains = new Chains().Run(chainGraph.Graph).Chains;
      Assert.Equal(1, chains.Count);
      Assert.Equal("bc cd de eb", Set(chains.First().Edges));

      var longest = new LongestPath { Costs = { Delegate = Ints(g, "ab:3 bd:3 ac:1 cd:1 de:1") } }.Run(g.Graph);
      Assert.Equal(7.0, longest.Distance);
      Assert.Equal("abde", Seq(longest.Nodes));
    }

    [Fact]
    public void BfsNeighborhoodAndReachabilityFollowTheDirection()
    {
      var g = new G("ab bc dc e");
      // (direction) -> layers from b
      var cases = new (TraversalDirection direction, string layers, string unreachable)[]
      {
        (TraversalDirection.Successor, "b|c", "a d e"),
        (TraversalDirection.Predecessor, "b|a", "c d e"),
        (TraversalDirection.Both, "b|a c|d", "e"),
      };
      foreach (var c in cases)
      {
        var bfs = new Bfs { CoreNodes = { Item = g["b"] }, TraversalDirection = c.direction };
        Bfs.Result result = bfs.Run(g.Graph);
        Assert.Equal(c.layers, string.Join("|", result.Layers.Select(l => Set(l.Nodes))));
        Assert.Equal(c.unreachable, Set(result.UnreachableNodes));
        Assert.Equal(c.layers, string.Join("|", bfs.RunAsync(g.Graph).Result.Layers.Select(l => Set(l.Nodes))));
      }
      Assert.Equal(1, new Bfs { CoreNodes = { Item = g["b"] } }.Run(g.Graph).NodeLayerIds[g["c"]]);

      var neighbors = new Neighborhood { StartNodes = { Item = g["a"] }, MaximumDistance = 2 }.Run(g.Graph).Neighbors;
      Assert.Equal("b c", Set(neighbors));

      var reach = new Reachability { StartNodes = { Item = g["b"] } }.Run(g.Graph);
      Assert.True(reach.IsReachable(g["c"]));
      Assert.False(reach.IsReachable(g["a"]));
      Assert.Equal("a b c d", Set(new Reachability { StartNodes = { Item = g["b"] }, Directed = false }.Run(g.Graph).ReachableNodes));
    }

    [Fact]
    public void ComponentsAndPartitions()
    {
      // triangles a-b-c and c-d-e share c; e-f hangs off e. Directed, both triangles are cycles
      // and f is reached only one way.
      var g = new G("ab bc ca cd de ec ef");
      var bcc = new BiconnectedComponents().Run(g.Graph);
      Assert.Equal("ab bc ca | cd de ec | ef", Groups(bcc.Components.Select(c => c.Edges)));
      Assert.Equal("c e", Set(bcc.ArticulationNodes));
      Assert.True(bcc.IsArticulationNode(g["c"]));

      var scc = new StronglyConnectedComponents().Run(g.Graph);
      Assert.Equal("a b c d e | f", Groups(scc.Components.Select(c => c.Nodes)));
      Assert.Equal("ef", Seq(scc.InterComponentEdges));

      var square = new G("ab bc cd da");
      var bipartition = new Bipartition().Run(square.Graph);
      Assert.True(bipartition.IsBipartite);
      Assert.True(bipartition.InSamePartition(square["a"], square["c"]));
      Assert.False(bipartition.InSamePartition(square["a"], square["b"]));
    }

    [Fact]
    public void SpanningTreeAndTransitivityAndFeedbackEdges()
    {
      var g = new G("ab bc ca cd");
      var tree = new SpanningTree { Costs = { Delegate = Costs(g, "ab:1 bc:5 ca:2 cd:1") } }.Run(g.Graph);
      Assert.Equal(4.0, tree.TotalCost);
      Assert.Equal("ab ca cd", Set(tree.Edges));
      Assert.Equal(3, new SpanningTree().Run(g.Graph).Edges.Count);

      var dag = new G("ab bc cd ac");
      var closure = new TransitiveClosure().Run(dag.Graph);
      Assert.Equal("ad bd", string.Join(" ", closure.EdgesToAdd.Select(e => (string)e.Source.Tag + (string)e.Target.Tag).OrderBy(s => s)));
      Assert.Equal("ac", Seq(new TransitiveReduction().Run(dag.Graph).EdgesToRemove));

      // every cycle loses an edge; the cheap one goes
      var fes = new FeedbackEdgeSet { Costs = { Delegate = Costs(g, "ab:3 bc:1 ca:3 cd:1") } }.Run(g.Graph);
      Assert.Equal("bc", Seq(fes.FeedbackEdgeSet));
      Assert.Empty(new FeedbackEdgeSet().Run(dag.Graph).FeedbackEdgeSet);
    }

    [Fact]
    public void MaximumFlowAndMinimumCostFlow()
    {
      var g = new G("sa sb ab at bt");
      var flow = new MaximumFlow
      {
        Sources = { Item = g["s"] },
        Sinks = { Item = g["t"] },
        Capacities = { Delegate = Ints(g, "sa:3 sb:1 ab:1 at:1 bt:3") },
      }.Run(g.Graph);
      Assert.Equal(3, flow.MaximumFlow);
      Assert.Equal(1, flow.Flow[g.E("ab")]);
      // the cut around {s, a} (sb + ab + at = 3) is smaller than the one around s (4)
      Assert.Equal("a s", Set(flow.SourcePartition));
      Assert.Equal("ab at sb", Set(flow.MinimumCut));
      Assert.Throws<InvalidOperationException>(() => new MaximumFlow { Sources = { Item = g["s"] } }.Run(g.Graph));

      // With Source and Sink the job sends the most flow it can (4) at least cost; with supplies
      // only (2 at s, -2 at t) the cheap route s-a-b-t carries one unit and s-a-t the other.
      var cases = new (bool sourceAndSink, int cost, int[] flow)[]
      {
        (true, 22, new[] { 2, 2, 0, 2, 2 }),
        (false, 8, new[] { 2, 0, 1, 1, 1 }),
      };
      foreach (var c in cases)
      {
        var job = new MinimumCostFlow
        {
          MaximumCapacities = { Delegate = Ints(g, "sa:2 sb:2 ab:1 at:2 bt:2") },
          Costs = { Delegate = Ints(g, "sa:1 sb:5 ab:1 at:4 bt:1") },
          Supply = { Delegate = n => n == g["s"] ? 2 : n == g["t"] ? -2 : 0 },
        };
        if (c.sourceAndSink)
        {
          job.Source.Item = g["s"];
          job.Sink.Item = g["t"];
        }
        MinimumCostFlow.Result result = job.Run(g.Graph);
        Assert.Equal(c.cost, result.TotalCost);
        Assert.Equal(c.flow, new[] { "sa", "sb", "ab", "at", "bt" }.Select(e => result.Flow[g.E(e)]));
        Assert.Equal(c.cost, job.RunAsync(g.Graph).Result.TotalCost);
      }
    }

    [Fact]
    public void MinimumCostFlowWithoutCosts()
    {
      // with every cost 0 the two units still find their way over s-a-t and s-b-t
      var g = new G("sa sb at bt");
      MinimumCostFlow.Result result = new MinimumCostFlow
      {
        MaximumCapacities = { Delegate = Ints(g, "sa:1 sb:1 at:1 bt:1") },
        Supply = { Delegate = n => n == g["s"] ? 2 : n == g["t"] ? -2 : 0 },
      }.Run(g.Graph);
      Assert.Equal(0, result.TotalCost);
      Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { "sa", "sb", "at", "bt" }.Select(e => result.Flow[g.E(e)]));
    }

    [Fact]
    public void MinimumCutHoldsOnlyEdgesFromTheSourceSide()
    {
      // the sink side {c, t} has an edge cb back into the source side
      var g = new G("sa sb ba ac cb bd dc ct dt");
      var capacities = Ints(g, "sa:16 sb:13 ba:4 ac:12 cb:9 bd:14 dc:7 ct:20 dt:4");
      var flow = new MaximumFlow { Sources = { Item = g["s"] }, Sinks = { Item = g["t"] }, Capacities = { Delegate = capacities } }.Run(g.Graph);
      Assert.Equal("ac dc dt", Set(flow.MinimumCut));
      Assert.Equal(flow.MaximumFlow, flow.MinimumCut.Sum(e => capacities(e)));
    }

    [Fact]
    public void Centralities()
    {
      var g = new G("ab bc cd be");
      var betweenness = new BetweennessCentrality { Directed = false }.Run(g.Graph);
      // b lies on the paths a-c, a-d, a-e, c-e, d-e; c on a-d, b-d, d-e; undirected, each pair
      // counts once from either end
      Assert.Equal(new[] { 0.0, 10, 6, 0, 0 }, "abcde".Select(n => betweenness.NodeCentrality[g[n.ToString()]]));
      Assert.Equal(1.0, betweenness.NormalizedNodeCentrality[g["b"]]);
      Assert.Equal(10.0, betweenness.MaximumNodeCentrality);

      // graph centrality is the inverse of the largest distance to any other node
      var graphCentrality = new GraphCentrality { Directed = false }.Run(g.Graph);
      Assert.Equal(new[] { 1 / 3.0, 0.5, 0.5, 1 / 3.0, 1 / 3.0 }, "abcde".Select(n => graphCentrality.NodeCentrality[g[n.ToString()]]));
      Assert.Equal(1.0, graphCentrality.NormalizedNodeCentrality[g["c"]]);

      // by default only outgoing edges count; with incoming ones too, weights add up at both ends
      Assert.Equal(new[] { 1.0, 2, 1, 0, 0 }, "abcde".Select(n => new WeightCentrality().Run(g.Graph).NodeCentrality[g[n.ToString()]]));
      var weights = new zaldaNia.Layout.ItemMapping<IEdge, double> { Delegate = Costs(g, "ab:1 bc:2 cd:1 be:4") };
      var weighted = new WeightCentrality { ConsiderIncomingEdges = true, Weights = weights }.Run(g.Graph);
      Assert.Equal(new[] { 1.0, 7, 3, 1, 4 }, "abcde".Select(n => weighted.NodeCentrality[g[n.ToString()]]));
      Assert.Equal(1.0, weighted.NormalizedNodeCentrality[g["b"]]);
      // a weight that is not positive is refused
      weights.Delegate = Costs(g, "ab:1 bc:0 cd:1 be:4");
      Assert.Throws<InvalidOperationException>(() => new WeightCentrality { Weights = weights }.Run(g.Graph));
    }

    [Fact]
    public void WeightedBetweennessSeedsWithTheShorterOfTwoParallelEdges()
    {
      // undirected, a and b are joined by ab (1) and ba (5): ba lies on no shortest path
      var g = new G("ab ba bc");
      var betweenness = new BetweennessCentrality { Directed = false, Weights = { Delegate = Costs(g, "ab:1 ba:5 bc:1") } }.Run(g.Graph);
      Assert.Equal(0.0, betweenness.EdgeCentrality[g.E("ba")]);
    }
  }
}
