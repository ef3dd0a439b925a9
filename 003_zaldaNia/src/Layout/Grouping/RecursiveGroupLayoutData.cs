using System.Collections.Generic;
using System.Linq;
using zaldaNia.Algorithms;
using zaldaNia.Layout.Grid;
using zaldaNia.Graph;
using zaldaNia.Geometry;
using zaldaNia.Annotations;

namespace zaldaNia.Layout.Grouping
{
	/// <summary>
	/// Layout data whose properties provide data for various parts of the <see cref="RecursiveGroupLayout"/>.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This layout data implementation supports (node) data providers for all properties, i.e.,
	/// properties of type <see cref="T:zaldaNia.Layout.ItemMapping`2"/> also accept <see cref="T:zaldaNia.Algorithms.IDataProvider"/> instances.
	/// </para>
	/// </remarks>
	public class RecursiveGroupLayoutData : LayoutData
	{
		/// <summary>
		/// Every backing field stays null until its property is first read or assigned; Apply tests
		/// these fields, so merely reading a property counts as configuring it.
		/// </summary>
		private ItemMapping<INode,ILayoutAlgorithm> groupNodeLayouts;
		private ItemMapping<INode,NodeHalo> nodeHalos;
		private ItemMapping<IEdge, object> sourceSplitIds;
		private ItemMapping<IEdge, object> targetSplitIds;
		private ItemMapping<IEdge, PortConstraint> sourcePortConstraints;
		private ItemMapping<IEdge, PortConstraint> targetPortConstraints;
		private ItemMapping<IEdge, ICollection<PortCandidate>> sourcePortCandidates;
		private ItemMapping<IEdge, ICollection<PortCandidate>> targetPortCandidates;
		private ItemMapping<INode, PortCandidateSet> nodePortCandidateSets;

		private AbortHandler abortHandler;

		/// <summary>
		/// Returns the mapping for the layout algorithm that should be used for each group node.
		/// </summary>
		/// <remarks>
		/// This mapping also accepts a <see cref="IDataProvider"/> as a delegate owner.
		/// </remarks>
		/// <seealso cref="RecursiveGroupLayout.GroupNodeLayoutDpKey"/>
		[NotNull]
		public ItemMapping<INode, ILayoutAlgorithm> GroupNodeLayouts
		{
			get
			{
				return groupNodeLayouts ?? (groupNodeLayouts = new ItemMapping<INode, ILayoutAlgorithm>());
			}
			set
			{
				groupNodeLayouts = value;
			}
		}

		/// <summary>
		/// Returns the mapping for the node halo that each node should occupy.
		/// </summary>
		/// <value>
		/// This mapping may determine a specific node halo for the specified nodes. This node halo will then
		/// be considered exclusively reserved space for the respective node.
		/// </value>
		/// <remarks>
		/// This mapping also accepts a <see cref="IDataProvider"/> as a delegate owner.
		/// </remarks>
		/// <seealso cref="NodeHalo.NodeHaloDpKey"/>
		[NotNull]
		public ItemMapping<INode, NodeHalo> NodeHalos
		{
			get
			{
				return nodeHalos ?? (nodeHalos = new ItemMapping<INode,NodeHalo>());
			}
			set
			{
				nodeHalos = value;
			}
		}

		/// <summary>
		/// Returns the mapping for the split id of that part of an edge that is incident to the source port.
		/// </summary>
		/// <value>
		/// This mapping determines the split ids of the source segments of edges while
		/// <see cref="TargetSplitIds"/> determines the target segments.
		/// </value>
		/// <remarks>
		/// This mapping also accepts a <see cref="IDataProvider"/> as a delegate owner.
		/// </remarks>
		/// <seealso cref="RecursiveGroupLayout.SourceSplitIdDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, object> SourceSplitIds
		{
			get
			{
				return sourceSplitIds ?? (sourceSplitIds = new ItemMapping<IEdge, object>());
			}
			set
			{
				sourceSplitIds = value;
			}
		}

		

		/// <summary>
		/// Returns the mapping for the split id of that part of an edge that is incident to the target port.
		/// </summary>
		/// <value>
		/// This mapping determines the split ids of the target segments while
		/// <see cref="SourceSplitIds"/> determines the source segments.
		/// </value>
		/// <remarks>
		/// This mapping also accepts a <see cref="IDataProvider"/> as a delegate owner.
		/// </remarks>
		/// <seealso cref="RecursiveGroupLayout.TargetSplitIdDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, object> TargetSplitIds
		{
			get
			{
				return targetSplitIds ?? (targetSplitIds = new ItemMapping<IEdge, object>());
			}
			set
			{
				targetSplitIds = value;
			}
		}

		/// <summary>
		/// Returns the mapping for the source port constraint of an edge.
		/// </summary>
		/// <value>
		/// This mapping provides port constraints for the source ports of graph edges.
		/// Layout algorithms may use this information to determine a constraint for the
		/// optimal placement of the end point of an edge at its source port.
		/// </value>
		/// <remarks>
		/// This mapping also accepts a <see cref="IDataProvider"/> as a delegate owner.
		/// </remarks>
		/// <seealso cref="PortConstraintKeys.SourcePortConstraintDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> SourcePortConstraints
		{
			get
			{
				return sourcePortConstraints ?? (sourcePortConstraints = new ItemMapping<IEdge,PortConstraint>());
			}
			set
			{
				sourcePortConstraints = value;
			}
		}

		/// <summary>
		/// Returns the mapping for the target port constraint of an edge.
		/// </summary>
		/// <value>
		/// This mapping provides port constraints for the target ports of graph edges.
		/// Layout algorithms may use this information to determine a constraint for the
		/// optimal placement of the end point of an edge at its target port.
		/// </value>
		/// <remarks>
		/// This mapping also accepts a <see cref="IDataProvider"/> as a delegate owner.
		/// </remarks>
		/// <seealso cref="PortConstraintKeys.TargetPortConstraintDpKey"/>
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> TargetPortConstraints
		{
			get
			{
				return targetPortConstraints ?? (targetPortConstraints = new ItemMapping<IEdge,PortConstraint>());
			}
			set
			{
				targetPortConstraints = value;
			}
		}

		/// <summary>
		/// Returns the mapping for the collection of source port candidates of an edge.
		/// </summary>
		/// <remarks>
		/// This mapping also accepts a <see cref="IDataProvider"/> as a delegate owner.
		/// </remarks>
		[NotNull]
		public ItemMapping<IEdge, ICollection<PortCandidate>> SourcePortCandidates
		{
			get
			{
				return sourcePortCandidates ?? (sourcePortCandidates = new ItemMapping<IEdge, ICollection<PortCandidate>>());
			}
			set
			{
				sourcePortCandidates = value;
			}
		}

		/// <summary>
		/// Returns the mapping for the collection of target port candidates of an edge.
		/// </summary>
		/// <remarks>
		/// This mapping also accepts a <see cref="IDataProvider"/> as a delegate owner.
		/// </remarks>
		[NotNull]
		public ItemMapping<IEdge, ICollection<PortCandidate>> TargetPortCandidates
		{
			get
			{
				return targetPortCandidates ?? (targetPortCandidates = new ItemMapping<IEdge, ICollection<PortCandidate>>());
			}
			set
			{
				targetPortCandidates = value;
			}
		}

		/// <summary>
		/// Returns the mapping for the collection of port candidate sets of a node.
		/// </summary>
		/// <value>
		/// The port candidate sets of each node.
		/// </value>
		/// <remarks>
		/// This mapping also accepts a <see cref="IDataProvider"/> as a delegate owner.
		/// </remarks>
		[NotNull]
		public ItemMapping<INode, PortCandidateSet> NodePortCandidateSets
		{
			get
			{
				return nodePortCandidateSets ?? (nodePortCandidateSets = new ItemMapping<INode, PortCandidateSet>());
			}
			set
			{
				nodePortCandidateSets = value;
			}
		}

		/// <summary>
		/// Returns the handler that periodically checks if the layout should be aborted.
		/// </summary>
		/// <seealso cref="AbortHandler.AbortHandlerDpKey"/>
		[CanBeNull]
		public AbortHandler AbortHandler
		{
			get
			{
				// Unlike the other getters, reading this property creates a new AbortHandler, so
				// after any read the handler is passed to the layout even when nothing was
				// configured.
				return abortHandler ?? (abortHandler = new AbortHandler());
			}
			set
			{
				abortHandler = value;
			}
		}


		private PartitionGridData partitionGridData;
		private ItemMapping<INode, PartitionGridData> groupNodePartitionGrids;

		/// <summary>
		/// Returns the partition grid data that is used for the nodes that are not covered
		/// by <see cref="GroupNodePartitionGrids"/>.
		/// </summary>
		/// <seealso cref="PartitionGridData"/>
		[NotNull]
		public PartitionGridData PartitionGridData
		{
			get
			{
				return partitionGridData ?? (partitionGridData = new PartitionGridData());
			}
			set
			{
				partitionGridData = value;
			}
		}


		/// <summary>
		/// A mapping that specifies individual partition grids for the nodes of the child graphs of each 
		/// group node. 
		/// </summary>
		/// <value>
		/// This mapping provides the instances of <see cref="PartitionGridData"/> for all group nodes.
		/// </value>
		/// <remarks>
		/// This mapping also accepts a <see cref="IDataProvider"/> as a delegate owner.
		/// </remarks>
		[NotNull]
		public ItemMapping<INode, PartitionGridData> GroupNodePartitionGrids
		{
			get
			{
				return groupNodePartitionGrids ?? (groupNodePartitionGrids = new ItemMapping<INode, PartitionGridData>());
			}
			set
			{
				groupNodePartitionGrids = value;
			}
		}

		/// <summary>
		/// Passes on the data to the <see cref="zaldaNia.Layout.LayoutGraphAdapter"/>.
		/// </summary>
		/// <param name="adapter">Calling context.</param>
		/// <param name="layout">The layout algorithm that these data objects apply to.</param>
		/// <param name="layoutGraph">The adapted layout graph.</param>
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
		{
			// Each ApplyMap receives the backing field, not the property, so a mapping that was
			// never read or set stays null here instead of becoming an empty mapping from the lazy
			// getter.
			SetupItemMapping(adapter, layout, RecursiveGroupLayout.GroupNodeLayoutDpKey, groupNodeLayouts);
			SetupItemMapping(adapter, layout, NodeHalo.NodeHaloDpKey, nodeHalos);

			//set the constraints for edge classification
			SetupItemMapping(adapter, layout, RecursiveGroupLayout.SourceSplitIdDpKey, sourceSplitIds);
			SetupItemMapping(adapter, layout, RecursiveGroupLayout.TargetSplitIdDpKey, targetSplitIds);

			SetupItemMapping(adapter, layout, PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraints);
			SetupItemMapping(adapter, layout, PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraints);			
			SetupItemMapping(adapter, layout, PortCandidate.SourcePortCandidateCollectionDpKey, sourcePortCandidates);			
			SetupItemMapping(adapter, layout, PortCandidate.TargetPortCandidateCollectionDpKey, targetPortCandidates);			
			SetupItemMapping(adapter, layout, PortCandidateSet.NodePortCandidateSetDpKey, nodePortCandidateSets);

			// Passed as a single object for the whole layout rather than as a per-item mapping.
			SetupConstant(adapter, AbortHandler.AbortHandlerDpKey, abortHandler);


			//set the PartitionGridData
			if (groupNodePartitionGrids != null) {
				IMapper<INode, PartitionGridData> group_node_partition_grids = this.groupNodePartitionGrids.ProvideMapper(adapter, layout);
				IGraph graph = adapter.AdaptedGraph;
				var group_node_cell_ids = new DictionaryMapper<INode, PartitionCellId>();
				var group_node_grids = new DictionaryMapper<INode, PartitionGrid>();

				// Snapshot of all group nodes taken before the loop; a null entry added next
				// stands for the top level, whose children are the nodes without a parent group.
				var group_node_list = graph.Nodes.Where(node => graph.IsGroupNode(node)).ToList();
				if (partitionGridData != null) {
					// add null to specify partition grid data for all other nodes
					group_node_list.Add(null);
				}

				foreach (INode group_node in group_node_list) {
					// The null entry takes the shared top-level data; every group takes its own
					// entry from the mapping, and a group with no entry is skipped.
					var gridData = (group_node == null) ? partitionGridData : group_node_partition_grids != null ? group_node_partition_grids[group_node] : null;
					if (gridData != null) {
						PartitionGrid out_partitionGrid;
						IMapper<INode, PartitionCellId> out_mapping;
						// Only the top-level pass may fall back to a grid registered under
						// PartitionGrid.PartitionGridDpKey; group grids come only from their own
						// data.
						gridData.Apply(adapter, layout, graph.GetChildren(group_node),
                            group_node == null, out out_partitionGrid, out out_mapping);

						// Without a cell mapping the grid is dropped as well, so a group whose
						// data yields a grid but no cell ids gets no grid at all.
						if (out_mapping != null) {
							foreach (INode child_node in graph.GetChildren(group_node)) {
								// Cell ids from every group are merged into one node-keyed
								// mapping, which works because each node is the child of exactly
								// one parent.
								group_node_cell_ids[child_node] = out_mapping[child_node];
							}

							if (group_node != null) {
								group_node_grids[group_node] = out_partitionGrid;
							} else {
								PartitionGrid grid = out_partitionGrid;
								if (grid != null) {
									// The top-level grid is registered as a constant under the
									// global grid key, which is the form GetPartitionGrid reads
									// back from the adapter.
									SetupProvider(adapter, PartitionGrid.PartitionGridDpKey, Mappers.FromConstant<object, PartitionGrid>(grid));
								}
							}
						}
					}//else no partition grid for this node
				}

				// Both mappings are registered even when empty, so the keys always exist once
				// group grids were configured.
				SetupProvider<INode, PartitionCellId>(adapter, PartitionGrid.PartitionCellIdDpKey, group_node_cell_ids);
				SetupProvider<INode, PartitionGrid>(adapter, RecursiveGroupLayout.GroupNodePartitionGridDpKey, group_node_grids);
			} else if (partitionGridData != null) {
				// Without group grids, the top-level data registers itself with the same keys that
				// it would use on its own.
				this.partitionGridData.Apply(adapter, layout, layoutGraph);
			}
		}
	}
}
