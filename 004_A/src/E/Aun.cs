/*
 * Converts a box's size and location through an orientation transform and keeps the result as an
 * ordinary rectangle with non-negative width and height. Edge coordinates of that rectangle are
 * available per direction through W, or through getters for x, y, right, bottom and centre x.
 */
using System;



using zaldaNia.jalsaTro.Algorithms;
using AIA;
using Zk;


namespace E
{
	internal sealed class Aun
	{
		private AuA.SpG orientation=null;
		private FE bounds=null;
		private double width=0;
		private double height=0;
		private double x=0;
		private double y=0;
		internal Aun(AuA.SpG transform, FE box)
		{
			orientation=transform;
			bounds=box;

			AuA.Spo size=AuA.Spo.F(box.R, box.c);
			AuA.Spo transformedSize=size.iE(transform);
			width=transformedSize.U(0);
			height=transformedSize.U(1);

			AuA.Spo location=AuA.Spo.F(box.H, box.b);
			AuA.Spo transformedLocation=location.iE(transform);
			x=transformedLocation.U(0);
			y=transformedLocation.U(1);
			// A negative extent is flipped by moving the origin; for example, x 100 with width -30
			// becomes x 70 with width 30.
			if (width < 0) {
				x += width;
				width = -width;
			}
			if (height < 0) {
				y += height;
				height = -height;
			}	

		}
		internal AuA.SpG U()
		{
			return orientation;
		}
		internal FE s()
		{
			return bounds;
		}
		/// <summary>
		/// Spo.T yields y, clm yields x, p yields y+height and w yields x+width. Any other value
		/// throws.
		/// </summary>
		public double W(AuA.Spo b)
		{
			if(AFp.SnC.B<object, object>(b, AuA.Spo.T, 916, 907))
			{
				return a();
			}
			if(AFp.SnC.B<object, object>(b, AuA.Spo.clm, 465, 462))
			{
				return c();
			}
			if(AFp.SnC.B<object, object>(b, AuA.Spo.p, 686, 689))
			{
				return a()+g();
			}
			if(AFp.SnC.B<object, object>(b, AuA.Spo.w, 549, 570))
			{
				return c()+k();
			}
			throw new ArgumentException("Invalid direction "+b);
		}
		public double g()
		{
			return height;
		}
		public double k()
		{
			return width;
		}
		public double c()
		{
			return x;
		}
		public double a()
		{
			return y;
		}
		public double i()
		{
			return x;
		}
		public double f()
		{
			return y;
		}
		public double j()
		{
			return x+width;
		}
		public double d()
		{
			return y+height;
		}
		public double e()
		{
			return x+width/2;
		}
	}
}
