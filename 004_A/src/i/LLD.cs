/*
 * Sweeps a set of segments in the order given by the kernel's point comparer, keeping an event
 * queue of points and a status structure of active segments. K seeds the queue with segment
 * endpoints and adds two sentinel segments that enclose every input endpoint. E then pops events,
 * updates the status and schedules crossings of newly adjacent segments through J. With W at 0,
 * each event becomes a graph node joined to the segments it touches, and the D overloads turn that
 * graph into an embedding or relabel its edges. With W at 1, set by t, the segment pairs meeting
 * at each event go to the YCb listener instead.
 */
namespace i {
	internal sealed partial class LLD {
		/// <summary>
		/// Mode of the sweep: 0 makes E build graph nodes and edges, and 1 makes it report segment
		/// pairs to pairListener.
		/// </summary>
		protected int W;
		private LLL geometry;
		private YCC eventListener;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private Ng edgeMap;
		private Nw nodeMap;
		private YCb pairListener;

		public void a(YCC listener) {
		    eventListener = listener;
		}

		/// <summary>
		/// Prepares pair-reporting mode only; the kernel and segments are not stored here, so E
		/// must still be called with them afterwards.
		/// </summary>
		public void t(LLL kernel,BO segments,YCb listener) {
			pairListener = listener;
			graph = null;
			edgeMap = null;
			nodeMap = null;
			W = 1;
		}

		/// <summary>
		/// Builds the sweep graph inside the embedding's graph, then adds a twin for each edge so
		/// every segment piece is stored twice.
		/// </summary>
		public void D(LLL kernel,BO segments,LLF embedding,Nw nodes,Ng edges) {
			graph = embedding.k();
			graph.xR();
			nodeMap = nodes;
			edgeMap = edges;
			W = 0;
			E(kernel,segments);
			BM edgeList = new BM(graph.c);
			for (NL cursor = graph.xn(); cursor.D; cursor.Ph()) {edgeList.Add(cursor.Y);}

			// Edges are handed to Lj.K with a YCw comparer before any twin is added, so twins are
			// created in that order.
			Lj.K(edgeList, new YCw(this,edges));
			for (int index = 0; index < edgeList.get_Count(); index++) {
				Lz edge = (Lz)edgeList.O(index);
				Lz twin = graph.C(edge.c, edge.c.S, edge.e, (Lz)null, Nv.l, Nv.l);
				embedding.J(edge,twin);
				YCr segment = (YCr)edges.N(edge);
				// Only one edge of each pair is hidden, and YCr.a() decides which one.
				if (segment.a()) {
					embedding.Wd(edge);
				} else {
					embedding.Wd(twin);
				}

				// Both edges are relabelled from the sweep entry to the caller's original segment,
				// so afterwards edges maps to input segments rather than to YCr objects.
				edges.N(edge, segment.E);
				edges.N(twin, segment.E);
			}
		}

		/// <summary>
		/// Same sweep as the embedding overload but without twins; each edge's YCr value is
		/// replaced with its original segment.
		/// </summary>
		public void D(LLL kernel,BO segments,zaldaNia.jalsaTro.Algorithms.Graph target,Nw nodes,Ng edges) {
			graph = target;
			target.xR();
			nodeMap = nodes;
			edgeMap = edges;
			W = 0;
			E(kernel,segments);
			for (NL cursor = target.xn(); cursor.D; cursor.Ph()) {
				Lz edge = cursor.Y;
				object data = ((YCr)edges.N(edge)).E;
				edges.N(edge, data);
			}

		}

		/// <summary>
		/// Each iteration removes the smallest queued point, so events are handled in the kernel's
		/// order, and J only queues crossings that lie after the current point.
		/// </summary>
		public void E(LLL kernel,BO segments) {
			geometry = kernel;
			LLx queue = new LLx(kernel.at());
			YCH status = new YCH(this);
			K(segments,queue,status);
			YCr[] bounds = new YCr[2];
			// status.J is given touched and bounds to fill for the current point; both objects are
			// reused across all events.
			BM touched = new BM();
			NF node = null;
			while (!queue.get_Empty()) {
				object key = queue.QW();
				YCj point = (YCj)queue.kM(key);
				LLN location = point.J;
				queue.kQ(key);
				if (eventListener != null) {
					eventListener.C(point);
				}

				status.J(location,touched,bounds);
				// Each segment's S holds the node of its previous event, so the new edge joins
				// that node to this one and S is then advanced to the new node.
				if (W == 0) {
					node = graph.m();
					nodeMap.N(node,location);
					for (int index = 0; index < touched.get_Count(); index++) {
						YCr segment = (YCr)touched.O(index);
						Lz edge = graph.C(node, node.S, segment.S, (Lz)null, Nv.l, Nv.l);
						edgeMap.N(edge,segment);
						segment.S = node;
					}
				}

				// Ending entries are removed first, status.nj(location) is called next, and only
				// then are starting entries inserted with S set to this event's node.
				for (int index = 0; index < point.g.get_Count(); index++) {
					YCr ending = (YCr)point.g.O(index);
					status.E(ending);
				}

				status.nj(location);
				for (int index = 0; index < point.S.get_Count(); index++) {
					YCr starting = (YCr)point.S.O(index);
					starting.S = node;
					status.o(location,starting);
				}

				// After touched.h(point.S), both loops run over the whole list, so every ordered
				// pair is reported, including each entry with itself: for a list {a, b} the
				// listener gets (a,a), (a,b), (b,a) and (b,b).
				if (W == 1) {
					touched.h(point.S);
					for (int first = 0; first < touched.get_Count(); first++) {
						object left = touched.O(first);
						for (int second = 0; second < touched.get_Count(); second++) {
							object right = touched.O(second);
							pairListener.M(left,right);
						}
					}
				}

				// The entries at each edge of the changed range are checked against their outer
				// neighbours, since only those pairs can have newly become adjacent.
				YCr below = status.r(bounds[0]);
				J(location,queue,bounds[0],below);
				YCr above = status.nj(bounds[1]);
				J(location,queue,above,bounds[1]);
			}

		}

		/// <summary>
		/// Creates one event per distinct endpoint and orients each segment so its start precedes
		/// its end. It also doubles bound until bound exceeds every absolute coordinate; a largest
		/// coordinate of 5 gives 1, 2, 4, 8, so bound ends at 8.
		/// </summary>
		private void K(BO segments,LLx queue,YCH status) {
			int count = 0;
			System.Collections.IComparer order = geometry.at();
			double bound = 1d;
			BB cursor = segments.V();
			while (cursor.l) {
				LLB segment = (LLB)cursor.u();
				LLN start = segment.d();
				LLN end = segment.b();
				if (order.Compare(start,end) > 0) {
					LLN swap = end;
					end = start;
					start = swap;
				}

				double startX = geometry.nx(start);
				double startY = geometry.nb(start);
				double endX = geometry.nx(end);
				double endY = geometry.nb(end);
				if (startX < 0d) {startX = -startX;}

				if (startY < 0d) {startY = -startY;}

				if (endX < 0d) {endX = -endX;}

				if (endY < 0d) {endY = -endY;}

				while (startX >= bound || startY >= bound || endX >= bound || endY >= bound) {bound *= 2d;}

				YCj startPoint = (YCj)queue.kM(start);
				if (startPoint == null) {
					startPoint = new YCj(start);
					queue.O(start,startPoint);
				}

				YCj endPoint = (YCj)queue.kM(end);
				if (endPoint == null) {
					endPoint = new YCj(end);
					queue.O(end,endPoint);
				}

				// Segments for which this check holds still get endpoint events but receive no
				// entry.
				if (OL.wi.O<object, object>(start, end, 451, 403)) {continue;}

				// count numbers entries in input order, and the two sentinels take the last two
				// indices.
				YCr entry = new YCr(this,start,end,segment,count++);
				startPoint.S.Add(entry);
				endPoint.g.Add(entry);
			}

			// The sentinels join corners built from plus and minus bound; since every absolute
			// coordinate is below bound, they enclose all input endpoints and give the status
			// fixed outer neighbours.
			LLN upperLeft = geometry.MG(-bound,bound);
			LLN upperRight = geometry.MG(bound,bound);
			LLN lowerLeft = geometry.MG(-bound,-bound);
			LLN lowerRight = geometry.MG(bound,-bound);
			LLB upper = geometry.MO(upperLeft,upperRight);
			LLB lower = geometry.MO(lowerLeft,lowerRight);
			YCr upperEntry = new YCr(this,upperLeft,upperRight,upper,count++);
			YCr lowerEntry = new YCr(this,lowerLeft,lowerRight,lower,count++);
			status.o(upperLeft,upperEntry);
			status.o(lowerLeft,lowerEntry);
		}

		/// <summary>
		/// Queues the crossing of two status neighbours. The crossing is dropped if the segments do
		/// not meet or if it does not come after the current point.
		/// </summary>
		protected void J(object location,LLx queue,YCr lower,YCr upper) {
			LLN crossing = lower.Q.K(upper.Q);
			if (crossing == null) {return;}

			if (geometry.at().Compare(location,crossing) >= 0) {return;}

			// Walks each side's chain of bsa successors; a side counts only if some entry in its
			// chain ends after the crossing.
			bool lowerPassed = false;
			do {
				if (geometry.at().Compare(crossing,lower.r) < 0) {lowerPassed = true;}

				lower = lower.bsa;
			} while (lower != null && !lowerPassed);

			bool upperPassed = false;
			do {
				if (geometry.at().Compare(crossing,upper.r) < 0) {upperPassed = true;}

				upper = upper.bsa;
			} while (upper != null && !upperPassed);

			if (lowerPassed && upperPassed && !queue.kk(crossing)) {
				YCj point = new YCj(crossing);
				queue.O(crossing,point);
			}
		}

		public LLD() : base() {
		}

		/// <summary>
		/// Sweep entry for one oriented segment: W and r are its start and end under the point
		/// order, E is the input segment, and Q is the kernel segment used for crossings and
		/// comparisons. brz is its creation index, S the graph node of its last event, w its status
		/// item, and bsa the next entry sharing that item.
		/// </summary>
		public sealed class YCr {
			internal NF S;
			internal LD w;
			internal LLN W;
			internal LLN r;
			internal LLB E;
			internal int brz;
			internal LLB Q;
			internal YCr bsa;
			private readonly LLD owner;

			public YCr(LLD parent,LLN start,LLN end,LLB segment,int index) {
				owner = parent;
				W = start;
				r = end;
				brz = index;
				E = segment;
				Q = owner.geometry.MO(W,r);
				bsa = null;
			}

			public void a(YCr next) {
			    bsa = next;
			}

			public bool l() {
			    return !(bsa == null);
			}

			public void a(LD item) {
			    w = item;
			}

			public override string ToString() {
			    return cO.YYQ.O<object, object, object>(W, " ", r, 339, 'Ę');
			}

			/// <summary>
			/// Compares the start with the input segment's first point; D uses this result to pick
			/// which of an edge and its twin is hidden.
			/// </summary>
			public bool a() {
			    return OL.wi.O<object, object>(W, E.d(), 213, 133);
			}

			public int b() {
			    return brz;
			}
		}

		/// <summary>
		/// Event at one point: S lists the entries starting here and g the entries ending here.
		/// </summary>
		public sealed class YCj {
			public BM S;
			public BM g;
			internal LLN J;

			public YCj(LLN location) {
				J = location;
				S = new BM();
				g = new BM();
			}

			public object a() {
				return J;
			}

			public override string ToString() {
				return Sr.i<object>(J, 495, 505);
			}
		}

        private sealed partial class YCH {
			private YCa comparer;
			private readonly LLD owner;

            /// <summary>
            /// Removes an entry from the chain stored at its status item. A head entry is replaced
            /// by its successor, or the item is deleted if it has none; otherwise the chain is
            /// walked to the predecessor and relinked. The entry must be in that chain.
            /// </summary>
            internal void E(YCr segment) {
				YCr current = (YCr)A.fG(segment.w);
				if (current == segment) {
					if (segment.bsa != null) {
						A.u(segment.w,segment.bsa);
						return;
					}

					A.fJ(current.w);
					return;
				}

				while (current.bsa != segment) {current = current.bsa;}

				current.bsa = segment.bsa;
			}

			/// <summary>
			/// r and nj return the entry at the neighbouring status item on either side, or null at
			/// an end.
			/// </summary>
			internal YCr r(YCr segment) {
				LD item = A.fx(segment.w);
				if (item == null) {return null;}

				return (YCr)A.fG(item);
			}

			internal YCr nj(YCr segment) {
				LD item = A.fI(segment.w);
				if (item == null) {return null;}

				return (YCr)A.fG(item);
			}

			public YCH(LLD parent) {
				owner = parent;
				A = new LF();
				comparer = new YCa(owner);
			}
		}

        /// <summary>
        /// Status order at sweep point u: the negated side of u relative to the second entry's
        /// line, with YCU breaking the tie when u lies on that line.
        /// </summary>
        internal sealed class YCa : System.Collections.IComparer, Lj.HY {
     		internal LLN u;
			internal System.Collections.IComparer bsc;
            private readonly LLD owner;

			internal YCa(LLD parent) {
				owner = parent;
				bsc = new YCU(owner);
			}

			internal void r(LLN location) {
				u = location;
			}

            public int Compare(object first,object second) {
				YCr left = (YCr)first;
				YCr right = (YCr)second;
				int side = owner.geometry.kY(right.W,right.r,u);
				if (side != 0) {return -side;}

				return bsc.Compare(left,right);
			}
		}

        /// <summary>
        /// Orders entries by their Q segments using the kernel comparer with the arguments swapped,
        /// which reverses that order; an entry compared with itself gives 0.
        /// </summary>
        internal sealed class YCU : System.Collections.IComparer, Lj.HY {
			internal System.Collections.IComparer S;
			private readonly LLD owner;

			public int Compare(object first,object second) {
				if (first == second) {return 0;}

				YCr left = (YCr)first;
				YCr right = (YCr)second;
				return S.Compare(right.Q,left.Q);
			}

			public YCU(LLD parent) {
				owner = parent;
				S = owner.geometry.@as();
			}
		}

        /// <summary>
        /// Orders graph edges by the entries edgeMap holds for them, and breaks ties by creation
        /// index with the arguments swapped.
        /// </summary>
        internal sealed class YCw : System.Collections.IComparer, Lj.HY {
			private Ng edgeMap;
			private YCU segmentComparer;
			private readonly LLD owner;

			public YCw(LLD parent,Ng edges) {
				owner = parent;
				edgeMap = edges;
				segmentComparer = new YCU(owner);
			}

			public int Compare(object first,object second) {
				if (first != second) {
					int result = segmentComparer.Compare(edgeMap.N(first),edgeMap.N(second));
					if (result != 0) {return result;}

					YCr left = (YCr)edgeMap.N(first);
					YCr right = (YCr)edgeMap.N(second);
					return Lj.u(right.b(),left.b());
				}

				return 0;
			}
		}

		public interface YCC {
			void C(YCj p0);
		}

		public interface YCb {	void M(object p0,object p1);}
	}
}
