/*
 * Lays out a tree by first measuring every subtree and then placing each node's children below and
 * to the right of it. XD checks that the graph is a tree, takes the root from a cWV, and stores a
 * SubtreeExtent for every node in a bottom-up pass through B. It then places the children top-down
 * through n and finally hands the extents map back through Uy. Each node picks its own arrangement
 * from the provider under key cxt: nodes mapped to cxu stack their children in a column, and all
 * others set them side by side in a row.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{

	public class ctK : gl
	{

		/// <summary>
		/// Provider key read by k and L; the values it yields are compared by reference against
		/// cxu.
		/// </summary>
		public static readonly object cxt = "y.layout.tree.HVTreeLayouter.SUBTREE_ORIENTATION";

		/// <summary>
		/// S is not compared anywhere here; any value other than cxu, S included, gives a row of
		/// children.
		/// </summary>
		public static readonly object S = "y.layout.tree.HVTreeLayouter.HORIZONTAL_SUBTREE";

		public static readonly object cxu = "y.layout.tree.HVTreeLayouter.VERTICAL_SUBTREE";

		/// <summary>
		/// Footprint of a node plus all its descendants and gaps; u or p fills it, and C and Z read
		/// it to advance past each child.
		/// </summary>
		internal sealed class SubtreeExtent
		{
			internal double width;

			internal double height;

			public SubtreeExtent()
			{
			}
		}

		/// <summary>
		/// Gap added between siblings in a row, and between a node and its children along x;
		/// default 10.
		/// </summary>
		private double horizontalGap = 10.0;

		/// <summary>
		/// Gap added between siblings in a column, and between a node and its children along y;
		/// default 10.
		/// </summary>
		private double verticalGap = 10.0;

		/// <summary>
		/// Node map created by graph.HK in XD and handed back through graph.Uy once placement ends.
		/// </summary>
		private He extents;

		private cWV tree;

		protected Xa V;

		private System.Collections.IComparer comparer;

		/// <summary>
		/// Turns off D on the inherited placer e when it is a Uc; other placer types are left
		/// unchanged.
		/// </summary>
		public ctK()
		{
			Fy placer = e;
			if (placer is Uc)
			{
				((Uc) placer).D = false;
			}
		}

		public virtual double H
		{
			get
			{
				return horizontalGap;
			}
			set
			{
				horizontalGap = value;
			}
		}


		public virtual double M
		{
			get
			{
				return verticalGap;
			}
			set
			{
				verticalGap = value;
			}
		}


		/// <exception cref="zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException"/>
		public override void XD(Xa graph)
		{
			// Non-tree input is rejected before any state is touched.
			if (!NS.u((zaldaNia.jalsaTro.Algorithms.Graph) graph))
			{
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException(("Graph is not a tree"));
			}
			// FS.g receives the graph before anything moves, and FS.R receives the records after
			// placement.
			this.FS.g(graph);
			this.V = graph;
			// The HU from NS.Rh is taken here and emptied at the end through O, with each result's
			// NV record passed to FS.R.
			HU reversed = this.NS.Rh((zaldaNia.jalsaTro.Algorithms.Graph) graph);
			this.tree = new cWV(graph);
			Hg root = this.tree.b();
			this.extents = graph.HK();
			// Every extent must exist before n runs, because C and Z read each child's extent as
			// they advance.
			this.B(root);
			this.n(root);
			graph.Uy(this.extents);
			while (!reversed.H)
			{
				this.FS.R(graph.NV(reversed.O()));
			}
		}

		public override bool XG(Xa graph)
		{
			return NS.u((zaldaNia.jalsaTro.Algorithms.Graph) graph);
		}

		/// <summary>
		/// True only when a provider exists and returns the cxu object itself for this node.
		/// </summary>
		protected virtual bool k(Hg node)
		{
			HV provider = this.V.Nc(ctK.cxt);
			if (provider == null)
			{
				return false;
			}
			return provider.F(node) == (object) ctK.cxu;
		}

		/// <summary>
		/// With no provider at all, every node counts as horizontal, and so does every node whose
		/// provider value is not VERTICAL.
		/// </summary>
		protected virtual bool L(Hg node)
		{
			HV provider = this.V.Nc(ctK.cxt);
			if (provider == null)
			{
				return true;
			}
			return provider.F(node) != (object) ctK.cxu;
		}

		/// <summary>
		/// L is the negation of k for the same provider result, so one of the two branches always
		/// runs.
		/// </summary>
		internal virtual void n(Hg node)
		{
			if (this.k(node))
			{
				this.C(node);
			}
			else if (this.L(node))
			{
				this.Z(node);
			}
		}

		/// <summary>
		/// Picks the measuring routine that matches the arrangement n will later use for the same
		/// node.
		/// </summary>
		internal virtual void B(Hg node)
		{
			if (this.k(node))
			{
				this.p(node);
			}
			else if (this.L(node))
			{
				this.u(node);
			}
		}

		/// <summary>
		/// Row measure: the width is the node's own width plus, for each child, its subtree width
		/// and one horizontal gap. The height adds one vertical gap and the child heights folded
		/// through cyH.u. Example: a node 30 wide with children 40 and 50 wide and a gap of 10 gets
		/// a width of 30 + 50 + 60 = 140.
		/// </summary>
		internal virtual void u(Hg node)
		{
			ctK.SubtreeExtent extent = new ctK.SubtreeExtent();
			extent.width = this.V.t(node);
			extent.height = this.V.e(node);
			// The extent is stored before the children are measured.
			this.extents.D(node, extent);
			// When tree.n reports true, the node's extent keeps its own size.
			if (!this.tree.n(node))
			{
				double maxHeight = 0.0;
				double totalWidth = 0.0;
				HN children = this.j(node);
				while (children.j)
				{
					Hg child = children.W;
					// Each child is measured through B, so it uses its own arrangement, which may
					// differ from this node's.
					this.B(child);
					ctK.SubtreeExtent childExtent = (ctK.SubtreeExtent)this.extents.F(child);
					maxHeight = cyH.u(maxHeight, childExtent.height, '\u02C6', 672);
					totalWidth += childExtent.width + this.horizontalGap;
					children.G();
				}
				extent.height = extent.height + this.verticalGap + maxHeight;
				extent.width += totalWidth;
			}
		}

		/// <summary>
		/// Column counterpart of u: the height adds each child's subtree height plus a vertical
		/// gap, and the width adds one horizontal gap and the child widths folded through cyH.u.
		/// </summary>
		internal virtual void p(Hg node)
		{
			ctK.SubtreeExtent extent = new ctK.SubtreeExtent();
			extent.width = this.V.t(node);
			extent.height = this.V.e(node);
			this.extents.D(node, extent);
			if (!this.tree.n(node))
			{
				double maxWidth = 0.0;
				double totalHeight = 0.0;
				HN children = this.j(node);
				while (children.j)
				{
					Hg child = children.W;
					this.B(child);
					ctK.SubtreeExtent childExtent = (ctK.SubtreeExtent) this.extents.F(child);
					maxWidth = cyH.u(maxWidth, childExtent.width, '\u0121', 327);
					totalHeight += childExtent.height + this.verticalGap;
					children.G();
				}
				extent.width = extent.width + this.horizontalGap + maxWidth;
				extent.height += totalHeight;
			}
		}

		/// <summary>
		/// When a comparer is set, node.n is called with it before node.uN supplies the children.
		/// </summary>
		protected virtual HN j(Hg node)
		{
			if (this.comparer != null)
			{
				node.n(this.comparer);
			}
			return node.uN();
		}

		public virtual System.Collections.IComparer N
		{
			get
			{
				return this.comparer;
			}
			set
			{
				this.comparer = value;
			}
		}

		/// <summary>
		/// Places the children in a column that starts one gap to the right of and one gap below
		/// the node's box. Each child is moved before n recurses into it, because its own children
		/// are placed from its new position.
		/// </summary>
		internal virtual void C(Hg node)
		{
			ctK.SubtreeExtent extent = (ctK.SubtreeExtent) this.extents.F(node);
			// W and g give the origin in y and x, to which the node's height e and width t are
			// added.
			double y = this.V.W(node) + this.V.e(node) + this.verticalGap;
			double x = this.V.g(node) + this.V.t(node) + this.horizontalGap;
			HK edges = node.p();
			while (edges.j)
			{
				Hd edge = edges.Q;
				Hg child = edge.u;
				ctK.SubtreeExtent childExtent = (ctK.SubtreeExtent)this.extents.F(child);
				this.V.O(child, x, y);
				// The next child's y moves past this child's whole subtree plus one gap, so
				// stacked subtrees do not overlap.
				y += childExtent.height + this.verticalGap;
				this.n(child);
				FU path = this.V.NV(edge);
				// Ko resets the edge's path, then NN adds one point at the parent's d and the
				// child's u, which gives a single bend.
				path.Ko();
				path.NN(this.V.d(node), this.V.u(child));
				edges.G();
			}
		}

		/// <summary>
		/// Places the children in a row that starts below and to the right of the node. Example: a
		/// node at x 0, 30 wide, with a gap of 10 and children whose subtree widths are 40 and 50
		/// puts those children at x 40 and 90.
		/// </summary>
		internal virtual void Z(Hg node)
		{
			ctK.SubtreeExtent extent = (ctK.SubtreeExtent) this.extents.F(node);
			double y = this.V.W(node) + this.V.e(node) + this.verticalGap;
			double x = this.V.g(node) + this.V.t(node) + this.horizontalGap;
			HK edges = node.p();
			while (edges.j)
			{
				Hd edge = edges.Q;
				Hg child = edge.u;
				ctK.SubtreeExtent childExtent = (ctK.SubtreeExtent)this.extents.F(child);
				this.V.O(child, x, y);
				x += childExtent.width + this.horizontalGap;
				this.n(child);
				FU path = this.V.NV(edge);
				path.Ko();
				// The bend takes the child's d and the parent's u, the reverse of the pairing in
				// C.
				path.NN(this.V.d(child), this.V.u(node));
				edges.G();
			}
		}
	}

}
