/*
 * Places a graph's nodes on a circle around a center point. ld picks a radius N, either from
 * MaxDistance over the current positions or from a fixed value. It lays sample points on the
 * circle of radius N + B, halving the angular gaps each round, and lets each point in turn claim
 * the cheapest node still free. Unless cbd is set, nodes then move to their points and are sorted
 * by AngleComparer before a tc arranger runs; a() exposes the placed nodes.
 */
using System;
using System.Collections;

namespace p
{
	internal sealed partial class GuR : uZ
	{
		/// <summary>
		/// True makes ld derive N from node positions via MaxDistance; false uses the value set
		/// through b(double).
		/// </summary>
		internal bool cbc = true;

		private WQ marker;

		private GQ center;

		internal bool cbd;

		internal double B;

		private double fixedRadius;

		/// <summary>
		/// Radius chosen by the last ld call, before B is added; the tc arranger also receives it.
		/// </summary>
		internal double N;

		public GQ b()
		{
			return this.center;
		}

		public void a(GQ point)
		{
			this.center = point;
		}

		internal bool E()
		{
			return this.cbc;
		}

		internal void a(bool value)
		{
			this.cbc = value;
		}

		public double c()
		{
			return this.B;
		}

		public void a(double value)
		{
			this.B = value;
		}

		internal void b(double value)
		{
			this.fixedRadius = value;
		}

		public WW a()
		{
			return this.cbe;
		}

		/// <summary>
		/// Starts with the point at angle 0, then for divisions 1, 2, 4, ... below twice the node
		/// count adds the odd multiples of π/divisions. With 3 nodes this gives 0, π, π/2, 3π/2 and
		/// π/4 through 7π/4: 8 points. For any nonempty graph the total is at least twice the node
		/// count.
		/// </summary>
		private Gd CreateSamplePoints(WO graph, double radius, double centerX, double centerY)
		{
			Gd points = new Gd();
			points.Add(this.PointOnCircle(centerX, centerY, radius, 0, 0));
			Wc[] nodes = graph.Ub();
			int divisions = 1;
			while (divisions < 2 * nodes.Length)
			{
				for (int step = 1; step < 2 * divisions; step += 2)
				{
					GQ point = this.PointOnCircle(centerX, centerY, radius, step, divisions);
					points.Add(point);
				}
				divisions <<= 1;
			}
			return points;
		}

		/// <summary>
		/// Acos of the dot product over the product of the helper results for both squared lengths;
		/// a zero denominator returns 0 instead of dividing.
		/// </summary>
		private double Angle(double originX, double originY, double firstX, double firstY, double secondX, double secondY)
		{
			double num = firstX - originX;
			double num2 = firstY - originY;
			double num3 = secondX - originX;
			double num4 = secondY - originY;
			double x = num * num3 + num2 * num4;
			double num5 = bQ.v(num * num + num2 * num2, 579, 524) * bQ.v(num3 * num3 + num4 * num4, 527, 576);
			double result;
			if (num5 == 0.0)
			{
				result = 0.0;
			}
			else
			{
				result = Math.Acos(x / num5);
			}
			return result;
		}

		private Wc FindClosestNode(GQ point, WO graph, Wc[] nodes, WQ assigned, double centerX, double centerY)
		{
			Wc result = null;
			// Starts at double.MaxValue, so any finite cost wins and the first unassigned node
			// is never skipped.
			double num = 1.7976931348623157E+308;
			int i = 0;
			while (i < nodes.Length)
			{
				Wc wc = nodes[i];
				double nodeX = graph.E(wc);
				double nodeY = graph.v(wc);
				double angle = this.Angle(point.bo, point.Y, nodeX, nodeY, centerX, centerY);
				double num2 = this.t(point.bo, point.Y, nodeX, nodeY, angle);
				// Assigned nodes are skipped; strict < keeps the earliest of tied nodes, and null
				// returns once every node is assigned.
				if (!assigned.z(wc) && num2 < num)
				{
					num = num2;
					result = wc;
				}
				i++;
			}
			return result;
		}

		/// <summary>
		/// Distance from GQ.G scaled by one plus Wc.dL.X of 4·angle/π and 8; an angle of π/2 passes
		/// 2. A zero distance returns 0 without the factor.
		/// </summary>
		internal double t(double double_2, double double_3, double double_4, double double_5, double double_6)
		{
			double num = GQ.G(double_2, double_3, double_4, double_5);
			double result;
			if (num == 0.0)
			{
				result = num;
			}
			else
			{
				result = num * (1.0 + Wc.dL.X(4.0 * double_6 / 3.1415926535897931, 8.0, 'ǁ', 440));
			}
			return result;
		}

		private GQ PointOnCircle(double centerX, double centerY, double radius, int step, int divisions)
		{
			double num;
			if (step == 0)
			{
				num = 0.0;
			}
			else
			{
				num = 3.1415926535897931 * (double)step / (double)divisions;
			}
			double a = num;
			double num2 = Gsy.jTf.x(a, 1023, 908);
			double num3 = bQ.v(a, 989, 909);
			return new GQ(centerX + num2 * radius, centerY + num3 * radius);
		}

		public bool lU(WO graph)
		{
			return true;
		}

		public double f()
		{
			return this.N;
		}

		public bool e()
		{
			return this.cbd;
		}

		public void b(bool value)
		{
			this.cbd = value;
		}

		public void ld(WO graph)
		{
			double centerX = this.center.t;
			double centerY = this.center.x;
			if (this.cbc)
			{
				this.N = this.MaxDistance(graph, centerX, centerY);
			}
			else
			{
				this.N = this.fixedRadius;
			}
			Gd points = this.CreateSamplePoints(graph, this.N + this.B, centerX, centerY);
			WQ assigned = graph.Uk();
			WQ positions = graph.Uk();
			Wc[] nodes = graph.Ub();
			int placed = 0;
			this.cbe = new WW();
			GA cursor = points.S();
			while (cursor.e)
			{
				if (placed > nodes.Length)
				{
					break;
				}
				GQ point = (GQ)cursor.s;
				Wc node = this.FindClosestNode(point, graph, nodes, assigned, centerX, centerY);
				// FindClosestNode skips nodes already placed, so each node gets at most one sample point.
				if (node != null)
				{
					positions.V(node, point);
					this.cbe.Add(node);
					if (this.marker != null)
					{
						this.marker.Y(node, true);
					}
					placed++;
					assigned.Y(node, true);
				}
				cursor.V();
			}
			// With cbd set, nodes keep their positions, cbe stays in claim order and no arranger
			// runs.
			if (!this.cbd)
			{
				Wu nodeCursor = graph.Ug();
				while (nodeCursor.e)
				{
					Wc current = nodeCursor.h;
					GQ position = (GQ)positions.g(current);
					if (position != null)
					{
						graph.x(current, position);
					}
					nodeCursor.V();
				}
				// Every node in cbe has an entry in positions, because only nodes given a point
				// were added.
				this.cbe.e(new GuR.AngleComparer(positions));
				tc arranger = new tc();
				arranger.l = false;
				arranger.v = this.N;
				// With nothing placed there is no first node to take the start angle from, so iX
				// is skipped.
				if (placed > 0)
				{
					Wc first = this.cbe.G();
					double startAngle = Gle.J(graph.t(first), graph.B(first), 'π', 968);
					arranger.o = startAngle;
					arranger.iX(this.cbe.s(), startAngle);
				}
			}
			graph.Uj(positions);
			graph.Uj(assigned);
		}

		/// <summary>
		/// Starts at 0 and folds each node's point.N(centerX, centerY) into the running value with
		/// Gfs.jWK.w, so an empty graph yields 0.
		/// </summary>
		private double MaxDistance(WO graph, double centerX, double centerY)
		{
			double num = 0.0;
			Wu wu = graph.Ug();
			while (wu.e)
			{
				GQ point = graph.x(wu.h);
				num = Gfs.jWK.w(num, point.N(centerX, centerY), 420, 420);
				wu.V();
			}
			return num;
		}

		public void a(WQ map)
		{
			this.marker = map;
		}

		public GuR()
		{
			this.center = new GQ();
		}

		/// <summary>
		/// Orders nodes by the Gle.J value of their recorded point's Y and bo coordinates, with
		/// equal values comparing as 0.
		/// </summary>
		private sealed class AngleComparer : IComparer
		{
			private readonly WQ positions;

			public AngleComparer(WQ positions)
			{
				this.positions = positions;
			}

			public int Compare(object first, object second)
			{
				GQ firstPoint = (GQ)this.positions.g(first);
				GQ secondPoint = (GQ)this.positions.g(second);
				double firstAngle = Gle.J(firstPoint.Y, firstPoint.bo, 'Ȝ', 532);
				double secondAngle = Gle.J(secondPoint.Y, secondPoint.bo, 'ˠ', 744);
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
		}
	}
}
