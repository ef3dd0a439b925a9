/*
 * Places a node's children alternately on two sides, optionally keeping the last child apart. ZJ
 * fixes each child's assignment before layout, either by alternating or from the provider under
 * VJ. HJ measures the children's SJ positions and stacks each side child against its side's bound
 * and bottom at leftRightDistance and upDownDistance. It drops the last child below the nearer of
 * the two stacks, then joins every child matrix into the node's matrix and resizes it to the
 * measured box. The nested comparer orders children by transformed position, and FQP answers the
 * side question from where a node sits relative to its parent.
 */
namespace A
{
	/// <summary>
	/// Places the children of a node alternately on two sides. The side of a child
	/// can also be given by a data provider registered under <c>VJ</c>.
	/// </summary>
    public class TQP : EBP
	{

		/// <summary>
		/// When true, the last child is assigned 0 and placed under both stacks instead of on a
		/// side; IP exposes it.
		/// </summary>
		private bool separateLastChild = true;
		private double leftRightDistance = 20.0;
		private double upDownDistance = 20.0;

		/// <summary>
		/// Instantiates a new instance with default settings. </summary>
		public TQP() : this(EBP.KBP.I)
		{
		}

		/// <summary>
		/// Instantiates a new instance using the specified orientation. </summary>
		/// <param name="direction"> the direction </param>
		public TQP(EBP.KBP direction) : base(direction)
		{
		}

		/// <summary>
		/// Key of the data provider that decides on which side each child is placed.
		/// </summary>
		public static readonly object VJ = "y.layout.tree.LeftRightPlacer.LEFT_RIGHT_DPKEY";

		/// <summary>
		/// Gets or sets the left-right distance between nodes.
		/// </summary>
		public virtual double DJ
		{
			get
			{
				return leftRightDistance;
			}
			set
			{
				leftRightDistance = value;
			}
		}


		/// <summary>
		/// Gets or sets the up-down distance between nodes.
		/// </summary>
		public virtual double RJ
		{
			get
			{
				return upDownDistance;
			}
			set
			{
				upDownDistance = value;
			}
		}


		/// <summary>
		/// Sets the base distance as well as the left-right and the up-down distance.
		/// </summary>
		public override double TJ
		{
			set
			{
				// For example, setting TJ to 30 leaves the base distance, DJ and RJ all at 30.
				base.TJ = value;
				DJ = value;
				RJ = value;
			}
		}


		public override void ZJ(RT node, BF assignmentMap)
		{
			// V is set only for the loop and is cleared in finally, even if the provider throws.
			V = (IXJ)node.F;
			try
			{
				int lastIndex = node.SJ - 1;
				int index = 0;
				bool firstSide = true;
				UF sideProvider = V.XJ(VJ);

				WM cell = node.BJ;
				while (cell != null)
				{
					RT child = cell.D;
					if (sideProvider != null)
					{
						// A provider decides the side for every child; without one the sides
						// alternate, starting with the first side.
						firstSide = sideProvider.K(child);
					}
					sbyte assignment;
					// For example, four children with no provider and separateLastChild true get
					// 1, 3, 1, 0; with separateLastChild false they get 1, 3, 1, 3.
					if (separateLastChild && index == lastIndex)
					{
						assignment = 0;
					}
					else if (firstSide)
					{
						assignment = 1;
					}
					else
					{
						assignment = 3;
					}
					firstSide = !firstSide;
					assignmentMap.D(child, GJ((RYP)assignment));
					index++;
					cell = cell.VJ;
				}
			}
			finally
			{
				V = null;
			}
		}

		protected override RYP OJ(RT node)
		{
			// Throws on any call; ZJ fills the assignment map itself without calling it.
			throw new System.InvalidOperationException("Should not be called");
		}

		protected override DQP HJ(RT node, RYP assignment)
		{
			DQP result = QJ(node);
			// A second matrix of the node itself; its bottom edge is where the side stacks start.
			DQP leafResult = QJ(node);
			if (node.SJ == 0)
			{
				ApplyPortAssignment(node, (sbyte)assignment, result);
				return result;
			}

			WM firstCell = node.BJ;
			// Returns without the port assignment that the leaf case applies.
			if (firstCell == null)
			{
				return result;
			}

			UF sideProvider = V.XJ(VJ);

			double maxTop = double.NegativeInfinity;
			double minX = double.PositiveInfinity;
			double minY = double.PositiveInfinity;
			double maxY = double.NegativeInfinity;

			WM cell = firstCell;
			// First pass: minX comes from O, and minY and maxY from P, of every SJ(cell); these
			// give the box later passed to H.
			while (cell != null)
			{
				FQ position = SJ(cell);
				if (minX > position.O)
				{
					minX = position.O;
				}
				if (minY > position.P)
				{
					minY = position.P;
				}
				if (maxY < position.P)
				{
					maxY = position.P;
				}
				cell = cell.VJ;
			}

			// Both bottoms start at the node's own Q(); first-side children are constrained
			// against minY and second-side children against maxY.
			JQ firstSideBottom = new JQ(double.MinValue, double.MaxValue, leafResult.Q());
			JQ secondSideBottom = new JQ(double.MinValue, double.MaxValue, leafResult.Q());
			JQ firstSideBound = new JQ(double.MinValue, double.MaxValue, minY);
			JQ secondSideBound = new JQ(double.MinValue, double.MaxValue, maxY);

			bool firstSide = true;
			int lastIndex = node.SJ - 1;
			int index = 0;
			ZF cursor = node.EJ();
			while (cursor.R)
			{
				WM childCell = cursor.HJ;
				RT child = childCell.D;
				if (sideProvider != null)
				{
					firstSide = sideProvider.K(child);
				}

				DQP childMatrix = AJ(child);

				if (separateLastChild && index == lastIndex)
				{
					// For example, a P of 50 and a U() of 30 give a dx of 20. Gaps of 40 and 25 to
					// the two bottoms with an upDownDistance of 20 give a dy of 5, and VJ(5) moves
					// the child by -5.
					double dx = SJ(childCell).P - childMatrix.U();
					childMatrix.LJ(dx);
					double firstGap = childMatrix.QJ(0, firstSideBottom);
					double secondGap = childMatrix.QJ(0, secondSideBottom);
					double dy = System.Math.Min(firstGap, secondGap) - upDownDistance;
					childMatrix.VJ(dy);
					ZOP.COP edgeRouting = BJ(childCell, childMatrix);
					childMatrix.W();
					edgeRouting.J();
				}
				else if (firstSide)
				{
					// Places the child against its side bound, fetches its edge routing and resets
					// the copy with W. It then places the child against that side's bottom before
					// the routing's J(), and KJ updates the bottom with the child's border 2, so
					// the next child on this side stacks after it.
					childMatrix.SJ(firstSideBound, leftRightDistance);
					ZOP.COP edgeRouting = BJ(childCell, childMatrix);
					edgeRouting.L(0);
					childMatrix.W();
					childMatrix.YJ(firstSideBottom, upDownDistance);
					edgeRouting.J();
					childMatrix.KJ(firstSideBottom);
					// The toggle matters only without a provider, because a provider overwrites
					// firstSide for every child.
					firstSide = !firstSide;
				}
				else
				{
					childMatrix.BJ(secondSideBound, leftRightDistance);
					ZOP.COP edgeRouting = BJ(childCell, childMatrix);
					edgeRouting.O(0);
					childMatrix.W();
					childMatrix.YJ(secondSideBottom, upDownDistance);
					edgeRouting.J();
					childMatrix.KJ(secondSideBottom);
					firstSide = !firstSide;
				}

				// maxTop keeps the largest S() of any child; it stays negative infinity only if
				// the cursor yields no child.
				maxTop = System.Math.Max(maxTop, childMatrix.S());
				// Joining commits both matrices.
				result.IJ(childMatrix);
				index++;
				cursor.D();
			}
			// For example, minY 0, maxY 100, minX 10 and maxTop 80 pass (0, 10, 100, 70).
			result.H(minY, minX, maxY - minY, maxTop - minX);
			ApplyPortAssignment(node, (sbyte)assignment, result);
			return result;
		}


		/// <summary>
		/// Add assignment to the model data of the specified modification
		/// matrix.
		/// </summary>
		private void ApplyPortAssignment(RT node, sbyte assignment, DQP matrix)
		{
			if (node.YJ == null)
			{
				return;
			}
			DBJ descriptor = KJ(node);
			ZOP.XOP ports = YJ(node, matrix);

			// Differs from the row placer's version: there is no closing call on index 1, and the
			// inner cases differ. Other assignment values change no ports before W.
			switch (assignment)
			{
				case 0:
					switch ((sbyte)descriptor.M)
					{
						case 4:
							ports.O(0, true);
							break;
						case 2:
							ports.J(0, true);
							ports.O(0, true);
							break;
						case 8:
							ports.P(0, true);
							break;
					}
					break;
				case 1:
					switch ((sbyte)descriptor.M)
					{
						case 1:
							ports.V(0, true);
							break;
						case 2:
							ports.J(0, true);
							break;
						case 8:
							ports.P(0, true);
							ports.V(1, true);
							break;
					}
					break;
				case 2:
					switch ((sbyte)descriptor.M)
					{
						case 1:
							ports.V(0, true);
							ports.P(1, true);
							break;
						case 2:
							ports.J(0, true);
							ports.O(1, true);
							break;
						case 8:
							ports.P(1, true);
							break;
						default:
							ports.O(1, true);
							break;
					}
					break;
				case 3:
					switch ((sbyte)descriptor.M)
					{
						case 1:
							ports.V(0, true);
							break;
						case 2:
							ports.J(0, true);
							break;
						case 4:
							ports.O(0, true);
							ports.V(0, true);
							break;
					}
					break;
			}
			matrix.W();
		}

		public virtual bool IP
		{
			get
			{
				return separateLastChild;
			}
			set
			{
				separateLastChild = value;
			}
		}


		public override System.Collections.IComparer FJ()
		{
			return new PositionComparer(this);
		}

		private sealed class PositionComparer : System.Collections.IComparer
		{
			private readonly TQP owner;

			public PositionComparer(TQP owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Sorts by the O component after owner.Q's transform: a positive O puts first before
			/// second, so an O of 15 returns -1, and an O of zero gives a tie.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				RT first = ((WM) o1).D;
				RT second = ((WM) o2).D;

				IXJ graph = (IXJ) first.F;
				FQ delta = new FQ(graph.FP(second) - graph.FP(first), graph.TP(second) - graph.TP(first));
				delta = EBP.VP(owner.Q, delta);
				if (delta.O == 0.0)
				{
					return 0;
				}
				if (delta.O > 0.0)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
		}

		public sealed class FQP : GA
		{
			private UF layouterProvider;

			public FQP(UF provider)
			{
				layouterProvider = provider;
			}

			/// <summary>
			/// Reads the parent through node.YJ.R and takes parent minus node layout coordinates;
			/// for example, parent (100, 50) and node (80, 90) give (20, -40) before the transform.
			/// It answers true only when the parent's provider value is an EBP and the transformed
			/// P is positive.
			/// </summary>
			public override bool K(object item)
			{
				RT node = (RT) item;
				RT parent = node.YJ.R;

				IXJ graph = (IXJ) node.F;
				IZJ nodeLayout = graph.BP(node);
				IZJ parentLayout = graph.BP(parent);
				FQ delta = new FQ(parentLayout.O - nodeLayout.O, parentLayout.H - nodeLayout.H);

				object value = layouterProvider.Q(parent);
				if (value is EBP)
				{
					EBP layouter = (EBP) value;
					delta = EBP.VP(layouter.MJ, delta);
					return delta.P > 0.0;
				}
				else
				{
					return false;
				}
			}
		}
	}
}
