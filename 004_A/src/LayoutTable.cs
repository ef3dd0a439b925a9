/*
 * Stores node, edge and label layouts in dictionaries keyed by the graph element and serves them
 * through ILayoutProvider, with each explicit interface member forwarding to its public virtual
 * counterpart. GetIntBounds combines the node rectangles and edge points into one integer
 * rectangle that encloses them.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Layout;
using Node = zaldaNia.Algorithms.Node;
using Edge = zaldaNia.Algorithms.Edge;
using Graph = zaldaNia.Algorithms.Graph;
using YPoint = zaldaNia.Algorithms.Geometry.YPoint;
using Rectangle2D = zaldaNia.Algorithms.Geometry.Rectangle2D;
using IEdgeMap = zaldaNia.Algorithms.IEdgeMap;
using INodeMap = zaldaNia.Algorithms.INodeMap;
using IDataProvider = zaldaNia.Algorithms.IDataProvider;
using YDimension = zaldaNia.Algorithms.Geometry.YDimension;
using IEdgeCursor = zaldaNia.Algorithms.IEdgeCursor;
using INodeCursor = zaldaNia.Algorithms.INodeCursor;
internal class LayoutTable : ILayoutProvider
{
	internal IDictionary<object, object> NodeLayouts;

	internal IDictionary<object, object> EdgeLayouts;

	/// <summary>
	/// Node label layouts and edge label layouts share this one dictionary, keyed by the node or
	/// edge object.
	/// </summary>
	internal IDictionary<object, object> LabelLayouts;

	public virtual void SetNodeLayout(object node, zaldaNia.Layout.INodeLayout layout)
	{
		NodeLayouts[node] = layout;
	}

	public virtual void SetEdgeLayout(object edge, zaldaNia.Layout.IEdgeLayout layout)
	{
		EdgeLayouts[edge] = layout;
	}

	public virtual zaldaNia.Layout.IEdgeLayout GetEdgeLayout(object edge)
	{
		return (zaldaNia.Layout.IEdgeLayout)EdgeLayouts[edge];
	}

	zaldaNia.Layout.IEdgeLayout ILayoutProvider.GetEdgeLayout(object edge)
	{
		return GetEdgeLayout(edge);
	}

	public virtual zaldaNia.Layout.INodeLayout GetNodeLayout(object node)
	{
		return (zaldaNia.Layout.INodeLayout)NodeLayouts[node];
	}

	zaldaNia.Layout.INodeLayout ILayoutProvider.GetNodeLayout(object node)
	{
		return GetNodeLayout(node);
	}

	public virtual void SetNodeLabelLayout(object node, zaldaNia.Layout.INodeLabelLayout[] l)
	{
		LabelLayouts[node] = l;
	}

	public virtual zaldaNia.Layout.INodeLabelLayout[] GetNodeLabelLayout(object node)
	{
		return (zaldaNia.Layout.INodeLabelLayout[])LabelLayouts[node];
	}

	zaldaNia.Layout.INodeLabelLayout[] ILayoutProvider.GetNodeLabelLayout(object node)
	{
		return GetNodeLabelLayout(node);
	}

	public virtual void SetEdgeLabelLayout(object edge, zaldaNia.Layout.IEdgeLabelLayout[] l)
	{
		LabelLayouts[edge] = l;
	}

	public virtual zaldaNia.Layout.IEdgeLabelLayout[] GetEdgeLabelLayout(object edge)
	{
		return (zaldaNia.Layout.IEdgeLabelLayout[])LabelLayouts[edge];
	}

	zaldaNia.Layout.IEdgeLabelLayout[] ILayoutProvider.GetEdgeLabelLayout(object edge)
	{
		return GetEdgeLabelLayout(edge);
	}

	/// <summary>
	/// Example: a single node at x 1.5, y 2.2 with width 3 and height 4 gives min 1.5 and 2.2 and
	/// max 4.5 and 6.2. Flooring the minimum and ceiling the maximum give 1, 2, 5 and 7, so the
	/// result is IntRectangle(1, 2, 4, 5).
	/// </summary>
	internal virtual IntRectangle GetIntBounds()
	{
		double minX = System.Double.MaxValue;
		double minY = System.Double.MaxValue;
		double maxX = System.Double.MinValue;
		double maxY = System.Double.MinValue;
		IToggleable nodeIterator = CollectionExtensions.AsIterator<object>(NodeLayouts.Values);
		while (nodeIterator.IsEnabled())
		{
			zaldaNia.Layout.INodeLayout nodeLayout = (zaldaNia.Layout.INodeLayout)nodeIterator.GetValue();
			double x = nodeLayout.X;
			double y = nodeLayout.Y;
			double width = nodeLayout.Width;
			double height = nodeLayout.Height;
			minX = System.Math.Min(x, minX);
			minY = System.Math.Min(y, minY);
			// A node adds its whole rectangle to the bounds, while an edge adds only its points,
			// with no width.
			maxX = System.Math.Max(x + width, maxX);
			maxY = System.Math.Max(y + height, maxY);
		}
		IToggleable edgeIterator = CollectionExtensions.AsIterator<object>(EdgeLayouts.Values);
		while (edgeIterator.IsEnabled())
		{
			zaldaNia.Layout.IEdgeLayout edgeLayout = (zaldaNia.Layout.IEdgeLayout)edgeIterator.GetValue();
			for (int i = 0; i < edgeLayout.PointCount(); i++)
			{
				YPoint point = edgeLayout.GetPoint(i);
				minX = System.Math.Min(point.X, minX);
				minY = System.Math.Min(point.Y, minY);
				maxX = System.Math.Max(point.X, maxX);
				maxY = System.Math.Max(point.Y, maxY);
			}
		}
		// When nothing changed the minimum coordinates, the result is the marker rectangle with
		// width and height -1.
		if (minX == System.Double.MaxValue && minY == System.Double.MaxValue)
		{
			return new IntRectangle(0, 0, -1, -1);
		}
		// Flooring the minimum and ceiling the maximum widen the rectangle outward, so it still
		// encloses fractional coordinates after truncation to int.
		minX = System.Math.Floor(minX);
		minY = System.Math.Floor(minY);
		maxX = System.Math.Ceiling(maxX);
		maxY = System.Math.Ceiling(maxY);
		return new IntRectangle(LangSupport.TruncateToInt(minX), LangSupport.TruncateToInt(minY), LangSupport.TruncateToInt(maxX - minX), LangSupport.TruncateToInt(maxY - minY));
	}

	zaldaNia.Algorithms.Geometry.Rectangle2D ILayoutProvider.GetBounds()
	{
		return GetIntBounds();
	}

	public LayoutTable()
	{
		NodeLayouts = new HashMap();
		EdgeLayouts = new HashMap();
		LabelLayouts = new HashMap();
	}
}
