namespace k
{
	/// <summary> This class represents the local neighborhood of a node as a (linear) view.</summary>
	sealed class cDk
	{
        #region Felder
		private cDf head;
		private cDf tail;
        #endregion

        #region Konstruktor
		/// <summary>Construct an empty view, head and tail elements are linked to each other.</summary>
		internal cDk()
		{
			// The head sentinel keeps its neighbour in slot 0 and the tail in slot 1. The other
			// slot stays null, so D(null) on a sentinel yields its inner neighbour.
			head = new cDf(null, null, null);
			tail = new cDf(null, null, head);
			head.AF(0, tail);
		}
        #endregion

        #region Methoden
		/// <summary>Method which returns whether the current sequence is empty or not</summary>
        /// <returns>TRUE if the sequence is empty, FALSE otherwise.</returns>
		internal bool D()
		{
			// The list is empty when the head's inner neighbour is the tail sentinel.
			return head.D(null) == tail;
		}
		
		/// <summary>Clears the sequence by restoring the head and tail element links.</summary>
		internal void J()
		{
			head.AF(0, tail);
			head.AF(1, (cDf) null);
			tail.AF(1, head);
			tail.AF(0, (cDf) null);
		}
		
		/// <summary>Reverses the current direction of the sequence.</summary>
		internal void R()
		{
			// Reversal is O(1). It only swaps the sentinels, which works because links are
			// direction-agnostic.
			cDf tmp = head;
			head = tail;
			tail = tmp;
		}
		/// <summary>Returns a Cursor over this view.</summary>
        /// <returns>A Cursor over this view.</returns>
		public Tk G()
		{
			return new LeQ(this);
		}
		/// <summary>Inserts an edge at the last position of the list</summary>
		/// <param name="edge">the edge to insert</param>
		/// <returns> the link created for the inserted edge</returns>
		internal cDf EW(cDS edge)
		{
			cDf n = new cDf(edge, null, null);

			EW(n);

			return n;
		}
		/// <summary>Inserts a Link at the last position of the list</summary>
		/// <param name="nl">the Link to insert</param>
		internal void EW(cDf nl)
		{
			// On an empty list the last link is the head sentinel and prev_n is null. Inserting
			// opposite null then puts nl between head and tail.
			cDf prev_n = tail.D(null).D(tail);

			tail.D(null).AF(prev_n, nl);
		}
		/// <summary>Inserts an edge at the first position of the list</summary>
		/// <param name="edge">the edge to insert</param>
		/// <returns> the link created for the inserted edge</returns>
		internal cDf Eh(cDS edge)
		{
			cDf n = new cDf(edge, null, null);

			EK(n);

			return n;
		}
		/// <summary>Inserts a Link at the first position of the list</summary>
		/// <param name="nl">the Link to insert</param>
		internal void EK(cDf nl)
		{
			// Inserting opposite head's null side places nl next to head.
			head.AF(null, nl);
		}
		/// <summary>Appends all elements in the argument sequence at the tail of this sequence.</summary>
		/// <param name="sequence">is that sequence whose elements have to be appended</param>
		internal void EW(cDk sequence)
		{
			cDf prev_tail = tail.D(null).D(tail);

			// The donor sequence is emptied by the splice.
			tail.D(null).Ad(prev_tail, sequence);
		}
		/// <summary>Inserts all elements in the argument sequence at the head of this sequence.</summary>
		/// <param name="sequence">is that sequence whose elements have to be inserted</param>
		internal void Eh(cDk sequence)
		{
			head.Ad(null, sequence);
		}
		/// <summary>Reverses the argument sequence and appends it at the tail of this sequence.</summary>
		/// <param name="sequence">is that sequence whose elements have to be inserted</param>
		internal void EK(cDk sequence)
		{
			// The donor is reversed in place and ends up empty.
			sequence.R();
			EW(sequence);
		}
		/// <summary>Reverses the argument sequence and inserts it at the head of this sequence.</summary>
		/// <param name="sequence">is that sequence whose elements have to be inserted</param>
		internal void Eo(cDk sequence)
		{
			sequence.R();
			Eh(sequence);
		}
		/// <summary>Removes an element from this sequence.</summary>
		/// <param name="element">the element to remove from it</param>
		internal void Eo(cDS element)
		{
            // element must be in the list. Removal takes place wherever the search stops.
            Tk l = G();
			while (l.HasNext)
			{
				if (l.A() == element)
				{
					break;
				}
			}
			l.C();
		}

		/// <summary>Method for retrieving the link following the head.</summary>
		internal cDf O()
		{
			return head.D(null);
		}

		/// <summary>Method for retrieving the link preceding the tail.</summary>
		internal cDf qs()
		{
			return tail.D(null);
		}
		
		/// <summary>Method for retrieving the head link.</summary>
		internal cDf qq()
		{
			return head;
		}
		/// <summary>Method for retrieving the tail link.</summary>
		internal cDf qm()
		{
			return tail;
		}
		/// <summary>Method for retrieving the head edge</summary>
		/// <returns> The head edge.</returns>
		internal cDS qD()
		{
			// On an empty list this is the tail sentinel's element, which is null. qW behaves the
			// same.
			return head.D(null).i();
		}
		/// <summary>Method for retrieving the tail edge.</summary>
		/// <returns> The tail edge.</returns>
		internal cDS qW()
		{
			return tail.D(null).i();
		}

		/// <summary>Method for retrieving the second edge from the head.</summary>
		internal cDS qJ()
		{
			cDf help = head.D(null);
			if (help != null)
			{
				help = help.D(head);
			}
			// Needs a non-empty list. With one edge it returns the tail sentinel's null element.
			return help.i();
		}

		/// <summary>Method for retrieving the second link from the head.</summary>
		internal cDf qb()
		{
			cDf help = head.D(null);
			if (help != null)
			{
				help = help.D(head);
			}
			return help;
		}

		/// <summary>Method for retrieving the second edge from the tail.</summary>
		internal cDS qp()
		{
			// Returns null for both an empty and a one-edge list. The neighbour found is null or
			// the head sentinel.
			cDf help = tail.D(null).D(tail);
			if (help != null)
			{
				return help.i();
			}
			else
			{
				return null;
			}
		}
		/// <summary>Method for retrieving the second link from the tail.</summary>
		internal cDf qA()
		{
			// For a one-edge list this returns the head sentinel, and for an empty list null.
			cDf help = tail.D(null).D(tail);
			if (help != null)
			{
				return help;
			}
			else
			{
				return null;
			}
		}
		/// <summary>Replaces the tail's adjacent link reference by the given link.</summary>
		/// <param name="link">the new adjacent link</param>
		internal void Eh(cDf link)
		{
			// Only the real end link is repointed. The tail sentinel still refers to it, as cDf.Ad
			// needs mid-splice.
			tail.D(null).Ad(tail, link);
		}
		/// <summary>Replaces the head's adjacent link reference by the given link.</summary>
		/// <param name="link">the new adjacent link</param>
		internal void Eo(cDf link)
		{
			head.D(null).Ad(head, link);
		}
		/// <summary>Returns the opposite extremal element to the one specified.</summary>
		/// <param name="element">an element at one end of the sequence.</param>
		/// <returns>the element at the opposite end.</returns>
		internal cDS EK(cDS element)
		{
			// Throws if the list is empty or element is at neither end. A one-edge list returns
			// the same element.
			if (D())
			{
				throw new System.Exception("Cannot search for the opposite element if list is empty!");
			}
			else
			{
				if (head.D(null).i() == element)
				{
					return tail.D(null).i();
				}
				else if (tail.D(null).i() == element)
				{
					return head.D(null).i();
				}
				else
				{
					throw new System.Exception("Element " + element + " is not at one of the ends of the list " + this + "!");
				}
			}
		}
		/// <summary>Test to determine whether the sequence holds different head and tail elements.</summary>
		internal bool qR()
		{
			if (D())
				return false;
			// Also false when the same edge sits at both ends.
			return head.D(null).i() != tail.D(null).i();
		}
		/// <summary>ToString method of the class.</summary>
  		public override string ToString()
		{
			string result = "[";
			Tk c = G();
			while (c.HasNext)
			{
				if (result != "[")
					result = result + ", ";
				result = result + "(" + c.A() + ")";
			}
			return result + "]";
		}
		#endregion

        #region Inner-Classes
        /// <summary>An iterator over the current linear view.</summary> 
		private sealed class LeQ : Tk
		{
			internal cDf previous; // the previous edge link
			internal cDf current; // the current edge link
			private readonly cDk sequence;

			/// <summary>Initializes the iterator to the head link.</summary>
			public LeQ(cDk sequence)
			{
				this.sequence = sequence;
				previous = null;
				current = sequence.head;
			}
			/// <summary>Determines whether the cursor has reached the last position or not</summary>
			/// <returns>TRUE if cursor has not reached the last position (aka 'tail')</returns>
			public bool HasNext
			{
				get
				{
					// D(previous) picks the far neighbour, so iteration follows the current
					// head-to-tail direction even after R().
					return current.D(previous) != sequence.tail;
				}
			}
			/// <summary>Advances the cursor and returns the edge at the new position.</summary>
            /// <returns>A reference to the actual edge.</returns>
			public object A()
			{
				cDf l = current;
				current = current.D(previous);
				previous = l;
				return current.i();
			}
			/// <summary>Removes the current element from the sequence.</summary>
			public void C()
			{
				// Valid only after A(). The cursor steps back one link and unlinks the link past
				// it, so the next A() returns the removed link's follower.
				cDf l = previous;
				previous = previous.D(current);
				current = l;
				current.D(previous).l();
			}
		}
		#endregion
	}
}
