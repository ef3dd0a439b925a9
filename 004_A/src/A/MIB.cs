/*
 * IC takes a WSB and a GFB and returns nothing.
 */
using System.Runtime.CompilerServices;
namespace A
{
	internal interface MIB
	{
		void IC(WSB G, GFB M);
	}
}
