namespace d
{
	using System;
	using RU = zaldaNia.jalsaTro.Algorithms.RU;
	using RN = zaldaNia.jalsaTro.Algorithms.RN;

	internal class mEE
	{
		/// <summary>
		/// Holds one or multiple edges. Should contain Edge objects.
		/// </summary>
		private mQ edges;

		/// <summary>
		/// Head of shortcut edge. headEnd is the one of the two nodes at the end.
		/// </summary>
		private mEB headEnd;

		private mEB tailEnd;

		private bool embedded;

		/// <summary>
		/// Stays at +1 or -1; U() flips the sign and ToString marks negative edges with "-".
		/// </summary>
		private int direction = 1;

		/// <summary>
		/// Constructs shortcutEdge containing headEnd and tailEnd. </summary>
		/// <param name="headEnd"> corresp. to node </param>
		/// <param name="tailEnd"> the other node </param>
		/// <param name="edge"> one of the two edges that the shortcut represents </param>
		internal mEE(mEB headEnd, mEB tailEnd, RN edge)
		{
			edges = null;
			edges = new mQ();
			edges.Add(edge);
			this.headEnd = headEnd;
			this.tailEnd = tailEnd;
		}

		/// <summary>
		/// Constructs shortcutEdge containing headEnd and tailEnd.
		/// Used by BCTree.
		/// </summary>
		/// <param name="headEnd"> corresp. to node </param>
		/// <param name="tailEnd"> the other node </param>
		internal mEE(mEB headEnd, mEB tailEnd)
		{
			// The two-end form leaves edges null, which makes CZ() true and j() zero; Ha(RN) and
			// Q() then throw.
			edges = null;
			this.headEnd = headEnd;
			this.tailEnd = tailEnd;
		}

		/// <returns> a string of the pair
		/// </returns>
		public override string ToString()
		{
			string s = "" + headEnd.Cs() + "->" + tailEnd.Cs();

			if (direction < 0)
			{
				s = "-" + s;
			}
			if (this.CZ())
			{
				s = s + "*";
			}
			if (!nn())
			{
				s += " (ne)";
			}
			return s;
		}

		internal virtual mQ A()
		{
			return edges;
		}

		/// <returns> true if shortcutEdge contains no edge
		///  </returns>
		internal virtual bool CZ()
		{
			return edges == null;
		}

		/// <returns> true if shortcutEdge contains at least one edge and is not embedded
		///  </returns>
		internal virtual bool Yp()
		{
			return (edges != null) && !embedded;
		}

		/// <returns> the other node than n </returns>
		internal virtual mEB Ha(mEB n)
		{
			// A deleted path at the head end is replaced by its start node the first time this is
			// asked, and the field keeps the replacement.
			if (headEnd.Ca())
			{
				headEnd = headEnd.Cq();
			}

			if (headEnd == n)
			{
				return tailEnd;
			}
			if (tailEnd == n)
			{
				return headEnd;
			}

			// n must be one of the two ends after that replacement.
			throw new Exception("The edge " + this + " is not connected to the node " + n + "!");
		}

		/// <summary>
		/// Set headEnd of shortcut edge.
		/// </summary>
		internal virtual void L(mEB headEnd)
		{
			this.headEnd = headEnd;
		}

		/// <returns> the head end </returns>
		internal virtual mEB w()
		{
			if (headEnd.Ca())
			{
				headEnd = headEnd.Cq();
			}

			return headEnd;
		}

		/// <returns> the tail end </returns>
		internal virtual mEB r()
		{
			return tailEnd;
		}

		/// <summary>
		/// Swap direction of shortcut edge, head becomes tail and vice versa.
		/// </summary>
		internal virtual void U()
		{
			direction *= -1;
		}

		/// <returns> the direction indicator (-1 or 1)  </returns>
		internal virtual int y()
		{
			return direction;
		}

		/// <summary>
		/// Adds another Edge object at the end.
		/// </summary>
		/// <param name="edge"> the edge to be embedded </param>
		internal virtual void Ha(RN edge)
		{
			edges.Add(edge);
		}

		/// <returns> Number of edges this instance contains </returns>
		internal virtual int j()
		{
			if (edges == null)
			{
				return 0;
			}
			return edges.R;
		}

		/// <returns> the last edge that has been added to this object </returns>
		internal virtual RN Q()
		{
			// Gives the last added edge; this needs a non-null edge list.
			return (RN)edges.k;
		}

		/// <summary>
		/// If this edge has already been embedded, it will be set hot that it can be removed
		/// from the edge-lists it's in when embedding the next graph. Because the lists contain
		/// virtual belts which will be destroyed when the bounding sphere is deleted.
		/// Thus this containment must be cleaned.
		/// </summary>
		internal virtual void nE()
		{
			embedded = true;
		}

		/// <returns> true if the edge can be removed from edge-lists, false otherwise </returns>
		internal virtual bool nn()
		{
			return embedded;
		}

		/// <summary>
		/// every shortcut-edge is seen as a normal edge when counting edges
		/// </summary>
		internal virtual int Yi()
		{
			// A plain shortcut counts as one edge; mEh overrides this with the length of its path.
			return 1;
		}
	}
}
