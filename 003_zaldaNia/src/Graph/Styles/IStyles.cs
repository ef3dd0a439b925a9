namespace zaldaNia.Graph.Styles
{
  /// <summary>
  /// The look of a node. The graph model only keeps styles; drawing them is a viewer's task.
  /// </summary>
  public interface INodeStyle
  {
  }

  /// <summary>
  /// The look of an edge.
  /// </summary>
  public interface IEdgeStyle
  {
  }

  /// <summary>
  /// The look of a port.
  /// </summary>
  public interface IPortStyle
  {
  }

  /// <summary>
  /// The look of a label.
  /// </summary>
  public interface ILabelStyle
  {
  }
}
