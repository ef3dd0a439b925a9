/*
 * Contract building an RY from an FQE and four double arguments.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{

	public interface FDE
	{
		RY S(FQE S, double P, double L, double T, double R);
	}
}
