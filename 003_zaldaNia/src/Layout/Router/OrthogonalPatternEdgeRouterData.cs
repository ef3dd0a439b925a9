/*
 * Bundles the orthogonal pattern edge router's inputs: the affected edges, per-edge port
 * constraints and port candidate collections for each end, per-node port candidate sets, and an
 * abort handler. Apply registers each of them with the adapter under its key. Because Apply reads
 * the backing fields, anything never read or assigned goes in as null. Getters create empty
 * containers on first read.
 */
using System.Collections.Generic;
using zaldaNia.Graph;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;

namespace zaldaNia.Layout.Router
{		
	public class OrthogonalPatternEdgeRouterData : LayoutData
	{
		private DpKeyItemCollection<IEdge> affectedEdges;
		private ItemMapping<IEdge, PortConstraint> sourcePortConstraints;
		private ItemMapping<IEdge, PortConstraint> targetPortConstraints;
		private ItemMapping<IEdge, ICollection<PortCandidate>> sourcePortCandidates;
		private ItemMapping<IEdge, ICollection<PortCandidate>> targetPortCandidates;
		private ItemMapping<INode, PortCandidateSet> nodePortCandidateSets;
		private AbortHandler abortHandler;
		
		[NotNull]
		public DpKeyItemCollection<IEdge> AffectedEdges
		{
			get
			{
				// On the first read this builds a collection whose DpKey is the router's default
				// affected-edges key, stores it and returns it. Later reads return the stored
				// instance.
				DpKeyItemCollection<IEdge> collection = affectedEdges;
				if (collection == null)
				{
					OrthogonalPatternEdgeRouterData data = this;
					DpKeyItemCollection<IEdge> created = new DpKeyItemCollection<IEdge>();
					// This DpKey matches the key that Apply registers the affected edges under.
					created.DpKey = OrthogonalPatternEdgeRouter.DefaultAffectedEdgesDpKey;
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
		
		[NotNull]
		public ItemMapping<IEdge, ICollection<PortCandidate>> SourcePortCandidates
		{
			get
			{
				// Each edge maps to a collection of candidates for its source end;
				// TargetPortCandidates does the same for the target end.
				return sourcePortCandidates ?? (sourcePortCandidates = new ItemMapping<IEdge, ICollection<PortCandidate>>());
			}
			set
			{
				sourcePortCandidates = value;
			}
		}
		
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
		
		[NotNull]
		public ItemMapping<INode, PortCandidateSet> NodePortCandidateSets
		{
			get
			{
				// Keyed by node, unlike the edge-keyed constraints and candidates, and registered
				// under the port candidate set's own node key.
				return nodePortCandidateSets ?? (nodePortCandidateSets = new ItemMapping<INode, PortCandidateSet>());
			}
			set
			{
				nodePortCandidateSets = value;
			}
		}
		
		[CanBeNull]
		public AbortHandler AbortHandler
		{
			get
			{
				// A null assignment does not persist for readers, because the next read creates a
				// new handler.
				return abortHandler ?? (abortHandler = new AbortHandler());
			}
			set
			{
				abortHandler = value;
			}
		}
		
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
		{
			// Registered under the default key, whatever DpKey an assigned collection carries.
			LayoutData.SetupItemMapping(adapter, layout, OrthogonalPatternEdgeRouter.DefaultAffectedEdgesDpKey, affectedEdges);
			LayoutData.SetupItemMapping(adapter, layout, PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraints);
			LayoutData.SetupItemMapping(adapter, layout, PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraints);
			LayoutData.SetupItemMapping(adapter, layout, PortCandidate.SourcePortCandidateCollectionDpKey, sourcePortCandidates);
			LayoutData.SetupItemMapping(adapter, layout, PortCandidate.TargetPortCandidateCollectionDpKey, targetPortCandidates);
			LayoutData.SetupItemMapping(adapter, layout, PortCandidateSet.NodePortCandidateSetDpKey, nodePortCandidateSets);
			LayoutData.SetupConstant(adapter, AbortHandler.AbortHandlerDpKey, abortHandler);
		}
	}
}
