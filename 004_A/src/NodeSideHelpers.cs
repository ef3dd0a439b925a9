/*
 * Geometric helpers that classify positions relative to a node's box with side codes 1, 2, 4 and
 * 8, where 15 means no single side. GetPointSide gives 1 for smaller Y, 2 for larger Y, 8 for
 * smaller X and 4 for larger X, and GetPreferredSide pairs them with North, South, West and East.
 * The voting methods count how many related nodes or port candidates favor each side and return
 * the winner; GetOppositeSide, GetFreeRegion and GetNodesBeyond then act on a chosen side. All
 * methods are static and keep no state.
 */
using System;
using System.Collections;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal class NodeSideHelpers
{
  private const sbyte AllSides = 15;

  public static sbyte GetPointSide(LayoutGraph graph, Node node, YPoint point)
  {
    INodeLayout layout = graph.GetLayout(node);
    double left = layout.X;
    double top = layout.Y;
    double right = left + layout.Width;
    double bottom = top + layout.Height;
    // X is tested first, so a point beyond a corner gets 8 or 4 rather than 1 or 2; a point inside
    // or on the box gets 15.
    if (point.X < left)
      return 8;
    if (point.X > right)
      return 4;
    if (point.Y < top)
      return 1;
    if (point.Y > bottom)
      return 2;
    return AllSides;
  }

  public static sbyte GetNodeSideOfPoint(
    LayoutGraph graph,
    Node node,
    YPoint point,
    Node otherNode)
  {
    INodeLayout layout = graph.GetLayout(otherNode);
    double left = layout.X;
    double top = layout.Y;
    double right = left + layout.Width;
    double bottom = top + layout.Height;
    // Only the point's side comes from node; the box tested below belongs to otherNode. For a
    // point off node's smaller-Y or larger-Y edge, otherNode lying wholly left or right wins
    // first; if none of those four tests holds, side becomes 8 so the horizontal block runs as
    // well.
    sbyte side = NodeSideHelpers.GetPointSide(graph, node, point);
    if (side == 1 || side == 2)
    {
      if (left < point.X && right < point.X)
        return 8;
      if (left > point.X && right > point.X)
        return 4;
      if (bottom < point.Y)
        return 1;
      if (top > point.Y)
        return 2;
      side = 8;
    }
    if (side == 8 || side == 4)
    {
      if (top < point.Y && bottom < point.Y)
        return 1;
      if (top > point.Y && bottom > point.Y)
        return 2;
      if (right < point.X)
        return 8;
      if (left > point.X)
        return 4;
    }
    // Reached when the point is inside node, or when otherNode straddles the point on both axes.
    return AllSides;
  }

  public static Rectangle2D GetFreeRegion(
    LayoutGraph graph,
    Node node,
    NodeList nodes,
    sbyte side)
  {
    // The region is the gap between node and the bounding box of nodes on the given side, widened
    // on the other axis to cover both. For side 1 with node Y 100 and box bottom 60, the frame
    // starts at Y 60 with height 40. Any other side value returns the rectangle as the default
    // constructor made it.
    Rectangle2D boundingBox = LayoutGraphUtilities.GetBoundingBox(graph, nodes.Nodes());
    Rectangle2D rectangle2D = new Rectangle2D();
    switch (side)
    {
      case 1:
        double x1 = Math.Min(graph.GetX(node), boundingBox.X);
        double y1 = boundingBox.Y + boundingBox.Height;
        rectangle2D.SetFrame(x1, y1, Math.Max(graph.GetX(node) + graph.GetWidth(node), boundingBox.X + boundingBox.Width) - x1, graph.GetY(node) - y1);
        break;
      case 2:
        double x2 = Math.Min(graph.GetX(node), boundingBox.X);
        double y2 = graph.GetY(node) + graph.GetHeight(node);
        rectangle2D.SetFrame(x2, y2, Math.Max(graph.GetX(node) + graph.GetWidth(node), boundingBox.X + boundingBox.Width) - x2, boundingBox.Y - y2);
        break;
      case 4:
        double x3 = graph.GetX(node) + graph.GetWidth(node);
        double y3 = Math.Min(boundingBox.Y, graph.GetY(node));
        rectangle2D.SetFrame(x3, y3, boundingBox.X - x3, Math.Max(graph.GetY(node) + graph.GetHeight(node), boundingBox.Y + boundingBox.Height) - y3);
        break;
      case 8:
        double x4 = boundingBox.X + boundingBox.Width;
        double y4 = Math.Min(boundingBox.Y, graph.GetY(node));
        double width = graph.GetX(node) - (boundingBox.X + boundingBox.Width);
        double height = Math.Max(graph.GetY(node) + graph.GetHeight(node), boundingBox.Y + boundingBox.Height) - y4;
        rectangle2D.SetFrame(x4, y4, width, height);
        break;
    }
    return rectangle2D;
  }

  public static NodeList GetNodesBeyond(LayoutGraph graph, Node node, NodeList nodes, sbyte side, double distance)
  {
    INodeLayout layout = graph.GetLayout(node);
    double left = layout.X;
    double top = layout.Y;
    double right = left + layout.Width;
    double bottom = top + layout.Height;
    NodeList result = new NodeList();
    INodeCursor nodeCursor = nodes.Nodes();
    while (nodeCursor.Ok)
    {
      Node current = nodeCursor.Node;
      INodeLayout currentLayout = graph.GetLayout(current);
      switch (side)
      {
        case 1:
          // A node qualifies only if its whole box lies beyond the side by at least distance; with
          // top 100 and distance 20, a node whose bottom is at 80 is included and one at 81 is
          // not.
          if (top - distance >= currentLayout.Y + currentLayout.Height)
            result.Add(current);
          break;
        case 2:
          if (bottom + distance <= currentLayout.Y)
            result.Add(current);
          break;
        case 4:
          if (right + distance <= currentLayout.X)
            result.Add(current);
          break;
        case 8:
          if (left - distance >= currentLayout.X + currentLayout.Width)
            result.Add(current);
          break;
      }
      nodeCursor.Next();
    }
    return result;
  }

  public static sbyte GetDominantDirection(
    LayoutGraph graph,
    Node node,
    EdgeList edges,
    bool useSource)
  {
    INodeLayout layout = graph.GetLayout(node);
    double left = layout.X;
    double top = layout.Y;
    double right = left + layout.Width;
    double bottom = top + layout.Height;
    double[] counts = new double[4];
    IEdgeCursor edgeCursor = edges.Edges();
    while (edgeCursor.Ok)
    {
      Node other = useSource ? edgeCursor.Edge.Source : edgeCursor.Edge.Target;
      INodeLayout otherLayout = graph.GetLayout(other);
      // One node can count for two sides, for example when it lies beyond both the smaller-Y and
      // the smaller-X edges.
      if (otherLayout.Y + otherLayout.Height < top)
        ++counts[0];
      if (otherLayout.Y > bottom)
        ++counts[1];
      if (otherLayout.X + otherLayout.Width < left)
        ++counts[2];
      if (otherLayout.X > right)
        ++counts[3];
      edgeCursor.Next();
    }
    // Ties go to the side tested first in the order 1, 2, 8, 4, because each later side must
    // strictly exceed the maximum; an empty list returns 1.
    double max = counts[0];
    sbyte direction = 1;
    if (counts[1] > max)
    {
      max = counts[1];
      direction = 2;
    }
    if (counts[2] > max)
    {
      max = counts[2];
      direction = 8;
    }
    if (counts[3] > max)
    {
      direction = 4;
    }
    return direction;
  }

  private static PortCandidate GetFirstUnfixedCandidate(Edge edge, bool source, Graph graph)
  {
    object dataProviderKey = source ? PortCandidate.SourcePortCandidateCollectionDpKey : PortCandidate.TargetPortCandidateCollectionDpKey;
    IDataProvider dataProvider = graph.GetDataProvider(dataProviderKey);
    if (dataProvider != null && dataProvider.Get(edge) != null)
    {
      IEnumerable candidates = ReadOnlyCollections.AsEnumerable(dataProvider.Get(edge));
      PortCandidate result = null;
      // The first candidate is kept as a fallback, and the first unfixed candidate replaces it and
      // ends the search. An all-fixed collection therefore yields its first entry, and an empty
      // one yields null.
      foreach (PortCandidate candidate in candidates)
      {
        if (result == null)
          result = candidate;
        if (!candidate.Fixed)
        {
          result = candidate;
          break;
        }
      }
      return result;
    }
    return null;
  }

  private static bool IsOmnidirectional(PortCandidate candidate)
  {
    // Candidates open in all four directions favor no side and are skipped by the voting.
    return candidate.IsInDirection(PortDirections.East) &&
        candidate.IsInDirection(PortDirections.West) &&
        candidate.IsInDirection(PortDirections.North) &&
        candidate.IsInDirection(PortDirections.South);
  }

  public static sbyte GetPreferredSide(LayoutGraph graph, Node node, EdgeList edges)
  {
    INodeLayout layout = graph.GetLayout(node);
    double left = layout.X;
    double top = layout.Y;
    double right = left + layout.Width;
    double bottom = top + layout.Height;
    double[] counts = new double[4];
    // Only the first edge's target candidate is consulted, and its direction votes directly for
    // the matching side.
    PortCandidate targetCandidate = NodeSideHelpers.GetFirstUnfixedCandidate(edges.FirstEdge(), false, graph);
    if (targetCandidate != null && !NodeSideHelpers.IsOmnidirectional(targetCandidate))
    {
      if (targetCandidate.IsInDirection(PortDirections.North))
        ++counts[0];
      if (targetCandidate.IsInDirection(PortDirections.South))
        ++counts[1];
      if (targetCandidate.IsInDirection(PortDirections.West))
        ++counts[2];
      if (targetCandidate.IsInDirection(PortDirections.East))
        ++counts[3];
    }
    IEdgeCursor edgeCursor = edges.Edges();
    while (edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;
      PortCandidate sourceCandidate = NodeSideHelpers.GetFirstUnfixedCandidate(edge, true, graph);
      if (sourceCandidate != null && !NodeSideHelpers.IsOmnidirectional(sourceCandidate))
      {
        // Source candidates vote for the side opposite their direction: South adds to side 1,
        // North to 2, East to 8 and West to 4.
        if (sourceCandidate.IsInDirection(PortDirections.South))
          ++counts[0];
        if (sourceCandidate.IsInDirection(PortDirections.North))
          ++counts[1];
        if (sourceCandidate.IsInDirection(PortDirections.East))
          ++counts[2];
        if (sourceCandidate.IsInDirection(PortDirections.West))
          ++counts[3];
      }
      Node source = edge.Source;
      INodeLayout sourceLayout = graph.GetLayout(source);
      if (sourceLayout.Y + sourceLayout.Height < top)
        ++counts[0];
      if (sourceLayout.Y > bottom)
        ++counts[1];
      if (sourceLayout.X + sourceLayout.Width < left)
        ++counts[2];
      if (sourceLayout.X > right)
        ++counts[3];
      edgeCursor.Next();
    }
    // The half point breaks ties between the two axes without outweighing a single vote. With no
    // votes at all and sources spread more in Y, sides 8 and 4 both reach 0.5, and side 8 wins
    // because it is tested first.
    if (NodeSideHelpers.HasHorizontalSpread(graph, edges))
    {
      counts[2] += 0.5;
      counts[3] += 0.5;
    }
    else
    {
      counts[0] += 0.5;
      counts[1] += 0.5;
    }
    double max = counts[0];
    sbyte side = 1;
    if (counts[1] > max)
    {
      max = counts[1];
      side = 2;
    }
    if (counts[2] > max)
    {
      max = counts[2];
      side = 8;
    }
    if (counts[3] > max)
    {
      side = 4;
    }
    return side;
  }

  internal static bool HasHorizontalSpread(LayoutGraph graph, EdgeList edges)
  {
    double sumX = 0.0;
    double sumY = 0.0;
    IEdgeCursor edgeCursor = edges.Edges();
    while (edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;
      sumX += graph.GetCenterX(edge.Source);
      sumY += graph.GetCenterY(edge.Source);
      edgeCursor.Next();
    }
    // The variances stay unnormalized sums of squares, which still compare correctly because both
    // axes share the same count. With an empty list the loops add nothing, so the result is false.
    double meanX = sumX / edges.Count;
    double meanY = sumY / edges.Count;
    double varianceX = 0.0;
    double varianceY = 0.0;
    IEdgeCursor varianceCursor = edges.Edges();
    while (varianceCursor.Ok)
    {
      double dx = meanX - graph.GetCenterX(varianceCursor.Edge.Source);
      varianceX += dx * dx;
      double dy = meanY - graph.GetCenterY(varianceCursor.Edge.Source);
      varianceY += dy * dy;
      varianceCursor.Next();
    }
    // True when source centers vary more in Y than in X; equal spreads give false.
    return varianceY > varianceX;
  }

  public static sbyte GetOppositeSide(sbyte side)
  {
    switch (side)
    {
      case 1:
        return 2;
      case 2:
        return 1;
      case 4:
        return 8;
      case 8:
        return 4;
      default:
        // Code 15 and any unknown code map to 15.
        return AllSides;
    }
  }

  public static bool HaveSameX(YPoint first, YPoint second)
  {
    return first.X == second.X;
  }

  public static bool HaveSameY(YPoint first, YPoint second)
  {
    return first.Y == second.Y;
  }

  public static sbyte GetEdgeSide(LayoutGraph graph, Node node, YList points)
  {
    YPoint first = (YPoint) points.ElementAt(0);
    YPoint second = (YPoint) points.ElementAt(1);
    // Only the first two points are read, so the list must hold at least two. Equal X means a
    // vertical first segment, which is classified by whether its first point lies before or after
    // node's center.
    if (first.X == second.X)
      return first.Y < graph.GetCenterY(node) ? (sbyte) 1 : (sbyte) 2;
    return first.X < graph.GetCenterX(node) ? (sbyte) 8 : (sbyte) 4;
  }
}
