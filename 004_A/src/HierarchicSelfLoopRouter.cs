/*
 * Routes self-loop edges for a hierarchic layout, keeping state across several phases called in
 * sequence on one instance. RemoveSelfLoops or StashSelfLoop hide the loops and record them in
 * selfLoops. CalculateEdgeInfos then stores one SelfLoopEdgeInfo per loop in edgeInfos, holding
 * its port constraints, side indices, incremental flag and loop code. DistributeSelfLoops
 * registers each loop with a per-node ForwardingGraphWrapper and that wrapper's side networks.
 * LayoutSelfLoops visits nodes layer by layer: it takes port slots from those networks, runs
 * SelfLoopCalculator, and folds the routed segments and labels into the node's border lines.
 * OffsetEdgePoints finally adds the node location to the bends; the per-edge accessors throw for
 * loops that CalculateEdgeInfos has not processed.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

/// <summary>
/// All phase state lives in instance fields (selfLoops, edgeInfos, nodeInfos), so the same instance
/// must be used from stashing through OffsetEdgePoints.
/// </summary>
internal class HierarchicSelfLoopRouter
	{
		/// <summary>
		/// Exposes each loop's stored source constraint to SelfLoopCalculator as a data provider;
		/// Get goes through GetEdgeInfo and so throws ArgumentException for an edge without
		/// computed info.
		/// </summary>
		private sealed class SourcePortConstraintProvider : DataProviderAdapter
		{
			private readonly HierarchicSelfLoopRouter router;
			public SourcePortConstraintProvider(HierarchicSelfLoopRouter router)
			{
				this.router = router;
			}

			public override object Get(object target)
			{
				return router.GetSourcePortConstraint((Edge)target);
			}
		}

		/// <summary>
		/// Target-side counterpart of SourcePortConstraintProvider, reading the constraint stored
		/// by CalculateEdgeInfos or DistributeSelfLoops.
		/// </summary>
		private sealed class TargetPortConstraintProvider : DataProviderAdapter
		{
			private readonly HierarchicSelfLoopRouter router;
			public TargetPortConstraintProvider(HierarchicSelfLoopRouter router)
			{
				this.router = router;
			}

			public override object Get(object target)
			{
				return router.GetTargetPortConstraint((Edge)target);
			}
		}

		/// <summary>
		/// Reads the router's default on every call instead of copying it, so a later
		/// DefaultFirstSegmentLength assignment is seen by an existing provider.
		/// </summary>
		private sealed class FirstSegmentLengthProvider : DataProviderAdapter
		{
			private readonly ILayoutDataProvider layoutData;
			private readonly HierarchicSelfLoopRouter router;
			public FirstSegmentLengthProvider(HierarchicSelfLoopRouter router, ILayoutDataProvider layoutData)
			{
				this.router = router;
				this.layoutData = layoutData;
			}

			public override double GetDouble(object edge)
			{
				EdgeLayoutDescriptor edgeLayoutDescriptor = layoutData.GetEdgeData((Edge)edge).EdgeLayoutDescriptor;
				if (edgeLayoutDescriptor == null)
				{
					return router.defaultFirstSegmentLength;
				}
				return edgeLayoutDescriptor.MinimumFirstSegmentLength;
			}
		}

		/// <summary>
		/// Uses MinimumLastSegmentLength from the edge descriptor; with no descriptor it returns
		/// the router's defaultFirstSegmentLength value (15 unless set).
		/// </summary>
		private sealed class LastSegmentLengthProvider : DataProviderAdapter
		{
			private readonly ILayoutDataProvider layoutData;
			private readonly HierarchicSelfLoopRouter router;
			public LastSegmentLengthProvider(HierarchicSelfLoopRouter router, ILayoutDataProvider layoutData)
			{
				this.router = router;
				this.layoutData = layoutData;
			}

			public override double GetDouble(object edge)
			{
				EdgeLayoutDescriptor edgeLayoutDescriptor = layoutData.GetEdgeData((Edge)edge).EdgeLayoutDescriptor;
				if (edgeLayoutDescriptor == null)
				{
					return router.defaultFirstSegmentLength;
				}
				return edgeLayoutDescriptor.MinimumLastSegmentLength;
			}
		}

		/// <summary>
		/// Falls back to defaultDistance (10 unless DefaultDistance is set) for edges without a
		/// layout descriptor.
		/// </summary>
		private sealed class EdgeDistanceProvider : DataProviderAdapter
		{
			private readonly ILayoutDataProvider layoutData;
			private readonly HierarchicSelfLoopRouter router;
			public EdgeDistanceProvider(HierarchicSelfLoopRouter router, ILayoutDataProvider layoutData)
			{
				this.router = router;
				this.layoutData = layoutData;
			}

			public override double GetDouble(object edge)
			{
				EdgeLayoutDescriptor edgeLayoutDescriptor = layoutData.GetEdgeData((Edge)edge).EdgeLayoutDescriptor;
				if (edgeLayoutDescriptor == null)
				{
					return router.defaultDistance;
				}
				return edgeLayoutDescriptor.MinimumDistance;
			}
		}

		/// <summary>
		/// Looks up the descriptor of the node, not the edge; a node without a descriptor yields
		/// defaultFirstSegmentLength.
		/// </summary>
		private sealed class NodeDistanceProvider : DataProviderAdapter
		{
			private readonly ILayoutDataProvider layoutData;
			private readonly HierarchicSelfLoopRouter router;
			public NodeDistanceProvider(HierarchicSelfLoopRouter router, ILayoutDataProvider layoutData)
			{
				this.router = router;
				this.layoutData = layoutData;
			}

			public override double GetDouble(object node)
			{
				NodeLayoutDescriptor nodeLayoutDescriptor = layoutData.GetNodeData((Node)node).NodeLayoutDescriptor;
				if (nodeLayoutDescriptor == null)
				{
					return router.defaultFirstSegmentLength;
				}
				return nodeLayoutDescriptor.MinimumDistance;
			}
		}

		/// <summary>
		/// Reports true only when a descriptor exists and its self-loop routing style is
		/// Octilinear, so an edge without a descriptor is routed non-octilinear.
		/// </summary>
		private sealed class SelfLoopRoutingProvider : DataProviderAdapter
		{
			private readonly ILayoutDataProvider layoutData;
			public SelfLoopRoutingProvider(ILayoutDataProvider layoutData)
			{
				this.layoutData = layoutData;
			}

			public override bool GetBool(object edge)
			{
				EdgeLayoutDescriptor edgeLayoutDescriptor = layoutData.GetEdgeData((Edge)edge).EdgeLayoutDescriptor;
				return edgeLayoutDescriptor != null && edgeLayoutDescriptor.RoutingStyle.SelfLoopRoutingStyle == EdgeRoutingStyle.Octilinear;
			}
		}

		/// <summary>
		/// Without a descriptor the minimum octilinear segment length is 0.0.
		/// </summary>
		private sealed class OctilinearSegmentLengthProvider : DataProviderAdapter
		{
			private readonly ILayoutDataProvider layoutData;
			public OctilinearSegmentLengthProvider(ILayoutDataProvider layoutData)
			{
				this.layoutData = layoutData;
			}

			public override double GetDouble(object edge)
			{
				EdgeLayoutDescriptor edgeLayoutDescriptor = layoutData.GetEdgeData((Edge)edge).EdgeLayoutDescriptor;
				if (edgeLayoutDescriptor != null)
				{
					return edgeLayoutDescriptor.MinimumOctilinearSegmentLength;
				}
				return 0.0;
			}
		}

		private sealed class EdgeThicknessProvider : DataProviderAdapter
		{
			private readonly ILayoutDataProvider layoutData;
			public EdgeThicknessProvider(ILayoutDataProvider layoutData)
			{
				this.layoutData = layoutData;
			}

			public override double GetDouble(object dataHolder)
			{
				// Clamps the thickness to at least 1, for example 0.5 becomes 1.0 while 3.0 stays
				// 3.0; MergeSegment uses this value to widen segments.
				return Math.Max(layoutData.GetEdgeData((Edge)dataHolder).Thickness, 1.0);
			}
		}

		/// <summary>
		/// Orders the loops of one node by how their source and target sides relate, which fixes
		/// the order in which LayoutSelfLoops takes port slots.
		/// </summary>
		private sealed class PortSideComparer : IComparer<object>
		{
			private readonly int[] sideRanks;
			private readonly HierarchicSelfLoopRouter router;
			public int Compare(object edge1, object edge2)
			{
				int source1 = router.GetPortSide((Edge)edge1, true);
				int source2 = router.GetPortSide((Edge)edge2, true);
				int target1 = router.GetPortSide((Edge)edge1, false);
				int target2 = router.GetPortSide((Edge)edge2, false);
				// Because & binds looser than + and -, this is (4 + target - source) & 3, the
				// clockwise side distance modulo 4: source 0 and target 2 give 6 & 3 = 2 (opposite
				// sides), source 3 and target 0 give 1 & 3 = 1.
				int rank1 = 4 + target1 - source1 & 3;
				int rank2 = 4 + target2 - source2 & 3;
				// When both loops join opposite sides, the loop whose smaller side index is larger
				// comes first; the swapped arguments make this order descending.
				if (rank1 == 2 && rank2 == 2)
				{
					return Comparers.CompareInts(Math.Min(source2, target2), Math.Min(source1, target1));
				}
				// sideRanks maps distances 0, 1 and 3 to rank 0 and distance 2 to rank 1, so an
				// opposite-side loop sorts after a loop whose ends share a side or lie on
				// neighbouring sides.
				rank1 = sideRanks[rank1];
				rank2 = sideRanks[rank2];
				// Loops with equal rank are ordered by ascending source side index.
				if (rank1 == rank2)
				{
					return Comparers.CompareInts(source1, source2);
				}
				return Comparers.CompareInts(rank1, rank2);
			}

			public PortSideComparer(HierarchicSelfLoopRouter router)
			{
				this.router = router;
				sideRanks = new int[]
				{
					0,
					0,
					1,
					0
				};
			}
		}

		/// <summary>
		/// Tolerance for matching a point to a side of the node bounds; InflateRectangle also grows
		/// the bounds by this amount on each side.
		/// </summary>
		private const double Epsilon = 0.1;

		/// <summary>
		/// Passed to every CollapsedNodeSides and to SelfLoopCalculator, so port slots and routes
		/// share one grid.
		/// </summary>
		private readonly GridSnapper gridSnapper;

		private readonly EdgeLabelPlacer labelPlacer;

		/// <summary>
		/// Every loop recorded by StashSelfLoop, in stash order; no member here removes entries, so
		/// later phases see the whole list.
		/// </summary>
		private EdgeList selfLoops;

		/// <summary>
		/// Cast to LayoutOrientation when port candidates are converted and handed to
		/// SelfLoopCalculator.
		/// </summary>
		private readonly sbyte orientation;

		private readonly int mirrorMask;

		/// <summary>
		/// When true, HasIncrementalHint reports every loop as incremental, whatever hints the
		/// graph carries.
		/// </summary>
		private bool routeFromScratch;

		/// <summary>
		/// Created on the first CalculateEdgeInfos call that has edges; until then GetEdgeInfo
		/// throws for any edge.
		/// </summary>
		private IEdgeMap edgeInfos;

		/// <summary>
		/// Maps a node to its ForwardingGraphWrapper; entries are created on demand by GetNodeInfo
		/// and never replaced.
		/// </summary>
		private IDictionary<object, object> nodeInfos;

		private double defaultFirstSegmentLength = 15.0;

		private double defaultDistance = 10.0;

		public HierarchicSelfLoopRouter(sbyte orientation, int mirrorMask, GridSnapper gridSnapper, EdgeLabelPlacer labelPlacer)
		{
			nodeInfos = new HashMap();
			this.gridSnapper = gridSnapper;
			this.labelPlacer = labelPlacer;
			selfLoops = new EdgeList();
			this.orientation = orientation;
			this.mirrorMask = mirrorMask;
		}

		/// <summary>
		/// The key pairs the end node with the group object, so equal group objects on different
		/// nodes stay separate; null means the edge has no group at that end.
		/// </summary>
		private static PortGroupHelper.PortGroupKey GetPortGroupKey(Edge edge, bool source, ILayoutDataProvider layoutData)
		{
			object group = source ? layoutData.GetEdgeData(edge).SourcePortGroup : layoutData.GetEdgeData(edge).TargetPortGroup;
			if (group != null)
			{
				return new PortGroupHelper.PortGroupKey(source ? edge.Source : edge.Target, group);
			}
			return null;
		}

		public virtual void RemoveSelfLoops(LayoutGraph graph)
		{
			RemoveSelfLoops(graph, true);
		}

		/// <summary>
		/// With stash false the loops are only hidden and not recorded, so the later phases, which
		/// walk selfLoops, ignore them.
		/// </summary>
		public virtual void RemoveSelfLoops(LayoutGraph graph, bool stash)
		{
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				if (edge.SelfLoop)
				{
					if (stash)
					{
						// StashSelfLoop runs while the cursor is still on the edge; the cursor is
						// advanced after the edge is hidden.
						StashSelfLoop(graph, edge);
					}
					else if (graph.Contains(edge))
					{
						graph.Hide(edge);
					}
				}
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// Records the edge whether or not it was already hidden, so loops that are hidden
		/// elsewhere still get routed.
		/// </summary>
		public virtual void StashSelfLoop(LayoutGraph graph, Edge edge)
		{
			if (graph.Contains(edge))
			{
				graph.Hide(edge);
			}
			selfLoops.Add(edge);
		}

		/// <summary>
		/// Unhides only an edge that is currently hidden, so calling it on a visible edge does
		/// nothing.
		/// </summary>
		public virtual void RestoreEdge(LayoutGraph graph, Edge edge)
		{
			if (!graph.Contains(edge))
			{
				graph.Unhide(edge);
			}
		}

		/// <summary>
		/// Makes every stashed loop visible again but keeps it in selfLoops, so later phases can
		/// still find it.
		/// </summary>
		public virtual void RestoreSelfLoops(LayoutGraph graph)
		{
			for (ListCell cell = selfLoops.FirstCell; cell != null; cell = cell.Succ())
			{
				RestoreEdge(graph, (Edge)cell.Info);
			}
		}

		/// <summary>
		/// The first call for a node creates its CollapsedNodeSides from the graph and layout data
		/// given then; later calls return the same wrapper and ignore their arguments.
		/// </summary>
		public virtual ForwardingGraphWrapper GetNodeInfo(LayoutGraph graph, Node node, ILayoutDataProvider layoutData)
		{
			ForwardingGraphWrapper nodeInfo = (ForwardingGraphWrapper)nodeInfos[node];
			if (nodeInfo == null)
			{
				nodeInfo = new ForwardingGraphWrapper(new CollapsedNodeSides(node, graph, gridSnapper, layoutData));
				nodeInfos[node] = nodeInfo;
			}
			return nodeInfo;
		}

		/// <summary>
		/// Unlike GetNodeInfo this creates nothing; LayoutSelfLoops uses it to skip nodes that
		/// DistributeSelfLoops never registered.
		/// </summary>
		public virtual bool HasNodeInfo(Node node)
		{
			return nodeInfos.ContainsKey(node);
		}

		internal virtual void PrepareSelfLoopEdges(LayoutGraph graph, ILayoutDataProvider layoutData, IItemFactory itemFactory)
		{
			CalculateEdgeInfos(selfLoops, graph, layoutData, itemFactory);
		}

		/// <summary>
		/// Each edge is unhidden so the constraint queries and the side-code computation see it in
		/// the graph, then hidden again at the end regardless of its earlier state.
		/// </summary>
		internal virtual void CalculateEdgeInfos(EdgeList edges, LayoutGraph graph, ILayoutDataProvider layoutData, IItemFactory itemFactory)
		{
			if (edges.IsEmpty())
			{
				return;
			}
			if (edgeInfos == null)
			{
				edgeInfos = Maps.CreateHashedEdgeMap();
			}
			IDataProvider hints = graph.GetDataProvider(HierarchicLayout.IncrementalHintsDpKey);
			for (ListCell cell = edges.FirstCell; cell != null; cell = cell.Succ())
			{
				Edge edge = (Edge)cell.Info;
				graph.Unhide(edge);
				bool incremental;
				// For a loop without an incremental hint, each free end first gets a temporary
				// constraint derived from its current geometry; this happens before the
				// constraints below are determined.
				if (!(incremental = HasIncrementalHint(edge, routeFromScratch, hints)) && itemFactory != null)
				{
					AssignTemporaryPortConstraint(graph, layoutData, edge, itemFactory, true);
					AssignTemporaryPortConstraint(graph, layoutData, edge, itemFactory, false);
				}
				SelfLoopCalculator.SelfLoopEdgeInfo info = new SelfLoopCalculator.SelfLoopEdgeInfo();
				// The incremental flag is stored in Flipped; IsIncremental reads it back and the
				// side-code computation also takes it into account.
				info.Flipped = incremental;
				info.SourceConstraint = DetermineSourcePortConstraint(graph, layoutData, edge);
				info.TargetConstraint = DetermineTargetPortConstraint(graph, layoutData, edge);
				// The resolved constraints are written back as temporary constraints, so the item
				// factory and this router agree on the side of each end.
				if (itemFactory != null)
				{
					itemFactory.SetTemporaryPortConstraint(edge, true, info.SourceConstraint);
					itemFactory.SetTemporaryPortConstraint(edge, false, info.TargetConstraint);
				}
				// Side indices are the form the comparer and the networks work with; the source
				// and target conversions pass different second arguments (2 and 0).
				info.SourceSide = HierarchicEdgeRouter.ConvertSideToIndex((sbyte)info.SourceConstraint.Side, 2);
				info.TargetSide = HierarchicEdgeRouter.ConvertSideToIndex((sbyte)info.TargetConstraint.Side, 0);
				// The code chooses which network each end uses in DistributeSelfLoops and
				// LayoutSelfLoops; only -4 to 4 are handled there.
				info.Code = SelfLoopCalculator.ComputeSelfLoopSideCode(edge, info.SourceSide, info.TargetSide, info.Flipped, graph);
				edgeInfos.Set(edge, info);
				graph.Hide(edge);
			}
		}

		/// <summary>
		/// Requires CalculateEdgeInfos to have run for every stashed loop, since GetEdgeInfo throws
		/// otherwise.
		/// </summary>
		internal virtual void DistributeSelfLoops(LayoutGraph graph, ILayoutDataProvider layoutData)
		{
			if (selfLoops.IsEmpty())
			{
				return;
			}
			// Only the first loop of a port group at each end is added to a network, so all loops
			// of a group share one slot; LayoutSelfLoops copies the port of that first loop to the
			// others.
			HashSet sourceGroups = new HashSet();
			HashSet targetGroups = new HashSet();
			for (ListCell cell = selfLoops.FirstCell; cell != null; cell = cell.Succ())
			{
				Edge edge = (Edge)cell.Info;
				bool wasVisible;
				if (!(wasVisible = graph.Contains(edge)))
				{
					graph.Unhide(edge);
				}
				ForwardingGraphWrapper nodeInfo = GetNodeInfo(graph, edge.Source, layoutData);
				// The wrapper's edge list is what LayoutSelfLoops later sorts and routes, so loops
				// must be stored here to be laid out.
				nodeInfo.StoreEdge(edge);
				SelfLoopCalculator.SelfLoopEdgeInfo edgeInfo = GetEdgeInfo(edge);
				// The constraints are determined again, but the side indices and code stay as
				// CalculateEdgeInfos computed them.
				edgeInfo.SourceConstraint = DetermineSourcePortConstraint(graph, layoutData, edge);
				edgeInfo.TargetConstraint = DetermineTargetPortConstraint(graph, layoutData, edge);
				int code = edgeInfo.Code;
				int sourceSide = edgeInfo.SourceSide;
				int targetSide = edgeInfo.TargetSide;
				bool sourceFree = !edgeInfo.SourceConstraint.Strong;
				bool targetFree = !edgeInfo.TargetConstraint.Strong;
				// An end with a strong constraint keeps its given port and takes no slot in any
				// network.
				if (sourceFree || targetFree)
				{
					if (sourceFree)
					{
						object sourceGroup = GetPortGroupKey(edge, true, layoutData);
						if (sourceGroup == null || sourceGroups.TryAdd(sourceGroup))
						{
							// Codes -1, 1 and 2 put the source into the target network, -3, -2 and
							// 3 into the plain network, and -4, 0 and 4 into the layer network;
							// any other code adds nothing.
							switch (code)
							{
							case -1:
							case 1:
							case 2:
								nodeInfo.GetTargetNetwork(sourceSide).AddEdge(edge);
								break;
							case -3:
							case -2:
							case 3:
								nodeInfo.GetNetwork(sourceSide).AddEdge(edge);
								break;
							case -4:
							case 0:
							case 4:
								nodeInfo.GetLayerNetwork(sourceSide).AddEdge(edge);
								break;
							}
						}
					}
					if (targetFree)
					{
						object targetGroup = GetPortGroupKey(edge, false, layoutData);
						if (targetGroup == null || targetGroups.TryAdd(targetGroup))
						{
							// The target end takes the opposite network of the source for the same
							// code, for example code 1 puts the source into the target network and
							// the target into the plain network.
							switch (code)
							{
							case -1:
							case 1:
							case 2:
								nodeInfo.GetNetwork(targetSide).AddEdge(edge);
								break;
							case -3:
							case -2:
							case 3:
								nodeInfo.GetTargetNetwork(targetSide).AddEdge(edge);
								break;
							case -4:
							case 0:
							case 4:
								nodeInfo.GetLayerNetwork(targetSide).AddEdge(edge);
								break;
							}
						}
					}
				}
				// Restores the hidden state the edge had before this iteration.
				if (!wasVisible)
				{
					graph.Hide(edge);
				}
			}
		}

		public virtual void LayoutSelfLoops(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutData)
		{
			CollectionExtensions.IsEmptyDictionary<object, object>(nodeInfos);
			IDataProvider hints = graph.GetDataProvider(HierarchicLayout.IncrementalHintsDpKey);
			IDataProvider sourceConstraints = new SourcePortConstraintProvider(this);
			IDataProvider targetConstraints = new TargetPortConstraintProvider(this);
			IDataProvider firstSegmentLengths = new FirstSegmentLengthProvider(this, layoutData);
			IDataProvider lastSegmentLengths = new LastSegmentLengthProvider(this, layoutData);
			IDataProvider edgeDistances = new EdgeDistanceProvider(this, layoutData);
			IDataProvider nodeDistances = new NodeDistanceProvider(this, layoutData);
			IDataProvider octilinearEdges = new SelfLoopRoutingProvider(layoutData);
			IDataProvider octilinearSegmentLengths = new OctilinearSegmentLengthProvider(layoutData);
			IDataProvider thicknesses = new EdgeThicknessProvider(layoutData);
			// keys and providers are parallel arrays, so entry k of one belongs to entry k of the
			// other and the two must be reordered together.
			object[] keys = { SelfLoopCalculator.MinimumEdgeDistanceDpKey, SelfLoopCalculator.MinimumLastSegmentLengthDpKey, SelfLoopCalculator.MinimumNodeDistanceDpKey, SelfLoopCalculator.MinimumFirstSegmentLengthDpKey, SelfLoopCalculator.OctilinearEdgesDpKey, SelfLoopCalculator.MinimumOctilinearSegmentLengthDpKey, SelfLoopCalculator.ThicknessKey };
			IDataProvider[] providers = { edgeDistances, lastSegmentLengths, nodeDistances, firstSegmentLengths, octilinearEdges, octilinearSegmentLengths, thicknesses };
			bool[] added = new bool[keys.Length];
			// These providers exist only for the SelfLoopCalculator. A key that the layout data
			// already set (SelfLoopCalculatorData) keeps its provider; the ones added here are
			// removed by the finally block even if routing throws, so they never outlive this call.
			for (int k = 0; k < keys.Length; k++)
			{
				added[k] = graph.GetDataProvider(keys[k]) == null;
				if (added[k])
				{
					graph.AddDataProvider(keys[k], providers[k]);
				}
			}
			try
			{
				// Reused for every node: filled with that node's four border lines, or set to null
				// for non-normal nodes.
				BorderLine[] borderLines = new BorderLine[4];
				SelfLoopCalculator selfLoopCalculator = new SelfLoopCalculator(defaultFirstSegmentLength, defaultDistance);
				selfLoopCalculator.SetLayoutDataProvider(layoutData);
				selfLoopCalculator.SetOrientation(orientation);
				selfLoopCalculator.SetMirrorMask(mirrorMask);
				selfLoopCalculator.SetRouteFromScratch(routeFromScratch);
				IComparer<object> comparer = new PortSideComparer(this);
				// These maps remember the first loop seen for each port-group key; since keys
				// include the node, loops of different nodes never share a port.
				IEdgeMap sourceGroupEdges = Maps.CreateHashedEdgeMap();
				IEdgeMap targetGroupEdges = Maps.CreateHashedEdgeMap();
				for (int i = 0; i < layers.Size(); i++)
				{
					for (ListCell cell = layers.GetLayer(i).List.FirstCell; cell != null; cell = cell.Succ())
					{
						Node node = (Node)cell.Info;
						INodeLayout nodeLayout = graph.GetNodeLayout(node);
						if (HasNodeInfo(node))
						{
							ForwardingGraphWrapper nodeInfo = GetNodeInfo(graph, node, layoutData);
							// Sorting first matters because each weak end takes the next slot from
							// its network, so the order fixes which loop gets which slot.
							nodeInfo.Edges().Sort(comparer);
							if (nodeInfo.Edges().Count >= 1)
							{
								// The node is moved to the origin while its loops are computed and
								// moved back afterwards, so all routing here happens in
								// node-relative coordinates.
								double X = nodeLayout.X;
								double Y = nodeLayout.Y;
								nodeLayout.SetLocation(0.0, 0.0);
								INodeData nodeData = layoutData.GetNodeData(node);
								// From how MergeSegment and AddRectangle use them, index 0 holds
								// the minimum y over an x range (top), 1 the maximum x (right), 2
								// the maximum y (bottom) and 3 the minimum x (left); null entries
								// are skipped.
								if (nodeData.Type == NodeDataType.Normal)
								{
									for (int j = 0; j < 4; j++)
									{
										borderLines[j] = nodeData.CreateBorderLine(j, nodeLayout);
									}
								}
								else
								{
									for (int k = 0; k < 4; k++)
									{
										borderLines[k] = null;
									}
								}
								for (ListCell edgeCell = nodeInfo.FirstCell(); edgeCell != null; edgeCell = edgeCell.Succ())
								{
									Edge edge = (Edge)edgeCell.Info;
									// Non-incremental loops are shifted by (-X, -Y) to follow the
									// node to the origin; the shift is skipped when the node
									// already sits there.
									if (!IsIncremental(edge) && (X != 0.0 || Y != 0.0))
									{
										LayoutGraphUtilities.MoveEdge(graph, edge, -X, -Y);
									}
									bool wasVisible;
									if (!(wasVisible = graph.Contains(edge)))
									{
										graph.Unhide(edge);
									}
									int sourceSide = GetPortSide(edge, true);
									int targetSide = GetPortSide(edge, false);
									YPoint sourcePort = null;
									YPoint targetPort = null;
									int loopType = GetLoopType(edge);
									YPoint sourcePointAbs = graph.GetSourcePointAbs(edge);
									YPoint targetPointAbs = graph.GetTargetPointAbs(edge);
									// For non-incremental loops the end points are taken where the
									// path meets the slightly inflated node bounds; if clipping
									// leaves no points, the current port points are kept.
									if (!IsIncremental(edge))
									{
										YRectangle bounds = InflateRectangle(GetGroupBounds(edge.Source, graph));
										YPointPath clippedPath = LayoutGraphUtilities.ClipPathOnBounds(GetEdgePath(edge, graph), bounds, bounds);
										if (clippedPath.Length() > 0)
										{
											targetPointAbs = clippedPath.Last;
											sourcePointAbs = clippedPath.First;
										}
									}
									if (!GetSourcePortConstraint(edge).Strong)
									{
										object sourceGroup = GetPortGroupKey(edge, true, layoutData);
										// A later loop of the same source group copies the port of
										// the loop that claimed the group, so the group ends at
										// one point.
										if (sourceGroup != null && sourceGroupEdges.Get(sourceGroup) != null)
										{
											Edge groupEdge = (Edge)sourceGroupEdges.Get(sourceGroup);
											graph.SetSourcePointAbs(edge, graph.GetSourcePointAbs(groupEdge));
										}
										else
										{
											sourceGroupEdges.Set(sourceGroup, edge);
											switch (loopType)
											{
											case -1:
											case 1:
											case 2:
											{
												IGraphNetwork network = nodeInfo.GetTargetNetwork(sourceSide);
												// NextSlotY hands out the next slot of the network
												// and ProjectPoint turns it into a port point, so
												// each call uses up one slot.
												sourcePort = network.ProjectPoint(network.NextSlotY(), 0.0);
												break;
											}
											case -3:
											case -2:
											case 3:
											{
												IGraphNetwork network = nodeInfo.GetNetwork(sourceSide);
												sourcePort = network.ProjectPoint(network.NextSlotY(), 0.0);
												break;
											}
											case -4:
											case 0:
											case 4:
											{
												IGraphNetwork network = nodeInfo.GetLayerNetwork(sourceSide);
												sourcePort = network.ProjectPoint(network.NextSlotY(), 0.0);
												break;
											}
											}
											// For codes 0 and 4 of non-incremental loops, the slot
											// point goes to whichever end matches the original end
											// positions: on side 0 with source x 5 and target x 20
											// the source end gets it, on side 2 with the same
											// values the target end does.
											if (!IsIncremental(edge) && (loopType == 0 || loopType == 4))
											{
												switch (sourceSide)
												{
												case 0:
													if (sourcePointAbs.X < targetPointAbs.X)
													{
														graph.SetSourcePointAbs(edge, sourcePort);
													}
													else
													{
														graph.SetTargetPointAbs(edge, sourcePort);
													}
													break;
												case 1:
													if (sourcePointAbs.Y < targetPointAbs.Y)
													{
														graph.SetSourcePointAbs(edge, sourcePort);
													}
													else
													{
														graph.SetTargetPointAbs(edge, sourcePort);
													}
													break;
												case 2:
													if (sourcePointAbs.X < targetPointAbs.X)
													{
														graph.SetTargetPointAbs(edge, sourcePort);
													}
													else
													{
														graph.SetSourcePointAbs(edge, sourcePort);
													}
													break;
												case 3:
													if (sourcePointAbs.Y < targetPointAbs.Y)
													{
														graph.SetTargetPointAbs(edge, sourcePort);
													}
													else
													{
														graph.SetSourcePointAbs(edge, sourcePort);
													}
													break;
												}
											}
											else
											{
												// In every other case the slot point simply becomes
												// the source port.
												graph.SetSourcePointAbs(edge, sourcePort);
											}
										}
									}
									if (!GetTargetPortConstraint(edge).Strong)
									{
										object targetGroup = GetPortGroupKey(edge, false, layoutData);
										if (targetGroup != null && targetGroupEdges.Get(targetGroup) != null)
										{
											Edge groupEdge = (Edge)targetGroupEdges.Get(targetGroup);
											graph.SetTargetPointAbs(edge, graph.GetTargetPointAbs(groupEdge));
										}
										else
										{
											targetGroupEdges.Set(targetGroup, edge);
											switch (loopType)
											{
											case -1:
											case 1:
											case 2:
											{
												IGraphNetwork network = nodeInfo.GetNetwork(targetSide);
												targetPort = network.ProjectPoint(network.NextSlotY(), 0.0);
												break;
											}
											case -3:
											case -2:
											case 3:
											{
												IGraphNetwork network = nodeInfo.GetTargetNetwork(targetSide);
												targetPort = network.ProjectPoint(network.NextSlotY(), 0.0);
												break;
											}
											case -4:
											case 0:
											case 4:
											{
												IGraphNetwork network = nodeInfo.GetLayerNetwork(targetSide);
												targetPort = network.ProjectPoint(network.NextSlotY(), 0.0);
												break;
											}
											}
											// The target slot point uses the same sourceSide tests
											// but assigns the opposite end from the source branch,
											// so for codes 0 and 4 the two slot points land on
											// different ends.
											if (!IsIncremental(edge) && (loopType == 0 || loopType == 4))
											{
												switch (sourceSide)
												{
												case 0:
													if (sourcePointAbs.X < targetPointAbs.X)
													{
														graph.SetTargetPointAbs(edge, targetPort);
													}
													else
													{
														graph.SetSourcePointAbs(edge, targetPort);
													}
													break;
												case 1:
													if (sourcePointAbs.Y < targetPointAbs.Y)
													{
														graph.SetTargetPointAbs(edge, targetPort);
													}
													else
													{
														graph.SetSourcePointAbs(edge, targetPort);
													}
													break;
												case 2:
													if (sourcePointAbs.X < targetPointAbs.X)
													{
														graph.SetSourcePointAbs(edge, targetPort);
													}
													else
													{
														graph.SetTargetPointAbs(edge, targetPort);
													}
													break;
												case 3:
													if (sourcePointAbs.Y < targetPointAbs.Y)
													{
														graph.SetSourcePointAbs(edge, targetPort);
													}
													else
													{
														graph.SetTargetPointAbs(edge, targetPort);
													}
													break;
												}
											}
											else
											{
												graph.SetTargetPointAbs(edge, targetPort);
											}
										}
									}
									// Hides the edge again if it was hidden when this iteration
									// started.
									if (!wasVisible)
									{
										graph.Hide(edge);
									}
								}
								// The calculator receives the node's sorted loop list and the edge
								// infos; it reads the distance and length values through the
								// providers added above.
								selfLoopCalculator.CalculateSelfLoops(graph, node, nodeInfo.FirstCell(), sourceConstraints, targetConstraints, borderLines, labelPlacer, gridSnapper, hints, edgeInfos);
								// Each routed loop is walked from source port through its bends to
								// target port, and every segment widens the border lines, followed
								// by boxes for its labels.
								for (ListCell edgeCell = nodeInfo.FirstCell(); edgeCell != null; edgeCell = edgeCell.Succ())
								{
									Edge edge = (Edge)edgeCell.Info;
									IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
									double thickness = thicknesses.GetDouble(edge);
									YPoint previous = graph.GetSourcePointAbs(edge);
									for (int l = 0; l < edgeLayout.PointCount(); l++)
									{
										YPoint point = edgeLayout.GetPoint(l);
										MergeSegment(borderLines, previous, point, thickness);
										previous = point;
									}
									MergeSegment(borderLines, previous, graph.GetTargetPointAbs(edge), thickness);
									AddLabelBorders(borderLines, graph, edge, layoutData);
								}
								// Only the node returns to its place; the computed bends stay
								// relative to the origin until OffsetEdgePoints adds the node
								// location.
								nodeLayout.SetLocation(X, Y);
							}
						}
					}
				}
			}
			finally
			{
				for (int k = 0; k < keys.Length; k++)
				{
					if (added[k])
					{
						graph.RemoveDataProvider(keys[k]);
					}
				}
			}
		}

		/// <summary>
		/// Diagonal segments update all four borders with sloped lines pushed out by offset;
		/// axis-parallel ones become a box that updates either top and bottom or left and right.
		/// </summary>
		private static void MergeSegment(BorderLine[] borderLines, YPoint from, YPoint to, double thickness)
		{
			if (from.X != to.X && from.Y != to.Y)
			{
				// Half the thickness stretched by the square root of two, for example a thickness
				// of 2 gives an offset of about 1.414.
				double offset = Math.Sqrt(2.0) * thickness * 0.5;
				bool ascendingX = from.X < to.X;
				double minX = ascendingX ? from.X : to.X;
				double maxX = ascendingX ? to.X : from.X;
				double startY = ascendingX ? from.Y : to.Y;
				double endY = ascendingX ? to.Y : from.Y;
				if (borderLines[0] != null)
				{
					// Which end of the x range and which y value get pushed out depends on whether
					// the line rises or falls from left to right, so the border moves outward on
					// the convex side.
					if (startY < endY)
					{
						startY -= offset;
						maxX += offset;
					}
					else
					{
						endY -= offset;
						minX -= offset;
					}
					BorderLine value = new BorderLine(minX, maxX, startY, endY);
					borderLines[0].MergeWithMin(value);
				}
				if (borderLines[2] != null)
				{
					if (startY < endY)
					{
						endY += offset;
						minX -= offset;
					}
					else
					{
						startY += offset;
						maxX += offset;
					}
					BorderLine value = new BorderLine(minX, maxX, startY, endY);
					borderLines[2].MergeWithMax(value);
				}
				// The same scheme repeated with x and y swapped, for the left (3) and right (1)
				// borders.
				bool ascendingY = from.Y < to.Y;
				double minY = ascendingY ? from.Y : to.Y;
				double maxY = (ascendingY ? to.Y : from.Y) + offset;
				double startX = ascendingY ? from.X : to.X;
				double endX = ascendingY ? to.X : from.X;
				if (borderLines[3] != null)
				{
					if (startX < endX)
					{
						startX -= offset;
						maxY += offset;
					}
					else
					{
						endX -= offset;
						minY -= offset;
					}
					BorderLine value = new BorderLine(minY, maxY, startX, endX);
					borderLines[3].MergeWithMin(value);
				}
				if (borderLines[1] != null)
				{
					if (startX < endX)
					{
						endX += offset;
						minY -= offset;
					}
					else
					{
						startX += offset;
						maxY += offset;
					}
					BorderLine value = new BorderLine(minY, maxY, startX, endX);
					borderLines[1].MergeWithMax(value);
				}
				return;
			}
			// For example from (0,0) to (10,0) with thickness 2 the box is left -1, right 11, top
			// -1, bottom 1; being wider than tall, it updates only the top and bottom borders.
			double halfThickness = thickness * 0.5;
			double left = Math.Min(from.X, to.X) - halfThickness;
			double right = Math.Max(from.X, to.X) + halfThickness;
			double top = Math.Min(from.Y, to.Y) - halfThickness;
			double bottom = Math.Max(from.Y, to.Y) + halfThickness;
			// A tie, such as a zero-length segment whose box is thickness by thickness, goes to
			// the left and right borders.
			if (right - left > bottom - top)
			{
				if (borderLines[0] != null)
				{
					borderLines[0].SetMinValue(left, right, top);
				}
				if (borderLines[2] != null)
				{
					borderLines[2].SetMaxValue(left, right, bottom);
				}
				return;
			}
			if (borderLines[3] != null)
			{
				borderLines[3].SetMinValue(top, bottom, left);
			}
			if (borderLines[1] != null)
			{
				borderLines[1].SetMaxValue(top, bottom, right);
			}
		}

		/// <summary>
		/// Each label of the loop is attached to one segment of the path, and the box it would
		/// occupy is added to the border lines.
		/// </summary>
		private void AddLabelBorders(BorderLine[] borderLines, LayoutGraph graph, Edge edge, ILayoutDataProvider layoutData)
		{
			YPointPath path = graph.GetPath(edge);
			LabelLayoutData[] labels = labelPlacer.GetEdgeLabelsFiltered(graph, edge, false);
			if (labels != null)
			{
				for (int i = 0; i < labels.Length; i++)
				{
					LabelLayoutData labelLayoutData = labels[i];
					PreferredPlacementDescriptor descriptor = labelLayoutData.PreferredPlacementDescriptor;
					// This result decides whether horizontal or vertical segments are searched for
					// the label.
					bool horizontal = labelPlacer.IsSelfLoopRouteValid(edge, path, layoutData);
					// Labels neither at the source nor at the center are searched from the target
					// end backwards; the others from the source end forwards.
					if (!descriptor.IsAtSource && !descriptor.IsAtCenter)
					{
						IPointCursor pointCursor = path.Points();
						pointCursor.ToLast();
						pointCursor.Prev();
						YPoint next = pointCursor.Point;
						pointCursor.Prev();
						int index = 1;
						// The segment at each port is never tried: a path of 5 segments gives
						// count 4 and tests three inner segments, 3 segments test only the middle
						// one, and 2 segments test none, in which case the label adds nothing.
						int count = path.LineSegmentCount - 1;
						while (index < count)
						{
							YPoint point = pointCursor.Point;
							if ((horizontal && LineSegment.IsHorizontalSegment(point, next)) || (!horizontal && LineSegment.IsVerticalSegment(point, next)))
							{
								LineSegment segment = new LineSegment(point, next);
								AddLabelBounds(borderLines, labelLayoutData, descriptor, segment);
								break;
							}
							next = point;
							index++;
							pointCursor.Prev();
						}
					}
					else
					{
						IPointCursor pointCursor = path.Points();
						pointCursor.Next();
						YPoint previous = pointCursor.Point;
						pointCursor.Next();
						int index = 1;
						int count = path.LineSegmentCount - 1;
						while (index < count)
						{
							YPoint point = pointCursor.Point;
							if ((horizontal && LineSegment.IsHorizontalSegment(previous, point)) || (!horizontal && LineSegment.IsVerticalSegment(previous, point)))
							{
								LineSegment segment = new LineSegment(previous, point);
								AddLabelBounds(borderLines, labelLayoutData, descriptor, segment);
								break;
							}
							previous = point;
							index++;
							pointCursor.Next();
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the label box against one segment: centered across it for on-edge labels,
		/// otherwise beside it at the given distance, with the segment length as the box length.
		/// </summary>
		private static void AddLabelBounds(BorderLine[] borderLines, LabelLayoutData labelLayoutData, PreferredPlacementDescriptor descriptor, LineSegment segment)
		{
			if (segment == null)
			{
				return;
			}
			YPoint firstEndPoint = segment.FirstEndPoint;
			YPoint secondEndPoint = segment.SecondEndPoint;
			bool ascendingX = firstEndPoint.X < secondEndPoint.X;
			bool ascendingY = firstEndPoint.Y < secondEndPoint.Y;
			if (descriptor.IsOnEdge)
			{
				if (segment.IsHorizontal)
				{
					double height = labelLayoutData.Height;
					// The box starts at the smaller-x end, for example a segment from (30,10) to
					// (10,10) with height 8 gives a box at (10,6) of size 20 by 8.
					double length = Math.Abs(segment.DeltaX);
					if (ascendingX)
					{
						AddRectangle(borderLines, firstEndPoint.X, firstEndPoint.Y - height * 0.5, length, height);
						return;
					}
					AddRectangle(borderLines, secondEndPoint.X, secondEndPoint.Y - height * 0.5, length, height);
					return;
				}
				else
				{
					double width = labelLayoutData.Width;
					double length = Math.Abs(segment.DeltaY);
					if (ascendingY)
					{
						AddRectangle(borderLines, firstEndPoint.X - width * 0.5, firstEndPoint.Y, width, length);
						return;
					}
					AddRectangle(borderLines, secondEndPoint.X - width * 0.5, secondEndPoint.Y, width, length);
					return;
				}
			}
			else
			{
				// A negative distance to the edge is treated as 0.
				double distance = Math.Max(0.0, descriptor.DistanceToEdge);
				if (segment.IsHorizontal)
				{
					double height = labelLayoutData.Height + distance;
					double length = Math.Abs(segment.DeltaX);
					// The side follows the travel direction: left of a segment running toward
					// larger x puts the box above it (smaller y), left of one running toward
					// smaller x puts it below.
					if (descriptor.IsLeftOfEdge)
					{
						if (ascendingX)
						{
							AddRectangle(borderLines, firstEndPoint.X, firstEndPoint.Y - height, length, height);
							return;
						}
						AddRectangle(borderLines, secondEndPoint.X, secondEndPoint.Y, length, height);
						return;
					}
					else
					{
						if (ascendingX)
						{
							AddRectangle(borderLines, firstEndPoint.X, firstEndPoint.Y, length, height);
							return;
						}
						AddRectangle(borderLines, secondEndPoint.X, secondEndPoint.Y - height, length, height);
						return;
					}
				}
				else
				{
					double length = Math.Abs(segment.DeltaY);
					double width = labelLayoutData.Width + distance;
					// A vertical segment whose label is neither left nor right of the edge adds no
					// box.
					if (descriptor.IsLeftOfEdge)
					{
						if (ascendingY)
						{
							AddRectangle(borderLines, firstEndPoint.X, firstEndPoint.Y, width, length);
							return;
						}
						AddRectangle(borderLines, secondEndPoint.X - width, secondEndPoint.Y, width, length);
						return;
					}
					else if (descriptor.IsRightOfEdge)
					{
						if (ascendingY)
						{
							AddRectangle(borderLines, firstEndPoint.X - width, firstEndPoint.Y, width, length);
							return;
						}
						AddRectangle(borderLines, secondEndPoint.X, secondEndPoint.Y, width, length);
					}
				}
			}
		}

		/// <summary>
		/// Pushes each side of the rectangle into the matching border: top edge into 0, right into
		/// 1, bottom into 2 and left into 3.
		/// </summary>
		private static void AddRectangle(BorderLine[] borderLines, double x, double y, double width, double height)
		{
			if (borderLines[0] != null)
			{
				borderLines[0].SetMinValue(x, x + width, y);
			}
			if (borderLines[1] != null)
			{
				borderLines[1].SetMaxValue(y, y + height, x + width);
			}
			if (borderLines[2] != null)
			{
				borderLines[2].SetMaxValue(x, x + width, y + height);
			}
			if (borderLines[3] != null)
			{
				borderLines[3].SetMinValue(y, y + height, x);
			}
		}

		/// <summary>
		/// Adds the current location of the loop's node to every bend of each visible stashed loop;
		/// ports are left as they are, and calling this twice shifts the bends twice.
		/// </summary>
		public virtual void OffsetEdgePoints(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutData)
		{
			for (ListCell cell = selfLoops.FirstCell; cell != null; cell = cell.Succ())
			{
				Edge edge = (Edge)cell.Info;
				if (graph.Contains(edge))
				{
					IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
					INodeLayout nodeLayout = graph.GetNodeLayout(edge.Source);
					double X = nodeLayout.X;
					double Y = nodeLayout.Y;
					for (int i = 0; i < edgeLayout.PointCount(); i++)
					{
						YPoint point = edgeLayout.GetPoint(i);
						edgeLayout.SetPoint(i, point.X + X, point.Y + Y);
					}
				}
			}
		}

		/// <summary>
		/// Uses the explicit source constraint, otherwise the best port candidate; when neither
		/// exists or it allows any side, the side is chosen from the target's side and the strength
		/// is kept from the source constraint.
		/// </summary>
		private PortConstraint DetermineSourcePortConstraint(LayoutGraph graph, ILayoutDataProvider layoutData, Edge edge)
		{
			IEdgeData edgeData = layoutData.GetEdgeData(edge);
			// ChoosePortCandidate may also move the source port when the chosen candidate is
			// fixed, so this lookup can change the graph.
			PortConstraint portConstraint = edgeData.SourcePortConstraint != null ? edgeData.SourcePortConstraint : ChoosePortCandidate(edge, edgeData, graph, true);
			if (portConstraint == null || portConstraint.AtAnySide)
			{
				bool strong = portConstraint != null && portConstraint.Strong;
				// The mapping keeps both ends apart: target free or North gives West, target West
				// gives South, South gives West and East gives South, so with both ends free the
				// source gets West and the target North.
				PortConstraint otherConstraint = edgeData.TargetPortConstraint != null ? edgeData.TargetPortConstraint : ChoosePortCandidate(edge, edgeData, graph, false);
				if (otherConstraint == null || otherConstraint.AtAnySide)
				{
					return PortConstraint.Create(PortSide.West, strong);
				}
				if (otherConstraint.AtNorth)
				{
					return PortConstraint.Create(PortSide.West, strong);
				}
				if (otherConstraint.AtWest)
				{
					return PortConstraint.Create(PortSide.South, strong);
				}
				if (otherConstraint.AtSouth)
				{
					return PortConstraint.Create(PortSide.West, strong);
				}
				if (otherConstraint.AtEast)
				{
					return PortConstraint.Create(PortSide.South, strong);
				}
				return portConstraint;
			}
			return portConstraint;
		}

		/// <summary>
		/// Sets a temporary constraint only for an end that has no constraint or allows any side;
		/// the side comes from the geometry via DeterminePortSide and the strength is kept.
		/// </summary>
		private void AssignTemporaryPortConstraint(LayoutGraph graph, ILayoutDataProvider layoutData, Edge edge, IItemFactory itemFactory, bool source)
		{
			IEdgeData edgeData = layoutData.GetEdgeData(edge);
			PortConstraint portConstraint = source ? (edgeData.SourcePortConstraint != null ? edgeData.SourcePortConstraint : ChoosePortCandidate(edge, edgeData, graph, true)) : (edgeData.TargetPortConstraint != null ? edgeData.TargetPortConstraint : ChoosePortCandidate(edge, edgeData, graph, false));
			if (portConstraint == null || portConstraint.AtAnySide)
			{
				PortSide side = DeterminePortSide(edge, graph, source);
				if (itemFactory != null)
				{
					itemFactory.SetTemporaryPortConstraint(edge, source, PortConstraint.Create(side, portConstraint != null && portConstraint.Strong));
				}
			}
		}

		/// <summary>
		/// Picks the cheapest candidate; on equal cost a non-fixed one replaces a fixed one,
		/// otherwise the earlier one stays, so costs A fixed 1, B free 1, C free 2 choose B.
		/// </summary>
		internal virtual PortConstraint ChoosePortCandidate(Edge edge, IEdgeData edgeData, LayoutGraph graph, bool source)
		{
			ICollection<object> candidates = source ? edgeData.SourcePortCandidates : edgeData.TargetPortCandidates;
			if (candidates != null && !CollectionExtensions.IsEmptyCollection(candidates))
			{
				PortCandidate best = null;
				IToggleable iterator = CollectionExtensions.AsIterator(candidates);
				while (iterator.IsEnabled())
				{
					PortCandidate candidate = (PortCandidate)iterator.GetValue();
					if (best == null || candidate.Cost < best.Cost || (candidate.Cost == best.Cost && !candidate.Fixed && best.Fixed))
					{
						best = candidate;
					}
				}
				LayoutOrientation layoutOrientation = (LayoutOrientation)orientation;
				// A fixed candidate also moves the matching port to its offset for the current
				// layout orientation.
				if (best.Fixed)
				{
					double xOffset = best.GetXOffsetForLayoutOrientation(layoutOrientation);
					double yOffset = best.GetYOffsetForLayoutOrientation(layoutOrientation);
					if (source)
					{
						graph.SetSourcePointRel(edge, new YPoint(xOffset, yOffset));
					}
					else
					{
						graph.SetTargetPointRel(edge, new YPoint(xOffset, yOffset));
					}
				}
				// Returns null when there are no candidates, which callers treat like a free end.
				return best.ToPortConstraintForLayoutOrientation(layoutOrientation);
			}
			return null;
		}

		/// <summary>
		/// Mirror of DetermineSourcePortConstraint: source free gives North, North gives East, West
		/// gives North, South gives East and East gives North, so a free target never shares the
		/// source's side.
		/// </summary>
		private PortConstraint DetermineTargetPortConstraint(LayoutGraph graph, ILayoutDataProvider layoutData, Edge edge)
		{
			IEdgeData edgeData = layoutData.GetEdgeData(edge);
			PortConstraint portConstraint = edgeData.TargetPortConstraint != null ? edgeData.TargetPortConstraint : ChoosePortCandidate(edge, edgeData, graph, false);
			if (portConstraint == null || portConstraint.AtAnySide)
			{
				bool strong = portConstraint != null && portConstraint.Strong;
				PortConstraint otherConstraint = edgeData.SourcePortConstraint != null ? edgeData.SourcePortConstraint : ChoosePortCandidate(edge, edgeData, graph, true);
				if (otherConstraint == null || otherConstraint.AtAnySide)
				{
					return PortConstraint.Create(PortSide.North, strong);
				}
				if (otherConstraint.AtNorth)
				{
					return PortConstraint.Create(PortSide.East, strong);
				}
				if (otherConstraint.AtWest)
				{
					return PortConstraint.Create(PortSide.North, strong);
				}
				if (otherConstraint.AtSouth)
				{
					return PortConstraint.Create(PortSide.East, strong);
				}
				if (otherConstraint.AtEast)
				{
					return PortConstraint.Create(PortSide.North, strong);
				}
				return portConstraint;
			}
			return portConstraint;
		}

		/// <summary>
		/// With routeFromScratch every loop counts as incremental; otherwise only a loop whose hint
		/// exists and is not the DefaultHint object, compared by reference.
		/// </summary>
		internal static bool HasIncrementalHint(Edge edge, bool routeFromScratch, IDataProvider hints)
		{
			if (routeFromScratch)
			{
				return true;
			}
			return hints != null && hints.Get(edge) != null && hints.Get(edge) != (object)zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.IncrementalHint.DefaultHint;
		}

		/// <summary>
		/// Throws ArgumentException when no info was computed for the edge, including before the
		/// first CalculateEdgeInfos call.
		/// </summary>
		private SelfLoopCalculator.SelfLoopEdgeInfo GetEdgeInfo(Edge edge)
		{
			SelfLoopCalculator.SelfLoopEdgeInfo info = edgeInfos != null ? (SelfLoopCalculator.SelfLoopEdgeInfo)edgeInfos.Get(edge) : null;
			if (info == null)
			{
				throw new ArgumentException("No EdgeInfo available for this edge");
			}
			return info;
		}

		internal virtual bool IsIncremental(Edge edge)
		{
			return GetEdgeInfo(edge).Flipped;
		}

		internal virtual int GetLoopType(Edge edge)
		{
			return GetEdgeInfo(edge).Code;
		}

		/// <summary>
		/// Returns the side indices set in CalculateEdgeInfos; PortSideComparer does its modulo-4
		/// arithmetic on these values.
		/// </summary>
		internal virtual int GetPortSide(Edge edge, bool source)
		{
			if (!source)
			{
				return GetEdgeInfo(edge).TargetSide;
			}
			return GetEdgeInfo(edge).SourceSide;
		}

		internal virtual PortConstraint GetSourcePortConstraint(Edge edge)
		{
			return GetEdgeInfo(edge).SourceConstraint;
		}

		internal virtual PortConstraint GetTargetPortConstraint(Edge edge)
		{
			return GetEdgeInfo(edge).TargetConstraint;
		}

		/// <summary>
		/// Finds where the path crosses the inflated bounds of the loop's node, or falls back to
		/// the port point, then tests North, South, West and East in that order, so a corner point
		/// resolves to North or South.
		/// </summary>
		private static PortSide DeterminePortSide(Edge edge, LayoutGraph graph, bool source)
		{
			YRectangle bounds = InflateRectangle(GetGroupBounds(edge.Source, graph));
			YPoint point = FindBoundsIntersection(edge, bounds, graph, source);
			if (point == null)
			{
				point = (source ? graph.GetSourcePointAbs(edge) : graph.GetTargetPointAbs(edge));
			}
			double x = point.X;
			double y = point.Y;
			// For example with bounds (0,0,40,20), inflated to (-0.1,-0.1,40.2,20.2), the point
			// (40.1,5) fails the North, South and West tests and matches East because 40.1 -
			// (-0.1) - 40.2 is 0.
			if (Math.Abs(y - bounds.Y) <= Epsilon)
			{
				return PortSide.North;
			}
			if (Math.Abs(y - bounds.Y - bounds.Height) <= Epsilon)
			{
				return PortSide.South;
			}
			if (Math.Abs(x - bounds.X) <= Epsilon)
			{
				return PortSide.West;
			}
			if (Math.Abs(x - bounds.X - bounds.Width) <= Epsilon)
			{
				return PortSide.East;
			}
			// A point near no side gives North for a target and West for a source, the same
			// defaults DetermineSourcePortConstraint and DetermineTargetPortConstraint use for
			// free ends.
			if (!source)
			{
				return PortSide.North;
			}
			return PortSide.West;
		}

		/// <summary>
		/// Grows the rectangle by Epsilon on every side; the 0.2 added to width and height is twice
		/// Epsilon.
		/// </summary>
		internal static YRectangle InflateRectangle(YRectangle rectangle)
		{
			YPoint location = rectangle.Location;
			return new YRectangle(location.X - Epsilon, location.Y - Epsilon, rectangle.Width + 0.2, rectangle.Height + 0.2);
		}

		/// <summary>
		/// Walks the path from the source forwards or from the target backwards and returns the
		/// first point where a segment meets the bounds, checking top, right, bottom and left in
		/// that order; returns null for a path whose Length is below 2 or with no crossing.
		/// </summary>
		private static YPoint FindBoundsIntersection(Edge edge, YRectangle bounds, LayoutGraph graph, bool source)
		{
			YPointPath path = GetEdgePath(edge, graph);
			if (path.Length() < 2)
			{
				return null;
			}
			IPointCursor pointCursor = path.Points();
			if (!source)
			{
				pointCursor.ToLast();
			}
			YPoint point = pointCursor.Point;
			Advance(pointCursor, source);
			while (pointCursor.Ok)
			{
				YPoint start = point;
				double x = start.X;
				double y = start.Y;
				YPoint end = pointCursor.Point;
				double x2 = end.X;
				double y2 = end.Y;
				if (LineSegment.BoxIntersectsSegment(bounds, x, y, x2, y2))
				{
					double left = bounds.X;
					double top = bounds.Y;
					double right = left + bounds.Width;
					double bottom = top + bounds.Height;
					YPoint intersection = IntersectSegments(x, y, x2, y2, left, top, right, top, false);
					if (intersection != null)
					{
						return intersection;
					}
					intersection = IntersectSegments(x, y, x2, y2, right, top, right, bottom, true);
					if (intersection != null)
					{
						return intersection;
					}
					intersection = IntersectSegments(x, y, x2, y2, right, bottom, left, bottom, false);
					if (intersection != null)
					{
						return intersection;
					}
					intersection = IntersectSegments(x, y, x2, y2, left, bottom, left, top, true);
					if (intersection != null)
					{
						return intersection;
					}
				}
				point = end;
				Advance(pointCursor, source);
			}
			return null;
		}

		private static void Advance(ICursor cursor, bool forward)
		{
			if (forward)
			{
				cursor.Next();
			}
			else
			{
				cursor.Prev();
			}
		}

		/// <summary>
		/// An alternative path from the graph's provider wins when it has a value for this edge.
		/// </summary>
		internal static YPointPath GetEdgePath(Edge edge, LayoutGraph graph)
		{
			IDataProvider dataProvider = graph.GetDataProvider(HierarchicLayout.AlternativeEdgePathDpKey);
			if (dataProvider != null && dataProvider.Get(edge) != null)
			{
				return (YPointPath)dataProvider.Get(edge);
			}
			return graph.GetPath(edge);
		}

		/// <summary>
		/// Alternative group bounds from the graph's provider win over the node's own bounding box
		/// when present.
		/// </summary>
		internal static YRectangle GetGroupBounds(Node node, LayoutGraph graph)
		{
			IDataProvider dataProvider = graph.GetDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey);
			if (dataProvider != null && dataProvider.Get(node) != null)
			{
				return (YRectangle)dataProvider.Get(node);
			}
			return graph.GetBoundingBox(node);
		}

		/// <summary>
		/// Geom gives the crossing of the two infinite lines; the point is kept only if it falls
		/// within the segment's span and the side's span, each widened by 1e-8.
		/// </summary>
		private static YPoint IntersectSegments(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4, bool verticalSide)
		{
			YPoint intersection = Geom.CalcIntersection(x1, y1, x2, y2, x3, y3, x4, y4);
			if (intersection == null)
			{
				return null;
			}
			double tolerance = 1E-08;
			double x = intersection.X;
			double maxX = x + tolerance;
			double minX = x - tolerance;
			double y = intersection.Y;
			double maxY = y + tolerance;
			double minY = y - tolerance;
			// For a vertical side the x test places the point on a non-vertical path segment and
			// the y test places it on the side; the horizontal case swaps the roles of x and y.
			if (verticalSide)
			{
				if (x1 < x2)
				{
					if (maxX < x1 || x2 < minX)
					{
						return null;
					}
				}
				else if (maxX < x2 || x1 < minX)
				{
					return null;
				}
				if (y3 < y4)
				{
					if (maxY < y3 || y4 < minY)
					{
						return null;
					}
				}
				else if (maxY < y4 || y3 < minY)
				{
					return null;
				}
				return intersection;
			}
			if (y1 < y2)
			{
				if (maxY < y1 || y2 < minY)
				{
					return null;
				}
			}
			else if (maxY < y2 || y1 < minY)
			{
				return null;
			}
			if (x3 < x4)
			{
				if (maxX < x3 || x4 < minX)
				{
					return null;
				}
			}
			else if (maxX < x4 || x3 < minX)
			{
				return null;
			}
			return intersection;
		}

		/// <summary>
		/// Write-only; the value is read by the providers and passed to SelfLoopCalculator when
		/// LayoutSelfLoops runs.
		/// </summary>
		public virtual double DefaultFirstSegmentLength
		{
			set
			{
				defaultFirstSegmentLength = value;
			}
		}

		public virtual double DefaultDistance
		{
			get
			{
				return defaultDistance;
			}
			set
			{
				defaultDistance = value;
			}
		}

		/// <summary>
		/// For incremental loops, or every loop with routeFromScratch, free ends get weak temporary
		/// constraints along the edge direction: a positive directedness gives source South and
		/// target North, a negative one the reverse.
		/// </summary>
		internal virtual void AssignPortConstraints(ILayoutDataProvider layoutData, HierarchicItemFactory itemFactory, LayoutGraph graph)
		{
			PortConstraint southConstraint = PortConstraint.Create(PortSide.South, false);
			PortConstraint northConstraint = PortConstraint.Create(PortSide.North, false);
			IDataProvider directedness = graph.GetDataProvider(HierarchicLayout.EdgeDirectednessDpKey);
			IDataProvider hints = graph.GetDataProvider(HierarchicLayout.IncrementalHintsDpKey);
			IEdgeCursor edgeCursor = selfLoops.Edges();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				bool incremental = HasIncrementalHint(edge, routeFromScratch, hints);
				// With no directedness provider every loop counts as directed forward (1.0); a
				// directedness of exactly 0 leaves the loop's constraints untouched.
				double direction = directedness == null ? 1.0 : directedness.GetDouble(edge);
				if (incremental && direction != 0.0)
				{
					IEdgeData edgeData = layoutData.GetEdgeData(edge);
					if (edgeData.SourcePortConstraint == null || edgeData.SourcePortConstraint.AtAnySide)
					{
						itemFactory.SetTemporaryPortConstraint(edge, true, (direction > 0.0) ? southConstraint : northConstraint);
					}
					if (edgeData.TargetPortConstraint == null || edgeData.TargetPortConstraint.AtAnySide)
					{
						itemFactory.SetTemporaryPortConstraint(edge, false, (direction > 0.0) ? northConstraint : southConstraint);
					}
				}
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// Hides visible stashed loops whose node the folder-node provider marks; without that
		/// provider nothing changes.
		/// </summary>
		internal virtual void HideFolderEdges(LayoutGraph graph)
		{
			IDataProvider dataProvider = graph.GetDataProvider(HierarchicLayout.FolderNodesDpKey);
			if (dataProvider != null)
			{
				IEdgeCursor edgeCursor = selfLoops.Edges();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					if (graph.Contains(edge) && dataProvider.GetBool(edge.Source))
					{
						graph.Hide(edge);
					}
					edgeCursor.Next();
				}
			}
		}

		/// <summary>
		/// Reverses HideFolderEdges, unhiding stashed loops of marked nodes that are currently
		/// hidden.
		/// </summary>
		internal virtual void RestoreFolderEdges(LayoutGraph graph)
		{
			IDataProvider dataProvider = graph.GetDataProvider(HierarchicLayout.FolderNodesDpKey);
			if (dataProvider != null)
			{
				IEdgeCursor edgeCursor = selfLoops.Edges();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					if (!graph.Contains(edge) && dataProvider.GetBool(edge.Source))
					{
						graph.Unhide(edge);
					}
					edgeCursor.Next();
				}
			}
		}

		/// <summary>
		/// Must be set before CalculateEdgeInfos for the incremental flags to reflect it;
		/// LayoutSelfLoops also passes it to SelfLoopCalculator.
		/// </summary>
		internal virtual void SetRouteFromScratch(bool routeFromScratch)
		{
			this.routeFromScratch = routeFromScratch;
		}
	}
