/*
 * Splits bundled edges at a node by inserting small dummy nodes and later merges them back. The
 * first e overload buckets each original node's edges by the group id of the edge end at that
 * node. For each bucket with more than one edge it adds a dummy joined to the node by one
 * connector edge. Each grouped edge is then hidden and replaced by a trace through its dummy, with
 * the traces kept in KJM objects and each dummy's bucket in a KJC. The second e overload assigns
 * edge directions from the same group ids; bF(graph, dummyNodes) unhides the originals, rebuilds
 * their paths from the traces and deletes the dummies, so it must run after the first e.
 */
namespace H {
	using System;
	using System.Collections;
	using zaldaNia.jalsaTro.Algorithms;


	/// <summary>
	/// Replaces edges that share a group at a node by dummy nodes and restores them afterwards.
	/// </summary>
	internal sealed partial class CUC {
		/// <summary>
		/// When true, splitting reads the existing edge paths: only edges sharing the most frequent
		/// end point form the bundle, the dummy receives that point, and replacement traces keep
		/// the original bends.
		/// </summary>
		private bool arrangeTraces;
		/// <summary>
		/// Edge map from each edge to the tH group id at its source end; filled from the input data
		/// and extended for new connectors and replacement edges.
		/// </summary>
		private YY sourceGroupIds;
		private YY targetGroupIds;
		/// <summary>
		/// Edge map from each original edge to its KJM, which holds up to three traces (source
		/// side, middle, target side).
		/// </summary>
		private YY edgeInfos;
		/// <summary>
		/// Boolean edge map flagging every connector and replacement edge that the splitting
		/// creates.
		/// </summary>
		private YY dummyEdges;
		/// <summary>
		/// Node map registered on the graph under key v; it maps each dummy node to the KJC bucket
		/// it stands for.
		/// </summary>
		private YG groupInfos;
		private YE listeners;
		
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public CUC() {
			this.sourceGroupIds = null;
			this.targetGroupIds = null;
			this.O        = null;
			this.K        = null;
			this.edgeInfos = null;
			this.dummyEdges = null;
			this.groupInfos = null;
			// Only the listener list exists before the first e call; the maps stay null until
			// then, so b() returns null before splitting.
			this.listeners = new YE();
		}
		
		/// <summary>
		/// Returns the map that marks the edges created for the dummy nodes.
		/// </summary>
		public YY b() {
			return dummyEdges;
		}
		
		/// <summary>
		/// Gets whether the existing edge paths are used to arrange the grouped edges.
		/// </summary>
		public bool a() {
			return arrangeTraces;
		}
		
		/// <summary>
		/// Sets whether the existing edge paths are used to arrange the grouped edges.
		/// </summary>
		/// <param name="value">Whether the existing edge paths are used.</param>
		public void a(bool value) {
			this.arrangeTraces = value;
		}
		
		/// <summary>
		/// Adds a new listener that is notified when edges are split into traces or merged again.
		/// </summary>
		public void X(CCE listener) {
			listeners.Add(listener);
		}
		
		/// <summary>
		/// Removes a listener that is notified when edges are split into traces or merged again.
		/// </summary>
		public void a(CCE listener) {
			// Removal goes by index, and a listener that is not registered is ignored.
			int index = listeners.IndexOf(listener);
			if (index >= 0) {
				listeners.Remove(index);
			}
		}
		
		/// <summary>
		/// Notifies registered listeners that an edge has been replaced by its traces.
		/// </summary>
		protected void bF(YC edge, YC[] traces) {
			// Listeners are called in registration order; the element type must be CCE or the cast
			// throws.
			for (int index = 0; index < listeners.Count; ++index) {
				CCE listener = (CCE)listeners.F(index);
				listener.Oe(edge,traces);
			}
		}
		
		/// <summary>
		/// Notifies registered listeners that traces have been merged back into an edge.
		/// </summary>
		protected void bF(YC[] traces, YC edge) {
			for (int index = 0; index < listeners.Count; ++index) {
				CCE listener = (CCE)listeners.F(index);
				listener.Og(traces,edge);
			}
		}
		
		/// <summary>
		/// Replaces grouping structures by dummy nodes.
		/// </summary>
		public void e(Ys graph, YG dummyNodes, YM sourceGroupData, YM targetGroupData, YG nodeTypes) {
			// The map is registered under key v so that code holding only the graph can find a
			// dummy's group; restore removes both again.
			groupInfos = graph.AH();
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).L(v, groupInfos);
			sourceGroupIds = graph.AO();
			// With no data, every id stays null and the grouping loop skips null ids, so nothing
			// is split on that side.
			if (sourceGroupData != null) {
				YU sourceCursor = graph.AP();
				for (; sourceCursor.g; sourceCursor.e()) {
					YC sourceEdge = sourceCursor.v;
					sourceGroupIds.I(sourceEdge, sourceGroupData.D(sourceEdge));
				}
			}
			targetGroupIds = graph.AO();
			if (targetGroupData != null) {
				YU targetCursor = graph.AP();
				for (; targetCursor.g; targetCursor.e()) {
					YC targetEdge = targetCursor.v;
					targetGroupIds.I(targetEdge, targetGroupData.D(targetEdge));
				}
			}
			// Both arrays are taken before any dummy exists, so the node loop sees only original
			// nodes and the replacement loop sees only original edges.
			Ya[] nodes = graph.G();
			YC[] edges = graph.X();
			K = new YP();
			VE groups = new VE();
			YY sourceDummies = graph.AO();
			YY targetDummies = graph.AO();
			dummyEdges = graph.AO();
			edgeInfos = graph.AO();
			// Each edge present now gets an empty KJM, so the trace lookups below find one for
			// every edge of an original node.
			YU infoCursor = graph.AP();
			for (; infoCursor.g; infoCursor.e()) {
				edgeInfos.I(infoCursor.v, new CUC.KJM(this));
			}
			for (int nodeIndex = 0; nodeIndex < nodes.Length; nodeIndex++) {
				Ya node = nodes[nodeIndex];
				// Buckets are per node, so the table is cleared before each node's edges are
				// sorted in.
				groups.Pr();
				YU edgeCursor = node.a();
				for (; edgeCursor.g; edgeCursor.e()) {
					YC edge = edgeCursor.v;
					tH groupId;
					// The id is taken for the end at this node: the target id when the node is not
					// the source, otherwise the source id.
					if (edge.J != node) {
						groupId = (tH)targetGroupIds.D(edge);
					} else {
						groupId = (tH)sourceGroupIds.D(edge);
					}
					CUC.KJC group;
					if (!groups.tn(groupId)) {
						group = new CUC.KJC(this, node, groupId);
						groups.Px(groupId, group);
					} else {
						group = (CUC.KJC)groups.tA(groupId);
					}
					// Edges whose target is not this node go to the outgoing list via C(YC); all
					// others, self-loops included, go to the incoming list via M(YC).
					if (edge.R != node) {
						group.C(edge);
					} else {
						group.M(edge);
					}
				}
				CU groupIterator = groups.PW().k();
				while (groupIterator.t) {
					CUC.KJC group = (CUC.KJC)groups.tA(groupIterator.v());
					tH groupId = group.b();
					CG port = CG.au;
					// Null ids, and ids for which e() is false, never get a dummy.
					if (groupId == null) {
						continue;
					}
					if (!groupId.e()) {
						continue;
					}
					// When V() is false, incoming and outgoing edges share one dummy. At least two
					// edges are needed, and the connector always runs from the dummy to the node.
					if (!groupId.V()) {
						if (group.M() <= 1) {
							continue;
						}
						YP allEdges = group.h();
						if (allEdges.o <= 1) {
							continue;
						}
						Ya dummy = graph.H();
						graph.E(dummy, T);
						nodeTypes.A(dummy, 1);
						graph.R(dummy, port);
						dummyNodes.n(dummy, true);
						groupInfos.I(dummy, group);
						YC connector = graph.Q(dummy, node);
						K.Add(connector);
						dummyEdges.n(connector, true);
						targetGroupIds.I(connector, groupId);
						YU traceCursor = allEdges.f();
						for (; traceCursor.g; traceCursor.e()) {
							YC trace = traceCursor.v;
							CUC.KJM info = (CUC.KJM)edgeInfos.D(trace);
							// An edge leaving this node gets the dummy as its source dummy and the
							// connector as its source-side trace; an arriving edge gets them on
							// the target side.
							if (trace.R != node) {
								sourceDummies.I(trace, dummy);
								info.c(connector);
							} else {
								targetDummies.I(trace, dummy);
								info.b(connector);
							}
						}
						continue;
					}
					// When V() is true, incoming and outgoing edges are bundled separately, each
					// needing more than one edge.
					if (group.C() > 1) {
						YP incoming = new YP();
						// B fills incoming with the edges sharing the most common end point and
						// returns that point as the dummy's port. For example, with end points p,
						// p, p, q the result holds three edges and p, and the q edge stays
						// unbundled.
						if (arrangeTraces) {
							port = B(graph, group, incoming, false);
							bF(graph, group);
						} else {
							incoming = group.P;
						}
						if (incoming.o > 1) {
							Ya dummy = graph.H();
							graph.E(dummy, T);
							nodeTypes.A(dummy, 1);
							graph.R(dummy, port);
							dummyNodes.n(dummy, true);
							groupInfos.I(dummy, group);
							YC connector = graph.Q(dummy, node);
							K.Add(connector);
							dummyEdges.n(connector, true);
							targetGroupIds.I(connector, groupId);
							YU traceCursor = incoming.f();
							for (; traceCursor.g; traceCursor.e()) {
								YC trace = traceCursor.v;
								CUC.KJM info = (CUC.KJM)edgeInfos.D(trace);
								targetDummies.I(trace, dummy);
								info.b(connector);
							}
						}
					}
					// The outgoing side is checked even after the incoming side made a dummy; port
					// keeps CG.au unless B set it.
					if (group.Y() <= 1) {
						continue;
					}
					YP outgoing = new YP();
					if (arrangeTraces) {
						port = B(graph, group, outgoing, true);
						bF(graph, group);
					} else {
						outgoing = group.N;
					}
					if (outgoing.o <= 1) {
						continue;
					}
					Ya sourceDummy = graph.H();
					dummyNodes.n(sourceDummy, true);
					groupInfos.I(sourceDummy, group);
					graph.E(sourceDummy, T);
					nodeTypes.A(sourceDummy, 1);
					graph.R(sourceDummy, port);
					// The outgoing connector runs from the node to the dummy, the reverse of the
					// incoming case, and so is stored under the source id.
					YC sourceConnector = graph.Q(node, sourceDummy);
					K.Add(sourceConnector);
					dummyEdges.n(sourceConnector, true);
					sourceGroupIds.I(sourceConnector, groupId);
					YU outCursor = outgoing.f();
					for (; outCursor.g; outCursor.e()) {
						YC trace = outCursor.v;
						CUC.KJM info = (CUC.KJM)edgeInfos.D(trace);
						sourceDummies.I(trace, sourceDummy);
						info.c(sourceConnector);
					}
				}
			}
			// Second pass: each original edge with at least one dummy is replaced, hidden and
			// collected in O for restore.
			O = new YP();
			// When the graph holds data under Kx.a, the replacement inherits the original's value.
			YY edgeMap = (YY)graph.PF(Kx.a);
			for (int edgeIndex = 0; edgeIndex < edges.Length; edgeIndex++) {
				YC original = edges[edgeIndex];
				tH sourceGroupId = (tH)sourceGroupIds.D(original);
				tH targetGroupId = (tH)targetGroupIds.D(original);
				Ya sourceDummy = (Ya)sourceDummies.D(original);
				Ya targetDummy = (Ya)targetDummies.D(original);
				if (sourceDummy == null && targetDummy == null) {
					continue;
				}
				YC replacement = null;
				// With both ends bundled, the replacement joins the two dummies and carries both
				// ids; no path is copied here.
				if (sourceDummy != null && targetDummy != null) {
					replacement = graph.Q(sourceDummy, targetDummy);
					sourceGroupIds.I(replacement, sourceGroupId);
					targetGroupIds.I(replacement, targetGroupId);
				} else if (sourceDummy != null) {
					// Only the source end is bundled, so the replacement starts at the source
					// dummy and ends at the original target.
					replacement = graph.Q(sourceDummy, original.R);
					sourceGroupIds.I(replacement, sourceGroupId);
					if (arrangeTraces) {
						Yd path = graph.Ph(original);
						YE points = new YE();
						CG last = graph.z(original);
						int count = path.PJ();
						// Indices are walked from the last point down to 1, then reversed at 289.
						// With four points a0 to a3, the list becomes a1, a2, a3, dropping a0 at
						// the dummy end. A point is added only when zY.u with the last kept point
						// is false.
						for (int index = 1; index < count; index++) {
							CG point = path.PW(count - index);
							if (!zY.u<object, object>(point, last, 462, 400)) {
								points.Add(point);
								last = point;
							}
						}
						graph.T(replacement, graph.z(original));
						graph.N(replacement, CG.au);
						YH reversed = new YH((Yq)points);
						graph.h(replacement, reversed.K());
						KR.z(graph, replacement);
					}
				} else {
					// Only the target end is bundled; this mirrors the source case, keeping points
					// 0 to PJ()-2 in order without reversing.
					replacement = graph.Q(original.J, targetDummy);
					targetGroupIds.I(replacement, targetGroupId);
					if (arrangeTraces) {
						Yd path = graph.Ph(original);
						YE points = new YE();
						CG last = graph.o(original);
						for (int index = 0; index < path.PJ() - 1; index++) {
							CG point = path.PW(index);
							if (!zY.u<object, object>(point, last, 51, 109)) {
								points.Add(point);
								last = point;
							}
						}
						graph.d(replacement, graph.o(original));
						graph.L(replacement, CG.au);
						graph.h(replacement, new YH((Yq)points));
						KR.z(graph, replacement);
					}
				}
				// The replacement is stored as the middle trace; listeners then receive the traces
				// in source, middle, target order.
				CUC.KJM edgeInfo = (CUC.KJM)edgeInfos.D(original);
				edgeInfo.a(replacement);
				if (edgeMap != null) {
					edgeMap.I(replacement, edgeMap.D(original));
				}
				dummyEdges.n(replacement, true);
				bF(original, edgeInfo.c());
				graph.PP(original);
				O.Add(original);
			}
			// The per-call dummy maps are only needed during this method and are handed to vI
			// here.
			graph.vI(sourceDummies);
			graph.vI(targetDummies);
		}
			
			/// <summary>
			/// Connects the sources of the incoming edges of a group whose bounds overlap horizontally or vertically.
			/// </summary>
			internal void bF(Ys graph, CUC.KJC group) {
				// This runs only when the group id's g() is true and there are at least two
				// incoming edges, so each cursor below has a first element.
				if (!group.b().g()) {
					return;
				}
				if (group.C() <= 1) {
					return;
				}
				
				YP incoming = new YP(group.e());
				incoming.p(new SourceXComparer(graph));

				YU xCursor = incoming.f();
				YC previous = xCursor.v;
				Ct previousBounds = graph.S(previous.J);
				xCursor.e();
				for (; xCursor.g; xCursor.e()) {
					YC current = xCursor.v;
					Ct bounds = graph.S(current.J);
					// Only neighbours in sort order are compared. An edge is added between the two
					// sources when their intervals from K and width overlap and d() finds no
					// existing edge. For example, [0,30] and [20,50] overlap, while [0,10] and
					// [20,30] do not.
					if (previousBounds.K < bounds.K + ((Cl)bounds).r && bounds.K < previousBounds.K + ((Cl)previousBounds).r && previous.J.d(current.J) == null) {
						graph.Q(previous.J, current.J);
					}
					previous = current;
					previousBounds = bounds;
				}

				// The same pass is repeated with sources sorted by graph.E, testing overlap of O
				// plus T.
				incoming.p(new SourceYComparer(graph));
				YU yCursor = incoming.f();
				previous = yCursor.v;
				previousBounds = graph.S(previous.J);
				yCursor.e();
				for (; yCursor.g; yCursor.e()) {
					YC current = yCursor.v;
					Ct bounds = graph.S(current.J);
					if (previousBounds.O < bounds.O + bounds.T && bounds.O < previousBounds.O + previousBounds.T && previous.J.d(current.J) == null) {
						graph.Q(previous.J, current.J);
					}
					previous = current;
					previousBounds = bounds;
				}
			}

		/// <summary>
		/// Buckets the group's outgoing or incoming edges by the path point at the group's node:
		/// the first point for outgoing edges, the last for incoming. Edges with empty paths are
		/// ignored. The largest bucket is appended to largest and its point returned; on a tie the
		/// bucket met first wins because the test is strict. With no points, CG.au is returned and
		/// largest is unchanged.
		/// </summary>
		internal CG B(Ys graph, CUC.KJC group, YP largest, bool outgoing) {
			CG port = CG.au;
			VE edgesByPort = new VE();
			for (YU edgeCursor = (outgoing?group.i():group.e()) ; edgeCursor.g; edgeCursor.e()) {
				YC edge = edgeCursor.v;
				Yd path = graph.Ph(edge);
				if (path.PJ() > 0) {
					CG point = outgoing?path.PW(0):path.PW(path.PJ()-1);
					YE sameEdges = (YE)edgesByPort.tA(point);
					if (sameEdges == null) {
						YE newEdges = new YE();
						newEdges.Add(edge);
						edgesByPort.Px(point, newEdges);
					}
					else {
						sameEdges.Add(edge);
					}
				}
			}
			int maxCount = 0;
			YE bestEdges = null;
			for (CU portIterator=edgesByPort.PW().k(); portIterator.t; ) {
				CG candidate = (CG)portIterator.v();
				YE candidateEdges = (YE)edgesByPort.tA(candidate);
				int count = candidateEdges.Count;
				if (count > maxCount) {
					port = candidate;
					maxCount = count;
					// The largest set found so far is remembered; only its edges are added to
					// the list.
					bestEdges = candidateEdges;
				}
			}
			if (bestEdges != null) {
				largest.k((CY)bestEdges);
			}
			return port;
		}

		/// <summary>
		/// Hands the four edge maps to vI. Restore and the direction pass both read them, so call
		/// this only after those are done.
		/// </summary>
		public void a(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			graph.vI(edgeInfos);
			graph.vI(dummyEdges);
			graph.vI(sourceGroupIds);
			graph.vI(targetGroupIds);
		}

		/// <summary>
			/// Restores the original edges along their traces and removes the dummy nodes again.
			/// </summary>
			public void bF(Ys graph, YG dummyNodes) {
				// Without a prior split, O is null and nothing is restored.
				if (this.O == null) {
					return;
				}
				YU originalCursor = O.f();
				for (; originalCursor.g; originalCursor.e()) {
					YC original = originalCursor.v;
					// The original is unhidden and listeners get the same trace array they
					// received at the split, now as a merge.
					graph.Pt(original);
					CUC.KJM info = (CUC.KJM)edgeInfos.D(original);
					bF(info.c(), original);
				}
				// Paths are rebuilt while dummies and traces still exist, since AppendTrace reads
				// their positions; only then are flagged nodes removed.
				RouteOriginalEdges(graph);
				YK nodeCursor = graph.z();
				for (; nodeCursor.g; nodeCursor.e()) {
					Ya node = nodeCursor.u;
					if (dummyNodes.Pk(node)) {
						((zaldaNia.jalsaTro.Algorithms.Graph)graph).S(node);
					}
				}
				graph.vq(v);
				graph.vy(groupInfos);
			}
			
			/// <summary>
			/// Appends the path of the given trace to the path of the original edge.
			/// </summary>
			private void AppendTrace(Ys graph, YC original, YC trace) {
				// Missing source or target traces are null and add nothing.
				if (trace == null) {
					return;
				}
				
				YH tracePath = graph.w(trace);
				Yd path = graph.Ph(original);
				// Branches are chosen by which end the trace shares with the original, first match
				// wins. A trace starting at the original source copies its source-side value J,
				// then its bends, then the position of the trace's target node from graph.R and
				// graph.E.
				if (trace.J == original.J)  {
					CG[] points = tracePath.B();
					path.J = graph.Ph(trace).J;
					for (int index = 0; index < points.Length; ++index) {
						path.W(points[index].V, points[index].h);
					}
					path.W(graph.R(trace.R), graph.E(trace.R));
				}
				else if (trace.R == original.R)  {
					CG[] points = tracePath.B();
					CG last = path.PW(path.PJ()-1);
					if (!zY.u<object, object>(last, graph.p(trace.J), 53, 107)) {
						path.W(graph.R(trace.J), graph.E(trace.J));
					}
					for (int index = 0; index < points.Length; ++index) {
						path.W(points[index].V, points[index].h);
					}
					path.O = graph.Ph(trace).O;
				}
				else if (trace.J == original.R)  {
					CG[] points = tracePath.K().B();
					CG first = path.PW(0);
					if (!zY.u<object, object>(first, graph.p(trace.R), 293, 379)) {
						path.W(graph.R(trace.R), graph.E(trace.R));
					}
					for (int index = 0; index < points.Length; ++index) {
						path.W(points[index].V, points[index].h);
					}
					path.O = graph.Ph(trace).J;
				}
				else if (trace.R == original.J)  {
					CG[] points = tracePath.K().B();
					path.J = graph.Ph(trace).O;
					for (int index = 0; index < points.Length; ++index) {
						path.W(points[index].V, points[index].h);
					}
					path.W(graph.R(trace.J), graph.E(trace.J));
				}
				else  {
					path.W(graph.R(trace.J), graph.E(trace.J));
					CG[] points = tracePath.B();
					for (int index = 0; index < points.Length; ++index) {
						path.W(points[index].V, points[index].h);
					}
					path.W(graph.R(trace.R), graph.E(trace.R));
				}
			}
			
			/// <summary>
			/// Routes the original edges along their traces.
			/// </summary>
			private void RouteOriginalEdges(Ys graph) {
					YU originalCursor = O.f();
					for (; originalCursor.g; originalCursor.e()) {
						YC original = originalCursor.v;
						Yd path = graph.Ph(original);
						// The old path is cleared, then the source, middle and target traces are
						// appended in that order so the points run from source to target.
						path.PA();
						CUC.KJM info = (CUC.KJM)edgeInfos.D(original);
						AppendTrace(graph, original, info.d());
						AppendTrace(graph, original, info.b());
						AppendTrace(graph, original, info.a());
					}
			}
			
			/// <summary>
			/// Assigns the edge directions, taking grouped edges and cycles into account.
			/// </summary>
			public void e(Ys graph, CUY directions, YY targetGroupFlags, YG dummyNodes, YY changedEdges) {
					// Every edge starts with weight 5 and direction 0. An edge whose source or
					// target id reports d() gets weight 0 and direction 1.
					YY weights = graph.AO();
					YU edgeCursor = graph.AP();
					for (; edgeCursor.g; edgeCursor.e()) {
						YC edge = edgeCursor.v;
						weights.J(edge, 5d);
						tH sourceGroupId = (tH)sourceGroupIds.D(edge);
						tH targetGroupId = (tH)targetGroupIds.D(edge);
						bool sourceGrouped = false;
						if (sourceGroupId != null) {
							sourceGrouped = sourceGroupId.d();
						}
						bool targetGrouped = false;
						if (targetGroupId != null) {
							targetGrouped = targetGroupId.d();
						}
						if (sourceGrouped || targetGrouped) {
							directions.bl(edge, 1);
							weights.J(edge, 0d);
						} else {
							directions.bl(edge, 0);
						}
						// The flag records whether the target id exists and reports g().
						if (targetGroupId != null && targetGroupId.g()) {
							targetGroupFlags.n(edge, true);
						} else {
							targetGroupFlags.n(edge, false);
						}
					}
					// Wq.R picks edges using these weights; the chosen edges are flagged in
					// onCycle by index U, and arrays are sized by L.
					YP cycleEdges = Wq.R((zaldaNia.jalsaTro.Algorithms.Graph)graph, (YM)weights);
					graph.vI(weights);
					bool[] onCycle = new bool[((zaldaNia.jalsaTro.Algorithms.Graph)graph).L];
					YU cycleCursor = cycleEdges.f();
					for (; cycleCursor.g; cycleCursor.e()) {
						onCycle[cycleCursor.v.U] = true;
					}
					bool[] visited = new bool[((zaldaNia.jalsaTro.Algorithms.Graph)graph).L];
					// From each unvisited chosen edge that already has a direction, the search
					// walks connected chosen edges. Reached edges still at 0 and still flagged
					// then get direction 1.
					if (cycleEdges.o > 0) {
						YU startCursor = cycleEdges.f();
						for (; startCursor.g; startCursor.e()) {
							YC start = startCursor.v;
							if (visited[start.U]) {
								continue;
							}
							if (directions.a(start) != 0) {
								ReachesFixedEdge(start.J, onCycle, visited, directions);
							}
						}
						YU fixCursor = cycleEdges.f();
						for (; fixCursor.g; fixCursor.e()) {
							YC cycleEdge = fixCursor.v;
							if (visited[cycleEdge.U] && onCycle[cycleEdge.U] && directions.a(cycleEdge) == 0) {
								directions.bl(cycleEdge, 1);
							}
						}
					}
					YK nodeCursor = graph.z();
					for (; nodeCursor.g; nodeCursor.e()) {
						Ya node = nodeCursor.u;
						if (!dummyNodes.Pk(node)) {
							continue;
						}
						YU nodeEdgeCursor = node.a();
						// Every node flagged in dummyNodes is expected to have a KJC in groupInfos
						// here.
						tH groupId = ((CUC.KJC)groupInfos.D(node)).b();
						if (!groupId.d()) {
							continue;
						}
						for (; nodeEdgeCursor.g; nodeEdgeCursor.e()) {
							YC nodeEdge = nodeEdgeCursor.v;
							// At dummies whose group id reports d(), every edge still at 0 becomes
							// 1 and is recorded in changedEdges.
							if (directions.a(nodeEdge) == 0) {
								directions.bl(nodeEdge, 1);
								changedEdges.n(nodeEdge, true);
							}
						}
					}
			}
			
			/// <summary>
			/// Visits the unvisited cycle edges reachable from the given node and tells whether one of them has a fixed direction.
			/// </summary>
			private bool ReachesFixedEdge(Ya node, bool[] onCycle, bool[] visited, CUY directions) {
					bool found = false;
					YU edgeCursor = node.a();
					for (; edgeCursor.g; edgeCursor.e()) {
						YC edge = edgeCursor.v;
						// Each flagged edge is marked visited before recursing, so it is entered
						// at most once even on cycles.
						if (!onCycle[edge.U] || visited[edge.U]) {
							continue;
						}
						visited[edge.U] = true;
						if (ReachesFixedEdge(edge.C(node), onCycle, visited, directions)) {
							found = true;
						}
						if (directions.a(edge) != 0) {
							found = true;
						}
					}
					// When nothing reachable from this node has a direction, its 0-direction edges
					// are unflagged so the caller leaves them at 0.
					if (!found) {
						YU clearCursor = node.a();
						for (; clearCursor.g; clearCursor.e()) {
							YC clearEdge = clearCursor.v;
							if (directions.a(clearEdge) == 0) {
								onCycle[clearEdge.U] = false;
							}
						}
					}
					return found;
			}

		
		/// <summary>
		/// Shared key object under which groupInfos is registered on the graph and later removed.
		/// </summary>
		public static readonly object v = "y.layout.orthogonal.mixed.GroupingManager: Dummy Node Group";
		/// <summary>
		/// Size given to every dummy node.
		/// </summary>
		protected static readonly Cl T = new Cl(2.0,2.0);
		private sealed class SourceXComparer : IComparer {
			private readonly Ys graph;
			public SourceXComparer(Ys graph) {
				this.graph = graph;
			}

			public int Compare(object first, object second) {
				Ya firstSource = ((YC)first).J;
				Ya secondSource = ((YC)second).J;
				// The coordinate difference is cast to int, so sources less than 1 apart compare
				// as equal.
				return (int)(graph.R(firstSource) - graph.R(secondSource));
			}
		}

		private sealed class SourceYComparer : IComparer {
			private readonly Ys graph;
			public SourceYComparer(Ys graph) {
				this.graph = graph;
			}

			public int Compare(object first, object second) {
				Ya firstSource = ((YC)first).J;
				Ya secondSource = ((YC)second).J;
				return (int)(graph.E(firstSource) - graph.E(secondSource));
			}
		}

		/// <summary>
		///     A helper class that contains the edges of a group at a node.
		/// </summary>
		public sealed partial class KJC {
			/// <summary>
			/// J is the group id and W the node; P holds incoming and N outgoing edges.
			/// </summary>
			internal tH J;
			internal Ya W;
			private readonly CUC owner;

			public KJC(CUC owner, Ya node, tH groupId) {
				this.owner = owner;
				P = new YP();
				N = new YP();
				J = groupId;
				W = node;
			}

			/// <summary>
			///     Returns the group id of this group.
			/// </summary>
			public tH b() {
				return J;
			}

			/// <summary>
			///     Returns a list of the incoming edges of the group followed by its outgoing edges.
			/// </summary>
			public YP h() {
				// A new list is built on each call, incoming edges first, so f() iterates a
				// snapshot.
				YP edges = new YP();
				edges.k((Co)e());
				edges.k((Co)i());
				return edges;
			}

			/// <summary>
			///     Returns the node to which this object belongs.
			/// </summary>
			public Ya d() {
				return W;
			}

			/// <summary>
			/// Returns the iterator of all edges.
			/// </summary>
			public YU f() {
				return h().f();
			}

			/// <summary>
			/// Returns the iterator of the incoming edges.
			/// </summary>
			public YU e() {
				return P.f();
			}

			/// <summary>
			///  Returns the iterator of the outgoing edges.
			/// </summary>
			public YU i() {
				return N.f();
			}

			public int M() {
				return C() + Y();
			}

			public int C() {
				return P.o;
			}

			public int Y() {
				return N.o;
			}

			/// <summary>
			/// M(YC) fills the incoming list counted by C(), and C(YC) fills the outgoing list
			/// counted by Y().
			/// </summary>
			public void M(YC edge) {
				P.Add(edge);
			}

			public void C(YC edge) {
				N.Add(edge);
			}
		}

		/// <summary>
		///     A helper class that contains the traces of an edge.
		/// </summary>
		internal sealed class KJM {
			///<summary>/// trace at the source side of the edge/// </summary>
			internal YC v;
			///<summary>/// trace at the target side of the edge/// </summary>
			internal YC M;
			///<summary>/// trace that replaces the original edge/// </summary>
			internal YC y;
			private readonly CUC owner;

			/// <summary>
			/// Builds an array of one to three traces in source, middle, target order, skipping
			/// nulls.
			/// </summary>
			public YC[] c() {
				YP traces = new YP();
				if (v != null) {
					traces.Add(v);
				}
				if (y != null) {
					traces.Add(y);
				}
				if (M != null) {
					traces.Add(M);
				}
				return traces.j();
			}

			public YC d() {
				return v;
			}

			/// <summary>
			/// Setter pairing: c(YC) sets the source trace read by d(), b(YC) the target trace read
			/// by a(), and a(YC) the middle trace read by b().
			/// </summary>
			public void c(YC trace) {
				v = trace;
			}

			public YC a() {
				return M;
			}

			public void b(YC trace) {
				M = trace;
			}

			public YC b() {
				return y;
			}

			public void a(YC trace) {
				y = trace;
			}

			public override string ToString() {
				object[] parts = new object[7];
				parts[0] = "\nedge contains:\n  source trace: ";
				parts[1] = v;
				parts[2] = "\n  original trace: ";
				parts[3] = y;
				parts[4] = "\n  target trace: ";
				parts[5] = M;
				parts[6] = "\n";
				return zY.t(parts, 977, 911);
			}

			internal KJM(CUC owner) {
				this.owner = owner;
			}
		}
	}
}
