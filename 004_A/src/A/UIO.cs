/*
 * Declares a public contract whose Q returns an XC from a GIM, a DLM and an ALM.
 */
namespace A
{
	public interface UIO
	{
		XC Q(GIM M, DLM L, ALM O);
	}
}
