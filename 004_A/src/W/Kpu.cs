namespace W
{
	/// <summary>
	/// An edge label model that offers label positions along the segments of the edge path,
	/// with the labels rotated by a configurable angle.
	/// </summary>
	/// <seealso cref="P:W.Kpu.d">Mode</seealso>
	/// <seealso cref="P:W.Kpu.f">Angle</seealso>
	public partial class Kpu : nw
	{
		private bool rotated;

		private double angle;

		private sbyte mode;

		private double distance = 5d;

		private bool besideEdge = true;

		private bool autoRotation = true;

		private static readonly KH HorizontalDirection = new KH(1d, 0d);

		/// <summary>
		/// A parameter holder for edge labels placed with the <see cref="T:W.Kpu" /> label model.
		/// </summary>
		internal sealed class OJn
		{
			private readonly int segment;

			private readonly double ratio;

			private readonly bool otherSide;

			public OJn(int segment, double ratio, bool otherSide)
			{
				this.segment = segment;
				this.ratio = ratio;
				this.otherSide = otherSide;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public int b()
			{
				return this.segment;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public double c()
			{
				return this.ratio;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public bool a()
			{
				return this.otherSide;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:W.Kpu" /> class.
		/// </summary>
		/// <param name="mode">The way this model places its labels.</param>
		public Kpu(Kpc mode)
		{
			this.mode = (sbyte)mode;
		}

		/// <summary>
		/// Gets the way this model places its labels.
		/// </summary>
		/// <returns>The placing way.</returns>
		public virtual Kpc d
		{
			get
			{
				return (Kpc)this.mode;
			}
		}

		/// <summary>
		/// Specifies on which side of the edge the labels are placed.
		/// </summary>
		public virtual bool O
		{
			get
			{
				return this.besideEdge;
			}
			set
			{
				this.besideEdge = value;
			}
		}

		/// <summary>
		/// Specifies the distance between the label and the edge path to which the label
		/// belongs to.
		/// </summary>
		public virtual double Distance
		{
			get
			{
				return this.distance;
			}
			set
			{
				this.distance = value;
			}
		}

		/// <summary>
		/// Specifies whether the labels are rotated according to the direction of the edge
		/// segment they are placed at.
		/// </summary>
		public virtual bool C
		{
			get
			{
				return this.autoRotation;
			}
			set
			{
				this.autoRotation = value;
			}
		}

		/// <summary>
		/// Specifies whether the labels should be rotated by a certain angle along the edge
		/// path.
		/// </summary>
		public virtual bool S
		{
			get
			{
				return this.rotated;
			}
			set
			{
				this.rotated = value;
			}
		}

		/// <summary>
		/// Specifies the angle of rotation of the labels.
		/// </summary>
		/// <seealso cref="P:W.Kpu.C">Automatic rotation</seealso>
		public virtual double f
		{
			get
			{
				return this.angle;
			}
			set
			{
				this.angle = value;
			}
		}

		/// <summary>
		/// Create a new parameter instance of this class.
		/// </summary>
		/// <returns>A parameter instance that is closely connected to this model.</returns>
		public virtual object DefaultParameter
		{
			get
			{
				return new Kpu.OJn(0, 0d, false);
			}
		}

		/// <summary>
		/// Returns the label candidates along the segments of the edge path.
		/// </summary>
		/// <param name="label">The label to place.</param>
		/// <param name="edge">The layout of the edge.</param>
		/// <param name="sourceNode">The layout of the source node.</param>
		/// <param name="targetNode">The layout of the target node.</param>
		/// <returns>The list of label candidates.</returns>
		public virtual KY i(np label, HX edge, iJ sourceNode, iJ targetNode)
		{
			KY candidates = new KY();
			// Paths with fewer than two points, or with two points closer than 0.0001, get one
			// candidate with the default parameter instead of per-segment candidates.
			Ki[] points = HM.r(edge, sourceNode, targetNode, 0d).u();
			if (points.Length < 2 || (points.Length == 2 && Ki.f(points[0], points[1]) < 0.0001))
			{
				sX box = new sX(label.y);
				if (points.Length >= 2)
				{
					box.g(points[0].L, points[0].t);
				}
				else
				{
					// Without a usable path the box sits at the source node's left and top
					// coordinates, shifted by half the label's C and M values.
					box.g(sourceNode.d + box.C * 0.5, sourceNode.V - box.M * 0.5);
				}
				candidates.Add(new Mz(box, this.DefaultParameter, label, false));
				return candidates;
			}
			for (int segmentNumber = 0; segmentNumber < points.Length - 1; segmentNumber++)
			{
				Ki start = points[segmentNumber];
				Ki end = points[segmentNumber + 1];
				// A zero-length segment has no direction, so the end is moved 0.0001 along the
				// source-to-target direction between the ports to give the rotation and side tests
				// a direction.
				if (Ke.v<object, object>(start, end, 23, 56))
				{
					// use the direction between the ports for segments without length
					double dx = sourceNode.d + sourceNode.I * 0.5 + edge.V.L - (targetNode.d + targetNode.I * 0.5 + edge.W.L);
					double dy = sourceNode.V + sourceNode.c * 0.5 + edge.V.t - (targetNode.V + targetNode.c * 0.5 + edge.W.t);
					if (dx != 0d || dy != 0d)
					{
						double length = KlY.W(dx * dx + dy * dy, 632, 533);
						end = new Ki(start.L + 0.0001 * dx / length, start.t + 0.0001 * dy / length);
					}
					else
					{
						// When both ports coincide as well, the end is moved 0.0001 along the x
						// axis.
						end = new Ki(start.L + 0.0001, start.t);
					}
				}
				Kr segment = new Kr(start, end);
				// Without automatic rotation every label gets the full turn minus the configured
				// angle, whatever the segment direction.
				double rotation = 6.283185307179586 - this.angle;
				if (this.autoRotation)
				{
					rotation = Kpu.NormalizeAngle(KH.a(segment.q(), Kpu.HorizontalDirection) - this.angle);
				}
				// Segments in the second half of the path get a negative index counted from the
				// end. For example, with 6 points (5 segments) the split is (6 - 2) / 2 = 2, so
				// segments 0 to 2 keep their numbers and segments 3 and 4 become -2 and -1.
				int segmentIndex = segmentNumber > (points.Length - 2) / 2 ? segmentNumber + 1 - points.Length : segmentNumber;
				// Mode 0 puts the labels directly on the path. Any other mode keeps the configured
				// distance from it.
				double offset = this.mode == 0 ? 0d : this.distance;

				sX first = new sX(label.y);
				first.e = rotation;
				// The first label of the first segment is placed against the source node only when
				// the path starts within 5 of the node's box.
				if (segmentNumber == 0 && Kpu.IsNear(sourceNode, start, 5d))
				{
					this.PlaceNearSource(first, segment, sourceNode, offset);
				}
				else
				{
					this.y(first, segment, start, offset);
				}
				candidates.Add(new Mz(first, new Kpu.OJn(segmentIndex, 0d, false), label));
				sX last = new sX(label.y);
				last.e = rotation;
				// The last label of the last segment is placed against the target node under the
				// same 5 margin rule.
				if (segmentNumber == points.Length - 2 && Kpu.IsNear(targetNode, end, 5d))
				{
					this.PlaceNearTarget(last, segment, targetNode, offset);
				}
				else
				{
					this.y(last, segment, end, offset);
				}
				candidates.Add(new Mz(last, new Kpu.OJn(segmentIndex, 1d, false), label));
				this.AddIntermediateCandidates(candidates, label, first, last, segment, segmentNumber, false);

				// Mode 1 adds the same set of candidates again with the distance negated, which
				// places them on the opposite side of the segment.
				if (this.mode == 1)
				{
					sX otherFirst = new sX(label.y);
					otherFirst.e = rotation;
					if (segmentNumber == 0 && Kpu.IsNear(sourceNode, start, 5d))
					{
						this.PlaceNearSource(otherFirst, segment, sourceNode, -this.distance);
					}
					else
					{
						this.y(otherFirst, segment, start, -this.distance);
					}
					candidates.Add(new Mz(otherFirst, new Kpu.OJn(segmentIndex, 0d, true), label));
					sX otherLast = new sX(label.y);
					otherLast.e = rotation;
					if (segmentNumber == points.Length - 2 && Kpu.IsNear(targetNode, end, 5d))
					{
						this.PlaceNearTarget(otherLast, segment, targetNode, -this.distance);
					}
					else
					{
						this.y(otherLast, segment, end, -this.distance);
					}
					candidates.Add(new Mz(otherLast, new Kpu.OJn(segmentIndex, 1d, true), label));
					// This call passes segmentIndex, while the first side passes segmentNumber.
					// The two differ for segments in the second half of the path.
					this.AddIntermediateCandidates(candidates, label, otherFirst, otherLast, segment, segmentIndex, true);
				}
			}
			return candidates;
		}

		private void AddIntermediateCandidates(KY candidates, np label, sX first, sX last, Kr segment, int segmentIndex, bool otherSide)
		{
			// The corner of the first label closest to the segment line is used. Its two adjacent
			// box sides span the room along the segment up to the last label.
			Ki[] corners = sX.x(first);
			int corner = Kpu.IndexOfClosestPoint(corners, segment);
			Ki previousCorner = corner > 0 ? corners[corner - 1] : corners[3];
			Kr sideToPrevious = new Kr(corners[corner], previousCorner);
			Ki nextCorner = corner < 3 ? corners[corner + 1] : corners[0];
			Kr sideToNext = new Kr(corners[corner], nextCorner);
			Ki[] lastCorners = sX.x(last);
			Ki previousReach = Kpu.IntersectPerpendicular(lastCorners[corner], sideToPrevious, corners[corner]);
			double previousSpan = Ki.f(corners[corner], previousReach);
			// The count of intermediate labels is derived from how many side lengths fit into the
			// span, minus one for the first label.
			int previousCount = sf.Ce(Kwe.Oge.F((previousSpan - sideToNext.d()) / sideToNext.d(), 461, 427));
			Ki nextReach = Kpu.IntersectPerpendicular(lastCorners[corner], sideToNext, corners[corner]);
			double nextSpan = Ki.f(corners[corner], nextReach);
			int nextCount = sf.Ce(Kwe.Oge.F((nextSpan - sideToPrevious.d()) / sideToPrevious.d(), 446, 472));
			// The direction that fits more labels wins, and ties go to the previous side.
			bool usePrevious = previousCount >= nextCount;
			double span = usePrevious ? previousSpan : nextSpan;
			Kr crossSide = usePrevious ? sideToPrevious : sideToNext;
			Kr stepSide = usePrevious ? sideToNext : sideToPrevious;
			int count = usePrevious ? previousCount : nextCount;
			// An even count is made odd, so one candidate can fall in the middle. For example, a
			// count of 2 becomes 3.
			if (count > 0 && count % 2 == 0)
			{
				count++;
			}
			// The leftover span is split into count + 1 equal gaps between the stacked labels.
			double gap = (span - (count + 1) * stepSide.d()) / (count + 1);
			KH advance = segment.q();
			advance.U();
			KH stepVector = stepSide.q();
			stepVector.U();
			stepVector.n(gap + stepSide.d());
			Ki shifted = KH.C(first.y, stepVector);
			Ki reach = Kpu.IntersectParallel(shifted, crossSide, first.y, segment);
			// When no intersection point is returned, the step is taken along the box side itself.
			if (reach == null)
			{
				reach = shifted;
			}
			advance.n(Ki.f(first.y, reach));
			Ki current = first.y;
			double total = Ki.f(first.y, last.y);
			// When no intermediate label fits, a single candidate is placed halfway between the
			// first and last labels, with ratio 0.5.
			if (count <= 0)
			{
				sX middle = new sX(first);
				Ki center = Ki.T(last.a, first.a);
				middle.a = center;
				candidates.Add(new Mz(middle, new Kpu.OJn(segmentIndex, 0.5, otherSide), label));
				return;
			}
			for (int stepNumber = 0; stepNumber < count; stepNumber++)
			{
				sX candidate = new sX(first);
				Ki next = KH.C(current, advance);
				double covered = Ki.f(first.y, next);
				candidate.y = next;
				// Each ratio is the distance covered from the first label divided by the distance
				// from the first label to the last.
				candidates.Add(new Mz(candidate, new Kpu.OJn(segmentIndex, covered / total, otherSide), label));
				current = next;
			}
		}

		private static bool IsNear(iJ node, Ki point, double margin)
		{
			// The comparisons are strict, so a point lying exactly on the enlarged border does not
			// count as near.
			return node.d - margin < point.L
				&& node.d + node.I + margin > point.L
				&& node.V - margin < point.t
				&& node.V + node.c + margin > point.t;
		}

		/// <summary>
		/// Creates a model parameter for the label candidate that matches the given label
		/// bounds best.
		/// </summary>
		/// <returns>
		/// The parameter of the best matching candidate or the
		/// <see cref="P:W.Kpu.DefaultParameter">default parameter</see> if there is none.
		/// </returns>
		/// <param name="labelBounds">The bounds of the label.</param>
		/// <param name="edge">The layout of the edge.</param>
		/// <param name="sourceNode">The layout of the source node.</param>
		/// <param name="targetNode">The layout of the target node.</param>
		public virtual object k(sX labelBounds, HX edge, iJ sourceNode, iJ targetNode)
		{
			// First check the label bounds.
			if (HM.EM(labelBounds))
			{
				// Bounds that fail the HM.EM test are rejected before any candidates are built.
				throw new System.ArgumentException(KlJ.r<object, object>("Invalid label bounds: ", labelBounds, 993, 'μ'));
			}
			zH label = new zH();
			((ze)label).y = labelBounds;
			KY candidates = this.i(label, edge, sourceNode, targetNode);
			if (candidates.h)
			{
				return this.DefaultParameter;
			}
			// When no candidate is chosen, the default parameter is returned, the same as for an
			// empty candidate list.
			Mv best = zl.J(candidates, labelBounds.a);
			if (best == null)
			{
				return this.DefaultParameter;
			}
			return best.r;
		}

		private static double NormalizeAngle(double value)
		{
			// Only one full turn is added, so values below minus one full turn stay negative.
			if (value < 0d)
			{
				value += 6.283185307179586;
			}
			while (value > 6.283185307179586)
			{
				value -= 6.283185307179586;
			}
			return value;
		}

		private static sbyte GetSide(Kr segment)
		{
			double direction = KH.a(segment.q(), Kpu.HorizontalDirection);
			// The direction is split into four quarter-turn sectors centred on the axes, and each
			// sector maps to one side code.
			if (direction >= 0.7853981633974483 && direction < 2.356194490192345)
			{
				return 0;
			}
			if (direction >= 2.356194490192345 && direction < 3.9269908169872414)
			{
				return 2;
			}
			if (direction >= 3.9269908169872414 && direction < 5.497787143782138)
			{
				return 1;
			}
			return 3;
		}

		private static sbyte GetAlternativeSide(Kr segment)
		{
			double direction = KH.a(segment.q(), Kpu.HorizontalDirection);
			if (direction >= 0.7853981633974483 && direction < 2.356194490192345)
			{
				if (direction <= 1.5707963267948966)
				{
					return 3;
				}
				return 2;
			}
			if (direction >= 2.356194490192345 && direction < 3.9269908169872414)
			{
				if (direction <= 3.141592653589793)
				{
					return 0;
				}
				return 1;
			}
			if (direction >= 3.9269908169872414 && direction < 5.497787143782138)
			{
				if (direction <= 4.71238898038469)
				{
					return 2;
				}
				return 3;
			}
			if (direction <= 3.141592653589793)
			{
				return 0;
			}
			return 1;
		}

		private void PlaceNearTarget(sX labelBox, Kr segment, iJ node, double offset)
		{
			this.PlaceNearNode(labelBox, segment.a, segment.y, node, false, offset);
		}

		private void PlaceNearSource(sX labelBox, Kr segment, iJ node, double offset)
		{
			this.PlaceNearNode(labelBox, segment.y, segment.a, node, true, offset);
		}

		private void PlaceNearNode(sX labelBox, Ki nodePoint, Ki otherPoint, iJ node, bool atSource, double offset)
		{
			KT nodeBox = new KT(node.d, node.V, node.I, node.c);
			Kr segment = new Kr(nodePoint, otherPoint);
			sbyte side = Kpu.GetSide(segment);
			Ki position = this.o(side, segment, labelBox, node, atSource, offset);
			labelBox.y = position;
			// compute the distance in this configuration
			double nodeDistance = Kpr.h(nodeBox, labelBox);
			KT bounds = labelBox.E;
			bool tryOtherSide = false;
			// only diagonal segments with a label too close to or too far from the node are reconsidered
			if (KlY.W(nodePoint.L - otherPoint.L, 609, 527) > 0.0001
				&& KlY.W(nodePoint.t - otherPoint.t, 83, 61) > 0.0001
				&& (nodeDistance < 2.5 || nodeDistance > 6d))
			{
				if (side == 0 || side == 1)
				{
					// The other side is tried only when the far end of the segment lies beyond the
					// node's extent plus 5 and half the label size.
					tryOtherSide = otherPoint.L < nodeBox.J - 5d - bounds.d * 0.5
						|| otherPoint.L > nodeBox.J + ((KQ)nodeBox).J + 5d + bounds.d * 0.5;
				}
				else if (side == 2 || side == 3)
				{
					tryOtherSide = otherPoint.t < nodeBox.R - 5d - bounds.f * 0.5
						|| otherPoint.t > nodeBox.R + ((KQ)nodeBox).R + 5d + bounds.f * 0.5;
				}
			}
			if (!tryOtherSide)
			{
				return;
			}
			sbyte alternativeSide = Kpu.GetAlternativeSide(segment);
			Ki alternativePosition = this.o(alternativeSide, segment, labelBox, node, atSource, offset);
			labelBox.y = alternativePosition;
			double alternativeDistance = Kpr.h(nodeBox, labelBox);
			// keep the first position if the other one overlaps or is worse
			if (alternativeDistance < 2.5 || (alternativeDistance > nodeDistance && nodeDistance > 2.5))
			{
				labelBox.y = position;
			}
		}

		private static bool IsPositive(double value)
		{
			if (value > 0d)
			{
				return true;
			}
			if (value != 0d)
			{
				return false;
			}
			// This test is reached only for zero, so the sign of the raw bits separates +0 from
			// -0.
			return sf.M(value) == 0L;
		}

		private static bool IsNegative(double value)
		{
			if (value < 0d)
			{
				return true;
			}
			if (value != 0d)
			{
				return false;
			}
			return sf.M(value) < 0L;
		}

		private static double DistanceForAngle(Kr segment, KH reference, double value)
		{
			double between = KH.a(segment.q(), reference);
			// A right angle keeps the value unchanged. Obtuse angles are folded below a quarter
			// turn before the division.
			if (between == 1.5707963267948966)
			{
				return value;
			}
			if (between > 1.5707963267948966)
			{
				between = 3.141592653589793 - between;
			}
			return value / eJ.Xg.G(between, 'Ύ', 1021);
		}

		private static Ki GetClosestPoint(Ki[] points, Kr line)
		{
			return points[Kpu.IndexOfClosestPoint(points, line)];
		}

		private static int IndexOfClosestPoint(Ki[] points, Kr line)
		{
			double bestDistance = double.MaxValue;
			// An empty array returns -1.
			int bestIndex = -1;
			for (int index = 0; index < points.Length; index++)
			{
				double pointDistance = Kpu.DistanceToLine(line, points[index]);
				if (pointDistance < bestDistance)
				{
					bestIndex = index;
					bestDistance = pointDistance;
				}
			}
			return bestIndex;
		}

		private static double DistanceToLine(Kr line, Ki point)
		{
			// project the point onto the line through the segment and apply
			// Pythagoras' theorem to the vector from the line start to the point

			Ki start = line.y;
			Ki end = line.a;
			double lineX = end.L - start.L;
			double lineY = end.t - start.t;
			double pointX = point.L - start.L;
			double pointY = point.t - start.t;
			double dot = pointX * lineX + pointY * lineY;
			double projection = dot * dot / (lineX * lineX + lineY * lineY);
			double rest = pointX * pointX + pointY * pointY - projection;
			// Rounding can make the squared rest slightly negative, so it is clamped to zero
			// before the root is taken.
			if (rest < 0d)
			{
				rest = 0d;
			}
			return KlY.W(rest, 917, 1016);
		}

		private static Ki IntersectPerpendicular(Ki point, Kr direction, Ki origin)
		{
			double px = point.w;
			double py = point.u;
			Ki start = direction.y;
			Ki end = direction.a;
			double dx = end.w - start.w;
			double dy = end.u - start.u;
			double ox = origin.w;
			double oy = origin.u;
			double perpendicularX = -dy;
			double perpendicularY = dx;
			return Kf.k(px, py, px + dx, py + dy, ox, oy, ox + perpendicularX, oy + perpendicularY);
		}

		private static Ki IntersectParallel(Ki point, Kr firstDirection, Ki origin, Kr secondDirection)
		{
			double px = point.w;
			double py = point.u;
			Ki firstStart = firstDirection.y;
			Ki firstEnd = firstDirection.a;
			double firstX = firstEnd.w - firstStart.w;
			double firstY = firstEnd.u - firstStart.u;
			double ox = origin.w;
			double oy = origin.u;
			Ki secondStart = secondDirection.y;
			Ki secondEnd = secondDirection.a;
			double secondX = secondEnd.w - secondStart.w;
			double secondY = secondEnd.u - secondStart.u;
			return Kf.k(px, py, px + firstX, py + firstY, ox, oy, ox + secondX, oy + secondY);
		}

		private static Ki IntersectWithDirection(Kr line, Ki origin, double dx, double dy)
		{
			Ki end = line.a;
			Ki start = line.y;
			double ox = origin.w;
			double oy = origin.u;
			return Kf.k(end.w, end.u, start.w, start.u, ox, oy, ox + dx, oy + dy);
		}
	}
}
