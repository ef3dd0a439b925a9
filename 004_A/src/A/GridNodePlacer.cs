/*
 * Arranges a node's children in rows: outgoing edges are sorted by the integer row a provider
 * gives each child node, and each child's shape is then pushed into place against a left and top
 * border. A new row begins below the lowest bottom of all earlier children, plus chl. A second
 * pass over the same sorted edges builds each edge path through a row point, a child point and a
 * parent point. Last, connector flags are set from P and the node's direction. PositionComparer
 * orders edges by the same row, then by transformed position.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
public class GridNodePlacer : NHC {
		/// <summary>
		/// A graph provider stored under this key maps child nodes to integer rows; without it,
		/// every child is in row 0.
		/// </summary>
		public static readonly Object GRID_DPKEY = "y.layout.tree.GridNodePlacer.GRID_DPKEY";
		
		private NHC.EHC ordering;
		
		public GridNodePlacer():this(NHC.SHC.S) { }
		
		public GridNodePlacer(NHC.SHC S):this(S,NHC.EHC.T) { }
		
		public GridNodePlacer(NHC.SHC S,NHC.EHC P):base(S) {
			ordering = P;
		}
		
		protected override KUC NE(KSE S)
		{
			return KUC.L;
		}
		
		protected override FYC PE(KSE S,KUC P)
		{
			FYC rectd = ZE(S);
			// When VE is zero, no children are placed and only the connector is configured.
			if (S.VE != 0)
			{
				//sort the children by their row, as given by the data provider
				OBE dataProvider = S.H.RE(GRID_DPKEY);
				OBE rowProvider;
				// With DefaultRowProvider, all children share row 0 and form a single row.
				if (dataProvider != null)
					rowProvider = dataProvider;
				else
					rowProvider = new DefaultRowProvider();
				S.BS(new RowComparer(rowProvider));
				rectd.CE(-rectd.Q() - chl);
				//place the children row by row
				double maxBottom = double.MinValue;
				// Edges are sorted by now, so row never decreases while the loop runs.
				int row = rowProvider.J(S.AE.G);
				QU leftBorder = mid(0d);
				QU topBorder = mid(0d);
				FYC firstChild = null;
				FYC lastChild = null;
				YBE ybe = S.JE();
				while (ybe.O)
				{
					ABE edge = ybe.PE;
					KSE child = edge.G;
					int childRow = rowProvider.J(child);
					// Example: for rows 0, 0, 1 the third child starts at the larger bottom of the
					// first two plus chl, with the left border reset to 0.
					if (childRow > row)
					{
						//start a new row below the previous ones
						topBorder = mid(maxBottom + chl);
						leftBorder = mid(0d);
					}
					row = childRow;
					FYC childShape = QE(child);
					if (firstChild == null)
						firstChild = childShape;
					lastChild = childShape;
					// The child is placed against topBorder and leftBorder, and leftBorder is then
					// updated over the child's start to end span, so later children in the row
					// keep clear of it.
					childShape.IE(topBorder, chl);
					double start = childShape.Z();
					childShape.F(3).K(0d, start, childShape.I());
					childShape.AE(leftBorder, chl);
					double end = childShape.I();
					leftBorder.F(0d, start, end);
					childShape.QE(leftBorder);
					childShape.KE();
					// maxBottom holds the largest bottom over all children placed so far, not just
					// those of the current row.
					maxBottom = Math.Max(maxBottom, childShape.Q());
					ybe.G();
				}
				ordering.Z(rectd, J, chl);
				rectd.KE();
				//create the edge paths
				maxBottom = double.MinValue;
				row = rowProvider.J(S.AE.G);
				topBorder = mid(0d);
				HFC.MFC parentPoint = new HFC.MFC(new RY(0d, topBorder.U - rectd.ES() / 2d - chl));
				HFC.MFC rowPoint = new HFC.MFC(new RY(0d, topBorder.U));
				// childPoint depends only on the first child's width, and all three points are
				// shared by every edge.
				HFC.MFC childPoint = new HFC.MFC(new RY(firstChild.H() / 2d, 0d));
				ybe = S.JE();
				while (ybe.O)
				{
					ABE edge = ybe.PE;
					KSE child = edge.G;
					FYC childShape = QE(child);
					int childRow = rowProvider.J(child);
					if (childRow > row)
					{
						rowPoint = new HFC.MFC(new RY(0d, topBorder.U + maxBottom + chl));
						row = childRow;
					}
					// Points are added in row, child, parent order before the path's flags are
					// set.
					HFC.DFC path = AE(edge, childShape);
					path.L(rowPoint);
					path.L(childPoint);
					path.L(parentPoint);
					path.T(1);
					path.R(2);
					path.T(3);
					path.T();
					maxBottom = Math.Max(maxBottom, childShape.Q());
					ybe.G();
				}
				rectd.BE(J);
				// firstChild stays null when the edge loop never ran, so this bounds adjustment is
				// skipped.
				if (firstChild != null)
				{
					QU border = new QU(Math.Min(rectd.H(), firstChild.I()), Math.Max(rectd.J(), lastChild.I()), firstChild.Z());
					rectd.OE(border);
				}
			}
			ConfigureConnector(S, (sbyte) P, rectd);
			return rectd;
		}

		/// <summary>
		/// Returns a border with unbounded ends (double.MinValue to double.MaxValue) at coordinate
		/// S.
		/// </summary>
		private QU mid(double S)
		{
			return new QU(double.MinValue, double.MaxValue, S);
		}

		public override IComparer FE()
		{
			return new PositionComparer(this);
		}
		
		/// <summary>
		/// Returns at once when IE is null. Otherwise the flags depend on P (0 to 3) and
		/// direction.J; combinations not listed set nothing, except P 2, which falls back to R(1).
		/// </summary>
		private void ConfigureConnector(KSE S,sbyte P,FYC L)
		{
			if (S.IE == null)
				return;
			RHE direction = ME(S);
			HFC.JFC dependencies = IE(S, L);
			switch (P)
			{
				case 0:
					switch ((sbyte) direction.J)
					{
						case 1:
						{
							dependencies.L(0, true);
							break;
						}
						case 2:
						{
							dependencies.P(0, true);
							break;
						}
						case 8:
						{
							dependencies.T(0, true);
							dependencies.L(1, true);
							break;
						}
					}
					break;
				case 1:
					switch ((sbyte) direction.J)
					{
						case 2:
						{
							dependencies.P(0, true);
							dependencies.R(0, true);
							break;
						}
						case 4:
						{
							dependencies.R(0, true);
							break;
						}
						case 8:
						{
							dependencies.T(0, true);
							break;
						}
					}
					break;
				case 2:
					switch ((sbyte) direction.J)
					{
						case 1:
						{
							dependencies.L(0, true);
							dependencies.T(1, true);
							break;
						}
						case 2:
						{
							dependencies.P(0, true);
							dependencies.R(1, true);
							break;
						}
						case 8:
						{
							dependencies.T(1, true);
							break;
						}
						default:
						{
							dependencies.R(1, true);
							break;
						}
					}
					break;
				case 3:
					switch ((sbyte) direction.J)
					{
						case 1:
						{
							dependencies.L(0, true);
							break;
						}
						case 2:
						{
							dependencies.P(0, true);
							break;
						}
						case 4:
						{
							dependencies.R(0, true);
							dependencies.L(0, true);
							break;
						}
					}
					break;
			}
			L.W();
		}
		
		public virtual NHC.EHC Ordering {
			get {
				return ordering;
			}
			set {
				ordering = value;
			}
		}

		private sealed class RowComparer : IComparer
		{
			private readonly OBE rowProvider;

			public RowComparer(OBE rowProvider)
			{
				this.rowProvider = rowProvider;
			}

			public int Compare(object o1, object o2)
			{
				KSE first = ((ABE) o1).G;
				KSE second = ((ABE) o2).G;
				int firstRow = rowProvider.J(first);
				int secondRow = rowProvider.J(second);
				// Children in the same row compare equal, so their order within a row is left to
				// the sort.
				if (firstRow != secondRow)
					return firstRow < secondRow ? -1 : 1;
				return 0;
			}
		}

		private sealed class PositionComparer : IComparer
		{
			private readonly GridNodePlacer placer;

			public PositionComparer(GridNodePlacer placer)
			{
				this.placer = placer;
			}

			public int Compare(object o1, object o2)
			{
				KSE first = ((ABE) o1).G;
				KSE second = ((ABE) o2).G;
				Graph graph = first.H;
				// The provider is looked up again for every comparison, from the first node's
				// graph.
				OBE dataProvider = graph.RE(GRID_DPKEY);
				OBE rowProvider;
				if (dataProvider != null)
					rowProvider = dataProvider;
				else
					rowProvider = new DefaultRowProvider();
				int firstRow = rowProvider.J(first);
				int secondRow = rowProvider.J(second);
				if (firstRow != secondRow)
					return firstRow < secondRow ? -1 : 1;
				// The graph must be an FZE; otherwise the cast throws InvalidCastException.
				FZE layoutGraph = (FZE) graph;
				layoutGraph.IC(first);
				layoutGraph.IC(second);
				// Both locations pass through NHC.SC with placer.Q before their S components are
				// compared.
				RY firstLocation = NHC.SC(placer.Q, new RY(layoutGraph.XC(first), layoutGraph.BN(first)));
				RY secondLocation = NHC.SC(placer.Q, new RY(layoutGraph.XC(second), layoutGraph.BN(second)));
				// Equal positions compare as 0, including when a node is compared with itself.
				if (firstLocation.S == secondLocation.S)
					return 0;
				return firstLocation.S < secondLocation.S ? -1 : 1;
			}
		}

		private sealed class DefaultRowProvider : PO
		{
			public DefaultRowProvider()
			{
			}

			public override int J(object item)
			{
				// Every item is given row 0.
				return 0;
			}
		}
	}
}
