using System;

namespace A
{
	/// <summary>
	/// A layout stage that moves the end points of edges onto the outlines of their nodes.
	/// <p>
	/// End points are calculated by the calculators registered for the source and target
	/// ends of the edges. Ends with a strong port constraint are left unchanged.
	/// </p>
	/// </summary>
	public class BHE : JG, EZE
	{
		/// <summary>
		/// Tolerance used when comparing coordinates.
		/// </summary>
		protected double NN = 0.2d;
		
		/// <summary>
		/// Creates a new instance without a core algorithm. </summary>
		public BHE() : base((YCE) null)
		{
		}
		
		/// <summary>
		/// Creates a new instance that runs the given core algorithm first. </summary>
		/// <param name="algorithm">the core algorithm</param>
		public BHE(YCE algorithm) : base(algorithm)
		{
		}
		
		/// <summary>
		/// Returns whether the graph can be handled; if there is a core algorithm,
		/// the core algorithm decides.
		/// </summary>
		public override bool RF(FZE graph)
		{
			// Without a core algorithm any non-null graph is accepted, because the stage itself
			// only moves end points.
			return graph != null && (AV == null || AV.RF(graph));
		}
		
		/// <summary>
		/// Runs the core algorithm, if any, and then moves the end points of the
		/// edges onto the outlines of their nodes.
		/// </summary>
		public override void PF(FZE graph)
		{
			// The core algorithm runs first so that end points are moved on the routes it has
			// produced.
			YCE algorithm = AV;
			if (algorithm != null)
				algorithm.PF(graph);
			IX(graph);
		}

		protected virtual void IX(FZE graph)
		{
			// Segments shorter than this are treated as having no direction, and their end point
			// is left alone.
			double bendEpsilon = 0.001;

			OBE sourceCalculators = graph.RE(VDE.S);
			OBE targetCalculators = graph.RE(VDE.P);
			OBE sourceConstraints = graph.RE(VHE.S);
			OBE targetConstraints = graph.RE(VHE.P);

			// Each edge is handled at both ends in one pass; the target end sees any bend that the
			// source end added.
			YBE it = graph.ZS();
			while (it.O)
			{
				ABE edge = it.PE;

				NQE points = graph.ZC(edge);

				// Source end
				FDE calculator = null;
				// A strong constraint in the source map blocks the calculator, so that end point
				// is never moved here.
				if (sourceCalculators != null && !QX(sourceConstraints, edge))
				{
					calculator = (FDE) sourceCalculators.Q(edge);
				}

				if (calculator != null)
				{
					KSE sourceNode = edge.O;
					RY firstBendPoint;
					// With no bends, the direction at the source end is taken toward the target
					// point.
					if (points.T() > 0)
					{
						firstBendPoint = points.R(0);
					}
					else
					{
						firstBendPoint = graph.ON(edge);
					}

					RY sourcePoint = graph.YN(edge);
					double startPointX = sourcePoint.S;
					double startPointY = sourcePoint.P;
					// The vector points from the first bend toward the source point, so the
					// calculator gets the direction in which the edge enters the node.
					double vectorX = startPointX - firstBendPoint.S;
					double vectorY = startPointY - firstBendPoint.P;
					double length = Math.Sqrt(vectorX * vectorX + vectorY * vectorY);

					// Scaling by a length of zero or nearly zero would give no usable direction,
					// so such an end is skipped.
					if (length > bendEpsilon)
					{
						vectorX /= length;
						vectorY /= length;

						RY sourceNodeCenter = graph.WC(sourceNode);
						// The calculator works relative to the node center and returns a handle in
						// that same frame.
						RY sourceNodeHandle = calculator.S(
							graph.IC(sourceNode),
							startPointX - sourceNodeCenter.S,
							startPointY - sourceNodeCenter.P,
							vectorX, vectorY);

						// When the handle lands within the tolerance of the current point, nothing
						// is changed and no bend is added.
						if (sourceNodeHandle != null &&
							!ZX(sourceNodeCenter.S + sourceNodeHandle.S, sourceNodeCenter.P + sourceNodeHandle.P,
								startPointX, startPointY))
						{
							// This is the cross product of the unit direction with the vector from
							// the first bend to the new end point. It is zero when the new end
							// point lies on the same line, so the segment keeps its direction
							// without an extra bend.
							double helper =
								vectorY * (sourceNodeCenter.S + sourceNodeHandle.S - firstBendPoint.S) -
								vectorX * (sourceNodeCenter.P + sourceNodeHandle.P - firstBendPoint.P);

							if (Math.Abs(helper) > bendEpsilon)
							{
								// insert the former start point as first bend
								points.F(sourcePoint.S, sourcePoint.P);
								// This shifts every bend one slot back so that index 0 is free for
								// the old start point; the appended copy only makes room.
								for (int idx = points.T() - 1; idx > 0; idx--)
								{
									RY previousPoint = points.R(idx - 1);
									points.K(idx, previousPoint.S, previousPoint.P);
								}
								points.K(0, sourcePoint.S, sourcePoint.P);
							}

							// The new point is stored as an offset from the node center, the same
							// frame the calculator returned.
							graph.HN(edge, sourceNodeHandle);
						}
					}
				}

				// Target end
				calculator = null;
				if (targetCalculators != null && !QX(targetConstraints, edge))
				{
					calculator = (FDE) targetCalculators.Q(edge);
				}

				if (calculator != null)
				{
					RY lastBendPoint;
					// With no bends, the direction at the target end is taken from the source
					// point, which the source step above may already have moved.
					if (points.T() > 0)
					{
						lastBendPoint = points.R(points.T() - 1);
					}
					else
					{
						lastBendPoint = graph.YN(edge);
					}

					RY targetPoint = graph.ON(edge);
					double endPointX = targetPoint.S;
					double endPointY = targetPoint.P;
					double lastVectorX = endPointX - lastBendPoint.S;
					double lastVectorY = endPointY - lastBendPoint.P;
					double lastLength = Math.Sqrt(lastVectorX * lastVectorX + lastVectorY * lastVectorY);

					if (lastLength > bendEpsilon)
					{
						lastVectorX /= lastLength;
						lastVectorY /= lastLength;

						KSE targetNode = edge.G;
						RY targetNodeCenter = graph.WC(targetNode);
						RY targetNodeHandle = calculator.S(
							graph.IC(targetNode),
							endPointX - targetNodeCenter.S,
							endPointY - targetNodeCenter.P,
							lastVectorX, lastVectorY);

						if (targetNodeHandle != null &&
							!ZX(targetNodeCenter.S + targetNodeHandle.S, targetNodeCenter.P + targetNodeHandle.P,
								endPointX, endPointY))
						{
							double lastHelper =
								lastVectorY * (targetNodeCenter.S + targetNodeHandle.S - lastBendPoint.S) -
								lastVectorX * (targetNodeCenter.P + targetNodeHandle.P - lastBendPoint.P);

							// Here the old end point only has to be appended, because the last
							// bend already sits at the end of the list.
							if (Math.Abs(lastHelper) > bendEpsilon)
							{
								// append the former end point as last bend
								points.F(targetPoint.S, targetPoint.P);
							}

							graph.UN(edge, targetNodeHandle);
						}
					}
				}

				it.G();
			}
		}
		
		
		/// <summary>
		/// Tests whether two points are closer than the tolerance in both coordinates.
		/// </summary>
		protected virtual bool ZX(double x1, double y1, double x2, double y2)
		{
			// Both coordinates must be closer than NN, so this is a box test and not a Euclidean
			// distance. With NN = 0.2, (0,0) and (0.1,0.19) count as equal.
			return Math.Abs(x1 - x2) < NN && Math.Abs(y1 - y2) < NN;
		}
		
		/// <summary>
		/// Tests whether the given edge has a strong port constraint in the given map.
		/// </summary>
		internal virtual bool QX(OBE map, ABE edge)
		{
			// A constraint object of another type, or a weak constraint, does not block the
			// calculator.
			return map != null && map.Q(edge) is RHE && ((RHE) map.Q(edge)).D;
		}
	}
}
