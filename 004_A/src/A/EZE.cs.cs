/*
 * Extends YCE with a read-write YCE property; FOC runs that instance before its own
 * transformation.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{

 	public interface EZE : YCE
	{
		YCE AV
		{
			get;
			set
			;
		}
	}
}
