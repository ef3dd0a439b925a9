/*
 * Places edge labels near one node of a series-parallel layout and records placed labels, node
 * labels and the node halo as rectangles in an EdgeGroupBounds grid. ArrangeEdgeLabels picks which
 * labels to move and gives each an anchor point. For a node that stands for an edge (its node info
 * is an EdgeMarker), these are the centered labels of that edge; otherwise they are the source-end
 * labels of out-edges and the target-end labels of in-edges. createGridBounds then sorts those
 * labels, sets their x from the anchor and preferred side, and stacks them in y against a running
 * border line seeded from the grid's current extent. Finally it adds them to the grid and stores
 * them relative to the node's top-left corner.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.SeriesParallel;

internal class SeriesParallelEdgeLabelPlacer {
    /// <summary>
    /// Stacking codes passed to createGridBounds as NodeEdgeDir; RIGHT and TOP stack from the
    /// grid's maximum y, and any other value stacks from its minimum y. TOP also re-centres the
    /// stack on the node.
    /// </summary>
    private const int LEFT   = 0;
    private const int RIGHT  = 1;
    private const int TOP    = 2;
    private const int BOTTOM = 3;
    private const int WEST   = 4;

    /// <summary>
    /// Codes returned by getPositionDirection. Only INdiffL and INdiffR change a label's horizontal
    /// placement; every other code centres the label on its anchor.
    /// </summary>
    private const int INdiffT = 0;
    private const int INdiffB = 1;
    private const int INdiffR = 2;
    private const int INdiffL = 3;

    private readonly Node node;
    private readonly LayoutGraph graph;
    /// <summary>
    /// Maps nodes to their layout info; a SeriesParallelLayout.EdgeMarker value marks a node that
    /// represents an edge.
    /// </summary>
    private readonly IDataProvider nodeInfo;
    /// <summary>
    /// Maps edges to their layout info; setsLabelToMove reads an EdgePair from it to tell forward
    /// edges apart.
    /// </summary>
    private readonly IEdgeMap edgeInfo;

    internal SeriesParallelEdgeLabelPlacer(Node node, LayoutGraph graph, IDataProvider nodeInfo, IEdgeMap edgeInfo)
    {
        this.node = node;
        this.graph = graph;
        this.nodeInfo = nodeInfo;
        this.edgeInfo = edgeInfo;
    }

    /// <summary>
    /// Leaves every label untouched when no edge label layout data is registered or the node has no
    /// edges. In-edges are handled before out-edges, so out-edge labels stack against whatever
    /// bounds the in-edge pass has already added to the grid.
    /// </summary>
    internal virtual void  ArrangeEdgeLabels(EdgeGroupBounds grid, SeriesParallelContext context, IList<object> outEdges, IList<object> inEdges)
    {
        IDataProvider predicateProvider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
        if (predicateProvider == null || node.Degree == 0) return ;
        if (isRepresentative()) 
        {
            calculateGridForChainEnds(grid, predicateProvider, context);
        }
        else 
        {
            if (node.InDegree > 0)
            {
                calculateGridForEdges(grid, predicateProvider, outEdges, inEdges, context, true);
            }
            if (node.OutDegree > 0) 
            {
                calculateGridForEdges(grid, predicateProvider, outEdges, inEdges, context, false);
            }
        }
    }
    private bool isRepresentative()
    {
        return nodeInfo.Get(node) is SeriesParallelLayout.EdgeMarker;
    }
    /// <summary>
    /// Only labels with positive width and height that prefer the center of the edge are moved. All
    /// of them share the node center as anchor, and TOP makes createGridBounds centre the whole
    /// stack vertically on the node.
    /// </summary>
    private void  calculateGridForChainEnds(EdgeGroupBounds grid, IDataProvider providerPredicate, SeriesParallelContext context)
    {
        Edge edge = ((SeriesParallelLayout.EdgeMarker) nodeInfo.Get(node)).GetEdge();

        IDictionary<object, object> leftLabels = new HashMap();
        IList<object> labelsToMove = new ObjectArrayList();

        LabelLayoutData[] edgeLabels = (LabelLayoutData[]) providerPredicate.Get(edge);
        if (edgeLabels != null) 
        {
            for (int i = 0; i < edgeLabels.Length; i++) 
            {
                LabelLayoutData edgeLabel = edgeLabels[i];
                YOrientedRectangle nodeLabelModelData = edgeLabel.Bounds;
                // Normalises the label for a downward flow before its placement descriptor and
                // size are read; every later step in this class assumes that direction.
                context.LabelOrientationSupport().PreProcessLabel(graph, edgeLabel, Direction.Down);
                PreferredPlacementDescriptor placementDescriptor = edgeLabel.PreferredPlacementDescriptor;
                if (placementDescriptor.IsAtCenter && nodeLabelModelData.Width > 0 && nodeLabelModelData.Height > 0) 
                {
                    labelsToMove.Add(edgeLabel);
                    leftLabels[edgeLabel] = graph.GetCenter(node);
                }
            }
        }
        if (!CollectionExtensions.IsEmptyCollection<object>(labelsToMove))
        {
            createGridBounds(grid, labelsToMove, leftLabels, 2, context);
        }
    }
    /// <summary>
    /// Collects the labels at this node's end of its in-edges (atInEdges true) or out-edges
    /// (false). It then stacks them below the grid content for in-edges (BOTTOM) or from its
    /// maximum y for out-edges (RIGHT).
    /// </summary>
    private void  calculateGridForEdges(EdgeGroupBounds grid, IDataProvider providerPredicate, IList<object> OutEdgeOrder, IList<object> InEdgeOrder, SeriesParallelContext context, bool atInEdges)
    {
        IDictionary<object, object> leftLabels = new HashMap();
        IList<object> labelsToMove = new ObjectArrayList();
        IList<object> edgeOrderToUse = atInEdges ? InEdgeOrder : OutEdgeOrder;
        double degree = atInEdges ? node.InDegree : node.OutDegree;
        // The ordered end points are used only when the context forks edges at this node, an order
        // list is given and there are at least two edges on this side. Otherwise every edge's own
        // end point at the node becomes the anchor.
        if ((context.UsesForkAtNode(node)) && (edgeOrderToUse != null) && (degree > 1)) 
        {
            INodeMap nodeInfos = context.NodeInfoMap();
            IEnumerator it = edgeOrderToUse.GetEnumerator();
            while (it.MoveNext())
            {
                EdgeGroupBounds.EdgeEndPoint edgeOrderInfo = (EdgeGroupBounds.EdgeEndPoint) it.Current;
                Edge edge = edgeOrderInfo.Edge();
                Node otherNode = atInEdges ? edge.Source : edge.Target;
                // When the neighbour stands for an edge, the labels are read from the represented
                // edge instead of the edge that reaches it.
                if (nodeInfos.Get(otherNode) is SeriesParallelLayout.EdgeMarker) 
                {
                    edge = ((SeriesParallelLayout.EdgeMarker) nodeInfos.Get(otherNode)).GetEdge();
                }
                LabelLayoutData[] edgeLabels = (LabelLayoutData[]) providerPredicate.Get(edge);
                if (edgeLabels != null) 
                {
                    for (int i = 0; i < edgeLabels.Length; i++) 
                    {
                        LabelLayoutData nodeLabel = edgeLabels[i];
                        YOrientedRectangle nodeLabelModelData = nodeLabel.Bounds;
                        context.LabelOrientationSupport().PreProcessLabel(graph, nodeLabel, Direction.Down);
                        PreferredPlacementDescriptor placementDescriptor = nodeLabel.PreferredPlacementDescriptor;
                        if (setsLabelToMove(nodeLabelModelData, placementDescriptor, edge, atInEdges))
                        {
                            labelsToMove.Add(nodeLabel);
                            YPoint edgePoint = edge2PointWithDirection(edge, atInEdges);
                            YPoint otherPoint = edgeOrderInfo.Point();
                            zaldaNia.Layout.SeriesParallel.EdgeLayoutDescriptor layout = context.GetEdgeLayoutDescriptor(edge);
                            double minLength = atInEdges ? layout.MinimumLastSegmentLength : layout.MinimumFirstSegmentLength;
                            INodeLayout nLayout = graph.GetNodeLayout(node);
                            // Pushes the anchor clear of the node by at least the minimum first or
                            // last segment length. Example: node X 100, width 40, minimum length
                            // 10, edge point X 120, fork point X 95 gives min(100 - 10, 95) = 90.
                            // A fork point to the right would give max(150, x) instead. Equal x
                            // values keep the fork point unchanged.
                            if (edgePoint.X > otherPoint.X)
                                leftLabels[nodeLabel] = new YPoint(Math.Min(nLayout.X - minLength, otherPoint.X), otherPoint.Y);
                            else if (edgePoint.X < otherPoint.X)
                                leftLabels[nodeLabel] = new YPoint(Math.Max(nLayout.X + nLayout.Width + minLength, otherPoint.X), otherPoint.Y);
                            else
                                leftLabels[nodeLabel] = otherPoint;
                        }
                    }
                }
            }
        }
        else
        {
            IEdgeCursor edges = getEdgesOfNode(atInEdges);
            while (edges.Ok) 
            {
                Edge edge = edges.Edge;
                LabelLayoutData[] edgeLabels = (LabelLayoutData[]) providerPredicate.Get(edge);
                if (edgeLabels != null) 
                {
                    for (int i = 0; i < edgeLabels.Length; i++) 
                    {
                        LabelLayoutData nodeLabel = edgeLabels[i];
                        YOrientedRectangle nodeLabelModelData = nodeLabel.Bounds;
                        context.LabelOrientationSupport().PreProcessLabel(graph, nodeLabel, Direction.Down);
                        PreferredPlacementDescriptor placementDescriptor = nodeLabel.PreferredPlacementDescriptor;

                        if (setsLabelToMove(nodeLabelModelData, placementDescriptor, edge, atInEdges))
                        {
                            labelsToMove.Add(nodeLabel);
                            leftLabels[nodeLabel] = edge2PointWithDirection(edge, atInEdges);
                        }
                    }
                }
                edges.Next();
            }
        }
        if (!CollectionExtensions.IsEmptyCollection<object>(labelsToMove))
        {
            createGridBounds(grid, labelsToMove, leftLabels, atInEdges ? BOTTOM : RIGHT, context);
        } 
    }
    /// <summary>
    /// Only labels with positive width and height qualify. At in-edges that means labels preferring
    /// the target end. At out-edges it means labels preferring the source end, plus centered labels
    /// unless the edge info is an EdgePair that reports forward.
    /// </summary>
    private bool setsLabelToMove(YOrientedRectangle nodeLabelModelData, PreferredPlacementDescriptor placementDescriptor, Edge edge, bool atInEdges)
    {
        if (nodeLabelModelData.Width > 0 && nodeLabelModelData.Height > 0)
            if (atInEdges)
                return (placementDescriptor.IsAtTarget);
            else {
                object edgeMacroInfo = edgeInfo.Get(edge);
                bool edgeFromOuterPortTopology = !((edgeMacroInfo is SeriesParallelLayout.EdgePair) && (((SeriesParallelLayout.EdgePair) edgeMacroInfo).IsForward()));
                return (placementDescriptor.IsAtSource || ((edgeFromOuterPortTopology) && (placementDescriptor.IsAtCenter)));
            }
        return false;
    }
    private IEdgeCursor getEdgesOfNode(bool atInEdges)
    {
        return atInEdges ? node.GetInEdgeCursor(null) : node.GetOutEdgeCursor(null);
    }
    /// <summary>
    /// Returns the edge end that touches this node: the absolute target point for in-edges and the
    /// absolute source point for out-edges.
    /// </summary>
    private YPoint edge2PointWithDirection(Edge edge, bool atInEdges)
    {
        return atInEdges ? graph.GetTargetPointAbs(edge) : graph.GetSourcePointAbs(edge);
    }
    /// <summary>
    /// Labels are placed one after another in sorted order, so each one is pushed past the border
    /// line that earlier labels have extended. The leftLabels map must hold a YPoint for every
    /// label in nodeLabels.
    /// </summary>
    private void createGridBounds(EdgeGroupBounds grid , IList<object> nodeLabels, IDictionary<object, object> leftLabels, int NodeEdgeDir, SeriesParallelContext context)
    {
        INodeLayout layout = graph.GetNodeLayout(node);
        Direction posDir = Direction.Down;
        // Sorting groups labels by position along the edge, which the border reset below relies
        // on.
        ListUtilities.SortWithComparer(nodeLabels, new LabelPlacementComparer());
        bool outsideDirections = NodeEdgeDir == RIGHT || NodeEdgeDir == TOP;
        double labelBorderMaxNodePos = double.MaxValue;
        double labelBorderMinNodePos = double.MinValue;
        BorderLine borderLine;
        if (outsideDirections) 
        {
            // The border starts as a flat line across the whole x range at the grid's current
            // maximum or minimum y, so the first label clears everything already in the grid.
            borderLine = new BorderLine(double.MinValue, double.MaxValue, grid.MaxY());
            labelBorderMaxNodePos = grid.MaxY();
        }
        else 
        {
            borderLine = new BorderLine(double.MinValue, double.MaxValue, grid.MinY());
            labelBorderMinNodePos = grid.MinY();
        }
        double distanceLabelEdge = context.BaseSpacing();
        PreferredPlacementDescriptor preferredPlacementOld = null;
        for (IEnumerator it = nodeLabels.GetEnumerator(); it.MoveNext(); ) 
        {
            LabelLayoutData nodeLabel = (LabelLayoutData) it.Current;
            double nodeLabelX = ((YPoint)leftLabels[nodeLabel]).X;
            PreferredPlacementDescriptor preferredPlacement = nodeLabel.PreferredPlacementDescriptor;
            // A new group along the edge restarts from a flat line at the deepest value reached so
            // far. Earlier groups then block the full width rather than only the x range they
            // covered.
            if (preferredPlacementOld != null && preferredPlacementOld.PlaceAlongEdge != preferredPlacement.PlaceAlongEdge) 
            {
                if (outsideDirections)
                    borderLine.SetValue(double.MinValue, double.MaxValue, borderLine.MaxValue);
                else
                    borderLine.SetValue(double.MinValue, double.MaxValue, borderLine.MinValue);
            }
            // A negative distance to the edge is treated as zero.
            double distanceLabelNode = Math.Max(0, preferredPlacement.DistanceToEdge);

            // Horizontal placement: left of the anchor with the label's right side at distance d,
            // right of it at distance d, or centred. Example: anchor x 50, width 20, distance 5
            // gives x 25, 55 or 40.
            int posdir = getPositionDirection(nodeLabel, posDir);
            double width = nodeLabel.Width;
            if (posdir == INdiffL) 
            {
                nodeLabel.SetLocation(nodeLabelX - width - distanceLabelNode, nodeLabel.Y);
            }
            else if (posdir == INdiffR) 
            {
                nodeLabel.SetLocation(nodeLabelX + distanceLabelNode, nodeLabel.Y);
            }
            else 
            {
                nodeLabel.SetLocation(nodeLabelX - (0.5 * width), nodeLabel.Y);
            }

            YOrientedRectangle labelBox     = nodeLabel.Bounds;
            BorderLine         currentLine;
            double             deltaY;
            // Moves the label in y so that the chosen side of its box is base spacing beyond the
            // running border line, measured with BorderLine.GetDistanceTo.
            if (outsideDirections) 
            {
                currentLine = LabelBoxBorderLines.GetLeftBorder(labelBox);
                deltaY      = -borderLine.GetDistanceTo(currentLine) + distanceLabelEdge;
            }
            else 
            {
                currentLine = LabelBoxBorderLines.GetBottomBorder(labelBox);
                deltaY      = currentLine.GetDistanceTo(borderLine) - distanceLabelEdge;
            }
            nodeLabel.SetLocation(nodeLabel.X, nodeLabel.Y + deltaY);

            // Extends the running border by this label's box so later labels stack beyond it. The
            // outermost value reached is kept for the centring step.
            if (outsideDirections) 
            {
                borderLine.MergeWithMax(LabelBoxBorderLines.GetBottomBorder(labelBox));
                labelBorderMinNodePos = borderLine.MaxValue;
            }
            else 
            {
                borderLine.MergeWithMin(LabelBoxBorderLines.GetLeftBorder(labelBox));
                labelBorderMaxNodePos = borderLine.MinValue;
            }
            preferredPlacementOld = preferredPlacement;
        }

        // Only TOP shifts the stack: it moves the span between the starting border and the deepest
        // border onto the node's center y. Example: span 200 to 260 with center y 150 shifts every
        // label by -80. For the other codes one span bound stays at its infinite default, so no
        // shift is computed.
        double diffCenterOfNode = NodeEdgeDir == TOP ? graph.GetCenterY(node) - (labelBorderMinNodePos + labelBorderMaxNodePos) * 0.5 : 0;
        foreach (LabelLayoutData nodeLabel in nodeLabels) 
        {
            nodeLabel.SetLocation(nodeLabel.X, nodeLabel.Y + diffCenterOfNode);
            YOrientedRectangle nlmd = nodeLabel.Bounds;
            // The grid receives absolute bounds before the label is converted to an offset from
            // the node layout's top-left corner; swapping these two steps would record wrong
            // rectangles.
            grid.SetOrientedRectangle(nlmd);
            nodeLabel.SetLocation(nodeLabel.X - layout.X, nodeLabel.Y - layout.Y);
        }
    }
    /// <summary>
    /// Maps the label's preferred side to a code for the given flow direction; labels on the edge
    /// or with no matching side get code 4, which callers treat as centred. In this class it is
    /// always called with Down. There, a right side relative to the flow, or a left side under
    /// either absolute rule, gives INdiffL. A left side relative to the flow, or a right side under
    /// either absolute rule, gives INdiffR.
    /// </summary>
    private int getPositionDirection(LabelLayoutData labelLayoutData, Direction direction) 
    {
        int INnodeCenter = 4;
        int result;

        PreferredPlacementDescriptor placementDescriptor = labelLayoutData.PreferredPlacementDescriptor;
        if (!placementDescriptor.IsOnEdge)  
        {
            bool horizontalDirection = (direction == Direction.Left) || (direction == Direction.Right);
            bool verticalDirection = (direction == Direction.Up) || (direction == Direction.Down);

            if ((placementDescriptor.IsSideRelativeToEdgeFlow && (direction == Direction.Up) && (placementDescriptor.IsLeftOfEdge))
                 || (placementDescriptor.IsSideRelativeToEdgeFlow && (direction == Direction.Down) && (placementDescriptor.IsRightOfEdge))
                 || (placementDescriptor.IsSideAbsoluteWithLeftInNorth && verticalDirection && placementDescriptor.IsLeftOfEdge) 
                 || (placementDescriptor.IsSideAbsoluteWithRightInNorth && verticalDirection && placementDescriptor.IsLeftOfEdge)) 
            {
                result = INdiffL;
            } 
            else if ((placementDescriptor.IsSideRelativeToEdgeFlow && (direction == Direction.Up) && (placementDescriptor.IsRightOfEdge))
                      || (placementDescriptor.IsSideRelativeToEdgeFlow && (direction == Direction.Down) && (placementDescriptor.IsLeftOfEdge))
                      || (placementDescriptor.IsSideAbsoluteWithLeftInNorth && verticalDirection && placementDescriptor.IsRightOfEdge) 
                      || (placementDescriptor.IsSideAbsoluteWithRightInNorth && verticalDirection && placementDescriptor.IsRightOfEdge)) 
            {
                result = INdiffR;
            } 
            else if ((placementDescriptor.IsSideRelativeToEdgeFlow && (direction == Direction.Left) && (placementDescriptor.IsRightOfEdge))
                 || (placementDescriptor.IsSideRelativeToEdgeFlow && (direction == Direction.Right) && (placementDescriptor.IsLeftOfEdge))
                 || (placementDescriptor.IsSideAbsoluteWithLeftInNorth && horizontalDirection && placementDescriptor.IsLeftOfEdge) 
                 || (placementDescriptor.IsSideAbsoluteWithRightInNorth && horizontalDirection && placementDescriptor.IsRightOfEdge))
            {
                result = INdiffT;
            }
            else if ((placementDescriptor.IsSideRelativeToEdgeFlow && (direction == Direction.Left) && (placementDescriptor.IsLeftOfEdge))
                 || (placementDescriptor.IsSideRelativeToEdgeFlow && (direction == Direction.Right) && (placementDescriptor.IsRightOfEdge))
                 || (placementDescriptor.IsSideAbsoluteWithLeftInNorth && horizontalDirection && placementDescriptor.IsRightOfEdge) 
                 || (placementDescriptor.IsSideAbsoluteWithRightInNorth && horizontalDirection && placementDescriptor.IsLeftOfEdge)) 
            {
                result = INdiffB;
            } 
            else 
            {
                result = INnodeCenter;
            }
        } else 
        {
            result = INnodeCenter;
        }
        return result;
    }
    /// <summary>
    /// Orders labels by their position along the edge: neither target nor center first, then
    /// center, then target. Labels with the same position along the edge are ordered on-edge first,
    /// then left of the edge, then everything else.
    /// </summary>
    private sealed class LabelPlacementComparer : IComparer<object> 
    {
        public int Compare(Object edge1, Object edge2)
        {
            LabelLayoutData labelLayoutData1 = (LabelLayoutData) edge1;
            LabelLayoutData labelLayoutData2 = (LabelLayoutData) edge2;
            PreferredPlacementDescriptor preferredPlacement1 = labelLayoutData1.PreferredPlacementDescriptor;
            PreferredPlacementDescriptor preferredPlacement2 = labelLayoutData2.PreferredPlacementDescriptor;
            if (preferredPlacement1.PlaceAlongEdge == preferredPlacement2.PlaceAlongEdge) 
            {
                int result1 = preferredPlacement1.IsOnEdge ? - 1 : preferredPlacement1.IsLeftOfEdge ? 0 : 1;
                int result2 = preferredPlacement2.IsOnEdge ? - 1 : preferredPlacement2.IsLeftOfEdge ? 0 : 1;
                return Comparers.CompareInts(result1, result2);
            }
            int resultRelative1 =   preferredPlacement1.IsAtTarget ? 1 : preferredPlacement1.IsAtCenter ? 0 : - 1;
            int resultRelative2 =   preferredPlacement2.IsAtTarget ? 1 : preferredPlacement2.IsAtCenter ? 0 : - 1;
            return Comparers.CompareInts(resultRelative1, resultRelative2);
        }
    }
    /// <summary>
    /// Node label bounds are stored as offsets from the node center, so adding the center gives the
    /// absolute rectangle that is recorded in the grid.
    /// </summary>
    internal virtual void  CollectNodeLabelBounds(EdgeGroupBounds grid)
    {
        // NodeLabels are not movable !
        INodeLayout layout = graph.GetNodeLayout(node);
        IDataProvider predicateProvider = graph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey);
        if (predicateProvider != null) 
        {
            LabelLayoutData[] nodeLabels = (LabelLayoutData[]) predicateProvider.Get(node);
            if (nodeLabels != null) 
            {
                double nodeCenterX = layout.X + (0.5 * layout.Width);
                double nodeCenterY = layout.Y + (0.5 * layout.Height);
                for (int i = 0; i < nodeLabels.Length; i++) 
                {
                    YRectangle lmd = nodeLabels[i].Bounds.BoundingBox;
                    grid.SetRectangle(lmd.OriginX + nodeCenterX, lmd.OriginY + nodeCenterY, lmd.WidthValue, lmd.HeightValue);
                }
            }
        }
    }
    /// <summary>
    /// Records the node's bounding box grown by the halo on each side, so labels stacked later keep
    /// clear of the halo area. Example: box 10, 10, 30, 20 with left and top 5 and right and bottom
    /// 2 gives 5, 5, 37, 27.
    /// </summary>
    internal virtual void  CollectNodeHaloBounds(EdgeGroupBounds grid)
    {
        NodeHalo nodeHalo = NodeHalo.GetHalo(graph, node); 
        if (nodeHalo != null) 
        {
            YRectangle r = graph.GetBoundingBox(node);
            grid.SetRectangle(r.X - nodeHalo.left, r.Y - nodeHalo.Top, r.Width + nodeHalo.left + nodeHalo.right, r.Height + nodeHalo.Top + nodeHalo.bottom);
        }
    }
}
