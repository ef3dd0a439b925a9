/*
 * Contract of three read-only properties typed object, GGE and ABE.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{

 	public interface EWE
	{
		object K
		{
			get;
		}
		GGE F
		{
			get;
		}
		ABE V
		{
			get
			;
		}

	}
}
