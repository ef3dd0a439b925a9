/*
 * Public contract with one method O taking a ZOQ and an ADQ.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public interface OFQ
	{
		void O(ZOQ I, ADQ Q);
	}
}
