namespace n
{
    using System;
	
	using zaldaNia.jalsaTro.Algorithms;

	
	/// <summary>
	/// Represents an abstract vertex of a bigraph.
	/// </summary>
	internal abstract class FoD
	{
		internal Fox s;
		
		internal abstract string pl();
        internal abstract int pg();
        internal abstract FhG pn();

        internal FoD() : base()
        {
            // Every vertex starts with an empty edge list; the list's two ends are used as its two
            // sides.
            s = new Fox();
        }


		internal virtual string i()
		{
			return nc.g<object>(s, 'q', 28);
		}
		
		
		/// <summary>
		/// Returns the underlying <see cref="Fox"/>.
		/// </summary>
        /// <returns>
        /// The <see cref="Fox"/> containing all edges.
        /// </returns>
		internal virtual Fox O()
		{
			return this.s;
		}


		/// <summary>
		/// Returns the edge at the opposite end of the supplied edge.
		/// Equivalent to <see cref="Fox.aQ(FoL)"/>.
		/// </summary>
		internal virtual FoL ny(FoL edge)
		{
			return this.s.aQ(edge);
		}
		

		/// <summary>
		/// Returns the edge at the first end.
		/// </summary>
		internal virtual FoL us()
		{
			return this.s.sm();
		}


		/// <summary>
		/// Returns the edge at the last end.
		/// </summary>
		internal virtual FoL uu()
		{
			return this.s.sa();
		}

		
		/// <summary>
		/// Returns the edge on the supplied side.
		/// </summary>
		internal virtual FoL O(int side)
		{
			// Side 0 means the first end; every other value means the last end.
			if (side == 0)
				return this.s.sm();
			return this.s.sa();
		}

		
		/// <summary>
		/// Returns the adjacency order of the supplied edge at this vertex.
		/// </summary>
		internal virtual int pR(FoL edge, int side)
		{
			// If both ends hold the same edge, the position cannot be found from the edge, so the
			// given side is returned unchanged.
			if (s.sB())
			{
				if (this.s.sm() == edge)
					return 0;
				
				if (this.s.sa() == edge)
					return 1;
				
				throw new System.Exception("Edge " + nc.g<object>(edge, '̖', 891) + " not adjacent to the node" + nc.g<object>(this, 'é', 132) + "!");
			}
			return side;
		}
			
			
		/// <summary>
		/// Removes the link of the first real edge found at one of the ends
		/// and returns its element.
		/// </summary>
		internal virtual FoL uw()
		{
			// Only real edges are taken: shortcut and pseudo edges at an end are left in place.
			// Returns null if neither end has one.
			if (s.sm().pk())
				return s.sW().J().E();
			
			if (s.sa().pk())
				return s.sI().J().E();
			
			return null;
		}


		/// <summary>
		/// Tests if the ends of this vertex hold two different edges.
		/// </summary>
		internal virtual bool ue()
		{
			return s.sB();
		}
		
		
		/// <summary>
		/// Puts the supplied edge at the first end.
		/// </summary>
		internal virtual Foz nZ(FoL edge)
		{
			return s.am(edge);
		}
		

		/// <summary>
		/// Puts the supplied edge at the last end.
		/// </summary>
		internal virtual Foz ac(FoL edge)
		{
			return s.at(edge);
		}

		/// <summary>
		/// Removes a shortcut-edge on the supplied side.
		/// </summary>
		internal virtual void i(int side)
		{
			FoD opposite = null;
			FoL inOpposite = null;
			
			// The side must hold a shortcut edge, or this throws. The matching link is also
			// unlinked at the opposite vertex, at whichever end holds it.
			if (side == 0 && s.sm().pa())
			{
				opposite = s.sm().@as(this);
				inOpposite = s.sW().J().E();
			}
			else if (side == 1 && s.sa().pa())
			{
				opposite = s.sa().@as(this);
				inOpposite = s.sI().J().E();
			}
			else
				throw new System.Exception("Couldn't find any Shortcut-Edge!");
			
			if (opposite.us() == inOpposite)
				opposite.O().sW().J();
			else if (opposite.uu() == inOpposite)
				opposite.O().sI().J();
		}
		
		/// <summary>
		/// Puts an edge on the corresponding end of node.
		/// </summary>
		internal virtual void BZ(FoL newedge, FoL oldedge, int side)
		{
			// If the old edge is at the first end and both ends differ, the new edge goes to the
			// last end. If both ends are equal, the side decides.
			if (s.sm() == oldedge)
			{
				if (ue())
					ac(newedge);
				else if (side == 0)
					ac(newedge);
				else
					nZ(newedge);
			}
			else
			{
				if (s.sa() != oldedge)
					throw new System.Exception("Edge was not found!");
				
				nZ(newedge);
			}
		}


		/// <summary>
		/// Sorts the supplied edge out of this node.
		/// </summary>
		internal virtual void aB(FoL edge)
		{
			// Ends are removed directly; any other position falls back to searching the list.
			if (s.sm() == edge)
				s.sW().J();
			else if (s.sa() == edge)
				s.sI().J();
			else
				s.ap(edge);
		}


        /// <summary>
        /// Returns always false.
        /// </summary>
		internal virtual bool pI()
		{
			return false;
		}
	}
}
