/*
 * Wraps a wide drawing into several stacked lines so that its width-to-height ratio nears a
 * target. It does this by sweeping x-sorted events for nodes, node blocks and edge points.
 * ApplyLayout builds NodeEvents and marks blocks of x-overlapping nodes with BlockEvents, so no
 * line break cuts them. It then adds EdgeEvents and runs BuildColumns, either once at a fixed
 * width or repeatedly inside CalcBestWrapping's width search. Later passes fill the resulting
 * Column objects in a set order: they split segments that skip lines, collect and level crossings
 * at line ends, compute offsets, reroute edges around line ends, then translate or point-mirror
 * nodes. Column mode runs the same steps between two orientation changes.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout
{
	/// <summary>
	///  A LayoutStage that performs a line wrap layout.
	///  The algorithm rearranges the nodes in lines until a given target ratio is reached.
	///  The nodes retain their x-ordinate and relative order from the input drawing.
	///  Thus the geometric relationship between the nodes does not change!
	///  The bends of an edge do not change their coordinates with respect to the lines
	///  of their source and target. Hence edge crossings may be introduced.
	///  Collinear bends in the resulting drawing are removed.
	/// </summary>
	public class GraphLayoutLineWrapper:LayoutStageBase
	{
		/// <summary>
		/// When true, BuildColumns runs once with FixedWidth instead of searching for a width, and
		/// ApplyLayout wraps even when the drawing is already narrower than the target ratio.
		/// </summary>
		private bool fixedWidthLineBreaks;

		/// <summary>
		/// When true, ApplyLayout wraps between two orientation changes and inverts the target
		/// ratio.
		/// </summary>
		private bool columnMode;
		/// <summary>
		/// Gap between stacked lines and between a line and the edge channel routed beside it; the
		/// setter rejects negatives.
		/// </summary>
		private double spacing = 10;

		/// <summary>
		/// When true, every odd-indexed line is reflected through the center of its bounds in both
		/// axes (nodes, bends and port offsets), and edge channels alternate sides from line to
		/// line.
		/// </summary>
		private bool mirror = true;

		/// <summary>
		/// Desired width divided by height; only read when FixedWidthLineBreaks is false.
		/// </summary>
		private double targetRatio = 1;

		/// <summary>
		/// Line width handed to BuildColumns in fixed width mode; BuildColumns still never makes a
		/// line narrower than 100.
		/// </summary>
		private double fixedWidth = 500;

		/// <summary>
		/// Distance between parallel segments in a channel beside a line end; each extra crossing
		/// level widens that channel by this amount.
		/// </summary>
		internal double edgeSpacing = 5;

		/// <summary>
		/// Create a GraphLayoutLineWrapper.
		/// </summary>
		public GraphLayoutLineWrapper() : base(null)
		{
		}

		/// <summary>
		/// Set/get the spacing of edges when the edges get too close to each other because of
		/// the wrapping. The edges then get more space by widening the gap between lines.
		/// The space is only added once per line.
		/// </summary>
		public virtual double EdgeSpacing
		{
			get
			{
				return edgeSpacing;
			}
			set
			{
				// Zero is allowed, in which case all crossing levels run on one track.
				if (value < 0)
				{
					throw new System.ArgumentException("Negative edge spacing: " + value);
				}
				edgeSpacing = value;
			}
		}

		/// <summary>
		/// Sets a flag whether the wrapping operation should be performed in column mode.
		/// In this mode, the wrapping is performed along the vertical axis.
		/// Nodes are moved horizontally and their ordering is from top to bottom.
		/// </summary>
		/// <returns>whether the wrapping operation should be performed in column mode</returns>
		public virtual bool ColumnMode
		{
			get
			{
				return columnMode;
			}
			set
			{
				columnMode = value;
			}
		}

		/// <summary>
		/// Sets the spacing between two subsequent lines of nodes.
		/// Defaults to 10.
		/// </summary>
		/// <param name="spacing">the spacing between two subsequent lines of nodes.</param>
		public virtual double Spacing
		{
			set
			{
				if (value < 0)
				{
					throw new ArgumentException();
				}
				spacing = value;
			}
			get
			{
				return spacing;
			}
		}

		/// <summary>
		/// Sets whether to mirror the individual lines of the resulting layout.
		/// This makes it possible to honor the orientation of the original layout.
		/// Defaults to true.
		/// </summary>
		/// <param name="mirror">whether to mirror the individual lines of the resulting layout.</param>
		public virtual bool Mirror
		{
			set
			{
				mirror = value;
			}
			get
			{
				return mirror;
			}
		}

		/// <summary>
		/// Sets whether to use fixed widths for the line created by the algorithm.
		///</summary>
		///<param name="fixedWidthLineBreaks">whether to use fixed widths for the line created by the algorithm.</param>
		public virtual bool FixedWidthLineBreaks
		{
			set
			{
				fixedWidthLineBreaks = value;
			}
			get
			{
				return fixedWidthLineBreaks;
			}
		}

		/// <summary>
		/// Sets the target ratio between the width and the height of the desired aspect ratio.
		/// Defaults to 1. If both <c>fixedWidthLineBreak</c> and aspect ratio
		/// are defined, the aspect ratio is ignored.
		/// </summary>
		///<see cref="GraphLayoutLineWrapper.FixedWidthLineBreaks"/>
		///<param name="targetAspectRatio">the target ratio between the width and the height of the desired aspect ratio.</param>
		public virtual double TargetRatio
		{
			set
			{
				// Zero and negatives are rejected because the ratio is a divisor, both in
				// 1.0/targetRatio and in the relative deviations of CalcBestWrapping.
				if (value <= 0)
				{
					throw new ArgumentException();
				}
				targetRatio = value;
			}
			get
			{
				return targetRatio;
			}
		}

		/// <summary>
		/// Sets the width of the lines created by the algorithm for the case
		/// <c>fixedWidthLineBreak</c> is set to true.
		/// </summary>
		///<see cref="GraphLayoutLineWrapper.FixedWidthLineBreaks"/>
		///<param name="fixedWidth">the width of the lines created by the algorithm.</param>
		public virtual double FixedWidth
		{
			set
			{
				fixedWidth = value;
			}
			get
			{
				return fixedWidth;
			}
		}

		// Applies the layout
		public override void ApplyLayout(LayoutGraph graph)
		{
			// The wrapped core layout, if any, runs first so that wrapping works on its finished
			// coordinates.
			if (CoreLayout != null)
			{
				CoreLayout.ApplyLayout(graph);
			}

			// An empty graph is left untouched; events.First below needs at least one node.
			if (graph != null && graph.NodeCount > 0)
			{
				double ratio = targetRatio;
				OrientationLayout orientationLayout = null;
				OrientationLayout orientationLayout2 = null;
				// Both orientation layouts are prepared before wrapping and completed after it in
				// reverse order; the ratio is inverted to match, e.g. a target of 2 becomes 0.5.
				if (columnMode)
				{
					orientationLayout = new OrientationLayout(LayoutOrientation.BottomToTop);
					orientationLayout2 = new OrientationLayout(LayoutOrientation.LeftToRight);
					orientationLayout.PrepareOrientationChange(graph);
					orientationLayout2.PrepareOrientationChange(graph);
					ratio = 1.0/targetRatio;
				}

				IntRectangle boundingBox = graph.GetBoundingBoxInternal();
				// Ratio of the drawing as it stands. Wrapping happens only when the drawing is
				// wider than the target (ratio < currentRatio), or always in fixed width mode.
				double currentRatio = (double) boundingBox.width2/boundingBox.height2;
				//sort the events from left to right
				IComparer<object> eventComparer = new EventComparer();
				
				if (fixedWidthLineBreaks || ratio < currentRatio)
				{
					// One event array per edge, indexed by edge index; CreateEdgeEvents fills it
					// and SplitLongEdges may replace single entries.
					EdgeEvent[][] edgeEvents = new EdgeEvent[graph.E][];
					YList events = CreateNodeEvents(graph, edgeEvents);
					//create sorted list of node begin and end events, where begin index < end index
					events.Sort(eventComparer);
					//find the blocks of overlapping nodes
					IList<object> blocks = new ObjectArrayList();
					//num of nodes currently on X scan line
					int openNodeCount = 0;
					//first block start
					double blockStart = ((NodeEvent) events.First).coordinate;
					//the current block event (begin)
					BlockEvent currentBlockEvent = null;
					// Finds maximal runs of overlapping node intervals by counting open nodes.
					// Begins sort before ends at equal x, so nodes that only touch fall into one
					// block. Example: nodes spanning [0,10], [5,20] and [30,40] give the blocks
					// [0,20] and [30,40].
					for (ListCell cell = events.FirstCell; cell != null; cell = cell.Succ())
					{
						NodeEvent nodeEvent = (NodeEvent) cell.Info;
						if (nodeEvent.begin)
						{
							if (openNodeCount == 0)
							{
								BlockEvent blockEvent = new BlockEvent(nodeEvent.coordinate, true);
								// The block's begin event goes before its first node event;
								// inserting before the current cell does not disturb the forward
								// walk.
								events.InsertBefore(blockEvent, cell);
								blockStart = nodeEvent.coordinate;
								currentBlockEvent = blockEvent;
							}
							openNodeCount++;
							continue;
						}
						openNodeCount--;
						if (openNodeCount != 0)
						{
							continue;
						}
						// Storing the block end as the begin event's extent makes its GetExtent
						// cover the whole block, so BuildColumns cannot break a line anywhere
						// inside it.
						currentBlockEvent.extent = nodeEvent.coordinate;
						currentBlockEvent = null;
						// The walk continues from the inserted end event's cell, so the next step
						// skips it and never casts a BlockEvent to NodeEvent.
						cell = events.InsertAfter(new BlockEvent(nodeEvent.coordinate, false), cell);
						blocks.Add(new[]
						{
							blockStart,
							nodeEvent.coordinate
						});
					}

					// With one block, every node overlaps its neighbour in x and there is no place
					// to break, so the drawing stays as it is.
					if (blocks.Count > 1)
					{
						CreateEdgeEvents(graph, edgeEvents, events);
						//create sorted list of node begin end edge begin+end events, where begin index < end index
						events.Sort(eventComparer);
						//build the lines
						Column[] nodeColumns = new Column[graph.N];
						// BuildColumns fills nodeColumns and every event's column, and the later
						// calls depend on each other in this order. SplitLongEdges needs the end
						// events' lines. CollectCrossings needs segments that span at most one
						// boundary. The offsets need the crossing levels, and routing needs the
						// offsets.
						Column[] columns = fixedWidthLineBreaks ? BuildColumns(events, edgeEvents, nodeColumns, fixedWidth) : CalcBestWrapping(events, edgeEvents, nodeColumns, ratio);
						//assign the lines of the end nodes to the edge events
						AssignNodeColumns(graph, nodeColumns, edgeEvents);
						//add bends where an edge skips lines
						SplitLongEdges(graph, edgeEvents, columns);
						//collect the crossings of edge segments with line boundaries
						CollectCrossings(graph, edgeEvents);
						AssignCrossingLevels(columns);
						int[] levelCounts = CalcColumnOffsets(columns);
						RouteEdges(graph, edgeEvents, columns, levelCounts);
						MoveNodes(columns, graph);
						new RemoveCollinearBendsStage().ApplyLayout(graph);
					}
				}

				// Completes the two orientation changes in reverse order of preparation.
				if (columnMode)
				{
					orientationLayout2.CompleteOrientationChange(graph);
					orientationLayout.CompleteOrientationChange(graph);
				}
			}
		}

		/// <summary>
		/// Bisects the line width between 50 and the x-span of all events plus 1000, looking for
		/// the wrapping whose bounds ratio is closest to the target. Closeness is the relative
		/// deviation |r/ratio - 1|, so against a target of 1, ratios 0.5 and 2 score 0.5 and 1. If
		/// even the narrowest wrapping is wider than the target, or the widest narrower, that
		/// extreme is returned at once.
		/// </summary>
		private Column[] CalcBestWrapping(YList events, EdgeEvent[][] edgeEvents, Column[] nodeColumns,
			double ratio)
		{
			double minWidth = 50;
			//fairly small line width
			Column[] columns = BuildColumns(events, edgeEvents, nodeColumns, minWidth);
			Rectangle2D bounds = CalcBounds(columns);
			double minRatio = bounds.width/bounds.height;
			if (ratio < minRatio)
			{
				return columns;
			}
			// The widest candidate width is the x-span from first to last event plus 1000.
			double maxWidth = ((SweepEvent) events.LastCell.Info).coordinate -
				((SweepEvent) events.FirstCell.Info).coordinate + 1000;
			//fairly large line width - all nodes in a row
			columns = BuildColumns(events, edgeEvents, nodeColumns, maxWidth);
			bounds = CalcBounds(columns);
			double maxRatio = bounds.width/bounds.height;
			if (ratio > maxRatio)
			{
				return columns;
			}
			double bestWidth = maxWidth;
			double bestRatio = maxRatio;
			// The search starts from whichever extreme scores closer to the target.
			if (Math.Abs(minRatio/ratio - 1.0) < Math.Abs(bestRatio/ratio - 1.0))
			{
				bestWidth = minWidth;
				bestRatio = minRatio;
			}
			for (int i = 0; i < 20; i++)
			{
				// Tries the midpoint of the interval. A result wider than the target lowers the
				// upper bound, otherwise the lower bound rises. Example: bounds 50 and 1050 try
				// 550 first; if that yields ratio 1.5 against a target of 1, the next try is 300.
				double width = maxWidth*0.5 + minWidth*0.5;
				columns = BuildColumns(events, edgeEvents, nodeColumns, width);
				bounds = CalcBounds(columns);
				double currentRatio = bounds.width/bounds.height;
				if (Math.Abs(currentRatio/ratio - 1.0) < Math.Abs(bestRatio/ratio - 1.0))
				{
					bestWidth = width;
					bestRatio = currentRatio;
				}
				if (currentRatio > ratio)
				{
					maxRatio = currentRatio;
					maxWidth = width;
					//bounding box is larger than desired
				}
				else
				{
					//bounding box is smaller than desired
					minRatio = currentRatio;
					minWidth = width;
				}
				// Ends after 20 halvings or once the interval is narrower than 10 units.
				if (maxWidth - minWidth < 10)
				{
					break;
				}
				//stop if we are close to the solution
			}
			// Rebuilds at the best width because BuildColumns overwrites every event's column and
			// nodeColumns, which still hold the last width tried.
			return BuildColumns(events, edgeEvents, nodeColumns, bestWidth);
		}

		//returns the bounding box of a set of lines
		private Rectangle2D CalcBounds(Column[] columns)
		{
			// Computes offsets for this trial layout, then unions each line's bounds shifted by
			// its offsets.
			int[] levelCounts = CalcColumnOffsets(columns);
			// Starts from the same -1 sized rectangle that Column uses for empty bounds.
			Rectangle2D result = new Rectangle2D(0, 0, -1, -1);
			for (int i = 0; i < columns.Length; i++)
			{
				Column column = columns[i];
				Rectangle2D bounds = (Rectangle2D) column.bounds.Clone();
				bounds.left += column.offsetX;
				bounds.top += column.offsetY;
				int levelCount = levelCounts[i];
				// Adds the channel for the line's own crossing levels, to the right normally and
				// to the left for odd lines in mirror mode. Example: 2 levels, edgeSpacing 5 and
				// spacing 10 add 20.
				if (levelCount > 0)
				{
					if (!mirror)
					{
						bounds.width += edgeSpacing*levelCount + spacing;
					}
					else if ((i & 1) == 1)
					{
						bounds.left -= edgeSpacing*levelCount + spacing;
						bounds.width += edgeSpacing*levelCount + spacing;
					}
					else
					{
						bounds.width += edgeSpacing*levelCount + spacing;
					}
				}
				// Without mirroring, the previous line's channel is counted as well: on the left
				// of even lines, on the right of odd ones.
				if (i > 0 && !mirror)
				{
					int previousLevelCount = levelCounts[i - 1];
					if (previousLevelCount > 0)
					{
						if ((i & 1) == 0)
						{
							bounds.left -= edgeSpacing*previousLevelCount + spacing;
							bounds.width += edgeSpacing*previousLevelCount + spacing;
						}
						else
						{
							bounds.width += edgeSpacing*previousLevelCount + spacing;
						}
					}
				}
				Geom.CalcUnion(result, bounds, result);
			}
			// Offsets are reset so the returned columns start unshifted. CalcColumnOffsets skips
			// lines with empty bounds and adds to offsetX, so leftover values would be counted a
			// second time.
			for (int j = 0; j < columns.Length; j++)
			{
				Column column = columns[j];
				column.offsetY = 0;
				column.offsetX = 0;
			}
			return result;
		}

		//creates the begin and end events of the nodes
		private YList CreateNodeEvents(LayoutGraph graph, EdgeEvent[][] edgeEvents)
		{
			// Each node gives a begin event at its left side and an end event at its right side.
			YList events = new YList();
			var nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				var node = nodeCursor.Node;
				INodeLayout layout = graph.GetLayout(node);
				events.Add(new NodeEvent(node, layout.X, true));
				events.Add(new NodeEvent(node, layout.X + layout.Width, false));
				nodeCursor.Next();
			}
			return events;
		}

		//adds the events of the edge end points and bends to the event list and stores them per edge
		private void CreateEdgeEvents(LayoutGraph graph, EdgeEvent[][] edgeEvents, YList events)
		{
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				// The array has one slot per path point: source, every bend in order, then target,
				// so slot p holds path point p.
				EdgeEvent[] edgeEventArray = edgeEvents[edge.Index] = new EdgeEvent[graph.GetLayout(edge).PointCount() + 2];
				// The source and the first bend both carry pointIndex 0, bend i carries i, and the
				// target carries the bend count. So the segment from path point k to k+1 has
				// pointIndex k on both of its end events, which is how ProcessEvent pairs them.
				events.Add(edgeEventArray[0] = new EdgeEvent(edge, graph.GetSourcePointAbs(edge), 0, EdgeEvent.SourceKind));
				YList pointList = graph.GetPointList(edge);
				int i = 0;
				for (ListCell cell = pointList.FirstCell; cell != null; cell = cell.Succ())
				{
					var point = (YPoint) cell.Info;
					events.Add(edgeEventArray[i + 1] = new EdgeEvent(edge, point, i, EdgeEvent.BendKind));
					i++;
				}

				events.Add(edgeEventArray[i + 1] = new EdgeEvent(edge, graph.GetTargetPointAbs(edge), i, EdgeEvent.TargetKind));
				edgeCursor.Next();
			}
		}

		//adjusts node x-positions for different line mirroring etc.
		private void MoveNodes(Column[] columns, LayoutGraph graph)
		{

			for (int i = 1; i < columns.Length; i++)
			{
				Column column = columns[i];
				double dx;
				double dy;
				// Odd lines in mirror mode are reflected through the center of their bounds.
				// Example: bounds from x 0 to 100 and a node spanning x 10 to 30 give a new x of
				// offsetX + 70.
				if ((i & 1) == 1 && mirror)
				{
					for (ListCell cell = column.nodes.FirstCell; cell != null; cell = cell.Succ())
					{
						Node node = (Node) cell.Info;
						INodeLayout nodeLayout = graph.GetLayout(node);
						double x = column.bounds.left + column.offsetX +
						           ((column.bounds.MaxX - (nodeLayout.X + nodeLayout.Width)));
						nodeLayout.SetLocation(x,
							column.offsetY + column.bounds.top +
							(column.bounds.top + column.bounds.height) -
							(nodeLayout.Y + nodeLayout.Height));
						// A point reflection turns the node by 180 degrees, so relative port
						// offsets are negated to keep every edge end on the same spot of the node.
						for (Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
						{
							YPoint targetPoint = graph.GetTargetPointRel(edge);
							graph.SetTargetPointRel(edge, new YPoint(-targetPoint.x, -targetPoint.y));
						}
						for (Edge edge2 = node.FirstOutEdge; edge2 != null; edge2 = edge2.NextOutEdge)
						{
							var sourcePoint = graph.GetSourcePointRel(edge2);
							graph.SetSourcePointRel(edge2, new YPoint(-sourcePoint.x, -sourcePoint.y));
						}
					}
				}
				else
				{
					// Other lines are translated by their offsets.
					dx = column.offsetX;
					dy = column.offsetY;
					for (ListCell cell2 = column.nodes.FirstCell; cell2 != null; cell2 = cell2.Succ())
					{
						Node node2 = (Node) cell2.Info;
						INodeLayout nodeLayout2 = graph.GetLayout(node2);
						nodeLayout2.SetLocation(nodeLayout2.X + dx, nodeLayout2.Y + dy);
					}
				}
			}
		}

		//routes the edges through the lines
		private void RouteEdges(LayoutGraph graph, EdgeEvent[][] edgeEvents, Column[] columns,
			int[] levelCounts)
		{
			// Rebuilds each edge's bend list. Before every original bend it adds detour bends for
			// each line boundary between the previous point's line and the bend's line, then
			// places the bend with its line's offset or mirroring.
			var edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				var edge = edgeCursor.Edge;
				// Slot 0 is the source, so the k-th bend's event is read from slot k+1.
				var posInEdgeArray = 1;
				var pointList = graph.GetPointList(edge);
				var points = new YList();
				var events = edgeEvents[edge.Index];
				var previousColumn = events[0].column;
				var previousPoint = graph.GetSourcePointAbs(edge);
				for (var listCell = pointList.FirstCell; listCell != null; listCell = listCell.Succ())
				{
					var point = (YPoint) listCell.Info;
					var bendEvent = events[posInEdgeArray];
					var column = bendEvent.column;
					AddCrossingBends(column, previousColumn, columns, previousPoint, point, points, bendEvent.level,
						levelCounts);
					previousPoint = point;
					previousColumn = column;
					// Same reflection as MoveNodes applies to bends on odd lines, so bends stay
					// attached to their mirrored nodes.
					if (mirror)
					{
						if ((column.index & 1) == 0)
							points.Add(new YPoint(point.x + column.offsetX, point.y + column.offsetY));
						else
						{
							var y = column.offsetY + column.bounds.top +
							        (column.bounds.top + column.bounds.height - point.y);
							var x = column.bounds.left + column.offsetX +
							        (column.bounds.MaxX - point.x);
							points.Add(new YPoint(x, y));
						}
					}
					else
						points.Add(new YPoint(point.x + column.offsetX, point.y + column.offsetY));
					posInEdgeArray++;
				}
				// The target point itself is not added to the bend list; it follows from the moved
				// node and its port. Only the detours up to its line are needed.
				var targetPointAbs = graph.GetTargetPointAbs(edge);
				var targetEvent = events[events.Length - 1];
				var targetColumn = targetEvent.column;
				if (events[events.Length - 1].column != previousColumn)
				{
					AddCrossingBends(targetColumn, previousColumn, columns, previousPoint, targetPointAbs,
						points, targetEvent.level,
						levelCounts);
				}
				graph.SetPoints(edge, points);
				edgeCursor.Next();
			}
		}

		//precomputing for all lines: what is subsequent y axis translation of the lines (used
		//in computing where to add edge bends etc)
		private int[] CalcColumnOffsets(Column[] columns)
		{
			// levelCounts[i] is the number of distinct crossing levels at line i's closing x.
			var levelCounts = new int[columns.Length];
			for (var i = 0; i < columns.Length; i++)
				levelCounts[i] = CountLevels(columns[i].crossingEvents);
			for (var j = 1; j < columns.Length; j++)
			{
				var previous = columns[j - 1];
				var current = columns[j];
				// Lines also receive their final index here.
				current.index = j;
				// Lines with empty bounds keep whatever offsets they had, which is why CalcBounds
				// resets them.
				if (!(current.bounds.width < 0))
				{
					var dx = previous.bounds.left + previous.offsetX - current.bounds.left;
					double dy;
					// Stacks the line below the previous one with a gap of spacing. Without
					// mirroring, crossings on the previous line widen the gap for the detours
					// running beneath it. Example: 3 levels, edgeSpacing 5 and spacing 10 give a
					// gap of 30 instead of 10.
					if (mirror)
						dy = previous.bounds.MaxY + previous.offsetY - current.bounds.top +
						       spacing;
					else if (levelCounts[j - 1] > 0)
						dy = previous.offsetY + previous.bounds.MaxY - current.bounds.top +
						       levelCounts[j - 1]*edgeSpacing - edgeSpacing + spacing*2;
					else
						dy = previous.offsetY + previous.bounds.MaxY - current.bounds.top +
						       spacing;
					current.offsetX = dx;
					current.offsetY = dy;
				}
			}
			// Shifts lines right to leave room for the vertical channel on their left. Without
			// mirroring it uses the previous line's levels; in mirror mode it uses the line's own
			// levels when its index is odd and the previous line's when even. Example: 2 levels,
			// edgeSpacing 5 and spacing 10 shift by 15.
			if (!mirror)
			{
				for (var k = 1; k < columns.Length; k++)
				{
					var levelIndex = k - 1;
					var column = columns[k];
					if (levelCounts[levelIndex] > 0)
						column.offsetX += levelCounts[levelIndex]*edgeSpacing - edgeSpacing + spacing;
				}
			}
			else
			{
				for (var k = 1; k < columns.Length; k++)
				{
					var levelIndex = (k & 1) == 1 ? k : k - 1;
					var column = columns[k];
					if (levelCounts[levelIndex] > 0)
						column.offsetX += levelCounts[levelIndex]*edgeSpacing - edgeSpacing + spacing;
				}
			}
			return levelCounts;
		}

		//sorts the crossing events of each line by their y-coordinate, assigns them levels
		//and extends the line bounds accordingly
		private void AssignCrossingLevels(Column[] columns)
		{
			for (var i = 0; i < columns.Length; i++)
			{
				//sort the crossings according to their y-coordinate
				Column column = columns[i];
				column.crossingEvents.Sort(new CrossingComparer());
				// Equal crossing y values share a level. Example: sorted values 3, 3, 7 get levels
				// 0, 0, 1.
				int level = -1;
				var maxY = double.MinValue;
				var minY = double.MaxValue;
				var lastY = double.MaxValue;
				for (ListCell cell = column.crossingEvents.FirstCell;
					cell != null;
					cell = cell.Succ())
				{
					EdgeEvent crossing = (EdgeEvent) cell.Info;
					if (lastY != crossing.crossingY)
					{
						level++;
						lastY = crossing.crossingY;
					}
					crossing.level = level;
					maxY = Math.Max(maxY, crossing.crossingY);
					minY = Math.Min(minY, crossing.crossingY);
				}
				if (column.crossingEvents.Count > 0)
				{
					if (i > 0)
					{
						Geom.CalcUnion(column.bounds,
							new Rectangle2D(columns[i - 1].startX, minY, 0, maxY - minY),
							column.bounds);
						Geom.CalcUnion(column.bounds,
							new Rectangle2D(column.startX, minY, 0, maxY - minY), column.bounds);
					}
					else
					{
						Geom.CalcUnion(column.bounds,
							new Rectangle2D(column.startX, minY, 0, maxY - minY), column.bounds);
					}
					if (i < columns.Length - 1)
					{
						Geom.CalcUnion(columns[i + 1].bounds,
							new Rectangle2D(column.startX, minY, 0, maxY - minY),
							columns[i + 1].bounds);
					}
				}
			}
		}

		//collects the crossings of edge segments with the line boundaries
		private void CollectCrossings(LayoutGraph graph, EdgeEvent[][] edgeEvents)
		{

			// For each segment whose ends lie in different lines, computes where it meets the
			// lower line's closing x. The y is stored on the later event, which is added to that
			// lower line's crossing list.
			var edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				var edge = edgeCursor.Edge;
				var events = edgeEvents[edge.Index];
				var previous = events[0];
				for (var i = 1; i < events.Length; i++)
				{
					var current = events[i];
					var columnDelta = current.column.index - previous.column.index;
					if (columnDelta != 0)
					{
						var previousPoint = previous.point;
						var currentPoint = current.point;
						Column column;
						if (columnDelta > 0)
							column = previous.column;
						else
							column = current.column;
						current.crossingY = CalcCrossingY(currentPoint, previousPoint, column);
						column.crossingEvents.Add(current);
					}
					previous = current;
				}
				edgeCursor.Next();
			}
		}

		//adds bends where an edge segment skips lines, so that each segment connects neighboring lines
		private void SplitLongEdges(LayoutGraph graph, EdgeEvent[][] edgeEvents, Column[] columns)
		{

			var edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				var edge = edgeCursor.Edge;
				var events = edgeEvents[edge.Index];
				var previous = events[0];
				for (var i = 1; i < events.Length; i++)
				{
					var current = events[i];
					var columnDelta = current.column.index - previous.column.index;
					while (columnDelta > 1 || columnDelta < -1)
					{
						IList<object> eventList =
							new ObjectArrayList(ArrayUtilities.AsList(events));
						Column column;
						YPoint bendPoint;
						if (columnDelta > 0)
						{
							var previousColumn = previous.column;
							column = columns[previousColumn.index + 1];
							var crossingY = CalcCrossingY(current.point, previous.point, previousColumn);
							bendPoint = new YPoint(previousColumn.startX, crossingY);
							columnDelta--;
						}
						else
						{
							// Going backward, the bend sits at the closing x of the line just
							// below the previous one and belongs to that line.
							column = columns[previous.column.index - 1];
							var crossingY = CalcCrossingY(current.point, previous.point, column);
							bendPoint = new YPoint(column.startX, crossingY);
							columnDelta++;
						}
						var bendEvent = new EdgeEvent(edge, bendPoint, i, EdgeEvent.BendKind);
						bendEvent.column = column;
						previous = bendEvent;
						// The bend goes into both the event array and the graph's bend list, at i
						// - 1 because slot 0 of the events is the source. This keeps the two
						// aligned as RouteEdges expects.
						eventList.Insert(i, bendEvent);
						var pointList = graph.GetPointList(edge);
						pointList.Insert(i - 1, bendPoint);
						graph.SetPoints(edge, pointList);
						for (var j = i + 1; j < eventList.Count; j++)
						{
							((EdgeEvent) eventList[j]).pointIndex = j;
						}
						events = (EdgeEvent[]) CollectionExtensions.CopyToArray<object>(eventList, new EdgeEvent[eventList.Count]);
						edgeEvents[edge.Index] = events;
						// i moves past the new bend so it points at current again, and the while
						// loop rechecks the shortened gap.
						i++;
					}
					previous = events[i];
				}
				edgeCursor.Next();
			}
		}

		//assigns the lines of the nodes to the end events of their edges
		private void AssignNodeColumns(LayoutGraph graph, Column[] nodeColumns, EdgeEvent[][] edgeEvents)
		{
			// Edge end events take the line holding their node, replacing the line they were swept
			// into, so each edge end moves with its node.
			var nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				var node = nodeCursor.Node;
				Column column = nodeColumns[node.Index];
				for (var edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
				{
					var inEvents = edgeEvents[edge.Index];
					inEvents[inEvents.Length - 1].column = column;
				}
				for (Edge edge2 = node.FirstOutEdge; edge2 != null; edge2 = edge2.NextOutEdge)
				{
					var outEvents = edgeEvents[edge2.Index];
					outEvents[0].column = column;
				}
				nodeCursor.Next();
			}
		}

		//the main algorithm
		private Column[] BuildColumns(YList events, EdgeEvent[][] edgeEvents, Column[] nodeColumns,
			double lineWidth)
		{
			// Sweeps the sorted events once, filling lines from left to right. openNodes and
			// openEdges hold the nodes and edge segments whose span covers the sweep position.
			var columns = new ObjectArrayList();
			var openNodes = new YList();
			var openEdges = new YList();
			var lastX = double.MinValue;
			var lineStart = ((SweepEvent) events.First).coordinate;
			// Channel width reserved at the previous break; it is subtracted again from the width
			// of the line that follows.
			double edgeShift = 0;
			var column = new Column(double.MaxValue);
			columns.Add(column);
			// Rightmost extent seen so far. A break is only considered at an x beyond it, so it
			// never falls inside a node, a block or an edge end's node.
			var maxExtent = lineStart;
			for (var listCell = events.FirstCell; listCell != null; listCell = listCell.Succ())
			{
				SweepEvent sweepEvent = (SweepEvent) listCell.Info;
				// Breaks are considered only when the sweep reaches a new x that lies past every
				// extent seen.
				if (lastX < sweepEvent.coordinate && sweepEvent.coordinate > maxExtent)
				{
					var levelCount = CountLevels(openEdges);
					// Reserves room for the open segments that will cross this break: (levels - 1)
					// * edgeSpacing + spacing. Example: 3 open segments with edgeSpacing 5 and
					// spacing 10 give 20; with none open it is 0.
					var edgeSpace = levelCount > 0 ? levelCount*edgeSpacing - edgeSpacing + spacing : 0;
					//compute current wrapping width
					var width = Math.Max(lineWidth - edgeShift - edgeSpace, 100);
					// Closes the line at lineStart + width when the event lies beyond it. The new
					// width is at least the event's extent minus the new start plus 1, so the
					// condition fails afterwards and the body runs at most once.
					while (sweepEvent.coordinate >= lineStart + width)
					{
						var eventsBefore = openEdges;
						// The closing line keeps the old list as eventsBefore, and the copy
						// continues as the open list of the new line.
						openEdges = new YList(openEdges);
						//event at an interval boundary -> close the line
						lastX = Math.Max(lastX, lineStart + width);
						edgeShift = edgeSpace;
						lineStart = lastX;
						width = Math.Max(lineWidth - edgeShift - edgeSpace, 100);
						width = Math.Max(width, sweepEvent.GetExtent() - lineStart + 1);
						column.eventsBefore = eventsBefore;
						column.startX = lastX;
						column = StartNextColumn(column, columns, openEdges, lastX);
					}
					// An event that starts inside the line but reaches past its end starts a new
					// line at its own x. If the current line is still empty, it is reused instead.
					if (sweepEvent.coordinate > lineStart && sweepEvent.GetExtent() > lineStart + width)
					{
						var eventsBefore = openEdges;
						openEdges = new YList(openEdges);
						lastX = sweepEvent.coordinate;
						edgeShift = edgeSpace;
						lineStart = lastX;
						if (column.bounds.height >= 0)
						{
							width = Math.Max(lineWidth - edgeShift - edgeSpace, 100);
							width = Math.Max(width, sweepEvent.GetExtent() - lineStart + 1);
							column.eventsBefore = eventsBefore;
							column.startX = lastX;
							column = StartNextColumn(column, columns, openEdges, lastX);
						}
					}
				}
				// Extent and lastX are updated before processing, and ProcessEvent then attaches
				// the event to the current line.
				maxExtent = Math.Max(maxExtent, sweepEvent.GetExtent());
				lastX = sweepEvent.coordinate;
				sweepEvent.ProcessEvent(openNodes, openEdges, column, edgeEvents, nodeColumns);
			}
			// The last line closes at the last event's x.
			column.startX = lastX;
			return (Column[]) columns.ToArray(new Column[columns.Count]);
		}

		//counts the distinct crossing levels of the given edge events
		private static int CountLevels(YList crossingEvents)
		{
			if (crossingEvents == null)
			{
				return 0;
			}
			// Sorts a copy so the caller's list keeps its order.
			var sortedEvents = new YList(crossingEvents);
			sortedEvents.Sort(new CrossingOrderComparer());
			var lastY = double.MinValue;
			var count = 0;
			for (var listCell = sortedEvents.FirstCell; listCell != null; listCell = listCell.Succ())
			{
				EdgeEvent edgeEvent = (EdgeEvent) listCell.Info;
				var crossingY = edgeEvent.crossingY;
				// Events whose crossing was never computed (still MinValue) each count as a level
				// of their own; other values count once per distinct y. Example: MinValue,
				// MinValue, 4, 4, 9 give 4.
				if (crossingY == double.MinValue)
				{
					count++;
				}
				else
				{
					if (crossingY > lastY)
					{
						lastY = crossingY;
						count++;
					}
				}
			}
			return count;
		}

		//inserts a new line into the line list
		private Column StartNextColumn(Column column, ObjectArrayList columns, YList openEdges,
			double startX)
		{
			// Creates and appends the next line, then computes where each open segment crosses the
			// previous line's closing x.
			Column previous = column;
			column = new Column(double.MaxValue);
			column.index = columns.Count;
			columns.Add(column);
			if (openEdges.Count > 0)
			{
				var minY = double.MaxValue;
				var maxY = double.MinValue;
				for (var listCell = openEdges.FirstCell; listCell != null; listCell = listCell.Succ())
				{
					var edgeEvent = (EdgeEvent) listCell.Info;
					var edge = edgeEvent.edge;
					var pathList = ((LayoutGraph) edge.Graph).GetPathList(edge);
					var point = edgeEvent.point;
					// The segment's second point is a path point chosen by the event's kind and
					// pointIndex.
					var otherPoint = (YPoint) (edgeEvent.kind == EdgeEvent.SourceKind ? pathList[1] : pathList[edgeEvent.pointIndex + 1]);
					var crossingY = CalcCrossingY(point, otherPoint, previous);
					edgeEvent.crossingY = crossingY;
					minY = Math.Min(minY, crossingY);
					maxY = Math.Max(maxY, crossingY);
				}
				var previousBounds = previous.bounds;
				// The previous line grows by a 1-wide strip over the crossing span, and the new
				// line's bounds start as that strip at startX. Both lines thus reserve room for
				// the segments passing between them.
				Geom.CalcUnion(previousBounds,
					new Rectangle2D(previous.startX, minY, 1, maxY - minY), previousBounds);
				column.bounds.SetFrame(startX, minY, 1, maxY - minY);
			}
			return column;
		}

		//computes y coordinate for a bend and a line
		private double CalcCrossingY(YPoint point, YPoint otherPoint, Column column)
		{
			// Linear interpolation at the line's closing x; a vertical segment gives the mean of
			// both y values. Example: points (100,50) and (0,0) with closing x 40 give y 20.
			double value;
			if (point.x == otherPoint.x)
				value = (otherPoint.y + point.y)*0.5;
			else
				value = otherPoint.y +
				        (point.y - otherPoint.y)*(column.startX - otherPoint.x)/
				        (point.x - otherPoint.x);
			return value;
		}

		/// <summary>
		/// Appends detour bends, in final coordinates, that carry a segment from fromColumn to
		/// toColumn across each boundary in between. At each boundary it leaves the line at the
		/// closing x, runs through a channel beside the lines, and enters the next line at that
		/// same x.
		/// </summary>
		private void AddCrossingBends(Column toColumn, Column fromColumn, Column[] columns,
			YPoint sourcePoint, YPoint targetPoint, YList points, int level, int[] levelCounts)
		{
			var columnDelta = toColumn.index - fromColumn.index;
			if (columnDelta != 0)
			{
				// level * edgeSpacing pulls inner levels toward the lines, while extraSpace =
				// (levels - 1) * edgeSpacing puts level 0 outermost. Example: 3 levels,
				// edgeSpacing 5 and spacing 10 put level 0 at the line end + 20 and level 2 at +
				// 10.
				var levelShift = level*edgeSpacing;
				if (columnDelta > 0)
				{
					for (var i = fromColumn.index; i < toColumn.index; i++)
					{
						Column column = columns[i];
						var extraSpace = levelCounts[i]*edgeSpacing - edgeSpacing;
						var crossingY = CalcCrossingY(sourcePoint, targetPoint, column);
						Column next = columns[i + 1];
						Rectangle2D bounds = column.bounds;
						// In mirror mode the side is chosen by toColumn's parity: entering an odd
						// line turns around the right side with the mirrored y of the next line,
						// otherwise around the left side.
						if (mirror)
						{
							if ((toColumn.index & 1) == 1)
							{
								points.Add(new YPoint(column.startX + column.offsetX,
									crossingY + column.offsetY));
								double right = Math.Max(column.bounds.MaxX + column.offsetX + spacing,
									next.bounds.MaxX + next.offsetX + spacing);
								points.Add(new YPoint(right + extraSpace - levelShift, crossingY + column.offsetY));
								var nextY = next.offsetY + next.bounds.top +
								           (next.bounds.top + next.bounds.height - crossingY);
								points.Add(new YPoint(right + extraSpace - levelShift, nextY));
								points.Add(new YPoint(
									next.offsetX + next.bounds.left +
									(next.bounds.MaxX - column.startX), nextY));
							}
							else
							{
								var mirroredY = bounds.top + column.offsetY +
								           (bounds.top + bounds.height - crossingY);
								points.Add(new YPoint(
									column.bounds.left + column.offsetX + (bounds.MaxX - column.startX),
									mirroredY));
								var left = Math.Min(column.bounds.left + column.offsetX - spacing,
									next.bounds.left + next.offsetX - spacing);
								points.Add(new YPoint(left - levelShift, mirroredY));
								var nextY = crossingY + next.offsetY;
								points.Add(new YPoint(left - levelShift, nextY));
								points.Add(new YPoint(column.startX + next.offsetX, nextY));
							}
						}
						else
						{
							// Without mirroring, the detour runs right past the line end, down
							// below the line, left to the channel before the next line, up to the
							// crossing y, then to the boundary x in the next line.
							points.Add(new YPoint(column.startX + column.offsetX,
								crossingY + column.offsetY));
							var right = bounds.MaxX + column.offsetX + spacing;
							points.Add(new YPoint(right + extraSpace - levelShift, crossingY + column.offsetY));
							var belowY = column.offsetY + bounds.MaxY + spacing +
							            extraSpace - levelShift;
							points.Add(new YPoint(right + extraSpace - levelShift, belowY));
							points.Add(new YPoint(
								next.bounds.left + next.offsetX - spacing - levelShift, belowY));
							points.Add(new YPoint(
								next.bounds.left + next.offsetX - spacing - levelShift,
								crossingY + next.offsetY));
							points.Add(new YPoint(column.startX + next.offsetX,
								crossingY + next.offsetY));
						}
					}
				}
				else
				{
					// Going back to earlier lines, the same detours are walked in reverse, one
					// boundary at a time from fromColumn down to toColumn.
					var k = fromColumn.index;
					while (k > toColumn.index)
					{
						Column current = columns[k];
						var previous = columns[k - 1];
						var extraSpace = levelCounts[k - 1]*edgeSpacing - edgeSpacing;
						var crossingY = CalcCrossingY(targetPoint, sourcePoint, previous);
						if (mirror)
						{
							var rect = previous.bounds;
							if ((toColumn.index & 1) == 1)
							{
								var mirroredY = rect.top + previous.offsetY +
								            (rect.top + rect.height - crossingY);
								points.Add(new YPoint(previous.startX + current.offsetX,
									crossingY + current.offsetY));
								var left = Math.Min(previous.bounds.left + previous.offsetX,
									current.bounds.left + current.offsetX);
								points.Add(new YPoint(left - spacing - levelShift, crossingY + current.offsetY));
								points.Add(new YPoint(left - spacing - levelShift, mirroredY));
								points.Add(new YPoint(
									previous.offsetX + previous.bounds.left +
									(previous.bounds.MaxX - previous.startX), mirroredY));
							}
							else
							{
								var previousY = crossingY + previous.offsetY;
								var mirroredY = current.offsetY + current.bounds.top +
								            (current.bounds.top + current.bounds.height - crossingY);
								var right = Math.Max(current.bounds.MaxX + current.offsetX,
									previous.bounds.MaxX + previous.offsetX);
								points.Add(new YPoint(
									current.offsetX + current.startX + current.bounds.MaxX - current.startX,
									mirroredY));
								points.Add(new YPoint(right + spacing + extraSpace - levelShift, mirroredY));
								points.Add(new YPoint(right + spacing + extraSpace - levelShift, previousY));
								points.Add(new YPoint(previous.startX + previous.offsetX, previousY));
							}
						}
						else
						{
							points.Add(new YPoint(previous.startX + current.offsetX,
								crossingY + current.offsetY));
							points.Add(new YPoint(
								current.bounds.left + current.offsetX - spacing - levelShift,
								crossingY + current.offsetY));
							var belowY = previous.offsetY + previous.bounds.MaxY +
							            spacing + extraSpace - levelShift;
							points.Add(new YPoint(
								current.bounds.left + current.offsetX - spacing - levelShift,
								belowY));
							points.Add(new YPoint(
								previous.bounds.MaxX + previous.offsetX + spacing + extraSpace - levelShift,
								belowY));
							points.Add(new YPoint(
								previous.bounds.MaxX + previous.offsetX + spacing + extraSpace - levelShift,
								crossingY + previous.offsetY));
							points.Add(new YPoint(previous.startX + previous.offsetX,
								crossingY + previous.offsetY));
						}
						k--;
					}
				}
			}
		}

		/// <summary>
		/// An event of the x-sweep: coordinate is its sort position, GetExtent tells how far right
		/// it reaches, and column is the line ProcessEvent put it in.
		/// </summary>
		private abstract class SweepEvent
		{
			internal double coordinate;

			internal Column column;

			public abstract double GetExtent();

			public abstract void ProcessEvent(YList openNodes, YList openEdges, Column currentColumn,
				EdgeEvent[][] edgeEvents, Column[] nodeColumns);

			protected SweepEvent(double coordinate)
			{
				this.coordinate = coordinate;
			}
		}

		/// <summary>
		/// One wrapped line. startX stays MaxValue until the line closes, then holds the x where
		/// the next line begins. offsetX and offsetY are its translation from CalcColumnOffsets,
		/// and bounds start empty at -1, then grow by union with nodes, edge points and crossing
		/// strips.
		/// </summary>
		private sealed class Column
		{
			internal double startX;

			internal double offsetX;

			internal double offsetY;

			internal int index;

			internal readonly YList nodes;

			/// <summary>
			/// Events that closed a segment while this line was current.
			/// </summary>
			internal readonly YList edgeEvents;

			/// <summary>
			/// Events of segments crossing this line's closing x, carrying their crossingY and
			/// level.
			/// </summary>
			internal readonly YList crossingEvents;

			internal readonly Rectangle2D bounds;

			/// <summary>
			/// The open-segment list as it stood when this line closed.
			/// </summary>
			internal YList eventsBefore;

			public Column(double startX)
			{
				nodes = new YList();
				edgeEvents = new YList();
				crossingEvents = new YList();
				bounds = new Rectangle2D(0, 0, -1, -1);
				this.startX = startX;
			}
		}

		/// <summary>
		/// A source, bend or target point of an edge at its x. crossingY stays MinValue until a
		/// crossing is computed, and level is its rank among the distinct crossing values of its
		/// line.
		/// </summary>
		private class EdgeEvent : SweepEvent
		{
			internal const sbyte SourceKind = 0;

			internal const sbyte BendKind = 1;

			internal const sbyte TargetKind = 2;

			internal readonly Edge edge;

			internal readonly YPoint point;

			internal int pointIndex;

			internal readonly sbyte kind;

			internal int level;

			internal double crossingY = double.MinValue;

			public EdgeEvent(Edge edge, YPoint point, int pointIndex, sbyte kind) : base(point.x)
			{
				this.edge = edge;
				this.point = point;
				this.pointIndex = pointIndex;
				this.kind = kind;
			}

			/// <summary>
			/// Source and target reach at least to their node's right side, so no break falls
			/// between an edge end and the rest of its node.
			/// </summary>
			public override double GetExtent()
			{
				if (kind == BendKind)
				{
					return coordinate;
				}
				if (kind == SourceKind)
				{
					var source = edge.Source;
					var nodeLayout = ((LayoutGraph)source.Graph).GetNodeLayout(source);
					return Math.Max(coordinate, nodeLayout.X + nodeLayout.Width);
				}
				if (kind == TargetKind)
				{
					var target = edge.Target;
					var nodeLayout2 = ((LayoutGraph)target.Graph).GetNodeLayout(target);
					return Math.Max(coordinate, nodeLayout2.X + nodeLayout2.Width);
				}
				return coordinate;
			}

			public override void ProcessEvent(YList openNodes, YList openEdges, Column currentColumn,
				EdgeEvent[][] edgeEvents, Column[] nodeColumns)
			{
				// Attaches the event to the line and grows the line's bounds by a 1x1 box at the
				// point.
				column = currentColumn;
				var bounds = column.bounds;
				Geom.CalcUnion(bounds,
					new Rectangle2D(point.x, point.y, 1, 1), bounds);
				switch (kind)
				{
					case SourceKind:
					case TargetKind:
					{
						// An end point closes its segment if the other end is already open (same
						// edge and pointIndex); otherwise it opens it.
						for (var listCell = openEdges.FirstCell; listCell != null; listCell = listCell.Succ())
						{
							var other = (EdgeEvent) listCell.Info;
							if (other.edge != edge || other.pointIndex != pointIndex) continue;
							openEdges.RemoveCell(listCell);
							currentColumn.edgeEvents.Add(this);
							return;
						}
						openEdges.Add(this);
						return;
					}
					case BendKind:
					{
						// Records the line in the bend's own slot of the per-edge array, which is
						// pointIndex + 1.
						edgeEvents[edge.Index][pointIndex + 1].column = currentColumn;
						var foundOwn = false; //whether the event of this bend is in the list
						var foundNext = false; //whether the event of the next bend is in the list

						// A bend ends the segment with its pointIndex and begins the one with
						// pointIndex + 1. Each is closed if its other end is already open,
						// otherwise opened; the outgoing one is opened through a new event at the
						// bend's point.
						for (var listCell = openEdges.FirstCell; listCell != null; listCell = listCell.Succ())
						{
							var other = (EdgeEvent) listCell.Info;
							if (other.edge != edge) continue;
							if (other.pointIndex == pointIndex)
							{
								//remove the event from the list of open edge events
								//and place it into the line data structure
								openEdges.RemoveCell(listCell);
								currentColumn.edgeEvents.Add(this);
								foundOwn = true;
								if (foundNext)
								{
									break;
								}
							}
							if (other.pointIndex != pointIndex + 1)
								continue;
							//remove the event from the list of open edge events
							//and place it into the line data structure
							openEdges.RemoveCell(listCell);
							currentColumn.edgeEvents.Add(other);
							foundNext = true;
							if (foundOwn)
							{
								break;
							}
						}
						if (!foundOwn)
						{
							openEdges.Add(this);
						}
						if (!foundNext)
						{
							openEdges.Add(new EdgeEvent(edge, point, pointIndex + 1, BendKind));
						}
						return;
					}
				}
			}

			public override string ToString()
			{
				return "EdgeEvent{edge=" + edge + ", point=" + point + ", index=" +
				       pointIndex + ", type=" + kind + ", x=" + coordinate + "}";
			}
		}

		/// <summary>
		/// Start or end of a run of overlapping nodes; it only shapes extents and ordering, so
		/// ProcessEvent does nothing.
		/// </summary>
		private class BlockEvent : SweepEvent
		{
			internal bool begin;

			internal double extent;

			protected internal BlockEvent(double coordinate, bool begin) : base(coordinate)
			{
				this.begin = begin;
				// Begin events receive the block's end later in ApplyLayout.
				extent = coordinate;
			}

			public override double GetExtent()
			{
				return extent;
			}

			public override void ProcessEvent(YList openNodes, YList openEdges, Column currentColumn,
				EdgeEvent[][] edgeEvents, Column[] nodeColumns)
			{
			}

			public override string ToString()
			{
				return "BlockEvent{x = " + coordinate + ", begin=" + begin + ", extent=" + extent + "}";
			}
		}

		/// <summary>
		/// A node's left or right side in the sweep; the begin event reaches to the node's right
		/// side.
		/// </summary>
		private class NodeEvent : SweepEvent
		{
			internal readonly Node node;

			internal bool begin;

			public NodeEvent(Node node, double coordinate, bool begin) : base(coordinate)
			{
				this.node = node;
				this.begin = begin;
			}

			public override double GetExtent()
			{
				if (begin)
				{
					return ((LayoutGraph) node.Graph).GetNodeLayout(node).Width + coordinate;
				}
				return coordinate;
			}

			public override string ToString()
			{
				return "NodeEvent{node=" + node + ", begin=" + begin + ", x=" + coordinate + "}";
			}

			public override void ProcessEvent(YList openNodes, YList openEdges, Column currentColumn,
				EdgeEvent[][] edgeEvents, Column[] nodeColumns)
			{
				// Both events set the node's line. No break can fall between them, so both see the
				// same line.
				nodeColumns[node.Index] = currentColumn;
				column = currentColumn;
				// The first event puts the node into openNodes; the second removes it and adds the
				// node and its box to the line.
				for (ListCell listCell = openNodes.FirstCell; listCell != null; listCell = listCell.Succ())
				{
					Node openNode = (Node) listCell.Info;
					if (openNode == node)
					{
						openNodes.RemoveCell(listCell);
						currentColumn.nodes.Add(openNode);
						column = currentColumn;
						INodeLayout nodeLayout = ((LayoutGraph) openNode.Graph).GetLayout(openNode);
						Geom.CalcUnion(currentColumn.bounds,
							new Rectangle2D(nodeLayout.X, nodeLayout.Y, nodeLayout.Width, nodeLayout.Height),
							currentColumn.bounds);
						return;
					}
				}
				openNodes.Add(node);
			}
		}

		/// <summary>
		/// Orders edge events by crossingY for AssignCrossingLevels.
		/// </summary>
		private sealed class CrossingComparer : IComparer<object>
		{
			public CrossingComparer()
			{
			}

			public int Compare(object edge1, object edge2)
			{
				EdgeEvent first = (EdgeEvent) edge1;
				EdgeEvent second = (EdgeEvent) edge2;
				return Comparers.Compare(first.crossingY, second.crossingY);
			}
		}

		/// <summary>
		/// Orders by crossingY as well; CountLevels sorts its copies with it.
		/// </summary>
		private sealed class CrossingOrderComparer : IComparer<object>
		{
			public CrossingOrderComparer()
			{
			}

			public int Compare(object edge1, object edge2)
			{
				EdgeEvent first = (EdgeEvent) edge1;
				EdgeEvent second = (EdgeEvent) edge2;
				return Comparers.Compare(first.crossingY, second.crossingY);
			}
		}

		/// <summary>
		/// Orders events by x. At equal x the order is block begins, edge events, node begins, node
		/// ends, then block ends; ties among edges or among nodes fall back to descending index.
		/// </summary>
		private class EventComparer : IComparer<object>
		{
			public virtual int Compare(object edge1, object edge2)
			{
				SweepEvent first = (SweepEvent) edge1;
				SweepEvent second = (SweepEvent) edge2;
				var result = Comparers.Compare(first.coordinate, second.coordinate);
				if (result != 0)
				{
					return result;
				}
				if (first is NodeEvent)
				{
					return CompareNodeEvent((NodeEvent) first, second);
				}
				if (first is EdgeEvent)
				{
					return CompareEdgeEvent((EdgeEvent) first, second);
				}
				if (!(first is BlockEvent))
				{
					throw new ArgumentException("Unknown event type: " + first.GetType().FullName);
				}
				return CompareBlockEvent((BlockEvent) first, second);
			}

			private static int CompareEdgeEvent(EdgeEvent edgeEvent, SweepEvent other)
			{
				if (other is EdgeEvent)
				{
					EdgeEvent otherEdgeEvent = (EdgeEvent) other;
					var result = Comparers.CompareInts(otherEdgeEvent.edge.Index, edgeEvent.edge.Index);
					if (result == 0)
					{
						result = Comparers.CompareInts(otherEdgeEvent.pointIndex, edgeEvent.pointIndex);
						if (result == 0)
						{
							return Comparers.CompareInts(otherEdgeEvent.kind, edgeEvent.kind);
						}
						return result;
					}
					return result;
				}
				if (other is BlockEvent)
				{
					if (!((BlockEvent) other).begin)
					{
						return -1;
					}
					return 1;
				}
				return -1;
			}

			private static int CompareNodeEvent(NodeEvent nodeEvent, SweepEvent other)
			{
				if (other is NodeEvent)
				{
					NodeEvent otherNodeEvent = (NodeEvent) other;
					if (otherNodeEvent.begin != nodeEvent.begin)
					{
						if (!nodeEvent.begin)
						{
							return 1;
						}
						return -1;
					}
					return Comparers.CompareInts(otherNodeEvent.node.Index, nodeEvent.node.Index);
				}
				if (other is BlockEvent)
				{
					if (!((BlockEvent) other).begin)
					{
						return -1;
					}
					return 1;
				}
				return 1;
			}

			private static int CompareBlockEvent(BlockEvent blockEvent, SweepEvent other)
			{
				// Two block events of the same kind compare equal.
				if (other is BlockEvent && ((BlockEvent) other).begin == blockEvent.begin)
				{
					return 0;
				}
				if (!blockEvent.begin)
				{
					return 1;
				}
				return -1;
			}
		}
	}
}
