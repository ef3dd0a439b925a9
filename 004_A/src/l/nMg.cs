/*
 * Declares four SpecialName-marked members, the parameterless methods OO and OM, and six methods
 * that each take one DH and return a bool or an int.
 */
namespace l
{
	internal interface nMg
	{
		[System.Runtime.CompilerServices.SpecialName]
		void a8(nsC p0);

		[System.Runtime.CompilerServices.SpecialName]
		bool a9();

		[System.Runtime.CompilerServices.SpecialName]
		double bg();

		[System.Runtime.CompilerServices.SpecialName]
		int bh();

		bool OO();

		void OM();

		bool aO(DH p0);

		bool aM(DH p0);

		int aC(DH p0);

		int aH(DH p0);

		int aU(DH p0);

		int aQ(DH p0);
	}
}
