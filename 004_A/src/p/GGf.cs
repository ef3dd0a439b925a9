/*
 * Computes bends for a GfR representation by solving a flow network with the Gke solver bvn, which
 * is Gkl by default. c builds the network through q, which returns the supply. l solves the
 * network and turns the flow on each edge's arcs into a string of '<' and '>' symbols, stored in
 * the bends map. iN wraps c, applies the bends through bvg.A starting at the first edge, and
 * releases the map. b0 must come first, since c and l read K and bvg.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace p
{
	internal partial class GGf : GVZ
	{
		protected Graph K;
		protected GfR bvg;
		protected WV bvh;
		protected WV bvi;
		protected WV y;
		protected WV X;
		protected WV Q;
		protected WV M;
		protected WV bvj;
		protected int bvk;
		private bool E;
		protected bool bvm;
		protected Gke bvn;

		public GGf()
		{
		    bvn = new Gkl();
		}

		public virtual void b0(GfR value)
		{
			this.bvg = value;
			this.K = value.p();
		}

		public virtual bool c()
		{
			return bvm;
		}

		public virtual void b(bool value)
		{
			bvm = value;
		}

		public virtual bool b()
		{
			return E;
		}

		public virtual void c(bool value)
		{
			E = value;
		}

		public virtual void a(Gke value)
		{
			this.bvn = value;
		}

		public virtual int b1() => bvk;

		public virtual void iN()
		{
			var bends = K.UV();
			this.c(bends);
			bvg.A(bends, K.Ue().e, Gkf.k);
			K.UY(bends);
		}

		public virtual void c(WV bends)
		{
			var graph = new Graph();
			var costs = graph.UV();
			var sources = new WX();
			var sinks = new WX();
			var nodeMap = graph.Uk();
			var terminals = new Wc[2];
			// l must follow q, because it uses the supply that q returns.
			var supply = this.q(graph, costs, sources, terminals, nodeMap, sinks);
			this.l(graph, supply, costs, terminals, sources, sinks, bends, nodeMap);
			if (E)
			{
			    this.B(this.bvg, bends);
			}
			graph.UY(costs);
			graph.Uj(nodeMap);
		}

		protected virtual double l(Graph network, int supply, WV costs, Wc[] terminals, WX sources, WX sinks, WV bends, WQ nodeMap)
		{
			var timer = new GM();
			var flow = network.UV();
			var cost = -1.0;
			cost = bvn.l(network, terminals[0], terminals[1], costs, flow, supply, sources, sinks, M, bvj);
			Wd.d(this, yu.R<object, object>("---> Solving Network took ", timer, '\u0292', 674));
			timer.B();
			bvk = 0;
			var bendString = new System.Text.StringBuilder(12);
			var edges = K.Ue();
			while (((GA) edges).e)
			{
			    var edge = edges.e;
			    var twin = bvg.Ym(edges.e);
			    GdG.v(bendString, 0, 638, 558);
			    object arc = y.g(edge);
			    // A missing arc in y, bvi, X or Q counts as zero flow; the bvh arcs of the edge
			    // and its twin are read without that check.
			    int frontBends = arc != null ? flow.U(arc) : 0;
			    arc = bvi.g(edge);
			    int backBends = arc != null ? flow.U(arc) : 0;
			    // The append order fixes the string: back, front, twin angle, angle, twin front,
			    // twin back. Example: back 1, twin angle 2 and twin back 1, all others 0, give
			    // <>>>.
			    B(bendString, backBends, '<');
			    B(bendString, frontBends, '>');
			    int angleBends = flow.U(bvh.g(edge));
			    int twinAngleBends = flow.U(bvh.g(twin));
			    B(bendString, twinAngleBends, '>');
			    B(bendString, angleBends, '<');
			    arc = y.g(twin);
			    int twinFrontBends = arc != null ? flow.U(arc) : 0;
			    arc = bvi.g(twin);
			    int twinBackBends = arc != null ? flow.U(arc) : 0;
			    B(bendString, twinFrontBends, '<');
			    B(bendString, twinBackBends, '>');
			    this.bvk += Xb.A(bendString, 406, 423);
			    bends.V(edge, Gbc.jie.t<object>(bendString, 698, 759));
			    arc = X.g(edge);
			    int sourceFlow = arc != null ? flow.U(arc) : 0;
			    arc = Q.g(edge);
			    int targetFlow = arc != null ? flow.U(arc) : 0;
			    // Example: source flow 2 and target flow 0 store 3 through qU; with neither arc
			    // present, both count as zero and 1 is stored.
			    this.bvg.qU(edge, sourceFlow - targetFlow + 1);
			    edges.V();
			}
			// The log divides by two before bvk itself is halved, so the logged and stored counts
			// match.
			Wd.O(this, 1, yu.R<object, object>("Number of bends: ", bvk / 2, '\u0392', 930));
			bvk /= 2;
			Wd.O(this, 3, yu.R<object, object>("---> Parsing Network solution took ", timer, '\u0346', 886));
			// These five maps are released on K here, so they are not valid once l returns.
			K.UY(X);
			K.UY(Q);
			K.UY(bvh);
			K.UY(bvi);
			K.UY(y);
			return cost;
		}

		/// <summary>
		/// Appends symbol count times; a count of zero or less appends nothing.
		/// </summary>
		protected static void B(System.Text.StringBuilder builder, int count, char symbol)
		{
			for (var i = 0; i < count; i++)
			{
			    GsV.C(builder, symbol, 964, 939);
			}
		}

		protected static readonly int? bvl = 0;
		protected static readonly int? s = 1;
		protected static readonly int? G = 3;
	}

}
