using zaldaNia.jalsaTro.Algorithms;

namespace l {
	/// <summary>
	/// Small utility class that provides access to the 'final' logic of an edge:
	/// whether or not it has already been computed.
	/// </summary>
	internal sealed class FinalityData : FWF {
		public FinalityData(Graph graph) : base(graph) {
		}

		// the final logic of edges
		public bool IsFinal(Fz edge) {
			return ((EdgeInfo) oo(edge)).IsFinal();
		}

		/// <summary>
		/// Finality of an edge is one-way here: nothing in this class clears it.
		/// </summary>
		public void SetFinal(Fz edge) {
			((EdgeInfo) oo(edge)).SetFinal(true);
		}

		/// <summary>
		/// Each edge's data slot is an EdgeInfo, so the casts in the edge methods rely on this
		/// override.
		/// </summary>
		protected override TUj MW() {
			return new EdgeInfo(this);
		}

		// the final logic of nodes
		public bool IsFinal(uA node) {
			// A node counts as final only when its shared state value equals 3; any other state
			// value reads as not final.
			return oC(node) == 3;
		}

		public void SetFinal(uA node) {
			MU(node, 3);
		}

		public sealed class EdgeInfo : TUj {
			private bool isFinal;
			private readonly FinalityData owner;

			public bool IsFinal() {
				return isFinal;
			}
			public void SetFinal(bool value) {
				isFinal = value;
			}

			internal EdgeInfo(FinalityData data) : base(data) {
				owner = data;
			}
		}
	}
}
