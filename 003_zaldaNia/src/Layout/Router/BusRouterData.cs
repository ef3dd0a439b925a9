using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Annotations;
using zaldaNia.Layout;
using zaldaNia.Graph;
using Key = System.Object;

namespace zaldaNia.Layout.Router {
	/// <summary>
	/// Holds the settings for a bus routing run: which edges are routed, their bus descriptors,
	/// port constraints, port candidates and an abort handler.
	/// </summary>
	public class BusRouterData: LayoutData {
		//! <summary>
		//! Field for storing the affected edges.
		//! </summary>
		private DpKeyItemCollection<IEdge> affectedEdges;
		/// <summary>
		/// Data provider for data used by the <see cref="BusRouter.DefaultAffectedEdgesDpKey"/> DpKey facility of 
		/// <see cref="zaldaNia.Layout.Router.BusRouter"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Router.BusRouter.DefaultAffectedEdgesDpKey"/> for more detail.
		/// </para>
		/// </remarks>
		[NotNull]
		public DpKeyItemCollection<IEdge> AffectedEdges {
			// The created collection is bound to the router's default affected-edges key, so a
			// collection assigned through the setter has to carry its own key.
			get { return affectedEdges ?? (affectedEdges = new DpKeyItemCollection<IEdge>{ DpKey = BusRouter.DefaultAffectedEdgesDpKey }); }
			set { affectedEdges = value; }
		}

		//! <summary>
		//! Field for storing the bus descriptors.
		//! </summary>
		private ItemMapping<IEdge, BusDescriptor> edgeDescriptors;
		///<summary>
		/// Data provider for data used by the 
		/// <seealso cref="zaldaNia.Layout.Router.BusRouter.EdgeDescriptorDpKey"/> DpKey facility of <see cref="zaldaNia.Layout.Router.BusRouter"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Router.BusRouter.EdgeDescriptorDpKey"/> for more detail.
		/// </para>
		/// <para>
		/// The default data provider is an empty instance.
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemMapping<IEdge, BusDescriptor> EdgeDescriptors {
			// Each edge maps to the bus descriptor that places it on a bus.
			get { return edgeDescriptors ?? (edgeDescriptors = new ItemMapping<IEdge, BusDescriptor>()); }
			set { edgeDescriptors = value; }
		}
		
		//! <summary>
		//! Field for storing the source port constraints.
		//! </summary>
		private ItemMapping<IEdge, PortConstraint> sourcePortConstraints;
		/// <summary>
		/// Data provider for data used by the 
		/// <seealso cref="PortConstraintKeys.SourcePortConstraintDpKey"/> 
		/// DpKey facility of several layout algorithms with port constraint support.
		/// </summary>
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> SourcePortConstraints {
			get {
				return sourcePortConstraints ?? (sourcePortConstraints = new ItemMapping<IEdge, PortConstraint>());
			}
			set { sourcePortConstraints = value; }
		}

		//! <summary>
		//! Field for storing the target port constraints.
		//! </summary>
		private ItemMapping<IEdge, PortConstraint> targetPortConstraints;
		/// <summary>
		/// Data provider for data used by the 
		/// <seealso cref="PortConstraintKeys.TargetPortConstraintDpKey"/> 
		/// DpKey facility of several layout algorithms with port constraint support.
		/// </summary>
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> TargetPortConstraints {
			get {
				return targetPortConstraints ?? (targetPortConstraints = new ItemMapping<IEdge, PortConstraint>());
			}
			set { targetPortConstraints = value; }
		}

		//! <summary>
		//! Field for storing the source port candidates.
		//! </summary>
		private ItemMapping<IEdge, ICollection<PortCandidate>> sourcePortCandidates;
		/// <summary>
		/// Data provider for data used by the 
		/// <seealso cref="PortCandidate.SourcePortCandidateCollectionDpKey"/> 
		/// DpKey facility of several layout algorithms with port candidate support.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="PortCandidate.SourcePortCandidateCollectionDpKey"/> for more detail.
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemMapping<IEdge, ICollection< PortCandidate>> SourcePortCandidates {
			get {
				// An edge may map to several allowed source ports; the mapping value is a whole
				// collection rather than a single candidate.
				return sourcePortCandidates ?? (sourcePortCandidates = new ItemMapping<IEdge, ICollection<PortCandidate>>());
			}
			set { sourcePortCandidates = value; }
		}

		//! <summary>
		//! Field for storing the target port candidates.
		//! </summary>
		private ItemMapping<IEdge, ICollection<PortCandidate>> targetPortCandidates;
		/// <summary>
		/// Data provider for data used by the 
		/// <seealso cref="PortCandidate.TargetPortCandidateCollectionDpKey"/> 
		/// DpKey facility of several layout algorithms with port candidate support.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="PortCandidate.TargetPortCandidateCollectionDpKey"/>
		/// for more detail.
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemMapping<IEdge, ICollection<PortCandidate>> TargetPortCandidates {
			get {
				return targetPortCandidates ?? (targetPortCandidates = new ItemMapping<IEdge, ICollection<PortCandidate>>());
			}
			set { targetPortCandidates = value; }
		}

		//! <summary>
		//! Field for storing the node port candidate sets.
		//! </summary>
		private ItemMapping<INode, PortCandidateSet> nodePortCandidateSets;
		/// <summary>
		/// Data provider for data used by the 
		/// <seealso cref="PortCandidateSet.NodePortCandidateSetDpKey"/> 
		/// DpKey facility of several layout algorithms with port candidate support.
		/// </summary>
		[NotNull]
		public ItemMapping<INode, PortCandidateSet> NodePortCandidateSets {
			get {
				// Candidate sets belong to nodes, not edges, and apply to every edge at that node.
				return nodePortCandidateSets ?? (nodePortCandidateSets = new ItemMapping<INode, PortCandidateSet>());
			}
			set { nodePortCandidateSets = value; }
		}

		//! <summary>
		//! Field for storing the AbortHandler.
		//! </summary>
		private AbortHandler abortHandler;
		 /// <summary>
		 ///  Data provider for the <seealso cref="zaldaNia.Algorithms.AbortHandler.AbortHandlerDpKey"/> DpKey facility of all
		 ///  layout algorithms.
		 /// </summary>
		 /// <remarks>
		 /// <para>
		 /// The default value is a new <see cref="zaldaNia.Algorithms.AbortHandler"/> instance.
		 /// </para>
		 /// </remarks>
		[CanBeNull]
		public AbortHandler AbortHandler {
			get { return abortHandler ?? (abortHandler = new AbortHandler()); }
			set { abortHandler = value; }
		}

		//! <summary>
		//! <p>Applies this data provider.</p>
		//! <p>This method is called by the adapter, it should not be called by clients, usually.</p>
		//! </summary>
		//! <param name="adapter">the adapter invoking this method that will also execute the algorithm later</param>
		//! <param name="layout">the algorithm that will be executed later</param>
		//! <param name="layoutGraph">the graph instance to be laid out.</param>
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph) {
			// The affected edges are registered through the DpKey-aware helper, which uses the key
			// the collection carries as well as the one passed in.
			SetupItemMapping(adapter, layout, BusRouter.DefaultAffectedEdgesDpKey, affectedEdges);
			SetupItemMapping(adapter, layout, BusRouter.EdgeDescriptorDpKey, edgeDescriptors);
			SetupItemMapping(adapter, layout, PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraints);
			SetupItemMapping(adapter, layout, PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraints);
			SetupItemMapping(adapter, layout, PortCandidate.SourcePortCandidateCollectionDpKey, sourcePortCandidates);
			SetupItemMapping(adapter, layout, PortCandidate.TargetPortCandidateCollectionDpKey, targetPortCandidates);
			// Node candidate sets are registered after the edge candidates, but each one sits
			// under its own key, so the order has no effect on lookups.
			SetupItemMapping(adapter, layout, PortCandidateSet.NodePortCandidateSetDpKey, nodePortCandidateSets);
			SetupConstant(adapter, AbortHandler.AbortHandlerDpKey, abortHandler);
		}
	}
}
