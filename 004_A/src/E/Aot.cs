/*
 * Runs an embedding pipeline on the graph held by a planar-information object, driven by per-edge
 * direction codes kept in an Aop. Rv requires the planar information to be set. It attaches the
 * Aop, splits and embeds, routes each directed edge, then fixes first incoming and outgoing edges
 * and reroutes undirected edges by cost. Finally it restores removed edges and detaches its
 * listener. Settings take effect only if set before Rv; timings and edge counts can be read
 * afterwards. Optional checks throw when the result is not planar, has no outer face, has an
 * undirected edge or is not an st graph.
 */
using System;
namespace E
{
	internal sealed class Aot : Aoz
	{
		public Aot()
		{
			this.timer = new Ap();
		}
		public void e4(AFp info)
		{
			this.planarInfo = info;
		}
		public void a(bool enabled)
		{
			this.rerouting = enabled;
		}
		public int m()
		{
			return this.rerouteIterations;
		}
		public void b(int iterations)
		{
			this.rerouteIterations = iterations;
		}
		public bool i()
		{
			return this.randomization;
		}
		public void b(bool allowed)
		{
			this.randomization = allowed;
		}
		public int k()
		{
			return this.iterationBound;
		}
		public void a(int bound)
		{
			this.iterationBound = bound;
		}
		public void hb(Aop directions)
		{
			this.directions = directions;
		}
		public void b(Yj map)
		{
			this.primaryEdgeMap = map;
		}
		public void a(Yv map)
		{
			this.nodeMap = map;
		}
		public void e(Yj map)
		{
			this.sharedEdgeMap = map;
		}
		public void c(Yj map)
		{
			this.auxiliaryEdgeMap = map;
		}
		public void d(Yj map)
		{
			this.routingEdgeMap = map;
		}
		public void a(Yj map)
		{
			this.extraEdgeMap = map;
		}
		public int e()
		{
			return this.embeddingTime;
		}
		public int f()
		{
			return this.routingTime;
		}
		public int l()
		{
			return this.reroutingTime;
		}
		public int d()
		{
			return this.directedEdgeCount;
		}
		public int g()
		{
			return this.undirectedEdgeCount;
		}
		public void Rv()
		{
			// Settings are logged before the null check, so they appear even when Rv then throws.
			this.LogSettings();
			if (this.planarInfo == null)
			{
				throw new Exception("Forgot to set PlanarInformation!");
			}
			this.directions.a(this.planarInfo);
			Yj markedEdges = this.planarInfo.k().SU();
			Ax directionProvider = this.directions.e();
			AIA initializer = new AIA(this.planarInfo);
			initializer.l();
			// Edges coded 0 before any processing are kept, and the optional rerouting at the end
			// works only on them.
			YW originalUndirectedEdges = new YW();
			Yo edges = this.planarInfo.k().SS();
			while (edges.r)
			{
				Az edge = edges.l;
				if (this.directions.a(edge) == 0)
				{
					originalUndirectedEdges.Add(edge);
				}
				edges.v();
			}
			// When the graph's n is 0, Rv calls the initializer's j, passes planarInfo.d the hd
			// value from P, and returns, skipping all later phases.
			if (this.planarInfo.k().n == 0)
			{
				initializer.j();
				this.planarInfo.d(((Acd)this.planarInfo).P().hd());
				return;
			}
			AIY splitter = new AIY(this.planarInfo.k(), directionProvider, this.primaryEdgeMap);
			splitter.X();
			this.timer.m();
			AIF embedder = new AIF();
			embedder.c(this.randomization);
			((Ann)embedder).a(this.iterationBound);
			embedder.d6(this.directions);
			embedder.d7(this.primaryEdgeMap);
			embedder.xL(this.planarInfo);
			// embeddingTime holds the timer.c() value read right after the embedder has run.
			this.embeddingTime = (int)this.timer.c();
			this.CheckEmbedding(true, true);
			YW undirectedEdges = new YW();
			YW pendingEdges = new YW();
			// Embedded edges are sorted by their current code: code 0 goes to undirectedEdges and
			// all others to pendingEdges, which the router consumes below.
			Yo embeddedEdges = embedder.g().s();
			while (embeddedEdges.r)
			{
				Az edge = embeddedEdges.l;
				if (directionProvider.C(edge) == 0)
				{
					undirectedEdges.Add(edge);
				}
				else
				{
					pendingEdges.Add(edge);
				}
				embeddedEdges.v();
			}
			splitter.V(this.planarInfo, undirectedEdges, pendingEdges);
			splitter.B();
			Aox faceRestorer = new Aox(this.nodeMap, this.directions, this.sharedEdgeMap);
			faceRestorer.K(this.planarInfo);
			// Edges from d2 are marked together with their planarInfo.A counterparts. K later
			// gives marked edges code 0, and the rerouting costs give them 1.
			YW removedEdges = embedder.d2();
			Yo removed = removedEdges.s();
			while (removed.r)
			{
				markedEdges.q(removed.l, true);
				markedEdges.q(this.planarInfo.A(removed.l), true);
				removed.v();
			}
			// This listener stays registered until the last step of Rv.
			AnY listener = new AoL(this.planarInfo, this.primaryEdgeMap, this.auxiliaryEdgeMap, markedEdges, this.sharedEdgeMap, this.extraEdgeMap);
			this.planarInfo.b(listener);
			YG target = embedder.d4();
			YG source = embedder.d3();
			this.timer.m();
			AIj router = new AIj(this.planarInfo, this.directions, source, target);
			router.a(this.primaryEdgeMap);
			router.b(this.routingEdgeMap);
			// directedEdgeCount is the number of pending edges before routing. The loop then takes
			// one edge at a time with F until the list is empty, passing the list and the removed
			// edges to the router for each.
			this.directedEdgeCount = pendingEdges.m;
			while (!pendingEdges.O)
			{
				Az nextEdge = (Az)pendingEdges.F();
				router.U(nextEdge, pendingEdges, removedEdges);
				this.CheckEmbedding(true, true);
			}
			// K runs after all routing because it reads the final codes to set first edges, then
			// clears the codes of marked edges.
			this.K(this.directions, markedEdges, source, target);
			initializer.j();
			this.ResetDirections(embedder.d5());
			faceRestorer.U(this.planarInfo);
			AIh rerouter = new AIh(this.planarInfo);
			// Costs come from markedEdges, so they follow the marks set from d2 above.
			Yj costs = new Aot.EdgeCostProvider(markedEdges);
			rerouter.a(costs);
			rerouter.W(undirectedEdges);
			this.CheckEmbedding(false, false);
			this.undirectedEdgeCount = undirectedEdges.m;
			this.routingTime = (int)this.timer.c();
			this.timer.m();
			// routingTime covers everything from the router setup up to this point. Rerouting runs
			// only when enabled, and only on edges that were undirected at the start.
			if (this.rerouting)
			{
				rerouter.s(this.rerouteIterations, originalUndirectedEdges);
			}
			this.reroutingTime = (int)this.timer.c();
			((Acd)this.planarInfo).U();
			// RestoreEdges clears every mark before the markedEdges map is passed back to the
			// graph, and the listener is removed last.
			this.RestoreEdges(removedEdges, markedEdges);
			this.planarInfo.k().Sw(markedEdges);
			this.planarInfo.a(listener);
		}
		/// <summary>
		/// First recomputes first edges for every node except source and target, in the same way as
		/// Aop's two-node fT. Then, for every node, moves the first outgoing edge circularly onto
		/// the first unmarked edge coded 1. The search stops at an edge with another code or after
		/// a full turn, and leaves null if no edge qualifies. First incoming is handled the same
		/// way with code 2. Finally, every marked edge gets code 0.
		/// </summary>
		public void K(Aop edgeDirections, Yj markedEdges, YG source, YG target)
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = this.planarInfo.k();
			int firstDirection;
			int otherDirection;
			Yu nodes = graph.SK();
			while (nodes.r)
			{
				YG node = nodes.y;
				if (node != source && node != target)
				{
					Yo edges = node.OO();
					while (edges.r && edgeDirections.a(edges.l) == 0)
					{
						edges.Mk();
					}
					firstDirection = edgeDirections.a(edges.l);
					if (firstDirection == 2)
					{
						otherDirection = 1;
					}
					else
					{
						otherDirection = 2;
					}
					while (edges.r && edgeDirections.a(edges.l) != otherDirection)
					{
						edges.Mk();
					}
					if (edgeDirections.a(edges.l) == 2)
					{
						edgeDirections.fT(nodes.y, edges.l);
					}
					else
					{
						edgeDirections.P(nodes.y, edges.l);
					}
					while (edges.r && edgeDirections.a(edges.l) != firstDirection)
					{
						edges.Mk();
					}
					if (edgeDirections.a(edges.l) == 2)
					{
						edgeDirections.fT(nodes.y, edges.l);
					}
					else
					{
						edgeDirections.P(nodes.y, edges.l);
					}
				}
				Az firstOutgoing = this.directions.P(node);
				if (firstOutgoing != null)
				{
					this.directions.P(node, (Az)null);
					Yo cursor = node.X(firstOutgoing);
					while (true)
					{
						Az edge = cursor.l;
						if (this.directions.a(edge) != 1)
						{
							break;
						}
						if (!markedEdges.Z(edge))
						{
							this.directions.P(node, edge);
							break;
						}
						cursor.Mk();
						if (cursor.l == firstOutgoing)
						{
							break;
						}
					}
				}
				Az firstIncoming = this.directions.a(node);
				if (firstIncoming != null)
				{
					this.directions.fT(node, (Az)null);
					Yo cursor = node.X(firstIncoming);
					while (true)
					{
						Az edge = cursor.l;
						if (this.directions.a(edge) != 2)
						{
							break;
						}
						if (!markedEdges.Z(edge))
						{
							this.directions.fT(node, edge);
							break;
						}
						cursor.Mk();
						if (cursor.l == firstIncoming)
						{
							break;
						}
					}
				}
				nodes.v();
			}
			Yo allEdges = graph.SS();
			while (allEdges.r)
			{
				Az edge = allEdges.l;
				if (markedEdges.Z(edge))
				{
					this.directions.fT(edge, 0);
				}
				allEdges.v();
			}
		}
		/// <summary>
		/// Does nothing when no edges were removed. Otherwise it hands them to planarInfo.a, clears
		/// the mark on every edge and calls U on the planar information.
		/// </summary>
		private void RestoreEdges(YW removedEdges, Yj markedEdges)
		{
			if (!removedEdges.O)
			{
				this.planarInfo.a(removedEdges);
				Yo edges = this.planarInfo.k().SS();
				while (edges.r)
				{
					markedEdges.q(edges.l, false);
					edges.v();
				}
				((Acd)this.planarInfo).U();
			}
		}
		/// <summary>
		/// Clears the codes of every edge from d5, of each edge xT lists for it, and of their
		/// counterparts. Each node's first incoming then becomes the first edge coded 2 found
		/// circularly from the old one, or null after a fruitless full turn; first outgoing is
		/// rebuilt the same way with code 1. Example: edges e1, e2, e3 coded 0, 2, 2 with old first
		/// incoming e1 give e2.
		/// </summary>
		private void ResetDirections(Yo edges)
		{
			while (edges.r)
			{
				Az edge = edges.l;
				this.directions.fT(edge, 0);
				Yo related = this.planarInfo.xT(edge);
				while (related.r)
				{
					this.directions.fT(related.l, 0);
					this.directions.fT(this.planarInfo.A(related.l), 0);
					related.v();
				}
				edges.v();
			}
			Yu nodes = this.planarInfo.k().SK();
			while (nodes.r)
			{
				YG node = nodes.y;
				Az firstIncoming = this.directions.a(node);
				Az newFirstIncoming = null;
				if (firstIncoming != null)
				{
					Yo cursor = node.X(firstIncoming);
					do
					{
						Az candidate = cursor.l;
						if (this.directions.a(candidate) == 2)
						{
							newFirstIncoming = candidate;
						}
						cursor.Mk();
					}
					while (cursor.l != firstIncoming && newFirstIncoming == null);
				}
				this.directions.fT(node, newFirstIncoming);
				Az firstOutgoing = this.directions.P(node);
				Az newFirstOutgoing = null;
				if (firstOutgoing != null)
				{
					Yo cursor = node.X(firstOutgoing);
					do
					{
						Az candidate = cursor.l;
						if (this.directions.a(candidate) == 1)
						{
							newFirstOutgoing = candidate;
						}
						cursor.Mk();
					}
					while (cursor.l != firstOutgoing && newFirstOutgoing == null);
				}
				this.directions.P(node, newFirstOutgoing);
				nodes.v();
			}
		}
		public void Rq()
		{
			this.planarInfo.Q();
			this.planarInfo.gM();
		}
		/// <summary>
		/// Returns at once unless checksEnabled is true. Otherwise it checks planarity and the
		/// outer face, then optionally that no edge has code 0 and that there is exactly one source
		/// and one sink.
		/// </summary>
		protected void CheckEmbedding(bool checkDirections, bool checkStGraph)
		{
			if (!this.checksEnabled)
			{
				return;
			}
			if (!this.planarInfo.p())
			{
				throw new Exception("Not Planar!");
			}
			if (!this.planarInfo.j())
			{
				throw new Exception("Outer Face not set !");
			}
			if (checkDirections)
			{
				this.CheckEdgeDirections();
			}
			if (checkStGraph && !this.directions.B())
			{
				throw new Exception("Not an st graph !");
			}
		}
		protected void CheckEdgeDirections()
		{
			Yo edges = this.planarInfo.k().SS();
			while (edges.r)
			{
				Az edge = edges.l;
				if (this.directions.a(edge) == 0)
				{
					throw new Exception(String.Concat(new object[]
					{
						"Edge has no direction (",
						edge,
						") !"
					}));
				}
				edges.v();
			}
		}
		private void LogSettings()
		{
			Yt.C(this, 0, "***************************************");
			Yt.C(this, 0, "********   PLANAR EMBEDDING    ********");
			Yt.C(this, 0, "***************************************");
			Yt.C(this, 3, "\nSETTINGS:");
			Yt.C(this, 3, "  edge rerouting enabled    : " + this.rerouting);
			if (this.rerouteIterations == -1)
			{
				Yt.C(this, 3, "  no reroute iterations bound");
			}
			else
			{
				Yt.C(this, 3, "  reroute iterations        : " + this.rerouteIterations);
			}
			Yt.C(this, 3, "  allow randomization       : " + this.randomization + "\n");
		}
		private void LogEdgeDirections()
		{
			Yt.N(0, "*** SHOWING EDGE DIRECTIONS ***");
			Yo edges = this.planarInfo.k().SS();
			while (edges.r)
			{
				Yt.N(0, " Edge: " + edges.l + " direction: " + this.directions.a(edges.l));
				edges.v();
			}
		}
		protected void LogDebugInformation()
		{
			Yt.N(0, "\n******************* DEBUG INFORMATION *******************");
			Yt.N(0, "SHOWING FACES");
			Aht faces = ((Acd)this.planarInfo).P();
			while (faces.r)
			{
				Yt.N(0, "  Face: " + faces.hd());
				faces.v();
			}
			Yt.N(0, "  outer face: " + this.planarInfo.s());
			Yt.N(0, "\nSHOWING CIRCULAR EDGE ORDER / FIRST IN AND FIRST OUT");
			Yu nodes = this.planarInfo.k().SK();
			while (nodes.r)
			{
				YG node = nodes.y;
				Yt.N(0, "  currentNode: " + node);
				Yo edges = node.OO();
				while (edges.r)
				{
					Yt.N(0, "    outedge: " + edges.l);
					edges.v();
				}
				Yt.N(0, "  first in : " + this.directions.a(node));
				Yt.N(0, "  first out: " + this.directions.P(node));
				nodes.v();
			}
			Yt.N(0, "EDGE DIRECTIONS");
			this.LogEdgeDirections();
			Yt.N(0, "**********************************************************");
		}
		/// <summary>
		/// -1 reroute iterations is logged as no bound, and 50 is passed to the embedder as its
		/// iteration bound.
		/// </summary>
		private int rerouteIterations = -1;
		private int iterationBound = 50;
		private AFp planarInfo;
		private Aop directions;
		private Yj sharedEdgeMap;
		private Yj primaryEdgeMap;
		private Yj routingEdgeMap;
		private Yj auxiliaryEdgeMap;
		private Yv nodeMap;
		private Yj extraEdgeMap;
		private bool randomization;
		private bool rerouting;
		private Ap timer;
		private int embeddingTime;
		private int routingTime;
		private int reroutingTime;
		private int directedEdgeCount;
		private int undirectedEdgeCount;
		private bool checksEnabled;
		internal sealed class EdgeCostProvider : vu
		{
			public EdgeCostProvider(Yj markedEdges)
			{
				this.markedEdges = markedEdges;
			}
			/// <summary>
			/// A marked edge costs 1 and any other edge costs 10.
			/// </summary>
			public override int C(object edge)
			{
				if (this.markedEdges.Z(edge))
				{
					return 1;
				}
				return 10;
			}
			private Yj markedEdges;
		}
	}
}
