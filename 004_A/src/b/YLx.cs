/*
 * Offsets a point by a zoom value derived from a stored factor (0.2 by default) and the ratio of
 * two values read from context.d(). bb computes that zoom with a(context) and returns the point
 * untouched when either Ut.nz.J test holds or the zoom is below 1e-07. Otherwise it converts the
 * point with the view's converter before offsetting it.
 */
using System;

namespace b
{
	sealed internal class YLx : Ybz
	{
		private double factor;

		internal YLx(double value)
		{
			factor = value;
		}

		internal YLx() : this(0.2)
		{
		}

		public Ybt bb(Ybd view, YbG context, Ybs point)
		{
			Ybt converter = view.h0();
			double zoom = a(context);
			if (Ut.nz.J(zoom, 550, 556))
			{
				return point;
			}
			if (zoom < 1e-07)
			{
				return point;
			}
			if (Ut.nz.J(zoom, 635, 624))
			{
				return point;
			}
			converter.RL(context.d().dj(), point);
			// Shifts x by x*(zoom-1) and y by y/zoom - y. With zoom 2 and a point at (10, 10), bG
			// receives (10, -5, 0). The 1e-07 floor above keeps y/zoom from growing without bound.
			point.bG(point.ex() * zoom - point.ex(), point.ez() / zoom - point.ez(), 0d);
			return point;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return factor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			factor = value;
		}

		internal double a(YbG context)
		{
			Ybd ooc = context.d();
			double d = ooc.dg();
			double e = ooc.dh();
			// With factor 0.2, dg 4 and dh 2, f is 2 and YkR.FDY.h receives 0.1.
			double f = d / e;
			return YkR.FDY.h(factor / f, 853, 838);
		}

		internal static string R<T0>(T0 module, int key, short check) where T0 : System.Reflection.Module
		{
			System.IComparable name = null;
			int upper = 0, lower = 0;
			int counter = 0;
			char[] first = xR.pW;
			char[] second = Mq.Y;
			char[] third = RL.pF;
			char[] fourth = YOE.FeS.M;
			int state = 5;
			while (true)
			{
				switch (state)
				{
				case 0:
					name = module.FullyQualifiedName;
					state = third[42] - 41065;
					break;
				case 1:
					state = 7960 > upper - lower * 10 ? 3 : 7;
					break;
				case 2:
					counter++;
					lower = 320;
					upper = 796;
					state = 7960 > upper - lower * 10 ? 3 : 7;
					break;
				case 3:
				case 9:
					return (string) (object) name;
				case 4:
					state = second[75] - 9198;
					break;
				case 7:
					state = third[19] - 30153;
					break;
				case 8:
					name = null;
					state = second[75] - 9198;
					break;
				case 10:
					state = ((check ^ key) - 13 ^ counter) == 0 ? 0 : first[304] - 45805;
					break;
				case 11:
					state = fourth[90] - 5906;
					break;
				default:
					counter = 0;
					state = 10;
					break;
				}
			}
		}
	}

}
