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
using System;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms;
namespace zaldaNia.Layout
{
using Path = zaldaNia.Algorithms.Geometry.YPointPath;
using Edge = zaldaNia.Algorithms.Edge;
using Node = zaldaNia.Algorithms.Node;
using Graph = zaldaNia.Algorithms.Graph;
	/// <summary>
	/// The PortCalculator assigns source and target ports to the layout graph edges.
	/// </summary>
	/// <para>
	/// For every edge whose source or target has an intersection calculator, the port
	/// is moved to the intersection of the first or last edge segment with the node shape.
	/// If necessary, a bend is added so that the direction of that segment is preserved.
	/// </para>
	/// <para>
	/// Strong <see cref="PortConstraint"/>s will be respected. This means if the port is prescribed,
	/// this stage will honor that and will not alter the port information.
	/// </para>
	/// <para>
	/// The label parameters of the edges whose ports have been changed are refreshed,
	/// so that the labels keep their positions.
	/// </para>
	public class PortCalculator:LayoutStageBase
	{
		/// <summary>
		/// Creates a new instance of PortCalculator.
		/// </summary>
		/// <param name="coreLayout">The layout to invoke before the port calculation.</param>
		public PortCalculator(ILayoutAlgorithm coreLayout = null) : base(coreLayout)
		{
		}

		/// <summary>
		/// Runs the core layout first so ports are moved on its final geometry. Label boxes are
		/// captured while ports change and applied again only after all edges are done.
		/// </summary>
		public override void ApplyLayout(LayoutGraph graph)
		{
			ILayoutAlgorithm algo = CoreLayout;
			if (algo != null)
			{
				algo.ApplyLayout(graph);
			}
			CalculatePorts(graph);
			// Must follow CalculatePorts: it turns the boxes saved before any port moved into
			// parameters for the new paths, then clears the storage so the next call starts empty.
			FinishLabelLayouts(graph);
		}

		/// <summary>
		/// Assigns source and target ports to the graph edges.
		/// This method is able to overwrite prescribed ports.
		/// </summary>
		protected virtual void CalculatePorts(LayoutGraph graph)
		{
			// Segments shorter than this have no usable direction and are skipped. The same value
			// is the tolerance for the straight-line test below.
			const double MIN_LENGTH = 0.001;
			IDataProvider sourceCalcDp = graph.GetDataProvider(IntersectionCalculatorKeys.SourceIntersectionCalculatorDpKey);
			IDataProvider targetCalcDp = graph.GetDataProvider(IntersectionCalculatorKeys.TargetIntersectionCalculatorDpKey);

			IDataProvider sourcePortConstraintDp = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
			IDataProvider targetPortConstraintDp = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);

			IEdgeCursor ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				zaldaNia.Algorithms.Edge edge = ec.Edge;
				IEdgeLayout el = graph.GetEdgeLayout(edge);

				//adjust source point
				IIntersectionCalculator calc = null;

				// A strong constraint on this end leaves the port as it is. Without a calculator
				// provider, no source end is adjusted at all.
				if (sourceCalcDp != null && !IsStrongPortConstraint(sourcePortConstraintDp, edge))
				{
					calc = (IIntersectionCalculator)sourceCalcDp.Get(edge);
				}

				if (calc != null)
				{
					double tx, ty, dx, dy;
					Node node = edge.Source;
					YPoint nextPoint;
					// The direction comes from the first bend or, if the edge has no bends, from
					// the opposite port.
					if (el.PointCount() > 0)
					{
						nextPoint = el.GetPoint(0);
					}
					else
					{
						nextPoint = graph.GetTargetPointAbs(edge);
					}
					YPoint org = graph.GetSourcePointAbs(edge);
					tx = org.XValue;
					ty = org.YValue;
					// The vector points from the neighbouring point toward the current port, into
					// the node. For example, port (10,0) and next point (0,0) give (1,0) after
					// normalising.
					dx = tx - nextPoint.XValue;
					dy = ty - nextPoint.YValue;
					double length = Math.Sqrt(dx*dx + dy*dy);
					if (length > MIN_LENGTH)
					{
						dx /= length;
						dy /= length;
						YPoint nodeCenter = graph.GetCenter(node);
						//calculate intersection point
						YPoint ip = calc.CalculateIntersectionPoint(graph.GetNodeLayout(node), tx - nodeCenter.XValue, ty - nodeCenter.YValue, dx, dy);
						if (ip != null)
						{
							// If the intersection lies within Eps of the current port, nothing
							// changes, so labels are not touched for tiny moves.
							if (!EqualsEps(nodeCenter.XValue + ip.XValue, nodeCenter.YValue + ip.YValue, tx, ty))
							{
								// Because the direction has unit length, this cross product is the
								// distance of the intersection from the line through the old
								// segment. If it is off that line, the old port is kept as a new
								// bend so the segment keeps its direction.
								if (Math.Abs(dy * (nodeCenter.XValue + ip.XValue - nextPoint.XValue) - dx * (nodeCenter.YValue + ip.YValue - nextPoint.YValue)) > MIN_LENGTH)
								{
									// AddPoint appends at the end, so the loop shifts every bend
									// back one place and the old port lands at index 0.
									el.AddPoint(org.XValue, org.YValue);
									//shift points
									for (int i = el.PointCount() - 1; i > 0; --i)
									{
										YPoint pp = el.GetPoint(i - 1);
										el.SetPoint(i, pp.XValue, pp.YValue);
									}
									el.SetPoint(0, org.XValue, org.YValue);
								}
								// Labels are captured before the port moves, so the stored boxes
								// describe the old geometry. Only the first capture per edge
								// counts.
								UpdateEdgeLabels(graph, edge);
								graph.SetSourcePointRel(edge, ip);
							}
						}
					}
				}

				//adjust target point
				calc = null;

				if (targetCalcDp != null && !IsStrongPortConstraint(targetPortConstraintDp, edge))
				{
					calc = (IIntersectionCalculator)targetCalcDp.Get(edge);
				}

				if (calc != null)
				{
					double tx, ty, dx, dy;
					YPoint nextPoint;
					if (el.PointCount() > 0)
					{
						// For the target end, the neighbour is the last bend.
						nextPoint = el.GetPoint(el.PointCount() - 1);
					}
					else
					{
						nextPoint = graph.GetSourcePointAbs(edge);
					}
					YPoint org = graph.GetTargetPointAbs(edge);
					tx = org.XValue;
					ty = org.YValue;
					dx = tx - nextPoint.XValue;
					dy = ty - nextPoint.YValue;
					double length = Math.Sqrt(dx*dx + dy*dy);
					if (length > MIN_LENGTH)
					{
						dx /= length;
						dy /= length;
						Node node = edge.Target;
						YPoint nodeCenter = graph.GetCenter(node);
						//calculate intersection point
						YPoint ip = calc.CalculateIntersectionPoint(graph.GetNodeLayout(node), tx - nodeCenter.XValue, ty - nodeCenter.YValue, dx, dy);
						if (ip != null)
						{
							if (!EqualsEps(nodeCenter.XValue + ip.XValue, nodeCenter.YValue + ip.YValue, tx, ty))
							{
								// Appending already makes the old target port the last bend, so no
								// shift is needed here.
								if (Math.Abs(dy * (nodeCenter.XValue + ip.XValue - nextPoint.XValue) - dx * (nodeCenter.YValue + ip.YValue - nextPoint.YValue)) > MIN_LENGTH)
								{
									el.AddPoint(org.XValue, org.YValue);
								}
								UpdateEdgeLabels(graph, edge);
								graph.SetTargetPointRel(edge, ip);
							}
						}
					}
				}
				ec.Next();
			}
		}

		/// <summary>
		/// Tests if the argument points are equal within the small epsilon <see cref="Eps"/>.
		/// </summary>
		protected virtual bool EqualsEps(double x, double y, double x2, double y2)
		{
			return Math.Abs(x - x2) < this.Eps && Math.Abs(y - y2) < this.Eps;
		}

		/// <summary>
		/// Only a PortConstraint value with Strong set counts. Null or any other value type is
		/// treated as not strong.
		/// </summary>
		private static bool IsStrongPortConstraint(IDataProvider portConstraintDP, Edge edge)
		{
			return portConstraintDP != null && portConstraintDP.Get(edge) is PortConstraint && ((PortConstraint) portConstraintDP.Get(edge)).Strong;
		}

		/// <summary>
		/// Stores temporarily the calculated label boxes of the affected edges
		/// </summary>
		private ReferenceDictionary edgeParamStorage;
		/// <summary>
		/// Stores the affected edges
		/// </summary>
		private EdgeList parameterizedEdges;

		/// <summary>
		/// Tolerance is checked in each axis separately and strictly. With 0.2, an offset of (0.1,
		/// 0.15) counts as equal, but (0.2, 0) does not.
		/// </summary>
		protected double Eps = 0.2;

		/// <summary>
		/// Saves the current edge label boxes of the given edge.
		/// </summary>
		private void UpdateEdgeLabels(LayoutGraph graph, Edge edge)
		{
			IEdgeLabelLayout[] labels = graph.GetEdgeLabelLayout(edge);
			if (labels != null)
			{
				if (edgeParamStorage == null)
				{
					edgeParamStorage = new ReferenceDictionary();
					parameterizedEdges = new EdgeList();
				}

				// Each edge is recorded once, so its boxes reflect the geometry before its first
				// port change. The null entry only marks the edge as seen.
				if (edgeParamStorage.ContainsKey(edge))
				{
					return;
				}
				else
				{
					edgeParamStorage[edge] = null;
				}

				for (int i = 0; i < labels.Length; i++)
				{
					IEdgeLabelLayout label = labels[i];
					// The box is computed from the edge path as it is now, before the port is set.
					// A separate copy is stored.
					YOrientedRectangle bounds = label.LabelModel.GetLabelPlacement(label.OrientedBox.Size, graph.GetEdgeLayout(edge), graph.GetNodeLayout(edge.Source), graph.GetNodeLayout(edge.Target), label.ModelParameter);
					YOrientedRectangle copy = new YOrientedRectangle(bounds);
					// Edges and labels share one dictionary, each used as its own key.
					edgeParamStorage[label] = copy;
				}

				parameterizedEdges.Add(edge);
			}
		}

		/// <summary>
		/// Finally sets the stored parameters to the edge label layouts.
		/// </summary>
		private void FinishLabelLayouts(LayoutGraph graph)
		{
			if (edgeParamStorage != null)
			{
				IEdgeCursor ec = parameterizedEdges.Edges();
				while (ec.Ok)
				{
					Edge edge = ec.Edge;
					IEdgeLabelLayout[] labels = graph.GetEdgeLabelLayout(edge);
					if (labels != null)
					{
						for (int i = 0; i < labels.Length; i++)
						{
							IEdgeLabelLayout label = labels[i];
							// The saved boxes are turned back into model parameters for the new
							// path, so the labels keep their place.
							YOrientedRectangle bounds = (YOrientedRectangle) edgeParamStorage[label];
							label.ModelParameter = label.LabelModel.CreateModelParameter(bounds, graph.GetEdgeLayout(edge), graph.GetNodeLayout(edge.Source), graph.GetNodeLayout(edge.Target));
						}
					}
					ec.Next();
				}
			}

			// Reset so stored labels and edges do not carry over into the next run.
			edgeParamStorage = null;
			parameterizedEdges = null;
		}
	}
}
