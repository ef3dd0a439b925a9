using System;

namespace S
{
	/// <summary>
	/// A list of <c>DPP</c>s managed by an <c>DPn</c>.
	/// </summary>
	/// <remarks>
	/// Stores objects with access both from the front and the end of the list. All elements of another list
	/// can be relinked into this list in constant time.
	/// </remarks>
	internal sealed class DPn
	{
		internal DPX c;

		internal  DPn() {
			c = new DPX(null, null, null);
			c.Vh(c);
			c.L(c);
		}

		internal bool n() {
			return c.W() == c;
		}


		/// <summary>
		/// Returns a <see cref="ez"/> over the objects of this list.
		/// </summary>
		public ez F() {
			return new Enumerator(this);
		}

		/// <summary>
		/// Stores the given <see cref="DPP"/> item into the end of the list.
		/// </summary>
		internal DPX Vb(DPP Node) {
			// Inserting after the last entry appends the node at the end.
			return c.e.Vh(Node);
		}

		internal void Vb(DPX entry) {
			c.e.D(entry);
		}

		/// <summary>
		/// Stores the given <c>DPP</c> at the beginning of the list.
		/// </summary>
		internal DPX VA(DPP Node) {
			return c.Vh(Node);
		}

		internal void VA(DPX entry) {
			c.D(entry);
		}

		/// <summary>
		/// Adds the entries of the given <c>DPn</c> at the end of the list.
		/// </summary>
		internal void Q(DPn list) {
			// Splices after the last entry in constant time; the given list's sentinel still
			// points at the moved entries.
			I().Vh(list);
		}

		internal void Vb(DPn list) {
			c.Vh(list);
		}

		/// <summary>
		/// Reverses the given <c>DPn</c> and adds its entries at the end of the list.
		/// </summary>
		internal void VA(DPn list) {
			// Reverses the given list in place before moving its entries.
			list.X();
			Q(list);
		}

		internal void r(DPn list) {
			list.X();
			Vb(list);
		}

		/// <summary>
		/// Returns the first entry.
		/// </summary>
		internal DPX J() {
			return c.u;
		}

		/// <summary>
		/// Returns the last entry.
		/// </summary>
		internal DPX I() {
			return c.e;
		}

		/// <summary>
		/// Removes and returns the first object in the list.
		/// </summary>
		/// <returns>the first object in the list.</returns>
		internal DPP v() {
			// On an empty list the first entry is the sentinel, so this throws instead of
			// returning its null node.
			DPX entry = c.u;
			if (entry != c) {
				DPP node = entry.L();
				entry.X();
				return node;
			}
			throw new Exception("List is empty! Cannot remove any elements!");
		}

		/// <summary>
		/// Removes and returns the last object in the list.
		/// </summary>
		/// <returns>the last object in the list.</returns>
		internal DPP H() {
			DPX entry = c.e;
			if (entry != c) {
				DPP node = entry.L();
				entry.X();
				return node;
			}
			throw new Exception("List is empty! Cannot remove any elements!");
		}

		/// <summary>
		/// Returns the first object from the list.
		/// </summary>
		internal DPP W() {
			// Returns null on an empty list, since the sentinel holds no node.
			return c.u.L();
		}

		/// <summary>
		/// Returns the last object from the list.
		/// </summary>
		internal DPP D() {
			return c.e.L();
		}

		/// <summary>
		/// Reverses the order of the list.
		/// </summary>
		internal void X() {
			DPX next = null;
			DPX entry = c;
			// Swaps the successor and predecessor of every entry, including the sentinel; stepping
			// through B after the swap moves on to the old successor.
			do {
				next = entry.W();
				entry.Vh(entry.B());
				entry.L(next);
				entry = entry.B();
			} while (entry != c);
		}

		public override string ToString() {
			String text = "[";
			ez cursor = F();
			while (cursor.L) {
				if (text != "[") {
					text = text + ", ";
				}
				text = text + "("+cursor.e() + ")";
			};
			return text+"]";
		}

		/// <summary>
		/// A <c>ez</c> provides all current objects in a <see cref="DPn"/>.
		/// </summary>
		private sealed class Enumerator : ez
		{
			
			internal DPX current;
			private readonly DPn list;

			/// <summary>
			/// The <c>Constructor</c> takes a <see cref="DPn"/> for obtaining the objects.
			/// </summary>
			/// <param name="list">the list.</param>
			public  Enumerator(DPn list) {
				this.list = list;
				current = this.list.c;
			}

			/// <summary>
			/// Returns true as long as not all elements are traversed.
			/// </summary>
			public bool L {
				get { return HasNext; }
			}

			public bool HasNext {
				get {
					return current.u != list.c;
				}
			}

			/// <summary>
			/// Moves to the next entry and returns the referenced <see cref="DPP"/> object.
			/// </summary>
			/// <returns>the referenced <see cref="DPP"/> object</returns>
			public object e() {
				current = current.u;
				return current.L();
			}

			/// <summary>
			/// Removes the current element from the list of elements of the <see cref="DPn"/>
			/// </summary>
			public void w() {
				// Steps back so that the next call to e moves to the entry after the removed one.
				DPX previous = current.e;
				current.X();
				current = previous;
			}
		}
	}
}
