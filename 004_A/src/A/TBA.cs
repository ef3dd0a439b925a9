using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	/// <summary>
	/// This Class administrates the Dependency of two Segments. So it keeps informations 
	/// about the participating Nodes as well as the desired distance.
	/// </summary>
    internal class TBA
	{
        /// <summary>
        /// The first contact node; GBA adds the flow edge only once, when looking at this node.
        /// </summary>
        protected internal HBA node1;
        protected internal HBA node2;
        protected double constraintLength;

		/// <param name="R">Contact Node 1
		/// </param>
		/// <param name="L">Contact Node 2
		/// </param>
		/// <param name="S">desired distance
		/// </param>
        public TBA(HBA R, HBA L, double S)
        {
            node1 = R;
            node2 = L;            
            constraintLength = S;
        }

		/// <summary> 
		/// Gets the Contact Node 1
		/// </summary>
		/// <returns>Contact Node 1
		/// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual HBA L()
        {
            return node1;
        }

		/// <summary> 
		/// Gets the Contact Node 2
		/// </summary>
		/// <returns> Contact Node 2
		/// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual HBA S()
        {
            return node2;
        }

		/// <summary> 
		/// Gets the desired distance
		/// </summary>
		/// <returns> the desired distance
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
        public virtual double R()
        {
            return constraintLength;
        }

    }
}
