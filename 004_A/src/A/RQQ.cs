/*
 * Public contract mapping a Graph from the imported Algorithms namespace to an LQQ.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public interface RQQ
	{
		LQQ M(Graph I);
	}
}
