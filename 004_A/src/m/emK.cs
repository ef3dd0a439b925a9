using System;


namespace m
{
	/// <summary>
	/// A data type representing one element of the sweep line. 
	/// Each element has a position, a lower and an upper bound, a type and a unique id.
	/// </summary>
	internal sealed class emK
	{
		private double position;
		private double lowerBound;
		private double upperBound;
		private sbyte type;
		private long id;
		private object edgeInfo;
		public eB B;
		public eB ccj;

		/// <summary>
		/// Creates a new SweepLineElement instance.
		/// </summary>
		/// <param name="position">Position of the SweepLineElement.</param>
		/// <param name="lowerBound">Lower bound of the SweepLineElement.</param>
		/// <param name="upperBound">Upper bound of the SweepLineElement.</param>
		/// <param name="type">Type of the SweepLineElement.</param>
		/// <param name="id">Unique id for the SweepLineElement</param>
		public emK( double position, double lowerBound, double upperBound, sbyte type, long id )
		{
			this.position = position;
			this.lowerBound = lowerBound;
			this.upperBound = upperBound;
			this.type = type;
			this.id = id;
			B = new eB( );
			ccj = new eB( );
		}

		/// <summary> Test for logical equality </summary>
		/// <returns> true, if both <code>SweepLineElements</code> are equal (i.e. have the same id)
		/// 		false otherwise.
		/// </returns>
		/// <param name="o">
		/// the SweepLineElement that should be tested for being the same as
		/// <code>this</code>
		/// </param>
		public override bool Equals( object o )
		{
			// Equality rests only on the id, so two elements with different bounds but the same id
			// are equal.
			return o is emK && ( ( emK ) o ).id == id;
		}

		/// <summary> The hash code for this SweepLineElement is defined by its id.</summary>
		/// <returns> a hash code value for this object.</returns>
		public override int GetHashCode( )
		{
			// Folds the 64-bit id into 32 bits the way equal ids must hash alike; for example an
			// id of 0x1_00000002 gives 1 ^ 2 = 3.
			return ( ( int ) ( this.id ^ ( ( long ) ( ( ulong ) this.id >> 32 ) ) ) );
		}

		/// <summary>
		/// Adds the element either to the left or to the right list of attached elements.
		/// </summary>
		/// <param name="left">determines whether to add to the left list (<code>true</code>) or
		/// to the right list (<code>false</code>)</param>
		/// <param name="item">Element to be added.</param>
		public void Fn( bool left, emK item )
		{
			// The left and right lists accept both elements and edges, so readers of B and ccj
			// must handle both kinds.
			if ( left )
			{
				this.B.Add( item );
			}
			else
			{
				this.ccj.Add( item );
			}
		}

		/// <summary>
		/// Adds the edge to either the right or left list of attached elements.
		/// </summary>
		/// <param name="left">determines whether to add to the left list (<code>true</code>) or
		/// to the right list (<code>false</code>)</param>
		/// <param name="edge">The attached edge.</param>
		public void Fn( bool left, xx edge )
		{
			if ( left )
			{
				this.B.Add( edge );
			}
			else
			{
				this.ccj.Add( edge );
			}
		}

		/// <summary>
		/// Gets the associated EdgeInfo.
		/// </summary>
		/// <returns>The associated EdgeInfo.</returns>
		public object c( )
		{
			return this.edgeInfo;
		}

		/// <summary>
		/// Sets the associated EdgeInfo.
		/// </summary>
		/// <param name="info">The associated EdgeInfo.</param>
		public void a( object info )
		{
			this.edgeInfo = info;
		}

		/// <summary>
		/// The position of this SweepLineElement.
		/// </summary>
		public double d( )
		{
			return this.position;
		}

		/// <summary>
		/// The lower bound of this SweepLineElement.
		/// </summary>
		public double b( )
		{
			return this.lowerBound;
		}

		/// <summary>
		/// The upper bound of this SweepLineElement.
		/// </summary>
		public double f( )
		{
			return this.upperBound;
		}

		/// <summary>
		/// The type of this SweepLineElement.
		/// </summary>
		public sbyte a( )
		{
			return this.type;
		}

		/// <summary>
		/// The id of this SweepLineElement.
		/// </summary>
		public long e( )
		{
			return this.id;
		}

		/// <summary>
		/// A String that textually represents this SweepLineElement and its attributes. 
		/// </summary>
		/// <returns> The String will have either the type OPEN or CLOSE, and then will
		/// contain the position-, lowerbound- and upperbound value and the id.
		/// </returns>
		public override string ToString( )
		{
			// Any type other than 8 prints as CLOSE.
			return ( ( this.type == 8 ) ? "OPEN;" : "CLOSE;" ) + this.position + ";[" + this.lowerBound + ".." + this.upperBound + "];#" + this.id;
		}
	}
}
