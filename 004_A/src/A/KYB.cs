/*
 * Places graph nodes on points of a circle around center. YL picks a radius S, builds candidate
 * points on a circle of radius S + zu by repeatedly halving the angular gaps, and hands each point
 * in turn to the cheapest unassigned node, where the cost grows with distance and with the angle
 * between node and center as seen from the point. Positions are collected in a map from graph.CM.
 * Unless zt is set, they are written to the graph and placedNodes is sorted by angle. The radius
 * mode, zu and the selection map are read only inside YL, so they must be set before it runs.
 */
namespace A
{
	internal class KYB : VMC
	{
		/// <summary>
		/// Optional, set through G(OCC); YL marks every node it places with true in it.
		/// </summary>
		private OCC selectionMap;
		private SZ center;
		/// <summary>
		/// When true, YL computes positions but neither writes them to the graph nor sorts
		/// placedNodes.
		/// </summary>
		internal bool zt;
		/// <summary>
		/// Added to S only for the candidate circle, so S itself, as returned by R(), stays the
		/// bare radius.
		/// </summary>
		internal double zu;
		/// <summary>
		/// Used as S only when zs is false.
		/// </summary>
		private double fixedRadius;
		/// <summary>
		/// Replaced by a new list on every YL call and null before the first one.
		/// </summary>
		private ABC placedNodes;
		internal double S;
		/// <summary>
		/// True by default, so S comes from the farthest node instead of fixedRadius.
		/// </summary>
		internal bool zs = true;

		public KYB()
		{
			center = new SZ();
		}

		public virtual SZ M()
		{
			return center;
		}

		public virtual void G(SZ value)
		{
			center = value;
		}

		internal virtual bool P()
		{
			return zs;
		}

		internal virtual void G(bool value)
		{
			zs = value;
		}

		public virtual double I()
		{
			return zu;
		}

		public virtual void G(double value)
		{
			zu = value;
		}

		internal virtual void M(double value)
		{
			fixedRadius = value;
		}

		public virtual ABC G()
		{
			return placedNodes;
		}

		/// <summary>
		/// Starts at angle 0, then adds odd multiples of PI/count for count = 1, 2, 4, ... while
		/// count &lt; 2n, each round filling the midpoints of the previous gaps. For n = 3 this
		/// gives 0, PI, PI/2, 3PI/2 and then PI/4, 3PI/4, 5PI/4, 7PI/4, which is 8 points. For n ≥
		/// 1 there are at least 2n points, so every node can get one.
		/// </summary>
		private TGC CreateCandidatePoints(OFC graph, double radius, double centerX, double centerY)
		{
			TGC points = new TGC();
			points.K(GetCirclePoint(centerX, centerY, radius, 0, 0));
			DBC[] nodes = graph.DB();
			for (int count = 1; count < 2 * nodes.Length; count <<= 1)
			{
				for (int index = 1; index < 2 * count; index += 2)
				{
					points.K(GetCirclePoint(centerX, centerY, radius, index, count));
				}
			}
			return points;
		}

		/// <summary>
		/// Angle at the origin between the vectors to the two points, from Acos of the normalized
		/// dot product, so it lies in [0, PI]. It is 0 when either vector has zero length.
		/// </summary>
		private double GetAngle(double originX, double originY, double firstX, double firstY, double secondX, double secondY)
		{
			double ax = firstX - originX;
			double ay = firstY - originY;
			double bx = secondX - originX;
			double by = secondY - originY;
			double dot = ax * bx + ay * by;
			double lengths = System.Math.Sqrt(ax * ax + ay * ay) * System.Math.Sqrt(bx * bx + by * by);
			if (lengths == 0d)
			{
				return 0d;
			}
			return System.Math.Acos(dot / lengths);
		}

		/// <summary>
		/// Keeps the unassigned node with the strictly lowest cost, so on ties the earlier node in
		/// the array wins, and the result is null once every node is assigned. The angle used is
		/// measured at the candidate point, between the node and the center.
		/// </summary>
		private DBC FindClosestNode(SZ point, OFC graph, DBC[] nodes, OCC assigned, double centerX, double centerY)
		{
			DBC closest = null;
			double minCost = double.MaxValue;
			for (int i = 0; i < nodes.Length; i++)
			{
				DBC node = nodes[i];
				double x = graph.JM(node);
				double y = graph.QM(node);
				double angle = GetAngle(point.G, point.M, x, y, centerX, centerY);
				double cost = G(point.G, point.M, x, y, angle);
				if (!assigned.K(node) && cost < minCost)
				{
					minCost = cost;
					closest = node;
				}
			}
			return closest;
		}

		/// <summary>
		/// Scales distance by 1 + (4·angle/PI)^8. An angle of PI/8 adds only 1/256, PI/4 doubles
		/// the cost and PI/2 multiplies it by 257, so nodes lying roughly toward the center from
		/// the point are strongly preferred. A zero distance returns 0 whatever the angle.
		/// </summary>
		internal virtual double G(double x1, double y1, double x2, double y2, double angle)
		{
			double distance = SZ.L(x1, y1, x2, y2);
			if (distance == 0d)
			{
				return distance;
			}
			return distance * (1d + System.Math.Pow(4d * angle / System.Math.PI, 8d));
		}

		private SZ GetCirclePoint(double centerX, double centerY, double radius, int index, int count)
		{
			double angle = index == 0 ? 0d : System.Math.PI * index / count;
			double cos = System.Math.Cos(angle);
			double sin = System.Math.Sin(angle);
			return new SZ(centerX + cos * radius, centerY + sin * radius);
		}

		public virtual bool PL(OFC graph)
		{
			return true;
		}

		public virtual double R()
		{
			return S;
		}

		public virtual bool U()
		{
			return zt;
		}

		public virtual void M(bool value)
		{
			zt = value;
		}

		public virtual void YL(OFC graph)
		{
			double centerX = center.P;
			double centerY = center.U;
			if (zs)
			{
				S = GetMaxDistance(graph, centerX, centerY);
			}
			else
			{
				S = fixedRadius;
			}
			TGC candidates = CreateCandidatePoints(graph, S + zu, centerX, centerY);
			OCC assigned = graph.CM();
			OCC positions = graph.CM();
			DBC[] nodes = graph.DB();
			int assignedCount = 0;
			placedNodes = new ABC();
			WV abortHandler = WV.MC(graph);
			JT cursor = candidates.TC();
			while (cursor.J)
			{
				// Called once per candidate point.
				abortHandler.J();
				if (assignedCount > nodes.Length)
				{
					break;
				}
				SZ point = (SZ) cursor.YC;
				// The closest node is one not yet assigned; when none is left, this candidate
				// point stays unused.
				DBC node = FindClosestNode(point, graph, nodes, assigned, centerX, centerY);
				if (node != null)
				{
					// positions and placedNodes are filled together, so AngleComparer finds a
					// position for every node it sorts.
					positions.T(node, point);
					placedNodes.K(node);
					if (selectionMap != null)
					{
						selectionMap.Z(node, true);
					}
					assignedCount++;
					assigned.Z(node, true);
				}
				cursor.Q();
			}
			// Only nodes that received a point are moved; any other node keeps its current
			// position.
			if (!zt)
			{
				SCC allNodes = graph.AB();
				while (allNodes.J)
				{
					DBC current = allNodes.LC;
					SZ position = (SZ) positions.F(current);
					if (position != null)
					{
						graph.PY(current, position);
					}
					allNodes.Q();
				}
				// Orders nodes by increasing Atan2 angle around the center, from just above -PI up
				// to PI.
				placedNodes.CB(new AngleComparer(positions, centerX, centerY));
				EFC circle = new EFC();
				circle.OJ = false;
				circle.AJ = S;
				// The EFC gets a start angle and the sorted nodes only when at least one node was
				// placed.
				if (assignedCount > 0)
				{
					DBC first = placedNodes.VB();
					double startAngle = System.Math.Atan2(graph.GY(first), graph.VM(first));
					circle.HJ = startAngle;
					circle.ZJ(placedNodes.XB(), startAngle);
				}
			}
			// Both maps from graph.CM go to graph.MM whether or not positions were written.
			graph.MM(positions);
			graph.MM(assigned);
		}

		/// <summary>
		/// Largest value of R between a node position and the center, starting from 0, so an empty
		/// graph gives radius 0.
		/// </summary>
		private double GetMaxDistance(OFC graph, double centerX, double centerY)
		{
			double maxDistance = 0d;
			SCC nodes = graph.AB();
			while (nodes.J)
			{
				SZ position = graph.XM(nodes.LC);
				maxDistance = System.Math.Max(maxDistance, position.R(centerX, centerY));
				nodes.Q();
			}
			return maxDistance;
		}

		public virtual void G(OCC value)
		{
			selectionMap = value;
		}

		/// <summary>
		/// Compares two nodes by the Atan2 angle of their mapped positions around the center; equal
		/// angles compare as 0.
		/// </summary>
		private sealed class AngleComparer : System.Collections.IComparer
		{
			private readonly OCC positions;
			private readonly double centerX;
			private readonly double centerY;

			public AngleComparer(OCC positions, double centerX, double centerY)
			{
				this.positions = positions;
				this.centerX = centerX;
				this.centerY = centerY;
			}

			public int Compare(object o1, object o2)
			{
				SZ first = (SZ) positions.F(o1);
				SZ second = (SZ) positions.F(o2);
				double firstAngle = System.Math.Atan2(first.M - centerY, first.G - centerX);
				double secondAngle = System.Math.Atan2(second.M - centerY, second.G - centerX);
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
