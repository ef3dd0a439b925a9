namespace W
{
	/// <summary>
	/// Used within the max-flow routines.
	/// </summary>
	internal sealed partial class KwJ
	{
		public Kz[] Q;

		public int y;

		public int B;

		public int N;

		/// <summary>
		/// Capacity is kept in y; Q stays null until an edge is added.
		/// </summary>
		public KwJ(int capacity)
		{
			x = new se();
			y = capacity;
		}

		public KwJ(Kz edge, int capacity): this(capacity)
		{
			x.Add(edge);
			// Q is rebuilt from the list on each add so it always mirrors the edges in insertion
			// order.
			Q = (Kz[])x.X(new Kz[1]);
		}

		public int b()
		{
			return y;
		}

		public void a(int capacity)
		{
			y = capacity;
		}

		public void b(Kz edge)
		{
			x.Add(edge);
			Q = (Kz[])x.X(new Kz[x.W]);
		}

		public sK d()
		{
			return x.d();
		}

		public Kz[] a()
		{
			return Q;
		}

		public int c()
		{
			return B;
		}

		public void b(int value)
		{
			B = value;
		}

		/// <summary>
		/// Returns the other edge for the given edge.
		/// </summary>
		/// <param name="edge">the given edge.</param>
		/// <returns>the other edge.</returns>
		public Kz a(Kz edge)
		{
			if ((object)Q[0] != (object)edge)
			{
				return Q[0];
			}
			return Q[1];
		}
	}
}
