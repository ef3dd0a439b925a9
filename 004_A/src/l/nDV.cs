/*
 * Declares one void method taking an nnU.AYY, an nne and an nng.
 */
namespace l
{
	internal interface nDV
	{
		void Dy(nnU.AYY p0, nne p1, nng p2);
	}
}
