using System;
using System.Collections;
using A;

namespace zaldaNia.Layout.Hierarchic.Incremental
{
    /// <summary>
    /// Node placer that assigns the layer coordinates and computes the coordinates
    /// within the layers by solving a weighted constraint graph.
    /// </summary>
    public class SimplexNodePlacer : NAE
    {
        /// <summary>
        /// Each pending end needs this much room around an anchor in DistributeNodePorts.
        /// </summary>
        private const double MinimumPortDistance = 3d;
        private const int MaximumAuxiliaryWeight = 20000;
        private const int BaseWeight = 1000;
        /// <summary>
        /// Coordinates are multiplied by 2520 and rounded to integers for the solver. For example,
        /// 0.5 becomes 1260.
        /// </summary>
        private const int Scale = 2520;

        private static readonly GRE NormalType = default(GRE);
        private static readonly GRE WideType = (GRE)1;
        private static readonly GRE PortShiftType = (GRE)4;
        private static readonly GRE GroupBorderType = (GRE)12;
        private static readonly GRE GroupBorderEndType = (GRE)13;
        private static readonly BKE MaximalGroupCompaction = (BKE)1;

        private XTE distanceCalculator;
        private GVE layoutData;
        private bool balanced;
        private double minimumLayerHeight;
        private double swimLaneCrossingWeight;
        private BKE groupCompaction;
        private bool labelCompaction;
        private bool nodeCompaction;
        private bool relaxAllEdges;
        private bool portOptimization;
        private int laneProxyWeight = 800;
        /// <summary>
        /// Bend-to-bend weight without lanes. laneProxyWeight replaces it when lanes exist.
        /// </summary>
        private int proxyWeight = 16000;
        /// <summary>
        /// Weight of both anchor edges per fixed node, pulling it to its current x.
        /// </summary>
        private int fixedNodeWeight = 32000;
        private int edgeWeight = 40;
        /// <summary>
        /// Multiplied by each lane's spacing weight on the lane border chain.
        /// </summary>
        private int swimLaneWeight = 16000;
        private double defaultAlignment = 0.5;
        private bool anchorFixedNodes = true;
        private bool fixedNodesInLayers = true;
        private bool handleFixedNodes = true;
        private long maximumDuration = long.MaxValue;
        private bool edgeStraightening = true;

        public SimplexNodePlacer()
        {
        }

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

        public virtual bool NodeCompaction
        {
            get { return nodeCompaction; }
            set { nodeCompaction = value; }
        }

        public virtual bool PortOptimization
        {
            get { return portOptimization; }
            set { portOptimization = value; }
        }

        public virtual BKE GroupCompactionStrategy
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

        /// <summary>
        /// Must lie in [0, 1], or ArgumentException is thrown. The field starts at 0, which gives
        /// lane-crossing edges weight 0 at 1484.
        /// </summary>
        public virtual double SwimLaneCrossingWeight
        {
            get { return swimLaneCrossingWeight; }
            set
            {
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

        public virtual bool RelaxAllEdges
        {
            get { return relaxAllEdges; }
            set { relaxAllEdges = value; }
        }

        /// <summary>
        /// A node with zero width and type GRE.P.
        /// </summary>
        private static bool IsBend(GVE data, KSE node)
        {
            return ((FZE)(object)node.H).SN(node) == 0d && data.T(node).SE == GRE.P;
        }

        private static bool IsGroupBorder(GVE data, KSE node)
        {
            GRE type = data.T(node).SE;
            return type == GroupBorderType || type == GroupBorderEndType;
        }

        /// <summary>
        /// For each layer, this marks in-edges that would cross an inner segment, meaning a node
        /// with one in-edge whose source and itself are both bends. Marked edges are later relaxed,
        /// so inner segments can stay straight.
        /// </summary>
        private void MarkType1Conflicts(WVE layers, GVE data, XBE marked, int[] positions)
        {
            int layerCount = layers.V();
            for (int i = 1; i < layerCount; i++)
            {
                int lastBound = -1;
                int start = 0;
                int current = 0;
                QEE startCell = layers.R(i).Q.LE;
                for (QEE cell = startCell; cell != null; cell = cell.T())
                {
                    KSE node = (KSE)cell.K;
                    KSE source = null;
                    bool innerSegment = false;
                    if (node.FE == 1)
                    {
                        source = node.IE.O;
                        if (IsBend(data, source) && IsBend(data, node))
                        {
                            innerSegment = true;
                        }
                    }
                    // At each inner segment, and at the end of the layer, all nodes since the last
                    // check are scanned. Sources outside [lastBound, bound] are marked. At the end
                    // of the layer, bound is the previous layer's size, so only the lower limit
                    // applies.
                    if (current == layers.R(i).Q.Count - 1 || innerSegment)
                    {
                        // For example, with an inner segment source at position 3 and lastBound 1,
                        // in-edges from positions 0 or 4+ into the scanned nodes are marked.
                        int bound = innerSegment ? positions[source.U] : layers.R(i - 1).Q.Count;
                        while (start <= current)
                        {
                            KSE startNode = (KSE)startCell.K;
                            for (ABE edge = startNode.IE; edge != null; edge = edge.CE)
                            {
                                int position = positions[edge.O.U];
                                if (position < lastBound || position > bound)
                                {
                                    marked.U(edge, true);
                                }
                            }
                            startCell = startCell.T();
                            start++;
                        }
                        lastBound = Math.Max(lastBound, bound);
                    }
                    current++;
                }
            }
        }

        /// <summary>
        /// Checks every pair of in-edges per layer and marks both edges of each crossing pair. All
        /// edges must come from the previous layer, or EdgesCross throws.
        /// </summary>
        private void MarkCrossingEdges(WVE layers, GVE data, XBE marked)
        {
            int layerCount = layers.V();
            for (int i = 1; i < layerCount; i++)
            {
                UBE inEdges = new UBE();
                XVE layer = layers.R(i);
                for (REE cursor = layer.Q.OS(); cursor.O; cursor.G())
                {
                    KSE node = cursor.RE;
                    inEdges.D((JU)node.DE());
                }
                ABE[] edges = inEdges.YS();
                for (int j = 0; j < edges.Length; j++)
                {
                    ABE first = edges[j];
                    for (int k = j + 1; k < edges.Length; k++)
                    {
                        ABE second = edges[k];
                        if (EdgesCross(first, second, data))
                        {
                            marked.U(first, true);
                            marked.U(second, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same scan as MarkType1Conflicts, but a single-in-edge group border node counts as the
        /// segment, and hits are also recorded in conflicts.
        /// </summary>
        private void MarkGroupBorderConflicts(WVE layers, GVE data, XBE marked, XBE conflicts, int[] positions)
        {
            int layerCount = layers.V();
            for (int i = 1; i < layerCount; i++)
            {
                int lastBound = -1;
                int start = 0;
                int current = 0;
                QEE startCell = layers.R(i).Q.LE;
                for (QEE cell = startCell; cell != null; cell = cell.T())
                {
                    KSE node = (KSE)cell.K;
                    data.T(node);
                    KSE source = null;
                    bool innerSegment = false;
                    if (node.FE == 1)
                    {
                        source = node.IE.O;
                        if (IsGroupBorder(data, node))
                        {
                            innerSegment = true;
                        }
                    }
                    if (current == layers.R(i).Q.Count - 1 || innerSegment)
                    {
                        int bound = innerSegment ? positions[source.U] : layers.R(i - 1).Q.Count;
                        while (start <= current)
                        {
                            KSE startNode = (KSE)startCell.K;
                            for (ABE edge = startNode.IE; edge != null; edge = edge.CE)
                            {
                                int position = positions[edge.O.U];
                                if (position < lastBound || position > bound)
                                {
                                    marked.U(edge, true);
                                    conflicts.U(edge, true);
                                }
                            }
                            startCell = startCell.T();
                            start++;
                        }
                        lastBound = Math.Max(lastBound, bound);
                    }
                    current++;
                }
            }
        }

        /// <summary>
        /// The fixed-node path is used only when FixedNodesInLayers is set and some node is fixed
        /// for layers.
        /// </summary>
        public virtual void AssignLayerCoordinates(FZE graph, GVE data, WVE layers)
        {
            if (fixedNodesInLayers)
            {
                bool found = false;
                for (REE cursor = graph.IS(); cursor.O; cursor.G())
                {
                    if (IsFixed(graph, data, cursor.RE, true))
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
        /// The top extension is added before placing and the bottom extension after, because
        /// GetBottomExtension reads the positions PlaceLayerNodes has just written.
        /// </summary>
        private void AssignSimpleLayerCoordinates(WVE layers, FZE graph, GVE data)
        {
            double y = 0d;
            for (int i = 0; i < layers.V(); i++)
            {
                XVE layer = layers.R(i);
                double height = GetMinimumLayerHeight(graph, data, layer);
                height = Math.Max(height, GetLayerHeight(graph, (MBE)layer.Q, data));
                y += GetTopExtension(graph, data, i, (MBE)layer.Q, height, y);
                PlaceLayerNodes(graph, data, i, (MBE)layer.Q, height, y);
                y += height;
                y += GetBottomExtension(graph, (MBE)layer.Q, y);
            }
        }

        /// <summary>
        /// 0 unless both nodes have in-edges. Otherwise it is the larger D of their first in-edges'
        /// info, with missing info counting as 0.
        /// </summary>
        internal static double GetInEdgeDistance(KSE first, KSE second, GVE data)
        {
            if (first.FE == 0 || second.FE == 0)
            {
                return 0d;
            }
            JRE firstInfo = data.L(first.IE).Z;
            double distance = firstInfo == null ? 0d : firstInfo.D;
            JRE secondInfo = data.L(second.IE).Z;
            if (secondInfo == null)
            {
                return distance;
            }
            return Math.Max(distance, secondInfo.D);
        }

        private static double GetNodePairDistance(KSE first, KSE second, GVE data)
        {
            FZE graph = (FZE)(object)first.H;
            if (graph != null)
            {
                return graph.CN(first) + graph.CN(second) + GetInEdgeDistance(first, second, data);
            }
            return 0d;
        }

        private double GetLayerHeight(FZE graph, MBE nodes, GVE data)
        {
            double height = 0d;
            KSE previous = null;
            for (QEE cell = nodes.LE; cell != null; cell = cell.T())
            {
                KSE node = (KSE)cell.K;
                height = Math.Max(height, graph.CN(node));
                // Two adjacent labels are stacked under compaction, so the layer must fit both
                // heights plus their in-edge distance.
                if (labelCompaction && WTS.P(previous) && WTS.P(node))
                {
                    height = Math.Max(height, GetNodePairDistance(previous, node, data));
                }
                previous = node;
            }
            return height;
        }

        private static bool IsFollowedByLabelNode(QEE cell)
        {
            if (cell.T() == null)
            {
                return false;
            }
            KSE next = (KSE)cell.T().K;
            return WTS.P(next);
        }

        private void PlaceLayerNodes(FZE graph, GVE data, int layerIndex, MBE nodes, double height, double y)
        {
            // Runs of label nodes under labelCompaction alternate between top (0) and bottom (1)
            // alignment so adjacent labels sit above each other. For example, three in a row get
            // 0, 1, 0.
            double lastAlignment = 0.5;
            for (QEE cell = nodes.LE; cell != null; cell = cell.T())
            {
                KSE node = (KSE)cell.K;
                double nodeHeight = graph.CN((KSE)cell.K);
                double alignment = GetAlignment(graph, data, node, layerIndex, height);
                if (!labelCompaction || !WTS.P(node))
                {
                    lastAlignment = 0.5;
                }
                else
                {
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
                // Alignment 0 is top and 1 is bottom. For example, layer height 40, node 10 and
                // alignment 0.5 give top = y + 15.
                double top = y + alignment * (height - nodeHeight);
                graph.LN(node, graph.YC(node), top + nodeHeight * 0.5);
            }
        }

        private double GetTopExtension(FZE graph, GVE data, int layerIndex, MBE nodes, double height, double y)
        {
            double extension = 0d;
            for (QEE cell = nodes.LE; cell != null; cell = cell.T())
            {
                KSE node = (KSE)cell.K;
                CJE insets = CJE.Z(graph, node);
                if (insets.L > 0d)
                {
                    double alignment = GetAlignment(graph, data, node, layerIndex, height);
                    // This is the part of the top inset not covered by the node's own offset in
                    // the layer. For example, inset 10, alignment 1, height 40 and node 30 give 0.
                    double nodeExtension = insets.L - alignment * (height - graph.CN(node));
                    extension = Math.Max(extension, nodeExtension);
                }
            }
            return extension;
        }

        private double GetBottomExtension(FZE graph, MBE nodes, double y)
        {
            double extension = 0d;
            for (QEE cell = nodes.LE; cell != null; cell = cell.T())
            {
                KSE node = (KSE)cell.K;
                CJE insets = CJE.Z(graph, node);
                if (insets.R > 0d)
                {
                    double bottom = graph.BN(node) + graph.CN(node);
                    extension = Math.Max(extension, bottom + insets.R - y);
                }
            }
            return extension;
        }

        /// <summary>
        /// Fixed nodes keep their centre. Nodes lower than 1 are placed at the fixed centre, which
        /// is the mean of the current and next fixed node's OC, or the current one's after the last
        /// fixed node. Other nodes are aligned in the layer.
        /// </summary>
        private void PlaceLayerNodesAroundFixed(FZE graph, GVE data, int layerIndex, KSE fixedNode, MBE nodes, double height, double y)
        {
            double fixedCenter = graph.OC(fixedNode);
            QEE fixedCell = nodes.LE;
            while (fixedCell != null && !fixedCell.K.Equals(fixedNode))
            {
                fixedCell = fixedCell.T();
            }
            for (QEE cell = nodes.LE; cell != null; cell = cell.T())
            {
                if (cell == fixedCell)
                {
                    QEE previousFixed = cell;
                    fixedCell = fixedCell.T();
                    while (fixedCell != null && !IsFixed(graph, data, (KSE)fixedCell.K, true))
                    {
                        fixedCell = fixedCell.T();
                    }
                    if (fixedCell != null)
                    {
                        fixedCenter = 0.5 * (graph.OC((KSE)fixedCell.K) + graph.OC((KSE)previousFixed.K));
                    }
                    else
                    {
                        fixedCenter = graph.OC((KSE)previousFixed.K);
                    }
                }
                KSE node = (KSE)cell.K;
                if (IsFixed(graph, data, node, true))
                {
                    graph.LN(node, graph.YC(node), graph.OC(node));
                }
                else
                {
                    double nodeHeight = graph.CN((KSE)cell.K);
                    double alignment = GetAlignment(graph, data, node, layerIndex, height);
                    double top = nodeHeight < 1d ? fixedCenter : y + alignment * (height - nodeHeight);
                    graph.LN(node, graph.YC(node), top + nodeHeight * 0.5);
                }
            }
        }

        /// <summary>
        /// Layers holding fixed nodes are pinned to the fixed nodes' vertical span. Layers in
        /// between share the free space evenly, layers before the first pinned layer use a gap of
        /// 20, and layers after the last pinned layer are stacked with 20.
        /// </summary>
        private void AssignLayerCoordinatesWithFixedNodes(WVE layers, FZE graph, GVE data)
        {
            int layerCount = layers.V();
            KSE[] fixedNodes = new KSE[layerCount];
            double[] layerY = new double[layerCount];
            double[] heights = new double[layerCount];
            double[] topExtensions = new double[layerCount];
            double[] bottomExtensions = new double[layerCount];
            double spacing = 20d;
            int lastFixedLayer = -1;
            for (int i = 0; i < layers.V(); i++)
            {
                XVE layer = layers.R(i);
                heights[i] = Math.Max(GetMinimumLayerHeight(graph, data, layer), GetLayerHeight(graph, (MBE)layer.Q, data));
                // Layers with nonzero M are never pinned and keep zero insets.
                if (layer.M != 0)
                {
                    continue;
                }
                double top = double.MaxValue;
                double bottom = double.MinValue;
                for (REE cursor = layer.Q.OS(); cursor.O; cursor.G())
                {
                    KSE node = cursor.RE;
                    CJE insets = CJE.Z(graph, node);
                    topExtensions[i] = Math.Max(topExtensions[i], insets.L);
                    bottomExtensions[i] = Math.Max(bottomExtensions[i], insets.R);
                    if (IsFixed(graph, data, node, true))
                    {
                        if (fixedNodes[i] == null)
                        {
                            fixedNodes[i] = node;
                        }
                        top = Math.Min(top, graph.BN(node));
                        bottom = Math.Max(bottom, graph.BN(node) + graph.CN(node));
                    }
                }
                if (fixedNodes[i] == null)
                {
                    continue;
                }
                // If the computed height exceeds the fixed span, the layer grows equally above and
                // below. For example, span 100..140 with height 60 gives 90..150.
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
                        double free = layerY[i] - topExtensions[i] - (layerY[lastFixedLayer] + heights[lastFixedLayer] + bottomExtensions[lastFixedLayer]);
                        // The gap is the free space between the two pinned layers minus the space
                        // used by the layers between them, divided by the number of gaps. For
                        // example, 100 free, 60 occupied and 2 gaps gives 20 each.
                        gap = (free - occupied) / (i - lastFixedLayer);
                    }
                    for (int j = i - 1; j > lastFixedLayer; j--)
                    {
                        // Layers are placed upwards from the current pinned layer, each above the
                        // one below it.
                        layerY[j] = layerY[j + 1] - topExtensions[j + 1] - bottomExtensions[j] - heights[j] - gap;
                    }
                }
                lastFixedLayer = i;
            }
            if (lastFixedLayer > -1)
            {
                for (int i = lastFixedLayer + 1; i < layers.V(); i++)
                {
                    layerY[i] = layerY[i - 1] + heights[i - 1] + bottomExtensions[i - 1] + topExtensions[i] + spacing;
                }
            }
            for (int i = 0; i < layers.V(); i++)
            {
                XVE layer = layers.R(i);
                if (fixedNodes[i] == null)
                {
                    PlaceLayerNodes(graph, data, i, (MBE)layer.Q, heights[i], layerY[i]);
                }
                else
                {
                    PlaceLayerNodesAroundFixed(graph, data, i, fixedNodes[i], (MBE)layer.Q, heights[i], layerY[i]);
                }
            }
        }

        /// <summary>
        /// Only normal-type nodes can be fixed. For layers, YRE.K or YRE.T counts. For sequence,
        /// YRE.R or YRE.T counts, so YRE.T fixes both.
        /// </summary>
        protected virtual bool IsFixed(FZE graph, GVE data, KSE node, bool forLayers)
        {
            if (node == null)
            {
                return false;
            }
            HVE nodeData = data.T(node);
            if (nodeData == null)
            {
                return false;
            }
            if (nodeData.SE != NormalType)
            {
                return false;
            }
            if (forLayers)
            {
                if (nodeData.F.V == YRE.K)
                {
                    return true;
                }
                return nodeData.F.V == YRE.T;
            }
            if (nodeData.F.V == YRE.R)
            {
                return true;
            }
            return nodeData.F.V == YRE.T;
        }

        /// <summary>
        /// The largest layer height requested by any node's RAE info. The field value is used only
        /// when no node has one.
        /// </summary>
        protected virtual double GetMinimumLayerHeight(FZE graph, GVE data, XVE layer)
        {
            double height = 0d;
            bool found = false;
            for (QEE cell = layer.Q.LE; cell != null; cell = cell.T())
            {
                KSE node = (KSE)cell.K;
                RAE layerInfo = data.T(node).I;
                if (layerInfo != null)
                {
                    found = true;
                    height = Math.Max(height, layerInfo.Q);
                }
            }
            if (found)
            {
                return height;
            }
            return minimumLayerHeight;
        }

        /// <summary>
        /// A label counts 0.5 with PE, 1 with LE and 0 otherwise, averaged. For example, PE, LE and
        /// neither give 0.5. When labels.G holds, defaultAlignment is returned instead.
        /// </summary>
        private double GetAverageAlignment(IES labels)
        {
            if (labels.G)
            {
                return defaultAlignment;
            }
            double sum = 0d;
            HG iterator = labels.HE();
            while (iterator.I)
            {
                AHE label = ((ZDE)iterator.Z()).Q;
                if (label.PE)
                {
                    sum += 0.5;
                }
                else if (label.LE)
                {
                    sum++;
                }
            }
            return sum / labels.Count;
        }

        protected virtual double GetAlignment(FZE graph, GVE data, KSE node, int layerIndex, double layerHeight)
        {
            RAE layerInfo = data.T(node).I;
            if (layerInfo == null)
            {
                IES labels = WTS.S(node);
                if (labels == null)
                {
                    return defaultAlignment;
                }
                return GetAverageAlignment(labels);
            }
            return layerInfo.I;
        }

        public virtual void AssignSequenceCoordinates(FZE graph, GVE data, WVE layers, XTE calculator)
        {
            long startTime = MAC.T();
            layoutData = data;
            distanceCalculator = calculator;
            int[] positions = new int[graph.XE];
            int[] firstLane = new int[graph.XE];
            int[] lastLane = new int[graph.XE];
            int maxLane = -1;
            bool hasFixedNodes = false;
            for (int i = 0; i < layers.V(); i++)
            {
                int position = 0;
                XVE layer = layers.R(i);
                ACE layerInfo = layer.V;
                for (QEE cell = layer.Q.LE; cell != null; cell = cell.T())
                {
                    KSE node = (KSE)cell.K;
                    if (IsFixed(graph, data, node, false))
                    {
                        hasFixedNodes = true;
                    }
                    int index = node.U;
                    positions[index] = position++;
                    KIE lane = layoutData.T(node).V;
                    if (lane != null)
                    {
                        KIE.RIE range = lane.TE(layerInfo);
                        firstLane[index] = range.S();
                        lastLane[index] = range.P();
                        maxLane = Math.Max(maxLane, range.P());
                    }
                    else
                    {
                        firstLane[index] = -1;
                        lastLane[index] = -1;
                    }
                }
            }

            // Edge straightening is used only when MaximumDuration is larger than graph.SS.
            bool straighten = EdgeStraightening && MaximumDuration > graph.SS;
            OBE portGroupProvider = graph.RE(OPE.EC);
            OBE alignProvider = graph.RE("y.layout.hierarchic.incremental.SimlexNodePlacer.NODE_TO_ALIGN_WITH");
            XBE relaxedEdges = TJC.P(new bool[graph.ES]);
            // Three ways to pick relaxed edges. With port groups or an align provider, every edge
            // not chosen as aligned is relaxed. With straightening, every crossing edge is
            // relaxed. Otherwise, edges conflicting with inner bend segments are relaxed.
            if (portGroupProvider != null || alignProvider != null)
            {
                XBE alignedEdges = TJC.P(new bool[graph.ES]);
                MarkWeightedEdges(graph, layers, data, alignedEdges, alignProvider);
                for (YBE cursor = graph.ZS(); cursor.O; cursor.G())
                {
                    ABE edge = cursor.PE;
                    relaxedEdges.U(edge, !alignedEdges.M(edge));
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
            XBE conflictEdges = TJC.R();
            // Group border conflicts are always added on top of the chosen mode. They go into both
            // sets, so these edges are relaxed and also excluded from straightening.
            MarkGroupBorderConflicts(layers, data, relaxedEdges, conflictEdges, positions);

            zaldaNia.jalsaTro.Algorithms.Graph auxGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
            // Aux nodes and edges are created in auxGraph from here on. QX.BE(auxGraph) at 1817 is
            // paired with this call.
            QX.SE(graph, auxGraph);
            XBE weights = auxGraph.BC();
            XBE minLengths = auxGraph.BC();
            KSE[] edgeNodes = new KSE[graph.ES];
            KSE[] nodeMap = new KSE[graph.XE];
            // leftBorder and rightBorder bound every layer. Their edge holds the compaction
            // weight, and the origin is computed relative to leftBorder.
            KSE leftBorder = auxGraph.IE();
            KSE rightBorder = auxGraph.IE();
            KSE fixedAnchor = null;
            int laneCount = maxLane + 1;
            double[] laneLeft = null;
            double[] laneRight = null;
            KSE[] laneBorders = null;
            if (laneCount > 0)
            {
                // n lanes need n - 1 inner borders, chained leftBorder → b0 → … → b(n-2) →
                // rightBorder. Each link's minimum length is the lane's minimum width, and its
                // weight is swimLaneWeight times the lane spacing weight.
                laneBorders = new KSE[laneCount - 1];
                laneLeft = new double[laneCount];
                laneRight = new double[laneCount];
                double[] laneSpacingWeight = new double[laneCount];
                double[] laneMinWidth = new double[laneCount];
                for (int i = 0, count = layers.V(); i < count; i++)
                {
                    for (QEE cell = layers.R(i).Q.LE; cell != null; cell = cell.T())
                    {
                        KSE node = (KSE)cell.K;
                        KIE lane = layoutData.T(node).V;
                        if (lane != null)
                        {
                            int laneIndex = lane.RE;
                            // Per lane, the largest left inset, right inset, minimum width and
                            // spacing weight over all its nodes is used.
                            laneLeft[laneIndex] = Math.Max(laneLeft[laneIndex], lane.BE);
                            laneRight[laneIndex] = Math.Max(laneRight[laneIndex], lane.EE);
                            laneMinWidth[laneIndex] = Math.Max(laneMinWidth[laneIndex], lane.W);
                            laneSpacingWeight[laneIndex] = Math.Max(laneSpacingWeight[laneIndex], lane.O);
                        }
                    }
                }
                for (int i = 0; i < laneCount - 1; i++)
                {
                    laneBorders[i] = auxGraph.IE();
                    if (i > 0)
                    {
                        AddConstraintEdge(laneBorders[i - 1], laneBorders[i], laneMinWidth[i], swimLaneWeight * laneSpacingWeight[i], auxGraph, weights, minLengths);
                    }
                }
                if (laneCount > 1)
                {
                    AddConstraintEdge(leftBorder, laneBorders[0], laneMinWidth[0] - laneLeft[0], swimLaneWeight * laneSpacingWeight[0], auxGraph, weights, minLengths);
                    AddConstraintEdge(laneBorders[laneCount - 2], rightBorder, laneMinWidth[laneCount - 1] - laneRight[laneCount - 1], swimLaneWeight * laneSpacingWeight[laneCount - 1], auxGraph, weights, minLengths);
                }
                else
                {
                    // With a single lane there are no inner borders, so one edge carries the width
                    // minus both insets.
                    AddConstraintEdge(leftBorder, rightBorder, laneMinWidth[0] - laneLeft[0] - laneRight[0], swimLaneWeight * laneSpacingWeight[0], auxGraph, weights, minLengths);
                }
                for (YBE cursor = graph.ZS(); cursor.O; cursor.G())
                {
                    ABE edge = cursor.PE;
                    int source = edge.O.U;
                    int target = edge.G.U;
                    // An edge is relaxed when its ends start in different lanes or the source has
                    // no lane. It is also marked as a conflict if the lane ranges are disjoint or
                    // it was already relaxed. For example, ranges [0,0] and [2,3] are disjoint.
                    if (firstLane[source] != firstLane[target] || firstLane[source] == -1)
                    {
                        bool crossesLanes = firstLane[source] >= 0 && firstLane[target] >= 0 && (firstLane[source] > lastLane[target] || firstLane[target] > lastLane[source]);
                        if (crossesLanes || relaxedEdges.M(edge))
                        {
                            conflictEdges.U(edge, true);
                        }
                        relaxedEdges.U(edge, true);
                    }
                }
            }

            if (handleFixedNodes && hasFixedNodes)
            {
                // In layers holding a fixed node, every bend node's in- and out-edge is relaxed
                // and marked as a conflict, so long edges can bend around the fixed node.
                for (int i = 0; i < layers.V(); i++)
                {
                    XVE layer = layers.R(i);
                    bool containsFixed = false;
                    for (QEE cell = layer.Q.LE; cell != null; cell = cell.T())
                    {
                        if (IsFixed(graph, data, (KSE)cell.K, false))
                        {
                            containsFixed = true;
                            break;
                        }
                    }
                    if (containsFixed)
                    {
                        for (QEE cell = layer.Q.LE; cell != null; cell = cell.T())
                        {
                            KSE node = (KSE)cell.K;
                            if (IsBend(data, node))
                            {
                                relaxedEdges.U(node.IE, true);
                                relaxedEdges.U(node.AE, true);
                                conflictEdges.U(node.IE, true);
                                conflictEdges.U(node.AE, true);
                            }
                        }
                    }
                }
            }

            if (RelaxAllEdges)
            {
                for (YBE cursor = graph.ZS(); cursor.O; cursor.G())
                {
                    relaxedEdges.U(cursor.PE, true);
                }
            }

            int compactionWeight = NodeCompaction ? 100000000 : 1;
            ABE borderEdge = auxGraph.ZE(leftBorder, rightBorder);
            // In balanced mode without lanes the border edge keeps its default weight, which the
            // solver call receives. Otherwise it gets 1, or 100000000 with NodeCompaction, pulling
            // rightBorder towards leftBorder.
            if (!balanced || laneCount != 0)
            {
                weights.G(borderEdge, compactionWeight);
            }

            int chainWeight = laneCount == 0 ? proxyWeight : laneProxyWeight;
            IVC groupBeginNodes = new VAC();
            IVC groupEndNodes = new VAC();
            UBE groupEdges = new UBE();
            IEE shifts = TJC.L();
            IEE alignTargets = null;
            if (portGroupProvider != null || alignProvider != null)
            {
                UBE alignedEdges = new UBE();
                for (YBE cursor = graph.ZS(); cursor.O; cursor.G())
                {
                    ABE edge = cursor.PE;
                    if (!relaxedEdges.M(edge))
                    {
                        // Targets with a port shift record it in shifts. GetDistance later
                        // subtracts the left node's shift and adds the right node's.
                        alignedEdges.M(edge);
                        if (HasPortShift(edge.G, graph, layoutData))
                        {
                            shifts.O(edge.G, graph.JN(edge).T);
                        }
                    }
                }
                alignTargets = TJC.L();
                for (YBE cursor = alignedEdges.DS(); cursor.O; cursor.G())
                {
                    ABE edge = cursor.PE;
                    // Each target is aligned with its source. Provider entries added at 865 for
                    // the same node are written after the edge entries.
                    alignTargets.H(edge.G, edge.O);
                    AdjustEdgeGroup(edge, graph, data, 0.5, true, shifts);
                }
                if (alignProvider != null)
                {
                    for (REE cursor = graph.IS(); cursor.O; cursor.G())
                    {
                        KSE node = cursor.RE;
                        if (alignProvider.Q(node) != null)
                        {
                            alignTargets.H(node, alignProvider.Q(node));
                        }
                    }
                }
            }

            AssignGroupPositions(layers);

            for (int li = 0; li < layers.V(); li++)
            {
                XVE layer = layers.R(li);
                double upMaxCenter = double.MinValue;
                double downMinCenter = double.MaxValue;
                KSE downNode = null;
                KSE downAux = null;
                HVE downData = null;
                KSE downOwner = null;
                KSE upNode = null;
                KSE upAux = null;
                HVE upData = null;
                KSE upOwner = null;
                KSE normalNode = null;
                KSE normalAux = null;
                KSE previousNode = null;
                KSE previousAux = null;
                IVC groupBeginToNode = new VAC();
                KSE topBorder = null;
                KSE topPort = null;
                KSE bottomBorder = null;
                KSE bottomPort = null;
                DBE openTopGroups = new IES(16);
                DBE openBottomGroups = new IES(16);
                VAC proxyPairs = new VAC();
                // First pass over the layer: pair up proxies of each same-layer edge. The
                // ProxyPair setters throw on a second assignment, so each end has at most one
                // proxy.
                for (REE cursor = layer.Q.OS(); cursor.O; cursor.G())
                {
                    KSE node = cursor.RE;
                    HVE nodeData = layoutData.T(node);
                    if (nodeData.SE == GRE.T)
                    {
                        ABE sameLayerEdge = nodeData.Z;
                        if (!proxyPairs.Q(sameLayerEdge))
                        {
                            proxyPairs.D(sameLayerEdge, new ProxyPair());
                        }
                        ProxyPair pair = (ProxyPair)proxyPairs.M(sameLayerEdge);
                        // First always receives the proxy at the endpoint with the smaller J, and
                        // Second the proxy at the larger one, whichever end is the edge's source.
                        if (layoutData.T(sameLayerEdge.O).J < layoutData.T(sameLayerEdge.G).J)
                        {
                            if (sameLayerEdge.O == nodeData.Q)
                            {
                                pair.First = node;
                            }
                            else
                            {
                                pair.Second = node;
                            }
                        }
                        else if (sameLayerEdge.O == nodeData.Q)
                        {
                            pair.Second = node;
                        }
                        else
                        {
                            pair.First = node;
                        }
                    }
                }

                VSE proxies = new VSE();
                for (QEE cell = layer.Q.LE; cell != null; cell = cell.T())
                {
                    KSE node = (KSE)cell.K;
                    int index = node.U;
                    HVE nodeData = data.T(node);
                    KSE owner = null;
                    KSE aux;
                    if (IsGroupBorder(data, node))
                    {
                        HVE borderData = data.T(node);
                        if (borderData.SE == GRE.D)
                        {
                            // All begin borders of one group share a single aux node across
                            // layers, and so do all end borders. The group's sides therefore line
                            // up vertically.
                            KSE begin = (KSE)groupBeginNodes.M(borderData.Q);
                            if (begin == null)
                            {
                                begin = auxGraph.IE();
                                groupBeginNodes.D(borderData.Q, begin);
                            }
                            nodeMap[index] = aux = begin;
                            groupBeginToNode.D(borderData.Q, node);
                            openTopGroups.M(borderData.Q);
                            openBottomGroups.M(borderData.Q);
                        }
                        else
                        {
                            KSE end = (KSE)groupEndNodes.M(borderData.Q);
                            if (end == null)
                            {
                                end = auxGraph.IE();
                                groupEndNodes.D(borderData.Q, end);
                            }
                            nodeMap[index] = aux = end;
                            if (topBorder != null && data.T(topBorder).Q == borderData.Q)
                            {
                                AddConstraintEdge(nodeMap[topBorder.U], aux, GetDistance(graph, layer, topBorder, node, shifts), 0, auxGraph, weights, minLengths);
                            }
                            if (bottomBorder != null && data.T(bottomBorder).Q == borderData.Q)
                            {
                                AddConstraintEdge(nodeMap[bottomBorder.U], aux, GetDistance(graph, layer, bottomBorder, node, shifts), 0, auxGraph, weights, minLengths);
                            }
                            // The open-group stacks are popped only when the closing group is on
                            // top. A non-matching end leaves them unchanged.
                            if (openTopGroups.Count > 0 && openTopGroups.NS(openTopGroups.Count - 1) == (object)borderData.Q)
                            {
                                openTopGroups.CS(openTopGroups.Count - 1);
                            }
                            if (openBottomGroups.Count > 0 && openBottomGroups.NS(openBottomGroups.Count - 1) == (object)borderData.Q)
                            {
                                openBottomGroups.CS(openBottomGroups.Count - 1);
                            }
                        }
                    }
                    else if (alignTargets != null && alignTargets.Q(node) != null)
                    {
                        // Aligned nodes reuse their partner's aux node, so both get the same x.
                        // The partner must already be mapped, meaning it lies in an earlier layer
                        // or earlier in this one.
                        nodeMap[index] = aux = nodeMap[((KSE)alignTargets.Q(node)).U];
                    }
                    else if (alignTargets == null && IsBend(data, node) && IsBend(data, node.IE.O) && !relaxedEdges.M(node.IE))
                    {
                        // Without alignment targets, a bend fed by a bend over an unrelaxed edge
                        // shares its predecessor's aux node, which keeps that chain exactly
                        // vertical.
                        nodeMap[index] = aux = nodeMap[node.IE.O.U];
                    }
                    else
                    {
                        nodeMap[index] = aux = auxGraph.IE();
                    }

                    if (nodeData.SE == GRE.T)
                    {
                        proxies.M(node);
                    }

                    if (nodeData.SE != GRE.U)
                    {
                        // For non-GRE.U nodes, the smallest upper and lower offsets among the
                        // node's in-edges, out-edges and flagged same-layer edges are found. A
                        // pending top or bottom border is then tied to this node with that offset
                        // subtracted.
                        double minUpper = double.MaxValue;
                        double minLower = double.MaxValue;
                        if (node.FE > 0)
                        {
                            for (ABE edge = node.IE; edge != null; edge = edge.CE)
                            {
                                minUpper = Math.Min(minUpper, graph.ZC(edge).Z.S);
                            }
                        }
                        if (node.VE > 0)
                        {
                            for (ABE edge = node.AE; edge != null; edge = edge.SE)
                            {
                                minLower = Math.Min(minLower, graph.ZC(edge).I.S);
                            }
                        }
                        for (QEE edgeCell = nodeData.G; edgeCell != null; edgeCell = edgeCell.T())
                        {
                            ABE edge = (ABE)edgeCell.K;
                            double offset = edge.O == node ? graph.ZC(edge).I.S : graph.ZC(edge).Z.S;
                            UVE edgeData = data.L(edge);
                            if (edgeData != null)
                            {
                                if (edgeData.SE)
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
                                AddConstraintEdge(nodeMap[bottomBorder.U], aux, Math.Max(0d, GetDistance(graph, layer, bottomBorder, null, shifts) - minLower), 0, auxGraph, weights, minLengths);
                                // Clearing the border means only the first port node after a GRE.U
                                // node gets this constraint.
                                bottomBorder = null;
                            }
                            bottomPort = node;
                        }
                        if (minUpper != double.MaxValue)
                        {
                            if (topBorder != null)
                            {
                                AddConstraintEdge(nodeMap[topBorder.U], aux, Math.Max(0d, GetDistance(graph, layer, topBorder, null, shifts) - minUpper), 0, auxGraph, weights, minLengths);
                                topBorder = null;
                            }
                            topPort = node;
                        }
                    }

                    if (nodeData.SE == GRE.U)
                    {
                        // A GRE.U node with KE = 0 takes its side from the first entry of G,
                        // defaulting to top when G is empty. Otherwise it counts as top when it
                        // has in-edges.
                        bool fromTop;
                        if (node.KE == 0)
                        {
                            QEE firstCell = nodeData.G;
                            if (firstCell != null)
                            {
                                ABE edge = (ABE)firstCell.K;
                                UVE edgeData = layoutData.L(edge);
                                fromTop = edgeData.SE;
                            }
                            else
                            {
                                fromTop = true;
                            }
                        }
                        else
                        {
                            fromTop = node.FE > 0;
                        }
                        if (fromTop)
                        {
                            if (topPort != null)
                            {
                                // The GRE.U node must stay right of the last top port node by that
                                // node's largest upper offset plus the spacing, and never by a
                                // negative amount.
                                double maxOffset = double.MinValue;
                                for (ABE edge = topPort.IE; edge != null; edge = edge.CE)
                                {
                                    maxOffset = Math.Max(maxOffset, graph.ZC(edge).Z.S);
                                }
                                for (QEE edgeCell = data.T(topPort).G; edgeCell != null; edgeCell = edgeCell.T())
                                {
                                    ABE edge = (ABE)edgeCell.K;
                                    double offset = edge.O == node ? graph.ZC(edge).I.S : graph.ZC(edge).Z.S;
                                    UVE edgeData = data.L(edge);
                                    if (edgeData != null && edgeData.SE)
                                    {
                                        maxOffset = Math.Max(maxOffset, offset);
                                    }
                                }
                                AddConstraintEdge(nodeMap[topPort.U], aux, Math.Max(0d, maxOffset + GetDistance(graph, layer, null, node, shifts)), 0, auxGraph, weights, minLengths);
                            }
                            // Only the innermost open group is tied here, at half the spacing from
                            // its begin border. The stack is then cleared because the GRE.U node
                            // follows all of them.
                            if (openTopGroups.Count > 0)
                            {
                                KSE group = (KSE)openTopGroups.NS(openTopGroups.Count - 1);
                                openTopGroups.Clear();
                                KSE begin = (KSE)groupBeginNodes.M(group);
                                AddConstraintEdge(begin, aux, GetDistance(graph, layer, null, node, shifts) * 0.5, 0, auxGraph, weights, minLengths);
                            }
                            if (topBorder != null)
                            {
                                AddConstraintEdge(nodeMap[topBorder.U], aux, GetDistance(graph, layer, topBorder, node, shifts), 0, auxGraph, weights, minLengths);
                            }
                            topBorder = node;
                            topPort = null;
                        }
                        else
                        {
                            if (bottomPort != null)
                            {
                                double maxOffset = double.MinValue;
                                for (ABE edge = bottomPort.AE; edge != null; edge = edge.SE)
                                {
                                    maxOffset = Math.Max(maxOffset, graph.ZC(edge).I.S);
                                }
                                for (QEE edgeCell = data.T(bottomPort).G; edgeCell != null; edgeCell = edgeCell.T())
                                {
                                    ABE edge = (ABE)edgeCell.K;
                                    double offset = edge.O == node ? graph.ZC(edge).I.S : graph.ZC(edge).Z.S;
                                    UVE edgeData = data.L(edge);
                                    if (edgeData != null && !edgeData.SE)
                                    {
                                        maxOffset = Math.Max(maxOffset, offset);
                                    }
                                }
                                AddConstraintEdge(nodeMap[bottomPort.U], aux, Math.Max(0d, maxOffset + GetDistance(graph, layer, null, node, shifts)), 0, auxGraph, weights, minLengths);
                            }
                            if (openBottomGroups.Count > 0)
                            {
                                KSE group = (KSE)openBottomGroups.NS(openBottomGroups.Count - 1);
                                openBottomGroups.Clear();
                                KSE begin = (KSE)groupBeginNodes.M(group);
                                AddConstraintEdge(begin, aux, GetDistance(graph, layer, null, node, shifts) * 0.5, 0, auxGraph, weights, minLengths);
                            }
                            if (bottomBorder != null)
                            {
                                AddConstraintEdge(nodeMap[bottomBorder.U], aux, GetDistance(graph, layer, bottomBorder, node, shifts), 0, auxGraph, weights, minLengths);
                            }
                            bottomBorder = node;
                            bottomPort = null;
                        }
                    }
                    else if (previousNode == null)
                    {
                        // The first non-GRE.U node of a layer is bounded by the left border of its
                        // first lane, or by leftBorder when it is in lane 0 or no lane. The bound
                        // is spacing plus half its width, plus the lane's left inset.
                        if (firstLane[index] > 0)
                        {
                            AddConstraintEdge(laneBorders[firstLane[index] - 1], aux, GetDistance(graph, layer, null, node, shifts) + graph.SN(node) * 0.5 + laneLeft[firstLane[index]], 0, auxGraph, weights, minLengths);
                        }
                        else
                        {
                            AddConstraintEdge(leftBorder, aux, GetDistance(graph, layer, null, node, shifts) + graph.SN(node) * 0.5, 0, auxGraph, weights, minLengths);
                        }
                    }
                    else
                    {
                        int lane = firstLane[node.U];
                        int previousLane = firstLane[previousNode.U];
                        // At a lane change, the node is bounded by its lane's left border and the
                        // previous node by its last lane's right border. The range checks skip
                        // lane -1 (no lane) and the outer borders.
                        if (previousLane != lane)
                        {
                            if (lane > 0 && lane <= laneBorders.Length)
                            {
                                AddConstraintEdge(laneBorders[lane - 1], aux, GetDistance(graph, layer, null, node, shifts) + laneLeft[lane] + graph.SN(node) * 0.5, 0, auxGraph, weights, minLengths);
                            }
                            int previousEnd = lastLane[previousNode.U];
                            if (previousEnd >= 0 && previousEnd < laneBorders.Length)
                            {
                                AddConstraintEdge(previousAux, laneBorders[previousEnd], GetDistance(graph, layer, previousNode, null, shifts) + laneRight[previousEnd] + graph.SN(previousNode) * 0.5, 0, auxGraph, weights, minLengths);
                            }
                        }
                    }

                    if (nodeData.SE == GRE.L || nodeData.SE == GRE.T)
                    {
                        owner = nodeData.Q;
                        bool upward;
                        if (nodeData.SE == GRE.L)
                        {
                            upward = node.FE > 0;
                        }
                        else
                        {
                            upward = data.L(nodeData.Z).SE;
                        }
                        // GRE.L and GRE.T nodes form separate upward and downward chains, each
                        // kept in order. A link gets weight 1 when both ends belong to the same
                        // owner, drawing them together.
                        if (upward)
                        {
                            if (upAux != null)
                            {
                                AddConstraintEdge(upAux, aux, GetDistance(graph, layer, upNode, node, shifts), upOwner == owner ? 1 : 0, auxGraph, weights, minLengths);
                            }
                            else if (previousAux != null)
                            {
                                AddConstraintEdge(previousAux, aux, graph.SN(previousNode) * 0.5 + GetDistance(graph, layer, previousNode, node, shifts), previousNode == owner ? 1 : 0, auxGraph, weights, minLengths);
                            }
                            upMaxCenter = Math.Max(upMaxCenter, graph.OC(node));
                            // The up and down chains are tied only where their OC values overlap,
                            // meaning the down chain's smallest OC is not greater than this
                            // node's. The reset means one tie per overlap.
                            if (downAux != null && downOwner != owner && downMinCenter <= graph.OC(node))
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
                                AddConstraintEdge(previousAux, aux, graph.SN(previousNode) * 0.5 + GetDistance(graph, layer, previousNode, node, shifts), previousNode == owner ? 1 : 0, auxGraph, weights, minLengths);
                            }
                            downMinCenter = Math.Min(downMinCenter, graph.OC(node));
                            if (upAux != null && upOwner != owner && upMaxCenter >= graph.OC(node))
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
                    else if (nodeData.SE != GRE.U)
                    {
                        if (downAux != null)
                        {
                            // A normal node closes both chains. The link gets weight 1 only when
                            // the chain's last node belongs to this node.
                            int weight = downData.SE == GRE.U || downData.Q != node ? 0 : 1;
                            AddConstraintEdge(downAux, aux, graph.SN(node) * 0.5 + GetDistance(graph, layer, downNode, node, shifts), weight, auxGraph, weights, minLengths);
                            downMinCenter = double.MaxValue;
                            downAux = null;
                            downData = null;
                            downNode = null;
                            downOwner = null;
                        }
                        if (upAux != null)
                        {
                            int weight = upData.SE == GRE.U || upData.Q != node ? 0 : 1;
                            AddConstraintEdge(upAux, aux, graph.SN(node) * 0.5 + GetDistance(graph, layer, upNode, node, shifts), weight, auxGraph, weights, minLengths);
                            upMaxCenter = double.MinValue;
                            upAux = null;
                            upData = null;
                            upNode = null;
                            upOwner = null;
                        }
                        if (previousAux != null)
                        {
                            AddConstraintEdge(previousAux, aux, 0.5 * (graph.SN(previousNode) + graph.SN(node)) + GetDistance(graph, layer, previousNode, node, shifts), 0, auxGraph, weights, minLengths);
                        }
                        if (nodeData.SE == NormalType)
                        {
                            // If other nodes lie between two normal nodes, the normal nodes still
                            // get a direct spacing constraint of their own.
                            if (normalAux != null && normalAux != previousAux)
                            {
                                AddConstraintEdge(normalAux, aux, 0.5 * (graph.SN(normalNode) + graph.SN(node)) + GetDistance(graph, layer, normalNode, node, shifts), 0, auxGraph, weights, minLengths);
                            }
                            normalAux = aux;
                            normalNode = node;
                        }
                        if (nodeData.SE == GRE.J)
                        {
                            KSE group = nodeData.Q;
                            KSE begin = (KSE)groupBeginNodes.M(group);
                            KSE end = (KSE)groupEndNodes.M(group);
                            if (!auxGraph.LS(begin, end))
                            {
                                // The group's width edge runs from begin to end with the spacing
                                // measured from the begin border. It is kept in groupEdges so its
                                // weight can be set at 1584.
                                groupEdges.M(AddConstraintEdge(begin, end, GetDistance(graph, layer, (KSE)groupBeginToNode.M(group), node, shifts), 0, auxGraph, weights, minLengths));
                            }
                        }
                        previousAux = aux;
                        previousNode = node;
                    }

                    if (nodeData.SE == GRE.T)
                    {
                        ABE sameLayerEdge = nodeData.Z;
                        if (proxyPairs.Q(sameLayerEdge))
                        {
                            ProxyPair pair = (ProxyPair)proxyPairs.M(sameLayerEdge);
                            KSE first = pair.First;
                            if (first == null)
                            {
                                first = layoutData.T(sameLayerEdge.O).J < layoutData.T(sameLayerEdge.G).J ? sameLayerEdge.O : sameLayerEdge.G;
                            }
                            KSE second = pair.Second;
                            if (second == null)
                            {
                                second = layoutData.T(sameLayerEdge.O).J > layoutData.T(sameLayerEdge.G).J ? sameLayerEdge.O : sameLayerEdge.G;
                            }
                            KSE secondAux = nodeMap[second.U];
                            KSE firstAux = nodeMap[first.U];
                            // The proxy pair gets a weight-1 spacing edge from First to Second. A
                            // missing proxy falls back to the endpoint with the smaller or larger
                            // J. An unmapped end means the other endpoint has not been visited
                            // yet.
                            if (secondAux != null && firstAux != null)
                            {
                                double distance = GetDistance(graph, layer, first, second, shifts) + (graph.SN(first) + graph.SN(second)) * 0.5;
                                AddConstraintEdge(firstAux, secondAux, distance, 1, auxGraph, weights, minLengths);
                            }
                        }
                        else
                        {
                            throw new Exception("Proxy must have a same layer edge");
                        }
                    }
                    else if (nodeData.W() > 0)
                    {
                        for (QEE edgeCell = nodeData.G; edgeCell != null; edgeCell = edgeCell.T())
                        {
                            ABE edge = (ABE)edgeCell.K;
                            // Same-layer edges without a left proxy get a weight-1 spacing edge
                            // directly. Only the endpoint visited second finds both aux nodes set,
                            // so it is added once, earlier to later.
                            if (!proxyPairs.Q(edge) || ((ProxyPair)proxyPairs.M(edge)).First == null)
                            {
                                KSE other = edge.W(node);
                                KSE nodeAux = nodeMap[node.U];
                                KSE otherAux = nodeMap[other.U];
                                if (nodeAux != null && otherAux != null)
                                {
                                    double nodeWidth = graph.SN(node);
                                    double otherWidth = graph.SN(other);
                                    AddConstraintEdge(otherAux, nodeAux, GetDistance(graph, layer, other, node, shifts) + nodeWidth * 0.5 + otherWidth * 0.5, 1, auxGraph, weights, minLengths);
                                }
                            }
                        }
                    }
                }

                for (REE cursor = proxies.OS(); cursor.O; cursor.G())
                {
                    KSE proxy = cursor.RE;
                    HVE proxyData = layoutData.T(proxy);
                    KSE proxyOwner = proxyData.Q;
                    ABE sameLayerEdge = proxyData.Z;
                    if (sameLayerEdge != null)
                    {
                        KSE other = sameLayerEdge.W(proxyOwner);
                        HVE otherData = layoutData.T(other);
                        HVE ownerData = layoutData.T(proxyOwner);
                        // A proxy whose edge leads to a GRE.U node is ordered against it by the J
                        // values of the owner and the other node.
                        if (otherData.SE == GRE.U)
                        {
                            KSE otherAux = nodeMap[other.U];
                            KSE proxyAux = nodeMap[proxy.U];
                            if (otherData.J < ownerData.J)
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

                // The last non-GRE.U node is bounded by rightBorder and by the right border of its
                // last lane.
                if (previousNode != null)
                {
                    AddConstraintEdge(previousAux, rightBorder, GetDistance(graph, layer, previousNode, null, shifts) + graph.SN(previousNode) * 0.5, 0, auxGraph, weights, minLengths);
                    int previousIndex = previousNode.U;
                    if (lastLane[previousIndex] >= 0 && lastLane[previousIndex] < laneBorders.Length)
                    {
                        AddConstraintEdge(previousAux, laneBorders[lastLane[previousIndex]], GetDistance(graph, layer, previousNode, null, shifts) + laneRight[lastLane[previousIndex]] + graph.SN(previousNode) * 0.5, 0, auxGraph, weights, minLengths);
                    }
                }
            }

            int[] edgeWeights = new int[graph.ES];
            IComparer targetComparer = new TargetPositionComparer(this);
            for (REE cursor = graph.IS(); cursor.O; cursor.G())
            {
                KSE node = cursor.RE;
                // For an odd out-degree the out-edges are first reordered with
                // TargetPositionComparer. The middle one (offset 0) then gets +4 × edgeWeight. For
                // example, with degree 3 the offsets run -1, 0, 1. Even degrees get no bonus.
                bool oddOutDegree = (node.VE & 1) == 1;
                if (oddOutDegree)
                {
                    node.BS(targetComparer);
                }
                int offset = -node.VE / 2;
                for (ABE edge = node.AE; edge != null; edge = edge.SE)
                {
                    int edgeIndex = edge.U;
                    KSE sourceAux = nodeMap[edge.O.U];
                    KSE targetAux = nodeMap[edge.G.U];
                    if (sourceAux != targetAux)
                    {
                        // Base weight 40. An unrelaxed bend-to-bend edge takes chainWeight (16000,
                        // or 800 with lanes) so long edges stay vertical. An unrelaxed edge from a
                        // bend alone gets 41.
                        int weight = edgeWeight;
                        if (!relaxedEdges.M(edge))
                        {
                            bool sourceBend = IsBend(data, edge.O);
                            bool targetBend = IsBend(data, edge.G);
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

            IComparer sourceComparer = new SourcePositionComparer(this);
            for (REE cursor = graph.IS(); cursor.O; cursor.G())
            {
                KSE node = cursor.RE;
                bool oddInDegree = (node.FE & 1) == 1;
                if (oddInDegree)
                {
                    node.XE(sourceComparer);
                    // Same median rule for in-edges, ordered by SourcePositionComparer. A single
                    // edge can receive both bonuses.
                    int offset = -node.FE / 2;
                    for (ABE edge = node.IE; edge != null; edge = edge.CE)
                    {
                        KSE sourceAux = nodeMap[edge.O.U];
                        KSE targetAux = nodeMap[edge.G.U];
                        if (sourceAux != targetAux && offset == 0)
                        {
                            edgeWeights[edge.U] += edgeWeight * 4;
                        }
                        offset++;
                    }
                }
            }

            for (YBE cursor = graph.ZS(); cursor.O; cursor.G())
            {
                ABE edge = cursor.PE;
                int edgeIndex = edge.U;
                double weight = edgeWeights[edgeIndex];
                double originalWeight = weight;
                // Edges at busy nodes are damped by 10% per extra edge, counting the source's
                // out-edges plus the target's in-edges minus 2, capped at 8. For example, 3 + 2 -
                // 2 = 3 gives factor 0.7, and 10 or more gives 0.2.
                weight *= 1d - 0.1 * Math.Min(8, edge.O.VE + edge.G.FE - 2);
                if (relaxedEdges.M(edge))
                {
                    double factor = 1d;
                    if (RelaxAllEdges)
                    {
                        ABE original = layoutData.L(edge).Q;
                        KSE source;
                        KSE target;
                        if (original != null)
                        {
                            source = original.O;
                            target = original.G;
                        }
                        else
                        {
                            source = edge.O;
                            target = edge.G;
                        }
                        HVE sourceData = layoutData.T(source);
                        HVE targetData = layoutData.T(target);
                        if (sourceData != null && targetData != null)
                        {
                            // With RelaxAllEdges, a relaxed edge is scaled by the layer distance
                            // of its original end nodes over (layer count - 1), so short original
                            // edges pull less. For example, span 2 of 5 layers gives 0.5 before
                            // the 0.5 at 1465.
                            factor = (double)Math.Abs(targetData.M - sourceData.M) / (double)(layers.V() - 1);
                        }
                    }
                    weight *= 0.5 * factor;
                }
                // An edge from a bend node gets +2 after damping, so it stays above plain edges of
                // the same base weight.
                if (IsBend(layoutData, edge.O) && weight > 0d)
                {
                    weight += 2d;
                }
                // A weight that was positive before damping never drops below 1, so the edge still
                // gets an edge node at 1500. A zero weight stays zero and no edge node is created.
                edgeWeights[edgeIndex] = MAC.S(originalWeight > 0d ? Math.Max(1d, weight) : 0d);
            }

            if (laneBorders != null)
            {
                for (YBE cursor = graph.ZS(); cursor.O; cursor.G())
                {
                    ABE edge = cursor.PE;
                    int source = edge.O.U;
                    int target = edge.G.U;
                    bool crossesLanes = firstLane[source] >= 0 && firstLane[target] >= 0 && (firstLane[source] > lastLane[target] || firstLane[target] > lastLane[source]);
                    if (crossesLanes)
                    {
                        // Lane-crossing edges are scaled by SwimLaneCrossingWeight. At 0 the
                        // weight becomes 0 and the edge adds nothing to the objective.
                        edgeWeights[edge.U] = (int)(edgeWeights[edge.U] * swimLaneCrossingWeight);
                    }
                }
            }

            XBE weightBoosts = TJC.R();
            for (int li = 0; li < layers.V(); li++)
            {
                UBE layerEdges = new UBE();
                for (QEE cell = layers.R(li).Q.LE; cell != null; cell = cell.T())
                {
                    KSE node = (KSE)cell.K;
                    for (ABE edge = node.AE; edge != null; edge = edge.SE)
                    {
                        int edgeIndex = edge.U;
                        int weight = edgeWeights[edgeIndex];
                        if (weight > 0)
                        {
                            layerEdges.M(edge);
                            KSE sourceAux = nodeMap[edge.O.U];
                            KSE targetAux = nodeMap[edge.G.U];
                            if (sourceAux != targetAux)
                            {
                                // Each weighted edge gets an edge node with constraint edges to
                                // both endpoints' aux nodes, both carrying the edge weight. The
                                // larger scaled port offset puts its length on the other side.
                                KSE edgeNode = auxGraph.IE();
                                edgeNodes[edgeIndex] = edgeNode;
                                ABE toSource = auxGraph.ZE(edgeNode, sourceAux);
                                ABE toTarget = auxGraph.ZE(edgeNode, targetAux);
                                weights.G(toSource, weight);
                                weights.G(toTarget, weight);
                                // For example, source offset 2 and target offset 5 give 5040 and
                                // 12600, so toSource gets length 7560 and toTarget 0.
                                double sourceOffset = Scale * graph.DN(edge).T;
                                double targetOffset = Scale * graph.JN(edge).T;
                                if (sourceOffset > targetOffset)
                                {
                                    int length = MAC.S(MAC.I(sourceOffset - targetOffset));
                                    minLengths.G(toSource, 0);
                                    minLengths.G(toTarget, length);
                                }
                                else
                                {
                                    int length = MAC.S(MAC.I(targetOffset - sourceOffset));
                                    minLengths.G(toSource, length);
                                    minLengths.G(toTarget, 0);
                                }
                            }
                        }
                    }
                }
                // Straightening is used only without port groups or align providers, and only when
                // straighten was set at 689. Edges in conflictEdges never get a bonus.
                if (portGroupProvider == null && alignProvider == null && straighten)
                {
                    UBE straightEdges = FindStraightEdges(layerEdges, (OBE)conflictEdges);
                    for (YBE cursor = straightEdges.DS(); cursor.O; cursor.G())
                    {
                        ABE edge = cursor.PE;
                        HVE sourceData = layoutData.T(edge.O);
                        HVE targetData = layoutData.T(edge.G);
                        bool specialSource = sourceData.SE != NormalType && !(targetData.SE == GRE.S);
                        bool portEdge = sourceData.SE == GRE.F || targetData.SE == GRE.V;
                        // Bonus sizes: 100000 when the source is not a normal node, the target is
                        // not GRE.S, and neither end is a port node (source GRE.F or target
                        // GRE.V). Otherwise 1000 with lanes and 10000 without.
                        int bonus = specialSource && !portEdge ? 100000 : laneCount > 0 ? BaseWeight : 10000;
                        for (YBE auxCursor = edgeNodes[edge.U].ME(); auxCursor.O; auxCursor.G())
                        {
                            ABE auxEdge = auxCursor.PE;
                            int newWeight = weights.J(auxEdge) + bonus;
                            // The bonus is also stored in weightBoosts so maximal group compaction
                            // at 1590 can leave it out of its total.
                            weightBoosts.G(auxEdge, bonus);
                            weights.G(auxEdge, newWeight);
                        }
                    }
                }
            }
            edgeWeights = null;

            if (anchorFixedNodes && hasFixedNodes)
            {
                // Each fixed node gets its own anchorNode with edges to the shared fixedAnchor and
                // to the node's aux node, both weighted fixedNodeWeight. The cost is lowest when
                // the node sits x Scale units from the anchor.
                fixedAnchor = auxGraph.IE();
                int anchorWeight = fixedNodeWeight;
                for (REE cursor = graph.IS(); cursor.O; cursor.G())
                {
                    KSE node = cursor.RE;
                    if (IsFixed(graph, data, node, false))
                    {
                        KSE nodeAux = nodeMap[node.U];
                        KSE anchorNode = auxGraph.IE();
                        ABE toAnchor = auxGraph.ZE(anchorNode, fixedAnchor);
                        ABE toNode = auxGraph.ZE(anchorNode, nodeAux);
                        weights.G(toAnchor, anchorWeight);
                        weights.G(toNode, anchorWeight);
                        // Whichever side x falls on carries the whole length, and the other edge
                        // gets 0. For example, YC = -1.5 gives toAnchor 3780 and toNode 0.
                        double x = Scale * graph.YC(node);
                        if (x > 0d)
                        {
                            minLengths.G(toAnchor, 0);
                            minLengths.G(toNode, MAC.S(MAC.I(x)));
                        }
                        else
                        {
                            minLengths.G(toAnchor, MAC.S(MAC.I(-x)));
                            minLengths.G(toNode, 0);
                        }
                    }
                }
            }

            // With maximal compaction, each group width edge is weighted at twice the sum of all
            // aux weights, with straightening boosts removed and zero weights counted as 1. Group
            // width then outweighs every other non-boost term combined. This must run after all
            // other weights are set and before rescaling.
            if (groupCompaction == MaximalGroupCompaction)
            {
                int total = 0;
                for (YBE cursor = auxGraph.ZS(); cursor.O; cursor.G())
                {
                    ABE edge = cursor.PE;
                    int weight = weights.J(edge) - weightBoosts.J(edge);
                    total += weight == 0 ? 1 : weight;
                }
                for (YBE cursor = groupEdges.DS(); cursor.O; cursor.G())
                {
                    weights.G(cursor.PE, 2 * total);
                }
            }
            else
            {
                for (YBE cursor = groupEdges.DS(); cursor.O; cursor.G())
                {
                    weights.G(cursor.PE, 1);
                }
            }

            int maxWeight = 0;
            for (YBE cursor = auxGraph.ZS(); cursor.O; cursor.G())
            {
                maxWeight = Math.Max(maxWeight, weights.J(cursor.PE));
            }
            // Weights above MaximumAuxiliaryWeight are compressed. Weights of BaseWeight or more
            // become weight / divisor + BaseWeight, and smaller ones keep their value, so small
            // terms keep their relative order. For example, maxWeight 100000000 gives divisor
            // 5263, which maps it to 19000 + 1000 = 20000.
            if (maxWeight > MaximumAuxiliaryWeight)
            {
                // Integer division: for maxWeight between 20001 and 37999 the divisor is 1, and
                // heavy weights only gain BaseWeight.
                int divisor = maxWeight / 19000;
                for (YBE cursor = auxGraph.ZS(); cursor.O; cursor.G())
                {
                    ABE edge = cursor.PE;
                    int weight = weights.J(edge);
                    if (weight >= BaseWeight)
                    {
                        weights.G(edge, weight / divisor + BaseWeight);
                    }
                }
            }

            double scale;
            if (balanced)
            {
                int[] leftRanks = new int[auxGraph.XE];
                // Each solve gets whatever is left of maximumDuration since this method started.
                // In balanced mode the second solve therefore gets less time than the first.
                long remaining = maximumDuration - MAC.T() + startTime;
                OSE.S(auxGraph, TJC.S(leftRanks), (OBE)weights, (OBE)minLengths, remaining);
                if (fixedAnchor != null)
                {
                    // ShiftFixedNodes expects ranks that become coordinates once this offset is
                    // added. Passing the negated anchor rank here makes that offset put the anchor
                    // at x = 0.
                    int shift = -leftRanks[fixedAnchor.U];
                    ShiftFixedNodes(graph, layers, data, shift, leftRanks, nodeMap);
                }
                int[] rightRanks = new int[auxGraph.XE];
                // The second solve runs on the aux graph after UE has been applied to every edge.
                // Its ranks are negated at 1658 and added to leftRanks, so each x is (left + right
                // + offset) × 1/5040, the mean of the two solutions in Scale units.
                for (YBE cursor = auxGraph.ZS(); cursor.O; cursor.G())
                {
                    auxGraph.UE(cursor.PE);
                }
                // edgeNodes is null for edges that got no edge node (zero weight or a shared aux
                // node), and those are skipped. Each edge node's two edges go through UE once more
                // and swap their minimum lengths.
                for (int i = 0; i < edgeNodes.Length; i++)
                {
                    KSE edgeNode = edgeNodes[i];
                    if (edgeNode != null)
                    {
                        ABE first = edgeNode.IE;
                        ABE second = first.CE;
                        auxGraph.UE(first);
                        auxGraph.UE(second);
                        int firstLength = minLengths.J(first);
                        int secondLength = minLengths.J(second);
                        minLengths.G(first, secondLength);
                        minLengths.G(second, firstLength);
                    }
                }
                remaining = maximumDuration - MAC.T() + startTime;
                OSE.S(auxGraph, TJC.S(rightRanks), (OBE)weights, (OBE)minLengths, remaining);
                for (int i = 0; i < rightRanks.Length; i++)
                {
                    rightRanks[i] = -rightRanks[i];
                }
                if (fixedAnchor != null)
                {
                    int shift = -rightRanks[fixedAnchor.U];
                    ShiftFixedNodes(graph, layers, data, shift, rightRanks, nodeMap);
                }
                int offset;
                if (fixedAnchor != null)
                {
                    // With fixed nodes the anchor decides the origin, so the summed ranks put
                    // fixedAnchor at 0. Fixed nodes themselves are skipped at 1697 and keep their
                    // x.
                    offset = -(leftRanks[fixedAnchor.U] + rightRanks[fixedAnchor.U]);
                }
                else
                {
                    int minLeft = int.MaxValue;
                    int minRight = int.MaxValue;
                    // Without an anchor, the origin is the smallest left-border bound over both
                    // solutions. The constraint edges ending at leftBorder are what this loop
                    // reads.
                    if (leftBorder.FE > 0)
                    {
                        for (ABE edge = leftBorder.IE; edge != null; edge = edge.CE)
                        {
                            int source = edge.O.U;
                            int length = minLengths.J(edge);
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
                // This is 1/5040 = 1/(2 × Scale), because leftRanks and rightRanks are summed.
                scale = 0.0001984126984126984;
                for (REE cursor = graph.IS(); cursor.O; cursor.G())
                {
                    KSE node = cursor.RE;
                    int auxIndex = nodeMap[node.U].U;
                    if (fixedAnchor == null || !IsFixed(graph, data, node, false))
                    {
                        // shifts is subtracted because GetDistance spaced nodes as if their port
                        // shift were already applied.
                        graph.LN(node, (leftRanks[auxIndex] + rightRanks[auxIndex] + offset) * scale - shifts.D(node), graph.OC(node));
                    }
                }
                if (laneBorders != null)
                {
                    laneLeft[0] = (leftRanks[leftBorder.U] + rightRanks[leftBorder.U] + offset) * scale - laneLeft[0];
                    for (int i = 0; i < laneBorders.Length; i++)
                    {
                        int borderIndex = laneBorders[i].U;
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
                    laneRight[laneBorders.Length] += (leftRanks[rightBorder.U] + rightRanks[rightBorder.U] + offset) * scale;
                }
            }
            else
            {
                int[] ranks = new int[auxGraph.XE];
                long remaining = maximumDuration - MAC.T() + startTime;
                OSE.S(auxGraph, TJC.S(ranks), (OBE)weights, (OBE)minLengths, remaining);
                // This is 1/2520 = 1/Scale, since a single rank set is used.
                scale = 0.0003968253968253968;
                int offset;
                if (fixedAnchor != null)
                {
                    offset = -ranks[fixedAnchor.U];
                    ShiftFixedNodes(graph, layers, data, offset, ranks, nodeMap);
                }
                else
                {
                    // The offset is chosen so the tightest left-border bound (target rank minus
                    // that edge's minimum length) maps to 0. For example, ranks 7560 and 5040 with
                    // lengths 2520 and 0 give minRank 5040 and offset -5040.
                    int minRank = int.MaxValue;
                    if (leftBorder.VE > 0)
                    {
                        for (ABE edge = leftBorder.AE; edge != null; edge = edge.SE)
                        {
                            int target = edge.G.U;
                            int length = minLengths.J(edge);
                            minRank = Math.Min(minRank, ranks[target] - length);
                        }
                        offset = -minRank;
                    }
                    else
                    {
                        offset = 0;
                    }
                }
                for (REE cursor = graph.IS(); cursor.O; cursor.G())
                {
                    KSE node = cursor.RE;
                    if (fixedAnchor == null || !IsFixed(graph, data, node, false))
                    {
                        KSE nodeAux = nodeMap[node.U];
                        int rank = ranks[nodeAux.U];
                        graph.LN(node, (offset + rank) * scale - shifts.D(node), graph.OC(node));
                    }
                }
                // Port optimisation runs only in unbalanced mode, after x is written. Node sides
                // go in ascending degree order, so busier sides are handled last.
                if (PortOptimization)
                {
                    MBE sides = new MBE();
                    for (REE cursor = graph.IS(); cursor.O; cursor.G())
                    {
                        KSE node = cursor.RE;
                        if (layoutData.T(node).SE == NormalType)
                        {
                            sides.M(new NodeSide(node, false, node.FE));
                            sides.M(new NodeSide(node, true, node.VE));
                        }
                    }
                    sides.XE(new DegreeComparer());
                    for (JU cursor = sides.JE(); cursor.O; cursor.G())
                    {
                        NodeSide side = (NodeSide)cursor.SE;
                        DistributeNodePorts(side.Node, graph, layoutData, 0.5, side.Outgoing);
                    }
                }
                // The lane positions come from border ranks. Lane 0 starts at leftBorder minus its
                // left inset, lane i starts where lane i - 1 ends, and the last lane's stored
                // right inset gets rightBorder's x added.
                if (laneBorders != null)
                {
                    laneLeft[0] = (ranks[leftBorder.U] + offset) * scale - laneLeft[0];
                    for (int i = 0; i < laneBorders.Length; i++)
                    {
                        int borderIndex = laneBorders[i].U;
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
                    laneRight[laneBorders.Length] += (ranks[rightBorder.U] + offset) * scale;
                }
            }

            if (laneBorders != null)
            {
                for (int li = 0; li < layers.V(); li++)
                {
                    for (QEE cell = layers.R(li).Q.LE; cell != null; cell = cell.T())
                    {
                        KSE node = (KSE)cell.K;
                        KIE lane = layoutData.T(node).V;
                        if (lane != null)
                        {
                            int laneIndex = lane.RE;
                            lane.SE(laneLeft[laneIndex]);
                            lane.NE(laneRight[laneIndex] - laneLeft[laneIndex]);
                        }
                    }
                }
            }
            QX.BE(auxGraph);
            // These fields are read by the comparers and GetMinimumDistance only during this call,
            // and are cleared here.
            layoutData = null;
            distanceCalculator = null;
        }

        internal virtual void AssignGroupPositions(WVE layers)
        {
            for (int i = 0; i < layers.V(); i++)
            {
                XVE layer = layers.R(i);
                int position = 0;
                for (QEE cell = layer.Q.LE; cell != null; cell = cell.T(), position++)
                {
                    KSE node = (KSE)cell.K;
                    HVE nodeData = layoutData.T(node);
                    DVE.OKE groupData = (object)nodeData as DVE.OKE;
                    if (groupData != null)
                    {
                        groupData.P(position);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a conflict graph over the layer's non-conflict edges. Edges sharing a non-normal
        /// source or target conflict, and crossing edges conflict. The edges returned are the nodes
        /// reported by AEE.P.
        /// </summary>
        private UBE FindStraightEdges(UBE edges, OBE conflicts)
        {
            zaldaNia.jalsaTro.Algorithms.Graph conflictGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
            IAC seenSources = new IAC();
            VSE sources = new VSE();
            IAC seenTargets = new IAC();
            VSE targets = new VSE();
            XBE edgeToNode = TJC.R();
            IEE nodeToEdge = TJC.L();
            for (YBE cursor = edges.DS(); cursor.O; cursor.G())
            {
                ABE edge = cursor.PE;
                if (conflicts.M(edge))
                {
                    continue;
                }
                if (seenSources.M(edge.O))
                {
                    sources.M(edge.O);
                }
                if (seenTargets.M(edge.G))
                {
                    targets.M(edge.G);
                }
                KSE conflictNode = conflictGraph.IE();
                edgeToNode.H(edge, conflictNode);
                nodeToEdge.H(conflictNode, edge);
            }

            for (REE cursor = sources.OS(); cursor.O; cursor.G())
            {
                KSE source = cursor.RE;
                HVE sourceData = layoutData.T(source);
                if (sourceData.SE == NormalType)
                {
                    continue;
                }
                ABE[] outEdges = new UBE(source.JE()).YS();
                for (int i = 0; i < outEdges.Length; i++)
                {
                    if (conflicts.M(outEdges[i]))
                    {
                        continue;
                    }
                    KSE first = (KSE)edgeToNode.Q(outEdges[i]);
                    for (int j = i + 1; j < outEdges.Length; j++)
                    {
                        if (conflicts.M(outEdges[j]))
                        {
                            continue;
                        }
                        KSE second = (KSE)edgeToNode.Q(outEdges[j]);
                        if (first.WE(second) == null)
                        {
                            conflictGraph.ZE(first, second);
                        }
                    }
                }
            }

            for (REE cursor = targets.OS(); cursor.O; cursor.G())
            {
                KSE target = cursor.RE;
                HVE targetData = layoutData.T(target);
                if (targetData.SE == NormalType)
                {
                    continue;
                }
                ABE[] inEdges = new UBE(target.DE()).YS();
                for (int i = 0; i < inEdges.Length; i++)
                {
                    if (conflicts.M(inEdges[i]))
                    {
                        continue;
                    }
                    KSE first = (KSE)edgeToNode.Q(inEdges[i]);
                    for (int j = i + 1; j < inEdges.Length; j++)
                    {
                        if (conflicts.M(inEdges[j]))
                        {
                            continue;
                        }
                        KSE second = (KSE)edgeToNode.Q(inEdges[j]);
                        if (first.WE(second) == null)
                        {
                            conflictGraph.ZE(first, second);
                        }
                    }
                }
            }

            ABE[] allEdges = edges.YS();
            for (int i = 0; i < allEdges.Length; i++)
            {
                ABE first = allEdges[i];
                if (conflicts.M(first))
                {
                    continue;
                }
                KSE firstNode = (KSE)edgeToNode.Q(first);
                for (int j = i + 1; j < allEdges.Length; j++)
                {
                    ABE second = allEdges[j];
                    if (conflicts.M(second))
                    {
                        continue;
                    }
                    if (!EdgesCross(first, second, layoutData))
                    {
                        continue;
                    }
                    KSE secondNode = (KSE)edgeToNode.Q(second);
                    conflictGraph.ZE(firstNode, secondNode);
                }
            }

            UBE result = new UBE();
            VSE independent = AEE.P(conflictGraph);
            for (REE cursor = independent.OS(); cursor.O; cursor.G())
            {
                ABE edge = (ABE)nodeToEdge.Q(cursor.RE);
                HVE sourceData = layoutData.T(edge.O);
                HVE targetData = layoutData.T(edge.G);
                // In balanced mode, edges touching a port node (source GRE.F or target GRE.V) are
                // dropped from the result.
                if (!Balanced || (sourceData.SE != GRE.F && targetData.SE != GRE.V))
                {
                    result.M(edge);
                }
            }
            return result;
        }

        /// <summary>
        /// Both edges must join the same two layers. Equal source J never counts as crossing, and
        /// neither does equal target J. For example, 0→2 with 1→1 crosses.
        /// </summary>
        private static bool EdgesCross(ABE first, ABE second, GVE data)
        {
            HVE firstSource = data.T(first.O);
            HVE secondSource = data.T(second.O);
            HVE firstTarget = data.T(first.G);
            HVE secondTarget = data.T(second.G);
            if (firstSource.M != secondSource.M || firstTarget.M != secondTarget.M)
            {
                throw new Exception("wrong input");
            }
            if (firstSource.J < secondSource.J && firstTarget.J > secondTarget.J)
            {
                return true;
            }
            if (firstSource.J <= secondSource.J)
            {
                return false;
            }
            return firstTarget.J < secondTarget.J;
        }

        /// <summary>
        /// Moves solved ranks layer by layer so every fixed node lands exactly on its current x (YC
        /// times Scale, minus the offset). Free nodes between fixed ones are shifted or stretched
        /// so their order is kept. It does nothing unless handleFixedNodes is set.
        /// </summary>
        private void ShiftFixedNodes(FZE graph, WVE layers, GVE data, int offset, int[] ranks, KSE[] nodeMap)
        {
            if (!handleFixedNodes)
            {
                return;
            }
            for (int i = 0; i < layers.V(); i++)
            {
                XVE layer = layers.R(i);
                KSE[] nodes = layer.Q.BC();
                // Nodes are visited in solved rank order, not list order, because the shift rules
                // below only work between consecutive fixed nodes on the axis.
                JVC.S((Array)nodes, new RankComparer(nodeMap, ranks));
                int lastFixed = -1;
                int lastShift = 0;
                for (int j = 0; j < nodes.Length; j++)
                {
                    KSE node = nodes[j];
                    if (!IsFixed(graph, data, node, false))
                    {
                        continue;
                    }
                    // This is the rank change needed to put this fixed node on its x. For example,
                    // x = 2 gives 5040; with offset 0 and rank 5000 the shift is 40.
                    int shift = MAC.S(MAC.I(graph.YC(node) * Scale)) - (offset + ranks[nodeMap[node.U].U]);
                    if (shift != 0 || lastShift != 0)
                    {
                        if (lastFixed == -1)
                        {
                            // Free nodes before the first fixed node move only when the shift is
                            // negative, so a fixed node pulled left takes its left neighbours with
                            // it and cannot pass them. A positive shift leaves them in place.
                            if (shift < 0)
                            {
                                for (int k = 0; k < j; k++)
                                {
                                    ranks[nodeMap[nodes[k].U].U] += shift;
                                }
                            }
                        }
                        else
                        {
                            int difference = shift - lastShift;
                            // The shift grows or stays the same from the previous fixed node. Free
                            // nodes in between get the previous shift plus half the growth. For
                            // example, lastShift 4 and shift 10 gives 7.
                            if (difference >= 0)
                            {
                                if (lastShift > 0)
                                {
                                    int middleShift = lastShift + difference / 2;
                                    for (int k = lastFixed + 1; k < j; k++)
                                    {
                                        ranks[nodeMap[nodes[k].U].U] += middleShift;
                                    }
                                }
                            }
                            else
                            {
                                // The shift shrinks, so the gap between the two fixed nodes
                                // closes. Free nodes are remapped linearly from the old interval
                                // [start, end] onto the new one. Start is the previous fixed
                                // node's rank before its own shift was applied.
                                int start = ranks[nodeMap[nodes[lastFixed].U].U] - lastShift;
                                int end = ranks[nodeMap[node.U].U];
                                for (int k = lastFixed + 1; k < j; k++)
                                {
                                    int nodeIndex = nodes[k].U;
                                    double ratio = (double)(ranks[nodeMap[nodeIndex].U] - start) / (double)(end - start);
                                    // Worked example: start 0, end 100, lastShift 10, shift 0. A
                                    // node at rank 50 has ratio 0.5 and becomes 10 + 0.5 × 90 =
                                    // 55.
                                    ranks[nodeMap[nodeIndex].U] = start + lastShift + MAC.S(MAC.I(ratio * (end + shift - (start + lastShift))));
                                }
                            }
                        }
                        // The fixed node is shifted only after the nodes before it, because line
                        // 2043 reads its unshifted rank.
                        ranks[nodeMap[node.U].U] += shift;
                    }
                    lastShift = shift;
                    lastFixed = j;
                }
                // Free nodes after the last fixed node follow only a positive shift, mirroring the
                // left-end rule at 2018.
                if (lastShift > 0 && lastFixed != -1)
                {
                    for (int k = lastFixed + 1; k < nodes.Length; k++)
                    {
                        ranks[nodeMap[nodes[k].U].U] += lastShift;
                    }
                }
            }
        }

        private void AddConstraintEdge(KSE from, KSE to, double minLength, double weight, zaldaNia.jalsaTro.Algorithms.Graph auxGraph, XBE weights, XBE minLengths)
        {
            AddConstraintEdge(from, to, minLength, MAC.S(MAC.I(weight)), auxGraph, weights, minLengths);
        }

        /// <summary>
        /// Lengths are rounded up in Scale units and non-positive lengths become 0. For example,
        /// 0.5 gives 1260 and 1.0001 gives 2521.
        /// </summary>
        private ABE AddConstraintEdge(KSE from, KSE to, double minLength, int weight, zaldaNia.jalsaTro.Algorithms.Graph auxGraph, XBE weights, XBE minLengths)
        {
            ABE edge = auxGraph.ZE(from, to);
            weights.G(edge, weight);
            if (minLength > 0d)
            {
                int length = MAC.S(Math.Ceiling(Scale * minLength));
                minLengths.G(edge, length);
            }
            else
            {
                minLengths.G(edge, 0);
            }
            return edge;
        }

        /// <summary>
        /// For example, minimum distance 10, left shift 2 and right shift 3 give 11. A null side
        /// contributes no shift.
        /// </summary>
        private double GetDistance(FZE graph, XVE layer, KSE left, KSE right, IEE shifts)
        {
            return GetMinimumDistance(graph, layer, left, right) - shifts.D(left) + shifts.D(right);
        }

        protected virtual double GetMinimumDistance(FZE graph, XVE layer, KSE left, KSE right)
        {
            // Two fixed nodes need no spacing, so their given positions are not pushed apart.
            // Without a calculator every distance is 0.
            if (handleFixedNodes && left != null && right != null && IsFixed(graph, layoutData, left, false) && IsFixed(graph, layoutData, right, false))
            {
                return 0d;
            }
            if (distanceCalculator == null)
            {
                return 0d;
            }
            return distanceCalculator.J(graph, layer, layoutData, left, right);
        }

        /// <summary>
        /// GRE.PortShiftType nodes always have a shift. WideType nodes have one only when wider
        /// than 1.
        /// </summary>
        private static bool HasPortShift(KSE node, FZE graph, GVE data)
        {
            GRE type = data.T(node).SE;
            if (type == PortShiftType)
            {
                return true;
            }
            if (type == WideType)
            {
                return graph.SN(node) > 1d;
            }
            return false;
        }

        private static bool IsGroupingNode(KSE node, GVE data)
        {
            return data.T(node).SE == GRE.S;
        }

        /// <summary>
        /// For GRE.S ends, the aligned edge's end is moved to the recorded shift and the other ends
        /// are spread evenly towards the node's side. Nothing changes when the edge has no free
        /// ports.
        /// </summary>
        private void AdjustEdgeGroup(ABE edge, FZE graph, GVE data, double spacing, bool useMaximum, IEE shifts)
        {
            UVE edgeData = data.L(edge);
            if (!HasFreePorts(edgeData, false))
            {
                return;
            }
            if (IsGroupingNode(edge.O, data))
            {
                double shift = shifts.D(edge.O);
                MBE ends = CollectOutEnds(edge.O, data, graph);
                MBE before = new MBE();
                MBE after = new MBE();
                bool found = false;
                for (JU cursor = ends.JE(); cursor.O; cursor.G())
                {
                    EdgeEnd end = (EdgeEnd)cursor.SE;
                    if (end.Refers(edge))
                    {
                        found = true;
                        end.LocalOffset = new RY(shift, end.LocalOffset.P);
                    }
                    else if (found)
                    {
                        after.M(end);
                    }
                    else
                    {
                        before.M(end);
                    }
                }
                double halfWidth = graph.SN(edge.O) / 2d;
                int beforeCount = useMaximum ? Math.Max(before.Count, after.Count) : before.Count;
                // For example, half width 20, shift 0, 3 ends before and spacing 0.5 give a step
                // of 20 / 3.5 ≈ 5.71, so the ends sit at about -5.71, -11.43 and -17.14.
                // useMaximum uses the larger count on both sides, which gives equal steps.
                double beforeStep = Math.Max(0d, (halfWidth + shift) / (beforeCount + spacing));
                double position = shift;
                before.WE();
                for (JU cursor = before.JE(); cursor.O; cursor.G())
                {
                    EdgeEnd end = (EdgeEnd)cursor.SE;
                    position -= beforeStep;
                    end.LocalOffset = new RY(position, end.LocalOffset.P);
                }
                int afterCount = useMaximum ? Math.Max(before.Count, after.Count) : after.Count;
                double afterStep = Math.Max(0d, (halfWidth - shift) / (afterCount + spacing));
                position = shift;
                for (JU cursor = after.JE(); cursor.O; cursor.G())
                {
                    EdgeEnd end = (EdgeEnd)cursor.SE;
                    position += afterStep;
                    end.LocalOffset = new RY(position, end.LocalOffset.P);
                }
            }
            if (!IsGroupingNode(edge.G, data))
            {
                return;
            }
            double targetShift = shifts.D(edge.G);
            MBE targetEnds = CollectInEnds(edge.G, data, graph);
            UBE targetBefore = new UBE();
            UBE targetAfter = new UBE();
            bool targetFound = false;
            for (JU cursor = targetEnds.JE(); cursor.O; cursor.G())
            {
                EdgeEnd end = (EdgeEnd)cursor.SE;
                if (end.Refers(edge))
                {
                    targetFound = true;
                    end.OppositeOffset = new RY(targetShift, end.OppositeOffset.P);
                }
                else if (targetFound)
                {
                    targetAfter.M(end);
                }
                else
                {
                    targetBefore.M(end);
                }
            }
            double targetHalfWidth = graph.SN(edge.G) / 2d;
            int targetBeforeCount = useMaximum ? Math.Max(targetBefore.Count, targetAfter.Count) : targetBefore.Count;
            double targetBeforeStep = Math.Max(0d, (targetHalfWidth + targetShift) / (targetBeforeCount + spacing));
            double targetPosition = targetShift;
            targetBefore.WE();
            for (JU cursor = targetBefore.JE(); cursor.O; cursor.G())
            {
                EdgeEnd end = (EdgeEnd)cursor.SE;
                targetPosition -= targetBeforeStep;
                end.OppositeOffset = new RY(targetPosition, end.OppositeOffset.P);
            }
            int targetAfterCount = useMaximum ? Math.Max(targetBefore.Count, targetAfter.Count) : targetAfter.Count;
            double targetAfterStep = Math.Max(0d, (targetHalfWidth - targetShift) / (targetAfterCount + spacing));
            targetPosition = targetShift;
            for (JU cursor = targetAfter.JE(); cursor.O; cursor.G())
            {
                EdgeEnd end = (EdgeEnd)cursor.SE;
                targetPosition += targetAfterStep;
                end.OppositeOffset = new RY(targetPosition, end.OppositeOffset.P);
            }
        }

        /// <summary>
        /// Ends whose opposite point lies inside the node become anchors placed straight below or
        /// above. The remaining ends are spread between anchors by DistributeEnds. With no anchor,
        /// nothing moves.
        /// </summary>
        private void DistributeNodePorts(KSE node, FZE graph, GVE data, double spacing, bool outgoing)
        {
            double left = graph.XC(node);
            double right = left + graph.SN(node);
            if (outgoing)
            {
                MBE ends = CollectOutEnds(node, data, graph);
                MBE anchors = new MBE();
                double lastX = left;
                MBE groups = new MBE();
                MBE group = new MBE();
                int remaining = ends.Count;
                for (JU cursor = ends.JE(); cursor.O; cursor.G())
                {
                    EdgeEnd end = (EdgeEnd)cursor.SE;
                    remaining--;
                    double x = end.OppositePoint.S;
                    // An anchor needs room for the pending group (3 units per end, plus 1) to its
                    // left, and for every remaining end (3 units each, plus 1) to its right. For
                    // example, lastX 0 with 2 pending ends needs x > 9.
                    if (CanMove(end, graph, true) && x > lastX
                        && x - lastX > MinimumPortDistance * (group.Count + 1)
                        && right - x > MinimumPortDistance * (remaining + 1))
                    {
                        lastX = end.OppositePoint.S;
                        end.LocalPoint = new RY(lastX, end.LocalPoint.P);
                        anchors.M(end);
                        groups.M(group);
                        group = new MBE();
                    }
                    else
                    {
                        group.M(end);
                    }
                }
                if (anchors.G)
                {
                    return;
                }
                groups.M(group);
                DistributeEnds((EdgeEnd[])anchors.GE(new EdgeEnd[anchors.Count]), groups, graph, true, spacing, false);
                return;
            }
            MBE inEnds = CollectInEnds(node, data, graph);
            MBE inAnchors = new MBE();
            double lastInX = left;
            MBE inGroups = new MBE();
            MBE inGroup = new UBE();
            int inRemaining = inEnds.Count;
            for (JU cursor = inEnds.JE(); cursor.O; cursor.G())
            {
                EdgeEnd end = (EdgeEnd)cursor.SE;
                inRemaining--;
                double x = end.LocalPoint.S;
                if (CanMove(end, graph, false) && x > lastInX
                    && x - lastInX > MinimumPortDistance * (inGroup.Count + 1)
                    && right - x > MinimumPortDistance * (inRemaining + 1))
                {
                    lastInX = end.LocalPoint.S;
                    end.OppositePoint = new RY(lastInX, end.OppositePoint.P);
                    inAnchors.M(end);
                    inGroups.M(inGroup);
                    inGroup = new MBE();
                }
                else
                {
                    inGroup.M(end);
                }
            }
            if (inAnchors.G)
            {
                return;
            }
            inGroups.M(inGroup);
            DistributeEnds((EdgeEnd[])inAnchors.GE(new EdgeEnd[inAnchors.Count]), inGroups, graph, false, spacing, false);
        }

        /// <summary>
        /// An end can move only without a constraint, or with a constraint that lacks D and has U
        /// (local) or H (opposite). The point must also lie strictly inside the node's box, so a
        /// point on the border does not qualify.
        /// </summary>
        private static bool CanMove(EdgeEnd end, FZE graph, bool local)
        {
            if (local)
            {
                AY box = graph.PN(end.LocalNode);
                double x = end.OppositePoint.S;
                RHE constraint = end.LocalConstraint;
                if (constraint != null && (constraint.D || !constraint.U))
                {
                    return false;
                }
                if (!(x > box.KS))
                {
                    return false;
                }
                return x < box.KS + box.HE;
            }
            AY oppositeBox = graph.PN(end.OppositeNode);
            double localX = end.LocalPoint.S;
            RHE oppositeConstraint = end.OppositeConstraint;
            if (oppositeConstraint != null && (oppositeConstraint.D || !oppositeConstraint.H))
            {
                return false;
            }
            if (!(localX > oppositeBox.KS))
            {
                return false;
            }
            return localX < oppositeBox.KS + oppositeBox.HE;
        }

        /// <summary>
        /// groups has one more entry than anchors: group i holds the ends left of anchor i, and the
        /// last group the ends right of the last anchor.
        /// </summary>
        private void DistributeEnds(EdgeEnd[] anchors, MBE groups, FZE graph, bool outgoing, double spacing, bool uniform)
        {
            if (anchors == null || anchors.Length == 0)
            {
                return;
            }
            int maxGroupSize = 0;
            if (uniform)
            {
                for (JU cursor = groups.JE(); cursor.O; cursor.G())
                {
                    MBE group = (MBE)cursor.SE;
                    maxGroupSize = Math.Max(maxGroupSize, group.Count);
                }
            }
            JU groupCursor = groups.JE();
            double lastX = outgoing ? graph.XC(anchors[0].LocalNode) : graph.XC(anchors[0].OppositeNode);
            for (int i = 0; i < anchors.Length; i++)
            {
                EdgeEnd anchor = anchors[i];
                double anchorX = outgoing ? anchor.LocalPoint.S : anchor.OppositePoint.S;
                MBE group = (MBE)groupCursor.SE;
                if (!group.G)
                {
                    int size = uniform ? maxGroupSize : group.Count;
                    // The first group shares the space from the node's left side using size +
                    // spacing. Inner groups split the gap between anchors into size + 1 steps. For
                    // example, anchors at 10 and 30 with 3 ends give step 5 and positions 25, 20,
                    // 15.
                    double divisor = i == 0 ? size + spacing : size + 1;
                    double step = (anchorX - lastX) / divisor;
                    group.WE();
                    double x = anchorX;
                    for (JU cursor = group.JE(); cursor.O; cursor.G())
                    {
                        EdgeEnd end = (EdgeEnd)cursor.SE;
                        x -= step;
                        if (outgoing)
                        {
                            end.LocalPoint = new RY(x, end.LocalPoint.P);
                        }
                        else
                        {
                            end.OppositePoint = new RY(x, end.OppositePoint.P);
                        }
                    }
                }
                lastX = anchorX;
                groupCursor.G();
            }
            MBE lastGroup = (MBE)groupCursor.SE;
            if (lastGroup.G)
            {
                return;
            }
            EdgeEnd lastAnchor = anchors[anchors.Length - 1];
            double rightX = outgoing
                ? graph.XC(lastAnchor.LocalNode) + graph.SN(lastAnchor.LocalNode)
                : graph.XC(lastAnchor.OppositeNode) + graph.SN(lastAnchor.OppositeNode);
            int lastSize = uniform ? maxGroupSize : lastGroup.Count;
            // Ends after the last anchor are spaced towards the node's right side with size +
            // spacing steps.
            double lastStep = (rightX - lastX) / (lastSize + spacing);
            double position = lastX;
            for (JU cursor = lastGroup.JE(); cursor.O; cursor.G())
            {
                EdgeEnd end = (EdgeEnd)cursor.SE;
                position += lastStep;
                if (outgoing)
                {
                    end.LocalPoint = new RY(position, end.LocalPoint.P);
                }
                else
                {
                    end.OppositePoint = new RY(position, end.OppositePoint.P);
                }
            }
        }

        /// <summary>
        /// Null constraints count as free. Strong (D) constraints block unless allowStrong is set,
        /// a source constraint needs U, and a target constraint needs H.
        /// </summary>
        private static bool HasFreePorts(UVE edgeData, bool allowStrong)
        {
            RHE sourceConstraint = edgeData.J;
            if (sourceConstraint != null)
            {
                if (sourceConstraint.D && !allowStrong)
                {
                    return false;
                }
                if (!sourceConstraint.U)
                {
                    return false;
                }
            }
            RHE targetConstraint = edgeData.O;
            if (targetConstraint == null)
            {
                return true;
            }
            if (targetConstraint.D && !allowStrong)
            {
                return false;
            }
            return targetConstraint.H;
        }

        /// <summary>
        /// Out-edges without a strong source constraint, plus same-layer edges constrained to DME.L
        /// at this node, sorted by local point x. Same-layer edges ending here are added reversed,
        /// so this node is the local end.
        /// </summary>
        private MBE CollectOutEnds(KSE node, GVE data, FZE graph)
        {
            MBE ends = new MBE();
            for (YBE cursor = node.JE(); cursor.O; cursor.G())
            {
                ABE edge = cursor.PE;
                UVE edgeData = data.L(edge);
                if (edgeData.J == null || !edgeData.J.D)
                {
                    ends.M(new EdgeEnd(edge, graph, data, false));
                }
            }
            HVE nodeData = data.T(node);
            if (nodeData.W() > 0)
            {
                for (QEE cell = nodeData.G; cell != null; cell = cell.T())
                {
                    ABE edge = (ABE)cell.K;
                    UVE edgeData = data.L(edge);
                    if (edge.O == node && edgeData.J != null && !edgeData.J.D && edgeData.J.J == DME.L)
                    {
                        ends.M(new EdgeEnd(edge, graph, data, false));
                    }
                    else if (edge.G == node && edgeData.O != null && !edgeData.O.D && edgeData.O.J == DME.L)
                    {
                        ends.M(new EdgeEnd(edge, graph, data, true));
                    }
                }
            }
            ends.XE(new LocalPointComparer());
            return ends;
        }

        /// <summary>
        /// Mirror of CollectOutEnds using DME.P, sorted by opposite point, which is this node's end
        /// for ordinary in-edges.
        /// </summary>
        private MBE CollectInEnds(KSE node, GVE data, FZE graph)
        {
            MBE ends = new UBE();
            for (YBE cursor = node.DE(); cursor.O; cursor.G())
            {
                ABE edge = cursor.PE;
                UVE edgeData = data.L(edge);
                if (edgeData.O == null || !edgeData.O.D)
                {
                    ends.M(new EdgeEnd(edge, graph, data, false));
                }
            }
            HVE nodeData = data.T(node);
            if (nodeData.W() > 0)
            {
                for (QEE cell = nodeData.G; cell != null; cell = cell.T())
                {
                    ABE edge = (ABE)cell.K;
                    UVE edgeData = data.L(edge);
                    if (edge.G == node && edgeData.O != null && !edgeData.O.D && edgeData.O.J == DME.P)
                    {
                        ends.M(new EdgeEnd(edge, graph, data, false));
                    }
                    else if (edge.O == node && edgeData.J != null && !edgeData.J.D && edgeData.J.J == DME.P)
                    {
                        ends.M(new EdgeEnd(edge, graph, data, true));
                    }
                }
            }
            ends.XE(new OppositePointComparer());
            return ends;
        }

        /// <summary>
        /// Per layer, every in-edge starts unaligned. Edges with alignment weight and free ports
        /// (strong constraints allowed) then compete in SelectNonCrossing. The positions array is
        /// indexed by node U.
        /// </summary>
        private void MarkWeightedEdges(FZE graph, WVE layers, GVE data, XBE alignedEdges, OBE alignProvider)
        {
            int[] positions = new int[graph.BS];
            int layerCount = layers.V();
            int position = 0;
            for (REE cursor = layers.R(0).Q.OS(); cursor.O; cursor.G())
            {
                positions[cursor.RE.U] = position++;
            }
            for (int i = 1; i < layerCount; i++)
            {
                MBE segments = new MBE();
                position = 0;
                for (REE cursor = layers.R(i).Q.OS(); cursor.O; cursor.G())
                {
                    KSE node = cursor.RE;
                    positions[node.U] = position++;
                    for (YBE edgeCursor = node.DE(); edgeCursor.O; edgeCursor.G())
                    {
                        ABE edge = edgeCursor.PE;
                        UVE edgeData = data.L(edge);
                        alignedEdges.U(edge, false);
                        double weight = GetAlignmentWeight(graph, edge, data, alignProvider);
                        if (weight > 0d && HasFreePorts(edgeData, true))
                        {
                            Segment segment = new Segment(positions[edge.O.U], positions[edge.G.U], edge, weight);
                            segments.M(segment);
                        }
                    }
                }
                SelectNonCrossing(segments, alignedEdges);
            }
        }

        /// <summary>
        /// The port group value of the original edge, plus 1 when the provider aligns the target
        /// with this source. Without a port group provider the result is 0 or 1.
        /// </summary>
        private int GetAlignmentWeight(FZE graph, ABE edge, GVE data, OBE alignProvider)
        {
            UVE edgeData = data.L(edge);
            ABE original = edgeData.Q != null ? edgeData.Q : edge;
            OBE portGroupProvider = graph.RE(OPE.EC);
            bool aligned = alignProvider != null && alignProvider.Q(edge.G) == (object)edge.O;
            if (portGroupProvider != null)
            {
                return portGroupProvider.J(original) + (aligned ? 1 : 0);
            }
            if (aligned)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Greedy selection: the heaviest segment wins, with ties going to the smallest K.KE. Its
        /// conflict neighbours are removed, and this repeats until no segment is left.
        /// </summary>
        private void SelectNonCrossing(MBE segments, XBE selected)
        {
            zaldaNia.jalsaTro.Algorithms.Graph conflictGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
            IEE nodeToSegment = TJC.L();
            for (JU cursor = segments.JE(); cursor.O; cursor.G())
            {
                Segment segment = (Segment)cursor.SE;
                segment.K = conflictGraph.IE();
                nodeToSegment.H(segment.K, segment);
            }
            MBE sorted = new MBE((DES)segments);
            sorted.XE(new TargetOrderComparer());
            for (JU cursor = segments.JE(); cursor.O; cursor.G())
            {
                Segment segment = (Segment)cursor.SE;
                for (JU otherCursor = sorted.JE(); otherCursor.O; otherCursor.G())
                {
                    Segment other = (Segment)otherCursor.SE;
                    if (other == segment)
                    {
                        continue;
                    }
                    // sorted is in target order, so only segments with a target no larger than
                    // this one's are compared. Pairs in the other order are found when the roles
                    // swap.
                    if (other.P > segment.P)
                    {
                        break;
                    }
                    if (!SegmentsCross(segment, other))
                    {
                        continue;
                    }
                    if (conflictGraph.LS(other.K, segment.K))
                    {
                        continue;
                    }
                    conflictGraph.ZE(segment.K, other.K);
                }
            }
            sorted.XE(new WeightDescendingComparer());
            Segment best = PickBestSegment(sorted);
            while (best != null)
            {
                selected.U(best.R, true);
                for (REE cursor = best.K.HE(); cursor.O; cursor.G())
                {
                    KSE neighbor = cursor.RE;
                    Segment conflicting = (Segment)nodeToSegment.Q(neighbor);
                    conflictGraph.QE(conflicting.K);
                    conflicting.K = null;
                }
                conflictGraph.QE(best.K);
                best = PickBestSegment(sorted);
            }
        }

        private Segment PickBestSegment(MBE segments)
        {
            double bestWeight = double.MinValue;
            int bestDegree = int.MaxValue;
            QEE bestCell = null;
            for (QEE cell = segments.LE; cell != null; cell = cell.T())
            {
                Segment segment = (Segment)cell.K;
                if (segment.K == null)
                {
                    continue;
                }
                // The list is sorted by weight, descending, so the scan stops at the first lighter
                // segment. Only the top weight tier is considered, and removed segments (K null)
                // are skipped.
                if (!(segment.L >= bestWeight))
                {
                    break;
                }
                if (segment.K.KE >= bestDegree)
                {
                    continue;
                }
                bestWeight = segment.L;
                bestDegree = segment.K.KE;
                bestCell = cell;
            }
            if (bestCell != null)
            {
                return (Segment)segments.ME(bestCell);
            }
            return null;
        }

        /// <summary>
        /// Unlike EdgesCross, sharing a source or target position counts as a conflict here. Among
        /// segments chosen together, no two share a source or target position.
        /// </summary>
        private static bool SegmentsCross(Segment first, Segment second)
        {
            if (first.S == second.S || first.P == second.P)
            {
                return true;
            }
            if (first.S < second.S)
            {
                return first.P > second.P;
            }
            return first.P < second.P;
        }

        /// <summary>
        /// Orders edges by the J of their target's data. It reads layoutData, so it is only valid
        /// during AssignSequenceCoordinates.
        /// </summary>
        private sealed class TargetPositionComparer : IComparer
        {
            private readonly SimplexNodePlacer placer;

            public TargetPositionComparer(SimplexNodePlacer placer)
            {
                this.placer = placer;
            }

            public int Compare(object o1, object o2)
            {
                return TLE.I(placer.layoutData.T(((ABE)o1).G).J, placer.layoutData.T(((ABE)o2).G).J);
            }
        }

        private sealed class SourcePositionComparer : IComparer
        {
            private readonly SimplexNodePlacer placer;

            public SourcePositionComparer(SimplexNodePlacer placer)
            {
                this.placer = placer;
            }

            public int Compare(object o1, object o2)
            {
                return TLE.I(placer.layoutData.T(((ABE)o1).O).J, placer.layoutData.T(((ABE)o2).O).J);
            }
        }

        private sealed class DegreeComparer : IComparer
        {
            public DegreeComparer()
            {
            }

            public int Compare(object o1, object o2)
            {
                return TLE.I(((NodeSide)o1).Degree, ((NodeSide)o2).Degree);
            }
        }

        private class NodeSide
        {
            internal KSE Node;
            internal bool Outgoing;
            internal int Degree;

            internal NodeSide(KSE node, bool outgoing, int degree)
            {
                Node = node;
                Outgoing = outgoing;
                Degree = degree;
            }
        }

        /// <summary>
        /// Orders nodes by the solved rank of their aux node, so nodes sharing an aux node compare
        /// equal.
        /// </summary>
        private sealed class RankComparer : IComparer
        {
            private readonly KSE[] nodeMap;
            private readonly int[] ranks;

            public RankComparer(KSE[] nodeMap, int[] ranks)
            {
                this.nodeMap = nodeMap;
                this.ranks = ranks;
            }

            public int Compare(object o1, object o2)
            {
                KSE first = nodeMap[((KSE)o1).U];
                KSE second = nodeMap[((KSE)o2).U];
                return TLE.I(ranks[first.U], ranks[second.U]);
            }
        }

        /// <summary>
        /// An edge seen from one of its nodes. With reversed set, the target is the local end and
        /// all point, offset and constraint accessors swap sides.
        /// </summary>
        private class EdgeEnd
        {
            private ABE edge;
            private RHE localConstraint;
            private RHE oppositeConstraint;
            private FZE graph;
            private bool reversed;

            internal EdgeEnd(ABE edge, FZE graph, GVE data, bool reversed)
            {
                this.edge = edge;
                this.graph = graph;
                UVE edgeData = data.L(edge);
                localConstraint = reversed ? edgeData.O : edgeData.J;
                oppositeConstraint = reversed ? edgeData.J : edgeData.O;
                this.reversed = reversed;
            }

            public virtual KSE LocalNode
            {
                get { return reversed ? edge.G : edge.O; }
            }

            public virtual KSE OppositeNode
            {
                get { return reversed ? edge.O : edge.G; }
            }

            public virtual RHE LocalConstraint
            {
                get { return localConstraint; }
            }

            public virtual RHE OppositeConstraint
            {
                get { return oppositeConstraint; }
            }

            public virtual ABE Edge
            {
                get { return edge; }
            }

            public virtual bool Refers(ABE other)
            {
                return edge.Equals(other);
            }

            public virtual RY LocalPoint
            {
                get { return reversed ? graph.ON(edge) : graph.YN(edge); }
                set
                {
                    if (reversed)
                    {
                        graph.WN(edge, value);
                        return;
                    }
                    graph.GN(edge, value);
                }
            }

            public virtual RY OppositePoint
            {
                get { return reversed ? graph.YN(edge) : graph.ON(edge); }
                set
                {
                    if (reversed)
                    {
                        graph.GN(edge, value);
                        return;
                    }
                    graph.WN(edge, value);
                }
            }

            public virtual RY LocalOffset
            {
                get { return reversed ? graph.JN(edge) : graph.DN(edge); }
                set
                {
                    if (reversed)
                    {
                        graph.UN(edge, value);
                        return;
                    }
                    graph.HN(edge, value);
                }
            }

            public virtual RY OppositeOffset
            {
                get { return reversed ? graph.DN(edge) : graph.JN(edge); }
                set
                {
                    if (reversed)
                    {
                        graph.HN(edge, value);
                        return;
                    }
                    graph.UN(edge, value);
                }
            }
        }

        private sealed class LocalPointComparer : IComparer
        {
            public LocalPointComparer()
            {
            }

            public int Compare(object o1, object o2)
            {
                EdgeEnd first = (EdgeEnd)o1;
                EdgeEnd second = (EdgeEnd)o2;
                return TLE.I(first.LocalPoint.S, second.LocalPoint.S);
            }
        }

        private sealed class OppositePointComparer : IComparer
        {
            public OppositePointComparer()
            {
            }

            public int Compare(object o1, object o2)
            {
                EdgeEnd first = (EdgeEnd)o1;
                EdgeEnd second = (EdgeEnd)o2;
                return TLE.I(first.OppositePoint.S, second.OppositePoint.S);
            }
        }

        internal class Segment
        {
            internal int S;
            internal int P;
            internal double L;
            internal UBE T;
            internal ABE R;
            internal KSE K;

            internal Segment(int sourcePosition, int targetPosition, ABE edge, double weight)
            {
                S = sourcePosition;
                P = targetPosition;
                T = new UBE();
                R = edge;
                L = weight;
            }
        }

        private class TargetOrderComparer : IComparer
        {
            public TargetOrderComparer()
            {
            }

            public virtual int Compare(object o1, object o2)
            {
                Segment first = (Segment)o1;
                Segment second = (Segment)o2;
                return TLE.I(first.P, second.P);
            }
        }

        private class WeightDescendingComparer : IComparer
        {
            public WeightDescendingComparer()
            {
            }

            public virtual int Compare(object o1, object o2)
            {
                Segment first = (Segment)o1;
                Segment second = (Segment)o2;
                return TLE.I(second.L, first.L);
            }
        }

        /// <summary>
        /// First is the proxy at the left endpoint and Second the one at the right. Each can be set
        /// only once.
        /// </summary>
        private class ProxyPair
        {
            private KSE first;
            private KSE second;

            public ProxyPair()
            {
            }

            public virtual KSE First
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

            public virtual KSE Second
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
