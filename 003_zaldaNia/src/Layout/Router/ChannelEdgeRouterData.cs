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
	/// Holds the edges the channel router should route, their port constraints and candidates, and
	/// an abort handler.
	/// </summary>
	public class ChannelEdgeRouterData: LayoutData {
		//! <summary>
		//! Field for storing the affected edges.
		//! </summary>
		private ItemCollection<IEdge> affectedEdges;
		/// <summary>
		/// Data provider for data used by the <seealso cref="ChannelEdgeRouter.AffectedEdgesDpKey"/>
		/// DpKey facility of the <see cref="ChannelEdgeRouter"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="ChannelEdgeRouter.AffectedEdgesDpKey"/> for more detail.
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemCollection<IEdge> AffectedEdges {
			// The first read creates and keeps an empty collection; Apply registers only what was
			// added through this instance.
			get { return affectedEdges ?? (affectedEdges = new ItemCollection<IEdge>()); }
			set { affectedEdges = value; }
		}

		//! <summary>
		//! Field for storing the abort handler.
		//! </summary>
		private AbortHandler abortHandler;
		/// <summary>
		/// Data provider for data used by the 
		/// <seealso cref="AbortHandler.AbortHandlerDpKey"/> 
		/// DpKey facility of several layout algorithms.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The default value is a new instance of <see cref="AbortHandler"/>.
		/// </para>
		/// </remarks>
		[CanBeNull]
		public AbortHandler AbortHandler {
			get { return abortHandler ?? (abortHandler = new AbortHandler()); }
			set { abortHandler = value; }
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
		[NotNull]
		public ItemMapping<IEdge, ICollection< PortCandidate>> SourcePortCandidates {
			get {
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
		[NotNull]
		public ItemMapping<IEdge, ICollection<PortCandidate>> TargetPortCandidates {
			get {
				return targetPortCandidates ?? (targetPortCandidates = new ItemMapping<IEdge, ICollection<PortCandidate>>());
			}
			set { targetPortCandidates = value; }
		}

		//! <summary>
		//! <p>Applies this data provider.</p>
		//! <p>This method is called by the adapter, it should not be called by clients, usually.</p>
		//! </summary>
		//! <param name="adapter">the adapter invoking this method that will also execute the algorithm later</param>
		//! <param name="layout">the algorithm that will be executed later</param>
		//! <param name="layoutGraph">the graph instance to be laid out</param>
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph) {
			// Fields that were never touched go through as null.
			SetupItemMapping(adapter, layout, ChannelEdgeRouter.AffectedEdgesDpKey, affectedEdges);
			SetupItemMapping(adapter, layout, PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraints);
			SetupItemMapping(adapter, layout, PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraints);
			SetupItemMapping(adapter, layout, PortCandidate.SourcePortCandidateCollectionDpKey, sourcePortCandidates);
			SetupItemMapping(adapter, layout, PortCandidate.TargetPortCandidateCollectionDpKey, targetPortCandidates);
			SetupConstant(adapter, AbortHandler.AbortHandlerDpKey, abortHandler);
		}
	}
}
