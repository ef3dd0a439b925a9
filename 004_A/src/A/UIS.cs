/*
 * Declares only parameterless SpecialName getters, which return OZS, double, KSE, UIS and bool
 * values.
 */
namespace A
{
	internal interface UIS
	{
		/// <summary>
		/// PE and AE both return an OZS, and most of the other getters return doubles.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		OZS PE();
		[System.Runtime.CompilerServices.SpecialName]
		double LE();
		[System.Runtime.CompilerServices.SpecialName]
		double TE();
		[System.Runtime.CompilerServices.SpecialName]
		double RE();
		[System.Runtime.CompilerServices.SpecialName]
		double KE();
		[System.Runtime.CompilerServices.SpecialName]
		double FE();
		[System.Runtime.CompilerServices.SpecialName]
		double VE();
		[System.Runtime.CompilerServices.SpecialName]
		OZS AE();
		[System.Runtime.CompilerServices.SpecialName]
		double ZE();
		[System.Runtime.CompilerServices.SpecialName]
		double QE();
		[System.Runtime.CompilerServices.SpecialName]
		double ME();
		[System.Runtime.CompilerServices.SpecialName]
		double DE();
		[System.Runtime.CompilerServices.SpecialName]
		double HE();
		/// <summary>
		/// IE is the only getter that returns a KSE, and EE returns another UIS.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		KSE IE();
		[System.Runtime.CompilerServices.SpecialName]
		bool SE();
		[System.Runtime.CompilerServices.SpecialName]
		UIS EE();
		[System.Runtime.CompilerServices.SpecialName]
		double JE();
		[System.Runtime.CompilerServices.SpecialName]
		double UE();
		/// <summary>
		/// W, BE, CE and NE return bools, as does SE.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		bool W();
		[System.Runtime.CompilerServices.SpecialName]
		bool BE();
		[System.Runtime.CompilerServices.SpecialName]
		bool CE();
		[System.Runtime.CompilerServices.SpecialName]
		bool NE();
	}
}
