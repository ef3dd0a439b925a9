using zaldaNia.Algorithms.Util;

internal class RouteSegmentDataProvider : DataProviderAdapter
{
  private HashMap map;

  public RouteSegmentDataProvider()
  {
    this.map = new HashMap();
  }

  /// <summary>
  /// Any Segment3 counts as defined. Get returns null for segments that were never set.
  /// </summary>
  public override bool Defined(object dataHolder)
  {
    if (dataHolder is Segment3)
      return true;
    return false;
  }

  public override object Get(object dataHolder)
  {
    return this.map[dataHolder];
  }

  public virtual void SetValue(Segment3 segment, object value)
  {
    this.map[segment] = value;
  }
}
