/*
 * Extends VUS with parameterless SpecialName getters for UBE, YBE and two KSE values, and with
 * setter-shaped members for ABC and XBE.
 */
namespace A
{
	internal interface OXS : VUS
	{
		/// <summary>
		/// DE returns a UBE, as does the Q getter that OXS inherits from VUS.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		UBE DE();
		[System.Runtime.CompilerServices.SpecialName]
		YBE JE();
		[System.Runtime.CompilerServices.SpecialName]
		void HE(ABC S);
		[System.Runtime.CompilerServices.SpecialName]
		void UE(XBE S);
		[System.Runtime.CompilerServices.SpecialName]
		KSE VE();
		[System.Runtime.CompilerServices.SpecialName]
		KSE FE();
	}
}
