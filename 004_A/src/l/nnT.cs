namespace l
{
	internal interface nnT
	{
		double ej(nnT p0);

		double iC();

		nng @is(nnT p0, nng p1);

		double eK(nnT p0);

		double Uf(nnT p0);

		[System.Runtime.CompilerServices.SpecialName]
		double ex();

		[System.Runtime.CompilerServices.SpecialName]
		double ez();

		[System.Runtime.CompilerServices.SpecialName]
		double e1();

		[System.Runtime.CompilerServices.SpecialName]
		bool eu();
	}
}
