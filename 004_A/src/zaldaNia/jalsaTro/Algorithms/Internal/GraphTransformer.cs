/*
 * Applies one whole-layout geometric transform, mirroring, rotation, scaling or translation, to
 * node centers, edge ports and bend points, chosen by the Operation property and run as the core
 * step of a multi-stage layout. DoLayoutCore optionally runs a preprocessing layouter first, then
 * takes the graph's bounding box, whose center is the pivot for rotation and scaling and whose
 * midlines are the mirror axes. The static helpers work directly on a graph: best-fit rotation
 * picks an angle from the convex hull of centers and bends, while ScaleToRect and FitIntoRect
 * resize a layout toward a target rectangle and then move it there.
 */
using System;

namespace zaldaNia.jalsaTro.Algorithms.Internal
{
	public class GraphTransformer : MultiStageLayouter, ILayoutStage
	{
		private double rotationAngle;
		private bool scaleNodeSize;
		private double translateX;
		private double translateY;
		private bool bestFitRotationEnabled;
		private ILayouter preprocessingLayouter;
		/// <summary>
		/// Defaults: the operation is Scale with factors 1, which leaves positions unchanged, and
		/// the preferred best-fit ratio is 1.41 to 1.
		/// </summary>
		private TransformOperation operation = TransformOperation.Scale;
		private double scaleFactorX = 1d;
		private double scaleFactorY = 1d;
		private double preferredWidth = 1.41;
		private double preferredHeight = 1d;

		public GraphTransformer()
		{
			// These four stages of the base pipeline are turned off, and the core step is a
			// TransformCoreLayouter.
			OrientationLayouterEnabled = false;
			SelfLoopLayouterEnabled = false;
			ParallelEdgeLayouterEnabled = false;
			LabelLayouterEnabled = false;
			SetCoreLayouter(new TransformCoreLayouter());
		}

		public virtual ILayouter PreprocessingLayouter
		{
			get
			{
				return preprocessingLayouter;
			}
			set
			{
				preprocessingLayouter = value;
			}
		}

		public override bool OrientationLayouterEnabled
		{
			get
			{
				return base.OrientationLayouterEnabled;
			}
			set
			{
				base.OrientationLayouterEnabled = value;
			}
		}

		public virtual TransformOperation Operation
		{
			get
			{
				return operation;
			}
			set
			{
				operation = value;
				// Setting any operation other than Rotate turns best-fit rotation off, so enable
				// best fit after choosing Rotate, not before.
				if (value != TransformOperation.Rotate)
				{
					bestFitRotationEnabled = false;
				}
			}
		}

		public virtual double RotationAngle
		{
			get
			{
				return rotationAngle;
			}
			set
			{
				rotationAngle = value;
			}
		}

		public virtual bool BestFitRotationEnabled
		{
			get
			{
				return bestFitRotationEnabled;
			}
			set
			{
				bestFitRotationEnabled = value;
			}
		}

		public virtual void SetPreferredLayoutSize(double width, double height)
		{
			preferredWidth = width;
			preferredHeight = height;
		}

		public virtual bool ScaleNodeSize
		{
			get
			{
				return scaleNodeSize;
			}
			set
			{
				scaleNodeSize = value;
			}
		}

		/// <summary>
		/// Write-only shortcut that sets both axis factors to the same value; read them back
		/// through ScaleFactorX and ScaleFactorY.
		/// </summary>
		public virtual double ScaleFactor
		{
			set
			{
				scaleFactorX = scaleFactorY = value;
			}
		}

		public virtual void SetScaleFactors(double factorX, double factorY)
		{
			scaleFactorX = factorX;
			scaleFactorY = factorY;
		}

		public virtual double ScaleFactorY
		{
			get
			{
				return scaleFactorY;
			}
		}

		public virtual double ScaleFactorX
		{
			get
			{
				return scaleFactorX;
			}
		}

		public virtual double TranslateX
		{
			get
			{
				return translateX;
			}
			set
			{
				translateX = value;
			}
		}

		public virtual double TranslateY
		{
			get
			{
				return translateY;
			}
			set
			{
				translateY = value;
			}
		}

		public override bool CanLayoutCore(LayoutGraph graph)
		{
			return true;
		}

		public override void DoLayoutCore(LayoutGraph graph)
		{
			if (PreprocessingLayouter != null)
			{
				PreprocessingLayouter.DoLayout(graph);
			}
			// The box is taken after preprocessing, so the pivot and mirror axes follow the
			// preprocessed layout. A box with zero or negative width or height ends the call with
			// no change, whatever the operation.
			YRectangle box = graph.GetBoundingBox();
			if (box.Width <= 0 || box.Height <= 0)
			{
				return;
			}
			switch (operation)
			{
				case TransformOperation.MirrorXAxis:
				{
					for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
					{
						LayoutNode node = nc.Node;
						YPoint center = graph.GetCenter(node);
						// FlipY reflects about the box's horizontal midline; port offsets are
						// relative to the node center, so they are negated instead of reflected.
						graph.SetCenter(node, FlipY(center, box));
					}
					for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
					{
						LayoutEdge edge = ec.Edge;
						YPoint source = graph.GetSourcePointRel(edge);
						graph.SetSourcePointRel(edge, new YPoint(source.X, -source.Y));
						YPoint target = graph.GetTargetPointRel(edge);
						graph.SetTargetPointRel(edge, new YPoint(target.X, -target.Y));
						YList points = new YList();
						for (PointCursor pc = graph.GetPoints(edge).Cursor(); pc.Ok; pc.Next())
						{
							points.Add(FlipY(pc.Point, box));
						}
						graph.SetPoints(edge, new YPointPath((IObjectList)points));
					}
					return;
				}
				case TransformOperation.MirrorYAxis:
				{
					for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
					{
						LayoutNode node = nc.Node;
						YPoint center = graph.GetCenter(node);
						graph.SetCenter(node, FlipX(center, box));
					}
					YList points = new YList();
					for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
					{
						LayoutEdge edge = ec.Edge;
						YPoint source = graph.GetSourcePointRel(edge);
						graph.SetSourcePointRel(edge, new YPoint(-source.X, source.Y));
						YPoint target = graph.GetTargetPointRel(edge);
						graph.SetTargetPointRel(edge, new YPoint(-target.X, target.Y));
						points.Clear();
						for (PointCursor pc = graph.GetPoints(edge).Cursor(); pc.Ok; pc.Next())
						{
							points.Add(FlipX(pc.Point, box));
						}
						graph.SetPoints(edge, new YPointPath((IObjectList)points));
					}
					return;
				}
				case TransformOperation.Rotate:
				{
					if (!bestFitRotationEnabled)
					{
						Rotate(graph, rotationAngle, box);
						return;
					}
					RotateToBestFit(graph, preferredWidth, preferredHeight);
					return;
				}
				case TransformOperation.Scale:
				{
					// Translate, scale, translate back composes to scaling about the box center:
					// with center (50, 50) and factor 2, a node at (60, 50) goes to (10, 0), then
					// (20, 0), then (70, 50).
					AffineTransform transform = new AffineTransform();
					double centerX = box.X + box.Width / 2;
					double centerY = box.Y + box.Height / 2;
					Point2D point = new Point2D.DoublePoint();
					transform.Translate(centerX, centerY);
					transform.Scale(scaleFactorX, scaleFactorY);
					transform.Translate(-centerX, -centerY);
					for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
					{
						LayoutNode node = nc.Node;
						point.SetLocation(graph.GetCenterX(node), graph.GetCenterY(node));
						transform.Transform(point, point);
						// Only with ScaleNodeSize on do node sizes and the relative port offsets
						// of edges at this node grow with the factors; both ends are checked, so a
						// self-loop gets both its ports scaled.
						if (scaleNodeSize)
						{
							graph.SetSize(node, graph.GetWidth(node) * scaleFactorX, graph.GetHeight(node) * scaleFactorY);
							for (EdgeCursor ec = node.GetEdgeCursor(); ec.Ok; ec.Next())
							{
								LayoutEdge edge = ec.Edge;
								if (edge.Source == node)
								{
									YPoint source = graph.GetSourcePointRel(edge);
									graph.SetSourcePointRel(edge, new YPoint(source.XCoord * scaleFactorX, source.YCoord * scaleFactorY));
								}
								if (edge.Target == node)
								{
									YPoint target = graph.GetTargetPointRel(edge);
									graph.SetTargetPointRel(edge, new YPoint(target.XCoord * scaleFactorX, target.YCoord * scaleFactorY));
								}
							}
						}
						// Setting the center last puts the node at the transformed point after its
						// size has changed.
						graph.SetCenter(node, point.CoordX, point.CoordY);
					}
					YList points = new YList();
					// Bend points are absolute coordinates, so they get the same transform as node
					// centers.
					for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
					{
						LayoutEdge edge = ec.Edge;
						points.Clear();
						for (PointCursor pc = graph.GetPoints(edge).Cursor(); pc.Ok; pc.Next())
						{
							YPoint bend = pc.Point;
							point.SetLocation(bend.X, bend.Y);
							transform.Transform(point, point);
							points.Add(new YPoint(point.CoordX, point.CoordY));
						}
						graph.SetPoints(edge, new YPointPath((IObjectList)points));
					}
					return;
				}
				case TransformOperation.Translate:
					// Translation is handed to LayoutTool.MoveNodes with the configured offsets;
					// the bounding box plays no part here.
					LayoutTool.MoveNodes(graph, graph.GetNodeCursor(), TranslateX, TranslateY);
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Rotates node centers and bend points by angle degrees about the center of box with the
		/// same translate, transform, translate pattern as Scale; node sizes and relative port
		/// offsets are left as they are.
		/// </summary>
		private static void Rotate(LayoutGraph graph, double angle, YRectangle box)
		{
			AffineTransform transform = new AffineTransform();
			double centerX = box.X + box.Width / 2;
			double centerY = box.Y + box.Height / 2;
			Point2D point = new Point2D.DoublePoint();
			transform.Translate(centerX, centerY);
			transform.Rotate(GeometryUtil.ToRadians(angle));
			transform.Translate(-centerX, -centerY);
			for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				LayoutNode node = nc.Node;
				point.SetLocation(graph.GetCenterX(node), graph.GetCenterY(node));
				transform.Transform(point, point);
				graph.SetCenter(node, point.CoordX, point.CoordY);
			}
			YList points = new YList();
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				LayoutEdge edge = ec.Edge;
				points.Clear();
				for (PointCursor pc = graph.GetPoints(edge).Cursor(); pc.Ok; pc.Next())
				{
					YPoint bend = pc.Point;
					point.SetLocation(bend.X, bend.Y);
					transform.Transform(point, point);
					points.Add(new YPoint(point.CoordX, point.CoordY));
				}
				graph.SetPoints(edge, new YPointPath((IObjectList)points));
			}
		}

		/// <summary>
		/// Rotates about the current bounding box center and returns the chosen angle in degrees,
		/// which is 0 for a graph with fewer than two nodes.
		/// </summary>
		public static double RotateToBestFit(LayoutGraph graph, double width, double height)
		{
			double angle = FindBestFitRotationAngle(graph, width, height);
			Rotate(graph, angle, graph.GetBoundingBox());
			return angle;
		}

		/// <summary>
		/// Tries the 36 angles 0, 10, ..., 350 and keeps the first with the smallest mismatch,
		/// since the comparison is strict and ties keep the earlier angle.
		/// </summary>
		public static double FindBestFitRotationAngle(LayoutGraph graph, double width, double height)
		{
			if (graph.NodeCount > 1)
			{
				PointList hull = GetConvexHull(graph);
				double bestDifference = double.MaxValue;
				double bestAngle = 0d;
				for (double angle = 0d; angle < 360d; angle += 10d)
				{
					YDimension size = GetRotatedSize(hull, angle);
					// Cross-multiplied ratio test: the difference is zero when size.Width /
					// size.Height equals width / height, with no division by a possibly zero
					// height. For example, a 200 by 100 extent against the default 1.41 by 1 gives
					// |200 - 141| = 59.
					double difference = Math.Abs(size.Width * height - width * size.Height);
					if (difference < bestDifference)
					{
						bestDifference = difference;
						bestAngle = angle;
					}
				}
				return bestAngle;
			}
			return 0d;
		}

		/// <summary>
		/// Scales coordinates about the origin so the span between extreme node centers fills rect
		/// minus half-node insets, then moves the layout so its bounding box starts at rect's
		/// corner. Returns the x and y factors; an empty graph gives {0, 0} and changes nothing.
		/// </summary>
		public static double[] ScaleToRect(LayoutGraph graph, YRectangle rect)
		{
			double[] factors = new double[2];
			if (graph.NodeCount == 0)
			{
				return factors;
			}
			LayoutNode leftNode = null;
			LayoutNode rightNode = null;
			LayoutNode topNode = null;
			LayoutNode bottomNode = null;
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			// Left and top nodes are those with the smallest left and top edges, right and bottom
			// nodes those with the largest right and bottom edges; on ties the first node found
			// wins.
			for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				LayoutNode node = nc.Node;
				NodeLayout layout = graph.GetLayout(node);
				if (layout.X < minX)
				{
					minX = layout.X;
					leftNode = node;
				}
				if (layout.X + layout.Width > maxX)
				{
					maxX = layout.X + layout.Width;
					rightNode = node;
				}
				if (layout.Y < minY)
				{
					minY = layout.Y;
					topNode = node;
				}
				if (layout.Y + layout.Height > maxY)
				{
					maxY = layout.Y + layout.Height;
					bottomNode = node;
				}
			}
			YRectangle centers = new YRectangle(
				NumberUtil.Round(graph.GetCenterX(leftNode)),
				NumberUtil.Round(graph.GetCenterY(topNode)),
				NumberUtil.Round(graph.GetCenterX(rightNode) - graph.GetCenterX(leftNode)),
				NumberUtil.Round(graph.GetCenterY(bottomNode) - graph.GetCenterY(topNode)));
			double leftInset = graph.GetWidth(leftNode) / 2d;
			double rightInset = graph.GetWidth(rightNode) / 2d;
			double topInset = graph.GetHeight(topNode) / 2d;
			double bottomInset = graph.GetHeight(bottomNode) / 2d;
			YRectangle target = new YRectangle(
				NumberUtil.Round(rect.X + leftInset),
				NumberUtil.Round(rect.Y + rightInset),
				NumberUtil.Round(rect.Width - leftInset - rightInset),
				NumberUtil.Round(rect.Height - topInset - bottomInset));
			// If the center span is at most 1 on either axis, the graph is left unscaled and
			// unmoved and both factors are 1.
			if (centers.Width <= 1 || centers.Height <= 1)
			{
				factors[0] = 1d;
				factors[1] = 1d;
				return factors;
			}
			// Example: centers 100 apart and a target width of 200 give scaleX 2; the two factors
			// are independent, so the aspect ratio can change.
			double scaleX = (double)target.Width / (double)centers.Width;
			double scaleY = (double)target.Height / (double)centers.Height;
			factors[0] = scaleX;
			factors[1] = scaleY;
			for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				LayoutNode node = nc.Node;
				// Only centers and bends are multiplied; node sizes and port offsets stay as they
				// were.
				graph.SetCenter(node, graph.GetCenterX(node) * scaleX, graph.GetCenterY(node) * scaleY);
			}
			YList points = new YList();
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				LayoutEdge edge = ec.Edge;
				points.Clear();
				for (PointCursor pc = graph.GetPoints(edge).Cursor(); pc.Ok; pc.Next())
				{
					YPoint bend = pc.Point;
					points.Add(new YPoint(bend.XCoord * scaleX, bend.YCoord * scaleY));
				}
				graph.SetPoints(edge, new YPointPath((IObjectList)points));
			}
			// Scaling about the origin also shifts the layout, so the final box is moved back to
			// rect's top-left corner.
			YRectangle box = graph.GetBoundingBox();
			double dx = rect.X - box.X;
			double dy = rect.Y - box.Y;
			Translate(graph, dx, dy);
			return factors;
		}

		/// <summary>
		/// Shrinks, never enlarges, the layout so every node fits inside the rectangle (x, y,
		/// width, height), then moves it there if the rectangle does not already contain it.
		/// Returns with no change for an empty graph or if any single node is wider or taller than
		/// the rectangle.
		/// </summary>
		public static void FitIntoRect(LayoutGraph graph, double x, double y, double width, double height)
		{
			Rectangle2D.DoubleRect bounds = new Rectangle2D.DoubleRect(x, y, width, height);
			if (graph.Size == 0)
			{
				return;
			}
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				LayoutNode node = nc.Node;
				if (graph.GetWidth(node) > width || graph.GetHeight(node) > height)
				{
					return;
				}
				minX = Math.Min(minX, graph.GetCenterX(node));
				minY = Math.Min(minY, graph.GetCenterY(node));
				maxX = Math.Max(maxX, graph.GetCenterX(node));
				maxY = Math.Max(maxY, graph.GetCenterY(node));
			}
			// The pivot is the midpoint of the range of node centers, not of the bounding box.
			double centerX = minX + (maxX - minX) / 2d;
			double centerY = minY + (maxY - minY) / 2d;
			// From here width and height hold half sizes, the room each node has on either side of
			// the pivot.
			width /= 2d;
			height /= 2d;
			double factorX = 1d;
			double factorY = 1d;
			for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				LayoutNode node = nc.Node;
				double distanceX = Math.Abs(centerX - graph.GetCenterX(node));
				double distanceY = Math.Abs(centerY - graph.GetCenterY(node));
				double spaceX = width - graph.GetWidth(node) / 2d;
				double spaceY = height - graph.GetHeight(node) / 2d;
				// Each factor is the largest scale that keeps this node's far side within the half
				// size, capped at 1 by its start value. Example: half width 100 and a node of
				// width 20 at distance 150 give (100 - 10) / 150 = 0.6. A node on the pivot gives
				// infinity for positive space and so does not lower the factor.
				factorX = Math.Min(factorX, spaceX / distanceX);
				factorY = Math.Min(factorY, spaceY / distanceY);
			}
			if (factorX < 1d || factorY < 1d)
			{
				// The scaling runs through a fresh transformer's DoLayoutCore, which scales about
				// the bounding box center and keeps node sizes, so only distances shrink.
				GraphTransformer transformer = new GraphTransformer();
				transformer.Operation = TransformOperation.Scale;
				transformer.SetScaleFactors(factorX, factorY);
				transformer.ScaleNodeSize = false;
				transformer.DoLayoutCore(graph);
			}
			Rectangle2D box = LayoutTool.GetBoundingBox(graph, graph.GetNodeCursor(), graph.GetEdgeCursor());
			if (!bounds.Contains(box))
			{
				// The move aligns the top-left corner of the layout box with that of the
				// rectangle.
				LayoutTool.MoveNodes(graph, graph.GetNodeCursor(), bounds.X - box.X, bounds.Y - box.Y);
			}
		}

		/// <summary>
		/// Shifts node centers and bend points by (dx, dy); port offsets are relative to node
		/// centers and need no change.
		/// </summary>
		public static void Translate(LayoutGraph graph, double dx, double dy)
		{
			for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				LayoutNode node = nc.Node;
				graph.SetCenter(node, graph.GetCenterX(node) + dx, graph.GetCenterY(node) + dy);
			}
			YList points = new YList();
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				LayoutEdge edge = ec.Edge;
				points.Clear();
				for (PointCursor pc = graph.GetPoints(edge).Cursor(); pc.Ok; pc.Next())
				{
					YPoint bend = pc.Point;
					points.Add(new YPoint(bend.XCoord + dx, bend.YCoord + dy));
				}
				graph.SetPoints(edge, new YPointPath((IObjectList)points));
			}
		}

		/// <summary>
		/// Reflects about the box's horizontal midline: with box Y 0 and height 100, y 20 becomes
		/// 80.
		/// </summary>
		private static YPoint FlipY(YPoint point, YRectangle box)
		{
			return new YPoint(point.XCoord, 2 * box.Y + box.Height - point.YCoord);
		}

		private static YPoint FlipX(YPoint point, YRectangle box)
		{
			return new YPoint(2 * box.X + box.Width - point.XCoord, point.YCoord);
		}

		/// <summary>
		/// The hull is built from node centers and every bend point; node extents are not included.
		/// </summary>
		private static PointList GetConvexHull(LayoutGraph graph)
		{
			PointList points = new PointList();
			for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				NodeLayout layout = graph.GetLayout(nc.Node);
				points.Add(new YPoint(layout.X + layout.Width / 2d, layout.Y + layout.Height / 2d));
			}
			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				EdgeLayout layout = graph.GetLayout(ec.Edge);
				for (int i = 0; i < layout.PointCount(); i++)
				{
					points.Add(layout.GetPoint(i));
				}
			}
			return GeometryUtil.GetConvexHull(points);
		}

		/// <summary>
		/// Rotates each hull point about the origin and returns the width and height of their
		/// extent; the rotation center does not affect the size of that extent.
		/// </summary>
		private static YDimension GetRotatedSize(PointList hull, double angle)
		{
			angle = GeometryUtil.ToRadians(angle);
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;
			double cos = Math.Cos(angle);
			double sin = Math.Sin(angle);
			for (ICursor cursor = hull.Cursor(); cursor.Ok; cursor.Next())
			{
				YPoint point = (YPoint)cursor.Current;
				double rotatedX = point.X * cos - point.Y * sin;
				double rotatedY = point.X * sin + point.Y * cos;
				if (rotatedX < minX)
				{
					minX = rotatedX;
				}
				if (rotatedY < minY)
				{
					minY = rotatedY;
				}
				if (rotatedX > maxX)
				{
					maxX = rotatedX;
				}
				if (rotatedY > maxY)
				{
					maxY = rotatedY;
				}
			}
			return new YDimension(maxX - minX, maxY - minY);
		}

		/// <summary>
		/// Core step installed by the constructor: it runs AbstractLayouter's core step, then runs
		/// a LayoutRepairer if LayoutConsistency reports the graph as inconsistent.
		/// </summary>
		private sealed class TransformCoreLayouter : AbstractLayouter
		{
			public TransformCoreLayouter()
			{
			}

			public override bool CanLayout(LayoutGraph graph)
			{
				return base.CanLayoutCore(graph);
			}

			public override void DoLayout(LayoutGraph graph)
			{
				base.DoLayoutCore(graph);
				if (!LayoutConsistency.IsConsistent(graph))
				{
					new LayoutRepairer().DoLayout(graph);
				}
			}
		}
	}
}
