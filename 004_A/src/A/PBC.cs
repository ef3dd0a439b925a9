/*
 * Collapses parallel edges so that each node pair keeps one visible representative. The hidden
 * edges are kept in a group attached to that representative, so edge counts and the
 * forward/non-forward split can still be recovered.
 */
namespace A
{
	internal class PBC
	{
		private OBE edgeTypes;
		private OBE chainMarks;
		private UBE hiddenEdges;
		private XBE groupMap;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		public PBC(zaldaNia.jalsaTro.Algorithms.Graph S, OBE P, OBE L)
		{
			graph = S;
			edgeTypes = P;
			chainMarks = L;
			hiddenEdges = new UBE();
			groupMap = graph.BC();
		}

		/// <summary> Hides parallel edges, keeping one representative per node pair.</summary>
		public virtual void P()
		{
			// Maps each neighbour of the current node to its representative edge; the map is reset
			// after every node.
			IEE edgeByNode = graph.XS();
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				YBE edgeCursor = node.ME();
				while (edgeCursor.O)
				{
					ABE edge = edgeCursor.PE;
					KSE other = edge.W(node);
					ABE existing = (ABE) edgeByNode.Q(other);
					if (existing != edge)
					{
						if (existing == null)
						{
							edgeByNode.H(other, edge);
						}
						else
						{
							if (groupMap.Q(existing) == null)
							{
								groupMap.H(existing, new UBE());
							}
							// A forward (type 1) edge beats a non-forward one. At equal
							// forwardness, an edge marked in chainMarks beats an unmarked one;
							// otherwise the edge seen first stays.
							bool replace;
							if (!IsForward(existing) && IsForward(edge))
							{
								replace = true;
							}
							else
							{
								replace = IsForward(existing) == IsForward(edge) && !chainMarks.M(existing) && chainMarks.M(edge);
							}
							if (replace)
							{
								// The group moves to the new representative; the old
								// representative joins it and is hidden.
								UBE group = (UBE) groupMap.Q(existing);
								edgeByNode.H(other, edge);
								groupMap.H(edge, group);
								groupMap.H(existing, null);
								group.M(existing);
								hiddenEdges.EE(existing);
								graph.YE(existing);
							}
							else
							{
								UBE group = (UBE) groupMap.Q(existing);
								group.M(edge);
								hiddenEdges.EE(edge);
								graph.YE(edge);
							}
						}
					}
					edgeCursor.G();
				}
				YBE resetCursor = node.ME();
				while (resetCursor.O)
				{
					ABE edge = resetCursor.PE;
					edgeByNode.H(edge.W(node), null);
					resetCursor.G();
				}
				nodes.G();
			}
			graph.EC(edgeByNode);
		}

		/// <returns> the number of edges represented by the given edge.
		/// </returns>
		public virtual int P(ABE S)
		{
			// For example, a representative with two hidden edges in its group gives 3.
			int num = 1;
			if (groupMap.Q(S) != null)
			{
				num += ((UBE) groupMap.Q(S)).Count;
			}
			return num;
		}

		public virtual void S()
		{
			graph.SC(groupMap);
		}

		/// <summary>
		/// Non-forward hidden edges go into P and forward ones into L.
		/// </summary>
		public virtual void S(AGS S, UBE P, UBE L)
		{
			YBE edgeCursor = hiddenEdges.DS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				if (!IsForward(edge))
				{
					P.M(edge);
				}
				else
				{
					L.M(edge);
				}
				edgeCursor.G();
			}
		}

		private bool IsForward(ABE S)
		{
			return edgeTypes.J(S) == 1;
		}
	}
}
