/*
 * Bundles the edges that share a group id at a node through small dummy nodes, and later undoes
 * the bundling. M scans every node and sorts its edges into RlS groups by the group id at that
 * end. For each qualifying group it adds a 2x2 dummy and one group edge to the node. Each affected
 * original edge is then hidden and replaced by an edge to its dummy or dummies; the new edges are
 * recorded in that edge's RlW and announced to eKp listeners. Ft(graph, dummyMarks) unhides the
 * edges, rebuilds their paths from the recorded edges and deletes the dummies, and a(Graph) then
 * disposes the edge maps.
 */
namespace m {
	using System;
	using System.Collections;

	internal sealed class evL {
		/// <summary>
		/// Key under which the group of each dummy group node is registered.
		/// </summary>
		public static readonly object N = "y.layout.orthogonal.mixed.GroupingManager: Dummy Node Group";
		/// <summary>
		/// When true, a group bundles only the edges that end at its most common path point, the
		/// dummy is placed at that point, and Ft(graph, group) runs for the group.
		/// </summary>
		private bool optimizePorts;
		// maps an edge to the group id at its source
		private WO sourceGroupIds;
		// maps an edge to the group id at its target
		private WO targetGroupIds;
		// the edges of the original graph that have been hidden and replaced by traces
		private Ws hiddenEdges;
		// contains all edges that connect a node to a dummy group node
		private Ws groupEdges;
		// maps an original edge to its traces
		private WO traces;
		// TRUE <==> edge was created by this manager
		private WO groupEdgeMarks;
		// maps a dummy group node to its group
		private WR groupOfDummy;
		// The Observers
		private Wz listeners;
		/// <summary>
		/// Size given to every dummy node that M creates.
		/// </summary>
		protected static readonly WT dummyNodeSize = new WT(2d, 2d);
		/// <summary>
		/// All maps stay null until M runs, but the listener list exists from the start, so
		/// listeners can be added before M.
		/// </summary>
		public evL() {
			sourceGroupIds = null;
			targetGroupIds = null;
			hiddenEdges = null;
			groupEdges = null;
			traces = null;
			groupEdgeMarks = null;
			groupOfDummy = null;
			listeners = new Wz();
		}

		public WO b() {
			return groupEdgeMarks;
		}

		public bool a() {
			return optimizePorts;
		}

		public void a(bool value) {
			optimizePorts = value;
		}

		public void p(eKp listener) {
			listeners.Add(listener);
		}

		/// <summary>
		/// Removes only the first occurrence of the listener; an unregistered listener is ignored.
		/// </summary>
		public void a(eKp listener) {
			int index = listeners.IndexOf(listener);
			if (index >= 0) {
				listeners.Remove(index);
			}
		}

		/// <summary>
		/// Listeners are called in registration order with the hidden edge and its non-null traces.
		/// </summary>
		protected void NotifyReplaced(Wv edge, Wv[] edgeTraces) {
			int i;
			for (i = 0; i < listeners.Count; i++) {
				eKp listener = (eKp) listeners.I(i);
				listener.dR(edge, edgeTraces);
			}
		}

		protected void NotifyRestored(Wv[] edgeTraces, Wv edge) {
			int i;
			for (i = 0; i < listeners.Count; i++) {
				eKp listener = (eKp) listeners.I(i);
				listener.dF(edgeTraces, edge);
			}
		}

		/// <summary>
		/// If sourceGroups or targetGroups is null, every id on that side stays null, and groups
		/// with a null id are never bundled.
		/// </summary>
		public void M(TK graph, WR dummyMarks, WH sourceGroups, WH targetGroups, WR nodeKinds) {
			groupOfDummy = graph.VP();
			graph.j(N, groupOfDummy);
			sourceGroupIds = graph.Vn();
			// map every edge to the group at its source
			if (sourceGroups != null) {
				Wm ec = graph.VA();
				while (ec.Q) {
					Wv edge = ec.M;
					sourceGroupIds.U(edge, sourceGroups.U(edge));
					ec.L();
				}
			}
			targetGroupIds = graph.Vn();
			// map every edge to the group at its target
			if (targetGroups != null) {
				Wm ec = graph.VA();
				while (ec.Q) {
					Wv edge = ec.M;
					targetGroupIds.U(edge, targetGroups.U(edge));
					ec.L();
				}
			}
			// Nodes and edges are captured before any dummy or group edge exists, so the second
			// pass over edges only sees original edges.
			WC[] nodes = graph.Vk();
			Wv[] edges = graph.VJ();
			groupEdges = new Ws();
			TO groups = new TO();
			WO sourceDummies = graph.Vn();
			WO targetDummies = graph.Vn();
			groupEdgeMarks = graph.Vn();
			traces = graph.Vn();
			// Only original edges get an RlW; group and replacement edges have none.
			Wm allEdges = graph.VA();
			while (allEdges.Q) {
				traces.U(allEdges.M, new evL.RlW());
				allEdges.L();
			}
			int z;
			for (z = 0; z < nodes.Length; z++) {
				WC node = nodes[z];
				// The group table is cleared per node, so the same id at two different nodes forms
				// two separate groups.
				groups.gg();
				// group ids of the edges at this node
				eB groupIds = new eB();
				Wm adjacent = node.YV();
				while (adjacent.Q) {
					Wv edge = adjacent.M;
					GO groupId;
					// The group id is read from the end of the edge that touches this node. A
					// self-loop takes its source id and, because its target is also the node, it
					// counts as an in-edge.
					if (edge.c == node) {
						groupId = (GO) sourceGroupIds.U(edge);
					} else {
						groupId = (GO) targetGroupIds.U(edge);
					}
					evL.RlS group;
					if (!groups.Px(groupId)) {
						group = new evL.RlS(this, node, groupId);
						groups.V(groupId, group);
						groupIds.Add(groupId);
					} else {
						group = (evL.RlS) groups.Pz(groupId);
					}
					if (edge.M == node) {
						group.w(edge);
					} else {
						group.Y(edge);
					}
					adjacent.L();
				}
				eU ids = groupIds.L();
				// list of RlSs for this node
				while (ids.Q) {
					evL.RlS group = (evL.RlS) groups.Pz(ids.F);
					GO groupId = group.b();
					ex location = ex.bb;
					// Groups with a null id or a false e() are skipped. r() decides whether
					// in-edges and out-edges get separate dummies or share one.
					if (groupId != null && groupId.e()) {
						if (groupId.r()) {
							if (group.m() > 1) {
								Ws inEdges;
								if (!optimizePorts) {
									inEdges = group.bzr;
								} else {
									inEdges = new Ws();
									// Example: three in-edges, two of which end at the same path
									// point. Only those two are bundled, and the dummy's location
									// is that point.
									location = q(graph, group, inEdges, false);
									Ft(graph, group);
								}
								// A dummy is only worth adding for two or more edges; a single
								// edge is left as it is.
								if (inEdges.u > 1) {
									WC dummy = graph.w();
									graph.E(dummy, dummyNodeSize);
									nodeKinds.L(dummy, 1);
									graph.V(dummy, location);
									dummyMarks.O(dummy, true);
									groupOfDummy.U(dummy, group);
									// The group edge for in-edges runs from dummy to node and
									// carries the group id at its target.
									Wv groupEdge = graph.x(dummy, node);
									groupEdges.Add(groupEdge);
									groupEdgeMarks.O(groupEdge, true);
									targetGroupIds.U(groupEdge, groupId);
									Wm ic = inEdges.m();
									while (ic.Q) {
										Wv inEdge = ic.M;
										evL.RlW trace = (evL.RlW) traces.U(inEdge);
										targetDummies.U(inEdge, dummy);
										trace.b(groupEdge);
										ic.L();
									}
								}
							}
							if (group.q() > 1) {
								Ws outEdges;
								if (!optimizePorts) {
									outEdges = group.L;
								} else {
									outEdges = new Ws();
									location = q(graph, group, outEdges, true);
									Ft(graph, group);
								}
								if (outEdges.u > 1) {
									WC dummy = graph.w();
									dummyMarks.O(dummy, true);
									groupOfDummy.U(dummy, group);
									graph.E(dummy, dummyNodeSize);
									nodeKinds.L(dummy, 1);
									graph.V(dummy, location);
									Wv groupEdge = graph.x(node, dummy);
									groupEdges.Add(groupEdge);
									groupEdgeMarks.O(groupEdge, true);
									sourceGroupIds.U(groupEdge, groupId);
									Wm oc = outEdges.m();
									while (oc.Q) {
										Wv outEdge = oc.M;
										evL.RlW trace = (evL.RlW) traces.U(outEdge);
										sourceDummies.U(outEdge, dummy);
										trace.c(groupEdge);
										oc.L();
									}
								}
							}
						} else if (group.G() > 1) {
							Ws all = group.h();
							if (all.u > 1) {
								WC dummy = graph.w();
								graph.E(dummy, dummyNodeSize);
								nodeKinds.L(dummy, 1);
								graph.V(dummy, location);
								dummyMarks.O(dummy, true);
								groupOfDummy.U(dummy, group);
								Wv groupEdge = graph.x(dummy, node);
								groupEdges.Add(groupEdge);
								groupEdgeMarks.O(groupEdge, true);
								targetGroupIds.U(groupEdge, groupId);
								Wm ac = all.m();
								while (ac.Q) {
									Wv member = ac.M;
									evL.RlW trace = (evL.RlW) traces.U(member);
									if (member.M != node) {
										sourceDummies.U(member, dummy);
										trace.c(groupEdge);
									} else {
										targetDummies.U(member, dummy);
										trace.b(groupEdge);
									}
									ac.L();
								}
							}
						}
					}
					ids.L();
				}
			}
			hiddenEdges = new Ws();
			WO edgeIds = (WO) graph.Pt(Kv.c);
			int ct;
			for (ct = 0; ct < edges.Length; ct++) {
				Wv edge = edges[ct];
				GO sourceId = (GO) sourceGroupIds.U(edge);
				GO targetId = (GO) targetGroupIds.U(edge);
				WC sourceDummy = (WC) sourceDummies.U(edge);
				WC targetDummy = (WC) targetDummies.U(edge);
				// Edges without any dummy keep their place in the graph and get no trace.
				if (sourceDummy == null && targetDummy == null) {
					continue;
				}
				Wv replacement;
				if (sourceDummy != null && targetDummy != null) {
					replacement = graph.x(sourceDummy, targetDummy);
					sourceGroupIds.U(replacement, sourceId);
					targetGroupIds.U(replacement, targetId);
				} else if (sourceDummy != null) {
					replacement = graph.x(sourceDummy, edge.M);
					sourceGroupIds.U(replacement, sourceId);
					if (optimizePorts) {
						// The replacement starts at the dummy, so the walk runs from the path's
						// last point down to index 1. It drops any point for which vH.l with the
						// previously kept point is true, and reverses the result so the points run
						// forward again.
						Ds path = graph.PK(edge);
						Wz points = new Wz();
						ex last = graph.wT(edge);
						int count = path.gt();
						int k;
						for (k = 1; k < count; k++) {
							ex point = path.gL(count - k);
							if (!vH.l<object, object>(point, last, 157, 'ç')) {
								points.Add(point);
								last = point;
							}
						}
						graph.A(replacement, graph.wT(edge));
						graph.q(replacement, ex.bb);
						Wy reversed = new Wy((WU) points);
						graph.u(replacement, reversed.ff());
						Da.cx(graph, replacement);
					}
				} else {
					replacement = graph.x(edge.c, targetDummy);
					targetGroupIds.U(replacement, targetId);
					if (optimizePorts) {
						Ds path = graph.PK(edge);
						Wz points = new Wz();
						ex last = graph.wG(edge);
						int k;
						for (k = 0; k < path.gt() - 1; k++) {
							ex point = path.gL(k);
							if (!vH.l<object, object>(point, last, 766, 'ʄ')) {
								points.Add(point);
								last = point;
							}
						}
						graph.D(replacement, graph.wG(edge));
						graph.k(replacement, ex.bb);
						graph.u(replacement, new Wy((WU) points));
						Da.cx(graph, replacement);
					}
				}
				// The replacement becomes the original trace. With the source and target group
				// edges, the RlW then holds every edge that now stands in for this one.
				evL.RlW trace = (evL.RlW) traces.U(edge);
				trace.a(replacement);
				if (edgeIds != null) {
					edgeIds.U(replacement, edgeIds.U(edge));
				}
				groupEdgeMarks.O(replacement, true);
				NotifyReplaced(edge, trace.G());
				// The edge is hidden rather than removed, so the restoring Ft can put it back.
				graph.PB(edge);
				hiddenEdges.Add(edge);
			}
			// The per-edge dummy maps are only needed during this pass.
			graph.rD(sourceDummies);
			graph.rD(targetDummies);
		}

		/// <summary>
		/// Only for groups whose id has g() true and that have at least two in-edges. Sorting by
		/// source position lets neighbouring in-edges be compared pairwise; consecutive sources
		/// whose boxes overlap along the other axis get a new edge between them unless VV already
		/// finds one.
		/// </summary>
		internal void Ft(TK graph, evL.RlS group) {
			if (!group.b().g()) {
				return;
			}
			if (group.m() <= 1) {
				return;
			}
			Ws inEdges = new Ws(group.e());
			inEdges.cG(new evL.CenterXComparer(graph));
			Wm ec = inEdges.m();
			Wv previous = ec.M;
			WL previousBox = graph.wj(previous.c);
			ec.L();
			while (ec.Q) {
				Wv current = ec.M;
				WL box = graph.wj(current.c);
				// Overlap of half-open ranges: H=0,I=10 against H=5,I=10 gives 0<15 and 5<10,
				// which counts; boxes that only touch (H=10) do not.
				if (previousBox.H < box.H + box.I && box.H < previousBox.H + previousBox.I) {
					if (previous.c.VV(current.c) == null) {
						graph.x(previous.c, current.c);
					}
				}
				previous = current;
				previousBox = box;
				ec.L();
			}
			inEdges.cG(new evL.CenterYComparer(graph));
			Wm yc = inEdges.m();
			Wv last = yc.M;
			WL lastBox = graph.wj(last.c);
			yc.L();
			while (yc.Q) {
				Wv next = yc.M;
				WL nextBox = graph.wj(next.c);
				if (lastBox.g < nextBox.g + ((WT) nextBox).J && nextBox.g < lastBox.g + ((WT) lastBox).J) {
					if (last.c.VV(next.c) == null) {
						graph.x(last.c, next.c);
					}
				}
				last = next;
				lastBox = nextBox;
				yc.L();
			}
		}

		/// <summary>
		/// Groups the chosen edges (out-edges at source, in-edges otherwise) by their first or last
		/// path point and keeps the largest group. Edges with empty paths are ignored. If no point
		/// is found, ex.bb is returned and result is left unchanged.
		/// </summary>
		internal ex q(TK graph, evL.RlS group, Ws result, bool atSource) {
			ex best = ex.bb;
			eB points = new eB();
			TO edgesAtPoint = new TO();
			Wm ec;
			if (atSource) {
				ec = group.i();
			} else {
				ec = group.e();
			}
			while (ec.Q) {
				Wv edge = ec.M;
				Ds path = graph.PK(edge);
				if (path.gt() > 0) {
					ex point;
					if (atSource) {
						point = path.gL(0);
					} else {
						point = path.gL(path.gt() - 1);
					}
					Wz list = (Wz) edgesAtPoint.Pz(point);
					if (list != null) {
						list.Add(edge);
					} else {
						list = new Wz();
						list.Add(edge);
						edgesAtPoint.V(point, list);
						points.Add(point);
					}
				}
				ec.L();
			}
			eU pc = points.L();
			int max = 0;
			Wz bestList = null;
			while (pc.Q) {
				ex point = (ex) pc.F;
				Wz list = (Wz) edgesAtPoint.Pz(point);
				int count = list.Count;
				// The strict comparison keeps the earliest point on ties, since points are visited
				// in first-seen order.
				if (count > max) {
					best = point;
					max = count;
					bestList = list;
				}
				pc.L();
			}
			if (bestList != null) {
				result.g((WG) bestList);
			}
			return best;
		}

		/// <summary>
		/// Must come after the restoring Ft, which still reads traces.
		/// </summary>
		public void a(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			graph.rD(traces);
			graph.rD(groupEdgeMarks);
			graph.rD(sourceGroupIds);
			graph.rD(targetGroupIds);
		}

		/// <summary>
		/// Does nothing unless M has run.
		/// </summary>
		public void Ft(TK graph, WR dummyMarks) {
			if (hiddenEdges == null) {
				return;
			}
			Wm ec = hiddenEdges.m();
			while (ec.Q) {
				Wv edge = ec.M;
				graph.Py(edge);
				evL.RlW trace = (evL.RlW) traces.U(edge);
				NotifyRestored(trace.G(), edge);
				ec.L();
			}
			// Paths are rebuilt before the dummies are deleted, because MergeTrace reads dummy
			// node positions.
			RestorePaths(graph);
			WB nc = graph.VD();
			while (nc.Q) {
				WC node = nc.f;
				if (dummyMarks.O(node)) {
					graph.r(node);
				}
				nc.L();
			}
			graph.rI(N);
			graph.ra(groupOfDummy);
		}

		// appends the path of a trace to the path of the original edge
		private void MergeTrace(TK graph, Wv edge, Wv trace) {
			// A missing trace adds nothing, so edges with only a source or target dummy are merged
			// correctly.
			if (trace == null) {
				return;
			}
			Wy tracePath = graph.wP(trace);
			Ds path = graph.PK(edge);
			// The trace leaves the edge's own source: its start value T and bends are taken over,
			// and the path ends at the trace's far node.
			if (trace.c == edge.c) {
				ex[] points = tracePath.fL();
				path.T = graph.PK(trace).T;
				for (int i = 0; i < points.Length; i++) {
					path.PO(points[i].f, points[i].a_);
				}
				path.PO(graph.w(trace.M), graph.m(trace.M));
				return;
			}
			// The trace reaches the edge's own target. A point at the trace's start node is
			// appended only if vH.l says it differs from the current last point, which avoids
			// repeating the dummy.
			if (trace.M == edge.M) {
				ex[] points = tracePath.fL();
				ex lastPoint = path.gL(path.gt() - 1);
				if (!vH.l<object, object>(lastPoint, graph.s(trace.c), 224, '\u009A')) {
					path.PO(graph.w(trace.c), graph.m(trace.c));
				}
				for (int i = 0; i < points.Length; i++) {
					path.PO(points[i].f, points[i].a_);
				}
				path.g = graph.PK(trace).g;
				return;
			}
			// The trace points the opposite way, so its bends are reversed and its T becomes the
			// path's end value.
			if (trace.c == edge.M) {
				ex[] points = tracePath.ff().fL();
				ex firstPoint = path.gL(0);
				if (!vH.l<object, object>(firstPoint, graph.s(trace.M), 59, 'A')) {
					path.PO(graph.w(trace.M), graph.m(trace.M));
				}
				for (int i = 0; i < points.Length; i++) {
					path.PO(points[i].f, points[i].a_);
				}
				path.g = graph.PK(trace).T;
				return;
			}
			// The trace ends at the edge's source, so its g becomes the path's start value and the
			// bends are reversed.
			if (trace.M == edge.c) {
				ex[] points = tracePath.ff().fL();
				path.T = graph.PK(trace).g;
				for (int i = 0; i < points.Length; i++) {
					path.PO(points[i].f, points[i].a_);
				}
				path.PO(graph.w(trace.c), graph.m(trace.c));
				return;
			}
			// A dummy-to-dummy trace contributes both end nodes with its bends in between.
			path.PO(graph.w(trace.c), graph.m(trace.c));
			ex[] middle = tracePath.fL();
			for (int i = 0; i < middle.Length; i++) {
				path.PO(middle[i].f, middle[i].a_);
			}
			path.PO(graph.w(trace.M), graph.m(trace.M));
		}

		/// <summary>
		/// Traces are merged source, original, target, so the appended points run from the edge's
		/// source end to its target end.
		/// </summary>
		private void RestorePaths(TK graph) {
			Wm ec = hiddenEdges.m();
			while (ec.Q) {
				Wv edge = ec.M;
				Ds path = graph.PK(edge);
				path.gL();
				evL.RlW trace = (evL.RlW) traces.U(edge);
				MergeTrace(graph, edge, trace.d());
				MergeTrace(graph, edge, trace.c());
				MergeTrace(graph, edge, trace.a());
				ec.L();
			}
		}

		/// <summary>
		/// Edges at one node that share one group id, kept apart as in-edges (bzr) and out-edges
		/// (L).
		/// </summary>
		public sealed class RlS {
			// the edges of the group that end at the node
			internal Ws bzr;
			// the edges of the group that start at the node
			internal Ws L;
			// the group id
			internal GO o;
			// the node the group belongs to
			internal WC I;
			private readonly evL owner;
			public RlS(evL manager, WC node, GO groupId) {
				owner = manager;
				bzr = new Ws();
				L = new Ws();
				o = groupId;
				I = node;
			}

			public GO b() {
				return o;
			}

			/// <summary>
			/// Returns a new list with in-edges first, then out-edges.
			/// </summary>
			public Ws h() {
				Ws result = new Ws();
				result.g((eU) e());
				result.g((eU) i());
				return result;
			}

			public WC d() {
				return I;
			}

			public Wm f() {
				return h().m();
			}

			public Wm e() {
				return bzr.m();
			}

			public Wm i() {
				return L.m();
			}

			public int G() {
				return m() + q();
			}

			public int m() {
				return bzr.u;
			}

			public int q() {
				return L.u;
			}

			public void w(Wv edge) {
				bzr.Add(edge);
			}

			public void Y(Wv edge) {
				L.Add(edge);
			}
		}

		// holds the source, original and target trace of an edge
		internal sealed class RlW {
			// source trace
			internal Wv S;
			// target trace
			internal Wv U;
			// original trace
			internal Wv bzs;
			/// <summary>
			/// Returns the non-null traces in source, original, target order; this is the array
			/// listeners receive.
			/// </summary>
			internal Wv[] G() {
				Ws result = new Ws();
				if (S != null) {
					result.Add(S);
				}
				if (bzs != null) {
					result.Add(bzs);
				}
				if (U != null) {
					result.Add(U);
				}
				return result.r();
			}

			public Wv d() {
				return S;
			}

			public void c(Wv edge) {
				S = edge;
			}

			public Wv a() {
				return U;
			}

			public void b(Wv edge) {
				U = edge;
			}

			public Wv c() {
				return bzs;
			}

			public void a(Wv edge) {
				bzs = edge;
			}

			public override string ToString() {
				object[] parts = new object[7]{"\nedge contains:\n  source trace: ", S, "\n  original trace: ", bzs, "\n  target trace: ", U, "\n"};
				return Jy.E(parts, 'ș', 'ɳ');
			}
		}

		/// <summary>
		/// Orders edges by graph.w of their source nodes; used by Ft to sort in-edges.
		/// </summary>
		private sealed class CenterXComparer : IComparer {
			private readonly TK graph;
			public CenterXComparer(TK graph) {
				this.graph = graph;
			}

			public int Compare(object first, object second) {
				WC firstNode = ((Wv) first).c;
				WC secondNode = ((Wv) second).c;
				return WD.u(graph.w(firstNode), graph.w(secondNode));
			}
		}

		private sealed class CenterYComparer : IComparer {
			private readonly TK graph;
			public CenterYComparer(TK graph) {
				this.graph = graph;
			}

			public int Compare(object first, object second) {
				WC firstNode = ((Wv) first).c;
				WC secondNode = ((Wv) second).c;
				return WD.u(graph.m(firstNode), graph.m(secondNode));
			}
		}
	}
}
