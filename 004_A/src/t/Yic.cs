/*
 * Runs a planar embedding in phases over the graph held by planarInfo. It records which edges
 * start with direction 0, embeds with YiJ, inserts the directed edges one at a time with YiR, and
 * then reroutes the undirected edges with YiD using a cost of 1 for marked edges and 10 for the
 * rest. Edge directions and each node's first-in and first-out edges live in the Yii augmentor,
 * which the phases read and rewrite, so G and ResetDirections recompute the node entries after
 * insertion. planarInfo must be set through e4 and the augmentor through hb before LU is called.
 * The time of each phase and the directed and undirected edge counts are kept for the getters.
 */
using System;

namespace T
{
	/// <summary>
	/// The actual algorithm.
	/// </summary>
	internal sealed class Yic : YiE
	{
		/// <summary>
		/// Must be set through e4 before LU, which throws when it is null; the augmentor is
		/// attached to it at the start of LU.
		/// </summary>
		private YGi planarInfo;
		/// <summary>
		/// Set through hb; LU uses it with no null check, and the constructor leaves it null.
		/// </summary>
		private Yii augmentor;
		private fY edgeMapE;
		private fY edgeMapB;
		private fY edgeMapD;
		private fY edgeMapC;
		private fA nodeMap;
		private fY edgeMapA;
		private bool randomization;
		private bool rerouting;
		private Ys timer;
		private int embeddingTime;
		private int insertionTime;
		private int reroutingTime;
		private int directedEdgeCount;
		/// <summary>
		/// -1 means no bound, and LogSettings reports it that way; the rerouter receives the value
		/// only when rerouting is on.
		/// </summary>
		private int rerouteIterations = -1;
		/// <summary>
		/// Passed to the embedder through YGm.a before embedding.
		/// </summary>
		private int routerParameter = 50;
		private int undirectedEdgeCount;
		/// <summary>
		/// While this is false, Check runs none of its tests.
		/// </summary>
		private bool checkConsistency;

		[System.Runtime.CompilerServices.SpecialName]
		public void e4(YGi value)
		{
			planarInfo = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			rerouting = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int m()
		{
			return rerouteIterations;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(int value)
		{
			rerouteIterations = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool i()
		{
			return randomization;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool value)
		{
			randomization = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int k()
		{
			return routerParameter;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			routerParameter = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void hb(Yii value)
		{
			augmentor = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(fY value)
		{
			edgeMapB = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(fA value)
		{
			nodeMap = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void e(fY value)
		{
			edgeMapE = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(fY value)
		{
			edgeMapC = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void d(fY value)
		{
			edgeMapD = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(fY value)
		{
			edgeMapA = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int e()
		{
			return embeddingTime;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int f()
		{
			return insertionTime;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int l()
		{
			return reroutingTime;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int d()
		{
			return directedEdgeCount;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int g()
		{
			return undirectedEdgeCount;
		}

		public void LU()
		{
			LogSettings();
			if (planarInfo == null)
			{
				throw new Exception("Forgot to set PlanarInformation!");
			}
			// Registers the augmentor as a listener of planarInfo, so it receives the edge
			// notifications handled in Yii.xJ.
			augmentor.a(planarInfo);
			// Holds marks for the edges the embedder inserted and for their F counterparts. G
			// later clears the directions of marked edges, the reroute costs read these marks, and
			// the map is released with WK at the end.
			fY markedEdges = planarInfo.k().xO();
			Yl directions = augmentor.e();
			Yih faceHandler = new Yih(planarInfo);
			faceHandler.Y();
			// These are the edges with direction 0 before any phase runs; only they are passed to
			// the optional second reroute.
			fB undirectedBefore = new fB();
			for (fp edges = planarInfo.k().xx(); edges.X; edges.v())
			{
				YZ edge = edges.k;
				if (augmentor.a(edge) == 0)
				{
					undirectedBefore.Add(edge);
				}
			}
			// When k().v is 0, only faceHandler.i() and planarInfo.d run before the return, so
			// every phase is skipped and the times and counts keep their zero defaults.
			if (planarInfo.k().v == 0)
			{
				faceHandler.i();
				planarInfo.d(((YYf)planarInfo).Q().hd());
				return;
			}
			// The remover receives the direction view and edgeMapB. Q runs before embedding, and s
			// and E run after the embedder's edges have been split by direction.
			Yis remover = new Yis(planarInfo.k(), directions, edgeMapB);
			remover.Q();
			// Each timed phase starts with timer.i() and ends by storing (int)timer.c().
			timer.i();
			YiO embedder = new YiJ();
			((YiJ)embedder).c(randomization);
			((YGm)embedder).a(routerParameter);
			embedder.d6(augmentor);
			embedder.d7(edgeMapB);
			embedder.eA(planarInfo);
			embeddingTime = (int)timer.c();
			Check(true, true);
			// Splits the embedder's g() edges by their current direction: direction 0 goes to
			// undirectedEdges for rerouting and any other value to directedEdges for insertion.
			// For example, edges with directions 0, 1 and 2 give one undirected edge and two
			// directed edges.
			fB undirectedEdges = new fB();
			fB directedEdges = new fB();
			for (fp edges = embedder.g().X(); edges.X; edges.v())
			{
				YZ edge = edges.k;
				if (directions.T(edge) == 0)
				{
					undirectedEdges.Add(edge);
				}
				else
				{
					directedEdges.Add(edge);
				}
			}
			remover.s(planarInfo, undirectedEdges, directedEdges);
			remover.E();
			YiB helper = new YiB(nodeMap, augmentor, edgeMapE);
			helper.Y(planarInfo);
			// Each inserted edge is marked together with its F counterpart, so both count as
			// marked in G, in the reroute costs and in the listener.
			fB insertedEdges = embedder.d2();
			for (fp edges = insertedEdges.X(); edges.X; edges.v())
			{
				markedEdges.N(edges.k, true);
				markedEdges.N(((YYf)planarInfo).F(edges.k), true);
			}
			// The listener stays registered through insertion and rerouting, up to the
			// planarInfo.a(listener) call at the end.
			YGs listener = new YiU(planarInfo, edgeMapB, edgeMapC, markedEdges, edgeMapE, edgeMapA);
			planarInfo.b(listener);
			fU endNode = embedder.d4();
			fU startNode = embedder.d3();
			timer.i();
			YiR inserter = new YiR(planarInfo, augmentor, startNode, endNode);
			inserter.a(edgeMapB);
			inserter.b(edgeMapD);
			// The count is taken before the loop. The loop takes edges out of directedEdges with
			// A() until T reports true, and the list itself is also passed to B on each step.
			directedEdgeCount = ((Yi)directedEdges).X;
			while (!directedEdges.T)
			{
				YZ edge = (YZ)directedEdges.A();
				inserter.B(edge, directedEdges, insertedEdges);
				Check(true, true);
			}
			// Insertion changes the edges around nodes, so the first-in and first-out entries are
			// recomputed and marked edges lose their direction before the faces are handled.
			G(augmentor, markedEdges, startNode, endNode);
			faceHandler.i();
			// Sets direction 0 on the embedder's d5() edges and on their paths, then rebuilds each
			// node's first edges.
			ResetDirections(embedder.d5());
			helper.F(planarInfo);
			YiD rerouter = new YiD(planarInfo);
			// Marked edges cost 1 and all other edges cost 10.
			fY costs = new Yic.bQI(markedEdges);
			rerouter.a(costs);
			rerouter.V(undirectedEdges);
			// Directions and the st property are not checked here, because G has set marked edges
			// to direction 0 and CheckDirections would throw on them.
			Check(false, false);
			undirectedEdgeCount = ((Yi)undirectedEdges).X;
			// insertionTime covers insertion, the recomputation of directions and first edges, and
			// the first reroute of undirectedEdges.
			insertionTime = (int)timer.c();
			timer.i();
			// The second reroute runs only when rerouting is enabled. It is bounded by
			// rerouteIterations and limited to edges that had no direction at the start;
			// reroutingTime is measured whether or not it runs.
			if (rerouting)
			{
				rerouter.V(rerouteIterations, undirectedBefore);
			}
			reroutingTime = (int)timer.c();
			planarInfo.G();
			// Runs after planarInfo.G(), so the inserted edges are handed back only after that
			// call.
			RestoreEdges(insertedEdges, markedEdges);
			planarInfo.k().WK(markedEdges);
			planarInfo.a(listener);
		}

		/// <summary>
		/// For every node except the two ends, recomputes the first-in and first-out edges from the
		/// node's edge order. It then moves first out and first in past marked edges and sets every
		/// marked edge's direction to 0. LU passes augmentor as target, so both halves act on the
		/// same object.
		/// </summary>
		public void G(Yii target, fY markedEdges, fU startNode, fU endNode)
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = planarInfo.k();
			fN nodes = graph.xG();
			while (nodes.X)
			{
				fU node = nodes.T;
				// Nodes for which either OJ.Q test, against startNode or against endNode, holds
				// skip this first pass.
				if (!OJ.Q<object, object>(startNode, node, 20, 44) && !OJ.Q<object, object>(endNode, node, 589, 629))
				{
					fp edges = node.V();
					// Skips leading edges with direction 0. The first directed edge fixes
					// firstDirection, and otherDirection is the other value: 2 gives 1, and
					// anything else gives 2.
					while (edges.X && target.a(edges.k) == 0)
					{
						edges.mW();
					}
					int firstDirection = target.a(edges.k);
					int otherDirection = firstDirection != 2 ? 2 : 1;
					// Example: edges with directions 0, 2, 1 in that order give firstDirection 2
					// and otherDirection 1. The 1-edge is stored as first out by h, and the search
					// that continues from there for a 2-edge sets first in through gC.
					while (edges.X && target.a(edges.k) != otherDirection)
					{
						edges.mW();
					}
					// A direction other than 2 sets first out and direction 2 sets first in; the
					// same rule is applied after the second search.
					if (target.a(edges.k) != 2)
					{
						target.h(node, edges.k);
					}
					else
					{
						target.gC(node, edges.k);
					}
					while (edges.X && target.a(edges.k) != firstDirection)
					{
						edges.mW();
					}
					if (target.a(edges.k) != 2)
					{
						target.h(node, edges.k);
					}
					else
					{
						target.gC(node, edges.k);
					}
				}
				// When first out is a marked edge, the entry is cleared and the cursor walks on
				// while directions stay 1, taking the first unmarked edge. Returning to the
				// starting edge, or reaching a different direction, leaves first out null.
				YZ firstOut = augmentor.X(node);
				if (firstOut != null)
				{
					augmentor.h(node, null);
					fp cursor = node.B(firstOut);
					while (augmentor.a(cursor.k) == 1)
					{
						if (!markedEdges.A(cursor.k))
						{
							augmentor.h(node, cursor.k);
							break;
						}
						cursor.mW();
						if (cursor.k == firstOut)
						{
							break;
						}
					}
				}
				// Same walk for first in, over edges with direction 2.
				YZ firstIn = augmentor.a(node);
				if (firstIn != null)
				{
					augmentor.gC(node, (YZ)null);
					fp cursor = node.B(firstIn);
					while (augmentor.a(cursor.k) == 2)
					{
						if (!markedEdges.A(cursor.k))
						{
							augmentor.gC(node, cursor.k);
							break;
						}
						cursor.mW();
						if (cursor.k == firstIn)
						{
							break;
						}
					}
				}
				nodes.v();
			}
			// This runs after the node walks so that those walks still see the marked edges'
			// directions of 1 and 2.
			for (fp allEdges = graph.xx(); allEdges.X; allEdges.v())
			{
				YZ edge = allEdges.k;
				if (markedEdges.A(edge))
				{
					augmentor.gC(edge, 0);
				}
			}
		}

		/// <summary>
		/// When edges.T holds this does nothing. Otherwise the inserted edges go to planarInfo.a
		/// and every mark is cleared before LU releases the map.
		/// </summary>
		private void RestoreEdges(fB edges, fY marks)
		{
			if (!edges.T)
			{
				planarInfo.a(edges);
				fp allEdges = planarInfo.k().xx();
				while (allEdges.X)
				{
					marks.N(allEdges.k, false);
					allEdges.v();
				}
				planarInfo.G();
			}
		}

		/// <summary>
		/// Sets direction 0 on each given edge, on every edge planarInfo.eq yields for it and on
		/// their F counterparts. Then, for each node, it goes around the edge order from the old
		/// first in to find an edge with direction 2, and from the old first out to find one with
		/// direction 1, testing the old edge itself first.
		/// </summary>
		private void ResetDirections(fp edges)
		{
			while (edges.X)
			{
				YZ edge = edges.k;
				augmentor.gC(edge, 0);
				for (fp path = planarInfo.eq(edge); path.X; path.v())
				{
					augmentor.gC(path.k, 0);
					augmentor.gC(((YYf)planarInfo).F(path.k), 0);
				}
				edges.v();
			}
			fN nodes = planarInfo.k().xG();
			while (nodes.X)
			{
				fU node = nodes.T;
				YZ firstIn = augmentor.a(node);
				YZ newFirstIn = null;
				if (firstIn != null)
				{
					fp cursor = node.B(firstIn);
					do
					{
						if (augmentor.a(cursor.k) == 2)
						{
							newFirstIn = cursor.k;
						}
						cursor.mW();
					}
					while (cursor.k != firstIn && newFirstIn == null);
				}
				// The entry becomes null when no edge qualifies after a full circle or when the
				// node had no first in. Example: if the old first in now has direction 0, the next
				// edge 1 and the one after it 2, that third edge becomes first in.
				augmentor.gC(node, newFirstIn);
				YZ firstOut = augmentor.X(node);
				YZ newFirstOut = null;
				if (firstOut != null)
				{
					fp cursor = node.B(firstOut);
					do
					{
						if (augmentor.a(cursor.k) == 1)
						{
							newFirstOut = cursor.k;
						}
						cursor.mW();
					}
					while (cursor.k != firstOut && newFirstOut == null);
				}
				augmentor.h(node, newFirstOut);
				nodes.v();
			}
		}

		public void LN()
		{
			planarInfo.P();
			planarInfo.Jm();
		}

		/// <summary>
		/// Throws at the first failed test, in this order: planarity, outer face, edge directions,
		/// then the single-source, single-sink test in M.
		/// </summary>
		protected void Check(bool checkDirections, bool checkAugmentor)
		{
			if (checkConsistency)
			{
				if (!planarInfo.p())
				{
					throw new Exception("Not Planar!");
				}
				if (!planarInfo.j())
				{
					throw new Exception("Outer Face not set !");
				}
				if (checkDirections)
				{
					CheckDirections();
				}
				if (checkAugmentor && !augmentor.M())
				{
					throw new Exception("Not an st graph !");
				}
			}
		}

		protected void CheckDirections()
		{
			fp edges = planarInfo.k().xx();
			while (edges.X)
			{
				YZ edge = edges.k;
				if (augmentor.a(edge) == 0)
				{
					throw new Exception(YfE.g<object, object, object>("Edge has no direction (", edge, ") !", 314, 287));
				}
				edges.v();
			}
		}

		private void LogSettings()
		{
			fO.a(this, 0, "***************************************");
			fO.a(this, 0, "********   PLANAR EMBEDDING    ********");
			fO.a(this, 0, "***************************************");
			fO.a(this, 3, "\nSETTINGS:");
			fO.a(this, 3, Di.b<object, object>("  edge rerouting enabled    : ", (object)rerouting, '\u015B', 331));
			if (rerouteIterations == -1)
			{
				fO.a(this, 3, "  no reroute iterations bound");
			}
			else
			{
				fO.a(this, 3, Di.b<object, object>("  reroute iterations        : ", (object)rerouteIterations, '\u011D', 269));
			}
			fO.a(this, 3, "  allow randomization       : " + randomization + "\n");
		}

		private void LogEdgeDirections()
		{
			fO.k(0, "*** SHOWING EDGE DIRECTIONS ***");
			fp edges = planarInfo.k().xx();
			while (edges.X)
			{
				object[] parts = new object[4] { " Edge: ", edges.k, " direction: ", augmentor.a(edges.k) };
				fO.k(0, OJ.m(parts, 162, 154));
				edges.v();
			}
		}

		/// <summary>
		/// Prints the faces and the outer face, then each node's edges with its first in and first
		/// out from the augmentor, and finally every edge's direction.
		/// </summary>
		protected void LogDebugInformation()
		{
			fO.k(0, "\n******************* DEBUG INFORMATION *******************");
			fO.k(0, "SHOWING FACES");
			Yxc faces = ((YYf)planarInfo).Q();
			while (faces.X)
			{
				fO.k(0, Di.b<object, object>("  Face: ", faces.hd(), '\u0251', 577));
				faces.v();
			}
			fO.k(0, Di.b<object, object>("  outer face: ", planarInfo.s(), '\u010F', 287));
			fN nodes = planarInfo.k().xG();
			fO.k(0, "\nSHOWING CIRCULAR EDGE ORDER / FIRST IN AND FIRST OUT");
			while (nodes.X)
			{
				fU node = nodes.T;
				fO.k(0, Di.b<object, object>("  currentNode: ", node, '\t', 25));
				for (fp edges = node.V(); edges.X; edges.v())
				{
					fO.k(0, Di.b<object, object>("    outedge: ", edges.k, '\u02B5', 677));
				}
				fO.k(0, Di.b<object, object>("  first in : ", augmentor.a(node), '\u0102', 274));
				fO.k(0, Di.b<object, object>("  first out: ", augmentor.X(node), '\u010A', 282));
				nodes.v();
			}
			fO.k(0, "EDGE DIRECTIONS");
			LogEdgeDirections();
			fO.k(0, "**********************************************************");
		}

		/// <summary>
		/// The timer is the only object created here; all maps and helpers come from setters.
		/// </summary>
		public Yic()
		{
			augmentor = null;
			edgeMapE = null;
			edgeMapB = null;
			edgeMapD = null;
			edgeMapC = null;
			nodeMap = null;
			edgeMapA = null;
			timer = new Ys();
		}
		/// <summary>
		/// Rerouting cost read through T for each edge: 1 for an edge marked in the given map, 10
		/// otherwise.
		/// </summary>
		internal sealed class bQI : UB
		{
			private fY markedEdges;

			public override int T(object edge)
			{
				return markedEdges.A(edge) ? 1 : 10;
			}
			public bQI(fY edges) { markedEdges = edges; }
		}
	}
}
