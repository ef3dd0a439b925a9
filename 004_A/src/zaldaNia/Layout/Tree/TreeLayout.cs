using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Tree
{
	/// <summary>
	///	<para>
	///	 Tree layout algorithm that arranges a tree bottom-up, subtree by subtree.
	///	</para>
	///	<para>
	///	 Each subtree is placed by an <see cref="zaldaNia.Layout.Tree.INodePlacer">INodePlacer</see>.
	///	 Inner nodes use <see cref="zaldaNia.Layout.Tree.TreeLayout.DefaultNodePlacer" /> and leaves use
	///	 <see cref="zaldaNia.Layout.Tree.TreeLayout.DefaultLeafPlacer" /> unless a placer is registered for the node
	///	 with <see cref="zaldaNia.Layout.Tree.TreeLayout.NodePlacerDpKey" />.
	///	 Ports are assigned by <see cref="zaldaNia.Layout.Tree.TreeLayout.DefaultPortAssignment" /> or by the
	///	 port assignment registered with <see cref="zaldaNia.Layout.Tree.TreeLayout.PortAssignmentDpKey" />.
	///	 The children of a node can be ordered with <see cref="zaldaNia.Layout.Tree.TreeLayout.DefaultOutEdgeComparer" />
	///	 or a comparer registered with <see cref="zaldaNia.Layout.Tree.TreeLayout.OutEdgeComparerDpKey" />.
	///	</para>
	///	<para>
	///	 Optionally, group nodes, nodes with multiple parents, node labels and edge labels are considered.
	///	</para>
	///	</summary>
	public class TreeLayout : MultiStageLayout
	{
		private INodeMap subtreeShapeMap;
		private INodeMap connectorDirectionMap;
		private IDataProvider nodeShapeProvider;
		private DataProviderWrapper nodePlacerWrapper;
		private IDataProvider subtreeShapeProvider;
		private DataProviderWrapper portAssignmentWrapper;
		private DataProviderWrapper outEdgeComparerWrapper;
		private IEdgeMap sourcePortConstraintMap;
		private IEdgeMap targetPortConstraintMap;
		private IEdgeMap sourceGroupIdMap;
		private IEdgeMap targetGroupIdMap;
		private IDataProvider nodePlacerMap;
		private INodeMap nodePlacerCache;
		protected LayoutGraph graph;
		private INodePlacer defaultNodePlacer;
		private INodePlacer defaultLeafPlacer;
		private IPortAssignment defaultPortAssignment;
		private System.Collections.Generic.IComparer<object> defaultOutEdgeComparer;
		private double labelSpacing = 2d;
		private double labelDistance = 5d;
		private bool considerNodeLabels;
		private bool integratedEdgeLabeling;
		private bool groupingSupported = true;
		private INodeMap ancestorGroupsMap;
		private INodeMap groupAncestorMap;
		private GroupingSupport groupingSupport;
		private IEdgeMap reversedEdgesMap;

		/// <summary>
		///	The key of the data provider that marks the node which is used as root of the tree.
		///	 <br />
		///	 The boolean value returned for a specific node states, if the node
		///	 is the selected root node.
		///	 </summary>
		public static readonly NodeDpKey<bool> SelectedRootDpKey = new NodeDpKey<bool>(typeof(TreeLayout), "SelectedRootDpKey");
		private AbortHandler abortHandler;
		private readonly EdgeLabelOrientationSupport edgeLabelOrientationSupport;
		private bool multiParentAllowed;
		private TreeLayoutNodeGrouper nodeGrouper;
		private HashSet originalNodes;
		private bool hasHalos;
		private INodeMap compactProcessorMap;
		private IDataProvider edgeLabelProvider;
		private IDataProvider nodeLabelProvider;
		private IDataProvider haloProvider;

		/// <summary>
		///	The key of the data provider that marks critical edges.
		///	 An edge with a value greater than zero is critical; among several critical out-edges of a node
		///	 the one with the highest value has priority.
		///	</summary>
		public static readonly EdgeDpKey<int> CriticalEdgeDpKey = new EdgeDpKey<int>(typeof(TreeLayout), "CriticalEdgeDpKey");

		/// <summary>
		///	Creates a new instance of TreeLayout.
		///	 The instance will use some
		///	 <see cref="zaldaNia.Layout.Tree.DefaultNodePlacer">DefaultNodePlacer</see>
		///	 as its <see cref="zaldaNia.Layout.Tree.INodePlacer">NodePlacer</see> instance and as well as
		///	 some <see cref="zaldaNia.Layout.Tree.LeafNodePlacer">LeafNodePlacer</see> for its leaf nodes.
		///	</summary>
		public TreeLayout()
		{
			defaultLeafPlacer = new LeafNodePlacer();
			nodeShapeProvider = new NodeShapeDataProvider(this);
			subtreeShapeProvider = new SubtreeShapeDataProvider(this);
			defaultOutEdgeComparer = null;
			defaultPortAssignment = new DefaultPortAssignment();
			defaultNodePlacer = new DefaultNodePlacer();
			// Grouping is supported by default, so the stage that hides groups starts disabled.
			HideGroupsStageEnabled = !GroupingSupported;
			OrientationLayout orientationLayout = new OrientationLayout();
			// Edge labels are handled by this layout itself, so the orientation stage does not
			// consider them.
			orientationLayout.ConsiderEdgeLabels = false;
			OrientationLayout = orientationLayout;
			edgeLabelOrientationSupport = new PortLabelOrientationSupport();
		}

		/// <summary>
		///	<para>Returns the processor of the compact node placer that was registered for the given node.</para>
		/// </summary>
		/// <param name="node">The node whose processor shall be determined</param>
		/// <returns>
		///	<para>The processor for this node or null, if there is none</para>
		/// </returns>
		internal virtual CompactNodePlacer.CompactNodePlacerProcessor GetCompactNodePlacerProcessor(Node node)
		{
			// The map exists only during a layout. Outside one there are no processors and null is
			// returned.
			if (compactProcessorMap != null)
			{
				return (CompactNodePlacer.CompactNodePlacerProcessor) compactProcessorMap.Get(node);
			}
			return null;
		}

		/// <summary>
		///	<para>Registers a processor of the compact node placer for a node.</para>
		/// </summary>
		/// <param name="node">The node whose processor shall be set</param>
		/// <param name="processor">The processor</param>
		internal virtual void SetCompactNodePlacerProcessor(Node node, CompactNodePlacer.CompactNodePlacerProcessor processor)
		{
			// Outside a layout the call has no effect.
			if (compactProcessorMap != null)
			{
				compactProcessorMap.Set(node, processor);
			}
		}

		/// <summary>
		///	<para>Returns the helper that resolves the preferred placements of edge labels.</para>
		/// </summary>
		internal virtual EdgeLabelOrientationSupport GetEdgeLabelOrientationSupport()
		{
			return edgeLabelOrientationSupport;
		}

		/// <summary>
		///	<para>Returns the data provider for the edge label layouts.</para>
		/// </summary>
		internal virtual IDataProvider GetEdgeLabelDP()
		{
			return edgeLabelProvider;
		}

		/// <summary>
		///	<para>Returns the data provider for the node label layouts.</para>
		/// </summary>
		internal virtual IDataProvider GetNodeLabelDP()
		{
			return nodeLabelProvider;
		}

		/// <summary>
		///	<para>Returns the map that marks the edges which were reversed to direct the tree.</para>
		/// </summary>
		internal virtual IEdgeMap GetEdgeReversedMap()
		{
			return reversedEdgesMap;
		}

		public virtual bool GroupingSupported
		{
			set
			{
				groupingSupported = value;
				// Turning grouping support off lets the multi-stage layout hide groups before this
				// layout runs.
				HideGroupsStageEnabled = !value;
			}
		    get
			{
				return groupingSupported;
			}
		}

		public override bool ComponentLayoutEnabled
		{
		    set
			{
				base.ComponentLayoutEnabled = value;
			}
		}

		public override bool ParallelEdgeRouterEnabled
		{
		    set
			{
				base.ParallelEdgeRouterEnabled = value;
			}
		}

		public override bool SelfLoopRouterEnabled
		{
		    set
			{
				base.SelfLoopRouterEnabled = value;
			}
		}

		/// <summary>
		///	Tests whether the the given graph is a tree. Group nodes that contain other nodes are ignored
		///	 if groups are considered.
		///	</summary>
		///	<param name="graph">graph to test whether it is a tree</param>
		///	<param name="considerGroups">flag indicating whether node groups will be
		///	  considered in the layout process</param>
		///	<param name="allowMultiParents">flag indicating whether
		///	  nodes with multiple parents are allowed</param>
		///	<returns>true, if the given graph can be interpreted as a tree, false otherwise</returns>
		internal static bool CheckIsTree(LayoutGraph graph, bool considerGroups, bool allowMultiParents)
		{
			if (graph == null)
			{
				return false;
			}
			LayoutGraphHider groupHider = null;
			if (considerGroups && GroupingSupport.IsGrouped(graph))
			{
				groupHider = new LayoutGraphHider(graph);
				IDataProvider parentIds = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
				HashSet parentIdSet = new HashSet();
				INodeCursor parentCursor = graph.GetNodeCursor();
				while (parentCursor.Ok)
				{
					// Collects the ids of all nodes that are parents of some node. The set is used
					// to find groups that actually contain nodes.
					parentIdSet.TryAdd(parentIds.Get(parentCursor.Node));
					parentCursor.Next();
				}
				IDataProvider nodeIds = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
				IDataProvider groupFlags = graph.GetDataProvider(GroupingKeys.GroupDpKey);
				INodeCursor groupCursor = graph.GetNodeCursor();
				while (groupCursor.Ok)
				{
					Node node = groupCursor.Node;
					// Only non-empty groups are hidden. Empty group nodes stay and count as normal
					// tree nodes.
					if (groupFlags.GetBool(node) && parentIdSet.Contains(nodeIds.Get(node)))
					{
						groupHider.Hide(node);
					}
					groupCursor.Next();
				}
			}
			// Both checks are done while inner groups are hidden. They are shown again before
			// returning, so the caller's graph is unchanged.
			bool isMultiParentTree = allowMultiParents && TreeLayoutNodeGrouper.CheckIsTree(graph);
			bool isTree = Trees.IsTree(graph);
			if (groupHider != null)
			{
				groupHider.UnhideAll();
			}
			return isTree || isMultiParentTree;
		}

		/// <summary>
		///	Returns all group nodes ordered so that inner groups come before their enclosing groups.
		///	</summary>
		private NodeList GetGroupsBottomUp(GroupingSupport grouping)
		{
			NodeList groups = new NodeList();
			// Depth-first walk of the group hierarchy that records only nodes with children.
			// Reversing the list puts every inner group before the groups around it.
			NodeList pending = grouping.GetChildren(grouping.Root);
			while (!pending.IsEmpty())
			{
				Node node = pending.PopNode();
				if (grouping.HasChildren(node))
				{
					groups.Add(node);
					pending.AddAll(grouping.GetChildren(node));
				}
			}
			// Inner groups come first, so later wrapping and padding process nested groups before
			// their enclosing ones.
			groups.Reverse();
			return groups;
		}

		/// <summary>
		///	Arranges the given graph as a tree.
		/// </summary>
		///	<param name="graph">the graph to layout</param>
		public override void ApplyLayoutCore(LayoutGraph graph)
		{
			// The input must be a tree, optionally with multiple parents. Inner group nodes are
			// ignored when grouping is supported. Otherwise layout stops before any temporary data
			// is created.
			if (!CheckIsTree(graph, GroupingSupported, MultiParentAllowed))
			{
				throw new InvalidGraphStructureException("Graph is not a tree");
			}
			abortHandler = AbortHandler.GetFromGraph(graph);
			// The node set is stored before any node is added or hidden. Placers can later tell
			// input nodes from helper nodes.
			RegisterOriginalNodes(graph);
			bool groupingEnabled = GroupingSupport.IsGrouped(graph) && groupingSupported;
			groupingSupport = null;
			NodeList groupNodes = null;
			LayoutGraphHider groupHider = null;
			if (groupingEnabled)
			{
				groupingSupport = new GroupingSupport(graph);
				groupNodes = GetGroupsBottomUp(groupingSupport);
				groupHider = new LayoutGraphHider(graph);
				// Group nodes are hidden while the tree is laid out. They are shown again and
				// sized around their contents at the end.
				groupHider.Hide(groupNodes);
			}
			// When the graph holds nothing but group nodes, nothing is left to lay out. The groups
			// are restored and the method returns before any map is created, so the finally block
			// is not reached.
			if (groupingEnabled && graph.Empty && !groupNodes.IsEmpty())
			{
				groupHider.UnhideAll();
				groupingSupport.Dispose();
				groupingSupport = null;
				return;
			}
			this.graph = graph;
			subtreeShapeMap = graph.CreateNodeMap();
			connectorDirectionMap = graph.CreateNodeMap();
			INodeMap processorMap = graph.CreateNodeMap();
			// The current providers are kept in locals because CreatePortConstraintMaps replaces
			// them with writable copies. The finally block puts the originals back or removes the
			// keys.
			IDataProvider sourcePortConstraints = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
			IDataProvider targetPortConstraints = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
			IDataProvider sourceGroupIds = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
			IDataProvider targetGroupIds = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
			// Node ids are kept so that the finally block can register the same provider again
			// under its key.
			IDataProvider nodeIds = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
			nodePlacerMap = graph.GetDataProvider(NodePlacerDpKey);
			CreatePortConstraintMaps(graph, sourcePortConstraints, targetPortConstraints, sourceGroupIds, targetGroupIds);
			TreeLayoutContextFactory contextFactory = null;
			TreeLayoutContext context = null;
			try
			{
				// Directing and reversing are two steps. DirectTree returns the graph unchanged,
				// and ReverseEdges then flips the recorded edges together with their port data.
				EdgeList reversedEdges = DirectTree();
				ReverseEdges(reversedEdges);
				reversedEdgesMap = graph.CreateEdgeMap();
				IEdgeCursor reversedCursor = reversedEdges.Edges();
				while (reversedCursor.Ok)
				{
					Edge edge = reversedCursor.Edge;
					reversedEdgesMap.Set(edge, true);
					reversedCursor.Next();
				}
				// The node grouper merges nodes with several parents. The grouping structure
				// changes with it, so the GroupingSupport is rebuilt with groups shown and then
				// the groups are hidden again.
				if (MultiParentAllowed)
				{
					nodeGrouper = new TreeLayoutNodeGrouper(graph);
					if (groupingEnabled)
					{
						groupHider.UnhideAll();
						groupingSupport.Dispose();
						groupingSupport = new GroupingSupport(graph);
						groupHider.Hide(groupNodes);
					}
				}
				nodePlacerWrapper = DataProviderWrapper.CreateForNodes(graph, NodePlacerDpKey);
				portAssignmentWrapper = DataProviderWrapper.CreateForNodes(graph, PortAssignmentDpKey);
				outEdgeComparerWrapper = DataProviderWrapper.CreateForNodes(graph, OutEdgeComparerDpKey);
				nodePlacerCache = Maps.CreateHashedNodeMap();
				compactProcessorMap = graph.CreateNodeMap();
				// Compact node placers look up the layout instance through this graph-wide
				// constant provider. It is removed in the finally block.
				graph.AddDataProvider(CompactNodePlacer.layouterInstanceDpKey, DataProviders.CreateConstantDataProvider(this));
				nodeLabelProvider = graph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey);
				edgeLabelProvider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
				hasHalos = NodeHalo.HasHalos(graph);
				if (hasHalos)
				{
					haloProvider = graph.GetDataProvider(NodeHalo.NodeHaloDpKey);
				}
				// The root is taken after the edges are directed, so it is the node without an
				// incoming edge.
				Node root = Trees.GetRoot(graph);
				IList<object> processors = null;
				if (groupingEnabled)
				{
					// Depths are measured from the root and are used to find the lowest common
					// ancestor of a group's leaves.
					INodeMap depthMap = ComputeNodeDepths(graph, root);
					ancestorGroupsMap = graph.CreateNodeMap();
					groupAncestorMap = graph.CreateNodeMap();
					INodeCursor cursor = groupNodes.Nodes();
					while (cursor.Ok)
					{
						Node group = cursor.Node;
						// Groups without leaf descendants get no ancestor and are not wrapped.
						NodeList descendantLeafNodes = GetDescendantLeaves(group, groupingSupport);
						if (!descendantLeafNodes.IsEmpty())
						{
							// The lowest common ancestor of all leaves in the group is the tree
							// node whose placer gets wrapped for that group. Several groups can
							// share one ancestor; they are kept in a list in bottom-up order.
							Node lca = GetCommonAncestor(root, descendantLeafNodes, depthMap);
							groupAncestorMap.Set(group, lca);
							if (ancestorGroupsMap.Get(lca) == null)
							{
								NodeList groupsOfAncestor = new NodeList(group);
								ancestorGroupsMap.Set(lca, groupsOfAncestor);
							}
							else
							{
								((NodeList) ancestorGroupsMap.Get(lca)).Add(group);
							}
						}
						cursor.Next();
					}
				}
				// Processors must exist before the context is created and compact processors are
				// initialized. CollectProcessors reuses the processors created here.
				CreateProcessors(root, processorMap);
				contextFactory = new TreeLayoutContextFactory(this);
				context = contextFactory.CreateContext(graph);
				InitializeCompactProcessors(root);
				processors = CollectProcessors(root, graph, processorMap);
				// Layer padding is adjusted only when layered placers have stored layer data, and
				// only after CollectProcessors has run their pre-processing.
				if (groupingEnabled && !groupNodes.IsEmpty() && graph.GetDataProvider(LayeredNodePlacer.DistanceToParentKey) != null)
				{
					AdjustLayerPaddingForGroups(groupNodes);
				}
				LayoutTree(root);
				// Labels are moved to absolute coordinates before the processors' PostProcess, so
				// post-processing sees final label positions.
				RunPostProcessing(graph, processors);
				if (MultiParentAllowed)
				{
					// Labels of hidden duplicate nodes are translated too, before RestoreGraph
					// shows these nodes again.
					TranslateNodeLabels(graph, nodeGrouper.CreateHiddenNodeCursor());
					nodeGrouper.RestoreGraph(graph);
				}
				// The second reversal restores the input edge directions and swaps port data back.
				ReverseEdges(reversedEdges);
				new RemoveCollinearBendsStage().ApplyLayout(graph);
				if (groupingEnabled)
				{
					groupHider.UnhideAll();
					// Group bounds are computed with a layout that moves no nodes and routes no
					// inter-edges. Only group sizes are changed, with labels included by
					// LabelAwareBoundsCalculator.
					new NoInterEdgeRouteLayout(RecursiveGroupLayout.NullLayout)
						{
							ConsiderEmptyGroups = false, GroupBoundsCalculator = new LabelAwareBoundsCalculator(this),
						}.ApplyLayout(graph);
					graph.DisposeNodeMap(ancestorGroupsMap);
					graph.DisposeNodeMap(groupAncestorMap);
					ancestorGroupsMap = null;
					groupAncestorMap = null;
					groupingSupport.Dispose();
					groupingSupport = null;
				}
			}
			finally
			{
				// Cleanup runs even if placement throws. The field wrappers are set to null so
				// that the getters fall back to the defaults outside a layout.
				portAssignmentWrapper.Dispose();
				portAssignmentWrapper = null;
				graph.DisposeNodeMap(processorMap);
				graph.RemoveDataProvider(CompactNodePlacer.layouterInstanceDpKey);
				graph.DisposeNodeMap(compactProcessorMap);
				nodePlacerWrapper.Dispose();
				nodePlacerWrapper = null;
				if (contextFactory != null)
				{
					contextFactory.DisposeContext(context, graph);
				}
				graph.DisposeEdgeMap(sourcePortConstraintMap);
				graph.DisposeEdgeMap(targetPortConstraintMap);
				graph.DisposeEdgeMap(sourceGroupIdMap);
				graph.DisposeEdgeMap(targetGroupIdMap);
				outEdgeComparerWrapper.Dispose();
				outEdgeComparerWrapper = null;
				// Each provider replaced at the start is registered again. A key that had no
				// provider before is removed, so the temporary maps do not stay on the graph.
				if (sourcePortConstraints != null)
				{
					graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraints);
				}
				else
				{
					graph.RemoveDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
				}
				if (targetPortConstraints != null)
				{
					graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraints);
				}
				else
				{
					graph.RemoveDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
				}
				if (sourceGroupIds != null)
				{
					graph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, sourceGroupIds);
				}
				else
				{
					graph.RemoveDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
				}
				if (targetGroupIds != null)
				{
					graph.AddDataProvider(PortConstraintKeys.TargetGroupIdDpKey, targetGroupIds);
				}
				else
				{
					graph.RemoveDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
				}
				if (nodeIds != null)
				{
					graph.AddDataProvider(GroupingKeys.NodeIdDpKey, nodeIds);
				}
				if (reversedEdgesMap != null)
				{
					graph.DisposeEdgeMap(reversedEdgesMap);
					reversedEdgesMap = null;
				}
				// After an exception the hidden groups are shown again and the group data released.
				if (groupingSupport != null)
				{
					groupHider.UnhideAll();
					if (ancestorGroupsMap != null)
					{
						graph.DisposeNodeMap(ancestorGroupsMap);
						graph.DisposeNodeMap(groupAncestorMap);
						ancestorGroupsMap = null;
						groupAncestorMap = null;
					}
					groupingSupport.Dispose();
					groupingSupport = null;
				}
				// this.graph is used here instead of the parameter. Both refer to the same graph
				// because it was assigned before the try block.
				this.graph.DisposeNodeMap(connectorDirectionMap);
				this.graph.DisposeNodeMap(subtreeShapeMap);
				connectorDirectionMap = null;
				subtreeShapeMap = null;
				this.graph = null;
			}
		}

		private void RegisterOriginalNodes(LayoutGraph layoutGraph)
		{
			originalNodes = new HashSet();
			INodeCursor cursor = layoutGraph.GetNodeCursor();
			while (cursor.Ok)
			{
				Node node = cursor.Node;
				originalNodes.TryAdd(node);
				cursor.Next();
			}
		}

		/// <summary>
		///	Creates temporary edge maps which will be filled with the additional edge information passed to the
		///	 algorithm via
		///	 data providers.
		///	 The source and target port constraints are retrieved via <see cref="zaldaNia.Layout.PortConstraintKeys.SourcePortConstraintDpKey">SourcePortConstraintDpKey</see>,
		///	 and
		///	 <see cref="zaldaNia.Layout.PortConstraintKeys.TargetPortConstraintDpKey">TargetPortConstraintDpKey</see>
		///	 respectively. In addition the data providers registered for
		///	 <see cref="zaldaNia.Layout.PortConstraintKeys.SourceGroupIdDpKey">SourceGroupIdDpKey</see>
		///	  and <see cref="zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey">TargetGroupIdDpKey</see>
		///	 are copied. The maps are registered with the graph in place of the original providers.
		///	</summary>
		private void CreatePortConstraintMaps(LayoutGraph layoutGraph, IDataProvider sourcePortConstraints, IDataProvider targetPortConstraints, 
			IDataProvider sourceGroupIds, IDataProvider targetGroupIds)
		{
			sourcePortConstraintMap = layoutGraph.CreateEdgeMap();
			targetPortConstraintMap = layoutGraph.CreateEdgeMap();
			sourceGroupIdMap = layoutGraph.CreateEdgeMap();
			targetGroupIdMap = layoutGraph.CreateEdgeMap();
			IEdgeCursor cursor = layoutGraph.GetEdgeCursor();
			while (cursor.Ok)
			{
				Edge edge = cursor.Edge;
				// Only non-null values are copied, so an edge without a value also reads null from
				// the copy.
				if (sourcePortConstraints != null && sourcePortConstraints.Get(edge) != null)
				{
					sourcePortConstraintMap.Set(edge, sourcePortConstraints.Get(edge));
				}
				if (targetPortConstraints != null && targetPortConstraints.Get(edge) != null)
				{
					targetPortConstraintMap.Set(edge, targetPortConstraints.Get(edge));
				}
				if (sourceGroupIds != null && sourceGroupIds.Get(edge) != null)
				{
					sourceGroupIdMap.Set(edge, sourceGroupIds.Get(edge));
				}
				if (targetGroupIds != null && targetGroupIds.Get(edge) != null)
				{
					targetGroupIdMap.Set(edge, targetGroupIds.Get(edge));
				}
				cursor.Next();
			}
			// The copies replace the input providers for the whole layout. Edge reversal writes
			// into these copies and not into the caller's data.
			layoutGraph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraintMap);
			layoutGraph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraintMap);
			layoutGraph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, sourceGroupIdMap);
			layoutGraph.AddDataProvider(PortConstraintKeys.TargetGroupIdDpKey, targetGroupIdMap);
		}

		private void AdjustLayerPaddingForGroups(NodeList groupNodes)
		{
			IDataProvider layerProvider = graph.GetDataProvider(LayeredNodePlacer.DistanceToParentKey);
			IDataProvider insetsProvider = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
			IDataProvider minimumSizeProvider = graph.GetDataProvider(GroupingKeys.MinimumNodeSizeDpKey);
			if (layerProvider != null && insetsProvider != null)
			{
				INodeMap topPaddingMap = Maps.CreateIndexNodeMap(new double[graph.NodeCount]);
				INodeMap bottomPaddingMap = Maps.CreateIndexNodeMap(new double[graph.NodeCount]);
				INodeCursor cursor = groupNodes.Nodes();
				while (cursor.Ok)
				{
					Node group = cursor.Node;
					Insets insets = LangSupport.ToInsets(insetsProvider.Get(group));
					NodeHalo halo = NodeHalo.GetHalo(graph, group);
					// A group needs padding only if it has insets, a non-zero halo or a minimum
					// size.
					if (insets != null || !NodeHalo.ZeroHalo.Equals(halo) || (minimumSizeProvider != null && minimumSizeProvider.Get(group) != null))
					{
						// Start values make the first leaf with a layer become both the top and
						// the bottom entry.
						int topIndex = int.MaxValue;
						int bottomIndex = int.MinValue;
						NodeList topNodes = new NodeList();
						NodeList bottomNodes = new NodeList();
						INodeCursor leafCursor = GetDescendantLeaves(group, 
						groupingSupport).Nodes();
						while (leafCursor.Ok)
						{
							Node leaf = leafCursor.Node;
							LayeredNodePlacer.Layer layer = (LayeredNodePlacer.Layer) layerProvider.Get(leaf);
							if (layer != null)
							{
								// Keeps all leaves in the deepest layer. A deeper layer discards
								// the leaves collected so far, and the same layer adds to them.
								if (layer.GetIndex() >= bottomIndex)
								{
									if (layer.GetIndex() > bottomIndex)
									{
										bottomIndex = layer.GetIndex();
										bottomNodes.Clear();
									}
									bottomNodes.Add(leaf);
								}
								if (layer.GetIndex() <= topIndex)
								{
									if (layer.GetIndex() < topIndex)
									{
										topIndex = layer.GetIndex();
										topNodes.Clear();
									}
									topNodes.Add(leaf);
								}
							}
							leafCursor.Next();
						}
						// Missing height up to the minimum size is split evenly between top and
						// bottom. Example: minimum height 100 and height 60 add 20 above and 20
						// below.
						double padding = 0d;
						if (minimumSizeProvider != null)
						{
							YDimension minimumSize = (YDimension) minimumSizeProvider.Get(group);
							if (minimumSize != null)
							{
								double minimumHeight = minimumSize.HeightValue;
								double height = graph.GetBoundingBox(group).Height;
								if (height < minimumHeight)
								{
									padding = minimumHeight - height;
								}
							}
						}
						INodeCursor topCursor = topNodes.Nodes();
						while (topCursor.Ok)
						{
							Node node = topCursor.Node;
							// Padding adds up over nested groups. Inner groups are processed
							// first, so a node at the edge of several groups gets the sum of their
							// insets.
							double currentTop = topPaddingMap.GetDouble(node);
							double insetTop = insets != null ? insets.Top : 0d;
							topPaddingMap.SetDouble(node, currentTop + insetTop + halo.Top + padding / 2);
							topCursor.Next();
						}
						INodeCursor bottomCursor = bottomNodes.Nodes();
						while (bottomCursor.Ok)
						{
							Node node = bottomCursor.Node;
							double currentBottom = bottomPaddingMap.GetDouble(node);
							double insetBottom = insets != null ? insets.bottom : 0d;
							bottomPaddingMap.SetDouble(node, currentBottom + insetBottom + halo.bottom + padding / 2);
							bottomCursor.Next();
						}
					}
					cursor.Next();
				}
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					LayeredNodePlacer.Layer layer = (LayeredNodePlacer.Layer) layerProvider.Get(node);
					if (layer != null)
					{
						INodePlacer nodePlacer = GetNodePlacer(node);
						// A placer wrapped for groups is unwrapped, so layer padding applies
						// whenever the inner placer is layered.
						if (nodePlacer is LabelAwareNodePlacer)
						{
							nodePlacer = ((LabelAwareNodePlacer) nodePlacer).GetInnerPlacer();
						}
						if (nodePlacer is LayeredNodePlacer)
						{
							layer.AddNodeWithPadding(node, this, ((LayeredNodePlacer) nodePlacer).ModificationMatrix,
							topPaddingMap.GetDouble(node),
							                      bottomPaddingMap.GetDouble(node));
						}
					}
					nodeCursor.Next();
				}
			}
		}

		private INodeMap ComputeNodeDepths(Graph treeGraph, Node root)
		{
			INodeMap nodeDepths = Maps.CreateIndexNodeMap(new int[treeGraph.NodeCount]);
			NodeList[] layers = Bfs.GetLayers(treeGraph, new NodeList(root));
			for (int i = 0; i < layers.Length; i++)
			{
				INodeCursor cursor = layers[i].Nodes();
				while (cursor.Ok)
				{
					nodeDepths.SetInt(cursor.Node, i);
					cursor.Next();
				}
			}
			return nodeDepths;
		}

		private static Node GetLowestCommonAncestor(Node first, Node second, INodeMap depthMap)
		{
			// Depths decide which node climbs. The deeper node moves up until both are at the same
			// depth, then both move up together until they meet.
			if (first == second)
			{
				return first;
			}
			Node firstAncestor = first;
			Node secondAncestor = second;
			while (depthMap.GetInt(firstAncestor) < depthMap.GetInt(secondAncestor))
			{
				// FirstInEdge is the parent because the tree is directed from the root when this
				// is called.
				secondAncestor = secondAncestor.FirstInEdge.Source;
			}
			while (depthMap.GetInt(firstAncestor) > depthMap.GetInt(secondAncestor))
			{
				firstAncestor = firstAncestor.FirstInEdge.Source;
			}
			while (firstAncestor != secondAncestor)
			{
				firstAncestor = firstAncestor.FirstInEdge.Source;
				secondAncestor = secondAncestor.FirstInEdge.Source;
			}
			return firstAncestor;
		}

		private static Node GetCommonAncestor(Node root, NodeList nodes, INodeMap depthMap)
		{
			// The list must not be empty. The caller checks this before calling.
			Node ancestor = nodes.FirstNode();
			INodeCursor cursor = nodes.Nodes();
			while (cursor.Ok)
			{
				Node node = cursor.Node;
				ancestor = GetLowestCommonAncestor(ancestor, node, depthMap);
				// Once the root is reached no smaller common ancestor can exist, so the remaining
				// nodes are skipped.
				if (ancestor == root)
				{
					break;
				}
				cursor.Next();
			}
			return ancestor;
		}

		private NodeList GetDescendantLeaves(Node group, GroupingSupport grouping)
		{
			NodeList descendants = grouping.GetDescendants(group);
			NodeList leaves = new NodeList();
			INodeCursor cursor = descendants.Nodes();
			while (cursor.Ok)
			{
				Node node = cursor.Node;
				// Leaves here are nodes without group children. Group nodes that contain other
				// nodes are skipped.
				if (!grouping.HasChildren(node))
				{
					leaves.Add(node);
				}
				cursor.Next();
			}
			return leaves;
		}

		///	Sorts the out-edges and determines the child connectors of all nodes, then places the subtrees
		///	bottom-up and finally moves them to their absolute positions.
		private void LayoutTree(Node root)
		{
			// Children come before parents in this array, so the first loop (back to front)
			// handles parents before their children. Each node's out-edges are sorted and its
			// child connectors are fixed before any subtree is placed.
			Node[] roots = GetRootsArray(root);
			for (int i = roots.Length - 1; i >= 0; i--)
			{
				Node node = roots[i];
				if (node.OutDegree > 0)
				{
					IComparer<object> comparer = GetOutEdgeComparer(node);
					if (comparer != null)
					{
						node.SortOutEdges(comparer);
					}
					GetNodePlacer(node).DetermineChildConnectors(node, connectorDirectionMap);
				}
			}
			// Front to back means leaves first. A subtree is placed only after the shapes of all
			// its children exist, and it places those children relative to itself.
			for (int i = 0; i < roots.Length; i++)
			{
				Node node = roots[i];
				// The child shape origins are recorded before the parent is placed, so that
				// ComputeChildShifts afterwards can turn them into the distance each child was
				// moved.
				StoreChildOrigins(node);
				SubtreeShape subtreeShape = LayoutRoot(node);
				subtreeShapeMap.Set(node, subtreeShape);
				ComputeChildShifts(node);
			}
			// Back to front again, root first. A parent's shift already includes all shifts of its
			// ancestors when its children add it, so every subtree ends up at absolute
			// coordinates.
			for (int i = roots.Length - 1; i >= 0; i--)
			{
				double parentShiftX = 0;
				double parentShiftY = 0;
				Node node = roots[i];
				// The root has no parent and receives no extra shift.
				if (node != root)
				{
					Node predecessor = node.FirstInEdge.Source;
					SubtreeShape parentShape = GetSubtreeShape(predecessor);
					parentShiftX = parentShape.shiftX;
					parentShiftY = parentShape.shiftY;
				}
				SubtreeShape subtreeShape = GetSubtreeShape(node);
				// The shift stored here is the total of this subtree and all its ancestors.
				// MoveSubtree uses it for the bends of the out-edges. Example: a child moved by 10
				// under a parent that was moved by 30 stores 40.
				subtreeShape.shiftX = subtreeShape.shiftX + parentShiftX;
				subtreeShape.shiftY = subtreeShape.shiftY + parentShiftY;
				MoveSubtree(node, parentShiftX, parentShiftY);
			}
		}

		private void CreateProcessors(Node root, INodeMap processorMap)
		{
			NodeList pending = new NodeList(root);
			while (!pending.IsEmpty())
			{
				// Depth-first from the root. Each node gets a processor, or null if its placer
				// creates none.
				Node node = (Node) pending.PopLast();
				pending.AddAll(node.GetSuccessorCursor());
				processorMap.Set(node, GetProcessor(node, graph, processorMap));
			}
		}

		private void InitializeCompactProcessors(Node root)
		{
			if (compactProcessorMap == null)
			{
				return;
			}
			NodeList pending = new NodeList(root);
			while (!pending.IsEmpty())
			{
				Node node = (Node) pending.PopLast();
				CompactNodePlacer.CompactNodePlacerProcessor processor = GetCompactNodePlacerProcessor(node);
				if (processor != null)
				{
					processor.InitializeProcessor();
				}
				pending.AddAll(node.GetSuccessorCursor());
			}
		}

		/// <summary>
		/// <para>Returns the processor already registered for the node or creates one
		///	   with the node placer of the node.</para>
		/// </summary>
		/// <param name="node">the node</param>
		/// <param name="layoutGraph">the layoutGraph</param>
		/// <param name="processorMap">the map holding the processors created so far</param>
		private IProcessor GetProcessor(Node node, LayoutGraph layoutGraph, INodeMap processorMap)
		{
			// A processor already stored for the node is reused, so each node is handled by
			// exactly one processor.
			IProcessor processor = (IProcessor) processorMap.Get(node);
			if (processor != null)
			{
				return processor;
			}
			return GetNodePlacer(node).CreateProcessor(this, layoutGraph, node);
		}

		///	Pre-processes the processor of every node in the rooted tree and returns the processors
		///	 in reverse traversal order.
		private IList<object> CollectProcessors(Node root, LayoutGraph layoutGraph, INodeMap processorMap)
		{
			YList processors = new YList();
			YList nodeQueue = new YList();
			nodeQueue.Add(root);
			while (!nodeQueue.IsEmpty())
			{
				Node node = (Node) nodeQueue.PopLast();
				IProcessor processor = GetProcessor(node, layoutGraph, processorMap);
				if (processor != null)
				{
					processor.PreProcess(nodePlacerWrapper.DataMap, portAssignmentWrapper.DataMap,
					                                    outEdgeComparerWrapper.DataMap);
					// Inserting at the front reverses the visiting order. Processors of deeper
					// nodes end up before those of their ancestors when post-processing runs.
					processors.AddFirst(processor);
				}
				for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
				{
					nodeQueue.Add(edge.Target);
				}
			}
			return processors;
		}

		/// <summary>
		/// Translates the labels to absolute coordinates and then calls the PostProcess method
		/// of all processors contained in the given list.
		/// </summary>
		/// <param name="processors">list of the processors</param>
		private void RunPostProcessing(LayoutGraph layoutGraph, IList<object> processors)
		{
			TranslateNodeLabels(layoutGraph, layoutGraph.GetNodeCursor());
			TranslateEdgeLabels(layoutGraph);
			IToggleable iterator = CollectionExtensions.AsIterator<object>(processors);
			while (iterator.IsEnabled())
			{
				IProcessor processor = (IProcessor) iterator.GetValue();
				if (processor != null)
				{
					processor.PostProcess();
				}
			}
		}

		/// <summary>
		/// Shifts node labels by the center of their node,
		/// i.e. converts label coordinates relative to the node center to absolute coordinates.
		/// </summary>
		private void TranslateNodeLabels(LayoutGraph layoutGraph, INodeCursor nodeCursor)
		{
			IDataProvider nodeLabels = layoutGraph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey);
			if (nodeLabels != null)
			{
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					INodeLayout nodeLayout = layoutGraph.GetNodeLayout(node);
					LabelLayoutData[] labelLayoutDatas = (LabelLayoutData[]) nodeLabels.Get(node);
					if (labelLayoutDatas != null)
					{
						for (int i = 0; i < labelLayoutDatas.Length; i++)
						{
							LabelLayoutData labelLayoutData = labelLayoutDatas[i];
							// Label coordinates are relative to the node center until here.
							// Example: a label at (-10, 5) on a node at (100, 200) with size 40x20
							// moves to (110, 215).
							double centerX = nodeLayout.X + 0.5*nodeLayout.Width;
							double centerY = nodeLayout.Y + 0.5*nodeLayout.Height;
							labelLayoutData.SetLocation(labelLayoutData.X + centerX, labelLayoutData.Y + centerY
							);
						}
					}
					nodeCursor.Next();
				}
			}
		}

		/// <summary>
		/// <para>Shifts each edge label by the target node's layout position to translate the label
		/// coordinates from target-node relative coordinates to absolute coordinates.
		/// Must be called after each node's layout coordinates have been finalized.</para>
		/// </summary>
		private void TranslateEdgeLabels(LayoutGraph layoutGraph)
		{
			IDataProvider edgeLabels = layoutGraph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
			if (edgeLabels != null)
			{
				IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					INodeLayout targetLayout = layoutGraph.GetNodeLayout(edge.Target);
					LabelLayoutData[] labelLayoutDatas = (LabelLayoutData[]) edgeLabels.Get(edge);
					if (labelLayoutDatas != null)
					{
						for (int i = 0; i < labelLayoutDatas.Length; i++)
						{
							LabelLayoutData labelLayoutData = labelLayoutDatas[i];
							double labelX = labelLayoutData.X;
							double labelY = labelLayoutData.Y;
							// Edge label coordinates are relative to the target node's top-left
							// corner. The target node has its final position at this point.
							labelLayoutData.SetLocation(labelX + targetLayout.X, labelY + targetLayout.Y
							);
							// The label is moved before its preferred placement is resolved,
							// because that step works on absolute positions.
							edgeLabelOrientationSupport.PostProcessLabel(layoutGraph, labelLayoutData
							);
						}
					}
					edgeCursor.Next();
				}
			}
		}

		/// <summary>
		/// <para>Stores the current origin of each child's shape before the local root is placed.</para>
		/// </summary>
		/// <param name="localRoot">the node whose children are considered</param>
		private void StoreChildOrigins(Node localRoot)
		{
			for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
			{
				Node child = edge.Target;
				SubtreeShape subtreeShape = GetSubtreeShape(child);
				// The shift field is reused to hold the origin until ComputeChildShifts replaces
				// it with a difference.
				subtreeShape.shiftX = subtreeShape.OriginX;
				subtreeShape.shiftY = subtreeShape.OriginY;
			}
		}

		/// <summary>
		/// Replaces the stored origin of each child's shape with the distance the shape
		/// was moved while the local root was placed.
		/// </summary>
		private void ComputeChildShifts(Node localRoot)
		{
			for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
			{
				Node child = edge.Target;
				SubtreeShape subtreeShape = GetSubtreeShape(child);
				// After placement the origin holds the new position. Subtracting the stored old
				// origin leaves the movement. Example: an origin of 100 before and 160 after gives
				// a shift of 60.
				subtreeShape.shiftX = subtreeShape.OriginX - subtreeShape.shiftX;
				subtreeShape.shiftY = subtreeShape.OriginY - subtreeShape.shiftY;
			}
		}

		protected virtual SubtreeShape GetSubtreeShape(Node localRoot)
		{
			return (SubtreeShape) subtreeShapeMap.Get(localRoot);
		}

		/// <summary>
		/// Moves the shape of the given subtree by the specified deltaX, deltaY and shifts the
		/// bends of its outgoing edges by the accumulated shift of the shape.
		/// </summary>
		/// <param name="localRoot">the root node of the subtree</param>
		/// <param name="deltaX">horizontal distance</param>
		/// <param name="deltaY">vertical distance</param>
		private void MoveSubtree(Node localRoot, double deltaX, double deltaY)
		{
			SubtreeShape subtreeShape = GetSubtreeShape(localRoot);
			// Moves the border lines, bounds, extent and the node layout itself. The bends below
			// are shifted by the accumulated shift instead, because bends were placed relative to
			// this subtree's own placement.
			subtreeShape.Move(deltaX, deltaY);
			for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
			{
				IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
				for (int i = 0; i < edgeLayout.PointCount(); i++)
				{
					YPoint point = edgeLayout.GetPoint(i);
					// Every bend of every out-edge is moved by the same amount, which keeps the
					// edge routes attached to the moved subtree.
					edgeLayout.SetPoint(i, point.X + subtreeShape.shiftX, point.Y + subtreeShape.shiftY);
				}
			}
		}

		protected virtual SubtreeShape LayoutRoot(Node localRoot)
		{
			abortHandler.Check();
			// Ports are assigned before the placer runs, because the placer reads the port
			// positions of the edges to the children.
			IPortAssignment portAssignment = GetPortAssignment(localRoot);
			INodePlacer nodePlacer = GetNodePlacer(localRoot);
			portAssignment.AssignPorts(graph, localRoot);
			SubtreeShape subtreeShape = nodePlacer.PlaceSubtree(nodeShapeProvider, subtreeShapeProvider, graph, localRoot,
			                                                    (ParentConnectorDirection) connectorDirectionMap.GetInt(localRoot));
			INodeCursor successorCursor = localRoot.GetSuccessorCursor();
			while (successorCursor.Ok)
			{
				Node node = successorCursor.Node;
				SubtreeShape subtreeShape2 = GetSubtreeShape(node);
				// The subtree bounds also cover every child's bounds, whether or not the placer
				// included them.
				subtreeShape.GetBounds().UnionWith(subtreeShape2.GetBounds());
				successorCursor.Next();
			}
			if (IntegratedEdgeLabeling)
			{
				if (nodeGrouper != null)
				{
					// Nodes merged by the node grouper place their labels through the grouper and
					// skip the ordinary placer for parent edge labels.
					if (nodeGrouper.IsCollapsed(localRoot) || nodeGrouper.HasCollapsedParent(localRoot))
					{
						nodeGrouper.PlaceSubtreeLabels(subtreeShape, (sbyte) connectorDirectionMap.GetInt(localRoot), labelSpacing,
						                                    GetEdgeLabelOrientationSupport(), GetEdgeLabelDP(), GetEdgeReversedMap());
						return subtreeShape;
					}
				}
				new ParentEdgeLabelPlacer(localRoot, graph).PlaceEdgeLabels(subtreeShape, (sbyte) connectorDirectionMap.GetInt(localRoot), labelSpacing,
				                                            labelDistance, GetEdgeLabelOrientationSupport(), GetEdgeLabelDP(), reversedEdgesMap);
			}
			return subtreeShape;
		}

		protected virtual IPortAssignment GetPortAssignment(Node localRoot)
		{
			if (portAssignmentWrapper != null)
			{
				IPortAssignment portAssignment = (IPortAssignment) portAssignmentWrapper.Get(localRoot);
				if (portAssignment != null)
				{
					return portAssignment;
				}
			}
			return defaultPortAssignment;
		}

		protected internal virtual System.Collections.Generic.IComparer<object> GetOutEdgeComparer(Node localRoot)
		{
			if (outEdgeComparerWrapper != null)
			{
				System.Collections.Generic.IComparer<object> comparer = (System.Collections.Generic.IComparer<object>) outEdgeComparerWrapper.Get(
					localRoot);
				if (comparer != null)
				{
					return comparer;
				}
			}
			return defaultOutEdgeComparer;
		}

		/// <summary>
		///	 Returns the node placer for the specified node. If no special
		///	 node placer is defined for this node, the default node placer
		///	 or the default leaf placer is used.
		///	 </summary>
		///	<param name="localRoot">the node whose placer shall be determined</param>
		///	<returns>the node placer for node</returns>
		///	<seealso cref="TreeLayout.NodePlacerDpKey">TreeLayout.NodePlacerDpKey</seealso>
		protected virtual INodePlacer GetNodePlacer(Node localRoot)
		{
			// Placers are cached per node, so wrapping happens once and every caller gets the same
			// instance.
			INodePlacer cachedPlacer = (INodePlacer) nodePlacerCache.Get(localRoot);
			if (cachedPlacer != null)
			{
				return cachedPlacer;
			}
			INodePlacer nodePlacer = DetermineNodePlacer(localRoot);
			nodePlacerCache.Set(localRoot, nodePlacer);
			return nodePlacer;
		}

		/// <summary>
		/// Returns the node placer registered for the given node, or the default
		/// placer, without any wrapping placers.
		/// </summary>
		/// <param name="localRoot">node for which to return the node placer.</param>
		/// <returns>the unwrapped node placer for the given node.</returns>
		internal virtual INodePlacer GetOrigNodePlacer(Node localRoot)
		{
			INodePlacer nodePlacer = ((nodePlacerMap == null) ? null : ((INodePlacer)nodePlacerMap.Get(localRoot)));
			if (nodePlacer != null)
			{
				return nodePlacer;
			}
			// A node counts as a leaf when it has no out-edges. This is only correct once the tree
			// is directed.
			if (localRoot.OutDegree == 0 && defaultLeafPlacer != null)
			{
				return defaultLeafPlacer;
			}
			return defaultNodePlacer;
		}

		private INodePlacer DetermineNodePlacer(Node node)
		{
			INodePlacer nodePlacer = null;
			if (nodePlacerWrapper != null)
			{
				nodePlacer = (INodePlacer) nodePlacerWrapper.Get(node);
			}
			if (nodePlacer != null)
			{
				// The placer is wrapped first for multiple parents and then for groups. The group
				// wrapper is outermost, and AdjustLayerPaddingForGroups unwraps only that one
				// level.
				nodePlacer = WrapForMultiParents(node, nodePlacer);
			}
			else
			{
				if (node.OutDegree > 0)
				{
					nodePlacer = WrapForMultiParents(node, defaultNodePlacer);
				}
				else
				{
					nodePlacer = WrapForMultiParents(node, defaultLeafPlacer);
				}
			}
			return WrapForGroups(node, nodePlacer);
		}

		private INodePlacer WrapForMultiParents(Node node, INodePlacer nodePlacer)
		{
			if (MultiParentAllowed)
			{
				// Only collapsed nodes and their neighbors need the grouper's wrapper. All other
				// nodes keep their placer.
				if (nodeGrouper.IsCollapsed(node) || nodeGrouper.IsAdjacentToCollapsed(node))
				{
					return nodeGrouper.WrapNodePlacer(nodePlacer);
				}
			}
			return nodePlacer;
		}

		private INodePlacer WrapForGroups(Node node, INodePlacer nodePlacer)
		{
			if (groupingSupport != null && ancestorGroupsMap != null && ancestorGroupsMap.Get(node) != null)
			{
				IDataProvider insetsProvider = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
				NodeList groups = (NodeList) ancestorGroupsMap.Get(node);
				INodePlacer wrappedPlacer = null;
				INodeCursor cursor = groups.Nodes();
				while (cursor.Ok)
				{
					Node group = cursor.Node;
					Insets insets = LangSupport.ToInsets((insetsProvider != null) ? insetsProvider.Get(group) : null);
					NodeList descendants = groupingSupport.GetDescendants(group);
					// Each group at this node adds one more wrapper around the last one. Groups
					// are listed inner first, so the outermost group gets the outermost wrapper.
					if (wrappedPlacer == null)
					{
						wrappedPlacer = new LabelAwareNodePlacer(nodePlacer, group, descendants, subtreeShapeMap, groupAncestorMap, insets, ConsiderNodeLabels,
						                                       IntegratedEdgeLabeling, nodeGrouper, originalNodes);
					}
					else
					{
						wrappedPlacer = new LabelAwareNodePlacer(wrappedPlacer, group, descendants, subtreeShapeMap, groupAncestorMap, insets, ConsiderNodeLabels,
						                                       IntegratedEdgeLabeling, nodeGrouper, originalNodes);
					}
					cursor.Next();
				}
				return wrappedPlacer;
			}
			return nodePlacer;
		}

		/// <summary>
		///	Creates and returns the shape of the specified node, i.e. the
		///	 <see cref="zaldaNia.Layout.Tree.TreeLayout.SubtreeShape">SubtreeShape</see> of the node alone.
		///	 If node labels or node halos are considered, they are added to the shape.
		///	</summary>
		protected internal virtual SubtreeShape CreateNodeShape(Node node)
		{
			INodeLayout bounds = graph.GetNodeLayout(node);
			SubtreeShape subtreeShape = new SubtreeShape(node, bounds);
			// The node shape grows by its labels and halo only when these are considered.
			// Otherwise it is the node's rectangle.
			if (considerNodeLabels || hasHalos)
			{
				ParentEdgeLabelPlacer labelPlacer = new ParentEdgeLabelPlacer(node, graph);
				if (considerNodeLabels)
				{
					labelPlacer.AddNodeLabelBounds(subtreeShape, GetNodeLabelDP());
				}
				if (hasHalos)
				{
					labelPlacer.AddNodeHaloBounds(subtreeShape, haloProvider);
				}
			}
			return subtreeShape;
		}

		///	Returns all nodes of the tree in an order in which every node comes after all of its children,
		///	i.e. the leaves first and the given root last.
		protected virtual Node[] GetRootsArray(Node root)
		{
			// Kahn-style count: remainingChildren holds how many children of a node are still
			// unprocessed. A node becomes ready once that count reaches 0. Leaves start ready.
			System.Collections.Generic.IList<object> readyNodes = new ObjectArrayList(graph.N);
			int[] remainingChildren = new int[graph.N];
			Node[] nodes = graph.GetNodeArray();
			for (int i = 0; i < nodes.Length; i++)
			{
				int outDegree = (nodes[i]).OutDegree;
				remainingChildren[i] = outDegree;
				if (outDegree == 0)
				{
					readyNodes.Add(nodes[i]);
				}
			}
			int index = 0;
			while (!CollectionExtensions.IsEmptyCollection<object>(readyNodes))
			{
				// Taking the last element makes the ready list behave like a stack. Any order is
				// valid as long as a parent follows all of its children.
				Node node = (Node) CollectionExtensions.TakeAt<object>(readyNodes, readyNodes.Count - 1);
				// Every node except the root has exactly one incoming edge after the tree is
				// directed, so FirstInEdge is its parent.
				if (node != root)
				{
					Node predecessor = node.FirstInEdge.Source;
					if (--remainingChildren[predecessor.Index] == 0)
					{
						readyNodes.Add(predecessor);
					}
				}
				// The node array is overwritten in place. This is allowed because index never
				// passes the number of nodes already taken from it.
				nodes[index++] = node;
			}
			// If some nodes were never reached, the graph is not one directed tree rooted at the
			// given node.
			if (index != graph.N)
			{
				throw new System.Exception("Not all nodes found!");
			}
			return nodes;
		}

		protected virtual EdgeList DirectTree()
		{
			return DirectTreeFromRoot(graph, multiParentAllowed);
		}

		internal static EdgeList DirectTreeFromRoot(LayoutGraph layoutGraph, bool allowMultiParents)
		{
			INodeMap representativeMap = null;
			LayoutGraphHider duplicateHider = null;
			if (allowMultiParents)
			{
				duplicateHider = new LayoutGraphHider(layoutGraph);
				representativeMap = Maps.CreateHashedNodeMap();
				TreeLayoutNodeGrouper.HideDuplicateSiblings(layoutGraph, duplicateHider, representativeMap);
			}
			Node root = null;
			// The first node whose flag is true becomes the root, in cursor order. Further marked
			// nodes are ignored. If no node is marked, or the provider is missing, the root is
			// taken from the tree structure.
			IDataProvider selectedRootMap = layoutGraph.GetDataProvider(SelectedRootDpKey);
			if (selectedRootMap != null)
			{
				INodeCursor cursor = layoutGraph.GetNodeCursor();
				while (cursor.Ok)
				{
					Node node = cursor.Node;
					if (selectedRootMap.GetBool(node))
					{
						root = node;
						break;
					}
					cursor.Next();
				}
			}
			if (root == null)
			{
				root = Trees.GetRoot(layoutGraph);
			}
			// The returned list holds the edges that Trees.DirectTree turned to point away from
			// the root. The multi-parent step below adds more edges to this list.
			EdgeList reverseEdges = Trees.DirectTree(layoutGraph, root);
			if (allowMultiParents)
			{
				INodeMap orderMap = Maps.CreateHashedNodeMap();
				int counter = 0;
				// Topological order of the graph with duplicate siblings still hidden; it is taken
				// after Trees.DirectTree has pointed every visible edge away from the root, so
				// each visible node gets a rank greater than that of its parent.
				INodeCursor cursor = NodeOrders.Topological(layoutGraph).Nodes();
				while (cursor.Ok)
				{
					orderMap.SetInt(cursor.Node, counter++);
					cursor.Next();
				}
				// The duplicate siblings are shown again only after the order is fixed; each one
				// then takes the rank of its representative, so all copies of a shared child sit
				// at the same depth as the node they stand for.
				duplicateHider.UnhideAll();
				cursor = layoutGraph.GetNodeCursor();
				while (cursor.Ok)
				{
					Node node = cursor.Node;
					Node representative = (Node) representativeMap.Get(node);
					if (representative != null && representative != node)
					{
						orderMap.SetInt(node, orderMap.GetInt(representative));
					}
					cursor.Next();
				}
				IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					// An edge whose source ranks higher than its target points towards the root
					// and is recorded for reversal. Edges between equal ranks are left as they
					// are.
					if (orderMap.GetInt(edge.Source) > orderMap.GetInt(edge.Target))
					{
						reverseEdges.Add(edge);
						layoutGraph.ReverseEdge(edge);
					}
					edgeCursor.Next();
				}
			}
			// Every recorded edge is turned back here, so the graph leaves this method with its
			// original directions. The caller reverses the list again through ReverseEdges, which
			// also swaps port constraints and group ids; reversing only here would lose that swap.
			IEdgeCursor reverseCursor = reverseEdges.Edges();
			while (reverseCursor.Ok)
			{
				layoutGraph.ReverseEdge(reverseCursor.Edge);
				reverseCursor.Next();
			}
			return reverseEdges;
		}

		/// <summary>
		///	 Gets a data acceptor that can be used to set the source port constraint of an edge.
		///	 </summary>
		///	<returns>An IDataAcceptor for mapping an edge to a PortConstraint for its source</returns>
		protected internal virtual IDataAcceptor SourcePortConstraintDataAcceptor
		{
		    get { return sourcePortConstraintMap; }
		}

		///	Gets a data acceptor that can be used to set the target port constraint of an edge.
		///	<returns>An IDataAcceptor for mapping an edge to a PortConstraint for its target</returns>
		protected virtual IDataAcceptor TargetPortConstraintDataAcceptor
		{
		    get { return targetPortConstraintMap; }
		}

		///	Gets a data acceptor that can be used to set the source group of an edge.
		///	<returns>An IDataAcceptor for mapping an edge to the id of its source group</returns>
		protected virtual IDataAcceptor SourceGroupDataAcceptor
		{
		    get { return sourceGroupIdMap; }
		}

		///	Gets a data acceptor that can be used to set the target group of an edge.
		///	<returns>An IDataAcceptor for mapping an edge to the id of its target group</returns>
		protected virtual IDataAcceptor TargetGroupDataAcceptor
		{
		    get { return targetGroupIdMap; }
		}

		protected virtual void ReverseEdges(EdgeList reversedEdges)
		{
			// Runs twice during a layout: once to direct the tree and once to restore the input.
			// Each run swaps source and target data, so the two runs cancel each other.
			for (ListCell cell = reversedEdges.FirstCell; cell != null; cell = cell.Succ())
			{
				Edge edge = (Edge) cell.Info;
				// The bends are reversed while the edge still has its old direction, so the point
				// order keeps matching source to target after the flip.
				LayoutGraphUtilities.ReverseEdgeLayout(graph.GetLayout(edge));
				// Constraints and group ids are read before ReverseEdge, because after it the
				// source and target roles are swapped.
				PortConstraint spc = PortConstraint.GetSPC(graph, edge);
				PortConstraint tpc = PortConstraint.GetTPC(graph, edge);
				object sourceGroupId = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey).Get(edge);
				object targetGroupId = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey).Get(edge);
				graph.ReverseEdge(edge);
				// A former target constraint now applies at the new source, and the other way
				// round. The constraint maps are set even when the value is null, so a side
				// without a constraint stays without one.
				SourcePortConstraintDataAcceptor.Set(edge, tpc);
				TargetPortConstraintDataAcceptor.Set(edge, spc);
				// A missing group id is written as null, so the other side does not keep the
				// value it had before the swap.
				if (sourceGroupId != null)
				{
					// Group ids are wrapped in GroupIdValue. Two wrappers are equal when their ids
					// are equal, so edges from the same group still compare as grouped after the
					// swap.
					TargetGroupDataAcceptor.Set(edge, new GroupIdValue(this, sourceGroupId
					                                                       ));
				}
				else
				{
					TargetGroupDataAcceptor.Set(edge, null);
				}
				if (targetGroupId != null)
				{
					SourceGroupDataAcceptor.Set(edge, new GroupIdValue(this, targetGroupId));
				}
				else
				{
					SourceGroupDataAcceptor.Set(edge, null);
				}
			}
		}

		///	<summary>
		///	 Gets or sets the default node placer.
		///	 <p>
		///	  Inner nodes are placed using this node placer, as long as there is no specific node placer
		///	  registered for the node.
		///	 </p>
		///	 </summary>
		public virtual INodePlacer DefaultNodePlacer
		{
			set
			{
				// A null default placer is refused because GetOrigNodePlacer and
				// DetermineNodePlacer use it without checks.
				if (value == null)
				{
					throw new System.ArgumentException("Default Node Placer must not be null");
				}
				defaultNodePlacer = value;
			}
		    get { return defaultNodePlacer; }
		}

		///	<summary>
		///	 Gets or sets the default leaf placer.
		///	 <p>
		///	  Tree leaves are placed using this node placer, as long as there is no specific node placer
		///	  registered for them.
		///	 </p>
		///	 </summary>
		public virtual INodePlacer DefaultLeafPlacer
		{
			set
			{
				if (value == null)
				{
					throw new System.ArgumentException("Default Leaf Placer must not be null");
				}
				defaultLeafPlacer = value;
			}
		    get { return defaultLeafPlacer; }
		}

		///	<summary>
		///	 Gets or sets the default port assignment.
		///	 <p>
		///	  It is used for each node as long as there is no specific port assignment registered for the node.
		///	 </p>
		///	 </summary>
		public virtual IPortAssignment DefaultPortAssignment
		{
			set
			{
				if (value == null)
				{
					throw new System.ArgumentException("Default Port Assignment must not be null");
				}
				defaultPortAssignment = value;
			}
		    get { return defaultPortAssignment; }
		}

		///	<summary>
		///	 the default comparer instance.
		///	 </summary>
		public virtual System.Collections.Generic.IComparer<object> DefaultOutEdgeComparer
		{
			// Null is allowed and means out-edges are not sorted.
			set { defaultOutEdgeComparer = value; }
		    get { return defaultOutEdgeComparer; }
		}

		///	<summary>
		///	 Gets or sets whether node labels are considered when calculating the layout.
		///	 </summary>
		public virtual bool ConsiderNodeLabels
		{
			set
			{
				considerNodeLabels = value;
				UpdateLabeling();
			}
		    get { return considerNodeLabels; }
		}

		private void UpdateLabeling()
		{
			// Labeling is switched off only when neither node labels nor integrated edge labels
			// are wanted. Otherwise a new translator is set for the current flags.
			if (!integratedEdgeLabeling && !considerNodeLabels)
			{
				LabelingEnabled = false;
			}
			else
			{
				LabelLayoutTranslator labelLayoutTranslator = new LabelLayoutTranslator();
				Labeling = labelLayoutTranslator;
				labelLayoutTranslator.TranslateEdgeLabels = integratedEdgeLabeling;
				labelLayoutTranslator.WriteBackEdgeLabels = integratedEdgeLabeling;
				labelLayoutTranslator.TranslateNodeLabels = considerNodeLabels;
				LabelingEnabled = true;
			}
		}

		/// <summary>
		/// Gets or sets whether edge labels are placed by the algorithm and considered when
		/// calculating the node positions.
		/// </summary>
		///	<seealso cref="ConsiderNodeLabels">ConsiderNodeLabels</seealso>
		public virtual bool IntegratedEdgeLabeling
		{
			set
			{
				integratedEdgeLabeling = value;
				UpdateLabeling();
			}
		    get { return integratedEdgeLabeling; }
		}

		///	<summary>
		///	 Helper method that 
		///	 returns whether or not the given node has an outbound edge marked as critical.
		///	 </summary>
		///	<param name="node">the node to consider</param>
		///	<param name="layoutGraph">the graph containing the node</param>
		///	<returns>true if the node has an outbound edge marked as critical. false otherwise</returns>
		internal static bool HasCriticalOutEdge(Node node, LayoutGraph layoutGraph)
		{
			IDataProvider criticalEdges = layoutGraph.GetDataProvider(CriticalEdgeDpKey);
			if (criticalEdges != null)
			{
				IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
				while (outEdgeCursor.Ok)
				{
					Edge edge = outEdgeCursor.Edge;
					// Only values greater than zero mark an edge as critical.
					if (criticalEdges.GetInt(edge) > 0)
					{
						return true;
					}
					outEdgeCursor.Next();
				}
				return false;
			}
			return false;
		}

		///	<summary>
		///	 Helper method that 
		///	 returns the edge with the highest priority from the given node.
		///	 </summary>
		///	<param name="node">the node to consider</param>
		///	<param name="layoutGraph">the graph containing the node</param>
		///	<returns>the edge starting from the given node having the highest value of the data provided for <see cref="CriticalEdgeDpKey"/>
		///	 or null if such an edge doesn't exist.</returns>
		internal static Edge GetMostCriticalOutEdge(Node node, LayoutGraph layoutGraph)
		{
			IDataProvider criticalEdges = layoutGraph.GetDataProvider(CriticalEdgeDpKey);
			if (criticalEdges != null)
			{
				Edge mostCritical = null;
				IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
				while (outEdgeCursor.Ok)
				{
					Edge edge = outEdgeCursor.Edge;
					if (criticalEdges.GetInt(edge) > 0)
					{
						// When several edges share the highest value, the first of them in
						// out-edge order is kept.
						if (mostCritical == null || criticalEdges.GetInt(edge) > criticalEdges.GetInt(mostCritical))
						{
							mostCritical = edge;
						}
					}
					outEdgeCursor.Next();
				}
				return mostCritical;
			}
			return null;
		}

		///	<summary>
		///	 Gets or sets whether nodes with multiple parents are allowed.
		///	 </summary>
		public virtual bool MultiParentAllowed
		{
			get { return multiParentAllowed; }
			set { multiParentAllowed = value; }
		}

		///	<summary>
		///	 the key for the node placer data provider.
		///	 </summary>
		///	<seealso cref="INodePlacer">INodePlacer</seealso>
		public static readonly NodeDpKey<INodePlacer> NodePlacerDpKey =
			new NodeDpKey<INodePlacer>(typeof(TreeLayout), "NodePlacerDpKey");

		///	<summary>
		///	 the key for the port assignment data provider.
		///	 </summary>
		///	<seealso cref="IPortAssignment" />
		public static readonly NodeDpKey<IPortAssignment> PortAssignmentDpKey =
			new NodeDpKey<IPortAssignment>(typeof(TreeLayout), "PortAssignmentDpKey");

		///	<summary>
		///	 the key for the edge ordering data provider.
		///	</summary>
		///	<seealso cref="System.Collections.Generic.IComparer{T}" />
		public static readonly NodeDpKey<System.Collections.Generic.IComparer<object>> OutEdgeComparerDpKey =
			new NodeDpKey<System.Collections.Generic.IComparer<object>>(typeof(TreeLayout), "OutEdgeComparerDpKey");

		/// <summary>
		///	The key for the data provider that assigns a
		///	 <see cref="MultiParentDescriptor">MultiParentDescriptor</see> to nodes.
		///	</summary>
		public static readonly NodeDpKey<MultiParentDescriptor> MultiParentDescriptorDpKey =
			new NodeDpKey<MultiParentDescriptor>(typeof(TreeLayout), "MultiParentDescriptorDpKey");
		private static readonly GraphDpKey<OrientationLayout> orientationLayoutDpKey = zaldaNia.Layout.OrientationLayout.partitionOrientationKey;

		///	The outline of a subtree, described by four border lines (top, right, bottom and left),
		///	 together with the connector point where the incoming edge of the subtree root ends.
		public sealed class SubtreeShape
		{
			private ShapeBounds bounds;
			private ShapeExtent extent;
			private const double Epsilon = 0.0001;
			private IList<object> targetPoints;
			private double connectorOffsetX;
			private double connectorOffsetY;
			private zaldaNia.Algorithms.Geometry.BorderLine[] borderLines = new zaldaNia.Algorithms.Geometry.BorderLine[4];
			private sbyte connectorDirection;
			internal double shiftX;
			internal double shiftY;
			internal double originX;
			internal double originY;
			private Node node;
			private INodeLayout nodeLayout;

			internal SubtreeShape(Node node, INodeLayout nodeLayout)
			{
				this.node = node;
				this.nodeLayout = nodeLayout;
				originX = nodeLayout.X;
				originY = nodeLayout.Y;
				double width = nodeLayout.Width;
				// Zero or negative sizes become 1 and the origin moves back by half a unit, so the
				// shape stays centered on the original point.
				if (width <= 0)
				{
					width = 1;
					originX -= 0.5;
				}
				double height = nodeLayout.Height;
				if (height <= 0)
				{
					height = 1;
					originY -= 0.5;
				}
				(borderLines)[0] = new zaldaNia.Algorithms.Geometry.BorderLine(0, width, 0);
				(borderLines)[0].AddOffset(originX);
				(borderLines)[0].AddValueOffset(originY);
				(borderLines)[2] = new zaldaNia.Algorithms.Geometry.BorderLine(0, width, 0);
				(borderLines)[2].AddOffset(originX);
				(borderLines)[2].AddValueOffset(originY + height);
				(borderLines)[1] = new zaldaNia.Algorithms.Geometry.BorderLine(0, height, 0);
				(borderLines)[1].AddOffset(originY);
				(borderLines)[1].AddValueOffset(originX + width);
				(borderLines)[3] = new zaldaNia.Algorithms.Geometry.BorderLine(0, height, 0);
				(borderLines)[3].AddOffset(originY);
				(borderLines)[3].AddValueOffset(originX);
				if (node.InDegree > 0)
				{
					// The connector is the end of the incoming edge, as an offset from the
					// top-left corner. Example: target point (0, -10) on a 40x20 node gives offset
					// (20, 0).
					YPoint targetPoint = ((LayoutGraph)node.Graph).GetTargetPointRel(node.FirstInEdge);
					this.connectorOffsetX = targetPoint.X + 0.5*width;
					this.connectorOffsetY = targetPoint.Y + 0.5*height;
				}
				else
				{
					this.connectorOffsetX = 0;
					this.connectorOffsetY = 0;
				}
				// A new shape always starts with connector direction 1.
				this.connectorDirection = 1;
				this.bounds = new ShapeBounds(nodeLayout);
				this.extent = new ShapeExtent(nodeLayout);
			}

		    public Rectangle2D CoreBounds
			{
				get
				{
					return new Rectangle2D(nodeLayout.X, nodeLayout.Y, nodeLayout.Width, nodeLayout.Height);
				}
			}

		    public Rectangle2D Bounds
			{
				get
				{
					double minX = MinX, minY = MinY;
					return new Rectangle2D(minX, minY, MaxX - minX, MaxY - minY);
				}
			}

		    internal ShapeBounds GetBounds()
			{
				return this.bounds;
			}

			internal ShapeExtent GetExtent()
			{
				return this.extent;
			}

			/// <summary>
			///	 Returns the x-coordinate of the connector point of this subtree.
			/// </summary>
			public double ConnectorX
			{
				get
				{
					// The last stored target point, if any, replaces the connector offset. Stored
					// points are relative to the origin.
					return this.targetPoints == null ? this.connectorOffsetX + this.originX : (((YPoint)this.targetPoints[this.targetPoints.Count - 1])).X + this.originX;
				}
			}

			public double ConnectorY
			{
				get
				{
					return this.targetPoints == null ? this.connectorOffsetY + this.originY : (((YPoint)this.targetPoints[this.targetPoints.Count - 1])).Y + this.originY;
				}
			}

			/// <summary>
			/// Adds the path from the connector point through the stored target points to the outline
			/// of this shape.
			/// </summary>
			public void UpdateConnectorShape()
			{
				if (this.targetPoints != null)
				{
					double srcX = this.connectorOffsetX + this.originX;
					double srcY = this.connectorOffsetY + this.originY;
					for (int i = 0; i < this.targetPoints.Count; i++)
					{
						YPoint yPoint = (YPoint) this.targetPoints[i];
						this.AddLineSegment(srcX, srcY, yPoint.X + this.originX, yPoint.Y + this.originY);
						srcX = yPoint.X + this.originX;
						srcY = yPoint.Y + this.originY;
					}
				}
			}

			public void AddTargetPoint(double x, double y)
			{
				if (this.targetPoints == null)
				{
					this.targetPoints = new ObjectArrayList(8);
				}
				// Points are stored relative to the origin, so they move with the shape in Move
				// without being updated.
				this.targetPoints.Add(new YPoint(x - this.originX, y - this.originY));
			}

			/// <summary>
			/// Adds all segments of the given edge to the outline of this shape.
			/// </summary>
			/// <param name="graph">the graph containing the edge</param>
			/// <param name="edge">the edge the segments will be added from</param>
			public void AddEdgeSegments(LayoutGraph graph, Edge edge)
			{
				IEdgeLayout realizer = graph.GetEdgeLayout(edge);
				YPoint sourcePoint = graph.GetSourcePointAbs(edge);
				double srcX = sourcePoint.X;
				double srcY = sourcePoint.Y;
				for (int i = 0; i < realizer.PointCount(); i++)
				{
					YPoint yPoint = realizer.GetPoint(i);
					this.AddLineSegment(srcX, srcY, yPoint.X, yPoint.Y);
					srcX = yPoint.X;
					srcY = yPoint.Y;
				}
				YPoint targetPoint = graph.GetTargetPointAbs(edge);
				this.AddLineSegment(srcX, srcY, targetPoint.X, targetPoint.Y);
			}

			/// <summary>
			/// Writes all target points stored in this SubtreeShape in reverse order
			/// to the passed edgeLayout.
			/// </summary>
			/// <param name="edgeLayout">layout to write the coordinates to</param>
			public void AppendTargetPoints(IEdgeLayout edgeLayout)
			{
				if (this.targetPoints != null)
				{
					for (int i = this.targetPoints.Count - 1; i >= 0; i--)
					{
						YPoint yPoint = (YPoint) this.targetPoints[i];
						// Written back in reverse order, so that points added from the node
						// outward appear in source-to-target order.
						edgeLayout.AddPoint(yPoint.X + this.originX, yPoint.Y + this.originY);
					}
				}
			}

			public ConnectorDirection ConnectorDirection
			{
			    get { return (ConnectorDirection) this.connectorDirection; }
			}

			/// <summary>
			/// Adds the given line segment to the outline of this shape by extending the border lines.
			/// </summary>
			/// <param name="x1">the x-value of the first point</param>
			/// <param name="y1">the y_value of the first point</param>
			/// <param name="x2">the x-value of the second point</param>
			/// <param name="y2">the y-value of the second point</param>
			public void AddLineSegment(double x1, double y1, double x2, double y2)
			{
				double minX_ = x1 < x2 ? x1 : x2;
				double maxX_ = x1 < x2 ? x2 : x1;
				double xValue_ = x1 < x2 ? y1 : y2;
				double minXValue_ = x1 < x2 ? y2 : y1;
				double minY_ = y1 < y2 ? y1 : y2;
				double maxY_ = y1 < y2 ? y2 : y1;
				double minYValue_ = y1 < y2 ? x1 : x2;
				double maxYValue_ = y1 < y2 ? x2 : x1;
				// Segments with less than one unit of extent along an axis count as axis-parallel.
				// A half-unit margin on each side keeps thin segments from collapsing to zero
				// width.
				if (System.Math.Abs(x1 - x2) > 1)
				{
					//not a vertical line segment
					if (System.Math.Abs(y1 - y2) > 1)
					{
						//not a horizontal line segment
						this.borderLines[0].MergeWithMin(
							new zaldaNia.Algorithms.Geometry.BorderLine(minX_, maxX_, xValue_, minXValue_));
						this.borderLines[1].MergeWithMax(
							new zaldaNia.Algorithms.Geometry.BorderLine(minY_, maxY_, minYValue_, maxYValue_));
						this.borderLines[2].MergeWithMax(
							new zaldaNia.Algorithms.Geometry.BorderLine(minX_, maxX_, xValue_, minXValue_));
						this.borderLines[3].MergeWithMin(
							new zaldaNia.Algorithms.Geometry.BorderLine(minY_, maxY_, minYValue_, maxYValue_));
					}
					else
					{
						//horizontal line
						this.borderLines[0].SetMinValue(minX_, maxX_, minY_);
						this.borderLines[1].SetMaxValue(minY_ - 0.5, maxY_ + 0.5, maxX_);
						this.borderLines[2].SetMaxValue(minX_, maxX_, maxY_);
						this.borderLines[3].SetMinValue(minY_ - 0.5, maxY_ + 0.5, minX_);
					}
				}
				else
				{
					//vertical line
					if (System.Math.Abs(y1 - y2) > 1)
					{
						this.borderLines[0].SetMinValue(minX_ - 0.5, maxX_ + 0.5, minY_);
						this.borderLines[1].SetMaxValue(minY_, maxY_, maxX_);
						this.borderLines[2].SetMaxValue(minX_ - 0.5, maxX_ + 0.5, maxY_);
						this.borderLines[3].SetMinValue(minY_, maxY_, minX_);
					}
					else
					{
						//a single point, extended by one-half unit in each direction
						this.borderLines[0].SetMinValue(minX_ - 0.5, maxX_ + 0.5, minY_);
						this.borderLines[1].SetMaxValue(minY_ - 0.5, maxY_ + 0.5, maxX_);
						this.borderLines[2].SetMaxValue(minX_ - 0.5, maxX_ + 0.5, maxY_);
						this.borderLines[3].SetMinValue(minY_ - 0.5, maxY_ + 0.5, minX_);
					}
				}
			}

			public void AddBoundsToShape(double x, double y, double width, double height)
			{
				BorderLine topBorderLine = GetBorderLine(0);
				BorderLine rightBorderLine = GetBorderLine(1);
				BorderLine bottomBorderLine = GetBorderLine(2);
				BorderLine leftBorderLine = GetBorderLine(3);
				// A zero-size side would give an empty interval, so that pair of borders is left
				// untouched.
				if (width > 0)
				{
					topBorderLine.SetMinValue(x, x + width, y);
					bottomBorderLine.SetMaxValue(x, x + width, y + height);
				}
				if (height > 0)
				{
					rightBorderLine.SetMaxValue(y, y + height, x + width);
					leftBorderLine.SetMinValue(y, y + height, x);
				}
			}

			internal void AddRotatedRectangle(YOrientedRectangle rectangle)
			{
				YRectangle boundingBox = null;
				// Near-axis-parallel rectangles use their bounding box so that rounding does not
				// turn the edges into slanted segments.
				if (SubtreeShape.IsAxisParallel(rectangle))
				{
					//treat axis-parallel orientations specially to avoid FP errors
					boundingBox = rectangle.BoundingBox;
					this.AddBoundsToShape(boundingBox.X, boundingBox.Y, boundingBox.Width, boundingBox.Height);
				}
				else
				{
					YPoint[] yPoints = YOrientedRectangle.CalcPoints(rectangle);
					for (int i = 0; i < yPoints.Length; i++)
					{
						YPoint yPoint = yPoints[i];
						YPoint yPoint2 = yPoints[(i + 1)%yPoints.Length];
						this.AddLineSegment(yPoint.X, yPoint.Y, yPoint2.X, yPoint2.Y);
					}
				}
			}

			private static bool IsAxisParallel(YOrientedRectangle rectangle)
			{
				return System.Math.Abs(rectangle.UpX) < Epsilon || System.Math.Abs(rectangle.UpY) < Epsilon;
			}

			/// <summary>
			/// Gets the max and min entries of both shapes and stores them in this shape.
			/// </summary>
			/// <param name="other">the shape the values will be taken from</param>
			public void MergeWith(SubtreeShape other)
			{
				this.borderLines[0].MergeWithMin(other.borderLines[0]);
				this.borderLines[1].MergeWithMax(other.borderLines[1]);
				this.borderLines[2].MergeWithMax(other.borderLines[2]);
				this.borderLines[3].MergeWithMin(other.borderLines[3]);
				this.bounds.UnionWith(other.GetBounds());
			}

			/// <summary>
			/// Gets the smallest x-value the shape contains so far.
			/// </summary>
			public double MinX
			{
				get {
					// The smallest x is the smallest of the top and bottom ranges and the smallest
					// value of the left border.
					return System.Math.Min(this.borderLines[0].Min, System.Math.Min(this.borderLines[2].Min, this.borderLines[3].MinValue));
				}
			}

			/// <summary>
			///	 Gets the smallest y-value the shape contains so far.
			/// </summary>
			public double MinY
			{
				get {
					return System.Math.Min(this.borderLines[0].MinValue, System.Math.Min(this.borderLines[1].Min, this.borderLines[3].Min));
				}
			}

			/// <summary>
			/// Gets the largest x-value the shape contains so far.
			/// </summary>
			public double MaxX
			{
				get
				{
					return System.Math.Max(this.borderLines[0].Max, System.Math.Max(this.borderLines[2].Max, this.borderLines[1].MaxValue));
				}
			}

			/// <summary>
			/// Gets the largest y-value the shape contains so far.
			/// </summary>
			public double MaxY
			{
				get {
					return System.Math.Max(this.borderLines[1].Max, System.Math.Max(this.borderLines[2].MaxValue, this.borderLines[3].Max));
				}
			}

			/// <summary>
			/// Gets the border line for the given index.
			/// </summary>
			/// <param name="index">Index of the borderline to find</param>
			/// <returns>The borderline from the indexed position of the border line array.</returns>
			public BorderLine GetBorderLine(int index)
			{
				if (index < 0 || index > 3)
				{
					throw new System.ArgumentException("Unknown border line index" + index);
				}
				return this.borderLines[index];
			}

			internal void SetBorderLine(int index, BorderLine borderLine)
			{
				borderLines[index] = borderLine;
			}

			/// <summary>
			/// Translates this shape by the passed amount in the x and y dimensions.
			/// </summary>
			/// <param name="dx">the horizontal distance</param>
			/// <param name="dy">the vertical distance</param>
			public void Move(double dx, double dy)
			{
				borderLines[0].AddOffset(dx);
				borderLines[0].AddValueOffset(dy);
				borderLines[1].AddOffset(dy);
				borderLines[1].AddValueOffset(dx);
				borderLines[2].AddOffset(dx);
				borderLines[2].AddValueOffset(dy);
				borderLines[3].AddOffset(dy);
				borderLines[3].AddValueOffset(dx);
				originX += dx;
				originY += dy;
				bounds.Translate(dx, dy);
				extent.Translate(dx, dy);
				nodeLayout.SetLocation(nodeLayout.X + dx, nodeLayout.Y + dy);
			}

			public double OriginX
			{
				get
				{
					return this.originX;
				}
			}

			public double OriginY
			{
				get
				{
					return this.originY;
				}
			}

			/// <summary>
			/// Creates a copy of this subtree shape that is transformed by the given matrix.
			/// </summary>
			/// <param name="matrix">the transformation matrix</param>
			public SubtreeShape CreateCopy(RotatableNodePlacerBase.Matrix matrix)
			{
				// The copy gets a fresh NodeLayout, so transforming it leaves the original node
				// untouched.
				SubtreeShape target = new SubtreeShape(node, new NodeLayout());
				target.connectorDirection = this.connectorDirection;
				AssignValuesTo(target, matrix);
				return target;
			}

			///	 This method assigns the values of the calling subtree shape to the parameter one,
			///	 using a given modification matrix.
			public void AssignValuesTo(SubtreeShape toShape, RotatableNodePlacerBase.Matrix modificationMatrix)
			{
				RotatableNodePlacerBase.ApproachResult size = RotatableNodePlacerBase.ApproachResult.Create(nodeLayout.Width, nodeLayout.Height).MultiplyBy(modificationMatrix);
				toShape.nodeLayout.SetSize(size.GetComponent(0), size.GetComponent(1));
				RotatableNodePlacerBase.ApproachResult origin = RotatableNodePlacerBase.ApproachResult.Create(originX, originY).MultiplyBy(modificationMatrix);
				toShape.originX = origin.GetComponent(0);
				toShape.originY = origin.GetComponent(1);
				toShape.nodeLayout.SetLocation(origin.GetComponent(0), origin.GetComponent(1));
				toShape.GetBounds().SetFromTransformed(modificationMatrix, this.GetBounds());
				toShape.GetExtent().SetFromTransformed(modificationMatrix, this.GetExtent());
				RotatableNodePlacerBase.ApproachResult connector = RotatableNodePlacerBase.ApproachResult.Create(this.connectorOffsetX, this.connectorOffsetY).MultiplyBy(modificationMatrix);
				toShape.connectorOffsetX = connector.GetComponent(0);
				toShape.connectorOffsetY = connector.GetComponent(1);
				zaldaNia.Algorithms.Geometry.BorderLine[] array = new zaldaNia.Algorithms.Geometry.BorderLine[4];
				for (int i = 0; i < this.borderLines.Length; i++)
				{
					zaldaNia.Algorithms.Geometry.BorderLine borderLine = this.borderLines[i];
					// The border flags come from the inverse matrix. A negative column sum means
					// that axis is flipped, so the border line is mirrored when copied.
					RotatableNodePlacerBase.Matrix matrix = modificationMatrix.Inverse();
					zaldaNia.Algorithms.Geometry.BorderLine borderLine2;
					if (i != 0 && i != 2)
					{
						RotatableNodePlacerBase.ApproachResult col = matrix.GetCol(0);
						RotatableNodePlacerBase.ApproachResult col2 = matrix.GetCol(1);
						borderLine2 = borderLine.CreateCopy((col.GetSum() < 0.0), (col2.GetSum() < 0.0));
					}
					else
					{
						RotatableNodePlacerBase.ApproachResult col3 = matrix.GetCol(0);
						RotatableNodePlacerBase.ApproachResult col4 = matrix.GetCol(1);
						borderLine2 = borderLine.CreateCopy((col4.GetSum() < 0.0), (col3.GetSum() < 0.0));
					}
					// The border index moves with the transformation. For example, under a
					// rotation the top border can become the right one.
					int index = RotatableNodePlacerBase.ApproachResult.FromDirection(i).MultiplyBy(modificationMatrix).GetDirectionIndex();
					array[index] = borderLine2;
				}
				toShape.borderLines = array;
				if (this.targetPoints != null)
				{
					System.Collections.Generic.IList<object> arrayList = new ObjectArrayList();
					IToggleable it = CollectionExtensions.AsIterator<object>(this.targetPoints);
					while (it.IsEnabled())
					{
						RotatableNodePlacerBase.ApproachResult point = RotatableNodePlacerBase.ApproachResult.FromPoint((YPoint) it.GetValue()).MultiplyBy(modificationMatrix);
						arrayList.Add(new YPoint(point.GetComponent(0), point.GetComponent(1)));
					}
					toShape.targetPoints = arrayList;
				}
			}

			internal Node GetShapeNode()
			{
				return this.node;
			}

			internal INodeLayout GetNodeLayout()
			{
				return this.nodeLayout;
			}

            public override string ToString()
			{
				object[] objArray1 = new object[11];
				objArray1[0] = "SubtreeShape{x=";
				objArray1[1] = this.originX;
				objArray1[2] = ", y=";
				objArray1[3] = this.originY;
				objArray1[4] = ", dx=";
				objArray1[5] = this.shiftX;
				objArray1[6] = ", dy=";
				objArray1[7] = this.shiftY;
				objArray1[8] = ", borderLines=";
				objArray1[9] = this.borderLines == null ? null : ArrayUtilities.AsList(this.borderLines);
				objArray1[10] = "}";
				return string.Concat(objArray1);
			}

			internal class ShapeBounds
			{
				private double minX;
				private double maxX;
				private double minY;
				private double maxY;

				internal ShapeBounds(INodeLayout nodeLayout) : this(nodeLayout.X, nodeLayout.X + nodeLayout.Width, nodeLayout.Y, nodeLayout.Y + nodeLayout.Height)
				{
				}

				internal ShapeBounds(double minX, double maxX, double minY, double maxY)
				{
					this.minX = minX;
					this.maxX = maxX;
					this.minY = minY;
					this.maxY = maxY;
				}

				internal virtual double GetMinX()
				{
					return minX;
				}

				internal virtual double GetMaxX()
				{
					return maxX;
				}

				internal virtual double GetMinY()
				{
					return minY;
				}

				internal virtual double GetMaxY()
				{
					return maxY;
				}

				internal virtual double GetCenterX()
				{
					return (minX + maxX)*0.5;
				}

				internal virtual double GetCenterY()
				{
					return (minY + maxY)*0.5;
				}

			    public virtual double GetWidth()
			    {
			        return maxX - minX;
			    }

			    public virtual double GetHeight()
			    {
			        return maxY - minY;
			    }

			    internal virtual void SetFromTransformed(RotatableNodePlacerBase.Matrix matrix, ShapeBounds source)
				{
					RotatableNodePlacerBase.ApproachResult min = RotatableNodePlacerBase.ApproachResult.Create(source.minX, source.minY).MultiplyBy(matrix);
					double x1 = min.GetComponent(0);
					double y1 = min.GetComponent(1);
					RotatableNodePlacerBase.ApproachResult max = RotatableNodePlacerBase.ApproachResult.Create(source.maxX, source.maxY).MultiplyBy(matrix);
					double x2 = max.GetComponent(0);
					double y2 = max.GetComponent(1);
					// The transformed corners can swap, so min and max are taken again after the
					// transformation.
					minX = System.Math.Min(x1, x2);
					minY = System.Math.Min(y1, y2);
					maxX = System.Math.Max(x1, x2);
					maxY = System.Math.Max(y1, y2);
				}

				internal virtual void Translate(double dx, double dy)
				{
					minX += dx;
					maxX += dx;
					minY += dy;
					maxY += dy;
				}

				internal virtual void UnionWith(ShapeBounds other)
				{
					ExpandTo(other.GetMinX(), other.GetMaxX(), other.GetMinY(), other.GetMaxY());
				}

				internal virtual void ExpandTo(double otherMinX, double otherMaxX, double otherMinY, double otherMaxY)
				{
					minX = System.Math.Min(minX, otherMinX);
					maxX = System.Math.Max(maxX, otherMaxX);
					minY = System.Math.Min(minY, otherMinY);
					maxY = System.Math.Max(maxY, otherMaxY);
				}
			}

			internal class ShapeExtent
			{
				private double minX;
				private double minY;
				private double maxX;
				private double maxY;
				internal ShapeExtent(INodeLayout nodeLayout) : this(nodeLayout.X, nodeLayout.X + nodeLayout.Width, nodeLayout.Y, nodeLayout.Y + nodeLayout.Height)
				{
				}

				internal ShapeExtent(double minX, double maxX, double minY, double maxY)
				{
					this.minX = minX;
					this.maxX = maxX;
					this.minY = minY;
					this.maxY = maxY;
				}

				public virtual double GetMinX()
				{
					return this.minX;
				}

				public virtual double GetMinY()
				{
					return this.minY;
				}

				public virtual double GetMaxX()
				{
					return this.maxX;
				}

				public virtual double GetMaxY()
				{
					return this.maxY;
				}

				public virtual void SetBounds(double newMinX, double newMaxX, double newMinY, double newMaxY)
				{
					this.minX = newMinX;
					this.maxX = newMaxX;
					this.minY = newMinY;
					this.maxY = newMaxY;
				}

				public virtual void Translate(double dx, double dy)
				{
					this.minX += dx;
					this.maxX += dx;
					this.minY += dy;
					this.maxY += dy;
				}

				// The names TreeLayoutNodeGrouper uses for Translate and SetBounds.
				public virtual void SetToCenter(double dx, double dy)
				{
					Translate(dx, dy);
				}

				public virtual void ResetBounds(double newMinX, double newMaxX, double newMinY, double newMaxY)
				{
					SetBounds(newMinX, newMaxX, newMinY, newMaxY);
				}

				public virtual void SetFromTransformed(RotatableNodePlacerBase.Matrix matrix, ShapeExtent source)
				{
					RotatableNodePlacerBase.ApproachResult min = RotatableNodePlacerBase.ApproachResult.Create(source.minX, source.minY).MultiplyBy(matrix);
					double x1 = min.GetComponent(0);
					double y1 = min.GetComponent(1);
					RotatableNodePlacerBase.ApproachResult max = RotatableNodePlacerBase.ApproachResult.Create(source.maxX, source.maxY).MultiplyBy(matrix);
					double x2 = max.GetComponent(0);
					double y2 = max.GetComponent(1);
					this.minX = System.Math.Min(x1, x2);
					this.minY = System.Math.Min(y1, y2);
					this.maxX = System.Math.Max(x1, x2);
					this.maxY = System.Math.Max(y1, y2);
				}

				public virtual double GetWidth()
				{
					return this.maxX - this.minX;
				}

				public virtual double GetHeight()
				{
					return this.maxY - this.minY;
				}

				public virtual void ExpandTo(double otherMinX, double otherMaxX, double otherMinY, double otherMaxY)
				{
					this.minX = System.Math.Min(this.minX, otherMinX);
					this.maxX = System.Math.Max(this.maxX, otherMaxX);
					this.minY = System.Math.Min(this.minY, otherMinY);
					this.maxY = System.Math.Max(this.maxY, otherMaxY);
				}
			}
		}

		private sealed class NodeShapeDataProvider : DataProviderAdapter
		{
			private readonly TreeLayout treeLayout;

			public NodeShapeDataProvider(TreeLayout treeLayout)
			{
				this.treeLayout = treeLayout;
			}

			public override object Get(object dataHolder)
			{
				Node node = (Node) dataHolder;
				return treeLayout.CreateNodeShape(node);
			}
		}

		private sealed class SubtreeShapeDataProvider : DataProviderAdapter
		{
			private readonly TreeLayout treeLayout;

			public SubtreeShapeDataProvider(TreeLayout treeLayout)
			{
				this.treeLayout = treeLayout;
			}

			public override object Get(object dataHolder)
			{
				return treeLayout.GetSubtreeShape((Node) dataHolder);
			}
		}

		private sealed class NoInterEdgeRouteLayout : RecursiveGroupLayout
		{
			public NoInterEdgeRouteLayout(ILayoutAlgorithm coreLayout) : base(coreLayout)
			{
			}

			protected override void RouteInterEdges(LayoutGraph graph, EdgeList interEdges)
			{
			}
		}

		private sealed class LabelAwareBoundsCalculator : InsetsGroupBoundsCalculator
		{
			private readonly TreeLayout treeLayout;

			public LabelAwareBoundsCalculator(TreeLayout treeLayout) : base(null, null)
			{
				this.treeLayout = treeLayout;
			}

			public override Rectangle2D CalculateBounds(LayoutGraph graph, Node groupNode,
			                                            NodeList children)
			{
				// The bounds start from the contents and are then widened by label boxes. Labels
				// with zero width or height are ignored.
				Rectangle2D bounds = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor(), graph.GetEdgeCursor(), false, false, true);
				if (treeLayout.ConsiderNodeLabels)
				{
					IDataProvider nodeLabels = graph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey);
					if (nodeLabels != null)
					{
						INodeCursor cursor = graph.GetNodeCursor();
						while (cursor.Ok)
						{
							Node node = cursor.Node;
							LabelLayoutData[] labelLayoutDatas = (LabelLayoutData[]) nodeLabels.Get(node);
							if (labelLayoutDatas != null)
							{
								for (int i = 0; i < labelLayoutDatas.Length; i++)
								{
									LabelLayoutData labelLayoutData = labelLayoutDatas[i];
									if (labelLayoutData.Bounds.Width > 0 && labelLayoutData.Bounds.Height > 0)
									{
										// Group node labels are still relative to the group center
										// here, because TranslateNodeLabels ran while groups were
										// hidden.
										if (treeLayout.groupingSupport.IsGroupNode(node))
										{
											INodeLayout nodeLayout = graph.GetNodeLayout(node);
											labelLayoutData.SetLocation(labelLayoutData.X + nodeLayout.X + 0.5*nodeLayout.Width, labelLayoutData.Y + nodeLayout.Y + 0.5*nodeLayout.Height);
										}
										bounds.Add(labelLayoutData.X, labelLayoutData.Y);
										bounds.Add(labelLayoutData.X + labelLayoutData.Width, labelLayoutData.Y + labelLayoutData.Height
										);
									}
								}
							}
							cursor.Next();
						}
					}
				}
				if (treeLayout.IntegratedEdgeLabeling)
				{
					IDataProvider edgeLabels = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
					if (edgeLabels != null)
					{
						bool mirrored = HasMirroredOrientation(graph);
						sbyte orientation = GetOrientationCode(graph);
						IEdgeCursor edgeCursor = graph.GetEdgeCursor();
						while (edgeCursor.Ok)
						{
							Edge edge = edgeCursor.Edge;
							LabelLayoutData[] labelLayoutDatas = (LabelLayoutData[]) edgeLabels.Get(edge);
							if (labelLayoutDatas != null)
							{
								for (int i = 0; i < labelLayoutDatas.Length; i++)
								{
									LabelLayoutData labelLayoutData = labelLayoutDatas[i];
									if (labelLayoutData.Bounds.Width > 0 && labelLayoutData.Bounds.Height > 0)
									{
										double halfWidth = labelLayoutData.Width*0.5;
										double halfHeight = labelLayoutData.Height*0.5;
										double centerX = labelLayoutData.X + halfWidth;
										double centerY = labelLayoutData.Y + halfHeight;
										// Edge label boxes are transformed by the orientation and
										// mirroring used by the orientation layout, so they match
										// the node coordinates this calculator sees.
										if (mirrored)
										{
											switch (orientation)
											{
												case 0:
													bounds.Add(-centerX - halfWidth, centerY - halfHeight);
													bounds.Add(-centerX + halfWidth, centerY + halfHeight);
													break;
												case 1:
													bounds.Add(centerY - halfHeight, centerX - halfWidth);
													bounds.Add(centerY + halfHeight, centerX + halfWidth);
													break;
												case 2:
													bounds.Add(centerX - halfWidth, -centerY - halfHeight);
													bounds.Add(centerX + halfWidth, -centerY + halfHeight);
													break;
												case 3:
													bounds.Add(-centerY - halfHeight, -centerX - halfWidth);
													bounds.Add(-centerY + halfHeight, -centerX + halfWidth);
													break;
											}
										}
										else
										{
											switch (orientation)
											{
												case 0:
													bounds.Add(centerX - halfWidth, centerY - halfHeight);
													bounds.Add(centerX + halfWidth, centerY + halfHeight);
													break;
												case 1:
													bounds.Add(-centerY - halfHeight, centerX - halfWidth);
													bounds.Add(-centerY + halfHeight, centerX + halfWidth);
													break;
												case 2:
													bounds.Add(-centerX - halfWidth, -centerY - halfHeight);
													bounds.Add(-centerX + halfWidth, -centerY + halfHeight);
													break;
												case 3:
													bounds.Add(centerY - halfHeight, -centerX - halfWidth);
													bounds.Add(centerY + halfHeight, -centerX + halfWidth);
													break;
											}
										}
									}
								}
							}
							edgeCursor.Next();
						}
					}
				}
				Rectangle2D result = CreateEnlargedBounds(graph, groupNode, children, bounds);
				IDataProvider minimumSizeProvider = graph.GetDataProvider(GroupingKeys.MinimumNodeSizeDpKey);
				if (minimumSizeProvider != null)
				{
					YDimension minSize = (YDimension) minimumSizeProvider.Get(groupNode);
					if (minSize != null)
					{
						double minWidth = minSize.WidthValue;
						double minHeight = minSize.HeightValue;
						double x = result.X;
						double y = result.Y;
						double width = result.Width;
						double height = result.Height;
						if (width < minWidth)
						{
							// Missing width or height is added evenly on both sides. Example:
							// width 80 with minimum 100 moves x left by 10.
							double halfMissing = 0.5 * (minWidth - width);
							x -= halfMissing;
							width = minWidth;
						}
						if (height < minHeight)
						{
							double halfMissing = 0.5 * (minHeight - height);
							y -= halfMissing;
							height = minHeight;
						}
						// The frame is set only when something changed.
						if (width != result.Width || height != result.Height)
						{
							result.SetFrame(x, y, width, height);
						}
					}
				}
				return result;
			}

		    internal sbyte GetOrientationCode(Graph graph)
			{
				IDataProvider orientationProvider = graph.GetDataProvider(TreeLayout.orientationLayoutDpKey);
				if (orientationProvider != null)
				{
					// Without an orientation layout registered on the graph, orientation code 0 is
					// used.
					return (sbyte) ((OrientationLayout) orientationProvider.Get(graph)).Orientation;
				}
				return 0;
			}

		    internal bool HasMirroredOrientation(Graph graph)
			{
				IDataProvider orientationProvider = graph.GetDataProvider(TreeLayout.orientationLayoutDpKey);
				if (orientationProvider != null)
				{
					OrientationLayout orientationLayout = (OrientationLayout) orientationProvider.Get(graph);
					return orientationLayout.IsOrientationMirrored(orientationLayout.Orientation);
				}
				return false;
			}
		}

		private class GroupIdValue
		{
			private readonly object groupId;
			private readonly TreeLayout treeLayout;

			public GroupIdValue(TreeLayout treeLayout, object groupId)
			{
				this.treeLayout = treeLayout;
				this.groupId = groupId;
			}

			public override bool Equals(object other)
			{
				if (this == other)
				{
					return true;
				}
				if (other != null && GetType() == other.GetType())
				{
					GroupIdValue otherValue = (GroupIdValue)other;
					if (groupId != null)
					{
						if (!groupId.Equals(otherValue.groupId))
						{
							return false;
						}
					}
					else if (otherValue.groupId != null)
					{
						return false;
					}
					return true;
				}
				return false;
			}

			public override int GetHashCode()
			{
				if (groupId == null)
				{
					return 0;
				}
				return groupId.GetHashCode();
			}
		}

		private class PortLabelOrientationSupport : EdgeLabelOrientationSupport
		{
			protected override PreferredPlacementDescriptor CreateNonAmbiguous(PreferredPlacementDescriptor ambiguous)
			{
				PreferredPlacementDescriptor descriptor = base.CreateNonAmbiguous(ambiguous);
				// Labels placed at a port are turned into labels placed at the matching end of the
				// edge.
				if (descriptor.IsAtSourcePort)
				{
					descriptor.PlaceAlongEdge = LabelPlacements.AtSource;
				}
				else if (descriptor.IsAtTargetPort)
				{
					descriptor.PlaceAlongEdge = LabelPlacements.AtTarget;
				}
				return descriptor;
			}
		}
	}
}
