/*
 * Declares a public contract of four methods that take a DLM, a PNM, an IDM or an NGM.
 */
namespace A
{
	public interface QHM
	{
		YHM I(DLM M);

		JHM D(PNM M);

		KHM G(IDM M);

		ZHM P(NGM M);
	}
}
