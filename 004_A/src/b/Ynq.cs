using zaldaNia.jalsaTro.Algorithms;

namespace b
{
	/// <summary>
	/// This class implements the internal representation of a planar embedding. It holds
	/// information about the first incoming and outgoing edge of each node as well as
	/// about the direction of the graph's edges.
	/// </summary>
	internal sealed class Ynq : YOn
	{
		public sealed class FcF
		{
			/// <summary>
			/// Sets the first incoming edge of the node.
			/// </summary>
			internal void l(Yh edge)
			{
				this.firstIncoming = edge;
			}

			/// <summary>
			/// Sets the first outgoing edge of the node.
			/// </summary>
			internal void Y(Yh edge)
			{
				this.firstOutgoing = edge;
			}

			/// <summary>
			/// Returns the first incoming edge of the node.
			/// </summary>
			internal Yh l()
			{
				return this.firstIncoming;
			}

			/// <summary>
			/// Returns the first outgoing edge of the node.
			/// </summary>
			internal Yh e()
			{
				return this.firstOutgoing;
			}

			private Yh firstIncoming;

			private Yh firstOutgoing;
		}

		private sealed class DirectionProvider : bR
		{
			public DirectionProvider(Ynq embedding)
			{
				this.embedding = embedding;
			}

			public override int T(object c)
			{
				return this.embedding.a((Yh)c);
			}

			private readonly Ynq embedding;
		}

		protected Rb nodeInfos;

		protected Yz directions;

		protected YOq planarInformation;

		protected Graph graph;

		/// <summary>
		/// Initializes this instance to the specified planar graph.
		/// </summary>
		public Ynq(Graph graph)
		{
			// planarInformation stays null until a(YOq) is called; sR, sP, bR, PE(RL, RL) and t
			// dereference it, so registration must come first.
			this.planarInformation = null;
			this.graph = null;
			this.graph = graph;
			// Node infos and directions live in graph-owned maps, so Y() must hand both back to
			// the graph when this instance is no longer used.
			this.nodeInfos = graph.fY();
			this.directions = graph.fx();
		}

		/// <summary>
		/// Registers the planar information with this instance.
		/// </summary>
		public void a(YOq info)
		{
			this.planarInformation = info;
			// Registration is two-way: the planar information is given this instance as well, so
			// both sides refer to each other.
			info.b(this);
		}

		/// <summary>
		/// Disposes this instance and releases all memory occupied by it.
		/// </summary>
		public void Y()
		{
			// After these two calls the maps are gone, and any further getter or setter on this
			// instance would use released maps.
			this.graph.kv(this.nodeInfos);
			this.graph.kX(this.directions);
		}

		/// <summary>
		/// Sets the first incoming edge of a node. 
		/// </summary>
		public void PE(RL node, Yh edge)
		{
			this.GetNodeInfo(node).l(edge);
		}

		/// <summary>
		/// Sets the first outgoing edge of a node. 
		/// </summary>
		public void Y(RL node, Yh edge)
		{
			this.GetNodeInfo(node).Y(edge);
		}

		/// <summary>
		/// Returns the first incoming edge of the node. 
		/// </summary>
		public Yh a(RL node)
		{
			return this.GetNodeInfo(node).l();
		}

		/// <summary>
		/// Returns the first outgoing edge of the node. 
		/// </summary>
		public Yh Y(RL node)
		{
			return this.GetNodeInfo(node).e();
		}

		/// <summary>
		/// Returns the direction of the edge. 
		/// </summary>
		public int a(Yh edge)
		{
			return this.directions.T(edge);
		}

		/// <summary>
		/// Sets the direction of the edge. 
		/// </summary>
		public void PE(Yh edge, int direction)
		{
			this.directions.T(edge, direction);
		}

		/// <summary>
		/// Replaces the specified edge by the given edges. They get the direction of the edge, and
		/// they take over its role as first incoming or outgoing edge at its end nodes.
		/// </summary>
		public void sR(Yh c, Yh[] d)
		{
			RL source = c.R;
			RL target = c.e;
			int direction = this.directions.T(c);
			// Every edge has a reverse twin, and the pair always carries opposite directions: 1
			// pairs with 2, and 0 stays 0.
			int oppositeDirection = Ynq.OppositeDirection(direction);
			for (int index = 0; index < d.Length; index++)
			{
				this.directions.T(d[index], direction);
				// The reverse of each new edge is set as well, so the invariant holds for every
				// piece and not only for the forward chain.
				this.directions.T(this.planarInformation.u(d[index]), oppositeDirection);
			}
			Yh reverse = this.planarInformation.u(c);
			// The forward chain starts at the source with d[0]; at the target the role goes to the
			// reverse of the last piece. For three pieces that is the reverse of d[2].
			Yh first = d[0];
			Yh lastReverse = this.planarInformation.u(d[d.Length - 1]);
			if (c == this.a(source))
			{
				this.PE(source, first);
			}
			if (c == this.Y(source))
			{
				this.Y(source, first);
			}
			// c may have no reverse; then there is no twin at the target whose role could pass on.
			if (reverse != null)
			{
				if (reverse == this.a(target))
				{
					this.PE(target, lastReverse);
				}
				if (reverse == this.Y(target))
				{
					this.Y(target, lastReverse);
				}
			}
		}

		/// <summary>
		/// Replaces the specified chain of edges by the given edge. It takes over their roles as
		/// first incoming or outgoing edge and gets the direction of the first of them.
		/// </summary>
		public void sP(Yh[] c, Yh d)
		{
			// d stands for the chain c. Roles at first's start node move to d, and roles at the
			// far end, held by the last part's reverse, move to d's reverse.
			Yh reverse = this.planarInformation.u(d);
			Yh first = c[0];
			Yh secondReverse = this.planarInformation.u(c[c.Length - 1]);
			if (this.Y(first.R) == first)
			{
				this.Y(first.R, d);
			}
			if (this.a(first.R) == first)
			{
				this.PE(first.R, d);
			}
			if (this.Y(secondReverse.R) == secondReverse)
			{
				this.Y(secondReverse.R, reverse);
			}
			if (this.a(secondReverse.R) == secondReverse)
			{
				this.PE(secondReverse.R, reverse);
			}
			this.directions.T(d, this.directions.T(first));
			// The reverse takes the opposite of d's new direction, which keeps the twin invariant.
			this.directions.T(reverse, Ynq.OppositeDirection(this.directions.T(d)));
		}

		/// <summary>
		/// Gives the reverse edge of the specified edge the opposite direction. 
		/// </summary>
		public void bR(Yh c, YfR[] d, YfR[] f)
		{
			int direction = this.directions.T(c);
			this.directions.T(this.planarInformation.u(c), Ynq.OppositeDirection(direction));
		}

		/// <summary>
		/// Intentionally empty; no embedding data has to change for this event.
		/// </summary>
		public void bP(Yh c, YfR[] d, YfR[] f)
		{
		}

		/// <summary>
		/// Returns a provider that yields the direction of each edge. 
		/// </summary>
		public Yx e()
		{
			return new Ynq.DirectionProvider(this);
		}

		/// <summary>
		/// Checks if this instance represents an st-orientation of its graph. 
		/// </summary>
		public bool H()
		{
			// A source counts only direction-2 edges in its list and a sink only direction-1
			// edges; edges with direction 0 are ignored. The graph qualifies only with exactly one
			// of each.
			int nodesWithOnlyDirectionTwo = 0;
			int nodesWithOnlyDirectionOne = 0;
			for (RR nodes = this.graph.fu(); nodes.h; nodes.G())
			{
				int directionOneCount = 0;
				int directionTwoCount = 0;
				for (Rq edges = nodes.d.yI(); edges.h; edges.G())
				{
					int direction = this.a(edges.S);
					if (direction == 1)
					{
						directionOneCount++;
					}
					else if (direction == 2)
					{
						directionTwoCount++;
					}
				}
				if (directionOneCount == 0 && directionTwoCount > 0)
				{
					nodesWithOnlyDirectionTwo++;
				}
				else if (directionOneCount > 0 && directionTwoCount == 0)
				{
					nodesWithOnlyDirectionOne++;
				}
			}
			return nodesWithOnlyDirectionTwo == 1 && nodesWithOnlyDirectionOne == 1;
		}

		/// <summary>
		/// Determines the first incoming and first outgoing edge of each node other than the two specified nodes. 
		/// </summary>
		public void PE(RL firstExcluded, RL secondExcluded)
		{
			Graph planarGraph = this.planarInformation.k();
			for (RR nodes = planarGraph.fu(); nodes.h; nodes.G())
			{
				RL node = nodes.d;
				if (UW.YS.l<object, object>(firstExcluded, node, 810, '͐') || UW.YS.l<object, object>(secondExcluded, node, 113, '\u000b'))
				{
					continue;
				}
				Rq edges = node.yI();
				// Edges with direction 0 are skipped first, so the first directed edge in the
				// node's list decides which direction is looked for next.
				while (edges.h && this.directions.T(edges.S) == 0)
				{
					edges.yU();
				}
				int firstDirection = this.directions.T(edges.S);
				int otherDirection = firstDirection == 2 ? 1 : 2;
				// First the node's list is scanned for the first edge of the other direction;
				// then, from there, for the next edge of the first direction. Direction 2 sets
				// first incoming, every other value sets first outgoing.
				while (edges.h && this.directions.T(edges.S) != otherDirection)
				{
					edges.yU();
				}
				if (this.directions.T(edges.S) == 2)
				{
					this.PE(node, edges.S);
				}
				else
				{
					this.Y(node, edges.S);
				}
				while (edges.h && this.directions.T(edges.S) != firstDirection)
				{
					edges.yU();
				}
				if (this.directions.T(edges.S) == 2)
				{
					this.PE(node, edges.S);
				}
				else
				{
					this.Y(node, edges.S);
				}
			}
		}

		/// <summary>
		/// Returns a string representation for this instance. 
		/// </summary>
		public string t()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("\n");
			RR nodes = this.planarInformation.k().fu();
			while (nodes.h)
			{
				RL node = nodes.d;
				stringBuilder.Append(string.Concat(new object[]
				{
					"Node: ",
					node,
					" First Incoming: ",
					this.a(node),
					" First Outgoing: ",
					this.Y(node),
					"\n"
				}));
				nodes.G();
			}
			return stringBuilder.ToString();
		}

		private static int OppositeDirection(int direction)
		{
			switch (direction)
			{
			case 0:
				return 0;
			case 1:
				return 2;
			case 2:
				return 1;
			}
			// -1 marks a direction outside 0 to 2.
			return -1;
		}

		protected Ynq.FcF GetNodeInfo(RL node)
		{
			// Node infos are created lazily, so a node that was never set returns an info whose
			// two edges are null.
			Ynq.FcF info = (Ynq.FcF)this.nodeInfos.j(node);
			if (info == null)
			{
				info = this.CreateNodeInfo();
				this.nodeInfos.j(node, info);
			}
			return info;
		}

		protected Ynq.FcF CreateNodeInfo()
		{
			return new Ynq.FcF();
		}
	}
}
