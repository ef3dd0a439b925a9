using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using Point = zaldaNia.Algorithms.Geometry.YPoint;
using Rectangle = zaldaNia.Algorithms.Geometry.YRectangle;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Model of <see cref="IEdgeLabelLayout"/>s that places the edges labels in one of the 
	/// discrete positions like target head, source tail etc.
	/// 
	/// This model is sometimes designated as '6-position model' or '9-position model'. 
	/// The specific names derive from the number of discrete positions that are allowed as candidates.
	/// </summary>
	/// <remarks>
	/// The available candidates can be controlled via 
	/// <see cref="CandidateMask"/> and a default candidate is 
	/// provided by <see cref="DefaultParameter"/>.
	/// </remarks>
	/// <seealso cref="DefaultParameter"/>
	/// <seealso cref="CandidateMask"/>
	public class DiscreteEdgeLabelLayoutModel : IEdgeLabelLayoutModel
	{
		internal class PositionParameter
		{
			internal readonly int mask;

			public PositionParameter(int mask)
			{
				this.mask = mask;
			}

			public virtual int GetMask()
			{
				return mask;
			}
		}

		/// <summary>
		/// Gap kept between a label and a nearby end node of the edge.
		/// </summary>
		private const double NodeGap = 5.0;

		/// <summary>
		/// Used to mark a label position above the node.
		/// </summary>
		private const sbyte AboveNode = 0;

		/// <summary>
		/// Used to mark a label position below the node.
		/// </summary>
		private const sbyte BelowNode = 1;

		/// <summary>
		/// Used to mark a label position on the left of the node.
		/// </summary>
		private const sbyte LeftOfNode = 2;

		/// <summary>
		/// Used to mark a label position on the right of the node.
		/// </summary>
		private const sbyte RightOfNode = 3;

		/// <summary>
		/// The angle about which the label is rotated.
		/// </summary>
		private double rotationAngle;

		/// <summary>
		/// Determines whether labels may be flipped.
		/// </summary>
		private bool autoFlipping;

		/// <summary>
		/// Whether the side of a head or tail label is determined relative to the direction of the
		/// edge segment (<see langword="true"/>) or relative to the orientation of the segment
		/// in the plane (<see langword="false" />).
		/// </summary>
		private bool positionRelativeToSegment;

		/// <summary>
		/// A minimum value to vector parts to be considered.
		/// </summary>
		/// <remarks>Absolute values less than this constant are treated as zero values.</remarks>
		private const double Epsilon = 0.0001;

		/// <summary>
		/// Creates a new instance of DiscreteEdgeLabelLayoutModel with a default 
		/// candidate mask of <see cref="DiscreteEdgeLabelPositions.SixPos"/>.
		/// </summary>
		/// <seealso cref="DiscreteEdgeLabelLayoutModel.CandidateMask"/>
		public DiscreteEdgeLabelLayoutModel() : this(DiscreteEdgeLabelPositions.SixPos) {}

		/// <summary>
		/// The mask of possible label position candidates.
		/// </summary>
		private int candidateMask = (int) DiscreteEdgeLabelPositions.SixPos;

		/// <summary>
		/// The distance a label may be moved away from its labeled edge.
		/// </summary>
		private double labelDistance = 2.0d;

		/// <summary>
		/// Determines whether labels shall be rotated to bestfit.
		/// </summary>
		private bool autoRotation = true;

		/// <summary>
		/// Creates a new instance with the given 
		/// candidate mask as specified by <paramref name="candidateMask"/>.
		/// </summary>
		/// <param name="candidateMask">
		/// The positions to put in the candidate mask.
		/// </param>
		/// <seealso cref="DiscreteEdgeLabelLayoutModel.CandidateMask"/>
		public DiscreteEdgeLabelLayoutModel(DiscreteEdgeLabelPositions candidateMask)
		{
			this.candidateMask = (int) candidateMask;
		}

		/// <summary>
		/// Gets the candidate mask.
		/// </summary>
		public virtual DiscreteEdgeLabelPositions CandidateMask
		{
			get { return (DiscreteEdgeLabelPositions) candidateMask; }
		}

		#region Properties

		/// <summary>
		/// If true the side of a head or tail label is determined relative to the direction of the
		/// edge segment it is placed at, otherwise relative to the orientation of that segment in the plane.
		/// The default is <see langword="false" />.
		/// </summary>
		public virtual bool PositionRelativeToSegment
		{
			get { return positionRelativeToSegment; }
			set { positionRelativeToSegment = value; }
		}

		/// <summary>
		/// Gets or sets whether the rotation of a label shall be adapted automatically.
		/// </summary>
		/// <remarks>
		/// Set this to <see langword="false"/> to keep the current orientation of a label upon layout.
		/// Note that this property is specified per model.
		/// </remarks>
		public virtual bool AutoRotation
		{
			get { return autoRotation; }
			set { autoRotation = value; }
		}

		/// <summary>
		/// Gets or sets whether a label may be automatically flipped for readability.
		/// </summary>
		public virtual bool AutoFlipping
		{
			get { return autoFlipping; }
			set { autoFlipping = value; }
		}

		/// <summary>
		/// Gets or sets the angle (in radians) of counter-clockwise rotation that shall be applied to the labels
		/// initial orientation.
		/// The default value is 0 (zero).
		/// </summary>
		public virtual double Angle
		{
			get { return rotationAngle; }
			set { rotationAngle = value; }
		}

		/// <summary>
		/// Gets or sets the distance between the label and its assigned edge.
		/// </summary>
		/// <remarks>
		/// Defines how far it is allowed to move a label away from its edge.
		/// It is not guaranteed to find a position with exactly this distance, but in some
		/// cases there are label placements that hit the distance exactly.
		/// Note that this property is specified per model.
		/// </remarks>
		/// <seealso cref="CandidateMask"/>
		public virtual double Distance
		{
			get { return labelDistance; }
			set { labelDistance = value; }
		}

		#endregion

		#region IEdgeLabelLayoutModel Members

		/// <summary>
		/// Gets the instance of <see cref="PositionParameter"/> that
		/// specifies the default label placement for this model. 
		/// </summary>
		/// <seealso cref="CandidateMask"/>.
		/// <seealso cref="IEdgeLabelLayoutModel.DefaultParameter"/>
		public virtual object DefaultParameter
		{
			get
			{
				// The fallback order is Center, SourceCenter, Tail, then SourceTail. If none of
				// these bits is set, Center is returned even though it is not in the mask.
				if ((candidateMask & ((int) DiscreteEdgeLabelPositions.Center)) != 0)
				{
					return new PositionParameter((int) DiscreteEdgeLabelPositions.Center);
				}
				if ((candidateMask & ((int) DiscreteEdgeLabelPositions.SourceCenter)) != 0)
				{
					return new PositionParameter((int) DiscreteEdgeLabelPositions.SourceCenter);
				}
				if ((candidateMask & ((int) DiscreteEdgeLabelPositions.Tail)) != 0)
				{
					return new PositionParameter((int) DiscreteEdgeLabelPositions.Tail);
				}
				if ((candidateMask & ((int) DiscreteEdgeLabelPositions.SourceTail)) != 0)
				{
					return new PositionParameter((int) DiscreteEdgeLabelPositions.SourceTail);
				}
				return new PositionParameter((int) DiscreteEdgeLabelPositions.Center);
			}
		}

		/// <summary>
		/// A fresh array is built on each call. Its order fixes the order in which candidates are
		/// listed.
		/// </summary>
		private object[] CreateAllParameters()
		{
			YList yList = new YList();
			yList.Add(new PositionParameter((int) DiscreteEdgeLabelPositions.SourceHead));
			yList.Add(new PositionParameter((int) DiscreteEdgeLabelPositions.Head));
			yList.Add(new PositionParameter((int) DiscreteEdgeLabelPositions.TargetHead));
			yList.Add(new PositionParameter((int) DiscreteEdgeLabelPositions.SourceTail));
			yList.Add(new PositionParameter((int) DiscreteEdgeLabelPositions.Tail));
			yList.Add(new PositionParameter((int) DiscreteEdgeLabelPositions.TargetTail));
			yList.Add(new PositionParameter((int) DiscreteEdgeLabelPositions.SourceCenter));
			yList.Add(new PositionParameter((int) DiscreteEdgeLabelPositions.Center));
			yList.Add(new PositionParameter((int) DiscreteEdgeLabelPositions.TargetCenter));
			return yList.ToArray();
		}

		/// <summary>
		/// Creates a new label model parameter that uses the discrete position
		/// that is most similar to the given label bounds.
		/// </summary>
		/// <remarks>
		/// This implementation chooses the allowed candidate that lies nearest to the
		/// center of the given label bounds. If there is no candidate, the
		/// <see cref="DefaultParameter"/> is returned.
		/// </remarks>
		public virtual object CreateModelParameter(YOrientedRectangle labelBounds,
												   IEdgeLayout edgeLayout,
												   INodeLayout sourceNode, INodeLayout targetNode)
		{
			// NaN coordinates would make every distance comparison false, so they are rejected up
			// front.
			if (LayoutGraphUtilities.HasNaNComponent(labelBounds))
			{
				throw new ArgumentException("Invalid label bounds: " + labelBounds);
			}

			EdgeLabelLayout context = new EdgeLabelLayout();
			context.OrientedBox = labelBounds;
			// Candidates are computed for a throw-away label that carries only the given box. Only
			// its size is read.
			YList candidates = GetLabelCandidates(context, edgeLayout, sourceNode, targetNode);

			if (candidates.IsEmpty())
			{
				return DefaultParameter;
			}

			// Ties and ordering are left to the candidate finder. The candidate nearest the box
			// center wins.
			return LabelCandidateFinder.FindNearestCandidate(candidates, labelBounds.Center).ModelParameter;
		}

		#endregion

		/// <summary>
		/// Creates a new label model parameter for the given position.
		/// </summary>
		public static object CreatePositionParameter(int position)
		{
			// Only single-position masks are accepted. A combination of flags is rejected even if
			// each bit is valid.
			switch (position)
			{
				case ((int) DiscreteEdgeLabelPositions.SourceHead):
				case ((int) DiscreteEdgeLabelPositions.Head):
				case ((int) DiscreteEdgeLabelPositions.TargetHead):
				case ((int) DiscreteEdgeLabelPositions.SourceTail):
				case ((int) DiscreteEdgeLabelPositions.Tail):
				case ((int) DiscreteEdgeLabelPositions.TargetTail):
				case ((int) DiscreteEdgeLabelPositions.SourceCenter):
				case ((int) DiscreteEdgeLabelPositions.Center):
				case ((int) DiscreteEdgeLabelPositions.TargetCenter):
				{
					return new PositionParameter(position);
				}
				default:
				{
					throw new ArgumentException("Invalid position: " + position);
				}
			}
		}

		/// <summary>
		/// Determines the position for a given model parameter.
		/// </summary>
		/// <returns>
		/// The actual position for the given parameter as created by <see cref="CreateModelParameter"/>.
		/// </returns>
		public static int GetPosition(object parameter)
		{
			try
			{
				// Null passes the cast and fails later with a null reference, not with the
				// argument error below.
				return ((PositionParameter) parameter).GetMask();
			}
			catch (InvalidCastException)
			{
				throw new ArgumentException("Invalid model parameter type.");
			}
		}

		#region IEdgeLabelLayoutModel Members


		/// <summary>
		/// Determines if the label parameter is compatible with this implementation.
		/// </summary>
		/// <returns>
		/// True, if the param object corresponds to one of the discrete positions depending on 
		/// the setup of the candidate mask, i.e. these discrete positions are allowed for labels.
		/// </returns>
		/// <seealso cref="CandidateMask"/>
		public virtual bool IsParameterValid(object parameter)
		{
			if (parameter is PositionParameter)
			{
				int pos = ((PositionParameter) parameter).GetMask();
				// Any overlapping bit counts, so a parameter whose mask holds several bits is
				// valid if any one of them is allowed.
				return (CandidateMask & (DiscreteEdgeLabelPositions)pos) != (DiscreteEdgeLabelPositions)0;
			}
			return false;
		}

		/// <summary>
		/// Resolves the label model parameter and calculates a label placement accordingly.
		/// </summary>
		/// <param name="labelSize"> the size of the label to be placed</param>
		/// <param name="edgeLayout"> the layout of the label owner</param>
		/// <param name="param"> a parameter the positioning of the label is encoded in</param>
		/// <param name="sourceNode">layout descriptor for the source node</param>
		/// <param name="targetNode">layout descriptor for the target node</param>
		/// <returns> the calculated placement for the label.</returns>
		public virtual zaldaNia.Algorithms.Geometry.YOrientedRectangle GetLabelPlacement(
			YDimension labelSize, IEdgeLayout edgeLayout, INodeLayout sourceNode, INodeLayout targetNode, object param)
		{
			// Any parameter of another type falls back to the default, so this overload does not
			// throw on foreign parameters.
			PositionParameter mParam =  (PositionParameter) (param is PositionParameter ? param : DefaultParameter);
			return GetLabelPlacement(labelSize, edgeLayout, sourceNode, targetNode, (DiscreteEdgeLabelPositions) mParam.mask);
		}

		/// <summary>
		/// Returns all potential placements for an edge label of given size and of given model parameter.
		/// </summary>
		/// <param name="label">the label</param>
		/// <param name="edgeLayout">the parameters of the edge</param>
		/// <param name="sourceNode">layout descriptor for the source node</param>
		/// <param name="targetNode">layout descriptor for the target node</param>
		/// <returns> an array of available placements</returns>
		public virtual YList GetLabelCandidates(IEdgeLabelLayout label, IEdgeLayout edgeLayout, INodeLayout sourceNode,
												INodeLayout targetNode)
		{
			YList list = new YList();
			object[] discretePositions = CreateAllParameters();
			for (int i = 0; i < discretePositions.Length; ++i)
			{
				int position = ((PositionParameter) discretePositions[i]).mask;
				if ((candidateMask & position) != 0)
				{
					// Only the three center positions are marked as internal, meaning they lie on
					// the edge itself.
					bool isInternal = false;
					if (position == ((int) DiscreteEdgeLabelPositions.Center))
					{
						isInternal = true;
					}
					else if (position == ((int) DiscreteEdgeLabelPositions.SourceCenter))
					{
						isInternal = true;
					}
					else if (position == ((int) DiscreteEdgeLabelPositions.TargetCenter))
					{
						isInternal = true;
					}

					YDimension labelSize = label.OrientedBox.Size;
					YOrientedRectangle placement =
						GetLabelPlacement(labelSize, edgeLayout, sourceNode, targetNode, (DiscreteEdgeLabelPositions) position);
					list.Add(new EdgeLabelCandidate(placement, discretePositions[i], label, isInternal));
				}
			}
			return list;
		}

		#endregion

		#region GetLabelPlacement implementation

		/// <summary>
		/// Calculates the position of the label relative to a discrete position.
		/// </summary>
		/// <param name="labelSize"> the size of the label</param>
		/// <param name="edgeLayout"> the layout of the edge</param>
		/// <param name="position">the discrete position</param>
		/// <param name="sourceLayout">layout descriptor for the source node</param>
		/// <param name="targetLayout">layout descriptor for the target node</param>
		/// <returns> the calculated placement for the label.</returns>
		protected virtual YOrientedRectangle GetLabelPlacement(YDimension labelSize, IEdgeLayout edgeLayout,
															   INodeLayout sourceLayout, INodeLayout targetLayout,
															   DiscreteEdgeLabelPositions position)
		{
			YOrientedRectangle result = new YOrientedRectangle(new YPoint(0, 0), labelSize);
			// The default orientation is the negated angle, expressed in the range up to 2π. Auto
			// rotation may overwrite it below.
			result.Angle = 2.0*Math.PI - rotationAngle;

			YPoint[] points = LayoutGraphUtilities.ClipEdgePathOnBounds(edgeLayout, sourceLayout, targetLayout, 0).ToArray();

			// With fewer than two clipped points, there is no segment. The label is placed with
			// its lower-left corner at the source node's position.
			if (points.Length < 2)
			{
				Rectangle bb = result.BoundingBox;
				result.SetCenter(sourceLayout.X + bb.WidthValue*0.5, sourceLayout.Y - bb.HeightValue*0.5);
				if (AutoFlipping)
				{
					LayoutGraphUtilities.AutoFlipBox(result);
				}
				return result;
			}

			// Two points closer than Epsilon give no usable direction, so the label is centered on
			// them.
			if (points.Length == 2 && YPoint.Distance(points[0], points[1]) < Epsilon)
			{
				result.SetCenter(points[0].X, points[0].Y);
				if (AutoFlipping)
				{
					LayoutGraphUtilities.AutoFlipBox(result);
				}
				return result;
			}

      // find long segment for positioning the label, so start by finding the center of the edge path
	    int longSegmentIndex = 0;
	    double dist = 0;
	    // The first pass sums the path length, and the second finds the segment where the running
	    // length first exceeds half of it. For example, with segment lengths 10, 40 and 10, the
	    // half is 30, and the running sum first passes 30 at index 1.
	    for (int i = 0; i < points.Length - 1; i++)
	      dist += YPoint.Distance(points[i], points[i + 1]);
	    double halfDistance = dist/2;
	    dist = 0;
	    for (int i = 0; i < points.Length - 1; i++)
	    {
	      dist += YPoint.Distance(points[i], points[i + 1]);
	      if (dist > halfDistance)
	      {
	        longSegmentIndex = i;
	        break;
	      }
	    }
	    // depending on discrete position label, select start and end point of segment
	    int startIndex;
	    // Head, Center and Tail use that middle segment. Target positions use the last segment and
	    // source positions the first.
	    switch (position)
	    {
	      case DiscreteEdgeLabelPositions.Head:
	      case DiscreteEdgeLabelPositions.Center:
	      case DiscreteEdgeLabelPositions.Tail:
	        startIndex = longSegmentIndex;
	        break;
	      case DiscreteEdgeLabelPositions.TargetHead:
	      case DiscreteEdgeLabelPositions.TargetCenter:
	      case DiscreteEdgeLabelPositions.TargetTail:
	        // This is valid because at least two points are guaranteed at this stage.
	        startIndex = points.Length - 2;
	        break;
	      default:
	        startIndex = 0;
	        break;
	    }

	    // set start and end point
	    Point startPoint = points[startIndex];
	    Point endPoint = points[startIndex + 1];
	    if (startPoint.Equals(endPoint))
	    {
	      // For a zero-length segment, a direction is derived from the node centers plus the port
	      // offsets. The segment is given a length of Epsilon along that direction, so later angle
	      // and normal calculations have a defined direction.
	      double x = sourceLayout.X + sourceLayout.Width*0.5 + edgeLayout.SourcePoint.X - (targetLayout.X + targetLayout.Width*0.5 + edgeLayout.TargetPoint.X);
	      double y = sourceLayout.Y + sourceLayout.Height*0.5 + edgeLayout.SourcePoint.Y - (targetLayout.Y + targetLayout.Height*0.5 + edgeLayout.TargetPoint.Y);
	      // When even the node centers coincide, the x axis is used as the fallback direction.
	      if (x == 0 && y == 0)
	      {
	        endPoint = new Point(startPoint.X + Epsilon, startPoint.Y);
	      }
	      else
	      {
	        double l = System.Math.Sqrt(x*x + y*y);
	        endPoint = new Point(startPoint.X + Epsilon*x/l, startPoint.Y + Epsilon*y/l);
	      }
	    }

		// rotate label r.a.
		if (autoRotation)
		{
			// The vector runs from end to start, and the configured angle is subtracted.
			// NormalizeAngle then brings the result into the non-negative range.
			double angle = YVector.Angle(new YVector(endPoint, startPoint), XAxis) - rotationAngle;
			result.Angle = NormalizeAngle(angle);
		}

		LineSegment segment = new LineSegment(startPoint, endPoint);
		switch (position)
		{
		case DiscreteEdgeLabelPositions.SourceHead:
		case DiscreteEdgeLabelPositions.SourceCenter:
		case DiscreteEdgeLabelPositions.SourceTail:
			// NodeGap widens the node's bounds for this test. The end point counts as near only
			// when it lies strictly inside the widened bounds.
			if (IsNearNode(sourceLayout, startPoint, NodeGap))
			{
				// The last argument tells the node placement whether this segment is also the
				// path's middle segment. On that segment the label may be moved to the segment
				// midpoint instead.
				PlaceNearSource(result, segment, sourceLayout, (int) position, startIndex == longSegmentIndex);
			}
			else
			{
				PlaceOrthogonalToSegment(result, segment, startPoint, (int) position);
			}
			break;
		case DiscreteEdgeLabelPositions.TargetHead:
		case DiscreteEdgeLabelPositions.TargetCenter:
		case DiscreteEdgeLabelPositions.TargetTail:
			if (IsNearNode(targetLayout, endPoint, NodeGap))
			{
				PlaceNearTarget(result, segment, targetLayout, (int) position, startIndex == longSegmentIndex);
			}
			else
			{
				PlaceOrthogonalToSegment(result, segment, endPoint, (int) position);
			}
			break;
		default:
			YPoint p;

			p = new YPoint((startPoint.X + endPoint.X)/2d, (startPoint.Y + endPoint.Y)/2d);
			PlaceOrthogonalToSegment(result, segment, p, (int) position);
			break;
		}

		if (AutoFlipping)
		{
			LayoutGraphUtilities.AutoFlipBox(result);
		}
		return result;
	}

		#endregion

    private static bool IsNearNode(INodeLayout node, Point point, double margin)
		{
			// All bounds are strict, so a point lying exactly on the widened edge does not count
			// as near.
			return node.X - margin < point.X && node.X + node.Width + margin > point.X && node.Y - margin < point.Y && node.Y + node.Height + margin > point.Y;
		}

		/// <summary>
		/// Brings a negative angle into the positive range once and reduces angles above 2π.
		/// </summary>
		private static double NormalizeAngle(double angle)
		{
			// Only one turn is added, so an input below -2π stays negative.
			if (angle < 0.0)
			{
				angle += 2.0*Math.PI;
			}
			// Exactly 2π is kept and is not reduced to zero.
			while (angle > 2.0*Math.PI)
			{
				angle -= 2.0*Math.PI;
			}
			return angle;
		}

		/// <summary>
		/// The direction of the segment, from node point toward the other point, picks the node
		/// side. Each sector covers a quarter turn of angle.
		/// </summary>
		private static sbyte GetPrimarySector(LineSegment segment)
		{
			double angle = YVector.Angle(segment.ToYVector(), XAxis);
			if (angle >= 0.7853981633974483 && angle < 2.356194490192345)
			{
				return AboveNode;
			}
			if (angle >= 2.356194490192345 && angle < 3.9269908169872414)
			{
				return LeftOfNode;
			}
			if (angle >= 3.9269908169872414 && angle < 5.497787143782138)
			{
				return BelowNode;
			}
			return RightOfNode;
		}

		/// <summary>
		/// The alternative side is the neighbouring side across the nearer half of the primary
		/// sector.
		/// </summary>
		private static sbyte GetAlternativeSector(LineSegment segment)
		{
			double angle = YVector.Angle(segment.ToYVector(), XAxis);
			if (angle >= 0.7853981633974483 && angle < 2.356194490192345)
			{
				if (angle <= 1.5707963267948966)
				{
					return RightOfNode;
				}
				return LeftOfNode;
			}
			if (angle >= 2.356194490192345 && angle < 3.9269908169872414)
			{
				if (angle <= Math.PI)
				{
					return AboveNode;
				}
				return BelowNode;
			}
			if (angle >= 3.9269908169872414 && angle < 5.497787143782138)
			{
				if (angle <= 4.71238898038469)
				{
					return LeftOfNode;
				}
				return RightOfNode;
			}
			// This branch handles the angles of the remaining sector, which lies on both sides of
			// zero.
			if (angle <= Math.PI)
			{
				return AboveNode;
			}
			return BelowNode;
		}

		/// <summary>
		/// Centers the label on the given point for the center positions. For all other positions
		/// the label is placed beside the edge segment such that its closest corner keeps the
		/// configured distance to the line through the segment.
		/// </summary>
		private void PlaceOrthogonalToSegment(YOrientedRectangle box, LineSegment segment,
							  zaldaNia.Algorithms.Geometry.YPoint anchor, int position)
		{
			switch (position)
			{
				case ((int) DiscreteEdgeLabelPositions.Center):
				case ((int) DiscreteEdgeLabelPositions.TargetCenter):
				{
					break;
				}
				default:
				{
					// SourceCenter joins the two center cases above and stays centered on the
					// anchor.
					if (position == ((int) DiscreteEdgeLabelPositions.SourceCenter))
					{
						break;
					}

					YVector normal = YVector.OrthoNormal(segment.ToYVector());
					if (positionRelativeToSegment)
					{
						// With segment-relative placement, tail positions take the opposite
						// normal, so head and tail always lie on opposite sides of the travel
						// direction.
						if ((position == ((int) DiscreteEdgeLabelPositions.Tail)) || (position == ((int) DiscreteEdgeLabelPositions.SourceTail)) || (position == ((int) DiscreteEdgeLabelPositions.TargetTail)))
						{
							normal = new YVector(- normal.X, - normal.Y);
						}
					}
					else
					{
						// Without segment-relative placement, the side is chosen in the plane. A
						// normal at or past the half turn is flipped for tail positions, and one
						// before it is flipped for head positions, so each kind always lands on
						// the same screen side.
						double angle = YVector.Angle(XAxis, normal);
						if ((angle >= System.Math.PI && (position == ((int) DiscreteEdgeLabelPositions.Tail) || position == ((int) DiscreteEdgeLabelPositions.TargetTail) || position == ((int) DiscreteEdgeLabelPositions.SourceTail))) || (angle < System.Math.PI && (position == ((int) DiscreteEdgeLabelPositions.Head) || position == ((int) DiscreteEdgeLabelPositions.SourceHead) || position == ((int) DiscreteEdgeLabelPositions.TargetHead))))
						{
							normal = new YVector(- normal.X, - normal.Y);
						}
					}
					// Pushing the box out by its width plus height plus the gap moves it clear of
					// the line whatever its rotation. The next steps then pull it back so that its
					// nearest corner is exactly labelDistance from the line.
					normal.Scale(labelDistance + box.Width + box.Height);
					zaldaNia.Algorithms.Geometry.YPoint p = YVector.Add(anchor, normal);
					box.SetCenter(p.X, p.Y);
					zaldaNia.Algorithms.Geometry.YPoint[] points = YOrientedRectangle.CalcPoints(box);
					// The smallest corner distance is measured to the infinite line through the
					// segment, not to the segment itself.
					double dist = double.MaxValue;
					for (int i = 0; i < points.Length; i++)
					{
						dist = System.Math.Min(dist, DistanceToLine(segment, points[i]));
					}
					// Moves back toward the line by the surplus. For example, with labelDistance 2
					// and the nearest corner 30 away, the box moves 28 back, leaving a 2 gap.
					YVector top = new YVector(-normal.X, -normal.Y);
					top.Norm();
					top.Scale(dist - labelDistance);
					p = YVector.Add(p, top);
					box.SetCenter(p.X, p.Y);
					return;
				}
			}
			box.SetCenter(anchor.X, anchor.Y);
		}

		private void PlaceNearTarget(YOrientedRectangle box, LineSegment segment, INodeLayout node, int position, bool onLongSegment)
		{
			PlaceNearNode(box, segment.SecondEndPoint, segment.FirstEndPoint, node, position, false, onLongSegment);
		}

		private void PlaceNearSource(YOrientedRectangle box, LineSegment segment, INodeLayout node, int position, bool onLongSegment)
		{
			PlaceNearNode(box, segment.FirstEndPoint, segment.SecondEndPoint, node, position, true, onLongSegment);
		}

    /// <summary>
    /// Calculates the position of the label in relation to a node.
    /// Determines the side of the node from the direction of the edge segment and
    /// tries an alternative side if the resulting distance to the node is unsuitable.
    /// </summary>
    private void PlaceNearNode(YOrientedRectangle box, zaldaNia.Algorithms.Geometry.YPoint nodePoint, zaldaNia.Algorithms.Geometry.YPoint otherPoint, INodeLayout node, int position, bool atSource, bool onLongSegment)
		{
			Rectangle rectangle = new Rectangle(node.X,node.Y,
			                                    node.Width,node.Height);
			LineSegment lineSegment = new LineSegment(nodePoint, otherPoint);
      sbyte sector = GetPrimarySector(lineSegment);
		  // p is kept so that the primary anchor can be restored if the alternative side turns out
		  // worse.
		  zaldaNia.Algorithms.Geometry.YPoint p = CalcNodeSideAnchor(sector, lineSegment, box, node, position, atSource, onLongSegment);
			box.Anchor = p;
			double nodeDistance = GeometryDistances.DistanceToOrientedRectangle(rectangle, box);
			Rectangle boundingBox = box.BoundingBox;
			bool retry;
			// A retry is considered only for a segment that is slanted in both axes, and only when
			// the gap to the node falls outside the 2.5 to 6.0 band. Axis-parallel segments always
			// keep the primary side.
			if (System.Math.Abs(nodePoint.X - otherPoint.X) > Epsilon && System.Math.Abs(nodePoint.Y - otherPoint.Y) > Epsilon && (nodeDistance < 2.5 || nodeDistance > 6.0))
			{
				// For a sector above or below the node, a retry happens only when the far end of
				// the segment lies horizontally beyond the node plus the gap plus half the label
				// width. Otherwise the label would still sit over the node.
				if ((sector == AboveNode || sector == BelowNode) && (otherPoint.X < rectangle.X - NodeGap - boundingBox.WidthValue * 0.5 || otherPoint.X > rectangle.X + rectangle.Width + NodeGap + boundingBox.WidthValue * 0.5))
				{
					retry = true;
				}
				else if (sector == LeftOfNode || sector == RightOfNode)
				{
					retry = otherPoint.Y < rectangle.Y - NodeGap - boundingBox.HeightValue * 0.5 || otherPoint.Y > rectangle.Y + rectangle.Height + NodeGap + boundingBox.HeightValue * 0.5;
				}
				else
				{
					retry = false;
				}
			}
			else
			{
				retry = false;
			}
			if (retry)
			{
				sbyte otherSector = GetAlternativeSector(lineSegment);
				zaldaNia.Algorithms.Geometry.YPoint p2 = CalcNodeSideAnchor(otherSector, lineSegment, box, node, position, atSource, onLongSegment);
				box.Anchor = p2;
				double otherDistance = GeometryDistances.DistanceToOrientedRectangle(rectangle, box);
				// The primary anchor is restored when the alternative comes closer than 2.5. It is
				// also restored when the alternative is farther than a primary that already keeps
				// at least 2.5.
				if (otherDistance < 2.5 || (otherDistance > nodeDistance && nodeDistance > 2.5))
				{
					box.Anchor = p;
				}
			}
		}

	/// <summary>
    /// Calculates the label's position when it is placed on the given side of a node
    /// and attached to a source or target position with respect to the node.
    /// </summary>
    /// <returns>
    /// the anchor of the label.
    /// </returns>
    private zaldaNia.Algorithms.Geometry.YPoint CalcNodeSideAnchor(sbyte sector, LineSegment segment, YOrientedRectangle box, INodeLayout node, int position, bool atSource, bool onLongSegment)
    {
        // The candidate is a copy; the caller's box is changed only through the anchor this method
        // returns.
        YOrientedRectangle candidate = new YOrientedRectangle(box);
        Point first = segment.FirstEndPoint;
        Point second = segment.SecondEndPoint;
        double angle = YVector.Angle(segment.ToYVector(), XAxis);
        YRectangle boundingBox = candidate.BoundingBox;
        if (sector == AboveNode)
        {
            bool toLeft;
            if (positionRelativeToSegment)
            {
                toLeft = (atSource && position == (int) DiscreteEdgeLabelPositions.SourceHead) || (!atSource && position == (int) DiscreteEdgeLabelPositions.TargetHead);
            }
            else
            {
                toLeft = ((position == (int) DiscreteEdgeLabelPositions.SourceHead || position == (int) DiscreteEdgeLabelPositions.TargetHead) && angle <= 1.5707963267948966) || ((position == (int) DiscreteEdgeLabelPositions.SourceTail || position == (int) DiscreteEdgeLabelPositions.TargetTail) && angle > 1.5707963267948966);
            }
            // The center is kept from rising above the segment's far end, so a short segment does
            // not push the label past its own end.
            double centerY = node.Y - NodeGap - boundingBox.Height * 0.5;
            if (centerY < second.Y)
            {
                centerY = second.Y;
            }
            // The box starts a full bounding-box width to the side of the segment. It is then slid
            // horizontally until its corner nearest the line touches the line, and finally shifted
            // by labelDistance.
            double centerX = toLeft ? (System.Math.Min(first.X,second.X) - boundingBox.WidthValue) : (System.Math.Max(first.X,second.X) + boundingBox.WidthValue);
            candidate.SetCenter(centerX,centerY);
            switch (position)
            {
                default:
                    {
                        YPoint reference = FindClosestPoint(YOrientedRectangle.CalcPoints(candidate), segment);
                        // The projection runs along the x axis only, so the box keeps the y chosen
                        // from the node side.
                        YPoint projected = ProjectOnSegmentLine(segment,reference,1.0,0.0);
                        candidate.MoveBy(projected.X - reference.X,0.0);
                        double offset = toLeft ? (-labelDistance) : labelDistance;
                        candidate.MoveBy(offset,0.0);
                        break;
                    }
                // Center positions are centered on the line itself and get no labelDistance
                // offset.
                case ((int) DiscreteEdgeLabelPositions.SourceCenter):
                case ((int) DiscreteEdgeLabelPositions.TargetCenter):
                    {
                        YPoint reference = candidate.Center;
                        YPoint projected = ProjectOnSegmentLine(segment,reference,1.0,0.0);
                        candidate.MoveBy(projected.X - reference.X,0.0);
                        break;
                    }
            }
        }
        else if (sector == BelowNode)
        {
            bool toLeft;
            if (positionRelativeToSegment)
            {
                toLeft = (atSource && position == (int) DiscreteEdgeLabelPositions.SourceTail) || (!atSource && position == (int) DiscreteEdgeLabelPositions.TargetTail);
            }
            else
            {
                toLeft = ((position == (int) DiscreteEdgeLabelPositions.SourceTail || position == (int) DiscreteEdgeLabelPositions.TargetTail) && angle > 4.71238898038469) || ((position == (int) DiscreteEdgeLabelPositions.SourceHead || position == (int) DiscreteEdgeLabelPositions.TargetHead) && angle <= 4.71238898038469);
            }
            // The center is limited to the far end's y, the mirror of the clamp used above the
            // node.
            double centerY = node.Y + node.Height + NodeGap + boundingBox.Height * 0.5;
            if (centerY > second.Y)
            {
                centerY = second.Y;
            }
            double centerX = toLeft ? (System.Math.Min(first.X,second.X) - boundingBox.WidthValue) : (System.Math.Max(first.X,second.X) + boundingBox.WidthValue);
            candidate.SetCenter(centerX,centerY);
            switch (position)
            {
                default:
                    {
                        YPoint reference = FindClosestPoint(YOrientedRectangle.CalcPoints(candidate), segment);
                        YPoint projected = ProjectOnSegmentLine(segment,reference,1.0,0.0);
                        candidate.MoveBy(projected.X - reference.X,0.0);
                        double offset = toLeft ? (-labelDistance) : labelDistance;
                        candidate.MoveBy(offset,0.0);
                        break;
                    }
                case ((int) DiscreteEdgeLabelPositions.SourceCenter):
                case ((int) DiscreteEdgeLabelPositions.TargetCenter):
                    {
                        YPoint reference = candidate.Center;
                        YPoint projected = ProjectOnSegmentLine(segment,reference,1.0,0.0);
                        candidate.MoveBy(projected.X - reference.X,0.0);
                        break;
                    }
            }
        }
        else if (sector == LeftOfNode)
        {
            bool below;
            if (positionRelativeToSegment)
            {
                below = (atSource && position == (int) DiscreteEdgeLabelPositions.SourceHead) || (!atSource && position == (int) DiscreteEdgeLabelPositions.TargetHead);
            }
            else
            {
                below = (position == (int) DiscreteEdgeLabelPositions.SourceTail || position == (int) DiscreteEdgeLabelPositions.TargetTail);
            }
            // The center is limited horizontally to the far end, as in the vertical cases.
            double centerX = node.X - NodeGap - boundingBox.Width * 0.5;
            if (centerX < second.X)
            {
                centerX = second.X;
            }
            double centerY = below ? (System.Math.Max(first.Y,second.Y) + boundingBox.HeightValue) : (System.Math.Min(first.Y,second.Y) - boundingBox.HeightValue);
            candidate.SetCenter(centerX,centerY);
            switch (position)
            {
                default:
                    {
                        YPoint reference = FindClosestPoint(YOrientedRectangle.CalcPoints(candidate), segment);
                        // The projection runs along the y axis only, so the box keeps the x chosen
                        // from the node side.
                        YPoint projected = ProjectOnSegmentLine(segment,reference,0.0,1.0);
                        candidate.MoveBy(0.0,projected.Y - reference.Y);
                        double offset = below ? labelDistance : (-labelDistance);
                        candidate.MoveBy(0.0,offset);
                        break;
                    }
                case ((int) DiscreteEdgeLabelPositions.SourceCenter):
                case ((int) DiscreteEdgeLabelPositions.TargetCenter):
                    {
                        YPoint reference = candidate.Center;
                        YPoint projected = ProjectOnSegmentLine(segment,reference,0.0,1.0);
                        candidate.MoveBy(0.0,projected.Y - reference.Y);
                        break;
                    }
            }
        }
        else if (sector == RightOfNode)
        {
            bool below;
            if (positionRelativeToSegment)
            {
                below = (atSource && position == (int) DiscreteEdgeLabelPositions.SourceTail) || (!atSource && position == (int) DiscreteEdgeLabelPositions.TargetTail);
            }
            else
            {
                below = (position == (int) DiscreteEdgeLabelPositions.SourceTail || position == (int) DiscreteEdgeLabelPositions.TargetTail);
            }
            double centerX = node.X + node.Width + NodeGap + boundingBox.Width * 0.5;
            if (centerX > second.X)
            {
                centerX = second.X;
            }
            double centerY = below ? (System.Math.Max(first.Y,second.Y) + boundingBox.HeightValue) : (System.Math.Min(first.Y,second.Y) - boundingBox.HeightValue);
            candidate.SetCenter(centerX,centerY);
            switch (position)
            {
                default:
                    {
                        YPoint reference = FindClosestPoint(YOrientedRectangle.CalcPoints(candidate), segment);
                        YPoint projected = ProjectOnSegmentLine(segment,reference,0.0,1.0);
                        candidate.MoveBy(0.0,projected.Y - reference.Y);
                        double offset = below ? labelDistance : (-labelDistance);
                        candidate.MoveBy(0.0,offset);
                        break;
                    }
                case ((int) DiscreteEdgeLabelPositions.SourceCenter):
                case ((int) DiscreteEdgeLabelPositions.TargetCenter):
                    {
                        YPoint reference = candidate.Center;
                        YPoint projected = ProjectOnSegmentLine(segment,reference,0.0,1.0);
                        candidate.MoveBy(0.0,projected.Y - reference.Y);
                        break;
                    }
            }
        }
        // On the path's middle segment, a box that ends up nearer the far end than the node end is
        // placed again beside the segment's midpoint instead. The position is mapped to Head, Tail
        // or Center.
        if (onLongSegment && Point.Distance(candidate.Center,first) > Point.Distance(candidate.Center,second))
        {
            int value = (int) DiscreteEdgeLabelPositions.Center;
            // This relies on the ordering of the enum values. Everything up to TargetHead maps to
            // Head, up to TargetTail to Tail, and the rest to Center.
            if (position <= (int) DiscreteEdgeLabelPositions.TargetHead)
            {
                value = (int) DiscreteEdgeLabelPositions.Head;
            }
            else if (position <= (int) DiscreteEdgeLabelPositions.TargetTail)
            {
                value = (int) DiscreteEdgeLabelPositions.Tail;
            }
            YPoint middle = new zaldaNia.Algorithms.Geometry.YPoint((first.X + second.X) / 2.0, (first.Y + second.Y) / 2.0);
            PlaceOrthogonalToSegment(candidate, segment, middle, value);
        }
        return candidate.Anchor;
    }

		private static zaldaNia.Algorithms.Geometry.YPoint FindClosestPoint(zaldaNia.Algorithms.Geometry.YPoint[] points,
																   LineSegment segment)
		{
			// Returns null when the array is empty. Otherwise the first point with the strictly
			// smallest distance wins ties.
			double minDistance = double.MaxValue;
			zaldaNia.Algorithms.Geometry.YPoint p = null;
			for (int i = 0; i < points.Length; i++)
			{
				double pointDistance = DistanceToLine(segment, points[i]);
				if (pointDistance < minDistance)
				{
					p = points[i];
					minDistance = pointDistance;
				}
			}
			return p;
		}

		/// <summary>
		/// Determines the distance between the line through a line segment and a point.
		/// </summary>
		/// <param name="segment">A line segment.</param>
		/// <param name="point">The other point</param>
		/// <returns>The distance between the line through the segment and the point</returns>
		private static double DistanceToLine(LineSegment segment, Point point)
		{
			zaldaNia.Algorithms.Geometry.YPoint first = segment.FirstEndPoint;
			zaldaNia.Algorithms.Geometry.YPoint second = segment.SecondEndPoint;
			double dx1 = second.X - first.X;
			double dy1 = second.Y - first.Y;

			double dx2 = point.X - first.X;
			double dy2 = point.Y - first.Y;

			double dot = dx2*dx1 + dy2*dy1;
			// The squared length of the projection is subtracted from the squared distance to the
			// first end point. A zero-length segment divides by zero here.
			double temp1 = dot*dot/(dx1*dx1 + dy1*dy1);

			double temp2 = dx2*dx2 + dy2*dy2 - temp1;

			// Rounding can make the difference slightly negative. Clamping avoids NaN from the
			// square root.
			if (temp2 < 0)
			{
				temp2 = 0;
			}
			return System.Math.Sqrt(temp2);
		}

		private static zaldaNia.Algorithms.Geometry.YPoint ProjectOnSegmentLine(LineSegment segment, zaldaNia.Algorithms.Geometry.YPoint point, double dx, double dy)
		{
			zaldaNia.Algorithms.Geometry.YPoint second = segment.SecondEndPoint;
			zaldaNia.Algorithms.Geometry.YPoint first = segment.FirstEndPoint;
			double x = point.X;
			double y = point.Y;
			// The line through the point along (dx, dy) is intersected with the segment's line. A
			// direction parallel to the segment yields no proper intersection.
			return Geom.CalcIntersection(second.X, second.Y, first.X, first.Y, x, y, x + dx, y + dy);
		}

		/// <summary>
		/// The reference direction for all angle measurements in this class.
		/// </summary>
		private static readonly YVector XAxis = new YVector(1d, 0d);
	}
}
