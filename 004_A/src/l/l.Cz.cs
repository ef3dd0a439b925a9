/*
 * For each node, r finds edges that reach the same neighbour as an earlier edge of that node. Each
 * extra edge is grouped under the first such edge in parallelEdges, added to n and passed to
 * graph.z. S copies the collected edges out, and OC gives the groups back to the graph through nr,
 * so r must run before either.
 */
namespace l
{
	internal sealed partial class nCz
	{
		private Ds parallelEdges;

		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		public nCz()
		{
			this.n = new De();
		}

		public void r(zaldaNia.jalsaTro.Algorithms.Graph a)
		{
			this.graph = a;
			this.parallelEdges = this.graph.EM();
			DC firstEdge = this.graph.EX();
			DM nodeCursor = this.graph.Eu();
			while (nodeCursor.r)
			{
				DH node = nodeCursor.c;
				Di edgeCursor = node.WW();
				while (edgeCursor.r)
				{
					Dp edge = edgeCursor.T;
					DH neighbor = edge.L(node);
					// firstEdge is shared across nodes. The reset loop below clears each
					// neighbour's entry so that the next node starts empty, and the map is
					// returned through nk at the end.
					Dp representative = (Dp)firstEdge.l(neighbor);
					if (representative != edge)
					{
						if (representative == null)
						{
							firstEdge.U(neighbor, edge);
						}
						else
						{
							if (this.parallelEdges.l(representative) == null)
							{
								this.parallelEdges.U(representative, new De());
							}
							De group = (De)this.parallelEdges.l(representative);
							group.Add(edge);
							this.n.g(edge);
							this.graph.z(edge);
						}
					}
					edgeCursor.e();
				}
				Di resetCursor = node.WW();
				while (resetCursor.r)
				{
					Dp edge = resetCursor.T;
					DH neighbor = edge.L(node);
					firstEdge.U(neighbor, null);
					resetCursor.e();
				}
				nodeCursor.e();
			}
			this.graph.nk(firstEdge);
		}

		/// <summary>
		/// a is not used; b receives every edge that r collected, in n's order.
		/// </summary>
		public void S(niK a, De b)
		{
			Di cursor = this.n.u();
			while (cursor.r)
			{
				b.Add(cursor.T);
				cursor.e();
			}
		}

		public void OC()
		{
			this.graph.nr(this.parallelEdges);
		}
	}
}
