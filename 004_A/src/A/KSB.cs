/*
 * Builds a node's displacement by a breadth-first walk outward from the node, up to depth steps.
 * Every reached node other than the start adds a vector along the two positions, weighted by their
 * gap and by decay with distance. W() is called on the incoming displacement before anything is
 * added.
 */
namespace A {
	internal class KSB : IIB {

		public KSB() {
		}



		/// <returns>
		/// depth (0 means no neighborhood)
		/// </returns>
		public virtual int M() {
			return depth;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void G(int value)
		{
			depth = value;
		}



		/// <returns>
		/// falloff method -- 0: constant, 1: linear, 2: quadratic
		/// </returns>
		public virtual int G() {
			return falloff;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void M(int value)
		{
			falloff = value;
		}



		/// <returns>
		/// local decay factor
		/// </returns>
		public virtual double I() {
			return decayFactor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void G(double value)
		{
			decayFactor = value;
		}


		/// <returns>
		/// the new displacement vector
		/// </returns>
		public virtual YAB PC(BFB nodeInfo, WSB graph, IAB displacement) {
			QDB layout = graph.O();
			bool[] visited = new bool[layout.Q()];
			int[] distances = new int[layout.Q()];
			YAB position = nodeInfo.EC();
			DBC start = nodeInfo.AC();
			ABC queue = new ABC();
			displacement.W();
			visited[start.Z] = true;
			distances[start.Z] = 0;
			IAB vector = new QOB();

			DBC current = start;
			while (current != null) {

				int distance = distances[current.Z];
				if (distance != 0) {
					YAB otherPosition = layout.Z(current).EC();
					position.L(otherPosition, vector);
					double length = position.H(otherPosition);
					// The gap subtracts both OC values from the centre distance. Length 10 with
					// values 3 and 4 gives 3, while overlapping nodes are clamped to 0.001, which
					// keeps the weights finite.
					double gap = System.Math.Max(length - (nodeInfo.OC() + layout.Z(current).OC()), 1.00000E-3);

					double strength = graph.BC();
					// Normalizes the direction vector before weighting.
					vector.PC(1.0d / System.Math.Max(length, 1.00000E-3));

					double weight;
					// Falloff 1 divides strength by the gap and falloff 2 squares that ratio. Any
					// other value passes the ratio to GWB.G with the falloff as second argument.
					switch (falloff) {
						case 1:
						{
							weight = strength / gap;
							break;
						}
						case 2:
						{
							weight = strength * strength / (gap * gap);
							break;
						}
						default:
						{
							weight = GWB.G(strength / gap, falloff);
							break;
						}
					}

					// Direct neighbours pass 1 - 1 = 0 to GWB.G.
					vector.PC(weight * GWB.G(decayFactor, distance - 1));
					displacement.T(vector);
				}

				// With depth 0 only the start is visited and nothing is added. The default of 1
				// reaches direct neighbours only.
				if (distance < depth) {
					SCC neighbors = current.ZC();
					while (neighbors.J) {
						DBC neighbor = neighbors.LC;
						// Nodes are marked when they are enqueued, so a node reached by two paths
						// contributes once, at its shortest distance.
						if (!visited[neighbor.Z]) {
							visited[neighbor.Z] = true;
							distances[neighbor.Z] = distance + 1;
							queue.S(neighbor);
						}
						neighbors.Q();
					}
				}

				if (queue.Q) {
					break;
				}
				current = queue.CM();
			}
			return displacement;
		}

		private int falloff = 2;
		private int depth = 1;
		private double decayFactor = 0.5;
	}
}
