using zaldaNia.Annotations;
using zaldaNia.Algorithms;
using zaldaNia.Graph;

namespace zaldaNia.Layout.Multipage
{
	/// <summary>
	/// Provides optional <see cref="LayoutData{TMapperSource}" /> implementations to be passed to <see cref="LayoutExecutor.Layout(ILayoutAlgorithm)" />
	/// for the layout part of this package.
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
	/// </remarks>
	/// <see cref="LayoutExecutor.Layout(ILayoutAlgorithm)"/>
	public class MultiPageLayoutData : LayoutData
	{
		private ItemMapping<INode, object> _nodeIds;
		private ItemMapping<IEdge, object> _edgeIds;
		private ItemMapping<ILabel, object> _nodeLabelIds;
		private ItemMapping<ILabel, object> _edgeLabelIds;
		private ItemMapping<INode, object> _nodeClusterIds;
		private ItemMapping<IEdge, object> _edgeTypes;
		private AbortHandler _abortHandler;

		/// <summary>
		/// Gets or sets a map that provides the id of each node.
		/// </summary>
		/// <value>
		/// A map that provides the id of each node.
		/// </value>
		/// <remarks>
		/// If no node ID is set, it is assumed that each node line form its own strongly connected component.
		/// <see cref="MultiPageLayout.NodeIdDpKey"/>
		/// </remarks>
		[NotNull]
		public ItemMapping<INode, object> NodeIds
		{
			// The getter creates an empty mapping on first read, which marks this key for
			// registration in Apply.
			get { return _nodeIds ?? (_nodeIds = new ItemMapping<INode, object>()); }
			set { _nodeIds = value; }
		}

		/// <summary>
		/// Gets or sets a map that provides the id of each edge.
		/// </summary>
		/// <value>
		/// A map that provides the id of each edge.
		/// </value>
		/// <remarks>
		/// If no edge ID is set, it is assumed that each edge form its own strongly connected component.
		/// <see cref="MultiPageLayout.EdgeIdDpKey"/>
		/// </remarks>
		[NotNull]
		public ItemMapping<IEdge, object> EdgeIds
		{
			get { return _edgeIds ?? (_edgeIds = new ItemMapping<IEdge, object>()); }
			set { _edgeIds = value; }
		}

		/// <summary>
		/// Gets or sets a map that provides the id of each node label.
		/// </summary>
		/// <value>
		/// A map that provides the Id of each node label.
		/// </value>
		/// <remarks>
		/// <see cref="MultiPageLayout.NodeLabelIdDpKey"/>
		/// </remarks>
		[NotNull]
		public ItemMapping<ILabel, object> NodeLabelIds
		{
			get { return _nodeLabelIds ?? (_nodeLabelIds = new ItemMapping<ILabel, object>()); }
			set { _nodeLabelIds = value; }
		}

		/// <summary>
		/// Gets or sets a map that provides the id of each edge label.
		/// </summary>
		/// <value>
		/// A map that provides the Id of each edge label.
		/// </value>
		/// <remarks>
		/// <see cref="MultiPageLayout.EdgeLabelIdDpKey"/>
		/// </remarks>
		[NotNull]
		public ItemMapping<ILabel, object> EdgeLabelIds
		{
			get { return _edgeLabelIds ?? (_edgeLabelIds = new ItemMapping<ILabel, object>()); }
			set { _edgeLabelIds = value; }
		}

		/// <summary>
		/// Gets or sets a map that provides the id of the cluster cluster the node belongs to.
		/// </summary>
		/// <value>
		/// A map that provides the Id of the cluster the node belongs to.
		/// </value>
		/// <remarks>
		/// <see cref="MultiPageLayout.NodeClusterIdDpKey"/>
		/// </remarks>
		[NotNull]
		public ItemMapping<INode, object> NodeClusterIds
		{
			get { return _nodeClusterIds ?? (_nodeClusterIds = new ItemMapping<INode, object>()); }
			set { _nodeClusterIds = value; }
		}

		/// <summary>
		/// Gets or sets a map that provides the type of each edge.
		/// </summary>
		/// <value>
		/// A map that provides the type of each edge.
		/// </value>
		/// <remarks>
		/// If no edge type is set, it is assumed that it is a tree edge.
		/// <see cref="MultiPageLayout.EdgeTypeDpKey"/>
		/// </remarks>
		[NotNull]
		public ItemMapping<IEdge, object> EdgeTypes
		{
			get { return _edgeTypes ?? (_edgeTypes = new ItemMapping<IEdge, object>()); }
			set { _edgeTypes = value; }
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
        /// </remarks>
        [CanBeNull]
        public AbortHandler AbortHandler
        {
            // The getter never returns null, despite the CanBeNull attribute; a read creates a
            // default handler.
            get { return _abortHandler ?? (_abortHandler = new AbortHandler()); }
            set { _abortHandler = value; }
        }

		/// <exclude/>
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
		{
			// Each mapping is passed as its backing field. A property that was never read stays
			// null, and that key is then left without data.
			SetupItemMapping(adapter, layout, MultiPageLayout.NodeIdDpKey, _nodeIds);
			SetupItemMapping(adapter, layout, MultiPageLayout.EdgeIdDpKey, _edgeIds);
			SetupItemMapping(adapter, layout, MultiPageLayout.NodeLabelIdDpKey, _nodeLabelIds);
			SetupItemMapping(adapter, layout, MultiPageLayout.EdgeLabelIdDpKey, _edgeLabelIds);
			SetupItemMapping(adapter, layout, MultiPageLayout.NodeClusterIdDpKey, _nodeClusterIds);
			// Edge types are registered like the id mappings. Per the remarks, an edge with no
			// type is treated as a tree edge.
			SetupItemMapping(adapter, layout, MultiPageLayout.EdgeTypeDpKey, _edgeTypes);
			// As in the other data classes, the handler is registered only if the property was
			// read or set, because the getter creates it lazily.
			SetupConstant(adapter, AbortHandler.AbortHandlerDpKey, _abortHandler);
		}
	}
}
