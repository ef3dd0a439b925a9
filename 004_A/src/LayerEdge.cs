/// <summary>
/// One turn of a face boundary in the compaction of the orthogonal layout: the segments before and
/// after the turn, its kind (0 convex, 1 concave), its direction and the kind of the corner node it
/// turns at (0 marked, 1 convex, 2 other).
/// </summary>
/// <remarks>
/// <see cref="EdgeRotationPass"/> and <see cref="RouteCompactor"/> build sequences of them per face
/// and merge turn patterns into fewer turns.
/// </remarks>
internal class LayerEdge
{
  private SegmentList sourceList;
  private SegmentList targetList;
  private int kind;
  private OrthogonalDirection direction;
  private int cornerType;
  private double cost;
  private bool sourceMarked;
  private bool targetMarked;

  /// <summary>
  /// Set false once a rewrite has consumed this turn, so other candidates of the same round skip
  /// it.
  /// </summary>
  internal bool available = true;

  public LayerEdge(SegmentList sourceList, SegmentList targetList, int kind, OrthogonalDirection direction, int cornerType)
    : this(sourceList, targetList, kind, direction, cornerType, 0.0)
  {
  }

  public LayerEdge(SegmentList sourceList, SegmentList targetList, int kind, OrthogonalDirection direction, int cornerType, double cost)
  {
    this.sourceList = sourceList;
    this.targetList = targetList;
    this.kind = kind;
    this.direction = direction;
    this.cornerType = cornerType;
    this.cost = cost;
  }

  public virtual int GetKind()
  {
    return this.kind;
  }

  public virtual OrthogonalDirection GetDirection()
  {
    return this.direction;
  }

  public virtual SegmentList GetSourceList()
  {
    return this.sourceList;
  }

  public virtual SegmentList GetTargetList()
  {
    return this.targetList;
  }

  public virtual int GetCornerType()
  {
    return this.cornerType;
  }

  public virtual double GetCost()
  {
    return this.cost;
  }

  /// <summary>
  /// Adds the given value to the cost; a negative value lowers it.
  /// </summary>
  public virtual void AddCost(double value)
  {
    this.cost += value;
  }

  public virtual bool IsSourceMarked()
  {
    return this.sourceMarked;
  }

  public virtual void SetSourceMarked(bool value)
  {
    this.sourceMarked = value;
  }

  public virtual bool IsTargetMarked()
  {
    return this.targetMarked;
  }

  public virtual void SetTargetMarked(bool value)
  {
    this.targetMarked = value;
  }
}
