/*
 * Declares lookups from KSE to UIS and from ABE to HIS, an int method, and parameterless
 * SpecialName getters.
 */
namespace A
{
	internal interface QIS
	{
		UIS U(KSE S);
		HIS O(ABE S);
		int G();
		/// <summary>
		/// W through LE are eight double getters; after them, TE returns an OZS, RE an int and KE
		/// an FZE.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		double W();
		[System.Runtime.CompilerServices.SpecialName]
		double BE();
		[System.Runtime.CompilerServices.SpecialName]
		double EE();
		[System.Runtime.CompilerServices.SpecialName]
		double SE();
		[System.Runtime.CompilerServices.SpecialName]
		double CE();
		[System.Runtime.CompilerServices.SpecialName]
		double NE();
		[System.Runtime.CompilerServices.SpecialName]
		double PE();
		[System.Runtime.CompilerServices.SpecialName]
		double LE();
		[System.Runtime.CompilerServices.SpecialName]
		OZS TE();
		[System.Runtime.CompilerServices.SpecialName]
		int RE();
		[System.Runtime.CompilerServices.SpecialName]
		FZE KE();
	}
}
