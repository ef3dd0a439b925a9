/*
 * Rearranges the current coordinates of a graph by cutting the drawing along x into columns and
 * stacking those columns one below another. PF sorts begin and end events of every node and groups
 * nodes that overlap in x into blocks, and it only goes on when there is more than one block. It
 * then adds events for every edge point and sweeps them in CreateColumns to put nodes, closed
 * segments and still-open segments into columns, with the width taken from NW or found by
 * bisection toward CW. The later steps must run in this order: edge ends move to their nodes'
 * columns, long segments get bends, crossings get lanes, columns get offsets, and then edges are
 * rerouted and nodes moved. Each event records its column in a shared Column field, and every
 * CreateColumns run overwrites it.
 */
using System;
using System.Collections;

namespace A
{
	/// <summary> Distributes the nodes of a graph into columns found by a sweep along the x axis,
	/// stacks these columns and routes the edges that pass from one column to another.
	/// </summary>
	public class KDE : JG
	{
		/// <summary> Gets or sets the distance between parallel edge segments.</summary>
		public virtual double XG
		{
			get
			{
				return edgeSpacing;
			}
			
			set
			{
				edgeSpacing = value;
			}
			
		}
		
		/// <summary> Gets or sets whether the graph is transformed before and after the layout.</summary>
		public virtual bool BW
		{
			get
			{
				return transposed;
			}
			
			set
			{
				transposed = value;
			}
			
		}
		
		/// <summary> Gets or sets the minimum distance between two columns.</summary>
		public virtual double HY
		{
			get
			{
				return spacing;
			}
			
			set
			{
				spacing = value;
			}
			
		}
		
		/// <summary> Gets or sets whether every second column is placed mirrored.</summary>
		public virtual bool EW
		{
			get
			{
				return alternateDirection;
			}
			
			set
			{
				alternateDirection = value;
			}
			
		}
		
		/// <summary> Gets or sets whether the columns are built with the fixed column width
		/// instead of searching for the aspect ratio.</summary>
		public virtual bool SW
		{
			get
			{
				return useColumnWidth;
			}
			
			set
			{
				useColumnWidth = value;
			}
			
		}
		
		/// <summary>Determines the desired aspect ratio of the result.</summary>
		public virtual double CW
		{
			get
			{
				return aspectRatio;
			}
			
			set
			{
				aspectRatio = value;
			}
			
		}
		
		/// <summary>Determines the width used for the columns.</summary>
		public virtual double NW
		{
			get
			{
				return columnWidth;
			}
			
			set
			{
				columnWidth = value;
			}
			
		}
		
		private bool useColumnWidth;
		
		private bool transposed;
		
		/// <summary>
		/// spacing, edgeSpacing and the column width set the column length in CreateColumns and the
		/// gaps used in ArrangeColumns and AddDetourPoints.
		/// </summary>
		private double spacing = 10d;
		
		private bool alternateDirection = true;
		
		private double aspectRatio = 1d;
		
		private double columnWidth = 500d;
		
		internal double edgeSpacing = 5d;
		
		public KDE()
		{
		}
		
		public override bool RF(FZE graph)
		{
			// Layout is possible when no AV is set; otherwise AV.RF decides.
			return AV == null || AV.RF(graph);
		}
		
		public override void PF(FZE graph)
		{
			// AV.PF runs first, so the columns are cut from the coordinates that call leaves.
			if (AV != null)
			{
				AV.PF(graph);
			}
			// A null graph, or one whose BS is not positive, stops here after AV has run.
			if (graph == null || graph.BS <= 0)
			{
				return;
			}
			double ratio = aspectRatio;
			AJE rotation = null;
			AJE mirror = null;
			// With BW set, the graph is rotated and then mirrored before the sweep, and both are
			// undone in reverse order at the end. The target ratio is inverted to match, so CW 2
			// becomes 0.5.
			if (transposed)
			{
				rotation = new AJE(VME.Rotate);
				mirror = new AJE(VME.MirrorYAxis);
				rotation.HW(graph);
				mirror.HW(graph);
				ratio = 1d / aspectRatio;
			}
			HY graphBounds = graph.DC();
			// This is the ratio T/L of the current drawing. The column step runs only when the
			// fixed width is requested or the target ratio lies below this value.
			double currentRatio = (double)graphBounds.T / (double)graphBounds.L;
			IComparer comparer = new EventComparer();
			if (useColumnWidth || ratio < currentRatio)
			{
				// Holds one event chain per edge, indexed by edge.U. CreateEdgeEvents fills it, so
				// it is still empty during the block pass.
				EdgeEvent[][] chainList = new EdgeEvent[graph.ES][];
				MBE events = CreateNodeEvents(graph, chainList);
				events.XE(comparer);
				
				//list of the blocks of overlapping nodes
				DBE blocks = new IES();
				// depth counts nodes whose begin event has been passed but whose end event has
				// not. At equal X the comparer puts begin events first, so nodes that overlap or
				// touch in x end up in the same block.
				int depth = 0;
				double blockStart = ((ScanEvent)events.W).X;
				BlockEvent block = null;
				for (QEE cell = events.LE; cell != null; cell = cell.T())
				{
					NodeEvent nodeEvent = (NodeEvent)cell.K;
					if (nodeEvent.IsBegin)
					{
						if (depth == 0)
						{
							// A begin block event is placed at the first node of the block. Its
							// End is set when the block closes, so its GetEnd() spans the whole
							// block and CreateColumns never cuts inside it.
							events.J(block = new BlockEvent(nodeEvent.X, true), cell);
							blockStart = nodeEvent.X;
						}
						depth++;
					}
					else
					{
						depth--;
						if (depth == 0)
						{
							block.End = nodeEvent.X;
							block = null;
							// Continuing from the cell that O returns keeps the inserted block end
							// event out of the NodeEvent cast at the top of the loop.
							cell = events.O(new BlockEvent(nodeEvent.X, false), cell);
							blocks.M((object)new double[] { blockStart, nodeEvent.X });
						}
					}
				}
				
				// With a single block there is nothing to stack, so the graph keeps its
				// coordinates apart from undoing the transposition.
				if (blocks.Count > 1)
				{
					// Edge events are added only after the block pass, and the list is sorted
					// again so that edge and node events interleave by X.
					CreateEdgeEvents(graph, chainList, events);
					events.XE(comparer);
					
					ColumnData[] nodeColumns = new ColumnData[graph.XE];
					ColumnData[] columns;
					if (useColumnWidth)
					{
						columns = CreateColumns(events, chainList, nodeColumns, columnWidth);
					}
					else
					{
						columns = CreateColumnsForRatio(events, chainList, nodeColumns, ratio);
					}
					
					// Each step depends on the ones before it. Ends need their node columns before
					// SplitLongEdges measures index gaps, crossings need the split chains, lanes
					// need the crossings, ArrangeColumns needs the lane-extended bounds, and
					// RouteEdges and PlaceNodes read the resulting offsets.
					AssignEdgeEndsToColumns(graph, nodeColumns, chainList);
					SplitLongEdges(graph, chainList, columns);
					CollectColumnCrossings(graph, chainList);
					AssignLanes(columns);
					ArrangeColumns(columns);
					RouteEdges(graph, chainList, columns, nodeColumns);
					PlaceNodes(columns, graph);
					new IHE().PF(graph);
				}
			}
			// Mirror is undone before rotation, the reverse of the order applied above.
			if (transposed)
			{
				mirror.UW(graph);
				rotation.UW(graph);
			}
		}
		
		/// <summary> Searches the column width whose result comes closest to the given aspect ratio.</summary>
		private ColumnData[] CreateColumnsForRatio(MBE events, EdgeEvent[][] chainList, ColumnData[] nodeColumns, double ratio)
		{
			// The result ratio used here is L/T of the combined bounds, and the search assumes it
			// grows with the column width. Width 50 is therefore the low border, and the full
			// event span plus 1000 is the high border.
			double minWidth = 50d; //at least
			ColumnData[] columns = CreateColumns(events, chainList, nodeColumns, minWidth);
			JY.DY bounds = CalculateBounds(columns);
			double minWidthRatio = bounds.L / bounds.T;
			// If the target lies below what the narrowest columns reach, those columns are
			// returned as they are.
			if (ratio < minWidthRatio)
			{
				return columns;
			}
			
			double maxWidth = ((ScanEvent)events.TE.K).X - ((ScanEvent)events.LE.K).X + 1000d;
			columns = CreateColumns(events, chainList, nodeColumns, maxWidth);
			bounds = CalculateBounds(columns);
			double maxWidthRatio = bounds.L / bounds.T;
			if (ratio > maxWidthRatio)
			{
				return columns;
			}
			
			double bestWidth = maxWidth;
			double bestRatio = maxWidthRatio;
			// bestWidth starts with whichever border is closer in relative terms, measured as |r /
			// ratio − 1|. For example, target 1 with border ratios 0.4 and 3 gives 0.6 against 2,
			// so the narrow border wins.
			if (Math.Abs(minWidthRatio / ratio - 1d) < Math.Abs(bestRatio / ratio - 1d))
			{
				bestWidth = minWidth;
				bestRatio = minWidthRatio;
			}
			
			//bisection on the interval borders
			for (int steps = 0; steps < 20; steps++)
			{
				// Each step tries the midpoint; borders 50 and 2050 try 1050 first. A ratio above
				// the target lowers the upper border, otherwise the lower border rises. The loop
				// ends after 20 tries or once the borders are less than 10 apart.
				double width = maxWidth * 0.5 + minWidth * 0.5;
				columns = CreateColumns(events, chainList, nodeColumns, width);
				bounds = CalculateBounds(columns);
				double nextRatio = bounds.L / bounds.T;
				if (Math.Abs(nextRatio / ratio - 1d) < Math.Abs(bestRatio / ratio - 1d))
				{
					bestWidth = width;
					bestRatio = nextRatio;
				}
				if (nextRatio > ratio)
				{
					maxWidth = width;
				}
				else
				{
					minWidth = width;
				}
				if (maxWidth - minWidth < 10d)
				{
					break;
				}
			}
			// The columns are rebuilt with the best width instead of kept from the search. Each
			// CreateColumns run rewrites the events' Column fields and nodeColumns, so only the
			// last run matches the returned array.
			return CreateColumns(events, chainList, nodeColumns, bestWidth);
		}
		
		/// <summary> Computes the bounds of the arranged columns.</summary>
		private JY.DY CalculateBounds(ColumnData[] columns)
		{
			// The offsets come from a trial arrangement and are zeroed again before returning.
			ArrangeColumns(columns);
			JY.DY result = new JY.DY(0d, 0d, -1d, -1d);
			
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnData column = columns[i];
				JY.DY bounds = (JY.DY)column.Bounds.Clone();
				bounds.S += column.OffsetX;
				bounds.P += column.OffsetY;
				
				// Room for the lanes of edges leaving the column is added as count × edgeSpacing +
				// spacing. For example, 4 edges with 5 and 10 add 30. On mirrored odd columns the
				// box also moves left by that amount.
				if (column.ActiveEdges != null && column.ActiveEdges.Count > 0)
				{
					if (alternateDirection && (i & 1) == 1)
					{
						bounds.S -= edgeSpacing * column.ActiveEdges.Count + spacing;
					}
					bounds.L += edgeSpacing * column.ActiveEdges.Count + spacing;
				}
				// Without alternation the lanes of the previous column's leaving edges count as
				// well, shifted left on even columns.
				if (i > 0 && !alternateDirection)
				{
					ColumnData previous = columns[i - 1];
					if (previous.ActiveEdges != null && previous.ActiveEdges.Count > 0)
					{
						if ((i & 1) == 0)
						{
							bounds.S -= edgeSpacing * previous.ActiveEdges.Count + spacing;
						}
						bounds.L += edgeSpacing * previous.ActiveEdges.Count + spacing;
					}
				}
				MU.J(result, bounds, result);
			}
			
			// Offsets are reset because PF arranges returned columns again, and the second pass of
			// ArrangeColumns adds to OffsetX. On a column skipped by its first pass, that addition
			// would build on the offset left by this call.
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnData column = columns[i];
				column.OffsetX = column.OffsetY = 0d;
			}
			return result;
		}
		
		/// <summary> Create begin and end events for all nodes.</summary>
		private MBE CreateNodeEvents(FZE graph, EdgeEvent[][] chainList)
		{
			MBE scanPriorityList = new MBE();
			
			REE it = graph.IS();
			while (it.O)
			{
				KSE node = it.RE;
				FQE layout = graph.JC(node);
				
				// Each node gets a begin event at R and an end event at R + F.
				scanPriorityList.M(new NodeEvent(node, layout.R, true));
				scanPriorityList.M(new NodeEvent(node, layout.R + layout.F, false));
				it.G();
			}
			
			return scanPriorityList;
		}
		
		/// <summary> Create scanning events for all edges.</summary>
		private void CreateEdgeEvents(FZE graph, EdgeEvent[][] chainList, MBE scanlineQueue)
		{
			YBE it = graph.ZS();
			while (it.O)
			{
				ABE edge = it.PE;
				// The chain holds the source event, one event per point of VN(edge), and the
				// target event. Its size, JC(edge).T() + 2, has to match that count of points plus
				// two.
				EdgeEvent[] chain = new EdgeEvent[graph.JC(edge).T() + 2];
				chainList[edge.U] = chain;
				
				// Index numbers the segment. The source starts segment 0, the k-th bend (counted
				// from 0) has Index k and ends segment k, and the target's Index is the bend
				// count. For example, two bends give indices 0, 0, 1, 2 at chain positions 0 to 3.
				scanlineQueue.M(chain[0] = new EdgeEvent(edge, graph.YN(edge), 0, EdgeEvent.SourceKind));
				MBE lineSegments = graph.VN(edge);
				int lineSegment = 0;
				for (QEE it2 = lineSegments.LE; it2 != null; it2 = it2.T(), lineSegment++)
				{
					RY p = (RY)it2.K;
					scanlineQueue.M(chain[lineSegment + 1] = new EdgeEvent(edge, p, lineSegment, EdgeEvent.BendKind));
				}
				scanlineQueue.M(chain[lineSegment + 1] = new EdgeEvent(edge, graph.ON(edge), lineSegment, EdgeEvent.TargetKind));
				it.G();
			}
		}
		
		/// <summary> Moves the nodes to the positions of their columns.</summary>
		private void PlaceNodes(ColumnData[] columns, FZE graph)
		{
			// Column 0 keeps its coordinates, because ArrangeColumns never gives it an offset.
			for (int i = 1; i < columns.Length; i++)
			{
				ColumnData column = columns[i];
				// With EW set, odd columns are reflected in both axes inside their own bounds. A
				// node whose right side R + F lies d left of NE gets its new R at S + OffsetX + d,
				// and y is reflected the same way between P and P + T.
				if ((i & 1) != 0 && alternateDirection)
				{
					//mirrored column
					for (QEE it = column.Nodes.LE; it != null; it = it.T())
					{
						KSE node = (KSE)it.K;
						FQE layout = graph.JC(node);
						double x = column.Bounds.S + column.OffsetX + (column.Bounds.NE - (layout.R + layout.F));
						layout.I(x, column.OffsetY + column.Bounds.P + (column.Bounds.P + column.Bounds.T) - (layout.K + layout.V));
						// The edge ends of a reflected node are written back with both JN/DN
						// values negated, matching the reflection of the node.
						for (ABE edge = node.IE; edge != null; edge = edge.CE)
						{
							RY port = graph.JN(edge);
							graph.UN(edge, new RY(-port.S, -port.P));
						}
						for (ABE edge = node.AE; edge != null; edge = edge.SE)
						{
							RY port = graph.DN(edge);
							graph.HN(edge, new RY(-port.S, -port.P));
						}
					}
				}
				else
				{
					double dx = column.OffsetX;
					double dy = column.OffsetY;
					for (QEE it = column.Nodes.LE; it != null; it = it.T())
					{
						KSE node = (KSE)it.K;
						FQE layout = graph.JC(node);
						layout.I(layout.R + dx, layout.K + dy);
					}
				}
			}
		}
		
		/// <summary> Build the edge paths from the column structure and translate them to the
		/// final coordinates.
		/// </summary>
		private void RouteEdges(FZE graph, EdgeEvent[][] chainList, ColumnData[] columns, ColumnData[] nodeColumns)
		{
			YBE it = graph.ZS();
			while (it.O)
			{
				ABE edge = it.PE;
				// i walks the chain in step with the bend list, so chain[i] belongs to bend i − 1.
				// This still holds after SplitLongEdges, because it inserts into both.
				int i = 1;
				MBE bends = graph.VN(edge);
				MBE path = new MBE();
				EdgeEvent[] chain = chainList[edge.U];
				ColumnData previousColumn = chain[0].Column;
				RY previousPoint = graph.YN(edge);
				for (QEE cell = bends.LE; cell != null; cell = cell.T(), i++)
				{
					RY point = (RY)cell.K;
					EdgeEvent edgeEvent = chain[i];
					ColumnData column = edgeEvent.Column;
					// Detour points around the columns between the previous point's column and
					// this bend's column are added before the bend itself.
					AddDetourPoints(column, previousColumn, columns, previousPoint, point, path, edgeEvent.Lane);
					previousPoint = point;
					previousColumn = column;
					// Bends in odd columns are reflected like the nodes in PlaceNodes; other bends
					// are only moved by their column's offsets.
					if (alternateDirection && (column.Index & 1) != 0)
					{
						double y = column.OffsetY + column.Bounds.P + (column.Bounds.P + column.Bounds.T - point.P);
						double x = column.Bounds.S + column.OffsetX + (column.Bounds.NE - point.S);
						path.M(new RY(x, y));
					}
					else
					{
						path.M(new RY(point.S + column.OffsetX, point.P + column.OffsetY));
					}
				}
				RY target = graph.ON(edge);
				EdgeEvent last = chain[chain.Length - 1];
				// The target point itself is not added to the path. Only a detour is added, and
				// only when the target's column differs from the column of the last bend (or of
				// the source, if there are no bends).
				if (last.Column != previousColumn)
				{
					AddDetourPoints(last.Column, previousColumn, columns, previousPoint, target, path, last.Lane);
				}
				graph.QN(edge, path);
				it.G();
			}
		}
		
		/// <summary> Stacks the columns and reserves space for the edges passing between them.</summary>
		private void ArrangeColumns(ColumnData[] columns)
		{
			// The first pass aligns each column's S with the shifted S of the column before and
			// puts its P below that column's PE.
			for (int i = 1; i < columns.Length; i++)
			{
				ColumnData previous = columns[i - 1];
				ColumnData current = columns[i];
				current.Index = i;
				// A negative L, as in the initial bounds (0, 0, −1, −1), skips the column, so it
				// keeps whatever offsets it already had.
				if (current.Bounds.L < 0d)
				{
					continue;
				}
				double left = previous.Bounds.S + previous.OffsetX - current.Bounds.S;
				double top;
				if (alternateDirection)
				{
					top = previous.Bounds.PE + previous.OffsetY - current.Bounds.P + spacing;
				}
				else
				{
					// Without alternation the gap below the previous column also holds its passing
					// edges, sized count × edgeSpacing − edgeSpacing + 2 × spacing. For example, 3
					// edges with 5 and 10 give 30 instead of 10.
					int crossings = previous.ActiveEdges.Count;
					if (crossings > 0)
						top = previous.OffsetY + previous.Bounds.PE - current.Bounds.P + crossings * edgeSpacing - edgeSpacing + spacing * 2d;
					else
						top = previous.OffsetY + previous.Bounds.PE - current.Bounds.P + spacing;
				}
				current.OffsetX = left;
				current.OffsetY = top;
			}
			
			if (alternateDirection)
			{
				// With alternation, an odd column takes its lane space from its own passing edges
				// and an even column from the odd column before it. Columns 1 and 2 therefore use
				// column 1's count, and columns 3 and 4 use column 3's.
				for (int i = 1; i < columns.Length; i++)
				{
					ColumnData source = columns[(i & 1) == 1 ? i : i - 1];
					ColumnData current = columns[i];
					if (source.ActiveEdges != null && source.ActiveEdges.Count > 0)
					{
						current.OffsetX += source.ActiveEdges.Count * edgeSpacing - edgeSpacing + spacing;
					}
				}
			}
			else
			{
				for (int i = 1; i < columns.Length; i++)
				{
					ColumnData previous = columns[i - 1];
					ColumnData current = columns[i];
					if (previous.ActiveEdges.Count > 0)
					{
						current.OffsetX += previous.ActiveEdges.Count * edgeSpacing - edgeSpacing + spacing;
					}
				}
			}
		}
		
		/// <summary> Assigns a lane to each edge crossing of a column and extends the column bounds.</summary>
		private void AssignLanes(ColumnData[] columns)
		{
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnData column = columns[i];
				// Crossings sorted by Y get lanes 0, 1, 2 and so on in order, and equal Y values
				// share a lane. For example, Y values 4, 4, 9 give lanes 0, 0, 1.
				column.Crossings.XE((IComparer)new CrossingComparer());
				int lane = -1;
				double maxY = double.MinValue;
				double minY = double.MaxValue;
				double lastY = double.MaxValue;
				for (QEE it = column.Crossings.LE; it != null; it = it.T())
				{
					EdgeEvent crossing = (EdgeEvent)it.K;
					if (lastY != crossing.Y)
					{
						lane++;
						lastY = crossing.Y;
					}
					crossing.Lane = lane;
					maxY = Math.Max(maxY, crossing.Y);
					minY = Math.Min(minY, crossing.Y);
				}
				if (column.Crossings.Count <= 0)
				{
					continue;
				}
				// The zero-width span minY to maxY is passed to MU.J with this column's bounds at
				// the previous column's X and at its own X. It is also passed with the next
				// column's bounds at this X, so every column touching the boundary sees the
				// crossing edges.
				if (i > 0)
				{
					MU.J(column.Bounds, new JY.DY(columns[i - 1].X, minY, 0d, maxY - minY), column.Bounds);
				}
				MU.J(column.Bounds, new JY.DY(column.X, minY, 0d, maxY - minY), column.Bounds);
				if (i < columns.Length - 1)
				{
					MU.J(columns[i + 1].Bounds, new JY.DY(column.X, minY, 0d, maxY - minY), columns[i + 1].Bounds);
				}
			}
		}
		
		/// <summary> Registers every edge segment that passes from one column to the next.</summary>
		private void CollectColumnCrossings(FZE graph, EdgeEvent[][] chainList)
		{
			YBE it = graph.ZS();
			while (it.O)
			{
				ABE edge = it.PE;
				EdgeEvent[] chain = chainList[edge.U];
				EdgeEvent last = chain[0];
				for (int i = 1; i < chain.Length; i++)
				{
					EdgeEvent current = chain[i];
					// After SplitLongEdges, neighbouring chain events differ by at most one
					// column. The crossing is registered with the lower-indexed column, whose X is
					// the shared boundary, and its Y is the segment's height at that X.
					int diff = current.Column.Index - last.Column.Index;
					if (diff != 0)
					{
						ColumnData column = diff > 0 ? last.Column : current.Column;
						current.Y = InterpolateY(current.Point, last.Point, column);
						column.Crossings.M(current);
					}
					last = current;
				}
				it.G();
			}
		}
		
		/// <summary> Inserts bends so that no edge segment skips a column.</summary>
		private void SplitLongEdges(FZE graph, EdgeEvent[][] chainList, ColumnData[] columns)
		{
			YBE it = graph.ZS();
			while (it.O)
			{
				ABE edge = it.PE;
				EdgeEvent[] chain = chainList[edge.U];
				EdgeEvent last = chain[0];
				int i = 1;
				while (i < chain.Length)
				{
					EdgeEvent next = chain[i];
					int diff = next.Column.Index - last.Column.Index;
					// Each pass inserts one bend on the column boundary next to last, in the
					// column one step toward next, until the gap is a single column. For example,
					// last in column 0 and next in column 3 gives bends at the ends of columns 0
					// and 1, placed in columns 1 and 2. For a leftward gap the bend lies at the
					// end of the column before and belongs to it.
					while (diff > 1 || diff < -1)
					{
						DBE chainEvents = new IES((DES)JVC.S((Array)chain));
						ColumnData target;
						ColumnData boundary;
						if (diff > 0)
						{
							target = columns[last.Column.Index + 1];
							boundary = last.Column;
							diff--;
						}
						else
						{
							target = columns[last.Column.Index - 1];
							boundary = target;
							diff++;
						}
						RY point = new RY(boundary.X, InterpolateY(next.Point, last.Point, boundary));
						EdgeEvent inserted = last = new EdgeEvent(edge, point, i, EdgeEvent.BendKind);
						inserted.Column = target;
						// The point goes into the chain at i and into the edge's bend list at i −
						// 1, since that list has no source entry. Later events are renumbered with
						// their chain position, and the rebuilt array replaces the chain in
						// chainList.
						chainEvents.M(i, inserted);
						MBE bends = graph.VN(edge);
						bends.M(i - 1, point);
						graph.QN(edge, bends);
						for (int j = i + 1; j < chainEvents.Count; j++)
						{
							((EdgeEvent)chainEvents.NS(j)).Index = j;
						}
						chain = (EdgeEvent[])((DES)chainEvents).GE((Array)new EdgeEvent[chainEvents.Count]);
						chainList[edge.U] = chain;
						i++;
					}
					last = chain[i];
					i++;
				}
				it.G();
			}
		}
		
		/// <summary> Assigns the columns of their nodes to the first and last event of each edge.</summary>
		private void AssignEdgeEndsToColumns(FZE graph, ColumnData[] nodeColumns, EdgeEvent[][] chainList)
		{
			REE it = graph.IS();
			while (it.O)
			{
				KSE node = it.RE;
				ColumnData col = nodeColumns[node.U];
				
				// End events were handled in the column where their point was swept, which may
				// differ from the column that took the node. Here the last (target) event of each
				// edge in the IE list and the first (source) event of each edge in the AE list get
				// the node's column.
				for (ABE edge = node.IE; edge != null; edge = edge.CE)
				{
					EdgeEvent[] chain = chainList[edge.U];
					chain[chain.Length - 1].Column = col;
				}
				for (ABE edge = node.AE; edge != null; edge = edge.SE)
				{
					chainList[edge.U][0].Column = col;
				}
				it.G();
			}
		}
		
		/// <summary> Sweeps over the events and starts a new column whenever the current one
		/// becomes longer than the given width.</summary>
		private ColumnData[] CreateColumns(MBE events, EdgeEvent[][] chainList, ColumnData[] nodeColumns, double width)
		{
			IES scanlines = new IES();
			MBE openNodes = new MBE();
			MBE activeEdges = new MBE();
			// x is the previous event's X and start is where the current column began.
			// lastEdgeSpace is the lane space of edges entering the current column, and maxEnd is
			// the largest GetEnd() seen so far.
			double x = double.MinValue;
			double start = ((ScanEvent)events.W).X;
			double lastEdgeSpace = 0d;
			ColumnData column = new ColumnData(double.MaxValue);
			scanlines.M(column);
			double maxEnd = start;
			for (QEE it = events.LE; it != null; it = it.T())
			{
				ScanEvent cutEvent = (ScanEvent)it.K;
				// A cut is allowed only at an event whose X is larger than the previous event's,
				// so events with equal X stay together. The X must also lie beyond maxEnd, so
				// nothing that started earlier and reaches further, such as a node, block or edge
				// end, is split.
				if (x < cutEvent.X && cutEvent.X > maxEnd)
				{
					int crossings = activeEdges.Count;
					// Passing edges shorten the column by their lane space. With width 500, 3 open
					// segments, edgeSpacing 5 and spacing 10, the space is 20, giving 480 minus
					// the previous column's lane space, but never below 100.
					double edgeSpace = crossings > 0 ? crossings * edgeSpacing - edgeSpacing + spacing : 0d;
					double columnLength = Math.Max(width - lastEdgeSpace - edgeSpace, 100d);
					// An event at or past the column length closes the column at start +
					// columnLength, or at the previous X if that is larger. The second Max lets
					// the next column reach past the event's GetEnd(), so for an event whose
					// GetEnd() is at least its X the loop ends after one pass.
					while (cutEvent.X >= start + columnLength)
					{
						MBE passing = activeEdges;
						// The closed column keeps the list of segments open at its end, and the
						// sweep continues with a new MBE made from that list.
						activeEdges = new MBE((DES)activeEdges);
						x = Math.Max(x, start + columnLength);
						lastEdgeSpace = edgeSpace;
						start = x;
						columnLength = Math.Max(width - lastEdgeSpace - edgeSpace, 100d);
						columnLength = Math.Max(columnLength, cutEvent.GetEnd() - start + 1d);
						column.ActiveEdges = passing;
						column.X = x;
						column = StartColumn(column, scanlines, activeEdges, x);
					}
					// An object that starts inside the column but reaches past its end moves the
					// cut to the event's X. If the column has no content yet (T still negative),
					// it is reused instead of closed, although start and the open list still
					// change.
					if (cutEvent.X > start && cutEvent.GetEnd() > start + columnLength)
					{
						MBE passing = activeEdges;
						activeEdges = new MBE((DES)activeEdges);
						x = cutEvent.X;
						lastEdgeSpace = edgeSpace;
						start = x;
						if (column.Bounds.T >= 0d)
						{
							column.ActiveEdges = passing;
							column.X = x;
							column = StartColumn(column, scanlines, activeEdges, x);
						}
					}
				}
				maxEnd = Math.Max(maxEnd, cutEvent.GetEnd());
				x = cutEvent.X;
				cutEvent.Handle(openNodes, activeEdges, column, chainList, nodeColumns);
			}
			
			column.X = x;
			// The last column ends at the last event's X.
			return (ColumnData[])scanlines.GE((Array)new ColumnData[scanlines.get_Count()]);
		}
		
		/// <summary> Closes the given column, extending it by the edges passing its end, and
		/// appends a new column.</summary>
		private ColumnData StartColumn(ColumnData column, IES scanlines, MBE activeEdges, double x)
		{
			ColumnData last = column;
			column = new ColumnData(double.MaxValue);
			column.Index = scanlines.get_Count();
			scanlines.M(column);
			// Every open segment crosses the closed column's end at last.X, which the caller set.
			// The span of their heights there is passed to MU.J with the closed column's bounds as
			// a 1-wide box and is set as the new column's bounds at x.
			if (activeEdges.Count > 0)
			{
				double minY = double.MaxValue;
				double maxY = double.MinValue;
				for (QEE it = activeEdges.LE; it != null; it = it.T())
				{
					EdgeEvent element = (EdgeEvent)it.K;
					ABE edge = element.Edge;
					FZE graph = (FZE)edge.H;
					MBE path = graph.IN(edge);
					RY p = element.Point;
					RY other;
					// A source event stands for the segment to the path point after Index. Otherwise the
					// point at Index is used, so segment numbers and path points have to match.
					if (element.Kind == EdgeEvent.SourceKind)
					{
						other = (RY)path.NS(element.Index + 1);
					}
					else
					{
						other = (RY)path.NS(element.Index);
					}
					double y = InterpolateY(p, other, last);
					minY = Math.Min(minY, y);
					maxY = Math.Max(maxY, y);
				}
				JY.DY bounds = last.Bounds;
				MU.J(bounds, new JY.DY(last.X, minY, 1d, maxY - minY), bounds);
				column.Bounds.V(x, minY, 1d, maxY - minY);
			}
			return column;
		}
		
		/// <summary> Returns the y coordinate of the line through both points at the end of the column.</summary>
		private double InterpolateY(RY current, RY previous, ColumnData column)
		{
			double result;
			// Vertical segments would divide by zero, so they take the mean of both y values. For
			// a sloped segment, previous (0, 0), current (10, 20) and column X 5 give 0 + 20 × 5 /
			// 10 = 10.
			if (current.S == previous.S)
			{
				result = (previous.P + current.P) * 0.5; //vertical segment
			}
			else
			{
				result = previous.P + (current.P - previous.P) * (column.X - previous.S) / (current.S - previous.S);
			}
			return result;
		}
		
		/// <summary> Adds the points that lead an edge segment around the columns between both columns.</summary>
		private void AddDetourPoints(ColumnData column, ColumnData previousColumn, ColumnData[] columns, RY previousPoint, RY point, MBE path, int lane)
		{
			int diff = column.Index - previousColumn.Index;
			if (diff == 0)
			{
				return;
			}
			// lanesWidth is (crossings − 1) × edgeSpacing, and each lane subtracts lane ×
			// edgeSpacing from it. For example, 3 crossings with edgeSpacing 5 place lanes 0, 1, 2
			// at 10, 5 and 0 beyond the right-hand turn.
			double laneOffset = lane * edgeSpacing;
			if (diff > 0)
			{
				// For each boundary passed going down the stack, the segment leaves current at its
				// X, turns around one side, and re-enters next at the same boundary, which is
				// current.X in next's offsets.
				for (int i = previousColumn.Index; i < column.Index; i++)
				{
					ColumnData current = columns[i];
					double lanesWidth = current.Crossings.Count * edgeSpacing - edgeSpacing;
					double y = InterpolateY(previousPoint, point, current);
					ColumnData next = columns[i + 1];
					JY.DY bounds = current.Bounds;
					if (alternateDirection)
					{
						// The side depends on the destination column's parity, not on current's.
						// An even destination reflects the exit point and runs the detour left of
						// both columns; an odd destination runs it right of both and reflects the
						// entry point.
						if ((column.Index & 1) != 1)
						{
							double mirroredY = bounds.P + current.OffsetY + (bounds.P + bounds.T - y);
							path.M(new RY(current.Bounds.S + current.OffsetX + (bounds.NE - current.X), mirroredY));
							double left = Math.Min(current.Bounds.S + current.OffsetX - spacing, next.Bounds.S + next.OffsetX - spacing);
							path.M(new RY(left - laneOffset, mirroredY));
							double nextY = y + next.OffsetY;
							path.M(new RY(left - laneOffset, nextY));
							path.M(new RY(current.X + next.OffsetX, nextY));
						}
						else
						{
							path.M(new RY(current.X + current.OffsetX, y + current.OffsetY));
							double right = Math.Max(current.Bounds.NE + current.OffsetX + spacing, next.Bounds.NE + next.OffsetX + spacing);
							path.M(new RY(right + lanesWidth - laneOffset, y + current.OffsetY));
							double mirroredY = next.OffsetY + next.Bounds.P + (next.Bounds.P + next.Bounds.T - y);
							path.M(new RY(right + lanesWidth - laneOffset, mirroredY));
							path.M(new RY(next.OffsetX + next.Bounds.S + (next.Bounds.NE - current.X), mirroredY));
						}
					}
					else
					{
						// Without alternation the detour runs right of current, down below it by
						// spacing plus lane space, left past next's S, and back up to the segment
						// height in next.
						path.M(new RY(current.X + current.OffsetX, y + current.OffsetY));
						double right = bounds.NE + current.OffsetX + spacing;
						path.M(new RY(right + lanesWidth - laneOffset, y + current.OffsetY));
						double bottom = current.OffsetY + bounds.PE + spacing + lanesWidth - laneOffset;
						path.M(new RY(right + lanesWidth - laneOffset, bottom));
						path.M(new RY(next.Bounds.S + next.OffsetX - spacing - laneOffset, bottom));
						path.M(new RY(next.Bounds.S + next.OffsetX - spacing - laneOffset, y + next.OffsetY));
						path.M(new RY(current.X + next.OffsetX, y + next.OffsetY));
					}
				}
			}
			else
			{
				// Going up, each boundary is the end X of the column before. The path leaves
				// current there and turns around current and previous back up to previous.X.
				for (int i = previousColumn.Index; i > column.Index; i--)
				{
					ColumnData current = columns[i];
					ColumnData previous = columns[i - 1];
					double lanesWidth = previous.Crossings.Count * edgeSpacing - edgeSpacing;
					double y = InterpolateY(point, previousPoint, previous);
					if (alternateDirection)
					{
						JY.DY bounds = previous.Bounds;
						if ((column.Index & 1) != 1)
						{
							double previousY = y + previous.OffsetY;
							double mirroredY = current.OffsetY + current.Bounds.P + (current.Bounds.P + current.Bounds.T - y);
							double right = Math.Max(current.Bounds.NE + current.OffsetX, previous.Bounds.NE + previous.OffsetX);
							path.M(new RY(current.OffsetX + current.X + current.Bounds.NE - current.X, mirroredY));
							path.M(new RY(right + spacing + lanesWidth - laneOffset, mirroredY));
							path.M(new RY(right + spacing + lanesWidth - laneOffset, previousY));
							path.M(new RY(previous.X + previous.OffsetX, previousY));
						}
						else
						{
							double mirroredY = bounds.P + previous.OffsetY + (bounds.P + bounds.T - y);
							path.M(new RY(previous.X + current.OffsetX, y + current.OffsetY));
							double left = Math.Min(previous.Bounds.S + previous.OffsetX, current.Bounds.S + current.OffsetX);
							path.M(new RY(left - spacing - laneOffset, y + current.OffsetY));
							path.M(new RY(left - spacing - laneOffset, mirroredY));
							path.M(new RY(previous.OffsetX + previous.Bounds.S + (previous.Bounds.NE - previous.X), mirroredY));
						}
					}
					else
					{
						path.M(new RY(previous.X + current.OffsetX, y + current.OffsetY));
						path.M(new RY(current.Bounds.S + current.OffsetX - spacing - laneOffset, y + current.OffsetY));
						double bottom = previous.OffsetY + previous.Bounds.PE + spacing + lanesWidth - laneOffset;
						path.M(new RY(current.Bounds.S + current.OffsetX - spacing - laneOffset, bottom));
						path.M(new RY(previous.Bounds.NE + previous.OffsetX + spacing + lanesWidth - laneOffset, bottom));
						path.M(new RY(previous.Bounds.NE + previous.OffsetX + spacing + lanesWidth - laneOffset, y + previous.OffsetY));
						path.M(new RY(previous.X + previous.OffsetX, y + previous.OffsetY));
					}
				}
			}
		}
		
		#region Comparers
		private class EventComparer : IComparer
		{
			public virtual int Compare(object o1, object o2)
			{
				ScanEvent first = (ScanEvent)o1;
				ScanEvent second = (ScanEvent)o2;
				// Events sort by X first; how ties break depends on the type of the first event.
				int result = TLE.I(first.X, second.X);
				if (result != 0)
				{
					return result;
				}
				if (first is NodeEvent)
				{
					return CompareNodeEvent((NodeEvent)first, second);
				}
				if (first is EdgeEvent)
				{
					return CompareEdgeEvent((EdgeEvent)first, second);
				}
				if (first is BlockEvent)
				{
					return CompareBlockEvent((BlockEvent)first, second);
				}
				throw new ArgumentException("Unknown event type: " + first.GetType().FullName);
			}
			
			private static int CompareEdgeEvent(EdgeEvent edgeEvent, ScanEvent other)
			{
				if (other is EdgeEvent)
				{
					EdgeEvent otherEdgeEvent = (EdgeEvent)other;
					// At equal X, edge events order by edge U, then Index, then Kind, with the
					// other event's value passed first, unlike the X comparison. Edge events sort
					// before node events and between begin and end block events.
					int result = TLE.I(otherEdgeEvent.Edge.U, edgeEvent.Edge.U);
					if (result != 0)
					{
						return result;
					}
					result = TLE.I(otherEdgeEvent.Index, edgeEvent.Index);
					if (result != 0)
					{
						return result;
					}
					return TLE.I(otherEdgeEvent.Kind, edgeEvent.Kind);
				}
				if (other is BlockEvent)
				{
					return ((BlockEvent)other).IsBegin ? 1 : -1;
				}
				return -1;
			}
			
			private static int CompareNodeEvent(NodeEvent nodeEvent, ScanEvent other)
			{
				if (other is NodeEvent)
				{
					NodeEvent otherNodeEvent = (NodeEvent)other;
					// At equal X a begin event sorts before an end event, which is what makes
					// touching nodes share a block in PF. Events of the same kind order by node U,
					// again with the other event's value passed first.
					if (otherNodeEvent.IsBegin == nodeEvent.IsBegin)
					{
						return TLE.I(otherNodeEvent.Node.U, nodeEvent.Node.U);
					}
					return nodeEvent.IsBegin ? -1 : 1;
				}
				if (other is BlockEvent)
				{
					return ((BlockEvent)other).IsBegin ? 1 : -1;
				}
				return 1;
			}
			
			/// <summary>
			/// Block events of the same kind tie. Otherwise a begin block event sorts before, and
			/// an end block event after, any other event.
			/// </summary>
			private static int CompareBlockEvent(BlockEvent blockEvent, ScanEvent other)
			{
				if (other is BlockEvent && ((BlockEvent)other).IsBegin == blockEvent.IsBegin)
				{
					return 0;
				}
				return blockEvent.IsBegin ? -1 : 1;
			}
		}
		
		private sealed class CrossingComparer : IComparer
		{
			public int Compare(object o1, object o2)
			{
				EdgeEvent leftScanline = (EdgeEvent)o1;
				EdgeEvent rightScanline = (EdgeEvent)o2;
				// Crossings order by the height where they meet the column boundary, which is the
				// order AssignLanes numbers lanes in.
				return TLE.I(leftScanline.Y, rightScanline.Y);
			}
		}
		#endregion
		#region EdgeEvent
		
		private class EdgeEvent : ScanEvent
		{
			internal const sbyte SourceKind = 0;
			internal const sbyte BendKind = 1;
			internal const sbyte TargetKind = 2;
			
			internal readonly ABE Edge;
			internal readonly RY Point;
			/// <summary>
			/// Index is the number of the segment the event starts or ends, as set in
			/// CreateEdgeEvents, and SplitLongEdges renumbers it.
			/// </summary>
			internal int Index;
			/// <summary>0: source of the edge, 1: bend, 2: target of the edge</summary>
			internal readonly sbyte Kind;
			/// <summary>
			/// Y is set by CollectColumnCrossings and Lane by AssignLanes.
			/// </summary>
			internal double Y;
			internal int Lane;
			
			public EdgeEvent(ABE edge, RY point, int index, sbyte kind) : base(point.S)
			{
				this.Edge = edge;
				this.Point = point;
				this.Index = index;
				this.Kind = kind;
			}
			
			/// <summary>
			/// End events reach at least to R + F of their node's IC box, so CreateColumns does not
			/// cut between an edge end and the rest of its node. Bends end where they start.
			/// </summary>
			public override double GetEnd()
			{
				if (Kind == BendKind)
				{
					return X;
				}
				if (Kind == SourceKind)
				{
					KSE source = Edge.O;
					FZE graph = (FZE)source.H;
					FQE layout = graph.IC(source);
					return Math.Max(X, layout.R + layout.F);
				}
				if (Kind == TargetKind)
				{
					KSE target = Edge.G;
					FZE graph = (FZE)target.H;
					FQE layout = graph.IC(target);
					return Math.Max(X, layout.R + layout.F);
				}
				return X;
			}
			
			public override void Handle(MBE openNodes, MBE activeEdges, ColumnData column, EdgeEvent[][] chainList, ColumnData[] nodeColumns)
			{
				Column = column;
				JY.DY frame = Column.Bounds;
				MU.J(frame, new JY.DY(Point.S, Point.P, 1d, 1d), frame);
				// activeEdges holds one event per segment that has only one end swept so far. An
				// end event closes its segment if the other end is already open, recording it in
				// column.Segments, and opens it otherwise. This makes the direction of the edge
				// along the sweep irrelevant.
				if (Kind == SourceKind || Kind == TargetKind)
				{
					for (QEE it = activeEdges.LE; it != null; it = it.T())
					{
						EdgeEvent other = (EdgeEvent)it.K;
						if (other.Edge == Edge && other.Index == Index)
						{
							activeEdges.ME(it);
							column.Segments.M(this);
							return;
						}
					}
					activeEdges.M(this);
				}
				else if (Kind == BendKind)
				{
					// The bend's own chain entry sits at Index + 1, because chain position 0 holds
					// the source.
					chainList[Edge.U][Index + 1].Column = column;
					bool previousFound = false;
					bool nextFound = false;
					for (QEE it = activeEdges.LE; it != null; it = it.T())
					{
						EdgeEvent other = (EdgeEvent)it.K;
						if (other.Edge != Edge)
						{
							continue;
						}
						// The bend ends segment Index and starts segment Index + 1. Each of the
						// two that is already open is closed here, and each that is not is opened.
						// The outgoing segment is opened with a new source-kind event, so
						// StartColumn reads the point after the bend for it.
						if (other.Index == Index)
						{
							activeEdges.ME(it);
							column.Segments.M(this);
							previousFound = true;
							if (nextFound)
							{
								break;
							}
						}
						else if (other.Index == Index + 1)
						{
							activeEdges.ME(it);
							column.Segments.M(other);
							nextFound = true;
							if (previousFound)
							{
								break;
							}
						}
					}
					if (!previousFound)
					{
						activeEdges.M(this);
					}
					if (!nextFound)
					{
						activeEdges.M(new EdgeEvent(Edge, Point, Index + 1, SourceKind));
					}
				}
			}
			
			public override string ToString()
			{
				return "EdgeEvent{edge=" + Edge + ", point=" + Point + ", index=" + Index + ", type=" + Kind + ", x=" + X + '}';
			}
		}
		#endregion
		#region NodeEvent
		
		private class NodeEvent : ScanEvent
		{
			internal readonly KSE Node;
			internal bool IsBegin;
			
			public NodeEvent(KSE node, double x, bool isBegin) : base(x)
			{
				this.Node = node;
				this.IsBegin = isBegin;
			}
			
			public override double GetEnd()
			{
				if (IsBegin)
				{
					FZE graph = (FZE)Node.H;
					// A begin event reaches to X + F of the node's IC box, keeping CreateColumns
					// from cutting through the node; an end event ends at its own X.
					return graph.IC(Node).F + X;
				}
				return X;
			}
			
			public override string ToString()
			{
				return "NodeEvent{node=" + Node + ", begin=" + IsBegin + ", x=" + X + '}';
			}
			
			public override void Handle(MBE openNodes, MBE activeEdges, ColumnData column, EdgeEvent[][] chainList, ColumnData[] nodeColumns)
			{
				// nodeColumns and Column are set at both events of a node. The node enters
				// column.Nodes only at its second event, the one that finds it in openNodes.
				nodeColumns[Node.U] = column;
				Column = column;
				for (QEE it = openNodes.LE; it != null; it = it.T())
				{
					KSE node = (KSE)it.K;
					if (node == Node)
					{
						openNodes.ME(it);
						column.Nodes.M(node);
						FQE layout = ((FZE)node.H).JC(node);
						MU.J(column.Bounds, new JY.DY(layout.R, layout.K, layout.F, layout.V), column.Bounds);
						return;
					}
				}
				openNodes.M(Node);
			}
		}
		#endregion
		
		private class BlockEvent : ScanEvent
		{
			///<summary>This is a begin event if true </summary>
			internal bool IsBegin;
			/// <summary>
			/// End starts at x; for a begin event, PF later sets it to the end X of the block's
			/// last node.
			/// </summary>
			internal double End;
			
			protected internal BlockEvent(double x, bool isBegin) : base(x)
			{
				this.IsBegin = isBegin;
				this.End = x;
			}
			
			public override double GetEnd()
			{
				return End;
			}
			
			/// <summary>
			/// Block events change no sweep state and act only through GetEnd() and their sort
			/// order.
			/// </summary>
			public override void Handle(MBE openNodes, MBE activeEdges, ColumnData column, EdgeEvent[][] chainList, ColumnData[] nodeColumns)
			{
			}
			
			public override string ToString()
			{
				return "BlockEvent{x = " + X + ", begin=" + IsBegin + ", extent=" + End + '}';
			}
		}
		#region ScanEvent
		
		private abstract class ScanEvent
		{
			internal double X;
			/// <summary>
			/// Column is the column where the event was handled, unless AssignEdgeEndsToColumns,
			/// SplitLongEdges or a bend's Handle assigned it later.
			/// </summary>
			internal ColumnData Column;
			
			protected ScanEvent(double x)
			{
				this.X = x;
			}
			
			///<summary>Returns the x-position where the underlying object ends.</summary>
			public abstract double GetEnd();
			
			public abstract void Handle(MBE openNodes, MBE activeEdges, ColumnData column, EdgeEvent[][] chainList, ColumnData[] nodeColumns);
		}
		#endregion
		#region ColumnData
		
		private sealed class ColumnData
		{
			/// <summary> x coordinate of the end of the column</summary>
			internal double X;
			/// <summary>
			/// Offsets are set by ArrangeColumns and applied in RouteEdges, AddDetourPoints and
			/// PlaceNodes.
			/// </summary>
			internal double OffsetX;
			internal double OffsetY;
			internal int Index;
			/// <summary>
			/// Nodes completed in this column.
			/// </summary>
			internal readonly MBE Nodes;
			/// <summary>
			/// Segments closed within this column.
			/// </summary>
			internal readonly MBE Segments;
			/// <summary>
			/// Edge events where a segment crosses this column's end X, filled by
			/// CollectColumnCrossings.
			/// </summary>
			internal readonly MBE Crossings;
			internal readonly JY.DY Bounds;
			/// <summary> edges passing the end of the column</summary>
			internal MBE ActiveEdges;
			
			public ColumnData(double x)
			{
				Nodes = new MBE();
				Segments = new MBE();
				Crossings = new MBE();
				// The negative third and fourth values are the unfilled marker that CreateColumns
				// tests through T and ArrangeColumns through L.
				Bounds = new JY.DY(0d, 0d, -1d, -1d);
				this.X = x;
			}
		}
		#endregion
	}
}
