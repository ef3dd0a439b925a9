namespace b
{
	/// <summary>
	/// Default description for edge layout requirements used in orthogonal layouts.
	/// </summary>
	public class Yqi
	{
		/// <summary>
		/// All three distances default to 15.
		/// </summary>
		private double minimumSegmentLength = 15d;
		private double minimumEdgeDistance = 15d;
		private double minimumNodeDistance = 15d;

		public virtual double H
		{
			set
			{
				minimumSegmentLength = value;
			}
			get
			{
				return minimumSegmentLength;
			}
		}

		public virtual double t
		{
			set
			{
				minimumEdgeDistance = value;
			}
			get
			{
				return minimumEdgeDistance;
			}
		}

		public virtual double u
		{
			set
			{
				minimumNodeDistance = value;
			}
			get
			{
				return minimumNodeDistance;
			}
		}

		/// <summary>
		/// Makes a copy of this instance. </summary>
		/// <returns> copy </returns>
		public virtual Yqi Copy()
		{
			Yqi copy = new Yqi();
			copy.H = H;
			copy.t = t;
			copy.u = u;
			return copy;
		}
	}
}
