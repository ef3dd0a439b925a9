namespace H
{
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed class EdgePairCursor : CCz
	{
		private YU cursor;
		private bool valid;
		public EdgePairCursor(YU edges)
		{
			cursor = edges;
			cursor.I();
			// Validity is cached from the underlying cursor and refreshed after every move.
			valid = cursor.g;
		}
		/// <summary>
		/// Rejects a null array, an array shorter than 2, or an invalid state before reading
		/// anything. Element 0 is read before Px and element 1 after it.
		/// </summary>
		public void gF(YC[] pair)
		{
			if (pair == null)
			{
				throw new System.ArgumentException("Parameter == null");
			}
			if (pair.Length < 2)
			{
				throw new System.ArgumentException("Parameter Array Size < 2");
			}
			if (!valid)
			{
				throw new System.Exception("Cursor is not valid");
			}
			pair[0] = cursor.v;
			cursor.Px();
			pair[1] = cursor.v;
			cursor.PF();
		}
		public bool Ok
		{
			get
			{
				return valid;
			}
		}
		public void e()
		{
			cursor.e();
			valid = cursor.g;
		}
		public void g()
		{
			cursor.g();
			valid = cursor.g;
		}
		public void I()
		{
			cursor.I();
			valid = cursor.g;
		}
		public void n()
		{
			cursor.n();
			valid = cursor.g;
		}
		/// <summary>
		/// Allocates a new two-element array on every read, so callers may keep the result.
		/// </summary>
		public object Current
		{
			get
			{
				YC[] pair = new YC[2];
				gF(pair);
				return pair;
			}
		}
		public int Size
		{
			get
			{
				return cursor.k;
			}
		}
	}
}
