namespace A
{
	/// <summary>
	/// Base class of the graph elements. It holds two links to elements of the same kind
	/// and an array of data slots.
	/// </summary>
	/// <seealso cref="PNM" />
	public class DNM
	{
		/// <summary>
		/// The first link.
		/// </summary>
		internal DNM M;

		/// <summary>
		/// The second link.
		/// </summary>
		internal DNM L;

		/// <summary>
		/// The data slots.
		/// </summary>
		internal object[] O;

        internal DNM()
        {
        }

		/// <summary>
		/// Creates an element with s data slots.
		/// </summary>
		internal DNM(int s)
		{
			Q(s);
		}

		/// <summary>
		/// Returns the first link.
		/// </summary>
        internal virtual DNM F()
		{
			return M;
		}

		/// <summary>
		/// Returns the second link.
		/// </summary>
        internal virtual DNM K()
		{
			return L;
		}

        internal virtual void I(DNM flag)
		{
			this.M = flag;
		}

        internal virtual void D(DNM flag)
		{
			L = flag;
		}

        /// <summary>
        /// Replaces the data slots with s new empty ones, dropping any earlier values.
        /// </summary>
        internal virtual void Q(int s)
		{
			O = new object[s];
		}
	}
}
