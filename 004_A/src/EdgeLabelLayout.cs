/*
 * Holds an edge label's layout model and preferred placement descriptor on top of the geometry
 * kept by LabelLayoutBase. Each of the two is replaced only through its setter method.
 */
using System;
using zaldaNia.Layout;

internal class EdgeLabelLayout : LabelLayoutBase, IEdgeLabelLayout
{
  private IEdgeLabelLayoutModel labelModel;

  private PreferredPlacementDescriptor preferredPlacementDescriptor;

  public EdgeLabelLayout()
  {
    // Starts with a shared descriptor that allows any placement, so the property has a value
    // before any setter call.
    preferredPlacementDescriptor = PreferredPlacementDescriptor.NewSharedInstance(LabelPlacements.Anywhere);
  }


  public virtual IEdgeLabelLayoutModel LabelModel
  {
    get
    {
      return labelModel;
    }
  }

  public virtual void SetLabelModel(IEdgeLabelLayoutModel model)
  {
    labelModel = model;
  }

  public virtual PreferredPlacementDescriptor PreferredPlacementDescriptor
  {
    get
    {
      return preferredPlacementDescriptor;
    }
  }

  public virtual void SetPreferredPlacementDescriptor(PreferredPlacementDescriptor value)
  {
    // A null descriptor is rejected and the current one stays in place.
    if (value == null)
    {
      throw new ArgumentException("null");
    }
    preferredPlacementDescriptor = value;
  }
}
