/*
 * Derives a refined grid for orthogonal shapes. SetOwner scans the convex nodes and finds the
 * tightest spacing any node side needs for its weighted connections, then turns that spacing into
 * an integer number of sub-grid steps per grid spacing. It then stores, for each convex node, its
 * size in grid cells and an offset in sub-grid steps. GetRank/GetDepth and
 * GetInDegree/GetOutDegree return these values and GetWeight returns the step count. SetOwner must
 * run before the getters, and MoveNext disposes the three node maps it created.
 */
using System;

using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

using zaldaNia.Layout;

internal class CompactGridStrategy : IGridStrategy
{
	private OrthogonalShapeGraph owner;

	private INodeMap convexNodes;

	/// <summary>
	/// nodeSizes holds each convex node's width and height in whole grid cells; both are always
	/// even.
	/// </summary>
	private INodeMap nodeSizes;

	/// <summary>
	/// nodeOffsets holds each convex node's x and y offsets in sub-grid steps.
	/// </summary>
	private INodeMap nodeOffsets;

	/// <summary>
	/// gridFactor is the number of sub-grid steps per grid spacing. SetOwner sets it and GetWeight
	/// returns it.
	/// </summary>
	private int gridFactor;

	private int gridSpacing;

	private readonly OrthogonalParallelEdgeRouter edgeRouter;

	public CompactGridStrategy(int spacing, OrthogonalParallelEdgeRouter router)
	{
		this.gridSpacing = spacing;
		this.edgeRouter = router;
	}

	/// <summary>
	/// True when the router reports any edge whose bundle is inactive and still holds edges. With
	/// no router it is false.
	/// </summary>
	private bool HasInactiveBundles(LayoutGraph graph)
	{
		if (this.edgeRouter == null)
		{
			return false;
		}
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			ParallelEdgeGroup group = this.edgeRouter.GetBundle(edge);
			if (group != null && !group.GetIsActive() && group.GetEdgeCount() > 0)
			{
				return true;
			}
			edgeCursor.Next();
		}
		return false;
	}

	public virtual void SetOwner(OrthogonalShapeGraph shapeGraph)
	{
		this.owner = shapeGraph;
		LayoutGraph layoutGraph = (LayoutGraph)shapeGraph.GetGraph();
		this.convexNodes = layoutGraph.CreateNodeMap();
		this.nodeSizes = layoutGraph.CreateNodeMap();
		this.nodeOffsets = layoutGraph.CreateNodeMap();
		// factor starts at the grid spacing and can only shrink, down to the smallest spacing any
		// convex node side allows.
		double factor = (double)this.gridSpacing;
		IDataProvider insetProvider = layoutGraph.GetDataProvider(BoxAssignmentStage.NodeInsetKey);
		IDataProvider boxProvider = layoutGraph.GetDataProvider(BoxLayout.MinDistKey);
		INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			if (shapeGraph.IsConvex(node))
			{
				this.convexNodes.SetBool(node, true);
				int[][] directions = shapeGraph.CountWeightedDirections(node, null);
				int[] sideCounts = new int[4];
				// A side's count is its shared end value when both ends are equal. Otherwise it is
				// the larger end minus (1 - middle), never below 0; for example, ends 3 and 1 with
				// middle 0 give 2.
				for (int i = 0; i < 4; i++)
				{
					int first = directions[i][0];
					int last = directions[i][2];
					if (first == last)
					{
						sideCounts[i] = first;
					}
					else
					{
						int larger = ((first < last) ? last : first);
						sideCounts[i] = Math.Max(0, larger - (1 - directions[i][1]));
					}
				}
				int inset = 0;
				if (insetProvider != null)
				{
					inset = insetProvider.GetInt(node);
				}
				int top = 0;
				int bottom = 0;
				int left = 0;
				int right = 0;
				if (boxProvider != null)
				{
					BoxLayout.Box box = (BoxLayout.Box)boxProvider.Get(node);
					if (box != null)
					{
						top = box.TopMargin();
						bottom = box.BottomMargin();
						left = box.LeftMargin();
						right = box.RightMargin();
					}
				}
				// Sides 1 and 3 share the height and sides 0 and 2 share the width; the busier
				// side of each pair decides.
				int verticalCount = ((sideCounts[1] > sideCounts[3]) ? sideCounts[1] : sideCounts[3]);
				int horizontalCount = ((sideCounts[0] > sideCounts[2]) ? sideCounts[0] : sideCounts[2]);
				double halfWidth = (layoutGraph.GetWidth(node) - (double)left - (double)right) / 2.0;
				double halfHeight = (layoutGraph.GetHeight(node) - (double)top - (double)bottom) / 2.0;
				// An inset larger than the smaller margin-reduced half size is cut to that half
				// size's floor. For example, halves 7.5 and 10 with inset 9 give inset 7.
				if ((double)inset > Math.Min(halfWidth, halfHeight))
				{
					inset = LangSupport.TruncateToInt(Math.Floor(Math.Min(halfWidth, halfHeight)));
				}
				halfWidth -= inset;
				halfHeight -= inset;
				// Starting at int.MaxValue means a side with no connections never lowers factor.
				double horizontalSpacing = 2147483647.0;
				double verticalSpacing = 2147483647.0;
				// For example, a node 40 high with no margins or inset and 4 on its busier
				// vertical side gives 20 / 4 = 5.
				if (verticalCount > 0)
				{
					verticalSpacing = halfHeight / (double)verticalCount;
				}
				if (verticalSpacing < factor)
				{
					factor = verticalSpacing;
				}
				if (horizontalCount > 0)
				{
					horizontalSpacing = halfWidth / (double)horizontalCount;
				}
				if (horizontalSpacing < factor)
				{
					factor = horizontalSpacing;
				}
			}
			else
			{
				this.convexNodes.SetBool(node, false);
			}
			nodeCursor.Next();
		}
		// A zero spacing or an inactive bundle gives factor 1, which yields one step per grid
		// spacing. A factor above 1 is floored. Otherwise it becomes the unit fraction at or below
		// it, e.g. 0.4 gives 1/ceil(2.5) = 1/3.
		if (factor == 0.0 || this.HasInactiveBundles(layoutGraph))
		{
			factor = 1.0;
		}
		if (factor > 1.0)
		{
			factor = Math.Floor(factor);
		}
		else
		{
			factor = 1.0 / Math.Ceiling(1.0 / factor);
		}
		// For example, spacing 10 and factor 3 give gridFactor ceil(10/3) = 4, and factor is reset
		// to 2.5. The spacing is thus split into gridFactor equal steps.
		this.gridFactor = LangSupport.TruncateToInt(Math.Ceiling((double)this.gridSpacing / factor));
		factor = (double)this.gridSpacing / (double)this.gridFactor;
		INodeCursor nodeCursor2 = layoutGraph.GetNodeCursor();
		while (nodeCursor2.Ok)
		{
			Node node2 = nodeCursor2.Node;
			if (shapeGraph.IsConvex(node2))
			{
				int inset2 = 0;
				if (insetProvider != null)
				{
					inset2 = insetProvider.GetInt(node2);
				}
				int top2 = 0;
				int bottom2 = 0;
				int left2 = 0;
				int right2 = 0;
				if (boxProvider != null)
				{
					BoxLayout.Box box2 = (BoxLayout.Box)boxProvider.Get(node2);
					if (box2 != null)
					{
						top2 = box2.TopMargin();
						bottom2 = box2.BottomMargin();
						left2 = box2.LeftMargin();
						right2 = box2.RightMargin();
					}
				}
				double halfWidth2 = layoutGraph.GetWidth(node2) / 2.0;
				double halfHeight2 = layoutGraph.GetHeight(node2) / 2.0;
				// Each half size is rounded up to whole spacings and doubled, so cell counts are
				// even.
				int widthCells = LangSupport.TruncateToInt(Math.Ceiling(halfWidth2 / (double)this.gridSpacing)) * 2;
				int heightCells = LangSupport.TruncateToInt(Math.Ceiling(halfHeight2 / (double)this.gridSpacing)) * 2;
				// The inset is clamped against margin-reduced half sizes, but the offsets below
				// use the full half sizes.
				if ((double)inset2 > Math.Min((2.0 * halfWidth2 - (double)left2 - (double)right2) / 2.0, (2.0 * halfHeight2 - (double)top2 - (double)bottom2) / 2.0))
				{
					inset2 = LangSupport.TruncateToInt(Math.Floor(Math.Min((2.0 * halfWidth2 - (double)left2 - (double)right2) / 2.0, (2.0 * halfHeight2 - (double)top2 - (double)bottom2) / 2.0)));
				}
				// The offset is the number of sub-grid steps by which the half-cell span exceeds
				// the inset-reduced half size. For example, width 30, spacing 10, gridFactor 4,
				// factor 2.5 and inset 0 give widthCells 4 and xOffset 4*4/2 - floor(15/2.5) = 2.
				int xOffset = LangSupport.TruncateToInt(widthCells * this.gridFactor / 2 - Math.Floor((halfWidth2 - inset2) / factor));
				int yOffset = LangSupport.TruncateToInt(heightCells * this.gridFactor / 2 - Math.Floor((halfHeight2 - inset2) / factor));
				this.nodeOffsets.Set(node2, new IntSize(xOffset, yOffset));
				this.nodeSizes.Set(node2, new IntSize(widthCells, heightCells));
			}
			nodeCursor2.Next();
		}
	}

	public virtual bool HasNext()
	{
		return false;
	}

	/// <summary>
	/// Only convex nodes get entries in nodeOffsets and nodeSizes, so this getter and the three
	/// below must be asked only about convex nodes.
	/// </summary>
	public virtual int GetRank(Node node)
	{
		return ((IntSize)this.nodeOffsets.Get(node)).Width();
	}

	public virtual int GetDepth(Node node)
	{
		return ((IntSize)this.nodeOffsets.Get(node)).Height();
	}

	public virtual bool IsAdjacent(Node node)
	{
		return this.convexNodes.GetBool(node);
	}

	public virtual int GetInDegree(Node node)
	{
		return ((IntSize)this.nodeSizes.Get(node)).Width();
	}

	public virtual int GetOutDegree(Node node)
	{
		return ((IntSize)this.nodeSizes.Get(node)).Height();
	}

	public virtual bool IsConnected(Node node)
	{
		return this.IsAdjacent(node);
	}

	public virtual double GetWeight()
	{
		return (double)this.gridFactor;
	}

	public virtual int GetPosition()
	{
		return 1;
	}

	public virtual bool IsValid()
	{
		return true;
	}

	/// <summary>
	/// After this the getters have no maps until SetOwner runs again.
	/// </summary>
	public virtual void MoveNext()
	{
		this.owner.GetGraph().DisposeNodeMap(this.convexNodes);
		this.owner.GetGraph().DisposeNodeMap(this.nodeSizes);
		this.owner.GetGraph().DisposeNodeMap(this.nodeOffsets);
	}
}
