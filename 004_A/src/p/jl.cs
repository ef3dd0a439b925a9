/*
 * Assigns a port to each edge end at each node by building a per-node flow network. Each edge end
 * gets one unit from a source and sends it either to a candidate port node or, at cost 100000,
 * straight to the sink, and XV.l solves it over the capacity and cost maps. GetPortCost prices
 * each choice from side agreement, group membership and the g property. Chosen ports become side
 * constraints and, for strong ports with F set, fixed points on the edge; the list per node goes
 * into bfv, or null when any end fell back. The remaining members map sides by the orientation e,
 * reorder edges, and sort edges and ports.
 */
using System.Collections;
namespace p {
	public partial class jl : jP {
		/// <summary>
		/// The four properties expose bfw, W, F and bfu, which the constructor sets to true, 1, 10
		/// and 100; g multiplies the side penalty in GetPortCost.
		/// </summary>
		public virtual bool U {
			get {return bfw;}
			set {bfw = value;}
		}
		public virtual double g {
			get {return W;}
			set {W = value;}
		}
		public virtual double i {
			get {return F;}
			set {F = value;}
		}
		public virtual double x {
			get {return bfu;}
			set {bfu = value;}
		}
		/// <summary>
		/// A marked edge gets penalty 3 instead of 5 in GetPortCost when its port lacks an allowed
		/// side.
		/// </summary>
		static bool IsEdgeMarked(GZ edge, nM edgeInfos) {
			return edgeInfos.qd(edge).k;
		}
		/// <summary>
		/// True when both ends map to the same V in edgeInfos, which switches GetPortCost to its
		/// sameGroup branch.
		/// </summary>
		static bool EndsShareGroup(GZ edge, nM edgeInfos) {
			return edgeInfos.qU(edge.X).V == edgeInfos.qU(edge.s).V;
		}
		/// <summary>
		/// Orientations 0 and 2 test uM.B or uM.J, orientations 1 and 3 test uM.N or uM.l, and any
		/// other value gives false.
		/// </summary>
		bool HasSideConstraint(un port) {
			sbyte orientation = (sbyte)e;
			if(orientation == 2 || orientation == 0) {
				return port.t(uM.B) || port.t(uM.J);
			}
			if(orientation == 1 || orientation == 3) {
				return port.t(uM.N) || port.t(uM.l);
			}
			return false;
		}
		/// <summary>
		/// Tests the port against the opposite end's mask: a source end uses GetSideMask(false), a
		/// target end GetSideMask(true).
		/// </summary>
		bool LacksAllowedSide(bool atSource, un port) {
			return !port.t((uM)GetSideMask(!atSource));
		}
		/// <summary>
		/// Within each orientation the two ends get different single flags: 0 gives 2 at the source
		/// and 1 at the target, 2 swaps these, 1 gives 4 and 8, and 3 swaps those; unlisted values
		/// act as 0.
		/// </summary>
		static int GetSideFlag(sbyte orientation, bool atSource) {
			if(atSource) {
				switch(orientation) {
					case 1:
						return 4;
					case 2:
						return 1;
					case 3:
						return 8;
					default:
						return 2;
				}
			}
			switch(orientation) {
				case 1:
					return 8;
				case 2:
					return 2;
				case 3:
					return 4;
				default:
					return 1;
			}
		}
		bool HasSide(bool atSource, un port) {
			return port.t((uM)GetSideFlag((sbyte)e, atSource));
		}
		/// <summary>
		/// The fallback arc leads to the sink, which has no port info, so it is skipped; with no
		/// ports at all the result is true.
		/// </summary>
		static bool AllSameSide(Wc edgeNode, Gt portInfos) {
			un first = null;
			for(WG ec = edgeNode.wk();((GA)ec).e;ec.V()) {
				un port = (un)portInfos.g(ec.e.s);
				if(port != null) {
					if(first != null && first.N != port.N) {
						return false;
					}
					first = port;
				}
			}
			return true;
		}
		/// <summary>
		/// Stops as soon as a second port overlapping sideMask in P(e) is added; zero or one match
		/// gives false.
		/// </summary>
		bool HasSeveralMatching(Wc edgeNode, Gt portInfos, int sideMask) {
			uu matching = new uQ(8);
			for(WG ec = edgeNode.wk();((GA)ec).e;ec.V()) {
				un port = (un)portInfos.g(ec.e.s);
				if(port != null) {
					if((sideMask & (int)port.P(e)) != 0) {
						matching.Add(port);
					}
					if(matching.w > 1) {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// True only for the single values 4, 8, 1 and 2, never for combined ones.
		/// </summary>
		static bool IsSingleSide(un port) {
			int side = (int)port.N;
			return side == 4 || side == 8 || side == 1 || side == 2;
		}
		/// <summary>
		/// Example: a port without F, not same-group, lacking an allowed side, unmarked, g at 1
		/// costs 0 + 5 + 6 = 11; if it has its end's own side it costs 0, else 1. Same-group ends
		/// add 2 or 4, checked in that order.
		/// </summary>
		double GetPortCost(un port, bool atSource, bool marked, bool sameGroup,
			bool flagged) {
			double cost = port.F ? 0.5 : 0d;
			if(sameGroup) {
				if(HasSide(!flagged, port)) {
					return cost + 2d;
				}
				if(HasSide(flagged, port)) {
					return cost + 4d;
				}
				return cost;
			}
			if(LacksAllowedSide(atSource, port)) {
				int penalty = marked ? 3 : 5;
				return cost + penalty + 6d * g;
			}
			return HasSide(atSource, port) ? cost : cost + 1d;
		}
		/// <summary>
		/// Arcs: source to one node per edge end (capacity 1, cost 0); that node to the sink as
		/// fallback (capacity 1, cost 100000); to each candidate port node (capacity 1); port node
		/// to sink (candidate.d for node-level ports, int.MaxValue for per-edge ones).
		/// </summary>
		void AssignPorts(Wc node, WO graph, nM edgeInfos, Rs constraints) {
			zaldaNia.jalsaTro.Algorithms.Graph network = new zaldaNia.jalsaTro.Algorithms.Graph();
			Wc source = network.L();
			Wc sink = network.L();
			WV capacities = ud.Q();
			WV costs = ud.Q();
			WQ portInfos = ud.R();
			Gt candidateProvider = graph.lm(uX.t);
			// When this stays empty, only edges with their own candidates enter the network.
			WW fixedPortNodes = new WW();
			if(candidateProvider != null && candidateProvider.g(node) != null) {
				uX candidates = (uX)candidateProvider.g(node);
				WA candidateIterator = candidates.A;
				while(candidateIterator.d) {
					uX.KP candidate = (uX.KP)candidateIterator.m();
					Wc portNode = network.L();
					portInfos.V(portNode, candidate.N);
					fixedPortNodes.Add(portNode);
					GZ portEdge = network.v(portNode, sink);
					capacities.J(portEdge, candidate.d);
					costs.N(portEdge, GsV.l(1000d, 6d * (1d + candidate.N.I), 123, 20));
				}
			}
			WV edgeNodes = ud.Q();
			for(WG ec = node.R();((GA)ec).e;ec.V()) {
				GZ edge = ec.e;
				RX edgeInfo = edgeInfos.qd(edge);
				bool marked = IsEdgeMarked(edge, edgeInfos);
				bool atSource = Gsy.jTf.G<object, object>(edge.X, node, 228, 151);
				bool sameGroup = EndsShareGroup(edge, edgeInfos);
				bool flagged = edgeInfos.qd(edge).l;
				WP edgeCandidates = atSource ? edgeInfo.J : edgeInfo.K;
				// A null or empty candidate list counts as none; J serves the end where atSource
				// holds, K the other.
				bool hasCandidates = edgeCandidates != null && !edgeCandidates.M;
				if(fixedPortNodes.M && !hasCandidates) {
					continue;
				}
				Wc edgeNode = network.L();
				edgeNodes.V(edge, edgeNode);
				GZ sourceEdge = network.v(source, edgeNode);
				capacities.J(sourceEdge, 1);
				costs.N(sourceEdge, 0d);
				GZ fallbackEdge = network.v(edgeNode, sink);
				capacities.J(fallbackEdge, 1);
				costs.N(fallbackEdge, 100000d);
				// Rebuilt for every edge, so only duplicate candidates within one edge share a
				// port node, matched through ConstraintKey.
				Wt portNodes = new uV();
				if(hasCandidates) {
					WA candidateIterator = edgeCandidates.l();
					while(candidateIterator.d) {
						un candidate = (un)candidateIterator.m();
						Wc portNode = (Wc)portNodes.lf(ConstraintKey.Create(candidate));
						if(portNode == null) {
							portNode = network.L();
							portNodes.S(ConstraintKey.Create(candidate), portNode);
							portInfos.V(portNode, candidate);
							GZ portEdge = network.v(portNode, sink);
							capacities.J(portEdge, int.MaxValue);
							double portCost = GsV.l(1000d, 6d * (1d + candidate.I), 561, 606);
							costs.N(portEdge, portCost);
						}
						GZ choiceEdge = network.v(edgeNode, portNode);
						capacities.J(choiceEdge, 1);
						costs.N(choiceEdge, GsV.l(1000d, GetPortCost(candidate, atSource,
							marked, sameGroup, flagged), 366, 257));
					}
				}
				if(fixedPortNodes.M) {
					continue;
				}
				// An edge with its own candidates links only to node-level ports that also appear
				// in its list; one without candidates links to all of them.
				for(Wu pc = fixedPortNodes.s();pc.e;pc.V()) {
					Wc portNode = pc.h;
					un port = (un)portInfos.g(portNode);
					Wc duplicate = (Wc)portNodes.lf(ConstraintKey.Create(port));
					if(hasCandidates && duplicate == null) {
						continue;
					}
					GZ choiceEdge = network.v(edgeNode, portNode);
					capacities.J(choiceEdge, 1);
					costs.N(choiceEdge, GsV.l(1000d, GetPortCost(port, atSource, marked,
						sameGroup, flagged), 553, 582));
					if(duplicate != null && network.la(duplicate)) {
						network.c(duplicate);
					}
				}
			}
			WV flow = ud.Q();
			// XV.l computes the flow from source to sink under these maps and writes each arc's
			// amount into flow.
			XV.l(network, source, sink, capacities, costs, flow, null);
			bool complete = true;
			WP assigned = new WX();
			// Each edge node receives at most one unit, so the inner loop stops after the first
			// arc carrying flow.
			for(WG ec = node.R();((GA)ec).e;ec.V()) {
				GZ edge = ec.e;
				Wc edgeNode = (Wc)edgeNodes.g(edge);
				if(edgeNode == null) {
					continue;
				}
				bool atSource = Gsy.jTf.G<object, object>(edge.X, node, 803, 848);
				for(WG oc = edgeNode.wk();((GA)oc).e;oc.V()) {
					if(flow.U(oc.e) <= 0) {
						continue;
					}
					// A flowed arc costing 100000 or more, such as the fallback, means the end got
					// no port; complete is cleared but other edges are still processed.
					if(!(costs.T(oc.e) < 100000d)) {
						complete = false;
						break;
					}
					un port = (un)portInfos.g(oc.e.s);
					assigned.Add(port);
					// A constraint is written only when the chosen port lacks the allowed side,
					// has a single side shared by every port of this end, or is on a same-group
					// edge with a side constraint.
					if(LacksAllowedSide(atSource, port)
						|| IsSingleSide(port) && AllSameSide(edgeNode, (Gt)portInfos)
						|| EndsShareGroup(edge, edgeInfos) && HasSideConstraint(port)) {
						// Strong means F is set and no other port of this end overlaps its P(e)
						// side; only strong ports fix a point, via graph.d at the source and
						// graph.c at the target.
						bool strong = port.F && !HasSeveralMatching(edgeNode, (Gt)portInfos,
							(int)port.P(e));
						if(strong) {
							GQ point = new GQ(port.x(e, base.k), port.G(e, base.k));
							if(atSource) {
								graph.d(edge, point);
							}
							else {
								graph.c(edge, point);
							}
						}
						constraints.lq(edge, atSource, GetSharedConstraint(port, atSource,
							strong));
					}
					break;
				}
			}
			// bfv keeps the list only when every edge end got a real port.
			if(complete) {
				bfv.V(node, assigned);
			}
			else {
				bfv.V(node, null);
			}
		}
		/// <summary>
		/// bfv is replaced before the node loop, so results of an earlier run are dropped.
		/// </summary>
		public override void U(WO graph, nn layout, nM edgeInfos, Rs constraints) {
			bfv = ud.R();
			for(Wu nc = graph.Ug();nc.e;nc.V()) {
				AssignPorts(nc.h, graph, edgeInfos, constraints);
			}
		}
		/// <summary>
		/// Identity comparison against the eight shared instances from the static constructor, so
		/// an equal-valued constraint built elsewhere does not count; null gives false.
		/// </summary>
		internal static bool IsPredefined(Qh constraint) {
			if(constraint == null) {
				return false;
			}
			return ReferenceEquals(constraint, v) || ReferenceEquals(constraint, bfq)
				|| ReferenceEquals(constraint, bfr) || ReferenceEquals(constraint, bfp)
				|| ReferenceEquals(constraint, bfs) || ReferenceEquals(constraint, J)
				|| ReferenceEquals(constraint, bft) || ReferenceEquals(constraint, E);
		}
		protected virtual Gt j(WO graph) {
			return graph.lm(uX.t);
		}
		/// <summary>
		/// Null when there is no provider or the node has no candidates.
		/// </summary>
		static uX.KU GetCandidateInfo(Gt provider, Wc node) {
			if(provider == null) {
				return null;
			}
			uX candidates = (uX)provider.g(node);
			if(candidates == null) {
				return null;
			}
			return candidates.Q();
		}
		/// <summary>
		/// Greedy pairwise pass: each admissible swap is kept only if B reports a lower cost than
		/// the best so far, otherwise undone, with one B call per tried swap.
		/// </summary>
		void ImproveEdgeOrder(Wc node, zaldaNia.jalsaTro.Algorithms.Graph graph,
			Wc[] neighbours, Wc[] targets, GZ[] firstEdges, GZ[] edges,
			Gt portProvider, int[] ranks, Gt firstProvider, Gt secondProvider,
			Gt thirdProvider) {
			double best = B(node, neighbours, targets, firstEdges, edges, portProvider,
				ranks, firstProvider, secondProvider, thirdProvider);
			for(int first = 0;first < neighbours.Length;first++) {
				Wc firstNode = neighbours[first];
				Wc firstOpposite = edges[first].c(firstNode);
				for(int second = first;second < neighbours.Length;second++) {
					Wc secondNode = neighbours[second];
					Wc secondOpposite = edges[second].c(secondNode);
					// When second equals first both opposites are the same, so the pair is
					// skipped; graph.p must hold for both cross pairings.
					if(ReferenceEquals(firstOpposite, secondOpposite)
						|| !graph.p(firstOpposite, secondNode)
						|| !graph.p(secondOpposite, firstNode)) {
						continue;
					}
					GZ swap = edges[first];
					edges[first] = edges[second];
					edges[second] = swap;
					double cost = B(node, neighbours, targets, firstEdges, edges,
						portProvider, ranks, firstProvider, secondProvider, thirdProvider);
					if(cost < best) {
						best = cost;
						// Later pairs for this first index compare against the opposite of the
						// swapped-in edge.
						firstOpposite = secondOpposite;
					}
					else {
						// Undo: edges[first] now holds the old second edge and swap the old first.
						edges[second] = edges[first];
						edges[first] = swap;
					}
				}
			}
		}
		/// <summary>
		/// Orientation 0 keeps the side, 2 swaps 1 and 2, 1 sends 1, 2, 8, 4 to 8, 4, 2, 1, and 3
		/// or any other sends them to 4, 8, 1, 2; any other side gives 255.
		/// </summary>
		int ToOrientedSide(int side) {
			switch((sbyte)e) {
				case 0:
					return side;
				case 2:
					switch(side) {
						case 1:
							return 2;
						case 2:
							return 1;
						case 8:
							return 8;
						case 4:
							return 4;
						default:
							return 255;
					}
				case 1:
					switch(side) {
						case 1:
							return 8;
						case 2:
							return 4;
						case 8:
							return 2;
						case 4:
							return 1;
						default:
							return 255;
					}
				default:
					switch(side) {
						case 1:
							return 4;
						case 2:
							return 8;
						case 8:
							return 1;
						case 4:
							return 2;
						default:
							return 255;
					}
			}
		}
		/// <summary>
		/// Orientations other than 1, 2 and 3 use the orientation 0 mask.
		/// </summary>
		int GetSideMask(bool forSource) {
			if(forSource) {
				switch((sbyte)e) {
					case 1:
						return 235;
					case 2:
						return 238;
					case 3:
						return 231;
					default:
						return 237;
				}
			}
			switch((sbyte)e) {
				case 1:
					return 215;
				case 2:
					return 221;
				case 3:
					return 219;
				default:
					return 222;
			}
		}
		/// <summary>
		/// The arrays are read at the same index, so originalEdges must be at least as long as
		/// edges; the port comes from the original edge's X end.
		/// </summary>
		void ApplyConstraints(Wc node, GZ[] edges, GZ[] originalEdges,
			Gt portProvider, WO graph, Rs constraints) {
			for(int index = 0;index < edges.Length;index++) {
				GZ edge = edges[index];
				object info = portProvider.g(originalEdges[index].X);
				un port = info is uX.KP ? ((uX.KP)info).N : (un)info;
				ApplyConstraint(graph, edge, port, Gsy.jTf.G<object, object>(edge.X,
					node, 994, 913), constraints);
			}
		}
		void ApplyConstraint(WO graph, GZ edge, un port, bool atSource,
			Rs constraints) {
			// Ports without F are skipped when N equals the opposite end's mask exactly or is
			// uM.P.
			if(IsFixedToSide(port, GetSideMask(!atSource))) {
				return;
			}
			if(!port.F && port.N == uM.P) {
				return;
			}
			constraints.lq(edge, atSource, CreateConstraint(port, atSource));
			if(port.F) {
				GQ point = new GQ(port.x(e, base.k), port.G(e, base.k));
				if(atSource) {
					graph.d(edge, point);
				}
				else {
					graph.c(edge, point);
				}
			}
		}
		/// <summary>
		/// Example at a source end: P values 16 and 255 map to 2 and 32 to 1, so P(e) 16 gives
		/// rotation 2 and Qj.G; at a target end 16 and 255 map to 1, giving rotation 0.
		/// </summary>
		Qh CreateConstraint(un port, bool atSource) {
			int rotation = atSource ? GetRotation(1, 2, 1, 8, 4, 2, port)
				: GetRotation(1, 1, 2, 8, 4, 1, port);
			switch(rotation) {
				case 1:
					return Qh.L(Qj.y, port.F);
				case 2:
					return Qh.L(Qj.G, port.F);
				case 3:
					return Qh.L(Qj.q, port.F);
				default:
					return Qh.L(Qj.s, port.F);
			}
		}
		/// <summary>
		/// Rotations 0, 1, 2, 3 select the shared instances with Qj values 1, 4, 2, 8; strong picks
		/// the one built with true.
		/// </summary>
		Qh GetSharedConstraint(un port, bool atSource, bool strong) {
			int rotation = atSource ? GetRotation(1, 2, 1, 8, 4, 2, port)
				: GetRotation(1, 1, 2, 8, 4, 1, port);
			switch(rotation) {
				case 1:
					return strong ? bft : E;
				case 2:
					return strong ? bfr : bfp;
				case 3:
					return strong ? bfs : J;
				default:
					return strong ? v : bfq;
			}
		}
		static bool IsFixedToSide(un port, int side) {
			return !port.F && (int)port.N == side;
		}
		/// <summary>
		/// Sides 4, 2, 8 have indices 1, 2, 3, and any other value 0; the result is the port index
		/// minus the reference index, wrapped to 0..3. Example: reference mapped to 8 (3) and port
		/// at 4 (1) gives 1 + 4 - 3 = 2.
		/// </summary>
		internal int GetRotation(int reference, int mapped16, int mapped32,
			int mapped128, int mapped64, int mappedAny, un port) {
			int portSide = (int)port.P(e);
			// P values other than 16, 32, 64, 128 and 255 pass through unchanged.
			switch(portSide) {
				case 16:
					portSide = mapped16;
					break;
				case 32:
					portSide = mapped32;
					break;
				case 64:
					portSide = mapped64;
					break;
				case 128:
					portSide = mapped128;
					break;
				case 255:
					portSide = mappedAny;
					break;
			}
			int portIndex;
			switch(portSide) {
				case 4:
					portIndex = 1;
					break;
				case 2:
					portIndex = 2;
					break;
				case 8:
					portIndex = 3;
					break;
				default:
					portIndex = 0;
					break;
			}
			int referenceSide;
			switch(reference) {
				case 16:
					referenceSide = mapped16;
					break;
				case 32:
					referenceSide = mapped32;
					break;
				case 64:
					referenceSide = mapped64;
					break;
				case 128:
					referenceSide = mapped128;
					break;
				case 255:
					referenceSide = mappedAny;
					break;
				default:
					referenceSide = reference;
					break;
			}
			int referenceIndex;
			switch(referenceSide) {
				case 4:
					referenceIndex = 1;
					break;
				case 2:
					referenceIndex = 2;
					break;
				case 8:
					referenceIndex = 3;
					break;
				default:
					referenceIndex = 0;
					break;
			}
			if(portIndex < referenceIndex) {
				portIndex += 4;
			}
			return portIndex - referenceIndex;
		}
		public jl() {
			F = 10d;
			W = 1d;
			bfu = 100d;
			bfw = true;
		}
		/// <summary>
		/// Builds Qj values 2, 1, 8 and 4, each once with false and once with true.
		/// </summary>
		static jl() {
			bfp = new Qh((Qj)2, false);
			bfq = new Qh((Qj)1, false);
			J = new Qh((Qj)8, false);
			E = new Qh((Qj)4, false);
			bfr = new Qh((Qj)2, true);
			v = new Qh((Qj)1, true);
			bfs = new Qh((Qj)8, true);
			bft = new Qh((Qj)4, true);
		}
		/// <summary>
		/// A new key is made for every lookup, so map hits depend on Equals and GetHashCode: keys
		/// match when the helper values agree and both wrap the same port object.
		/// </summary>
		internal sealed class ConstraintKey {
			private readonly un port;
			private ConstraintKey(un port) {
				this.port = port;
			}
			public override bool Equals(object other) {
				if(ReferenceEquals(this, other)) {
					return true;
				}
				if(other == null) {
					return false;
				}
				if((object)GQt.N<object>(this, 663, 680) != (object)GkQ.X<object>(other, ')', 98)) {
					return false;
				}
				return ReferenceEquals(port, ((ConstraintKey)other).port);
			}
			public override int GetHashCode() {
				return Gku.o<object>(port, 193, 'ý');
			}
			internal static ConstraintKey Create(un port) {
				return new ConstraintKey(port);
			}
		}
		/// <summary>
		/// Edges whose constraint at node is predefined sort first; all others compare equal.
		/// </summary>
		private sealed class EdgeConstraintComparer : IComparer {
			private readonly Wc node;
			private readonly nM edgeInfos;
			internal EdgeConstraintComparer(Wc node, nM edgeInfos) {
				this.node = node;
				this.edgeInfos = edgeInfos;
			}
			public int Compare(object a, object b) {
				GZ firstEdge = (GZ)a;
				RX firstInfo = edgeInfos.qd(firstEdge);
				Qh firstConstraint = Gsy.jTf.G<object, object>(firstEdge.X, node, 369, 258)
					? firstInfo.T : firstInfo.X;
				bool firstPredefined = jl.IsPredefined(firstConstraint);
				GZ secondEdge = (GZ)b;
				RX secondInfo = edgeInfos.qd(secondEdge);
				Qh secondConstraint = Gsy.jTf.G<object, object>(secondEdge.X, node, 278, 357)
					? secondInfo.T : secondInfo.X;
				bool secondPredefined = jl.IsPredefined(secondConstraint);
				if(firstPredefined == secondPredefined) {
					return 0;
				}
				return firstPredefined ? -1 : 1;
			}
		}
		/// <summary>
		/// With F set on both: rotation 0 orders by x ascending, 1 by G ascending, 3 by G
		/// descending, others by x descending, all read for the owner's e and k; a port with F
		/// precedes one without.
		/// </summary>
		internal class PortComparer : IComparer {
			private readonly jl owner;
			private readonly int rotation;
			internal PortComparer(jl owner, int rotation) {
				this.owner = owner;
				this.rotation = rotation;
			}
			public virtual int Compare(object a, object b) {
				return ComparePorts((un)a, (un)b, rotation);
			}
			internal virtual int ComparePorts(un first, un second, int rotation) {
				if(ReferenceEquals(first, second)) {
					return 0;
				}
				if(first.F && second.F) {
					switch(rotation) {
						case 0:
							return GR.V(first.x(owner.e, owner.k), second.x(owner.e, owner.k));
						case 1:
							return GR.V(first.G(owner.e, owner.k), second.G(owner.e, owner.k));
						case 3:
							return GR.V(second.G(owner.e, owner.k), first.G(owner.e, owner.k));
						default:
							return GR.V(second.x(owner.e, owner.k), first.x(owner.e, owner.k));
					}
				}
				if(first.F) {
					return -1;
				}
				return second.F ? 1 : 0;
			}
		}
		/// <summary>
		/// Ports are first ordered by GR.F on their GetRotation(1, 2, 1, 4, 8, 2, port) result;
		/// equal rotations fall back to ComparePorts with that rotation.
		/// </summary>
		internal sealed class NodeConstraintComparer : PortComparer {
			private readonly jl layouter;
			private readonly Gt portProvider;
			internal NodeConstraintComparer(jl layouter, Gt portProvider) : base(layouter, 0) {
				this.layouter = layouter;
				this.portProvider = portProvider;
			}
			/// <summary>
			/// The provider may hold a uX.KP, whose N is used, or the port itself.
			/// </summary>
			private un GetPort(Wc node) {
				object info = portProvider.g(node);
				if(info is uX.KP) {
					return ((uX.KP)info).N;
				}
				return (un)info;
			}
			public override int Compare(object a, object b) {
				un first = GetPort((Wc)a);
				un second = GetPort((Wc)b);
				if(ReferenceEquals(first, second)) {
					return 0;
				}
				int firstRotation = layouter.GetRotation(1, 2, 1, 4, 8, 2, first);
				int secondRotation = layouter.GetRotation(1, 2, 1, 4, 8, 2, second);
				if(firstRotation == secondRotation) {
					return ComparePorts(first, second, firstRotation);
				}
				return GR.F(firstRotation, secondRotation);
			}
		}
	}
	/// <summary>
	/// Gd subclass with only a public parameterless constructor.
	/// </summary>
	internal sealed class SimpleGd : Gd {
		public SimpleGd() {
		}
	}
}
