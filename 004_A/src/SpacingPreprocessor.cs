/*
 * Runs before the base box-assignment stage and turns group insets, halos and minimum group sizes
 * into grid-unit data on the shape graph. Edges with inset or halo data get source and target
 * indices, set the same way on the edge and its dual. Border edges are then grouped by the node
 * the border provider returns for them. Each group with a minimum size gets two PortConnection
 * shapes between corner nodes, one for width and one for height. Either part is skipped when its
 * data providers are missing.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;

internal class SpacingPreprocessor : BoxAssignmentStage
{
  public override void Run()
  {
    IDataProvider insetsProvider = this.layoutGraph.GetDataProvider(GroupFlattener.InsetsDpKey);
    IDataProvider haloProvider = this.layoutGraph.GetDataProvider(GroupFlattener.HaloDpKey);
    if (insetsProvider != null || haloProvider != null)
    {
      IEdgeCursor edgeCursor = this.layoutGraph.GetEdgeCursor();
      while (edgeCursor.Ok)
      {
        Edge edge = edgeCursor.Edge;
        // Edges the shape graph reports as inserted get no spacing.
        if (!this.shapeGraph.IsInserted(edge))
        {
          Insets insets = insetsProvider == null ? null : (Insets) insetsProvider.Get(edge);
          NodeHalo nodeHalo = haloProvider == null ? null : (NodeHalo) haloProvider.Get(edge);
          if (insets != null || nodeHalo != null)
          {
            OrthogonalDirection direction = this.shapeGraph.GetEdgeDirectionSymbol(edge);
            double targetSpace = 0.0;
            double sourceSpace = 0.0;
            // Each direction takes one side from the insets and the other from the halo. Up and
            // Right put insets on the target side, while Down and Left put them on the source
            // side. A missing value counts as 0.
            if (OrthogonalDirection.Up.IsSameDirection(direction))
            {
              targetSpace = insets == null ? 0.0 : insets.left;
              sourceSpace = nodeHalo == null ? 0.0 : nodeHalo.left;
            }
            else if (OrthogonalDirection.Right.IsSameDirection(direction))
            {
              targetSpace = insets == null ? 0.0 : insets.Top;
              sourceSpace = nodeHalo == null ? 0.0 : nodeHalo.Top;
            }
            else if (OrthogonalDirection.Down.IsSameDirection(direction))
            {
              targetSpace = nodeHalo == null ? 0.0 : nodeHalo.right;
              sourceSpace = insets == null ? 0.0 : insets.right;
            }
            else if (OrthogonalDirection.Left.IsSameDirection(direction))
            {
              targetSpace = nodeHalo == null ? 0.0 : nodeHalo.bottom;
              sourceSpace = insets == null ? 0.0 : insets.bottom;
            }
            // Space rounds up to whole grid cells: 25 with grid spacing 10 gives 3.
            double targetUnits = System.Math.Ceiling(targetSpace / (double) this.GridSpacing);
            double sourceUnits = System.Math.Ceiling(sourceSpace / (double) this.GridSpacing);
            this.shapeGraph.SetSourceIndex(edge, LangSupport.TruncateToInt(sourceUnits));
            // The dual edge receives the same source and target indices.
            this.shapeGraph.SetSourceIndex(this.shapeGraph.GetDualEdge(edge), LangSupport.TruncateToInt(sourceUnits));
            this.shapeGraph.SetTargetIndex(edge, LangSupport.TruncateToInt(targetUnits));
            this.shapeGraph.SetTargetIndex(this.shapeGraph.GetDualEdge(edge), LangSupport.TruncateToInt(targetUnits));
          }
        }
        edgeCursor.Next();
      }
    }
    IDataProvider minimumSizeProvider = this.layoutGraph.GetDataProvider(GroupingKeys.MinimumNodeSizeDpKey);
    IDataProvider borderNodeProvider = this.layoutGraph.GetDataProvider(GroupFlattener.BorderInfoDpKey);
    if (minimumSizeProvider != null && borderNodeProvider != null)
    {
      NodeList groupNodes = new NodeList();
      INodeMap borderEdges = this.layoutGraph.CreateNodeMap();
      IEdgeCursor borderCursor = this.layoutGraph.GetEdgeCursor();
      while (borderCursor.Ok)
      {
        Edge edge = borderCursor.Edge;
        Node node = (Node) borderNodeProvider.Get(edge);
        if (!this.shapeGraph.IsInserted(edge) && node != null)
        {
          // The first edge seen for a node creates that node's list and records the node, so each
          // group is handled once, in the order first seen.
          EdgeList edgeList = (EdgeList) borderEdges.Get(node);
          if (edgeList != null)
          {
            edgeList.Add(edge);
          }
          else
          {
            EdgeList newEdgeList = new EdgeList(edge);
            borderEdges.Set(node, newEdgeList);
            groupNodes.Add(node);
          }
        }
        borderCursor.Next();
      }
      INodeCursor groupCursor = groupNodes.Nodes();
      while (groupCursor.Ok)
      {
        Node node = groupCursor.Node;
        EdgeList edgeList = (EdgeList) borderEdges.Get(node);
        YDimension minimumSize = (YDimension) minimumSizeProvider.Get(node);
        if (minimumSize != null)
        {
          // Minimum width and height also round up: 95 with spacing 10 gives 10.
          int minimumWidth = LangSupport.TruncateToInt(System.Math.Ceiling(minimumSize.Width / (double) this.GridSpacing));
          int minimumHeight = LangSupport.TruncateToInt(System.Math.Ceiling(minimumSize.Height / (double) this.GridSpacing));
          // A corner not found among the border edges stays null in the result.
          SpacingPreprocessor.CornerNodes corners = this.FindCorners(edgeList);
          // Both shapes run from the corner whose border edges leave right and down (southEastNode,
          // named for those directions) to the one whose edges leave left and up, one for the width
          // going right and one for the height going down.
          this.shapeGraph.AddShape(new PortConnection(corners.southEastNode, corners.northWestNode, minimumWidth, 1, OrthogonalDirection.Right));
          this.shapeGraph.AddShape(new PortConnection(corners.southEastNode, corners.northWestNode, minimumHeight, 1, OrthogonalDirection.Down));
        }
        groupCursor.Next();
      }
      this.layoutGraph.DisposeNodeMap(borderEdges);
    }
    base.Run();
  }

  /// <summary>
  /// Classifies each border edge's source by the direction symbols of all its out-edges, joined in
  /// cursor order. Only an exact two-symbol string, in either order, matches, so a source with one
  /// or three out-edges is left out. A later match for the same corner replaces an earlier one.
  /// </summary>
  private SpacingPreprocessor.CornerNodes FindCorners(EdgeList edges)
  {
    SpacingPreprocessor.CornerNodes corners = new SpacingPreprocessor.CornerNodes();
    IEdgeCursor edgeCursor = edges.Edges();
    while (edgeCursor.Ok)
    {
      Node source = edgeCursor.Edge.Source;
      string directionSymbols = string.Empty;
      IEdgeCursor outEdgeCursor = source.GetOutEdgeCursor(null);
      while (outEdgeCursor.Ok)
      {
        Edge edge = outEdgeCursor.Edge;
        directionSymbols = directionSymbols + this.shapeGraph.GetEdgeDirectionSymbol(edge)?.ToString();
        outEdgeCursor.Next();
      }
      if (directionSymbols.Equals(">_") || directionSymbols.Equals("_>"))
        corners.southEastNode = source;
      else if (directionSymbols.Equals("<_") || directionSymbols.Equals("_<"))
        corners.southWestNode = source;
      else if (directionSymbols.Equals(">^") || directionSymbols.Equals("^>"))
        corners.northEastNode = source;
      else if (directionSymbols.Equals("<^") || directionSymbols.Equals("^<"))
        corners.northWestNode = source;
      edgeCursor.Next();
    }
    return corners;
  }

  /// <summary>
  /// Plain holder; all four fields start null.
  /// </summary>
  internal class CornerNodes
  {
    internal Node southEastNode;
    internal Node southWestNode;
    internal Node northWestNode;
    internal Node northEastNode;
  }
}
