/*
 * Holds the settings of a path search (run mode, length limit, direction, node filter and a subset
 * picker) and an exact 2D geometry kernel built on homogeneous integer coordinates. Run checks its
 * inputs and hands the work to n or f by mode. ExactGeometry turns doubles into ExactPoint values
 * whose position is X/W, Y/W, builds ExactSegment objects from them, and answers orientation and
 * ordering questions. Those answers first try a floating-point estimate against an error bound and
 * fall back to exact ExactInteger products only when the estimate is too close to call.
 * ExactInteger stays in a long while its guards show the result fits and switches to the cce
 * big-number form otherwise.
 */
using System;

namespace k
{
	internal sealed partial class PathSearch
	{
		/// <summary>
		/// Greater than 1 whenever it is set, because only SetMaxPathLength writes it and it
		/// rejects smaller values; the constructor sets 10.
		/// </summary>
		private int maxPathLength;
		/// <summary>
		/// Set only for the duration of the filtered Run overload; IsIncluded treats null as
		/// include-all.
		/// </summary>
		private He nodeFilter;
		/// <summary>
		/// Mode 1 makes SelectNodes draw a subset and mode 3 routes Run to n; any other value
		/// routes Run to f.
		/// </summary>
		private int mode;
		private bool directed;


		private sealed partial class NodeEntry
		{
			/// <summary>
			/// Per-node search record: the node is fixed at construction, while Distance, Length
			/// and Index are working values the search updates.
			/// </summary>
			private readonly Hg node;
			internal double Distance;

			internal double Length;

			internal int Index;

			internal Hg GetNode()
			{
				return this.node;
			}

			internal NodeEntry(Hg node)
			{
				this.node = node;
				this.Distance = 0.0;
				this.Length = 0.0;
				this.Index = int.MinValue;
				this.byt = new HU();
			}
		}

		internal PathSearch()
		{
			// Defaults go through the setters, so the length limit of 10 passes the same
			// greater-than-1 check a caller's value would.
			this.SetMode(0);
			this.SetMaxPathLength(10);
			this.SetDirected(false);
		}

		/// <summary>
		/// Determines whether the given node is to be included in the search.
		/// </summary>
		/// <param name="node">The node in question</param>
		/// <returns><code>true</code> iff the node is to be included</returns>
		protected bool IsIncluded(Hg node)
		{
			// With no filter every node is included; otherwise a node is kept only when the
			// filter's M result is positive, so zero or a negative result excludes it.
			return this.nodeFilter == null || this.nodeFilter.M(node) > 0;
		}

		/// <summary>
		/// In mode 1, picks a random subset of the given nodes; otherwise returns the given nodes.
		/// </summary>
		protected Ht SelectNodes(Ht nodes)
		{
			// Outside mode 1 the same collection instance is returned unchanged.
			if (GetMode() == 1)
			{
				// The generator is built anew with the constant 1234 on every call rather than
				// kept between calls.
				tp random = new tp(1234L);
				Ht selection = new Ht();
				Xc remaining = new Xc((XW)nodes);
				// The draw count comes from the input size j through cK.U, Hr.Q and lW.Ks.N; each
				// pass of the loop consumes one candidate.
				int count = cK.U(((cN)nodes).j, (int)Hr.Q(lW.Ks.N(((cN)nodes).j, 478, 489) / lW.Ks.N(2d, 558, 537) * 10d), 349, 'ť');
				for (int n = 0; n < count; n++)
				{
					// Swap-remove: the drawn slot is filled with the last element and the list
					// shrinks by one, so nothing is drawn twice. Example: [a,b,c,d] with index 1
					// selects b and leaves [a,d,c].
					int index = random.Kl(remaining.Count);
					selection.Add(remaining.V(index));
					// When the drawn slot is already the last one there is nothing to move into
					// it, so the tail is simply removed.
					if (index != remaining.Count - 1)
					{
						remaining.K(index, remaining.Remove(remaining.Count - 1));
					}
					else
					{
						remaining.Remove(remaining.Count - 1);
					}
				}

				return selection;
			}

			return nodes;
		}

		/// <summary>
		/// Perform single source shortest path algorithm for given source node.
		/// </summary>
		/// <param name="graph">The parameter describes the underlying graph.</param>
		/// <param name="source">Start node.</param>
		internal void Run(zaldaNia.jalsaTro.Algorithms.Graph graph, Hj source)
		{
			// Every node of the graph, taken from graph.Hg(), becomes a sink.
			this.Run(graph, new Ht(graph.Hg()), source);
		}

		/// <summary>
		/// Perform shortest path algorithm between the source node and the given node set.
		/// </summary>
		/// <param name="graph">The parameter describes the underlying graph.</param>
		/// <param name="sinks">The node set to run algorithm for.</param>
		/// <param name="source">Start node.</param>
		internal void Run(zaldaNia.jalsaTro.Algorithms.Graph graph, Ht sinks, Hj source)
		{
			// An empty graph or an empty sink set ends the call with no work done.
			if (graph.V == 0 || sinks.H)
			{
				return;
			}
			if (GetMode() == 3)
			{
				n(graph, sinks, source);
			}
			else
			{
				// Every mode other than 3, including the default 0 and mode 1, goes to f.
				f(graph, sinks, source);
			}
		}

		/// <summary>
		/// Perform shortest path algorithm between the source node and the given node set with respect to the given node filter.
		/// </summary>
		/// <param name="graph">The parameter describes the structure of the underlying graph.</param>
		/// <param name="sinks">The node set to run algorithm for.</param>
		/// <param name="filter">The filter to perform on nodes.</param>
		/// <param name="source">Start node.</param>
		internal void Run(zaldaNia.jalsaTro.Algorithms.Graph graph, Ht sinks, He filter, Hj source)
		{
			// Checked before the filter is stored, so an early return leaves nodeFilter as it was.
			if (graph.Y == 0 || sinks.H)
			{
				return;
			}
			// The filter is visible to IsIncluded only during the nested Run and is reset to null
			// afterwards, so a later unfiltered Run includes every node again.
			this.nodeFilter = filter;
			this.Run(graph, sinks, source);
			this.nodeFilter = null;
		}

		/// <summary>
		/// The run mode of this algorithm.
		/// </summary>
		internal int GetMode()
		{
			return this.mode;
		}

		/// <summary>
		/// Gets the maximum path length of all paths for this algorithm.
		/// </summary>
		internal int GetMaxPathLength()
		{
			return this.maxPathLength;
		}

		/// <summary>
		/// Sets the run mode of this algorithm.
		/// </summary>
		internal void SetMode(int mode)
		{
			this.mode = mode;
		}

		/// <summary>
		/// Sets the maximum path length of all paths for this algorithm.
		/// </summary>
		internal void SetMaxPathLength(int length)
		{
			// Example: 2 is accepted, while 1, 0 or a negative value throws and leaves the
			// previous limit in place.
			if (length > 1)
			{
				this.maxPathLength = length;
			}
			else
			{
				throw new ArgumentException(
					"Maximum path length must be greater than 1.");
			}
		}

		/// <summary>
		/// Gets a value indicating whether the algorithm should only consider the edge flow in the direction of the edges.
		/// </summary>
		internal bool IsDirected()
		{
			return this.directed;
		}

		/// <summary>
		/// Sets a value indicating whether the algorithm should only consider the edge flow in the direction of the edges.
		/// </summary>
		internal void SetDirected(bool directed)
		{
			this.directed = directed;
		}
	}

	/// <summary>
	/// Point in homogeneous coordinates whose position is X/W, Y/W (see rP and rF); the double
	/// copies are computed once here for the floating-point filters.
	/// </summary>
	internal sealed class ExactPoint
	{
		private readonly cct x;

		private readonly cct y;

		private readonly cct w;

		private readonly double doubleX;

		private readonly double doubleY;

		private readonly double doubleW;


		public ExactPoint(cct x, cct y, cct w)
		{
			// A W whose sign is not positive makes all three coordinates negated, which keeps X/W
			// and Y/W: (2, 4, -2) becomes (-2, -4, 2), still the point (-1, -2).
			if (w.SF() > 0)
			{
				this.x = x;
				this.y = y;
				this.w = w;
			}
			else
			{
				this.x = x.SM();
				this.y = y.SM();
				this.w = w.SM();
			}

			// Taken from the stored, possibly negated values, so the doubles carry the same signs
			// as X, Y and W.
			this.doubleX = this.x.Sw();
			this.doubleY = this.y.Sw();
			this.doubleW = this.w.Sw();
		}

		public cct X
		{
			get { return this.x; }
		}

		public cct Y
		{
			get { return this.y; }
		}

		public cct W
		{
			get { return this.w; }
		}

		public double DoubleX
		{
			get { return this.doubleX; }
		}

		public double DoubleY
		{
			get { return this.doubleY; }
		}

		public double DoubleW
		{
			get { return this.doubleW; }
		}


		public sealed override bool Equals(object obj)
		{
			if (obj == this)
			{
				return true;
			}
			if (!(obj is ExactPoint))
			{
				return false;
			}
			ExactPoint other = (ExactPoint)obj;
			// Compares by cross-multiplying instead of dividing: (2,4,2) equals (1,2,1) because
			// 2*1 equals 1*2 for x and 4*1 equals 2*2 for y.
			int xComparison = this.x.rE(other.W).rA(other.X.rE(this.w));
			int yComparison = this.y.rE(other.W).rA(other.Y.rE(this.w));
			if (xComparison != 0)
			{
				return false;
			}
			return yComparison == 0;
		}

		/// <summary>
		/// Equal points with different scaling, such as (2,4,2) and (1,2,1), share the signs of X
		/// and Y because W is never negative, so the hash uses only those signs.
		/// </summary>
		public override int GetHashCode()
		{
			return 31 * this.x.SF() + this.y.SF();
		}

		public override string ToString()
		{
			object[] parts = new object[]
			{
				"X: ", this.x, " Y: ", this.y, " W: ", this.w
			};
			return NF.xH.n(parts, 527, 'Ȗ');
		}
	}

	/// <summary>
	/// Directed segment from Source to Target; lower and upper hold the same two points sorted by
	/// the geometry's xy comparer, so range checks do not depend on direction.
	/// </summary>
	internal sealed class ExactSegment
	{
		private readonly ccg geometry;

		private readonly ExactPoint source;

		private readonly ExactPoint target;

		private readonly ExactPoint lower;

		private readonly ExactPoint upper;

		private readonly cct deltaX;

		private readonly cct deltaY;


		public ExactSegment(ExactPoint source, ExactPoint target, ccg geometry)
		{
			this.source = source;
			this.target = target;
			// Deltas are scaled by both weights: tx*sw - sx*tw equals (tx/tw - sx/sw)*sw*tw, so no
			// division is needed and, with both W positive, the sign matches the true difference.
			this.deltaX = this.target.X.rE(this.source.W).rq(this.source.X.rE(this.target.W));
			this.deltaY = this.target.Y.rE(this.source.W).rq(this.source.Y.rE(this.target.W));
			this.geometry = geometry;
			if (this.geometry.at().Compare(this.source, this.target) < 0)
			{
				this.lower = this.source;
				this.upper = this.target;
			}
			else
			{
				this.lower = this.target;
				this.upper = this.source;
			}
		}

		public ExactPoint Source
		{
			get { return this.source; }
		}

		public ExactPoint Target
		{
			get { return this.target; }
		}

		public cct DeltaX
		{
			get { return this.deltaX; }
		}

		public cct DeltaY
		{
			get { return this.deltaY; }
		}

		public bool IsDegenerate
		{
			// Coinciding endpoints give both deltas zero; Contains, Intersects and GetIntersection
			// then treat the segment as a single point.
			get { return this.deltaX.SF() == 0 && this.deltaY.SF() == 0; }
		}


		public bool Contains(ExactPoint point)
		{
			if (this.IsDegenerate)
			{
				// For a point-like segment the answer comes from Hi.G on the source and the point.
				return Hi.G<object, object>(this.source, point, '˂', 681);
			}
			// A point lies on a proper segment only when it is collinear (orientation 0) and falls
			// between lower and upper in xy order, ends included.
			if (this.geometry.KD(this.Source, this.Target, point) == 0)
			{
				System.Collections.IComparer comparer = this.geometry.at();
				if (comparer.Compare(this.lower, point) > 0)
				{
					return false;
				}
				return comparer.Compare(point, this.upper) <= 0;
			}
			return false;
		}

		public bool Intersects(ExactSegment other)
		{
			if (this.IsDegenerate)
			{
				return other.Contains(this.source);
			}
			if (other.IsDegenerate)
			{
				return this.Contains(other.Source);
			}
			// Sy is KD applied to a segment's endpoints, giving -1, 0 or 1 for the point's side of
			// that segment's line.
			int otherSourceSide = this.geometry.Sy(this, other.Source);
			int otherTargetSide = this.geometry.Sy(this, other.Target);
			int sourceSide = this.geometry.Sy(other, this.Source);
			int targetSide = this.geometry.Sy(other, this.Target);
			// Both of other's ends on this line means collinear segments, which meet only if some
			// endpoint lies on the other segment.
			if (otherSourceSide == 0 && otherTargetSide == 0)
			{
				return other.Contains(this.Source) || other.Contains(this.Target) || this.Contains(other.Source) || this.Contains(other.Target);
			}
			// Both of other's ends strictly on one side means no crossing; an end touching the
			// line gives 0, which differs from the other side's value, so it goes on to the next
			// test.
			if (otherSourceSide == otherTargetSide)
			{
				return false;
			}
			// This segment's ends must also straddle or touch other's line: sides 1 and -1 cross,
			// sides 1 and 1 do not.
			return sourceSide != targetSide;
		}

		public ExactPoint GetIntersection(ExactSegment other)
		{
			ExactPoint ownSource = this.source;
			ExactPoint ownTarget = this.target;
			ExactPoint otherSource = other.Source;
			ExactPoint otherTarget = other.Target;
			if (this.IsDegenerate)
			{
				return other.Contains(ownSource) ? ownSource : null;
			}
			if (other.IsDegenerate)
			{
				return this.Contains(otherSource) ? otherSource : null;
			}
			int otherSourceSide = this.geometry.Sy(this, other.Source);
			int otherTargetSide = this.geometry.Sy(this, other.Target);
			int sourceSide = this.geometry.Sy(other, this.Source);
			int targetSide = this.geometry.Sy(other, this.Target);
			// In the collinear case the first endpoint found inside the other segment, checked in
			// this fixed order, is returned, so an overlap yields one of its end points rather
			// than a range.
			if (otherSourceSide == 0 && otherTargetSide == 0)
			{
				if (other.Contains(ownSource))
				{
					return ownSource;
				}
				if (other.Contains(ownTarget))
				{
					return ownTarget;
				}
				if (this.Contains(otherSource))
				{
					return otherSource;
				}
				if (this.Contains(otherTarget))
				{
					return otherTarget;
				}
				return null;
			}
			// Both side pairs are tested before the line intersection is computed.
			if (otherSourceSide == otherTargetSide || sourceSide == targetSide)
			{
				return null;
			}
			return this.ComputeLineIntersection(other);
		}

		public ExactPoint ComputeLineIntersection(ExactSegment other)
		{
			ExactPoint ownSource = this.source;
			ExactPoint ownTarget = this.target;
			ExactPoint otherSource = other.Source;
			ExactPoint otherTarget = other.Target;
			// w is the cross product of the two direction vectors; zero means parallel or
			// collinear lines, which have no single crossing point.
			cct w = this.deltaY.rE(other.DeltaX).rq(other.DeltaY.rE(this.deltaX));
			if (w.SF() == 0)
			{
				return null;
			}

			// Worked example with W = 1: (0,0)-(2,2) and (0,2)-(2,0) give w = 2*2 - (-2)*2 = 8,
			// ownCross 0, otherCross 4, x = 4*2 - 0 = 8 and y = 4*2 - 0 = 8, so (8,8,8), the point
			// (1,1).
			cct ownCross = ownTarget.X.rE(ownSource.Y).rq(ownSource.X.rE(ownTarget.Y));
			cct otherCross = otherTarget.X.rE(otherSource.Y).rq(otherSource.X.rE(otherTarget.Y));
			cct x = otherCross.rE(this.deltaX).rq(ownCross.rE(other.DeltaX));
			cct y = otherCross.rE(this.deltaY).rq(ownCross.rE(other.DeltaY));
			return new ExactPoint(x, y, w);
		}

		/// <summary>
		/// Source is compared with Source and Target with Target, never crosswise.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == this)
			{
				return true;
			}
			if (!(obj is ExactSegment))
			{
				return false;
			}
			ExactSegment other = (ExactSegment)obj;
			if (!Hi.G<object, object>(other.Source, this.source, 'ɱ', 538))
			{
				return false;
			}
			return Hi.G<object, object>(other.Target, this.target, 'Ȯ', 581);
		}

		public override int GetHashCode()
		{
			return 31 * tX.xG.q<object>(this.source, 208, 193) + this.target.GetHashCode();
		}

		public override string ToString()
		{
			object[] parts = new object[]
			{
				"[S: ", this.source, " - T:", this.target, ']'
			};
			return NF.xH.n(parts, 374, 'ů');
		}
	}

	/// <summary>
	/// Stateless geometry shared through Instance; the four comparers are static and shared by
	/// every caller.
	/// </summary>
	internal sealed class ExactGeometry: ccg
	{
		private static readonly ExactGeometry instance = new ExactGeometry();

		public static ExactGeometry Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Relative error scale that each floating-point tolerance in this class is multiplied by.
		/// </summary>
		private static readonly double Epsilon = cyH.u(0.5, 52.0, 'Σ', 964);


		private static readonly System.Collections.IComparer xyComparer = new ExactGeometry.XYComparer();


		private static readonly System.Collections.IComparer xComparer = new ExactGeometry.XComparer();


		private static readonly System.Collections.IComparer yComparer = new ExactGeometry.YComparer();


		private static readonly System.Collections.IComparer slopeComparer = new ExactGeometry.SlopeComparer();


		public bool SP(ExactPoint[] points, ExactPoint point)
		{
			ccr d = new ccr(points, true, this);
			return d.W(point) > 0;
		}

		public double rP(ExactPoint point)
		{
			return point.DoubleX / point.DoubleW;
		}

		public double rF(ExactPoint point)
		{
			return point.DoubleY / point.DoubleW;
		}

		public System.Collections.IComparer @as()
		{
			return slopeComparer;
		}

		public System.Collections.IComparer at()
		{
			return xyComparer;
		}

		public System.Collections.IComparer au()
		{
			return xComparer;
		}

		public System.Collections.IComparer av()
		{
			return yComparer;
		}


		/// <summary>
		/// Orientation of third relative to the line first-second as 1, -1 or 0. Example with W =
		/// 1: (0,0), (1,0), (0,1) give t5-t6 = -1, t7-t8 = -1 and t1-t2 = 0, so the determinant is
		/// 1.
		/// </summary>
		public int KD(ExactPoint first, ExactPoint second, ExactPoint third)
		{
			double ax = first.DoubleX;
			double ay = first.DoubleY;
			double aw = first.DoubleW;
			double bx = second.DoubleX;
			double by = second.DoubleY;
			double bw = second.DoubleW;
			double cx = third.DoubleX;
			double cy = third.DoubleY;
			double cw = third.DoubleW;
			double t1 = ay * bw;
			double t2 = by * aw;
			double t3 = ax * cw;
			double t4 = cx * aw;
			double t5 = ax * bw;
			double t6 = bx * aw;
			double t7 = ay * cw;
			double t8 = cy * aw;
			double determinant = (t5 - t6) * (t7 - t8) - (t1 - t2) * (t3 - t4);
			// The terms go through cyO.DAQ.H only for building the bound; the determinant above
			// already used the raw products.
			t1 = cyO.DAQ.H(t1, 397, 449);
			t2 = cyO.DAQ.H(t2, 499, 447);
			t3 = cyO.DAQ.H(t3, 909, 961);
			t4 = cyO.DAQ.H(t4, 1022, 946);
			t5 = cyO.DAQ.H(t5, 868, 808);
			t6 = cyO.DAQ.H(t6, 403, 479);
			t7 = cyO.DAQ.H(t7, 512, 588);
			t8 = cyO.DAQ.H(t8, 53, 121);
			// The bound grows with the sizes of the products, so large coordinates need a larger
			// determinant before the float sign is trusted.
			double tolerance = 40.0 * ((t1 + t2) * (t3 + t4) + (t5 + t6) * (t7 + t8)) * ExactGeometry.Epsilon;
			if (determinant > tolerance)
			{
				return 1;
			}
			if (determinant < -tolerance)
			{
				return -1;
			}
			// Inside the bound, a bound below 1 is taken as collinear with no exact work;
			// otherwise ExactOrientation decides with cct arithmetic.
			if (tolerance < 1.0)
			{
				return 0;
			}
			return this.ExactOrientation(first, second, third);
		}


		/// <summary>
		/// dx and dy here are the negatives of t5-t6 and t1-t2 in KD, so the compared expression
		/// equals KD's determinant and both paths agree on sign.
		/// </summary>
		protected int ExactOrientation(ExactPoint first, ExactPoint second, ExactPoint third)
		{
			cct ax = first.X;
			cct ay = first.Y;
			cct aw = first.W;
			cct bx = second.X;
			cct by = second.Y;
			cct bw = second.W;
			cct cx = third.X;
			cct cy = third.Y;
			cct cw = third.W;
			cct dx = bx.rE(aw).rq(ax.rE(bw));
			cct dy = by.rE(aw).rq(ay.rE(bw));
			return dy.rE(ax.rE(cw).rq(cx.rE(aw))).rA(dx.rE(ay.rE(cw).rq(cy.rE(aw))));
		}

		public ExactSegment Sl(ExactPoint source, ExactPoint target)
		{
			return new ExactSegment(source, target, this);
		}

		public ExactPoint rw(cF point)
		{
			return this.SA(point.ay, point.az);
		}

		public ExactPoint SA(double x, double y)
		{
			// Each coordinate becomes a fraction over 100 via Hr.Z and is reduced; scaled values
			// 125 and 50 give 5/4 and 1/2.
			long[] xFraction = Reduce(ToFraction(x, 100));
			long[] yFraction = Reduce(ToFraction(y, 100));
			// W becomes (xd/g)*yd, the least common multiple of the denominators, and each
			// numerator is scaled to it: for 5/4 and 1/2, g = 2, so X = 5, Y = 2, W = 4, giving
			// back 1.25 and 0.5.
			long divisor = Gcd(xFraction[1], yFraction[1]);
			cct xNumerator = CreateNumber(xFraction[0]);
			cct xDenominator = CreateNumber(xFraction[1] / divisor);
			cct yNumerator = CreateNumber(yFraction[0]);
			cct yDenominator = CreateNumber(yFraction[1] / divisor);
			return new ExactPoint(xNumerator.rE(yDenominator), yNumerator.rE(xDenominator), xDenominator.rE(CreateNumber(yFraction[1])));
		}


		private static cct CreateNumber(long value)
		{
			return new ExactInteger(value);
		}

		public int Sy(ExactSegment segment, ExactPoint point)
		{
			return this.KD(segment.Source, segment.Target, point);
		}

		public bool Kb(ExactPoint first, ExactPoint second, ExactPoint third)
		{
			// Kb, Kh and KT only test KD's sign: negative, positive and zero.
			return this.KD(first, second, third) < 0;
		}

		public bool Kh(ExactPoint first, ExactPoint second, ExactPoint third)
		{
			return this.KD(first, second, third) > 0;
		}

		public bool KT(ExactPoint first, ExactPoint second, ExactPoint third)
		{
			return this.KD(first, second, third) == 0;
		}

		public cF rM(ExactPoint point)
		{
			return new cF(rP(point), rF(point));
		}

		internal static long[] Reduce(long[] fraction)
		{
			// Divides numerator and denominator in place by their gcd and returns the same array:
			// 125/100 becomes 5/4. ToFraction always supplies denominator 100, so the divisor
			// there is positive.
			long divisor = Gcd(fraction[0], fraction[1]);
			fraction[0] /= divisor;
			fraction[1] /= divisor;
			return fraction;
		}

		/// <summary>
		/// This is the Euclidean algorithm. Gcd(a, 0) returns |a|; the result is never negative.
		/// </summary>
		internal static long Gcd(long first, long second)
		{
			long previous;
			long current = first;
			long next = second;
			while (true)
			{
				if (next == 0L)
				{
					break;
				}
				previous = current;
				current = next;
				// Trace for (125, 100): the pair becomes (100, 25), then (25, 0), so 25 is
				// returned.
				next = previous % next;
			}

			return Math.Abs(current);
		}


		private static long[] ToFraction(double value, int denominator)
		{
			long[] fraction = new long[2];
			// The denominator is fixed at the given value, so results are multiples of 1/100 when
			// called from SA.
			fraction[0] = Hr.Z(value * (double)denominator);
			fraction[1] = (long)denominator;
			return fraction;
		}

		internal sealed class XComparer: System.Collections.IComparer, Hl.DV
		{
			/// <summary>
			/// Compares X/W with X'/W' as X*W' against X'*W, first in doubles and only exactly when
			/// the difference is within the bound and the bound is at least 1.
			/// </summary>
			public int Compare(object b, object c)
			{
				ExactPoint first = (ExactPoint)b;
				ExactPoint second = (ExactPoint)c;
				double firstX = first.DoubleX * second.DoubleW;
				double secondX = second.DoubleX * first.DoubleW;
				double difference = firstX - secondX;
				firstX = cyO.DAQ.H(firstX, 95, 19);
				secondX = cyO.DAQ.H(secondX, 754, 702);
				double tolerance = 4.0 * (firstX + secondX) * ExactGeometry.Epsilon;
				if (difference > tolerance)
				{
					return 1;
				}
				if (difference < -tolerance)
				{
					return -1;
				}
				// Near-equal with a bound below 1 counts as equal without exact work.
				if (tolerance < 1.0)
				{
					return 0;
				}
				cct exactFirst = first.X.rE(second.W);
				cct exactSecond = second.X.rE(first.W);
				return exactFirst.rA(exactSecond);
			}
		}

		internal sealed class YComparer: System.Collections.IComparer, Hl.DV
		{
			/// <summary>
			/// Same two-stage filter as XComparer, applied to Y.
			/// </summary>
			public int Compare(object b, object c)
			{
				ExactPoint first = (ExactPoint)b;
				ExactPoint second = (ExactPoint)c;
				double firstY = first.DoubleY * second.DoubleW;
				double secondY = second.DoubleY * first.DoubleW;
				double difference = firstY - secondY;
				firstY = cyO.DAQ.H(firstY, 240, 188);
				secondY = cyO.DAQ.H(secondY, 532, 600);
				double tolerance = 4.0 * (firstY + secondY) * ExactGeometry.Epsilon;
				if (difference > tolerance)
				{
					return 1;
				}
				if (difference < -tolerance)
				{
					return -1;
				}
				if (tolerance < 1.0)
				{
					return 0;
				}
				cct exactFirst = first.Y.rE(second.W);
				cct exactSecond = second.Y.rE(first.W);
				return exactFirst.rA(exactSecond);
			}
		}

		internal sealed class SlopeComparer: System.Collections.IComparer, Hl.DV
		{
			public int Compare(object b, object c)
			{
				ExactSegment first = (ExactSegment)b;
				ExactSegment second = (ExactSegment)c;
				cct firstDeltaX = first.DeltaX;
				cct secondDeltaX = second.DeltaX;
				cct firstDeltaY = first.DeltaY;
				cct secondDeltaY = second.DeltaY;
				// Segments with zero deltaX sort after all others and tie with each other.
				bool firstVertical = firstDeltaX.SF() == 0;
				bool secondVertical = secondDeltaX.SF() == 0;
				if (firstVertical || secondVertical)
				{
					if (firstVertical && secondVertical)
					{
						return 0;
					}
					return secondVertical ? -1 : 1;
				}
				// Compares dy1/dx1 with dy2/dx2 by cross-multiplying; multiplying through by
				// dx1*dx2 reverses the order when that product is negative, hence the flip.
				// Example: (dx,dy) of (1,1) and (-1,-2) give -1 against -2, so 1, flipped to -1:
				// slope 1 sorts before slope 2.
				int result = firstDeltaY.rE(secondDeltaX).rA(secondDeltaY.rE(firstDeltaX));
				if (firstDeltaX.SF() * secondDeltaX.SF() < 0)
				{
					return -result;
				}
				return result;
			}

			public SlopeComparer()
			{
			}
		}

		internal sealed class XYComparer: System.Collections.IComparer, Hl.DV
		{
			/// <summary>
			/// Orders by x, then y. The float y test runs only when x was judged equal with a bound
			/// below 1; an undecided x with a larger bound goes straight to the exact path, which
			/// again compares x before y.
			/// </summary>
			public int Compare(object b, object c)
			{
				ExactPoint first = (ExactPoint)b;
				ExactPoint second = (ExactPoint)c;
				double firstX = first.DoubleX * second.DoubleW;
				double secondX = second.DoubleX * first.DoubleW;
				double difference = firstX - secondX;
				firstX = cyO.DAQ.H(firstX, 536, 596);
				secondX = cyO.DAQ.H(secondX, 877, 801);
				double tolerance = 4.0 * (firstX + secondX) * ExactGeometry.Epsilon;
				if (difference > tolerance)
				{
					return 1;
				}
				if (difference < -tolerance)
				{
					return -1;
				}
				if (tolerance < 1.0)
				{
					double firstY = first.DoubleY * second.DoubleW;
					double secondY = second.DoubleY * first.DoubleW;
					difference = firstY - secondY;
					firstY = cyO.DAQ.H(firstY, 801, 877);
					secondY = cyO.DAQ.H(secondY, 905, 965);
					tolerance = 4.0 * (firstY + secondY) * ExactGeometry.Epsilon;
					if (difference > tolerance)
					{
						return 1;
					}
					if (difference < -tolerance)
					{
						return -1;
					}
					if (tolerance < 1.0)
					{
						return 0;
					}
				}
				cct exactFirstX = first.X.rE(second.W);
				cct exactSecondX = second.X.rE(first.W);
				int result = exactFirstX.rA(exactSecondX);
				if (result != 0)
				{
					return result;
				}
				cct exactFirstY = first.Y.rE(second.W);
				cct exactSecondY = second.Y.rE(first.W);
				return exactFirstY.rA(exactSecondY);
			}
		}
	}

	/// <summary>
	/// Integer with two forms: a long fast path marked by isLong and a cce big number built lazily
	/// by ToBig and cached in bigValue. Each operation stays in long only when its guard shows the
	/// result fits.
	/// </summary>
	internal sealed class ExactInteger: cct
	{
		internal readonly bool isLong;

		internal readonly long longValue;

		private readonly int sign;

		internal cce bigValue;

		/// <summary>
		/// -1 means not yet computed; LeadingZeros fills it in on first use.
		/// </summary>
		internal int leadingZeros;

		internal ExactInteger(long value)
		{
			this.bigValue = null;
			this.isLong = true;
			this.longValue = value;
			this.sign = ((value == 0L) ? 0 : ((value > 0L) ? 1 : -1));
			this.leadingZeros = -1;
		}


		internal ExactInteger(cce value)
		{
			this.bigValue = value;
			// When value.t() holds the long fields are filled too, so the fast paths apply;
			// otherwise sign stays 0 and GetSign and SF read the sign from bigValue instead.
			if (value.t())
			{
				this.isLong = true;
				this.longValue = value.v();
				this.sign = ((this.longValue == 0L) ? 0 : ((this.longValue > 0L) ? 1 : -1));
			}
			else
			{
				this.isLong = false;
				this.longValue = 1L;
				this.sign = 0;
			}
			this.leadingZeros = -1;
		}

		private cce ToBig()
		{
			// Caches the conversion, so a long-form value builds its cce form at most once.
			if (this.bigValue == null)
			{
				this.bigValue = cce.R(this.longValue);
			}
			return this.bigValue;
		}

		internal int GetSign()
		{
			if (this.bigValue == null)
			{
				return this.sign;
			}
			return this.bigValue.x();
		}

		public cct rT(cct a)
		{
			ExactInteger other = (ExactInteger)a;
			if (this.isLong && other.isLong)
			{
				// Differing signs, including a zero paired with a nonzero value, cannot overflow
				// when added, so the long path is taken directly.
				if (this.sign != other.sign)
				{
					return new ExactInteger(this.longValue + other.longValue);
				}
				if (this.sign > 0)
				{
					// Both operands below 2^62 - 1 keep the sum below 2^63, within long range; the
					// negative branch mirrors this bound.
					if (this.longValue < 4611686018427387903L && other.longValue < 4611686018427387903L)
					{
						return new ExactInteger(this.longValue + other.longValue);
					}
				}
				else if (this.sign < 0)
				{
					if (this.longValue > -4611686018427387903L && other.longValue > -4611686018427387903L)
					{
						return new ExactInteger(this.longValue + other.longValue);
					}
				}
			}
			return new ExactInteger(this.ToBig().i(other.ToBig()));
		}

		public cct rq(cct a)
		{
			ExactInteger other = (ExactInteger)a;
			if (this.isLong && other.isLong)
			{
				// Equal signs cannot overflow when subtracted; mixed signs use the same 2^62 - 1
				// bounds as addition.
				if (this.sign == other.sign)
				{
					return new ExactInteger(this.longValue - other.longValue);
				}
				if (this.sign > 0)
				{
					if (this.longValue < 4611686018427387903L && other.longValue > -4611686018427387903L)
					{
						return new ExactInteger(this.longValue - other.longValue);
					}
				}
				else if (this.sign < 0)
				{
					if (this.longValue > -4611686018427387903L && other.longValue < 4611686018427387903L)
					{
						return new ExactInteger(this.longValue - other.longValue);
					}
				}
			}
			return new ExactInteger(this.ToBig().ry(other.ToBig()));
		}

		public cct rE(cct a)
		{
			ExactInteger other = (ExactInteger)a;
			// More than 64 leading zeros in total means the magnitudes have fewer than 64
			// significant bits together, so the product fits in a long. Example: 3 and 5 have 62
			// and 61, total 123.
			if (this.isLong && other.isLong && this.LeadingZeros() + other.LeadingZeros() > 64)
			{
				return new ExactInteger(this.longValue * other.longValue);
			}
			return new ExactInteger(this.ToBig().rl(other.ToBig()));
		}

		private int LeadingZeros()
		{
			if (this.leadingZeros < 0)
			{
				// Binary search on the magnitude from cHd.DeJ.s: shifts by 32, 16, 8, 4 and 2
				// lower count whenever the high part is nonzero, and the last step covers the top
				// one or two bits. Trace: 1 gives 64 - 1 = 63; for 2, 2 >> 1 is 1, so 64 - 2 = 62.
				long magnitude = cHd.DeJ.s(this.longValue, 82, 25);
				if (magnitude != 0L)
				{
					int count = 64;
					long shifted = magnitude >> 32;
					if (shifted != 0L)
					{
						count -= 32;
						magnitude = shifted;
					}
					shifted = magnitude >> 16;
					if (shifted != 0L)
					{
						count -= 16;
						magnitude = shifted;
					}
					shifted = magnitude >> 8;
					if (shifted != 0L)
					{
						count -= 8;
						magnitude = shifted;
					}
					shifted = magnitude >> 4;
					if (shifted != 0L)
					{
						count -= 4;
						magnitude = shifted;
					}
					shifted = magnitude >> 2;
					if (shifted != 0L)
					{
						count -= 2;
						magnitude = shifted;
					}
					shifted = magnitude >> 1;
					this.leadingZeros = shifted != 0L ? count - 2 : (int)(count - magnitude);
				}
				else
				{
					// Zero has all 64 bits clear.
					this.leadingZeros = 64;
				}
			}

			return this.leadingZeros;
		}

		public int rA(object a)
		{
			ExactInteger other = (ExactInteger)a;
			if (this.isLong && other.isLong)
			{
				// Two long-form values compare directly through Hl.Y; otherwise both are converted
				// and compared as cce.
				return Hl.Y(this.longValue, other.longValue);
			}
			return this.ToBig().O(other.ToBig());
		}

		public double Sw()
		{
			if (this.isLong)
			{
				return this.longValue;
			}
			return this.ToBig().s();
		}

		/// <summary>
		/// Negation.
		/// </summary>
		public cct SM()
		{
			// long.MinValue has no positive counterpart in long, so it is negated in the big form
			// like the non-long values.
			if (!this.isLong || this.longValue == long.MinValue)
			{
				return new ExactInteger(this.ToBig().j());
			}
			return new ExactInteger(-this.longValue);
		}

		/// <summary>
		/// Sign of this number.
		/// </summary>
		public int SF()
		{
			if (!this.isLong)
			{
				return this.ToBig().x();
			}
			return this.sign;
		}

		public override bool Equals(object a)
		{
			if (a == this)
			{
				return true;
			}
			if (!(a is ExactInteger))
			{
				return false;
			}
			ExactInteger other = (ExactInteger)a;
			// A long-form and a big-form value are never reported equal here.
			if (this.isLong != other.isLong)
			{
				return false;
			}
			if (!this.isLong)
			{
				return Hi.G<object, object>(this.ToBig(), other.ToBig(), '˽', 662);
			}
			return this.longValue == other.longValue;
		}


		public override int GetHashCode()
		{
			// Hashing always goes through the cce form, which also fills the bigValue cache for
			// long-form values.
			return tX.xG.q<object>(this.ToBig(), 564, 549);
		}


		public override string ToString()
		{
			if (this.isLong)
			{
				if (this.sign >= 0)
				{
					// Convert.ToString with base 16 prints a negative long as its two's-complement
					// bits, so negatives are instead printed as a minus sign followed by the
					// digits of the negated value.
					return Convert.ToString(this.longValue, 16);
				}
				return cdp.d<string, string>("-", cVV.DAy.r(-this.longValue, 16, '̋', '͙'), 'Ŧ', 'ņ');
			}
			return cFz.DQL.G<object>(this.ToBig(), 'ʿ', 688);
		}
	}
}
