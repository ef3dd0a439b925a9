using YPoint = zaldaNia.Algorithms.Geometry.YPoint;
using YOrientedRectangle = zaldaNia.Algorithms.Geometry.YOrientedRectangle;
using YDimension = zaldaNia.Algorithms.Geometry.YDimension;
using YRectangle = zaldaNia.Algorithms.Geometry.YRectangle;
using YInsets = zaldaNia.Algorithms.Geometry.Insets;
using YList = zaldaNia.Algorithms.YList;
using EdgeList = zaldaNia.Algorithms.EdgeList;
using NodeList = zaldaNia.Algorithms.NodeList;
using IEdgeCursor = zaldaNia.Algorithms.IEdgeCursor;
using IEdgeMap = zaldaNia.Algorithms.IEdgeMap;
using INodeCursor = zaldaNia.Algorithms.INodeCursor;
using INodeMap = zaldaNia.Algorithms.INodeMap;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout
{
	using Path = zaldaNia.Algorithms.Geometry.YPointPath;
	using Edge = zaldaNia.Algorithms.Edge;
	using Node = zaldaNia.Algorithms.Node;
	/// <summary>
	/// This class provides a default PortConstraint configuration implementation.
	/// </summary>
	/// <para>
	/// Its main purpose is to assign port constraints to a graph that already has a layout,
	/// e.g. loaded from a file where the constraints could not be specified.
	/// </para>
	/// <para>
	/// For each edge of the graph that should be considered, this class allows to
	/// calculate the most probable <see cref="PortConstraint"/>s based on the coordinates of the
	/// specified graph.
	/// </para>
	public class PortConstraintConfigurator
	{
		/// <summary>
		/// Creates a new instance of PortConstraintConfigurator
		/// </summary>
		public PortConstraintConfigurator()
		{
		}

		/// <summary>
		/// Determines the port constraint of the edge according to the sketch.
		/// </summary>
		/// <param name="graph">graph which contains the data.</param>
		/// <param name="edge">edge of which the port constraints should be determined.</param>
		/// <param name="source">true if the source node is investigated.</param>
		/// <param name="strong">true if port constraints should be set to strong.</param>
		public virtual PortConstraint CreatePortConstraintFromSketch(LayoutGraph graph, Edge edge, bool source, bool strong)
		{
			Node node = source ? edge.Source : edge.Target;
			// The node box is widened by 2 on every side, so segments ending exactly on the border
			// still cross it.
			double xLeft = graph.GetX(node) - 2;
			double yTop = graph.GetY(node) - 2;
			double xRight = xLeft + graph.GetWidth(node) + 4;
			double yBottom = yTop + graph.GetHeight(node) + 4;
			Path path = graph.GetPath(edge);
			LineSegment segment;
			if (source)
			{
				segment = path.GetLineSegment(0);
			}
			else
			{
				// Length counts points, so Length-2 is the index of the last segment. The path
				// needs at least two points.
				segment = path.GetLineSegment(path.Length() - 2);
			}
			YPoint p1 = segment.FirstEndPoint;
			YPoint p2 = segment.SecondEndPoint;
			// The test order decides ties: West, North, South, then East. A segment crossing two
			// sides, such as near a corner, gets the first match.
			if (Geom.LinesIntersect(xLeft, yTop, xLeft, yBottom, p1.XValue, p1.YValue, p2.XValue, p2.YValue))
			{
				return PortConstraint.Create(PortSide.West, strong);
			}
			if (Geom.LinesIntersect(xLeft, yTop, xRight, yTop, p1.XValue, p1.YValue, p2.XValue, p2.YValue))
			{
				return PortConstraint.Create(PortSide.North, strong);
			}
			if (Geom.LinesIntersect(xRight, yBottom, xLeft, yBottom, p1.XValue, p1.YValue, p2.XValue, p2.YValue))
			{
				return PortConstraint.Create(PortSide.South, strong);
			}
			if (Geom.LinesIntersect(xRight, yBottom, xRight, yTop, p1.XValue, p1.YValue, p2.XValue, p2.YValue))
			{
				return PortConstraint.Create(PortSide.East, strong);
			}
			// If no side is crossed, for example when the segment lies wholly inside the widened
			// box, the result is Any with the requested strength.
			return PortConstraint.Create(PortSide.Any, strong);
		}

		/// <summary>
		/// Assigns edges of the graph the appropriate port constraints according to the sketch.
		/// </summary>
		/// <param name="graph">graph whose edges get the port constraints defined by the algorithm.</param>
		/// <param name="spcMap">maps edges to their source PortConstraint.</param>
		/// <param name="tpcMap">maps edges to their target PortConstraint.</param>
		public virtual void CreatePortConstraintsFromSketch(LayoutGraph graph, IEdgeMap spcMap, IEdgeMap tpcMap)
		{
			// This overload covers all edges and creates only weak constraints.
			CreatePortConstraintsFromSketch(graph, graph.GetEdgeCursor(), spcMap, false, tpcMap, false);
		}

		/// <summary>
		/// Assigns edges of the graph the appropriate port constraints according to the sketch.
		/// </summary>
		/// <param name="graph">graph whose edges get the port constraints defined by the algorithm.</param>
		/// <param name="edgeCursor">edges of the graph which to consider.</param>
		/// <param name="spcMap">maps edges to their source PortConstraint.</param>
		/// <param name="strongSP">true if the created source PortConstraints should be strong.</param>
		/// <param name="tpcMap">maps edges to their target PortConstraint.</param>
		/// <param name="strongTP">true if the created target PortConstraints should be strong.</param>
		public virtual void CreatePortConstraintsFromSketch(LayoutGraph graph, IEdgeCursor edgeCursor, IEdgeMap spcMap, bool strongSP, IEdgeMap tpcMap, bool strongTP)
		{
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				// Existing map entries are overwritten for every edge the cursor visits.
				spcMap.Set(edge, CreatePortConstraintFromSketch(graph, edge, true, strongSP));
				tpcMap.Set(edge, CreatePortConstraintFromSketch(graph, edge, false, strongTP));
				edgeCursor.Next();
			}
		}
	}
}
