/*
 * G is flagged SpecialName in metadata and returns a bool.
 */
using System.Runtime.CompilerServices;
namespace A
{
	internal interface YYB
	{
		[SpecialName]
		bool G();
	}
}
