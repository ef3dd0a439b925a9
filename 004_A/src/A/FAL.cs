namespace A
{
	using zaldaNia.jalsaTro.Algorithms;	
	
	/// <summary>
	/// Simple list based implementation of GAL holding a sequence of
	/// points and two end points.
	/// </summary>
	public class FAL : GAL 
	{
		/// <summary>
		/// Points of the shape.
		/// </summary>
		private XFL points;
		/// <summary>
		/// The first end point of the shape.
		/// </summary>
		private DH sourcePoint;
		/// <summary>
		/// The second end point of the shape.
		/// </summary>
		private DH targetPoint;

		/// <summary>
		/// Constructs an empty instance.
		/// </summary>
		public FAL() 
		{
			// Both end points start as DH.M until they are set.
			sourcePoint = DH.M;
			targetPoint = DH.M;
			points = new XFL( 5 );
	    }
	    
		/// <summary>
		/// Copies entries from another instance.
		/// </summary>
		/// <param name="other">Specifies the instance to obtain data from.</param>
		public FAL( GAL other ) : this() 
		{
			for ( int i = 0; i < other.J(); i++ ) 
			{
				// The DH values are added as they are; replacing points later through P stores new
				// DH instances.
				this.points.H( other.Z( i ) );
			}
			sourcePoint = other.T;
			targetPoint = other.Q;
		}
		
		/// <summary>
		/// Number of points.
		/// </summary>
		public virtual int J() 
		{		
			return points.Count;
		}
		
		/// <summary>
		/// Returns the point at the given index.
		/// </summary>
		public virtual DH Z( int index ) 
		{		
			return (DH) this.points.EM( index );
		}

		/// <summary>
		/// Replaces the point at the passed position.
		/// </summary>
		/// <param name="index">Specifies the position.</param>
		/// <param name="x">Specifies a new point' x coordinate.</param>
		/// <param name="y">Specifies a new point' y coordinate.</param>
		public virtual void P( int index, double x, double y ) 
		{
			// Replaces the point by a new instance instead of changing the stored one.
			this.points.MM( index, new DH( x, y ) );
		}
		
		/// <summary>
		/// Appends a point to the list of points.
		/// </summary>
		/// <param name="x">Specifies a new point' x coordinate.</param>
		/// <param name="y">Specifies a new point' y coordinate.</param>
		public virtual void O( double x, double y ) 
		{
			this.points.H( new DH( x, y ) );
		}
		
		/// <summary>
		/// Clears the list of points.
		/// </summary>
		public virtual void K() 
		{
			points.Clear();
		}
		
		/// <summary>
		/// The first end point of the shape.
		/// </summary>
		public virtual DH T 
		{
			get 
			{
				return sourcePoint;
			}	
			set 
			{
				sourcePoint = value;
			}
		}
		
		/// <summary>
		/// The second end point of the shape.
		/// </summary>
		public virtual DH Q 
		{
			get 
			{
				return targetPoint;
			}
			set 
			{
				targetPoint = value;
			}
		}
	}
}
