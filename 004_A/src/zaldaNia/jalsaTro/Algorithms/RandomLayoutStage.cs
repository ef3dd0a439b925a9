using p;

namespace zaldaNia.jalsaTro.Algorithms {
	/// <summary>
	/// Base of a layout stage that works with random numbers and the node
	/// centers of the graph.
	/// </summary>
	public class RandomLayoutStage : yD {
		private yr coreLayout;
		protected aq graph;
		protected kB random;
		protected double[] centerX;
		protected double[] centerY;
		protected double[] targetX;
		protected double[] targetY;
		protected nD[] nodes;
		private double scale;

		/// <summary>
		/// A fixed seed makes the random sequence, and thus the layout, the same from run to run.
		/// </summary>
		public RandomLayoutStage(double scale) : this(new kB(42L), scale) {
		}

		public RandomLayoutStage(kB random, double scale) {
			// A null generator is replaced with a new one that is created without a seed.
			if (random == null) {
				random = new kB();
			}
			this.random = random;
			this.scale = scale;
		}

		public virtual bool rG(aq graph) {
			// Without a core layout, every graph is accepted.
			return coreLayout == null || coreLayout.rG(graph);
		}

		/// <summary>
		/// Stores the center coordinates of all nodes.
		/// </summary>
		protected virtual void InitializeCenters() {
			// Requires nodes, centerX and centerY to be set up and of equal length before this
			// call.
			for (int i = nodes.Length - 1; i >= 0; i--) {
				centerX[i] = graph.V(nodes[i]);
				centerY[i] = graph.i(nodes[i]);
			}
		}

		public virtual yr L {
			get {
				return coreLayout;
			}
			set {
				coreLayout = value;
			}
		}
	}
}
