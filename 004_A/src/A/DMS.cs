/*
 * Lays out a graph that carries a grid of columns and rows by running the core layouter once per
 * cell and then resizing the grid around the results. PF maps each top-level node, with its
 * descendants, to a QMS cell, and lists each distinct cell once in the order first found. For each
 * cell, MMS records the node set, padded size and center right after the core run. Column widths
 * and row heights grow to the largest padded size in them, positions follow as running sums, and
 * MMS.T then moves each cell's nodes to the center of its resized cell. Without a grid the core
 * layouter runs once on the whole graph.
 */
using YQ.YRE.P;
using YQ.YRE.L;
using YQ.YRE.WKE;
using OBE = YQ.YRE.WKE.VAC;
using FZE = YQ.YRE.WKE.GZE;
using KSE = YQ.YRE.WKE.QZE;
using MBE = YQ.YRE.WKE.BBC;
using REE = YQ.YRE.WKE.DZE;
using VDC = YQ.YRE.XKE.SAC;
using HY = YQ.YRE.K.MU;
using RY = YQ.YRE.K.IV;
using VSE = YQ.YRE.K.HY;
using RCE = YQ.YRE.P.BV;
using LCE = YQ.YRE.P.CV;
using IEE = YQ.YRE.P.FV;
using ACE = YQ.YRE.P.YH;
using JMC = YQ.YRE.P.ND;
using JU = YQ.YRE.P.P;
using VCE = YQ.YRE.P.TH;
using IAC = YQ.YRE.P.QC;
using CCE = YQ.YRE.P.HV;
using GCE = YQ.YRE.P.JC;
using HG = YQ.YRE.P.Q;
using JG = YQ.OQ.X.JG;
using YCE = YQ.OQ.X.YCE;
using ZMS = YQ.OQ.X.C.ZMS;
using CNS = YQ.OQ.X.C.CNS;
using GD = YQ.OQ.X.C.S;
using PD = YQ.OQ.X.C.P;
using TJC = YQ.YRE.P.V;
using DES = YQ.OQ.X.C.L;
using OIC = YQ.YRE.P.NU;
using RDC = YQ.OQ.X.C.HKE;
using LKC = YQ.OQ.X.C.L.G;
using AY = YQ.YRE.K.NG;
using IV = YQ.YRE.K.IV;
using TL = YQ.OQ.X.L.LMC;
using EJE = YQ.YRE.Q.LU.UC;
using SC = YQ.OQ.X.LC;
using DQ = YQ.OQ.Q;
namespace A
{
	/// <summary>
	/// Stage that wraps the core layouter AV and adds grid-cell placement around it.
	/// </summary>
	internal class DMS : JG
	{
		public DMS(YCE coreLayouter) : base(coreLayouter)
		{
		}

		// If true, nodes are put into the cell that holds their center
		private bool assignByLocation = true;

        public virtual bool S()
        {
            return assignByLocation;
        }

        public virtual void S(bool value)
        {
            assignByLocation = value;
        }

		/// <summary>
		/// Layout is possible only when a core layouter is set and it accepts the graph.
		/// </summary>
		public override bool RF(FZE graph)
		{
			YCE core = AV;
            return AV != null && core.RF(graph);
		}

		/// <summary>
		/// Builds the cell's rectangle from the column's and row's current start and size, so it
		/// reflects the grid before PF resizes it.
		/// </summary>
		private static AY CellBounds(LCE column, ACE row)
		{
			return new AY(column.BE, row.BE, column.O, row.O);
		}

		/// <summary>
		/// Returns the first cell of the list whose rectangle holds the location; if none does, the
		/// first cell of the list is used.
		/// </summary>
		private static DMS.QMS FindCellAt(RY location, DES cells)
		{
			HG cellIterator = cells.HE();
			while (cellIterator.I)
			{
				RCE.TCE pair = (RCE.TCE)cellIterator.Z();
				AY bounds = DMS.CellBounds(pair.T, pair.L);
				if (bounds.TE(location))
				{
					return new DMS.QMS(pair);
				}
			}
			return new DMS.QMS((RCE.TCE)cells.HE().Z());
		}

		/// <summary>
		/// Half-open test: a point on a column's right edge belongs to the next column, so adjacent
		/// columns never both match.
		/// </summary>
		private static bool Contains(LCE column, RY location)
		{
			return location.S >= column.BE && location.S < column.BE + column.O;
		}

		private static bool Contains(ACE row, RY location)
		{
			return location.P >= row.BE && location.P < row.BE + row.O;
		}

		/// <summary>
		/// Column and row are searched separately, and each falls back to index 0 when the point
		/// lies outside them all, so a point left of the grid but inside row 2 gets column 0 and
		/// row 2.
		/// </summary>
		private static DMS.QMS FindCell(RY location, VCE grid)
		{
			LCE column = grid.H(0);
			JU columnCursor = grid.O.JE();
			while (columnCursor.O)
			{
				LCE candidateColumn = (LCE)columnCursor.SE;
				if (DMS.Contains(candidateColumn, location))
				{
					column = candidateColumn;
					break;
				}
				columnCursor.G();
			}
			ACE row = grid.J(0);
			JU rowCursor = grid.U.JE();
			while (rowCursor.O)
			{
				ACE candidateRow = (ACE)rowCursor.SE;
				if (DMS.Contains(candidateRow, location))
				{
					row = candidateRow;
					break;
				}
				rowCursor.G();
			}
			return new DMS.QMS(column, row);
		}

		/// <summary>
		/// Precedence: a group takes the cell ID of the child returned by GS, if it has children
		/// and that child has an ID; next comes the node's own ID; last comes its location, or the
		/// first column and row when assignByLocation is false.
		/// </summary>
		private DMS.QMS DetermineCell(KSE node, FZE graph, VCE grid, OIC grouping)
		{
			OBE cellIds = graph.RE(VCE.P);
			if (grouping.D(node))
			{
				VSE children = grouping.Q(node);
				if (!children.G && cellIds.Q(children.GS()) != null)
				{
					RCE childCellId = (RCE)cellIds.Q(children.GS());
					return new DMS.QMS(childCellId.K, childCellId.R);
				}
			}
			RCE cellId = (RCE)cellIds.Q(node);
			if (cellId != null)
			{
				// Only IDs with T set are resolved by location, among the cells listed in L; other
				// IDs give their own column and row.
				if (this.assignByLocation && cellId.T)
				{
					return DMS.FindCellAt(graph.WC(node), cellId.L);
				}
				return new DMS.QMS(cellId.K, cellId.R);
			}
			if (this.assignByLocation)
			{
				return DMS.FindCell(graph.WC(node), grid);
			}
			return new DMS.QMS(grid.H(0), grid.J(0));
		}

		public override void PF(FZE graph)
		{
			VCE grid = VCE.CE(graph);
			if (grid == null)
			{
				TK(graph);
				return;
			}
			IEE nodeToCell = TJC.L();
			IAC knownCells = new IAC();
			MBE cells = new MBE();
			OIC grouping = new OIC(graph);
			REE topLevelNodes = grouping.Q(grouping.Z).OS();
			while (topLevelNodes.O)
			{
				KSE node = topLevelNodes.RE;
				DMS.QMS cell = this.DetermineCell(node, graph, grid, grouping);
				// knownCells.M deduplicates cells through QMS equality, so cells keeps each
				// column/row pair once.
				nodeToCell.H(node, cell);
				if (knownCells.M(cell))
				{
					cells.M(cell);
				}
				if (grouping.D(node))
				{
					// Descendants go to their group's cell, so the cell a child would get on its
					// own is not used.
					REE descendants = grouping.M(node).OS();
					while (descendants.O)
					{
						nodeToCell.H(descendants.RE, cell);
						descendants.G();
					}
				}
				topLevelNodes.G();
			}
			grouping.W();

			VDC cellGraph = new VDC(graph, nodeToCell);
			VAC cellLayouts = new VAC();
			JU cellCursor = cells.JE();
			while (cellCursor.O)
			{
				QMS cell = (DMS.QMS)cellCursor.SE;

				// Each MMS is built right after TK runs for its cell, so it records the node set
				// and bounds produced by that run.
				cellGraph.Q(cell);
				TK(graph);
				cellLayouts.D(cell, new DMS.MMS(cell, graph));
				cellCursor.G();
			}
			cellGraph.G();

			// Arrays are indexed by the M of each column and row, so M must lie in 0..Count-1;
			// they start from each one's J before cell sizes raise them.
			double[] columnWidths = new double[grid.O.Count];
			double[] rowHeights = new double[grid.U.Count];
			JU rowCursor = grid.U.JE();
			while (rowCursor.O)
			{
				ACE row = (ACE)rowCursor.SE;
				rowHeights[row.M] = row.J;
				rowCursor.G();
			}
			JU columnCursor = grid.O.JE();
			while (columnCursor.O)
			{
				LCE column = (LCE)columnCursor.SE;
				columnWidths[column.M] = column.J;
				columnCursor.G();
			}

			JU layoutCursor = cells.JE();
			while (layoutCursor.O)
			{
				MMS cellLayout = (DMS.MMS)cellLayouts.M(layoutCursor.SE);
				int columnIndex = cellLayout.L();
				columnWidths[columnIndex] = System.Math.Max(columnWidths[columnIndex], cellLayout.R());
				int rowIndex = cellLayout.P();
				rowHeights[rowIndex] = System.Math.Max(rowHeights[rowIndex], cellLayout.S());
				layoutCursor.G();
			}

			// Positions are running sums from 0: widths 30, 50, 20 give column starts 0, 30, 80.
			double[] columnPositions = new double[columnWidths.Length];
			for (int k = 0; k < columnWidths.Length - 1; k++)
			{
				columnPositions[k + 1] = columnPositions[k] + columnWidths[k];
			}
			double[] rowPositions = new double[rowHeights.Length];
			for (int l = 0; l < rowHeights.Length - 1; l++)
			{
				rowPositions[l + 1] = rowPositions[l] + rowHeights[l];
			}

			rowCursor = grid.U.JE();
			while (rowCursor.O)
			{
				ACE row = (ACE)rowCursor.SE;
				int n = row.M;
				row.BE = rowPositions[n];
				row.O = rowHeights[n];
				rowCursor.G();
			}
			columnCursor = grid.O.JE();
			while (columnCursor.O)
			{
				LCE column = (LCE)columnCursor.SE;
				int m = column.M;
				column.BE = columnPositions[m];
				column.O = columnWidths[m];
				columnCursor.G();
			}

			// Moving happens only after every row and column has its new start and size, since T
			// reads them.
			JU moveCursor = cells.JE();
			while (moveCursor.O)
			{
				MMS cellLayout = (DMS.MMS)cellLayouts.M(moveCursor.SE);
				cellLayout.T();
				moveCursor.G();
			}
		}

		/// <summary>
		/// Cell key for one column/row pair; equality and hash use both, so separate instances
		/// naming the same pair act as one key.
		/// </summary>
		internal class QMS
		{
			private readonly LCE column;

			private readonly ACE row;

			internal QMS(RCE.TCE S) : this(S.T, S.L)
			{
			}

			internal QMS(LCE S, ACE P)
			{
				column = S;
				row = P;
			}

			public virtual LCE S()
			{
				return column;
			}

			public virtual ACE P()
			{
				return row;
			}

			public override bool Equals(object o)
			{
				if (this == o)
				{
					return true;
				}
				if (o == null || GetType() != o.GetType())
				{
					return false;
				}
				DMS.QMS other = (DMS.QMS)o;
				if (column != null ? !column.Equals(other.column) : other.column != null)
				{
					return false;
				}
				if (row != null)
				{
					return row.Equals(other.row);
				}
				return other.row == null;
			}

			/// <summary>
			/// Standard 31-multiplier combination; a null column or row counts as 0.
			/// </summary>
			public override int GetHashCode()
			{
				int num = (column != null) ? column.GetHashCode() : 0;
				return 31 * num + ((row != null) ? row.GetHashCode() : 0);
			}
		}

		/// <summary>
		/// Per-cell result of a core run, used to size the grid and then move the nodes into place.
		/// </summary>
		internal class MMS
		{
			private readonly FZE graph;
			private readonly VSE nodes;
			private readonly DMS.QMS cell;
			private readonly double width;
			private readonly double height;
			private readonly RY originalCenter;

			internal MMS(DMS.QMS S, FZE P)
			{
				graph = P;
				cell = S;
				nodes = new VSE(P.IS());
				HY bounds = P.DC();
				LCE column = S.S();
				ACE row = S.P();
				// The column's H and U widen the bounds on the left and right, and the row's on
				// top and bottom: x bounds 10..60 with H=5 and U=5 give width 60 and center x 35.
				double minX = bounds.SE - column.H;
				double maxX = bounds.NE + column.U;
				width = maxX - minX;
				double minY = bounds.CE - row.H;
				double maxY = bounds.PE + row.U;
				height = maxY - minY;
				originalCenter = new RY((maxX + minX) / 2.0, (maxY + minY) / 2.0);
			}

			public virtual int L()
			{
				return cell.S().M;
			}

			public virtual int P()
			{
				return cell.P().M;
			}

			public virtual double R()
			{
				return width;
			}

			public virtual double S()
			{
				return height;
			}

			/// <summary>
			/// Shifts the recorded nodes by the distance from the old center to the cell's new
			/// center: a column at 30 with size 60 has center 60, so a center of 35 moves by +25.
			/// </summary>
			public virtual void T()
			{
				LCE column = cell.S();
				ACE row = cell.P();
				RY newCenter = new RY(column.BE + column.O / 2.0, row.BE + row.O / 2.0);
				EJE.NE(graph, nodes.OS(), newCenter.S - originalCenter.S, newCenter.P - originalCenter.P);
			}
		}
	}
}
