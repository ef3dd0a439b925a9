/*
 * Produces the candidate placements from which an edge label's position is chosen, returned as a
 * YList of EdgeLabelCandidate objects. CollectLabelCandidates is the entry point. It either keeps
 * the current placement or asks createCandidates for candidates. createCandidates defers to the
 * label model's own GetLabelCandidates when CanPlaceFreely finds the model cannot reproduce
 * arbitrary probe positions, and otherwise builds candidates geometrically in getLabelCandidates.
 * That geometric path reads the label's PreferredPlacementDescriptor, turns each path segment into
 * PlacementPosition slots (side, distance, sampling weight and offset), orients the label box for
 * each slot, slides it along the segment at interpolated points and keeps the samples allowed by
 * the descriptor's source, target, port or center flags. The static probe layouts and the two
 * DiscreteEdgeLabelLayoutModel instances are shared by all calls, and the discrete models are
 * reconfigured before each use.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using Edge = zaldaNia.Algorithms.Edge;

#pragma warning disable 1591
// ReSharper disable InconsistentNaming
internal class EdgeLabelCandidateFactory
{
	#region Inner Types
	
	/// <summary>
	/// One slot where a label may sit relative to a segment. Side is LEFT, CENTER or RIGHT. For
	/// side slots, IsFlipped decides whether the slot counts as the right side of the flow when
	/// getDiscreteOrientedBoxes picks orientations. Weight, Step and Distance are filled in later
	/// by getDiscreteParameters.
	/// </summary>
	class PlacementPosition
	{
		internal sbyte Side;
		internal bool IsFlipped;
		/// <summary>
		/// Weight multiplies the label extent in computeInterpolationFactors, so a weight of 2
		/// roughly halves the number of sample points along a segment.
		/// </summary>
		internal double Weight;
		/// <summary>
		/// Step is 0 or 1; a value of 1 shifts the sample factors so that none of them falls on a
		/// segment end.
		/// </summary>
		internal int Step;
		/// <summary>
		/// Distance is the gap setFirstPosition keeps between the label and the segment line, and
		/// the value ComputeCustomProfitValue compares with the preferred distance.
		/// </summary>
		internal int Distance;

		internal PlacementPosition ( sbyte side, bool isFlipped )
		{
			Side = side;
			IsFlipped = isFlipped;
		}
	}

	#endregion

    /// <summary>
    /// Tolerance for treating a segment as horizontal and for matching distances in
    /// ComputeCustomProfitValue.
    /// </summary>
    private const double EPSILON = 0.001;

    /// <summary>
    /// Gap used for the side slots not at distance 0 when the descriptor's DistanceToEdge is zero
    /// or negative.
    /// </summary>
    private const int DEFAULT_DISTANCE = 40;

    /// <summary>
    /// Up vector used as the reference for absolute angles, for zero-length segments and for the
    /// fallback orientation.
    /// </summary>
    private static readonly YVector DEFAULT_DIRECTION = new YVector(0, -1);

    /// <summary>
    /// Anchor for freshly built boxes; setFirstPosition moves each box off it before the box
    /// becomes a candidate.
    /// </summary>
    private static readonly YPoint FIRST_POINT = new YPoint(0, 0);

    // private constructor as this class should not be instantiated
    private EdgeLabelCandidateFactory()
	{
	
	}

    /// <summary>
    /// Field initializers run before the static constructor body, so probeEdgeLayout already exists
    /// here. This gives the probe edge a straight vertical path of length 200, from the centre of
    /// probeSourceLayout to the centre of probeTargetLayout.
    /// </summary>
    static EdgeLabelCandidateFactory()
    {
        probeEdgeLayout.SourcePoint = new YPoint(0, 0);
        probeEdgeLayout.TargetPoint = new YPoint(0, 200);
    }

	/// <summary>
	/// Four small probe labels at different offsets along and beside the probe edge, some of them
	/// far from it. A model that can return each of them to roughly where it was is treated as able
	/// to place labels anywhere.
	/// </summary>
	static readonly YOrientedRectangle[] probeBoxes = new[] 
                                                                 {
                                                                     new YOrientedRectangle ( - 300.0, 50.0, 5.0, 5.0, 0.0, - 1.0),
                                                                     new YOrientedRectangle ( 0.0, 80.0, 5.0, 5.0, 0.0, - 1.0),
                                                                     new YOrientedRectangle ( - 150.0, 110.0, 5.0, 5.0, 0.0, - 1.0),
                                                                     new YOrientedRectangle ( 400.0, 150.0, 5.0, 5.0, 0.0, - 1.0)
                                                                 };

    /// <summary>
    /// Round-trips each probe box through the model, turning the box into a parameter and the
    /// parameter back into a box. It returns false as soon as a result misses its probe, or when
    /// the model throws NotSupportedException. FreeEdgeLabelLayoutModel is accepted without
    /// probing. A true result makes createCandidates generate positions geometrically instead of
    /// asking the model.
    /// </summary>
    private static bool CanPlaceFreely(IEdgeLabelLayoutModel model)
	{
		if (model is FreeEdgeLabelLayoutModel) return true;
		object overlapFree=null;
		YOrientedRectangle orientedBoundingBox=null;
		try
		{
			for (int i=0;i<probeBoxes.Length;i++)
			{
				 overlapFree = model.CreateModelParameter(probeBoxes[i], probeEdgeLayout, probeSourceLayout, probeTargetLayout);
				 orientedBoundingBox = model.GetLabelPlacement(probeBoxes[i].Size, probeEdgeLayout, probeSourceLayout, probeTargetLayout, overlapFree);
				// Overlap of the axis-aligned bounding boxes is enough; the probe position does
				// not have to be reproduced exactly.
				if (!YRectangle.Intersects(probeBoxes[i].BoundingBox, orientedBoundingBox.BoundingBox))
					return false;
			}
		}
		catch(NotSupportedException)
		{
			return false;
		}
		return true;
	}

    ///<summary>
    /// Factory method to resolve the potential conflict between the label's own model and the given candidate <see cref="IEdgeLabelLayoutModel"/>.
    ///</summary>
    internal static YList CollectLabelCandidates ( LayoutGraph layoutGraph, Edge edge, IEdgeLabelLayout iedgeLabelLayout, IEdgeLabelLayoutModel candidateModel, bool covering, bool orthogonal, bool autoFlipping, IEdgeMap edgeToCollectiveNodeLayoutMap )
	{
		
		// There are three cases. With covering, the label keeps only its current placement. With a
		// different candidate model, candidates are made in that model and then snapped back into
		// the label's own model. Otherwise the label's own model supplies them, or geometry does
		// when that model is null or free.
		YList list = new YList();
		
		IEdgeLayout iedgeLayout = layoutGraph.GetEdgeLayout ( edge );
		INodeLayout sourceNodeLayout = layoutGraph.GetNodeLayout ( edge.Source );
		INodeLayout targetNodeLayout = layoutGraph.GetNodeLayout ( edge.Target );

		IEdgeLabelLayoutModel originalLabelModel = iedgeLabelLayout.LabelModel;

		// A missing parameter falls back to the model's default; with no model, the stored
		// parameter is kept as is, possibly null.
		object originalParameter = ( iedgeLabelLayout.ModelParameter == null && originalLabelModel != null )
                                   ? originalLabelModel.DefaultParameter
                                   : iedgeLabelLayout.ModelParameter;
	
		// Without a model the stored box is used directly; with one, the box is recomputed from
		// the parameter and current size, so it matches what the model produces.
		YOrientedRectangle originalBox = originalLabelModel == null
                                         ? iedgeLabelLayout.OrientedBox
                                         : originalLabelModel.GetLabelPlacement ( iedgeLabelLayout.OrientedBox.Size, iedgeLayout, sourceNodeLayout, targetNodeLayout, originalParameter);
	
		if (covering)
		{
			// The fourth argument becomes the candidate's Internal flag, which CopyCandidate
			// carries over; here it is true.
			list.Add(new EdgeLabelCandidate(originalBox, originalParameter, iedgeLabelLayout, true));
		}
		else if (candidateModel != null && candidateModel !=originalLabelModel)
		{
			// The current placement is expressed in the candidate model, and a temporary layout
			// using that model stands in for the label, keeping its box and preferred placement
			// descriptor.
			object candidateParameter = candidateModel.CreateModelParameter(originalBox, iedgeLayout, sourceNodeLayout, targetNodeLayout);
			IEdgeLabelLayout candidateLayout = CreateLabelLayout(iedgeLabelLayout.OrientedBox, candidateModel,candidateParameter, iedgeLabelLayout.PreferredPlacementDescriptor);
			ICursor c = createCandidates(layoutGraph,edge,candidateLayout,candidateModel,orthogonal, autoFlipping, edgeToCollectiveNodeLayoutMap).Cursor();
			while(c.Ok)
			{
				EdgeLabelCandidate p = (EdgeLabelCandidate)c.Current;
				// Each candidate is converted back, so the list holds only boxes and parameters of
				// the label's own model, or raw boxes with null parameters when it has none.
				list.Add(CopyCandidate(p, iedgeLabelLayout, originalLabelModel, iedgeLayout, sourceNodeLayout, targetNodeLayout));
				c.Next();
			}
		}
		else
		{
		// The candidate model is either the same as the label's or absent, so the label's own
		// layout and model are used directly.
		list.AddAll(createCandidates(layoutGraph,edge,iedgeLabelLayout,originalLabelModel,orthogonal, autoFlipping, edgeToCollectiveNodeLayoutMap));
		}
		return list;
	}


    /// <summary>
    /// Snaps a candidate into labelModel by creating a parameter from its box and asking the model
    /// where that parameter places the label, so the returned box can differ from candidate.Box.
    /// With no model the box is kept and the parameter is null.
    /// </summary>
    private static EdgeLabelCandidate CopyCandidate(EdgeLabelCandidate candidate, IEdgeLabelLayout labelLayout, IEdgeLabelLayoutModel labelModel, IEdgeLayout edgeLayout, INodeLayout sourceLayout, INodeLayout targetLayout)
	{
		if (labelModel == null)
		{
			return new EdgeLabelCandidate(candidate.Box, null, labelLayout, candidate.Internal);
		}
		object overlapFree = labelModel.CreateModelParameter (candidate.Box, edgeLayout, sourceLayout, targetLayout);
		YOrientedRectangle orientedBoundingBox = labelModel.GetLabelPlacement (candidate.Box.Size, edgeLayout, sourceLayout, targetLayout, overlapFree);
		return new EdgeLabelCandidate(orientedBoundingBox, overlapFree, labelLayout, candidate.Internal);
	}

	/// <summary>
	/// Builds a detached EdgeLabelLayout so that createCandidates can run against a model other
	/// than the label's own; the box and descriptor come from the real label.
	/// </summary>
	private static IEdgeLabelLayout CreateLabelLayout(YOrientedRectangle box, IEdgeLabelLayoutModel model, object parameter, PreferredPlacementDescriptor descriptor)
	{
		EdgeLabelLayout edgeLabelLayout = new EdgeLabelLayout ( );
		edgeLabelLayout.SetLabelModel(model);
		edgeLabelLayout.ModelParameter = parameter;
		edgeLabelLayout.SetPreferredPlacementDescriptor(descriptor);
		edgeLabelLayout.OrientedBox = box;
		return edgeLabelLayout;
	}

    /// <summary>
    /// Candidates are model-driven when a non-free model exists, and geometry-driven when there is
    /// no model or the model passes CanPlaceFreely. The probe runs again on every call.
    /// </summary>
    private static YList createCandidates(LayoutGraph layoutGraph, Edge edge, IEdgeLabelLayout labelLayout, IEdgeLabelLayoutModel labelModel, bool orthogonal, bool autoFlipping, IEdgeMap edgeMap)
	{
		IEdgeLayout iedgeLayout = layoutGraph.GetEdgeLayout (edge);
		INodeLayout sourceNodeLayout = layoutGraph.GetNodeLayout ( edge.Source);
		INodeLayout  targetNodeLayout = layoutGraph.GetNodeLayout ( edge.Target );

		if (labelModel !=null && !CanPlaceFreely(labelModel))
			return labelModel.GetLabelCandidates(labelLayout, iedgeLayout, sourceNodeLayout, targetNodeLayout);
		return getLabelCandidates(layoutGraph, edge, labelLayout, orthogonal, autoFlipping, edgeMap);
	}

	/// <summary>
	/// Probe nodes are 10 by 10 boxes centred on (0,0) and (0,200), the ends of the probe edge path
	/// set in the static constructor.
	/// </summary>
	static readonly INodeLayout probeSourceLayout = new NodeLayout ( - 5.0, - 5.0, 10.0, 10.0 );
	static readonly INodeLayout probeTargetLayout = new NodeLayout ( - 5.0, 195.0, 10.0, 10.0 );
	static readonly IEdgeLayout probeEdgeLayout = new EdgeLayout ( );

	/// <summary>
	/// Index 0 serves the source end and index 1 the target end. Both instances are shared, so
	/// callers set Distance, AutoRotation and Angle before each use; otherwise the values from the
	/// previous use remain.
	/// </summary>
	private static DiscreteEdgeLabelLayoutModel getDiscreteEdgeLabelLayoutModel(bool atSource)
	{
        return discreteModels [atSource ? 0 : 1];
	}

	/// <summary>
	/// The first model is restricted to the three Source position flags and the second to the three
	/// Target flags.
	/// </summary>
	private static readonly DiscreteEdgeLabelLayoutModel[] discreteModels = new [] 
                                                                                            {
                                                                                                new DiscreteEdgeLabelLayoutModel(DiscreteEdgeLabelPositions.SourceHead | DiscreteEdgeLabelPositions.SourceTail | DiscreteEdgeLabelPositions.SourceCenter),
                                                                                                new DiscreteEdgeLabelLayoutModel(DiscreteEdgeLabelPositions.TargetHead | DiscreteEdgeLabelPositions.TargetTail | DiscreteEdgeLabelPositions.TargetCenter)
                                                                                            };

    /// <summary>
    /// True when one end node's bounding box fully contains the other's; getLabelCandidates then
    /// takes the stored path instead of clipping it on the node bounds.
    /// </summary>
    private static bool RectangleContainsOther (Edge edge, LayoutGraph layoutGraph)
	{
		YRectangle sourceBox = layoutGraph.GetBoundingBox(edge.Source);
		YRectangle targetBox = layoutGraph.GetBoundingBox(edge.Target);
		return sourceBox.Contains(targetBox) || targetBox.Contains(sourceBox);
	}

	private const sbyte POSITION_START = 0;
	private const sbyte POSITION_END = 1;
	/// <summary>
	/// LEFT, CENTER and RIGHT are the values stored in PlacementPosition.Side.
	/// </summary>
	private const sbyte LEFT = 0;
	private const sbyte CENTER = 1;
	private const sbyte RIGHT = 2;

    /// <summary>
    /// Builds candidates from the path geometry. It first makes candidates at the source end of the
    /// first segment, then at the target end of the last segment, both snapped through a shared
    /// discrete model, and then samples along every segment. Each candidate gets a parameter of the
    /// label's own model when it has one, and a CustomProfit of 1 or 0.
    /// </summary>
    private static YList getLabelCandidates(LayoutGraph layoutGraph, Edge edge, IEdgeLabelLayout labelLayout, bool orthogonal, bool autoFlipping, IEdgeMap edgeMap)
	{
		// Halo boxes of both end nodes; along-path samples are measured against them when the
		// descriptor asks for source or target placement.
		YRectangle sourceHalo = NodeHalo.GetHaloBox(layoutGraph, edge.Source);
		YRectangle targetHalo = NodeHalo.GetHaloBox(layoutGraph, edge.Target);

		INodeLayout source = layoutGraph.GetNodeLayout(edge.Source);
		INodeLayout target = layoutGraph.GetNodeLayout(edge.Target);
		IEdgeLayout edgeLayout = layoutGraph.GetEdgeLayout(edge);
		// The path is clipped on the node bounds unless one node contains the other, in which case
		// the full stored path is used.
		YPointPath path = !RectangleContainsOther(edge, layoutGraph) ? LayoutGraphUtilities.ClipEdgePathOnBounds(edgeLayout, source, target, 0) : layoutGraph.GetPath(edge);
		YList list = new YList();
		
		// Length counts points, so segment i runs from point i to point i+1 and the last segment
		// index is Length-2. An empty path yields no candidates.
		if (path.Length() == 0) return list;

		YOrientedRectangle originalBox = labelLayout.OrientedBox;
		// A label with zero width or height gets exactly one candidate: the placement its own
		// model gives for its current parameter.
		if (originalBox.Width == 0 || originalBox.Height == 0)
		{
			YDimension size = labelLayout.OrientedBox.Size;
			object parameter = labelLayout.ModelParameter;
			YOrientedRectangle orientedRectangle = labelLayout.LabelModel.GetLabelPlacement(size, edgeLayout, source,target, parameter);
			list.Add(new EdgeLabelCandidate(orientedRectangle, parameter, labelLayout, false));
			return list;
		}

		PreferredPlacementDescriptor descriptor = labelLayout.PreferredPlacementDescriptor;
		// Upper bound on samples per segment, see ComputeAmountOfCandidatesPerRater.
		int candidatesPerRater = ComputeAmountOfCandidatesPerRater(layoutGraph, path);
		LineSegment firstSegment = path.GetLineSegment(0);
		if (firstSegment.Length() > 0)
		{
			// End candidates are made only when the descriptor asks for the source node or the
			// source port.
			if (descriptor.IsAtSource || descriptor.IsAtSourcePort)
			{
				PlacementPosition[] positions = getDiscreteParameters(descriptor, firstSegment, orthogonal);
				foreach (PlacementPosition position in positions)
				{
					DiscreteEdgeLabelLayoutModel discreteEdgeLabelLayoutModel = getDiscreteEdgeLabelLayoutModel(true);
					discreteEdgeLabelLayoutModel.Distance = position.Distance;
					discreteEdgeLabelLayoutModel.AutoRotation = false;
					foreach (YOrientedRectangle orientedBox in getDiscreteOrientedBoxes(labelLayout, firstSegment, position))
					{
						// Places the box at the first endpoint of the first segment, beside the
						// segment or centred on it, according to the slot's side and distance.
						setFirstPosition(orientedBox, firstSegment, firstSegment.FirstEndPoint, position);
						if (autoFlipping) LayoutGraphUtilities.AutoFlipBox(orientedBox);

                        // Passes the final box orientation to the model as 2π minus the box angle;
                        // for example, π/2 becomes 3π/2.
                        double angle = 2 * Math.PI - orientedBox.Angle;
						discreteEdgeLabelLayoutModel.Angle = angle;
						// The round trip through the discrete model snaps the box. The label's own
						// model then gets a parameter for the snapped box, or the parameter is
						// null when the label has no model.
						object overlapFree = discreteEdgeLabelLayoutModel.CreateModelParameter (orientedBox, edgeLayout, source, target);
						YOrientedRectangle orientedBoundingBox = discreteEdgeLabelLayoutModel.GetLabelPlacement (orientedBox.Size, edgeLayout, source,target, overlapFree);
						object originalParameter = labelLayout.LabelModel?.CreateModelParameter(orientedBoundingBox, edgeLayout, source, target);
						// IsOnEdge becomes the candidate's Internal flag.
						EdgeLabelCandidate candidate = new EdgeLabelCandidate(orientedBoundingBox, originalParameter, labelLayout,descriptor.IsOnEdge);
						list.Add(candidate);
						candidate.CustomProfit =ComputeCustomProfitValue(descriptor, position);
					}
				}
			}
		}

		// Mirrors the source block, using the last segment anchored at its second endpoint and the
		// target-side discrete model.
		LineSegment lastSegment = path.GetLineSegment(path.Length()-2);
		if (lastSegment.Length() > 0)
		{
			if (descriptor.IsAtTarget || descriptor.IsAtTargetPort)
			{
				PlacementPosition[] positions = getDiscreteParameters(descriptor, lastSegment, orthogonal);
				foreach (PlacementPosition position in positions)
				{
					DiscreteEdgeLabelLayoutModel discreteEdgeLabelLayoutModel = getDiscreteEdgeLabelLayoutModel(false);
					discreteEdgeLabelLayoutModel.Distance  = position.Distance;
					discreteEdgeLabelLayoutModel.AutoRotation = false;
					foreach (YOrientedRectangle orientedBox in getDiscreteOrientedBoxes(labelLayout, lastSegment, position))
					{
						setFirstPosition(orientedBox, lastSegment, lastSegment.SecondEndPoint, position);
						if (autoFlipping) LayoutGraphUtilities.AutoFlipBox(orientedBox);

                        var angle = 2 * Math.PI - orientedBox.Angle;
						discreteEdgeLabelLayoutModel.Angle = angle;
						object overlapFree = discreteEdgeLabelLayoutModel.CreateModelParameter (orientedBox, edgeLayout, source, target);
						YOrientedRectangle orientedBoundingBox = discreteEdgeLabelLayoutModel.GetLabelPlacement (orientedBox.Size, edgeLayout, source,target, overlapFree);
						object originalParameter = labelLayout.LabelModel?.CreateModelParameter(orientedBoundingBox, edgeLayout, source, target);
						EdgeLabelCandidate candidate = new EdgeLabelCandidate(orientedBoundingBox, originalParameter, labelLayout, descriptor.IsOnEdge);
						list.Add(candidate);
						candidate.CustomProfit =ComputeCustomProfitValue(descriptor, position);
					}
				}
			}
		}

		// The first and last path points stand for the source and target ports in the distance
		// tests below.
		YPoint sourcePatchPoint = path.First;
		YPoint targetPatchPoint = path.Last;

		// Sampling covers every segment with positive length and is independent of the end blocks
		// above, so one slot can yield candidates both there and here.
		for (int i = 0, n = path.Length()-1; i < n; i++)
		{
			LineSegment lineSegment = path.GetLineSegment(i);
			if (lineSegment.Length() > 0)
			{
				PlacementPosition[] positions = getDiscreteParameters(descriptor, lineSegment, orthogonal);
				foreach (PlacementPosition position in positions)
				{
					foreach (YOrientedRectangle orientedBox in getDiscreteOrientedBoxes(labelLayout, lineSegment, position))
					{
						// Factors run from 0 to 1; each one gives an anchor point at the first
						// endpoint plus factor times the segment vector.
						double[] interpolationFactors = computeInterpolationFactors (orientedBox,lineSegment, position, candidatesPerRater);
						foreach(double factor in interpolationFactors)
						{
							// Each factor works on a copy, because setFirstPosition and
							// AutoFlipBox change the box in place and the template is reused for
							// the next factor.
							YOrientedRectangle currentOrientedBox =new YOrientedRectangle(orientedBox);
							YVector vector = lineSegment.ToYVector();
							vector.Scale(factor);
							YPoint origin = YVector.Add(lineSegment.FirstEndPoint,vector);
							setFirstPosition(currentOrientedBox, lineSegment, origin, position);
							if (autoFlipping) LayoutGraphUtilities.AutoFlipBox(currentOrientedBox);
							bool atNodePortOrCenter = false;
							// A descriptor asking for center placement keeps every sample.
							// Otherwise d2 becomes the smallest distance to any requested node
							// halo or port point, and the sample is kept only if d2 is below the
							// placement distance from CandidateProfitModel. With none of those
							// flags set, d2 stays at double.MaxValue.
							if (descriptor.IsAtCenter)
							{
								atNodePortOrCenter = true;
							}
							else
							{
								double d2 = double.MaxValue;
								if (descriptor.IsAtSource)
								{
									d2 = Math.Min(d2, computeDistance(sourceHalo, currentOrientedBox));
								}
								if (descriptor.IsAtTarget)
								{
									d2 = Math.Min(d2, computeDistance(targetHalo, currentOrientedBox));
								}
								if (descriptor.IsAtSourcePort)
								{
									d2 = Math.Min(d2, OrientedRectangleDistances.OrientedRectanglePointDistance(currentOrientedBox, sourcePatchPoint));
								}
								if (descriptor.IsAtTargetPort)
								{
									d2 = Math.Min(d2, OrientedRectangleDistances.OrientedRectanglePointDistance(currentOrientedBox, targetPatchPoint));
								}
								atNodePortOrCenter = d2 < CandidateProfitModel.GetPlacementDistance(layoutGraph,edge,descriptor,edgeMap);
							}

							if (atNodePortOrCenter)
							{
								object obj2 = labelLayout.LabelModel?.CreateModelParameter(currentOrientedBox, edgeLayout, source, target);
								EdgeLabelCandidate candidate = new EdgeLabelCandidate(currentOrientedBox, obj2, labelLayout, descriptor.IsOnEdge);
								candidate.CustomProfit = ComputeCustomProfitValue(descriptor, position);
								list.Add(candidate);
							}
						}
					}
				}
			}
		}

		return list;
	}


    /**
     * determines how many candidates per creator should be created with respect to the complexity of the <see cref="YPointPath"/>
     */
	private static int ComputeAmountOfCandidatesPerRater(LayoutGraph layoutGraph, YPointPath path)
	{
		// One budget is split over the path.Length()-1 segments: 30 normally, 15 above 100 edges
		// and 10 above 500 edges. The result is floored and then raised to at least 5. Example: a
		// path of 4 points has 3 segments, giving 10, or 5 above 100 edges; above 500 edges,
		// floor(10/3)=3 is raised to 5.
		int num = LangSupport.TruncateToInt(Math.Floor(30.0 / (path.Length()-1)));
		if (layoutGraph.EdgeCount > 500)
		{
			num = LangSupport.TruncateToInt(Math.Floor(10.0 / (path.Length()-1)));
		}
		else if (layoutGraph.EdgeCount > 100)
		{
			num = LangSupport.TruncateToInt(Math.Floor(15.0 / (path.Length() - 1)));
		}
		
			num = Math.Max(num, 5);
		return num;
	}


    /// <summary>
    /// Builds the slots for one segment, then fills in Weight, Step and Distance. Each fill depends
    /// only on the array length, plus the descriptor for distances, so the order of the three calls
    /// does not change the result.
    /// </summary>
    private static PlacementPosition[] getDiscreteParameters(PreferredPlacementDescriptor descriptor, LineSegment lineSegment,
                                                     bool orthogonal)
    {
        PlacementPosition[] discreteParameters = getDiscreteParameters0(descriptor, lineSegment, orthogonal);
        adjustMaximumOvals(discreteParameters);
        adjustUnalignedWeights(discreteParameters);
        adjustDistances(discreteParameters, descriptor);
        return discreteParameters;
    }

	private static PlacementPosition[] getDiscreteParameters0(PreferredPlacementDescriptor descriptor,LineSegment lineSegment, bool orthogonal)
	{
		// flag and flag2 test for negative and positive DeltaX exactly at zero. flag3 and flag4
		// test DeltaY with a tolerance of 0.001, and flag5 means the segment is horizontal within
		// that tolerance.
		bool flag = lineSegment.DeltaX < 0.0;
		bool flag2 = lineSegment.DeltaX > 0.0;
		bool flag3 = lineSegment.DeltaY < -0.001;
		bool flag4 = lineSegment.DeltaY > EPSILON;
		bool flag5 = !flag3 && !flag4;
		bool isLeftOfEdge = descriptor.IsLeftOfEdge;
		bool isRightOfEdge = descriptor.IsRightOfEdge;
		bool isOnEdge = descriptor.IsOnEdge;
		bool isSideRelativeToEdgeFlow = descriptor.IsSideRelativeToEdgeFlow;
		bool isSideAbsoluteWithLeftInNorth = descriptor.IsSideAbsoluteWithLeftInNorth;
		bool isSideAbsoluteWithRightInNorth = descriptor.IsSideAbsoluteWithRightInNorth;

		// With orthogonal set, exactly one of the two conditions holds: upwardCondition when
		// DeltaY < -0.001, and downwardCondition otherwise. Without it, a side relative to edge
		// flow always makes upwardCondition true, and absolute sides choose by segment direction.
		bool downwardCondition = (orthogonal && (flag4 || flag5))
			|| (!orthogonal
				&& ((flag4 && (isSideAbsoluteWithLeftInNorth || isSideAbsoluteWithRightInNorth))
					|| (flag2 && flag5 && isSideAbsoluteWithRightInNorth)
					|| (flag && flag5 && isSideAbsoluteWithLeftInNorth)));

		bool upwardCondition = (orthogonal && flag3)
			|| (!orthogonal
				&& (isSideRelativeToEdgeFlow
					|| (flag3 && (isSideAbsoluteWithLeftInNorth || isSideAbsoluteWithRightInNorth))
					|| (flag2 && flag5 && isSideAbsoluteWithLeftInNorth)
					|| (flag && flag5 && isSideAbsoluteWithRightInNorth)));
		
		// There is room for at most five slots: one on the edge plus two pairs. Each side adds a
		// pair of identical slots, which adjustDistances later tells apart by Distance.
		PlacementPosition[] _bla = new PlacementPosition[5];
		int _blaZaehler = 0;

		if (isOnEdge)
		{
			_bla[_blaZaehler++] = new PlacementPosition(CENTER, false);
		}

		// The descriptor's right side maps to flipped LEFT slots on downward segments and to RIGHT
		// slots on upward ones. Its left side maps to LEFT on upward segments and to flipped RIGHT
		// on downward ones. Within each if/else pair, the first matching branch wins.
		if (isRightOfEdge && downwardCondition)
		{
			_bla[_blaZaehler++] = new PlacementPosition(LEFT, true);
			_bla[_blaZaehler++] = new PlacementPosition(LEFT, true);
		}
		else if (isLeftOfEdge && upwardCondition)
		{
			_bla[_blaZaehler++] = new PlacementPosition(LEFT, false);
			_bla[_blaZaehler++] = new PlacementPosition(LEFT, false);
		}

		if (isRightOfEdge && upwardCondition)
		{
			_bla[_blaZaehler++] = new PlacementPosition(RIGHT, false);
			_bla[_blaZaehler++] = new PlacementPosition(RIGHT, false);
		}
		else if (isLeftOfEdge && downwardCondition)
		{
			_bla[_blaZaehler++] = new PlacementPosition(RIGHT, true);
			_bla[_blaZaehler++] = new PlacementPosition(RIGHT, true);
		}
		
		// When no slot was selected, all five are used: center plus one pair per side.
		if (_blaZaehler == 0)
		{
			_bla[_blaZaehler++] = new PlacementPosition(CENTER, false);
			_bla[_blaZaehler++] = new PlacementPosition(LEFT, false);
			_bla[_blaZaehler++] = new PlacementPosition(LEFT, false);
			_bla[_blaZaehler++] = new PlacementPosition(RIGHT, false);
			_bla[_blaZaehler++] = new PlacementPosition(RIGHT, false);
		}
		else if (_blaZaehler < 5)
		{
			// Trims the array so its length equals the slot count, which the adjust methods rely
			// on.
			PlacementPosition[] __bla = new PlacementPosition[_blaZaehler];
			for (int i = 0; i < _blaZaehler; i++)
			{
				__bla[i] = _bla[i];
			}
			_bla = __bla;
		}
		return _bla;
	}

    private static void adjustDistances(PlacementPosition[] positions, PreferredPlacementDescriptor descriptor)
	{
		// The preferred distance is rounded up to an int, or set to DEFAULT_DISTANCE when zero or
		// negative; for example, 12.3 becomes 13. In each layout, the center slot and the first
		// slot of each pair get 0, and the second slot of each pair gets this value.
		int condition = descriptor.DistanceToEdge <= 0.0 ?DEFAULT_DISTANCE: LangSupport.TruncateToInt(Math.Ceiling(descriptor.DistanceToEdge));
		if (positions.Length == 1)
		{
			positions[0].Distance = 0;
		}
		else if (positions.Length == 2)
		{
			positions[0].Distance = 0;
			positions[1].Distance = condition;
		}
		else if (positions.Length == 3)
		{
			positions[0].Distance = 0;
			positions[1].Distance = 0;
			positions[2].Distance = condition;
		}
		else if (positions.Length == 4)
		{
			positions[0].Distance = 0;
			positions[1].Distance = condition;
			positions[2].Distance = 0;
			positions[3].Distance = condition;
		}
		else if (positions.Length == 5)
		{
			positions[0].Distance = 0;
			positions[1].Distance = 0;
			positions[2].Distance = condition;
			positions[3].Distance = 0;
			positions[4].Distance = condition;
		}
	}

    /// <summary>
    /// Only the five-slot layout gets weight 2, on the second slot of each pair (indices 2 and 4,
    /// those at the preferred distance), which thins out their samples.
    /// </summary>
    private static void adjustMaximumOvals(PlacementPosition[] positions)
	{
		if (positions.Length < 5)
		{
			for (int i = 0; i < positions.Length; i++)
			{
				positions[i].Weight = 1.0;
			}
		}
		else if (positions.Length == 5)
		{
			positions[0].Weight = 1.0;
			positions[1].Weight = 1.0;
			positions[2].Weight = 2.0;
			positions[3].Weight = 1.0;
			positions[4].Weight = 2.0;
		}
	}

	/// <summary>
	/// Only the five-slot layout offsets samples, on the first slot of each pair (indices 1 and 3,
	/// those at distance 0), so their samples lie strictly inside the segment.
	/// </summary>
	private static void adjustUnalignedWeights(PlacementPosition[] positions)
	{
		if (positions.Length < 5)
		{
			for (int i = 0; i < positions.Length; i++)
			{
				positions[i].Step = 0;
			}
		}
		else if (positions.Length == 5)
		{
			positions[0].Step = 0;
			positions[1].Step = 1;
			positions[2].Step = 0;
			positions[3].Step = 1;
			positions[4].Step = 0;
		}
	}


    /// <summary>
    /// Distance between an axis-aligned rectangle and an oriented box, as computed by
    /// OrientedRectangleDistances.
    /// </summary>
    private static double computeDistance(YRectangle rectangle, YOrientedRectangle orientedRectangle)
	{
		return OrientedRectangleDistances.OrientedRectangleDistance(rectangle, orientedRectangle);
	}

    /// <summary>
    /// Returns 1 when the slot's Distance matches the wanted distance within EPSILON, and 0
    /// otherwise; a negative DistanceToEdge gives 1 to every slot. The wanted distance is 0 for the
    /// center slot of an on-edge descriptor, and DistanceToEdge otherwise. Example: DistanceToEdge
    /// 10 gives pair distances 0 and 10, and only the slot at 10 scores 1. DistanceToEdge 0 gives 0
    /// and 40, and only the slot at 0 scores 1.
    /// </summary>
    private static double ComputeCustomProfitValue(PreferredPlacementDescriptor descriptor, PlacementPosition position)
	{
		if (descriptor.DistanceToEdge < 0.0)
		{
			return 1.0;
		}
		double deltaY;
		if (position.Side == CENTER && descriptor.IsOnEdge)
			deltaY = 0;
		else
			deltaY = descriptor.DistanceToEdge;
		
		if (Math.Abs(deltaY - position.Distance) < EPSILON)
		{   
			return 1.0;
		}
		return 0.0;
	}

	/// <summary>
	/// Builds a box of the given size at FIRST_POINT whose up vector is ydirection rotated by
	/// angle; a zero angle skips the rotation.
	/// </summary>
	private static YOrientedRectangle ComputeOrientedRectangle (YDimension size, YVector ydirection, double angle)
	{
		var newDirection = angle != 0.0 ? ydirection.Rotate (angle) : ydirection;
		return new YOrientedRectangle (FIRST_POINT, size, newDirection);
	}
	
	
	#region indented YOrientedBox

	/// <summary>
	/// Lists the label orientations to try for one slot, each as a box of the label's size at
	/// FIRST_POINT. Slots on the right side of the flow may get up to eight, from the absolute
	/// and/or flow-relative reference, co- and/or counter-rotating angles, and offsets of 0 and/or
	/// π. Other slots get at most two, the plain angle against each reference. An empty result
	/// falls back to the absolute angle.
	/// </summary>
	private static YOrientedRectangle[] getDiscreteOrientedBoxes(IEdgeLabelLayout labelLayout, LineSegment lineSegment,PlacementPosition position)
	{
		IList<object> list = new ObjectArrayList();
		YDimension size = labelLayout.OrientedBox.Size;
		var direction = lineSegment.ToYVector();
		// A zero-length segment has no direction, so DEFAULT_DIRECTION stands in and the normal
		// stays defined.
		if (direction.Length() == 0.0)
        {
            direction = DEFAULT_DIRECTION;
        }
		PreferredPlacementDescriptor descriptor = labelLayout.PreferredPlacementDescriptor;
		var angle = descriptor.Angle;
		// normal is the segment direction turned by -π/2 and normalized; flow-relative angles are
		// measured from it.
		var normal = direction.Rotate(-Math.PI / 2);
		normal.Norm();
		// True for LEFT when flipped and for RIGHT when not flipped; CENTER is never on the right
		// side.
		bool onRightSideOfFlow = position.Side != CENTER
			&& (position.Side != LEFT || position.IsFlipped)
			&& (position.Side != RIGHT || !position.IsFlipped);
		if (onRightSideOfFlow)
		{
			if (descriptor.IsAngleAbsolute)
			{
				if (descriptor.IsAngleOnRightSideCoRotating)
				{
					if (descriptor.IsAngleOffsetOnRightSideZero)
					{
                        list.Add(ComputeOrientedRectangle(size, DEFAULT_DIRECTION, angle));
					}
					if (descriptor.IsAngleOffsetOnRightSide180)
					{
						list.Add(ComputeOrientedRectangle(size, DEFAULT_DIRECTION, angle + Math.PI));
					}
				}
				if (descriptor.IsAngleOnRightSideCounterRotating)
				{
					if (descriptor.IsAngleOffsetOnRightSideZero)
					{
                        list.Add(ComputeOrientedRectangle(size, DEFAULT_DIRECTION, -angle));
					}
					if (descriptor.IsAngleOffsetOnRightSide180)
					{
						list.Add(ComputeOrientedRectangle(size, DEFAULT_DIRECTION, -angle + Math.PI));
					}
				}
			}
			if (descriptor.IsAngleRelativeToEdgeFlow)
			{
				if (descriptor.IsAngleOnRightSideCoRotating)
				{
					if (descriptor.IsAngleOffsetOnRightSideZero)
					{
						list.Add(ComputeOrientedRectangle(size, normal, angle));
					}
					if (descriptor.IsAngleOffsetOnRightSide180)
					{
						list.Add(ComputeOrientedRectangle(size, normal, angle + Math.PI));
					}
				}
				if (descriptor.IsAngleOnRightSideCounterRotating)
				{
					if (descriptor.IsAngleOffsetOnRightSideZero)
					{
						list.Add(ComputeOrientedRectangle(size, normal, -angle));
					}
					if (descriptor.IsAngleOffsetOnRightSide180)
					{
						list.Add(ComputeOrientedRectangle(size, normal, -angle + Math.PI));
					}
				}
			}
		}
		else
		{
			if (descriptor.IsAngleAbsolute)
			{
                list.Add(ComputeOrientedRectangle(size, DEFAULT_DIRECTION, angle));
			}
	        if (descriptor.IsAngleRelativeToEdgeFlow)
	        {
	            list.Add(ComputeOrientedRectangle(size, normal, angle));
	        }
		}

		if (list.Count == 0)
		{
            list.Add(ComputeOrientedRectangle(size, DEFAULT_DIRECTION, angle));
		}
		return (YOrientedRectangle[]) CollectionExtensions.CopyToArray(list, new YOrientedRectangle[list.Count]);
	}
    #endregion



    /**
     * Places the specified oriented box beside, or centered on, the given point of the specified
     * segment that represents an edge path.
     * @param box box that will be placed.
     * @param lineSegment segment that defines one of the candidate's corners.
     * @param point one end of the candidate.
     * @param position side (left, on or right of the specified edge path) and distance of the candidate.
     */
    private static void setFirstPosition(YOrientedRectangle box, LineSegment lineSegment, YPoint point, PlacementPosition position)
	{
        if (position.Side == CENTER)
        {
            box.SetCenter(point.X, point.Y);
        }
        else
        {
            // The box is first pushed out along the segment normal, reversed for LEFT, by Distance
            // + width + height, which clears the segment line. It is then pulled back so its
            // nearest corner is exactly Distance from that line. Example: an axis-aligned 20×10
            // box beside a horizontal segment with Distance 40 is pushed 70 out, its nearest
            // corner lies at 65, and it is pulled back 25, leaving that corner at 40.
            YVector ydirection = YVector.OrthoNormal(lineSegment.ToYVector());
            if (position.Side == LEFT)
            {
                ydirection = new YVector(-ydirection.X, -ydirection.Y);
            }

            ydirection.Scale(position.Distance + box.Width + box.Height);
            YPoint origin = YVector.Add(point, ydirection);
            box.SetCenter(origin.X, origin.Y);
            YPoint[] points = YOrientedRectangle.CalcPoints(box);
            double minimumProjectionValue = getMinimumProjectionValue(lineSegment, points);
            var vector = new YVector(-ydirection.X, -ydirection.Y);
            vector.Norm();
            // For slots at distance 0, the box ends up touching the line.
            vector.Scale(minimumProjectionValue - Math.Abs(position.Distance));
            origin = YVector.Add(origin, vector);
            box.SetCenter(origin.X, origin.Y);
        }
    }

    /// <summary>
    /// Smallest distance from any corner to the infinite line through the segment.
    /// </summary>
    private static double getMinimumProjectionValue(LineSegment lineSegment, YPoint[] points)
	{
		var num = double.MaxValue;
		for (var i = 0; i < points.Length; i++)
		{
			var distance = ComputeDistance(lineSegment, points[i]);
			if (distance < num)
				num = distance;
		}
		return num;
	}

	/// <summary>
	/// The box's extent along the segment is twice the distance from its center to where a ray
	/// along the segment leaves the box, or 1.0 when there is no intersection. The sample count is
	/// floor(length / (extent × Weight)), clamped to [3, maxCount] and then made odd, so it can end
	/// one above an even maxCount. Example: a 200-long segment with extent 20, weight 1 and
	/// maxCount 10 gives 10, then 11, so the factors are 0, 0.1, …, 1.0.
	/// </summary>
	private static double[] computeInterpolationFactors(YOrientedRectangle box, LineSegment lineSegment, PlacementPosition position, int maxCount)
	{
		YPoint center = box.Center;
		YVector ypoint = lineSegment.ToYVector();
		ypoint.Norm();
		ypoint.Scale(Math.Max(box.Width, box.Height));
		YPoint extendedEndOfSegment = YVector.Add(center, ypoint);
		var expandedSegment = new LineSegment(center, extendedEndOfSegment);
		var intersectionPoint = YOrientedRectangle.IntersectionPoint(box, expandedSegment, 0);
		var num = intersectionPoint != null ? 2 * YPoint.Distance(center, intersectionPoint) : 1.0;
		var num2 = LangSupport.TruncateToInt(Math.Floor(lineSegment.Length() / (num * position.Weight)));
		num2 = Math.Max(num2, 3);
		num2 = Math.Min(num2, maxCount);
		if (num2 % 2 == 0)
		{
            num2++;
		}
		// With Step 0 the factors span 0 to 1 inclusive. With Step 1 the denominator grows by 2
		// and the indices start at 1; for example, a count of 5 gives 1/6 to 5/6, never touching
		// an endpoint.
		var num3 = 1.0 / (num2 - 1 + 2 * position.Step);
		var array = new double[num2];
		var num4 = 0;
		for (var i = position.Step; i < num2 + position.Step; i++)
		{
			array[num4++] = num3 * i;
		}
		if (position.Step == 0)
		{
			// The last factor is forced to exactly 1.0, so rounding in num3 * i cannot leave the
			// anchor short of the segment end.
			array[num2 - 1] = 1.0;
		}
		return array;
	}

	/// <summary>
	/// Perpendicular distance from the point to the infinite line through the segment, computed as
	/// the squared offset length minus the squared projection, clamped at 0 against rounding.
	/// Example: for segment (0,0)-(10,0) and point (3,4), 25 − 900/100 = 16, so the result is 4. A
	/// zero-length segment would divide by zero; callers only pass segments of positive length.
	/// </summary>
	private static double ComputeDistance(LineSegment lineSegment, YPoint point)
	{
		YPoint firstEndPoint = lineSegment.FirstEndPoint;
		YPoint secondEndPoint = lineSegment.SecondEndPoint;
		var num2 = secondEndPoint.X - firstEndPoint.X;
		var num3 = secondEndPoint.Y - firstEndPoint.Y;
		
		var num4 = point.X - firstEndPoint.X;
		var num5 = point.Y - firstEndPoint.Y;
		
		var num = num4*num2 + num5*num3;
		var num6 = num*num/(num2*num2 + num3*num3);
		var num7 = num4*num4 + num5*num5 - num6;
		if (num7 < 0.0)
		{
			num7 = 0.0;
		}
		return Math.Sqrt(num7);
	}
    // ReSharper restore InconsistentNaming
}
