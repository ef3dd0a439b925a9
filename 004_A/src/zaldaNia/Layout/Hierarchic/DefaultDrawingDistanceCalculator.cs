using System;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Hierarchic
{
    /// <summary>
    /// Default minimum node distance calculator for hierarchical layout.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class first tries to determine a minimum distance between
    /// two nodes based on their node type (simple vs. edge at group
    /// nodes), the associated edge the node is created for and the
    /// routing style of this edge. The routing style is used to determine whether the
    /// node or the edge will be horizontal or vertical and the edge type dependent
    /// minimum distance (see <see cref="NodeToNodeDistance"/>, <see cref="NodeToEdgeDistance"/>,
    /// and <see cref="EdgeToEdgeDistance"/>) is applied. If the <see cref="AdaptiveMinimumEdgeDistanceEnabled"/>
    /// property is set to true, the distance computed by this class may be
    /// reduced by an adaptive calculation.
    /// </para>
    /// <para>
    /// Furthermore, loops and same layer edges with octilinear or polyline routing
    /// enlarge the distance so that their segments fit between the nodes.
    /// </para>
    /// </remarks>
    /// <seealso cref="IDrawingDistanceCalculator.GetMinDistance(LayoutGraph,ILayer,ILayoutDataProvider,Node,Node)"/>
    /// <seealso cref="EdgeRoutingStyle"/>
    public class DefaultDrawingDistanceCalculator : IDrawingDistanceCalculator
    {
        private TypeBasedDrawingDistanceCalculator tbmndc;
        private DrawingDistanceCalculator amndc;
        private HaloAwareDistanceCalculator dcmndc;
        private BorderDistanceCalculator blc;
        private double nodeToNodeDistance = 30;
        private double nodeToEdgeDistance = 15;
        private double edgeToEdgeDistance = 20;
        private bool orthogonalEdgeRouting;
        private double minBorderLinceDistance;
        private EdgeLabelPlacer orientationLayouter;

        /// <summary>
        /// Creates a new instance.
        /// </summary>        
        public DefaultDrawingDistanceCalculator()
        {
            tbmndc = new TypeBasedDrawingDistanceCalculator();
            amndc = new DrawingDistanceCalculator();
            dcmndc = new HaloAwareDistanceCalculator();
            blc = new BorderDistanceCalculator();
        }

        /// <inheritdoc/>
        public virtual void Initialize(LayoutGraph graph, ILayers layers, ILayoutDataProvider dpKey)
        {
            // The child calculators copy the current settings on each Initialize, so property
            // changes made after this call take effect only at the next layout run.
            tbmndc.EdgeToEdgeDistance = EdgeToEdgeDistance;
            tbmndc.NodeToNodeDistance = NodeToNodeDistance;
            tbmndc.NodeToEdgeDistance = NodeToEdgeDistance;
            tbmndc.Compaction = Compaction;
            tbmndc.Initialize(graph, layers, dpKey);

            // The adaptive calculator works with the larger of the two edge distances, so an
            // adapted result is only taken when it falls below EdgeToEdgeDistance, as
            // GetMinDistance checks.
            amndc.DrawingDistance = Math.Max(EdgeToEdgeDistance, NodeToEdgeDistance);
            amndc.Initialize(graph, layers, dpKey);

            dcmndc.Initialize(graph, layers, dpKey);
            dcmndc.Enabled = Compaction;

            blc.Initialize(graph, layers, dpKey);

            // The minimum border line distance is read from a graph-level data provider under this
            // key. Without one, the value from the previous Initialize call is kept, and it starts
            // at zero.
            IDataProvider dp = graph.GetDataProvider("y.layout.hierarchic.incremental.HierarchicLayouter.minBorderLineDist");
            if (dp != null)
            {
                minBorderLinceDistance = dp.GetDouble(graph);
            }

            // Cached here because GetMinDistance hands it to LayerSpacingHelper. OrientationDelta
            // looks the instance up again on each call.
            orientationLayouter = EdgeLabelPlacer.GetInstance(graph);
        }

        /// <inheritdoc/>
        public virtual void Dispose(LayoutGraph graph, ILayers layers, ILayoutDataProvider dpKey)
        {
            tbmndc.Dispose(graph, layers, dpKey);
            amndc.Dispose(graph, layers, dpKey);
            dcmndc.Dispose(graph, layers, dpKey);
            blc.Dispose(graph, layers, dpKey);
        }

        /// <summary>
        /// Specifies whether or not to adaptively alter the node distance for proxy nodes.
        /// </summary>
        /// <remarks>
        /// The default is true.
        /// </remarks>
        public virtual bool AdaptiveMinimumEdgeDistanceEnabled { get; set; } = true;

        /// <summary>
        /// Specifies whether or not node sizes and border line should be optimized.
        /// </summary>
        public virtual bool Compaction
        {
            get
            {
                return orthogonalEdgeRouting;
            }
            // Called from the constructor chain's field initializers too, so the children may
            // still be null here. The null checks keep the setter usable before the constructor
            // body runs.
            set
            {
                orthogonalEdgeRouting = value;
                if (tbmndc != null)
                {
                    tbmndc.Compaction = value;
                }
                if (dcmndc != null)
                {
                    dcmndc.Enabled = value;
                }
            }
        }

        private static readonly double sqrt2 = Math.Sqrt(2);
        /// <summary>
        /// Returns extra width to add on top of the base distance for octilinear or polyline loops
        /// and same-layer edges. For example, a minimum octilinear segment length of 14.14 gives
        /// 14.14 / sqrt2 = 10, and a group proxy adds twice that, 20.
        /// </summary>
        private double DistanceModificationForBackLoops(LayoutGraph graph, ILayoutDataProvider dpKey, Node left, Node right)
        {
            double redistribution = 0;
            var leftLoopProxyHandled = false;
            if (left != null)
            {
                var leftData = dpKey.GetNodeData(left);
                var leftType = leftData.Type;
                // Self loops route out and back on the same side, so they later count the diagonal
                // twice. Back loops and same-layer edges count it once.
                var lfLoop = leftType == NodeDataType.SelfLoopSource || leftType == NodeDataType.SelfLoopTarget;
                var lfAdjust = lfLoop || leftType == NodeDataType.SameLayerEdge;

                if (!lfAdjust)
                {
                    if (leftType == NodeDataType.BackLoopSource)
                    {
                        lfAdjust = true;
                    }
                    else if (leftData.Type == NodeDataType.ProxyForEdgeAtGroup
                             && right != null)
                    {
                        double minimalPolylineDistance = 0;
                        // Scans the same-layer edges stored for the proxy and keeps only the
                        // largest requirement among edges that connect to the right node, either
                        // directly or through its own proxy.
                        for (var cell = leftData.FirstSameLayerEdgeCell; cell != null; cell = cell.Succ())
                        {
                            var edge = (Edge)cell.Info;
                            if (right == edge.Target || right == edge.Source || IsGroupProxyNodeForEdge(right, edge, dpKey))
                            {
                                var edgeData = dpKey.GetEdgeData(edge);
                                var descriptor = edgeData.EdgeLayoutDescriptor;
                                if (descriptor != null)
                                {
                                    var style = descriptor.RoutingStyle.SameLayerEdgeRoutingStyle;
                                    if (style == EdgeRoutingStyle.Octilinear || style == EdgeRoutingStyle.Polyline)
                                    {
                                        var dist = Math.Max(0, descriptor.MinimumOctilinearSegmentLength / sqrt2);
                                        minimalPolylineDistance = Math.Max(minimalPolylineDistance, dist);
                                        // This stops the right-hand pass from adding the same
                                        // polyline space a second time for the same pair.
                                        leftLoopProxyHandled = true;
                                    }
                                }
                            }
                        }
                        redistribution += 2 * minimalPolylineDistance;
                    }
                }

                if (lfAdjust)
                {
                    var center = leftData.AssociatedNode;
                    var edge = leftData.AssociatedEdge;
                    var eData = dpKey.GetEdgeData(edge);
                    var descriptor = eData.EdgeLayoutDescriptor;
                    // Only applies when the left node lies left of its associated node, meaning
                    // the loop bulges into the gap toward the right node.
                    if (descriptor != null
                        && graph.GetCenterX(left) < graph.GetCenterX(center))
                    {
                        var edgeRoutingStyle = descriptor.RoutingStyle;

                        if ((lfLoop && edgeRoutingStyle.BackLoopRoutingStyle == EdgeRoutingStyle.Octilinear)
                            || ((leftType == NodeDataType.SameLayerEdge && edgeRoutingStyle.SameLayerEdgeRoutingStyle == EdgeRoutingStyle.Octilinear)
                            || (leftType == NodeDataType.BackLoopSource && edgeRoutingStyle.DefaultEdgeRoutingStyle == EdgeRoutingStyle.Octilinear)))
                        {
                            var amount = ComputeOctRoutingLengthModificationAmount(eData);
                            // A self loop needs room for both of its diagonal segments, so it gets
                            // twice the amount.
                            redistribution += lfLoop ? 2 * amount : amount;
                        }
                    }
                }
            }
            if (right != null)
            {
                var rightData = dpKey.GetNodeData(right);
                var rightType = rightData.Type;
                var rtLoop = rightType == NodeDataType.SelfLoopSource || rightType == NodeDataType.SelfLoopTarget;
                var rtAdjust = rtLoop || rightType == NodeDataType.SameLayerEdge;

                if (!rtAdjust)
                {
                    if (rightType == NodeDataType.BackLoopSource)
                    {
                        rtAdjust = true;
                    }
                    else if (rightData.Type == NodeDataType.ProxyForEdgeAtGroup
                        && left != null
                        && !leftLoopProxyHandled)
                    {
                        double minimalPolylineDistance = 0;
                        for (var cell = rightData.FirstSameLayerEdgeCell; cell != null; cell = cell.Succ())
                        {
                            var edge = (Edge)cell.Info;
                            if (left == edge.Target || left == edge.Source || IsGroupProxyNodeForEdge(left, edge, dpKey))
                            {
                                var edgeData = dpKey.GetEdgeData(edge);
                                var descriptor = edgeData.EdgeLayoutDescriptor;
                                if (descriptor != null)
                                {
                                    var style = descriptor.RoutingStyle.SameLayerEdgeRoutingStyle;
                                    if (style == EdgeRoutingStyle.Octilinear || style == EdgeRoutingStyle.Polyline)
                                    {
                                        var dist = Math.Max(0, descriptor.MinimumOctilinearSegmentLength / sqrt2);
                                        minimalPolylineDistance = Math.Max(minimalPolylineDistance, dist);
                                    }
                                }
                            }
                        }
                        redistribution += 2 * minimalPolylineDistance;
                    }
                }

                if (rtAdjust)
                {
                    var rcenter = rightData.AssociatedNode;
                    var redge = rightData.AssociatedEdge;
                    var reData = dpKey.GetEdgeData(redge);
                    var rdescriptor = reData.EdgeLayoutDescriptor;

                    if (rdescriptor != null
                        && graph.GetCenterX(right) > graph.GetCenterX(rcenter))
                    {
                        var redgeRoutingStyle = rdescriptor.RoutingStyle;

                        if ((rtLoop && redgeRoutingStyle.BackLoopRoutingStyle == EdgeRoutingStyle.Octilinear)
                            ||
                            ((rightType == NodeDataType.SameLayerEdge && redgeRoutingStyle.SameLayerEdgeRoutingStyle == EdgeRoutingStyle.Octilinear) ||
                            (rightType == NodeDataType.BackLoopSource && redgeRoutingStyle.DefaultEdgeRoutingStyle == EdgeRoutingStyle.Octilinear)
                            )
                            )
                        {
                            var amount = ComputeOctRoutingLengthModificationAmount(reData);
                            redistribution += rtLoop ? 2 * amount : amount;
                        }
                    }
                }
            }
            return redistribution;
        }

        private static bool IsGroupProxyNodeForEdge(Node node, Edge edge, ILayoutDataProvider dpKey)
        {
            var data = dpKey.GetNodeData(node);
            var type = data.Type;
            // Only node types that carry an associated edge can count as a proxy for that edge.
            // Any other type returns false even if its associated edge matches.
            if (type != NodeDataType.BackLoopSource && type != NodeDataType.SelfLoopSource && type != NodeDataType.SelfLoopTarget && type != NodeDataType.SameLayerEdge && type != NodeDataType.ProxyForFixEdgeAtGroup)
            {
                return false;
            }

            return data.AssociatedEdge == edge;
        }

        private static double ComputeOctRoutingLengthModificationAmount(IEdgeData data)
        {
            // A segment of length L at 45 degrees covers L / sqrt2 horizontally, e.g. 20 gives
            // about 14.14. A negative length is clamped to 0.
            return Math.Max(0, HierarchicLayoutCore.GetOctilinearSegmentLength(data) / sqrt2);
        }

        private static double OrientationDelta(LayoutGraph graph, ILayoutDataProvider dpKey, Node left, Node right)
        {
            var algo = EdgeLabelPlacer.GetInstance(graph);
            return algo != null ? algo.GetSameLayerClearance(graph, dpKey, left, right) : 0;
        }

        /// <inheritdoc/>
        public virtual double GetMinDistance(LayoutGraph graph, ILayer layer, ILayoutDataProvider dpKey, Node left, Node right)
        {
            var leftData = left != null ? dpKey.GetNodeData(left) : null;
            var rightData = right != null ? dpKey.GetNodeData(right) : null;
            // A null neighbour means the node is at the layer border. Group edge proxies there
            // need the edge distance plus their own thickness.
            if (left == null || right == null)
            {
                if (left != null && (leftData.Type == NodeDataType.ProxyForEdgeAtGroup || leftData.Type == NodeDataType.ProxyForContentEdgeAtGroup))
                {
                    return EdgeToEdgeDistance + GetEdgeReservedSpace(left, leftData, dpKey);
                }

                if (right != null && (rightData.Type == NodeDataType.ProxyForEdgeAtGroup || rightData.Type == NodeDataType.ProxyForContentEdgeAtGroup))
                {
                    return EdgeToEdgeDistance + GetEdgeReservedSpace(right, rightData, dpKey);
                }
            }

            // Adjacent nodes from different computed lanes get distance 0. The lane layout itself
            // is left to keep them apart.
            if (OptimizeSwimlaneDistances && left != null && right != null)
            {
                var leftDescriptor = leftData.SwimLaneDescriptor;
                var rightDescriptor = rightData.SwimLaneDescriptor;

                //skip computation of distance for nodes from different lanes that do not have a dummy node
                //between them
                if (leftDescriptor != null && rightDescriptor != null && leftDescriptor.ComputedLaneIndex != rightDescriptor.ComputedLaneIndex)
                {
                    return 0;
                }
            }

            var useAdaptiveAlgorithm = LayerSpacingHelper.CanShareLayer(graph, dpKey, left, right, Compaction, orientationLayouter);

            // The adaptive result is used only when the pair cannot share space and the feature is
            // enabled. Zero falls back to the type-based distance.
            var adaptedMinDistance = useAdaptiveAlgorithm || !AdaptiveMinimumEdgeDistanceEnabled ? 0 : amndc.GetMinDistance(graph, layer, dpKey, left, right);
            double minDistance;
            // An adapted value only wins when it is positive and tighter than EdgeToEdgeDistance.
            // Otherwise the type-based rules decide.
            if (adaptedMinDistance > 0 && adaptedMinDistance < EdgeToEdgeDistance)
            {
                minDistance = adaptedMinDistance;
            }
            else
            {
                minDistance = tbmndc.GetMinDistance(graph, layer, dpKey, left, right);
            }
            var dummyUsage = dcmndc.GetMinDistance(graph, layer, dpKey, left, right);
            if (useAdaptiveAlgorithm)
            {
                // When the nodes can share a layer, the border line distance plus the dummy usage
                // acts as a lower bound. For example, 30 from the base, 10 + 25 here, gives 35.
                minDistance = Math.Max(minDistance, minBorderLinceDistance + dummyUsage);
            }

            else if (dummyUsage > 0)
            {
                // When dummy usage exists, it is added on top of whichever is larger, the base or
                // the border distance. For example, base 30, border 10 and usage 5 give 35.
                minDistance = Math.Max(minDistance, Math.Max(minBorderLinceDistance, minDistance) + dummyUsage);
            }

            // Border and orientation distances only raise the minimum and never lower it. The loop
            // modification afterwards is added on top, not taken as a maximum.
            var additionBorderNodeDistance = blc.GetMinDistance(graph, layer, dpKey, left, right);
            if (additionBorderNodeDistance > 0)
            {
                minDistance = Math.Max(minDistance, additionBorderNodeDistance);
            }

            var additionalOrientationDistances = OrientationDelta(graph, dpKey, left, right);
            if (additionalOrientationDistances > 0)
            {
                minDistance = Math.Max(minDistance, additionalOrientationDistances);
            }

            // Added last, so loop space always comes in addition to every lower bound above.
            minDistance += DistanceModificationForBackLoops(graph, dpKey, left, right);
            return minDistance;
        }

        /// <summary>
        /// Specifies the node-to-node distance.
        /// </summary>
        /// <remarks>
        /// The distance can not be negative. The default value is 30.
        /// </remarks>
        /// <exception cref="ArgumentException">
        /// If the value of this property is set to a negative value.
        /// </exception>
        public virtual double NodeToNodeDistance
        {
            get
            {
                return nodeToNodeDistance;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Minimum distance should be non-negative: " + value);
                }
                nodeToNodeDistance = value;
            }
        }


        /// <summary>
        /// Specifies the node-to-edge distance.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The node-to-edge distance is the minimum distance that should be maintained between a
        /// simple node and an edge touching a node in a different layer.
        /// </para>
        /// <para>
        /// Such is the case for edges between layers longer than one.
        /// </para>
        /// <para>
        /// The distance can not be negative. The default value is 15.
        /// </para>
        /// </remarks>
        /// <exception cref="ArgumentException">
        /// If the value of this property is set to a negative value.
        /// </exception>
        public virtual double NodeToEdgeDistance
        {
            get
            {
                return nodeToEdgeDistance;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Minimum distance should be non-negative: " + value);
                }
                nodeToEdgeDistance = value;
            }
        }


        /// <summary>
        /// Specifies the edge-to-edge distance.
        /// </summary>
        /// <remarks>
        /// <para>
        /// In general, the edge-to-edge distance is simply the minimum distance that should be
        /// maintained between two parallel edge segments. However, this also applies to bends on edge
        /// segments, as well as edges entering or leaving a node. 
        /// </para>
        /// <para>
        /// Of course, this property only affects edges spanning a single layer, whereas longer edges
        /// are routed via dummy nodes. The value of this property must not be negative: The default is 20.
        /// </para>
        /// </remarks>
        /// <exception cref="ArgumentException">
        /// If the value of this property is set to a negative value.
        /// </exception>
        public virtual double EdgeToEdgeDistance
        {
            get
            {
                return edgeToEdgeDistance;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Minimum distance should be non-negative: " + value);
                }
                edgeToEdgeDistance = value;
            }
        }


        /// <summary>
        /// Specifies whether or not node distances should be optimized with regard to swimlanes.
        /// </summary>
        /// <remarks>
        /// If this setting is turned on, nodes of different swimlanes that are placed next to each
        /// other get no minimum distance of their own.
        /// </remarks>
        public virtual bool OptimizeSwimlaneDistances { get; set; }

        private static double GetEdgeReservedSpace(Node node, INodeData data, ILayoutDataProvider dpKey)
        {
            return HierarchicLayoutCore.GetNodeThickness(node, data, dpKey);
        }
    }
}
