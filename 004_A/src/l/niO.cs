namespace l
{
	internal interface niO
	{
		[System.Runtime.CompilerServices.SpecialName]
		niO iv();

		[System.Runtime.CompilerServices.SpecialName]
		ng it();

		[System.Runtime.CompilerServices.SpecialName]
		bool ix();

		[System.Runtime.CompilerServices.SpecialName]
		bool iw();

		[System.Runtime.CompilerServices.SpecialName]
		int iu();
	}
}
