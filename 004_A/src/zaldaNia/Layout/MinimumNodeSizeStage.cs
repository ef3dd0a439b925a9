namespace zaldaNia.Layout
{
	using System;
	using Node = zaldaNia.Algorithms.Node;
	using INodeCursor = zaldaNia.Algorithms.INodeCursor;
	using INodeMap = zaldaNia.Algorithms.INodeMap;
	using NodeList = zaldaNia.Algorithms.NodeList;
	using YDimension = zaldaNia.Algorithms.Geometry.YDimension;
	using YPoint = zaldaNia.Algorithms.Geometry.YPoint;
	/// <summary>
	/// A stage that enforces a minimum size on all nodes while the core layout runs.
	/// </summary>
	public class MinimumNodeSizeStage : LayoutStageBase
	{
		private double minWidth;
		private double minHeight;

		/// <summary>
		/// Creates a new instance that wraps around a core layout algorithm.
		/// </summary>
		/// <param name="coreLayouter">the core algorithm that is wrapped by this stage.</param>
		/// <param name="minWidth">the minimum node width</param>
		/// <param name="minHeight">the minimum node height</param>
		public MinimumNodeSizeStage(ILayoutAlgorithm coreLayouter, double minWidth, double minHeight) : base(null)
		{
			this.minHeight = minHeight;
			this.minWidth = minWidth;
			this.CoreLayout = coreLayouter;
		}

		/// <summary>
		/// Creates a new instance that wraps around a core layout algorithm using a minimum node size of 1 for width and height.
		/// </summary>
		public MinimumNodeSizeStage(ILayoutAlgorithm coreLayouter) : this(coreLayouter, 1d, 1d)
		{
		}

		public override void ApplyLayout(LayoutGraph graph)
		{
			// Original sizes are kept only for nodes that get enlarged, so the restore loop
			// touches nothing else.
			INodeMap smallNodeSizes = graph.CreateNodeMap();
			NodeList enlargedNodes = new NodeList();

			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok)
			{
				Node n = nc.Node;
				YDimension size = graph.GetSize(n);
				// A node below the minimum in just one dimension is still enlarged, but only that
				// dimension changes; for example a 0.5 by 10 node with minimum 1 by 1 becomes 1 by
				// 10.
				if (size.Width < minWidth || size.Height < minHeight)
				{
					smallNodeSizes.Set(n, size);
					graph.SetSize(n, Math.Max(minWidth, size.Width), Math.Max(minHeight, size.Height));
					enlargedNodes.Add(n);
				}
				nc.Next();
			}
			ApplyLayoutCore(graph);

			// reset sizes
			INodeCursor enc = enlargedNodes.Nodes();
			while (enc.Ok)
			{
				Node n = enc.Node;
				YDimension oldSize = (YDimension)smallNodeSizes.Get(n);
				// The center is read before the size is restored and written back after, so the
				// node shrinks around the center chosen by the layout instead of around its
				// top-left corner.
				YPoint center = graph.GetCenter(n);
				graph.SetSize(n, oldSize);
				graph.SetCenter(n, center);
				enc.Next();
			}
			// The map comes from the graph and must be released here; an exception from the core
			// layout skips this release.
			graph.DisposeNodeMap(smallNodeSizes);
		}
	}
}
