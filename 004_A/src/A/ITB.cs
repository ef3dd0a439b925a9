/*
 * L is flagged SpecialName in metadata and returns a ZWB.
 */
using System.Runtime.CompilerServices;
namespace A
{
	internal interface ITB
	{
		[SpecialName]
		ZWB L();
	}
}
