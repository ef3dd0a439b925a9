namespace A
{
	/// <summary>
	/// Two double getters and two UIS getters, all marked SpecialName.
	/// </summary>
	internal interface HIS
	{
		[System.Runtime.CompilerServices.SpecialName]
		double F();
		[System.Runtime.CompilerServices.SpecialName]
		double V();
		[System.Runtime.CompilerServices.SpecialName]
		UIS I();
		[System.Runtime.CompilerServices.SpecialName]
		UIS Z();
	}
}
