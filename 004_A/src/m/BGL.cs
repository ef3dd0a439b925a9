/*
 * Stores two end nodes, a length, a count and a BGU direction, all fixed by the constructor. The
 * five one-line accessors only read them back, and BGv creates these records with a count of 1.
 */
namespace M {
	using zaldaNia.jalsaTro.Algorithms;

	/// <summary>
	/// This class encapsulates a bend on an already embedded graph.
	/// </summary>
	internal sealed class BGL {
		public BGL(rF startNode, rF endNode, int bendLength, int bendCount, BGU bendDirection) {
			start = startNode;
			end = endNode;
			length = bendLength;
			count = bendCount;
			direction = bendDirection;
		}

		public rF e() {
			return start;
		}

		public rF b() {
			return end;
		}

		public int d() {
			return length;
		}

		public int a() {
			return count;
		}

		public BGU c() {
			return direction;
		}

		private rF start;

		private rF end;

		private int length;

		private int count;

		private BGU direction;
	}
}
