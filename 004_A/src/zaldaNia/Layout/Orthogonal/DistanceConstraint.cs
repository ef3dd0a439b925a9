/*
 * An immutable record linking two nodes with a distance, a weight and a Direction. Every field is
 * set once in the constructor and is only readable afterward. ClusterInsetsStage creates these
 * with weight 1 for a cluster's width (Right) and height (Down).
 */
using r;

namespace zaldaNia.Layout.Orthogonal {

	internal sealed class DistanceConstraint {

		private tK first;
		private tK second;
		private int distance;
		private int weight;
		private Direction direction;

		public DistanceConstraint(tK first, tK second, int distance, int weight, Direction direction) {
			this.first = first;
			this.second = second;
			this.distance = distance;
			this.weight = weight;
			this.direction = direction;
		}

		public tK First { get { return first; } }

		public tK Second { get { return second; } }

		public int Distance { get { return distance; } }

		public int Weight { get { return weight; } }

		public Direction Direction { get { return direction; } }
	}
}
