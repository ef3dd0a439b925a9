using System;


namespace E{

	/// <summary>
	/// Models the logical placement of a node in a grid.
	/// </summary>
	internal sealed class AoE : ICloneable
	{
		
		/// <summary>
		/// Return the logical, zero-based vertical position of this object.
		/// </summary>
		/// <returns>The logical vertical position of this object.</returns>
		public int a()
		{
			return this.V;
		}
		/// <summary>
		///Return the logical, zero-based horizontal position of this object.
		/// </summary>
		/// <returns>The logical horizontal position of this object.</returns>
		public int b()
		{
			return this.G;
		}

		/// <summary>
		///Create a clone of this object. 
		/// </summary>
		/// <returns>The clone.</returns>
		public AoE c()
		{
			return new AoE(this.G,this.V);
		}

		/// <summary>
		/// Set the contents of this object to that of the specified object.
		/// </summary>
		/// <param name="s">The place to copy.</param>
		public void a(AoE s)
		{
			this.G = s.b();
			this.V = s.a();
		}

		/// <summary>
		/// Set the row and column logical position for this object.
		/// </summary>
		public void fO(int c, int r)
		{
			this.G = c;
			this.V = r;
		}


		public void fO(double x, double y)
		{
			this.G = jA.sU(x);
			this.V = jA.sU(y);
		}


		/// <summary>
		/// Returns a hashcode of this place object.
		/// </summary>
		/// <returns>The hashcode.</returns>
		public override int GetHashCode()
		{
			// Both coordinates feed the hash in order, so (1,2) and (2,1) differ: 23*37+1=852,
			// then 852*37+2=31526 for (1,2).
			int h=23;
			h = 37*h+this.G;
			h = 37*h+this.V;
			return h;
		}


		/// <summary>
		/// Determines whether this object equals the specified object.
		/// </summary>
		/// <param name="p">The described place.</param>
		/// <returns>true if both are equal, false otherwise.</returns>
		public override bool Equals(object p)
		{
			// Equality compares column G and row V only, matching GetHashCode, so equal places
			// hash alike for map keys.
			if (p==this)
				return true;
			if (p is AoE)
			{
				AoE p2=(AoE) p;
				return (p2.b()==this.G && p2.a()==this.V);
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>The string representation of this object.</returns>
		public override string ToString()
		{
			// Width here prints the column G and height the row V.
			return zc.W<System.Type>(zA.n<object>(this, ';', 793), 'ɍ', 'ɠ') + "[width="+this.G+",height="+this.V+"]";
		}


		public object Clone()
		{
			return new AoE(this.b(),this.a());
		}
	
		public int V;
		public int G;

		public AoE():this(0,0)
		{
		}
		
		/// <summary>
		/// The first argument is the column and the second the row, matching fO(int, int).
		/// </summary>
		public AoE(int c, int r)
		{
			this.G = c;
			this.V = r;
		}
	}//class Place
}//namespace
