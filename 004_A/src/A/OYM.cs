/*
 * Declares a public contract that maps a DLM to a WFM and a PNM to a NYM.
 */
namespace A
{
	public interface OYM
	{
		WFM T(DLM M);

		NYM O(PNM M);
	}
}
