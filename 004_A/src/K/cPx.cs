using System;
using zaldaNia.jalsaTro.Algorithms;
using k;
namespace k {
	internal partial class cPx {
		private cqG graphData;
		private cjz extendedData;
		private MG nodeInfos;
		private ME edgeInfos;
		// True if this instance created the graph data itself.
		private bool ownsData = false;
		// <summary>
		// Creates a new instance for the given graph.
		// </summary>
		// <param name="graph">The given graph.</param>
		public cPx(Graph graph): this(new cqG(graph)) {
			// Set after the chained constructor has run, so AL disposes the graph data only when
			// this instance created it.
			ownsData = true;
		}
		// <summary>
		// Creates a new instance.
		// </summary>
		// <param name="data">The data provider that encapsulates the given graph.</param>
		public cPx(cqG data) {
			graphData = data;
			if (graphData is cjz) {
				extendedData = (cjz) graphData;
			} else {
				extendedData = null;
				// The local state map is needed only when the graph data cannot hold node states
				// itself. AL releases it under the same condition.
				edgeInfos = p().RP();
			}
			b = new Mc();
			nodeInfos = p().Rq();
		}
		// <summary>
		// Creates a new instance.
		// </summary>
		// <param name="data">The data provider that encapsulates the given graph.</param>
		public cPx(cjz data): this((cqG) data) {
		}
		// <summary>
		// Returns the graph of this instance
		// </summary>
		// <returns>The underlying graph</returns>
		public virtual Graph p() {
			return graphData.k();
		}
		// <summary>
		// Get the associated Graph data provider
		// </summary>
		// <returns>The GraphData</returns>
		public virtual cqG o() {
			return graphData;
		}
		// <summary>
		// Gets the reverse edge of a given edge.
		// </summary>
		public virtual MU hs(MU edge) {
			return graphData.ro(edge);
		}
		// <summary>
		// Links two edges in the graph data.
		// </summary>
		public virtual void Cd(MU edge, MU other) {
			graphData.gL(edge, other);
		}
		// <summary>
		// Gets the enumeration of all faces of the planarization.
		// </summary>
		// <returns>The cjb</returns>
		public virtual cjb Ag() {
			return graphData.G();
		}
		// <summary>
		// Get the outer face of the planarization.
		// </summary>
		// <returns>The Face</returns>
		public virtual cjc y() {
			return graphData.s();
		}
		// <summary>
		// Set the outer face of the planarization.
		// <param name="face">The new outer face</param>
		// </summary>
		public virtual void a(cjc face) {
			graphData.d(face);
		}
		// <summary>
		// Gets the number of faces in this planarization.
		// </summary>
		// <returns>The number of faces</returns>
		public virtual int AC() {
			return graphData.w();
		}
		// <summary>
		// Gets the face of a given edge
		// </summary>
		public virtual cjc H(MU edge) {
			return graphData.rE(edge);
		}
		public virtual void AA() {
			graphData.O();
		}
		public virtual void Aj() {
			graphData.P();
		}
		public virtual cPz AM() {
			return graphData.qh();
		}
		public virtual void a(cPz faceIndices) {
			graphData.a(faceIndices);
		}
		// <summary>
		// Determines whether the underlying graph is planar.
		// </summary>
		// <returns>True iff the underlying graph is planar</returns>
		public virtual bool c() {
			return graphData.p();
		}
		// <summary>
		// Marks an edge as inserted
		// </summary>
		// <param name="edge">The edge</param>
		public virtual void hT(MU edge) {
			graphData.rF(edge);
		}
		// <summary>
		// Determines if a given edge is inserted.
		// </summary>
		// <param name="edge">The edge</param>
		// <returns>True if inserted</returns>
		public virtual bool J(MU edge) {
			return graphData.rd(edge);
		}
		// <summary>
		// Stores the state of a node.
		// </summary>
		protected virtual void Cd(Mi node, int state) {
			// Without extended graph data, node states live in the local edgeInfos map, which the
			// constructor creates only in that case. With extended data they are stored there
			// instead.
			if (extendedData == null) {
				KQ(node).P(state);
				return;
			}
			extendedData.gd(node, state);
		}
		// <summary>
		// Gets the stored state of a node.
		// </summary>
		protected virtual int hF(Mi node) {
			if (extendedData == null) {
				return KQ(node).w();
			}
			return extendedData.d(node);
		}
		// <summary>
		// Takes over the node states stored in the graph data.
		// </summary>
		public virtual void AU() {
			// Only extended graph data carries initial node states. Otherwise every node keeps its
			// default state.
			if (!(graphData is cjz)) {
				return;
			}
			cjz data = (cjz) graphData;
			Mr nodes = p().Rs();
			while (nodes.o) {
				Mi node = nodes.A;
				if (data.ov(node)) {
					hI(node);
				}
				if (data.Kx(node)) {
					hd(node);
				}
				if (data.on(node)) {
					hs(node);
				}
				nodes.s();
			}
		}
		// <summary>
		// Determines if a node has state 1.
		// </summary>
		public virtual bool hT(Mi node) {
			return hF(node) == 1;
		}
		// <summary>
		// Sets the state of a node to 1.
		// </summary>
		public virtual void hd(Mi node) {
			Cd(node, 1);
		}
		// <summary>
		// Determines if a node has state 0.
		// </summary>
		public virtual bool hL(Mi node) {
			return hF(node) == 0;
		}
		// <summary>
		// Sets the state of a node to 0.
		// </summary>
		public virtual void hI(Mi node) {
			Cd(node, 0);
		}
		// <summary>
		// Counts the nodes with state 1.
		// </summary>
		public virtual int Ar() {
			int count = 0;
			Mr nodes = p().Rs();
			while (nodes.o) {
				if (hT(nodes.A)) {
					count++;
				}
				nodes.s();
			}
			return count;
		}
		// <summary>
		// Sets the state of a node to 2.
		// </summary>
		public virtual void hs(Mi node) {
			Cd(node, 2);
		}
		// <summary>
		// Determines if a node has state 2.
		// </summary>
		public virtual bool hp(Mi node) {
			return hF(node) == 2;
		}
		// <summary>
		// Determines if a node has state 1 or 2.
		// </summary>
		public virtual bool hY(Mi node) {
			return hp(node) || hT(node);
		}
		// <summary>
		// Sets the angle of an edge.
		// </summary>
		public virtual void CL(MU edge, int angle) {
			hp(edge).b(angle);
		}
		// <summary>
		// Sets the angle of an edge.
		// </summary>
		public virtual void CL(MU edge, double angle) {
			hp(edge).b(TP.Hn(cHS.LXQ.W(angle + AngleOffset, '#', 45)));
		}
		// <summary>
		// Gets the angle of an edge.
		// </summary>
		public virtual int hd(MU edge) {
			return hp(edge).d();
		}
		// <summary>
		// Gets the shape of an edge.
		// </summary>
		// <param name="edge">The given edge</param>
		// <returns>The shape</returns>
		public virtual string hx(MU edge) {
			return hp(edge).b();
		}
		// <summary>
		// Sets the shape of an edge.
		// </summary>
		// <param name="edge">The given edge</param>
		// <param name="shape">The shape</param>
		public virtual void Cd(MU edge, string shape) {
			hp(edge).a(shape);
		}
		// <summary>
		// Sets a shape of a single character.
		// </summary>
		public virtual void Cd(MU edge, char shape) {
			char[] chars;
			chars = new char[]{shape};
			hp(edge).a(new string(chars));
		}
		// <summary>
		// Sets a shape of a single bend.
		// </summary>
		public virtual void Cd(MU edge, cPw shape) {
			hp(edge).a(cjA.q<object>(shape, 245, 219));
		}
		// <summary>
		// Sets the shape of the reverse edge from the shape of the given edge.
		// </summary>
		public virtual void hL(MU edge) {
			MU reverse;
			reverse = hs(edge);
			string shape = hx(edge);
			if (shape == null) {
				Cd(reverse, (string) null);
				return;
			}
			Cd(reverse, P(shape));
		}
		/// <summary>
		/// Builds the shape as seen from the other end: bends are taken from last to first, and
		/// each one is reversed.
		/// </summary>
		public static string P(string shape) {
			System.Text.StringBuilder result;
			result = new System.Text.StringBuilder();
			int index;
			index = HM.sh.u<string>(shape, 51, '\u0015') - 1;
			while (true) {
				if (index < 0) {
					break;
				}
				cPw bend;
				bend = cPw.u(global::k.Ar.vY.k<string>(shape, index, 198, 249));
				bend = bend.d();
				Pb.U<System.Text.StringBuilder, string>(result, cjA.q<object>(bend, 945, 927), 'Ǻ', 'ǳ');
				index--;
			}
			return result.ToString();
		}
		// <summary>
		// Derives the shapes of the edges face by face, starting at a given edge.
		// </summary>
		public virtual void N(MG patterns, MU startEdge, cPw startAngle) {
			// Face indices are handed out in enumeration order, so these two arrays, sized by the
			// face count, are indexed by the index stored for each face in faceIndices.
			bool[] done = new bool[AC()];
			MU[] entryEdges = new MU[AC()];
			cPz faceIndices = this.AM();
			int index = 0;
			cjb faces = Ag();
			while (faces.o) {
				cjc face = faces.hd();
				faceIndices.Cx(face, index);
				entryEdges[index] = null;
				done[index] = false;
				index++;
				faces.s();
			}
			cjb cursor = Ag();
			MU first = hs(startEdge);
			cjc current = H(first);
			// The reverse of the start edge's reverse gets the start bend as its shape. Reading
			// that shape back is what seeds the first face's entry angle.
			Cd(hs(first), cjA.q<object>(startAngle, 157, 179));
			entryEdges[faceIndices.T(current)] = first;
			int count = 0;
			// Each pass of the outer loop finishes exactly one face. A face becomes ready only
			// once some neighbour has recorded an entry edge for it, so faces are worked off
			// outward from the start face.
			while (count < AC()) {
				// The face cursor wraps around to a fresh enumeration when it runs out, so faces
				// skipped earlier are visited again once a neighbour has made them ready.
				while (done[faceIndices.T(current)] || entryEdges[faceIndices.T(current)] == null) {
					cursor.s();
					if (!cursor.o) {
						cursor = Ag();
					}
					current = cursor.hd();
				}
				MU edge = entryEdges[faceIndices.T(current)];
				// The incoming angle is the first bend of the reverse edge's shape, turned around,
				// because that shape was written from the other side.
				cPw angle = cPw.u(global::k.Ar.vY.k<string>(hx(hs(edge)), 0, 792, 807));
				angle = angle.d();
				Mw edges = current.V();
				while (edges.j != edge) {
					edges.s();
				}
				MU start = edge;
				do {
					edges.nd();
					edge = edges.j;
					cPw value = angle;
					value = value.d();
					value = value.Kg(hd(edge));
					string pattern = (string) patterns.k((object) edge);
					string shape = null;
					// Without a pattern the edge gets just the single bend value. With a pattern,
					// each '<' or '>' turns the running value and appends one more bend to the
					// shape.
					if (HM.sh.u<string>(pattern, 995, 'υ') <= 0) {
						shape = cjA.q<object>(value, 487, 457);
					} else {
						System.Text.StringBuilder builder = new System.Text.StringBuilder(cjA.q<object>(value, 1023, 977));
						for (int i = 0; i < pattern.Length; i++) {
							if (pattern[i] == '<') {
								value = value.h();
							}
							if (global::k.Ar.vY.k<string>(pattern, i, 367, 336) == '>') {
								value = value.c();
							}
							Pb.U<System.Text.StringBuilder, string>(builder, cjA.q<object>(value, 790, 824), 'Ƭ', 'ƥ');
						}
						shape = cjA.q<object>(builder, 28, 50);
					}
					Cd(edge, shape);
					// Records the reverse edge as the entry into the neighbouring face, which
					// makes that face ready for a later pass.
					entryEdges[faceIndices.T(H(hs(edge)))] = hs(edge);
					// The last bend of the shape just written becomes the incoming angle for the
					// next edge around this face.
					angle = cPw.u(global::k.Ar.vY.k<string>(shape, HM.sh.u<string>(shape, 775, '\u0321') - 1, 253, 194));
				} while (edge != start);
				done[faceIndices.T(current)] = true;
				count++;
			}
			// Writes the face indices back so that the index assignment made above is kept.
			a(faceIndices);
		}
		// <summary>
		// Counts the edges at a node by the first bend of their shapes.
		// </summary>
		public virtual int[] hZ(Mi node) {
			int[] counts;
			counts = new int[4];
			Mw edges;
			edges = node.og();
			while (true) {
				if (!edges.o) {
					break;
				}
				MU edge;
				edge = edges.j;
				cPw bend;
				bend = cPw.u(global::k.Ar.vY.k<string>(hx(edge), 0, 496, 463));
				counts[bend.P()]++;
				edges.s();
			}
			return counts;
		}
		// <summary>
		// Classifies the edges at a node by the first bend of their shapes.
		// </summary>
		public virtual int[][] hx(Mi node) {
			int[][] counts = {new int[3], new int[3], new int[3], new int[3]};
			Mw edges = node.og();
			while (edges.o) {
				MU edge = edges.j;
				cPw bend = cPw.u(global::k.Ar.vY.k<string>(hx(edge), 0, 156, 163));
				// Edges to nodes in state 0 or 1 go into column 1. Other edges are sorted by the
				// reverse edge's angle: 1 goes to column 0 and 3 to column 2.
				if (hL(edge.c) || hT(edge.c)) {
					counts[bend.P()][1]++;
				} else if (hd(hs(edge)) == 1) {
					counts[bend.P()][0]++;
				} else if (hd(hs(edge)) == 3) {
					counts[bend.P()][2]++;
				} else {
					TN.G(wc.b<object, object>("Cannot classify edge : ", edge, 'ù', '\u0098'));
				}
				edges.s();
			}
			return counts;
		}
		// <summary>
		// Return class of the first bend of an edge
		// </summary>
		public virtual int D(MU edge) {
			cPw bend;
			bend = cPw.u(global::k.Ar.vY.k<string>(hx(edge), 0, 799, 800));
			return bend.P();
		}
		// <summary>
		// Get the first bend of an edge.
		// </summary>
		public virtual cPw G(MU edge) {
			return cPw.u(global::k.Ar.vY.k<string>(hx(edge), 0, 668, 675));
		}
		// <summary>
		// Query the number stored for an edge.
		// </summary>
		// <param name="edge">The queried edge</param>
		// <returns>The edge's number</returns>
		public virtual int hY(MU edge) {
			LKY info;
			info = hp(edge);
			return info.e();
		}
		// <summary>
		// Determines whether an edge is already numbered.
		// </summary>
		public virtual bool hZ(MU edge) {
			LKY info;
			info = hp(edge);
			// int.MinValue is the marker for "no number yet", so that value can never be stored as
			// a real edge number.
			return !(info.e() == int.MinValue);
		}
		// <summary>
		// Store a number for an edge.
		// <param name="edge">The numbered edge</param>
		// <param name="value">The edge's number</param>
		// </summary>
		public virtual void Cd(MU edge, int value) {
			LKY info;
			info = hp(edge);
			info.a(value);
		}
		// <summary>
		// Query the value stored for comparing edges.
		// </summary>
		public virtual double KQ(MU edge) {
			LKY info;
			info = hp(edge);
			return info.c();
		}
		// <summary>
		// Store a value for comparing edges.
		// </summary>
		public virtual void Cd(MU edge, double value) {
			LKY info;
			info = hp(edge);
			info.a(value);
		}
		public virtual void X(MU edge, int value) {
			hp(edge).Y = value;
		}
		public virtual void O(MU edge, int value) {
			hp(edge).o = value;
		}
		public virtual int iS(MU edge) {
			return hp(edge).Y;
		}
		public virtual int ii(MU edge) {
			return hp(edge).o;
		}
		// <summary>
		// Add a subgraph to the set of subgraphs.
		// </summary>
		public virtual void a(cPr subgraph) {
			b.Add(subgraph);
		}
		// <summary>
		// Get a list of subgraphs.
		// </summary>
		public virtual Mj i() {
			return b.i();
		}
		// <summary>
		// Splits an edge with a simple shape into parts and assigns shapes and angles to them.
		// </summary>
		public virtual Mz B(MU edge, int parts) {
			cjz data = (cjz) o();
			// Only a shape made of exactly one segment can be split uniformly, because every part
			// receives that same bend.
			if (HM.sh.u<string>(hx(edge), 441, 'Ɵ') != 1) {
				throw new Exception(Dl.M<string, string>("Shape not simple: ", hx(edge), 247, 148));
			}
			cPw bend = G(edge);
			cPw reverseBend = bend.d();
			int sourceAngle = hd(edge);
			int targetAngle = hd(hs(edge));
			Mz split = data.gd(edge, parts);
			Mw cursor = split.O();
			while (cursor.o) {
				MU part = cursor.j;
				Cd(part, bend);
				Cd(hs(part), reverseBend);
				// A part that reaches the original target keeps the original target angle, and a
				// part that starts at the original source keeps the source angle. Every new inner
				// joint gets angle 2.
				if (part.c == edge.c) {
					CL(hs(part), targetAngle);
				} else {
					CL(hs(part), 2);
				}
				if (part.b == edge.b) {
					CL(part, sourceAngle);
				} else {
					CL(part, 2);
				}
				// Each new node created inside the split edge is given state 0.
				if (part.c != edge.c) {
					hI(part.c);
				}
				cursor.s();
			}
			return split;
		}
		// <summary>
		// Splits an edge at its bends and assigns the angles and shapes of the parts.
		// </summary>
		public virtual void ir(MU edge) {
			// Inserted edges are rejected before any splitting happens.
			if (graphData.rd(edge)) {
				throw new ArgumentException(cVG.Lfe.C<object, object, object>("Edge: ", edge, " is inserted !", 524, 'ɇ'));
			}
			string shape = hx(edge);
			// A one-segment shape has no bend to split at.
			if (HM.sh.u<string>(shape, 509, 'Ǜ') == 1) {
				return;
			}
			MU reverse = hs(edge);
			string reverseShape = hx(reverse);
			cjz data = (cjz) o();
			Mz split = data.gd(edge, HM.sh.u<string>(shape, 853, 'ͳ') - 1);
			int index = 0;
			Mw cursor = split.O();
			while (cursor.o) {
				MU part = cursor.j;
				MU reversePart = hs(part);
				Mi bend = part.c;
				// The first part keeps the edge's original source angle. Each later part gets the
				// turn between the bend before it and its own bend.
				if (index == 0) {
					CL(part, hd(edge));
				} else {
					int previous = cPw.u(global::k.Ar.vY.k<string>(shape, index - 1, 367, 336)).P();
					int next = cPw.u(global::k.Ar.vY.k<string>(shape, index, 636, 579)).P();
					CL(part, cPw.O(previous - next).P());
				}
				// The last reverse part keeps the reverse edge's original angle. Every other joint
				// is computed from the reverse shape read backwards, and its node is given state 2
				// and reported to the graph data.
				if (index == HM.sh.u<string>(shape, 567, 'ȑ') - 1) {
					CL(reversePart, hd(reverse));
				} else {
					int previous = cPw.u(reverseShape[reverseShape.Length - index - 2]).P();
					int next = cPw.u(reverseShape[reverseShape.Length - index - 1]).P();
					CL(reversePart, cPw.O(previous - next).P());
					hs(bend);
					data.oQ(bend);
				}
				// A '+' character assigns no shape, so that part keeps whatever shape it already
				// has.
				if (global::k.Ar.vY.k<string>(shape, index, 821, 778) != '+') {
					Cd(part, global::k.Ar.vY.k<string>(shape, index, 864, 863));
				}
				if (global::k.Ar.vY.k<string>(reverseShape, HM.sh.u<string>(reverseShape, 598, 'ɰ') - index - 1, 240, 207) != '+') {
					Cd(reversePart, global::k.Ar.vY.k<string>(reverseShape, HM.sh.u<string>(reverseShape, 599, 'ɱ') - index - 1, 163, 156));
				}
				index++;
				cursor.s();
			}
		}
		// <summary>
		// Removes bends whose two edges continue in a straight line.
		// </summary>
		public virtual void AW() {
			Graph graph = p();
			cjz data = (cjz) o();
			Mr nodes = graph.Rs();
			while (nodes.o) {
				Mi node = nodes.A;
				// Only nodes in state 2 are merged, and only their first two edges are looked at.
				// The merge happens when the first edge's bend, reversed, matches the second
				// edge's bend.
				if (hp(node)) {
					Mw edges = node.og();
					MU first = edges.j;
					edges.s();
					MU second = edges.j;
					if (G(first).d().Kg(G(second))) {
						MU firstReverse = data.ro(first);
						MU secondReverse = data.ro(second);
						string shape = hx(firstReverse);
						// The merged shape is the first reverse shape followed by the second
						// shape, which is taken through TP.o.
						shape = Dl.M<string, string>(shape, TP.o(hx(second), 1), 743, 644);
						double angle = hd(firstReverse);
						double reverseAngle = hd(secondReverse);
						// Outer-face membership is recorded before data.og joins the edges,
						// because afterwards the old edges no longer identify faces.
						bool firstOnOuterFace = data.rE(first) == data.s();
						bool firstReverseOnOuterFace = data.rE(firstReverse) == data.s();
						MU merged = data.og(node);
						MU mergedReverse = data.ro(merged);
						// The joined edge may come out in either direction, so shape and angles
						// are assigned to whichever edge runs from the first edge's far end to the
						// second edge's far end.
						if (merged.b == firstReverse.b && merged.c == second.c) {
							Cd(merged, shape);
							hL(merged);
							CL(merged, angle);
							CL(mergedReverse, reverseAngle);
							if (firstReverseOnOuterFace) {
								data.d(data.rE(merged));
							}
							if (firstOnOuterFace) {
								data.d(data.rE(mergedReverse));
							}
							if (graph is Ty) {
								Ty layoutGraph = (Ty) graph;
								layoutGraph.u(merged, layoutGraph.NH(firstReverse));
								layoutGraph.B(merged, layoutGraph.NO(second));
								layoutGraph.E(merged, Tx.K);
							}
						} else if (merged.b == secondReverse.b && merged.c == first.c) {
							Cd(mergedReverse, shape);
							hL(mergedReverse);
							CL(merged, reverseAngle);
							CL(mergedReverse, angle);
							if (firstOnOuterFace) {
								data.d(data.rE(merged));
							}
							if (firstReverseOnOuterFace) {
								data.d(data.rE(mergedReverse));
							}
							if (graph is Ty) {
								Ty layoutGraph = (Ty) graph;
								layoutGraph.u(merged, layoutGraph.NH(secondReverse));
								layoutGraph.B(merged, layoutGraph.NO(first));
								layoutGraph.E(merged, Tx.K);
							}
						} else {
							throw new Exception("Error in remove 180 degree bends");
						}
					}
				}
				nodes.s();
			}
			((cqG) data).O();
		}
		// <summary>
		// Removes the bend nodes and joins the layouts of their two edges.
		// </summary>
		public virtual void Ah() {
			Ty graph = (Ty) p();
			cjz data = (cjz) o();
			Mr nodes = graph.Rs();
			while (nodes.o) {
				Mi node = nodes.A;
				if (hp(node)) {
					Mw edges = node.og();
					MU first = edges.j;
					edges.s();
					MU second = edges.j;
					MU firstReverse = data.ro(first);
					MU secondReverse = data.ro(second);
					NE sourcePoint = graph.NH(firstReverse);
					NE targetPoint = graph.NO(second);
					NE bendPoint = graph.D(node);
					// Bend points are collected in order: the first reverse edge's points, then
					// the removed node's point, then the second edge's points.
					Mc points = graph.Nl(firstReverse);
					points.Add(bendPoint);
					points.IK(graph.Nl(second));
					MU merged = data.og(node);
					MU mergedReverse = data.ro(merged);
					if (merged.b == firstReverse.b && merged.c == second.c) {
						graph.u(merged, sourcePoint);
						graph.B(merged, targetPoint);
						graph.E(merged, points);
						jV.J(graph, mergedReverse, merged);
					} else if (merged.b == secondReverse.b && merged.c == first.c) {
						graph.u(mergedReverse, sourcePoint);
						graph.B(mergedReverse, targetPoint);
						graph.E(mergedReverse, points);
						jV.J(graph, merged, mergedReverse);
					} else {
						throw new Exception("Error in remove bend");
					}
				}
				nodes.s();
			}
			((cqG) data).O();
		}
		// <summary>
		// Writes the shapes of the edges around each node to the output.
		// </summary>
		public virtual void Ao() {
			Mr nodes = p().Rs();
			while (nodes.o) {
				Mi node = nodes.A;
				TN.G("node: " + node + " index: " + node.w);
				string text = string.Empty;
				Mw edges = node.og();
				for (int i = 0; i < edges.C; i++) {
					MU edge = edges.j;
					text = Dl.M<string, string>(text, hx(edge), 1007, 908);
					Mi opposite = edge.O(node);
					if (hp(opposite)) {
						Mw oppositeEdges = opposite.og();
						if (oppositeEdges.j == hs(edge)) {
							oppositeEdges.nd();
						}
						text = Dl.M<string, string>(text, hx(oppositeEdges.j), 987, 952);
					}
					text = Dl.M<string, string>(text, " , ", 343, 308);
					edges.nd();
				}
				TN.G(Dl.M<string, string>("\t", text, 116, 23));
				nodes.s();
			}
		}
		// <summary>
		// Checks that every edge has a simple shape.
		// </summary>
		public virtual void AE() {
			Mw edges = p().Rl();
			while (edges.o) {
				MU edge = edges.j;
				if (hx(edge) == null) {
					throw new Exception("Null shape !");
				}
				if (HM.sh.u<string>(hx(edge), 607, 'ɹ') != 1) {
					throw new Exception("non-simple shape !");
				}
				edges.s();
			}
		}
		// <summary>
		// Checks that the angle sum of each face is consistent with its number of edges.
		// </summary>
		public virtual void As() {
			// Runs the simple-shape check first, so every face sum below is taken over edges that
			// already have valid shapes.
			this.AE();
			cjb faces = Ag();
			while (faces.o) {
				cjc face = faces.hd();
				int sum = 0;
				int count = 0;
				Mw edges = face.V();
				while (edges.o) {
					sum += hd(edges.j);
					count++;
					edges.s();
				}
				if (y() == face) {
					// Angles are counted in the units stored per edge, where an angle of 1 appears
					// at a right-angle corner. An inner square with four edges of angle 1 sums to
					// 4, which equals 2*4-4. The outer face needs 2*n+4 instead.
					if (sum != 2 * count + 4) {
						throw new Exception(cDr.u(new object[]{"Outer Face ( ", face, " ) has wrong angle sum (", sum, " != ", 2 * count + 4, " ) !"}, 700, 729));
					}
				} else if (sum != 2 * count - 4) {
					throw new Exception(cDr.u(new object[]{"Inner Face ( ", face, " ) has wrong angle sum (", sum, " != ", 2 * count - 4, " ) !"}, 64, 37));
				}
				faces.s();
			}
		}
		// <summary>
		// Throws an exception if the underlying graph is not planar.
		// </summary>
		public virtual void AT() {
			if (!c()) {
				throw new Exception("Graph is not planar !");
			}
		}
		// <summary>
		// Returns true if the angle after the given edge is 1 and false if it is 3.
		// </summary>
		protected virtual bool hF(MU edge) {
			// Looks at the angle at the edge that follows the reverse edge. Only 1 and 3 are
			// allowed here; any other value throws.
			MU next = graphData.rh(graphData.ro(edge));
			int angle = hd(next);
			if (angle == 1) {
				return true;
			}
			if (angle == 3) {
				return false;
			}
			throw new Exception(wc.b<object, object>("Undefined Angle: ", angle, 'ƨ', 'ǉ'));
		}
		// <summary>
		// Determines whether the zero angle at the given edge is active.
		// </summary>
		protected virtual bool hI(MU edge) {
			MU previous = graphData.rs(edge);
			// The zero angle counts only when it lies at a state-0 node between two state-2 nodes
			// with opposite turns on either side.
			return hL(edge.b) && hp(edge.c) && hp(previous.c) && hd(edge) == 0 && hF(previous) && !hF(edge);
		}
		// <summary>
		// Returns a boolean array the size of the edge indices of the graph with
		// true indicating that the edge is active.
		// </summary>
		public virtual bool[] AF() {
			bool[] active = new bool[p().L];
			Mr nodes = p().Rs();
			while (nodes.o) {
				Mi node = nodes.A;
				if (hL(node)) {
					Mw edges = node.og();
					while (edges.o) {
						MU edge = edges.j;
						if (hp(edge.c)) {
							MU next = graphData.rh(edge);
							MU previous = graphData.rs(edge);
							if (hd(next) == 0) {
								if (!hp(next.c)) {
									active[edge.X] = true;
								} else if (hF(next) && hF(edge)) {
									active[edge.X] = true;
								}
							}
							if (hd(edge) == 0) {
								if (!hp(previous.c)) {
									active[edge.X] = true;
								} else if (!hF(previous) && !hF(edge)) {
									active[edge.X] = true;
								}
							}
						}
						edges.s();
					}
				}
				nodes.s();
			}
			cjb faces = graphData.G();
			while (faces.o) {
				cjc face = faces.hd();
				MU stop = null;
				Mw edges = face.V();
				while (edges.o) {
					stop = edges.j;
					// Finds the first edge that is not a candidate. The walk below starts right
					// after it, so each cycle of candidates is handled in order around the face.
					bool skip = hL(stop.b) ? hI(stop) : hL(stop.c);
					if (!skip) {
						break;
					}
					edges.s();
				}
				// If every edge was skipped, the walk restarts from the beginning of the face.
				if (!edges.o) {
					edges.F();
				} else {
					edges.nd();
				}
				while (edges.j != stop) {
					MU edge = edges.j;
					MU previous = graphData.rs(edge);
					if (hI(edge)) {
						MU opposite = graphData.ro(graphData.rh(graphData.ro(previous)));
						// Activates the previous edge unless the edge opposite to it is already
						// active, so one zero angle is never served twice.
						if (!active[opposite.X]) {
							active[previous.X] = true;
						} else {
							active[edge.X] = true;
						}
					}
					edges.nd();
				}
				faces.s();
			}
			return active;
		}
		// <summary>
		// Checks the directions of the edges around each node and the
		// zero-degree angles at bends.
		// </summary>
		public virtual void Ad() {
			bool[] active = AF();
			Tf[] buckets = new Tf[4];
			for (int i = 0; i < 4; i++) {
				buckets[i] = new Tf();
			}
			Mr nodes = p().Rs();
			while (nodes.o) {
				Mi node = nodes.A;
				for (int i = 0; i < 4; i++) {
					buckets[i].Clear();
				}
				Mw edges = node.og();
				MU start = null;
				while (edges.o) {
					// The walk around the node starts at the first edge with a positive angle.
					if (hd(edges.j) > 0) {
						start = edges.j;
						break;
					}
					edges.s();
				}
				if (start == null) {
					nodes.s();
					continue;
				}
				MU current = start;
				do {
					current = graphData.rh(current);
					buckets[G(current).H()].Add(current);
				} while (current != start);
				for (int direction = 0; direction < 4; direction++) {
					int inactive = 0;
					// Each direction at a node may hold at most one inactive edge. A second one
					// throws.
					for (int i = 0; i < buckets[direction].Count; i++) {
						MU edge = (MU) buckets[direction].s(i);
						if (!active[edge.X]) {
							if (inactive > 0) {
								throw new Exception("More than one non Kandinsky edge !");
							}
							inactive++;
						}
					}
				}
				nodes.s();
			}
			Mr bends = p().Rs();
			while (bends.o) {
				Mi bend = bends.A;
				if (hp(bend)) {
					int activeCount = 0;
					Mw edges = bend.os();
					while (edges.o) {
						MU edge = edges.j;
						if (active[edge.X]) {
							activeCount++;
						}
						edges.s();
					}
					// A bend node may carry at most one active edge.
					if (activeCount > 1) {
						throw new Exception(cVG.Lfe.C<object, object, object>("Bend: ", bend, " is assigned to two zero-degree angles !", 513, 'Ɋ'));
					}
				}
				bends.s();
			}
		}
		// <summary>
		// Releases the maps and the graph data created by this instance.
		// </summary>
		public virtual void AL() {
			// Must mirror the construction: nodeInfos is always released, edgeInfos only when it
			// was created.
			p().vo(nodeInfos);
			if (extendedData == null) {
				p().vK(edgeInfos);
			}
			if (ownsData) {
				graphData.CW();
			}
		}
		// <summary>
		// Calculate the number of shape segments in a graph.
		// </summary>
		public virtual int q() {
			int count;
			count = 0;
			Mw edges;
			edges = p().Rl();
			while (true) {
				if (!edges.o) {
					break;
				}
				MU edge;
				edge = edges.j;
				count += HM.sh.u<string>(hx(edge), 341, 'ų') - 1;
				edges.s();
			}
			// Each edge and its reverse both add their segments, so the total is halved.
			return count / 2;
		}
		// <summary>
		// Lists the shape of each edge.
		// </summary>
		public virtual string u() {
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			Mr nodes = p().Rs();
			while (nodes.o) {
				Mw edges = nodes.A.og();
				while (edges.o) {
					MU edge = edges.j;
					Pb.U<System.Text.StringBuilder, string>(text, cDr.u(new object[]{edge, ": ", hx(edge), "\n"}, 390, 483), '\u0355', '\u035C');
					edges.s();
				}
				nodes.s();
			}
			return text.ToString();
		}
		// <summary>
		// Lists the angle of each edge.
		// </summary>
		public virtual string n() {
			System.Text.StringBuilder text;
			text = new System.Text.StringBuilder();
			Mw edges;
			edges = p().Rl();
			while (true) {
				if (!edges.o) {
					break;
				}
				MU edge;
				edge = edges.j;
				Pb.U<System.Text.StringBuilder, string>(text, cDr.u(new object[]{edge, ": ", hd(edge), "\n"}, 896, 997), 'ť', 'Ŭ');
				edges.s();
			}
			return text.ToString();
		}
		// <summary>
		// Gets the info stored for the given node.
		// </summary>
		protected virtual LKg KQ(Mi node) {
			LKg info;
			// The state info is created lazily on first access, so a node that was never set reads
			// as state 0.
			info = (LKg) edgeInfos.k((object) node);
			if (info == null) {
				info = AI();
				edgeInfos.k((object) node, (object) info);
			}
			return info;
		}
		// <summary>
		// Creates a new node info.
		// </summary>
		// <returns>A new instance of LKg</returns>
		protected virtual LKg AI() {
			return new LKg();
		}
		// <summary>
		// Gets the info associated with the specified edge.
		// </summary>
		// <param name="edge">The searched edge</param>
		// <returns>The info stored for this edge</returns>
		protected virtual LKY hp(MU edge) {
			LKY info;
			// The edge info is created lazily, so reading an edge that was never touched adds an
			// entry with default values.
			info = (LKY) nodeInfos.k((object) edge);
			if (info == null) {
				info = this.Ab();
				nodeInfos.k((object) edge, (object) info);
			}
			return info;
		}
		// <summary>
		// Creates a new edge info that is associated with this instance.
		// </summary>
		// <returns>A new instance of LKY</returns>
		protected virtual LKY Ab() {
			return new LKY(this);
		}
		private static double AngleOffset = 0.001d;
		// <summary>
		// Holds the state of a node.
		// </summary>
		public sealed class LKg {
			private int state;
			internal int w() {
				return state;
			}
			internal void P(int value) {
				state = value;
			}
		}
		// <summary>
		// Holds additional information for an edge.
		// </summary>
		public class LKY: cjz.LXA {
			private int angle;
			private string shape;
			internal int Y;
			internal int o;
			private readonly cPx owner;
			/// <summary>
			/// Starts at the not-numbered marker that hZ checks for.
			/// </summary>
			private int number = int.MinValue;
			/// <summary>
			/// New edges compare with weight 1 until a value is set.
			/// </summary>
			private double weight = 1.0d;
			internal LKY(cPx owner) {
				this.owner = owner;
			}
			// <summary>
			// Get the angle.
			// </summary>
			public virtual int d() {
				return angle;
			}
			// <summary>
			// Set the angle.
			// </summary>
			public virtual void b(int value) {
				this.angle = value;
			}
			// <summary>
			// Get the shape.
			// </summary>
			public virtual string b() {
				return shape;
			}
			// <summary>
			// Set the shape.
			// </summary>
			public virtual void a(string value) {
				this.shape = value;
			}
			// <summary>
			// Get the number.
			// </summary>
			public virtual int e() {
				return this.number;
			}
			// <summary>
			// Set the number.
			// </summary>
			public virtual void a(int value) {
				this.number = value;
			}
			// <summary>
			// Get the comparison value.
			// </summary>
			public virtual double c() {
				return weight;
			}
			// <summary>
			// Set the comparison value.
			// </summary>
			public virtual void a(double value) {
				this.weight = value;
			}
		}
	}
}
