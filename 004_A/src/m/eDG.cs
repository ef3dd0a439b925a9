/*
 * Holds one constraint record: two nodes, an integer distance, an integer weight and an eDU
 * direction. The constructor sets all five, and e, b, d, a and c read them back.
 */
namespace m
{
	internal sealed class eDG
	{
		private WC source;
		private WC target;
		private int distance;
		private int weight;
		private eDU direction;

		/// <summary>
		/// eDy builds these with weight 1 and direction bvx or G.
		/// </summary>
		public eDG(WC source, WC target, int distance, int weight, eDU direction)
		{
			this.source = source;
			this.target = target;
			this.distance = distance;
			this.weight = weight;
			this.direction = direction;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public WC e()
		{
			return this.source;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public WC b()
		{
			return this.target;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int d()
		{
			return this.distance;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int a()
		{
			return this.weight;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public eDU c()
		{
			return this.direction;
		}
	}
}
