using zaldaNia.Algorithms;
using zaldaNia.Layout;

/// <summary>
/// The shape step that the port-aware steps of the orthogonal layout run inside their own: it
/// computes the bends of every edge with the min-cost flow of <see cref="OrthogonalEdgeDirector"/>
/// and writes the shape strings into the result map instead of assigning them to the shape graph,
/// so the caller chooses the orientation. Bends of an edge cost its weight from the weight map.
/// </summary>
/// <remarks>
/// Subclasses prepare the weights in <see cref="ApplyEdgePriorities"/> before calling the base
/// method. The group node map, the flexible edge map and the keep-orientation flag are kept for
/// the callers that hand them over; the flow network of the director does not read them.
/// </remarks>
internal class LayoutStageBase2 : OrthogonalEdgeDirector
{
  private IEdgeMap resultMap;
  private IEdgeMap weightMap;
  private IEdgeMap flexibleEdgeMap;
  private INodeMap groupNodeMap;
  private bool keepOrientation;

  /// <summary>The shape graph the step is attached to.</summary>
  protected OrthogonalShapeGraph class940_0
  {
    get { return RoutingState; }
  }

  /// <summary>The layout graph of the shape graph.</summary>
  protected LayoutGraph graph_0
  {
    get { return (LayoutGraph) graph; }
  }

  public virtual void set_IsCompact(bool value)
  {
    CompactionEnabled2(value);
  }

  /// <summary>The min-cost-flow solver of the chains; without one the director's own is kept.</summary>
  public virtual void set_Settings(IEdgeLayoutAlgorithm value)
  {
    if (value != null)
    {
      RoutingStrategy(value);
    }
  }

  public virtual void set_WeightMap(IEdgeMap value)
  {
    weightMap = value;
  }

  public virtual void set_GroupNodeMap(INodeMap value)
  {
    groupNodeMap = value;
  }

  public virtual void set_FlexibleEdgeMap(IEdgeMap value)
  {
    flexibleEdgeMap = value;
  }

  public virtual void set_KeepOrientation(bool value)
  {
    keepOrientation = value;
  }

  /// <summary>The map that receives one shape string per edge.</summary>
  public virtual void set_ResultMap(IEdgeMap value)
  {
    resultMap = value;
  }

  // The layouts call the setters under the numbered names of their declaration order.
  internal void vmethod_6(bool value) => ApplyPostProcessing2(value);

  internal void vmethod_10(bool value) => UseDegreeThreshold2(value);

  internal void vmethod_18(IEdgeMap value) => set_ResultMap(value);

  internal void vmethod_19(IEdgeMap value) => set_FlexibleEdgeMap(value);

  internal void vmethod_20(IEdgeMap value) => set_WeightMap(value);

  internal void vmethod_21(INodeMap value) => set_GroupNodeMap(value);

  internal void vmethod_22(bool value) => set_KeepOrientation(value);

  /// <summary>
  /// SetOwner and set_ResultMap must have run. GetIndex reports the number of bends afterwards.
  /// </summary>
  public override void Detach()
  {
    StartTime = LangSupport.GetFixedTimeMillis();
    AbortMonitor = AbortHandler.GetFromGraph(graph);
    CrossingCount = 0;
    ApplyEdgePriorities();
  }

  /// <summary>
  /// Computes the shapes into the result map with the current weights.
  /// </summary>
  public virtual void ApplyEdgePriorities()
  {
    RunRoutingPass(resultMap);
  }

  /// <summary>
  /// The weight of the edge when a weight map is set, the director's cost otherwise.
  /// </summary>
  protected override int GetEdgeCost(Edge edge)
  {
    if (weightMap == null)
    {
      return base.GetEdgeCost(edge);
    }
    return weightMap.GetInt(edge);
  }
}
