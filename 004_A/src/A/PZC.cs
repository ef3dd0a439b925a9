using System;

namespace A {

	/// <summary>
	/// Merges groups of edges into bus structures and routes the edges of a bus
	/// along a shared tree of orthogonal segments.
	/// </summary>
	public partial class PZC {

		/// <summary>
		/// The private constructor keeps PZC from being instantiated from outside; its nested types
		/// and static methods do all the work.
		/// </summary>
		private PZC() {
		}

		/// <summary>
		/// Data provider key for the port identifiers at the source side of edges.
		/// </summary>
		public static readonly object G = "y.layout.router.BusRepresentations.SOURCE_ID_DPKEY";

		/// <summary>
		/// Data provider key for the port identifiers at the target side of edges.
		/// </summary>
		public static readonly object M = "y.layout.router.BusRepresentations.TARGET_ID_DPKEY";

		/// <summary>
		/// Determines the groups of edges that are connected through marked bus nodes.
		/// An edge whose end nodes are both unmarked forms a group of its own.
		/// </summary>
		/// <param name="graph">The graph to work on.</param>
		/// <param name="busNodeMarker">Marks the nodes that act as bus nodes.</param>
		/// <returns>An array with the edge groups.</returns>
		public static XGC[] I(zaldaNia.jalsaTro.Algorithms.Graph graph, GCC busNodeMarker) {
			// Groups of single unmarked edges are added first and bus groups after them, so the
			// result lists them in that order.
			ZGC xgcList = new TGC();
			// Marks marked nodes once a traversal has reached them, so each connected bus is
			// collected only once; it is released at the end of the method.
			OCC processedNodes = graph.CM();
			VGC edgeIterator = graph.KB();
			while (edgeIterator.J) {
				KGC edge = edgeIterator.EC;
				// An edge with at least one marked end is skipped here, because the bus traversal
				// below collects it.
				if (!busNodeMarker.K(edge.J) && !busNodeMarker.K(edge.Q)) {
					XGC single = new XGC();
					single.K((object) edge);
					xgcList.K((object) single);
				}
				edgeIterator.Q();
			}
			SCC nodeIterator = graph.AB();
			while (nodeIterator.J) {
				DBC start = nodeIterator.LC;
				// Each marked node not yet reached starts a new group, which grows across edges
				// between marked nodes.
				if (busNodeMarker.K(start) && !processedNodes.K(start)) {
					XGC bus = new XGC();
					ABC candidates = new ABC();
					candidates.K((object) start);
					while (!candidates.Q) {
						DBC candidate = candidates.CM();
						// A node can be queued more than once before it is processed, so repeated
						// entries are skipped.
						if (processedNodes.K(candidate)) {
							continue;
						}
						processedNodes.Z(candidate, true);
						for (VGC edgeIt = candidate.NC(); edgeIt.J; edgeIt.Q()) {
							DBC opposite = edgeIt.EC.V(candidate);
							// An edge between two marked nodes is added only while its far end is
							// unprocessed, so it is taken once, from whichever end is processed
							// first; a loop at a marked node is never added.
							if (busNodeMarker.K(opposite)) {
								if (!processedNodes.K(opposite)) {
									candidates.S(opposite);
									bus.K((object) edgeIt.EC);
								}
							} else {
								// An edge to an unmarked node is reached only from its marked end,
								// so it also enters the group exactly once.
								bus.K((object) edgeIt.EC);
							}
						}
					}
					// A marked node without any edges yields an empty group, which is dropped.
					if (!bus.Q) {
						xgcList.K((object) bus);
					}
				}
				nodeIterator.Q();
			}
			graph.MM(processedNodes);
			return (XGC[]) ((VCB) xgcList).VC(new XGC[xgcList.Count]);
		}

		/// <summary>
		/// Determines the edge groups of the graph and merges them.
		/// </summary>
		/// <param name="graph">The graph to work on.</param>
		/// <param name="busNodeMarker">Marks the nodes that act as bus nodes.</param>
		/// <param name="edgeInfo">Receives the bus information of the new edges.</param>
		/// <returns>The new edges.</returns>
		public static XGC P(OFC graph, GCC busNodeMarker, CCC edgeInfo) {
			// Groups come from I, and AOM.I((object) false) is passed as the directedness provider
			// for every edge.
			return P(graph, PZC.I(graph, busNodeMarker),
				busNodeMarker, AOM.I((object) false), edgeInfo);
		}

		/// <summary>
		/// Merges the given edge groups. Each group is replaced by connections between
		/// its terminal nodes, which are routed along the group's shared structure.
		/// </summary>
		/// <param name="graph">The graph to work on.</param>
		/// <param name="edgeGroups">The edge groups.</param>
		/// <param name="busNodeMarker">Marks the nodes that act as bus nodes.</param>
		/// <param name="directedEdges">Tells for each edge whether it is directed.</param>
		/// <param name="edgeInfo">Receives the bus information of the new edges.</param>
		/// <returns>The new edges.</returns>
		public static XGC P(OFC graph, XGC[] edgeGroups,
			GCC busNodeMarker, GCC directedEdges, CCC edgeInfo) {

			// With no groups the graph is left untouched and an empty list is returned.
			if (edgeGroups.Length == 0) {
				return new XGC();
			}
			// graph.XB and graph.VB bracket the merge, and the finally block makes VB run even
			// when MergeBuses throws.
			graph.XB();
			try {
				return MergeBuses(graph, edgeGroups, busNodeMarker, directedEdges, edgeInfo);
			} finally {
				graph.VB();
			}
		}

		private static XGC MergeBuses(
			OFC graph, XGC[] edgeGroups,
			GCC busNodeMarker, GCC directedEdges, CCC edgeInfo) {

			// Port identifiers are copied to new connections only when both key providers are CCC
			// instances, because they must be written as well as read.
			GCC sourceIds = graph.LC(PZC.G);
			GCC targetIds = graph.LC(PZC.M);
			CCC idsAtSource;
			CCC idsAtTarget;
			if (sourceIds is CCC && targetIds is CCC) {
				idsAtSource = (CCC) sourceIds;
				idsAtTarget = (CCC) targetIds;
			} else {
				idsAtSource = null;
				idsAtTarget = null;
			}
			// These maps tie each new connection to the original edge at its source and target
			// terminal; later they are rewritten to point to template edges.
			MCC sourceEdgeMap = graph.BM();
			MCC targetEdgeMap = graph.BM();
			OOM hider = new OOM(graph);
			hider.L();
			XGC newEdges = new XGC();
			ABC busNodes = new ABC();
			// The boxed index i is stored in the JTC of every edge created for this group, so
			// edges of one group share it.
			for (int i = 0; i < edgeGroups.Length; i++) {
				XGC group = edgeGroups[i];
				object groupIndex = i;

				// The node scan below counts every node that has edges as part of this group, so
				// it relies on hider.O(group) after the hider.L calls leaving only this group's
				// edges.
				hider.O(group);
				if (group.Q) {
					continue;
				}
				ABC markedNodes = new ABC();
				ABC terminals = new ABC();
				for (SCC nodes = graph.AB(); nodes.J; nodes.Q()) {
					DBC node = nodes.LC;
					// Nodes without visible edges do not belong to the current group.
					if (node.HC == 0) {
						continue;
					}
					if (busNodeMarker.K(node)) {
						markedNodes.K((object) node);
					} else {
						terminals.K((object) node);
					}
				}
				// Marked nodes of all groups are collected here and deleted from the graph after
				// every group has been handled.
				busNodes.O((VCB) markedNodes);
				// With fewer than two terminals there is nothing to connect, so the group produces
				// no new edges.
				if (terminals.Count < 2) {
					hider.W(markedNodes.XB());
					continue;
				}
				// A single edge is kept as it is, with edge index 0 at both ends.
				if (group.Count == 1) {
					KGC singleEdge = group.TB();
					newEdges.K((object) singleEdge);
					edgeInfo.T(singleEdge, new JTC(groupIndex, directedEdges.K(singleEdge), (object) 0, (object) 0));
					hider.W(singleEdge);
					continue;
				}
				// Each terminal's edges are copied before connections are created, so the new
				// connections do not appear in the lists being iterated.
				DBC[] terminalArray = terminals.BM();
				XGC[] terminalEdges = new XGC[terminalArray.Length];
				for (int t = 0; t < terminalArray.Length; t++) {
					terminalEdges[t] = new XGC(terminalArray[t].NC());
				}
				XGC connections = new XGC();
				// One connection is made for each pair of edge ends at two different terminals s <
				// t, numbered by the edge's position at its terminal. Example: terminals with 2
				// and 3 edges produce 6 connections between them, and three terminals with one
				// edge each produce 3.
				for (int s = 0; s < terminalArray.Length; s++) {
					DBC source = terminalArray[s];
					int sourceEdgeIndex = 0;
					for (VGC sourceEdges = terminalEdges[s].WB(); sourceEdges.J; sourceEdges.Q()) {
						KGC sourceEdge = sourceEdges.EC;
						// The end of the original edge that touches the terminal supplies the
						// connection's end point, and below its port id as well.
						bool sourceAtStart = source.Equals((object) sourceEdge.J);
						SZ sourcePoint = sourceAtStart ? graph.OY(sourceEdge) : graph.NY(sourceEdge);
						for (int t = s + 1; t < terminalArray.Length; t++) {
							DBC target = terminalArray[t];
							int targetEdgeIndex = 0;
							for (VGC targetEdges = terminalEdges[t].WB(); targetEdges.J; targetEdges.Q()) {
								KGC targetEdge = targetEdges.EC;
								bool targetAtStart = target.Equals((object) targetEdge.J);
								SZ targetPoint = targetAtStart ? graph.OY(targetEdge) : graph.NY(targetEdge);
								KGC connection = graph.KC(source, target);
								graph.WY(connection, sourcePoint);
								graph.TY(connection, targetPoint);
								// A connection is directed only when both original edges it joins
								// are directed.
								bool directed = directedEdges.K(sourceEdge) && directedEdges.K(targetEdge);
								edgeInfo.T(connection, new JTC(groupIndex, directed, (object) sourceEdgeIndex, (object) targetEdgeIndex));
								sourceEdgeMap.T(connection, sourceEdge);
								targetEdgeMap.T(connection, targetEdge);
								connections.K((object) connection);
								if (idsAtSource != null) {
									object sourceId = sourceAtStart ? sourceIds.F(sourceEdge) : targetIds.F(sourceEdge);
									object targetId = targetAtStart ? sourceIds.F(targetEdge) : targetIds.F(targetEdge);
									idsAtSource.T(connection, sourceId);
									idsAtTarget.T(connection, targetId);
								}
								targetEdgeIndex++;
							}
						}
						sourceEdgeIndex++;
					}
				}
				newEdges.O((VCB) connections);
				// hider.W before and hider.O after CreateTemplateGraph bracket the template copy,
				// so the connections just created are kept out of the edges it copies.
				hider.W(connections);
				MCC templateEdges = graph.BM();
				// templateEdges maps each original edge with an unmarked end to the template edge
				// whose target node is that terminal.
				OFC template = CreateTemplateGraph(graph, busNodeMarker, (CCC) templateEdges);
				hider.O(connections);
				for (VGC it = connections.WB(); it.J; it.Q()) {
					KGC connection = it.EC;
					// Each connection now refers to template edges; BusEdgeRouter takes the target
					// node of each of them as the start and end of the route.
					sourceEdgeMap.T(connection, templateEdges.F(sourceEdgeMap.F(connection)));
					targetEdgeMap.T(connection, templateEdges.F(targetEdgeMap.F(connection)));
				}
				BusEdgeRouter router = new BusEdgeRouter();
				// Cleanup is turned off so template edges that no connection uses are not attached
				// to any route.
				router.SetCleanUp(false);
				router.Route(connections.WB(), template, (GCC) sourceEdgeMap, (GCC) targetEdgeMap);
				hider.W(markedNodes.XB());
				hider.L();
			}
			// After all groups are handled, hider.F is called and the collected bus nodes are
			// deleted.
			hider.F();
			for (SCC nodes = busNodes.XB(); nodes.J; nodes.Q()) {
				graph.OC(nodes.LC);
			}
			// The edge maps were created on graph and are released before returning.
			graph.YM(sourceEdgeMap);
			graph.YM(targetEdgeMap);
			return newEdges;
		}

		/// <summary>
		/// Runs U between graph.XB and graph.VB; VB sits in a finally block so it runs even if U
		/// throws.
		/// </summary>
		public static void R(OFC graph, VGC busEdges, GCC busNodeMarker, CCC edgeInfo) {
			graph.XB();
			try {
				U(graph, busEdges, busNodeMarker, edgeInfo);
			} finally {
				graph.VB();
			}
		}

		/// <summary>
		/// Builds the bus structure of the given edges and routes the edges of the
		/// routing data along it.
		/// </summary>
		/// <returns>The edges that could not be routed along the bus.</returns>
		internal static XGC U(SZC.UZC routing, XGC busEdges, VCB fixedSegments) {
			// Fixed segments are added first and flagged, so the spanning tree prefers them and
			// split pieces inherit the flag.
			OFC graph = routing.D();
			BusStructure structure = new BusStructure();
			if (fixedSegments != null) {
				QQ segments = fixedSegments.ZC();
				while (segments.S) {
					EZ segment = (EZ) segments.D();
					structure.AddSegment(segment.V, segment.BC, true);
				}
			}
			for (VGC edges = busEdges.WB(); edges.J; edges.Q()) {
				structure.AddPath(SZC.G(graph.SY(edges.EC).S()));
			}
			// Both end points of every edge to route are registered as terminals, so the structure
			// keeps nodes there through pruning and bend removal.
			for (VGC edges = routing.G(); edges.J; edges.Q()) {
				KGC edge = edges.EC;
				structure.AddTerminal(routing.G(edge).H());
				structure.AddTerminal(routing.M(edge).H());
			}
			structure.Build();
			MCC sourceEdges = graph.BM();
			MCC targetEdges = graph.BM();
			XGC unrouted = new XGC();
			XGC routable = new XGC();
			for (VGC edges = routing.G(); edges.J; edges.Q()) {
				KGC edge = edges.EC;
				// An end point is looked up by exact coordinates; an edge is routable only when
				// both ends have a bus node with AC set.
				DBC sourceNode = (DBC) structure.nodesByPoint.K(routing.G(edge).H());
				DBC targetNode = (DBC) structure.nodesByPoint.K(routing.M(edge).H());
				if (sourceNode != null && sourceNode.AC != null && targetNode != null && targetNode.AC != null) {
					routable.K((object) edge);
					sourceEdges.T(edge, sourceNode.AC);
					targetEdges.T(edge, targetNode.AC);
				} else {
					unrouted.K((object) edge);
				}
			}
			BusEdgeRouter router = new BusEdgeRouter();
			// Unused bus edges are attached to routes only when routing.H() reports IC of zero.
			router.SetCleanUp(routing.H().IC == 0);
			router.Route(routable.WB(), structure.busGraph, (GCC) sourceEdges, (GCC) targetEdges);
			graph.YM(sourceEdges);
			graph.YM(targetEdges);
			// The edges returned here keep their paths and have to be handled by the caller.
			return unrouted;
		}

		/// <summary>
		/// Maps every edge's source point and target point to its source and target node; the
		/// cursor is reset with BC first, so a partly consumed cursor is still walked from its
		/// start.
		/// </summary>
		private static JHM CreatePointMap(OFC graph, VGC edges) {
			JHM nodesByPoint = new TSM();
			edges.BC();
			while (edges.J) {
				KGC edge = edges.EC;
				nodesByPoint.O(SZC.G(graph.ZY(edge)), edge.J);
				nodesByPoint.O(SZC.G(graph.JY(edge)), edge.Q);
				edges.Q();
			}
			return nodesByPoint;
		}

		/// <summary>
		/// Copies the bus nodes and the edge paths of the graph into a new graph whose
		/// bends are explicit nodes.
		/// </summary>
		private static OFC CreateTemplateGraph(OFC graph, GCC busNodeMarker, CCC templateEdges) {
			// Marked nodes are copied one-to-one, while each unmarked end and each inner bend
			// becomes a new node of the fixed bendSize. Example: a path of four points gives two
			// bend nodes and three template edges.
			OFC template = new NFC();
			OCC nodeMap = graph.CM();
			LZ bendSize = new LZ(10d, 10d);
			SCC nodes = graph.AB();
			while (nodes.J) {
				DBC node = nodes.LC;
				if (busNodeMarker.K(node)) {
					DBC copy = template.AC();
					template.EY(copy, graph.YY(node));
					template.UY(copy, graph.CY(node));
					nodeMap.T(node, copy);
				}
				nodes.Q();
			}
			VGC edges = graph.KB();
			while (edges.J) {
				KGC edge = edges.EC;
				DBC source;
				if (busNodeMarker.K(edge.J)) {
					source = (DBC) nodeMap.F(edge.J);
				} else {
					source = template.AC();
					template.EY(source, bendSize);
					template.PY(source, SZC.G(graph.ZY(edge)));
				}
				DBC target;
				if (busNodeMarker.K(edge.Q)) {
					target = (DBC) nodeMap.F(edge.Q);
				} else {
					target = template.AC();
					template.EY(target, bendSize);
					template.PY(target, SZC.G(graph.JY(edge)));
				}
				SZ[] path = graph.SY(edge).S();
				XGC segments = new XGC();
				DBC previous = source;
				// The path includes both end points, so only indices 1 to Length-2 become bend
				// nodes.
				for (int i = 1; i < path.Length - 1; i++) {
					DBC bend = template.AC();
					template.EY(bend, bendSize);
					template.PY(bend, SZC.G(path[i]));
					segments.K((object) template.KC(previous, bend));
					previous = bend;
				}
				segments.K((object) template.KC(previous, target));
				// When the source is unmarked, the first segment is reversed so that its target is
				// the terminal node; when only the target is unmarked, the last segment already
				// ends there. Edges with two marked ends get no entry.
				if (!busNodeMarker.K(edge.J)) {
					KGC first = segments.TB();
					template.JC(first);
					templateEdges.T(edge, first);
				} else if (!busNodeMarker.K(edge.Q)) {
					templateEdges.T(edge, segments.ZB());
				}
				edges.Q();
			}
			return template;
		}

		/// <summary>
		/// Orders two points by the coordinate chosen by horizontal; equal values put p2 first.
		/// Example: points with values 5 and 3 come back as (p2, p1).
		/// </summary>
		internal static SZ[] U( SZ p1, SZ p2, bool horizontal ) {
			double val = SZC.G(p1,horizontal);
			double val2 = SZC.G(p2,horizontal);
			if ( val < val2 ) return new SZ[] { p1, p2 };
			else return new SZ[] { p2, p1 };
		}

		/// <summary>
		/// Copies the edges of a routed graph into a target graph and connects
		/// them to the nodes found at their end points.
		/// </summary>
		private class GraphRestorer {
			/// <summary>
			/// Every field except mCreatedNodes is set by Init and cleared again by Reset, so each
			/// Restore call starts from a clean state.
			/// </summary>
			private OFC mSourceGraph;
			private OFC mTargetGraph;
			private JHM mNodesByPoint;
			private readonly JHM mCreatedNodes;
			private OCC mTerminalNodes;
			private XGC mCreatedEdges;

			internal GraphRestorer() {
				mCreatedNodes = new TSM();
			}

			private void Init(OFC targetGraph, OFC sourceGraph, JHM nodesByPoint) {
				mSourceGraph = sourceGraph;
				mTargetGraph = targetGraph;
				mNodesByPoint = nodesByPoint;
				mCreatedEdges = new XGC();
				mTerminalNodes = targetGraph.CM();
			}

			private void Reset() {
				mCreatedNodes.Z();
				mTargetGraph.MM(mTerminalNodes);
				mSourceGraph = null;
				mTargetGraph = null;
				mNodesByPoint = null;
			}

			/// <summary>
			/// Each source edge is copied, and its ends are mapped to target nodes by the position
			/// of the source node. Ports and port ids are set only at ends that map onto nodes
			/// marked as terminals.
			/// </summary>
			internal virtual XGC Restore(OFC targetGraph, OFC sourceGraph, JHM nodesByPoint, JHM portIds) {
				Init(targetGraph, sourceGraph, nodesByPoint);
				CCC idsAtSource;
				CCC idsAtTarget;
				// Port ids are written only when both key providers on the target graph are CCC
				// instances.
				if (mTargetGraph.LC(PZC.G) is CCC && mTargetGraph.LC(PZC.M) is CCC) {
					idsAtSource = (CCC) mTargetGraph.LC(PZC.G);
					idsAtTarget = (CCC) mTargetGraph.LC(PZC.M);
				} else {
					idsAtSource = null;
					idsAtTarget = null;
				}
				for (VGC edges = sourceGraph.KB(); edges.J; edges.Q()) {
					KGC edge = edges.EC;
					DBC source = MapNode(edge.J);
					DBC target = MapNode(edge.Q);
					KGC newEdge = targetGraph.KC(source, target);
					mCreatedEdges.K((object) newEdge);
					if (mTerminalNodes.K(source)) {
						SZ sourcePoint = sourceGraph.XM(edge.J);
						targetGraph.QY(newEdge, sourcePoint);
						if (portIds != null && idsAtSource != null) {
							idsAtSource.T(newEdge, portIds.K(sourcePoint));
						}
					}
					if (mTerminalNodes.K(target)) {
						SZ targetPoint = sourceGraph.XM(edge.Q);
						targetGraph.XY(newEdge, targetPoint);
						if (portIds != null && idsAtTarget != null) {
							idsAtTarget.T(newEdge, portIds.K(targetPoint));
						}
					}
				}
				// Reset releases the terminal marker and clears the created-node map, but the list
				// of created edges is still returned.
				Reset();
				return mCreatedEdges;
			}

			/// <summary>
			/// A node of degree one at a known point maps directly onto that existing node, which
			/// is marked as a terminal. Any other node at a known point gets its own node, joined
			/// once to the existing node by an extra edge that ends at that point.
			/// </summary>
			private DBC MapNode(DBC node) {
				SZ location = mSourceGraph.XM(node);
				if (mNodesByPoint != null && mNodesByPoint.F(location)) {
					if (node.HC == 1) {
						DBC terminal = (DBC) mNodesByPoint.K(location);
						mTerminalNodes.Z(terminal, true);
						return terminal;
					}
					if (!mCreatedNodes.F(location)) {
						DBC created = GetOrCreateNode(node);
						DBC existing = (DBC) mNodesByPoint.K(location);
						KGC connection = mTargetGraph.KC(created, existing);
						mTargetGraph.XY(connection, location);
						mCreatedEdges.K((object) connection);
						return created;
					}
					return (DBC) mCreatedNodes.K(location);
				}
				// Points with no known node get one created node each, which every edge ending
				// there shares.
				return GetOrCreateNode(node);
			}

			private DBC GetOrCreateNode(DBC node) {
				SZ location = mSourceGraph.XM(node);
				if (mCreatedNodes.F(location)) {
					return (DBC) mCreatedNodes.K(location);
				}
				DBC created = mTargetGraph.AC();
				mTargetGraph.PY(created, location);
				mCreatedNodes.O(location, created);
				return created;
			}
		}

		/// <summary>
		/// Routes edges along the paths of a template graph whose nodes are arranged
		/// in levels starting at its leaves.
		/// </summary>
		internal class BusEdgeRouter {
			/// <summary>
			/// The template, the edge maps and the markers are valid only during Route; mGraph and
			/// mFailedEdges remain afterwards, so GetFailedEdges can be read after routing.
			/// </summary>
			private OFC mGraph;
			private OFC mTemplate;
			private GCC mLeaves;
			private JHM mEdgesByPoint;
			private PendingEdges mPending;
			private OCC mLevels;
			private XGC mFailedEdges;
			private bool mCleanUp;
			private OCC mParentEdges;
			private GCC mSourceEdges;
			private GCC mTargetEdges;

			internal BusEdgeRouter() {
				mCleanUp = true;
			}

			internal virtual bool IsCleanUp() {
				return mCleanUp;
			}

			internal virtual void SetCleanUp(bool cleanUp) {
				mCleanUp = cleanUp;
			}

			internal virtual XGC GetFailedEdges() {
				return mFailedEdges;
			}

			/// <summary>
			/// Routing happens in stages: levels and parent edges are computed, all template edges
			/// are marked pending, and each edge is routed while the template edges its path uses
			/// leave the pending set. With cleanup on, the rest are then attached onto routed
			/// paths.
			/// </summary>
			internal virtual void Route(VGC edges, OFC template, GCC sourceEdges, GCC targetEdges) {
				if (edges.IC == 0) {
					return;
				}
				edges.BC();
				// The owning graph is taken from the first edge only, and every other edge is
				// assumed to belong to the same graph.
				if (!(edges.EC.T is OFC)) {
					throw new InvalidOperationException("Edges must be part of a LayoutGraph.");
				}
				mGraph = (OFC) edges.EC.T;
				mTemplate = template;
				mSourceEdges = sourceEdges;
				mTargetEdges = targetEdges;
				Init();
				ComputeLevels();
				for (VGC templateEdges = template.KB(); templateEdges.J; templateEdges.Q()) {
					mPending.Add((object) templateEdges.EC);
				}
				edges.BC();
				while (edges.J) {
					RouteEdge(edges.EC);
					edges.Q();
				}
				// Parent edges are computed after routing, because the start node must lie on a
				// point that a routed path already covers.
				GCC parentEdges = ComputeParentEdges(template, mEdgesByPoint);
				// Every AttachEdge call ends by removing the edge it was given from the pending
				// set, either directly or through its recursive call.
				while (mCleanUp && !mPending.IsEmpty()) {
					KGC pending = (KGC) mPending.Iterator().D();
					AttachEdge(pending, mEdgesByPoint, parentEdges);
				}
				Reset();
			}

			/// <summary>
			/// Layers are counted from a start node on a routed path, and each child edge of a node
			/// is mapped to that node's parent edge. Example: with S in layer 0, A in layer 1
			/// joined to S by e, and B in layer 2 joined to A by f, f maps to e.
			/// </summary>
			private GCC ComputeParentEdges(OFC template, JHM edgesByPoint) {
				MCC parentEdges = DNM.U();
				OCC layers = DNM.I();
				DBC start = FindStartNode(template, edgesByPoint);
				if (start == null) {
					return parentEdges;
				}
				// layerNodes[k] is read as the nodes of layer k, and layers gives each node's
				// layer number; layer 0 holds only the start node.
				ABC[] layerNodes = TV.G((zaldaNia.jalsaTro.Algorithms.Graph) template, new ABC(start), false, layers);
				for (int layer = 1; layer < layerNodes.Length; layer++) {
					for (SCC nodes = layerNodes[layer].XB(); nodes.J; nodes.Q()) {
						DBC node = nodes.LC;
						KGC parentEdge = GetParentEdge(node, (GCC) layers);
						// Edges at the start node get no parent, because they already touch a
						// routed point.
						if (parentEdge == null) {
							continue;
						}
						for (VGC childEdges = GetChildEdges(node, (GCC) layers).WB(); childEdges.J; childEdges.Q()) {
							parentEdges.T(childEdges.EC, parentEdge);
						}
					}
				}
				return parentEdges;
			}

			private static DBC FindStartNode(OFC template, JHM edgesByPoint) {
				for (SCC nodes = template.AB(); nodes.J; nodes.Q()) {
					DBC node = nodes.LC;
					if (edgesByPoint.F(template.XM(node))) {
						return node;
					}
				}
				return null;
			}

			/// <summary>
			/// The first incident edge to a lower layer is taken; edges within the same layer count
			/// as neither parent nor child.
			/// </summary>
			private static KGC GetParentEdge(DBC node, GCC layers) {
				int layer = layers.W(node);
				for (VGC edges = node.NC(); edges.J; edges.Q()) {
					KGC edge = edges.EC;
					if (layers.W(edge.V(node)) < layer) {
						return edge;
					}
				}
				return null;
			}

			private static XGC GetChildEdges(DBC node, GCC layers) {
				XGC children = new XGC();
				int layer = layers.W(node);
				for (VGC edges = node.NC(); edges.J; edges.Q()) {
					KGC edge = edges.EC;
					if (layers.W(edge.V(node)) > layer) {
						children.K((object) edge);
					}
				}
				return children;
			}

			private void Init() {
				// Levels and parent edges are markers on the template and must be released in
				// Reset.
				mParentEdges = mTemplate.CM();
				mLevels = mTemplate.CM();
				mEdgesByPoint = new TSM();
				mPending = new PendingEdges();
				mFailedEdges = new XGC();
				mLeaves = new LeafMarker();
			}

			private void Reset() {
				mTemplate.MM(mLevels);
				mTemplate.MM(mParentEdges);
				mPending = null;
				mEdgesByPoint = null;
				mSourceEdges = null;
				mTargetEdges = null;
				mTemplate = null;
			}

			/// <summary>
			/// Both ends are the target nodes of the mapped template edges. If they are the same
			/// node, the path goes out to a neighbour and back.
			/// </summary>
			private void RouteEdge(KGC edge) {
				try {
					DBC source = ((KGC) mSourceEdges.F(edge)).Q;
					DBC target = ((KGC) mTargetEdges.F(edge)).Q;
					TGC path;
					if (source.Equals((object) target)) {
						path = CreateLoopPath(source);
					} else {
						path = CreatePath(source, target);
					}
					mGraph.FY(edge, path);
					for (JT points = path.TC(); points.J; points.Q()) {
						// Every path point is recorded, so AttachEdge can later branch off at any
						// point of this path.
						mEdgesByPoint.O((SZ) points.YC, edge);
					}
				} catch (InvalidOperationException) {
					mFailedEdges.K((object) edge);
				}
			}

			/// <summary>
			/// Extends the path of an already routed edge so that it also covers the given template edge.
			/// </summary>
			private void AttachEdge(KGC edge, JHM edgesByPoint, GCC parentEdges) {
				// If neither end lies on a routed path, the parent edge is attached first; that
				// reaches this edge's shared node, so the repeated call takes the branch below.
				bool sourceReached = edgesByPoint.F(mTemplate.XM(edge.J));
				if (!sourceReached && !edgesByPoint.F(mTemplate.XM(edge.Q))) {
					KGC parentEdge = (KGC) parentEdges.F(edge);
					if (parentEdge == null) {
						mPending.Remove((object) edge);
						return;
					}
					AttachEdge(parentEdge, edgesByPoint, parentEdges);
					AttachEdge(edge, edgesByPoint, parentEdges);
					return;
				}
				SZ reached;
				SZ open;
				if (sourceReached) {
					reached = mTemplate.XM(edge.J);
					open = mTemplate.XM(edge.Q);
				} else {
					reached = mTemplate.XM(edge.Q);
					open = mTemplate.XM(edge.J);
				}
				KGC routedEdge = (KGC) edgesByPoint.K(reached);
				// The open end now belongs to the same routed edge, so later template edges can
				// branch from it.
				edgesByPoint.O(open, routedEdge);
				mPending.Remove((object) edge);
				SZ[] oldPath = SZC.G(mGraph.SY(routedEdge).S());
				SZ[] newPath = new SZ[oldPath.Length + 2];
				int index = 0;
				SZ branchPoint = SZC.G(reached);
				// The routed path is extended by a detour: it runs out to the open point and back,
				// then continues. Example: old path A,B,C with branch B and open X becomes
				// A,B,X,B,C, two points longer.
				while (!oldPath[index].Equals((object) branchPoint)) {
					newPath[index] = oldPath[index];
					index++;
				}
				newPath[index] = branchPoint;
				newPath[index + 1] = open;
				while (index < oldPath.Length) {
					newPath[index + 2] = oldPath[index];
					index++;
				}
				mGraph.FY(routedEdge, new AZ(newPath));
			}

			/// <summary>
			/// Builds a path out to the source end of node.AC and back, listing that point twice,
			/// and removes that template edge from pending.
			/// </summary>
			private TGC CreateLoopPath(DBC node) {
				TGC path = new TGC();
				path.K((object) mTemplate.XM(node));
				path.K((object) mTemplate.XM(node.AC.J));
				path.K((object) mTemplate.XM(node.AC.J));
				path.K((object) mTemplate.XM(node));
				mPending.Remove((object) node.AC);
				return path;
			}

			/// <summary>
			/// Level 0 means the node was never levelled, so routing it fails. Otherwise the end
			/// with the higher level steps along its parent edge until both levels are equal, and
			/// then both ends step together until they are the same node; each parent edge used
			/// leaves the pending set.
			/// </summary>
			private TGC CreatePath(DBC from, DBC to) {
				int fromLevel = mLevels.W(from);
				int toLevel = mLevels.W(to);
				if (fromLevel == 0 || toLevel == 0) {
					throw new InvalidOperationException("Reached level '0' which is not used in the template graph.");
				}
				if (toLevel < fromLevel) {
					KGC parentEdge = (KGC) mParentEdges.F(from);
					mPending.Remove((object) parentEdge);
					TGC pathFromParent = CreatePath(parentEdge.V(from), to);
					pathFromParent.H(mTemplate.XM(from));
					return pathFromParent;
				}
				if (fromLevel < toLevel) {
					KGC parentEdge = (KGC) mParentEdges.F(to);
					mPending.Remove((object) parentEdge);
					TGC pathToParent = CreatePath(from, parentEdge.V(to));
					pathToParent.S(mTemplate.XM(to));
					return pathToParent;
				}
				if (from.Equals((object) to)) {
					TGC single = new TGC();
					single.K((object) mTemplate.XM(from));
					return single;
				}
				KGC fromParent = (KGC) mParentEdges.F(from);
				mPending.Remove((object) fromParent);
				KGC toParent = (KGC) mParentEdges.F(to);
				mPending.Remove((object) toParent);
				TGC path = CreatePath(fromParent.V(from), toParent.V(to));
				path.H(mTemplate.XM(from));
				path.S(mTemplate.XM(to));
				return path;
			}

			/// <summary>
			/// A search starts from each leaf that has no level yet: the leaf gets level 1, each
			/// newly reached node gets its finder's level plus one, and the connecting edge becomes
			/// its parent edge. Leaves that are reached get a level but are not expanded. Example:
			/// in the chain L1-a-b-L2 the levels are 1, 2, 3, 4.
			/// </summary>
			private void ComputeLevels() {
				ABC queue = new ABC();
				for (SCC nodes = mTemplate.AB(); nodes.J; nodes.Q()) {
					DBC start = nodes.LC;
					if (mLevels.W(start) > 0 || !mLeaves.K(start)) {
						continue;
					}
					mLevels.Q(start, 1);
					queue.S(start);
					while (!queue.Q) {
						DBC node = queue.CM();
						int level = mLevels.W(node) + 1;
						for (VGC edges = node.NC(); edges.J; edges.Q()) {
							KGC edge = edges.EC;
							DBC opposite = edge.V(node);
							if (mLevels.W(opposite) != 0) {
								continue;
							}
							mParentEdges.T(opposite, edge);
							mLevels.Q(opposite, level);
							if (!mLeaves.K(opposite)) {
								queue.S(opposite);
							}
						}
					}
				}
			}

			/// <summary>
			/// Marks the nodes of degree one.
			/// </summary>
			private sealed class LeafMarker : RJ {
				public LeafMarker() {
				}

				/// <summary>
				/// Returns the same degree-one test as K, boxed.
				/// </summary>
				public override object F(object item) {
					return K(item);
				}

				public override bool K(object item) {
					return item is DBC && ((DBC) item).HC == 1;
				}
			}
		}

		/// <summary>
		/// An ordered set of items that have not been processed yet.
		/// </summary>
		private class PendingEdges {
			/// <summary>
			/// Storing each item's list cell lets Remove unlink it without searching the list,
			/// while mOrder keeps the order of insertion.
			/// </summary>
			internal readonly JHM mCells;
			internal readonly TGC mOrder;

			internal PendingEdges() {
				mCells = new TSM();
				mOrder = new TGC();
			}

			internal virtual void Add(object item) {
				// Adding an item that is already present does nothing, so duplicates never enter
				// the order.
				if (!mCells.F(item)) {
					WCC cell = mOrder.H(item);
					mCells.O(item, cell);
				}
			}

			internal virtual void Remove(object item) {
				// Items not present are ignored, so removing the same item twice is harmless.
				if (mCells.F(item)) {
					WCC cell = (WCC) mCells.W(item);
					mOrder.NC(cell);
				}
			}

			internal virtual QQ Iterator() {
				return mOrder.ZC();
			}

			internal virtual bool IsEmpty() {
				return mCells.S;
			}
		}

		/// <summary>
		/// Builds the orthogonal segment graph of a bus and reduces it to a tree that
		/// connects the terminal points.
		/// </summary>
		internal class BusStructure {
			/// <summary>
			/// busGraph and nodesByPoint are filled while events are processed; nodesByPoint maps
			/// exact coordinates to nodes, so equal points share one node.
			/// </summary>
			internal readonly OFC busGraph;
			internal readonly JHM nodesByPoint;
			/// <summary>
			/// Event lists are grouped by the fixed coordinate of their line: horizontal lists by y
			/// and vertical lists by x.
			/// </summary>
			private readonly JHM horizontalEvents;
			private readonly JHM verticalEvents;
			private readonly MCC fixedEdges;
			private readonly XHM terminals;

			internal BusStructure() {
				busGraph = new NFC();
				horizontalEvents = new TSM();
				verticalEvents = new TSM();
				nodesByPoint = new TSM();
				fixedEdges = DNM.U();
				terminals = new JSM();
			}

			/// <summary>
			/// All horizontal lines are processed before all vertical ones; then crossings are
			/// split and straight-through bends are merged.
			/// </summary>
			internal virtual void ProcessEvents() {
				QQ horizontal = horizontalEvents.Q().ZC();
				while (horizontal.S) {
					ProcessEventList((ZGC) horizontal.D());
				}
				QQ vertical = verticalEvents.Q().ZC();
				while (vertical.S) {
					ProcessEventList((ZGC) vertical.D());
				}
				SplitAtIntersections();
				RemoveCollinearBends();
			}

			/// <summary>
			/// The order matters: tree reduction needs the split graph, pruning and orienting need
			/// the tree, and SplitSingleEdge ensures that a non-terminal node of degree two exists
			/// for FindRoot.
			/// </summary>
			internal virtual void Build() {
				ProcessEvents();
				ReduceToSpanningTree();
				RemoveIsolatedNodes();
				SplitSingleEdge();
				PruneDanglingNodes();
				OrientTree(1, null);
			}

			internal virtual OFC GetGraph() {
				return busGraph;
			}

			internal virtual void AddTerminal(SZ point) {
				terminals.K(point);
			}

			/// <summary>
			/// Consecutive points are joined pairwise; a path with a single point adds nothing.
			/// </summary>
			internal virtual void AddPath(SZ[] points) {
				if (points.Length < 1) {
					return;
				}
				SZ previous = points[0];
				for (int i = 1; i < points.Length; i++) {
					SZ current = points[i];
					AddSegment(previous, current);
					previous = points[i];
				}
			}

			internal virtual void AddSegment(SZ start, SZ end) {
				AddSegment(start, end, false);
			}

			internal virtual void AddSegment(SZ start, SZ end, bool isFixed) {
				// A segment whose y values match is horizontal and one whose x values match is
				// vertical; a segment matching in both is a point and is ignored.
				bool horizontal = SZC.M(start.U, end.U);
				bool vertical = SZC.M(start.P, end.P);
				if (horizontal && vertical) {
					return;
				}
				if (!horizontal && !vertical) {
					throw new InvalidOperationException("Segment is not orthogonal: " + start + " " + end);
				}
				SZ[] sorted = PZC.U(start, end, horizontal);
				// Each end point also becomes a point event on a line of the other orientation, so
				// a crossing segment that passes through it gets a node there.
				AddEvent(new SweepEvent(sorted[0], !horizontal));
				AddEvent(new SweepEvent(sorted[1], !horizontal));
				AddEvent(new SweepEvent(sorted[0], sorted[1], SweepEvent.StartEvent, horizontal, isFixed));
				AddEvent(new SweepEvent(sorted[1], sorted[0], SweepEvent.EndEvent, horizontal, isFixed));
			}

			private void AddEvent(SweepEvent sweepEvent) {
				double coordinate;
				if (sweepEvent.IsHorizontal()) {
					coordinate = sweepEvent.Point().U;
				} else {
					coordinate = sweepEvent.Point().P;
				}
				object key = coordinate;
				ZGC events;
				if (sweepEvent.IsHorizontal()) {
					if (horizontalEvents.F(key)) {
						events = (ZGC) horizontalEvents.K(key);
					} else {
						events = new TGC();
						horizontalEvents.O(key, events);
					}
				} else {
					if (verticalEvents.F(key)) {
						events = (ZGC) verticalEvents.K(key);
					} else {
						events = new TGC();
						verticalEvents.O(key, events);
					}
				}
				events.K((object) sweepEvent);
			}

			private ZGC CollectSegments() {
				ZGC segments = new TGC();
				segments.O((VCB) CollectSegments(true));
				segments.O((VCB) CollectSegments(false));
				return segments;
			}

			/// <summary>
			/// Points are sorted and each node not yet covered starts a maximal straight run;
			/// marking that run's nodes as covered keeps any run from being collected twice.
			/// </summary>
			internal virtual ZGC CollectSegments(bool horizontal) {
				ZGC points = new TGC();
				for (SCC nodes = busGraph.AB(); nodes.J; nodes.Q()) {
					points.K((object) busGraph.XM(nodes.LC));
				}
				FSM.M(points);
				ZGC segments = new TGC();
				OCC covered = busGraph.CM();
				QQ iterator = points.ZC();
				while (iterator.S) {
					DBC node = GetNode((SZ) iterator.D());
					if (covered.K(node)) {
						continue;
					}
					SZC.LZC segment = SZC.LZC.M(busGraph, node, horizontal);
					if (segment.P().Q) {
						continue;
					}
					segments.K((object) segment);
					for (VGC edges = segment.P().WB(); edges.J; edges.Q()) {
						covered.Z(edges.EC.J, true);
						covered.Z(edges.EC.Q, true);
					}
				}
				busGraph.MM(covered);
				return segments;
			}

			/// <summary>
			/// Consecutive points that map to the same node are skipped, so no zero-length edges
			/// are created.
			/// </summary>
			private KGC[] ConnectPoints(ZGC points) {
				if (points.Count < 2) {
					return new KGC[0];
				}
				DBC previous = null;
				ZGC edges = new TGC();
				QQ iterator = points.ZC();
				while (iterator.S) {
					DBC node = GetNode((SZ) iterator.D());
					if (previous != null && !node.Equals((object) previous)) {
						edges.K((object) busGraph.KC(previous, node));
					}
					previous = node;
				}
				return (KGC[]) ((VCB) edges).VC(new KGC[edges.Count]);
			}

			/// <summary>
			/// New nodes get a fixed 10 by 10 size and are centered on the point.
			/// </summary>
			private DBC GetNode(SZ point) {
				if (nodesByPoint.F(point)) {
					return (DBC) nodesByPoint.K(point);
				}
				DBC node = busGraph.AC();
				busGraph.EY(node, 10d, 10d);
				busGraph.PY(node, point.P, point.U);
				nodesByPoint.O(point, node);
				return node;
			}

			/// <summary>
			/// Events are sorted along the line, and at equal positions starts come before points
			/// and points before ends, so segments that only touch are merged. Points gathered
			/// while at least one segment is open are joined into a chain once the open count drops
			/// to zero. Example: segments 0-10 and 5-20 with a point event at 7 give points 0, 5,
			/// 7, 10, 20 and four edges.
			/// </summary>
			private void ProcessEventList(ZGC events) {
				FSM.M(events);
				int openSegments = 0;
				int fixedSegments = 0;
				TGC points = new TGC();
				TGC fixedFlags = new TGC();
				QQ iterator = events.ZC();
				while (iterator.S) {
					SweepEvent sweepEvent = (SweepEvent) iterator.D();
					switch (sweepEvent.Id()) {
					case SweepEvent.StartEvent:
						if (sweepEvent.IsFixed()) {
							fixedSegments++;
						}
						// A start at the same point as the last one adds no point but updates its
						// fixed flag by OR.
						if (points.Q || !sweepEvent.Point().Equals(points.IC)) {
							points.K((object) sweepEvent.Point());
							fixedFlags.K((object) (fixedSegments > 0));
						} else {
							WCC lastFlag = fixedFlags.RC;
							lastFlag.R = (object) (VSM.U((IConvertible) fixedFlags.IC) || fixedSegments > 0);
						}
						openSegments++;
						break;
					case SweepEvent.EndEvent:
						if (points.Q || !sweepEvent.Point().Equals(points.IC)) {
							points.K((object) sweepEvent.Point());
							fixedFlags.K((object) (fixedSegments > 0));
						}
						openSegments--;
						if (openSegments == 0) {
							KGC[] edges = ConnectPoints((ZGC) points);
							int index = 0;
							// Each edge takes the flag of its first point, which tells whether a
							// fixed segment was open at that point.
							for (JT flags = fixedFlags.TC(); flags.J && index < edges.Length; index++) {
								fixedEdges.Z(edges[index], VSM.U((IConvertible) flags.YC));
								flags.Q();
							}
							points.Clear();
							fixedFlags.Clear();
						} else if (openSegments < 0) {
							throw new InvalidOperationException("Event list contains too many end events.");
						}
						if (sweepEvent.IsFixed()) {
							fixedSegments--;
						}
						break;
					case SweepEvent.PointEvent:
					default:
						// A point event adds a point only while a run is open; otherwise nothing
						// on this line passes through it.
						if (!points.Q && !sweepEvent.Point().Equals(points.IC)) {
							points.K((object) sweepEvent.Point());
							fixedFlags.K((object) (fixedSegments > 0));
						}
						break;
					}
				}
				if (openSegments > 0) {
					throw new InvalidOperationException("Event list contains too many start events.");
				}
			}

			private void SplitAtIntersections() {
				TGC items = new TGC();
				for (VGC edges = busGraph.KB(); edges.J; edges.Q()) {
					items.K((object) new SegmentItem(edges.EC));
				}
				// The handler adds each crossing point to both segments involved.
				YZ.M(items, new IntersectionHandler());
				for (JT it = items.TC(); it.J; it.Q()) {
					SegmentItem item = (SegmentItem) it.YC;
					TGC points = item.SortedPoints();
					if (points.Count <= 2) {
						continue;
					}
					KGC[] parts = ConnectPoints((ZGC) points);
					if (fixedEdges.K(item.Edge())) {
						for (int i = 0; i < parts.Length; i++) {
							fixedEdges.Z(parts[i], true);
						}
					}
					// The original edge is moved onto the ends of the first piece, and that piece
					// is deleted, so the original edge object remains as the first part.
					busGraph.ZC(item.Edge(), parts[0].J, parts[0].Q);
					busGraph.NC(parts[0]);
				}
			}

			private void RemoveCollinearBends() {
				// The loop walks a copy of the node list, because nodes are deleted during the
				// loop.
				SCC nodes = new ABC(busGraph.AB()).XB();
				while (nodes.J) {
					DBC node = nodes.LC;
					// Terminal points are kept even when they sit on a straight line.
					if (node.HC == 2 && !terminals.Contains(busGraph.XM(node))) {
						XGC incident = new XGC(node.NC());
						KGC first = incident.TB();
						KGC last = incident.ZB();
						if (TT.P(busGraph.XM(first.V(node)), busGraph.XM(last.V(node)), busGraph.XM(node))) {
							if (first.J.Equals((object) node)) {
								busGraph.ZC(first, last.V(node), first.Q);
							} else {
								busGraph.ZC(first, first.J, last.V(node));
							}
							busGraph.NC(last);
							busGraph.OC(node);
							// A removed node keeps its position, so it is read after removal; the
							// point must leave the map so later lookups create a fresh node.
							nodesByPoint.W(SZC.G(busGraph.XM(node)));
						}
					}
					nodes.Q();
				}
			}

			private void RemoveIsolatedNodes() {
				ABC isolated = new ABC();
				// The loop iterates a copy of the node list; nodes are deleted only after it ends.
				SCC nodes = new ABC(busGraph.AB()).XB();
				while (nodes.J) {
					if (nodes.LC.HC == 0) {
						isolated.K((object) nodes.LC);
					}
					nodes.Q();
				}
				for (SCC it = isolated.XB(); it.J; it.Q()) {
					busGraph.OC(it.LC);
				}
			}

			/// <summary>
			/// With more than one edge nothing changes; otherwise the edge is replaced by two edges
			/// that meet at a new midpoint node.
			/// </summary>
			private void SplitSingleEdge() {
				if (busGraph.MB > 1) {
					return;
				}
				KGC edge = busGraph.LB;
				busGraph.NC(edge);
				DBC center = busGraph.AC();
				busGraph.PY(center, SZ.D(busGraph.XM(edge.J), busGraph.XM(edge.Q)));
				busGraph.KC(center, edge.J);
				busGraph.KC(center, edge.Q);
			}

			/// <summary>
			/// Non-terminal nodes are ranked by degree, and those with degree at most one are
			/// dequeued again and again, with their neighbours' degrees lowered. Chains of dead
			/// ends are therefore pruned, while terminal points are never queued and so never
			/// removed.
			/// </summary>
			private void PruneDanglingNodes() {
				QKM queue = new QKM(busGraph);
				for (SCC nodes = busGraph.AB(); nodes.J; nodes.Q()) {
					DBC node = nodes.LC;
					if (!terminals.Contains(SZC.G(busGraph.XM(node)))) {
						queue.F(node, node.HC);
					}
				}
				ABC removed = new ABC();
				while (!queue.S && queue.YC <= 1) {
					DBC node = queue.O();
					for (SCC neighbors = node.ZC(); neighbors.J; neighbors.Q()) {
						DBC neighbor = neighbors.LC;
						if (queue.D(neighbor)) {
							queue.W(neighbor, queue.Z(neighbor) - 1);
						}
					}
					removed.K((object) node);
				}
				for (SCC it = removed.XB(); it.J; it.Q()) {
					busGraph.OC(it.LC);
				}
			}

			/// <summary>
			/// Fixed edges get NaN when skipFixed is set, which the provider reads as cost 0, so
			/// the tree prefers them.
			/// </summary>
			private CoordinateProvider CreateCoordinateProvider(bool skipFixed) {
				CoordinateProvider provider = new CoordinateProvider(busGraph.BM(), 1d);
				QQ segments = CollectSegments().ZC();
				while (segments.S) {
					SZC.LZC segment = (SZC.LZC) segments.D();
					for (VGC edges = segment.P().WB(); edges.J; edges.Q()) {
						if (skipFixed && fixedEdges.K(edges.EC)) {
							provider.J(edges.EC, double.NaN);
						} else {
							provider.J(edges.EC, segment.I());
						}
					}
				}
				return provider;
			}

			private void ReduceToSpanningTree() {
				// The other edges cost 1 plus the largest segment value minus their own segment
				// value. Example: with a largest value of 50, a segment value of 20 costs 31 and
				// one of 50 costs 1.
				CoordinateProvider costs = CreateCoordinateProvider(true);
				XGC treeEdges = YMC.G(busGraph, costs);
				MCC inTree = busGraph.BM();
				SZC.G((BCC) inTree, (TGC) treeEdges);
				XGC removable = new XGC();
				for (VGC edges = busGraph.KB(); edges.J; edges.Q()) {
					if (!inTree.K(edges.EC)) {
						removable.K((object) edges.EC);
					}
				}
				// Deleting a non-tree edge can leave a non-terminal end of degree one, whose
				// remaining edge is then queued as well, so dead branches are trimmed away.
				while (!removable.Q) {
					KGC edge = removable.JB();
					busGraph.NC(edge);
					DBC[] ends = { edge.J, edge.Q };
					foreach (DBC end in ends) {
						if (end.HC == 1 && !terminals.Contains(busGraph.XM(end))) {
							removable.S(end.AC != null ? end.AC : end.FC);
						}
					}
				}
				busGraph.YM((MCC) costs.U());
			}

			/// <summary>
			/// Every incoming edge other than the parent edge is reversed, so after the recursion
			/// all edges point away from the root.
			/// </summary>
			private void OrientTree(int depth, KGC parentEdge) {
				DBC node = parentEdge == null ? FindRoot() : parentEdge.Q;
				XGC inEdges = new XGC(node.WC());
				for (VGC edges = inEdges.WB(); edges.J; edges.Q()) {
					if (!edges.EC.Equals((object) parentEdge)) {
						busGraph.JC(edges.EC);
					}
				}
				for (VGC outEdges = node.TC(); outEdges.J; outEdges.Q()) {
					OrientTree(depth + 1, outEdges.EC);
				}
			}

			/// <summary>
			/// The last non-terminal node of degree above one, in node order, becomes the root.
			/// </summary>
			private DBC FindRoot() {
				DBC root = null;
				for (SCC nodes = busGraph.AB(); nodes.J; nodes.Q()) {
					DBC node = nodes.LC;
					if (node.HC > 1 && !terminals.Contains(busGraph.XM(node))) {
						root = node;
					}
				}
				return root;
			}

			private sealed class IntersectionHandler : YZ.QT {
				public IntersectionHandler() {
				}

				public void H(object first, object second) {
					SegmentItem firstItem = (SegmentItem) first;
					SegmentItem secondItem = (SegmentItem) second;
					// A null result means the two lines do not intersect, and then no point is
					// recorded.
					WZ intersection = SZC.G(firstItem.Line(), secondItem.Line(), true);
					if (intersection != null) {
						SZ point = new SZ(intersection.L, intersection.H);
						firstItem.AddIntersection(point);
						secondItem.AddIntersection(point);
					}
				}
			}
		}

		/// <summary>
		/// An event of the sweep line that processes the segments of a bus.
		/// </summary>
		private class SweepEvent : IComparable {

			/// <summary> The event indicating a start event</summary>
			internal const int StartEvent = 0;

			/// <summary> The event indicating a point event</summary>
			internal const int PointEvent = 1;

			/// <summary> The event indicating an end event</summary>
			internal const int EndEvent = 2;

			private readonly int mId;
			private readonly SZ mPoint;
			private readonly SZ mOther;
			private readonly bool mHorizontal;
			private readonly bool mFixed;

			internal SweepEvent(SZ point, bool horizontal) : this(point, null, PointEvent, horizontal, false) {
			}

			internal SweepEvent(SZ point, SZ other, int id, bool horizontal, bool isFixed) {
				mOther = other;
				mId = id;
				mPoint = point;
				mHorizontal = horizontal;
				mFixed = isFixed;
			}

			internal int Id() {
				return mId;
			}

			private double Coordinate() {
				return SZC.G(mPoint, mHorizontal);
			}

			internal SZ Point() {
				return mPoint;
			}

			internal bool IsHorizontal() {
				return mHorizontal;
			}

			public virtual bool IsFixed() {
				return mFixed;
			}

			/// <summary>
			/// Events are ordered by coordinate and, when coordinates are equal, by id: StartEvent
			/// 0, then PointEvent 1, then EndEvent 2.
			/// </summary>
			public virtual int CompareTo(object o) {
				SweepEvent other = (SweepEvent) o;
				int i = SZC.G(this.Coordinate(), other.Coordinate());
				if (i == 0) {
					return HPC.S(Id(), other.Id());
				}
				return i;
			}

			public override string ToString() {
				return "SweepEvent [" + EventName(mId) + ", horizontal=" + mHorizontal + ", fixed=" + mFixed + ", " + mPoint + ']';
			}

			private static string EventName(int eventId) {
				switch (eventId) {
				case EndEvent:
					return "END";
				case StartEvent:
					return "START";
				case PointEvent:
					return "POINT";
				}
				return "NONE";
			}
		}

		/// <summary>
		/// A straight edge of the bus graph together with the intersection points found on it.
		/// </summary>
		private class SegmentItem : IZ {
			private readonly KGC mEdge;
			private readonly XLM mLine;
			private readonly KZ mBounds;
			private readonly XHM mIntersections;

			internal SegmentItem(KGC edge) {
				SZ[] points = SZC.G(((OFC) edge.T).SY(edge).S());
				// Only straight edges with exactly two path points are accepted.
				if (points.Length != 2) {
					throw new ArgumentException("Edge path length must be equal to 2.");
				}
				// Sorting the two points makes the width and height of mBounds non-negative.
				CSM.M((Array) points);
				mEdge = edge;
				mLine = new XLM(points[0].G, points[0].M, points[1].G, points[1].M);
				mBounds = new KZ(points[0].G, points[0].M, points[1].G - points[0].G, points[1].M - points[0].M);
				mIntersections = new JSM();
			}

			public virtual KZ Z {
				get {
					return mBounds;
				}
			}

			internal virtual XLM Line() {
				return mLine;
			}

			internal virtual KGC Edge() {
				return mEdge;
			}

			internal virtual void AddIntersection(SZ point) {
				mIntersections.K(point);
			}

			/// <summary>
			/// The edge's end points are added unless they were already recorded as intersections,
			/// so each point appears once before sorting.
			/// </summary>
			internal virtual TGC SortedPoints() {
				TGC points = new TGC((VCB) mIntersections);
				SZ[] path = SZC.G(((OFC) mEdge.T).SY(mEdge).S());
				if (!mIntersections.Contains(path[0])) {
					points.K((object) path[0]);
				}
				if (!mIntersections.Contains(path[path.Length - 1])) {
					points.K((object) path[path.Length - 1]);
				}
				FSM.M(points);
				return points;
			}
		}

		/// <summary>
		/// Maps values to costs relative to the largest finite value stored so far.
		/// </summary>
		private class CoordinateProvider : BCC {
			private double mMaxValue;
			private readonly BCC mUnderLying;
			private readonly double mStartCoord;

			internal CoordinateProvider(BCC k, double start) {
				this.mUnderLying = k;
				this.mStartCoord = start;
				this.mMaxValue = double.MinValue;
			}

			public virtual BCC U() {
				return mUnderLying;
			}

			public virtual void T(object key, object value) {
				if (value is double) {
					J(key, VSM.H((IConvertible) value));
				}
			}

			public virtual void J(object key, double val) {
				mUnderLying.J(key, val);
				// Infinite and NaN values are stored but leave mMaxValue unchanged.
				if (!double.IsInfinity(val) && !double.IsNaN(val) && val > mMaxValue) {
					mMaxValue = val;
				}
			}

			public virtual object F(object key) {
				return O(key);
			}

			/// <summary>
			/// The cost depends on the current maximum, so reads give final costs only after all
			/// values are stored. NaN and infinite values cost 0, and other values cost mStartCoord
			/// plus their distance below the maximum, never less than mStartCoord.
			/// </summary>
			public virtual double O(object key) {
				double val = mUnderLying.O(key);
				if (double.IsNaN(val) || double.IsInfinity(val)) {
					return 0d;
				}
				return mStartCoord + Math.Max(mMaxValue - val, 0d);
			}

			/// <summary>
			/// R and U return the raw stored values, not costs.
			/// </summary>
			public virtual object R(object key) {
				return mUnderLying.F(key);
			}

			public virtual double U(object key) {
				return mUnderLying.O(key);
			}

			/// <summary>
			/// Integer and boolean access is not supported and always throws.
			/// </summary>
			public virtual void Q(object key, int value) {
				throw new NotSupportedException();
			}

			public virtual void Z(object key, bool value) {
				throw new NotSupportedException();
			}

			public virtual int W(object key) {
				throw new NotSupportedException();
			}

			public virtual bool K(object key) {
				throw new NotSupportedException();
			}
		}
	}
}
