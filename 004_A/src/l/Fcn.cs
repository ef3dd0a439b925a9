/*
 * Declares members mapping uA to FYJ and Fz to Fcb, eight double getters, and int, FYW, uM
 * members.
 */
using System.Runtime.CompilerServices;
namespace l
{
	internal interface Fcn
	{
		FYJ DL(uA node);

		Fcb DU(Fz item);

		int MB();

		double dk();

		double dl();

		double dm();

		double dg();

		double dh();

		double di();

		double dp();

		double df();

		FYW dj();

		int de();

		uM @do();
	}
}
