using zaldaNia.Annotations;
using zaldaNia.Algorithms;
using zaldaNia.Graph;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Specialization for <see cref="ReverseEdgesStage"/> to customize the
	/// <see cref="AffectedEdges"/>, <see cref="SourcePortConstraints"/>,
	/// <see cref="TargetPortConstraints"/>, <see cref="SourceGroupIds"/>,
	/// and <see cref="TargetGroupIds"/> attributes of the <see cref="ReverseEdgesStage"/> class.
	/// </summary>
	public class ReverseEdgesStageData : LayoutData
	{
		/// <summary>
		/// Every field stays null until its getter runs or a value is assigned; Apply hands over
		/// the fields as they are.
		/// </summary>
		private ItemCollection<IEdge> affectedEdges;
		private ItemMapping<IEdge, PortConstraint> sourcePortConstraints;
		private ItemMapping<IEdge, PortConstraint> targetPortConstraints;
		private ItemMapping<IEdge, object> sourceGroupIds;
		private ItemMapping<IEdge, object> targetGroupIds;

		/// <summary>
		/// Gets or sets the edges to which the algorithm applies.
		/// </summary>
		[NotNull]
		public ItemCollection<IEdge> AffectedEdges
		{
			get
			{
				// Reading the property creates an empty collection on first access, so callers can
				// add edges without assigning one first.
				if (affectedEdges == null) affectedEdges = new ItemCollection<IEdge>();
				return affectedEdges;
			}
			set
			{
				affectedEdges = value;
			}
		}

		/// <summary>
		/// Gets or sets the mapping from edges to their source port constraints.
		/// </summary>
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> SourcePortConstraints
		{
			get
			{
				if (sourcePortConstraints == null) sourcePortConstraints = new ItemMapping<IEdge, PortConstraint>();
				return sourcePortConstraints;
			}
			set
			{
				sourcePortConstraints = value;
			}
		}

		/// <summary>
		/// Gets or sets the mapping from edges to their target port constraints.
		/// </summary>
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> TargetPortConstraints
		{
			get
			{
				if (targetPortConstraints == null) targetPortConstraints = new ItemMapping<IEdge, PortConstraint>();
				return targetPortConstraints;
			}
			set
			{
				targetPortConstraints = value;
			}
		}

		/// <summary>
		/// Gets or sets the mapping of source group ids to specify the <see cref="PortConstraintKeys.SourceGroupIdDpKey"/>
		/// constraints for the edge.
		/// </summary>
		[NotNull]
		public ItemMapping<IEdge, object> SourceGroupIds
		{
			get
			{
				// Group ids are typed as object, so any value can serve as an id for the edge.
				if (sourceGroupIds == null) sourceGroupIds = new ItemMapping<IEdge, object>();
				return sourceGroupIds;
			}
			set
			{
				sourceGroupIds = value;
			}
		}

		/// <summary>
		/// Gets or sets the mapping of target group ids to specify the <see cref="PortConstraintKeys.TargetGroupIdDpKey"/>
		/// constraints for the edge.
		/// </summary>
		[NotNull]
		public ItemMapping<IEdge, object> TargetGroupIds
		{
			get
			{
				if (targetGroupIds == null) targetGroupIds = new ItemMapping<IEdge, object>();
				return targetGroupIds;
			}
			set
			{
				targetGroupIds = value;
			}
		}

		/// <summary>
		/// Registers the configured items and mappings with the layout graph adapter.
		/// </summary>
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
		{
			// The affected edges use the stage's own key, while the port constraints and group ids
			// use the shared keys on PortConstraintKeys.
			LayoutData.SetupItemMapping<IEdge>(adapter, layout, ReverseEdgesStage.AffectedEdgesDpKey, affectedEdges);
			LayoutData.SetupItemMapping<IEdge, PortConstraint>(adapter, layout, PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraints);
			LayoutData.SetupItemMapping<IEdge, PortConstraint>(adapter, layout, PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraints);
			// The group id keys are EdgeDpKey<object>, matching the object-typed mapping passed with them.
			LayoutData.SetupItemMapping<IEdge, object>(adapter, layout, PortConstraintKeys.SourceGroupIdDpKey, sourceGroupIds);
			LayoutData.SetupItemMapping<IEdge, object>(adapter, layout, PortConstraintKeys.TargetGroupIdDpKey, targetGroupIds);
		}
	}
}
