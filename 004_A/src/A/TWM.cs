/*
 * Sets connector offsets relative to a node's centre. K sets the D offset of the node's incoming
 * edge, and O sets the S offset of each outgoing edge. The mode chooses between centre points,
 * side midpoints taken from edge constraints, and evenly spread points along one side. F runs K
 * once and then O for every child edge, passing its index.
 */
namespace A
{
	public class TWM:HEC
	{
		/// <summary>
		/// Mode 0 uses centres, 1 uses constraints, and 2 to 5 spread the points along a side;
		/// default(LTM) gives 0.
		/// </summary>
		private sbyte mode;
		private double ratio;
		private bool reversed;
		public TWM():this(default(LTM), 0.5){
		}
		public TWM(LTM mode):this(mode, 0.5){
		}
		public TWM(LTM mode, double ratio) {
			this.mode = (sbyte) mode;
			this.ratio = ratio;
			reversed = false;
		}
		public virtual void F(OFC graph, DBC node) {
			if (node.AC != null) {
				K(graph, node, node.AC);
			}
			int index = 0;
			for (KGC edge = node.FC; edge != null; edge = edge.YC) {
				O(graph, node, edge, index);
				index++;
			}
		}
		/// <summary>
		/// Only mode 1 consults a constraint; every other mode puts the incoming connector at the
		/// centre. A constraint with O set leaves the existing offset alone, and a null constraint
		/// or one with V set means the centre.
		/// </summary>
		protected virtual void K(OFC graph, DBC node, KGC edge) {
			HAC edgeLayout = graph.AM(edge);
			switch (mode) {
				case 1: 
					AWC constraint = J(graph, edge);
					if (constraint != null && constraint.O) {
						return;
					}
					if (constraint == null || constraint.V) {
						edgeLayout.D = SZ.I;
						return;
					}
					OAC nodeLayout = graph.FM(node);
					if (constraint.T) {
						edgeLayout.D = new SZ(0.0, - nodeLayout.H * 0.5);
					}
					else if (constraint.J) {
						edgeLayout.D = new SZ(nodeLayout.L * 0.5, 0.0);
					}
					else if (constraint.Z) {
						edgeLayout.D = new SZ(0.0, nodeLayout.H * 0.5);
					}
					else {
						edgeLayout.D = new SZ(- nodeLayout.L * 0.5, 0.0);
					}
					break;
				default: 
					edgeLayout.D = SZ.I;
					break;
			}
		}
		/// <summary>
		/// The constraint checks run T, J, Z, then fall through to the remaining side, giving
		/// half-height or half-width offsets. Modes 2 and 3 spread along the width at -h/2 and
		/// +h/2, and modes 4 and 5 along the height at +w/2 and -w/2. Reversed negates the spread
		/// coordinate, and mode values outside 0 to 5 change nothing.
		/// </summary>
		protected virtual void O(OFC graph, DBC node, KGC edge, int index) {
			HAC edgeLayout = graph.AM(edge);
			OAC nodeLayout = graph.FM(node);
			double width = nodeLayout.L;
			double height = nodeLayout.H;
			int childCount = node.DC;
			int direction = (reversed?- 1:1);
			double offset;
			double step;
			switch (mode) {
				case 0: 
					edgeLayout.S = SZ.I;
					return;
				case 1: 
					AWC constraint = Z(graph, edge, index);
					if (constraint != null && constraint.O) {
						return;
					}
					if (constraint == null || constraint.V) {
						edgeLayout.S = SZ.I;
						return;
					}
					if (constraint.T) {
						edgeLayout.S = new SZ(0.0, - nodeLayout.H * 0.5);
						return;
					}
					if (constraint.J) {
						edgeLayout.S = new SZ(nodeLayout.L * 0.5, 0.0);
						return;
					}
					if (constraint.Z) {
						edgeLayout.S = new SZ(0.0, nodeLayout.H * 0.5);
						return;
					}
					edgeLayout.S = new SZ(- nodeLayout.L * 0.5, 0.0);
					break;
				case 2: 
					// Example: width 100, three children and ratio 0.5 give an offset of 16.67 and
					// a step of 33.33, so the x offsets are -33.33, 0 and 33.33.
					offset = W(width, childCount);
					step = T(width, childCount, offset);
					edgeLayout.S = new SZ(direction * (offset + index * step - width / 2.0), - height / 2.0);
					return;
				case 3: 
					offset = W(width, childCount);
					step = T(width, childCount, offset);
					edgeLayout.S = new SZ(direction * (offset + index * step - width / 2.0), height / 2.0);
					return;
				case 4: 
					offset = W(height, childCount);
					step = T(height, childCount, offset);
					edgeLayout.S = new SZ(width / 2.0, direction * (offset + index * step - height / 2.0));
					return;
				case 5: 
					offset = W(height, childCount);
					step = T(height, childCount, offset);
					edgeLayout.S = new SZ(- width / 2.0, direction * (offset + index * step - height / 2.0));
					break;
			}
		}
		/// <summary>
		/// Margin before the first point is ratio times one unit of length/(count - 1 + 2*ratio),
		/// so the two margins together equal 2*ratio units and each gap is one unit. For one child
		/// or none it returns half the length, which centres the single point.
		/// </summary>
		protected virtual double W(double length, int count) {
			if (count <= 1) {
				return (length) * 0.5;
			}
			return this.ratio * (length / (count - 1 + 2 * (this.ratio)));
		}
		/// <summary>
		/// Zero for one child or none, which keeps every point at the offset.
		/// </summary>
		protected virtual double T(double length, int count, double offset) {
			if (count <= 1) {
				return 0;
			}
			return (length - 2 * offset) / (count - 1);
		}
		protected virtual AWC Z(OFC graph, KGC edge, int index) {
			return AWC.IC(graph, edge);
		}
		protected virtual AWC J(OFC graph, KGC edge) {
			return AWC.PC(graph, edge);
		}
		public virtual LTM Q {
			get {
				return (LTM) mode;
			}
			set {
				mode = (sbyte) value;
			}
		}
		public virtual double V {
			get {
				return ratio;
			}
			set {
				ratio = value;
			}
		}
		public virtual bool BC {
			get {
				return reversed;
			}
			set {
				reversed = value;
			}
		}
	}
}
