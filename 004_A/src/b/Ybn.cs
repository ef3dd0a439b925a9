/*
 * Holds settings for placing nodes around a center: an enabled flag, a fixed-center flag,
 * distance, spacing, radius and a data provider. CreateCirclePoints builds Yb values at angles
 * spread around (x, y). FindClosestNode picks the node with the lowest GetCost for one of those
 * values, with the cost weighted by an angle taken at that value. AngleComparer orders objects by
 * Op.W of the coordinates the provider returns for them.
 */
using System;
using System.Collections;

namespace b
{
	internal sealed class Ybn : Lj
	{
		public Yb GetCenter()
		{
			return this.center;
		}

		public void SetCenter(Yb center)
		{
			this.center = center;
		}

		internal bool IsEnabled()
		{
			return this.enabled;
		}

		internal void SetEnabled(bool enabled)
		{
			this.enabled = enabled;
		}

		public double GetDistance()
		{
			return this.distance;
		}

		public void SetDistance(double distance)
		{
			this.distance = distance;
		}

		internal void SetSpacing(double spacing)
		{
			this.spacing = spacing;
		}

		public RY GetCoreLayouter()
		{
			return this.q;
		}

		/// <summary>
		/// Adds the angle-0 entry, then, for count = 1, 2, 4 and so on while count is below twice
		/// the node count, the odd multiples of π/count, so each round bisects earlier gaps. With 3
		/// nodes this gives 0; π; π/2, 3π/2; then π/4, 3π/4, 5π/4, 7π/4, for 8 entries.
		/// </summary>
		private Yf CreateCirclePoints(RW graph, double radius, double x, double y)
		{
			Yf points = new Yf();
			points.Add(this.GetCirclePoint(x, y, radius, 0, 0));
			RL[] nodes = graph.fq();
			for (int count = 1; count < 2 * nodes.Length; count <<= 1)
			{
				for (int index = 1; index < 2 * count; index += 2)
				{
					Yb point = this.GetCirclePoint(x, y, radius, index, count);
					points.Add(point);
				}
			}
			return points;
		}

		/// <summary>
		/// Returns Acos of the dot product of the offsets from (x, y) to the two points, divided by
		/// the product of YkR.FDY.h applied to each squared offset length. A zero product returns 0
		/// instead of dividing.
		/// </summary>
		private double GetAngle(double x, double y, double x1, double y1, double x2, double y2)
		{
			double dx1 = x1 - x;
			double dy1 = y1 - y;
			double dx2 = x2 - x;
			double dy2 = y2 - y;
			double dot = dx1 * dx2 + dy1 * dy2;
			double lengths = YkR.FDY.h(dx1 * dx1 + dy1 * dy1, 950, 933) * YkR.FDY.h(dx2 * dx2 + dy2 * dy2, 255, 236);
			if (lengths != 0.0)
			{
				return System.Math.Acos(dot / lengths);
			}
			return 0.0;
		}

		/// <summary>
		/// Scores each node with GetCost from the given position, using GetAngle between the node
		/// and (x, y). The first of equally cheap nodes wins, and an empty array returns null.
		/// </summary>
		private RL FindClosestNode(Yb point, RW graph, RL[] nodes, Rb provider, double x, double y)
		{
			RL closest = null;
			double minimumCost = double.MaxValue;
			for (int index = 0; index < nodes.Length; index++)
			{
				RL node = nodes[index];
				double nodeX = graph.l(node);
				double nodeY = graph.Q(node);
				double angle = this.GetAngle(point.bt, point.Y, nodeX, nodeY, x, y);
				double cost = this.GetCost(point.bt, point.Y, nodeX, nodeY, angle);
				if (cost < minimumCost)
				{
					minimumCost = cost;
					closest = node;
				}
			}
			return closest;
		}

		/// <summary>
		/// A zero distance returns 0 at once. Otherwise the distance is scaled by 1 plus Ybi.FSm.h
		/// of the angle in units of π/4 with 8.0; an angle of π gives the argument 4.
		/// </summary>
		internal double GetCost(double x1, double y1, double x2, double y2, double angle)
		{
			double distance = Yb.S(x1, y1, x2, y2);
			if (distance == 0.0)
			{
				return distance;
			}
			return distance * (1.0 + Ybi.FSm.h(4.0 * angle / System.Math.PI, 8.0, 510, 397));
		}

		/// <summary>
		/// Index 0 maps to angle 0; otherwise the angle is π·index/count, so index 3 with count 4
		/// gives 3π/4. The result offsets (x, y) by radius times each factor.
		/// </summary>
		private Yb GetCirclePoint(double x, double y, double radius, int index, int count)
		{
			double angle;
			if (index != 0)
			{
				angle = 3.141592653589793 * (double)index / (double)count;
			}
			else
			{
				angle = 0.0;
			}
			double factorX = Ef.kT.C(angle, 'Æ', 'Ï');
			double factorY = RV.C(angle, 'π', 1005);
			return new Yb(x + factorX * radius, y + factorY * radius);
		}

		public Ybn()
		{
			this.center = new Yb();
		}

		public bool bb(RW d)
		{
			return true;
		}

		public double GetRadius()
		{
			return this.radius;
		}

		public bool IsFixedCenter()
		{
			return this.fixedCenter;
		}

		public void SetFixedCenter(bool fixedCenter)
		{
			this.fixedCenter = fixedCenter;
		}

		/// <summary>
		/// Folds each node's nodeCenter.h(x, y) into the result through Ybi.FSm.h, starting at 0,
		/// so a graph without nodes returns 0.
		/// </summary>
		private double GetMaximumDistance(RW graph, double x, double y)
		{
			double maximum = 0.0;
			RR cursor = graph.fu();
			while (cursor.h)
			{
				Yb nodeCenter = graph.Y(cursor.d);
				maximum = Ybi.FSm.h(maximum, nodeCenter.h(x, y), 452, 438);
				cursor.G();
			}
			return maximum;
		}

		public void SetDataProvider(Rb provider)
		{
			this.dataProvider = provider;
		}

		internal bool enabled = true;

		internal bool fixedCenter;

		internal double distance;

		private double spacing;

		internal double radius;

		private Rb dataProvider;

		private Yb center;

		private sealed class AngleComparer : IComparer
		{
			public AngleComparer(Rb provider)
			{
				this.provider = provider;
			}

			/// <summary>
			/// Applies Op.W to each provider value's Y and bt and returns 1, -1 or 0 from comparing
			/// the two results.
			/// </summary>
			public int Compare(object first, object second)
			{
				Yb firstPoint = (Yb)this.provider.j(first);
				Yb secondPoint = (Yb)this.provider.j(second);
				double firstAngle = Op.W(firstPoint.Y, firstPoint.bt, 804, 815);
				double secondAngle = Op.W(secondPoint.Y, secondPoint.bt, 29, 22);
				if (firstAngle > secondAngle)
				{
					return 1;
				}
				if (firstAngle < secondAngle)
				{
					return -1;
				}
				return 0;
			}

			private readonly Rb provider;
		}
	}
}
