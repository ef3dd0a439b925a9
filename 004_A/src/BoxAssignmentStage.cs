using zaldaNia.Algorithms;
using zaldaNia.Layout;

/// <summary>
/// The compaction step of the orthogonal layout: it turns the orthogonal shape graph into a grid
/// drawing. An <see cref="OrthogonalGridLayouter"/> replaces each node by a box of ports (the node
/// model chosen by the mode), an <see cref="OrthogonalRouter"/> assigns grid coordinates to that
/// routed graph, and the grid layouter writes node boxes and edge paths back to the layout graph.
/// </summary>
/// <remarks>
/// Mode is the node model of the grid layouter: 0 boxes sized by their ports
/// (<see cref="CompactGridStrategy"/>), 1 size-adjusted boxes, 2 given node sizes, 3 and 4 point
/// nodes. The compaction level picks the step that assigns the segment layers (0
/// <see cref="CompactionRanker"/>, 1 <see cref="SimplePlacer"/>, 2 <see cref="SimplexRanker"/>);
/// the optimization level is the router's post-processing mode (2 simplex with compaction, 3 none).
/// </remarks>
internal class BoxAssignmentStage : IPropertyHolder
{
  /// <summary>
  /// The space in grid units that a node keeps around its ports; the layouts register a constant
  /// 5 under this key while they run.
  /// </summary>
  public static readonly NodeDpKey<int> NodeInsetKey = new NodeDpKey<int>(typeof (BoxAssignmentStage), "NodeInsetKey");

  /// <summary>The key above, under the name the orthogonal layout registers it with.</summary>
  public static readonly NodeDpKey<int> NodeSpacingDpKey = NodeInsetKey;

  protected OrthogonalShapeGraph shapeGraph;
  protected LayoutGraph layoutGraph;
  private int gridSpacing = 10;
  private short mode;
  private short compactionLevel = 2;
  private short optimizationLevel = 3;
  private bool randomization;
  private bool uniformPorts;
  private OrthogonalParallelEdgeRouter parallelRouter;
  private ILabelPlacer postPass;

  /// <summary>The distance between two grid lines.</summary>
  public virtual int GridSpacing
  {
    get { return gridSpacing; }
  }

  public virtual void SetOwner(OrthogonalShapeGraph owner)
  {
    this.shapeGraph = owner;
    this.layoutGraph = (LayoutGraph) owner.GetGraph();
  }

  /// <summary>The stage layout hands its grid spacing over with this call.</summary>
  public virtual void SetCount(int count)
  {
    this.gridSpacing = count;
  }

  public virtual void Reset()
  {
    this.Run();
  }

  public virtual short GetMode()
  {
    return mode;
  }

  public virtual void SetMode(short value)
  {
    mode = value;
  }

  public virtual void SetCompactionLevel(short value)
  {
    compactionLevel = value;
  }

  public virtual void SetOptimizationLevel(short value)
  {
    optimizationLevel = value;
  }

  public virtual void SetRandomization(bool value)
  {
    randomization = value;
  }

  public virtual void SetUniformPorts(bool value)
  {
    uniformPorts = value;
  }

  /// <summary>The router of parallel edges whose bundles the grid layouter keeps together.</summary>
  public virtual void SetParallelRouter(OrthogonalParallelEdgeRouter router)
  {
    parallelRouter = router;
  }

  /// <summary>
  /// The step that rewrites the faces before the layers are assigned. Without one, the bends
  /// around the faces are removed by a <see cref="RouteCompactor"/>.
  /// </summary>
  public virtual void SetPostPass(ILabelPlacer pass)
  {
    postPass = pass;
  }

  /// <summary>
  /// SetOwner and SetCount must have run. The routed graph of the grid layouter lives only during
  /// this call.
  /// </summary>
  public virtual void Run()
  {
    OrthogonalGridLayouter gridLayouter = new OrthogonalGridLayouter(shapeGraph, mode, gridSpacing, parallelRouter);
    gridLayouter.SetPreferMidpoints(uniformPorts);
    gridLayouter.RouteEdges();
    MarkedLayoutModel routed = gridLayouter.GetOutput();
    OrthogonalRouter router = new OrthogonalRouter();
    router.SetPostProcessMode(optimizationLevel);
    router.SetAligner(CreateAligner());
    ILabelPlacer placer = postPass;
    if (placer == null)
    {
      // The faces that stand for the node boxes keep their shape; only the other faces lose bends.
      RouteCompactor compactor = new RouteCompactor();
      compactor.SetExcludedNodes(gridLayouter.GetPaths());
      compactor.SetRandomizer(randomization ? new RandomSampler(42L) : null);
      placer = compactor;
    }
    router.SetPlacer(placer);
    router.SetShapeGraph(routed);
    Graph routedGraph = routed.GetGraph();
    INodeMap positions = routedGraph.CreateNodeMap();
    router.ComputePositions(positions);
    gridLayouter.ApplyLayout(positions, layoutGraph);
    routedGraph.DisposeNodeMap(positions);
  }

  private ILabelAligner CreateAligner()
  {
    switch (compactionLevel)
    {
      case 0:
        return new CompactionRanker();
      case 1:
        return new SimplePlacer();
      default:
        return new SimplexRanker();
    }
  }
}
