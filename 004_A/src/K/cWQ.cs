/*
 * Maps an Hg to a cWz, an Hd to a cWM, an iX to a cWU and a Kz to a cWB.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	public interface cWQ
	{
		cWz rD(Hg node);
		
		cWM rb(Hd edge);
		
		cWU rG(iX item);
		
		cWB rr(Kz item);
	}
}
