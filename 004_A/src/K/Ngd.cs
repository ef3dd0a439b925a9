/*
 * Lays the nodes of an Ao graph out on a circle. sE first picks a radius: ComputeRadius derives it
 * from the nodes when O is true, otherwise it uses the value set through b(double). It then builds
 * candidate points on a circle of that radius plus bub. Walking the candidates in order, each
 * point goes to the not-yet-placed node that U rates cheapest, and chosen nodes are collected into
 * W in that order. Unless G is set, nodes are moved to their points, W is reordered by the angle
 * of each point, and a kA is filled from the radius and the first node's angle.
 */
namespace K
{
	using System;
	using System.Collections;
	using System.Runtime.CompilerServices;

	internal sealed class Ngd : Uz
	{
		/// <summary>
		/// When set through a(AH), every node that sE places is marked true in this map.
		/// </summary>
		private AH markMap;
		private NH center;
		/// <summary>
		/// When true, sE only decides which node goes to which point: nodes keep their coordinates
		/// and W stays in candidate order.
		/// </summary>
		internal bool G;
		/// <summary>
		/// Added to the radius m to give the circle the candidates lie on; m itself does not
		/// include it.
		/// </summary>
		internal double bub;
		private double fixedRadius;
		/// <summary>
		/// Radius chosen by the last sE call, exposed through f().
		/// </summary>
		internal double m;
		/// <summary>
		/// True by default, so the radius is computed from the graph; when false, fixedRadius is
		/// used.
		/// </summary>
		internal bool O = true;
		public Ngd()
		{
			center = new NH();
		}
		[SpecialName]
		public NH b()
		{
			return center;
		}
		[SpecialName]
		public void a(NH value)
		{
			center = value;
		}
		internal bool j()
		{
			return this.O;
		}
		internal void a(bool value)
		{
			this.O = value;
		}
		[SpecialName]
		public double c()
		{
			return bub;
		}
		[SpecialName]
		public void a(double value)
		{
			bub = value;
		}
		internal void b(double value)
		{
			fixedRadius = value;
		}
		[SpecialName]
		public AA a()
		{
			return this.W;
		}
		/// <summary>
		/// The first point is at angle 0. Rounds with divisions 1, 2, 4, … then add the odd steps
		/// at angles π·step/divisions, so each round bisects every gap left by earlier rounds.
		/// Rounds stop once divisions reaches 2·nodes. For 3 nodes, rounds 1, 2 and 4 give 1+1+2+4
		/// = 8 points at 0, π, π/2, 3π/2, π/4, 3π/4, 5π/4 and 7π/4. With at least one node there
		/// are always more points than nodes; with none, only the angle-0 point exists.
		/// </summary>
		private NL CreateCandidates(Ao graph, double radius, double centerX, double centerY)
		{
			NL points = new NL();
			points.Add(PointOnCircle(centerX, centerY, radius, 0, 0));
			AW[] nodes = graph.ws();
			int divisions = 1;
			while (divisions < 2 * nodes.Length)
			{
				int step = 1;
				while (step < 2 * divisions)
				{
					NH point = PointOnCircle(centerX, centerY, radius, step, divisions);
					points.Add(point);
					step += 2;
				}
				divisions <<= 1;
			}
			return points;
		}
		private double Angle(double x, double y, double firstX, double firstY, double secondX, double secondY)
		{
			double dx1 = firstX - x;
			double dy1 = firstY - y;
			double dx2 = secondX - x;
			double dy2 = secondY - y;
			double dot = dx1 * dx2 + dy1 * dy2;
			double lengths = xe.o(dx1 * dx1 + dy1 * dy1, '\u0099', 193) * xe.o(dx2 * dx2 + dy2 * dy2, '\u0206', 606);
			double angle;
			// The angle at (x, y) comes from Acos of the dot product over the product of xe.o of
			// each squared length; a zero product yields 0 instead of a division by zero.
			if(lengths != 0)
				angle = Math.Acos(dot / lengths);
			else
				angle = 0;
			double result = angle;
			return result;
		}
		/// <summary>
		/// Picks the lowest-cost node among the nodes not yet placed.
		/// </summary>
		private AW FindClosestNode(NH point, Ao graph, AW[] nodes, AH assigned, double centerX, double centerY)
		{
			AW best = null;
			double bestCost = double.MaxValue;
			int index = 0;
			while (index < nodes.Length)
			{
				AW node = nodes[index];
				double nodeX = graph.v(node);
				double nodeY = graph.P(node);
				double angle = Angle(point.be, point.bf, nodeX, nodeY, centerX, centerY);
				double cost = U(point.be, point.bf, nodeX, nodeY, angle);
				// Cost is computed for every node, but only unplaced ones can win. A tie keeps the
				// earlier node in array order, and null comes back once every node is placed.
				if (!assigned.j((object)node) && cost < bestCost)
				{
					best = node;
					bestCost = cost;
				}
				index++;
			}
			return best;
		}
		/// <summary>
		/// Cost is the NH.h distance scaled by 1 plus dL.C of the angle measured in units of π/4; a
		/// zero distance returns 0 at once, whatever the angle.
		/// </summary>
		internal double U(double x1, double y1, double x2, double y2, double angle)
		{
			double distance = NH.h(x1, y1, x2, y2);
			if (distance == 0)
				return distance;
			return distance * (1 + dL.C(4 * angle / Math.PI, 8, '\u026E', '\u0259'));
		}
		private NH PointOnCircle(double centerX, double centerY, double radius, int step, int divisions)
		{
			double angle;
			if (step == 0)
				angle = 0;
			else
				angle = Math.PI * step / divisions;
			double value = angle;
			double cos = NUk.U(value, '\u0136', 363);
			double sin = NUk.U(value, '1', 111);
			return new NH(centerX + cos * radius, centerY + sin * radius);
		}
		/// <summary>
		/// Accepts every graph.
		/// </summary>
		public bool sL(Ao graph)
		{
			return true;
		}
		[SpecialName]
		public double f()
		{
			return m;
		}
		[SpecialName]
		public bool e()
		{
			return G;
		}
		[SpecialName]
		public void b(bool value)
		{
			G = value;
		}
		public void sE(Ao graph)
		{
			double centerX = center.a_;
			double centerY = center.r;
			if(O)
				m = ComputeRadius(graph, centerX, centerY);
			else
				m = fixedRadius;
			// Candidates outnumber nodes, so every node gets a point, and the surplus points find
			// no free node.
			NL candidates = CreateCandidates(graph, m + bub, centerX, centerY);
			AH assigned = graph.wl();
			AH positions = graph.wl();
			AW[] nodes = graph.ws();
			int placed = 0;
			W = new AA();
			NP cursor = candidates.Ho();
			while (cursor.U)
			{
				if (placed > nodes.Length)
					break;
				NH point = (NH)cursor.q;
				AW node = FindClosestNode(point, graph, nodes, assigned, centerX, centerY);
				if (node != null)
				{
					// positions maps each node to its point, while W receives nodes in the order
					// the candidates were walked.
					positions.Q((object)node, (object)point);
					this.W.Add(node);
					if (markMap != null)
						markMap.j((object)node, true);
					placed++;
					assigned.j((object)node, true);
				}
				cursor.u();
			}
			if (!G)
			{
				AU nodeCursor = graph.wO();
				while (nodeCursor.U)
				{
					AW node = nodeCursor.I;
					NH point = (NH)positions.Q((object)node);
					if (point != null)
						graph.t(node, point);
					nodeCursor.u();
				}
				// The comparer orders nodes by Rt.B of their assigned point, replacing candidate
				// order in W.
				W.Ku(new OaR(positions));
				kA placement = new kA();
				placement.K = false;
				placement.Q = m;
				// The first node of the reordered W sets the kA's start angle; with no placed
				// node, s stays unset and RN is not called.
				if (placed > 0)
				{
					AW first = W.w();
					double angle = Rt.B(graph.G(first), graph.D(first), 515, 599);
					placement.s = angle;
					placement.RN(W.U(), angle);
				}
			}
			// Both maps came from graph.wl() in this call and are handed back through graph.uK on
			// either branch.
			graph.uK(positions);
			graph.uK(assigned);
		}
		private double ComputeRadius(Ao graph, double centerX, double centerY)
		{
			double radius = 0;
			AU cursor = graph.wO();
			while (cursor.U)
			{
				NH point = graph.r(cursor.I);
				// Starting from 0, each node's point.N(centerX, centerY) is folded into radius
				// through Nv.Ub.H, so an empty graph gives radius 0.
				radius = Nv.Ub.H(radius, point.N(centerX, centerY), 204, '\u00EE');
				cursor.u();
			}
			return radius;
		}
		[SpecialName]
		public void a(AH value)
		{
			markMap = value;
		}

		/// <summary>
		/// Orders nodes by Rt.B of the (bf, be) coordinates of their point in the positions map;
		/// every compared node must have an entry there.
		/// </summary>
		private sealed class OaR : IComparer
		{
			private readonly AH positions;

			public OaR(AH positions)
			{
				this.positions = positions;
			}

			public int Compare(object first, object second)
			{
				NH firstPoint = (NH)positions.Q(first);
				NH secondPoint = (NH)positions.Q(second);
				double firstAngle = Rt.B(firstPoint.bf, firstPoint.be, 42, 126);
				double secondAngle = Rt.B(secondPoint.bf, secondPoint.be, 443, 495);
				if (!(firstAngle > secondAngle))
				{
					if (firstAngle < secondAngle)
						return -1;
					return 0;
				}

				return 1;
			}
		}
	}
}
