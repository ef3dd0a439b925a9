/*
 * Declares one operation KV that takes a cit context and two caX values.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	internal interface cWa
	{
		void KV(cit context, caX first, caX second);
	}
}
