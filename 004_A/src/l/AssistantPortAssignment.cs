/*
 * Sets the ports of a node's edges. DR gives node.a a target port, and gives each edge from node.b
 * onward a source port along with its index in that list. The mode chooses between ni.be, the side
 * named by a port constraint, or spreading the source ports evenly along one border. offset fixes
 * the margin as a share of the gap between ports, and reversed mirrors the order.
 */
namespace l
{
	/// <summary>
	/// Assigns the ports of the edges at a node, either at the node center, according to
	/// the port constraints, or distributed along one side of the node.
	/// </summary>
	public class AssistantPortAssignment : Vi
	{
		private const sbyte ModeNone = 0;
		private const sbyte ModePortConstraint = 1;
		private const sbyte ModeDistributedNorth = 2;
		private const sbyte ModeDistributedSouth = 3;
		private const sbyte ModeDistributedEast = 4;
		private const sbyte ModeDistributedWest = 5;

		private sbyte mode;

		/// <summary>
		/// The distance between the node border and the first distributed port, relative
		/// to the gap between two ports.
		/// </summary>
		private double offset;

		private bool reversed;

		public AssistantPortAssignment() : this((nUV) ModeNone, 0.5)
		{
		}

		public AssistantPortAssignment(nUV pMode) : this(pMode, 0.5)
		{
		}

		public AssistantPortAssignment(nUV pMode, double pOffset)
		{
			mode = (sbyte) pMode;
			offset = pOffset;
			reversed = false;
		}

		public virtual void DR(pn connectedNodesLayout, DH node)
		{
			if (node.a != null)
			{
				AssignTargetPort(connectedNodesLayout, node, node.a);
			}
			int cnt = 0;
			for (Dp a = node.b; a != null; a = a.Q)
			{
				AssignSourcePort(connectedNodesLayout, node, a, cnt);
				++cnt;
			}
		}

		protected virtual void AssignTargetPort(pn layout, DH node, Dp edge)
		{
			se ln = layout.nQ(edge);
			switch (mode)
			{
				case ModePortConstraint:
				{
					sj constraint = GetTargetConstraint(layout, edge);
					// A constraint with l set leaves the port unchanged, and a missing constraint
					// or one with H gives ni.be. Otherwise J, e, g and any other constraint choose
					// the midpoint of the -height/2, +width/2, +height/2 or -width/2 border.
					if (constraint != null && constraint.l)
						return;
					if (constraint == null || constraint.H)
					{
						ln.b = ni.be;
						return;
					}
					pj nodeLayout = layout.nU(node);
					if (constraint.J)
						ln.b = new ni(0.0, -nodeLayout.A * 0.5);
					else if (constraint.e)
						ln.b = new ni(nodeLayout.d * 0.5, 0.0);
					else if (constraint.g)
						ln.b = new ni(0.0, nodeLayout.A * 0.5);
					else
						ln.b = new ni(-nodeLayout.d * 0.5, 0.0);
					break;
				}

				// Every mode except ModePortConstraint, the distributed modes included, puts the
				// target port at ni.be.
				default:
					ln.b = ni.be;
					break;
			}
		}

		protected virtual void AssignSourcePort(pn layout, DH node, Dp edge, int pOrder)
		{
			se assLayout = layout.nQ(edge);
			pj pLoc = layout.nU(node);
			double width = pLoc.d;
			double height = pLoc.A;

			// d comes from node.H, while pOrder counts edges. Under Reversed, dir is -1, which
			// mirrors the ports about the centre.
			int d = node.H;
			int dir = reversed ? -1 : 1;

			switch (mode)
			{
				case ModeNone:
					assLayout.I = ni.be;
					break;

				case ModePortConstraint:
				{
					sj constraint = GetSourceConstraint(layout, edge, pOrder);
					if (constraint != null && constraint.l)
						return;
					if (constraint == null || constraint.H)
					{
						assLayout.I = ni.be;
						return;
					}
					if (constraint.J)
						assLayout.I = new ni(0.0, -pLoc.A * 0.5);
					else if (constraint.e)
						assLayout.I = new ni(pLoc.d * 0.5, 0.0);
					else if (constraint.g)
						assLayout.I = new ni(0.0, pLoc.A * 0.5);
					else
						assLayout.I = new ni(-pLoc.d * 0.5, 0.0);
					break;
				}

				case ModeDistributedNorth:
				{
					// Example: width 100, d 3 and offset 0.5 give g = 16.67 and s = 33.33. The x
					// offsets for pOrder 0, 1 and 2 are then -33.33, 0 and 33.33 from the centre.
					double g = GetFirstDistance(width, d);
					double s = GetGap(width, d, g);
					assLayout.I = new ni(dir * (g + pOrder * s - width / 2), -height / 2);
					break;
				}

				case ModeDistributedSouth:
				{
					double g = GetFirstDistance(width, d);
					double s = GetGap(width, d, g);
					assLayout.I = new ni(dir * (g + pOrder * s - width / 2), height / 2);
					break;
				}

				case ModeDistributedEast:
				{
					double g = GetFirstDistance(height, d);
					double s = GetGap(height, d, g);
					assLayout.I = new ni(width / 2, dir * (g + pOrder * s - height / 2));
					break;
				}

				case ModeDistributedWest:
				{
					double g = GetFirstDistance(height, d);
					double s = GetGap(height, d, g);
					assLayout.I = new ni(-width / 2, dir * (g + pOrder * s - height / 2));
					break;
				}
			}
		}

		/// <summary>
		/// Calculates the distance from the node border to the first distributed port.
		/// </summary>
		protected virtual double GetFirstDistance(double pX, int pNum)
		{
			// With one port or fewer, the port sits at the midpoint. Otherwise the length holds
			// pNum - 1 gaps plus two margins, each offset times a gap, so offset 0 puts the outer
			// ports at the ends of the border.
			if (pNum <= 1)
				return pX * 0.5;
			return offset * (pX / (pNum - 1 + 2 * offset));
		}

		protected virtual double GetGap(double pX, int pNum, double pD)
		{
			// Returns 0 for one port, so pOrder adds nothing to the position. GetFirstDistance
			// explains the spacing rule.
			if (pNum <= 1)
				return 0;
			return (pX - 2 * pD) / (pNum - 1);
		}

		protected virtual sj GetSourceConstraint(pn layout, Dp edge, int index)
		{
			return sj.E(layout, edge);
		}

		protected virtual sj GetTargetConstraint(pn layout, Dp edge)
		{
			return sj.I(layout, edge);
		}

		public virtual nUV Mode
		{
			get { return (nUV) mode; }
			set { mode = (sbyte) value; }
		}

		public virtual double Offset
		{
			get { return offset; }
			set { this.offset = value; }
		}

		public virtual bool Reversed
		{
			get { return reversed; }
			set { reversed = value; }
		}
	}
}
