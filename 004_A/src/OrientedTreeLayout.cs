/*
 * Lays out the tree-shaped parts of a graph on their own and fits them into an orthogonal layout.
 * CanLayout finds the trees and records each one in a SubtreeInfo. Each tree is replaced by its
 * root plus a 1x1 connector node, joined by a connector edge. IsTreeShape then runs a TreeLayout
 * on each hidden subtree, in one orientation or in all four, and keeps each result as a
 * LabelPlacement snapshot. ApplyLayout and PrepareEdges use those snapshots: the first shapes each
 * connector edge, picks a snapshot and sets a halo the size of the subtree on the connector; the
 * second moves the subtree onto the routed connector and joins the edges. ResetGraph removes the
 * connectors and restores every data provider that was swapped in.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Orthogonal;
using zaldaNia.Layout.Tree;

internal class OrientedTreeLayout : TreeLayoutBase {
	/// <summary>
	/// Answers DirectedEdgeKey lookups while subtrees are replaced. Connector edges count as
	/// directed. Every other edge gets the answer of the provider the graph had before, or false
	/// when it had none.
	/// </summary>
	private sealed class ReversedEdgeProvider : DataProviderAdapter {
		private readonly OrientedTreeLayout layout;

		public ReversedEdgeProvider(OrientedTreeLayout layout) {
			this.layout = layout;
		}

		public override bool GetBool(object dataHolder) {
			if (layout.connectorEdges.Contains(dataHolder)) {
				return true;
			}
			return layout.originalDirectedEdges != null && layout.originalDirectedEdges.GetBool(dataHolder);
		}
	}

	/// <summary>
	/// Marks exactly one node as selected. It is installed under TreeLayout.SelectedRootDpKey so
	/// the tree layout of a subtree starts at that subtree's root.
	/// </summary>
	private sealed class SelectedNodeProvider : DataProviderAdapter {
		private readonly Node node;

		public SelectedNodeProvider(Node node) {
			this.node = node;
		}

		public override bool GetBool(object dataHolder) {
			return dataHolder == node;
		}
	}

	/// <summary>
	/// Same one-node test as SelectedNodeProvider, used by LayoutWholeTree for the root of a tree
	/// that spans the whole graph.
	/// </summary>
	private sealed class SelectedRootNodeProvider : DataProviderAdapter {
		private readonly Node root;

		public SelectedRootNodeProvider(Node root) {
			this.root = root;
		}

		public override bool GetBool(object dataHolder) {
			return dataHolder == root;
		}
	}

	/// <summary>
	/// Halo lookup installed by ApplyLayout. A halo the graph already had for the node wins.
	/// Otherwise the halo from UpdateConnectorHalo is used, and only connector nodes receive one.
	/// </summary>
	private sealed class NodeHaloProvider : DataProviderAdapter {
		private readonly OrientedTreeLayout layout;

		public NodeHaloProvider(OrientedTreeLayout layout) {
			this.layout = layout;
		}

		public override object Get(object dataHolder) {
			if (layout.originalNodeHalos != null && layout.originalNodeHalos.Get(dataHolder) != null) {
				return layout.originalNodeHalos.Get(dataHolder);
			}
			return layout.subtreeHalos.Get(dataHolder);
		}
	}

	/// <summary>
	/// Snapshot of one tree-layout result for one orientation. Node and edge layouts go into the
	/// inherited table. Label bounds are kept per node and per edge as arrays in label order, so
	/// ApplyPlacement can copy them back index by index. The maps are created on the first write,
	/// and the getters return null until then.
	/// </summary>
	private sealed class LabelPlacement : LayoutTable {
		/// <summary>
		/// Point where the subtree meets its connector. GetAnchorPoint computes it, and
		/// PrepareEdges matches it to the connector's end.
		/// </summary>
		private YPoint anchorPoint;

		private INodeMap nodeBoxes;

		private IEdgeMap edgeBoxes;

		public YPoint AnchorPoint {
			get {
				return anchorPoint;
			}
			set {
				anchorPoint = value;
			}
		}

		public void SetEdgeBoxes(Edge edge, YOrientedRectangle[] boxes) {
			if (edgeBoxes == null) {
				edgeBoxes = Maps.CreateHashedEdgeMap();
			}
			edgeBoxes.Set(edge, boxes);
		}

		public YOrientedRectangle[] GetEdgeBoxes(Edge edge) {
			if (edgeBoxes == null) {
				return null;
			}
			return (YOrientedRectangle[])edgeBoxes.Get(edge);
		}

		public void SetNodeBoxes(Node node, YOrientedRectangle[] boxes) {
			if (nodeBoxes == null) {
				nodeBoxes = Maps.CreateHashedNodeMap();
			}
			nodeBoxes.Set(node, boxes);
		}

		public YOrientedRectangle[] GetNodeBoxes(Node node) {
			if (nodeBoxes == null) {
				return null;
			}
			return (YOrientedRectangle[])nodeBoxes.Get(node);
		}
	}

	/// <summary>
	/// Bookkeeping for one detected tree. CanLayout creates it and every later phase reads it.
	/// </summary>
	private sealed class SubtreeInfo {
		/// <summary>
		/// The 1x1 node that stands in for the hidden subtree during the orthogonal layout;
		/// connectorEdge joins it to root.
		/// </summary>
		internal Node connectorNode;

		internal Edge connectorEdge;

		/// <summary>
		/// Descriptor for the connector edge. It carries the largest minimum segment lengths among
		/// the root's edges; see CanLayout.
		/// </summary>
		internal EdgeLayoutDescriptor edgeDescriptor;

		internal Node root;

		/// <summary>
		/// Nodes of the tree, left in the list after the root was popped in CanLayout.
		/// </summary>
		internal NodeList nodes;

		internal EdgeList edges;

		/// <summary>
		/// Edges returned by GetConnectedEdges for root; LayoutSubtree and ResetGraph reverse
		/// these. Null until LayoutSubtrees runs.
		/// </summary>
		internal EdgeList reversedEdges;

		/// <summary>
		/// One snapshot per orientation 0 to 3, indexed by orientation. Entries stay null for
		/// orientations never laid out.
		/// </summary>
		internal LabelPlacement[] placements;

		/// <summary>
		/// Orientation of the snapshot currently in the graph. It selects the entry read by
		/// UpdateConnectorHalo and PrepareEdges.
		/// </summary>
		internal int orientation;
	}

	private readonly bool considerNodeLabels;

	private readonly bool integratedEdgeLabeling;

	/// <summary>
	/// Gap used as both horizontal and vertical spacing by every node placer set up here.
	/// </summary>
	private readonly int nodeDistance;

	/// <summary>
	/// Orientation of the overall layout. Together with preserveOrientation it picks the mapping
	/// row in GetPlacementOrientation.
	/// </summary>
	private sbyte layoutOrientation;

	/// <summary>
	/// XORed in CreateOrientationLayout with the tree layout's own mirroring for the orientation.
	/// </summary>
	private readonly bool mirror;

	private readonly bool preserveOrientation;

	/// <summary>
	/// When set, LayoutWholeTree runs the tree layout as this layout's core layout.
	/// </summary>
	private readonly OrientationLayout orientationLayout;

	/// <summary>
	/// When set, CanLayout hands it the set of connector nodes.
	/// </summary>
	private readonly ChainContractor chainContractor;

	/// <summary>
	/// Provider found under NodeHaloDpKey before ApplyLayout replaced it. ResetGraph puts it back,
	/// or removes the key when it was null.
	/// </summary>
	private IDataProvider originalNodeHalos;

	/// <summary>
	/// Halos of connector nodes. UpdateConnectorHalo fills it and ResetGraph disposes it.
	/// </summary>
	private INodeMap subtreeHalos;

	/// <summary>
	/// Node placer provider saved by ConfigureAspectRatioPlacer. The flag below tells
	/// RestoreDataProviders to restore it, since only that style replaces the key.
	/// </summary>
	private IDataProvider originalNodePlacers;

	private bool nodePlacersReplaced;

	/// <summary>
	/// SelectedRootDpKey provider saved before each tree layout run; RestoreDataProviders puts it
	/// back.
	/// </summary>
	private IDataProvider originalSelectedRoots;

	/// <summary>
	/// Label providers, read only when node labels or integrated edge labeling are on. While null,
	/// labels of that kind are neither saved, moved nor copied.
	/// </summary>
	private IDataProvider nodeLabelLayouts;

	private IDataProvider edgeLabelLayouts;

	/// <summary>
	/// DirectedEdgeKey provider found before ReversedEdgeProvider wrapped it.
	/// </summary>
	private IDataProvider originalDirectedEdges;

	/// <summary>
	/// Connector edges, reported as directed by ReversedEdgeProvider.
	/// </summary>
	private IObjectSet connectorEdges;

	/// <summary>
	/// Key under which LayoutSubtree and LayoutWholeTree publish the placement OrientationLayout.
	/// It is set only for the length of one tree layout run.
	/// </summary>
	private static readonly GraphDpKey<OrientationLayout> preferredPlacementOrientationKey = new GraphDpKey<OrientationLayout>(typeof(OrientedTreeLayout), "PreferredPlacementOrientationDpKey");

	public OrientedTreeLayout(bool considerNodeLabels, bool integratedEdgeLabeling, int nodeDistance, sbyte layoutOrientation, bool mirror, OrientationLayout orientationLayout, ChainContractor chainContractor, bool preserveOrientation) {
		this.considerNodeLabels = considerNodeLabels;
		this.integratedEdgeLabeling = integratedEdgeLabeling;
		this.nodeDistance = nodeDistance;
		this.layoutOrientation = layoutOrientation;
		this.mirror = mirror;
		this.orientationLayout = orientationLayout;
		this.chainContractor = chainContractor;
		this.preserveOrientation = preserveOrientation;
	}

	/// <summary>
	/// Puts the graph into the state the orthogonal layout works on. Everything is unhidden, then
	/// each subtree node other than its root is hidden again, so roots and connectors stay visible.
	/// Does nothing when no subtrees were found.
	/// </summary>
	public override void PrepareLayout(LayoutGraph graph) {
		IList<object> subtrees = GetHiddenElements();
		if (subtrees != null && !CollectionExtensions.IsEmptyCollection(subtrees)) {
			GetGraphHider().UnhideAll();
			IToggleable iterator = CollectionExtensions.AsIterator(subtrees);
			while (iterator.IsEnabled()) {
				SubtreeInfo info = (SubtreeInfo)iterator.GetValue();
				INodeCursor nodes = info.nodes.Nodes();
				while (nodes.Ok) {
					Node node = nodes.Node;
					if (node != info.root) {
						GetGraphHider().Hide(node);
					}
					nodes.Next();
				}
			}
		}
	}

	/// <summary>
	/// Finds the trees and replaces each with its root plus a connector. The IsMirrored flag marks
	/// that detection has run, and a second call throws. Returns true only when PrepareTrees sets
	/// EdgesReversed; the whole graph is then laid out as one tree right here. Otherwise it returns
	/// false, whether or not subtrees were recorded.
	/// </summary>
	public override bool CanLayout(LayoutGraph graph) {
		if (IsMirrored) {
			throw new InvalidOperationException("Must not run tree detection multiple times.");
		}
		IsMirrored = true;
		// A graph smaller than MinimumGroupSize is left alone; only the flag has changed.
		if (graph.NodeCount < MinimumGroupSize) {
			return false;
		}
		ObjectArrayList trees = null;
		// When IsChainCandidate holds, no trees are prepared, so trees stays null and the method
		// returns false below.
		if (IsChainCandidate(graph.GetNodeCursor(), graph.GetDataProvider(OrthogonalLayout.EdgeDirectednessDpKey))) {
			EdgesReversed = false;
		}
		else {
			trees = PrepareTrees(graph);
			if (EdgesReversed) {
				LayoutWholeTree(graph, Trees.GetRoot(graph));
				return true;
			}
		}
		if (trees != null && !trees.IsEmpty()) {
			if (considerNodeLabels) {
				nodeLabelLayouts = graph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey);
			}
			if (integratedEdgeLabeling) {
				edgeLabelLayouts = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
			}
			// Saved so ReversedEdgeProvider can fall back to it and ResetGraph can reinstall it.
			originalDirectedEdges = graph.GetDataProvider(CompositeOrthogonalLayout.DirectedEdgeKey);
			connectorEdges = new HashSet();
			graph.AddDataProvider(CompositeOrthogonalLayout.DirectedEdgeKey, new ReversedEdgeProvider(this));
			HashSet connectorNodes = null;
			if (chainContractor != null) {
				connectorNodes = new HashSet();
			}
			IDataProvider edgeLayoutDescriptorDp = graph.GetDataProvider(OrthogonalLayout.EdgeLayoutDescriptorDpKey);
			IEdgeMap edgeWeights = EdgeWeights;
			ObjectArrayList edgeGroups = TreeLayoutBase.GroupEdgesByComponent(graph, trees);
			// Hider owned by this layout; later phases reach it through GetGraphHider.
			LayoutGraphHider hider = new LayoutGraphHider(graph);
			SetGraphHider(hider);
			ObjectArrayList subtrees = new ObjectArrayList();
			SetHiddenElements(subtrees);
			// The loop starts from a graph with everything hidden. Each pass unhides only one
			// tree's edges, so the cursors below see just that tree, and hides everything again at
			// the end.
			hider.HideAll();
			for (int i = 0; i < trees.Count; i++) {
				NodeList treeNodes = (NodeList)trees[i];
				EdgeList treeEdges = (EdgeList)edgeGroups[i];
				SubtreeInfo info = new SubtreeInfo();
				LayoutGraphHider.UnhideSubgraph(graph, treeEdges.Edges());
				// The root is taken off the tree's node list, and the rest is stored as nodes.
				info.root = treeNodes.PopNode();
				info.nodes = treeNodes;
				info.edges = treeEdges;
				subtrees.Add(info);
				// The connector stands in for the whole subtree in the orthogonal layout and is
				// joined to the root by a new edge.
				Node connector = (info.connectorNode = graph.CreateNode());
				graph.GetNodeLayout(connector).SetSize(1.0, 1.0);
				if (connectorNodes != null) {
					connectorNodes.TryAdd(connector);
				}
				info.connectorEdge = graph.CreateEdge(info.root, connector);
				connectorEdges.TryAdd(info.connectorEdge);
				double firstSegmentLength = 0.0;
				double lastSegmentLength = 0.0;
				double segmentLength = 0.0;
				// The connector edge leaves the root, so it must honor the root end of every edge
				// already at the root. For an edge whose source is the root, that end is its first
				// segment; for an incoming edge it is the last, hence the swap. Example: an
				// incoming edge with first 5 and last 8 raises firstSegmentLength to 8 and
				// lastSegmentLength to 5.
				IEdgeCursor edgeCursor = info.root.GetEdgeCursor();
				while (edgeCursor.Ok) {
					Edge edge = edgeCursor.Edge;
					EdgeLayoutDescriptor descriptor = GetEdgeLayout(edgeLayoutDescriptorDp, edge);
					if (edge.Source == info.root) {
						firstSegmentLength = Math.Max(firstSegmentLength, descriptor.MinimumFirstSegmentLength);
						lastSegmentLength = Math.Max(lastSegmentLength, descriptor.MinimumLastSegmentLength);
					}
					else {
						firstSegmentLength = Math.Max(firstSegmentLength, descriptor.MinimumLastSegmentLength);
						lastSegmentLength = Math.Max(lastSegmentLength, descriptor.MinimumFirstSegmentLength);
					}
					segmentLength = Math.Max(segmentLength, descriptor.MinimumSegmentLength);
					edgeCursor.Next();
				}
				EdgeLayoutDescriptor connectorDescriptor = DefaultEdgeLayout.CreateCopy();
				connectorDescriptor.MinimumFirstSegmentLength = firstSegmentLength;
				connectorDescriptor.MinimumLastSegmentLength = lastSegmentLength;
				connectorDescriptor.MinimumSegmentLength = segmentLength;
				info.edgeDescriptor = connectorDescriptor;
				// The weights map stores the connector's descriptor as the value for the connector
				// edge.
				if (edgeWeights != null) {
					edgeWeights.Set(info.connectorEdge, connectorDescriptor);
				}
				hider.HideAll();
			}
			// Resets visibility to roots plus connectors before the orthogonal layout sees the
			// graph.
			PrepareLayout(graph);
			if (chainContractor != null) {
				chainContractor.SetExcludedEdges(connectorNodes);
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// The connector nodes, one per subtree in the order the subtrees were recorded. Empty when
	/// there are none.
	/// </summary>
	public override ICollection<object> LayoutItems {
		get {
			if (GetHiddenElements() != null && !CollectionExtensions.IsEmptyCollection(GetHiddenElements())) {
				ObjectArrayList items = new ObjectArrayList();
				IToggleable iterator = CollectionExtensions.AsIterator(GetHiddenElements());
				while (iterator.IsEnabled()) {
					items.Add(((SubtreeInfo)iterator.GetValue()).connectorNode);
				}
				return items;
			}
			return ListUtilities.EmptyList;
		}
	}

	/// <summary>
	/// Runs detection on first use and returns true only if the whole graph was laid out as a tree.
	/// Otherwise, when subtrees exist, lays each one out now. It then returns false so the caller
	/// goes on with the orthogonal layout.
	/// </summary>
	public override bool IsTreeShape(LayoutGraph graph) {
		if (!IsMirrored && CanLayout(graph)) {
			return true;
		}
		if (GetHiddenElements() != null && !CollectionExtensions.IsEmptyCollection(GetHiddenElements())) {
			LayoutSubtrees(graph);
		}
		return false;
	}

	/// <summary>
	/// For each subtree: show only its edges, compute the tree layout in the needed orientations,
	/// store the snapshots, then restore providers and hide everything again. Providers are
	/// restored per subtree because each pass replaces the selected-root provider and may replace
	/// the node placers.
	/// </summary>
	private void LayoutSubtrees(LayoutGraph graph) {
		LayoutGraphHider hider = GetGraphHider();
		hider.HideAll();
		IToggleable iterator = CollectionExtensions.AsIterator(GetHiddenElements());
		while (iterator.IsEnabled()) {
			SubtreeInfo info = (SubtreeInfo)iterator.GetValue();
			Node root = info.root;
			LayoutGraphHider.UnhideSubgraph(graph, info.edges.Edges());
			info.reversedEdges = TreeLayoutBase.GetConnectedEdges(graph, root);
			TreeLayout treeLayout = CreateTreeLayout(graph, root, new HashSet(info.reversedEdges));
			HashMap labelLocations = null;
			if (considerNodeLabels || integratedEdgeLabeling) {
				labelLocations = SaveLabelLocations(graph);
			}
			originalSelectedRoots = graph.GetDataProvider(TreeLayout.SelectedRootDpKey);
			graph.AddDataProvider(TreeLayout.SelectedRootDpKey, new SelectedNodeProvider(root));
			// A TreeOrientation of 4 computes all four orientations, so ApplyLayout can later take
			// the one matching the direction the connector edge got. The first three calls pass
			// restoreAll, so labels and edge directions return to their starting state for the
			// next pass. The last call leaves the orientation 3 result in the graph.
			if (TreeOrientation != 4) {
				sbyte orientation = TreeOrientation;
				sbyte placementOrientation = GetPlacementOrientation(orientation);
				LayoutSubtree(graph, info, treeLayout, orientation, placementOrientation, labelLocations, false);
			}
			else {
				LayoutSubtree(graph, info, treeLayout, 0, GetPlacementOrientation(0), labelLocations, true);
				LayoutSubtree(graph, info, treeLayout, 2, GetPlacementOrientation(2), labelLocations, true);
				LayoutSubtree(graph, info, treeLayout, 1, GetPlacementOrientation(1), labelLocations, true);
				LayoutSubtree(graph, info, treeLayout, 3, GetPlacementOrientation(3), labelLocations, false);
			}
			RestoreDataProviders(graph);
			hider.HideAll();
		}
		// Same visibility reset as PrepareLayout: roots and connectors visible, other subtree
		// nodes hidden.
		hider.UnhideAll();
		IToggleable iterator2 = CollectionExtensions.AsIterator(GetHiddenElements());
		while (iterator2.IsEnabled()) {
			SubtreeInfo info2 = (SubtreeInfo)iterator2.GetValue();
			INodeCursor nodes = info2.nodes.Nodes();
			while (nodes.Ok) {
				Node node = nodes.Node;
				if (node != info2.root) {
					hider.Hide(node);
				}
				nodes.Next();
			}
		}
	}

	/// <summary>
	/// Records the position of every node label and edge label on the visible elements, keyed by
	/// the label object. LayoutSubtree uses it to put labels back after a tree layout moved them.
	/// Returns an empty map when neither label provider is set.
	/// </summary>
	private HashMap SaveLabelLocations(LayoutGraph graph) {
		HashMap locations = new HashMap();
		if (nodeLabelLayouts != null) {
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok) {
				Node node = nodeCursor.Node;
				LabelLayoutData[] labels = (LabelLayoutData[])nodeLabelLayouts.Get(node);
				if (labels != null) {
					for (int i = 0; i < labels.Length; i++) {
						LabelLayoutData label = labels[i];
						locations[label] = new YPoint(label.X, label.Y);
					}
				}
				nodeCursor.Next();
			}
		}
		if (edgeLabelLayouts != null) {
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok) {
				Edge edge = edgeCursor.Edge;
				LabelLayoutData[] labels2 = (LabelLayoutData[])edgeLabelLayouts.Get(edge);
				if (labels2 != null) {
					for (int j = 0; j < labels2.Length; j++) {
						LabelLayoutData label2 = labels2[j];
						locations[label2] = new YPoint(label2.X, label2.Y);
					}
				}
				edgeCursor.Next();
			}
		}
		return locations;
	}

	/// <summary>
	/// Runs the tree layout for one orientation and stores the result as a snapshot. The placement
	/// OrientationLayout is published under preferredPlacementOrientationKey only while ApplyLayout
	/// runs. Afterwards edge directions and labels are partly reset, depending on restoreAll.
	/// </summary>
	private void LayoutSubtree(LayoutGraph graph, SubtreeInfo info, TreeLayout treeLayout, sbyte orientation, sbyte placementOrientation, HashMap labelLocations, bool restoreAll) {
		OrientationLayout placementLayout = CreateOrientationLayout(treeLayout, orientation, placementOrientation);
		graph.AddDataProvider(preferredPlacementOrientationKey, DataProviders.CreateConstantDataProvider(placementLayout));
		treeLayout.LayoutOrientation = (LayoutOrientation)orientation;
		treeLayout.ApplyLayout(graph);
		graph.RemoveDataProvider(preferredPlacementOrientationKey);
		// After the tree layout, each listed edge is reversed together with its layout.
		if (info.reversedEdges != null) {
			IEdgeCursor edgeCursor = info.reversedEdges.Edges();
			while (edgeCursor.Ok) {
				Edge edge = edgeCursor.Edge;
				graph.ReverseEdge(edge);
				LayoutGraphUtilities.ReverseEdgeLayout(graph.GetEdgeLayout(edge));
				edgeCursor.Next();
			}
		}
		// Copies every visible node and edge layout into the snapshot. Only this subtree's
		// elements are visible, so the snapshot covers just the subtree.
		LabelPlacement placement = new LabelPlacement();
		Node root = info.root;
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Node node = nodeCursor.Node;
			placement.SetNodeLayout(node, new NodeLayout(graph.GetNodeLayout(node)));
			if (nodeLabelLayouts != null) {
				LabelLayoutData[] labels = (LabelLayoutData[])nodeLabelLayouts.Get(node);
				if (labels != null && labels.Length != 0) {
					YOrientedRectangle[] boxes = new YOrientedRectangle[labels.Length];
					for (int i = 0; i < labels.Length; i++) {
						LabelLayoutData label = labels[i];
						// The label's bounds after the tree layout go into the snapshot, and the
						// label itself moves back to its saved position. The root's labels are
						// always reset; other nodes' labels only when restoreAll is set.
						boxes[i] = new YOrientedRectangle(label.Bounds);
						if (restoreAll || node == root) {
							YPoint location = (YPoint)labelLocations[label];
							label.SetLocation(location.X, location.Y);
						}
					}
					placement.SetNodeBoxes(node, boxes);
				}
			}
			nodeCursor.Next();
		}
		IEdgeCursor edgeCursor2 = graph.GetEdgeCursor();
		while (edgeCursor2.Ok) {
			Edge edge2 = edgeCursor2.Edge;
			placement.SetEdgeLayout(edge2, new EdgeLayout(graph.GetEdgeLayout(edge2)));
			if (edgeLabelLayouts != null) {
				LabelLayoutData[] labels2 = (LabelLayoutData[])edgeLabelLayouts.Get(edge2);
				if (labels2 != null && labels2.Length != 0) {
					YOrientedRectangle[] boxes2 = new YOrientedRectangle[labels2.Length];
					for (int j = 0; j < labels2.Length; j++) {
						LabelLayoutData label2 = labels2[j];
						boxes2[j] = new YOrientedRectangle(label2.Bounds);
						// Edge labels are reset only when restoreAll is set, that is, on every
						// pass but the last of the four-orientation sequence.
						if (restoreAll) {
							YPoint location = (YPoint)labelLocations[label2];
							label2.SetLocation(location.X, location.Y);
						}
					}
					placement.SetEdgeBoxes(edge2, boxes2);
				}
			}
			edgeCursor2.Next();
		}
		// The anchor is computed from the snapshot before any edge is reversed again below.
		placement.AnchorPoint = GetAnchorPoint(graph, placement, root, orientation);
		// Undoes only the direction change from above, so the next orientation pass starts with
		// the edges pointing as they did before this one.
		if (restoreAll && info.reversedEdges != null) {
			IEdgeCursor edgeCursor3 = info.reversedEdges.Edges();
			while (edgeCursor3.Ok) {
				Edge edge3 = edgeCursor3.Edge;
				graph.ReverseEdge(edge3);
				edgeCursor3.Next();
			}
		}
		// One slot per orientation 0 to 3. An existing array is reused, so snapshots of earlier
		// orientations survive.
		if (info.placements == null) {
			info.placements = new LabelPlacement[4];
		}
		info.placements[orientation] = placement;
		info.orientation = orientation;
	}

	/// <summary>
	/// Builds the OrientationLayout for the placement orientation. A mirror mode is set only when
	/// exactly one of mirror and the tree layout's own mirroring for orientation is true. Placement
	/// orientations 0, 2, 1 and 3 then map to TopToBottom, BottomToTop, LeftToRight and
	/// RightToLeft. Any other value keeps the constructor's mirror mode.
	/// </summary>
	private OrientationLayout CreateOrientationLayout(MultiStageLayout layout, sbyte orientation, sbyte placementOrientation) {
		OrientationLayout result = new OrientationLayout((LayoutOrientation)placementOrientation);
		bool mirrored = ((OrientationLayout)layout.OrientationLayout).IsOrientationMirrored((LayoutOrientation)orientation);
		if (mirror ^ mirrored) {
			if (placementOrientation == 0) {
				result.MirrorMode = MirrorModes.TopToBottom;
			}
			else if (placementOrientation == 2) {
				result.MirrorMode = MirrorModes.BottomToTop;
			}
			else if (placementOrientation == 1) {
				result.MirrorMode = MirrorModes.LeftToRight;
			}
			else if (placementOrientation == 3) {
				result.MirrorMode = MirrorModes.RightToLeft;
			}
		}
		else {
			result.MirrorMode = MirrorModes.None;
		}
		return result;
	}

	/// <summary>
	/// Lays out the whole graph as one tree rooted at root; used when PrepareTrees sets
	/// EdgesReversed. A TreeOrientation of 4 falls back to 0, since only one layout is made here.
	/// If orientationLayout is given, the tree layout runs as its core layout.
	/// </summary>
	private void LayoutWholeTree(LayoutGraph graph, Node root) {
		originalSelectedRoots = graph.GetDataProvider(TreeLayout.SelectedRootDpKey);
		graph.AddDataProvider(TreeLayout.SelectedRootDpKey, new SelectedRootNodeProvider(root));
		HashSet reversedEdges = new HashSet(TreeLayoutBase.GetConnectedEdges(graph, root));
		TreeLayout treeLayout = CreateTreeLayout(graph, root, reversedEdges);
		sbyte orientation = ((TreeOrientation == 4) ? ((sbyte)0) : TreeOrientation);
		treeLayout.LayoutOrientation = (LayoutOrientation)orientation;
		OrientationLayout placementLayout = CreateOrientationLayout(treeLayout, orientation, GetPlacementOrientation(orientation));
		graph.AddDataProvider(preferredPlacementOrientationKey, DataProviders.CreateConstantDataProvider(placementLayout));
		if (orientationLayout != null) {
			orientationLayout.CoreLayout = treeLayout;
			orientationLayout.ApplyLayout(graph);
		}
		else {
			treeLayout.ApplyLayout(graph);
		}
		graph.RemoveDataProvider(preferredPlacementOrientationKey);
		RestoreDataProviders(graph);
	}

	/// <summary>
	/// Maps the tree's orientation to the placement orientation, using layoutOrientation and
	/// preserveOrientation. For orientations 0 and 2, switching preserveOrientation swaps the
	/// result; 1 and 3 ignore it. Example: with layoutOrientation 0, orientation 0 gives 2, or 0
	/// with preserveOrientation; with layoutOrientation 1, orientation 1 gives 2. A
	/// layoutOrientation other than 0, 2 or 1 uses the last table.
	/// </summary>
	private sbyte GetPlacementOrientation(sbyte orientation) {
		if (layoutOrientation == 0) {
			if (orientation == 0) {
				if (!preserveOrientation) {
					return 2;
				}
				return 0;
			}
			if (orientation == 2) {
				if (!preserveOrientation) {
					return 0;
				}
				return 2;
			}
			if (orientation == 1) {
				return 1;
			}
			return 3;
		}
		if (layoutOrientation == 2) {
			if (orientation == 0) {
				if (!preserveOrientation) {
					return 0;
				}
				return 2;
			}
			if (orientation == 2) {
				if (!preserveOrientation) {
					return 2;
				}
				return 0;
			}
			if (orientation == 1) {
				return 1;
			}
			return 3;
		}
		if (layoutOrientation == 1) {
			if (orientation == 0) {
				if (!preserveOrientation) {
					return 3;
				}
				return 1;
			}
			if (orientation == 2) {
				if (!preserveOrientation) {
					return 1;
				}
				return 3;
			}
			if (orientation == 1) {
				return 2;
			}
			return 0;
		}
		if (orientation == 0) {
			if (!preserveOrientation) {
				return 1;
			}
			return 3;
		}
		if (orientation == 2) {
			if (!preserveOrientation) {
				return 3;
			}
			return 1;
		}
		if (orientation == 1) {
			return 0;
		}
		return 2;
	}

	/// <summary>
	/// Creates a TreeLayout with orientation handling on, and with component, self-loop and
	/// parallel-edge handling off. The node placer depends on TreeStyle. Any style other than
	/// Default, AspectRatio and Compact keeps the TreeLayout's own default placer. reversedEdges
	/// only changes how segment lengths are gathered.
	/// </summary>
	private TreeLayout CreateTreeLayout(LayoutGraph graph, Node root, IObjectSet reversedEdges) {
		TreeLayout treeLayout = new TreeLayout();
		treeLayout.OrientationLayoutEnabled = true;
		treeLayout.ComponentLayoutEnabled = false;
		treeLayout.SelfLoopRouterEnabled = false;
		treeLayout.ParallelEdgeRouterEnabled = false;
		treeLayout.ConsiderNodeLabels = considerNodeLabels;
		treeLayout.IntegratedEdgeLabeling = integratedEdgeLabeling;
		// With integrated labeling on, the labeling stage is cast to LabelLayoutTranslator, and
		// its auto-flipping follows KeepEdgeDirections.
		if (integratedEdgeLabeling) {
			((LabelLayoutTranslator)treeLayout.Labeling).AutoFlipping = KeepEdgeDirections;
		}
		TreeLayoutStyle style = TreeStyle;
		if (style == TreeLayoutStyle.Default) {
			ConfigureDefaultPlacer(graph, treeLayout, reversedEdges);
		}
		else if (style == TreeLayoutStyle.AspectRatio) {
			ConfigureAspectRatioPlacer(graph, root, treeLayout);
		}
		else if (style == TreeLayoutStyle.Compact) {
			ConfigureCompactPlacer(graph, treeLayout, reversedEdges);
		}
		return treeLayout;
	}

	/// <summary>
	/// Compact placer aiming at an aspect ratio of 1. It uses nodeDistance for both gaps and the
	/// segment lengths from GetMinimumSegmentLengths.
	/// </summary>
	private void ConfigureCompactPlacer(LayoutGraph graph, TreeLayout treeLayout, IObjectSet reversedEdges) {
		CompactNodePlacer compactNodePlacer = new CompactNodePlacer();
		compactNodePlacer.PreferredAspectRatio = 1.0;
		compactNodePlacer.HorizontalDistance = nodeDistance;
		compactNodePlacer.VerticalDistance = nodeDistance;
		double[] segmentLengths = GetMinimumSegmentLengths(graph, reversedEdges);
		compactNodePlacer.MinimumFirstSegmentLength = segmentLengths[0];
		compactNodePlacer.MinimumLastSegmentLength = segmentLengths[1];
		treeLayout.DefaultNodePlacer = compactNodePlacer;
	}

	/// <summary>
	/// Aspect-ratio placer for all nodes, overridden per node for non-root nodes of degree 2, which
	/// get a SimpleNodePlacer centered over their children. The override goes under NodePlacerDpKey
	/// after the old provider is saved; RestoreDataProviders puts the old one back.
	/// </summary>
	private void ConfigureAspectRatioPlacer(LayoutGraph graph, Node root, TreeLayout treeLayout) {
		AspectRatioNodePlacer defaultNodePlacer = new AspectRatioNodePlacer(true, 1.0, FillStyle.Centered, nodeDistance, nodeDistance);
		treeLayout.DefaultNodePlacer = defaultNodePlacer;
		originalNodePlacers = graph.GetDataProvider(TreeLayout.NodePlacerDpKey);
		nodePlacersReplaced = true;
		INodeMap map = Maps.CreateHashedNodeMap();
		graph.AddDataProvider(TreeLayout.NodePlacerDpKey, map);
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Node node = nodeCursor.Node;
			if (node.Degree == 2 && node != root) {
				SimpleNodePlacer simpleNodePlacer = new SimpleNodePlacer();
				simpleNodePlacer.RootAlignment = RotatableNodePlacerBase.RootAlignment.CenterOverChildren;
				map.Set(node, simpleNodePlacer);
			}
			nodeCursor.Next();
		}
	}

	/// <summary>
	/// Default placer with the root centered, nodeDistance for both gaps, and the largest minimum
	/// segment lengths.
	/// </summary>
	private void ConfigureDefaultPlacer(LayoutGraph graph, TreeLayout treeLayout, IObjectSet reversedEdges) {
		DefaultNodePlacer defaultNodePlacer = new DefaultNodePlacer();
		defaultNodePlacer.HorizontalDistance = nodeDistance;
		defaultNodePlacer.VerticalDistance = nodeDistance;
		defaultNodePlacer.RootAlignment = RootAlignment.Center;
		double[] segmentLengths = GetMinimumSegmentLengths(graph, reversedEdges);
		defaultNodePlacer.MinimumFirstSegmentLength = segmentLengths[0];
		defaultNodePlacer.MinimumLastSegmentLength = segmentLengths[1];
		treeLayout.DefaultNodePlacer = defaultNodePlacer;
	}

	/// <summary>
	/// Returns {first, last}: the largest minimum first and last segment lengths over all visible
	/// edges, each at least that edge's minimum segment length. For an edge in reversedEdges, first
	/// and last are swapped. Example: a non-reversed edge with first 5, last 3 and segment 10 gives
	/// {10, 10}. With segment 0 it gives {5, 3}, or {3, 5} if reversed. With no edges it returns
	/// {0, 0}.
	/// </summary>
	private double[] GetMinimumSegmentLengths(LayoutGraph graph, IObjectSet reversedEdges) {
		double firstSegmentLength = 0.0;
		double lastSegmentLength = 0.0;
		IDataProvider edgeLayoutDescriptorDp = graph.GetDataProvider(OrthogonalLayout.EdgeLayoutDescriptorDpKey);
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			EdgeLayoutDescriptor edgeLayoutDescriptor = GetEdgeLayout(edgeLayoutDescriptorDp, edge);
			double segmentLength = edgeLayoutDescriptor.MinimumSegmentLength;
			double first = (reversedEdges.Contains(edge) ? edgeLayoutDescriptor.MinimumLastSegmentLength : edgeLayoutDescriptor.MinimumFirstSegmentLength);
			firstSegmentLength = Math.Max(firstSegmentLength, Math.Max(first, segmentLength));
			double last = (reversedEdges.Contains(edge) ? edgeLayoutDescriptor.MinimumFirstSegmentLength : edgeLayoutDescriptor.MinimumLastSegmentLength);
			lastSegmentLength = Math.Max(lastSegmentLength, Math.Max(last, segmentLength));
			edgeCursor.Next();
		}
		return new double[2] { firstSegmentLength, lastSegmentLength };
	}

	/// <summary>
	/// Smallest x reached at the target of edge. Three things count: the target's node box widened
	/// by its halo (a zero halo if none), the bounds of the target's labels, and the bounds of the
	/// edge's labels, all as stored in the snapshot.
	/// </summary>
	private static double GetMinX(LabelPlacement placement, Edge edge, IDataProvider nodeHalos) {
		Node target = edge.Target;
		NodeHalo nodeHalo = ((nodeHalos == null || nodeHalos.Get(target) == null) ? NodeHalo.ZeroHalo : ((NodeHalo)nodeHalos.Get(target)));
		double result = placement.GetNodeLayout(target).X - nodeHalo.left;
		YOrientedRectangle[] edgeBoxes = placement.GetEdgeBoxes(edge);
		if (edgeBoxes != null) {
			for (int i = 0; i < edgeBoxes.Length; i++) {
				result = Math.Min(result, edgeBoxes[i].BoundingBox.X);
			}
		}
		YOrientedRectangle[] nodeBoxes = placement.GetNodeBoxes(target);
		if (nodeBoxes != null) {
			for (int j = 0; j < nodeBoxes.Length; j++) {
				result = Math.Min(result, nodeBoxes[j].BoundingBox.X);
			}
		}
		return result;
	}

	/// <summary>
	/// Counterpart of GetMinX for the right side: the node's right side plus halo.right, and the
	/// right ends of the label bounds.
	/// </summary>
	private static double GetMaxX(LabelPlacement placement, Edge edge, IDataProvider nodeHalos) {
		Node target = edge.Target;
		NodeHalo nodeHalo = ((nodeHalos == null || nodeHalos.Get(target) == null) ? NodeHalo.ZeroHalo : ((NodeHalo)nodeHalos.Get(target)));
		INodeLayout nodeLayout = placement.GetNodeLayout(target);
		double result = nodeLayout.X + nodeLayout.Width + nodeHalo.right;
		YOrientedRectangle[] edgeBoxes = placement.GetEdgeBoxes(edge);
		if (edgeBoxes != null) {
			for (int i = 0; i < edgeBoxes.Length; i++) {
				YRectangle boundingBox = edgeBoxes[i].BoundingBox;
				result = Math.Max(result, boundingBox.X + boundingBox.Width);
			}
		}
		YOrientedRectangle[] nodeBoxes = placement.GetNodeBoxes(target);
		if (nodeBoxes != null) {
			for (int j = 0; j < nodeBoxes.Length; j++) {
				YRectangle boundingBox2 = nodeBoxes[j].BoundingBox;
				result = Math.Max(result, boundingBox2.X + boundingBox2.Width);
			}
		}
		return result;
	}

	/// <summary>
	/// Counterpart of GetMinX along y, using halo.Top and the tops of the label bounds.
	/// </summary>
	private static double GetMinY(LabelPlacement placement, Edge edge, IDataProvider nodeHalos) {
		Node target = edge.Target;
		NodeHalo nodeHalo = ((nodeHalos == null || nodeHalos.Get(target) == null) ? NodeHalo.ZeroHalo : ((NodeHalo)nodeHalos.Get(target)));
		double result = placement.GetNodeLayout(target).Y - nodeHalo.Top;
		YOrientedRectangle[] edgeBoxes = placement.GetEdgeBoxes(edge);
		if (edgeBoxes != null) {
			for (int i = 0; i < edgeBoxes.Length; i++) {
				result = Math.Min(result, edgeBoxes[i].BoundingBox.Y);
			}
		}
		YOrientedRectangle[] nodeBoxes = placement.GetNodeBoxes(target);
		if (nodeBoxes != null) {
			for (int j = 0; j < nodeBoxes.Length; j++) {
				result = Math.Min(result, nodeBoxes[j].BoundingBox.Y);
			}
		}
		return result;
	}

	/// <summary>
	/// Counterpart of GetMaxX along y, using halo.bottom and the bottoms of the label bounds.
	/// </summary>
	private static double GetMaxY(LabelPlacement placement, Edge edge, IDataProvider nodeHalos) {
		Node target = edge.Target;
		NodeHalo nodeHalo = ((nodeHalos == null || nodeHalos.Get(target) == null) ? NodeHalo.ZeroHalo : ((NodeHalo)nodeHalos.Get(target)));
		INodeLayout nodeLayout = placement.GetNodeLayout(target);
		double result = nodeLayout.Y + nodeLayout.Height + nodeHalo.bottom;
		YOrientedRectangle[] edgeBoxes = placement.GetEdgeBoxes(edge);
		if (edgeBoxes != null) {
			for (int i = 0; i < edgeBoxes.Length; i++) {
				YRectangle boundingBox = edgeBoxes[i].BoundingBox;
				result = Math.Max(result, boundingBox.Y + boundingBox.Height);
			}
		}
		YOrientedRectangle[] nodeBoxes = placement.GetNodeBoxes(target);
		if (nodeBoxes != null) {
			for (int j = 0; j < nodeBoxes.Length; j++) {
				YRectangle boundingBox2 = nodeBoxes[j].BoundingBox;
				result = Math.Max(result, boundingBox2.Y + boundingBox2.Height);
			}
		}
		return result;
	}

	/// <summary>
	/// Finds where the subtree attaches in the snapshot. Along the layout axis it takes the nearest
	/// extent of the root's children (with halos and labels) and of the first bend of each
	/// out-edge. Across the axis it uses the source point of the root's first out-edge.
	/// Orientations 0 and 1 take the minimum and 2 and 3 the maximum; 1 and 3 measure x, 0 and 2
	/// measure y. Example: orientation 0, child tops 60 and 70 with top halo 5, first bend at y 40:
	/// position is 40, anchor (sourceX, 40).
	/// </summary>
	private YPoint GetAnchorPoint(LayoutGraph graph, LabelPlacement placement, Node root, sbyte orientation) {
		bool minimum = orientation == 0 || orientation == 1;
		bool horizontal = orientation == 1 || orientation == 3;
		double position = (minimum ? double.MaxValue : double.MinValue);
		IDataProvider nodeHaloDp = graph.GetDataProvider(NodeHalo.NodeHaloDpKey);
		IEdgeCursor outEdgeCursor = root.GetOutEdgeCursor(null);
		while (outEdgeCursor.Ok) {
			Edge edge = outEdgeCursor.Edge;
			YList pointList = graph.GetPointList(edge);
			if (minimum) {
				position = Math.Min(position, horizontal ? GetMinX(placement, edge, nodeHaloDp) : GetMinY(placement, edge, nodeHaloDp));
			}
			else {
				position = Math.Max(position, horizontal ? GetMaxX(placement, edge, nodeHaloDp) : GetMaxY(placement, edge, nodeHaloDp));
			}
			if (!pointList.IsEmpty()) {
				YPoint firstPoint = (YPoint)pointList.First;
				if (minimum) {
					position = Math.Min(position, horizontal ? firstPoint.X : firstPoint.Y);
				}
				else {
					position = Math.Max(position, horizontal ? firstPoint.X : firstPoint.Y);
				}
			}
			outEdgeCursor.Next();
		}
		if (horizontal) {
			return new YPoint(position, graph.GetSourcePointAbs(root.FirstOutEdge).Y);
		}
		return new YPoint(graph.GetSourcePointAbs(root.FirstOutEdge).X, position);
	}

	/// <summary>
	/// Moves each subtree so its anchor lands on the connector end of the routed connector edge.
	/// The root's outgoing subtree edges are then attached at the root point. Returns at once when
	/// there are no subtrees.
	/// </summary>
	public override void PrepareEdges(LayoutGraph graph, OrthogonalShapeGraph shapeGraph) {
		if (GetHiddenElements() == null || CollectionExtensions.IsEmptyCollection(GetHiddenElements())) {
			return;
		}
		GetGraphHider().UnhideAll();
		IToggleable iterator = CollectionExtensions.AsIterator(GetHiddenElements());
		while (iterator.IsEnabled()) {
			SubtreeInfo info = (SubtreeInfo)iterator.GetValue();
			Edge connectorEdge = info.connectorEdge;
			YList pointList = graph.GetPointList(connectorEdge);
			// The connector edge counts as reversed when the root is its target. Otherwise its
			// bend list is reversed so it runs from connector to root.
			bool reversed = connectorEdge.Target == info.root;
			if (!reversed) {
				pointList.Reverse();
			}
			YPoint rootPoint = (reversed ? graph.GetTargetPointAbs(connectorEdge) : graph.GetSourcePointAbs(connectorEdge));
			YPoint connectorPoint = (reversed ? graph.GetSourcePointAbs(connectorEdge) : graph.GetTargetPointAbs(connectorEdge));
			YPoint anchorPoint = info.placements[info.orientation].AnchorPoint;
			// Example: connector end (200, 150) and anchor (40, 60) shift the subtree by (160,
			// 90).
			double dx = connectorPoint.X - anchorPoint.X;
			double dy = connectorPoint.Y - anchorPoint.Y;
			MoveSubtree(graph, info, dx, dy);
			IEdgeCursor edgeCursor = info.edges.Edges();
			while (edgeCursor.Ok) {
				Edge edge = edgeCursor.Edge;
				// Each edge leaving the root now starts at the root's point on the connector edge.
				// Adding the connector's bends one by one at the front reverses their order. The
				// edge then runs from the root along the connector's route into its own bends.
				if (edge.Source == info.root) {
					graph.SetSourcePointAbs(edge, rootPoint);
					if (!pointList.IsEmpty()) {
						YList points = graph.GetPointList(edge);
						IToggleable pointIterator = pointList.GetForwardIterator();
						while (pointIterator.IsEnabled()) {
							points.AddFirst(pointIterator.GetValue());
						}
						graph.SetPoints(edge, points);
					}
				}
				edgeCursor.Next();
			}
		}
	}

	/// <summary>
	/// Shifts every node of the subtree, its node labels, the bends of its edges and their edge
	/// labels by (dx, dy). Bends are rebuilt into a new list and set with SetPoints.
	/// </summary>
	private void MoveSubtree(LayoutGraph graph, SubtreeInfo info, double dx, double dy) {
		INodeCursor nodes = info.nodes.Nodes();
		while (nodes.Ok) {
			Node node = nodes.Node;
			graph.MoveBy(node, dx, dy);
			if (nodeLabelLayouts != null) {
				LabelLayoutData[] labels = (LabelLayoutData[])nodeLabelLayouts.Get(node);
				if (labels != null) {
					for (int i = 0; i < labels.Length; i++) {
						LabelLayoutData label = labels[i];
						label.SetLocation(label.X + dx, label.Y + dy);
					}
				}
			}
			nodes.Next();
		}
		IEdgeCursor edges = info.edges.Edges();
		while (edges.Ok) {
			Edge edge = edges.Edge;
			YList pointList = graph.GetPointList(edge);
			YList movedPoints = new YList();
			for (ListCell listCell = pointList.FirstCell; listCell != null; listCell = listCell.Succ()) {
				YPoint point = (YPoint)listCell.Info;
				YPoint value = new YPoint(point.X + dx, point.Y + dy);
				movedPoints.Add(value);
			}
			graph.SetPoints(edge, movedPoints);
			if (edgeLabelLayouts != null) {
				LabelLayoutData[] labels2 = (LabelLayoutData[])edgeLabelLayouts.Get(edge);
				if (labels2 != null) {
					for (int j = 0; j < labels2.Length; j++) {
						LabelLayoutData label2 = labels2[j];
						label2.SetLocation(label2.X + dx, label2.Y + dy);
					}
				}
			}
			edges.Next();
		}
	}

	/// <summary>
	/// Gives the connector node a halo so the orthogonal layout keeps room for the hidden subtree.
	/// The box covers subtree nodes with their halos, their labels, the clipped edge paths and the
	/// edge labels, all from the snapshot. Along the axis the halo spans the whole box on the side
	/// away from the connector and is zero toward it; across the axis it is split at the anchor.
	/// Example: orientation 0, anchor x 50, box x 10 to 130 and y 0 to 80 give top 0, bottom 80,
	/// left 40, right 80. Negative values are raised to 0.
	/// </summary>
	private void UpdateConnectorHalo(LayoutGraph graph, SubtreeInfo info) {
		LabelPlacement placement = info.placements[info.orientation];
		IDataProvider nodeHaloDp = graph.GetDataProvider(NodeHalo.NodeHaloDpKey);
		double minX = double.MaxValue;
		double minY = double.MaxValue;
		double maxX = double.MinValue;
		double maxY = double.MinValue;
		INodeCursor nodes = info.nodes.Nodes();
		while (nodes.Ok) {
			Node node = nodes.Node;
			INodeLayout nodeLayout = placement.GetNodeLayout(node);
			NodeHalo nodeHalo = ((nodeHaloDp.Get(node) != null) ? ((NodeHalo)nodeHaloDp.Get(node)) : NodeHalo.ZeroHalo);
			minX = Math.Min(minX, nodeLayout.X - nodeHalo.left);
			minY = Math.Min(minY, nodeLayout.Y - nodeHalo.Top);
			maxX = Math.Max(maxX, nodeLayout.X + nodeLayout.Width + nodeHalo.right);
			maxY = Math.Max(maxY, nodeLayout.Y + nodeLayout.Height + nodeHalo.bottom);
			YOrientedRectangle[] nodeBoxes = placement.GetNodeBoxes(node);
			if (nodeBoxes != null) {
				for (int i = 0; i < nodeBoxes.Length; i++) {
					YRectangle boundingBox = nodeBoxes[i].BoundingBox;
					minX = Math.Min(minX, boundingBox.X);
					minY = Math.Min(minY, boundingBox.Y);
					maxX = Math.Max(maxX, boundingBox.X + boundingBox.Width);
					maxY = Math.Max(maxY, boundingBox.Y + boundingBox.Height);
				}
			}
			nodes.Next();
		}
		Node root = info.root;
		bool horizontal = info.orientation == 1 || info.orientation == 3;
		IEdgeCursor edges = info.edges.Edges();
		while (edges.Ok) {
			Edge edge = edges.Edge;
			YPoint[] path = LayoutGraphUtilities.ClipEdgePathOnBounds(placement.GetEdgeLayout(edge), placement.GetNodeLayout(edge.Source), placement.GetNodeLayout(edge.Target), 0.0).ToArray();
			bool skipFirstX = false;
			bool skipFirstY = false;
			// For an edge leaving the root, the first path point's coordinate along the layout
			// axis is left out of the box; its other coordinate still counts.
			if (edge.Source == root) {
				if (horizontal) {
					skipFirstX = true;
				}
				else {
					skipFirstY = true;
				}
			}
			for (int j = 0; j < path.Length; j++) {
				YPoint point = path[j];
				if (j > 0 || !skipFirstX) {
					minX = Math.Min(minX, point.X);
					maxX = Math.Max(maxX, point.X);
				}
				if (j > 0 || !skipFirstY) {
					minY = Math.Min(minY, point.Y);
					maxY = Math.Max(maxY, point.Y);
				}
			}
			YOrientedRectangle[] edgeBoxes = placement.GetEdgeBoxes(edge);
			if (edgeBoxes != null) {
				for (int k = 0; k < edgeBoxes.Length; k++) {
					YRectangle boundingBox2 = edgeBoxes[k].BoundingBox;
					minX = Math.Min(minX, boundingBox2.X);
					minY = Math.Min(minY, boundingBox2.Y);
					maxX = Math.Max(maxX, boundingBox2.X + boundingBox2.Width);
					maxY = Math.Max(maxY, boundingBox2.Y + boundingBox2.Height);
				}
			}
			edges.Next();
		}
		YPoint anchorPoint = placement.AnchorPoint;
		double left;
		double right;
		double top;
		double bottom;
		if (info.orientation == 1) {
			left = 0.0;
			right = maxX - minX;
			top = anchorPoint.Y - minY;
			bottom = maxY - anchorPoint.Y;
		}
		else if (info.orientation == 0) {
			top = 0.0;
			bottom = maxY - minY;
			left = anchorPoint.X - minX;
			right = maxX - anchorPoint.X;
		}
		else if (info.orientation == 3) {
			right = 0.0;
			left = maxX - minX;
			top = anchorPoint.Y - minY;
			bottom = maxY - anchorPoint.Y;
		}
		else {
			bottom = 0.0;
			top = maxY - minY;
			left = anchorPoint.X - minX;
			right = maxX - anchorPoint.X;
		}
		subtreeHalos.Set(info.connectorNode, NodeHalo.Create(Math.Max(0.0, top), Math.Max(0.0, left), Math.Max(0.0, bottom), Math.Max(0.0, right)));
	}

	/// <summary>
	/// Runs once the orthogonal shapes are known. For each subtree it reads the direction in which
	/// the connector edge ends. With a fixed TreeOrientation it reshapes that edge to end in the
	/// preferred direction; with 4 it applies the snapshot for the direction found. In both cases
	/// the connector halo is then updated. The halo provider is swapped in before the loop and
	/// stays until ResetGraph.
	/// </summary>
	public override void ApplyLayout(LayoutGraph graph, OrthogonalShapeGraph shapeGraph, PlanarizedEmbedding embedding) {
		if (GetHiddenElements() == null || CollectionExtensions.IsEmptyCollection(GetHiddenElements())) {
			return;
		}
		originalNodeHalos = graph.GetDataProvider(NodeHalo.NodeHaloDpKey);
		subtreeHalos = graph.CreateNodeMap();
		graph.AddDataProvider(NodeHalo.NodeHaloDpKey, new NodeHaloProvider(this));
		IToggleable iterator = CollectionExtensions.AsIterator(GetHiddenElements());
		while (iterator.IsEnabled()) {
			SubtreeInfo info = (SubtreeInfo)iterator.GetValue();
			// The connector's first in-edge is taken as the connector edge. If it still runs from
			// the root, it is marked as an original edge in the embedding.
			Edge referenceEdge = info.connectorNode.FirstInEdge;
			if (referenceEdge.Source == info.root) {
				embedding.MarkAsOriginal(referenceEdge);
			}
			string shape = shapeGraph.GetEdgeShape(referenceEdge);
			// The last symbol of the shape string gives the direction in which the edge enters the
			// connector.
			OrthogonalDirection direction = OrthogonalDirection.FromSymbol(shape[shape.Length - 1]);
			if (TreeOrientation != 4) {
				// Saved so the outer face can be restored after the faces are traced again below.
				Edge outerEdge = embedding.OuterFace().GetEdgeCursor().Edge;
				OrthogonalDirection preferred = TreeLayoutBase.DirectionFromOrientation(TreeOrientation);
				if (preferred != direction) {
					Node opposite = referenceEdge.Opposite(info.connectorNode);
					// When IsFlatOrBend holds at the root side, direction symbols are appended. If
					// the preferred direction is not at a right angle to the last one, a clockwise
					// turn goes in before it; otherwise only the preferred direction is appended.
					if (shapeGraph.IsFlatOrBend(opposite)) {
						string currentShape = shapeGraph.GetEdgeShape(referenceEdge);
						OrthogonalDirection lastDirection = OrthogonalDirection.FromSymbol(currentShape[currentShape.Length - 1]);
						if (preferred.RotateClockwise() != lastDirection && preferred.RotateCounterclockwise() != lastDirection) {
							shapeGraph.SetEdgeShape(referenceEdge, currentShape + lastDirection.RotateClockwise() + preferred);
						}
						else {
							shapeGraph.SetEdgeShape(referenceEdge, currentShape + preferred);
						}
						shapeGraph.ReverseEdgeShape(referenceEdge);
						shapeGraph.AssignAngles(opposite);
					}
					else {
						Edge outEdge = null;
						bool straight;
						// With a single out-edge, the connector edge becomes straight in the
						// preferred direction with angle 4. Otherwise the connector edge is hidden
						// for a moment so SelectOutEdge sees the node without it. SelectOutEdge
						// picks an edge and returns direction and straightness through the
						// one-element arrays. The connector edge and its linked edge are then
						// unhidden.
						if (opposite.OutDegree == 1) {
							direction = preferred;
							shapeGraph.SetEdgeAngle(referenceEdge, 4);
							straight = true;
						}
						else {
							HideReferenceEdge(graph, referenceEdge, shapeGraph);
							OrthogonalDirection[] selectedDirection = new OrthogonalDirection[1];
							bool[] selectedStraight = new bool[1];
							outEdge = SelectOutEdge(opposite, shapeGraph, embedding, selectedDirection, selectedStraight);
							graph.Unhide(referenceEdge);
							graph.Unhide(embedding.GetLinkedEdge(referenceEdge));
							if (outEdge != null) {
								TreeLayoutBase.OrderOutEdges(opposite, referenceEdge, outEdge, false);
							}
							direction = selectedDirection[0];
							straight = selectedStraight[0];
						}
						// A straight edge gets a single symbol for its direction; a bent one gets
						// direction, turn, direction. A direction matching none of the four
						// throws.
						if (direction.IsSameDirection(OrthogonalDirection.Left)) {
							if (straight) {
								shapeGraph.SetEdgeShape(referenceEdge, "<");
							}
							else {
								shapeGraph.SetEdgeShape(referenceEdge, "<^<");
							}
						}
						else if (direction.IsSameDirection(OrthogonalDirection.Right)) {
							if (straight) {
								shapeGraph.SetEdgeShape(referenceEdge, ">");
							}
							else {
								shapeGraph.SetEdgeShape(referenceEdge, ">_>");
							}
						}
						else if (direction.IsSameDirection(OrthogonalDirection.Up)) {
							if (straight) {
								shapeGraph.SetEdgeShape(referenceEdge, "^");
							}
							else {
								shapeGraph.SetEdgeShape(referenceEdge, "^>^");
							}
						}
						else {
							if (!direction.IsSameDirection(OrthogonalDirection.Down)) {
								throw new InvalidOperationException("Unknown direction of reference edge");
							}
							if (straight) {
								shapeGraph.SetEdgeShape(referenceEdge, "_");
							}
							else {
								shapeGraph.SetEdgeShape(referenceEdge, "_<_");
							}
						}
						shapeGraph.ReverseEdgeShape(referenceEdge);
						// When the connector edge is bent and the selected out-edge has angle 4,
						// the connector edge gets angle 0. Otherwise the angles around the node
						// are assigned again.
						if (outEdge != null && !straight && shapeGraph.GetEdgeAngle(outEdge) == 4) {
							shapeGraph.SetEdgeAngle(referenceEdge, 0);
						}
						else {
							shapeGraph.AssignAngles(opposite);
						}
					}
					// Faces change with the new shapes, so they are traced again. The outer face
					// is set back to the face that holds the saved edge.
					shapeGraph.SetEdgeAngle(shapeGraph.GetDualEdge(referenceEdge), 4);
					embedding.TraceFaces();
					embedding.OuterFace(embedding.GetFace(outerEdge));
				}
			}
			// With all four snapshots at hand, the one matching the connector's direction is
			// copied into the graph.
			if (TreeOrientation == 4) {
				ApplyPlacement(graph, info, TreeLayoutBase.OrientationFromDirection(direction));
			}
			UpdateConnectorHalo(graph, info);
		}
	}

	/// <summary>
	/// Hides edge from the shape graph view. Its angle is first added to the next edge around the
	/// node, so the sum of angles there stays the same. Then the edge and its dual are hidden;
	/// ApplyLayout unhides both afterwards.
	/// </summary>
	private void HideReferenceEdge(LayoutGraph graph, Edge edge, OrthogonalShapeGraph shapeGraph) {
		Edge nextEdge = shapeGraph.GetBaseGraph().GetNextEdgeAroundNode(edge);
		shapeGraph.SetEdgeAngle(nextEdge, shapeGraph.GetEdgeAngle(edge) + shapeGraph.GetEdgeAngle(nextEdge));
		graph.Hide(shapeGraph.GetDualEdge(edge));
		graph.Hide(edge);
	}

	/// <summary>
	/// Copies the snapshot for orientation into the graph: node sizes and locations, edge end
	/// points and bends, and label bounds by index. Elements without an entry in the snapshot keep
	/// their layout. Labels are copied only when both the label array and the boxes exist.
	/// </summary>
	private void ApplyPlacement(LayoutGraph graph, SubtreeInfo info, sbyte orientation) {
		LabelPlacement placement = info.placements[(int)orientation];
		INodeCursor nodes = info.nodes.Nodes();
		while (nodes.Ok) {
			Node node = nodes.Node;
			INodeLayout nodeLayout = graph.GetNodeLayout(node);
			INodeLayout placedLayout = placement.GetNodeLayout(node);
			if (placedLayout != null) {
				nodeLayout.SetSize(placedLayout.Width, placedLayout.Height);
				nodeLayout.SetLocation(placedLayout.X, placedLayout.Y);
			}
			if (nodeLabelLayouts != null) {
				LabelLayoutData[] labels = (LabelLayoutData[])nodeLabelLayouts.Get(node);
				YOrientedRectangle[] boxes = placement.GetNodeBoxes(node);
				if (labels != null && boxes != null) {
					for (int i = 0; i < labels.Length; i++) {
						labels[i].Bounds = boxes[i];
					}
				}
			}
			nodes.Next();
		}
		IEdgeCursor edges = info.edges.Edges();
		while (edges.Ok) {
			Edge edge = edges.Edge;
			IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
			IEdgeLayout placedEdgeLayout = placement.GetEdgeLayout(edge);
			if (placedEdgeLayout != null) {
				edgeLayout.SourcePoint = placedEdgeLayout.SourcePoint;
				edgeLayout.TargetPoint = placedEdgeLayout.TargetPoint;
				edgeLayout.ClearPoints();
				for (int j = 0; j < placedEdgeLayout.PointCount(); j++) {
					YPoint point = placedEdgeLayout.GetPoint(j);
					edgeLayout.AddPoint(point.X, point.Y);
				}
			}
			if (edgeLabelLayouts != null) {
				LabelLayoutData[] labels2 = (LabelLayoutData[])edgeLabelLayouts.Get(edge);
				YOrientedRectangle[] boxes2 = placement.GetEdgeBoxes(edge);
				if (labels2 != null && boxes2 != null) {
					for (int k = 0; k < labels2.Length; k++) {
						labels2[k].Bounds = boxes2[k];
					}
				}
			}
			edges.Next();
		}
		info.orientation = orientation;
	}

	/// <summary>
	/// Undoes what CanLayout and ApplyLayout set up. Subtree edges, or all edges when
	/// EdgesReversed, are flagged true on the TestDataProviderKey provider if it accepts data.
	/// Connector nodes are removed and reversed edges are turned back with their layouts. The
	/// DirectedEdgeKey and NodeHaloDpKey providers are reinstalled or removed, and finally the
	/// subtree list is cleared.
	/// </summary>
	public override void ResetGraph(LayoutGraph graph) {
		IList<object> subtrees = GetHiddenElements();
		if (subtrees != null && !CollectionExtensions.IsEmptyCollection(subtrees)) {
			IDataProvider dataProvider = graph.GetDataProvider(TreeLayoutBase.TestDataProviderKey);
			if (dataProvider != null && dataProvider is IDataAcceptor) {
				IDataAcceptor dataAcceptor = (IDataAcceptor)dataProvider;
				IToggleable iterator = CollectionExtensions.AsIterator(subtrees);
				while (iterator.IsEnabled()) {
					IEdgeCursor edges = ((SubtreeInfo)iterator.GetValue()).edges.Edges();
					while (edges.Ok) {
						dataAcceptor.SetBool(edges.Edge, true);
						edges.Next();
					}
				}
			}
			IToggleable iterator2 = CollectionExtensions.AsIterator(subtrees);
			while (iterator2.IsEnabled()) {
				SubtreeInfo info = (SubtreeInfo)iterator2.GetValue();
				// Removing the connector node also removes the connector edge attached to it.
				graph.RemoveNode(info.connectorNode);
				EdgeList reversedEdges = info.reversedEdges;
				if (reversedEdges != null && !reversedEdges.IsEmpty()) {
					ReverseEdges(graph, reversedEdges);
				}
			}
			if (originalDirectedEdges != null) {
				graph.AddDataProvider(CompositeOrthogonalLayout.DirectedEdgeKey, originalDirectedEdges);
			}
			else {
				graph.RemoveDataProvider(CompositeOrthogonalLayout.DirectedEdgeKey);
			}
		}
		if (EdgesReversed) {
			IDataProvider dataProvider2 = graph.GetDataProvider(TreeLayoutBase.TestDataProviderKey);
			if (dataProvider2 != null && dataProvider2 is IDataAcceptor dataAcceptor2) {
				IEdgeCursor edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok) {
					dataAcceptor2.SetBool(edgeCursor.Edge, true);
					edgeCursor.Next();
				}
			}
		}
		if (subtreeHalos != null) {
			graph.DisposeNodeMap(subtreeHalos);
			if (originalNodeHalos != null) {
				graph.AddDataProvider(NodeHalo.NodeHaloDpKey, originalNodeHalos);
			}
			else {
				graph.RemoveDataProvider(NodeHalo.NodeHaloDpKey);
			}
		}
		SetHiddenElements(null);
	}

	/// <summary>
	/// Reverses each edge together with its layout, so the stored path follows the new direction.
	/// </summary>
	private static void ReverseEdges(LayoutGraph graph, EdgeList edges) {
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			graph.ReverseEdge(edge);
			LayoutGraphUtilities.ReverseEdgeLayout(graph.GetEdgeLayout(edge));
			edgeCursor.Next();
		}
	}

	/// <summary>
	/// Reinstalls the node placer provider only when ConfigureAspectRatioPlacer replaced it, and
	/// clears the flag so a later call skips that step. The selected-root key is always
	/// reinstalled, or removed when nothing was saved.
	/// </summary>
	private void RestoreDataProviders(LayoutGraph graph) {
		if (nodePlacersReplaced) {
			if (originalNodePlacers != null) {
				graph.AddDataProvider(TreeLayout.NodePlacerDpKey, originalNodePlacers);
			}
			else {
				graph.RemoveDataProvider(TreeLayout.NodePlacerDpKey);
			}
			nodePlacersReplaced = false;
			originalNodePlacers = null;
		}
		if (originalSelectedRoots != null) {
			graph.AddDataProvider(TreeLayout.SelectedRootDpKey, originalSelectedRoots);
		}
		else {
			graph.RemoveDataProvider(TreeLayout.SelectedRootDpKey);
		}
	}
}
