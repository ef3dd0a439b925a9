/*
 * Extends CB with ZM, which takes a PNM array.
 */
namespace A
{
	internal interface VLO : CB
	{
		void ZM(PNM[] M);
	}
}
