/*
 * Contract mapping KSE, ABE, RQE and UQE inputs to PWE, EWE, LWE and SWE results.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
 	public interface CWE
	{
		PWE M(KSE S);
		EWE D(ABE S);
		LWE J(RQE S);
		SWE H(UQE S);
	}
}
