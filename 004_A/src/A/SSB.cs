namespace A {
	/// <summary>
	/// Scales displacement along the two axes from the graph's aspect ratio so the layout tends
	/// toward the target ratio in factor.
	/// </summary>
	internal class SSB : IIB {

		/// <summary>
		/// Instantiates a new instance of the <see cref="SSB"/> class.
		/// </summary>
		/// <param name="factor">the factor</param>
		internal SSB(double factor) {
			this.factor = factor;
		}



		/// <summary>
		/// Instantiates a new instance of the <see cref="SSB"/> class with 
		/// default values.
		/// </summary>
		internal SSB() : this(0.2) {}



		/// <returns>
		/// the new displacement vector
		/// </returns>
		public virtual YAB PC(BFB nodeInfo, WSB graph, IAB displacement) {
			YAB position = nodeInfo.EC();
			double scale = this.G(graph);
			// NaN, infinite or tiny scales (below 1e-7) leave displacement unchanged, so an empty
			// or degenerate layout gets no scaling.
			if (!double.IsNaN(scale) && !double.IsInfinity(scale) && scale >= 1.00000E-7) {
				position.L(graph.O().RC(), displacement);
				// Adds the difference rather than setting, giving x*scale and y/scale; with scale
				// 2, (4, 4) becomes (8, 2).
				displacement.IC(displacement.D() * scale - displacement.D(), displacement.F() / scale - displacement.F(), 0);
			}
			return displacement;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual double G()
		{
			return factor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void G(double value)
		{
			factor = value;
		}

		internal virtual double G(WSB graph) {
			double numerator = graph.O().YC();
			double denominator = graph.O().IC();
			double ratio = numerator / denominator;
			
			// Example: factor 0.2 and YC/IC ratio 0.8 give sqrt(0.25) = 0.5.
			return System.Math.Sqrt(factor / ratio);
		}

		private double factor;
	}
}
