using System;
using System.Runtime;

namespace p
{
	/// <summary>
	/// <p>A layout algorithm that lays out the trees attached to a graph separately.</p>
	/// <p>Each tree is replaced by a dummy node while the remaining graph is laid out,
	/// then moved back next to the dummy's position and mirrored to match the direction
	/// of the edge that connects it.</p>
	/// </summary>
	public class GGW : uy
	{
		/// <summary>
		///   <p>Key of the node data that tells whether a node is a dummy node standing in for a tree.</p>
		///   <p>This node data is registered at the graph while the remaining graph is laid out.</p>
		/// </summary>
		public static readonly object U = "y.layout.tree.TreeComponentLayouter.DUMMY_NODE_DPKEY";

		/// <summary>
		/// Holds one tree that was cut off, the node standing in for it, and its original bounds.
		/// </summary>
		internal sealed class TreeInfo
		{
			public Wc Dummy;

			public GZ Connector;

			public Gb Bounds;

			public WW Nodes;

			public Wf Edges;
		}

		/// <summary>
		/// Node data that only answers whether a node is a dummy; every other query throws.
		/// </summary>
		internal sealed class DummyNodeProvider : Gt
		{
			private uu dummyNodes;

			internal DummyNodeProvider(uu a)
			{
				this.dummyNodes = a;
			}

			public object g(object a)
			{
				throw new NotSupportedException("Objects not supported!");
			}

			public bool z(object a)
			{
				return dummyNodes.Contains(a);
			}

			public double T(object a)
			{
				throw new NotSupportedException("doubles not supported!");
			}

			public int U(object a)
			{
				throw new NotSupportedException("ints not supported!");
			}
		}

		/// <summary>
		///   <p>The layouter for the graph that remains after the trees are replaced by dummy nodes.</p>
		/// </summary>
		private uZ coreLayouter;

		/// <summary>
		///   <p>The layouter for the trees.</p>
		/// </summary>
		private uZ treeLayouter;

		/// <summary>
		///   <p>Flag to define if the whole drawing is mirrored when most trees were mirrored.</p>
		/// </summary>
		private bool alignOrientation;

		/// <summary>
		///   <p>Creates a new instance.</p>
		/// </summary>
		/// <param name="a">The layouter for the trees</param>
		public GGW(uZ a)
		{
			this.treeLayouter = a;
		}

		public virtual bool lU(WO a)
		{
			return this.coreLayouter != null && this.treeLayouter != null;
		}

		/// <summary>
		/// <p>Layouts the given graph.</p>
		/// <p>If the graph is a single tree, it is laid out using the tree layouter.
		/// Otherwise each tree is laid out individually and the remaining graph is laid out using the core layouter.</p>
		/// </summary>
		/// <param name="a">The graph to layout.</param>
		public virtual void ld(WO a)
		{
			WW[] components = PM.E((zaldaNia.jalsaTro.Algorithms.Graph) a);
			// A graph that forms one component holding all nodes is laid out directly. The kX
			// wrapper is used unless PX.Z accepts the graph.
			if (components.Length == 1 && components[0].w == a.l)
			{
				if (PX.Z(a))
				{
					this.treeLayouter.ld(a);
				}
				else
				{
					new kX(this.treeLayouter).ld(a);
				}
				return;
			}
			if (PX.k(a))
			{
				this.treeLayouter.ld(a);
				return;
			}
			// Edges are reversed to compute components from the other direction, then reversed
			// again so the graph is unchanged.
			WG reverseCursor = a.Ue();
			while (((GA) reverseCursor).e)
			{
				a.R(reverseCursor.e);
				reverseCursor.V();
			}
			WW[] reversedComponents = PM.E((zaldaNia.jalsaTro.Algorithms.Graph) a);
			WG restoreCursor = a.Ue();
			while (((GA) restoreCursor).e)
			{
				a.R(restoreCursor.e);
				restoreCursor.V();
			}
			if (reversedComponents.Length == 1 && reversedComponents[0].w == a.l)
			{
				if (PX.Z(a))
				{
					this.treeLayouter.ld(a);
				}
				else
				{
					new kX(this.treeLayouter).ld(a);
				}
				return;
			}
			ui hider = new ui(a);
			uu dummyNodes = new uQ();
			Wf[] componentEdges = PM.I((zaldaNia.jalsaTro.Algorithms.Graph) a, components);
			Wi trees = new WX();
			hider.j();
			int componentIndex;
			for (componentIndex = 0; componentIndex < components.Length; componentIndex++)
			{
				WW component = components[componentIndex];
				Wf edges = componentEdges[componentIndex];
				// Components of two or fewer nodes stay in the graph and are laid out with the
				// core.
				if (component.w <= 2)
				{
					continue;
				}
				// Only this component's edges remain visible while the tree layouter runs.
				ui.s(a, edges.I());
				// The location is taken before the tree layout, and the dummy is placed there.
				Wj location = a.lN();
				this.treeLayouter.ld(a);
				double minX, minY, maxX, maxY;
				// The bounds cover the nodes and the edge bends of the tree. For example, nodes
				// spanning 0 to 100 and a bend at 120 give a width of 120.
				minX = minY = double.MaxValue;
				maxX = maxY = double.MinValue;
				Wu nodes = component.s();
				nodes.V();
				while (nodes.e)
				{
					uh layout = a.lV(nodes.h);
					minX = GsV.l(minX, layout.s, 352, 271);
					minY = GsV.l(minY, layout.W, 859, 820);
					maxX = Gfs.jWK.w(maxX, layout.s + layout.J, 496, 496);
					maxY = Gfs.jWK.w(maxY, layout.W + layout.w, 270, 270);
					nodes.V();
				}
				WG edgeCursor = edges.I();
				while (((GA) edgeCursor).e)
				{
					Qf path = a.lY(edgeCursor.e);
					for (int pointIndex = 0; pointIndex < path.XX(); pointIndex++)
					{
						GQ point = path.Xr(pointIndex);
						minX = GsV.l(minX, point.bo, 639, 528);
						minY = GsV.l(minY, point.Y, 148, 251);
						maxX = Gfs.jWK.w(maxX, point.bo, 43, 43);
						maxY = Gfs.jWK.w(maxY, point.Y, 533, 533);
					}
					edgeCursor.V();
				}
				Wc dummy = a.L();
				dummyNodes.Add(dummy);
				uh dummyLayout = a.lV(dummy);
				dummyLayout.T((maxX - minX), (maxY - minY));
				dummyLayout.d(location.X, location.R);
				// The connector links the component's node from G to the dummy, so the core layout
				// sees where the tree attaches.
				GZ connector = a.v(component.G(), dummy);
				hider.Xl(component);
				hider.j();
				GGW.TreeInfo info = new GGW.TreeInfo();
				info.Connector = connector;
				info.Dummy = dummy;
				info.Bounds = new Gb.jH(minX, minY, (maxX - minX), (maxY - minY));
				info.Nodes = component;
				info.Edges = componentEdges[componentIndex];
				trees.Add(info);
			}
			// Trees are hidden only after all of them are built; the dummies then stand in while
			// the core is laid out.
			hider.y();
			int treeIndex;
			for (treeIndex = 0; treeIndex < trees.w; treeIndex++)
			{
				GGW.TreeInfo info = (GGW.TreeInfo) trees.H(treeIndex);
				Wu treeNodes = info.Nodes.s();
				treeNodes.V();
				while (treeNodes.e)
				{
					hider.Xl(treeNodes.h);
					treeNodes.V();
				}
			}
			Gt dummyProvider = new GGW.DummyNodeProvider(dummyNodes);
			this.j(a, dummyProvider);
			hider.y();
			int horizontalBalance = 0;
			int verticalBalance = 0;
			for (int index = 0; index < trees.w; index++)
			{
				GGW.TreeInfo info = (GGW.TreeInfo) trees.H(index);
				GQ sourcePoint = a.lY(info.Connector).O;
				Qf connectorPath = a.lY(info.Connector);
				bool horizontal;
				GQ start, end;
				if (connectorPath.XX() > 0)
				{
					start = a.fW(info.Connector);
					end = connectorPath.Xr(0);
					// The first segment of the connector decides whether the tree attaches
					// horizontally; the end points are used when it has no bends.
					horizontal = (nh.N(start.bo - end.bo, 750, 676) > nh.N(start.Y - end.Y, 230, 172));
				}
				else
				{
					start = a.fW(info.Connector);
					end = a.fS(info.Connector);
					horizontal = (nh.N(start.bo - end.bo, 977, 923) > nh.N(start.Y - end.Y, 512, 586));
				}
				uh dummyLayout = a.lV(info.Dummy);
				double originX = info.Bounds.a + dummyLayout.J / 2d;
				double originY = info.Bounds.b + dummyLayout.w / 2d;
				double centerX = dummyLayout.s + dummyLayout.J / 2d;
				double centerY = dummyLayout.W + dummyLayout.w / 2d;
				Wu nodes = info.Nodes.s();
				// A tree is mirrored on an axis when the dummy ended up before the attaching node
				// on that axis.
				bool mirrorX = ((a.fS(info.Connector)).bo < (a.fW(info.Connector)).bo);
				bool mirrorY = ((a.fS(info.Connector)).Y < (a.fW(info.Connector)).Y);
				((zaldaNia.jalsaTro.Algorithms.Graph) a).j(info.Connector);
				// Balances add the node count for unmirrored trees and subtract it for mirrored
				// ones, so larger trees weigh more.
				horizontalBalance += (mirrorX ? -info.Nodes.w : info.Nodes.w);
				verticalBalance += (mirrorY ? -info.Nodes.w : info.Nodes.w);
				nodes.V();
				while (nodes.e)
				{
					uh layout = a.lV(nodes.h);
					double x = layout.s + layout.J / 2d;
					double y = layout.W + layout.w / 2d;
					// Each point keeps its offset from the tree's original center, measured from
					// the dummy's center, with the sign flipped when mirrored.
					x = (mirrorX ? (centerX - (x - originX)) : (centerX + (x - originX)));
					y = (mirrorY ? (centerY - (y - originY)) : (centerY + (y - originY)));
					layout.d((x - layout.J / 2d), (y - layout.w / 2d));
					nodes.V();
				}
				Wi points = new WX(6);
				WG edgeCursor = info.Edges.I();
				while (((GA) edgeCursor).e)
				{
					points.Clear();
					Qf path = a.lY(edgeCursor.e);
					points.Clear();
					for (int pointIndex = 0; pointIndex < path.XX(); pointIndex++)
					{
						GQ point = path.Xr(pointIndex);
						double x = point.bo;
						double y = point.Y;
						x = (mirrorX ? (centerX - (x - originX)) : (centerX + (x - originX)));
						y = (mirrorY ? (centerY - (y - originY)) : (centerY + (y - originY)));
						points.Add(new GQ(x, y));
					}
					path.Xa();
					for (int pointIndex = 0; pointIndex < points.w; pointIndex++)
					{
						GQ point = (GQ) points.H(pointIndex);
						path.ll(point.bo, point.Y);
					}
					// The edge from the tree's G node gets the connector's source point and a bend
					// that keeps its first segment straight.
					if (edgeCursor.e.X == info.Nodes.G())
					{
						GQ targetOffset = path.T;
						path.T = new GQ(mirrorX ? -targetOffset.bo : targetOffset.bo, mirrorY ? -targetOffset.Y : targetOffset.Y);
						path.O = sourcePoint;
						GQ sourceLocation = a.fW(edgeCursor.e);
						GQ firstPoint = path.XX() > 0 ? path.Xr(0) : a.fS(edgeCursor.e);
						Gd pathPoints = a.n(edgeCursor.e);
						if (horizontal)
						{
							pathPoints.K(new GQ(firstPoint.bo, sourceLocation.Y));
						}
						else
						{
							pathPoints.K(new GQ(sourceLocation.bo, firstPoint.Y));
						}
						a.K(edgeCursor.e, pathPoints);
					}
					else
					{
						GQ sourceOffset = path.O;
						path.O = new GQ(mirrorX ? -sourceOffset.bo : sourceOffset.bo, mirrorY ? -sourceOffset.Y : sourceOffset.Y);
						GQ targetOffset = path.T;
						path.T = new GQ(mirrorX ? -targetOffset.bo : targetOffset.bo, mirrorY ? -targetOffset.Y : targetOffset.Y);
					}
					edgeCursor.V();
				}
				((zaldaNia.jalsaTro.Algorithms.Graph) a).c(info.Dummy);
			}
			// When the balance on an axis is negative, the whole drawing is flipped on that axis.
			// Offsets and bends are flipped in the same way.
			if (this.p)
			{
				if (horizontalBalance < 0 || verticalBalance < 0)
				{
					Wu nodeCursor = a.Ug();
					while (nodeCursor.e)
					{
						Wc node = nodeCursor.h;
						uh layout = a.lV(node);
						if (horizontalBalance < 0)
						{
							layout.d(-layout.s - layout.J, layout.W);
						}
						if (verticalBalance < 0)
						{
							layout.d(layout.s, -layout.W - layout.w);
						}
						WG outgoing = node.wk();
						while (((GA) outgoing).e)
						{
							GZ edge = outgoing.e;
							Qf path = a.lY(edge);
							GQ offset = path.O;
							path.O = new GQ(horizontalBalance < 0 ? -offset.bo : offset.bo, verticalBalance < 0 ? -offset.Y : offset.Y);
							offset = path.T;
							path.T = new GQ(horizontalBalance < 0 ? -offset.bo : offset.bo, verticalBalance < 0 ? -offset.Y : offset.Y);
							Gd pathPoints = a.n(edge);
							for (Gk cell = pathPoints.B; cell != null; cell = cell.N())
							{
								GQ point = (GQ) cell.t;
								cell.t = new GQ(horizontalBalance < 0 ? -point.bo : point.bo, verticalBalance < 0 ? -point.Y : point.Y);
							}
							a.K(edge, pathPoints);
							outgoing.V();
						}
						nodeCursor.V();
					}
				}
			}
			trees.Clear();
		}

		/// <summary>
		///   <p>Lays out the graph with the core layouter while the given dummy node data is registered.</p>
		/// </summary>
		/// <param name="a">The graph to layout</param>
		/// <param name="b">The node data marking the dummy nodes</param>
		protected virtual void j(WO a, Gt b)
		{
			uZ layouter = this.d;
			// The dummy data is registered only while the core layouter runs and is removed
			// afterwards.
			a.I(U, b);
			layouter.ld(a);
			a.UQ(U);
		}

		/// <summary>
		///   <p>The layouter for the graph that remains after the trees are replaced by dummy nodes.</p>
		/// </summary>
		public virtual uZ d
		{
			get
			{
				return this.coreLayouter;
			}
			set
			{
				this.coreLayouter = value;
			}
		}

		/// <summary>
		///   <p>The layouter for the trees.</p>
		/// </summary>
		public virtual uZ J
		{
			get
			{
				return treeLayouter;
			}
			set
			{
				this.treeLayouter = value;
			}
		}

		/// <summary>
		///   <p>Whether the whole drawing is mirrored when most tree nodes were mirrored.</p>
		/// </summary>
		public virtual bool p
		{
			get
			{
				return this.alignOrientation;
			}
			set
			{
				this.alignOrientation = value;
			}
		}
	}
}
