/*
 * Lays out the edges whose BE flag is set as square or rounded loops beside their node, optionally
 * around a core layouter held in AV. PF first records node centers when loop layouts may be kept.
 * If AV is set, it then hides those edges, runs TK, restores them, and finally calls UX. UX shifts
 * kept loops by how far their node moved and builds nested paths for the rest, at the quadrant
 * where the fewest other edges leave the node. hiddenSelfLoops and initialCenters are shared by
 * these steps, so each hide must be followed by a restore, and initialCenters lives for only one
 * PF call.
 */
using System;
namespace A
{
	public class JHE : JG
	{
		/// <summary>
		/// Target length of one segment when an arc's point count is derived from its radius.
		/// </summary>
		private const double ArcSegmentLength = 5d;
		/// <summary>
		/// Base gap between a node's side and its loops, before the node's insets are added.
		/// </summary>
		private const double NodeDistance = 15d;
		private UBE hiddenSelfLoops;
		private WME layoutStyle;
		/// <summary>
		/// Node centers captured at the start of PF. It is null unless a PN provider exists or
		/// keepAllSelfLoopLayouts is set, and it is reset after PF.
		/// </summary>
		private IVC initialCenters;
		/// <summary>
		/// The corner codes double as indices into the four-slot counts array in
		/// GetLeastUsedCorner; topRight is 0 by default initialization.
		/// </summary>
		private int topRight;
		private bool keepAllSelfLoopLayouts;
		private bool smartSelfLoopPlacement = true;
		private double lineDistance = 5d;
		private int cornerApproximationPointsCount = 2;
		private int topLeft = 1;
		private int bottomLeft = 2;
		private int bottomRight = 3;
		public JHE() : base()
		{
			this.hiddenSelfLoops = new UBE();
		}
		public JHE(YCE core) : this()
		{
			this.AV = core;
		}
		/// <summary>
		/// Key of a graph provider whose per-edge M value makes IsRerouted keep that edge's
		/// existing points.
		/// </summary>
		public static readonly object PN = "y.layout.SelfLoopLayouter.KEEP_SELF_LOOP_LAYOUT_DPKEY";
		/// <summary>
		/// Points per rounded corner; values below 2 make CreateCorner keep a sharp bend.
		/// </summary>
		public virtual int JX
		{
			get
			{
				return this.cornerApproximationPointsCount;
			}
			set
			{
				this.cornerApproximationPointsCount = value;
			}
		}
		public virtual double LX
		{
			get
			{
				return this.lineDistance;
			}
			set
			{
				this.lineDistance = value;
			}
		}
		public virtual bool HX
		{
			get
			{
				return this.smartSelfLoopPlacement;
			}
			set
			{
				this.smartSelfLoopPlacement = value;
			}
		}
		public virtual WME AQ
		{
			get
			{
				return this.layoutStyle;
			}
			set
			{
				this.layoutStyle = value;
			}
		}
		public override void PF(FZE graph)
		{
			// Centers are recorded only when some loop layouts may be kept, so UX can later shift
			// those loops by how far their node moved.
			OBE keepLayout = graph.RE(JHE.PN);
			if (keepLayout != null || this.keepAllSelfLoopLayouts)
			{
				this.initialCenters = new VAC();
				REE nodes = graph.IS();
				while (nodes.O)
				{
					this.initialCenters.D(nodes.RE, graph.WC(nodes.RE));
					nodes.G();
				}
			}
			// Without a core layouter only the loops are handled. Otherwise the BE edges are
			// hidden while TK runs and are restored before UX places them.
			if (this.AV == null)
			{
				this.UX(graph);
			}
			else
			{
				this.HideSelfLoops(graph);
				this.TK(graph);
				this.RestoreSelfLoops(graph);
				this.UX(graph);
			}
			// Dropped so that a later call does not compare against centers from this run.
			this.initialCenters = null;
		}
		/// <summary>
		/// Returns the box spanning every point, starting from the first one; for example, (0,0)
		/// and (4,3) give origin (0,0), width 4 and height 3.
		/// </summary>
		private AY CalculateBounds(MBE points)
		{
			RY first = (RY) points.W;
			double minX = first.T;
			double maxX = first.T;
			double minY = first.R;
			double maxY = first.R;
			JU cursor = points.JE();
			while (cursor.O)
			{
				RY point = (RY) cursor.SE;
				minX = System.Math.Min(minX, point.T);
				maxX = System.Math.Max(maxX, point.T);
				minY = System.Math.Min(minY, point.R);
				maxY = System.Math.Max(maxY, point.R);
				cursor.G();
			}
			return new AY(minX, minY, maxX - minX, maxY - minY);
		}
		public override bool RF(FZE graph)
		{
			// With no core layouter there is nothing to check, so any graph is accepted.
			if (this.AV == null)
			{
				return true;
			}
			// Mirrors PF: LK is asked about the graph with the BE edges hidden, and they are
			// restored before the answer is returned.
			this.HideSelfLoops(graph);
			bool canLayout = this.LK(graph);
			this.RestoreSelfLoops(graph);
			return canLayout;
		}
		private MBE CreateArc(int corner, RY center, double radius, bool clockwise, int count)
		{
			MBE points = new MBE();
			// Each corner takes its own quarter of the angle range. bottomRight starts at 0 steps,
			// bottomLeft at count-1, topLeft at 2(count-1) and topRight at 3(count-1).
			int start;
			if (corner == this.topRight)
			{
				start = 3 * (count - 1);
			}
			else if (corner == this.topLeft)
			{
				start = 2 * (count - 1);
			}
			else if (corner == this.bottomLeft)
			{
				start = count - 1;
			}
			else
			{
				start = 0;
			}
			// count points split a quarter turn into count-1 equal steps. For count 3 the step is
			// π/4, so topRight covers the angles 6π/4 to 8π/4.
			double step = System.Math.PI / (2 * (count - 1));
			// true walks the angles upward and false walks the same points downward, so the arc
			// follows the direction the path travels.
			if (clockwise)
			{
				for (int i = start; i < start + count; i++)
				{
					double x = System.Math.Cos(i * step) * radius + center.T;
					double y = System.Math.Sin(i * step) * radius + center.R;
					points.M(new RY(x, y));
				}
			}
			else
			{
				for (int i = start + count - 1; i >= start; i--)
				{
					double x = System.Math.Cos(i * step) * radius + center.T;
					double y = System.Math.Sin(i * step) * radius + center.R;
					points.M(new RY(x, y));
				}
			}
			return points;
		}
		private MBE CreateArc(int corner, RY center, double radius, bool clockwise)
		{
			// The point count follows the quarter circle's length, πr/2, cut into ArcSegmentLength
			// pieces, with a minimum of 3; radius 20 gives ceil(31.4/5) = 7.
			int count = System.Math.Max(3, MAC.S(System.Math.Ceiling(System.Math.PI * radius * 0.5 / ArcSegmentLength)));
			return this.CreateArc(corner, center, radius, clockwise, count);
		}
		/// <summary>
		/// Appends one arc per listed corner, in the order corners gives them, each centered one
		/// radius inward from the matching corner of bounds.
		/// </summary>
		private MBE CreateRoundedCorners(int[] corners, AY bounds, double radius, bool clockwise)
		{
			MBE points = new MBE();
			for (int i = 0; i < corners.Length; i++)
			{
				if (corners[i] == this.topRight)
				{
					RY center = new RY(bounds.KS + bounds.HE - radius, bounds.FS + radius);
					points.BS(this.CreateArc(this.topRight, center, radius, clockwise));
				}
				else if (corners[i] == this.topLeft)
				{
					RY center = new RY(bounds.KS + radius, bounds.FS + radius);
					points.BS(this.CreateArc(this.topLeft, center, radius, clockwise));
				}
				else if (corners[i] == this.bottomLeft)
				{
					RY center = new RY(bounds.KS + radius, bounds.FS + bounds.UE - radius);
					points.BS(this.CreateArc(this.bottomLeft, center, radius, clockwise));
				}
				else if (corners[i] == this.bottomRight)
				{
					RY center = new RY(bounds.KS + bounds.HE - radius, bounds.FS + bounds.UE - radius);
					points.BS(this.CreateArc(this.bottomRight, center, radius, clockwise));
				}
			}
			return points;
		}
		protected virtual void UX(FZE graph)
		{
			// First pass: each kept loop moves with its node. Every point is shifted by the change
			// in the node's center, so the loop keeps its shape relative to the node.
			if (this.initialCenters != null || this.keepAllSelfLoopLayouts)
			{
				REE nodes = graph.IS();
				while (nodes.O)
				{
					RY currentCenter = graph.WC(nodes.RE);
					RY oldCenter = (RY) this.initialCenters.M(nodes.RE);
					if (!currentCenter.Equals(oldCenter) && oldCenter != null)
					{
						double dx = currentCenter.S - oldCenter.S;
						double dy = currentCenter.P - oldCenter.P;
						YBE edges = nodes.RE.DE();
						while (edges.O)
						{
							if (edges.PE.BE && !this.IsRerouted(graph, edges.PE))
							{
								MBE points = graph.VN(edges.PE);
								if (points.Count > 0)
								{
									for (QEE cell = points.LE; cell != null; cell = cell.T())
									{
										RY point = (RY) cell.K;
										point = new RY(point.S + dx, point.P + dy);
										cell.K = point;
									}
									graph.QN(edges.PE, points);
								}
							}
							edges.G();
						}
					}
					nodes.G();
				}
			}
			// Second pass: at each node, the BE edges still to be rerouted are collected and laid
			// out as nested loops.
			REE nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				UBE selfLoops = new UBE();
				YBE edgeCursor = node.JE();
				while (edgeCursor.O)
				{
					ABE edge = edgeCursor.PE;
					if (edge.BE && this.IsRerouted(graph, edge))
					{
						selfLoops.M(edge);
					}
					edgeCursor.G();
				}
				if (!selfLoops.G)
				{
					int count = selfLoops.Count;
					ABE[] loops = selfLoops.YS();
					FQE layout = graph.JC(node);
					double left = layout.R;
					double top = layout.K;
					double right = layout.R + layout.F;
					double bottom = layout.K + layout.V;
					double halfWidth = layout.F * 0.5;
					double halfHeight = layout.V * 0.5;
					// Loop spacing is capped at lineDistance but shrinks so that count loops fit
					// in half a side; width 30 with two loops gives min(15/3, 5) = 5.
					double distanceX = System.Math.Min(halfWidth / (count + 1), this.lineDistance);
					double distanceY = System.Math.Min(halfHeight / (count + 1), this.lineDistance);
					double distance = System.Math.Min(distanceY, distanceX);
					// Centers the group of attachment points within the half side: (15 - 1·5)/2 =
					// 5 for the example above. Rounded style uses the per-axis distances instead.
					double offsetX = (halfWidth - (count - 1) * distance) / 2d;
					double offsetY = (halfHeight - (count - 1) * distance) / 2d;
					if (this.layoutStyle == WME.Rounded)
					{
						offsetX = (halfWidth - (count - 1) * distanceX) / 2d;
						offsetY = (halfHeight - (count - 1) * distanceY) / 2d;
					}
					double baseRadius = 6d;
					double minimumLength = 12d;
					CJE insets = CJE.Z(graph, node);
					double leftSpace = NodeDistance + insets.T;
					double topSpace = NodeDistance + insets.L;
					double rightSpace = NodeDistance + insets.K;
					double bottomSpace = NodeDistance + insets.R;
					// Rounded loops need room for the arc plus a straight stretch; with leftSpace
					// 15 and offsetX 5 this gives 6 + max(15, 6+12-5) = 21.
					double roundedLeftSpace = baseRadius + System.Math.Max(leftSpace, baseRadius + minimumLength - offsetX);
					double roundedRightSpace = baseRadius + System.Math.Max(rightSpace, baseRadius + minimumLength - offsetX);
					double roundedTopSpace = baseRadius + System.Math.Max(topSpace, baseRadius + minimumLength - offsetY);
					double roundedBottomSpace = baseRadius + System.Math.Max(bottomSpace, baseRadius + minimumLength - offsetY);
					// Loops go to the least used quadrant, unless smart placement is off, which
					// forces topLeft.
					int corner = this.GetLeastUsedCorner(graph, node);
					if (!this.smartSelfLoopPlacement)
					{
						corner = this.topLeft;
					}
					if (corner == this.topLeft)
					{
						// Each loop leaves the top side, goes up, across to the left and down,
						// then enters the left side. Loop i is shifted outward by i steps, so the
						// loops nest without crossing.
						for (int i = 0; i < loops.Length; i++)
						{
							ABE loop = loops[i];
							if (this.layoutStyle == WME.Rounded)
							{
								// bends[1] to bends[3] are the corners of the loop's outer
								// rectangle, and CreateCorner replaces each with an arc. The
								// radius grows by a quarter of both spacings per loop, for example
								// 6 + 0.25·1·10 = 8.5 for the second loop.
								RY[] bends = new RY[5];
								bends[0] = new RY(left + offsetX + i * distanceX, top);
								bends[1] = new RY(bends[0].T, top - roundedTopSpace - i * this.lineDistance);
								bends[4] = new RY(left, top + offsetY + i * distanceY);
								bends[3] = new RY(left - roundedLeftSpace - i * this.lineDistance, bends[4].R);
								bends[2] = new RY(bends[3].T, bends[1].R);
								double radius = baseRadius + 0.25 * i * (distanceX + distanceY);
								MBE path = new MBE();
								path.M(bends[0]);
								path.BS(this.CreateCorner(bends[1], radius, this.topRight, false, this.cornerApproximationPointsCount));
								path.BS(this.CreateCorner(bends[2], radius, this.topLeft, false, this.cornerApproximationPointsCount));
								path.BS(this.CreateCorner(bends[3], radius, this.bottomLeft, false, this.cornerApproximationPointsCount));
								path.M(bends[4]);
								graph.ZN(loop, path);
							}
							else
							{
								double shift = i * distance;
								MBE path = new MBE();
								path.M(new RY(left + offsetX + shift, top));
								path.M(new RY(left + offsetX + shift, top - topSpace - shift));
								path.M(new RY(left - leftSpace - shift, top - topSpace - shift));
								path.M(new RY(left - leftSpace - shift, top + offsetY + shift));
								path.M(new RY(left, top + offsetY + shift));
								graph.ZN(loop, path);
							}
						}
					}
					else if (corner == this.bottomLeft)
					{
						// The same shape mirrored onto the bottom side, so the loop leaves
						// downward and CreateCorner is called with clockwise true.
						for (int i = 0; i < loops.Length; i++)
						{
							ABE loop = loops[i];
							if (this.layoutStyle == WME.Rounded)
							{
								RY[] bends = new RY[5];
								bends[0] = new RY(left + offsetX + i * distanceX, bottom);
								bends[1] = new RY(bends[0].T, bottom + roundedBottomSpace + i * this.lineDistance);
								bends[4] = new RY(left, bottom - offsetY - i * distanceY);
								bends[3] = new RY(left - roundedLeftSpace - i * this.lineDistance, bends[4].R);
								bends[2] = new RY(bends[3].T, bends[1].R);
								double radius = baseRadius + 0.25 * i * (distanceX + distanceY);
								MBE path = new MBE();
								path.M(bends[0]);
								path.BS(this.CreateCorner(bends[1], radius, this.bottomRight, true, this.cornerApproximationPointsCount));
								path.BS(this.CreateCorner(bends[2], radius, this.bottomLeft, true, this.cornerApproximationPointsCount));
								path.BS(this.CreateCorner(bends[3], radius, this.topLeft, true, this.cornerApproximationPointsCount));
								path.M(bends[4]);
								graph.ZN(loop, path);
							}
							else
							{
								double shift = i * distance;
								MBE path = new MBE();
								path.M(new RY(left + offsetX + shift, bottom));
								path.M(new RY(left + offsetX + shift, bottom + bottomSpace + shift));
								path.M(new RY(left - leftSpace - shift, bottom + bottomSpace + shift));
								path.M(new RY(left - leftSpace - shift, bottom - offsetY - shift));
								path.M(new RY(left, bottom - offsetY - shift));
								graph.ZN(loop, path);
							}
						}
					}
					else if (corner == this.topRight)
					{
						// Mirrored onto the right side: attachment points are measured inward from
						// right, and the loops go out past the right side.
						for (int i = 0; i < loops.Length; i++)
						{
							ABE loop = loops[i];
							if (this.layoutStyle == WME.Rounded)
							{
								RY[] bends = new RY[5];
								bends[0] = new RY(right - offsetX - i * distanceX, top);
								bends[1] = new RY(bends[0].T, top - roundedTopSpace - i * this.lineDistance);
								bends[4] = new RY(right, top + offsetY + i * distanceY);
								bends[3] = new RY(right + roundedRightSpace + i * this.lineDistance, bends[4].R);
								bends[2] = new RY(bends[3].T, bends[1].R);
								double radius = baseRadius + 0.25 * i * (distanceX + distanceY);
								MBE path = new MBE();
								path.M(bends[0]);
								path.BS(this.CreateCorner(bends[1], radius, this.topLeft, true, this.cornerApproximationPointsCount));
								path.BS(this.CreateCorner(bends[2], radius, this.topRight, true, this.cornerApproximationPointsCount));
								path.BS(this.CreateCorner(bends[3], radius, this.bottomRight, true, this.cornerApproximationPointsCount));
								path.M(bends[4]);
								graph.ZN(loop, path);
							}
							else
							{
								double shift = i * distance;
								MBE path = new MBE();
								path.M(new RY(right - offsetX - shift, top));
								path.M(new RY(right - offsetX - shift, top - topSpace - shift));
								path.M(new RY(right + rightSpace + shift, top - topSpace - shift));
								path.M(new RY(right + rightSpace + shift, top + offsetY + shift));
								path.M(new RY(right, top + offsetY + shift));
								graph.ZN(loop, path);
							}
						}
					}
					else if (corner == this.bottomRight)
					{
						// The bottom-right mirror, which turns the same way as the topLeft case
						// and so passes clockwise false.
						for (int i = 0; i < loops.Length; i++)
						{
							ABE loop = loops[i];
							if (this.layoutStyle == WME.Rounded)
							{
								RY[] bends = new RY[5];
								bends[0] = new RY(right - offsetX - i * distanceX, bottom);
								bends[1] = new RY(bends[0].T, bottom + roundedBottomSpace + i * this.lineDistance);
								bends[4] = new RY(right, bottom - offsetY - i * distanceY);
								bends[3] = new RY(right + roundedRightSpace + i * this.lineDistance, bends[4].R);
								bends[2] = new RY(bends[3].T, bends[1].R);
								double radius = baseRadius + 0.25 * i * (distanceX + distanceY);
								MBE path = new MBE();
								path.M(bends[0]);
								path.BS(this.CreateCorner(bends[1], radius, this.bottomLeft, false, this.cornerApproximationPointsCount));
								path.BS(this.CreateCorner(bends[2], radius, this.bottomRight, false, this.cornerApproximationPointsCount));
								path.BS(this.CreateCorner(bends[3], radius, this.topRight, false, this.cornerApproximationPointsCount));
								path.M(bends[4]);
								graph.ZN(loop, path);
							}
							else
							{
								double shift = i * distance;
								MBE path = new MBE();
								path.M(new RY(right - offsetX - shift, bottom));
								path.M(new RY(right - offsetX - shift, bottom + bottomSpace + shift));
								path.M(new RY(right + rightSpace + shift, bottom + bottomSpace + shift));
								path.M(new RY(right + rightSpace + shift, bottom - offsetY - shift));
								path.M(new RY(right, bottom - offsetY - shift));
								graph.ZN(loop, path);
							}
						}
					}
				}
				nodeCursor.G();
			}
		}
		/// <summary>
		/// Replaces a bend with a quarter arc of count points. The arc's center comes from
		/// cornerPoint.M with one-radius offsets signed by corner. With count below 2 the bend
		/// stays a single point.
		/// </summary>
		private MBE CreateCorner(RY cornerPoint, double radius, int corner, bool clockwise, int count)
		{
			MBE points = new MBE();
			if (count < 2)
			{
				points.M(cornerPoint);
				return points;
			}
			if (corner == this.topRight)
			{
				return this.CreateArc(this.topRight, cornerPoint.M(-radius, radius), radius, clockwise, count);
			}
			if (corner == this.topLeft)
			{
				return this.CreateArc(this.topLeft, cornerPoint.M(radius, radius), radius, clockwise, count);
			}
			if (corner == this.bottomLeft)
			{
				return this.CreateArc(this.bottomLeft, cornerPoint.M(radius, -radius), radius, clockwise, count);
			}
			if (corner == this.bottomRight)
			{
				return this.CreateArc(this.bottomRight, cornerPoint.M(-radius, -radius), radius, clockwise, count);
			}
			if (clockwise)
			{
				points.WE();
			}
			return points;
		}
		/// <summary>
		/// For each edge other than a BE edge being rerouted, finds the quadrant around the node
		/// center where the edge crosses the node's border, then returns the quadrant with the
		/// smallest count.
		/// </summary>
		private int GetLeastUsedCorner(FZE graph, KSE node)
		{
			RY center = graph.WC(node);
			AY bounds = graph.PN(node);
			int[] counts = new int[4];
			YBE edges = node.ME();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (!edge.BE || !this.IsRerouted(graph, edge))
				{
					MBE points = graph.IN(edge);
					RY endPoint;
					RY nextPoint;
					// The end at this node is the first point when edge.O is the node, and
					// otherwise the last point. The adjacent point gives the direction in which
					// the edge leaves.
					if (edge.O == node)
					{
						endPoint = (RY) points.W;
						nextPoint = (RY) points.NS(1);
					}
					else
					{
						endPoint = (RY) points.CE;
						nextPoint = (RY) points.NS(points.Count - 2);
					}
					RY borderPoint = JHE.GetBorderPoint(bounds, endPoint, nextPoint);
					// Falls back to the end point itself when the segment does not cross the
					// border.
					if (borderPoint == null)
					{
						borderPoint = endPoint;
					}
					double dx = borderPoint.T - center.T;
					double dy = borderPoint.R - center.R;
					// Only strictly positive or negative offsets pick a quadrant; any zero offset,
					// such as a point straight above the center, is counted as bottomLeft.
					if (dx > 0d && dy > 0d)
					{
						counts[this.bottomRight]++;
					}
					else if (dx > 0d && dy < 0d)
					{
						counts[this.topRight]++;
					}
					else if (dx < 0d && dy < 0d)
					{
						counts[this.topLeft]++;
					}
					else
					{
						counts[this.bottomLeft]++;
					}
				}
				edges.G();
			}
			// Strict comparisons give ties to the earlier corner in the order topRight, topLeft,
			// bottomLeft, bottomRight; counts 1, 0, 0, 2 give topLeft.
			int corner = this.topRight;
			if (counts[this.topLeft] < counts[corner])
			{
				corner = this.topLeft;
			}
			if (counts[this.bottomLeft] < counts[corner])
			{
				corner = this.bottomLeft;
			}
			if (counts[this.bottomRight] < counts[corner])
			{
				corner = this.bottomRight;
			}
			return corner;
		}
		private static RY GetBorderPoint(AY bounds, RY inside, RY outside)
		{
			// A crossing exists only when the first point lies in bounds and the second does not.
			if (!bounds.TE(inside) || bounds.TE(outside))
			{
				return null;
			}
			QY.ZY result = JHE.CalculateBorderPoint(bounds.S, bounds.P, bounds.HE, bounds.UE, inside.S, inside.P, outside.S, outside.P, null);
			return new RY(result.S, result.P);
		}
		private static QY.ZY CalculateBorderPoint(double x, double y, double width, double height, double x1, double y1, double x2, double y2, QY.ZY result)
		{
			if (result == null)
			{
				result = new QY.ZY();
			}
			// A start point outside the rectangle is returned unchanged.
			if (!(x1 >= x) || !(y1 >= y) || !(x1 <= x + width) || !(y1 <= y + height))
			{
				result.S = x1;
				result.P = y1;
				return result;
			}
			double dx = x2 - x1;
			double dy = y2 - y1;
			// Vertical and horizontal segments end on the side their direction points to; a
			// zero-length segment ends at y + height.
			if (dx == 0d)
			{
				result.S = x1;
				result.P = dy < 0d ? y : y + height;
				return result;
			}
			if (dy == 0d)
			{
				result.S = dx < 0d ? x : x + width;
				result.P = y1;
				return result;
			}
			double slope = dy / dx;
			// Otherwise the line is cut at the side it heads for. If it would meet that side above
			// y or below y + height, it crosses the top or bottom edge instead. For rectangle
			// (0,0,10,10) from (5,5) toward (20,8), the slope is 0.2 and y at the right side is 6,
			// so the result is (10,6).
			if (dx > 0d)
			{
				double yAtRight = y1 + slope * (x + width - x1);
				if (yAtRight < y)
				{
					result.S = x1 + (y - y1) / slope;
					result.P = y;
				}
				else if (yAtRight <= y + height)
				{
					result.S = x + width;
					result.P = yAtRight;
				}
				else
				{
					result.S = x1 + (y + height - y1) / slope;
					result.P = y + height;
				}
				return result;
			}
			double yAtLeft = y1 + slope * (x - x1);
			if (yAtLeft < y)
			{
				result.S = x1 + (y - y1) / slope;
				result.P = y;
			}
			else if (yAtLeft <= y + height)
			{
				result.S = x;
				result.P = yAtLeft;
			}
			else
			{
				result.S = x1 + (y + height - y1) / slope;
				result.P = y + height;
			}
			return result;
		}
		private bool IsRerouted(FZE graph, ABE edge)
		{
			// keepAllSelfLoopLayouts keeps every loop. Without recorded centers or a PN provider
			// every loop is rerouted. Otherwise the provider decides for each edge.
			if (this.keepAllSelfLoopLayouts)
			{
				return false;
			}
			if (this.initialCenters == null)
			{
				return true;
			}
			OBE keepLayout = graph.RE(JHE.PN);
			if (keepLayout == null)
			{
				return true;
			}
			return !keepLayout.M(edge);
		}
		private void HideSelfLoops(FZE graph)
		{
			// Each BE edge is stored in hiddenSelfLoops before graph.YE is called on it, so
			// RestoreSelfLoops can later hand each one to graph.OE.
			YBE edges = graph.ZS();
			while (edges.O)
			{
				if (edges.PE.BE)
				{
					this.hiddenSelfLoops.EE(edges.PE);
					graph.YE(edges.PE);
				}
				edges.G();
			}
		}
		private void RestoreSelfLoops(FZE graph)
		{
			// Drains hiddenSelfLoops completely, leaving it empty for the next hide.
			while (!this.hiddenSelfLoops.G)
			{
				graph.OE(this.hiddenSelfLoops.US());
			}
		}
		/// <summary>
		/// When set, PF records centers even without a PN provider, and no loop is rerouted.
		/// </summary>
		public virtual bool YX
		{
			get
			{
				return this.keepAllSelfLoopLayouts;
			}
			set
			{
				this.keepAllSelfLoopLayouts = value;
			}
		}
	}
}
