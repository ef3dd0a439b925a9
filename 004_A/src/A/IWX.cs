namespace A
{

	/// <summary>
	/// A row of a <seealso cref="TWX"/> partition grid.
	/// </summary>
	public class IWX : System.IComparable
	{
		private TWX grid;
		private double minimumSize;
		private double firstInset;
		private double secondInset;
		private double computedSize;
		private double position;
		private double ratio;
		private int index;
		private double originalSize;
		private double originalPosition;
		private bool reorderable = true;
		/// <summary>
		/// Rows are created only by the grid, which gives each one its index.
		/// </summary>
		internal IWX(int index, TWX grid)
		{
			this.index = index;
			this.grid = grid;
		}
		/// <summary>
		/// Returns the zero-based index of this row.
		/// </summary>
		/// <returns> the index of this row </returns>
		public virtual int I
		{
			get
			{
				return index;
			}
		}
		/// <summary>
		/// Sets a new index.
		/// </summary>
		internal virtual void Q(int newIndex)
		{
			index = newIndex;
		}
		/// <summary>
		/// Compares this row with another row by their indexes.
		/// </summary>
		public virtual int CompareTo(object o)
		{
			int otherIndex=((IWX) o).index;
			if (index < otherIndex)
			{
				return -1;
			}
			else if (index == otherIndex)
			{
				return 0;
			}
			else
			{
				return 1;
			}
		}
		public virtual double K
		{
			get
			{
				return minimumSize;
			}
			// Zero is allowed; negative values throw.
			set
			{
				if (value < 0d)
				{
					throw new System.ArgumentException();
				}
				minimumSize = value;
			}
		}
		public virtual double Z
		{
			get
			{
				return firstInset;
			}
			set
			{
				if (value < 0d)
				{
					throw new System.ArgumentException();
				}
				firstInset = value;
			}
		}
		public virtual double M
		{
			get
			{
				return secondInset;
			}
			set
			{
				if (value < 0d)
				{
					throw new System.ArgumentException();
				}
				secondInset = value;
			}
		}
		public virtual double D
		{
			get
			{
				return computedSize;
			}
			set
			{
				computedSize = value;
			}
		}
		public virtual double V
		{
			get
			{
				return originalPosition;
			}
			set
			{
				originalPosition = value;
			}
		}
		public virtual double J
		{
			get
			{
				return originalSize;
			}
			set
			{
				originalSize = value;
			}
		}
		public virtual double RX
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}
		/// <summary>
		/// A value between zero and one.
		/// </summary>
		/// <exception cref="System.ArgumentException"> if the value is outside that range </exception>
		public virtual double XX
		{
			get
			{
				return ratio;
			}
			// Both bounds are inclusive, so 0 and 1 are accepted.
			set
			{
				if (value < 0d || value > 1d)
				{
					throw new System.ArgumentException();
				}
				ratio = value;
			}
		}
		/// <summary>
		/// Whether the position of this row in the order of rows may be changed.
		/// </summary>
		public virtual bool YX
		{
			get
			{
				return reorderable;
			}
			set
			{
				reorderable = value;
			}
		}
	}
}
