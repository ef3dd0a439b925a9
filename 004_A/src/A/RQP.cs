/*
 * Lays out a node's children one after another: each child's matrix is pushed against two running
 * bounds spaced by chl, and then the configured arrangement places the group relative to the node.
 * After that, every child edge gets one shared routing offset, all matrices in M are joined into
 * the node's matrix, and the port assignment is applied. Leaves skip the stacking and only get the
 * port assignment.
 */
namespace A
{
	/// <summary>
	/// Places the subtrees of a node one after another.
	/// </summary>
    public class RQP : EBP
	{
		/// <summary>
		/// Given the node matrix, M and chl once the children are stacked; CV replaces it.
		/// </summary>
		private EBP.ABP arrangement;

		/**
		 * Instantiates a new instance with default settings. */
		public RQP() : this(EBP.KBP.I)
		{
		}

		/**
		 * Instantiates a new instance using the specified orientation. */
		/// @param direction the direction
		public RQP(EBP.KBP direction) : this(direction, EBP.ABP.P)
		{
		}


		/**
		 * Instantiates a new instance using the specified orientation and arrangement.*/
		/// @param direction the direction
		public RQP(EBP.KBP direction, EBP.ABP arrangement) : base(direction)
		{
			this.arrangement = arrangement;
		}

		public virtual EBP.ABP CV
		{
			set
			{
				arrangement = value;
			}
			get
			{
				return arrangement;
			}
		}

    protected override RYP OJ(RT node)
		{
			// Every node gets the same assignment, RYP.V.
			return RYP.V;
		}
    
		public virtual bool JP
		{
			set
			{
				useChannel = value;
			}
			get
			{
				return useChannel;
			}
		}

		/// <summary>
		/// When true, HJ shifts the node by an extra chl and sets the edge offset at upperBound
		/// alone, without subtracting half of the node's JV().
		/// </summary>
		private bool useChannel;

		protected override DQP HJ(RT node, RYP assignment)
		{
			DQP result = QJ(node); //this gives us a ModificationMatrix of the rectangle the node is occupying.
			if (node.SJ == 0)
			{
				ApplyPortAssignment(node, (sbyte)assignment, result);
				return result;
			}

			if (useChannel)
			{
				// For example, a Q() of 40 and a chl of 10 move the node by -50 with the channel
				// and by -40 without it.
				result.PJ(-result.Q() - chl);
			}
			else
			{
				result.PJ(-result.Q());
			}

			// Both bounds start unbounded at 0; each child is placed against them, and lowerBound
			// is then changed with the child's border, so the next child is placed after it.
			JQ lowerBound = new JQ(double.MinValue, double.MaxValue, 0.0);
			JQ upperBound = new JQ(double.MinValue, double.MaxValue, 0.0);
			DQP firstChild = null;
			DQP lastChild = null;
			ZF childCursor = node.EJ();
			while (childCursor.R)
			{
				WM childCell = childCursor.HJ;
				RT child = childCell.D;
				DQP childMatrix = AJ(child);
				if (firstChild == null)
				{
					firstChild = childMatrix;
				}
				lastChild = childMatrix;
				// The order matters. The child is placed against upperBound, then its S() and U()
				// are read and set on border 3, then it is placed against lowerBound, and that
				// bound is updated before ZJ commits the child's move.
				childMatrix.YJ(upperBound, chl);
				double top = childMatrix.S();
				childMatrix.L(3).H(0.0, top, childMatrix.U());
				childMatrix.BJ(lowerBound, chl);
				double left = childMatrix.U();
				lowerBound.L(0.0, top, left);
				childMatrix.AJ(lowerBound);
				childMatrix.ZJ();
				childCursor.D();
			}

			// Runs after every child is committed, so the arrangement works on their final
			// positions.
			arrangement.S(result, M, chl);
			result.ZJ();
			ZOP.LOP edgeOffset;
			if (useChannel)
			{
				edgeOffset = new ZOP.LOP(new FQ(0.0, upperBound.T));
			}
			else
			{
				// For example, upperBound.T of 100 and a node JV() of 30 give an offset of 85.
				edgeOffset = new ZOP.LOP(new FQ(0.0, upperBound.T - result.JV() / 2.0));
			}

			ZF edgeCursor = node.EJ();
			while (edgeCursor.R)
			{
				WM childCell = edgeCursor.HJ;
				RT child = childCell.D;
				DQP childMatrix = AJ(child);
				// Each edge gets the same offset and the same P, O and P calls on its routing.
				ZOP.COP edgeRouting = BJ(childCell, childMatrix);
				edgeRouting.V(edgeOffset);
				edgeRouting.P(1);
				edgeRouting.O(0);
				edgeRouting.P();
				edgeCursor.D();
			}

			// Joins every matrix held in M into the node's matrix, committing each.
			result.IJ(M);
			// When at least one child was visited, border 0 is widened to span from the smaller of
			// the node's F() and the first child's U() to the larger of M() and the last child's
			// U(), at the first child's S().
			if (firstChild != null)
			{
				JQ bounds = new JQ(System.Math.Min(result.F(), firstChild.U()), System.Math.Max(result.M(), lastChild.U()), firstChild.S());
				result.NJ(bounds);
			}
			ApplyPortAssignment(node, (sbyte)assignment, result);
			return result;
		}


		/**
		 * Add assignment to the model data of the specified modification
		 * matrix.
		 */
        private void ApplyPortAssignment(RT node, sbyte assignment, DQP matrix)
		{
		    // Nodes with a null YJ get no port changes, and W is not called for them.
		    if (node.YJ == null)
		    {
		        return;
		    }

		    DBJ descriptor = KJ(node);
            ZOP.XOP ports = YJ(node, matrix);

		    // The outer switch picks by assignment 0 to 3 and the inner one by descriptor.M; each
		    // assignment ends with one more call on index 1 (P, L, J or O). Other assignment
		    // values change no ports, but W still resets the copy.
		    switch (assignment)
		    {
		        case 0 :
		            switch ((sbyte) descriptor.M)
		            {
		                case 4 :
		                    ports.O(0, true);
		                    break;

		                case 2 :
		                    ports.J(0, true);
		                    ports.P(0, true);
		                    break;

		                case 8 :
		                    ports.P(0, true);
		                    break;
		            }
		            ports.P(1);
		            break;

		        case 1 :
		            switch ((sbyte) descriptor.M)
		            {
		                case 2 :
		                    ports.J(0, true);
		                    ports.P(0, true);
		                    ports.V(1, true);
		                    break;

		                case 4 :
		                    ports.O(0, true);
		                    ports.V(1, true);
		                    break;

		                case 8 :
		                    ports.P(0, true);
		                    ports.V(1, true);
		                    break;

		                default:
		                    ports.V(1, true);
		                    break;
		            }
		            ports.L(1);
		            break;

		        case 2 :
		            switch ((sbyte) descriptor.M)
		            {
		                case 2 :
		                    ports.J(0, true);
		                    ports.P(1, true);
		                    break;

		                case 4 :
		                    ports.O(0, true);
		                    ports.V(0, true);
		                    ports.P(1, true);
		                    break;

		                case 1 :
		                    ports.V(0, true);
		                    ports.P(1, true);
		                    break;

		                default:
		                    ports.P(1, true);
		                    break;
		            }
		            ports.J(1);
		            break;

		        case 3 :
		            switch ((sbyte) descriptor.M)
		            {
		                case 4 :
		                    ports.O(0, true);
		                    ports.V(1, true);
		                    break;

		                case 1 :
		                    ports.V(0, true);
		                    break;

		                case 2 :
		                    ports.J(0, true);
		                    break;
		            }
		            ports.O(1);
		            break;
		    }
        	matrix.W ();
		}
	}

}
