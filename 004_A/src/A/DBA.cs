namespace A
{
    /// <summary>
    /// A rectangular integer matrix of segment pairs, indexed by the S() numbers of the segments.
    /// </summary>
    internal class DBA
	{
		//MAIN DATA
        private int[][] matrix;

        public DBA(int R)
        {            
			// All cells start at 0, which means no dependency.
			matrix = (int[][]) DOL.R(typeof(int), R, R);
        }

        public DBA(int R, int L)
        {
			matrix = (int[][]) DOL.R(typeof(int), R, L);
        }
        /// <summary> 
        /// sets the dependency between the Segment on the i-th position of
        /// the horizontal decomposition and the j-th position of the vertical
        /// decomposition 
        /// </summary>
        /// <param name="R">position in the horizontal decomp
        /// </param>
        /// <param name="L">position in the vertical decomp
        /// </param>
        /// <param name="S">value which shows dependency ((0),1,2).
        /// </param>
        public virtual void R(int R, int L, int S)
        {
            matrix[R][L] = S;
        }
        
        /// <summary> 
        /// returns the dependency between the Segment on the i-th position of
        /// the horizontal decomposition and the j-th position of the vertical
        /// decomposition 
        /// </summary>
        /// <param name="R">position in the horizontal decomp
        /// </param>
        /// <param name="L">position in the vertical decomp
        /// </param>
        /// <returns> value which shows dependency((0),1,2)
        /// </returns>
        public virtual int R(int R, int L)
        {
            return matrix[R][L];
        }

        /// <summary> 
        /// returns the dependency between the Segment on the i-th position of
        /// the horizontal decomposition and the j-th position of the vertical
        /// decomposition 
        /// </summary>
        /// <returns> value which shows dependency((0),1,2)
        /// </returns>
        public virtual int R(HBA R, HBA L)
        {
            // Takes the S() numbers of both segments as row and column.
            return this.R(R.S(), L.S());
        }
	}
}
