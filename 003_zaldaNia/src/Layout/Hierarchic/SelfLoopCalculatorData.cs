using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;

namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Provides mapper or data instances for configuring the behavior of the self-loop calculation preprocessing step performed by the <see cref="HierarchicLayout"/>.
  /// The DataProvider instances returned by <see cref="OctilinearEdges"/>, <see cref="MinimumNodeDistances"/>,
  /// <see cref="MinimumEdgeDistances"/>, <see cref="MinimumFirstSegmentLengths"/>, <see cref="MinimumLastSegmentLengths"/>,
  /// and <see cref="MinimumOctilinearSegmentLengths"/> support the tagging mechanisms of jalsaTro.
  /// </summary>
  /// <seealso cref="SelfLoopCalculator"/>
  /// <seealso cref="SelfLoopLayout.LayoutData"/>
  /// <seealso cref="HierarchicLayout"/>
  public class SelfLoopCalculatorData : LayoutData
  {
    private ItemCollection<IEdge> octilinearEdges;
    private ItemMapping<INode, double> minimumNodeDistances;
    private ItemMapping<IEdge, double> minimumEdgeDistances;
    private ItemMapping<IEdge, double> minimumFirstSegmentLengths;
    private ItemMapping<IEdge, double> minimumLastSegmentLengths;
    private ItemMapping<IEdge, double> minimumOctilinearSegmentLengths;


    /// <summary>
    /// Defines which self-loop edge layouts are to be created as octilinear.
    /// Note that this collection depends on the general octilinear edge routing functionality of the <see cref="HierarchicLayout"/>,
    /// which has to be enabled via <see cref="LayoutStyle.OctilinearRouting"/> in order to work.
    /// </summary>
    /// <seealso cref="HierarchicLayout.OctilinearRouter"/>
    /// <seealso cref="SelfLoopCalculator.OctilinearEdgesDpKey"/>
    [NotNull]
    public ItemCollection<IEdge> OctilinearEdges
    {
      get
      {
        if (octilinearEdges == null)
        {
          octilinearEdges = new ItemCollection<IEdge>();
        }
        return octilinearEdges;
      }
      set { octilinearEdges = value; }
    }

    /// <summary>
    /// Per-item minimum distances that every self-loop will have from its node.
    /// </summary>
    /// <seealso cref="SelfLoopCalculator.MinimumNodeDistanceDpKey"/>
    [NotNull]
    public ItemMapping<INode, double> MinimumNodeDistances
    {
      get
      {
        if (minimumNodeDistances == null)
        {
          minimumNodeDistances = new ItemMapping<INode, double>();
        }
        return minimumNodeDistances;
      }
      set { minimumNodeDistances = value; }
    }

    /// <summary>
    /// Per-item minimum distances that every self-loop will have from all other non-self-loop edges.
    /// </summary>
    /// <seealso cref="SelfLoopCalculator.MinimumEdgeDistanceDpKey"/>
    [NotNull]
    public ItemMapping<IEdge, double> MinimumEdgeDistances
    {
      get
      {
        if (minimumEdgeDistances == null)
        {
          minimumEdgeDistances = new ItemMapping<IEdge, double>();
        }
        return minimumEdgeDistances;
      }
      set { minimumEdgeDistances = value; }
    }

    /// <summary>
    /// Per-item minimum lengths of the segments emerging from the source port of every self-loop.
    /// </summary>
    /// <seealso cref="SelfLoopCalculator.MinimumFirstSegmentLengthDpKey"/>
    [NotNull]
    public ItemMapping<IEdge, double> MinimumFirstSegmentLengths
    {
      get
      {
        if (minimumFirstSegmentLengths == null)
        {
          minimumFirstSegmentLengths = new ItemMapping<IEdge, double>();
        }
        return minimumFirstSegmentLengths;
      }
      set { minimumFirstSegmentLengths = value; }
    }

    /// <summary>
    /// Per-item minimum lengths of the segments arriving at the target port of every self-loop.
    /// </summary>
    /// <seealso cref="SelfLoopCalculator.MinimumLastSegmentLengthDpKey"/>
    [NotNull]
    public ItemMapping<IEdge, double> MinimumLastSegmentLengths
    {
      get
      {
        if (minimumLastSegmentLengths == null)
        {
          minimumLastSegmentLengths = new ItemMapping<IEdge, double>();
        }
        return minimumLastSegmentLengths;
      }
      set { minimumLastSegmentLengths = value; }
    }

    /// <summary>
    /// Per-item minimum lengths of the octilinear segments of every self-loop.
    /// </summary>
    /// <seealso cref="SelfLoopCalculator.MinimumOctilinearSegmentLengthDpKey"/>
    [NotNull]
    public ItemMapping<IEdge, double> MinimumOctilinearSegmentLengths
    {
      get
      {
        if (minimumOctilinearSegmentLengths == null)
        {
          minimumOctilinearSegmentLengths = new ItemMapping<IEdge, double>();
        }
        return minimumOctilinearSegmentLengths;
      }
      set { minimumOctilinearSegmentLengths = value; }
    }

    /// <summary>
    /// Each mapping is handed over under its own key; a property that was never read or assigned is
    /// still null here, and that null is what gets passed on for its key.
    /// </summary>
    protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
    {
      // The octilinear collection only matters when octilinear routing is enabled on the layout.
      SetupItemMapping(adapter, layout, SelfLoopCalculator.OctilinearEdgesDpKey, octilinearEdges);
      // Node distances are keyed by node, while all other spacing values are keyed by the
      // self-loop edge itself.
      SetupItemMapping(adapter, layout, SelfLoopCalculator.MinimumNodeDistanceDpKey, minimumNodeDistances);
      SetupItemMapping(adapter, layout, SelfLoopCalculator.MinimumEdgeDistanceDpKey, minimumEdgeDistances);
      SetupItemMapping(adapter, layout, SelfLoopCalculator.MinimumFirstSegmentLengthDpKey, minimumFirstSegmentLengths);
      SetupItemMapping(adapter, layout, SelfLoopCalculator.MinimumLastSegmentLengthDpKey, minimumLastSegmentLengths);
      SetupItemMapping(adapter, layout, SelfLoopCalculator.MinimumOctilinearSegmentLengthDpKey, minimumOctilinearSegmentLengths);
    }
  }
}
