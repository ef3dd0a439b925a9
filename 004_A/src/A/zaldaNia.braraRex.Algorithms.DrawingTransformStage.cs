/*
 * Transforms the coordinates of an already laid-out graph in place. GN runs the optional pre-stage
 * HK first, then reads the box from graph.YZ(). If that box has positive width and height, GN
 * applies the single operation held in the operation field: mirroring across the box's middle,
 * rotating about its centre by a fixed or aspect-fitted angle, scaling about its centre, or
 * translating. Node loops write new coordinates back, and edge loops rebuild each edge's bend list
 * into a fresh VB. The static helpers TFT, QFT, ZFT, GFT and IFT follow the same pattern and can
 * also be called without configuring a stage.
 */
using System;
using System.Runtime.CompilerServices;

namespace A
{
	public class JMZ : XM, XHT
	{
		/// <summary>
		/// Fixed angle passed to RotateGraph when the operation is 2 and fitRotation is false.
		/// </summary>
		private double rotationAngle;

		/// <summary>
		/// When true, ScaleGraph also multiplies node sizes and the source and target points of
		/// adjacent edges by the factors.
		/// </summary>
		private bool scaleNodeSizes;

		private double translationX;

		private double translationY;

		/// <summary>
		/// Read only in the rotation case; the NKT setter clears it whenever the operation becomes
		/// anything other than AMZ.Q.
		/// </summary>
		private bool fitRotation;

		/// <summary>
		/// Optional stage that GN runs before measuring the box; null skips it.
		/// </summary>
		private KL preStage;

		/// <summary>
		/// Stored as an int and cast to AMZ by NKT. The default of 3 makes scaling the default
		/// operation, and values outside 0 to 4 match no case in GN, which then changes nothing.
		/// </summary>
		private int operation = 3;

		/// <summary>
		/// Both factors start at 1, so the default scaling multiplies by 1.
		/// </summary>
		private double scaleX = 1;

		private double scaleY = 1;

		/// <summary>
		/// Target width-to-height proportion for the fitted rotation, 1.41 to 1 by default; FKT
		/// replaces both values.
		/// </summary>
		private double aspectWidth = 1.41;

		private double aspectHeight = 1;

		public virtual KL HK
		{
			get
			{
				return this.preStage;
			}
			set
			{
				this.preStage = value;
			}
		}

		public override bool QN
		{
			get
			{
				return base.QN;
			}
			set
			{
				base.QN = value;
			}
		}

		/// <summary>
		/// Setting any value other than AMZ.Q resets fitRotation, so KKT must be set after NKT. The
		/// value is cast without a range check.
		/// </summary>
		public virtual AMZ NKT
		{
			get
			{
				return (AMZ)this.operation;
			}
			set
			{
				this.operation = (int)value;
				if (value != AMZ.Q)
				{
					this.fitRotation = false;
				}
			}
		}

		public virtual double OKT
		{
			get
			{
				return this.rotationAngle;
			}
			set
			{
				this.rotationAngle = value;
			}
		}

		/// <summary>
		/// Takes effect only while the operation is AMZ.Q; a later NKT assignment to another value
		/// turns it off again.
		/// </summary>
		public virtual bool KKT
		{
			get
			{
				return this.fitRotation;
			}
			set
			{
				this.fitRotation = value;
			}
		}

		public virtual void FKT(double width, double height)
		{
			this.aspectWidth = width;
			this.aspectHeight = height;
		}

		public virtual bool CKT
		{
			get
			{
				return this.scaleNodeSizes;
			}
			set
			{
				this.scaleNodeSizes = value;
			}
		}

		/// <summary>
		/// Write-only: one value sets both axis factors, which PKT and YKT read back.
		/// </summary>
		public virtual double BKT
		{
			set
			{
				this.scaleX = (this.scaleY = value);
			}
		}

		public virtual void MKT(double factorX, double factorY)
		{
			this.scaleX = factorX;
			this.scaleY = factorY;
		}

		public virtual double YKT
		{
			get
			{
				return this.scaleY;
			}
		}

		public virtual double PKT
		{
			get
			{
				return this.scaleX;
			}
		}

		public virtual double XKT
		{
			get
			{
				return this.translationX;
			}
			set
			{
				this.translationX = value;
			}
		}

		public virtual double RKT
		{
			get
			{
				return this.translationY;
			}
			set
			{
				this.translationY = value;
			}
		}

		/// <summary>
		/// All four inherited flags start false, and a DefaultCoreStage is handed to NN.
		/// </summary>
		public JMZ()
		{
			this.QN = false;
			this.EN = false;
			this.JN = false;
			this.LN = false;
			this.NN(new DefaultCoreStage());
		}

		/// <summary>
		/// Accepts every graph; GN itself skips graphs whose box has no width or height.
		/// </summary>
		public override bool ZN(TWT graph)
		{
			return true;
		}

		public override void GN(TWT graph)
		{
			// The pre-stage runs first so that the box read next reflects its changes.
			if (this.HK != null)
			{
				this.HK.TO(graph);
			}
			HM box = graph.YZ();
			// Width and height must both be positive; a box of zero size leaves every coordinate
			// as it was.
			if (box.Z > 0)
			{
				if (box.Q > 0)
				{
					switch (this.operation)
					{
						case 0:
							MirrorGraphVertically(graph, box);
							break;
						case 1:
							MirrorGraphHorizontally(graph, box);
							break;
						case 2:
							// A fitted rotation lets TFT choose the angle from the aspect pair and
							// ignores rotationAngle.
							if (this.fitRotation)
							{
								TFT(graph, this.aspectWidth, this.aspectHeight);
							}
							else
							{
								RotateGraph(graph, this.rotationAngle, box);
							}
							break;
						case 3:
							this.ScaleGraph(graph, box);
							break;
						case 4:
							// The A. prefix names the static type XKT, which the property of the
							// same name would otherwise hide inside this class.
							A.XKT.GT(graph, graph.CQ(), this.translationX, this.translationY);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Reflects node coordinates and bends across the horizontal middle of box. Source and
		/// target points only have their second coordinate negated, with no box term.
		/// </summary>
		private static void MirrorGraphVertically(TWT graph, HM box)
		{
			JD nodes = graph.CQ();
			while (nodes.L)
			{
				VE node = nodes.WT;
				AB center = graph.AZ(node);
				graph.GG(node, MirrorPointVertically(center, box));
				nodes.J();
			}
			KD edges = graph.BQ();
			while (edges.L)
			{
				TD edge = edges.IT;
				AB source = graph.MG(edge);
				graph.PG(edge, new AB(source.Z, -source.G));
				AB target = graph.YG(edge);
				graph.XG(edge, new AB(target.Z, -target.G));
				GET points = new GET();
				YB path = graph.WG(edge).Z();
				while (path.L)
				{
					points.F(MirrorPointVertically(path.GT, box));
					path.J();
				}
				graph.CG(edge, new VB((HD)points));
				edges.J();
			}
		}

		/// <summary>
		/// Same pattern as the vertical mirror, applied to the first coordinate; one GET is cleared
		/// and refilled for each edge.
		/// </summary>
		private static void MirrorGraphHorizontally(TWT graph, HM box)
		{
			JD nodes = graph.CQ();
			while (nodes.L)
			{
				VE node = nodes.WT;
				AB center = graph.AZ(node);
				graph.GG(node, MirrorPointHorizontally(center, box));
				nodes.J();
			}
			GET points = new GET();
			KD edges = graph.BQ();
			while (edges.L)
			{
				TD edge = edges.IT;
				AB source = graph.MG(edge);
				graph.PG(edge, new AB(-source.Z, source.G));
				AB target = graph.YG(edge);
				graph.XG(edge, new AB(-target.Z, target.G));
				points.Clear();
				YB path = graph.WG(edge).Z();
				while (path.L)
				{
					points.F(MirrorPointHorizontally(path.GT, box));
					path.J();
				}
				graph.CG(edge, new VB((HD)points));
				edges.J();
			}
		}

		/// <summary>
		/// Applies scaleX and scaleY to node coordinates and bends around the box centre. Node
		/// sizes and edge end points change only when scaleNodeSizes is set.
		/// </summary>
		private void ScaleGraph(TWT graph, HM box)
		{
			LIZ transform = new LIZ();
			double centerX = box.S + box.Z / 2;
			double centerY = box.T + box.Q / 2;
			ZM point = new ZM.QM();
			// The scale is wrapped between a shift by the box centre and a shift by its negative,
			// so that, as in RotateGraph, the centre is the reference point.
			transform.Z(centerX, centerY);
			transform.G(this.scaleX, this.scaleY);
			transform.Z(-centerX, -centerY);
			JD nodes = graph.CQ();
			while (nodes.L)
			{
				VE node = nodes.WT;
				point.Q(graph.DZ(node), graph.EZ(node));
				transform.S(point, point);
				if (this.scaleNodeSizes)
				{
					graph.IG(node, graph.SG(node) * this.scaleX, graph.TG(node) * this.scaleY);
					KD adjacentEdges = node.YT();
					while (adjacentEdges.L)
					{
						TD edge = adjacentEdges.IT;
						// A self-loop has the node at both ends, so both checks pass and each end
						// is scaled once.
						if (object.ReferenceEquals(edge.L, node))
						{
							AB source = graph.MG(edge);
							graph.PG(edge, new AB(source.S * this.scaleX, source.T * this.scaleY));
						}
						if (object.ReferenceEquals(edge.J, node))
						{
							AB target = graph.YG(edge);
							graph.XG(edge, new AB(target.S * this.scaleX, target.T * this.scaleY));
						}
						adjacentEdges.J();
					}
				}
				// The node is moved only after its size and edge ends are updated, using the point
				// transformed above.
				graph.GG(node, point.U, point.H);
				nodes.J();
			}
			GET points = new GET();
			KD edges = graph.BQ();
			// Bends are transformed in a second pass, after every node has moved.
			while (edges.L)
			{
				TD edge = edges.IT;
				points.Clear();
				YB path = graph.WG(edge).Z();
				while (path.L)
				{
					AB bend = path.GT;
					point.Q(bend.Z, bend.G);
					transform.S(point, point);
					points.F(new AB(point.U, point.H));
					path.J();
				}
				graph.CG(edge, new VB((HD)points));
				edges.J();
			}
		}

		/// <summary>
		/// Turns node coordinates and bends about the box centre by angle, after passing the angle
		/// through GB.U. The source and target points of edges are not changed here.
		/// </summary>
		private static void RotateGraph(TWT graph, double angle, HM box)
		{
			LIZ transform = new LIZ();
			double centerX = box.S + box.Z / 2;
			double centerY = box.T + box.Q / 2;
			ZM point = new ZM.QM();
			transform.Z(centerX, centerY);
			transform.S(GB.U(angle));
			transform.Z(-centerX, -centerY);
			JD nodes = graph.CQ();
			while (nodes.L)
			{
				VE node = nodes.WT;
				point.Q(graph.DZ(node), graph.EZ(node));
				transform.S(point, point);
				graph.GG(node, point.U, point.H);
				nodes.J();
			}
			GET points = new GET();
			KD edges = graph.BQ();
			while (edges.L)
			{
				TD edge = edges.IT;
				points.Clear();
				YB path = graph.WG(edge).Z();
				while (path.L)
				{
					AB bend = path.GT;
					point.Q(bend.Z, bend.G);
					transform.S(point, point);
					points.F(new AB(point.U, point.H));
					path.J();
				}
				graph.CG(edge, new VB((HD)points));
				edges.J();
			}
		}

		/// <summary>
		/// Chooses an angle with QFT, applies it about the current box from graph.YZ() and returns
		/// the angle.
		/// </summary>
		public static double TFT(TWT graph, double aspectWidth, double aspectHeight)
		{
			double angle = QFT(graph, aspectWidth, aspectHeight);
			RotateGraph(graph, angle, graph.YZ());
			return angle;
		}

		/// <summary>
		/// Tries the 36 angles 0, 10, … 350 and returns the first one whose rotated extents best
		/// match the aspect pair. When SQ is at most 1 it returns 0 and nothing is measured.
		/// </summary>
		public static double QFT(TWT graph, double aspectWidth, double aspectHeight)
		{
			if (graph.SQ > 1)
			{
				UD points = CollectHullPoints(graph);
				double bestDeviation = double.MaxValue;
				double result = 0.0;
				for (double angle = 0.0; angle < 360.0; angle += 10.0)
				{
					DB size = RotatedSize(points, angle);
					// Cross-multiplying avoids a division, so a zero extent cannot cause a
					// division by zero. For example, RT 141 and DT 100 against aspectWidth 1.41
					// and aspectHeight 1 give |141·1 − 1.41·100| = 0.
					double deviation = Math.Abs(size.RT * aspectHeight - aspectWidth * size.DT);
					// The strict comparison keeps the earliest angle on ties.
					if (deviation < bestDeviation)
					{
						bestDeviation = deviation;
						result = angle;
					}
				}
				return result;
			}
			return 0.0;
		}

		/// <summary>
		/// Scales node coordinates and bends so that the span between the extreme nodes fits box
		/// less half of those nodes' sizes. It then shifts the result to box's corner and returns
		/// the two factors. The factors are 1 and 1 when the span is too small, and 0 and 0 when SQ
		/// is 0.
		/// </summary>
		public static double[] ZFT(TWT graph, HM box)
		{
			double[] array = new double[2];
			if (graph.SQ != 0)
			{
				VE leftNode = null;
				VE rightNode = null;
				VE topNode = null;
				VE bottomNode = null;
				double minX = double.MaxValue;
				double minY = double.MaxValue;
				double maxX = double.MinValue;
				double maxY = double.MinValue;
				JD nodes = graph.CQ();
				while (nodes.L)
				{
					VE node = nodes.WT;
					TNT layout = graph.PZ(node);
					if (layout.G < minX)
					{
						minX = layout.G;
						leftNode = node;
					}
					if (layout.G + layout.U > maxX)
					{
						maxX = layout.G + layout.U;
						rightNode = node;
					}
					if (layout.I < minY)
					{
						minY = layout.I;
						topNode = node;
					}
					if (layout.I + layout.H > maxY)
					{
						maxY = layout.I + layout.H;
						bottomNode = node;
					}
					nodes.J();
				}
				// Extreme nodes are picked from each node's PZ rectangle, but the current span is
				// measured between those nodes' DZ and EZ values.
				HM current = new HM(HUZ.S(graph.DZ(leftNode)), HUZ.S(graph.EZ(topNode)), HUZ.S(graph.DZ(rightNode) - graph.DZ(leftNode)), HUZ.S(graph.EZ(bottomNode) - graph.EZ(topNode)));
				// Half of each extreme node's size is taken off the target so that the outer nodes
				// stay inside box.
				double leftInset = graph.SG(leftNode) / 2.0;
				double rightInset = graph.SG(rightNode) / 2.0;
				double topInset = graph.TG(topNode) / 2.0;
				double bottomInset = graph.TG(bottomNode) / 2.0;
				HM target = new HM(HUZ.S(box.S + leftInset), HUZ.S(box.T + rightInset), HUZ.S(box.Z - leftInset - rightInset), HUZ.S(box.Q - topInset - bottomInset));
				// Spans of 1 or less are not scaled, which also keeps the divisions below away
				// from zero.
				if (current.Z > 1 && current.Q > 1)
				{
					// For example, a span of 200 against a target of 100 gives a factor of 0.5.
					double factorX = (double)target.Z / (double)current.Z;
					double factorY = (double)target.Q / (double)current.Q;
					array[0] = factorX;
					array[1] = factorY;
					nodes = graph.CQ();
					while (nodes.L)
					{
						VE node = nodes.WT;
						// Multiplying the coordinates scales them about the origin, so the graph
						// also moves; the shift at the end realigns it.
						graph.GG(node, graph.DZ(node) * factorX, graph.EZ(node) * factorY);
						nodes.J();
					}
					GET points = new GET();
					KD edges = graph.BQ();
					while (edges.L)
					{
						TD edge = edges.IT;
						points.Clear();
						YB path = graph.WG(edge).Z();
						while (path.L)
						{
							AB bend = path.GT;
							points.F(new AB(bend.S * factorX, bend.T * factorY));
							path.J();
						}
						graph.CG(edge, new VB((HD)points));
						edges.J();
					}
					// The box is measured again after scaling, and IFT moves everything by the
					// offset to box's S and T.
					current = graph.YZ();
					double dx = box.S - current.S;
					double dy = box.T - current.T;
					IFT(graph, dx, dy);
					return array;
				}
				array[0] = 1.0;
				array[1] = 1.0;
				return array;
			}
			return array;
		}

		/// <summary>
		/// Shrinks and shifts the graph into the rectangle x, y, width, height, and only ever
		/// shrinks it. It returns unchanged as soon as any node exceeds the width or height. When
		/// scaling is needed, it runs a fresh JMZ in scaling mode without node-size changes.
		/// </summary>
		public static void GFT(TWT graph, double x, double y, double width, double height)
		{
			UM.IM area = new UM.IM(x, y, width, height);
			if (graph.VT != 0)
			{
				double minX = double.MaxValue;
				double minY = double.MaxValue;
				double maxX = double.MinValue;
				double maxY = double.MinValue;
				JD nodes = graph.CQ();
				while (nodes.L)
				{
					VE node = nodes.WT;
					// Nodes before the oversized one were only read, so leaving here keeps the
					// graph as it was.
					if (graph.SG(node) > width)
					{
						return;
					}
					if (graph.TG(node) > height)
					{
						return;
					}
					minX = Math.Min(minX, graph.DZ(node));
					minY = Math.Min(minY, graph.EZ(node));
					maxX = Math.Max(maxX, graph.DZ(node));
					maxY = Math.Max(maxY, graph.EZ(node));
					nodes.J();
				}
				// Midpoint of the range of node coordinates; the distances below are measured from
				// it.
				double centerX = minX + (maxX - minX) / 2.0;
				double centerY = minY + (maxY - minY) / 2.0;
				// From here on, width and height hold half extents, which is the room on each side
				// of that midpoint.
				width /= 2.0;
				height /= 2.0;
				double factorX = 1.0;
				double factorY = 1.0;
				nodes = graph.CQ();
				while (nodes.L)
				{
					VE node = nodes.WT;
					double distanceX = Math.Abs(centerX - graph.DZ(node));
					double distanceY = Math.Abs(centerY - graph.EZ(node));
					double roomX = width - graph.SG(node) / 2.0;
					double roomY = height - graph.TG(node) / 2.0;
					// Factors start at 1 and can only fall. For example, half width 50, node width
					// 20 and distance 80 give room 40 and factor 0.5. A node exactly on the
					// midpoint gives a positive infinite ratio when its room is positive, which
					// leaves the factor alone.
					factorX = Math.Min(factorX, roomX / distanceX);
					factorY = Math.Min(factorY, roomY / distanceY);
					nodes.J();
				}
				if (factorX < 1.0 || factorY < 1.0)
				{
					// The scaler has no pre-stage and scales about the box from graph.YZ(), not
					// about the midpoint computed above.
					JMZ scaler = new JMZ();
					scaler.NKT = AMZ.Z;
					scaler.MKT(factorX, factorY);
					scaler.CKT = false;
					scaler.GN(graph);
				}
				// Bounds are measured again after any scaling and drive the final shift.
				UM bounds = A.XKT.IT(graph, graph.CQ(), graph.BQ());
				if (!area.P(bounds))
				{
					A.XKT.GT(graph, graph.CQ(), area.UT - bounds.UT, area.HT - bounds.HT);
				}
			}
		}

		/// <summary>
		/// Adds dx and dy to every node coordinate and every bend; the source and target points of
		/// edges are left as they are.
		/// </summary>
		public static void IFT(TWT graph, double dx, double dy)
		{
			JD nodes = graph.CQ();
			while (nodes.L)
			{
				VE node = nodes.WT;
				graph.GG(node, graph.DZ(node) + dx, graph.EZ(node) + dy);
				nodes.J();
			}
			GET points = new GET();
			KD edges = graph.BQ();
			while (edges.L)
			{
				TD edge = edges.IT;
				points.Clear();
				YB path = graph.WG(edge).Z();
				while (path.L)
				{
					AB bend = path.GT;
					points.F(new AB(bend.S + dx, bend.T + dy));
					path.J();
				}
				graph.CG(edge, new VB((HD)points));
				edges.J();
			}
		}

		/// <summary>
		/// With T 0 and Q 100, a second coordinate of 30 becomes 70.
		/// </summary>
		private static AB MirrorPointVertically(AB point, HM box)
		{
			return new AB(point.S, 2 * box.T + box.Q - point.T);
		}

		/// <summary>
		/// With S 10 and Z 100, a first coordinate of 20 becomes 100.
		/// </summary>
		private static AB MirrorPointHorizontally(AB point, HM box)
		{
			return new AB(2 * box.S + box.Z - point.S, point.T);
		}

		/// <summary>
		/// Gathers the midpoint of each node's PZ rectangle and every point of each edge's PZ path
		/// into one UD. QFT then measures whatever GB.I returns for that list.
		/// </summary>
		private static UD CollectHullPoints(TWT graph)
		{
			UD points = new UD();
			JD nodes;
			for (nodes = graph.CQ(); nodes.L; nodes.J())
			{
				TNT layout = graph.PZ(nodes.WT);
				points.F((object)new AB(layout.G + layout.U / 2.0, layout.I + layout.H / 2.0));
			}
			KD edges;
			for (edges = graph.BQ(); edges.L; edges.J())
			{
				EWT path = graph.PZ(edges.IT);
				for (int i = 0; i < path.Z(); i++)
				{
					points.F((object)path.G(i));
				}
			}
			return GB.I(points);
		}

		/// <summary>
		/// Turns every point about the origin with the cos and sin formula and keeps only the width
		/// and height of their extent, so the choice of centre does not matter. With no points, the
		/// result is double.MinValue minus double.MaxValue, which is negative infinity.
		/// </summary>
		private static DB RotatedSize(UD points, double angle)
		{
			angle = GB.U(angle);
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;
			double cos = Math.Cos(angle);
			double sin = Math.Sin(angle);
			UB cursor = points.XT();
			while (cursor.L)
			{
				AB point = (AB)cursor.QT;
				double rotatedX = point.Z * cos - point.G * sin;
				double rotatedY = point.Z * sin + point.G * cos;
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
				cursor.J();
			}
			return new DB(maxX - minX, maxY - minY);
		}

		/// <summary>
		/// Core stage installed by JMZ's constructor. ZO defers to the base check, and TO runs the
		/// base GN, then runs a new SWZ whenever CHZ.QT returns false for the graph.
		/// </summary>
		private sealed class DefaultCoreStage : UP
		{
			public DefaultCoreStage()
			{
			}

			public override bool ZO(TWT graph)
			{
				return base.ZN(graph);
			}

			public override void TO(TWT graph)
			{
				base.GN(graph);
				if (!CHZ.QT(graph))
				{
					new SWZ().TO(graph);
				}
			}
		}
	}
}
