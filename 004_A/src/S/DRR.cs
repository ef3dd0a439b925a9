/*
 * Declares one void method, Sl, taking a DRL and two DjC values.
 */
namespace S
{
	internal interface DRR
	{
		void Sl(DRL p0, DjC p1, DjC p2);
	}
}
