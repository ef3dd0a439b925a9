/*
 * Lays out a hierarchic graph in which nodes sharing a sub-component id are arranged on their own
 * first and then treated as one collapsed block. Nodes are bucketed into CollapsedNodeGroup
 * objects. Edges crossing a bucket boundary get dummy nodes, and a layering-only run of the
 * hierarchic layout fixes a layer for each group node. Each group is then laid out in isolation
 * and its crossing edges are routed to four frame nodes around it. The main hierarchic run sees
 * only the group nodes and reuses the earlier layers. Afterwards paths, labels and member
 * positions are written back, and Cleanup removes the temporary nodes and restores the
 * TemporaryDataMap overlays, so the steps must keep the order ApplyLayout uses.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Hierarchic;
using zaldaNia.Layout.Router.Polyline;
using EdgeLayoutDescriptor = zaldaNia.Layout.Router.Polyline.EdgeLayoutDescriptor;
using HierarchicLayout = zaldaNia.Layout.Hierarchic.HierarchicLayout;
using HierarchicLayoutCore = zaldaNia.Layout.Hierarchic.HierarchicLayoutCore;
using LayoutMode = zaldaNia.Layout.Hierarchic.LayoutMode;

/// <summary>
/// Keeps per-run state in fields. The overlays and maps are created during a run and released in
/// Cleanup, so a second ApplyLayout started before Cleanup would overwrite them.
/// </summary>
internal class SubComponentLayoutStage : LayoutStageBase {
	private const double UnitSize = 1d;
	/// <summary>
	/// Gap added on each side of a group's member bounds when the frame nodes are placed. The side
	/// in flow direction uses MinimumLayerDistance instead when that is larger.
	/// </summary>
	private const double BorderPadding = 60d;
	private TemporaryDataMap subComponentIdMap;
	private IDataProvider originalGroupNodeIdProvider;
	private IDataProvider originalNodeIdProvider;
	private HierarchicLayout hierarchicLayout;
	private TemporaryDataMap nodeLabelLayoutMap;
	private TemporaryDataMap parentNodeIdMap;
	private TemporaryDataMap partitionCellIdMap;
	private TemporaryDataMap sourcePortConstraintMap;
	private TemporaryDataMap targetPortConstraintMap;
	private TemporaryDataMap sourcePortCandidatesMap;
	private TemporaryDataMap targetPortCandidatesMap;
	private TemporaryDataMap sourceGroupIdMap;
	private TemporaryDataMap targetGroupIdMap;
	private TemporaryDataMap sourcePortGroupIdMap;
	private TemporaryDataMap targetPortGroupIdMap;
	private TemporaryDataMap edgeLayoutDescriptorMap;
	private TemporaryDataMap layerIdMap;
	/// <summary>
	/// Filled with a layer index per node by the layering-only run in AssignLayers. GetSourceLayer
	/// and GetTargetLayer read it, and the main run gets it as the layer ids for
	/// GivenLayersLayerer.
	/// </summary>
	private INodeMap layerIndexMap;
	/// <summary>
	/// For a same-layer InterGroupEdge with groups at both ends, holds the side chosen when the
	/// edge is first visited. The group at the other end, visited later, then uses the mirrored
	/// side, so both ends agree.
	/// </summary>
	private HashMap sameLayerDirections;
	/// <summary>
	/// Cleared while AssignLayers runs its layering pass, so that a re-entrant ApplyLayout on this
	/// stage goes straight to the core layout instead of collapsing groups again.
	/// </summary>
	private bool subComponentsEnabled = true;
	/// <summary>
	/// Overlays a fresh node or edge map on the provider registered under a key. Reads prefer the
	/// overlay and fall back to the previous provider, writes go only to the overlay, and Restore
	/// reinstates the previous provider. With no previous provider and createAlways false, the map
	/// stays inactive: reads give null or 0, writes are dropped, and callers test this with
	/// IsInactive.
	/// </summary>
	private class TemporaryDataMap : DataProviderAdapter {
		private Graph graph;
		private object key;
		private bool forNodes;
		private IDataMap map;
		private IDataProvider previousProvider;
		private bool inactive;
		/// <summary>
		/// Captures the previous provider before anything is registered. CreateTemporaryMap
		/// registers the overlay under the key only when it is active.
		/// </summary>
		internal TemporaryDataMap(Graph graph, object key, bool forNodes, bool createAlways) {
			this.graph = graph;
			this.key = key;
			this.forNodes = forNodes;
			previousProvider = graph.GetDataProvider(key);
			if (previousProvider == null && !createAlways) {
				inactive = true;
				return;
			}
			inactive = false;
			if (forNodes) {
				map = graph.CreateNodeMap();
				return;
			}
			map = graph.CreateEdgeMap();
		}
		internal virtual bool IsInactive() => inactive;
		/// <summary>
		/// Disposes the overlay map, then reinstates the previous provider or removes the key if
		/// there was none. An inactive map was never registered, so nothing is done for it.
		/// </summary>
		internal virtual void Restore() {
			if (inactive) {
				return;
			}
			if (forNodes) {
				graph.DisposeNodeMap((INodeMap)map);
			} else {
				graph.DisposeEdgeMap((IEdgeMap)map);
			}
			if (previousProvider != null) {
				graph.AddDataProvider(key, previousProvider);
				return;
			}
			graph.RemoveDataProvider(key);
		}
		/// <summary>
		/// A null entry in the overlay counts as unset and the previous provider answers. For
		/// example, an edge with no overlay entry still reports its original port constraint.
		/// </summary>
		public override object Get(object dataHolder) {
			if (inactive) {
				return null;
			}
			if (previousProvider != null) {
				object obj = map.Get(dataHolder);
				if (obj != null) {
					return obj;
				}
				return previousProvider.Get(dataHolder);
			}
			return map.Get(dataHolder);
		}
		/// <summary>
		/// Checks Get first, so only holders with an overlay entry are read from the overlay; every
		/// other holder is read from the previous provider.
		/// </summary>
		public override int GetInt(object dataHolder) {
			if (inactive) {
				return 0;
			}
			if (previousProvider != null) {
				if (map.Get(dataHolder) != null) {
					return map.GetInt(dataHolder);
				}
				return previousProvider.GetInt(dataHolder);
			}
			return map.GetInt(dataHolder);
		}
		public virtual void SetValue(object dataHolder, object value) {
			if (!inactive) {
				map.Set(dataHolder, value);
			}
		}
		public virtual void SetIntValue(object dataHolder, int value) {
			if (!inactive) {
				map.SetInt(dataHolder, value);
			}
		}
	}
	/// <summary>
	/// Answers with the wrapped provider's id, or with the node object itself when the wrapped
	/// provider is absent or yields null. This gives every node a non-null id, including helper
	/// nodes added during the run.
	/// </summary>
	private class NodeIdFallbackProvider : DataProviderAdapter {
		private IDataProvider wrapped;
		internal NodeIdFallbackProvider(IDataProvider wrapped) {
			this.wrapped = wrapped;
		}
		public override object Get(object dataHolder) {
			object obj = (wrapped != null) ? wrapped.Get(dataHolder) : null;
			if (obj != null) {
				return obj;
			}
			return dataHolder;
		}
	}
	/// <summary>
	/// Pairs a node with a group id for use as a HashMap key. Two keys are equal when both parts
	/// are equal, with null matching null. The hash is 31 * nodeHash + idHash, with 0 standing in
	/// for a null part.
	/// </summary>
	private class AnchorKey {
		private readonly Node node;
		private readonly object id;
		public AnchorKey(Node node, object id) {
			this.node = node;
			this.id = id;
		}
		public override bool Equals(object other) {
			if ((object)this == other) {
				return true;
			}
			if (other != null && !(GetType() != other.GetType())) {
				AnchorKey key = (AnchorKey)other;
				if (((node != null) ? (!node.Equals(key.node)) : (key.node != null))) {
					return false;
				}
				if (((id != null) ? (!id.Equals(key.id)) : (key.id != null))) {
					return false;
				}
				return true;
			}
			return false;
		}
		public override int GetHashCode() {
			int hash = (node != null) ? node.GetHashCode() : 0;
			hash = 31 * hash + ((id != null) ? id.GetHashCode() : 0);
			return hash;
		}
	}
	/// <summary>
	/// NoParent marks a top-level member, which keeps it distinct from the null that means no
	/// member has been checked yet. NoPartitionCell stands for a member without a cell id, so cell
	/// ids can be compared with Equals.
	/// </summary>
	private readonly static object NoParent = new object();
	private readonly static object NoPartitionCell = new object();
	/// <summary>
	/// Holds one of the four thin frame nodes on a side of a group. Each connection pairs an
	/// original inter-group edge with the connector edge that now ends at this node. Later steps
	/// walk these pairs to set descriptors, relax segment lengths and bundle edges.
	/// </summary>
	private class PortSideNode {
		internal Node Node;
		internal Direction Side;
		private ObjectArrayList connections;
		internal PortSideNode(Node node, Direction side) {
			Node = node;
			Side = side;
			connections = new ObjectArrayList();
		}
		internal virtual void AddConnection(Edge originalEdge, Edge replacementEdge) {
			connections.Add(new EdgeReplacement(originalEdge, replacementEdge));
		}
		internal virtual IList<object> GetConnections() => connections;
	}
	/// <summary>
	/// Links an original edge to the connector that stands in for it while connectors are routed.
	/// </summary>
	private class EdgeReplacement {
		private Edge originalEdge;
		internal Edge replacementEdge;
		internal EdgeReplacement(Edge originalEdge, Edge replacementEdge) {
			this.originalEdge = originalEdge;
			this.replacementEdge = replacementEdge;
		}
		internal virtual Edge GetOriginalEdge() => originalEdge;
		internal virtual Edge GetReplacementEdge() => replacementEdge;
	}
	/// <summary>
	/// Tracks an edge whose ends lie in different sub-components, or whose one end lies outside
	/// any. It holds the original endpoints and the group at each end, which is null when that end
	/// is not in a group. It also holds the dummies and middle edge from InsertDummyNodes and the
	/// port constraints chosen for the group ends.
	/// </summary>
	internal class InterGroupEdge {
		internal readonly Node SourceNode;
		internal readonly Node TargetNode;
		private Edge edge;
		private CollapsedNodeGroup sourceSubComponent;
		private CollapsedNodeGroup targetSubComponent;
		private Node sourceDummy;
		private Node targetDummy;
		private Edge hiddenEdge;
		private Edge middleEdge;
		private PortConstraint sourcePortConstraint;
		private PortConstraint targetPortConstraint;
		internal InterGroupEdge(Edge edge, CollapsedNodeGroup sourceSubComponent, CollapsedNodeGroup targetSubComponent) {
			SourceNode = edge.Source;
			TargetNode = edge.Target;
			SetEdge(edge);
			SetSourceSubComponent(sourceSubComponent);
			SetTargetSubComponent(targetSubComponent);
		}
		internal virtual Node GetSourceNode() => SourceNode;
		internal virtual Node GetTargetNode() => TargetNode;
		internal virtual PortConstraint GetSourcePortConstraint() => sourcePortConstraint;
		internal virtual void SetSourcePortConstraint(PortConstraint portConstraint) {
			sourcePortConstraint = portConstraint;
		}
		internal virtual PortConstraint GetTargetPortConstraint() => targetPortConstraint;
		internal virtual void SetTargetPortConstraint(PortConstraint portConstraint) {
			targetPortConstraint = portConstraint;
		}
		internal virtual CollapsedNodeGroup GetSourceSubComponent() => sourceSubComponent;
		internal virtual void SetSourceSubComponent(CollapsedNodeGroup group) {
			sourceSubComponent = group;
		}
		internal virtual CollapsedNodeGroup GetTargetSubComponent() => targetSubComponent;
		internal virtual void SetTargetSubComponent(CollapsedNodeGroup group) {
			targetSubComponent = group;
		}
		internal virtual Edge GetEdge() => edge;
		internal virtual void SetEdge(Edge edge) {
			this.edge = edge;
		}
		internal virtual Node GetSourceDummy() => sourceDummy;
		internal virtual void SetSourceDummy(Node node) {
			sourceDummy = node;
		}
		internal virtual Node GetTargetDummy() => targetDummy;
		internal virtual void SetTargetDummy(Node node) {
			targetDummy = node;
		}
		/// <summary>
		/// Lets the main layout route the original edge object in place of the middle edge. The
		/// original is re-pointed to the middle edge's current endpoints and shown, while the
		/// middle edge is hidden and remembered for RestoreEdge.
		/// </summary>
		internal virtual void ReplaceEdge(LayoutGraph graph, Edge replacement) {
			hiddenEdge = replacement;
			graph.ChangeEdge(edge, replacement.Source, replacement.Target);
			graph.Unhide(edge);
			graph.Hide(replacement);
		}
		/// <summary>
		/// Undoes ReplaceEdge. The middle edge is shown again and gets the path computed for the
		/// original, and the original is pointed back at its real ends and hidden until
		/// RestoreEdgePaths builds its full path. Nothing happens if ReplaceEdge was not called.
		/// </summary>
		internal virtual void RestoreEdge(LayoutGraph graph) {
			if (hiddenEdge != null) {
				graph.Unhide(hiddenEdge);
				graph.SetPath(hiddenEdge, graph.GetPathList(edge));
				graph.ChangeEdge(edge, SourceNode, TargetNode);
				graph.Hide(edge);
				hiddenEdge = null;
			}
		}
		internal virtual Edge GetMiddleEdge() => middleEdge;
		internal virtual void SetMiddleEdge(Edge edge) {
			middleEdge = edge;
		}
	}
	/// <summary>
	/// Port choice for one edge end: the constraint, the candidate it came from (null when it came
	/// from a plain constraint) and the frame side. GetPortAssignment leaves Direction null; only
	/// the shared assignment built for an anchor group sets it.
	/// </summary>
	private class PortAssignment {
		internal PortConstraint Constraint;
		internal PortCandidate Candidate;
		internal Direction Direction;
		internal PortAssignment(PortConstraint constraint, PortCandidate candidate, Direction direction) {
			Constraint = constraint;
			Candidate = candidate;
			Direction = direction;
		}
	}
	public SubComponentLayoutStage() : base(null) {
	}
	/// <summary>
	/// Must be set before ApplyLayout, which reads orientation, distances, layerers and descriptors
	/// from this layout.
	/// </summary>
	internal virtual void SetHierarchicLayout(HierarchicLayout layout) {
		hierarchicLayout = layout;
	}
	internal virtual HierarchicLayout GetHierarchicLayout() => hierarchicLayout;
	/// <summary>
	/// Runs the full collapse, layout and expand sequence when groups exist; otherwise it passes
	/// straight to the core layout.
	/// </summary>
	public override void ApplyLayout(LayoutGraph graph) {
		if (!subComponentsEnabled) {
			ApplyLayoutCore(graph);
			return;
		}
		// Without a sub-component id provider, or when no node has an id, CreateCollapsedGroups
		// returns null and only the core layout runs.
		IDataProvider subComponentIds = graph.GetDataProvider(HierarchicLayout.SubComponentIdDpKey);
		IDataProvider nodeDescriptors = graph.GetDataProvider(HierarchicLayoutCore.NodeLayoutDescriptorDpKey);
		INodeMap nodeToGroup = graph.CreateNodeMap();
		CollapsedNodeGroup[] groups = CreateCollapsedGroups(graph, subComponentIds, nodeToGroup);
		if (groups != null) {
			BackupDataProviders(graph);
			sameLayerDirections = new HashMap();
			ObjectArrayList interGroupEdges = CollectInterGroupEdges(graph, nodeToGroup);
			// Layers must be known before connectors are built, because CreatePortSideNodes picks
			// frame sides by comparing the layer indices of edge ends.
			AssignLayers(graph, groups, interGroupEdges);
			InsertDummyNodes(graph, interGroupEdges);
			// When the layout ignores node labels, an always-created overlay collects each group
			// node's label placements relative to its center, through StoreNodeLabelLayouts.
			if (!hierarchicLayout.ConsiderNodeLabels) {
				nodeLabelLayoutMap = CreateTemporaryMap(graph, LabelLayoutKeys.NodeLabelLayoutDpKey, true, true);
			}
			LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
			// For each group only its members are visible while the sub-component algorithm runs.
			// Its dummy nodes are shown afterwards so that connectors can be routed around the
			// finished arrangement.
			for (int i = 0; i < groups.Length; i++) {
				CollapsedNodeGroup group = groups[i];
				layoutGraphHider.HideAll();
				NodeList nodes = group.GetNodes();
				layoutGraphHider.UnhideNodes(nodes, true);
				ApplySubComponentLayout(graph);
				NodeList sourceNodes = group.GetSourceNodes();
				if (sourceNodes != null && !sourceNodes.IsEmpty()) {
					layoutGraphHider.UnhideNodes(sourceNodes, true);
				}
				NodeList targetNodes = group.GetTargetNodes();
				if (targetNodes != null && !targetNodes.IsEmpty()) {
					layoutGraphHider.UnhideNodes(targetNodes, true);
				}
				// RouteConnectorEdges registers and then removes its own descriptor map under this
				// key, so a provider already there is saved here and put back afterwards.
				IDataProvider edgeDescriptors = graph.GetDataProvider(EdgeRouter.EdgeLayoutDescriptorDpKey);
				RouteConnectorEdges(graph, group);
				if (edgeDescriptors != null) {
					graph.AddDataProvider(EdgeRouter.EdgeLayoutDescriptorDpKey, edgeDescriptors);
				}
				// The group node's layer alignment comes from its own descriptor, or from the
				// layout default when it has none.
				double defaultLayerAlignment = GetLayerAlignment(group.GetGroupNode(), nodeDescriptors);
				group.PlaceGroupNode(graph, (sbyte)hierarchicLayout.LayoutOrientation, defaultLayerAlignment);
				if (nodeLabelLayoutMap != null) {
					StoreNodeLabelLayouts(graph, group.GetGroupNode());
				}
				// Everything is shown again before RedirectEdgesToGroupNode, so that the redirect
				// also reaches edges whose other end lies outside this group.
				layoutGraphHider.UnhideAll();
				group.RedirectEdgesToGroupNode(graph);
			}
			// Hides the members and dummy nodes of every group, so the main run sees each group
			// only as its group node.
			for (int j = 0; j < groups.Length; j++) {
				CollapsedNodeGroup group = groups[j];
				layoutGraphHider.Hide(group.GetNodes());
				NodeList sourceNodes = group.GetSourceNodes();
				if (sourceNodes != null && !sourceNodes.IsEmpty()) {
					layoutGraphHider.Hide(sourceNodes);
				}
				NodeList targetNodes = group.GetTargetNodes();
				if (targetNodes != null && !targetNodes.IsEmpty()) {
					layoutGraphHider.Hide(targetNodes);
				}
			}
			PrepareInterGroupEdges(graph, interGroupEdges);
			// The layering from AssignLayers is reused by swapping in a GivenLayersLayerer that
			// reads layerIndexMap as its layer ids. In incremental mode this happens only without
			// recursive group layering. The replaced layerer and the grouping flag are put back
			// after the run.
			GivenLayersLayerer givenLayersLayerer = new GivenLayersLayerer();
			IDataProvider previousLayerIds = graph.GetDataProvider(GivenLayersLayerer.LayerIdDpKey);
			graph.AddDataProvider(GivenLayersLayerer.LayerIdDpKey, layerIndexMap);
			bool incremental = hierarchicLayout.LayoutMode == LayoutMode.Incremental;
			bool recursiveGroupLayering = hierarchicLayout.RecursiveGroupLayering;
			ILayerer layerer = null;
			if (incremental) {
				if (!recursiveGroupLayering) {
					layerer = hierarchicLayout.FixedElementsLayerer;
					// In incremental mode the property is set to true around the core run and
					// reset to false after it.
					hierarchicLayout.HierarchicLayoutCore.SetAlgorithmProperty("HierarchicLayouter.replaceLayerHints", true);
					hierarchicLayout.FixedElementsLayerer = givenLayersLayerer;
					hierarchicLayout.RecursiveGroupLayering = false;
				}
			} else {
				layerer = hierarchicLayout.FromScratchLayerer;
				hierarchicLayout.FromScratchLayerer = givenLayersLayerer;
				hierarchicLayout.RecursiveGroupLayering = false;
			}
			ApplyLayoutCore(graph);
			if (incremental) {
				if (!recursiveGroupLayering) {
					hierarchicLayout.HierarchicLayoutCore.SetAlgorithmProperty("HierarchicLayouter.replaceLayerHints", false);
					hierarchicLayout.FixedElementsLayerer = layerer;
					hierarchicLayout.RecursiveGroupLayering = false;
				}
			} else {
				hierarchicLayout.FromScratchLayerer = layerer;
				hierarchicLayout.RecursiveGroupLayering = recursiveGroupLayering;
			}
			// The layer id provider that existed before the run is reinstated, or the key is
			// removed.
			if (previousLayerIds != null) {
				graph.AddDataProvider(GivenLayersLayerer.LayerIdDpKey, previousLayerIds);
			} else {
				graph.RemoveDataProvider(GivenLayersLayerer.LayerIdDpKey);
			}
			// Label placements are taken while each edge still runs between its group-side
			// geometry. RestoreEdgeLabels then recomputes each model parameter for the restored
			// path, so the labels keep their absolute positions.
			HashMap labelPlacements = new HashMap();
			SaveLabelPlacementsAndRestoreEdges(graph, interGroupEdges, labelPlacements);
			layoutGraphHider.UnhideAll();
			// Group contents come back only after the edges are restored, and MoveContent shifts
			// the members to the position the main run gave their group node.
			for (int k = 0; k < groups.Length; k++) {
				CollapsedNodeGroup group = groups[k];
				group.RestoreEdges(graph);
				group.MoveContent(graph);
			}
			RestoreEdgePaths(graph, interGroupEdges);
			RestoreEdgeLabels(graph, interGroupEdges, labelPlacements);
			Cleanup(graph, groups);
		} else {
			ApplyLayoutCore(graph);
		}
		// nodeToGroup is created before the branch, so it is disposed on both paths.
		graph.DisposeNodeMap(nodeToGroup);
	}
	/// <summary>
	/// Uses the node's own descriptor alignment when the descriptor provider yields one; otherwise
	/// it uses the alignment of the layout's default node descriptor.
	/// </summary>
	private double GetLayerAlignment(Node node, IDataProvider nodeDescriptors) {
		NodeLayoutDescriptor nodeLayoutDescriptor = (nodeDescriptors == null) ? null : ((NodeLayoutDescriptor)nodeDescriptors.Get(node));
		if (nodeLayoutDescriptor != null) {
			return nodeLayoutDescriptor.LayerAlignment;
		}
		return hierarchicLayout.NodeLayoutDescriptor.LayerAlignment;
	}
	/// <summary>
	/// Computes a layer for each group node with a layering-only run on a copy of the graph. In
	/// that copy, inter-group edges end at group nodes and group members are hidden. layerIndexMap
	/// collects the result. StopAfterLayering, the layer index provider, incremental hints and edge
	/// ends are all put back before returning.
	/// </summary>
	private void AssignLayers(LayoutGraph graph, CollapsedNodeGroup[] groups, ObjectArrayList interGroupEdges) {
		IToggleable iterator = interGroupEdges.GetIterator();
		while (iterator.IsEnabled()) {
			InterGroupEdge interGroupEdge = (InterGroupEdge)iterator.GetValue();
			Node source = interGroupEdge.GetSourceNode();
			Node target = interGroupEdge.GetTargetNode();
			CollapsedNodeGroup sourceGroup = interGroupEdge.GetSourceSubComponent();
			if (sourceGroup != null) {
				source = sourceGroup.GetGroupNode();
			}
			CollapsedNodeGroup targetGroup = interGroupEdge.GetTargetSubComponent();
			if (targetGroup != null) {
				target = targetGroup.GetGroupNode();
			}
			// An edge whose ends both lie outside groups is not collected, so one end is always
			// replaced here by a group node.
			graph.ChangeEdge(interGroupEdge.GetEdge(), source, target);
		}
		// In incremental mode each group node takes the hint of its group's first member. The
		// wrapper combines these group hints with the original hints for the run.
		IDataProvider hints = graph.GetDataProvider(HierarchicLayout.IncrementalHintsDpKey);
		if (hierarchicLayout.LayoutMode == LayoutMode.Incremental && hints != null) {
			IDataMap groupHints = Maps.CreateHashedDataMap();
			for (int i = 0; i < groups.Length; i++) {
				Node firstNode = groups[i].GetNodes().FirstNode();
				HierarchicLayoutCore.IncrementalHint hint = (HierarchicLayoutCore.IncrementalHint)hints.Get(firstNode);
				if (hint != null) {
					groupHints.Set(groups[i].GetGroupNode(), hint);
				}
			}
			graph.AddDataProvider(HierarchicLayout.IncrementalHintsDpKey, new DataProviderWrapper(groupHints, hints));
		}
		LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
		for (int j = 0; j < groups.Length; j++) {
			layoutGraphHider.Hide(groups[j].GetNodes());
		}
		// The layout runs with StopAfterLayering set to true so that only layers are computed, and
		// the old flag is restored afterwards.
		bool stopAfterLayering = hierarchicLayout.StopAfterLayering;
		hierarchicLayout.StopAfterLayering = true;
		IDataProvider previousLayerIndices = graph.GetDataProvider(HierarchicLayout.LayerIndexDpKey);
		// A fresh hashed map replaces any layer index provider so the run writes layer numbers for
		// this stage. The previous provider is put back after the run.
		layerIndexMap = Maps.CreateHashedNodeMap();
		graph.AddDataProvider(HierarchicLayout.LayerIndexDpKey, layerIndexMap);
		// The flag is off only for the nested run and is set again right after it.
		subComponentsEnabled = false;
		hierarchicLayout.ApplyLayout(new CopiedLayoutGraph(graph));
		subComponentsEnabled = true;
		if (previousLayerIndices != null) {
			graph.AddDataProvider(HierarchicLayout.LayerIndexDpKey, previousLayerIndices);
		} else {
			graph.RemoveDataProvider(HierarchicLayout.LayerIndexDpKey);
		}
		hierarchicLayout.StopAfterLayering = stopAfterLayering;
		layoutGraphHider.UnhideAll();
		if (hierarchicLayout.LayoutMode == LayoutMode.Incremental && hints != null) {
			graph.AddDataProvider(HierarchicLayout.IncrementalHintsDpKey, hints);
		}
		// Edges are pointed back at their real endpoints, because InsertDummyNodes reads GetEdge's
		// ends.
		IToggleable restoreIterator = interGroupEdges.GetIterator();
		while (restoreIterator.IsEnabled()) {
			InterGroupEdge interGroupEdge = (InterGroupEdge)restoreIterator.GetValue();
			graph.ChangeEdge(interGroupEdge.GetEdge(), interGroupEdge.GetSourceNode(), interGroupEdge.GetTargetNode());
		}
	}
	/// <summary>
	/// Port constraint and hierarchic edge descriptor overlays are created always because later
	/// steps write to them. Candidate and group id overlays exist only when the graph already has
	/// those providers. Both node id keys get fallback providers so that every node, group nodes
	/// included, has a non-null id.
	/// </summary>
	private void BackupDataProviders(LayoutGraph graph) {
		sourcePortConstraintMap = CreateTemporaryMap(graph, PortConstraintKeys.SourcePortConstraintDpKey, false, true);
		targetPortConstraintMap = CreateTemporaryMap(graph, PortConstraintKeys.TargetPortConstraintDpKey, false, true);
		sourcePortCandidatesMap = CreateTemporaryMap(graph, PortCandidate.SourcePortCandidateCollectionDpKey, false, false);
		targetPortCandidatesMap = CreateTemporaryMap(graph, PortCandidate.TargetPortCandidateCollectionDpKey, false, false);
		sourceGroupIdMap = CreateTemporaryMap(graph, PortConstraintKeys.SourceGroupIdDpKey, false, false);
		targetGroupIdMap = CreateTemporaryMap(graph, PortConstraintKeys.TargetGroupIdDpKey, false, false);
		sourcePortGroupIdMap = CreateTemporaryMap(graph, PortConstraintKeys.SourcePortGroupIdDpKey, false, false);
		targetPortGroupIdMap = CreateTemporaryMap(graph, PortConstraintKeys.TargetPortGroupIdDpKey, false, false);
		edgeLayoutDescriptorMap = CreateTemporaryMap(graph, HierarchicLayoutCore.EdgeLayoutDescriptorDpKey, false, true);
		originalGroupNodeIdProvider = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
		graph.AddDataProvider(GroupingKeys.NodeIdDpKey, new NodeIdFallbackProvider(originalGroupNodeIdProvider));
		originalNodeIdProvider = graph.GetDataProvider(LayoutKeys.NodeIdDpKey);
		graph.AddDataProvider(LayoutKeys.NodeIdDpKey, new NodeIdFallbackProvider(originalNodeIdProvider));
	}
	/// <summary>
	/// Removes the helper nodes by popping every dummy from the group lists and then deleting the
	/// group node. It then restores every overlay and both id providers and disposes layerIndexMap.
	/// Optional overlays are nulled so a later run starts without them.
	/// </summary>
	private void Cleanup(LayoutGraph graph, CollapsedNodeGroup[] groups) {
		for (int i = 0; i < groups.Length; i++) {
			CollapsedNodeGroup group = groups[i];
			NodeList sourceNodes = group.GetSourceNodes();
			if (sourceNodes != null) {
				while (!sourceNodes.IsEmpty()) {
					graph.RemoveNode(sourceNodes.PopNode());
				}
			}
			NodeList targetNodes = group.GetTargetNodes();
			if (targetNodes != null) {
				while (!targetNodes.IsEmpty()) {
					graph.RemoveNode(targetNodes.PopNode());
				}
			}
			graph.RemoveNode(group.GetGroupNode());
		}
		if (nodeLabelLayoutMap != null) {
			nodeLabelLayoutMap.Restore();
			nodeLabelLayoutMap = null;
		}
		sourcePortConstraintMap.Restore();
		targetPortConstraintMap.Restore();
		sourcePortCandidatesMap.Restore();
		targetPortCandidatesMap.Restore();
		edgeLayoutDescriptorMap.Restore();
		sourceGroupIdMap.Restore();
		targetGroupIdMap.Restore();
		sourcePortGroupIdMap.Restore();
		targetPortGroupIdMap.Restore();
		if (parentNodeIdMap != null) {
			parentNodeIdMap.Restore();
			parentNodeIdMap = null;
		}
		if (partitionCellIdMap != null) {
			partitionCellIdMap.Restore();
			partitionCellIdMap = null;
		}
		if (subComponentIdMap != null) {
			subComponentIdMap.Restore();
			subComponentIdMap = null;
		}
		if (layerIdMap != null) {
			layerIdMap.Restore();
			layerIdMap = null;
		}
		if (originalGroupNodeIdProvider != null) {
			graph.AddDataProvider(GroupingKeys.NodeIdDpKey, originalGroupNodeIdProvider);
		} else {
			graph.RemoveDataProvider(GroupingKeys.NodeIdDpKey);
		}
		if (originalNodeIdProvider != null) {
			graph.AddDataProvider(LayoutKeys.NodeIdDpKey, originalNodeIdProvider);
		} else {
			graph.RemoveDataProvider(LayoutKeys.NodeIdDpKey);
		}
		if (layerIndexMap != null) {
			graph.DisposeNodeMap(layerIndexMap);
		}
		sameLayerDirections = null;
	}
	/// <summary>
	/// For each inter-group edge whose middle edge is still in the graph, the original edge takes
	/// the middle edge's place for the main run. Group-side ends get the strong side constraint
	/// chosen in AssignPortConstraints, plus the port point captured before the swap.
	/// </summary>
	private void PrepareInterGroupEdges(LayoutGraph graph, IList<object> interGroupEdges) {
		// Group ids are rewritten only when at least one group id or port group id overlay is
		// active for that end.
		bool hasSourceGroupIds = !sourceGroupIdMap.IsInactive() || !sourcePortGroupIdMap.IsInactive();
		bool hasTargetGroupIds = !targetGroupIdMap.IsInactive() || !targetPortGroupIdMap.IsInactive();
		IToggleable iterator = CollectionExtensions.AsIterator(interGroupEdges);
		while (iterator.IsEnabled()) {
			InterGroupEdge interGroupEdge = (InterGroupEdge)iterator.GetValue();
			Edge middleEdge = interGroupEdge.GetMiddleEdge();
			if (middleEdge != null && graph.Contains(middleEdge)) {
				// Points are captured before ReplaceEdge because it changes the edge's endpoints.
				YPoint sourcePointAbs = graph.GetSourcePointAbs(middleEdge);
				YPoint targetPointAbs = graph.GetTargetPointAbs(middleEdge);
				interGroupEdge.ReplaceEdge(graph, middleEdge);
				Edge edge = interGroupEdge.GetEdge();
				if (interGroupEdge.GetSourceSubComponent() != null) {
					sourcePortConstraintMap.SetValue(edge, interGroupEdge.GetSourcePortConstraint());
					graph.SetSourcePointAbs(edge, sourcePointAbs);
					if (hasSourceGroupIds) {
						object groupId = sourceGroupIdMap.Get(edge);
						if (groupId != null) {
							// A node's hash code is appended to the id, so "a" with hash 17
							// becomes "a17". Edges that share an id but leave different member
							// nodes therefore get different ids in the main run.
							sourceGroupIdMap.SetValue(edge, groupId.ToString() + interGroupEdge.SourceNode.GetHashCode());
						}
						object portGroupId = sourcePortGroupIdMap.Get(edge);
						if (portGroupId != null) {
							sourcePortGroupIdMap.SetValue(edge, portGroupId.ToString() + interGroupEdge.SourceNode.GetHashCode());
						}
					}
				}
				if (interGroupEdge.GetTargetSubComponent() != null) {
					targetPortConstraintMap.SetValue(edge, interGroupEdge.GetTargetPortConstraint());
					graph.SetTargetPointAbs(edge, targetPointAbs);
					if (hasTargetGroupIds) {
						object groupId = targetGroupIdMap.Get(edge);
						if (groupId != null) {
							targetGroupIdMap.SetValue(edge, groupId.ToString() + interGroupEdge.TargetNode.GetHashCode());
						}
						object portGroupId = targetPortGroupIdMap.Get(edge);
						if (portGroupId != null) {
							targetPortGroupIdMap.SetValue(edge, portGroupId.ToString() + interGroupEdge.TargetNode.GetHashCode());
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// For every label, stores its absolute placement as computed from the edge's current path and
	/// end nodes, keyed by the label layout. Each edge is then restored through RestoreEdge.
	/// </summary>
	private static void SaveLabelPlacementsAndRestoreEdges(LayoutGraph graph, IList<object> interGroupEdges, HashMap labelPlacements) {
		IToggleable iterator = CollectionExtensions.AsIterator(interGroupEdges);
		while (iterator.IsEnabled()) {
			InterGroupEdge interGroupEdge = (InterGroupEdge)iterator.GetValue();
			Edge edge = interGroupEdge.GetEdge();
			foreach (IEdgeLabelLayout labelLayout in graph.GetLabelLayout(edge)) {
				YDimension size = labelLayout.OrientedBox.Size;
				YOrientedRectangle labelPlacement = labelLayout.LabelModel.GetLabelPlacement(size, graph.GetLayout(edge), graph.GetLayout(edge.Source), graph.GetLayout(edge.Target), labelLayout.ModelParameter);
				labelPlacements[labelLayout] = labelPlacement;
			}
			interGroupEdge.RestoreEdge(graph);
		}
	}
	/// <summary>
	/// Rebuilds each original edge's path from the pieces routed around its dummies, then shows the
	/// edge and sets that path.
	/// </summary>
	private static void RestoreEdgePaths(LayoutGraph graph, IList<object> interGroupEdges) {
		IToggleable iterator = CollectionExtensions.AsIterator(interGroupEdges);
		while (iterator.IsEnabled()) {
			InterGroupEdge interGroupEdge = (InterGroupEdge)iterator.GetValue();
			Edge edge = interGroupEdge.GetEdge();
			YList path = new YList();
			Node sourceDummy = interGroupEdge.GetSourceDummy();
			Node targetDummy = interGroupEdge.GetTargetDummy();
			// With two dummies the path runs from the start of the connector into the source
			// dummy, through that connector's bends, the bends of the edge out of the source dummy
			// and the bends of the edge out of the target dummy, to the end point of that last
			// edge.
			if (sourceDummy != null && targetDummy != null) {
				path.Add(graph.GetSourcePointAbs(sourceDummy.FirstInEdge));
				path.AddAll(graph.GetPointList(sourceDummy.FirstInEdge));
				path.AddAll(graph.GetPointList(sourceDummy.FirstOutEdge));
				path.AddAll(graph.GetPointList(targetDummy.FirstOutEdge));
				path.Add(graph.GetTargetPointAbs(targetDummy.FirstOutEdge));
			} else if (sourceDummy != null || targetDummy != null) {
				Node dummy = (sourceDummy != null) ? sourceDummy : targetDummy;
				Edge firstInEdge = dummy.FirstInEdge;
				Edge firstOutEdge = dummy.FirstOutEdge;
				path.Add(graph.GetSourcePointAbs(firstInEdge));
				path.AddAll(graph.GetPointList(firstInEdge));
				path.AddAll(graph.GetPointList(firstOutEdge));
				path.Add(graph.GetTargetPointAbs(firstOutEdge));
			}
			graph.Unhide(edge);
			graph.SetPath(edge, path);
		}
	}
	/// <summary>
	/// Turns each stored absolute placement back into a model parameter against the restored path.
	/// A label without a stored placement keeps its parameter.
	/// </summary>
	private static void RestoreEdgeLabels(LayoutGraph graph, IList<object> interGroupEdges, IDictionary<object, object> labelPlacements) {
		IToggleable iterator = CollectionExtensions.AsIterator(interGroupEdges);
		while (iterator.IsEnabled()) {
			Edge edge = ((InterGroupEdge)iterator.GetValue()).GetEdge();
			foreach (IEdgeLabelLayout item in graph.GetLabelLayout(edge)) {
				YOrientedRectangle placement = (YOrientedRectangle)labelPlacements[item];
				if (placement != null) {
					object modelParameter = item.LabelModel.CreateModelParameter(placement, graph.GetLayout(edge), graph.GetLayout(edge.Source), graph.GetLayout(edge.Target));
					item.ModelParameter = modelParameter;
				}
			}
		}
	}
	/// <summary>
	/// Frames the group with four side nodes, moves each connector end from its dummy to a side
	/// node, and routes only edges at those side nodes. The connector ends are then aligned on the
	/// frame and the dummies are placed back on the routed ends. Nothing happens when the group has
	/// neither source nor target dummy lists.
	/// </summary>
	private void RouteConnectorEdges(LayoutGraph graph, CollapsedNodeGroup group) {
		NodeList sourceNodes = group.GetSourceNodes();
		NodeList targetNodes = group.GetTargetNodes();
		if (sourceNodes != null || targetNodes != null) {
			INodeMap dummyEdges = graph.CreateNodeMap();
			IEdgeMap edgeDescriptors = graph.CreateEdgeMap();
			graph.AddDataProvider(EdgeRouter.EdgeLayoutDescriptorDpKey, edgeDescriptors);
			PortSideNode[] sideNodes = CreatePortSideNodes(graph, group, dummyEdges);
			IList<object> bundles = BundleGroupedEdges(graph, sideNodes);
			// A fresh router with zero minimum first and last segment lengths. Per-edge minimums
			// come from ConfigureEdgeDescriptors instead.
			EdgeRouter edgeRouter = new EdgeRouter(null);
			EdgeLayoutDescriptor defaultEdgeLayoutDescriptor = edgeRouter.DefaultEdgeLayoutDescriptor;
			defaultEdgeLayoutDescriptor.MinimumFirstSegmentLength = 0;
			defaultEdgeLayoutDescriptor.MinimumLastSegmentLength = 0;
			edgeRouter.MinimumNodeToEdgeDistance = hierarchicLayout.NodeToEdgeDistance;
			INodeMap affectedNodes = graph.CreateNodeMap();
			// One counter per routing style value read from the hierarchic descriptors, used as a
			// majority vote for the router setting.
			int[] routingStyleCounts = new int[3];
			for (int i = 0; i < sideNodes.Length; i++) {
				if (sideNodes[i] != null) {
					affectedNodes.SetBool(sideNodes[i].Node, true);
					ConfigureEdgeDescriptors(sideNodes[i], defaultEdgeLayoutDescriptor, edgeDescriptors, routingStyleCounts);
				}
			}
			// Polyline routing stays off when the count at index 0 is at least both other counts.
			// For example, counts {3,1,2} give false and {1,3,0} give true.
			if (routingStyleCounts[0] >= routingStyleCounts[2] && routingStyleCounts[0] >= routingStyleCounts[1]) {
				edgeRouter.PolylineRouting = false;
			} else {
				edgeRouter.PolylineRouting = true;
			}
			RouteEdges(graph, edgeRouter, affectedNodes);
			// Alignment needs the routed paths, and segment relaxing needs the aligned ends, so
			// these steps keep this order.
			AlignPortSideEdges(graph, group, sideNodes);
			for (int j = 0; j < sideNodes.Length; j++) {
				if (sideNodes[j] != null) {
					RelaxSegmentLengths(graph, sideNodes[j]);
				}
			}
			// Bundled edges get their representative's path before the dummies are reattached,
			// since both steps change edges at the frame.
			RestoreBundledEdges(graph, bundles);
			ReattachDummyNodes(graph, dummyEdges, sourceNodes, true);
			ReattachDummyNodes(graph, dummyEdges, targetNodes, false);
			// The frame nodes are deleted only after ReattachDummyNodes has moved every connector
			// end onto a dummy.
			for (int k = 0; k < sideNodes.Length; k++) {
				if (sideNodes[k] != null) {
					graph.RemoveNode(sideNodes[k].Node);
				}
			}
			graph.DisposeNodeMap(affectedNodes);
			graph.DisposeNodeMap(dummyEdges);
			graph.RemoveDataProvider(EdgeRouter.EdgeLayoutDescriptorDpKey);
			graph.DisposeEdgeMap(edgeDescriptors);
		}
	}
	/// <summary>
	/// Finds one box around all connector bends, their far ends, the group bounds and each port
	/// coordinate along its side's axis. Every connector end on a side node is then moved onto the
	/// matching box edge, so the ends on one side line up.
	/// </summary>
	private void AlignPortSideEdges(LayoutGraph graph, CollapsedNodeGroup group, PortSideNode[] sideNodes) {
		double minX = double.MaxValue;
		double maxX = double.MinValue;
		double minY = double.MaxValue;
		double maxY = double.MinValue;
		for (int i = 0; i < sideNodes.Length; i++) {
			PortSideNode sideNode = sideNodes[i];
			Node node = sideNode.Node;
			IEdgeCursor edgeCursor = node.GetEdgeCursor();
			while (edgeCursor.Ok) {
				Edge edge = edgeCursor.Edge;
				YList pointList = graph.GetPointList(edge);
				YPoint oppositePoint = ((object)edge.Source == node) ? graph.GetTargetPointAbs(edge) : graph.GetSourcePointAbs(edge);
				pointList.Add(oppositePoint);
				IToggleable iterator = pointList.GetForwardIterator();
				while (iterator.IsEnabled()) {
					YPoint point = (YPoint)iterator.GetValue();
					minX = Math.Min(minX, point.X);
					maxX = Math.Max(maxX, point.X);
					minY = Math.Min(minY, point.Y);
					maxY = Math.Max(maxY, point.Y);
				}
				YPoint portPoint = ((object)edge.Source == node) ? graph.GetSourcePointAbs(edge) : graph.GetTargetPointAbs(edge);
				// Left and right side nodes contribute only the port's y and top and bottom side
				// nodes only its x. The other coordinate is the side node's own position and would
				// widen the box.
				if (!Direction.Up.Equals(sideNode.Side) && !Direction.Down.Equals(sideNode.Side)) {
					minY = Math.Min(minY, portPoint.Y);
					maxY = Math.Max(maxY, portPoint.Y);
				} else {
					minX = Math.Min(minX, portPoint.X);
					maxX = Math.Max(maxX, portPoint.X);
				}
				edgeCursor.Next();
			}
		}
		YRectangle bounds = group.GetBounds();
		minX = Math.Min(minX, bounds.X);
		maxX = Math.Max(maxX, bounds.X + bounds.Width);
		minY = Math.Min(minY, bounds.Y);
		maxY = Math.Max(maxY, bounds.Y + bounds.Height);
		// The box reaches at least MinimumLayerDistance past the group bounds in flow direction.
		// For example, top to bottom with bounds y 0..100, maxY 120 and a distance of 50 gives 20
		// < 50, so maxY becomes 150.
		double layerDistance = hierarchicLayout.MinimumLayerDistance;
		switch (hierarchicLayout.LayoutOrientation) {
		case LayoutOrientation.LeftToRight:
			if (maxX - (bounds.X + bounds.Width) < layerDistance) {
				maxX = bounds.X + bounds.Width + layerDistance;
			}
			break;
		case LayoutOrientation.BottomToTop:
			if (bounds.Y - minY < layerDistance) {
				minY = bounds.Y - layerDistance;
			}
			break;
		case LayoutOrientation.RightToLeft:
			if (bounds.X - minX < layerDistance) {
				minX = bounds.X - layerDistance;
			}
			break;
		default:
			if (maxY - (bounds.Y + bounds.Height) < layerDistance) {
				maxY = bounds.Y + bounds.Height + layerDistance;
			}
			break;
		}
		// Only the coordinate across the side changes, so each end keeps its position along the
		// side.
		for (int j = 0; j < sideNodes.Length; j++) {
			PortSideNode sideNode = sideNodes[j];
			Node node = sideNode.Node;
			IEdgeCursor edgeCursor = node.GetEdgeCursor();
			while (edgeCursor.Ok) {
				Edge edge = edgeCursor.Edge;
				bool atSource = edge.Source == node;
				YPoint source = atSource ? graph.GetSourcePointAbs(edge) : graph.GetTargetPointAbs(edge);
				if (Direction.Up.Equals(sideNode.Side)) {
					if (atSource) {
						graph.SetSourcePointAbs(edge, new YPoint(source.X, minY));
					} else {
						graph.SetTargetPointAbs(edge, new YPoint(source.X, minY));
					}
				} else if (Direction.Down.Equals(sideNode.Side)) {
					if (atSource) {
						graph.SetSourcePointAbs(edge, new YPoint(source.X, maxY));
					} else {
						graph.SetTargetPointAbs(edge, new YPoint(source.X, maxY));
					}
				} else if (Direction.Left.Equals(sideNode.Side)) {
					if (atSource) {
						graph.SetSourcePointAbs(edge, new YPoint(minX, source.Y));
					} else {
						graph.SetTargetPointAbs(edge, new YPoint(minX, source.Y));
					}
				} else if (atSource) {
					graph.SetSourcePointAbs(edge, new YPoint(maxX, source.Y));
				} else {
					graph.SetTargetPointAbs(edge, new YPoint(maxX, source.Y));
				}
				edgeCursor.Next();
			}
		}
	}
	/// <summary>
	/// Within each side node, groups connectors whose original edges share a member node and a
	/// group id. Each group of two or more keeps one visible representative and hides the rest. It
	/// returns those edge lists, representative first, or null when no group id overlay is active.
	/// </summary>
	private IList<object> BundleGroupedEdges(LayoutGraph graph, PortSideNode[] sideNodes) {
		if (sourceGroupIdMap.IsInactive() && targetGroupIdMap.IsInactive() && sourcePortGroupIdMap.IsInactive() && targetPortGroupIdMap.IsInactive()) {
			return null;
		}
		ObjectArrayList bundles = new ObjectArrayList();
		for (int i = 0; i < sideNodes.Length; i++) {
			PortSideNode sideNode = sideNodes[i];
			if (!CollectionExtensions.IsEmptyCollection(sideNode.GetConnections())) {
				HashMap edgesByAnchor = new HashMap();
				ObjectArrayList anchors = new ObjectArrayList();
				IToggleable iterator = CollectionExtensions.AsIterator(sideNode.GetConnections());
				while (iterator.IsEnabled()) {
					EdgeReplacement replacement = (EdgeReplacement)iterator.GetValue();
					// The opposite node is the member end of the connector. The group id is read
					// at that end of the original edge: the target end when the connector leaves
					// the side node, the source end otherwise.
					Node opposite = replacement.GetReplacementEdge().Opposite(sideNode.Node);
					object groupId;
					if ((object)replacement.GetReplacementEdge().Source == sideNode.Node) {
						groupId = GetGroupId(replacement.GetOriginalEdge(), false);
					} else {
						groupId = GetGroupId(replacement.GetOriginalEdge(), true);
					}
					if (groupId != null) {
						AnchorKey anchorKey = new AnchorKey(opposite, groupId);
						if (!edgesByAnchor.ContainsKey(anchorKey)) {
							edgesByAnchor[anchorKey] = new EdgeList();
							anchors.Add(anchorKey);
						}
						((EdgeList)edgesByAnchor[anchorKey]).Add(replacement.replacementEdge);
					}
				}
				if (!edgesByAnchor.IsEmpty()) {
					IToggleable anchorIterator = anchors.GetIterator();
					while (anchorIterator.IsEnabled()) {
						AnchorKey anchorKey = (AnchorKey)anchorIterator.GetValue();
						EdgeList edgeList = (EdgeList)edgesByAnchor[anchorKey];
						// A single edge per key needs no bundling.
						if (edgeList.Count >= 2) {
							Edge representative = edgeList.PopEdge();
							IEdgeCursor edgeCursor = edgeList.Edges();
							while (edgeCursor.Ok) {
								graph.Hide(edgeCursor.Edge);
								edgeCursor.Next();
							}
							// The representative goes back to the front of the list, the order
							// RestoreBundledEdges reads it in.
							edgeList.AddFirst(representative);
							bundles.Add(edgeList);
						}
					}
				}
			}
		}
		return bundles;
	}
	/// <summary>
	/// Gives every hidden edge of a bundle the representative's routed path. The path is reversed
	/// for edges that run the other way, and the reversed copy is built once per bundle.
	/// </summary>
	private void RestoreBundledEdges(LayoutGraph graph, IList<object> bundles) {
		if (bundles != null && !CollectionExtensions.IsEmptyCollection(bundles)) {
			IToggleable iterator = CollectionExtensions.AsIterator(bundles);
			while (iterator.IsEnabled()) {
				EdgeList edgeList = (EdgeList)iterator.GetValue();
				Edge representative = edgeList.PopEdge();
				YList pathList = graph.GetPathList(representative);
				YList reversedPath = null;
				IEdgeCursor edgeCursor = edgeList.Edges();
				while (edgeCursor.Ok) {
					Edge edge = edgeCursor.Edge;
					graph.Unhide(edge);
					if (representative.Source == edge.Source) {
						graph.SetPath(edge, pathList);
					} else {
						if (reversedPath == null) {
							reversedPath = new YList(pathList);
							reversedPath.Reverse();
						}
						graph.SetPath(edge, reversedPath);
					}
					edgeCursor.Next();
				}
			}
		}
	}
	/// <summary>
	/// Prefers the group id at the requested end and falls back to the port group id. Inactive
	/// overlays answer null, so without either value the result is null.
	/// </summary>
	private object GetGroupId(Edge edge, bool atSource) {
		IDataProvider groupIds = atSource ? sourceGroupIdMap : targetGroupIdMap;
		if (groupIds != null) {
			object groupId = groupIds.Get(edge);
			if (groupId != null) {
				return groupId;
			}
		}
		IDataProvider portGroupIds = atSource ? sourcePortGroupIdMap : targetPortGroupIdMap;
		if (portGroupIds != null) {
			object portGroupId = portGroupIds.Get(edge);
			if (portGroupId != null) {
				return portGroupId;
			}
		}
		return null;
	}
	/// <summary>
	/// Stores each label's placement shifted by minus the node center, so the data stays relative
	/// to the node. For example, a node at (100, 50) sized 40 x 20 has its center at (120, 60), and
	/// every placement is moved by (-120, -60).
	/// </summary>
	private void StoreNodeLabelLayouts(LayoutGraph graph, Node node) {
		INodeLayout nodeLayout = graph.GetNodeLayout(node);
		INodeLabelLayout[] nodeLabelLayout = graph.GetNodeLabelLayout(node);
		LabelLayoutData[] value = new LabelLayoutData[nodeLabelLayout.Length];
		for (int i = 0; i < nodeLabelLayout.Length; i++) {
			YOrientedRectangle placement = nodeLabelLayout[i].LabelModel.GetLabelPlacement(nodeLabelLayout[i].OrientedBox.Size, nodeLayout, nodeLabelLayout[i].ModelParameter);
			value[i] = new LabelLayoutData(placement.GetMovedInstance(-(nodeLayout.X + nodeLayout.Width * 0.5), -(nodeLayout.Y + nodeLayout.Height * 0.5)), null);
		}
		nodeLabelLayoutMap.SetValue(node, value);
	}
	/// <summary>
	/// Gives each connector a copy of the router default. The copy carries the hierarchic
	/// descriptor's minimum segment length for the end at the group member. Each connector also
	/// counts one vote for its hierarchic routing style.
	/// </summary>
	private void ConfigureEdgeDescriptors(PortSideNode sideNode, EdgeLayoutDescriptor defaultDescriptor, IEdgeMap edgeDescriptors, int[] routingStyleCounts) {
		IToggleable iterator = CollectionExtensions.AsIterator(sideNode.GetConnections());
		while (iterator.IsEnabled()) {
			EdgeReplacement replacement = (EdgeReplacement)iterator.GetValue();
			Edge edge = replacement.GetOriginalEdge();
			EdgeLayoutDescriptor edgeLayoutDescriptor = defaultDescriptor.CreateCopy();
			global::zaldaNia.Layout.Hierarchic.EdgeLayoutDescriptor hierarchicDescriptor = GetEdgeLayoutDescriptor(edge);
			sbyte routingStyle = (sbyte)hierarchicDescriptor.RoutingStyle.DefaultEdgeRoutingStyle;
			routingStyleCounts[(int)routingStyle]++;
			// A source node that is not in the graph means the group holds the target end, so the
			// connector's last segment is the one at the member.
			if (edge.Source.Graph == null) {
				edgeLayoutDescriptor.MinimumLastSegmentLength = hierarchicDescriptor.MinimumLastSegmentLength;
			} else {
				edgeLayoutDescriptor.MinimumFirstSegmentLength = hierarchicDescriptor.MinimumFirstSegmentLength;
			}
			edgeDescriptors.Set(replacement.GetReplacementEdge(), edgeLayoutDescriptor);
		}
	}
	/// <summary>
	/// When the routed connector already has an end segment at the member longer than the
	/// hierarchic minimum, the original edge gets a descriptor copy with that minimum set to 0 in
	/// the overlay. The main run then does not lengthen that segment again.
	/// </summary>
	private void RelaxSegmentLengths(LayoutGraph graph, PortSideNode sideNode) {
		IToggleable iterator = CollectionExtensions.AsIterator(sideNode.GetConnections());
		while (iterator.IsEnabled()) {
			EdgeReplacement replacement = (EdgeReplacement)iterator.GetValue();
			Edge originalEdge = replacement.GetOriginalEdge();
			Edge edge = replacement.GetReplacementEdge();
			YList pointList = graph.GetPointList(edge);
			global::zaldaNia.Layout.Hierarchic.EdgeLayoutDescriptor current = GetEdgeLayoutDescriptor(originalEdge);
			if (originalEdge.Source.Graph == null) {
				YPoint targetPointAbs = graph.GetTargetPointAbs(edge);
				YPoint lastPoint = pointList.Count > 0 ? ((YPoint)pointList.Last) : graph.GetSourcePointAbs(edge);
				// With no bends the segment is measured to the other end point. For example, a
				// minimum of 20 and a segment of 35 give a copy whose last minimum is 0.
				if (targetPointAbs.DistanceTo(lastPoint) > current.MinimumLastSegmentLength) {
					global::zaldaNia.Layout.Hierarchic.EdgeLayoutDescriptor edgeLayoutDescriptor = current.CreateCopy();
					edgeLayoutDescriptor.MinimumLastSegmentLength = 0;
					edgeLayoutDescriptorMap.SetValue(originalEdge, edgeLayoutDescriptor);
				}
			} else {
				YPoint sourcePointAbs = graph.GetSourcePointAbs(edge);
				YPoint firstPoint = pointList.Count > 0 ? ((YPoint)pointList.First) : graph.GetTargetPointAbs(edge);
				if (sourcePointAbs.DistanceTo(firstPoint) > current.MinimumFirstSegmentLength) {
					global::zaldaNia.Layout.Hierarchic.EdgeLayoutDescriptor edgeLayoutDescriptor = current.CreateCopy();
					edgeLayoutDescriptor.MinimumFirstSegmentLength = 0;
					edgeLayoutDescriptorMap.SetValue(originalEdge, edgeLayoutDescriptor);
				}
			}
		}
	}
	/// <summary>
	/// Registers the overlay only when it is active, so an inactive map never hides the absence of
	/// a provider.
	/// </summary>
	private static TemporaryDataMap CreateTemporaryMap(LayoutGraph graph, object key, bool forNodes, bool createAlways) {
		TemporaryDataMap map = new TemporaryDataMap(graph, key, forNodes, createAlways);
		if (!map.IsInactive()) {
			graph.AddDataProvider(key, map);
		}
		return map;
	}
	/// <summary>
	/// Shows each dummy again and centers it on the connector's end at the frame. The connector is
	/// then re-pointed to the dummy, and its end point is set back to the same absolute position so
	/// the routed path stays unchanged.
	/// </summary>
	private static void ReattachDummyNodes(LayoutGraph graph, INodeMap dummyEdges, NodeList nodes, bool atSource) {
		if (dummyEdges != null && nodes != null && !nodes.IsEmpty()) {
			INodeCursor nodeCursor = nodes.Nodes();
			while (nodeCursor.Ok) {
				Node node = nodeCursor.Node;
				graph.Unhide(node);
				Edge edge = (Edge)dummyEdges.Get(node);
				if (atSource) {
					YPoint targetPointAbs = graph.GetTargetPointAbs(edge);
					graph.SetCenter(node, targetPointAbs);
					graph.ChangeEdge(edge, edge.Source, node);
					graph.SetTargetPointAbs(edge, targetPointAbs);
				} else {
					YPoint sourcePointAbs = graph.GetSourcePointAbs(edge);
					graph.SetCenter(node, sourcePointAbs);
					graph.ChangeEdge(edge, node, edge.Target);
					graph.SetSourcePointAbs(edge, sourcePointAbs);
				}
				nodeCursor.Next();
			}
		}
	}
	/// <summary>
	/// Routes only edges at the frame nodes. Port candidate providers are removed for the routing
	/// and reinstated or removed afterwards, as is the affected nodes provider.
	/// </summary>
	private void RouteEdges(LayoutGraph graph, EdgeRouter edgeRouter, INodeMap affectedNodes) {
		IDataProvider sourceCandidates = graph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
		IDataProvider targetCandidates = graph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
		graph.RemoveDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
		graph.RemoveDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
		object affectedNodesDpKey = edgeRouter.AffectedNodesDpKey;
		IDataProvider previousAffectedNodes = graph.GetDataProvider(affectedNodesDpKey);
		edgeRouter.Scope = zaldaNia.Layout.Router.Scope.RouteEdgesAtAffectedNodes;
		graph.AddDataProvider(affectedNodesDpKey, affectedNodes);
		edgeRouter.ApplyLayout(graph);
		if (sourceCandidates != null) {
			graph.AddDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey, sourceCandidates);
		} else {
			graph.RemoveDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
		}
		if (targetCandidates != null) {
			graph.AddDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey, targetCandidates);
		} else {
			graph.RemoveDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
		}
		if (previousAffectedNodes != null) {
			graph.AddDataProvider(affectedNodesDpKey, previousAffectedNodes);
			return;
		}
		graph.RemoveDataProvider(affectedNodesDpKey);
	}
	/// <summary>
	/// Builds the four frame nodes and moves every connector end from its dummy to the side node
	/// chosen for it. It returns an array with null entries when the group has no inter-group
	/// edges.
	/// </summary>
	private PortSideNode[] CreatePortSideNodes(LayoutGraph graph, CollapsedNodeGroup group, INodeMap dummyEdges) {
		IList<object> sourceEdges = group.GetSourceEdges();
		IList<object> targetEdges = group.GetTargetEdges();
		ObjectArrayList allEdges = new ObjectArrayList();
		if (sourceEdges != null) {
			allEdges.AddAll(sourceEdges);
		}
		if (targetEdges != null) {
			allEdges.AddAll(targetEdges);
		}
		// Slots are filled in the order Up, Right, Down, Left, which is the index order
		// GetMostFrequentDirection maps back to sides. Later lookups index the array with
		// GetDirection.
		PortSideNode[] sideNodes = new PortSideNode[4];
		if (!allEdges.IsEmpty()) {
			sideNodes[0] = new PortSideNode(graph.CreateNode(), Direction.Up);
			sideNodes[1] = new PortSideNode(graph.CreateNode(), Direction.Right);
			sideNodes[2] = new PortSideNode(graph.CreateNode(), Direction.Down);
			sideNodes[3] = new PortSideNode(graph.CreateNode(), Direction.Left);
			HashMap edgesByAnchor = new HashMap();
			ObjectArrayList anchorGroups = new ObjectArrayList();
			IToggleable iterator = allEdges.GetIterator();
			while (iterator.IsEnabled()) {
				InterGroupEdge interGroupEdge = (InterGroupEdge)iterator.GetValue();
				AnchorKey anchorKey;
				// The anchor is the member node of the edge end inside this group, paired with
				// that end's group id. Ends without a group id are not grouped.
				if (interGroupEdge.GetSourceSubComponent() == group) {
					object sourceId = GetGroupId(interGroupEdge.GetEdge(), true);
					anchorKey = ((sourceId != null) ? new AnchorKey(interGroupEdge.SourceNode, sourceId) : null);
				} else {
					object targetId = GetGroupId(interGroupEdge.GetEdge(), false);
					anchorKey = ((targetId != null) ? new AnchorKey(interGroupEdge.TargetNode, targetId) : null);
				}
				if (anchorKey != null) {
					if (!edgesByAnchor.ContainsKey(anchorKey)) {
						edgesByAnchor[anchorKey] = new ObjectArrayList();
						anchorGroups.Add(edgesByAnchor[anchorKey]);
					}
					((IList<object>)edgesByAnchor[anchorKey]).Add(interGroupEdge);
				}
			}
			HashMap groupAssignments = null;
			if (!anchorGroups.IsEmpty()) {
				groupAssignments = new HashMap();
				IToggleable groupIterator = anchorGroups.GetIterator();
				while (groupIterator.IsEnabled()) {
					ObjectArrayList anchorGroup = (ObjectArrayList)groupIterator.GetValue();
					// Edges of an anchor group with two or more members vote on a common side. One
					// end leaving at a higher layer votes with the flow, one at a lower layer
					// votes against it, and same-layer ends use the stored side, mirrored at the
					// target, or the flow turned counterclockwise.
					if (anchorGroup.Count >= 2) {
						int[] directionCounts = new int[4];
						int flowIndex = GetFlowDirection().GetDirection();
						int againstFlowIndex = GetAgainstFlowDirection().GetDirection();
						IToggleable edgeIterator = anchorGroup.GetIterator();
						while (edgeIterator.IsEnabled()) {
							InterGroupEdge interGroupEdge = (InterGroupEdge)edgeIterator.GetValue();
							bool atSource = interGroupEdge.GetSourceSubComponent() == group;
							int sourceLayer = GetSourceLayer(interGroupEdge);
							int targetLayer = GetTargetLayer(interGroupEdge);
							if (sourceLayer == targetLayer) {
								if (sameLayerDirections.ContainsKey(interGroupEdge)) {
									Direction direction = (Direction)sameLayerDirections[interGroupEdge];
									if (atSource) {
										directionCounts[direction.GetDirection()]++;
									} else {
										directionCounts[direction.Mirror.GetDirection()]++;
									}
								} else {
									directionCounts[GetFlowDirection().TurnCCW.GetDirection()]++;
								}
							} else if (atSource) {
								directionCounts[(sourceLayer < targetLayer) ? flowIndex : againstFlowIndex]++;
							} else {
								directionCounts[(sourceLayer > targetLayer) ? flowIndex : againstFlowIndex]++;
							}
						}
						// All edges of the anchor group share this one assignment object. Its
						// constraint is the first one found in the group that is not any-side, and
						// it stays null when there is none.
						PortAssignment groupAssignment = new PortAssignment(null, null, GetMostFrequentDirection(directionCounts));
						IToggleable constraintIterator = anchorGroup.GetIterator();
						while (constraintIterator.IsEnabled()) {
							InterGroupEdge interGroupEdge = (InterGroupEdge)constraintIterator.GetValue();
							bool atSource = interGroupEdge.GetSourceSubComponent() == group;
							PortAssignment assignment = GetPortAssignment(interGroupEdge.GetEdge(), atSource);
							if (assignment != null && !assignment.Constraint.AtAnySide) {
								groupAssignment.Constraint = assignment.Constraint;
								groupAssignment.Candidate = assignment.Candidate;
								break;
							}
						}
						IToggleable assignIterator = anchorGroup.GetIterator();
						while (assignIterator.IsEnabled()) {
							groupAssignments[(InterGroupEdge)assignIterator.GetValue()] = groupAssignment;
						}
					}
				}
			}
			IToggleable edgeIterator2 = allEdges.GetIterator();
			while (edgeIterator2.IsEnabled()) {
				InterGroupEdge interGroupEdge = (InterGroupEdge)edgeIterator2.GetValue();
				bool atSource = interGroupEdge.GetSourceSubComponent() == group;
				Node dummy = atSource ? interGroupEdge.GetSourceDummy() : interGroupEdge.GetTargetDummy();
				PortAssignment assignment = null;
				Direction direction;
				// Edges without a shared group assignment choose their side alone. For example,
				// top to bottom with a source end at layer 2 and a target at layer 5 points the
				// source end down, with the flow.
				if (groupAssignments != null && groupAssignments.ContainsKey(interGroupEdge)) {
					assignment = (PortAssignment)groupAssignments[interGroupEdge];
					direction = assignment.Direction;
				} else {
					assignment = GetPortAssignment(interGroupEdge.GetEdge(), atSource);
					int sourceLayer = GetSourceLayer(interGroupEdge);
					int targetLayer = GetTargetLayer(interGroupEdge);
					if (sourceLayer == targetLayer) {
						direction = GetSameLayerDirection(interGroupEdge, atSource, assignment);
					} else if (atSource) {
						direction = ((sourceLayer < targetLayer) ? GetFlowDirection() : GetAgainstFlowDirection());
					} else {
						direction = ((sourceLayer > targetLayer) ? GetFlowDirection() : GetAgainstFlowDirection());
					}
				}
				PortSideNode sideNode = sideNodes[direction.GetDirection()];
				Edge connector;
				// At the source end the connector runs from the member into the dummy, so its
				// target is moved to the side node. At the target end its source is moved.
				if (atSource) {
					connector = dummy.FirstInEdge;
					graph.ChangeEdge(connector, connector.Source, sideNode.Node);
				} else {
					connector = dummy.FirstOutEdge;
					graph.ChangeEdge(connector, sideNode.Node, connector.Target);
				}
				dummyEdges.Set(dummy, connector);
				AssignPortConstraints(graph, interGroupEdge, atSource, connector, assignment, sideNode);
				sideNode.AddConnection(interGroupEdge.GetEdge(), connector);
				// The dummy stays hidden until ReattachDummyNodes moves it to the routed connector
				// end.
				graph.Hide(dummy);
			}
			PlacePortSideNodes(graph, group, sideNodes);
		}
		return sideNodes;
	}
	/// <summary>
	/// Starts from the flow direction and replaces it only on a strictly larger count, so ties go
	/// to the flow side first and then to the lowest index. For example, counts [2, 0, 2, 1] with
	/// flow Down at index 2 give Down.
	/// </summary>
	private Direction GetMostFrequentDirection(int[] directionCounts) {
		int flowIndex = GetFlowDirection().GetDirection();
		int maxCount = directionCounts[flowIndex];
		int maxIndex = flowIndex;
		for (int i = 0; i < directionCounts.Length; i++) {
			if (directionCounts[i] > maxCount) {
				maxCount = directionCounts[i];
				maxIndex = i;
			}
		}
		if (maxIndex == 0) {
			return Direction.Up;
		}
		if (maxIndex == 1) {
			return Direction.Right;
		}
		if (maxIndex == 2) {
			return Direction.Down;
		}
		return Direction.Left;
	}
	/// <summary>
	/// Chooses a side for an end whose edge connects nodes of the same layer.
	/// </summary>
	private Direction GetSameLayerDirection(InterGroupEdge interGroupEdge, bool atSource, PortAssignment assignment) {
		Direction clockwise = GetFlowDirection().TurnCW;
		Direction counterClockwise = GetFlowDirection().TurnCCW;
		// When the other end also lies in a group, the first visit stores counterclockwise and
		// returns it at the source or its mirror, clockwise, at the target. Later visits read the
		// stored side, so both groups pick matching sides.
		if (((atSource ? interGroupEdge.GetTargetSubComponent() : interGroupEdge.GetSourceSubComponent()) != null)) {
			if (sameLayerDirections.ContainsKey(interGroupEdge)) {
				Direction stored = (Direction)sameLayerDirections[interGroupEdge];
				if (atSource) {
					return stored;
				}
				return stored.Mirror;
			}
			sameLayerDirections[interGroupEdge] = counterClockwise;
			if (atSource) {
				return counterClockwise;
			}
			return clockwise;
		}
		// Otherwise a constraint side perpendicular to the flow is kept, and anything else falls
		// back to counterclockwise.
		if (assignment != null) {
			Direction sideDirection = ToDirection(assignment.Constraint.Side);
			if (sideDirection.Equals(clockwise) || sideDirection.Equals(counterClockwise)) {
				return sideDirection;
			}
		}
		return counterClockwise;
	}
	/// <summary>
	/// Maps the layout orientation to the side layers advance toward; unknown orientations count as
	/// top to bottom.
	/// </summary>
	private Direction GetFlowDirection() {
		switch (hierarchicLayout.LayoutOrientation) {
		case LayoutOrientation.TopToBottom:
			return Direction.Down;
		case LayoutOrientation.LeftToRight:
			return Direction.Right;
		case LayoutOrientation.BottomToTop:
			return Direction.Up;
		case LayoutOrientation.RightToLeft:
			return Direction.Left;
		default:
			return Direction.Down;
		}
	}
	private Direction GetAgainstFlowDirection() {
		switch (hierarchicLayout.LayoutOrientation) {
		case LayoutOrientation.TopToBottom:
			return Direction.Up;
		case LayoutOrientation.LeftToRight:
			return Direction.Left;
		case LayoutOrientation.BottomToTop:
			return Direction.Down;
		case LayoutOrientation.RightToLeft:
			return Direction.Right;
		default:
			return Direction.Up;
		}
	}
	/// <summary>
	/// The layer of a group end is the layer of its group node, since only group nodes were layered
	/// together with outside nodes.
	/// </summary>
	private int GetSourceLayer(InterGroupEdge interGroupEdge) {
		if (interGroupEdge.GetSourceSubComponent() != null) {
			return layerIndexMap.GetInt(interGroupEdge.GetSourceSubComponent().GetGroupNode());
		}
		return layerIndexMap.GetInt(interGroupEdge.GetSourceNode());
	}
	private int GetTargetLayer(InterGroupEdge interGroupEdge) {
		if (interGroupEdge.GetTargetSubComponent() != null) {
			return layerIndexMap.GetInt(interGroupEdge.GetTargetSubComponent().GetGroupNode());
		}
		return layerIndexMap.GetInt(interGroupEdge.GetTargetNode());
	}
	/// <summary>
	/// Takes the first port candidate that yields a side, then falls back to the edge's port
	/// constraint at that end. It returns null when neither exists.
	/// </summary>
	private PortAssignment GetPortAssignment(Edge edge, bool atSource) {
		ICollection<object> portCandidates = GetPortCandidates(edge, atSource);
		if (portCandidates != null) {
			IToggleable iterator = CollectionExtensions.AsIterator(portCandidates);
			while (iterator.IsEnabled()) {
				PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
				// An any-direction candidate becomes an any-side constraint that keeps the
				// candidate's fixed flag.
				if (portCandidate.Direction == PortDirections.Any) {
					return new PortAssignment(PortConstraint.Create(PortSide.Any, portCandidate.Fixed), portCandidate, null);
				}
				PortConstraint portConstraint = portCandidate.ToPortConstraint();
				if (!portConstraint.AtAnySide) {
					return new PortAssignment(portConstraint, portCandidate, null);
				}
				bool isFixed = portCandidate.Fixed;
				// Compass directions are tested in the order north, south, west, east, so a
				// candidate allowing several sides takes the first match.
				if (portCandidate.IsInDirection(PortDirections.North)) {
					return new PortAssignment(PortConstraint.Create(PortSide.North, isFixed), portCandidate, null);
				}
				if (portCandidate.IsInDirection(PortDirections.South)) {
					return new PortAssignment(PortConstraint.Create(PortSide.South, isFixed), portCandidate, null);
				}
				if (portCandidate.IsInDirection(PortDirections.West)) {
					return new PortAssignment(PortConstraint.Create(PortSide.West, isFixed), portCandidate, null);
				}
				if (portCandidate.IsInDirection(PortDirections.East)) {
					return new PortAssignment(PortConstraint.Create(PortSide.East, isFixed), portCandidate, null);
				}
				// Flow-relative directions are passed as the codes 16, 32, 64 and 128, which
				// CreateFlowPortConstraint turns into a side for the current orientation.
				if (portCandidate.IsInDirection(PortDirections.WithTheFlow)) {
					return new PortAssignment(CreateFlowPortConstraint(16, isFixed), portCandidate, null);
				}
				if (portCandidate.IsInDirection(PortDirections.AgainstTheFlow)) {
					return new PortAssignment(CreateFlowPortConstraint(32, isFixed), portCandidate, null);
				}
				if (portCandidate.IsInDirection(PortDirections.LeftInFlow)) {
					return new PortAssignment(CreateFlowPortConstraint(64, isFixed), portCandidate, null);
				}
				if (portCandidate.IsInDirection(PortDirections.RightInFlow)) {
					return new PortAssignment(CreateFlowPortConstraint(128, isFixed), portCandidate, null);
				}
			}
		}
		PortConstraint edgeConstraint = GetPortConstraint(edge, atSource);
		if (edgeConstraint != null) {
			return new PortAssignment(edgeConstraint, null, null);
		}
		return null;
	}
	/// <summary>
	/// Turns a flow code from GetPortAssignment into a compass side. For example, top to bottom
	/// gives South for 16, North for 32, East for 64 and West for 128. Any other code throws
	/// ArgumentException.
	/// </summary>
	private PortConstraint CreateFlowPortConstraint(int flow, bool strong) {
		switch (hierarchicLayout.LayoutOrientation) {
		case LayoutOrientation.TopToBottom:
			if (flow == 16) {
				return PortConstraint.Create(PortSide.South, strong);
			}
			if (flow != 32) {
				if (flow == 64 || flow == 128) {
					bool left = flow == 64;
					return PortConstraint.Create(left ? PortSide.East : PortSide.West, strong);
				}
				throw new ArgumentException("Unexpected port candidate flow specifier");
			}
			return PortConstraint.Create(PortSide.North, strong);
		case LayoutOrientation.LeftToRight:
			if (flow == 16) {
				return PortConstraint.Create(PortSide.East, strong);
			}
			if (flow != 32) {
				if (flow == 64 || flow == 128) {
					bool left = flow == 64;
					return PortConstraint.Create(left ? PortSide.North : PortSide.South, strong);
				}
				throw new ArgumentException("Unexpected port candidate flow specifier");
			}
			return PortConstraint.Create(PortSide.West, strong);
		case LayoutOrientation.BottomToTop:
			if (flow == 16) {
				return PortConstraint.Create(PortSide.North, strong);
			}
			if (flow != 32) {
				if (flow == 64 || flow == 128) {
					bool left = flow == 64;
					return PortConstraint.Create(left ? PortSide.West : PortSide.East, strong);
				}
				throw new ArgumentException("Unexpected port candidate flow specifier");
			}
			return PortConstraint.Create(PortSide.South, strong);
		case LayoutOrientation.RightToLeft:
			if (flow == 16) {
				return PortConstraint.Create(PortSide.West, strong);
			}
			if (flow != 32) {
				if (flow == 64 || flow == 128) {
					bool left = flow == 64;
					return PortConstraint.Create(left ? PortSide.South : PortSide.North, strong);
				}
				throw new ArgumentException("Unexpected port candidate flow specifier");
			}
			return PortConstraint.Create(PortSide.East, strong);
		default:
			if (flow == 16) {
				return PortConstraint.Create(PortSide.South, strong);
			}
			if (flow != 32) {
				if (flow == 64 || flow == 128) {
					bool left = flow == 64;
					return PortConstraint.Create(left ? PortSide.East : PortSide.West, strong);
				}
				throw new ArgumentException("Unexpected port candidate flow specifier");
			}
			return PortConstraint.Create(PortSide.North, strong);
		}
	}
	/// <summary>
	/// Reads the candidate collection at the requested end through the overlay and wraps it
	/// read-only.
	/// </summary>
	private ICollection<object> GetPortCandidates(Edge edge, bool atSource) {
		IDataProvider candidates = atSource ? sourcePortCandidatesMap : targetPortCandidatesMap;
		if (candidates != null) {
			return ReadOnlyCollections.AsReadOnlyCollection(candidates.Get(edge));
		}
		return null;
	}
	private PortConstraint GetPortConstraint(Edge edge, bool atSource) {
		IDataProvider constraints = atSource ? sourcePortConstraintMap : targetPortConstraintMap;
		if (constraints != null) {
			return (PortConstraint)constraints.Get(edge);
		}
		return null;
	}
	/// <summary>
	/// The inter-group edge's end at the group gets a strong constraint on this frame side, and the
	/// connector's end at the side node gets the weak opposite side. An original strong constraint
	/// also pins the connector's port, to the candidate offset or to the original edge's port
	/// point.
	/// </summary>
	private void AssignPortConstraints(LayoutGraph graph, InterGroupEdge interGroupEdge, bool atSource, Edge connector, PortAssignment assignment, PortSideNode sideNode) {
		PortConstraint sideConstraint;
		PortConstraint oppositeConstraint;
		if (Direction.Up.Equals(sideNode.Side)) {
			sideConstraint = PortConstraint.Create(PortSide.North, true);
			oppositeConstraint = PortConstraint.Create(PortSide.South, false);
		} else if (Direction.Right.Equals(sideNode.Side)) {
			sideConstraint = PortConstraint.Create(PortSide.East, true);
			oppositeConstraint = PortConstraint.Create(PortSide.West, false);
		} else if (Direction.Down.Equals(sideNode.Side)) {
			sideConstraint = PortConstraint.Create(PortSide.South, true);
			oppositeConstraint = PortConstraint.Create(PortSide.North, false);
		} else {
			sideConstraint = PortConstraint.Create(PortSide.West, true);
			oppositeConstraint = PortConstraint.Create(PortSide.East, false);
		}
		if (atSource) {
			interGroupEdge.SetSourcePortConstraint(sideConstraint);
		} else {
			interGroupEdge.SetTargetPortConstraint(sideConstraint);
		}
		TemporaryDataMap constraintMap = atSource ? sourcePortConstraintMap : targetPortConstraintMap;
		if (assignment != null && assignment.Constraint != null) {
			if (assignment.Constraint.Strong) {
				if (assignment.Candidate != null) {
					double xOffset = assignment.Candidate.XOffset;
					double yOffset = assignment.Candidate.YOffset;
					if (atSource) {
						graph.SetSourcePointRel(connector, new YPoint(xOffset, yOffset));
					} else {
						graph.SetTargetPointRel(connector, new YPoint(xOffset, yOffset));
					}
				} else if (atSource) {
					graph.SetSourcePointAbs(connector, graph.GetSourcePointAbs(interGroupEdge.GetEdge()));
				} else {
					graph.SetTargetPointAbs(connector, graph.GetTargetPointAbs(interGroupEdge.GetEdge()));
				}
			}
			// The original constraint goes on the connector's member end, so the router honors the
			// side the user asked for.
			constraintMap.SetValue(connector, assignment.Constraint);
		}
		if (atSource) {
			targetPortConstraintMap.SetValue(connector, oppositeConstraint);
		} else {
			sourcePortConstraintMap.SetValue(connector, oppositeConstraint);
		}
		// Candidates are cleared at this end for both the connector and the original edge, so that
		// only the constraints just set describe this end.
		if (atSource) {
			sourcePortCandidatesMap.SetValue(connector, null);
			sourcePortCandidatesMap.SetValue(interGroupEdge.GetEdge(), null);
			return;
		}
		targetPortCandidatesMap.SetValue(connector, null);
		targetPortCandidatesMap.SetValue(interGroupEdge.GetEdge(), null);
	}
	/// <summary>
	/// Computes the member bounds, stores them on the group and places four one-unit-thick bars
	/// around them with padding. For example, top to bottom with members spanning x 0..200 and y
	/// 0..100 and a layer distance of 80 gives a frame of x -60..260 and y -60..180, so the bottom
	/// bar lies at y 180.
	/// </summary>
	private void PlacePortSideNodes(LayoutGraph graph, CollapsedNodeGroup group, PortSideNode[] sideNodes) {
		PortSideNode upNode = sideNodes[Direction.Up.GetDirection()];
		PortSideNode downNode = sideNodes[Direction.Down.GetDirection()];
		PortSideNode leftNode = sideNodes[Direction.Left.GetDirection()];
		PortSideNode rightNode = sideNodes[Direction.Right.GetDirection()];
		double minX = double.MaxValue;
		double maxX = double.MinValue;
		double minY = double.MaxValue;
		double maxY = double.MinValue;
		INodeCursor nodeCursor = group.GetNodes().Nodes();
		while (nodeCursor.Ok) {
			INodeLayout nodeLayout = graph.GetNodeLayout(nodeCursor.Node);
			minX = Math.Min(nodeLayout.X, minX);
			maxX = Math.Max(nodeLayout.X + nodeLayout.Width, maxX);
			minY = Math.Min(nodeLayout.Y, minY);
			maxY = Math.Max(nodeLayout.Y + nodeLayout.Height, maxY);
			nodeCursor.Next();
		}
		group.SetBounds(new YRectangle(minX, minY, maxX - minX, maxY - minY));
		switch (hierarchicLayout.LayoutOrientation) {
		case LayoutOrientation.LeftToRight:
			minX -= BorderPadding;
			maxX += Math.Max(BorderPadding, hierarchicLayout.MinimumLayerDistance);
			minY -= BorderPadding;
			maxY += BorderPadding;
			break;
		case LayoutOrientation.BottomToTop:
			minX -= BorderPadding;
			maxX += BorderPadding;
			minY -= Math.Max(BorderPadding, hierarchicLayout.MinimumLayerDistance);
			maxY += BorderPadding;
			break;
		case LayoutOrientation.RightToLeft:
			minX -= Math.Max(BorderPadding, hierarchicLayout.MinimumLayerDistance);
			maxX += BorderPadding;
			minY -= BorderPadding;
			maxY += BorderPadding;
			break;
		default:
			minX -= BorderPadding;
			maxX += BorderPadding;
			minY -= BorderPadding;
			maxY += Math.Max(BorderPadding, hierarchicLayout.MinimumLayerDistance);
			break;
		}
		double width = maxX - minX;
		double height = maxY - minY;
		graph.SetSize(upNode.Node, width, 1);
		graph.SetSize(downNode.Node, width, 1);
		graph.SetSize(leftNode.Node, 1, height);
		graph.SetSize(rightNode.Node, 1, height);
		graph.SetLocation(upNode.Node, minX, minY);
		graph.SetLocation(downNode.Node, minX, maxY);
		graph.SetLocation(leftNode.Node, minX, minY);
		graph.SetLocation(rightNode.Node, maxX, minY);
	}
	/// <summary>
	/// Prefers a descriptor set in the overlay, such as one from RelaxSegmentLengths, and otherwise
	/// uses the layout's default descriptor.
	/// </summary>
	private global::zaldaNia.Layout.Hierarchic.EdgeLayoutDescriptor GetEdgeLayoutDescriptor(Edge edge) {
		if (!edgeLayoutDescriptorMap.IsInactive()) {
			global::zaldaNia.Layout.Hierarchic.EdgeLayoutDescriptor edgeLayoutDescriptor = (global::zaldaNia.Layout.Hierarchic.EdgeLayoutDescriptor)edgeLayoutDescriptorMap.Get(edge);
			if (edgeLayoutDescriptor != null) {
				return edgeLayoutDescriptor;
			}
		}
		return hierarchicLayout.EdgeLayoutDescriptor;
	}
	/// <summary>
	/// North maps to Up, East to Right and West to Left; every other side, South included, maps to
	/// Down.
	/// </summary>
	private static Direction ToDirection(PortSide side) {
		switch (side) {
		case PortSide.North:
			return Direction.Up;
		default:
			return Direction.Down;
		case PortSide.East:
			return Direction.Right;
		case PortSide.West:
			return Direction.Left;
		}
	}
	/// <summary>
	/// Runs the algorithm of the first node, in cursor order, that has one. While it runs,
	/// sub-component ids, layer and sequence constraints, and the partition grid when present are
	/// removed, so the inner algorithm does not see them. Each provider that existed is put back
	/// afterwards.
	/// </summary>
	private void ApplySubComponentLayout(LayoutGraph graph) {
		IDataProvider layoutAlgorithms = graph.GetDataProvider(HierarchicLayout.SubComponentLayoutAlgorithmDpKey);
		if (layoutAlgorithms == null) {
			return;
		}
		ILayoutAlgorithm layoutAlgorithm = null;
		// Only the current group's members are visible at this point, so the algorithm is taken
		// from one of them.
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Node node = nodeCursor.Node;
			layoutAlgorithm = (ILayoutAlgorithm)layoutAlgorithms.Get(node);
			if (layoutAlgorithm != null) {
				break;
			}
			nodeCursor.Next();
		}
		if (layoutAlgorithm != null) {
			IDataProvider subComponentIds = graph.GetDataProvider(HierarchicLayout.SubComponentIdDpKey);
			graph.RemoveDataProvider(HierarchicLayout.SubComponentIdDpKey);
			IDataProvider layerConstraints = graph.GetDataProvider(LayerConstraintsKeys.LayerConstraintsKey);
			graph.RemoveDataProvider(LayerConstraintsKeys.LayerConstraintsKey);
			IDataProvider sequenceConstraints = graph.GetDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey);
			graph.RemoveDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey);
			IDataProvider partitionGrid = null;
			IDataProvider partitionCellIds = null;
			if (partitionCellIdMap != null) {
				partitionGrid = graph.GetDataProvider(PartitionGrid.PartitionGridDpKey);
				graph.RemoveDataProvider(PartitionGrid.PartitionGridDpKey);
				partitionCellIds = graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
				graph.RemoveDataProvider(PartitionGrid.PartitionCellIdDpKey);
			}
			layoutAlgorithm.ApplyLayout(graph);
			if (subComponentIds != null) {
				graph.AddDataProvider(HierarchicLayout.SubComponentIdDpKey, subComponentIds);
			}
			if (partitionGrid != null) {
				graph.AddDataProvider(PartitionGrid.PartitionGridDpKey, partitionGrid);
			}
			if (partitionCellIds != null) {
				graph.AddDataProvider(PartitionGrid.PartitionCellIdDpKey, partitionCellIds);
			}
			if (layerConstraints != null) {
				graph.AddDataProvider(LayerConstraintsKeys.LayerConstraintsKey, layerConstraints);
			}
			if (sequenceConstraints != null) {
				graph.AddDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey, sequenceConstraints);
			}
		}
	}
	/// <summary>
	/// Buckets nodes by sub-component id in first-seen order and builds one CollapsedNodeGroup per
	/// id. It then creates the overlays the group nodes need and checks that each group sits in one
	/// partition cell and one hierarchy level. It returns null when the provider is absent or no
	/// node has an id.
	/// </summary>
	private CollapsedNodeGroup[] CreateCollapsedGroups(LayoutGraph graph, IDataProvider subComponentIds, INodeMap nodeToGroup) {
		if (subComponentIds == null) {
			return null;
		}
		HashMap nodesById = new HashMap();
		ObjectArrayList ids = new ObjectArrayList();
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Node node = nodeCursor.Node;
			object id = subComponentIds.Get(node);
			if (id != null) {
				if (!nodesById.ContainsKey(id)) {
					nodesById[id] = new NodeList();
					ids.Add(id);
				}
				((NodeList)nodesById[id]).Add(node);
			}
			nodeCursor.Next();
		}
		if (ids.IsEmpty()) {
			return null;
		}
		bool incremental = hierarchicLayout.LayoutMode == LayoutMode.Incremental;
		IDataProvider parentIds = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
		GroupingSupport groupingSupport = null;
		NodeList groupNodes = null;
		IDataProvider groupNodeIds = null;
		// Grouping data is read only when parent ids exist; the overlay then lets each group node
		// take its members' parent.
		if (parentIds != null) {
			parentNodeIdMap = CreateTemporaryMap(graph, GroupingKeys.ParentNodeIdDpKey, true, false);
			groupingSupport = new GroupingSupport(graph);
			groupNodes = new NodeList();
			groupNodeIds = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
		}
		if (PartitionGrid.GetPartitionGrid(graph) != null) {
			partitionCellIdMap = CreateTemporaryMap(graph, PartitionGrid.PartitionCellIdDpKey, true, false);
		}
		// Any layer or sequence constraint or index provider leads to an overlay that records, for
		// each group node, its members' ids and nodes.
		if (graph.GetDataProvider(LayerConstraintsKeys.LayerConstraintsKey) != null || graph.GetDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey) != null || graph.GetDataProvider(HierarchicLayout.LayerIndexDpKey) != null || graph.GetDataProvider(HierarchicLayout.SequenceIndexDpKey) != null) {
			subComponentIdMap = CreateTemporaryMap(graph, HierarchicLayout.SubComponentIdDpKey, true, false);
		}
		if (graph.GetDataProvider(GivenLayersLayerer.LayerIdDpKey) != null) {
			layerIdMap = CreateTemporaryMap(graph, GivenLayersLayerer.LayerIdDpKey, true, false);
		}
		IDataProvider nodeIds = graph.GetDataProvider(LayoutKeys.NodeIdDpKey);
		CollapsedNodeGroup[] groups = new CollapsedNodeGroup[ids.Count];
		for (int i = 0; i < ids.Count; i++) {
			object groupId = ids[i];
			NodeList nodes = (NodeList)nodesById[groupId];
			CollapsedNodeGroup group = new CollapsedNodeGroup(groupId, graph, nodes);
			// In incremental mode the group is anchored at its first member's location.
			if (incremental) {
				group.SetAnchor(graph.GetLocation(nodes.FirstNode()));
			}
			groups[i] = group;
			object cellId = NoPartitionCell;
			if (partitionCellIdMap != null && partitionCellIdMap.Get(nodes.FirstNode()) != null) {
				cellId = partitionCellIdMap.Get(nodes.FirstNode());
			}
			object commonParent = null;
			INodeCursor groupCursor = nodes.Nodes();
			while (groupCursor.Ok) {
				Node member = groupCursor.Node;
				nodeToGroup.Set(member, group);
				object memberCellId = NoPartitionCell;
				if (partitionCellIdMap != null && partitionCellIdMap.Get(member) != null) {
					memberCellId = partitionCellIdMap.Get(member);
				}
				// Every member must share the first member's cell, with NoPartitionCell matching
				// only members without a cell, or ArgumentException is thrown.
				if (!cellId.Equals(memberCellId)) {
					throw new ArgumentException("Nodes in sub-component need to be in the same partition grid cell");
				}
				if (groupingSupport != null) {
					if (groupingSupport.IsGroupNode(member)) {
						groupNodes.Add(member);
					}
					// A member whose parent lies in a sub-component must share that parent's id.
					// Other members must all have the same parent, or all be top level.
					Node parent = groupingSupport.GetParent(member);
					if (parent != null && subComponentIds.Get(parent) != null) {
						if (!groupId.Equals(subComponentIds.Get(parent))) {
							throw new ArgumentException("Group node must not be in different sub-component than child node");
						}
					} else {
						object parentKey = (parent == null) ? NoParent : parent;
						if (commonParent == null) {
							commonParent = parentKey;
						} else if (commonParent != parentKey) {
							throw new ArgumentException("Nodes in sub-component must all belong to the same group hierarchy level");
						}
					}
				}
				groupCursor.Next();
			}
			// The group node joins the members' common parent in the grouping hierarchy, using the
			// parent's group node id.
			if (commonParent != null && commonParent != NoParent) {
				parentNodeIdMap.SetValue(group.GetGroupNode(), groupNodeIds.Get(commonParent));
			}
			if (cellId != NoPartitionCell) {
				partitionCellIdMap.SetValue(group.GetGroupNode(), cellId);
			}
			// The group node takes its first member's given layer id.
			if (layerIdMap != null) {
				layerIdMap.SetIntValue(group.GetGroupNode(), layerIdMap.GetInt(nodes.FirstNode()));
			}
			if (subComponentIdMap != null) {
				ObjectArrayList memberIds = new ObjectArrayList(nodes.Count);
				INodeCursor idCursor = nodes.Nodes();
				while (idCursor.Ok) {
					memberIds.Add(GetNodeId(idCursor.Node, nodeIds));
					idCursor.Next();
				}
				subComponentIdMap.SetValue(group.GetGroupNode(), new object[]
				{
					memberIds,
					nodes
				});
			}
		}
		// A group node that belongs to a sub-component must have every descendant in the same one.
		if (groupNodes != null && !groupNodes.IsEmpty()) {
			INodeCursor groupNodeCursor = groupNodes.Nodes();
			while (groupNodeCursor.Ok) {
				Node groupNode = groupNodeCursor.Node;
				object groupNodeId = subComponentIds.Get(groupNode);
				foreach (Node descendant in groupingSupport.GetDescendants(groupNode)) {
					if (!groupNodeId.Equals(subComponentIds.Get(descendant))) {
						throw new ArgumentException("Group is part of a sub-component but not all descendants are inthe same sub-component");
					}
				}
				groupNodeCursor.Next();
			}
		}
		if (groupingSupport != null) {
			groupingSupport.Dispose();
		}
		return groups;
	}
	/// <summary>
	/// Returns the registered node id when one exists and the node object itself otherwise.
	/// </summary>
	private static object GetNodeId(Node node, IDataProvider nodeIds) {
		if (nodeIds != null && nodeIds.Get(node) != null) {
			return nodeIds.Get(node);
		}
		return node;
	}
	/// <summary>
	/// Collects edges whose end groups differ. Edges inside one group, and edges with both ends
	/// outside any group, where both lookups give null, are skipped.
	/// </summary>
	private static ObjectArrayList CollectInterGroupEdges(LayoutGraph graph, IDataProvider nodeToGroup) {
		ObjectArrayList interGroupEdges = new ObjectArrayList();
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			CollapsedNodeGroup sourceGroup = (CollapsedNodeGroup)nodeToGroup.Get(edge.Source);
			CollapsedNodeGroup targetGroup = (CollapsedNodeGroup)nodeToGroup.Get(edge.Target);
			if (sourceGroup != targetGroup) {
				interGroupEdges.Add(new InterGroupEdge(edge, sourceGroup, targetGroup));
			}
			edgeCursor.Next();
		}
		return interGroupEdges;
	}
	/// <summary>
	/// Splits each inter-group edge at one-unit dummies and hides the original. An edge between two
	/// groups becomes source, source dummy, target dummy, target; an edge with one group end gets a
	/// single dummy on that end. The edge between them is recorded as the middle edge that the main
	/// run later routes.
	/// </summary>
	private void InsertDummyNodes(LayoutGraph graph, IList<object> interGroupEdges) {
		IToggleable iterator = CollectionExtensions.AsIterator(interGroupEdges);
		while (iterator.IsEnabled()) {
			InterGroupEdge interGroupEdge = (InterGroupEdge)iterator.GetValue();
			Edge originalEdge = interGroupEdge.GetEdge();
			CollapsedNodeGroup sourceGroup = interGroupEdge.GetSourceSubComponent();
			CollapsedNodeGroup targetGroup = interGroupEdge.GetTargetSubComponent();
			if (sourceGroup != null && targetGroup != null) {
				Node sourceDummy = graph.CreateNode();
				Node targetDummy = graph.CreateNode();
				graph.SetSize(sourceDummy, 1, 1);
				graph.SetSize(targetDummy, 1, 1);
				interGroupEdge.SetSourceDummy(sourceDummy);
				interGroupEdge.SetTargetDummy(targetDummy);
				sourceGroup.AddSourceEdge(interGroupEdge);
				targetGroup.AddTargetEdge(interGroupEdge);
				graph.CreateEdge(originalEdge.Source, sourceDummy);
				Edge middleEdge = graph.CreateEdge(sourceDummy, targetDummy);
				interGroupEdge.SetMiddleEdge(middleEdge);
				graph.CreateEdge(targetDummy, originalEdge.Target);
			} else {
				Node dummy = graph.CreateNode();
				graph.SetSize(dummy, 1, 1);
				if (sourceGroup != null) {
					interGroupEdge.SetSourceDummy(dummy);
					graph.CreateEdge(originalEdge.Source, dummy);
					Edge middleEdge = graph.CreateEdge(dummy, originalEdge.Target);
					interGroupEdge.SetMiddleEdge(middleEdge);
					sourceGroup.AddSourceEdge(interGroupEdge);
				} else if (targetGroup != null) {
					interGroupEdge.SetTargetDummy(dummy);
					Edge middleEdge = graph.CreateEdge(originalEdge.Source, dummy);
					interGroupEdge.SetMiddleEdge(middleEdge);
					graph.CreateEdge(dummy, originalEdge.Target);
					targetGroup.AddTargetEdge(interGroupEdge);
				}
			}
			graph.Hide(originalEdge);
		}
	}
}
