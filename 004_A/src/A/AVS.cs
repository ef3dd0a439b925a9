/*
 * Computes Euclidean distances between rectangles (AY), boxes (TY), segments (CY) and points (RY),
 * and returns 0 when the shapes overlap or touch. A box whose OE/GE orientation is a unit axis
 * direction is turned into an AY and measured by per-axis interval gaps. Any other box is measured
 * through its corner outline. Those outline paths take the minimum over pairs of sides and end in
 * the point-to-segment routine at the bottom.
 */
using System;

namespace A {
	internal sealed class AVS {
		private const double Epsilon = 0.001;
		private AVS() {
		}
		
		/// <summary>
		/// True only when one of OE and GE is 0 and the other is 1 or -1; any other orientation
		/// counts as rotated.
		/// </summary>
		private static bool IsAxisParallel(TY box) {
			if ((box.OE == 0 && box.GE == -1) || (box.OE == 0 && box.GE == 1) || (box.OE == -1 && box.GE == 0) || (box.OE == 1 && box.GE == 0)) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Returns null for rotated boxes, so callers must check IsAxisParallel first.
		/// </summary>
		private static AY ToRectangle(TY box) {
			AY rectangle;
			if (box.OE == 0 && box.GE == -1)
				rectangle = new AY(box.QE, box.ME - box.UE, box.HE, box.UE);
			else if (box.OE == 0 && box.GE == 1)
				rectangle = new AY(box.QE - box.HE, box.ME, box.HE, box.UE);
			else if (box.OE == 1 && box.GE == 0)
				rectangle = new AY(box.QE, box.ME, box.UE, box.HE);
			else if (box.OE == -1 && box.GE == 0)
				rectangle = new AY(box.QE - box.UE, box.ME - box.HE, box.UE, box.HE);
			else
				return null;

			return rectangle;
		}
		
		/// <summary>
		/// A rotated box that overlaps the rectangle within Epsilon gives 0; otherwise the
		/// rectangle's sides are compared against the box's corner polygon.
		/// </summary>
		internal static double S(AY rectangle, TY box) {
			if (!AVS.IsAxisParallel(box)) {
				if (TY.LE(box, rectangle, AVS.Epsilon)) {
					return 0;
				}
				return AVS.GetDistance(rectangle, TY.EC(box));
			}
			else {
				return AVS.S(rectangle, AVS.ToRectangle(box));
			}
		}
		
		internal static double S(AY first, AY second) {
			// Per-axis gaps combine like a vector, so gaps of 3 and 4 give 5, and a gap on one
			// axis alone is returned unchanged.
			if (AY.LE(first, second) == true) {
				return 0;
			}
			double horizontal = AVS.GetAxisDistance(first, second, false);
			double vertical = AVS.GetAxisDistance(first, second, true);
			return System.Math.Sqrt(horizontal * horizontal + vertical * vertical);
		}
		
		private static double GetAxisDistance(AY first, AY second, bool vertical) {
			double firstStart;
			double firstEnd;
			double secondStart;
			double secondEnd;
			if (vertical) {
				firstStart = first.KS;
			}
			else {
				firstStart = first.FS;
			}
			if (vertical) {
				firstEnd = first.KS + first.HE;
			}
			else {
				firstEnd = first.FS + first.UE;
			}
			if (vertical) {
				secondStart = second.KS;
			}
			else {
				secondStart = second.FS;
			}
			if (vertical) {
				secondEnd = second.KS + second.HE;
			}
			else {
				secondEnd = second.FS + second.UE;
			}
			return AVS.GetIntervalDistance(firstStart, firstEnd, secondStart, secondEnd);
		}
		
		/// <summary>
		/// Gap between two intervals, 0 when they overlap. If the second interval lies first, the
		/// result is negative: [5,10] and [0,2] give -3. Callers square it, so only the magnitude
		/// counts.
		/// </summary>
		private static double GetIntervalDistance(double firstStart, double firstEnd, double secondStart, double secondEnd) {
			if (secondEnd < firstStart) {
				return secondEnd - firstStart;
			}
			else if (firstEnd < secondStart) {
				return secondStart - firstEnd;
			}
			return 0;
		}
		
		/// <summary>
		/// Segments that don't cross are closest at an endpoint of one of them, so the four
		/// endpoint-to-segment distances cover every case.
		/// </summary>
		private static double GetDistance(CY first, CY second) {
			if (CY.BC(first, second) != null) {
				return 0;
			}
			double distance = AVS.S(first, second.W);
			distance = System.Math.Min(distance, AVS.S(first, second.BE));
			distance = System.Math.Min(distance, AVS.S(second, first.W));
			distance = System.Math.Min(distance, AVS.S(second, first.BE));
			return distance;
		}
		
		private static double GetDistance(AY rectangle, RY[] polygon) {
			RY corner1 = rectangle.RS;
			RY corner2 = new RY(corner1.S, corner1.P + rectangle.UE);
			RY corner3 = new RY(corner2.S + rectangle.HE, corner2.P);
			RY corner4 = new RY(corner3.S, corner1.P);
			CY[] sides = new CY[]{new CY(corner1, corner2), new CY(corner4, corner3), new CY(corner1, corner4), new CY(corner2, corner3)}
			;
			double distance = double.MaxValue;
			// The modulo closes the polygon with its last-to-first edge; an empty polygon leaves
			// double.MaxValue.
			for (int i = 0; i < polygon.Length; ++i) {
				CY edge = new CY(polygon[i], polygon[(i + 1) % polygon.Length]);
				for (int j = 0; j < sides.Length; ++j) {
					distance = System.Math.Min(distance, AVS.GetDistance(edge, sides[j]));
				}
			}
			return distance;
		}
		
		internal static double S(TY box, RY point) {
			if (!AVS.IsAxisParallel(box)) {
				if (TY.TE(box, point, AVS.Epsilon)) {
					return 0;
				}
				RY[] corners = TY.EC(box);
				double distance = double.MaxValue;
				for (int i = 0; i < corners.Length; ++i) {
					CY side = new CY(corners[i], corners[(i + 1) % corners.Length]);
					distance = System.Math.Min(distance, AVS.S(side, point));
				}
				return distance;
			}
			else {
				return AVS.GetDistance(AVS.ToRectangle(box), point);
			}
		}
		
		private static double GetDistance(AY rectangle, RY point) {
			if (rectangle.TE(point)) {
				return 0;
			}
			else {
				RY corner1 = rectangle.RS;
				RY corner2 = new RY(corner1.S, corner1.P + rectangle.UE);
				RY corner3 = new RY(corner2.S + rectangle.HE, corner2.P);
				RY corner4 = new RY(corner3.S, corner1.P);
				double distance = double.MaxValue;
				CY side1 = new CY(corner1, corner2);
				distance = System.Math.Min(distance, AVS.S(side1, point));
				CY side2 = new CY(corner4, corner3);
				distance = System.Math.Min(distance, AVS.S(side2, point));
				CY side3 = new CY(corner1, corner4);
				distance = System.Math.Min(distance, AVS.S(side3, point));
				CY side4 = new CY(corner2, corner3);
				distance = System.Math.Min(distance, AVS.S(side4, point));
				return distance;
			}
		}
		
		/// <summary>
		/// Projection method with d = end - start and p = point - start. If p·d &lt;= 0, the point
		/// lies before the start and |p| is the answer. Otherwise p becomes d - p. A positive (d -
		/// p)·d means the foot falls inside the segment, so dot²/|d|² is subtracted from |d - p|²;
		/// else |d - p| is used. Example: segment (0,0)-(4,0) and point (2,3) give projection 64/16
		/// = 4, then 4 + 9 - 4 = 9, distance 3.
		/// </summary>
		internal static double S(CY segment, RY point) {
			double startX = segment.W.S;
			double endX = segment.BE.S;
			double startY = segment.W.P;
			double endY = segment.BE.P;
			double pointX = point.T;
			double pointY = point.R;
			endX = endX - startX;
			endY = endY - startY;
			pointX = pointX - startX;
			pointY = pointY - startY;
			double projection = 0;
			double dot = pointX * endX + pointY * endY;
			if (dot > 0) {
				pointX = endX - pointX;
				pointY = endY - pointY;
				dot = pointX * endX + pointY * endY;
				if (dot > 0) {
					projection = dot * dot / (endX * endX + endY * endY);
				}
			}
			double squaredDistance = pointX * pointX + pointY * pointY - projection;
			// Rounding can push the difference below zero; clamping keeps Sqrt off negative input.
			if (squaredDistance < 0) {
				return 0;
			}
			return System.Math.Sqrt(squaredDistance);
		}
	}
}
