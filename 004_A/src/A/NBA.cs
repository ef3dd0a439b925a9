using System;

namespace A
{
    /// <summary>
	/// This Class administrates the Dependency of two Segments. So it keeps the relations
	/// between the two Nodes.
	/// </summary>
    internal class NBA
	{
        /// <summary>
        /// Ordered pair: the separation puts first before second in the dimension.
        /// </summary>
        private HBA first;
        private HBA second;
        private VBA dimension;

		/// <param name="R">Contact Segment 1
		/// </param>
		/// <param name="L">Contact Segment 2
		/// </param>
		/// <param name="S">the decomposition
		/// </param>
        public NBA(HBA R, HBA L, VBA S)
        {
            first = R;
            second = L;
            dimension = S;
        }

		/// <summary> 
		/// Inserts the dependency into the decomposition
		/// </summary>
		public virtual void R()
		{
            // Changes the decomposition, so checks made before this call may now be out of date.
            dimension.S(first, second);
		}
		
		/// <summary> Returns whether the first contact segment is horizontal.
		/// 
		/// </summary>
		/// <returns> true if the first contact segment is horizontal
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
        public virtual bool U()
        {
            return first.L();
        }

		/// <summary> Gets the Contact Node 1
		/// 
		/// </summary>
		/// <returns>Contact Node 1
		/// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual HBA L()
        {
            return first;
        }

		/// <summary> Gets the Contact Node 2
		/// 
		/// </summary>
		/// <returns>Contact Node 2
		/// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual HBA S()
        {
            return second;
        }

        public override System.String ToString()
        {
            return first + " -> " + second;
        }
	}
}
