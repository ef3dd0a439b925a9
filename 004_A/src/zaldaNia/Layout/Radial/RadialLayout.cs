/*
 * Computes a radial layout. A hierarchic layout run through a slot-recording sequencer assigns
 * nodes and long-edge crossing points to circles. Those slots then become a tree of sectors, whose
 * angles and circle radii are refined in alternating passes. ApplyLayoutCore owns the run: it
 * hides port group and sub-component providers, enlarges nodes by halos and labels, picks center
 * nodes and points edges outward from them, runs the hierarchic layout and places everything on
 * circles. It then undoes the edge reversals, size changes and provider swaps in turn. Edge
 * bundling, enabled when at least two edges are marked bundled, publishes a bundle parent per node
 * for a final RadialEdgeBundler pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Hierarchic;
using BFSLayerer = zaldaNia.Layout.Hierarchic.BFSLayerer;
using Graph = zaldaNia.Algorithms.Graph;
using Geom = zaldaNia.Algorithms.Geometry.Geom;
using YDimension = zaldaNia.Algorithms.Geometry.YDimension;
using YPoint = zaldaNia.Algorithms.Geometry.YPoint;
using YRectangle = zaldaNia.Algorithms.Geometry.YRectangle;

namespace zaldaNia.Layout.Radial
{
	/// <summary>
	///		The RadialLayout produces a radial layout of a graph.
	///		The nodes are placed on concentric circles around the center nodes and
	///		each parent node reserves a sector for its child nodes.
	/// <para>
	///		Since RadialLayout is a <see cref="MultiStageLayout"/>, special preprocessing
	///		stages may be enabled as desired.
	///	</para>
	/// </summary>
	/// <seealso cref="MinimumNodeToNodeDistance"/>
	/// <seealso cref="LayerSpacing"/>
	/// <seealso cref="MaximumChildSectorAngle"/>
	public class RadialLayout : MultiStageLayout
	{
		/// <summary>
		/// Shared by the radius snapping, the Newton iteration in ComputeMinimumRadius and
		/// DistributeEdgePoints, where it is also the width of the sliver that marks an edge point
		/// as placed.
		/// </summary>
		internal const double Tolerance = 0.0001;
		/// <summary>
		/// One full turn in radians; the root sector, angle normalisation and the fallback in
		/// ComputeMinimumRadius are expressed against it.
		/// </summary>
		private const double FullCircle = 2 * System.Math.PI;

		/// <summary>
		/// RouteEdges counts this down per edge and checks the abort handler each time the
		/// countdown passes zero, so long routings stay cancellable without a check on every edge.
		/// </summary>
		private const int AbortCheckInterval = 50;

		/// <summary>
		///	The data provider key for publishing the <seealso cref="RadialLayout.NodeInfo"/> of each node.
		/// </summary>
		public static readonly NodeDpKey<RadialLayout.NodeInfo> NodeInfoDpKey = new NodeDpKey<RadialLayout.NodeInfo>(typeof(RadialLayout), "NodeInfoDpKey");

		/// <summary>
		/// Added to every node diagonal in GetNodeDiameter, so it widens the angle each node claims
		/// on its circle.
		/// </summary>
		private double minimumNodeToNodeDistance = 10;
		/// <summary>
		/// Radii are rounded up to multiples of this in SnapToLayerSpacing, and it is also a lower
		/// bound on the distance between neighbouring circles; zero turns the rounding off.
		/// </summary>
		private double layerSpacing = 25;
		/// <summary>
		/// Lower bound on the radius difference between neighbouring circles, combined in
		/// ComputeRadii with layerSpacing and the layer extents.
		/// </summary>
		private double minimumLayerDistance = 100;
		/// <summary>
		/// In degrees and converted to radians where used; ComputeSectors derives each parent's
		/// minimum child sector from it and ComputeMinimumRadius bounds how far the next circle
		/// moves out.
		/// </summary>
		private double maximumChildSectorAngle = 180;
		private sbyte centerNodesPolicy = (sbyte)CenterNodesPolicy.WeightedCentrality;
		private sbyte layeringStrategy = (sbyte)LayeringStrategy.Bfs;
		/// <summary>
		/// GetEdgeRouter switches on this raw value to pick from edgeRouters.
		/// </summary>
		private sbyte edgeRoutingStrategy = (sbyte)EdgeRoutingStrategy.Arc;
		/// <summary>
		/// Number of ComputeSectors/ComputeRadii rounds after the first radius pass in
		/// PlaceOnCircles; each round feeds new sector widths back into the radii.
		/// </summary>
		private int iterationCount = 2;
		/// <summary>
		/// Passed as BendSpacing to bend-angle routers in RouteEdges.
		/// </summary>
		private double controlPointSpacing = 25;
		/// <summary>
		/// Passed as MinimalBendAngle to bend-angle routers in RouteEdges; the setter keeps it in
		/// 0..90 degrees.
		/// </summary>
		private double minimumBendAngle = 5;
		/// <summary>
		/// Extra gap between the extents of neighbouring circles in ComputeRadii, and the base of
		/// the angular spacing between edge points in DistributeEdgePoints, which uses
		/// defaultSpacing / (2 * radius).
		/// </summary>
		private double defaultSpacing = 50;


		/// <summary>
		/// Installed as the hierarchic layout's from-scratch sequencer; after
		/// hierarchicLayout.ApplyLayout its Slots hold the ordered content of every circle, which
		/// PlaceOnCircles consumes and ApplyLayoutCore clears at the end.
		/// </summary>
		private SlotAssigningSequencer sequencer;
		/// <summary>
		/// Read only by DetermineCenter and only under the Custom policy.
		/// </summary>
		private object centerNodesDpKey;
		/// <summary>
		/// Picked by position in GetEdgeRouter, so the order set in the constructor matters.
		/// </summary>
		private IItemFilter[] edgeRouters;
		/// <summary>
		/// Forwarded as ApplyBendRules to bend-angle routers in RouteEdges.
		/// </summary>
		private bool avoidNodeEdgeOverlaps;
		/// <summary>
		/// Supplies the layering, the order within each layer and the provisional coordinates that
		/// LinkToParents compares distances in.
		/// </summary>
		private HierarchicLayout hierarchicLayout;
		/// <summary>
		/// Created only for non-BFS layering in ConfigureCenterNodes and disposed and cleared at
		/// the end of ApplyLayoutCore.
		/// </summary>
		private ILayerConstraintFactory layerConstraintFactory;
		/// <summary>
		/// When true, EnlargeNodes grows each node by its label boxes and RestoreNodeSizes undoes
		/// it.
		/// </summary>
		private bool considerNodeLabels;
		private EdgeBundling edgeBundling;
		/// <summary>
		/// Connected-component index per node, filled by DetermineCenter and compared in
		/// AssignBundleParents so bundle parents stay in the child's component; when custom centers
		/// are found it stays as created.
		/// </summary>
		private INodeMap componentMap;
		/// <summary>
		/// Created in AssignBundleParents, published under bundleParentsDataKey, and disposed at
		/// the end of ApplyLayoutCore.
		/// </summary>
		private INodeMap bundleParentMap;
		internal static readonly object bundleParentsDataKey = "y.layout.radial.bundles.PARENTS_DPKEY";
		/// <summary>
		/// Set at the start of each ApplyLayoutCore run and read by AssignCoordinates and the
		/// cleanup at the end of the run.
		/// </summary>
		private bool bundlingEnabled;

		/// <summary>
		///	Creates an instance of RadialLayout.
		/// </summary>
		public RadialLayout()
		{
			// Custom centers default to the nodes marked true in the affected-nodes provider.
			centerNodesDpKey = LayoutKeys.AffectedNodesDpKey;

			edgeBundling = new EdgeBundling();

			// Group nodes are hidden during layout and the component stage is off; DetermineCenter
			// instead picks one center per connected component.
			HideGroupsStageEnabled = true;
			ComponentLayoutEnabled = false;

			hierarchicLayout = new HierarchicLayout();
			// Only layers, order and provisional coordinates of the hierarchic result are used;
			// circle radii are computed separately.
			hierarchicLayout.MinimumLayerDistance = 150;
			// The wrapper is built around the hierarchic layout's current sequencer and put in its
			// place, so every hierarchic run records slots.
			sequencer = new SlotAssigningSequencer(hierarchicLayout.FromScratchSequencer);
			hierarchicLayout.FromScratchSequencer = sequencer;

			// Index 3 (built with 1.0) serves same-circle edges and index 4 all others when
			// GetEdgeRouter falls back to choosing by circle.
			edgeRouters = new IItemFilter[] { new EmptyListProvider(), new BendFilter(), new UniformBendPlacer(), new ArcSpacingLayout(1.0), new ArcSpacingLayout() };
		}

		/// <summary>
		///	Places the nodes on concentric circles around the center nodes
		///	and routes the edges.
		/// </summary>
		/// <remarks>
		///	The circles are determined by a layering that starts at the center nodes.
		///	Each parent node reserves a sector for its child nodes on the next circle.
		/// </remarks>
		public override void ApplyLayoutCore(LayoutGraph graph)
		{
			// An empty graph returns before any provider is touched, so nothing needs restoring.
			if (graph.Empty)
			{
				return;
			}

			// temporarily remove the port group data providers
			IDataProvider sourcegroupid_dp = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
			// Port groups are kept out of the hierarchic run; each provider is put back at the end
			// only if one was present.
			graph.RemoveDataProvider(PortConstraintKeys.SourceGroupIdDpKey);

			IDataProvider targetgroupid_dp = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
			graph.RemoveDataProvider(PortConstraintKeys.TargetGroupIdDpKey);

			// Bundling needs at least two bundled edges.
			bundlingEnabled = CountBundledEdges(graph, edgeBundling) > 1;

			// A fresh map per run; DetermineCenter fills it when it searches for centers.
			componentMap = Maps.CreateHashedNodeMap();

			IDataProvider compatibleBundlesDp = null;
			IDataProvider affectedEdgesDp = null;

			if (bundlingEnabled)
			{
				// The caller's provider under this key is kept for the end of the run, while
				// RadialEdgeBundler meanwhile finds this layout's EdgeBundling through a constant
				// provider.
				affectedEdgesDp = graph.GetDataProvider(RadialEdgeBundler.EdgeBundlingDpKey);
				graph.AddDataProvider(RadialEdgeBundler.EdgeBundlingDpKey, DataProviders.CreateConstantDataProvider(EdgeBundling));
				if (ParallelEdgeRouterEnabled && ParallelEdgeRouter is ParallelEdgeRouter)
				{
					// The caller's affected-edges provider is kept and replaced by
					// MarkUnbundledEdges so the parallel edge router works on unbundled edges; the
					// original is restored at the end.
					compatibleBundlesDp = graph.GetDataProvider(zaldaNia.Layout.ParallelEdgeRouter.AffectedEdgesDpKey);
					MarkUnbundledEdges(graph, compatibleBundlesDp);
				}
			}

			//enlarge the nodes by their halos and labels
			INodeMap oldsize_temp = graph.CreateNodeMap();
			// Nodes are enlarged before layering so halos and labels count toward spacing; old
			// sizes stay in oldsize_temp until RestoreNodeSizes.
			EnlargeNodes(graph, oldsize_temp);

			EdgeList reversed_edges = null;

			var centers = DetermineCenter(graph);
			if (!centers.IsEmpty())
			{
				// Centers are fixed as the first layer (BFS core nodes or top constraints), and
				// edges are turned outward so layering grows away from them.
				ConfigureCenterNodes(graph, centers);
				reversed_edges = ReverseEdgesTowardsCenter(graph, centers);
			}

			// apply layering to graph
			hierarchicLayout.FromScratchLayeringStrategy = (zaldaNia.Layout.Hierarchic.LayeringStrategy)LayeringStrategy;

			//remove the sub component configuration to prevent the hierarchic layout from interacting with the components
			IDataProvider oldDataProvider = graph.GetDataProvider(HierarchicLayout.SubComponentIdDpKey);
			// The layering strategy set above is a direct cast of the radial enum, so both enums
			// must share numeric values; sub-component ids are hidden from the hierarchic run and
			// restored right after it.
			if(oldDataProvider != null) 
				graph.RemoveDataProvider(HierarchicLayout.SubComponentIdDpKey);

			// This run fills sequencer.Slots, the input of PlaceOnCircles.
			hierarchicLayout.ApplyLayout(graph);

			//restore the old sub component configuration
			if(oldDataProvider != null)
				graph.AddDataProvider(HierarchicLayout.SubComponentIdDpKey, oldDataProvider);

			// Edges are routed here too, while reversed edges still point outward.
			PlaceOnCircles(graph, sequencer.Slots);

			// Each edge turned outward earlier is turned back, its bend list reversed first so the
			// route computed for the outward direction still runs from source to target.
			if (reversed_edges != null)
			{
				while (!reversed_edges.IsEmpty())
				{
					Edge edge = reversed_edges.PopEdge();
					LayoutGraphUtilities.ReverseEdgeLayout(graph.GetLayout(edge));
					graph.ReverseEdge(edge);
				}
			}

			// remove core node marker in bfs case
			if (LayeringStrategy == LayeringStrategy.Bfs)
			{
				// Drops the core-node provider that ConfigureCenterNodes added for BFS layering.
				graph.RemoveDataProvider(BFSLayerer.CoreNodesDpKey);
			}

			if (layerConstraintFactory != null)
			{
				layerConstraintFactory.Dispose();
				layerConstraintFactory = null;
			}

			// Slots refer to this run's tree nodes, so they are dropped before the next run.
			sequencer.ClearSlots();

			// Sizes are restored around the new centers, so nodes keep their placed positions.
			RestoreNodeSizes(graph, oldsize_temp);
			graph.DisposeNodeMap(oldsize_temp);

			if (bundlingEnabled)
			{
				// Only bundled edges stay visible while RadialEdgeBundler runs; it reads the
				// bundle parents AssignBundleParents published, which are released right after.
				IDataProvider bundleDescriptors = graph.GetDataProvider(EdgeBundling.EdgeBundleDescriptorDpKey);
				LayoutGraphHider hider = new LayoutGraphHider(graph);
				IEdgeCursor edges = graph.GetEdgeCursor();
				while (edges.Ok)
				{
					Edge edge = edges.Edge;
					if (!GetBundleDescriptor(edge, bundleDescriptors).Bundled)
					{
						hider.Hide(edge);
					}
					edges.Next();
				}
				new RadialEdgeBundler().ApplyLayout(graph);

				hider.UnhideAll();
				graph.DisposeNodeMap(bundleParentMap);
				graph.RemoveDataProvider(bundleParentsDataKey);
			}

			// Put back the port group providers removed at the start.
			if (sourcegroupid_dp != null)
			{
				graph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, sourcegroupid_dp);
			}
			if (targetgroupid_dp != null)
			{
				graph.AddDataProvider(PortConstraintKeys.TargetGroupIdDpKey, targetgroupid_dp);
			}
			// Removes the temporary providers under the same conditions that added them.
			if (bundlingEnabled)
			{
				graph.RemoveDataProvider(RadialEdgeBundler.EdgeBundlingDpKey);
				if (ParallelEdgeRouterEnabled && ParallelEdgeRouter is ParallelEdgeRouter)
				{
					graph.RemoveDataProvider(zaldaNia.Layout.ParallelEdgeRouter.AffectedEdgesDpKey);
				}
			}
			// Providers the caller had under these keys are put back last, after the temporary
			// ones are gone.
			if (affectedEdgesDp != null)
			{
				graph.AddDataProvider(RadialEdgeBundler.EdgeBundlingDpKey, affectedEdgesDp);
			}
			if (compatibleBundlesDp != null)
			{
				graph.AddDataProvider(zaldaNia.Layout.ParallelEdgeRouter.AffectedEdgesDpKey, compatibleBundlesDp);
			}
		}

		/// <summary>
		/// Falls back to the layout's default descriptor when no provider or no entry exists for
		/// the edge.
		/// </summary>
		private EdgeBundleDescriptor GetBundleDescriptor(Edge edge, IDataProvider bundleDescriptors)
		{
			if (bundleDescriptors != null && bundleDescriptors.Get(edge) != null)
			{
				return (EdgeBundleDescriptor)bundleDescriptors.Get(edge);
			}
			return EdgeBundling.DefaultBundleDescriptor;
		}

		/// <summary>
		/// Builds the map the parallel edge router sees: each edge whose descriptor is not bundled
		/// gets an entry, copying the caller's affected flag when a provider existed and true
		/// otherwise; bundled edges get no entry.
		/// </summary>
		private void MarkUnbundledEdges(LayoutGraph graph, IDataProvider affectedEdges)
		{
			bool hasAffectedEdges = affectedEdges != null;
			IDataProvider bundleDescriptors = graph.GetDataProvider(EdgeBundling.EdgeBundleDescriptorDpKey);
			EdgeBundleDescriptor defaultDescriptor = edgeBundling.DefaultBundleDescriptor;
			IEdgeMap affectedBundledEdgesDp = Maps.CreateHashedEdgeMap();
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				EdgeBundleDescriptor edgeBundleDescriptor = defaultDescriptor;
				if (bundleDescriptors != null)
				{
					object descriptor = bundleDescriptors.Get(edge);
					if (descriptor != null)
					{
						edgeBundleDescriptor = (EdgeBundleDescriptor)descriptor;
					}
				}
				if (!edgeBundleDescriptor.Bundled)
				{
					if (hasAffectedEdges)
					{
						affectedBundledEdgesDp.SetBool(edge, affectedEdges.GetBool(edge));
					}
					else
					{
						affectedBundledEdgesDp.SetBool(edge, true);
					}
				}
				edgeCursor.Next();
			}
			graph.AddDataProvider(zaldaNia.Layout.ParallelEdgeRouter.AffectedEdgesDpKey, affectedBundledEdgesDp);
		}

		/// <summary>
		/// EnlargeNodes and RestoreNodeSizes both ask this, so the restore runs exactly when the
		/// enlargement did as long as the label setting and halos do not change in between.
		/// </summary>
		private bool NeedsResizing(LayoutGraph graph)
		{
			return considerNodeLabels || NodeHalo.HasHalos(graph);
		}

		private void EnlargeNodes(LayoutGraph graph, INodeMap oldSizes)
		{
			if (NeedsResizing(graph))
			{
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					// Starts from the halo box and grows it by each label's bounding box when
					// labels count.
					YRectangle bBox = NodeHalo.GetHaloBox(graph, node);
					if (considerNodeLabels)
					{
						IEnumerator enumerator = graph.GetNodeLabelLayout(node).GetEnumerator();
						while (enumerator.MoveNext())
						{
							bBox = Union(bBox, ((INodeLabelLayout)enumerator.Current).BoundingBox);
						}
					}
					// The original size is stored before resizing; RestoreNodeSizes reads it back.
					oldSizes.Set(node, graph.GetSize(node));
					ResizeToBox(node, bBox, graph);
					nodeCursor.Next();
				}
			}
		}

		private static void ResizeToBox(Node node, YRectangle box, LayoutGraph graph)
		{
			YPoint center = graph.GetCenter(node);
			// The box may be off-center, so each half-extent is the larger distance from the
			// center to either side, rounded up: center x 10 with box x 0, width 30 gives max(10,
			// 20) = 20, width 40. The center is set back so the node does not move.
			double halfWidth = Math.Ceiling(Math.Max(center.X - box.X, box.X + box.Width - center.X));
			double halfHeight = Math.Ceiling(Math.Max(center.Y - box.Y, box.Y + box.Height - center.Y));
			graph.SetSize(node, 2 * halfWidth, 2 * halfHeight);
			graph.SetCenter(node, center);
		}

		private void RestoreNodeSizes(LayoutGraph graph, INodeMap oldSizes)
		{
			if (NeedsResizing(graph))
			{
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					YPoint center = graph.GetCenter(node);
					graph.SetSize(node, (YDimension)oldSizes.Get(node));
					graph.SetCenter(node, center);
					nodeCursor.Next();
				}
			}
		}

		/// <summary>
		/// Null-tolerant: returns the other rectangle when one is null, and null when both are.
		/// </summary>
		private YRectangle Union(YRectangle first, YRectangle second)
		{
			YRectangle result;
			if (first != null && second != null)
			{
				double minX = Math.Min(first.X, second.X);
				double maxX = Math.Max(first.X + first.Width, second.X + second.Width);
				double minY = Math.Min(first.Y, second.Y);
				double maxY = Math.Max(first.Y + first.Height, second.Y + second.Height);
				result = new YRectangle(minX, minY, maxX - minX, maxY - minY);
			}
			else if (first != null)
			{
				result = first;
			}
			else
			{
				result = second;
			}
			return result;
		}

		/// <summary>
		/// Calculates the node(s) which shall represent the center(s) of the layout.
		/// </summary>
		/// <param name="graph">The graph for which the layout shall be calculated.</param>
		internal virtual NodeList DetermineCenter(LayoutGraph graph)
		{
			var centers = new NodeList();

			// Custom policy uses every node marked true; with no provider or no marked node it
			// falls through to the automatic search below.
			if (centerNodesPolicy == (sbyte)CenterNodesPolicy.Custom)
			{
				IDataProvider centerMarks = graph.GetDataProvider(CenterNodesDpKey);
				if (centerMarks != null)
				{
					INodeCursor nodeCursor = graph.GetNodeCursor();
					while (nodeCursor.Ok)
					{
						if (centerMarks.GetBool(nodeCursor.Node))
						{
							centers.Add(nodeCursor.Node);
						}
						nodeCursor.Next();
					}
				}
				if (!centers.IsEmpty())
				{
					return centers;
				}
			}

			// One center per connected component, each searched with the other components hidden,
			// so every component gets its own root.
			int connectedComponents = GraphConnectivity.ConnectedComponents(graph, componentMap);
			if (connectedComponents > 1)
			{
				GraphPartitionManager graphPartitionManager = new GraphPartitionManager(graph, componentMap);
				for (int i = 0; i < connectedComponents; i++)
				{
					graphPartitionManager.DisplayPartition(i);
					centers.Add(FindCenterNode(graph));
				}
				graphPartitionManager.UnhideAll();
			}
			else
			{
				centers.Add(FindCenterNode(graph));
			}
			return centers;
		}

		private Node FindCenterNode(LayoutGraph graph)
		{
			// The tree routines need a tree, so all non-tree edges of a uniform spanning tree are
			// hidden first and unhidden in the finally block even if the root search throws.
			EdgeList spanningTree = SpanningTrees.Uniform(graph);
			EdgeList nonTreeEdges = new EdgeList(graph.GetEdgeCursor());
			nonTreeEdges.RemoveAll(spanningTree);
			IEdgeCursor hideCursor = nonTreeEdges.Edges();
			while (hideCursor.Ok)
			{
				graph.Hide(hideCursor.Edge);
				hideCursor.Next();
			}
			Node center;
			try
			{
				// Directed takes the tree root, Centrality the center root; any other value,
				// including Custom with no marked node, uses the weighted center.
				switch (centerNodesPolicy)
				{
					case (sbyte)CenterNodesPolicy.Directed:
						center = Trees.GetRoot(graph);
						break;

					case (sbyte)CenterNodesPolicy.Centrality:
						center = Trees.GetCenterRoot(graph);
						break;

					default:
						center = Trees.GetWeightedCenterNode(graph, null);
						break;
				}
			}
			finally
			{
				IEdgeCursor edgeCursor = nonTreeEdges.Edges();
				while (edgeCursor.Ok)
				{
					graph.Unhide(edgeCursor.Edge);
					edgeCursor.Next();
				}
			}
			return center;
		}

		private void ConfigureCenterNodes(LayoutGraph graph, IList<object> centerNodes)
		{
			// BFS layering starts from the core node set; the provider answers by list lookup.
			if (LayeringStrategy == LayeringStrategy.Bfs)
			{
				graph.AddDataProvider(BFSLayerer.CoreNodesDpKey, new NodeSetDataProvider(centerNodes));
			}
			else
			{
				// Other layerings get layer constraints: centers on top, every other node below
				// the first center. Constraints refer to node ids, so without a node id provider
				// none are added.
				layerConstraintFactory = hierarchicLayout.CreateLayerConstraintFactory(graph);
				IDataProvider nodeIds = graph.GetDataProvider(LayoutKeys.NodeIdDpKey);

				if (nodeIds != null)
				{
					object firstCenterId = null;
					HashSet centerIds = new HashSet(centerNodes.Count);

					foreach (object centerNode in centerNodes)
					{
						object centerId = nodeIds.Get(centerNode);
						if (centerId != null)
						{
							if (firstCenterId == null)
							{
								firstCenterId = centerId;
							}
							// Centers without an id are skipped; firstCenterId is the first
							// non-null one.
							centerIds.TryAdd(centerId);
						}
					}
					INodeCursor nodeCursor = graph.GetNodeCursor();
					while (nodeCursor.Ok)
					{
						Node node = nodeCursor.Node;
						object nodeId = nodeIds.Get(node);
						if (centerIds.Contains(nodeId))
						{
							layerConstraintFactory.AddPlaceNodeAtTopConstraint(nodeId);
						}
						else
						{
							layerConstraintFactory.AddPlaceNodeBelowConstraint(nodeId, firstCenterId);
						}
						nodeCursor.Next();
					}
				}
			}
		}

		/// <summary>
		/// BFS distances from the centers set the direction: an edge whose target is nearer the
		/// centers than its source is reversed, so every edge across distances points outward,
		/// while edges within one distance keep theirs. Reversal runs after the scan, and the list
		/// is returned so ApplyLayoutCore can undo it.
		/// </summary>
		private static EdgeList ReverseEdgesTowardsCenter(Graph graph, NodeList centers)
		{
			EdgeList reversedEdges = new zaldaNia.Algorithms.EdgeList();
			INodeMap layerMap = graph.CreateNodeMap();
			zaldaNia.Algorithms.Bfs.GetLayers(graph, centers, layerMap);
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				if (layerMap.GetInt(edge.Target) < layerMap.GetInt(edge.Source))
				{
					reversedEdges.Push(edge);
				}
				edgeCursor.Next();
			}
			IEdgeCursor reverseCursor = reversedEdges.Edges();
			while (reverseCursor.Ok)
			{
				graph.ReverseEdge(reverseCursor.Edge);
				reverseCursor.Next();
			}
			graph.DisposeNodeMap(layerMap);
			return reversedEdges;
		}

		private void PlaceOnCircles(LayoutGraph graph, LayerSlot[] layers)
		{
			INodeMap nodeInfos = graph.CreateNodeMap();
			IEdgeMap edgeInfos = graph.CreateEdgeMap();
			// The first ComputeRadii works from extents alone; each following
			// ComputeSectors/ComputeRadii pair widens radii where the new sectors are too tight,
			// iterationCount times, before coordinates are fixed.
			BuildTree(graph, layers, nodeInfos, edgeInfos);
			ComputeRadii(layers);
			for (int i = 0; i < iterationCount; i++)
			{
				ComputeSectors(layers);
				ComputeRadii(layers);
			}
			AssignCoordinates(graph, layers, nodeInfos, edgeInfos);
			graph.DisposeEdgeMap(edgeInfos);
			graph.DisposeNodeMap(nodeInfos);
		}

		private void AssignBundleParents(LayoutGraph graph, LayerSlot[] layers, INodeMap nodeInfos)
		{
			if (bundlingEnabled)
			{
				// Groups node tree nodes by circle index in a sorted map, so the first and last
				// keys are the innermost and outermost circles.
				RedBlackTreeMap nodesByLayer = new RedBlackTreeMap();
				for (int i = 0; i < layers.Length; i++)
				{
					for (ListCell listCell = layers[i].GetFirstCell(); listCell != null; listCell = listCell.Succ())
					{
						RadialTreeNode treeNode = (RadialTreeNode)listCell.Info;
						if (treeNode is NodeTreeNode)
						{
							Node node = ((NodeTreeNode)treeNode).GetNode();
							int layerIndex = ((NodeTreeNode)nodeInfos.Get(node)).nodeIndex;
							int? key = new int?(layerIndex);
							if (nodesByLayer[key] == null)
							{
								nodesByLayer[key] = new NodeList();
							}
							((NodeList)nodesByLayer[key]).Add(node);
						}
					}
				}
				int firstLayer = ((int?)CollectionExtensions.ToArray<object>(nodesByLayer.Keys)[0]).Value;
				int lastLayer = ((int?)CollectionExtensions.ToArray<object>(nodesByLayer.Keys)[nodesByLayer.Keys.Count - 1]).Value;
				bundleParentMap = graph.CreateNodeMap();
				// For each pair of neighbouring circles, an outer child takes as bundle parent the
				// nearest inner node of its component whose center plus width is at least the
				// child's. Distance uses placed centers, so this runs after PlaceNode, and every
				// circle between first and last must hold a node since the lists are read
				// unchecked.
				for (int j = firstLayer; j < lastLayer; j++)
				{
					NodeList layerNodes = (NodeList)nodesByLayer[j];
					for (int k = 0; k < layerNodes.Count; k++)
					{
						Node parent = (Node)layerNodes[k];
						NodeTreeNode parentInfo = (NodeTreeNode)nodeInfos.Get(parent);
						double parentCenter = parentInfo.GetCenter();
						double parentWidth = parentInfo.width;
						int nextLayer = j + 1;
						NodeList nextLayerNodes = (NodeList)nodesByLayer[nextLayer];
						for (int l = 0; l < nextLayerNodes.Count; l++)
						{
							Node child = (Node)nextLayerNodes[l];
							NodeTreeNode childInfo = (NodeTreeNode)nodeInfos.Get(child);
							double childCenter = childInfo.GetCenter();
							double childWidth = childInfo.width;
							Node currentParent = (Node)bundleParentMap.Get(child);
							double currentDistance = 0.0;
							YPoint parentLocation = graph.GetCenter(parent);
							YPoint childLocation = graph.GetCenter(child);
							if (currentParent != null)
							{
								currentDistance = childLocation.DistanceTo(graph.GetCenter(currentParent));
							}
							if (childCenter + childWidth <= parentCenter + parentWidth && componentMap.GetInt(parent) == componentMap.GetInt(child) && (currentParent == null || currentDistance > childLocation.DistanceTo(parentLocation)))
							{
								bundleParentMap.Set(child, parent);
							}
						}
					}
				}
				graph.AddDataProvider(bundleParentsDataKey, bundleParentMap);
			}
		}

		private void BuildTree(LayoutGraph graph, LayerSlot[] layers, INodeMap nodeInfos, IEdgeMap edgeInfos)
		{
			// The first cell of the innermost layer is the root of the sector tree.
			RadialTreeNode root = (RadialTreeNode)layers[0].GetFirstCell().Info;
			for (int i = 0; i < layers.Length; i++)
			{
				LayerSlot layerInfo = layers[i];
				for (ListCell listCell = layerInfo.GetFirstCell(); listCell != null; listCell = listCell.Succ())
				{
					RadialTreeNode treeNode = (RadialTreeNode)listCell.Info;
					if (treeNode is NodeTreeNode)
					{
						NodeTreeNode nodeInfo = (NodeTreeNode)treeNode;
						// Each node reserves its diameter plus spacing; the layer extent is the
						// largest half of these, and ComputeRadii uses it to keep circles apart.
						nodeInfo.extent = GetNodeDiameter(graph, nodeInfo.GetNode());
						nodeInfos.Set(nodeInfo.GetNode(), nodeInfo);
						layerInfo.Extent = Math.Max(layerInfo.Extent, nodeInfo.extent / 2.0);
					}
					else if (treeNode is EdgeTreeNode)
					{
						// Edge tree nodes are the points where a long edge crosses a circle;
						// gathered per edge in layer order, so each chain runs from inner to
						// outer.
						EdgeTreeNode edgeInfo = (EdgeTreeNode)treeNode;
						YList chain = (YList)edgeInfos.Get(edgeInfo.GetEdge());
						if (chain == null)
						{
							chain = new YList();
							edgeInfos.Set(edgeInfo.GetEdge(), chain);
						}
						chain.Add(edgeInfo);
					}
				}
			}
			// Parents first, then the leftover chains as threads, then children reordered to
			// remove overlaps between neighbouring parents.
			LinkToParents(graph, layers, nodeInfos, edgeInfos, root);
			LinkUnassignedChains(graph, nodeInfos, edgeInfos);
			BalanceChildren(layers);
		}

		internal virtual double GetNodeDiameter(LayoutGraph graph, Node node)
		{
			double width = graph.GetWidth(node);
			double height = graph.GetHeight(node);
			double diameter = 1.0;
			// The diagonal bounds the node in any direction; zero-sized nodes count as 1. A 30 x
			// 40 node gives 50, plus the default 10 spacing is 60.
			if (width > 0.0 || height > 0.0)
			{
				diameter = Math.Sqrt(width * width + height * height);
			}
			return diameter + MinimumNodeToNodeDistance;
		}

		private void LinkToParents(LayoutGraph graph, LayerSlot[] layers, INodeMap nodeInfos, IEdgeMap edgeInfos, RadialTreeNode root)
		{
			for (int i = 1; i < layers.Length; i++)
			{
				for (ListCell listCell = layers[i].GetFirstCell(); listCell != null; listCell = listCell.Succ())
				{
					RadialTreeNode treeNode = (RadialTreeNode)listCell.Info;
					if (treeNode is NodeTreeNode)
					{
						NodeTreeNode nodeInfo = (NodeTreeNode)treeNode;
						Node node = nodeInfo.GetNode();
						YPoint center = graph.GetCenter(node);
						// Among neighbours on inner circles, the one nearest in the hierarchic
						// coordinates becomes the parent (squared distance is enough to compare);
						// with no such neighbour the root is the parent.
						RadialTreeNode parent = root;
						Edge parentEdge = null;
						double minDistance = double.MaxValue;
						IEdgeCursor edgeCursor = node.GetEdgeCursor();
						while (edgeCursor.Ok)
						{
							Edge edge = edgeCursor.Edge;
							Node opposite = edge.Opposite(node);
							NodeTreeNode oppositeInfo = (NodeTreeNode)nodeInfos.Get(opposite);
							if (oppositeInfo.nodeIndex < nodeInfo.nodeIndex)
							{
								YPoint oppositeCenter = graph.GetCenter(opposite);
								double dx = center.X - oppositeCenter.X;
								double dy = center.Y - oppositeCenter.Y;
								double distance = dx * dx + dy * dy;
								if (distance < minDistance)
								{
									parent = oppositeInfo;
									minDistance = distance;
									parentEdge = edge;
								}
							}
							edgeCursor.Next();
						}
						// If the parent is more than one circle inward, the parent edge's crossing
						// points are linked between them as a chain of children, innermost first,
						// so the node's sector descends through every circle in between.
						if (nodeInfo.nodeIndex - parent.nodeIndex > 1 && parentEdge != null)
						{
							YList chain = (YList)edgeInfos.Get(parentEdge);
							RadialTreeNode current = parent;
							IEnumerator enumerator = chain.GetEnumerator();
							while (enumerator.MoveNext())
							{
								EdgeTreeNode edgeInfo = (EdgeTreeNode)enumerator.Current;
								current.AddChild(edgeInfo);
								edgeInfo.parent = current;
								current = edgeInfo;
							}
							nodeInfo.parent = current;
							current.AddChild(nodeInfo);
						}
						else
						{
							nodeInfo.parent = parent;
							parent.AddChild(nodeInfo);
						}
					}
				}
			}
		}

		private void LinkUnassignedChains(LayoutGraph graph, INodeMap nodeInfos, IEdgeMap edgeInfos)
		{
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				YList chain = (YList)edgeInfos.Get(edge);
				// Chains not used as a parent link are hung off their inner endpoint as threads
				// rather than children, each point parented to the one before, and the outer
				// endpoint is threaded to the last point.
				if (chain != null && ((EdgeTreeNode)chain.First).parent == null)
				{
					NodeTreeNode sourceInfo = (NodeTreeNode)nodeInfos.Get(edge.Source);
					NodeTreeNode targetInfo = (NodeTreeNode)nodeInfos.Get(edge.Target);
					NodeTreeNode innerInfo = ((sourceInfo.nodeIndex < targetInfo.nodeIndex) ? sourceInfo : targetInfo);
					NodeTreeNode outerInfo = ((sourceInfo.nodeIndex < targetInfo.nodeIndex) ? targetInfo : sourceInfo);
					RadialTreeNode current = innerInfo;
					ListCell listCell = chain.FirstCell;
					while (listCell != null)
					{
						EdgeTreeNode edgeInfo = (EdgeTreeNode)listCell.Info;
						edgeInfo.parent = current;
						current.AddThread(edgeInfo);
						current = edgeInfo;
						listCell = listCell.Succ();
					}
					current.AddThread(outerInfo);
				}
				edgeCursor.Next();
			}
		}

		private void BalanceChildren(LayerSlot[] layers)
		{
			((RadialTreeNode)layers[0].GetFirstCell().Info).SortChildren();
			// Root children are only sorted; the other layers are walked from layer 1 outward.
			for (int i = 1; i < layers.Length; i++)
			{
				LayerSlot layerInfo = layers[i];
				ListCell previousCell = null;
				RadialTreeNode previous = null;
				int previousFirstDepth = -1;
				int previousLastDepth = -1;
				ListCell cell = layerInfo.GetFirstCell();
				// previous is the last parent met on this layer, and its children's depth range
				// [previousFirstDepth, previousLastDepth] is compared with current's.
				while (cell != null)
				{
					RadialTreeNode current = (RadialTreeNode)cell.Info;
					if (current.HasChildren())
					{
						current.SortChildren();
						ListCell nextPreviousCell = cell;
						ListCell nextCell = cell.Succ();
						if (previous != null)
						{
							int firstDepth = ((RadialTreeNode)current.children.First).depth;
							// The ranges overlap when previous's last child lies deeper than
							// current's first, so the two child lists interleave on the next
							// circle.
							if (previousLastDepth > firstDepth)
							{
								// nested marks current's children starting before previous's.
								bool nested = firstDepth < previousFirstDepth;
								YList overlapping = new zaldaNia.Algorithms.YList();
								int previousCount = 0;
								// Collect the overlap: previous's trailing children deeper than
								// firstDepth and current's leading children shallower than
								// previousLastDepth, then sort them by depth.
								ListCell lastChildCell = previous.children.LastCell;
								while (lastChildCell != null)
								{
									RadialTreeNode child = (RadialTreeNode)lastChildCell.Info;
									if (child.depth <= firstDepth)
									{
										break;
									}
									overlapping.AddFirst(child);
									previousCount++;
									lastChildCell = lastChildCell.Pred();
								}
								ListCell firstChildCell = current.children.FirstCell;
								while (firstChildCell != null)
								{
									RadialTreeNode child = (RadialTreeNode)firstChildCell.Info;
									if (child.depth >= previousLastDepth)
									{
										break;
									}
									overlapping.AddLast(child);
									firstChildCell = firstChildCell.Succ();
								}
								overlapping.Sort(new EdgeIndexComparer());
								// The split is chosen at one of current's overlapping children. At
								// each, remainingPrevious counts previous's children from there on
								// and currentCount current's children before it; the smallest
								// difference wins, ties going to the depth nearest middle.
								double middle = (previousLastDepth - firstDepth) / 2;
								int splitDepth = int.MaxValue;
								int bestImbalance = int.MaxValue;
								double bestDistance = double.MaxValue;
								int currentCount = 0;
								int remainingPrevious = previousCount;
								ListCell overlapCell = overlapping.FirstCell;
								while (overlapCell != null)
								{
									RadialTreeNode child = (RadialTreeNode)overlapCell.Info;
									if (child.parent == current)
									{
										int imbalance = System.Math.Abs(remainingPrevious - currentCount);
										if (imbalance < bestImbalance || (imbalance == bestImbalance && System.Math.Abs(child.depth - middle) < bestDistance))
										{
											splitDepth = child.depth;
											bestImbalance = imbalance;
											bestDistance = System.Math.Abs(child.depth - middle);
										}
										currentCount++;
									}
									else
									{
										remainingPrevious--;
									}
									overlapCell = overlapCell.Succ();
								}
								// If even the best split leaves a larger difference than current
								// has overlapping children, every overlapping child goes to
								// previous, since all their depths are at most previousLastDepth.
								if (bestImbalance > currentCount)
								{
									splitDepth = previousLastDepth + 1;
								}
								ListCell moveCell = overlapping.FirstCell;
								while (moveCell != null)
								{
									RadialTreeNode child = (RadialTreeNode)moveCell.Info;
									// Children below the split go to previous and the rest to
									// current; a losing parent that is an edge point keeps the
									// moved child as a thread.
									if (child.depth < splitDepth && child.parent != previous)
									{
										current.children.Remove(child);
										if (current is EdgeTreeNode)
										{
											current.AddThread(child);
										}
										previous.AddChild(child);
										child.parent = previous;
									}
									else if (child.depth >= splitDepth && child.parent != current)
									{
										previous.children.Remove(child);
										if (previous is EdgeTreeNode)
										{
											previous.AddThread(child);
										}
										current.AddChild(child);
										child.parent = current;
									}
									moveCell = moveCell.Succ();
								}
								// An edge point left without children stops being a parent: it and
								// any childless edge points above it become threads of their own
								// parents.
								if (previous is EdgeTreeNode)
								{
									RadialTreeNode chainNode = previous;
									RadialTreeNode chainParent = previous.parent;
									while (!chainNode.HasChildren() && chainNode is EdgeTreeNode)
									{
										chainParent.children.Remove(chainNode);
										chainParent.AddThread(chainNode);
										chainNode = chainParent;
										chainParent = chainParent.parent;
									}
								}
								if (current is EdgeTreeNode)
								{
									RadialTreeNode chainNode = current;
									RadialTreeNode chainParent = current.parent;
									while (!chainNode.HasChildren() && chainNode is EdgeTreeNode)
									{
										chainParent.children.Remove(chainNode);
										chainParent.AddThread(chainNode);
										chainNode = chainParent;
										chainParent = chainParent.parent;
									}
								}
								previous.SortChildren();
								current.SortChildren();
								// With nested ranges, the nearest earlier parent on this layer
								// becomes previous, and the walk resumes at old previous's cell if
								// it still has children, else at current's, so overlaps created
								// further back are checked.
								if (nested)
								{
									ListCell parentCell = null;
									ListCell predecessorCell = previousCell.Pred();
									while (predecessorCell != null)
									{
										if (((RadialTreeNode)predecessorCell.Info).HasChildren())
										{
											parentCell = predecessorCell;
											break;
										}
										predecessorCell = predecessorCell.Pred();
									}
									if (parentCell != null)
									{
										nextPreviousCell = parentCell;
										if (previous.HasChildren())
										{
											nextCell = previousCell;
										}
										else
										{
											nextCell = cell;
										}
									}
									else if (!current.HasChildren())
									{
										// If current lost all its children, previous stays the
										// reference for the next parent.
										nextPreviousCell = previousCell;
									}
								}
								else if (!current.HasChildren())
								{
									// Same rule without nesting: a childless current keeps
									// previous as the reference.
									nextPreviousCell = previousCell;
								}
							}
						}
						// Otherwise the node just handled becomes previous and its child depth
						// range is reloaded.
						if (nextPreviousCell != previousCell)
						{
							previousCell = nextPreviousCell;
							previous = (RadialTreeNode)nextPreviousCell.Info;
							previousFirstDepth = ((RadialTreeNode)previous.children.First).depth;
							previousLastDepth = ((RadialTreeNode)previous.children.Last).depth;
						}
						cell = nextCell;
					}
					else
					{
						cell = cell.Succ();
					}
				}
			}
		}

		private void ComputeSectors(LayerSlot[] layers)
		{
			// Sector values are rebuilt each round; the root owns the full circle.
			ResetTreeNodes(layers);
			RadialTreeNode root = (RadialTreeNode)layers[0].GetFirstCell().Info;
			root.left = 0.0;
			root.width = FullCircle;
			root.change = FullCircle;
			// Bottom-up, outermost layer first, so every child has added its need to its parent's
			// modifier (an arc length on the child circle) before the parent is read.
			for (int i = layers.Length - 1; i > 0; i--)
			{
				double radius = layers[i].Position;
				double nextRadius = ((i < layers.Length - 1) ? layers[i + 1].Position : radius);
				double maxSectorAngle = MaximumChildSectorAngle / 180.0 * System.Math.PI;
				// minSectorAngle is the smallest sector a parent may get: 180 degrees with radius
				// 100 and next radius 200 gives pi - 2 * asin(0.5) = 2 * pi / 3, that is 120
				// degrees. On the outermost layer both radii match and it is zero.
				double minSectorAngle = maxSectorAngle - 2.0 * System.Math.Asin(radius / nextRadius * System.Math.Sin(maxSectorAngle / 2.0));
				ListCell listCell = layers[i].GetFirstCell();
				while (listCell != null)
				{
					RadialTreeNode treeNode = (RadialTreeNode)listCell.Info;
					// shift is the angle the node needs itself, extent over radius: extent 60 on
					// radius 100 needs 0.6 rad. change is the most its sector may grow to; for a
					// leaf both are equal.
					treeNode.shift = treeNode.extent / radius;
					treeNode.change = treeNode.shift;
					// A parent needs at least the angle its children's arc length takes on the
					// next circle, and may grow to at least minSectorAngle.
					if (treeNode.modifier > 0.0)
					{
						treeNode.change = System.Math.Max(minSectorAngle, treeNode.shift);
						double childAngle = treeNode.modifier / nextRadius;
						treeNode.shift = System.Math.Max(treeNode.shift, childAngle);
					}
					if (treeNode.parent != null)
					{
						// The parent collects this node's angle as arc length at this circle's
						// radius.
						treeNode.parent.modifier += layers[i].Position * treeNode.shift;
					}
					listCell = listCell.Succ();
				}
			}
			// Top-down from the root: each parent splits its sector [left, left + width] among its
			// children.
			for (int j = 0; j < layers.Length; j++)
			{
				double radius = layers[j].Position;
				double nextRadius = ((j < layers.Length - 1) ? layers[j + 1].Position : radius);
				ListCell listCell = layers[j].GetFirstCell();
				while (listCell != null)
				{
					RadialTreeNode treeNode = (RadialTreeNode)listCell.Info;
					if (treeNode.HasChildren())
					{
						// scale maps each child's shift to a width. If the usable angle (width
						// capped at change, centered by offset when wider) is at most what is
						// required, children are packed in order at shift * scale; needing 2 rad
						// with 1 rad usable halves every shift.
						double requiredAngle = treeNode.modifier / nextRadius;
						double offset = System.Math.Max(0.0, (treeNode.width - treeNode.change) / 2.0);
						double scale = System.Math.Min(treeNode.width, treeNode.change) / requiredAngle;
						double angle = treeNode.left + offset;
						if (scale <= 1.0)
						{
							ListCell childCell = treeNode.children.FirstCell;
							while (childCell != null)
							{
								RadialTreeNode child = (RadialTreeNode)childCell.Info;
								child.left = angle;
								double childWidth = child.shift * scale;
								child.width = childWidth;
								angle += childWidth;
								childCell = childCell.Succ();
							}
						}
						else
						{
							// With room to spare, children are sized largest shift first: each
							// gets shift * scale capped at its change, and after a cap the scale
							// is recomputed from the angle and arc length still left, so the rest
							// share the surplus.
							YList sortedChildren = new YList(treeNode.children);
							sortedChildren.Sort(new SectorSizeComparer());
							double remainingAngle = treeNode.width;
							double remainingLength = treeNode.modifier;
							ListCell sortedCell = sortedChildren.FirstCell;
							while (sortedCell != null)
							{
								RadialTreeNode child = (RadialTreeNode)sortedCell.Info;
								remainingLength -= child.shift * nextRadius;
								double childWidth = child.shift * scale;
								if (childWidth > child.change)
								{
									childWidth = child.change;
									remainingAngle -= childWidth;
									scale = remainingAngle * nextRadius / System.Math.Max(1, remainingLength);
								}
								else
								{
									remainingAngle -= childWidth;
								}
								child.width = childWidth;
								sortedCell = sortedCell.Succ();
							}
							// The leftover angle of the full sector is split into equal gaps
							// before and after each child, placed in child order from the sector
							// start.
							double gap = remainingAngle / (2 * treeNode.children.Count);
							double start = treeNode.left;
							ListCell orderedCell = treeNode.children.FirstCell;
							while (orderedCell != null)
							{
								RadialTreeNode child = (RadialTreeNode)orderedCell.Info;
								start += gap;
								child.left = start;
								start += gap + child.width;
								orderedCell = orderedCell.Succ();
							}
						}
					}
					listCell = listCell.Succ();
				}
			}
		}

		private void ResetTreeNodes(LayerSlot[] layers)
		{
			// Clears each tree node's sector values before a new ComputeSectors round.
			for (int i = 0; i < layers.Length; i++)
			{
				for (ListCell listCell = layers[i].GetFirstCell(); listCell != null; listCell = listCell.Succ())
				{
					((RadialTreeNode)listCell.Info).Reset();
				}
			}
		}

		private void ComputeRadii(LayerSlot[] layers)
		{
			for (int i = 0; i < layers.Length; i++)
			{
				// Radii only grow: each layer keeps its radius unless a minimum pushes it out, and
				// is then snapped.
				double radius = layers[i].Position;
				if (i > 0)
				{
					// Neighbouring circles must be at least MinimumLayerDistance and LayerSpacing
					// apart and far enough for both half-extents plus defaultSpacing; defaults
					// with extents 30 and 40 give max(100, 25, 120) = 120.
					double distance = System.Math.Max(MinimumLayerDistance, LayerSpacing);
					distance = System.Math.Max(distance, layers[i - 1].Extent + layers[i].Extent + defaultSpacing);
					radius = System.Math.Max(radius, layers[i - 1].Position + distance);
				}
				radius = SnapToLayerSpacing(radius);
				layers[i].Position = radius;
				if (i < layers.Length - 1)
				{
					// The candidate for the next circle starts at the next spacing multiple above
					// this one and grows to fit each parent's children.
					double nextRadius = SnapToLayerSpacing(radius + Tolerance);
					ListCell listCell = layers[i].GetFirstCell();
					while (listCell != null)
					{
						RadialTreeNode treeNode = (RadialTreeNode)listCell.Info;
						if (treeNode.HasChildren())
						{
							double childExtents = 0.0;
							ListCell childCell = treeNode.children.FirstCell;
							while (childCell != null)
							{
								RadialTreeNode child = (RadialTreeNode)childCell.Info;
								childExtents += child.extent;
								if (child.width > 0.0)
								{
									// A child of angular width w and extent e needs radius at
									// least e / w to fit its sector.
									nextRadius = System.Math.Max(nextRadius, child.extent / child.width);
								}
								childCell = childCell.Succ();
							}
							// The children's total extent must also fit the maximum-sector rule
							// and, spread over the parent's sector, that sector: 180 over pi / 2
							// needs about 114.6.
							double minimumRadius = ComputeMinimumRadius(radius, childExtents);
							nextRadius = System.Math.Max(nextRadius, minimumRadius);
							if (treeNode.width > 0.0)
							{
								double sectorRadius = childExtents / treeNode.width;
								nextRadius = System.Math.Max(nextRadius, sectorRadius);
							}
						}
						listCell = listCell.Succ();
					}
					// Only a candidate; the next iteration raises it by the distance rules and
					// snaps it.
					layers[i + 1].Position = nextRadius;
				}
			}
		}

		private double SnapToLayerSpacing(double radius)
		{
			double spacing = LayerSpacing;
			if (spacing > 0.0)
			{
				// Tolerance keeps exact multiples in place: with spacing 25, 100 stays 100 and 101
				// becomes 125.
				return System.Math.Ceiling(radius / spacing - Tolerance) * spacing;
			}
			return radius;
		}

		private double ComputeMinimumRadius(double radius, double childExtents)
		{
			// No children need no radius.
			if (childExtents == 0.0)
			{
				return 0.0;
			}
			// Solves with Newton steps for the angle a the children's extents span on the next
			// circle; the returned R = childExtents / a satisfies R * sin(h - a / 2) = radius *
			// sin(h), where h is half the maximum sector in radians.
			if (radius >= Tolerance && MaximumChildSectorAngle + Tolerance <= 360.0)
			{
				double halfSector = MaximumChildSectorAngle * System.Math.PI / 360.0;
				double factor = System.Math.Sin(halfSector) / childExtents;
				// Starting guess for a.
				double angle = childExtents / (radius + childExtents / (halfSector + System.Math.Sin(halfSector)));
				double lastDelta = double.MaxValue;
				for (;;)
				{
					double nextAngle = NewtonStep(radius, halfSector, factor, angle);
					double delta = System.Math.Abs(angle - nextAngle);
					// Stops when a step no longer shrinks, keeping the last angle, or once a step
					// is below Tolerance, taking the new one.
					if (delta >= lastDelta)
					{
						break;
					}
					if (delta < Tolerance)
					{
						angle = nextAngle;
						break;
					}
					lastDelta = delta;
					angle = nextAngle;
				}
				return childExtents / angle;
			}
			// A sector of about 360 degrees or a near-zero radius falls back to spreading the
			// extents around a full circle.
			return childExtents / FullCircle;
		}

		private double NewtonStep(double radius, double halfSector, double factor, double angle)
		{
			// One Newton step on f(a) = sin(h - a / 2) - radius * factor * a, whose derivative is
			// -(cos(h - a / 2) / 2 + radius * factor).
			double remaining = halfSector - angle / 2.0;
			return angle + (System.Math.Sin(remaining) - radius * factor * angle) / (System.Math.Cos(remaining) / 2.0 + factor * radius);
		}

		private void AssignCoordinates(LayoutGraph graph, LayerSlot[] layers, INodeMap nodeInfos, IEdgeMap edgeInfos)
		{
			IDataProvider nodeInfoProvider = graph.GetDataProvider(NodeInfoDpKey);
			for (int i = 0; i < layers.Length; i++)
			{
				ListCell listCell = layers[i].GetFirstCell();
				while (listCell != null)
				{
					RadialTreeNode treeNode = (RadialTreeNode)listCell.Info;
					// Nodes are placed at their sector centers; edge points still without width
					// are spread in the gap between sized neighbours, and each point placed there
					// gets a positive width, so later cells of the same run are skipped.
					if (treeNode is NodeTreeNode)
					{
						PlaceNode(graph, layers, (NodeTreeNode)treeNode, nodeInfoProvider);
					}
					else if (treeNode is EdgeTreeNode && treeNode.width == 0.0)
					{
						DistributeEdgePoints(layers, listCell);
					}
					listCell = listCell.Succ();
				}
			}
			// Bundle parents depend on final node centers, so they come after placement and before
			// routing.
			if (bundlingEnabled)
			{
				AssignBundleParents(graph, layers, nodeInfos);
			}
			RouteEdges(graph, layers, nodeInfos, edgeInfos);
		}

		private void PlaceNode(LayoutGraph graph, LayerSlot[] layers, NodeTreeNode nodeInfo, IDataProvider nodeInfoProvider)
		{
			Node v = nodeInfo.GetNode();
			double radius = layers[nodeInfo.nodeIndex].Position;
			// The layout center is the origin; the angle is the node's sector center.
			YPoint center = RadialLayout.PolarCoordinate.ToCartesian(radius, nodeInfo.GetCenter());
			graph.SetCenter(v, center);
			if (nodeInfoProvider != null)
			{
				// A writable provider gets a fresh NodeInfo; otherwise an existing NodeInfo per
				// node is updated in place, and nodes without one are skipped.
				if (nodeInfoProvider is IDataAcceptor)
				{
					RadialLayout.NodeInfo value = new RadialLayout.NodeInfo();
					value.circleIndex = nodeInfo.nodeIndex;
					value.radius = radius;
					value.centerOffset = center;
					// Sector start is reported in degrees shifted by -90 from the internal angle;
					// sector size is converted unchanged.
					value.sectorStart = Geom.ToDegrees(nodeInfo.left) - 90;
					value.sectorSize = Geom.ToDegrees(nodeInfo.width);
					((IDataAcceptor)nodeInfoProvider).Set(v, value);
					return;
				}
				RadialLayout.NodeInfo existingInfo = (RadialLayout.NodeInfo)nodeInfoProvider.Get(v);
				if (existingInfo != null)
				{
					existingInfo.circleIndex = nodeInfo.nodeIndex;
					existingInfo.radius = radius;
					existingInfo.centerOffset = center;
					existingInfo.sectorStart = Geom.ToDegrees(nodeInfo.left) - 90;
					existingInfo.sectorSize = Geom.ToDegrees(nodeInfo.width);
				}
			}
		}

		/// <summary>
		/// Places a run of consecutive edge points on one circle that have no width yet. It walks
		/// both ways from edgeCell to the nearest sized cell, counting the run in pointCount and
		/// computing each point's preferred angle; a walk stops if it comes back to edgeCell.
		/// </summary>
		private void DistributeEdgePoints(LayerSlot[] layers, ListCell edgeCell)
		{
			EdgeTreeNode edgeInfo = (EdgeTreeNode)edgeCell.Info;
			edgeInfo.ComputeAngle(layers);
			LayerSlot layer = layers[edgeInfo.nodeIndex];
			double radius = layers[edgeInfo.nodeIndex].Position;
			ListCell previousCell = null;
			ListCell nextCell = null;
			int pointCount = 1;
			ListCell listCell = layer.GetPreviousCell(edgeCell);
			while (listCell != null)
			{
				if (listCell == edgeCell)
				{
					break;
				}
				RadialTreeNode treeNode = (RadialTreeNode)listCell.Info;
				if (treeNode.width > 0.0)
				{
					previousCell = listCell;
					break;
				}
				if (treeNode is EdgeTreeNode)
				{
					((EdgeTreeNode)treeNode).ComputeAngle(layers);
				}
				pointCount++;
				listCell = layer.GetPreviousCell(listCell);
			}
			listCell = layer.GetNextCell(edgeCell);
			while (listCell != null)
			{
				if (listCell == edgeCell)
				{
					break;
				}
				RadialTreeNode treeNode = (RadialTreeNode)listCell.Info;
				if (treeNode.width > 0.0)
				{
					nextCell = listCell;
					break;
				}
				if (treeNode is EdgeTreeNode)
				{
					((EdgeTreeNode)treeNode).ComputeAngle(layers);
				}
				pointCount++;
				listCell = layer.GetNextCell(listCell);
			}
			RadialTreeNode previousNode = (RadialTreeNode)previousCell.Info;
			RadialTreeNode nextNode = (RadialTreeNode)nextCell.Info;
			// spacing is the angle of an arc of half defaultSpacing on this circle, 0.125 rad at
			// radius 200; nodes at the ends reserve half their extent, edge points one spacing.
			double spacing = defaultSpacing / (2 * radius);
			double previousHalfAngle = ((previousNode is NodeTreeNode) ? (previousNode.extent / (2 * radius)) : spacing);
			double nextHalfAngle = ((nextNode is NodeTreeNode) ? (nextNode.extent / (2 * radius)) : spacing);
			// With one sized cell on the circle, the gap is the full turn.
			double gapAngle = ((previousNode == nextNode) ? FullCircle : RadialLayout.PolarCoordinate.NormalizeAngleDelta(previousNode.GetCenter(), nextNode.GetCenter(), true));
			double startAngle;
			double endAngle;
			// If the reserved parts overlap, start and end collapse to one angle in the middle of
			// the overlap.
			if (gapAngle < previousHalfAngle + nextHalfAngle)
			{
				endAngle = (startAngle = previousNode.GetCenter() + previousHalfAngle - (previousHalfAngle + nextHalfAngle - gapAngle) / 2.0);
			}
			else
			{
				startAngle = previousNode.GetCenter() + previousHalfAngle;
				endAngle = nextNode.GetCenter() - nextHalfAngle;
			}
			double freeAngle = RadialLayout.PolarCoordinate.NormalizeAngleDelta(startAngle, endAngle, true);
			// Spacing shrinks so the pointCount - 1 steps fit in the free arc.
			if (pointCount > 1 && freeAngle < spacing * (double)(pointCount - 1))
			{
				spacing = freeAngle / (double)(pointCount - 1);
			}
			ListCell forwardCell = layer.GetNextCell(previousCell);
			ListCell backwardCell = layer.GetPreviousCell(nextCell);
			// Points are fixed from both ends inward: forwardCell walks from the start side,
			// backwardCell from the end side, and each placement moves startAngle or endAngle on
			// by spacing.
			while (pointCount > 0)
			{
				EdgeTreeNode forwardInfo = (EdgeTreeNode)forwardCell.Info;
				double forwardAngle = forwardInfo.GetAngle();
				if (freeAngle < 0.0)
				{
					freeAngle = 0.0;
					endAngle = startAngle;
				}
				if (pointCount != 1)
				{
					// margin is the slack per point. A forward point whose preferred angle lies
					// from the middle of the unused arc up to startAngle + margin keeps that
					// angle, or takes startAngle if the angle lies before it.
					double margin = System.Math.Max(0, freeAngle - (double)(pointCount - 1) * spacing) / (double)pointCount;
					double forwardLimit = RadialLayout.PolarCoordinate.NormalizeAngle(startAngle + margin);
					double halfRange = RadialLayout.PolarCoordinate.NormalizeAngleDelta(endAngle, startAngle, true) / 2.0 + Tolerance;
					double rangeMiddle = RadialLayout.PolarCoordinate.NormalizeAngle(startAngle - halfRange);
					if (RadialLayout.PolarCoordinate.IsAngleBetween(rangeMiddle, forwardAngle, forwardLimit))
					{
						double forwardPosition = (RadialLayout.PolarCoordinate.IsAngleBetween(startAngle, forwardAngle, forwardLimit) ? forwardAngle : startAngle);
						// The placed point gets a sliver of width Tolerance centered on its angle;
						// the positive width marks it as done.
						forwardInfo.left = forwardPosition - 5E-05;
						forwardInfo.width = Tolerance;
						double nextStart = RadialLayout.PolarCoordinate.NormalizeAngle(forwardPosition + spacing);
						freeAngle -= RadialLayout.PolarCoordinate.NormalizeAngleDelta(startAngle, nextStart, true);
						startAngle = nextStart;
						pointCount--;
						forwardCell = layer.GetNextCell(forwardCell);
						continue;
					}
					// Otherwise each end proposes moving its point to the nearer of its bound and
					// its limit, and the cheaper move is taken.
					double distanceToLimit = RadialLayout.PolarCoordinate.NormalizeAngleDelta(forwardLimit, forwardAngle, true);
					double distanceToStart = RadialLayout.PolarCoordinate.NormalizeAngleDelta(forwardAngle, startAngle, true);
					double forwardCost;
					double forwardTarget;
					if (distanceToLimit < distanceToStart)
					{
						forwardCost = distanceToLimit;
						forwardTarget = forwardLimit;
					}
					else
					{
						forwardCost = distanceToStart;
						forwardTarget = startAngle;
					}
					EdgeTreeNode backwardInfo = (EdgeTreeNode)backwardCell.Info;
					double backwardAngle = backwardInfo.GetAngle();
					double backwardLimit = RadialLayout.PolarCoordinate.NormalizeAngle(endAngle - margin);
					// Mirror test for the backward point; the 0.0002 widens it slightly past the
					// middle.
					if (RadialLayout.PolarCoordinate.IsAngleBetween(backwardLimit, backwardAngle, rangeMiddle + 0.0002))
					{
						double backwardPosition = (RadialLayout.PolarCoordinate.IsAngleBetween(backwardLimit, backwardAngle, endAngle) ? backwardAngle : endAngle);
						backwardInfo.left = backwardPosition - 5E-05;
						backwardInfo.width = Tolerance;
						double nextEnd = RadialLayout.PolarCoordinate.NormalizeAngle(backwardPosition - spacing);
						freeAngle -= RadialLayout.PolarCoordinate.NormalizeAngleDelta(nextEnd, endAngle, true);
						endAngle = nextEnd;
						pointCount--;
						backwardCell = layer.GetPreviousCell(backwardCell);
						continue;
					}
					double distanceFromLimit = RadialLayout.PolarCoordinate.NormalizeAngleDelta(backwardAngle, backwardLimit, true);
					double distanceFromEnd = RadialLayout.PolarCoordinate.NormalizeAngleDelta(endAngle, backwardAngle, true);
					double backwardCost;
					double backwardTarget;
					if (distanceFromLimit < distanceFromEnd)
					{
						backwardCost = distanceFromLimit;
						backwardTarget = backwardLimit;
					}
					else
					{
						backwardCost = distanceFromEnd;
						backwardTarget = endAngle;
					}
					if (forwardCost < backwardCost)
					{
						forwardInfo.left = forwardTarget - 5E-05;
						forwardInfo.width = Tolerance;
						double nextStart = RadialLayout.PolarCoordinate.NormalizeAngle(forwardTarget + spacing);
						freeAngle -= RadialLayout.PolarCoordinate.NormalizeAngleDelta(startAngle, nextStart, true);
						startAngle = nextStart;
						pointCount--;
						forwardCell = layer.GetNextCell(forwardCell);
					}
					else
					{
						backwardInfo.left = backwardTarget - 5E-05;
						backwardInfo.width = Tolerance;
						double nextEnd = RadialLayout.PolarCoordinate.NormalizeAngle(backwardTarget - spacing);
						freeAngle -= RadialLayout.PolarCoordinate.NormalizeAngleDelta(nextEnd, endAngle, true);
						endAngle = nextEnd;
						pointCount--;
						backwardCell = layer.GetPreviousCell(backwardCell);
					}
				}
				else
				{
					// The last point keeps its preferred angle when it lies between the bounds,
					// else snaps to the nearer bound.
					double position;
					if (RadialLayout.PolarCoordinate.IsAngleBetween(startAngle, forwardAngle, endAngle))
					{
						position = forwardAngle;
					}
					else if (RadialLayout.PolarCoordinate.NormalizeAngleDelta(endAngle, forwardAngle, true) < RadialLayout.PolarCoordinate.NormalizeAngleDelta(forwardAngle, startAngle, true))
					{
						position = endAngle;
					}
					else
					{
						position = startAngle;
					}
					forwardInfo.left = position - 5E-05;
					forwardInfo.width = Tolerance;
					break;
				}
			}
		}

		private void RouteEdges(LayoutGraph graph, LayerSlot[] layers, INodeMap nodeInfos, IEdgeMap edgeInfos)
		{
			AbortHandler abortHandler = zaldaNia.Algorithms.AbortHandler.GetFromGraph(graph);
			int countdown = AbortCheckInterval;
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				// Old bends are cleared; the tree-node path then runs source, crossing points,
				// target.
				LayoutGraphUtilities.ResetPath(graph, edge, true);
				// Checks the abort handler once the countdown passes zero, then restarts it.
				if (countdown-- == 0)
				{
					abortHandler.Check();
					countdown = AbortCheckInterval;
				}
				YList path = new zaldaNia.Algorithms.YList();
				NodeTreeNode sourceInfo = (NodeTreeNode)nodeInfos.Get(edge.Source);
				NodeTreeNode targetInfo = (NodeTreeNode)nodeInfos.Get(edge.Target);
				YList chain = (YList)edgeInfos.Get(edge);
				path.Add(sourceInfo);
				if (chain != null)
				{
					// Chains are stored inner to outer, so they are walked backwards when the
					// source lies on the outer circle.
					if (sourceInfo.nodeIndex < targetInfo.nodeIndex)
					{
						path.AddAll(chain);
					}
					else
					{
						ListCell listCell = chain.LastCell;
						while (listCell != null)
						{
							path.Add(listCell.Info);
							listCell = listCell.Pred();
						}
					}
				}
				path.Add(targetInfo);
				bool sameLayer = sourceInfo.nodeIndex == targetInfo.nodeIndex;
				IItemFilter router = GetEdgeRouter(sameLayer, (sbyte)EdgeRoutingStrategy);
				// Bend-angle routers take the current spacing, angle and overlap settings before
				// every edge.
				if (router is BendAngleLayoutBase)
				{
					((BendAngleLayoutBase)router).ApplyBendRules = avoidNodeEdgeOverlaps;
					((BendAngleLayoutBase)router).BendSpacing = controlPointSpacing;
					((BendAngleLayoutBase)router).MinimalBendAngle = minimumBendAngle;
				}
				// The router turns the path into bend points using the circle radii; an empty
				// result leaves the edge without bends.
				IList<object> points = router.FilterItems(path, layers);
				if (!CollectionExtensions.IsEmptyCollection<object>(points))
				{
					IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
					IEnumerator enumerator = points.GetEnumerator();
					while (enumerator.MoveNext())
					{
						YPoint yPoint = (YPoint)enumerator.Current;
						edgeLayout.AddPoint(yPoint.X, yPoint.Y);
					}
				}
				edgeCursor.Next();
			}
		}

		private IItemFilter GetEdgeRouter(bool sameLayer, sbyte strategy)
		{
			// Raw values 0 to 4 select the router at that index; any other value chooses by
			// circle, index 3 within one circle and index 4 otherwise.
			switch (strategy)
			{
				case 0:
					return edgeRouters[0];
				case 1:
					return edgeRouters[1];
				case 2:
					return edgeRouters[2];
				case 3:
					return edgeRouters[3];
				case 4:
					return edgeRouters[4];
			}
			if (sameLayer)
			{
				return edgeRouters[3];
			}
			return edgeRouters[4];
		}

		/// <summary>
		///	Gets or sets the minimum distance between two nodes.
		/// </summary>
		/// <exception cref="ArgumentException">if the given value is negative</exception>
		public virtual double MinimumNodeToNodeDistance
		{
			set
			{
				// Negative distances are rejected; zero is allowed.
				if (value < 0.0)
				{
					throw new ArgumentException("Distance may not be negative");
				}
				minimumNodeToNodeDistance = value;
			}
			get
			{
				return minimumNodeToNodeDistance;
			}
		}

		/// <summary>
		///	Gets or sets the spacing to whose multiples the radii of the circles are rounded up.
		///	</summary>
		/// <seealso cref="MinimumLayerDistance"/>
		/// <exception cref="ArgumentException">if the given value is negative</exception>
		public virtual double LayerSpacing
		{
			set
			{
				// Negative values are rejected; zero turns radius snapping off.
				if (value < 0.0)
				{
					throw new ArgumentException("Spacing value may not be negative");
				}
				layerSpacing = value;
			}
			get
			{
				return layerSpacing;
			}
		}

		/// <summary>
		///	This property defines the minimum distance of two successive layers.
		///	</summary>
		/// <seealso cref="LayerSpacing"/>
		/// <exception cref="ArgumentException">if the given value is negative</exception>
		public virtual double MinimumLayerDistance
		{
			set
			{
				// Negative values are rejected; the effective minimum in ComputeRadii also
				// includes LayerSpacing and the layer extents.
				if (value < 0.0)
				{
					throw new ArgumentException("Minimal layer distance may not be negative");
				}
				minimumLayerDistance = value;
			}
			get
			{
				return minimumLayerDistance;
			}
		}

		/// <summary>
		///	This property defines the maximal angle in degrees of the sector
		///	that holds the child nodes of a parent node.
		/// </summary>
		/// <exception cref="ArgumentException">if the given angle is negative or larger than 360 degrees.</exception>
		public virtual double MaximumChildSectorAngle
		{
			set
			{
				// Values from 0 to 360 are accepted; near 360 ComputeMinimumRadius falls back to
				// the full-circle bound.
				if (value < 0.0)
				{
					throw new ArgumentException("Child sector size may not be negative");
				}
				if (value > 360.0)
				{
					throw new ArgumentException("Child sector size must be less or equal to 360 degrees");
				}
				maximumChildSectorAngle = value;
			}
			get
			{
				return maximumChildSectorAngle;
			}
		}

		/// <summary>
		///	This property defines the minimum angle of an edge bend if nonlinear
		///	routing style is selected for edges.
		/// </summary>
		/// <exception cref="ArgumentException">if the given angle is negative or larger than 90 degrees</exception>
		public virtual double MinimumBendAngle
		{
			set
			{
				// Accepted range is 0 to 90 degrees inclusive.
				if (value < 0.0)
				{
					throw new ArgumentException("Minimum Bend Angle must be positive");
				}
				if (value > 90.0)
				{
					throw new ArgumentException("Minimum Bend Angle must be less or equal to 90 degrees");
				}
				minimumBendAngle = value;
			}
			get
			{
				return minimumBendAngle;
			}
		}

		/// <summary>
		///	Determines the policy for determining the center nodes of the
		///	layout.
		/// </summary>
		/// <remarks>
		/// <p>
		///	The default policy <see cref="Radial.CenterNodesPolicy.WeightedCentrality"/> calls
		///	<see cref="zaldaNia.Algorithms.Trees.GetWeightedCenterNode(zaldaNia.Algorithms.Graph, zaldaNia.Algorithms.INodeMap)"/>
		///	to compute the center.
		///	</p>
		/// <p>
		///	<see cref="Radial.CenterNodesPolicy.Custom"/> uses the nodes marked by the
		///	data provider registered with <see cref="CenterNodesDpKey"/>.
		///	</p>
		/// </remarks>
		/// <seealso cref="CenterNodesDpKey"/>
		/// <exception cref="ArgumentException">if the given policy is invalid</exception>
		public virtual CenterNodesPolicy CenterNodesPolicy
		{
			set
			{
				// Only raw values 0 to 3 are accepted.
				if ((sbyte)value < 0 || (sbyte)value > 3)
				{
					throw new ArgumentException("No valid center node policy");
				}
				centerNodesPolicy = (sbyte)value;
			}
			get
			{
				return (CenterNodesPolicy)centerNodesPolicy;
			}
		}

		/// <summary>
		/// Specifies the data provider key that is used to determine the
		/// center nodes for the <see cref="Radial.CenterNodesPolicy.Custom"/> policy.
		/// <p>
		///	The data provider should map a boolean value to the
		///	nodes: all nodes marked with true are used as center nodes.
		/// </p>
		/// <p>
		///	The default value is <see cref="LayoutKeys.AffectedNodesDpKey"/>
		/// </p>
		/// </summary>
		/// <seealso cref="LayoutKeys.AffectedNodesDpKey"/>
		/// <seealso cref="CenterNodesPolicy"/>
		/// <exception cref="ArgumentException">if the given key is null</exception>
		public virtual System.Object CenterNodesDpKey
		{
			set
			{
				// A null key is rejected.
				if (value == null)
				{
					throw new ArgumentException("Invalid data provider key: ");
				}
				centerNodesDpKey = value;
			}
			get
			{
				return centerNodesDpKey;
			}
		}

		/// <summary>
		/// Specifies the layering strategy that will be used to determine the circle
		/// of each node.
		/// </summary>
		/// <exception cref="ArgumentException">if the given strategy is invalid</exception>
		public virtual LayeringStrategy LayeringStrategy
		{
			set
			{
				// Only Hierarchical and Bfs are accepted; ApplyLayoutCore casts the value straight
				// to the hierarchic layering enum.
				switch (value)
				{
					case LayeringStrategy.Hierarchical:
					case LayeringStrategy.Bfs:
						layeringStrategy = (sbyte)value;
						break;

					default:
						throw new ArgumentException("Invalid layering strategy");
				}
			}
			get
			{
				return (LayeringStrategy)layeringStrategy;
			}
		}

		/// <summary>
		/// Specifies how edges shall be routed.
		/// </summary>
		/// <exception cref="ArgumentException">if strategy is not supported or invalid.</exception>
		public virtual EdgeRoutingStrategy EdgeRoutingStrategy
		{
			set
			{
				// Only Polyline and Arc are accepted.
				switch (value)
				{
					case EdgeRoutingStrategy.Polyline:
					case EdgeRoutingStrategy.Arc:
						edgeRoutingStrategy = (sbyte)value;
						break;

					default:
						throw new ArgumentException("Invalid edge routing strategy");
				}
			}
			get
			{
				return (EdgeRoutingStrategy)edgeRoutingStrategy;
			}
		}

		/// <summary>
		/// Specifies whether node labels are considered for the node sizes.
		/// </summary>
		public virtual bool ConsiderNodeLabels
		{
			set
			{
				// Takes effect in the next run through EnlargeNodes and RestoreNodeSizes.
				considerNodeLabels = value;
			}
			get
			{
				return considerNodeLabels;
			}
		}

		public override bool OrientationLayoutEnabled
		{
			set
			{
				// Only the setter is overridden; it passes the value to the base class.
				base.OrientationLayoutEnabled = value;
			}
		}

		/// <summary>
		///	Gets the edge bundling settings of this layout.
		///	</summary>
		public virtual EdgeBundling EdgeBundling
		{
			get
			{
				// The same instance serves every run, so changes to it apply to the next layout.
				return edgeBundling;
			}
		}

		private static int CountBundledEdges(LayoutGraph graph, EdgeBundling bundling)
		{
			// Without a descriptor provider all edges share the default, so the count is all or
			// none; otherwise each edge's own descriptor decides, falling back to the default for
			// edges without one.
			IDataProvider bundleDescriptors = graph.GetDataProvider(EdgeBundling.EdgeBundleDescriptorDpKey);
			int result;
			if (bundleDescriptors == null)
			{
				if (!bundling.DefaultBundleDescriptor.Bundled)
				{
					result = 0;
				}
				else
				{
					result = graph.EdgeCount;
				}
			}
			else
			{
				int count = 0;
				IEdgeCursor edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					object descriptor = bundleDescriptors.Get(edgeCursor.Edge);
					if (descriptor != null)
					{
						count = (((EdgeBundleDescriptor)descriptor).Bundled ? (count + 1) : count);
					}
					else
					{
						count = (bundling.DefaultBundleDescriptor.Bundled ? (count + 1) : count);
					}
					edgeCursor.Next();
				}
				result = count;
			}
			return result;
		}

		/// <summary>
		/// Marks BFS core nodes; GetBool answers by list membership, a linear search per query.
		/// </summary>
		private sealed class NodeSetDataProvider : DataProviderAdapter
		{
			private readonly IList<object> nodes;

			public NodeSetDataProvider(IList<object> nodes)
			{
				this.nodes = nodes;
			}

			public override bool GetBool(object dataHolder)
			{
				return this.nodes.Contains(dataHolder);
			}
		}

		/// <summary>
		/// Orders tree nodes by ascending depth; BalanceChildren sorts overlapping children with
		/// it.
		/// </summary>
		private sealed class EdgeIndexComparer : IComparer<object>
		{
			public EdgeIndexComparer()
			{
			}

			public int Compare(object edge1, object edge2)
			{
				RadialTreeNode first = (RadialTreeNode)edge1;
				RadialTreeNode second = (RadialTreeNode)edge2;
				int difference = first.depth - second.depth;
				int result;
				if (difference < 0)
				{
					result = -1;
				}
				else if (difference == 0)
				{
					result = 0;
				}
				else
				{
					result = 1;
				}
				return result;
			}
		}

		/// <summary>
		/// Orders tree nodes by descending shift, so ComputeSectors caps the most demanding
		/// children first.
		/// </summary>
		private sealed class SectorSizeComparer : IComparer<object>
		{
			public SectorSizeComparer()
			{
			}

			public int Compare(object edge1, object edge2)
			{
				RadialTreeNode first = (RadialTreeNode)edge1;
				RadialTreeNode second = (RadialTreeNode)edge2;
				double difference = first.shift - second.shift;
				int result;
				if (difference > 0.0)
				{
					result = -1;
				}
				else if (difference < 0.0)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
				return result;
			}
		}

		/// <summary>
		/// Angle helpers in radians, used with angles kept in [0, 2 * pi).
		/// </summary>
		internal class PolarCoordinate
		{
			internal double Radius;
			internal double Angle;

			internal PolarCoordinate(double radius, double angle)
			{
				this.Radius = radius;
				this.Angle = angle;
			}

			/// <summary>
			/// Signed difference forced into one direction: with positive, from 6.0 to 0.5 gives
			/// 0.5 - 6.0 + 2 * pi, about 0.78. At most one turn is added or removed, so inputs
			/// should lie within one turn of each other.
			/// </summary>
			internal static double NormalizeAngleDelta(double from, double to, bool positive)
			{
				double delta = to - from;
				if (positive && delta < 0.0)
				{
					delta += RadialLayout.FullCircle;
				}
				else if (!positive && delta > 0.0)
				{
					delta -= RadialLayout.FullCircle;
				}
				return delta;
			}

			internal virtual bool IsAngleBefore(RadialLayout.PolarCoordinate other)
			{
				return RadialLayout.PolarCoordinate.IsWithinHalfTurn(this.Angle, other.Angle);
			}

			/// <summary>
			/// True when to is at most half a turn ahead of from in increasing angle, including
			/// when the raw difference wraps below -pi.
			/// </summary>
			internal static bool IsWithinHalfTurn(double from, double to)
			{
				double delta = to - from;
				return (0.0 <= delta && delta <= 3.141592653589793) || (delta < 0.0 && delta < -3.141592653589793);
			}

			internal static bool IsBetweenPolar(RadialLayout.PolarCoordinate start, RadialLayout.PolarCoordinate value, RadialLayout.PolarCoordinate end)
			{
				return RadialLayout.PolarCoordinate.IsAngleBetween(start.Angle, value.Angle, end.Angle);
			}

			/// <summary>
			/// Tests value on the arc from start to end in increasing angle; when end &lt; start
			/// the arc wraps through zero, so start 6 and end 0.5 contain 0.2.
			/// </summary>
			internal static bool IsAngleBetween(double start, double value, double end)
			{
				return (start <= value && value <= end) || (end < start && (start < value || value < end));
			}

			/// <summary>
			/// Averages the radii and moves half the directed angular difference on from first.
			/// </summary>
			internal static RadialLayout.PolarCoordinate MidpointPolar(RadialLayout.PolarCoordinate first, RadialLayout.PolarCoordinate second, bool positive)
			{
				double radius = (first.Radius + second.Radius) / 2.0;
				double delta = RadialLayout.PolarCoordinate.NormalizeAngleDelta(first.Angle, second.Angle, positive);
				double angle = RadialLayout.PolarCoordinate.NormalizeAngle(first.Angle + delta / 2.0);
				return new RadialLayout.PolarCoordinate(radius, angle);
			}

			/// <summary>
			/// Wraps by one turn at most, so results lie in [0, 2 * pi) only for inputs from -2 *
			/// pi up to 4 * pi.
			/// </summary>
			internal static double NormalizeAngle(double angle)
			{
				if (angle < 0.0)
				{
					angle += RadialLayout.FullCircle;
				}
				else if (angle >= RadialLayout.FullCircle)
				{
					angle -= RadialLayout.FullCircle;
				}
				return angle;
			}

			/// <summary>
			/// Angle 0 lies on +y and grows toward +x.
			/// </summary>
			public static YPoint ToCartesian(double radius, double angle)
			{
				double x = Math.Sin(angle) * radius;
				double y = Math.Cos(angle) * radius;
				return new YPoint(x, y);
			}

			/// <summary>
			/// Uses Math.Atan2(y, x), so its angle is measured from +x in (-pi, pi].
			/// </summary>
			public static RadialLayout.PolarCoordinate FromCartesian(double x, double y)
			{
				double angle = Math.Atan2(y, x);
				double squaredRadius = x * x + y * y;
				return new RadialLayout.PolarCoordinate((squaredRadius > 0.0) ? Math.Sqrt(squaredRadius) : 0.0, angle);
			}
		}

		/// <summary>
		/// 	Provides the placement of a node within the radial layout.
		/// </summary>
		public class NodeInfo
		{
			/// <summary>
			/// Index of the node's circle; radii grow with it, so 0 is the innermost.
			/// </summary>
			internal int circleIndex;

			internal double radius;

			/// <summary>
			/// Node center relative to the layout center, which PlaceNode puts at the origin.
			/// </summary>
			internal YPoint centerOffset;

			/// <summary>
			/// Degrees: the internal sector start minus 90.
			/// </summary>
			internal double sectorStart;

			/// <summary>
			/// Degrees of the node's sector width.
			/// </summary>
			internal double sectorSize;

			/// <summary>
			///	Provides the circle index of the circle on which this node is located.
			/// </summary>
			public virtual int CircleIndex
			{
				get
				{
					return circleIndex;
				}
			}

			/// <summary>
			///	Provides the radius of the circle on which the node is located.
			/// </summary>
			public virtual double Radius
			{
				get
				{
					return radius;
				}
			}

			/// <summary>
			///	Provides the offset of the node center relative to the center of the layout.
			/// </summary>
			public virtual YPoint CenterOffset
			{
				get
				{
					return centerOffset;
				}
			}

			/// <summary>
			///	Provides the start angle in degrees of the sector to which this node belongs.
			/// </summary>
			public virtual double SectorStart
			{
				get
				{
					return sectorStart;
				}
			}

			/// <summary>
			///	Provides the angle span in degrees of the sector to which this node belongs.
			/// </summary>
			public virtual double SectorSize
			{
				get
				{
					return sectorSize;
				}
			}

			public NodeInfo()
			{
			}
		}
	}
}
