namespace zaldaNia.Layout.Router.Polyline {
	/// <summary>
	/// The weights the <see cref="EdgeRouter"/>'s path search gives to each kind of violation: a
	/// path's cost adds up each penalty times the number (or the normalized length) of its
	/// violations, and the path with the lowest cost wins. A penalty of zero switches its check off.
	/// </summary>
	/// <remarks>
	/// Node crossings, port violations and invalid edge grouping weigh most, then crossings of
	/// group nodes and labels, then distances; bends weigh more than edge length. When no path is
	/// found the path search lowers these weights on a copy (<see cref="CreateCopy"/>).
	/// </remarks>
	public class PenaltySettings {
		public PenaltySettings() {
			EdgeLengthPenalty = 1.0;
			BendPenalty = 3.0;
			EdgeCrossingPenalty = 1.0;
			NodeCrossingPenalty = 30.0;
			GroupNodeCrossingPenalty = 1.0;
			NodeLabelCrossingPenalty = 30.0;
			EdgeLabelCrossingPenalty = 0.0;
			MinimumEdgeToEdgeDistancePenalty = 1.0;
			MinimumNodeToEdgeDistancePenalty = 10.0;
			MinimumGroupNodeToEdgeDistancePenalty = 1.0;
			MinimumNodeCornerDistancePenalty = 10.0;
			MinimumFirstLastSegmentLengthPenalty = 5.0;
			BendsInNodeToEdgeDistancePenalty = 3.0;
			PortViolationPenalty = 300.0;
			InvalidEdgeGroupingPenalty = 300.0;
			MonotonyViolationPenalty = 30.0;
			PartitionGridCellReentrancePenalty = 10.0;
			SingleSideSelfLoopPenalty = 0.0;
		}

		/// <summary>The penalty for the length of an edge, normalized to the graph's size.</summary>
		public double EdgeLengthPenalty { get; set; }

		/// <summary>The penalty for each bend of an edge.</summary>
		public double BendPenalty { get; set; }

		/// <summary>The penalty for each crossing of two edges.</summary>
		public double EdgeCrossingPenalty { get; set; }

		/// <summary>The penalty for an edge crossing a regular node.</summary>
		public double NodeCrossingPenalty { get; set; }

		/// <summary>The penalty for an edge crossing a group node's border.</summary>
		public double GroupNodeCrossingPenalty { get; set; }

		/// <summary>The penalty for an edge crossing a node label.</summary>
		public double NodeLabelCrossingPenalty { get; set; }

		/// <summary>The penalty for an edge crossing an edge label.</summary>
		public double EdgeLabelCrossingPenalty { get; set; }

		/// <summary>The penalty for two edges running closer than their minimum distance.</summary>
		public double MinimumEdgeToEdgeDistancePenalty { get; set; }

		/// <summary>The penalty for an edge running closer to a node than the minimum distance.</summary>
		public double MinimumNodeToEdgeDistancePenalty { get; set; }

		/// <summary>The penalty for an edge running closer to a group node than the minimum distance.</summary>
		public double MinimumGroupNodeToEdgeDistancePenalty { get; set; }

		/// <summary>The penalty for an edge bending closer to a node's corner than the minimum distance.</summary>
		public double MinimumNodeCornerDistancePenalty { get; set; }

		/// <summary>The penalty for a first or last segment shorter than its minimum length.</summary>
		public double MinimumFirstLastSegmentLengthPenalty { get; set; }

		/// <summary>The penalty for a bend inside the minimum distance around a node.</summary>
		public double BendsInNodeToEdgeDistancePenalty { get; set; }

		/// <summary>The penalty for an edge that does not meet its port constraint or candidates.</summary>
		public double PortViolationPenalty { get; set; }

		/// <summary>The penalty for an edge that leaves its edge group.</summary>
		public double InvalidEdgeGroupingPenalty { get; set; }

		/// <summary>The penalty for a path that breaks its monotonic path restriction.</summary>
		public double MonotonyViolationPenalty { get; set; }

		/// <summary>The penalty for an edge that enters a partition grid cell a second time.</summary>
		public double PartitionGridCellReentrancePenalty { get; set; }

		/// <summary>The penalty for a self-loop whose ends lie on the same node side.</summary>
		public double SingleSideSelfLoopPenalty { get; set; }

		/// <summary>Returns a new instance with the same penalties.</summary>
		public virtual PenaltySettings CreateCopy() {
			return (PenaltySettings)MemberwiseClone();
		}
	}
}
