/// <summary>
/// Ties two segments of a <see cref="LabelBox"/> together: the partner should not lie more than
/// the distance before the owner, so compaction pulls the pair close.
/// </summary>
internal class SeparationConstraint
{
  private Segment2 owner;
  private Segment2 partner;
  private double distance;

  public SeparationConstraint(Segment2 owner, Segment2 partner, double distance)
  {
    this.owner = owner;
    this.partner = partner;
    this.distance = distance;
  }

  public virtual Segment2 GetOwner()
  {
    return this.owner;
  }

  public virtual Segment2 OwnerSegment
  {
    get
    {
      return this.owner;
    }
  }

  public virtual Segment2 GetPartner()
  {
    return this.partner;
  }

  public virtual Segment2 PartnerSegment
  {
    get
    {
      return this.partner;
    }
  }

  public virtual double GetDistance()
  {
    return this.distance;
  }
}
