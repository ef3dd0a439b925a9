/// <summary>
/// Wraps another tree node placer so that, after the wrapped placer has positioned a subtree, a
/// group node is sized and moved to enclose the members of its group, optionally including their
/// node labels and the labels of edges inside the group. PlaceSubtree delegates placement first.
/// CalculateBounds then walks the group's node list, converts each member's stored layout position
/// into coordinates relative to the current local root by summing subtree-shape shifts up the tree,
/// and accumulates a box widened by halos, insets, a minimum size and the group node's own halo.
/// That box is added to the returned shape, and the group node gets its size plus a location offset
/// from the shape origin. Connector and processor creation are passed straight to the wrapped
/// placer.
/// </summary>
internal class LabelAwareNodePlacer : zaldaNia.Layout.Tree.INodePlacer
{
  /// <summary>
  /// The placer every placement, connector and processor call is delegated to; it may itself be
  /// another LabelAwareNodePlacer.
  /// </summary>
  private zaldaNia.Layout.Tree.INodePlacer placer;
  private zaldaNia.Algorithms.Geometry.Insets insets;
  /// <summary>
  /// Node that is resized and repositioned to enclose the group; it is skipped when the members are
  /// measured.
  /// </summary>
  private zaldaNia.Algorithms.Node groupNode;
  /// <summary>
  /// Members of the group; CollectSubtreeNodes appends included successors of members to this list,
  /// so it grows across calls.
  /// </summary>
  private zaldaNia.Algorithms.NodeList groupNodes;
  /// <summary>
  /// Provider of the SubtreeShape for each node, read while summing shifts from a node up to the
  /// local root.
  /// </summary>
  private zaldaNia.Algorithms.INodeMap shapeMap;
  /// <summary>
  /// Maps a node to the local root used as its reference point; written for the group node in
  /// PlaceSubtree and read for members whose Graph is null.
  /// </summary>
  private zaldaNia.Algorithms.INodeMap representativeMap;
  /// <summary>
  /// May be null; then parents are found through first in-edges, no node is treated as collapsed
  /// and edge-label targets get no extra offset.
  /// </summary>
  private readonly TreeLayoutNodeGrouper grouper;
  /// <summary>
  /// Nodes that CollectSubtreeNodes must not add to the group.
  /// </summary>
  private HashSet excludedNodes;
  private zaldaNia.Layout.Tree.INodePlacer innerPlacer;
  private bool considerNodeLabels;
  private bool considerEdgeLabels;
  /// <summary>
  /// Builds a placer that ignores node and edge labels and uses no grouper.
  /// </summary>
  public LabelAwareNodePlacer(zaldaNia.Layout.Tree.INodePlacer placer, zaldaNia.Algorithms.Node groupNode, zaldaNia.Algorithms.NodeList groupNodes, zaldaNia.Algorithms.INodeMap shapeMap, zaldaNia.Algorithms.INodeMap representativeMap, zaldaNia.Algorithms.Geometry.Insets insets, HashSet excludedNodes) : this(placer, groupNode, groupNodes, shapeMap, representativeMap, insets, false, false, null, excludedNodes)
  {
  }

  public LabelAwareNodePlacer(zaldaNia.Layout.Tree.INodePlacer placer, zaldaNia.Algorithms.Node groupNode, zaldaNia.Algorithms.NodeList groupNodes, zaldaNia.Algorithms.INodeMap shapeMap, zaldaNia.Algorithms.INodeMap representativeMap, zaldaNia.Algorithms.Geometry.Insets insets, bool considerNodeLabels, bool considerEdgeLabels, TreeLayoutNodeGrouper grouper, HashSet excludedNodes)
  {
    this.placer = placer;
    this.groupNode = groupNode;
    this.shapeMap = shapeMap;
    this.groupNodes = groupNodes;
    this.representativeMap = representativeMap;
    this.grouper = grouper;
    this.excludedNodes = excludedNodes;
    // Each wrapper stores the already unwrapped placer of the one it wraps, so innerPlacer is
    // never a LabelAwareNodePlacer built through this constructor, however deep the nesting.
    if (placer is LabelAwareNodePlacer)
    {
      this.innerPlacer = ((LabelAwareNodePlacer) placer).GetInnerPlacer();
    }
    else
    {
      this.innerPlacer = placer;
    }

    // Null insets become zero insets, so CalculateBounds can read the sides without a null check.
    if (insets == null)
    {
      this.insets = new zaldaNia.Algorithms.Geometry.Insets(0.0, 0.0, 0.0, 0.0);
    }
    else
    {
      this.insets = insets;
    }

    this.considerNodeLabels = considerNodeLabels;
    this.considerEdgeLabels = considerEdgeLabels;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public virtual zaldaNia.Layout.Tree.INodePlacer GetInnerPlacer()
  {
    return this.innerPlacer;
  }

  public virtual void DetermineChildConnectors(zaldaNia.Algorithms.Node localRoot, zaldaNia.Algorithms.IDataMap connectorMap)
  {
    this.placer.DetermineChildConnectors(localRoot, connectorMap);
  }

  /// <summary>
  /// Delegates placement, then grows the returned shape by the group box, so the shape passed on
  /// covers the whole group.
  /// </summary>
  public virtual zaldaNia.Layout.Tree.TreeLayout.SubtreeShape PlaceSubtree(zaldaNia.Algorithms.IDataProvider nodeShapeProvider, zaldaNia.Algorithms.IDataProvider subtreeShapeProvider, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.Node localRoot, zaldaNia.Layout.Tree.ParentConnectorDirection parentConnectorDirection)
  {
    zaldaNia.Layout.Tree.TreeLayout.SubtreeShape subtreeShape = this.placer.PlaceSubtree(nodeShapeProvider, subtreeShapeProvider, graph, localRoot, parentConnectorDirection);
    zaldaNia.Algorithms.Geometry.YRectangle yrectangle = this.CalculateBounds(graph, localRoot, subtreeShape);
    subtreeShape.AddBoundsToShape(yrectangle.X, yrectangle.Y, yrectangle.Width, yrectangle.Height);
    // Records localRoot as the reference point for the group node; CalculateBounds reads such
    // entries for nodes whose Graph is null and adds their stored location as an offset to the
    // representative's position.
    this.representativeMap.Set(this.groupNode, localRoot);
    graph.SetSize(this.groupNode, yrectangle.WidthValue, yrectangle.HeightValue);
    // The location is stored relative to the shape origin rather than absolute: for bounds
    // starting at (10, 5) and a shape origin of (30, 20), it is (-20, -15).
    graph.SetLocation(this.groupNode, yrectangle.OriginX - subtreeShape.OriginX, yrectangle.OriginY - subtreeShape.OriginY);
    return subtreeShape;
  }

  /// <summary>
  /// Returns the group box in the same frame as the shape's origin. The extremes start at the
  /// opposite limits, so the first measured box sets them.
  /// </summary>
  private zaldaNia.Algorithms.Geometry.YRectangle CalculateBounds(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.Node localRoot, zaldaNia.Layout.Tree.TreeLayout.SubtreeShape shape)
  {
    zaldaNia.Algorithms.IDataProvider nodeLabelProvider = graph.GetDataProvider(zaldaNia.Layout.LabelLayoutKeys.NodeLabelLayoutDpKey);
    zaldaNia.Algorithms.IDataProvider edgeLabelProvider = graph.GetDataProvider(zaldaNia.Layout.LabelLayoutKeys.EdgeLabelLayoutDpKey);
    double minX = double.MaxValue;
    double maxX = double.MinValue;
    double minY = double.MaxValue;
    double maxY = double.MinValue;
    // Must run before the cursor below is created: it appends included successors to groupNodes,
    // and those new members are then measured too; the returned set also limits which edges'
    // labels count.
    IObjectSet subtreeNodes = this.CollectSubtreeNodes();
    zaldaNia.Algorithms.INodeCursor nodeCursor = this.groupNodes.Nodes();
    while (nodeCursor.Ok)
    {
      zaldaNia.Algorithms.Node node = nodeCursor.Node;
      if (node != this.groupNode)
      {
        zaldaNia.Algorithms.Geometry.YPoint location;
        // A node without a graph is positioned as its representative's location plus the node's
        // own stored location, which serves as an offset.
        if (node.Graph == null)
        {
          zaldaNia.Algorithms.Node representative = (zaldaNia.Algorithms.Node) this.representativeMap.Get(node);
          zaldaNia.Algorithms.Geometry.YPoint pt = this.ComputeRelativeLocation(representative, localRoot, graph, shape, this.shapeMap);
          zaldaNia.Algorithms.Geometry.YPoint offset = graph.GetLocation(node);
          location = zaldaNia.Algorithms.Geometry.YPoint.Add(pt, offset);
        }
        else
        {
          location = this.ComputeRelativeLocation(node, localRoot, graph, shape, this.shapeMap);
        }

        // A collapsed node contributes the grouper's bounds for its whole subtree instead of its
        // own box and labels.
        if (this.grouper != null && this.grouper.IsCollapsed(node))
        {
          zaldaNia.Algorithms.Geometry.YRectangle subtreeBounds = this.grouper.ComputeSubtreeBounds(graph, node, localRoot, shape, this.GetConsiderNodeLabels(), this.GetConsiderEdgeLabels(), subtreeNodes, this.shapeMap);
          minX = System.Math.Min(minX, subtreeBounds.X);
          maxX = System.Math.Max(maxX, subtreeBounds.X + subtreeBounds.Width);
          minY = System.Math.Min(minY, subtreeBounds.Y);
          maxY = System.Math.Max(maxY, subtreeBounds.Y + subtreeBounds.Height);
        }
        else
        {
          // Halo margins widen the node box on each side.
          zaldaNia.Layout.NodeHalo halo = zaldaNia.Layout.NodeHalo.GetHalo(graph, node);
          minX = System.Math.Min(minX, location.X - halo.left);
          maxX = System.Math.Max(maxX, location.X + graph.GetWidth(node) + halo.right);
          minY = System.Math.Min(minY, location.Y - halo.Top);
          maxY = System.Math.Max(maxY, location.Y + graph.GetHeight(node) + halo.bottom);
          if (this.GetConsiderNodeLabels() && nodeLabelProvider != null)
          {
            zaldaNia.Layout.LabelLayoutData[] nodeLabels = (zaldaNia.Layout.LabelLayoutData[]) nodeLabelProvider.Get(node);
            if (nodeLabels != null)
            {
              for (int i = 0; i < nodeLabels.Length; i++)
              {
                zaldaNia.Layout.LabelLayoutData labelLayoutData = nodeLabels[i];
                // Labels with zero width or height are skipped.
                if (labelLayoutData.Bounds.Width > 0.0 && labelLayoutData.Bounds.Height > 0.0)
                {
                  zaldaNia.Algorithms.Geometry.YRectangle boundingBox = labelLayoutData.Bounds.BoundingBox;
                  zaldaNia.Layout.INodeLayout nodeLayout = graph.GetNodeLayout(node);
                  // Label boxes are read as offsets from the node center: for a node at (100, 50)
                  // sized 40 by 20 and a label box at (-30, 15), the center is (120, 60), so the
                  // label's left edge lands at 90 and its top at 75.
                  double centerX = location.X + nodeLayout.Width * 0.5;
                  double centerY = location.Y + nodeLayout.Height * 0.5;
                  minX = System.Math.Min(minX, boundingBox.X + centerX);
                  maxX = System.Math.Max(maxX, boundingBox.X + centerX + boundingBox.Width);
                  minY = System.Math.Min(minY, boundingBox.Y + centerY);
                  maxY = System.Math.Max(maxY, boundingBox.Y + centerY + boundingBox.Height);
                }
              }
            }
          }

          if (this.GetConsiderEdgeLabels() && edgeLabelProvider != null)
          {
            zaldaNia.Algorithms.IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
            while (outEdgeCursor.Ok)
            {
              zaldaNia.Algorithms.Edge edge = outEdgeCursor.Edge;
              // Only edges whose target is in the collected set add labels, so labels on edges
              // leaving the group are ignored.
              if (subtreeNodes.Contains(edge.Target))
              {
                zaldaNia.Layout.LabelLayoutData[] edgeLabels = (zaldaNia.Layout.LabelLayoutData[]) edgeLabelProvider.Get(edge);
                if (edgeLabels != null)
                {
                  for (int j = 0; j < edgeLabels.Length; j++)
                  {
                    zaldaNia.Layout.LabelLayoutData labelLayoutData2 = edgeLabels[j];
                    if (labelLayoutData2.Bounds.Width > 0.0 && labelLayoutData2.Bounds.Height > 0.0)
                    {
                      zaldaNia.Algorithms.Geometry.YRectangle boundingBox = labelLayoutData2.Bounds.BoundingBox;
                      // Edge label boxes are placed relative to the target's computed location,
                      // moved by the grouper's offset for that target when a grouper exists.
                      zaldaNia.Algorithms.Geometry.YPoint targetLocation = this.ComputeRelativeLocation(edge.Target, localRoot, graph, shape, this.shapeMap);
                      zaldaNia.Algorithms.Geometry.YPoint targetOffset = (this.grouper == null) ? zaldaNia.Algorithms.Geometry.YPoint.Origin : this.grouper.GetNodeOffset(edge.Target);
                      double refX = targetLocation.X + targetOffset.X;
                      double refY = targetLocation.Y + targetOffset.Y;
                      minX = System.Math.Min(minX, boundingBox.X + refX);
                      maxX = System.Math.Max(maxX, boundingBox.X + refX + boundingBox.Width);
                      minY = System.Math.Min(minY, boundingBox.Y + refY);
                      maxY = System.Math.Max(maxY, boundingBox.Y + refY + boundingBox.Height);
                    }
                  }
                }
              }

              outEdgeCursor.Next();
            }
          }
        }
      }

      nodeCursor.Next();
    }

    zaldaNia.Layout.NodeHalo groupHalo = zaldaNia.Layout.NodeHalo.GetHalo(graph, this.groupNode);
    // Insets are applied before the minimum size check, so the minimum size is compared against
    // the inset box.
    double x = minX - this.insets.left;
    double y = minY - this.insets.Top;
    double width = maxX - minX + this.insets.left + this.insets.right;
    double height = maxY - minY + this.insets.Top + this.insets.bottom;
    zaldaNia.Algorithms.IDataProvider minimumSizeProvider = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.MinimumNodeSizeDpKey);
    if (minimumSizeProvider != null)
    {
      zaldaNia.Algorithms.Geometry.YDimension minimumSize = (zaldaNia.Algorithms.Geometry.YDimension) minimumSizeProvider.Get(this.groupNode);
      if (minimumSize != null)
      {
        double minWidth = minimumSize.WidthValue;
        double minHeight = minimumSize.HeightValue;
        double newX = x;
        double newY = y;
        double newWidth = width;
        double newHeight = height;
        // A box that is too small grows equally on both sides: width 40 with a minimum of 60 moves
        // x left by 10 and sets the width to 60. Height is handled the same way, independently.
        if (newWidth < minWidth)
        {
          double deltaX = 0.5 * (minWidth - newWidth);
          newX -= deltaX;
          newWidth = minWidth;
        }

        if (newHeight < minHeight)
        {
          double deltaY = 0.5 * (minHeight - newHeight);
          newY -= deltaY;
          newHeight = minHeight;
        }

        if (newWidth != width || newHeight != height)
        {
          x = newX;
          y = newY;
          width = newWidth;
          height = newHeight;
        }
      }
    }

    // The group node's own halo is added last, outside both the insets and the minimum size.
    x -= groupHalo.left;
    y -= groupHalo.Top;
    width += groupHalo.left + groupHalo.right;
    height += groupHalo.Top + groupHalo.bottom;
    return new zaldaNia.Algorithms.Geometry.YRectangle(x, y, width, height);
  }

  /// <summary>
  /// Instance form of ComputeAbsolutePoint that supplies this placer's grouper.
  /// </summary>
  internal virtual zaldaNia.Algorithms.Geometry.YPoint ComputeRelativeLocation(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Node localRoot, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Tree.TreeLayout.SubtreeShape shape, zaldaNia.Algorithms.IDataProvider shapeProvider)
  {
    return ComputeAbsolutePoint(node, localRoot, graph, shape, shapeProvider, this.grouper);
  }

  /// <summary>
  /// With a grouper, the grouper chooses the in-edge used as the parent link; otherwise the node's
  /// first in-edge is used.
  /// </summary>
  private static zaldaNia.Algorithms.Edge GetInEdge(zaldaNia.Algorithms.Node node, TreeLayoutNodeGrouper grouper)
  {
    if (grouper != null)
    {
      return grouper.GetRepresentativeInEdge(node);
    }
    return node.FirstInEdge;
  }

  /// <summary>
  /// Converts a node's stored layout position into the frame of localRoot's shape by climbing
  /// parent links, so the node must lie below localRoot along those links. The local root itself
  /// maps to the shape origin. Each ancestor deeper down adds its shape's shift, while the ancestor
  /// directly under the root adds its origin minus its shift. Example: for C under B under root A,
  /// the loop visits only B, whose parent is A, so the result is C's position plus B's origin minus
  /// B's shift. A direct child of the root gets no correction.
  /// </summary>
  internal static zaldaNia.Algorithms.Geometry.YPoint ComputeAbsolutePoint(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Node localRoot, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Tree.TreeLayout.SubtreeShape shape, zaldaNia.Algorithms.IDataProvider shapeProvider, TreeLayoutNodeGrouper grouper)
  {
    zaldaNia.Algorithms.Geometry.YPoint result;
    if (node == localRoot)
    {
      result = new zaldaNia.Algorithms.Geometry.YPoint(shape.OriginX, shape.OriginY);
    }
    else
    {
      double dx = 0.0;
      double dy = 0.0;
      zaldaNia.Algorithms.Node ancestor;
      for (ancestor = LabelAwareNodePlacer.GetInEdge(node, grouper).Source; ancestor != localRoot; ancestor = LabelAwareNodePlacer.GetInEdge(ancestor, grouper).Source)
      {
        zaldaNia.Algorithms.Node source = LabelAwareNodePlacer.GetInEdge(ancestor, grouper).Source;
        zaldaNia.Layout.Tree.TreeLayout.SubtreeShape subtreeShape = LabelAwareNodePlacer.GetSubtreeShape(ancestor, shapeProvider);
        if (source == localRoot)
        {
          dx += subtreeShape.OriginX - subtreeShape.shiftX;
          dy += subtreeShape.OriginY - subtreeShape.shiftY;
        }
        else
        {
          dx += subtreeShape.shiftX;
          dy += subtreeShape.shiftY;
        }
      }

      zaldaNia.Layout.INodeLayout nodeLayout = graph.GetNodeLayout(node);
      result = new zaldaNia.Algorithms.Geometry.YPoint(nodeLayout.X + dx, nodeLayout.Y + dy);
    }

    return result;
  }

  private static zaldaNia.Layout.Tree.TreeLayout.SubtreeShape GetSubtreeShape(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.IDataProvider shapeProvider)
  {
    return (zaldaNia.Layout.Tree.TreeLayout.SubtreeShape) shapeProvider.Get(node);
  }

  /// <summary>
  /// Returns the group members plus the included direct successors of the members present at the
  /// start, and appends those successors to groupNodes. Successors of newly added nodes are only
  /// reached on a later call, so the list grows one level per call.
  /// </summary>
  private HashSet CollectSubtreeNodes()
  {
    HashSet set = new HashSet(this.groupNodes);
    // With no members, the set built from the empty list is returned unchanged.
    if (!this.groupNodes.IsEmpty())
    {
      zaldaNia.Algorithms.Node[] array = this.groupNodes.ToNodeArray();
      foreach (zaldaNia.Algorithms.Node node in array)
      {
        zaldaNia.Algorithms.IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
        while (outEdgeCursor.Ok)
        {
          zaldaNia.Algorithms.Node target = outEdgeCursor.Edge.Target;
          if (this.IsIncluded(target) && !set.Contains(target))
          {
            this.groupNodes.Add(target);
            set.TryAdd(target);
          }

          outEdgeCursor.Next();
        }
      }
    }

    return set;
  }

  private bool IsIncluded(zaldaNia.Algorithms.Node node)
  {
    return !this.excludedNodes.Contains(node);
  }

  public virtual zaldaNia.Layout.Tree.IProcessor CreateProcessor(zaldaNia.Layout.Tree.TreeLayout layouter, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.Node currentRoot)
  {
    return this.placer.CreateProcessor(layouter, graph, currentRoot);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public virtual bool GetConsiderNodeLabels()
  {
    return this.considerNodeLabels;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public virtual void SetConsiderNodeLabels(bool value)
  {
    this.considerNodeLabels = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public virtual bool GetConsiderEdgeLabels()
  {
    return this.considerEdgeLabels;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public virtual void SetConsiderEdgeLabels(bool value)
  {
    this.considerEdgeLabels = value;
  }
}
