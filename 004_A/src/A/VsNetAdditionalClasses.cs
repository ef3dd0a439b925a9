/*
 * Provides two stages that rework an already placed graph. GraphTransformer first runs an optional
 * core layout, reads the graph bounds, and then, according to the selected operation, mirrors,
 * rotates, scales or shifts node centers, ports and bend points. Its static helpers rotate to a
 * best-fit angle, scale into a rectangle, shrink to fit, or translate. FishEyeTransformer keeps an
 * ordered list of point transforms and pushes node centers through them, using a piecewise
 * distance mapping around a center. The contracts region declares letter-named interfaces and
 * small enums.
 */
using System;
namespace A
{
	#region GraphTransformer
	////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Layout stage that mirrors, rotates, scales or translates the whole layout of a graph.
	/// </summary>
	public class GraphTransformer : KG, JCU
	{
		private double rotationAngle;
		private bool scaleNodeSize;
		private double translateX;
		private double translateY;
		/// <summary>
		/// Read only by the rotation case of CA. The Operation setter clears it for any other
		/// operation, but setting BestFitRotationEnabled afterwards is not checked against the
		/// current operation.
		/// </summary>
		private bool bestFitRotation;
		private EM coreLayout;
		/// <summary>
		/// Kept as an int so the switch in CA can mix the literal cases 0, 1 and 4 with the VGO.O
		/// and VGO.Q cases. It starts at the scale case.
		/// </summary>
		private int operation = (int)VGO.Q;
		/// <summary>
		/// Both scale factors start at 1; ScaleFactor, SetScaleFactors and ResizeToRect are the
		/// only writers.
		/// </summary>
		private double scaleX = 1d;
		private double scaleY = 1d;
		/// <summary>
		/// Used only by best-fit rotation, which compares them by cross-multiplication, so only
		/// their ratio matters: 1.41 by 1 behaves like 141 by 100.
		/// </summary>
		private double preferredWidth = 1.41;
		private double preferredHeight = 1d;

		/// <summary>
		/// Creates a new instance of <see cref="GraphTransformer"/>.
		/// </summary>
		public GraphTransformer()
		{
			// Clears the four inherited flags and hands a new SubgraphStage to YA before any
			// property is set.
			WA = false;
			LA = false;
			UK = false;
			TK = false;
			YA(new SubgraphStage());
		}

		///<summary>
		/// Gets or sets the layout that is run before the transformation is applied.
		///</summary>
		public virtual EM CoreLayout
		{
			get { return coreLayout; }
			set { coreLayout = value; }
		}

		/// <summary>
		/// Overrides only to forward both accessors to the base property unchanged.
		/// </summary>
		public override bool WA
		{
			get { return base.WA; }
			set { base.WA = value; }
		}

		///<summary>
		/// Gets or sets the transformation that is applied to the graph.
		///</summary>
		///<remarks>Choosing any operation other than rotation disables the best fit rotation.</remarks>
		public virtual VGO Operation
		{
			get { return (VGO)operation; }
			// Any value other than VGO.O turns best-fit rotation off, so choosing rotation again
			// later needs BestFitRotationEnabled set anew.
			set {
				operation = (int)value;
				if (value != VGO.O) {
					bestFitRotation = false;
				}
			}
		}

		///<summary>
		/// Gets or sets the rotation angle in degree.
		///</summary>
		public virtual double RotationAngle
		{
			get { return rotationAngle; }
			set { rotationAngle = value; }
		}

		///<summary>
		/// Gets or sets whether the rotation angle is chosen such that the layout fits the preferred layout size best.
		///</summary>
		public virtual bool BestFitRotationEnabled
		{
			get { return bestFitRotation; }
			set { bestFitRotation = value; }
		}

		///<summary>
		/// Sets the preferred layout size that is used for the best fit rotation.
		///</summary>
		public virtual void SetPreferredLayoutSize(double width, double height)
		{
			preferredWidth = width;
			preferredHeight = height;
		}

		///<summary>
		/// Gets or sets whether the sizes of the nodes are scaled, too.
		///</summary>
		public virtual bool ScaleNodeSize
		{
			get { return scaleNodeSize; }
			set { scaleNodeSize = value; }
		}

		///<summary>
		/// Sets the same scale factor for both axes.
		///</summary>
		public virtual double ScaleFactor
		{
			// Write-only. It overwrites both axes at once; read the values back through
			// ScaleFactorX and ScaleFactorY.
			set { scaleX = scaleY = value; }
		}

		///<summary>
		/// Sets the scale factors for the horizontal and the vertical axis.
		///</summary>
		public virtual void SetScaleFactors(double x, double y)
		{
			scaleX = x;
			scaleY = y;
		}

		public virtual double ScaleFactorY
		{
			get { return scaleY; }
		}

		public virtual double ScaleFactorX
		{
			get { return scaleX; }
		}

		/// <summary>
		/// TranslateX and TranslateY are read only by case 4 of CA; every other operation ignores
		/// them.
		/// </summary>
		public virtual double TranslateX
		{
			get { return translateX; }
			set { translateX = value; }
		}

		public virtual double TranslateY
		{
			get { return translateY; }
			set { translateY = value; }
		}

		/// <summary>
		/// Accepts every graph without inspecting it.
		/// </summary>
		public override bool DA(NCU graph)
		{
			return true;
		}

		public override void CA(NCU graph)
		{
			// The core layout runs first so the transformation acts on its result; a null
			// CoreLayout skips it.
			if (CoreLayout != null) {
				CoreLayout.WK(graph);
			}
			// Bounds are read after the core layout has run. If either extent is zero or negative,
			// nothing is transformed, even though the core layout already changed the graph.
			ZR bounds = graph.FO();
			if (bounds.Q <= 0 || bounds.O <= 0) {
				return;
			}
			switch (operation) {
				// Node centers are reflected through the box, while port offsets only have their
				// second component negated. A fresh path is built for each edge from its mirrored
				// points.
				case 0: {
					// mirror on the x axis
					GB nodes = graph.VE();
					while (nodes.M) {
						FP node = nodes.JU;
						RR center = graph.IO(node);
						graph.QQ(node, MirrorOnXAxis(center, bounds));
						nodes.L();
					}
					EB edges = graph.RE();
					while (edges.M) {
						HH edge = edges.WU;
						RR sourcePort = graph.GQ(edge);
						graph.NQ(edge, new RR(sourcePort.Q, -sourcePort.W));
						RR targetPort = graph.FQ(edge);
						graph.XQ(edge, new RR(targetPort.Q, -targetPort.W));
						BBU path = new BBU();
						JR points = graph.JQ(edge).Q();
						while (points.M) {
							path.G(MirrorOnXAxis(points.QU, bounds));
							points.L();
						}
						graph.VQ(edge, new NR((LH)path));
						edges.L();
					}
					return;
				}
				// Same steps as case 0, but for the first component. Here a single path object is
				// shared by all edges.
				case 1: {
					// mirror on the y axis
					GB nodes = graph.VE();
					while (nodes.M) {
						FP node = nodes.JU;
						RR center = graph.IO(node);
						graph.QQ(node, MirrorOnYAxis(center, bounds));
						nodes.L();
					}
					BBU path = new BBU();
					EB edges = graph.RE();
					while (edges.M) {
						HH edge = edges.WU;
						RR sourcePort = graph.GQ(edge);
						graph.NQ(edge, new RR(-sourcePort.Q, sourcePort.W));
						RR targetPort = graph.FQ(edge);
						graph.XQ(edge, new RR(-targetPort.Q, targetPort.W));
						// Empties the shared path before each edge so bends of earlier edges are
						// not carried into the next one.
						path.Clear();
						JR points = graph.JQ(edge).Q();
						while (points.M) {
							path.G(MirrorOnYAxis(points.QU, bounds));
							points.L();
						}
						graph.VQ(edge, new NR((LH)path));
						edges.L();
					}
					return;
				}
				case (int)VGO.O:
					// Best fit ignores RotationAngle and uses the preferred size;
					// ApplyBestFitRotationAngle reads the bounds again itself.
					if (bestFitRotation) {
						ApplyBestFitRotationAngle(graph, preferredWidth, preferredHeight);
					} else {
						Rotate(graph, rotationAngle, bounds);
					}
					return;
				case (int)VGO.Q: {
					RWO transform = new RWO();
					// With bounds T 0 and Q 100, centerX is 50, so the scale is wrapped between
					// offsets of -50 and +50 on that axis.
					double centerX = bounds.T + bounds.Q / 2;
					double centerY = bounds.U + bounds.O / 2;
					PR point = new PR.BR();
					transform.Q(centerX, centerY);
					transform.W(scaleX, scaleY);
					transform.Q(-centerX, -centerY);
					GB nodes = graph.VE();
					while (nodes.M) {
						FP node = nodes.JU;
						// One point object is reused for every node and is passed as both source
						// and destination, so the transform overwrites it in place.
						point.O(graph.BO(node), graph.PO(node));
						transform.T(point, point);
						// Ports are scaled only on this node's side: the source port when edge.M
						// is the node, the target port when edge.L is. An edge between two
						// distinct nodes is reached from both ends, so each of its ports is scaled
						// once.
						if (scaleNodeSize) {
							graph.WQ(node, graph.TQ(node) * scaleX, graph.UQ(node) * scaleY);
							EB adjacentEdges = node.FU();
							while (adjacentEdges.M) {
								HH edge = adjacentEdges.WU;
								if (edge.M == node) {
									RR sourcePort = graph.GQ(edge);
									graph.NQ(edge, new RR(sourcePort.T * scaleX, sourcePort.U * scaleY));
								}
								if (edge.L == node) {
									RR targetPort = graph.FQ(edge);
									graph.XQ(edge, new RR(targetPort.T * scaleX, targetPort.U * scaleY));
								}
								adjacentEdges.L();
							}
						}
						// The node is moved only after its size and ports are adjusted, to the
						// point computed from its old coordinates.
						graph.QQ(node, point.J, point.K);
						nodes.L();
					}
					// Bends go through the same transform, after every node has been moved.
					BBU path = new BBU();
					EB edges = graph.RE();
					while (edges.M) {
						HH edge = edges.WU;
						path.Clear();
						JR points = graph.JQ(edge).Q();
						while (points.M) {
							RR bend = points.QU;
							point.O(bend.Q, bend.W);
							transform.T(point, point);
							path.G(new RR(point.J, point.K));
							points.L();
						}
						graph.VQ(edge, new NR((LH)path));
						edges.L();
					}
					return;
				}
				case 4:
					// Only this case uses TranslateX and TranslateY; it hands them, with the node
					// collection, to JSU.QU.
					A.JSU.QU(graph, graph.VE(), TranslateX, TranslateY);
					return;
				// Other operation values leave the graph as the core layout produced it.
				default:
					return;
			}
		}

		/// Rotates the nodes and bends of the graph by the given angle around the center of the bounds.
		private static void Rotate(NCU graph, double angle, ZR bounds)
		{
			// Built like the scale case, but the middle step is the angle passed through PV.J.
			// Node sizes and ports are not touched, only centers and bends.
			RWO transform = new RWO();
			double centerX = bounds.T + bounds.Q / 2;
			double centerY = bounds.U + bounds.O / 2;
			PR point = new PR.BR();
			transform.Q(centerX, centerY);
			transform.T(PV.J(angle));
			transform.Q(-centerX, -centerY);
			GB nodes = graph.VE();
			while (nodes.M) {
				FP node = nodes.JU;
				point.O(graph.BO(node), graph.PO(node));
				transform.T(point, point);
				graph.QQ(node, point.J, point.K);
				nodes.L();
			}
			BBU path = new BBU();
			EB edges = graph.RE();
			while (edges.M) {
				HH edge = edges.WU;
				path.Clear();
				JR points = graph.JQ(edge).Q();
				while (points.M) {
					RR bend = points.QU;
					point.O(bend.Q, bend.W);
					transform.T(point, point);
					path.G(new RR(point.J, point.K));
					points.L();
				}
				graph.VQ(edge, new NR((LH)path));
				edges.L();
			}
		}

		///<summary>
		/// Rotates the graph by the angle that fits the given size best.
		///</summary>
		///<returns>The applied rotation angle in degree.</returns>
		public static double ApplyBestFitRotationAngle(NCU graph, double width, double height)
		{
			// The angle is found on the unrotated graph. Rotating about the bounds center instead
			// of the origin only shifts the rotated box, so its size, which the search compares,
			// is the same.
			double angle = FindBestFitRotationAngle(graph, width, height);
			Rotate(graph, angle, graph.FO());
			return angle;
		}

		///<summary>
		/// Finds the rotation angle, in steps of 10 degree, for which the layout matches the ratio of the given size best.
		///</summary>
		public static double FindBestFitRotationAngle(NCU graph, double width, double height)
		{
			// With at most one counted element, 0 is returned and ApplyBestFitRotationAngle
			// rotates by nothing.
			if (graph.TE > 1) {
				MH points = CollectPoints(graph);
				double bestDifference = double.MaxValue;
				double bestAngle = 0d;
				double angle = 0d;
				// Tries the 36 angles 0, 10, …, 350. The strict comparison keeps the smallest
				// angle when several fit equally well.
				while (angle < 360d) {
					YR size = GetRotatedSize(points, angle);
					// This is zero when size.HU / size.BU equals width / height. With the defaults
					// 1.41 and 1, HU 141 and BU 100 give |141 - 141| = 0.
					double difference = System.Math.Abs(size.HU * height - width * size.BU);
					if (difference < bestDifference) {
						bestDifference = difference;
						bestAngle = angle;
					}
					angle += 10d;
				}
				return bestAngle;
			}
			return 0d;
		}

		///<summary>
		/// Scales the graph such that the node centers fit into the given rectangle and moves it there.
		///</summary>
		///<returns>The horizontal and vertical scale factors.</returns>
		public static double[] ScaleToRect(NCU graph, ZR rect)
		{
			// An empty graph gets factors {0, 0} back and is not changed.
			double[] factors = new double[2];
			if (graph.TE == 0) {
				return factors;
			}
			FP leftNode = null;
			FP rightNode = null;
			FP topNode = null;
			FP bottomNode = null;
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			GB nodes = graph.VE();
			while (nodes.M) {
				FP node = nodes.JU;
				NJU layout = graph.NO(node);
				// The extreme nodes are picked by their layout boxes (W to W+J, D to D+K), so the
				// node that sticks out farthest wins even when its center is not the outermost.
				if (layout.W < minX) {
					minX = layout.W;
					leftNode = node;
				}
				if (layout.W + layout.J > maxX) {
					maxX = layout.W + layout.J;
					rightNode = node;
				}
				if (layout.D < minY) {
					minY = layout.D;
					topNode = node;
				}
				if (layout.D + layout.K > maxY) {
					maxY = layout.D + layout.K;
					bottomNode = node;
				}
				nodes.L();
			}
			// Spans the centers of the chosen extreme nodes, not their boxes. The half sizes below
			// make up the difference.
			ZR centers = new ZR(LWO.T(graph.BO(leftNode)), LWO.T(graph.PO(topNode)), LWO.T(graph.BO(rightNode) - graph.BO(leftNode)), LWO.T(graph.PO(bottomNode) - graph.PO(topNode)));
			double leftHalf = graph.TQ(leftNode) / 2d;
			double rightHalf = graph.TQ(rightNode) / 2d;
			double topHalf = graph.UQ(topNode) / 2d;
			double bottomHalf = graph.UQ(bottomNode) / 2d;
			// Shrinks the rectangle by the half sizes of the extreme nodes, so that centers inside
			// target keep the node boxes inside rect.
			ZR target = new ZR(LWO.T(rect.T + leftHalf), LWO.T(rect.U + rightHalf), LWO.T(rect.Q - leftHalf - rightHalf), LWO.T(rect.O - topHalf - bottomHalf));
			// A center span of 1 or less on either axis returns {1, 1} and leaves the graph
			// unmoved, avoiding division by a tiny or zero span.
			if (centers.Q <= 1 || centers.O <= 1) {
				factors[0] = 1d;
				factors[1] = 1d;
				return factors;
			}
			// Example: rect width 200 with 20-wide left and right nodes gives target.Q 180; with a
			// center span of 90, factorX is 2.
			double factorX = (double)target.Q / (double)centers.Q;
			double factorY = (double)target.O / (double)centers.O;
			factors[0] = factorX;
			factors[1] = factorY;
			nodes = graph.VE();
			while (nodes.M) {
				FP node = nodes.JU;
				// Coordinates are multiplied directly, so scaling is about the origin and the
				// graph drifts. The translation at the end brings it back.
				graph.QQ(node, graph.BO(node) * factorX, graph.PO(node) * factorY);
				nodes.L();
			}
			BBU path = new BBU();
			EB edges = graph.RE();
			while (edges.M) {
				HH edge = edges.WU;
				path.Clear();
				JR points = graph.JQ(edge).Q();
				while (points.M) {
					RR bend = points.QU;
					path.G(new RR(bend.T * factorX, bend.U * factorY));
					points.L();
				}
				graph.VQ(edge, new NR((LH)path));
				edges.L();
			}
			// Bounds are read after scaling, and the shift aligns their T, U corner with rect's T,
			// U.
			ZR bounds = graph.FO();
			double dx = rect.T - bounds.T;
			double dy = rect.U - bounds.U;
			Translate(graph, dx, dy);
			return factors;
		}

		///<summary>
		/// Shrinks the graph if needed and moves it such that it lies within the given rectangle.
		///</summary>
		///<remarks>Nothing happens if a node is larger than the rectangle.</remarks>
		public static void ResizeToRect(NCU graph, double x, double y, double width, double height)
		{
			// The rectangle is built before the empty check and is used only at the end.
			LR.MR rect = new LR.MR(x, y, width, height);
			if (graph.ZU == 0) {
				return;
			}
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			GB nodes = graph.VE();
			while (nodes.M) {
				FP node = nodes.JU;
				// One node larger than the rectangle on either axis ends the method; nothing has
				// been changed at that point.
				if (graph.TQ(node) > width || graph.UQ(node) > height) {
					return;
				}
				minX = System.Math.Min(minX, graph.BO(node));
				minY = System.Math.Min(minY, graph.PO(node));
				maxX = System.Math.Max(maxX, graph.BO(node));
				maxY = System.Math.Max(maxY, graph.PO(node));
				nodes.L();
			}
			// Center of the span of node centers. It is used only to measure distances, not as the
			// scale origin.
			double centerX = minX + (maxX - minX) / 2d;
			double centerY = minY + (maxY - minY) / 2d;
			// From here on, width and height hold half sizes.
			width /= 2d;
			height /= 2d;
			double factorX = 1d;
			double factorY = 1d;
			nodes = graph.VE();
			while (nodes.M) {
				FP node = nodes.JU;
				double distanceX = System.Math.Abs(centerX - graph.BO(node));
				double distanceY = System.Math.Abs(centerY - graph.PO(node));
				// Example: half width 50 and a 20-wide node leave 40; at distance 80 from the
				// center, the factor becomes 0.5.
				double availableX = width - graph.TQ(node) / 2d;
				double availableY = height - graph.UQ(node) / 2d;
				// Factors start at 1, so the graph is only ever shrunk. A node exactly at the
				// center divides by zero, and the resulting infinity is ignored by Math.Min while
				// the available room is positive.
				factorX = System.Math.Min(factorX, availableX / distanceX);
				factorY = System.Math.Min(factorY, availableY / distanceY);
				nodes.L();
			}
			// Scales with a fresh transformer whose CoreLayout is null, so CA only scales, about
			// the center of graph.FO() rather than centerX, centerY; node sizes stay as they are.
			if (factorX < 1d || factorY < 1d) {
				GraphTransformer transformer = new GraphTransformer();
				transformer.Operation = VGO.Q;
				transformer.SetScaleFactors(factorX, factorY);
				transformer.ScaleNodeSize = false;
				transformer.CA(graph);
			}
			// The bounds are recomputed after scaling, and the graph is shifted only when
			// rect.H(bounds) is false.
			LR bounds = A.JSU.WU(graph, graph.VE(), graph.RE());
			if (!rect.H(bounds)) {
				A.JSU.QU(graph, graph.VE(), rect.DU - bounds.DU, rect.CU - bounds.CU);
			}
		}

		///<summary>
		/// Moves all nodes and bends of the graph by the given amount.
		///</summary>
		public static void Translate(NCU graph, double dx, double dy)
		{
			// Shifts node centers and bends by the same amount; node sizes and ports are left as
			// they are.
			GB nodes = graph.VE();
			while (nodes.M) {
				FP node = nodes.JU;
				graph.QQ(node, graph.BO(node) + dx, graph.PO(node) + dy);
				nodes.L();
			}
			BBU path = new BBU();
			EB edges = graph.RE();
			while (edges.M) {
				HH edge = edges.WU;
				path.Clear();
				JR points = graph.JQ(edge).Q();
				while (points.M) {
					RR bend = points.QU;
					path.G(new RR(bend.T + dx, bend.U + dy));
					points.L();
				}
				graph.VQ(edge, new NR((LH)path));
				edges.L();
			}
		}

		/// Mirrors the point vertically within the given box.
		private static RR MirrorOnXAxis(RR point, ZR box)
		{
			// Reflects about U + O/2. With U 0 and O 100, a y of 30 becomes 70.
			return new RR(point.T, 2 * box.U + box.O - point.U);
		}

		/// Mirrors the point horizontally within the given box.
		private static RR MirrorOnYAxis(RR point, ZR box)
		{
			// Reflects about T + Q/2. With T 10 and Q 50 the axis is at 35, so an x of 20 becomes
			// 50.
			return new RR(2 * box.T + box.Q - point.T, point.U);
		}

		/// Collects the node centers and the bend points of the graph.
		private static MH CollectPoints(NCU graph)
		{
			// Gathers box centers of the nodes plus each edge's layout points. The list returned
			// is the result of PV.D, not points itself.
			MH points = new MH();
			GB nodes = graph.VE();
			while (nodes.M) {
				NJU layout = graph.NO(nodes.JU);
				points.G((object)new RR(layout.W + layout.J / 2d, layout.D + layout.K / 2d));
				nodes.L();
			}
			EB edges = graph.RE();
			while (edges.M) {
				SJU edgeLayout = graph.NO(edges.WU);
				for (int i = 0; i < edgeLayout.Q(); i++) {
					points.G((object)edgeLayout.W(i));
				}
				edges.L();
			}
			return PV.D(points);
		}

		/// Computes the size of the box enclosing the points after rotating them by the given angle.
		private static YR GetRotatedSize(MH points, double angle)
		{
			// Math.Cos and Math.Sin read their argument in radians, and the degree value reaches
			// them only through PV.J.
			angle = PV.J(angle);
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;
			double cos = System.Math.Cos(angle);
			double sin = System.Math.Sin(angle);
			MV cursor = points.XU();
			while (cursor.M) {
				RR point = (RR)cursor.EU;
				// Standard rotation about the origin. Only the extents are kept, so the rotation
				// center does not matter here.
				double x = point.Q * cos - point.W * sin;
				double y = point.Q * sin + point.W * cos;
				if (x < minX) {
					minX = x;
				}
				if (y < minY) {
					minY = y;
				}
				if (x > maxX) {
					maxX = x;
				}
				if (y > maxY) {
					maxY = y;
				}
				cursor.L();
			}
			return new YR(maxX - minX, maxY - minY);
		}

		/// Transforms subgraphs and restores their edge routes where needed.
		private sealed class SubgraphStage : ZF
		{
			public SubgraphStage()
			{
			}

			/// <summary>
			/// Forwards the check to the base DA and the run to the base CA. NCO then runs only
			/// when QCO.EU is false for the graph.
			/// </summary>
			public override bool CK(NCU graph)
			{
				return base.DA(graph);
			}

			public override void WK(NCU graph)
			{
				base.CA(graph);
				if (!QCO.EU(graph)) {
					new NCO().WK(graph);
				}
			}
		}
	}
	#endregion

	#region FishEyeTransformer
	///<summary>
	/// Magnifies the node positions of a graph around focus points.
	///</summary>
	public class FishEyeTransformer : EM
	{
		/// <summary>
		/// Holds IPointTransform objects in the order they were added. Only WK reads them; the
		/// static Apply methods bypass the list.
		/// </summary>
		private LH transforms;

		public FishEyeTransformer()
		{
			transforms = new BBU();
		}

		///<summary>
		/// Adds a radial magnification around the given center.
		///</summary>
		public virtual void AddRadialFishEye(RR center, double innerRadius, double outerRadius, double magnification)
		{
			this.transforms.G((object)new RadialFishEye(center, innerRadius, outerRadius, magnification));
		}

		///<summary>
		/// Adds a magnification that works separately along both axes.
		///</summary>
		public virtual void AddOrthogonalFishEye(RR center, double innerRadius, double outerRadius, double yRatio, double magnification)
		{
			this.transforms.G((object)new OrthogonalFishEye(center, innerRadius, outerRadius, yRatio, magnification));
		}

		public virtual bool CK(NCU graph)
		{
			return true;
		}

		/// <summary>
		/// Every node center passes through all stored transforms in order, each one seeing the
		/// output of the previous one. Only the node loop is walked; no edge is read.
		/// </summary>
		public virtual void WK(NCU graph)
		{
			PR.BR point = new PR.BR();
			GB nodes = graph.VE();
			while (nodes.M) {
				point.T = graph.BO(nodes.JU);
				point.U = graph.PO(nodes.JU);
				for (int i = 0; i < this.transforms.Count; i++) {
					IPointTransform transform = (IPointTransform)this.transforms.QE(i);
					transform.Transform(point);
				}
				graph.QQ(nodes.JU, point.T, point.U);
				nodes.L();
			}
		}

		/// <summary>
		/// Applies one transform once, without storing it in any instance.
		/// </summary>
		public static void ApplyRadialFishEye(NCU graph, double centerX, double centerY, double innerRadius, double outerRadius, double magnification)
		{
			ApplyTransform(graph, new RadialFishEye(new RR(centerX, centerY), innerRadius, outerRadius, magnification));
		}

		public static void ApplyOrthogonalFishEye(NCU graph, double centerX, double centerY, double innerRadius, double outerRadius, double yRatio, double magnification)
		{
			ApplyTransform(graph, new OrthogonalFishEye(new RR(centerX, centerY), innerRadius, outerRadius, yRatio, magnification));
		}

		///<summary>
		/// Applies the transformation to the centers of all nodes of the graph.
		///</summary>
		public static void ApplyTransform(NCU graph, IPointTransform transform)
		{
			PR.BR point = new PR.BR();
			GB nodes = graph.VE();
			while (nodes.M) {
				point.T = graph.BO(nodes.JU);
				point.U = graph.PO(nodes.JU);
				transform.Transform(point);
				graph.QQ(nodes.JU, point.T, point.U);
				nodes.L();
			}
		}

		private sealed class RadialFishEye : IPointTransform
		{
			private RR center;
			private double innerRadius;
			private double outerRadius;
			private double magnification;
			private double coefficient;
			private double offset;
			private double yRatio;

			public RadialFishEye(RR center, double innerRadius, double outerRadius, double magnification) : this(center, innerRadius, outerRadius, 1d, magnification)
			{
			}

			public RadialFishEye(RR center, double innerRadius, double outerRadius, double yRatio, double magnification)
			{
				this.center = center;
				this.innerRadius = innerRadius;
				this.outerRadius = outerRadius;
				this.magnification = magnification;
				this.yRatio = yRatio;
				// Coefficient and offset make the three zones join without jumps, and the slope
				// falls from the magnification to 1 at outerRadius. Example: r 10, R 30, m 3 give
				// coefficient 0.05 and offset 70; distances 5, 20 and 40 map to 15, 55 and 80.
				this.coefficient = (magnification - 1d) / (2d * (outerRadius - innerRadius));
				this.offset = magnification * outerRadius - this.coefficient * (outerRadius - innerRadius) * (outerRadius - innerRadius);
			}

			public void Transform(PR.BR point)
			{
				double dx = point.T - center.T;
				// Dividing by yRatio makes the zones elliptical: with yRatio 2, a point 20
				// straight above the center counts as distance 10. The 4-argument constructor
				// passes 1, giving circles.
				double dy = (point.U - center.U) / yRatio;
				double distance = System.Math.Sqrt(dx * dx + dy * dy);
				// A point exactly on the center is left alone; the scaling below would otherwise
				// divide 0 by 0.
				if (distance == 0d) {
					return;
				}
				double newDistance;
				if (distance < innerRadius) {
					newDistance = distance * magnification;
				} else if (distance < outerRadius) {
					newDistance = distance * magnification - (distance - innerRadius) * (distance - innerRadius) * coefficient;
				} else {
					newDistance = offset + distance - outerRadius;
				}
				// Only the length of the offset from the center changes, not its direction; the y
				// part is stretched back by yRatio.
				point.T = center.T + dx * newDistance / distance;
				point.U = center.U + yRatio * dy * newDistance / distance;
			}
		}

		private sealed class OrthogonalFishEye : IPointTransform
		{
			private RR center;
			private double yRatio;
			private double innerRadius;
			private double outerRadius;
			private double magnification;
			private double coefficient;
			private double offset;

			public OrthogonalFishEye(RR center, double innerRadius, double outerRadius, double yRatio, double magnification)
			{
				this.center = center;
				this.innerRadius = innerRadius;
				this.outerRadius = outerRadius;
				this.yRatio = yRatio;
				this.magnification = magnification;
				this.coefficient = (magnification - 1d) / (2d * (outerRadius - innerRadius));
				this.offset = magnification * outerRadius - this.coefficient * (outerRadius - innerRadius) * (outerRadius - innerRadius);
			}

			public void Transform(PR.BR point)
			{
				double dx = point.T - center.T;
				double dy = point.U - center.U;
				// The x axis uses the same three zones on |dx| alone, and the sign is restored
				// afterwards. A point with dx 0 maps to 0 and stays on the center line.
				double distance = System.Math.Abs(dx);
				double newDistance;
				if (distance < innerRadius) {
					newDistance = distance * magnification;
				} else if (distance < outerRadius) {
					newDistance = distance * magnification - (distance - innerRadius) * (distance - innerRadius) * coefficient;
				} else {
					newDistance = offset + distance - outerRadius;
				}
				point.T = center.T + (dx > 0d ? newDistance : -newDistance);
				// Unlike the radial case, the y distance is multiplied by yRatio, and the result
				// is divided by it again.
				distance = System.Math.Abs(dy) * yRatio;
				// Example: with yRatio 2, dy 5 is measured as 10, mapped through the zones, and
				// then halved.
				if (distance < innerRadius) {
					newDistance = distance * magnification;
				} else if (distance < outerRadius) {
					newDistance = distance * magnification - (distance - innerRadius) * (distance - innerRadius) * coefficient;
				} else {
					newDistance = offset + distance - outerRadius;
				}
				point.U = center.U + (dy > 0d ? newDistance : -newDistance) / yRatio;
			}
		}

		///<summary>
		/// Transformation that moves a single point in place.
		///</summary>
		public interface IPointTransform
		{
			/// <summary>
			/// Implementations change T and U of the given object in place. Callers reuse one
			/// object for all nodes, so a stored reference would see later nodes' values.
			/// </summary>
			void Transform(PR.BR point);
		}
	}
	#endregion

	#region Contracts
	public interface AEU
	{
		object W { get; }
		void D();
		void J(object T, object U);
		void K(object T, object U);
		void S(object T);
		void V(object T);
	}

	public enum AGU : sbyte
	{
		T = 0,
		U = 1,
	}

	public interface ANU
	{
		object O { get; }
	}

	internal interface AVE
	{
		void TU(HH T, HH[] U);
		void UU(HH[] T, HH U);
		void EU(HH T, IPE[] U, IPE[] O);
		void OU(HH T, IPE[] U, IPE[] O);
	}

	/// <summary>
	/// Members are declared out of order, but each has an explicit value. As with any enum, the
	/// zero member D is the default value of an AVO field.
	/// </summary>
	public enum AVO : sbyte
	{
		T = 1,
		U = 2,
		O = 3,
		Q = 4,
		W = 5,
		D = 0,
	}

	public interface AWU
	{
		object O { get; }
		void Q();
		JWU W(object T, object U);
		JWU W(object T, object U, int O);
		JWU W(object T, object U, int O, int Q);
		JWU D(object T, object U);
		JWU D(object T, object U, int O);
		JWU D(object T, object U, int O, int Q);
		JWU J(object T, object U);
		JWU K(object T);
		JWU S(object T);
		void V(object T);
	}

	public interface BAO
	{
		bool Q { get; }
		bool W(FP T);
		void D(FP T, double U);
		FP J();
		FP K { get; }
		void S(FP T, double U);
		void V();
		double R(FP T);
		void G();
	}

	/// <summary>
	/// BAU uses the sbyte range for the -1 member W; its default value is U = 0.
	/// </summary>
	public enum BAU : sbyte
	{
		T = 2,
		U = 0,
		O = 3,
		Q = 1,
		W = -1,
	}

	public enum BCO : sbyte
	{
		T = 0,
		U = 1,
		O = 2,
	}

	internal interface BGE
	{
		void W(NFE T, NGE U, NGE O);
	}

	public interface BJU
	{
		object P { get; }
		VR I(YR T, SJU U, NJU O, NJU Q, object W);
		MH M(UAU T, SJU U, NJU O, NJU Q);
		object L(VR T, SJU U, NJU O, NJU Q);
	}

	public interface BKU
	{
		double EU(LJU T);
	}

	public interface BWO
	{
		/// <summary>
		/// Equals(object) and GetHashCode() are already public on System.Object, so any class
		/// implementing BWO satisfies these two members without declaring them.
		/// </summary>
		bool Equals(object o);
		object J { get; }
		object K { get; }
		int GetHashCode();
		object S(object T);
	}

	public interface CCO
	{
		LR S(NCU T, FP U, XP O);
	}

	/// <summary>
	/// Unlike most enums here, CEU uses int as its underlying type.
	/// </summary>
	public enum CEU : int
	{
		T = 0,
		U = 1,
	}

	public enum CKU : sbyte
	{
		T = 0,
		U = 1,
		O = 2,
		Q = 3,
		W = 4,
	}

	public enum CNU : sbyte
	{
		T = 0,
		U = 1,
		O = 2,
		Q = 3,
		W = 4,
	}

	public enum CVO : sbyte
	{
		T = 0,
		U = 1,
		O = 2,
		Q = 3,
		W = 4,
		D = 5,
		J = 6,
		K = 7,
	}

	public interface CWU
	{
		int O { get; set; }
		bool Q();
	}

	public enum DEU : sbyte
	{
		T = 0,
		U = 1,
		O = 2,
	}

	internal static class DJE
	{
		public const double T = 0.001;
	}

	public enum DKU : sbyte
	{
		T = 0,
		U = 1,
	}

	/// <summary>
	/// Flags enum with power-of-two values, so members combine bitwise: T | U is 3. No member is
	/// named for 0.
	/// </summary>
	[System.Flags]
	public enum DNU : sbyte
	{
		T = 1,
		U = 2,
		O = 4,
	}

	public interface DQO
	{
		void AU(FP T, WB U);
		IVO.PVO WU(OB T, OB U, NCU O, FP Q, RVO W);
		GYO DU(IVO T, NCU U, FP O);
	}

	public interface DUU
	{
		void F(NCU T, WWU U, QWU O);
		double H(NCU T, DWU U, QWU O, FP Q, FP W);
		void P(NCU T, WWU U, QWU O);
	}

	public enum DVO : sbyte
	{
		T = 1,
		U = 3,
		O = 2,
		Q = 0,
	}

	internal interface DWE
	{
		void D(IDE T);
	}

	public interface DWU
	{
		void S(FP T);
		void P(HH T);
		MH H { get; }
		void J(FP T);
		void J();
		XP R { get; }
		void F(MH T);
		OEU G { get; }
		int V { get; }
		HI K { get; set; }
	}

	internal interface ECE
	{
		QJE WU();
		double DU();
		double CU();
		double JU();
		double AU();
		double KU();
		double SU();
		QJE YU();
		double RU();
		double GU();
		double FU();
		double NU();
		double HU();
		FP VU();
		bool EU();
		ECE UU();
		double XU();
		double BU();
		bool Z();
		bool TU();
		bool OU();
		bool QU();
	}

	/// <summary>
	/// Values skip from 1 to 4 and include -1 for T; the default value of an EEU is U = 0.
	/// </summary>
	public enum EEU : sbyte
	{
		T = -1,
		U = 0,
		O = 1,
		Q = 4,
		W = 5,
		D = 6,
	}

	/// <summary>
	/// Declared out of order; the default is T = 0 and D holds -1.
	/// </summary>
	public enum EGO : sbyte
	{
		T = 0,
		U = 2,
		O = 1,
		Q = 3,
		W = 5,
		D = -1,
	}

	/// <summary>
	/// EIE is internal and short-backed.
	/// </summary>
	internal enum EIE : short
	{
		T = 0,
		U = 1,
	}

	/// <summary>
	/// Flags enum like DNU: T | U is 3, and the default value 0 has no name.
	/// </summary>
	[System.Flags]
	public enum EKU : sbyte
	{
		T = 1,
		U = 2,
	}

	internal interface ELU
	{
		void OU(HWE T, TCE U);
	}

	public interface ENU
	{
		FP W(RNU T, MH U, object O);
		FP D(RNU T, object U);
		FP J(RNU T, object U);
		HH K(RNU T, FP U, FP O, object Q, bool W);
		HH S(RNU T, FP U, FP O, object Q);
		HH V(RNU T, FP U, FP O, object Q, object W);
	}

	internal interface EVE
	{
		void TU(BFE T);
		void UU();
		void EU();
	}

	public enum EVO : sbyte
	{
		T = 0,
		U = 1,
		O = 2,
	}
	#endregion
}
