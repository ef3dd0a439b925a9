/*
 * Declares one member that takes JIS's nested DIS type, a VAS and a GZS.
 */
namespace A
{
	internal interface WAS
	{
		void P(JIS.DIS S, VAS P, GZS L);
	}
}
