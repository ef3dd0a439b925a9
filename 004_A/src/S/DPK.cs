using System;

namespace S
{
	/// <summary>
	/// List of linked edges of a node.
	/// </summary>
	/// <remarks>
	/// <seealso cref="DPu"/>
	/// </remarks>
	internal sealed class DPK
	{
		private DPu first;
		private DPu last;

		/// <summary>
		/// Two sentinels bracket the list, so an empty list is just first linked to last.
		/// </summary>
		internal  DPK() {
			first = new DPu(null, null, null);
			last = new DPu(null, null, first);
			first.dl(0, last);
		}

		internal bool H() {
			return first.P(null) == last;
		}

		/// <summary>
		/// Cuts the sentinels off from any links they held; it is used after those links were moved
		/// into another list.
		/// </summary>
		internal void M() {
			first.dl(0, last);
			first.dl(1, (DPu) null);
			last.dl(1, first);
			last.dl(0, (DPu) null);
		}

		/// <summary>
		/// Swapping the sentinels reverses the list in constant time, since links are
		/// direction-free.
		/// </summary>
		internal void E() {
			DPu swap = first;
			first = last;
			last = swap;
		}

		/// <summary>
		/// Returns a <see cref="ez"/> for the edges represented by this <see cref="DPK"/>.
		/// </summary>
		public ez W() {
			return new Enumerator(this);
		}

		/// <summary>
		/// Stores the given edge at the end of the list.
		/// </summary>
		internal DPu VO(DPR edge) {
			DPu link = new DPu(edge, null, null);
			VO(link);
			return link;
		}

		/// <summary>
		/// Adds the given link at the end of the list.
		/// </summary>
		internal void VO(DPu link) {
			// The last real link is found by stepping from the last sentinel; the new link goes
			// between it and its other neighbour.
			DPu neighbour = last.P(null).P(last);
			last.P(null).dl(neighbour, link);
		}

		/// <summary>
		/// Stores the given edge at the front of the list.
		/// </summary>
		internal DPu VS(DPR edge) {
			DPu link = new DPu(edge, null, null);
			VR(link);
			return link;
		}

		/// <summary>
		/// Adds the given link to the front of the list.
		/// </summary>
		internal void VR(DPu link) {
			first.dl(null, link);
		}

		internal void VO(DPK list) {
			DPu neighbour = last.P(null).P(last);
			last.P(null).du(neighbour, list);
		}

		internal void VS(DPK list) {
			first.du(null, list);
		}

		/// <summary>
		/// Reverses the given list and then splices it at the end.
		/// </summary>
		internal void VR(DPK list) {
			list.E();
			VO(list);
		}

		internal void Vw(DPK list) {
			list.E();
			VS(list);
		}

		/// <summary>
		/// Stops at the first match; if the edge is absent, the last element visited is removed
		/// instead.
		/// </summary>
		internal void Vw(DPR edge) {
			ez cursor = W();
			while (cursor.L && (cursor.e() != edge)) {}
			cursor.w();
		}

		/// <summary>
		/// Returns the first link of the list.
		/// </summary>
		internal DPu P() {
			return first.P(null);
		}

		/// <summary>
		/// Return the last <see cref="DPu"/> of the list.
		/// </summary>
		internal DPu J() {
			return last.P(null);
		}

		/// <summary>
		/// Returns the first sentinel.
		/// </summary>
		internal DPu Z() {
			return first;
		}

		/// <summary>
		/// Returns the last sentinel.
		/// </summary>
		internal DPu HA() {
			return last;
		}

		/// <summary>
		/// Retrieves the first element in the list.
		/// </summary>
		internal DPR HH() {
			return first.P(null).fp();
		}

		/// <summary>
		/// Gets the last element in the list.
		/// </summary>
		internal DPR HT() {
			return last.P(null).fp();
		}

		/// <summary>
		/// Returns the second element in the list.
		/// </summary>
		internal DPR HM() {
			// Throws on an empty list, because the first sentinel's neighbour is then the last
			// sentinel, whose element is null.
			DPu link = first.P(null);
			if (link != null) {
				link = link.P(first);
			}
			return link.fp();
		}

		internal DPu HS() {
			DPu link = first.P(null);
			if (link != null) {
				link = link.P(first);
			}
			return link;
		}

		/// <summary>
		/// Returns the predecessor of the last entry.
		/// </summary>
		internal DPR HR() {
			DPu link = last.P(null).P(last);
			return link != null ? link.fp() : null;

		}

		internal DPu Hu() {
			DPu link = last.P(null).P(last);
			return link != null ? link : null;
		}

		/// <summary>
		/// Links the given link to the last entry of the list.
		/// </summary>
		internal void VS(DPu link) {
			last.P(null).du(last, link);
		}

		/// <summary>
		/// Links the given link to the first entry of the list.
		/// </summary>
		internal void Vw(DPu link) {
			first.P(null).du(first, link);
		}

		/// <summary>
		/// Returns the element at the other end of the list than the given element.
		/// </summary>
		internal DPR VR(DPR edge) {
			if (!H()) {
				if (first.P(null).fp() == edge) {
					return last.P(null).fp();
				} else {
					if (last.P(null).fp() == edge) {
						return first.P(null).fp();
					} else {
						throw new Exception("Element " + edge + " is not at one of the ends of the list " + this + "!");
					}
				}
			} else {
				throw new Exception("Cannot search for the opposite element if list is empty!");
			}
		}

		/// <summary>
		/// Two ends count as different only if their edges differ, so a one-edge list and a list
		/// with the same edge at both ends both give false.
		/// </summary>
		internal bool Hg() {
			return !(H() || (first.P(null).fp() == last.P(null).fp()));
		}

		/// <summary>
		/// Gets the string representation of this <see cref="DPK"/>.
		/// </summary>
		/// <returns>The string representation of this <see cref="DPK"/>.</returns>
		public override string ToString() {
			String res = "[";
			ez cursor = W();
			while (cursor.L) {
				if (res != "[") {
					res = res + ", ";
				}
				res = res + "("+cursor.e() + ")";
			};
			return res+"]";
		}

		/// <summary>
		/// Provides a <see cref="ez"/> for the edges represented by this <see cref="DPK"/>.
		/// </summary>
		private sealed class Enumerator : ez
		{
			internal DPu previous;
			internal DPu  current;
			private readonly DPK list;

			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="list">The list.</param>
			public  Enumerator(DPK list) {
				this.list = list;
				previous = null;
				current = this.list.first;
			}

			/// <summary>
			/// Returns true as long as the enumerator did not traverse over the last entry of the list.
			/// </summary>
			public bool L {
				get { return HasNext; }
			}

			public bool HasNext {
				get {
					// Links store no direction, so the previous link is needed to decide which
					// neighbour is next.
					return current.P(previous) != list.last;
				}
			}

			/// <summary>
			/// Moves to the next link and returns its element.
			/// </summary>
			public object e() {
				DPu old = current;
				current = current.P(previous);
				previous = old;
				return current.fp();
			}

			/// <summary>
			/// Removes the current element of this enumerator.
			/// </summary>
			public void w() {
				// Steps back to the previous link, then unlinks the one that was current.
				DPu link = previous;
				previous = previous.P(current);
				current = link;
				current.P(previous).fO();
			}
		}
	}
}
