/*
 * Declares a per-element test Dr and a per-element double measure DG, both over cHe values.
 */
namespace k
{
	internal interface cHM
	{
		bool Dr(cHe element);
		
		double DG(cHe element);
	}
}
