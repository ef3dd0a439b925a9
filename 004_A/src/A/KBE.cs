/*
 * Holds a next link, a previous link and an object array sized by capacity; Z and Q read the
 * links, while M and D set them.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public class KBE
	{
		internal KBE S;
		internal KBE P;
		internal object[] L;


		internal KBE()
		{
		}

		internal KBE(int capacity)
		{
			I(capacity);
		}


		internal virtual void I(int capacity)
		{
			// Assigns a fresh array each call, so values already held in L are dropped.
			L = new object[capacity];
		}

		internal virtual KBE Z()
		{
			return S;
		}

		internal virtual KBE Q()
		{
			return P;
		}

		internal virtual void M(KBE next)
		{
			this.S = next;
		}

		internal virtual void D(KBE previous)
		{
			P = previous;
		}
	}
}
