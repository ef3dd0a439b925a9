namespace zaldaNia.jalsaTro.Layout.Organic.Multiscale
{
  /// <summary>
  /// Creates horizontal and vertical candidate segments for a group of nodes, aligned with
  /// the positions of other nodes relative to the group.
  /// </summary>
  internal sealed class EdgeRouting
  {
    /// <summary>
    /// Returns the candidate segments that cross the given placement area.
    /// </summary>
    /// <param name="graph">the graph</param>
    /// <param name="otherNodes">the nodes the group is aligned with</param>
    /// <param name="group">the group of nodes to place</param>
    /// <param name="area">the area the segments have to cross</param>
    /// <param name="reference">the point the segment weights are measured from</param>
    /// <param name="weightByVerticalDistance">whether horizontal segments are weighted by their vertical distance only</param>
    /// <returns>the candidate segments</returns>
    public ISegmentCollection CalculateSegments(LayoutGraph graph, NodeList otherNodes, NodeList group,
                                                NodePlacement.PlacementArea area, YPoint reference,
                                                bool weightByVerticalDistance)
    {
      // Segments are kept ordered by weight, so the lowest-weight candidate, the one closest to
      // the reference point, comes first.
      ISegmentCollection segments = new SortedSegmentCollection(ChannelRouting.Segment.WeightComparer);
      var groupBounds = LayoutTool.GetBoundingBox(graph, group.Nodes());
      var otherBounds = LayoutTool.GetBoundingBox(graph, otherNodes.Nodes());
      var yOffsets = new ObjectHashSet();
      var xOffsets = new ObjectHashSet();
      // The segments run past the other nodes' bounds by ExtensionFactor times the group size on
      // each side, so a segment still spans the whole group wherever it is shifted along it.
      double startX = otherBounds.MinX - graph.ExtensionFactor * groupBounds.Width;
      double endX = otherBounds.MaxX + graph.ExtensionFactor * groupBounds.Width;
      double startY = otherBounds.MinY - graph.ExtensionFactor * groupBounds.Height;
      double endY = otherBounds.MaxY + graph.ExtensionFactor * groupBounds.Height;
      bool hasHorizontalSegment = false;

      for (var groupCursor = group.Nodes(); groupCursor.Ok; groupCursor.Next())
      {
        var groupNode = groupCursor.Node;
        for (var otherCursor = otherNodes.Nodes(); otherCursor.Ok; otherCursor.Next())
        {
          var node = otherCursor.Node;

          // Offset that would put this group node level with the other node; the whole group is
          // shifted by it, so the group's center moves by the same amount.
          double dy = graph.GetCenterY(node) - graph.GetCenterY(groupNode);
          // Equal offsets from different node pairs give the same line, so each offset yields at
          // most one horizontal segment.
          if (yOffsets.Add(dy))
          {
            double y = groupBounds.CenterY + dy;
            // Lines outside the placement area are dropped; both edges of the area are inclusive.
            if (y >= area.Y && y <= area.Y + area.Height)
            {
              int weight;
              if (weightByVerticalDistance)
              {
                // Casting to int drops the fraction, so distances that differ by less than one
                // unit can tie in the weight order.
                weight = (int) System.Math.Abs(graph.GetCenterY(node) - reference.Y);
              }
              else
              {
                weight = (int) YPoint.Distance(graph.GetCenter(node), reference);
              }
              hasHorizontalSegment = true;
              segments.Add(new ChannelRouting.Segment(new YPoint(startX, y), new YPoint(endX, y), weight));
            }
          }

          // Same as above for vertical lines; these are always weighted by full distance, whatever
          // the flag says.
          double dx = graph.GetCenterX(node) - graph.GetCenterX(groupNode);
          if (xOffsets.Add(dx))
          {
            double x = groupBounds.CenterX + dx;
            if (x >= area.X && x <= area.X + area.Width)
            {
              int weight = (int) YPoint.Distance(graph.GetCenter(node), reference);
              segments.Add(new ChannelRouting.Segment(new YPoint(x, startY), new YPoint(x, endY), weight));
            }
          }
        }
      }

      // With vertical-distance weighting the result always holds at least one horizontal segment:
      // if no aligned line fell inside the area, the line through the area's anchor is used.
      if (!hasHorizontalSegment && weightByVerticalDistance)
      {
        double anchorY = area.Anchor.Y;
        int weight = (int) System.Math.Abs(anchorY - reference.Y);
        segments.Add(new ChannelRouting.Segment(new YPoint(startX, anchorY), new YPoint(endX, anchorY), weight));
      }
      return segments;
    }
  }
}
