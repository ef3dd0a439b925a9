using System;
namespace A
{

	/// <summary>
	/// Places edge labels along the segments of the edge path, optionally rotated
	/// with the segment and kept clear of the nodes adjacent to the edge.
	/// </summary>
	public class MAX : OEX
	{
		///<summary>
		///Gets the placement mode of the labels.
		///</summary>
		public virtual XOX YX
		{
			get {return (XOX)mode;}
		}
		
		/// <summary>
		/// Gets or sets whether the sign of the distance is interpreted relative to the edge direction.
		/// </summary>
		public virtual bool IX
		{
			get {return distanceRelativeToEdge;}
			set {distanceRelativeToEdge = value;}
		}

		/// <summary>
		/// Gets or sets the distance of the labels to the edge.
		/// </summary>
		public virtual double ZX
		{
			get {return distance;}
			set {distance = value;}
		}

		/// <summary>
		/// Gets or sets whether the labels are rotated along with the edge segment.
		/// </summary>
		public virtual bool QX
		{
			get {return autoRotation;}
			set {autoRotation = value;}
		}

		/// <summary>
		/// Gets or sets whether the labels are flipped automatically.
		/// </summary>
		public virtual bool VX
		{
			get {return autoFlipping;}
			set {autoFlipping = value;}
		}

		/// <summary>
		/// Gets or sets the rotation angle of the labels, in radians.
		/// </summary>
		public virtual double RX
		{
			get {return rotationAngle; }
			set { rotationAngle = value; }
		}

		// the default distance of the labels to the edge
		private const double DefaultDistance = 5d;
	
		// the minimum length of an edge segment
		private const double MinLength = 0.0001d;

		// the length of the replacement for a zero-length segment
		private const double TinyLength = 1E-06d;

		//	the four sides of a node
		private const sbyte SideAbove = 0;
		private const sbyte SideBelow = 1;
		private const sbyte SideLeft = 2;
		private const sbyte SideRight = 3;

		private bool autoFlipping;
		private double rotationAngle;
		private sbyte mode;
		private double distance = DefaultDistance;
		private bool distanceRelativeToEdge = true;
		private bool autoRotation = true;

		/// <summary>
		/// Creates a new instance of MAX.
		/// </summary>
		public MAX(XOX placement)
		{
			this.mode = (sbyte) placement;
		}

		private static readonly JM XAxis = new JM(1d, 0d);

		public virtual object M 
		{
			get { return new ModelParameter(0, 0d, false);}
		}

		public virtual CM U(FM size, NEX graph, HEX source, HEX target, object param)
		{
			ModelParameter parameter;
			if (param != null)
			{
				parameter = (ModelParameter) param;
			}
			else
			{
				parameter = (ModelParameter) M;
			}

			int segmentIndex = parameter.SegmentIndex;
			double ratio = parameter.Ratio;
			bool otherSide = parameter.OtherSide;

			CM result = new CM(new BM(0d, 0d), size);
			// Without auto-rotation the label keeps the fixed angle, stored as 2PI minus
			// rotationAngle.
			result.KX = 2 * Math.PI - rotationAngle;

			HM path = RGX.NX(graph, source, target, 0d);
			//guard against degenerate edges (all bends are identical)
			if (path.J() < 2 || (path.J() == 2 && BM.F(path.I, path.F) < MinLength))
			{
				if (path.J() >= 2)
				{
					BM first = path.I;
					result.XT(first.Z, first.T);
				}
				else
				{
					EM bounds = result.U;
					result.XT(source.R + ((FM) bounds).Z * 0.5, source.I + ((FM) bounds).T * 0.5);
				}
				if (VX)
				{
					RGX.XT(result);
				}
				return result;
			}

			int index;
			// A non-negative index counts from the first segment and is clamped to the last one; a
			// negative index counts from the end, so -1 maps to the last segment, index J()-2, and
			// values beyond the start are clamped to 0.
			if (segmentIndex >= 0)
			{
				index = Math.Min(path.J() - 2, segmentIndex);
			}
			else
			{
				index = Math.Max(0, path.J() - 1 + segmentIndex);
			}

			YM segment = path.S(index);
			if (segment == null)
			{
				EM bounds = result.U;
				result.XT(source.R + ((FM) bounds).Z * 0.5, source.I + ((FM) bounds).T * 0.5);
				if (VX)
				{
					RGX.XT(result);
				}
				return result;
			}

			BM start = segment.W;
			BM end = segment.ZX;
			// A zero-length segment has no direction, which rotation and placement both need, so
			// it is replaced by a tiny segment.
			if (segment.RX() == 0d)
			{
				// replace a zero-length segment by a tiny one pointing in the direction of the node centers
				double w = source.R + source.F * 0.5 + graph.P.Z - (target.R + target.F * 0.5 + graph.H.Z);
				double h = source.I + source.D * 0.5 + graph.P.T - (target.I + target.D * 0.5 + graph.H.T);
				if (w != 0d || h != 0d)
				{
					double length = Math.Sqrt(w * w + h * h);
					end = new BM(start.Z + TinyLength * w / length, start.T + TinyLength * h / length);
				}
				else
				{
					end = new BM(start.Z + TinyLength, start.T);
				}
				segment = new YM(start, end);
			}

			if (autoRotation)
			{
				result.KX = NormalizeAngle(JM.S(segment.NX(), XAxis) - rotationAngle);
			}

			double labelDistance = 0d;
			// Mode 0 centres the label on the edge, so the distance is ignored there; otherwise
			// the sign of the distance selects the side of the edge.
			if (mode != 0)
			{
				labelDistance = otherSide ? -distance : distance;
			}

			CM startLabel = new CM(result);
			// Only the first segment can start inside the source node, so only there is the label
			// moved beside the node; the margin of 5 also catches points just outside the node
			// border.
			if (index == 0 && ContainsWithMargin(source, start, 5d))
			{
				PlaceNearSource(startLabel, segment, source, labelDistance);
			}
			else
			{
				PlaceAtPoint(startLabel, segment, start, labelDistance);
			}

			CM endLabel = new CM(result);
			// Only the last segment can end inside the target node.
			if (index >= path.J() - 2 && ContainsWithMargin(target, end, 5d))
			{
				PlaceNearTarget(endLabel, segment, target, labelDistance);
			}
			else
			{
				PlaceAtPoint(endLabel, segment, end, labelDistance);
			}

			// interpolate between the placement at the start and the one at the end of the segment
			BM location = new BM(startLabel.EX * (1d - ratio) + endLabel.EX * ratio,
			                     startLabel.JX * (1d - ratio) + endLabel.JX * ratio);
			result.PX = location;
			if (VX)
			{
				RGX.XT(result);
			}
			return result;
		}

		public virtual SZX L(KEX label, NEX graph, HEX source, HEX target)
		{
			SZX candidates = new SZX();

			BM[] path = RGX.NX(graph, source, target, 0d).P();

			bool centered = mode == 0;
			//guard against degenerate edges (all bends are identical)
			if (path.Length < 2 || (path.Length == 2 && BM.F(path[0], path[1]) < MinLength))
			{
				CM bounds = new CM(label.I);
				if (path.Length >= 2)
				{
					bounds.XT(path[0].Z, path[0].T);
				}
				else
				{
					bounds.XT(source.R + bounds.AX * 0.5, source.I - bounds.SX * 0.5);
				}
				candidates.O(new UEX(bounds, M, label, centered));
				return candidates;
			}

			for (int i = 0; i < path.Length - 1; i++)
			{
				BM prev = path[i];
				BM next = path[i + 1];
				// replace a zero-length segment by a tiny one pointing in the direction of the node centers
				if (prev.Equals(next))
				{
					double w = source.R + source.F * 0.5 + graph.P.Z - (target.R + target.F * 0.5 + graph.H.Z);
					double h = source.I + source.D * 0.5 + graph.P.T - (target.I + target.D * 0.5 + graph.H.T);
					if (w != 0d || h != 0d)
					{
						double length = Math.Sqrt(w * w + h * h);
						// Here the replacement segment has length MinLength, whereas U uses
						// TinyLength, so the two methods can compute slightly different directions
						// for the same degenerate segment.
						next = new BM(prev.Z + MinLength * w / length, prev.T + MinLength * h / length);
					}
					else
					{
						next = new BM(prev.Z + MinLength, prev.T);
					}
				}

				YM segment = new YM(prev, next);

				double rotation = 2 * Math.PI - rotationAngle;
				if (autoRotation)
				{
					rotation = NormalizeAngle(JM.S(segment.NX(), XAxis) - rotationAngle);
				}

				// segments in the second half of the path are counted from its end
				int segmentIndex = i > (path.Length - 2) / 2 ? i + 1 - path.Length : i;

				double labelDistance;
				if (mode == 0)
				{
					labelDistance = 0d;
				}
				else
				{
					labelDistance = distance;
				}

				CM startLabel = new CM(label.I);
				startLabel.KX = rotation;
				if (i == 0 && ContainsWithMargin(source, prev, 5d))
				{
					PlaceNearSource(startLabel, segment, source, labelDistance);
				}
				else
				{
					PlaceAtPoint(startLabel, segment, prev, labelDistance);
				}
				candidates.O(new UEX(startLabel, new ModelParameter(segmentIndex, 0d, false), label, centered));

				CM endLabel = new CM(label.I);
				endLabel.KX = rotation;
				if (i == path.Length - 2 && ContainsWithMargin(target, next, 5d))
				{
					PlaceNearTarget(endLabel, segment, target, labelDistance);
				}
				else
				{
					PlaceAtPoint(endLabel, segment, next, labelDistance);
				}
				candidates.O(new UEX(endLabel, new ModelParameter(segmentIndex, 1d, false), label, centered));
				AddIntermediateCandidates(candidates, label, startLabel, endLabel, segment, i, false);

				// Only mode 1 produces candidates on both sides of the edge; these candidates are
				// flagged with otherSide set to true and use the negated distance.
				if (mode == 1)
				{
					// consider the other side of the edge as well
					CM otherStartLabel = new CM(label.I);
					otherStartLabel.KX = rotation;
					if (i == 0 && ContainsWithMargin(source, prev, 5d))
					{
						PlaceNearSource(otherStartLabel, segment, source, -distance);
					}
					else
					{
						PlaceAtPoint(otherStartLabel, segment, prev, -distance);
					}
					candidates.O(new UEX(otherStartLabel, new ModelParameter(segmentIndex, 0d, true), label));

					CM otherEndLabel = new CM(label.I);
					otherEndLabel.KX = rotation;
					if (i == path.Length - 2 && ContainsWithMargin(target, next, 5d))
					{
						PlaceNearTarget(otherEndLabel, segment, target, -distance);
					}
					else
					{
						PlaceAtPoint(otherEndLabel, segment, next, -distance);
					}
					candidates.O(new UEX(otherEndLabel, new ModelParameter(segmentIndex, 1d, true), label));
					// The index passed here is the possibly negative segmentIndex, while the first
					// call for this segment passes i.
					AddIntermediateCandidates(candidates, label, otherStartLabel, otherEndLabel, segment, segmentIndex, true);
				}
			}
			return candidates;
		}

		// Adds label candidates between the candidate at the start and the one at the end of the segment.
		private void AddIntermediateCandidates(SZX candidates, KEX label, CM startLabel, CM endLabel,
		                                       YM segment, int segmentIndex, bool otherSide)
		{
			FM size = label.I.OX;
			// A label with zero width or height would give a zero side length and divide by zero
			// when the counts are computed, so no intermediate candidates are added for it.
			if (size.SX == 0d || size.AX == 0d)
			{
				return;
			}

			// the corner of the label that is closest to the segment and its two adjacent sides
			BM[] startCorners = CM.XQ(startLabel);
			int corner = GetClosestCornerIndex(startCorners, segment);
			BM previousCorner = corner > 0 ? startCorners[corner - 1] : startCorners[3];
			YM previousSide = new YM(startCorners[corner], previousCorner);
			BM nextCorner = corner < 3 ? startCorners[corner + 1] : startCorners[0];
			YM nextSide = new YM(startCorners[corner], nextCorner);

			BM[] endCorners = CM.XQ(endLabel);
			BM previousProjection = ProjectOntoLine(endCorners[corner], previousSide, startCorners[corner]);
			double previousDistance = BM.F(startCorners[corner], previousProjection);
			// Counts how many additional labels of the other side's length fit after the first
			// one; for example a distance of 50 with a side of 10 gives floor(40 / 10) = 4.
			int previousCount = MDQ.Z(Math.Floor((previousDistance - nextSide.RX()) / nextSide.RX()));
			BM nextProjection = ProjectOntoLine(endCorners[corner], nextSide, startCorners[corner]);
			double nextDistance = BM.F(startCorners[corner], nextProjection);
			int nextCount = MDQ.Z(Math.Floor((nextDistance - previousSide.RX()) / previousSide.RX()));

			bool usePrevious = previousCount >= nextCount;
			double available = usePrevious ? previousDistance : nextDistance;
			YM alongSide = usePrevious ? previousSide : nextSide;
			YM acrossSide = usePrevious ? nextSide : previousSide;
			int count = usePrevious ? previousCount : nextCount;
			// An even number of intermediate candidates is raised to the next odd number so that
			// one candidate always falls on the middle of the segment; for example 4 becomes 5.
			if (count > 0 && count % 2 == 0)
			{
				count++;
			}

			// The gap spreads the space left after count+1 label widths evenly over count+1
			// intervals. For example, an available length of 100 with a label side of 10 and a
			// count of 5 leaves 100 - 60 = 40, so each gap is 40 / 6, about 6.67.
			double gap = (available - (count + 1) * acrossSide.RX()) / (count + 1);
			JM step = segment.NX();
			step.R();
			JM offset = acrossSide.NX();
			offset.R();
			offset.D(gap + acrossSide.RX());
			BM shifted = JM.F(startLabel.PX, offset);
			BM intersection = IntersectLines(shifted, alongSide, startLabel.PX, segment);
			// When the two lines are parallel, the shifted point is used in place of the
			// intersection.
			if (intersection == null)
			{
				intersection = shifted;
			}
			step.D(BM.F(startLabel.PX, intersection));
			BM location = startLabel.PX;
			double totalLength = BM.F(startLabel.PX, endLabel.PX);
			bool centered = mode == 0;

			// When not even one extra label fits, a single candidate with ratio 0.5 is placed
			// halfway between the start and end candidates.
			if (count <= 0)
			{
				// a single candidate in the middle
				CM middleLabel = new CM(startLabel);
				BM middle = BM.H(endLabel.ZT, startLabel.ZT);
				middleLabel.ZT = middle;
				candidates.O(new UEX(middleLabel, new ModelParameter(segmentIndex, 0.5, otherSide), label, centered));
				return;
			}

			for (int i = 0; i < count; i++)
			{
				CM candidate = new CM(startLabel);
				BM nextLocation = JM.F(location, step);
				double candidateDistance = BM.F(startLabel.PX, nextLocation);
				candidate.PX = nextLocation;
				// The stored ratio is the candidate's distance from the start candidate divided by
				// the distance between the start and end candidates, so U can reproduce the
				// location by interpolation.
				candidates.O(new UEX(candidate, new ModelParameter(segmentIndex, candidateDistance / totalLength, otherSide),
				                     label, centered));
				location = nextLocation;
			}
		}

		// Returns whether the point lies within the node's bounds enlarged by the given margin.
		private static bool ContainsWithMargin(HEX node, BM point, double margin)
		{
			return node.R - margin < point.Z
			       && node.R + node.F + margin > point.Z
			       && node.I - margin < point.T
			       && node.I + node.D + margin > point.T;
		}

		public virtual object K(CM bounds, NEX graph, HEX source, HEX target)
		{
			if (RGX.V(bounds))
			{
				throw new ArgumentException("Invalid label bounds: " + bounds);
			}

			WEX label = new WEX();
			label.I = bounds;
			SZX candidates = L(label, graph, source, target);
			// When there are no candidates at all, the default parameter is returned.
			if (candidates.K)
			{
				return M;
			}

			// The bounds are mapped back to the parameter of the candidate nearest to the label
			// centre.
			MEX closest = BBT.Z(candidates, bounds.ZT);
			if (closest != null)
			{
				return closest.IT;
			}
			return M;
		}

		// Shifts the given angle by full turns towards the range [0, 2PI].
		private static double NormalizeAngle(double alpha)
		{
			if (alpha < 0)
			{
				alpha += 2 * Math.PI;
			}
			while (alpha > 2 * Math.PI)
			{
				alpha -= 2 * Math.PI;
			}
			return alpha;
		}

		// Returns the side of the node on which a label is placed for the given segment direction.
		private static sbyte GetPreferredSide(YM segment)
		{
			double angle = JM.S(segment.NX(), XAxis);
			// These limits are 3PI/4, 5PI/4 and 7PI/4, so each side covers a quarter turn centred
			// on PI/2, PI and 3PI/2; every other angle falls back to the right side.
			if (angle >= Math.PI / 4 && angle < 2.356194490192345d)
			{
				return SideAbove;
			}
			if (angle >= 2.356194490192345d && angle < 3.9269908169872414d)
			{
				return SideLeft;
			}
			if (angle >= 3.9269908169872414d && angle < 5.497787143782138d)
			{
				return SideBelow;
			}
			return SideRight;
		}
		
		/// <summary>
		/// Returns the side of the node that is used if the preferred side does not fit.
		/// </summary>
		private static sbyte GetAlternativeSide(YM segment)
		{
			double angle = JM.S(segment.NX(), XAxis);
			if (angle >= Math.PI / 4 && angle < 2.356194490192345d)
			{
				return angle <= Math.PI / 2 ? SideRight : SideLeft;
			}
			if (angle >= 2.356194490192345d && angle < 3.9269908169872414d)
			{
				return angle <= Math.PI ? SideAbove : SideBelow;
			}
			if (angle >= 3.9269908169872414d && angle < 5.497787143782138d)
			{
				return angle <= 4.71238898038469d ? SideLeft : SideRight;
			}
			return angle <= Math.PI ? SideAbove : SideBelow;
		}

		/// <summary>
		/// Places the label at the given point of the segment, such that its nearest corner
		/// keeps the given distance to the segment.
		/// </summary>
		/// <param name="label"> The label bounds to move. </param>
		/// <param name="segment"> The edge segment. </param>
		/// <param name="point"> The point on the segment. </param>
		/// <param name="labelDistance"> The signed distance of the label to the segment. </param>
		private void PlaceAtPoint(CM label, YM segment, BM point, double labelDistance)
		{
			if ((sbyte) YX == 0)
			{
				label.XT(point.Z, point.T); 
				return;
			}

			JM normal = JM.O(segment.NX());
			// With a relative distance, the sign chooses the side relative to the segment
			// direction; otherwise it chooses a side fixed by the normal's angle to the x axis, so
			// the result does not depend on which way the edge runs.
			if (distanceRelativeToEdge)
			{
				if (IsNegative(labelDistance))
				{
					normal = new JM(-normal.Q, -normal.V);
				}
			}
			else
			{
				double normalAngle = JM.S(XAxis, normal);
				if (normalAngle == 2 * Math.PI)
				{
					normalAngle = 0d;
				}
				if ((normalAngle >= Math.PI && IsNegative(labelDistance))
				    || (normalAngle < Math.PI && IsPositive(labelDistance)))
				{
					normal = new JM(-normal.Q, -normal.V);
				}
			}

			// move the label far away from the segment ...
			normal.D(Math.Abs(labelDistance) + label.AX + label.SX);
			BM location = JM.F(point, normal);
			label.XT(location.Z, location.T);

			BM[] corners = CM.XQ(label);
			double minDistance = double.MaxValue;
			for (int i = 0; i < corners.Length; i++)
			{
				minDistance = Math.Min(minDistance, GetDistanceToLine(segment, corners[i]));
			}

			// ... and back, such that the nearest corner has the requested distance
			JM back = new JM(-normal.Q, -normal.V);
			back.R();
			// This moves the label back by the excess, so the nearest corner ends up exactly
			// |labelDistance| from the line through the segment.
			back.D(minDistance - Math.Abs(labelDistance));
			location = JM.F(location, back);
			label.XT(location.Z, location.T);
		}
	
		// Places the label near the target node of the segment.
		private void PlaceNearTarget(CM label, YM segment, HEX node, double labelDistance)
		{
			PlaceNearNode(label, segment.ZX, segment.W, node, false, labelDistance);
		}

		// Places the label near the source node of the segment.
		private void PlaceNearSource(CM label, YM segment, HEX node, double labelDistance)
		{
			PlaceNearNode(label, segment.W, segment.ZX, node, true, labelDistance);
		}
		
		// Places the label next to the node, on the side the segment leaves the node,
		// or on an alternative side if that one fits better.
		private void PlaceNearNode(CM label, BM nodePoint, BM nextPoint, HEX node, bool atSource, double labelDistance)
		{
			EM nodeBounds = new EM(node.R, node.I, node.F, node.D);
			YM segment = new YM(nodePoint, nextPoint);

			// first we setup the primary alignment of the label
			sbyte side = GetPreferredSide(segment);
			BM preferredPosition = CalculateSidePosition(side, segment, label, node, atSource, labelDistance);
			label.PX = preferredPosition;
			double preferredDistance = WRT.Z(nodeBounds, label);
			EM labelBounds = label.U;

			// for slanted segments, check whether the alternative side should be tried
			bool tryAlternative = false;
			// Only segments that are slanted on both axes may switch to the alternative side, and
			// only when the preferred placement is closer than 2.5 or farther than 6 from the
			// node.
			if (Math.Abs(nodePoint.Z - nextPoint.Z) > MinLength
			    && Math.Abs(nodePoint.T - nextPoint.T) > MinLength
			    && (preferredDistance < 2.5 || preferredDistance > 6d))
			{
				if (side == SideAbove || side == SideBelow)
				{
					tryAlternative = nextPoint.Z < nodeBounds.FT - 5d - ((FM) labelBounds).Z * 0.5
					                 || nextPoint.Z > nodeBounds.FT + nodeBounds.AX + 5d + ((FM) labelBounds).Z * 0.5;
				}
				else if (side == SideLeft || side == SideRight)
				{
					tryAlternative = nextPoint.T < nodeBounds.CT - 5d - ((FM) labelBounds).T * 0.5
					                 || nextPoint.T > nodeBounds.CT + nodeBounds.SX + 5d + ((FM) labelBounds).T * 0.5;
				}
			}

			if (!tryAlternative)
			{
				return;
			}

			sbyte nextSide = GetAlternativeSide(segment);
			BM finalPosition = CalculateSidePosition(nextSide, segment, label, node, atSource, labelDistance);
			label.PX = finalPosition;
			double nextDistance = WRT.Z(nodeBounds, label);
			// The alternative is dropped when it comes closer than 2.5 to the node, or when it is
			// farther away than a preferred placement that itself kept at least 2.5.
			if (nextDistance < 2.5 || (nextDistance > preferredDistance && preferredDistance > 2.5))
			{
				label.PX = preferredPosition;
			}
		}
	
		///
		// Places the label on the given side of the node, aligned to the segment.
		// @return the resulting anchor of the label.
		///
		private BM CalculateSidePosition(sbyte side, YM segment, CM label, HEX node, bool atSource, double labelDistance)
		{
			bool anchorAtCenter = XOX.Z == YX;
			CM result = new CM(label);
			BM nodePoint = segment.W;
			BM nextPoint = segment.ZX;
			double segmentAngle = JM.S(segment.NX(), XAxis);
			EM labelBounds = result.U;

			if (side == SideAbove)
			{
				bool toLeft;
				if (distanceRelativeToEdge)
				{
					toLeft = atSource ? IsNegative(labelDistance) : IsPositive(labelDistance);
				}
				else if (IsPositive(labelDistance))
				{
					toLeft = segmentAngle <= Math.PI / 2;
				}
				else
				{
					toLeft = IsNegative(labelDistance) && segmentAngle > Math.PI / 2;
				}

				double y = node.I - 5d - labelBounds.SX * 0.5;
				// The label is not allowed to pass the segment's far point, so on a short segment
				// it stays within the segment's extent.
				if (y < nextPoint.T)
				{
					y = nextPoint.T;
				}
				double x = toLeft
					           ? Math.Min(nodePoint.Z, nextPoint.Z) - ((FM) labelBounds).Z
					           : Math.Max(nodePoint.Z, nextPoint.Z) + ((FM) labelBounds).Z;
				result.XT(x, y);

				// move the label horizontally onto the segment
				BM anchor = anchorAtCenter ? result.ZT : GetClosestCorner(CM.XQ(result), segment);
				BM onSegment = IntersectWithLine(segment, anchor, 1d, 0d);
				result.WX(onSegment.Z - anchor.Z, 0d);
				if (!anchorAtCenter)
				{
					double offset = GetAxisOffset(segment, new JM(1d, 0d), Math.Abs(labelDistance));
					if (toLeft)
					{
						offset = -offset;
					}
					result.WX(offset, 0d);
				}
			}
			else if (side == SideBelow)
			{
				bool toLeft;
				if (distanceRelativeToEdge)
				{
					toLeft = atSource ? IsPositive(labelDistance) : IsNegative(labelDistance);
				}
				else if (IsPositive(labelDistance))
				{
					toLeft = segmentAngle <= 4.71238898038469d;
				}
				else
				{
					toLeft = IsNegative(labelDistance) && segmentAngle > 4.71238898038469d;
				}

				double y = node.I + node.D + 5d + labelBounds.SX * 0.5;
				if (y > nextPoint.T)
				{
					y = nextPoint.T;
				}
				double x = toLeft
					           ? Math.Min(nodePoint.Z, nextPoint.Z) - ((FM) labelBounds).Z
					           : Math.Max(nodePoint.Z, nextPoint.Z) + ((FM) labelBounds).Z;
				result.XT(x, y);

				// move the label horizontally onto the segment
				BM anchor = anchorAtCenter ? result.ZT : GetClosestCorner(CM.XQ(result), segment);
				BM onSegment = IntersectWithLine(segment, anchor, 1d, 0d);
				result.WX(onSegment.Z - anchor.Z, 0d);
				if (!anchorAtCenter)
				{
					double offset = GetAxisOffset(segment, new JM(1d, 0d), Math.Abs(labelDistance));
					if (!toLeft)
					{
						offset = -offset;
					}
					result.WX(offset, 0d);
				}
			}
			else if (side == SideLeft)
			{
				bool toBottom;
				if (distanceRelativeToEdge)
				{
					toBottom = atSource ? IsNegative(labelDistance) : IsPositive(labelDistance);
				}
				else
				{
					toBottom = IsNegative(labelDistance);
				}

				double x = node.R - 5d - labelBounds.AX * 0.5;
				if (x < nextPoint.Z)
				{
					x = nextPoint.Z;
				}
				double y = toBottom
					           ? Math.Max(nodePoint.T, nextPoint.T) + ((FM) labelBounds).T
					           : Math.Min(nodePoint.T, nextPoint.T) - ((FM) labelBounds).T;
				result.XT(x, y);

				// move the label vertically onto the segment
				BM anchor = anchorAtCenter ? result.ZT : GetClosestCorner(CM.XQ(result), segment);
				BM onSegment = IntersectWithLine(segment, anchor, 0d, 1d);
				result.WX(0d, onSegment.T - anchor.T);
				if (!anchorAtCenter)
				{
					double offset = GetAxisOffset(segment, new JM(0d, 1d), Math.Abs(labelDistance));
					if (toBottom)
					{
						offset = -offset;
					}
					result.WX(0d, offset);
				}
			}
			else if (side == SideRight)
			{
				bool toBottom;
				if (distanceRelativeToEdge)
				{
					toBottom = atSource ? IsPositive(labelDistance) : IsNegative(labelDistance);
				}
				else
				{
					toBottom = IsNegative(labelDistance);
				}

				double x = node.R + node.F + 5d + labelBounds.AX * 0.5;
				if (x > nextPoint.Z)
				{
					x = nextPoint.Z;
				}
				double y = toBottom
					           ? Math.Max(nodePoint.T, nextPoint.T) + ((FM) labelBounds).T
					           : Math.Min(nodePoint.T, nextPoint.T) - ((FM) labelBounds).T;
				result.XT(x, y);

				// move the label vertically onto the segment
				BM anchor = anchorAtCenter ? result.ZT : GetClosestCorner(CM.XQ(result), segment);
				BM onSegment = IntersectWithLine(segment, anchor, 0d, 1d);
				result.WX(0d, onSegment.T - anchor.T);
				if (!anchorAtCenter)
				{
					double offset = GetAxisOffset(segment, new JM(0d, 1d), Math.Abs(labelDistance));
					if (!toBottom)
					{
						offset = -offset;
					}
					result.WX(0d, offset);
				}
			}

			// a label that ended up nearer to the far end is placed at the middle of the segment
			if (BM.F(result.ZT, nodePoint) > BM.F(result.ZT, nextPoint))
			{
				BM middle = new BM((nodePoint.Z + nextPoint.Z) / 2d, (nodePoint.T + nextPoint.T) / 2d);
				if (atSource)
				{
					PlaceAtPoint(result, segment, middle, labelDistance);
				}
				else
				{
					YM reversed = new YM(segment.ZX, segment.W);
					PlaceAtPoint(result, reversed, middle, labelDistance);
				}
			}
			return result.PX;
		}
		
		// Returns whether the value is positive, counting positive zero as positive.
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
			// Only positive zero has an all-zero bit pattern, so a zero value counts as positive
			// only when its sign bit is clear.
			return MDQ.D(value) == 0L;
		}

		// Returns whether the value is negative, counting negative zero as negative.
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
			// Negative zero has its sign bit set, so its bits read as a negative long.
			return MDQ.D(value) < 0L;
		}
		
		// Returns the offset along the given axis that corresponds to the given
		// distance orthogonal to the segment.
		private static double GetAxisOffset(YM segment, JM axis, double length)
		{
			double angle = JM.S(segment.NX(), axis);
			// At a right angle the offset equals the distance; otherwise it is the distance
			// divided by the sine. For example, an angle of PI/6 doubles it, and an angle near 0
			// makes it grow without bound.
			if (angle == Math.PI / 2)
			{
				return length;
			}
			if (angle > Math.PI / 2)
			{
				angle = Math.PI - angle;
			}
			return length / Math.Sin(angle);
		}
		
		private static BM GetClosestCorner(BM[] corners, YM segment)
		{
			return corners[GetClosestCornerIndex(corners, segment)];
		}

		private static int GetClosestCornerIndex(BM[] corners, YM segment)
		{
			double minDistance = double.MaxValue;
			// The index stays -1 only when no corner has a finite distance, for example when the
			// segment has zero length.
			int closest = -1;

			for (int i = 0; i < corners.Length; i++)
			{
				double dist = GetDistanceToLine(segment, corners[i]);
				if (dist < minDistance)
				{
					closest = i;
					minDistance = dist;
				}
			}
			
			return closest;
		}

		/// <summary>
		/// Returns the distance of the point to the line through the segment.
		/// </summary>
		private static double GetDistanceToLine(YM segment, BM point)
		{
			BM a = segment.W;
			BM b = segment.ZX;
			double chunk1 = b.Z - a.Z;
			double chunk2 = b.T - a.T;
			double chunk3 = point.Z - a.Z;
			double chunk4 = point.T - a.T;
			
			double determA = chunk3 * chunk1 + chunk4 * chunk2;
			// This is the squared length of the projection onto the segment direction; subtracting
			// it from the squared distance to the start gives the squared perpendicular distance.
			// Rounding can make that slightly negative, so it is clamped to 0 before the square
			// root.
			double determB = (determA * determA)/(chunk1 * chunk1 + chunk2 * chunk2);
			double distance = chunk3 * chunk3 + chunk4 * chunk4 - determB;
			if (distance < 0) 
				distance=0;
			return Math.Sqrt(distance);
		}
		
		// Projects the origin onto the line through the point that has the direction of the segment.
		private static BM ProjectOntoLine(BM point, YM direction, BM origin)
		{
			double vX = point.V;
			double wY = point.R;
			
			BM firstChunk = direction.W;
			BM lastChunk = direction.ZX;
			double vChunk = lastChunk.V - firstChunk.V;
			double wChunk = lastChunk.R - firstChunk.R;
			
			double heightOriginX = origin.V;
			double heightOriginY = origin.R;

			double heightvX = - wChunk;
			double heightwY = vChunk;

			return AS.P(
				vX, wY, vX + vChunk, wY + wChunk,
				heightOriginX, heightOriginY, heightOriginX + heightvX, heightOriginY + heightwY
				);
		}

		// Intersects the line through the first point in the direction of the first segment
		// with the line through the second point in the direction of the second segment.
		private static BM IntersectLines(BM point1, YM direction1, BM point2, YM direction2)
		{
			double v1X = point1.V;
			double w1Y = point1.R;

			BM v1Chunk1 = direction1.W;
			BM v1Chunk2 = direction1.ZX;
			double v1Chunk = v1Chunk2.V - v1Chunk1.V;
			double w1Chunk = v1Chunk2.R - v1Chunk1.R;
			
			double v2X = point2.V;
			double w2Y = point2.R;

			BM v2Chunk1 = direction2.W;
			BM v2Chunk2 = direction2.ZX;
			double v2Chunk = v2Chunk2.V - v2Chunk1.V;
			double w2Chunk = v2Chunk2.R - v2Chunk1.R;

			return AS.P(
				v1X, w1Y, v1X + v1Chunk, w1Y + w1Chunk,
				v2X, w2Y, v2X + v2Chunk, w2Y + w2Chunk
				);
		}

		/// <summary>
		/// Intersects the line through the segment with the line through the point in the given direction.
		/// </summary>
		private static BM IntersectWithLine(YM segment, BM point, double dx, double dy)
		{
			BM A = segment.ZX;
			BM B = segment.W;
			double p3X = point.V;
			double p3Y = point.R;

			return AS.P(A.V, A.R, B.V, B.R, p3X, p3Y, p3X + dx, p3Y + dy);
		}

		/// <summary>
		/// A segment index, which is negative when counted from the end, a ratio along the segment,
		/// and a flag for the opposite side of the edge.
		/// </summary>
		internal class ModelParameter
		{
			private readonly int segmentIndex;
			private readonly double ratio;
			private readonly bool otherSide;
			
			public ModelParameter(int segmentIndex, double ratio, bool otherSide)
			{
				this.segmentIndex = segmentIndex;
				this.ratio = ratio;
				this.otherSide = otherSide;
			}
			
			public virtual int SegmentIndex
			{
				get { return segmentIndex; }
			}
			
			public virtual double Ratio
			{
				get { return ratio; }
			}
			
			public virtual bool OtherSide
			{
				get { return otherSide; }
			}
		}
	}

}
