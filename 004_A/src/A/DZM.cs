using System;
using System.Collections;
namespace A
{
	public class DZM:LWM
	{
		private bool specialLastChild = true;
		private double verticalSpacing = 20.0;
		private double horizontalSpacing = 20.0;
		public DZM():this(LWM.UWM.G) {
		}
		public DZM(LWM.UWM orientation):base(orientation) {
		}
		/// <summary>
		/// Key for a graph map of per-child booleans; true selects placement 1 in HC and the left
		/// branch in EC, false selects placement 3 and the right branch.
		/// </summary>
		public static readonly object YC = (object) "y.layout.tree.LeftRightPlacer.LEFT_RIGHT_DPKEY";
		public virtual double GB {
			get {
				return verticalSpacing;
			}
			set {
				this.verticalSpacing = value;
			}
		}
		public virtual double VC {
			get {
				return horizontalSpacing;
			}
			set {
				this.horizontalSpacing = value;
			}
		}
		/// <summary>
		/// Setting the shared spacing also overwrites both the vertical and the horizontal spacing.
		/// </summary>
		public override double QC {
			set {
				base.QC = value;
				GB = value;
				VC = value;
			}
		}
		/// <summary>
		/// Placement codes are 0 for the last child when BM is on, otherwise alternating 1 and 3
		/// starting with 1; with three children and BM on they get 1, 3, 0. A map value replaces
		/// the running flag before it is used, and the flag flips after every child either way.
		/// </summary>
		public override void HC(DBC node, BCC placements) {
			I = (OFC) node.T;
			try {
				int last = node.DC - 1;
				int index = 0;
				bool left = true;
				GCC leftRight = I.LC(YC);
				for (KGC edge = node.FC; edge != null; edge = edge.YC) {
					DBC child = edge.Q;
					sbyte placement;
					if (leftRight != null) {
						left = leftRight.K(child);
					}
					if (specialLastChild && index == last) {
						placement = 0;
					}
					else if (!left) {
						placement = 3;
					}
					else {
						placement = 1;
					}
					left = !left;
					placements.Q(child, WC((ATM) placement));
					index++;
				}
			}
			finally {
				I = null;
			}
		}
		/// <summary>
		/// Placements come only from HC, so the per-node variant is rejected.
		/// </summary>
		protected override ATM PC(DBC node) {
			throw new System.InvalidOperationException("Should not be called");
		}
		protected override KZM EC(DBC node, ATM placement) {
			KZM shape = KC(node);
			// A second, untouched copy supplies the starting coordinate for both side borders.
			KZM emptyShape = KC(node);
			// For a leaf, ports are assigned on its shape, which is returned.
			if (node.DC == 0) {
				this.AssignPorts(node, (sbyte) placement, shape);
				return shape;
			}
			KGC firstEdge = node.FC;
			if (firstEdge == null) {
				return shape;
			}
			GCC leftRight = I.LC(YC);
			// minX, maxX and minY come from the child connector locations, while maxY is filled
			// from the placed child shapes in the second loop.
			double maxY = System.Double.NegativeInfinity;
			double minY = System.Double.PositiveInfinity;
			double minX = System.Double.PositiveInfinity;
			double maxX = System.Double.NegativeInfinity;
			for (KGC edge = firstEdge; edge != null; edge = edge.YC) {
				SZ location = DC(edge);
				if (minY > location.U) {
					minY = location.U;
				}
				if (minX > location.P) {
					minX = location.P;
				}
				if (maxX < location.P) {
					maxX = location.P;
				}
			}
			WT leftBorder = new WT(double.MinValue, double.MaxValue, emptyShape.F());
			WT rightBorder = new WT(double.MinValue, double.MaxValue, emptyShape.F());
			// Left children are aligned against the minX limit and right children against the maxX
			// limit, each with verticalSpacing.
			WT leftLimit = new WT(double.MinValue, double.MaxValue, minX);
			WT rightLimit = new WT(double.MinValue, double.MaxValue, maxX);
			bool left = true;
			int last = node.DC - 1;
			int index = 0;
			for (VGC cursor = node.TC(); cursor.J; cursor.Q()) {
				KGC edge = cursor.EC;
				DBC child = edge.Q;
				if (leftRight != null) {
					left = leftRight.K(child);
				}
				KZM childShape = OC(child);
				// The last child is first moved horizontally so its S() coordinate meets its
				// connector's x, then moved by the smaller of its distances to the two borders,
				// less horizontalSpacing.
				if (specialLastChild && index == last) {
					double dx = DC(edge).P - childShape.S();
					childShape.UC(dx);
					double leftDistance = childShape.KC(0, leftBorder);
					double rightDistance = childShape.KC(0, rightBorder);
					double dy = System.Math.Min(leftDistance, rightDistance) - horizontalSpacing;
					childShape.YC(dy);
					BHM.GHM connector = FC(edge, childShape);
					childShape.V();
					connector.M();
				}
				else if (left) {
					childShape.DC(leftLimit, this.verticalSpacing);
					BHM.GHM connector = FC(edge, childShape);
					connector.L(0);
					childShape.V();
					childShape.AC(leftBorder, horizontalSpacing);
					connector.M();
					childShape.NC(leftBorder);
					left = !left;
				}
				else {
					childShape.FC(rightLimit, this.verticalSpacing);
					BHM.GHM connector = FC(edge, childShape);
					connector.U(0);
					childShape.V();
					childShape.AC(rightBorder, horizontalSpacing);
					connector.M();
					childShape.NC(rightBorder);
					left = !left;
				}
				// maxY starts at negative infinity, so with at least one child it ends as the
				// largest D() of the placed child shapes.
				maxY = System.Math.Max(maxY, childShape.D());
				shape.BC(childShape);
				index++;
			}
			// Example: children at x 10 and 50, minimum y 5 and largest child D() 80 give R(10, 5,
			// 40, 75).
			shape.R(minX, minY, maxX - minX, maxY - minY);
			this.AssignPorts(node, (sbyte) placement, shape);
			return shape;
		}
		/// <summary>
		/// Does nothing for a node without an incoming edge (AC null). Otherwise the placement code
		/// and the constraint's W value 1, 2, 4 or 8 choose the port calls. Combinations not listed
		/// leave the ports untouched, except placement 2, whose default case calls U(1, true). The
		/// shape's V() runs after the switch.
		/// </summary>
		private void AssignPorts(DBC node, sbyte placement, KZM shape) {
			if (node.AC == null) {
				return;
			}
			AWC constraint = NC(node);
			BHM.CHM ports = AC(node, shape);
			switch (placement) {
				case 0: 
					switch ((int) constraint.W) {
						case 2: 
							ports.M(0, true);
							ports.U(0, true);
							break;
						case 4: 
							ports.U(0, true);
							break;
						case 8: 
							ports.P(0, true);
							break;
					}

					break;
				case 1: 
					switch ((int) constraint.W) {
						case 1: 
							ports.I(0, true);
							break;
						case 2: 
							ports.M(0, true);
							break;
						case 8: 
							ports.P(0, true);
							ports.I(1, true);
							break;
					}

					break;
				case 2: 
					switch ((int) constraint.W) {
						case 1: 
							ports.I(0, true);
							ports.P(1, true);
							break;
						case 2: 
							ports.M(0, true);
							ports.U(1, true);
							break;
						case 8: 
							ports.P(1, true);
							break;
						default: 
							ports.U(1, true);
							break;
					}

					break;
				case 3: 
					switch ((int) constraint.W) {
						case 1: 
							ports.I(0, true);
							break;
						case 2: 
							ports.M(0, true);
							break;
						case 4: 
							ports.U(0, true);
							ports.I(0, true);
							break;
					}

					break;
			}
			shape.V();
		}
		public virtual bool BM {
			get {
				return specialLastChild;
			}
			set {
				specialLastChild = value;
			}
		}
		public override System.Collections.IComparer JC() {
			return (System.Collections.IComparer) new ChildComparer(this);
		}
		/// <summary>
		/// Orders edges by their target nodes' coordinate difference after LWM.YM maps it for the
		/// placer's F. A positive U component returns -1, so the first target sorts earlier; a
		/// negative one returns 1, and equal values tie.
		/// </summary>
		private sealed class ChildComparer:System.Collections.IComparer {
			private readonly DZM placer;
			public ChildComparer(DZM placer) {
				this.placer = placer;
			}
			public int Compare(object o1, object o2) {
				DBC first = ((KGC) o1).Q;
				DBC second = ((KGC) o2).Q;
				OFC graph = (OFC) first.T;
				SZ delta = new SZ(graph.JM(second) - graph.JM(first), graph.QM(second) - graph.QM(first));
				delta = LWM.YM(this.placer.F, delta);
				if (delta.U == 0) {
					return 0;
				}
				else if (delta.U > 0) {
					return - 1;
				}
				else {
					return 1;
				}
			}
		}
		/// <summary>
		/// Filter that is true for a node when the parent-minus-node layout difference, mapped with
		/// the parent placer's ZC, has a positive P component. The node must have an incoming edge,
		/// and a parent whose placer in the map is not an LWM always yields false.
		/// </summary>
		public sealed class SZM:RJ {
			public SZM(GCC placers) {
				this.placers = placers;
			}
			private GCC placers;
			public override bool K(object item) {
				DBC node = (DBC) item;
				DBC parent = node.AC.J;
				OFC graph = (OFC) node.T;
				OAC nodeLayout = graph.FM(node);
				OAC parentLayout = graph.FM(parent);
				SZ delta = new SZ(parentLayout.U - nodeLayout.U, parentLayout.R - nodeLayout.R);
				object placer = this.placers.F(parent);
				if (placer is LWM) {
					LWM parentPlacer = (LWM) placer;
					delta = LWM.YM(parentPlacer.ZC, delta);
					return delta.P > 0;
				}
				return false;
			}
		}
	}
}
