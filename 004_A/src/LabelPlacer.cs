/*
 * Moves free-model node and edge labels of a LayoutGraph to nearby positions where they overlap
 * fewer nodes, edge segments and other labels. Place first wraps nodes, edge path segments and
 * labels in PlacementItems. An intersection pass then has each item count its conflicts, and the
 * movable labels are sorted by that count, most conflicted first. Each label in turn is rasterized
 * onto an OccupancyGrid of square cells, the items near it are rasterized into an obstacle grid,
 * and the label grid is shifted ring by ring around its current cell until a free spot inside a
 * search area is found. The cell offset found is turned back into coordinates and written through
 * the label's model; item bounds are read live from the graph, so later labels see earlier moves.
 */
using System;
using System.Collections.Generic;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;

internal class LabelPlacer {
	/// <summary>
	/// graph, items and grouping hold the state of one Place call; PlacementItem and OverlapCounter
	/// reach the graph through this field, so they only work while a run is in progress.
	/// </summary>
	private zaldaNia.Layout.LayoutGraph graph;
	/// <summary>
	/// Rebuilt by CollectItems on each run with fresh items, so conflict counts from a previous run
	/// are not carried over.
	/// </summary>
	private zaldaNia.Algorithms.YList items;
	/// <summary>
	/// Non-null only during Place and only when the graph has a group data provider; while set,
	/// group nodes and their labels are left out of the item list.
	/// </summary>
	private zaldaNia.Layout.Grouping.GroupingSupport grouping;

	/// <summary>
	/// When true, edge labels whose preferred side is on the edge are not moved at all, and
	/// side-of-edge labels close to their path get a narrower search area; see CreateSearchArea.
	/// </summary>
	public virtual bool SkipOnEdgeLabels {
		get {
			return this.skipOnEdgeLabels;
		}
		set {
			this.skipOnEdgeLabels = value;
		}
	}

	/// <summary>
	/// Gap between the rings of candidate cells, in layout units; PlaceLabel converts it to cells
	/// as ceil(SearchDistance / GridCellSize) with a minimum of 1, so the default 5 with cell size
	/// 15 gives a step of 1 cell.
	/// </summary>
	public virtual double SearchDistance {
		get {
			return this.searchDistance;
		}
		set {
			this.searchDistance = value;
		}
	}

	/// <summary>
	/// When true, only movable labels that the intersection pass found in at least one conflict are
	/// moved; when false, every movable label is processed.
	/// </summary>
	public virtual bool PreferContested {
		get {
			return this.preferContested;
		}
		set {
			this.preferContested = value;
		}
	}

	/// <summary>
	/// Passed to TryFindPlacement as its minimizeOverlap flag: when true and no overlap-free cell
	/// exists, the label still moves to the tried cell with the fewest overlapping cells, unless
	/// that cell is the centered start.
	/// </summary>
	public virtual bool CommitPlacements {
		get {
			return this.commitPlacements;
		}
		set {
			this.commitPlacements = value;
		}
	}

	/// <summary>
	/// Sets the size of the search area and the ring limit: rings below floor(CandidateRadius /
	/// GridCellSize) are tried, so the default 60 with cell size 15 tries radii 0 to 3.
	/// </summary>
	public virtual double CandidateRadius {
		get {
			return this.candidateRadius;
		}
		set {
			this.candidateRadius = value;
		}
	}

	/// <summary>
	/// Side length of one occupancy cell in layout units; every rasterizing step divides by it, so
	/// it has to be positive. Smaller cells follow shapes more closely but make every grid larger.
	/// </summary>
	public virtual double GridCellSize {
		get {
			return this.gridCellSize;
		}
		set {
			this.gridCellSize = value;
		}
	}

	/// <summary>
	/// Runs with no movability filter, so every free-model node label of nonzero size and every
	/// free-model edge label counts as movable.
	/// </summary>
	public virtual void Place(zaldaNia.Layout.LayoutGraph layoutGraph) {
		this.Place(layoutGraph, null);
	}

	/// <summary>
	/// Labels are placed one at a time in conflict order; the abort handler's Check is polled
	/// before each one, and a true result stops the loop while keeping the labels already moved.
	/// </summary>
	public virtual void Place(zaldaNia.Layout.LayoutGraph layoutGraph, zaldaNia.Algorithms.IDataProvider movableProvider) {
		this.graph = layoutGraph;
		// Grouping support is only built when group information is registered, so plain graphs
		// skip that cost.
		if (layoutGraph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey) != null) {
			this.grouping = new zaldaNia.Layout.Grouping.GroupingSupport(layoutGraph);
		}
		this.CollectItems(movableProvider);
		// Conflict counts are filled in by SelectLabels, so the sort below has to come after it.
		zaldaNia.Algorithms.YList selected = this.SelectLabels(this.preferContested);
		// Most-conflicted labels go first and so get first pick of free space, because items read
		// their bounds live and later labels see the new positions.
		selected.Sort(new LabelPlacer.ConflictComparer());
		zaldaNia.Algorithms.AbortHandler abortHandler = zaldaNia.Algorithms.AbortHandler.GetFromGraph(layoutGraph);
		zaldaNia.Algorithms.ICursor cursor = selected.Cursor();
		while (cursor.Ok) {
			if (abortHandler.Check()) {
				break;
			}
			LabelPlacer.PlacementItem item = (LabelPlacer.PlacementItem)cursor.Current;
			this.PlaceLabel(item);
			cursor.Next();
		}
		// The grouping helper is released and cleared so that a later run on a graph without group
		// data does not reuse it.
		if (this.grouping != null) {
			this.grouping.Dispose();
			this.grouping = null;
		}
	}

	/// <summary>
	/// Only labels using the free node model can be repositioned to an arbitrary center;
	/// CollectItems treats any other model as not movable.
	/// </summary>
	private bool HasFreeNodeLabelModel(zaldaNia.Layout.INodeLabelLayout label) {
		object labelModel = label.LabelModel;
		return labelModel is zaldaNia.Layout.FreeNodeLabelLayoutModel;
	}

	private bool HasFreeEdgeLabelModel(zaldaNia.Layout.IEdgeLabelLayout label) {
		object labelModel = label.LabelModel;
		return labelModel is zaldaNia.Layout.FreeEdgeLabelLayoutModel;
	}

	/// <summary>
	/// True when the label's model bounds lie fully within the node's box and the label does not
	/// use the free model.
	/// </summary>
	private bool IsInsideNode(zaldaNia.Algorithms.Node node, zaldaNia.Layout.INodeLabelLayout label) {
		zaldaNia.Algorithms.Geometry.YRectangle labelBounds = this.GetLabelBounds(label, node);
		zaldaNia.Layout.INodeLabelLayoutModel model = (label != null) ? label.LabelModel : null;
		return this.graph.GetBoundingBox(node).Contains(labelBounds) && !(model is zaldaNia.Layout.FreeNodeLabelLayoutModel);
	}

	/// <summary>
	/// Builds one item per node that is not a group node, per node label with positive width and
	/// height, per straight segment of each edge path and per edge label; edge labels are taken
	/// whatever their size.
	/// </summary>
	private void CollectItems(zaldaNia.Algorithms.IDataProvider movableProvider) {
		this.items = new zaldaNia.Algorithms.YList();
		zaldaNia.Algorithms.INodeCursor nodeCursor = this.graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			zaldaNia.Algorithms.Node node = nodeCursor.Node;
			if (this.grouping == null || !this.grouping.IsGroupNode(node)) {
				this.items.Add(new LabelPlacer.PlacementItem(this, node, node, LabelPlacer.PlacementItem.KindNode, false));
				foreach (zaldaNia.Layout.INodeLabelLayout label in this.graph.GetNodeLabelLayout(node)) {
					zaldaNia.Algorithms.Geometry.YOrientedRectangle box = label.OrientedBox;
					if (box.Width > 0.0 && box.Height > 0.0) {
						// A node label is movable only when it uses the free model and the movable
						// provider does not exclude it; as in LabelingBase, a free-model label is
						// never held by lying inside its node. Labels with zero width or height are
						// not collected at all.
						bool movable = (movableProvider == null || movableProvider.GetBool(label)) && this.HasFreeNodeLabelModel(label) && !this.IsInsideNode(node, label);
						this.items.Add(new LabelPlacer.PlacementItem(this, label, node, LabelPlacer.PlacementItem.KindNodeLabel, movable));
					}
				}
			}
			nodeCursor.Next();
		}
		zaldaNia.Algorithms.IEdgeCursor edgeCursor = this.graph.GetEdgeCursor();
		while (edgeCursor.Ok) {
			zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
			// A path with k points yields k - 1 segment items, each hosted by its edge; the first
			// point only seeds previous.
			zaldaNia.Algorithms.Geometry.IPointCursor pointCursor = this.graph.GetPath(edge).Points();
			zaldaNia.Algorithms.Geometry.YPoint previous = pointCursor.Point;
			pointCursor.Next();
			while (pointCursor.Ok) {
				zaldaNia.Algorithms.Geometry.YPoint current = pointCursor.Point;
				zaldaNia.Algorithms.Geometry.LineSegment segment = new zaldaNia.Algorithms.Geometry.LineSegment(previous, current);
				this.items.Add(new LabelPlacer.PlacementItem(this, segment, edge, LabelPlacer.PlacementItem.KindSegment, false));
				previous = current;
				pointCursor.Next();
			}
			foreach (zaldaNia.Layout.IEdgeLabelLayout label in this.graph.GetEdgeLabelLayout(edge)) {
				// An edge label is movable when the provider is absent or allows it, and its model
				// is the free edge model.
				bool movable = (movableProvider == null || movableProvider.GetBool(label)) ? this.HasFreeEdgeLabelModel(label) : false;
				this.items.Add(new LabelPlacer.PlacementItem(this, label, edge, LabelPlacer.PlacementItem.KindEdgeLabel, movable));
			}
			edgeCursor.Next();
		}
	}

	/// <summary>
	/// Margin is the cell size plus half the diagonal of the item's bounding box. Example: a 40 by
	/// 30 label with cell size 15 gives 15 + 25 = 40.
	/// </summary>
	private double GetSearchMargin(LabelPlacer.PlacementItem item) {
		zaldaNia.Algorithms.Geometry.YDimension size = item.BoundingBox;
		double diagonal = Math.Sqrt(size.Width * size.Width + size.Height * size.Height);
		return this.gridCellSize + diagonal * 0.5;
	}

	/// <summary>
	/// Linear scan over every collected item except the given one; segments are tested as lines and
	/// all other kinds by their bounding box, each widened by the item's search margin. The result
	/// feeds BuildObstacleGrid.
	/// </summary>
	private zaldaNia.Algorithms.YList FindNearbyItems(zaldaNia.Algorithms.Geometry.YOrientedRectangle area, LabelPlacer.PlacementItem item) {
		zaldaNia.Algorithms.YList nearby = new zaldaNia.Algorithms.YList();
		double margin = this.GetSearchMargin(item);
		zaldaNia.Algorithms.ICursor cursor = this.items.Cursor();
		while (cursor.Ok) {
			LabelPlacer.PlacementItem other = (LabelPlacer.PlacementItem)cursor.Current;
			if (other != item) {
				if (other.Kind == LabelPlacer.PlacementItem.KindSegment) {
					zaldaNia.Algorithms.Geometry.LineSegment segment = (zaldaNia.Algorithms.Geometry.LineSegment)other.Subject;
					if (zaldaNia.Algorithms.Geometry.YOrientedRectangle.Intersects(area, segment, margin)) {
						nearby.Add(other);
					}
				} else if (zaldaNia.Algorithms.Geometry.YOrientedRectangle.Intersects(area, other.BoundingBox, margin)) {
					nearby.Add(other);
				}
			}
			cursor.Next();
		}
		return nearby;
	}

	/// <summary>
	/// IntersectionAlgorithm.Intersect reports candidate pairs to OverlapCounter, which raises
	/// ConflictCount on both items of each pair it accepts; only after that does the ConflictCount
	/// filter below mean anything.
	/// </summary>
	private zaldaNia.Algorithms.YList SelectLabels(bool onlyContested) {
		zaldaNia.Algorithms.Geometry.IntersectionAlgorithm.Intersect(this.items, new LabelPlacer.OverlapCounter(this));
		zaldaNia.Algorithms.YList selected = new zaldaNia.Algorithms.YList();
		zaldaNia.Algorithms.ICursor cursor = this.items.Cursor();
		while (cursor.Ok) {
			LabelPlacer.PlacementItem item = (LabelPlacer.PlacementItem)cursor.Current;
			// Only labels marked movable by CollectItems are returned; nodes and segments never
			// are.
			if (item.IsLabel() && item.IsMovable) {
				if (!onlyContested || item.ConflictCount > 0) {
					selected.Add(item);
				}
			}
			cursor.Next();
		}
		return selected;
	}

	/// <summary>
	/// Edge labels refer to the nearest point of their edge path, node labels to their node's
	/// center; for any other kind the item's own center is returned, which makes CreateSearchArea
	/// take its square case.
	/// </summary>
	private zaldaNia.Algorithms.Geometry.YPoint GetReferencePoint(LabelPlacer.PlacementItem item) {
		YRectangle bounds = item.BoundingBox;
		YPoint center = new YPoint(bounds.X + bounds.Width * 0.5, bounds.Y + bounds.Height * 0.5);
		if (item.Kind == LabelPlacer.PlacementItem.KindEdgeLabel) {
			Edge edge = (Edge)item.Host;
			// Only the first two entries of the projection, the x and y of the nearest path point,
			// are used here.
			double[] nearestPointInfo = PathProjector.ProjectOntoPath(this.graph.GetPath(edge), center);
			return new YPoint(nearestPointInfo[0], nearestPointInfo[1]);
		}
		if (item.Kind == LabelPlacer.PlacementItem.KindNodeLabel) {
			Node node = (Node)item.Host;
			return this.graph.GetCenter(node);
		}
		return center;
	}

	/// <summary>
	/// Returns null to skip on-edge labels when SkipOnEdgeLabels is set. If the label center equals
	/// its reference point, the area is a square of side 2 * CandidateRadius. Otherwise it is a
	/// rectangle whose up vector points from the center toward the reference point, with width
	/// CandidateRadius + extension and height 2 * CandidateRadius.
	/// </summary>
	private YOrientedRectangle CreateSearchArea(YPoint center, YPoint reference, zaldaNia.Layout.ILabelLayout label) {
		if (this.skipOnEdgeLabels && this.IsOnEdgeLabel(label)) {
			return null;
		}
		YOrientedRectangle area;
		if (center.Equals(reference)) {
			area = new YOrientedRectangle(center.X - this.candidateRadius, center.Y + this.candidateRadius, 2.0 * this.candidateRadius, 2.0 * this.candidateRadius);
		} else {
			YVector direction = new YVector(reference, center);
			double distance = direction.Length();
			// The extension is positive only when the reference point is closer than the radius.
			// Example: radius 60 and distance 20 give extension 40, so the width is 100.
			double extension = Math.Max(this.candidateRadius - distance, 0.0);
			direction.Norm();
			YVector normal = YVector.OrthoNormal(direction);
			YPoint anchor = YVector.Add(center, new YVector(-normal.X * this.candidateRadius, -normal.Y * this.candidateRadius));
			if (extension > 0.0) {
				anchor = YVector.Add(anchor, new YVector(-direction.X * extension, -direction.Y * extension));
			}
			area = new YOrientedRectangle(anchor, new YDimension(this.candidateRadius + extension, 2.0 * this.candidateRadius), direction);
			// For side-of-edge labels close to their path the width becomes distance + extension,
			// which equals CandidateRadius whenever extension is positive: with radius 60 and
			// distance 20 the width is 60 instead of 100.
			if (this.skipOnEdgeLabels && this.candidateRadius > distance && this.IsSideOfEdgeLabel(label)) {
				area = new YOrientedRectangle(anchor, new YDimension(distance + extension, 2.0 * this.candidateRadius), direction);
			}
		}
		return area;
	}

	/// <summary>
	/// True only for edge labels whose preferred placement names the left or right side of the
	/// edge; node labels always give false.
	/// </summary>
	private bool IsSideOfEdgeLabel(zaldaNia.Layout.ILabelLayout label) {
		object obj = label;
		if (obj is zaldaNia.Layout.IEdgeLabelLayout) {
			LabelPlacements side = ((zaldaNia.Layout.IEdgeLabelLayout)obj).PreferredPlacementDescriptor.SideOfEdge;
			return side == LabelPlacements.RightOfEdge || side == LabelPlacements.LeftOfEdge;
		}
		return false;
	}

	private bool IsOnEdgeLabel(zaldaNia.Layout.ILabelLayout label) {
		return label is zaldaNia.Layout.IEdgeLabelLayout && ((zaldaNia.Layout.IEdgeLabelLayout)label).PreferredPlacementDescriptor.SideOfEdge == LabelPlacements.OnEdge;
	}

	/// <summary>
	/// Returns true only when the label was moved. The search runs in cell units: the area is
	/// scaled down by the cell size, the label's center cell is the search target, and the offset
	/// found is scaled back up and added to the old center.
	/// </summary>
	private bool PlaceLabel(LabelPlacer.PlacementItem item) {
		zaldaNia.Layout.ILabelLayout label = (zaldaNia.Layout.ILabelLayout)item.Subject;
		YRectangle bounds = item.BoundingBox;
		YPoint center = new YPoint(bounds.X + bounds.Width * 0.5, bounds.Y + bounds.Height * 0.5);
		YPoint reference = this.GetReferencePoint(item);
		YOrientedRectangle area = this.CreateSearchArea(center, reference, label);
		if (area == null) {
			return false;
		}
		// Obstacles come only from items near the search area, which keeps the obstacle grid
		// small.
		zaldaNia.Algorithms.YList nearby = this.FindNearbyItems(area, item);
		LabelPlacer.OccupancyGrid obstacles = this.BuildObstacleGrid(nearby);
		// The label becomes a filled shape in absolute cell coordinates; its own item is excluded
		// from nearby, so it never blocks itself.
		LabelPlacer.OccupancyGrid labelGrid = LabelPlacer.ToGridBox(this.GetLabelBox(item), this.gridCellSize);
		// The area is rescaled into cell units so that TryCell can test candidate centers against
		// it directly. Example: an anchor at (90, 30) with cell size 15 becomes (6, 2).
		area = new YOrientedRectangle(area.AnchorX / this.gridCellSize, area.AnchorY / this.gridCellSize, area.Width / this.gridCellSize, area.Height / this.gridCellSize, area.UpX, area.UpY);
		int centerX = LangSupport.TruncateToInt(Math.Floor(center.X / this.gridCellSize));
		int centerY = LangSupport.TruncateToInt(Math.Floor(center.Y / this.gridCellSize));
		// Example with the defaults: SearchDistance 5 and cell size 15 give step max(1,
		// ceil(0.33)) = 1, and CandidateRadius 60 gives radius 4.
		int step = LangSupport.TruncateToInt(Math.Max(1.0, Math.Ceiling(this.searchDistance / this.gridCellSize)));
		int radius = LangSupport.TruncateToInt(Math.Floor(this.candidateRadius / this.gridCellSize));
		bool placed = labelGrid.TryFindPlacement(obstacles, centerX, centerY, step, radius, area, this.commitPlacements);
		if (placed) {
			// ResultX and ResultY hold the label grid's total shift in cells, including the
			// initial centering offset made by TryFindPlacement.
			double x = center.X + (double)labelGrid.GetResultX() * this.gridCellSize;
			double y = center.Y + (double)labelGrid.GetResultY() * this.gridCellSize;
			this.ApplyPosition(label, x, y, item.Host);
		}
		return placed;
	}

	/// <summary>
	/// Builds a copy of the label's box centered on the requested point and lets the label model
	/// create the parameter that represents it. It then writes both that parameter and the box the
	/// model derives from it, so the final box can differ from the requested center.
	/// </summary>
	private void ApplyPosition(zaldaNia.Layout.ILabelLayout label, double centerX, double centerY, object host) {
		if (label is zaldaNia.Layout.IEdgeLabelLayout) {
			zaldaNia.Layout.IEdgeLabelLayout edgeLabel = (zaldaNia.Layout.IEdgeLabelLayout)label;
			IEdgeLabelLayoutModel labelModel = edgeLabel.LabelModel;
			zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)host;
			IEdgeLayout edgeLayout = this.graph.GetEdgeLayout(edge);
			INodeLayout sourceLayout = this.graph.GetNodeLayout(edge.Source);
			INodeLayout targetLayout = this.graph.GetNodeLayout(edge.Target);
			YOrientedRectangle bestBox = new YOrientedRectangle(label.OrientedBox);
			bestBox.SetCenter(centerX, centerY);
			object createModelParameter = labelModel.CreateModelParameter(bestBox, edgeLayout, sourceLayout, targetLayout);
			YOrientedRectangle labelPlacement = labelModel.GetLabelPlacement(bestBox.Size, edgeLayout, sourceLayout, targetLayout, createModelParameter);
			edgeLabel.ModelParameter = createModelParameter;
			edgeLabel.OrientedBox.AdoptValues(labelPlacement);
			return;
		}
		if (label is zaldaNia.Layout.INodeLabelLayout) {
			zaldaNia.Layout.INodeLabelLayout nodeLabel = (zaldaNia.Layout.INodeLabelLayout)label;
			YOrientedRectangle bestBox2 = new YOrientedRectangle(label.OrientedBox);
			bestBox2.SetCenter(centerX, centerY);
			INodeLabelLayoutModel labelModel2 = nodeLabel.LabelModel;
			INodeLayout nodeLayout = this.graph.GetNodeLayout(host);
			object createModelParameter2 = labelModel2.CreateModelParameter(bestBox2, nodeLayout);
			YOrientedRectangle labelPlacement2 = labelModel2.GetLabelPlacement(bestBox2.Size, nodeLayout, createModelParameter2);
			nodeLabel.ModelParameter = createModelParameter2;
			nodeLabel.OrientedBox.AdoptValues(labelPlacement2);
		}
	}

	/// <summary>
	/// Computes the axis-aligned bounds from where the label model and current parameter put the
	/// label, so moves applied through ModelParameter show up at once; any other label type gives
	/// null.
	/// </summary>
	internal YRectangle GetLabelBounds(zaldaNia.Layout.ILabelLayout label, object host) {
		if (label is zaldaNia.Layout.IEdgeLabelLayout) {
			zaldaNia.Layout.IEdgeLabelLayout edgeLabel = (zaldaNia.Layout.IEdgeLabelLayout)label;
			zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)host;
			return edgeLabel.LabelModel.GetLabelPlacement(edgeLabel.OrientedBox.Size, this.graph.GetEdgeLayout(edge), this.graph.GetNodeLayout(edge.Source), this.graph.GetNodeLayout(edge.Target), edgeLabel.ModelParameter).BoundingBox;
		}
		if (label is zaldaNia.Layout.INodeLabelLayout) {
			zaldaNia.Layout.INodeLabelLayout nodeLabel = (zaldaNia.Layout.INodeLabelLayout)label;
			zaldaNia.Algorithms.Node node = (zaldaNia.Algorithms.Node)host;
			return nodeLabel.LabelModel.GetLabelPlacement(nodeLabel.OrientedBox.Size, this.graph.GetNodeLayout(node), nodeLabel.ModelParameter).BoundingBox;
		}
		return null;
	}

	/// <summary>
	/// Same lookup as GetLabelBounds but keeps the oriented box, which ToGridBox needs to rasterize
	/// rotated labels; nodes and segments give null.
	/// </summary>
	private zaldaNia.Algorithms.Geometry.YOrientedRectangle GetLabelBox(LabelPlacer.PlacementItem item) {
		if (!item.IsLabel()) {
			return null;
		}
		if (item.Subject is zaldaNia.Layout.IEdgeLabelLayout) {
			zaldaNia.Layout.IEdgeLabelLayout edgeLabel = (zaldaNia.Layout.IEdgeLabelLayout)item.Subject;
			zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)item.Host;
			zaldaNia.Algorithms.Geometry.YDimension size = edgeLabel.OrientedBox.Size;
			return edgeLabel.LabelModel.GetLabelPlacement(size, this.graph.GetEdgeLayout(edge), this.graph.GetNodeLayout(edge.Source), this.graph.GetNodeLayout(edge.Target), edgeLabel.ModelParameter);
		}
		if (item.Subject is zaldaNia.Layout.INodeLabelLayout) {
			zaldaNia.Layout.INodeLabelLayout nodeLabel = (zaldaNia.Layout.INodeLabelLayout)item.Subject;
			zaldaNia.Algorithms.Node node = (zaldaNia.Algorithms.Node)item.Host;
			zaldaNia.Algorithms.Geometry.YDimension size = nodeLabel.OrientedBox.Size;
			return nodeLabel.LabelModel.GetLabelPlacement(size, this.graph.GetNodeLayout(node), nodeLabel.ModelParameter);
		}
		return null;
	}

	/// <summary>
	/// Sizes one grid to the union of all nearby items' bounds in cells, then rasterizes each item:
	/// segments as traced lines, nodes as filled rectangles and labels as filled oriented boxes.
	/// </summary>
	private LabelPlacer.OccupancyGrid BuildObstacleGrid(zaldaNia.Algorithms.YList nearby) {
		int minX = int.MaxValue;
		int maxX = int.MinValue;
		int minY = int.MaxValue;
		int maxY = int.MinValue;
		zaldaNia.Algorithms.Geometry.Rectangle2D frame = new zaldaNia.Algorithms.Geometry.Rectangle2D();
		zaldaNia.Algorithms.ICursor cursor = nearby.Cursor();
		while (cursor.Ok) {
			YRectangle bounds = ((LabelPlacer.PlacementItem)cursor.Current).BoundingBox;
			frame.SetFrame(bounds.X, bounds.Y, bounds.Width, bounds.Height);
			minX = Math.Min(LangSupport.TruncateToInt(Math.Floor(frame.left / this.gridCellSize)), minX);
			minY = Math.Min(LangSupport.TruncateToInt(Math.Floor(frame.top / this.gridCellSize)), minY);
			maxX = Math.Max(LangSupport.TruncateToInt(Math.Floor((frame.left + frame.width) / this.gridCellSize)), maxX);
			maxY = Math.Max(LangSupport.TruncateToInt(Math.Floor((frame.top + frame.height) / this.gridCellSize)), maxY);
			cursor.Next();
		}
		// The two-cell pad on each side keeps cells at the extremes inside the grid, since SetCell
		// and SetRowSpan throw on cells outside it.
		minX -= 2;
		minY -= 2;
		maxX += 2;
		maxY += 2;
		LabelPlacer.OccupancyGrid grid = new LabelPlacer.OccupancyGrid(minX, minY, maxX - minX, maxY - minY);
		cursor = nearby.Cursor();
		while (cursor.Ok) {
			LabelPlacer.PlacementItem item = (LabelPlacer.PlacementItem)cursor.Current;
			if (item.Kind == LabelPlacer.PlacementItem.KindSegment) {
				zaldaNia.Algorithms.Geometry.LineSegment segment = (zaldaNia.Algorithms.Geometry.LineSegment)item.Subject;
				LabelPlacer.MarkSegment(grid, segment, this.gridCellSize);
			} else if (item.Kind == LabelPlacer.PlacementItem.KindNode) {
				YRectangle bounds = item.BoundingBox;
				LabelPlacer.MarkRectangle(grid, bounds, this.gridCellSize);
			} else {
				// Label shapes come from ToGridBox, whose own two-cell margin can reach past this
				// grid; MergeFrom enlarges the grid in that case.
				LabelPlacer.MarkOrientedBox(grid, this.GetLabelBox(item), this.gridCellSize);
			}
			cursor.Next();
		}
		return grid;
	}

	/// <summary>
	/// Rasterizes the box into its own grid first and then sets its cells in grid, which grows if
	/// needed.
	/// </summary>
	internal static void MarkOrientedBox(LabelPlacer.OccupancyGrid grid, YOrientedRectangle box, double cellSize) {
		grid.MergeFrom(LabelPlacer.ToGridBox(box, cellSize));
	}

	/// <summary>
	/// Creates a grid over the box's axis-aligned bounds in cells, widened by two cells each way.
	/// It draws the four sides between consecutive corners and then fills the interior with
	/// BuildRowRanges. Example: bounds from (0, 0) to (30, 15) with cell size 15 give columns -2 to
	/// 3 (width 6) and rows -2 to 2 (height 5).
	/// </summary>
	internal static LabelPlacer.OccupancyGrid ToGridBox(YOrientedRectangle box, double cellSize) {
		zaldaNia.Algorithms.Geometry.YRectangle bounds = box.BoundingBox;
		double margin = 2.0;
		int minX = LangSupport.TruncateToInt(Math.Floor(bounds.OriginX / cellSize) - margin);
		int minY = LangSupport.TruncateToInt(Math.Floor(bounds.OriginY / cellSize) - margin);
		int maxX = LangSupport.TruncateToInt(Math.Floor((bounds.OriginX + bounds.WidthValue) / cellSize) + margin);
		int maxY = LangSupport.TruncateToInt(Math.Floor((bounds.OriginY + bounds.HeightValue) / cellSize) + margin);
		LabelPlacer.OccupancyGrid result = new LabelPlacer.OccupancyGrid(minX, minY, maxX - minX, maxY - minY);
		YPoint[] corners = zaldaNia.Algorithms.Geometry.YOrientedRectangle.CalcPoints(box);
		LabelPlacer.MarkLine(result, corners[0], corners[1], cellSize);
		LabelPlacer.MarkLine(result, corners[1], corners[2], cellSize);
		LabelPlacer.MarkLine(result, corners[2], corners[3], cellSize);
		LabelPlacer.MarkLine(result, corners[3], corners[0], cellSize);
		result.BuildRowRanges();
		return result;
	}

	/// <summary>
	/// Fills every cell the rectangle touches; the +1 turns the cell holding the right or bottom
	/// side into an exclusive end, so that cell is filled too. Example: x from 10 to 40 with cell
	/// size 15 fills columns 0 to 2.
	/// </summary>
	internal static void MarkRectangle(LabelPlacer.OccupancyGrid grid, zaldaNia.Algorithms.Geometry.YRectangle rectangle, double cellSize) {
		zaldaNia.Algorithms.Geometry.Rectangle2D frame = new zaldaNia.Algorithms.Geometry.Rectangle2D();
		frame.SetFrame(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
		grid.MarkRows(LangSupport.TruncateToInt(Math.Floor(frame.left / cellSize)), LangSupport.TruncateToInt(Math.Floor(frame.top / cellSize)), 1 + LangSupport.TruncateToInt(Math.Floor((frame.left + frame.width) / cellSize)), 1 + LangSupport.TruncateToInt(Math.Floor((frame.top + frame.height) / cellSize)));
	}

	internal static void MarkSegment(LabelPlacer.OccupancyGrid grid, zaldaNia.Algorithms.Geometry.LineSegment segment, double cellSize) {
		LabelPlacer.MarkLine(grid, segment.FirstEndPoint, segment.SecondEndPoint, cellSize);
	}

	/// <summary>
	/// Marks every cell a straight line passes through, walking cell by cell along the axis on
	/// which it spans more distance. A line within one column, or with |dx| below epsilonX, becomes
	/// a vertical run of cells; a line spanning columns but staying in one row, or with |dy| below
	/// epsilonY, becomes a horizontal run in the start row.
	/// </summary>
	internal static void MarkLine(LabelPlacer.OccupancyGrid grid, YPoint start, YPoint end, double cellSize) {
		double x1 = start.X;
		double y1 = start.Y;
		double x2 = end.X;
		double y2 = end.Y;
		double dx = x2 - x1;
		double dy = y2 - y1;
		// Each tolerance starts at 0.1 and is divided by 10 once per decimal digit of 1 +
		// round(cellSize); the cap at 0.00001 then wins unless there are five or more digits.
		// Example: cell size 15 gives 16, two digits, 0.001, then 0.00001.
		double epsilonX = 0.1;
		if (cellSize > 1.0) {
			for (int i = 1 + LangSupport.TruncateToInt(LangSupport.RoundToEven(cellSize)); i > 0; i /= 10) {
				epsilonX /= 10.0;
			}
		}
		epsilonX = Math.Min(epsilonX, 0.00001);
		double epsilonY = 0.1;
		if (cellSize > 1.0) {
			for (int j = 1 + LangSupport.TruncateToInt(LangSupport.RoundToEven(cellSize)); j > 0; j /= 10) {
				epsilonY /= 10.0;
			}
		}
		epsilonY = Math.Min(epsilonY, 0.00001);
		// Endpoints are mapped to cells with floor, so negative coordinates land in negative
		// cells: -1 with cell size 15 goes to cell -1.
		int cellX1 = LangSupport.TruncateToInt(Math.Floor(x1 / cellSize));
		int cellY1 = LangSupport.TruncateToInt(Math.Floor(y1 / cellSize));
		int cellX2 = LangSupport.TruncateToInt(Math.Floor(x2 / cellSize));
		int cellY2 = LangSupport.TruncateToInt(Math.Floor(y2 / cellSize));
		int cellsX = cellX2 - cellX1;
		int cellsY = cellY2 - cellY1;
		if (cellsX != 0 && Math.Abs(dx) >= epsilonX) {
			if (cellsY != 0 && Math.Abs(dy) >= epsilonY) {
				// x-dominant case: the walk runs from the endpoint in the smaller column; for each
				// column it marks the row where the line enters and, if the line crosses a row
				// boundary before the next column, that row too.
				if (Math.Abs(dx) > Math.Abs(dy)) {
					if (cellX1 > cellX2) {
						double slope = dy / dx;
						double y = y2;
						double nextY = ((Math.Floor(x2 / cellSize) + 1.0) * cellSize - x2) * slope + y2;
						double stepY = cellSize * slope;
						for (int x = cellX2; x < cellX1; x++) {
							int row = LangSupport.TruncateToInt(Math.Floor(y / cellSize));
							int nextRow = LangSupport.TruncateToInt(Math.Floor(nextY / cellSize));
							grid.SetCell(x, row, true);
							if (row != nextRow && x < cellX1) {
								grid.SetCell(x, nextRow, true);
							}
							y = nextY;
							nextY += stepY;
						}
						// After the walk the last column is marked at the row reached, and the end
						// point's own cell is added if it lies in another row.
						int lastRow = LangSupport.TruncateToInt(Math.Floor(y / cellSize));
						grid.SetCell(cellX1, lastRow, true);
						if (lastRow != cellY1) {
							grid.SetCell(cellX1, cellY1, true);
						}
					} else {
						// Example with cell size 15, from (5, 5) to (50, 20): slope 1/3, nextY
						// starts at 8.33 at the first column boundary and grows by 5; columns 0
						// and 1 get row 0, column 2 gets rows 0 and 1, and the end cell (3, 1) is
						// marked after the loop.
						double slope = dy / dx;
						double y = y1;
						double nextY = ((Math.Floor(x1 / cellSize) + 1.0) * cellSize - x1) * slope + y1;
						double stepY = cellSize * slope;
						for (int x = cellX1; x < cellX2; x++) {
							int row = LangSupport.TruncateToInt(Math.Floor(y / cellSize));
							int nextRow = LangSupport.TruncateToInt(Math.Floor(nextY / cellSize));
							grid.SetCell(x, row, true);
							if (row != nextRow) {
								grid.SetCell(x, nextRow, true);
							}
							y = nextY;
							nextY += stepY;
						}
						int lastRow = LangSupport.TruncateToInt(Math.Floor(y / cellSize));
						grid.SetCell(cellX2, lastRow, true);
						if (lastRow != cellY2) {
							grid.SetCell(cellX2, cellY2, true);
						}
					}
				} else if (cellY1 > cellY2) {
					// y-dominant cases mirror the x-dominant ones with the axes swapped, stepping
					// row by row and marking the column at each row boundary plus the next column
					// when the line crosses one.
					double slope = dx / dy;
					double x = x2;
					double nextX = ((Math.Floor(y2 / cellSize) + 1.0) * cellSize - y2) * slope + x2;
					double stepX = cellSize * slope;
					for (int y = cellY2; y < cellY1; y++) {
						int column = LangSupport.TruncateToInt(Math.Floor(x / cellSize));
						int nextColumn = LangSupport.TruncateToInt(Math.Floor(nextX / cellSize));
						grid.SetCell(column, y, true);
						if (column != nextColumn) {
							grid.SetCell(nextColumn, y, true);
						}
						x = nextX;
						nextX += stepX;
					}
					int lastColumn = LangSupport.TruncateToInt(Math.Floor(x / cellSize));
					grid.SetCell(lastColumn, cellY1, true);
					if (lastColumn != cellX1) {
						grid.SetCell(cellX1, cellY1, true);
					}
				} else {
					double slope = dx / dy;
					double x = x1;
					double nextX = ((Math.Floor(y1 / cellSize) + 1.0) * cellSize - y1) * slope + x1;
					double stepX = cellSize * slope;
					for (int y = cellY1; y < cellY2; y++) {
						int column = LangSupport.TruncateToInt(Math.Floor(x / cellSize));
						int nextColumn = LangSupport.TruncateToInt(Math.Floor(nextX / cellSize));
						grid.SetCell(column, y, true);
						if (column != nextColumn) {
							grid.SetCell(nextColumn, y, true);
						}
						x = nextX;
						nextX += stepX;
					}
					int lastColumn = LangSupport.TruncateToInt(Math.Floor(x / cellSize));
					grid.SetCell(lastColumn, cellY2, true);
					if (lastColumn != cellX2) {
						grid.SetCell(cellX2, cellY2, true);
					}
				}
				return;
			}
			// The line spans columns but stays within one row, or is almost horizontal: a single
			// row is marked from the smaller to the larger column, inclusive.
			grid.MarkRows(Math.Min(cellX1, cellX2), cellY1, Math.Max(cellX1, cellX2) + 1, cellY1 + 1);
			return;
		} else {
			// The line stays within one column, or is almost vertical: a single column is marked
			// across the rows between its endpoints, inclusive; this also covers both endpoints
			// lying in one cell.
			grid.MarkRows(cellX1, Math.Min(cellY1, cellY2), cellX1 + 1, Math.Max(cellY1, cellY2) + 1);
		}
	}

	/// <summary>
	/// Defaults: 15-unit cells, a 60-unit search radius and a 5-unit ring step, which PlaceLabel
	/// turns into radii 0 to 3 tried one cell apart.
	/// </summary>
	private double gridCellSize = 15.0;
	private double candidateRadius = 60.0;
	private double searchDistance = 5.0;
	private bool commitPlacements = true;
	private bool preferContested = true;
	private bool skipOnEdgeLabels = true;

	/// <summary>
	/// Orders placement items by ConflictCount, highest first; equal counts compare as 0.
	/// </summary>
	private sealed class ConflictComparer : IComparer<object> {
		public ConflictComparer() {
		}

		public int Compare(object edge1, object edge2) {
			LabelPlacer.PlacementItem first = (LabelPlacer.PlacementItem)edge1;
			LabelPlacer.PlacementItem second = (LabelPlacer.PlacementItem)edge2;
			if (first.ConflictCount > second.ConflictCount) {
				return -1;
			}
			if (first.ConflictCount < second.ConflictCount) {
				return 1;
			}
			return 0;
		}
	}

	/// <summary>
	/// Wraps one node, edge segment, node label or edge label for the intersection pass and the
	/// obstacle search. Subject is the wrapped object; Host is the node itself for nodes, the edge
	/// for segments and edge labels, and the node for node labels. ConflictCount starts at 0 and is
	/// raised by OverlapCounter.
	/// </summary>
	internal class PlacementItem : zaldaNia.Algorithms.Geometry.IPlaneObject {
		internal const sbyte KindNode = 0;
		internal const sbyte KindSegment = 1;
		internal const sbyte KindNodeLabel = 2;
		internal const sbyte KindEdgeLabel = 3;
		internal object Subject;
		internal object Host;
		internal sbyte Kind;
		internal int ConflictCount;
		internal bool IsMovable;
		private readonly LabelPlacer placer;

		internal PlacementItem(LabelPlacer placer, object subject, object host, sbyte kind, bool isMovable) {
			this.placer = placer;
			this.Subject = subject;
			this.Host = host;
			this.Kind = kind;
			this.IsMovable = isMovable;
		}

		public virtual bool IsLabel() {
			return this.Kind == KindNodeLabel || this.Kind == KindEdgeLabel;
		}

		/// <summary>
		/// Computed on every access from the current graph, so it reflects label moves already
		/// applied in this run; nodes use their layout's x, y, width and height.
		/// </summary>
		public virtual YRectangle BoundingBox {
			get {
				if (this.Kind == KindSegment) {
					return ((zaldaNia.Algorithms.Geometry.LineSegment)this.Subject).BoundingBox;
				}
				if (this.Kind == KindEdgeLabel) {
					return this.placer.GetLabelBounds((zaldaNia.Layout.IEdgeLabelLayout)this.Subject, this.Host);
				}
				if (this.Kind == KindNodeLabel) {
					return this.placer.GetLabelBounds((zaldaNia.Layout.INodeLabelLayout)this.Subject, this.Host);
				}
				INodeLayout layout = this.placer.graph.GetNodeLayout(this.Subject);
				return new YRectangle(layout.X, layout.Y, layout.Width, layout.Height);
			}
		}
	}

	/// <summary>
	/// Receives item pairs from IntersectionAlgorithm and raises ConflictCount on both items of
	/// each pair it accepts: two segments that intersect, a segment that meets the other item's
	/// bounding box, or two non-segment items unless one is the other's host, such as a node and
	/// its own label.
	/// </summary>
	internal class OverlapCounter : zaldaNia.Algorithms.Geometry.IntersectionAlgorithm.IIntersectionHandler {
		private readonly AbortHandler abortHandler;
		private readonly LabelPlacer placer;

		internal OverlapCounter(LabelPlacer placer) {
			this.placer = placer;
			this.abortHandler = AbortHandler.GetFromGraph(this.placer.graph);
		}

		public virtual void CheckIntersection(object first, object second) {
			this.abortHandler.Check();
			LabelPlacer.PlacementItem firstItem = (LabelPlacer.PlacementItem)first;
			LabelPlacer.PlacementItem secondItem = (LabelPlacer.PlacementItem)second;
			bool firstIsSegment = firstItem.Kind == LabelPlacer.PlacementItem.KindSegment;
			bool secondIsSegment = secondItem.Kind == LabelPlacer.PlacementItem.KindSegment;
			if (firstIsSegment && secondIsSegment) {
				LineSegment lineSegment = (LineSegment)firstItem.Subject;
				LineSegment lineSegment2 = (LineSegment)secondItem.Subject;
				if (LineSegment.GetIntersection(lineSegment, lineSegment2) != null) {
					firstItem.ConflictCount++;
					secondItem.ConflictCount++;
				}
			} else if (firstIsSegment || secondIsSegment) {
				LineSegment line = (LineSegment)(firstIsSegment ? firstItem.Subject : secondItem.Subject);
				YRectangle box = !firstIsSegment ? firstItem.BoundingBox : secondItem.BoundingBox;
				if (line.Intersects(box)) {
					firstItem.ConflictCount++;
					secondItem.ConflictCount++;
				}
			} else if (firstItem.Host != secondItem.Subject && secondItem.Host != firstItem.Subject) {
				firstItem.ConflictCount++;
				secondItem.ConflictCount++;
			}
		}
	}

	/// <summary>
	/// A rectangle of cells stored row-major in a bit vector and placed by OriginX and OriginY in
	/// absolute cell coordinates, so cell (x, y) is bit (y - OriginY) * Width + (x - OriginX).
	/// Moving the origin shifts the whole shape without touching any bits, which is how candidate
	/// positions are tried; ResultX and ResultY sum every shift that is kept.
	/// </summary>
	internal sealed class OccupancyGrid {
		internal int Width;
		internal int Height;
		internal int OriginX;
		internal int OriginY;
		internal int ResultX;
		internal int ResultY;
		private BitVector cells;
		/// <summary>
		/// Best candidate seen by the current TryFindPlacement call when minimizing overlap: the
		/// fewest overlapping cells and the shift, relative to the centered origin, that gave it.
		/// </summary>
		private int bestOverlap;
		private int bestDx;
		private int bestDy;

		internal OccupancyGrid(int originX, int originY, int width, int height) {
			this.Width = width;
			this.Height = height;
			this.OriginX = originX;
			this.ResultX = 0;
			this.OriginY = originY;
			this.ResultY = 0;
			this.cells = new BitVector(width * height);
		}

		internal int GetResultX() {
			return this.ResultX;
		}

		internal int GetResultY() {
			return this.ResultY;
		}

		/// <summary>
		/// Fills rows startY to endY - 1 from column startX to endX - 1; every cell must lie in the
		/// grid or SetRowSpan throws.
		/// </summary>
		internal void MarkRows(int startX, int startY, int endX, int endY) {
			for (int y = startY; y < endY; y++) {
				this.SetRowSpan(startX, endX, y, true);
			}
		}

		/// <summary>
		/// Turns an outline into a solid shape. It records each row's and each column's first and
		/// last set cell, then in every row fills runs of cells whose columns' vertical ranges
		/// cover that row. Rows without set cells keep min = Width and max = -1, so their loop does
		/// not run.
		/// </summary>
		internal void BuildRowRanges() {
			int[] rowMin = new int[this.Height];
			int[] rowMax = new int[this.Height];
			int[] columnMin = new int[this.Width];
			int[] columnMax = new int[this.Width];
			for (int i = 0; i < rowMin.Length; i++) {
				rowMin[i] = this.Width;
				rowMax[i] = -1;
			}
			for (int j = 0; j < columnMin.Length; j++) {
				columnMin[j] = this.Height;
				columnMax[j] = -1;
			}
			int index = this.cells.NextSetBit(0);
			while (index >= 0) {
				int column = index % this.Width;
				int row = index / this.Width;
				rowMin[row] = Math.Min(rowMin[row], column);
				columnMin[column] = Math.Min(columnMin[column], row);
				rowMax[row] = Math.Max(rowMax[row], column);
				columnMax[column] = Math.Max(columnMax[column], row);
				index = this.cells.NextSetBit(index + 1);
			}
			int rowStart = 0;
			for (int k = 0; k < this.Height; k++) {
				for (int l = rowMin[k]; l < rowMax[k]; l++) {
					if (columnMin[l] <= k && columnMax[l] >= k) {
						int end;
						// end moves right while successive columns still span row k; cells l to
						// end - 1 are then set in one call.
						for (end = l + 1; columnMin.Length > end && columnMin[end] <= k && columnMax[end] >= k; end++) {
						}
						this.cells.SetRange(rowStart + l, rowStart + end);
					}
				}
				rowStart += this.Width;
			}
		}

		/// <summary>
		/// First shifts this grid so that its middle cell lands on the target cell, then tries
		/// rings of radius 0, step, 2 * step and so on below maxRadius around that spot. A free
		/// cell at radius 0 returns false because the label need not move; a find at any other
		/// radius returns true with the shift kept in ResultX and ResultY.
		/// </summary>
		internal bool TryFindPlacement(LabelPlacer.OccupancyGrid obstacles, int targetX, int targetY, int step, int maxRadius, YOrientedRectangle area, bool minimizeOverlap) {
			this.bestOverlap = int.MaxValue;
			this.bestDx = 0;
			this.bestDy = 0;
			// Integer division picks the middle cell: with width 6 and origin -2, the middle
			// column is 1.
			int centerX = this.OriginX + this.Width / 2;
			int centerY = this.OriginY + this.Height / 2;
			this.Offset(targetX - centerX, targetY - centerY);
			for (int radius = 0; radius < maxRadius; radius += step) {
				if (this.SearchSpiral(obstacles, 0, 0, radius, area, minimizeOverlap)) {
					return radius != 0;
				}
			}
			// With minimizeOverlap, when no free cell was found, the best shift recorded by
			// TryCell is applied instead, unless it is zero, in which case the label stays.
			if (minimizeOverlap && (this.bestDx != 0 || this.bestDy != 0)) {
				this.OriginX += this.bestDx;
				this.OriginY += this.bestDy;
				this.ResultX += this.bestDx;
				this.ResultY += this.bestDy;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Both variants search one ring around (dx, dy) with no area limit.
		/// </summary>
		internal bool CanPlaceAt(LabelPlacer.OccupancyGrid obstacles, int dx, int dy, int radius) {
			return this.TryPlaceAt(obstacles, dx, dy, radius, false);
		}

		internal bool TryPlaceAt(LabelPlacer.OccupancyGrid obstacles, int dx, int dy, int radius, bool minimizeOverlap) {
			return this.SearchSpiral(obstacles, dx, dy, radius, null, minimizeOverlap);
		}

		/// <summary>
		/// Tries the cells of one ring with a midpoint-circle walk. Each step tests the eight
		/// points mirrored across the axes and diagonals in a fixed order, and the first accepted
		/// cell ends the search; mirrored points repeat when y is 0 or x equals y. Example for
		/// radius 2: the walk visits (2, 0) and then (1, 1) with their mirror images, and stops
		/// once x drops below y.
		/// </summary>
		internal bool SearchSpiral(LabelPlacer.OccupancyGrid obstacles, int dx, int dy, int radius, YOrientedRectangle area, bool minimizeOverlap) {
			if (radius == 0) {
				return this.TryCell(obstacles, dx, dy, area, minimizeOverlap);
			}
			int x = radius;
			int y = 0;
			int threshold = radius * radius;
			int error = threshold;
			while (x >= y) {
				if (this.TryCell(obstacles, dx + x, dy + y, area, minimizeOverlap)) {
					return true;
				}
				if (this.TryCell(obstacles, dx + x, dy - y, area, minimizeOverlap)) {
					return true;
				}
				if (this.TryCell(obstacles, dx - x, dy + y, area, minimizeOverlap)) {
					return true;
				}
				if (this.TryCell(obstacles, dx - x, dy - y, area, minimizeOverlap)) {
					return true;
				}
				if (this.TryCell(obstacles, dx + y, dy + x, area, minimizeOverlap)) {
					return true;
				}
				if (this.TryCell(obstacles, dx + y, dy - x, area, minimizeOverlap)) {
					return true;
				}
				if (this.TryCell(obstacles, dx - y, dy + x, area, minimizeOverlap)) {
					return true;
				}
				if (this.TryCell(obstacles, dx - y, dy - x, area, minimizeOverlap)) {
					return true;
				}
				// error starts at radius squared; while it is below that threshold only y
				// advances, otherwise x steps inward as y advances.
				if (error < threshold) {
					error += 1 + 2 * y++;
				} else {
					error += 2 - 2 * x-- + 2 * y++;
				}
			}
			return false;
		}

		/// <summary>
		/// Rejects a shift whose grid center, half a width and half a height past the shifted
		/// origin, lies outside the area, passing 1.0 as tolerance. Otherwise it tests the shifted
		/// grid against the obstacles: without minimizeOverlap any shared cell rejects the shift;
		/// with it, overlapping cells are counted and the lowest count so far is remembered.
		/// </summary>
		private bool TryCell(LabelPlacer.OccupancyGrid obstacles, int dx, int dy, YOrientedRectangle area, bool minimizeOverlap) {
			YPoint center = new YPoint((double)(dx + this.OriginX) + (double)this.Width * 0.5, (double)(dy + this.OriginY) + (double)this.Height * 0.5);
			if (area != null && !zaldaNia.Algorithms.Geometry.YOrientedRectangle.Contains(area, center, 1.0)) {
				return false;
			}
			if (!minimizeOverlap) {
				return this.TryMoveWithoutOverlap(obstacles, dx, dy);
			}
			// The origin is shifted for the count and put back below, unless the count is zero, in
			// which case the shift is kept and added to the result.
			this.OriginX += dx;
			this.OriginY += dy;
			int overlap = this.CountOverlap(obstacles);
			if (overlap < this.bestOverlap) {
				this.bestOverlap = overlap;
				this.bestDx = dx;
				this.bestDy = dy;
			}
			if (overlap == 0) {
				this.ResultX += dx;
				this.ResultY += dy;
				return true;
			}
			this.OriginX -= dx;
			this.OriginY -= dy;
			return false;
		}

		/// <summary>
		/// Keeps the shift and adds it to the result only when no cell is shared; otherwise the
		/// origin is put back.
		/// </summary>
		private bool TryMoveWithoutOverlap(LabelPlacer.OccupancyGrid obstacles, int dx, int dy) {
			this.OriginX += dx;
			this.OriginY += dy;
			if (!this.Overlaps(obstacles)) {
				this.ResultX += dx;
				this.ResultY += dy;
				return true;
			}
			this.OriginX -= dx;
			this.OriginY -= dy;
			return false;
		}

		/// <summary>
		/// Counts cells set in both grids over their common extent by testing every cell, so its
		/// cost grows with the overlapping area; an empty common extent gives 0.
		/// </summary>
		private int CountOverlap(LabelPlacer.OccupancyGrid other) {
			int minX = Math.Max(this.OriginX, other.OriginX);
			int maxX = Math.Min(this.OriginX + this.Width, other.OriginX + other.Width);
			int minY = Math.Max(this.OriginY, other.OriginY);
			int maxY = Math.Min(this.OriginY + this.Height, other.OriginY + other.Height);
			int count = 0;
			for (int i = minX; i < maxX; i++) {
				for (int j = minY; j < maxY; j++) {
					if (this.IsOccupied(i, j) && other.IsOccupied(i, j)) {
						count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Cells outside the grid read as free.
		/// </summary>
		public bool IsOccupied(int x, int y) {
			if (x >= this.OriginX && x < this.OriginX + this.Width && y >= this.OriginY && y < this.OriginY + this.Height) {
				int index = (y - this.OriginY) * this.Width + x - this.OriginX;
				return this.cells.Get(index);
			}
			return false;
		}

		/// <summary>
		/// Cells outside the grid throw IndexOutOfRangeException instead of being ignored, so
		/// callers have to size the grid to cover everything they mark.
		/// </summary>
		public void SetCell(int x, int y, bool value) {
			int index;
			if (x >= this.OriginX && x < this.OriginX + this.Width && y >= this.OriginY && y < this.OriginY + this.Height) {
				index = (y - this.OriginY) * this.Width + x - this.OriginX;
				if (value) {
					this.cells.Set(index);
					return;
				}
			} else {
				throw new IndexOutOfRangeException();
			}
			this.cells.Clear(index);
		}

		public void SetRowSpan(int startX, int endX, int y, bool value) {
			int from;
			int to;
			// endX is exclusive, so a span may reach the last column. Any out-of-range part throws
			// instead of being clipped.
			if (startX >= this.OriginX && endX <= this.OriginX + this.Width && y >= this.OriginY && y < this.OriginY + this.Height) {
				from = (y - this.OriginY) * this.Width + startX - this.OriginX;
				to = (y - this.OriginY) * this.Width + endX - this.OriginX;
				if (value) {
					this.cells.SetRange(from, to);
					return;
				}
			} else {
				throw new IndexOutOfRangeException();
			}
			this.cells.ClearRange(from, to);
		}

		/// <summary>
		/// Shifts the grid and also counts the shift into the result.
		/// </summary>
		public void Offset(int dx, int dy) {
			this.OriginX += dx;
			this.OriginY += dy;
			this.ResultX += dx;
			this.ResultY += dy;
		}

		/// <summary>
		/// If other's extent is not inside this grid, this grid first grows to the union of both
		/// extents; then each set cell of other is set at the same absolute position here. Cells
		/// are only ever added.
		/// </summary>
		public void MergeFrom(LabelPlacer.OccupancyGrid other) {
			if (other.OriginX < this.OriginX || other.OriginX >= this.OriginX + this.Width || other.OriginY < this.OriginY || other.OriginY >= this.OriginY + this.Height || other.OriginX + other.Width > this.OriginX + this.Width || other.OriginY + other.Height > this.OriginY + this.Height) {
				this.Resize(Math.Min(other.OriginX, this.OriginX), Math.Min(other.OriginY, this.OriginY), Math.Max(other.OriginX + other.Width, this.OriginX + this.Width), Math.Max(other.OriginY + other.Height, this.OriginY + this.Height));
			}
			int index = other.cells.NextSetBit(0);
			while (index >= 0) {
				int x = index % other.Width + other.OriginX;
				int y = index / other.Width + other.OriginY;
				int target = x - this.OriginX + (y - this.OriginY) * this.Width;
				this.cells.Set(target);
				index = other.cells.NextSetBit(index + 1);
			}
		}

		/// <summary>
		/// Allocates a bit vector for the new bounds and copies each set cell to the same absolute
		/// position; maxX and maxY are exclusive. MergeFrom passes the union of both extents, so
		/// every set cell fits.
		/// </summary>
		internal void Resize(int minX, int minY, int maxX, int maxY) {
			int newWidth = maxX - minX;
			BitVector newCells = new BitVector(newWidth * (maxY - minY));
			int index = this.cells.NextSetBit(0);
			while (index >= 0) {
				int x = index % this.Width + this.OriginX;
				int y = index / this.Width + this.OriginY;
				newCells.Set(x - minX + (y - minY) * newWidth);
				index = this.cells.NextSetBit(index + 1);
			}
			this.cells = newCells;
			this.OriginX = minX;
			this.OriginY = minY;
			this.Width = newWidth;
			this.Height = maxY - minY;
		}

		/// <summary>
		/// Returns early when the extents do not touch. Otherwise it walks the set cells of both
		/// grids in row-major order inside the shared window, advancing whichever grid is behind
		/// straight to the other's current cell, since no common cell can lie in between; meeting
		/// on the same cell means overlap.
		/// </summary>
		public bool Overlaps(LabelPlacer.OccupancyGrid other) {
			if (other.OriginX >= this.OriginX + this.Width || other.OriginY >= this.OriginY + this.Height || other.OriginX + other.Width <= this.OriginX || other.OriginY + other.Height <= this.OriginY) {
				return false;
			}
			LabelPlacer.OccupancyGrid first = this;
			LabelPlacer.OccupancyGrid second = other;
			int minX = Math.Max(first.OriginX, second.OriginX);
			int maxX = Math.Min(first.OriginX + first.Width, second.OriginX + second.Width);
			int minY = Math.Max(first.OriginY, second.OriginY);
			int maxY = Math.Max(first.OriginY + first.Height, second.OriginY + second.Height);
			if (minX >= maxX || minY >= maxY) {
				return false;
			}
			int firstIndex = first.FindNextCell(minX, minY, minX, minY, maxX, maxY);
			int secondIndex = second.FindNextCell(minX, minY, minX, minY, maxX, maxY);
			while (firstIndex >= 0 && secondIndex >= 0) {
				int firstX = firstIndex % first.Width + first.OriginX;
				int secondX = secondIndex % second.Width + second.OriginX;
				int firstY = firstIndex / first.Width + first.OriginY;
				int secondY = secondIndex / second.Width + second.OriginY;
				if (firstY == secondY) {
					if (firstX == secondX) {
						return true;
					}
					if (firstX < secondX) {
						firstIndex = first.FindNextCell(secondX, secondY, minX, minY, maxX, maxY);
					} else {
						secondIndex = second.FindNextCell(firstX, firstY, minX, minY, maxX, maxY);
					}
				} else if (firstY < secondY) {
					firstIndex = first.FindNextCell(secondX, secondY, minX, minY, maxX, maxY);
				} else {
					secondIndex = second.FindNextCell(firstX, firstY, minX, minY, maxX, maxY);
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the local index of the first set cell at or after (startX, startY) inside the
		/// window from (minX, minY) up to the exclusive (maxX, maxY), or -1. The window is turned
		/// into local offsets; a position left of the window jumps to its first column in that row,
		/// and one right of it jumps to the start of the next row before the next set bit is looked
		/// up.
		/// </summary>
		public int FindNextCell(int startX, int startY, int minX, int minY, int maxX, int maxY) {
			int index = startX - this.OriginX + (startY - this.OriginY) * this.Width;
			minX -= this.OriginX;
			maxX -= this.OriginX;
			minY -= this.OriginY;
			maxY -= this.OriginY;
			bool inWindow = index >= 0 && index % this.Width >= minX && index % this.Width < maxX && index / this.Width >= minY && index / this.Width < maxY;
			while (true) {
				if (!inWindow) {
					if (index % this.Width < minX) {
						index += minX - index % this.Width;
					} else {
						index += this.Width - index % this.Width;
					}
				}
				index = this.cells.NextSetBit(index);
				if (index < 0) {
					return -1;
				}
				inWindow = index % this.Width >= minX && index % this.Width < maxX && index / this.Width >= minY && index / this.Width < maxY;
				if (inWindow) {
					return index;
				}
			}
		}

		/// <summary>
		/// Prints the origin and then one text line per row, '#' for a set cell and '.' for a free
		/// one.
		/// </summary>
		public override string ToString() {
			StringBuilder stringBuilder = new StringBuilder(this.Width * this.Height + this.Height + 1);
			int index = 0;
			for (int i = 0; i < this.Height; i++) {
				for (int j = 0; j < this.Width; j++) {
					if (this.cells.Get(index)) {
						stringBuilder.Append('#');
					} else {
						stringBuilder.Append('.');
					}
					index++;
				}
				stringBuilder.Append('\n');
			}
			return "x: " + this.OriginX + " y: " + this.OriginY + "\n" + stringBuilder.ToString();
		}
	}

	internal class PathProjector {
		private PathProjector() {
		}

		/// <summary>
		/// Finds the point of a polyline path nearest to point. The six result entries are the
		/// nearest x and y, its distance, the segment index, the position along that segment from 0
		/// to 1, and the distance along the path divided by the path length. A path without
		/// segments gives null.
		/// </summary>
		internal static double[] ProjectOntoPath(YPointPath path, YPoint point) {
			double[] result = new double[6];
			double totalLength = 0.0;
			zaldaNia.Algorithms.Geometry.ILineSegmentCursor segmentCursor = path.LineSegments();
			if (!segmentCursor.Ok) {
				return null;
			}
			YPoint firstEndPoint = segmentCursor.LineSegment.FirstEndPoint;
			// The first path point is the starting best, so a segment only wins when it is
			// strictly closer; ties keep the earlier one.
			double bestDistance = YPoint.Distance(point.X, point.Y, firstEndPoint.X, firstEndPoint.Y);
			result[0] = firstEndPoint.X;
			result[1] = firstEndPoint.Y;
			result[2] = bestDistance;
			result[3] = 0.0;
			result[4] = 0.0;
			result[5] = 0.0;
			int segmentIndex = 0;
			double lengthBefore = 0.0;
			while (segmentCursor.Ok) {
				zaldaNia.Algorithms.Geometry.LineSegment segment = segmentCursor.LineSegment;
				YPoint segmentStart = segment.FirstEndPoint;
				YPoint segmentEnd = segment.SecondEndPoint;
				YVector direction = new YVector(segmentEnd, segmentStart);
				double segmentLength = direction.Length();
				totalLength += segmentLength;
				direction.Norm();
				// The foot is where the perpendicular through point meets the segment's line;
				// footProjection is its distance from the start along the segment, clamped below
				// to the start and above to the end. Example: segment (0, 0) to (10, 0) and point
				// (4, 3) give foot (4, 0), ratio 0.4 and distance 3.
				YPoint foot = Geom.CalcIntersection(segmentStart, direction, point, YVector.OrthoNormal(direction));
				YVector toFoot = new YVector(foot, segmentStart);
				double segmentProjection = YVector.ScalarProduct(new YVector(segmentEnd, segmentStart), direction);
				double footProjection = YVector.ScalarProduct(toFoot, direction);
				YPoint nearest;
				double distance;
				double ratio;
				if (footProjection <= 0.0) {
					distance = YPoint.Distance(point, segmentStart);
					nearest = segmentStart;
					ratio = 0.0;
				} else if (footProjection >= segmentProjection) {
					distance = YPoint.Distance(point, segmentEnd);
					nearest = segmentEnd;
					ratio = 1.0;
				} else {
					distance = YPoint.Distance(point, foot);
					nearest = foot;
					ratio = footProjection / segmentProjection;
				}
				if (distance < bestDistance) {
					bestDistance = distance;
					result[0] = nearest.X;
					result[1] = nearest.Y;
					result[2] = bestDistance;
					result[3] = segmentIndex;
					result[4] = ratio;
					// Arc length to the nearest point is the segment length times ratio plus the
					// lengths of all earlier segments; it is turned into a fraction of the whole
					// path after the loop.
					result[5] = segmentLength * ratio + lengthBefore;
				}
				segmentIndex++;
				lengthBefore = totalLength;
				segmentCursor.Next();
			}
			// A path of zero total length gets fraction 0 rather than a division by zero.
			if (totalLength > 0.0) {
				result[5] /= totalLength;
			} else {
				result[5] = 0.0;
			}
			return result;
		}
	}
}
