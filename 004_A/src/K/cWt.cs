/*
 * Declares operations that take a cWN source and an object and return an Hg. Given two Hg ends,
 * they return an Hd instead.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	public interface cWt
	{
		Hg Sr(cWN source, object data);
		
		Hg SG(cWN source, object data);
		
		Hd b(cWN source, Hg first, Hg second, object data, bool flag);
		
		Hd Nb(cWN source, Hg first, Hg second, object data);
		
		Hd h(cWN source, Hg first, Hg second, object data, object extra);
	}
}
