/*
 * Base pass for assigning directions to edges, configured through write-only setters before Ob
 * runs. Ob starts with c(false) and holds nodeMap for the whole pass. It then works either on a
 * caller-supplied edgeDirections map or on a temporary one. The temporary map is removed again
 * with v.PE, and nodeMap is handed back with v.Pr. Edge weights default to 1 per item unless
 * EdgeWeights is set.
 */
using r;

namespace zaldaNia.Layout.Orthogonal {

	internal partial class DirectionAssignment : zq {

		protected static readonly int? DefaultPriority = 2;

		protected tN nodeData;
		protected Yo edgeWeights;
		protected bool strict;
		private tL edgeMap;
		private tN nodeMap;
		private tL edgeDirections;
		private tL secondaryEdgeMap;

		public DirectionAssignment() {
			edgeWeights = new UnitWeightProvider();
		}

		public virtual tL EdgeDirections {
			set { edgeDirections = value; }
		}

		public virtual tL SecondaryEdgeMap {
			set { secondaryEdgeMap = value; }
		}

		public virtual Yo EdgeWeights {
			set { edgeWeights = value; }
		}

		public virtual tN NodeData {
			set { nodeData = value; }
		}

		public virtual bool Strict {
			set { strict = value; }
		}

		public override void Ob() {
			c(false);
			nodeMap = v.xm();
			if (edgeDirections != null) {
				c(edgeDirections);
			} else {
				tL directions = v.xY();
				c(directions);
				// This branch runs only without a caller map; its results live in the temporary
				// map, which is dropped on the next line.
				M.V(directions, v.xP().C, Direction.Up);
				v.PE(directions);
			}
			v.Pr(nodeMap);
		}

		private bool IsSpecial(tK node) {
			return M.Cy(node) || M.CM(node);
		}

		private sealed class UnitWeightProvider : Et {
			/// <summary>
			/// Every item gets weight 1, whatever it is.
			/// </summary>
			public override int K(object item) {
				return 1;
			}
		}
	}
}
