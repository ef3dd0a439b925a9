/*
 * Holds a box's size and location after mapping both through an orientation, so callers can read
 * its extent and edges in the oriented frame. The constructor does all the conversion, and the
 * accessors only read the stored fields.
 */
using System;

namespace b
{
	internal sealed class YGE
	{
		private YGC.Fbk orientation;
		private LU box;
		private double minX, minY, width, height;

		internal YGE(YGC.Fbk orientation, LU box)
		{
			this.orientation = orientation;
			this.box = box;
			var size = YGC.FbV.X(box.G, box.x).Oy(orientation);
			width = size.l(0);
			height = size.l(1);
			var location = YGC.FbV.X(box.D, box.i).Oy(orientation);
			minX = location.l(0);
			minY = location.l(1);

			// A negative extent after the transform means the box runs the other way. For example,
			// minX 10 with width -4 becomes minX 6 with width 4, so the min values are the lower
			// coordinates.
			if (width < 0.0) {
				minX += width;
				width = -width;
			}

			if (height < 0.0) {
				minY += height;
				height = -height;
			}
		}

		internal YGC.Fbk A() => orientation;

		internal LU uC() => box;

		public double l(YGC.FbV direction)
		{
			if (UW.YS.l<object, object>(direction, YGC.FbV.t, 227, '\u0099')) {
				return a();
			}

			if (UW.YS.l<object, object>(direction, YGC.FbV.E, 783, '\u0375')) {
				return a() + g();
			}

			if (UW.YS.l<object, object>(direction, YGC.FbV.x, 568, '\u0242')) {
				return c();
			}

			if (UW.YS.l<object, object>(direction, YGC.FbV.M, 689, '\u02CB')) {
				return c() + k();
			}

			throw new ArgumentException("Invalid direction " + direction);
		}

		public double g() => height;

		public double k() => width;

		public double c() => minX;

		public double a() => minY;

		public double i() => minX;

		public double f() => minY;

		public double j() => minX + width;

		public double d() => minY + height;

		public double e() => minX + width / 2.0;
	}
}
