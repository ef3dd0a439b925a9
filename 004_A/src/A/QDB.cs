/*
 * Z maps a DBC to a BFB and J maps a KGC to a CFB; Q returns an int.
 */
using System.Runtime.CompilerServices;
namespace A
{
	internal interface QDB
	{
		BFB Z(DBC G);
		CFB J(KGC G);
		int Q();
		/// <summary>
		/// Eight SpecialName methods, V through UC, return doubles; then RC, LC and HC return a
		/// YAB, an int and an OFC.
		/// </summary>
		[SpecialName]
		double V();
		[SpecialName]
		double BC();
		[SpecialName]
		double MC();
		[SpecialName]
		double YC();
		[SpecialName]
		double IC();
		[SpecialName]
		double PC();
		[SpecialName]
		double EC();
		[SpecialName]
		double UC();
		[SpecialName]
		YAB RC();
		[SpecialName]
		int LC();
		[SpecialName]
		OFC HC();
	}
}
