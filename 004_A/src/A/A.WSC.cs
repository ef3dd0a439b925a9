using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// Hides every edge after the first between the same pair of nodes. The hidden edges are kept
	/// in multiEdges and also grouped under their first edge in cloneMap.
	/// </summary>
	class WSC
	{
		private UBE multiEdges;

		private XBE cloneMap;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		public WSC() 
			: base()
		{
			multiEdges = new UBE();
		}

		public virtual void S(zaldaNia.jalsaTro.Algorithms.Graph graph) 
		{
			//remember graph
			this.graph = graph;

			//create cloneMap (maps the first edge between two nodes to its multi-edges)
			cloneMap = graph.BC();

			//create node map that stores the first edge to each neighbor
			IEE firstEdge = graph.XS();

			//Search for multiedges
			for (REE nodeC = graph.IS(); nodeC.O; nodeC.G())
			{
				KSE v = nodeC.RE;

				for (YBE adj1 = v.ME(); adj1.O; adj1.G())
				{
					//search for multi-edges
					ABE e = adj1.PE;

					KSE w = e.W(v);
					ABE first = (ABE) firstEdge.Q(w);

					// Each edge is seen from both ends. The first edge to w must not be counted as
					// its own duplicate.
					if (first != e)
					{
						if (first != null)
						{
							// multi-edge
							if (cloneMap.Q(first) == null)
							{
								cloneMap.H(first, new UBE());
							}
							((UBE) cloneMap.Q(first)).M(e);

							multiEdges.EE(e);
							// Hiding here is safe mid-loop only if the adjacency cursor was set up
							// before the change; the same edge is reached from the other end
							// before it is hidden.
							graph.YE(e);
						} else
						{
							//no multi-edge
							firstEdge.H(w, e);
						}
					}
				}

				//reset the map for the next node
				for (YBE adj2 = v.ME(); adj2.O; adj2.G())
				{
					// Only neighbours of v are cleared, so resetting costs the degree of v rather
					// than the whole map.
					firstEdge.H(adj2.PE.W(v), null);
				}
			}

			graph.EC(firstEdge);
		}

		public virtual void S(AGS graph, UBE result) 
		{
			//adds the removed multi-edges to the given list

			YBE it = multiEdges.DS();

			while (it.O)
			{
				result.M(it.PE);
				it.G();
			}
		}

		public virtual void S() 
		{
			graph.SC(cloneMap);
		}
	}
}
