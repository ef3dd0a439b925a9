/*
 * PC maps a BFB, a WSB and an IAB to a YAB.
 */
using System.Runtime.CompilerServices;
namespace A
{
	internal interface IIB
	{
		YAB PC(BFB G, WSB M, IAB I);
	}
}
