namespace O {
	using hI = ic.YS;

	/// <summary>
	/// 
	///      This class represents a randomized force.
	///      
	/// </summary>
	internal sealed class AAc: oy {
		
		/// <summary>
		/// Adds a random offset in [-1, 1] on each axis as jitter.
		/// </summary>
		public AxA W(hM node, oc context, AxD res) {
			res.Ty(context.j().t(-1.0, 1.0), context.j().t(-1.0, 1.0), context.j().t(-1.0, 1.0));
			return res;
		}
	}
}
