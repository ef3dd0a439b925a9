namespace p
{
	/// <summary>
	/// Represents an indexed list of <see cref="WO"/> items that forwards lookups to a
	/// <see cref="GWf"/> instance.
	/// </summary>
	public class NodeList : GWf
	{
		/// <summary>
		/// The underlying items.
		/// </summary>
		private WX items;

		/// <summary>
		/// The instance lookups are forwarded to.
		/// </summary>
		private GWf listEnumerator;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:NodeList"/> class.
		/// </summary>
		internal NodeList()
			: this(new WX(0), new EmptyListEnumerator())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:NodeList"/> class.
		/// </summary>
		/// <param name="items">The items.</param>
		/// <param name="newEdgeItemAccessor">The instance lookups are forwarded to.</param>
		internal NodeList(WX items, GWf newEdgeItemAccessor)
		{
			// The list is used as given, so later changes made through the caller's reference show
			// up in size and item.
			this.items = items;
			listEnumerator = newEdgeItemAccessor;
		}

		/// <summary>
		/// Returns the size of this list.
		/// </summary>
		/// <returns>the number of items this list contains.</returns>
		public virtual int size()
		{
			return items.Count;
		}

		/// <summary>
		/// Returns the item at the specified position.
		/// </summary>
		/// <param name="index">the item index.</param>
		/// <returns>the <see cref="WO"/> instance at the given index.</returns>
		/// <exception cref="System.IndexOutOfRangeException">if the index is out of range.</exception>
		public virtual WO item(int index)
		{
			try
			{
				return (WO) items.H(index);
			}
			catch (System.IndexOutOfRangeException)
			{
				// Only the message changes: the exception type stays the same, so callers that
				// catch IndexOutOfRangeException still work. For example, index 5 on a list of 3
				// reports "Index: 5, Size: 3".
				throw new System.IndexOutOfRangeException("Index: " + index + ", Size: " + items.Count);
			}
		}

		/// <summary>
		/// Forwards the lookup to the underlying instance.
		/// </summary>
		public virtual GWQ bY(GZ key)
		{
			// The item list is never consulted here; the result depends only on the forwarding
			// instance.
			return listEnumerator.bY(key);
		}

		/// <summary>
		/// Forwards the lookup to the underlying instance.
		/// </summary>
		public virtual GWk bV(Wc key)
		{
			return listEnumerator.bV(key);
		}

		/// <summary>
		/// Forwards the lookup to the underlying instance.
		/// </summary>
		public virtual GGZ bW(Qn key)
		{
			return listEnumerator.bW(key);
		}

		/// <summary>
		/// Forwards the lookup to the underlying instance.
		/// </summary>
		public virtual GWc bb(iZ key)
		{
			return listEnumerator.bb(key);
		}

		/// <summary>
		/// A <see cref="GWf"/> that returns <c>null</c> for every lookup.
		/// </summary>
		private sealed class EmptyListEnumerator : GWf
		{
			/// <summary>
			/// Backs the parameterless constructor, so every lookup on an empty list returns null
			/// instead of throwing.
			/// </summary>
			public EmptyListEnumerator()
			{
			}

			public GWk bV(Wc key)
			{
				return null;
			}

			public GWQ bY(GZ key)
			{
				return null;
			}

			public GGZ bW(Qn key)
			{
				return null;
			}

			public GWc bb(iZ key)
			{
				return null;
			}
		}
	}
}
