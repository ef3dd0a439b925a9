/*
 * Lays out a tree radially: the children of each node are spread over an angular wedge that opens
 * away from the node's parent, and each subtree is treated as a rigid convex hull. ApplyLayoutCore
 * drives one run. It picks a root and points all edges away from it, optionally enlarges nodes by
 * labels and halos, then visits nodes children-first. CalculateChildArrangement fits the child
 * hulls into the wedge, pushing them outward when they do not fit, ArrangeChildren rotates them
 * into the parent's frame, and CalculateHull merges them. AssignCoordinates then walks down from
 * the root at the origin, turning stored relative offsets into centers, after which sizes are
 * restored, labels placed and flipped edges turned back. Per-node state lives in NodeInfo objects
 * indexed by node index, and the graph, area map and reversed-edge map are fields that hold data
 * of the current run only.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using ArgumentException = System.ArgumentException;
using Math = System.Math;

namespace zaldaNia.Layout.Tree
{
    /// <summary>
    /// Arranges a tree so that the children of each node are placed in a wedge around it, resembling balloons.
    /// </summary>
    public class BalloonLayout : MultiStageLayout
    {
        /// <summary>
        /// Upper bound on the bisection steps CalculateChildArrangement takes when searching the
        /// smallest distance scale at which the children fit their wedge.
        /// </summary>
        private const int MaxScaleIterations = 32;
        /// <summary>
        /// Used only in MarkedNodes mode without an InterleavedNodesDpKey provider: a node becomes
        /// interleaved once its child count reaches this many per full circle, scaled to its wedge,
        /// so a 340 degree wedge gives 340 / 360 * 12 = 11.33, truncated to 11 children.
        /// </summary>
        private const int InterleavedChildrenPerCircle = 12;
        /// <summary>
        /// Subtree areas closer than this count as equal in ChildWeightComparer, which then orders
        /// by angle sum; 5000 and 5800 tie, while 5000 and 6500 do not.
        /// </summary>
        private const double WeightTolerance = 1000d;

        /// <summary>
        /// Read in MarkedNodes mode; a node is interleaved only if it reports true here and has
        /// more than one child.
        /// </summary>
        public static readonly NodeDpKey<bool> InterleavedNodesDpKey = new NodeDpKey<bool>(typeof(BalloonLayout), "InterleavedNodesDpKey");
        /// <summary>
        /// Read under RootNodePolicy.SelectedRoot; the first node in graph order that reports true
        /// becomes the root.
        /// </summary>
        public static readonly NodeDpKey<bool> SelectedRootDpKey = new NodeDpKey<bool>(typeof(BalloonLayout), "SelectedRootDpKey");
        /// <summary>
        /// If the graph offers an IDataAcceptor under this key, each edge flipped to direct the
        /// tree is marked true there while integrated edge labeling is on.
        /// </summary>
        internal static readonly EdgeDpKey<bool> ReversedEdgesDpKey = new EdgeDpKey<bool>(typeof(BalloonLayout), "ReversedEdgesDpKey");

        private bool allowOverlaps;
        private RootNodePolicy rootNodePolicy;
        private bool fromSketchMode;
        /// <summary>
        /// Total width times height of each node's subtree, filled in AccumulateSubtreeAreas and
        /// read by ChildWeightComparer; created and disposed within ApplyLayoutCore.
        /// </summary>
        private INodeMap subtreeAreas;
        private ChildOrderingPolicy childOrderingPolicy;
        private bool considerNodeLabels;
        private InterleavedMode interleavedMode;
        private NodeLabelingPolicy nodeLabelingPolicy;
        private bool integratedNodeLabeling;
        private bool integratedEdgeLabeling;
        private bool chainStraighteningMode;
        private AbortHandler abortHandler;
        /// <summary>
        /// Per-node working state, indexed by Node.Index and sized to the node count, so node
        /// indices are expected to run from 0 to NodeCount - 1.
        /// </summary>
        private NodeInfo[] nodeInfos;
        /// <summary>
        /// The graph of the current run; helpers read it here instead of taking it as a parameter.
        /// </summary>
        protected LayoutGraph graph;
        private IComparer<object> comparer;
        /// <summary>
        /// Node sizes recorded by EnlargeNodes; RestoreNodeSizes writes them back and disposes the
        /// map.
        /// </summary>
        private INodeMap originalSizes;
        /// <summary>
        /// Marks the edges DirectTree flipped; created only with integrated edge labeling, which is
        /// also the only case in which AddEdgeLabelHull reads it.
        /// </summary>
        private IEdgeMap reversedEdges;
        /// <summary>
        /// Wedges are held as doubles for the angle math but exposed as truncated integers.
        /// </summary>
        private double preferredChildWedge = 340d;
        private double preferredRootWedge = 360d;
        private double minimumEdgeLength = 40d;
        private double compactnessFactor = 0.5;
        private int minimumNodeDistance = 10;
        private double edgeLabelSpacing = 4d;
        private double nodeLabelSpacing = 4d;
        private ChildAlignmentPolicy childAlignmentPolicy = ChildAlignmentPolicy.Compact;

        /// <summary>
        /// Turns off hiding of empty group nodes on the inherited hide-groups stage when it has
        /// that concrete type, so such nodes stay in the graph this layout receives.
        /// </summary>
        public BalloonLayout()
        {
            ILayoutStage stage = HideGroupsStage;
            zaldaNia.Layout.Grouping.HideGroupsStage hideGroupsStage = stage as zaldaNia.Layout.Grouping.HideGroupsStage;
            if (hideGroupsStage != null)
            {
                hideGroupsStage.HidingEmptyGroupNodes = false;
            }
        }

        /// <summary>
        /// When set, this comparer orders every node's out-edges, taking precedence over the
        /// interleaved, compact and symmetric orderings; only FromSketchMode comes before it. It is
        /// handed Edge objects.
        /// </summary>
        public virtual IComparer<object> Comparer
        {
            get { return comparer; }
            set { comparer = value; }
        }

        public virtual ChildOrderingPolicy ChildOrderingPolicy
        {
            get { return childOrderingPolicy; }
            set
            {
                // Like the other enum setters here, the check assumes the two named values are the
                // lowest and highest of the enum; anything outside throws and the field keeps its
                // value.
                if (value < ChildOrderingPolicy.Compact || value > ChildOrderingPolicy.Symmetric)
                {
                    throw new ArgumentException("Invalid child ordering policy: " + (int)value);
                }
                childOrderingPolicy = value;
            }
        }

        public virtual int MinimumNodeDistance
        {
            get { return minimumNodeDistance; }
            set
            {
                // Half of this value is added to each node's radius in GetRadius, and it is a
                // lower bound for the root's initial distance in ApplyLayoutCore.
                if (value < 0)
                {
                    throw new ArgumentException("Negative minimum node distance: " + value);
                }
                minimumNodeDistance = value;
            }
        }

        /// <summary>
        /// When true, SortChildNodes orders children by the direction in which they currently lie
        /// around their parent, ahead of any comparer or policy.
        /// </summary>
        public virtual bool FromSketchMode
        {
            get { return fromSketchMode; }
            set { fromSketchMode = value; }
        }

        public virtual RootNodePolicy RootNodePolicy
        {
            get { return rootNodePolicy; }
            set
            {
                // DetermineRoot maps DirectedRoot, like any value it does not list, to
                // Trees.GetRoot.
                if (value < RootNodePolicy.DirectedRoot || value > RootNodePolicy.SelectedRoot)
                {
                    throw new ArgumentException("Invalid root node policy: " + (int)value);
                }
                rootNodePolicy = value;
            }
        }

        /// <summary>
        /// The getter truncates the stored double. Unlike the root wedge, 360 is rejected here, and
        /// GetPreferredChildWedge caps this value at 180 for nodes with exactly two children.
        /// </summary>
        public virtual int PreferredChildWedge
        {
            get { return LangSupport.TruncateToInt(preferredChildWedge); }
            set
            {
                if (value < 1 || value > 359)
                {
                    throw new ArgumentException("Child wedge angle must lie within 1 and 359 (given is " + value + ").");
                }
                preferredChildWedge = value;
            }
        }

        /// <summary>
        /// Applies only to the node without a parent, where a full 360 degree circle is allowed.
        /// </summary>
        public virtual int PreferredRootWedge
        {
            get { return LangSupport.TruncateToInt(preferredRootWedge); }
            set
            {
                if (value < 1 || value > 360)
                {
                    throw new ArgumentException("Root wedge angle must lie within 1 and 360 (given is " + value + ").");
                }
                preferredRootWedge = value;
            }
        }

        /// <summary>
        /// When true, GetRadius uses the mean of half width and half height instead of half the
        /// diagonal, so nodes get smaller circles; a 30 by 40 node gets 17.5 instead of 25 before
        /// the distance share.
        /// </summary>
        public virtual bool AllowOverlaps
        {
            get { return allowOverlaps; }
            set { allowOverlaps = value; }
        }

        /// <summary>
        /// Scales the stopping tolerance of the bisection in CalculateChildArrangement: the search
        /// may end once a fitting angle sum lies within factor * 0.3 * wedge of the wedge, so with
        /// 0.5 and a 340 degree wedge any fitting sum from 289 degrees up is accepted. Smaller
        /// values pack children closer to the full wedge.
        /// </summary>
        public virtual double CompactnessFactor
        {
            get { return compactnessFactor; }
            set
            {
                if (value < 0.05 || value > 1d)
                {
                    throw new ArgumentException("Invalid compactness factor: " + value + ". Must be within [0.05, 1.0].");
                }
                compactnessFactor = value;
            }
        }

        /// <summary>
        /// Added to the parent's radius to form each child's initial distance in ApplyLayoutCore.
        /// </summary>
        public virtual int MinimumEdgeLength
        {
            get { return LangSupport.TruncateToInt(minimumEdgeLength); }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Invalid minimum edge length: " + value);
                }
                minimumEdgeLength = value;
            }
        }

        /// <summary>
        /// Folds the bounds of non-integrated node labels into the enlarged node size, so they
        /// count for spacing; PlaceNodeLabels leaves such labels alone because no label box is
        /// recorded for them.
        /// </summary>
        public virtual bool ConsiderNodeLabels
        {
            get { return considerNodeLabels; }
            set { considerNodeLabels = value; }
        }

        /// <summary>
        /// Off leaves every node non-interleaved; AllNodes and MarkedNodes are resolved per node in
        /// DetermineInterleavedNodes.
        /// </summary>
        public virtual InterleavedMode InterleavedMode
        {
            get { return interleavedMode; }
            set
            {
                if (value < InterleavedMode.Off || value > InterleavedMode.MarkedNodes)
                {
                    throw new ArgumentException("Invalid mode for interleaved child arrangement: " + (int)value);
                }
                interleavedMode = value;
            }
        }

        /// <summary>
        /// Compact adds no distance; Plain, SameCenter and Smart push children outward in
        /// AlignChildren after their angles have been fitted.
        /// </summary>
        public virtual ChildAlignmentPolicy ChildAlignmentPolicy
        {
            get { return childAlignmentPolicy; }
            set
            {
                if (value < ChildAlignmentPolicy.Plain || value > ChildAlignmentPolicy.Smart)
                {
                    throw new ArgumentException("Invalid child alignment policy: " + (int)value);
                }
                childAlignmentPolicy = value;
            }
        }

        /// <summary>
        /// Centered labels enlarge the node in EnlargeNodes, other labels add hull points beside it
        /// in AddNodeLabelHull, and PlaceNodeLabels positions them once coordinates are known.
        /// </summary>
        public virtual bool IntegratedNodeLabeling
        {
            get { return integratedNodeLabeling; }
            set { integratedNodeLabeling = value; }
        }

        /// <summary>
        /// Reserves hull room for each in-edge's labels between a child and its parent, and sets
        /// their model parameters at the end of ApplyLayoutCore.
        /// </summary>
        public virtual bool IntegratedEdgeLabeling
        {
            get { return integratedEdgeLabeling; }
            set { integratedEdgeLabeling = value; }
        }

        /// <summary>
        /// PlacesLabelsCentered uses this to decide whether a node's labels are stacked on its
        /// center or beside it along the parent edge.
        /// </summary>
        public virtual NodeLabelingPolicy NodeLabelingPolicy
        {
            get { return nodeLabelingPolicy; }
            set
            {
                if (value < NodeLabelingPolicy.RayLike || value > NodeLabelingPolicy.Horizontal)
                {
                    throw new ArgumentException("Invalid node labeling policy: " + (int)value);
                }
                nodeLabelingPolicy = value;
            }
        }

        /// <summary>
        /// Gap between stacked node labels, and between a node's circle and a label block placed
        /// beside it.
        /// </summary>
        public virtual double NodeLabelSpacing
        {
            get { return nodeLabelSpacing; }
            set
            {
                if (value < 0d)
                {
                    throw new ArgumentException("Node label spacing may not be negative");
                }
                nodeLabelSpacing = value;
            }
        }

        /// <summary>
        /// Gap before the first edge label and between consecutive edge labels along the edge.
        /// </summary>
        public virtual double EdgeLabelSpacing
        {
            get { return edgeLabelSpacing; }
            set
            {
                if (value < 0d)
                {
                    throw new ArgumentException("Edge label spacing may not be negative");
                }
                edgeLabelSpacing = value;
            }
        }

        /// <summary>
        /// For a node with exactly one child, CalculateAngles gives that child equal side angles,
        /// so with no gap angle ArrangeChildren rotates it by 0 and it lies straight opposite its
        /// parent.
        /// </summary>
        public virtual bool ChainStraighteningMode
        {
            get { return chainStraighteningMode; }
            set { chainStraighteningMode = value; }
        }

        public override bool ComponentLayoutEnabled
        {
            set { base.ComponentLayoutEnabled = value; }
        }

        public override bool HideGroupsStageEnabled
        {
            set { base.HideGroupsStageEnabled = value; }
        }

        public override bool OrientationLayoutEnabled
        {
            set { base.OrientationLayoutEnabled = value; }
        }

        public override bool ParallelEdgeRouterEnabled
        {
            set { base.ParallelEdgeRouterEnabled = value; }
        }

        public override bool SelfLoopRouterEnabled
        {
            set { base.SelfLoopRouterEnabled = value; }
        }

        public override void ApplyLayoutCore(LayoutGraph graph)
        {
            // Only trees are accepted; later steps rely on every non-root node having exactly one
            // in-edge once DirectTree has run.
            if (!Trees.IsTree(graph))
            {
                throw new InvalidGraphStructureException("Graph is not a tree");
            }
            this.graph = graph;
            abortHandler = AbortHandler.GetFromGraph(graph);
            subtreeAreas = graph.CreateNodeMap();
            // Enlargement happens before any radius or area is computed, so labels and halos count
            // both in spacing and in subtree weights.
            if (NeedsEnlargedNodes(graph))
            {
                EnlargeNodes(graph);
            }
            Node root = DetermineRoot();
            // DirectTree makes every edge point away from the root and returns the edges it
            // flipped; they are flipped back at the end, so the caller's edge directions survive
            // the run.
            EdgeList reversedTreeEdges = Trees.DirectTree(graph, root);
            // The flipped edges are remembered so AddEdgeLabelHull can swap left and right label
            // sides for them.
            if (integratedEdgeLabeling)
            {
                reversedEdges = graph.CreateEdgeMap();
                IDataProvider provider = graph.GetDataProvider(ReversedEdgesDpKey);
                IDataAcceptor acceptor = provider as IDataAcceptor;
                for (IEdgeCursor ec = reversedTreeEdges.Edges(); ec.Ok; ec.Next())
                {
                    Edge edge = ec.Edge;
                    reversedEdges.SetBool(edge, true);
                    if (acceptor != null)
                    {
                        acceptor.SetBool(edge, true);
                    }
                }
            }
            // Children come before parents in this list, which AccumulateSubtreeAreas and
            // ArrangeSubtrees both depend on.
            NodeList bottomUpOrder = GetBottomUpOrder(root);
            AccumulateSubtreeAreas(bottomUpOrder, subtreeAreas);
            LayoutGraphUtilities.ResetPaths(graph, true);
            // Each non-root node starts at minimumEdgeLength plus its parent's radius from the
            // parent's center; a 30 by 40 parent with node distance 10 and edge length 40 gives 40
            // + (25 + 5) = 70.
            nodeInfos = new NodeInfo[graph.NodeCount];
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                if (node != root)
                {
                    SetInfo(node, new NodeInfo(minimumEdgeLength + GetRadius(node.GetPredecessorCursor().Node)));
                }
                else
                {
                    // The root has no predecessor to take a radius from, so its distance comes
                    // from the two minimums.
                    SetInfo(node, new NodeInfo(Math.Max(minimumEdgeLength, minimumNodeDistance)));
                }
            }
            // Must precede arrangement, since sorting, angle calculation and hull building all
            // read isInterleaved.
            DetermineInterleavedNodes();
            ArrangeSubtrees(bottomUpOrder);
            // Arrangement leaves only relative offsets; this pass turns them into centers with the
            // root at the origin.
            AssignCoordinates(root);
            // Sizes are restored after coordinates exist and before labels are placed, so centers
            // stay put and labels are fitted to the restored node bounds.
            if (NeedsEnlargedNodes(graph))
            {
                RestoreNodeSizes(graph);
            }
            // Labels wait until now because their boxes are built from final node centers and the
            // direction to each parent.
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                PlaceNodeLabels(node);
                PlaceEdgeLabels(node);
            }
            // Turns back every edge DirectTree flipped.
            while (!reversedTreeEdges.IsEmpty())
            {
                graph.ReverseEdge(reversedTreeEdges.PopEdge());
            }
            // Model parameters are created only after the edges point their initial way again,
            // from the boxes PlaceEdgeLabels stored.
            if (integratedEdgeLabeling)
            {
                ApplyEdgeLabelParameters(graph);
                graph.DisposeEdgeMap(reversedEdges);
            }
            graph.DisposeNodeMap(subtreeAreas);
        }

        /// <summary>
        /// Evaluated twice per run; both calls agree as long as the settings and halos stay the
        /// same in between.
        /// </summary>
        private bool NeedsEnlargedNodes(LayoutGraph layoutGraph)
        {
            return considerNodeLabels || integratedNodeLabeling || NodeHalo.HasHalos(layoutGraph);
        }

        /// <summary>
        /// Grows the node symmetrically about its current center until it covers the box: each half
        /// extent is the larger distance from the center to the two box sides, rounded up. A center
        /// at x 50 and a box from 30 to 80 give half width 30 and width 60, so the node can end up
        /// larger than the box.
        /// </summary>
        private static void EnlargeNodeToBox(Node node, YRectangle box, LayoutGraph layoutGraph)
        {
            YPoint center = layoutGraph.GetCenter(node);
            double halfWidth = Math.Ceiling(Math.Max(center.X - box.X, box.X + box.Width - center.X));
            double halfHeight = Math.Ceiling(Math.Max(center.Y - box.Y, box.Y + box.Height - center.Y));
            layoutGraph.SetSize(node, 2d * halfWidth, 2d * halfHeight);
            layoutGraph.SetCenter(node, center);
        }

        /// <summary>
        /// Runs after PlaceEdgeLabels: for each node whose in-edge got label data, label i receives
        /// a model parameter built from stored box i, pairing labels and boxes by index.
        /// </summary>
        private void ApplyEdgeLabelParameters(LayoutGraph layoutGraph)
        {
            for (INodeCursor nc = layoutGraph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                EdgeLabelData labelData = GetInfo(nc.Node).edgeLabelData;
                if (labelData != null)
                {
                    Edge edge = labelData.edge;
                    IEdgeLabelLayout[] labels = layoutGraph.GetEdgeLabelLayout(edge);
                    for (int i = 0; i < labels.Length; i++)
                    {
                        IEdgeLabelLayout label = labels[i];
                        YOrientedRectangle box = labelData.labelBoxes[i];
                        label.ModelParameter = label.LabelModel.CreateModelParameter(box, layoutGraph.GetEdgeLayout(edge),
                            layoutGraph.GetNodeLayout(edge.Source), layoutGraph.GetNodeLayout(edge.Target));
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the node's halo box. Non-integrated labels are merged as they are when
        /// considered; integrated labels that PlacesLabelsCentered puts on the node are merged as a
        /// vertical stack centered on the box; other integrated labels are left to
        /// AddNodeLabelHull.
        /// </summary>
        private void EnlargeNodes(LayoutGraph layoutGraph)
        {
            originalSizes = layoutGraph.CreateNodeMap();
            for (INodeCursor nc = layoutGraph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                originalSizes.Set(node, layoutGraph.GetSize(node));
                YRectangle box = NodeHalo.GetHaloBox(layoutGraph, node);
                INodeLabelLayout[] labels = layoutGraph.GetNodeLabelLayout(node);
                if (!IntegratedNodeLabeling && ConsiderNodeLabels)
                {
                    for (int i = 0; i < labels.Length; i++)
                    {
                        box = Union(box, labels[i].BoundingBox);
                    }
                }
                else if (IntegratedNodeLabeling && PlacesLabelsCentered(node))
                {
                    // Two labels of 40 by 10 and 60 by 12 with spacing 4 give a stack 60 wide and
                    // 26 high.
                    double totalHeight = 0d;
                    double maxWidth = 0d;
                    for (int i = 0; i < labels.Length; i++)
                    {
                        YOrientedRectangle labelBox = labels[i].OrientedBox;
                        totalHeight += labelBox.Height;
                        if (i > 0)
                        {
                            totalHeight += nodeLabelSpacing;
                        }
                        maxWidth = Math.Max(maxWidth, labelBox.Width);
                    }
                    YRectangle labelArea = new YRectangle(box.X + box.Width / 2d - maxWidth / 2d,
                        box.Y + box.Height / 2d - totalHeight / 2d, maxWidth, totalHeight);
                    box = Union(box, labelArea);
                }
                EnlargeNodeToBox(node, box, layoutGraph);
            }
        }

        /// <summary>
        /// Keeps each center while shrinking the node back, so positions computed on enlarged nodes
        /// still hold.
        /// </summary>
        private void RestoreNodeSizes(LayoutGraph layoutGraph)
        {
            if (originalSizes == null)
            {
                return;
            }
            for (INodeCursor nc = layoutGraph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                YPoint center = layoutGraph.GetCenter(node);
                object size = originalSizes.Get(node);
                if (size != null)
                {
                    layoutGraph.SetSize(node, (YDimension)size);
                    layoutGraph.SetCenter(node, center);
                }
            }
            layoutGraph.DisposeNodeMap(originalSizes);
        }

        /// <summary>
        /// Returns the bounding box of both; with one null the other is returned as is, and two
        /// nulls give null.
        /// </summary>
        private static YRectangle Union(YRectangle first, YRectangle second)
        {
            if (first != null && second != null)
            {
                double minX = Math.Min(first.X, second.X);
                double maxX = Math.Max(first.X + first.Width, second.X + second.Width);
                double minY = Math.Min(first.Y, second.Y);
                double maxY = Math.Max(first.Y + first.Height, second.Y + second.Height);
                return new YRectangle(minX, minY, maxX - minX, maxY - minY);
            }
            if (first != null)
            {
                return first;
            }
            return second;
        }

        /// <summary>
        /// Because children precede parents, a node's entry already holds its children's totals
        /// when it is reached; it adds its own width times height and passes the sum to its parent.
        /// Leaves of 100 and 200 under a 900 parent give the parent 1200.
        /// </summary>
        private void AccumulateSubtreeAreas(NodeList bottomUpOrder, INodeMap areas)
        {
            for (INodeCursor nc = bottomUpOrder.Nodes(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                INodeLayout layout = graph.GetNodeLayout(node);
                double area = layout.Width * layout.Height;
                areas.SetDouble(node, areas.GetDouble(node) + area);
                if (node.InDegree > 0)
                {
                    Node parent = node.FirstInEdge.Source;
                    areas.SetDouble(parent, areas.GetDouble(parent) + areas.GetDouble(node));
                }
            }
        }

        /// <summary>
        /// Depth-first from the root along out-edges, prepending each popped node, so the result is
        /// a reversed preorder in which each node follows all its descendants. The edges must
        /// already point away from the root.
        /// </summary>
        private static NodeList GetBottomUpOrder(Node root)
        {
            NodeList result = new NodeList();
            NodeList stack = new NodeList(root);
            while (!stack.IsEmpty())
            {
                Node node = stack.PopNode();
                result.AddFirst(node);
                for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
                {
                    stack.Push(edge.Target);
                }
            }
            return result;
        }

        /// <summary>
        /// Valid only during a run, after ApplyLayoutCore has filled nodeInfos.
        /// </summary>
        protected internal virtual NodeInfo GetInfo(Node node)
        {
            return nodeInfos[node.Index];
        }

        /// <summary>
        /// Only SelectedRoot consults a data provider; with no provider or no marked node it falls
        /// back to Trees.GetRoot like the default case.
        /// </summary>
        protected virtual Node DetermineRoot()
        {
            switch (rootNodePolicy)
            {
                case RootNodePolicy.CenterRoot:
                    return Trees.GetCenterRoot(graph);
                case RootNodePolicy.WeightedCenterRoot:
                    return Trees.GetWeightedCenterNode(graph, null);
                case RootNodePolicy.SelectedRoot:
                    IDataProvider provider = graph.GetDataProvider(SelectedRootDpKey);
                    if (provider != null)
                    {
                        for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
                        {
                            if (provider.GetBool(nc.Node))
                            {
                                return nc.Node;
                            }
                        }
                    }
                    return Trees.GetRoot(graph);
                default:
                    return Trees.GetRoot(graph);
            }
        }

        /// <summary>
        /// Fits the children of one node into its preferred wedge and fills the angle and distance
        /// fields ArrangeChildren uses. When the child angles together exceed the wedge, all
        /// children move outward by a common factor found by doubling and then bisection; angle
        /// left over is then split evenly onto both sides of the children.
        /// </summary>
        protected virtual void CalculateChildArrangement(Node root)
        {
            double preferredWedge = GetPreferredChildWedge(root);
            double angleSum = 0d;
            bool interleaved = IsInterleaved(root);
            // Interleaving is kept only if the children would not fit side by side at their
            // current distances; otherwise the node is switched to plain arrangement for the rest
            // of the run.
            if (interleaved)
            {
                SortChildNodes(root);
                for (IEdgeCursor ec = root.GetOutEdgeCursor(null); ec.Ok; ec.Next())
                {
                    Node child = ec.Edge.Target;
                    angleSum += CalculateUpperAngle(child, 1d);
                    angleSum += CalculateLowerAngle(child, 1d);
                }
                if (angleSum > preferredWedge)
                {
                    // Records the largest enclosing radius among the children at even positions
                    // (0, 2, ...); CalculateInterleavedAngles and ArrangeChildren push the
                    // odd-position children out by this amount.
                    double maxRadius = double.Epsilon;
                    bool outer = true;
                    for (IEdgeCursor ec = root.GetOutEdgeCursor(null); ec.Ok; ec.Next())
                    {
                        if (outer)
                        {
                            maxRadius = Math.Max(maxRadius, GetInfo(ec.Edge.Target).enclosingRadius);
                        }
                        outer = !outer;
                    }
                    GetInfo(root).enclosingRadius = maxRadius;
                }
                else
                {
                    GetInfo(root).isInterleaved = false;
                    interleaved = false;
                }
            }
            else
            {
                // Angles are computed before sorting because the compact, symmetric and radius
                // comparers sort or break ties by AngleSum.
                CalculateAngles(root, 1d);
                SortChildNodes(root);
            }
            // Recomputed after sorting, since in interleaved mode each child's angles depend on
            // its neighbours.
            angleSum = CalculateAngles(root, 1d);
            if (angleSum > preferredWedge)
            {
                bool fits = false;
                // Worked case: wedge 340 and a sum of 500 at factor 1. If factor 2 gives 300, the
                // search runs between 1 and 2; 1.5 giving 380 raises the lower bound, 1.75 giving
                // 335 fits and is within the 51 degree tolerance, so 1.75 is kept.
                double upperFactor = FindUpperScaleFactor(root, preferredWedge, angleSum);
                double lowerFactor = upperFactor / 2d;
                double tolerance = CompactnessFactor * (preferredWedge * 0.3);
                // upperFactor always fits and lowerFactor never does, so the loop may stop at any
                // step and still hold a fitting factor; the tolerance only lets it stop early once
                // the fitted sum is close enough.
                for (int i = 0; i < MaxScaleIterations; i++)
                {
                    if (fits && Math.Abs(angleSum - preferredWedge) <= tolerance)
                    {
                        break;
                    }
                    double middleFactor = (lowerFactor + upperFactor) / 2d;
                    angleSum = CalculateAngles(root, middleFactor);
                    if (angleSum <= preferredWedge)
                    {
                        upperFactor = middleFactor;
                        fits = true;
                    }
                    else
                    {
                        lowerFactor = middleFactor;
                        fits = false;
                    }
                }
                // Recomputed at the fitting factor because the last step may have evaluated a
                // non-fitting one; the distances get the same factor so placement matches these
                // angles.
                angleSum = CalculateAngles(root, upperFactor);
                ScaleDistances(root, upperFactor);
            }
            bool first = true;
            // After fitting, angleSum never exceeds the wedge, so this is never negative; a 340
            // degree wedge, a sum of 300 and four children give each side of each child 40 / 8 = 5
            // degrees. In interleaved mode only the even-position children receive it.
            double extraAngle = (preferredWedge - angleSum) / (2 * root.OutDegree);
            for (INodeCursor nc = root.GetSuccessorCursor(); nc.Ok; nc.Next())
            {
                if (!interleaved || first)
                {
                    NodeInfo info = GetInfo(nc.Node);
                    info.upperAngle = info.upperAngle + extraAngle;
                    info.lowerAngle = info.lowerAngle + extraAngle;
                }
                first = !first;
            }
        }

        /// <summary>
        /// Doubles the factor until the children fit; called only when factor 1 does not fit, so it
        /// returns at least 2.
        /// </summary>
        private double FindUpperScaleFactor(Node root, double preferredWedge, double angleSum)
        {
            double factor = 1d;
            double sum = angleSum;
            while (sum > preferredWedge)
            {
                factor *= 2d;
                sum = CalculateAngles(root, factor);
            }
            return factor;
        }

        /// <summary>
        /// A child at distance 70 with factor 1.75 ends up at 122.5.
        /// </summary>
        private void ScaleDistances(Node root, double factor)
        {
            for (INodeCursor nc = root.GetSuccessorCursor(); nc.Ok; nc.Next())
            {
                GetInfo(nc.Node).dist *= factor;
            }
        }

        /// <summary>
        /// Precedence: positions from the sketch, then a user comparer, then the interleaved,
        /// compact or symmetric rule.
        /// </summary>
        protected virtual void SortChildNodes(Node root)
        {
            if (fromSketchMode)
            {
                SortByAngleFromSketch(root);
                return;
            }
            if (comparer != null)
            {
                root.SortOutEdges(comparer);
                return;
            }
            if (IsInterleaved(root))
            {
                SortInterleaved(root);
                return;
            }
            if (childOrderingPolicy == ChildOrderingPolicy.Compact)
            {
                SortCompact(root);
                return;
            }
            SortSymmetric(root);
        }

        /// <summary>
        /// Direction in radians from Math.Atan2, between -pi and pi.
        /// </summary>
        internal static double AngleBetween(YPoint from, YPoint to)
        {
            double dx = to.X - from.X;
            return Math.Atan2(to.Y - from.Y, dx);
        }

        /// <summary>
        /// Children are ordered by their current direction around the node, measured from the
        /// direction toward its parent, or from pi for the root.
        /// </summary>
        private void SortByAngleFromSketch(Node node)
        {
            LayoutGraph layoutGraph = (LayoutGraph)node.Graph;
            YPoint center = layoutGraph.GetCenter(node);
            YPoint parentCenter = node.InDegree > 0 ? layoutGraph.GetCenter(node.FirstInEdge.Source) : null;
            double referenceAngle = parentCenter == null ? Math.PI : AngleBetween(center, parentCenter);
            IComparer<object> angleComparer = new ChildAngleComparer(layoutGraph, center, referenceAngle);
            node.SortOutEdges(angleComparer);
        }

        /// <summary>
        /// Sorts the children by enclosing radius ascending, then hides all out-edges and unhides
        /// them in a chosen sequence, which rebuilds the out-edge order. Five edges e0 to e4 come
        /// out as e2, e4, e1, e3, e0: the even positions, which stay at base distance, get the
        /// smaller subtrees and the odd positions, pushed outward, the largest.
        /// </summary>
        private void SortInterleaved(Node node)
        {
            Edge[] edges = new Edge[node.OutDegree];
            int index = 0;
            for (IEdgeCursor ec = node.GetOutEdgeCursor(null); ec.Ok; ec.Next(), index++)
            {
                edges[index] = ec.Edge;
            }
            ArrayUtilities.SortArrayWithComparer(edges, new ChildRadiusComparer(this));
            for (int i = 0; i < edges.Length; i++)
            {
                graph.Hide(edges[i]);
            }
            int middle = (edges.Length - 1) / 2;
            int upper = edges.Length - 1;
            for (int lower = middle; lower >= 0; lower--)
            {
                graph.Unhide(edges[lower]);
                if (upper > middle)
                {
                    graph.Unhide(edges[upper]);
                }
                upper--;
            }
        }

        /// <summary>
        /// Sorts by subtree area and re-inserts smallest and largest alternately: five edges in
        /// ascending order come out as e0, e4, e1, e3, e2, and four as e0, e3, e1, e2.
        /// </summary>
        private void SortCompact(Node node)
        {
            Edge[] edges = new Edge[node.OutDegree];
            int index = 0;
            for (IEdgeCursor ec = node.GetOutEdgeCursor(null); ec.Ok; ec.Next(), index++)
            {
                edges[index] = ec.Edge;
            }
            ArrayUtilities.SortArrayWithComparer(edges, new ChildWeightComparer(this));
            for (int i = 0; i < edges.Length; i++)
            {
                graph.Hide(edges[i]);
            }
            for (int i = 0; i < edges.Length; i++)
            {
                int opposite = edges.Length - 1 - i;
                if (opposite < i)
                {
                    break;
                }
                graph.Unhide(edges[i]);
                if (opposite == i)
                {
                    break;
                }
                graph.Unhide(edges[opposite]);
            }
        }

        /// <summary>
        /// Sorts by angle sum and re-inserts the even indices ascending, then the odd indices
        /// descending, so the widest slices end up in the middle: five edges give e0, e2, e4, e3,
        /// e1 and four give e0, e2, e3, e1.
        /// </summary>
        private void SortSymmetric(Node node)
        {
            Edge[] edges = new Edge[node.OutDegree];
            int index = 0;
            for (IEdgeCursor ec = node.GetOutEdgeCursor(null); ec.Ok; ec.Next(), index++)
            {
                edges[index] = ec.Edge;
            }
            ArrayUtilities.SortArrayWithComparer(edges, new ChildAngleSumComparer(this));
            for (int i = 0; i < edges.Length; i++)
            {
                graph.Hide(edges[i]);
            }
            for (int i = 0; i < edges.Length; i += 2)
            {
                graph.Unhide(edges[i]);
            }
            // Starts from the highest odd index.
            index = edges.Length - 1;
            if (index % 2 == 0)
            {
                index--;
            }
            for (; index > 0; index -= 2)
            {
                graph.Unhide(edges[index]);
            }
        }

        /// <summary>
        /// After DirectTree only the root has no in-edge, so it gets the root wedge; a node with
        /// two children is limited to 180 degrees.
        /// </summary>
        protected virtual double GetPreferredChildWedge(Node root)
        {
            if (root.InDegree == 0)
            {
                return preferredRootWedge;
            }
            if (root.OutDegree == 2)
            {
                return Math.Min(180d, preferredChildWedge);
            }
            return preferredChildWedge;
        }

        /// <summary>
        /// Sets each child's side angles at the given distance scale and returns their total,
        /// including room for the node's in-edge labels when that room is reserved.
        /// </summary>
        protected virtual double CalculateAngles(Node root, double scaleFactor = 1d)
        {
            if (IsInterleaved(root))
            {
                return CalculateInterleavedAngles(root, scaleFactor);
            }
            double angleSum = 0d;
            for (IEdgeCursor ec = root.GetOutEdgeCursor(null); ec.Ok; ec.Next())
            {
                Node child = ec.Edge.Target;
                NodeInfo info = GetInfo(child);
                info.upperAngle = CalculateUpperAngle(child, scaleFactor);
                info.lowerAngle = CalculateLowerAngle(child, scaleFactor);
                // Only the larger side is kept, so the single child's slice is symmetric about its
                // axis.
                if (ChainStraighteningMode && root.OutDegree == 1 && info.lowerAngle != info.upperAngle)
                {
                    double maxAngle = Math.Max(info.lowerAngle, info.upperAngle);
                    info.lowerAngle = maxAngle;
                    info.upperAngle = maxAngle;
                }
                angleSum += info.upperAngle + info.lowerAngle;
            }
            EdgeLabelData labelData = GetInfo(root).edgeLabelData;
            if (labelData != null)
            {
                double leftWedge = labelData.leftWedge;
                double rightWedge = labelData.rightWedge;
                double labelWedge = leftWedge + rightWedge;
                // Room for the labels of the node's own in-edge is reserved beside the first and
                // last child only when the wedge would leave too little open toward the parent; a
                // 340 degree wedge with 15 degree label wedges gives 370 and triggers it. The
                // child angles were just recomputed, so these additions do not pile up over
                // repeated calls.
                if (GetPreferredChildWedge(root) + labelWedge > 360d)
                {
                    GetInfo(root.FirstOutEdge.Target).lowerAngle += leftWedge;
                    GetInfo(root.LastOutEdge.Target).upperAngle += rightWedge;
                    angleSum += labelWedge;
                }
            }
            return angleSum;
        }

        /// <summary>
        /// Only children at even positions store angles. Each is widened equally on both sides
        /// until it covers the lower angle of the next child plus the upper angle of the previous
        /// one, both measured at the extra distance the odd children get; with an even child count
        /// the last child's upper angle is added to the total separately.
        /// </summary>
        private double CalculateInterleavedAngles(Node node, double scaleFactor)
        {
            double angleSum = 0d;
            bool outer = true;
            double innerRadius = GetInfo(node).enclosingRadius;
            for (IEdgeCursor ec = node.GetOutEdgeCursor(null); ec.Ok; ec.Next())
            {
                if (outer)
                {
                    Edge edge = ec.Edge;
                    Node child = edge.Target;
                    NodeInfo info = GetInfo(child);
                    info.upperAngle = CalculateUpperAngle(child, scaleFactor);
                    info.lowerAngle = CalculateLowerAngle(child, scaleFactor);
                    double ownAngle = info.lowerAngle + info.upperAngle;
                    Edge nextEdge = edge.NextOutEdge;
                    double nextAngle = 0d;
                    if (nextEdge != null)
                    {
                        nextAngle = CalculateLowerAngle(nextEdge.Target, scaleFactor, innerRadius);
                    }
                    double neighborAngle = nextAngle;
                    Edge previousEdge = edge.PrevOutEdge;
                    if (previousEdge != null)
                    {
                        neighborAngle = CalculateUpperAngle(previousEdge.Target, scaleFactor, innerRadius) + nextAngle;
                    }
                    if (neighborAngle > ownAngle)
                    {
                        double extra = (neighborAngle - ownAngle) / 2d;
                        info.lowerAngle += extra;
                        info.upperAngle += extra;
                    }
                    angleSum += info.upperAngle + info.lowerAngle;
                }
                outer = !outer;
            }
            if (node.OutDegree % 2 == 0)
            {
                angleSum += CalculateUpperAngle(node.LastOutEdge.Target, scaleFactor, innerRadius);
            }
            EdgeLabelData labelData = GetInfo(node).edgeLabelData;
            if (labelData != null)
            {
                double leftWedge = labelData.leftWedge;
                double rightWedge = labelData.rightWedge;
                double labelWedge = leftWedge + rightWedge;
                if (GetPreferredChildWedge(node) + labelWedge > 360d)
                {
                    GetInfo(node.FirstOutEdge.Target).lowerAngle += leftWedge;
                    GetInfo(node.LastOutEdge.Target).upperAngle += rightWedge;
                    angleSum += labelWedge;
                }
            }
            return angleSum;
        }

        /// <summary>
        /// A root has no predecessor, and null counts as not interleaved.
        /// </summary>
        private bool IsInterleaved(Node node)
        {
            if (node == null)
            {
                return false;
            }
            return GetInfo(node).isInterleaved;
        }

        private double CalculateUpperAngle(Node node, double scaleFactor)
        {
            return CalculateUpperAngle(node, scaleFactor, 0d);
        }

        /// <summary>
        /// Walks the hull backward from its first point until the ray from the parent point touches
        /// it, and returns that ray's angle in degrees, negated. The parent point lies at x =
        /// -(dist * scale + extra) on the line y = offsetY through the node center. For a leaf
        /// square of side 30 at distance 70, the first step gives edge slope 0 and ray slope (0 -
        /// 15) / 70 = -0.214, so the walk stops at about 12.1 degrees.
        /// </summary>
        private double CalculateUpperAngle(Node node, double scaleFactor, double extraDistance)
        {
            NodeInfo info = GetInfo(node);
            double offsetY = info.offsetY;
            double rotationX = -(info.dist * scaleFactor + extraDistance);
            YList hull = info.hullPoints;
            double edgeSlope = 0d;
            double tangentSlope = 1d;
            ListCell cell = hull.FirstCell;
            YPoint point = (YPoint)cell.Info;
            while (tangentSlope > edgeSlope)
            {
                YPoint previous = point;
                cell = hull.CyclicPred(cell);
                point = (YPoint)cell.Info;
                edgeSlope = (point.Y - previous.Y) / (point.X - previous.X);
                tangentSlope = (previous.Y - offsetY) / (previous.X - rotationX);
            }
            return -Geom.ToDegrees(Math.Atan(tangentSlope));
        }

        private double CalculateLowerAngle(Node node, double scaleFactor)
        {
            return CalculateLowerAngle(node, scaleFactor, 0d);
        }

        /// <summary>
        /// Mirror of CalculateUpperAngle, walking forward; the same leaf square gives atan(15 /
        /// 70), about 12.1 degrees, for a slice of about 24.2.
        /// </summary>
        private double CalculateLowerAngle(Node node, double scaleFactor, double extraDistance)
        {
            NodeInfo info = GetInfo(node);
            double offsetY = info.offsetY;
            double rotationX = -(info.dist * scaleFactor + extraDistance);
            YList hull = info.hullPoints;
            double edgeSlope = 0d;
            double tangentSlope = -1d;
            ListCell cell = hull.FirstCell;
            YPoint point = (YPoint)cell.Info;
            // Skips past points sharing the first point's x, so the walk starts from the last
            // point of that vertical run.
            while (((YPoint)cell.Succ().Info).X == point.X)
            {
                cell = cell.Succ();
                point = (YPoint)cell.Info;
            }
            while (tangentSlope < edgeSlope)
            {
                YPoint previous = point;
                cell = hull.CyclicSucc(cell);
                point = (YPoint)cell.Info;
                edgeSlope = (point.Y - previous.Y) / (point.X - previous.X);
                tangentSlope = (previous.Y - offsetY) / (previous.X - rotationX);
            }
            return Geom.ToDegrees(Math.Atan(tangentSlope));
        }

        /// <summary>
        /// Off writes nothing and leaves every flag false; in the first two cases nodes with fewer
        /// than two children are never interleaved.
        /// </summary>
        private void DetermineInterleavedNodes()
        {
            if (interleavedMode == InterleavedMode.AllNodes)
            {
                for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
                {
                    Node node = nc.Node;
                    GetInfo(node).isInterleaved = node.OutDegree > 1;
                }
                return;
            }
            if (interleavedMode == InterleavedMode.MarkedNodes)
            {
                IDataProvider provider = graph.GetDataProvider(InterleavedNodesDpKey);
                if (provider != null)
                {
                    for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
                    {
                        Node node = nc.Node;
                        GetInfo(node).isInterleaved = node.OutDegree > 1 && provider.GetBool(node);
                    }
                    return;
                }
                for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
                {
                    Node node = nc.Node;
                    // Without a provider, MarkedNodes falls back to a child-count threshold; a 360
                    // degree root wedge gives 12 and a 340 degree child wedge gives 11.
                    int threshold = LangSupport.TruncateToInt(GetPreferredChildWedge(node) / 360d * InterleavedChildrenPerCircle);
                    if (node.OutDegree >= threshold)
                    {
                        GetInfo(node).isInterleaved = true;
                    }
                }
            }
        }

        internal virtual void SetInfo(Node node, NodeInfo info)
        {
            nodeInfos[node.Index] = info;
        }

        /// <summary>
        /// Hull of a plain leaf: the square of side d, twice the radius, with corners (0,0) and
        /// (d,d), the node center at (d/2, d/2) and enclosingRadius set to the full side d.
        /// </summary>
        internal virtual void CalcBasisHullInfo(Node root)
        {
            NodeInfo info = GetInfo(root);
            YList hull = new YList();
            double diameter = 2d * GetRadius(root);
            hull.Add(new YPoint(0d, 0d));
            hull.Add(new YPoint(0d, diameter));
            hull.Add(new YPoint(diameter, diameter));
            hull.Add(new YPoint(diameter, 0d));
            info.hullPoints = hull;
            info.offsetX = diameter / 2d;
            info.offsetY = diameter / 2d;
            info.enclosingRadius = diameter;
        }

        /// <summary>
        /// Builds the node's convex hull in a frame centered on the node from the label points
        /// already in hullPoints, the node's square of plus and minus radius, and the child hulls
        /// ArrangeChildren has rotated into this frame. The hull is then shifted so its minimum
        /// corner is (0,0), and offsetX and offsetY record where the node center lies in it.
        /// </summary>
        private void CalculateHull(Node node)
        {
            // A leaf without integrated labels has no label points to include, so the basic square
            // suffices.
            if (node.OutDegree == 0 && !integratedEdgeLabeling && !integratedNodeLabeling)
            {
                CalcBasisHullInfo(node);
                return;
            }
            NodeInfo info = GetInfo(node);
            double radius = GetRadius(node);
            YList points = new YList();
            if (info.hullPoints != null)
            {
                points.Splice(info.hullPoints);
            }
            points.Add(new YPoint(-radius, -radius));
            points.Add(new YPoint(-radius, radius));
            points.Add(new YPoint(radius, -radius));
            points.Add(new YPoint(radius, radius));
            for (INodeCursor nc = node.GetSuccessorCursor(); nc.Ok; nc.Next())
            {
                points.Splice(GetInfo(nc.Node).hullPoints);
            }
            YList hull = Geom.CalcConvexHull(points);
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            for (ICursor c = hull.Cursor(); c.Ok; c.Next())
            {
                YPoint point = (YPoint)c.Current;
                if (point.X < minX)
                {
                    minX = point.X;
                }
                if (point.Y < minY)
                {
                    minY = point.Y;
                }
            }
            Node parent = node.GetPredecessorCursor().Ok ? node.GetPredecessorCursor().Node : null;
            // Under an interleaved parent the node's reach is measured from (minX, 0), the hull's
            // near side on the axis through the center, to the farthest hull point.
            if (IsInterleaved(parent))
            {
                double maxDistance = 0d;
                YPoint reference = new YPoint(minX, 0d);
                YPoint farthest = reference;
                for (ICursor c = hull.Cursor(); c.Ok; c.Next())
                {
                    YPoint point = (YPoint)c.Current;
                    double distance = Math.Sqrt((point.X - reference.X) * (point.X - reference.X)
                        + (point.Y - reference.Y) * (point.Y - reference.Y));
                    if (distance > maxDistance)
                    {
                        maxDistance = distance;
                        farthest = point;
                    }
                }
                info.enclosingRadius = new YVector(farthest.X - minX, farthest.Y).Length();
            }
            YList normalized = new YList();
            for (ICursor c = hull.Cursor(); c.Ok; c.Next())
            {
                YPoint point = (YPoint)c.Current;
                normalized.Add(new YPoint(point.X - minX, point.Y - minY));
            }
            info.hullPoints = normalized;
            info.offsetX = -minX;
            info.offsetY = -minY;
        }

        /// <summary>
        /// Horizontal always centers labels; RayLike centers them with two or more children, the
        /// remaining policy with at least one. Labels beside the node thus occur only for leaves,
        /// and under RayLike also for single-child nodes.
        /// </summary>
        private bool PlacesLabelsCentered(Node node)
        {
            if (nodeLabelingPolicy == NodeLabelingPolicy.Horizontal)
            {
                return true;
            }
            if (nodeLabelingPolicy == NodeLabelingPolicy.RayLike)
            {
                return node.OutDegree > 1;
            }
            return node.OutDegree != 0;
        }

        /// <summary>
        /// Adds hull points for integrated labels that are not centered and records the block size
        /// in a LabelBoxInfo; the block is the labels stacked with nodeLabelSpacing between them.
        /// Centered labels need no points, as EnlargeNodes already widened the node for them.
        /// </summary>
        private void AddNodeLabelHull(Node node, double radius, YList hull)
        {
            INodeLabelLayout[] labels = graph.GetNodeLabelLayout(node);
            if (labels.Length != 0)
            {
                double totalHeight = 0d;
                double maxWidth = 0d;
                for (int i = 0; i < labels.Length; i++)
                {
                    YOrientedRectangle box = labels[i].OrientedBox;
                    totalHeight += box.Height;
                    if (i > 0)
                    {
                        totalHeight += nodeLabelSpacing;
                    }
                    double width = box.Width;
                    if (width > maxWidth)
                    {
                        maxWidth = width;
                    }
                }
                bool centered = PlacesLabelsCentered(node);
                double offset = 0d;
                if (!centered)
                {
                    double halfHeight = totalHeight / 2d;
                    // A leaf gets the block on the side away from its parent, starting radius +
                    // spacing from its center; radius 30, spacing 4 and a 50 wide block span x 34
                    // to 84 with the block center at 59.
                    if (node.OutDegree == 0)
                    {
                        hull.Add(new YPoint(radius + nodeLabelSpacing + maxWidth, halfHeight));
                        hull.Add(new YPoint(radius + nodeLabelSpacing + maxWidth, -halfHeight));
                        hull.Add(new YPoint(radius + nodeLabelSpacing, halfHeight));
                        hull.Add(new YPoint(radius + nodeLabelSpacing, -halfHeight));
                        offset = radius + nodeLabelSpacing + maxWidth / 2d;
                    }
                    else if (node.OutDegree == 1)
                    {
                        // A single-child node gets the block across its center, and the child is
                        // pushed out by half the block width.
                        double halfWidth = maxWidth / 2d;
                        hull.Add(new YPoint(halfWidth, halfHeight));
                        hull.Add(new YPoint(halfWidth, -halfHeight));
                        hull.Add(new YPoint(-halfWidth, halfHeight));
                        hull.Add(new YPoint(-halfWidth, -halfHeight));
                        GetInfo(node.GetSuccessorCursor().Node).dist += halfWidth;
                    }
                }
                // The last argument fills the placedAside field with the centered flag.
                GetInfo(node).labelBox = new LabelBoxInfo(maxWidth, totalHeight, offset, 0d, centered);
            }
        }

        /// <summary>
        /// Runs after coordinates are assigned. Labels are stacked along the up vector with
        /// nodeLabelSpacing between them; for labels not centered on a node that has a parent, up
        /// is perpendicular to the parent edge and each box is moved along that edge by the
        /// recorded offset.
        /// </summary>
        private void PlaceNodeLabels(Node node)
        {
            LabelBoxInfo labelBox = GetInfo(node).labelBox;
            if (labelBox == null)
            {
                return;
            }
            YVector up = new YVector(0d, 1d);
            YVector toParent = null;
            double offset = labelBox.GetOffset();
            double width = labelBox.GetWidth();
            bool placedAside = labelBox.IsPlacedAside();
            YPoint anchor = graph.GetCenter(node);
            Edge inEdge = node.FirstInEdge;
            if (inEdge != null && !placedAside)
            {
                toParent = new YVector(graph.GetCenter(node), graph.GetCenter(inEdge.Source));
                up = YVector.OrthoNormal(toParent);
            }
            // Two labels 10 and 12 high with spacing 4 give a block of 26: the first is shifted 13
            // - 5 = 8 along up, the second -1 - 6 = -7, leaving a gap of 4 between them.
            double remainingHeight = labelBox.GetHeight() / 2d;
            foreach (INodeLabelLayout label in graph.GetNodeLabelLayout(node))
            {
                YOrientedRectangle box = label.OrientedBox;
                box.SetUpVector(-up.X, -up.Y);
                // Norm is repeated per label because Scale below changes toParent in place. The
                // distance aligns each label with the block's near side: offset 59, block width 50
                // and label width 30 give 49, so the label's near edge sits at 34 like the
                // block's.
                if (!placedAside && toParent != null)
                {
                    toParent.Norm();
                    double distance = offset - (width - box.Width) / 2d;
                    if (distance > 0d)
                    {
                        toParent.Scale(distance);
                        anchor = YVector.Add(graph.GetCenter(node), toParent);
                    }
                }
                YVector shift = new YVector(up);
                double shiftLength = remainingHeight - box.Height / 2d;
                if (shiftLength == 0d)
                {
                    box.Center = anchor;
                }
                else
                {
                    shift.Scale(shiftLength);
                    box.Center = YVector.Add(anchor, shift);
                }
                remainingHeight -= box.Height;
                remainingHeight -= nodeLabelSpacing;
                label.ModelParameter = label.LabelModel.CreateModelParameter(box, graph.GetNodeLayout(node));
            }
        }

        /// <summary>
        /// Reserves room for the in-edge's labels on the parent side of the node, in the frame
        /// where the parent lies on the negative x axis, and stores their positions in an
        /// EdgeLabelData. Labels are laid out in rounds: left labels on the negative y side, right
        /// labels on the positive y side, on-edge labels on the axis after both; each round starts
        /// where the previous one ended, so earlier rounds sit nearer the node.
        /// </summary>
        private void AddEdgeLabelHull(Node node, double radius, YList hull)
        {
            Edge inEdge = node.FirstInEdge;
            if (inEdge == null)
            {
                return;
            }
            YList labelPoints = new YList();
            IEdgeLabelLayout[] labels = graph.GetEdgeLabelLayout(inEdge);
            // Sides are swapped for edges DirectTree flipped, so left and right refer to the
            // caller's edge direction.
            bool reversed = reversedEdges.GetBool(inEdge);
            if (labels.Length == 0)
            {
                return;
            }
            // Each round takes every unplaced label whose along-edge placement shares a bit with
            // that round's mask; a label goes in its first matching round, Anywhere is widened to
            // all five low bits so it matches the first round, and the mask 0 takes no labels.
            int[] placementOrder = new int[] { 16, 2, 4, 0, 1, 8 };
            IList<object> leftLabels = new ObjectArrayList(2);
            IList<object> rightLabels = new ObjectArrayList(2);
            IList<object> centerLabels = new ObjectArrayList(2);
            IList<object> leftIndices = new ObjectArrayList(2);
            IList<object> rightIndices = new ObjectArrayList(2);
            IList<object> centerIndices = new ObjectArrayList(2);
            EdgeLabelData labelData = new EdgeLabelData(labels.Length, inEdge);
            double distance = edgeLabelSpacing;
            // Labels start beyond any hull part already sticking out past half the node width
            // toward the parent, such as a node label block laid across a single-child node.
            if (hull != null && !hull.IsEmpty())
            {
                double minX = 0d;
                for (ICursor c = hull.Cursor(); c.Ok; c.Next())
                {
                    double x = ((YPoint)c.Current).X;
                    if (x < minX)
                    {
                        minX = x;
                    }
                }
                if (minX < 0d)
                {
                    double overhang = -minX - graph.GetWidth(node) / 2d;
                    if (overhang > 0d)
                    {
                        distance += overhang;
                    }
                }
            }
            HashSet placed = new HashSet();
            for (int round = 0; round < placementOrder.Length; round++)
            {
                leftLabels.Clear();
                rightLabels.Clear();
                centerLabels.Clear();
                leftIndices.Clear();
                rightIndices.Clear();
                centerIndices.Clear();
                for (int i = 0; i < labels.Length; i++)
                {
                    IEdgeLabelLayout label = labels[i];
                    if (!placed.Contains(label))
                    {
                        PreferredPlacementDescriptor descriptor = label.PreferredPlacementDescriptor;
                        int placement = (int)descriptor.PlaceAlongEdge;
                        if (placement == (int) LabelPlacements.Anywhere)
                        {
                            placement = 31;
                        }
                        if ((placement & placementOrder[round]) != 0)
                        {
                            placed.TryAdd(label);
                            if (descriptor.IsOnEdge)
                            {
                                centerLabels.Add(label);
                                centerIndices.Add(i);
                            }
                            else if (descriptor.IsLeftOfEdge ^ reversed)
                            {
                                leftLabels.Add(label);
                                leftIndices.Add(i);
                            }
                            else
                            {
                                rightLabels.Add(label);
                                rightIndices.Add(i);
                            }
                        }
                    }
                }
                double leftDistance = distance;
                double rightDistance = distance;
                for (int i = 0; i < leftLabels.Count; i++)
                {
                    // Example: radius 30, spacing 4 and one 40 by 10 left label: the distance goes
                    // from 4 to 8, the label center is stored at (58, -5), hull points at x -38
                    // and -78 with y -10 are added, and the side ends at 48.
                    if (leftDistance > 0d)
                    {
                        leftDistance += edgeLabelSpacing;
                    }
                    YOrientedRectangle box = ((IEdgeLabelLayout)leftLabels[i]).OrientedBox;
                    YPoint position = new YPoint(radius + leftDistance + box.Width * 0.5, -box.Height * 0.5);
                    labelData.SetLabelPosition((int)leftIndices[i], position);
                    labelPoints.Add(new YPoint(-(radius + leftDistance), -box.Height));
                    leftDistance += box.Width;
                    labelPoints.Add(new YPoint(-(radius + leftDistance), -box.Height));
                }
                for (int i = 0; i < rightLabels.Count; i++)
                {
                    if (rightDistance > 0d)
                    {
                        rightDistance += edgeLabelSpacing;
                    }
                    YOrientedRectangle box = ((IEdgeLabelLayout)rightLabels[i]).OrientedBox;
                    YPoint position = new YPoint(radius + rightDistance + box.Width * 0.5, box.Height * 0.5);
                    labelData.SetLabelPosition((int)rightIndices[i], position);
                    labelPoints.Add(new YPoint(-(radius + rightDistance), box.Height));
                    rightDistance += box.Width;
                    labelPoints.Add(new YPoint(-(radius + rightDistance), box.Height));
                }
                // On-edge labels start after the longer side, so they stay clear of both sides'
                // labels.
                distance = Math.Max(leftDistance, rightDistance);
                for (int i = 0; i < centerLabels.Count; i++)
                {
                    if (distance > 0d)
                    {
                        distance += edgeLabelSpacing;
                    }
                    YOrientedRectangle box = ((IEdgeLabelLayout)centerLabels[i]).OrientedBox;
                    YPoint position = new YPoint(radius + distance + box.Width * 0.5, 0d);
                    labelData.SetLabelPosition((int)centerIndices[i], position);
                    double halfHeight = box.Height * 0.5;
                    labelPoints.Add(new YPoint(-(radius + distance), halfHeight));
                    labelPoints.Add(new YPoint(-(radius + distance), -halfHeight));
                    distance += box.Width;
                    labelPoints.Add(new YPoint(-(radius + distance), halfHeight));
                    labelPoints.Add(new YPoint(-(radius + distance), -halfHeight));
                }
            }
            // For a node with children, the steepest slope among the label points, seen from the
            // node center, gives the half angle reserved on each side of the in-edge; a point at
            // (-38, -10) has slope 0.263 and yields about 14.7 degrees.
            if (node.OutDegree > 0)
            {
                double maxPositiveSlope = double.Epsilon;
                double maxNegativeSlope = double.Epsilon;
                for (ListCell cell = labelPoints.FirstCell; cell.Succ() != null; cell = cell.Succ())
                {
                    YPoint point = (YPoint)cell.Info;
                    double slope = point.Y / point.X;
                    if (slope > 0d && slope > maxPositiveSlope)
                    {
                        maxPositiveSlope = slope;
                    }
                    else if (slope < 0d && Math.Abs(slope) > maxNegativeSlope)
                    {
                        maxNegativeSlope = Math.Abs(slope);
                    }
                }
                double maxSlope = Math.Max(maxPositiveSlope, maxNegativeSlope);
                double wedge = Geom.ToDegrees(YVector.Angle(new YVector(1d, -maxSlope), new YVector(1d, maxSlope))) / 2d;
                labelData.leftWedge = wedge;
                labelData.rightWedge = wedge;
            }
            if (hull == null)
            {
                hull = new YList();
            }
            // The label points join the node's hull list, which CalculateHull later merges into
            // the subtree hull.
            hull.Splice(labelPoints);
            GetInfo(node).edgeLabelData = labelData;
        }

        /// <summary>
        /// Turns the stored local label positions into oriented boxes around the final node
        /// position and keeps them for ApplyEdgeLabelParameters.
        /// </summary>
        private void PlaceEdgeLabels(Node node)
        {
            if (node.InDegree == 0)
            {
                return;
            }
            Edge inEdge = node.FirstInEdge;
            IEdgeLabelLayout[] labels = graph.GetEdgeLabelLayout(inEdge);
            if (labels.Length == 0)
            {
                return;
            }
            EdgeLabelData labelData = GetInfo(node).edgeLabelData;
            if (labelData != null && labelData.labelPositions != null)
            {
                YVector toParent = new YVector(graph.GetCenter(node), graph.GetCenter(inEdge.Source));
                YVector normal = YVector.OrthoNormal(toParent);
                toParent.Norm();
                for (int i = 0; i < labels.Length; i++)
                {
                    YOrientedRectangle box = labels[i].OrientedBox;
                    // The stored position is in the node's local frame: y is the side offset along
                    // the normal, and x is the distance toward the parent. toParent points from the
                    // parent to this node, so the label is moved by -x along it.
                    double sideOffset = labelData.GetLabelPosition(i).Y;
                    YPoint anchor;
                    if (sideOffset == 0d)
                    {
                        anchor = graph.GetCenter(node);
                    }
                    else
                    {
                        YVector sideShift = new YVector(normal);
                        sideShift.Scale(sideOffset);
                        anchor = YVector.Add(graph.GetCenter(node), sideShift);
                    }
                    // The up vector is the negated normal, matching node labels placed beside a
                    // node.
                    box.SetUpVector(-normal.X, -normal.Y);
                    double alongOffset = -labelData.GetLabelPosition(i).X;
                    if (alongOffset == 0d)
                    {
                        box.Center = anchor;
                    }
                    else
                    {
                        YVector alongShift = new YVector(toParent);
                        alongShift.Scale(alongOffset);
                        box.Center = YVector.Add(anchor, alongShift);
                    }
                    labelData.SetLabelBox(i, box);
                }
            }
        }

        /// <summary>
        /// The policies only lengthen child distances; the angles CalculateChildArrangement fitted
        /// are not recomputed.
        /// </summary>
        private void AlignChildren(Node node)
        {
            if (node.OutDegree == 1)
            {
                return;
            }
            if (childAlignmentPolicy == ChildAlignmentPolicy.Compact)
            {
                return;
            }
            if (childAlignmentPolicy == ChildAlignmentPolicy.Plain)
            {
                AlignChildBorders(node);
            }
            if (childAlignmentPolicy == ChildAlignmentPolicy.SameCenter)
            {
                AlignChildCenters(node);
            }
            if (childAlignmentPolicy == ChildAlignmentPolicy.Smart)
            {
                AlignChildrenSmart(node);
            }
        }

        /// <summary>
        /// Uses extent = offsetX - radius, how far a child's hull reaches in front of its node
        /// square toward the parent; it is never negative because every hull contains that square.
        /// Each child moves out by the largest extent minus its own, so the near sides of the node
        /// squares line up: extents 0, 12 and 5 add 12, 0 and 7. It acts only with integrated edge
        /// labeling.
        /// </summary>
        private void AlignChildBorders(Node node)
        {
            if (!integratedEdgeLabeling)
            {
                return;
            }
            double[] extents = new double[node.OutDegree];
            double maxOuter = 0d;
            double maxInner = 0d;
            double minOuter = double.MaxValue;
            int index = 0;
            bool interleaved = IsInterleaved(node);
            bool outer = true;
            for (INodeCursor nc = node.GetSuccessorCursor(); nc.Ok; nc.Next(), index++, outer = !outer)
            {
                Node child = nc.Node;
                double extent = GetInfo(child).offsetX - GetRadius(child);
                extents[index] = extent;
                if (outer)
                {
                    if (extent > maxOuter)
                    {
                        maxOuter = extent;
                    }
                    if (extent < minOuter)
                    {
                        minOuter = extent;
                    }
                }
                else if (extent > maxInner)
                {
                    maxInner = extent;
                }
            }
            if (maxOuter == 0d && maxInner == 0d)
            {
                return;
            }
            index = 0;
            // Interleaved: the even-position group aligns to its own largest extent; the odd group
            // aligns to its largest extent and also moves out by the spread of the even group.
            if (interleaved)
            {
                outer = true;
                double outerSpread = maxOuter - minOuter;
                for (INodeCursor nc = node.GetSuccessorCursor(); nc.Ok; nc.Next(), index++, outer = !outer)
                {
                    if (outer)
                    {
                        GetInfo(nc.Node).dist += maxOuter - extents[index];
                    }
                }
                index = 0;
                outer = true;
                for (INodeCursor nc = node.GetSuccessorCursor(); nc.Ok; nc.Next(), index++, outer = !outer)
                {
                    if (!outer)
                    {
                        GetInfo(nc.Node).dist += outerSpread + (maxInner - extents[index]);
                    }
                }
            }
            else
            {
                maxOuter = Math.Max(maxOuter, maxInner);
                for (INodeCursor nc = node.GetSuccessorCursor(); nc.Ok; nc.Next(), index++)
                {
                    GetInfo(nc.Node).dist += maxOuter - extents[index];
                }
            }
        }

        /// <summary>
        /// Same scheme with offsetX, the distance from a hull's near side to its node center, so
        /// all child centers end at a common distance; unlike AlignChildBorders it needs no edge
        /// labeling.
        /// </summary>
        private void AlignChildCenters(Node node)
        {
            double maxOuter = 0d;
            double maxInner = 0d;
            double minOuter = double.MaxValue;
            bool interleaved = IsInterleaved(node);
            bool outer = true;
            for (INodeCursor nc = node.GetSuccessorCursor(); nc.Ok; nc.Next(), outer = !outer)
            {
                double offset = GetInfo(nc.Node).offsetX;
                if (outer)
                {
                    if (offset > maxOuter)
                    {
                        maxOuter = offset;
                    }
                    if (offset < minOuter)
                    {
                        minOuter = offset;
                    }
                }
                else if (offset > maxInner)
                {
                    maxInner = offset;
                }
            }
            outer = true;
            if (interleaved)
            {
                double outerSpread = maxOuter - minOuter;
                for (INodeCursor nc = node.GetSuccessorCursor(); nc.Ok; nc.Next(), outer = !outer)
                {
                    if (outer)
                    {
                        NodeInfo info = GetInfo(nc.Node);
                        info.dist += maxOuter - info.offsetX;
                    }
                }
                outer = true;
                for (INodeCursor nc = node.GetSuccessorCursor(); nc.Ok; nc.Next(), outer = !outer)
                {
                    if (!outer)
                    {
                        NodeInfo info = GetInfo(nc.Node);
                        info.dist += outerSpread + (maxInner - info.offsetX);
                    }
                }
                return;
            }
            double maxOffset = Math.Max(maxOuter, maxInner);
            for (INodeCursor nc = node.GetSuccessorCursor(); nc.Ok; nc.Next())
            {
                NodeInfo info = GetInfo(nc.Node);
                info.dist += maxOffset - info.offsetX;
            }
        }

        /// <summary>
        /// Interleaved nodes fall back to border alignment. Otherwise only leaves and single-child
        /// nodes set the target: with their offsets 15 and 20 and a large subtree at 80, the child
        /// at 15 moves out 5 while the other two stay.
        /// </summary>
        private void AlignChildrenSmart(Node node)
        {
            if (IsInterleaved(node))
            {
                AlignChildBorders(node);
                return;
            }
            double maxOffset = 0d;
            for (INodeCursor nc = node.GetSuccessorCursor(); nc.Ok; nc.Next())
            {
                Node child = nc.Node;
                if (child.OutDegree <= 1)
                {
                    NodeInfo info = GetInfo(child);
                    if (info.offsetX > maxOffset)
                    {
                        maxOffset = info.offsetX;
                    }
                }
            }
            for (INodeCursor nc = node.GetSuccessorCursor(); nc.Ok; nc.Next())
            {
                NodeInfo info = GetInfo(nc.Node);
                double difference = maxOffset - info.offsetX;
                if (difference > 0d)
                {
                    info.dist += difference;
                }
            }
        }

        /// <summary>
        /// Two passes over the children-first order: label hull points are added to every node,
        /// then each node is arranged after all its children. Node labels come first because
        /// AddEdgeLabelHull measures overhang from points AddNodeLabelHull added, and
        /// AddNodeLabelHull may lengthen a child's distance the second pass uses.
        /// </summary>
        private void ArrangeSubtrees(NodeList bottomUpOrder)
        {
            // Lets an abort request end the run here and again between the passes.
            abortHandler.Check();
            for (INodeCursor nc = bottomUpOrder.Nodes(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                if (integratedNodeLabeling)
                {
                    AddNodeLabelHull(node, GetRadius(node), GetInfo(node).hullPoints);
                }
                if (integratedEdgeLabeling)
                {
                    AddEdgeLabelHull(node, GetRadius(node), GetInfo(node).hullPoints);
                }
            }
            abortHandler.Check();
            for (INodeCursor nc = bottomUpOrder.Nodes(); nc.Ok; nc.Next())
            {
                ArrangeChildren(nc.Node);
            }
        }

        /// <summary>
        /// Fits and aligns the children, then rotates each child's hull and center offset into this
        /// node's frame, where the parent lies on the negative x axis, and finally builds this
        /// node's own hull from them.
        /// </summary>
        private void ArrangeChildren(Node node)
        {
            if (node.OutDegree > 0)
            {
                CalculateChildArrangement(node);
                AlignChildren(node);
                bool interleaved = IsInterleaved(node);
                double innerRadius = 0d;
                if (interleaved)
                {
                    innerRadius = GetInfo(node).enclosingRadius;
                }
                bool inner = false;
                double usedAngle = 0d;
                // The wedge is centered on the positive x axis, away from the parent: a 340 degree
                // wedge runs from 170 down to -170, leaving 20 degrees around the parent.
                double startAngle = 180d - (360d - GetPreferredChildWedge(node)) / 2d;
                for (INodeCursor nc = node.GetSuccessorCursor(); nc.Ok; nc.Next())
                {
                    NodeInfo info = GetInfo(nc.Node);
                    // Odd-position children of an interleaved node are pushed beyond the largest
                    // even-position subtree.
                    if (interleaved && inner)
                    {
                        info.dist += innerRadius;
                    }
                    // Each child's axis lies its lower plus gap angle below the current boundary,
                    // and the boundary then moves by its whole slice: a first child with lower and
                    // upper angle 12.1 in a 340 degree wedge gets 157.9 degrees, and the next
                    // starts at 145.8.
                    double rotation = Geom.ToRadians(startAngle - usedAngle - (info.lowerAngle + info.gapAngle));
                    inner = !inner;
                    usedAngle += info.AngleSum;
                    double sin = Math.Sin(rotation);
                    double cos = Math.Cos(rotation);
                    double x, y;
                    // Each hull point is shifted so the parent is at the origin and the child
                    // center on the positive x axis, then rotated; the parent's CalculateHull
                    // later merges these points.
                    for (ListCell cell = info.hullPoints.FirstCell; cell != null; cell = cell.Succ())
                    {
                        YPoint point = (YPoint)cell.Info;
                        x = point.X + info.dist;
                        y = point.Y - info.offsetY;
                        cell.Info = new YPoint(x * cos - sin * y, x * sin + cos * y);
                    }
                    // From here on offsetX and offsetY hold the child center relative to this node
                    // instead of its position inside its own hull.
                    x = info.offsetX + info.dist;
                    info.offsetX = x * cos;
                    info.offsetY = x * sin;
                }
            }
            CalculateHull(node);
        }

        /// <summary>
        /// Walks down from the root at the origin. The offsets of a node's children lie in that
        /// node's frame, whose positive x axis points away from the node's parent, so they are
        /// rotated by the direction from that parent to the node before being added to the node's
        /// center; the root's frame is used unrotated.
        /// </summary>
        private void AssignCoordinates(Node root)
        {
            graph.SetCenter(root, 0d, 0d);
            NodeList stack = new NodeList(root);
            while (!stack.IsEmpty())
            {
                Node node = stack.PopNode();
                YPoint center = graph.GetCenter(node);
                double rotation = 0d;
                if (node.InDegree > 0)
                {
                    Node parent = node.GetPredecessorCursor().Node;
                    YPoint parentCenter = graph.GetCenter(parent);
                    rotation = Math.PI + Math.Atan2(parentCenter.Y - center.Y, parentCenter.X - center.X);
                }
                for (INodeCursor nc = node.GetSuccessorCursor(); nc.Ok; nc.Next())
                {
                    Node child = nc.Node;
                    NodeInfo info = GetInfo(child);
                    // A zero rotation would leave the offsets unchanged; rotated values replace
                    // the stored ones.
                    if (rotation != 0d)
                    {
                        double cos = Math.Cos(rotation);
                        double sin = Math.Sin(rotation);
                        double x = info.offsetX * cos - sin * info.offsetY;
                        double y = info.offsetX * sin + cos * info.offsetY;
                        info.offsetX = x;
                        info.offsetY = y;
                    }
                    graph.SetCenter(child, center.X + info.offsetX, center.Y + info.offsetY);
                    // Leaves are positioned here and need no visit of their own.
                    if (child.OutDegree > 0)
                    {
                        stack.Push(child);
                    }
                }
            }
        }

        /// <summary>
        /// Radius of the circle reserved for a node, plus half the minimum node distance: half the
        /// diagonal normally, or the mean of half width and half height with overlaps allowed. A 30
        /// by 40 node with distance 10 gets 25 + 5 = 30, or 17.5 + 5 = 22.5.
        /// </summary>
        private double GetRadius(Node node)
        {
            if (allowOverlaps)
            {
                return (graph.GetWidth(node) + graph.GetHeight(node)) / 4d + 0.5 * minimumNodeDistance;
            }
            double width = graph.GetWidth(node);
            double height = graph.GetHeight(node);
            return Math.Sqrt(width * width + height * height) / 2d + 0.5 * minimumNodeDistance;
        }

        /// <summary>
        /// Per-node working state of one run. hullPoints, offsetX and offsetY first describe the
        /// subtree hull with its minimum corner at the origin and the node center inside it; once
        /// the parent is arranged they hold the rotated hull and the offset from the parent's
        /// center.
        /// </summary>
        public class NodeInfo
        {
            internal YList hullPoints;
            public double upperAngle;
            public double lowerAngle;
            public double gapAngle;
            /// <summary>
            /// Distance from the parent center to the near side of this node's hull, along the axis
            /// through the node center.
            /// </summary>
            public double dist;
            /// <summary>
            /// Side length of the square for a plain leaf, the reach computed in CalculateHull
            /// under an interleaved parent, and for an interleaved node the largest such value
            /// among its even-position children.
            /// </summary>
            internal double enclosingRadius;
            internal bool isInterleaved;
            internal LabelBoxInfo labelBox;
            internal EdgeLabelData edgeLabelData;
            internal double offsetX;
            internal double offsetY;

            internal NodeInfo(double dist)
            {
                labelBox = null;
                edgeLabelData = null;
                this.dist = dist;
                hullPoints = new YList();
            }

            /// <summary>
            /// The whole slice a child takes up in its parent's wedge.
            /// </summary>
            public virtual double AngleSum
            {
                get { return upperAngle + lowerAngle + gapAngle; }
            }
        }

        /// <summary>
        /// Orders out-edges by the direction of their targets seen from the node, within the window
        /// from the reference angle to the reference plus 2 pi; angles below the reference are
        /// lifted by 2 pi, and larger angles sort first.
        /// </summary>
        private sealed class ChildAngleComparer : IComparer<object>
        {
            private readonly LayoutGraph layoutGraph;
            private readonly YPoint center;
            private readonly double referenceAngle;

            public ChildAngleComparer(LayoutGraph layoutGraph, YPoint center, double referenceAngle)
            {
                this.layoutGraph = layoutGraph;
                this.center = center;
                this.referenceAngle = referenceAngle;
            }

            public int Compare(object edge1, object edge2)
            {
                YPoint firstCenter = layoutGraph.GetCenter(((Edge)edge1).Target);
                YPoint secondCenter = layoutGraph.GetCenter(((Edge)edge2).Target);
                double firstAngle = AngleBetween(center, firstCenter);
                if (firstAngle < referenceAngle)
                {
                    firstAngle += 2d * Math.PI;
                }
                double secondAngle = AngleBetween(center, secondCenter);
                if (secondAngle < referenceAngle)
                {
                    secondAngle += 2d * Math.PI;
                }
                if (firstAngle < secondAngle)
                {
                    return 1;
                }
                if (firstAngle > secondAngle)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Ascending by enclosing radius, with ties broken by angle sum through Comparers.Compare.
        /// </summary>
        private sealed class ChildRadiusComparer : IComparer<object>
        {
            private readonly BalloonLayout layout;

            public ChildRadiusComparer(BalloonLayout layout)
            {
                this.layout = layout;
            }

            public int Compare(object edge1, object edge2)
            {
                Node first = ((Edge)edge1).Target;
                Node second = ((Edge)edge2).Target;
                double firstRadius = layout.GetInfo(first).enclosingRadius;
                double secondRadius = layout.GetInfo(second).enclosingRadius;
                if (firstRadius > secondRadius)
                {
                    return 1;
                }
                if (firstRadius < secondRadius)
                {
                    return -1;
                }
                return Comparers.Compare(layout.GetInfo(first).AngleSum, layout.GetInfo(second).AngleSum);
            }
        }

        /// <summary>
        /// Label data for a node's in-edge: positions in the node frame with x toward the parent,
        /// boxes filled by PlaceEdgeLabels, and the half angles reserved beside the in-edge. The
        /// arrays are indexed like the edge's label layouts.
        /// </summary>
        internal class EdgeLabelData
        {
            internal YPoint[] labelPositions;
            internal YOrientedRectangle[] labelBoxes;
            internal Edge edge;
            internal double leftWedge;
            internal double rightWedge;

            internal EdgeLabelData(int labelCount, Edge edge)
            {
                labelPositions = new YPoint[labelCount];
                labelBoxes = new YOrientedRectangle[labelCount];
                this.edge = edge;
            }

            /// <summary>
            /// Out-of-range indices are ignored here, while GetLabelPosition indexes the array
            /// directly.
            /// </summary>
            internal virtual void SetLabelPosition(int index, YPoint position)
            {
                if (index >= 0 && index < labelPositions.Length)
                {
                    labelPositions[index] = position;
                }
            }

            internal virtual void SetLabelBox(int index, YOrientedRectangle box)
            {
                if (index >= 0 && index < labelBoxes.Length)
                {
                    labelBoxes[index] = box;
                }
            }

            internal virtual YPoint GetLabelPosition(int index)
            {
                return labelPositions[index];
            }
        }

        /// <summary>
        /// Size and offset of a node's stacked label block, as computed in AddNodeLabelHull.
        /// </summary>
        internal class LabelBoxInfo
        {
            private double width;
            private double height;
            private double offset;
            private bool placedAside;

            internal LabelBoxInfo(double width, double height, double offset, double reserved, bool placedAside)
            {
                this.width = width;
                this.height = height;
                this.offset = offset;
                this.placedAside = placedAside;
            }

            internal virtual double GetOffset()
            {
                return offset;
            }

            internal virtual double GetWidth()
            {
                return width;
            }

            internal virtual double GetHeight()
            {
                return height;
            }

            internal virtual bool IsPlacedAside()
            {
                return placedAside;
            }
        }

        /// <summary>
        /// Orders edges by the subtree area of their targets, treating differences within
        /// WeightTolerance as ties that fall back to angle sum.
        /// </summary>
        internal class ChildWeightComparer : IComparer<object>, Comparers.IOrderedComparer
        {
            private readonly BalloonLayout layout;

            internal ChildWeightComparer(BalloonLayout layout)
            {
                this.layout = layout;
            }

            public virtual int Compare(object edge1, object edge2)
            {
                Node first = ((Edge)edge1).Target;
                Node second = ((Edge)edge2).Target;
                double firstWeight = layout.subtreeAreas.GetDouble(first);
                double secondWeight = layout.subtreeAreas.GetDouble(second);
                if (firstWeight > secondWeight + WeightTolerance)
                {
                    return 1;
                }
                if (firstWeight + WeightTolerance < secondWeight)
                {
                    return -1;
                }
                return Comparers.Compare(layout.GetInfo(first).AngleSum, layout.GetInfo(second).AngleSum);
            }
        }

        /// <summary>
        /// Ascending by the angle sums CalculateAngles stored just before sorting.
        /// </summary>
        internal class ChildAngleSumComparer : IComparer<object>
        {
            private readonly BalloonLayout layout;

            internal ChildAngleSumComparer(BalloonLayout layout)
            {
                this.layout = layout;
            }

            public virtual int Compare(object edge1, object edge2)
            {
                Node first = ((Edge)edge1).Target;
                Node second = ((Edge)edge2).Target;
                return Comparers.Compare(layout.GetInfo(first).AngleSum, layout.GetInfo(second).AngleSum);
            }
        }
    }
}
