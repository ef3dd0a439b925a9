using System.Collections.Generic;
using zaldaNia.Annotations;
using zaldaNia.Graph;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Layout data to customize the <see cref="SourcePortConstraints"/>,
	/// <see cref="TargetPortConstraints"/>, <see cref="SourcePortCandidates"/>,
	/// and <see cref="TargetPortCandidates"/> of edges.
	/// </summary>
	public class PartitionLayoutData : LayoutData
	{
		/// <summary>
		/// All four mappings stay null until first read or assigned, and Apply hands them over in
		/// that state.
		/// </summary>
		private ItemMapping<IEdge, PortConstraint> sourcePortConstraints;
		private ItemMapping<IEdge, PortConstraint> targetPortConstraints;
		private ItemMapping<IEdge, ICollection<PortCandidate>> sourcePortCandidates;
		private ItemMapping<IEdge, ICollection<PortCandidate>> targetPortCandidates;

		/// <summary>
		/// Gets or sets the mapping from edges to their source port constraints.
		/// </summary>
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> SourcePortConstraints
		{
			get
			{
				// Reading the property creates an empty mapping on first access, so callers can
				// fill it without assigning one first.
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
		/// Gets or sets the mapping of lists of port candidates to edges to specify the source port candidates
		/// for the edge.
		/// </summary>
		[NotNull]
		public ItemMapping<IEdge, ICollection<PortCandidate>> SourcePortCandidates
		{
			get
			{
				// Each edge maps to a whole collection of candidates, not a single one, so several
				// ports can be offered per edge.
				if (sourcePortCandidates == null) sourcePortCandidates = new ItemMapping<IEdge, ICollection<PortCandidate>>();
				return sourcePortCandidates;
			}
			set
			{
				sourcePortCandidates = value;
			}
		}

		/// <summary>
		/// Gets or sets the mapping of lists of port candidates to edges to specify the target port candidates
		/// for the edge.
		/// </summary>
		[NotNull]
		public ItemMapping<IEdge, ICollection<PortCandidate>> TargetPortCandidates
		{
			get
			{
				if (targetPortCandidates == null) targetPortCandidates = new ItemMapping<IEdge, ICollection<PortCandidate>>();
				return targetPortCandidates;
			}
			set
			{
				targetPortCandidates = value;
			}
		}

		/// <summary>
		/// Registers the configured mappings with the layout graph adapter.
		/// </summary>
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
		{
			// Source and target constraints go to separate keys, so filling only one side leaves
			// the other null.
			LayoutData.SetupItemMapping<IEdge, PortConstraint>(adapter, layout, PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraints);
			LayoutData.SetupItemMapping<IEdge, PortConstraint>(adapter, layout, PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraints);
			// Candidate collections use the keys on PortCandidate, while constraints use the keys
			// on PortConstraintKeys.
			LayoutData.SetupItemMapping<IEdge, ICollection<PortCandidate>>(adapter, layout, PortCandidate.SourcePortCandidateCollectionDpKey, sourcePortCandidates);
			LayoutData.SetupItemMapping<IEdge, ICollection<PortCandidate>>(adapter, layout, PortCandidate.TargetPortCandidateCollectionDpKey, targetPortCandidates);
		}
	}
}
