/*
 * Gathers the settings of one orthogonal layout run (edge routing descriptors, directed edges,
 * crossing and bend costs, port group ids, node halos, an abort handler, edge label placement) and
 * registers them with the layout graph adapter. Each getter creates an empty container on first
 * read, so callers can fill it directly, while the setter replaces it outright. Apply reads the
 * backing fields rather than the properties, so anything never touched is handed on as null.
 */
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Graph;
namespace zaldaNia.Layout.Orthogonal
{
	public class OrthogonalLayoutData : LayoutData
	{
		private ItemMapping<IEdge, EdgeLayoutDescriptor> edgeLayoutDescriptors;

		private ItemCollection<IEdge> directedEdges;

		private ItemMapping<IEdge, double> edgeDirectedness;

		private ItemMapping<IEdge, double> edgeCrossingCosts;

		private ItemMapping<IEdge, double> edgeBendCosts;

		private ItemMapping<IEdge, object> sourceGroupIds;

		private ItemMapping<IEdge, object> targetGroupIds;

		private ItemMapping<INode, NodeHalo> nodeHalos;

		private AbortHandler abortHandler;

		private ItemMapping<ILabel, PreferredPlacementDescriptor> edgeLabelPreferredPlacement;

		/// <summary>
		/// Gets or sets the edge layout descriptors that affect the actual bending behavior of selected edges. 
		/// </summary>
		[NotNull]
		public ItemMapping<IEdge, EdgeLayoutDescriptor> EdgeLayoutDescriptors
		{
			get
			{
				// The `??` assignment stores the new mapping, so later reads return that same
				// instance and keep the entries added to it.
				return this.edgeLayoutDescriptors ?? (this.edgeLayoutDescriptors = new ItemMapping<IEdge, EdgeLayoutDescriptor>());
			}
			set
			{
				this.edgeLayoutDescriptors = value;
			}
		}

		[NotNull]
		public ItemCollection<IEdge> DirectedEdges
		{
			get
			{
				return this.directedEdges ?? (this.directedEdges = new ItemCollection<IEdge>());
			}
			set
			{
				this.directedEdges = value;
			}
		}

		[NotNull]
		public ItemMapping<IEdge, double> EdgeDirectedness
		{
			get
			{
				return this.edgeDirectedness ?? (this.edgeDirectedness = new ItemMapping<IEdge, double>());
			}
			set
			{
				this.edgeDirectedness = value;
			}
		}

		[NotNull]
		public ItemMapping<IEdge, double> EdgeCrossingCosts
		{
			get
			{
				// Only the crossing and bend cost mappings start with a DefaultValue of 1.0; the
				// other mappings here are created without one.
				return this.edgeCrossingCosts ?? (this.edgeCrossingCosts = new ItemMapping<IEdge, double>
				{
					DefaultValue = 1.0
				});
			}
			set
			{
				this.edgeCrossingCosts = value;
			}
		}

		[NotNull]
		public ItemMapping<IEdge, double> EdgeBendCosts
		{
			get
			{
				// Same 1.0 default as the crossing costs, so both cost weights start out equal.
				return this.edgeBendCosts ?? (this.edgeBendCosts = new ItemMapping<IEdge, double>
				{
					DefaultValue = 1.0
				});
			}
			set
			{
				this.edgeBendCosts = value;
			}
		}

		[NotNull]
		public ItemMapping<IEdge, object> SourceGroupIds
		{
			get
			{
				return this.sourceGroupIds ?? (this.sourceGroupIds = new ItemMapping<IEdge, object>());
			}
			set
			{
				this.sourceGroupIds = value;
			}
		}

		[NotNull]
		public ItemMapping<IEdge, object> TargetGroupIds
		{
			get
			{
				return this.targetGroupIds ?? (this.targetGroupIds = new ItemMapping<IEdge, object>());
			}
			set
			{
				this.targetGroupIds = value;
			}
		}

		[NotNull]
		public ItemMapping<INode, NodeHalo> NodeHalos
		{
			get
			{
				return this.nodeHalos ?? (this.nodeHalos = new ItemMapping<INode, NodeHalo>());
			}
			set
			{
				this.nodeHalos = value;
			}
		}

		[CanBeNull]
		public AbortHandler AbortHandler
		{
			get
			{
				// Despite CanBeNull, reading this property always yields a handler, because it
				// creates one when the field is null. Apply then passes that handler instead of
				// null.
				return this.abortHandler ?? (this.abortHandler = new AbortHandler());
			}
			set
			{
				this.abortHandler = value;
			}
		}

		[NotNull]
		public ItemMapping<ILabel, PreferredPlacementDescriptor> EdgeLabelPreferredPlacement
		{
			get
			{
				return this.edgeLabelPreferredPlacement ?? (this.edgeLabelPreferredPlacement = new ItemMapping<ILabel, PreferredPlacementDescriptor>());
			}
			set
			{
				this.edgeLabelPreferredPlacement = value;
			}
		}

		/// <summary>
		/// Uses the fields and not the getters, so Apply itself never creates empty containers for
		/// settings the caller left alone.
		/// </summary>
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
		{
			LayoutData.SetupItemMapping(adapter, layout, OrthogonalLayout.EdgeLayoutDescriptorDpKey, this.edgeLayoutDescriptors);
			LayoutData.SetupItemMapping(adapter, layout, NodeHalo.NodeHaloDpKey, this.nodeHalos);
			// SetupConstant is used here rather than SetupItemMapping because the abort handler is
			// one object for the whole graph, not a value per item.
			LayoutData.SetupConstant(adapter, AbortHandler.AbortHandlerDpKey, this.abortHandler);
			// The directed edges are a collection, not a mapping, but go through the same
			// SetupItemMapping helper.
			LayoutData.SetupItemMapping(adapter, layout, OrthogonalLayout.DirectedEdgeDpKey, this.directedEdges);
			LayoutData.SetupItemMapping(adapter, layout, OrthogonalLayout.EdgeDirectednessDpKey, this.edgeDirectedness);
			LayoutData.SetupItemMapping(adapter, layout, OrthogonalLayout.EdgeCrossingCostDpKey, this.edgeCrossingCosts);
			LayoutData.SetupItemMapping(adapter, layout, OrthogonalLayout.EdgeBendCostDpKey, this.edgeBendCosts);
			LayoutData.SetupItemMapping(adapter, layout, PortConstraintKeys.SourceGroupIdDpKey, this.sourceGroupIds);
			LayoutData.SetupItemMapping(adapter, layout, PortConstraintKeys.TargetGroupIdDpKey, this.targetGroupIds);
			// The only entry keyed by labels rather than nodes or edges, registered under a key
			// defined on LayoutGraphAdapter.
			LayoutData.SetupItemMapping(adapter, layout, LayoutGraphAdapter.EdgeLabelLayoutPreferredPlacementDescriptorDpKey, this.edgeLabelPreferredPlacement);
		}
	}
}
