using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Circular;
using zaldaNia.Layout.Organic;
using zaldaNia.Layout.Transformer;

///<summary>
///Circular layout that places a selection of peripheral nodes on a cycle and arranges the remaining nodes
///inside the cycle with a force-directed simulation that takes the node extents into account.
/// </summary>
internal class ExtentAwareCircularLayout : SingleCycleLayout
{

	private const int SUBGRAPH_LAYOUT_STEPS = 5;

	private INodeMap excludeMap;
	private INodeMap coreCandMap;
	private NodeList nodeSeq;
	private CircleRegion radiusFunction;
	private int nodeCount;
	private double maxRadLayoutTemp;
	private NodeList coreCandList;
	private bool useOrganicPrelayout;
	private NodeList coreNodes;

	public ExtentAwareCircularLayout()
	{
		coreNodes = new NodeList();
	}

	///<summary>
	///	Gets / sets a bool value indicating whether the peripheral nodes are derived from an organic prelayout
	/// and a radial placement instead of an iterative approximation.
	///</summary>
	virtual public bool UseOrganicPrelayout {
		get {
			return useOrganicPrelayout;
		}

		set {
			useOrganicPrelayout = value;
		}

	}

	///<summary>
	/// Gets the nodes that were placed on the cycle; sets a sequence of nodes that are to be placed on the cycle.
	///</summary>
	virtual public NodeList PeripheralNodes {
		get {
			return coreNodes;
		}

		set {
			nodeSeq = value;
		}

	}

	/// <summary>
	/// Limits the number of operations the given layouter may perform.
	/// </summary>
	public virtual void SetTimeLimit(OrganicLayouter layouter, long limit)
	{
		((ConvergenceCriterion) layouter.StopCriterion).MaxOperations = limit;
	}

	internal override double DoLayoutRadiusAutomatic(INodeCursor nc, double minRadius)
	{

		// The cycle radius for automatic layout starts at the circumference needed to line up all
		// node extents, SumExtents / 2π, but never below the requested minimum.
		maxRadLayoutTemp = System.Math.Max(SumExtents / (2 * System.Math.PI), minRadius);
		if (nodeSeq == null)
		{
			nodeSeq = new NodeList();
		}

		Graph graph = Graph;
		// The cycle gets at least 4*(sqrt(N)-1)+1 nodes, or more if a longer sequence was given;
		// for N = 25 that is 17.
		int nscs = System.Math.Max(nodeSeq.Count, LangSupport.TruncateToInt(4 * (System.Math.Sqrt(graph.N) - 1) + 1));

		nodeCount = graph.N;
		coreCandList = new NodeList(nc);
		// Small graphs, and graphs with no more nodes than the cycle would take, skip the force
		// simulation and put every node on the cycle.
		if (graph.N > 8 && graph.N > (nscs - 1))
		{
			excludeMap = graph.CreateNodeMap();
			var tmp = new OrganicLayouter(false);
			var tmp2 = new LayoutSettings();
			tmp.AddStage(tmp2);
			tmp.UseRandomOrder = true;
			// The operation budget grows with the number of non-cycle nodes to the power 3/4, with
			// a floor of 500; for 16 inner nodes that is 1000 * 8 = 8000.
			long iters = System.Math.Max(LangSupport.TruncateToLong(1000 * System.Math.Pow((nodeCount - coreNodes.Count), 3.0 / 4)), 500);
			ConvergenceCriterion lastly2 = new ConvergenceCriterion();
			lastly2.MaxOperations = iters;
			lastly2.NodeTolerance = 0.05;
			lastly2.EdgeTolerance = 0.03;
			tmp.StopCriterion = lastly2;
			// The node size stage runs before the peripheral stage, so every node has its radius
			// set before the cycle nodes get their energy.
			tmp.AddSetupStage(new NodeSizeSetter());
			tmp.AddSetupStage(new PeripheralNodeSizer(this));

			double circDepRadius;
			if (useOrganicPrelayout)
			{
				circDepRadius = optimumCirclePlacement(tmp, tmp2);
			}
			else
			{
				circDepRadius = approxOptimumCirclePlacement(tmp, minRadius, nscs, tmp2);
			}

			circDepRadius = optimumLayout(tmp, circDepRadius, tmp2, MinimumNodeDistance);
			determineCoreNodes();

			// The exclusion map lives only for this call; any helper that reads it must run before
			// this line.
			graph.DisposeNodeMap(excludeMap);
			return circDepRadius;
		}

		// The start angle is half the angular step between N evenly spaced nodes, so no node sits
		// exactly on the positive x axis.
		double initAngle = System.Math.PI / graph.N;
		InitialAngle = initAngle;
		coreNodes = coreCandList;
		return base.DoLayoutRadiusAutomatic(coreCandList.Nodes(), minRadius);
	}

	private double optimumCirclePlacement(OrganicLayouter cl, LayoutSettings clsmr)
	{
		LayoutGraph graph = Graph;
		if (!FromSketchMode)
		{
			// in case this layout is not applied in fromSketchMode, we determine a reasonable initial placement of the nodes
			// with an organic layout
			coreNodes = new NodeList();
			EdgeList ji = new EdgeList();
			// The organic prelayout runs on a connected graph; the edges added here are removed
			// again right after it, so the caller's edge set is unchanged.
			if (!GraphChecker.IsConnected(graph))
			{
				ji = GraphConnectivity.MakeConnected(graph);
			}
			OrganicLayout ol = new OrganicLayout();
			ol.CompactnessFactor = 0.3;
			ol.Deterministic = true;
			ol.ConsiderNodeSizes = true;
			ol.QualityTimeRatio = 0.5;
			ol.PreferredEdgeLength = MinimumNodeDistance;
			ol.MinimumNodeDistance = MinimumNodeDistance;
			ol.DisableAllStages();
			ol.ApplyLayout(graph);
			if (ji.Count > 0)
			{
				IEdgeCursor edgeCursor = ji.Edges();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					graph.RemoveEdge(edge);
					edgeCursor.Next();
				}
			}

			// With a fixed radius the prelayout is scaled so that its farthest node lies on the
			// requested radius.
			if (!AutomaticRadius)
			{
				double maxExtent = getMaxRadius();
				GraphTransformer gi = new GraphTransformer();
				gi.ScaleFactor = FixedRadius / maxExtent;
				gi.ApplyLayoutCore(graph);
			}
		}

		RadialLayoutAlgorithm csl = new RadialLayoutAlgorithm();
		csl.SetNodeMap(excludeMap);
		csl.SetAutoRadius(AutomaticRadius);

		Rectangle2D bb = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor());
		YPoint center = new YPoint(bb.CenterX, bb.CenterY);
		double cx = center.X;
		double cy = center.Y;

		// Nodes are shifted so that the bounding box centre lies at the origin; the radial
		// placement and all later angle and distance tests measure from the origin.
		INodeCursor nc2 = graph.GetNodeCursor();
		while (nc2.Ok)
		{
			Node n = nc2.Node;
			graph.MoveBy(n, - cx, - cy);
			nc2.Next();
		}

		if (!FromSketchMode)
		{
			csl.SetNodeSpacing(MaxExtent);
			csl.SetEvenlySpaced(false);
		}
		else
		{
			// In sketch mode the spacing is half the diagonal of the bounding box, taken before
			// the shift, which does not change width or height.
			double dy = bb.Height / 2.0d;
			double dx = bb.Width / 2.0d;
			double dist = System.Math.Sqrt(dy * dy + dx * dx);
			csl.SetNodeSpacing(dist);
			csl.SetEvenlySpaced(false);
		}

		if (!AutomaticRadius)
		{
			csl.SetDefaultRadius(FixedRadius);
		}

		csl.ApplyLayout(graph);

		coreNodes = csl.GetPlacedNodes();
		return csl.GetRadius();
	}

	private double approxOptimumCirclePlacement(OrganicLayouter circularLayouter, double radiusLow, int scCandThreshold, LayoutSettings clsmr)
	{
		LayoutGraph graph = Graph;
		coreCandMap = graph.CreateNodeMap();
		double radius;

		INodeSequencer nd = NodeSequencer;
		// In sketch mode with a radial sequencer the cycle is taken from the current drawing, and
		// the start angle keeps the first cycle node at the angle it already has around the
		// sequencer centre.
		if (FromSketchMode && nd is SingleCycleLayout.RadialNodeSequencer)
		{
			determineCoreNodes2();
			Node nh = coreNodes.FirstNode();
			double x0 = ((SingleCycleLayout.RadialNodeSequencer) nd).GetCenter().X;
			double y0 = ((SingleCycleLayout.RadialNodeSequencer) nd).GetCenter().Y;
			double initAngle = System.Math.Atan2(graph.GetCenterY(nh) - y0, graph.GetCenterX(nh) - x0);
			InitialAngle = initAngle;
			radius = base.DoLayoutRadiusAutomatic(coreNodes.Nodes(), radiusLow);
		}
		else
		{
			DetermineSCCandidates(scCandThreshold, graph.N);
			// The start angle is half the step between cycle nodes.
			double initAngle = System.Math.PI / coreNodes.Nodes().Size;
			InitialAngle = initAngle;
			radius = base.DoLayoutRadiusAutomatic(coreNodes.Nodes(), radiusLow);
		}

		// Inner nodes start at the centre, and the radius relaxer then grows the ring from the
		// distances recorded during the simulation.
		CenterNonPeripheralNodes();
		radiusFunction = new DistanceTrackingStrategy(this);
		radiusFunction.SetOuterRadius(radius);
		// The attracting ring band is one fifth of the radius thick, and each relaxer step adds at
		// most that much.
		radiusFunction.SetThickness(0.2 * radius);
		WeightedCalculator lastly1 = new WeightedCalculator(radiusFunction, WeightedCalculator.QuadCurve, 0.0d, 1.0d);
		lastly1.Factor = 1.0d;
		lastly1.TimeModel = WeightedCalculator.ConstantCurve;
		circularLayouter.AddForceModel(lastly1);
		RadiusRelaxer lastly2 = new RadiusRelaxer(this);
		circularLayouter.AddIterationStage(lastly2);
		lastly2.AccumulatedRadius = radius;
		lastly2.RadiusStep = 0.2 * radius;

		circularLayouter.GroupDistance = MinimumNodeDistance;
		circularLayouter.NodeDistance = MinimumNodeDistance;
		clsmr.EdgeSpacing = 2;

		circularLayouter.ApplyLayoutCore(graph);

		// The temporary force model and iteration stage are removed so that the later run of
		// optimumLayout on the same layouter does not inherit them.
		circularLayouter.RemoveIterationStage(lastly2);
		circularLayouter.RemoveForceModel(lastly1);
		// The coreCandMap is disposed here; DistanceTrackingStrategy and RadiusRelaxer write to it
		// and read from it, so they must not run after this point.
		graph.DisposeNodeMap(coreCandMap);
		radius = getMaxRadius();

		double maxExtent = MaxExtent/2;

		// Nodes within half the largest node extent of the outermost node, or within the minimum
		// node distance, whichever is larger, join the cycle.
		double radFilter = System.Math.Max(maxExtent, MinimumNodeDistance);
		collectPeripheralNodes(radius, radFilter);

		// Tree nodes lying between two adjacent cycle nodes are inserted before the cycle is
		// placed for the last time.
		determineSCCandidatesTrees();
		Node firstNode = coreNodes.FirstNode();
		// The start angle is the current angle of the first cycle node, which keeps the sorted
		// angular order found by the simulation.
		double angle = System.Math.Atan2(graph.GetCenterY(firstNode), graph.GetCenterX(firstNode));
		InitialAngle = angle;
		radius = base.DoLayoutRadiusAutomatic(coreNodes.Nodes(), radius);
		return radius;
	}

	/// <summary>
	/// Runs the force-directed layout with the nodes attracted to a circle region of the given radius
	/// and places the peripheral nodes on the cycle afterwards.
	/// </summary>
	/// <param name="circularLayouter">The Layouter.</param>
	/// <param name="radius">The radius of the circle.</param>
	/// <param name="clsmr">The layout settings.</param>
	/// <param name="spacing">The minimum distance between two nodes.</param>
	/// <returns>The final radius.</returns>
	private double optimumLayout(OrganicLayouter circularLayouter, double radius, LayoutSettings clsmr, double spacing)
	{
		if (AutomaticRadius && FromSketchMode)
		{
			// In sketch mode the radius is never below the circumference bound for the node
			// extents.
			radius = System.Math.Max(radius, (SumExtents/(2*System.Math.PI)));
		}

		LayoutGraph graph = Graph;
		// A drawing larger than the target radius is shrunk without changing node sizes, so the
		// simulation starts inside the ring.
		if (AutomaticRadius && radius > maxRadLayoutTemp)
		{
			double factor = maxRadLayoutTemp/radius;
			new GraphTransformer {ScaleFactor = factor, ScaleNodeSize = false}.ApplyLayoutCore(graph);
			radius = maxRadLayoutTemp;
		}

		clsmr.Attraction = 3;

		circularLayouter.NodeDistance = spacing;
		circularLayouter.GroupDistance = spacing;
		WeightedCalculator tmp1 = new WeightedCalculator(new RepulsiveForceStep(), WeightedCalculator.LinearCurve, 0.0d, System.Math.Max(spacing, MaxExtent));
		((RepulsiveForceStep)tmp1.Core).NodeSize = spacing;
		tmp1.Factor = 0.25;
		tmp1.TimeModel = WeightedCalculator.Linear05Curve;

		circularLayouter.AddForceModel(tmp1);

		radiusFunction = new CircleRegion();
		// The ring band is at least half the spacing and at least half the largest node extent,
		// and it ends at the given radius.
		double width = System.Math.Max(spacing / 2, (MaxExtent/2));
		radiusFunction.SetOuterRadius(radius - width);
		radiusFunction.SetThickness(width);

		WeightedCalculator tmp2 = new WeightedCalculator(radiusFunction, WeightedCalculator.QuadCurve, 0.0d, 1.0d);
		circularLayouter.AddForceModel(tmp2);

		tmp2.Factor = 1.0d;

		long iters;
		// In this case the budget is taken from the elapsed ticks of the earlier run; otherwise it
		// grows with the number of inner nodes to the power 3/4. Either way it is at least 200.
		if (AutomaticRadius && !useOrganicPrelayout)
		{
			iters = circularLayouter.LayoutContext.GetElapsedTicks();
		}
		else
		{
			iters = LangSupport.TruncateToLong(1000 * System.Math.Pow((graph.N - coreNodes.Count), (3.0 / 4)));
		}

		SetTimeLimit(circularLayouter, System.Math.Max(200, iters));

		// run algorithms
		circularLayouter.ApplyLayoutCore(graph);

		if (AutomaticRadius)
		{
			// A fixed seed keeps the overlap removal reproducible between runs.
			new RemoveOverlapsStage(new RandomSampler(42L), spacing).ApplyLayout(graph);
		}

		double finalRadius = radius;

		// calculate final radius
		finalRadius = getMaxRadius();

		collectPeripheralNodes(finalRadius, MaxExtent / 2);

		Node firstNode = coreNodes.FirstNode();
		double sc = System.Math.Atan2(graph.GetCenterY(firstNode), graph.GetCenterX(firstNode));

		if (AutomaticRadius)
		{
			InitialAngle = sc;
			finalRadius = base.DoLayoutRadiusAutomatic(coreNodes.Nodes(), finalRadius);
		}
		else
		{
			InitialAngle = sc;
			base.DoLayoutRadiusFixed(coreNodes.Nodes(), 0);
		}

		double sumNodeWidth = 0.0;

		INodeCursor nc2 = coreNodes.Nodes();
		while (nc2.Ok)
		{
			YDimension dim = graph.GetBoundingBox(nc2.Node);
			sumNodeWidth = System.Math.Max(sumNodeWidth,dim.Height);
			sumNodeWidth = System.Math.Max(sumNodeWidth,dim.Width);
			nc2.Next();
		}

		// The ratio of the free inner radius, which is the final radius minus the largest node
		// side, to the radius used by the simulation. A value above 1 means the inner nodes can
		// spread out.
		double factorMaxSide = ((finalRadius - sumNodeWidth) / radius);

		if (factorMaxSide > 1)
		// Sc Extent > radius ->spread nodes a little more
		{
			resizeInnerNodesAndRemoveSelfLoops(factorMaxSide);
		}

		if (AutomaticRadius)
		{
			// find pairs of nodes that are too close to each other
			YList nodes = determineMultiOrSelfLoop(graph.GetNodeCursor(), spacing);

			removeToCloseNodes(nodes, spacing);
			// proportionally increase radius to avoid radial overlaps
			double stepSize = System.Math.Max(sumNodeWidth / 5.0, 5.0);
			radius = finalRadius;

			int run = 0;
			// At most five steps are taken, so pairs that are still too close after that are left
			// as they are.
			while (!(nodes.IsEmpty()))
			{
				if (run++ >= 5)
				{
					break;
				}

				double newRadius = radius + stepSize;
				// All nodes are scaled around the origin, the cycle nodes included.
				changeRadius(newRadius / radius);
				removeToCloseNodes(nodes, spacing);
				radius = newRadius;
			}
			finalRadius = radius;
		}
		return finalRadius;
	}

	/// <summary>
	/// Scales the positions of all nodes relative to the origin by a given factor.
	/// Used to resolve overlaps at the end of the layout process.
	/// </summary>
	/// <param name="factor">The factor.</param>
	private void changeRadius(double factor)
	{
		LayoutGraph graph = Graph;
		INodeCursor nc = graph.GetNodeCursor();
		while (nc.Ok)
		{
			Node node = nc.Node;
			double x = graph.GetCenterX(node);
			double y = graph.GetCenterY(node);
			graph.SetCenter(node, x * factor, y * factor);
			nc.Next();
		}
	}

	/// <summary>
	/// Returns a rectangle that is enlarged by a given distance on every side.
	/// Used for calculations of the distance between nodes.
	/// </summary>
	/// <param name="rect">The rectangle.</param>
	/// <param name="dist">The distance, unit pixel.</param>
	/// <returns>The enlarged rectangle.</returns>
	private static YRectangle getEnlargedRect(YRectangle rect, double dist)
	{
		return new YRectangle(rect.X - dist, rect.Y - dist, rect.Width + 2 * dist, rect.Height + 2 * dist);
	}

	/// <summary>
	/// Removes the pairs of nodes from the given list that are no longer too close to each other.
	/// </summary>
	/// <param name="pObjects">The pairs of nodes.</param>
	/// <param name="dist">The minimum distance between the nodes. Unit pixel</param>
	private void removeToCloseNodes(YList pObjects, double dist)
	{
		ICursor c = pObjects.Cursor();
		while (c.Ok)
		{
			// The pair is measured again with the current node boxes, not the enlarged boxes from
			// the intersection test.
			if (!((NodePairOverlap) c.Current).IsOverlapping(dist))
			{
				pObjects.RemoveAt(c);
			}
			c.Next();
		}
	}

	/// <summary>
	/// Collects all pairs of nodes whose bounding boxes, enlarged by half of the given distance, intersect.
	/// </summary>
	/// <param name="nc">Node Cursor to consider.</param>
	/// <param name="dist">The distance between nodes.</param>
	/// <returns>A list of node pairs.</returns>
	private YList determineMultiOrSelfLoop(INodeCursor nc, double dist)
	{
		YList nginterSect = new YList();
		// create a bounding box for every node (half of the spacing on every side)
		double d = dist * 0.5;
		while (nc.Ok)
		{
			Node nheap = nc.Node;
			nginterSect.Add(new NodeBox(nheap, getEnlargedRect(Graph.GetBoundingBox(nheap), d)));
			nc.Next();
		}

		OverlapCollector fis = new OverlapCollector(this);
		IntersectionAlgorithm.Intersect(nginterSect, fis);

		return fis.OverlapPairs;
	}

	/// <summary>
	/// Selects the nodes to be placed on the cycle, preferring nodes whose neighbours are close to them in the current sequence.
	/// </summary>
	/// <param name="sizeThreshold">Minimum number of best-scored nodes to select.</param>
	/// <param name="k">Number of sorted nodes to consider.</param>
	private void DetermineSCCandidates(int sizeThreshold, int k)
	{

		LayoutGraph graph = Graph;
		INodeMap scrMap = graph.CreateNodeMap();
		int nscs = graph.N;

		// Nodes of a sequence given by the caller always stay on the cycle.
		if (nodeSeq != null)
		{
			IToggleable it = nodeSeq.GetForwardIterator();
			while (it.IsEnabled())
			{
				Node n = (Node)it.GetValue();
				excludeMap.SetBool(n, true);
			}
		}
		Node[] nodes = coreCandList.ToNodeArray();
		INodeMap nodeIndex = graph.CreateNodeMap();
		int index = 0;
		INodeCursor nc = coreCandList.Nodes();
		while (nc.Ok)
		{
			Node node = nc.Node;
			nodeIndex.SetInt(node, index);
			nc.Next();
			index++;
		}

		// In a tree, leaves score 0, the best value apart from given nodes, so they go on the
		// ring.
		bool isTree = Trees.IsTree(graph);
		// The metric of distance between nodes on the cycle.
		for (int i = 0; i < nodes.Length; i++)
		{
			Node n = nodes[i];
			if (excludeMap.GetBool(n))
			{
				scrMap.SetInt(n, - 1);
			}
			else if (isTree && n.Degree == 1)
			{
				scrMap.SetInt(n, 0);
			}
			else
			{
				// The score sums, over all edges, the cyclic index gap to the neighbour minus 1;
				// adjacent neighbours add 0. Lower scores sort first.
				int min = 0;
				IEdgeCursor parent = n.GetEdgeCursor();
				while (parent.Ok)
				{
					Edge childE = parent.Edge;
					int oppIndex = nodeIndex.GetInt(childE.Opposite(n));
					int distToOpp;
					if (i > oppIndex)
					{
						// The cyclic distance takes the shorter way around; for 10 nodes and
						// indices 8 and 1 it is min(7, 3) - 1 = 2.
						distToOpp = System.Math.Min((i - oppIndex), (oppIndex + nscs - i)) - 1;
					}
					else
					{
						distToOpp = System.Math.Min((oppIndex - i), (nscs + i - oppIndex)) - 1;
					}

					min += distToOpp;
					parent.Next();
				}

				scrMap.SetInt(n, min);
			}
		}

		ArrayUtilities.SortArrayWithComparer(nodes, Comparers.CreateIntDataComparer(scrMap));

		int numSC = 0;
		for (int j = 0; j < k; j++)
		{
			Node curNode = nodes[j];
			// The first sizeThreshold nodes are always taken; after that only nodes with a score
			// of 0 or less are added.
			if ((numSC < sizeThreshold || scrMap.GetInt(curNode) <= 0))
			{
				excludeMap.SetBool(curNode, true);
				numSC++;
			}
		}

		NodeList scCand = new NodeList();
		INodeCursor scCandCursor = coreCandList.Nodes();
		// The chosen nodes keep the order of the candidate list, not the order of their scores.
		while (scCandCursor.Ok)
		{
			Node oc = scCandCursor.Node;
			if (excludeMap.GetBool(oc))
			{
				scCand.Add(oc);
			}
			scCandCursor.Next();
		}

		coreNodes = scCand;

		if (coreNodes.Count <= k)
		{
			determineSCCandidatesTrees();
		}

		// clean up
		graph.DisposeNodeMap(scrMap);
		graph.DisposeNodeMap(nodeIndex);
	}

	/// <summary>
	/// Inserts each remaining node whose two selected neighbours are adjacent in the sequence between these neighbours,
	/// until no further node can be inserted or all nodes are part of the sequence.
	/// </summary>
	private void determineSCCandidatesTrees()
	{
		// The insertion stops once every node is on the cycle.
		if (coreNodes.Count >= nodeCount)
		{
			return;
		}

		NodeList ottv = new NodeList();
		INodeCursor elo = Graph.GetNodeCursor();
		while (elo.Ok)
		{
			Node f = elo.Node;
			if (!excludeMap.GetBool(f))
			{
				ottv.Add(f);
			}
			elo.Next();
		}

		bool once = true;
		// The passes repeat until a pass inserts no node, because each insertion can make a new
		// neighbour pair adjacent.
		while (once)
		{
			once = false;
			INodeCursor elo2 = ottv.Nodes();
			while (elo2.Ok)
			{
				Node qu = elo2.Node;
				NodeList linz = new NodeList();
				INodeCursor owp = qu.GetNeighborCursor();
				while (owp.Ok)
				{
					Node jik = owp.Node;
					if (excludeMap.GetBool(jik))
					{
						linz.Add(jik);
					}
					owp.Next();
				}

				// Only a node with exactly two cycle neighbours is inserted, between them and when
				// they are cyclically adjacent, so the order of the cycle stays consistent.
				if (linz.Count == 2)
				{
					Node sp = linz.FirstNode();
					Node st = linz.LastNode();
					ListCell t1 = coreNodes.FindCell(sp);
					ListCell t2 = coreNodes.FindCell(st);
					if (coreNodes.CyclicSucc(t1) == t2)
					{
						coreNodes.InsertAfter(qu, t1);
						excludeMap.SetBool(qu, true);
						once = true;
						ottv.Remove(qu);
					}
					else if (coreNodes.CyclicSucc(t2) == t1)
					{
						coreNodes.InsertAfter(qu, t2);
						excludeMap.SetBool(qu, true);
						once = true;
						ottv.Remove(qu);
					}
				}

				if (coreNodes.Count >= nodeCount)
				{
					return;
				}

				elo2.Next();
			}
		}
	}

	/// <summary>
	/// Scales the positions of the nodes that are not on the cycle by a given factor
	/// to make use of the available free space.
	/// </summary>
	/// <param name="factor">radius multiplicator</param>
	private void resizeInnerNodesAndRemoveSelfLoops(double factor)
	{
		LayoutGraph graph = Graph;
		INodeCursor nc = graph.GetNodeCursor();
		while (nc.Ok)
		{
			Node node = nc.Node;
			if (!excludeMap.GetBool(node))
			{
				double x = graph.GetCenterX(node);
				double y = graph.GetCenterY(node);
				graph.SetCenter(node, x * factor, y * factor);
			}
			nc.Next();
		}

	}

	/// <summary>
	/// Calculates the maximum distance of any node to the coordinate origin, which lies in the middle of the circle.
	/// </summary>
	/// <returns>double representing maximum distance of any node to the origin.</returns>
	private double getMaxRadius()
	{
		double maxDist = 0;
		LayoutGraph graph = Graph;
		INodeCursor nc = graph.GetNodeCursor();
		while (nc.Ok)
		{
			Node node = nc.Node;
			double x = graph.GetCenterX(node);
			double y = graph.GetCenterY(node);
			maxDist = System.Math.Max(maxDist, System.Math.Sqrt(x * x + y * y));
			nc.Next();
		}
		return maxDist;
	}

	/// <summary>
	/// Marks all nodes near the given radius as peripheral and collects the peripheral nodes sorted by their angle.
	/// </summary>
	/// <param name="radius">The radius.</param>
	/// <param name="exception">The distance below the radius from which on nodes count as peripheral. Unit pixel.</param>
	private void collectPeripheralNodes(double radius, double exception)
	{
		NodeList scOut = new NodeList();
		LayoutGraph graph = Graph;
		INodeCursor nc = graph.GetNodeCursor();
		while (nc.Ok)
		{
			Node nd = nc.Node;
			double x = graph.GetCenterX(nd);
			double y = graph.GetCenterY(nd);
			// Once a node is marked as peripheral it stays marked, even if it is now farther
			// inside.
			if (System.Math.Sqrt(x * x + y * y) >= (radius - exception))
			{
				excludeMap.SetBool(nd, true);
			}
			if (excludeMap.GetBool(nd))
			{
				scOut.Add(nd);
			}
			nc.Next();
		}

		// Sorting by atan2 gives an order running counterclockwise from -π to π around the origin.
		ListUtilities.SortWithComparer(scOut, new AngleComparer(graph));
		coreNodes = scOut;
	}

	/// <summary>
	/// Lays out the nodes using a fixed radius.
	/// </summary>
	internal override void DoLayoutRadiusFixed(INodeCursor nc, double angle)
	{

		LayoutGraph graph = Graph;
		excludeMap = graph.CreateNodeMap();
		coreCandList = new NodeList(nc);

		var tmp = new OrganicLayouter(false);
		var tmp2 = new LayoutSettings();
		tmp.AddStage(tmp2);
		tmp.UseRandomOrder = true;
		tmp.AddSetupStage(new NodeSizeSetter());
		tmp.AddSetupStage(new PeripheralNodeSizer(this));
		nodeCount = graph.N;
		if (!useOrganicPrelayout)
		{
			DetermineSCCandidates(8, nodeCount);
			// When every node lands on the cycle, or the graph has 8 nodes or fewer, the layout
			// falls back to an evenly spaced cycle and does not publish the sequence.
			if (graph.N > 8 && graph.N > coreNodes.Count)
			{
				double initAngle = System.Math.PI / coreNodes.Count;
				InitialAngle = initAngle;
				base.DoLayoutRadiusFixed(coreNodes.Nodes(), 0);
				CenterNonPeripheralNodes();
				// The spacing shrinks with the square root of the node count; radius 400 with 16
				// nodes gives 100.
				optimumLayout(tmp, FixedRadius, tmp2, FixedRadius / System.Math.Sqrt(graph.N));
			}
			else
			{
				double initAngle = System.Math.PI / graph.N;
				InitialAngle = initAngle;
				base.DoLayoutRadiusFixed(coreCandList.Nodes(), 0);
				coreNodes = coreCandList;
				return;
			}
		}
		else
		{
			optimumCirclePlacement(tmp, tmp2);
			optimumLayout(tmp, FixedRadius, tmp2, FixedRadius / System.Math.Sqrt(graph.N));
		}

		// The exclusion map is disposed before the sequence is published; publishing reads only
		// coreNodes.
		graph.DisposeNodeMap(excludeMap);
		determineCoreNodes();
	}

	/// <summary>
	/// Passes the peripheral nodes to the data acceptor registered on the graph, if any.
	/// </summary>
	private void determineCoreNodes()
	{
		LayoutGraph graph = Graph;
		IDataProvider idp = graph.GetDataProvider(s_gdpkey);
		if (idp != null)
		{
			if (idp is IDataAcceptor)
			{
				((IDataAcceptor) idp).Set(graph, coreNodes);
			}
		}
	}

	/// <summary>
	/// Moves all nodes that are not peripheral to (0.0, 0.0).
	/// </summary>
	virtual internal void CenterNonPeripheralNodes()
	{
		LayoutGraph graph = Graph;
		INodeCursor nc = graph.GetNodeCursor();
		while (nc.Ok)
		{
			Node n = nc.Node;
			if (!excludeMap.GetBool(n))
			{
				graph.SetCenter(n, 0, 0);
			}
			nc.Next();
		}
	}

	/// <summary>
	/// Determines the peripheral nodes from the current positions by a radial placement of the nodes without outliers.
	/// </summary>
	private void determineCoreNodes2()
	{
		LayoutGraph graph = Graph;
		// determine central point of graph
		YPoint center = getArithSumNodes(graph.GetNodeCursor());

		// Calculate sum of (nodecenter - circlecenter)
		// Calculate sum of (nodecenter - circlecenter)^2
		double totalLen = 0.0;
		double totalLenSquare = 0.0;
		double n = graph.N;

		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			double len = center.DistanceTo(graph.GetCenter(node));
			totalLen += len;
			totalLenSquare += len * len;
			nodeCursor.Next();
		}

		// Avg
		double avgLen = totalLen / n;

		// Calculate variance
		double varLen = (n * totalLenSquare - totalLen * totalLen) / (n * (n - 1));
		if (varLen < 0)
		{
			varLen = 0;
		} // To prevent rounding-errors
		double stdDeviation = System.Math.Sqrt(varLen);

		// Determine nodes with distances from the center outside of the (2*stdDeviation) environment
		// as outliers
		NodeList outliers = new NodeList();

		// When the spread is 0.1 or less, no nodes count as outliers.
		if (stdDeviation > 0.1)
		{
			INodeCursor nodeCursor2 = graph.GetNodeCursor();
			while (nodeCursor2.Ok)
			{
				Node node = nodeCursor2.Node;
				double len = center.DistanceTo(graph.GetCenter(node));
				if (len < (avgLen - (2 * stdDeviation)) || len > (avgLen + (2 * stdDeviation)))
				{
					outliers.Add(node);
				}

				nodeCursor2.Next();
			}
		}


		// Outliers are hidden only while the radial placement picks the initial sequence, and are
		// shown again right after it.
		LayoutGraphHider hider = new LayoutGraphHider(graph);
		hider.Hide(outliers);

		RadialLayoutAlgorithm radialLayout = new RadialLayoutAlgorithm();
		radialLayout.SetEvenlySpaced(true);
		radialLayout.SetCenter(center);
		radialLayout.SetNodeMap(excludeMap);
		radialLayout.SetAutoRadius(false);
		radialLayout.SetDefaultRadius(avgLen);
		radialLayout.SetNodeSpacing(avgLen);
		radialLayout.SetEvenlySpaced(true);
		radialLayout.ApplyLayout(graph);
		NodeList initCoreSeq = radialLayout.GetPlacedNodes();

		hider.UnhideAll();

		// determine barycenter of node set without outliers
		center = getArithSumNodes(initCoreSeq.Nodes());
		double sumLen = 0.0;
		n = initCoreSeq.Count;

		INodeCursor seqCursor = initCoreSeq.Nodes();
		while (seqCursor.Ok)
		{
			Node node = seqCursor.Node;
			double len = center.DistanceTo(graph.GetCenter(node));
			sumLen += len;
			seqCursor.Next();
		}
		avgLen = sumLen / n;

		// mark the nodes whose distance to the new barycenter exceeds a limit as peripheral
		INodeCursor allCursor = graph.GetNodeCursor();
		while (allCursor.Ok)
		{
			Node node = allCursor.Node;
			// Nodes farther from the new barycenter than the average distance minus the largest
			// node extent count as peripheral.
			if (center.DistanceTo(graph.GetCenter(node)) >= (avgLen - MaxExtent))
			{
				excludeMap.SetBool(node, true);
			}
			allCursor.Next();
		}

		if (nodeSeq != null)
		{
			IToggleable it = nodeSeq.GetForwardIterator();
			while (it.IsEnabled())
			{
				Node n2 = (Node)it.GetValue();
				excludeMap.SetBool(n2, true);
			}
		}

		coreNodes = new NodeList();
		INodeSequencer nd = NodeSequencer;
		if (nd is SingleCycleLayout.RadialNodeSequencer)
		{
			((SingleCycleLayout.RadialNodeSequencer) nd).SetCenter(new YPoint(center.X, center.Y));
		}

		coreCandList = new NodeList(nd.Nodes(graph));

		INodeCursor candCursor = coreCandList.Nodes();
		while (candCursor.Ok)
		{
			Node node = candCursor.Node;
			if (excludeMap.GetBool(node))
			{
				coreNodes.AddLast(node);
			}
			candCursor.Next();
		}
	}

	/// <summary>
	/// Determines the barycenter of the nodes of the given cursor.
	/// </summary>
	/// <param name="nc">A node cursor</param>
	/// <returns>a point in space representing the barycenter of the nodes</returns>
	private YPoint getArithSumNodes(INodeCursor nc)
	{
		LayoutGraph graph = Graph;
		double sumX = 0.0;
		double sumY = 0.0;

		nc.ToFirst();
		while (nc.Ok)
		{
			Node node = nc.Node;
			sumX += graph.GetCenterX(node);
			sumY += graph.GetCenterY(node);
			nc.Next();
		}
		// The result is the average position; an empty cursor would divide by zero.
		sumX /= nc.Size;
		sumY /= nc.Size;
		return new YPoint(sumX, sumY);
	}

	#region Helperclasses

	/// <summary>
	/// Collects all pairs of intersecting node boxes.
	/// </summary>
	internal class OverlapCollector : IntersectionAlgorithm.IIntersectionHandler
	{
		readonly ExtentAwareCircularLayout csl;
		///<summary>
		/// Returns list containing all pairs of intersecting nodes.
		///</summary>
		public virtual YList OverlapPairs{get;}

		public OverlapCollector(ExtentAwareCircularLayout csl)
		{
			this.csl = csl;
			OverlapPairs = new YList();
		}

		virtual public void CheckIntersection(object o1, object o2)
		{
			NodeBox nginterSec1 = (NodeBox) o1;
			NodeBox nginterSec2 = (NodeBox) o2;
			OverlapPairs.Add(new NodePairOverlap(csl, nginterSec1.Node, nginterSec2.Node));
		}
	}

	/// <summary>
	/// A pair of nodes found by the intersection test.
	/// </summary>
	internal class NodePairOverlap
	{
		internal Node FirstNode;
		internal Node SecondNode;
		private readonly ExtentAwareCircularLayout outerInstance;
		internal NodePairOverlap(ExtentAwareCircularLayout outerInstance, Node nn1, Node nn2)
		{
			this.outerInstance = outerInstance;
			FirstNode = nn1;
			SecondNode = nn2;
		}

		/// <summary>
		/// Determines whether two nodes are really too close to each other
		/// </summary>
		/// <param name="dist">Minimum allowed distance unit pixel, set to zero if only intersections should be tested.</param>
		/// <returns>true if the nodes are too close to each other.</returns>
		internal virtual bool IsOverlapping(double dist)
		{
			LayoutGraph g = outerInstance.Graph;

			// A distance of zero or less switches to a plain intersection test.
			if (dist > 0)
			{
				return g.GetBoundingBox(FirstNode).GetEuclideanDistance(g.GetBoundingBox(SecondNode)) < dist;
			}
			else
			{
				return YRectangle.Intersects(g.GetBoundingBox(FirstNode), g.GetBoundingBox(SecondNode));
			}
		}
	}

	/// <summary>
	/// Defines a node as a plane object, used for the intersection test algorithm
	/// </summary>
	internal class NodeBox : IPlaneObject
	{
		internal NodeBox(Node node, YRectangle rectangle)
		{
			Node = node;
			BoundingBox = rectangle;
		}

		/// <summary>
		/// The associated node of this bounding box.
		/// </summary>
		public virtual Node Node{get;}

		/// <summary>
		/// The bounding rectangle of the node
		/// </summary>
		public virtual YRectangle BoundingBox{get;}
	}

	/// <summary>
	/// Compares two nodes by their angle around the origin.
	/// </summary>
	private sealed class AngleComparer : System.Collections.Generic.IComparer<object>
	{
		private readonly LayoutGraph graph;
		public AngleComparer(LayoutGraph graph)
		{
			this.graph = graph;
		}

		public int Compare(object edge1, object edge2)
		{
			Node edg1 = (Node)edge1;
			Node edg2 = (Node)edge2;

			double sz1 = System.Math.Atan2(graph.GetCenterY(edg1), graph.GetCenterX(edg1));
			double sz2 = System.Math.Atan2(graph.GetCenterY(edg2), graph.GetCenterX(edg2));
			return sz1 < sz2 ? - 1 : sz1 > sz2 ? 1 : 0;
		}
	}

	/// <summary>
	/// Sets the radius of each node's layout data to the larger side of the node.
	/// </summary>
	internal class NodeSizeSetter : ILayerAssigner
	{
		public virtual void AssignLayer(OrganicLayoutContext context, OrganicLayoutState state)
		{
			LayoutGraph graph = state.GetLayoutGraph();
			INodeCursor ic = graph.GetNodeCursor();
			while (ic.Ok)
			{
				Node n = ic.Node;
				state.GetNodeData(n).SetRadius(System.Math.Max(graph.GetWidth(n), graph.GetHeight(n)));

				ic.Next();
			}
		}
	}

	/// <summary>
	/// Sets the energy of the peripheral nodes' layout data.
	/// </summary>
	internal class PeripheralNodeSizer : ILayerAssigner
	{
		private readonly ExtentAwareCircularLayout layout;
		public virtual void AssignLayer(OrganicLayoutContext context, OrganicLayoutState state)
		{
			INodeCursor nc = layout.coreNodes.Nodes();
			while (nc.Ok)
			{
				state.GetNodeData(nc.Node).SetEnergy(1.0d);
				nc.Next();
			}
		}
		internal PeripheralNodeSizer(ExtentAwareCircularLayout layout)
		{
			this.layout = layout;
		}
	}

	/// <summary>
	/// Circle region that records the distance computed for each node.
	/// </summary>
	internal class DistanceTrackingStrategy : CircleRegion
	{
		private readonly ExtentAwareCircularLayout layout;
		public override ISegmentMetrics CalculatePath(INodeView view, OrganicLayoutContext context, ILayoutTarget target)
		{
			base.CalculatePath(view, context, target);

			layout.coreCandMap.SetDouble(view.GetNode(), target.Length());
			return target;
		}
		internal DistanceTrackingStrategy(ExtentAwareCircularLayout layout)
		{
			this.layout = layout;
		}
	}

	/// <summary>
	/// Enlarges the radius of the circle region depending on the recorded distances of the inner nodes
	/// and scales the positions of the peripheral nodes accordingly.
	/// </summary>
	internal class RadiusRelaxer : ILayerAssigner
	{
		private double radiusStep;
		virtual public double RadiusStep{
			get{
				return radiusStep;
			}
			set{
				radiusStep = value;
			}
		}
		private double accumulatedRadius;
		virtual public double AccumulatedRadius{
			get{
				return accumulatedRadius;
			}
			set{
				accumulatedRadius = value;
			}
		}
		private readonly ExtentAwareCircularLayout layout;
		public virtual void AssignLayer(OrganicLayoutContext context, OrganicLayoutState state)
		{
			Graph graph = state.GetLayoutGraph();
			// Without inner nodes there is nothing to relax, and the division below would be by
			// zero.
			if ((graph.N - layout.coreNodes.Count) <= 0)
			{
				return ;
			}

			double maxNeigh = 0.0;
			double normfactor = 1.0 / state.GetAverageWeight();
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok)
			{
				Node node = nc.Node;
				//Skip SC-Nodes
				if (!layout.excludeMap.GetBool(node))
				{
					double nw = (state.GetNodeView(node).GetWeight() * normfactor);
					maxNeigh += layout.coreCandMap.GetDouble(node) * nw;
				}
				nc.Next();
			}
			maxNeigh = maxNeigh / (graph.N - layout.coreNodes.Count);
			double minAssignment = RadiusStep;
			double conv = 1 - context.GetProgress();
			// The growth fades as the simulation progresses and is applied only when it reaches at
			// least one full RadiusStep.
			double fit = RadiusStep * maxNeigh * conv;
			if ((maxNeigh != 0.0) && (fit >= minAssignment))
			{
				double oldRadius = AccumulatedRadius;
				AccumulatedRadius += fit;
				layout.radiusFunction.SetOuterRadius(AccumulatedRadius);
				// Cycle nodes are scaled around the origin by the same ratio as the ring, so they
				// stay on it.
				double scaling = AccumulatedRadius / oldRadius;
				INodeCursor nc2 = layout.coreNodes.Nodes();
				while (nc2.Ok)
				{
					Node node = nc2.Node;
					OrganicLayoutState.NodeData nodeData = state.GetNodeData(node);
					double x = nodeData.GetX() * scaling;
					double y = nodeData.GetY() * scaling;
					nodeData.SetPosition(x, y, 0);
					nc2.Next();
				}
			}
		}
		internal RadiusRelaxer(ExtentAwareCircularLayout layout)
		{
			this.layout = layout;
		}
	}
	#endregion

	/// <summary>
	/// Key of the data provider that receives the peripheral nodes.
	/// </summary>
	private static readonly GraphDpKey<NodeList> s_gdpkey = new GraphDpKey<NodeList>(typeof(ExtentAwareCircularLayout), "PeripheralSequenceDpKey");
}
