namespace A
{
	using System;
	
	using zaldaNia.jalsaTro.Algorithms;
	
	/// <summary>
	/// Object for denoting directions.
	/// </summary>
	/// <seealso cref="MOL.W"/>
	/// <seealso cref="MOL.L"/>
	/// <seealso cref="MOL.M"/>
	/// <seealso cref="MOL.J"/>
	public sealed class MOL 
	{
		private readonly int value;

		private MOL( int value ) 
		{
			this.value = value;
		}

		/// <summary>
		/// Up direction.
		/// </summary>
		public static readonly MOL W = new MOL( 0 );
		/// <summary>
		/// Right direction.
		/// </summary>
		public static readonly MOL L = new MOL( 1 );
		/// <summary>
		/// Down direction.
		/// </summary>
		public static readonly MOL M = new MOL( 2 );
		/// <summary>
		/// Left direction.
		/// </summary>
		public static readonly MOL J = new MOL( 3 );

		/// <summary>
		/// Direction right of this instance.
		/// </summary>
		public MOL P 
		{
			get 
			{
				// Turns clockwise: up to right to down to left to up.
				switch ( value ) 
				{
					case 0: return L;
					case 1: return M;
					case 2: return J;
					case 3: return W;
				}

				// Unreachable, because only the four instances above exist and the constructor is
				// private.
				throw new ArgumentException( "Invalid direction: " + value );
			}
		}

		/// <summary>
		/// Direction left of this instance.
		/// </summary>
		public MOL O 
		{
			get 
			{
				switch ( value ) 
				{
					// Turns counterclockwise, the reverse of P.
					case 0: return J;
					case 1: return W;
					case 2: return L;
					case 3: return M;
				}
				
				throw new ArgumentException( "Invalid direction: " + value );
			}
		}

		/// <summary>
		/// Inverse direction.
		/// </summary>
		public MOL K 
		{
			get 
			{
				switch ( value ) 
				{
					// Adds two steps: up and down are swapped, and so are left and right.
					case 0: return M;
					case 1: return J;
					case 2: return W;
					case 3: return L;
				}
				throw new ArgumentException( "Invalid direction: " + value );
			}
		}

		/// <summary>
		/// Determines whether this direction points to the left
		/// or to the right.
		/// </summary>
		public bool T 
		{
			get 
			{
				// Odd values are the horizontal directions.
				return value == 1 || value == 3;
			}
		}

		/// <summary>
		/// Determines whether this direction points to top or to down.
		/// </summary>
		public bool Q 
		{
			get 
			{
				// Even values are the vertical directions.
				return value == 0 || value == 2;
			}
		}

		/// <summary>
		/// Returns this orientation as an integer value. This value is in
		/// range [0,4) and all direction objects can be obtained by interating
		/// through this range.
		/// </summary>
		/// <returns>This direction as an integer value.
		/// </returns>
		public int I() 
		{
			return value;
		}
		
		/// <summary>
		/// Overwritten to return a human readable representation
		/// of an object instance.
		/// </summary>
		/// <returns>String which represents the object instance.
		/// </returns>
		public override String ToString() 
		{
			switch ( value ) 
			{
				case 0: return "^";
				case 1: return ">";
				case 2: return "A.SQM";
				case 3: return "<";
			}
			
			throw new ArgumentException( "Invalid direction: " + value );
		}
	}
}
