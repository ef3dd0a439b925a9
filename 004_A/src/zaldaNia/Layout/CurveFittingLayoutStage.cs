using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout 
{
	/// <summary>
	/// <code>LayoutStage</code> that determines a way the edges are drawn.
	/// For each selected edge a list of control points will be created
	/// to produce a smooth curve.
	/// The core layout will be responsible for setting source and target ports
	/// as well as node positions. The edges, however, aren't interesting for
	/// the core layout which guarantees that each edge without any bends will
	/// be drawn as a straight line with the default <code>PortCandidates</code>
	/// as source- and target ports.
	/// <para>
	/// For your convenience, you can specify whether the edges which should be
	/// considered for the curve fitting are only the edges affected by the core
	/// layout or all edges as provided in the input graph.
	/// </para>
	/// <para>
	/// In a smooth layout the edges also have a special form. There are no
	/// angles between the edge segments. This layout generates a list
	/// of control points for each edge in order to achieve this.
	/// </para>
	/// </summary>
	public class CurveFittingLayoutStage : LayoutStageBase
	{
		/// <summary>
		/// Data Provider key to register an EdgeDpKey&lt;boolean&gt; instance
		/// using method <code>LayoutGraph.AddDataProvider</code> on the graph to be layouted.
		/// Specifies the edges that the layout should be applied on, i.e.
		/// parameters for the curve fitting algorithm are calculated for 
		/// all edges that have been marked as 'affected' by the framework.
		/// </summary>
		/// <seealso cref="AffectedEdgesDpKey"/>
		public static readonly EdgeDpKey<bool> DefaultAffectedEdgesDpKey = new EdgeDpKey<bool>(typeof (CurveFittingLayoutStage), "DefaultAffectedEdgesDpKey");

		/// <summary>
		/// Degree of the fitted curves; the derivative control points in NewtonRaphsonRootFind are
		/// scaled by this value, as the derivative of a cubic Bezier requires.
		/// </summary>
		private const int N = 3;
		private const int MAX_ITERATION = 5;

		/// <summary>
		/// Fitted handle lengths below this count as degenerate, and GenerateBezier then falls back
		/// to one third of the chord.
		/// </summary>
		private const double POINT_EPSILON = 0.000001;
		/// <summary>
		/// Consecutive route points closer than this distance are treated as duplicates and dropped
		/// before fitting.
		/// </summary>
		private const double EPSILON = 1.0; 
		private object affectedEdgesDpKey;

		/// <summary>
		/// Output buffer of the current FitBezier call, filled by AddPointsArray; this makes the
		/// stage not reentrant across threads.
		/// </summary>
		private YList points;

		/// <summary>
		/// Compared against the largest point-to-curve distance; values up to the square of this
		/// limit are first retried by reparameterization before a split.
		/// </summary>
		private double maximumError = 4.0; 
		private double straightControlPointRatio = 0.33;


		/// <summary>
		/// Constructs a new instance with the given core layout delegate.
		/// </summary>
		/// <param name="core">the ILayoutAlgorithm that should be executed before the smooth edge control points
		/// are calculated.</param>
		public CurveFittingLayoutStage( ILayoutAlgorithm core = null )
			: base( core )
		{
			this.affectedEdgesDpKey = DefaultAffectedEdgesDpKey;
		}

		/// <summary>
		/// Sets the maximum allowed error of curve fitting stage.
		/// The property must not be negative. The
		/// default value is four.
		/// </summary>
		public virtual double MaximumError
		{
			get { return maximumError; }
			set
			{
				if (value < 0) 
				{
					throw new ArgumentException("Maximum allowed error may not be negative.");
				}
				maximumError = value;
			}
		}

		/// <summary>
		/// Sets the control-point to start-(or end-)point distance
		/// ratio. The default value is  0.33.
		/// </summary>
		public virtual double StraightControlPointRatio
		{
			get { return straightControlPointRatio; }
			set
			{
				// Above 0.5 the two inner control points would cross over each other on a straight
				// segment.
				if ((value < 0) || (value > 0.5))
				{
					throw new ArgumentException("Ratio must be within [0.0, 0.5]");
				}
				straightControlPointRatio = value;
			}
		}

		/// <summary> 
		/// Gets/sets the key to specifies the edges that can be modified by the
		/// layout stage.
		/// </summary>
		/// <seealso cref="DefaultAffectedEdgesDpKey"/>
		public virtual object AffectedEdgesDpKey
		{
			get { return affectedEdgesDpKey; }
			set
			{
				if (value == null)
				{
					throw new ArgumentException("Selected Edges DataProvider key may not be null");
				}
				affectedEdgesDpKey = value;
			}
		}

		/// <summary> 
		/// Implementation of <code>LayoutStage</code> interface, it computes the curve fitted
		/// points for each edge such that the edges will have a smooth
		/// appearance after the layout.
		/// </summary>
		public override void ApplyLayout(LayoutGraph graph)
		{
			// Runs the core layout first, so the paths read below already hold its final bends and
			// ports.
			if (CoreLayout != null) 
			{
				ApplyLayoutCore(graph);
			}
			
			// compute control points, store list of control points in LayoutGraph
			IDataProvider dpAffectedEdges = graph.GetDataProvider(AffectedEdgesDpKey);
			IEdgeCursor ec = graph.GetEdgeCursor();
			while (ec.Ok) 
			{
				Edge e = ec.Edge;
				// Without a registered provider every edge is processed.
				if ((dpAffectedEdges == null) || (dpAffectedEdges.GetBool(e))) 
				{
					YList sourceTargetPath = graph.GetPathList(e);
					// A path of only source and target has no bends and stays a straight line.
					if (sourceTargetPath.Count > 2) 
					{
						// A self loop with exactly one bend is left as it is.
						if (!e.SelfLoop || sourceTargetPath.Count != 3) 
						{
							// Drops near-duplicate bends, which would otherwise yield zero-length
							// tangents.
							Removeperfectpoints(sourceTargetPath);
							YList controlPath = new YList();
							// split the path in maximal collinear and other subpaths
							// the collinear ones will be directly added to the control
							// path, the other ones will be optimized individually
							for (ICursor c = DetectCollinearSubPaths(sourceTargetPath).Cursor(); c.Ok; c.Next()) 
							{
								CurveSegment cont = (CurveSegment) c.Current;
								YPoint[] pathPoints = cont.points;
								// Consecutive sub paths share their boundary point, so the earlier
								// copy is removed to keep it from appearing twice.
								if (!controlPath.IsEmpty())
								{
									// the next sub path starts with the last point of the previous one
									controlPath.RemoveCell(controlPath.LastCell);
								}

								YList cp;
								if (cont.optimized) 
								{
									cp = DetectStraightLines(pathPoints);
								}
								else 
								{
									cp = FitBezier(pathPoints);
									// Only fitted curves are post-processed; straight segments
									// already have their control points placed at the ratio.
									YList2dArray(cp);
								}
								controlPath.AddAll(cp);
							}
							graph.SetPath(e, controlPath);
						}
					}
				}
				ec.Next();
			}
		}

		/**
		* Analyse the weights of points to find how a curve fits to them.
		* Or, split the curve into two, if the fitting is not good enough.
		*/
		private YList FitBezier(YPoint[] points) 
		{
			// Replaced on every call, so no points leak from one edge into the next.
			this.points = new YList();
			int start = 0;
			int end = points.Length - 1;
			FitBezier(points, start, end, GetStartTangent(points, start), GetEndTangent(points,end));

			return this.points;
		}

		/**
		* Fits a bezier curve through the sub section, splitting it recursively if needed.
		*/
		private void FitBezier(YPoint[] points, int startIndex, int endIndex,  YVector tangent1, YVector tangent2) 
		{
			// With only two points no least-squares fit is possible. The handles lie along the
			// tangents at one third of the chord, for example a chord of 30 gives handles of
			// length 10.
			if (endIndex - startIndex + 1 == 2) 
			{
				// We should have at least tree bezier control points
				// When len(points) = 2 try adjust distance between points to a length proportional to distance of
				// those points to thier respective end points.
				double distance = YPoint.Distance(points[endIndex], points[startIndex])/3;
			    YPoint[] result = new YPoint[4];
				result[0] = points[startIndex];
				result[3] = points[endIndex];
				result[1] = new YPoint(result[0].X + tangent1.X * distance,
					result[0].Y + tangent1.Y * distance);
				result[2] = new YPoint(result[3].X + tangent2.X * distance,
					result[3].Y + tangent2.Y * distance);
				AddPointsArray(result);
				return;
			}
			// Determine an initial parametrisation based on a chord length decided by a chord length
			// algorithm.
			double[] t = ChordParameterized(points, startIndex, endIndex);
			YPoint[] cp = GenerateBezier(points, startIndex, endIndex, t, tangent1, tangent2);
			// find Max Error
			double[] maxErrorResults = ComputeMaxError(points, startIndex, endIndex, t, cp);

			// The first element is the largest deviation and the second is the index where it
			// occurs.
			if (maxErrorResults[0] < maximumError) 
			{
				AddPointsArray(cp);
				return;
			}
			// If error is really large we do not rush to split it just yet,
			// it might be better to iterate over the points for a 5 times
			// to see whether we can reattach the points better. Error beyond this
			// limit is considered huge and then we split.
			if (maxErrorResults[0] < (maximumError * maximumError))
			{
				for (int i = 0; i < MAX_ITERATION; i++) 
				{
					Reparameterize(points, startIndex, endIndex, t, cp);
					cp = GenerateBezier(points, startIndex, endIndex, t, tangent1, tangent2);
					maxErrorResults = ComputeMaxError(points, startIndex, endIndex, t, cp);
					if (maxErrorResults[0] < maximumError) 
					{
						AddPointsArray(cp);
						return;
					}
				}
			}
			// Fitting failed, split at max error point and fit recursively
			int splitPoint = (int) maxErrorResults[1];
			YVector ct1 = GetMidTangent(points, splitPoint);
			FitBezier(points, startIndex, splitPoint, tangent1, ct1);
			// The left half ends with the tangent pointing back, and the right half must start
			// with it pointing forward, so the same vector is negated.
			ct1.Scale(-1);
			FitBezier(points, splitPoint, endIndex, ct1, tangent2);
		}

		/**
		* Adds an array of points to the points list
		*/
		private void AddPointsArray(YPoint[] result) 
		{
			if (points == null) 
			{
				points = new YList();
			}
			for (int i = 0; i < result.Length; i++) 
			{
				// Each curve after the first begins at the previous curve's end point, so that
				// shared point is skipped.
				if (points.IsEmpty() || i != 0)
				{
					points.Add(result[i]);
				}
			}
		}

		/**
		* Places the inner control points of each collinear curve segment
		* at the straight control point ratio.
		*/
		private void YList2dArray(YList list)
		{
			// Steps by three because adjacent cubic curves share an end point: the layout is P0 c
			// c P3 c c P6 and so on.
			for (ListCell lc = list.FirstCell; lc != null; lc = lc.Succ().Succ().Succ()) 
			{
				if (lc.Succ() == null || lc.Succ().Succ() == null || lc.Succ().Succ().Succ() == null) 
				{
					break;
				}
				YPoint first = (YPoint) lc.Info;
				YPoint second = (YPoint) lc.Succ().Info;
				YPoint third = (YPoint) lc.Succ().Succ().Info;
				YPoint fourth = (YPoint) lc.Succ().Succ().Succ().Info;

				if (Geom.Collinear(first, second, third) &&
					Geom.Collinear(first, second, fourth)) 
				{
					lc.Succ().Info = new YPoint(first.X + (fourth.X - first.X)*straightControlPointRatio,
						first.Y + (fourth.Y - first.Y)*straightControlPointRatio);
					lc.Succ().Succ().Info = new YPoint(first.X + (fourth.X - first.X)*(1- straightControlPointRatio),
						first.Y + (fourth.Y - first.Y)*(1- straightControlPointRatio));
				}
			}
		}

		/**
		* All the points are collinear so only the end points and two
		* control points between them are returned.
		*/
		private YList DetectStraightLines(YPoint[] points) 
		{
			YList newlist = new YList();
			YPoint first = points[0];
			YPoint last = points[points.Length - 1];
			YPoint inter1 = new YPoint(first.X + (last.X - first.X)*straightControlPointRatio,
				first.Y + (last.Y - first.Y)*straightControlPointRatio);
			YPoint inter2 = new YPoint(first.X + (last.X - first.X)*(1 - straightControlPointRatio),
				first.Y + (last.Y - first.Y)*(1 - straightControlPointRatio));
			newlist.Add(first);
			newlist.Add(inter1);
			newlist.Add(inter2);
			newlist.Add(last);
			return newlist;
		}

		/**
		* Identify a list of points in which some of them are collinear
		* and return a list of <code>CurveSegment</code> objects.
		*/
		private YList DetectCollinearSubPaths(YList srcList) 
		{
			YList newList = new YList();
			YPoint[] pointsArray = new YPoint[srcList.Count];
			int k = 0;
			for (ICursor c = srcList.Cursor(); c.Ok; c.Next()) 
			{
				pointsArray[k] = (YPoint) c.Current;
				k++;
			}
			bool collinearity = false;
			int lastKnodeIndex = 0;
			// the minimum number of points under which the optimization makes sense
			int minusThreeLen = pointsArray.Length - 3;
			int i=0;
			while (i < minusThreeLen) 
			{
				YPoint a = pointsArray[i];
				YPoint b = pointsArray[i + 1];
				YPoint c = pointsArray[i + 2];
				YPoint d = pointsArray[i + 3];
				// Four collinear points in a row start a straight run.
				if (Geom.Collinear(a, b, c) && Geom.Collinear(a, b, d)) 
				{
					if (collinearity) 
					{
						// Closes the pending curved run so that it overlaps the straight run by
						// one point.
						newList.Add(ToCurveSegment(pointsArray, lastKnodeIndex, i+1, false));
						collinearity = false;
					}
					int m = i;
					int n = i + 3;
					// find out the closest collinear point
					// col : a ___ d ___ e ___ b ___ k
					//       0   1 2   3 4   5 6   7 8    points index
					// in order to optimize the bends we need to keep the points of
					// type -> 5 and 7 proceeding with the cubing fitting method whereas
					// inject into the list the points of type -> 0 and 8 to indicate
					// the start and the end and the points of type -> 1-4 to optimize the
					// the bends afterwards
					for (int j = i + 4; j < pointsArray.Length; j++) 
					{
						YPoint e = pointsArray[j];
						if (!Geom.Collinear(a, b, e)) 
						{
							n = j - 1;
							break;
						}
					}
					// Only the inner points go into the straight segment, except the source port
					// at index zero, and the curved neighbours share its end points.
					newList.Add(ToCurveSegment(pointsArray, (m == 0) ? m : m+1, n-1, true));
					// Resumes at the run's last collinear point so the next segment starts there.
					i = n - 1;
					if (i < minusThreeLen)
					{
						continue;
					}
					else
					{
						// the remaining points are added as a single sub path
						newList.Add(ToCurveSegment(pointsArray, i, pointsArray.Length - 1, false));
						break;
					}
				} 
				else 
				{					
					if (!collinearity) 
					{
						collinearity = true;
						// Remembers where the current non-straight run began.
						lastKnodeIndex = i;
					}
				}
				i++;
			}

			if (newList.IsEmpty()) 
			{
				// this case happens if there are too few points or no collinear points at all
				newList.Add(new CurveSegment(pointsArray, false));
			}
			else if (collinearity) 
			{
				// if the loop reaches the end
				newList.Add(ToCurveSegment(pointsArray, lastKnodeIndex, pointsArray.Length - 1, false));
			}
			return newList;
		}

		private static YVector GetStartTangent(YPoint[] points, int st) 
		{
			// Unit vector from the first point toward the second.
			YVector t = new YVector(points[st + 1], points[st]);
			t.Norm();
			return t;
		}

		private static YVector GetEndTangent(YPoint[] points, int ed) 
		{
			// Unit vector from the last point back toward the previous one, which is the direction
			// GenerateBezier expects for the end handle.
			YVector t = new YVector(points[ed - 1], points[ed]);
			t.Norm();
			return t;
		}

		private static YVector GetMidTangent(YPoint[] points, int ed) 
		{
			// Central difference across the split point, pointing backwards, which suits the end
			// tangent of the left half.
			double x = ((points[ed - 1]).X - (points[ed + 1]).X)/2;
			double y = ((points[ed - 1]).Y - (points[ed + 1]).Y)/2;
			YVector t = new YVector(x, y);
			t.Norm();
			return t;
		}

		/**
		* Improve line points <code>ts</code> for which a fitting curve was selected.
		*/
		private static void Reparameterize(YPoint[] points, int st, int ed, double[] ts, YPoint[] bezCurve) 
		{
			for (int i = st; i <= ed; i++) 
			{
				// ts is indexed relative to st, so position i maps to slot i - st.
				ts[i - st] = NewtonRaphsonRootFind(points[i], bezCurve, ts[i - st]);
			}
		}

		/**
		* Improve a guessed param value which was generated from finding the max error
		* <code>P(u) - myP= 0</code> from which we get
		* <code>P'(u) * (P(u) - myP) / |P'(u)||(P(u) - myP)|= 0</code>.
		*
		* Newton's method is a root finding algorithm that uses the first few terms of
		* the Taylor series of a function <code>f(x)</code>; we are wianting to find a
		* new guess based on <code>xm + 1 = x + f(x)/f'(x)</code>.
		*/
		private static double NewtonRaphsonRootFind(YPoint point, YPoint[] bezier, double param) 
		{
			YPoint[] p1 = new YPoint[3];
			p1[0] = new YPoint((bezier[1].X - bezier[0].X) * N, (bezier[1].Y - bezier[0].Y) * N);
			p1[1] = new YPoint((bezier[2].X - bezier[1].X) * N, (bezier[2].Y - bezier[1].Y) * N);
			p1[2] = new YPoint((bezier[3].X - bezier[2].X) * N, (bezier[3].Y - bezier[2].Y) * N);

			YPoint[] p2 = { new YPoint((p1[1].X - p1[0].X) * 2, (p1[1].Y - p1[0].Y) * 2),
				new YPoint((p1[2].X - p1[1].X) * 2, (p1[2].Y - p1[1].Y) * 2)};

			YPoint qt1 = EvaluateBezier(p1, param);
			YPoint qt2 = EvaluateBezier(p2, param);
			YPoint q = EvaluateBezier(bezier, param);
			// Here num is (Q - P)·Q' and den is the derivative of that expression, giving one
			// Newton step on the closest-point condition.
			double num = (q.X - point.X) * qt1.X + (q.Y - point.Y) * qt1.Y;
			double den = qt1.X * qt1.X + qt1.Y * qt1.Y + (q.X - point.X) * qt2.X + (q.Y - point.Y) * qt2.Y;
			if (den == 0) 
			{
				return param;
			}
			// A negative denominator would push the step the wrong way, so a small bounded step is
			// taken instead.
			if (den < 0) 
			{
				den = 0.98;
				num = (num > 0) ? 0.01 : -0.3;
			}
			return param - num / den;
		}

		/**
		* This operation will check the whole span of points and see what is the
		* point which has the max deviation from fitted bezier curve. This operation
		* is used to identify whether to split or can use the currents points for fitting.
		* This is done using: 1. dot product 2. distance
		*/
		private static double[] ComputeMaxError(YPoint[] points, int st, int ed, double[] ts, YPoint[] bezCurve) 
		{
			// The default split index is the middle. It is used when there are no inner points,
			// for example 5 points from 0 to 4 give 2.
			int r = (ed - st + 1) / 2;
			double md = 0;
			for (int i = st + 1; i < ed; i++) 
			{
				double dist = YPoint.Distance(EvaluateBezier(bezCurve, ts[i - st]), points[i]);
				// Uses >= so that with equal errors the later index wins.
				if (dist >= md) 
				{
					md = dist;
					r = i;
				}
			}
			return  new double[]{md, r};
		}

		/**
		* Bezier curve defined by a start point, then two control points and 
		* an end point. In this operation we need to apply the equation in
		* Bernstein:<p/>
		* <code>Q(t) = (1 - t) ^ 3 P0 + 3t (1 - t) ^ 2 P1 + 3 t ^ 2 (1 - t)P2 + t ^ 3 P3</code>
		*/
		private static YPoint EvaluateBezier(YPoint[] bez, double t) 
		{
			int degree = bez.Length - 1;
			// The shared static arrays hold four entries, so any curve of degree 3 or less gets a
			// new array; tmpx and tmpy are used only for larger inputs.
			double[] vx = (degree + 1 > tmpx.Length)? tmpx : new double[degree + 1];
			double[] vy = (degree + 1 > tmpy.Length)? tmpy : new double[degree + 1];
			for (int i = 0; i <= degree; i++) 
			{
				vx[i] = bez[i].X;
				vy[i] = bez[i].Y;
			}
			double myt = 1.0 - t;
			// Triangle computation
			for(int k = 1; k <= degree; k++) 
			{
				for(int i = 0; i <= degree - k; i++) 
				{
					vx[i] = myt * vx[i] + t * vx[i+1];
					vy[i] = myt * vy[i] + t * vy[i+1];
				}
			}
			return new YPoint(vx[0], vy[0]);
		}

		/**
		* Generates a Bezier curve for the points specified by the following bernstein:
		* <p/>
		* <code>Q(t) = (1 - t) ^ 3 P0 + 3t (1 - t) ^ 2 P1 + 3 t ^ 2 (1 - t)P2 + t ^ 3 P3</code>
		* <p/>
		* So what is needed is to generate the bezier control points through least square fitting
		* technique.
		*/
		private static YPoint[] GenerateBezier(YPoint[] points, int st, int ed, double[] ts, YVector lpv, YVector rpv) 
		{
			YPoint[] result = new YPoint[4];
			result[0] = points[st];
			result[3] = points[ed];
			double[][] c = {new double[2], new double[2]}; // least square "mat" .
			double[] x = new double[2]; // let a11 a12 a21 a22 be the elements of the also Hessian mat .
			for(int i = 0; i < (ed - st + 1); i++) 
			{
				double b3 = Cube(ts[i]);
				double b2 = A21(ts[i]);
				double b1 = A13(ts[i]);
				double b0 = A01(ts[i]);
				double vx1 = lpv.X * b1;
				double vy1 = lpv.Y * b1;
				double vx0 = rpv.X * b2;
				double vy0 = rpv.Y * b2;
				// Residual of the point after taking out the end points' Bernstein share, so the
				// solve finds only the two handle lengths.
				double d = points[st + i].X - (points[ed].X * (b2 + b3) + points[st].X * (b1 + b0));
				c[0][0] += Dot(vx1, vy1, vx1, vy1);
				c[1][1] += Dot(vx0, vy0, vx0, vy0);
				c[0][1] += Dot(vx1, vy1, vx0, vy0);
				c[1][0]  = c[0][1];
				x[0] += Dot(vx1, vy1, d, points[st + i].Y - (points[ed].Y * (b2 + b3) + points[st].Y * (b1 + b0)));
				x[1] += Dot(vx0, vy0, d, points[st + i].Y - (points[ed].Y * (b2 + b3) + points[st].Y * (b1 + b0)));
			}
			// now we have "Cx = X", to solve this implies multiplying C inverse
			// with X which is the actual solution for x1 and x2.
			double det_C0_C1   = c[0][0] * c[1][1] - c[1][0] * c[0][1];
			double det_C0_X    = c[0][0] * x[1]    - c[1][0] * x[0];
			double det_X_C1    = x[0]    * c[1][1] - x[1]    * c[0][1];
			double x0 = 0.0, x1 = 0.0;
			if (det_C0_C1 != 0) 
			{
				x0 = det_X_C1 / det_C0_C1; // alpha of bezier start point control handle
				x1 = det_C0_X / det_C0_C1; // alpha of bezier end point control handle
			}
			else
			{ 
				// if determinant = 0.0 then we need different strategy for computing
				// x0 and x1
				double c0 = c[0][0] + c[0][1];
				if(c0 != 0) 
				{
					x1 = x0 = x[0]/c0;
				}
				else
				{
					double c1 = c[1][0] + c[1][1];
					if (c1 != 0)
					{
						x1 = x0 = x[1] / c1;
					}
				}
			}
			// Zero or negative handle lengths would flip or collapse a handle, so the fallback of
			// one third of the chord is used instead.
			if (!(x0 < POINT_EPSILON || x1 < POINT_EPSILON))
			{
				result[1] = (new YPoint(result[0].X + lpv.X*x0, result[0].Y + lpv.Y*x0));
				result[2] = (new YPoint(result[3].X + rpv.X*x1, result[3].Y + rpv.Y*x1));
				// A handle that reaches farther than the opposite end point would make the curve
				// loop, so it is reset to one third of the chord.
				if (YPoint.Distance(result[0], result[1]) > YPoint.Distance(result[3], result[1]) ||
					YPoint.Distance(result[3], result[2]) > YPoint.Distance(result[0], result[2]) )
				{
					double dist = (YPoint.Distance(points[st], points[ed]))/3;
					result[1] = new YPoint(result[0].X + lpv.X * dist,
						result[0].Y + lpv.Y * dist);
					result[2] = new YPoint(result[3].X + rpv.X * dist,
						result[3].Y + rpv.Y * dist);
				}
			}
			else
			{
				double dist = (YPoint.Distance(points[st], points[ed]))/3;
				result[1] = new YPoint(result[0].X + lpv.X * dist,
					result[0].Y + lpv.Y * dist);
				result[2] = new YPoint(result[3].X + rpv.X * dist,
					result[3].Y + rpv.Y * dist);
			}
			return result;
		}

		/**
		* Initialise the parameter array by claculating the chrod length between each two points
		* divided by the overall chrod length.
		*/
		private static double[] ChordParameterized(YPoint[] points, int st, int ed) 
		{
			double[] ret = new double[ed - st + 1];
			ret[0] = 0.0;
			for (int i = st + 1; i <= ed; i++) 
			{
				ret[i - st] = ret[i - st - 1] + YPoint.Distance(points[i], points[i - 1]);
			}
			double total = ret[ed - st];
			// For coincident points the parameters stay as raw zero distances, avoiding division
			// by zero.
			if (total > 0) 
			{
				for (int i = st + 1; i <= ed; i++) 
				{
					ret[i - st] = (ret[i - st])/total;
				}
			}
			return ret;
		}

		// Help Methods
		private static double Dot(double v1x, double v1y, double v2x, double v2y) 
		{
			return v1x * v2x + v1y * v2y;
		}

		private static void Removeperfectpoints(YList list)
		{
			if (list.Count <= 2) 
			{
				return;
			}

			ListCell first = list.FirstCell;
			ListCell last = list.LastCell;
			
			// Source and target ports are set aside so they are never merged away; they are
			// restored at the end.
			list.RemoveCell(first);
			list.RemoveCell(last);

			// remove twin points
			YPoint lastPoint = (YPoint) list.FirstCell.Info;
			for (ListCell lp = list.FirstCell.Succ(); lp != null; lp = lp.Succ()) 
			{
				YPoint yp = (YPoint) lp.Info;
				if (YPoint.Distance(lastPoint, yp) < EPSILON) 
				{
					// Removing lp leaves its Succ link usable for the loop step, which depends on
					// ListCell behaviour.
					list.RemoveCell(lp);
				} 
				else 
				{
					lastPoint = yp;
				}
			}
			ListCell realFirst = list.FirstCell;
			ListCell realLast = list.LastCell;
			// An inner bend sitting on a port is removed so that no zero-length tangent occurs at
			// the end.
			if (YPoint.Distance((YPoint) realFirst.Info, (YPoint) first.Info) < EPSILON) 
			{
				list.RemoveCell(realFirst);
			}
			// Skipped when one cell remains, because it has just been removed.
			if (realFirst != realLast &&
				YPoint.Distance((YPoint) realLast.Info, (YPoint) last.Info) < EPSILON) 
			{
				list.RemoveCell(realLast);
			}
			list.AddFirstCell(first);
			list.AddLastCell(last);
		}

		private static double A01(double t) 
		{
			return (1.0 - t) * (1.0 - t) * (1.0 - t);
		}

		private static double A13(double t) 
		{
			return 3 * t * (1.0 - t) * (1.0 - t);
		}

		private static double A21(double t) 
		{
			return 3 * t * t * (1 - t);
		}

		private static double Cube(double t)
		{
			return t * t * t;
		}

		private static CurveSegment ToCurveSegment(YPoint[] points, int fromIndex, int toIndex, bool flag)
		{
			// fromIndex and toIndex are both inclusive.
			YPoint[] points0 = new YPoint[toIndex - fromIndex + 1];
			int i = 0;
			for (int j = fromIndex; j <= toIndex; j++)
			{
				points0[i] = points[j];
				i++;
			}
			return new CurveSegment(points0, flag);
		}

		private static readonly double[] tmpx = new double[N + 1];
		private static readonly double[] tmpy = new double[N + 1];

		private class CurveSegment
		{
			internal YPoint[] points;
			internal bool optimized;

			public CurveSegment(YPoint[] points, bool optimized) 
			{
				this.points = points;
				this.optimized = optimized;
			}
		}
	}
}
