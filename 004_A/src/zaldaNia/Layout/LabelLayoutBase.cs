namespace zaldaNia.Layout
{
  /// <summary>
  /// Base class for default implementations of <see cref="T:zaldaNia.Layout.IEdgeLabelLayout"/> or <see cref="T:zaldaNia.Layout.INodeLabelLayout"/>.
  /// Clients may extend from this class instead of implementing both <see cref="T:zaldaNia.Layout.ILabelLayout"/>
  /// and <see cref="T:zaldaNia.Layout.IEdgeLabelLayout"/> or <see cref="T:zaldaNia.Layout.ILabelLayout"/> and <see cref="T:zaldaNia.Layout.INodeLabelLayout"/> completely.
  /// </summary>
  public class LabelLayoutBase : ILabelLayout
  {
    private zaldaNia.Algorithms.Geometry.YOrientedRectangle orientedRectangle;

    private object modelParameter;

    public LabelLayoutBase()
    {
    }

    /// <summary>
    /// <inheritdoc cref="P:zaldaNia.Layout.IEdgeLabelLayout.OrientedBox"/>
    /// </summary>
    /// <value>
    /// <inheritdoc cref="P:zaldaNia.Layout.IEdgeLabelLayout.OrientedBox"/>
    /// </value>
    public virtual zaldaNia.Algorithms.Geometry.YOrientedRectangle OrientedBox
    {
      get
      {
        return orientedRectangle;
      }
      set
      {
        orientedRectangle = value;
      }
    }


    /// <summary>
    /// <inheritdoc cref="P:zaldaNia.Layout.IEdgeLabelLayout.BoundingBox"/>
    /// </summary>
    /// <value>
    /// <inheritdoc cref="P:zaldaNia.Layout.IEdgeLabelLayout.BoundingBox"/>
    /// </value>
    public virtual zaldaNia.Algorithms.Geometry.YRectangle BoundingBox
    {
      get
      {
        // This throws if neither OrientedBox nor BoundingBox has been set, because the rectangle
        // is still null.
        return orientedRectangle.BoundingBox;
      }
      set
      {
        // Setting the bounding box replaces the oriented box with one built from the rectangle, so
        // any earlier orientation is lost.
        orientedRectangle = new zaldaNia.Algorithms.Geometry.YOrientedRectangle(value);
      }
    }


    /// <summary>
    /// <inheritdoc cref="P:zaldaNia.Layout.IGraphEntityLayout.ModelParameter"/>
    /// </summary>
    /// <value>
    /// <inheritdoc cref="P:zaldaNia.Layout.IGraphEntityLayout.ModelParameter"/>
    /// </value>
    public virtual object ModelParameter
    {
      get
      {
        return modelParameter;
      }
      set
      {
        modelParameter = value;
      }
    }
  }
}
