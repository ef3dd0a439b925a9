/*
 * Declares methods combining two DLL instances, plus int, double and object queries.
 */
namespace S
{
	internal interface DLL
	{
		DLL bG(DLL p0);
		DLL bV(DLL p0);
		DLL bT(DLL p0);
		int wu();
		DLL wm();
		int bx(object p0);
		double wk();
	}
}
