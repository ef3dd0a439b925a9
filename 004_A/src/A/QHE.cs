/*
 * Computes where a label sits along an edge drawn as a polyline, for nine candidate positions
 * coded as the bit values 1 to 256. A bit mask picks which positions are allowed, and settings for
 * distance, angle, auto-rotation, auto-flipping and edge-relative sides shape every placement. O
 * builds one candidate per allowed bit through the protected U, and G hands those candidates to
 * LVS.S to pick a parameter for an existing layout. U picks a segment: the first, the middle one
 * by length, or the last. It then either pushes the label off the segment line or snaps it beside
 * the source or target node through CalculateAnchor.
 */
using System;

namespace A
{
	public class QHE : IQE
	{
		/// <summary>
		/// Margin around node boxes, used both to test whether a segment end touches a node and to
		/// keep labels clear of the node.
		/// </summary>
		private const double LabelGap = 5;
		/// <summary>
		/// Side codes produced by GetMainSide and GetAlternativeSide and read by CalculateAnchor.
		/// </summary>
		private const sbyte SideTop = 0;
		private const sbyte SideBottom = 1;
		private const sbyte SideLeft = 2;
		private const sbyte SideRight = 3;
		/// <summary>
		/// Tolerance for treating two points as equal and for the length of the artificial step
		/// built for a zero-length segment.
		/// </summary>
		private const double Epsilon = 0.0001;
		private double angle;
		private bool autoFlipping;
		private bool distanceRelativeToEdge;
		public QHE() : this(OME.M)
		{
		}
		/// <summary>
		/// Bit set of allowed positions; each bit is one of the powers of two from 1 to 256 that
		/// CreateAllParameters lists.
		/// </summary>
		private int candidateMask = 63;
		private double distance = 2;
		private bool autoRotationEnabled = true;
		public QHE(OME candidates)
		{
			candidateMask = (int)candidates;
		}
		private static readonly IY XAxis = new IY(1, 0);
		public virtual OME W
		{
			get
			{
				return (OME)candidateMask;
			}
		}
		public virtual bool SE
		{
			get
			{
				return distanceRelativeToEdge;
			}
			set
			{
				distanceRelativeToEdge = value;
			}
		}
		public virtual bool CE
		{
			get
			{
				return autoRotationEnabled;
			}
			set
			{
				autoRotationEnabled = value;
			}
		}
		public virtual bool NE
		{
			get
			{
				return autoFlipping;
			}
			set
			{
				autoFlipping = value;
			}
		}
		public virtual double PE
		{
			get
			{
				return angle;
			}
			set
			{
				angle = value;
			}
		}
		public virtual double BE
		{
			get
			{
				return distance;
			}
			set
			{
				// Only the magnitude is kept, so a value of -3 is stored as 3.
				distance = System.Math.Abs(value);
			}
		}
		/// <summary>
		/// Default parameter: the first of 128, 64, 16 and 8 found in the mask, checked in that
		/// order, and 128 when none of them is set.
		/// </summary>
		public virtual object H
		{
			get
			{
				if ((candidateMask & 128) != 0)
				{
					return new ZHE(128);
				}
				else if ((candidateMask & 64) != 0)
				{
					return new ZHE(64);
				}
				else if ((candidateMask & 16) != 0)
				{
					return new ZHE(16);
				}
				else if ((candidateMask & 8) != 0)
				{
					return new ZHE(8);
				}
				else
				{
					return new ZHE(128);
				}
			}
		}
		/// <summary>
		/// Builds one ZHE for each of the nine bit values in ascending order; O walks this array
		/// and filters it by the mask.
		/// </summary>
		private object[] CreateAllParameters()
		{
			IES list = new IES();
			list.M(new ZHE(1));
			list.M(new ZHE(2));
			list.M(new ZHE(4));
			list.M(new ZHE(8));
			list.M(new ZHE(16));
			list.M(new ZHE(32));
			list.M(new ZHE(64));
			list.M(new ZHE(128));
			list.M(new ZHE(256));
			return list.GE();
		}
		/// <summary>
		/// Rejects bounds that EJE.T flags, then rebuilds every allowed candidate for the edge and
		/// lets LVS.S choose among them by the layout's BS. If candidates.G holds, the default H is
		/// returned instead.
		/// </summary>
		public virtual object G(TY labelLayout, NQE edgeLayout, FQE sourceNode, FQE targetNode)
		{
			if (EJE.T(labelLayout))
			{
				throw new System.ArgumentException("Invalid label bounds: " + labelLayout);
			}
			else
			{
				YQE label = new YQE();
				label.K = labelLayout;
				MBE candidates = O(label, edgeLayout, sourceNode, targetNode);
				if (candidates.G)
				{
					return H;
				}
				else
				{
					return LVS.S(candidates, labelLayout.BS).TS;
				}
			}
		}
		/// <summary>
		/// Factory for parameters that accepts only the nine single-bit values; 3 or 512, for
		/// example, throw ArgumentException.
		/// </summary>
		public static object ZE(int position)
		{
			switch (position)
			{
				case 1:
				case 2:
				case 4:
				case 8:
				case 16:
				case 32:
				case 64:
				case 128:
				case 256:
					return new ZHE(position);
				default:
					throw new System.ArgumentException("Invalid position: " + position);
			}
		}
		/// <summary>
		/// Reads the bit value of a parameter and turns a wrong parameter type into
		/// ArgumentException.
		/// </summary>
		public static int QE(object parameter)
		{
			try
			{
				return ((ZHE)parameter).S();
			}
			catch (System.InvalidCastException)
			{
				throw new System.ArgumentException("Invalid model parameter type.");
			}
		}
		/// <summary>
		/// A parameter is valid only if it is a ZHE whose bit is present in the current mask W.
		/// </summary>
		public virtual bool EE(object parameter)
		{
			if (parameter is ZHE)
			{
				int position = ((ZHE)parameter).S();
				return (((int)W & position) != 0);
			}
			return false;
		}
		/// <summary>
		/// Any argument that is not a ZHE, null included, falls back to the default H before the
		/// layout is computed.
		/// </summary>
		public virtual TY U(LY labelSize, NQE edgeLayout, FQE sourceNode, FQE targetNode, object parameter)
		{
			object chosen;
			if (parameter is ZHE)
			{
				chosen = parameter;
			}
			else
			{
				chosen = H;
			}
			ZHE positionParameter = (ZHE)chosen;
			return U(labelSize, edgeLayout, sourceNode, targetNode, (TME)positionParameter.ls);
		}
		/// <summary>
		/// Yields one candidate per allowed bit, in ascending bit order, each sized from
		/// label.K.DE.
		/// </summary>
		public virtual MBE O(UQE label, NQE edgeLayout, FQE sourceNode, FQE targetNode)
		{
			MBE candidates = new MBE();
			object[] parameters = CreateAllParameters();
			for (int i = 0; i < parameters.Length; ++i)
			{
				int position = ((ZHE)parameters[i]).ls;
				if ((candidateMask & position) != 0)
				{
					LY size = label.K.DE;
					TY layout = U(size, edgeLayout, sourceNode, targetNode, (TME)position);
					bool isCenter;
					// Bits 64, 128 and 256 are flagged as center candidates, while the six side
					// positions are not.
					switch (position)
					{
						case 256:
							isCenter = true;
							break;
						case 128:
							isCenter = true;
							break;
						case 64:
							isCenter = true;
							break;
						default:
							isCenter = false;
							break;
					}
					candidates.M(new JQE(layout, parameters[i], label, isCenter));
				}
			}
			return candidates;
		}
		/// <summary>
		/// Places a label of the given size for one position and returns it.
		/// </summary>
		protected virtual TY U(LY labelSize, NQE edgeLayout, FQE sourceNode, FQE targetNode, TME position)
		{
			TY label = new TY(new RY(0, 0), labelSize);
			// Starting rotation, which is kept when the edge has too few points or when
			// auto-rotation is off.
			label.WE = 2 * System.Math.PI - angle;
			RY[] points = EJE.RE(edgeLayout, sourceNode, targetNode, 0).I();
			// With fewer than two points there is no segment, so the label is placed from the
			// source node's R and K.
			if (points.Length < 2)
			{
				AY bounds = label.U;
				label.ES(sourceNode.R + ((LY)bounds).S * 0.5, sourceNode.K - ((LY)bounds).P * 0.5);
				if (NE)
				{
					EJE.ES(label);
				}
				return label;
			}
			// A single segment shorter than Epsilon has no usable direction, so the label sits on
			// its first point.
			if (points.Length == 2 && RY.F(points[0], points[1]) < Epsilon)
			{
				label.ES(points[0].S, points[0].P);
				if (NE)
				{
					EJE.ES(label);
				}
				return label;
			}
			double totalLength = 0;
			for (int i = 0; i < points.Length - 1; i++)
			{
				totalLength += RY.F(points[i], points[i + 1]);
			}
			// The middle segment is the first one whose running length passes half the total. With
			// lengths 10, 30 and 20, half is 30; the running sums are 10 and then 40, so segment 1
			// is chosen.
			double halfLength = totalLength / 2;
			double length = 0;
			int middleSegment = 0;
			for (int i = 0; i < points.Length - 1; i++)
			{
				length += RY.F(points[i], points[i + 1]);
				if (length > halfLength)
				{
					middleSegment = i;
					break;
				}
			}
			int segment = 0;
			if (position == TME.P || position == TME.V || position == TME.R)
			{
				segment = middleSegment;
			}
			else if (position == TME.L || position == TME.I || position == TME.K)
			{
				segment = points.Length - 2;
			}
			RY start = points[segment];
			RY end = points[segment + 1];
			// A zero-length segment gets an artificial end Epsilon away, in the direction from
			// target center plus Z to source center plus I, or along +x when those coincide. This
			// keeps rotation, side choice and distance-to-line working with a nonzero direction.
			if (start.Equals(end))
			{
				double dx = sourceNode.R + sourceNode.F * 0.5 + edgeLayout.I.S - (targetNode.R + targetNode.F * 0.5 + edgeLayout.Z.S);
				double dy = sourceNode.K + sourceNode.V * 0.5 + edgeLayout.I.P - (targetNode.K + targetNode.V * 0.5 + edgeLayout.Z.P);
				if (dx == 0 && dy == 0)
				{
					end = new RY(start.S + Epsilon, start.P);
				}
				else
				{
					double directionLength = System.Math.Sqrt(dx * dx + dy * dy);
					end = new RY(start.S + Epsilon * dx / directionLength, start.P + Epsilon * dy / directionLength);
				}
			}
			// The label follows the segment direction, less the fixed angle, kept within 0 to 2π.
			if (autoRotationEnabled)
			{
				double rotation = IY.J(new IY(end, start), new IY(1, 0)) - angle;
				label.WE = NormalizeAngle(rotation);
			}
			CY line = new CY(start, end);
			bool isMiddleSegment = segment == middleSegment;
			// Source-side positions snap beside the source node only when the segment start lies
			// within LabelGap of its box; otherwise they are offset from the start point.
			// Target-side positions work the same way with the end point.
			if (position == TME.S || position == TME.F || position == TME.T)
			{
				if (IsNear(sourceNode, start, LabelGap))
				{
					PlaceNearSource(label, line, sourceNode, (int)position, isMiddleSegment);
				}
				else
				{
					PlaceAlongSegment(label, line, start, (int)position);
				}
			}
			else if (position == TME.L || position == TME.I || position == TME.K)
			{
				if (IsNear(targetNode, end, LabelGap))
				{
					PlaceNearTarget(label, line, targetNode, (int)position, isMiddleSegment);
				}
				else
				{
					PlaceAlongSegment(label, line, end, (int)position);
				}
			}
			else
			{
				RY center = new RY((start.S + end.S) / 2, (start.P + end.P) / 2);
				PlaceAlongSegment(label, line, center, (int)position);
			}
			if (NE)
			{
				EJE.ES(label);
			}
			return label;
		}
		/// <summary>
		/// Strict test of the point against the box grown by tolerance on every side, so a point
		/// exactly on the grown border counts as outside.
		/// </summary>
		private static bool IsNear(FQE box, RY point, double tolerance)
		{
			return ((box.R - tolerance < point.S && box.R + box.F + tolerance > point.S) && (box.K - tolerance < point.P && box.K + box.V + tolerance > point.P));
		}
		/// <summary>
		/// One addition of 2π, then subtraction until the value is no more than 2π, so inputs above
		/// -2π end up in 0 to 2π; for example, -1 becomes about 5.283.
		/// </summary>
		private static double NormalizeAngle(double value)
		{
			if (value < 0)
			{
				value += (double)(2 * System.Math.PI);
			}
			while (value > 2 * System.Math.PI)
			{
				value -= (double)(2 * System.Math.PI);
			}
			return value;
		}
		/// <summary>
		/// Splits the direction angle into four quarters centered on the axes: [π/4, 3π/4) is top,
		/// [3π/4, 5π/4) is left, [5π/4, 7π/4) is bottom, and the rest is right.
		/// </summary>
		private static sbyte GetMainSide(CY segment)
		{
			double segmentAngle = IY.J(segment.RE(), XAxis);
			if (segmentAngle >= System.Math.PI * 0.25 && segmentAngle < System.Math.PI * 0.75)
			{
				return SideTop;
			}
			if (segmentAngle >= System.Math.PI * 0.75 && segmentAngle < System.Math.PI * 1.25)
			{
				return SideLeft;
			}
			if (segmentAngle >= System.Math.PI * 1.25 && segmentAngle < System.Math.PI * 1.75)
			{
				return SideBottom;
			}
			return SideRight;
		}
		/// <summary>
		/// Picks the neighbouring side on whichever half of the main quarter the angle falls. For
		/// example, 0.3 gives top and 6.0 gives bottom, both lying in the right quarter.
		/// </summary>
		private static sbyte GetAlternativeSide(CY segment)
		{
			double segmentAngle = IY.J(segment.RE(), XAxis);
			if (segmentAngle >= System.Math.PI * 0.25 && segmentAngle < System.Math.PI * 0.75)
			{
				if (segmentAngle <= System.Math.PI * 0.5)
				{
					return SideRight;
				}
				else
				{
					return SideLeft;
				}
			}
			if (segmentAngle >= System.Math.PI * 0.75 && segmentAngle < System.Math.PI * 1.25)
			{
				if (segmentAngle <= System.Math.PI)
				{
					return SideTop;
				}
				else
				{
					return SideBottom;
				}
			}
			if (segmentAngle >= System.Math.PI * 1.25 && segmentAngle < System.Math.PI * 1.75)
			{
				if (segmentAngle <= System.Math.PI * 1.5)
				{
					return SideLeft;
				}
				else
				{
					return SideRight;
				}
			}
			if (segmentAngle <= System.Math.PI)
			{
				return SideTop;
			}
			return SideBottom;
		}
		/// <summary>
		/// Center bits sit exactly on the anchor. Other bits are pushed along the vector that IY.M
		/// derives from the segment direction and are then pulled back until their nearest corner
		/// lies distance from the line.
		/// </summary>
		private void PlaceAlongSegment(TY label, CY segment, RY anchor, int position)
		{
			if (position == 128 || position == 256 || position == 64)
			{
				label.ES(anchor.S, anchor.P);
				return;
			}
			IY offset = IY.M(segment.RE());
			// Without edge-relative mode, the flip depends on the offset's angle to the x axis, so
			// positions 1, 2 and 4 and positions 8, 16 and 32 stay on fixed opposite sides
			// whatever the edge direction. In edge-relative mode only 8, 16 and 32 flip, so the
			// side follows the edge.
			if (!distanceRelativeToEdge)
			{
				double segmentAngle = IY.J(XAxis, offset);
				if (segmentAngle >= System.Math.PI)
				{
					if (position == 16 || position == 32 || position == 8)
					{
						offset = new IY(-offset.L, -offset.T);
					}
				}
				else
				{
					if (position == 2 || position == 1 || position == 4)
					{
						offset = new IY(-offset.L, -offset.T);
					}
				}
			}
			else
			{
				if (position == 16 || position == 8 || position == 32)
				{
					offset = new IY(-offset.L, -offset.T);
				}
			}
			// The first push is deliberately too long, distance plus HE plus UE, so the label
			// surely clears the line before the correction below.
			offset.V(distance + label.HE + label.UE);
			RY location = IY.F(anchor, offset);
			label.ES(location.S, location.P);
			RY[] corners = TY.EC(label);
			double minDistance = double.MaxValue;
			for (int i = 0; i < corners.Length; i++)
			{
				minDistance = System.Math.Min(minDistance, DistanceToLine(segment, corners[i]));
			}
			// The reverse of the push, scaled by the excess of the nearest corner's distance over
			// distance; with a nearest corner at 12 and distance 2, the label moves back by 10.
			IY back = new IY(-offset.L, -offset.T);
			back.R();
			back.V(minDistance - distance);
			location = IY.F(location, back);
			label.ES(location.S, location.P);
		}
		private void PlaceNearTarget(TY label, CY segment, FQE node, int position, bool isMiddleSegment)
		{
			PlaceNearNode(label, segment.BE, segment.W, node, position, false, isMiddleSegment);
		}
		private void PlaceNearSource(TY label, CY segment, FQE node, int position, bool isMiddleSegment)
		{
			PlaceNearNode(label, segment.W, segment.BE, node, position, true, isMiddleSegment);
		}
		/// <summary>
		/// Places the label on the main side of the node, then may try the adjacent side and keep
		/// whichever scores better under UPS.S against the node box. The result is left in
		/// label.IE.
		/// </summary>
		private void PlaceNearNode(TY label, RY nodePoint, RY otherPoint, FQE node, int position, bool atSource, bool isMiddleSegment)
		{
			AY nodeBox = new AY(node.R, node.K, node.F, node.V);
			CY segment = new CY(nodePoint, otherPoint);
			sbyte side = GetMainSide(segment);
			RY firstAnchor = CalculateAnchor(side, segment, label, node, position, atSource, isMiddleSegment);
			label.IE = firstAnchor;
			double firstScore = UPS.S(nodeBox, label);
			AY labelBounds = label.U;
			bool tryAlternative = false;
			// The alternative is tried only for diagonal segments whose first score is outside 2.5
			// to 6, and only when the far point lies beyond the node's extent grown by LabelGap
			// and half the label size.
			if (System.Math.Abs(nodePoint.S - otherPoint.S) > Epsilon && System.Math.Abs(nodePoint.P - otherPoint.P) > Epsilon && (firstScore < 2.5 || firstScore > 6))
			{
				if (side == SideTop || side == SideBottom)
				{
					tryAlternative = otherPoint.S < nodeBox.KS - LabelGap - ((LY)labelBounds).S * 0.5 || otherPoint.S > nodeBox.KS + nodeBox.HE + LabelGap + ((LY)labelBounds).S * 0.5;
				}
				else if (side == SideLeft || side == SideRight)
				{
					tryAlternative = otherPoint.P < nodeBox.FS - LabelGap - ((LY)labelBounds).P * 0.5 || otherPoint.P > nodeBox.FS + nodeBox.UE + LabelGap + ((LY)labelBounds).P * 0.5;
				}
			}
			if (!tryAlternative)
			{
				return;
			}
			sbyte alternativeSide = GetAlternativeSide(segment);
			RY alternativeAnchor = CalculateAnchor(alternativeSide, segment, label, node, position, atSource, isMiddleSegment);
			label.IE = alternativeAnchor;
			double alternativeScore = UPS.S(nodeBox, label);
			// Reverts when the alternative scores below 2.5, or when both scores are above 2.5 and
			// the alternative's is larger. A first score of 1 with an alternative of 3 keeps the
			// alternative; 7 against 8 reverts.
			if (alternativeScore < 2.5 || (alternativeScore > firstScore && firstScore > 2.5))
			{
				label.IE = firstAnchor;
			}
		}
		/// <summary>
		/// Works on a new TY built from the template and returns its IE. The label starts clear of
		/// the segment, is slid until a reference point meets the segment line, and is then shifted
		/// by distance.
		/// </summary>
		private RY CalculateAnchor(sbyte side, CY segment, TY labelTemplate, FQE node, int position, bool atSource, bool isMiddleSegment)
		{
			TY label = new TY(labelTemplate);
			RY first = segment.W;
			RY second = segment.BE;
			double segmentAngle = IY.J(segment.RE(), XAxis);
			AY size = label.U;
			if (side == SideTop)
			{
				bool beforeEdge;
				// Chooses whether the label goes left of the segment's x range or right of it,
				// from the bit, from source versus target in edge-relative mode, and from the
				// direction angle otherwise.
				if (distanceRelativeToEdge)
				{
					beforeEdge = atSource && position == 1 || !atSource && position == 4;
				}
				else
				{
					beforeEdge = (position == 1 || position == 4) && segmentAngle <= System.Math.PI * 0.5 || (position == 8 || position == 32) && segmentAngle > System.Math.PI * 0.5;
				}
				// Puts the label center LabelGap above the node, but no higher than the far
				// point's y.
				double y = node.K - LabelGap - size.UE * 0.5;
				if (y < second.P)
				{
					y = second.P;
				}
				// Starts a full label width outside the segment's x range on the chosen side, so
				// the slide below moves toward the line.
				double x = beforeEdge ? System.Math.Min(first.S, second.S) - ((LY)size).S : System.Math.Max(first.S, second.S) + ((LY)size).S;
				label.ES(x, y);
				RY reference;
				// Bits 64 and 256 align their BS with the line, while every other bit aligns the
				// corner nearest the line.
				switch (position)
				{
					case 64:
					case 256:
						reference = label.BS;
						break;
					default:
						reference = FindClosestCorner(TY.EC(label), segment);
						break;
				}
				// Horizontal slide that puts the reference point on the segment line; side
				// positions then move distance further away from it.
				RY intersection = IntersectLines(segment, reference, 1, 0);
				label.XE(intersection.S - reference.S, 0);
				switch (position)
				{
					case 64:
					case 256:
						break;
					default:
						double shift = beforeEdge ? -distance : distance;
						label.XE(shift, 0);
						break;
				}
			}
			else if (side == SideBottom)
			{
				bool beforeEdge;
				if (distanceRelativeToEdge)
				{
					beforeEdge = atSource && position == 8 || !atSource && position == 32;
				}
				else
				{
					beforeEdge = (position == 8 || position == 32) && segmentAngle > System.Math.PI * 1.5 || (position == 1 || position == 4) && segmentAngle <= System.Math.PI * 1.5;
				}
				double y = node.K + node.V + LabelGap + size.UE * 0.5;
				if (y > second.P)
				{
					y = second.P;
				}
				double x = beforeEdge ? System.Math.Min(first.S, second.S) - ((LY)size).S : System.Math.Max(first.S, second.S) + ((LY)size).S;
				label.ES(x, y);
				RY reference;
				switch (position)
				{
					case 64:
					case 256:
						reference = label.BS;
						break;
					default:
						reference = FindClosestCorner(TY.EC(label), segment);
						break;
				}
				RY intersection = IntersectLines(segment, reference, 1, 0);
				label.XE(intersection.S - reference.S, 0);
				switch (position)
				{
					case 64:
					case 256:
						break;
					default:
						double shift = beforeEdge ? -distance : distance;
						label.XE(shift, 0);
						break;
				}
			}
			else if (side == SideLeft)
			{
				// Left and right mirror top and bottom with the axes swapped: the clamp is on x,
				// and the slide runs vertically along a line through the reference.
				bool belowEdge;
				if (distanceRelativeToEdge)
				{
					belowEdge = atSource && position == 1 || !atSource && position == 4;
				}
				else
				{
					belowEdge = position == 8 || position == 32;
				}
				double x = node.R - LabelGap - size.HE * 0.5;
				if (x < second.S)
				{
					x = second.S;
				}
				double y = belowEdge ? System.Math.Max(first.P, second.P) + ((LY)size).P : System.Math.Min(first.P, second.P) - ((LY)size).P;
				label.ES(x, y);
				RY reference;
				switch (position)
				{
					case 64:
					case 256:
						reference = label.BS;
						break;
					default:
						reference = FindClosestCorner(TY.EC(label), segment);
						break;
				}
				RY intersection = IntersectLines(segment, reference, 0, 1);
				label.XE(0, intersection.P - reference.P);
				switch (position)
				{
					case 64:
					case 256:
						break;
					default:
						double shift = belowEdge ? distance : -distance;
						label.XE(0, shift);
						break;
				}
			}
			else if (side == SideRight)
			{
				bool belowEdge;
				if (distanceRelativeToEdge)
				{
					belowEdge = atSource && position == 8 || !atSource && position == 32;
				}
				else
				{
					belowEdge = position == 8 || position == 32;
				}
				double x = node.R + node.F + LabelGap + size.HE * 0.5;
				if (x > second.S)
				{
					x = second.S;
				}
				double y = belowEdge ? System.Math.Max(first.P, second.P) + ((LY)size).P : System.Math.Min(first.P, second.P) - ((LY)size).P;
				label.ES(x, y);
				RY reference;
				switch (position)
				{
					case 64:
					case 256:
						reference = label.BS;
						break;
					default:
						reference = FindClosestCorner(TY.EC(label), segment);
						break;
				}
				RY intersection = IntersectLines(segment, reference, 0, 1);
				label.XE(0, intersection.P - reference.P);
				switch (position)
				{
					case 64:
					case 256:
						break;
					default:
						double shift = belowEdge ? distance : -distance;
						label.XE(0, shift);
						break;
				}
			}
			// On the middle segment, a label whose BS ended nearer the far point than the node
			// point is instead centered on the segment. Bits up to 4 become 2, bits up to 32
			// become 16, and all others become 128.
			if (isMiddleSegment)
			{
				if (RY.F(label.BS, first) > RY.F(label.BS, second))
				{
					int fallbackPosition = 128;
					if (position <= 4)
					{
						fallbackPosition = 2;
					}
					else if (position <= 32)
					{
						fallbackPosition = 16;
					}
					RY center = new RY((first.S + second.S) / 2, (first.P + second.P) / 2);
					PlaceAlongSegment(label, segment, center, fallbackPosition);
				}
			}
			return label.IE;
		}
		/// <summary>
		/// Returns the corner with the smallest distance to the segment line, and null when corners
		/// is empty.
		/// </summary>
		private static RY FindClosestCorner(RY[] corners, CY segment)
		{
			double minDistance = double.MaxValue;
			RY closest = null;
			for (int i = 0; i < corners.Length; ++i)
			{
				double cornerDistance = DistanceToLine(segment, corners[i]);
				if (cornerDistance < minDistance)
				{
					closest = corners[i];
					minDistance = cornerDistance;
				}
			}
			return closest;
		}
		/// <summary>
		/// Perpendicular distance to the infinite line through the segment, by Pythagoras;
		/// negatives caused by rounding are clamped to 0. For start (0,0), end (4,0) and point
		/// (1,3), the squared length is 10 and the squared projection is 1, giving 3.
		/// </summary>
		private static double DistanceToLine(CY segment, RY point)
		{
			RY start = segment.W;
			RY end = segment.BE;
			double dx = end.S - start.S;
			double dy = end.P - start.P;
			double px = point.S - start.S;
			double py = point.P - start.P;
			double dot = px * dx + py * dy;
			double projectedSquared = dot * dot / (dx * dx + dy * dy);
			double squaredDistance = px * px + py * py - projectedSquared;
			if (squaredDistance < 0)
			{
				squaredDistance = 0;
			}
			return System.Math.Sqrt(squaredDistance);
		}
		/// <summary>
		/// Hands MU.I the segment's end and start points, followed by point and point plus (dx,
		/// dy), so the second line passes through point in the given direction.
		/// </summary>
		private static RY IntersectLines(CY segment, RY point, double dx, double dy)
		{
			RY end = segment.BE;
			RY start = segment.W;
			double x = point.T;
			double y = point.R;
			return MU.I(end.T, end.R, start.T, start.R, x, y, x + dx, y + dy);
		}
		/// <summary>
		/// Wrapper that carries one position bit as a model parameter; ls holds it and S returns
		/// it.
		/// </summary>
		internal class ZHE
		{
			internal readonly int ls;
			public ZHE(int position)
			{
				ls = position;
			}
			public virtual int S()
			{
				return ls;
			}
		}
	}
}
