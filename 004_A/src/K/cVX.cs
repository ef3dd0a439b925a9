/*
 * Acts as a cyt listener registered with a cyX manager. It stores an integer direction (0, 1 or 2)
 * for each edge and, for each node, a first incoming and a first outgoing edge. Directions are set
 * through cE(Hd, int). cE(Hg, Hg) derives the per-node edges from those directions, and KX copies
 * a swapped direction onto the edge that manager.f returns.
 */
namespace k
{
	internal sealed partial class cVX:cyt
	{
		protected He nodeInfo;
		protected Hj edgeDirections;
		protected cyX manager;
		protected zaldaNia.jalsaTro.Algorithms.Graph graph;
		
		public cVX(zaldaNia.jalsaTro.Algorithms.Graph baseGraph)
		{
			graph = baseGraph;
			// Both maps are created from the graph passed in here, and O hands them back to that
			// same graph.
			nodeInfo = baseGraph.HK();
			edgeDirections = baseGraph.Hf();
		}
		
		/// <summary>
		/// Registers this object with the owner through b. KX reads manager, so the owner must be
		/// set before KX is called.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(cyX owner)
		{
			manager = owner;
			owner.b(this);
		}
		
		public void O()
		{
			graph.Uy(nodeInfo);
			graph.UU(edgeDirections);
		}
		
		public void cE(Hg node, Hd edge)
		{
			f(node).u(edge);
		}
		
		public void Y(Hg node, Hd edge)
		{
			f(node).m(edge);
		}
		
		public Hd a(Hg node)
		{
			return f(node).m();
		}
		
		public Hd H(Hg node)
		{
			return f(node).W();
		}
		
		public int a(Hd edge)
		{
			return edgeDirections.M(edge);
		}
		
		public void cE(Hd edge, int direction)
		{
			edgeDirections.q(edge, direction);
		}
		
		/// <summary>
		/// Example: an edge with direction 1 gives manager.f(edge) the direction 2. The point
		/// arrays are not used.
		/// </summary>
		public void KX(Hd edge, cli[] sourcePoints, cli[] targetPoints)
		{
			int direction = edgeDirections.M(edge);
			edgeDirections.q(manager.f(edge), SwapDirection(direction));
		}
		
		public void Kc(Hd edge, cli[] sourcePoints, cli[] targetPoints)
		{
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public HV e()
		{
			return new cVX.DAB(this);
		}
		
		/// <summary>
		/// Counts nodes whose directed edges are all 1 and nodes whose directed edges are all 2;
		/// edges with direction 0 are ignored. Returns true only when there is exactly one node of
		/// each kind. Example: nodes with (forward, backward) counts of (2,0), (1,1) and (0,3) give
		/// true.
		/// </summary>
		public bool p()
		{
			int onlyBackwardNodes = 0;
			int onlyForwardNodes = 0;
			HN nodes = graph.Hg();
			while (nodes.j)
			{
				int forwardCount = 0;
				int backwardCount = 0;
				Hg node = nodes.W;
				HK edges = node.p();
				while (edges.j)
				{
					int direction = a(edges.Q);
					if (direction == 1)
					{
						forwardCount++;
					}
					else if (direction == 2)
					{
						backwardCount++;
					}
					edges.G();
				}
				if (forwardCount == 0 && backwardCount > 0)
				{
					onlyBackwardNodes++;
				}
				else if (forwardCount > 0 && backwardCount == 0)
				{
					onlyForwardNodes++;
				}
				nodes.G();
			}
			return onlyBackwardNodes == 1 && onlyForwardNodes == 1;
		}
		
		/// <summary>
		/// Skips first and second as judged by Hi.G. For each other node it skips leading
		/// direction-0 edges and notes the direction of the first directed edge. It then moves to
		/// the next edge with the opposite direction, and after that to the next edge with the
		/// first direction again. Each edge found is stored as first incoming if its direction is 2
		/// and as first outgoing otherwise. Example: directions 0,1,1,2,1 record the fourth edge as
		/// incoming and the fifth as outgoing.
		/// </summary>
		public void cE(Hg first, Hg second)
		{
			zaldaNia.jalsaTro.Algorithms.Graph baseGraph = manager.k();
			HN nodes = baseGraph.Hg();
			while (nodes.j)
			{
				if (!Hi.G<object, object>(first, nodes.W, 'Ȳ', 601) && !Hi.G<object, object>(second, nodes.W, 'ā', 362))
				{
					HK edges = nodes.W.p();
					while (edges.j && edgeDirections.M(edges.Q) == 0)
					{
						edges.Nr();
					}
					int firstDirection = edgeDirections.M(edges.Q);
					int otherDirection = firstDirection == 2 ? 1 : 2;
					while (edges.j && edgeDirections.M(edges.Q) != otherDirection)
					{
						edges.Nr();
					}
					if (edgeDirections.M(edges.Q) == 2)
					{
						cE(nodes.W, edges.Q);
					}
					else
					{
						Y(nodes.W, edges.Q);
					}
					while (edges.j && edgeDirections.M(edges.Q) != firstDirection)
					{
						edges.Nr();
					}
					if (edgeDirections.M(edges.Q) == 2)
					{
						cE(nodes.W, edges.Q);
					}
					else
					{
						Y(nodes.W, edges.Q);
					}
				}
				nodes.G();
			}
		}
		
		/// <summary>
		/// Builds one line per node of the manager's graph, showing that node's recorded first
		/// incoming and first outgoing edges.
		/// </summary>
		public string n()
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder("\n");
			HN nodes = manager.k().Hg();
			while (nodes.j)
			{
				Hg node = nodes.W;
				object[] parts = new object[7];
				parts[0] = "Node: ";
				parts[1] = node;
				parts[2] = " First Incoming: ";
				parts[3] = a(node);
				parts[4] = " First Outgoing: ";
				parts[5] = H(node);
				parts[6] = "\n";
				Hg.FH.Fs.A<string, System.Text.StringBuilder>(text, NF.xH.n(parts, 812, '\u0335'), '˒', 'ʭ');
				nodes.G();
			}
			return text.ToString();
		}
		
		/// <summary>
		/// Swaps 1 and 2, keeps 0, and returns -1 for any other value.
		/// </summary>
		private static int SwapDirection(int direction)
		{
			switch (direction)
			{
				case 1:
					return 2;
				case 0:
					return 0;
				case 2:
					return 1;
				default:
					return -1;
			}
		}
		
		/// <summary>
		/// Creates and stores a DAs the first time a node is asked for, so the callers of f never
		/// receive null.
		/// </summary>
		protected cVX.DAs f(Hg node)
		{
			cVX.DAs info = (cVX.DAs) nodeInfo.F(node);
			if (info == null)
			{
				info = this.B();
				nodeInfo.D(node, info);
			}
			return info;
		}
		
		protected cVX.DAs B()
		{
			return new cVX.DAs();
		}
		
		private sealed class DAB:Xt
		{
			private readonly cVX owner;
			
			public DAB(cVX directions)
			{
				owner = directions;
			}
			
			/// <summary>
			/// Reads the edge's direction from edgeDirections at the moment of the call, through
			/// the Xt interface.
			/// </summary>
			public override int M(object edge)
			{
				return owner.a((Hd) edge);
			}
		}
		
		public sealed class DAs
		{
			private Hd firstIncoming;
			private Hd firstOutgoing;
			
			internal void u(Hd edge)
			{
				firstIncoming = edge;
			}
			
			internal void m(Hd edge)
			{
				firstOutgoing = edge;
			}
			
			internal Hd m()
			{
				return firstIncoming;
			}
			
			internal Hd W()
			{
				return firstOutgoing;
			}
		}
	}
}
