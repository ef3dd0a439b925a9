namespace zaldaNia.Layout.SeriesParallel
{
	/// <summary>
	/// This class provides all layout attributes necessary for the edges by using accessors.
	/// </summary>
	/// <remarks>
	/// In general, the edge layout consists of <b>3 parts</b>: 
	/// <list><item>the first line segment behind the source node,</item>
	/// <item>the middle part of the edge,</item>
	/// <item>finally the last line segment to arrows at the target node.</item>
	/// </list><para>
	/// Each of these parts has set a minimum length which accessors can be used to set up (if necessary).
	/// </para>
	/// </remarks>
	public class EdgeLayoutDescriptor
	{
		private double minimumLength;
		/// <summary>
		/// The first and last segments start at 15 and the overall minimum length starts at 0.
		/// </summary>
		private double minimumFirstSegmentLength = 15.0;
		private double minimumLastSegmentLength = 15.0;

		/// <summary>
		/// Sets/returns the minimum length an edge tries to keep.
		/// <p>
		/// Setting a minimum length of <c>25.0</c> indicates
		/// that the algorithm tries to keep the length of an edge cannot be shortened
		/// below the specified length.
		/// </p>
		/// <p>
		/// Default is <c>0.0</c>.
		/// </p>
		/// </summary>
		/// <returns> the minimum length. </returns>
		public virtual double MinimumLength
		{
			get
			{
				return minimumLength;
			}
			set
			{
				// Negative values are rejected, and the message is empty, unlike the other
				// setters.
				if (value < 0.0)
				{
					throw new System.ArgumentException();
				}
				minimumLength = value;
			}
		}

		/// <summary>
		/// Sets/returns the minimum length of the first segment of an edge.
		/// <p>
		/// Default is <c>15.0</c>.
		/// </p>
		/// </summary>
		/// <returns> the minimum length of the first segment. </returns>
		public virtual double MinimumFirstSegmentLength
		{
			get
			{
				return minimumFirstSegmentLength;
			}
			set
			{
				if (value < 0.0)
				{
					throw new System.ArgumentException("Negative minimum first segment length: " + value.ToString());
				}
				minimumFirstSegmentLength = value;
			}
		}

		/// <summary>
		/// Sets/returns the minimum length of the last segment of an edge.
		/// <p>
		/// Default is <c>15.0</c>.
		/// </p>
		/// </summary>
		/// <returns> the minimum length of the last segment. </returns>
		public virtual double MinimumLastSegmentLength
		{
			get
			{
				return minimumLastSegmentLength;
			}
			set
			{
				if (value < 0.0)
				{
					throw new System.ArgumentException("Negative minimum last segment length: " + value.ToString());
				}
				minimumLastSegmentLength = value;
			}
		}

		/// <summary>
		/// Creates a new descriptor with the same attributes as this one.
		/// </summary>
		public virtual EdgeLayoutDescriptor CreateCopy()
		{
			// Each value is copied through its setter, which accepts it again because it was
			// already checked as non-negative.
			EdgeLayoutDescriptor ret = new EdgeLayoutDescriptor();
			ret.MinimumFirstSegmentLength = MinimumFirstSegmentLength;
			ret.MinimumLastSegmentLength = MinimumLastSegmentLength;
			ret.MinimumLength = MinimumLength;
			return ret;
		}
	}
}
