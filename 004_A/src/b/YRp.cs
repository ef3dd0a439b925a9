/*
 * Builds sweep-line data for computing layers of an orthogonal embedding's segments. p turns each
 * input segment into an FSP whose start precedes its end in the geometry's order, records it at
 * FSI points, and frames everything with a top and a bottom segment. S adds crossings that lie
 * ahead of the sweep position as new points. FSJ keeps the segments the sweep currently cuts as a
 * list of cells, each holding a chain of same-line segments linked through D, and can locate,
 * insert, remove and reverse them. FSS, FSx and FSn give the orderings these steps compare by.
 */
namespace b {
	using System;
	using System.Collections;
	using System.IO;
	using zaldaNia.jalsaTro.Algorithms;
	/// <summary>
	/// Computes layers of the segments of an orthogonal embedding
	/// by sweeping over the segments ordered by their lines.
	/// </summary>
	internal sealed partial class YRp {
		protected int E;
		YRk r;
		FSA L;
		Graph bqj;
		Yz P;
		Rb bqk;
		FSY s;
		/// <summary>
		/// Sets the visitor to be invoked for every layer.
		/// </summary>
		/// <param name="visitor">the visitor to be used to visit layers</param>
		public void a(FSA visitor) {
			L = visitor;
		}
		/// <summary>
		/// Sets the switcher and clears the graph data.
		/// </summary>
		/// <param name="switcher">is a class that is able to switch edges</param>
		public void o(YRk geometry, RE segments, FSY switcher) {
			// Drops the graph, node data and edge data left by an earlier call to j and sets E to
			// 1; the geometry and segment arguments are not stored.
			s = switcher;
			bqj = null;
			P = null;
			bqk = null;
			E = 1;
		}
		/// <summary>
		/// Computes the layers of given embedding.
		/// </summary>
		public void j(YRk geometry, RE segments, Graph graph, Rb nodeData, Yz edgeData) {
			bqj = graph;
			graph.fH();
			bqk = nodeData;
			P = edgeData;
			// E is 0 while the graph data set above is in use, and o sets it back to 1 after
			// clearing that data.
			E = 0;
			p(geometry, segments);
			// After the sweep, every edge's data must be an FSP, or the cast throws; each one is
			// replaced by the FSP's j value, the segment it was built from.
			Rq edges = graph.fp();
			while (edges.h) {
				Yh edge = edges.S;
				object original = ((FSP)edgeData.j(edge)).j;
				edgeData.j(edge, original);
				edges.G();
			}
		}

		/// <summary>
		/// Gives each segment an index in iteration order, so the two frame segments added at the
		/// end get the last two indices.
		/// </summary>
		void p(RE segments, YRa points, FSJ sweep) {
			int index = 0;
			IComparer order = r.at();
			double bound = 1d;
			Rk iterator = segments.y();
			while (iterator.H) {
				YRt edge = (YRt)iterator.M();
				YRE start, end, swap;
				start = edge.d();
				end = edge.b();
				// Orients the segment so that start never comes after end in r.at(), which makes
				// start's FSI the one the segment leaves and end's FSI the one it reaches.
				if (order.Compare(start, end) > 0) {
					swap = end;
					end = start;
					start = swap;
				}
				double startX = r.kx(start);
				double startY = r.ky(start);
				double endX = r.kx(end);
				double endY = r.ky(end);
				if (startX < 0d) {
					startX = -startX;
				}
				if (startY < 0d) {
					startY = -startY;
				}
				if (endX < 0d) {
					endX = -endX;
				}
				if (endY < 0d) {
					endY = -endY;
				}
				// Doubles bound until it exceeds every absolute coordinate seen so far; for a
				// largest coordinate of 5, bound goes 1, 2, 4, 8, and a coordinate of exactly 4
				// also ends at 8.
				while (startX >= bound || startY >= bound || endX >= bound || endY >= bound) {
					bound *= 2d;
				}
				// Each position gets one FSI in points, created the first time any segment touches
				// it, so segments sharing an endpoint share its lists.
				FSI startPoint = (FSI)points.yv(start), endPoint;
				if (startPoint == null) {
					startPoint = new FSI(start);
					points.U(start, startPoint);
				}
				endPoint = (FSI)points.yv(end);
				if (endPoint == null) {
					endPoint = new FSI(end);
					points.U(end, endPoint);
				}
				if (!UW.YS.l<object, object>(start, end, 865, '\u031B')) {
					FSP segment = new FSP(this, start, end, edge, index++);
					startPoint.g.Add(segment);
					endPoint.E.Add(segment);
				}
			}
			// The four corners lie strictly outside every input point, so the top and bottom frame
			// segments bound all input segments from above and below.
			YRE leftTop = r.sO(-bound, bound);
			YRE rightTop = r.sO(bound, bound);
			YRE leftBottom = r.sO(-bound, -bound);
			YRE rightBottom = r.sO(bound, -bound);
			YRt topEdge = r.sh(leftTop, rightTop);
			YRt bottomEdge = r.sh(leftBottom, rightBottom);
			FSP topSegment = new FSP(this, leftTop, rightTop, topEdge, index++);
			FSP bottomSegment = new FSP(this, leftBottom, rightBottom, bottomEdge, index++);
			// Both frame segments are inserted at their left corners, so they are in the sweep
			// structure before any input segment.
			sweep.H(leftTop, topSegment);
			sweep.H(leftBottom, bottomSegment);
		}
		/// <summary>
		/// Adds the crossing of the two segment chains as a new point
		/// if both chains reach beyond it.
		/// </summary>
		protected void S(object position, YRa points, FSP first, FSP second) {
			YRE crossing = first.v.kP(second.v);
			if (crossing == null) {
				return;
			}
			// Only crossings that come strictly after the current sweep position in r.at() are
			// kept.
			if (r.at().Compare(position, crossing) >= 0) {
				return;
			}
			bool firstPassed = false;
			// Walks the chain from first through D until some segment ends after the crossing; if
			// none does, the chain stops before the crossing and no point is added.
			do {
				if (r.at().Compare(crossing, first.S) < 0) {
					firstPassed = true;
				}
				first = first.D;
			}
			while (first != null && !firstPassed);
			bool secondPassed = false;
			do {
				if (r.at().Compare(crossing, second.S) < 0) {
					secondPassed = true;
				}
				second = second.D;
			}
			while (second != null && !secondPassed);
			if (!firstPassed || !secondPassed) {
				return;
			}
			// A crossing already in points is not replaced, so its existing segment lists stay
			// intact.
			if (!points.yn(crossing)) {
				FSI point = new FSI(crossing);
				points.U(crossing, point);
			}
		}
		/// <summary>
		/// A segment of the embedding; segments on the same line are chained.
		/// </summary>
		public sealed class FSP {
			/// <summary>
			/// t and S are the oriented endpoints, v is the line r.sh builds through them, D links
			/// the next segment on the same line and T is the sweep cell that holds the chain.
			/// </summary>
			internal RL r;
			internal Yi T;
			internal YRE t;
			internal YRE S;
			internal YRt j;
			internal int L;
			internal YRt v;
			internal FSP D;
			readonly YRp owner;
			internal static int[] pq;
			public FSP(YRp outer, YRE start, YRE end, YRt edge, int index) {
				owner = outer;
				t = start;
				S = end;
				L = index;
				j = edge;
				v = owner.r.sh(t, S);
				D = null;
			}
			public void a(FSP next) {
				D = next;
			}
			public bool H() {
				return D != null;
			}
			public void a(Yi cell) {
				T = cell;
			}
			public override string ToString() {
				return t + " " + S;
			}
			public bool a() {
				return UW.YS.l<object, object>(t, j.d(), 944, '\u03CA');
			}
			public int b() {
				return L;
			}
		}

		/// <summary>
		/// A point with its outgoing and incoming segments.
		/// </summary>
		public sealed class FSI {
			/// <summary>
			/// g holds segments starting at this point and E holds segments ending here, as filled
			/// in by p.
			/// </summary>
			public Rt g;
			public Rt E;
			internal YRE B;
			public FSI(YRE position) {
				B = position;
				g = new Rt();
				E = new Rt();
			}
			public object a() {
				return B;
			}
			public override string ToString() {
				return Cs.R<object>(B, '\u0354', 818);
			}
			internal static void T<T0, T1>(T1 writer, T0 text, char key, int salt) where T0 : class where T1 : TextWriter {
				int counter = 0;
				char[] first = YYj.O;
				char[] second = Yq.pk;
				byte[] third = pV.mT.lD;
				char[] fourth = Mq.Y;
				int state = 4;
				while (state != 8) {
					switch (state) {
						case 0:
							state = 7;
							break;
						case 1:
						case 6:
						case 9:
							writer.WriteLine((string)(object)text);
							counter++;
							state = fourth[147] - 47277;
							break;
						case 7:
							counter++;
							state = fourth[147] - 47277;
							break;
						case 2:
						case 5:
							state = 3;
							break;
						case 3:
							if (((key ^ salt) - 16 ^ counter) == 0) {
								state = third[106] - 99;
							}
							else {
								state = second[216] - second[216];
							}
							break;
						default:
							counter = 0;
							state = first[120] - 27986;
							break;
					}
				}
			}
		}

		sealed partial class FSJ {
			FSS comparer;
			readonly YRp owner;
			/// <summary>
			/// Expects the cells ordered so that every head line with a positive side precedes any
			/// that contain position, which in turn precede those with a negative side; a
			/// containing head after a negative one throws.
			/// </summary>
			internal void o(YRE position, Rt found, FSP[] neighbours) {
				found.Clear();
				Yi cell = P.U;
				Yi below = null;
				Yi above = null;
				bool passed = false;
				while (cell != null) {
					FSP segment = (FSP)P.tH(cell);
					int side = owner.r.sG(segment.v, position);
					if (side > 0) {
						below = cell;
					}
					if (side == 0) {
						if (passed) {
							throw new Exception("YStruct not correct on get !");
						}
						do {
							found.Add(segment);
							segment = segment.D;
						}
						while (segment != null);
					}
					if (side < 0) {
						if (!passed) {
							above = cell;
						}
						passed = true;
					}
					cell = P.Q(cell);
				}
				// neighbours[0] is the last head line with a positive side and neighbours[1] the
				// first with a negative side.
				neighbours[0] = (FSP)P.tH(below);
				neighbours[1] = (FSP)P.tH(above);
			}
			internal void H(YRE position, FSP segment) {
				Yi cell = P.U;
				comparer.H(position);
				while (cell != null) {
					FSP current = (FSP)P.tH(cell);
					// Order 0 means the segment is on the same line as the head of this cell, so
					// it joins that cell's chain instead of getting a cell of its own.
					int order = comparer.Compare(segment, current);
					if (order == 0) {
						FSP previous = null;
						// Keeps each chain sorted by ascending index; for chain indices 2 and 7, a
						// new segment with index 5 goes between them, and index 1 becomes the new
						// head stored in the cell.
						while (current != null && current.b() < segment.b()) {
							previous = current;
							current = current.D;
						}
						if (previous == null) {
							current = (FSP)P.tH(cell);
							segment.a(current);
							P.Y(cell, segment);
						}
						else {
							segment.a(previous.D);
							previous.a(segment);
						}
						segment.a(cell);
						return;
					}
					// The walk stops at the first cell the segment compares greater than, and P.O
					// inserts it there; if no cell stops it, P.X appends it.
					if (order > 0) {
						Yi inserted = P.O(segment, cell);
						segment.a(inserted);
						return;
					}
					cell = P.Q(cell);
				}
				Yi appended = P.X(segment, null);
				segment.a(appended);
			}
			internal void l(FSP segment) {
				FSP head = (FSP)P.tH(segment.T);
				// Removing a chain head either puts its successor into the cell, which already
				// points back to that cell through T, or removes the cell when the chain becomes
				// empty.
				if (head == segment) {
					if (segment.D != null) {
						P.Y(segment.T, segment.D);
					}
					else {
						P.tt(head.T);
					}
					return;
				}
				// segment must be in the chain of segment.T, or this walk runs past the chain's
				// end.
				while (head.D != segment) {
					head = head.D;
				}
				head.D = segment.D;
			}
			internal void kP(YRE position) {
				Rt crossing = new Rt();
				Yi cell = P.U;
				Yi last = null;
				bool finished = false;
				while (cell != null) {
					FSP segment = (FSP)P.tH(cell);
					// The head lines that contain position must form one unbroken run of cells; a
					// second run throws.
					if (segment.v.ks(position)) {
						if (finished) {
							throw new Exception("YStruct not correct on swap !");
						}
						last = cell;
						crossing.Add(segment);
					}
					else if (last != null) {
						finished = true;
					}
					cell = P.Q(cell);
				}
				kP(crossing);
			}
			internal void kP(Rt segments) {
				if (segments.Count == 0) {
					return;
				}
				Yi cell = P.U;
				object first = segments.f(0);
				while (P.tH(cell) != first) {
					cell = P.Q(cell);
				}
				// Reverses the run in place: cells holding A, B, C hold C, B, A afterwards, with
				// each cell checked first against the segment in original order.
				for (int index = segments.Count - 1; index >= 0; index--) {
					if (!UW.YS.l<object, object>(P.tH(cell), segments.f(segments.Count - 1 - index), 483, '\u0199')) {
						throw new Exception("Cannot swap segments");
					}
					FSP segment = (FSP)segments.f(index);
					P.Y(cell, segment);
					// Every segment of a moved chain gets its new cell in T, so later lookups
					// through T match the new order.
					do {
						segment.a(cell);
						segment = segment.D;
					}
					while (segment != null);
					cell = P.Q(cell);
				}
			}
			internal FSP Y(FSP segment) {
				Yi cell = P.Q(segment.T);
				if (cell == null) {
					return null;
				}
				return (FSP)P.tH(cell);
			}
			internal FSP kP(FSP segment) {
				// Returns the segment of the cell P.n gives from this segment's cell, or null when
				// there is none.
				Yi cell = P.n(segment.T);
				if (cell == null) {
					return null;
				}
				return (FSP)P.tH(cell);
			}
			public FSJ(YRp outer) {
				owner = outer;
				P = new Yf();
				comparer = new FSS(owner);
			}
		}

		internal sealed class FSS : IComparer, YM.hP {
			internal YRE R;
			internal IComparer v;
			readonly YRp owner;
			internal FSS(YRp outer) {
				owner = outer;
				v = new FSx(owner);
			}
			/// <summary>
			/// Must be called before Compare, which measures every comparison against this
			/// position.
			/// </summary>
			internal void H(YRE position) {
				R = position;
			}
			public int Compare(object x, object y) {
				FSP first = (FSP)x;
				FSP second = (FSP)y;
				// Only the second segment's line decides the side of R; the negated side is
				// returned, and a tie falls back to the line order of FSx.
				int side = owner.r.bf(second.t, second.S, R);
				
				if (side != 0) {
					return -side;
				}

				return v.Compare(first, second);
			}
		}

		/// <summary>
		/// Compares segments by their lines.
		/// </summary>
		internal sealed class FSx : IComparer, YM.hP {
			internal IComparer T;
			readonly YRp owner;
			public int Compare(object x, object y) {
				if (x == y) {
					return 0;
				}
				FSP first = (FSP)x;
				FSP second = (FSP)y;
				// Swapping the arguments makes this order the reverse of the geometry's line
				// comparer.
				return T.Compare(second.v, first.v);
			}
			public FSx(YRp outer) {
				owner = outer;
				T = owner.r.@as();
			}
		}

		internal sealed class FSn : IComparer, YM.hP {
			Yz segmentData;
			FSx lineComparer;
			readonly YRp owner;
			public FSn(YRp outer, Yz data) {
				owner = outer;
				segmentData = data;
				lineComparer = new FSx(owner);
			}
			public int Compare(object x, object y) {
				if (x == y) {
					return 0;
				}
				// Keys are compared through the FSP stored for them in segmentData, first by line
				// and then by index passed to YM.h in reverse order.
				int order = lineComparer.Compare(segmentData.j(x), segmentData.j(y));
				if (order != 0) {
					return order;
				}
				FSP first = (FSP)segmentData.j(x);
				FSP second = (FSP)segmentData.j(y);
				return YM.h(second.b(), first.b());
			}
		}

		/// <summary>
		/// Visitor interface to get the layers.
		/// </summary>
		public interface FSA {
			void s(FSI point);
		}
		/// <summary>
		/// Switches edges and cycles in the embedded graph.
		/// </summary>
		public interface FSY {
			/// <param name="edge">an edge</param>
			/// <param name="cycle">a cycle</param>
			void j(object edge, object cycle);
		}
	}
}
