using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout.Grouping;
namespace zaldaNia.Layout.Tree
{
	/// <summary>
	/// Computes an area-inclusive tree map layout.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Refer to the
	/// <see href="http://www.cs.umd.edu/hcil/treemap/">(Treemap) website</see>.
	///</para>
	///<para>
	/// A tree map is a representation technique which recursively subdivides the (rectangular) drawing area for
	/// each inner node into areas representing subordinate nodes, and so on until all leaf nodes are placed. The
	/// size of the node squares corresponds to the weight of their subtrees.
	///</para>
	/// </remarks>
	public class TreeMapLayout : ILayoutAlgorithm
	{
		private sbyte tilingPolicy = 0;
		private YDimension minNodeSize;
		private YDimension prefSize;
		private IComparer<object> comparator;
		private INodeMap nodeWeights;
		private INodeMap accWeights;
		private INodeMap relPositions;
		private IDataProvider nodeInsetsProvider;
		private EdgeList tempEdges;
		private Node helpNode;
		private LayoutGraphHider hider;
		private double aspectRatio = 1.0d;
		private double spacing = 5.0d;
		private bool insugnodes;
		private const double Epsilon = 1.1d;
		private static readonly Insets noInsets = new Insets(0,0,0,0);


		/// <summary>
		/// Creates a new instance of TreeMapLayout.
		/// </summary>
		public TreeMapLayout()
		{
			this.minNodeSize = new YDimension(10,10);
			this.prefSize = new YDimension(600,600);
			this.comparator = new NodeWeightComparer();
		}

		/// <summary>
		/// Gets or sets the policy that should be used to divide the drawing area 
		/// into sub-areas for each node.
		/// </summary>
		/// <remarks>
		/// The <see cref="TilingPolicy.Squarified"/> policy groups the children into rows and columns so that
		/// the tilings get as square as the <see cref="AspectRatio"/> allows, while the
		/// <see cref="TilingPolicy.SliceAndDice"/> policy alternates between vertical and horizontal
		/// subdivisions from one tree level to the next.
		/// </remarks>
		/// <value>
		/// One of the valid tiling policy constants.
		/// </value>
		/// <exception cref="ArgumentException">if the given policy is unknown.</exception>
		public virtual TilingPolicy TilingPolicy {
			get {
				return (TilingPolicy)tilingPolicy;
			}
			set {
				if (value != TilingPolicy.Squarified &&
					value != TilingPolicy.SliceAndDice)
				{
					throw new System.ArgumentException("Unknown tiling policy specified.");
				}
				this.tilingPolicy = (sbyte) value;
			}
		}

		/// <summary>
		/// Gets or sets the comparator that determines the ordering of children of unlocated 
		/// parents for subdividing the drawing area into tilings.
		/// </summary>
		/// <value>The comparator that determines the child ordering.</value>
		/// <exception cref="System.ArgumentException"> when the given comparator is null.</exception>
		public virtual IComparer<object> NodeComparer {
			get {
				return this.comparator;
			}
			set {
				if (value == null)
				{
					throw new ArgumentException("Given comparator must not be null");
				}
				this.comparator = value;
			}
		}

		/// <summary>
		/// Gets or sets the minimum size of the node boxes.
		/// </summary>
		/// <value>memo Must not be smaller than (5,5).</value>
		/// <exception cref="ArgumentException"> if <code>null</code> is given or the given size  is smaller than (5,5)</exception>
		public virtual YDimension MinimumNodeSize {
			get {
				return this.minNodeSize;
			}
			set {
				if (value == null)
				{
					throw new ArgumentException("Minimum size must not be null.");
				}
				if (value.Width < 5)
				{
					throw new ArgumentException("Minimum node width must be greater than or equal to 5");
				}
				if (value.Height < 5)
				{
					throw new ArgumentException("Minimum node height must be greater than or equal to 5");
				}
				this.minNodeSize = value;
			}
		}

		/// <summary>
		/// Gets or sets the preferred size for the area-inclusive tree map drawing. 
		/// </summary>
		/// <remarks>
		/// As the size increases, the fitting into the given size becomes more optimal.
		/// </remarks>
		/// <value>The inital desired size of the the inital area for the drawing to span on is used.</value>
		/// <exception cref="ArgumentException"> when the given size is <code>null</code> or consits of illegal values
		/// (width or height less or equal zero)</exception>
		public virtual YDimension PreferredSize {
			get {
				return this.prefSize;
			}
			set {
				if (value == null)
				{
					throw new ArgumentException("Preferred size must not be null");
				}
				if (value.Height <= 0 || value.Width <= 0)
				{
					throw new ArgumentException("Preferred size width and height values must be greater than zero.");
				}
				this.prefSize = value;
			}
		}

		/// <summary>
		/// Gets or sets the desired aspect ratio (must be greater or equal 1).
		/// </summary>
		/// <remarks>
		/// Used for the "squarification", the smaller the parameter, the more "square" 
		/// will be the resulting drawing at the expense of more long noodles. This way
		/// the number of dimensions sensible to the human eye is reduced.
		/// </remarks>
		/// <value><code>1.0d</code> by default. </value>
		/// <exception cref="ArgumentException">if the given parameter is  smaller than 1.</exception>
		public virtual double AspectRatio {
			get {
				return this.aspectRatio;
			}
			set {
				if (value < 1.0d)
				{
					throw new ArgumentException("Desired 'squarify' aspect ratio must not be smaller than 1");
				}
				this.aspectRatio = value;
			}
		}

		/// <summary>
		/// Gets or sets the space between two adjacent sub-trees' tilings.
		/// </summary>
		/// <remarks>
		/// <code>5.0</code> by default.
		/// </remarks>
		/// <value>The size of the spacing between the inserted tilings.</value>
		/// <exception cref="ArgumentException">if the given value is negative.</exception>
		public virtual double Spacing {
			get {
				return this.spacing;
			}
			set {
				if (value < 0)
				{
					throw new ArgumentException("Spacing must not be negative");
				}
				this.spacing = value;
			}
		}

		/// <summary>
		/// The key for a dataprovider that should contain a double value for each node of the graph.
		/// If it is not registered it is assumed that the nodes weight is either one if it is a leaf node or zero otherwise.
		/// </summary>
		/// <remarks>
		/// The weight of an inner node must be the sum of the weights of its descendants. The 
		/// weights of the leaf nodes are the most relevant data for the drawing.
		/// </remarks>
		public static readonly NodeDpKey<double> NodeWeightDpKey = 
			new NodeDpKey<double>(typeof(TreeMapLayout), "NodeWeightDpKey");

		/// <summary>
		///<para>
		/// Will layout the graph as an area-inclusive tree map.
		/// </para>
		///</summary>
		///<param name="graph">The graph to place.</param>
		public virtual void ApplyLayout(LayoutGraph graph)
		{
			// An empty graph is left unchanged, which also keeps the node-count division in
			// CalculateNodeEnlargement from dividing by zero.
			if (graph.NodeCount == 0) {
				return;
			}
			bool rootedTree = Trees.IsRootedTree(graph);
			Node root = this.doInits(graph, rootedTree);
			this.initNodeWeights(graph);
			this.nodeInsetsProvider = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
			NodeList nodeListOrderedPostorder = postorderNodeList(root);
			this.accWeights = graph.CreateNodeMap();
			this.calculateInitialWeights(nodeListOrderedPostorder);
			this.relPositions = Maps.CreateHashedNodeMap();
			// The default comparer reads accumulated weights, so it gets them here and drops them
			// in doCleanup.
			if (this.comparator is NodeWeightComparer)
			{
				((NodeWeightComparer)this.comparator).weights = this.accWeights;
			}
			this.doActualDrawing(graph, root, rootedTree);
			YDimension areaSize = this.PreferredSize;
			// Average over all nodes of the factor needed to reach the minimum size plus spacing.
			// For example, nodes needing factors 1 and 3 average to 2, so the area doubles.
			double myAspectRatio = this.CalculateNodeEnlargement(graph, this.spacing);
			double areaSizeX = areaSize.Width;
			double areaSizeY = areaSize.Height;
			AbortHandler abortHandler = AbortHandler.GetFromGraph(graph);
			// Grows the area until no box is below the minimum size. When the average enlargement
			// is 1, Epsilon (1.1) still adds 10% per round while boxes were squeezed, so the loop
			// keeps making progress.
			while (insugnodes || myAspectRatio > 1.0d)
			{
				abortHandler.Check();

				double increaseFactor = Math.Max(myAspectRatio, Epsilon);
				areaSizeX *= increaseFactor;
				areaSizeY *= increaseFactor;
				PreferredSize = new YDimension(areaSizeX, areaSizeY);
				graph.SetSize(root, areaSizeX, areaSizeY);

				this.doActualDrawing(graph, root, rootedTree);
				if (myAspectRatio > 1.0d)
				{
					// Recomputed without spacing after the first round. Once the value is 1 it is
					// no longer refreshed, and only insugnodes keeps the loop going.
					myAspectRatio = this.CalculateNodeEnlargement(graph, 0.0d);
				}
			}
			// Restores the user's preferred size, because the loop overwrote it while enlarging.
			PreferredSize = areaSize;
			this.adaptDrawingTopDown(graph, root);
			this.doCleanup(graph);
		}

		private void doActualDrawing(LayoutGraph graph, Node root, bool rootedTree)
		{
			insugnodes = false;
			sbyte currentPolicy = (sbyte) this.TilingPolicy;
			switch (currentPolicy)
			{
				case (sbyte)  TilingPolicy.Squarified:
					this.doAreaInclusiveDrawingBreadthFirst(graph, root, rootedTree);
					break;
				case (sbyte)  TilingPolicy.SliceAndDice:
					this.doAreaInclusiveDrawingSliceAndDice(graph, root, rootedTree);
					break;
				default:
					throw new InvalidOperationException("Unknown tree map tiling policy specified");
			}
		}

		/// <summary>
		/// Must run after the last drawing round. It walks from the root down, so each parent
		/// already has its absolute location before its children are offset from it.
		/// </summary>
		private void adaptDrawingTopDown(LayoutGraph graph, Node root)
		{
			NodeList nextNodes = new NodeList(root);
			while (!nextNodes.IsEmpty())
			{
				Node currentParent = nextNodes.PopNode();
				if (currentParent.OutDegree > 0)
				{
					YPoint parentTopLeft = graph.GetLocation(currentParent);
					double x = parentTopLeft.X;
					double y = parentTopLeft.Y;
					INodeCursor outNodes = currentParent.GetSuccessorCursor();
					while (outNodes.Ok)
					{
						Node currentSuccessor = outNodes.Node;
						YPoint relPos = (YPoint)this.relPositions.Get(currentSuccessor);
						graph.SetLocation(currentSuccessor, x + relPos.X, y + relPos.Y);
						nextNodes.Push(currentSuccessor);
						outNodes.Next();
					}
				}
			}
		}

		private Node doInits(LayoutGraph graph, bool rootedTree)
		{
			Node root = null;
			if (rootedTree)
			{
				root = Trees.GetRoot(graph);
			}
			else
			{
				// Existing edges are hidden so that only the temporary group-to-child edges form
				// the tree while the layout runs; doCleanup removes those edges and unhides the
				// original ones.
				if (graph.EdgeCount > 0)
				{
					this.hider = new LayoutGraphHider(graph);
					this.hider.HideEdges();
				}
				GroupingSupport gsup = new GroupingSupport(graph);
				NodeList rootList = new NodeList();
				tempEdges = new EdgeList();
				INodeCursor nc = graph.GetNodeCursor();
				while (nc.Ok)
				{
					Node currentNode = nc.Node;
					if (gsup.GetParent(currentNode) == null)
					{
						rootList.Add(currentNode);
					}
					if (gsup.IsGroupNode(currentNode))
					{
						INodeCursor childNodes = gsup.GetChildren(currentNode).Nodes();
						while (childNodes.Ok)
						{
							tempEdges.Add(graph.CreateEdge(currentNode, childNodes.Node));
							childNodes.Next();
						}
					}
					nc.Next();
				}
				gsup.Dispose();
				// Several top-level nodes get a helper root placed at the origin, so the layout
				// always works on a single tree; the helper node is removed during cleanup.
				if (rootList.Count > 1)
				{
					root = graph.CreateNode();
					INodeCursor rl = rootList.Nodes();
					while (rl.Ok)
					{
						Node currentRoot = rl.Node;
						tempEdges.Add(graph.CreateEdge(root, currentRoot));
						rl.Next();
					}
					this.helpNode = root;
					graph.SetLocation(this.helpNode, 0.0d, 0.0d);
				}
				else
				{
					root = Trees.GetRoot(graph);
				}
			}
			// The root's size is the starting drawing area; every child area is derived from it.
			graph.SetSize(root, this.prefSize.Width, this.prefSize.Height);
			return root;
		}

		private void initNodeWeights(LayoutGraph graph)
		{
			IDataProvider weightProvider = graph.GetDataProvider(NodeWeightDpKey);
			this.nodeWeights = graph.CreateNodeMap();
			if (weightProvider == null)
			{
				// leaf nodes weigh one, inner nodes zero
				INodeCursor nc = graph.GetNodeCursor();
				while (nc.Ok)
				{
					Node node = nc.Node;
					if (node.OutDegree == 0)
					{
						this.nodeWeights.SetDouble(node, 1.0d);
					}
					else
					{
						this.nodeWeights.SetDouble(node, 0.0d);
					}
					nc.Next();
				}
				return;
			}
			INodeCursor nodes = graph.GetNodeCursor();
			while (nodes.Ok)
			{
				Node node = nodes.Node;
				double weight = weightProvider.GetDouble(node);
				// Written as a negation so that NaN is rejected along with negative values.
				if (!(weight >= 0.0d))
				{
					throw new ArgumentException("Node weights must not be negative.");
				}
				// A zero-weight leaf would get a zero-sized box, so it is rejected. A zero-weight
				// inner node is allowed, because its accumulated weight comes from its children.
				if (node.OutDegree == 0 && weight == 0.0d)
				{
					throw new ArgumentException("Leaf node must not have a weight value of zero.");
				}
				this.nodeWeights.SetDouble(node, weight);
				nodes.Next();
			}
		}

		private void doCleanup(LayoutGraph graph)
		{
			if (this.tempEdges != null)
			{
				IEdgeCursor tempEdges_ = this.tempEdges.Edges();
				while (tempEdges_.Ok)
				{
					graph.RemoveEdge(tempEdges_.Edge);
					tempEdges_.Next();
				}
				this.tempEdges = null;
			}
			if (this.helpNode != null)
			{
				graph.RemoveNode(this.helpNode);
				this.helpNode = null;
			}
			if (this.nodeWeights != null)
			{
				graph.DisposeNodeMap(this.nodeWeights);
			}
			if (this.comparator is NodeWeightComparer)
			{
				((NodeWeightComparer)this.comparator).weights = null;
			}
			// Both maps are disposed unconditionally, so this relies on ApplyLayout having created
			// them, which it always does for a graph with nodes.
			graph.DisposeNodeMap(this.accWeights);
			graph.DisposeNodeMap(this.relPositions);
			if (this.hider != null)
			{
				this.hider.UnhideAll();
				this.hider = null;
			}
			LayoutGraphUtilities.ResetPaths(graph, true);
		}

		/// <summary>
		/// The list must be in postorder, with children before their parents, so each child's
		/// accumulated weight is final before it is added to its parent's.
		/// </summary>
		private void calculateInitialWeights(NodeList nodeList)
		{
			// for all given nodes in reverse order
			INodeCursor nodeI = nodeList.Nodes();
			while (nodeI.Ok)
			{
				Node currentNode = nodeI.Node;
				double weight = this.nodeWeights.GetDouble(currentNode);
				// add weights of children
				IEdgeCursor childrenEdgesI = currentNode.GetOutEdgeCursor(null);
				while (childrenEdgesI.Ok)
				{
					Node child = childrenEdgesI.Edge.Target;
					weight += this.accWeights.GetDouble(child);
					childrenEdgesI.Next();
				}
				this.accWeights.SetDouble(currentNode, weight);
				nodeI.Next();
			}
		}

		/// <summary>
		/// Returns the gap that follows a child. The gap shrinks toward zero when the child is
		/// narrower or shorter than the minimum size plus spacing, and then insugnodes is set so
		/// that ApplyLayout enlarges the area.
		/// </summary>
		private double checkHeightDecreaseNeeded(double areaSize, double yGB)
		{
			double yGBAdv = this.spacing;
			if (areaSize < this.spacing + this.minNodeSize.Width)
			{
				yGBAdv = Math.Max(0.0d, areaSize - this.minNodeSize.Width);
				this.insugnodes = true;
			}
			if (yGB < this.spacing + this.minNodeSize.Height)
			{
				yGBAdv = Math.Max(0.0d, Math.Min(yGBAdv, yGB - this.minNodeSize.Height));
				this.insugnodes = true;
			}
			return yGBAdv;
		}

		/// <summary>
		/// Pushing each node onto the front yields parents after their descendants, which is the
		/// order calculateInitialWeights needs.
		/// </summary>
		private static NodeList postorderNodeList(Node startNode)
		{
			NodeList nextNodes = new NodeList(startNode);
			NodeList od = new NodeList();
			while (!nextNodes.IsEmpty())
			{
				Node currentParent = nextNodes.PopNode();
				od.Push(currentParent);
				IEdgeCursor outEdges = currentParent.GetOutEdgeCursor(null);
				while (outEdges.Ok)
				{
					nextNodes.Push((outEdges.Edge).Target);
					outEdges.Next();
				}
			}
			return od;
		}

		private double nodeWeight(Node node)
		{
			if (this.accWeights != null)
			{
				return this.accWeights.GetDouble(node);
			}
			else
			{
				return 0.0d;
			}
		}

		private Insets nodeInsets(Node node)
		{
			if (this.nodeInsetsProvider != null)
			{
				Insets insets = (Insets)this.nodeInsetsProvider.Get(node);
				if (insets != null) 
				{
					return insets;
				}
			}
			return noInsets;
		}

		private double CalculateTotalNodeWeights(NodeList nodeList)
		{
			double result = 0;
			INodeCursor nodeC = nodeList.Nodes();
			while (nodeC.Ok)
			{
				result += this.nodeWeight(nodeC.Node);
				nodeC.Next();
			}
			return result;
		}

		private double CalculateNodeEnlargement(LayoutGraph graph, double space)
		{
			const double minAreaSize = 1.0d;
			double enlargement = 0.0d;
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok)
			{
				Node node = nc.Node;
				YDimension nodeSize = graph.GetSize(node);
				double minNodeHeigth = this.minNodeSize.Height + space;
				double minNodeWidth = this.minNodeSize.Width + space;
				double tempResult = 1.0d;
				if (nodeSize.Height < minNodeHeigth)
				{
					tempResult = Math.Max(tempResult, minNodeHeigth / Math.Max(minAreaSize, nodeSize.Height));
				}
				if (nodeSize.Width < minNodeWidth)
				{
					tempResult = Math.Max(tempResult, minNodeWidth / Math.Max(minAreaSize, nodeSize.Width));
				}
				enlargement += tempResult;
				nc.Next();
			}
			return enlargement / graph.NodeCount;
		}

		private void sortNodes(NodeList nodeList)
		{
			IComparer<object> comparer = this.NodeComparer;
			if (comparer != null) 
			{
				nodeList.Sort(comparer);
			}
		}

		private void doAreaInclusiveDrawingSliceAndDice(LayoutGraph graph, Node root, bool rootedTree)
		{
			INodeMap layers = graph.CreateNodeMap();
			foreach (NodeList layer in Bfs.GetLayers(graph, new NodeList(root), layers))
			{
				// for all nodes in the current layer
				INodeCursor parentNodes = layer.Nodes();
				while (parentNodes.Ok)
				{
					Node currentNode = parentNodes.Node;
					// are there any successors, i.e. is this an inner node?
					if (currentNode.OutDegree > 0)
					{
						// sort children
						NodeList outNodes = new NodeList(currentNode.GetSuccessorCursor());
						this.sortNodes(outNodes);
						YRectangle areaBounds = this.getTilingAreaBounds(graph, currentNode, rootedTree);
						// Even BFS layers stack their children top to bottom and odd layers place
						// them left to right, so the split direction alternates from one level to
						// the next.
						if (layers.GetInt(currentNode) % 2 == 0)
						{
							this.drawAreaInclusiveFromTopToBottom(graph, outNodes, areaBounds, this.nodeWeight(currentNode));
						}
						else
						{
							this.drawAreaInclusiveFromLeftToRight(graph, outNodes, areaBounds, this.nodeWeight(currentNode));
						}
					}
					parentNodes.Next();
				}
			}
			graph.DisposeNodeMap(layers);
		}

		private YRectangle getTilingAreaBounds(LayoutGraph graph, Node currentNode, bool rootedTree)
		{
			INodeLayout parentGeom = graph.GetNodeLayout(currentNode);
			// Insets apply only to a grouping input; a real rooted tree ignores them.
			Insets insets = rootedTree ? noInsets : this.nodeInsets(currentNode);
			double ins_left = insets.left;
			double ins_right = insets.right;
			double ins_top = insets.Top;
			double ins_bottom = insets.bottom;
			double w_extra = parentGeom.Width - this.minNodeSize.Width;
			double h_extra = parentGeom.Height - this.minNodeSize.Height;
			// Insets that would leave less than the minimum width are cut evenly on both sides
			// (and never below zero), and insugnodes is set so the area is enlarged.
			if (ins_left + ins_right > w_extra) 
			{
				double deltaX = (ins_left + ins_right - w_extra) * 0.5;
				ins_left = Math.Max(0, ins_left - deltaX);
				ins_right = Math.Max(0, ins_right - deltaX);
				this.insugnodes = true;
			}
			if (ins_top + ins_bottom > h_extra) 
			{
				double deltaY = (ins_top + ins_bottom - h_extra) * 0.5;
				ins_top = Math.Max(0, ins_top - deltaY);
				ins_bottom = Math.Max(0, ins_bottom - deltaY);
				this.insugnodes = true;
			}
			return new YRectangle(parentGeom.X + ins_left, parentGeom.Y + ins_top, parentGeom.Width - (ins_left + ins_right), parentGeom.Height - (ins_top + ins_bottom));
		}

		private void doChildDraw(LayoutGraph graph, Node child, double cx, double cy, double w, double h)
		{
			graph.SetSize(child, w, h);
			YPoint pos = graph.GetLocation(child.FirstInEdge.Source);
			// Positions are stored relative to the parent's location, which for non-root parents
			// is still unset at this point; adaptDrawingTopDown later turns them into absolute
			// positions, starting from the root.
			this.relPositions.Set(child, new YPoint(cx - pos.X, cy - pos.Y));
		}

		private void drawAreaInclusiveFromTopToBottom(LayoutGraph graph, NodeList childrenToDraw, YRectangle parentGeom, double totalWeight)
		{
			// For n children there are n - 1 gaps, which are taken from the height before it is
			// shared out by weight.
			double AdvGapOverAll = childrenToDraw.Count - 1;
			double VAdvGapGlobal = this.spacing * AdvGapOverAll;
			double VScalFak = parentGeom.Height - VAdvGapGlobal;
			// A zero total weight gives every child zero height instead of dividing by zero.
			double VScaling = totalWeight == 0 ? 0 : VScalFak / totalWeight;
			double cW = parentGeom.Width;
			double nextCY = parentGeom.Y;
			INodeCursor childrenCursor = childrenToDraw.Nodes();
			while (childrenCursor.Ok)
			{
				Node child = childrenCursor.Node;
				double cH = this.nodeWeight(child) * VScaling;
				double adv = this.checkHeightDecreaseNeeded(cW, cH);
				this.doChildDraw(graph, child, parentGeom.X, nextCY, cW, cH);

				nextCY = nextCY + cH + adv;
				childrenCursor.Next();
			}
		}

		private void drawAreaInclusiveFromLeftToRight(LayoutGraph graph, NodeList childrenToDraw, YRectangle parentGeom, double totalWeight)
		{
			double AdvGapOverAll = childrenToDraw.Count - 1;
			double HAdvGapGlobal = this.spacing * AdvGapOverAll;
			double HScalFak = parentGeom.Width - HAdvGapGlobal;
			double HScaling = totalWeight == 0 ? 0 : HScalFak / totalWeight;
			double cH = parentGeom.Height;
			double nextCX = parentGeom.X;
			INodeCursor childrenCursor = childrenToDraw.Nodes();
			while (childrenCursor.Ok)
			{
				Node child = childrenCursor.Node;
				double cW = this.nodeWeight(child) * HScaling;
				double adv = this.checkHeightDecreaseNeeded(cW, cH);
				this.doChildDraw(graph, child, nextCX, parentGeom.Y, cW, cH);

				nextCX = nextCX + cW + adv;
				childrenCursor.Next();
			}
		}

		private void doAreaInclusiveDrawingBreadthFirst(LayoutGraph graph, Node root, bool rootedTree)
		{
			foreach (NodeList layer in Bfs.GetLayers(graph, new NodeList(root)))
			{
				// for all nodes in the current layer
				INodeCursor parentNodes = layer.Nodes();
				while (parentNodes.Ok) 
				{
					Node currentNode = parentNodes.Node;
					// are there any successors, i.e. is this an inner node?
					if (currentNode.OutDegree > 0)
					{
						NodeList outNodes = new NodeList(currentNode.GetSuccessorCursor());
						this.drawInnerNode(graph, currentNode, outNodes, this.getTilingAreaBounds(graph, currentNode, rootedTree), this.AspectRatio);
					}
					parentNodes.Next();
				}
			}
		}

		private void drawInnerNode(LayoutGraph graph, Node parentNode, NodeList outNodes, YRectangle treeMapBounds, double aspectRatio)
		{
			// sort and process children
			this.sortNodes(outNodes);
			int k = outNodes.Count;
			Node[] subTreeNodes = outNodes.ToNodeArray();
			int nextNodeToDraw = 0;
			int nextNodeToProcess = 0;
			double startX = treeMapBounds.X;
			double startY = treeMapBounds.Y;
			double w = this.nodeWeight(parentNode);
			for (; nextNodeToDraw < subTreeNodes.Length; nextNodeToDraw = nextNodeToProcess) 
			{
				NodeList tileNodes = new NodeList();
				// Free extent still unused to the right of and below the rows already placed.
				double currentX = treeMapBounds.X + treeMapBounds.Width - startX;
				double currentY = treeMapBounds.Y + treeMapBounds.Height - startY;
				Node child = subTreeNodes[nextNodeToProcess];
				tileNodes.Add(child);
				double sumWeights = this.nodeWeight(child);
				nextNodeToProcess++;
				// Row squareness test: the longer-over-shorter side ratio of the free area,
				// divided by the remaining weight times AspectRatio; a larger AspectRatio
				// tolerates longer rows before a new one is started.
				double normAspectRatio = Math.Max(currentY / currentX, currentX / currentY) / (w * aspectRatio);
				double minWeight = sumWeights;
				double maxWeight = sumWeights;
				double currentRatiot = sumWeights * sumWeights * normAspectRatio;
				// Worst ratio of the current row, combining the largest and smallest child
				// weights; a child joins the row only while this value does not grow.
				double currentRatio = Math.Max(maxWeight / currentRatiot, currentRatiot / minWeight);

				while (nextNodeToProcess < k)
				{
					Node nextNode = subTreeNodes[nextNodeToProcess];
					double nextWeight = this.nodeWeight(nextNode);
					minWeight = Math.Min(nextWeight, minWeight);
					maxWeight = Math.Max(nextWeight, maxWeight);
					double sumWeightsWithNewNode = sumWeights + nextWeight;
					double NewRatiot = sumWeightsWithNewNode * sumWeightsWithNewNode * normAspectRatio;
					double NewRatio = Math.Max(maxWeight / NewRatiot, NewRatiot / minWeight);
					if (NewRatio > currentRatio)
					{
						// adding the next node would worsen the aspect ratio
						break;
					}
					nextNodeToProcess++;
					currentRatio = NewRatio;
					sumWeights = sumWeightsWithNewNode;
					tileNodes.Add(nextNode);
				}
				//draw current tileNodes
				if (currentX < currentY)
				{
					// The row takes the fraction sumWeights / w of the free height; for example, a
					// free height of 200 and 30 of 60 remaining weight gives a 100-high row.
					double tileNodesHeight = currentY * sumWeights / w;
					YRectangle boundsTile = new YRectangle(startX, startY, treeMapBounds.Width - (startX - treeMapBounds.X), tileNodesHeight);
					//the x direction of this drawing is the smaller of the two
					this.drawAreaInclusiveFromLeftToRight(graph, tileNodes, boundsTile, this.CalculateTotalNodeWeights(tileNodes));
					startY = startY + tileNodesHeight + this.spacing;
				}
				else
				{
					double tileNodesWidth = currentX * sumWeights / w;
					YRectangle boundsTile = new YRectangle(startX, startY, tileNodesWidth, treeMapBounds.Height - (startY - treeMapBounds.Y));
					//the y direction of this drawing is the smaller of the two
					this.drawAreaInclusiveFromTopToBottom(graph, tileNodes, boundsTile, this.CalculateTotalNodeWeights(tileNodes));
					startX = startX + tileNodesWidth + this.spacing;
				}
				// The remaining weight shrinks with each row, so each row takes its share of the
				// space that is still free rather than of the whole parent area.
				w -= sumWeights;
			}
			//end main for loop
		}

		/// <summary>
		/// Used by the sorting algorithm.
		/// </summary>
		public class NodeWeightComparer : IComparer<object>
		{
			internal INodeMap weights;

			public virtual int Compare(object edge1, object edge2)
			{
				if (weights != null)
				{
					// Negated so that heavier nodes are placed first.
					return -Comparers.Compare(weights.GetDouble(edge1), weights.GetDouble(edge2));
				}
				return 0;
			}
		}
	}
}
