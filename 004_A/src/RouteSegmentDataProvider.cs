using zaldaNia.Algorithms.Util;

internal class RouteSegmentDataProvider : DataProviderAdapter
{
  private HashMap map;

  public RouteSegmentDataProvider()
  {
    this.map = new HashMap();
  }

  /// <summary>
  /// Any RoutingPatch counts as defined. Get returns null for segments that were never set.
  /// </summary>
  public override bool Defined(object dataHolder)
  {
    if (dataHolder is RoutingPatch)
      return true;
    return false;
  }

  public override object Get(object dataHolder)
  {
    return this.map[dataHolder];
  }

  public virtual void SetValue(RoutingPatch segment, object value)
  {
    this.map[segment] = value;
  }
}
