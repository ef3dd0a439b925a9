/*
 * Copy factory that duplicates nodes and edges together with their geometry when the source graph
 * is a LayoutGraph. Node size and location, edge end points and bends, and label layouts are
 * carried into the target. Labels are written only when the target is a DefaultLayoutGraph, which
 * CreateGraph supplies. Label models, parameters and boxes are assigned to new label-layout
 * objects, not rebuilt. The overridable Copy methods let subclasses change what is carried across.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal class LayoutGraphCopier : GraphCopier.ICopyFactory
{
	public virtual Node CopyNode(Graph targetGraph, Node node)
	{
		Graph graph = node.Graph;
		// When the source is a LayoutGraph, the target is cast to LayoutGraph without a check, so
		// any other target type throws InvalidCastException. A non-layout source gets a bare node.
		if (graph is LayoutGraph)
		{
			LayoutGraph layoutGraph = (LayoutGraph)graph;
			INodeLayout layout = layoutGraph.GetLayout(node);
			Node copy = targetGraph.CreateNode();
			LayoutGraph layoutGraph2 = (LayoutGraph)targetGraph;
			INodeLayout layout2 = layoutGraph2.GetLayout(copy);
			// Size is set before location, so the copy ends up with the source's X and Y.
			layout2.SetSize(layout.Width, layout.Height);
			layout2.SetLocation(layout.X, layout.Y);
			CopyNodeLabels(layoutGraph, node, layoutGraph2, copy);
			return copy;
		}
		return targetGraph.CreateNode();
	}

	protected virtual void CopyNodeLabels(LayoutGraph sourceGraph, Node sourceNode, LayoutGraph targetGraph, Node targetNode)
	{
		// Other target graph types expose no label setter here, so their copies keep no labels.
		if (!(targetGraph is DefaultLayoutGraph))
		{
			return;
		}
		INodeLabelLayout[] labelLayout = sourceGraph.GetLabelLayout(sourceNode);
		DefaultLayoutGraph defaultLayoutGraph = (DefaultLayoutGraph)targetGraph;
		INodeLabelLayout[] array = new INodeLabelLayout[labelLayout.Length];
		for (int i = 0; i < labelLayout.Length; i++)
		{
			INodeLabelLayout label = labelLayout[i];
			array[i] = CopyNodeLabelLayout(label);
		}
		defaultLayoutGraph.SetLabelLayout(targetNode, array);
	}

	/// <summary>
	/// Model, parameter and oriented box are assigned from the source label, so both labels refer
	/// to whatever objects these properties return.
	/// </summary>
	protected virtual INodeLabelLayout CopyNodeLabelLayout(INodeLabelLayout label)
	{
		NodeLabelLayout copy = new NodeLabelLayout();
		copy.SetLabelModel(label.LabelModel);
		copy.ModelParameter = label.ModelParameter;
		copy.OrientedBox = label.OrientedBox;
		return copy;
	}

	public virtual Edge CopyEdge(Graph targetGraph, Node source, Node target, Edge edge)
	{
		Graph graph = edge.Graph;
		if (graph is LayoutGraph)
		{
			// The same unchecked cast applies: a layout source requires a LayoutGraph target.
			LayoutGraph layoutGraph = (LayoutGraph)targetGraph;
			Edge copy = layoutGraph.CreateEdge(source, target);
			IEdgeLayout layout = layoutGraph.GetLayout(copy);
			LayoutGraph layoutGraph2 = (LayoutGraph)graph;
			IEdgeLayout layout2 = layoutGraph2.GetLayout(edge);
			layout.SourcePoint = layout2.SourcePoint;
			layout.TargetPoint = layout2.TargetPoint;
			// Bends are appended in source order, keeping the path between the end points intact.
			for (int i = 0; i < layout2.PointCount(); i++)
			{
				YPoint point = layout2.GetPoint(i);
				layout.AddPoint(point.X, point.Y);
			}
			CopyEdgeLabels(layoutGraph2, edge, layoutGraph, copy);
			return copy;
		}
		return targetGraph.CreateEdge(source, target);
	}

	public virtual Graph CreateGraph()
	{
		return new DefaultLayoutGraph();
	}

	protected virtual void CopyEdgeLabels(LayoutGraph sourceGraph, Edge sourceEdge, LayoutGraph targetGraph, Edge targetEdge)
	{
		if (!(targetGraph is DefaultLayoutGraph))
		{
			return;
		}
		IEdgeLabelLayout[] labelLayout = sourceGraph.GetLabelLayout(sourceEdge);
		DefaultLayoutGraph defaultLayoutGraph = (DefaultLayoutGraph)targetGraph;
		IEdgeLabelLayout[] array = new IEdgeLabelLayout[labelLayout.Length];
		for (int i = 0; i < labelLayout.Length; i++)
		{
			IEdgeLabelLayout label = labelLayout[i];
			array[i] = CopyEdgeLabelLayout(label);
		}
		defaultLayoutGraph.SetLabelLayout(targetEdge, array);
	}

	/// <summary>
	/// Unlike node labels, edge labels also take the preferred placement descriptor.
	/// </summary>
	protected virtual IEdgeLabelLayout CopyEdgeLabelLayout(IEdgeLabelLayout label)
	{
		EdgeLabelLayout copy = new EdgeLabelLayout();
		copy.SetLabelModel(label.LabelModel);
		copy.ModelParameter = label.ModelParameter;
		copy.SetPreferredPlacementDescriptor(label.PreferredPlacementDescriptor);
		copy.OrientedBox = label.OrientedBox;
		return copy;
	}

	/// <summary>
	/// Empty hooks that the copier calls around a copy run; subclasses can override them for setup
	/// or to use the node and edge maps.
	/// </summary>
	public virtual void BeforeCopy(Graph sourceGraph, Graph targetGraph)
	{
	}

	public virtual void AfterCopy(Graph sourceGraph, Graph targetGraph, IDictionary<object, object> nodeMap, IDictionary<object, object> edgeMap)
	{
	}
}
