/*
 * Declares four void methods that pair a Dp with Dp arrays or with two nif arrays.
 */
namespace l
{
	internal interface nOC
	{
		void sO(Dp p0, Dp[] p1);

		void sM(Dp[] p0, Dp p1);

		void Di(Dp p0, nif[] p1, nif[] p2);

		void DO(Dp p0, nif[] p1, nif[] p2);
	}
}
