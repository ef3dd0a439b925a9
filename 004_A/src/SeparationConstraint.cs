/// <summary>
/// A maximum distance between two segments of a <see cref="LabelBox"/>: the second, later segment
/// may lie at most the distance after the first. With a minimum distance of the same value, as for
/// a node of fixed size, the two are held exactly that far apart.
/// </summary>
/// <remarks>
/// The steps read the pair from the two ends. <see cref="OwnerSegment"/> and
/// <see cref="PartnerSegment"/> are the first and the second segment, in the direction of the
/// constraint edge between them. <see cref="GetOwner"/> and <see cref="GetPartner"/> are the
/// second and the first: the later segment owns the bound and pulls its partner after it.
/// </remarks>
internal class SeparationConstraint
{
  private ShapeSegment first;
  private ShapeSegment second;
  private double distance;

  public SeparationConstraint(ShapeSegment first, ShapeSegment second, double distance)
  {
    this.first = first;
    this.second = second;
    this.distance = distance;
  }

  /// <summary>
  /// The second segment; the first may lie at most the distance before it.
  /// </summary>
  public virtual ShapeSegment GetOwner()
  {
    return this.second;
  }

  /// <summary>
  /// The first segment.
  /// </summary>
  public virtual ShapeSegment GetPartner()
  {
    return this.first;
  }

  /// <summary>
  /// The first segment, the source of the constraint edge to the second.
  /// </summary>
  public virtual ShapeSegment OwnerSegment
  {
    get
    {
      return this.first;
    }
  }

  /// <summary>
  /// The second segment, the target of the constraint edge from the first.
  /// </summary>
  public virtual ShapeSegment PartnerSegment
  {
    get
    {
      return this.second;
    }
  }

  public virtual double GetDistance()
  {
    return this.distance;
  }
}
