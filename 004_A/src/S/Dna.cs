/*
 * Embeds a planar graph through one entry point, wh. It orients the graph with an st-orientation
 * run, inserts the edges that come out of it with a direction, routes the edges still without one,
 * and can reroute afterwards. Throughout, the DnC store holds each edge's direction and each
 * node's first incoming and outgoing edge, and every step reads and rewrites it. A temporary mark
 * map flags hidden edges and their reverses. Those marks decide which edges count toward first
 * entries and how expensive routing is. Timings and edge counts are filled in during the run and
 * read back through the getters.
 */
namespace S {
	using System;
	using zaldaNia.jalsaTro.Algorithms;


	/// <summary>
	/// Creates a planar embedding of a given planar graph. The embedding is calculated
	/// using an st-orientation of the graph; removed edges are inserted again and
	/// can optionally be rerouted.
	/// </summary>
	internal sealed class Dna : DnI {
		private DuC planarInformation;
		private DnC edgeDirections;
		private eL faces;
		private eL reversedEdges;
		private eL oppositeEdges;
		private eL splitEdges;
		private eX layers;
		private eL directionAdvice;
		private bool randomize;
		private bool reroute;
		/// <summary>
		/// Stopwatch restarted with U before each phase; c is read once the phase ends to fill the
		/// three time fields.
		/// </summary>
		private DG timer;
		private int orientationTime;
		private int insertionTime;
		private int reroutingTime;
		/// <summary>
		/// Number of edges queued for insertion, counted before the insertion loop empties the
		/// queue.
		/// </summary>
		private int insertedEdgeCount;
		/// <summary>
		/// Number of edges left in the routing list after the router's Q call.
		/// </summary>
		private int remainingEdgeCount;
		private bool checkConsistency;

		/// <summary>
		/// Inputs must be set before wh. Only planarInformation is checked there; edgeDirections
		/// and the maps are used without a null test.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void e4(DuC value) {
			this.planarInformation = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value) {
			this.reroute = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int m() {
			return this.rerouteIterations;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(int value) {
			this.rerouteIterations = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool i() {
			return this.randomize;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool value) {
			this.randomize = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int k() {
			return this.orientationParameter;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value) {
			this.orientationParameter = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void hb(DnC value) {
			this.edgeDirections = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(eL value) {
			this.reversedEdges = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(eX value) {
			this.layers = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void e(eL value) {
			this.faces = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void c(eL value) {
			this.splitEdges = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void d(eL value) {
			this.oppositeEdges = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(eL value) {
			this.directionAdvice = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int e() {
			return this.orientationTime;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int f() {
			return this.insertionTime;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int l() {
			return this.reroutingTime;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int d() {
			return this.insertedEdgeCount;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int g() {
			return this.remainingEdgeCount;
		}

		/// <summary>
		/// Order matters. The direction store is attached to the planar information first, so it
		/// sees the later changes. The marks are then set on hidden edges before the listener and
		/// inserter run. The marks are cleared and their map released only after routing.
		/// </summary>
		public void wh() {
			PrintSettings();
			if(planarInformation == null)
				throw new System.Exception("Forgot to set PlanarInformation!");

			edgeDirections.a(planarInformation);
			eL marks = planarInformation.k().pb();
			Db directions = edgeDirections.e();
			Dnz faceHandler = new Dnz(planarInformation);
			faceHandler.Q();

			// Collected before orientation, so only edges without a direction at the start are
			// offered to rerouting.
			eM undirectedEdges = new eM();
			eD edges = planarInformation.k().pj();
			while(edges.L) {
				Dz edge = edges.h;
				if(edgeDirections.a(edge) == 0)
					undirectedEdges.Add(edge);
				((Df) edges).h();
			}

			// Degenerate case: when M is zero, the face handler is finished, d receives the first
			// entry from K(), and the orientation, insertion and routing steps are all skipped.
			if(planarInformation.k().M == 0) {
				faceHandler.n();
				planarInformation.d(planarInformation.K().hd());
				return;
			}

			DXL edgeDirector = new DXL(planarInformation.k(), directions, reversedEdges);
			edgeDirector.F();

			timer.U();
			Dnb stAlgorithm = new DXK();
			((DXK) stAlgorithm).c(randomize);
			((DjR) (DXK) stAlgorithm).a(orientationParameter);
			stAlgorithm.d6(edgeDirections);
			stAlgorithm.d7(reversedEdges);
			stAlgorithm.yk(planarInformation);
			orientationTime = (int) timer.c();
			CheckState(true, true);

			// Edges the st run returns with direction 0 are routed; the others are inserted with
			// their direction.
			eM edgesToRoute = new eM();
			eM edgesToInsert = new eM();
			eD stEdges = stAlgorithm.g().c();
			while(stEdges.L) {
				Dz edge = stEdges.h;
				if(directions.m(edge) == 0)
					edgesToRoute.Add(edge);
				else
					edgesToInsert.Add(edge);
				((Df) stEdges).h();
			}

			edgeDirector.U(planarInformation, edgesToRoute, edgesToInsert);
			edgeDirector.E();
			DnT layering = new DnT(layers, edgeDirections, faces);
			layering.P(planarInformation);
			eM hiddenEdges = stAlgorithm.d2();
			eD hidden = hiddenEdges.c();
			// Both an edge and its reverse are marked, so first-entry recomputation and routing
			// costs treat the pair alike.
			while(hidden.L) {
				marks.C(hidden.h, true);
				marks.C(((DLq) planarInformation).H(hidden.h), true);
				((Df) hidden).h();
			}

			DjL listener = new Dnv(planarInformation, reversedEdges, splitEdges, marks, faces, directionAdvice);
			planarInformation.b(listener);
			eP left = stAlgorithm.d4();
			eP right = stAlgorithm.d3();
			timer.U();
			DXD inserter = new DXD(planarInformation, edgeDirections, right, left);
			inserter.a(reversedEdges);
			inserter.b(oppositeEdges);
			// The count is taken before the loop because J removes an edge from the queue on each
			// pass.
			insertedEdgeCount = ((DX) edgesToInsert).c;
			while(!edgesToInsert.E) {
				Dz edge = (Dz) ((DX) edgesToInsert).J();
				inserter.F(edge, edgesToInsert, hiddenEdges);
				CheckState(true, true);
			}

			// First entries are rebuilt after insertion and exclude the nodes returned by d3 and
			// d4.
			L(edgeDirections, marks, right, left);
			faceHandler.n();
			ResetDirections(stAlgorithm.d5());
			layering.K(planarInformation);
			DXe router = new DXe(planarInformation);
			eL costs = new MarkedEdgeCosts(marks);
			router.a(costs);
			router.Q(edgesToRoute);
			CheckState(false, false);
			remainingEdgeCount = ((DX) edgesToRoute).c;
			// This span starts at the restart before insertion, so it covers both insertion and
			// the initial routing.
			insertionTime = (int) timer.c();
			timer.U();
			if(reroute)
				router.r(rerouteIterations, undirectedEdges);

			reroutingTime = (int) timer.c();
			planarInformation.g();
			ClearMarks(hiddenEdges, marks);
			planarInformation.k().DQ(marks);
			planarInformation.a(listener);
		}

		/// <summary>
		/// Recomputes first entries in two passes. The first pass skips direction-0 edges and takes
		/// the direction of the first directed edge. It then advances to the first edge of the
		/// other direction and afterwards back to the first direction. Each edge reached is stored
		/// as first-in if its direction is 2, else as first-out. Example: directions around a node
		/// [2,1,1,2,2] give first-out at the second edge and first-in at the fourth. The second
		/// pass replaces each first entry with the earliest unmarked edge in its run. Last, every
		/// marked edge loses its direction.
		/// </summary>
		public void L(DnC directions, eL marks, eP excludedFirst, eP excludedSecond) {
			zaldaNia.jalsaTro.Algorithms.Graph embeddedGraph = planarInformation.k();
			eR nodes = embeddedGraph.pL();
			while(nodes.L) {
				eP node = nodes.A;
				if(!Dnv.e<object, object>(excludedFirst, node, 657, 'ʗ') && !Dnv.e<object, object>(excludedSecond, node, 561, 'ȷ')) {
					eD edges = node.I();
					while(edges.L && directions.a(edges.h) == 0)
						edges.Ob();

					int firstDirection = directions.a(edges.h);
					int otherDirection;
					if(firstDirection == 2)
						otherDirection = 1;
					else
						otherDirection = 2;

					while(edges.L && directions.a(edges.h) != otherDirection)
						edges.Ob();
					if(directions.a(edges.h) == 2)
						directions.dT(nodes.A, edges.h);
					else
						directions.E(nodes.A, edges.h);

					while(edges.L && directions.a(edges.h) != firstDirection)
						edges.Ob();
					if(directions.a(edges.h) == 2)
						directions.dT(nodes.A, edges.h);
					else
						directions.E(nodes.A, edges.h);
				}

				// Walks circularly from the old first-out while edges stay outgoing. The entry
				// stays null if every outgoing edge in that run is marked.
				Dz firstOut = edgeDirections.J(node);
				if(firstOut != null) {
					edgeDirections.E(node, null);
					eD outEdges = node.H(firstOut);
					while(true) {
						Dz edge = outEdges.h;
						if(edgeDirections.a(edge) != 1)
							break;
						if(!marks.q(edge)) {
							edgeDirections.E(node, edge);
							break;
						}
						outEdges.Ob();
						if(outEdges.h == firstOut)
							break;
					}
				}

				// Same walk for incoming edges, which have direction 2.
				Dz firstIn = edgeDirections.a(node);
				if(firstIn != null) {
					edgeDirections.dT(node, (Dz) null);
					eD inEdges = node.H(firstIn);
					while(true) {
						Dz edge = inEdges.h;
						if(edgeDirections.a(edge) != 2)
							break;
						if(!marks.q(edge)) {
							edgeDirections.dT(node, edge);
							break;
						}
						inEdges.Ob();
						if(inEdges.h == firstIn)
							break;
					}
				}
				nodes.h();
			}

			eD allEdges = embeddedGraph.pj();
			while(allEdges.L) {
				Dz edge = allEdges.h;
				if(marks.q(edge))
					edgeDirections.dT(edge, 0);
				((Df) allEdges).h();
			}
		}

		/// <summary>
		/// Nothing happens when there are no hidden edges. Otherwise the edges are passed to a, all
		/// marks are reset to false, and g is called.
		/// </summary>
		private void ClearMarks(eM edges, eL marks) {
			if(!edges.E) {
				planarInformation.a(edges);
				eD allEdges = planarInformation.k().pj();
				while(allEdges.L) {
					marks.C(allEdges.h, false);
					((Df) allEdges).h();
				}
				planarInformation.g();
			}
		}

		/// <summary>
		/// Clears the direction of each given edge and of every edge yT yields for it, together
		/// with its reverse. A node whose first-in or first-out lost its direction is then moved to
		/// the next edge of the right direction, found by one circular turn. If no such edge
		/// exists, the entry becomes null.
		/// </summary>
		private void ResetDirections(eD edges) {
			while(edges.L) {
				Dz edge = edges.h;
				edgeDirections.dT(edge, 0);
				eD related = planarInformation.yT(edge);
				while(related.L) {
					edgeDirections.dT(related.h, 0);
					edgeDirections.dT(((DLq) planarInformation).H(related.h), 0);
					((Df) related).h();
				}
				((Df) edges).h();
			}

			eR nodes = planarInformation.k().pL();
			while(nodes.L) {
				eP node = nodes.A;
				Dz firstIn = edgeDirections.a(node);
				Dz newFirstIn = null;
				if(firstIn != null) {
					eD inEdges = node.H(firstIn);
					// The do-while tests the old entry itself first, so an entry that kept
					// direction 2 stays unchanged.
					do {
						Dz edge = inEdges.h;
						if(edgeDirections.a(edge) == 2)
							newFirstIn = edge;
						inEdges.Ob();
					} while(inEdges.h != firstIn && newFirstIn == null);
				}
				edgeDirections.dT(node, newFirstIn);

				Dz firstOut = edgeDirections.J(node);
				Dz newFirstOut = null;
				if(firstOut != null) {
					eD outEdges = node.H(firstOut);
					do {
						Dz edge = outEdges.h;
						if(edgeDirections.a(edge) == 1)
							newFirstOut = edge;
						outEdges.Ob();
					} while(outEdges.h != firstOut && newFirstOut == null);
				}
				edgeDirections.E(node, newFirstOut);
				nodes.h();
			}
		}

		public void wC() {
			planarInformation.E();
			planarInformation.eO();
		}

		/// <summary>
		/// Does nothing unless checkConsistency is set. Planarity and the outer face are checked
		/// first, then edge directions if requested. The st check requires exactly one node whose
		/// edges are all direction 2 and exactly one whose edges are all direction 1.
		/// </summary>
		protected void CheckState(bool checkDirections, bool checkStGraph) {
			if(checkConsistency) {
				if(planarInformation.p() == false)
					throw new System.Exception("Not Planar!");
				if(planarInformation.j() == false)
					throw new System.Exception("Outer Face not set !");
				if(checkDirections) 
					CheckDirections();
				
				if(checkStGraph == true)
					if(edgeDirections.L() == false)
						throw new System.Exception("Not an st graph !");
			}
		}

		/// <summary>
		/// Throws on the first edge found with direction 0.
		/// </summary>
		protected void CheckDirections() {
			eD edges = planarInformation.k().pj();
			while(edges.L) {
				Dz edge = edges.h;
				if(edgeDirections.a(edge) == 0) 
					throw new System.Exception(DLP.NXB.c<object, object, object>("Edge has no direction (", edge, ") !", 240, 255));
				((Df) edges).h();
			}
		}

		private void PrintSettings() {
			eH.E(this, 0, "***************************************");
			eH.E(this, 0, "********   PLANAR EMBEDDING    ********");
			eH.E(this, 0, "***************************************");
			eH.E(this, 3, "\nSETTINGS:");
			eH.E(this, 3, XR.I<object, object>("  edge rerouting enabled    : ", reroute, 616, 554));
			// A value of -1, which is the constructor default, is reported as no bound.
			if(rerouteIterations == -1) 
				eH.E(this, 3, "  no reroute iterations bound");
			else
				eH.E(this, 3, XR.I<object, object>("  reroute iterations        : ", rerouteIterations, 645, 711));
			eH.E(this, 3, "  allow randomization       : " + randomize + "\n");
		}

		private void PrintEdgeDirections() {
			eH.a(0, "*** SHOWING EDGE DIRECTIONS ***");
			eD edges = planarInformation.k().pj();
			while(edges.L) {
				eH.a(0, DLP.NXB.n(new object[] { " Edge: ", edges.h, " direction: ", edgeDirections.a(edges.h) }, 943, 928));
				((Df) edges).h();
			}
		}

		// debugInfo methods

		protected void PrintDebugInformation() {
			eH.a(0, "\n******************* DEBUG INFORMATION *******************");
			eH.a(0, "SHOWING FACES");
			DRa faceCursor = planarInformation.K();
			while(faceCursor.L) {
				eH.a(0, XR.I<object, object>("  Face: ", faceCursor.hd(), 356, 294));
				faceCursor.h();
			}
			eH.a(0, XR.I<object, object>("  outer face: ", planarInformation.s(), 30, 92));
			eR nodes = planarInformation.k().pL();
			eH.a(0, "\nSHOWING CIRCULAR EDGE ORDER / FIRST IN AND FIRST OUT");
			while(nodes.L) {
				eP node = nodes.A;
				eH.a(0, XR.I<object, object>("  currentNode: ", node, 966, 900));
				eD edges = node.I();
				while(edges.L) {
					eH.a(0, XR.I<object, object>("    outedge: ", edges.h, 987, 921));
					((Df) edges).h();
				}
				eH.a(0, XR.I<object, object>("  first in : ", edgeDirections.a(node), 969, 907));
				eH.a(0, XR.I<object, object>("  first out: ", edgeDirections.J(node), 446, 508));
				nodes.h();
			}
			eH.a(0, "EDGE DIRECTIONS");
			PrintEdgeDirections();
			eH.a(0, "**********************************************************");
		}

		private int rerouteIterations;
		private int orientationParameter;

		public Dna() {
			edgeDirections = null;
			faces = null;
			reversedEdges = null;
			oppositeEdges = null;
			splitEdges = null;
			layers = null;
			this.directionAdvice = null;
			timer = new DG();
			rerouteIterations = -1;
			// Default passed to the st-orientation algorithm through its a setter.
			orientationParameter = 50;
		}

		/// <summary>
		/// Routing costs: crossing a marked edge costs 1 and any other edge costs 10, so routes run
		/// along hidden edges where possible.
		/// </summary>
		internal sealed class MarkedEdgeCosts : MI {
			private eL marks;

			public MarkedEdgeCosts(eL marks) {
				this.marks = marks;
			}

			public override int m(object edge) {
				if(marks.q(edge) == true)
					return 1;
				else
					return 10;
			}
		}
	}
}
