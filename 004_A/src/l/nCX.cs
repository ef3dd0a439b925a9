using l;
using zaldaNia.jalsaTro.Algorithms;
using Object = System.Object;

namespace l
{
	internal sealed class nCX
	{
		protected zaldaNia.jalsaTro.Algorithms.Graph graph;
		protected nsC model;
		protected nMK edgeInfo;
		public nCX()
		{
		}

		/// <summary>
		/// Stores the model and caches its graph from p(); a(DC) reads both.
		/// </summary>
		public void a(nsC value)
		{
			model = value;
			graph = value.p();
		}

		public void a(nMK value)
		{
			edgeInfo = value;
		}

		public void a(DC result)
		{
			// Only edges that fail L and carry a non-null Qa label reach rr; all other edges are
			// skipped.
			Dp[] edges = graph.EH();
			for (int index = 0; index < edges.Length; index++)
			{
				Dp edge = edges[index];
				if (model.L(edge))
				{
					continue;
				}
				if (model.Qa(edge) == null)
				{
					continue;
				}
				model.rr(edge);
			}
			DM nodes = graph.Eu();
			while (nodes.r)
			{
				DH node = nodes.c;
				Dp first = edgeInfo.u(node);
				Dp second = edgeInfo.a(node);
				// Reference choice: edgeInfo.u first, then edgeInfo.a. Only when both are null and
				// QQ holds is the first out-edge with a non-null label used; otherwise it stays
				// null.
				Dp reference = null;
				if (first != null)
				{
					reference = first;
				}
				else
				{
					if (second == null)
					{
						if (model.QQ(node))
						{
							Di outEdges = node.WM();
							while (outEdges.r)
							{
								Dp outEdge = outEdges.T;
								if (model.Qa(outEdge) != null)
								{
									reference = outEdge;
									break;
								}
								outEdges.e();
							}
						}
					}
					else
					{
						reference = second;
					}
				}
				// A node without a reference edge still gets an entry, holding an empty group
				// list.
				nH groups = new nH();
				if (reference != null)
				{
					Di cursor = node.WM();
					c(cursor, reference);
					// The bounds list starts and ends with the reference, so n+1 entries yield n
					// groups.
					De bounds = this.q(cursor);
					Di boundCursor = bounds.u();
					Dp bound = boundCursor.T;
					boundCursor.e();
					// Re-aligns the cursor on the reference so the first group starts at the first
					// bound.
					c(cursor, reference);
					while (boundCursor.r)
					{
						Dp previous = bound;
						bound = boundCursor.T;
						// Each group runs from the cursor's current edge through bound inclusive,
						// so neighbouring groups share their boundary edge. Bounds [s, e1, e2, s]
						// give the groups s..e1, e1..e2 and e2..s.
						nip group = new nip();
						group.a(cursor.T);
						do
						{
							cursor.nH();
							group.a(cursor.T);
						}
						while (cursor.T != bound);
						int distance = this.I(previous, bound, reference);
						group.a(distance);
						// 5000 when the node fails QQ; otherwise 500 for distance 0 and 0 for any
						// other distance, including -1 and 3.
						if (!model.QQ(node))
						{
							group.a(new int?(5000));
						}
						else if (distance != 0)
						{
							group.a(new int?(0));
						}
						else
						{
							group.a(new int?(500));
						}
						groups.Add(group);
						boundCursor.e();
					}
				}
				result.U(node, groups);
				nodes.e();
			}
		}

		/// <summary>
		/// Returns the edges where the label changes around the full cycle, ignoring unlabelled
		/// edges. Each run of equal labels adds its first edge and, if different, its last, and the
		/// start edge wraps both ends. Start s (A), e1 (A), e2 (B), e3 (B) give [s, e1, e2, e3, s],
		/// with the cursor back on s.
		/// </summary>
		private De q(Di cursor)
		{
			De bounds = new De();
			Dp start = cursor.T;
			bounds.Add(start);
			cursor.nH();
			Dp last = start;
			Dp groupStart = start;
			while (cursor.T != start)
			{
				Dp edge = cursor.T;
				string label = model.Qa(edge);
				if (label != null)
				{
					if (model.Qa(groupStart) != label)
					{
						if (last != groupStart)
						{
							bounds.Add(last);
						}
						bounds.Add(edge);
						groupStart = edge;
					}
					last = edge;
				}
				cursor.nH();
			}
			if (last != groupStart)
			{
				bounds.Add(last);
			}
			bounds.Add(start);
			return bounds;
		}

		/// <summary>
		/// Rotates the cursor forward until it sits on edge. After a full cycle without a match it
		/// throws ArgumentException, with the cursor on its starting edge.
		/// </summary>
		private void c(Di cursor, Dp edge)
		{
			Dp start = cursor.T;
			while (true)
			{
				if (cursor.T == edge)
				{
					break;
				}
				cursor.nH();
				if (cursor.T == start)
				{
					break;
				}
			}
			if (cursor.T == edge)
			{
				return;
			}
			else
			{
				throw new System.ArgumentException("edge is not in EdgeCursor");
			}
		}

		/// <summary>
		/// Counts h() steps from to's nsy until it reaches from's nsy, minus one: equal values give
		/// -1, two steps give 1. A -1 becomes 3 when to is the reference. from's nsy must be
		/// reachable from to's nsy through h().
		/// </summary>
		private int I(Dp from, Dp to, Dp reference)
		{
			nsy start = model.I(from);
			nsy current = model.I(to);
			int distance = -1;
			while (start != current)
			{
				current = current.h();
				distance++;
			}
			if (distance == -1 && to == reference)
			{
				distance = 3;
			}
			return distance;
		}

		internal static void G<T0, T1>(T0 writer, T1 value, int seed, short factor) where T0 : System.IO.TextWriter where T1 : class
		{
			int count = 0;
			int product = 0;
			int[] first = nCK.rn;
			int[] second = nHi.rE;
			byte[] third = nMV.L;
			int state = 7;
			while (state != 3)
			{
				switch (state)
				{
					case 0:
						state = product % 2 != 0 ? third[7] - 71 : second[80] - 53072;
						break;
					case 1:
					case 4:
						writer.WriteLine(value);
						count++;
						product = factor * factor;
						product = factor + product;
						state = 0;
						break;
					case 5:
						count++;
						product = factor * factor;
						product = factor + product;
						state = 0;
						break;
					case 2:
					case 6:
					case 9:
						state = ((((seed ^ factor) - 2) ^ count) == 0) ? 1 : first[94] - 65054;
						break;
					case 8:
						state = 5;
						break;
					default:
						count = 0;
						state = 6;
						break;
				}
			}
		}
	}
}
