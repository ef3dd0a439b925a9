using System.Collections.Generic;

namespace zaldaNia.Layout.Router.Polyline {
	/// <summary>
	/// Per-edge settings of the polyline <see cref="EdgeRouter"/>: the minimum lengths and
	/// distances the route should keep, the points it should pass, and the
	/// <see cref="PenaltySettings"/> that weigh violations. The router's
	/// <see cref="EdgeRouter.DefaultEdgeLayoutDescriptor"/> applies to every edge without its own
	/// descriptor (<see cref="EdgeRouter.EdgeLayoutDescriptorDpKey"/>).
	/// </summary>
	public class EdgeLayoutDescriptor {
		private PenaltySettings penaltySettings = new PenaltySettings();

		public EdgeLayoutDescriptor() {
			MinimumFirstSegmentLength = 5.0;
			MinimumLastSegmentLength = 10.0;
			MinimumEdgeToEdgeDistance = 3.0;
			MinimumNodeCornerDistance = 3.0;
			MonotonicPathRestriction = MonotonicPathRestriction.None;
		}

		/// <summary>The minimum length of the first segment, at the source.</summary>
		public double MinimumFirstSegmentLength { get; set; }

		/// <summary>The minimum length of the last segment, at the target.</summary>
		public double MinimumLastSegmentLength { get; set; }

		/// <summary>The minimum distance this edge keeps to other edges.</summary>
		public double MinimumEdgeToEdgeDistance { get; set; }

		/// <summary>The minimum distance between a bend of this edge and a node's corner.</summary>
		public double MinimumNodeCornerDistance { get; set; }

		/// <summary>Whether the route has to be monotonic in the horizontal or vertical direction.</summary>
		public MonotonicPathRestriction MonotonicPathRestriction { get; set; }

		/// <summary>
		/// Whether an edge between a group node and its content runs directly, without leaving the
		/// group first.
		/// </summary>
		public bool DirectGroupContentEdgeRouting { get; set; }

		/// <summary>
		/// The points (<c>YPoint</c>) the route has to pass in this order, or <c>null</c>.
		/// </summary>
		public IList<object> IntermediateRoutingPoints { get; set; }

		/// <summary>The penalties for this edge's route; never <c>null</c>.</summary>
		public PenaltySettings PenaltySettings {
			get { return penaltySettings; }
			set { penaltySettings = value ?? new PenaltySettings(); }
		}

		/// <summary>
		/// Returns a copy with copied penalty settings and its own list of routing points, so
		/// changes to the copy leave this descriptor alone.
		/// </summary>
		public virtual EdgeLayoutDescriptor CreateCopy() {
			EdgeLayoutDescriptor copy = (EdgeLayoutDescriptor)MemberwiseClone();
			copy.penaltySettings = penaltySettings.CreateCopy();
			if (IntermediateRoutingPoints != null) {
				copy.IntermediateRoutingPoints = new List<object>(IntermediateRoutingPoints);
			}
			return copy;
		}
	}
}
