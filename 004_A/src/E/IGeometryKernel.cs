/*
 * Declares a two-dimensional geometry contract over internal Acn points. It covers reading x and y
 * coordinates, converting to and from the external Ah type, orientation and side-of tests, segment
 * creation and point-set containment. It also supplies four comparers for ordering.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal interface IGeometryKernel
	{
		double GetX(Acn point);
		double GetY(Acn point);
		Ah ToExternal(Acn point);
		Acn CreatePoint(double x, double y);
		Acn FromExternal(Ah point);
		System.Collections.IComparer PrimaryComparer { get; }
		
		System.Collections.IComparer SecondaryComparer { get; }
		
		System.Collections.IComparer TertiaryComparer { get; }
		
		int Orientation(Acn first, Acn second, Acn point);
		
		int SideOf(Aco segment, Acn point);
		
		bool IsLeftOf(Acn point, Acn first, Acn second);
		
		bool IsRightOf(Acn point, Acn first, Acn second);
		
		bool IsCollinear(Acn point, Acn first, Acn second);
		
		Aco CreateSegment(Acn start, Acn end);
		
		System.Collections.IComparer DefaultComparer { get; }
		
		bool Contains(Acn[] points, Acn point);
	}
}
