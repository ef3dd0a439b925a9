namespace E
{
	/// Places nodes in a circular fashion around their parent node.
	public class HPj : ye, HPv
	{
		private bool fixedDistance;
		private double distance;
		private sbyte radiusStrategy;
		private double verticalDistance = 40.0;
		private double horizontalDistance = 40.0;


		///Initializes a new instance of the class.
		public HPj() : this(false, 1.0, HPd.pKk, 40, 40)
		{
		}

		///Initializes a new instance of the class.
		public HPj(bool fixedChildDistance, double instanceDistance, HPd strategy, double vertical, double horizontal)
		{
			fixedDistance = fixedChildDistance;
			verticalDistance = vertical;
			horizontalDistance = horizontal;
			// The property setter is used here rather than the field so that a distance that is
			// not positive is rejected at construction time.
			J = instanceDistance;
			i = strategy;
		}

		///
		protected override sbyte IW(SN node)
		{
			if(fixedDistance)
			{
				return 0;
			}
			// A fixed distance is reported as 0 and a free distance as 3.
			return 3;
		}

		/// Determines whether the children of a node are always equally
		/// spaced on the orbit.
		public virtual bool l
		{
			set
			{
				fixedDistance = value;
			}
			get{ return fixedDistance; }
		}

		/// Determines the default horizontal distance between nodes.
		public virtual double m
		{
			set
			{
				horizontalDistance = value;
			}
			get{ return horizontalDistance; }
		}

		/// Determines the default vertical distance between nodes.
		public virtual double t
		{
			set
			{
				verticalDistance = value;
			}
			get{ return verticalDistance; }
		}

		/// Gets or sets the distance between nodes; must be positive.
		public virtual double J
		{
			set
			{
				if(value <= 0)
				{
					throw new System.ArgumentException();
				}
				distance = value;
			}
			get{ return distance; }
		}


		/// Gets or sets how the radii of consecutive circles are computed. 
		public virtual HPd i
		{
			
			get
			{
				return (HPd)radiusStrategy;
			}
			set
			{
				radiusStrategy = (sbyte)value;
			}
		}

		///
		public virtual System.Collections.IComparer Ib()
		{
			// Children are compared by height when the distance is fixed and by width otherwise.
			return new HPy.pcT(!l);
		}
	}
}
