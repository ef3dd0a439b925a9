using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout.Grid;

namespace zaldaNia.Layout.Partial
{
	/// <summary>
	/// Per-element options for re-arranging only part of a diagram; each option is created empty on
	/// first read, and assigning null makes the next read create a fresh one.
	/// </summary>
	public class PartialLayoutData : LayoutData
	{
		private ItemCollection<INode> affectedNodes;

		private ItemCollection<IEdge> affectedEdges;

		private ItemCollection<IEdge> directedEdges;

		private ItemMapping<INode, object> componentIds;

		private ItemMapping<INode, NodeHalo> nodeHalos;

		private ItemMapping<IEdge, PortConstraint> sourcePortConstraints;

		private ItemMapping<IEdge, PortConstraint> targetPortConstraints;

		private ItemMapping<IEdge, ICollection<PortCandidate>> sourcePortCandidates;

		private ItemMapping<IEdge, ICollection<PortCandidate>> targetPortCandidates;

		private AbortHandler abortHandler;

		private PartitionGridData partitionGridData;

		/// <summary>
		/// Gets or sets the nodes that should be re-arranged by the algorithm.
		/// </summary>
		/// <value>The collection of nodes that should be arranged by the algorithm.
		/// </value>
		[NotNull]
		public ItemCollection<INode> AffectedNodes
		{
			get
			{
				return this.affectedNodes ?? (this.affectedNodes = new ItemCollection<INode>());
			}
			set
			{
				this.affectedNodes = value;
			}
		}

		/// <summary>
		/// Gets or sets the edges that are considered by the algorithm.
		/// </summary>
		/// <value>The collection of edges that should be considered by the algorithm.
		/// </value>
		[NotNull]
		public ItemCollection<IEdge> AffectedEdges
		{
			get
			{
				return this.affectedEdges ?? (this.affectedEdges = new ItemCollection<IEdge>());
			}
			set
			{
				this.affectedEdges = value;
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

		/// <summary>
		/// Gets or sets a mapping descriptor that maps nodes to opaque identifiers 
		/// that determine the parts of the layout.
		/// </summary>
		/// <value>The map of the node component ids.
		/// This provider defaults to an automatically created map.
		/// </value>
		[NotNull]
		public ItemMapping<INode, object> ComponentIds
		{
			get
			{
				return this.componentIds ?? (this.componentIds = new ItemMapping<INode, object>());
			}
			set
			{
				this.componentIds = value;
			}
		}

		/// <summary>
		/// Gets or sets a mapping that enhances the bounding box of the nodes
		/// by a distance on each side.
		/// </summary>
		/// <value>The map of the node halos.
		/// This provider defaults to an automatically created map.
		/// </value>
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

		/// <summary>
		/// Gets or sets the constraints for the source port of this edge
		/// that is located adjacent to its source node.
		/// </summary>
		/// <value>The map of the port constraints for the source ports.
		/// This provider defaults to an automatically created map.
		/// </value>
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> SourcePortConstraints
		{
			get
			{
				return this.sourcePortConstraints ?? (this.sourcePortConstraints = new ItemMapping<IEdge, PortConstraint>());
			}
			set
			{
				this.sourcePortConstraints = value;
			}
		}

		/// <summary>
		/// Gets or sets the constraints of the target port of this edge
		/// that is located adjacent to its target node.
		/// </summary>
		/// <value>The map of the port constraints for the target ports.
		/// This provider defaults to an automatically created map.
		/// </value>
		[NotNull]
		public ItemMapping<IEdge, PortConstraint> TargetPortConstraints
		{
			get
			{
				return this.targetPortConstraints ?? (this.targetPortConstraints = new ItemMapping<IEdge, PortConstraint>());
			}
			set
			{
				this.targetPortConstraints = value;
			}
		}

		/// <summary>
		/// Gets or sets the candidates for the source port of this edge
		/// that is located adjacent to its source node.
		/// </summary>
		/// <value>The map of the port candidates for the source ports.
		/// This provider defaults to an automatically created map.
		/// </value>
		[NotNull]
		public ItemMapping<IEdge, ICollection<PortCandidate>> SourcePortCandidates
		{
			get
			{
				return this.sourcePortCandidates ?? (this.sourcePortCandidates = new ItemMapping<IEdge, ICollection<PortCandidate>>());
			}
			set
			{
				this.sourcePortCandidates = value;
			}
		}

		/// <summary>
		/// Gets or sets the candidates for the target port of this edge
		/// that is located adjacent to its target node.
		/// </summary>
		/// <value>The map of the port candidates for the target ports.
		/// This provider defaults to an automatically created map.
		/// </value>
		[NotNull]
		public ItemMapping<IEdge, ICollection<PortCandidate>> TargetPortCandidates
		{
			get
			{
				return this.targetPortCandidates ?? (this.targetPortCandidates = new ItemMapping<IEdge, ICollection<PortCandidate>>());
			}
			set
			{
				this.targetPortCandidates = value;
			}
		}

		[CanBeNull]
		public AbortHandler AbortHandler
		{
			// This getter never returns null. Even after null is assigned, a read creates a new
			// handler, so Apply then passes that handler instead of null.
			get
			{
				return this.abortHandler ?? (this.abortHandler = new AbortHandler());
			}
			set
			{
				this.abortHandler = value;
			}
		}

		[NotNull]
		public PartitionGridData PartitionGridData
		{
			// Reading this property creates grid data, and Apply then applies it. Leave it unread
			// when no partition grid is wanted.
			get
			{
				return this.partitionGridData ?? (this.partitionGridData = new PartitionGridData());
			}
			set
			{
				this.partitionGridData = value;
			}
		}

		/// <summary>
		/// Passes the backing fields, so an option that was never read or set goes through as null
		/// instead of as an empty collection or mapping.
		/// </summary>
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
		{
			// Affected nodes, affected edges and directed edges are collections of items. The
			// remaining options are per-item mappings.
			LayoutData.SetupItemMapping(adapter, layout, PartialLayout.AffectedNodesDpKey, this.affectedNodes);
			LayoutData.SetupItemMapping(adapter, layout, PartialLayout.AffectedEdgesDpKey, this.affectedEdges);
			LayoutData.SetupItemMapping(adapter, layout, PartialLayout.DirectedEdgesDpKey, this.directedEdges);
			LayoutData.SetupItemMapping(adapter, layout, PartialLayout.ComponentIdDpKey, this.componentIds);
			LayoutData.SetupItemMapping(adapter, layout, NodeHalo.NodeHaloDpKey, this.nodeHalos);
			LayoutData.SetupItemMapping(adapter, layout, PortConstraintKeys.SourcePortConstraintDpKey, this.sourcePortConstraints);
			LayoutData.SetupItemMapping(adapter, layout, PortConstraintKeys.TargetPortConstraintDpKey, this.targetPortConstraints);
			LayoutData.SetupItemMapping(adapter, layout, PortCandidate.SourcePortCandidateCollectionDpKey, this.sourcePortCandidates);
			LayoutData.SetupItemMapping(adapter, layout, PortCandidate.TargetPortCandidateCollectionDpKey, this.targetPortCandidates);
			LayoutData.SetupConstant(adapter, AbortHandler.AbortHandlerDpKey, this.abortHandler);
			// Grid data is applied last, and only when it exists, so a diagram without a grid
			// skips this step entirely.
			if (this.partitionGridData != null)
			{
				this.partitionGridData.Apply(adapter, layout, layoutGraph);
			}
		}
	}
}
