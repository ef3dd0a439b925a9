/*
 * Lays out a tree by arranging each node's children in a block below or beside it and building
 * each edge route through bend points. CI rejects non-trees, takes some edges out with AP.iS, and
 * fills a NodeInfo per node bottom-up from the root in ComputeNodeInfo. It then positions the
 * children top-down in PlaceChildren, which routes each parent-to-child edge with k after the
 * child is placed. The NodeInfo map lives only for one run, and the removed edges are handled
 * again at the end. Per-node placement, routing and ratio can be overridden through providers
 * under the M, l and A keys.
 */
using System;
namespace k
{
	public partial class cbV : Oj
	{
		public static readonly object A = "y.layout.tree.ARTreeLayouter.RATIO";
		public static readonly object M = "y.layout.tree.ARTreeLayouter.ROOT_PLACEMENT";
		public static readonly object C = "y.layout.tree.ARTreeLayouter.PLACEMENT_TOP";
		public static readonly object bjn = "y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER";
		public static readonly object F = "y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER_SIDE";
		public static readonly object bjo = "y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER_TOP";
		public static readonly object l = "y.layout.tree.ARTreeLayouter.ROUTING_POLICY";
		public static readonly object x = "y.layout.tree.ARTreeLayouter.ROUTING_HORIZONTAL";
		public static readonly object t = "y.layout.tree.ARTreeLayouter.ROUTING_VERTICAL";
		/// <summary>
		/// Node-to-NodeInfo map created by RP and released by vK inside CI; it is not valid outside
		/// a run.
		/// </summary>
		private ME nodeInfos;
		private ccT treeInfo;
		protected Ty graph;
		/// <summary>
		/// Sizes computed before any placement. sidePlacement tells PlaceChildren and k that the
		/// child block starts to the right of the node rather than below it.
		/// </summary>
		internal sealed class NodeInfo
		{
			internal double width;
			internal double height;
			internal double offsetX;
			internal double offsetY;
			internal MS childArea;
			internal int childCount;
			internal bool sidePlacement;
		}
		private double horizontalSpacing;
		private double verticalSpacing;
		private double portOffset;
		private double aspectRatio;
		private object rootPlacement;
		private object routingPolicy;
		private double distance;
		internal System.Collections.IComparer comparer;
		public cbV()
		{
			this.horizontalSpacing = 10.0;
			this.verticalSpacing = 10.0;
			this.portOffset = 5.0;
			this.aspectRatio = 1.4099999999999999;
			this.distance = 20.0;
			this.rootPlacement = cbV.bjn;
			this.routingPolicy = cbV.x;
			Pw pw = base.g;
			if (pw is OG)
			{
				((OG)pw).J = false;
			}
		}
		public virtual double g
		{
			get
			{
				return this.horizontalSpacing;
			}
			set
			{
				this.horizontalSpacing = value;
			}
		}
		public virtual double e
		{
			get
			{
				return this.verticalSpacing;
			}
			set
			{
				this.verticalSpacing = value;
			}
		}
		public override void CI(Ty d)
		{
			// A non-tree throws InvalidGraphStructureException before the graph is touched; CL
			// applies the same test.
			if (!AP.J(d))
			{
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
			}
			jV.u(d);
			this.graph = d;
			// Each edge taken out here is handled again after placement: its path goes through
			// jV.m and then vC is called on the edge.
			Mz removedEdges = AP.iS(d);
			this.treeInfo = new ccT(d);
			Mi root = this.treeInfo.b();
			this.nodeInfos = d.RP();
			this.ComputeNodeInfo(root);
			this.PlaceChildren(root);
			d.vK(this.nodeInfos);
			while (!removedEdges.O)
			{
				MU edge = removedEdges.D();
				jV.m(d.nF(edge));
				d.vC(edge);
			}
			jV.e(d);
		}
		public override bool CL(Ty d)
		{
			return AP.J(d);
		}
		protected virtual double P(Mi d)
		{
			// Uses the A provider's value only when it is IConvertible, converted by TP.O. A
			// missing provider, a null value or a non-convertible value falls back to the shared
			// N.
			MO ratioProvider = this.graph.ns(cbV.A);
			if (ratioProvider != null)
			{
				object obj = ratioProvider.k(d);
				if (obj is System.IConvertible)
				{
					return TP.O((System.IConvertible)obj);
				}
			}
			return this.N;
		}
		private cbV.NodeInfo ComputeNodeInfo(Mi d)
		{
			// The info is stored in the map before recursing, so PlaceChildren can read it for any
			// node. Leaves take their own P and u, and inner nodes combine their own size with the
			// childArea.
			cbV.NodeInfo info = new cbV.NodeInfo();
			this.nodeInfos.k(d, info);
			if (this.treeInfo.G(d))
			{
				info.width = this.graph.P(d);
				info.height = this.graph.u(d);
				return info;
			}
			object placement = this.an(d);
			object routing = this.aq(d);
			for (Mr children = d.oD(); children.o; children.s())
			{
				info.childCount++;
				this.ComputeNodeInfo(children.A);
			}
			MS childArea = this.D(d, this.P(d));
			if (Gr.j<object, object>(cbV.C, placement, 642, '˱'))
			{
				info.height = this.graph.u(d) + 2.0 * this.distance + childArea.L;
				info.width = cHV.F(this.graph.P(d), childArea.k, 'Ź', 300);
			}
			else
			{
				double width = this.graph.P(d);
				double height = this.graph.u(d);
				double sideArea = cHV.F(width, childArea.k + 2.0 * this.distance, 'ƌ', 473) * (height + childArea.L + 2.0 * this.distance);
				double belowArea = (width + 2.0 * this.distance + childArea.k) * cHV.F(height, childArea.L + 2.0 * this.distance, 'Ǯ', 443);
				double totalHeight;
				// More than one child, or routing matching x, reserves 2·distance above the child
				// block; a single child otherwise gets only verticalSpacing. With distance 20,
				// verticalSpacing 10 and childArea.L 60, that is 100 versus 70.
				if (info.childCount > 1 || Gr.j<object, object>(cbV.x, routing, 1003, 'Θ'))
				{
					totalHeight = 2.0 * this.distance + childArea.L;
				}
				else
				{
					totalHeight = this.verticalSpacing + childArea.L;
				}
				double totalWidth;
				// Corner placement compares the two products: when sideArea is smaller, the
				// children stay below; otherwise sidePlacement is set.
				if (cbV.bjn.Equals(placement))
				{
					if (sideArea < belowArea)
					{
						totalHeight += height;
						if (this.distance < width)
						{
							totalWidth = cHV.F(width, childArea.k + 2.0 * this.distance, 'ȋ', 606);
						}
						else
						{
							// Example: distance 20, width 10 and childArea.k 50 give Max(10, 80) =
							// 80.
							totalWidth = System.Math.Max(width, childArea.k + this.distance + width);
						}
					}
					else
					{
						info.sidePlacement = true;
						totalHeight = cHV.F(totalHeight, height, 'Ŧ', 307);
						totalWidth = width + childArea.k + 2.0 * this.distance;
					}
				}
				else if (Gr.j<object, object>(cbV.F, placement, 342, 'ĥ'))
				{
					info.sidePlacement = true;
					totalHeight = cHV.F(totalHeight, height, '˕', 640);
					totalWidth = width + childArea.k + 2.0 * this.distance;
				}
				else
				{
					totalHeight += height;
					if (this.distance < width)
					{
						totalWidth = cHV.F(width, childArea.k + 2.0 * this.distance, 'ǯ', 442);
					}
					else
					{
						totalWidth = cHV.F(width, childArea.k + this.distance + width, '˵', 672);
					}
				}
				info.width = totalWidth;
				info.height = totalHeight;
			}
			info.childArea = childArea;
			return info;
		}
		protected virtual Mr J(Mi d)
		{
			if (this.comparer != null)
			{
				d.MA(this.comparer);
			}
			return d.oD();
		}
		public virtual System.Collections.IComparer a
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
		private void PlaceChildren(Mi d)
		{
			// Computes the top-left anchor of the child block from the parent's position, which is
			// already set. Example below the parent: H 100, O 0, u 20, width 30, distance 20, one
			// child, non-x routing and verticalSpacing 10 give left 140 and top 30.
			cbV.NodeInfo info = (cbV.NodeInfo)this.nodeInfos.k(d);
			object placement = this.an(d);
			object routing = this.aq(d);
			double left;
			double top;
			if (Gr.j<object, object>(cbV.C, placement, 452, 'Ʒ'))
			{
				top = this.graph.O(d) + this.graph.u(d) + 2.0 * this.distance;
				left = this.graph.m(d) - info.childArea.k / 2.0;
			}
			else
			{
				double width = this.graph.P(d);
				if (info.sidePlacement)
				{
					if (info.childCount > 1 || Gr.j<object, object>(cbV.x, routing, 617, 'Ț'))
					{
						top = this.graph.O(d) + 2.0 * this.distance;
					}
					else
					{
						top = this.graph.O(d) + this.verticalSpacing;
					}
					left = this.graph.H(d) + width + 2.0 * this.distance;
				}
				else
				{
					if (info.childCount > 1 || cbV.x.Equals(routing))
					{
						top = this.graph.O(d) + this.graph.u(d) + 2.0 * this.distance;
					}
					else
					{
						top = this.graph.O(d) + this.graph.u(d) + this.verticalSpacing;
					}
					if (this.distance < width)
					{
						left = this.graph.H(d) + 2.0 * this.distance;
					}
					else
					{
						left = this.graph.H(d) + this.distance + width;
					}
				}
			}
			for (Mw edges = d.og(); edges.o; edges.s())
			{
				MU edge = edges.j;
				Mi child = edge.c;
				cbV.NodeInfo childInfo = (cbV.NodeInfo)this.nodeInfos.k(child);
				// The child is positioned before the recursion and before k, because k reads the
				// child's coordinates for the last bends.
				this.graph.i(child, left + childInfo.offsetX, top + childInfo.offsetY);
				if (!this.treeInfo.G(child))
				{
					this.PlaceChildren(child);
				}
				jH path = this.graph.nF(edge);
				path.vK();
				this.k(path, d, child, placement, routing);
			}
		}
		protected virtual void k(jH d, Mi f, Mi h, object j, object m)
		{
			// Builds the route through successive d.Z calls. Side placement sets d.M to (0,
			// -height/2 + portOffset) and takes the first bend right of the parent; otherwise d.M
			// is (-width/2 + portOffset, 0) and the bend is below. Example: height 40 and
			// portOffset 5 give (0, -15).
			cbV.NodeInfo info = (cbV.NodeInfo)this.nodeInfos.k(f);
			double width = this.graph.P(f);
			double height = this.graph.u(f);
			double bendX;
			double bendY;
			if (Gr.j<object, object>(cbV.C, j, 163, 'Ð'))
			{
				bendX = this.graph.m(f);
				bendY = this.graph.O(f) + height + this.distance;
				d.Z(bendX, bendY);
				if (Gr.j<object, object>(cbV.x, m, 287, 'Ŭ'))
				{
					double aboveChild = this.graph.O(h) - this.distance;
					d.Z(bendX, aboveChild);
					d.Z(this.graph.m(h), aboveChild);
				}
				else
				{
					double besideChild;
					// A child whose m lies left of the parent's bend gets its vertical segment
					// distance past H+P; otherwise it goes distance before H.
					if (this.graph.m(h) < bendX)
					{
						besideChild = this.graph.H(h) + this.graph.P(h) + this.distance;
					}
					else
					{
						besideChild = this.graph.H(h) - this.distance;
					}
					d.Z(besideChild, bendY);
					d.Z(besideChild, this.graph.G(h));
				}
				return;
			}
			if (info.sidePlacement)
			{
				d.M = new NE(0.0, -height / 2.0 + this.portOffset);
				bendX = this.graph.H(f) + width + this.distance;
				bendY = this.graph.O(f) + this.portOffset;
			}
			else
			{
				d.M = new NE(-width / 2.0 + this.portOffset, 0.0);
				bendX = this.graph.H(f) + this.portOffset;
				bendY = this.graph.O(f) + height + this.distance;
			}
			d.Z(bendX, bendY);
			if (Gr.j<object, object>(cbV.x, m, 876, '\u031F'))
			{
				double aboveChild = this.graph.O(h) - this.distance;
				d.Z(bendX, aboveChild);
				d.Z(this.graph.m(h), aboveChild);
			}
			else
			{
				double leftOfChild = this.graph.H(h) - this.distance;
				d.Z(leftOfChild, bendY);
				d.Z(leftOfChild, this.graph.G(h));
			}
		}
		protected virtual object aq(object d)
		{
			// A missing l provider or a null value for the node falls back to y.
			MO routingProvider = this.graph.ns(cbV.l);
			if (routingProvider != null)
			{
				object obj = routingProvider.k(d);
				if (obj != null)
				{
					return obj;
				}
			}
			return this.y;
		}
		protected virtual object an(object d)
		{
			// A missing M provider or a null value for the node falls back to K.
			MO placementProvider = this.graph.ns(cbV.M);
			if (placementProvider != null)
			{
				object obj = placementProvider.k(d);
				if (obj != null)
				{
					return obj;
				}
			}
			return this.K;
		}
		public virtual double N
		{
			get
			{
				return this.aspectRatio;
			}
			set
			{
				this.aspectRatio = value;
			}
		}
		public virtual object K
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
		public virtual object y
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
		public virtual double r
		{
			get
			{
				return this.distance;
			}
			set
			{
				this.distance = value;
			}
		}
	}
}
