/*
 * Lays out a graph with organic forces while keeping each node inside its partition grid cell, and
 * can also keep group members close to their groups. Before the layout, GridNodeInserter adds one
 * helper node for every column and row grid line. Its pre stage turns those helpers into
 * ColumnSpan and RowSpan objects, collapsing the column helpers and locking the row helpers, and
 * records the cell bounds of every other node. GridOrdering then repairs the grid-line order
 * around pinned nodes and moves free nodes back into their cells, and spring, repulsion and cell
 * forces move lines and nodes during the iterations. GridLayoutState is the state all of these
 * share, and Finalize turns the final line positions into column and row geometry, removes the
 * helpers and clears that state. With grouping enabled, GroupingModel fixes group nodes, links
 * children to parents through NextView, resizes groups on each iteration and adds forces between
 * groups and their children.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Grouping;

/// <summary>
/// Hooks partition grid handling, and optionally grouping, into an OrganicLayouter through Handle.
/// Its node settings come from EdgeAttractionForce and its edge settings from NodeRepulsionForce,
/// both defined at the end of this class.
/// </summary>
internal class PartitionGridStage : ScaledLayoutBase
{
	/// <summary>
	/// Set at construction; decides whether Handle registers the grouping stages and forces.
	/// </summary>
	private readonly bool groupingEnabled;

	/// <summary>
	/// One state object per stage, shared by every grid stage and force registered in Handle and
	/// read by EdgeAttractionForce when it measures cell distances.
	/// </summary>
	private readonly PartitionGridStage.GridLayoutState gridState;

	/// <summary>
	/// Built even when grouping is off; its stages and forces reach the layouter only when
	/// groupingEnabled is set.
	/// </summary>
	private readonly PartitionGridStage.GroupingModel groupingModel;

	public PartitionGridStage(bool enableGrouping)
	{
		this.groupingEnabled = enableGrouping;
		this.groupingModel = new PartitionGridStage.GroupingModel();
		this.gridState = new PartitionGridStage.GridLayoutState();
	}

	/// <summary>
	/// Registers the grid pieces first. The inserter serves as layout hook, with Prepare and
	/// Finalize around the run, and also as pre stage; the ordering serves as setup stage, and
	/// three weighted grid force models follow. The grouping setup, the per-iteration size update,
	/// the final release and two grouping forces are registered only when grouping was enabled.
	/// </summary>
	public override void Handle(OrganicLayouter layouter)
	{
		base.Handle(layouter);
		layouter.AddLayoutHook(this.gridState.GetPostLayoutStage());
		layouter.AddPreStage(this.gridState.GetGridNodeInserter());
		layouter.AddSetupStage(this.gridState.GetOrderingStage());
		layouter.AddForceModel(new WeightedCalculator(this.gridState.GetColumnForceModel(), WeightedCalculator.DefaultTimeModel, 0.0, 200.0));
		layouter.AddForceModel(new WeightedCalculator(this.gridState.GetColumnRepulsionModel(), WeightedCalculator.DefaultTimeModel, 0.0, 200.0));
		layouter.AddForceModel(new WeightedCalculator(this.gridState.GetCellForceModel(), WeightedCalculator.DefaultTimeModel, 0.0, 200.0));
		if (this.groupingEnabled)
		{
			layouter.HideGroupsStageEnabled = false;
			layouter.AddPreStage(this.groupingModel.GetGroupSetup());
			layouter.AddIterationStage(this.groupingModel.GetGroupSizeUpdater());
			layouter.AddFinalStage(this.groupingModel.CreateGroupReleaser());
			layouter.AddForceModel(new WeightedCalculator(this.groupingModel.GetParentChildForce(), WeightedCalculator.DefaultTimeModel, 0.0, 200.0));
			layouter.AddForceModel(new WeightedCalculator(this.groupingModel.GetGroupCenteringForce(), WeightedCalculator.DefaultTimeModel, 0.0, 200.0));
		}
	}

	/// <summary>
	/// Passes the stage itself to the attraction model so it can look up cell bounds in gridState;
	/// NodeSpacingSteps casts this object back.
	/// </summary>
	internal override IPathCalculator CreateNodeSettings()
	{
		return new PartitionGridStage.EdgeAttractionForce(this);
	}

	internal override IPathCalculator CreateEdgeSettings()
	{
		return new PartitionGridStage.NodeRepulsionForce();
	}

	/// <summary>
	/// Forwards to the repulsion model's exponent. Both accessors cast edgeSpacing.Core, so they
	/// throw InvalidCastException if it holds another calculator type.
	/// </summary>
	public override int EdgeSpacingSteps
	{
		get
		{
			return ((PartitionGridStage.NodeRepulsionForce)this.edgeSpacing.Core).Exponent;
		}
		set
		{
			((PartitionGridStage.NodeRepulsionForce)this.edgeSpacing.Core).Exponent = value;
		}
	}

	/// <summary>
	/// Forwards to the attraction model's exponent, with the same cast rule as EdgeSpacingSteps
	/// applied to nodeSpacing.Core.
	/// </summary>
	public override int NodeSpacingSteps
	{
		get
		{
			return ((PartitionGridStage.EdgeAttractionForce)this.nodeSpacing.Core).Exponent;
		}
		set
		{
			((PartitionGridStage.EdgeAttractionForce)this.nodeSpacing.Core).Exponent = value;
		}
	}

	internal static bool IsPinned(INodeView view)
	{
		// A node counts as pinned exactly when GetEnergy returns 1.0.
		return view.GetEnergy() == 1.0;
	}

	/// <summary>
	/// GridNodeInserter.AssignLayer collapses every column helper node and locks every row helper
	/// node, so this test is true for those helpers and for any other view in either state. The
	/// force models then use IsCollapsed and IsLocked to tell columns from rows.
	/// </summary>
	internal static bool IsSpanNode(INodeView view)
	{
		return view.IsCollapsed() || view.IsLocked();
	}

	/// <summary>
	/// Ancestry is checked only for fixed views. GroupSetupStage fixes group nodes and links each
	/// child to its parent with SetNextView, so this walks the child's parent chain until it
	/// reaches the candidate or ends at null. Example: C has parent B, which sits inside fixed A;
	/// the walk goes C to B to A, so the result is true.
	/// </summary>
	internal static bool IsAncestorOf(INodeView ancestor, INodeView view)
	{
		if (!ancestor.IsFixed())
		{
			return false;
		}
		// The walk starts one step up, so a view is not reported as its own ancestor.
		INodeView current = view.GetNextView();
		while (current != null && current != ancestor)
		{
			current = current.GetNextView();
		}
		return current != null;
	}

	/// <summary>
	/// Holds the grid data for one layout run: descriptors, grid-line spans and per-node cell
	/// bounds. GridNodeInserter fills it, GridOrdering and the force models read and move it, and
	/// Finalize clears it, so a null partitionGrid means there is no grid work to do.
	/// </summary>
	internal sealed class GridLayoutState
	{
		private PartitionGrid partitionGrid;

		/// <summary>
		/// Largest radius of any node in a non-spanning cell; GridNodeInserter.AssignLayer resets
		/// it and the cell bounds regrow it. It sets a floor on every track size.
		/// </summary>
		private double maxPadding;

		/// <summary>
		/// Holds one entry per column boundary, one more than there are columns: entry i sits
		/// before column i and entry i+1 after it. Finalize and EdgeAttractionForce read it
		/// directly.
		/// </summary>
		internal PartitionGridStage.GridLayoutState.ColumnSpan[] columnSpans;

		private PartitionGridStage.GridLayoutState.RowSpan[] rowSpans;

		private ColumnDescriptor[] columns;

		private RowDescriptor[] rows;

		/// <summary>
		/// Maps each node's layout data, grid-line helpers included, to its GridItemBounds.
		/// </summary>
		private HashMap boundsMap;

		private readonly PartitionGridStage.GridLayoutState.GridOrdering ordering;

		private readonly PartitionGridStage.GridLayoutState.GridNodeInserter nodeInserter;

		private readonly PartitionGridStage.GridLayoutState.ColumnSpringForce columnForce;

		private readonly PartitionGridStage.GridLayoutState.ColumnRepulsionForce columnRepulsion;

		private readonly PartitionGridStage.GridLayoutState.CellForceModel cellForce;

		public GridLayoutState()
		{
			this.ordering = new PartitionGridStage.GridLayoutState.GridOrdering(this);
			this.columnRepulsion = new PartitionGridStage.GridLayoutState.ColumnRepulsionForce(this);
			this.columnForce = new PartitionGridStage.GridLayoutState.ColumnSpringForce(this);
			this.nodeInserter = new PartitionGridStage.GridLayoutState.GridNodeInserter(this);
			this.cellForce = new PartitionGridStage.GridLayoutState.CellForceModel(this);
		}

		public ILayerAssigner GetOrderingStage()
		{
			return this.ordering;
		}

		public ILayerAssigner GetGridNodeInserter()
		{
			return this.nodeInserter;
		}

		/// <summary>
		/// Returns the same inserter as GetGridNodeInserter. Its Prepare and Finalize surround the
		/// layout, and its AssignLayer builds the spans as a pre stage.
		/// </summary>
		public ILayoutHook GetPostLayoutStage()
		{
			return this.nodeInserter;
		}

		public IPathCalculator GetColumnForceModel()
		{
			return this.columnForce;
		}

		public PartitionGridStage.GridLayoutState.CellForceModel GetCellForceModel()
		{
			return this.cellForce;
		}

		public PartitionGridStage.GridLayoutState.ColumnRepulsionForce GetColumnRepulsionModel()
		{
			return this.columnRepulsion;
		}

		internal ColumnDescriptor GetColumnDescriptor(int index)
		{
			if (index >= 0 && index < this.columns.Length)
			{
				return this.columns[index];
			}
			return null;
		}

		internal RowDescriptor GetRowDescriptor(int index)
		{
			if (index >= 0 && index < this.rows.Length)
			{
				return this.rows[index];
			}
			return null;
		}

		/// <summary>
		/// vertical selects rows, otherwise columns, the same axis flag GridOrdering uses.
		/// </summary>
		internal double GetTrackSize(int index, bool vertical)
		{
			if (vertical)
			{
				return this.GetRowSize(index);
			}
			return this.GetColumnSize(index);
		}

		/// <summary>
		/// A column is as wide as its minimum, or as its two insets plus room for the widest
		/// single-cell node on both sides, whichever is larger. Example: minimum 40, insets 5 and 5
		/// and maxPadding 20 give max(40, 50) = 50. An index without a descriptor gives 0.
		/// </summary>
		internal double GetColumnSize(int index)
		{
			ColumnDescriptor column = this.GetColumnDescriptor(index);
			if (column == null)
			{
				return 0.0;
			}
			double minimumWidth = column.MinimumWidth;
			double insets = column.LeftInset + column.RightInset;
			return Math.Max(minimumWidth, insets + 2.0 * this.maxPadding);
		}

		/// <summary>
		/// Row counterpart of GetColumnSize, using minimum height and the top and bottom insets.
		/// </summary>
		internal double GetRowSize(int index)
		{
			RowDescriptor row = this.GetRowDescriptor(index);
			if (row == null)
			{
				return 0.0;
			}
			double minimumHeight = row.MinimumHeight;
			double insets = row.TopInset + row.BottomInset;
			return Math.Max(minimumHeight, insets + 2.0 * this.maxPadding);
		}

		/// <summary>
		/// Entries are stored under the NodeData objects used in GridNodeInserter.AssignLayer.
		/// </summary>
		internal PartitionGridStage.GridLayoutState.GridItemBounds GetNodeBounds(INodeView view)
		{
			return (PartitionGridStage.GridLayoutState.GridItemBounds)this.boundsMap[view];
		}

		internal bool AreColumnsOrdered()
		{
			PartitionGridStage.GridLayoutState.ColumnSpan previous = this.columnSpans[0];
			if (!previous.IsWithinBounds())
			{
				return false;
			}
			for (int i = 1; i < this.columnSpans.Length; i++)
			{
				PartitionGridStage.GridLayoutState.ColumnSpan current = this.columnSpans[i];
				// Both insets belong to column i-1: current's trailing inset is that column's
				// right inset, and previous's leading inset is its left inset.
				double minDistance = Math.Max(current.GetTrailingInset() + previous.GetLeadingInset(), this.columns[i - 1].MinimumWidth);
				if (current.IsWithinBounds() && current.GetPosition() >= previous.GetPosition() + minDistance)
				{
					previous = current;
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Row counterpart of AreColumnsOrdered, using minimum heights and top and bottom insets.
		/// </summary>
		internal bool AreRowsOrdered()
		{
			PartitionGridStage.GridLayoutState.RowSpan previous = this.rowSpans[0];
			if (!previous.IsWithinBounds())
			{
				return false;
			}
			for (int i = 1; i < this.rowSpans.Length; i++)
			{
				PartitionGridStage.GridLayoutState.RowSpan current = this.rowSpans[i];
				double minDistance = Math.Max(current.GetTrailingInset() + previous.GetLeadingInset(), this.rows[i - 1].MinimumHeight);
				if (current.IsWithinBounds() && current.GetPosition() >= previous.GetPosition() + minDistance)
				{
					previous = current;
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Setup stage that restores a valid grid-line order on any axis where it is broken, by
		/// solving a small rank-assignment problem around pinned nodes, and then nudges each free
		/// node back inside its cell.
		/// </summary>
		internal sealed class GridOrdering : ILayerAssigner
		{
			private readonly PartitionGridStage.GridLayoutState state;

			/// <summary>
			/// Makes the constraint graph acyclic. In each cycle it finds, it cuts the first edge
			/// from a pinned node to a grid line, together with that node's incoming edges from
			/// grid lines. Afterwards it puts the cut groups back one at a time, keeping each only
			/// where the graph stays acyclic. realFlags is true for pinned-node items and false for
			/// grid-line items.
			/// </summary>
			private void BreakCycles(Graph graph, IDataProvider realFlags)
			{
				if (GraphChecker.IsAcyclic(graph))
				{
					return;
				}
				INodeMap hiddenEdgesMap = Maps.CreateHashedNodeMap();
				NodeList hiddenSources = new NodeList();
				LayoutGraphHider hider = new LayoutGraphHider(graph);
				EdgeList cycle;
				while (!(cycle = Cycles.FindCycle(graph, true)).IsEmpty())
				{
					IEdgeCursor cycleCursor = cycle.Edges();
					while (cycleCursor.Ok)
					{
						Edge edge = cycleCursor.Edge;
						Node source = edge.Source;
						// An edge from a real item to a non-real one runs from a pinned node to a
						// grid line, which is how AlignSpans builds lower-constraint edges.
						if (realFlags.GetBool(source) && !realFlags.GetBool(edge.Target))
						{
							hiddenSources.Add(source);
							EdgeList hiddenEdges = new EdgeList();
							hiddenEdgesMap.Set(source, hiddenEdges);
							hiddenEdges.Add(edge);
							hider.Hide(edge);
							// Grid-line edges into the same pinned node are cut as well and kept
							// in the same list, so that node's constraints are restored or dropped
							// together.
							IEdgeCursor inEdgeCursor = source.GetInEdgeCursor(null);
							while (inEdgeCursor.Ok)
							{
								Edge inEdge = inEdgeCursor.Edge;
								if (!realFlags.GetBool(inEdge.Source))
								{
									hiddenEdges.Add(inEdge);
									hider.Hide(inEdge);
								}
								inEdgeCursor.Next();
							}
							// Only one cut is made per cycle found; the search then starts again
							// on the changed graph.
							break;
						}
						cycleCursor.Next();
					}
				}
				INodeCursor nodeCursor = hiddenSources.Nodes();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					EdgeList hiddenEdges = (EdgeList)hiddenEdgesMap.Get(node);
					hider.UnhideEdges(hiddenEdges);
					// A group that recreates a cycle is deleted from the constraint graph rather
					// than left hidden, so the solver never sees it.
					if (!GraphChecker.IsAcyclic(graph))
					{
						IEdgeCursor edgeCursor = hiddenEdges.Edges();
						while (edgeCursor.Ok)
						{
							graph.RemoveEdge(edgeCursor.Edge);
							edgeCursor.Next();
						}
					}
					nodeCursor.Next();
				}
			}

			/// <summary>
			/// Fallback placement: puts each grid line one track size after the previous one,
			/// starting at start, and writes the value both to its span and to the helper node's
			/// center. Example: start 0 with tracks 50 and 80 puts the lines at 0, 50 and 130.
			/// </summary>
			private void PlaceSpansSequentially(LayoutGraph graph, bool vertical, double start)
			{
				double position = start;
				PartitionGridStage.GridLayoutState.GridSpan[] spans;
				if (!vertical)
				{
					spans = this.state.columnSpans;
				}
				else
				{
					spans = this.state.rowSpans;
				}
				for (int i = 0; i < spans.Length; i++)
				{
					PartitionGridStage.GridLayoutState.GridSpan span = spans[i];
					span.SetPosition(position);
					if (vertical)
					{
						// The helper node's other coordinate is set to 0.
						graph.SetCenter(span.GetLayoutItem().GetNode(), 0.0, position);
					}
					else
					{
						graph.SetCenter(span.GetLayoutItem().GetNode(), position, 0.0);
					}
					// After the last line there is no descriptor, so GetTrackSize returns 0 and
					// this final step changes nothing.
					position += this.state.GetTrackSize(i, vertical);
				}
			}

			/// <summary>
			/// Positions the grid lines of one axis so that pinned nodes stay where they are and
			/// fall inside their cells, while tracks keep their sizes where possible. Pinned nodes
			/// and grid lines become nodes of a constraint graph whose edge lengths are minimum
			/// rank gaps. The network-simplex ranks of the line nodes, shifted into the coordinates
			/// of the last pinned node, become the new positions.
			/// </summary>
			private void AlignSpans(LayoutGraph graph, YList pinnedNodes, bool vertical)
			{
				// With nothing pinned there is nothing to respect, so the lines are laid out from
				// 0.
				if (pinnedNodes.IsEmpty())
				{
					this.PlaceSpansSequentially(graph, vertical, 0.0);
					return;
				}
				Graph constraintGraph = new Graph();
				IEdgeMap lengthMap = Maps.CreateHashedEdgeMap();
				INodeMap itemMap = Maps.CreateHashedNodeMap();
				HashMap nodeLookup = new HashMap();
				// Sorting by coordinate makes each chain edge point forward with a non-negative
				// length, the rounded-up distance to the previous pinned node, which keeps their
				// spacing.
				pinnedNodes.Sort(new PartitionGridStage.GridLayoutState.GridOrdering.CoordinateComparer(vertical));
				INodeView previousView = null;
				Node previousNode = null;
				ICursor pinnedCursor = pinnedNodes.Cursor();
				while (pinnedCursor.Ok)
				{
					OrganicLayoutState.NodeData data = (OrganicLayoutState.NodeData)pinnedCursor.Current;
					Node node = constraintGraph.CreateNode();
					itemMap.Set(node, new PartitionGridStage.GridLayoutState.GridOrdering.OrderedItem(this, data, 0));
					nodeLookup[data] = node;
					if (previousNode != null)
					{
						Edge chainEdge = constraintGraph.CreateEdge(previousNode, node);
						int length = vertical ? LangSupport.TruncateToInt(Math.Ceiling(data.GetY() - previousView.GetY())) : LangSupport.TruncateToInt(Math.Ceiling(data.GetX() - previousView.GetX()));
						lengthMap.SetInt(chainEdge, length);
					}
					previousView = data;
					previousNode = node;
					pinnedCursor.Next();
				}
				// Sum of all track edge lengths on this axis, used to weight pinned-to-pinned
				// edges above every soft track penalty.
				int totalLength = 0;
				Node previousSpanNode = null;
				PartitionGridStage.GridLayoutState.GridSpan[] spans;
				if (!vertical)
				{
					spans = this.state.columnSpans;
				}
				else
				{
					spans = this.state.rowSpans;
				}
				for (int i = 0; i < spans.Length; i++)
				{
					PartitionGridStage.GridLayoutState.GridSpan span = spans[i];
					Node spanNode = constraintGraph.CreateNode();
					itemMap.Set(spanNode, new PartitionGridStage.GridLayoutState.GridOrdering.OrderedItem(this, span.GetLayoutItem(), 1));
					nodeLookup[span.GetLayoutItem()] = spanNode;
					if (i > 0)
					{
						// Consecutive grid lines are chained by the rounded-up size of the track
						// between them.
						Edge trackEdge = constraintGraph.CreateEdge(previousSpanNode, spanNode);
						int trackLength = LangSupport.TruncateToInt(Math.Ceiling(this.state.GetTrackSize(i - 1, vertical)));
						lengthMap.SetInt(trackEdge, trackLength);
						totalLength += trackLength;
					}
					// A pinned node whose cell ends at this line must lie before it by its radius
					// plus the trailing inset; unpinned constraint nodes are left out.
					ICursor lowerCursor = span.GetLowerConstraints().Cursor();
					while (lowerCursor.Ok)
					{
						INodeView lowerView = (INodeView)lowerCursor.Current;
						if (PartitionGridStage.IsPinned(lowerView))
						{
							Node lowerNode = (Node)nodeLookup[lowerView];
							Edge lowerEdge = constraintGraph.CreateEdge(lowerNode, spanNode);
							int lowerLength = LangSupport.TruncateToInt(Math.Ceiling(span.GetTrailingInset() + lowerView.GetRadius()));
							lengthMap.SetInt(lowerEdge, lowerLength);
						}
						lowerCursor.Next();
					}
					// A pinned node whose cell starts at this line must lie after it by the
					// leading inset plus its radius.
					ICursor upperCursor = span.GetUpperConstraints().Cursor();
					while (upperCursor.Ok)
					{
						INodeView upperView = (INodeView)upperCursor.Current;
						if (PartitionGridStage.IsPinned(upperView))
						{
							Node upperNode = (Node)nodeLookup[upperView];
							Edge upperEdge = constraintGraph.CreateEdge(spanNode, upperNode);
							int upperLength = LangSupport.TruncateToInt(Math.Ceiling(span.GetLeadingInset() + upperView.GetRadius()));
							lengthMap.SetInt(upperEdge, upperLength);
						}
						upperCursor.Next();
					}
					previousSpanNode = spanNode;
				}
				IDataProvider realFlags = new PartitionGridStage.GridLayoutState.GridOrdering.CellNodeFlagProvider(itemMap);
				this.BreakCycles(constraintGraph, realFlags);
				// When pinned nodes and lines do not form one connected graph, the solver is
				// skipped. The lines are then placed one after another from the left or top edge
				// of the first pinned node, which after sorting is the one with the smallest
				// coordinate.
				if (!GraphConnectivity.IsConnected(constraintGraph))
				{
					INodeView first = (INodeView)pinnedNodes.First;
					this.PlaceSpansSequentially(graph, vertical, vertical ? first.GetTop() : first.GetLeft());
					return;
				}
				IEdgeMap weightMap = Maps.CreateHashedEdgeMap();
				// Edges between two pinned nodes weigh twice the total track length, so the solver
				// keeps their spacing ahead of any track. Example: tracks 50 and 80 give a weight
				// of 260.
				int realWeight = 2 * totalLength;
				// The edge array is taken before the loop, so edges added by SplitEdge are not
				// visited.
				foreach (Edge edge in constraintGraph.GetEdgeArray())
				{
					PartitionGridStage.GridLayoutState.GridOrdering.OrderedItem sourceItem = (PartitionGridStage.GridLayoutState.GridOrdering.OrderedItem)itemMap.Get(edge.Source);
					PartitionGridStage.GridLayoutState.GridOrdering.OrderedItem targetItem = (PartitionGridStage.GridLayoutState.GridOrdering.OrderedItem)itemMap.Get(edge.Target);
					if (sourceItem.IsReal() && targetItem.IsReal())
					{
						weightMap.SetInt(edge, realWeight);
					}
					else
					{
						// Every other edge has its minimum gap moved onto a split and then keeps
						// length 0 and weight 0, so it only keeps its two items in order.
						this.SplitEdge(constraintGraph, edge, lengthMap, weightMap);
						lengthMap.SetInt(edge, 0);
						weightMap.SetInt(edge, 0);
					}
				}
				INodeMap rankMap = Maps.CreateHashedNodeMap();
				RankAssignments.Simplex(constraintGraph, rankMap, weightMap, lengthMap, long.MaxValue);
				// previousNode still holds the last pinned node of the chain, and its real
				// coordinate minus its rank gives the offset from ranks to layout coordinates.
				// Example: a last pinned x of 500 at rank 320 gives offset 180, so a line at rank
				// 100 moves to x 280.
				PartitionGridStage.GridLayoutState.GridOrdering.OrderedItem lastItem = (PartitionGridStage.GridLayoutState.GridOrdering.OrderedItem)itemMap.Get(previousNode);
				double offset = (vertical ? lastItem.GetItem().GetY() : lastItem.GetItem().GetX()) - (double)rankMap.GetInt(previousNode);
				INodeCursor nodeCursor = constraintGraph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					PartitionGridStage.GridLayoutState.GridOrdering.OrderedItem item = (PartitionGridStage.GridLayoutState.GridOrdering.OrderedItem)itemMap.Get(nodeCursor.Node);
					// Split dummies have no item and pinned nodes already hold their coordinates,
					// so only grid-line items are moved.
					if (item != null && !item.IsReal())
					{
						int rank = rankMap.GetInt(node);
						if (vertical)
						{
							item.GetItem().SetY((double)rank + offset);
						}
						else
						{
							item.GetItem().SetX((double)rank + offset);
						}
					}
					nodeCursor.Next();
				}
			}

			/// <summary>
			/// Turns a hard minimum gap into a soft one. In rank assignment an edge requires the
			/// target rank to be at least the source rank plus its length. With the length moved
			/// onto source-to-dummy at weight 0, and target-to-dummy at length 0 and weight 1, the
			/// dummy settles at max(source + length, target), and each unit the target falls short
			/// of source + length costs 1.
			/// </summary>
			private void SplitEdge(Graph graph, Edge edge, IEdgeMap lengthMap, IEdgeMap weightMap)
			{
				Node dummy = graph.CreateNode();
				Edge sourceEdge = graph.CreateEdge(edge.Source, dummy);
				lengthMap.SetInt(sourceEdge, lengthMap.GetInt(edge));
				weightMap.SetInt(sourceEdge, 0);
				Edge targetEdge = graph.CreateEdge(edge.Target, dummy);
				lengthMap.SetInt(targetEdge, 0);
				weightMap.SetInt(targetEdge, 1);
			}

			/// <summary>
			/// Runs as the setup stage and does nothing without a grid. Otherwise it realigns each
			/// axis whose lines are out of order or outside their pinned bounds, columns before
			/// rows, and then clamps free nodes into their cells.
			/// </summary>
			public void AssignLayer(OrganicLayoutContext context, OrganicLayoutState layoutState)
			{
				if (this.state.partitionGrid == null)
				{
					return;
				}
				LayoutGraph graph = context.GetGraphInterface().GetLayoutGraph();
				YList pinnedNodes = this.CollectPinnedNodes(layoutState);
				if (!this.state.AreColumnsOrdered())
				{
					this.AlignSpans(graph, pinnedNodes, false);
				}
				if (!this.state.AreRowsOrdered())
				{
					this.AlignSpans(graph, pinnedNodes, true);
				}
				this.AdjustNodeBounds(layoutState);
			}

			private YList CollectPinnedNodes(OrganicLayoutState layoutState)
			{
				YList pinnedNodes = new YList();
				INodeCursor nodeCursor = layoutState.GetLayoutGraph().GetNodeCursor();
				while (nodeCursor.Ok)
				{
					OrganicLayoutState.NodeData data = layoutState.GetNodeData(nodeCursor.Node);
					if (PartitionGridStage.IsPinned(data))
					{
						pinnedNodes.Add(data);
					}
					nodeCursor.Next();
				}
				return pinnedNodes;
			}

			/// <summary>
			/// Moves each node that is not fixed, pinned or a grid line so its disc fits between
			/// its cell's inner edges, which are the grid lines moved inward by their insets. A
			/// node sticking out on one side is moved flush with that side, but never past the
			/// cell's center, so in a cell narrower than the node it ends up centered. Example:
			/// inner edges 100 and 160, radius 40 and x 90 make x min(130, 140) = 130.
			/// </summary>
			public void AdjustNodeBounds(OrganicLayoutState layoutState)
			{
				INodeCursor nodeCursor = layoutState.GetLayoutGraph().GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					OrganicLayoutState.NodeData data = layoutState.GetNodeData(node);
					if (!data.IsFixed() && !PartitionGridStage.IsSpanNode(data) && !PartitionGridStage.IsPinned(data))
					{
						PartitionGridStage.GridLayoutState.GridItemBounds bounds = this.state.GetNodeBounds(data);
						double left = bounds.GetStartColumn().GetPosition() + bounds.GetStartColumn().GetLeadingInset();
						double right = bounds.GetEndColumn().GetPosition() - bounds.GetEndColumn().GetTrailingInset();
						double centerX = (right + left) / 2.0;
						if (left > data.GetX() - data.GetRadius())
						{
							double x = Math.Min(centerX, left + data.GetRadius());
							data.SetX(x);
						}
						else
						{
							// The right side is checked only when the left side was fine; the same
							// holds for bottom after top.
							if (right < data.GetX() + data.GetRadius())
							{
								double x = Math.Max(centerX, right - data.GetRadius());
								data.SetX(x);
							}
						}
						double top = bounds.GetStartRow().GetPosition() + bounds.GetStartRow().GetLeadingInset();
						double bottom = bounds.GetEndRow().GetPosition() - bounds.GetEndRow().GetTrailingInset();
						double centerY = (bottom + top) / 2.0;
						if (top > data.GetY() - data.GetRadius())
						{
							double y = Math.Min(centerY, top + data.GetRadius());
							data.SetY(y);
						}
						else
						{
							if (bottom < data.GetY() + data.GetRadius())
							{
								double y = Math.Max(centerY, bottom - data.GetRadius());
								data.SetY(y);
							}
						}
					}
					nodeCursor.Next();
				}
			}

			internal GridOrdering(PartitionGridStage.GridLayoutState state)
			{
				this.state = state;
			}

			/// <summary>
			/// Tags each layout data item in the constraint graph: RealKind for pinned nodes,
			/// DummyKind for grid lines.
			/// </summary>
			internal class OrderedItem
			{
				public const sbyte RealKind = 0;

				public const sbyte DummyKind = 1;

				private readonly OrganicLayoutState.NodeData item;

				private readonly sbyte kind;

				private readonly PartitionGridStage.GridLayoutState.GridOrdering owner;

				internal OrderedItem(PartitionGridStage.GridLayoutState.GridOrdering owner, OrganicLayoutState.NodeData item, sbyte kind)
				{
					this.owner = owner;
					this.item = item;
					this.kind = kind;
				}

				public virtual OrganicLayoutState.NodeData GetItem()
				{
					return this.item;
				}

				public virtual bool IsReal()
				{
					return this.kind == 0;
				}
			}

			/// <summary>
			/// Orders node views by X, or by Y when vertical, for the pinned-node chain in
			/// AlignSpans.
			/// </summary>
			private sealed class CoordinateComparer : IComparer<object>
			{
				private readonly bool vertical;

				public CoordinateComparer(bool vertical)
				{
					this.vertical = vertical;
				}

				public int Compare(object edge1, object edge2)
				{
					INodeView first = (INodeView)edge1;
					INodeView second = (INodeView)edge2;
					if (!this.vertical)
					{
						return Comparers.Compare(first.GetX(), second.GetX());
					}
					return Comparers.Compare(first.GetY(), second.GetY());
				}
			}

			/// <summary>
			/// Gives BreakCycles the real flag for each constraint node. BreakCycles runs before
			/// SplitEdge adds nodes with no item, so every lookup finds an OrderedItem.
			/// </summary>
			private sealed class CellNodeFlagProvider : DataProviderAdapter
			{
				private readonly INodeMap itemMap;

				public CellNodeFlagProvider(INodeMap itemMap)
				{
					this.itemMap = itemMap;
				}

				public override bool GetBool(object dataHolder)
				{
					return ((PartitionGridStage.GridLayoutState.GridOrdering.OrderedItem)this.itemMap.Get(dataHolder)).IsReal();
				}
			}
		}

		/// <summary>
		/// Owns the grid-line helper nodes for one run. Prepare adds them to the graph, AssignLayer
		/// turns their layout data into spans and records each node's cell bounds, and Finalize
		/// converts the final span positions into column and row geometry and removes the helpers.
		/// </summary>
		internal sealed class GridNodeInserter : ILayerAssigner, ILayoutHook
		{
			/// <summary>
			/// Each array holds one helper node per grid line: count + 1 nodes for count rows or
			/// columns.
			/// </summary>
			private Node[] rowNodes;

			private Node[] columnNodes;

			/// <summary>
			/// Set in AssignLayer when any node is pinned, and passed to
			/// PartitionGridLayoutHelper.ApplyLayout in Finalize.
			/// </summary>
			private bool hasPinnedNodes;

			private INodeMap pinnedMap;

			private readonly PartitionGridStage.GridLayoutState state;

			/// <summary>
			/// Runs after the layout. Column and row positions and sizes come from the clamped
			/// grid-line positions. Then the helper nodes are removed, the outer columns and rows
			/// are widened to cover the remaining drawing, the helper applies the result and all
			/// per-run state is cleared.
			/// </summary>
			public void Finalize(LayoutGraph graph)
			{
				if (this.state.partitionGrid == null)
				{
					return;
				}
				for (int i = 0; i < this.state.columns.Length; i++)
				{
					ColumnDescriptor column = this.state.columns[i];
					column.ComputedPosition = this.state.columnSpans[i].GetClampedPosition();
					// Clamping keeps the pinned bounds; a negative difference means the lines
					// crossed, and the stored width is floored at 0.
					double width = this.state.columnSpans[i + 1].GetClampedPosition() - this.state.columnSpans[i].GetClampedPosition();
					column.ComputedWidth = Math.Max(0.0, width);
					if (width < column.MinimumWidth)
					{
						// A column that is too narrow pushes the next line forward to reach its
						// minimum, unless that would cross the next line's upper bound. Example:
						// lines at 100 and 130 with minimum 50 move the next line to 150. The next
						// iteration then reads the moved line as that column's position.
						double end = this.state.columnSpans[i].GetClampedPosition() + column.MinimumWidth;
						if (end < this.state.columnSpans[i + 1].upperBound)
						{
							this.state.columnSpans[i + 1].SetPosition(end);
							column.ComputedWidth = Math.Max(0.0, column.MinimumWidth);
						}
					}
				}
				for (int j = 0; j < this.state.rows.Length; j++)
				{
					RowDescriptor row = this.state.rows[j];
					row.ComputedPosition = this.state.rowSpans[j].GetClampedPosition();
					double height = this.state.rowSpans[j + 1].GetClampedPosition() - this.state.rowSpans[j].GetClampedPosition();
					row.ComputedHeight = Math.Max(0.0, height);
					if (height < row.MinimumHeight)
					{
						double end = this.state.rowSpans[j].GetClampedPosition() + row.MinimumHeight;
						if (end < this.state.rowSpans[j + 1].upperBound)
						{
							this.state.rowSpans[j + 1].SetPosition(end);
							row.ComputedHeight = Math.Max(0.0, row.MinimumHeight);
						}
					}
				}
				// The helpers are removed before measuring, so the bounding box covers only the
				// real drawing.
				for (int k = 0; k < this.columnNodes.Length; k++)
				{
					graph.RemoveNode(this.columnNodes[k]);
				}
				for (int k = 0; k < this.rowNodes.Length; k++)
				{
					graph.RemoveNode(this.rowNodes[k]);
				}
				Rectangle2D boundingBox = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor(), graph.GetEdgeCursor(), true);
				ColumnDescriptor firstColumn = this.state.columns[0];
				double firstColumnEnd = firstColumn.ComputedPosition + firstColumn.ComputedWidth;
				// The first column starts at the drawing's left edge minus its left inset, or
				// earlier if needed to reach its minimum width, while its end stays put. Example:
				// end 200, minimum 80, and a drawing starting at 150 with inset 10 give a start of
				// min(140, 120) = 120.
				double firstColumnStart = Math.Min(boundingBox.MinX - firstColumn.LeftInset, firstColumnEnd - firstColumn.MinimumWidth);
				firstColumn.ComputedPosition = firstColumnStart;
				firstColumn.ComputedWidth = Math.Max(0.0, firstColumnEnd - firstColumnStart);
				ColumnDescriptor lastColumn = this.state.columns[this.state.columns.Length - 1];
				// The last column stretches to the drawing's right edge plus its right inset, but
				// not below its minimum width.
				double lastColumnWidth = Math.Max(lastColumn.MinimumWidth, boundingBox.MaxX + lastColumn.RightInset - lastColumn.ComputedPosition);
				lastColumn.ComputedWidth = lastColumnWidth;
				RowDescriptor firstRow = this.state.rows[0];
				double firstRowEnd = firstRow.ComputedPosition + firstRow.ComputedHeight;
				double firstRowStart = Math.Min(boundingBox.MinY - firstRow.TopInset, firstRowEnd - firstRow.MinimumHeight);
				firstRow.ComputedPosition = firstRowStart;
				firstRow.ComputedHeight = Math.Max(0.0, firstRowEnd - firstRowStart);
				RowDescriptor lastRow = this.state.rows[this.state.rows.Length - 1];
				double lastRowHeight = Math.Max(lastRow.MinimumHeight, boundingBox.MaxY + lastRow.BottomInset - lastRow.ComputedPosition);
				lastRow.ComputedHeight = lastRowHeight;
				PartitionGridLayoutHelper.ApplyLayout(graph, this.hasPinnedNodes, null, null);
				// After clearing, the ordering and inserter stages and CellForceModel see no grid,
				// and EdgeAttractionForce sees no spans, until the next Prepare.
				this.columnNodes = null;
				this.rowNodes = null;
				this.state.columns = null;
				this.state.rows = null;
				this.state.columnSpans = null;
				this.state.rowSpans = null;
				this.state.partitionGrid = null;
				this.pinnedMap = null;
			}

			/// <summary>
			/// Runs before the layout: reads the grid from the graph, stores its descriptors in
			/// arrays and adds one helper node per grid line. With no grid it stores null, and the
			/// grid stages that check partitionGrid return at once.
			/// </summary>
			public void Prepare(LayoutGraph graph)
			{
				this.state.partitionGrid = PartitionGrid.GetPartitionGrid(graph);
				if (this.state.partitionGrid == null)
				{
					return;
				}
				int columnCount = this.state.partitionGrid.GetColumnsInternal().Count;
				this.state.columns = new ColumnDescriptor[columnCount];
				ICursor columnCursor = this.state.partitionGrid.GetColumnsInternal().Cursor();
				while (columnCursor.Ok)
				{
					ColumnDescriptor column = (ColumnDescriptor)columnCursor.Current;
					// Descriptors are stored at their Index, so indices are expected to run from 0
					// to count - 1.
					this.state.columns[column.Index] = column;
					columnCursor.Next();
				}
				int rowCount = this.state.partitionGrid.GetRowsInternal().Count;
				this.state.rows = new RowDescriptor[rowCount];
				ICursor rowCursor = this.state.partitionGrid.GetRowsInternal().Cursor();
				while (rowCursor.Ok)
				{
					RowDescriptor row = (RowDescriptor)rowCursor.Current;
					this.state.rows[row.Index] = row;
					rowCursor.Next();
				}
				this.columnNodes = new Node[columnCount + 1];
				for (int i = 0; i < this.columnNodes.Length; i++)
				{
					this.columnNodes[i] = graph.CreateNode();
				}
				this.rowNodes = new Node[rowCount + 1];
				for (int j = 0; j < this.rowNodes.Length; j++)
				{
					this.rowNodes[j] = graph.CreateNode();
				}
			}

			/// <summary>
			/// Runs as a pre stage. It builds a span for each helper node, with the column or row
			/// descriptors on either side, and then cell bounds for every other node. The span
			/// arrays must exist first, since the cell bounds constructor indexes them.
			/// </summary>
			public void AssignLayer(OrganicLayoutContext context, OrganicLayoutState layoutState)
			{
				if (this.state.partitionGrid == null)
				{
					return;
				}
				this.state.boundsMap = new HashMap();
				this.state.columnSpans = new PartitionGridStage.GridLayoutState.ColumnSpan[this.columnNodes.Length];
				for (int i = 0; i < this.columnNodes.Length; i++)
				{
					OrganicLayoutState.NodeData columnData = layoutState.GetNodeData(this.columnNodes[i]);
					// Collapsing marks column helpers and locking marks row helpers; IsSpanNode
					// and the force models test these flags.
					columnData.Collapse();
					PartitionGridStage.GridLayoutState.ColumnSpan columnSpan = new PartitionGridStage.GridLayoutState.ColumnSpan(columnData, i, this.state.GetColumnDescriptor(i - 1), this.state.GetColumnDescriptor(i));
					this.state.columnSpans[i] = columnSpan;
					// A grid line's bounds start and end at its own span, which lets the force
					// models find its index through GetNodeBounds.
					this.state.boundsMap[columnData] = new PartitionGridStage.GridLayoutState.GridItemBounds(this.state, columnData, columnSpan, columnSpan);
				}
				this.state.rowSpans = new PartitionGridStage.GridLayoutState.RowSpan[this.rowNodes.Length];
				for (int j = 0; j < this.rowNodes.Length; j++)
				{
					OrganicLayoutState.NodeData rowData = layoutState.GetNodeData(this.rowNodes[j]);
					rowData.Lock();
					PartitionGridStage.GridLayoutState.RowSpan rowSpan = new PartitionGridStage.GridLayoutState.RowSpan(rowData, j, this.state.GetRowDescriptor(j - 1), this.state.GetRowDescriptor(j));
					this.state.rowSpans[j] = rowSpan;
					this.state.boundsMap[rowData] = new PartitionGridStage.GridLayoutState.GridItemBounds(this.state, rowData, rowSpan, rowSpan);
				}
				// maxPadding is reset here and regrown by the cell bounds constructors below.
				this.state.maxPadding = 0.0;
				LayoutGraph graph = layoutState.GetLayoutGraph();
				IDataProvider cellIdProvider = graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
				this.pinnedMap = Maps.CreateHashedNodeMap();
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					OrganicLayoutState.NodeData data = layoutState.GetNodeData(node);
					bool pinned = PartitionGridStage.IsPinned(data);
					this.pinnedMap.SetBool(node, pinned);
					this.hasPinnedNodes |= pinned;
					if (!PartitionGridStage.IsSpanNode(data))
					{
						// A null cell id makes the node's bounds cover the whole grid.
						PartitionCellId cellId = (PartitionCellId)cellIdProvider.Get(node);
						this.state.boundsMap[data] = new PartitionGridStage.GridLayoutState.GridItemBounds(this.state, data, cellId);
					}
					nodeCursor.Next();
				}
			}

			internal GridNodeInserter(PartitionGridStage.GridLayoutState state)
			{
				this.state = state;
			}
		}

		/// <summary>
		/// Spring between neighbouring grid lines of the same axis: each line is pulled toward the
		/// lines before and after it, which works against tracks growing.
		/// </summary>
		internal sealed class ColumnSpringForce : IPathCalculator
		{
			private const double MinimumScale = 300.0;

			private readonly PartitionGridStage.GridLayoutState state;

			public int Exponent
			{
				get
				{
					return this.exponent;
				}
				set
				{
					this.exponent = value;
				}
			}

			/// <summary>
			/// Returns a pull toward spanPosition. Exponent 2 gives distance times delta over scale
			/// squared, exponent 1 gives delta over scale, and others give
			/// (distance/scale)^exponent in the direction of delta. Example: own position 100,
			/// neighbour 400 and track 120 give scale 300 and force 300 * 300 / 90000 = 1. Lines
			/// closer than 0.001 feel nothing.
			/// </summary>
			private double ComputeForce(double position, double spanPosition, double trackSize)
			{
				double delta = spanPosition - position;
				double distance = Math.Abs(delta);
				if (distance < 0.001)
				{
					return 0.0;
				}
				// Tracks under 300 count as 300, so small tracks do not stiffen the spring.
				double scale = Math.Max(300.0, trackSize);
				double factor;
				switch (this.exponent)
				{
				case 2:
					factor = distance / (scale * scale);
					break;
				default:
					if (this.exponent == 1)
					{
						factor = 1.0 / scale;
					}
					else
					{
						factor = MathHelper.Power(distance / scale, this.exponent) / distance;
					}
					break;
				}
				return factor * delta;
			}

			/// <summary>
			/// A column line's bounds start at itself, so index is its place in columnSpans. The
			/// pull toward line i-1 is scaled by column i-1, and the pull toward line i+1 by column
			/// i.
			/// </summary>
			private double ComputeColumnForce(INodeView view)
			{
				double force = 0.0;
				int index = this.state.GetNodeBounds(view).GetStartColumn().GetIndex();
				if (index > 0)
				{
					force += this.ComputeForce(view.GetX(), this.state.columnSpans[index - 1].GetPosition(), this.state.GetColumnSize(index - 1));
				}
				if (index + 1 < this.state.columnSpans.Length)
				{
					force += this.ComputeForce(view.GetX(), this.state.columnSpans[index + 1].GetPosition(), this.state.GetColumnSize(index));
				}
				return force;
			}

			private double ComputeRowForce(INodeView view)
			{
				double force = 0.0;
				int index = this.state.GetNodeBounds(view).GetStartRow().GetIndex();
				if (index > 0)
				{
					force += this.ComputeForce(view.GetY(), this.state.rowSpans[index - 1].GetPosition(), this.state.GetRowSize(index - 1));
				}
				if (index + 1 < this.state.rowSpans.Length)
				{
					force += this.ComputeForce(view.GetY(), this.state.rowSpans[index + 1].GetPosition(), this.state.GetRowSize(index));
				}
				return force;
			}

			/// <summary>
			/// Column helpers get an X force and row helpers a Y force; any other view leaves
			/// target unchanged.
			/// </summary>
			public ISegmentMetrics CalculatePath(INodeView view, OrganicLayoutContext context, ILayoutTarget target)
			{
				if (view.IsCollapsed())
				{
					target.SetPosition(this.ComputeColumnForce(view), 0.0, 0.0);
				}
				else if (view.IsLocked())
				{
					target.SetPosition(0.0, this.ComputeRowForce(view), 0.0);
				}
				return target;
			}

			private int exponent = 2;

			internal ColumnSpringForce(PartitionGridStage.GridLayoutState state)
			{
				this.state = state;
			}
		}

		/// <summary>
		/// Keeps each grid line between its neighbours. A line that has reached or passed a
		/// neighbour gets a large push back; otherwise its neighbours repel it with a force that
		/// fades as distance grows relative to the track size.
		/// </summary>
		internal sealed class ColumnRepulsionForce : IPathCalculator
		{
			private const double MinimumTrackSize = 30.0;

			private readonly PartitionGridStage.GridLayoutState state;

			public int Exponent
			{
				get
				{
					return this.exponent;
				}
				set
				{
					this.exponent = value;
				}
			}

			/// <summary>
			/// upper is true for the next line. On the correct side the push away is
			/// (trackSize/distance)^exponent for every exponent. Example: track 50 at distance 100
			/// with exponent 3 gives 0.125; on the wrong side at distance 10 the push is (10 +
			/// 50)^3 = 216000.
			/// </summary>
			private double ComputeForce(double position, double spanPosition, double trackSize, bool upper)
			{
				double delta = position - spanPosition;
				// A delta of exactly 0 counts as the wrong side in both directions, so the
				// division branch never sees a distance of 0.
				bool wrongSide = (!upper || delta >= 0.0) && (upper || delta <= 0.0);
				double distance = Math.Abs(delta);
				double penalty;
				if (wrongSide)
				{
					penalty = MathHelper.Power(distance + trackSize, this.exponent);
					if (!upper)
					{
						return penalty;
					}
					return -penalty;
				}
				else
				{
					double factor;
					switch (this.exponent)
					{
					case 1:
						factor = trackSize / (distance * distance);
						break;
					default:
						if (this.exponent == 2)
						{
							factor = trackSize * trackSize / (distance * distance * distance);
						}
						else
						{
							factor = MathHelper.Power(trackSize / distance, this.exponent) / distance;
						}
						break;
					}
					return delta * factor;
				}
			}

			/// <summary>
			/// Uses the same neighbour pairing as ColumnSpringForce, with each track size floored
			/// at 30.
			/// </summary>
			private double ComputeColumnForce(INodeView view)
			{
				double force = 0.0;
				int index = this.state.GetNodeBounds(view).GetStartColumn().GetIndex();
				if (index > 0)
				{
					force += this.ComputeForce(view.GetX(), this.state.columnSpans[index - 1].GetPosition(), Math.Max(30.0, this.state.GetColumnSize(index - 1)), false);
				}
				if (index + 1 < this.state.columnSpans.Length)
				{
					force += this.ComputeForce(view.GetX(), this.state.columnSpans[index + 1].GetPosition(), Math.Max(30.0, this.state.GetColumnSize(index)), true);
				}
				return force;
			}

			private double ComputeRowForce(INodeView view)
			{
				double force = 0.0;
				int index = this.state.GetNodeBounds(view).GetStartRow().GetIndex();
				if (index > 0)
				{
					force += this.ComputeForce(view.GetY(), this.state.rowSpans[index - 1].GetPosition(), Math.Max(30.0, this.state.GetRowSize(index - 1)), false);
				}
				if (index + 1 < this.state.rowSpans.Length)
				{
					force += this.ComputeForce(view.GetY(), this.state.rowSpans[index + 1].GetPosition(), Math.Max(30.0, this.state.GetRowSize(index)), true);
				}
				return force;
			}

			public ISegmentMetrics CalculatePath(INodeView view, OrganicLayoutContext context, ILayoutTarget target)
			{
				if (view.IsCollapsed())
				{
					target.SetPosition(this.ComputeColumnForce(view), 0.0, 0.0);
				}
				else if (view.IsLocked())
				{
					target.SetPosition(0.0, this.ComputeRowForce(view), 0.0);
				}
				return target;
			}

			private int exponent = 3;

			internal ColumnRepulsionForce(PartitionGridStage.GridLayoutState state)
			{
				this.state = state;
			}
		}

		/// <summary>
		/// Keeps nodes inside their cells and grid lines outside the nodes they bound. Grid lines
		/// are pushed by the nodes recorded on them as constraints, and every other free node is
		/// pushed by the four lines of its cell.
		/// </summary>
		internal sealed class CellForceModel : IPathCalculator
		{
			private const double Margin = 0.0;

			private readonly PartitionGridStage.GridLayoutState state;

			public int Exponent
			{
				get
				{
					return this.exponent;
				}
				set
				{
					this.exponent = value;
				}
			}

			/// <summary>
			/// position belongs to the moving item; upper is true when the mover must stay before
			/// otherPosition. On the wrong side the push is (distance + radius + inset)^exponent.
			/// On the correct side it is (inset/gap)^exponent, where gap is the distance beyond
			/// radius floored at 0.001, so an inset of 0 gives no push. Example: inset 10, radius
			/// 20 and distance 40 give gap 20 and, with exponent 3, a push of 0.125.
			/// </summary>
			private double ComputeForce(double position, double otherPosition, double radius, double inset, bool upper)
			{
				double delta = position - otherPosition;
				bool wrongSide = (!upper || delta >= 0.0) && (upper || delta <= 0.0);
				double distance = Math.Abs(delta);
				double penalty;
				if (wrongSide)
				{
					penalty = MathHelper.Power(distance + radius + inset, this.exponent);
					if (!upper)
					{
						return penalty;
					}
					return -penalty;
				}
				else
				{
					double gap = Math.Max(distance - radius, 0.001);
					double factor;
					switch (this.exponent)
					{
					case 1:
						factor = inset / (gap * distance);
						break;
					default:
						if (this.exponent == 2)
						{
							factor = inset * inset / (gap * gap * distance);
						}
						else
						{
							factor = MathHelper.Power(inset / gap, this.exponent) / distance;
						}
						break;
					}
					return delta * factor;
				}
			}

			public ISegmentMetrics CalculatePath(INodeView view, OrganicLayoutContext context, ILayoutTarget target)
			{
				// Applies only while a grid exists and only to views that are not fixed, which
				// leaves out the group nodes fixed by GroupSetupStage.
				if (this.state.partitionGrid != null && !view.IsFixed())
				{
					double x = view.GetX();
					double y = view.GetY();
					if (view.IsLocked())
					{
						PartitionGridStage.GridLayoutState.RowSpan rowSpan = this.state.GetNodeBounds(view).GetStartRow();
						double force = 0.0;
						double trailingInset = rowSpan.GetTrailingInset() + 0.0;
						// Nodes whose cell ends at this row line push it toward larger Y, away
						// from their centers, using the bottom inset of the row above.
						ICursor lowerCursor = rowSpan.GetLowerConstraints().Cursor();
						while (lowerCursor.Ok)
						{
							INodeView lowerView = (INodeView)lowerCursor.Current;
							force += this.ComputeForce(y, lowerView.GetY(), lowerView.GetRadius(), trailingInset, false);
							lowerCursor.Next();
						}
						double leadingInset = rowSpan.GetLeadingInset() + 0.0;
						// Nodes whose cell starts at this line push it toward smaller Y.
						ICursor upperCursor = rowSpan.GetUpperConstraints().Cursor();
						while (upperCursor.Ok)
						{
							INodeView upperView = (INodeView)upperCursor.Current;
							force += this.ComputeForce(y, upperView.GetY(), upperView.GetRadius(), leadingInset, true);
							upperCursor.Next();
						}
						target.SetPosition(0.0, force, 0.0);
					}
					else if (view.IsCollapsed())
					{
						PartitionGridStage.GridLayoutState.ColumnSpan columnSpan = this.state.GetNodeBounds(view).GetStartColumn();
						double force = 0.0;
						double trailingInset = columnSpan.GetTrailingInset() + 0.0;
						ICursor lowerCursor = columnSpan.GetLowerConstraints().Cursor();
						while (lowerCursor.Ok)
						{
							INodeView lowerView = (INodeView)lowerCursor.Current;
							force += this.ComputeForce(x, lowerView.GetX(), lowerView.GetRadius(), trailingInset, false);
							lowerCursor.Next();
						}
						double leadingInset = columnSpan.GetLeadingInset() + 0.0;
						ICursor upperCursor = columnSpan.GetUpperConstraints().Cursor();
						while (upperCursor.Ok)
						{
							INodeView upperView = (INodeView)upperCursor.Current;
							force += this.ComputeForce(x, upperView.GetX(), upperView.GetRadius(), leadingInset, true);
							upperCursor.Next();
						}
						target.SetPosition(force, 0.0, 0.0);
					}
					else
					{
						// A regular node is pushed toward larger coordinates by its start lines
						// and toward smaller ones by its end lines, each with the node's radius
						// and the adjoining inset.
						double forceX = 0.0;
						PartitionGridStage.GridLayoutState.ColumnSpan startColumn = this.state.GetNodeBounds(view).GetStartColumn();
						forceX += this.ComputeForce(x, startColumn.GetPosition(), view.GetRadius(), startColumn.GetLeadingInset() + 0.0, false);
						PartitionGridStage.GridLayoutState.ColumnSpan endColumn = this.state.GetNodeBounds(view).GetEndColumn();
						forceX += this.ComputeForce(x, endColumn.GetPosition(), view.GetRadius(), endColumn.GetTrailingInset() + 0.0, true);
						double forceY = 0.0;
						PartitionGridStage.GridLayoutState.RowSpan startRow = this.state.GetNodeBounds(view).GetStartRow();
						forceY += this.ComputeForce(y, startRow.GetPosition(), view.GetRadius(), startRow.GetLeadingInset() + 0.0, false);
						PartitionGridStage.GridLayoutState.RowSpan endRow = this.state.GetNodeBounds(view).GetEndRow();
						forceY += this.ComputeForce(y, endRow.GetPosition(), view.GetRadius(), endRow.GetTrailingInset() + 0.0, true);
						target.SetPosition(forceX, forceY, 0.0);
					}
					return target;
				}
				return target;
			}

			private int exponent = 3;

			internal CellForceModel(PartitionGridStage.GridLayoutState state)
			{
				this.state = state;
			}
		}

		/// <summary>
		/// Records which grid lines bound a node: a column helper names its own column span, a row
		/// helper its own row span, and a regular node the four lines around its cell or cell
		/// block.
		/// </summary>
		internal sealed class GridItemBounds
		{
			public const sbyte ColumnBoundKind = 0;

			public const sbyte RowBoundKind = 1;

			public const sbyte CellBoundKind = 2;

			private readonly INodeView node;

			private PartitionGridStage.GridLayoutState.ColumnSpan startColumn;

			private PartitionGridStage.GridLayoutState.ColumnSpan endColumn;

			private PartitionGridStage.GridLayoutState.RowSpan startRow;

			private PartitionGridStage.GridLayoutState.RowSpan endRow;

			private readonly sbyte kind;

			private readonly PartitionGridStage.GridLayoutState state;

			internal GridItemBounds(PartitionGridStage.GridLayoutState state, INodeView node, PartitionGridStage.GridLayoutState.ColumnSpan startColumn, PartitionGridStage.GridLayoutState.ColumnSpan endColumn)
			{
				this.state = state;
				this.startColumn = startColumn;
				this.endColumn = endColumn;
				this.node = node;
				this.endRow = null;
				this.startRow = null;
				this.kind = 0;
			}

			internal GridItemBounds(PartitionGridStage.GridLayoutState state, INodeView node, PartitionGridStage.GridLayoutState.RowSpan startRow, PartitionGridStage.GridLayoutState.RowSpan endRow)
			{
				this.state = state;
				this.endRow = endRow;
				this.startRow = startRow;
				this.node = node;
				this.endColumn = null;
				this.startColumn = null;
				this.kind = 1;
			}

			internal GridItemBounds(PartitionGridStage.GridLayoutState state, INodeView node, PartitionCellId cellId)
			{
				this.state = state;
				this.node = node;
				this.kind = 2;
				if (cellId != null)
				{
					int minColumn = int.MaxValue;
					int maxColumn = int.MinValue;
					int minRow = int.MaxValue;
					int maxRow = int.MinValue;
					IToggleable cells = CollectionExtensions.AsObjectIterator(cellId.Cells);
					while (cells.IsEnabled())
					{
						PartitionCellId.Cell cell = (PartitionCellId.Cell)cells.GetValue();
						int columnIndex = cell.Column.Index;
						minColumn = Math.Min(minColumn, columnIndex);
						maxColumn = Math.Max(maxColumn, columnIndex);
						int rowIndex = cell.Row.Index;
						minRow = Math.Min(minRow, rowIndex);
						maxRow = Math.Max(maxRow, rowIndex);
					}
					this.startColumn = this.state.columnSpans[minColumn];
					this.endColumn = this.state.columnSpans[maxColumn + 1];
					this.startRow = this.state.rowSpans[minRow];
					this.endRow = this.state.rowSpans[maxRow + 1];
					// Only nodes with a non-spanning id raise maxPadding, so every track gets room
					// for the widest such node.
					if (!cellId.IsSpanning)
					{
						this.state.maxPadding = Math.Max(this.state.maxPadding, node.GetRadius());
					}
				}
				else
				{
					this.startColumn = this.state.columnSpans[0];
					this.endColumn = this.state.columnSpans[this.state.columnSpans.Length - 1];
					this.startRow = this.state.rowSpans[0];
					this.endRow = this.state.rowSpans[this.state.rowSpans.Length - 1];
				}
				// The node becomes an upper constraint of its start lines and a lower constraint
				// of its end lines; pinned nodes also tighten those lines' bounds.
				this.startColumn.AddUpperConstraint(node);
				this.endColumn.AddLowerConstraint(node);
				this.startRow.AddUpperConstraint(node);
				this.endRow.AddLowerConstraint(node);
			}

			public bool IsColumnBound()
			{
				return this.kind == 0;
			}

			public bool IsRowBound()
			{
				return this.kind == 1;
			}

			public INodeView GetNode()
			{
				return this.node;
			}

			public PartitionGridStage.GridLayoutState.RowSpan GetEndRow()
			{
				return this.endRow;
			}

			public PartitionGridStage.GridLayoutState.ColumnSpan GetStartColumn()
			{
				return this.startColumn;
			}

			public PartitionGridStage.GridLayoutState.ColumnSpan GetEndColumn()
			{
				return this.endColumn;
			}

			public PartitionGridStage.GridLayoutState.RowSpan GetStartRow()
			{
				return this.startRow;
			}
		}

		/// <summary>
		/// Base for one grid line. Its position is stored in the helper node's layout data, and it
		/// keeps the nodes that start or end at it and the bounds that pinned nodes impose.
		/// </summary>
		internal abstract class GridSpan
		{
			protected readonly OrganicLayoutState.NodeData layoutItem;

			/// <summary>
			/// Nodes whose cell ends at this line, so the line must stay after them.
			/// </summary>
			protected readonly YList lowerConstraints;

			/// <summary>
			/// Nodes whose cell starts at this line, so the line must stay before them.
			/// </summary>
			protected readonly YList upperConstraints;

			protected int index;

			/// <summary>
			/// Both bounds start unbounded, and only pinned constraint nodes narrow them.
			/// </summary>
			protected double lowerBound;

			protected internal double upperBound;

			public abstract double GetPosition();

			public abstract void SetPosition(double position);

			public abstract double GetTrailingInset();

			public abstract double GetLeadingInset();

			public abstract void AddLowerConstraint(INodeView view);

			public abstract void AddUpperConstraint(INodeView view);

			internal GridSpan(OrganicLayoutState.NodeData layoutItem, int index)
			{
				this.layoutItem = layoutItem;
				this.index = index;
				this.lowerBound = double.MinValue;
				this.lowerConstraints = new YList();
				this.upperBound = double.MaxValue;
				this.upperConstraints = new YList();
			}

			public virtual int GetIndex()
			{
				return this.index;
			}

			/// <summary>
			/// Tests whether the position lies between the bounds, inclusive; a line without pinned
			/// constraints passes for any finite position.
			/// </summary>
			public virtual bool IsWithinBounds()
			{
				double position = this.GetPosition();
				return position >= this.lowerBound && position <= this.upperBound;
			}

			public virtual OrganicLayoutState.NodeData GetLayoutItem()
			{
				return this.layoutItem;
			}

			/// <summary>
			/// Clamps the position into the pinned bounds. Example: bounds 100 to 200 and position
			/// 250 give 200.
			/// </summary>
			public virtual double GetClampedPosition()
			{
				double position = this.GetPosition();
				if (position < this.lowerBound)
				{
					return this.lowerBound;
				}
				if (position > this.upperBound)
				{
					return this.upperBound;
				}
				return position;
			}

			public virtual YList GetLowerConstraints()
			{
				return this.lowerConstraints;
			}

			public virtual YList GetUpperConstraints()
			{
				return this.upperConstraints;
			}
		}

		/// <summary>
		/// Column grid line: its position is the helper's X, startDescriptor is the column before
		/// the line and endDescriptor the column after, and either is null at an outer line.
		/// </summary>
		internal sealed class ColumnSpan : PartitionGridStage.GridLayoutState.GridSpan
		{
			internal readonly ColumnDescriptor startDescriptor;

			internal readonly ColumnDescriptor endDescriptor;

			internal ColumnSpan(OrganicLayoutState.NodeData layoutItem, int index, ColumnDescriptor startDescriptor, ColumnDescriptor endDescriptor) : base(layoutItem, index)
			{
				this.endDescriptor = endDescriptor;
				this.startDescriptor = startDescriptor;
			}

			public override double GetPosition()
			{
				return this.GetLayoutItem().GetX();
			}

			public override void SetPosition(double position)
			{
				this.GetLayoutItem().SetX(position);
			}

			/// <summary>
			/// Right inset of the column before this line, or 0 at the first line.
			/// </summary>
			public override double GetTrailingInset()
			{
				if (this.startDescriptor != null)
				{
					return this.startDescriptor.RightInset;
				}
				return 0.0;
			}

			/// <summary>
			/// Left inset of the column after this line, or 0 at the last line.
			/// </summary>
			public override double GetLeadingInset()
			{
				if (this.endDescriptor != null)
				{
					return this.endDescriptor.LeftInset;
				}
				return 0.0;
			}

			public override void AddLowerConstraint(INodeView view)
			{
				if (PartitionGridStage.IsPinned(view))
				{
					// A pinned node caps how far left the line after it may go: its GetRight value
					// plus the trailing inset becomes the lower bound. GetClampedPosition and
					// IsWithinBounds use this bound.
					this.lowerBound = Math.Max(this.lowerBound, view.GetRight() + this.GetTrailingInset());
				}
				this.lowerConstraints.Add(view);
			}

			public override void AddUpperConstraint(INodeView view)
			{
				if (PartitionGridStage.IsPinned(view))
				{
					// A pinned node that starts in this span caps the line from above, at its
					// GetLeft value minus the leading inset.
					this.upperBound = Math.Min(this.upperBound, view.GetLeft() - this.GetLeadingInset());
				}
				this.upperConstraints.Add(view);
			}
		}

		/// <summary>
		/// Row grid line: its position is the helper's Y, with the rows above and below as
		/// descriptors.
		/// </summary>
		internal sealed class RowSpan : PartitionGridStage.GridLayoutState.GridSpan
		{
			private readonly RowDescriptor startDescriptor;

			private readonly RowDescriptor endDescriptor;

			internal RowSpan(OrganicLayoutState.NodeData layoutItem, int index, RowDescriptor startDescriptor, RowDescriptor endDescriptor) : base(layoutItem, index)
			{
				this.startDescriptor = startDescriptor;
				this.endDescriptor = endDescriptor;
			}

			public override double GetPosition()
			{
				return this.layoutItem.GetY();
			}

			public override void SetPosition(double position)
			{
				this.layoutItem.SetY(position);
			}

			public override double GetTrailingInset()
			{
				if (this.startDescriptor != null)
				{
					return this.startDescriptor.BottomInset;
				}
				return 0.0;
			}

			public override double GetLeadingInset()
			{
				if (this.endDescriptor != null)
				{
					return this.endDescriptor.TopInset;
				}
				return 0.0;
			}

			/// <summary>
			/// Row form of the column rule, using the node's GetBottom and the bottom inset of the
			/// row above.
			/// </summary>
			public override void AddLowerConstraint(INodeView view)
			{
				if (PartitionGridStage.IsPinned(view))
				{
					this.lowerBound = Math.Max(this.lowerBound, view.GetBottom() + this.GetTrailingInset());
				}
				this.lowerConstraints.Add(view);
			}

			/// <summary>
			/// Row form, using GetTop and the top inset of the row below.
			/// </summary>
			public override void AddUpperConstraint(INodeView view)
			{
				if (PartitionGridStage.IsPinned(view))
				{
					this.upperBound = Math.Min(this.upperBound, view.GetTop() - this.GetLeadingInset());
				}
				this.upperConstraints.Add(view);
			}
		}
	}

	/// <summary>
	/// Grouping support for the layout. A setup stage fixes group nodes, links children to parents
	/// and sizes groups; an iteration stage resizes groups; forces tie groups and children
	/// together; and a final stage disposes the GroupingSupport they all share.
	/// </summary>
	internal sealed class GroupingModel
	{
		/// <summary>
		/// Null for ungrouped graphs and after release; the stages and GroupCenteringForce check
		/// for null before using it.
		/// </summary>
		internal GroupingSupport groupingSupport;

		/// <summary>
		/// Descendants of the root, taken in GroupSetupStage and walked backwards by both sizing
		/// stages.
		/// </summary>
		private NodeList descendants;

		private ILayerAssigner sizeUpdater;

		private ILayerAssigner groupSetup;

		private IPathCalculator centeringForce;

		private PartitionGridStage.GroupingModel.ParentChildForce parentChildForce;

		public GroupingModel()
		{
			this.sizeUpdater = new PartitionGridStage.GroupingModel.GroupSizeUpdater(this);
			this.groupSetup = new PartitionGridStage.GroupingModel.GroupSetupStage(this);
			this.centeringForce = new PartitionGridStage.GroupingModel.GroupCenteringForce(this);
			this.parentChildForce = new PartitionGridStage.GroupingModel.ParentChildForce();
		}

		public ILayerAssigner GetGroupSizeUpdater()
		{
			return this.sizeUpdater;
		}

		public ILayerAssigner GetGroupSetup()
		{
			return this.groupSetup;
		}

		public IPathCalculator GetGroupCenteringForce()
		{
			return this.centeringForce;
		}

		public PartitionGridStage.GroupingModel.ParentChildForce GetParentChildForce()
		{
			return this.parentChildForce;
		}

		public ILayerAssigner CreateGroupReleaser()
		{
			return new PartitionGridStage.GroupingModel.GroupingSupportReleaser(this);
		}

		/// <summary>
		/// Final stage: disposes the grouping support and clears it so that later calls skip
		/// grouping.
		/// </summary>
		private sealed class GroupingSupportReleaser : ILayerAssigner
		{
			private readonly PartitionGridStage.GroupingModel model;

			public GroupingSupportReleaser(PartitionGridStage.GroupingModel model)
			{
				this.model = model;
			}

			public void AssignLayer(OrganicLayoutContext context, OrganicLayoutState layoutState)
			{
				if (this.model.groupingSupport != null)
				{
					this.model.groupingSupport.Dispose();
					this.model.groupingSupport = null;
				}
			}
		}

		/// <summary>
		/// Pulls a group node toward each of its children. Exponent 1 gives each child a pull of
		/// distance/radius, exponent 2 gives (distance/radius)^2, and so on. Example: radius 50 and
		/// a child 100 away with exponent 1 give a pull of 2.
		/// </summary>
		internal sealed class GroupCenteringForce : IPathCalculator
		{
			private readonly PartitionGridStage.GroupingModel model;

			public int Exponent
			{
				get
				{
					return this.exponent;
				}
				set
				{
					this.exponent = value;
				}
			}

			public ISegmentMetrics CalculatePath(INodeView view, OrganicLayoutContext context, ILayoutTarget target)
			{
				Node node = view.GetNode();
				if (this.model.groupingSupport != null && this.model.groupingSupport.IsGroupNode(node))
				{
					ISegmentMetrics groupPosition = view.GetTarget();
					ILayoutGraphView graphView = context.GetGraphInterface();
					double radius = view.GetRadius();
					ListCell cell = this.model.groupingSupport.GetChildren(node).FirstCell;
					while (cell != null)
					{
						Node child = (Node)cell.Info;
						ISegmentMetrics childPosition = graphView.GetNodeView(child).GetTarget();
						double dx = childPosition.X() - groupPosition.X();
						double dy = childPosition.Y() - groupPosition.Y();
						double dz = childPosition.Z() - groupPosition.Z();
						double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
						// Children within 0.001 are skipped, and a radius of 0 is replaced by
						// 0.001 to avoid dividing by zero.
						if (!(distance < 0.001))
						{
							if (radius == 0.0)
							{
								radius = 0.001;
							}
							double factor;
							switch (this.exponent)
							{
							case 2:
								factor = distance / (radius * radius);
								break;
							default:
								if (this.exponent == 1)
								{
									factor = 1.0 / radius;
								}
								else
								{
									factor = MathHelper.Power(distance / radius, this.exponent) / distance;
								}
								break;
							}
							target.SetBounds(dx * factor, dy * factor, dz * factor);
						}
						cell = cell.Succ();
					}
				}
				return target;
			}

			private int exponent = 1;

			internal GroupCenteringForce(PartitionGridStage.GroupingModel model)
			{
				this.model = model;
			}
		}

		/// <summary>
		/// Iteration stage: recomputes each group's radius from the current bounding box of its
		/// children, blending 40% of the old radius with 60% of half the box's largest side,
		/// floored at 50. Example: an old radius of 100 and a half side of 50 give 70.
		/// </summary>
		internal sealed class GroupSizeUpdater : ILayerAssigner
		{
			private readonly PartitionGridStage.GroupingModel model;

			public void AssignLayer(OrganicLayoutContext context, OrganicLayoutState layoutState)
			{
				GroupingSupport groupingSupport = this.model.groupingSupport;
				if (groupingSupport != null)
				{
					for (ListCell cell = this.model.descendants.LastCell; cell != null; cell = cell.Pred())
					{
						Node node = (Node)cell.Info;
						// Groups whose view reports IsSelected keep their radius.
						if (groupingSupport.IsGroupNode(node) && !layoutState.GetNodeView(node).IsSelected())
						{
							NodeList children = groupingSupport.GetChildren(node);
							double minX = double.MaxValue;
							double minY = double.MaxValue;
							double minZ = double.MaxValue;
							double maxX = double.MinValue;
							double maxY = double.MinValue;
							double maxZ = double.MinValue;
							ListCell childCell = children.FirstCell;
							while (childCell != null)
							{
								Node child = (Node)childCell.Info;
								INodeView childView = layoutState.GetNodeView(child);
								double x = childView.GetX();
								double y = childView.GetY();
								double z = childView.GetZ();
								double radius = childView.GetRadius();
								minX = Math.Min(minX, x - radius);
								maxX = Math.Max(maxX, x + radius);
								minY = Math.Min(minY, y - radius);
								maxY = Math.Max(maxY, y + radius);
								minZ = Math.Min(minZ, z - radius);
								maxZ = Math.Max(maxZ, z + radius);
								childCell = childCell.Succ();
							}
							OrganicLayoutState.NodeData groupData = layoutState.GetNodeData(node);
							// A group with no children keeps the untouched min and max values,
							// which give a negative extent that the floor of 50 replaces.
							double extent = (maxX - minX) / 2.0;
							extent = Math.Max(extent, (maxY - minY) / 2.0);
							extent = Math.Max(extent, (maxZ - minZ) / 2.0);
							extent = Math.Max(50.0, extent);
							groupData.SetRadius(groupData.GetRadius() * 0.4 + extent * 0.6);
						}
					}
				}
			}

			internal GroupSizeUpdater(PartitionGridStage.GroupingModel model)
			{
				this.model = model;
			}
		}

		/// <summary>
		/// Setup pre stage that does nothing for ungrouped graphs. Otherwise it fixes every group
		/// node and links each node below the top level to its parent's view. It then sets each
		/// group's mass from its children's radii and the spacing, and its radius from their
		/// bounding box.
		/// </summary>
		internal sealed class GroupSetupStage : ILayerAssigner
		{
			private readonly PartitionGridStage.GroupingModel model;

			public void AssignLayer(OrganicLayoutContext context, OrganicLayoutState layoutState)
			{
				this.model.groupingSupport = null;
				this.model.descendants = null;
				LayoutGraph graph = layoutState.GetLayoutGraph();
				if (!GroupingSupport.IsGrouped(graph))
				{
					return;
				}
				this.model.groupingSupport = new GroupingSupport(graph);
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					OrganicLayoutState.NodeData data = layoutState.GetNodeData(node);
					if (this.model.groupingSupport.IsGroupNode(node))
					{
						// IsAncestorOf requires a group to be fixed, and being fixed keeps group
						// nodes out of AdjustNodeBounds and CellForceModel.
						data.SetFixed(true);
					}
					if (this.model.groupingSupport.GetParent(node) != this.model.groupingSupport.Root)
					{
						// NextView links drive ParentChildForce, IsAncestorOf and the
						// different-parent check in EdgeAttractionForce; top-level nodes keep
						// theirs unchanged.
						data.SetNextView(layoutState.GetNodeView(this.model.groupingSupport.GetParent(node)));
					}
					nodeCursor.Next();
				}
				this.model.descendants = this.model.groupingSupport.GetDescendants(this.model.groupingSupport.Root);
				// spacing is the mean of the context's data height and data width.
				double spacing = context.GetDataHeight() * 0.5 + context.GetDataWidth() * 0.5;
				ListCell cell = this.model.descendants.LastCell;
				while (cell != null)
				{
					Node groupNode = (Node)cell.Info;
					if (this.model.groupingSupport.IsGroupNode(groupNode) && !layoutState.GetNodeView(groupNode).IsSelected())
					{
						double squaredRadiusSum = 0.0;
						NodeList children = this.model.groupingSupport.GetChildren(groupNode);
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double minZ = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						double maxZ = double.MinValue;
						ListCell childCell = children.FirstCell;
						while (childCell != null)
						{
							Node child = (Node)childCell.Info;
							INodeView childView = layoutState.GetNodeView(child);
							double childRadius = childView.GetRadius();
							squaredRadiusSum += childRadius * childRadius * 3.0;
							double x = childView.GetX();
							double y = childView.GetY();
							double z = childView.GetZ();
							double radius = childView.GetRadius();
							minX = Math.Min(minX, x - radius);
							maxX = Math.Max(maxX, x + radius);
							minY = Math.Min(minY, y - radius);
							maxY = Math.Max(maxY, y + radius);
							minZ = Math.Min(minZ, z - radius);
							maxZ = Math.Max(maxZ, z + radius);
							childCell = childCell.Succ();
						}
						// Mass is 0.9 * (0.5 * averageRadius * sqrt(n) + spacing), where
						// averageRadius = sqrt(3 * sum of r^2 / (n + 1)) + 0.9 * spacing. Example:
						// two children of radius 10 with spacing 20 give averageRadius = sqrt(200)
						// + 18, about 32.1, and mass = 0.9 * (22.7 + 20), about 38.5.
						double averageRadius = Math.Sqrt(squaredRadiusSum / (double)(children.Count + 1)) + spacing * 0.9;
						double mass = Math.Sqrt(averageRadius * averageRadius * (double)children.Count) * 0.5 + spacing;
						OrganicLayoutState.NodeData groupData = layoutState.GetNodeData(groupNode);
						groupData.SetMass(mass * 0.9);
						double extent = (maxX - minX) / 2.0;
						extent = Math.Max(extent, (maxY - minY) / 2.0);
						extent = Math.Max(extent, (maxZ - minZ) / 2.0);
						extent = Math.Max(50.0, extent);
						groupData.SetRadius(extent);
					}
					cell = cell.Pred();
				}
			}

			internal GroupSetupStage(PartitionGridStage.GroupingModel model)
			{
				this.model = model;
			}
		}

		/// <summary>
		/// Pulls a child toward its parent view, the one set through SetNextView, when that parent
		/// is not selected.
		/// </summary>
		internal sealed class ParentChildForce : IPathCalculator
		{
			private int exponent = 1;

			public int Exponent
			{
				get
				{
					return this.exponent;
				}
				set
				{
					this.exponent = value;
				}
			}

			public ISegmentMetrics CalculatePath(INodeView view, OrganicLayoutContext context, ILayoutTarget target)
			{
				INodeView parent = view.GetNextView();
				if (parent != null && !parent.IsSelected())
				{
					ISegmentMetrics position = view.GetTarget();
					ISegmentMetrics parentPosition = parent.GetTarget();
					double dx = parentPosition.X() - position.X();
					double dy = parentPosition.Y() - position.Y();
					double dz = parentPosition.Z() - position.Z();
					// A child is pulled toward its parent only when it lies further out than half
					// of the parent's GetMass value. The force grows with that overshoot.
					double overshoot = Math.Sqrt(dx * dx + dy * dy + dz * dz) - parent.GetMass() * 0.5;
					if (overshoot < 0.001)
					{
						return target;
					}
					double halfSize = parent.GetMass() * 0.5;
					if (halfSize == 0.0)
					{
						halfSize = 0.001;
					}
					// Every exponent yields a pull of (overshoot/halfSize)^exponent along the unit
					// direction. Example: distance 100 and parent mass 80 give halfSize 40 and
					// overshoot 60, so exponent 1 gives a pull of 1.5.
					double factor;
					switch (this.exponent)
					{
					case 2:
						factor = overshoot * overshoot / (halfSize * halfSize * Math.Sqrt(dy * dy + dx * dx + dz * dz));
						break;
					default:
						if (this.exponent == 1)
						{
							factor = overshoot / (halfSize * Math.Sqrt(dy * dy + dx * dx + dz * dz));
						}
						else
						{
							factor = MathHelper.Power(overshoot / halfSize, this.exponent) / Math.Sqrt(dy * dy + dx * dx + dz * dz);
						}
						break;
					}
					if (parent.GetRadius() > parent.GetMass())
					{
						// Parents whose GetRadius exceeds GetMass pull harder by the square root of
						// the ratio, for example twice as hard when the ratio is 4.
						factor *= Math.Sqrt(parent.GetRadius() / parent.GetMass());
					}
					target.SetPosition(dx * factor, dy * factor, dz * factor);
				}
				return target;
			}
		}
	}

	/// <summary>
	/// Repulsion between every pair of regular nodes, skipping grid-line helpers, selected views
	/// and pairs where one node is an ancestor of the other. The push along the line between them
	/// is (ideal/gap)^exponent, where ideal is the context's data width and gap is the space
	/// between the two discs, floored at 0.001.
	/// </summary>
	internal sealed class NodeRepulsionForce : IPathCalculator
	{
		private int exponent = 3;

		public int Exponent
		{
			get
			{
				return this.exponent;
			}
			set
			{
				this.exponent = value;
			}
		}

		public ISegmentMetrics CalculatePath(INodeView view, OrganicLayoutContext context, ILayoutTarget target)
		{
			if (PartitionGridStage.IsSpanNode(view))
			{
				return target;
			}
			Node node = view.GetNode();
			ISegmentMetrics position = view.GetTarget();
			ILayoutGraphView graphView = context.GetGraphInterface();
			double radius = view.GetRadius();
			// Every node in the graph is checked, so the cost of each call grows with the node
			// count.
			INodeCursor nodeCursor = graphView.GetLayoutGraph().GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node other = nodeCursor.Node;
				if (other != node)
				{
					INodeView otherView = graphView.GetNodeView(other);
					if (!otherView.IsSelected() && !PartitionGridStage.IsSpanNode(otherView))
					{
						if (!PartitionGridStage.IsAncestorOf(view, otherView) && !PartitionGridStage.IsAncestorOf(otherView, view))
						{
							ISegmentMetrics otherPosition = otherView.GetTarget();
							double dx = position.X() - otherPosition.X();
							double dy = position.Y() - otherPosition.Y();
							double dz = position.Z() - otherPosition.Z();
							double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
							// Coincident nodes are skipped, since there is no direction between
							// them. Example: data width 40, distance 100 and radii 20 and 20 give
							// gap 60 and a push of (40/60)^3, about 0.30.
							if (distance != 0.0)
							{
								double otherRadius = otherView.GetRadius();
								double gap = Math.Max(distance - (radius + otherRadius), 0.001);
								double idealDistance = context.GetDataWidth();
								double factor;
								switch (this.exponent)
								{
								case 1:
									factor = idealDistance / (gap * distance);
									break;
								default:
									if (this.exponent == 2)
									{
										factor = idealDistance * idealDistance / (gap * gap * distance);
									}
									else
									{
										factor = MathHelper.Power(idealDistance / gap, this.exponent) / distance;
									}
									break;
								}
								target.SetBounds(dx * factor, dy * factor, dz * factor);
							}
						}
					}
				}
				nodeCursor.Next();
			}
			return target;
		}
	}

	/// <summary>
	/// Edge attraction whose rest length and exponent depend on where the endpoints sit. Edges
	/// between different cells get 100 extra length per unit of cell distance and use
	/// crossingWeight as exponent. Edges in the same cell block but with different parents scale
	/// their length by differentParentScale and use differentParentWeight.
	/// </summary>
	internal sealed class EdgeAttractionForce : IPathCalculator
	{
		private const int CellDistancePenalty = 100;

		private readonly PartitionGridStage owner;

		/// <summary>
		/// The default of 2 gives quadratic attraction for edges within one cell block and one
		/// parent.
		/// </summary>
		private int exponent = 2;

		/// <summary>
		/// A weight of 0 turns attraction off for edges of that kind.
		/// </summary>
		private int differentParentWeight = 1;

		private int crossingWeight = 1;

		private double differentParentScale = 1.0;

		public int Exponent
		{
			get
			{
				return this.exponent;
			}
			set
			{
				this.exponent = value;
			}
		}

		public int DifferentParentWeight
		{
			get
			{
				return this.differentParentWeight;
			}
			set
			{
				this.differentParentWeight = value;
			}
		}

		public int CrossingWeight
		{
			get
			{
				return this.crossingWeight;
			}
			set
			{
				this.crossingWeight = value;
			}
		}

		public double DifferentParentScale
		{
			get
			{
				return this.differentParentScale;
			}
			set
			{
				this.differentParentScale = value;
			}
		}

		/// <summary>
		/// Counts, per axis, how many tracks apart the two nodes' cell blocks are, with 1 for
		/// adjacent blocks and 0 for overlapping ones. When both axes are non-zero it combines them
		/// by Pythagoras. Returns 0 while no spans exist or when either node has no bounds.
		/// </summary>
		private double ComputeCellDistance(INodeView first, INodeView second)
		{
			if (this.owner.gridState.columnSpans == null)
			{
				return 0.0;
			}
			PartitionGridStage.GridLayoutState.GridItemBounds firstBounds = this.owner.gridState.GetNodeBounds(first);
			PartitionGridStage.GridLayoutState.GridItemBounds secondBounds = this.owner.gridState.GetNodeBounds(second);
			if (firstBounds != null && secondBounds != null)
			{
				int columnDistance;
				int firstStartColumn = firstBounds.GetStartColumn().GetIndex();
				int firstEndColumn = firstBounds.GetEndColumn().GetIndex();
				int secondStartColumn = secondBounds.GetStartColumn().GetIndex();
				int secondEndColumn = secondBounds.GetEndColumn().GetIndex();
				if (firstStartColumn >= secondEndColumn)
				{
					columnDistance = firstStartColumn - secondEndColumn + 1;
				}
				else if (secondStartColumn >= firstEndColumn)
				{
					columnDistance = secondStartColumn - firstEndColumn + 1;
				}
				else
				{
					columnDistance = 0;
				}
				int rowDistance;
				int firstStartRow = firstBounds.GetStartRow().GetIndex();
				int firstEndRow = firstBounds.GetEndRow().GetIndex();
				int secondStartRow = secondBounds.GetStartRow().GetIndex();
				int secondEndRow = secondBounds.GetEndRow().GetIndex();
				if (firstStartRow >= secondEndRow)
				{
					rowDistance = firstStartRow - secondEndRow + 1;
				}
				else if (secondStartRow >= firstEndRow)
				{
					rowDistance = secondStartRow - firstEndRow + 1;
				}
				else
				{
					rowDistance = 0;
				}
				if (rowDistance == 0)
				{
					return (double)columnDistance;
				}
				if (columnDistance == 0)
				{
					return (double)rowDistance;
				}
				// Example: nodes two columns and one row apart give sqrt(5), about 2.24.
				return Math.Sqrt((double)(columnDistance * columnDistance + rowDistance * rowDistance));
			}
			return 0.0;
		}

		/// <summary>
		/// Resets target. Then, for each non-loop edge whose ends are not in an ancestor relation,
		/// it adds a pull toward the opposite node: distance/length for exponent 1 and
		/// (distance/length)^2 for exponent 2, where length is the edge's preferred length adjusted
		/// as the class describes.
		/// </summary>
		public ISegmentMetrics CalculatePath(INodeView view, OrganicLayoutContext context, ILayoutTarget target)
		{
			Node node = view.GetNode();
			ISegmentMetrics position = view.GetTarget();
			target.Reset();
			IEdgeCursor edgeCursor = node.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				Node opposite = edge.Opposite(node);
				if (opposite != node)
				{
					ILayoutGraphView graphView = context.GetGraphInterface();
					INodeView oppositeView = graphView.GetNodeView(opposite);
					if (!PartitionGridStage.IsAncestorOf(view, oppositeView) && !PartitionGridStage.IsAncestorOf(oppositeView, view))
					{
						double length = graphView.GetEdgeView(edge).GetPreferredLength();
						int activeExponent = this.exponent;
						double cellDistance = this.ComputeCellDistance(view, oppositeView);
						if (cellDistance > 0.0)
						{
							// Example: preferred length 50 and cell distance 1 give length 150;
							// with crossingWeight 1, a node 300 away pulls with 2.
							length += cellDistance * 100.0;
							activeExponent = this.crossingWeight;
						}
						else
						{
							if (view.GetNextView() != oppositeView.GetNextView())
							{
								length *= this.differentParentScale;
								activeExponent = this.differentParentWeight;
							}
						}
						if (activeExponent != 0)
						{
							ISegmentMetrics oppositePosition = oppositeView.GetTarget();
							double dx = oppositePosition.X() - position.X();
							double dy = oppositePosition.Y() - position.Y();
							double dz = oppositePosition.Z() - position.Z();
							double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
							if (!(distance < 0.001))
							{
								// A length of 0 becomes 0.001 to avoid dividing by zero.
								if (length == 0.0)
								{
									length = 0.001;
								}
								double factor;
								switch (activeExponent)
								{
								case 2:
									factor = distance / (length * length);
									break;
								default:
									if (activeExponent == 1)
									{
										factor = 1.0 / length;
									}
									else
									{
										factor = MathHelper.Power(distance / length, this.exponent) / distance;
									}
									break;
								}
								target.SetBounds(dx * factor, dy * factor, dz * factor);
							}
						}
					}
				}
				edgeCursor.Next();
			}
			return target;
		}

		internal EdgeAttractionForce(PartitionGridStage owner)
		{
			this.owner = owner;
		}
	}
}
