/*
 * Declares read-only accessors over one cHO item: two cHS values (h0 and h7), thirteen doubles,
 * three bool flags (hz, hw and hx), an Hg and another cHO.
 */
namespace k
{
	internal interface cHO
	{
		
		[System.Runtime.CompilerServices.SpecialName]
		cHS h0();
		
		[System.Runtime.CompilerServices.SpecialName]
		double h1();
		
		[System.Runtime.CompilerServices.SpecialName]
		double h2();
		
		[System.Runtime.CompilerServices.SpecialName]
		double h3();
		
		[System.Runtime.CompilerServices.SpecialName]
		double h4();
		
		[System.Runtime.CompilerServices.SpecialName]
		double h5();
		
		[System.Runtime.CompilerServices.SpecialName]
		double h6();
		
		[System.Runtime.CompilerServices.SpecialName]
		cHS h7();
		
		/// <summary>
		/// Links the item to an Hg, the same node type that cFc.GP takes as its key when it returns
		/// a cHO.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		Hg h8();
		
		[System.Runtime.CompilerServices.SpecialName]
		double h9();
		
		[System.Runtime.CompilerServices.SpecialName]
		double ia();
		
		[System.Runtime.CompilerServices.SpecialName]
		double ib();
		
		[System.Runtime.CompilerServices.SpecialName]
		double ic();
		
		[System.Runtime.CompilerServices.SpecialName]
		double ie();
		
		[System.Runtime.CompilerServices.SpecialName]
		bool hz();
		
		/// <summary>
		/// Returns a further object of this same interface, so one item can refer to another.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		cHO hy();
		
		[System.Runtime.CompilerServices.SpecialName]
		double id();
		
		[System.Runtime.CompilerServices.SpecialName]
		double @if();
		
		[System.Runtime.CompilerServices.SpecialName]
		bool hw();
		
		[System.Runtime.CompilerServices.SpecialName]
		bool hx();
	}
}
