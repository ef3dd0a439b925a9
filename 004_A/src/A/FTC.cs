/*
 * Declares one internal member that takes a KO, an IW and an sbyte.
 */
namespace A
{
	internal interface FTC
	{
		void U(KO S, IW P, sbyte L);
	}
}
