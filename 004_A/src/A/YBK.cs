/*
 * Public contract with one method, K, that returns a JH given a YSK and four doubles.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface YBK
	{
		JH K(YSK K, double Z, double I, double U, double O);
	}
}
