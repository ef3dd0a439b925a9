/*
 * Places the graph's nodes on a circle around a center point. AJ picks a radius, builds sample
 * points on the circle by repeatedly halving the angular gaps, then walks the points in order and
 * gives each one the closest node not yet used, under a distance that grows with angle. Unless zt
 * is set, the chosen points are written back as node positions, and the placed nodes, sorted by
 * angle, are passed to an XCR. The placed list stays readable through R(), and if a map was
 * supplied through R(KRR), each placed node is also marked there.
 */
using System;
using System.Collections;
namespace A
{
	internal class ISA : PLR
	{
		private KRR placedNodeMap;
		/// <summary>
		/// When true, AJ derives the radius from the current node positions; when false, it uses
		/// the value given to L(double).
		/// </summary>
		internal bool zs = true;
		private IP center;
		/// <summary>
		/// When true, AJ only pairs nodes with points and leaves the graph's positions and the XCR
		/// step untouched.
		/// </summary>
		internal bool zt;
		/// <summary>
		/// Extra distance added to the radius only when the sample points are created.
		/// </summary>
		internal double zu;
		private double fixedRadius;
		private TAR placedNodes;
		/// <summary>
		/// Radius used by the most recent AJ run, read through M().
		/// </summary>
		internal double J;
		public ISA()
		{
			this.center = new IP();
		}
		public virtual IP L()
		{
			return this.center;
		}
		public virtual void R(IP point)
		{
			this.center = point;
		}
		internal virtual bool U()
		{
			return this.zs;
		}
		internal virtual void R(bool automatic)
		{
			this.zs = automatic;
		}
		public virtual double S()
		{
			return this.zu;
		}
		public virtual void R(double distance)
		{
			this.zu = distance;
		}
		internal virtual void L(double radius)
		{
			this.fixedRadius = radius;
		}
		public virtual TAR R()
		{
			return this.placedNodes;
		}
		/// <summary>
		/// Emits the angle 0 point first, then, for divisions 1, 2, 4 and so on, the odd multiples
		/// of pi/divisions, so each round fills the midpoints of the previous gaps. With 3 nodes
		/// the loop stops at divisions 8, giving the angles 0, pi, pi/2, 3pi/2 and then the four
		/// odd quarter angles: 8 points, more than the node count.
		/// </summary>
		private FXR CreateSamplePoints(JCR graph, double radius, double centerX, double centerY)
		{
			FXR points = new FXR();
			points.K(this.PointOnCircle(centerX, centerY, radius, 0, 0));
			VAR[] nodes = graph.OA();
			int divisions = 1;
			while (divisions < 2 * nodes.Length)
			{
				int index = 1;
				while (index < 2 * divisions)
				{
					IP point = this.PointOnCircle(centerX, centerY, radius, index, divisions);
					points.K(point);
					index += 2;
				}
				divisions <<= 1;
			}
			return points;
		}
		/// <summary>
		/// Returns the angle at the origin point between the directions to the two other points, in
		/// the range 0 to pi. If either direction has zero length, it returns 0.
		/// </summary>
		private double ComputeAngle(double originX, double originY, double firstX, double firstY, double secondX, double secondY)
		{
			double firstDx = firstX - originX;
			double firstDy = firstY - originY;
			double secondDx = secondX - originX;
			double secondDy = secondY - originY;
			double dot = firstDx * secondDx + firstDy * secondDy;
			double value = Math.Sqrt(firstDx * firstDx + firstDy * firstDy) * Math.Sqrt(secondDx * secondDx + secondDy * secondDy);
			return (value <= 0.0) ? 0.0 : Math.Acos(dot / value);
		}
		/// <summary>
		/// Nodes in usedNodes are skipped, so an already placed node cannot win again.
		/// </summary>
		private VAR FindClosestNode(IP point, JCR graph, VAR[] nodes, KRR usedNodes, double centerX, double centerY)
		{
			VAR result = null;
			double minDistance = double.MaxValue;
			for (int i = 0; i < nodes.Length; i++)
			{
				VAR node = nodes[i];
				double nodeX = graph.PL(node);
				double nodeY = graph.BL(node);
				// The angle is measured at the sample point, between the node and the center, so
				// nodes lying toward the center score low.
				double angle = this.ComputeAngle(point.R, point.L, nodeX, nodeY, centerX, centerY);
				double distance = this.R(point.R, point.L, nodeX, nodeY, angle);
				if (!usedNodes.K(node) && distance < minDistance)
				{
					minDistance = distance;
					result = node;
				}
			}
			return result;
		}
		/// <summary>
		/// Scales the plain distance by 1 + (4*angle/pi)^8. An angle of 0 keeps the distance, pi/4
		/// doubles it and pi/2 multiplies it by 257, so nodes away from the line to the center are
		/// strongly avoided. A zero distance stays zero.
		/// </summary>
		internal virtual double R(double x1, double y1, double x2, double y2, double angle)
		{
			double distance = IP.I(x1, y1, x2, y2);
			if (distance == 0.0)
			{
				return distance;
			}
			return distance * (1.0 + Math.Pow(4.0 * angle / 3.1415926535897931, 8.0));
		}
		private IP PointOnCircle(double centerX, double centerY, double radius, int index, int divisions)
		{
			double angle = (index == 0) ? 0.0 : (3.1415926535897931 * (double)index / (double)divisions);
			double cos = Math.Cos(angle);
			double sin = Math.Sin(angle);
			return new IP(centerX + cos * radius, centerY + sin * radius);
		}
		public virtual bool SJ(JCR graph)
		{
			return true;
		}
		public virtual double M()
		{
			return this.J;
		}
		public virtual bool W()
		{
			return this.zt;
		}
		public virtual void L(bool value)
		{
			this.zt = value;
		}
		public virtual void AJ(JCR graph)
		{
			double centerX = this.center.U;
			double centerY = this.center.W;
			if (this.zs)
			{
				this.J = this.ComputeMaxDistance(graph, centerX, centerY);
			}
			else
			{
				this.J = this.fixedRadius;
			}
			// The sample points lie at radius J plus zu, while J itself stays the base radius
			// later given to the XCR.
			FXR samplePoints = this.CreateSamplePoints(graph, this.J + this.zu, centerX, centerY);
			KRR usedNodes = graph.XL();
			KRR positions = graph.XL();
			VAR[] nodes = graph.OA();
			int placedCount = 0;
			this.placedNodes = new TAR();
			GN abortHandler = GN.RR(graph);
			ZY pointCursor = samplePoints.QR();
			// Each point takes at most one node, and used nodes are skipped, so every node is
			// placed at most once. Once all nodes are used, the remaining points find no node.
			while (pointCursor.Q)
			{
				abortHandler.Q();
				if (placedCount > nodes.Length)
				{
					break;
				}
				IP point = (IP)pointCursor.AR;
				VAR closest = this.FindClosestNode(point, graph, nodes, usedNodes, centerX, centerY);
				if (closest != null)
				{
					positions.D(closest, point);
					this.placedNodes.K(closest);
					if (this.placedNodeMap != null)
					{
						this.placedNodeMap.Z(closest, true);
					}
					placedCount++;
					usedNodes.Z(closest, true);
				}
				pointCursor.P();
			}
			if (!this.zt)
			{
				IRR nodeCursor = graph.CA();
				while (nodeCursor.Q)
				{
					VAR current = nodeCursor.IR;
					IP position = (IP)positions.O(current);
					// Nodes that got no point keep their existing position.
					if (position != null)
					{
						graph.US(current, position);
					}
					nodeCursor.P();
				}
				// Sorting uses Atan2 of each stored point's own coordinates, so the order follows
				// the angle of the absolute position.
				this.placedNodes.XA(new ISA.AngleComparer(positions));
				XCR circle = new XCR();
				circle.DB = false;
				circle.GB = this.J;
				// With no placed node the list is empty, and the XCR gets no start angle and no
				// nodes.
				if (placedCount > 0)
				{
					VAR firstNode = this.placedNodes.HA();
					double startAngle = Math.Atan2(graph.NL(firstNode), graph.HL(firstNode));
					circle.TB = startAngle;
					circle.PB(this.placedNodes.EA(), startAngle);
				}
			}
			// Both temporary maps obtained from graph.XL are passed to graph.AL at the end.
			graph.AL(positions);
			graph.AL(usedNodes);
		}
		/// <summary>
		/// Starts at 0, so with no nodes the automatic radius becomes 0.
		/// </summary>
		private double ComputeMaxDistance(JCR graph, double centerX, double centerY)
		{
			double maxDistance = 0.0;
			IRR nodeCursor = graph.CA();
			while (nodeCursor.Q)
			{
				IP position = graph.EL(nodeCursor.IR);
				maxDistance = Math.Max(maxDistance, position.M(centerX, centerY));
				nodeCursor.P();
			}
			return maxDistance;
		}
		public virtual void R(KRR map)
		{
			this.placedNodeMap = map;
		}
		/// <summary>
		/// Orders nodes by the Atan2 angle of their stored point, in the range -pi to pi. Every
		/// compared node needs an entry in the map, or the cast point is null.
		/// </summary>
		private sealed class AngleComparer : IComparer
		{
			private readonly KRR positions;
			public AngleComparer(KRR positions)
			{
				this.positions = positions;
			}
			public int Compare(object first, object second)
			{
				IP firstPoint = (IP)this.positions.O(first);
				IP secondPoint = (IP)this.positions.O(second);
				double firstAngle = Math.Atan2(firstPoint.L, firstPoint.R);
				double secondAngle = Math.Atan2(secondPoint.L, secondPoint.R);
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
