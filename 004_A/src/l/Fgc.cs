/*
 * Declares e4 taking an FJb value, plus parameterless eS and eo.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	internal interface Fgc
	{
		void e4(FJb value);

		void eS();

		void eo();
	}
}
