/*
 * Base for two passes that match rectangles in a graph to positions from a DDC layouter. VRz puts
 * each box's center at the layouter's h1/h2 point. VpX moves boxes part way toward those points
 * and reports the largest step taken. Both passes read items and boxes from the ON's y and H when
 * the graph is an ON, and from the graph itself otherwise. Both skip items for which M.a returns
 * null.
 */
using System;

namespace B
{
	internal abstract class Dwt
	{
		public sealed class VRz : Dwt
		{
			public VRz(DDC layouter, wa graph) : base(layouter, graph)
			{
			}

			public void Y()
			{
				wq cursor;
				Vi boxes;
				if (base.X is ON)
				{
					cursor = ((ON)base.X).y.Bq();
					boxes = ((ON)base.X).H;
				}
				else
				{
					cursor = base.X.Bq();
					boxes = base.X;
				}
				while (cursor.M)
				{
					object item = cursor.m();
					DMV info = base.M.a(item);
					if (info != null)
					{
						Uy box = boxes.Be(item);
						double height = box.x;
						double width = box.G;
						// G is the width and x the height here: a center of 50 with width 20 gives
						// a left edge of 40.
						box.a(info.h1() - width / 2.0, info.h2() - height / 2.0);
					}
				}
			}
		}

		public sealed class VpX : Dwt
		{
			public VpX(DDC layouter, wa graph) : base(layouter, graph)
			{
			}

			public double P(double maxDistance, double factor)
			{
				double largestMove = 0.0;
				wq cursor;
				Vi boxes;
				if (base.X is ON)
				{
					cursor = ((ON)base.X).y.Bq();
					boxes = ((ON)base.X).H;
				}
				else
				{
					cursor = base.X.Bq();
					boxes = base.X;
				}
				while (cursor.M)
				{
					object item = cursor.m();
					DMV info = base.M.a(item);
					if (info != null)
					{
						Uy box = boxes.Be(item);
						double centerX = box.n + box.G / 2.0;
						double centerY = box.w + box.x / 2.0;
						double targetX = info.h1();
						double targetY = info.h2();
						double dx = targetX - centerX;
						double dy = targetY - centerY;
						double distance = Math.Sqrt(dx * dx + dy * dy);
						// Boxes within 1.5 of their target stay put and do not count toward the
						// returned maximum. Example: a center of (0,0) and a target of (30,40)
						// give distance 50; with factor 0.2, the value 10 goes to xb.A with
						// maxDistance, and the step follows (0.6, 0.8).
						if (distance > 1.5)
						{
							double move = xb.A(maxDistance, distance * factor, 752, 660);
							largestMove = Math.Max(largestMove, move);
							double x = centerX + move * dx / distance - box.G / 2.0;
							double y = centerY + move * dy / distance - box.x / 2.0;
							box.a(x, y);
						}
					}
				}
				return largestMove;
			}
		}

		protected DDC M;

		protected wa X;

		protected Dwt(DDC layouter, wa graph)
		{
			// The graph is checked first, so when both arguments are null the message names the
			// graph.
			if (graph == null)
			{
				throw new ArgumentException("LayoutGraph must not be null");
			}
			if (layouter == null)
			{
				throw new ArgumentException("Layouter must not be null");
			}
			this.M = layouter;
			this.X = graph;
		}
	}
}
