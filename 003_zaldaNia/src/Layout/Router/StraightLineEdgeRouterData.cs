/*
 * Supplies the straight-line edge router with affected edges, affected nodes, and per-edge source
 * and target port constraints; Apply registers the four containers with the adapter under their
 * keys. Getters build empty containers lazily, while Apply uses the fields, so an unread property
 * is passed as null.
 */
using zaldaNia.Graph;
using zaldaNia.Annotations;

namespace zaldaNia.Layout.Router
{		
	public class StraightLineEdgeRouterData : LayoutData
	{
		private DpKeyItemCollection<IEdge> affectedEdges;
		private DpKeyItemCollection<INode> affectedNodes;
		private ItemMapping<IEdge, PortConstraint> sourcePortConstraints;
		private ItemMapping<IEdge, PortConstraint> targetPortConstraints;
		
		[NotNull]
		public DpKeyItemCollection<IEdge> AffectedEdges
		{
			get
			{
				// The first read creates a collection tagged with the shared layout affected-edges
				// key and caches it in the field. AffectedNodes does the same with the
				// affected-nodes key.
				DpKeyItemCollection<IEdge> collection = affectedEdges;
				if (collection == null)
				{
					StraightLineEdgeRouterData data = this;
					DpKeyItemCollection<IEdge> created = new DpKeyItemCollection<IEdge>();
					created.DpKey = LayoutKeys.AffectedEdgesDpKey;
					collection = data.affectedEdges = created;
				}
				return collection;
			}
			set
			{
				affectedEdges = value;
			}
		}
		
		[NotNull]
		public DpKeyItemCollection<INode> AffectedNodes
		{
			get
			{
				DpKeyItemCollection<INode> collection = affectedNodes;
				if (collection == null)
				{
					StraightLineEdgeRouterData data = this;
					DpKeyItemCollection<INode> created = new DpKeyItemCollection<INode>();
					created.DpKey = LayoutKeys.AffectedNodesDpKey;
					collection = data.affectedNodes = created;
				}
				return collection;
			}
			set
			{
				affectedNodes = value;
			}
		}
		
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> SourcePortConstraints
		{
			get
			{
				return sourcePortConstraints ?? (sourcePortConstraints = new ItemMapping<IEdge, PortConstraint>());
			}
			set
			{
				sourcePortConstraints = value;
			}
		}
		
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> TargetPortConstraints
		{
			get
			{
				return targetPortConstraints ?? (targetPortConstraints = new ItemMapping<IEdge, PortConstraint>());
			}
			set
			{
				targetPortConstraints = value;
			}
		}
		
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
		{
			// Both affected collections are registered under the general layout keys rather than
			// router-specific ones, regardless of the DpKey an assigned collection holds.
			LayoutData.SetupItemMapping(adapter, layout, LayoutKeys.AffectedEdgesDpKey, affectedEdges);
			LayoutData.SetupItemMapping(adapter, layout, LayoutKeys.AffectedNodesDpKey, affectedNodes);
			// Port constraints use the same source and target keys as the orthogonal pattern
			// router data and the fix group data.
			LayoutData.SetupItemMapping(adapter, layout, PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraints);
			LayoutData.SetupItemMapping(adapter, layout, PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraints);
		}
	}
}
