/*
 * Collects the edges of one collapsed node and keeps three port-slot structures for each of its
 * four sides. They are used to hand out port positions along that side. The constructor chooses
 * one implementation for all twelve. Grid-spaced slots are used when grid snapping is on and this
 * node's ports go on the grid. Thickness-aware slots are used when an adjacent edge has positive
 * thickness. Plain slots are used otherwise. The side accessors map a side number onto its three
 * slots, and the edge list is created only when the first edge is stored.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

internal class CollapsedNodeSides : IEdgeStore
{
	private INodeLayout nodeLayout;
	private IGraphNetwork[] networks;
	private EdgeList edges;
	public CollapsedNodeSides(zaldaNia.Algorithms.Node node, zaldaNia.Layout.LayoutGraph graph, GridSnapper gridSnapper, ILayoutDataProvider layoutData)
	{
		nodeLayout = graph.GetNodeLayout(node);
		// Slots 3*s, 3*s+1 and 3*s+2 belong to side s. Only the third of each triple is built with
		// the true flag, and GetTargetNetwork returns that one.
		networks = new IGraphNetwork[12];
		// The grid test comes first, so a node that snaps to the grid uses grid slots even if its
		// edges are thick.
		if (gridSnapper.IsEnabled() && gridSnapper.GetPortAssignment(node, graph) == PortAssignmentMode.OnGrid)
		{
			networks[0] = new GridSpacedPortLocator(nodeLayout, 0, false);
			networks[1] = new GridSpacedPortLocator(nodeLayout, 0, false);
			networks[2] = new GridSpacedPortLocator(nodeLayout, 0, true);
			networks[3] = new GridSpacedPortLocator(nodeLayout, 1, false);
			networks[4] = new GridSpacedPortLocator(nodeLayout, 1, false);
			networks[5] = new GridSpacedPortLocator(nodeLayout, 1, true);
			networks[6] = new GridSpacedPortLocator(nodeLayout, 2, false);
			networks[7] = new GridSpacedPortLocator(nodeLayout, 2, false);
			networks[8] = new GridSpacedPortLocator(nodeLayout, 2, true);
			networks[9] = new GridSpacedPortLocator(nodeLayout, 3, false);
			networks[10] = new GridSpacedPortLocator(nodeLayout, 3, false);
			networks[11] = new GridSpacedPortLocator(nodeLayout, 3, true);
		}
		else if (HasThickEdges(node, layoutData))
		{
			networks[0] = new ThicknessAwareNodeLayout(nodeLayout, 0, false, layoutData);
			networks[1] = new ThicknessAwareNodeLayout(nodeLayout, 0, false, layoutData);
			networks[2] = new ThicknessAwareNodeLayout(nodeLayout, 0, true, layoutData);
			networks[3] = new ThicknessAwareNodeLayout(nodeLayout, 1, false, layoutData);
			networks[4] = new ThicknessAwareNodeLayout(nodeLayout, 1, false, layoutData);
			networks[5] = new ThicknessAwareNodeLayout(nodeLayout, 1, true, layoutData);
			networks[6] = new ThicknessAwareNodeLayout(nodeLayout, 2, false, layoutData);
			networks[7] = new ThicknessAwareNodeLayout(nodeLayout, 2, false, layoutData);
			networks[8] = new ThicknessAwareNodeLayout(nodeLayout, 2, true, layoutData);
			networks[9] = new ThicknessAwareNodeLayout(nodeLayout, 3, false, layoutData);
			networks[10] = new ThicknessAwareNodeLayout(nodeLayout, 3, false, layoutData);
			networks[11] = new ThicknessAwareNodeLayout(nodeLayout, 3, true, layoutData);
		}
		else
		{
			networks[0] = new NodePortLocator(nodeLayout, 0, false);
			networks[1] = new NodePortLocator(nodeLayout, 0, false);
			networks[2] = new NodePortLocator(nodeLayout, 0, true);
			networks[3] = new NodePortLocator(nodeLayout, 1, false);
			networks[4] = new NodePortLocator(nodeLayout, 1, false);
			networks[5] = new NodePortLocator(nodeLayout, 1, true);
			networks[6] = new NodePortLocator(nodeLayout, 2, false);
			networks[7] = new NodePortLocator(nodeLayout, 2, false);
			networks[8] = new NodePortLocator(nodeLayout, 2, true);
			networks[9] = new NodePortLocator(nodeLayout, 3, false);
			networks[10] = new NodePortLocator(nodeLayout, 3, false);
			networks[11] = new NodePortLocator(nodeLayout, 3, true);
		}
	}
	/// <summary>
	/// Returns true as soon as one adjacent edge has a thickness that is not at most zero. A node
	/// with no edges gives false.
	/// </summary>
	private bool HasThickEdges(zaldaNia.Algorithms.Node node, ILayoutDataProvider layoutData)
	{
		IEdgeCursor edgeCursor = node.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
			if (!(layoutData.GetEdgeData(edge).Thickness <= 0.0))
			{
				return true;
			}
			edgeCursor.Next();
		}
		return false;
	}
	/// <summary>
	/// The side is wrapped into 0 to 3 as (4 + side) &amp; 3. For example, side -1 gives 3 &amp; 3
	/// = 3 and so slot 9, and side 5 gives 9 &amp; 3 = 1 and so slot 3.
	/// </summary>
	public virtual IGraphNetwork GetNetwork(int side)
	{
		return networks[(4 + side & 3) * 3];
	}
	public virtual IGraphNetwork GetTargetNetwork(int side)
	{
		return networks[2 + (4 + side & 3) * 3];
	}
	public virtual IGraphNetwork GetLayerNetwork(int side)
	{
		return networks[1 + (4 + side & 3) * 3];
	}
	/// <summary>
	/// Sides 0 and 2 report the node width, and sides 1 and 3 report its height. Side -1 wraps to
	/// 3, so it reports the height.
	/// </summary>
	public virtual double GetWeight(int side)
	{
		if ((4 + side & 3 & 1) != 1)
		{
			return nodeLayout.Width;
		}
		return nodeLayout.Height;
	}
	public virtual int GetIndex(int side)
	{
		int num = (4 + side & 3) * 3;
		// Sum of the edge counts of all three sets on the side; with side 1 this reads indices 3,
		// 4 and 5.
		return networks[num++].EdgeCount() + networks[num++].EdgeCount() + networks[num++].EdgeCount();
	}
	public virtual double GetScale(int side)
	{
		int num = (4 + side & 3) * 3;
		// Largest next x slot among the side's three sets.
		return Math.Max(networks[num].NextSlotX(), Math.Max(networks[num + 1].NextSlotX(), networks[num + 2].NextSlotX()));
	}
	public virtual EdgeList Edges()
	{
		return edges;
	}
	/// <summary>
	/// Returns null until StoreEdge has been called at least once.
	/// </summary>
	public virtual ListCell FirstCell()
	{
		if (edges != null)
		{
			return edges.FirstCell;
		}
		return null;
	}
	public virtual void StoreEdge(zaldaNia.Algorithms.Edge edge)
	{
		if (edges == null)
		{
			edges = new EdgeList();
		}
		edges.Add(edge);
	}
	/// <summary>
	/// This store has no side offsets, so any call throws NotSupportedException.
	/// </summary>
	public virtual double GetOffset(int side)
	{
		throw new NotSupportedException();
	}
}
