/*
 * Holds a source node, a target node, an integer length, an integer weight and an AhQ direction,
 * all fixed at construction and read back through accessors.
 */
namespace E
{
	internal sealed class AhG
	{
		private YG source;
		private YG target;
		private int length;
		private int weight;
		private AhQ direction;

		public AhG(YG source, YG target, int length, int weight, AhQ direction)
		{
			this.source = source;
			this.target = target;
			this.length = length;
			this.weight = weight;
			this.direction = direction;
		}

		public YG e()
		{
			return source;
		}

		public YG b()
		{
			return target;
		}

		public int d()
		{
			return length;
		}

		public int a()
		{
			return weight;
		}

		public AhQ c()
		{
			return direction;
		}
	}
}
