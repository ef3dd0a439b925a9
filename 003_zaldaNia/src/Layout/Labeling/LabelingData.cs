using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Annotations;

namespace zaldaNia.Layout.Labeling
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
	/// <para>
	/// Each of the data objects in this class is able to produce a mapper instance as required by the layout implementation.
	/// This is done a lazy initialization, such that the return values of the property getter calls are cached and reset
	/// after a layout implementation that uses the data has finished. Even though this normally doesn't pose a problem,
	/// some drawbacks that might arise from this behaviour should be considered. Refer to the individual property documentation
	/// for details.
	/// </para>
	/// </remarks>
	/// <see cref="LayoutExecutor.Layout(ILayoutAlgorithm)"/>
	public class LabelingData : LayoutData
	{
		private DpKeyItemCollection<ILabel> _affectedLabels;
		private ItemMapping<ILabel, INodeLabelLayoutModel> _nodeLabelModels;
		private ItemMapping<ILabel, IEdgeLabelLayoutModel> _edgeLabelModels;
		private ItemMapping<IEdge, object> _sourceGroupIds;
		private ItemMapping<IEdge, object> _targetGroupIds;
		private ItemMapping<INode, NodeHalo> _nodeHalos;
		private AbortHandler _abortHandler;
		private ItemMapping<ILabel, PreferredPlacementDescriptor> _edgeLabelPreferredPlacement;

		/// <summary>
		/// Gets or sets the labels that should be affected by the layout computation.
		/// </summary>
		/// <value>
		/// The labels that should be affected by the layout computation.
		/// </value>
		/// <remarks>
		/// This specifies a subset of labels that the invocation will calculate the layout for.
		/// If the property is not set, all labels of the graph will be affected.
		/// This data object establishes a so-called delta mapper, i.e. if an element that is not
		/// part of this data object, will be unaltered by the layout.
		/// Beware that number of elements in this mapper can become large in some situations.
		/// </remarks>
		/// <summary>
		///			<para>
		/// Gets or sets the labels that should be affected by the layout computation.
		/// </para>
		///			<para>
		///			This specifies a subset of labels that the invocation will calculate the layout for.
		/// If the property is not set, all labels of the graph in some layout calculations will be affected.
		/// This data object establishes a so-called delta mapper, i.e. if an element that is not
		/// part of this data object, will be unaltered by the layout.
		/// </para>
		///			<para>
		/// Beware that number of elements in this mapper can become large in some situations.
		/// </para>
		///		</summary>
		[NotNull]
		public DpKeyItemCollection<ILabel> AffectedLabels
		{
			get
			{
				// The collection is created on first read. Reading the property alone is enough to
				// make the field non-null for the check in Apply.
				return _affectedLabels ?? (_affectedLabels = new DpKeyItemCollection<ILabel>());
			}
			set { _affectedLabels = value; }
		}

		/// <summary>
		/// Gets or sets a mapping of <see cref="NodeLabelModel"/> instances that should be used for
		/// node labels during the layout computation.
		/// </summary>
		/// <value>
		/// A mapping of <see cref="NodeLabelModel"/> instances that should be used for
		/// node labels during the layout computation.
		/// </value>
		/// <remarks>
		/// This mapping defines which model instances should be passed to layout alorithm.
		/// If the layout algorithm supports geometric label configurations, it will position the
		/// labels registered in this map relative to the owner of the label, reconfigure the labels
		/// and thus potentially change their contents as well as their size.
		/// If the mapper returns <c>null</c> for a label, it will get the model from the real label.
		/// You should only provide a mapper here in special situations (e.g. when you want to
		/// calculate multiple different layouts with different labels).
		/// </remarks>
		/// <summary>
		///			<para>
		/// Gets or sets a mapping of <see cref="NodeLabelModel"/> instances that should be used for
		/// node labels during the layout computation.
		/// </para>
		///			<para>
		///			This mapping defines which model instances should be passed to layout alorithm.
		/// If the layout algorithm supports geometric label configurations, it will position the
		/// labels registered in this map relative to the owner of the label, reconfigure the labels
		/// and thus potentially change their contents as well as their size.
		/// </para>
		///			<para>
		///			If the mapper returns <c>null</c> for a label, it will get the model from the real label.
		/// You should only provide a mapper here in special situations (e.g. when you want to
		/// calculate multiple different layouts with different labels).
		/// </para>
		///		</summary>
		[NotNull]
		public ItemMapping<ILabel, INodeLabelLayoutModel> NodeLabelModels
		{
			get
			{
				// This is created on first read, so any access makes Apply build the combined
				// label model mapper.
				return _nodeLabelModels ?? (_nodeLabelModels = new ItemMapping<ILabel, INodeLabelLayoutModel>());
			}
			set { _nodeLabelModels = value; }
		}

		/// <summary>
		/// Gets or sets a mapping of <see cref="EdgeLabelModel"/> instances that should be used for
		/// edge labels during the layout computation.
		/// </summary>
		/// <value>
		/// A mapping of <see cref="EdgeLabelModel"/> instances that should be used for
		/// edge labels during the layout computation.
		/// </value>
		/// <remarks>
		/// This mapping defines which model instances should be passed to layout alorithm.
		/// If the layout algorithm supports geometric label configurations, it will position the
		/// labels registered in this map relative to the owner of the label, reconfigure the labels
		/// and thus potentially change their contents as well as their size.
		/// If the mapper returns <c>null</c> for a label, it will get the model from the real label.
		/// You should only provide a mapper here in special situations (e.g. when you want to
		/// calculate multiple different layouts with different labels).
		/// </remarks>
		/// <summary>
		///			<para>
		/// Gets or sets a mapping of <see cref="EdgeLabelModel"/> instances that should be used for
		/// edge labels during the layout computation.
		/// </para>
		///			<para>
		///			This mapping defines which model instances should be passed to layout alorithm.
		/// If the layout algorithm supports geometric label configurations, it will position the
		/// labels registered in this map relative to the owner of the label, reconfigure the labels
		/// and thus potentially change their contents as well as their size.
		/// </para>
		///			<para>
		///			If the mapper returns <c>null</c> for a label, it will get the model from the real label.
		/// You should only provide a mapper here in special situations (e.g. when you want to
		/// calculate multiple different layouts with different labels).
		/// </para>
		///		</summary>
		[NotNull]
		public ItemMapping<ILabel, IEdgeLabelLayoutModel> EdgeLabelModels
		{
			get
			{
				// This is created on first read. Touching either label model property is enough to
				// trigger the combined mapper in Apply.
				return _edgeLabelModels ?? (_edgeLabelModels = new ItemMapping<ILabel, IEdgeLabelLayoutModel>());
			}
			set { _edgeLabelModels = value; }
		}

		/// <summary>
		/// Gets or sets a mapping of group node IDs to <see cref="IEdge"/> instances that should be used for
		/// the source group information.
		/// </summary>
		/// <value>
		/// A mapping of group node IDs to IEdge instances that should be used for
		/// the source group properties.
		/// </value>
		/// <remarks>
		/// This allows for implementation specific group definitions that potentially override any information
		/// provided in the graph that the algorithm should use.
		/// <see cref="PortConstraintKeys.SourceGroupIdDpKey"/>, <see cref="PortConstraintKeys.TargetGroupIdDpKey"/>.
		/// This method is overwritten by <see cref="OrganicLayout.NodeGroupIdDpKey"/>
		/// and <see cref="OrganicLayout.GroupNodeModeDpKey"/>.
		/// If a group node id is set for a node the mode will be set to <see cref="GroupNodeMode.Group"/>
		/// automatically.
		/// </remarks>
		/// <summary>
		///			<para>
		/// Gets or sets a mapping of group node IDs to <see cref="IEdge"/> instances that should be used for
		/// the source group information.
		/// </para>
		///			<para>
		/// This allows for implementation specific group definitions that potentially override any information
		/// provided in the graph that the algorithm should use.
		/// </para>
		///			<para>
		///			<see cref="PortConstraintKeys.SourceGroupIdDpKey"/>, <see cref="PortConstraintKeys.TargetGroupIdDpKey"/>.
		/// This method is overwritten by <see cref="OrganicLayout.NodeGroupIdDpKey"/>
		/// and <see cref="OrganicLayout.GroupNodeModeDpKey"/>.
		/// If a group node id is set for a node the mode will be set to <see cref="GroupNodeMode.Group"/>
		/// automatically.
		/// </para>
		///		</summary>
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
		/// Gets or sets a mapping of group node IDs to <see cref="IEdge"/> instances that should be used for
		/// the target group information.
		/// </summary>
		/// <value>
		/// A mapping of group node IDs to IEdge instances that should be used for
		/// the target group properties.
		/// </value>
		/// <remarks>
		/// This allows for implementation specific group definitions that potentially override any information
		/// provided in the graph that the algorithm should use.
		/// <see cref="PortConstraintKeys.SourceGroupIdDpKey"/>, <see cref="PortConstraintKeys.TargetGroupIdDpKey"/>.
		/// This method is overwritten by <see cref="OrganicLayout.NodeGroupIdDpKey"/>
		/// and <see cref="OrganicLayout.GroupNodeModeDpKey"/>.
		/// If a group node id is set for a node the mode will be set to <see cref="GroupNodeMode.Group"/>
		/// automatically.
		/// </remarks>
		/// <summary>
		///			<para>
		/// Gets or sets a mapping of group node IDs to <see cref="IEdge"/> instances that should be used for
		/// the target group information.
		/// </para>
		///			<para>
		/// This allows for implementation specific group definitions that potentially override any information
		/// provided in the graph that the algorithm should use.
		/// </para>
		///			<para>
		///			<see cref="PortConstraintKeys.SourceGroupIdDpKey"/>, <see cref="PortConstraintKeys.TargetGroupIdDpKey"/>.
		/// This method is overwritten by <see cref="OrganicLayout.NodeGroupIdDpKey"/>
		/// and <see cref="OrganicLayout.GroupNodeModeDpKey"/>.
		/// If a group node id is set for a node the mode will be set to <see cref="GroupNodeMode.Group"/>
		/// automatically.
		/// </para>
		///		</summary>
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
		/// Gets or sets a mapping of <see cref="NodeHalo"/> configurations
		/// that should be used for every single node.
		/// </summary>
		/// <value>
		/// A mapping of <see cref="NodeHalo"/> configurations
		/// that should be used for every single node.
		/// </value>
		/// <summary>
		///			<para>
		/// Gets or sets a mapping of <see cref="NodeHalo"/> configurations
		/// that should be used for every single node.
		/// </para>
		///			
		///		</summary>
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
		/// This handler will be checked regularly during the calculation. Besides the return
		/// via aborting, there are no detrimental effects to obey.
		/// </remarks>
		/// <summary>
		///			<para>
		/// Gets or sets an <see cref="AbortHandler"/> that should be used as part of this algorithm's
		/// run to allow cancelling it.
		/// </para>
		///			<para>
		///			This handler will be checked regularly during the calculation. If the user
		/// cancelled, the calculation will abort returning the currently completed solution.
		/// </para>
		///		</summary>
		[CanBeNull]
		public AbortHandler AbortHandler
		{
			get
			{
				// The getter never returns null; after a read, Apply registers this default
				// handler even if nothing else was configured.
				return _abortHandler ?? (_abortHandler = new AbortHandler());
			}
			set { _abortHandler = value; }
		}

		/// <summary>
		///			<para>
		/// Gets or sets a mapping of edge label configurations
		/// that should be used for every edge.
		/// </para>
		///			<para>
		///			Please note that it is necessary to register preferred placement descriptors manually
		/// if this method is called or if an smart processor result is applied.
		/// <see cref="LayoutGraphAdapter.AddEdgeLabelLayoutPreferredPlacementDescriptor"/>.
		/// </para>
		///		</summary>
		[NotNull]
		public ItemMapping<ILabel, PreferredPlacementDescriptor> EdgeLabelPreferredPlacement
		{
			get
			{
				// This is created lazily like the other mappings. Apply passes the field, so an
				// unread property contributes nothing.
				return _edgeLabelPreferredPlacement ?? (_edgeLabelPreferredPlacement = new ItemMapping<ILabel, PreferredPlacementDescriptor>());
			}
			set { _edgeLabelPreferredPlacement = value; }
		}
		

		/// <exclude/>
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
		{
			// Labels are only registered when the collection carries a DpKey; a collection created
			// by the getter but never bound to a key adds nothing here.
			if (_affectedLabels != null && _affectedLabels.DpKey != null)
			{
				// The labels are published under the collection's own DpKey, so the algorithm must
				// read that same key to see the subset.
				SetupItemMapping(adapter, layout, _affectedLabels.DpKey, _affectedLabels);
			}
			// Reading the backing fields rather than the properties keeps the getters from
			// creating empty mappings. An untouched configuration therefore registers no label
			// model mapper at all.
			if (_nodeLabelModels != null || _edgeLabelModels != null)
			{
				// Both mappers are always assigned before the delegate below reads them. A missing
				// mapping is replaced by a null constant, so the lookup never meets a null mapper.
				IMapper<ILabel, INodeLabelLayoutModel> nodeModelMapper;
				IMapper<ILabel, IEdgeLabelLayoutModel> edgeModelMapper;
				// The mapper is assigned inside the condition. The empty branch is reached when a
				// usable mapper was produced; otherwise the else branch supplies the fallback.
				if (_nodeLabelModels != null && (nodeModelMapper = _nodeLabelModels.ProvideMapper(adapter, layout)) != null)
				{
				} else
				{
					// A constant null model means "use the model of the real label" for every node
					// label that has no explicit entry.
					nodeModelMapper = Mappers.FromConstant<ILabel, INodeLabelLayoutModel>(null);
				}
				// Same pattern as for node labels: assign inside the condition, fall back in the
				// else branch.
				if (_edgeLabelModels != null && (edgeModelMapper = _edgeLabelModels.ProvideMapper(adapter, layout)) != null)
				{
				} else
				{
					// A constant null here likewise leaves edge labels on their own models when
					// only node label models were configured.
					edgeModelMapper = Mappers.FromConstant<ILabel, IEdgeLabelLayoutModel>(null);
				}
				// Node and edge label models share the single LabelModelDpKey, so one delegate
				// routes each label by the type of its owner.
				SetupProvider<ILabel, object>(adapter, LabelingBase.LabelModelDpKey, Mappers.FromDelegate<ILabel, object>(key =>
			        {
				        // The owner's type decides which mapper to consult. A label owned by a
				        // node never reaches the edge model mapper, and the reverse also holds.
				        if (key.Owner is INode)
				        {
					        return nodeModelMapper[key];
				        } else if (key.Owner is IEdge)
				        {
					        return edgeModelMapper[key];
				        } else
				        {
					        // Labels whose owner is neither a node nor an edge, such as port
					        // labels, get no model from this data.
					        return null;
				        }
			        }));
			}
			// Source and target group ids go to the shared port constraint keys. The same keys are
			// filled by OrganicLayoutData, so running both data objects on one layout writes these
			// keys twice.
			SetupItemMapping(adapter, layout, PortConstraintKeys.SourceGroupIdDpKey, _sourceGroupIds);
			SetupItemMapping(adapter, layout, PortConstraintKeys.TargetGroupIdDpKey, _targetGroupIds);
			SetupItemMapping(adapter, layout, NodeHalo.NodeHaloDpKey, _nodeHalos);
			// The backing field is passed, not the property, so an abort handler is registered
			// only if one was set or the getter was read before the layout.
			SetupConstant(adapter, AbortHandler.AbortHandlerDpKey, _abortHandler);
			// Preferred placement descriptors are published under the adapter's key. The remarks
			// above note that descriptors still have to be registered with the adapter.
			SetupItemMapping(adapter, layout, LayoutGraphAdapter.EdgeLabelLayoutPreferredPlacementDescriptorDpKey, _edgeLabelPreferredPlacement);
		}
	}
}
