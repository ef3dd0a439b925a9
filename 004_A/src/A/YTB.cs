/*
 * R is flagged SpecialName in metadata and returns an object.
 */
using System.Runtime.CompilerServices;
namespace A
{
	internal interface YTB
	{
		[SpecialName]
		object R();
	}
}
