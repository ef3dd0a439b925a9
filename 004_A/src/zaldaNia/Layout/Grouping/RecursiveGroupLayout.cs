using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using yNode = zaldaNia.Algorithms.Node;
using yEdge = zaldaNia.Algorithms.Edge;
using YList = zaldaNia.Algorithms.YList;
using ListCell = zaldaNia.Algorithms.ListCell;
using zaldaNia.Layout.Grid;
namespace zaldaNia.Layout.Grouping
{
	/// <summary>
	/// Arranges the contents of group nodes according to another layout algorithm and determines the sizes of groups automatically.
	/// </summary>
	/// <remarks>
	/// <p>
	/// This class implements a layout algorithm that applies a
	/// child layout algorithm to each group node in the input graph and then
	/// resizes the group according to the minimum size for the group bounds.
	/// The algorithm works recursively and processes the inner-most group
	/// nodes first. </p>
	/// <p>
	/// Nodes within a group may only be connected within the leaf group to which
	/// these nodes belong. Only the direct child nodes of a group can be
	/// connected to nodes that are not direct children of the respective group
	/// node (i.e. nodes that are not direct children of the group node need to be
	/// routed to direct child nodes of the group node to connect them with the
	/// outside).
	/// </p>
	/// <p>
	/// This restriction can be circumvented by modifying the layout graph in an
	/// appropriate way before the <c>RecursiveGroupLayout</c> is applied.
	/// For example, for an edge (<i>v</i>,<i>w</i>) of the graph connecting node
	/// <i>v</i> within a group with node <i>w</i> in another group, it is possible
	/// to insert the dummy nodes <i>d1</i> and <i>d2</i> and to route that edge
	/// through (<i>v</i>,<i>d1</i>), (<i>d1</i>,<i>d2</i>) and (<i>d2</i>,<i>w</i>).
	/// Since <i>d1</i>, <i>d2</i> are direct children of their respective groups,
	/// the restriction is met. Having constructed the layout graph in this way, the
	/// <c>RecursiveGroupLayout</c> can be applied and afterwards the dummy
	/// nodes can be removed again, resulting in a drawing equivalent to the original
	/// graph.
	/// </p>
	/// </remarks>
	public class RecursiveGroupLayout : LayoutStageBase
	{
		// property to set the partition grid for a certain group
		public static readonly NodeDpKey<PartitionGrid> GroupNodePartitionGridDpKey = new NodeDpKey<PartitionGrid>(typeof(RecursiveGroupLayout), "GroupNodePartitionGridDpKey");

		// dp key to set a particular layout to be used for a particular group
		// always overrides the core layout
		public static readonly NodeDpKey<ILayoutAlgorithm> GroupNodeLayoutDpKey = new NodeDpKey<ILayoutAlgorithm>(typeof(RecursiveGroupLayout), "GroupNodeLayoutDpKey");

		public static readonly EdgeDpKey<object> SourceSplitIdDpKey = new EdgeDpKey<object>(typeof(RecursiveGroupLayout), "SourceSplitIdDpKey");

		public static readonly EdgeDpKey<object> TargetSplitIdDpKey = new EdgeDpKey<object>(typeof(RecursiveGroupLayout), "TargetSplitIdDpKey");

		// an initial empty layout algorithm
		public static readonly ILayoutAlgorithm NullLayout = new NullLayoutAlgorithm();

		// constants for port candidate placement
		private const double NonCenterPenalty = 1;
		private const double IntersectionPenalty = 10;

		private LayoutGraph layoutGraph;
		private INodeMap groupOrigins;					// The layout origins of the group nodes
		private IEdgeMap handledEdges;					// The list of edges already handled
		private INodeMap nodePortSides;					// The cached outside port positions of all nodes of the graph
		private bool autoAssignPortCandidates = false;					// Whether or not to automatically assign port candidates
		private IDataProvider groupNodeLayouts;					// A data provider that assigns layout algorithms on a per-node base
		private bool replacePortConstraints = true;					// Whether this layout stage should replace port constraints with port candidates
		private bool fromSketchMode = false;					// Whether or not to maintain node positions from the original node layout (at start of this layout stage)
		private ILayoutAlgorithm interEdgeRouter;					// Inter edge routing algorithm
		private object interEdgesDpKey = LayoutKeys.AffectedEdgesDpKey; // Affected edges data provider key
		private IGroupBoundsCalculator groupBoundsCalculator;				// Group node sizing
		private GroupSplitEdgeRouter splitEdgeRouter;
		private bool considerEmptyGroups = true;						// Whether or not to consider empty group nodes
		private const double ContainmentTolerance = 0.1;					// Small constant to account for numerical errors

		// DataProviders of the original graph
		private IDataProvider originalNodeIds;			// Original data provider of node ids
		private IDataProvider originalParentNodeIds;			// Original data provider of node ids of the parent nodes
		private IDataProvider originalGroupNodes;			// Original GroupDpKey data provider

		private IDataProvider originalPartitionGrids;			// Original PartitionGridDpKey data provider
		private IDataProvider groupPartitionGrids;				// data provider of recursive partition grids

		// port constraint & candidate data providers of the original graph
		private INodeMap initialCenters;
		private System.Collections.Generic.IDictionary<object, object> replacedSources;
		private System.Collections.Generic.IDictionary<object, object> replacedTargets;
		private System.Collections.Generic.IDictionary<object, object> strongSourcePoints;
		private System.Collections.Generic.IDictionary<object, object> strongTargetPoints;
		private IDataProvider originalSourcePortConstraints;
		private IDataProvider originalTargetPortConstraints;
		private IDataProvider originalSourceCandidates;
		private IDataProvider originalTargetCandidates;

		// port constraint & candidate edge maps
		private IEdgeMap sourceCandidateLists;
		private IEdgeMap targetCandidateLists;
		private IEdgeMap sourceCandidates;
		private IEdgeMap targetCandidates;

		// variables for port candidate computation
		private INodeMap portCounts;
		private INodeMap cachedSideCandidates;
		private INodeMap portCandidateSets;

		private const double PortTolerance = 2;

		/// <summary>
		/// Creates a new instance of <c>RecursiveGroupLayout</c> with given parameters.
		/// </summary>
		/// <param name="core">The layout algorithm that is used to layout the contents of the group nodes. If it is <c>null</c>, the current layout of a group's contents remains.</param>
		/// <seealso cref="CoreLayout"/>
		public RecursiveGroupLayout(ILayoutAlgorithm core = null)
			: this(core, new MinimumSizeGroupBoundsCalculator())
		{
		}

		/// <summary>
		/// Creates a new instance of <c>RecursiveGroupLayout</c> with the given core layout
		/// and group node sizing strategy.
		/// </summary>
		public RecursiveGroupLayout(ILayoutAlgorithm core, IGroupBoundsCalculator groupBoundsCalculator) 
			: base(null)
		{
			CoreLayout = core;
			this.groupBoundsCalculator = groupBoundsCalculator;
		}

		/// <summary>
		/// Indicates whether the layout should try to accommodate the
		/// node positions provided in the original graph.
		/// </summary>
		/// <remarks>
		/// Changing this property affects subsequent invocations of
		/// <see cref="ApplyLayout(LayoutGraph)"/> of this instance.
		/// </remarks>
		/// <value>Indicates whether to use the original node positions to define initializations for inner layouts</value>
		/// <seealso cref="ApplyLayout(LayoutGraph)"/>
		public virtual bool FromSketchMode
		{
			get
			{
				return fromSketchMode;
			}
			set
			{
				fromSketchMode = value;
			}
		}

		/// <summary>
		/// Indicates whether the layout should try to automatically assign port
		/// candidates to the edges of the graph. This is only possible, if a node
		/// level port candidate specification was defined on the input graph. For
		/// details, refer to <see cref="PortCandidateSet"/>.
		/// </summary>
		/// <remarks>
		/// If true, this layout stage will be used to automatically assign port
		/// candidates to edges of the graph. Thereby for every edge, it looks for a
		/// port candidate (which itself is a pair of relative position offset and
		/// the direction in which an edge continues to point at departure) that
		/// allows an edge to be placed as close as possible to its ideal direction.
		/// The ideal direction is the direction from the node center to the opposite
		/// node center. If there are more than one candidates of a node matching
		/// that direction, the cheapest one is assigned to the edge.
		/// </remarks>
		/// <value>Indicates whether to automatically generate port candidates for edges</value>
		/// <seealso cref="PortCandidateSet"/>
		public virtual bool AutoAssignPortCandidates
		{
			get
			{
				return autoAssignPortCandidates;
			}
			set
			{
				autoAssignPortCandidates = value;
			}
		}

		/// <summary>
		/// Indicates whether the layout stage should try to replace port constraints
		/// on edges adjacent to nodes of type group with port candidates. This is
		/// only possible, if a node level port candidate specification was defined
		/// on the input graph. For details, refer to <see cref="PortCandidateSet"/>.
		/// </summary>
		/// <remarks>
		/// If true, port constraints on edges adjacent to group nodes will be replaced
		/// by port candidates. The port constraint defines the direction in which the
		/// edge shall point when it leaves the node. The new port candidates contain
		/// these directions (at least if there is an appropriate node port candidate
		/// specification). If possible, they are the direction of the port candidate
		/// chosen for the other end of the edge. The cost is chosen to prefer a
		/// candidate with direction.
		/// </remarks>
		/// <value>Indicates whether to replace port constraints for edges incident upon group nodes with port candidates</value>
		/// <seealso cref="PortCandidateSet"/>
		public virtual bool ReplacePortConstraints
		{
			get
			{
				return replacePortConstraints;
			}
			set
			{
				replacePortConstraints = value;
			}
		}


		/// <summary>
		/// Specifies whether this layout algorithm should actually consider empty group 
		/// nodes during layout or just remove these groups and leave their layout unchanged. 
		/// The default value for this property is <c>true</c>.
		/// </summary>
		public virtual bool ConsiderEmptyGroups
		{
			get
			{
				return considerEmptyGroups;
			}
			set
			{
				considerEmptyGroups = value;
			}
		}

		/// <summary>
		/// The inter edge routing algorithm.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Inter edges are generally routed after all group layouts have been
		/// applied. The algorithm for routing all inter edges is defined by
		/// this property. The edge routing algorithm is applied only once with
		/// all inter edges marked as affected edges.
		/// </para>
		/// <para>
		/// If no router is set, the paths of inter edges whose end points do not
		/// lie within their nodes anymore are reset.
		/// </para>
		/// </remarks>
		///<value>The layout algorithm to use for routing edges between nodes in different groups</value>
		public virtual ILayoutAlgorithm InterEdgeRouter
		{
			get
			{
				return interEdgeRouter;
			}
			set
			{
				interEdgeRouter = value;
			}
		}

		/// <summary>
		/// Data provider key for hinting the inter edges to be routed.
		/// </summary>
		public virtual object InterEdgesDpKey
		{
			get
			{
				return interEdgesDpKey;
			}
			set
			{
				if (value == null)
				{
					// A null key is rejected because it is used to add and remove a data provider.
					throw new System.ArgumentException("null");
				}
				interEdgesDpKey = value;
			}
		}



		internal bool HasOwnLayout(yNode node)
		{
			// Without a per-group layout provider, every group counts as having its own layout.
			return groupNodeLayouts == null || groupNodeLayouts.Get(node) != null;
		}


		private void RestoreInitialCenters(yNode group, GroupingSupport grouping)
		{
			// set positions of inner-most nodes to saved position (before core layouter is applied)
			var nodeList = new NodeList(grouping.GetChildren(group));
			while (!nodeList.IsEmpty())
			{
				yNode child = nodeList.PopNode();
				// Only groups without their own layout are expanded, because their contents are
				// placed together with this group.
				if (IsEffectiveGroup(child, grouping) && !HasOwnLayout(child))
				{
					nodeList.AddAll(grouping.GetChildren(child));
				}
				YPoint center = (YPoint)initialCenters.Get(child);
				if (center != null)
				{
					layoutGraph.SetCenter(child, center);
				}
			}
		}


		internal bool IsEffectiveGroup(yNode node, GroupingSupport grouping)
		{
			// Empty groups count as groups only when ConsiderEmptyGroups is set.
			return grouping.IsGroupNode(node) && (ConsiderEmptyGroups || grouping.HasChildren(node));
		}


		private void AssignLayoutOwners(yNode parent, object owner, INodeMap owners, GroupingSupport grouping)
		{
			INodeCursor nodeCursor = grouping.GetChildren(parent).Nodes();
			while (nodeCursor.Ok)
			{
				yNode child = nodeCursor.Node;
				owners.Set(child, owner);
				if (IsEffectiveGroup(child, grouping))
				{
					if (HasOwnLayout(child))
					{
						// A group with its own layout becomes the owner of its contents. A group
						// without one passes its parent's owner down.
						AssignLayoutOwners(child, child, owners, grouping);
					}
					else
					{
						AssignLayoutOwners(child, owner, owners, grouping);
					}
				}
				nodeCursor.Next();
			}
		}


		private ILayoutAlgorithm GetLayoutAlgorithm(yNode node)
		{
			// A null node stands for the root, which always uses CoreLayout.
			if (groupNodeLayouts != null && node != null)
			{
				return (ILayoutAlgorithm)groupNodeLayouts.Get(node);
			}
			return CoreLayout;
		}


		private void PreparePortCandidates()
		{
			sourceCandidateLists = layoutGraph.CreateEdgeMap();
			targetCandidateLists = layoutGraph.CreateEdgeMap();
			sourceCandidates = layoutGraph.CreateEdgeMap();
			targetCandidates = layoutGraph.CreateEdgeMap();
			IDataProvider sourceCandidateProvider = layoutGraph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
			IDataProvider targetCandidateProvider = layoutGraph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
			IDataProvider sourceConstraintProvider = layoutGraph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
			IDataProvider targetConstraintProvider = layoutGraph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
			var edgeCursor = layoutGraph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				yEdge edge = edgeCursor.Edge;
				System.Collections.Generic.ICollection<object> candidatesIN = EdgePortHelper.GetEdgeDataCollection(edge, sourceCandidateProvider);
				if (ReplacePortConstraints && sourceConstraintProvider != null)
				{
					PortConstraint portConstraint = (PortConstraint)sourceConstraintProvider.Get(edge);
					if (portConstraint != null)
					{
						candidatesIN = EdgePortHelper.AddPortCandidate(layoutGraph, edge, portConstraint, candidatesIN, true);
					}
				}
				System.Collections.Generic.ICollection<object> candidatesOUT = EdgePortHelper.GetEdgeDataCollection(edge, targetCandidateProvider);
				if (ReplacePortConstraints && targetConstraintProvider != null)
				{
					PortConstraint portConstraint2 = (PortConstraint)targetConstraintProvider.Get(edge);
					if (portConstraint2 != null)
					{
						candidatesOUT = EdgePortHelper.AddPortCandidate(layoutGraph, edge, portConstraint2, candidatesOUT, false);
					}
				}
				sourceCandidates.Set(edge, candidatesIN);
				targetCandidates.Set(edge, candidatesOUT);
				if (candidatesIN != null)
				{
					sourceCandidateLists.Set(edge, new YList(candidatesIN));
				}
				if (candidatesOUT != null)
				{
					targetCandidateLists.Set(edge, new YList(candidatesOUT));
				}
				edgeCursor.Next();
			}
			layoutGraph.AddDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey, sourceCandidates);
			layoutGraph.AddDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey, targetCandidates);
			// Constraints are removed only when they are being replaced. RestorePortCandidates
			// adds them back under the same condition.
			if (originalSourcePortConstraints != null && ReplacePortConstraints)
			{
				layoutGraph.RemoveDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
			}
			if (originalTargetPortConstraints != null && ReplacePortConstraints)
			{
				layoutGraph.RemoveDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
			}
		}


		private void RestorePortCandidates()
		{
			if (originalSourceCandidates != null)
			{
				layoutGraph.AddDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey, originalSourceCandidates);
			}
			else
			{
				// If no candidate provider existed before, the temporary one is removed rather
				// than left in place.
				layoutGraph.RemoveDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
			}
			layoutGraph.DisposeEdgeMap(sourceCandidates);
			if (originalTargetCandidates != null)
			{
				layoutGraph.AddDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey, originalTargetCandidates);
			}
			else
			{
				layoutGraph.RemoveDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
			}
			layoutGraph.DisposeEdgeMap(targetCandidates);
			if (originalSourcePortConstraints != null && ReplacePortConstraints)
			{
				layoutGraph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, originalSourcePortConstraints);
			}
			if (originalTargetPortConstraints != null && ReplacePortConstraints)
			{
				layoutGraph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, originalTargetPortConstraints);
			}
			layoutGraph.DisposeEdgeMap(sourceCandidateLists);
			layoutGraph.DisposeEdgeMap(targetCandidateLists);
		}


		/// <summary>
		/// Applies the RecursiveGroupLayout algorithm on the given input graph.
		/// </summary>
		/// <param name="graph">The graph to work on</param>
		public override void ApplyLayout(LayoutGraph graph)
		{
			layoutGraph = graph;
			// A graph without grouping is passed directly to CoreLayout, and none of the buffering
			// below happens.
			if (!GroupingSupport.IsGrouped(graph))
			{
				var coreLayout = CoreLayout;
				if (coreLayout != null)
				{
					coreLayout.ApplyLayout(graph);
				}
				return;
			}
			// clear state
			groupNodeLayouts = graph.GetDataProvider(GroupNodeLayoutDpKey);
			if (groupNodeLayouts != null)
			{
				// removed during the layout and restored afterwards
				graph.RemoveDataProvider(GroupNodeLayoutDpKey);
			}

			nodePortSides = graph.CreateNodeMap();
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				nodePortSides.Set(nodeCursor.Node, new NodePortSides());
				nodeCursor.Next();
			}

			// split edges crossing group borders and cache grouping information
			var groupingStructure = new GroupingSupport(graph);
			splitEdgeRouter = new GroupSplitEdgeRouter(graph, groupingStructure);
			// Splitting edges changes the graph, so the grouping information is rebuilt and handed
			// to the router.
			if (splitEdgeRouter.SplitCrossingEdges())
			{
				groupingStructure.Dispose();
				groupingStructure = new GroupingSupport(graph);
				splitEdgeRouter.SetGroupingSupport(groupingStructure);
			}
			splitEdgeRouter.MarkGroupNodes();

			// buffer port constraint and candidate data providers
			BufferPortProviders();

			// cache node origins and port candidate sets
			groupOrigins = graph.CreateNodeMap();
			var layoutOwners = graph.CreateNodeMap();
			// rootMarker is a fresh object that stands as the layout owner for nodes laid out with
			// the root. No graph node can be equal to it.
			var rootMarker = new object();	// temporary parent object of the root node for a certain node
			AssignLayoutOwners(groupingStructure.Root, rootMarker, layoutOwners, groupingStructure);
			var groupContents = new GroupContentsVisibility(this, graph, groupingStructure);

			// store initial positions of inner-most nodes as soon as they are invisible and use them as initializations
			initialCenters = graph.CreateNodeMap();
			// Centers are stored before any group content is hidden or moved, so sketch positions
			// reflect the input.
			if (FromSketchMode)
			{
				StoreInitialCenters();
			}
			// buffer original data provider of node ids
			BufferGroupingProviders();
			// test whether to buffer original partition grid & group partition grid
			originalPartitionGrids = graph.GetDataProvider(PartitionGrid.PartitionGridDpKey);
			groupPartitionGrids = graph.GetDataProvider(GroupNodePartitionGridDpKey);
			// remember relative end points of edges with strong port constraints
			StoreStrongPortPoints();
			// remove & buffer port constraints
			PreparePortCandidates();
			// compute amount of ports and port candidate sets
			portCounts = graph.CreateNodeMap();
			cachedSideCandidates = graph.CreateNodeMap();
			var nodeCursor2 = graph.GetNodeCursor();
			while (nodeCursor2.Ok)
			{
				var node = nodeCursor2.Node;
				portCounts.SetInt(node, node.Degree);
				cachedSideCandidates.Set(node, new CachedSideCandidates());

				nodeCursor2.Next();
			}
			portCandidateSets = graph.CreateNodeMap();
			IDataProvider dataProvider = graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
			// The node candidate set provider is added only if the caller supplied none. Line 609
			// removes it under the same condition.
			if (dataProvider == null)
			{
				graph.AddDataProvider(PortCandidateSet.NodePortCandidateSetDpKey, portCandidateSets);
			}
			handledEdges = graph.CreateEdgeMap();
			var descendants = groupingStructure.GetDescendants(groupingStructure.Root);
			var abortHandler = AbortHandler.GetFromGraph(graph);
			// Walking the descendants from the last cell backwards gives the innermost-first order
			// this class relies on. A group is laid out and resized before the group that contains
			// it, so the parent's layout already sees the child's final size.
			for (var listCell = descendants.LastCell; listCell != null; listCell = listCell.Pred())
			{
				var group = (yNode)listCell.Info;
				if (IsEffectiveGroup(group, groupingStructure) && HasOwnLayout(group))
				{
					// inner-most empty or visible groups
					abortHandler.Check();
					ILayoutAlgorithm groupLayout = GetLayoutAlgorithm(group);
					groupContents.ShowContentsOf(group);
					if (groupLayout != null)
					{
						// compute port candidates for the visible group nodes
						ComputePortCandidates(groupingStructure);
						if (FromSketchMode)
						{
							RestoreInitialCenters(group, groupingStructure);
						}
						// Temporary grouping providers expose only the current group and its
						// nested groups without their own layout. The group's layout therefore
						// sees a flat or partially nested graph.
						AddTemporaryProviders(group, groupingStructure);
						groupLayout.ApplyLayout(graph);
						RemoveTemporaryProviders();
					}
					if (!splitEdgeRouter.IsGroupNodeMarked(group))
					{
						if (groupBoundsCalculator != null)
						{
							// calculate the node's size
							var r = groupBoundsCalculator.CalculateBounds(graph, group, groupingStructure.GetChildren(group));
							// The group must be visible again before it is resized and moved,
							// because the next outer layout treats it as an ordinary node.
							graph.Unhide(group); // The node must be visible after ApplyLayout on a core layout algorithm anyhow
							graph.SetSize(group, r.Width, r.Height);
							graph.SetLocation(group, r.X, r.Y);
						}
						else
						{
							graph.Unhide(group); // The node must be visible after ApplyLayout on a core layout algorithm anyhow
						}
					}
					if (groupLayout != null)
					{
						INodeLayout nodeLayout = graph.GetNodeLayout(group);
						// The group's location is recorded right after its own layout and sizing.
						// TranslateChildren later compares this recorded origin with the group's
						// final location and shifts the contents by the difference.
						groupOrigins.Set(group, new Point2D(nodeLayout.X, nodeLayout.Y));
						// restore the edge ends replaced before the layout
						RestoreReplacedEdgeEnds(groupingStructure);
					}
				}
			}
			// handle root node
			var rootLayout = GetLayoutAlgorithm(null);
			groupContents.ShowContentsOf(groupingStructure.Root);
			if (rootLayout != null)
			{
				abortHandler.Check();
				ComputePortCandidates(groupingStructure);
				if (FromSketchMode)
				{
					RestoreInitialCenters(groupingStructure.Root, groupingStructure);
				}
				AddTemporaryProviders(groupingStructure.Root, groupingStructure);
				rootLayout.ApplyLayout(graph);
				RemoveTemporaryProviders();
				RestoreReplacedEdgeEnds(groupingStructure);
			}
			groupContents.RestoreVisibility();

			// restore origins after the layout of all group node contents if desired
			if (rootLayout != null)
			{
				// Root contents start with a zero offset. Nested groups then apply their own
				// recorded origins.
				TranslateChildren(groupingStructure, groupingStructure.Root, 0, 0);
			}
			graph.DisposeEdgeMap(handledEdges);
			handledEdges = null;
			// replace buffered port constraints
			RestorePortCandidates();

			// restore end points of edges with strong port constraints
			RestoreStrongPortPoints();
			// restore buffered grouping data providers
			RestoreGroupingProviders();
			// remove port candidate sets
			if (dataProvider == null)
			{
				graph.RemoveDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
			}
			// route intergroup edges
			var interEdges = CollectInterEdges(layoutOwners);
			RouteInterEdges(graph, interEdges);

			// Split edges are merged back after inter-edge routing, because routing works on the
			// split pieces.
			splitEdgeRouter.RestoreSplitEdges();
			// replace data provider if removed
			if (groupNodeLayouts != null)
			{
				graph.AddDataProvider(GroupNodeLayoutDpKey, groupNodeLayouts);
			}
			graph.DisposeNodeMap(initialCenters);
			graph.DisposeNodeMap(portCounts);
			graph.DisposeNodeMap(cachedSideCandidates);
			graph.DisposeNodeMap(portCandidateSets);
			graph.DisposeNodeMap(layoutOwners);
			graph.DisposeNodeMap(nodePortSides);
			graph.DisposeNodeMap(groupOrigins);
			groupOrigins = null;

			splitEdgeRouter.RestoreProviders();
			groupingStructure.Dispose();
		}


		private EdgeList CollectInterEdges(IDataProvider layoutOwners)
		{
			var edgeList = new EdgeList();
			var edgeCursor = layoutGraph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				var edge = edgeCursor.Edge;
				// Edges whose ends have different layout owners were not routed by any single
				// group layout, so they go to the inter-edge router. Split edges are excluded
				// here.
				if (layoutOwners.Get(edge.Source) != layoutOwners.Get(edge.Target) && !splitEdgeRouter.IsSplitEdge(edge))
				{
					edgeList.Add(edge);
				}
				edgeCursor.Next();
			}
			return edgeList;
		}


		/// <summary>
		/// Routes the inter edges using the defined inter edge layout algorithm.
		/// </summary>
		/// <remarks>
		/// If no inter edge router is set, the path of each inter edge whose end points
		/// are not contained within its source or target node anymore is reset.
		/// Otherwise, the inter edges are marked with the <see cref="InterEdgesDpKey"/>
		/// and the inter edge router is applied to the graph.
		/// </remarks>
		/// <param name="graph">The graph to work on.</param>
		/// <param name="interEdges">A list containing the inter edges which need to be routed.</param>
		protected virtual void RouteInterEdges(LayoutGraph graph, EdgeList interEdges)
		{
			ILayoutAlgorithm router = InterEdgeRouter;
			if (router == null)
			{
				// properly update path & path endpoints
				var edges = interEdges.Edges();
				while (edges.Ok)
				{
					var edge = edges.Edge;
					// check whether current start and end points are contained within the nodes
					var sourceLayout = graph.GetNodeLayout(edge.Source);
					var targetLayout = graph.GetNodeLayout(edge.Target);
					// Without a router, an edge is reset only when one of its end points has left
					// its node. Other paths keep their shape.
					if (!Contains(sourceLayout, graph.GetSourcePointAbs(edge)) ||
						!Contains(targetLayout, graph.GetTargetPointAbs(edge)))
					{
						// reset not just the ports but also the path
						LayoutGraphUtilities.ResetPath(graph, edge, true);
					}
					edges.Next();
				}
				return;
			}
			// Any existing affected-edges provider is kept here and put back afterwards. Only the
			// inter edges are marked during routing.
			IDataProvider affectedEdges = graph.GetDataProvider(interEdgesDpKey);
			IEdgeMap affected = Maps.CreateHashedEdgeMap();
			var edgeCursor = interEdges.Edges();
			while (edgeCursor.Ok)
			{
				affected.SetBool(edgeCursor.Edge, true);
				edgeCursor.Next();
			}
			graph.AddDataProvider(interEdgesDpKey, affected);
			new PartitionGridStage(router).ApplyLayout(graph);
			graph.RemoveDataProvider(interEdgesDpKey);
			if (affectedEdges != null)
			{
				graph.AddDataProvider(interEdgesDpKey, affectedEdges);
			}
		}


		// checks whether the given point is contained within the node layout
		private static bool Contains(INodeLayout nodeLayout, YPoint point)
		{
			// Containment allows 0.1 extra on each side, so a point exactly on the border still
			// counts as inside.
			return nodeLayout.X - ContainmentTolerance < point.X && nodeLayout.X + nodeLayout.Width + ContainmentTolerance > point.X && nodeLayout.Y - ContainmentTolerance < point.Y && nodeLayout.Y + nodeLayout.Height + ContainmentTolerance > point.Y;
		}


		// Moves the contents of groups whose layout created another origin
		private void TranslateChildren(GroupingSupport grouping, yNode parent, double dx, double dy)
		{
			// iterate children of the node and adapt node layout
			// and connecting edge layouts
			for (ListCell listCell = grouping.GetChildren(parent).FirstCell; listCell != null; listCell = listCell.Succ())
			{
				yNode child = (yNode)listCell.Info;
				INodeLayout nodeLayout = layoutGraph.GetNodeLayout(child);
				nodeLayout.SetLocation(nodeLayout.X + dx, nodeLayout.Y + dy);

				// iterate edges of moved nodes and adapt them if they
				// have not been processed yet
				var edgeCursor = child.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					var edge = edgeCursor.Edge;
					// handledEdges makes sure each edge is translated only once, even though it is
					// reached from both of its end nodes and from the group edge lists.
					if (!handledEdges.GetBool(edge))
					{
						yNode opposite = edge.Opposite(child);
						if (
							 // inter-edge (#1)
							 grouping.GetParent(opposite) == parent

							 // inter-edge (#2)
							 || (!splitEdgeRouter.IsSplitEdge(edge)
								? grouping.GetRepresentative(opposite, grouping.GetParent(child)) != null
								: grouping.GetRepresentative(opposite, grouping.GetParent(child)) != child)
						 )
						{
							TranslateEdge(edge, dx, dy);
							handledEdges.SetBool(edge, true);
						}
					}
					edgeCursor.Next();
				}
				if (IsEffectiveGroup(child, grouping))
				{
					// process edges going into a group node
					var edgeCursorIN = grouping.GetEdgesGoingIn(child).Edges();
					while (edgeCursorIN.Ok)
					{
						var edge = edgeCursorIN.Edge;
						if (!handledEdges.GetBool(edge))
						{
							var source = edge.Source;
							var target = edge.Target;
							// inter-edge
							if (grouping.GetRepresentative(source, grouping.GetParent(target)) == null
								 && grouping.GetRepresentative(target, grouping.GetParent(source)) == null)
							{
								TranslateEdge(edge, dx, dy);
								handledEdges.SetBool(edge, true);
							}
						}
						edgeCursorIN.Next();
					}
					// process edges going out of a group node
					var edgeCursorOUT = grouping.GetEdgesGoingOut(child).Edges();
					while (edgeCursorOUT.Ok)
					{
						var edge = edgeCursorOUT.Edge;
						if (!handledEdges.GetBool(edge))
						{
							var source = edge.Source;
							var target = edge.Target;
							if (grouping.GetRepresentative(source, grouping.GetParent(target)) == null
								 && grouping.GetRepresentative(target, grouping.GetParent(source)) == null)
							{
								TranslateEdge(edge, dx, dy);
								handledEdges.SetBool(edge, true);
							}
						}
						edgeCursorOUT.Next();
					}
					Point2D origin = (Point2D)groupOrigins.Get(child);
					if (origin == null)
					{
						// If this group has no recorded origin, it was not laid out separately.
						// Its contents then simply follow the parent's offset.
						TranslateChildren(grouping, child, dx, dy);
					}
					else
					{
						// Children move by the distance their group moved since its own layout.
						// For example, origin (100, 50) and final location (130, 40) shift every
						// child and handled edge by (30, -10).
						TranslateChildren(grouping, child, nodeLayout.X - origin.X, nodeLayout.Y - origin.Y);
					}
					// The origin is cleared once it has been used, so the same offset is never
					// applied a second time.
					groupOrigins.Set(child, null);
				}
			} // end of iterate over child nodes
			// apply the translation to partition grids
			if (groupPartitionGrids != null && parent != null)
			{
				PartitionGrid partitionGrid = (PartitionGrid)groupPartitionGrids.Get(parent);
				if (partitionGrid != null)
				{
					var columns = partitionGrid.GetColumnsInternal().GetForwardIterator();
					while (columns.IsEnabled())
					{
						((ColumnDescriptor)columns.GetValue()).ComputedPosition += dx;
					}
					var rows = partitionGrid.GetRowsInternal().GetForwardIterator();
					while (rows.IsEnabled())
					{
						((RowDescriptor)rows.GetValue()).ComputedPosition += dy;
					}
				}
			}
		}


		// moves the given edge accordingly
		private void TranslateEdge(yEdge edge, double dx, double dy)
		{
			IEdgeLayout edgeLayout = layoutGraph.GetEdgeLayout(edge);
			for (int i = 0; i < edgeLayout.PointCount(); i++)
			{
				var point = edgeLayout.GetPoint(i);
				edgeLayout.SetPoint(i, point.X + dx, point.Y + dy);
			}
		}


		/// <summary>
		/// Gets or sets the group node sizing strategy.
		/// </summary>
		/// <seealso cref="IGroupBoundsCalculator"/>
		public virtual IGroupBoundsCalculator GroupBoundsCalculator
		{
			get
			{
				return groupBoundsCalculator;
			}
			set
			{
				groupBoundsCalculator = value;
			}
		}

		// preserves node positions before any node layout operation
		private void StoreInitialCenters()
		{
			var nodeCursor = layoutGraph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				var node = nodeCursor.Node;
				initialCenters.Set(node, layoutGraph.GetCenter(node));
				nodeCursor.Next();
			}
		}

		// buffers and removes the original grouping data providers
		private void BufferGroupingProviders()
		{
			// buffer
			originalGroupNodes = layoutGraph.GetDataProvider(GroupingKeys.GroupDpKey);
			originalNodeIds = layoutGraph.GetDataProvider(GroupingKeys.NodeIdDpKey);
			originalParentNodeIds = layoutGraph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
			// remove
			layoutGraph.RemoveDataProvider(GroupingKeys.GroupDpKey);
			layoutGraph.RemoveDataProvider(GroupingKeys.NodeIdDpKey);
			layoutGraph.RemoveDataProvider(GroupingKeys.ParentNodeIdDpKey);
		}

		// removes the temporary grouping data providers
		private void RemoveTemporaryProviders()
		{
			// The grouping keys are removed together, because AddTemporaryProviders adds all three
			// or none.
			if (layoutGraph.GetDataProvider(GroupingKeys.GroupDpKey) != null)
			{
				// cleanup
				layoutGraph.RemoveDataProvider(GroupingKeys.GroupDpKey);
				layoutGraph.RemoveDataProvider(GroupingKeys.NodeIdDpKey);
				layoutGraph.RemoveDataProvider(GroupingKeys.ParentNodeIdDpKey);
			}
			// restore the original partition grid data provider
			if (groupPartitionGrids != null)
			{
				if (originalPartitionGrids != null)
				{
					layoutGraph.AddDataProvider(PartitionGrid.PartitionGridDpKey, originalPartitionGrids);
				}
				else
				{
					layoutGraph.RemoveDataProvider(PartitionGrid.PartitionGridDpKey);
				}
			}
		}


		// updates GroupingSupports Dp keys
		private void AddTemporaryProviders(yNode group, GroupingSupport grouping)
		{
			INodeMap groupNodes = Maps.CreateHashedNodeMap();
			INodeMap parentIds = Maps.CreateHashedNodeMap();
			bool hasGroups = false;
			var nodeCursor = layoutGraph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				var node = nodeCursor.Node;
				if (IsEffectiveGroup(node, grouping))
				{
					// check whether all empty group nodes are to be considered
					// or only the current one
					if (!HasOwnLayout(node) || node == group)
					{
						hasGroups = true;
						groupNodes.SetBool(node, true);
						var nodeCursor2 = grouping.GetChildren(node).Nodes();
						while (nodeCursor2.Ok)
						{
							var child = nodeCursor2.Node;
							parentIds.Set(child, originalNodeIds.Get(node));
							nodeCursor2.Next();
						}
					}
				}
				nodeCursor.Next();
			}
			if (hasGroups)
			{
				layoutGraph.AddDataProvider(GroupingKeys.GroupDpKey, groupNodes);
				layoutGraph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, parentIds);
				layoutGraph.AddDataProvider(GroupingKeys.NodeIdDpKey, new NodeIdProvider(this));
			}

			// rebind the actual group node to be partitioned to a data provider for a partition grid
			// this needs to be done for each layout of a group node that partitions its last level descendants 
			if (group != null && groupPartitionGrids != null)
			{
				PartitionGrid partitionGrid = (PartitionGrid)groupPartitionGrids.Get(group);
				if (partitionGrid != null)
				{
					// A constant provider hands the group's grid to every node for the duration of
					// this group's layout. RemoveTemporaryProviders puts the original back.
					layoutGraph.AddDataProvider(PartitionGrid.PartitionGridDpKey, DataProviders.CreateConstantDataProvider(partitionGrid));
				}
			}
		}


		// restores the original grouping data providers
		private void RestoreGroupingProviders()
		{
			layoutGraph.AddDataProvider(GroupingKeys.GroupDpKey, originalGroupNodes);
			layoutGraph.AddDataProvider(GroupingKeys.NodeIdDpKey, originalNodeIds);
			layoutGraph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, originalParentNodeIds);
		}


		// stores the relative end points of edges with strong port constraints
		private void StoreStrongPortPoints()
		{
			var edgeCursor = layoutGraph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				var edge = edgeCursor.Edge;
				if (originalSourcePortConstraints != null)
				{
					if (HasStrongConstraint(edge, originalSourcePortConstraints))
					{
						strongSourcePoints[edge] = layoutGraph.GetSourcePointRel(edge);
					}
				}
				if (originalTargetPortConstraints != null)
				{
					if (HasStrongConstraint(edge, originalTargetPortConstraints))
					{
						strongTargetPoints[edge] = layoutGraph.GetTargetPointRel(edge);
					}
				}
				edgeCursor.Next();
			}
		}


		// restores the relative end points of edges with strong port constraints
		private void RestoreStrongPortPoints()
		{
			var edgeCursor = layoutGraph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				var edge = edgeCursor.Edge;
				YPoint point = (YPoint)strongSourcePoints[edge];
				// Strong end points are written back only when they changed, so unchanged edges
				// are left as they are.
				if (point != null && layoutGraph.GetSourcePointRel(edge).CompareTo(point) != 0)
				{
					layoutGraph.SetSourcePointRel(edge, point);
				}
				point = (YPoint)strongTargetPoints[edge];
				if (point != null && layoutGraph.GetTargetPointRel(edge).CompareTo(point) != 0)
				{
					layoutGraph.SetTargetPointRel(edge, point);
				}
				edgeCursor.Next();
			}
		}


		// buffers the original port constraint & candidate data providers
		private void BufferPortProviders()
		{
			// These dictionaries are keyed by identity, so edges and nodes are looked up by
			// reference.
			replacedSources = new ReferenceDictionary();
			replacedTargets = new ReferenceDictionary();
			strongSourcePoints = new ReferenceDictionary();
			strongTargetPoints = new ReferenceDictionary();
			originalSourcePortConstraints = layoutGraph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
			originalTargetPortConstraints = layoutGraph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
			originalSourceCandidates = layoutGraph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
			originalTargetCandidates = layoutGraph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
		}


		// transforms a port candidate to node coordinates;
		// port candidates with direction have been prepared
		// for up to 4 candidates
		private YList TranslateCandidate(PortCandidate candidate, YPoint offset, yEdge edge, bool atSource)
		{
			var result = new YList();
			// A fixed candidate keeps its own offset, moved by the given offset. Any other
			// candidate is expanded into generated candidates, one set for each direction it
			// allows.
			if (candidate.Fixed)
			{
				result.Add(PortCandidate.CreateCandidate(candidate.XOffset + offset.X, candidate.YOffset + offset.Y, candidate.Direction, candidate.Cost));
			}
			else
			{
				var node = atSource ? edge.Source : edge.Target;
				var sides = (NodePortSides)nodePortSides.Get(node);
				if (candidate.IsInDirection(PortDirections.North))
				{
					result.AddAll(CreateTopCandidates(edge, atSource, offset, candidate.Cost, sides.TopCandidates));
				}
				if (candidate.IsInDirection(PortDirections.South))
				{
					result.AddAll(CreateBottomCandidates(edge, atSource, offset, candidate.Cost, sides.BottomCandidates));
				}
				if (candidate.IsInDirection(PortDirections.West))
				{
					result.AddAll(CreateLeftCandidates(edge, atSource, offset, candidate.Cost, sides.LeftCandidates));
				}
				if (candidate.IsInDirection(PortDirections.East))
				{
					result.AddAll(CreateRightCandidates(edge, atSource, offset, candidate.Cost, sides.RightCandidates));
				}
			}
			return result;
		}


		// computes a list of port candidates in node coordinates
		private YList GetCandidates(yNode node, yEdge edge, YPoint offset)
		{
			if (edge.Target == node)
			{
				// Explicit candidates take priority. Generated candidates are used only when none
				// exist and AutoAssignPortCandidates is set. Otherwise the result is null, and the
				// caller counts a free port instead.
				var candidateList = (YList)targetCandidateLists.Get(edge);
				if (candidateList != null && !candidateList.IsEmpty())
				{
					var result = new YList();
					var cursor = candidateList.Cursor();
					while (cursor.Ok)
					{
						var portCandidate = (PortCandidate)cursor.Current;
						result.Splice(TranslateCandidate(portCandidate, offset, edge, false));
						cursor.Next();
					}
					return result;
				}
				if (autoAssignPortCandidates)
				{
					return CreateAllCandidates(edge, false, offset, 1);
				}
			}
			else if (edge.Source == node)
			{
				var candidateList2 = (YList)sourceCandidateLists.Get(edge);
				if (candidateList2 != null && !candidateList2.IsEmpty())
				{
					var result2 = new YList();
					var cursor2 = candidateList2.Cursor();
					while (cursor2.Ok)
					{
						var portCandidate = (PortCandidate)cursor2.Current;
						result2.Splice(TranslateCandidate(portCandidate, offset, edge, true));
						cursor2.Next();
					}
					return result2;
				}
				if (autoAssignPortCandidates)
				{
					return CreateAllCandidates(edge, true, offset, 1);
				}
			}
			return null;
		}


		// Returns the subtraction of two points
		private static YPoint Subtract(YPoint first, YPoint second)
		{
			return new YPoint(first.X - second.X, first.Y - second.Y);
		}


		// computes valid port candidates in outside coordinates; cuts path according
		// to rectangle and simple ray intersection
		private void AddOutsidePort(YRectangle box, YPointPath path, NodePortSides sides)
		{
			// find intersecting line segment
			int index = 0;
			var lineSegment = path.GetLineSegment(0);
			// This finds the first segment that leaves the box. If every segment stays inside, the
			// last segment is used.
			while (index < path.Length() - 1)
			{
				if (!box.Contains(lineSegment.FirstEndPoint) || !box.Contains(lineSegment.SecondEndPoint))
				{
					break;
				}
				else
				{
					lineSegment = path.GetLineSegment(++index);
				}
			}
			if (lineSegment == null)
			{
				return;
			}

			var point = lineSegment.FirstEndPoint;
			var location = box.Location;
			// compute translation vector to center for (x, y) dependencies
			var translation = new YPoint(location.X + box.Width * 0.5, location.Y + box.Height * 0.5);
			// When the segment starts inside the box, the port is the point where it crosses a
			// border. The borders are tried top, bottom, left, then right, and the first hit wins.
			if (box.Contains(point))
			{
				// top
				var border = new LineSegment(location, new YPoint(location.X + box.Width, location.Y));
				var intersection = LineSegment.GetIntersection(lineSegment, border);
				if (intersection != null)
				{
					sides.TopCandidates.Add(Subtract(intersection, translation));
					return;
				}
				// bottom
				border = new LineSegment(new YPoint(location.X, location.Y + box.Height), new YPoint(location.X + box.Width, location.Y + box.Height));
				intersection = LineSegment.GetIntersection(lineSegment, border);
				if (intersection != null)
				{
					sides.BottomCandidates.Add(Subtract(intersection, translation));
					return;
				}
				// left
				border = new LineSegment(new YPoint(location.X, location.Y), new YPoint(location.X, location.Y + box.Height));
				intersection = LineSegment.GetIntersection(lineSegment, border);
				if (intersection != null)
				{
					sides.LeftCandidates.Add(Subtract(intersection, translation));
					return;
				}
				// right
				border = new LineSegment(new YPoint(location.X + box.Width, location.Y), new YPoint(location.X + box.Width, location.Y + box.Height));
				intersection = LineSegment.GetIntersection(lineSegment, border);
				if (intersection != null)
				{
					sides.RightCandidates.Add(Subtract(intersection, translation));
					return;
				}
			}
			// When the segment starts outside or touches no border, the start point is assigned to
			// the side it lies beyond.
			if (point.Y <= location.Y)
			{
				// top
				sides.TopCandidates.Add(Subtract(point, translation));
				return;
			}
			if (point.Y >= location.Y + box.Height)
			{
				// bottom
				sides.BottomCandidates.Add(Subtract(point, translation));
				return;
			}
			if (point.X <= location.X)
			{
				// left
				sides.LeftCandidates.Add(Subtract(point, translation));
				return;
			}
			if (point.X >= location.X + box.Width)
			{
				// right
				sides.RightCandidates.Add(Subtract(point, translation));
			}
		}


		// caches port candidates in outside coordinates
		private void CacheOutsidePort(yEdge edge, bool atSource, YPointPath path)
		{
			var node = atSource ? edge.Source : edge.Target;
			var sides = (NodePortSides)nodePortSides.Get(node);
			var boundingBox = layoutGraph.GetBoundingBox(node);
			// Paths run from source to target. Reversing the path for the target end lets
			// AddOutsidePort always start scanning at the node it is caching for.
			if (!atSource)
			{
				path = path.CreateReverse();
			}
			// cache ports of source or target using bounding box and
			// path adjacent to this node
			AddOutsidePort(boundingBox, path, sides);
		}


		// Tests whether two double values are nearly identical
		private bool IsNear(double first, double second)
		{
			// The range is open on both sides: 10 and 11.9 are near, while 10 and 12 are not.
			return first + 2 > second && first - 2 < second;
		}


		// finds the nearest intersection between path and horizontal or vertical
		// node border lines and creates candidates on the node border
		// in node coordinates; intersected areas get higher costs
		private YList CreateTopCandidates(yEdge edge, bool atSource, YPoint offset, double cost, YList outsidePorts)
		{
			var cache = (CachedSideCandidates)(atSource ? cachedSideCandidates.Get(edge.Source) : cachedSideCandidates.Get(edge.Target));
			// Each node caches one list per side. The first call fixes that list, and later calls
			// for the same node and side return it unchanged, even when they pass a different
			// offset or cost.
			if (cache != null && cache.CachedTop != null)
			{
				return cache.CachedTop;
			}
			var candidates = new YList();
			int count;
			if (atSource)
			{
				int degree = portCounts.GetInt(edge.Source);
				// The count is always made odd so there is a single middle candidate. Degree 4
				// gives 5 candidates, and degree 3 stays 3.
				if (degree % 2 == 0)
				{
					count = degree + 1;
				}
				else
				{
					count = degree;
				}
			}
			else
			{
				int degree = portCounts.GetInt(edge.Target);
				if (degree % 2 == 0)
				{
					count = degree + 1;
				}
				else
				{
					count = degree;
				}
			}
			YDimension size;
			if (atSource)
			{
				size = layoutGraph.GetSize(edge.Source);
			}
			else
			{
				size = layoutGraph.GetSize(edge.Target);
			}
			// evaluate intersections with node borders from outside coordinates
			var cursor = outsidePorts.Cursor();
			// double.MaxValue stands for "no more outside ports", so the IsNear test never matches
			// once the list is exhausted.
			var nextPort = cursor.Ok ? ((YPoint)cursor.Current).X : double.MaxValue;
			var halfHeight = size.Height * 0.5;
			var halfWidth = size.Width * 0.5;
			// calculate step size
			var step = size.Width / (count + 1);
			// index of the center candidate, which gets the lowest cost
			var center = (count - 1) / 2;
			for (int i = 0; i < count; i++)
			{
				double position = -halfWidth + step * (i + 1);
				// The cursor only moves forward, so ports are matched correctly only when
				// outsidePorts are in ascending coordinate order along this side.
				while (position > nextPort + 2)
				{
					// 2: inaccuracy when computing intersection points in
					// CacheOutsidePort
					cursor.Next();
					nextPort = cursor.Ok ? ((YPoint)cursor.Current).X : double.MaxValue;
				}
				double candidateCost = cost;
				if (i != center)
				{
					candidateCost += NonCenterPenalty;
				}
				// A candidate within 2 units of an outside port costs IntersectionPenalty (10)
				// more. Combined with NonCenterPenalty (1), a candidate's cost ranges from the
				// base cost up to the base cost plus 11.
				if (IsNear(position, nextPort))
				{
					candidateCost += IntersectionPenalty;
				}
				candidates.Add(PortCandidate.CreateCandidate(position + offset.X, -halfHeight + offset.Y, PortDirections.North, candidateCost));
			}
			if (cache != null)
			{
				cache.CachedTop = candidates;
			}
			return candidates;
		}


		// similar to CreateTopCandidates
		private YList CreateBottomCandidates(yEdge edge, bool atSource, YPoint offset, double cost, YList outsidePorts)
		{
			var cache = (CachedSideCandidates)(atSource ? cachedSideCandidates.Get(edge.Source) : cachedSideCandidates.Get(edge.Target));
			if (cache != null && cache.CachedBottom != null)
			{
				return cache.CachedBottom;
			}
			var candidates = new YList();
			int count;
			if (atSource)
			{
				int degree = portCounts.GetInt(edge.Source);
				if (degree % 2 == 0)
				{
					count = degree + 1;
				}
				else
				{
					count = degree;
				}
			}
			else
			{
				int degree = portCounts.GetInt(edge.Target);
				if (degree % 2 == 0)
				{
					count = degree + 1;
				}
				else
				{
					count = degree;
				}
			}
			YDimension size;
			if (atSource)
			{
				size = layoutGraph.GetSize(edge.Source);
			}
			else
			{
				size = layoutGraph.GetSize(edge.Target);
			}
			var cursor = outsidePorts.Cursor();
			var nextPort = cursor.Ok ? ((YPoint)cursor.Current).X : double.MaxValue;
			var halfHeight = size.Height * 0.5;
			var halfWidth = size.Width * 0.5;
			var step = size.Width / (count + 1);
			var center = (count - 1) / 2;
			for (int i = 0; i < count; i++)
			{
				double position = -halfWidth + step * (i + 1);
				while (position > nextPort + 2)
				{
					cursor.Next();
					nextPort = cursor.Ok ? ((YPoint)cursor.Current).X : double.MaxValue;
				}
				double candidateCost = cost;
				if (i != center)
				{
					candidateCost += NonCenterPenalty;
				}
				if (IsNear(position, nextPort))
				{
					candidateCost += IntersectionPenalty;
				}
				candidates.Add(PortCandidate.CreateCandidate(position + offset.X, halfHeight + offset.Y, PortDirections.South, candidateCost));
			}
			if (cache != null)
			{
				cache.CachedBottom = candidates;
			}
			return candidates;
		}

		private YList CreateLeftCandidates(yEdge edge, bool atSource, YPoint offset, double cost, YList outsidePorts)
		{
			var cache = (CachedSideCandidates)(atSource ? cachedSideCandidates.Get(edge.Source) : cachedSideCandidates.Get(edge.Target));
			if (cache != null && cache.CachedLeft != null)
			{
				return cache.CachedLeft;
			}
			var candidates = new YList();
			int count;
			if (atSource)
			{
				int degree = portCounts.GetInt(edge.Source);
				if (degree % 2 == 0)
				{
					count = degree + 1;
				}
				else
				{
					count = degree;
				}
			}
			else
			{
				int degree = portCounts.GetInt(edge.Target);
				if (degree % 2 == 0)
				{
					count = degree + 1;
				}
				else
				{
					count = degree;
				}
			}
			YDimension size;
			if (atSource)
			{
				size = layoutGraph.GetSize(edge.Source);
			}
			else
			{
				size = layoutGraph.GetSize(edge.Target);
			}
			var cursor = outsidePorts.Cursor();
			var nextPort = cursor.Ok ? ((YPoint)cursor.Current).Y : double.MaxValue;
			var halfHeight = size.Height * 0.5;
			var halfWidth = size.Width * 0.5;
			// Left and right sides spread the candidates along the height instead of the width,
			// and compare against the Y values of the outside ports.
			var step = size.Height / (count + 1);
			var center = (count - 1) / 2;
			for (int i = 0; i < count; i++)
			{
				double position = -halfHeight + step * (i + 1);
				while (position > nextPort + 2)
				{
					cursor.Next();
					nextPort = cursor.Ok ? ((YPoint)cursor.Current).Y : double.MaxValue;
				}
				double candidateCost = cost;
				if (i != center)
				{
					candidateCost += NonCenterPenalty;
				}
				if (IsNear(position, nextPort))
				{
					candidateCost += IntersectionPenalty;
				}
				candidates.Add(PortCandidate.CreateCandidate(-halfWidth + offset.X, position + offset.Y, PortDirections.West, candidateCost));
			}
			if (cache != null)
			{
				cache.CachedLeft = candidates;
			}
			return candidates;
		}

		private YList CreateRightCandidates(yEdge edge, bool atSource, YPoint offset, double cost, YList outsidePorts)
		{
			var cache = (CachedSideCandidates)(atSource ? cachedSideCandidates.Get(edge.Source) : cachedSideCandidates.Get(edge.Target));
			if (cache != null && cache.CachedRight != null)
			{
				return cache.CachedRight;
			}
			var candidates = new YList();
			int count;
			if (atSource)
			{
				int degree = portCounts.GetInt(edge.Source);
				if (degree % 2 == 0)
				{
					count = degree + 1;
				}
				else
				{
					count = degree;
				}
			}
			else
			{
				int degree = portCounts.GetInt(edge.Target);
				if (degree % 2 == 0)
				{
					count = degree + 1;
				}
				else
				{
					count = degree;
				}
			}
			YDimension size;
			if (atSource)
			{
				size = layoutGraph.GetSize(edge.Source);
			}
			else
			{
				size = layoutGraph.GetSize(edge.Target);
			}
			var cursor = outsidePorts.Cursor();
			var nextPort = cursor.Ok ? ((YPoint)cursor.Current).Y : double.MaxValue;
			var halfHeight = size.Height * 0.5;
			var halfWidth = size.Width * 0.5;
			var step = size.Height / (count + 1);
			var center = (count - 1) / 2;
			for (int i = 0; i < count; i++)
			{
				double position = -halfHeight + step * (i + 1);
				while (position > nextPort + 2)
				{
					cursor.Next();
					nextPort = cursor.Ok ? ((YPoint)cursor.Current).Y : double.MaxValue;
				}
				double candidateCost = cost;
				if (i != center)
				{
					candidateCost += NonCenterPenalty;
				}
				if (IsNear(position, nextPort))
				{
					candidateCost += IntersectionPenalty;
				}
				candidates.Add(PortCandidate.CreateCandidate(halfWidth + offset.X, position + offset.Y, PortDirections.East, candidateCost));
			}
			if (cache != null)
			{
				cache.CachedRight = candidates;
			}
			return candidates;
		}


		// caches outside port candidates
		private YList CreateAllCandidates(yEdge edge, bool atSource, YPoint offset, double cost)
		{
			yNode node = atSource ? edge.Source : edge.Target;
			var sides = (NodePortSides)nodePortSides.Get(node);
			CreateTopCandidates(edge, atSource, offset, cost, sides.TopCandidates);
			CreateBottomCandidates(edge, atSource, offset, cost, sides.BottomCandidates);
			CreateLeftCandidates(edge, atSource, offset, cost, sides.LeftCandidates);
			CreateRightCandidates(edge, atSource, offset, cost, sides.RightCandidates);
			// The four calls above fill the cache. This returns their concatenation, or null if
			// the node has no cache entry.
			var cache = (CachedSideCandidates)(atSource ? cachedSideCandidates.Get(edge.Source) : cachedSideCandidates.Get(edge.Target));
			if (cache != null)
			{
				return cache.GetAllCandidates();
			}
			return null;
		}


		// creates a port candidate set with evenly distributed candidates on all sides of a certain node
		private PortCandidateSet CreatePortCandidateSet(yNode node, int portCount)
		{
			var portCandidateSet = new PortCandidateSet();
			// A node without ports gets an empty set, and dividing by count + 1 is never reached.
			if (portCount == 0)
			{
				return portCandidateSet;
			}
			YDimension size = layoutGraph.GetSize(node);
			// This uses the same odd-count rule as the side candidates. Each step places one
			// candidate on the top and one on the bottom, then one on the left and one on the
			// right, all with zero cost.
			int count = portCount % 2 == 0 ? portCount + 1 : portCount;
			double halfHeight = size.Height * 0.5;
			double halfWidth = size.Width * 0.5;
			double step = size.Width / (count + 1);
			for (int i = 0; i < count; i++)
			{
				double x = -halfWidth + step * (i + 1);
				portCandidateSet.Add(PortCandidate.CreateCandidate(x, -halfHeight, PortDirections.North, 0), 1);
				portCandidateSet.Add(PortCandidate.CreateCandidate(x, halfHeight, PortDirections.South, 0), 1);
			}
			step = size.Height / (count + 1);
			for (int j = 0; j < count; j++)
			{
				double y = -halfHeight + step * (j + 1);
				portCandidateSet.Add(PortCandidate.CreateCandidate(-halfWidth, y, PortDirections.West, 0), 1);
				portCandidateSet.Add(PortCandidate.CreateCandidate(halfWidth, y, PortDirections.East, 0), 1);
			}
			return portCandidateSet;
		}


		// compute port candidate sets and port candidates
		private void ComputePortCandidates(GroupingSupport grouping)
		{
			// list of group nodes
			var groupNodes = new NodeList();
			// all edges going out of the processed nodes
			var handledOutEdges = new HashSet();
			// all edges going into the processed nodes
			var handledInEdges = new HashSet();
			var nodeCursor = layoutGraph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				yNode groupNode = nodeCursor.Node;
				var nodeCandidates = new YList();
				if (IsEffectiveGroup(groupNode, grouping) && HasOwnLayout(groupNode))
				{
					YPoint groupCenter = layoutGraph.GetCenter(groupNode);
					// freePortCount counts the edge ends that did not receive explicit candidates.
					// Each one adds room for one more evenly spaced candidate per side in
					// CreatePortCandidateSet.
					int freePortCount = splitEdgeRouter.CreatePortCandidates(groupNode, nodeCandidates, sourceCandidates, targetCandidates);
					groupNodes.Add(groupNode);
					// handle edges going in
					var edgeCursor = grouping.GetEdgesGoingIn(groupNode).Edges();
					while (edgeCursor.Ok)
					{
						yEdge edge = edgeCursor.Edge;
						// mark as handled
						handledInEdges.TryAdd(edge);
						// do not alter self loops
						if (edge.Target != groupNode)
						{
							// skip edges of marked group nodes that are self loops
							// or whose target end is split
							if (splitEdgeRouter.IsGroupNodeMarked(groupNode) && ((edge.Source == groupNode) || splitEdgeRouter.HasTargetSplitId(edge)))
							{
								edgeCursor.Next();
								continue;
							}
							// compute relative parts of port candidates with respect
							// to geometry change due to node size computation
							var center = layoutGraph.GetCenter(edge.Target);
							var relativeCenter = new YPoint(center.X - groupCenter.X, center.Y - groupCenter.Y);
							// replace other edge endpoint by collapsed edge port candidate
							if (edge.Source.Graph != null)
							{
								replacedTargets[edge] = edge.Target;
								// compute absolute offset modification to favor choice of direction
								var targetPointAbs = layoutGraph.GetTargetPointAbs(edge);
								var originOffset = GetAccumulatedOrigin(grouping, edge.Target, groupNode);
								var list = GetCandidates(edge.Target, edge, YPoint.Add(originOffset, relativeCenter));
								if (list != null)
								{
									targetCandidates.Set(edge, list);
									nodeCandidates.AddAll(list);
								}
								else
								{
									freePortCount++;
								}
								// let the edge end at the group node
								ChangeEdgeEnds(edge, edge.Source, groupNode);
								// The target point is moved by the accumulated origins of the
								// enclosing groups. This keeps its absolute position consistent
								// once the edge ends at groupNode instead of at the nested node.
								layoutGraph.SetTargetPointAbs(edge, new YPoint(targetPointAbs.X + originOffset.X, targetPointAbs.Y + originOffset.Y));
								if (edge.Graph == null)
								{
									layoutGraph.Unhide(edge);
								}
							}
							else
							{
								// The source is hidden, so the edge is redirected only when the
								// source's representative at the level above the group is visible.
								var representative = grouping.GetRepresentative(edge.Source, grouping.GetParent(groupNode));
								if (representative != null)
								{
									if (representative.Graph != null)
									{
										replacedTargets[edge] = edge.Target;
										// compute absolute offset modification to favor choice of direction
										var targetPointAbs2 = layoutGraph.GetTargetPointAbs(edge);
										var originOffset = GetAccumulatedOrigin(grouping, edge.Target, groupNode);
										var list = GetCandidates(edge.Target, edge, YPoint.Add(originOffset, relativeCenter));
										if (list != null)
										{
											targetCandidates.Set(edge, list);
											nodeCandidates.AddAll(list);
										}
										else
										{
											freePortCount++;
										}
										// let the edge end at the group node
										ChangeEdgeEnds(edge, edge.Source, groupNode);
										layoutGraph.SetTargetPointAbs(edge, new YPoint(targetPointAbs2.X + originOffset.X, targetPointAbs2.Y + originOffset.Y));
									}
								}
							}
						}
						edgeCursor.Next();
					}
					// handle edges going out
					var edgeCursor2 = grouping.GetEdgesGoingOut(groupNode).Edges();
					while (edgeCursor2.Ok)
					{
						yEdge edge = edgeCursor2.Edge;
						// mark as handled
						handledOutEdges.TryAdd(edge);
						// do not alter self loops
						if (edge.Source != groupNode)
						{
							// skip edges of marked group nodes that are self loops
							// or whose source end is split
							if (splitEdgeRouter.IsGroupNodeMarked(groupNode) && ((edge.Target == groupNode) || splitEdgeRouter.HasSourceSplitId(edge)))
							{
								edgeCursor2.Next();
								continue;
							}
							// compute relative parts of port candidates with respect
							// to geometry change due to node size computation
							var center = layoutGraph.GetCenter(edge.Source);
							var translation = new YPoint(center.X - groupCenter.X, center.Y - groupCenter.Y);
							// replace other edge endpoint by collapsed edge port candidate
							if (edge.Target.Graph != null)
							{
								replacedSources[edge] = edge.Source;
								// compute absolute offset modification to favor choice of direction
								var sourcePointAbs = layoutGraph.GetSourcePointAbs(edge);
								var originOffset = GetAccumulatedOrigin(grouping, edge.Source, groupNode);
								var candidates = GetCandidates(edge.Source, edge, YPoint.Add(originOffset, translation));
								if (candidates != null)
								{
									sourceCandidates.Set(edge, candidates);
									nodeCandidates.AddAll(candidates);
								}
								else
								{
									freePortCount++;
								}
								// let the edge start at the group node
								ChangeEdgeEnds(edge, groupNode, edge.Target);
								layoutGraph.SetSourcePointAbs(edge, new YPoint(sourcePointAbs.X + originOffset.X, sourcePointAbs.Y + originOffset.Y));
								if (edge.Graph == null)
								{
									layoutGraph.Unhide(edge);
								}
							}
							else
							{
								var representative = grouping.GetRepresentative(edge.Target, grouping.GetParent(groupNode));
								if (representative != null)
								{
									if (representative.Graph != null)
									{
										replacedSources[edge] = edge.Source;
										// compute absolute offset modification to favor choice of direction
										var sourcePointAbs2 = layoutGraph.GetSourcePointAbs(edge);
										var originOffset = GetAccumulatedOrigin(grouping, edge.Source, groupNode);
										var list = GetCandidates(edge.Source, edge, YPoint.Add(originOffset, translation));
										if (list != null)
										{
											sourceCandidates.Set(edge, list);
											nodeCandidates.AddAll(list);
										}
										else
										{
											freePortCount++;
										}
										// let the edge start at the group node
										ChangeEdgeEnds(edge, groupNode, edge.Target);
										layoutGraph.SetSourcePointAbs(edge, new YPoint(sourcePointAbs2.X + originOffset.X, sourcePointAbs2.Y + originOffset.Y));
									}
								}
							}
						}
						edgeCursor2.Next();
					}
					// A candidate set is built only when at least one candidate was collected.
					// Otherwise the group keeps whatever the original provider supplies.
					if (!nodeCandidates.IsEmpty())
					{
						var portCandidateSet = CreatePortCandidateSet(groupNode, freePortCount);
						// use a hash set to skip duplicate candidates
						var seenCandidates = new HashSet();
						var cursor = nodeCandidates.Cursor();
						while (cursor.Ok)
						{
							var item = (PortCandidate)cursor.Current;

							// test for equal path candidates
							if (seenCandidates.TryAdd(new PortCandidateKey(item)))
							{
								portCandidateSet.Add(item, 1);
							}
							cursor.Next();
						}
						portCandidateSets.Set(groupNode, portCandidateSet);

						// traverse all of the nodes' edges and set port candidates
						var edgeCursor3 = groupNode.GetEdgeCursor();
						while (edgeCursor3.Ok)
						{
							var edge = edgeCursor3.Edge;
							yNode source = edge.Source;
							yNode target = edge.Target;
							// Only edges whose other end is not inside this group get border
							// candidates. Edges into the group's own contents are left as they
							// are.
							if (source == groupNode && grouping.GetRepresentative(target, groupNode) == null)
							{
								AssignBorderCandidates(edge, groupNode, portCandidateSet, sourceCandidates);
							}
							else if (target == groupNode && grouping.GetRepresentative(source, groupNode) == null)
							{
								AssignBorderCandidates(edge, groupNode, portCandidateSet, targetCandidates);
							}
							edgeCursor3.Next();
						}
					}
				}
				nodeCursor.Next();
			}
			// add the original port candidates of the remaining edges
			var nodeCursor2 = groupNodes.Nodes();
			while (nodeCursor2.Ok)
			{
				var groupNode = nodeCursor2.Node;
				var portCandidateSet = (PortCandidateSet)portCandidateSets.Get(groupNode);
				if (portCandidateSet != null)
				{
					// handle all edges going out of the node
					var edgeCursor4 = groupNode.GetOutEdgeCursor(null);
					while (edgeCursor4.Ok)
					{
						var edge = edgeCursor4.Edge;
						// skip edges handled before
						if (!handledOutEdges.Contains(edge))
						{
							var candidateList = (YList)sourceCandidateLists.Get(edge);
							if (candidateList != null)
							{
								if (!candidateList.IsEmpty())
								{
									var listCell = candidateList.FirstCell;
									while (listCell != null)
									{
										portCandidateSet.Add((PortCandidate)listCell.Info, 1);
										listCell = listCell.Succ();
									}
								}
							}
						}
						edgeCursor4.Next();
					}
					// handle all edges going into the node
					var edgeCursor5 = groupNode.GetInEdgeCursor(null);
					while (edgeCursor5.Ok)
					{
						var edge = edgeCursor5.Edge;
						// skip edges handled before
						if (!handledInEdges.Contains(edge))
						{
							var candidateList = (YList)targetCandidateLists.Get(edge);
							if (candidateList != null)
							{
								if (!candidateList.IsEmpty())
								{
									var listCell = candidateList.FirstCell;
									while (listCell != null)
									{
										portCandidateSet.Add((PortCandidate)listCell.Info, 1);
										listCell = listCell.Succ();
									}
								}
							}
						}
						edgeCursor5.Next();
					}
				} // end of if
				nodeCursor2.Next();
			}
		}


		// assigns the border candidates of the given set to the given edge
		// if the edge has no port candidates yet
		private void AssignBorderCandidates(yEdge edge, yNode node, PortCandidateSet portCandidateSet, IEdgeMap candidateMap)
		{
			var existing = (System.Collections.Generic.IList<object>)candidateMap.Get(edge);
			System.Collections.Generic.IList<object> list;
			if (existing == null)
			{
				list = new ObjectArrayList();
			}
			else
			{
				list = existing;
			}
			// Border candidates are filled in only when the edge has no candidates yet. An
			// existing non-empty list is never overwritten.
			if (list.Count == 0)
			{
				double halfWidth = layoutGraph.GetWidth(node) * 0.5;
				double halfHeight = layoutGraph.GetHeight(node) * 0.5;
				var entries = portCandidateSet.EntriesI;
				while (entries.IsEnabled())
				{
					var portCandidate = ((PortCandidateSet.IEntry)entries.GetValue()).PortCandidate;
					if (Math.Abs(portCandidate.XOffset) == halfWidth || Math.Abs(portCandidate.YOffset) == halfHeight)
					{
						list.Add(portCandidate);
					}
				}
				candidateMap.Set(edge, list);
			}
		}


		// changes the end points of the given edge, also if the edge or its
		// nodes are currently hidden
		private void ChangeEdgeEnds(yEdge edge, yNode newSource, yNode newTarget)
		{
			bool sourceHidden = false;
			var source = edge.Source;
			if (source.Graph == null)
			{
				// A hidden end node is unhidden for a moment because ChangeEdge needs the edge and
				// both of its ends to be present in the graph.
				layoutGraph.Unhide(source);
				sourceHidden = true;
			}
			bool targetHidden = false;
			var target = edge.Target;
			if (target.Graph == null)
			{
				layoutGraph.Unhide(target);
				targetHidden = true;
			}
			bool edgeHidden = false;
			if (edge.Graph == null)
			{
				layoutGraph.Unhide(edge);
				edgeHidden = true;
			}
			layoutGraph.ChangeEdge(edge, newSource, newTarget);
			// Visibility is restored in reverse order: the edge is hidden first, then its end
			// nodes. A hidden edge must not keep hidden endpoints that are unhidden, or the other
			// way round.
			if (edgeHidden)
			{
				layoutGraph.Hide(edge);
			}
			if (sourceHidden)
			{
				layoutGraph.Hide(source);
			}
			if (targetHidden)
			{
				layoutGraph.Hide(target);
			}
		}


		// Apply translation to each point
		private static YPointPath Translate(YPointPath path, YPoint offset)
		{
			// maintain identity to origin
			if (offset == null)
			{
				offset = new YPoint(0, 0);
			}
			var points = new YPoint[path.Length()];
			int index = 0;
			var pointCursor = path.Points();
			while (pointCursor.Ok)
			{
				var point = pointCursor.Point;
				points[index++] = new YPoint(point.X - offset.X, point.Y - offset.Y);
				pointCursor.Next();
			}
			return new YPointPath(points);
		}


		// restore node dependent layout; to take port candidates
		// into account after an adjustment in ApplyLayout has
		// been performed
		private void RestoreReplacedEdgeEnds(GroupingSupport grouping)
		{
			splitEdgeRouter.StoreRelativePoints();
			// temporary snapshot of all edges
			var edgeList = new EdgeList(layoutGraph.GetEdgeCursor());
			var edgeCursor = edgeList.Edges();
			while (edgeCursor.Ok)
			{
				var edge = edgeCursor.Edge;
				yNode originalSource = (yNode)replacedSources[edge];
				// if the source has been replaced during recursion
				if (originalSource != null)
				{
					var sourcePointAbs = layoutGraph.GetSourcePointAbs(edge);
					// This is the inverse of the shift made in ComputePortCandidates. Subtracting
					// the accumulated origin puts the source point back into the original node's
					// coordinate frame.
					var originOffset = GetAccumulatedOrigin(grouping, originalSource, grouping.GetParent(edge.Source));
					var path = Translate(layoutGraph.GetPath(edge), originOffset);
					ChangeEdgeEnds(edge, originalSource, edge.Target);
					layoutGraph.SetSourcePointAbs(edge, new YPoint(sourcePointAbs.X - originOffset.X, sourcePointAbs.Y - originOffset.Y));
					// The path is recorded as seen from outside the original source. It is
					// translated into that node's frame first so that the cached port lies on the
					// node's own border.
					CacheOutsidePort(edge, true, path);
					if (edge.Graph != null)
					{
						// Redirected edges are hidden again after their ends are restored, so
						// later stages see only what the visibility helper exposes.
						layoutGraph.Hide(edge);
					}
				}
				else
				{
					// only cache the source port of the current path
					CacheOutsidePort(edge, true, Translate(layoutGraph.GetPath(edge), null));
				}
				edgeCursor.Next();
			}
			var edgeCursor2 = edgeList.Edges();
			while (edgeCursor2.Ok)
			{
				var edge = edgeCursor2.Edge;
				yNode originalTarget = (yNode)replacedTargets[edge];
				if (originalTarget != null)
				{
					var targetPointAbs = layoutGraph.GetTargetPointAbs(edge);
					var originOffset = GetAccumulatedOrigin(grouping, originalTarget, grouping.GetParent(edge.Target));
					var path = Translate(layoutGraph.GetPath(edge), originOffset);
					ChangeEdgeEnds(edge, edge.Source, originalTarget);
					layoutGraph.SetTargetPointAbs(edge, new YPoint(targetPointAbs.X - originOffset.X, targetPointAbs.Y - originOffset.Y));
					CacheOutsidePort(edge, false, path);
					if (edge.Graph != null)
					{
						layoutGraph.Hide(edge);
					}
				}
				else
				{
					CacheOutsidePort(edge, false, Translate(layoutGraph.GetPath(edge), null));
				}
				edgeCursor2.Next();
			}
		}


		// tests, whether edge has a strong port constraint
		private bool HasStrongConstraint(yEdge edge, IDataProvider constraints)
		{
			var constraint = (PortConstraint)constraints.Get(edge);
			if (constraint == null)
			{
				return false;
			}
			return constraint.Strong;
		}


		// Returns the layout origin of the given node
		private YPoint GetOrigin(yNode node)
		{
			YPoint result = null;
			var layout = layoutGraph.GetNodeLayout(node);
			if (groupOrigins != null)
			{
				var origin = (Point2D)groupOrigins.Get(node);
				if (origin != null)
				{
					// The offset is how far the group has moved since its own layout recorded its
					// origin.
					result = new YPoint(layout.X - origin.X, layout.Y - origin.Y);
				}
			}
			// A node without a recorded origin contributes a zero offset.
			if (result == null)
			{
				return new YPoint();
			}
			return result;
		}


		// Returns the sum of all origins of the given node and its superior groups bounded to "bound"
		private YPoint GetAccumulatedOrigin(GroupingSupport grouping, yNode node, yNode bound)
		{
			var result = new YPoint();
			if (groupOrigins != null)
			{
				var parent = grouping.GetParent(node);
				while (parent != null)
				{
					// The bound itself and the groups above it are not added. Only groups strictly
					// between the node and the bound contribute their offsets.
					if (parent == bound)
					{
						break;
					}
					result = YPoint.Add(result, GetOrigin(parent));
					parent = grouping.GetParent(parent);
				}
			}
			return result;
		}

		private class NullLayoutAlgorithm : ILayoutAlgorithm
		{
			public virtual void ApplyLayout(LayoutGraph graph)
			{
			}
		}

		internal class GroupContentsVisibility
		{
			private GroupingSupport grouping;

			private zaldaNia.Algorithms.Util.LayoutGraphHider hider;

			private readonly RecursiveGroupLayout layout;

			internal GroupContentsVisibility(RecursiveGroupLayout layout, Graph graph, GroupingSupport grouping)
			{
				this.layout = layout;
				this.grouping = grouping;
				hider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
			}

			public virtual void ShowContentsOf(yNode group)
			{
				hider.HideAll();
				// A group without its own layout shows only the group node itself. Its contents
				// are placed by the owning layout instead.
				if (group != null && !layout.HasOwnLayout(group))
				{
					// hide everything except the node and its connected edges
					hider.UnhideNode(group, false);
					return;
				}
				// collect the contents of this group including the contents
				// of nested groups without own layout
				var contents = new NodeList();
				var pending = new NodeList(grouping.GetChildren(group));
				while (!pending.IsEmpty())
				{
					var node = pending.PopNode();
					contents.Add(node);
					if (layout.IsEffectiveGroup(node, grouping) && !layout.HasOwnLayout(node))
					{
						pending.AddAll(grouping.GetChildren(node));
					}
				}
				hider.UnhideNodes(contents, true);
				// test whether node is a marked group node in between edges to be routed
				if (layout.splitEdgeRouter.IsGroupNodeMarked(group))
				{
					hider.UnhideNode(group, true);
					var edgeCursor = group.GetEdgeCursor();
					while (edgeCursor.Ok)
					{
						var edge = edgeCursor.Edge;
						// For a marked group, edges to its own contents are hidden unless they are
						// split edges. The group layout then sees only the edges it must route.
						if (!layout.splitEdgeRouter.IsSplitEdge(edge) && grouping.GetRepresentative(edge.Opposite(group), group) != null)
						{
							hider.Hide(edge);
						}
						edgeCursor.Next();
					}
				}
			}

			public virtual void RestoreVisibility()
			{
				hider.UnhideAll();
			}
		}
		private class PartitionGridStage : LayoutStageBase
		{
			public PartitionGridStage(ILayoutAlgorithm coreLayout)
				: base(coreLayout)
			{
			}


			public override void ApplyLayout(LayoutGraph graph)
			{
				var partitionGrid = PartitionGrid.GetPartitionGrid(graph);
				IDataMap originalPositions = null;
				IDataMap originalSizes = null;
				if (partitionGrid != null)
				{
					originalPositions = Maps.CreateHashedDataMap();
					originalSizes = Maps.CreateHashedDataMap();
					var rows = partitionGrid.GetRowsInternal().GetForwardIterator();
					while (rows.IsEnabled())
					{
						var rowDescriptor = (RowDescriptor)rows.GetValue();
						originalPositions.SetDouble(rowDescriptor, rowDescriptor.OriginalPosition);
						originalSizes.SetDouble(rowDescriptor, rowDescriptor.OriginalHeight);
						// Each row and column's original values are temporarily set to the
						// computed ones, so the router sees the grid as it was laid out. The saved
						// values are restored after routing.
						rowDescriptor.OriginalPosition = rowDescriptor.ComputedPosition;
						rowDescriptor.OriginalHeight = rowDescriptor.ComputedHeight;
					}
					var columns = partitionGrid.GetColumnsInternal().GetForwardIterator();
					while (columns.IsEnabled())
					{
						var columnDescriptor = (ColumnDescriptor)columns.GetValue();
						originalPositions.SetDouble(columnDescriptor, columnDescriptor.OriginalPosition);
						originalSizes.SetDouble(columnDescriptor, columnDescriptor.OriginalWidth);
						columnDescriptor.OriginalPosition = columnDescriptor.ComputedPosition;
						columnDescriptor.OriginalWidth = columnDescriptor.ComputedWidth;
					}
				}
				ApplyLayoutCore(graph);
				if (partitionGrid != null)
				{
					var rows2 = partitionGrid.GetRowsInternal().GetForwardIterator();
					while (rows2.IsEnabled())
					{
						var rowDescriptor2 = (RowDescriptor)rows2.GetValue();
						rowDescriptor2.OriginalPosition = originalPositions.GetDouble(rowDescriptor2);
						rowDescriptor2.OriginalHeight = originalSizes.GetDouble(rowDescriptor2);
					}
					var columns2 = partitionGrid.GetColumnsInternal().GetForwardIterator();
					while (columns2.IsEnabled())
					{
						var columnDescriptor2 = (ColumnDescriptor)columns2.GetValue();
						columnDescriptor2.OriginalPosition = originalPositions.GetDouble(columnDescriptor2);
						columnDescriptor2.OriginalWidth = originalSizes.GetDouble(columnDescriptor2);
					}
				}
			}
		}
		private sealed class NodeIdProvider : DataProviderAdapter
		{
			private readonly RecursiveGroupLayout layout;

			public NodeIdProvider(RecursiveGroupLayout layout)
			{
				this.layout = layout;
			}

			public override object Get(object dataHolder)
			{
				// Node ids always come from the buffered original provider, because the live
				// provider is removed during the layout.
				return layout.originalNodeIds.Get(dataHolder);
			}
		}
		internal class PortCandidateKey
		{
			internal readonly PortCandidate candidate; // Stores PortCandidate Hash

			internal PortCandidateKey (PortCandidate candidate)
			{
				this.candidate = candidate;
			}


			public override bool Equals(object other)
			{
				if (this == other)
				{
					return true;
				}
				// Equality is reference equality on the wrapped candidate. This matches
				// GetHashCode only if PortCandidate's hash is consistent with identity.
				return other != null && !(GetType() != other.GetType()) && (object)candidate == (object)((PortCandidateKey)other).candidate;
			}


			public override int GetHashCode()
			{
				return candidate.GetHashCode();
			}
		}

		internal class NodePortSides
		{
			internal YList TopCandidates; // North
			internal YList BottomCandidates; // South
			internal YList LeftCandidates; // West
			internal YList RightCandidates; // East

			internal NodePortSides ()
			{
				TopCandidates = new YList();
				BottomCandidates = new YList();
				LeftCandidates = new YList();
				RightCandidates = new YList();
			}
		}
		internal class CachedSideCandidates
		{
			internal YList CachedTop; // North
			internal YList CachedBottom; // South
			internal YList CachedLeft; // West
			internal YList CachedRight; // East


			public virtual YList GetAllCandidates()
			{
				var candidates = new YList();
				if (CachedTop != null)
				{
					candidates.AddAll(CachedTop);
				}
				if (CachedBottom != null)
				{
					candidates.AddAll(CachedBottom);
				}
				if (CachedLeft != null)
				{
					candidates.AddAll(CachedLeft);
				}
				if (CachedRight != null)
				{
					candidates.AddAll(CachedRight);
				}
				return candidates;
			}


			public CachedSideCandidates()
			{
				CachedTop = null;
				CachedBottom = null;
				CachedLeft = null;
				CachedRight = null;
			}
		}
	}
}
