namespace n
{
	using System;
	
	using zaldaNia.jalsaTro.Algorithms;


	/// <summary>
	/// An <see cref="FhW"/> has got two sides and embeds edges.
	/// It connects a start node with an end node of the bigraph.
	/// </summary>
	internal sealed class FhW:FoD 
	{
		private FhG start;
		private FhG end;		/* other end of bigraph edge */
		private FhB position;	/* back pointer to fList */
		bool inactive;			/* flag if face is inactive */

		/// <summary>
		/// Creates a new instance of <see cref="FhW"/>. Connects
		/// the supplied <see cref="FhG"/> with each another.
		/// </summary>
		internal FhW(FhG start, FhG end)
		{
			// Start and end are fixed here; the edge list inherited from FoD starts empty.
			this.start = start;
			this.end = end;
		}

		/// <summary>
		/// Returns the numbers of both nodes and the edges of this face.
		/// </summary>
		public override string ToString()
		{
			if (s != null)
				return RD.W(new object[] { this.pg(), "^", this.end.pg(), ": ", nc.g<object>(s, 'Ȥ', 585) }, 'ύ', 1016);
			return "" + this.pg() + "^" + this.end.pg();
		}


		internal override string pl()
		{
			return zq.m<Object, Object, Object>(pg(), "^", end.pg(), 161, 236);
		}
		
		/// <summary>
		/// Returns the start node.
		/// </summary>
		internal override FhG pn()
		{
			return start;
		}


		/// <summary>
		/// Returns the end node.
		/// </summary>
		internal FhG E()
		{
			return end;
		}


		/// <summary>
		/// Switch the sides of this face and reverses the tree parent
		/// edge of the end node.
		/// </summary>
		internal new void i()
		{
			// Reversing the sides also flips the orientation of the end node's tree parent edge.
			// That edge must not be null when end is set.
			s.sF();
			
			if (end != null)
				end.Ht().MO();
		}
		

		/// <summary>
		/// Deactives this <see cref="FhW"/>.
		/// </summary>
		internal void Y()
		{
			inactive = true;
			// Takes the face out of its face list at once, and clears the back pointer so a second
			// call does nothing.
			if (position != null) position.f();
			position = null;
		}


		/// <summary>
		/// Activates this face.
		/// </summary>
		internal void G()
		{
			inactive = false;
		}
		
		
		/// <summary>
		/// Stores the list position object.
		/// </summary>
		internal void aI(FhB fibListPos)
		{
			position = fibListPos;
		}


		/// <summary>
		/// Returns the number of the start node.
		/// </summary>
		internal override int pg()
		{
			return start.pg();
		}


		/// <summary>
		/// Checks if there is outgoing boundary with lower dfs number with
		/// supplied number.
		/// </summary>
		internal bool aI(int number)
		{
			// Compares with the end node's lowpoint: a strict lower value here, and an exact match
			// in C.
			return end.HQ() < number;
		}


		/// <summary>
		/// Checks if there is outgoing boundary with dfs number with
		/// supplied number.
		/// </summary>
		internal bool C(int number)
		{
			return end.HQ() == number;
		}


		/// <summary>
		/// Indicates if this face is inactive.
		/// </summary>
		internal override bool pI()
		{
			return inactive;
		}


		internal static int t<T0>(T0 text, char value, int startIndex, int defaultValue, short key) where T0 : class
		{
			int result = 0;
			int counter = 0;
			int state = 7;

			while (true)
			{
				switch (state)
				{
					case 7:
						counter = 0;
						state = nL.Kx[486] - 40592;
						break;
					case 8:
					case 10:
						state = (((key ^ defaultValue) - 84) ^ counter) == 0 ? 5 : Iq.KZ[180] - 33452;
						break;
					case 6:
						result = defaultValue;
						state = 11;
						break;
					case 5:
						result = ((string)(object)text).IndexOf(value, startIndex);
						state = 11;
						break;
					case 4:
					case 11:
						counter++;
						nW.P[175] = (char)((nW.P[175] | Fth.Kw[285]) & 104);
						state = FIK.dRh.KN[160] - 47672;
						break;
					case 0:
						state = FIK.dRh.KN[57] - 11481;
						break;
					case 1:
					case 3:
						return result;
					case 2:
						state = 8;
						break;
					default:
						state = 7;
						break;
				}
			}
		}
	}
}
