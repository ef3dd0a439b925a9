/*
 * Declares per-Hg object operations cz, IU and EN, a node test EU, an Hg T, a flag r and a count
 * cF.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	public interface cKa
	{
		void cz(Hg node, object value);
		void IU(Hg node, object value);
		Hg cE();
		Hg T
		{
			get;
		}

		void cy();
		
		bool EU(Hg node);
		
		object EN(Hg node);
		
		bool r
		{
			get;
		}

		int cF();
	}
}
