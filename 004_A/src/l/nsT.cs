/*
 * Adds a boolean mark to each edge, kept in the Avg record that iR supplies as the per-edge
 * object. A node is marked by setting its QC value to 3.
 */
namespace l {
	internal sealed class nsT : nsC {
		public nsT(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph) {
		}
		public bool a(Dp edge) {
			return ((Avg) QQ(edge)).a();
		}
		public void QV(Dp edge) {
			((Avg) QQ(edge)).a(true);
		}
		protected override AvA iR() {
			return new Avg(this);
		}
		public bool a(DH node) {
			return QC(node) == 3;
		}
		public void QV(DH node) {
			il(node, 3);
		}
		public sealed class Avg : AvA {
			private bool marked;
			private readonly nsT owner;
			internal Avg(nsT graph) : base(graph) {
				owner = graph;
			}
			public bool a() {
				return marked;
			}
			public void a(bool value) {
				marked = value;
			}
		}
	}
}
