namespace k
{
	/// <summary>This is a metanode induced by a crossing between two vertex nodes.</summary>
	sealed class cDU : cDD
	{
        #region Felder
		private cDl first;
		private cDl second;
		private bool rejected;
		private cDO wrapper;
        #endregion

        #region Konstruktor
		/// <summary>Just sets up the location of the crossing points.</summary>
		/// <param name="first">the separation node closer to the current node</param>
		/// <param name="second">the separation node farther away from the current node</param>
		internal cDU(cDl first, cDl second)
		{
			// The cDD base constructor has already created the local edge sequence A.
			this.first = first;
			this.second = second;
		}
        #endregion

        #region Methoden
		/// <summary>To string method of the base direction container.</summary>
        /// <returns>Element's string value.</returns>
		public override string ToString()
		{
			if (A != null)
			{
				// AF() is the first node's id, so the text reads first-id^second-id.
				return AF() + "^" + second.AF() + ": " + A;
			}
			else
			{
                return AF() + "^" + second.AF();
			}
		}
		
		internal override string AT()
		{
			return AF() + "^" + second.AF();
		}

		/// <summary>Accessor method for the left separation node.</summary>
		/// <returns>The requested separation node.</returns>
		internal override cDl AL()
		{
			return first;
		}
		/// <summary>Accessor method for the right separation node.</summary>
        /// <returns>The requested separation node.</returns>
		internal cDl H()
		{
			return second;
		}

		internal void R()
		{
			// Reverses this crossing's local edge sequence and flips the orientation sign of
			// second's local edge. The flip is skipped when second is null.
			A.R();

			if (second != null)
			{
				second.G().J();
			}
		}
		
		/// <summary>Marks the element as rejected and removes it from its wrapping structure.</summary>
		internal void D()
		{
			// The wrapper is cleared after unlinking, so a repeated D() does not unlink again. l()
			// resets the flag only and does not relink.
			rejected = true;
			if (wrapper != null)
			{
				wrapper.D();
			}
			wrapper = null;
		}
		
		/// <summary>Resets the element's rejected property.</summary>
		internal void l()
		{
			rejected = false;
		}

		internal void Ep(cDO wrapper)
		{
			// D() unlinks only the wrapper registered here. cDl.ET and cDl.Ej return the wrapper
			// but do not register it.
			this.wrapper = wrapper;
		}
		/// <summary>Returns the id of the left separation node.</summary>
		internal override int AF()
		{
			return first.AF();
		}

		/// <summary>Determines whether the argument is greater than the breaking angle of the right separation node.</summary>
		internal bool Ep(int position)
		{
			// The comparison is strict. With a breaking angle of 5, position 6 gives true and 5
			// gives false.
			return second.w() < position;
		}

		/// <summary>Determines whether the argument equals the breaking angle of the right separation node.</summary>
		internal bool m(int position)
		{
			return second.w() == position;
		}
		/// <summary>Accessor for the rejected property of the element.</summary>
		internal override bool Ad()
		{
			return rejected;
		}
        #endregion
    }
}
