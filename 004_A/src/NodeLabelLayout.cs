/*
 * Keeps a node label's layout model next to the geometry from LabelLayoutBase. The model stays
 * null until SetLabelModel is called.
 */
using zaldaNia.Layout;

internal class NodeLabelLayout : LabelLayoutBase, INodeLabelLayout
{
  private INodeLabelLayoutModel labelModel;

  public NodeLabelLayout()
  {
  }


  public virtual INodeLabelLayoutModel LabelModel
  {
    get
    {
      return labelModel;
    }
  }

  public virtual void SetLabelModel(INodeLabelLayoutModel model)
  {
    labelModel = model;
  }
}
