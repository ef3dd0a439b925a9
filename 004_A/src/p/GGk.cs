/*
 * Runs the layout phase for a GfR representation. It builds a network graph and calls N to compute
 * a bend string for each edge. It can then straighten edges with GeR before applying the bends
 * through bvo.A from the first edge. The maps on the network graph and the bends map on F are
 * released before iN returns, and b0 must be called first.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace p
{
	internal sealed partial class GGk : GVZ
	{
		protected Graph F;
		protected GfR bvo;
		private WV bvp;
		private WV W;
		private int k;
		private bool bvr;
		private static double J = 0.001;
		private static readonly int? B = 0;
		private static readonly int? l = 1;
		private static readonly int? bvq = 3;
		
		public int b1() => k;

		public void b0(GfR value)
		{
			this.bvo = value;
			this.F = this.bvo.p();
		}

		public void iN()
		{
			Wd.O(this, 1, "------->>> Entering Layout Phase");
			var total = new GM();
			var construction = new GM();
			var graph = new Graph();
			var nodeMap = graph.Uk();
			var edgeArcs = graph.UV();
			var nodeArcs = graph.UV();
			s(graph, nodeMap, edgeArcs, nodeArcs);
			Wd.O(this, 3, yu.R<object, object>("Prof: ---> Constructing network took ", construction, '\u0265', 597));
			var bends = this.F.UV();
			this.N(graph, nodeMap, edgeArcs, nodeArcs, bends);
			// Straightening runs only after a(true), and always before the bends are applied.
			if (this.bvr)
			{
			    var straightener = new GeR();
			    var selection = this.F.lm(Gej.e);
			    var edgeInfo = this.bvo.o();
			    straightener.I(this.bvo, new jPx(bends, selection, edgeInfo));
			}
			this.bvo.A(bends, this.F.Ue().e, Gkf.k);
			this.F.UY(bends);
			graph.Uj(nodeMap);
			graph.UY(edgeArcs);
			graph.UY(nodeArcs);
			Wd.O(this, 1, yu.R<object, object>("Prof: -> Total running time of layout Phase: ", total, '\u0337', 775));
			Wd.O(this, 1, "<<<------- Leaving Layout Phase");
		}

		/// <summary>
		/// J, which is 0.001, is added to the count before bQ.v and We.Wj turn it into the number
		/// of symbols to append.
		/// </summary>
		private static void s(System.Text.StringBuilder builder, double count, char symbol)
		{
			var num = We.Wj(bQ.v(count + J, 766, 687));
			for (var i = 0; i < num; i++)
			{
			    GsV.C<System.Text.StringBuilder>(builder, symbol, 685, 706);
			}
		}

		public bool a() => bvr;

		public void a(bool value) => bvr = value;
		private sealed class jPx : uW
		{
			private readonly WV bends;
			private readonly Gt selection;
			private readonly Guc edgeInfo;
			public jPx(WV bends, Gt selection, Guc edgeInfo)
			{
			    this.bends = bends;
			    this.selection = selection;
			    this.edgeInfo = edgeInfo;
			}

			/// <summary>
			/// An edge is accepted when Rc.Qm.E of its bend string is above zero. It is also
			/// accepted when the selection accepts edgeInfo.y of the edge, or else edgeInfo.y of
			/// edgeInfo.x of the edge.
			/// </summary>
			public override bool z(object item)
			{
			    GZ edge = (GZ) item;
			    if (Rc.Qm.E<string>((string) bends.g(edge), 867, '\u031B') <= 0 && !selection.z(edgeInfo.y(edge)))
			    {
			        return selection.z(edgeInfo.y(edgeInfo.x(edge)));
			    }
			    return true;
			}
		}
	}

}
