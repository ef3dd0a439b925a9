/*
 * Builds doubly linked lists of cDU values, with each node holding its value in A and its
 * neighbours in X (previous) and cbm (next). Insertion and removal always work relative to an
 * existing node and dereference both neighbours without null checks. Every node operated on must
 * therefore have non-null previous and next links. Links are always changed in pairs so that both
 * directions stay consistent.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
    /// <summary>Element of a doubly linked wrapping structure that holds a crossing.</summary>
    sealed class cDO
	{
        #region Felder
		/// <summary>Points to the object.</summary>
		internal cDU A;
		
		/// <summary>Points to the previous wrapping structure element.</summary>
		internal cDO X;
		
		/// <summary> Points to the next wrapping structure element.</summary>
		internal cDO cbm;
        #endregion

        #region Konstruktor
		/// <summary>Initalizes the wrapping structure's element members.</summary>
		/// <param name="crossing">is the associated object</param>
		/// <param name="previous">points to the previous wrapping structure element</param>
		/// <param name="next">points to the next wrapping structure element</param>
		internal cDO(cDU crossing, cDO previous, cDO next)
		{
			A = crossing;
			X = previous;
			cbm = next;
		}
        #endregion

        #region Methoden
		/// <summary>Accessor method for the associated element.</summary>
        /// <returns>The associated element.</returns>
		internal cDU P()
		{
			return A;
		}
		
		/// <summary>Mutator method for the 'previous' reference of the wrapping structure element.</summary>
		/// <param name="previous">is the new wrapping structure to link with</param>
		internal void EI(cDO previous)
		{
			X = previous;
		}
		
		/// <summary>Mutator method for the 'next' reference of the wrapping structure element.</summary>
		/// <param name="next">is the new wrapping structure to link with</param>
		internal void u(cDO next)
		{
			cbm = next;
		}

		/// <summary>Accessor method for the previous wrapping structure element.</summary>
		internal cDO H()
		{
			return X;
		}
		
		/// <summary>Accessor method for the next wrapping structure element.</summary>
		internal cDO V()
		{
			return cbm;
		}
		
		/// <summary>Removes the current element from the wrapping structure.</summary>
		internal void D()
		{
			// change the order connectivity to remove one element
			X.u(cbm);
			
			// The removed node keeps its own X and cbm, so it still points at its former
			// neighbours after this call.
			cbm.EI(X);
		}

		/// <summary>Inserts a wrapping structure element before this element.</summary>
		/// <param name="wrapper">is the wrapping structure element to be inserted</param>
		internal void O(cDO wrapper)
		{
			// set the new element's connections
			wrapper.EI(X);
			// Both links of the new node are set while X still holds the old predecessor; the
			// later EI(wrapper) overwrites X, so this order must hold.
			wrapper.u(this);
			
			// make contact to the linear view elements previous to this one
			X.u(wrapper);
			
			// new adjacency of this element trough the new one
			EI(wrapper);
		}

		/// <summary>Inserts all the elements of the given view before this element.</summary>
		/// <param name="view">the view whose elements are inserted</param>
		internal void EI(cDA view)
		{
			// When view.J() is true nothing changes; otherwise view.O() becomes the first spliced
			// node and view.H() the last, and the view's own nodes are linked in directly.
			if (!view.J())
			{
				X.u(view.O());
				view.O().EI(X);
				// X is replaced only after the old predecessor is linked to view.O(), giving the
				// chain old predecessor, view.O() … view.H(), this.
				EI(view.H());
				view.H().u(this);
			}
		}

		/// <summary>Creates a wrapping structure element for the given crossing and inserts it before this element.</summary>
		/// <param name="crossing">the element to wrap</param>
		/// <returns>the new wrapping structure element</returns>
		internal cDO EI(cDU crossing)
		{
			// The constructor already sets the new node's own links, so only the neighbours' links
			// remain to be updated.
			cDO nw = new cDO(crossing, X, this);
			
			X.u(nw);
			
			EI(nw);
			
			return nw;
		}
        #endregion
    }
}
