/*
 * Lays out a rooted tree by subtree contours and adds helpers for tree layout: a node comparer, a
 * wrapping node placer, a rotated bounding box, placement lookups, a set-style collection base and
 * collection factories. Ben.oE first rejects graphs that are not trees. It then applies the
 * comparer to each node's entries and builds a contour per node bottom-up in W. Finally K and C
 * turn the offsets stored in those contours into x coordinates from the root down. The contours
 * live in a node map taken from the graph at the start of oE and returned through NC at its end.
 */
using BM = zaldaNia.jalsaTro.Algorithms.Bucket;
using BeF = zaldaNia.jalsaTro.Algorithms.__;
using Ue = zaldaNia.jalsaTro.Algorithms.jalsaTro.layout.Labeling.LabelLayouts._;
using xr = zaldaNia.jalsaTro.Algorithms.jalsaTro.layout.Tree.NodeOrderComparer;
using rH = zaldaNia.jalsaTro.Algorithms.Graph;
using rr = zaldaNia.jalsaTro.Algorithms.EdgeList;
using Bz = zaldaNia.jalsaTro.Algorithms.Node;
namespace M
{
	using System;
	using System.Collections;
	using zaldaNia.jalsaTro.Algorithms;
	using zaldaNia.jalsaTro.Algorithms.jalsaTro.layout.Tree;
	using zaldaNia.jalsaTro.Algorithms.Router.Polygon;

	internal sealed partial class Ben:Iy
	{
        /// <summary>
        /// The default comparer is a BeM; setting Comparer to null skips the ordering step V() in
        /// oE.
        /// </summary>
        public Ben()
        {
            cjt = new BeM();
        }

        public IComparer Comparer
        {
            get
            {
                return cjt;
            }
            set
            {
                cjt = value;
            }
        }

        public int NodeDistance
        {
            get
            {
                return P;
            }
            set
            {
                P = value;
            }
        }

        public int Mode
        {
            get
            {
                return cjv;
            }
            set
            {
                cjv = value;
            }
        }

        public double MinimumNodeDistance
		{
			get
			{
				return this.E;
			}
			set
			{
				this.E = value;
			}
		}

        public double MinChildSpace
		{
			get
			{
				return this.s;
			}
			set
			{
				this.s = value;
			}
		}

		public override bool oX(rH graph)
		{
			return qU.W((zaldaNia.jalsaTro.Algorithms.Graph)graph);
		}

		public override void oE(rH graph)
		{
			if (!oX(graph))
			{
				throw new InvalidGraphStructureException("Graph is not a tree");
			}
		    // The queue is taken before layout. The graph goes into q and the node map into cju
		    // before any helper runs, because V, W, K and C read these fields.
		    var queue = qU.x(graph);
		    this.q = graph;
			this.M = new xr(graph);
			Sn.S(graph);
			this.cju= graph.Mr();
			// When graph.x is true, ordering and coordinate steps are skipped, but the queue is
			// still drained and the map still returned.
			if (!((zaldaNia.jalsaTro.Algorithms.Graph)graph).x)
			{
				V();
				rF subtreeRoot = this.M.b();
				W(subtreeRoot);
				K(this.M);
				G(this.M);
			}
			// Each queued node is passed, with graph.gq of it, to Sn.j and then to graph.K; the
			// contour map is handed back to NC last.
			while (!((BM)queue).m)
			{
				Bz root = queue.T();
				Sn.j(graph.gq(root));
				graph.K(root);
			}
			graph.NC(cju);
		}

		private void V()
		{
			if (cjt != null)
			{
				for (var sector = q.Mg(); sector.I; sector.X())
				{
				    sector.a.O(cjt);
				}
			}
		}

		private BM[] S(xr noc)
		{
		    // There is one bucket per level, noc.c() of them. p fills them in preorder with the
		    // root at depth 0, so lists[d] ends with the nodes at depth d in child order.
		    var lists = new BM[noc.c()];
			for (var index = (0); index < lists.Length; index++)
			{
			    lists[index] = new BM();
			}
			noc.b();
			p(noc.b(), (0), lists);
			return lists;
		}

		private void p(rF node, int depth, BM[] lists)
		{
			lists[depth].x(node);
		    for (var children = node.L(); children.I; children.X())
			{
				p(children.a, ((depth)+1), lists);
			}
		}

		private void K(xr noc)
		{
			rF root = noc.b();
			// The root gets x 0. C then places each child at its parent's x plus the child's
			// contour offset I, parent before children, so the relative offsets from W become
			// absolute.
			q.x(root, 0L, q.S(root));
			C(root);
		}

		private void C(rF rootNode)
		{
			for (var children = rootNode.L(); children.I; children.X())
			{
			    var child = children.a;
			    var contour = (WcH)cju.I(child);
				q.x(child, q.N(rootNode)+contour.I, q.S(child));
				C(child);
			}
		}

		/// <summary>
		/// Builds the contour of node's subtree after its children's. Each contour has two lists,
		/// left (x) and right (r), with one Wcr per level from the subtree root down; an entry
		/// holds a half width and an offset from the previous entry. A leaf gets one entry of half
		/// width q.Y(node)/2 in each list.
		/// </summary>
		private void W(rF node)
		{
		    if (this.M.N(node))
		    {
		        this.cju.E(node, new WcH(this, node));
		        return;
		    }
		    var children = node.L();
		    var child = children.a;
		    children.X();
		    W(child);
		    var childContour = (WcH)cju.I(child);
		    // The first child's lists become the parent's combined left and right contours, and
		    // that child's own offset stays 0.
		    var contour = new WcH(this, childContour.x, childContour.r, 0);
		    if (!children.I)
		    {
		        contour.x.n(new Wcr(q.Y(node)/2, 0));
		        contour.r.n(new Wcr(q.Y(node)/2, 0));
		        cju.E(node, contour);
		        return;
		    }
	        for (; children.I; children.X())
	        {
	            child = children.a;
	            W(child);
	            childContour = (WcH)cju.I(child);
	            var right = contour.r.w();
	            var left = childContour.x.w();
	            // Walks the combined right contour and the new child's left contour level by level
	            // and sums their offsets into positions. Each level's gap is the child's left edge
	            // minus the combined right edge, folded through BGB.v into minGap, which starts at
	            // int.MaxValue.
	            double minGap = 2147483647;
	            double leftOffset = 0;
	            double rightOffset = 0;
	            while (right.I && left.I)
	            {
	                var rightPoint = (Wcr)right.t;
	                right.X();
	                var leftPoint = (Wcr)left.t;
	                left.X();
	                rightOffset = rightPoint.q+rightOffset;
	                leftOffset = leftPoint.q+leftOffset;
	                minGap = BGB.v(minGap, leftOffset-rightOffset-rightPoint.y-leftPoint.y, 551, 544);
	            }
	            // This offset makes the tightest level exactly E apart. Two siblings of half width
	            // 10 at offset 0 give a gap of -20, so with E = 20 the new child gets I = 40.
	            childContour.I = E-minGap;
	            leftOffset = leftOffset+childContour.I;
	            var head = (Wcr)childContour.r.Y;
	            head.q = childContour.I;
	            // If the combined right side is deeper, its remaining levels are appended to the
	            // child's right list. The first appended offset is corrected by rightOffset minus
	            // U of that list so that it stays relative to the child's last entry; later ones
	            // are already relative.
	            if (right.I)
	            {
	                var shift = rightOffset-U(childContour.r);
	                for (; right.I; right.X())
	                {
	                    var rightPoint = (Wcr)right.t;
	                    childContour.r.x(new Wcr(rightPoint.y, rightPoint.q+shift));
	                    shift = 0;
	                }
	            }
	            else if (left.I)
	            {
	                // If the child is deeper, its remaining left levels extend the combined left
	                // contour in the same way.
	                var shift = leftOffset-U(contour.x);
	                for (; left.I; left.X())
	                {
	                    var leftPoint = (Wcr)left.t;
	                    contour.x.x(new Wcr(leftPoint.y, leftPoint.q+shift));
	                    shift = 0;
	                }
	            }
	            // The newest child's right list becomes the combined right contour that the next
	            // sibling is measured against.
	            contour.r = childContour.r;
	        }
	        cju.E(node, contour);
	        var centering = -childContour.I/2;
	        for (children = node.L(); children.I; children.X())
	        {
	            child = children.a;
	            childContour = (WcH)cju.I(child);
	            childContour.I = childContour.I+centering;
	            var head = (Wcr)childContour.r.Y;
	            head.q = head.q+centering;
	            head = (Wcr)childContour.x.Y;
	            head.q = head.q+centering;
	        }
	        // Once the children are centered, the parent's own half-width entry, at offset 0, goes
	        // in front of both lists.
	        contour.x.n(new Wcr(q.Y(node)/2, 0));
	        contour.r.n(new Wcr(q.Y(node)/2, 0));
		}

		/// <summary>
		/// Gives the position of the list's last entry relative to its first, because offsets are
		/// relative: offsets 0, 5 and -3 give 2.
		/// </summary>
		private double U(BM list)
		{
			double sum = 0;
		    
		    for (var iterator = list.w(); iterator.I; iterator.X())
			{
		        var point = (Wcr)iterator.t;
				sum = point.q+sum;
			}
			return sum;
		}

		/// <summary>
		/// y is the half width at one level, and q is the offset from the previous entry of the
		/// same list.
		/// </summary>
		internal sealed class Wcr
		{
			internal double y;
	        internal double q;

			public override string ToString()
			{
			    return String.Join(String.Empty, "{offset", ":", q, " hw:", y, "}");
			}

			internal Wcr(double w, double offset)
			{
				y = w;
				q = offset;
			}
		}

		internal sealed partial class WcH
		{
	        /// <summary>
	        /// Offset of this subtree's root from its parent's x; W sets it and C reads it.
	        /// </summary>
	        internal double I;

	        internal WcH(Ben owner):this(owner, new BM(), new BM(), 0)
			{
			}

			internal WcH(Ben owner, rF node):this(owner)
			{
			    // Each list gets its own entry, because W later changes only the right list's head
			    // offset.
			    var balancePoint = new Wcr(U.q.Y(node)/2, 0);
				x.n(balancePoint);
				balancePoint = new Wcr(U.q.Y(node)/2, 0);
			    r.n(balancePoint);
			}

			internal WcH(Ben owner, BM p, BM list, double offset)
			{
			    U = owner;
			    x = p;
				r = list;
			    I = offset;
			}

			public override string ToString()
			{
				return "offset="+I;
			}

			readonly Ben U;
		}

		/// <summary>
		/// E is the distance W keeps between neighbouring subtrees at their closest level, exposed
		/// as MinimumNodeDistance; s backs MinChildSpace.
		/// </summary>
		double E = 20;
		double s = 40;
		xr M;
		rH q;
		IComparer cjt;
		rS cju;
		int cjv;
		int P;
	}

	public class BeM : IComparer, Bj.WJ
	{
		/// <summary>
		/// Orders two nodes by graph.N of their m elements, the same value C reads as a parent's x.
		/// The difference is scaled by 100 before re.JF turns it into the result.
		/// </summary>
		public virtual int Compare(object o1, object o2)
		{
		    rF first = ((Bz)o1).m;
		    rF second = ((Bz)o2).m;
		    var graph = (rH)(object)first.I;
			return re.JF(100d*(graph.N(first)-graph.N(second)));
		}

		public BeM()
		{
		}
	}

	internal sealed partial class Bee : Ud
	{
		/// <summary>
		/// cjx keeps the innermost non-Bee placer: wrapping a Bee takes that Bee's a(), so chains
		/// of wrappers share one inner placer. Null insets become zero insets.
		/// </summary>
		public Bee(Ud nodePlacer, rF root, rr edges, rS nodeMap, rS flipNodeMap, rd borderInsets)
		{
			this.Q = nodePlacer;
			this.cjw = root;
			this.D = nodeMap;
			this.i = edges;
			this.k = flipNodeMap;
			if (!(nodePlacer is Bee))
			{
				this.cjx = nodePlacer;
			}
			else
			{
				this.cjx = ((Bee)nodePlacer).a();
			}
			if (borderInsets == null)
			{
				this.K = new rd(0, 0, 0, 0);
			}
		    else
		    {
		        this.K = borderInsets;
		    }
		}

		public Ud a()
		{
			return this.cjx;
		}

		public void yH(rF root, rz item)
		{
			this.Q.yH(root, item);
		}

		public Ue.ox P(Bx n, Bx parent, rH subGraph, rF subGraphRoot, UC info)
		{
		    // The inner placer's shape is resized to the bounds of the entries in i plus insets.
		    // cjw is then recorded against subGraphRoot in k, sized like the bounds, and
		    // positioned relative to the shape's o and u.
		    var shape = Q.P(n, parent, subGraph, subGraphRoot, info);
		    var bounds = m(subGraph, subGraphRoot, shape);
			shape.G(bounds.J, bounds.F, ((Bp)bounds).Y, ((Bp)bounds).J);
			this.k.E(this.cjw, subGraphRoot);
			subGraph.h(this.cjw, bounds.cb, bounds.cc);
			subGraph.Q(this.cjw, bounds.R-shape.o, bounds.ca-shape.u);
			return shape;
		}

		private BU m(rH graph, rF subGraphRoot, Ue.ox shape)
		{
			BU bounds = null;

		    for (var cursor = this.i.R(); cursor.I; cursor.X())
			{
			    var node = cursor.a;
				if (node == this.cjw)
				{
					continue;
				}
				BS location;
				if (node.I != null)
				{
				    location = Y(node, subGraphRoot, graph, shape);
				}
				else
				{
				    var original = (rF)this.k.I(node);
				    var originalLocation = Y(original, subGraphRoot, graph, shape);
				    var offset = graph.i(node);
					location = BS.r(originalLocation, offset);
				}
				bounds = Y(bounds, new BU(location, graph.Z(node)));
			}
		    // Grows the union by the insets: U and K move the left and top edges out, while U + du
		    // and K + p are added to width and height.
		    bounds = new BU(bounds.J-K.U, bounds.F-K.K, ((Bp)bounds).Y+K.U+K.du, ((Bp)bounds).J+K.K+K.p);
			return bounds;
		}

		private BS Y(rF node, rF subGraphRoot, rH graph, Ue.ox mn)
		{
			if (node == subGraphRoot)
			{
				BS bs = new BS(mn.o, mn.u);
				return bs;
			}
		    double z1 = 0.0;
		    double z2 = 0.0;
		    // Adds up the ancestors between node and subGraphRoot. Inner ones add their bdw and
		    // bdx, and the one just below subGraphRoot adds o - bdw and u - bdx; the node's own c
		    // and f from gE come last.
		    var current = node.m.R;
		    while (current != subGraphRoot)
			{
				var parent = current.m.R;
				Ue.ox ox = this.Y(current);
				if (parent != subGraphRoot)
				{
	                z1 += ox.bdw;
	                z2 += ox.bdx;
				}
				else
				{
	                z1 += ox.o - ox.bdw;
	                z2 += ox.u - ox.bdx;
				}
				current = parent;
			}
            GL rn = graph.gE(node);
            return new BS(rn.c + z1, rn.f + z2);
		}

		private Ue.ox Y(rF q)
		{
			return (Ue.ox)this.D.I(q);
		}

		/// <summary>
		/// Null acts as no box, so the first union in m takes the next box as is; otherwise the
		/// edges are combined and width and height are rebuilt from them.
		/// </summary>
		private BU Y(BU results, BU points)
		{
			if (results == null)
			{
				return points;
			}
			if (points == null)
			{
				return results;
			}
			double left = BGB.v(results.J, points.J, 106, 109);
			double right = rF.ur.ux.M(results.J+((Bp)results).Y, points.J+((Bp)points).Y, 273, '\u0143');
			double top = BGB.v(results.F, points.F, 409, 414);
			double bottom = rF.ur.ux.M(results.F+((Bp)results).J, points.F+((Bp)points).J, 614, '\u0234');
		    return new BU(left, top, right - left, bottom - top);
		}

        public Uq gt(Ue layout, rH subGraph, rF subGraphRoot)
		{
			return this.Q.gt(layout, subGraph, subGraphRoot);
		}

		Ud Q;
		rd K;
		rF cjw;
		rS D;
		rS k;
		Ud cjx;
	}


	internal sealed class BeC
	{
		/// <summary>
		/// Rotates the size vector and the min corner by worldRotation. A negative rotated width or
		/// height moves left or top by that amount and flips its sign, so width -10 with left 30
		/// becomes width 10 with left 20.
		/// </summary>
		internal BeC(BeF.WcM worldRotation, GL entireBox)
		{
			rotation = worldRotation;
			box = entireBox;

		    var bounds = BeF.Wcs.m(entireBox.B, entireBox.h);
	        var boundMax = bounds.tI(worldRotation);
			width = boundMax.O(0);
		    height = boundMax.O(1);

		    var min = BeF.Wcs.m(entireBox.c, entireBox.f);
		    var minValue = min.tI(worldRotation);
		    left = minValue.O(0);
		    top = minValue.O(1);

			// Both branches also handle a negative height, so either axis can flip independently.
			if (width < 0)
			{
				left = left+(width);
				width = -width;
			    if (height < 0)
			    {
			        top = top + height;
			        height = -height;
			    }
			}
		    else
		    {
		        if (height >= 0)
                    return;
		        top = top + height;
		        height = -height;
		    }
		}

		internal BeF.WcM m()
		{
			return rotation;
		}

		internal GL S()
		{
			return box;
		}

		/// <summary>
		/// j and Y give top and bottom, l and Q give left and right, and any other direction throws
		/// ArgumentException.
		/// </summary>
		public double m(BeF.Wcs wcs)
		{
		    if (BeF.Wcs.j.Equals(wcs))
		    {
		        return a();
		    }

		    if (BeF.Wcs.Y.Equals(wcs))
		    {
		        return a() + g();
		    }

		    if (BeF.Wcs.l.Equals(wcs))
		    {
		        return c();
		    }

		    if (BeF.Wcs.Q.Equals(wcs))
		    {
		        return c() + k();
		    }
		    throw new ArgumentException("Invalid direction " + wcs);
		}
	    public double g()
		{
			return height;
		}

		public double k()
		{
			return width;
		}

		public double c()
		{
			return left;
		}

		public double a()
		{
			return top;
		}

		/// <summary>
		/// i and f repeat c and a, while j, d and e give the right edge, the bottom edge and the
		/// horizontal center.
		/// </summary>
		public double i()
		{
			return left;
		}

		public double f()
		{
			return top;
		}

	    public double j()
		{
			return left + width;
		}


		public double d()
		{
			return top + height;
		}
		
		public double e()
		{
			return left + width/2;
		}

		BeF.WcM rotation;
		GL box;
		double width;
		double height;
		double left;
		double top;
	}

	sealed class Bed
	{
		internal Bed(rF rootNode, rH graph)
		{
			root = rootNode;
			this.graph = graph;
		}

		/// <summary>
		/// For each Fx registered for root under Fz.t, adds a box to model at its offset from
		/// root's center. With root at (0, 0) and size 100×50, offset (10, -5) lands at (60, 20). A
		/// missing map or no entry adds nothing.
		/// </summary>
		internal void G(Ue.ox model)
		{
			GL GL = graph.gE(root);
		    Bx parameterMap = graph.gJ(Fz.t);
		    if (parameterMap == null)
                return;
		    var mutationParameters = (Fx[])parameterMap.I(root);
		    if (mutationParameters == null)
                return;
		    var getCenterX = GL.c + GL.B / 2;
		    var getCenterY = GL.f + GL.h / 2;
		    foreach (var fx in mutationParameters)
		    {
		        var bu = fx.i.m;
		        model.G(bu.R + getCenterX, bu.ca + getCenterY, bu.cb, bu.cc);
		    }
		}

		private KU GetPlacement(Bz node, sbyte direction)
		{
			ra fixedNodes = (ra)graph.gJ(Ue.bdd);
		    var isFixed = fixedNodes.I(node) != null;
			// A fixed node gets what an unfixed one would get in the opposite direction:
			// directions 0 and 2 swap T and e, and 1 and 3 swap b and U. Other directions throw.
			if (direction == 0)
			{
				if (!isFixed)
				{
					return KU.T;
				}
				return KU.e;
			}
			if (direction == 1)
			{
				if (!isFixed)
				{
					return KU.b;
				}
				return KU.U;
			}
			if (direction == 2)
			{
				if (!isFixed)
				{
					return KU.e;
				}
				return KU.T;
			}
			if (direction == 3)
			{
				if (!isFixed)
				{
					return KU.U;
				}
				return KU.b;
			}
			throw new InvalidOperationException("Unknown node placer direction "+direction);
		}

		private sealed class WcK : IComparable
		{
			internal WcK(Fx parameter, int index)
			{
				this.parameter = parameter;
				this.index = index;
			}

			/// <summary>
			/// Ranks by parameter.G: a set G gives -1, otherwise a set c gives 0, otherwise 1. The
			/// difference sorts G entries first and those with neither flag last.
			/// </summary>
			public int CompareTo(object o)
			{
				WcK wcK = (WcK)o;
				Ka o2 = parameter.G;
				Ka o3 = wcK.parameter.G;
				int num;
				if (o2.G)
				{
					num = -1;
				}
				else
				{
					num = ((!o2.c) ? 1 : 0);
				}
				int num2 = num;
				int num3;
				if (o3.G)
				{
					num3 = -1;
				}
				else if (!o3.c)
				{
					num3 = 1;
				}
				else
				{
					num3 = 0;
				}
				int num4 = num3;
				return num2 - num4;
			}

			internal Fx parameter;

			internal int index;
		}

		rF root;
		rH graph;
	}

	internal abstract class Beq:rU,GG
	{
		/// <summary>
		/// Equal when the other object is a GG whose count matches and for which y holds; the count
		/// is checked first.
		/// </summary>
		public override bool Equals(object o)
		{
			if (o == this)
			{
				return true;
			}
			if (!(o is GG))
			{
				return false;
			}
		    var other = (rW)o;
			if (other.l != this.Count)
			{
				return false;
			}
			return this.y(other);
		}

		public override int GetHashCode()
		{
			// Adding per-element hashes makes the result independent of iteration order.
			int hash = 23;
			for (rt cursor = this.g(); cursor.R;)
			{
				object o = cursor.o();
				hash += OH.P<object>(o, 105, 89);
			}
			return hash;
		}

		/// <summary>
		/// Removes every element that is also in a, iterating whichever side is smaller. With 3
		/// elements here and 100 in a, this collection is walked and cursor.F drops matches;
		/// otherwise a is walked and Remove is called. Returns whether anything was removed.
		/// </summary>
		public override bool g(rW a)
		{
			bool modified = false;
		    if (this.Count < a.l)
			{
				for (rt cursor = this.g(); cursor.R;)
				{
					object o = cursor.o();
					if (a.Contains(o))
					{
						cursor.F();
					    modified = true;
					}
				}
				return modified;
			}

		    for (rt cursor = a.g(); cursor.R;)
		    {
		        object o = cursor.o();
		        if (this.Contains(o))
		        {
		            this.Remove(o);
		            modified = true;
		        }
		    }
			return modified;
		}

		protected Beq()
		{
		}
	}

	/// <summary>
	/// Factories for rW: an empty rv, GS or zt, or one constructed from an existing collection.
	/// </summary>
	public static class Bet
	{
		public static rW Q()
		{
			return new rv();
		}

		public static rW i(rW collection)
		{
			return new rv(collection);
		}

		public static rW C()
		{
			return new GS();
		}

		public static rW m(rW collection)
		{
			return new GS(collection);
		}

		public static rW S()
		{
			return new zt();
		}

		public static rW Q(rW collection)
		{
			return new zt(collection);
		}
	}

	/// <summary>
	/// Factories for rx: an empty Ga or zU, a Ga or zU constructed from a source, or a zU
	/// constructed from a comparer.
	/// </summary>
	public static class BeW
	{
		public static rx b()
		{
			return new Ga();
		}

		public static rx x(rx source)
		{
			return new Ga(source);
		}

		public static rx p()
		{
			return new zU();
		}

		public static rx G(rx source)
		{
			return new zU(source);
		}

		public static rx f(IComparer comparator)
		{
			return new zU(comparator);
		}
	}
}
