/*
 * Scores how much two boxes, or a box and a segment, overlap, using ratios to the boxes' own
 * sizes. Boxes whose (OE, GE) pair is one of four axis-aligned values become AY rectangles and use
 * plain rectangle arithmetic. Other boxes are clipped corner by corner, with crossing points
 * gathered in an MBE and copied to an array; for box pairs the points are sorted by angle around
 * their centroid so the shoelace area can be taken. The segment score blends how close the inside
 * part lies to a reference point with how long it is, weighted 3 to 1.
 */
using System;
using System.Collections;

namespace A
{
	internal class OVS
	{
		/// <summary>
		/// Orders points by the IY.J value of the vector from their centroid against the fixed (0,
		/// -1) vector, treated as an angle, so points follow each other around the centroid.
		/// </summary>
		private class AngleComparer : IComparer
		{
			private RY center;

			/// <summary>
			/// The centroid is the plain mean of the points passed in, so the same array that is
			/// later sorted must be given here.
			/// </summary>
			internal AngleComparer(RY[] points)
			{
				double x = 0d;
				double y = 0d;
				for (int i = 0; i < points.Length; i++)
				{
					x += points[i].S;
					y += points[i].P;
				}
				center = new RY(x / points.Length, y / points.Length);
			}

			private static readonly IY Reference = new IY(0d, -1d);

			public virtual int Compare(object o1, object o2)
			{
				IY first = new IY(center, (RY)o1);
				IY second = new IY(center, (RY)o2);

				double firstAngle = IY.J(Reference, first);
				double secondAngle = IY.J(Reference, second);
				// Equal values, and any NaN, fall through to 0.
				if (!(firstAngle < secondAngle))
				{
					if (!(firstAngle > secondAngle))
					{
						return 0;
					}
					return 1;
				}
				return -1;
			}
		}

		private const double Tolerance = 0.001;

		private const int DistanceWeight = 3;

		private const int LengthWeight = 1;

		private OVS()
		{
		}

		/// <summary>
		/// Each of the four accepted (OE, GE) pairs anchors the box differently at (QE, ME), and
		/// for the (±1, 0) pairs UE and HE swap roles as width and height. Any other pair returns
		/// null, so callers check IsAxisParallel first.
		/// </summary>
		private static AY ToRectangle(TY box)
		{
			double x;
			double y;
			double width;
			double height;
			if (box.OE == 0d && box.GE == -1d)
			{
				x = box.QE;
				y = box.ME - box.UE;
				width = box.HE;
				height = box.UE;
			}
			else if (box.OE == 0d && box.GE == 1d)
			{
				x = box.QE - box.HE;
				y = box.ME;
				width = box.HE;
				height = box.UE;
			}
			else if (box.OE == 1d && box.GE == 0d)
			{
				x = box.QE;
				y = box.ME;
				width = box.UE;
				height = box.HE;
			}
			else if (box.OE == -1d && box.GE == 0d)
			{
				x = box.QE - box.UE;
				y = box.ME - box.HE;
				width = box.UE;
				height = box.HE;
			}
			else
			{
				return null;
			}
			return new AY(x, y, width, height);
		}

		private static bool IsAxisParallel(TY box)
		{
			if (box.OE == 0d && (box.GE == -1d || box.GE == 1d))
			{
				return true;
			}
			if (box.OE == -1d && box.GE == 0d)
			{
				return true;
			}
			return box.OE == 1d && box.GE == 0d;
		}

		/// <summary>
		/// Two axis-parallel boxes go through RectangleOverlap. Otherwise, TY.TE holding either way
		/// round, or equality, scores 1, and no crossing points score 0. In the remaining case the
		/// intersection polygon's area is divided by each box's HE*UE and the larger share is
		/// returned, so a small box mostly covered by a large one scores high.
		/// </summary>
		internal static double P(TY first, TY second)
		{
			if (IsAxisParallel(first) && IsAxisParallel(second))
			{
				return RectangleOverlap(ToRectangle(first), ToRectangle(second));
			}
			if (TY.TE(first, second, Tolerance) || TY.TE(second, first, Tolerance) || second.Equals(first))
			{
				return 1d;
			}
			RY[] polygon = GetIntersection(first, second);
			if (polygon == null)
			{
				return 0d;
			}
			double area = 0d;
			for (int i = 0; i < polygon.Length; i++)
			{
				int next = (i + 1) % polygon.Length;
				// Shoelace sum over consecutive vertices, wrapping to the first. For the square
				// (0,0),(2,0),(2,2),(0,2) the terms sum to 8, with the sign set by the walk
				// direction, and halving plus Math.Abs gives area 4.
				area += (polygon[i].S + polygon[next].S) * (polygon[next].P - polygon[i].P);
			}
			area = Math.Abs(area * 0.5);
			double firstRatio = area / (first.HE * first.UE);
			double secondRatio = area / (second.HE * second.UE);
			return Math.Max(firstRatio, secondRatio);
		}

		internal static double S(TY box, AY rectangle)
		{
			return P(box, new TY(rectangle));
		}

		private static double RectangleOverlap(AY first, AY second)
		{
			if (first.TE(second) || second.TE(first) || second.Equals(first))
			{
				return 1d;
			}
			if (!AY.LE(first, second))
			{
				return 0d;
			}
			AY intersection = Intersect(first, second);
			double area = ((LY)intersection).S * ((LY)intersection).P;
			double firstRatio = area / (((LY)first).S * ((LY)first).P);
			double secondRatio = area / (((LY)second).S * ((LY)second).P);
			return Math.Max(firstRatio, secondRatio);
		}

		/// <summary>
		/// The overlap starts at the larger of the two S and P values and ends at the smaller of
		/// the two far edges. For example, S ranges 0..10 and 5..15 give start 5 and width 5.
		/// </summary>
		private static AY Intersect(AY first, AY second)
		{
			double x = Math.Max(first.S, second.S);
			double y = Math.Max(first.P, second.P);
			double width = Math.Min(first.S + ((LY)first).S, second.S + ((LY)second).S) - x;
			double height = Math.Min(first.P + ((LY)first).P, second.P + ((LY)second).P) - y;
			return new AY(x, y, width, height);
		}

		/// <summary>
		/// Collects every crossing of the 4x4 side pairs, plus each corner for which TY.TE holds
		/// against the other box. The points are then sorted by angle so they follow the polygon's
		/// boundary. Returns null when nothing was found.
		/// </summary>
		private static RY[] GetIntersection(TY first, TY second)
		{
			RY[] firstCorners = TY.EC(first);
			RY[] secondCorners = TY.EC(second);
			MBE points = new MBE();
			for (int i = 0; i < 4; i++)
			{
				CY firstSide = new CY(firstCorners[i], firstCorners[(i + 1) % 4]);
				for (int j = 0; j < 4; j++)
				{
					CY secondSide = new CY(secondCorners[j], secondCorners[(j + 1) % 4]);
					RY point = CY.BC(firstSide, secondSide);
					if (point != null)
					{
						points.M(point);
					}
				}
			}
			for (int i = 0; i < 4; i++)
			{
				if (TY.TE(first, secondCorners[i], Tolerance))
				{
					points.M(secondCorners[i]);
				}
				if (TY.TE(second, firstCorners[i], Tolerance))
				{
					points.M(firstCorners[i]);
				}
			}
			if (points.G)
			{
				return null;
			}
			RY[] result = new RY[points.Count];
			int index = 0;
			JU iterator = points.JE();
			while (iterator.O)
			{
				result[index++] = (RY)iterator.SE;
				iterator.G();
			}
			JVC.S(result, new AngleComparer(result));
			return result;
		}

		/// <summary>
		/// Scores a segment against a box using the part of the segment taken as inside. That part
		/// is the whole segment when no crossing is found, the first two points when there are two
		/// or more, and otherwise runs from the segment end for which TY.TE holds to the single
		/// crossing.
		/// </summary>
		internal static double P(TY box, CY segment)
		{
			if (IsAxisParallel(box))
			{
				return RectangleSegmentOverlap(ToRectangle(box), segment);
			}
			if (!TY.LE(box, segment, Tolerance))
			{
				return 0d;
			}
			if (box.HE == 0d && box.UE == 0d)
			{
				return 1d;
			}
			RY corner = box.BS;
			double sideLength = new CY(corner, box.IE).PE();
			double diagonal = Math.Sqrt(box.HE * box.HE + box.UE * box.UE);
			RY[] points = GetIntersection(box, segment);
			CY inside;
			if (points == null)
			{
				inside = segment;
			}
			else if (points.Length != 1)
			{
				inside = new CY(points[0], points[1]);
			}
			else
			{
				RY end;
				if (TY.TE(box, segment.W, Tolerance))
				{
					end = segment.W;
				}
				else
				{
					end = segment.BE;
				}
				inside = new CY(end, points[0]);
			}
			double lengthRatio = inside.PE() / diagonal;
			double distanceRatio = 1d - AVS.S(inside, corner) / sideLength;
			// Weights 3 and 1 sum to 4, so this is a weighted mean. For example, distance ratio
			// 0.8 and length ratio 0.5 give (2.4 + 0.5) / 4 = 0.725.
			return (DistanceWeight * distanceRatio + LengthWeight * lengthRatio) / 4d;
		}

		/// <summary>
		/// Unlike the box-pair version, these points are not sorted. A side with no crossing adds
		/// its starting corner instead when segment.LE holds for that corner.
		/// </summary>
		private static RY[] GetIntersection(TY box, CY segment)
		{
			RY[] corners = TY.EC(box);
			MBE points = new MBE();
			for (int i = 0; i < corners.Length; i++)
			{
				CY side = new CY(corners[i], corners[(i + 1) % corners.Length]);
				RY point = CY.BC(side, segment);
				if (point != null)
				{
					points.M(point);
				}
				else if (segment.LE(corners[i]))
				{
					points.M(corners[i]);
				}
			}
			if (points.G)
			{
				return null;
			}
			RY[] result = new RY[points.Count];
			int index = 0;
			JU iterator = points.JE();
			while (iterator.O)
			{
				result[index++] = (RY)iterator.SE;
				iterator.G();
			}
			return result;
		}

		/// <summary>
		/// Uses the same scheme as the TY version. Here the distance is measured to the rectangle's
		/// center and normalized by the center-to-RS distance instead of by a side length.
		/// </summary>
		private static double RectangleSegmentOverlap(AY rectangle, CY segment)
		{
			if (!segment.LE(rectangle))
			{
				return 0d;
			}
			if (rectangle.HE == 0d && rectangle.UE == 0d)
			{
				return 1d;
			}
			RY center = new RY(rectangle.S + ((LY)rectangle).S * 0.5, rectangle.P + ((LY)rectangle).P * 0.5);
			double centerDistance = new CY(center, rectangle.RS).PE();
			double diagonal = Math.Sqrt(((LY)rectangle).S * ((LY)rectangle).S + ((LY)rectangle).P * ((LY)rectangle).P);
			RY[] points = GetIntersection(rectangle, segment);
			CY inside;
			if (points == null)
			{
				inside = segment;
			}
			else if (points.Length != 1)
			{
				inside = new CY(points[0], points[1]);
			}
			else
			{
				RY end;
				if (rectangle.TE(segment.W))
				{
					end = segment.W;
				}
				else
				{
					end = segment.BE;
				}
				inside = new CY(end, points[0]);
			}
			double lengthRatio = inside.PE() / diagonal;
			double distanceRatio = 1d - AVS.S(inside, center) / centerDistance;
			return (DistanceWeight * distanceRatio + LengthWeight * lengthRatio) / 4d;
		}

		private static RY[] GetIntersection(AY rectangle, CY segment)
		{
			// Builds the corners from RS by adding UE and then HE. The four sides are tested in
			// fixed order, then the corners, so the points[0] and points[1] the caller uses are
			// the first two found in that order.
			RY corner1 = rectangle.RS;
			RY corner2 = new RY(corner1.S, corner1.P + rectangle.UE);
			RY corner3 = new RY(corner2.S + rectangle.HE, corner2.P);
			RY corner4 = new RY(corner3.S, corner1.P);
			MBE points = new MBE();

			RY point = CY.BC(new CY(corner1, corner2), segment);
			if (point != null)
			{
				points.M(point);
			}
			point = CY.BC(new CY(corner4, corner3), segment);
			if (point != null)
			{
				points.M(point);
			}
			point = CY.BC(new CY(corner1, corner4), segment);
			if (point != null)
			{
				points.M(point);
			}
			point = CY.BC(new CY(corner2, corner3), segment);
			if (point != null)
			{
				points.M(point);
			}

			if (segment.LE(corner1))
			{
				points.M(corner1);
			}
			if (segment.LE(corner4))
			{
				points.M(corner4);
			}
			if (segment.LE(corner2))
			{
				points.M(corner2);
			}
			if (segment.LE(corner3))
			{
				points.M(corner3);
			}

			if (points.G)
			{
				return null;
			}
			RY[] result = new RY[points.Count];
			int index = 0;
			JU iterator = points.JE();
			while (iterator.O)
			{
				result[index++] = (RY)iterator.SE;
				iterator.G();
			}
			return result;
		}
	}
}
