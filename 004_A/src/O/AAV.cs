/*
 * Holds a grid, an item and six doubles fixed at construction in a nested IR subclass, whose
 * getters only return the stored values.
 */
namespace O
{
	internal static class AAV
	{
		internal sealed class muA : IR
		{
			private readonly Axt grid;
            private readonly hM item;
            private readonly double first;
            private readonly double second;
            private readonly double third;
            private readonly double fourth;
            private readonly double fifth;
            private readonly double sixth;
      
			/// <summary>
			/// The oQ argument goes both to IR's constructor and into the Axt field that e returns.
			/// </summary>
			public muA(oQ grid, hM item, double first, double second, double third, double fourth, double fifth, double sixth) : base(grid)
			{
				this.grid = grid;
				this.item = item;
				this.first = first;
				this.second = second;
				this.third = third;
				this.fourth = fourth;
				this.fifth = fifth;
				this.sixth = sixth;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public Axt e()
			{
				return this.grid;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public hM a()
			{
				return item;
			}
      
			/// <summary>
			/// The getters do not follow argument order: h, c and b return the first, second and
			/// third doubles, and g, f and d the fourth, fifth and sixth.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public double g()
			{
				return fourth;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public double f()
			{
				return fifth;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public double d()
			{
				return sixth;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public double h()
			{
				return first;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public double c()
			{
				return second;
			}
      
			[System.Runtime.CompilerServices.SpecialName]
			public double b()
			{
				return third;
			}
		}
  
	}
}
