/*
 * An ordered list of edges, held in l, together with an integer value and a nullable limit that
 * starts at 10. ToString prints the edges separated by spaces, followed by "=value[limit]".
 */
using r;

namespace zaldaNia.Layout.Orthogonal {

	internal sealed partial class EdgeChain {

		private int value;
		private int? limit;

		public EdgeChain() {
			limit = 10;
			l = new td();
		}

		public int? Limit {
			get { return limit; }
			set { limit = value; }
		}

		public int Value {
			get { return value; }
			set { this.value = value; }
		}

		public void Add(Yz edge) {
			l.Add(edge);
		}

		public tY Edges() {
			return l.t();
		}

		/// <summary>
		/// Subtracts 2 from l.y; for example, an l.y of 5 gives 3, and anything below 2 gives a
		/// negative result.
		/// </summary>
		public int InnerEdgeCount() {
			return l.y - 2;
		}

		public override string ToString() {
			string text = string.Empty;
			for (tY cursor = Edges(); cursor.I; cursor.X()) {
				text = YiC.i<object, object, object>(text, cursor.C, " ", 'ȁ', 602);
			}
			text = Vf.L(new object[] { text, "=", value, "[", limit, "]" }, 821, 835);
			return text;
		}
	}
}
