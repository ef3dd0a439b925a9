namespace k
{
	/// <summary> Root class of local nodes.</summary>
	abstract class cDD
	{
		internal cDk A;

		internal cDD()
		{
			// Every node owns a local edge sequence from construction, so A is never null here.
			A = new cDk();
		}

        #region Methode
        internal abstract string AT();

		internal abstract int AF();

		internal abstract cDl AL();

		internal virtual string J()
		{
            return System.Convert.ToString(A);
		}
        /// <summary> Accessor method for the local neighborhood of this node</summary>
        /// <returns>  the local neighborhood of this node</returns>
		internal virtual cDk D()
		{
			return A;
		}
		/// <summary> Returns the edge at the opposite end of this node's local neighborhood</summary>
		internal virtual cDS Ej(cDS edge)
		{
			// Throws if the list is empty or edge is at neither end. A single-edge list returns
			// the same edge.
			return A.EK(edge);
		}
		/// <summary>accessor method for first edge in this list</summary>
		internal virtual cDS H()
		{
			return A.qD();
		}
		/// <summary>Accessor method for last edge in this list</summary>
		internal virtual cDS i()
		{
			return A.qW();
		}
		/// <summary>Accessor method for the first or the last edge, depending on
		/// the value of index
		/// </summary>
		/// <param name="index">0: first edge, otherwise: last edge</param>
		internal virtual cDS m(int index)
		{
			// Any non-zero index selects the last edge, so 1 and -1 behave alike.
			return index == 0 ? A.qD() : A.qW();
		}

		///<summary> Method for retrieving the position of an edge in the list of the
		/// local edges</summary>
		/// <param name="e">is the edge for which the position is requested
		/// </param>
		/// <param name="pos">is the default value if the list holds less than two distinct end edges
		/// </param>
		/// <returns> position of an edge in the list of the local edges
		///  </returns>
		internal virtual int AT(cDS e, int pos)
		{
			// e is checked only when the two end edges differ. With zero or one distinct end edge,
			// pos comes back unvalidated.
			if (A.qR())
			{
				if (A.qD() == e)
				{
					return 0;
				}
				else if (A.qW() == e)
				{
					return 1;
				}
				else
				{
					throw new System.Exception("Edge " + e + " not adjacent to the node" + this + "!");
				}
			}
			else
			{
				return pos;
			}
		}
		/// <summary>Removes an end edge that is a real edge and returns it.</summary>
		/// <returns> the removed end edge, if it is real. Otherwise null</returns>
		internal virtual cDS V()
		{
			// Requires a non-empty list, because on an empty one qD() is null. The first end is
			// preferred. O().l() unlinks the end link, and i() reads its edge.
			if (A.qD().Ap())
				return A.O().l().i();
			if (A.qW().Ap())
				return A.qs().l().i();

			return null;
		}
		/// <summary> Method to find out whether there are more than one edges in the list</summary>
		/// <returns> TRUE, if there are more edges than one 
		///           FALSE, otherwise
		///  </returns>
		internal virtual bool oW()
		{
			return A.qR();
		}
		/// <summary>Inserts an edge at the last position of the list</summary>
		/// <param name="edge">the edge to insert</param>
		/// <returns> the link created for the inserted edge</returns>
		internal virtual cDf EM(cDS edge)
		{
			return A.EW(edge);
		}
		/// <summary>Inserts an edge at the first position of the list</summary>
		/// <param name="edge">the edge to insert</param>
		/// <returns> the link created for the inserted edge</returns>
		internal virtual cDf EU(cDS edge)
		{
			return A.Eh(edge);
		}
		/// <summary>Shortcuts the sublist given at the specified end</summary>
		/// <param name="end">has the value 0 (start point) or 1 (end point)</param>
		internal virtual void i(int end)
		{
            cDD local = null;      // currently searched node

			cDS shortcutEdge = null; // find this edge in the list of edges of local node

			// Only shortcut edges (AI) can be removed here. end must be 0 or 1, and any other
			// value throws.
			if (end == 0 && A.qD().AI())
			{
				local = A.qD().EE(this);
				shortcutEdge = A.O().l().i();
			}
			else if (end == 1 && A.qW().AI())
			{
				local = A.qW().EE(this);
				shortcutEdge = A.qs().l().i();
			}
			else
			{
				throw new System.Exception("Couldn't find any Shortcut-Edge!");
			}

			// The same edge is removed from whichever end of the neighbour's list holds it. If it
			// is at neither end, the neighbour is left unchanged.
			if (local.H() == shortcutEdge)
			{
				local.D().O().l();
			}
			else if (local.i() == shortcutEdge)
			{
				local.D().qs().l();
			}
		}
		/// <summary>Inserts an edge next to the edge it replaces.</summary>
		internal virtual void vZ(cDS edge, cDS toReplace, int position)
		{
			// toReplace itself is not removed here. With two distinct end edges, a match at the
			// first end always prepends and position is ignored.
			if (A.qD() == toReplace)
			{
				if (oW())
				{
					EU(edge);
				}
				else if (position == 0)
				{
				    EU(edge);
				}
				else
				{
					EM(edge);
				}
			}
			else if (A.qW() == toReplace)
			{
				EM(edge);
			}
			else
			{
				throw new System.Exception("Edge was not found!");
			}
		}

		/// <summary>Removes an edge from the list of all edges</summary>
		///<param name="edge">the edge to remove</param>
		internal virtual void Er(cDS edge)
		{
			// End edges are unlinked directly. Any other edge takes the linear search in cDk.Eo.
			if (A.qD() == edge)
			{
				A.O().l();
				return;
			}
			else if (A.qW() == edge)
			{
				A.qs().l();
				return;
			}
			else
			{
				A.Eo(edge);
			}
		}
		
		/// <summary>Method to find out whether the current node has been rejected.</summary>
		/// <returns> FALSE for this class</returns>
		internal virtual bool Ad()
		{
			// cDU overrides this. A rejected node is replaced by AL() in cDS.EE and cDS.R.
			return false;
		}
		#endregion
	}
}
