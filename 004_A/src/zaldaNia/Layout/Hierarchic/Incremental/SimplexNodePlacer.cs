/*
 * Computes node coordinates for a layered drawing: first a y band for each layer, then x positions
 * within the layers. AssignLayerCoordinates stacks the layer bands from node heights, label pairs
 * and halos, or pins layers to fixed nodes and spreads the other layers between them.
 * AssignSequenceCoordinates turns the horizontal problem into an auxiliary graph. That graph has
 * one aux node per node (shared where nodes must line up), border, lane-border and group-border
 * nodes, and one extra node per weighted edge, and its edge weights and minimum lengths in Scale
 * units encode spacing and the pull toward straight edges. It is solved with
 * RankAssignments.Simplex, twice and combined when Balanced, and the ranks are written back as
 * center x values and lane bounds, with ports moved for provider-aligned edges and, under
 * PortOptimization, snapped per node side. The fields layoutData and distanceCalculator are set
 * only for the duration of that call, and the comparers and distance helpers read them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grid;

namespace zaldaNia.Layout.Hierarchic.Incremental
{
    /// <summary>
    /// Node placer that assigns the layer coordinates and computes the coordinates
    /// within the layers by solving a weighted constraint graph.
    /// </summary>
    public class SimplexNodePlacer : INodePlacer
    {
        /// <summary>
        /// Smallest gap DistributeNodePorts keeps around a snapped port. Each port still pending
        /// before it, and each port still to come after it up to the node's right edge, needs this
        /// much room.
        /// </summary>
        private const double MinimumPortDistance = 3d;
        /// <summary>
        /// Weight ceiling for the aux graph. When any aux edge is heavier than this, the weights of
        /// BaseWeight or more are divided down before solving.
        /// </summary>
        private const int MaximumAuxiliaryWeight = 20000;
        /// <summary>
        /// Floor added back after that division. It is also the straightening bonus used when swim
        /// lanes are present.
        /// </summary>
        private const int BaseWeight = 1000;
        /// <summary>
        /// Fixed-point factor. Lengths and x positions are multiplied by it and rounded so the
        /// integer simplex can work on them, and the solved ranks are divided by it again (or by
        /// twice it when two solutions are summed). For example, a minimum length of 2.5 becomes
        /// 6300.
        /// </summary>
        private const int Scale = 2520;

        private static readonly NodeDataType NormalType = default(NodeDataType);
        private static readonly NodeDataType WideType = (NodeDataType)1;
        private static readonly NodeDataType PortShiftType = (NodeDataType)4;
        private static readonly NodeDataType GroupBorderType = (NodeDataType)12;
        private static readonly NodeDataType GroupBorderEndType = (NodeDataType)13;
        /// <summary>
        /// Value of groupCompaction that makes the group width edges weigh twice the sum of all
        /// other aux weights.
        /// </summary>
        private static readonly GroupCompactionPolicy MaximalGroupCompaction = (GroupCompactionPolicy)1;

        /// <summary>
        /// Both are set at the start of AssignSequenceCoordinates and cleared at its end.
        /// GetMinimumDistance, AssignGroupPositions and the position comparers read them, so they
        /// work only inside that call.
        /// </summary>
        private IDrawingDistanceCalculator distanceCalculator;
        private ILayoutDataProvider layoutData;
        /// <summary>
        /// When set, the aux graph is solved twice, once mirrored, and each x is the mean of the
        /// two solutions. It also changes the border edge weight and FindStraightEdges.
        /// </summary>
        private bool balanced;
        /// <summary>
        /// Fallback returned by GetMinimumLayerHeight when no node of the layer carries a
        /// NodeLayoutDescriptor.
        /// </summary>
        private double minimumLayerHeight;
        /// <summary>
        /// Factor in [0, 1] applied to the weight of edges whose lane ranges do not overlap. At 0
        /// such edges get weight 0 and therefore no edge node at all.
        /// </summary>
        private double swimLaneCrossingWeight;
        private GroupCompactionPolicy groupCompaction;
        private bool labelCompaction;
        private bool nodeCompaction;
        /// <summary>
        /// Marks every edge relaxed and scales relaxed weights by how many layers the original edge
        /// spans.
        /// </summary>
        private bool relaxAllEdges;
        private bool portOptimization;
        /// <summary>
        /// Weight of a non-relaxed edge between two bend nodes when lanes exist. proxyWeight is the
        /// same weight without lanes.
        /// </summary>
        private int laneProxyWeight = 800;
        private int proxyWeight = 16000;
        /// <summary>
        /// Weight of both anchor edges that tie each fixed node to the shared anchor node.
        /// </summary>
        private int fixedNodeWeight = 32000;
        /// <summary>
        /// Starting weight of every edge before degree, relaxation and bend adjustments. Four times
        /// it is added to the middle edge of an odd fan.
        /// </summary>
        private int edgeWeight = 40;
        /// <summary>
        /// Multiplied by each lane's tightness to weight the edges between lane borders, which
        /// pulls lanes narrow.
        /// </summary>
        private int swimLaneWeight = 16000;
        /// <summary>
        /// Alignment inside a layer band for nodes without descriptor or labels. 0 puts a node's
        /// top at the band's y, 1 puts its bottom at y + height.
        /// </summary>
        private double defaultAlignment = 0.5;
        /// <summary>
        /// With fixed nodes present, creates the anchor node and anchor edges, and lets
        /// ShiftFixedNodes correct the solved ranks.
        /// </summary>
        private bool anchorFixedNodes = true;
        private bool fixedNodesInLayers = true;
        /// <summary>
        /// Gates three things: the relaxing of bend edges in layers with fixed nodes, the zero
        /// distance between two fixed nodes, and ShiftFixedNodes.
        /// </summary>
        private bool handleFixedNodes = true;
        /// <summary>
        /// Time budget, in milliseconds, shared by all simplex solves of one
        /// AssignSequenceCoordinates call. It also disables straightening when it is not larger
        /// than the edge count.
        /// </summary>
        private long maximumDuration = long.MaxValue;
        /// <summary>
        /// Turns on crossing-based relaxation and the straight-edge bonus per layer.
        /// </summary>
        private bool edgeStraightening = true;

        public SimplexNodePlacer()
        {
        }

        /// <summary>
        /// HierarchicLayoutCore registers a node map under this key while the edges are routed and
        /// removes it afterwards.
        /// </summary>
        public static readonly NodeDpKey<object> NodeUniformCoordinatesDpKey = new NodeDpKey<object>(typeof(SimplexNodePlacer), "NodeUniformCoordinatesDpKey");

        /// <summary>
        /// Edge weights for straightening: an int per edge, added to the weight of keeping the
        /// edge's ends aligned.
        /// </summary>
        public static readonly object StraightEdgesDpKey = HierarchicLayout.CriticalEdgePriorityDpKey;

        private bool allowLayerOverlaps;
        private sbyte layoutOrientation;
        private int mirrorMask = 4;

        /// <summary>
        /// The name under which HierarchicLayoutCore reads EdgeStraightening.
        /// </summary>
        public virtual bool StraightenEdges
        {
            get { return EdgeStraightening; }
            set { EdgeStraightening = value; }
        }

        /// <summary>
        /// Set by HierarchicLayoutCore from the layerOverlapAllowed property.
        /// </summary>
        internal virtual void SetAllowLayerOverlapsEnabled(bool enabled)
        {
            allowLayerOverlaps = enabled;
        }

        internal virtual bool IsAllowLayerOverlapsEnabled()
        {
            return allowLayerOverlaps;
        }

        /// <summary>
        /// The layout orientation and mirror mask of the run, as HierarchicLayoutCore reads them
        /// from its properties (0 and 4 when unset).
        /// </summary>
        internal virtual void SetLayoutOrientation(sbyte orientation)
        {
            layoutOrientation = orientation;
        }

        internal virtual void SetMirrorMask(int mask)
        {
            mirrorMask = mask;
        }

        /// <summary>
        /// When set, neighbouring label nodes of a layer are stacked at the top and bottom of the
        /// band, and the layer height makes room for such a pair.
        /// </summary>
        public virtual bool LabelCompaction
        {
            get { return labelCompaction; }
            set { labelCompaction = value; }
        }

        public virtual bool EdgeStraightening
        {
            get { return edgeStraightening; }
            set { edgeStraightening = value; }
        }

        /// <summary>
        /// Raises the weight of the left-to-right border edge from 1 to 100000000, so the solver
        /// puts a narrow drawing before straight edges.
        /// </summary>
        public virtual bool NodeCompaction
        {
            get { return nodeCompaction; }
            set { nodeCompaction = value; }
        }

        /// <summary>
        /// Read only in the non-balanced path, where it snaps and spreads ports after the solve.
        /// </summary>
        public virtual bool PortOptimization
        {
            get { return portOptimization; }
            set { portOptimization = value; }
        }

        /// <summary>
        /// With MaximalGroupCompaction, group width edges get twice the summed weight of the aux
        /// graph. Otherwise they get weight 1.
        /// </summary>
        public virtual GroupCompactionPolicy GroupCompactionStrategy
        {
            get { return groupCompaction; }
            set { groupCompaction = value; }
        }

        public virtual bool HandleFixedNodes
        {
            get { return handleFixedNodes; }
            set { handleFixedNodes = value; }
        }

        internal virtual bool IsAnchoringFixedNodes()
        {
            return anchorFixedNodes;
        }

        internal virtual void SetAnchoringFixedNodes(bool anchor)
        {
            anchorFixedNodes = anchor;
        }

        /// <summary>
        /// Lets AssignLayerCoordinates keep the y positions of fixed nodes and build the layer
        /// bands around them.
        /// </summary>
        public virtual bool FixedNodesInLayers
        {
            get { return fixedNodesInLayers; }
            set { fixedNodesInLayers = value; }
        }

        public virtual long MaximumDuration
        {
            get { return maximumDuration; }
            set { maximumDuration = value; }
        }

        public virtual double SwimLaneCrossingWeight
        {
            get { return swimLaneCrossingWeight; }
            set
            {
                // Values outside [0, 1] throw an ArgumentException with no message.
                if (value < 0d || value > 1d)
                {
                    throw new ArgumentException();
                }
                swimLaneCrossingWeight = value;
            }
        }

        public virtual bool Balanced
        {
            get { return balanced; }
            set { balanced = value; }
        }

        /// <summary>
        /// Every edge becomes relaxed, and relaxed weights are scaled by the original edge's layer
        /// span.
        /// </summary>
        public virtual bool RelaxAllEdges
        {
            get { return relaxAllEdges; }
            set { relaxAllEdges = value; }
        }

        /// <summary>
        /// A node with zero width and type NodeDataType.Bend.
        /// </summary>
        private static bool IsBend(ILayoutDataProvider data, Node node)
        {
            return ((LayoutGraph)(object)node.Graph).GetWidth(node) == 0d && data.GetNodeData(node).Type == NodeDataType.Bend;
        }

        private static bool IsGroupBorder(ILayoutDataProvider data, Node node)
        {
            NodeDataType type = data.GetNodeData(node).Type;
            return type == GroupBorderType || type == GroupBorderEndType;
        }

        /// <summary>
        /// Walks each layer from the second one on and cuts it into runs. A run ends at an inner
        /// segment (a node with one in-edge whose node and source are both bends) or at the layer's
        /// end. In-edges of the run whose source position lies outside [lastBound, bound] are
        /// marked relaxed, so edges crossing an inner segment lose their pull instead of the
        /// segment.
        /// </summary>
        private void MarkType1Conflicts(ILayers layers, ILayoutDataProvider data, IEdgeMap marked, int[] positions)
        {
            int layerCount = layers.Size();
            for (int i = 1; i < layerCount; i++)
            {
                // lastBound is the largest bound seen so far in this layer. Its start value of -1
                // accepts every source before the first inner segment.
                int lastBound = -1;
                int start = 0;
                int current = 0;
                ListCell startCell = layers.GetLayer(i).List.FirstCell;
                for (ListCell cell = startCell; cell != null; cell = cell.Succ())
                {
                    Node node = (Node)cell.Info;
                    Node source = null;
                    bool innerSegment = false;
                    if (node.InDegree == 1)
                    {
                        source = node.FirstInEdge.Source;
                        if (IsBend(data, source) && IsBend(data, node))
                        {
                            innerSegment = true;
                        }
                    }
                    // The last node closes the final run even when it is no inner segment. Its
                    // bound is then the previous layer's size, which accepts every source position
                    // at or above lastBound.
                    if (current == layers.GetLayer(i).List.Count - 1 || innerSegment)
                    {
                        // For example, take a previous layer of size 5 and an inner segment whose
                        // source sits at 2. Nodes up to that segment may take sources 0 to 2.
                        // After it lastBound is 2, so later in-edges from sources 0 or 1 are
                        // marked.
                        int bound = innerSegment ? positions[source.Index] : layers.GetLayer(i - 1).List.Count;
                        while (start <= current)
                        {
                            Node startNode = (Node)startCell.Info;
                            for (Edge edge = startNode.FirstInEdge; edge != null; edge = edge.NextInEdge)
                            {
                                int position = positions[edge.Source.Index];
                                if (position < lastBound || position > bound)
                                {
                                    marked.SetBool(edge, true);
                                }
                            }
                            startCell = startCell.Succ();
                            start++;
                        }
                        lastBound = Math.Max(lastBound, bound);
                    }
                    current++;
                }
            }
        }

        /// <summary>
        /// Relaxation used when straightening is on. Every in-edge of a layer that crosses any
        /// other in-edge of that layer is marked relaxed. All pairs are compared, so the cost grows
        /// with the square of the layer's in-edge count.
        /// </summary>
        private void MarkCrossingEdges(ILayers layers, ILayoutDataProvider data, IEdgeMap marked)
        {
            int layerCount = layers.Size();
            for (int i = 1; i < layerCount; i++)
            {
                EdgeList inEdges = new EdgeList();
                ILayer layer = layers.GetLayer(i);
                for (INodeCursor cursor = layer.List.Nodes(); cursor.Ok; cursor.Next())
                {
                    Node node = cursor.Node;
                    inEdges.AddAll(node.GetInEdgeCursor());
                }
                Edge[] edges = inEdges.ToEdgeArray();
                for (int j = 0; j < edges.Length; j++)
                {
                    Edge first = edges[j];
                    for (int k = j + 1; k < edges.Length; k++)
                    {
                        Edge second = edges[k];
                        if (EdgesCross(first, second, data))
                        {
                            marked.SetBool(first, true);
                            marked.SetBool(second, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same run scan as MarkType1Conflicts, but here a run ends at any group border node with
        /// exactly one in-edge. Edges crossing such a border's edge are marked both relaxed and as
        /// conflicts, which also keeps them out of FindStraightEdges.
        /// </summary>
        private void MarkGroupBorderConflicts(ILayers layers, ILayoutDataProvider data, IEdgeMap marked, IEdgeMap conflicts, int[] positions)
        {
            int layerCount = layers.Size();
            for (int i = 1; i < layerCount; i++)
            {
                int lastBound = -1;
                int start = 0;
                int current = 0;
                ListCell startCell = layers.GetLayer(i).List.FirstCell;
                for (ListCell cell = startCell; cell != null; cell = cell.Succ())
                {
                    Node node = (Node)cell.Info;
                    data.GetNodeData(node);
                    Node source = null;
                    bool innerSegment = false;
                    if (node.InDegree == 1)
                    {
                        source = node.FirstInEdge.Source;
                        if (IsGroupBorder(data, node))
                        {
                            innerSegment = true;
                        }
                    }
                    if (current == layers.GetLayer(i).List.Count - 1 || innerSegment)
                    {
                        int bound = innerSegment ? positions[source.Index] : layers.GetLayer(i - 1).List.Count;
                        while (start <= current)
                        {
                            Node startNode = (Node)startCell.Info;
                            for (Edge edge = startNode.FirstInEdge; edge != null; edge = edge.NextInEdge)
                            {
                                int position = positions[edge.Source.Index];
                                if (position < lastBound || position > bound)
                                {
                                    marked.SetBool(edge, true);
                                    conflicts.SetBool(edge, true);
                                }
                            }
                            startCell = startCell.Succ();
                            start++;
                        }
                        lastBound = Math.Max(lastBound, bound);
                    }
                    current++;
                }
            }
        }

        /// <summary>
        /// Takes the fixed-node path only when FixedNodesInLayers is set and at least one node
        /// counts as fixed for layers. The scan stops at the first such node.
        /// </summary>
        public virtual void AssignLayerCoordinates(LayoutGraph graph, ILayoutDataProvider data, ILayers layers)
        {
            if (fixedNodesInLayers)
            {
                bool found = false;
                for (INodeCursor cursor = graph.GetNodeCursor(); cursor.Ok; cursor.Next())
                {
                    if (IsFixed(graph, data, cursor.Node, true))
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    AssignLayerCoordinatesWithFixedNodes(layers, graph, data);
                    return;
                }
                AssignSimpleLayerCoordinates(layers, graph, data);
                return;
            }
            AssignSimpleLayerCoordinates(layers, graph, data);
        }

        /// <summary>
        /// Stacks the layers with increasing y, starting at 0. For each layer: take the larger of
        /// its minimum height and its content height, move down by its top halo overhang, place its
        /// nodes, then add its bottom halo overhang before the next layer. No other spacing is
        /// added between layers here.
        /// </summary>
        private void AssignSimpleLayerCoordinates(ILayers layers, LayoutGraph graph, ILayoutDataProvider data)
        {
            double y = 0d;
            for (int i = 0; i < layers.Size(); i++)
            {
                ILayer layer = layers.GetLayer(i);
                double height = GetMinimumLayerHeight(graph, data, layer);
                height = Math.Max(height, GetLayerHeight(graph, layer.List, data));
                // Example: a band 30 high and a node 20 high with alignment 0.5 leave 5 above the
                // node. A top halo of 8 then moves the layer down by 3.
                y += GetTopExtension(graph, data, i, layer.List, height, y);
                PlaceLayerNodes(graph, data, i, layer.List, height, y);
                y += height;
                // GetBottomExtension reads the node positions just set, with y already at the
                // layer's bottom edge.
                y += GetBottomExtension(graph, layer.List, y);
            }
        }

        /// <summary>
        /// Returns 0 when either node lacks an in-edge. Otherwise it returns the larger
        /// MinimumDistance of the two first in-edges' descriptors, where a missing descriptor
        /// counts as 0.
        /// </summary>
        internal static double GetInEdgeDistance(Node first, Node second, ILayoutDataProvider data)
        {
            if (first.InDegree == 0 || second.InDegree == 0)
            {
                return 0d;
            }
            EdgeLayoutDescriptor firstInfo = data.GetEdgeData(first.FirstInEdge).EdgeLayoutDescriptor;
            double distance = firstInfo == null ? 0d : firstInfo.MinimumDistance;
            EdgeLayoutDescriptor secondInfo = data.GetEdgeData(second.FirstInEdge).EdgeLayoutDescriptor;
            if (secondInfo == null)
            {
                return distance;
            }
            return Math.Max(distance, secondInfo.MinimumDistance);
        }

        /// <summary>
        /// Height needed to stack two label nodes: both heights plus their in-edge distance.
        /// Returns 0 when the node belongs to no graph.
        /// </summary>
        private static double GetNodePairDistance(Node first, Node second, ILayoutDataProvider data)
        {
            LayoutGraph graph = (LayoutGraph)(object)first.Graph;
            if (graph != null)
            {
                return graph.GetHeight(first) + graph.GetHeight(second) + GetInEdgeDistance(first, second, data);
            }
            return 0d;
        }

        /// <summary>
        /// Content height of a layer: its tallest node or, with label compaction, its tallest
        /// stacked pair of neighbouring label nodes. For example, label nodes 12 and 14 high with
        /// an in-edge distance of 4 need 30.
        /// </summary>
        private double GetLayerHeight(LayoutGraph graph, YList nodes, ILayoutDataProvider data)
        {
            double height = 0d;
            Node previous = null;
            for (ListCell cell = nodes.FirstCell; cell != null; cell = cell.Succ())
            {
                Node node = (Node)cell.Info;
                height = Math.Max(height, graph.GetHeight(node));
                // For the first node previous is null, and HasLabelItems reports null as no label
                // node.
                if (labelCompaction && HasLabelItems(previous) && HasLabelItems(node))
                {
                    height = Math.Max(height, GetNodePairDistance(previous, node, data));
                }
                previous = node;
            }
            return height;
        }

        /// <summary>
        /// Whether the next cell in the layer holds a label node. False at the end of the layer.
        /// </summary>
        private static bool IsFollowedByLabelNode(ListCell cell)
        {
            if (cell.Succ() == null)
            {
                return false;
            }
            Node next = (Node)cell.Succ().Info;
            return HasLabelItems(next);
        }

        /// <summary>
        /// Sets each node's center y inside the band [y, y + height], keeping its center x. The top
        /// is y + alignment × (height − node height). With label compaction, a run of neighbouring
        /// label nodes alternates between alignments 0 and 1.
        /// </summary>
        private void PlaceLayerNodes(LayoutGraph graph, ILayoutDataProvider data, int layerIndex, YList nodes, double height, double y)
        {
            double lastAlignment = 0.5;
            for (ListCell cell = nodes.FirstCell; cell != null; cell = cell.Succ())
            {
                Node node = (Node)cell.Info;
                double nodeHeight = graph.GetHeight((Node)cell.Info);
                double alignment = GetAlignment(graph, data, node, layerIndex, height);
                if (!labelCompaction || !HasLabelItems(node))
                {
                    lastAlignment = 0.5;
                }
                else
                {
                    // lastAlignment carries the previous label node's alignment, and 0.5 means no
                    // label node precedes in the run. After a 0 comes a 1, and after anything else
                    // a 0, so a run that begins with a label node followed by another goes 0, 1,
                    // 0, and so on.
                    if (lastAlignment != 0.5)
                    {
                        alignment = lastAlignment == 0d ? 1 : 0;
                    }
                    else if (IsFollowedByLabelNode(cell))
                    {
                        alignment = 0d;
                    }
                    lastAlignment = alignment;
                }
                // Example: band height 30, node height 10 and alignment 1 give a top of y + 20, so
                // the node's bottom meets the band's bottom.
                double top = y + alignment * (height - nodeHeight);
                graph.SetCenter(node, graph.GetCenterX(node), top + nodeHeight * 0.5);
            }
        }

        /// <summary>
        /// Largest amount by which any node's top halo reaches above the band. It uses the same
        /// alignment as PlaceLayerNodes and is 0 when no halo overhangs.
        /// </summary>
        private double GetTopExtension(LayoutGraph graph, ILayoutDataProvider data, int layerIndex, YList nodes, double height, double y)
        {
            double extension = 0d;
            for (ListCell cell = nodes.FirstCell; cell != null; cell = cell.Succ())
            {
                Node node = (Node)cell.Info;
                NodeHalo insets = NodeHalo.GetHalo(graph, node);
                if (insets.Top > 0d)
                {
                    double alignment = GetAlignment(graph, data, node, layerIndex, height);
                    double nodeExtension = insets.Top - alignment * (height - graph.GetHeight(node));
                    extension = Math.Max(extension, nodeExtension);
                }
            }
            return extension;
        }

        /// <summary>
        /// Largest amount by which any node's bottom halo reaches below y, the band's bottom edge.
        /// It is measured from the node's y as already placed.
        /// </summary>
        private double GetBottomExtension(LayoutGraph graph, YList nodes, double y)
        {
            double extension = 0d;
            for (ListCell cell = nodes.FirstCell; cell != null; cell = cell.Succ())
            {
                Node node = (Node)cell.Info;
                NodeHalo insets = NodeHalo.GetHalo(graph, node);
                if (insets.bottom > 0d)
                {
                    double bottom = graph.GetY(node) + graph.GetHeight(node);
                    extension = Math.Max(extension, bottom + insets.bottom - y);
                }
            }
            return extension;
        }

        /// <summary>
        /// Fixed nodes keep their centre. Nodes lower than 1 are placed at the fixed centre, which
        /// is the mean of the current and next fixed node's center y, or the current one's after the last
        /// fixed node. Other nodes are aligned in the layer.
        /// </summary>
        private void PlaceLayerNodesAroundFixed(LayoutGraph graph, ILayoutDataProvider data, int layerIndex, Node fixedNode, YList nodes, double height, double y)
        {
            double fixedCenter = graph.GetCenterY(fixedNode);
            ListCell fixedCell = nodes.FirstCell;
            // Finds the cell of the fixed node passed in. fixedCenter starts at that node's
            // center, so nodes before it use that value.
            while (fixedCell != null && !fixedCell.Info.Equals(fixedNode))
            {
                fixedCell = fixedCell.Succ();
            }
            for (ListCell cell = nodes.FirstCell; cell != null; cell = cell.Succ())
            {
                if (cell == fixedCell)
                {
                    // Reaching the current fixed cell moves fixedCenter to the midpoint with the
                    // next fixed node of the layer, or to this node's own center when no fixed
                    // node follows.
                    ListCell previousFixed = cell;
                    fixedCell = fixedCell.Succ();
                    while (fixedCell != null && !IsFixed(graph, data, (Node)fixedCell.Info, true))
                    {
                        fixedCell = fixedCell.Succ();
                    }
                    if (fixedCell != null)
                    {
                        fixedCenter = 0.5 * (graph.GetCenterY((Node)fixedCell.Info) + graph.GetCenterY((Node)previousFixed.Info));
                    }
                    else
                    {
                        fixedCenter = graph.GetCenterY((Node)previousFixed.Info);
                    }
                }
                Node node = (Node)cell.Info;
                if (IsFixed(graph, data, node, true))
                {
                    // Fixed nodes are set to their own center, so their position does not change.
                    graph.SetCenter(node, graph.GetCenterX(node), graph.GetCenterY(node));
                }
                else
                {
                    double nodeHeight = graph.GetHeight((Node)cell.Info);
                    double alignment = GetAlignment(graph, data, node, layerIndex, height);
                    // Only nodes under 1 high use fixedCenter. It becomes their top, so their
                    // center lands half their height below it.
                    double top = nodeHeight < 1d ? fixedCenter : y + alignment * (height - nodeHeight);
                    graph.SetCenter(node, graph.GetCenterX(node), top + nodeHeight * 0.5);
                }
            }
        }

        /// <summary>
        /// Vertical placement when fixed nodes exist. Only layers of type 0 that contain a fixed
        /// node are pinned, and each such band spans its fixed nodes' vertical extent. Layers
        /// between two pinned layers get equal gaps, layers before the first pinned one stack
        /// upward from it, and layers after the last pinned one stack downward, both with a spacing
        /// of 20.
        /// </summary>
        private void AssignLayerCoordinatesWithFixedNodes(ILayers layers, LayoutGraph graph, ILayoutDataProvider data)
        {
            int layerCount = layers.Size();
            Node[] fixedNodes = new Node[layerCount];
            double[] layerY = new double[layerCount];
            double[] heights = new double[layerCount];
            double[] topExtensions = new double[layerCount];
            double[] bottomExtensions = new double[layerCount];
            double spacing = 20d;
            int lastFixedLayer = -1;
            for (int i = 0; i < layers.Size(); i++)
            {
                ILayer layer = layers.GetLayer(i);
                // The height is computed for every layer, pinned or not, since the gap arithmetic
                // below needs all of them.
                heights[i] = Math.Max(GetMinimumLayerHeight(graph, data, layer), GetLayerHeight(graph, layer.List, data));
                if (layer.Type != 0)
                {
                    continue;
                }
                double top = double.MaxValue;
                double bottom = double.MinValue;
                for (INodeCursor cursor = layer.List.Nodes(); cursor.Ok; cursor.Next())
                {
                    Node node = cursor.Node;
                    NodeHalo insets = NodeHalo.GetHalo(graph, node);
                    topExtensions[i] = Math.Max(topExtensions[i], insets.Top);
                    bottomExtensions[i] = Math.Max(bottomExtensions[i], insets.bottom);
                    if (IsFixed(graph, data, node, true))
                    {
                        // The first fixed node found becomes the reference passed to
                        // PlaceLayerNodesAroundFixed.
                        if (fixedNodes[i] == null)
                        {
                            fixedNodes[i] = node;
                        }
                        top = Math.Min(top, graph.GetY(node));
                        bottom = Math.Max(bottom, graph.GetY(node) + graph.GetHeight(node));
                    }
                }
                if (fixedNodes[i] == null)
                {
                    continue;
                }
                // Example: a required height of 50 and fixed nodes spanning 30 widen the band by
                // 10 on each side. A 60 span instead raises the layer's height to 60.
                if (heights[i] > bottom - top)
                {
                    double delta = (heights[i] - (bottom - top)) * 0.5;
                    top -= delta;
                    bottom += delta;
                }
                else
                {
                    heights[i] = bottom - top;
                }
                layerY[i] = top;
                if (i > 0)
                {
                    double occupied = 0d;
                    for (int j = i - 1; j > lastFixedLayer; j--)
                    {
                        occupied += heights[j] + topExtensions[j] + bottomExtensions[j];
                    }
                    double gap = spacing;
                    if (lastFixedLayer > -1)
                    {
                        // Example: the previous pinned layer is at y 0 with height 40, this layer
                        // 3 starts at 300, and layers 1 and 2 are 30 high, with no halos. Then
                        // free is 260, occupied is 60 and gap is 200/3 ≈ 66.7, so layer 2 starts
                        // at ≈ 203.3 and layer 1 at ≈ 106.7.
                        double free = layerY[i] - topExtensions[i] - (layerY[lastFixedLayer] + heights[lastFixedLayer] + bottomExtensions[lastFixedLayer]);
                        // The free space left after the layers in between is shared equally by the
                        // i − lastFixedLayer openings between the two pinned layers.
                        gap = (free - occupied) / (i - lastFixedLayer);
                    }
                    // Walks back from layer i, placing each free layer one gap above the layer
                    // below it, including both halos.
                    for (int j = i - 1; j > lastFixedLayer; j--)
                    {
                        layerY[j] = layerY[j + 1] - topExtensions[j + 1] - bottomExtensions[j] - heights[j] - gap;
                    }
                }
                lastFixedLayer = i;
            }
            // Layers after the last pinned one follow it, each placed spacing below the previous
            // layer and its halos.
            if (lastFixedLayer > -1)
            {
                for (int i = lastFixedLayer + 1; i < layers.Size(); i++)
                {
                    layerY[i] = layerY[i - 1] + heights[i - 1] + bottomExtensions[i - 1] + topExtensions[i] + spacing;
                }
            }
            // Free layers use normal alignment within their band. Pinned layers are placed around
            // their fixed nodes.
            for (int i = 0; i < layers.Size(); i++)
            {
                ILayer layer = layers.GetLayer(i);
                if (fixedNodes[i] == null)
                {
                    PlaceLayerNodes(graph, data, i, layer.List, heights[i], layerY[i]);
                }
                else
                {
                    PlaceLayerNodesAroundFixed(graph, data, i, fixedNodes[i], layer.List, heights[i], layerY[i]);
                }
            }
        }

        /// <summary>
        /// Only normal-type nodes can be fixed. For layers, ScaleSetting.Maximal (exact layer) or
        /// ScaleSetting.Large (exact coordinates) counts. For sequence, ScaleSetting.Bigger (exact
        /// sequence) or Large counts, so Large fixes both.
        /// </summary>
        protected virtual bool IsFixed(LayoutGraph graph, ILayoutDataProvider data, Node node, bool forLayers)
        {
            // A null node or missing node data counts as not fixed.
            if (node == null)
            {
                return false;
            }
            INodeData nodeData = data.GetNodeData(node);
            if (nodeData == null)
            {
                return false;
            }
            if (nodeData.Type != NormalType)
            {
                return false;
            }
            if (forLayers)
            {
                if (((HierarchicLayoutCore.IncrementalHint)nodeData.IncrementalHint).HintType() == ScaleSetting.Maximal)
                {
                    return true;
                }
                return ((HierarchicLayoutCore.IncrementalHint)nodeData.IncrementalHint).HintType() == ScaleSetting.Large;
            }
            if (((HierarchicLayoutCore.IncrementalHint)nodeData.IncrementalHint).HintType() == ScaleSetting.Bigger)
            {
                return true;
            }
            return ((HierarchicLayoutCore.IncrementalHint)nodeData.IncrementalHint).HintType() == ScaleSetting.Large;
        }

        /// <summary>
        /// The largest layer height requested by any node's NodeLayoutDescriptor info. The field value is used only
        /// when no node has one.
        /// </summary>
        protected virtual double GetMinimumLayerHeight(LayoutGraph graph, ILayoutDataProvider data, ILayer layer)
        {
            double height = 0d;
            bool found = false;
            for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
            {
                Node node = (Node)cell.Info;
                NodeLayoutDescriptor layerInfo = data.GetNodeData(node).NodeLayoutDescriptor;
                if (layerInfo != null)
                {
                    found = true;
                    height = Math.Max(height, layerInfo.MinimumLayerHeight);
                }
            }
            if (found)
            {
                return height;
            }
            return minimumLayerHeight;
        }

        /// <summary>
        /// A label counts 0.5 when placed at the center of its edge, 1 at the target and 0
        /// otherwise, averaged. For example, center, target and source give 0.5. When labels is
        /// empty, defaultAlignment is returned instead.
        /// </summary>
        private double GetAverageAlignment(ObjectArrayList labels)
        {
            if (labels.IsEmpty())
            {
                return defaultAlignment;
            }
            double sum = 0d;
            IToggleable iterator = labels.GetIterator();
            while (iterator.IsEnabled())
            {
                PreferredPlacementDescriptor label = ((LabelPositioner)iterator.GetValue()).LabelData().PreferredPlacementDescriptor;
                if (label.IsAtCenter)
                {
                    sum += 0.5;
                }
                else if (label.IsAtTarget)
                {
                    sum++;
                }
            }
            return sum / labels.Count;
        }

        /// <summary>
        /// The edge-label items that the edge labeling placed on the label node node, or null when
        /// node is no label node.
        /// </summary>
        private static ObjectArrayList GetLabelItems(Node node)
        {
            if (node == null || node.Graph == null)
            {
                return null;
            }
            // Label items come from the EdgeLabelPlacer registered with the node's graph. Without
            // a placer no node counts as a label node.
            EdgeLabelPlacer placer = EdgeLabelPlacer.GetInstance(node.Graph);
            return placer == null ? null : placer.GetLabelItems(node);
        }

        private static bool HasLabelItems(Node node)
        {
            return GetLabelItems(node) != null;
        }

        /// <summary>
        /// A NodeLayoutDescriptor's LayerAlignment takes precedence. Otherwise label nodes use
        /// their labels' average and all other nodes use defaultAlignment.
        /// </summary>
        protected virtual double GetAlignment(LayoutGraph graph, ILayoutDataProvider data, Node node, int layerIndex, double layerHeight)
        {
            NodeLayoutDescriptor layerInfo = data.GetNodeData(node).NodeLayoutDescriptor;
            if (layerInfo == null)
            {
                ObjectArrayList labels = GetLabelItems(node);
                if (labels == null)
                {
                    return defaultAlignment;
                }
                return GetAverageAlignment(labels);
            }
            return layerInfo.LayerAlignment;
        }

        /// <summary>
        /// Builds and solves the horizontal placement. It records positions and lanes, marks
        /// relaxed and conflicting edges, and builds the lane borders and the per-layer separation
        /// edges. It then weights each edge and gives it an edge node, adds straightening bonuses
        /// and fixed-node anchors, sets the group weights and caps all weights. Finally it solves
        /// and writes the center x values and lane bounds.
        /// </summary>
        public virtual void AssignSequenceCoordinates(LayoutGraph graph, ILayoutDataProvider data, ILayers layers, IDrawingDistanceCalculator calculator)
        {
            long startTime = LangSupport.GetFixedTimeMillis();
            layoutData = data;
            distanceCalculator = calculator;
            // positions holds each node's index within its layer. firstLane and lastLane hold its
            // lane range for its layer's row, or -1 without a lane. maxLane + 1 becomes the lane
            // count.
            int[] positions = new int[graph.NodeCount];
            int[] firstLane = new int[graph.NodeCount];
            int[] lastLane = new int[graph.NodeCount];
            int maxLane = -1;
            bool hasFixedNodes = false;
            for (int i = 0; i < layers.Size(); i++)
            {
                int position = 0;
                ILayer layer = layers.GetLayer(i);
                RowDescriptor layerInfo = layer.Row;
                for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
                {
                    Node node = (Node)cell.Info;
                    if (IsFixed(graph, data, node, false))
                    {
                        hasFixedNodes = true;
                    }
                    int index = node.Index;
                    positions[index] = position++;
                    SwimlaneDescriptor lane = layoutData.GetNodeData(node).SwimLaneDescriptor;
                    if (lane != null)
                    {
                        SwimlaneDescriptor.MinMaxSwimlaneIndex range = lane.GetMinMaxSwimlaneIndex(layerInfo);
                        firstLane[index] = range.GetMinIndex();
                        lastLane[index] = range.GetMaxIndex();
                        maxLane = Math.Max(maxLane, range.GetMaxIndex());
                    }
                    else
                    {
                        firstLane[index] = -1;
                        lastLane[index] = -1;
                    }
                }
            }

            // Edge straightening is used only when MaximumDuration is larger than graph.EdgeCount.
            bool straighten = EdgeStraightening && MaximumDuration > graph.EdgeCount;
            // Either provider switches to explicit alignment. The StraightEdgesDpKey weights
            // and/or the node-to-align-with map choose the aligned edges, and every other edge is
            // relaxed.
            IDataProvider portGroupProvider = graph.GetDataProvider(StraightEdgesDpKey);
            IDataProvider alignProvider = graph.GetDataProvider("y.layout.hierarchic.incremental.SimlexNodePlacer.NODE_TO_ALIGN_WITH");
            // relaxedEdges marks edges whose weight is halved later and which never merge their
            // ends into one aux node. Every entry starts false.
            IEdgeMap relaxedEdges = Maps.CreateIndexEdgeMap(new bool[graph.EdgeCount]);
            if (portGroupProvider != null || alignProvider != null)
            {
                IEdgeMap alignedEdges = Maps.CreateIndexEdgeMap(new bool[graph.EdgeCount]);
                MarkWeightedEdges(graph, layers, data, alignedEdges, alignProvider);
                for (IEdgeCursor cursor = graph.GetEdgeCursor(); cursor.Ok; cursor.Next())
                {
                    Edge edge = cursor.Edge;
                    relaxedEdges.SetBool(edge, !alignedEdges.GetBool(edge));
                }
            }
            else if (straighten)
            {
                MarkCrossingEdges(layers, data, relaxedEdges);
            }
            else
            {
                MarkType1Conflicts(layers, data, relaxedEdges, positions);
            }
            // conflictEdges collects the edges that FindStraightEdges must skip.
            IEdgeMap conflictEdges = Maps.CreateHashedEdgeMap();
            MarkGroupBorderConflicts(layers, data, relaxedEdges, conflictEdges, positions);

            Graph auxGraph = new Graph();
            // Aux nodes and edges are created in auxGraph from here on. The abort handler is removed
            // from auxGraph again at the end of this method.
            AbortHandler.CopyHandler(graph, auxGraph);
            // weights holds each aux edge's cost factor and minLengths its minimum rank difference
            // in Scale units. The solver keeps every aux edge at least that long and minimizes the
            // sum of weight × length.
            IEdgeMap weights = auxGraph.CreateEdgeMap();
            IEdgeMap minLengths = auxGraph.CreateEdgeMap();
            // edgeNodes[i] is the extra aux node for graph edge i, or null. nodeMap[i] is the aux
            // node standing for graph node i, and several nodes may share one.
            Node[] edgeNodes = new Node[graph.EdgeCount];
            Node[] nodeMap = new Node[graph.NodeCount];
            // leftBorder and rightBorder bound every layer on the left and on the right. The edge
            // between them measures the drawing's width.
            Node leftBorder = auxGraph.CreateNode();
            Node rightBorder = auxGraph.CreateNode();
            Node fixedAnchor = null;
            int laneCount = maxLane + 1;
            double[] laneLeft = null;
            double[] laneRight = null;
            Node[] laneBorders = null;
            if (laneCount > 0)
            {
                // One border node between each pair of adjacent lanes, so laneCount − 1 of them.
                laneBorders = new Node[laneCount - 1];
                laneLeft = new double[laneCount];
                laneRight = new double[laneCount];
                double[] laneSpacingWeight = new double[laneCount];
                double[] laneMinWidth = new double[laneCount];
                // For each lane, the largest insets, minimum width and tightness requested by any
                // of its nodes.
                for (int i = 0, count = layers.Size(); i < count; i++)
                {
                    for (ListCell cell = layers.GetLayer(i).List.FirstCell; cell != null; cell = cell.Succ())
                    {
                        Node node = (Node)cell.Info;
                        SwimlaneDescriptor lane = layoutData.GetNodeData(node).SwimLaneDescriptor;
                        if (lane != null)
                        {
                            int laneIndex = lane.ComputedLaneIndex;
                            laneLeft[laneIndex] = Math.Max(laneLeft[laneIndex], lane.LeftLaneInset);
                            laneRight[laneIndex] = Math.Max(laneRight[laneIndex], lane.RightLaneInset);
                            laneMinWidth[laneIndex] = Math.Max(laneMinWidth[laneIndex], lane.MinimumLaneWidth);
                            laneSpacingWeight[laneIndex] = Math.Max(laneSpacingWeight[laneIndex], lane.LaneTightness);
                        }
                    }
                }
                // Chains the inner lane borders in order, with lane i's minimum width as the gap
                // between border i − 1 and border i.
                for (int i = 0; i < laneCount - 1; i++)
                {
                    laneBorders[i] = auxGraph.CreateNode();
                    if (i > 0)
                    {
                        AddConstraintEdge(laneBorders[i - 1], laneBorders[i], laneMinWidth[i], swimLaneWeight * laneSpacingWeight[i], auxGraph, weights, minLengths);
                    }
                }
                if (laneCount > 1)
                {
                    // The outer lanes' minimum widths are reduced by their outer insets, which are
                    // added back outside the borders when lane positions are written. For example,
                    // lane 0 with minimum width 100 and left inset 10 needs 90 from leftBorder.
                    AddConstraintEdge(leftBorder, laneBorders[0], laneMinWidth[0] - laneLeft[0], swimLaneWeight * laneSpacingWeight[0], auxGraph, weights, minLengths);
                    AddConstraintEdge(laneBorders[laneCount - 2], rightBorder, laneMinWidth[laneCount - 1] - laneRight[laneCount - 1], swimLaneWeight * laneSpacingWeight[laneCount - 1], auxGraph, weights, minLengths);
                }
                else
                {
                    AddConstraintEdge(leftBorder, rightBorder, laneMinWidth[0] - laneLeft[0] - laneRight[0], swimLaneWeight * laneSpacingWeight[0], auxGraph, weights, minLengths);
                }
                // Edges whose ends start in different lanes, or whose source has no lane, are
                // relaxed. Those with disjoint lane ranges, or already relaxed before, also become
                // conflicts.
                for (IEdgeCursor cursor = graph.GetEdgeCursor(); cursor.Ok; cursor.Next())
                {
                    Edge edge = cursor.Edge;
                    int source = edge.Source.Index;
                    int target = edge.Target.Index;
                    if (firstLane[source] != firstLane[target] || firstLane[source] == -1)
                    {
                        bool crossesLanes = firstLane[source] >= 0 && firstLane[target] >= 0 && (firstLane[source] > lastLane[target] || firstLane[target] > lastLane[source]);
                        if (crossesLanes || relaxedEdges.GetBool(edge))
                        {
                            conflictEdges.SetBool(edge, true);
                        }
                        relaxedEdges.SetBool(edge, true);
                    }
                }
            }

            // In each layer that holds a node fixed for sequence, the edges into and out of every
            // bend node there are relaxed and kept from straightening. Because they are relaxed,
            // those bends also get their own aux nodes below.
            if (handleFixedNodes && hasFixedNodes)
            {
                for (int i = 0; i < layers.Size(); i++)
                {
                    ILayer layer = layers.GetLayer(i);
                    bool containsFixed = false;
                    for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
                    {
                        if (IsFixed(graph, data, (Node)cell.Info, false))
                        {
                            containsFixed = true;
                            break;
                        }
                    }
                    if (containsFixed)
                    {
                        for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
                        {
                            Node node = (Node)cell.Info;
                            if (IsBend(data, node))
                            {
                                relaxedEdges.SetBool(node.FirstInEdge, true);
                                relaxedEdges.SetBool(node.FirstOutEdge, true);
                                conflictEdges.SetBool(node.FirstInEdge, true);
                                conflictEdges.SetBool(node.FirstOutEdge, true);
                            }
                        }
                    }
                }
            }

            if (RelaxAllEdges)
            {
                for (IEdgeCursor cursor = graph.GetEdgeCursor(); cursor.Ok; cursor.Next())
                {
                    relaxedEdges.SetBool(cursor.Edge, true);
                }
            }

            // The border edge's weight is the price of total width: 1 normally, 100000000 with
            // NodeCompaction. In balanced mode without lanes it is not set here.
            int compactionWeight = NodeCompaction ? 100000000 : 1;
            Edge borderEdge = auxGraph.CreateEdge(leftBorder, rightBorder);
            if (!balanced || laneCount != 0)
            {
                weights.SetInt(borderEdge, compactionWeight);
            }

            // Weight for unrelaxed edges between two bend nodes.
            int chainWeight = laneCount == 0 ? proxyWeight : laneProxyWeight;
            HashMap groupBeginNodes = new HashMap();
            HashMap groupEndNodes = new HashMap();
            EdgeList groupEdges = new EdgeList();
            // shifts maps a target node with a port shift to its target port's relative x.
            // GetDistance and the final center step use it, so that the port, not the center, sits
            // at the aux node's x.
            INodeMap shifts = Maps.CreateHashedNodeMap();
            INodeMap alignTargets = null;
            // With providers, each unrelaxed edge makes its target share its source's aux node
            // (through alignTargets), so both get the same x. AdjustEdgeGroup then moves that
            // edge's ports to the recorded shifts and spreads the node's other ports around them.
            if (portGroupProvider != null || alignProvider != null)
            {
                EdgeList alignedEdges = new EdgeList();
                for (IEdgeCursor cursor = graph.GetEdgeCursor(); cursor.Ok; cursor.Next())
                {
                    Edge edge = cursor.Edge;
                    if (!relaxedEdges.GetBool(edge))
                    {
                        alignedEdges.Add(edge);
                        if (HasPortShift(edge.Target, graph, layoutData))
                        {
                            shifts.SetDouble(edge.Target, graph.GetTargetPointRel(edge).X);
                        }
                    }
                }
                alignTargets = Maps.CreateHashedNodeMap();
                for (IEdgeCursor cursor = alignedEdges.Edges(); cursor.Ok; cursor.Next())
                {
                    Edge edge = cursor.Edge;
                    // Each target is aligned with its source. Provider entries added below for
                    // the same node are written after the edge entries.
                    alignTargets.Set(edge.Target, edge.Source);
                    AdjustEdgeGroup(edge, graph, data, 0.5, true, shifts);
                }
                // A provider entry overrides the edge-derived target for the same node.
                if (alignProvider != null)
                {
                    for (INodeCursor cursor = graph.GetNodeCursor(); cursor.Ok; cursor.Next())
                    {
                        Node node = cursor.Node;
                        if (alignProvider.Get(node) != null)
                        {
                            alignTargets.Set(node, alignProvider.Get(node));
                        }
                    }
                }
            }

            // Writes each node's index in its layer into node data that accepts it.
            AssignGroupPositions(layers);

            // Each layer is walked left to right, and every node gets an aux node plus
            // minimum-distance edges from the aux nodes on its left: the previous placed node,
            // lane borders, group borders and the chains of side proxies. The up and down
            // variables track the last proxy of the upward and downward chains. previousNode is
            // the last node that is neither a side proxy nor a group-edge proxy, and normalNode is
            // the last normal node.
            for (int li = 0; li < layers.Size(); li++)
            {
                ILayer layer = layers.GetLayer(li);
                double upMaxCenter = double.MinValue;
                double downMinCenter = double.MaxValue;
                Node downNode = null;
                Node downAux = null;
                INodeData downData = null;
                Node downOwner = null;
                Node upNode = null;
                Node upAux = null;
                INodeData upData = null;
                Node upOwner = null;
                Node normalNode = null;
                Node normalAux = null;
                Node previousNode = null;
                Node previousAux = null;
                HashMap groupBeginToNode = new HashMap();
                Node topBorder = null;
                Node topPort = null;
                Node bottomBorder = null;
                Node bottomPort = null;
                ObjectArrayList openTopGroups = new ObjectArrayList(16);
                ObjectArrayList openBottomGroups = new ObjectArrayList(16);
                HashMap proxyPairs = new HashMap();
                // First pass: pairs the two side proxies of each same-layer edge. The proxy
                // attached to the endpoint with the smaller Position becomes First and the other
                // Second, and ProxyPair throws if a side is filled twice.
                for (INodeCursor cursor = layer.List.Nodes(); cursor.Ok; cursor.Next())
                {
                    Node node = cursor.Node;
                    INodeData nodeData = layoutData.GetNodeData(node);
                    if (nodeData.Type == NodeDataType.SameLayerSideProxy)
                    {
                        Edge sameLayerEdge = nodeData.AssociatedEdge;
                        if (!proxyPairs.ContainsKey(sameLayerEdge))
                        {
                            proxyPairs.Put(sameLayerEdge, new ProxyPair());
                        }
                        ProxyPair pair = (ProxyPair)proxyPairs.GetValue(sameLayerEdge);
                        if (layoutData.GetNodeData(sameLayerEdge.Source).Position < layoutData.GetNodeData(sameLayerEdge.Target).Position)
                        {
                            if (sameLayerEdge.Source == nodeData.AssociatedNode)
                            {
                                pair.First = node;
                            }
                            else
                            {
                                pair.Second = node;
                            }
                        }
                        else if (sameLayerEdge.Source == nodeData.AssociatedNode)
                        {
                            pair.Second = node;
                        }
                        else
                        {
                            pair.First = node;
                        }
                    }
                }

                NodeList proxies = new NodeList();
                for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
                {
                    Node node = (Node)cell.Info;
                    int index = node.Index;
                    INodeData nodeData = data.GetNodeData(node);
                    Node owner = null;
                    Node aux;
                    // Group borders map to one begin and one end aux node per group, shared across
                    // all layers, so each side of a group gets a single x.
                    if (IsGroupBorder(data, node))
                    {
                        INodeData borderData = data.GetNodeData(node);
                        if (borderData.Type == NodeDataType.GroupBegin)
                        {
                            Node begin = (Node)groupBeginNodes.GetValue(borderData.AssociatedNode);
                            if (begin == null)
                            {
                                begin = auxGraph.CreateNode();
                                groupBeginNodes.Put(borderData.AssociatedNode, begin);
                            }
                            nodeMap[index] = aux = begin;
                            // The begin border node is kept per layer to measure the group's width
                            // at its end border. The group opens on both the top and the bottom
                            // stack of group-edge proxies.
                            groupBeginToNode.Put(borderData.AssociatedNode, node);
                            openTopGroups.Add(borderData.AssociatedNode);
                            openBottomGroups.Add(borderData.AssociatedNode);
                        }
                        else
                        {
                            Node end = (Node)groupEndNodes.GetValue(borderData.AssociatedNode);
                            if (end == null)
                            {
                                end = auxGraph.CreateNode();
                                groupEndNodes.Put(borderData.AssociatedNode, end);
                            }
                            nodeMap[index] = aux = end;
                            // Ties a pending group-edge proxy of this group to the group's end
                            // border.
                            if (topBorder != null && data.GetNodeData(topBorder).AssociatedNode == borderData.AssociatedNode)
                            {
                                AddConstraintEdge(nodeMap[topBorder.Index], aux, GetDistance(graph, layer, topBorder, node, shifts), 0, auxGraph, weights, minLengths);
                            }
                            if (bottomBorder != null && data.GetNodeData(bottomBorder).AssociatedNode == borderData.AssociatedNode)
                            {
                                AddConstraintEdge(nodeMap[bottomBorder.Index], aux, GetDistance(graph, layer, bottomBorder, node, shifts), 0, auxGraph, weights, minLengths);
                            }
                            // Closes the group on each stack only when it is the innermost open
                            // group there.
                            if (openTopGroups.Count > 0 && openTopGroups.Get(openTopGroups.Count - 1) == (object)borderData.AssociatedNode)
                            {
                                openTopGroups.RemoveAt(openTopGroups.Count - 1);
                            }
                            if (openBottomGroups.Count > 0 && openBottomGroups.Get(openBottomGroups.Count - 1) == (object)borderData.AssociatedNode)
                            {
                                openBottomGroups.RemoveAt(openBottomGroups.Count - 1);
                            }
                        }
                    }
                    else if (alignTargets != null && alignTargets.Get(node) != null)
                    {
                        // An aligned target reuses the aux node of the node it aligns with, which
                        // must already have one from an earlier visit.
                        nodeMap[index] = aux = nodeMap[((Node)alignTargets.Get(node)).Index];
                    }
                    else if (alignTargets == null && IsBend(data, node) && IsBend(data, node.FirstInEdge.Source) && !relaxedEdges.GetBool(node.FirstInEdge))
                    {
                        // Without providers, a bend whose single predecessor is a bend shares that
                        // predecessor's aux node unless the edge is relaxed, so the whole chain
                        // gets one x.
                        nodeMap[index] = aux = nodeMap[node.FirstInEdge.Source.Index];
                    }
                    else
                    {
                        // Any other node gets its own aux node.
                        nodeMap[index] = aux = auxGraph.CreateNode();
                    }

                    // Same-layer side proxies are collected for the ordering against group-edge
                    // proxies after the walk.
                    if (nodeData.Type == NodeDataType.SameLayerSideProxy)
                    {
                        proxies.Add(node);
                    }

                    if (nodeData.Type != NodeDataType.ProxyForEdgeAtGroup)
                    {
                        // For non-NodeDataType.ProxyForEdgeAtGroup nodes, the smallest upper and lower offsets among the
                        // node's in-edges, out-edges and flagged same-layer edges are found. A
                        // pending top or bottom border is then tied to this node with that offset
                        // subtracted.
                        double minUpper = double.MaxValue;
                        double minLower = double.MaxValue;
                        if (node.InDegree > 0)
                        {
                            for (Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
                            {
                                minUpper = Math.Min(minUpper, graph.GetEdgeLayout(edge).TargetPoint.X);
                            }
                        }
                        if (node.OutDegree > 0)
                        {
                            for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
                            {
                                minLower = Math.Min(minLower, graph.GetEdgeLayout(edge).SourcePoint.X);
                            }
                        }
                        for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
                        {
                            Edge edge = (Edge)edgeCell.Info;
                            double offset = edge.Source == node ? graph.GetEdgeLayout(edge).SourcePoint.X : graph.GetEdgeLayout(edge).TargetPoint.X;
                            IEdgeData edgeData = data.GetEdgeData(edge);
                            if (edgeData != null)
                            {
                                if (edgeData.UpperSameLayerEdge)
                                {
                                    minUpper = Math.Min(minUpper, offset);
                                }
                                else
                                {
                                    minLower = Math.Min(minLower, offset);
                                }
                            }
                        }
                        if (minLower != double.MaxValue)
                        {
                            if (bottomBorder != null)
                            {
                                // Example: a border distance of 20 and a smallest lower port
                                // offset of −15 give a minimum of 35. Offsets of 20 or more give
                                // 0.
                                AddConstraintEdge(nodeMap[bottomBorder.Index], aux, Math.Max(0d, GetDistance(graph, layer, bottomBorder, null, shifts) - minLower), 0, auxGraph, weights, minLengths);
                                // Clearing the border means only the first port node after a NodeDataType.ProxyForEdgeAtGroup
                                // node gets this constraint.
                                bottomBorder = null;
                            }
                            bottomPort = node;
                        }
                        if (minUpper != double.MaxValue)
                        {
                            if (topBorder != null)
                            {
                                AddConstraintEdge(nodeMap[topBorder.Index], aux, Math.Max(0d, GetDistance(graph, layer, topBorder, null, shifts) - minUpper), 0, auxGraph, weights, minLengths);
                                topBorder = null;
                            }
                            topPort = node;
                        }
                    }

                    if (nodeData.Type == NodeDataType.ProxyForEdgeAtGroup)
                    {
                        // A NodeDataType.ProxyForEdgeAtGroup node with degree 0 takes its side from its first same-layer edge,
                        // defaulting to top when it has none. Otherwise it counts as top when it
                        // has in-edges.
                        bool fromTop;
                        if (node.Degree == 0)
                        {
                            ListCell firstCell = nodeData.FirstSameLayerEdgeCell;
                            if (firstCell != null)
                            {
                                Edge edge = (Edge)firstCell.Info;
                                IEdgeData edgeData = layoutData.GetEdgeData(edge);
                                fromTop = edgeData.UpperSameLayerEdge;
                            }
                            else
                            {
                                fromTop = true;
                            }
                        }
                        else
                        {
                            fromTop = node.InDegree > 0;
                        }
                        if (fromTop)
                        {
                            if (topPort != null)
                            {
                                // The NodeDataType.ProxyForEdgeAtGroup node must stay right of the last top port node by that
                                // node's largest upper offset plus the spacing, and never by a
                                // negative amount.
                                double maxOffset = double.MinValue;
                                for (Edge edge = topPort.FirstInEdge; edge != null; edge = edge.NextInEdge)
                                {
                                    maxOffset = Math.Max(maxOffset, graph.GetEdgeLayout(edge).TargetPoint.X);
                                }
                                for (ListCell edgeCell = data.GetNodeData(topPort).FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
                                {
                                    Edge edge = (Edge)edgeCell.Info;
                                    double offset = edge.Source == topPort ? graph.GetEdgeLayout(edge).SourcePoint.X : graph.GetEdgeLayout(edge).TargetPoint.X;
                                    IEdgeData edgeData = data.GetEdgeData(edge);
                                    if (edgeData != null && edgeData.UpperSameLayerEdge)
                                    {
                                        maxOffset = Math.Max(maxOffset, offset);
                                    }
                                }
                                AddConstraintEdge(nodeMap[topPort.Index], aux, Math.Max(0d, maxOffset + GetDistance(graph, layer, null, node, shifts)), 0, auxGraph, weights, minLengths);
                            }
                            // Only the innermost open group is tied here, at half the spacing from
                            // its begin border. The stack is then cleared because the NodeDataType.ProxyForEdgeAtGroup node
                            // follows all of them.
                            if (openTopGroups.Count > 0)
                            {
                                Node group = (Node)openTopGroups.Get(openTopGroups.Count - 1);
                                openTopGroups.Clear();
                                Node begin = (Node)groupBeginNodes.GetValue(group);
                                AddConstraintEdge(begin, aux, GetDistance(graph, layer, null, node, shifts) * 0.5, 0, auxGraph, weights, minLengths);
                            }
                            // Successive group-edge proxies on the same side are chained at their
                            // minimum distance.
                            if (topBorder != null)
                            {
                                AddConstraintEdge(nodeMap[topBorder.Index], aux, GetDistance(graph, layer, topBorder, node, shifts), 0, auxGraph, weights, minLengths);
                            }
                            // This proxy becomes the border that the next port node on the top
                            // side is tied to.
                            topBorder = node;
                            topPort = null;
                        }
                        else
                        {
                            // The bottom side mirrors the top side, using out-edges and lower
                            // same-layer edges.
                            if (bottomPort != null)
                            {
                                double maxOffset = double.MinValue;
                                for (Edge edge = bottomPort.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
                                {
                                    maxOffset = Math.Max(maxOffset, graph.GetEdgeLayout(edge).SourcePoint.X);
                                }
                                for (ListCell edgeCell = data.GetNodeData(bottomPort).FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
                                {
                                    Edge edge = (Edge)edgeCell.Info;
                                    double offset = edge.Source == bottomPort ? graph.GetEdgeLayout(edge).SourcePoint.X : graph.GetEdgeLayout(edge).TargetPoint.X;
                                    IEdgeData edgeData = data.GetEdgeData(edge);
                                    if (edgeData != null && !edgeData.UpperSameLayerEdge)
                                    {
                                        maxOffset = Math.Max(maxOffset, offset);
                                    }
                                }
                                AddConstraintEdge(nodeMap[bottomPort.Index], aux, Math.Max(0d, maxOffset + GetDistance(graph, layer, null, node, shifts)), 0, auxGraph, weights, minLengths);
                            }
                            if (openBottomGroups.Count > 0)
                            {
                                Node group = (Node)openBottomGroups.Get(openBottomGroups.Count - 1);
                                openBottomGroups.Clear();
                                Node begin = (Node)groupBeginNodes.GetValue(group);
                                AddConstraintEdge(begin, aux, GetDistance(graph, layer, null, node, shifts) * 0.5, 0, auxGraph, weights, minLengths);
                            }
                            if (bottomBorder != null)
                            {
                                AddConstraintEdge(nodeMap[bottomBorder.Index], aux, GetDistance(graph, layer, bottomBorder, node, shifts), 0, auxGraph, weights, minLengths);
                            }
                            bottomBorder = node;
                            bottomPort = null;
                        }
                    }
                    else if (previousNode == null)
                    {
                        // The first non-NodeDataType.ProxyForEdgeAtGroup node of a layer is bounded by the left border of its
                        // first lane, or by leftBorder when it is in lane 0 or no lane. The bound
                        // is spacing plus half its width, plus the lane's left inset.
                        if (firstLane[index] > 0)
                        {
                            AddConstraintEdge(laneBorders[firstLane[index] - 1], aux, GetDistance(graph, layer, null, node, shifts) + graph.GetWidth(node) * 0.5 + laneLeft[firstLane[index]], 0, auxGraph, weights, minLengths);
                        }
                        else
                        {
                            AddConstraintEdge(leftBorder, aux, GetDistance(graph, layer, null, node, shifts) + graph.GetWidth(node) * 0.5, 0, auxGraph, weights, minLengths);
                        }
                    }
                    else
                    {
                        // When the node is in another lane than the previous one, it is tied to
                        // its lane's left border. The previous node is tied to the right border of
                        // its last lane. Both edges include the lane inset and half the node
                        // width.
                        int lane = firstLane[node.Index];
                        int previousLane = firstLane[previousNode.Index];
                        if (previousLane != lane)
                        {
                            // The guards keep lane 0 and unlaned nodes (−1) off the border array.
                            if (lane > 0 && lane <= laneBorders.Length)
                            {
                                AddConstraintEdge(laneBorders[lane - 1], aux, GetDistance(graph, layer, null, node, shifts) + laneLeft[lane] + graph.GetWidth(node) * 0.5, 0, auxGraph, weights, minLengths);
                            }
                            int previousEnd = lastLane[previousNode.Index];
                            if (previousEnd >= 0 && previousEnd < laneBorders.Length)
                            {
                                AddConstraintEdge(previousAux, laneBorders[previousEnd], GetDistance(graph, layer, previousNode, null, shifts) + laneRight[previousEnd] + graph.GetWidth(previousNode) * 0.5, 0, auxGraph, weights, minLengths);
                            }
                        }
                    }

                    if (nodeData.Type == NodeDataType.SideProxy || nodeData.Type == NodeDataType.SameLayerSideProxy)
                    {
                        owner = nodeData.AssociatedNode;
                        bool upward;
                        if (nodeData.Type == NodeDataType.SideProxy)
                        {
                            upward = node.InDegree > 0;
                        }
                        else
                        {
                            upward = data.GetEdgeData(nodeData.AssociatedEdge).UpperSameLayerEdge;
                        }
                        // NodeDataType.SideProxy and NodeDataType.SameLayerSideProxy nodes form separate upward and downward chains, each
                        // kept in order. A link gets weight 1 when both ends belong to the same
                        // owner, drawing them together.
                        if (upward)
                        {
                            // Consecutive upward proxies are chained in order. The first proxy of
                            // a chain after a placed node is tied to that node's right side
                            // instead.
                            if (upAux != null)
                            {
                                AddConstraintEdge(upAux, aux, GetDistance(graph, layer, upNode, node, shifts), upOwner == owner ? 1 : 0, auxGraph, weights, minLengths);
                            }
                            else if (previousAux != null)
                            {
                                AddConstraintEdge(previousAux, aux, graph.GetWidth(previousNode) * 0.5 + GetDistance(graph, layer, previousNode, node, shifts), previousNode == owner ? 1 : 0, auxGraph, weights, minLengths);
                            }
                            upMaxCenter = Math.Max(upMaxCenter, graph.GetCenterY(node));
                            // The up and down chains are tied only where their center y values overlap,
                            // meaning the down chain's smallest center y is not greater than this
                            // node's. The reset means one tie per overlap.
                            if (downAux != null && downOwner != owner && downMinCenter <= graph.GetCenterY(node))
                            {
                                AddConstraintEdge(downAux, aux, GetDistance(graph, layer, downNode, node, shifts), 0, auxGraph, weights, minLengths);
                                downMinCenter = double.MaxValue;
                            }
                            upOwner = owner;
                            upNode = node;
                            upData = nodeData;
                            upAux = aux;
                        }
                        else
                        {
                            if (downAux != null)
                            {
                                AddConstraintEdge(downAux, aux, GetDistance(graph, layer, downNode, node, shifts), downOwner == owner ? 1 : 0, auxGraph, weights, minLengths);
                            }
                            else if (previousAux != null)
                            {
                                AddConstraintEdge(previousAux, aux, graph.GetWidth(previousNode) * 0.5 + GetDistance(graph, layer, previousNode, node, shifts), previousNode == owner ? 1 : 0, auxGraph, weights, minLengths);
                            }
                            downMinCenter = Math.Min(downMinCenter, graph.GetCenterY(node));
                            // Mirror of the overlap tie on the upward side: a down proxy is tied
                            // after the up chain when the up chain reaches at least as low.
                            if (upAux != null && upOwner != owner && upMaxCenter >= graph.GetCenterY(node))
                            {
                                AddConstraintEdge(upAux, aux, GetDistance(graph, layer, upNode, node, shifts), 0, auxGraph, weights, minLengths);
                                upMaxCenter = double.MinValue;
                            }
                            downNode = node;
                            downAux = aux;
                            downData = nodeData;
                            downOwner = owner;
                        }
                    }
                    else if (nodeData.Type != NodeDataType.ProxyForEdgeAtGroup)
                    {
                        // A placed node closes both proxy chains. Each pending chain end is tied
                        // to it, with weight 1 when that proxy belongs to this node and is no
                        // group-edge proxy, and the chain state is reset.
                        if (downAux != null)
                        {
                            int weight = downData.Type == NodeDataType.ProxyForEdgeAtGroup || downData.AssociatedNode != node ? 0 : 1;
                            AddConstraintEdge(downAux, aux, graph.GetWidth(node) * 0.5 + GetDistance(graph, layer, downNode, node, shifts), weight, auxGraph, weights, minLengths);
                            downMinCenter = double.MaxValue;
                            downAux = null;
                            downData = null;
                            downNode = null;
                            downOwner = null;
                        }
                        if (upAux != null)
                        {
                            int weight = upData.Type == NodeDataType.ProxyForEdgeAtGroup || upData.AssociatedNode != node ? 0 : 1;
                            AddConstraintEdge(upAux, aux, graph.GetWidth(node) * 0.5 + GetDistance(graph, layer, upNode, node, shifts), weight, auxGraph, weights, minLengths);
                            upMaxCenter = double.MinValue;
                            upAux = null;
                            upData = null;
                            upNode = null;
                            upOwner = null;
                        }
                        if (previousAux != null)
                        {
                            // Example: neighbours 40 and 20 wide with a distance of 10 need
                            // centers at least 40 apart, which is 100800 in Scale units.
                            AddConstraintEdge(previousAux, aux, 0.5 * (graph.GetWidth(previousNode) + graph.GetWidth(node)) + GetDistance(graph, layer, previousNode, node, shifts), 0, auxGraph, weights, minLengths);
                        }
                        if (nodeData.Type == NormalType)
                        {
                            // Two normal nodes also get a direct edge when the previous placed
                            // node is not the last normal node.
                            if (normalAux != null && normalAux != previousAux)
                            {
                                AddConstraintEdge(normalAux, aux, 0.5 * (graph.GetWidth(normalNode) + graph.GetWidth(node)) + GetDistance(graph, layer, normalNode, node, shifts), 0, auxGraph, weights, minLengths);
                            }
                            normalAux = aux;
                            normalNode = node;
                        }
                        // At a group's end border, a begin-to-end edge carries the group's minimum
                        // width. Only the first layer that reaches it adds the edge, and
                        // groupEdges collects these edges for weighting later.
                        if (nodeData.Type == NodeDataType.GroupEnd)
                        {
                            Node group = nodeData.AssociatedNode;
                            Node begin = (Node)groupBeginNodes.GetValue(group);
                            Node end = (Node)groupEndNodes.GetValue(group);
                            if (!auxGraph.ContainsEdge(begin, end))
                            {
                                groupEdges.Add(AddConstraintEdge(begin, end, GetDistance(graph, layer, (Node)groupBeginToNode.GetValue(group), node, shifts), 0, auxGraph, weights, minLengths));
                            }
                        }
                        previousAux = aux;
                        previousNode = node;
                    }

                    // Ties the left end of a same-layer edge to its right end with weight 1. It
                    // uses the proxy on each side or, where a side has no proxy, the endpoint
                    // itself. The edge is added on each proxy visit where both aux nodes already
                    // exist.
                    if (nodeData.Type == NodeDataType.SameLayerSideProxy)
                    {
                        Edge sameLayerEdge = nodeData.AssociatedEdge;
                        if (proxyPairs.ContainsKey(sameLayerEdge))
                        {
                            ProxyPair pair = (ProxyPair)proxyPairs.GetValue(sameLayerEdge);
                            Node first = pair.First;
                            if (first == null)
                            {
                                first = layoutData.GetNodeData(sameLayerEdge.Source).Position < layoutData.GetNodeData(sameLayerEdge.Target).Position ? sameLayerEdge.Source : sameLayerEdge.Target;
                            }
                            Node second = pair.Second;
                            if (second == null)
                            {
                                second = layoutData.GetNodeData(sameLayerEdge.Source).Position > layoutData.GetNodeData(sameLayerEdge.Target).Position ? sameLayerEdge.Source : sameLayerEdge.Target;
                            }
                            Node secondAux = nodeMap[second.Index];
                            Node firstAux = nodeMap[first.Index];
                            if (secondAux != null && firstAux != null)
                            {
                                double distance = GetDistance(graph, layer, first, second, shifts) + (graph.GetWidth(first) + graph.GetWidth(second)) * 0.5;
                                AddConstraintEdge(firstAux, secondAux, distance, 1, auxGraph, weights, minLengths);
                            }
                        }
                        else
                        {
                            throw new Exception("Proxy must have a same layer edge");
                        }
                    }
                    else if (nodeData.SameLayerEdgeCount() > 0)
                    {
                        // For same-layer edges without a left proxy, the end visited earlier in
                        // the layer already has an aux node. The weight-1 edge therefore runs from
                        // that end to this node; at the first end the other end has none yet, and
                        // nothing is added.
                        for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
                        {
                            Edge edge = (Edge)edgeCell.Info;
                            if (!proxyPairs.ContainsKey(edge) || ((ProxyPair)proxyPairs.GetValue(edge)).First == null)
                            {
                                Node other = edge.Opposite(node);
                                Node nodeAux = nodeMap[node.Index];
                                Node otherAux = nodeMap[other.Index];
                                if (nodeAux != null && otherAux != null)
                                {
                                    double nodeWidth = graph.GetWidth(node);
                                    double otherWidth = graph.GetWidth(other);
                                    AddConstraintEdge(otherAux, nodeAux, GetDistance(graph, layer, other, node, shifts) + nodeWidth * 0.5 + otherWidth * 0.5, 1, auxGraph, weights, minLengths);
                                }
                            }
                        }
                    }
                }

                // After the layer walk, each side proxy whose same-layer edge leads to a
                // group-edge proxy is ordered against that group-edge proxy.
                for (INodeCursor cursor = proxies.Nodes(); cursor.Ok; cursor.Next())
                {
                    Node proxy = cursor.Node;
                    INodeData proxyData = layoutData.GetNodeData(proxy);
                    Node proxyOwner = proxyData.AssociatedNode;
                    Edge sameLayerEdge = proxyData.AssociatedEdge;
                    if (sameLayerEdge != null)
                    {
                        Node other = sameLayerEdge.Opposite(proxyOwner);
                        INodeData otherData = layoutData.GetNodeData(other);
                        INodeData ownerData = layoutData.GetNodeData(proxyOwner);
                        // A proxy whose edge leads to a NodeDataType.ProxyForEdgeAtGroup node is ordered against it by the J
                        // values of the owner and the other node.
                        if (otherData.Type == NodeDataType.ProxyForEdgeAtGroup)
                        {
                            Node otherAux = nodeMap[other.Index];
                            Node proxyAux = nodeMap[proxy.Index];
                            if (otherData.Position < ownerData.Position)
                            {
                                AddConstraintEdge(otherAux, proxyAux, GetDistance(graph, layer, other, proxy, shifts), 1, auxGraph, weights, minLengths);
                            }
                            else
                            {
                                AddConstraintEdge(proxyAux, otherAux, GetDistance(graph, layer, proxy, other, shifts), 1, auxGraph, weights, minLengths);
                            }
                        }
                    }
                }

                // The last non-NodeDataType.ProxyForEdgeAtGroup node is bounded by rightBorder and by the right border of its
                // last lane.
                if (previousNode != null)
                {
                    AddConstraintEdge(previousAux, rightBorder, GetDistance(graph, layer, previousNode, null, shifts) + graph.GetWidth(previousNode) * 0.5, 0, auxGraph, weights, minLengths);
                    int previousIndex = previousNode.Index;
                    if (lastLane[previousIndex] >= 0 && lastLane[previousIndex] < laneBorders.Length)
                    {
                        AddConstraintEdge(previousAux, laneBorders[lastLane[previousIndex]], GetDistance(graph, layer, previousNode, null, shifts) + laneRight[lastLane[previousIndex]] + graph.GetWidth(previousNode) * 0.5, 0, auxGraph, weights, minLengths);
                    }
                }
            }

            // Each graph edge gets a base weight: edgeWeight, or chainWeight between two bends, or
            // edgeWeight + 1 after a bend, when the edge is not relaxed. Edges whose ends share an
            // aux node keep 0 and get no edge node later.
            int[] edgeWeights = new int[graph.EdgeCount];
            // SortOutEdges changes the node's out-edge order in the graph, and later loops over
            // out-edges see that order.
            IComparer<object> targetComparer = new TargetPositionComparer(this);
            for (INodeCursor cursor = graph.GetNodeCursor(); cursor.Ok; cursor.Next())
            {
                Node node = cursor.Node;
                // For an odd out-degree, the out-edges are sorted by target position and the
                // middle one gets 4 × edgeWeight extra. With out-degree 3 the offsets run −1, 0,
                // 1, so the second edge gains 160 when edgeWeight is 40.
                bool oddOutDegree = (node.OutDegree & 1) == 1;
                if (oddOutDegree)
                {
                    node.SortOutEdges(targetComparer);
                }
                int offset = -node.OutDegree / 2;
                for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
                {
                    int edgeIndex = edge.Index;
                    Node sourceAux = nodeMap[edge.Source.Index];
                    Node targetAux = nodeMap[edge.Target.Index];
                    if (sourceAux != targetAux)
                    {
                        int weight = edgeWeight;
                        if (!relaxedEdges.GetBool(edge))
                        {
                            bool sourceBend = IsBend(data, edge.Source);
                            bool targetBend = IsBend(data, edge.Target);
                            if (sourceBend && targetBend)
                            {
                                weight = chainWeight;
                            }
                            else if (sourceBend)
                            {
                                weight++;
                            }
                        }
                        if (oddOutDegree && offset == 0)
                        {
                            weight += edgeWeight * 4;
                        }
                        edgeWeights[edgeIndex] = weight;
                    }
                    offset++;
                }
            }

            IComparer<object> sourceComparer = new SourcePositionComparer(this);
            for (INodeCursor cursor = graph.GetNodeCursor(); cursor.Ok; cursor.Next())
            {
                Node node = cursor.Node;
                // Same boost for the middle in-edge of an odd in-degree, after sorting by source
                // position.
                bool oddInDegree = (node.InDegree & 1) == 1;
                if (oddInDegree)
                {
                    node.SortInEdges(sourceComparer);
                    int offset = -node.InDegree / 2;
                    for (Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
                    {
                        Node sourceAux = nodeMap[edge.Source.Index];
                        Node targetAux = nodeMap[edge.Target.Index];
                        if (sourceAux != targetAux && offset == 0)
                        {
                            edgeWeights[edge.Index] += edgeWeight * 4;
                        }
                        offset++;
                    }
                }
            }

            for (IEdgeCursor cursor = graph.GetEdgeCursor(); cursor.Ok; cursor.Next())
            {
                Edge edge = cursor.Edge;
                int edgeIndex = edge.Index;
                double weight = edgeWeights[edgeIndex];
                double originalWeight = weight;
                // Fans weaken each edge by 10% per extra edge at the source's outputs and the
                // target's inputs, capped at 80%. Example: out-degree 3 and in-degree 2 give 3
                // extra edges, so 40 becomes 28.
                weight *= 1d - 0.1 * Math.Min(8, edge.Source.OutDegree + edge.Target.InDegree - 2);
                // Relaxed edges lose half their weight. With RelaxAllEdges they are further scaled
                // by the original edge's layer span divided by the number of layers minus one.
                if (relaxedEdges.GetBool(edge))
                {
                    double factor = 1d;
                    if (RelaxAllEdges)
                    {
                        Edge original = layoutData.GetEdgeData(edge).AssociatedEdge;
                        Node source;
                        Node target;
                        if (original != null)
                        {
                            source = original.Source;
                            target = original.Target;
                        }
                        else
                        {
                            source = edge.Source;
                            target = edge.Target;
                        }
                        INodeData sourceData = layoutData.GetNodeData(source);
                        INodeData targetData = layoutData.GetNodeData(target);
                        if (sourceData != null && targetData != null)
                        {
                            factor = (double)Math.Abs(targetData.Layer - sourceData.Layer) / (double)(layers.Size() - 1);
                        }
                    }
                    weight *= 0.5 * factor;
                }
                if (IsBend(layoutData, edge.Source) && weight > 0d)
                {
                    weight += 2d;
                }
                // An edge that started with weight keeps at least 1, and one that started at 0
                // stays 0. Example: 28, relaxed without RelaxAllEdges, becomes 14, plus 2 for a
                // bend source, and is stored as 16.
                edgeWeights[edgeIndex] = (int)(originalWeight > 0d ? Math.Max(1d, weight) : 0d);
            }

            // Lane-crossing edges are scaled by SwimLaneCrossingWeight and truncated, so 16 at 0.5
            // becomes 8.
            if (laneBorders != null)
            {
                for (IEdgeCursor cursor = graph.GetEdgeCursor(); cursor.Ok; cursor.Next())
                {
                    Edge edge = cursor.Edge;
                    int source = edge.Source.Index;
                    int target = edge.Target.Index;
                    bool crossesLanes = firstLane[source] >= 0 && firstLane[target] >= 0 && (firstLane[source] > lastLane[target] || firstLane[target] > lastLane[source]);
                    if (crossesLanes)
                    {
                        edgeWeights[edge.Index] = (int)(edgeWeights[edge.Index] * swimLaneCrossingWeight);
                    }
                }
            }

            // weightBoosts remembers each straightening bonus, so that maximal group compaction
            // can sum the weights without them.
            IEdgeMap weightBoosts = Maps.CreateHashedEdgeMap();
            for (int li = 0; li < layers.Size(); li++)
            {
                EdgeList layerEdges = new EdgeList();
                for (ListCell cell = layers.GetLayer(li).List.FirstCell; cell != null; cell = cell.Succ())
                {
                    Node node = (Node)cell.Info;
                    for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
                    {
                        int edgeIndex = edge.Index;
                        int weight = edgeWeights[edgeIndex];
                        if (weight > 0)
                        {
                            layerEdges.Add(edge);
                            Node sourceAux = nodeMap[edge.Source.Index];
                            Node targetAux = nodeMap[edge.Target.Index];
                            if (sourceAux != targetAux)
                            {
                                // Each edge becomes a node e with aux edges e→source and e→target,
                                // both carrying the edge's weight w. The cost w·(x_s − e) + w·(x_t
                                // − e) is least with e at its bound, which leaves w times the gap
                                // between the scaled source and target port positions plus a
                                // constant, so heavier edges pull their ports into line more
                                // strongly.
                                Node edgeNode = auxGraph.CreateNode();
                                edgeNodes[edgeIndex] = edgeNode;
                                Edge toSource = auxGraph.CreateEdge(edgeNode, sourceAux);
                                Edge toTarget = auxGraph.CreateEdge(edgeNode, targetAux);
                                weights.SetInt(toSource, weight);
                                weights.SetInt(toTarget, weight);
                                double sourceOffset = Scale * graph.GetSourcePointRel(edge).X;
                                double targetOffset = Scale * graph.GetTargetPointRel(edge).X;
                                if (sourceOffset > targetOffset)
                                {
                                    // The length is rounded to the nearest unit. Example: relative
                                    // x 10 at the source and 4 at the target give 15120 on
                                    // toTarget and 0 on toSource.
                                    int length = (int)(Math.Floor(sourceOffset - targetOffset + 0.5));
                                    minLengths.SetInt(toSource, 0);
                                    minLengths.SetInt(toTarget, length);
                                }
                                else
                                {
                                    int length = (int)(Math.Floor(targetOffset - sourceOffset + 0.5));
                                    minLengths.SetInt(toSource, length);
                                    minLengths.SetInt(toTarget, 0);
                                }
                            }
                        }
                    }
                }
                // Straightening runs only without providers. A set of non-crossing,
                // non-conflicting edges per layer gets a bonus added to both aux edges of each of
                // its edges.
                if (portGroupProvider == null && alignProvider == null && straighten)
                {
                    EdgeList straightEdges = FindStraightEdges(layerEdges, conflictEdges);
                    for (IEdgeCursor cursor = straightEdges.Edges(); cursor.Ok; cursor.Next())
                    {
                        Edge edge = cursor.Edge;
                        INodeData sourceData = layoutData.GetNodeData(edge.Source);
                        INodeData targetData = layoutData.GetNodeData(edge.Target);
                        bool specialSource = sourceData.Type != NormalType && !(targetData.Type == NodeDataType.Normal);
                        bool portEdge = sourceData.Type == NodeDataType.SourceGroupNode || targetData.Type == NodeDataType.TargetGroupNode;
                        // Bonus sizes: 100000 when the source is not a normal node, the target is
                        // not NodeDataType.Normal, and neither end is a port node (source NodeDataType.SourceGroupNode or target
                        // NodeDataType.TargetGroupNode). Otherwise 1000 with lanes and 10000 without.
                        int bonus = specialSource && !portEdge ? 100000 : laneCount > 0 ? BaseWeight : 10000;
                        // The bonus goes on both aux edges of the edge node, so the gap between
                        // the ports costs more.
                        for (IEdgeCursor auxCursor = edgeNodes[edge.Index].GetEdgeCursor(); auxCursor.Ok; auxCursor.Next())
                        {
                            Edge auxEdge = auxCursor.Edge;
                            int newWeight = weights.GetInt(auxEdge) + bonus;
                            weightBoosts.SetInt(auxEdge, bonus);
                            weights.SetInt(auxEdge, newWeight);
                        }
                    }
                }
            }
            edgeWeights = null;

            // Anchor edges use the same two-edge shape as edge nodes. Their cost is
            // fixedNodeWeight times the gap between the node's aux rank and fixedAnchor plus Scale
            // × the node's center x, which pulls each fixed node to its current x against a common
            // origin.
            if (anchorFixedNodes && hasFixedNodes)
            {
                fixedAnchor = auxGraph.CreateNode();
                int anchorWeight = fixedNodeWeight;
                for (INodeCursor cursor = graph.GetNodeCursor(); cursor.Ok; cursor.Next())
                {
                    Node node = cursor.Node;
                    if (IsFixed(graph, data, node, false))
                    {
                        Node nodeAux = nodeMap[node.Index];
                        Node anchorNode = auxGraph.CreateNode();
                        Edge toAnchor = auxGraph.CreateEdge(anchorNode, fixedAnchor);
                        Edge toNode = auxGraph.CreateEdge(anchorNode, nodeAux);
                        weights.SetInt(toAnchor, anchorWeight);
                        weights.SetInt(toNode, anchorWeight);
                        // Whichever side x falls on carries the whole length, and the other edge
                        // gets 0. For example, a center x of -1.5 gives toAnchor 3780 and toNode 0.
                        double x = Scale * graph.GetCenterX(node);
                        if (x > 0d)
                        {
                            minLengths.SetInt(toAnchor, 0);
                            minLengths.SetInt(toNode, (int)(Math.Floor(x + 0.5)));
                        }
                        else
                        {
                            minLengths.SetInt(toAnchor, (int)(Math.Floor(-x + 0.5)));
                            minLengths.SetInt(toNode, 0);
                        }
                    }
                }
            }

            // Maximal group compaction sums every aux edge's weight without straightening bonuses,
            // counting 0 as 1, and gives each group width edge twice that sum. Otherwise group
            // edges get weight 1.
            if (groupCompaction == MaximalGroupCompaction)
            {
                int total = 0;
                for (IEdgeCursor cursor = auxGraph.GetEdgeCursor(); cursor.Ok; cursor.Next())
                {
                    Edge edge = cursor.Edge;
                    int weight = weights.GetInt(edge) - weightBoosts.GetInt(edge);
                    total += weight == 0 ? 1 : weight;
                }
                for (IEdgeCursor cursor = groupEdges.Edges(); cursor.Ok; cursor.Next())
                {
                    weights.SetInt(cursor.Edge, 2 * total);
                }
            }
            else
            {
                for (IEdgeCursor cursor = groupEdges.Edges(); cursor.Ok; cursor.Next())
                {
                    weights.SetInt(cursor.Edge, 1);
                }
            }

            int maxWeight = 0;
            for (IEdgeCursor cursor = auxGraph.GetEdgeCursor(); cursor.Ok; cursor.Next())
            {
                maxWeight = Math.Max(maxWeight, weights.GetInt(cursor.Edge));
            }
            // Heavy weights are compressed. With maxWeight 100000 the divisor is 5, so 100000
            // becomes 21000 and 16000 becomes 4200, while weights below BaseWeight stay. Integer
            // division gives a divisor of 1 for maxima up to 37999, which only adds BaseWeight.
            if (maxWeight > MaximumAuxiliaryWeight)
            {
                int divisor = maxWeight / 19000;
                for (IEdgeCursor cursor = auxGraph.GetEdgeCursor(); cursor.Ok; cursor.Next())
                {
                    Edge edge = cursor.Edge;
                    int weight = weights.GetInt(edge);
                    if (weight >= BaseWeight)
                    {
                        weights.SetInt(edge, weight / divisor + BaseWeight);
                    }
                }
            }

            double scale;
            if (balanced)
            {
                int[] leftRanks = new int[auxGraph.NodeCount];
                // Each solve gets whatever remains of maximumDuration since startTime.
                long remaining = maximumDuration - LangSupport.GetFixedTimeMillis() + startTime;
                RankAssignments.Simplex(auxGraph, Maps.CreateIndexNodeMap(leftRanks), (IDataProvider)weights, (IDataProvider)minLengths, remaining);
                // Fixed nodes are moved to their exact x in the left solution before the mirrored
                // solve.
                if (fixedAnchor != null)
                {
                    int shift = -leftRanks[fixedAnchor.Index];
                    ShiftFixedNodes(graph, layers, data, shift, leftRanks, nodeMap);
                }
                int[] rightRanks = new int[auxGraph.NodeCount];
                // The second solve runs on the aux graph after every edge has been reversed.
                // Its ranks are negated at 1658 and added to leftRanks, so each x is (left + right
                // + offset) × 1/5040, the mean of the two solutions in Scale units.
                for (IEdgeCursor cursor = auxGraph.GetEdgeCursor(); cursor.Ok; cursor.Next())
                {
                    auxGraph.ReverseEdge(cursor.Edge);
                }
                // edgeNodes is null for edges that got no edge node (zero weight or a shared aux
                // node), and those are skipped. Each edge node's two edges are reversed once more
                // and swap their minimum lengths.
                for (int i = 0; i < edgeNodes.Length; i++)
                {
                    Node edgeNode = edgeNodes[i];
                    if (edgeNode != null)
                    {
                        Edge first = edgeNode.FirstInEdge;
                        Edge second = first.NextInEdge;
                        auxGraph.ReverseEdge(first);
                        auxGraph.ReverseEdge(second);
                        int firstLength = minLengths.GetInt(first);
                        int secondLength = minLengths.GetInt(second);
                        minLengths.SetInt(first, secondLength);
                        minLengths.SetInt(second, firstLength);
                    }
                }
                remaining = maximumDuration - LangSupport.GetFixedTimeMillis() + startTime;
                RankAssignments.Simplex(auxGraph, Maps.CreateIndexNodeMap(rightRanks), (IDataProvider)weights, (IDataProvider)minLengths, remaining);
                for (int i = 0; i < rightRanks.Length; i++)
                {
                    // Negating turns the mirrored solution back into ranks that grow to the right.
                    rightRanks[i] = -rightRanks[i];
                }
                if (fixedAnchor != null)
                {
                    int shift = -rightRanks[fixedAnchor.Index];
                    ShiftFixedNodes(graph, layers, data, shift, rightRanks, nodeMap);
                }
                int offset;
                if (fixedAnchor != null)
                {
                    // With fixed nodes the anchor is the origin, so fixed nodes keep their x.
                    offset = -(leftRanks[fixedAnchor.Index] + rightRanks[fixedAnchor.Index]);
                }
                else
                {
                    // Without fixed nodes, the origin is the tightest bound that leftBorder's
                    // edges (its out-edges before the reversal) set in both solutions together.
                    int minLeft = int.MaxValue;
                    int minRight = int.MaxValue;
                    if (leftBorder.InDegree > 0)
                    {
                        for (Edge edge = leftBorder.FirstInEdge; edge != null; edge = edge.NextInEdge)
                        {
                            int source = edge.Source.Index;
                            int length = minLengths.GetInt(edge);
                            minLeft = Math.Min(minLeft, leftRanks[source] - length);
                            minRight = Math.Min(minRight, rightRanks[source] - length);
                        }
                        offset = -(minLeft + minRight);
                    }
                    else
                    {
                        offset = 0;
                    }
                }
                // 1/(2 × Scale): it turns the sum of two solutions in Scale units into their mean
                // in coordinates.
                scale = 0.0001984126984126984;
                for (INodeCursor cursor = graph.GetNodeCursor(); cursor.Ok; cursor.Next())
                {
                    Node node = cursor.Node;
                    int auxIndex = nodeMap[node.Index].Index;
                    if (fixedAnchor == null || !IsFixed(graph, data, node, false))
                    {
                        // Subtracting the recorded shift puts the aligned port, not the center, at
                        // the solved x. When an anchor exists, fixed nodes keep their x.
                        graph.SetCenter(node, (leftRanks[auxIndex] + rightRanks[auxIndex] + offset) * scale - shifts.GetDouble(node), graph.GetCenterY(node));
                    }
                }
                // Lane bounds come from the border ranks. Lane 0 starts its left inset before
                // leftBorder, lane i ends at border i and the next lane starts there, and the last
                // lane ends at rightBorder plus the right inset already held in laneRight.
                if (laneBorders != null)
                {
                    laneLeft[0] = (leftRanks[leftBorder.Index] + rightRanks[leftBorder.Index] + offset) * scale - laneLeft[0];
                    for (int i = 0; i < laneBorders.Length; i++)
                    {
                        int borderIndex = laneBorders[i].Index;
                        laneRight[i] = (leftRanks[borderIndex] + rightRanks[borderIndex] + offset) * scale;
                        if (i > 0)
                        {
                            laneLeft[i] = laneRight[i - 1];
                        }
                    }
                    if (laneBorders.Length > 0)
                    {
                        laneLeft[laneBorders.Length] = laneRight[laneBorders.Length - 1];
                    }
                    laneRight[laneBorders.Length] += (leftRanks[rightBorder.Index] + rightRanks[rightBorder.Index] + offset) * scale;
                }
            }
            else
            {
                int[] ranks = new int[auxGraph.NodeCount];
                long remaining = maximumDuration - LangSupport.GetFixedTimeMillis() + startTime;
                RankAssignments.Simplex(auxGraph, Maps.CreateIndexNodeMap(ranks), (IDataProvider)weights, (IDataProvider)minLengths, remaining);
                // 1/Scale, which undoes the scaling of a single solution.
                scale = 0.0003968253968253968;
                int offset;
                if (fixedAnchor != null)
                {
                    offset = -ranks[fixedAnchor.Index];
                    ShiftFixedNodes(graph, layers, data, offset, ranks, nodeMap);
                }
                else
                {
                    int minRank = int.MaxValue;
                    if (leftBorder.OutDegree > 0)
                    {
                        for (Edge edge = leftBorder.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
                        {
                            int target = edge.Target.Index;
                            int length = minLengths.GetInt(edge);
                            minRank = Math.Min(minRank, ranks[target] - length);
                        }
                        // Example: leftBorder edges to ranks 7560 and 10080 with lengths 2520 and
                        // 5040 both give 5040, so an offset of −5040 puts leftBorder's tightest
                        // bound at x 0.
                        offset = -minRank;
                    }
                    else
                    {
                        offset = 0;
                    }
                }
                for (INodeCursor cursor = graph.GetNodeCursor(); cursor.Ok; cursor.Next())
                {
                    Node node = cursor.Node;
                    if (fixedAnchor == null || !IsFixed(graph, data, node, false))
                    {
                        Node nodeAux = nodeMap[node.Index];
                        int rank = ranks[nodeAux.Index];
                        graph.SetCenter(node, (offset + rank) * scale - shifts.GetDouble(node), graph.GetCenterY(node));
                    }
                }
                // Port optimization handles node sides in ascending degree. On each side, ports
                // snap straight toward their opposite ends where there is room.
                if (PortOptimization)
                {
                    YList sides = new YList();
                    for (INodeCursor cursor = graph.GetNodeCursor(); cursor.Ok; cursor.Next())
                    {
                        Node node = cursor.Node;
                        if (layoutData.GetNodeData(node).Type == NormalType)
                        {
                            sides.Add(new NodeSide(node, false, node.InDegree));
                            sides.Add(new NodeSide(node, true, node.OutDegree));
                        }
                    }
                    sides.Sort(new DegreeComparer());
                    for (ICursor cursor = sides.Cursor(); cursor.Ok; cursor.Next())
                    {
                        NodeSide side = (NodeSide)cursor.Current;
                        DistributeNodePorts(side.Node, graph, layoutData, 0.5, side.Outgoing);
                    }
                }
                if (laneBorders != null)
                {
                    // Same lane bound computation as in the balanced branch, with a single
                    // solution.
                    laneLeft[0] = (ranks[leftBorder.Index] + offset) * scale - laneLeft[0];
                    for (int i = 0; i < laneBorders.Length; i++)
                    {
                        int borderIndex = laneBorders[i].Index;
                        laneRight[i] = (ranks[borderIndex] + offset) * scale;
                        if (i > 0)
                        {
                            laneLeft[i] = laneRight[i - 1];
                        }
                    }
                    if (laneBorders.Length > 0)
                    {
                        laneLeft[laneBorders.Length] = laneRight[laneBorders.Length - 1];
                    }
                    laneRight[laneBorders.Length] += (ranks[rightBorder.Index] + offset) * scale;
                }
            }

            // Writes each lane's final left position and width to every lane descriptor found in
            // the layers.
            if (laneBorders != null)
            {
                for (int li = 0; li < layers.Size(); li++)
                {
                    for (ListCell cell = layers.GetLayer(li).List.FirstCell; cell != null; cell = cell.Succ())
                    {
                        Node node = (Node)cell.Info;
                        SwimlaneDescriptor lane = layoutData.GetNodeData(node).SwimLaneDescriptor;
                        if (lane != null)
                        {
                            int laneIndex = lane.ComputedLaneIndex;
                            lane.SetComputedLanePosition(laneLeft[laneIndex]);
                            lane.SetComputedLaneWidth(laneRight[laneIndex] - laneLeft[laneIndex]);
                        }
                    }
                }
            }
            // Removes the abort handler copied to the aux graph and drops the references that are
            // valid only during this call.
            AbortHandler.RemoveFromGraph(auxGraph);
            layoutData = null;
            distanceCalculator = null;
        }

        /// <summary>
        /// Stores each node's index within its layer in node data that implements INodeDataWriter.
        /// Other node data are skipped.
        /// </summary>
        internal virtual void AssignGroupPositions(ILayers layers)
        {
            for (int i = 0; i < layers.Size(); i++)
            {
                ILayer layer = layers.GetLayer(i);
                int position = 0;
                for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ(), position++)
                {
                    Node node = (Node)cell.Info;
                    INodeData nodeData = layoutData.GetNodeData(node);
                    INodeDataWriter groupData = (object)nodeData as INodeDataWriter;
                    if (groupData != null)
                    {
                        groupData.SetIndex(position);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a conflict graph over the layer's non-conflict edges. Edges sharing a non-normal
        /// source or target conflict, and crossing edges conflict. The edges returned are the nodes
        /// reported by IndependentSets.GetIndependentSet.
        /// </summary>
        private EdgeList FindStraightEdges(EdgeList edges, IDataProvider conflicts)
        {
            Graph conflictGraph = new Graph();
            HashSet seenSources = new HashSet();
            NodeList sources = new NodeList();
            HashSet seenTargets = new HashSet();
            NodeList targets = new NodeList();
            IEdgeMap edgeToNode = Maps.CreateHashedEdgeMap();
            INodeMap nodeToEdge = Maps.CreateHashedNodeMap();
            for (IEdgeCursor cursor = edges.Edges(); cursor.Ok; cursor.Next())
            {
                Edge edge = cursor.Edge;
                // Conflict edges get no conflict-graph node and are never returned.
                if (conflicts.GetBool(edge))
                {
                    continue;
                }
                if (seenSources.Add(edge.Source))
                {
                    sources.Add(edge.Source);
                }
                if (seenTargets.Add(edge.Target))
                {
                    targets.Add(edge.Target);
                }
                Node conflictNode = conflictGraph.CreateNode();
                edgeToNode.Set(edge, conflictNode);
                nodeToEdge.Set(conflictNode, edge);
            }

            for (INodeCursor cursor = sources.Nodes(); cursor.Ok; cursor.Next())
            {
                Node source = cursor.Node;
                INodeData sourceData = layoutData.GetNodeData(source);
                // Normal nodes may keep several straight edges. Only for other sources does each
                // pair of out-edges conflict.
                if (sourceData.Type == NormalType)
                {
                    continue;
                }
                Edge[] outEdges = new EdgeList(source.GetOutEdgeCursor()).ToEdgeArray();
                for (int i = 0; i < outEdges.Length; i++)
                {
                    if (conflicts.GetBool(outEdges[i]))
                    {
                        continue;
                    }
                    Node first = (Node)edgeToNode.Get(outEdges[i]);
                    for (int j = i + 1; j < outEdges.Length; j++)
                    {
                        if (conflicts.GetBool(outEdges[j]))
                        {
                            continue;
                        }
                        Node second = (Node)edgeToNode.Get(outEdges[j]);
                        // GetEdgeTo prevents a second conflict edge when the same pair was joined
                        // before.
                        if (first.GetEdgeTo(second) == null)
                        {
                            conflictGraph.CreateEdge(first, second);
                        }
                    }
                }
            }

            for (INodeCursor cursor = targets.Nodes(); cursor.Ok; cursor.Next())
            {
                Node target = cursor.Node;
                INodeData targetData = layoutData.GetNodeData(target);
                if (targetData.Type == NormalType)
                {
                    continue;
                }
                Edge[] inEdges = new EdgeList(target.GetInEdgeCursor()).ToEdgeArray();
                for (int i = 0; i < inEdges.Length; i++)
                {
                    if (conflicts.GetBool(inEdges[i]))
                    {
                        continue;
                    }
                    Node first = (Node)edgeToNode.Get(inEdges[i]);
                    for (int j = i + 1; j < inEdges.Length; j++)
                    {
                        if (conflicts.GetBool(inEdges[j]))
                        {
                            continue;
                        }
                        Node second = (Node)edgeToNode.Get(inEdges[j]);
                        if (first.GetEdgeTo(second) == null)
                        {
                            conflictGraph.CreateEdge(first, second);
                        }
                    }
                }
            }

            Edge[] allEdges = edges.ToEdgeArray();
            for (int i = 0; i < allEdges.Length; i++)
            {
                Edge first = allEdges[i];
                if (conflicts.GetBool(first))
                {
                    continue;
                }
                Node firstNode = (Node)edgeToNode.Get(first);
                for (int j = i + 1; j < allEdges.Length; j++)
                {
                    Edge second = allEdges[j];
                    if (conflicts.GetBool(second))
                    {
                        continue;
                    }
                    // EdgesCross treats edges sharing a source or a target as not crossing. Those
                    // conflicts come only from the two loops above, and only at non-normal ends.
                    if (!EdgesCross(first, second, layoutData))
                    {
                        continue;
                    }
                    Node secondNode = (Node)edgeToNode.Get(second);
                    conflictGraph.CreateEdge(firstNode, secondNode);
                }
            }

            EdgeList result = new EdgeList();
            NodeList independent = IndependentSets.GetIndependentSet(conflictGraph);
            for (INodeCursor cursor = independent.Nodes(); cursor.Ok; cursor.Next())
            {
                Edge edge = (Edge)nodeToEdge.Get(cursor.Node);
                INodeData sourceData = layoutData.GetNodeData(edge.Source);
                INodeData targetData = layoutData.GetNodeData(edge.Target);
                // In balanced mode, edges touching a port node (source NodeDataType.SourceGroupNode or target NodeDataType.TargetGroupNode) are
                // dropped from the result.
                if (!Balanced || (sourceData.Type != NodeDataType.SourceGroupNode && targetData.Type != NodeDataType.TargetGroupNode))
                {
                    result.Add(edge);
                }
            }
            return result;
        }

        /// <summary>
        /// Requires both edges to leave the same layer and to enter the same layer, and throws
        /// otherwise. Returns true only when the source order is strictly opposite to the target
        /// order, so shared endpoints never count. Example: sources at 1 and 3 with targets at 4
        /// and 2 cross.
        /// </summary>
        private static bool EdgesCross(Edge first, Edge second, ILayoutDataProvider data)
        {
            INodeData firstSource = data.GetNodeData(first.Source);
            INodeData secondSource = data.GetNodeData(second.Source);
            INodeData firstTarget = data.GetNodeData(first.Target);
            INodeData secondTarget = data.GetNodeData(second.Target);
            if (firstSource.Layer != secondSource.Layer || firstTarget.Layer != secondTarget.Layer)
            {
                throw new Exception("wrong input");
            }
            if (firstSource.Position < secondSource.Position && firstTarget.Position > secondTarget.Position)
            {
                return true;
            }
            if (firstSource.Position <= secondSource.Position)
            {
                return false;
            }
            return firstTarget.Position < secondTarget.Position;
        }

        /// <summary>
        /// Moves solved ranks layer by layer so every fixed node lands exactly on its current x (center x
        /// times Scale, minus the offset). Free nodes between fixed ones are shifted or stretched
        /// so their order is kept. It does nothing unless handleFixedNodes is set.
        /// </summary>
        private void ShiftFixedNodes(LayoutGraph graph, ILayers layers, ILayoutDataProvider data, int offset, int[] ranks, Node[] nodeMap)
        {
            if (!handleFixedNodes)
            {
                return;
            }
            for (int i = 0; i < layers.Size(); i++)
            {
                ILayer layer = layers.GetLayer(i);
                Node[] nodes = layer.List.ToNodeArray();
                // Nodes are visited in solved rank order, so a free node's neighbours in the array
                // are its neighbours in x.
                ArrayUtilities.SortArrayWithComparer(nodes, new RankComparer(nodeMap, ranks));
                int lastFixed = -1;
                int lastShift = 0;
                for (int j = 0; j < nodes.Length; j++)
                {
                    Node node = nodes[j];
                    if (!IsFixed(graph, data, node, false))
                    {
                        continue;
                    }
                    // shift is how far the fixed node's rank must move for offset + rank to equal
                    // its scaled center x, rounded to the nearest unit.
                    int shift = (int)(Math.Floor(graph.GetCenterX(node) * Scale + 0.5)) - (offset + ranks[nodeMap[node.Index].Index]);
                    if (shift != 0 || lastShift != 0)
                    {
                        if (lastFixed == -1)
                        {
                            // Before the first fixed node, only a leftward shift carries the
                            // earlier nodes along, which keeps them to its left.
                            if (shift < 0)
                            {
                                for (int k = 0; k < j; k++)
                                {
                                    ranks[nodeMap[nodes[k].Index].Index] += shift;
                                }
                            }
                        }
                        else
                        {
                            int difference = shift - lastShift;
                            if (difference >= 0)
                            {
                                // When the shift grows, and the previous fixed node moved right,
                                // the free nodes between them move by lastShift plus half the
                                // difference. Example: lastShift 100 and shift 300 move them by
                                // 200.
                                if (lastShift > 0)
                                {
                                    int middleShift = lastShift + difference / 2;
                                    for (int k = lastFixed + 1; k < j; k++)
                                    {
                                        ranks[nodeMap[nodes[k].Index].Index] += middleShift;
                                    }
                                }
                            }
                            else
                            {
                                // When the shift shrinks, the free nodes are mapped linearly from
                                // the old interval onto the new one. Example: old start 1000 with
                                // lastShift 200 and end 3000 with shift −400 give the interval
                                // 1200 to 2600, and a node at 2000 (ratio 0.5) lands at 1900.
                                int start = ranks[nodeMap[nodes[lastFixed].Index].Index] - lastShift;
                                int end = ranks[nodeMap[node.Index].Index];
                                for (int k = lastFixed + 1; k < j; k++)
                                {
                                    int nodeIndex = nodes[k].Index;
                                    double ratio = (double)(ranks[nodeMap[nodeIndex].Index] - start) / (double)(end - start);
                                    ranks[nodeMap[nodeIndex].Index] = start + lastShift + (int)(Math.Floor(ratio * (end + shift - (start + lastShift)) + 0.5));
                                }
                            }
                        }
                        ranks[nodeMap[node.Index].Index] += shift;
                    }
                    lastShift = shift;
                    lastFixed = j;
                }
                // After the last fixed node, only a rightward shift carries the remaining nodes
                // along.
                if (lastShift > 0 && lastFixed != -1)
                {
                    for (int k = lastFixed + 1; k < nodes.Length; k++)
                    {
                        ranks[nodeMap[nodes[k].Index].Index] += lastShift;
                    }
                }
            }
        }

        /// <summary>
        /// Double-weight overload: rounds the weight to the nearest int, so 0.4 becomes 0 and 0.5
        /// becomes 1.
        /// </summary>
        private void AddConstraintEdge(Node from, Node to, double minLength, double weight, Graph auxGraph, IEdgeMap weights, IEdgeMap minLengths)
        {
            AddConstraintEdge(from, to, minLength, (int)(Math.Floor(weight + 0.5)), auxGraph, weights, minLengths);
        }

        /// <summary>
        /// Adds an aux edge from→to with the given weight. Its minimum length is Scale × minLength
        /// rounded up, for example 6300 for 2.5. Lengths of 0 or less become 0, which still keeps
        /// to at or right of from.
        /// </summary>
        private Edge AddConstraintEdge(Node from, Node to, double minLength, int weight, Graph auxGraph, IEdgeMap weights, IEdgeMap minLengths)
        {
            Edge edge = auxGraph.CreateEdge(from, to);
            weights.SetInt(edge, weight);
            if (minLength > 0d)
            {
                int length = (int)(Math.Ceiling(Scale * minLength));
                minLengths.SetInt(edge, length);
            }
            else
            {
                minLengths.SetInt(edge, 0);
            }
            return edge;
        }

        /// <summary>
        /// Minimum aux distance corrected for port shifts. A final center is the aux x minus the
        /// node's shift, so keeping centers d apart needs aux positions d − shift(left) +
        /// shift(right) apart.
        /// </summary>
        private double GetDistance(LayoutGraph graph, ILayer layer, Node left, Node right, INodeMap shifts)
        {
            return GetMinimumDistance(graph, layer, left, right) - shifts.GetDouble(left) + shifts.GetDouble(right);
        }

        /// <summary>
        /// Returns 0 between two fixed nodes when fixed nodes are handled, so their own x decides.
        /// Otherwise it returns the distance calculator's value, where a null left or right stands
        /// for a border, or 0 without a calculator.
        /// </summary>
        protected virtual double GetMinimumDistance(LayoutGraph graph, ILayer layer, Node left, Node right)
        {
            if (handleFixedNodes && left != null && right != null && IsFixed(graph, layoutData, left, false) && IsFixed(graph, layoutData, right, false))
            {
                return 0d;
            }
            if (distanceCalculator == null)
            {
                return 0d;
            }
            return distanceCalculator.GetMinDistance(graph, layer, layoutData, left, right);
        }

        /// <summary>
        /// NodeDataType.PortShiftType nodes always have a shift. WideType nodes have one only when wider
        /// than 1.
        /// </summary>
        private static bool HasPortShift(Node node, LayoutGraph graph, ILayoutDataProvider data)
        {
            NodeDataType type = data.GetNodeData(node).Type;
            if (type == PortShiftType)
            {
                return true;
            }
            if (type == WideType)
            {
                return graph.GetWidth(node) > 1d;
            }
            return false;
        }

        private static bool IsGroupingNode(Node node, ILayoutDataProvider data)
        {
            return data.GetNodeData(node).Type == NodeDataType.Normal;
        }

        /// <summary>
        /// For NodeDataType.Normal ends, the aligned edge's end is moved to the recorded shift and the other ends
        /// are spread evenly towards the node's side. Nothing changes when the edge has no free
        /// ports.
        /// </summary>
        private void AdjustEdgeGroup(Edge edge, LayoutGraph graph, ILayoutDataProvider data, double spacing, bool useMaximum, INodeMap shifts)
        {
            IEdgeData edgeData = data.GetEdgeData(edge);
            if (!HasFreePorts(edgeData, false))
            {
                return;
            }
            if (IsGroupingNode(edge.Source, data))
            {
                double shift = shifts.GetDouble(edge.Source);
                YList ends = CollectOutEnds(edge.Source, data, graph);
                YList before = new YList();
                YList after = new YList();
                bool found = false;
                for (ICursor cursor = ends.Cursor(); cursor.Ok; cursor.Next())
                {
                    EdgeEnd end = (EdgeEnd)cursor.Current;
                    if (end.Refers(edge))
                    {
                        found = true;
                        end.LocalOffset = new YPoint(shift, end.LocalOffset.Y);
                    }
                    else if (found)
                    {
                        after.Add(end);
                    }
                    else
                    {
                        before.Add(end);
                    }
                }
                // Example: half width 20, shift 5, spacing 0.5, two ends before and one after,
                // with useMaximum. Both counts are 2, so the steps are 25/2.5 = 10 and 15/2.5 = 6,
                // putting the ends before at −5 and −15 and the end after at 11.
                double halfWidth = graph.GetWidth(edge.Source) / 2d;
                int beforeCount = useMaximum ? Math.Max(before.Count, after.Count) : before.Count;
                double beforeStep = Math.Max(0d, (halfWidth + shift) / (beforeCount + spacing));
                double position = shift;
                // Reversed so that the ends nearest the aligned one are placed first, closest to
                // it.
                before.Reverse();
                for (ICursor cursor = before.Cursor(); cursor.Ok; cursor.Next())
                {
                    EdgeEnd end = (EdgeEnd)cursor.Current;
                    position -= beforeStep;
                    end.LocalOffset = new YPoint(position, end.LocalOffset.Y);
                }
                int afterCount = useMaximum ? Math.Max(before.Count, after.Count) : after.Count;
                double afterStep = Math.Max(0d, (halfWidth - shift) / (afterCount + spacing));
                position = shift;
                for (ICursor cursor = after.Cursor(); cursor.Ok; cursor.Next())
                {
                    EdgeEnd end = (EdgeEnd)cursor.Current;
                    position += afterStep;
                    end.LocalOffset = new YPoint(position, end.LocalOffset.Y);
                }
            }
            // The target side repeats this for in-edge ends and writes opposite offsets, since the
            // target is the far end of an in-edge.
            if (!IsGroupingNode(edge.Target, data))
            {
                return;
            }
            double targetShift = shifts.GetDouble(edge.Target);
            YList targetEnds = CollectInEnds(edge.Target, data, graph);
            EdgeList targetBefore = new EdgeList();
            EdgeList targetAfter = new EdgeList();
            bool targetFound = false;
            for (ICursor cursor = targetEnds.Cursor(); cursor.Ok; cursor.Next())
            {
                EdgeEnd end = (EdgeEnd)cursor.Current;
                if (end.Refers(edge))
                {
                    targetFound = true;
                    end.OppositeOffset = new YPoint(targetShift, end.OppositeOffset.Y);
                }
                else if (targetFound)
                {
                    targetAfter.Add(end);
                }
                else
                {
                    targetBefore.Add(end);
                }
            }
            double targetHalfWidth = graph.GetWidth(edge.Target) / 2d;
            int targetBeforeCount = useMaximum ? Math.Max(targetBefore.Count, targetAfter.Count) : targetBefore.Count;
            double targetBeforeStep = Math.Max(0d, (targetHalfWidth + targetShift) / (targetBeforeCount + spacing));
            double targetPosition = targetShift;
            targetBefore.Reverse();
            for (ICursor cursor = targetBefore.Cursor(); cursor.Ok; cursor.Next())
            {
                EdgeEnd end = (EdgeEnd)cursor.Current;
                targetPosition -= targetBeforeStep;
                end.OppositeOffset = new YPoint(targetPosition, end.OppositeOffset.Y);
            }
            int targetAfterCount = useMaximum ? Math.Max(targetBefore.Count, targetAfter.Count) : targetAfter.Count;
            double targetAfterStep = Math.Max(0d, (targetHalfWidth - targetShift) / (targetAfterCount + spacing));
            targetPosition = targetShift;
            for (ICursor cursor = targetAfter.Cursor(); cursor.Ok; cursor.Next())
            {
                EdgeEnd end = (EdgeEnd)cursor.Current;
                targetPosition += targetAfterStep;
                end.OppositeOffset = new YPoint(targetPosition, end.OppositeOffset.Y);
            }
        }

        /// <summary>
        /// Snaps the ports of one node side. Walking the ends by x, an end becomes an anchor when
        /// its port can move and its opposite end lies right of the last anchor, with
        /// MinimumPortDistance of room for each pending port before it and each remaining port
        /// after it. The anchor's port takes the opposite end's x, which makes the segment
        /// vertical, and the ends skipped before it form its group for DistributeEnds.
        /// </summary>
        private void DistributeNodePorts(Node node, LayoutGraph graph, ILayoutDataProvider data, double spacing, bool outgoing)
        {
            double left = graph.GetX(node);
            double right = left + graph.GetWidth(node);
            if (outgoing)
            {
                YList ends = CollectOutEnds(node, data, graph);
                YList anchors = new YList();
                double lastX = left;
                YList groups = new YList();
                YList group = new YList();
                int remaining = ends.Count;
                for (ICursor cursor = ends.Cursor(); cursor.Ok; cursor.Next())
                {
                    EdgeEnd end = (EdgeEnd)cursor.Current;
                    remaining--;
                    double x = end.OppositePoint.X;
                    // Example: a node from 0 to 40, the last anchor at 0, an empty pending group
                    // and two ends left after this one. An opposite x of 10 qualifies, since 10 >
                    // 3 and 30 > 9.
                    if (CanMove(end, graph, true) && x > lastX
                        && x - lastX > MinimumPortDistance * (group.Count + 1)
                        && right - x > MinimumPortDistance * (remaining + 1))
                    {
                        lastX = end.OppositePoint.X;
                        end.LocalPoint = new YPoint(lastX, end.LocalPoint.Y);
                        anchors.Add(end);
                        groups.Add(group);
                        group = new YList();
                    }
                    else
                    {
                        group.Add(end);
                    }
                }
                // Without an anchor nothing is moved.
                if (anchors.IsEmpty())
                {
                    return;
                }
                groups.Add(group);
                DistributeEnds((EdgeEnd[])anchors.ToArray(new EdgeEnd[anchors.Count]), groups, graph, true, spacing, false);
                return;
            }
            // The incoming side mirrors the outgoing one with local and opposite points exchanged.
            YList inEnds = CollectInEnds(node, data, graph);
            YList inAnchors = new YList();
            double lastInX = left;
            YList inGroups = new YList();
            YList inGroup = new EdgeList();
            int inRemaining = inEnds.Count;
            for (ICursor cursor = inEnds.Cursor(); cursor.Ok; cursor.Next())
            {
                EdgeEnd end = (EdgeEnd)cursor.Current;
                inRemaining--;
                double x = end.LocalPoint.X;
                if (CanMove(end, graph, false) && x > lastInX
                    && x - lastInX > MinimumPortDistance * (inGroup.Count + 1)
                    && right - x > MinimumPortDistance * (inRemaining + 1))
                {
                    lastInX = end.LocalPoint.X;
                    end.OppositePoint = new YPoint(lastInX, end.OppositePoint.Y);
                    inAnchors.Add(end);
                    inGroups.Add(inGroup);
                    inGroup = new YList();
                }
                else
                {
                    inGroup.Add(end);
                }
            }
            if (inAnchors.IsEmpty())
            {
                return;
            }
            inGroups.Add(inGroup);
            DistributeEnds((EdgeEnd[])inAnchors.ToArray(new EdgeEnd[inAnchors.Count]), inGroups, graph, false, spacing, false);
        }

        /// <summary>
        /// A port may move only with no constraint, or with a weak one on the expected side (south
        /// at the local end, north at the opposite end). The other end's x must also lie strictly
        /// inside the node whose port moves.
        /// </summary>
        private static bool CanMove(EdgeEnd end, LayoutGraph graph, bool local)
        {
            if (local)
            {
                YRectangle box = graph.GetBoundingBox(end.LocalNode);
                double x = end.OppositePoint.X;
                PortConstraint constraint = end.LocalConstraint;
                if (constraint != null && (constraint.Strong || !constraint.AtSouth))
                {
                    return false;
                }
                if (!(x > box.X))
                {
                    return false;
                }
                return x < box.X + box.Width;
            }
            YRectangle oppositeBox = graph.GetBoundingBox(end.OppositeNode);
            double localX = end.LocalPoint.X;
            PortConstraint oppositeConstraint = end.OppositeConstraint;
            if (oppositeConstraint != null && (oppositeConstraint.Strong || !oppositeConstraint.AtNorth))
            {
                return false;
            }
            if (!(localX > oppositeBox.X))
            {
                return false;
            }
            return localX < oppositeBox.X + oppositeBox.Width;
        }

        /// <summary>
        /// Spreads each group evenly in the gap left of its anchor, stepping from the anchor
        /// leftward. The first gap starts at the node's left edge and divides by size + spacing,
        /// later gaps divide by size + 1, and the group after the last anchor spreads toward the
        /// right edge. With uniform, every group uses the largest group size.
        /// </summary>
        private void DistributeEnds(EdgeEnd[] anchors, YList groups, LayoutGraph graph, bool outgoing, double spacing, bool uniform)
        {
            if (anchors == null || anchors.Length == 0)
            {
                return;
            }
            int maxGroupSize = 0;
            if (uniform)
            {
                for (ICursor cursor = groups.Cursor(); cursor.Ok; cursor.Next())
                {
                    YList group = (YList)cursor.Current;
                    maxGroupSize = Math.Max(maxGroupSize, group.Count);
                }
            }
            ICursor groupCursor = groups.Cursor();
            double lastX = outgoing ? graph.GetX(anchors[0].LocalNode) : graph.GetX(anchors[0].OppositeNode);
            for (int i = 0; i < anchors.Length; i++)
            {
                EdgeEnd anchor = anchors[i];
                double anchorX = outgoing ? anchor.LocalPoint.X : anchor.OppositePoint.X;
                YList group = (YList)groupCursor.Current;
                if (!group.IsEmpty())
                {
                    int size = uniform ? maxGroupSize : group.Count;
                    double divisor = i == 0 ? size + spacing : size + 1;
                    // Example: left edge 0, first anchor at 30, two ends and spacing 0.5 give a
                    // step of 12 and ends at 18 and 6. A later two-end group between 30 and 60
                    // gets a step of 10 and ends at 50 and 40.
                    double step = (anchorX - lastX) / divisor;
                    group.Reverse();
                    double x = anchorX;
                    for (ICursor cursor = group.Cursor(); cursor.Ok; cursor.Next())
                    {
                        EdgeEnd end = (EdgeEnd)cursor.Current;
                        x -= step;
                        if (outgoing)
                        {
                            end.LocalPoint = new YPoint(x, end.LocalPoint.Y);
                        }
                        else
                        {
                            end.OppositePoint = new YPoint(x, end.OppositePoint.Y);
                        }
                    }
                }
                lastX = anchorX;
                groupCursor.Next();
            }
            YList lastGroup = (YList)groupCursor.Current;
            if (lastGroup.IsEmpty())
            {
                return;
            }
            EdgeEnd lastAnchor = anchors[anchors.Length - 1];
            double rightX = outgoing
                ? graph.GetX(lastAnchor.LocalNode) + graph.GetWidth(lastAnchor.LocalNode)
                : graph.GetX(lastAnchor.OppositeNode) + graph.GetWidth(lastAnchor.OppositeNode);
            int lastSize = uniform ? maxGroupSize : lastGroup.Count;
            // Example: last anchor at 60, right edge at 100, one end and spacing 0.5 give a step
            // of 40/1.5 ≈ 26.7.
            double lastStep = (rightX - lastX) / (lastSize + spacing);
            double position = lastX;
            for (ICursor cursor = lastGroup.Cursor(); cursor.Ok; cursor.Next())
            {
                EdgeEnd end = (EdgeEnd)cursor.Current;
                position += lastStep;
                if (outgoing)
                {
                    end.LocalPoint = new YPoint(position, end.LocalPoint.Y);
                }
                else
                {
                    end.OppositePoint = new YPoint(position, end.OppositePoint.Y);
                }
            }
        }

        /// <summary>
        /// Ports are free when each constraint present is on the south side at the source and the
        /// north side at the target, and weak unless allowStrong. A missing constraint counts as
        /// free.
        /// </summary>
        private static bool HasFreePorts(IEdgeData edgeData, bool allowStrong)
        {
            PortConstraint sourceConstraint = edgeData.SourcePortConstraint;
            if (sourceConstraint != null)
            {
                if (sourceConstraint.Strong && !allowStrong)
                {
                    return false;
                }
                if (!sourceConstraint.AtSouth)
                {
                    return false;
                }
            }
            PortConstraint targetConstraint = edgeData.TargetPortConstraint;
            if (targetConstraint == null)
            {
                return true;
            }
            if (targetConstraint.Strong && !allowStrong)
            {
                return false;
            }
            return targetConstraint.AtNorth;
        }

        /// <summary>
        /// Out-edges without a strong source constraint, plus same-layer edges constrained to PortSide.South
        /// at this node, sorted by local point x. Same-layer edges ending here are added reversed,
        /// so this node is the local end.
        /// </summary>
        private YList CollectOutEnds(Node node, ILayoutDataProvider data, LayoutGraph graph)
        {
            YList ends = new YList();
            for (IEdgeCursor cursor = node.GetOutEdgeCursor(); cursor.Ok; cursor.Next())
            {
                Edge edge = cursor.Edge;
                IEdgeData edgeData = data.GetEdgeData(edge);
                if (edgeData.SourcePortConstraint == null || !edgeData.SourcePortConstraint.Strong)
                {
                    ends.Add(new EdgeEnd(edge, graph, data, false));
                }
            }
            INodeData nodeData = data.GetNodeData(node);
            if (nodeData.SameLayerEdgeCount() > 0)
            {
                for (ListCell cell = nodeData.FirstSameLayerEdgeCell; cell != null; cell = cell.Succ())
                {
                    Edge edge = (Edge)cell.Info;
                    IEdgeData edgeData = data.GetEdgeData(edge);
                    if (edge.Source == node && edgeData.SourcePortConstraint != null && !edgeData.SourcePortConstraint.Strong && edgeData.SourcePortConstraint.Side == PortSide.South)
                    {
                        ends.Add(new EdgeEnd(edge, graph, data, false));
                    }
                    else if (edge.Target == node && edgeData.TargetPortConstraint != null && !edgeData.TargetPortConstraint.Strong && edgeData.TargetPortConstraint.Side == PortSide.South)
                    {
                        ends.Add(new EdgeEnd(edge, graph, data, true));
                    }
                }
            }
            ends.Sort(new LocalPointComparer());
            return ends;
        }

        /// <summary>
        /// Mirror of CollectOutEnds using PortSide.North, sorted by opposite point, which is this node's end
        /// for ordinary in-edges.
        /// </summary>
        private YList CollectInEnds(Node node, ILayoutDataProvider data, LayoutGraph graph)
        {
            YList ends = new EdgeList();
            for (IEdgeCursor cursor = node.GetInEdgeCursor(); cursor.Ok; cursor.Next())
            {
                Edge edge = cursor.Edge;
                IEdgeData edgeData = data.GetEdgeData(edge);
                if (edgeData.TargetPortConstraint == null || !edgeData.TargetPortConstraint.Strong)
                {
                    ends.Add(new EdgeEnd(edge, graph, data, false));
                }
            }
            INodeData nodeData = data.GetNodeData(node);
            if (nodeData.SameLayerEdgeCount() > 0)
            {
                for (ListCell cell = nodeData.FirstSameLayerEdgeCell; cell != null; cell = cell.Succ())
                {
                    Edge edge = (Edge)cell.Info;
                    IEdgeData edgeData = data.GetEdgeData(edge);
                    if (edge.Target == node && edgeData.TargetPortConstraint != null && !edgeData.TargetPortConstraint.Strong && edgeData.TargetPortConstraint.Side == PortSide.North)
                    {
                        ends.Add(new EdgeEnd(edge, graph, data, false));
                    }
                    else if (edge.Source == node && edgeData.SourcePortConstraint != null && !edgeData.SourcePortConstraint.Strong && edgeData.SourcePortConstraint.Side == PortSide.North)
                    {
                        ends.Add(new EdgeEnd(edge, graph, data, true));
                    }
                }
            }
            ends.Sort(new OppositePointComparer());
            return ends;
        }

        /// <summary>
        /// For each pair of adjacent layers, collects as segments the in-edges that have a positive
        /// alignment weight and free ports (strong constraints allowed). SelectNonCrossing then
        /// marks a non-crossing subset as aligned, and every other in-edge stays unaligned.
        /// </summary>
        private void MarkWeightedEdges(LayoutGraph graph, ILayers layers, ILayoutDataProvider data, IEdgeMap alignedEdges, IDataProvider alignProvider)
        {
            int[] positions = new int[graph.NodeCount];
            int layerCount = layers.Size();
            int position = 0;
            // The first layer's positions are needed as source positions for the second layer.
            for (INodeCursor cursor = layers.GetLayer(0).List.Nodes(); cursor.Ok; cursor.Next())
            {
                positions[cursor.Node.Index] = position++;
            }
            for (int i = 1; i < layerCount; i++)
            {
                YList segments = new YList();
                position = 0;
                for (INodeCursor cursor = layers.GetLayer(i).List.Nodes(); cursor.Ok; cursor.Next())
                {
                    Node node = cursor.Node;
                    positions[node.Index] = position++;
                    for (IEdgeCursor edgeCursor = node.GetInEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
                    {
                        Edge edge = edgeCursor.Edge;
                        IEdgeData edgeData = data.GetEdgeData(edge);
                        alignedEdges.SetBool(edge, false);
                        double weight = GetAlignmentWeight(graph, edge, data, alignProvider);
                        if (weight > 0d && HasFreePorts(edgeData, true))
                        {
                            Segment segment = new Segment(positions[edge.Source.Index], positions[edge.Target.Index], edge, weight);
                            segments.Add(segment);
                        }
                    }
                }
                SelectNonCrossing(segments, alignedEdges);
            }
        }

        /// <summary>
        /// Reads the StraightEdgesDpKey value of the original edge this edge belongs to, and adds 1
        /// when the align provider maps the target to this edge's source. Example: a value of 3 on
        /// an aligned edge gives 4. Without that key, an aligned edge gives 1 and every other edge
        /// 0.
        /// </summary>
        private int GetAlignmentWeight(LayoutGraph graph, Edge edge, ILayoutDataProvider data, IDataProvider alignProvider)
        {
            IEdgeData edgeData = data.GetEdgeData(edge);
            Edge original = edgeData.AssociatedEdge != null ? edgeData.AssociatedEdge : edge;
            IDataProvider portGroupProvider = graph.GetDataProvider(StraightEdgesDpKey);
            bool aligned = alignProvider != null && alignProvider.Get(edge.Target) == (object)edge.Source;
            if (portGroupProvider != null)
            {
                return portGroupProvider.GetInt(original) + (aligned ? 1 : 0);
            }
            if (aligned)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Greedy selection: the heaviest segment wins, with ties going to the smallest K.Degree. Its
        /// conflict neighbours are removed, and this repeats until no segment is left.
        /// </summary>
        private void SelectNonCrossing(YList segments, IEdgeMap selected)
        {
            Graph conflictGraph = new Graph();
            INodeMap nodeToSegment = Maps.CreateHashedNodeMap();
            for (ICursor cursor = segments.Cursor(); cursor.Ok; cursor.Next())
            {
                Segment segment = (Segment)cursor.Current;
                segment.ConflictNode = conflictGraph.CreateNode();
                nodeToSegment.Set(segment.ConflictNode, segment);
            }
            YList sorted = new YList(segments);
            sorted.Sort(new TargetOrderComparer());
            // Each segment is compared only with segments whose target position is at most its
            // own. A crossing pair with different targets is therefore found once, from the
            // right-hand segment, and ContainsEdge stops a second edge when targets are equal.
            for (ICursor cursor = segments.Cursor(); cursor.Ok; cursor.Next())
            {
                Segment segment = (Segment)cursor.Current;
                for (ICursor otherCursor = sorted.Cursor(); otherCursor.Ok; otherCursor.Next())
                {
                    Segment other = (Segment)otherCursor.Current;
                    if (other == segment)
                    {
                        continue;
                    }
                    if (other.TargetPosition > segment.TargetPosition)
                    {
                        break;
                    }
                    if (!SegmentsCross(segment, other))
                    {
                        continue;
                    }
                    if (conflictGraph.ContainsEdge(other.ConflictNode, segment.ConflictNode))
                    {
                        continue;
                    }
                    conflictGraph.CreateEdge(segment.ConflictNode, other.ConflictNode);
                }
            }
            sorted.Sort(new WeightDescendingComparer());
            Segment best = PickBestSegment(sorted);
            while (best != null)
            {
                selected.SetBool(best.Edge, true);
                // Neighbours of the chosen segment lose their conflict node and are skipped from
                // then on.
                for (INodeCursor cursor = best.ConflictNode.GetNeighborCursor(); cursor.Ok; cursor.Next())
                {
                    Node neighbor = cursor.Node;
                    Segment conflicting = (Segment)nodeToSegment.Get(neighbor);
                    conflictGraph.RemoveNode(conflicting.ConflictNode);
                    conflicting.ConflictNode = null;
                }
                conflictGraph.RemoveNode(best.ConflictNode);
                best = PickBestSegment(sorted);
            }
        }

        /// <summary>
        /// segments is sorted by falling weight, and the scan stops at the first live segment
        /// lighter than the best. So only segments tied with the heaviest live weight compete, and
        /// the one with the fewest remaining conflicts wins. Example: live weights 5, 5, 3 with
        /// degrees 2, 1, 0 pick the second, and the 3 is never reached.
        /// </summary>
        private Segment PickBestSegment(YList segments)
        {
            double bestWeight = double.MinValue;
            int bestDegree = int.MaxValue;
            ListCell bestCell = null;
            for (ListCell cell = segments.FirstCell; cell != null; cell = cell.Succ())
            {
                Segment segment = (Segment)cell.Info;
                if (segment.ConflictNode == null)
                {
                    continue;
                }
                if (!(segment.Weight >= bestWeight))
                {
                    break;
                }
                if (segment.ConflictNode.Degree >= bestDegree)
                {
                    continue;
                }
                bestWeight = segment.Weight;
                bestDegree = segment.ConflictNode.Degree;
                bestCell = cell;
            }
            if (bestCell != null)
            {
                return (Segment)segments.RemoveCell(bestCell);
            }
            return null;
        }

        /// <summary>
        /// Unlike EdgesCross, segments sharing a source or target position count as crossing, so at
        /// most one aligned edge leaves or enters each position.
        /// </summary>
        private static bool SegmentsCross(Segment first, Segment second)
        {
            if (first.SourcePosition == second.SourcePosition || first.TargetPosition == second.TargetPosition)
            {
                return true;
            }
            if (first.SourcePosition < second.SourcePosition)
            {
                return first.TargetPosition > second.TargetPosition;
            }
            return first.TargetPosition < second.TargetPosition;
        }

        /// <summary>
        /// Orders edges by their targets' Position in layout data. It reads placer.layoutData,
        /// which is set only during AssignSequenceCoordinates.
        /// </summary>
        private sealed class TargetPositionComparer : IComparer<object>
        {
            private readonly SimplexNodePlacer placer;

            public TargetPositionComparer(SimplexNodePlacer placer)
            {
                this.placer = placer;
            }

            public int Compare(object o1, object o2)
            {
                return Comparers.CompareInts(placer.layoutData.GetNodeData(((Edge)o1).Target).Position, placer.layoutData.GetNodeData(((Edge)o2).Target).Position);
            }
        }

        /// <summary>
        /// Same as TargetPositionComparer, but for the edges' sources.
        /// </summary>
        private sealed class SourcePositionComparer : IComparer<object>
        {
            private readonly SimplexNodePlacer placer;

            public SourcePositionComparer(SimplexNodePlacer placer)
            {
                this.placer = placer;
            }

            public int Compare(object o1, object o2)
            {
                return Comparers.CompareInts(placer.layoutData.GetNodeData(((Edge)o1).Source).Position, placer.layoutData.GetNodeData(((Edge)o2).Source).Position);
            }
        }

        /// <summary>
        /// Ascending degree, so low-degree node sides get their ports distributed first.
        /// </summary>
        private sealed class DegreeComparer : IComparer<object>
        {
            public DegreeComparer()
            {
            }

            public int Compare(object o1, object o2)
            {
                return Comparers.CompareInts(((NodeSide)o1).Degree, ((NodeSide)o2).Degree);
            }
        }

        /// <summary>
        /// One side of a node for port optimization. Outgoing selects out-edges, and Degree is the
        /// count used for ordering.
        /// </summary>
        private class NodeSide
        {
            internal Node Node;
            internal bool Outgoing;
            internal int Degree;

            internal NodeSide(Node node, bool outgoing, int degree)
            {
                Node = node;
                Outgoing = outgoing;
                Degree = degree;
            }
        }

        /// <summary>
        /// Orders graph nodes by the rank of their aux node. Nodes sharing an aux node compare
        /// equal.
        /// </summary>
        private sealed class RankComparer : IComparer<object>
        {
            private readonly Node[] nodeMap;
            private readonly int[] ranks;

            public RankComparer(Node[] nodeMap, int[] ranks)
            {
                this.nodeMap = nodeMap;
                this.ranks = ranks;
            }

            public int Compare(object o1, object o2)
            {
                Node first = nodeMap[((Node)o1).Index];
                Node second = nodeMap[((Node)o2).Index];
                return Comparers.CompareInts(ranks[first.Index], ranks[second.Index]);
            }
        }

        /// <summary>
        /// An edge seen from one of its nodes. reversed swaps the roles, so that a same-layer edge
        /// ending at the node can be handled like one leaving it; LocalNode, LocalPoint and
        /// LocalOffset then refer to the target end.
        /// </summary>
        private class EdgeEnd
        {
            private Edge edge;
            private PortConstraint localConstraint;
            private PortConstraint oppositeConstraint;
            private LayoutGraph graph;
            private bool reversed;

            internal EdgeEnd(Edge edge, LayoutGraph graph, ILayoutDataProvider data, bool reversed)
            {
                this.edge = edge;
                this.graph = graph;
                IEdgeData edgeData = data.GetEdgeData(edge);
                localConstraint = reversed ? edgeData.TargetPortConstraint : edgeData.SourcePortConstraint;
                oppositeConstraint = reversed ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint;
                this.reversed = reversed;
            }

            public virtual Node LocalNode
            {
                get { return reversed ? edge.Target : edge.Source; }
            }

            public virtual Node OppositeNode
            {
                get { return reversed ? edge.Source : edge.Target; }
            }

            public virtual PortConstraint LocalConstraint
            {
                get { return localConstraint; }
            }

            public virtual PortConstraint OppositeConstraint
            {
                get { return oppositeConstraint; }
            }

            public virtual Edge Edge
            {
                get { return edge; }
            }

            public virtual bool Refers(Edge other)
            {
                return edge.Equals(other);
            }

            /// <summary>
            /// Absolute port position at the local end. The setter writes it back into the graph's
            /// edge layout.
            /// </summary>
            public virtual YPoint LocalPoint
            {
                get { return reversed ? graph.GetTargetPointAbs(edge) : graph.GetSourcePointAbs(edge); }
                set
                {
                    if (reversed)
                    {
                        graph.SetTargetPointAbs(edge, value);
                        return;
                    }
                    graph.SetSourcePointAbs(edge, value);
                }
            }

            public virtual YPoint OppositePoint
            {
                get { return reversed ? graph.GetSourcePointAbs(edge) : graph.GetTargetPointAbs(edge); }
                set
                {
                    if (reversed)
                    {
                        graph.SetSourcePointAbs(edge, value);
                        return;
                    }
                    graph.SetTargetPointAbs(edge, value);
                }
            }

            public virtual YPoint LocalOffset
            {
                get { return reversed ? graph.GetTargetPointRel(edge) : graph.GetSourcePointRel(edge); }
                set
                {
                    if (reversed)
                    {
                        graph.SetTargetPointRel(edge, value);
                        return;
                    }
                    graph.SetSourcePointRel(edge, value);
                }
            }

            public virtual YPoint OppositeOffset
            {
                get { return reversed ? graph.GetSourcePointRel(edge) : graph.GetTargetPointRel(edge); }
                set
                {
                    if (reversed)
                    {
                        graph.SetSourcePointRel(edge, value);
                        return;
                    }
                    graph.SetTargetPointRel(edge, value);
                }
            }
        }

        private sealed class LocalPointComparer : IComparer<object>
        {
            public LocalPointComparer()
            {
            }

            public int Compare(object o1, object o2)
            {
                EdgeEnd first = (EdgeEnd)o1;
                EdgeEnd second = (EdgeEnd)o2;
                return Comparers.Compare(first.LocalPoint.X, second.LocalPoint.X);
            }
        }

        private sealed class OppositePointComparer : IComparer<object>
        {
            public OppositePointComparer()
            {
            }

            public int Compare(object o1, object o2)
            {
                EdgeEnd first = (EdgeEnd)o1;
                EdgeEnd second = (EdgeEnd)o2;
                return Comparers.Compare(first.OppositePoint.X, second.OppositePoint.X);
            }
        }

        /// <summary>
        /// A candidate aligned edge between two adjacent layers. ConflictNode is its node in the
        /// conflict graph, and it is set to null once a conflicting segment has been chosen.
        /// </summary>
        internal class Segment
        {
            internal int SourcePosition;
            internal int TargetPosition;
            internal double Weight;
            internal EdgeList Edges;
            internal Edge Edge;
            internal Node ConflictNode;

            internal Segment(int sourcePosition, int targetPosition, Edge edge, double weight)
            {
                SourcePosition = sourcePosition;
                TargetPosition = targetPosition;
                Edges = new EdgeList();
                Edge = edge;
                Weight = weight;
            }
        }

        private class TargetOrderComparer : IComparer<object>
        {
            public TargetOrderComparer()
            {
            }

            public virtual int Compare(object o1, object o2)
            {
                Segment first = (Segment)o1;
                Segment second = (Segment)o2;
                return Comparers.CompareInts(first.TargetPosition, second.TargetPosition);
            }
        }

        /// <summary>
        /// Sorts by falling weight, the order PickBestSegment relies on.
        /// </summary>
        private class WeightDescendingComparer : IComparer<object>
        {
            public WeightDescendingComparer()
            {
            }

            public virtual int Compare(object o1, object o2)
            {
                Segment first = (Segment)o1;
                Segment second = (Segment)o2;
                return Comparers.Compare(second.Weight, first.Weight);
            }
        }

        /// <summary>
        /// The two side proxies of one same-layer edge, with First on the left endpoint's side.
        /// Each may be set only once, and a second set throws.
        /// </summary>
        private class ProxyPair
        {
            private Node first;
            private Node second;

            public ProxyPair()
            {
            }

            public virtual Node First
            {
                get { return first; }
                set
                {
                    if (first == null)
                    {
                        first = value;
                        return;
                    }
                    throw new Exception("Proxy already set!");
                }
            }

            public virtual Node Second
            {
                get { return second; }
                set
                {
                    if (second == null)
                    {
                        second = value;
                        return;
                    }
                    throw new Exception("Proxy already set!");
                }
            }
        }
    }
}
