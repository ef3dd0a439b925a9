/*
 * Stores a direction for each edge (0 none, 1 and 2 the two senses) in an edge map, and a first
 * incoming and first outgoing edge for each node in a node map. Once a() has attached it to a KYu
 * as listener, the edge callbacks Xj, Xs and pY keep these directions and node slots in step with
 * splits and joins. t() releases both maps on the graph.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
	internal sealed class KXu : Kfp
	{
	    protected si nodeData;
	    protected sp directions;
	    protected KYu planarInfo;
	    protected zaldaNia.jalsaTro.Algorithms.Graph graph;

	    public KXu(zaldaNia.jalsaTro.Algorithms.Graph g)
		{
		    planarInfo = null;
            graph = null;
            // Both maps are created on this graph, so t() must be called on the same instance to
            // release them.
            graph = g;
			nodeData = g.Jh();
			directions = g.Jq();
		}

        [System.Runtime.CompilerServices.SpecialName]
		public void a(KYu b)
		{
		    planarInfo = b;
		    // Registers this store as a listener, so planarInfo must not be null.
		    b.b(this);
		}

		# region Kfp Members

		public void t()
		{
		    graph.OJ(nodeData);
		    graph.Of(directions);
		}
		public void ja(sH node, Kz edge)
		{
		    GetNodeData(node).J(edge);
		}
		public void S(sH node, Kz edge)
		{
		    GetNodeData(node).B(edge);
		}
		public Kz a(sH node)
		{
		    return GetNodeData(node).J();
		}
		public Kz L(sH node)
		{
		    return GetNodeData(node).c();
		}
		public int a(Kz edge)
		{
		    return directions.U(edge);
		}
		public void ja(Kz edge, int direction)
		{
		    directions.T(edge, direction);
		}
		/// <summary>
		/// Each new chain edge gets the joined edge's direction and its reverse the opposite.
		/// Example: direction 1 split into three edges gives 1 on each and 2 on each reverse.
		/// </summary>
		public void Xj(Kz edgeToJoin, Kz[] newEdges)
		{
		    sH source = edgeToJoin.F;
            sH target = edgeToJoin.j;
            int direction = directions.U(edgeToJoin);
            int targetDirection = Opposite(direction);
            for(int i = 0; i <  newEdges.Length; i++)
                {
                    directions.T(newEdges[i], direction);
                    directions.T(planarInfo.v(newEdges[i]), targetDirection);
                }

            Kz outgoing = planarInfo.v(edgeToJoin);
            Kz firstNew = newEdges[0];
            Kz lastNew = planarInfo.v(newEdges[newEdges.Length - 1]);
		    // Slots pointing at the old edge move to the first new edge at the source and to the
		    // reverse of the last new edge at the target.
		    if(edgeToJoin == a(source))
		    {
	            ja(source, firstNew);
		    }
		    if(edgeToJoin == L(source))
            {
                S(source, firstNew);
		    }
            if(outgoing != null)
            {
                if(outgoing == a(target))
                {
                    ja(target, lastNew);
                }
                if(outgoing == L(target))
                {
                    S(target, lastNew);
                }
            }
		}
	    /// <summary>
	    /// Undoes a split: slots on the chain's ends move back to the joining edge or its reverse,
	    /// which take the first chain edge's direction and its opposite.
	    /// </summary>
	    public void Xs(Kz[] newEdges, Kz joiningEdge)
	    {
	        Kz outgoing = planarInfo.v(joiningEdge);
	        Kz firstEdge = newEdges[0];
	        // The reverse of the last chain edge is the one the target's slots may point at.
	        Kz secondEdge = planarInfo.v(newEdges[newEdges.Length - 1]);
	        if(L(firstEdge.F) == firstEdge)
	        {
	            S(firstEdge.F, joiningEdge);
	        }
            if(a(firstEdge.F) == firstEdge)
            {
                ja(firstEdge.F, joiningEdge);
            }
            if(L(secondEdge.F) == secondEdge)
            {
                S(secondEdge.F, outgoing);
            }
            if(a(secondEdge.F) == secondEdge)
            {
                ja(secondEdge.F, outgoing);
            }
	        directions.T(joiningEdge, directions.U(firstEdge));
	        directions.T(outgoing, Opposite(directions.U(joiningEdge)));
	    }

	    /// <summary>
	    /// Only the reverse is updated, to the opposite of the edge's direction; left and right are
	    /// not read.
	    /// </summary>
	    public void pY(Kz edge, Kwo[] left, Kwo[] right)
		{
		    int direction = directions.U(edge);
		    directions.T(planarInfo.v(edge), Opposite(direction));
		}
		public void pj(Kz edge, Kwo[] left, Kwo[] right)
		{
		}

		#endregion

        /// <summary>
        /// Returns a live view, so later changes to the store show through it.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Kg e()
		{
			return new DirectionProvider(this);
		}
		/// <summary>
        ///    Checks whether exactly one node has only edges of direction 2 and exactly one node has only edges of direction 1.
        /// </summary>
		public bool A()
		{
			// Edges with direction 0 are ignored, and a node with no directed edges counts toward
			// neither total.
			int count1 = 0;
		    int count2 = 0;
		    sc listNodes = graph.S();
			while(listNodes.W)
			{
                int maxDegree = 0;
                int maxDegreeCount = 0;
                sH currentNode = listNodes.I;
				sK inc = currentNode.JJ();
				while(inc.W)
				{
					int num = a(inc.D);
					if(num != 1)
					{
						if(num == 2)
						{
						    maxDegree++;
						}
					}
					else
					{
					    maxDegreeCount++;
					}
					inc.V();
				}
			    if (maxDegreeCount == 0)
			    {
			        if (maxDegree > 0)
			        {
                        count1++;
			        }
			    } else
			    {
                    if (maxDegree == 0)
			        {
			            count2++;
			        }
			    }
				listNodes.V();
			}
			if(count1 != 1 || count2 != 1)
			{
				return false;
			}
			else
            {
                return true;
            }
		}
        /// <summary>
        /// Same first-slot setup as the first half of KXT.J, on this store's own maps, skipping
        /// nodes b and c.
        /// </summary>
        public void ja(sH b, sH c)
		{
			zaldaNia.jalsaTro.Algorithms.Graph delete = planarInfo.k();
            int main;
            int additional;
		    sc neighbours = delete.S();
		    while(neighbours.W)
            {
                if(Ke.v<object, object>(b, neighbours.I, 818, 797) || Ke.v<object, object>(c, neighbours.I, 740, 715))
                {
                    neighbours.V();
                    continue;
                }
                sK removeAll = neighbours.I.JJ();
                while(removeAll.W && directions.U(removeAll.D) == 0)
                {
                    removeAll.HE();
                }
                main = directions.U(removeAll.D);
                if(main != 2)
                {
                    additional = 2;
                } else
                {
                    additional = 1;
                }
                while(removeAll.W && directions.U(removeAll.D) != additional)
                {
                    removeAll.HE();
                }
                if(directions.U(removeAll.D) == 2)
                {
                    ja(neighbours.I, removeAll.D);
                } else
                {
                    S(neighbours.I, removeAll.D);
                }
                while(removeAll.W && directions.U(removeAll.D) != main)
                {
                    removeAll.HE();
                }
                if(directions.U(removeAll.D) == 2)
                {
                    ja(neighbours.I, removeAll.D);
                } else
                {
                    S(neighbours.I, removeAll.D);
                }
                neighbours.V();
            }
		}
        public string F()
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder("\n");
            sc nodes = planarInfo.k().S();
            while(nodes.W)
            {
                sH n = nodes.I;
                text.Append("Node: " + n + " First Incoming: " + a(n) +
                    " First Outgoing: " + L(n) + "\n");
                nodes.V();
            }
            return text.ToString();
        }

		/// <summary>
		/// Maps 1 to 2, 2 to 1 and 0 to 0; any other value gives -1.
		/// </summary>
		private static int Opposite(int b)
        {
			int b1 = b;
			switch(b1)
			{
			case 1:
						return 2;
			case 0:
						return 0;
			default:break;
			case 2:
						return 1;
			}
			return - 1;
        }
        /// <summary>
        /// Creates an empty entry on first access, so the slot readers return null for nodes never
        /// written.
        /// </summary>
        protected OSw GetNodeData(sH b)
		{
			OSw n = (OSw) nodeData.D(b);
			if(n == null)
			{
				n = CreateNodeData();
				nodeData.V(b, n);
			}
			return n;
		}
		protected OSw CreateNodeData()
		{
		    return new OSw();
		}
		private sealed class DirectionProvider : cY
		{
			private readonly KXu owner;
		    public DirectionProvider(KXu b)
			{
			    owner = b;
			}
		    public override int U(System.Object b)
		    {
				return owner.a((Kz) b);
			}
		}
	    /// <summary>
        ///    Data structure to store first outgoing and first incoming edge per node. 
        /// </summary>
	    public sealed class OSw
        {
            private Kz firstIncoming;
	        private Kz firstOutgoing;

	        internal void J(Kz b)
			{
				firstIncoming = b;
			}
			internal void B(Kz b)
			{
				firstOutgoing = b;
			}
			internal Kz J()
			{
				return firstIncoming;
			}
			internal Kz c()
			{
				return firstOutgoing;
			}
        }
	}
}
