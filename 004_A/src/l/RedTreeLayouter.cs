/*
 * Lays out a tree after checking it with Or.s, throwing InvalidGraphStructureException if that
 * check fails. CalculateNodeInfo walks from the root found by FgM and computes a NodeInfo per node
 * bottom-up: subtree size, child offsets from rectangle packing, line count, and whether children
 * sit beside the node. These are stored in the nodeInfos map, and P then works from the root.
 * Placement, routing and ratio can be set per node through data providers under the RATIO,
 * ROOT_PLACEMENT and ROUTING_POLICY keys, falling back to the properties.
 */
using System;
using System.Collections;

namespace l
{
	public partial class RedTreeLayouter : pK
	{
		private uc nodeInfos;
		private FgM treeHelper;
		protected uM graph;
		private double horizontalDistance;
		private double verticalDistance;
		private double edgeOffset;
		private double defaultRatio;
		private object rootPlacement;
		private object routingPolicy;
		private double spacing;
		internal IComparer comparator;

		public virtual double HorizontalDistance
		{
			get
			{
				return this.horizontalDistance;
			}
			set
			{
				this.horizontalDistance = value;
			}
		}

		public virtual double VerticalDistance
		{
			get
			{
				return this.verticalDistance;
			}
			set
			{
				this.verticalDistance = value;
			}
		}

		public override void MS(uM graph)
		{
			if (Or.s(graph))
			{
				Au.Q(graph);
				this.graph = graph;
				// This edge list is taken before layout and drained after it; each edge passes
				// through Au.P on its xC and then through graph.g.
				uW reversedEdges = Or.y(graph);
				this.treeHelper = new FgM(graph);
				uA root = this.treeHelper.b();
				this.nodeInfos = graph.OK();
				this.CalculateNodeInfo(root);
				this.P(root);
				graph.ww(this.nodeInfos);
				while (!reversedEdges.t)
				{
					Fz edge = reversedEdges.E();
					Au.P(graph.xC(edge));
					graph.g(edge);
				}
				Au.E(graph);
				return;
			}
			throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
		}

		public override bool MD(uM graph)
		{
			return Or.s(graph);
		}

		protected virtual double GetRatio(uA node)
		{
			Fs provider = this.graph.xB(RATIO);
			if (provider != null)
			{
				object value = provider.U(node);
				// Only IConvertible values count; a null or any other value for the node falls
				// back to WidthRatio.
				if (value is IConvertible)
				{
					return ui.X((IConvertible)value);
				}
			}
			return this.WidthRatio;
		}

		private NodeInfo CalculateNodeInfo(uA node)
		{
			NodeInfo info = new NodeInfo();
			this.nodeInfos.S(node, info);
			// Leaves, as reported by treeHelper.X, take just their own size and get no child
			// arrangement.
			if (this.treeHelper.X(node))
			{
				info.Width = this.graph.w(node);
				info.Height = this.graph.i(node);
				return info;
			}
			object placement = this.GetRootPlacement(node);
			object routing = this.GetRoutingPolicy(node);
			uY children = node.R();
			while (children.l)
			{
				uA child = children.t;
				this.CalculateNodeInfo(child);
				children.D();
			}
			// The recursion above must size the children first, because ArrangeChildren reads
			// their NodeInfo. It also sets this node's LineCount, which the height choice below
			// reads.
			Fq childrenSize = this.ArrangeChildren(node, this.GetRatio(node));
			if (Fcr.T<object, object>(PLACEMENT_TOP, placement, 7, 119))
			{
				info.Height = this.graph.i(node) + 2d * this.spacing + childrenSize.D;
				info.Width = Fxi.K(this.graph.w(node), childrenSize.l, 351, 'œ');
			}
			else
			{
				double width = this.graph.w(node);
				double height = this.graph.i(node);
				// Compares the area with the children stacked under the node's height against the
				// area with them beside it. PLACEMENT_CORNER takes the smaller one and chooses
				// beside on a tie.
				double stackedArea = Fxi.K(width, childrenSize.l + 2d * this.spacing, 470, 'ǚ') * (height + childrenSize.D + 2d * this.spacing);
				double besideArea = (width + 2d * this.spacing + childrenSize.l) * Fxi.K(height, childrenSize.D + 2d * this.spacing, 114, '~');
				double totalHeight;
				// More than one line of children, or horizontal routing, adds 2*spacing to the
				// children's height; otherwise verticalDistance is added.
				if (info.LineCount > 1 || Fcr.T<object, object>(ROUTING_HORIZONTAL, routing, 465, 417))
				{
					totalHeight = 2d * this.spacing + childrenSize.D;
				}
				else
				{
					totalHeight = this.verticalDistance + childrenSize.D;
				}
				double totalWidth;
				if (PLACEMENT_CORNER.Equals(placement))
				{
					if (stackedArea < besideArea)
					{
						totalHeight += height;
						// When spacing is not smaller than the node width, Math.Max takes children
						// width plus spacing plus node width; for example width 4, spacing 5 and
						// children 100 give 109.
						totalWidth = this.spacing < width
							? Fxi.K(width, childrenSize.l + 2d * this.spacing, 393, 'ƅ')
							: Math.Max(width, childrenSize.l + this.spacing + width);
					}
					else
					{
						info.Beside = true;
						totalHeight = Fxi.K(totalHeight, height, 512, 'Ȍ');
						totalWidth = width + childrenSize.l + 2d * this.spacing;
					}
				}
				else if (Fcr.T<object, object>(PLACEMENT_CORNER_SIDE, placement, 923, 1003))
				{
					info.Beside = true;
					totalHeight = Fxi.K(totalHeight, height, 885, '\u0379');
					totalWidth = width + childrenSize.l + 2d * this.spacing;
				}
				else
				{
					totalHeight += height;
					totalWidth = this.spacing < width
						? Fxi.K(width, childrenSize.l + 2d * this.spacing, 961, 'ύ')
						: Fxi.K(width, childrenSize.l + this.spacing + width, 741, '˩');
				}
				info.Width = totalWidth;
				info.Height = totalHeight;
			}
			info.ChildrenSize = childrenSize;
			return info;
		}

		private Fq ArrangeChildren(uA node, double ratio)
		{
			double horizontalGap = this.horizontalDistance;
			double verticalGap = this.verticalDistance;
			object routing = this.GetRoutingPolicy(node);
			// Boxes are filled in GetChildren order and read back in the same order after packing,
			// so box i always belongs to the i-th child.
			Fv.Tb[] boxes = new Fv.Tb[node.s];
			Fv bounds = new Fv.Tb();
			int lineCount;
			int index = 0;
			uY children = new uu(this.GetChildren(node)).v();
			// With horizontal routing the boxes keep their orientation and are packed toward
			// ratio, with the spacing added to the vertical gap.
			if (Fcr.T<object, object>(ROUTING_HORIZONTAL, routing, 693, 709))
			{
				verticalGap += this.spacing;
				while (children.l)
				{
					uA child = children.t;
					NodeInfo info = (NodeInfo)this.nodeInfos.U(child);
					boxes[index++] = new Fv.Tb(0d, 0d, info.Width + horizontalGap, info.Height + verticalGap);
					children.D();
				}
				// Au.i positions the boxes inside bounds and returns the number of lines used,
				// which is stored below as this node's LineCount.
				lineCount = Au.i(boxes, bounds, ratio, zF.u);
				index = 0;
				// Resets the child cursor, which the first loop exhausted.
				children.o();
				while (children.l)
				{
					uA child = children.t;
					NodeInfo info = (NodeInfo)this.nodeInfos.U(child);
					Fv.Tb box = boxes[index++];
					info.OffsetX = box.N;
					info.OffsetY = box.v;
					children.D();
				}
			}
			else
			{
				// Other routing swaps each box's width and height and packs against 1/ratio, so a
				// ratio of 0 gives positive infinity rather than an exception. The bounds and
				// offsets are swapped back afterwards.
				horizontalGap += this.spacing;
				while (children.l)
				{
					uA child = children.t;
					NodeInfo info = (NodeInfo)this.nodeInfos.U(child);
					boxes[index++] = new Fv.Tb(0d, 0d, info.Height + verticalGap, info.Width + horizontalGap);
					children.D();
				}
				lineCount = Au.i(boxes, bounds, 1d / ratio, zF.u);
				bounds.p(bounds.d, bounds.Q, bounds.O, bounds.T);
				index = 0;
				children.o();
				while (children.l)
				{
					uA child = children.t;
					NodeInfo info = (NodeInfo)this.nodeInfos.U(child);
					Fv.Tb box = boxes[index++];
					info.OffsetX = box.v;
					info.OffsetY = box.N;
					children.D();
				}
			}
			NodeInfo nodeInfo = (NodeInfo)this.nodeInfos.U(node);
			nodeInfo.LineCount = lineCount;
			// Each box was padded by the gap, so one gap is removed from each dimension; for
			// example bounds 210 wide with a gap of 10 give 200.
			return new Fq(bounds.T - bounds.Q - horizontalGap, bounds.O - bounds.d - verticalGap);
		}

		protected virtual uY GetChildren(uA node)
		{
			if (this.comparator != null)
			{
				// A set comparator sorts the children through node.i before they are read with R.
				node.i(this.comparator);
			}
			return node.R();
		}

		public virtual IComparer Comparator
		{
			get
			{
				return this.comparator;
			}
			set
			{
				this.comparator = value;
			}
		}

		protected virtual void CalculateEdgePath(AF path, uA source, uA target, object placement, object routing)
		{
			NodeInfo info = (NodeInfo)this.nodeInfos.U(source);
			double width = this.graph.w(source);
			double height = this.graph.i(source);
			double x;
			double y;
			if (Fcr.T<object, object>(PLACEMENT_TOP, placement, 556, 604))
			{
				x = this.graph.J(source);
				y = this.graph.v(source) + height + this.spacing;
				path.xx(x, y);
				// Horizontal routing bends one spacing before graph.v(target) and then runs across
				// to graph.J(target).
				if (Fcr.T<object, object>(ROUTING_HORIZONTAL, routing, 110, 30))
				{
					double bendY = this.graph.v(target) - this.spacing;
					path.xx(x, bendY);
					path.xx(this.graph.J(target), bendY);
					return;
				}
				double bendX;
				// Vertical routing passes at m + w + spacing of the target when the target's J is
				// less than x, and otherwise at m - spacing.
				if (this.graph.J(target) < x)
				{
					bendX = this.graph.m(target) + this.graph.w(target) + this.spacing;
				}
				else
				{
					bendX = this.graph.m(target) - this.spacing;
				}
				path.xx(bendX, y);
				path.xx(bendX, this.graph.E(target));
				return;
			}
			// Beside children use a port offset of (0, -height/2 + edgeOffset) and start one
			// spacing past m + width. Stacked children use (-width/2 + edgeOffset, 0) and start
			// one spacing past v + height.
			if (info.Beside)
			{
				path.h = new Fc(0d, -height / 2d + this.edgeOffset);
				x = this.graph.m(source) + width + this.spacing;
				y = this.graph.v(source) + this.edgeOffset;
			}
			else
			{
				path.h = new Fc(-width / 2d + this.edgeOffset, 0d);
				x = this.graph.m(source) + this.edgeOffset;
				y = this.graph.v(source) + height + this.spacing;
			}
			path.xx(x, y);
			if (Fcr.T<object, object>(ROUTING_HORIZONTAL, routing, 295, 343))
			{
				double bendY = this.graph.v(target) - this.spacing;
				path.xx(x, bendY);
				path.xx(this.graph.J(target), bendY);
				return;
			}
			// Unlike the PLACEMENT_TOP case, this vertical route always runs at m(target) -
			// spacing, whatever the target's position.
			double sideX = this.graph.m(target) - this.spacing;
			path.xx(sideX, y);
			path.xx(sideX, this.graph.E(target));
		}

		protected virtual object GetRoutingPolicy(object item)
		{
			// A non-null per-item value wins; otherwise, and also when no provider is registered,
			// the property value applies, as in GetRootPlacement.
			Fs provider = this.graph.xB(ROUTING_POLICY);
			if (provider != null)
			{
				object value = provider.U(item);
				if (value != null)
				{
					return value;
				}
			}
			return this.RoutingPolicy;
		}

		protected virtual object GetRootPlacement(object item)
		{
			Fs provider = this.graph.xB(ROOT_PLACEMENT);
			if (provider != null)
			{
				object value = provider.U(item);
				if (value != null)
				{
					return value;
				}
			}
			return this.RootPlacement;
		}

		public virtual double WidthRatio
		{
			get
			{
				return this.defaultRatio;
			}
			set
			{
				this.defaultRatio = value;
			}
		}

		public virtual object RootPlacement
		{
			get
			{
				return this.rootPlacement;
			}
			set
			{
				this.rootPlacement = value;
			}
		}

		public virtual object RoutingPolicy
		{
			get
			{
				return this.routingPolicy;
			}
			set
			{
				this.routingPolicy = value;
			}
		}

		public virtual double Spacing
		{
			get
			{
				return this.spacing;
			}
			set
			{
				this.spacing = value;
			}
		}

		public static readonly object RATIO = "y.layout.tree.ARTreeLayouter.RATIO";

		public static readonly object ROOT_PLACEMENT = "y.layout.tree.ARTreeLayouter.ROOT_PLACEMENT";

		public static readonly object PLACEMENT_TOP = "y.layout.tree.ARTreeLayouter.PLACEMENT_TOP";

		public static readonly object PLACEMENT_CORNER = "y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER";

		public static readonly object PLACEMENT_CORNER_SIDE = "y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER_SIDE";

		public static readonly object PLACEMENT_CORNER_TOP = "y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER_TOP";

		public static readonly object ROUTING_POLICY = "y.layout.tree.ARTreeLayouter.ROUTING_POLICY";

		public static readonly object ROUTING_HORIZONTAL = "y.layout.tree.ARTreeLayouter.ROUTING_HORIZONTAL";

		public static readonly object ROUTING_VERTICAL = "y.layout.tree.ARTreeLayouter.ROUTING_VERTICAL";

		internal sealed class NodeInfo
		{
			internal double Width;

			internal double Height;

			internal double OffsetX;

			internal double OffsetY;

			internal Fq ChildrenSize;

			/// <summary>
			/// Number of lines Au.i used for this node's children; a value above 1 changes the
			/// height gap in CalculateNodeInfo.
			/// </summary>
			internal int LineCount;

			/// <summary>
			/// Set when children are placed beside the node; CalculateEdgePath then starts edges
			/// from the node's side.
			/// </summary>
			internal bool Beside;
		}
	}
}
