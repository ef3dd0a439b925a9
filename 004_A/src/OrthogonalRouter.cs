using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

/// <summary>
/// Turns an orthogonal shape graph into grid positions: it builds the horizontal and the vertical
/// <see cref="LabelBox"/>, lets the placer rewrite the face turns into constraints, lets the aligner
/// assign the segment layers and, unless the post-processing mode is 3, runs a
/// <see cref="CrossingMinimizer"/> sweep with that mode.
/// </summary>
internal class OrthogonalRouter
{
  public const int PostProcessNone = 3;

  private OrthogonalShapeGraph shapeGraph;
  private ILabelAligner aligner;
  private ILabelPlacer placer;
  private int postProcessMode = PostProcessNone;

  public virtual void SetShapeGraph(OrthogonalShapeGraph shapeGraph)
  {
    this.shapeGraph = shapeGraph;
  }

  /// <summary>
  /// The step that assigns the layers of the segments.
  /// </summary>
  public virtual void SetAligner(ILabelAligner aligner)
  {
    this.aligner = aligner;
  }

  /// <summary>
  /// The optional step that runs before the aligner and adds constraints.
  /// </summary>
  public virtual void SetPlacer(ILabelPlacer placer)
  {
    this.placer = placer;
  }

  public virtual void SetPostProcessMode(int mode)
  {
    this.postProcessMode = mode;
  }

  /// <summary>
  /// Taken for the callers that hand it over; the positions do not depend on it.
  /// </summary>
  public virtual void SetInverted(bool inverted)
  {
  }

  /// <summary>
  /// Runs all steps and stores one <see cref="YPoint"/> per node of the shape graph in the map:
  /// x is the layer of the node's segment in the horizontal box, y the one in the vertical box.
  /// </summary>
  public virtual void ComputePositions(INodeMap positions)
  {
    LabelBox horizontalBox = new LabelBox((int) LabelBox.Horizontal, this.shapeGraph);
    LabelBox verticalBox = new LabelBox((int) LabelBox.Vertical, this.shapeGraph);
    if (this.placer != null)
      this.placer.PlaceLabel(this.shapeGraph, horizontalBox, verticalBox);
    this.aligner.AlignLabel(this.shapeGraph, horizontalBox, verticalBox);
    if (this.postProcessMode != PostProcessNone)
    {
      CrossingMinimizer postProcessor = new CrossingMinimizer();
      postProcessor.PostProcessMode = this.postProcessMode;
      postProcessor.AlignLabel(this.shapeGraph, horizontalBox, verticalBox);
    }
    INodeCursor nodeCursor = this.shapeGraph.GetGraph().GetNodeCursor();
    while (nodeCursor.Ok)
    {
      Node node = nodeCursor.Node;
      int x = horizontalBox.GetNodeSegment(node).Layer;
      int y = verticalBox.GetNodeSegment(node).Layer;
      positions.Set(node, new YPoint((double) x, (double) y));
      nodeCursor.Next();
    }
    // The boxes drop their node maps on the shape graph's graph.
    verticalBox.Dispose();
    horizontalBox.Dispose();
  }
}
