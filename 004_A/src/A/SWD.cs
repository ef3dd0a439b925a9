/*
 * Internal contract of four void methods taking nothing, a ZJD, an int or a PJD.
 */
namespace A
{
	internal interface SWD
	{
		void L();

		void Z(ZJD I);

		void U(int I);

		void W(PJD I);
	}
}
