/*
 * Tracks the outline of a group of nodes, edges and edge end points as four BorderLine objects, so
 * that the group can be measured, merged and shifted as a unit. The outline is built from
 * rectangles through SetRectangle and SetOrientedRectangle, or from line segments through
 * AddSegment. MergeWith folds another group's outline and end points into this one. Translate
 * moves the outline along with the node layouts, edge layout points, end points and node box the
 * group holds. The extent queries MinX to MaxY read the border lines, while the separate NodeBox
 * only collects the boxes of added nodes.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

/// <summary>
/// Weight, spacing and the marked flag are only stored and returned here; nothing in this class
/// reads them.
/// </summary>
internal class EdgeGroupBounds
{
	/// <summary>
	/// Mutable axis-aligned box kept as min and max per axis; Extend and Union can only grow it,
	/// and Translate shifts it without changing its size.
	/// </summary>
	internal class NodeBox
	{
		private double minX;

		private double maxX;

		private double minY;

		private double maxY;

		/// <summary>
		/// Converts origin plus size into extents; e.g. X=10 and Width=30 give minX 10 and maxX 40.
		/// </summary>
		internal NodeBox(INodeLayout nodeLayout)
			: this(nodeLayout.X, nodeLayout.X + nodeLayout.Width, nodeLayout.Y, nodeLayout.Y + nodeLayout.Height)
		{
		}

		internal NodeBox(double minX, double maxX, double minY, double maxY)
		{
			this.minX = minX;
			this.maxX = maxX;
			this.minY = minY;
			this.maxY = maxY;
		}

		internal virtual double GetMinX()
		{
			return minX;
		}

		internal virtual double GetMaxX()
		{
			return maxX;
		}

		internal virtual double GetMinY()
		{
			return minY;
		}

		internal virtual double GetMaxY()
		{
			return maxY;
		}

		internal virtual double CenterX()
		{
			return (minX + maxX) * 0.5;
		}

		internal virtual double CenterY()
		{
			return (minY + maxY) * 0.5;
		}

		public virtual double Width()
		{
			return maxX - minX;
		}

		public virtual double Height()
		{
			return maxY - minY;
		}

		internal virtual void Translate(double dx, double dy)
		{
			minX += dx;
			maxX += dx;
			minY += dy;
			maxY += dy;
		}

		internal virtual void Union(NodeBox other)
		{
			Extend(other.GetMinX(), other.GetMaxX(), other.GetMinY(), other.GetMaxY());
		}

		/// <summary>
		/// Grows the box to cover the given extents; extents already inside the box leave it
		/// unchanged.
		/// </summary>
		internal virtual void Extend(double otherMinX, double otherMaxX, double otherMinY, double otherMaxY)
		{
			minX = Math.Min(minX, otherMinX);
			maxX = Math.Max(maxX, otherMaxX);
			minY = Math.Min(minY, otherMinY);
			maxY = Math.Max(maxY, otherMaxY);
		}
	}

	/// <summary>
	/// Holds its own x and y taken from the given point, so SetX, SetY and SetPoint change only
	/// this object, and Point builds a new YPoint on each call.
	/// </summary>
	internal class EdgeEndPoint
	{
		private readonly Edge edge;

		private double x;

		private double y;

		public EdgeEndPoint(Edge edge, YPoint point)
		{
			this.edge = edge;
			x = point.X;
			y = point.Y;
		}

		public virtual Edge Edge()
		{
			return edge;
		}

		public virtual double GetX()
		{
			return x;
		}

		public virtual void SetX(double value)
		{
			x = value;
		}

		public virtual double GetY()
		{
			return y;
		}

		public virtual void SetY(double value)
		{
			y = value;
		}

		public virtual YPoint Point()
		{
			return new YPoint(x, y);
		}

		public virtual void SetPoint(YPoint point)
		{
			x = point.X;
			y = point.Y;
		}
	}

	internal const int SideLeft = 0;

	internal const int SideTop = 1;

	internal const int SideRight = 2;

	internal const int SideBottom = 3;

	/// <summary>
	/// Tolerance below which coordinate differences or up-vector components count as zero in
	/// AddSegment and IsAxisParallel.
	/// </summary>
	private const double Epsilon = 0.0001;

	private readonly NodeList nodes;

	private readonly EdgeList edges;

	private readonly IList<object> sourceEndPoints;

	private readonly IList<object> targetEndPoints;

	/// <summary>
	/// Entries 0 and 2 span an x range and hold y values (the smaller and larger y); entries 1 and
	/// 3 span a y range and hold x values (the larger and smaller x), as SetRectangle shows.
	/// </summary>
	private readonly BorderLine[] borderLines;

	/// <summary>
	/// Stays false until a rectangle or a group with borders has been applied; Translate does
	/// nothing while it is false.
	/// </summary>
	private bool hasBorders;

	private double weight;

	private double spacing;

	/// <summary>
	/// Null until the first AddNode, or until a merge from a group that has a box.
	/// </summary>
	private NodeBox bounds;

	private bool marked;

	public EdgeGroupBounds(LayoutGraph graph, Edge edge)
		: this()
	{
		sourceEndPoints.Add(new EdgeEndPoint(edge, graph.GetTargetPointAbs(edge)));
		targetEndPoints.Add(new EdgeEndPoint(edge, graph.GetSourcePointAbs(edge)));
	}

	public EdgeGroupBounds()
	{
		nodes = new NodeList();
		edges = new EdgeList();
		sourceEndPoints = new ObjectArrayList();
		targetEndPoints = new ObjectArrayList();
		weight = 0.0;
		spacing = 0.0;
		// These first lines hold no geometry; SetRectangle and MergeWith replace them outright
		// while hasBorders is false.
		borderLines = new BorderLine[4];
		borderLines[0] = new BorderLine(0.0, 1.0, 0.0);
		borderLines[2] = new BorderLine(0.0, 1.0, 1.0);
		borderLines[1] = new BorderLine(0.0, 1.0, 1.0);
		borderLines[3] = new BorderLine(0.0, 1.0, 0.0);
		hasBorders = false;
	}

	public virtual void MergeWith(EdgeGroupBounds other, bool keepAllEndPoints)
	{
		if (other.hasBorders)
		{
			if (hasBorders)
			{
				borderLines[0].MergeWithMin(other.borderLines[0]);
				borderLines[1].MergeWithMax(other.borderLines[1]);
				borderLines[2].MergeWithMax(other.borderLines[2]);
				borderLines[3].MergeWithMin(other.borderLines[3]);
				if (other.bounds != null)
				{
					bounds.Union(other.bounds);
				}
			}
			else
			{
				// Takes the other group's lines through CreateCopy instead of merging them into
				// this group's initial lines, which hold no geometry.
				borderLines[0] = other.borderLines[0].CreateCopy(false, false);
				borderLines[1] = other.borderLines[1].CreateCopy(false, false);
				borderLines[2] = other.borderLines[2].CreateCopy(false, false);
				borderLines[3] = other.borderLines[3].CreateCopy(false, false);
				NodeBox otherBounds = other.bounds;
				if (otherBounds != null)
				{
					bounds = new NodeBox(otherBounds.GetMinX(), otherBounds.GetMaxX(), otherBounds.GetMinY(), otherBounds.GetMaxY());
				}
				hasBorders = true;
			}
		}
		if (!keepAllEndPoints)
		{
			if (!CollectionExtensions.IsEmptyCollection(sourceEndPoints) || !CollectionExtensions.IsEmptyCollection(targetEndPoints))
			{
				if (!CollectionExtensions.IsEmptyCollection(other.sourceEndPoints) || !CollectionExtensions.IsEmptyCollection(other.targetEndPoints))
				{
					// If this group's first source edge starts at the node where the other group's
					// first target edge ends, the other group's sources replace this group's
					// sources; in any other case its targets replace this group's targets.
					if (SourceNode() == other.TargetNode())
					{
						sourceEndPoints.Clear();
						CollectionExtensions.TryAddRange(sourceEndPoints, other.SourceEndPoints());
					}
					else
					{
						targetEndPoints.Clear();
						CollectionExtensions.TryAddRange(targetEndPoints, other.TargetEndPoints());
					}
					return;
				}
			}
		}
		CollectionExtensions.TryAddRange(sourceEndPoints, other.SourceEndPoints());
		CollectionExtensions.TryAddRange(targetEndPoints, other.targetEndPoints);
	}

	public virtual void SetBounds(YRectangle rectangle)
	{
		SetRectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
	}

	public virtual void SetRectangle(double x, double y, double width, double height)
	{
		if (width > 0.0 && height > 0.0)
		{
			// With existing borders the rectangle goes in through SetMinValue and SetMaxValue
			// instead of replacing the lines.
			if (hasBorders)
			{
				GetBorderLine(0).SetMinValue(x, x + width, y);
				GetBorderLine(2).SetMaxValue(x, x + width, y + height);
				GetBorderLine(1).SetMaxValue(y, y + height, x + width);
				GetBorderLine(3).SetMinValue(y, y + height, x);
			}
			else
			{
				borderLines[0] = new BorderLine(x, x + width, y);
				borderLines[2] = new BorderLine(x, x + width, y + height);
				borderLines[1] = new BorderLine(y, y + height, x + width);
				borderLines[3] = new BorderLine(y, y + height, x);
				hasBorders = true;
			}
		}
	}

	/// <summary>
	/// A rectangle whose up vector lies on an axis is handled through its bounding box. A rotated
	/// one is traced edge by edge, and the modulo joins the last corner back to the first.
	/// </summary>
	internal virtual void SetOrientedRectangle(YOrientedRectangle orientedRectangle)
	{
		if (IsAxisParallel(orientedRectangle))
		{
			YRectangle boundingBox = orientedRectangle.BoundingBox;
			SetRectangle(boundingBox.X, boundingBox.Y, boundingBox.Width, boundingBox.Height);
			return;
		}
		YPoint[] yPoints = YOrientedRectangle.CalcPoints(orientedRectangle);
		for (int i = 0; i < yPoints.Length; i++)
		{
			YPoint yPoint = yPoints[i];
			YPoint yPoint2 = yPoints[(i + 1) % yPoints.Length];
			AddSegment(yPoint.X, yPoint.Y, yPoint2.X, yPoint2.Y);
		}
	}

	/// <summary>
	/// True when either component of the up vector is within Epsilon of zero, e.g. up (0, -1) or
	/// (1, 0).
	/// </summary>
	private static bool IsAxisParallel(YOrientedRectangle orientedRectangle)
	{
		if (!(Math.Abs(orientedRectangle.UpX) < Epsilon))
		{
			return Math.Abs(orientedRectangle.UpY) < Epsilon;
		}
		return true;
	}

	/// <summary>
	/// Folds one segment into all four border lines. A slanted segment is merged as a sloped
	/// BorderLine that carries a value at each end of its range. A horizontal segment, a vertical
	/// segment or a single point sets fixed values instead, and any range that would shrink to a
	/// point is widened by 0.5 on each side, giving it length 1.
	/// </summary>
	public virtual void AddSegment(double x1, double y1, double x2, double y2)
	{
		// Sorts the ends per axis while keeping the partner coordinate; e.g. (5,2)-(1,8) gives
		// minX 1 with yAtMinX 8, maxX 5 with yAtMaxX 2, and minY 2 with xAtMinY 5.
		double minX = ((x1 < x2) ? x1 : x2);
		double maxX = ((x1 < x2) ? x2 : x1);
		double yAtMinX = ((x1 < x2) ? y1 : y2);
		double yAtMaxX = ((x1 < x2) ? y2 : y1);
		double minY = ((y1 < y2) ? y1 : y2);
		double maxY = ((y1 < y2) ? y2 : y1);
		double xAtMinY = ((y1 < y2) ? x1 : x2);
		double xAtMaxY = ((y1 < y2) ? x2 : x1);
		if (Math.Abs(x1 - x2) > Epsilon)
		{
			if (Math.Abs(y1 - y2) > Epsilon)
			{
				borderLines[0].MergeWithMin(new BorderLine(minX, maxX, yAtMinX, yAtMaxX));
				borderLines[1].MergeWithMax(new BorderLine(minY, maxY, xAtMinY, xAtMaxY));
				borderLines[2].MergeWithMax(new BorderLine(minX, maxX, yAtMinX, yAtMaxX));
				borderLines[3].MergeWithMin(new BorderLine(minY, maxY, xAtMinY, xAtMaxY));
			}
			else
			{
				borderLines[0].SetMinValue(minX, maxX, minY);
				borderLines[1].SetMaxValue(minY - 0.5, maxY + 0.5, maxX);
				borderLines[2].SetMaxValue(minX, maxX, maxY);
				borderLines[3].SetMinValue(minY - 0.5, maxY + 0.5, minX);
			}
		}
		else if (Math.Abs(y1 - y2) > Epsilon)
		{
			borderLines[0].SetMinValue(minX - 0.5, maxX + 0.5, minY);
			borderLines[1].SetMaxValue(minY, maxY, maxX);
			borderLines[2].SetMaxValue(minX - 0.5, maxX + 0.5, maxY);
			borderLines[3].SetMinValue(minY, maxY, minX);
		}
		else
		{
			borderLines[0].SetMinValue(minX - 0.5, maxX + 0.5, minY);
			borderLines[1].SetMaxValue(minY - 0.5, maxY + 0.5, maxX);
			borderLines[2].SetMaxValue(minX - 0.5, maxX + 0.5, maxY);
			borderLines[3].SetMinValue(minY - 0.5, maxY + 0.5, minX);
		}
	}

	public virtual double MinX()
	{
		return Math.Min(borderLines[0].Min, Math.Min(borderLines[2].Min, borderLines[3].MinValue));
	}

	public virtual double MinY()
	{
		return Math.Min(borderLines[0].MinValue, Math.Min(borderLines[1].Min, borderLines[3].Min));
	}

	public virtual double MaxX()
	{
		return Math.Max(borderLines[0].Max, Math.Max(borderLines[2].Max, borderLines[1].MaxValue));
	}

	public virtual double MaxY()
	{
		return Math.Max(borderLines[1].Max, Math.Max(borderLines[2].MaxValue, borderLines[3].Max));
	}

	public virtual double Weight()
	{
		return weight;
	}

	public virtual void SetWeight(double value)
	{
		weight = value;
	}

	public virtual double Spacing()
	{
		return spacing;
	}

	public virtual void SetSpacing(double value)
	{
		spacing = value;
	}

	public virtual INodeCursor GetNodes()
	{
		return nodes.Nodes();
	}

	/// <summary>
	/// The first node sets the box from its plain layout; each later node extends it by the halo
	/// box from NodeHalo.GetHaloBox.
	/// </summary>
	public virtual void AddNode(Node node, LayoutGraph graph)
	{
		nodes.Add(node);
		if (bounds == null)
		{
			bounds = new NodeBox(graph.GetNodeLayout(node));
			return;
		}
		YRectangle haloBox = NodeHalo.GetHaloBox(graph, node);
		bounds.Extend(haloBox.X, haloBox.X + haloBox.Width, haloBox.Y, haloBox.Y + haloBox.Height);
	}

	public virtual IEdgeCursor GetEdges()
	{
		return edges.Edges();
	}

	public virtual void AddEdge(Edge edge)
	{
		edges.Add(edge);
	}

	public virtual IList<object> SourceEndPoints()
	{
		return sourceEndPoints;
	}

	public virtual IList<object> TargetEndPoints()
	{
		return targetEndPoints;
	}

	public virtual BorderLine GetBorderLine(int side)
	{
		return borderLines[side];
	}

	public virtual double Left()
	{
		return MinX();
	}

	public virtual double Top()
	{
		return MinY();
	}

	public virtual bool HasBorders()
	{
		return hasBorders;
	}

	public virtual void Translate(double dx, double dy)
	{
		if (hasBorders)
		{
			borderLines[0].AddOffset(dx);
			borderLines[0].AddValueOffset(dy);
			borderLines[1].AddOffset(dy);
			borderLines[1].AddValueOffset(dx);
			borderLines[2].AddOffset(dx);
			borderLines[2].AddValueOffset(dy);
			borderLines[3].AddOffset(dy);
			borderLines[3].AddValueOffset(dx);
			INodeCursor nodeCursor = GetNodes();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				INodeLayout nodeLayout = ((LayoutGraph)node.Graph).GetNodeLayout(node);
				nodeLayout.SetLocation(nodeLayout.X + dx, nodeLayout.Y + dy);
				nodeCursor.Next();
			}
			IEdgeCursor edgeCursor = GetEdges();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				IEdgeLayout edgeLayout = ((LayoutGraph)edge.Graph).GetEdgeLayout(edge);
				for (int i = 0; i < edgeLayout.PointCount(); i++)
				{
					YPoint point = edgeLayout.GetPoint(i);
					edgeLayout.SetPoint(i, point.X + dx, point.Y + dy);
				}
				edgeCursor.Next();
			}
			// Both end point lists are read as EdgeEndPoint objects and moved by the same offset
			// as everything else.
			IToggleable sourceIterator = CollectionExtensions.AsIterator(sourceEndPoints);
			while (sourceIterator.IsEnabled())
			{
				EdgeEndPoint endPoint = (EdgeEndPoint)sourceIterator.GetValue();
				endPoint.SetX(endPoint.GetX() + dx);
				endPoint.SetY(endPoint.GetY() + dy);
			}
			IToggleable targetIterator = CollectionExtensions.AsIterator(targetEndPoints);
			while (targetIterator.IsEnabled())
			{
				EdgeEndPoint endPoint2 = (EdgeEndPoint)targetIterator.GetValue();
				endPoint2.SetX(endPoint2.GetX() + dx);
				endPoint2.SetY(endPoint2.GetY() + dy);
			}
			bounds.Translate(dx, dy);
		}
	}

	/// <summary>
	/// Reads only the first source end point and returns that edge's source node, or null when the
	/// list is empty; MergeWith relies on this.
	/// </summary>
	public virtual Node SourceNode()
	{
		if (!CollectionExtensions.IsEmptyCollection(sourceEndPoints))
		{
			return ((EdgeEndPoint)sourceEndPoints[0]).Edge().Source;
		}
		return null;
	}

	public virtual Node TargetNode()
	{
		if (!CollectionExtensions.IsEmptyCollection(targetEndPoints))
		{
			return ((EdgeEndPoint)targetEndPoints[0]).Edge().Target;
		}
		return null;
	}

	public virtual double CenterX()
	{
		return (MinX() + MaxX()) * 0.5;
	}

	public virtual double CenterY()
	{
		return (MinY() + MaxY()) * 0.5;
	}

	public virtual NodeBox Bounds()
	{
		return bounds;
	}

	/// <summary>
	/// Measured from the border lines, not from the node box that Bounds returns.
	/// </summary>
	public virtual double Width()
	{
		return MaxX() - MinX();
	}

	public virtual double Height()
	{
		return MaxY() - MinY();
	}

	public virtual bool IsMarked()
	{
		return marked;
	}

	public virtual void SetMarked(bool value)
	{
		marked = value;
	}
}
