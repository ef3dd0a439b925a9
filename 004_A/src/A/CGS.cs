/*
 * Stores two nodes, two integers and an SGS direction, which the parameterless accessors R, P, T,
 * S and L return unchanged.
 */
namespace A
{
	internal class CGS
	{
		public const int bdi = 0;
		
		public const int bdj = 1;
		
		public const int bdk = 2;
		
		/// <summary>
		/// The fields are assigned only here and have no setters, so an instance keeps these values
		/// for its whole life.
		/// </summary>
		public CGS(KSE source, KSE target, int first, int second, SGS direction)
		{
			sourceNode = source;
			targetNode = target;
			firstValue = first;
			secondValue = second;
			this.direction = direction;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual KSE R()
		{
			return sourceNode;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual KSE P()
		{
			return targetNode;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int T()
		{
			return firstValue;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int S()
		{
			return secondValue;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual SGS L()
		{
			return direction;
		}
		
		private KSE sourceNode;
		
		private KSE targetNode;
		
		private int firstValue;
		
		private int secondValue;
		
		private SGS direction;
	}
}
