/*
 * Declares operations over FuA points: two double-valued and one Fc-valued query per point, point
 * construction from two coordinates or from an Fc, four comparer accessors, an int and three bool
 * tests on three points, an int test of a point against an FuW line, a line built from two points,
 * and a bool test of one point against a point array.
 */
using System.Collections;

namespace l
{
	internal interface Fuc
	{
		double jL(FuA point);

		double jU(FuA point);

		Fc jV(FuA point);

		FuA eq(double x, double y);

		FuA jn(Fc value);

		IComparer at();

		IComparer au();

		IComparer av();

		int YS(FuA first, FuA second, FuA third);

		int eF(FuW line, FuA point);

		bool Yo(FuA first, FuA second, FuA third);

		bool YT(FuA first, FuA second, FuA third);

		bool YG(FuA first, FuA second, FuA third);

		FuW eW(FuA first, FuA second);

		IComparer @as();

		bool eL(FuA[] points, FuA point);
	}
}
