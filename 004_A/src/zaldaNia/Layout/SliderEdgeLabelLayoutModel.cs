using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
	/// <summary>
	/// An edge label model which defines the placements of edge labels along the edge's path.
	/// The offset from the edge path is specified by an offset vector and what position the label
	/// will take along the edge path. 
	/// </summary>
	/// <seealso cref="SliderEdgeLabelLayoutModel.GetLabelPlacement">
	/// </seealso>
	/// <seealso cref="SliderEdgeLabelLayoutModel.GetLabelCandidates">
	/// </seealso>
	/// <seealso cref="SliderEdgeLabelLayoutModel.CreateModelParameter">
	/// </seealso>
	public class SliderEdgeLabelLayoutModel : IEdgeLabelLayoutModel
	{
		private const double DefaultDistance = 5;
		private const double Epsilon = 0.0001;
		private const double TinyEpsilon = 1e-06;

		private bool autoFlipping;
		private double rotationAngle;
		/// <summary>
		/// Stored as an sbyte and cast back in Mode, so every SliderMode value must fit in the
		/// sbyte range.
		/// </summary>
		private sbyte sliderModeDiscr;
		private double offsetDistance = DefaultDistance;
		private bool distanceRelativeToEdge = true;
		private bool autoRotation = true;

		/// <summary>
		/// Creates a new instance using the given mode.
		/// </summary>
		/// <param name="mode">The mode according to which the label will be placed.</param>
		public SliderEdgeLabelLayoutModel(SliderMode mode)
		{

			this.sliderModeDiscr = (sbyte)mode;
		}

		/// <summary>
		/// Gets the mode according to which the label will be placed along the edge's path.
		/// </summary>
		/// <value>The selected <see cref="SliderMode">mode</see>.</value>
		public virtual SliderMode Mode
		{
			get
			{
				return (SliderMode)sliderModeDiscr;
			}
		}

		/// <summary>
		/// Gets or sets whether the side of the label is determined relative to the edge's direction.
		/// </summary>
		/// <value>
		/// If it's set to <c>true</c> the sign of the <see cref="Distance">offset</see> selects the side
		/// relative to the direction of the edge path, otherwise it selects the side relative to
		/// the coordinate axes.
		/// </value>
		public virtual bool DistanceRelativeToEdge
		{
			get
			{
				return this.distanceRelativeToEdge;
			}

			set
			{
				this.distanceRelativeToEdge = value;
			}
		}

		/// <summary>
		/// Gets or sets the distance from the edge path.
		/// </summary>
		/// <value>
		/// The distance between the label and the edge path.
		/// </value>
		public virtual double Distance
		{
			get
			{
				return offsetDistance;
			}

			set
			{
				this.offsetDistance = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the label should be automatically rotated so it's oriented along
		/// the edge path.
		/// </summary>
		/// <value>
		/// If set to <c>true</c>, the label will be rotated so it's oriented along the edge path,
		/// otherwise the label will follow the edge to remain axis-parallel.
		/// </value>
		public virtual bool AutoRotation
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
		/// Gets or sets whether the label should be flipped when its placement is upside-down.
		/// </summary>
		/// <value>
		/// If set to <c>true</c> the algorithm tries not to place the label on its head.
		/// </value>
		public virtual bool AutoFlipping
		{
			get
			{
				return this.autoFlipping;
			}

			set
			{
				this.autoFlipping = value;
			}
		}

		/// <summary>
		/// Gets or sets an additional angle the rotation should be rotated by.
		/// </summary>
		/// <value>
		/// This value determines how much the edge label is rotated.
		/// </value>
		public virtual double Angle
		{
			get
			{
				return this.rotationAngle;
			}

			set
			{
				this.rotationAngle = value;
			}
		}

		/// <summary>
		/// Gets the default parameter for this model.
		/// </summary>
		/// <returns>
		/// A parameter that places the label at the start of the first segment.
		/// </returns>
		public virtual object DefaultParameter
		{
			get
			{
				// use left mode (that is the edge source) as default
				return new CandidateParameter(0, 0, false);
			}
		}

		/// <summary>
		/// Calculates a <see cref="YOrientedRectangle">label box</see> with a specific size and which fits
		/// into the constraints of this model.
		/// </summary>
		/// <param name="labelSize">The size of the label box.</param>
		/// <param name="edgeLayout">The layout of the edge.</param>
		/// <param name="sourceNode">The layout of the source node.</param>
		/// <param name="targetNode">The layout of the target node.</param>
		/// <param name="para">
		/// The parameter used for calculating the label location. The dynamic type of the parameter object
		/// must be one of the objects returned by #getLabelCandidates and #getDefaultParameter.
		/// </param>
		/// <returns>A label box which fits the constraints of this model.</returns>
		public virtual YOrientedRectangle GetLabelPlacement(YDimension labelSize, IEdgeLayout edgeLayout, INodeLayout sourceNode,
			INodeLayout targetNode, object para)
		{
			// calculate parameter and use defaults if necessary
			CandidateParameter parameter = para != null ? (CandidateParameter)para : (CandidateParameter) DefaultParameter;
			int pathIndex = parameter.SegmentIndex;
			double distanceRel = parameter.Ratio;
			bool mirroredLabel = parameter.OnOppositeSide;

			// create label box with specified size
			YOrientedRectangle labelBox = new YOrientedRectangle(new YPoint(0.0d, 0.0d), labelSize);
			// Starting angle when auto rotation is off. Rotating by 2π - Angle makes a positive
			// Angle turn the box the opposite way to the raw value.
			labelBox.Angle = 2.0d*Math.PI - rotationAngle;

			// handle loops first
			YPointPath edgePath = LayoutGraphUtilities.ClipEdgePathOnBounds(edgeLayout, sourceNode, targetNode, 0d);
			if(edgePath.Length() >= 2)
			{
				// A two-point path whose ends are closer than Epsilon counts as a loop. It falls
				// through to the single-point branch below, which centres the label on the path
				// start.
				if(edgePath.Length() != 2 || (YPoint.Distance(edgePath.First, edgePath.Last) >= Epsilon))
				{
				  int segInd;
				  // calculate path index, which may be relative
				  if(pathIndex < 0)
				  {
				    // Negative indices count back from the end. With 5 points (4 segments), -1
				    // resolves to segment 3 and -4 to segment 0, and anything smaller clamps to 0.
				    segInd = Math.Max(0, (edgePath.Length() - 1) + pathIndex);
				  }
				  else
				  {
				    // Non-negative indices beyond the last segment clamp to it (Length - 2), so
				    // stale parameters from a path with more bends still resolve.
				    segInd = Math.Min(edgePath.Length() - 2, pathIndex);
				  }
          // calculate the line the label is based on
          LineSegment line = edgePath.GetLineSegment(segInd);
          if(line == null)
          {
            // use the default slider if the line couldn't be calculated
            YRectangle lbBox = labelBox.BoundingBox;
            labelBox.SetCenter(sourceNode.X + lbBox.Width*0.5d, sourceNode.Y + lbBox.Height*0.5d);
            if(AutoFlipping)
            {
              LayoutGraphUtilities.AutoFlipBox(labelBox);
            }
            return labelBox;
          }

          // add entities to the line if it's too short (so all modes can be calculated)
          YPoint start = line.FirstEndPoint;
          YPoint end = line.SecondEndPoint;
          // A zero-length segment has no direction for rotation or offset. It is stretched by
          // TinyEpsilon along the source-to-target direction so every mode still has a line to
          // work with.
          if(line.Length() == 0)
          {
            double dx = sourceNode.X + sourceNode.Width*0.5d + edgeLayout.SourcePoint.X
                        - (targetNode.X + targetNode.Width*0.5d + edgeLayout.TargetPoint.X);
            double dy = sourceNode.Y + sourceNode.Height*0.5d + edgeLayout.SourcePoint.Y
                        - (targetNode.Y + targetNode.Height*0.5d + edgeLayout.TargetPoint.Y);
            // When source and target coincide there is no direction at all, so the segment is
            // stretched along +X.
            if(dx == 0 && dy == 0)
            {
              end = new YPoint(start.X + TinyEpsilon, start.Y);
            }
            else
            {
              double len = Math.Sqrt(dx*dx + dy*dy);
              end = new YPoint(start.X + TinyEpsilon*dx/len,
                               start.Y + TinyEpsilon*dy/len);
            }
            line = new LineSegment(start, end);
          }

          // if rotation is desired rotate label, so its base line is parallel to the slider segment
          if(autoRotation)
          {
            // Aligns the label's base line with the segment, minus the user angle. NormalAngle
            // folds the result back into [0, 2π].
            labelBox.Angle = NormalAngle(YVector.Angle(line.ToYVector(), NULL_ANGLE_VECTOR) - rotationAngle);
          }

          // slide centered to the slider position
          double offset = 0;
          if(Mode != SliderMode.Center)
          {
            // In non-center modes the sign of the offset carries the side. A mirrored parameter
            // negates it, and the IsPositive/IsNegative checks downstream read that sign even when
            // the distance is zero.
            offset = mirroredLabel ? -offsetDistance : offsetDistance;
          }

          // move the label down/up the LEFT SIDE and align it centered on this line
          YOrientedRectangle firstBox = new YOrientedRectangle(labelBox);

          // The node-aware placement only applies when the first segment really starts at the
          // source node, within 5 units of its bounds. Otherwise the label slides off the segment
          // end itself.
          if(segInd == 0 && IsWithinBounds(sourceNode, start, 5))
          {
            PlaceFirstLabelSegment(firstBox, line, sourceNode, offset);
          }
          else //no source path for this edge
          {
            PlaceNoSourcePathLabelSegment(firstBox, line, start, offset);
          }

          // move the label down/up the RIGHT SIDE and align it centered on that box
          YOrientedRectangle lastBox = new YOrientedRectangle(labelBox);

          // Same test for the target side. It applies only on the last segment (or an index
          // clamped past it), with the end point within 5 units of the target's bounds.
          if((segInd >= (edgePath.Length() - 2)) && IsWithinBounds(targetNode, end, 5))
          {
            PlaceLastLabelSegment(lastBox, line, targetNode, offset);
          }
          else //no target path for this edge
          {
            // The free-end placement is shared by both ends; the lineEnd argument decides which
            // end it is.
            PlaceNoSourcePathLabelSegment(lastBox, line, end, offset);
          }

          // Linear blend between the two extreme boxes. With Ratio 0.25, firstBox anchor x 0 and
          // lastBox anchor x 100, the anchor lands at x 25.
          YPoint newAnchorPoint = new YPoint(
            firstBox.AnchorX*(1 - distanceRel) + lastBox.AnchorX*distanceRel,
            firstBox.AnchorY*(1 - distanceRel) + lastBox.AnchorY*distanceRel);
          labelBox.Anchor = newAnchorPoint;
          if(AutoFlipping)
          {
            LayoutGraphUtilities.AutoFlipBox(labelBox);
          }
          return labelBox;
				}
			}
		  // Reached for paths with fewer than two points, and for two-point loops. Only the former
		  // gets the source-node corner; loops are centred on the path start.
		  if(edgePath.Length() < 2) //no path for this edge
		  {
		    YRectangle bounds = labelBox.BoundingBox;
        labelBox.SetCenter(sourceNode.X + bounds.Width*0.5d, sourceNode.Y + bounds.Height*0.5d);
      }
      else //path consists only of a single point -> created a loop
      {
        YPoint start = edgePath.First;
        labelBox.SetCenter(start.X, start.Y);
      }
		  if(AutoFlipping)
		  {
		    LayoutGraphUtilities.AutoFlipBox(labelBox);
		  }
			return labelBox;
		}

		/// <summary>
		/// Calculates all label candidates for an edge label layout.
		/// </summary>
		/// <param name="labelLayout">The layout of the edge label.</param>
		/// <param name="edgeLayout">The routing of the edge associated with the given label.</param>
		/// <param name="sourceLayout">The layout of the source node.</param>
		/// <param name="targetLayout">The layout of the target node.</param>
		/// <returns>A list with candidates each of which provides an oriented rectangle which could
		/// be used as the next bounding box for the given edge label.</returns>
		/// <seealso cref="IEdgeLabelLayoutModel.GetLabelCandidates">
		/// </seealso>
		/// <seealso cref="SliderEdgeLabelLayoutModel.GetLabelPlacement">
		/// </seealso>
		public virtual YList GetLabelCandidates(IEdgeLabelLayout labelLayout, IEdgeLayout edgeLayout,
			INodeLayout sourceLayout, INodeLayout targetLayout)
		{
			YList result = new YList();

			YPoint[] edgePath = LayoutGraphUtilities.ClipEdgePathOnBounds(edgeLayout, sourceLayout, targetLayout, 0d).ToArray();

			// remember whether the mode is center...
			bool releaseLabel = this.Mode == SliderMode.Center;

			// handle loops first
			if(edgePath.Length >= 2)
			{
				if(edgePath.Length != 2 || (YPoint.Distance(edgePath[0], edgePath[1]) >= Epsilon))
				{
				  for(int i = 0; i < (edgePath.Length - 1); ++i)
				  {
				    YPoint start = edgePath[i];
				    YPoint end = edgePath[i + 1];

				    // add entities to the line if it's too short (so all modes can be calculated)
				    if(start.Equals(end))
				    {
				      double dx = sourceLayout.X + sourceLayout.Width*0.5d + edgeLayout.SourcePoint.X
				                  - (targetLayout.X + targetLayout.Width*0.5d + edgeLayout.TargetPoint.X);
				      double dy = sourceLayout.Y + sourceLayout.Height*0.5d + edgeLayout.SourcePoint.Y
				                  - (targetLayout.Y + targetLayout.Height*0.5d + edgeLayout.TargetPoint.Y);
				      if(dx == 0 && dy == 0)
				      {
				        // Same stretch as in GetLabelPlacement, but by Epsilon rather than
				        // TinyEpsilon. Candidates and placements for a zero-length segment can
				        // therefore differ slightly.
				        end = new YPoint(start.X + Epsilon, start.Y);
				      }
				      else
				      {
				        double len = Math.Sqrt(dx*dx + dy*dy);
				        end = new YPoint(start.X + Epsilon*dx/len,
				                         start.Y + Epsilon*dy/len);
				      }
				    }
				    LineSegment line = new LineSegment(start, end);

				    // if rotation is desired rotate label, so its base line is parallel to the slider segment
				    double angle = 2.0d*Math.PI - rotationAngle;
				    if(autoRotation)
				    {
				      angle = NormalAngle(YVector.Angle(line.ToYVector(), NULL_ANGLE_VECTOR) - rotationAngle);
				    }

				    // Segments in the back half of the path get negative, end-relative indices so
				    // they still resolve when bends are added at the start. With 5 points (4
				    // segments), i = 0,1 stay 0,1 and i = 2,3 become -2,-1.
				    int segInd = i > (edgePath.Length - 2)/2 ? i + 1 - edgePath.Length : i;

				    // use an offset of zero when the mode is center
				    double offset = (this.Mode == SliderMode.Center ? 0 : this.offsetDistance);

				    // move the label down along the LEFT SIDE and align it centered on this line
				    YOrientedRectangle leftSide = new YOrientedRectangle(labelLayout.OrientedBox);
				    leftSide.Angle = angle;

				    if(i == 0 && IsWithinBounds(sourceLayout, start, 5))
				    {
				      PlaceFirstLabelSegment(leftSide, line, sourceLayout, offset);
				    }
				    else
				    {
				      PlaceNoSourcePathLabelSegment(leftSide, line, start, offset);
				    }
            
				    CandidateParameter leftParam = new CandidateParameter(segInd, 0, false);
				    result.Add(new EdgeLabelCandidate(leftSide, leftParam, labelLayout, releaseLabel));

				    // move the label up along the RIGHT SIDE and align it centered on that side
				    YOrientedRectangle rightSide = new YOrientedRectangle(labelLayout.OrientedBox);
				    rightSide.Angle = angle;

				    if(i == edgePath.Length - 2 && IsWithinBounds(targetLayout, end, 5))
				    {
				      PlaceLastLabelSegment(rightSide, line, targetLayout, offset);
				    }
				    else
				    {
				      PlaceNoSourcePathLabelSegment(rightSide, line, end, offset);
				    }

				    CandidateParameter rightParam = new CandidateParameter(segInd, 1, false);
				    result.Add(new EdgeLabelCandidate(rightSide, rightParam, labelLayout, releaseLabel));

				    BuildAdditionalLabelCandidates(result, labelLayout, leftSide, rightSide, line, i, false);

				    // back side candidates
				    if(this.Mode == SliderMode.Released)
				    {
				      YOrientedRectangle backLeftSide = new YOrientedRectangle(labelLayout.OrientedBox);
				      backLeftSide.Angle = angle;
				      if(i == 0 && IsWithinBounds(sourceLayout, start, 5))
				      {
				        PlaceFirstLabelSegment(backLeftSide, line, sourceLayout, -offsetDistance);
				      }
				      else
				      {
				        PlaceNoSourcePathLabelSegment(backLeftSide, line, start, -offsetDistance);
				      }

				      CandidateParameter backLeftParam = new CandidateParameter(segInd, 0, true);
				      result.Add(new EdgeLabelCandidate(backLeftSide, backLeftParam, labelLayout, false));

				      YOrientedRectangle backRightSide = new YOrientedRectangle(labelLayout.OrientedBox);
				      backRightSide.Angle = angle;
				      if(i == (edgePath.Length - 2) && IsWithinBounds(targetLayout, end, 5))
				      {
				        PlaceLastLabelSegment(backRightSide, line, targetLayout, -offsetDistance);
				      }
				      else
				      {
				        PlaceNoSourcePathLabelSegment(backRightSide, line, end, -offsetDistance);
				      }

				      CandidateParameter backRightParam = new CandidateParameter(segInd, 1, true);
				      result.Add(new EdgeLabelCandidate(backRightSide, backRightParam, labelLayout, false));

				      // This passes segInd (possibly negative) while the front-side call passes i.
				      // The parameters of the intermediate candidates therefore use different
				      // index conventions.
				      BuildAdditionalLabelCandidates(result, labelLayout, backLeftSide, backRightSide, line, segInd, true);
				    }
				  }
				  return result;
				}
			}
			YOrientedRectangle defaultModel = new YOrientedRectangle(labelLayout.OrientedBox);
			if(edgePath.Length < 2)
			{
				// This fallback offsets by -Height/2 in Y, while GetLabelPlacement uses +Height/2,
				// so the candidate and the placed box can differ for pathless edges.
				defaultModel.SetCenter(sourceLayout.X + defaultModel.Width*0.5d, sourceLayout.Y - defaultModel.Height*0.5d);
			}
			else
			{
				defaultModel.SetCenter(edgePath[0].X, edgePath[0].Y);			
			}
			// A single fallback candidate keeps the list non-empty, so CreateModelParameter always
			// has something to choose from for degenerate paths.
			result.Add(new EdgeLabelCandidate(defaultModel, DefaultParameter, labelLayout, releaseLabel));
			return result;
		}

		private void BuildAdditionalLabelCandidates(YList candidates, IEdgeLabelLayout edgeLabelLayout,
			YOrientedRectangle leftBox, YOrientedRectangle rightBox, LineSegment lineSegment, int segIndex, bool mirrored)
		{
			YDimension labelSize = edgeLabelLayout.OrientedBox.Size;
			// A zero-sized label has no sides to measure slide steps with, so no intermediate
			// candidates are produced.
			if(labelSize.Height == 0 || labelSize.Width == 0)
		  {
        return;
      }

			YPoint[] srcBoxPoints = YOrientedRectangle.CalcPoints(leftBox);
			//determine the two sides of the left oriented rectangle that are "long" sides
			int touchingSide = GetTouchingSide(srcBoxPoints, lineSegment);
			YPoint adj01 = (touchingSide > 0 ? srcBoxPoints[touchingSide - 1] : srcBoxPoints[3]);

			LineSegment sourceLineA = new LineSegment(srcBoxPoints[touchingSide], adj01);
			YPoint adj02 = touchingSide < 3 ? srcBoxPoints[touchingSide + 1] : srcBoxPoints[0];
			LineSegment sourceLineB = new LineSegment(srcBoxPoints[touchingSide], adj02);

			//determine the two sides of the target oriented rectangle that correspond to the "long" sides of the source rectangle
			YPoint[] tgtBoxPoints = YOrientedRectangle.CalcPoints(rightBox);

			//for any linesegment calculate the intersection with the line defined by [srcBoxPoints[touchingSide], adj01]
			//choose the linesegment with the biggest number of possible slides
			YPoint tgtPointA = GetIntersectionPoint(tgtBoxPoints[touchingSide], sourceLineA, srcBoxPoints[touchingSide]);
			double distA = YPoint.Distance(srcBoxPoints[touchingSide], tgtPointA);
			// Counts how many label-lengths fit between the two extreme boxes beyond the first.
			// With distA 100 and side 20, floor((100-20)/20) = 4 slots.
			int countA = MathHelper.TruncateToInt(Math.Floor(((distA - sourceLineB.Length()) / (sourceLineB.Length()))));
			YPoint tgtPointB = GetIntersectionPoint(tgtBoxPoints[touchingSide], sourceLineB, srcBoxPoints[touchingSide]);
			double distB = YPoint.Distance(srcBoxPoints[touchingSide], tgtPointB);
			int countB = MathHelper.TruncateToInt(Math.Floor(((distB - sourceLineA.Length()) / (sourceLineA.Length()))));

			bool offsetAB = (countA >= countB);
			//which of the both calculated numbers of possible slides is larger:
			double pointdist = offsetAB ? distA : distB;
			LineSegment tracksConnection = offsetAB ? sourceLineA : sourceLineB;
			LineSegment tracks = offsetAB ? sourceLineB : sourceLineA;
			int count = offsetAB ? countA : countB;
			bool releaseLabel = Mode == SliderMode.Center;
			if(count > 0)
			{
				// An even count is bumped to odd, so one candidate falls at the exact middle of
				// the slide range.
				if(count % 2 == 0)
			  {
		      count++;
		    }
				// Even spacing: the gap left after count+1 label lengths, spread over count+1
				// gaps. With pointdist 100, length 20 and count 3: (100-80)/4 = 5.
				double tracksDistance = (pointdist - ((count + 1) * tracks.Length())) / (count + 1);
				YVector v = lineSegment.ToYVector();
				v.Norm();
				YVector wv = tracks.ToYVector();
				wv.Norm();
				wv.Scale(tracksDistance + tracks.Length());
				YPoint wayPointSource = YVector.Add(leftBox.Anchor, wv);
				YPoint intersection = GetIntersectionPoint(wayPointSource, tracksConnection, leftBox.Anchor, lineSegment);
				// Parallel lines give no intersection; the unprojected waypoint is then used as
				// the step.
				if(intersection == null)
				{
					intersection = wayPointSource;
				}
				v.Scale(YPoint.Distance(leftBox.Anchor, intersection));
				YPoint fromPoint = leftBox.Anchor;
				double sideLength = YPoint.Distance(leftBox.Anchor, rightBox.Anchor);
				for(int i = 0; i < count; i++)
				{
					YOrientedRectangle rect = new YOrientedRectangle(leftBox);
					YPoint newPoint = YVector.Add(fromPoint, v);
					// The ratio is measured against the anchor-to-anchor distance, so
					// GetLabelPlacement's blend between the same two boxes reproduces this
					// candidate.
					double ratio = YPoint.Distance(leftBox.Anchor, newPoint) / sideLength;
					rect.Anchor = newPoint;
					CandidateParameter newParam = new CandidateParameter(segIndex, ratio, mirrored);
					candidates.Add(new EdgeLabelCandidate(rect, newParam, edgeLabelLayout, releaseLabel));
					fromPoint = newPoint;
				}
				return;
			}
			// Too little room for stepped candidates: a single centred candidate at ratio 0.5 is
			// added instead.
			YOrientedRectangle newRect = new YOrientedRectangle(leftBox);
			YPoint newPoint1 = YPoint.MidPoint(rightBox.Center, leftBox.Center);
			newRect.Center = newPoint1;
			CandidateParameter newParam1 = new CandidateParameter(segIndex, 0.5d, mirrored);
			candidates.Add(new EdgeLabelCandidate(newRect, newParam1, edgeLabelLayout, releaseLabel));
		}

		private static bool IsWithinBounds(INodeLayout nodeLayout, YPoint point, double tolerance)
		{
			return nodeLayout.X - tolerance < point.X && nodeLayout.X + nodeLayout.Width + tolerance > point.X
											&& nodeLayout.Y - tolerance < point.Y && nodeLayout.Y + nodeLayout.Height + tolerance > point.Y;
		}


		/// <summary>
		/// Returns the model parameter which best match the supplied label bounds for the specified
		/// edge path and the nodes at the path's start and end.
		/// </summary>
		/// <param name="labelBounds">The label position proposal of a previous layout step.</param>
		/// <param name="edgeLayout">The edge whose label shall be placed.</param>
		/// <param name="sourceNode">The node where the edge starts.</param>
		/// <param name="targetNode">The node where the edge ends.</param>
		/// <returns>The model parameter that is the best match for the specified label bounds.</returns>
		/// <exception cref="ArgumentException">If <c>labelBounds</c> is invalid</exception>
		/// <seealso cref="IEdgeLabelLayoutModel.CreateModelParameter">
		/// </seealso>
		public virtual object CreateModelParameter(YOrientedRectangle labelBounds, IEdgeLayout edgeLayout, INodeLayout sourceNode, INodeLayout targetNode)
		{
			// NaN bounds would make every distance comparison false, so they are rejected up
			// front.
			if (LayoutGraphUtilities.HasNaNComponent(labelBounds))
			{
				throw new ArgumentException("Invalid label bounds: " + labelBounds);
			}

			TemporaryLabelLayout tmpLabelLayout = new TemporaryLabelLayout();
			tmpLabelLayout.OrientedBox = labelBounds;
			YList candidates = GetLabelCandidates(tmpLabelLayout, edgeLayout, sourceNode, targetNode);
			if (candidates.IsEmpty())
			{
				return DefaultParameter;
			}
			// Picks the candidate nearest the requested centre. Falls back to the default
			// parameter when nothing is found.
			LabelCandidate best = LabelCandidateSelector.FindNearestCandidate(candidates, labelBounds.Center);
			if (best == null)
			{
				return DefaultParameter;
			}
			else
			{
				return best.ModelParameter;
			}
		}

		private static double NormalAngle(double angle)
		{
			// Only one 2π is added, so an input below -2π stays negative. The loop below only
			// shrinks values above 2π.
			if(angle < 0)
		  {
        angle += (2*Math.PI);
      }
		  while(angle > (2*Math.PI))
		  {
        angle -= (2*Math.PI);
      }
			return angle;
		}

		// find the labelling 'quadrant' given the edge normal
		private static sbyte FindQuadrant(LineSegment line)
		{
			// calculate the angle between positive X axis and the line
			double a = YVector.Angle(line.ToYVector(), NULL_ANGLE_VECTOR);
			if (a >= Math.PI/4 && a < Math.PI*3/4)
			{
				// north (Top)
				return TOP;
			}
			else if (a >= Math.PI*3/4 && a < Math.PI*5/4)
			{
				// west (Left)
				return LEFT;
			}
			else if (a >= Math.PI*5/4 && a < Math.PI*7/4)
			{
				// south (Bottom)
				return BOTTOM;
			}
			else
			{
				// east (Right)
				return RIGHT;
			}
		}

		// find the labelling 'quadrant' given the edge normal
		// handle anchors on the intersection of magic spaces
		private static sbyte FindSpecialQuadrant(LineSegment line)
		{
			// calculate the angle between positive X axis and the line
			double a = YVector.Angle(line.ToYVector(), NULL_ANGLE_VECTOR);
			if (a >= Math.PI/4 && a < Math.PI*3/4)
			{
				if (a <= Math.PI/2)
				{
          return RIGHT;
        }
				return LEFT;
			}
			else if (a >= Math.PI*3/4 && a < Math.PI*5/4)
			{
				if(a <= Math.PI)
				{
          return TOP;
        }
				return BOTTOM;
			}
			else if (a >= Math.PI*5/4 && a < Math.PI*7/4)
			{
				if (a <= Math.PI*3/2)
				{
          return LEFT;
        }
				return RIGHT;
			}
			else
			{
				if(a <= Math.PI)
				{
          return TOP;
        }
				return BOTTOM;
			}
		}

		private void PlaceNoSourcePathLabelSegment(YOrientedRectangle labelBox, LineSegment line, YPoint lineEnd, double offset)
		{
			if (Mode == SliderMode.Center)
			{
				labelBox.SetCenter(lineEnd.X, lineEnd.Y);
			}
			else
			{
        YVector perpend = YVector.OrthoNormal(line.ToYVector());
        if(distanceRelativeToEdge)
        {
          if(IsNegative(offset))
          {
            perpend = new YVector(-perpend.X, -perpend.Y);
          }
        }
        else
        { // clockwise
          double angle = YVector.Angle(NULL_ANGLE_VECTOR, perpend);
          // An angle of exactly 2π is treated as 0, so it falls into the same half as a zero angle
          // in the side test below.
          if(angle == 2*Math.PI)
          { // handle special case of multiple full angles
            angle = 0;
          }
          // In axis-relative mode a positive offset always puts the label in the [π, 2π) half and
          // a negative one in [0, π), whatever the edge direction.
          if((angle >= Math.PI && IsNegative(offset)) || (angle < Math.PI && IsPositive(offset)))
          {
            perpend = new YVector(-perpend.X, -perpend.Y);
          }
        }
        // construct a vector which goes from the connecting point to offset and
        // beyond (so the label could be moved further off if it is too big)
        perpend.Scale(Math.Abs(offset) + labelBox.Width + labelBox.Height);
        YPoint perpStartPnt = YVector.Add(lineEnd, perpend);
        labelBox.SetCenter(perpStartPnt.X, perpStartPnt.Y);

        // find intersection with the tip of the label
        YPoint[] lPoints = YOrientedRectangle.CalcPoints(labelBox);
        double maxDist = System.Double.MaxValue;

        // Loop through points
        for(int j = 0; j < lPoints.Length; j++)
        {
          maxDist = Math.Min(maxDist, DistanceToLine(line, lPoints[j]));
        }

        YVector v2 = new YVector(-perpend.X, -perpend.Y);
        v2.Norm();
        // Moves the box back by the surplus clearance, so the corner nearest the line ends up
        // exactly |offset| from it (measured to the infinite line).
        v2.Scale(maxDist - Math.Abs(offset));
        perpStartPnt = YVector.Add(perpStartPnt, v2);
        labelBox.SetCenter(perpStartPnt.X, perpStartPnt.Y);
			}
		}

		private void PlaceLastLabelSegment(YOrientedRectangle labelBox, LineSegment line, INodeLayout targetNodeLayout, double offset)
		{
			SetAnchor(labelBox, line.SecondEndPoint, line.FirstEndPoint, targetNodeLayout, false, offset);
		}

		private void PlaceFirstLabelSegment(YOrientedRectangle labelBox, LineSegment line, INodeLayout sourceNodeLayout, double offset)
		{
			SetAnchor(labelBox, line.FirstEndPoint, line.SecondEndPoint, sourceNodeLayout, true, offset);
		}

		private void SetAnchor(YOrientedRectangle labelBox, YPoint nodePoint1, YPoint nodePoint2, INodeLayout nodeLayout, bool isFirst, double offset)
		{
			YRectangle nodeBounds = new YRectangle(nodeLayout.X, nodeLayout.Y, nodeLayout.Width, nodeLayout.Height);
			LineSegment line = new LineSegment(nodePoint1, nodePoint2);
			sbyte quadrant = FindQuadrant(line);

			YPoint anchorPoint = PositiveMethod(quadrant, line, labelBox, nodeLayout, isFirst, offset);
			labelBox.Anchor = anchorPoint;
			double number = LabelDistanceCalculator.DistanceToOrientedRectangle(nodeBounds, labelBox);
			YRectangle lbBound = labelBox.BoundingBox;	// save
			bool useSpecialQuadrant = false;
			// The special quadrant is only considered for diagonal segments whose far end lies
			// clear of the node's bounds plus half the label.
			if (Math.Abs(nodePoint1.X - nodePoint2.X) > Epsilon && Math.Abs(nodePoint1.Y - nodePoint2.Y) > Epsilon)
			{
				if (number < 2.5d || number > 6.0d)
				{
					if (((quadrant == TOP || quadrant == BOTTOM) && (nodePoint2.X < (nodeBounds.X - 5.0d - (lbBound.Width * 0.5d)) || nodePoint2.X > (nodeBounds.X + nodeBounds.Width + 5.0d + (lbBound.Width * 0.5d)))) ||
						((quadrant == LEFT || quadrant == RIGHT) && (nodePoint2.Y < (nodeBounds.Y - 5.0d - (lbBound.Height * 0.5d)) || nodePoint2.Y > (nodeBounds.Y + nodeBounds.Height + 5.0d + (lbBound.Height * 0.5d)))))
					{
						useSpecialQuadrant = true;
					}
				}
			}
			if (useSpecialQuadrant)
			{
				sbyte specialQuadrant = FindSpecialQuadrant(line);
				YPoint specialAnchorPoint = PositiveMethod(specialQuadrant, line, labelBox, nodeLayout, isFirst, offset);
				labelBox.Anchor = specialAnchorPoint;
				double norm = LabelDistanceCalculator.DistanceToOrientedRectangle(nodeBounds, labelBox);
				// The special quadrant result is dropped if it brings the label within 2.5 of the
				// node, or is farther off than a first result that was already clear.
				if (norm < 2.5d || (norm > number && number > 2.5d))
				{
					labelBox.Anchor = anchorPoint;
				}
			}
		}

		/// <summary>
		/// The method has the purpose to determine based on the quadrant where the line is and the parameters in which spot of this
		/// quadrant the label should be
        /// </summary>
    /// <param name="quadrant">Determines the quadrant on which the distance from the label shall be measured from</param>
    /// <param name="line">The line on which the label should be placed</param>
    /// <param name="labelBox">The label box for which the parameter should be generated onto</param>
    /// <param name="nodeLayout">The layout of the node next to which the label is placed</param>
    /// <param name="isFirst">True if the label shall be placed near the first node</param>
    /// <param name="offset">The distance of the label from the line</param>
    /// <returns>The anchor point for the label box
    /// </returns>
    private YPoint PositiveMethod(sbyte quadrant, LineSegment line, YOrientedRectangle labelBox, INodeLayout nodeLayout, bool isFirst, double offset)
		{
			bool releaseLabel = (Mode == SliderMode.Center);
			YOrientedRectangle newBox = new YOrientedRectangle(labelBox);
			YPoint pnt1 = line.FirstEndPoint;
			YPoint pnt2 = line.SecondEndPoint;
			double angle = YVector.Angle(line.ToYVector(), NULL_ANGLE_VECTOR);
			YRectangle lbBounds = newBox.BoundingBox;
			if (quadrant == TOP)
			{
				bool isLeft;
				if (distanceRelativeToEdge)
				{
					isLeft = (isFirst && IsNegative(offset)) || (!isFirst && IsPositive(offset));
				}
				else
				{
					isLeft = (IsPositive(offset) && angle <= Math.PI / 2) || (IsNegative(offset) && angle > Math.PI / 2);
				}
				// The label sits above the node, but is never placed higher than the segment's far
				// end.
				double y = nodeLayout.Y - 5 - lbBounds.Height * 0.5d;
				if (y < pnt2.Y)
				{
					y = pnt2.Y;
				}
				double x;
				if (isLeft)
				{
					x = Math.Min(pnt1.X, pnt2.X) - lbBounds.Width;
				}
				else
				{
					x = Math.Max(pnt1.X, pnt2.X) + lbBounds.Width;
				}
				newBox.SetCenter(x, y);

				YPoint intersectionPoint = releaseLabel ? newBox.Center : GetIntersectionPoint(YOrientedRectangle.CalcPoints(newBox), line);

				YPoint order = GetIntersectionPoint(intersectionPoint, line, 1d, 0d);

				// change x according to the order
				newBox.MoveBy(order.X - intersectionPoint.X, 0);
				if (!releaseLabel)
				{
					double y_shifting = CalculateShiftFromLine(line, new YVector(1.0d, 0.0d), Math.Abs(offset));
					if (isLeft)
					{
            y_shifting = -y_shifting;
          }
					newBox.MoveBy(y_shifting, 0);
				}
			}
			else if (quadrant == BOTTOM)
			{
				bool isLeft;
				if (distanceRelativeToEdge)
				{
					isLeft = (isFirst && IsPositive(offset)) || (!isFirst && IsNegative(offset));
				}
				else
				{
					isLeft = (IsPositive(offset) && angle <= Math.PI + Math.PI / 2) || (IsNegative(offset) && angle > Math.PI + Math.PI / 2);
				}
				// Mirror of TOP: below the node, but never lower than the segment's far end.
				double y = nodeLayout.Y + nodeLayout.Height + 5 + lbBounds.Height * 0.5d;
				if (y > pnt2.Y)
				{
					y = pnt2.Y;
				}
				double x;
				if (isLeft)
				{
					x = Math.Min(pnt1.X, pnt2.X) - lbBounds.Width;
				}
				else
				{
					x = Math.Max(pnt1.X, pnt2.X) + lbBounds.Width;
				}
				newBox.SetCenter(x, y);

				YPoint intersectionPoint = releaseLabel ? newBox.Center : GetIntersectionPoint(YOrientedRectangle.CalcPoints(newBox), line);

				YPoint order = GetIntersectionPoint(intersectionPoint, line, 1d, 0d);
				// change x according to the order
				newBox.MoveBy(order.X - intersectionPoint.X, 0);
				if (!releaseLabel)
				{
					double y_shifting = CalculateShiftFromLine(line, new YVector(1.0d, 0.0d), Math.Abs(offset));
					if (!isLeft)
					{
            y_shifting = -y_shifting;
          }
					newBox.MoveBy(y_shifting, 0);
				}
			}
			else if (quadrant == LEFT)
			{
				bool isLeft;
				if (distanceRelativeToEdge)
				{
					isLeft = (isFirst && IsNegative(offset)) || (!isFirst && IsPositive(offset));
				}
				else
				{
					isLeft = (IsNegative(offset));
				}
				double x = nodeLayout.X - 5 - lbBounds.Width * 0.5d;
				if (x < pnt2.X)
				{
					x = pnt2.X;
				}
				double y;
				if (isLeft)
				{
					y = Math.Max(pnt1.Y, pnt2.Y) + lbBounds.Height;
				}
				else
				{
					y = Math.Min(pnt1.Y, pnt2.Y) - lbBounds.Height;
				}
				newBox.SetCenter(x, y);

				YPoint intersectionPoint = releaseLabel ? newBox.Center : GetIntersectionPoint(YOrientedRectangle.CalcPoints(newBox), line);

				YPoint order = GetIntersectionPoint(intersectionPoint, line, 0d, 1d);
				// change y according to the order
				newBox.MoveBy(0, order.Y - intersectionPoint.Y);
				if (!releaseLabel)
				{
					double y_shifting = CalculateShiftFromLine(line, new YVector(0.0d, 1.0d), Math.Abs(offset));
					if (isLeft)
					{
            y_shifting = -y_shifting;
          }
					newBox.MoveBy(0, y_shifting);
				}
			}
			else if (quadrant == RIGHT)
			{
				bool isLeft;
				if (distanceRelativeToEdge)
				{
					isLeft = (isFirst && IsPositive(offset)) || (!isFirst && IsNegative(offset));
				}
				else
				{
					isLeft = IsNegative(offset);
				}
				double x = nodeLayout.X + nodeLayout.Width + 5 + lbBounds.Width * 0.5d;
				if (x > pnt2.X)
				{
					x = pnt2.X;
				}
				double y;
				if (isLeft)
				{
					y = Math.Max(pnt1.Y, pnt2.Y) + lbBounds.Height;
				}
				else
				{
					y = Math.Min(pnt1.Y, pnt2.Y) - lbBounds.Height;
				}
				newBox.SetCenter(x, y);

				YPoint intersectionPoint = releaseLabel ? newBox.Center : GetIntersectionPoint(YOrientedRectangle.CalcPoints(newBox), line);

				YPoint order = GetIntersectionPoint(intersectionPoint, line, 0d, 1d);
				// change y according to the order
				newBox.MoveBy(0, order.Y - intersectionPoint.Y);
				if (!releaseLabel)
				{
					double y_shifting = CalculateShiftFromLine(line, new YVector(0.0d, 1.0d), Math.Abs(offset));
					if (!isLeft)
					{
            y_shifting = -y_shifting;
          }
					newBox.MoveBy(0, y_shifting);
				}
			}
			// If the box has drifted nearer the far end than the node end, the quadrant fit
			// failed. The label is instead slid perpendicular to the segment midpoint.
			if (YPoint.Distance(newBox.Center, pnt1) > YPoint.Distance(newBox.Center, pnt2))
			{
				YPoint midPoint = new YPoint((pnt1.X+pnt2.X)/2.0, (pnt1.Y+pnt2.Y)/2.0);
				if (isFirst)
				{
					PlaceNoSourcePathLabelSegment(newBox, line, midPoint, offset);
				}
				else
				{
					// Reversing the line flips its perpendicular, so the relative-side meaning of
					// the offset stays the same near the target.
					LineSegment backwardsLine = new LineSegment(line.SecondEndPoint, line.FirstEndPoint);
					PlaceNoSourcePathLabelSegment(newBox, backwardsLine, midPoint, offset);
				}
			}
			return newBox.Anchor;
		}

		private static bool IsPositive(double doubleValue)
		{
			// Telling +0.0 from -0.0 needs the sign of 1/x: 1/+0.0 is +Infinity and 1/-0.0 is
			// -Infinity. So IsPositive(+0.0) is true and IsNegative(-0.0) is true, and a zero
			// offset still picks a side.
			bool result = (doubleValue == 0) && double.IsPositiveInfinity(1 / doubleValue);
			return ((doubleValue > 0.0d) | result);
		}

		private static bool IsNegative(double doubleValue)
		{
			// Mirror of IsPositive. For exactly one of +0.0 and -0.0 this returns true, so
			// negating a zero offset flips the chosen side just as it does for a non-zero one.
			bool result = (doubleValue == 0) && double.IsNegativeInfinity(1 / doubleValue);
			return ((doubleValue < 0.0d) | result);
		}

		private static double CalculateShiftFromLine(LineSegment line, YVector vector, double shift)
		{
			double angle = YVector.Angle(line.ToYVector(), vector);
			// A perpendicular line needs exactly the offset. Otherwise the shift along the axis
			// grows as 1/sin; at 30° an offset of 5 becomes 10.
			if (angle == (Math.PI / 2))
			{
				return shift;
			}
			else if (angle > (Math.PI / 2))
			{
		    angle = (Math.PI - angle);
      }
			return shift / Math.Sin(angle);
		}

		private static YPoint GetIntersectionPoint(YPoint[] points, LineSegment line)
		{
			return points[GetTouchingSide(points, line)];
		}

	   private static int GetTouchingSide(YPoint[] points, LineSegment line)
		{
      double minDist = double.MaxValue;
      int intersection = -1;
			for (int i = 0; i < points.Length; i++)
			{
				double dist = DistanceToLine(line, points[i]);
				// A strict comparison keeps the first corner on ties. With no finite distance the
				// result stays -1, and callers index with it.
				if (dist < minDist)
				{
					intersection = i;
					minDist = dist;
				}
			}
			return intersection;	
		}

		private static double DistanceToLine(LineSegment line, YPoint p)
		{
			YPoint start = line.FirstEndPoint;
			YPoint end = line.SecondEndPoint;

			// lineStart + Vector * λ perpendicular p
      double dx = end.X - start.X;
			double dy = end.Y - start.Y;
      double dpx = p.X - start.X;
			double dpy = p.Y - start.Y;

			// vektor * dpToStart
			double sxdX = dpx*dx + dpy*dy;

			// length * length
		  double d = sxdX*sxdX/(dx*dx + dy*dy);

			// p to start length squared
			double ss = dpx*dpx + dpy*dpy;

			// find d in sqrt(ss - d)
			double s2 = ss - d;
			// Rounding can make the difference slightly negative; clamping keeps Sqrt from
			// returning NaN.
			if(s2 < 0)
			{
        s2 = 0;
      }
			return Math.Sqrt(s2);
		}

		private static YPoint GetIntersectionPoint(YPoint point, LineSegment line, YPoint end)
		{
			// fixPoint is the line to be moved, fixLine is vertical to the wayline
			double fixPointX = point.X;
			double fixPointY = point.Y;
			YPoint wayA = line.FirstEndPoint;
			YPoint wayE = line.SecondEndPoint;
			// calculate the line's parallels
			double wayDifX = wayE.X - wayA.X;
			double wayDifY = wayE.Y - wayA.Y;

			double lineEndX = end.X;
			double lineEndY = end.Y;
			// estimate vector orthonormal to wayline for
			double lineParDifX = -wayDifY;
			double lineParDifY = wayDifX;

			// now calculate the edge points of the vector
			return Geom.CalcIntersection(fixPointX, fixPointY, fixPointX + wayDifX, fixPointY + wayDifY,
				lineEndX, lineEndY, lineEndX + lineParDifX, lineEndY + lineParDifY);
		}

		private static YPoint GetIntersectionPoint(YPoint fixPoint, LineSegment fixLine, YPoint lineEnd, LineSegment lineLine)
		{
			double fixPointX = fixPoint.X;
			double fixPointY = fixPoint.Y;
			YPoint pointAfix = fixLine.FirstEndPoint;
			YPoint pointBfix = fixLine.SecondEndPoint;
			double difX = pointBfix.X - pointAfix.X;
			double difY = pointBfix.Y - pointAfix.Y;

			double lineEndX = lineEnd.X;
			double lineEndY = lineEnd.Y;
			YPoint pointAline = lineLine.FirstEndPoint;
			YPoint pointBline = lineLine.SecondEndPoint;
			double difParX = pointBline.X - pointAline.X;
			double difParY = pointBline.Y - pointAline.Y;

			return Geom.CalcIntersection(fixPointX, fixPointY, fixPointX + difX, fixPointY + difY, lineEndX, lineEndY, lineEndX + difParX, lineEndY + difParY);
		}

		private static YPoint GetIntersectionPoint(YPoint fixPoint, LineSegment line, double xchange, double ychange)
		{
			YPoint secondPoint = line.SecondEndPoint;
			YPoint firstPoint = line.FirstEndPoint;
			double fixPointX = fixPoint.X;
			double fixPointY = fixPoint.Y;

			// Intersects the segment's line with a line through fixPoint along (xchange, ychange).
			// With (1, 0) this finds where a horizontal through the point meets the line.
			return Geom.CalcIntersection(secondPoint.X, secondPoint.Y, firstPoint.X, firstPoint.Y, fixPointX, fixPointY, fixPointX + xchange, fixPointY + ychange);
		}

	  #region utilities, helpers, internal stuff

		private readonly static YVector NULL_ANGLE_VECTOR = new YVector(1, 0);

		/// <summary>
		/// An immutable position: segment index (negative counts from the end), ratio along the
		/// segment from start (0) to end (1), and whether the opposite side is used.
		/// </summary>
		internal class CandidateParameter
		{
			private readonly int pathIndex;
			private readonly double distanceRel;
			private readonly bool mirroredLabel;

			public CandidateParameter(int pathIndex, double distanceRel, bool mirroredLabel)
			{
				this.pathIndex = pathIndex;
				this.distanceRel = distanceRel;
				this.mirroredLabel = mirroredLabel;
			}

			public virtual int SegmentIndex
			{
				get
				{
					return pathIndex;
				}
			}

			public virtual double Ratio
			{
				get
				{
					return distanceRel;
				}
			}

			public virtual bool OnOppositeSide
			{
				get
				{
					return mirroredLabel;
				}
			}
		}


		private const sbyte TOP = 0;
		private const sbyte BOTTOM = 1;
		private const sbyte LEFT = 2;
		private const sbyte RIGHT = 3;

		#endregion
	}
}
