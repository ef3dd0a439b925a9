/*
 * Builds candidate alignment lines for shifting a group of main nodes so that one of its nodes
 * lines up with a helper node. For each main/helper pair, the y offset between their centers gives
 * a horizontal segment and the x offset gives a vertical segment. Each segment sits where the
 * group's bounding-box center would land after that shift, and is kept only if it falls inside the
 * anchored box. Each distinct offset is used once. Segments go into a set ordered by
 * PrioritizedSegment.OrderComparer, weighted by the helper's distance to spot.
 */
using System;

using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

class AlignmentLineBuilder
{

    public static IOrderedObjectSet BuildAlignmentLines(LayoutGraph graph, NodeList helpers, NodeGroupInfo main, VerticalOffsetCalculator.AnchoredRectangle box, YPoint spot, bool vertical, double minimumNodeDistance)
    {
        Rectangle2D rootary = LayoutGraphUtilities.GetBoundingBox(graph, main.GetNodes().Nodes());
        Rectangle2D helpersary = LayoutGraphUtilities.GetBoundingBox(graph, helpers.Nodes());
        IOrderedObjectSet locations = new SortedObjectSet(PartialGridNodePlacer.PrioritizedSegment.OrderComparer);
        // then "locate" Node by computing a Node (Position, Distance)-Tupel
        // for each Position on one of the side lines
        // This position is a possible Position of our main node

        HashSet lefts = new HashSet();
        HashSet rights = new HashSet();

        // Segments reach past the helpers' bounding box by NodeCount times the group's width or
        // height, plus the minimum distance. Example: helpers MinX 100, 5 nodes, group width 20
        // and distance 10 give leftXBorder = 100 − 100 − 10 = −10.
        double leftXBorder = helpersary.MinX - ((double)graph.NodeCount * rootary.Width) - minimumNodeDistance;
        double rightXBorder = helpersary.MaxX + ((double)graph.NodeCount * rootary.Width) + minimumNodeDistance;
        double upYBorder = helpersary.MinY - ((double)graph.NodeCount * rootary.Height) - minimumNodeDistance;
        double downYBorder = helpersary.MaxY + ((double)graph.NodeCount * rootary.Height) + minimumNodeDistance;

        // Set only when a horizontal segment is added; the vertical-mode fallback after the loop
        // depends on it.
        bool isPossibleLocation = false;

        for (INodeCursor mainNodes = main.GetNodes().Nodes(); mainNodes.Ok; mainNodes.Next())
        {
            Node mainNode = mainNodes.Node;
            INodeCursor helperNodes = helpers.Nodes();
            while (helperNodes.Ok)
            {
                Node helperNode = helperNodes.Node;
                double ydiff = graph.GetCenterY(helperNode) - graph.GetCenterY(mainNode);

                // TryAdd fails for an offset already seen, so equal offsets from other pairs add
                // no second line. The check runs before the box test, so a rejected offset is not
                // tried again.
                if (lefts.TryAdd((object)ydiff))
                {
                    // Example: main node center y 40, helper y 100, so ydiff is 60; with the group
                    // center y at 50 the line lies at y 110, kept only if within box.Y to box.Y +
                    // box.Height.
                    double yValue = rootary.CenterY + ydiff;
                    if (yValue >= box.Y && yValue <= box.Y + box.Height)
                    {
                        int distancesquare;

                        // In vertical mode the weight is only the vertical gap between the helper
                        // and spot; otherwise it is the full distance, truncated to int in both
                        // cases.
                        if (vertical)
                        {
                            distancesquare = LangSupport.TruncateToInt(System.Math.Abs(graph.GetCenterY(helperNode) - spot.Y));
                        }
                        else
                        {
                            distancesquare = LangSupport.TruncateToInt(YPoint.Distance(graph.GetCenter(helperNode), spot));
                        }
                        // compute posible candidate locations of the mainnode on the
                        // left ...
                        isPossibleLocation = true;
                        locations.TryAdd(new PartialGridNodePlacer.PrioritizedSegment(new YPoint(leftXBorder, yValue), new YPoint(rightXBorder, yValue), distancesquare));
                    }
                }
                double xdiff = (double)(graph.GetCenterX(helperNode) - graph.GetCenterX(mainNode));

                if (rights.TryAdd((object)xdiff))
                {
                    // Here yValue holds an x coordinate: the group center x shifted by xdiff,
                    // which must lie within the box's horizontal span. These vertical segments
                    // always use the full distance, whatever vertical is.
                    double yValue = rootary.CenterX + xdiff;
                    if (yValue >= box.X && yValue <= box.X + box.Width)
                    {
                        int distance = LangSupport.TruncateToInt(YPoint.Distance(graph.GetCenter(helperNode), spot));

                        // compute posible candidate locations of the mainnode on the
                        // top and bottom of the foeignnode
                        locations.TryAdd(new PartialGridNodePlacer.PrioritizedSegment(new YPoint(yValue, upYBorder), new YPoint(yValue, downYBorder), distance));
                    }
                }
                helperNodes.Next();
            }
        }

        // In vertical mode, if no horizontal line fell inside the box, one horizontal line through
        // the box anchor's y is added instead, weighted by its vertical gap to spot.
        if (!isPossibleLocation & vertical)
        {
            double yvalue = box.Anchor().Y;
            int distancesquare = LangSupport.TruncateToInt(System.Math.Abs(yvalue - spot.Y));
            locations.TryAdd(new PartialGridNodePlacer.PrioritizedSegment(new YPoint(leftXBorder, yvalue), new YPoint(rightXBorder, yvalue), distancesquare));
        }
        return locations;
    }
}
