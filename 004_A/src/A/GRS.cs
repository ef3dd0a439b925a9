/*
 * A subclass of MBE that carries one extra double value, S.
 */
using K = System.Collections.IEnumerator;
namespace A
{
	internal class GRS : MBE
	{
		internal double S;
	}
}
