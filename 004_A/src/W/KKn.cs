using System.Text;
using zaldaNia.jalsaTro.Algorithms;
namespace W{
	/// <summary>
	/// Layout phase of the Kandinsky orthogonal layout: the bends of the edges
	/// are computed by solving a min-cost flow network over nodes and faces.
	/// </summary>
	//============================================================
	internal sealed class KKn:KKi {
		protected Graph graph;
		protected Kwp planarInfo;
		/// <summary>
		/// BuildNetwork fills these maps and SolveNetwork reads them. faceArcs holds each edge's
		/// bend arc, and nodeArcs holds its angle arc when the edge's F node has a network node.
		/// </summary>
		sp faceArcs;
		sp nodeArcs;
		int bendCount;
		bool applyFilter;
		public KKn() {
		}
		//-------------------------------------------------------------
		public int b1() {
			return bendCount;
		}
		//------------------------------------------------------------
		public void b0(Kwp value) {
			planarInfo = value;
			graph = planarInfo.p();
		}
		//--------------------------------------------------------------
		public void Xk() {
			sY.I(this, 1, "------->>> Entering Layout Phase");
			Ko totalTimer = new Ko();
			Ko timer = new Ko();
			Graph network = new Graph();
			si supply = network.Jh();
			sp cost = network.Jq();
			sp capacity = network.Jq();
			BuildNetwork(network, supply, cost, capacity);
			sY.I(this, 3, KlJ.r<object, object>("Prof: ---> Constructing network took ", timer, 326, 'ě'));
			sp bends = graph.Jq();
			SolveNetwork(network, supply, cost, capacity, bends);

			if (applyFilter) {
				KXp processor = new KXp();
				Kg blocked = graph.Hj(Kfz.k);
				KcX layoutInfo = planarInfo.o();
				processor.h(planarInfo, new BendFilter(bends, blocked, layoutInfo));
			}
			planarInfo.J(bends, graph.A().D, KwM.n);
			graph.Of(bends);
			network.OJ(supply);
			network.Of(cost);
			network.Of(capacity);
			sY.I(this, 1, KlJ.r<object, object>("Prof: -> Total running time of layout Phase: ", totalTimer, 854, '̋'));
			sY.I(this, 1, "<<<------- Leaving Layout Phase");
		}
		//------------------------------------------------------------
		void BuildNetwork(Graph network, si supply, sp cost, sp capacity) {
			// Bend arcs into unblocked faces get capacity 4 * graph.M; for example, M = 10 gives
			// 40.
			int? unlimited = 4 * graph.M;
			sH source = network.q();
			sH sink = network.q();
			nodeArcs = graph.Jq();
			faceArcs = graph.Jq();
			si nodeToNetwork = graph.Jh();
			Kwu faceToNetwork = planarInfo.J();
			Kg blocked = graph.Hj(Kfz.k);

			sc nodes = graph.S();
			while (nodes.W) {
				sH node = nodes.I;
				if (node.I < 4) {
					sH networkNode = network.q();
					supply.V(networkNode, Zero);
					Kz arc = network.c(source, networkNode);
					cost.V(arc, Zero);
					capacity.T(arc, 4 - node.I);
					nodeToNetwork.V(node, networkNode);
				}
				nodes.V();
			}

			KwT faces = planarInfo.F();
			while (faces.W) {
				Kwo face = faces.hd();
				sH faceNode = network.q();
				supply.V(faceNode, Zero);
				// Inner faces with A().c below 4 draw 4 - c from the source, and those above 4
				// send c - 4 to the sink. For example, c = 3 gets a source arc of 1 and c = 6 a
				// sink arc of 2, while c = 4 gets neither. The face planarInfo.y() sends c + 4 to
				// the sink, for example 9 when c = 5.
				if (face.A().c < 4 && planarInfo.y() != face) {
					Kz arc = network.c(source, faceNode);
					cost.V(arc, Zero);
					capacity.T(arc, 4 - face.A().c);
				}
				if (face.A().c > 4 && planarInfo.y() != face) {
					Kz arc = network.c(faceNode, sink);
					cost.V(arc, Zero);
					capacity.T(arc, face.A().c - 4);
				}
				if (planarInfo.y() == face) {
					Kz arc = network.c(faceNode, sink);
					cost.V(arc, Zero);
					capacity.T(arc, face.A().c + 4);
				}
				faceToNetwork.Yf(face, faceNode);
				faces.V();
			}

			faces = planarInfo.F();
			while (faces.W) {
				Kwo face = faces.hd();
				// This lookup needs every face to have its network node already, which is why this
				// loop comes after the previous one.
				sH faceNode = (sH) faceToNetwork.D(face);
				sK edges = face.A();
				while (edges.W) {
					Kz edge = edges.D;
					Kwo opposite = planarInfo.I(planarInfo.ij(edge));
					sH oppositeNode = (sH) faceToNetwork.D(opposite);
					Kz bendArc = network.c(faceNode, oppositeNode);
					cost.V(bendArc, One);
					faceArcs.V(edge, bendArc);
					// A blocked opposite face gets a zero-capacity bend arc, so no bend flow
					// reaches it.
					if (blocked.C(opposite)) {
						capacity.V(bendArc, Zero);
					} else {
						capacity.V(bendArc, unlimited);
					}
					sH nodeNode = (sH) nodeToNetwork.D(edge.F);
					if (nodeNode != null) {
						Kz angleArc = network.c(nodeNode, faceNode);
						cost.V(angleArc, Zero);
						capacity.V(angleArc, Three);
						nodeArcs.V(edge, angleArc);
					}
					edges.V();
				}
				faces.V();
			}
			graph.OJ(nodeToNetwork);

			// The source supply equals the sum of the source arc capacities and the sink takes the
			// negative of it.
			int total = 0;
			sK sourceArcs = source.JJ();
			while (sourceArcs.W) {
				total += capacity.U(sourceArcs.D);
				sourceArcs.V();
			}
			supply.T(source, total);
			supply.T(sink, -total);
		}
		//------------------------------------------------------------
		void SolveNetwork(Graph network, si supply, sp cost, sp capacity, sp bends) {
			Ko timer = new Ko();
			bendCount = 0;
			sp flow = network.Jq();
			KMX solver = new KMX();
			solver.p(network, (Kg) null, (Kg) capacity, (Kg) cost, (Kg) supply, flow, (si) null);
			sY.I(this, 3, KlJ.r<object, object>("Prof: ---> Solving Network took ", timer, 161, 'ü'));
			timer.u();
			sY.I(this, 5, "Bends of edges: ");
			sK edges = graph.A();
			while (edges.W) {
				Kz edge = edges.D;
				StringBuilder sb = new StringBuilder();
				int forward = flow.U(faceArcs.D(edge));
				int backward = flow.U(faceArcs.D(planarInfo.ij(edge)));
				// Backward flow is written as '>' before forward flow as '<'. For example, forward
				// 2 and backward 1 give "><<".
				AppendRepeated(sb, backward, '>');
				AppendRepeated(sb, forward, '<');
				bendCount += Ksz.l<StringBuilder>(sb, 647, '˪');
				bends.V(edge, JX.w<object>(sb, 'Ð', 153));
				if (edge.F.I >= 4) {
					planarInfo.YU(edge, 1);
				} else {
					// Angle arcs have capacity 3, so the stored value stays between 1 and 4.
					int angle = flow.U(nodeArcs.D(edge));
					planarInfo.YU(edge, angle + 1);
				}
				edges.V();
			}
			bendCount /= 2;
			sY.I(this, 1, "Stat: Number of bends: " + bendCount);
			sY.I(this, 3, "Prof: ---> Parsing ILP solution took " + timer);
		}
		static void AppendRepeated(StringBuilder sb, double count, char c) {
			int n = sf.Ce(Kwe.Oge.F(count + Epsilon, 70, 32));
			int i = 0;
			while (i < n) {
				KlK.Oww.V<StringBuilder>(sb, c, 277, 365);
				i++;
			}
		}
		//------------------------------------------------------------
		public bool a() {
			return applyFilter;
		}
		//-------------------------------------------------------------
		public void a(bool value) {
			applyFilter = value;
		}

		static double Epsilon = 0.001;
		static readonly int? Zero = 0;
		static readonly int? One = 1;
		static readonly int? Three = 3;

		/// <summary>
		/// Captures the bend strings, the blocked marks and the layout info at construction. C
		/// casts its item to Kz, so it expects edges.
		/// </summary>
		sealed class BendFilter:cY {
			readonly sp bends;
			readonly Kg blocked;
			readonly KcX layoutInfo;
			public BendFilter(sp bends, Kg blocked, KcX layoutInfo) {
				this.bends = bends;
				this.blocked = blocked;
				this.layoutInfo = layoutInfo;
			}
			public override bool C(object item) {
				Kz edge = (Kz) item;
				if (Jw.l<string>((string) bends.D(edge), '\u0378', '͍') > 0) {
					return true;
				}
				return blocked.C(layoutInfo.S(edge)) || blocked.C(layoutInfo.S(layoutInfo.v(edge)));
			}
		}
	}
}
