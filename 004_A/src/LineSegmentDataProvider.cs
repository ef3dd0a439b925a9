/*
 * Stores values per line segment in a hash map; Defined reports true for any LineSegment, whether
 * or not a value was set for it.
 */
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

internal class LineSegmentDataProvider : DataProviderAdapter
{
  private HashMap map;

  public LineSegmentDataProvider()
  {
    this.map = new HashMap();
  }

  public override bool Defined(object dataHolder)
  {
    if (dataHolder is LineSegment)
      return true;
    return false;
  }

  public override object Get(object dataHolder)
  {
    return this.map[dataHolder];
  }

  public virtual void SetValue(LineSegment segment, object value)
  {
    this.map[segment] = value;
  }
}
