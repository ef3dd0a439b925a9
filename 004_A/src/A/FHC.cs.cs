/*
 * Contract with a method taking three WBE values and a parameterless method.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface FHC
	{
		void Z(WBE S, WBE P, WBE L);
		void Q();
	}
}
