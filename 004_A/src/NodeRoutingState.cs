/// <summary>
/// Collects, for one node and tag, the edges of an edge list whose end at that node carries the tag
/// as group id, or as port group id when secondary is set. The constructor records each matching
/// end in a source or target map and clears that id in the context after marking it. The state also
/// holds a pending node and edge and a lazily created map of paths per edge.
/// </summary>
internal class NodeRoutingState
{
  private readonly zaldaNia.Algorithms.Node ownerNode;

  private readonly zaldaNia.Algorithms.EdgeList edges;

  private readonly object tag;

  private zaldaNia.Algorithms.Node pendingNode;

  private zaldaNia.Algorithms.Edge pendingEdge;

  private bool primary;

  private bool secondary;

  private zaldaNia.Algorithms.IEdgeMap sourceMarks;

  private zaldaNia.Algorithms.IEdgeMap targetMarks;

  private zaldaNia.Algorithms.IEdgeMap paths;

  /// <summary>
  /// tag must not be null, since Equals is called on it for each edge end at the node; primary is
  /// only stored.
  /// </summary>
  internal NodeRoutingState(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.EdgeList edgeList, bool primary, bool secondary, object tag, PolylineRoutingContext context)
  {
    ownerNode = node;
    this.tag = tag;
    edges = edgeList;
    this.primary = primary;
    this.secondary = secondary;
    sourceMarks = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
    targetMarks = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
    zaldaNia.Algorithms.IEdgeCursor cursor = edgeList.Edges();
    while (cursor.Ok) {
      zaldaNia.Algorithms.Edge edge = cursor.Edge;
      // A self-loop is tested at both ends and can be marked in both maps.
      if (edge.Source == node && ((secondary && tag.Equals(context.GetPortGroupId(edge, true))) || (!secondary && tag.Equals(context.GetGroupId(edge, true))))) {
        sourceMarks.SetBool(edge, true);
        if (secondary) {
          context.SetPortGroupId(edge, null, true);
        } else {
          context.SetGroupId(edge, null, true);
        }
      }
      if (edge.Target == node && ((secondary && tag.Equals(context.GetPortGroupId(edge, false))) || (!secondary && tag.Equals(context.GetGroupId(edge, false))))) {
        targetMarks.SetBool(edge, true);
        if (secondary) {
          context.SetPortGroupId(edge, null, false);
        } else {
          context.SetGroupId(edge, null, false);
        }
      }
      cursor.Next();
    }
  }

  internal virtual object Tag() => tag;

  internal virtual bool IsSecondary() => secondary;

  internal virtual zaldaNia.Algorithms.Node OwnerNode() => ownerNode;

  internal virtual zaldaNia.Algorithms.EdgeList Edges() => edges;

  internal virtual bool IsSourceMarked(zaldaNia.Algorithms.Edge edge) => sourceMarks.GetBool(edge);

  internal virtual bool IsTargetMarked(zaldaNia.Algorithms.Edge edge) => targetMarks.GetBool(edge);

  /// <summary>
  /// Exchanges the two marks of one edge, so an edge marked only as source becomes marked only as
  /// target.
  /// </summary>
  internal virtual void SwapMarks(zaldaNia.Algorithms.Edge edge)
  {
    bool sourceMarked = sourceMarks.GetBool(edge);
    bool targetMarked = targetMarks.GetBool(edge);
    targetMarks.SetBool(edge, sourceMarked);
    sourceMarks.SetBool(edge, targetMarked);
  }

  internal virtual zaldaNia.Algorithms.Node PendingNode() => pendingNode;

  internal virtual bool HasPendingNode() => pendingNode != null;

  internal virtual void SetPendingNode(zaldaNia.Algorithms.Node node)
  {
    pendingNode = node;
  }

  internal virtual zaldaNia.Algorithms.Edge PendingEdge() => pendingEdge;

  internal virtual void SetPendingEdge(zaldaNia.Algorithms.Edge edge)
  {
    pendingEdge = edge;
  }

  internal virtual bool IsPrimary() => primary;

  /// <summary>
  /// The map is created on the first store; GetPath returns null until then.
  /// </summary>
  internal virtual void SetPath(zaldaNia.Algorithms.Edge edge, zaldaNia.Layout.Router.Polyline.Path path)
  {
    if (paths == null) {
      paths = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
    }
    paths.Set(edge, path);
  }

  internal virtual zaldaNia.Layout.Router.Polyline.Path GetPath(zaldaNia.Algorithms.Edge edge)
  {
    if (paths != null) {
      return (zaldaNia.Layout.Router.Polyline.Path)paths.Get(edge);
    }
    return null;
  }
}
