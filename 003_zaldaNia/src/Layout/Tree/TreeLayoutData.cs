using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;
using Key = System.Object;


namespace zaldaNia.Layout.Tree
{
	/// <summary>
	/// Holds the per-item settings for a tree layout run: node placers, port rules, halos, root
	/// choice, sibling order, the node sets used by specific placers and edge priorities.
	/// </summary>
	public class TreeLayoutData: LayoutData {
		//! <summary>
		//! Field for storing the node placers.
		//! </summary>
		private ItemMapping<INode, INodePlacer> nodePlacers;
		/// <summary>
		/// Data provider for data used by the <seealso cref="TreeLayout.NodePlacerDpKey"/> 
		/// DpKey facility of <see cref="zaldaNia.Layout.Tree.TreeLayout"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Tree.TreeLayout.NodePlacerDpKey"/> for more detail
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemMapping<INode, INodePlacer> NodePlacers {
			get {
				// Like the other lazy getters, this keeps the created mapping, so later writes
				// through the property land in the object Apply registers.
				return nodePlacers ?? (nodePlacers = new ItemMapping<INode, INodePlacer>());
			}
			set { nodePlacers = value; }
		}
		//! <summary>
		//! Field for storing the port assignments.
		//! </summary>
		private ItemMapping<INode, IPortAssignment> portAssignments;
		/// <summary>
		/// Data provider for data used by the <seealso cref="TreeLayout.PortAssignmentDpKey"/> 
		/// DpKey facility of <see cref="zaldaNia.Layout.Tree.TreeLayout"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Tree.TreeLayout.PortAssignmentDpKey"/> for more detail.
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemMapping<INode, IPortAssignment> PortAssignments {
			get {
				return portAssignments ?? (portAssignments = new ItemMapping<INode, IPortAssignment>());
			}
			set { portAssignments = value; }
		}
		//! <summary>
		//! Field for storing the out edge comparers.
		//! </summary>
		private ItemMapping<INode, Comparison<IEdge>> outEdgeComparers;
		/// <summary>
		/// Data provider for data used by the <seealso cref="TreeLayout.OutEdgeComparerDpKey"/> 
		/// DpKey facility of <see cref="zaldaNia.Layout.Tree.TreeLayout"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Tree.TreeLayout.OutEdgeComparerDpKey"/> 
		/// for more detail.
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemMapping<INode, Comparison<IEdge>> OutEdgeComparers {
			get {
				// Each comparison orders the outgoing edges of its node; Apply adapts it to
				// compare edges of the copied layout graph.
				return outEdgeComparers ?? (outEdgeComparers = new ItemMapping<INode, Comparison<IEdge>>());
			}
			set { outEdgeComparers = value; }
		}

		//! <summary>
		//! Field for storing the node halos.
		//! </summary>
		private ItemMapping<INode, NodeHalo> nodeHalos;
		/// <summary>
		/// Data provider for data used by the <seealso cref="NodeHalo.NodeHaloDpKey"/> 
		/// DpKey facility of several layout algorithms with node halo support.
		/// </summary>
		[NotNull]
		public ItemMapping<INode, NodeHalo> NodeHalos {
			get { return nodeHalos ?? (nodeHalos = new ItemMapping<INode, NodeHalo>()); }
			set { nodeHalos = value; }
		}
		
		//! <summary>
		//! Field for storing the source port constraints.
		//! </summary>
		private ItemMapping<IEdge, PortConstraint> sourcePortConstraints;
		/// <summary>
		/// Data provider for data used by the 
		/// <seealso cref="PortConstraintKeys.SourcePortConstraintDpKey"/> 
		/// DpKey facility of several layout algorithms with port constraint support.
		/// </summary>
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> SourcePortConstraints {
			get {
				return sourcePortConstraints ?? (sourcePortConstraints = new ItemMapping<IEdge, PortConstraint>());
			}
			set { sourcePortConstraints = value; }
		}

		//! <summary>
		//! Field for storing the target port constraints.
		//! </summary>
		private ItemMapping<IEdge, PortConstraint> targetPortConstraints;
		/// <summary>
		/// Data provider for data used by the 
		/// <seealso cref="PortConstraintKeys.TargetPortConstraintDpKey"/> 
		/// DpKey facility of several layout algorithms with port constraint support.
		/// </summary>
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> TargetPortConstraints {
			get {
				return targetPortConstraints ?? (targetPortConstraints = new ItemMapping<IEdge, PortConstraint>());
			}
			set { targetPortConstraints = value; }
		}

		//! <summary>
		//! Field for storing the assistant nodes.
		//! </summary>
		private ItemCollection<INode> assistantNodes;
		/// <summary>
		/// Data provider for data used by the <seealso cref="AssistantNodePlacer.AssistantNodeDpKey"/> 
		/// DpKey facility of <see cref="zaldaNia.Layout.Tree.AssistantNodePlacer"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Tree.AssistantNodePlacer.AssistantNodeDpKey"/> for more detail.
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemCollection<INode> AssistantNodes {
			get { return assistantNodes ?? (assistantNodes = new ItemCollection<INode>()); }
			set { assistantNodes = value; }
		}

		//! <summary>
		//! Field for storing the primary nodes.
		//! </summary>
		private ItemCollection<INode> delegatingNodePlacerPrimaryNodes;
		/// <summary>
		/// Data provider for data used by the 
		/// <seealso cref="DelegatingNodePlacer.PrimaryNodesDpKey"/> 
		/// DpKey facility of <see cref="zaldaNia.Layout.Tree.DelegatingNodePlacer"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Tree.DelegatingNodePlacer.PrimaryNodesDpKey"/> for more detail.
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemCollection<INode> DelegatingNodePlacerPrimaryNodes {
			get { return delegatingNodePlacerPrimaryNodes ?? (delegatingNodePlacerPrimaryNodes = new ItemCollection<INode>()); }
			set { delegatingNodePlacerPrimaryNodes = value; }
		}

		///<summary>
		/// Field for storing the left nodes.
		///</summary>
		private ItemCollection<INode> leftRightNodePlacerLeftNodes;
		/// <summary>
		/// Data provider for data used by the 
		/// <seealso cref="LeftRightNodePlacer.LeftRightDpKey"/> 
		/// DpKey facility of <see cref="zaldaNia.Layout.Tree.LeftRightNodePlacer"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Tree.LeftRightNodePlacer.LeftRightDpKey"/> for more detail.
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemCollection<INode> LeftRightNodePlacerLeftNodes {
			get { return leftRightNodePlacerLeftNodes ?? (leftRightNodePlacerLeftNodes = new ItemCollection<INode>()); }
			set { leftRightNodePlacerLeftNodes = value; }
		}

		//! <summary>
		//! Field for storing the row indices.
		//! </summary>
		private ItemMapping<INode, int> gridNodePlacerRowIndices;
		/// <summary>
		/// Data provider for data used by the 
		/// <seealso cref="GridNodePlacer.RowIndexDpKey"/> 
		/// DpKey facility of <see cref="zaldaNia.Layout.Tree.GridNodePlacer"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Tree.GridNodePlacer.RowIndexDpKey"/> for more detail.
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemMapping<INode, int> GridNodePlacerRowIndices {
			get {
				// Row indices are plain ints, so a node missing from the mapping cannot be told
				// apart by type from one given a real index.
				return gridNodePlacerRowIndices ?? (gridNodePlacerRowIndices = new ItemMapping<INode, int>());
			}
			set { gridNodePlacerRowIndices = value; }
		}
		
		//! <summary>
		//! Field for storing the AbortHandler.
		//! </summary>
		private AbortHandler abortHandler;
		 /// <summary>
		 ///  Data provider for the <seealso cref="zaldaNia.Algorithms.AbortHandler.AbortHandlerDpKey"/> DpKey facility of all
		 ///  layout algorithms.
		 /// </summary>
		 /// <remarks>
		 /// <para>
		 /// The default value is a new <see cref="zaldaNia.Algorithms.AbortHandler"/> instance.
		 /// </para>
		 /// </remarks>
		[CanBeNull]
		public AbortHandler AbortHandler {
			get { return abortHandler ?? (abortHandler = new AbortHandler()); }
			set { abortHandler = value; }
		}
		
		//! <summary>
		//! Field for storing the tree root.
		//! </summary>
		private SingleItem<INode> treeRoot;
		/// <summary>
		/// Data provider for data used by the <seealso cref="TreeLayout.SelectedRootDpKey"/> 
		/// DpKey facility of <see cref="zaldaNia.Layout.Tree.TreeLayout"/> and
		/// related layout algorithms.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Tree.TreeLayout.SelectedRootDpKey"/> for more detail.
		/// </para>
		/// <para>
		/// The default data provider is a <see cref="zaldaNia.Layout.SingleItem{TItem}"/> instance.
		/// </para>
		/// </remarks>
		[NotNull]
		public SingleItem<INode> TreeRoot {
			get { return treeRoot ?? (treeRoot = new SingleItem<INode>()); }
			set { treeRoot = value; }
		}
		//! <summary>
		//! Field for storing the edge label placement.
		//! </summary>
		private ItemMapping<ILabel, PreferredPlacementDescriptor> edgeLabelPreferredPlacement;
		///<summary>
		/// Data provider for data used by the EdgeLabelPreferredPlacement DpKey facility of the TreeLayout.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.LayoutGraphAdapter.EdgeLabelLayoutPreferredPlacementDescriptorDpKey"/> for more
		/// detail.
		/// </para>
		/// <para>
		/// The default data provider is an empty item mapping
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemMapping<ILabel, PreferredPlacementDescriptor> EdgeLabelPreferredPlacement {
			get { return edgeLabelPreferredPlacement ?? (edgeLabelPreferredPlacement = new ItemMapping<ILabel, PreferredPlacementDescriptor>()); }
			set { edgeLabelPreferredPlacement = value; }
		}

		/// <summary>
		/// Field for storing the node placer strategy mementos.
		/// </summary>
		private IMapper<INode, Key> compactNodePlacerStrategyMementos;
		/// <summary>
		/// Data provider for data used by the <see cref="CompactNodePlacer.StrategyMementoDpKey"/> 
		/// DpKey facility of the <see cref="zaldaNia.Layout.Tree.CompactNodePlacer"/>,
		/// as well as the algorithms using it and
		/// related layout algorithms.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Tree.CompactNodePlacer.StrategyMementoDpKey"/> for more detail.
		/// </para>
		/// <para>The default data provider is <see langword="null"/>.</para>
		/// </remarks>
		[CanBeNull]
		public IMapper<INode, Key> CompactNodePlacerStrategyMementos {
			// Unlike the other settings this has no lazy default and stays null until assigned.
			get { return compactNodePlacerStrategyMementos; }
			set { compactNodePlacerStrategyMementos = value; }
		}
		//! <summary>
		//! Field for storing the critical edge priorities.
		//! </summary>
		private ItemMapping<IEdge, int> criticalEdgePriorities;
		/// <summary>
		/// Data provider for data used by the <seealso cref="TreeLayout.CriticalEdgeDpKey"/> 
		/// DpKey facility of <see cref="zaldaNia.Layout.Tree.TreeLayout"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Tree.TreeLayout.CriticalEdgeDpKey"/> 
		/// for more detail.
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemMapping<IEdge, int> CriticalEdgePriorities {
			get { return criticalEdgePriorities ?? (criticalEdgePriorities = new ItemMapping<IEdge, int>()); }
			set { criticalEdgePriorities = value; }
		}

		//! <summary>
		//! <p>Applies this data provider.</p>
		//! <p>This method is called by the adapter, it should not be called by clients, usually.</p>
		//! </summary>
		//! <param name="adapter">the adapter invoking this method that will also execute the algorithm later</param>
		//! <param name="layout">the algorithm that will be executed later</param>
		//! <param name="layoutGraph">the graph instance to be laid out.</param>
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph) {
			// Every setting is passed from its backing field, so one that was never touched is
			// handed over as null.
			SetupItemMapping(adapter, layout, TreeLayout.NodePlacerDpKey, nodePlacers);
			SetupItemMapping(adapter, layout, TreeLayout.PortAssignmentDpKey, portAssignments);
			SetupItemMapping(adapter, layout, TreeLayout.SelectedRootDpKey, treeRoot, adapter.AdaptedGraph.Nodes);
			// The layout compares edges of the copied graph, but user comparisons expect original
			// edges, so each edge is mapped back through GetOriginalEdge first.
			SetupComparerMapping<INode, IEdge>(adapter, layout, TreeLayout.OutEdgeComparerDpKey, outEdgeComparers, x => (IEdge)layoutGraph.GetOriginalEdge(x as Edge));
			SetupItemMapping(adapter, layout, NodeHalo.NodeHaloDpKey, nodeHalos);
			SetupItemMapping(adapter, layout, PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraints);
			SetupItemMapping(adapter, layout, PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraints);
			SetupItemMapping(adapter, layout, AssistantNodePlacer.AssistantNodeDpKey, assistantNodes);
			SetupItemMapping(adapter, layout, DelegatingNodePlacer.PrimaryNodesDpKey, delegatingNodePlacerPrimaryNodes);
			// Only the left-side nodes are collected here, and they are registered under the
			// placer's left-right key.
			SetupItemMapping(adapter, layout, LeftRightNodePlacer.LeftRightDpKey, leftRightNodePlacerLeftNodes);
			SetupItemMapping(adapter, layout, GridNodePlacer.RowIndexDpKey, gridNodePlacerRowIndices);
			// One handler for the whole run, registered as a constant rather than per item.
			SetupConstant(adapter, AbortHandler.AbortHandlerDpKey, abortHandler);
			SetupItemMapping(adapter, layout, LayoutGraphAdapter.EdgeLabelLayoutPreferredPlacementDescriptorDpKey, edgeLabelPreferredPlacement);
			// The memento mapper is passed as an IMapper directly, without the adapter's
			// item-mapping step, so its keys must already be nodes this run accepts.
			SetupProvider<INode, Key>(adapter, CompactNodePlacer.StrategyMementoDpKey, CompactNodePlacerStrategyMementos);
			SetupItemMapping(adapter, layout, TreeLayout.CriticalEdgeDpKey, criticalEdgePriorities);
		}
	}
}
