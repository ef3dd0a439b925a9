/*
 * Repairs a graph's layout so that its nodes fit the rows and columns of the grid that VCE.CE
 * finds on the graph. S first checks whether the grid already holds. If not, it tries to move and
 * resize the stripes through ArrangeStripes. ArrangeStripes builds an integer constraint graph,
 * ranks it with OSE.S, and rejects any result that would move a node. When that fails, S either
 * moves whole cell groups to the centers of resized stripes, or pushes marked nodes into their
 * cells after a looser arrangement. GridModel wraps the grid and caches each node's cell once, and
 * LayoutContext carries the graph, grid and grouping to the helpers.
 */
using System;

namespace A
{
	/// <summary>
	/// Holds only the static entry point S and its helpers; every nested type is private to it.
	/// </summary>
	internal class ZMS
	{
		/// <summary>
		/// Tolerance for the floating comparisons in the validity checks: a stripe 1E-07 short of
		/// its minimum, or a node 1E-07 past an edge, still counts as valid.
		/// </summary>
		private const double Epsilon = 1E-06;

		/// <summary>
		/// Private, and never called inside the class, so ZMS is used only through the static S.
		/// </summary>
		private ZMS()
		{
		}

		/// <summary>
		/// Does nothing unless VCE.CE finds a grid. coreLayouter, when given, runs through KZC
		/// before the grid is read, and on the sketch path runs once more after nodes move.
		/// nodeSizes maps nodes to LY sizes that stand in for their bounds in the fallback
		/// arrangement and when nodes are moved.
		/// </summary>
		public static void S(FZE graph, bool fromSketch, XIC coreLayouter, OBE nodeSizes)
		{
			if (VCE.CE(graph) == null)
			{
				return;
			}
			// Running the core layout first means the grid is checked against the new node
			// positions.
			if (coreLayouter != null)
			{
				new KZC((YCE)null, coreLayouter).PF(graph);
			}
			OIC grouping = new OIC(graph);
			// GridModel resolves every node's cell here, so node moves after this point do not
			// change which stripe a node counts for.
			GridModel grid = new GridModel(graph, grouping);
			// A grid that already passes the strict checks needs no change. grouping.W() is still
			// called on this exit, as on every exit after grouping is created.
			if (grid.IsConsistent)
			{
				grouping.W();
				return;
			}
			LayoutContext context = new LayoutContext(graph, grouping, grid);
			// First attempt: strict, every node counted, stripe sizes starting from their minimum
			// and node positions pinned. Success means only the stripes moved.
			bool arranged = ArrangeGrid(context, (OBE)null, true, false, (OBE)null);
			if (arranged)
			{
				grouping.W();
				return;
			}
			OBE markedNodes = graph.RE(LMC.NR);
			// Without sketch mode or marked nodes, nodes move instead of stripes, and each cell's
			// nodes move together as one block.
			if (!fromSketch || markedNodes == null)
			{
				MBE groups = CollectCellGroups(context);
				ResizeStripes(context, groups);
				JU cursor = groups.JE();
				while (cursor.O)
				{
					CellGroup group = (CellGroup)cursor.SE;
					RY center = GetCellCenter(group);
					// Shifts every node of the group by the offset between the cell center and the
					// center of the group's inset-padded box, so nodes keep their layout relative
					// to each other.
					EJE.NE(graph, group.Nodes.OS(), center.T - group.CenterX, center.R - group.CenterY);
					cursor.G();
				}
			}
			else
			{
				// Sketch path: a looser arrangement that counts only nodes accepted by
				// TDC.K(markedNodes). It keeps current stripe sizes as lower bounds and lets sizes
				// and insets give way at a cost.
				bool failed = !ArrangeGrid(context, TDC.K(markedNodes), false, true, (OBE)null);
				if (failed)
				{
					// Retry with nodes that are neither marked nor accepted by grouping.D, taking
					// their extents from nodeSizes where given.
					ArrangeGrid(context, (OBE)new FreeNodeFilter(grouping, markedNodes), false, true, nodeSizes);
				}
				// Marked nodes are then pushed into their cells; the nodeSizes overrides apply
				// only if the retry was needed.
				MoveNodesIntoCells(context, markedNodes, failed ? nodeSizes : null);
				if (coreLayouter != null)
				{
					new KZC((YCE)null, coreLayouter).PF(graph);
				}
			}
			grouping.W();
		}

		/// <summary>
		/// Gives every column and row the size of its widest or tallest group, never below the
		/// stripe's minimum, then lays the stripes end to end from 0. Example: minimums 30 and 40
		/// with groups of width 50 in column 0 and 20 in column 1 give sizes 50 and 40 at positions
		/// 0 and 50.
		/// </summary>
		private static void ResizeStripes(LayoutContext context, MBE groups)
		{
			GridModel grid = context.Grid;
			IStripe[] columns = grid.Columns;
			IStripe[] rows = grid.Rows;
			double[] columnSizes = new double[columns.Length];
			double[] rowSizes = new double[rows.Length];
			for (int i = 0; i < rows.Length; i++)
			{
				rowSizes[i] = rows[i].GetMinimumSize();
			}
			for (int i = 0; i < columns.Length; i++)
			{
				columnSizes[i] = columns[i].GetMinimumSize();
			}
			JU cursor = groups.JE();
			while (cursor.O)
			{
				CellGroup group = (CellGroup)cursor.SE;
				int columnIndex = group.ColumnIndex;
				// A group's Width and Height already include the stripe's leading and trailing
				// insets.
				columnSizes[columnIndex] = System.Math.Max(columnSizes[columnIndex], group.Width);
				int rowIndex = group.RowIndex;
				rowSizes[rowIndex] = System.Math.Max(rowSizes[rowIndex], group.Height);
				cursor.G();
			}
			for (int i = 0; i < columnSizes.Length; i++)
			{
				columns[i].SetSize(columnSizes[i]);
				if (i == 0)
				{
					columns[i].SetPosition(0.0);
				}
				else
				{
					// Cumulative positions make the stripes contiguous, which the validity checks
					// require.
					columns[i].SetPosition(columns[i - 1].GetPosition() + columnSizes[i - 1]);
				}
			}
			for (int i = 0; i < rowSizes.Length; i++)
			{
				rows[i].SetSize(rowSizes[i]);
				if (i == 0)
				{
					rows[0].SetPosition(0.0);
				}
				else
				{
					rows[i].SetPosition(rows[i - 1].GetPosition() + rowSizes[i - 1]);
				}
			}
		}

		/// <summary>
		/// Midpoint of the cell. BE is the value SetPosition writes and O the value SetSize writes,
		/// so this reads what ResizeStripes just set.
		/// </summary>
		private static RY GetCellCenter(CellGroup group)
		{
			Cell cell = group.Cell;
			LCE column = cell.Column;
			ACE row = cell.Row;
			return new RY(column.BE + column.O / 2.0, row.BE + row.O / 2.0);
		}

		/// <summary>
		/// Arranges columns, then rows, each only if it fails AreColumnsValid or AreRowsValid at
		/// this strictness. Rows are tried even after columns fail, so a call returning false may
		/// still have changed rows. Returns true only when both axes end valid.
		/// </summary>
		private static bool ArrangeGrid(LayoutContext context, OBE nodeFilter, bool strict, bool keepSizes, OBE nodeSizes)
		{
			FZE graph = context.Graph;
			GridModel grid = context.Grid;
			bool columnsValid = grid.AreColumnsValid(strict);
			if (!columnsValid)
			{
				IStripe[] columns = grid.Columns;
				ColumnAxis columnAxis = new ColumnAxis(context, nodeSizes);
				columnsValid = ArrangeStripes(columns, (IStripeAxis)columnAxis, graph, nodeFilter, strict, keepSizes);
			}
			bool rowsValid = grid.AreRowsValid(strict);
			if (!rowsValid)
			{
				IStripe[] rows = grid.Rows;
				RowAxis rowAxis = new RowAxis(context, nodeSizes);
				rowsValid = ArrangeStripes(rows, (IStripeAxis)rowAxis, graph, nodeFilter, strict, keepSizes);
			}
			if (!columnsValid)
			{
				return false;
			}
			return rowsValid;
		}

		/// <summary>
		/// Finds integer positions and sizes for one axis's stripes while keeping node coordinates.
		/// Returns false, leaving the stripes untouched, when that is impossible. nodeFilter limits
		/// which nodes count. strict makes sizes and insets hard minimum lengths; otherwise they
		/// are soft targets whose shortfall costs weight. keepSizes raises each target size to the
		/// current size.
		/// </summary>
		private static bool ArrangeStripes(IStripe[] stripes, IStripeAxis axis, FZE graph, OBE nodeFilter, bool strict, bool keepSizes)
		{
			// Per-stripe extent of the counted nodes; MaxValue left in minima marks a stripe with
			// no counted node.
			double[] minima = new double[stripes.Length];
			double[] maxima = new double[stripes.Length];
			for (int i = 0; i < stripes.Length; i++)
			{
				minima[i] = double.MaxValue;
				maxima[i] = double.MinValue;
			}
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (nodeFilter == null || nodeFilter.M(node))
				{
					// The index comes from the cell cached in GridModel, not from where the node
					// is now.
					int index = axis.GetIndex(node);
					minima[index] = System.Math.Min(minima[index], axis.GetMin(node));
					maxima[index] = System.Math.Max(maxima[index], axis.GetMax(node));
				}
				nodes.G();
			}
			// Node extents in consecutive occupied stripes must not overlap, because the stripes
			// cannot interleave.
			double lastMax = double.MinValue;
			// Example: nodes in stripe 0 spanning 0..40 and nodes in stripe 2 spanning 35..60 fail
			// here because 40 > 35; the empty stripe 1 between them is skipped.
			for (int i = 0; i < stripes.Length; i++)
			{
				if (minima[i] < double.MaxValue)
				{
					if (lastMax > minima[i])
					{
						return false;
					}
					lastMax = maxima[i];
				}
			}
			// Nodes: one origin, a chain of boundary nodes where stripe i runs from boundary i to
			// boundary i+1, and, per occupied stripe, nodes pinned to its node extent. An edge's
			// minimum length is later compared with the rank of its second node minus the rank of
			// its first.
			zaldaNia.jalsaTro.Algorithms.Graph constraints = new zaldaNia.jalsaTro.Algorithms.Graph();
			XBE minLengths = TJC.R();
			XBE weights = TJC.R();
			// lengthSum starts at 1 and grows by every soft minimum length. It becomes the weight
			// of every origin edge, so those edges weigh more than all soft lengths together.
			// Example: soft sizes 30 and 40 with no occupied stripes give 71.
			int lengthSum = 1;
			int weight = 1;
			KSE origin = constraints.IE();
			ABE[] stripeEdges = new ABE[stripes.Length];
			KSE start = constraints.IE();
			for (int i = 0; i < stripes.Length; i++)
			{
				IStripe stripe = stripes[i];
				KSE end = constraints.IE();
				stripeEdges[i] = constraints.ZE(start, end);
				// Target size is the minimum, or with keepSizes the larger of minimum and current
				// size, rounded up, so 12.2 becomes 13.
				double size = keepSizes ? System.Math.Max(stripe.GetMinimumSize(), stripe.GetSize()) : stripe.GetMinimumSize();
				int sizeLength = MAC.S(System.Math.Ceiling(size));
				if (strict)
				{
					minLengths.G(stripeEdges[i], sizeLength);
				}
				else
				{
					KSE sizeNode = constraints.IE();
					ABE sizeEdge = constraints.ZE(start, sizeNode);
					minLengths.G(sizeEdge, sizeLength);
					lengthSum += minLengths.J(sizeEdge);
					ABE sizeSlackEdge = constraints.ZE(end, sizeNode);
					weights.G(sizeSlackEdge, weight);
				}
				if (minima[i] < double.MaxValue)
				{
					KSE minNode = constraints.IE();
					// Pins minNode relative to origin, with the edge direction chosen by sign so
					// the length stays non-negative. Example: minimum 10.4 gives an
					// origin-to-minNode length of 10, and maximum 25.2 below gives 26, so for
					// positive values the integer span encloses the nodes.
					ABE minEdge = minima[i] >= 0.0 ? constraints.ZE(origin, minNode) : constraints.ZE(minNode, origin);
					minLengths.G(minEdge, MAC.S(System.Math.Floor(System.Math.Abs(minima[i]))));
					// Links the stripe start to the lowest node coordinate, with the leading inset
					// as a hard or soft length.
					ABE leadingEdge = constraints.ZE(start, minNode);
					if (strict)
					{
						minLengths.G(leadingEdge, MAC.S(System.Math.Ceiling(stripe.GetLeadingInset())));
					}
					else
					{
						KSE leadingNode = constraints.IE();
						ABE leadingInsetEdge = constraints.ZE(start, leadingNode);
						minLengths.G(leadingInsetEdge, MAC.S(System.Math.Ceiling(stripe.GetLeadingInset())));
						lengthSum += minLengths.J(leadingInsetEdge);
						ABE leadingSlackEdge = constraints.ZE(minNode, leadingNode);
						weights.G(leadingSlackEdge, weight);
					}
					KSE maxNode = constraints.IE();
					ABE maxEdge = maxima[i] >= 0.0 ? constraints.ZE(origin, maxNode) : constraints.ZE(maxNode, origin);
					minLengths.G(maxEdge, MAC.S(System.Math.Ceiling(System.Math.Abs(maxima[i]))));
					// Links the highest node coordinate to the stripe end, with the trailing inset
					// as a hard or soft length.
					ABE trailingEdge = constraints.ZE(maxNode, end);
					if (strict)
					{
						minLengths.G(trailingEdge, MAC.S(System.Math.Ceiling(stripe.GetTrailingInset())));
					}
					else
					{
						KSE trailingNode = constraints.IE();
						ABE trailingInsetEdge = constraints.ZE(maxNode, trailingNode);
						minLengths.G(trailingInsetEdge, MAC.S(System.Math.Ceiling(stripe.GetTrailingInset())));
						lengthSum += minLengths.J(trailingInsetEdge);
						ABE trailingSlackEdge = constraints.ZE(end, trailingNode);
						weights.G(trailingSlackEdge, weight);
					}
				}
				// This stripe's end boundary is the next stripe's start, which keeps the stripes
				// contiguous.
				start = end;
			}
			// When CEE.P holds for the constraint graph, no ranking is tried.
			if (CEE.P(constraints))
			{
				return false;
			}
			YBE originEdges = origin.ME();
			while (originEdges.O)
			{
				weights.G(originEdges.PE, lengthSum);
				originEdges.G();
			}
			IEE ranks = TJC.L();
			// OSE.S fills ranks for the constraint nodes from the weights and minimum lengths.
			OSE.S(constraints, ranks, (OBE)weights, (OBE)minLengths);
			originEdges = origin.ME();
			// Every origin edge must come out at exactly its minimum length, that is, each pinned
			// extent lands on its rounded coordinate. Otherwise nodes would have to move, and the
			// arrangement is rejected.
			while (originEdges.O)
			{
				if (!IsLengthSatisfied(originEdges.PE, (OBE)ranks, (OBE)minLengths))
				{
					return false;
				}
				originEdges.G();
			}
			// Ranks are shifted so origin is 0, which matches graph coordinates. Example: origin
			// rank 5 and a stripe from rank 5 to 45 give position 0 and size 40.
			int originRank = ranks.J(origin);
			for (int i = 0; i < stripes.Length; i++)
			{
				IStripe stripe = stripes[i];
				ABE stripeEdge = stripeEdges[i];
				int first = ranks.J(stripeEdge.O) - originRank;
				stripe.SetPosition(first);
				int last = ranks.J(stripeEdge.G) - originRank;
				stripe.SetSize(last - first);
			}
			return true;
		}

		/// <summary>
		/// True when the ranks give the edge exactly its minimum length.
		/// </summary>
		private static bool IsLengthSatisfied(ABE edge, OBE ranks, OBE lengths)
		{
			return lengths.J(edge) == ranks.J(edge.G) - ranks.J(edge.O);
		}

		/// <summary>
		/// With an LY size from nodeSizes, returns a box of that size centered on graph.WC(node);
		/// otherwise returns graph.PN(node). Example: center (100, 50) with HE 40 and UE 20 gives x
		/// 80 and y 40.
		/// </summary>
		private static AY GetNodeBounds(KSE node, FZE graph, OBE nodeSizes)
		{
			LY size = nodeSizes != null ? (LY)nodeSizes.Q(node) : null;
			if (size != null)
			{
				RY center = graph.WC(node);
				return new AY(center.T - size.HE / 2.0, center.R - size.UE / 2.0, size.HE, size.UE);
			}
			return graph.PN(node);
		}

		/// <summary>
		/// Moves nodes that pass nodeFilter and for which grouping.D is false, so that their box
		/// lies in their cell's inner area, or in the whole grid when they have no explicit cell
		/// id. Nodes whose box area.TE accepts stay put.
		/// </summary>
		private static void MoveNodesIntoCells(LayoutContext context, OBE nodeFilter, OBE nodeSizes)
		{
			FZE graph = context.Graph;
			OIC grouping = context.Grouping;
			GridModel grid = context.Grid;
			AY gridBounds = grid.Bounds;
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (!grouping.D(node) && (nodeFilter == null || nodeFilter.M(node)))
				{
					AY bounds = GetNodeBounds(node, graph, nodeSizes);
					AY cellBounds = grid.GetInnerCellBounds(node);
					AY area = cellBounds != null ? cellBounds : gridBounds;
					if (area != null && !area.TE(bounds))
					{
						double halfWidth = bounds.HE / 2.0;
						double centerX = bounds.KS + halfWidth;
						// Per axis, a node wider than the area is centered in it; otherwise it
						// shifts just enough to align with the side it crosses. Example: area x
						// 0..100 and node x 90..110 give center 90, so the node spans 80..100.
						if (area.HE < bounds.HE)
						{
							centerX = area.KS + area.HE / 2.0;
						}
						else if (area.KS > bounds.KS)
						{
							centerX = area.KS + halfWidth;
						}
						else if (area.KS + area.HE < bounds.KS + bounds.HE)
						{
							centerX = area.KS + area.HE - halfWidth;
						}
						double halfHeight = bounds.UE / 2.0;
						double centerY = bounds.FS + halfHeight;
						if (area.UE < bounds.UE)
						{
							centerY = area.FS + area.UE / 2.0;
						}
						else if (area.FS > bounds.FS)
						{
							centerY = area.FS + halfHeight;
						}
						else if (area.FS + area.UE < bounds.FS + bounds.UE)
						{
							centerY = area.FS + area.UE - halfHeight;
						}
						// An axis that already fit keeps its old center, since the default value
						// is the box's own center.
						graph.LN(node, centerX, centerY);
					}
				}
				nodes.G();
			}
		}

		/// <summary>
		/// Puts every node into exactly one group, keyed by its cached cell. VAC lookup relies on
		/// Cell's value equality, so nodes with the same column and row share a group; groups
		/// appear in order of their first node.
		/// </summary>
		private static MBE CollectCellGroups(LayoutContext context)
		{
			GridModel grid = context.Grid;
			FZE graph = context.Graph;
			MBE groups = new MBE();
			VAC groupOfCell = new VAC();
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				Cell cell = grid.GetCell(node);
				CellGroup group = (CellGroup)groupOfCell.M(cell);
				if (group == null)
				{
					group = new CellGroup(cell, graph);
					groupOfCell.D(cell, group);
					groups.M((object)group);
				}
				group.Add(node);
				nodes.G();
			}
			return groups;
		}

		/// <summary>
		/// Bundle of graph, grid and grouping, set once in the constructor and shared by the
		/// helpers.
		/// </summary>
		private class LayoutContext
		{
			private readonly FZE graph;

			private readonly GridModel grid;

			private readonly OIC grouping;

			internal LayoutContext(FZE graph, OIC grouping, GridModel grid)
			{
				this.graph = graph;
				this.grid = grid;
				this.grouping = grouping;
			}

			public virtual FZE Graph
			{
				get
				{
					return graph;
				}
			}

			public virtual GridModel Grid
			{
				get
				{
					return grid;
				}
			}

			public virtual OIC Grouping
			{
				get
				{
					return grouping;
				}
			}
		}

		/// <summary>
		/// Accepts nodes that are not marked and for which grouping.D is false; used for the
		/// sketch-path retry.
		/// </summary>
		private sealed class FreeNodeFilter : PO
		{
			private readonly OIC grouping;

			private readonly OBE markedNodes;

			public FreeNodeFilter(OIC grouping, OBE markedNodes)
			{
				this.grouping = grouping;
				this.markedNodes = markedNodes;
			}

			public override bool M(object S)
			{
				return !grouping.D((KSE)S) && !markedNodes.M(S);
			}
		}

		/// <summary>
		/// Horizontal view for ArrangeStripes. The index is the cached cell's column M. The extent
		/// runs from XC to XC plus SN, or with an LY override is YC plus or minus half its HE.
		/// </summary>
		private class ColumnAxis : IStripeAxis
		{
			private readonly LayoutContext context;

			private readonly OBE nodeSizes;

			internal ColumnAxis(LayoutContext context, OBE nodeSizes)
			{
				this.context = context;
				this.nodeSizes = nodeSizes;
			}

			public virtual int GetIndex(KSE node)
			{
				return context.Grid.GetCell(node).Column.M;
			}

			public virtual double GetMin(KSE node)
			{
				LY size = nodeSizes != null ? (LY)nodeSizes.Q(node) : null;
				if (size == null)
				{
					return context.Graph.XC(node);
				}
				return context.Graph.YC(node) - size.HE / 2.0;
			}

			public virtual double GetMax(KSE node)
			{
				LY size = nodeSizes != null ? (LY)nodeSizes.Q(node) : null;
				if (size == null)
				{
					return context.Graph.XC(node) + context.Graph.SN(node);
				}
				return context.Graph.YC(node) + size.HE / 2.0;
			}
		}

		/// <summary>
		/// Vertical view for ArrangeStripes. The index is the cached cell's row M. The extent runs
		/// from BN to BN plus CN, or with an LY override is OC plus or minus half its UE.
		/// </summary>
		private class RowAxis : IStripeAxis
		{
			private readonly LayoutContext context;

			private readonly OBE nodeSizes;

			internal RowAxis(LayoutContext context, OBE nodeSizes)
			{
				this.context = context;
				this.nodeSizes = nodeSizes;
			}

			public virtual int GetIndex(KSE node)
			{
				return context.Grid.GetCell(node).Row.M;
			}

			public virtual double GetMin(KSE node)
			{
				LY size = nodeSizes != null ? (LY)nodeSizes.Q(node) : null;
				if (size == null)
				{
					return context.Graph.BN(node);
				}
				return context.Graph.OC(node) - size.UE / 2.0;
			}

			public virtual double GetMax(KSE node)
			{
				LY size = nodeSizes != null ? (LY)nodeSizes.Q(node) : null;
				if (size == null)
				{
					return context.Graph.BN(node) + context.Graph.CN(node);
				}
				return context.Graph.OC(node) + size.UE / 2.0;
			}
		}

		/// <summary>
		/// Wraps the graph's VCE grid. The stripe arrays are filled at each stripe's M, so every M
		/// has to fall in 0..Count-1. Cells for all nodes are resolved once in the constructor and
		/// not updated afterwards.
		/// </summary>
		private class GridModel
		{
			private readonly FZE graph;

			private readonly VCE grid;

			private readonly OIC grouping;

			/// <summary>
			/// Node-to-RCE map from graph.RE(VCE.P); a node with an entry has an explicit cell.
			/// </summary>
			private readonly OBE cellIds;

			private readonly IStripe[] columns;

			private readonly IStripe[] rows;

			private readonly IEE cells;

			internal GridModel(FZE graph, OIC grouping)
			{
				this.graph = graph;
				grid = VCE.CE(graph);
				this.grouping = grouping;
				cellIds = graph.RE(VCE.P);
				MBE columnList = grid.O;
				columns = new IStripe[columnList.Count];
				JU cursor = columnList.JE();
				while (cursor.O)
				{
					LCE column = (LCE)cursor.SE;
					columns[column.M] = new ColumnStripe(column);
					cursor.G();
				}
				MBE rowList = grid.U;
				rows = new IStripe[rowList.Count];
				cursor = rowList.JE();
				while (cursor.O)
				{
					ACE row = (ACE)cursor.SE;
					rows[row.M] = new RowStripe(row);
					cursor.G();
				}
				cells = TJC.L();
				REE nodes = graph.IS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					cells.H(node, (object)DetermineCell(node));
					nodes.G();
				}
			}

			public virtual IStripe[] Columns
			{
				get
				{
					return columns;
				}
			}

			public virtual IStripe[] Rows
			{
				get
				{
					return rows;
				}
			}

			/// <summary>
			/// Union of all column and row extents, or null when there is no grid.
			/// </summary>
			public virtual AY Bounds
			{
				get
				{
					if (grid == null)
					{
						return null;
					}
					double minX = double.MaxValue;
					double maxX = double.MinValue;
					for (int i = 0; i < columns.Length; i++)
					{
						IStripe column = columns[i];
						minX = System.Math.Min(minX, column.GetPosition());
						maxX = System.Math.Max(maxX, column.GetPosition() + column.GetSize());
					}
					double minY = double.MaxValue;
					double maxY = double.MinValue;
					for (int i = 0; i < rows.Length; i++)
					{
						IStripe row = rows[i];
						minY = System.Math.Min(minY, row.GetPosition());
						maxY = System.Math.Max(maxY, row.GetPosition() + row.GetSize());
					}
					return new AY(minX, minY, maxX - minX, maxY - minY);
				}
			}

			/// <summary>
			/// Strict validity on both axes; S skips all work when this holds.
			/// </summary>
			public virtual bool IsConsistent
			{
				get
				{
					return AreColumnsValid(true) && AreRowsValid(true);
				}
			}

			/// <summary>
			/// Half-open test, so a point on the far edge belongs to the next column: a column at 0
			/// of size 50 contains 49.9 but not 50.
			/// </summary>
			private static bool Contains(LCE column, RY point)
			{
				return point.S >= column.BE && point.S < column.BE + column.O;
			}

			private static bool Contains(ACE row, RY point)
			{
				return point.P >= row.BE && point.P < row.BE + row.O;
			}

			/// <summary>
			/// Takes the first column and the first row containing the point. It falls back to
			/// grid.H(0) and grid.J(0) when none does, so a point outside the grid still gets a
			/// cell.
			/// </summary>
			private static Cell FindCell(RY point, VCE grid)
			{
				LCE column = grid.H(0);
				JU cursor = grid.O.JE();
				while (cursor.O)
				{
					LCE candidate = (LCE)cursor.SE;
					if (Contains(candidate, point))
					{
						column = candidate;
						break;
					}
					cursor.G();
				}
				ACE row = grid.J(0);
				cursor = grid.U.JE();
				while (cursor.O)
				{
					ACE candidate = (ACE)cursor.SE;
					if (Contains(candidate, point))
					{
						row = candidate;
						break;
					}
					cursor.G();
				}
				return new Cell(column, row);
			}

			public virtual Cell GetCell(KSE node)
			{
				return (Cell)cells.Q(node);
			}

			/// <summary>
			/// Order of choice: for a node accepted by grouping.D, the explicit cell of the first
			/// element of grouping.Q when children.G is false and that element has one; then the
			/// node's own explicit cell; then the cell holding the node's WC point.
			/// </summary>
			private Cell DetermineCell(KSE node)
			{
				if (grouping.D(node))
				{
					VSE children = grouping.Q(node);
					if (!children.G && cellIds.Q(children.GS()) != null)
					{
						return new Cell((RCE)cellIds.Q(children.GS()));
					}
				}
				RCE cellId = (RCE)cellIds.Q(node);
				if (cellId != null)
				{
					return new Cell(cellId);
				}
				return FindCell(graph.WC(node), grid);
			}

			/// <summary>
			/// Cell area minus insets, only for nodes with an explicit cell; null otherwise. When
			/// the insets fill the stripe, the area shrinks to zero width at a point split in the
			/// ratio of the insets. Example: a column at 100 of size 20 with insets 15 and 15 gives
			/// width 0 and x = 100 + 20 * 0.5 = 110.
			/// </summary>
			public virtual AY GetInnerCellBounds(KSE node)
			{
				if (cellIds == null || cellIds.Q(node) == null)
				{
					return null;
				}
				RCE cellId = (RCE)cellIds.Q(node);
				LCE column = cellId.K;
				ACE row = cellId.R;
				double width = System.Math.Max(0.0, column.O - column.H - column.U);
				double height = System.Math.Max(0.0, row.O - row.H - row.U);
				double x;
				if (width != 0.0)
				{
					x = column.BE + column.H;
				}
				else
				{
					double ratio = column.H / (column.H + column.U);
					x = column.BE + column.O * ratio;
				}
				double y;
				if (height != 0.0)
				{
					y = row.BE + row.H;
				}
				else
				{
					double ratio = row.H / (row.H + row.U);
					y = row.BE + row.O * ratio;
				}
				return new AY(x, y, width, height);
			}

			/// <summary>
			/// Strict mode first requires each row to reach its minimum size. Rows must be
			/// contiguous, and every node with an explicit cell must fit vertically in its row,
			/// inside the insets when strict. Example: a row at 0 of size 50 with insets 5 and 5
			/// accepts a strict node only within 5..45, and a loose one within 0..50.
			/// </summary>
			public virtual bool AreRowsValid(bool strict)
			{
				if (grid == null)
				{
					return true;
				}
				if (strict)
				{
					for (int i = 0; i < rows.Length; i++)
					{
						IStripe row = rows[i];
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
					// A gap or overlap above Epsilon fails: a previous row at 0..50 followed by
					// one at 50.5 fails.
					if (System.Math.Abs(position - previousPosition - previousSize) > Epsilon)
					{
						return false;
					}
				}
				OBE nodeCellIds = graph.RE(VCE.P);
				REE nodes = graph.IS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					RCE cellId = (RCE)nodeCellIds.Q(node);
					if (cellId != null)
					{
						ACE row = cellId.R;
						double nodeY = graph.BN(node);
						double rowY = row.BE;
						double leadingInset = strict ? (double)row.H : 0.0;
						double trailingInset = strict ? (double)row.U : 0.0;
						if (rowY + leadingInset > nodeY + Epsilon)
						{
							return false;
						}
						if (rowY + row.O - trailingInset + Epsilon < nodeY + graph.CN(node))
						{
							return false;
						}
					}
					nodes.G();
				}
				return true;
			}

			/// <summary>
			/// The same three checks as AreRowsValid, applied to columns and horizontal node
			/// extents.
			/// </summary>
			public virtual bool AreColumnsValid(bool strict)
			{
				if (grid == null)
				{
					return true;
				}
				if (strict)
				{
					for (int i = 0; i < columns.Length; i++)
					{
						IStripe column = columns[i];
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
					if (System.Math.Abs(position - previousPosition - previousSize) > Epsilon)
					{
						return false;
					}
				}
				OBE nodeCellIds = graph.RE(VCE.P);
				REE nodes = graph.IS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					RCE cellId = (RCE)nodeCellIds.Q(node);
					if (cellId != null)
					{
						LCE column = cellId.K;
						double nodeX = graph.XC(node);
						double columnX = column.BE;
						double leadingInset = strict ? (double)column.H : 0.0;
						double trailingInset = strict ? (double)column.U : 0.0;
						if (columnX + leadingInset > nodeX + Epsilon)
						{
							return false;
						}
						if (columnX + column.O - trailingInset + Epsilon < nodeX + graph.SN(node))
						{
							return false;
						}
					}
					nodes.G();
				}
				return true;
			}
		}

		/// <summary>
		/// Maps IStripe onto an LCE: BE is the position, O the size, J the minimum, H and U the
		/// insets. Setters write straight into the grid column.
		/// </summary>
		private class ColumnStripe : IStripe
		{
			private readonly LCE column;

			internal ColumnStripe(LCE column)
			{
				this.column = column;
			}

			public virtual double GetPosition()
			{
				return column.BE;
			}

			public virtual double GetLeadingInset()
			{
				return column.H;
			}

			public virtual double GetTrailingInset()
			{
				return column.U;
			}

			public virtual void SetPosition(double position)
			{
				column.BE = position;
			}

			public virtual double GetMinimumSize()
			{
				return column.J;
			}

			public virtual void SetSize(double size)
			{
				column.O = size;
			}

			public virtual double GetSize()
			{
				return column.O;
			}
		}

		/// <summary>
		/// Maps IStripe onto an ACE with the same field meanings as ColumnStripe; setters write
		/// straight into the grid row.
		/// </summary>
		private class RowStripe : IStripe
		{
			private readonly ACE row;

			internal RowStripe(ACE row)
			{
				this.row = row;
			}

			public virtual double GetPosition()
			{
				return row.BE;
			}

			public virtual double GetLeadingInset()
			{
				return row.H;
			}

			public virtual double GetTrailingInset()
			{
				return row.U;
			}

			public virtual void SetPosition(double position)
			{
				row.BE = position;
			}

			public virtual double GetMinimumSize()
			{
				return row.J;
			}

			public virtual void SetSize(double size)
			{
				row.O = size;
			}

			public virtual double GetSize()
			{
				return row.O;
			}
		}

		/// <summary>
		/// Column and row pair with value equality, so CollectCellGroups can use it as a map key.
		/// </summary>
		private class Cell
		{
			private readonly LCE column;

			private readonly ACE row;

			internal Cell(RCE cellId)
			{
				column = cellId.K;
				row = cellId.R;
			}

			internal Cell(LCE column, ACE row)
			{
				this.column = column;
				this.row = row;
			}

			public virtual LCE Column
			{
				get
				{
					return column;
				}
			}

			public virtual ACE Row
			{
				get
				{
					return row;
				}
			}

			public override bool Equals(object o)
			{
				if ((object)this == o)
				{
					return true;
				}
				if (o == null || GetType() != o.GetType())
				{
					return false;
				}
				Cell other = (Cell)o;
				if (column != null ? !column.Equals((object)other.column) : other.column != null)
				{
					return false;
				}
				if (row != null ? !row.Equals((object)other.row) : other.row != null)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Combines the hashes as 31 * column hash + row hash, consistent with Equals.
			/// </summary>
			public override int GetHashCode()
			{
				int hash = ((column != null) ? column.GetHashCode() : 0);
				return 31 * hash + ((row != null) ? row.GetHashCode() : 0);
			}
		}

		/// <summary>
		/// Nodes sharing one cell, plus the running bounding box of their PN bounds. The box starts
		/// inverted, so Width, Height and the centers mean something only after at least one Add.
		/// </summary>
		private class CellGroup
		{
			private readonly VSE nodes;

			private readonly Cell cell;

			private readonly FZE graph;

			private double minX = double.MaxValue;

			private double maxX = double.MinValue;

			private double minY = double.MaxValue;

			private double maxY = double.MinValue;

			internal CellGroup(Cell cell, FZE graph)
			{
				this.cell = cell;
				nodes = new VSE();
				this.graph = graph;
			}

			public virtual Cell Cell
			{
				get
				{
					return cell;
				}
			}

			public virtual VSE Nodes
			{
				get
				{
					return nodes;
				}
			}

			public virtual void Add(KSE node)
			{
				nodes.M((object)node);
				AY bounds = graph.PN(node);
				minX = System.Math.Min(minX, bounds.KS);
				maxX = System.Math.Max(maxX, bounds.KS + bounds.HE);
				minY = System.Math.Min(minY, bounds.FS);
				maxY = System.Math.Max(maxY, bounds.FS + bounds.UE);
			}

			public virtual int ColumnIndex
			{
				get
				{
					return cell.Column.M;
				}
			}

			public virtual int RowIndex
			{
				get
				{
					return cell.Row.M;
				}
			}

			public virtual double Width
			{
				get
				{
					LCE column = cell.Column;
					return maxX - minX + column.H + column.U;
				}
			}

			public virtual double Height
			{
				get
				{
					ACE row = cell.Row;
					return maxY - minY + row.H + row.U;
				}
			}

			public virtual double CenterX
			{
				get
				{
					LCE column = cell.Column;
					// Center of the box padded by the insets. Example: minX 10, maxX 50, H 5 and U
					// 3 give Width 48 and CenterX 10 - 5 + 24 = 29, the middle of 5..53.
					return minX - column.H + Width / 2.0;
				}
			}

			public virtual double CenterY
			{
				get
				{
					ACE row = cell.Row;
					// Same as CenterX, vertically, using the row's insets.
					return minY - row.H + Height / 2.0;
				}
			}
		}

		/// <summary>
		/// Common view of a column or row, so ArrangeStripes and ResizeStripes handle both axes
		/// alike.
		/// </summary>
		private interface IStripe
		{
			double GetLeadingInset();

			double GetTrailingInset();

			double GetPosition();

			void SetPosition(double position);

			double GetMinimumSize();

			void SetSize(double size);

			double GetSize();
		}

		/// <summary>
		/// Supplies ArrangeStripes with each node's stripe index and its extent along one axis.
		/// </summary>
		private interface IStripeAxis
		{
			double GetMin(KSE node);

			double GetMax(KSE node);

			int GetIndex(KSE node);
		}
	}
}
