namespace d
{
	/// <summary>
	/// Represents a path to be embedded into the belts of the "end"
	/// </summary>
	internal sealed class mEp : mEB
	{
		private mEV start; // end point of link

		private mEV end; // end point of link

		/// <summary>
		/// Holds the entry in the start node's belt list, so B() can unlink it in O(1).
		/// </summary>
		private mEN listEntry; // pos into start nodes adjacency list containing prefs of all
						 // leaving paths
		private bool deleted; // true once this path has been deleted

		/// <param name="nodeS"> where one end of the edge is situated </param>
		/// <param name="nodeT"> the other end of the edge </param>
		internal mEp(mEV nodeS, mEV nodeT)
		{
			start = nodeS; // start node, where one end of the path is situated
			end = nodeT; // end node, where the other end of the path is situated
		}

		public override string ToString()
		{
			if (R != null)
			{
				return string.Concat(this.Ck(), "^" , end.Ck(), ": ", R);
			}
			return string.Concat(this.Ck(), "^" , end.Ck());
		}

		internal override string Cs()
		{
			return Vg.GL.Y<object, object, object>(this.Ck(), "^", end.Ck(), 61, 11);
		}

		/// <returns> the start node </returns>
		internal override mEV Cq()
		{
			return start;
		}

		/// <returns> the end node </returns>
		internal mEV j()
		{
			return end;
		}

		/// <summary>
		/// Invalidates this pair (call either when embedding a root path or when merging </summary>
		internal void L()
		{
			// Reverses the path's own list and flips the direction of the end node's parent edge.
			R.z();
			if (end != null)
			{
				end.KB().U();
			}
		}

		/// <summary>
		/// Deletes this path-description
		/// </summary>
		internal void B()
		{
			// Also unlinks the path from its belt list; A() clears only the flag and does not
			// re-link it.
			deleted = true;
			if (listEntry != null)
			{
				listEntry.B();
			}
			listEntry = null;
		}

		/// <summary>
		/// Revalidates this path (after having removed it from list of nodes
		/// leading upwards)
		/// </summary>
		internal void A()
		{
			deleted = false;
		}

		/// <summary>
		/// Sets the ListLink for the path  </summary>
		/// <param name="entry"> entry of this path in the list of the start node </param>
		internal void Db(mEN entry)
		{
			listEntry = entry;
		}

		internal override int Ck()
		{
			// A path takes its number from its start node.
			return start.Ck();
		}

		/// <returns> if low point of the end node is below c  </returns>
		internal bool Db(int c)
		{
			// Compares with the end node's current lowpoint, so the result changes as lowpoints
			// are updated.
			return end.KM() < c;
		}

		/// <returns> if low point of the end node equals c  </returns>
		internal bool y(int c)
		{
			return end.KM() == c;
		}

		/// <returns> true if this path has been deleted </returns>
		internal override bool Ca()
		{
			return deleted;
		}
	}
}
