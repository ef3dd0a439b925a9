/*
 * Holds one backbone segment of a bus in normalized direction, with its length, a bounding
 * rectangle, its orientation and a placed flag. On request it adds one graph node that covers the
 * segment, padded to a minimum size.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Router;
using zaldaNia.Layout.Router.Polyline;

internal class BackboneSegment {
	/// <summary>
	/// CreateNode widens any side shorter than this to exactly this size and keeps that side
	/// centered on the segment.
	/// </summary>
	internal const double MinimumSize = 4d;

	private readonly DirectedSegment segment;

	private readonly double length;

	private readonly Rectangle2D boundingBox;

	private readonly bool horizontal;

	private readonly bool placed;

	private zaldaNia.Algorithms.Node node;

	internal BackboneSegment(DirectedSegment source) : this(source, false, null) {
	}

	internal BackboneSegment(DirectedSegment source, bool isPlaced, Rectangle2D bounds) {
		// Only the stored segment is normalized; the length, the default bounds and the
		// orientation below are read from the source as given.
		segment = Normalize(source);
		length = source.Start().DistanceTo(source.End());
		// Without explicit bounds, the rectangle takes the source start as its origin and end
		// minus start as its extents.
		boundingBox = ((bounds == null) ? new Rectangle2D(source.StartX(), source.StartY(), source.EndX() - source.StartX(), source.EndY() - source.StartY()) : bounds);
		placed = isPlaced;
		// The test is exact equality, so a segment whose end points coincide also counts as
		// horizontal.
		horizontal = source.StartY() == source.EndY();
	}

	internal virtual bool IsHorizontal() {
		return horizontal;
	}

	internal virtual DirectedSegment GetSegment() {
		return segment;
	}

	internal virtual Rectangle2D GetBoundingBox() {
		return boundingBox;
	}

	internal virtual double GetLength() {
		return length;
	}

	/// <summary>
	/// Returns the fixed axis value: y for a horizontal segment, x otherwise.
	/// </summary>
	internal virtual double GetCoordinate() {
		if (horizontal) {
			return segment.StartY();
		}
		return segment.StartX();
	}

	internal virtual bool IsPlaced() {
		return placed;
	}

	/// <summary>
	/// Runs once per instance, so a second call keeps the first node. Example: for the segment
	/// (0,10)-(20,10), width is 20 and height is 0, so height becomes 4 and y moves to 8, giving a
	/// 20 by 4 node at (0,8).
	/// </summary>
	internal virtual void CreateNode(LayoutGraph graph) {
		if (node != null) {
			return;
		}
		double minimumSize = MinimumSize;
		double width = Math.Abs(segment.EndX() - segment.StartX());
		double height = Math.Abs(segment.EndY() - segment.StartY());
		double x = Math.Min(segment.StartX(), segment.EndX());
		double y = Math.Min(segment.StartY(), segment.EndY());
		if (width < minimumSize) {
			double dx = (minimumSize - width) / 2d;
			width = minimumSize;
			x -= dx;
		}
		if (height < minimumSize) {
			double dy = (minimumSize - height) / 2d;
			height = minimumSize;
			y -= dy;
		}
		node = graph.CreateNode();
		graph.SetSize(node, width, height);
		graph.SetLocation(node, x, y);
	}

	internal virtual zaldaNia.Algorithms.Node GetNode() {
		return node;
	}

	/// <summary>
	/// Orders the end points by x, and by y when x is equal; an already ordered segment is returned
	/// as the same instance. Example: (5,0)-(5,-3) has equal x and 0 &gt; -3, so (5,-3)-(5,0) is
	/// returned.
	/// </summary>
	internal static DirectedSegment Normalize(DirectedSegment source) {
		if (source.StartX() < source.EndX()) {
			return source;
		}
		if (source.StartX() > source.EndX()) {
			return new DirectedSegment(source.End(), source.Start());
		}
		if (source.StartY() <= source.EndY()) {
			return source;
		}
		return new DirectedSegment(source.End(), source.Start());
	}
}
