/*
 * Lists the simple paths between two graph nodes with an iterative depth-first search, and
 * provides integer and geometric predicates for homogeneous points that can fall back to exact
 * arithmetic. KDT.S drains an ODT iterator. The ODT constructor first asks KDT.S for a per-edge
 * map of edges that cannot lie on a wanted path; ST then seeds the search and fetches the first
 * path, so L, QT and J work right after construction. DDT builds points from doubles as BDT
 * homogeneous coordinates and answers orientation and ordering questions in doubles with an error
 * bound, switching to exact CDT arithmetic when the bound is too wide. BDT keeps a value in a long
 * while sums and products provably fit, and promotes it to VET otherwise; FDT wraps angles into
 * [0, 2π).
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace A
{
	/// <summary> Enumerates the simple paths between two nodes of a graph, or the simple cycles
	/// through a node if both nodes are the same.
	/// </summary>
	sealed class KDT
	{
		/// <summary> Returns all paths found by the path iterator.
		/// </summary>
		/// <param name="g">A graph.
		/// </param>
		/// <param name="v1">The start node.
		/// </param>
		/// <param name="v2">The end node.
		/// </param>
		/// <param name="directed">Whether edges are only traversed in their direction.
		/// </param>
		/// <param name="context">Decides whether a found path is accepted, or null to accept all.
		/// </param>
		/// <returns> An array of paths.
		/// </returns>
		internal static OD[] S(zaldaNia.jalsaTro.Algorithms.Graph g, VE v1, VE v2, bool directed, KA context)
		{
			// Each accepted path becomes one list entry. QT is the current path, and J moves on. L
			// turns false once the search runs out, so an empty result gives an empty array rather
			// than null.
			GET list = new GET();
			UB it = new ODT(g, v1, v2, directed, context);
			while (it.L)
			{
				list.F(it.QT);
				it.J();
			}
			
			// The list's entries are copied into a new array whose length matches the number of
			// collected paths.
			return (OD[]) (System.Array) list.LT(new OD[list.get_Count()]);
		}
		/// <summary> Returns an iterator over the paths between two nodes.
		/// </summary>
		/// <param name="g">A graph.
		/// </param>
		/// <param name="v1">The start node.
		/// </param>
		/// <param name="v2">The end node.
		/// </param>
		/// <param name="directed">Whether edges are only traversed in their direction.
		/// </param>
		/// <returns> An iterator.
		/// </returns>
		internal static UB T(zaldaNia.jalsaTro.Algorithms.Graph g, VE v1, VE v2, bool directed)
		{
			// With a null filter, FindNextPath accepts every path the search reaches.
			return new ODT(g, v1, v2, directed, null);
		}
		/// <summary>
		/// Builds a per-edge flag map of edges that cannot lie on any simple path from source to
		/// target. The iterator skips flagged edges, which prunes whole dead branches of the
		/// search.
		/// </summary>
		internal static FD S(zaldaNia.jalsaTro.Algorithms.Graph graph, VE source, VE target, bool directed)
		{
			// The map is sized by TQ and keyed by edges, unlike the node maps sized by VT.
			MD excluded = EKZ.T(new bool[graph.TQ]);
			if (directed)
			{
				MarkEdgesOutsideStrongComponent(graph, source, target, excluded);
			}
			else
			{
				MarkEdgesOutsideBiconnectedComponents(graph, source, target, excluded);
			}
			return excluded;
		}
		
		private static void MarkEdgesOutsideStrongComponent(zaldaNia.jalsaTro.Algorithms.Graph graph, VE source, VE target, MD excluded)
		{
			// The edge target→source closes every source→target path into a cycle. Each edge on
			// such a path therefore shares one strong component with both ends.
			TD closingEdge = graph.BT(target, source);
			ZE components = EKZ.S(new int[graph.VT]);
			// Component ids are filled in while the closing edge is present.
			ED.P(graph, components);
			graph.YT(closingEdge);
			int sourceComponent = components.P(source);
			int targetComponent = components.P(target);
			for (KD edges = graph.BQ(); edges.L; edges.J())
			{
				TD edge = edges.IT;
				// If source and target end up in different components, no directed path joins
				// them, so every edge is flagged. Otherwise only edges with both ends in the
				// source's component are kept.
				if (targetComponent != sourceComponent
				    || components.P(edge.L) != sourceComponent
				    || components.P(edge.J) != sourceComponent)
				{
					excluded.D(edge, true);
				}
			}
		}
		
		/// <summary>
		/// An edge can be on a simple source–target path only if its biconnected component is one
		/// that some source–target path passes through. One path is enough to find those
		/// components.
		/// </summary>
		private static void MarkEdgesOutsideBiconnectedComponents(zaldaNia.jalsaTro.Algorithms.Graph graph, VE source, VE target, MD excluded)
		{
			MD components = EKZ.T(new int[graph.TQ]);
			// Unlike the directed case, this map holds one component id per edge.
			ED.I(graph, components);
			OD path;
			if (target != source)
			{
				// Any single undirected path is used; its edges' component ids mark the components
				// that are allowed.
				path = NA.S(graph, source, target, false);
			}
			else
			{
				path = new OD(source.YT());
			}
			// Collects the component ids met along the path; repeats do no harm because only
			// membership is tested below.
			UIZ pathComponents = new GUZ();
			for (KD pathEdges = path.PQ(); pathEdges.L; pathEdges.J())
			{
				pathComponents.F(components.P(pathEdges.IT));
			}
			for (KD edges = graph.BQ(); edges.L; edges.J())
			{
				TD edge = edges.IT;
				// Edges whose component does not occur on the path are flagged.
				if (!pathComponents.Contains(components.P(edge)))
				{
					excluded.D(edge, true);
				}
			}
		}
		
		/// <summary> An iterator that yields one path per step using a depth-first search.
		/// </summary>
		internal class ODT:UB
		{
			/// <summary>
			/// Resets all search state: every node unvisited, one edge cursor per node, and the
			/// source on the stack and marked visited. ST must run after excludedEdges, uh, T, Q
			/// and Z are set, because FindNextPath reads them.
			/// </summary>
			public virtual void  ST()
			{
				visited = EKZ.S(new bool[uh.VT]);
				edgeCursors = EKZ.S((System.Object[]) new KD[uh.VT]);
				JD it = uh.CQ();
				while (it.L)
				{
					VE v = it.WT;
					// A directed search uses XT for each node's cursor, otherwise YT. Each node
					// has one shared cursor, so its position survives while the search is deeper
					// in the graph.
					edgeCursors.R(v, Z?v.XT():v.YT());
					it.J();
				}
				stack = new TA();
				visited.D(T, true);
				stack.TT(T);
				path = new OD();
				// The first path is computed eagerly, so L already tells whether any path exists.
				G = FindNextPath();
			}
			
			/// <summary>
			/// Replaces the current path with the next one; null means the search is finished.
			/// </summary>
			public virtual void  J()
			{
				G = FindNextPath();
			}
			
			
			/// <summary>
			/// Iterative depth-first search. The stack holds nodes whose cursor is still to be
			/// resumed, and path holds the edges from the source to current. Each call resumes
			/// where the previous one returned.
			/// </summary>
			private OD FindNextPath()
			{
				// Each pass pops a node and continues scanning its edges from the cursor's saved
				// position.
				while (!stack.J)
				{
					VE current = stack.VQ();
					KD cursor = (KD) edgeCursors.K(current);
					while (true)
					{
						// All edges of current are used up: the search backtracks by removing the
						// edge that reached current and unmarking current.
						if (!cursor.L)
						{
							if (!path.J)
							{
								path.YT(path.HT);
							}
							visited.D(current, false);
							// The cursor is reset so that reaching this node later along another
							// route scans all its edges again.
							cursor.ST();
							break;
						}
						TD edge = cursor.IT;
						if (excludedEdges != null && excludedEdges.F(edge))
						{
							cursor.J();
							continue;
						}
						VE opposite = edge.V(current);
						// The target is never marked visited on the way down, so reaching it
						// always ends a path instead of extending one.
						if (opposite != Q)
						{
							if (visited.F(opposite))
							{
								cursor.J();
								continue;
							}
							visited.D(opposite, true);
							// The parent is pushed so its cursor resumes after the child's branch
							// is exhausted. The loop then moves straight to the child without
							// pushing it.
							stack.TT(current);
							path.F(edge);
							cursor.J();
							cursor = (KD) edgeCursors.K(opposite);
							current = opposite;
							continue;
						}
						// When looking for cycles, returning to the start through the same edge
						// that left it would go out and back along one edge, so that edge is
						// skipped.
						if (T == Q && !path.J && edge == path.RQ())
						{
							cursor.J();
							continue;
						}
						path.F(edge);
						cursor.J();
						// A rejected path does not stop the search: its closing edge is removed
						// and scanning continues.
						if (pathFilter == null || pathFilter.T(path))
						{
							// Current is pushed back so the next call resumes its cursor. The copy
							// is returned, and the closing edge is removed so path again matches
							// the stack.
							stack.TT(current);
							OD found = new OD(path);
							path.GT();
							return found;
						}
						path.GT();
					}
				}
				// The stack is empty, so every branch has been explored; G becomes null and L
				// false.
				return null;
			}
			
			public virtual System.Object QT
			{
				get
				{
					return G;
				}
				
			}
			public virtual bool L
			{
				get
				{
					return (G != null);
				}
				
			}

            /// <summary>
            /// Counts by running a fresh iterator with no filter from the start. The result ignores
            /// both pathFilter and this iterator's position, and each call repeats the whole
            /// search.
            /// </summary>
            public virtual int ZT
            {
                get
                {
                    int count = 0;
                    UB iter = new ODT(uh, T, Q, Z, null);
                    while (iter.L)
                    {
                        count++;
                        iter.J();
                    }
                    return count;
                }
            }

            public virtual void TT()
			{
				throw new System.NotSupportedException();
			}
			public virtual void  V()
			{
				throw new System.NotSupportedException();
            }

            internal readonly zaldaNia.jalsaTro.Algorithms.Graph uh;
            internal readonly VE T, Q;
            internal readonly bool Z;
            /// <summary>
            /// Current path, or null once exhausted; L and QT read it.
            /// </summary>
            internal OD G;
            private OD path;
            private TA stack;
            private ZE visited;
            /// <summary>
            /// Maps each node to its edge cursor, created in ST and rewound on backtrack.
            /// </summary>
            private ZE edgeCursors;
            private KA pathFilter;
            /// <summary>
            /// Edges flagged by KDT.S; FindNextPath never follows them.
            /// </summary>
            private FD excludedEdges;

            internal ODT(zaldaNia.jalsaTro.Algorithms.Graph graph, VE source, VE target, bool directed, KA filter)
            {
                // Any null graph or end node is rejected before work on the graph begins.
                if (graph == null || source == null || target == null)
                {
                    throw new ArgumentException("Arguments need to be non-null");
                }
                // Computed before ST runs, since the first path is found inside ST.
                excludedEdges = KDT.S(graph, source, target, directed);
                uh = graph;
                this.T = source;
                this.Q = target;
                this.Z = directed;
                pathFilter = filter;
                ST();
            }
        }
    }


    /// <summary> Utility class containing static methods for angle arithmetics.
    /// </summary>
    internal class FDT
    {
        /// <summary> Adds two angles and brings the sum back into [0, 2*pi) by at most one turn. 
        /// </summary>
        /// <param name="first">An angle.
        /// </param>
        /// <param name="second">An angle.
        /// </param>
        /// <returns> The sum of the angles.
        /// </returns>
        public static double S(double first, double second)
        {
            // Corrects by one turn at most, so the result lies in [0, 2π) only when the sum is in
            // [-2π, 4π). For example, 5 + 2 = 7 becomes about 0.717, but 10 + 10 = 20 stays above
            // 2π.
            double sum = first + second;
            if (sum >= 6.283185307179586)
            {
                sum -= 6.283185307179586;
            }
            if (sum < 0.0)
            {
                sum += 6.283185307179586;
            }
            return sum;
        }

        /// <summary> Normalizes an angle to a value in [0, 2*pi). 
        /// </summary>
        /// <param name="angle">An angle.
        /// </param>
        /// <returns> The angle modulo 2*pi.
        /// </returns>
        public static double S(double angle)
        {
            // For any input, one floor step gives [0, 2π). For example, -1 gives -1 -
            // 2π·floor(-0.159) = -1 + 2π ≈ 5.283.
            double a = 6.283185307179586;
            return angle - a * System.Math.Floor(angle / a);
        }
    }

    /// <summary> An integer that is held in a long while it fits and switches to an
    /// arbitrary precision integer when an operation could overflow.
    /// </summary>
    internal class BDT : CDT
    {
        /// <summary>
        /// Adds two values, staying in a long only when the result is proven to fit.
        /// </summary>
        public virtual CDT H(CDT summand)
        {
            BDT other = (BDT) summand;
            // Both values fit in a long; check whether their sum does too.
            if (uk && other.uk)
            {
                // With different signs, or one value zero, the magnitude of the sum cannot exceed
                // either input, so it cannot overflow.
                if (sign != other.sign)
                {
                    return new BDT(Z + other.Z);
                }
                // Two positive values each below 2^62 − 1 sum to less than 2^63 − 2, which still
                // fits.
                if (sign > 0 && Z < Omega && other.Z < Omega)
                {
                    return new BDT(Z + other.Z);
                }
                if (sign < 0 && Z > OmegaMinus && other.Z > OmegaMinus)
                {
                    return new BDT(Z + other.Z);
                }
            }
            // Any other case, including either value already being big, uses VET. The VET
            // constructor stores the result back in a long if it fits.
            return new BDT(AsBig().T(other.AsBig()));
        }
        /// <summary>
        /// Subtraction follows the same rules as addition with the sign of the subtrahend flipped.
        /// </summary>
        public virtual CDT W(CDT subtrahend)
        {
            BDT other = (BDT) subtrahend;
            if (uk && other.uk)
            {
                // Values of the same sign subtract to something no larger in magnitude, so the
                // result fits.
                if (sign == other.sign)
                {
                    return new BDT(Z - other.Z);
                }
                if (sign > 0 && Z < Omega && other.Z > OmegaMinus)
                {
                    return new BDT(Z - other.Z);
                }
                if (sign < 0 && Z > OmegaMinus && other.Z < Omega)
                {
                    return new BDT(Z - other.Z);
                }
            }
            return new BDT(AsBig().Z(other.AsBig()));
        }
        /// <summary>
        /// Multiplies, staying in a long when the operands' bit lengths add up to less than 64.
        /// </summary>
        public virtual CDT O(CDT factor)
        {
            BDT other = (BDT) factor;
            // The sum of leading zeros exceeds 64 only if the bit lengths sum to under 64, so the
            // product is below 2^63. For example, 2^31 has 32 leading zeros and 2^30 has 33; the
            // total is 65 and the product 2^61 fits.
            if (uk && other.uk && LeadingZeroCount() + other.LeadingZeroCount() > 64)
            {
                return new BDT(Z * other.Z);
            }
            return new BDT(AsBig().S(other.AsBig()));
        }

        /// <summary>
        /// Counts leading zero bits of |Z| in a 64-bit word by binary search over shifts of 32, 16,
        /// 8, 4 and 2. The result is cached in U.
        /// </summary>
        private int LeadingZeroCount()
        {
            // U is −1 until the first call, then holds the cached count.
            if (U >= 0)
            {
                return U;
            }
            long value = System.Math.Abs(Z);
            if (value == 0L)
            {
                U = 64;
                return U;
            }
            int count = 64;
            long shifted = value >> 32;
            if (shifted != 0L)
            {
                count -= 32;
                value = shifted;
            }
            shifted = value >> 16;
            if (shifted != 0L)
            {
                count -= 16;
                value = shifted;
            }
            shifted = value >> 8;
            if (shifted != 0L)
            {
                count -= 8;
                value = shifted;
            }
            shifted = value >> 4;
            if (shifted != 0L)
            {
                count -= 4;
                value = shifted;
            }
            shifted = value >> 2;
            if (shifted != 0L)
            {
                count -= 2;
                value = shifted;
            }
            // By now value is 1, 2 or 3. Two bits cost 2 more zeros, and one bit costs 1. For
            // example, 5 (101b) reaches value 1 with count 62 and gives 61 = 64 − 3.
            if ((value >> 1) != 0L)
            {
                U = count - 2;
            }
            else
            {
                U = (int)(count - value);
            }
            return U;
        }
        public virtual int K()
        {
            if (!uk)
            {
                return AsBig().Q();
            }
            return sign;
        }
        public virtual CDT F()
        {
            if (!uk)
            {
                return new BDT(AsBig().S());
            }
            return new BDT(- Z);
        }
        public virtual int M(System.Object other)
        {
            BDT b = (BDT) other;
            if (uk && b.uk)
            {
                return LV.W(Z, b.Z);
            }
            return AsBig().Q(b.AsBig());
        }
        public virtual double P()
        {
            if (uk)
            {
                return Z;
            }
            return AsBig().T();
        }
        /// <summary>
        /// Equality needs the same storage mode. The VET constructor moves values that fit into a
        /// long, so a value does not normally exist in both modes.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }
            if (!(obj is BDT))
            {
                return false;
            }
            BDT c = (BDT) obj;
            // A long-held value and a big-held value are treated as unequal without comparing
            // magnitudes.
            if (uk != c.uk)
            {
                return false;
            }
            if (uk)
            {
                return Z == c.Z;
            }
            return AsBig().Equals(c.AsBig());
        }
        /// <summary>
        /// Hashing always goes through VET, so equal values hash alike whichever mode holds them.
        /// </summary>
        public override int GetHashCode()
        {
            return AsBig().GetHashCode();
        }
        public override string ToString()
        {
            if (!uk)
            {
                return AsBig().ToString();
            }
            if (sign >= 0)
            {
                return System.Convert.ToString(Z, 16);
            }
            return "-" + System.Convert.ToString(- Z, 16);
        }
        /// <summary>
        /// Both bounds are 2^62 − 1 in magnitude, so two values under it can be added without
        /// leaving the long range.
        /// </summary>
        private const long Omega = (1L << 62) - 1;

        private const long OmegaMinus = - ((1L << 62) - 1);

        /// <summary>
        /// True when the value lives in Z; otherwise Z and sign are placeholders and VET is
        /// authoritative.
        /// </summary>
        internal readonly bool uk;

        internal readonly long Z;

        private readonly int sign;

        /// <summary>
        /// Big form of the value, created lazily by AsBig even for long-held values.
        /// </summary>
        internal VET I;

        /// <summary>
        /// Cached leading-zero count; −1 means not computed yet.
        /// </summary>
        internal int U = - 1;

        internal BDT(long value)
        {
            I = null;
            uk = true;
            Z = value;
            sign = (value != 0?(value > 0?1:- 1):0);
        }

        /// <summary>
        /// A VET that fits into a long is stored in Z so later operations can take the fast paths.
        /// </summary>
        internal BDT(VET value)
        {
            I = value;
            if (value.Z())
            {
                uk = true;
                Z = value.U();
                sign = (Z != 0?(Z > 0?1:- 1):0);
            }
            else
            {
                // Z = 1 and sign = 0 are placeholders; K and Q read the VET instead.
                uk = false;
                Z = 1;
                sign = 0;
            }
        }

        private VET AsBig()
        {
            if (I == null)
            {
                I = VET.T(Z);
            }
            return I;
        }

        internal virtual int Q()
        {
            if (I == null)
            {
                return sign;
            }
            return I.Q();
        }
    }

    /// <summary> An implmentation of a predicate factory that makes use of double precision
    /// floating point numbers.
    /// </summary>
    internal class DDT : MDT
    {
        /// <summary>
        /// One shared instance, returned by S.
        /// </summary>
        private static readonly DDT instance = new DDT();
        /// <summary>
        /// 2^-52, the spacing of doubles near 1, used to scale the rounding-error bounds below.
        /// </summary>
        private static readonly double Epsilon = System.Math.Pow(0.5, 52);
        private static readonly System.Collections.IComparer lexicographicComparer = new XDT();
        private static readonly System.Collections.IComparer xComparer = new YDT();
        private static readonly System.Collections.IComparer yComparer = new PDT();
        private static readonly System.Collections.IComparer lineComparer = new RDT();

        [System.Runtime.CompilerServices.SpecialName]
        public static DDT S()
        {
            return instance;
        }

        /// <summary>
        /// ADT.T gives a position code for the point; only a positive code counts as a hit.
        /// </summary>
        public virtual bool QT(EDT[] polygon, EDT point)
        {
            ADT shape = new ADT(polygon, true, this);
            int position = shape.T(point);
            return (position > 0);
        }

        /// <summary>
        /// Converts to Cartesian by dividing by the weight, which EDT keeps positive.
        /// </summary>
        public virtual double U(EDT point)
        {
            return point.T()/point.Z();
        }

        public virtual double H(EDT point)
        {
            return point.Q()/point.Z();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual System.Collections.IComparer TT()
        {
            return lineComparer;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual System.Collections.IComparer F()
        {
            return lexicographicComparer;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual System.Collections.IComparer M()
        {
            return xComparer;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual System.Collections.IComparer P()
        {
            return yComparer;
        }

        /// <summary>
        /// Orientation of three homogeneous points in doubles, with exact arithmetic as a fallback.
        /// For example, (0,0,1), (1,0,1), (0,1,1) give product 1 and a tiny bound, so the result is
        /// 1, a counterclockwise turn.
        /// </summary>
        public virtual int R(EDT first, EDT second, EDT third)
        {
            double ax = first.T();
            double ay = first.Q();
            double aw = first.Z();
            double bx = second.T();
            double by = second.Q();
            double bw = second.Z();
            double cx = third.T();
            double cy = third.Q();
            double cw = third.Z();
            double ayBw = ay*bw;
            double byAw = by*aw;
            double axCw = ax*cw;
            double cxAw = cx*aw;
            double axBw = ax*bw;
            double bxAw = bx*aw;
            double ayCw = ay*cw;
            double cyAw = cy*aw;
            // This is the 2D cross product of the Cartesian points scaled by aw²·bw·cw. Weights
            // are positive, so the sign is unchanged and no division is needed.
            double product = (axBw - bxAw)*(ayCw - cyAw) - (ayBw - byAw)*(axCw - cxAw);
            ayBw = System.Math.Abs(ayBw);
            byAw = System.Math.Abs(byAw);
            axCw = System.Math.Abs(axCw);
            cxAw = System.Math.Abs(cxAw);
            axBw = System.Math.Abs(axBw);
            bxAw = System.Math.Abs(bxAw);
            ayCw = System.Math.Abs(ayCw);
            cyAw = System.Math.Abs(cyAw);
            // Bounds the rounding error of product from the magnitudes of its terms. A product
            // outside ±bound has a certain sign.
            double bound = 40.0*((ayBw + byAw)*(axCw + cxAw) + (axBw + bxAw)*(ayCw + cyAw))*Epsilon;
            if (product > bound)
            {
                return 1;
            }
            if (product < - bound)
            {
                return - 1;
            }
            // The result is undecided, but the bound is below 1, so it is taken as 0 without exact
            // arithmetic.
            if (bound < 1.0)
            {
                return 0;
            }
            return S(first, second, third);
        }

        /// <summary>
        /// Computes the same determinant as R in exact CDT arithmetic, written as two products
        /// compared with M, so its sign agrees with R's fast path whenever that path decides.
        /// </summary>
        protected virtual int S(EDT first, EDT second, EDT third)
        {
            CDT ax = first.I();
            CDT ay = first.G();
            CDT aw = first.S();
            CDT bx = second.I();
            CDT by = second.G();
            CDT bw = second.S();
            CDT cx = third.I();
            CDT cy = third.G();
            CDT cw = third.S();
            // dx and dy are the weight-scaled differences b − a; the cross-multiplication keeps
            // every value integral.
            CDT dx = bx.O(aw).W(ax.O(bw));
            CDT dy = by.O(aw).W(ay.O(bw));
            return dy.O(ax.O(cw).W(cx.O(aw))).M(dx.O(ay.O(cw).W(cy.O(aw))));
        }

        public virtual LDT ST(EDT start, EDT end)
        {
            return new LDT(start, end, this);
        }

        public virtual EDT K(AB point)
        {
            return O(point.S, point.T);
        }

        /// <summary>
        /// Builds an exact point with x = xNumerator/xDenominator and y likewise over a shared
        /// weight. Only the integer HUZ.Q takes from value·100 survives, so detail finer than 1/100
        /// is lost.
        /// </summary>
        public virtual EDT O(double x, double y)
        {
            // Each coordinate becomes a fraction over 100, reduced by its gcd. For example, with
            // 50 and 25 as the scaled values, 0.5 becomes 1/2 and 0.25 becomes 1/4.
            long[] xFraction = S(ToFraction(x, 100));
            long[] yFraction = S(ToFraction(y, 100));
            // With denominators 2 and 4 the gcd is 2, so xScale = 1 and yScale = 2. The point is
            // (1·2, 1·1, 1·4), which is 0.5 and 0.25 again.
            long divisor = S(xFraction[1], yFraction[1]);
            CDT xNumerator = CreateNumber(xFraction[0]);
            CDT xScale = CreateNumber(xFraction[1] / divisor);
            CDT yNumerator = CreateNumber(yFraction[0]);
            CDT yScale = CreateNumber(yFraction[1] / divisor);
            // The weight is the least common multiple of both denominators, keeping the
            // coordinates small.
            return new EDT(xNumerator.O(yScale), yNumerator.O(xScale), xScale.O(CreateNumber(yFraction[1])));
        }

        private static CDT CreateNumber(long value)
        {
            return new BDT(value);
        }

        public virtual int D(LDT line, EDT point)
        {
            return R(line.Z(), line.T(), point);
        }

        public virtual bool L(EDT first, EDT second, EDT third)
        {
            return (R(first, second, third) < 0);
        }

        public virtual bool J(EDT first, EDT second, EDT third)
        {
            return (R(first, second, third) > 0);
        }

        public virtual bool V(EDT first, EDT second, EDT third)
        {
            return (R(first, second, third) == 0);
        }

        public virtual AB W(EDT point)
        {
            return new AB(U(point), H(point));
        }

        /// <summary>
        /// Reduces a fraction in place. Abs keeps the denominator positive, because the gcd below
        /// takes its sign from the inputs.
        /// </summary>
        internal static long[] S(long[] fraction)
        {
            // For example, −50/100 has gcd −50, and with Abs it becomes −1/2. A zero numerator
            // reduces to 0/1.
            long a = System.Math.Abs(S(fraction[0], fraction[1]));
            fraction[0] = fraction[0]/a;
            fraction[1] = fraction[1]/a;
            return fraction;
        }

        /// <summary>
        /// Euclid's algorithm. C# % follows the dividend's sign, so the result can be negative, and
        /// gcd(0, n) = n.
        /// </summary>
        internal static long S(long first, long second)
        {
            long a;
            while (true)
            {
                if (second == 0)
                {
                    return first;
                }
                a = first;
                first = second;
                second = a%second;
            }
        }

        /// <summary>
        /// The denominator is fixed at 100 by every caller shown.
        /// </summary>
        private static long[] ToFraction(double value, int denominator)
        {
            long[] a = new long[1 + 1];
            a[0] = HUZ.Q(value*denominator);
            a[1] = denominator;
            return a;
        }

        /// <summary>
        /// Orders points by x, comparing x1·w2 with x2·w1 so no division is needed.
        /// </summary>
        internal class YDT : System.Collections.IComparer, LV.CV
        {
            public virtual int Compare(object a, object b)
            {
                EDT first = (EDT) a;
                EDT second = (EDT) b;
                double left = first.T()*second.Z();
                double right = second.T()*first.Z();
                double difference = left - right;
                left = System.Math.Abs(left);
                right = System.Math.Abs(right);
                // If the difference lies outside the error bound, its sign is certain; otherwise
                // the comparison falls through.
                double bound = 4*(left + right)*DDT.Epsilon;
                if (difference > bound)
                {
                    return 1;
                }
                if (difference < - bound)
                {
                    return - 1;
                }
                // A bound below 1 is treated as equal; only larger bounds pay for the exact
                // products.
                if (bound < 1.0)
                {
                    return 0;
                }
                // Exact cross-multiplied comparison, valid because weights are positive.
                CDT exactLeft = first.I().O(second.S());
                CDT exactRight = second.I().O(first.S());
                return exactLeft.M(exactRight);
            }
        }

        internal class PDT : System.Collections.IComparer, LV.CV
        {
            public virtual int Compare(object a, object b)
            {
                EDT first = (EDT) a;
                EDT second = (EDT) b;
                double left = first.Q()*second.Z();
                double right = second.Q()*first.Z();
                double difference = left - right;
                left = System.Math.Abs(left);
                right = System.Math.Abs(right);
                double bound = 4*(left + right)*DDT.Epsilon;
                if (difference > bound)
                {
                    return 1;
                }
                if (difference < - bound)
                {
                    return - 1;
                }
                if (bound < 1.0)
                {
                    return 0;
                }
                CDT exactLeft = first.G().O(second.S());
                CDT exactRight = second.G().O(first.S());
                return exactLeft.M(exactRight);
            }
        }

        /// <summary>
        /// Orders points by x, then by y, using the same filtered then exact scheme as the
        /// single-axis comparers.
        /// </summary>
        internal class XDT : System.Collections.IComparer, LV.CV
        {
            public virtual int Compare(object a, object b)
            {
                EDT first = (EDT) a;
                EDT second = (EDT) b;
                double left = first.T()*second.Z();
                double right = second.T()*first.Z();
                double difference = left - right;
                left = System.Math.Abs(left);
                right = System.Math.Abs(right);
                double bound = 4*(left + right)*DDT.Epsilon;
                if (difference > bound)
                {
                    return 1;
                }
                if (difference < - bound)
                {
                    return - 1;
                }
                // x is treated as equal, so y decides. If y is also undecided with a wide bound,
                // the exact path below redoes both coordinates.
                if (bound < 1.0)
                {
                    double top = first.Q()*second.Z();
                    double bottom = second.Q()*first.Z();
                    difference = top - bottom;
                    top = System.Math.Abs(top);
                    bottom = System.Math.Abs(bottom);
                    bound = 4*(top + bottom)*DDT.Epsilon;
                    if (difference > bound)
                    {
                        return 1;
                    }
                    if (difference < - bound)
                    {
                        return - 1;
                    }
                    if (bound < 1.0)
                    {
                        return 0;
                    }
                }
                // Reached when x was undecided with a bound of at least 1, or y was. The exact x
                // comparison runs first, and y breaks ties.
                CDT exactLeft = first.I().O(second.S());
                CDT exactRight = second.I().O(first.S());
                int result = exactLeft.M(exactRight);
                if (result != 0)
                {
                    return result;
                }
                CDT exactTop = first.G().O(second.S());
                CDT exactBottom = second.G().O(first.S());
                return exactTop.M(exactBottom);
            }
        }

        /// <summary>
        /// Orders lines by the ratio G/Q. A zero Q sorts after every nonzero one, and two zeros
        /// compare equal.
        /// </summary>
        internal class RDT : System.Collections.IComparer, LV.CV
        {
            public virtual int Compare(object a, object b)
            {
                LDT first = (LDT) a;
                LDT second = (LDT) b;
                CDT firstDenominator = first.Q();
                CDT secondDenominator = second.Q();
                CDT firstNumerator = first.G();
                CDT secondNumerator = second.G();
                bool firstZero = firstDenominator.K() == 0;
                bool secondZero = secondDenominator.K() == 0;
                if (!firstZero && !secondZero)
                {
                    int result = firstNumerator.O(secondDenominator).M(secondNumerator.O(firstDenominator));
                    // Cross-multiplying by denominators of opposite signs flips the inequality, so
                    // the result is negated. For example, 1/2 against 3/−4 compares −4 with 6,
                    // giving −1, which is flipped to 1 because 0.5 > −0.75.
                    if (firstDenominator.K()*secondDenominator.K() < 0)
                    {
                        return - result;
                    }
                    return result;
                }
                if (firstZero && secondZero)
                {
                    return 0;
                }
                // Exactly one denominator is zero here; that line is the greater one.
                return firstZero ? 1 : - 1;
            }
        }
    }
}
