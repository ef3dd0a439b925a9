using zaldaNia.Annotations;
using zaldaNia.Layout.Grid;
using zaldaNia.Algorithms;
using zaldaNia.Graph;

namespace zaldaNia.Layout.Organic
{
	/// <summary>
	/// Provides specialized <see cref="LayoutData{TMapperSource}"/> instances to be used in conjunction with the
	/// layout implementations <see cref="OrganicLayout"/>.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The layout process will use the input data provided or fall back to default values (which can be
	/// specified in the constructor of the algorithm).
	/// In order to use specific features of a layout implementation, use the implementations
	/// suitable for the algorithm.
	/// </para>
	/// <para>
	/// Alternatively, the algorithm's properties can be modified directly in this case, only the
	/// default data objects need to be left unspecified to have the values be used for layout.
	/// In this case, the precedence of the configuration is
	/// (from highest to lowest precedence) "layout data", "layout algorithm configuration", "default values in constructor"
	/// </para>
	/// <para>
	/// Each of the data objects in this class is able to produce a mapper instance as required by the layout implementation.
	/// This is done a lazy initialization, such that the return values of the property getter calls are cached and reset
	/// after a layout implementation that uses the data has finished. Even though this normally doesn't pose a problem,
	/// some drawbacks that might arise from this behaviour should be considered. Refer to the individual property documentation
	/// for details.
	/// </para>
	/// </remarks>
	/// <see cref="LayoutExecutor.Layout(ILayoutAlgorithm)"/>
	public class OrganicLayoutData : LayoutData
	{
		private ItemCollection<INode> _affectedNodes;
		private ItemMapping<IEdge, double> _preferredEdgeLengths;
		private ItemMapping<INode, double> _minimumNodeDistances;
		private ItemMapping<INode, GroupNodeMode> _groupNodeModes;
		private ItemMapping<INode, NodeHalo> _nodeHalos;
		private AbortHandler _abortHandler;
		private PartitionGridData _partitionGridData;
		private ItemMapping<IEdge, double> _edgeDirectedness;
		private ItemMapping<IEdge, object> _sourceGroupIds;
		private ItemMapping<IEdge, object> _targetGroupIds;
		private ItemMapping<INode, double> _inertia;
		private ItemMapping<INode, double> _stress;

		/// <summary>
		/// Gets or sets a subset of nodes that should be affected by the layout.
		/// </summary>
		/// <value>
		/// A collection of nodes that should be affected by the layout.
		/// </value>
		/// <remarks>
		/// This specifies a subset of nodes that the invocation will calculate the layout for.
		/// <see cref="OrganicLayout.AffectedNodesDpKey"/>
		/// </remarks>
		[NotNull]
		public ItemCollection<INode> AffectedNodes
		{
			get { return _affectedNodes ?? (_affectedNodes = new ItemCollection<INode>()); }
			set { _affectedNodes = value; }
		}

		/// <summary>
		/// Gets or sets the map which specifies preferred edge lengths
		/// that should serve as hints to the layout algorithm.
		/// </summary>
		/// <value>
		/// A Mapping from an <see cref="IEdge"/> to the duesired edge length.
		/// </value>
		/// <remarks>
		/// Specifying a map with preferred edge lengths defines how edges should be laid out.
		/// The map must return lengths &gt;= 0 (zero). The contextual importance of the node
		/// distances larger or smaller than the specified one may be adjusted with 
		/// <see cref="OrganicLayout.LayoutQuality"/>. 
		/// <see cref="OrganicLayout.PreferredEdgeLengthDpKey"/>
		/// </remarks>
		[NotNull]
		public ItemMapping<IEdge, double> PreferredEdgeLengths
		{
			get { return _preferredEdgeLengths ?? (_preferredEdgeLengths = new ItemMapping<IEdge, double>()); }
			set { _preferredEdgeLengths = value; }
		}

		/// <summary>
		/// Gets or sets the mapping which specifies minimum distances
		/// that should serve as hints to the layout algorithm.
		/// </summary>
		/// <value>
		/// A Mapping from an <see cref="INode"/> to the duesired minimum distance.
		/// </value>
		/// <remarks>
		/// Specifying a mapping with minimum distances defines how nodes should be treated regarding
		/// their surroundings. This method does not actively change node sizes, but uses their geometry
		/// for calculating the constraints. The map must return lengths &gt;= (greater than or equal to) 0 (zero). 
		/// The contextual importance of the node distances larger or smaller than the specified one 
		/// may be adjusted with <see cref="OrganicLayout.LayoutQuality"/>
		/// <see cref="ShuffleLayout.MinimumDistanceDpKey"/>
		/// </remarks>
		[NotNull]
		public ItemMapping<INode, double> MinimumNodeDistances
		{
			get { return _minimumNodeDistances ?? (_minimumNodeDistances = new ItemMapping<INode, double>()); }
			set { _minimumNodeDistances = value; }
		}

		/// <summary>
		/// Gets or sets a mapping of <see cref="GroupNodeMode"/> node properties
		/// that should be used for every single node.
		/// </summary>
		/// <value>
		/// A map which provides a node's group node mode.
		/// </value>
		/// <summary>
		///			<para>
		/// Gets or sets a mapping of <see cref="GroupNodeMode"/> node properties
		/// that should be used for every single node.
		/// </para>
		///			<para>
		///			<see cref="OrganicLayout.GroupNodeModeDpKey"/>
		/// </para>
		///		</summary>
		[NotNull]
		public ItemMapping<INode, GroupNodeMode> GroupNodeModes
		{
			get
			{
				return _groupNodeModes ?? (_groupNodeModes = new ItemMapping<INode, GroupNodeMode>());
			}
			set { _groupNodeModes = value; }
		}

		/// <summary>
		/// Gets or sets a mapping of <see cref="NodeHalo"/> configurations
		/// that should be used for every single node.
		/// </summary>
		/// <value>
		/// A mapping of <see cref="NodeHalo"/> configurations
		/// that should be used for every single node.
		/// </value>
		/// <remarks>
		/// <see cref="NodeHalo.NodeHaloDpKey"/>
		/// </remarks>
		[NotNull]
		public ItemMapping<INode, NodeHalo> NodeHalos
		{
			get
			{
				return _nodeHalos ?? (_nodeHalos = new ItemMapping<INode, NodeHalo>());
			}
			set { _nodeHalos = value; }
		}

		/// <summary>
		/// Gets or sets an <see cref="AbortHandler"/> that should be used as part of this algorithm's
		/// run to allow cancelling it.
		/// </summary>
		/// <value>
		/// An <see cref="AbortHandler"/> that should be used.
		/// </value>
		/// <remarks>
		/// This handler will be checked regularly during the calculation. If the user
		/// cancelled, the calculation will abort returning the currently completed solution.
		/// <see cref="AbortHandler.AbortHandlerDpKey"/>
		/// </remarks>
		[CanBeNull]
		public AbortHandler AbortHandler
		{
			get
			{
				return _abortHandler ?? (_abortHandler = new AbortHandler());
			}
			set { _abortHandler = value; }
		}

		/// <summary>
		/// Gets or sets the data of the <see cref="PartitionGrid"/> that is necessary
		/// to perform grid-like graph layout.
		/// </summary>
		/// <value>
		/// The data of the <see cref="PartitionGrid"/> that is necessary
		/// to perform grid-like graph layout.
		/// </value>
		[NotNull]
		public PartitionGridData PartitionGridData
		{
			get
			{
				// The partition grid data is created on first read, after which Apply always
				// forwards to it.
				return _partitionGridData ?? (_partitionGridData = new PartitionGridData());
			}
			set { _partitionGridData = value; }
		}

		/// <summary>
		/// Gets or sets the mapping that allows to specify a directed bias for edges.
		/// </summary>
		/// <value>
		/// A map from <see cref="IEdge"/> to double.
		/// </value>
		/// <remarks>
		/// Positive values indicate an edge's forward bias while negative values indicate
		/// its backward bias.
		/// <see cref="OrganicLayout.EdgeDirectednessDpKey"/>
		/// </remarks>
		[NotNull]
		public ItemMapping<IEdge, double> EdgeDirectedness
		{
			get
			{
				// Positive values bias an edge forward and negative values bias it backward; an
				// edge without an entry gets the mapping's default.
				return _edgeDirectedness ?? (_edgeDirectedness = new ItemMapping<IEdge, double>());
			}
			set { _edgeDirectedness = value; }
		}

		/// <summary>
		/// Gets or sets the mapping of source group node ids to <see cref="IEdge"/> instances.
		/// </summary>
		/// <value>
		/// A mapping of group node ids to <see cref="IEdge"/> instances.
		/// </value>
		/// <remarks>
		/// This allows for implementation specific group definitions that potentially overwrite any information
		/// provided in the graph that the algorithm should use.
		/// <see cref="PortConstraintKeys.SourceGroupIdDpKey"/>, <see cref="PortConstraintKeys.TargetGroupIdDpKey"/>.
		/// This method is overwritten by <see cref="OrganicLayout.NodeGroupIdDpKey"/>
		/// and <see cref="OrganicLayout.GroupNodeModeDpKey"/>.
		/// If a group node id is set for a node the mode will be set to <see cref="GroupNodeMode.Group"/>
		/// automatically.
		/// </remarks>
		[NotNull]
		public ItemMapping<IEdge, object> SourceGroupIds
		{
			get
			{
				return _sourceGroupIds ?? (_sourceGroupIds = new ItemMapping<IEdge, object>());
			}
			set { _sourceGroupIds = value; }
		}

		/// <summary>
		/// Gets or sets the mapping of target group node ids to <see cref="IEdge"/> instances.
		/// </summary>
		/// <value>
		/// A mapping of group node ids to <see cref="IEdge"/> instances.
		/// </value>
		/// <remarks>
		/// This allows for implementation specific group definitions that potentially overwrite any information
		/// provided in the graph that the algorithm should use.
		/// <see cref="PortConstraintKeys.SourceGroupIdDpKey"/>, <see cref="PortConstraintKeys.TargetGroupIdDpKey"/>.
		/// This method is overwritten by <see cref="OrganicLayout.NodeGroupIdDpKey"/>
		/// and <see cref="OrganicLayout.GroupNodeModeDpKey"/>.
		/// If a group node id is set for a node the mode will be set to <see cref="GroupNodeMode.Group"/>
		/// automatically.
		/// </remarks>
		[NotNull]
		public ItemMapping<IEdge, object> TargetGroupIds
		{
			get
			{
				return _targetGroupIds ?? (_targetGroupIds = new ItemMapping<IEdge, object>());
			}
			set { _targetGroupIds = value; }
		}

		/// <summary>
		/// Gets or sets a mapping of inertias for every node.
		/// </summary>
		/// <value>
		/// The mapping of node inertias for the <see cref="OrganicLayout"/>.
		/// </value>
		[NotNull]
		public ItemMapping<INode, double> NodeInertia
		{
			get
			{
				return _inertia ?? (_inertia = new ItemMapping<INode, double>());
			}
			set { _inertia = value; }
		}

		/// <summary>
		/// Gets or sets the mapping of the stress factors that are contributed to the optimizer
		/// by each node.
		/// </summary>
		/// <value>
		/// The mapping of node stress factors that are used by the Optimizer.
		/// </value>
		/// <remarks>
		/// This may be used to bias the layout to different areas of the diagram. By
		/// default all nodes have a stress factor of 1d. 
		/// <see cref="OrganicLayout.NodeStressDpKey"/>
		/// </remarks>
		[NotNull]
		public ItemMapping<INode, double> NodeStress
		{
			get
			{
				// A stress mapping created here defaults to 1.0. A node without an entry then
				// contributes normally, whereas 0 would remove its stress contribution.
				return _stress ?? (_stress = new ItemMapping<INode, double>
				{
					DefaultValue = 1.0
				});
			}
			set { _stress = value; }
		}

		/// <summary>
		/// Gets or sets the mapping of node z-coordinates used by the layout.
		/// </summary>
		/// <value>
		/// The mapping of node z-coordinates used by the layout.
		/// </value>
		/// <remarks>
		/// In addition, the layout writes the calculated values to the map if it implements
		/// <see cref="IEditMapper{TKey,TValue}"/>. By default this feature is disabled. In this case,
		/// the z-coordinates of the output graph are set to 0.0. In 3-dimensional mode (i.e.,
		/// <see cref="OrganicLayout.ThreeDimensional"/> is set to <c>true</c>) you can specify the values
		/// in this mapper.
		/// If this map is not set, z-coordinates are treated as zero.
		/// <see cref="OrganicLayout.ZCoordinateDpKey"/>
		/// </remarks>
		[CanBeNull]
		public IMapper<INode, double> ZCoordinates
		{
			get;
			set;
		}

		/// <exclude/>
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
		{
			// Only fields that were set or read are registered. Unread properties leave their keys
			// to the algorithm's own settings, which matches the precedence described above.
			SetupItemMapping(adapter, layout, OrganicLayout.AffectedNodesDpKey, _affectedNodes);
			SetupItemMapping(adapter, layout, OrganicLayout.PreferredEdgeLengthDpKey, _preferredEdgeLengths);
			// Minimum node distances are published under the ShuffleLayout key, not an
			// OrganicLayout key. The remarks require values of at least 0.
			SetupItemMapping(adapter, layout, ShuffleLayout.MinimumDistanceDpKey, _minimumNodeDistances);
			SetupItemMapping(adapter, layout, OrganicLayout.GroupNodeModeDpKey, _groupNodeModes);
			SetupItemMapping(adapter, layout, NodeHalo.NodeHaloDpKey, _nodeHalos);
			// The field for NodeInertia is named _inertia. It is registered under the inertia key,
			// just before stress.
			SetupItemMapping(adapter, layout, OrganicLayout.NodeInertiaDpKey, _inertia);
			SetupItemMapping(adapter, layout, OrganicLayout.NodeStressDpKey, _stress);
			SetupConstant(adapter, AbortHandler.AbortHandlerDpKey, _abortHandler);
			SetupItemMapping(adapter, layout, OrganicLayout.EdgeDirectednessDpKey, _edgeDirectedness);
			// These group id keys are shared with LabelingData. If both data objects run on the
			// same layout, the one applied later can replace the earlier values.
			SetupItemMapping(adapter, layout, PortConstraintKeys.SourceGroupIdDpKey, _sourceGroupIds);
			SetupItemMapping(adapter, layout, PortConstraintKeys.TargetGroupIdDpKey, _targetGroupIds);
			// ZCoordinates is a plain auto property, so it may be null. In that case z-coordinates
			// count as zero.
			SetupProvider(adapter, OrganicLayout.ZCoordinateDpKey, ZCoordinates);
			// Partition grid data is applied only when present. Reading the property creates it,
			// and reading alone then causes it to be applied.
			if (_partitionGridData != null)
			{
				// The grid data receives the copied layout graph as well, which the plain mappings
				// above do not need.
				_partitionGridData.Apply(adapter, layout, layoutGraph);
			}
		}
	}
}
