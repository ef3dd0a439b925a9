using System;
using System.Linq;
using zaldaNia.jalsaTro.Algorithms;


namespace A
{
	/// <summary>
	/// Static entry point; the private constructor below keeps it from being instantiated.
	/// </summary>
	internal class VAD
	{
		/// <summary>
		/// Tolerance used by every position and size comparison in GridData's validity checks.
		/// </summary>
		private const double Epsilon = 1E-06;
		private VAD()
		{
		}

		/// <summary>
		/// The first strategy that succeeds ends the call, and hider.H() runs on every return after
		/// the hider exists. nodeSizes can replace a node's own size with a size centered on the
		/// node. It is used only when the second soft attempt runs.
		/// </summary>
		public static void I(ZOQ graph, bool respectAffectedNodes, SOM stage, MQQ nodeSizes)
		{
			// Without a partition grid on the graph there is nothing to check or arrange.
			if (UMQ.MQ(graph) == null)
			{
				return;
			}
			if (stage != null)
			{
				// When a stage is given, UOM runs on the graph before the grid is read. It runs
				// again after the affected nodes are moved.
				new UOM((DTQ)null, stage).TX(graph);
			}
			// The hider must exist before GridData, because DetermineCell asks it which nodes it
			// covers when assigning cells.
			BOM hider = new BOM(graph);
			GridData grid = new GridData(graph, hider);
			// IsValid checks insets and minimum sizes. A grid that passes is left unchanged.
			if (grid.IsValid)
			{
				hider.H();
				return;
			}
			Context context = new Context(graph, hider, grid);
			// Strict attempt over all nodes. Line sizes start from their minimum sizes, and node
			// coordinates must be kept exactly.
			bool arranged = ArrangeGrid(context, null, true, false, null);
			if (arranged)
			{
				hider.H();
				return;
			}
			MQQ affectedNodes = graph.SQ(LAM.MS);
			if (respectAffectedNodes && affectedNodes != null)
			{
				// Soft attempt that keeps current sizes and places lines around only the nodes
				// that the LZM.F filter accepts.
				bool failed = !ArrangeGrid(context, LZM.F(affectedNodes), false, true, null);
				if (failed)
				{
					// Fallback that places lines around the other visible nodes, using nodeSizes.
					// Its result is not checked, because the affected nodes are moved into cells
					// right after.
					ArrangeGrid(context, new MovableNodeFilter(hider, affectedNodes), false, true, nodeSizes);
				}
				// nodeSizes is passed only when the fallback ran, so node bounds match the sizes
				// the lines were arranged for.
				MoveNodesIntoCells(context, affectedNodes, failed ? nodeSizes : null);
				if (stage != null)
				{
					new UOM((DTQ)null, stage).TX(graph);
				}
				hider.H();
				return;
			}
			// Last strategy when no affected-node map applies: grow each line to fit its cell
			// groups, then center every group in its cell.
			JIQ groups = CreateCellGroups(context);
			// Cells must be expanded before centers are read, because GetCellCenter uses the
			// positions that ExpandCells writes.
			ExpandCells(context, groups);
			HC cursor = groups.UQ();
			while (cursor.V)
			{
				CellGroup group = (CellGroup)cursor.DQ;
				OR center = GetCellCenter(group);
				// Passes the group's nodes with the offset that moves the group's inset-padded
				// center onto the cell center.
				SUQ.TQ(graph, group.Nodes.JD(), center.M - group.CenterX, center.T - group.CenterY);
				cursor.J();
			}
			hider.H();
		}

		/// <summary>
		/// Each line gets the larger of its minimum size and the widest or tallest group in it. The
		/// lines are then packed from 0 with no gaps. Example: column widths 30 and 50 give
		/// positions 0 and 30.
		/// </summary>
		private static void ExpandCells(Context context, JIQ groups)
		{
			GridData grid = context.Grid;
			ILine[] columns = grid.Columns;
			ILine[] rows = grid.Rows;
			double[] widths = new double[columns.Length];
			double[] heights = new double[rows.Length];
			for (int i = 0; i < rows.Length; i++)
			{
				heights[i] = rows[i].GetMinimumSize();
			}
			for (int i = 0; i < columns.Length; i++)
			{
				widths[i] = columns[i].GetMinimumSize();
			}
			HC cursor = groups.UQ();
			while (cursor.V)
			{
				CellGroup group = (CellGroup)cursor.DQ;
				int columnIndex = group.ColumnIndex;
				widths[columnIndex] = Math.Max(widths[columnIndex], group.Width);
				int rowIndex = group.RowIndex;
				heights[rowIndex] = Math.Max(heights[rowIndex], group.Height);
				cursor.J();
			}
			for (int i = 0; i < columns.Length; i++)
			{
				columns[i].SetSize(widths[i]);
				if (i == 0)
				{
					columns[i].SetPosition(0d);
				}
				else
				{
					columns[i].SetPosition(columns[i - 1].GetPosition() + widths[i - 1]);
				}
			}
			for (int i = 0; i < rows.Length; i++)
			{
				rows[i].SetSize(heights[i]);
				if (i == 0)
				{
					rows[i].SetPosition(0d);
				}
				else
				{
					rows[i].SetPosition(rows[i - 1].GetPosition() + heights[i - 1]);
				}
			}
		}

		/// <summary>
		/// Center of the cell's column and row span, read through the same fields that ColumnLine
		/// and RowLine use for position (IQ) and size (V).
		/// </summary>
		private static OR GetCellCenter(CellGroup group)
		{
			Cell cell = group.Cell;
			PMQ column = cell.Column;
			WMQ row = cell.Row;
			return new OR(column.IQ + column.V / 2d, row.IQ + row.V / 2d);
		}

		/// <summary>
		/// Lines on an axis are rearranged only when that axis fails its check. Rows are processed
		/// even when the columns fail, and the result is true only if both axes end up valid.
		/// </summary>
		private static bool ArrangeGrid(Context context, MQQ filter, bool strict, bool keepSizes, MQQ nodeSizes)
		{
			ZOQ graph = context.LayoutGraph;
			GridData grid = context.Grid;
			bool columnsValid = grid.AreColumnsValid(strict);
			if (!columnsValid)
			{
				columnsValid = ArrangeLines(grid.Columns, new ColumnAccess(context, nodeSizes), graph, filter, strict, keepSizes);
			}
			bool rowsValid = grid.AreRowsValid(strict);
			if (!rowsValid)
			{
				rowsValid = ArrangeLines(grid.Rows, new RowAccess(context, nodeSizes), graph, filter, strict, keepSizes);
			}
			return columnsValid && rowsValid;
		}

		/// <summary>
		/// Computes the extent of each line from the nodes that pass the filter. It then builds a
		/// network whose root edges pin those extents and solves it with MMQ.I. The resulting
		/// potentials give every line its position and size. It returns false when occupied lines
		/// overlap, when XQQ.Q reports on the network, or when any pinned coordinate cannot be kept
		/// exactly.
		/// </summary>
		private static bool ArrangeLines(ILine[] lines, ILineAccess access, ZOQ graph, MQQ filter, bool strict, bool keepSizes)
		{
			double[] minCoordinates = new double[lines.Length];
			double[] maxCoordinates = new double[lines.Length];
			for (int i = 0; i < lines.Length; i++)
			{
				// MaxValue and MinValue mark a line with no matching node. That sentinel is tested
				// again below.
				minCoordinates[i] = double.MaxValue;
				maxCoordinates[i] = double.MinValue;
			}
			LQQ nodes = graph.OD();
			while (nodes.V)
			{
				ADQ node = nodes.SQ;
				if (filter == null || filter.L(node))
				{
					int index = access.GetIndex(node);
					minCoordinates[index] = Math.Min(minCoordinates[index], access.GetMin(node));
					maxCoordinates[index] = Math.Max(maxCoordinates[index], access.GetMax(node));
				}
				nodes.J();
			}
			double lastMax = double.MinValue;
			// Every line from index 0 is compared, so the first occupied line sets lastMax; an
			// overlap is a later occupied line that starts before the previous occupied line ends.
			for (int i = 0; i < lines.Length; i++)
			{
				if (minCoordinates[i] < double.MaxValue)
				{
					if (lastMax > minCoordinates[i])
					{
						return false;
					}
					lastMax = maxCoordinates[i];
				}
			}
			zaldaNia.jalsaTro.Algorithms.Graph network = new zaldaNia.jalsaTro.Algorithms.Graph();
			NQQ lengths = PUM.T();
			NQQ costs = PUM.T();
			// Starts at 1 and grows by each soft edge's length. It later becomes the cost of every
			// root edge.
			int totalLength = 1;
			int slackCost = 1;
			ADQ root = network.PQ();
			// A chain of boundary nodes: edge i runs from the start of line i to its end, which is
			// also the start of line i + 1.
			WIQ[] lineEdges = new WIQ[lines.Length];
			ADQ previous = network.PQ();
			for (int i = 0; i < lines.Length; i++)
			{
				ILine line = lines[i];
				ADQ end = network.PQ();
				lineEdges[i] = network.OQ(previous, end);
				// With keepSizes, a line never asks for less than its current size. Example:
				// minimum size 20 and current size 35 give 35, rounded up by Math.Ceiling.
				double size = keepSizes ? Math.Max(line.GetMinimumSize(), line.GetSize()) : line.GetMinimumSize();
				int sizeLength = YEM.I(Math.Ceiling(size));
				if (strict)
				{
					lengths.J(lineEdges[i], sizeLength);
				}
				else
				{
					ADQ helper = network.PQ();
					WIQ sizeEdge = network.OQ(previous, helper);
					lengths.J(sizeEdge, sizeLength);
					totalLength += lengths.U(sizeEdge);
					WIQ slackEdge = network.OQ(end, helper);
					costs.J(slackEdge, slackCost);
				}
				// Only lines that contain matching nodes get pinned min and max nodes tied to the
				// root.
				if (minCoordinates[i] < double.MaxValue)
				{
					ADQ minNode = network.PQ();
					// The edge direction follows the sign of the coordinate. Example: min 12.6
					// gives root to minNode with length 12. Min -7.3 gives minNode to root with
					// length 7.
					WIQ minEdge = minCoordinates[i] >= 0d ? network.OQ(root, minNode) : network.OQ(minNode, root);
					lengths.J(minEdge, YEM.I(Math.Floor(Math.Abs(minCoordinates[i]))));
					WIQ leadingEdge = network.OQ(previous, minNode);
					if (strict)
					{
						lengths.J(leadingEdge, YEM.I(Math.Ceiling(line.GetLeadingInset())));
					}
					else
					{
						ADQ helper = network.PQ();
						WIQ insetEdge = network.OQ(previous, helper);
						lengths.J(insetEdge, YEM.I(Math.Ceiling(line.GetLeadingInset())));
						totalLength += lengths.U(insetEdge);
						WIQ slackEdge = network.OQ(minNode, helper);
						costs.J(slackEdge, slackCost);
					}
					ADQ maxNode = network.PQ();
					// Max values round up. Example: 40.2 gives length 41, so the pinned extent is
					// never narrower than the nodes.
					WIQ maxEdge = maxCoordinates[i] >= 0d ? network.OQ(root, maxNode) : network.OQ(maxNode, root);
					lengths.J(maxEdge, YEM.I(Math.Ceiling(Math.Abs(maxCoordinates[i]))));
					WIQ trailingEdge = network.OQ(maxNode, end);
					if (strict)
					{
						lengths.J(trailingEdge, YEM.I(Math.Ceiling(line.GetTrailingInset())));
					}
					else
					{
						ADQ helper = network.PQ();
						WIQ insetEdge = network.OQ(maxNode, helper);
						lengths.J(insetEdge, YEM.I(Math.Ceiling(line.GetTrailingInset())));
						totalLength += lengths.U(insetEdge);
						WIQ slackEdge = network.OQ(end, helper);
						costs.J(slackEdge, slackCost);
					}
				}
				previous = end;
			}
			if (XQQ.Q(network))
			{
				return false;
			}
			DQQ rootEdges = root.AQ();
			while (rootEdges.V)
			{
				// Every edge at the root costs totalLength, while each slack edge costs 1.
				costs.J(rootEdges.BQ, totalLength);
				rootEdges.J();
			}
			CQQ potentials = PUM.D();
			MMQ.I(network, potentials, costs, lengths);
			DQQ edges = root.AQ();
			while (edges.V)
			{
				// A root edge that is not tight means the solution moved a pinned node coordinate,
				// so the arrangement is rejected.
				if (!IsTight(edges.BQ, potentials, lengths))
				{
					return false;
				}
				edges.J();
			}
			// Potentials are shifted by the root's value so that coordinates are relative to the
			// root.
			int offset = potentials.U(root);
			for (int i = 0; i < lines.Length; i++)
			{
				ILine line = lines[i];
				WIQ edge = lineEdges[i];
				int start = potentials.U(edge.V) - offset;
				line.SetPosition(start);
				int stop = potentials.U(edge.J) - offset;
				line.SetSize(stop - start);
			}
			return true;
		}

		/// <summary>
		/// An edge is tight when the potential difference from its source (V) to its target (J)
		/// equals its assigned length.
		/// </summary>
		private static bool IsTight(WIQ edge, MQQ potentials, MQQ lengths)
		{
			return lengths.U(edge) == potentials.U(edge.J) - potentials.U(edge.V);
		}

		/// <summary>
		/// Bounds come from nodeSizes when it has an entry for the node, centered on
		/// graph.JM(node). Example: center (100, 50) and size 40×20 give x 80, y 40, width 40,
		/// height 20.
		/// </summary>
		private static UR GetNodeBounds(ADQ node, ZOQ graph, MQQ nodeSizes)
		{
			ER size = nodeSizes != null ? (ER)nodeSizes.O(node) : null;
			if (size == null)
			{
				return graph.TT(node);
			}
			OR center = graph.JM(node);
			return new UR(center.M - size.WQ / 2d, center.T - size.CQ / 2d, size.WQ, size.CQ);
		}

		/// <summary>
		/// Each visible node that passes the filter is moved into the inner bounds of its cell, or
		/// into the whole grid's bounds when it has no cell ID. Nodes that FQ already accepts stay
		/// where they are.
		/// </summary>
		private static void MoveNodesIntoCells(Context context, MQQ filter, MQQ nodeSizes)
		{
			ZOQ graph = context.LayoutGraph;
			BOM hider = context.Hider;
			GridData grid = context.Grid;
			UR gridBounds = grid.Bounds;
			LQQ nodes = graph.OD();
			while (nodes.V)
			{
				ADQ node = nodes.SQ;
				if (!hider.Z(node) && (filter == null || filter.L(node)))
				{
					UR nodeBounds = GetNodeBounds(node, graph, nodeSizes);
					UR innerBounds = grid.GetInnerBounds(node);
					UR cellBounds = innerBounds != null ? innerBounds : gridBounds;
					if (cellBounds != null && !cellBounds.FQ(nodeBounds))
					{
						double halfWidth = nodeBounds.WQ / 2d;
						double centerX = nodeBounds.XD + halfWidth;
						// For each axis: a node larger than the cell is centered in it, otherwise
						// it is shifted just enough to bring the overhanging edge inside. Example:
						// cell x from 0 to 100 and node x -10 with width 30 give centerX 15.
						if (cellBounds.WQ < nodeBounds.WQ)
						{
							centerX = cellBounds.XD + cellBounds.WQ / 2d;
						}
						else if (cellBounds.XD > nodeBounds.XD)
						{
							centerX = cellBounds.XD + halfWidth;
						}
						else if (cellBounds.XD + cellBounds.WQ < nodeBounds.XD + nodeBounds.WQ)
						{
							centerX = cellBounds.XD + cellBounds.WQ - halfWidth;
						}
						double halfHeight = nodeBounds.CQ / 2d;
						double centerY = nodeBounds.GD + halfHeight;
						if (cellBounds.CQ < nodeBounds.CQ)
						{
							centerY = cellBounds.GD + cellBounds.CQ / 2d;
						}
						else if (cellBounds.GD > nodeBounds.GD)
						{
							centerY = cellBounds.GD + halfHeight;
						}
						else if (cellBounds.GD + cellBounds.CQ < nodeBounds.GD + nodeBounds.CQ)
						{
							centerY = cellBounds.GD + cellBounds.CQ - halfHeight;
						}
						graph.BT(node, centerX, centerY);
					}
				}
				nodes.J();
			}
		}

		/// <summary>
		/// Creates one group per distinct cell, in the order cells are first seen. Every group
		/// receives at least one node.
		/// </summary>
		private static JIQ CreateCellGroups(Context context)
		{
			GridData grid = context.Grid;
			ZOQ graph = context.LayoutGraph;
			JIQ groups = new JIQ();
			CEM groupMap = new CEM();
			LQQ nodes = graph.OD();
			while (nodes.V)
			{
				ADQ node = nodes.SQ;
				Cell cell = grid.GetCell(node);
				// Cell compares and hashes by column and row, which lets nodes in the same cell
				// share one group.
				CellGroup group = (CellGroup)groupMap.L(cell);
				if (group == null)
				{
					group = new CellGroup(cell, graph);
					groupMap.Z(cell, group);
					groups.L(group);
				}
				group.Add(node);
				nodes.J();
			}
			return groups;
		}

		/// <summary>
		/// Accepts nodes that the hider does not cover and that are not in affectedNodes. The
		/// fallback arrangement uses it to fit lines around the other nodes.
		/// </summary>
		private sealed class MovableNodeFilter : EV
		{
			private readonly BOM hider;
			private readonly MQQ affectedNodes;

			public MovableNodeFilter(BOM hider, MQQ affectedNodes)
			{
				this.hider = hider;
				this.affectedNodes = affectedNodes;
			}

			public override bool L(object I)
			{
				return !hider.Z((ADQ)I) && !affectedNodes.L(I);
			}
		}

		/// <summary>
		/// Holds the graph, hider and grid shared by the helper methods and the axis adapters.
		/// </summary>
		private class Context
		{
			private readonly ZOQ graph;
			private readonly GridData grid;
			private readonly BOM hider;

			internal Context(ZOQ graph, BOM hider, GridData grid)
			{
				this.graph = graph;
				this.grid = grid;
				this.hider = hider;
			}

			public virtual ZOQ LayoutGraph
			{
				get { return graph; }
			}

			public virtual GridData Grid
			{
				get { return grid; }
			}

			public virtual BOM Hider
			{
				get { return hider; }
			}
		}

		/// <summary>
		/// Projects a node onto the x axis, using the column index and the HM/QT extent that
		/// AreColumnsValid also checks. When nodeSizes has an entry, the extent is its width
		/// centered at RM.
		/// </summary>
		private class ColumnAccess : ILineAccess
		{
			private readonly Context context;
			private readonly MQQ nodeSizes;

			internal ColumnAccess(Context context, MQQ nodeSizes)
			{
				this.context = context;
				this.nodeSizes = nodeSizes;
			}

			public virtual int GetIndex(ADQ node)
			{
				// L is the column's slot in GridData's columns array.
				return context.Grid.GetCell(node).Column.L;
			}

			public virtual double GetMin(ADQ node)
			{
				ER size = nodeSizes != null ? (ER)nodeSizes.O(node) : null;
				if (size != null)
				{
					return context.LayoutGraph.RM(node) - size.WQ / 2d;
				}
				return context.LayoutGraph.HM(node);
			}

			public virtual double GetMax(ADQ node)
			{
				ER size = nodeSizes != null ? (ER)nodeSizes.O(node) : null;
				if (size != null)
				{
					return context.LayoutGraph.RM(node) + size.WQ / 2d;
				}
				return context.LayoutGraph.HM(node) + context.LayoutGraph.QT(node);
			}
		}

		/// <summary>
		/// Y-axis counterpart of ColumnAccess, using YM/DT, VM and the entry's height.
		/// </summary>
		private class RowAccess : ILineAccess
		{
			private readonly Context context;
			private readonly MQQ nodeSizes;

			internal RowAccess(Context context, MQQ nodeSizes)
			{
				this.context = context;
				this.nodeSizes = nodeSizes;
			}

			public virtual int GetIndex(ADQ node)
			{
				return context.Grid.GetCell(node).Row.L;
			}

			public virtual double GetMin(ADQ node)
			{
				ER size = nodeSizes != null ? (ER)nodeSizes.O(node) : null;
				if (size != null)
				{
					return context.LayoutGraph.VM(node) - size.CQ / 2d;
				}
				return context.LayoutGraph.YM(node);
			}

			public virtual double GetMax(ADQ node)
			{
				ER size = nodeSizes != null ? (ER)nodeSizes.O(node) : null;
				if (size != null)
				{
					return context.LayoutGraph.VM(node) + size.CQ / 2d;
				}
				return context.LayoutGraph.YM(node) + context.LayoutGraph.DT(node);
			}
		}

		/// <summary>
		/// Wraps the graph's partition grid. Columns and rows go into arrays indexed by each line's
		/// L, so those indexes must be distinct and lie between 0 and count - 1. A Cell is computed
		/// for every node once, at construction.
		/// </summary>
		private class GridData
		{
			private readonly ZOQ graph;
			private readonly UMQ partitionGrid;
			private readonly BOM hider;
			private readonly MQQ cellIds;
			private readonly ILine[] columns;
			private readonly ILine[] rows;
			private readonly CQQ cells;

			internal GridData(ZOQ graph, BOM hider)
			{
				this.graph = graph;
				partitionGrid = UMQ.MQ(graph);
				this.hider = hider;
				cellIds = graph.SQ(UMQ.Q);
				JIQ columnList = partitionGrid.V;
				columns = new ILine[columnList.Count];
				HC columnCursor = columnList.UQ();
				while (columnCursor.V)
				{
					PMQ column = (PMQ)columnCursor.DQ;
					columns[column.L] = new ColumnLine(column);
					columnCursor.J();
				}
				JIQ rowList = partitionGrid.R;
				rows = new ILine[rowList.Count];
				HC rowCursor = rowList.UQ();
				while (rowCursor.V)
				{
					WMQ row = (WMQ)rowCursor.DQ;
					rows[row.L] = new RowLine(row);
					rowCursor.J();
				}
				cells = PUM.D();
				LQQ nodes = graph.OD();
				while (nodes.V)
				{
					ADQ node = nodes.SQ;
					cells.W(node, DetermineCell(node));
					nodes.J();
				}
			}

			public virtual ILine[] Columns
			{
				get { return columns; }
			}

			public virtual ILine[] Rows
			{
				get { return rows; }
			}

			/// <summary>
			/// Union of all column and row spans. It is null when the graph has no partition grid.
			/// </summary>
			public virtual UR Bounds
			{
				get
				{
					if (partitionGrid == null)
					{
						return null;
					}
					double minX = double.MaxValue;
					double maxX = double.MinValue;
					for (int i = 0; i < columns.Length; i++)
					{
						ILine column = columns[i];
						minX = Math.Min(minX, column.GetPosition());
						maxX = Math.Max(maxX, column.GetPosition() + column.GetSize());
					}
					double minY = double.MaxValue;
					double maxY = double.MinValue;
					for (int i = 0; i < rows.Length; i++)
					{
						ILine row = rows[i];
						minY = Math.Min(minY, row.GetPosition());
						maxY = Math.Max(maxY, row.GetPosition() + row.GetSize());
					}
					return new UR(minX, minY, maxX - minX, maxY - minY);
				}
			}

			/// <summary>
			/// Half-open span: a column at 0 with size 50 contains x = 0 but not x = 50.
			/// </summary>
			private static bool ContainsX(PMQ column, OR point)
			{
				return point.I >= column.IQ && point.I < column.IQ + column.V;
			}

			private static bool ContainsY(WMQ row, OR point)
			{
				return point.Q >= row.IQ && point.Q < row.IQ + row.V;
			}

			/// <summary>
			/// Takes the first column and first row whose spans contain the point. If none matches,
			/// it falls back to grid.W(0) and grid.U(0).
			/// </summary>
			private static Cell FindCell(OR point, UMQ grid)
			{
				PMQ foundColumn = grid.W(0);
				HC columnCursor = grid.V.UQ();
				while (columnCursor.V)
				{
					PMQ column = (PMQ)columnCursor.DQ;
					if (ContainsX(column, point))
					{
						foundColumn = column;
						break;
					}
					columnCursor.J();
				}
				WMQ foundRow = grid.U(0);
				HC rowCursor = grid.R.UQ();
				while (rowCursor.V)
				{
					WMQ row = (WMQ)rowCursor.DQ;
					if (ContainsY(row, point))
					{
						foundRow = row;
						break;
					}
					rowCursor.J();
				}
				return new Cell(foundColumn, foundRow);
			}

			public virtual Cell GetCell(ADQ node)
			{
				return (Cell)cells.O(node);
			}

			/// <summary>
			/// For a node that hider.Z accepts, the cell ID of the first node in hider.O(node) is
			/// used when that list is not flagged J and has an ID. Otherwise the node's own cell ID
			/// is used. A node with no ID is placed by its JM point.
			/// </summary>
			private Cell DetermineCell(ADQ node)
			{
				if (hider.Z(node))
				{
					UDQ innerNodes = hider.O(node);
					if (!innerNodes.J && cellIds.O(innerNodes.HD()) != null)
					{
						return new Cell((LMQ)cellIds.O(innerNodes.HD()));
					}
				}
				LMQ cellId = (LMQ)cellIds.O(node);
				if (cellId == null)
				{
					return FindCell(graph.JM(node), partitionGrid);
				}
				return new Cell(cellId);
			}

			/// <summary>
			/// Returns the cell span minus its insets. When the insets fill the whole span, a
			/// zero-size rectangle is placed in proportion to the insets. Example: column at 100
			/// with size 20 and insets 15 and 15 gives x = 110 and width 0.
			/// </summary>
			public virtual UR GetInnerBounds(ADQ node)
			{
				if (cellIds == null)
				{
					return null;
				}
				if (cellIds.O(node) == null)
				{
					return null;
				}
				LMQ cellId = (LMQ)cellIds.O(node);
				PMQ column = cellId.F;
				WMQ row = cellId.T;
				double width = Math.Max(0d, column.V - column.W - column.R);
				double height = Math.Max(0d, row.V - row.W - row.R);
				double x = width != 0d ? column.IQ + column.W : column.IQ + column.V * (column.W / (column.W + column.R));
				double y = height != 0d ? row.IQ + row.W : row.IQ + row.V * (row.W / (row.W + row.R));
				return new UR(x, y, width, height);
			}

			/// <summary>
			/// With checkInsets, each row must reach its minimum size and each node must stay
			/// inside its row's insets. Rows must always touch end to end within Epsilon, and every
			/// node with a cell ID must lie within its row.
			/// </summary>
			public virtual bool AreRowsValid(bool checkInsets)
			{
				if (partitionGrid == null)
				{
					return true;
				}
				if (checkInsets)
				{
					for (int i = 0; i < rows.Length; i++)
					{
						ILine row = rows[i];
						if (row.GetSize() + Epsilon < row.GetMinimumSize())
						{
							return false;
						}
					}
				}
				for (int i = 1; i < rows.Length; i++)
				{
					double position = rows[i].GetPosition();
					double previousPosition = rows[i - 1].GetPosition();
					double previousSize = rows[i - 1].GetSize();
					if (position + Epsilon < previousPosition)
					{
						return false;
					}
					if (Math.Abs(position - previousPosition - previousSize) > Epsilon)
					{
						return false;
					}
				}
				MQQ nodeCellIds = graph.SQ(UMQ.Q);
				LQQ nodes = graph.OD();
				while (nodes.V)
				{
					ADQ node = nodes.SQ;
					LMQ cellId = (LMQ)nodeCellIds.O(node);
					if (cellId != null)
					{
						WMQ row = cellId.T;
						double y = graph.YM(node);
						double start = row.IQ;
						double leadingInset = checkInsets ? row.W : 0d;
						double trailingInset = checkInsets ? row.R : 0d;
						if (start + leadingInset > y + Epsilon)
						{
							return false;
						}
						if (start + row.V - trailingInset + Epsilon < y + graph.DT(node))
						{
							return false;
						}
					}
					nodes.J();
				}
				return true;
			}

			/// <summary>
			/// Same checks as AreRowsValid, applied to columns and the nodes' x extents.
			/// </summary>
			public virtual bool AreColumnsValid(bool checkInsets)
			{
				if (partitionGrid == null)
				{
					return true;
				}
				if (checkInsets)
				{
					for (int i = 0; i < columns.Length; i++)
					{
						ILine column = columns[i];
						if (column.GetSize() + Epsilon < column.GetMinimumSize())
						{
							return false;
						}
					}
				}
				for (int i = 1; i < columns.Length; i++)
				{
					double position = columns[i].GetPosition();
					double previousPosition = columns[i - 1].GetPosition();
					double previousSize = columns[i - 1].GetSize();
					if (position + Epsilon < previousPosition)
					{
						return false;
					}
					if (Math.Abs(position - previousPosition - previousSize) > Epsilon)
					{
						return false;
					}
				}
				MQQ nodeCellIds = graph.SQ(UMQ.Q);
				LQQ nodes = graph.OD();
				while (nodes.V)
				{
					ADQ node = nodes.SQ;
					LMQ cellId = (LMQ)nodeCellIds.O(node);
					if (cellId != null)
					{
						PMQ column = cellId.F;
						double x = graph.HM(node);
						double start = column.IQ;
						double leadingInset = checkInsets ? column.W : 0d;
						double trailingInset = checkInsets ? column.R : 0d;
						if (start + leadingInset > x + Epsilon)
						{
							return false;
						}
						if (start + column.V - trailingInset + Epsilon < x + graph.QT(node))
						{
							return false;
						}
					}
					nodes.J();
				}
				return true;
			}

			public virtual bool IsValid
			{
				get { return AreColumnsValid(true) && AreRowsValid(true); }
			}
		}

		/// <summary>
		/// Adapts a row to ILine: IQ is the position, V the size, U the minimum size, and W and R
		/// the leading and trailing insets.
		/// </summary>
		private class RowLine : ILine
		{
			private readonly WMQ row;

			internal RowLine(WMQ row)
			{
				this.row = row;
			}

			public virtual double GetPosition()
			{
				return row.IQ;
			}

			public virtual double GetLeadingInset()
			{
				return row.W;
			}

			public virtual double GetTrailingInset()
			{
				return row.R;
			}

			public virtual void SetPosition(double position)
			{
				row.IQ = position;
			}

			public virtual double GetMinimumSize()
			{
				return row.U;
			}

			public virtual void SetSize(double size)
			{
				row.V = size;
			}

			public virtual double GetSize()
			{
				return row.V;
			}
		}

		/// <summary>
		/// Column counterpart of RowLine with the same field mapping.
		/// </summary>
		private class ColumnLine : ILine
		{
			private readonly PMQ column;

			internal ColumnLine(PMQ column)
			{
				this.column = column;
			}

			public virtual double GetPosition()
			{
				return column.IQ;
			}

			public virtual double GetLeadingInset()
			{
				return column.W;
			}

			public virtual double GetTrailingInset()
			{
				return column.R;
			}

			public virtual void SetPosition(double position)
			{
				column.IQ = position;
			}

			public virtual double GetMinimumSize()
			{
				return column.U;
			}

			public virtual void SetSize(double size)
			{
				column.V = size;
			}

			public virtual double GetSize()
			{
				return column.V;
			}
		}

		/// <summary>
		/// Identifies a cell by its column and row. Equality and hashing use only these two, and
		/// nulls are allowed.
		/// </summary>
		private class Cell
		{
			private readonly PMQ column;
			private readonly WMQ row;

			internal Cell(LMQ cellId)
			{
				column = cellId.F;
				row = cellId.T;
			}

			internal Cell(PMQ column, WMQ row)
			{
				this.column = column;
				this.row = row;
			}

			public virtual PMQ Column
			{
				get { return column; }
			}

			public virtual WMQ Row
			{
				get { return row; }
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
				Cell other = (Cell)o;
				if (column != null ? !column.Equals(other.column) : other.column != null)
				{
					return false;
				}
				if (row != null ? !row.Equals(other.row) : other.row != null)
				{
					return false;
				}
				return true;
			}

			public override int GetHashCode()
			{
				int hash = column != null ? column.GetHashCode() : 0;
				hash = 31 * hash + (row != null ? row.GetHashCode() : 0);
				return hash;
			}
		}

		/// <summary>
		/// Accumulates the bounding box of its nodes' TT bounds. Width and Height add the line's
		/// insets. Example: minX 10, maxX 50, insets 5 and 15 give Width 60 and CenterX 35.
		/// </summary>
		private class CellGroup
		{
			private readonly UDQ nodes;
			private readonly Cell cell;
			private readonly ZOQ graph;
			private double minX = double.MaxValue;
			private double maxX = -double.MaxValue;
			private double minY = double.MaxValue;
			private double maxY = -double.MaxValue;

			internal CellGroup(Cell cell, ZOQ graph)
			{
				this.cell = cell;
				nodes = new UDQ();
				this.graph = graph;
			}

			public virtual Cell Cell
			{
				get { return cell; }
			}

			public virtual UDQ Nodes
			{
				get { return nodes; }
			}

			public virtual void Add(ADQ node)
			{
				nodes.L(node);
				UR bounds = graph.TT(node);
				minX = Math.Min(minX, bounds.XD);
				maxX = Math.Max(maxX, bounds.XD + bounds.WQ);
				minY = Math.Min(minY, bounds.GD);
				maxY = Math.Max(maxY, bounds.GD + bounds.CQ);
			}

			public virtual int ColumnIndex
			{
				get { return cell.Column.L; }
			}

			public virtual int RowIndex
			{
				get { return cell.Row.L; }
			}

			public virtual double Width
			{
				get
				{
					PMQ column = cell.Column;
					return maxX - minX + column.W + column.R;
				}
			}

			public virtual double Height
			{
				get
				{
					WMQ row = cell.Row;
					return maxY - minY + row.W + row.R;
				}
			}

			public virtual double CenterX
			{
				get
				{
					PMQ column = cell.Column;
					return minX - column.W + Width / 2d;
				}
			}

			public virtual double CenterY
			{
				get
				{
					WMQ row = cell.Row;
					return minY - row.W + Height / 2d;
				}
			}
		}

		/// <summary>
		/// Gives ArrangeLines a node's line index and its extent on one axis.
		/// </summary>
		private interface ILineAccess
		{
			double GetMin(ADQ node);
			double GetMax(ADQ node);
			int GetIndex(ADQ node);
		}

		/// <summary>
		/// One grid line on either axis, read and written by the validity checks, the network
		/// solution and ExpandCells.
		/// </summary>
		private interface ILine
		{
			double GetLeadingInset();
			double GetTrailingInset();
			double GetPosition();
			void SetPosition(double position);
			double GetMinimumSize();
			void SetSize(double size);
			double GetSize();
		}
	}
}
