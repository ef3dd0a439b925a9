#region Using directives

using System;

#endregion


namespace A{
	/// <summary>
	/// a position data item for an object at a side
	/// </summary>
	internal class CAY : SFX
	{
		/// <summary>
		/// The side values are 0, -1, 1 and 2, plus H = -2.
		/// </summary>
		public const sbyte aiu = 0;
        public const sbyte aiv = -1;
        public const sbyte aiw = 1;
        public const sbyte aix = 2;
        public const sbyte H = -2;

		private object item;
		private int ithpos;
		private sbyte side;
		private int tpos;
		
		/// <summary>
		/// The t-position defaults to 0.
		/// </summary>
		public CAY(sbyte side, object item, int ithposition) : this(side, item, ithposition, 0)
		{
		}
		private int weight = 1;
        /// <summary>
        /// creates a new position data item constructed with given arguments.
        /// </summary>
        public CAY(sbyte side, object item, int ithposition, int tposition)
		{
			this.item = item;
			ithpos = ithposition;
			this.side = side;
			this.tpos = tposition;
		}

		/// <summary>
		/// property accessor - the t-position
		/// </summary>
		public virtual int U()
		{
			return tpos;
		}

        /// <summary>
        /// property accessor - the weight, at least 1
        /// </summary>
        public virtual int T
        {
            get { return weight; }
            set
            {
                // Weights below 1 are raised to 1, so the weight is always at least 1.
                if (value < 1)
                {
                    weight = 1;
                }
                else
                {
                    weight = value;
                }
            }
        }
    
        
		/// <summary>
		/// property accessor - the side
		/// </summary>
		public virtual sbyte S()
		{
			return side;
		}
    
		/// <summary>
		/// property accessor - the item
		/// </summary>
		public virtual Object R()
		{
			return item;
		}

		/// <summary>
		/// property accessor - the i-th position
		/// </summary>
		public virtual int W()
		{
			return ithpos;
		}
	}
}
