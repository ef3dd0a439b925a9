using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Transformer {

	/// <summary>
	/// An algorithm that performs geometric manipulations on a graph, such as mirroring, rotation and scaling.
	/// </summary>
	public class GraphTransformer : MultiStageLayout, ILayoutAlgorithm, ILayoutStage {
		/// <summary>
		/// Calculates the best fit rotation angle of the graph that results in a bounding box with similar horizontal and vertical dimension as the bounding box of the given width and height.
		/// </summary>
		/// <param name="graph">the graph.</param>
		/// <param name="width">a width.</param>
		/// <param name="height">a height.</param>
		/// <returns>the result.</returns>
		public static double ApplyBestFitRotationAngle(LayoutGraph graph, double width, double height)
		{
			// Rotates about the centre of the bounding box taken before rotation, so the drawing
			// turns in place instead of about the origin.
			double bestRotationAngle = FindBestFitRotationAngle(graph, width, height);
			Rotate(graph, bestRotationAngle, graph.GetBoundingBoxInternal());
			return bestRotationAngle;
		}

		/// <summary>
		/// Calculates the best fit rotation angle of the graph that results in a bounding box with similar horizontal and vertical dimension as the bounding box of the given width and height.
		/// </summary>
		/// <param name="graph">the graph.</param>
		/// <param name="width">a width.</param>
		/// <param name="height">a height.</param>
		/// <returns>the result.</returns>
		public static double FindBestFitRotationAngle(LayoutGraph graph, double width, double height)
		{
			// With zero or one node every angle gives the same proportions, so no search is made
			// and 0 is returned.
			if(graph.NodeCount > 1) {
				// Only the convex hull of node centres and edge points is kept; the extreme
				// coordinates at any angle always lie on the hull, so the smaller point set gives
				// the same boxes.
				YList points = GetPoints(graph);
				//Calculate the angle that minimizes the difference between the ratios of the bounding boxes : width / height
				double bestFitRatio =  double.MaxValue;
				double bestFitRotationAngle = 0;
				// Tries 36 angles in steps of 10 degrees, from 0 to 350, so the result is always a
				// multiple of 10.
				for(double i = 0; i < 360; i += 10)
				{
					YDimension dim = GetBoundingBox(points, i);
					// Cross-multiplying compares dim.Width/dim.Height with width/height without
					// dividing, so a zero height cannot divide by zero. For example a 200 by 100
					// box against a wanted 1.41 by 1 gives |200*1 - 1.41*100| = 59.
					double d = Math.Abs(dim.Width * height - width * dim.Height);
					// The strict comparison keeps the first, smallest angle when several angles
					// tie.
					if(d < bestFitRatio)
					{
						bestFitRatio = d;
						bestFitRotationAngle = i;
					}
				}
				return bestFitRotationAngle;
			}
			return 0.0;
		}

		/// <summary>
		/// Sets the maximal bounds of the graph layout.
		/// </summary>
		/// <param name="graph">the graph.</param>
		/// <param name="x">the new x value in layout ordinates the layout should not exceed.</param>
		/// <param name="y">the new y value in layout ordinates the layout should not exceed.</param>
		/// <param name="width">the new maximal width in layout ordinates.</param>
		/// <param name="height">the new maximal height in layout ordinates.</param>
		public static void SetMaximalBounds(LayoutGraph graph, double x, double y, double width, double height)
		{
			Rectangle2D newGraphBox = new Rectangle2D(x, y, width, height);
			// An empty graph is left untouched.
			if(graph.N == 0) {
				return;
			}
			double left = double.MaxValue;
			double top = double.MaxValue;
			double right = double.MinValue;
			double bottom = double.MinValue;
			double xCenter;
			double yCenter;
			double ratio;
			double ratioY;
			double minDX;
			double minDY;
			double dx;
			double dy;

			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok) {
				Node v = nc.Node;
				// If any node alone is wider or taller than the box, the method returns without
				// scaling or moving anything; the negated comparison also returns when a height is
				// NaN.
				if (graph.GetWidth(v) > width || !(graph.GetHeight(v) <= height)) {
					return;
				}
				left = Math.Min(left, graph.GetCenterX(v));
				top = Math.Min(top, graph.GetCenterY(v));
				right = Math.Max(right, graph.GetCenterX(v));
				bottom = Math.Max(bottom, graph.GetCenterY(v));
				nc.Next();
			}

			// The centre is taken from node centres only; node sizes and edge points are left out
			// here.
			xCenter = left + (right - left)/2;
			yCenter = top + (bottom - top)/2;

			// From here on width and height hold the half extents of the box, measured from the
			// centre.
			width *= 0.5;
			height *= 0.5;

			ratio = 1;
			ratioY = 1;
			// Starting at 1 means the factors never grow above 1, so the layout is only ever
			// shrunk, never enlarged.
			minDX = 1;
			minDY = 1;
			nc = graph.GetNodeCursor();
			while (nc.Ok) {
				Node v = nc.Node;
				dx = Math.Abs(xCenter - graph.GetCenterX(v));
				dy = Math.Abs(yCenter - graph.GetCenterY(v));
				// A node sitting exactly on the centre line gives dx = 0 and a positive infinite
				// ratio, which Min then ignores. For example a half width of 100, a node width of
				// 20 and dx = 180 give (100 - 10)/180 = 0.5.
				ratio = (width - graph.GetWidth(v)/2)/dx;
				ratioY = (height - graph.GetHeight(v)/2)/dy;
				minDX = Math.Min(minDX, ratio);
				minDY = Math.Min(minDY, ratioY);
				nc.Next();
			}

			if (minDX < 1 || minDY < 1) {
				// Node sizes stay fixed, so only the distances between nodes shrink.
				// ApplyLayoutCore is called directly, which skips the prepended stages, and it
				// runs any core layout set on this new instance, which here is none.
				new GraphTransformer {Operation = OperationType.Scale, scaleFactorX = minDX, scaleFactorY = minDY, ScaleNodeSize = false}.ApplyLayoutCore(graph);
			}

			// This box includes edges, so bends that stick out of the box can still trigger the
			// move.
			Rectangle2D resultBox = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor(), graph.GetEdgeCursor());
			// The layout is centred in the box only when it does not already fit; a layout that
			// fits keeps its position.
			if (!newGraphBox.Contains(resultBox)) {
				// the layout has to be moved
				LayoutGraphUtilities.MoveSubgraph(graph, graph.GetNodeCursor(), newGraphBox.CenterX - resultBox.CenterX, 
																				 newGraphBox.CenterY - resultBox.CenterY);
			}
		}

		/// <summary>
		/// Translates all nodes by the given horizontal and vertical offset.
		/// </summary>
		/// <param name="graph">the graph.</param>
		/// <param name="dx">the x-offset.</param>
		/// <param name="dy">the y-offset.</param>
		public static void Translate(LayoutGraph graph, double dx, double dy) 
		{
			INodeCursor nodes = graph.GetNodeCursor();
			
			while(nodes.Ok){
				Node node = nodes.Node;
				
				graph.SetCenter(node, graph.GetCenterX(node) + dx, graph.GetCenterY(node) + dy);
				nodes.Next();
			}

			// translate edges
			PointList path = new PointList();
			IEdgeCursor edges = graph.GetEdgeCursor();
			
			while( edges.Ok ){
				Edge e = edges.Edge;
				
				path.Clear();
				
				IPointCursor epc = graph.GetPoints(e).Points();
				while(epc.Ok) {
					YPoint p = epc.Point;
					path.Add(new YPoint(p.X + dx, p.Y + dy));
					epc.Next();
				}
				// Edge points are rebuilt into a new path, not changed in place, because the point
				// cursor reads the edge's current path.
				graph.SetPoints(e, new YPointPath(path));
				edges.Next();
			}
		}

		/// <summary>
		/// rotates all nodes and edges of the given graph, by the specified angle.
		/// </summary>
		/// <param name="graph">the graph.</param>
		/// <param name="angle">the angle.</param>
		/// <param name="boundingBox">The graphs' bounding box (see <see cref="LayoutGraph.GetBoundingBoxInternal"/>).</param>
		private static void Rotate(LayoutGraph graph, double angle, Rectangle2D boundingBox) {
			
			AffineTransform affineTransform = new AffineTransform();

			// The pivot is the bounding box centre.
			double x = boundingBox.left + boundingBox.width / 2;
			double y = boundingBox.top + boundingBox.height / 2;

			Point2D point = new Point2D();

			// The transform runs in reverse order of the calls: first translate by (-x, -y), then
			// rotate, then translate back.
			affineTransform.Translate(x, y);
			affineTransform.Rotate(Geom.ToRadians(angle));
			affineTransform.Translate(-x, -y);

			// traverse nodes
			INodeCursor cursorV = graph.GetNodeCursor();
			while (cursorV.Ok) {
				Node v = cursorV.Node;

				point.SetLocation(graph.GetCenterX(v), graph.GetCenterY(v));
				affineTransform.Transform(point, point);

				graph.SetCenter(v, point.X, point.Y);
				cursorV.Next();
			}

			// traverse edges
			PointList path = new PointList();
			IEdgeCursor cursorE = graph.GetEdgeCursor();
			while (cursorE.Ok) {
				Edge e = cursorE.Edge;
				
				path.Clear();
				
				IPointCursor bends = graph.GetPoints(e).Points();
				while (bends.Ok) {
					YPoint bend = bends.Point;
					point.SetLocation(bend.X, bend.Y);
					affineTransform.Transform(point, point);
					path.Add(new YPoint(point.X, point.Y));
					
					bends.Next();
				}
				graph.SetPoints(e, new YPointPath(path));
				cursorE.Next();
			}
		}

		/// <summary>
		/// The value 3 is the default operation, cast to OperationType by the Operation getter.
		/// </summary>
		private double rotationAngle = 0.0;
		private bool scaleNodeSize = false;
		private int operation = 3;
		private double scaleFactorX = 1.0;
		private double scaleFactorY = 1.0;
		private double translateX = 0.0;
		private double translateY = 0.0;
		/// <summary>
		/// By default the wanted aspect is about 1.41 to 1, wider than tall.
		/// </summary>
		private double preferredWidth = 1.41;
		private double preferredHeight = 1;
		private bool bestFitRotationEnabled = false;
		private ILayoutAlgorithm coreLayout = null;
		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public GraphTransformer() {
			// The stages inherited from the base class are switched off so that they do not alter
			// the geometry this transformer is meant to change.
			ComponentLayoutEnabled = false;
			SelfLoopRouterEnabled = false;
			ParallelEdgeRouterEnabled = false;
			HideGroupsStageEnabled = false;

			// prepend a stage that can perform recursive grouping layout
			PrependStage(new GroupingStage());
		}

		/// <summary>
		/// Gets or sets the layout algorithms this class will use as core layout
		/// of the graph.
		/// </summary>
		public virtual ILayoutAlgorithm CoreLayout {
			get { return coreLayout; }
			set { coreLayout = value; }
		}

		/// <summary>
		/// Specifies the operation this algorithm will perform on the given graph.
		/// </summary>
		public virtual OperationType Operation {
			get { return (OperationType) operation; }
			set {
				// This range check depends on FlipX and Translate being the lowest and highest
				// OperationType values.
				if (value < OperationType.FlipX || value > OperationType.Translate) {
					throw new ArgumentException();
				}
				operation = (int) value;
			}
		}

		/// <summary>
		/// Gets or sets the rotation angle.
		/// </summary>
		public virtual double RotationAngle {
			get { return rotationAngle; }
			set { rotationAngle = value; }
		}

		/// <summary>
		/// Gets or sets the best fit rotation enabled.
		/// </summary>
		public virtual bool BestFitRotationEnabled {
			get { return bestFitRotationEnabled; }
			set { bestFitRotationEnabled = value; }
		}

		/// <summary>
		/// Sets the horizontal and vertical size, in ordinates, that should be used for the minimum
		/// aspect ratio calculation of the layout.
		/// </summary>
		public virtual void PreferredLayoutSize(double width, double height) {
			// Zero is accepted. With both values zero the best-fit difference is always 0, so
			// angle 0 is kept.
			if (width < 0.0 || height < 0.0) {
				throw new ArgumentException();
			}
			preferredWidth = width;
			preferredHeight = height;
		}

		/// <summary>
		/// Gets or sets the vertical size, in ordinates, that should be used for the minimum
		/// aspect ratio calculation of the layout.
		/// </summary>
		public virtual double PreferredHeight {
			get { return preferredHeight; }
			set {
				if (value < 0.0) {
					throw new ArgumentException("Preferred height should be non-negative: " + value);
				}
				preferredHeight = value;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal size, in ordinates, that should be used for the minimum
		/// aspect ratio calculation of the layout.
		/// </summary>
		public virtual double PreferredWidth {
			get { return preferredWidth; }
			set {
				if (value < 0.0) {
					throw new ArgumentException();
				}
				preferredWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets flag that enables scaling of node size.
		/// </summary>
		public virtual bool ScaleNodeSize {
			get { return scaleNodeSize; }
			set { scaleNodeSize = value; }
		}

		/// <summary>
		/// Sets the isotropic scaling factor.
		/// </summary>
		public virtual double ScaleFactor {
			set {
				if (value <= 0.0) {
					throw new ArgumentException();
				}
				scaleFactorY = scaleFactorX = value;
			}
		}

		/// <summary>
		/// Sets the new scaling factors that should be used during scaling.
		/// </summary>
		public virtual void SetScaleFactors(double xFactor, double yFactor) {
			if (xFactor <= 0.0 || yFactor <= 0.0) {
				throw new ArgumentException();
			}
			scaleFactorY = yFactor;
			scaleFactorX = xFactor;
		}

		/// <summary>
		/// Gets or sets the vertical scaling factor.
		/// </summary>
		public virtual double ScaleFactorY {
			get {
				return scaleFactorY;
			}
			set {
				if (value <= 0.0) {
					throw new ArgumentException("Scaling factor should be greater than zero: " + value);
				}
				scaleFactorY = value;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal scaling factor.
		/// </summary>
		public virtual double ScaleFactorX {
			get { return scaleFactorX; }
			set {
				if (value <= 0.0) {
					throw new ArgumentException();
				}
				scaleFactorX = value;
			}
		}

		/// <summary>
		/// Gets or sets horizontal translation offset.
		/// </summary>
		public virtual double TranslateX {
			get { return translateX; }
			set { translateX = value; }
		}

		/// <summary>
		/// Gets or sets vertical translation offset.
		/// </summary>
		public virtual double TranslateY {
			get { return translateY; }
			set { translateY = value; }
		}

		/// <summary>
		/// The core layout runs first, so the transformation applies to its result.
		/// </summary>
		public override void ApplyLayoutCore(LayoutGraph graph) {
			// call core layout algorithm first...
			if (CoreLayout != null) {
				CoreLayout.ApplyLayout(graph);
			}
		
			Rectangle2D boundingBox = graph.GetBoundingBoxInternal();
			// When the box has zero width or height, every operation, including translation, is
			// skipped, for example for a single point or for nodes that all lie on one line.
			if (boundingBox.width > 0 && boundingBox.height > 0) { 
				switch (operation) {
					// FlipX mirrors across the horizontal centre line, so y changes; the ports
					// relative to each node have their Y sign flipped to match.
					case (int) OperationType.FlipX:
						INodeCursor nc = graph.GetNodeCursor();
						while(nc.Ok){
							Node node = nc.Node;
							YPoint oldCenter = graph.GetCenter(node);
							graph.SetCenter(node, MirrorPointVertically(oldCenter, boundingBox));
							nc.Next();
						}
			
						IEdgeCursor ec = graph.GetEdgeCursor();
						while(ec.Ok){
							Edge edge = ec.Edge;

							YPoint p;

							p = graph.GetSourcePointRel(edge);
							graph.SetSourcePointRel(edge, new YPoint(p.X, -p.Y));
							p = graph.GetTargetPointRel(edge);
							graph.SetTargetPointRel(edge, new YPoint(p.X, -p.Y));

							PointList path = new PointList();
							IPointCursor pc = graph.GetPoints(edge).Points();
							while(pc.Ok){
								path.Add(MirrorPointVertically(pc.Point, boundingBox));
								pc.Next();
							}
							graph.SetPoints(edge, new YPointPath(path));
							ec.Next();
						}
						break;
		
					case (int) OperationType.FlipY: {
						nc = graph.GetNodeCursor();
						while(nc.Ok){
							Node node = nc.Node;
							YPoint oldCenter = graph.GetCenter(node);
							graph.SetCenter(node, MirrorPointHorizontally(oldCenter, boundingBox));
							nc.Next();
						}
			
						PointList path = new PointList();
						ec = graph.GetEdgeCursor();
						while(ec.Ok) {
							Edge edge = ec.Edge;
							YPoint p;
							p = graph.GetSourcePointRel(edge);
							graph.SetSourcePointRel(edge, new YPoint(-p.X, p.Y));
							p = graph.GetTargetPointRel(edge);
							graph.SetTargetPointRel(edge, new YPoint(-p.X, p.Y));
				
							//Mirror the bends
							path.Clear();
				
							IPointCursor pc = graph.GetPoints(edge).Points();
							while(pc.Ok) {
								path.Add(MirrorPointHorizontally(pc.Point, boundingBox));
								pc.Next();
							}
							graph.SetPoints(edge, new YPointPath(path));
							ec.Next();
						}
						break;
					}
			
					case (int) OperationType.Rotate: 
						if (bestFitRotationEnabled) {
							// The best-fit rotation computes its own bounding box instead of using
							// this one, and the result replaces RotationAngle.
							ApplyBestFitRotationAngle(graph, preferredWidth, preferredHeight);
						} else {
							Rotate(graph, rotationAngle, boundingBox);
						}
						break;
			
					// Node centres and bends scale about the box centre. Relative ports are
					// changed only when node sizes also scale, so they stay at the same relative
					// place on the node.
					case (int) OperationType.Scale: {
						AffineTransform affineTransform = new AffineTransform();

						double x = boundingBox.left + boundingBox.width/2;
						double y = boundingBox.top + boundingBox.height/2;

						Point2D point = new Point2D();

						// apply affine transformation

						affineTransform.Translate(x, y);
						affineTransform.Scale(scaleFactorX, scaleFactorY);
						affineTransform.Translate(-x, -y);

						// apply for each edge and node
						INodeCursor cursorV = graph.GetNodeCursor();
						while (cursorV.Ok) {
							Node v = cursorV.Node;
							point.SetLocation(graph.GetCenterX(v), graph.GetCenterY(v));
							affineTransform.Transform(point, point);

							if (scaleNodeSize) {
								graph.SetSize(v, graph.GetWidth(v) * scaleFactorX, graph.GetHeight(v) * scaleFactorY);
				
								// change the port points of connected edges
								IEdgeCursor cnodeEdges = v.GetEdgeCursor();
								while (cnodeEdges.Ok) {
									Edge connectedEdge = cnodeEdges.Edge;
					
									// A self-loop satisfies both tests, so both of its ends are
									// scaled.
									if (connectedEdge.Source == v) {
										YPoint portRel = graph.GetSourcePointRel(connectedEdge);
										graph.SetSourcePointRel(connectedEdge, new YPoint(portRel.X * scaleFactorX, portRel.Y * scaleFactorY));
									}
									if (connectedEdge.Target == v) {
										YPoint portRel = graph.GetTargetPointRel(connectedEdge);
										graph.SetTargetPointRel(connectedEdge, new YPoint(portRel.X * scaleFactorX, portRel.Y * scaleFactorY));
									}
				
									cnodeEdges.Next();
								}
							}

							graph.SetCenter(v, point.X, point.Y);
							cursorV.Next();
						}

						PointList path = new PointList();
						
						// apply for each edge
						IEdgeCursor cursorE = graph.GetEdgeCursor();
						while (cursorE.Ok) {
							Edge e = cursorE.Edge;
				
							path.Clear();
				
							IPointCursor bends = graph.GetPoints(e).Points();
							while (bends.Ok) {
								YPoint bend = bends.Point;
								point.SetLocation(bend.X, bend.Y);
								affineTransform.Transform(point, point);

								path.Add(new YPoint(point.X, point.Y));
				
								bends.Next();
							}
				
							graph.SetPoints(e, new YPointPath(path));
							cursorE.Next();
						}

						break;
					}
			
					case (int) OperationType.Translate:
						// Unlike Translate, this uses the utility that moves the subgraph of all
						// nodes.
						LayoutGraphUtilities.MoveSubgraph(graph, graph.GetNodeCursor(), TranslateX, TranslateY);
						break;
				}
			}
		}

		private static YPoint MirrorPointVertically(YPoint point, Rectangle2D bounds) {
			// Reflects y about top + height/2. For example with top 0 and height 100, y = 30
			// becomes 70.
			return new YPoint(point.X, 2*bounds.top + bounds.height - point.Y);
		}

		private static YPoint MirrorPointHorizontally(YPoint point, Rectangle2D bounds) {
			// Reflects x about left + width/2.
			return new YPoint(2*bounds.left + bounds.width - point.X, point.Y);
		}

		private static YList GetPoints(LayoutGraph layoutGraph) {
			YList list = new YList();
			
			INodeCursor nc = layoutGraph.GetNodeCursor();
			while (nc.Ok) {
				INodeLayout nodeLayout = layoutGraph.GetLayout(nc.Node);
				// Node centres are computed from the node's corner position plus half of its size.
				list.Add(new YPoint(nodeLayout.X + nodeLayout.Width / 2, nodeLayout.Y + nodeLayout.Height / 2));
				nc.Next();
			}
			IEdgeCursor ec = layoutGraph.GetEdgeCursor();
			while (ec.Ok) {
				IEdgeLayout edge = layoutGraph.GetLayout(ec.Edge);
				for (int i = 0; i < edge.PointCount(); i++) {
					list.Add(edge.GetPoint(i));
				}
				ec.Next();
			}
			return Geom.CalcConvexHull(list);
		}

		private static YDimension GetBoundingBox(YList points, double angle) {
			angle = Geom.ToRadians(angle);

			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;
			double cos = Math.Cos(angle);
			double sin = Math.Sin(angle);

			ICursor pc = points.Cursor();

			while (pc.Ok) {
				YPoint point = (YPoint)pc.Current;
				// Standard rotation about the origin; translation does not affect width or height,
				// so no pivot is needed.
				double tx = point.X*cos - point.Y*sin;
				double ty = point.X*sin + point.Y*cos;
				if (tx < minX) {
					minX = tx;
				}
				if (ty < minY) {
					minY = ty;
				}
				if (tx > maxX) {
					maxX = tx;
				}
				if (ty > maxY) {
					maxY = ty;
				}
				pc.Next();
			}
			return new YDimension(maxX-minX,maxY-minY);
		}

		/// <summary>
		/// Specialized layout stage that performs recursive group layout.
		/// </summary>
		private sealed class GroupingStage : LayoutStageBase {
			public GroupingStage() : base(null) {
			}

			/// <summary>
			/// Runs the base stage core with no inner algorithm, then handles grouped graphs
			/// recursively only when the graph has groups.
			/// </summary>
			public override void ApplyLayout(LayoutGraph layoutGraph) {
				base.ApplyLayoutCore(layoutGraph);
				if (!GroupingSupport.IsFlat(layoutGraph)) {
					new RecursiveGroupLayout(null).ApplyLayout(layoutGraph);
				}
			}
		}
	}
}
