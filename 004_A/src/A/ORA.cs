/*
 * Classifies points against a polygon, tests and intersects line segments, and indexes segments by
 * their abscissa ranges in an interval tree. URA stores its corners and builds one WRA edge per
 * corner, ordered so that edge i runs from stored point i to point i+1. It answers region queries
 * with a bounding check, then an on-edge check, then a crossing-parity count. ORA builds a
 * balanced tree of split values from sorted abscissas and hangs each segment on the highest node
 * whose split value it spans. Every non-empty node list ends in an infinite sentinel, so overlap
 * queries can scan each list without a bounds check.
 */
using System;
using System.Collections;
using System.Text;

namespace A
{
	/// <summary>
	/// A polygon given by its corner points.
	/// </summary>
	internal class URA
	{
		/// <summary>
		/// Orientation codes kept in G; R(SRA[]) yields ut when the turn at the lowest corner has a
		/// negative D sign and us otherwise.
		/// </summary>
		public const int us = 0;
		public const int ut = 1;

		/// <summary>
		/// Region codes returned by R(SRA): S when the point lies on an edge, U for an odd crossing
		/// count, W for an even count or a point beyond the stored extremes.
		/// </summary>
		public const int S = 0;
		public const int U = 1;
		public const int W = 2;

		private HXA calculator;
		private SRA[] points;
		private WRA[] edges;

		/// <summary>
		/// Extremes under the G() and F() comparers, kept so R(SRA) can reject far points before
		/// looping over edges.
		/// </summary>
		private SRA minFirst;
		private SRA maxFirst;
		private SRA minSecond;
		private SRA maxSecond;

		internal int G;

		/// <summary>
		/// points must be non-empty, because points[0] is read both in R(SRA[]) and here. With
		/// keepOrientation false the polygon is normalized: a ut input is stored reversed and G
		/// becomes us, so L(SRA) always sees us in that case.
		/// </summary>
		public URA(SRA[] points, bool keepOrientation, HXA calculator)
		{
			this.calculator = calculator;
			bool reverse = false;
			int orientation = R(points);

			if (keepOrientation)
			{
				G = orientation;
			}
			else
			{
				G = us;

				if (orientation == ut)
				{
					reverse = true;
				}
			}

			int count = points.Length;
			this.points = new SRA[count];
			edges = new WRA[count];

			IComparer first = calculator.G();
			IComparer second = calculator.F();

			minFirst = points[0];
			maxFirst = points[0];
			minSecond = points[0];
			maxSecond = points[0];

			for (int i = 0; i < count; i++)
			{
				SRA point = points[i];

				// Reversal writes original corner i to slot count-i-1 and links it to original
				// corner i-1, which lands in slot count-i. For count 3, i 0 fills slot 2 with an
				// edge to the original corner 2, now in slot 0, so edge j still runs from slot j
				// to slot j+1 mod count.
				if (reverse)
				{
					this.points[count - i - 1] = point;
					edges[count - i - 1] = calculator.XR(point, points[(i - 1 + count) % count]);
				}
				else
				{
					this.points[i] = point;
					edges[i] = calculator.XR(point, points[(i + 1) % count]);
				}

				if (first.Compare(point, minFirst) < 0)
				{
					minFirst = point;
				}

				if (first.Compare(point, maxFirst) > 0)
				{
					maxFirst = point;
				}

				if (second.Compare(point, minSecond) < 0)
				{
					minSecond = point;
				}

				if (second.Compare(point, maxSecond) > 0)
				{
					maxSecond = point;
				}
			}
		}

		/// <summary>
		/// Order of tests matters: the cheap extremes check first, then the edge scan, so boundary
		/// points never reach the parity count, whose outcome there would depend on which edges
		/// happen to be counted.
		/// </summary>
		public virtual int R(SRA point)
		{
			IComparer comparer = calculator.G();
			IComparer secondComparer = calculator.F();
			int toMinFirst = comparer.Compare(point, minFirst);
			int toMaxFirst = comparer.Compare(point, maxFirst);
			int toMinSecond = secondComparer.Compare(point, minSecond);
			int toMaxSecond = secondComparer.Compare(point, maxSecond);

			if (toMinFirst < 0 || toMaxFirst > 0 || toMinSecond < 0 || toMaxSecond > 0)
			{
				return W;
			}

			for (int i = 0; i < edges.Length; i++)
			{
				if (edges[i].R(point))
				{
					return S;
				}
			}

			IComparer order = calculator.G();
			int crossings = 0;

			for (int i = 0; i < edges.Length; i++)
			{
				WRA edge = edges[i];
				SRA lower = edge.U();
				SRA upper = edge.L();
				// Edges whose ends compare equal under G() are skipped. The rest are taken as
				// half-open ranges [lower, upper), so a corner shared by two counted edges falls
				// inside exactly one of their ranges.
				int direction = order.Compare(lower, upper);

				if (direction == 0)
				{
					continue;
				}

				if (direction > 0)
				{
					SRA swap = lower;
					lower = upper;
					upper = swap;
				}

				if (order.Compare(lower, point) > 0)
				{
					continue;
				}

				if (order.Compare(point, upper) >= 0)
				{
					continue;
				}

				// Only edges whose D sign is negative for the point count as crossings. An odd
				// total means U and an even total means W.
				if (calculator.D(lower, upper, point) < 0)
				{
					crossings++;
				}
			}

			if (crossings % 2 == 0)
			{
				return W;
			}

			return U;
		}

		/// <summary>
		/// Converts the region to a sign that depends on orientation. For G == us, outside gives -1
		/// and inside gives 1. For ut the signs flip. A point on an edge always gives 0.
		/// </summary>
		public virtual int L(SRA point)
		{
			int region = R(point);
			switch (region)
			{
				case W:
					return (G == us) ? -1 : 1;
				case U:
					return (G == us) ? 1 : -1;
				case S:
					return 0;
				default:
					throw new Exception("Illegal return value of regionOf: " + region);
			}
		}

		/// <summary>
		/// Collects, in edge order, every non-null point that L(WRA) returns for the given segment
		/// against each polygon edge.
		/// </summary>
		public virtual SRA[] R(WRA edge)
		{
			KRA intersections = new KRA();
			int n = 0;
			while (n < edges.Length)
			{
				SRA intersection = edge.L(edges[n]);
				if (intersection != null)
				{
					intersections.K(intersection);
				}
				n++;
			}
			return (SRA[])intersections.HR(new SRA[intersections.Count]);
		}

		public virtual int R()
		{
			return G;
		}

		/// <summary>
		/// Starts from the corner that is least under K(), with prev as its cyclic predecessor. The
		/// first pass reads the lowest corner itself. The loop then walks forward past corners
		/// whose D sign with prev and lowest is 0, and it stops at the first nonzero turn or when
		/// it wraps back to prev.
		/// </summary>
		protected virtual int R(SRA[] points)
		{
			int len = points.Length;
			SRA lowest = points[0];
			int k = 0;
			IComparer comparer = calculator.K();

			for (int i = 1; i < len; i++)
			{
				SRA candidate = points[i];
				if (comparer.Compare(candidate, lowest) < 0)
				{
					lowest = candidate;
					k = i;
				}
			}

			SRA prev = k > 0 ? points[k - 1] : points[points.Length - 1];
			SRA next;
			int turn;

			do
			{
				next = points[k++ % len];
				turn = calculator.D(prev, lowest, next);
			} while (turn == 0 && !ReferenceEquals(next, prev));

			return turn < 0 ? 1 : 0;
		}
	}

	/// <summary>
	/// Defines a line segment between two points.
	/// </summary>
	internal class WRA
	{
		private readonly HXA calculator;
		private readonly SRA source;
		private readonly SRA target;
		/// <summary>
		/// Endpoints reordered by K(); R(SRA) uses them as an inclusive range check once
		/// collinearity is known.
		/// </summary>
		private readonly SRA lower;
		private readonly SRA upper;

		/// <summary>
		/// Two coefficients derived symmetrically from the endpoints' M/R and W/R values; S(WRA)
		/// combines them with the other segment's coefficients.
		/// </summary>
		private readonly BXA coefficientA;
		private readonly BXA coefficientB;

		public WRA(SRA source, SRA target, HXA calculator)
		{
			this.source = source;
			this.target = target;
			coefficientA = this.target.M().T(this.source.R()).J(this.source.M().T(this.target.R()));
			coefficientB = this.target.W().T(this.source.R()).J(this.source.W().T(this.target.R()));
			this.calculator = calculator;

			if (this.calculator.K().Compare(this.source, this.target) < 0)
			{
				lower = this.source;
				upper = this.target;
				return;
			}
			
			lower = this.target;
			upper = this.source;
		}

		/// <summary>
		/// Gets the start point of this segment.
		/// </summary>
		public virtual SRA U()
		{
			return source;
		}

		/// <summary>
		/// Gets the end point of this segment.
		/// </summary>
		public virtual SRA L()
		{
			return target;
		}

		public virtual BXA S()
		{
			return coefficientA;
		}

		public virtual BXA W()
		{
			return coefficientB;
		}

		/// <summary>
		/// True when both coefficients' O() is 0; every other method then treats this segment as
		/// the single point source.
		/// </summary>
		public virtual bool R()
		{
			return coefficientA.O() == 0 && coefficientB.O() == 0;
		}

		/// <summary>
		/// Checks whether the given point lies on this segment.
		/// </summary>
		public virtual bool R(SRA point)
		{
			if (R())
			{
				return source.Equals(point);
			}

			SRA start = U();
			SRA end = L();

			if (calculator.D(start, end, point) == 0)
			{
				IComparer comparer = calculator.K();
				if (comparer.Compare(lower, point) > 0)
				{
					return false;
				}
				return comparer.Compare(point, upper) <= 0;
			}
			return false;
		}

		/// <summary>
		/// Checks whether this segment and the given segment have a point in common.
		/// </summary>
		public virtual bool R(WRA other)
		{
			if (R())
			{
				return other.R(source);
			}

			if (other.R())
			{
				return R(other.U());
			}

			int otherStartSide = calculator.Z(this, other.U());
			int otherEndSide = calculator.Z(this, other.L());
			int startSide = calculator.Z(other, U());
			int endSide = calculator.Z(other, L());

			if (otherStartSide == 0 && otherEndSide == 0)
			{
				if (other.R(U()))
				{
					return true;
				}
				if (other.R(L()))
				{
					return true;
				}
				if (R(other.U()))
				{
					return true;
				}
				return R(other.L());
			}

			// Both ends nonzero and equal means other lies wholly on one side. Otherwise a
			// differing classification of this segment's ends, including one 0 for a touching end,
			// means they meet.
			if (otherStartSide == otherEndSide)
			{
				return false;
			}

			return startSide != endSide;
		}

		/// <summary>
		/// Determines the intersection of two <see cref="WRA"/> instances.
		/// </summary>
		/// <param name="other">The segment that intersects this instance</param>
		/// <returns>The intersection point, or <c>null</c> if there is none</returns>
		public virtual SRA L(WRA other)
		{
			SRA start = source;
			SRA end = target;
			SRA otherStart = other.U();
			SRA otherEnd = other.L();

			if (R())
			{
				return other.R(start) ? start : null;
			}

			if (other.R())
			{
				if (R(otherStart))
				{
					return otherStart;
				}
				return null;
			}

			int otherStartSide = calculator.Z(this, other.U());
			int otherEndSide = calculator.Z(this, other.L());
			int startSide = calculator.Z(other, U());
			int endSide = calculator.Z(other, L());

			if (otherStartSide == 0 && otherEndSide == 0)
			{
				if (other.R(start))
				{
					return start;
				}

				if (other.R(end))
				{
					return end;
				}

				if (R(otherStart))
				{
					return otherStart;
				}

				if (R(otherEnd))
				{
					return otherEnd;
				}

				return null;
			}

			if (otherStartSide == otherEndSide)
			{
				return null;
			}

			if (startSide == endSide)
			{
				return null;
			}

			return S(other);
		}

		public virtual SRA S(WRA other)
		{
			SRA start = source;
			SRA end = target;
			SRA otherStart = other.U();
			SRA otherEnd = other.L();

			// A determinant whose O() is 0 makes S return null even when the caller has already
			// found opposite sides.
			BXA determinant = coefficientB.T(other.S()).J(other.W().T(coefficientA));
			
			if (determinant.O() == 0)
			{
				return null;
			}
			
			BXA offset = end.M().T(start.W()).J(start.M().T(end.W()));
			BXA otherOffset = otherEnd.M().T(otherStart.W()).J(otherStart.M().T(otherEnd.W()));
			BXA first = otherOffset.T(coefficientA).J(offset.T(other.S()));
			BXA second = otherOffset.T(coefficientB).J(offset.T(other.W()));

			// The determinant goes into the point as its third argument instead of being divided
			// out here.
			return new SRA(first, second, determinant);
		}

		/// <summary>
		/// Direction matters: a segment from A to B never equals one from B to A, and the hash is
		/// order-sensitive to match.
		/// </summary>
		public override bool Equals(object o)
		{
			if (o != this)
			{
				if (o is WRA)
				{
					WRA wra = (WRA)o;
					if (wra.U().Equals(source))
					{
						return wra.L().Equals(target);
					}
					return false;
				}
				return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			return 31 * source.GetHashCode() + target.GetHashCode();
		}

		public override string ToString()
		{
			return new StringBuilder("[S: ").Append(source).Append(" - T:").Append(target)
				.Append(']').ToString();
		}
	}

	/// <summary>
	/// Interval search tree that organizes a set of line segments.
	/// </summary>
	internal class ORA : XP.HY
	{
		private MRA root;
		private int nodeCount;
		private int nextId;
		/// <summary>
		/// Largest vc count seen at any node, including that node's sentinel; L() subtracts one for
		/// it.
		/// </summary>
		private int maxListSize;
		/// <summary>
		/// Traversal stack shared across K calls; each call drains it before returning.
		/// </summary>
		private VRA stack;
		
		/// <summary>
		/// Sets nextId to -1, which NextId leaves unchanged, and leaves stack null.
		/// </summary>
		public ORA()
		{
			root = null;
			stack = null;
			nodeCount = 0;
			nextId = -1;
			maxListSize = 0;
		}

		/// <summary>
		/// Both endpoints of each segment from source become abscissas for Build.
		/// </summary>
		public ORA(FXR source)
		{
			XKL values = new XKL();
			ZY cursor = source.QR();

			while (cursor.Q)
			{
				XP.EY segment = ((XP.PY)cursor.AR).S();
				
				values.K(segment.R);
				values.K(segment.L);
				
				cursor.P();
			}

			double[] abscissas = new double[values.Count];
			QE iterator = values.YR();
			int i = 0;
			while (i < abscissas.Length)
			{
				abscissas[i] = DOL.V((IConvertible)(double?)iterator.T());
				i++;
			}

			values = null;
			DOL.R();

			nodeCount = 0;
			nextId = 0;
			maxListSize = 0;
			stack = new VRA();

			if (abscissas.Length == 0)
			{
				root = null;
			}
			else
			{
				root = new MRA();
				// Build splits by position only, so the abscissas must arrive in ascending order
				// for left subtrees to hold the smaller values.
				Build(abscissas, 0, abscissas.Length, root);
			}

			abscissas = null;
			DOL.R();
		}

		public ORA(double[] abscissas)
		{
			nodeCount = 0;
			nextId = 0;
			maxListSize = 0;
			stack = new VRA();

			if (abscissas.Length == 0)
			{
				root = null;
			}
			else
			{
				root = new MRA();
				Build(abscissas, 0, abscissas.Length, root);
			}
		}

		private static readonly XP.EY UpperSentinel = new XP.EY(double.PositiveInfinity, double.PositiveInfinity, null, -1);
		private static readonly XP.EY LowerSentinel = new XP.EY(double.NegativeInfinity, double.NegativeInfinity, null, -1);
		/// <summary>
		/// Shared by every node built through Build: vc sorts ascending by low and vd descending by
		/// high.
		/// </summary>
		private static readonly IRA LowComparer = new IRA(true);
		private static readonly IRA HighComparer = new IRA(false);
		
		/// <summary>
		/// Creates 2n-1 nodes for n abscissas, with leaves holding one value and no lists. For
		/// length 5 at start 0, middle is 2, center is (a2+a3)/2, the left child gets a0..a2 and
		/// the right gets a3..a4.
		/// </summary>
		private void Build(double[] abscissas, int start, int length, MRA node)
		{
			nodeCount++;

			if (length == 1)
			{
				node.vb = abscissas[start];
			}
			else
			{
				int middle = start + (length - 1) / 2;
				double center = (abscissas[middle] + abscissas[middle + 1]) * 0.5;
				node.vb = center;

				node.vc = new TRA(LowComparer);
				node.vd = new TRA(HighComparer);
				node.ve = new MRA();
				node.vf = new MRA();

				Build(abscissas, start, (length + 1) / 2, node.ve);
				Build(abscissas, middle + 1, length / 2, node.vf);
			}
		}

		/// <summary>
		/// Pre-increments, so the first id handed out from 0 is 1. Id 0 in WriteGml means no parent
		/// edge.
		/// </summary>
		private int NextId()
		{
			if (nextId != -1)
			{
				nextId++;
			}
			return nextId;
		}

		public virtual int L()
		{
			return maxListSize - 1;
		}

		/// <summary>
		/// Descends left while the segment ends below center and right while it starts above. It
		/// stops at the first node whose center lies inside [R, L]. That node must be internal,
		/// because leaves have no lists.
		/// </summary>
		public virtual void T(XP.EY segment)
		{
			MRA node = root;

			double center;

			while (true)
			{
				center = node.vb;

				if (segment.L < center)
				{
					node = node.ve;
					continue;
				}

				if (segment.R > center)
				{
					node = node.vf;
					continue;
				}

				break;
			}

			node.L(segment);

			// On the first segment at a node, a +infinity sentinel sorts last in vc and a
			// -infinity sentinel sorts last in vd. These let K stop scanning without checking the
			// list length.
			if (node.vc.Count == 1)
			{
				node.vc.L(UpperSentinel);
				node.vd.L(LowerSentinel);
			}

			if (node.vc.Count > maxListSize)
			{
				maxListSize = node.vc.Count;
			}
		}

		/// <summary>
		/// Uses the same descent as T, so it reaches the node that insertion chose. Once vc is back
		/// to Count 1, only the sentinel is left, and both sentinels are taken out so the next T
		/// re-adds them.
		/// </summary>
		public virtual void O(XP.EY segment)
		{
			MRA node = root;

			int index;
			double center;

			while (true)
			{
				center = node.vb;

				if (segment.L < center)
				{
					node = node.ve;
					continue;
				}

				if (segment.R > center)
				{
					node = node.vf;
					continue;
				}

				break;
			}

			node.R(segment);

			if (node.vc.Count == 1)
			{
				index = node.vc.IndexOf(UpperSentinel);
				if (index >= 0)
				{
					node.vc.SA(index);
				}

				index = node.vd.IndexOf(LowerSentinel);
				if (index >= 0)
				{
					node.vd.SA(index);
				}
			}
		}

		/// <summary>
		/// Reports, through collector.V, the query's owner paired with each stored segment's owner
		/// whose range overlaps [R, L]. A node is descended into only when its child's vc is
		/// non-null, which marks the child as internal, since leaves hold no segments.
		/// </summary>
		public virtual void K(XP.EY query, XP.QY collector)
		{
			double low = query.R;
			double high = query.L;
			object owner = query.U;
			MRA node = root;

			double center;

			while (node != null || !stack.L())
			{
				if (node == null)
				{
					node = stack.R();
				}

				center = node.vb;

				// The query lies left of center, and every segment here contains center, so a
				// segment overlaps exactly when its low is at most high. vc is sorted by low, so
				// the scan stops at the first miss or at the sentinel. The right subtree cannot
				// overlap.
				if (high < center)
				{
					TRA list = node.vc;
					if (list.Count > 0)
					{
						int index = 0;
						XP.EY segment = (XP.EY)list.UA(index);
						while (high >= segment.R)
						{
							collector.V(owner, segment.U);
							index++;
							segment = (XP.EY)list.UA(index);
						}
					}

					node = node.ve.vc == null ? null : node.ve;
				}
				else if (low > center)
				{
					// Mirror case: vd is sorted by high descending, so the scan continues while a
					// segment's high reaches low. Only the right subtree can hold further
					// overlaps.
					TRA list = node.vd;
					if (list.Count > 0)
					{
						int index = 0;
						XP.EY segment = (XP.EY)list.UA(index);
						while (low <= segment.L)
						{
							collector.V(owner, segment.U);
							index++;
							segment = (XP.EY)list.UA(index);
						}
					}

					node = node.vf.vc == null ? null : node.vf;
				}
				else
				{
					TRA list = node.vc;
					// Center lies inside the query, so every segment here overlaps. Count-1 skips
					// the sentinel, and an empty list gives no passes.
					for (int i = 0; i < list.Count - 1; i++)
					{
						XP.EY segment = (XP.EY)list.UA(i);
						collector.V(owner, segment.U);
					}

					// The right child is deferred on the stack while the walk continues left, and
					// it is popped once the left path ends.
					if (node.vf.vc != null)
					{
						stack.R(node.vf);
					}

					node = node.ve.vc == null ? null : node.ve;
				}
			}
		}
	
		/// <summary>
		/// Writes this node and, when parentId is nonzero, an edge from parent to child in GML
		/// text, then recurses left then right with ids from NextId.
		/// </summary>
		private void WriteGml(MRA node, int id, int parentId, StringBuilder nodes, StringBuilder edges)
		{
			nodes.Append(new StringBuilder("\tnode\n\t[\n\t\tid\t").Append(id).Append("\n\t\tlabel\t\"").Append(node.ToString()).Append("\"\n\t]\n").ToString());

			if (parentId != 0)
			{
				edges.Append(new StringBuilder("\tedge\n\t[\n\t\tsource\t").Append(parentId).Append("\n\t\ttarget\t").Append(id).Append("\n\t\tlabel\t\"\"\n\t]\n").ToString());
			}

			parentId = id;
			MRA child = node.ve;
			if (child != null)
			{
				WriteGml(child, NextId(), parentId, nodes, edges);
			}

			child = node.vf;
			if (child != null)
			{
				WriteGml(child, NextId(), parentId, nodes, edges);
			}
		}

		internal class MRA
		{
			/// <summary>
			/// vb is the split value, vc and vd hold segments spanning it sorted by low and by
			/// high, and ve and vf are the left and right children.
			/// </summary>
			protected internal double vb;
			protected internal TRA vc;
			protected internal TRA vd;
			protected internal MRA ve;
			protected internal MRA vf;

			public MRA()
			{
				vb = 0.0;
				vc = null;
				vd = null;
				ve = null;
				vf = null;
			}

			public MRA(double abscissa, bool leaf)
				: this()
			{
				vb = abscissa;
				if (!leaf)
				{
					vc = new TRA(new IRA(true));
					vd = new TRA(new IRA(false));
				}
			}

			public virtual double L()
			{
				return vb;
			}

			public virtual void R(double value)
			{
				vb = value;
			}

			public virtual MRA R()
			{
				return ve;
			}

			public virtual void L(MRA value)
			{
				ve = value;
			}

			public virtual MRA W()
			{
				return vf;
			}

			public virtual void R(MRA value)
			{
				vf = value;
			}

			public virtual TRA S()
			{
				return vc;
			}

			public virtual void L(TRA value)
			{
				vc = value;
			}

			public virtual TRA U()
			{
				return vd;
			}

			public virtual void R(TRA value)
			{
				vd = value;
			}

			/// <summary>
			/// Returns true only when the segment was new to both lists. A segment that compares
			/// equal on key and id is rejected by TRA.L.
			/// </summary>
			public virtual bool L(XP.EY segment)
			{
				bool result = true;

				bool addedLow = vc.L(segment);
				bool addedHigh = vd.L(segment);

				if (addedLow)
				{
					if (addedHigh)
					{
						return result;
					}
				}

				result = false;

				return result;
			}

			/// <summary>
			/// Locates the segment in each list with IndexOf and returns true only when it was
			/// present in both.
			/// </summary>
			public virtual bool R(XP.EY segment)
			{
				bool result = true;

				int index = vc.IndexOf(segment);
				bool foundLow = (index >= 0);

				if (foundLow)
				{
					vc.SA(index);
				}

				index = vd.IndexOf(segment);
				bool foundHigh = (index >= 0);

				if (foundHigh)
				{
					vd.SA(index);
				}

				if (!foundLow || !foundHigh)
				{
					result = false;
				}

				return result;
			}

			public override string ToString()
			{
				StringBuilder text = new StringBuilder();

				text.Append("SV:  ").Append(L()).Append("\n");
				text.Append("IL:  ");

				TRA list = S();
				if (list != null)
				{
					for (int i = 0; i < list.Count; i++)
					{
						XP.EY segment = (XP.EY)list.UA(i);
						text.Append("[").Append(segment.R).Append(",")
							.Append(segment.L).Append("], ");
					}
					text.Length = text.Length - 2;
					text.Append("\n");
				}
				else
				{
					text.Append("empty\n");
				}

				text.Append("IR:  ");
				list = U();

				if (list != null)
				{
					for (int i = 0; i < list.Count; i++)
					{
						XP.EY segment = (XP.EY)list.UA(i);
						text.Append("[").Append(segment.R).Append(",")
							.Append(segment.L).Append("], ");
					}

					text.Length = text.Length - 2;
				}
				else
				{
					text.Append("empty");
				}

				return text.ToString();
			}
		}

		internal class IRA : IComparer
		{
			public const bool R = true;
			public const bool L = false;

			private bool byLow;

			public IRA(bool byLow)
			{
				this.byLow = byLow;
			}

			/// <summary>
			/// When byLow is set, orders by low ascending, then by id ascending. Otherwise it
			/// orders by high descending, then by id descending. Equal keys with different ids
			/// never tie, so identical ranges can coexist. Example, byLow: [1,5] id 3 against [1,4]
			/// id 7 gives -1.
			/// </summary>
			public virtual int Compare(object o1, object o2)
			{
				double high1 = ((XP.EY)o1).L;
				double high2 = ((XP.EY)o2).L;

				double low1 = ((XP.EY)o1).R;
				double low2 = ((XP.EY)o2).R;

				int id1 = ((XP.EY)o1).S;
				int id2 = ((XP.EY)o2).S;

				if (byLow)
				{
					if (low1 < low2)
					{
						return -1;
					}

					if (low1 > low2)
					{
						return 1;
					}

					if (id1 < id2)
					{
						return -1;
					}
					
					if (id1 > id2)
					{
						return 1;
					}

					return 0;
				}
				
				if (high1 > high2)
				{
					return -1;
				}

				if (high1 < high2)
				{
					return 1;
				}

				if (id1 < id2)
				{
					return 1;
				}
				
				if (id1 > id2)
				{
					return -1;
				}

				return 0;
			}
		}

		/// <summary>
		/// Linked stack of nodes: R(MRA) pushes, R() pops the newest, and L() reports emptiness
		/// from size.
		/// </summary>
		internal class VRA
		{
			private int size;
			private JRA top;

			public VRA()
			{
				size = 0;
				top = null;
			}

			public virtual void R(MRA node)
			{
				JRA previous = top;
				top = new JRA(node);

				top.R = previous;

				size++;
			}

			public virtual MRA R()
			{
				JRA entry = top;
				top = entry.R;
				size--;

				return entry.L;
			}

			public virtual bool L()
			{
				if (size > 0)
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// One stack cell, with R linking to the entry below and L holding the node.
		/// </summary>
		internal class JRA
		{
			protected internal JRA R;
			protected internal MRA L;

			public JRA()
			{
				R = null;
				L = null;
			}

			public JRA(MRA node)
			{
				this.R = null;
				this.L = node;
			}
		}

		/// <summary>
		/// List kept sorted by comparer, or by the elements' own CompareTo when comparer is null.
		/// </summary>
		internal class TRA : KRA
		{
			private const int DefaultCapacity = 1;

			private IComparer comparer;

			public TRA()
				: base(1)
			{
				comparer = null;
			}

			public TRA(IComparer comparer)
				: base(1)
			{
				this.comparer = comparer;
			}

			/// <summary>
			/// Inserts at the insertion point decoded from a negative search result. An element
			/// that compares equal is not added again, and false is returned.
			/// </summary>
			public virtual bool L(object item)
			{
				int i = R(item);
				if (i < 0)
				{
					i = -(i + 1);
					K(i, item);
					return true;
				}

				return false;
			}

			public override bool Remove(object o)
			{
				int i = R(o);
				if (i > -1)
				{
					SA(i);
					return true;
				}

				return false;
			}

			/// <summary>
			/// Binary search that returns the matching index, or -(insertion point + 1) when
			/// nothing matches. For [2,5,9] searching 6, low moves to 2, high drops to 1, and the
			/// result is -3, which L turns back into insertion index 2.
			/// </summary>
			public virtual int R(object item)
			{
				int low = 0;
				int high = Count - 1;
				int middle;

				while (low <= high)
				{
					middle = (low + high) / 2;
					
					object o = UA(middle);

					int result;
					if (comparer == null)
					{
						result = ((IComparable)o).CompareTo(item);
					}
					else
					{
						result = comparer.Compare(o, item);
					}

					if (result < 0)
					{
						low = middle + 1;
					}
					else if (result > 0)
					{
						high = middle - 1;
					}
					else
					{
						return middle;
					}
				}

				return -(low + 1);
			}
		}
	}
}
