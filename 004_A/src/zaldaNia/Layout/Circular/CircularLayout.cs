/*
 * Places a graph's nodes on one circle or on several circles, and optionally bundles the edges.
 * ApplyLayout checks whether bundling applies and swaps some data providers and stages for the
 * run. It then calls the base pipeline, which calls ApplyLayoutCore. ApplyLayoutCore either runs
 * singleCycleLayout on the whole graph or calls DoLayoutPartitioned. DoLayoutPartitioned splits
 * nodes into partitions through LayoutGraphAdapter, lays out each partition as a circle in local
 * coordinates, arranges the partitions with the balloon layout, rotates each circle toward its
 * neighbours and moves members to their partition centre. When halos or labels count, nodes are
 * enlarged before layout, restored afterwards, and each circle is then shrunk until overlaps
 * appear.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Circular.Internal;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Tree;
using System;
using System.Collections;

namespace zaldaNia.Layout.Circular
{
	///<summary>
	/// Places the nodes in one or multiple circles.
	///</summary>
	public class CircularLayout : MultiStageLayout
	{
		///<summary>
		/// Receives the index of the circle each node has been placed on.
		///</summary>
		public static readonly NodeDpKey<int> CircleIdDpKey = new NodeDpKey<int>(
			typeof(CircularLayout), "CircleIdDpKey");
		///<summary>
		/// Defines custom node groups, each of which is placed on its own circle.
		///</summary>
		public static readonly NodeDpKey<object> CustomGroupsDpKey = LayoutGraphAdapter.CircularCustomGroupsDpKey;
		
		/// <summary>
		/// During a partitioned run with bundling, an edge map is registered under this key on
		/// layoutGraph and is removed and disposed before DoLayoutPartitioned returns.
		/// </summary>
		private static readonly EdgeDpKey<bool> MarkedEdgeDpKey = EdgeBundlingRouter.MarkedEdgeKey;
		
		///<summary>
		/// Scale factor applied when nodes are enlarged to squares that include their halos and labels.
		///</summary>
		private static readonly double HaloScaleFactor = Math.Sqrt(2d);

		/// <summary>
		/// Absolute distance a fine shrink step aims for. ShrinkCircle turns it into the factor 1 -
		/// ShrinkStep / radius; a radius of 200 gives 0.975.
		/// </summary>
		private const int ShrinkStep = 5;
		/// <summary>
		/// Upper bound on the fine shrink steps in ShrinkCircle; the loop may stop earlier on an
		/// overlap.
		/// </summary>
		private const int FineShrinkIterations = 10;
		/// <summary>
		/// Upper bound on the coarse shrink steps in ShrinkCircle.
		/// </summary>
		private const int CoarseShrinkIterations = 20;
		/// <summary>
		/// Each coarse step scales every circle node's distance to the centre by this factor, so
		/// 100 becomes 90.
		/// </summary>
		private const double CoarseShrinkFactor = 0.9;

		private LayoutStyle layoutStyle;
		/// <summary>
		/// Graph of the current ApplyLayoutCore call. The helpers below and the nested
		/// NodeLabelOffset read it, so they only work during a run.
		/// </summary>
		private LayoutGraph layoutGraph;
		/// <summary>
		/// Replaced by a fresh instance on every PartitionStyle assignment.
		/// </summary>
		private SingleCycleLayout singleCycleLayout;
		private SketchBalloonLayout balloonLayout;
		private PartitionStyle partitionStyle;
		private bool fromSketchMode;
		private bool considerNodeLabels;
		/// <summary>
		/// Holds each node's size from before EnlargeNodes. It is filled there, read by
		/// RestoreNodeSizes, and created and disposed inside ApplyLayoutCore.
		/// </summary>
		private INodeMap originalSizes;
		private EdgeBundling edgeBundling;
		/// <summary>
		/// Computed by ApplyLayout before the base pipeline runs, and read by ApplyLayoutCore and
		/// DoLayoutPartitioned.
		/// </summary>
		private bool bundlingEnabled;
		/// <summary>
		/// When false, DoLayoutPartitioned runs SubtreeOverlapRemover on the partitions after the
		/// balloon layout.
		/// </summary>
		private bool placeChildrenOnCommonRadius = true;

		public virtual bool ConsiderNodeLabels {
			get {
				return considerNodeLabels;
			}
			set {
				considerNodeLabels = value;
			}
		}

		public virtual bool PlaceChildrenOnCommonRadius {
			get {
				return placeChildrenOnCommonRadius;
			}
			set {
				placeChildrenOnCommonRadius = value;
			}
		}

		public virtual bool FromSketchMode {
			get {
				return fromSketchMode;
			}
			set {
				fromSketchMode = value;
			}
		}

		/// <summary>
		/// partitionStyle has not been assigned yet, so it holds its type's default value, and that
		/// value picks the initial cycle layout below.
		/// </summary>
		public CircularLayout() {
			edgeBundling = new EdgeBundling();
			if (partitionStyle == zaldaNia.Layout.Circular.PartitionStyle.Cycle) {
				singleCycleLayout = new SingleCycleLayout();
			} else if (partitionStyle == zaldaNia.Layout.Circular.PartitionStyle.Disk) {
				singleCycleLayout = new ExtentAwareCircularLayout();
				((ExtentAwareCircularLayout)singleCycleLayout).UseOrganicPrelayout = false;
			} else if (partitionStyle == zaldaNia.Layout.Circular.PartitionStyle.Organic) {
				singleCycleLayout = new ExtentAwareCircularLayout();
				((ExtentAwareCircularLayout)singleCycleLayout).UseOrganicPrelayout = true;
			}
			balloonLayout = new SketchBalloonLayout();
			((SelfLoopRouter)this.SelfLoopRouter).LayoutStyle = SelfLoopStyle.Rounded;
			// The hide-groups stage is told to leave empty group nodes visible, and only when it
			// is of the concrete HideGroupsStage type.
			ILayoutStage hideGroupsStage = HideGroupsStage;
			if (hideGroupsStage is zaldaNia.Layout.Grouping.HideGroupsStage) {
				((zaldaNia.Layout.Grouping.HideGroupsStage)hideGroupsStage).HidingEmptyGroupNodes = false;
			}
		}

		/// <summary>
		/// Stored as the balloon layout's StartWedge; the getter truncates that value to an int.
		/// </summary>
		public virtual int MaximumDeviationAngle {
			get {
				return LangSupport.TruncateToInt(balloonLayout.StartWedge);
			}
			set {
				balloonLayout.StartWedge = value;
			}
		}

		public virtual LayoutStyle LayoutStyle {
			get {
				return layoutStyle;
			}
			set {
				// The enum is cast to sbyte and only 0 to 3 are accepted. DoLayoutPartitioned
				// passes the same sbyte value to ApplyGroupingMode.
				sbyte style = (sbyte)value;
				if (style < 0 || style > 3) {
					throw new ArgumentException("Unknown layout style: " + style.ToString());
				}
				layoutStyle = value;
			}
		}

		public virtual SingleCycleLayout SingleCycleLayout {
			get {
				return singleCycleLayout;
			}
		}

		public virtual zaldaNia.Layout.Tree.BalloonLayout BalloonLayout {
			get {
				return balloonLayout;
			}
		}

		/// <summary>
		/// Each assignment builds a new cycle layout instance, so settings made on the instance
		/// returned earlier by SingleCycleLayout no longer apply.
		/// </summary>
		public virtual PartitionStyle PartitionStyle {
			get {
				return partitionStyle;
			}
			set {
				partitionStyle = value;
				if (value == zaldaNia.Layout.Circular.PartitionStyle.Cycle) {
					singleCycleLayout = new SingleCycleLayout();
					return;
				}
				if (value == zaldaNia.Layout.Circular.PartitionStyle.Disk) {
					singleCycleLayout = new ExtentAwareCircularLayout();
					((ExtentAwareCircularLayout)singleCycleLayout).UseOrganicPrelayout = false;
					return;
				}
				if (value != zaldaNia.Layout.Circular.PartitionStyle.Organic) {
					throw new ArgumentException("Unknown partition layout style!");
				}
				singleCycleLayout = new ExtentAwareCircularLayout();
				((ExtentAwareCircularLayout)singleCycleLayout).UseOrganicPrelayout = true;
			}
		}

		/// <summary>
		/// Only the setter is overridden, and it forwards to the base. The same holds for the three
		/// overrides below.
		/// </summary>
		public override bool ComponentLayoutEnabled {
			set {
				base.ComponentLayoutEnabled = value;
			}
		}

		public override bool HideGroupsStageEnabled {
			set {
				base.HideGroupsStageEnabled = value;
			}
		}

		public override bool OrientationLayoutEnabled {
			set {
				base.OrientationLayoutEnabled = value;
			}
		}

		public override bool SelfLoopRouterEnabled {
			set {
				base.SelfLoopRouterEnabled = value;
			}
		}

		public virtual EdgeBundling EdgeBundling {
			get {
				return edgeBundling;
			}
		}

		/// <summary>
		/// Writes a circle index into the CircleIdDpKey provider. Without a partition graph every
		/// node gets 0. With one, partitions are shown one at a time and each visible node gets the
		/// current partition's sequential index. If no provider is registered, the method does
		/// nothing. If the provider cannot accept values, the loops run but write nothing.
		/// </summary>
		private void AssignCircleIds(LayoutGraph graph, LayoutGraphAdapter partitionGraph) {
			IDataProvider circleIds = graph.GetDataProvider(CircleIdDpKey);
			if (circleIds == null) {
				return;
			}
			bool writable = circleIds is IDataAcceptor;
			int circleId = 0;
			if (partitionGraph != null) {
				// Hiding every partition first makes graph.GetNodeCursor below list only the
				// members of the partition unhidden in each loop pass.
				partitionGraph.HideAllPartitions();
				INodeCursor partitions = partitionGraph.GetNodeCursor();
				while (partitions.Ok) {
					Node partition = partitions.Node;
					partitionGraph.UnhidePartition(partition);
					INodeCursor nodes = graph.GetNodeCursor();
					while (nodes.Ok) {
						Node node = nodes.Node;
						if (writable) {
							((IDataAcceptor)circleIds).SetInt(node, circleId);
						}
						nodes.Next();
					}
					circleId++;
					partitionGraph.HidePartition(partition);
					partitions.Next();
				}
				// Leaves the graph with all partitions visible again for the caller.
				partitionGraph.UnhideAllPartitions();
				return;
			}
			INodeCursor allNodes = graph.GetNodeCursor();
			while (allNodes.Ok) {
				Node node = allNodes.Node;
				if (writable) {
					((IDataAcceptor)circleIds).SetInt(node, circleId);
				}
				allNodes.Next();
			}
		}

		/// <summary>
		/// True when labels are considered, or when any node has a halo that is non-null and not
		/// equal to ZeroHalo. Each call scans all nodes again.
		/// </summary>
		private bool HasHalosOrLabels(LayoutGraph graph) {
			if (considerNodeLabels) {
				return true;
			}
			IDataProvider halos = graph.GetDataProvider(NodeHalo.NodeHaloDpKey);
			if (halos != null) {
				INodeCursor nodes = graph.GetNodeCursor();
				while (nodes.Ok) {
					Node node = nodes.Node;
					NodeHalo halo = (NodeHalo)halos.Get(node);
					if (halo != null && !halo.Equals(NodeHalo.ZeroHalo)) {
						return true;
					}
					nodes.Next();
				}
			}
			return false;
		}

		/// <summary>
		/// Runs the main layout. Layout-scoped state (layoutGraph, originalSizes) is set up here,
		/// and the bundling provider is replaced for the run and restored at the end.
		/// </summary>
		public override void ApplyLayoutCore(LayoutGraph graph) {
			// Graphs with zero or one node are left untouched, and no maps are created for them.
			if (graph.NodeCount < 2) {
				return;
			}
			layoutGraph = graph;
			singleCycleLayout.FromSketchMode = fromSketchMode;
			balloonLayout.FromSketchMode = fromSketchMode;
			originalSizes = graph.CreateNodeMap();
			IDataProvider oldBundlingProvider = null;
			// Every edge is made to see this layout's EdgeBundling settings through a constant
			// provider. Any provider that was there before is put back after the layout.
			if (bundlingEnabled) {
				oldBundlingProvider = graph.GetDataProvider(BundlingLayoutBase.EdgeBundlingDpKey);
				graph.AddDataProvider(BundlingLayoutBase.EdgeBundlingDpKey, DataProviders.CreateConstantDataProvider(this.EdgeBundling));
			}
			if (this.LayoutStyle == zaldaNia.Layout.Circular.LayoutStyle.SingleCycle) {
				// Without label consideration an empty map is used, so lookups return null and no
				// label boxes are added.
				INodeMap labelMap = considerNodeLabels ? CollectExternalLabels() : Maps.CreateHashedNodeMap();
				// Nodes become squares covering their halo and external labels, so the cycle
				// layout reserves room for them. Sizes are restored after the layout and the
				// circle is then shrunk.
				if (HasHalosOrLabels(graph)) {
					EnlargeNodes(labelMap, true);
				}
				singleCycleLayout.SetBundledEdgesEnabled(bundlingEnabled);
				singleCycleLayout.ApplyLayoutCore(graph);
				// The cycle layout's own radius. If nodes were enlarged, it is replaced by the
				// distance from the recomputed centre to the first circle node after shrinking.
				double radius = singleCycleLayout.LastAppliedRadius;
				if (HasHalosOrLabels(graph)) {
					RestoreNodeSizes();
					NodeList allNodes = new NodeList(graph.GetNodeCursor());
					NodeList circleNodes = allNodes;
					// For the extent-aware layout only its peripheral nodes lie on the circle. The
					// remaining nodes become the inner bound in ShrinkCircle.
					if (singleCycleLayout is ExtentAwareCircularLayout) {
						circleNodes = ((ExtentAwareCircularLayout)singleCycleLayout).PeripheralNodes;
					}
					ShrinkCircle(circleNodes, allNodes, labelMap);
					radius = YPoint.Distance(CalcCircleCenter(circleNodes.Nodes(), graph), graph.GetCenter(circleNodes.FirstNode()));
				}
				// Unbundled edges are hidden while bundled edges are drawn, so DrawBundledEdges
				// only routes bundled ones. UnhideAll brings them back afterwards.
				if (bundlingEnabled) {
					IDataProvider descriptors = graph.GetDataProvider(zaldaNia.Layout.EdgeBundling.EdgeBundleDescriptorDpKey);
					LayoutGraphHider hider = new LayoutGraphHider(graph);
					IEdgeCursor edges = graph.GetEdgeCursor();
					while (edges.Ok) {
						Edge edge = edges.Edge;
						if (!GetBundleDescriptor(edge, descriptors).Bundled) {
							hider.Hide(edge);
						}
						edges.Next();
					}
					singleCycleLayout.DrawBundledEdges(null, radius);
					hider.UnhideAll();
				}
				// A single-cycle layout puts every node on circle 0.
				AssignCircleIds(graph, null);
			} else {
				DoLayoutPartitioned();
			}
			if (bundlingEnabled) {
				graph.RemoveDataProvider(BundlingLayoutBase.EdgeBundlingDpKey);
			}
			if (oldBundlingProvider != null) {
				graph.AddDataProvider(BundlingLayoutBase.EdgeBundlingDpKey, oldBundlingProvider);
			}
			graph.DisposeNodeMap(originalSizes);
		}

		/// <summary>
		/// Bundling is used only with the Cycle partition style and a layout style other than
		/// BccIsolated, and only if at least two edges are bundled.
		/// </summary>
		private bool IsBundlingEnabled(LayoutGraph graph) {
			if (partitionStyle == zaldaNia.Layout.Circular.PartitionStyle.Cycle && layoutStyle != zaldaNia.Layout.Circular.LayoutStyle.BccIsolated) {
				return CountBundledEdges(graph, this.EdgeBundling) > 1;
			}
			return false;
		}

		/// <summary>
		/// Counts the edges whose descriptor says bundled. An edge with no descriptor uses the
		/// default descriptor. With no descriptor provider at all, the result is either 0 or
		/// EdgeCount, depending on the default alone.
		/// </summary>
		private static int CountBundledEdges(LayoutGraph graph, EdgeBundling bundling) {
			IDataProvider descriptors = graph.GetDataProvider(zaldaNia.Layout.EdgeBundling.EdgeBundleDescriptorDpKey);
			if (descriptors == null) {
				if (!bundling.DefaultBundleDescriptor.Bundled) {
					return 0;
				}
				return graph.EdgeCount;
			}
			int count = 0;
			IEdgeCursor edges = graph.GetEdgeCursor();
			while (edges.Ok) {
				object descriptor = descriptors.Get(edges.Edge);
				if (descriptor != null) {
					count = ((EdgeBundleDescriptor)descriptor).Bundled ? count + 1 : count;
				} else {
					count = bundling.DefaultBundleDescriptor.Bundled ? count + 1 : count;
				}
				edges.Next();
			}
			return count;
		}

		/// <summary>
		/// Returns the edge's own descriptor when one is registered, and otherwise the default
		/// descriptor of this layout's EdgeBundling.
		/// </summary>
		private EdgeBundleDescriptor GetBundleDescriptor(Edge edge, IDataProvider descriptors) {
			if (descriptors != null && descriptors.Get(edge) != null) {
				return (EdgeBundleDescriptor)descriptors.Get(edge);
			}
			return this.EdgeBundling.DefaultBundleDescriptor;
		}

		/// <summary>
		/// Registers a new affected-edges map for the parallel edge router that can be true only
		/// for unbundled edges. Such an edge keeps the value from the existing provider, or becomes
		/// true if there is none. Bundled edges are never set, so they read as false. ApplyLayout
		/// restores the previous provider afterwards.
		/// </summary>
		private void MarkUnbundledEdges(LayoutGraph graph, IDataProvider affectedEdges) {
			bool hasAffectedEdges = affectedEdges != null;
			IDataProvider descriptors = graph.GetDataProvider(zaldaNia.Layout.EdgeBundling.EdgeBundleDescriptorDpKey);
			EdgeBundleDescriptor defaultDescriptor = edgeBundling.DefaultBundleDescriptor;
			IEdgeMap unbundledEdges = Maps.CreateHashedEdgeMap();
			IEdgeCursor edges = graph.GetEdgeCursor();
			while (edges.Ok) {
				Edge edge = edges.Edge;
				EdgeBundleDescriptor descriptor = defaultDescriptor;
				if (descriptors != null) {
					object value = descriptors.Get(edge);
					if (value != null) {
						descriptor = (EdgeBundleDescriptor)value;
					}
				}
				if (!descriptor.Bundled) {
					if (hasAffectedEdges) {
						unbundledEdges.SetBool(edge, affectedEdges.GetBool(edge));
					} else {
						unbundledEdges.SetBool(edge, true);
					}
				}
				edges.Next();
			}
			graph.AddDataProvider(zaldaNia.Layout.ParallelEdgeRouter.AffectedEdgesDpKey, unbundledEdges);
		}

		/// <summary>
		/// For every node, collects the labels whose bounding box is not fully inside the node's
		/// box, stored as offsets from the node centre. Each node gets a list, even an empty one.
		/// </summary>
		private INodeMap CollectExternalLabels() {
			INodeMap labelMap = Maps.CreateHashedNodeMap();
			INodeCursor nodes = layoutGraph.GetNodeCursor();
			while (nodes.Ok) {
				Node node = nodes.Node;
				YRectangle nodeBox = layoutGraph.GetBoundingBox(node);
				INodeLabelLayout[] labels = layoutGraph.GetNodeLabelLayout(node);
				YList outsideLabels = new YList();
				for (int i = 0; i < labels.Length; i++) {
					YRectangle labelBox = labels[i].BoundingBox;
					if (!nodeBox.Contains(labelBox)) {
						// The offset is taken from the label box's current position relative to
						// the node centre, so later calls to GetAbsoluteBox follow the node when
						// it moves.
						NodeLabelOffset offset = new NodeLabelOffset(this, null, node, labelBox);
						outsideLabels.Add(offset);
					}
				}
				labelMap.Set(node, outsideLabels);
				nodes.Next();
			}
			return labelMap;
		}

		/// <summary>
		/// Pulls the circle nodes toward the circle centre, first in steps of factor 0.9, then in
		/// finer steps. The loops stop at the first detected overlap, or when the first circle node
		/// comes closer to the centre than the farthest non-circle node. Circles with fewer than
		/// two nodes are skipped.
		/// </summary>
		private void ShrinkCircle(NodeList circleNodes, NodeList allNodes, INodeMap labelMap) {
			if (circleNodes.Count < 2) {
				return;
			}
			INodeMap onCircle = Maps.CreateHashedNodeMap();
			INodeCursor circleCursor = circleNodes.Nodes();
			while (circleCursor.Ok) {
				onCircle.SetBool(circleCursor.Node, true);
				circleCursor.Next();
			}
			// The centre is computed from the circle nodes only, and the radius is measured to the
			// first of them.
			YPoint center = CalcCircleCenter(circleNodes.Nodes(), layoutGraph);
			Node firstNode = circleNodes.FirstNode();
			double radius = YPoint.Distance(center, layoutGraph.GetCenter(firstNode));
			double innerRadius = 0d;
			// innerRadius stays 0 when no centre was found, which also switches off the
			// inner-bound check in the loops below.
			if (center != null) {
				INodeCursor nodes = layoutGraph.GetNodeCursor();
				while (nodes.Ok) {
					Node node = nodes.Node;
					if (!onCircle.GetBool(node)) {
						// innerRadius becomes the largest centre distance among the nodes that are
						// not on the circle.
						innerRadius = Math.Max(innerRadius, YPoint.Distance(center.X, center.Y, layoutGraph.GetCenterX(node), layoutGraph.GetCenterY(node)));
					}
					nodes.Next();
				}
			}
			// Every ScaleAndCheckOverlaps call stores each circle node's centre from before that
			// step here.
			INodeMap previousCenters = Maps.CreateHashedNodeMap();
			for (int i = 0; i < CoarseShrinkIterations; i++) {
				if (ScaleAndCheckOverlaps(allNodes, onCircle, labelMap, center, CoarseShrinkFactor, previousCenters)
				    || innerRadius > 0d && YPoint.Distance(center, layoutGraph.GetCenter(firstNode)) < innerRadius) {
					break;
				}
			}
			// Puts the circle nodes back where they were before the last step taken, whether the
			// loop stopped on an overlap or ran all its iterations. For example, with a radius of
			// 200, three steps give 145.8, and if the fourth step to 131.2 overlaps, the circle
			// returns to 145.8.
			RestoreCenters(circleNodes, previousCenters);
			// The factor comes from the starting radius and not from the current one. For radius
			// 200 it is 0.975, so at a current distance of 145.8 one step moves about 3.6 units.
			double fineFactor = 1d - ShrinkStep / radius;
			for (int i = 0; i < FineShrinkIterations; i++) {
				if (ScaleAndCheckOverlaps(allNodes, onCircle, labelMap, center, fineFactor, previousCenters)
				    || innerRadius > 0d && YPoint.Distance(center, layoutGraph.GetCenter(firstNode)) < innerRadius) {
					break;
				}
			}
			RestoreCenters(circleNodes, previousCenters);
		}

		/// <summary>
		/// Sets each node's centre from the map. ShrinkCircle uses it to undo the last scaling
		/// step.
		/// </summary>
		private void RestoreCenters(NodeList nodes, INodeMap centers) {
			INodeCursor cursor = nodes.Nodes();
			while (cursor.Ok) {
				Node node = cursor.Node;
				YPoint center = (YPoint)centers.Get(node);
				layoutGraph.SetCenter(node, center);
				cursor.Next();
			}
		}

		/// <summary>
		/// Grows the rectangle by amount on every side. (0, 0, 10, 10) grown by 3 gives (-3, -3,
		/// 16, 16).
		/// </summary>
		private static YRectangle Enlarge(YRectangle rectangle, double amount) {
			return new YRectangle(rectangle.X - amount, rectangle.Y - amount, rectangle.Width + 2d * amount, rectangle.Height + 2d * amount);
		}

		/// <summary>
		/// Scales the circle nodes toward center by factor, then tests every node and external
		/// label against the others. The intersection sweep pairs padded boxes, and OverlapDetector
		/// compares the real boxes. Returns true if any pair is too close.
		/// </summary>
		private bool ScaleAndCheckOverlaps(NodeList nodes, INodeMap onCircle, INodeMap labelMap, YPoint center, double factor, INodeMap previousCenters) {
			double nodeDistance = singleCycleLayout.MinimumNodeDistance;
			// Label spacing is capped at 2. A node distance of 10 gives 2, and a node distance of
			// 1 gives 1.
			double labelDistance = Math.Min(nodeDistance, 2d);
			YList planeObjects = new YList();
			INodeCursor cursor = nodes.Nodes();
			while (cursor.Ok) {
				Node node = cursor.Node;
				if (onCircle.GetBool(node)) {
					YPoint oldCenter = layoutGraph.GetCenter(node);
					previousCenters.Set(node, oldCenter);
					double centerX = center.X;
					double centerY = center.Y;
					// Scales the offset from center. With centre (0, 0), factor 0.9 and old centre
					// (100, 0), the new centre is (90, 0).
					YPoint newCenter = new YPoint((oldCenter.X - centerX) * factor + centerX, (oldCenter.Y - centerY) * factor + centerY);
					layoutGraph.SetCenter(node, newCenter);
				}
				// Every node is added to the plane objects, not just the moved ones, so inner
				// nodes act as obstacles.
				YRectangle haloBox = NodeHalo.GetHaloBox(layoutGraph, node);
				// Padding each box by half of nodeDistance means two padded boxes meet when their
				// gap is below nodeDistance, which gives the sweep the candidate pairs.
				planeObjects.Add(new NodeAreaPlaneObject(Enlarge(haloBox, nodeDistance * 0.5), haloBox, node, NodeAreaPlaneObject.NodeKind));
				YList labels = (YList)labelMap.Get(node);
				if (labels != null) {
					ICursor labelCursor = labels.Cursor();
					while (labelCursor.Ok) {
						YRectangle labelBox = ((NodeLabelOffset)labelCursor.Current).GetAbsoluteBox();
						planeObjects.Add(new NodeAreaPlaneObject(Enlarge(labelBox, labelDistance * 0.5), labelBox, node, NodeAreaPlaneObject.LabelKind));
						labelCursor.Next();
					}
				}
				cursor.Next();
			}
			// onCircle tells the detector which owners moved. Pairs in which neither owner moved
			// are ignored.
			OverlapDetector detector = new OverlapDetector(nodeDistance, labelDistance, onCircle);
			IntersectionAlgorithm.Intersect(planeObjects, detector);
			return detector.HasIntersection();
		}

		/// <summary>
		/// Returns null for fewer than two nodes and the midpoint for two. Otherwise it returns the
		/// circumcentre of the first three nodes, where the perpendicular bisectors of p1p2 and
		/// p2p3 meet. The cursor is advanced, so callers pass a fresh one.
		/// </summary>
		private static YPoint CalcCircleCenter(INodeCursor nodes, LayoutGraph graph) {
			if (nodes.Size < 2) {
				return null;
			}
			if (nodes.Size == 2) {
				YPoint first = graph.GetCenter(nodes.Node);
				nodes.Next();
				YPoint second = graph.GetCenter(nodes.Node);
				return YPoint.MidPoint(first, second);
			}
			YPoint p1 = graph.GetCenter(nodes.Node);
			nodes.Next();
			YPoint p2 = graph.GetCenter(nodes.Node);
			nodes.Next();
			YPoint p3 = graph.GetCenter(nodes.Node);
			// With p1 (0, 0), p2 (2, 0) and p3 (0, 2), the bisectors x = 1 and the line through
			// (1, 1) along (1, 1) meet at (1, 1).
			return Geom.CalcIntersection(YPoint.MidPoint(p1, p2), YVector.OrthoNormal(new YVector(p1, p2)), YPoint.MidPoint(p2, p3), YVector.OrthoNormal(new YVector(p2, p3)));
		}

		/// <summary>
		/// Lays out each partition as a circle in local coordinates, where members are offsets from
		/// their partition's centre. It then places the partition nodes with the balloon layout,
		/// rotates the circles, and adds each partition centre to its members. Shrinking, optional
		/// subtree overlap removal and bundled edge drawing follow in that order.
		/// </summary>
		internal virtual void DoLayoutPartitioned() {
			// Existing bends and ports are cleared before any partition is laid out.
			LayoutGraphUtilities.ResetPaths(layoutGraph, true);
			LayoutGraphUtilities.ResetPorts(layoutGraph);
			LayoutGraphAdapter partitionGraph = new LayoutGraphAdapter(layoutGraph);
			INodeMap sequencerMap = bundlingEnabled ? Maps.CreateHashedNodeMap() : null;
			// The layout style's sbyte value decides how nodes are grouped into partitions.
			partitionGraph.ApplyGroupingMode((sbyte)layoutStyle);
			AssignCircleIds(layoutGraph, partitionGraph);
			INodeMap labelMap = considerNodeLabels ? CollectExternalLabels() : Maps.CreateHashedNodeMap();
			if (HasHalosOrLabels(layoutGraph)) {
				EnlargeNodes(labelMap, true);
			}
			// The root of the partition tree is the partition from which angles and rotations are
			// computed.
			Node root = partitionGraph.RootNode;
			IEdgeMap sketchAngles = partitionGraph.CreateEdgeMap();
			if (fromSketchMode) {
				CalcSketchAngles(partitionGraph, sketchAngles);
			}
			INodeMap peripheralMap = partitionGraph.CreateNodeMap();
			// While one partition is unhidden, layoutGraph shows only its members, so
			// layoutGraph.N below is that partition's size.
			partitionGraph.HideAllPartitions();
			INodeCursor partitions = partitionGraph.GetNodeCursor();
			while (partitions.Ok) {
				Node partition = partitions.Node;
				partitionGraph.UnhidePartition(partition);
				if (layoutGraph.N > 1) {
					if (singleCycleLayout is ExtentAwareCircularLayout) {
						((ExtentAwareCircularLayout)singleCycleLayout).PeripheralNodes = partitionGraph.GetConnectedNodes(partition);
					}
					// In sketch mode each circle gets a root angle. The root partition gets 0, and
					// every other partition gets a value based on the sketch angle of its first
					// in-edge.
					if (fromSketchMode) {
						if (partition == root) {
							singleCycleLayout.SetRootAngle(0d);
						} else {
							// The angle is first normalised to [0, 2π). A positive value a becomes
							// π - a, and 0 becomes -π. For example, π/2 stays π/2.
							double rootAngle = NormalizeAngle(sketchAngles.GetDouble(partition.FirstInEdge));
							if (rootAngle > 0d) {
								rootAngle = Math.PI - rootAngle;
							} else {
								rootAngle = -Math.PI - rootAngle;
							}
							singleCycleLayout.SetRootAngle(rootAngle);
						}
					}
					// With 4 members the initial angle is π/4.
					singleCycleLayout.InitialAngle = Math.PI / layoutGraph.N;
					// Each partition gets its own clustered sequencer. It is kept in sequencerMap
					// so that the bundled edges can later be drawn in the same order.
					if (bundlingEnabled) {
						singleCycleLayout.NodeSequencer = new SingleCycleLayout.ClusteredNodeSequencer(layoutGraph, 1, edgeBundling.BundlingQuality);
					}
					singleCycleLayout.SetBundledEdgesEnabled(bundlingEnabled);
					singleCycleLayout.ApplyLayoutCore(layoutGraph);
					if (sequencerMap != null) {
						sequencerMap.Set(partition, singleCycleLayout.NodeSequencer);
					}
					// The bounds of the laid-out partition become the size of its partition node,
					// which is what the balloon layout arranges.
					IntRectangle bounds = layoutGraph.GetBoundingBoxInternal();
					partitionGraph.SetSize(partition, bounds.width2, bounds.height2);
					if (singleCycleLayout is ExtentAwareCircularLayout) {
						peripheralMap.Set(partition, ((ExtentAwareCircularLayout)singleCycleLayout).PeripheralNodes);
					}
				} else if (layoutGraph.N == 1) {
					Node singleNode = layoutGraph.FirstNode;
					partitionGraph.SetSize(partition, layoutGraph.GetSize(singleNode));
					layoutGraph.SetCenter(singleNode, 0d, 0d);
				} else {
					// An empty partition still gets a 1 × 1 node in the balloon layout.
					partitionGraph.SetSize(partition, 1d, 1d);
				}
				partitionGraph.HidePartition(partition);
				partitions.Next();
			}
			partitionGraph.UnhideAllPartitions();

			INodeMap inAngles = partitionGraph.CreateNodeMap();
			IEdgeMap outAngles = partitionGraph.CreateEdgeMap();
			// Fills outAngles, in degrees for each partition tree edge, and inAngles, for each
			// child partition, from the member positions.
			CalcPreferredAngles(partitionGraph, outAngles, inAngles);
			// Sorting by the preferred angles fixes the order of each partition's children.
			// NicifyRootNode relies on this ascending order.
			SortEdgesByCustomAngles(partitionGraph, outAngles, sketchAngles, root);
			// rootRotation is in degrees and is 0 when the root has at most one member.
			double rootRotation = NicifyRootNode(partitionGraph, root, outAngles, sketchAngles);
			balloonLayout.InitializeAngles(outAngles, inAngles);
			if (fromSketchMode) {
				balloonLayout.EdgeWeights = sketchAngles;
			}

			IEdgeMap bundledEdges = null;
			IEdgeMap markedEdges = null;
			// bundledEdges marks the edges that lie inside any partition, plus every partition
			// edge that has exactly one underlying edge. It is handed to EdgeBundlingRouter at the
			// end.
			if (bundlingEnabled) {
				bundledEdges = layoutGraph.CreateEdgeMap();
				INodeCursor groups = partitionGraph.GetNodeCursor();
				while (groups.Ok) {
					Node group = groups.Node;
					IEdgeCursor internalEdges = partitionGraph.GetInternalEdges(group).Edges();
					while (internalEdges.Ok) {
						bundledEdges.SetBool(internalEdges.Edge, true);
						internalEdges.Next();
					}
					groups.Next();
				}
				IEdgeCursor partitionEdges = partitionGraph.GetEdgeCursor();
				while (partitionEdges.Ok) {
					EdgeList parallelEdges = partitionGraph.GetParallelEdges(partitionEdges.Edge);
					if (parallelEdges.Count == 1) {
						bundledEdges.SetBool(parallelEdges.FirstEdge(), true);
					}
					partitionEdges.Next();
				}
				markedEdges = layoutGraph.CreateEdgeMap();
				layoutGraph.AddDataProvider(MarkedEdgeDpKey, markedEdges);
			}
			balloonLayout.ApplyLayoutCore(partitionGraph);
			// Turns each child circle, starting from the root, so its members face the parent
			// partition.
			RotateNodes(partitionGraph, root, inAngles);

			// In sketch mode the whole drawing is turned back by the root rotation around the
			// centre of the root members' bounds. Translating by the negative centre, rotating,
			// and translating back makes that centre the pivot for both graphs.
			if (fromSketchMode && rootRotation != 0d) {
				Rectangle2D rootBounds = LayoutGraphUtilities.GetBoundingBox(layoutGraph, partitionGraph.GetGroupMembers(root).Nodes());
				double centerX = rootBounds.CenterX;
				double centerY = rootBounds.CenterY;
				zaldaNia.Layout.Transformer.GraphTransformer transformer = new zaldaNia.Layout.Transformer.GraphTransformer();
				zaldaNia.Layout.Transformer.GraphTransformer.Translate(layoutGraph, -centerX, -centerY);
				zaldaNia.Layout.Transformer.GraphTransformer.Translate(partitionGraph, -centerX, -centerY);
				transformer.Operation = zaldaNia.Layout.Transformer.OperationType.Rotate;
				transformer.RotationAngle = -rootRotation;
				transformer.ApplyLayoutCore(layoutGraph);
				transformer.ApplyLayoutCore(partitionGraph);
				zaldaNia.Layout.Transformer.GraphTransformer.Translate(layoutGraph, centerX, centerY);
				zaldaNia.Layout.Transformer.GraphTransformer.Translate(partitionGraph, centerX, centerY);
			}

			// Sizes are restored before shrinking, so ShrinkCircle measures real node and label
			// extents. Partitions with one member are not shrunk.
			if (HasHalosOrLabels(layoutGraph)) {
				RestoreNodeSizes();
				INodeCursor groups = partitionGraph.GetNodeCursor();
				while (groups.Ok) {
					Node group = groups.Node;
					NodeList members = partitionGraph.GetGroupMembers(group);
					if (members.Count > 1) {
						// Peripheral nodes are used only when the extent-aware layout recorded
						// them, and otherwise all members count as the circle.
						NodeList circleNodes = peripheralMap.Get(group) != null ? (NodeList)peripheralMap.Get(group) : members;
						ShrinkCircle(circleNodes, members, labelMap);
					}
					groups.Next();
				}
				// Members are still in local coordinates here. Fitting the group node to their
				// bounds keeps their later absolute positions the same.
				FitGroupNodesToMembers(partitionGraph);
			}
			partitionGraph.DisposeNodeMap(peripheralMap);

			// Turns local member offsets into absolute positions by adding each partition's
			// centre. Every later step works in absolute coordinates.
			INodeCursor groupCursor = partitionGraph.GetNodeCursor();
			while (groupCursor.Ok) {
				Node group = groupCursor.Node;
				YPoint groupCenter = partitionGraph.GetCenter(group);
				INodeCursor members = partitionGraph.GetGroupMembers(group).Nodes();
				while (members.Ok) {
					Node member = members.Node;
					layoutGraph.SetCenter(member, groupCenter.X + layoutGraph.GetCenterX(member), groupCenter.Y + layoutGraph.GetCenterY(member));
					members.Next();
				}
				groupCursor.Next();
			}

			// When children need not share a radius, partitions are moved by
			// SubtreeOverlapRemover, and each member follows its partition's displacement.
			if (!placeChildrenOnCommonRadius) {
				bool hasHalos = NodeHalo.HasHalos(layoutGraph);
				if (hasHalos) {
					EnlargeNodes(null, false);
				}
				// The centres from before the overlap removal are saved so the shift of each
				// partition can be measured afterwards.
				INodeMap oldCenters = partitionGraph.CreateNodeMap();
				INodeCursor centerCursor = partitionGraph.GetNodeCursor();
				while (centerCursor.Ok) {
					Node group = centerCursor.Node;
					oldCenters.Set(group, partitionGraph.GetCenter(group));
					centerCursor.Next();
				}
				INodeMap extentModes = partitionGraph.CreateNodeMap();
				partitionGraph.AddDataProvider(SubtreeOverlapRemover.ExtentModeDpKey, extentModes);
				INodeMap labelBoxes = partitionGraph.CreateNodeMap();
				partitionGraph.AddDataProvider(SubtreeOverlapRemover.LabelBoxesDpKey, labelBoxes);
				INodeCursor modeCursor = partitionGraph.GetNodeCursor();
				while (modeCursor.Ok) {
					Node group = modeCursor.Node;
					// Extent mode 0 is used for partitions with at most one member when no node
					// has a halo. All others get mode 1, after the partition node has been grown
					// to enclose its members.
					if (!hasHalos && partitionGraph.GetGroupMembers(group).Count <= 1) {
						extentModes.SetInt(group, 0);
					} else {
						EnlargeToEncloseMembers(group, partitionGraph, layoutGraph);
						extentModes.SetInt(group, 1);
					}
					labelBoxes.Set(group, new YList());
					modeCursor.Next();
				}
				// For each partition edge, the endpoints are set to the centres of the members
				// joined by its first underlying edge. The remaining underlying edges are stored
				// as EdgeOffset entries.
				IEdgeMap edgeOffsets = partitionGraph.CreateEdgeMap();
				partitionGraph.AddDataProvider(SubtreeOverlapRemover.EdgeOffsetsDpKey, edgeOffsets);
				IEdgeCursor edgeCursor = partitionGraph.GetEdgeCursor();
				while (edgeCursor.Ok) {
					Edge edge = edgeCursor.Edge;
					EdgeList parallelEdges = partitionGraph.GetParallelEdges(edge);
					if (parallelEdges != null && !parallelEdges.IsEmpty()) {
						// PopEdge removes the first edge from the list, so the cursor below visits
						// only the remaining ones.
						Edge firstEdge = parallelEdges.PopEdge();
						// An underlying edge can point the opposite way from the partition edge.
						// The member inside the source partition is chosen by comparing partition
						// membership, not direction.
						Node sourceMember = edge.Source == partitionGraph.GetGroupNode(firstEdge.Source) ? firstEdge.Source : firstEdge.Target;
						Node targetMember = edge.Target == partitionGraph.GetGroupNode(firstEdge.Target) ? firstEdge.Target : firstEdge.Source;
						partitionGraph.SetSourcePointAbs(edge, layoutGraph.GetCenter(sourceMember));
						partitionGraph.SetTargetPointAbs(edge, layoutGraph.GetCenter(targetMember));
						YList offsets = new YList();
						IEdgeCursor remaining = parallelEdges.Edges();
						while (remaining.Ok) {
							Edge other = remaining.Edge;
							Node otherSource = edge.Source == partitionGraph.GetGroupNode(other.Source) ? other.Source : other.Target;
							Node otherTarget = edge.Target == partitionGraph.GetGroupNode(other.Target) ? other.Target : other.Source;
							offsets.Add(new SubtreeOverlapRemover.EdgeOffset(edge, layoutGraph.GetCenter(otherSource), layoutGraph.GetCenter(otherTarget)));
							remaining.Next();
						}
						edgeOffsets.Set(edge, offsets);
					}
					edgeCursor.Next();
				}
				if (considerNodeLabels) {
					INodeCursor nodes = layoutGraph.GetNodeCursor();
					while (nodes.Ok) {
						Node node = nodes.Node;
						YList labels = (YList)labelMap.Get(node);
						if (labels != null) {
							Node group = partitionGraph.GetGroupNode(node);
							YPoint groupCenter = partitionGraph.GetCenter(group);
							ICursor labelCursor = labels.Cursor();
							while (labelCursor.Ok) {
								YRectangle absoluteBox = ((NodeLabelOffset)labelCursor.Current).GetAbsoluteBox();
								// Label boxes are stored relative to their partition's centre, so
								// that SubtreeOverlapRemover can move them with the partition.
								YRectangle relativeBox = new YRectangle(absoluteBox.X - groupCenter.X, absoluteBox.Y - groupCenter.Y, absoluteBox.Width, absoluteBox.Height);
								((YList)labelBoxes.Get(group)).Add(relativeBox);
								labelCursor.Next();
							}
						}
						nodes.Next();
					}
				}
				RemoveSubtreeOverlaps(partitionGraph, balloonLayout);
				// Each partition's shift, new centre minus saved centre, is added to every one of
				// its members. A partition moved from (0, 0) to (15, -5) moves its members by (15,
				// -5).
				INodeCursor moveCursor = partitionGraph.GetNodeCursor();
				while (moveCursor.Ok) {
					Node group = moveCursor.Node;
					YPoint oldCenter = (YPoint)oldCenters.Get(group);
					double dx = partitionGraph.GetCenterX(group) - oldCenter.X;
					double dy = partitionGraph.GetCenterY(group) - oldCenter.Y;
					INodeCursor members = partitionGraph.GetGroupMembers(group).Nodes();
					while (members.Ok) {
						Node member = members.Node;
						layoutGraph.SetCenter(member, dx + layoutGraph.GetCenterX(member), dy + layoutGraph.GetCenterY(member));
						members.Next();
					}
					moveCursor.Next();
				}
				if (hasHalos) {
					RestoreNodeSizes();
				}
				partitionGraph.DisposeNodeMap(oldCenters);
				partitionGraph.RemoveDataProvider(SubtreeOverlapRemover.ExtentModeDpKey);
				partitionGraph.DisposeNodeMap(extentModes);
				partitionGraph.RemoveDataProvider(SubtreeOverlapRemover.LabelBoxesDpKey);
				partitionGraph.DisposeNodeMap(labelBoxes);
				partitionGraph.RemoveDataProvider(SubtreeOverlapRemover.EdgeOffsetsDpKey);
				partitionGraph.DisposeEdgeMap(edgeOffsets);
			}

			// Each partition is shown alone in turn. Its radius is measured from the partition
			// centre to its first member, and its bundled edges are drawn with the sequencer kept
			// for it. EdgeBundlingRouter then routes the marked edges over the whole graph.
			if (bundlingEnabled) {
				partitionGraph.HideAllPartitions();
				INodeCursor bundleCursor = partitionGraph.GetNodeCursor();
				while (bundleCursor.Ok) {
					Node partition = bundleCursor.Node;
					partitionGraph.UnhidePartition(partition);
					NodeList members = partitionGraph.GetGroupMembers(partition);
					if (!members.IsEmpty()) {
						Node firstMember = (Node)members[0];
						double radius = partitionGraph.GetCenter(partition).DistanceTo(layoutGraph.GetCenter(firstMember));
						// Partitions that were never laid out as a cycle (zero or one member) have
						// no stored sequencer and are skipped.
						if (sequencerMap != null && sequencerMap.Get(partition) != null) {
							IDataProvider descriptors = layoutGraph.GetDataProvider(zaldaNia.Layout.EdgeBundling.EdgeBundleDescriptorDpKey);
							LayoutGraphHider hider = new LayoutGraphHider(layoutGraph);
							IEdgeCursor edges = layoutGraph.GetEdgeCursor();
							while (edges.Ok) {
								Edge edge = edges.Edge;
								if (!GetBundleDescriptor(edge, descriptors).Bundled) {
									hider.Hide(edge);
								}
								edges.Next();
							}
							singleCycleLayout.DrawBundledEdges((INodeSequencer)sequencerMap.Get(partition), radius);
							hider.UnhideAll();
						}
					}
					partitionGraph.HidePartition(partition);
					bundleCursor.Next();
				}
				partitionGraph.UnhideAllPartitions();
				new EdgeBundlingRouter(layoutGraph, bundledEdges).ApplyLayout(partitionGraph);
			}
			if (bundledEdges != null) {
				layoutGraph.DisposeEdgeMap(bundledEdges);
			}
			if (markedEdges != null) {
				layoutGraph.RemoveDataProvider(MarkedEdgeDpKey);
				layoutGraph.DisposeEdgeMap(markedEdges);
			}
			partitionGraph.Cleanup();
		}

		/// <summary>
		/// Grows the partition node to at least twice the largest distance from its centre to any
		/// member corner, and keeps the centre. A farthest corner at 30 gives at least 60 × 60.
		/// </summary>
		private static void EnlargeToEncloseMembers(Node group, LayoutGraphAdapter partitionGraph, LayoutGraph graph) {
			YPoint center = partitionGraph.GetCenter(group);
			double maxDistance = 0d;
			INodeCursor members = partitionGraph.GetGroupMembers(group).Nodes();
			while (members.Ok) {
				Node member = members.Node;
				maxDistance = Math.Max(maxDistance, MaxCornerDistance(graph.GetBoundingBox(member), center));
				members.Next();
			}
			partitionGraph.SetSize(group, Math.Max(partitionGraph.GetWidth(group), 2d * maxDistance), Math.Max(partitionGraph.GetHeight(group), 2d * maxDistance));
			partitionGraph.SetCenter(group, center);
		}

		/// <summary>
		/// Returns the distance from point to the farthest of the rectangle's four corners.
		/// </summary>
		private static double MaxCornerDistance(YRectangle rectangle, YPoint point) {
			YPoint topLeft = rectangle.Location;
			YPoint bottomRight = new YPoint(rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height);
			YPoint bottomLeft = new YPoint(rectangle.X, rectangle.Y + rectangle.Height);
			YPoint topRight = new YPoint(rectangle.X + rectangle.Width, rectangle.Y);
			return Math.Max(Math.Max(Math.Max(YPoint.Distance(point, topLeft), YPoint.Distance(point, bottomRight)), YPoint.Distance(point, bottomLeft)), YPoint.Distance(point, topRight));
		}

		/// <summary>
		/// Enlarges each node to cover its halo box, united with the absolute boxes of its external
		/// labels. Every node's current size is saved in originalSizes, but only nodes whose box
		/// size differs are resized. A null labelMap means halos only.
		/// </summary>
		private void EnlargeNodes(INodeMap labelMap, bool square) {
			INodeCursor nodes = layoutGraph.GetNodeCursor();
			while (nodes.Ok) {
				Node node = nodes.Node;
				YRectangle box = NodeHalo.GetHaloBox(layoutGraph, node);
				if (labelMap != null && labelMap.Get(node) != null) {
					IToggleable labels = ((YList)labelMap.Get(node)).GetForwardIterator();
					while (labels.IsEnabled()) {
						NodeLabelOffset label = (NodeLabelOffset)labels.GetValue();
						box = Union(box, label.GetAbsoluteBox());
					}
				}
				YDimension size = layoutGraph.GetSize(node);
				originalSizes.Set(node, size);
				if (box.Width != size.Width || box.Height != size.Height) {
					SetEnlargedSize(node, box, layoutGraph, square);
				}
				nodes.Next();
			}
		}

		/// <summary>
		/// Resizes the node so it covers box while keeping its centre. Each half extent runs from
		/// the centre to the farther box side and is rounded up. With centre (0, 0) and box x from
		/// -10 to 30, y from -5 to 5, the halves are 30 and 5. That gives 60 × 10, or, when square,
		/// a side of 60 scaled to about 84.85.
		/// </summary>
		private static void SetEnlargedSize(Node node, YRectangle box, LayoutGraph graph, bool square) {
			YPoint center = graph.GetCenter(node);
			double halfWidth = Math.Ceiling(Math.Max(center.X - box.X, box.X + box.Width - center.X));
			double halfHeight = Math.Ceiling(Math.Max(center.Y - box.Y, box.Y + box.Height - center.Y));
			if (square) {
				double side = Math.Max(halfWidth, halfHeight) * 2d;
				graph.SetSize(node, HaloScaleFactor * side, HaloScaleFactor * side);
			} else {
				graph.SetSize(node, halfWidth * 2d, halfHeight * 2d);
			}
			graph.SetCenter(node, center);
		}

		/// <summary>
		/// Puts back the sizes saved by EnlargeNodes and keeps each node's current centre, so
		/// positions found during the layout stay.
		/// </summary>
		private void RestoreNodeSizes() {
			INodeCursor nodes = layoutGraph.GetNodeCursor();
			while (nodes.Ok) {
				Node node = nodes.Node;
				YPoint center = layoutGraph.GetCenter(node);
				layoutGraph.SetSize(node, (YDimension)originalSizes.Get(node));
				layoutGraph.SetCenter(node, center);
				nodes.Next();
			}
		}

		/// <summary>
		/// Resizes each non-empty partition node to the union of its members' boxes, translated by
		/// the partition centre. Then it moves the local member offsets by old centre minus new
		/// centre. Once the new centre is added later, every member lands exactly where it would
		/// have with the old centre.
		/// </summary>
		private void FitGroupNodesToMembers(LayoutGraphAdapter partitionGraph) {
			INodeCursor groups = partitionGraph.GetNodeCursor();
			while (groups.Ok) {
				Node group = groups.Node;
				YPoint center = partitionGraph.GetCenter(group);
				NodeList members = partitionGraph.GetGroupMembers(group);
				if (!members.IsEmpty()) {
					YRectangle bounds = null;
					INodeCursor memberCursor = members.Nodes();
					while (memberCursor.Ok) {
						Node member = memberCursor.Node;
						YRectangle memberBox = GetTranslatedBox(member, center);
						bounds = Union(bounds, memberBox);
						memberCursor.Next();
					}
					partitionGraph.SetSize(group, bounds);
					partitionGraph.SetLocation(group, bounds.Location);
					double dx = center.X - partitionGraph.GetCenterX(group);
					double dy = center.Y - partitionGraph.GetCenterY(group);
					INodeCursor moveCursor = members.Nodes();
					while (moveCursor.Ok) {
						Node member = moveCursor.Node;
						YPoint memberCenter = layoutGraph.GetCenter(member);
						layoutGraph.SetCenter(member, memberCenter.X + dx, memberCenter.Y + dy);
						moveCursor.Next();
					}
				}
				groups.Next();
			}
		}

		/// <summary>
		/// Returns the node's box shifted by offset. It is used to turn local member boxes into
		/// absolute ones.
		/// </summary>
		private YRectangle GetTranslatedBox(Node node, YPoint offset) {
			YRectangle box = layoutGraph.GetBoundingBox(node);
			return new YRectangle(offset.X + box.X, offset.Y + box.Y, box.Width, box.Height);
		}

		/// <summary>
		/// Spacing and margin are taken from the balloon layout, and the remover runs twice on the
		/// partition graph.
		/// </summary>
		private void RemoveSubtreeOverlaps(LayoutGraphAdapter partitionGraph, SketchBalloonLayout balloon) {
			SubtreeOverlapRemover remover = new SubtreeOverlapRemover();
			remover.SetMinimumEdgeSpacing(balloon.MinimumEdgeLength);
			remover.SetObjectMargin(balloon.MinimumNodeDistance);
			remover.ApplyLayout(partitionGraph);
			remover.ApplyLayout(partitionGraph);
		}

		/// <summary>
		/// Computes a sketch centre for every partition: the barycentre of its members, or, for an
		/// empty partition, the mean of its neighbours' barycentres. Then, for each out-edge, it
		/// stores the angle toward the target measured upward from the direction to the parent.
		/// </summary>
		private void CalcSketchAngles(LayoutGraphAdapter partitionGraph, IEdgeMap sketchAngles) {
			YPoint[] centers = new YPoint[partitionGraph.N];
			INodeCursor nodes = partitionGraph.GetNodeCursor();
			while (nodes.Ok) {
				Node node = nodes.Node;
				NodeList members = partitionGraph.GetGroupMembers(node);
				if (centers[node.Index] == null) {
					if (members.Count > 0) {
						centers[node.Index] = GetBarycenter(members);
					} else {
						int count = 0;
						double sumX = 0d;
						double sumY = 0d;
						IEdgeCursor edges = node.GetEdgeCursor();
						while (edges.Ok) {
							Node neighbor = edges.Edge.Opposite(node);
							if (centers[neighbor.Index] == null) {
								centers[neighbor.Index] = GetBarycenter(partitionGraph.GetGroupMembers(neighbor));
							}
							sumX += centers[neighbor.Index].X;
							sumY += centers[neighbor.Index].Y;
							edges.Next();
							count++;
						}
						sumX /= count;
						sumY /= count;
						centers[node.Index] = new YPoint(sumX, sumY);
					}
				}
				nodes.Next();
			}
			INodeCursor angleCursor = partitionGraph.GetNodeCursor();
			while (angleCursor.Ok) {
				Node node = angleCursor.Node;
				double x = centers[node.Index].X;
				double y = centers[node.Index].Y;
				for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge) {
					// The parent is the source of the first in-edge. The root has none, so its
					// reference angle is π.
					YPoint parentCenter = node.InDegree > 0 ? centers[node.FirstInEdge.Source.Index] : null;
					double parentAngle = parentCenter == null ? Math.PI : Math.Atan2(parentCenter.Y - y, parentCenter.X - x);
					double targetX = centers[edge.Target.Index].X;
					double angle = Math.Atan2(centers[edge.Target.Index].Y - y, targetX - x);
					// Angles below the parent direction are lifted by 2π, so sorting starts at the
					// parent. With the parent at π/2 and a target at 0, the stored angle is 2π.
					if (angle < parentAngle) {
						angle += 2 * Math.PI;
					}
					sketchAngles.SetDouble(edge, angle);
				}
				angleCursor.Next();
			}
		}

		/// <summary>
		/// Sorts the out-edges of every node in the partition tree with EdgeAngleComparer.
		/// </summary>
		internal virtual void SortEdgesByCustomAngles(zaldaNia.Algorithms.Graph graph, IEdgeMap outAngleMap, IEdgeMap sketchAngles, Node root) {
			IComparer<object> comparer = new EdgeAngleComparer(this, outAngleMap, sketchAngles, root);
			INodeCursor nodes = graph.GetNodeCursor();
			while (nodes.Ok) {
				nodes.Node.SortOutEdges(comparer);
				nodes.Next();
			}
		}

		/// <summary>
		/// Finds the largest gap between consecutive root out-angles, including 0 to the first and
		/// the last to 360. It rotates the root circle by the gap's centre and shifts the
		/// out-angles by the same amount. With angles 10, 100 and 200, the wrap gap of 160 wins,
		/// the centre is 280, and the angles become 90, 180 and 280.
		/// </summary>
		internal virtual double NicifyRootNode(LayoutGraphAdapter pgraph, Node root, IEdgeMap outAngleMap, IEdgeMap sketchAngles) {
			if (pgraph.GetGroupMembers(root).Count > 1) {
				double previousAngle = 0d;
				double largestGap = 0d;
				double gapCenter = 0d;
				IEdgeCursor edges = root.GetOutEdgeCursor(null);
				while (edges.Ok) {
					Edge edge = edges.Edge;
					double angle = outAngleMap.GetDouble(edge);
					if (angle - previousAngle > largestGap) {
						largestGap = angle - previousAngle;
						gapCenter = (previousAngle + angle) / 2d;
					}
					previousAngle = angle;
					edges.Next();
				}
				// The wrap-around gap from the last angle to 360 is checked after the loop.
				if (360d - previousAngle > largestGap) {
					gapCenter = (360d + previousAngle) / 2d;
				}
				Rotate(pgraph, root, gapCenter);
				IEdgeCursor rotateCursor = root.GetOutEdgeCursor(null);
				while (rotateCursor.Ok) {
					Edge edge = rotateCursor.Edge;
					double angle = outAngleMap.GetDouble(edge);
					angle -= gapCenter;
					while (angle < 0d) {
						angle += 360d;
					}
					outAngleMap.SetDouble(edge, angle);
					if (fromSketchMode) {
						sketchAngles.SetDouble(edge, sketchAngles.GetDouble(edge) - Geom.ToRadians(gapCenter));
					}
					rotateCursor.Next();
				}
				// Re-sorting is needed because subtracting gapCenter and wrapping can change the
				// order of the angles.
				root.SortOutEdges(new EdgeAngleComparer(this, outAngleMap, sketchAngles, root));
				return gapCenter;
			}
			return 0d;
		}

		/// <summary>
		/// Walks the partition tree recursively. Each child circle is rotated by the degree
		/// direction from its parent's centre to its own, plus the child's in-angle when one was
		/// recorded.
		/// </summary>
		internal virtual void RotateNodes(LayoutGraphAdapter pgraph, Node root, INodeMap inAngleMap) {
			YPoint rootCenter = pgraph.GetCenter(root);
			IEdgeCursor edges = root.GetOutEdgeCursor(null);
			while (edges.Ok) {
				Node child = edges.Edge.Target;
				YPoint childCenter = pgraph.GetCenter(child);
				double dx = childCenter.X - rootCenter.X;
				double angle = Geom.ToDegrees(Math.Atan2(childCenter.Y - rootCenter.Y, dx));
				if (inAngleMap.Get(child) != null) {
					double inAngle = inAngleMap.GetDouble(child);
					angle += inAngle;
				}
				Rotate(pgraph, child, angle);
				RotateNodes(pgraph, child, inAngleMap);
				edges.Next();
			}
		}

		/// <summary>
		/// Rotates member centres about the origin, which is the partition's local centre at this
		/// stage, by an angle given in degrees. Rotating (10, 0) by 90° gives (0, 10). Partitions
		/// with at most one member are left alone.
		/// </summary>
		internal virtual void Rotate(LayoutGraphAdapter pgraph, Node node, double angle) {
			angle = Geom.ToRadians(angle);
			NodeList members = pgraph.GetGroupMembers(node);
			if (members.Count <= 1) {
				return;
			}
			INodeCursor memberCursor = members.Nodes();
			while (memberCursor.Ok) {
				Node member = memberCursor.Node;
				double x = layoutGraph.GetCenterX(member);
				double y = layoutGraph.GetCenterY(member);
				double cos = Math.Cos(angle);
				double sin = Math.Sin(angle);
				double rotatedX = x * cos - sin * y;
				double rotatedY = x * sin + cos * y;
				layoutGraph.SetCenter(member, rotatedX, rotatedY);
				memberCursor.Next();
			}
		}

		/// <summary>
		/// subIndex maps each original node index to the index of the partition that holds the
		/// node. The recursive overload uses it to tell which endpoint belongs to the current
		/// partition.
		/// </summary>
		internal virtual void CalcPreferredAngles(LayoutGraphAdapter pgraph, IEdgeMap outAngleMap, INodeMap inAngleMap) {
			int[] subIndex = new int[layoutGraph.NodeCount];
			INodeCursor groups = pgraph.GetNodeCursor();
			while (groups.Ok) {
				Node group = groups.Node;
				INodeCursor members = pgraph.GetGroupMembers(group).Nodes();
				while (members.Ok) {
					Node member = members.Node;
					subIndex[member.Index] = group.Index;
					members.Next();
				}
				groups.Next();
			}
			Node root = pgraph.RootNode;
			CalcPreferredAngles(pgraph, root, subIndex, outAngleMap, inAngleMap);
		}

		/// <summary>
		/// For each tree edge, sums the local positions of the endpoints on both sides of the
		/// underlying edges into vectors (-Σx, Σy). It turns them into an out-angle relative to
		/// this partition's in-angle and an in-angle for the child. Then it recurses into the
		/// child.
		/// </summary>
		internal virtual void CalcPreferredAngles(LayoutGraphAdapter pgraph, Node root, int[] subIndex, IEdgeMap outAngleMap, INodeMap inAngleMap) {
			int rootIndex = root.Index;
			// The parent is processed first and writes the child's in-angle before recursing, so
			// this lookup sees it. For the root it reads the map's default.
			double rootInAngle = inAngleMap.GetDouble(root);
			IEdgeCursor edges = root.GetOutEdgeCursor(null);
			while (edges.Ok) {
				Edge edge = edges.Edge;
				EdgeList parallelEdges = pgraph.GetParallelEdges(edge);
				int childMemberCount = pgraph.GetGroupMembers(edge.Target).Count;
				// If a child with more than five members is joined by exactly one edge per member,
				// the first edge is left out of the sum.
				if (childMemberCount > 5 && parallelEdges.Count == childMemberCount) {
					parallelEdges.RemoveCellAt(0);
				}
				double otherX = 0d;
				double otherY = 0d;
				double ownX = 0d;
				double ownY = 0d;
				IEdgeCursor parallelCursor = parallelEdges.Edges();
				while (parallelCursor.Ok) {
					Edge parallel = parallelCursor.Edge;
					Node own = null;
					Node other = null;
					if (subIndex[parallel.Source.Index] == rootIndex) {
						own = parallel.Source;
						other = parallel.Target;
					} else {
						own = parallel.Target;
						other = parallel.Source;
					}
					// x is subtracted and y added. One own endpoint at local (10, 0) gives (-10,
					// 0), which is 180°.
					ownX -= layoutGraph.GetCenterX(own);
					ownY += layoutGraph.GetCenterY(own);
					otherX -= layoutGraph.GetCenterX(other);
					otherY += layoutGraph.GetCenterY(other);
					parallelCursor.Next();
				}
				// If the summed vector is zero, no angle is stored for this edge or child.
				if (ownX != 0d || ownY != 0d) {
					double outAngle = Geom.ToDegrees(Math.Atan2(ownY, ownX)) - rootInAngle;
					while (outAngle < 0d) {
						outAngle += 360d;
					}
					outAngleMap.SetDouble(edge, outAngle);
				}
				if (otherX != 0d || otherY != 0d) {
					double inAngle = Geom.ToDegrees(Math.Atan2(otherY, otherX));
					if (inAngle < 0d) {
						inAngle += 360d;
					}
					inAngleMap.SetDouble(edge.Target, inAngle);
				}
				CalcPreferredAngles(pgraph, edge.Target, subIndex, outAngleMap, inAngleMap);
				edges.Next();
			}
		}

		/// <summary>
		/// Runs the whole pipeline. Some stage settings and data providers are swapped for the
		/// duration of the base call and put back after it.
		/// </summary>
		public override void ApplyLayout(LayoutGraph graph) {
			bundlingEnabled = IsBundlingEnabled(graph);
			IDataProvider oldAffectedEdges = null;
			// With bundling and a plain ParallelEdgeRouter, the affected-edges provider is
			// replaced so the router handles unbundled edges only. The old provider is re-added at
			// the end.
			if (bundlingEnabled && ParallelEdgeRouterEnabled && this.ParallelEdgeRouter is ParallelEdgeRouter) {
				oldAffectedEdges = graph.GetDataProvider(zaldaNia.Layout.ParallelEdgeRouter.AffectedEdgesDpKey);
				MarkUnbundledEdges(graph, oldAffectedEdges);
			}
			// In sketch mode components keep their positions and only overlaps between them are
			// removed.
			if (fromSketchMode && ComponentLayoutEnabled && this.ComponentLayout is ComponentLayout) {
				((ComponentLayout)this.ComponentLayout).Style = ComponentArrangementStyles.ModifierAsIs | ComponentArrangementStyles.ModifierNoOverlap;
			}
			// For custom groups, the component stage is wrapped in a CustomGroupLayoutStage that
			// hides group edges, and the inner cycle layout's component stage is turned off. Both
			// are restored after the base call.
			if (ComponentLayoutEnabled && layoutStyle == zaldaNia.Layout.Circular.LayoutStyle.CustomGroups) {
				ILayoutStage componentLayout = this.ComponentLayout;
				bool singleCycleComponentLayoutEnabled = singleCycleLayout.ComponentLayoutEnabled;
				CustomGroupLayoutStage groupStage = new CustomGroupLayoutStage(componentLayout);
				groupStage.SetHideGroupEdges(true);
				this.ComponentLayout = groupStage;
				singleCycleLayout.ComponentLayoutEnabled = false;
				base.ApplyLayout(graph);
				singleCycleLayout.ComponentLayoutEnabled = singleCycleComponentLayoutEnabled;
				this.ComponentLayout = componentLayout;
			} else {
				base.ApplyLayout(graph);
			}
			if (bundlingEnabled && ParallelEdgeRouterEnabled && this.ParallelEdgeRouter is ParallelEdgeRouter) {
				graph.RemoveDataProvider(zaldaNia.Layout.ParallelEdgeRouter.AffectedEdgesDpKey);
			}
			if (oldAffectedEdges != null) {
				graph.AddDataProvider(zaldaNia.Layout.ParallelEdgeRouter.AffectedEdgesDpKey, oldAffectedEdges);
			}
		}

		/// <summary>
		/// Returns the mean centre of the nodes, or (0, 0) for an empty list.
		/// </summary>
		internal virtual YPoint GetBarycenter(NodeList nodes) {
			double x = 0d;
			double y = 0d;
			if (nodes.Count > 0) {
				INodeCursor cursor = nodes.Nodes();
				while (cursor.Ok) {
					Node node = cursor.Node;
					x += layoutGraph.GetCenterX(node);
					y += layoutGraph.GetCenterY(node);
					cursor.Next();
				}
				x /= nodes.Count;
				y /= nodes.Count;
			}
			return new YPoint(x, y);
		}

		/// <summary>
		/// Brings an angle in radians into [0, 2π). For example, -π/2 becomes 3π/2 and 5π becomes
		/// π.
		/// </summary>
		internal static double NormalizeAngle(double angle) {
			if (angle < 0d) {
				while (angle < 0d) {
					angle += 2 * Math.PI;
				}
			} else if (angle >= 2 * Math.PI) {
				while (angle >= 2 * Math.PI) {
					angle -= 2 * Math.PI;
				}
			}
			return angle;
		}

		/// <summary>
		/// Bounding union of two rectangles. A null argument is ignored, and two nulls give null.
		/// </summary>
		private static YRectangle Union(YRectangle first, YRectangle second) {
			if (first != null && second != null) {
				double minX = Math.Min(first.X, second.X);
				double maxX = Math.Max(first.X + first.Width, second.X + second.Width);
				double minY = Math.Min(first.Y, second.Y);
				double maxY = Math.Max(first.Y + first.Height, second.Y + second.Height);
				return new YRectangle(minX, minY, maxX - minX, maxY - minY);
			}
			if (first != null) {
				return first;
			}
			return second;
		}

		/// <summary>
		/// Intersection handler that sets a flag once any pair of boxes owned by different nodes is
		/// closer than allowed. After that the flag never clears.
		/// </summary>
		internal class OverlapDetector : IntersectionAlgorithm.IIntersectionHandler {
			private bool intersectionFound;
			private double nodeDistance;
			private double labelDistance;
			private INodeMap movedNodes;

			internal OverlapDetector(double nodeDistance, double labelDistance, INodeMap movedNodes) {
				this.nodeDistance = nodeDistance;
				this.labelDistance = labelDistance;
				this.movedNodes = movedNodes;
			}

			public virtual bool HasIntersection() {
				return intersectionFound;
			}

			/// <summary>
			/// Pairs where neither owner was moved are skipped. Two node boxes must be at least
			/// nodeDistance apart, and any pair involving a label must be at least labelDistance
			/// apart.
			/// </summary>
			public virtual void CheckIntersection(object object1, object object2) {
				NodeAreaPlaneObject first = (NodeAreaPlaneObject)object1;
				NodeAreaPlaneObject second = (NodeAreaPlaneObject)object2;
				if (first.GetOwner() != second.GetOwner()) {
					if (movedNodes.GetBool(first.GetOwner()) || movedNodes.GetBool(second.GetOwner())) {
						// The distance is taken between the unpadded areas, not the padded boxes
						// the sweep used.
						double distance = first.GetArea().GetEuclideanDistance(second.GetArea());
						if (first.IsNode() && second.IsNode()) {
							if (distance < nodeDistance) {
								intersectionFound = true;
								return;
							}
						} else if (distance < labelDistance) {
							intersectionFound = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Pairs a padded box, which the intersection sweep reads through BoundingBox, with the
		/// real area used for distance checks. It also stores the owning node and whether the item
		/// is a node or a label.
		/// </summary>
		internal class NodeAreaPlaneObject : IPlaneObject {
			internal const sbyte NodeKind = 0;
			internal const sbyte LabelKind = 1;
			private YRectangle boundingBox;
			private YRectangle area;
			private Node owner;
			private sbyte kind;

			internal NodeAreaPlaneObject(YRectangle boundingBox, YRectangle area, Node owner, sbyte kind) {
				this.boundingBox = boundingBox;
				this.area = area;
				this.owner = owner;
				this.kind = kind;
			}

			public virtual bool IsNode() {
				return kind == NodeKind;
			}

			public virtual Node GetOwner() {
				return owner;
			}

			public virtual YRectangle GetArea() {
				return area;
			}

			public virtual YRectangle BoundingBox {
				get {
					return boundingBox;
				}
			}
		}

		/// <summary>
		/// Keeps a label box as an offset from its owner's centre, taken at construction time.
		/// GetAbsoluteBox adds the owner's current centre, so the box moves with the node.
		/// </summary>
		internal class NodeLabelOffset {
			private YRectangle relativeBox;
			private Node sourceNode;
			private Node ownerNode;
			private readonly CircularLayout layout;

			public NodeLabelOffset(CircularLayout layout, Node sourceNode, Node ownerNode, YRectangle absoluteBox) {
				this.layout = layout;
				this.sourceNode = sourceNode;
				this.ownerNode = ownerNode;
				YPoint center = this.layout.layoutGraph.GetCenter(ownerNode);
				relativeBox = new YRectangle(absoluteBox.X - center.X, absoluteBox.Y - center.Y, absoluteBox.Width, absoluteBox.Height);
			}

			public virtual Node GetOwnerNode() {
				return ownerNode;
			}

			public virtual YRectangle GetRelativeBox() {
				return relativeBox;
			}

			public virtual YRectangle GetAbsoluteBox() {
				YPoint center = layout.layoutGraph.GetCenter(ownerNode);
				return new YRectangle(center.X + relativeBox.X, center.Y + relativeBox.Y, relativeBox.Width, relativeBox.Height);
			}

			public virtual Node GetSourceNode() {
				return sourceNode;
			}
		}

		/// <summary>
		/// Orders edges by their out-angle. In sketch mode, ties are broken by sketch angle, and
		/// all other ties compare as equal.
		/// </summary>
		internal class EdgeAngleComparer : IComparer<object> {
			internal IEdgeMap outAngles;
			internal IEdgeMap sketchAngles;
			internal Node root;
			private readonly CircularLayout layout;

			internal EdgeAngleComparer(CircularLayout layout, IEdgeMap outAngles, IEdgeMap sketchAngles, Node root) {
				this.layout = layout;
				this.outAngles = outAngles;
				this.sketchAngles = sketchAngles;
				this.root = root;
			}

			public virtual int Compare(object edge1, object edge2) {
				Edge first = (Edge)edge1;
				Edge second = (Edge)edge2;
				int result = Comparers.Compare(outAngles.GetDouble(first), outAngles.GetDouble(second));
				if (result != 0) {
					return result;
				}
				if (layout.fromSketchMode) {
					double firstAngle = sketchAngles.GetDouble(first);
					double secondAngle = sketchAngles.GetDouble(second);
					// For the root's edges, sketch angles below a reference are lifted by 2π. The
					// reference is the first edge's out-angle in radians plus π, normalised. With
					// an out-angle of 90° the reference is 3π/2, so a sketch angle of π becomes 3π
					// and sorts after 7π/4.
					if (first.Source == root) {
						double reference = NormalizeAngle(Geom.ToRadians(outAngles.GetDouble(first)) + Math.PI);
						firstAngle = NormalizeAngle(firstAngle);
						secondAngle = NormalizeAngle(secondAngle);
						if (firstAngle < reference) {
							firstAngle += 2 * Math.PI;
						}
						if (secondAngle < reference) {
							secondAngle += 2 * Math.PI;
						}
					}
					if (firstAngle > secondAngle) {
						return 1;
					}
					if (secondAngle > firstAngle) {
						return -1;
					}
					return 0;
				}
				return 0;
			}
		}
	}
}
