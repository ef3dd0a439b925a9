/*
 * Maps nodes and edges to their counterparts in the copied layout graph exposed by the layouter's
 * data view, and hands out views or layout state for them. GetCopiedGraph yields null when the
 * view is absent, and the lookups then return null instead of throwing; a null argument makes them
 * throw ArgumentNullException. CreateLayerNode resolves edges to edge data and CreateLayerEdge
 * resolves nodes to node data. Both accept either an item already in the copied graph or an
 * original that is looked up first.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Layout;

internal class CopiedGraphMapper : ChangeRecorder
{
  public CopiedGraphMapper(OrganicLayouter organicLayouter)
  {
    this.Context = organicLayouter;
  }

  public virtual CopiedLayoutGraph GetCopiedGraph()
  {
    ILayoutGraphView view = this.Context.LayoutDataView;
    if (view == null)
      return null;
    // Assumes the view's layout graph is a CopiedLayoutGraph; the cast throws otherwise.
    return (CopiedLayoutGraph) (object) view.GetLayoutGraph();
  }

  public virtual Node GetCopiedNode(object original)
  {
    if (original == null)
      throw new ArgumentNullException("node", "Node must not be null");
    CopiedLayoutGraph organicGraph = this.GetCopiedGraph();
    if (organicGraph == null)
      return null;
    return organicGraph.GetCopiedNode(original);
  }

  public virtual zaldaNia.Algorithms.Edge GetCopiedEdge(object original)
  {
    if (original == null)
      throw new ArgumentNullException("edge", "Edge must not be null");
    CopiedLayoutGraph organicGraph = this.GetCopiedGraph();
    if (organicGraph == null)
      return null;
    return organicGraph.GetCopiedEdge(original);
  }

  public virtual INodeView GetNodeLayout(Node node)
  {
    // The node is treated as an original and mapped to its copy before the view is asked.
    Node copiedNode = this.GetCopiedNode(node);
    // A copy detached from its graph has no view. A NullReferenceException raised inside the view
    // lookup is also reported as null, not passed on.
    if (copiedNode != null && copiedNode.Graph != null)
    {
      ILayoutGraphView organicData = this.Context.LayoutDataView;
      INodeView nodeView;
      try
      {
        nodeView = organicData.GetNodeView(copiedNode);
      }
      catch (NullReferenceException)
      {
        nodeView = null;
      }
      return nodeView;
    }
    return null;
  }

  public virtual IEdgeView GetEdgeLayout(zaldaNia.Algorithms.Edge edge)
  {
    zaldaNia.Algorithms.Edge copiedEdge = this.GetCopiedEdge(edge);
    if (copiedEdge != null && copiedEdge.Graph != null)
    {
      ILayoutGraphView organicData = this.Context.LayoutDataView;
      IEdgeView edgeView;
      try
      {
        edgeView = organicData.GetEdgeView(copiedEdge);
      }
      catch (NullReferenceException)
      {
        edgeView = null;
      }
      return edgeView;
    }
    return null;
  }

  public override OrganicLayoutState.EdgeData CreateLayerNode(OrganicLayoutState state, object item)
  {
    zaldaNia.Algorithms.Edge edge;
    // An edge that already belongs to the copied graph is used as is. Anything else goes through
    // GetCopiedEdge, so a null item ends in ArgumentNullException rather than a null result.
    if (item is zaldaNia.Algorithms.Edge && (object) ((zaldaNia.Algorithms.Edge) item).Graph == (object) this.GetCopiedGraph())
      edge = (zaldaNia.Algorithms.Edge) item;
    else
      edge = this.GetCopiedEdge(item);
    if (edge == null)
      return null;
    return state.GetEdgeData(edge);
  }

  public override OrganicLayoutState.NodeData CreateLayerEdge(OrganicLayoutState state, object item)
  {
    Node node;
    // Same resolution as CreateLayerNode, but for nodes; a null item throws through GetCopiedNode.
    if (item is Node && (object) ((Node) item).Graph == (object) this.GetCopiedGraph())
      node = (Node) item;
    else
      node = this.GetCopiedNode(item);
    if (node == null)
      return null;
    return state.GetNodeData(node);
  }
}
