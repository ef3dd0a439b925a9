namespace k {
	internal abstract class cdN {
		internal zaldaNia.jalsaTro.Algorithms.Graph N;

		internal cdN() {
		}

		internal cdN(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			k(graph);
		}

		/// <summary>
		/// Abstract hook that k runs right after N is stored, so an override can already read the
		/// new graph.
		/// </summary>
		protected abstract void cX();

		/// <summary>
		/// Stores the graph before running cX, so cX always sees the new N. The one-argument
		/// constructor also goes through here, which means cX runs while the base constructor
		/// executes, before the body of any derived constructor.
		/// </summary>
		internal virtual void k(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			N = graph;
			cX();
		}

		internal abstract Hz TM(Hg node);

		internal abstract Hz cc();
	}

	/// <summary>
	/// Pairs a source and a target cde with an optional cN list D of Hd edges, a marked flag and a
	/// direction of +1 or -1.
	/// </summary>
	internal class cdU {
		internal cN D;
		private cde source;
		private cde target;
		private bool marked;
		/// <summary>
		/// Starts at +1, and each call to n flips the sign. ToString puts a leading "-" on the text
		/// while the value is negative.
		/// </summary>
		private int direction = 1;

		internal cdU(cde source, cde target, Hd edge) {
			D = new cN();
			D.Add(edge);
			this.source = source;
			this.target = target;
		}

		/// <summary>
		/// Leaves D null. cD then reports true and Z returns 0, but qX(Hd) and Th dereference D, so
		/// they need an instance built with the three-argument constructor.
		/// </summary>
		internal cdU(cde source, cde target) {
			this.source = source;
			this.target = target;
		}

		public override string ToString() {
			// The text is built from the labels of both ends. A "*" is appended when D is null,
			// and " (ne)" is appended while TT has not yet been called.
			string text = Sp.f<string, string, string>(source.cI(), "->", target.cI(), 'ŀ', 360);
			if (direction < 0) {
				text = cdp.d<string, string>("-", text, 'ģ', 'ă');
			}
			if (cD()) {
				text = cdp.d<string, string>(text, "*", 'ʶ', 'ʖ');
			}
			if (!Tm()) {
				text += " (ne)";
			}
			return text;
		}

		internal virtual cN m() {
			return D;
		}

		internal virtual void n() {
			direction *= -1;
		}

		internal virtual void O(cde node) {
			source = node;
		}

		internal virtual cde Q() {
			// When source.cr() holds, source is replaced by source.cG() and the result is kept.
			// Later calls and qX(cde) then work with the replaced node.
			if (source.cr()) {
				source = source.cG();
			}
			return source;
		}

		internal virtual bool cD() {
			return D == null;
		}

		internal virtual bool cb() {
			// True only for an instance that has an edge list and has not been marked by TT, so
			// instances built without an edge never qualify.
			return D != null && !marked;
		}

		internal virtual int ch() {
			return 1;
		}

		internal virtual cde C() {
			return target;
		}

		internal virtual int R() {
			return direction;
		}

		internal virtual void qX(Hd edge) {
			D.Add(edge);
		}

		/// <summary>
		/// Returns the opposite end. Only source is re-resolved through cr/cG first, so a node
		/// passed in must be either that resolved source or the stored target itself. Any other
		/// node throws.
		/// </summary>
		internal virtual cde qX(cde node) {
			if (source.cr()) {
				source = source.cG();
			}
			if (source == node) {
				return target;
			}
			if (target == node) {
				return source;
			}
			throw new System.Exception("The edge " + cFz.DQL.G<object>(this, 'Ʋ', 445) + " is not connected to the node " + cFz.DQL.G<object>(node, 'Œ', 349) + "!");
		}

		internal virtual int Z() {
			if (D == null) {
				return 0;
			}
			return D.j;
		}

		internal virtual Hd Th() {
			return (Hd)D.N;
		}

		internal virtual void TT() {
			marked = true;
		}

		internal virtual bool Tm() {
			return marked;
		}

		internal static double o(double y, double x, char check, int seed) {
			double result = 0d;
			int square = 0;
			int attempt = 0;
			byte[] table = Vp.tw.hT;
			char[] codes = cXd.hC;
			int state = 8;
			while (true) {
				switch (state) {
				case 0:
					state = square % 2 != 0 ? 2 : 11;
					break;
				case 2:
					state = (((check ^ seed) - 74) ^ attempt) == 0 ? 6 : 10;
					break;
				case 3:
					square = check * check;
					square = check + square;
					state = table[156];
					break;
				case 4:
					attempt++;
					square = check * check;
					square = check + square;
					state = table[156];
					break;
				case 5:
					state = codes[225] - 52712;
					break;
				case 6:
				case 9:
					result = System.Math.Atan2(y, x);
					state = 4;
					break;
				case 7:
					state = table[156];
					break;
				case 8:
					attempt = 0;
					state = 2;
					break;
				case 10:
					result = 0.639571802732999;
					state = 4;
					break;
				case 11:
					return result;
				default:
					state = 8;
					break;
				}
			}
		}
	}

	/// <summary>
	/// An element with two neighbour slots, N (side 0) and u (side 1), holding a cdU value. The
	/// methods below splice elements in and out by rewriting these slots on both sides.
	/// </summary>
	internal sealed class cdS {
		internal cdS N;
		internal cdS u;
		internal cdU ctn;

		internal cdS(cdU value, cdS first, cdS second) {
			ctn = value;
			N = first;
			u = second;
		}

		internal cdU H() {
			return ctn;
		}

		/// <summary>
		/// Given one neighbour, returns the one on the other side. Throws if the argument is in
		/// neither slot.
		/// </summary>
		internal cdS W(cdS neighbour) {
			if (neighbour == N) {
				return u;
			}
			if (neighbour == u) {
				return N;
			}
			throw new System.Exception("Link not known!");
		}

		/// <summary>
		/// Any non-zero side selects u, so callers may pass values other than 0 and 1.
		/// </summary>
		internal cdS qc(int side) {
			if (side != 0) {
				return u;
			}
			return N;
		}

		internal void cP(int side, cdS neighbour) {
			if (side == 0) {
				N = neighbour;
				return;
			}
			u = neighbour;
		}

		internal void cF(cdS oldNeighbour, cdS newNeighbour) {
			if (oldNeighbour == N) {
				N = newNeighbour;
				return;
			}
			if (oldNeighbour == u) {
				u = newNeighbour;
				return;
			}
			throw new System.Exception("Link not known!");
		}

		internal int qc(cdS neighbour) {
			if (neighbour == N) {
				return 0;
			}
			if (neighbour == u) {
				return 1;
			}
			throw new System.Exception("Element not adjacent to this element!");
		}

		/// <summary>
		/// Unlinks this element. Each neighbour gets its link to this replaced by the element on
		/// the opposite side, so N and u become adjacent. Both slots are then cleared, and the
		/// detached element is returned.
		/// </summary>
		internal cdS Q() {
			if (N != null) {
				N.cF(this, u);
			}
			if (u != null) {
				u.cF(this, N);
			}
			N = null;
			u = null;
			return this;
		}

		/// <summary>
		/// Inserts element on the side away from the given neighbour. For example, if neighbour is
		/// N, the order becomes N, this, element, old u. The element's slots are set so that side 0
		/// faces this element when it goes into u, and side 1 faces it when it goes into N.
		/// </summary>
		internal void cP(cdS neighbour, cdS element) {
			if (neighbour == N) {
				u.cF(this, element);
				element.cP(1, u);
				u = element;
				element.cP(0, this);
				return;
			}
			if (neighbour == u) {
				N.cF(this, element);
				element.cP(0, N);
				N = element;
				element.cP(1, this);
				return;
			}
			throw new System.Exception("Link not known!");
		}

		/// <summary>
		/// Splices a whole chain in on the side away from neighbour and does nothing when chain.R()
		/// is true. The old neighbour on that side is relinked to chain.Q(), the link of this
		/// element becomes chain.L(), and chain.v() is called once the splice is done.
		/// </summary>
		internal void cF(cdS neighbour, cdg chain) {
			if (!chain.R()) {
				if (neighbour == N) {
					u.cF(this, chain.Q());
					chain.qK(u);
					u = chain.L();
					chain.qS(this);
				} else if (neighbour == u) {
					N.cF(this, chain.Q());
					chain.qK(N);
					N = chain.L();
					chain.qS(this);
				} else {
					throw new System.Exception("Link not known!");
				}
				chain.v();
			}
		}

		/// <summary>
		/// Places element between this element and the current neighbour on the given side. The
		/// element's slot on that side points outward and its other slot points back here. The
		/// neighbour read here must be non-null, because its link is rewritten.
		/// </summary>
		internal cdS cF(int side, cdS element) {
			cdS current = qc(side);
			element.cP(side, current);
			element.cP(side ^ 1, this);
			current.cF(this, element);
			cP(side, element);
			return element;
		}

		internal cdS cF(int side, cdU value) {
			return cF(side, new cdS(value, null, null));
		}
	}

	internal sealed class cdF {
		/// <summary>
		/// Holds every edge that Ty took out of a parallel group, in the order they were found.
		/// </summary>
		private HU hiddenEdges;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private Hj parallelEdges;

		public cdF() {
			hiddenEdges = new HU();
		}

		/// <summary>
		/// For each node, the first edge seen towards each opposite node becomes the representative
		/// for that node pair. Later edges to the same opposite are added to the representative's
		/// HU group in parallelEdges, recorded in hiddenEdges and passed to graph.z. For example,
		/// with edges e1, e2 and e3 from A to B, e1 is kept and e2 and e3 are grouped under e1.
		/// </summary>
		public void Ty(zaldaNia.jalsaTro.Algorithms.Graph input) {
			graph = input;
			parallelEdges = graph.Hf();
			He representatives = graph.HK();
			HN nodes = graph.Hg();
			while (nodes.j) {
				Hg node = nodes.W;
				HK edges = node.j();
				while (edges.j) {
					Hd edge = edges.Q;
					Hg opposite = edge.C(node);
					Hd representative = (Hd)representatives.F(opposite);
					// An edge that is already the recorded representative is skipped rather than
					// grouped with itself.
					if (representative != edge) {
						if (representative != null) {
							if (parallelEdges.F(representative) == null) {
								parallelEdges.D(representative, new HU());
							}
							HU group = (HU)parallelEdges.F(representative);
							group.Add(edge);
							hiddenEdges.D(edge);
							graph.z(edge);
						} else {
							representatives.D(opposite, edge);
						}
					}
					edges.G();
				}
				// Clears the map entry of every opposite node of this node, so representatives
				// from one node never carry over to the next.
				HK resetEdges = node.j();
				while (resetEdges.j) {
					Hd edge = resetEdges.Q;
					Hg opposite = edge.C(node);
					representatives.D(opposite, null);
					resetEdges.G();
				}
				nodes.G();
			}
			// By the time the map goes back through graph.Uy, every entry written above has been
			// reset to null.
			graph.Uy(representatives);
		}

		public void H(cyX context, HU result) {
			HK edges = hiddenEdges.Y();
			while (edges.j) {
				result.Add(edges.Q);
				edges.G();
			}
		}

		/// <summary>
		/// Relies on Ty having run, because both graph and parallelEdges are assigned there.
		/// </summary>
		public void W() {
			graph.UU(parallelEdges);
		}
	}

	internal sealed class cdH {
	}

	internal sealed class cdV : tz, cyg {
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private HU reversedEdges;

		public cdV() {
			reversedEdges = new HU();
			graph = null;
		}

		public void hw(cyX context) {
			graph = context.k();
			Sb(graph);
			HO.u(0, "  Create reversed edges ...");
			HK edges = graph.Hq();
			edges.T();
			while (edges.j) {
				context.B(edges.Q);
				edges.D();
			}
			context.e();
			edges.T();
			context.d(context.C(edges.Q));
		}

		[System.Runtime.CompilerServices.SpecialName]
		public HU g() {
			return reversedEdges;
		}

		/// <summary>
		/// Only a call with flag false counts. The edge is added to reversedEdges and also passed
		/// to node.V.z.
		/// </summary>
		protected override void V(Hd edge, Hg node, bool flag) {
			if (!flag) {
				reversedEdges.Add(edge);
				node.V.z(edge);
			}
		}
	}

	internal sealed class cdX {
		private He layerIndex;
		private double[] layerMin;
		private double[] layerMax;
		private double[] layerCenter;
		private bool[] layerOccupied;
		private double[] layerSize;
		private double distance;

		internal cdX(double distance) {
			this.distance = distance;
		}

		/// <summary>
		/// First gives every node layer index -1 and a fresh NormalNodeData. It then hides the
		/// nodes matched by filter, the marked nodes and the edges with M set, and runs the Ud
		/// layerer on what remains. After the marked nodes are handed back through hider.W, M edges
		/// are hidden again, the marked map is registered under Oy.bcq while the sequencer runs,
		/// and then per-layer extents are measured.
		/// </summary>
		public void d(Xa graph, ya filter) {
			layerIndex = XO.i();
			cO bounds = graph.Nh();
			He nodeData = XO.i();
			Hj edgeData = XO.C();
			UN dataProvider = new LayoutDataProvider(nodeData, edgeData);
			HN allNodes = graph.Hg();
			while (allNodes.j) {
				Hg node = allNodes.W;
				layerIndex.q(allNodes.W, -1);
				re data = new NormalNodeData(null, null, null);
				nodeData.D(node, data);
				allNodes.G();
			}
			Ut layers = new LayerList(dataProvider);
			HV marked = graph.Nc(ccX.U);
			XQ hider = new XQ(graph);
			Ht markedNodes = new Ht();
			HN nodes = graph.Hg();
			while (nodes.j) {
				Hg node = nodes.W;
				if (filter.k(node)) {
					hider.KN(node);
				} else if (marked.J(node)) {
					markedNodes.Add(node);
					hider.KN(node);
				}
				nodes.G();
			}
			HK edges = graph.Hq();
			while (edges.j) {
				Hd edge = edges.Q;
				if (edge.M) {
					hider.KN(edge);
				}
				edges.G();
			}
			Ud layerer = new Ud();
			layerer.R = 30d;
			layerer.q(graph, layers, dataProvider);
			hider.W(markedNodes, true);
			HK remainingEdges = graph.Hq();
			while (remainingEdges.j) {
				Hd edge = remainingEdges.Q;
				if (edge.M) {
					hider.KN(edge);
				}
				remainingEdges.G();
			}
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).d(Oy.bcq, marked);
			OM sequencer = new OM(new SQ());
			sequencer.q(graph, layers, dataProvider);
			graph.Ux(Oy.bcq);
			layerMin = new double[layers.oy()];
			layerMax = new double[layers.oy()];
			layerSize = new double[layers.oy()];
			layerCenter = new double[layers.oy()];
			layerOccupied = new bool[layers.oy()];
			// Each layer's range starts from the graph bounds, and only unmarked nodes update
			// layerMin, layerMax and layerCenter. Marked nodes still get their layer index and
			// still feed layerSize.
			for (int layer = 0; layer < layers.oy(); layer++) {
				rN current = layers.XP(layer);
				layerMin[layer] = bounds.g;
				layerMax[layer] = bounds.R;
				int count = 0;
				HN layerNodes = current.J.R();
				while (layerNodes.j) {
					Hg node = layerNodes.W;
					layerSize[layer] = cyH.u(layerSize[layer], graph.e(node), 'Ĳ', 340);
					layerIndex.q(node, layer);
					if (!marked.J(node)) {
						count++;
						layerCenter[layer] += graph.u(node);
						layerMin[layer] = NF.xH.j(layerMin[layer], graph.W(node), 463, 'ǖ');
						layerMax[layer] = cyH.u(layerMax[layer], graph.W(node) + graph.e(node), 'j', 12);
						layerSize[layer] = cyH.u(layerSize[layer], layerMax[layer] - layerMin[layer], 'Í', 171);
					}
					layerNodes.G();
				}
				// A layer with no unmarked node stays unoccupied, and its center stays 0.
				// Otherwise the center is the average of graph.u over its unmarked nodes; for
				// example, values 10 and 30 give 20.
				if (count > 0) {
					layerOccupied[layer] = true;
					layerCenter[layer] /= count;
				}
			}
			hider.d();
		}

		public int u(Hg node) {
			return layerIndex.M(node);
		}

		/// <summary>
		/// Returns null for nodes that were never placed in a layer, whose index is still -1.
		/// Otherwise it computes a vertical band between the nearest occupied layers above and
		/// below, each kept distance away.
		/// </summary>
		public HH O(Hg node, Xa graph, He included) {
			int index = layerIndex.M(node);
			if (index < 0) {
				return null;
			}
			cO bounds = CalculateBounds(graph, node, included);
			double top = bounds.R;
			double topCenter = bounds.R;
			bool foundAbove = false;
			for (int above = index - 1; above >= 0; above--) {
				if (layerOccupied[above]) {
					top = layerMax[above] + distance;
					topCenter = layerCenter[above];
					foundAbove = true;
					break;
				}
			}
			double bottom = bounds.g;
			double bottomCenter = bounds.g;
			double emptyHeight = 0d;
			// Empty layers passed on the way down add their size plus distance to emptyHeight.
			// This amount is used only when no occupied layer exists above.
			for (int below = index + 1; below < layerOccupied.Length; below++) {
				if (layerOccupied[below]) {
					bottom = layerMin[below] - distance;
					bottomCenter = layerCenter[below];
					break;
				}
				emptyHeight += layerSize[below] + distance;
			}
			if (!foundAbove) {
				top -= emptyHeight;
				topCenter -= emptyHeight;
				bottom -= emptyHeight;
				bottomCenter -= emptyHeight;
			}
			// If the free gap cannot hold the node's height, the span between the layer centers is
			// used instead. If that is also too small, the band has exactly the node height and is
			// centered between the two centers. For example, centers 100 and 110 with height 30
			// give offset 10, so the band runs from 90 to 120.
			if (bottom - top <= graph.e(node)) {
				if (bottomCenter - topCenter > graph.e(node)) {
					return new HH(bounds.t, topCenter, bounds.o, bottomCenter - topCenter);
				}
				double offset = (topCenter - bottomCenter + graph.e(node)) * 0.5;
				return new HH(bounds.t, topCenter - offset, bounds.o, graph.e(node));
			}
			// Normal case: with a layer above ending at 200, a layer below starting at 400 and
			// distance 20, the band runs from 220 with height 160.
			return new HH(bounds.t, top, bounds.o, bottom - top);
		}

		/// <summary>
		/// If included is null, every node counts. With no qualifying node, the result is a
		/// node-sized rectangle at the origin.
		/// </summary>
		private cO CalculateBounds(Xa graph, Hg node, HV included) {
			Hi size = graph.p(node);
			bool found = false;
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			HN nodes = graph.Hg();
			while (nodes.j) {
				if (included == null || included.J(nodes.W)) {
					FF box = graph.NV(nodes.W);
					minX = NF.xH.j(minX, box.j, 1012, 'ϭ');
					minY = NF.xH.j(minY, box.h, 614, 'ɿ');
					maxX = cyH.u(maxX, box.j + box.P, 'ʢ', 708);
					maxY = cyH.u(maxY, box.h + box.p, '\u0381', 999);
					found = true;
				}
				nodes.G();
			}
			if (!found) {
				return new cO.DK(0d, 0d, size.N, size.u);
			}
			// Adds a margin of distance + node size + 100 on both sides. For example, minX 0, maxX
			// 50, distance 10 and size.N 20 give x = -130 and width 310.
			return new cO.DK(minX - distance - size.N - 100d, minY - distance - size.u - 100d, maxX - minX + 2d * (distance + 100d + size.N), maxY - minY + 2d * (distance + 100d + size.u));
		}

		private abstract class NodeDataBase : IMutableNodeData {
			internal rN layer;
			internal int position;
			internal readonly gU nodeLayoutDescriptor;
			internal Ol swimLaneDescriptor;
			internal Hg groupNode;

			public abstract rg Type {
				get;
			}

			internal NodeDataBase(gU layoutDescriptor, Ol laneDescriptor) {
				nodeLayoutDescriptor = layoutDescriptor;
				swimLaneDescriptor = laneDescriptor;
			}

			public virtual Oy.RP IncrementalHint {
				get {
					return Oy.RP.n;
				}
			}

			public Ol SwimLaneDescriptor {
				get {
					return swimLaneDescriptor;
				}
			}

			public gU NodeLayoutDescriptor {
				get {
					return nodeLayoutDescriptor;
				}
			}

			public virtual Hd AssociatedEdge {
				get {
					throw new System.NotSupportedException();
				}
				set {
					throw new System.NotSupportedException();
				}
			}

			public virtual Hg AssociatedNode {
				get {
					throw new System.NotSupportedException();
				}
				set {
					throw new System.NotSupportedException();
				}
			}

			/// <summary>
			/// Needs SetLayer to have been called first, because it reads the stored layer
			/// directly.
			/// </summary>
			public virtual int Layer {
				get {
					return layer.R;
				}
			}

			public virtual Hg ParentGroupNode {
				get {
					return null;
				}
			}

			public virtual int Position {
				get {
					return position;
				}
			}

			public virtual void SetLayer(rN value) {
				layer = value;
			}

			public virtual void SetPosition(int value) {
				position = value;
			}

			public virtual Ut GroupLayers {
				get {
					return null;
				}
			}

			public virtual object GroupId {
				get {
					return null;
				}
			}

			public virtual Hg GroupNode {
				get {
					return groupNode;
				}
			}

			public virtual void SetGroupNode(Hg value) {
				groupNode = value;
			}

			public virtual cK FirstSameLayerEdgeCell {
				get {
					return null;
				}
			}

			public virtual cK AddSameLayerEdge(Hd edge) {
				throw new System.NotSupportedException();
			}

			public virtual void RemoveSameLayerEdgeCell(cK cell) {
				throw new System.NotSupportedException();
			}

			public virtual int SU() {
				return 0;
			}

			public virtual cV cA(int side) {
				return null;
			}

			public virtual cV oU(int side, FF box) {
				throw new System.NotSupportedException();
			}

			public virtual void SetSwimLaneDescriptor(Ol value) {
				swimLaneDescriptor = value;
			}
		}

		private sealed class NormalNodeData : NodeDataBase, IMutableNodeData {
			internal cV[] borderLines;
			internal readonly Oy.RP incrementalHint;
			private cN sameLayerEdges;

			internal NormalNodeData(gU layoutDescriptor, Ol laneDescriptor, Oy.RP hint) : base(layoutDescriptor, laneDescriptor) {
				// A null hint falls back to Oy.RP.n, so IncrementalHint never returns null from
				// here.
				if (hint == null) {
					hint = Oy.RP.n;
				}
				incrementalHint = hint;
			}

			public override Oy.RP IncrementalHint {
				get {
					return incrementalHint;
				}
			}

			public override rg Type {
				get {
					return rg.e;
				}
			}

			public override cK FirstSameLayerEdgeCell {
				get {
					if (sameLayerEdges == null) {
						return null;
					}
					return sameLayerEdges.D;
				}
			}

			/// <summary>
			/// Creates the list on first use. RemoveSameLayerEdgeCell therefore assumes at least
			/// one earlier add.
			/// </summary>
			public override cK AddSameLayerEdge(Hd edge) {
				if (sameLayerEdges == null) {
					sameLayerEdges = new cN();
				}
				return sameLayerEdges.q(edge);
			}

			public override void RemoveSameLayerEdgeCell(cK cell) {
				sameLayerEdges.u(cell);
			}

			public override int SU() {
				if (sameLayerEdges == null) {
					return 0;
				}
				return sameLayerEdges.j;
			}

			/// <summary>
			/// Creates one border line per side, 0 to 3, on first request, sized from the box
			/// passed at that moment. Later calls return the cached line whatever box they pass.
			/// </summary>
			public override cV oU(int side, FF box) {
				if (borderLines == null) {
					borderLines = new cV[4];
				}
				if (borderLines[side] == null) {
					switch (side) {
					case 0:
						borderLines[side] = new cV(0d, box.P, 0d);
						break;
					case 1:
						borderLines[side] = new cV(0d, box.p, box.P);
						break;
					case 2:
						borderLines[side] = new cV(0d, box.P, box.p);
						break;
					case 3:
						borderLines[side] = new cV(0d, box.p, 0d);
						break;
					}
				}
				return borderLines[side];
			}

			/// <summary>
			/// Stays null until oU has created the line for that side.
			/// </summary>
			public override cV cA(int side) {
				if (borderLines == null) {
					return null;
				}
				return borderLines[side];
			}
		}

		private sealed class LayoutDataProvider : UN {
			internal He nodeData;
			internal Hj edgeData;

			public LayoutDataProvider(He nodeData, Hj edgeData) {
				this.nodeData = nodeData;
				this.edgeData = edgeData;
			}

			public rU Xw(Hd edge) {
				return (rU)edgeData.F(edge);
			}

			public re XM(Hg node) {
				return (re)nodeData.F(node);
			}
		}

		private sealed class LayerList : Ut {
			internal readonly HQ layers;
			internal readonly UN nodeDataProvider;
			internal bool indicesDirty;

			internal LayerList(UN dataProvider) {
				layers = new Xc();
				nodeDataProvider = dataProvider;
			}

			/// <summary>
			/// Returns a new, empty list that shares this list's node data provider.
			/// </summary>
			public Ut ol() {
				return new LayerList(nodeDataProvider);
			}

			public rN XP(int index) {
				return (rN)layers.V(index);
			}

			/// <summary>
			/// An index below the count inserts the layer and marks the stored indices stale. An
			/// index equal to the count appends, and keeps indices valid. Any larger index throws.
			/// </summary>
			public rN Kq(rp type, int index) {
				if (layers.j > index) {
					rN inserted = new ListLayer(this, (sbyte)type, index);
					layers.o(index, inserted);
					indicesDirty = true;
					return inserted;
				}
				if (layers.j != index) {
					throw new System.IndexOutOfRangeException();
				}
				rN appended = new ListLayer(this, (sbyte)type, index);
				layers.Add(appended);
				return appended;
			}

			/// <summary>
			/// Removing any layer but the last one marks the indices stale. The removed layer's
			/// index is set to -1, so its SK call afterwards throws.
			/// </summary>
			public void XF(int index) {
				if (index < layers.j - 1) {
					indicesDirty = true;
				}
				ListLayer removed = (ListLayer)layers.Remove(index);
				removed.index = -1;
			}

			public int oy() {
				return layers.j;
			}

			/// <summary>
			/// Renumbers the layers only when they are marked stale. This runs lazily from the
			/// Index getter, so a string of inserts costs a single pass.
			/// </summary>
			internal void UpdateIndices() {
				if (indicesDirty) {
					for (int i = 0; i < layers.j; i++) {
						ListLayer layer = (ListLayer)layers.V(i);
						layer.index = i;
					}
					indicesDirty = false;
				}
			}

			internal sealed class ListLayer : rN {
				internal int index;
				internal sbyte typeCode;
				private readonly LayerList owner;
				private Ht nodes;
				private HU sameLayerEdges;

				public void SK() {
					if (index < 0) {
						throw new System.InvalidOperationException();
					}
					owner.XF(Index);
				}

				public ListLayer(LayerList owner, sbyte typeCode, int index) {
					this.owner = owner;
					nodes = new Ht();
					sameLayerEdges = new HU();
					this.index = index;
					this.typeCode = typeCode;
				}

				/// <summary>
				/// Gives the node the next position, equal to the count before adding, so positions
				/// run 0, 1, 2 in insertion order.
				/// </summary>
				public void Ih(Hg node) {
					IMutableNodeData data = (IMutableNodeData)owner.nodeDataProvider.XM(node);
					data.SetLayer(this);
					data.SetPosition(((cN)nodes).j);
					nodes.Add(node);
				}

				public int Index {
					get {
						if (owner.indicesDirty) {
							owner.UpdateIndices();
						}
						return index;
					}
				}

				public yQ Row {
					get {
						return null;
					}
					set {
					}
				}

				public Ht List {
					get {
						return nodes;
					}
				}

				public rp Type {
					get {
						return (rp)typeCode;
					}
				}

				/// <summary>
				/// Needs exactly as many entries as the layer holds. It overwrites the existing
				/// cells in place in the new order and renumbers each node's position from 0.
				/// </summary>
				public void IT(cN order) {
					if (order.j != ((cN)nodes).j) {
						throw new System.ArgumentException();
					}
					cK sourceCell = order.D;
					cK targetCell = nodes.D;
					int position = 0;
					while (sourceCell != null) {
						Hg node = (Hg)sourceCell.N;
						targetCell.N = node;
						IMutableNodeData data = (IMutableNodeData)owner.nodeDataProvider.XM(node);
						data.SetPosition(position);
						position++;
						sourceCell = sourceCell.r();
						targetCell = targetCell.r();
					}
				}

				/// <summary>
				/// Drops the cell holding removed and numbers the other nodes 0, 1, 2 and so on in
				/// their remaining order.
				/// </summary>
				public void Iq(Hg removed) {
					int position = 0;
					cK cell = nodes.D;
					while (cell != null) {
						Hg node = (Hg)cell.N;
						if (node == removed) {
							nodes.u(cell);
						} else {
							IMutableNodeData data = (IMutableNodeData)owner.nodeDataProvider.XM(node);
							data.SetPosition(position);
							position++;
						}
						cell = cell.r();
					}
				}

				public cN SameLayerEdges {
					get {
						return sameLayerEdges;
					}
				}

				public void IE(Hd edge) {
					sameLayerEdges.Add(edge);
				}
			}
		}

		private interface IMutableNodeData : re {
			void SetLayer(rN layer);
			void SetPosition(int position);
			void SetGroupNode(Hg groupNode);
			void SetSwimLaneDescriptor(Ol descriptor);
			cK AddSameLayerEdge(Hd edge);
			void RemoveSameLayerEdgeCell(cK cell);
		}
	}

	internal sealed class cVz {
		public HH r;
		public bool h;
		private HH limit;
		private bool limitEnabled;
		private cN reservedRects;
		private cN blockedRects;

		public cVz() {
			// Limit checking starts out enabled, so a limit set later takes effect at once.
			limitEnabled = true;
			r = null;
			reservedRects = new cN();
			blockedRects = new cN();
			limit = null;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool b() {
			return limitEnabled;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool enabled) {
			limitEnabled = enabled;
		}

		/// <summary>
		/// Converts a rectangle to cell units. The outer form adds one cell to each extent. The
		/// inner form takes one cell away, but never drops below 1. A null rectangle gives null.
		/// </summary>
		internal static HH u(HH rect, double cellSize, bool outer) {
			if (rect == null) {
				return null;
			}
			if (outer) {
				return new HH(Hr.GD(Hg.FH.Fs.S(rect.J / cellSize, 'ŗ', 'ǖ')), Hr.GD(Hg.FH.Fs.S(rect.t / cellSize, '̖', 'Η')), Hr.GD(lW.Ks.N(((Hi)rect).h / cellSize, 846, 888)) + 1, Hr.GD(lW.Ks.N(rect.S / cellSize, 534, 544)) + 1);
			}
			return new HH(Hr.GD(lW.Ks.N(rect.J / cellSize, 986, 1004)), Hr.GD(lW.Ks.N(rect.t / cellSize, 414, 424)), System.Math.Max(1, Hr.GD(Hg.FH.Fs.S(((Hi)rect).h / cellSize, '¸', '9')) - 1), System.Math.Max(1, Hr.GD(System.Math.Floor(rect.S / cellSize)) - 1));
		}

		internal bool m() {
			return r != null && limit == null;
		}

		internal int W() {
			if (limit != null) {
				// Computed from the sum of the squares of the limit's two extents. With no limit,
				// int.MaxValue is returned.
				return Hr.GD(lW.Ks.N(Hg.FH.Fs.S(((Hi)limit).N * ((Hi)limit).N + ((Hi)limit).u * ((Hi)limit).u, 'ƈ', 'Ƿ'), 965, 1011));
			}
			return int.MaxValue;
		}

		/// <summary>
		/// Blocked rectangles are checked first and reject a point even when limit checking is off.
		/// Otherwise the point passes when checking is off or no limit is set, and must lie inside
		/// the limit when one is set.
		/// </summary>
		internal bool a(cF point) {
			if (blockedRects != null) {
				cQ cursor = blockedRects.y();
				while (cursor.j) {
					HH rect = (HH)cursor.g;
					if (Contains(rect, point)) {
						return false;
					}
					cursor.G();
				}
			}
			if (!b()) {
				return true;
			}
			if (limit == null) {
				return true;
			}
			return Contains(limit, point);
		}

		private static bool Contains(HH rect, cF point) {
			// All four edges count as inside. For example, a rectangle at J 10 with width 5
			// accepts x values from 10 through 15.
			return point.ay >= rect.J && point.ay - rect.J <= ((Hi)rect).h && point.az >= rect.t && point.az - rect.t <= rect.S;
		}
	}
}
