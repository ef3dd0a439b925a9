/*
 * BC takes a TQB and IC returns one; MC takes an int.
 */
using System.Runtime.CompilerServices;
namespace A
{
	internal interface XZB
	{
		[SpecialName]
		void BC(TQB G);
		[SpecialName]
		void MC(int G);
		void YC();
		[SpecialName]
		TQB IC();
		void PC();
	}
}
