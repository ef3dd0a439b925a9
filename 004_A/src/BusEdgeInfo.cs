/*
 * Holds one edge together with its line segment, a node and an opaque data object, plus an enabled
 * flag that the constructor sets to true and only SetEnabled changes. IsActive, GetBusNode and
 * GetBusEdge forward to IsEnabled, GetNode and GetEdge.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

internal class BusEdgeInfo
{
	private Edge edge;
	private LineSegment segment;
	private Node node;
	private readonly  object data;

	private  bool enabled;

	internal BusEdgeInfo(Edge edge, LineSegment segment, Node node, object data)
	{
		this.edge = edge;
		this.segment = segment;
		this.node = node;
		this.data = data;
		this.enabled = true;
	}

	internal virtual bool IsEnabled()
	{
		return this.enabled;
	}

	internal virtual void SetEnabled(bool value)
	{
		this.enabled = value;
	}

	internal virtual object GetData()
	{
		return this.data;
	}

	internal virtual Edge GetEdge()
	{
		return this.edge;
	}

	internal virtual LineSegment GetSegment()
	{
		return this.segment;
	}

	internal virtual Node GetNode()
	{
		return this.node;
	}

	/// <summary>
	/// Orientation is read from the stored segment rather than from the edge.
	/// </summary>
	internal virtual bool IsHorizontal()
	{
		return this.segment.IsHorizontal;
	}

	// The names the edge router and the bus path search call these members by.
	internal virtual bool IsActive() { return IsEnabled(); }

	internal virtual Node GetBusNode() { return GetNode(); }

	internal virtual Edge GetBusEdge() { return GetEdge(); }
}
