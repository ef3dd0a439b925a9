/*
 * Holds one compaction constraint: two endpoint nodes, a length, a weight and a direction, set
 * once in the constructor and read through e, b, d, a and c.
 */
namespace O
{
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed class ADc
	{
		private ag source;
		private ag target;
		private int length;
		private int weight;
		private ADy direction;
		/// <summary>
		/// ADD passes weight 1 and a length that has been divided by v and passed through ZE.H.
		/// </summary>
		public ADc(ag source, ag target, int length, int weight, ADy direction)
		{
			this.source = source;
			this.target = target;
			this.length = length;
			this.weight = weight;
			this.direction = direction;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public ag e()
		{
			return this.source;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public ag b()
		{
			return this.target;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int d()
		{
			return this.length;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int a()
		{
			return this.weight;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public ADy c()
		{
			return this.direction;
		}
	}
}
