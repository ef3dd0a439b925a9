/*
 * Collects the group nodes to keep fixed and the source and target port constraints of edges, and
 * Apply registers all three with the adapter under their keys. Each getter lazily creates an empty
 * container. Apply passes the fields as they stand, so any that were never touched go in as null.
 */
using zaldaNia.Annotations;
using zaldaNia.Graph;

namespace zaldaNia.Layout.Grouping
{		
	public class FixGroupLayoutData : LayoutData
	{
		private ItemCollection<INode> fixedGroupNodes;
		private ItemMapping<IEdge, PortConstraint> sourcePortConstraints;
		private ItemMapping<IEdge, PortConstraint> targetPortConstraints;
		
		[NotNull]
		public ItemCollection<INode> FixedGroupNodes
		{
			get
			{
				return fixedGroupNodes ?? (fixedGroupNodes = new ItemCollection<INode>());
			}
			set
			{
				fixedGroupNodes = value;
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
			// The node collection goes through SetupItemMapping like the edge mappings, under the
			// fix group stage's key.
			LayoutData.SetupItemMapping(adapter, layout, FixGroupLayoutStage.FixedGroupNodesDpKey, fixedGroupNodes);
			LayoutData.SetupItemMapping(adapter, layout, PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraints);
			LayoutData.SetupItemMapping(adapter, layout, PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraints);
		}
	}
}
