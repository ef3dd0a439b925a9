using System.Collections;


namespace m
{
	internal sealed class emD : IComparer
	{
		private ex center;

		/// <summary>
		/// Creates a comparer that compares distances to the given center.
		/// </summary>
		/// <param name="center">the fixed center point</param>
		public emD( ex center )
		{
			this.center = center;
		}

		/// <summary>
		/// Sets the center point the distances are measured to.
		/// </summary>
		/// <param name="center">the fixed center point</param>
		public void a(ex center)
		{
			this.center = center;
		}
		/// <summary>
		/// Compares the distance of two elements to the fixed center point. 
		/// </summary>
		/// <returns>-1 if o1 is closer to center, 1 if o2 is closer, 0 if they are at the same distance.</returns>
		public int Compare(object o1, object o2)
		{
			// A null element counts as smaller than any non-null one and equal to another null, so
			// nulls sort first.
			xx pos1 = ( xx ) o1;
			xx pos2 = ( xx ) o2;

			double dist1;
			double dist2;

			if ( pos1 != null )
			{
				if ( pos2 != null )
				{
					// The distance is taken along a single axis picked per element, so a mixed
					// list compares one element's vertical offset against another's horizontal
					// offset.
					if ( pos1.aa( ) )
					{
						dist1 = iB.Wj.W( pos1.s( ) - center.y, 'α', 984 );
					}
					else
					{
						dist1 = iB.Wj.W( pos1.r( ) - center.w, 'Ϣ', 907 );
					}

					if ( pos2.aa( ) )
					{
						dist2 = iB.Wj.W( pos2.s( ) - center.y, 'ό', 933 );
					}
					else
					{
						dist2 = iB.Wj.W( pos2.r( ) - center.w, 'Â', 171 );
					}
				}
				else
				{
					return 1;
				}
			}
			else
			{
				if ( pos2 != null )
				{
					return -1;
				}
				else
				{
					return 0;
				}
			}


			// Only the computed distances decide the order; equal distances keep no further
			// tie-break.
			if ( dist1 < dist2 )
			{
				return -1;
			}
			else if ( dist1 > dist2 )
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
	}
}
