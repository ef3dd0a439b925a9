/*
 * Builds comparers that sort edges around the nodes of a layered graph. They read per-node layer
 * and position arrays and per-edge side and rank arrays, indexed by Node.Index and Edge.Index.
 * CreateFromLayers walks every layer once to fill the node arrays, turns each edge's port
 * constraints into side codes and ranks strongly constrained edges by port coordinate. It then
 * passes the arrays to Create, which wraps them in side and rank comparers chosen by the two mode
 * arguments. The instance then hands out composite comparers that hold the same arrays by
 * reference, so later writes to those arrays change later comparisons. The nested position
 * comparers instead key each edge by a number made of its node's place plus a small per-side port
 * offset.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

/// <summary>
/// Creates comparers that order the edges around the nodes of a layered graph
/// by node layers, port sides and port ranks.
/// </summary>
internal sealed class EdgeOrderComparers
{
	/// <summary>
	/// Side value for edges without a side constraint.
	/// </summary>
	public const sbyte UnassignedSide = -2;

	/// <summary>
	/// Side value for edges that end at the west side.
	/// </summary>
	public const sbyte WestSide = -1;

	/// <summary>
	/// Side value for edges that end at the north or south side.
	/// </summary>
	public const sbyte CenterSide = 0;

	/// <summary>
	/// Side value for edges that end at the east side.
	/// </summary>
	public const sbyte EastSide = 1;

	/// <summary>
	/// Shared by every composite comparer this instance creates. Create fills rankComparer with a
	/// NodeRankComparer over the node layers and positionComparer with a LayerNodeComparer over the
	/// node positions.
	/// </summary>
	private readonly IComparer<object> rankComparer;
	private readonly IComparer<object> positionComparer;
	private readonly IComparer<object> sourceSideComparer;
	private readonly IComparer<object> targetSideComparer;
	private readonly IComparer<object> sourceRankComparer;
	private readonly IComparer<object> targetRankComparer;
	/// <summary>
	/// Layer value per node index. A negative entry makes the composite comparers judge an edge by
	/// a neighbouring edge of that node instead of by the node itself.
	/// </summary>
	private readonly int[] nodeLayers;

	/// <summary>
	/// Side modes read by Create, deciding how UnassignedSide compares with assigned sides. Any
	/// value not listed here selects UnassignedFirstComparer.
	/// </summary>
	public const sbyte CenteredSideMode = 0;
	public const sbyte UnassignedFirstSideMode = 1;
	public const sbyte UnassignedLastSideMode = 2;
	public const sbyte IgnoreUnassignedSideMode = 3;

	/// <summary>
	/// Rank modes read by Create. A rank at or below zero counts as "no rank", which is what every
	/// edge without a strong constraint keeps. Any value other than 1 or 3 selects
	/// NonPositiveFirstRankComparer.
	/// </summary>
	public const sbyte NonPositiveFirstRankMode = 0;
	public const sbyte NonPositiveLastRankMode = 1;
	public const sbyte PositiveOnlyRankMode = 3;

	/// <summary>
	/// Compared as sbyte against INodeData.Type by SourceEdgePositionComparer and
	/// TargetEdgePositionComparer to give edges at such nodes a fixed order.
	/// </summary>
	private const sbyte GroupBeginType = 12;
	private const sbyte GroupEndType = 13;

	/// <summary>
	/// The given arrays are stored by reference, not copied. Each mode builds the source and the
	/// target comparer of the same kind, so both ends of an edge follow one rule.
	/// </summary>
	public static EdgeOrderComparers Create(int[] nodeLayers, int[] nodePositions, sbyte[] sourceSides, int[] sourceRanks, sbyte[] targetSides, int[] targetRanks, sbyte sideMode, sbyte rankMode)
	{
		IComparer<object> sourceSideComparer, targetSideComparer;
		switch (sideMode)
		{
			case CenteredSideMode:
				sourceSideComparer = new CenteredSideComparer(sourceSides);
				targetSideComparer = new CenteredSideComparer(targetSides);
				break;
			case UnassignedLastSideMode:
				sourceSideComparer = new UnassignedLastComparer(sourceSides);
				targetSideComparer = new UnassignedLastComparer(targetSides);
				break;
			case IgnoreUnassignedSideMode:
				sourceSideComparer = new IgnoreUnassignedComparer(sourceSides);
				targetSideComparer = new IgnoreUnassignedComparer(targetSides);
				break;
			case UnassignedFirstSideMode:
			default:
				sourceSideComparer = new UnassignedFirstComparer(sourceSides);
				targetSideComparer = new UnassignedFirstComparer(targetSides);
				break;
		}

		IComparer<object> sourceRankComparer, targetRankComparer;
		switch (rankMode)
		{
			case NonPositiveLastRankMode:
				sourceRankComparer = new NonPositiveLastRankComparer(sourceRanks);
				targetRankComparer = new NonPositiveLastRankComparer(targetRanks);
				break;
			case PositiveOnlyRankMode:
				sourceRankComparer = new PositiveOnlyRankComparer(sourceRanks);
				targetRankComparer = new PositiveOnlyRankComparer(targetRanks);
				break;
			case NonPositiveFirstRankMode:
			default:
				sourceRankComparer = new NonPositiveFirstRankComparer(sourceRanks);
				targetRankComparer = new NonPositiveFirstRankComparer(targetRanks);
				break;
		}
		// The private constructor takes source side, source rank, target side, target rank in that
		// order, which differs from the order of Assemble's parameters.
		return new EdgeOrderComparers(nodeLayers, new NodeRankComparer(nodeLayers), new LayerNodeComparer(nodePositions), sourceSideComparer, sourceRankComparer, targetSideComparer, targetRankComparer);
	}

	/// <summary>
	/// Writes the layer and in-layer position of every node in the layers into nodeLayers and
	/// nodePositions, which the caller must size to the node count. Side arrays are always refilled
	/// with UnassignedSide, so side values passed in never survive. Rank arrays are reused as
	/// given, and only strongly constrained edges get a new rank, so all other entries keep their
	/// earlier value (zero when the array is allocated here).
	/// </summary>
	public static EdgeOrderComparers CreateFromLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, int[] nodeLayers, int[] nodePositions, sbyte[] sourceSides, int[] sourceRanks, sbyte[] targetSides, int[] targetRanks, sbyte sideMode, sbyte rankMode)
	{
		// One buffer is shared by every AssignRanks call. A node never lists more edges than the
		// graph holds, so this size always suffices.
		Edge[] edgeBuffer = new Edge[graph.E];
		ObjectArrayList eastEdges = new ObjectArrayList(31);
		ObjectArrayList westEdges = new ObjectArrayList(31);
		ObjectArrayList centerEdges = new ObjectArrayList(31);
		// These comparers sort by descending coordinate. AssignRanks walks the sorted buffer
		// backwards wherever ranks must grow with the coordinate.
		IComparer<object> sourceXComparer = new EdgePointComparer(graph, true, true);
		IComparer<object> sourceYComparer = new EdgePointComparer(graph, true, false);
		IComparer<object> targetXComparer = new EdgePointComparer(graph, false, true);
		IComparer<object> targetYComparer = new EdgePointComparer(graph, false, false);

		if (sourceSides == null)
		{
			sourceSides = new sbyte[graph.EdgeCount];
		}
		// Runs even when the caller supplied the array, so every edge starts out unassigned.
		ArrayUtilities.FillSBytes(sourceSides, UnassignedSide);
		if (sourceRanks == null)
		{
			sourceRanks = new int[graph.EdgeCount];
		}
		if (targetSides == null)
		{
			targetSides = new sbyte[graph.EdgeCount];
		}
		ArrayUtilities.FillSBytes(targetSides, UnassignedSide);
		if (targetRanks == null)
		{
			targetRanks = new int[graph.EdgeCount];
		}

		// Positions restart at 0 in each layer, so a position only orders nodes within the same
		// layer.
		for (int layerIndex = 0; layerIndex < layers.Size(); layerIndex++)
		{
			ILayer layer = layers.GetLayer(layerIndex);
			int position = 0;
			ListCell cell = layer.List.FirstCell;
			while (cell != null)
			{
				Node node = (Node)cell.Info;
				int nodeIndex = node.Index;
				nodeLayers[nodeIndex] = layerIndex;
				nodePositions[nodeIndex] = position;
				eastEdges.Clear();
				westEdges.Clear();
				centerEdges.Clear();
				// Ranks advance by degree+1 for each distinct coordinate. For example, a node with
				// 3 edges hands out ranks 4, 8, 12, so every assigned rank is positive and the
				// rank comparers treat it as ranked.
				int step = node.Degree + 1;

				for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
				{
					int edgeIndex = edge.Index;
					PortConstraint sourcePortConstraint = layoutDataProvider.GetEdgeData(edge).SourcePortConstraint;
					// A missing or AtAnySide constraint leaves the edge UnassignedSide. A weak
					// constraint records only the side. A strong one also collects the edge into
					// its side's list to be ranked.
					if (sourcePortConstraint != null && !sourcePortConstraint.AtAnySide)
					{
						if (!sourcePortConstraint.Strong)
						{
							if (sourcePortConstraint.AtEast)
							{
								sourceSides[edgeIndex] = EastSide;
							}
							else if (sourcePortConstraint.AtWest)
							{
								sourceSides[edgeIndex] = WestSide;
							}
							else
							{
								sourceSides[edgeIndex] = CenterSide;
							}
						}
						else if (sourcePortConstraint.AtEast)
						{
							sourceSides[edgeIndex] = EastSide;
							eastEdges.Add(edge);
						}
						else if (sourcePortConstraint.AtWest)
						{
							sourceSides[edgeIndex] = WestSide;
							westEdges.Add(edge);
						}
						else
						{
							sourceSides[edgeIndex] = CenterSide;
							centerEdges.Add(edge);
						}
					}
					else
					{
						sourceSides[edgeIndex] = UnassignedSide;
					}
				}
				// Given the descending sort, source ranks start from the largest Y on the east
				// side, the smallest Y on the west side, and the smallest X for center edges.
				AssignRanks(eastEdges, edgeBuffer, sourceYComparer, graph, true, false, true, step, sourceRanks);
				AssignRanks(westEdges, edgeBuffer, sourceYComparer, graph, true, false, false, step, sourceRanks);
				AssignRanks(centerEdges, edgeBuffer, sourceXComparer, graph, true, true, false, step, sourceRanks);

				// The lists are cleared again so this node's out-edges are not ranked together
				// with its in-edges.
				eastEdges.Clear();
				westEdges.Clear();
				centerEdges.Clear();

				for (Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
				{
					int edgeIndex = edge.Index;
					PortConstraint targetPortConstraint = layoutDataProvider.GetEdgeData(edge).TargetPortConstraint;
					if (targetPortConstraint != null && !targetPortConstraint.AtAnySide)
					{
						if (!targetPortConstraint.Strong)
						{
							if (targetPortConstraint.AtEast)
							{
								targetSides[edgeIndex] = EastSide;
							}
							else if (targetPortConstraint.AtWest)
							{
								targetSides[edgeIndex] = WestSide;
							}
							else
							{
								targetSides[edgeIndex] = CenterSide;
							}
						}
						else if (targetPortConstraint.AtEast)
						{
							targetSides[edgeIndex] = EastSide;
							eastEdges.Add(edge);
						}
						else if (targetPortConstraint.AtWest)
						{
							targetSides[edgeIndex] = WestSide;
							westEdges.Add(edge);
						}
						else
						{
							targetSides[edgeIndex] = CenterSide;
							centerEdges.Add(edge);
						}
					}
					else
					{
						targetSides[edgeIndex] = UnassignedSide;
					}
				}
				// On the target end the east and west directions are swapped against the source
				// end: east ranks start from the smallest Y, west from the largest Y, and center
				// from the smallest X.
				AssignRanks(eastEdges, edgeBuffer, targetYComparer, graph, false, false, false, step, targetRanks);
				AssignRanks(westEdges, edgeBuffer, targetYComparer, graph, false, false, true, step, targetRanks);
				AssignRanks(centerEdges, edgeBuffer, targetXComparer, graph, false, true, false, step, targetRanks);

				cell = cell.Succ();
				position++;
			}
		}
		// The filled arrays go to Create, so both factories yield comparers of the same shape.
		return Create(nodeLayers, nodePositions, sourceSides, sourceRanks, targetSides, targetRanks, sideMode, rankMode);
	}

	/// <summary>
	/// Sorts the given edges and gives each distinct port coordinate the next rank.
	/// </summary>
	private static void AssignRanks(ObjectArrayList edges, Edge[] edgeBuffer, IComparer<object> comparer, LayoutGraph graph, bool atSource, bool useX, bool ascending, int step, int[] ranks)
	{
		// An empty list leaves every rank untouched. Equal coordinates share a rank, because only
		// a change in coordinate adds step. For example, with step 4 and sorted coordinates 30,
		// 30, 10, the forward walk gives ranks 4, 4, 8, while the backward walk gives 10→4, 30→8,
		// 30→8.
		if (edges.Count > 0)
		{
			edges.ToArray(edgeBuffer);
			// Only the first edges.Count entries are sorted and read, so entries left in the
			// shared buffer by a larger earlier call do not matter.
			ArrayUtilities.SortArrayRange(edgeBuffer, 0, edges.Count, comparer);
			int rank = 0;
			// Starting at double.MinValue makes the first edge start rank step rather than 0.
			double lastCoordinate = double.MinValue;
			for (int i = 0; i < edges.Count; i++)
			{
				Edge edge = edgeBuffer[ascending ? i : edges.Count - 1 - i];
				YPoint point = atSource ? graph.GetSourcePointRel(edge) : graph.GetTargetPointRel(edge);
				double coordinate = useX ? point.X : point.Y;
				if (coordinate != lastCoordinate)
				{
					lastCoordinate = coordinate;
					rank += step;
				}
				ranks[edge.Index] = rank;
			}
		}
	}

	/// <summary>
	/// Lets a caller supply its own comparers. The call reorders the side and rank arguments to
	/// match the private constructor.
	/// </summary>
	public static EdgeOrderComparers Assemble(int[] nodeLayers, IComparer<object> rankComparer, IComparer<object> positionComparer, IComparer<object> sourceSideComparer, IComparer<object> targetSideComparer, IComparer<object> sourceRankComparer, IComparer<object> targetRankComparer)
	{
		return new EdgeOrderComparers(nodeLayers, rankComparer, positionComparer, sourceSideComparer, sourceRankComparer, targetSideComparer, targetRankComparer);
	}

	private EdgeOrderComparers(int[] nodeLayers, IComparer<object> rankComparer, IComparer<object> positionComparer, IComparer<object> sourceSideComparer, IComparer<object> sourceRankComparer, IComparer<object> targetSideComparer, IComparer<object> targetRankComparer)
	{
		this.rankComparer = rankComparer;
		this.nodeLayers = nodeLayers;
		this.positionComparer = positionComparer;
		this.sourceSideComparer = sourceSideComparer;
		this.targetSideComparer = targetSideComparer;
		this.sourceRankComparer = sourceRankComparer;
		this.targetRankComparer = targetRankComparer;
	}

	/// <summary>
	/// For edges meeting at one end node. The position comparer orders the end nodes, the side
	/// comparer serves as the first edge tie break and the rank comparer as the second.
	/// </summary>
	public IComparer<object> CreateOrderComparer(bool atSource)
	{
		if (atSource)
		{
			return new SharedSourceComparer(this.nodeLayers, this.positionComparer, this.sourceSideComparer, this.sourceRankComparer);
		}
		return new SharedTargetComparer(this.nodeLayers, this.positionComparer, this.targetSideComparer, this.targetRankComparer);
	}

	/// <summary>
	/// For atSource true, ProviderTargetComparer orders first by source side and rank, then by
	/// target nodes, using target side and rank as late tie breaks. False mirrors this. The
	/// provider is only read when side comparisons skip edges at negative-layer nodes.
	/// </summary>
	public IComparer<object> CreatePortComparer(bool atSource, ILayoutDataProvider layoutDataProvider)
	{
		if (atSource)
		{
			return new ProviderTargetComparer(this.nodeLayers, this.rankComparer, this.positionComparer, this.sourceSideComparer, this.sourceRankComparer, this.targetSideComparer, this.targetRankComparer, layoutDataProvider);
		}
		return new ProviderSourceComparer(this.nodeLayers, this.rankComparer, this.positionComparer, this.targetSideComparer, this.targetRankComparer, this.sourceSideComparer, this.sourceRankComparer, layoutDataProvider);
	}

	/// <summary>
	/// The same pairing as CreatePortComparer, but the returned comparers skip the initial side and
	/// rank steps.
	/// </summary>
	public IComparer<object> CreateSideComparer(bool atSource)
	{
		if (atSource)
		{
			return new InEdgeTargetComparer(this.nodeLayers, this.rankComparer, this.positionComparer, this.sourceSideComparer, this.sourceRankComparer, this.targetSideComparer, this.targetRankComparer);
		}
		return new OutEdgeSourceComparer(this.nodeLayers, this.rankComparer, this.positionComparer, this.targetSideComparer, this.targetRankComparer, this.sourceSideComparer, this.sourceRankComparer);
	}

	/// <summary>
	/// Returns 0, so the pair counts as equal, when either edge touches a negative-layer node and
	/// SourceEdgeCheck finds no side-restricted port constraint on it. Otherwise the given comparer
	/// decides.
	/// </summary>
	internal static int CompareEdgesSkippingUnplaced(Edge edge1, Edge edge2, IComparer<object> comparer, int[] nodeLayers, ILayoutDataProvider layoutDataProvider)
	{
		if (HasSpecialEnd(edge1, nodeLayers) && !SourceEdgeCheck(edge1, layoutDataProvider) || HasSpecialEnd(edge2, nodeLayers) && !SourceEdgeCheck(edge2, layoutDataProvider))
		{
			return 0;
		}
		return comparer.Compare(edge1, edge2);
	}

	private static bool HasSpecialEnd(Edge edge, int[] nodeLayers)
	{
		// Tests both end nodes, so a negative layer at either end triggers the skip.
		return nodeLayers[edge.Source.Index] < 0 || nodeLayers[edge.Target.Index] < 0;
	}

	private static bool SourceEdgeCheck(Edge edge1, ILayoutDataProvider layoutDataProvider)
	{
		// A null provider or missing edge data makes the edge count as unconstrained.
		if (layoutDataProvider != null && layoutDataProvider.GetEdgeData(edge1) != null)
		{
			IEdgeData edgeData1 = layoutDataProvider.GetEdgeData(edge1);
			PortConstraint p1 = edgeData1.SourcePortConstraint;
			PortConstraint p2 = edgeData1.TargetPortConstraint;
			if (p1 != null && !p1.AtAnySide)
			{
				return true;
			}
			return p2 != null && !p2.AtAnySide;
		}
		return false;
	}

	/// <summary>
	/// Orders edges by source. Edges sharing a source are ordered by the two edge comparers, and
	/// edges from different ordinary sources by the node comparer.
	/// </summary>
	internal sealed class SharedSourceComparer : IComparer<object>, Comparers.IOrderedComparer
	{
		internal readonly int[] nodeLayers;
		internal readonly IComparer<object> nodeRankComparer;
		internal readonly IComparer<object> edgeRankComparer;
		internal readonly IComparer<object> edgeIndexComparer;

		internal SharedSourceComparer(int[] nodeLayers, IComparer<object> nodeRankComparer, IComparer<object> edgeRankComparer, IComparer<object> edgeIndexComparer)
		{
			this.nodeLayers = nodeLayers;
			this.nodeRankComparer = nodeRankComparer;
			this.edgeRankComparer = edgeRankComparer;
			this.edgeIndexComparer = edgeIndexComparer;
		}

		public int Compare(object edge1, object edge2)
		{
			Edge e1 = (Edge)edge1;
			Edge e2 = (Edge)edge2;
			Node s1 = e1.Source;
			Node s2 = e2.Source;
			if (s1 == s2)
			{
				// If both edge comparers return 0 the pair compares equal. No index fallback
				// exists here.
				int bsResult = this.edgeRankComparer.Compare(e1, e2);
				if (bsResult == 0)
				{
					return this.edgeIndexComparer.Compare(e1, e2);
				}
				return bsResult;
			}
			// For a negative-layer source the code takes the next out-edge of that source, or the
			// previous one when e1 is last, and uses that sibling's target. This requires such a
			// source to have at least two out-edges.
			if (this.nodeLayers[s1.Index] < 0)
			{
				Edge bse1 = (e1.NextOutEdge == null) ? e1.PrevOutEdge : e1.NextOutEdge;
				Node bsn1 = bse1.Target;
				if (this.nodeLayers[s2.Index] < 0)
				{
					Edge bse2 = (e2.NextOutEdge == null) ? e2.PrevOutEdge : e2.NextOutEdge;
					Node bsn2 = bse2.Target;
					// If one edge's target sorts before its sibling's target and the other's sorts
					// after, that settles the order at once. For example, sr = -1 and r2 = 1
					// returns 1.
					int sr = this.nodeRankComparer.Compare(e1.Target, bsn1);
					int r2 = this.nodeRankComparer.Compare(e2.Target, bsn2);
					if (sr < 0)
					{
						if (r2 > 0)
						{
							return 1;
						}
					}
					else if (r2 < 0)
					{
						return -1;
					}
					// The siblings' targets, then the siblings' edge keys, are compared with the
					// arguments swapped, which reverses their order.
					int rk = this.nodeRankComparer.Compare(bsn2, bsn1);
					if (rk == 0)
					{
						int bsr2 = this.edgeRankComparer.Compare(bse2, bse1);
						if (bsr2 == 0)
						{
							int bsr2r = this.edgeIndexComparer.Compare(bse2, bse1);
							if (bsr2r == 0)
							{
								// The final fallback is source index order, flipped when sr is
								// negative and 0 when sr is 0.
								return Comparers.CompareInts(s1.Index, s2.Index) * sr;
							}
							return bsr2r;
						}
						return bsr2;
					}
					return rk;
				}
				// When only e1's source is special, the result depends only on e1's target against
				// its sibling's target. e2 is not consulted.
				return this.nodeRankComparer.Compare(bsn1, e1.Target);
			}
			if (this.nodeLayers[s2.Index] < 0)
			{
				// Mirrors the e1 case. The sign comes only from e2's target against its sibling's
				// target.
				Node bsn2 = (e2.NextOutEdge == null) ? e2.PrevOutEdge.Target : e2.NextOutEdge.Target;
				return this.nodeRankComparer.Compare(e2.Target, bsn2);
			}
			return this.nodeRankComparer.Compare(s1, s2);
		}
	}

	/// <summary>
	/// Sort keys in order: side, then rank (both on the ends given to the constructor), then the
	/// other end's nodes, the other side, the tie breaker and finally the edge index.
	/// </summary>
	internal sealed class ProviderTargetComparer : IComparer<object>, Comparers.IOrderedComparer
	{
		private readonly IComparer<object> layerComparer;
		private readonly IComparer<object> nodeComparer;
		private readonly IComparer<object> sideComparer;
		private readonly IComparer<object> rankComparer;
		private readonly IComparer<object> otherSideComparer;
		/// <summary>
		/// Not readonly, so the property can swap the last comparer after construction. It is
		/// dereferenced without a null check.
		/// </summary>
		private IComparer<object> tieBreaker;
		private readonly int[] nodeLayers;
		private readonly ILayoutDataProvider layoutDataProvider;

		internal ProviderTargetComparer(int[] nodeLayers, IComparer<object> layerComparer, IComparer<object> nodeComparer, IComparer<object> sideComparer, IComparer<object> rankComparer, IComparer<object> otherSideComparer, IComparer<object> tieBreaker, ILayoutDataProvider layoutDataProvider)
		{
			this.nodeLayers = nodeLayers;
			this.layoutDataProvider = layoutDataProvider;
			this.layerComparer = layerComparer;
			this.nodeComparer = nodeComparer;
			this.sideComparer = sideComparer;
			this.rankComparer = rankComparer;
			this.tieBreaker = tieBreaker;
			this.otherSideComparer = otherSideComparer;
		}

		public IComparer<object> TieBreaker
		{
			get
			{
				return this.tieBreaker;
			}
			set
			{
				this.tieBreaker = value;
			}
		}

		public int Compare(object edge1, object edge2)
		{
			Edge e1 = (Edge)edge1;
			Edge e2 = (Edge)edge2;
			Node s1 = e1.Source;
			Node s2 = e2.Source;
			// The side step may report 0 for edges at negative-layer nodes, which passes the
			// decision on to the rank comparer.
			int bsResult = EdgeOrderComparers.CompareEdgesSkippingUnplaced(e1, e2, this.sideComparer, this.nodeLayers, this.layoutDataProvider);
			if (bsResult == 0)
			{
				int rankResult = this.rankComparer.Compare(e1, e2);
				if (rankResult == 0)
				{
					Node t1 = e1.Target;
					Node t2 = e2.Target;
					// A negative-layer target is resolved through a sibling in-edge's source,
					// following the same sign rule as SharedSourceComparer with targets and
					// sources exchanged.
					if (this.nodeLayers[t1.Index] < 0)
					{
						Edge bse1 = (e1.NextInEdge == null) ? e1.PrevInEdge : e1.NextInEdge;
						Node bsn1 = bse1.Source;
						if (this.nodeLayers[t2.Index] < 0)
						{
							Edge bse2 = (e2.NextInEdge == null) ? e2.PrevInEdge : e2.NextInEdge;
							Node bsn2 = bse2.Source;
							int nr = this.nodeComparer.Compare(s1, bsn1);
							int rn = this.nodeComparer.Compare(s2, bsn2);
							if (nr < 0)
							{
								if (rn > 0)
								{
									return 1;
								}
							}
							else if (rn < 0)
							{
								return -1;
							}
							int rk = this.nodeComparer.Compare(bsn2, bsn1);
							if (rk == 0)
							{
								int r2 = this.sideComparer.Compare(bse2, bse1);
								if (r2 == 0)
								{
									int r2r = this.rankComparer.Compare(bse2, bse1);
									if (r2r == 0)
									{
										// The final fallback is target index order, scaled by nr,
										// so it is 0 whenever e1's source matches its sibling's
										// source.
										return Comparers.CompareInts(t1.Index, t2.Index) * nr;
									}
									return r2r;
								}
								return r2;
							}
							return rk;
						}
						return this.nodeComparer.Compare(bsn1, s1);
					}
					if (this.nodeLayers[t2.Index] < 0)
					{
						Node bsn2 = (e2.NextInEdge == null) ? e2.PrevInEdge.Source : e2.NextInEdge.Source;
						return this.nodeComparer.Compare(s2, bsn2);
					}
					// Ordinary targets: the target nodes are compared, and only when they tie does
					// the chain fall through to the other side, the tie breaker and the edge
					// index. The edge index gives a final order whenever two distinct edges differ
					// in Index.
					int tr = this.nodeComparer.Compare(t1, t2);
					if (tr == 0)
					{
						int fr = this.otherSideComparer.Compare(e1, e2);
						if (fr == 0)
						{
							int frr = this.tieBreaker.Compare(e1, e2);
							if (frr == 0)
							{
								return Comparers.CompareInts(e1.Index, e2.Index);
							}
							return frr;
						}
						return fr;
					}
					return tr;
				}
				return rankResult;
			}
			return bsResult;
		}
	}

	/// <summary>
	/// Like ProviderTargetComparer without the leading side and rank steps, so target nodes decide
	/// first. Side and rank are only read for the siblings of negative-layer targets.
	/// </summary>
	internal sealed class InEdgeTargetComparer : IComparer<object>, Comparers.IOrderedComparer
	{
		private readonly IComparer<object> layerComparer;
		private readonly IComparer<object> nodeComparer;
		private readonly IComparer<object> sideComparer;
		private readonly IComparer<object> rankComparer;
		private readonly IComparer<object> otherSideComparer;
		private IComparer<object> tieBreaker;
		private readonly int[] nodeLayers;

		internal InEdgeTargetComparer(int[] nodeLayers, IComparer<object> layerComparer, IComparer<object> nodeComparer, IComparer<object> sideComparer, IComparer<object> rankComparer, IComparer<object> otherSideComparer, IComparer<object> tieBreaker)
		{
			this.nodeLayers = nodeLayers;
			this.layerComparer = layerComparer;
			this.nodeComparer = nodeComparer;
			this.sideComparer = sideComparer;
			this.rankComparer = rankComparer;
			this.tieBreaker = tieBreaker;
			this.otherSideComparer = otherSideComparer;
		}

		/// <summary>
		/// Method pair in place of a property. Changing the tie breaker affects only comparisons
		/// made afterwards.
		/// </summary>
		internal IComparer<object> GetTieBreaker()
		{
			return this.tieBreaker;
		}

		internal void SetTieBreaker(IComparer<object> tieBreaker)
		{
			this.tieBreaker = tieBreaker;
		}

		public int Compare(object edge1, object edge2)
		{
			Edge e1 = (Edge)edge1;
			Edge e2 = (Edge)edge2;
			Node s1 = e1.Source;
			Node s2 = e2.Source;
			Node t1 = e1.Target;
			Node t2 = e2.Target;
			// A negative-layer target needs another in-edge at that node, because the sibling is
			// read without a null check.
			if (this.nodeLayers[t1.Index] < 0)
			{
				Edge bse1 = (e1.NextInEdge == null) ? e1.PrevInEdge : e1.NextInEdge;
				Node bsn1 = bse1.Source;
				if (this.nodeLayers[t2.Index] < 0)
				{
					Edge bse2 = (e2.NextInEdge == null) ? e2.PrevInEdge : e2.NextInEdge;
					Node bsn2 = bse2.Source;
					int nr = this.nodeComparer.Compare(s1, bsn1);
					int rn = this.nodeComparer.Compare(s2, bsn2);
					if (nr < 0)
					{
						if (rn > 0)
						{
							return 1;
						}
					}
					else if (rn < 0)
					{
						return -1;
					}
					int rk = this.nodeComparer.Compare(bsn2, bsn1);
					if (rk == 0)
					{
						int r2 = this.sideComparer.Compare(bse2, bse1);
						if (r2 == 0)
						{
							int r2r = this.rankComparer.Compare(bse2, bse1);
							if (r2r == 0)
							{
								// Reached only when sibling sources, sides and ranks all tie. It
								// yields 0 when nr is 0.
								return Comparers.CompareInts(t1.Index, t2.Index) * nr;
							}
							return r2r;
						}
						return r2;
					}
					return rk;
				}
				return this.nodeComparer.Compare(bsn1, s1);
			}
			if (this.nodeLayers[t2.Index] < 0)
			{
				Node bsn2 = (e2.NextInEdge == null) ? e2.PrevInEdge.Source : e2.NextInEdge.Source;
				return this.nodeComparer.Compare(s2, bsn2);
			}
			// The other-side comparer applies only among edges whose targets compare equal.
			int tr = this.nodeComparer.Compare(t1, t2);
			if (tr == 0)
			{
				int fr = this.otherSideComparer.Compare(e1, e2);
				if (fr == 0)
				{
					int frr = this.tieBreaker.Compare(e1, e2);
					if (frr == 0)
					{
						return Comparers.CompareInts(e1.Index, e2.Index);
					}
					return frr;
				}
				return fr;
			}
			return tr;
		}
	}

	/// <summary>
	/// Mirror of SharedSourceComparer on the target end. It walks sibling in-edges and their
	/// sources instead of out-edges and targets.
	/// </summary>
	internal sealed class SharedTargetComparer : IComparer<object>, Comparers.IOrderedComparer
	{
		internal readonly IComparer<object> nodeRankComparer;
		internal readonly IComparer<object> edgeRankComparer;
		internal readonly IComparer<object> edgeIndexComparer;
		internal readonly int[] nodeLayers;

		internal SharedTargetComparer(int[] nodeLayers, IComparer<object> nodeRankComparer, IComparer<object> edgeRankComparer, IComparer<object> edgeIndexComparer)
		{
			this.nodeLayers = nodeLayers;
			this.nodeRankComparer = nodeRankComparer;
			this.edgeRankComparer = edgeRankComparer;
			this.edgeIndexComparer = edgeIndexComparer;
		}

		public int Compare(object edge1, object edge2)
		{
			Edge e1 = (Edge)edge1;
			Edge e2 = (Edge)edge2;
			Node t1 = e1.Target;
			Node t2 = e2.Target;
			if (t1 == t2)
			{
				// Edges into the same target are ordered by the first and then the second edge
				// comparer, and are equal if both tie.
				int bsResult = this.edgeRankComparer.Compare(e1, e2);
				if (bsResult == 0)
				{
					return this.edgeIndexComparer.Compare(e1, e2);
				}
				return bsResult;
			}
			if (this.nodeLayers[t1.Index] < 0)
			{
				Edge bse1 = (e1.NextInEdge == null) ? e1.PrevInEdge : e1.NextInEdge;
				Node bsn1 = bse1.Source;
				if (this.nodeLayers[t2.Index] < 0)
				{
					Edge bse2 = (e2.NextInEdge == null) ? e2.PrevInEdge : e2.NextInEdge;
					Node bsn2 = bse2.Source;
					// nr and rn compare each edge's source with its sibling's source. Opposite
					// signs settle the order straight away.
					int nr = this.nodeRankComparer.Compare(e1.Source, bsn1);
					int rn = this.nodeRankComparer.Compare(e2.Source, bsn2);
					if (nr < 0)
					{
						if (rn > 0)
						{
							return 1;
						}
					}
					else if (rn < 0)
					{
						return -1;
					}
					int rk = this.nodeRankComparer.Compare(bsn2, bsn1);
					if (rk == 0)
					{
						int r2 = this.edgeRankComparer.Compare(bse2, bse1);
						if (r2 == 0)
						{
							int r2r = this.edgeIndexComparer.Compare(bse2, bse1);
							if (r2r == 0)
							{
								// The final fallback is target index order times nr.
								return Comparers.CompareInts(t1.Index, t2.Index) * nr;
							}
							return r2r;
						}
						return r2;
					}
					return rk;
				}
				return this.nodeRankComparer.Compare(bsn1, e1.Source);
			}
			if (this.nodeLayers[t2.Index] < 0)
			{
				Node bsn2 = (e2.NextInEdge == null) ? e2.PrevInEdge.Source : e2.NextInEdge.Source;
				return this.nodeRankComparer.Compare(e2.Source, bsn2);
			}
			// Different ordinary targets are ordered only by the node comparer.
			return this.nodeRankComparer.Compare(t1, t2);
		}
	}

	/// <summary>
	/// Source-end counterpart of ProviderTargetComparer. It compares the given side and rank first,
	/// then source nodes, with a negative-layer source resolved through a sibling out-edge's
	/// target.
	/// </summary>
	internal sealed class ProviderSourceComparer : IComparer<object>, Comparers.IOrderedComparer
	{
		private readonly IComparer<object> layerComparer;
		private readonly IComparer<object> nodeComparer;
		private readonly IComparer<object> sideComparer;
		private readonly IComparer<object> rankComparer;
		private readonly IComparer<object> otherSideComparer;
		private IComparer<object> tieBreaker;
		private readonly int[] nodeLayers;
		private readonly ILayoutDataProvider layoutDataProvider;

		internal ProviderSourceComparer(int[] nodeLayers, IComparer<object> layerComparer, IComparer<object> nodeComparer, IComparer<object> sideComparer, IComparer<object> rankComparer, IComparer<object> otherSideComparer, IComparer<object> tieBreaker, ILayoutDataProvider layoutDataProvider)
		{
			this.nodeLayers = nodeLayers;
			this.layoutDataProvider = layoutDataProvider;
			this.layerComparer = layerComparer;
			this.nodeComparer = nodeComparer;
			this.sideComparer = sideComparer;
			this.rankComparer = rankComparer;
			this.tieBreaker = tieBreaker;
			this.otherSideComparer = otherSideComparer;
		}

		public IComparer<object> TieBreaker
		{
			get
			{
				return this.tieBreaker;
			}
			set
			{
				this.tieBreaker = value;
			}
		}

		public int Compare(object edge1, object edge2)
		{
			Edge e1 = (Edge)edge1;
			Edge e2 = (Edge)edge2;
			Node t1 = e1.Target;
			Node t2 = e2.Target;
			// A 0 from the side step, including the skipped case, moves on to the rank comparer.
			int bsResult = EdgeOrderComparers.CompareEdgesSkippingUnplaced(e1, e2, this.sideComparer, this.nodeLayers, this.layoutDataProvider);
			if (bsResult == 0)
			{
				int rankResult = this.rankComparer.Compare(e1, e2);
				if (rankResult == 0)
				{
					Node s1 = e1.Source;
					Node s2 = e2.Source;
					if (this.nodeLayers[s1.Index] < 0)
					{
						Edge bse1 = (e1.NextOutEdge == null) ? e1.PrevOutEdge : e1.NextOutEdge;
						Node bsn1 = bse1.Target;
						if (this.nodeLayers[s2.Index] < 0)
						{
							Edge bse2 = (e2.NextOutEdge == null) ? e2.PrevOutEdge : e2.NextOutEdge;
							Node bsn2 = bse2.Target;
							// r and rn compare each target with its sibling's target. Opposite
							// signs return immediately.
							int r = this.nodeComparer.Compare(t1, bsn1);
							int rn = this.nodeComparer.Compare(t2, bsn2);
							if (r < 0)
							{
								if (rn > 0)
								{
									return 1;
								}
							}
							else if (rn < 0)
							{
								return -1;
							}
							int brRes = this.nodeComparer.Compare(bsn2, bsn1);
							if (brRes == 0)
							{
								int r2r = this.sideComparer.Compare(bse2, bse1);
								if (r2r == 0)
								{
									int r2re = this.rankComparer.Compare(bse2, bse1);
									if (r2re == 0)
									{
										// The final fallback is source index order times r.
										return Comparers.CompareInts(s1.Index, s2.Index) * r;
									}
									return r2re;
								}
								return r2r;
							}
							return brRes;
						}
						return this.nodeComparer.Compare(bsn1, t1);
					}
					if (this.nodeLayers[s2.Index] < 0)
					{
						Node bsn2 = (e2.NextOutEdge == null) ? e2.PrevOutEdge.Target : e2.NextOutEdge.Target;
						return this.nodeComparer.Compare(t2, bsn2);
					}
					// Ordinary sources: the source nodes are compared first, then the other side,
					// the tie breaker and the edge index.
					int sr = this.nodeComparer.Compare(s1, s2);
					if (sr == 0)
					{
						int fr = this.otherSideComparer.Compare(e1, e2);
						if (fr == 0)
						{
							int frr = this.tieBreaker.Compare(e1, e2);
							if (frr == 0)
							{
								return Comparers.CompareInts(e1.Index, e2.Index);
							}
							return frr;
						}
						return fr;
					}
					return sr;
				}
				return rankResult;
			}
			return bsResult;
		}
	}

	/// <summary>
	/// Like ProviderSourceComparer without the leading side and rank steps, so source nodes decide
	/// first.
	/// </summary>
	internal sealed class OutEdgeSourceComparer : IComparer<object>, Comparers.IOrderedComparer
	{
		private readonly IComparer<object> layerComparer;
		private readonly IComparer<object> nodeComparer;
		private readonly IComparer<object> sideComparer;
		private readonly IComparer<object> rankComparer;
		private readonly IComparer<object> otherSideComparer;
		private IComparer<object> tieBreaker;
		private readonly int[] nodeLayers;

		internal OutEdgeSourceComparer(int[] nodeLayers, IComparer<object> layerComparer, IComparer<object> nodeComparer, IComparer<object> sideComparer, IComparer<object> rankComparer, IComparer<object> otherSideComparer, IComparer<object> tieBreaker)
		{
			this.nodeLayers = nodeLayers;
			this.layerComparer = layerComparer;
			this.nodeComparer = nodeComparer;
			this.sideComparer = sideComparer;
			this.rankComparer = rankComparer;
			this.tieBreaker = tieBreaker;
			this.otherSideComparer = otherSideComparer;
		}

		internal IComparer<object> GetTieBreaker()
		{
			return this.tieBreaker;
		}

		internal void SetTieBreaker(IComparer<object> tieBreaker)
		{
			this.tieBreaker = tieBreaker;
		}

		public int Compare(object edge1, object edge2)
		{
			Edge e1 = (Edge)edge1;
			Edge e2 = (Edge)edge2;
			Node t1 = e1.Target;
			Node t2 = e2.Target;
			Node s1 = e1.Source;
			Node s2 = e2.Source;
			// A negative-layer source needs a second out-edge, because the sibling's target is
			// read without a null check.
			if (this.nodeLayers[s1.Index] < 0)
			{
				Edge bse1 = (e1.NextOutEdge == null) ? e1.PrevOutEdge : e1.NextOutEdge;
				Node bsn1 = bse1.Target;
				if (this.nodeLayers[s2.Index] < 0)
				{
					Edge bse2 = (e2.NextOutEdge == null) ? e2.PrevOutEdge : e2.NextOutEdge;
					Node bsn2 = bse2.Target;
					int r = this.nodeComparer.Compare(t1, bsn1);
					int rn = this.nodeComparer.Compare(t2, bsn2);
					if (r < 0)
					{
						if (rn > 0)
						{
							return 1;
						}
					}
					else if (rn < 0)
					{
						return -1;
					}
					int brRes = this.nodeComparer.Compare(bsn2, bsn1);
					if (brRes == 0)
					{
						int r2r = this.sideComparer.Compare(bse2, bse1);
						if (r2r == 0)
						{
							int r2re = this.rankComparer.Compare(bse2, bse1);
							if (r2re == 0)
							{
								return Comparers.CompareInts(s1.Index, s2.Index) * r;
							}
							return r2re;
						}
						return r2r;
					}
					return brRes;
				}
				return this.nodeComparer.Compare(bsn1, t1);
			}
			if (this.nodeLayers[s2.Index] < 0)
			{
				Node bsn2 = (e2.NextOutEdge == null) ? e2.PrevOutEdge.Target : e2.NextOutEdge.Target;
				return this.nodeComparer.Compare(t2, bsn2);
			}
			// Edges from sources that compare equal fall through to the other side, the tie
			// breaker and then the edge index.
			int sr = this.nodeComparer.Compare(s1, s2);
			if (sr == 0)
			{
				int fr = this.otherSideComparer.Compare(e1, e2);
				if (fr == 0)
				{
					int frr = this.tieBreaker.Compare(e1, e2);
					if (frr == 0)
					{
						return Comparers.CompareInts(e1.Index, e2.Index);
					}
					return frr;
				}
				return fr;
			}
			return sr;
		}
	}

	/// <summary>
	/// Compares nodes, not edges, by their entry in the given array. Create supplies nodePositions
	/// here.
	/// </summary>
	internal sealed class LayerNodeComparer : IComparer<object>
	{
		internal readonly int[] nodeLayers;

		internal LayerNodeComparer(int[] nodeLayers)
		{
			this.nodeLayers = nodeLayers;
		}

		public int Compare(object edge1, object edge2)
		{
			return Comparers.CompareInts(this.nodeLayers[((Node)edge1).Index], this.nodeLayers[((Node)edge2).Index]);
		}
	}

	/// <summary>
	/// Gives no order when either side is unassigned. Otherwise West (-1) sorts before Center (0)
	/// before East (1).
	/// </summary>
	internal sealed class IgnoreUnassignedComparer : IComparer<object>, Comparers.IOrderedComparer
	{
		internal readonly sbyte[] sideValues;

		internal IgnoreUnassignedComparer(sbyte[] sideValues)
		{
			this.sideValues = sideValues;
		}

		public int Compare(object edge1, object edge2)
		{
			sbyte p1 = this.sideValues[((Edge)edge1).Index];
			sbyte p2 = this.sideValues[((Edge)edge2).Index];
			// Both sides must be assigned before their codes are compared.
			if (p1 != UnassignedSide && p2 != UnassignedSide)
			{
				return Comparers.CompareInts(p1, p2);
			}
			return 0;
		}
	}

	/// <summary>
	/// Unassigned edges sort before every assigned side. Assigned sides keep West, Center, East
	/// order.
	/// </summary>
	internal sealed class UnassignedFirstComparer : IComparer<object>
	{
		internal readonly sbyte[] sideValues;

		internal UnassignedFirstComparer(sbyte[] sideValues)
		{
			this.sideValues = sideValues;
		}

		public int Compare(object edge1, object edge2)
		{
			sbyte p1 = this.sideValues[((Edge)edge1).Index];
			sbyte p2 = this.sideValues[((Edge)edge2).Index];
			if (p1 == UnassignedSide)
			{
				if (p2 == UnassignedSide)
				{
					return 0;
				}
				return -1;
			}
			if (p2 == UnassignedSide)
			{
				return 1;
			}
			return Comparers.CompareInts(p1, p2);
		}
	}

	/// <summary>
	/// Unassigned edges sort after every assigned side. Assigned sides keep West, Center, East
	/// order.
	/// </summary>
	internal sealed class UnassignedLastComparer : IComparer<object>
	{
		internal readonly sbyte[] sideValues;

		internal UnassignedLastComparer(sbyte[] sideValues)
		{
			this.sideValues = sideValues;
		}

		public int Compare(object edge1, object edge2)
		{
			sbyte p1 = this.sideValues[((Edge)edge1).Index];
			sbyte p2 = this.sideValues[((Edge)edge2).Index];
			if (p1 == UnassignedSide)
			{
				if (p2 == UnassignedSide)
				{
					return 0;
				}
				return 1;
			}
			if (p2 == UnassignedSide)
			{
				return -1;
			}
			return Comparers.CompareInts(p1, p2);
		}
	}

	/// <summary>
	/// Unassigned edges are compared as if they were CenterSide. For example, unassigned against
	/// East compares 0 with 1, and unassigned against Center ties.
	/// </summary>
	internal sealed class CenteredSideComparer : IComparer<object>
	{
		internal readonly sbyte[] sideValues;

		internal CenteredSideComparer(sbyte[] sideValues)
		{
			this.sideValues = sideValues;
		}

		public int Compare(object edge1, object edge2)
		{
			sbyte p1 = this.sideValues[((Edge)edge1).Index];
			sbyte p2 = this.sideValues[((Edge)edge2).Index];
			if (p1 == UnassignedSide)
			{
				if (p2 == UnassignedSide)
				{
					return 0;
				}
				return Comparers.CompareInts(0, p2);
			}
			if (p2 == UnassignedSide)
			{
				return Comparers.CompareInts(p1, 0);
			}
			return Comparers.CompareInts(p1, p2);
		}
	}

	/// <summary>
	/// Gives no order unless both ranks are positive, so an unranked edge ties with every edge.
	/// </summary>
	internal sealed class PositiveOnlyRankComparer : IComparer<object>
	{
		internal readonly int[] rankValues;

		internal PositiveOnlyRankComparer(int[] rankValues)
		{
			this.rankValues = rankValues;
		}

		public int Compare(object edge1, object edge2)
		{
			int p1 = this.rankValues[((Edge)edge1).Index];
			int p2 = this.rankValues[((Edge)edge2).Index];
			if (p1 > 0 && p2 > 0)
			{
				return Comparers.CompareInts(p1, p2);
			}
			return 0;
		}
	}

	/// <summary>
	/// Edges without a positive rank sort before ranked edges and tie with each other. Ranked edges
	/// are ordered by rank value.
	/// </summary>
	internal sealed class NonPositiveFirstRankComparer : IComparer<object>
	{
		internal readonly int[] rankValues;

		internal NonPositiveFirstRankComparer(int[] rankValues)
		{
			this.rankValues = rankValues;
		}

		public int Compare(object edge1, object edge2)
		{
			int p1 = this.rankValues[((Edge)edge1).Index];
			int p2 = this.rankValues[((Edge)edge2).Index];
			if (p1 <= 0)
			{
				if (p2 <= 0)
				{
					return 0;
				}
				return -1;
			}
			if (p2 <= 0)
			{
				return 1;
			}
			return Comparers.CompareInts(p1, p2);
		}
	}

	/// <summary>
	/// Edges without a positive rank sort after ranked edges and tie with each other. Ranked edges
	/// are ordered by rank value.
	/// </summary>
	internal sealed class NonPositiveLastRankComparer : IComparer<object>
	{
		internal readonly int[] rankValues;

		internal NonPositiveLastRankComparer(int[] rankValues)
		{
			this.rankValues = rankValues;
		}

		public int Compare(object edge1, object edge2)
		{
			int p1 = this.rankValues[((Edge)edge1).Index];
			int p2 = this.rankValues[((Edge)edge2).Index];
			if (p1 <= 0)
			{
				if (p2 <= 0)
				{
					return 0;
				}
				return 1;
			}
			if (p2 <= 0)
			{
				return -1;
			}
			return Comparers.CompareInts(p1, p2);
		}
	}

	/// <summary>
	/// Compares nodes by their array entry, and Create passes nodeLayers here. A negative entry is
	/// mapped to -(r+1) first.
	/// </summary>
	internal sealed class NodeRankComparer : IComparer<object>
	{
		internal readonly int[] nodeRanks;

		internal NodeRankComparer(int[] nodeRanks)
		{
			this.nodeRanks = nodeRanks;
		}

		public int Compare(object edge1, object edge2)
		{
			int r1 = this.nodeRanks[((Node)edge1).Index];
			int r2 = this.nodeRanks[((Node)edge2).Index];
			// Maps -1 to 0 and -3 to 2, so a node stored as -(k+1) sorts together with layer k.
			if (r1 < 0)
			{
				r1 = -(r1 + 1);
			}
			if (r2 < 0)
			{
				r2 = -(r2 + 1);
			}
			return Comparers.CompareInts(r1, r2);
		}
	}

	/// <summary>
	/// Compares edges by a coordinate of their source or target points, in descending order.
	/// </summary>
	internal sealed class EdgePointComparer : IComparer<object>
	{
		internal bool usesSource;
		internal bool usesFirstCoordinate;
		internal LayoutGraph layoutGraph;

		internal EdgePointComparer(LayoutGraph layoutGraph, bool usesSource, bool usesFirstCoordinate)
		{
			this.usesSource = usesSource;
			this.layoutGraph = layoutGraph;
			this.usesFirstCoordinate = usesFirstCoordinate;
		}

		public int Compare(object edge1, object edge2)
		{
			// Reading e2 before e1 and passing e2's coordinate first inverts the result, so larger
			// coordinates sort first.
			Edge e2 = (Edge)edge2;
			Edge e1 = (Edge)edge1;
			if (this.usesSource)
			{
				if (this.usesFirstCoordinate)
				{
					return Comparers.Compare(this.layoutGraph.GetSourcePointRel(e2).X, this.layoutGraph.GetSourcePointRel(e1).X);
				}
				return Comparers.Compare(this.layoutGraph.GetSourcePointRel(e2).Y, this.layoutGraph.GetSourcePointRel(e1).Y);
			}
			if (this.usesFirstCoordinate)
			{
				return Comparers.Compare(this.layoutGraph.GetTargetPointRel(e2).X, this.layoutGraph.GetTargetPointRel(e1).X);
			}
			return Comparers.Compare(this.layoutGraph.GetTargetPointRel(e2).Y, this.layoutGraph.GetTargetPointRel(e1).Y);
		}
	}

	/// <summary>
	/// Precomputes one float key per edge in the constructor, so later changes to ports or layer
	/// order are not seen.
	/// </summary>
	internal sealed class SourceEdgeOffsetComparer : IComparer<object>
	{
		private readonly float[] sourcePortPositionArray;

		public SourceEdgeOffsetComparer(LayoutGraph layoutGraph, ILayers layers, ILayoutDataProvider layoutDataProvider)
		{
			this.sourcePortPositionArray = new float[layoutGraph.EdgeCount];
			// Keys are set only for out-edges of nodes in the layers. Edges not reached keep 0.
			for (int l = 0; l < layers.Size(); l++)
			{
				ILayer layer = layers.GetLayer(l);
				int layerIdx = 0;
				ListCell cell = layer.List.FirstCell;
				while (cell != null)
				{
					for (Edge edge = ((Node)cell.Info).FirstOutEdge; edge != null; edge = edge.NextOutEdge)
					{
						PortConstraint sourcePortConstraint = layoutDataProvider.GetEdgeData(edge).SourcePortConstraint;
						float portOffset;
						YPoint point = layoutGraph.GetSourcePointRel(edge);
						if (sourcePortConstraint != null && !sourcePortConstraint.AtAnySide)
						{
							switch (sourcePortConstraint.Side)
							{
								case PortSide.West:
									// West ports sit below the node's slot and east ports above
									// it. For example, position 2 with a west port at Y 500 gives
									// 2 - 0.3 + 0.05 = 1.75.
									portOffset = -0.3f + (float)(point.Y / 10000d);
									break;
								case PortSide.East:
									portOffset = 0.3f - (float)(point.Y / 10000d);
									break;
								default:
									portOffset = (float)(point.X / 10000d);
									break;
							}
						}
						else
						{
							portOffset = (float)(point.X / 10000d);
						}
						// The counter restarts per layer, so these keys only order edges whose
						// sources lie in the same layer.
						this.sourcePortPositionArray[edge.Index] = layerIdx + portOffset;
					}
					cell = cell.Succ();
					layerIdx++;
				}
			}
		}

		public int Compare(object edge1, object edge2)
		{
			return Comparers.Compare(this.sourcePortPositionArray[((Edge)edge1).Index], this.sourcePortPositionArray[((Edge)edge2).Index]);
		}
	}

	/// <summary>
	/// Computes each key on demand from the node's INodeData.Position plus the same port offset as
	/// SourceEdgeOffsetComparer.
	/// </summary>
	internal sealed class SourceEdgePositionComparer : IComparer<object>
	{
		private readonly ILayoutDataProvider layoutDataProvider;
		private readonly LayoutGraph layoutGraph;
		private readonly ILayers layers;

		public SourceEdgePositionComparer(LayoutGraph layoutGraph, ILayers layers, ILayoutDataProvider layoutDataProvider)
		{
			this.layoutGraph = layoutGraph;
			this.layoutDataProvider = layoutDataProvider;
			this.layers = layers;
		}

		internal float GetSourcePosition(Edge e)
		{
			PortConstraint sourcePortConstraint = this.layoutDataProvider.GetEdgeData(e).SourcePortConstraint;
			float portOffset;
			YPoint point = this.layoutGraph.GetSourcePointRel(e);
			if (sourcePortConstraint != null && !sourcePortConstraint.AtAnySide)
			{
				switch (sourcePortConstraint.Side)
				{
					case PortSide.West:
						portOffset = -0.3f + (float)(point.Y / 10000d);
						break;
					case PortSide.East:
						portOffset = 0.3f - (float)(point.Y / 10000d);
						break;
					default:
						portOffset = (float)(point.X / 10000d);
						break;
				}
			}
			else
			{
				portOffset = (float)(point.X / 10000d);
			}
			// Unlike the offset comparer, the base here is the provider's node Position rather
			// than the in-layer index.
			return this.layoutDataProvider.GetNodeData(e.Source).Position + portOffset;
		}

		public int Compare(object edge1, object edge2)
		{
			Edge e1 = (Edge)edge1;
			Edge e2 = (Edge)edge2;
			// The group rule is keyed on e1's target type only. If that target has GroupBeginType
			// or GroupEndType, an edge whose source has the same type goes first for
			// GroupBeginType and last for GroupEndType. If neither or both sources match, position
			// decides.
			sbyte snn11 = (sbyte)this.layoutDataProvider.GetNodeData(e1.Target).Type;
			if (snn11 == GroupBeginType || snn11 == GroupEndType)
			{
				bool sn1 = snn11 == GroupBeginType;
				INodeData nodeData1 = this.layoutDataProvider.GetNodeData(e1.Source);
				INodeData nodeData2 = this.layoutDataProvider.GetNodeData(e2.Source);
				if (snn11 == (sbyte)nodeData1.Type && snn11 != (sbyte)nodeData2.Type)
				{
					if (!sn1)
					{
						return 1;
					}
					return -1;
				}
				if (snn11 != (sbyte)nodeData1.Type && snn11 == (sbyte)nodeData2.Type)
				{
					if (!sn1)
					{
						return -1;
					}
					return 1;
				}
			}
			return Comparers.Compare(this.GetSourcePosition(e1), this.GetSourcePosition(e2));
		}
	}

	/// <summary>
	/// Target-end counterpart of SourceEdgeOffsetComparer. It precomputes keys for in-edges of
	/// every node in the layers.
	/// </summary>
	internal sealed class TargetEdgeOffsetComparer : IComparer<object>
	{
		private readonly float[] targetPortPositionArray;

		public TargetEdgeOffsetComparer(LayoutGraph layoutGraph, ILayers layers, ILayoutDataProvider layoutDataProvider)
		{
			this.targetPortPositionArray = new float[layoutGraph.EdgeCount];
			for (int l = 0; l < layers.Size(); l++)
			{
				ILayer layer = layers.GetLayer(l);
				int layerIndex = 0;
				ListCell cell = layer.List.FirstCell;
				while (cell != null)
				{
					for (Edge edge = ((Node)cell.Info).FirstInEdge; edge != null; edge = edge.NextInEdge)
					{
						PortConstraint targetPortConstraint = layoutDataProvider.GetEdgeData(edge).TargetPortConstraint;
						float portOffset;
						YPoint point = layoutGraph.GetTargetPointRel(edge);
						if (targetPortConstraint != null && !targetPortConstraint.AtAnySide)
						{
							switch (targetPortConstraint.Side)
							{
								case PortSide.West:
									// The Y term has the opposite sign from the source end. For
									// example, a west port at Y 500 on position 2 gives 2 - 0.3 -
									// 0.05 = 1.65.
									portOffset = -0.3f - (float)(point.Y / 10000d);
									break;
								case PortSide.East:
									portOffset = 0.3f + (float)(point.Y / 10000d);
									break;
								default:
									portOffset = (float)(point.X / 10000d);
									break;
							}
						}
						else
						{
							portOffset = (float)(point.X / 10000d);
						}
						// Edges not reached keep key 0, and keys only order edges whose targets
						// share a layer.
						this.targetPortPositionArray[edge.Index] = layerIndex + portOffset;
					}
					cell = cell.Succ();
					layerIndex++;
				}
			}
		}

		public int Compare(object edge1, object edge2)
		{
			return Comparers.Compare(this.targetPortPositionArray[((Edge)edge1).Index], this.targetPortPositionArray[((Edge)edge2).Index]);
		}
	}

	/// <summary>
	/// Computes each target key on demand from the target's INodeData.Position plus the target port
	/// offset.
	/// </summary>
	internal sealed class TargetEdgePositionComparer : IComparer<object>
	{
		private readonly ILayoutDataProvider layoutDataProvider;
		private readonly LayoutGraph layoutGraph;
		private readonly ILayers layers;

		public TargetEdgePositionComparer(LayoutGraph layoutGraph, ILayers layers, ILayoutDataProvider layoutDataProvider)
		{
			this.layoutGraph = layoutGraph;
			this.layoutDataProvider = layoutDataProvider;
			this.layers = layers;
		}

		internal float GetTargetPosition(Edge e)
		{
			PortConstraint targetPortConstraint = this.layoutDataProvider.GetEdgeData(e).TargetPortConstraint;
			float portOffset;
			YPoint point = this.layoutGraph.GetTargetPointRel(e);
			if (targetPortConstraint != null && !targetPortConstraint.AtAnySide)
			{
				switch (targetPortConstraint.Side)
				{
					case PortSide.West:
						portOffset = -0.3f - (float)(point.Y / 10000d);
						break;
					case PortSide.East:
						portOffset = 0.3f + (float)(point.Y / 10000d);
						break;
					default:
						portOffset = (float)(point.X / 10000d);
						break;
				}
			}
			else
			{
				portOffset = (float)(point.X / 10000d);
			}
			// The node Position from the provider is the base, so keys track position changes
			// between calls.
			return this.layoutDataProvider.GetNodeData(e.Target).Position + portOffset;
		}

		public int Compare(object edge1, object edge2)
		{
			Edge e1 = (Edge)edge1;
			Edge e2 = (Edge)edge2;
			// The group rule is keyed on e1's source type. An edge whose target shares that type
			// goes last for GroupBeginType and first for GroupEndType, the reverse of
			// SourceEdgePositionComparer.
			sbyte snn11 = (sbyte)this.layoutDataProvider.GetNodeData(e1.Source).Type;
			if (snn11 == GroupBeginType || snn11 == GroupEndType)
			{
				bool sn1 = snn11 == GroupBeginType;
				INodeData nodeData1 = this.layoutDataProvider.GetNodeData(e1.Target);
				INodeData nodeData2 = this.layoutDataProvider.GetNodeData(e2.Target);
				if (snn11 == (sbyte)nodeData1.Type && snn11 != (sbyte)nodeData2.Type)
				{
					if (!sn1)
					{
						return -1;
					}
					return 1;
				}
				if (snn11 != (sbyte)nodeData1.Type && snn11 == (sbyte)nodeData2.Type)
				{
					if (!sn1)
					{
						return 1;
					}
					return -1;
				}
			}
			return Comparers.Compare(this.GetTargetPosition(e1), this.GetTargetPosition(e2));
		}
	}
}
