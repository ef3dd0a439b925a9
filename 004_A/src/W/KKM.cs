/*
 * Turns a min-cost flow solution into edge bends and angle values for the planar representation
 * held in planarInfo. Xk allocates a result map on graph and calls c. c builds a flow network
 * through X, p solves it with networkSolver and writes one bend string per edge into the result,
 * and y post-processes the result when postProcess is set. Xk then applies the result with
 * planarInfo.J from the first edge and releases it. b0 must run first, because it supplies both
 * planarInfo and graph.
 */
using System.Text;
using zaldaNia.jalsaTro.Algorithms;
namespace W{
	internal partial class KKM:KKi {
		protected Graph graph;
		protected Kwp planarInfo;
		protected sp edgeArcs;
		protected sp rightArcs;
		protected sp leftArcs;
		protected sp startArcs;
		protected sp endArcs;
		protected sp lowerBounds;
		protected sp upperBounds;
		protected int bendCount;
		protected bool extendedMode;
		protected KwB networkSolver;
		bool postProcess;
		public KKM() {
			networkSolver = new Kwr();
		}
		public virtual void b0(Kwp value) {
			planarInfo = value;
			graph = value.p();
		}
		public virtual bool c() {
			return extendedMode;
		}
		public virtual void b(bool value) {
			extendedMode = value;
		}
		public virtual bool b() {
			return postProcess;
		}
		public virtual void c(bool value) {
			postProcess = value;
		}
		public virtual void a(KwB value) {
			networkSolver = value;
		}
		public virtual int b1() {
			return bendCount;
		}
		public virtual void Xk() {
			sp result = graph.Jq();
			c(result);
			planarInfo.J(result, graph.A().D, KwM.n);
			graph.Of(result);
		}
		public virtual void c(sp result) {
			Graph network = new Graph();
			sp arcData = network.Jq();
			su firstList = new su();
			su secondList = new su();
			si nodeData = network.Jh();
			sH[] terminals = new sH[2];
			// The collections created above are handed to X, and its return value becomes the
			// supply that p passes to the solver together with terminals[0] and terminals[1].
			int supply = X(network, arcData, firstList, terminals, nodeData, secondList);
			p(network, supply, arcData, terminals, firstList, secondList, result, nodeData);
			if (postProcess) {
				y(planarInfo, result);
			}
			// Only the network-side maps are released here, because result belongs to the caller.
			network.Of(arcData);
			network.OJ(nodeData);
		}
		///<summary>
		/// Solves the flow network and derives the bends of each edge from the flow.
		///</summary>
		//--------------------------------------------------------------
		protected virtual double p(Graph network, int supply, sp arcData, sH[] terminals, su firstList, su secondList, sp result, si nodeData) {
			Ko timer = new Ko();
			sp flow = network.Jq();
			// p reads lowerBounds, upperBounds and the five arc maps but never sets them, so they
			// must be filled before it is called. Lookups in edgeArcs are not null-checked, so
			// every edge and its ij counterpart need an entry there.
			double cost = networkSolver.H(network, terminals[0], terminals[1], arcData, flow, supply, firstList, secondList, lowerBounds, upperBounds);
			sY.C(this, KlJ.r<object, object>("---> Solving Network took ", timer, 735, 'ʂ'));
			timer.u();
			bendCount = 0;
			StringBuilder sb = new StringBuilder(12);
			sK edges = graph.A();
			while (edges.W) {
				Kz edge = edges.D;
				Kz reverse = planarInfo.ij(edges.D);
				KHr.OVa.p<StringBuilder>(sb, 0, 723, 'ˇ');
				object arc = leftArcs.D(edge);
				int leftOut = arc != null ? flow.U(arc) : 0;
				arc = rightArcs.D(edge);
				int rightOut = arc != null ? flow.U(arc) : 0;
				// The flows are written in a fixed order: the edge's right and left arcs, the
				// reverse and edge flows, then the reverse's left and right arcs. For example,
				// rightOut 1, reverseFlow 2, rightIn 1 and all others 0 give "<>>>".
				AppendRepeated(sb, rightOut, '<');
				AppendRepeated(sb, leftOut, '>');
				int edgeFlow = flow.U(edgeArcs.D(edge));
				int reverseFlow = flow.U(edgeArcs.D(reverse));
				AppendRepeated(sb, reverseFlow, '>');
				AppendRepeated(sb, edgeFlow, '<');
				arc = leftArcs.D(reverse);
				int leftIn = arc != null ? flow.U(arc) : 0;
				arc = rightArcs.D(reverse);
				int rightIn = arc != null ? flow.U(arc) : 0;
				AppendRepeated(sb, leftIn, '<');
				AppendRepeated(sb, rightIn, '>');
				bendCount += Ksz.l<StringBuilder>(sb, 560, 'ɝ');
				result.V(edge, JX.w<object>(sb, 'ǎ', 391));
				arc = startArcs.D(edge);
				int startValue = arc != null ? flow.U(arc) : 0;
				arc = endArcs.D(edge);
				int endValue = arc != null ? flow.U(arc) : 0;
				// Missing start or end arcs count as 0. For example, start 2 and end 1 store 2.
				planarInfo.YU(edge, startValue - endValue + 1);
				edges.V();
			}
			sY.I(this, 1, KlJ.r<object, object>("Number of bends: ", bendCount / 2, 9, 'T'));
			bendCount /= 2;
			sY.I(this, 3, KlJ.r<object, object>("---> Parsing Network solution took ", timer, 683, '˶'));
			// These five maps are released here, so they must be rebuilt before p is called again.
			graph.Of(startArcs);
			graph.Of(endArcs);
			graph.Of(edgeArcs);
			graph.Of(rightArcs);
			graph.Of(leftArcs);
			return cost;
		}
		/// <summary>
		/// A count of zero or less appends nothing.
		/// </summary>
		protected static void AppendRepeated(StringBuilder sb, int count, char c) {
			int i = 0;
			while (i < count) {
				KlK.Oww.V<StringBuilder>(sb, c, 741, 669);
				i++;
			}
		}
		protected static readonly int? Zero = 0;
		protected static readonly int? One = 1;
		protected static readonly int? Three = 3;
	}
}
