/*
 * Places a label relative to a path obtained from EJE.RE for a source and a target. U turns a
 * SegmentParameter (segment index, ratio, mirrored flag) into a positioned and rotated TY. O lists
 * candidate TYs for every segment of that path, each paired with the SegmentParameter that U would
 * turn back into it. G maps an existing TY back to the parameter of the candidate LVS.S picks from
 * O's list. All of them read the same settings: mode, labelDistance, alignToSide, autoRotate,
 * rotationAngle and postProcess. U and O both place a label at each end of a segment, so a ratio
 * blends two end placements.
 */
using System;

namespace A
{
	public class DHE:IQE
	{
		/// <summary>
		/// Only seeds labelDistance; the literal 5 in the IsNear calls and in PlaceNearOwner is
		/// written out separately and does not follow this constant.
		/// </summary>
		private const double DefaultDistance = 5D;

		private const double Epsilon = 0.0001;

		private const double SmallEpsilon = 0.000001;

		/// <summary>
		/// These values match the raw numbers that GetSide and GetAlternativeSide return and that
		/// CalculateLocation compares against.
		/// </summary>
		private const sbyte Top = 0;
		private const sbyte Right = 1;
		private const sbyte Bottom = 2;
		private const sbyte Left = 3;

		/// <summary>
		/// The parameter of a label position: the segment index, the ratio along
		/// the segment and whether the position is mirrored.
		/// </summary>
		internal class SegmentParameter
		{
			/// <summary>
			/// Values are fixed once constructed. A negative segmentIndex, as O produces for the
			/// later half of the path, counts back from the last segment, and U clamps indexes that
			/// are out of range rather than failing.
			/// </summary>
			public SegmentParameter(int segmentIndex, double ratio, bool mirrored)
			{
				this.segmentIndex = segmentIndex;
				this.ratio = ratio;
				this.mirrored = mirrored;
			}
			private readonly int segmentIndex;
			public virtual int P()
			{
				return segmentIndex;
			}
			private readonly double ratio;
			public virtual double L()
			{
				return ratio;
			}
			private readonly bool mirrored;
			public virtual bool S()
			{
				return mirrored;
			}
		}
		
		/// <summary>
		/// When true, U passes every label it returns to EJE.ES first.
		/// </summary>
		private bool postProcess;
		
		/// <summary>
		/// Angle of X-Axis (rotation angle)
		/// </summary>
		private double rotationAngle;
		
		/// <summary>
		/// the label model's placement mode setting
		/// </summary>
		private sbyte mode;
		
		/// <summary>
		/// Magnitude of the offset from the segment; the sign comes from the mirrored flag in U and
		/// from the mirrored pass in O.
		/// </summary>
		private double labelDistance = DefaultDistance;
		/// <summary>
		/// When true, the sign of the distance alone picks the side of the segment; when false,
		/// MoveToPoint also looks at the normal's angle to XAxis.
		/// </summary>
		private bool alignToSide = true;
		/// <summary>
		/// When true, labels take the segment's angle minus rotationAngle; otherwise every label
		/// gets 2π minus rotationAngle.
		/// </summary>
		private bool autoRotate = true;
		
		/// <summary>
		/// Creates a new instance of this model with the specified placement mode.
		/// </summary>
		/// <param name="placementMode">Determines the placement of the layout locations.</param>
		public DHE(GME placementMode)
		{
			// Mode 0 puts labels on the path with zero distance and an onPath flag; mode 1 makes O
			// also emit a mirrored set with negative distance.
			mode = (sbyte) placementMode;
		}
		
		/// <summary> normal of X-Axis</summary>
		private static readonly IY XAxis = new IY(1, 0);
		
		/// <summary>
		/// Casts the stored sbyte back, so MoveToPoint's check for 0 and CalculateLocation's
		/// comparison with GME.S both read this field.
		/// </summary>
		public virtual GME LE
		{
			get
			{
				return (GME) mode;
			}
			
		}
		
		public virtual bool TE
		{
			get
			{
				return alignToSide;
			}
			
			set
			{
				alignToSide = value;
			}
			
		}

		public virtual double BE
		{
			get
			{
				return labelDistance;
			}
			
			set
			{
				labelDistance = value;
			}
			
		}
		
		public virtual bool CE
		{
			get
			{
				return autoRotate;
			}
			
			set
			{
				autoRotate = value;
			}
			
		}

		public virtual bool NE
		{
			get
			{
				return postProcess;
			}
			
			set
			{
				postProcess = value;
			}
			
		}

		/// <value> the orientation angle in radians.</value>
		public virtual double PE
		{
			get
			{
				return rotationAngle;
			}
			
			set
			{
				rotationAngle = value;
			}
			
		}

		/// <summary>
		/// Builds a fresh instance on every read (segment 0, ratio 0, not mirrored), so callers
		/// never share one object.
		/// </summary>
		public virtual System.Object H
		{
			get
			{
				return new SegmentParameter(0, 0, false);
			}
			
		}
		
		/// <summary>
		/// Starts from a zero-located TY of the given size, then moves it either to a fallback
		/// point or to a blend of two placements at the ends of one segment.
		/// </summary>
		public virtual TY U(LY size, NQE layout, FQE source, FQE target, System.Object parameter)
		{
			// A non-null parameter that is not a SegmentParameter throws InvalidCastException from
			// the cast.
			SegmentParameter modelParameter = parameter != null ? (SegmentParameter) parameter : (SegmentParameter) H;
			int segmentIndex = modelParameter.P();
			double ratio = modelParameter.L();
			bool mirrored = modelParameter.S();
			TY label = new TY(new RY(0, 0), size);
			// Default angle when autoRotate is off or the path is degenerate.
			label.WE = 6.283185307179586 - rotationAngle;
			VY path = EJE.RE(layout, source, target, 0);
			// A path with fewer than two entries, or with two entries whose RY.F value is below
			// 0.0001, has no usable segment, so the label goes to a fixed point instead.
			if (path.Q() < 2 || (path.Q() == 2 && RY.F(path.K, path.F) < 0.0001))
			{
				if (path.Q() >= 2)
				{
					RY first = path.K;
					label.ES(first.S, first.P);
				}
				else
				{
					AY bounds = label.U;
					// With no first point, the fallback offsets source.R and source.K by half of
					// the label bounds' S and P.
					label.ES(source.R + ((LY) bounds).S * 0.5, source.K + ((LY) bounds).P * 0.5);
				}
				if (NE)
				{
					EJE.ES(label);
				}
				return label;
			}

			// Clamps into a valid segment: with path.Q() = 5, segmentIndex 7 gives min(3, 7) = 3,
			// and segmentIndex -2 gives max(0, 5 - 1 - 2) = 2.
			int index = segmentIndex >= 0
				? Math.Min(path.Q() - 2, segmentIndex)
				: Math.Max(0, path.Q() - 1 + segmentIndex);
			CY segment = path.J(index);
			if (segment == null)
			{
				AY bounds = label.U;
				label.ES(source.R + ((LY) bounds).S * 0.5, source.K + ((LY) bounds).P * 0.5);
				if (NE)
				{
					EJE.ES(label);
				}
				return label;
			}

			RY start = segment.W;
			RY end = segment.BE;
			// When segment.PE() is 0, the end is pushed 1e-6 along the normalized difference
			// between the source and target expressions (or along +S if they cancel), so the later
			// angle and side computations get two distinct points.
			if (segment.PE() == 0)
			{
				double dx = source.R + source.F * 0.5 + layout.I.S - (target.R + target.F * 0.5 + layout.Z.S);
				double dy = source.K + source.V * 0.5 + layout.I.P - (target.K + target.V * 0.5 + layout.Z.P);
				if (dx != 0 || dy != 0)
				{
					double length = Math.Sqrt(dx * dx + dy * dy);
					end = new RY(start.S + 1e-06 * dx / length, start.P + 1e-06 * dy / length);
				}
				else
				{
					end = new RY(start.S + 1e-06, start.P);
				}
				segment = new CY(start, end);
			}
			if (autoRotate)
			{
				label.WE = NormalizeAngle(IY.J(segment.RE(), XAxis) - rotationAngle);
			}

			double distance = 0;
			// Mode 0 keeps distance 0; the other modes use labelDistance, negated for a mirrored
			// parameter.
			if (mode != 0)
			{
				distance = mirrored ? -labelDistance : labelDistance;
			}

			TY firstLabel = new TY(label);
			// Only the first segment checks the source box; if its start lies within 5 of that
			// box, the label is fitted against the source instead of placed at the raw point.
			if (index == 0 && IsNear(source, start, 5D))
			{
				PlaceAtSource(firstLabel, segment, source, distance);
			}
			else
			{
				MoveToPoint(firstLabel, segment, start, distance);
			}

			TY secondLabel = new TY(label);
			// Likewise, only the last segment (index at or above Q() - 2) checks the target box
			// with the same tolerance of 5.
			if (index >= path.Q() - 2 && IsNear(target, end, 5D))
			{
				PlaceAtTarget(secondLabel, segment, target, distance);
			}
			else
			{
				MoveToPoint(secondLabel, segment, end, distance);
			}

			// Blends the two end placements linearly: ratio 0.25 takes three quarters of
			// firstLabel's QE and ME and one quarter of secondLabel's.
			RY center = new RY(firstLabel.QE * (1 - ratio) + secondLabel.QE * ratio, firstLabel.ME * (1 - ratio) + secondLabel.ME * ratio);
			label.IE = center;
			if (NE)
			{
				EJE.ES(label);
			}
			return label;
		}
		
		/// <summary>
		/// Returns one candidate for a degenerate path. Otherwise, for each segment, it returns
		/// candidates with ratio 0 and ratio 1, intermediate ones from AddIntermediateCandidates,
		/// and in mode 1 the same again mirrored.
		/// </summary>
		public virtual MBE O(UQE label, NQE layout, FQE source, FQE target)
		{
			MBE candidates = new MBE();
			RY[] points = EJE.RE(layout, source, target, 0).I();
			bool onPath = mode == 0;
			// Same degenerate test as U, but this one checks the length of the point array.
			if (points.Length < 2 || (points.Length == 2 && RY.F(points[0], points[1]) < 0.0001))
			{
				TY single = new TY(label.K);
				if (points.Length >= 2)
				{
					single.ES(points[0].S, points[0].P);
				}
				else
				{
					single.ES(source.R + single.HE * 0.5, source.K - single.UE * 0.5);
				}
				candidates.M(new JQE(single, H, label, onPath));
				return candidates;
			}

			for (int i = 0; i < points.Length - 1; i++)
			{
				RY start = points[i];
				RY end = points[i + 1];
				// Equal neighbours get the same nudge as in U, but 0.0001 long, so the segment has
				// a direction.
				if (start.Equals(end))
				{
					double dx = source.R + source.F * 0.5 + layout.I.S - (target.R + target.F * 0.5 + layout.Z.S);
					double dy = source.K + source.V * 0.5 + layout.I.P - (target.K + target.V * 0.5 + layout.Z.P);
					if (dx != 0 || dy != 0)
					{
						double length = Math.Sqrt(dx * dx + dy * dy);
						end = new RY(start.S + 0.0001 * dx / length, start.P + 0.0001 * dy / length);
					}
					else
					{
						end = new RY(start.S + 0.0001, start.P);
					}
				}
				CY segment = new CY(start, end);
				double angle = 6.283185307179586 - rotationAngle;
				if (autoRotate)
				{
					angle = NormalizeAngle(IY.J(segment.RE(), XAxis) - rotationAngle);
				}
				// Indexes in the later half are stored as negatives counted from the end: with 5
				// points, (5-2)/2 = 1, so i = 0, 1, 2, 3 become 0, 1, -2, -1. U turns -2 back into
				// 2 when path.Q() is also 5.
				int index = i > (points.Length - 2) / 2 ? i + 1 - points.Length : i;
				double distance = mode == 0 ? 0 : labelDistance;

				TY first = new TY(label.K);
				first.WE = angle;
				if (i == 0 && IsNear(source, start, 5D))
				{
					PlaceAtSource(first, segment, source, distance);
				}
				else
				{
					MoveToPoint(first, segment, start, distance);
				}
				// Ratio 0 ties this candidate to the start placement that U rebuilds with
				// firstLabel.
				candidates.M(new JQE(first, new SegmentParameter(index, 0, false), label, onPath));

				TY second = new TY(label.K);
				second.WE = angle;
				if (i == points.Length - 2 && IsNear(target, end, 5D))
				{
					PlaceAtTarget(second, segment, target, distance);
				}
				else
				{
					MoveToPoint(second, segment, end, distance);
				}
				// Ratio 1 ties this candidate to U's secondLabel.
				candidates.M(new JQE(second, new SegmentParameter(index, 1, false), label, onPath));
				AddIntermediateCandidates(candidates, label, first, second, segment, i, false);

				// Repeats the end and intermediate placements with -labelDistance and mirrored set
				// to true, so U negates the distance when it rebuilds them.
				if (mode == 1)
				{
					TY mirroredFirst = new TY(label.K);
					mirroredFirst.WE = angle;
					if (i == 0 && IsNear(source, start, 5D))
					{
						PlaceAtSource(mirroredFirst, segment, source, -labelDistance);
					}
					else
					{
						MoveToPoint(mirroredFirst, segment, start, -labelDistance);
					}
					candidates.M(new JQE(mirroredFirst, new SegmentParameter(index, 0, true), label));

					TY mirroredSecond = new TY(label.K);
					mirroredSecond.WE = angle;
					if (i == points.Length - 2 && IsNear(target, end, 5D))
					{
						PlaceAtTarget(mirroredSecond, segment, target, -labelDistance);
					}
					else
					{
						MoveToPoint(mirroredSecond, segment, end, -labelDistance);
					}
					candidates.M(new JQE(mirroredSecond, new SegmentParameter(index, 1, true), label));
					AddIntermediateCandidates(candidates, label, mirroredFirst, mirroredSecond, segment, index, true);
				}
			}
			return candidates;
		}
		
		/// <summary>
		/// Adds candidates between the two given candidates of a segment.
		/// </summary>
		private void AddIntermediateCandidates(MBE candidates, UQE label, TY first, TY second, CY segment, int index, bool mirrored)
		{
			// A size with a zero UE or HE yields no intermediate candidates, not even the midpoint
			// one.
			LY size = label.K.DE;
			if (size.UE == 0 || size.HE == 0)
			{
				return;
			}

			// Picks the corner of the first label nearest the segment's line and the two sides
			// meeting there. Index 0 wraps back to corner 3 and index 3 wraps on to corner 0.
			RY[] corners = TY.EC(first);
			int closest = GetClosestIndex(corners, segment);
			RY previous = closest > 0 ? corners[closest - 1] : corners[3];
			CY previousSide = new CY(corners[closest], previous);
			RY next = closest < 3 ? corners[closest + 1] : corners[0];
			CY nextSide = new CY(corners[closest], next);
			RY[] secondCorners = TY.EC(second);
			// Measures, across each side's direction, how far the matching corner of the second
			// label lies from the first's corner. Each count is then floor((length - other side's
			// PE()) / other side's PE()) through MAC.S.
			RY previousHit = IntersectPerpendicular(secondCorners[closest], previousSide, corners[closest]);
			double previousLength = RY.F(corners[closest], previousHit);
			int previousCount = MAC.S(Math.Floor((previousLength - nextSide.PE()) / nextSide.PE()));
			RY nextHit = IntersectPerpendicular(secondCorners[closest], nextSide, corners[closest]);
			double nextLength = RY.F(corners[closest], nextHit);
			int nextCount = MAC.S(Math.Floor((nextLength - previousSide.PE()) / previousSide.PE()));
			// Uses the side that gives more steps; a tie goes to previousSide.
			bool usePrevious = previousCount >= nextCount;
			double length = usePrevious ? previousLength : nextLength;
			CY direction = usePrevious ? previousSide : nextSide;
			CY stepSide = usePrevious ? nextSide : previousSide;
			int count = usePrevious ? previousCount : nextCount;
			// An even positive count is raised by one, e.g. 4 becomes 5; 0 stays 0.
			if (count > 0 && count % 2 == 0)
			{
				count++;
			}

			// Splits what is left into count + 1 equal gaps: length 50, stepSide.PE() 8 and count
			// 5 give (50 - 48) / 6 ≈ 0.33.
			double gap = (length - (count + 1) * stepSide.PE()) / (count + 1);
			IY step = segment.RE();
			step.R();
			// The offset across stepSide is one gap plus stepSide.PE(); intersecting from there
			// back to the segment's line converts it into a distance along the segment.
			IY offset = stepSide.RE();
			offset.R();
			offset.V(gap + stepSide.PE());
			RY shifted = IY.F(first.IE, offset);
			RY hit = Intersect(shifted, direction, first.IE, segment);
			// A null intersection falls back to the shifted point itself, so step still gets a
			// length.
			if (hit == null)
			{
				hit = shifted;
			}
			step.V(RY.F(first.IE, hit));
			RY current = first.IE;
			double total = RY.F(first.IE, second.IE);
			bool onPath = mode == 0;
			// With no room for steps, a single candidate with ratio 0.5 is added, its BS taken
			// from RY.Z of both end labels.
			if (count <= 0)
			{
				TY middle = new TY(first);
				middle.BS = RY.Z(second.BS, first.BS);
				candidates.M(new JQE(middle, new SegmentParameter(index, 0.5, mirrored), label, onPath));
				return;
			}

			// Each candidate's ratio is its RY.F value from first.IE divided by the one for
			// second.IE, so U can later reproduce it by blending.
			for (int i = 0; i < count; i++)
			{
				TY candidate = new TY(first);
				RY location = IY.F(current, step);
				double travelled = RY.F(first.IE, location);
				candidate.IE = location;
				candidates.M(new JQE(candidate, new SegmentParameter(index, travelled / total, mirrored), label, onPath));
				current = location;
			}
		}
		
		/// <summary>
		/// Determines whether the point lies within the box enlarged by the given tolerance.
		/// </summary>
		private static bool IsNear(FQE box, RY point, double tolerance)
		{
			// Strict comparisons: a point exactly on the enlarged border does not count as near.
			return box.R - tolerance < point.S
				&& box.R + box.F + tolerance > point.S
				&& box.K - tolerance < point.P
				&& box.K + box.V + tolerance > point.P;
		}
		
		/// <summary>
		/// Runs O for the label and returns the TS of the candidate LVS.S picks for label.BS. When
		/// O returns no candidates (candidates.G) or nothing is picked, it returns H.
		/// </summary>
		public virtual System.Object G(TY label, NQE layout, FQE source, FQE target)
		{
			// Bounds that EJE.T rejects throw instead of yielding a parameter.
			if (EJE.T(label))
			{
				throw new ArgumentException("Invalid label bounds: " + label);
			}
			YQE labelInfo = new YQE();
			labelInfo.K = label;
			MBE candidates = O(labelInfo, layout, source, target);
			if (candidates.G)
			{
				return H;
			}
			DQE closest = LVS.S(candidates, label.BS);
			if (closest != null)
			{
				return closest.TS;
			}
			return H;
		}
		
		/// <summary>
		/// Shifts an angle in radians towards the range between 0 and 2pi.
		/// </summary>
		private static double NormalizeAngle(double angle)
		{
			// Adds 2π only once, so an input below -2π stays negative. The loop only subtracts
			// above 2π, so exactly 2π is kept: -1 becomes about 5.283.
			if (angle < 0)
			{
				angle += 6.283185307179586;
			}
			while (angle > 6.283185307179586)
			{
				angle -= 6.283185307179586;
			}
			return angle;
		}
		
		/// <summary>
		/// Determines the side of the given segment by its angle to the X-Axis.
		/// </summary>
		private static sbyte GetSide(CY segment)
		{
			// Quarter-turn bands centred on multiples of π/2: [π/4, 3π/4) gives Top, [3π/4, 5π/4)
			// Bottom, [5π/4, 7π/4) Right, and everything else Left.
			double angle = IY.J(segment.RE(), XAxis);
			if (angle >= 0.7853981633974483 && angle < 2.356194490192345)
			{
				return 0;
			}
			if (angle >= 2.356194490192345 && angle < 3.9269908169872414)
			{
				return 2;
			}
			if (angle >= 3.9269908169872414 && angle < 5.497787143782138)
			{
				return 1;
			}
			return 3;
		}
		
		/// <summary>
		/// Determines the alternative side of the given segment by its angle to the X-Axis.
		/// </summary>
		private static sbyte GetAlternativeSide(CY segment)
		{
			// Picks the neighbouring side depending on which half of GetSide's band the angle
			// falls in. Below π/4 the last line returns Top, and from 7π/4 on it returns Right.
			double angle = IY.J(segment.RE(), XAxis);
			if (angle >= 0.7853981633974483 && angle < 2.356194490192345)
			{
				return angle <= 1.5707963267948966 ? (sbyte) 3 : (sbyte) 2;
			}
			if (angle >= 2.356194490192345 && angle < 3.9269908169872414)
			{
				return angle <= 3.141592653589793 ? (sbyte) 0 : (sbyte) 1;
			}
			if (angle >= 3.9269908169872414 && angle < 5.497787143782138)
			{
				return angle <= 4.71238898038469 ? (sbyte) 2 : (sbyte) 3;
			}
			return angle <= 3.141592653589793 ? (sbyte) 0 : (sbyte) 1;
		}
		
		/// <summary>
		/// Moves the label to the given point, offset from the segment by the given distance.
		/// </summary>
		private void MoveToPoint(TY label, CY segment, RY point, double distance)
		{
			// Mode 0 only centres the label on the point; every other mode offsets it along the
			// segment's normal.
			if ((sbyte) LE == 0)
			{
				label.ES(point.S, point.P);
				return;
			}

			IY normal = IY.M(segment.RE());
			if (alignToSide)
			{
				// A negative distance, including negative zero, flips the normal to the other side
				// of the segment.
				if (IsNegative(distance))
				{
					normal = new IY(-normal.L, -normal.T);
				}
			}
			else
			{
				// An angle of exactly 2π counts as 0, so it lands in the band below π.
				double angle = IY.J(XAxis, normal);
				if (angle == 6.283185307179586)
				{
					angle = 0;
				}
				if ((angle >= 3.141592653589793 && IsNegative(distance))
					|| (angle < 3.141592653589793 && IsPositive(distance)))
				{
					normal = new IY(-normal.L, -normal.T);
				}
			}

			// First overshoots by |distance| plus HE plus UE, so the label ends up entirely beside
			// the segment's line before it is measured.
			normal.V(Math.Abs(distance) + label.HE + label.UE);
			RY location = IY.F(point, normal);
			label.ES(location.S, location.P);
			RY[] corners = TY.EC(label);
			double minDistance = double.MaxValue;
			for (int i = 0; i < corners.Length; i++)
			{
				minDistance = Math.Min(minDistance, GetDistanceToLine(segment, corners[i]));
			}
			// Then steps back toward the line by the nearest corner's distance minus |distance|: a
			// nearest corner 17 away with distance 5 moves back 12.
			IY back = new IY(-normal.L, -normal.T);
			back.R();
			back.V(minDistance - Math.Abs(distance));
			location = IY.F(location, back);
			label.ES(location.S, location.P);
		}

		/// <summary>
		/// Places the label near the owner at the end of the segment.
		/// </summary>
		private void PlaceAtTarget(TY label, CY segment, FQE owner, double distance)
		{
			// Passes the segment reversed, so PlaceNearOwner always runs from the owner's end
			// toward the other end.
			PlaceNearOwner(label, segment.BE, segment.W, owner, false, distance);
		}
		
		/// <summary>
		/// Places the label near the owner at the start of the segment.
		/// </summary>
		private void PlaceAtSource(TY label, CY segment, FQE owner, double distance)
		{
			PlaceNearOwner(label, segment.W, segment.BE, owner, true, distance);
		}
		
		/// <summary>
		/// Places the label on the owner side that GetSide picks. It tries GetAlternativeSide only
		/// for a slanted segment whose UPS.S value is below 2.5 or above 6, and only when the far
		/// end lies outside a band around the owner box.
		/// </summary>
		private void PlaceNearOwner(TY label, RY from, RY to, FQE owner, bool atSource, double distance)
		{
			AY ownerBox = new AY(owner.R, owner.K, owner.F, owner.V);
			CY segment = new CY(from, to);

			sbyte side = GetSide(segment);
			RY location = CalculateLocation(side, segment, label, owner, atSource, distance);
			label.IE = location;
			double overlap = UPS.S(ownerBox, label);
			AY labelBox = label.U;

			bool outside = false;
			// Both coordinate differences must exceed 0.0001; a segment that is nearly level in S
			// or P never tries the alternative.
			if (Math.Abs(from.S - to.S) > 0.0001
				&& Math.Abs(from.P - to.P) > 0.0001
				&& (overlap < 2.5 || overlap > 6))
			{
				if (side == 0 || side == 1)
				{
					// The band is the box's KS range widened by 5 plus half the label's S; sides 2
					// and 3 use the FS range and P instead.
					outside = to.S < ownerBox.KS - 5 - ((LY) labelBox).S * 0.5
						|| to.S > ownerBox.KS + ownerBox.HE + 5 + ((LY) labelBox).S * 0.5;
				}
				else if (side == 2 || side == 3)
				{
					outside = to.P < ownerBox.FS - 5 - ((LY) labelBox).P * 0.5
						|| to.P > ownerBox.FS + ownerBox.UE + 5 + ((LY) labelBox).P * 0.5;
				}
			}
			if (!outside)
			{
				return;
			}

			sbyte alternativeSide = GetAlternativeSide(segment);
			RY alternative = CalculateLocation(alternativeSide, segment, label, owner, atSource, distance);
			label.IE = alternative;
			double alternativeOverlap = UPS.S(ownerBox, label);
			// The first location is restored if the alternative's value is below 2.5, or if it
			// exceeds a first value that was itself above 2.5; otherwise the alternative stays.
			if (alternativeOverlap < 2.5 || (alternativeOverlap > overlap && overlap > 2.5))
			{
				label.IE = location;
			}
		}
		
		/// <summary>
		/// Calculates the label location for the given side of the owner.
		/// </summary>
		private RY CalculateLocation(sbyte side, CY segment, TY label, FQE owner, bool atSource, double distance)
		{
			// Exact mode (GME.S) aligns the label's BS with the segment; otherwise the label's
			// corner nearest the line is aligned, and then it is moved further by the distance.
			bool exact = GME.S == LE;
			TY result = new TY(label);
			RY start = segment.W;
			RY end = segment.BE;
			double angle = IY.J(segment.RE(), XAxis);
			AY bounds = result.U;
			if (side == 0)
			{
				bool toMinimum;
				if (alignToSide)
				{
					toMinimum = atSource ? IsNegative(distance) : IsPositive(distance);
				}
				else
				{
					toMinimum = (IsPositive(distance) && angle <= 1.5707963267948966)
						|| (IsNegative(distance) && angle > 1.5707963267948966);
				}
				// Sets the label 5 plus half its UE beyond the owner's K edge, but never smaller
				// than end.P.
				double y = owner.K - 5 - bounds.UE * 0.5;
				if (y < end.P)
				{
					y = end.P;
				}
				double x = toMinimum
					? Math.Min(start.S, end.S) - ((LY) bounds).S
					: Math.Max(start.S, end.S) + ((LY) bounds).S;
				result.ES(x, y);
				// The label is moved along S only, until the reference point lies on the segment's
				// line.
				RY reference = exact ? result.BS : GetClosestPoint(TY.EC(result), segment);
				RY hit = IntersectWithDirection(segment, reference, 1, 0);
				result.XE(hit.S - reference.S, 0);
				if (!exact)
				{
					// Converts a gap measured perpendicular to the segment into a shift along S:
					// distance 5 on a segment 30° off that axis gives 10.
					double shift = GetDistanceAlong(segment, new IY(1, 0), Math.Abs(distance));
					if (toMinimum)
					{
						shift = -shift;
					}
					result.XE(shift, 0);
				}
			}
			else if (side == 1)
			{
				bool toMinimum;
				if (alignToSide)
				{
					toMinimum = atSource ? IsPositive(distance) : IsNegative(distance);
				}
				else
				{
					toMinimum = (IsPositive(distance) && angle <= 4.71238898038469)
						|| (IsNegative(distance) && angle > 4.71238898038469);
				}
				double y = owner.K + owner.V + 5 + bounds.UE * 0.5;
				if (y > end.P)
				{
					y = end.P;
				}
				double x = toMinimum
					? Math.Min(start.S, end.S) - ((LY) bounds).S
					: Math.Max(start.S, end.S) + ((LY) bounds).S;
				result.ES(x, y);
				RY reference = exact ? result.BS : GetClosestPoint(TY.EC(result), segment);
				RY hit = IntersectWithDirection(segment, reference, 1, 0);
				result.XE(hit.S - reference.S, 0);
				if (!exact)
				{
					double shift = GetDistanceAlong(segment, new IY(1, 0), Math.Abs(distance));
					if (!toMinimum)
					{
						shift = -shift;
					}
					result.XE(shift, 0);
				}
			}
			else if (side == 2)
			{
				bool toMaximum;
				if (alignToSide)
				{
					toMaximum = atSource ? IsNegative(distance) : IsPositive(distance);
				}
				else
				{
					toMaximum = IsNegative(distance);
				}
				double x = owner.R - 5 - bounds.HE * 0.5;
				if (x < end.S)
				{
					x = end.S;
				}
				double y = toMaximum
					? Math.Max(start.P, end.P) + ((LY) bounds).P
					: Math.Min(start.P, end.P) - ((LY) bounds).P;
				result.ES(x, y);
				RY reference = exact ? result.BS : GetClosestPoint(TY.EC(result), segment);
				RY hit = IntersectWithDirection(segment, reference, 0, 1);
				result.XE(0, hit.P - reference.P);
				if (!exact)
				{
					double shift = GetDistanceAlong(segment, new IY(0, 1), Math.Abs(distance));
					if (toMaximum)
					{
						shift = -shift;
					}
					result.XE(0, shift);
				}
			}
			else if (side == 3)
			{
				bool toMaximum;
				if (alignToSide)
				{
					toMaximum = atSource ? IsPositive(distance) : IsNegative(distance);
				}
				else
				{
					toMaximum = IsNegative(distance);
				}
				double x = owner.R + owner.F + 5 + bounds.HE * 0.5;
				if (x > end.S)
				{
					x = end.S;
				}
				double y = toMaximum
					? Math.Max(start.P, end.P) + ((LY) bounds).P
					: Math.Min(start.P, end.P) - ((LY) bounds).P;
				result.ES(x, y);
				RY reference = exact ? result.BS : GetClosestPoint(TY.EC(result), segment);
				RY hit = IntersectWithDirection(segment, reference, 0, 1);
				result.XE(0, hit.P - reference.P);
				if (!exact)
				{
					double shift = GetDistanceAlong(segment, new IY(0, 1), Math.Abs(distance));
					if (!toMaximum)
					{
						shift = -shift;
					}
					result.XE(0, shift);
				}
			}

			// A result nearer the segment's end than its start falls back to the segment midpoint
			// through MoveToPoint, reversed when placing at the target.
			if (RY.F(result.BS, start) > RY.F(result.BS, end))
			{
				RY middle = new RY((start.S + end.S) / 2, (start.P + end.P) / 2);
				if (atSource)
				{
					MoveToPoint(result, segment, middle, distance);
				}
				else
				{
					CY reversed = new CY(segment.BE, segment.W);
					MoveToPoint(result, reversed, middle, distance);
				}
			}
			return result.IE;
		}
		
		/// <summary>
		/// Determines whether the value is positive, including positive zero.
		/// </summary>
		private static bool IsPositive(double value)
		{
			// NaN fails both tests and returns false, here and in IsNegative; only a zero is
			// decided by MAC.V.
			if (value > 0)
			{
				return true;
			}
			if (value != 0)
			{
				return false;
			}
			return MAC.V(value) == 0;
		}
		
		/// <summary>
		/// Determines whether the value is negative, including negative zero.
		/// </summary>
		private static bool IsNegative(double value)
		{
			if (value < 0)
			{
				return true;
			}
			if (value != 0)
			{
				return false;
			}
			return MAC.V(value) < 0;
		}
		
		/// <summary>
		/// Gives the length along the given direction that corresponds to the given
		/// distance from the segment.
		/// </summary>
		private static double GetDistanceAlong(CY segment, IY direction, double distance)
		{
			// Exactly π/2 returns distance unchanged; angles above it are folded to π minus the
			// angle before dividing by their sine.
			double angle = IY.J(segment.RE(), direction);
			if (angle == 1.5707963267948966)
			{
				return distance;
			}
			if (angle > 1.5707963267948966)
			{
				angle = 3.141592653589793 - angle;
			}
			return distance / Math.Sin(angle);
		}
		
		/// <summary>
		/// Gives the point closest to the line of the given segment.
		/// </summary>
		private static RY GetClosestPoint(RY[] points, CY segment)
		{
			return points[GetClosestIndex(points, segment)];
		}

		/// <summary>
		/// Gives the index of the point closest to the line of the given segment.
		/// </summary>
		private static int GetClosestIndex(RY[] points, CY segment)
		{
			double minDistance = double.MaxValue;
			// Stays -1 only when there are no points or no distance compares below
			// double.MaxValue; a tie keeps the earlier index.
			int closest = -1;
			for (int i = 0; i < points.Length; i++)
			{
				double distance = GetDistanceToLine(segment, points[i]);
				if (distance < minDistance)
				{
					closest = i;
					minDistance = distance;
				}
			}
			return closest;
		}
		
		/// <summary>
		/// Determines the distance between a given point and the line through a given segment.
		/// </summary>
		private static double GetDistanceToLine(CY segment, RY point)
		{
			RY a=segment.W;
			RY b=segment.BE;
			double c=b.S-a.S;
			double o=b.P-a.P;
			double ao=point.S-a.S;
			double as_=point.P-a.P;
			// Subtracts the squared projection onto the segment from the squared offset: a =
			// (0,0), b = (2,0) and point (1,3) give 1 + 9 - 1 = 9, so 3. Rounding below zero is
			// clamped to 0.
			double bo=ao*c+as_*o;
			double by=bo*bo/(c*c+o*o);
			double squared=ao*ao+as_*as_-by;
			if(squared<0)
			{
				squared=0;
			}
			return Math.Sqrt(squared);
		}
		
		/// <summary>
		/// Determines the intersection point between the line through <c>origin</c> in
		/// direction of <c>segment</c> and the line through <c>point</c> perpendicular to it.
		/// </summary>
		private static RY IntersectPerpendicular(RY origin, CY segment, RY point)
		{
			double x = origin.T;
			double y = origin.R;
			RY start = segment.W;
			RY end = segment.BE;
			double dx = end.T - start.T;
			double dy = end.R - start.R;
			double px = point.T;
			double py = point.R;
			// (-dy, dx) is (dx, dy) turned a quarter turn, so the second line runs through point
			// at a right angle to segment.
			double nx = -dy;
			double ny = dx;
			return MU.I(x, y, x + dx, y + dy, px, py, px + nx, py + ny);
		}
		
		/// <summary>
		/// Determines the intersection point between the line through <c>origin</c> in
		/// direction of <c>segment</c> and the line through <c>point</c> in direction of <c>other</c>.
		/// </summary>
		private static RY Intersect(RY origin, CY segment, RY point, CY other)
		{
			double x = origin.T;
			double y = origin.R;
			RY start = segment.W;
			RY end = segment.BE;
			double dx = end.T - start.T;
			double dy = end.R - start.R;
			double px = point.T;
			double py = point.R;
			RY otherStart = other.W;
			RY otherEnd = other.BE;
			double ox = otherEnd.T - otherStart.T;
			double oy = otherEnd.R - otherStart.R;
			// The second line runs through point along other's direction; the caller handles a
			// null result.
			return MU.I(x, y, x + dx, y + dy, px, py, px + ox, py + oy);
		}
		
		/// <summary>
		/// Determines the intersection point between the line through the segment
		/// and the line through the point in the given direction.
		/// </summary>
		private static RY IntersectWithDirection(CY segment, RY point, double dx, double dy)
		{
			RY end = segment.BE;
			RY start = segment.W;
			double x = point.T;
			double y = point.R;
			// The second line runs through point along (dx, dy), either (1, 0) or (0, 1) in
			// CalculateLocation.
			return MU.I(end.T, end.R, start.T, start.R, x, y, x + dx, y + dy);
		}
	}
}
