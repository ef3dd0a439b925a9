namespace zaldaNia.Layout
{
  using System;

  /// <summary>
  /// Base class of node label layouts: the geometry and model parameter of
  /// <see cref="LabelLayoutBase"/>, and a label model that subclasses give.
  /// </summary>
  public abstract class NodeLabelLayoutBase : LabelLayoutBase, INodeLabelLayout
  {
    /// <summary>Gets the model that places the label.</summary>
    public abstract INodeLabelLayoutModel LabelModel { get; }
  }

  /// <summary>
  /// Base class of edge label layouts: the geometry and model parameter of
  /// <see cref="LabelLayoutBase"/>, a label model that subclasses give, and the preferred
  /// placement (anywhere, until one is set).
  /// </summary>
  public abstract class EdgeLabelLayoutBase : LabelLayoutBase, IEdgeLabelLayout
  {
    private PreferredPlacementDescriptor preferredPlacementDescriptor =
      PreferredPlacementDescriptor.NewSharedInstance(LabelPlacements.Anywhere);

    /// <summary>Gets the model that places the label.</summary>
    public abstract IEdgeLabelLayoutModel LabelModel { get; }

    /// <summary>Gets where the label would like to be placed; never <c>null</c>.</summary>
    public virtual PreferredPlacementDescriptor PreferredPlacementDescriptor
    {
      get { return preferredPlacementDescriptor; }
    }

    /// <summary>Sets where the label would like to be placed.</summary>
    /// <exception cref="ArgumentNullException">if <paramref name="value"/> is <c>null</c>.</exception>
    public virtual void SetPreferredPlacementDescriptor(PreferredPlacementDescriptor value)
    {
      if (value == null)
      {
        throw new ArgumentNullException("value");
      }
      preferredPlacementDescriptor = value;
    }
  }
}
