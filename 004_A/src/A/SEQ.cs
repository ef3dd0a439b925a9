/*
 * Public contract with a single read-write int property named O.
 */
namespace A
{
	public interface SEQ
	{
		int O
		{
			get;
			set;
		}
	}
}
