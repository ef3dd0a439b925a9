using zaldaNia.jalsaTro.Algorithms;

namespace A
{

	/// <summary>
	/// A layout stage that mirrors, rotates, scales or moves a graph after an optional
	/// layouter has been run.
	/// </summary>
	public class FOC : NO, EZE
	{
		/// <summary>
		/// The transformation mode.
		/// </summary>
		private int mode = (int)ROC.T;

		/// <summary>
		/// Specifies whether node sizes and port offsets are scaled as well.
		/// </summary>
		private bool scaleNodeSizes = false;
		/// <summary>
		/// The layouter that runs before the transformation.
		/// </summary>
		private YCE coreLayouter = null;
		/// <summary>
		/// The scale factor in <em>x</em>-direction.
		/// </summary>
		private double scaleX = 1.0;
		/// <summary>
		/// The scale factor in <em>y</em>-direction.
		/// </summary>
		private double scaleY = 1.0;
		/// <summary>
		/// The preferred width used to find the best fitting rotation.
		/// </summary>
		private double preferredWidth = 1.41;
		/// <summary>
		/// The rotation angle in degrees.
		/// </summary>
		private double rotationAngle = 0;
		/// <summary>
		/// The distance the graph is moved in <em>x</em>-direction.
		/// </summary>
		private double translateX = 0;
		/// <summary>
		/// The distance the graph is moved in <em>y</em>-direction.
		/// </summary>
		private double translateY = 0;
		/// <summary>
		/// Specifies whether the rotation angle is chosen to fit the preferred width and height.
		/// </summary>
		private bool bestFitRotation = false;
		/// <summary>
		/// The preferred height used to find the best fitting rotation.
		/// </summary>
		private double preferredHeight = 1.0;

		/// <summary>
		/// Layouter hooks and their own checks are switched off, so only the core layouter and the
		/// transformation below run.
		/// </summary>
		public FOC()
		{
			PK = false;
			XK = false;
			SF = false;
			EF = false;
			// Installs a default core layouter, so the stage does more than transform unless AV is
			// replaced or set to null.
			AK(new DefaultLayouter());
		}

		public virtual YCE AV
		{
			get
			{
				return coreLayouter;
			}
			set
			{
				coreLayouter = value;
			}
		}
		public override bool PK
		{
			get
			{
				return base.PK;
			}
			set
			{
				base.PK = value;
			}
		}
		public virtual ROC RVE
		{
			get
			{
				return (ROC)mode;
			}
			set
			{
				mode = (int)value;
				// Best-fit rotation only makes sense in rotation mode, so leaving that mode clears
				// the flag.
				if (value != ROC.L)
				{
					bestFitRotation = false;
				}
			}
		}
		public virtual double KVE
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
		public virtual bool FVE
		{
			get
			{
				return bestFitRotation;
			}
			set
			{
				this.bestFitRotation = value;
			}
		}
		public virtual void VVE(double S, double P)
		{
			preferredWidth = S;
			preferredHeight = P;
		}

		public virtual bool AVE
		{
			get
			{
				return scaleNodeSizes;
			}
			set
			{
				scaleNodeSizes = value;
			}
		}

		/// <summary>
		/// Sets both scale factors to the same value; there is no getter, read them through MVE and
		/// QVE.
		/// </summary>
		public virtual double IVE
		{
			set
			{
				scaleX = scaleY = value;
			}
		}

		public virtual void ZVE(double S, double P)
		{
			scaleX = S;
			scaleY = P;
		}

		public virtual double QVE
		{
			get
			{
				return scaleY;
			}
		}

		public virtual double MVE
		{
			get
			{
				return scaleX;
			}
		}

		public virtual double DVE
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

		public virtual double JVE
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


		public override bool LK(FZE S)
		{
			return true;
		}
		
		/// <summary>
		/// Runs the core layouter, if any, and then transforms the graph according
		/// to the current mode.
		/// </summary>
		public override void TK(FZE S)
		{
			if (AV != null)
			{
				AV.PF(S);
			}
			HY bounds = S.DC();
			// An empty graph or one with zero width or height has nothing to transform, and the
			// mirror and centre formulas need real bounds.
			if (bounds.T <= 0 || bounds.L <= 0)
			{
				return;
			}

			switch (mode)
			{
				case (int)ROC.S:
				{
					for (REE nodes = S.IS(); nodes.O; nodes.G())
					{
						KSE node = nodes.RE;
						RY center = S.WC(node);
						S.LN(node, MirrorVertically(center, bounds));
					}
					for (YBE edges = S.ZS(); edges.O; edges.G())
					{
						ABE edge = edges.PE;
						RY sourcePort = S.DN(edge);
						// Mirroring top to bottom also flips the y part of each port offset so
						// ports stay on the same side of the mirrored node.
						S.HN(edge, new RY(sourcePort.T, -sourcePort.R));
						RY targetPort = S.JN(edge);
						S.UN(edge, new RY(targetPort.T, -targetPort.R));
						// A new list is built for each edge here, whereas the horizontal branch
						// reuses one list and clears it.
						IES points = new IES();
						for (SY pathPoints = S.FN(edge).T(); pathPoints.O; pathPoints.G())
						{
							points.M(MirrorVertically(pathPoints.NE, bounds));
						}
						S.QN(edge, new VY((DBE)points));
					}
					return;
				}
				case (int)ROC.P:
				{
					for (REE nodes = S.IS(); nodes.O; nodes.G())
					{
						KSE node = nodes.RE;
						RY center = S.WC(node);
						S.LN(node, MirrorHorizontally(center, bounds));
					}
					IES points = new IES();
					for (YBE edges = S.ZS(); edges.O; edges.G())
					{
						ABE edge = edges.PE;
						RY sourcePort = S.DN(edge);
						S.HN(edge, new RY(-sourcePort.T, sourcePort.R));
						RY targetPort = S.JN(edge);
						S.UN(edge, new RY(-targetPort.T, targetPort.R));
						points.Clear();
						for (SY pathPoints = S.FN(edge).T(); pathPoints.O; pathPoints.G())
						{
							points.M(MirrorHorizontally(pathPoints.NE, bounds));
						}
						S.QN(edge, new VY((DBE)points));
					}
					return;
				}
				case (int)ROC.L:
				{
					if (bestFitRotation)
					{
						BAE(S, preferredWidth, preferredHeight);
					}
					else
					{
						Rotate(S, rotationAngle, bounds);
					}
					return;
				}
				case (int)ROC.T:
				{
					LAC transform = new LAC();
					// Scaling is done about the centre of the bounds: move centre to origin,
					// scale, move back, so the centre point stays fixed.
					double centerX = bounds.S + bounds.T / 2;
					double centerY = bounds.P + bounds.L / 2;
					QY point = new QY.ZY();
					transform.T(centerX, centerY);
					transform.R(scaleX, scaleY);
					transform.T(-centerX, -centerY);
					for (REE nodes = S.IS(); nodes.O; nodes.G())
					{
						KSE node = nodes.RE;
						point.L(S.YC(node), S.OC(node));
						transform.S(point, point);
						if (scaleNodeSizes)
						{
							// Node sizes and port offsets are scaled only when requested;
							// positions are always scaled.
							S.TN(node, S.SN(node) * scaleX, S.CN(node) * scaleY);
							for (YBE edges = node.ME(); edges.O; edges.G())
							{
								ABE edge = edges.PE;
								// A self-loop has both ends at this node, so both checks may apply
								// to the same edge.
								if (edge.O == node)
								{
									RY sourcePort = S.DN(edge);
									S.HN(edge, new RY(sourcePort.S * scaleX, sourcePort.P * scaleY));
								}
								if (edge.G == node)
								{
									RY targetPort = S.JN(edge);
									S.UN(edge, new RY(targetPort.S * scaleX, targetPort.P * scaleY));
								}
							}
						}
						S.LN(node, point.F, point.V);
					}
					IES points = new IES();
					for (YBE edges = S.ZS(); edges.O; edges.G())
					{
						ABE edge = edges.PE;
						points.Clear();
						for (SY pathPoints = S.FN(edge).T(); pathPoints.O; pathPoints.G())
						{
							RY pathPoint = pathPoints.NE;
							point.L(pathPoint.T, pathPoint.R);
							transform.S(point, point);
							points.M(new RY(point.F, point.V));
						}
						S.QN(edge, new VY((DBE)points));
					}
					return;
				}
				case (int)ROC.R:
				{
					// Moves nodes by the translation values through a shared helper; edge paths
					// are left to that helper.
					EJE.NE(S, S.IS(), DVE, JVE);
					return;
				}
				default:
					return;
			}
		}

		/// <summary>
		/// Rotates the nodes and edge paths of the graph by the given angle (in degrees)
		/// about the center of the given bounds.
		/// </summary>
		private static void Rotate(FZE graph, double angle, HY bounds)
		{
			LAC transform = new LAC();
			double centerX = bounds.S + bounds.T / 2;
			double centerY = bounds.P + bounds.L / 2;
			QY point = new QY.ZY();
			transform.T(centerX, centerY);
			// The angle is given in degrees and converted before use.
			transform.S(MU.F(angle));
			transform.T(-centerX, -centerY);
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				point.L(graph.YC(node), graph.OC(node));
				transform.S(point, point);
				graph.LN(node, point.F, point.V);
			}
			IES points = new IES();
			for (YBE edges = graph.ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				points.Clear();
				for (SY pathPoints = graph.FN(edge).T(); pathPoints.O; pathPoints.G())
				{
					RY pathPoint = pathPoints.NE;
					point.L(pathPoint.T, pathPoint.R);
					transform.S(point, point);
					points.M(new RY(point.F, point.V));
				}
				graph.QN(edge, new VY((DBE)points));
			}
		}

		/// <summary>
		/// Rotates the graph by the angle whose bounding box best matches the ratio
		/// of the given width and height and returns that angle.
		/// </summary>
		/// <param name="S">The graph to rotate</param>
		/// <param name="P">The preferred width</param>
		/// <param name="L">The preferred height</param>
		public static double BAE(FZE S, double P, double L)
		{
			double angle = EAE(S, P, L);
			Rotate(S, angle, S.DC());
			return angle;
		}

		/// <summary>
		/// Finds the rotation angle, tried in steps of 10 degrees, at which the
		/// width/height ratio of the rotated graph comes closest to the ratio of the
		/// given width and height. The graph itself is not changed.
		/// </summary>
		public static double EAE(FZE S, double P, double L)
		{
			// With one node or none every angle fits equally, so 0 is returned and nothing is
			// searched.
			if (S.BS > 1)
			{
				MBE points = GetPoints(S);
				double bestDifference = double.MaxValue;
				double bestAngle = 0;
				// Only 36 angles, from 0 to 350 in steps of 10, are tried.
				for (double angle = 0; angle < 360.0; angle += 10.0)
				{
					LY size = GetRotatedSize(points, angle);
					// Compares width/height with P/L by cross-multiplying, which avoids dividing
					// by a zero height; for a 200 by 100 box and ratio 2:1 the difference is
					// 200*1-2*100 = 0.
					double difference = System.Math.Abs(size.HE * L - P * size.UE);
					if (difference < bestDifference)
					{
						bestDifference = difference;
						bestAngle = angle;
					}
				}
				return bestAngle;
			}
			return 0.0;
		}
		/// <summary>
		/// Scales the graph separately in both directions so that the node centers fit
		/// into the given bounds, taking the sizes of the outermost nodes into account,
		/// and moves it to the given bounds.
		/// Returns the scale factors in <em>x</em>- and <em>y</em>-direction.
		/// If the node centers span no more than one unit in either direction, the graph
		/// is left unchanged and both factors are 1.
		/// </summary>
		/// <param name="S">The graph to scale</param>
		/// <param name="P">The bounds the graph should fit into</param>
		public static double[] SAE(FZE S, HY P)
		{
			double[] factors = new double[2];
			// With no nodes both returned factors are 0, not 1.
			if (S.BS == 0)
			{
				return factors;
			}

			KSE leftNode = null;
			KSE topNode = null;
			KSE rightNode = null;
			KSE bottomNode = null;
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;

			for (REE nodes = S.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				FQE box = S.JC(node);
				if (box.R < minX)
				{
					minX = box.R;
					leftNode = node;
				}
				if (box.K < minY)
				{
					minY = box.K;
					topNode = node;
				}
				if (box.R + box.F > maxX)
				{
					maxX = box.R + box.F;
					rightNode = node;
				}
				if (box.K + box.V > maxY)
				{
					maxY = box.K + box.V;
					bottomNode = node;
				}
			}
			// The span is measured between node centres of the outermost nodes, so their half
			// sizes are taken off the target bounds below.
			HY centerBounds = new HY(MAC.S(S.YC(leftNode)), MAC.S(S.OC(topNode)), MAC.S(S.YC(rightNode) - S.YC(leftNode)), MAC.S(S.OC(bottomNode) - S.OC(topNode)));
			double leftHalfWidth = S.SN(leftNode) / 2f;
			double rightHalfWidth = S.SN(rightNode) / 2f;
			double topHalfHeight = S.CN(topNode) / 2f;
			double bottomHalfHeight = S.CN(bottomNode) / 2f;
			HY targetBounds = new HY(MAC.S(P.S + leftHalfWidth), MAC.S(P.P + topHalfHeight), MAC.S(P.T - leftHalfWidth - rightHalfWidth), MAC.S(P.L - topHalfHeight - bottomHalfHeight));
			// Spans of at most one unit would give huge or infinite factors, so the graph is left
			// as it is.
			if (centerBounds.T <= 1 || centerBounds.L <= 1)
			{
				factors[0] = 1.0;
				factors[1] = 1.0;
				return factors;
			}
			// For centres spanning 100 and a target width of 300 the factor is 3.
			double factorX = (double)targetBounds.T / (double)centerBounds.T;
			double factorY = (double)targetBounds.L / (double)centerBounds.L;
			factors[0] = factorX;
			factors[1] = factorY;
			for (REE nodes = S.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				// Scaling is about the origin, not the centre, so the graph moves and is shifted
				// back into the bounds afterwards.
				S.LN(node, S.YC(node) * factorX, S.OC(node) * factorY);
			}
			IES points = new IES();
			for (YBE edges = S.ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				points.Clear();
				for (SY pathPoints = S.FN(edge).T(); pathPoints.O; pathPoints.G())
				{
					RY pathPoint = pathPoints.NE;
					points.M(new RY(pathPoint.S * factorX, pathPoint.P * factorY));
				}
				S.QN(edge, new VY((DBE)points));
			}
			// After scaling, the graph's top left corner is moved onto the top left corner of the
			// target bounds.
			HY graphBounds = S.DC();
			double dx = P.S - graphBounds.S;
			double dy = P.P - graphBounds.P;
			NAE(S, dx, dy);
			return factors;
		}

		/// <summary>
		/// Scales the graph down so that its node centers fit into the given area and
		/// moves it into that area if needed. Nothing happens if a node is wider or
		/// higher than the area.
		/// </summary>
		public static void CAE(FZE S, double P, double L, double T, double R)
		{
			JY.DY area = new JY.DY(P, L, T, R);
			if (S.XE == 0)
				return;

			double minX = double.MaxValue,
			  minY = double.MaxValue,
			  maxX = double.MinValue,
			  maxY = double.MinValue;

			for (REE nodes = S.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				// A node larger than the area can never fit, so the method stops before changing
				// anything.
				if (S.SN(node) > T || S.CN(node) > R)
					return;
				minX = System.Math.Min(minX, S.YC(node));
				minY = System.Math.Min(minY, S.OC(node));
				maxX = System.Math.Max(maxX, S.YC(node));
				maxY = System.Math.Max(maxY, S.OC(node));
			}

			double centerX = minX + (maxX - minX) / 2;
			double centerY = minY + (maxY - minY) / 2;
			// From here T and R hold half the area width and height, the room each side of the
			// centre.
			T /= 2;
			R /= 2;
			double factorX = 1.0, factorY = 1.0;

			for (REE nodes = S.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;

				double distanceX = System.Math.Abs(centerX - S.YC(node));
				double distanceY = System.Math.Abs(centerY - S.OC(node));
				double spaceX = T - S.SN(node) / 2;
				double spaceY = R - S.CN(node) / 2;

				// A node exactly on the centre gives distance 0, so the division yields infinity
				// and Min keeps the other value.
				factorX = System.Math.Min(factorX, spaceX / distanceX);
				factorY = System.Math.Min(factorY, spaceY / distanceY);
			}
			// The graph is only ever shrunk; factors are capped at 1 so it never grows.
			if (factorX < 1 || factorY < 1)
			{
				FOC stage = new FOC();
				stage.RVE = ROC.T;
				stage.ZVE(factorX, factorY);
				// Node sizes are kept because the fit check above assumed their original sizes.
				stage.AVE = false;
				stage.TK(S);
			}

			JY graphBounds = EJE.PE(S, S.IS(), S.ZS());
			// Moves the graph only when its bounds are not already inside the area, aligning their
			// top left corners.
			if (!area.J(graphBounds))
				EJE.NE(S, S.IS(), area.LE - graphBounds.LE, area.TE - graphBounds.TE);
		}
		/// <summary>
		/// Moves the whole graph by the given offsets.
		/// Edge bends are moved as well.
		/// </summary>
		public static void NAE(FZE S, double P, double L)
		{
			for (REE nodes = S.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				S.LN(node, S.YC(node) + P, S.OC(node) + L);
			}
			IES points = new IES();
			for (YBE edges = S.ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				points.Clear();
				for (SY pathPoints = S.FN(edge).T(); pathPoints.O; pathPoints.G())
				{
					RY pathPoint = pathPoints.NE;
					points.M(new RY(pathPoint.S + P, pathPoint.P + L));
				}
				S.QN(edge, new VY((DBE)points));
			}
		}

		private static RY MirrorVertically(RY point, HY bounds)
		{
			// Reflects y about the horizontal middle line: with top 10 and height 100, y = 30
			// becomes 2*10+100-30 = 90.
			return new RY(point.S, 2 * bounds.P + bounds.L - point.P);
		}

		private static RY MirrorHorizontally(RY point, HY bounds)
		{
			// Reflects x about the vertical middle line: with left 0 and width 50, x = 10 becomes
			// 40.
			return new RY(2 * bounds.S + bounds.T - point.S, point.P);
		}

		/// <summary>
		/// Computes the point set of the graph from its node centers and edge path points.
		/// </summary>
		private static MBE GetPoints(FZE graph)
		{
			MBE points = new MBE();
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				FQE box = graph.JC(nodes.RE);
				points.M(new RY(box.R + box.F / 2, box.K + box.V / 2));
			}
			for (YBE edges = graph.ZS(); edges.O; edges.G())
			{
				NQE path = graph.JC(edges.PE);
				for (int i = 0; i < path.T(); i++)
				{
					points.M(path.R(i));
				}
			}
			// Only the reduced point set is kept before the rotated sizes are measured.
			return MU.K(points);
		}
		/// <summary>
		/// Returns the size of the bounding box of the given points after rotating them
		/// by the given angle (in degrees) about the origin.
		/// </summary>
		private static LY GetRotatedSize(MBE points, double angle)
		{
			angle = MU.F(angle);
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;

			double cos = System.Math.Cos(angle);
			double sin = System.Math.Sin(angle);

			for (JU cursor = points.JE(); cursor.O; cursor.G())
			{
				RY point = (RY)cursor.SE;
				// Rotation about the origin gives the same box size as rotation about any centre,
				// so no shift is needed.
				double x = point.T * cos - point.R * sin;
				double y = point.T * sin + point.R * cos;
				if (x < minX)
					minX = x;
				if (x > maxX)
					maxX = x;
				if (y < minY)
					minY = y;
				if (y > maxY)
					maxY = y;
			}
			return new LY(maxX - minX, maxY - minY);
		}

		private sealed class DefaultLayouter : JG
		{
			public DefaultLayouter()
			{
			}
			public override bool RF(FZE S)
			{
				return base.LK(S);
			}
			public override void PF(FZE S)
			{
				base.TK(S);

				// The extra layouter only runs when the check on the graph fails.
				if (!OIC.SE(S))
				{
					new KZC().PF(S);
				}
			}
		}
	}
}
