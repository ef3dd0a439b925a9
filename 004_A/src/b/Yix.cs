/*
 * Holds a constraint between two nodes that does not change after construction: start, end, a grid
 * distance, a weight and a direction, read back through e, b, d, a and c. YiM creates these with
 * weight 1, using direction X for a preferred distance and G for a minimum.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace b
{
	internal sealed class Yix
	{
		private RL start;
		private RL end;
		private int distance;
		private int weight;
		private Yia direction;

		public Yix(RL start, RL end, int distance, int weight, Yia direction)
		{
			this.start = start;
			this.end = end;
			this.distance = distance;
			this.weight = weight;
			this.direction = direction;
		}
	
		[System.Runtime.CompilerServices.SpecialName]
		public RL e()
		{
			return start;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public RL b()
		{
			return end;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int d()
		{
			return distance;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int a()
		{
			return weight;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Yia c()
		{
			return direction;
		}
	}
}
