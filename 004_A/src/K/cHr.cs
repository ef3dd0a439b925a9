/*
 * Extends cHS with write access. Each of the components ex, ez and e1 gains a setter. Void
 * operations take another cHS, three doubles, a cHS with a factor, or a single double.
 */
namespace k
{
	internal interface cHr : cHS
	{
		void XV();
		void DU(cHS other);
		void KE(double first, double second, double third);
		void XX(cHS other, double factor);
		void Xr();
		void DN(double value);
		
		/// <summary>
		/// The cHS getters are declared again here so that each sits beside the setter it pairs
		/// with.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		double ex();
		
		[System.Runtime.CompilerServices.SpecialName]
		void ey(double value);
		
		[System.Runtime.CompilerServices.SpecialName]
		double ez();
		
		[System.Runtime.CompilerServices.SpecialName]
		void e0(double value);
		
		[System.Runtime.CompilerServices.SpecialName]
		double e1();
		
		[System.Runtime.CompilerServices.SpecialName]
		void e2(double value);
		void KA(double first, double second, double third);
		void DK(double value);
	}
}
