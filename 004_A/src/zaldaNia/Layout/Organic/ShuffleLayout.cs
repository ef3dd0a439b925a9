/*
 * Removes overlaps between node boxes after an optional core layout while moving nodes as little
 * as it can. Each node becomes an integer rectangle padded by half its minimum distance.
 * SweepVertically pushes these rectangles downward along a skyline, in the order that NodeComparer
 * gives, and Transpose and MirrorVertically let the same sweep act horizontally or upward.
 * SplitOverlaps first narrows pairs that are better separated side by side, so the vertical sweep
 * leaves them to the horizontal one. The rectangles, node array and fixed-node provider are shared
 * fields that live only for one doLayout call.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Organic
{
	/// <summary>
	/// Post processing stage for avoiding overlapping nodes layout.
	/// As a result, a new layout is applied, where nodes do not overlap, but try to keep
	/// close to their original positions.
	/// </summary>
	public class ShuffleLayout : ILayoutAlgorithm, ILayoutStage
	{
		/// <summary>
		/// A data provider key that can be used to set individual minimum distances for individual nodes.
		/// </summary>
		/// <remarks>
		/// If the data provider is not
		/// available or returns a non-positive double for a given node, the general minimum distance
		/// will be used.
		/// </remarks>
		/// <seealso cref="ShuffleLayout.MinimumNodeDistance" />
		public static readonly zaldaNia.Algorithms.NodeDpKey<double> MinimumDistanceDpKey = new zaldaNia.Algorithms.NodeDpKey<double>(typeof(ShuffleLayout), "MinimumDistanceDpKey");
		/// <summary>
		/// A data provider marking the nodes that should keep their original location during the avoid overlap step.
		/// </summary>
		/// <remarks>
		/// This data provider is optional.
		/// If the data provider is available, the nodes for which this data provider returns <c>true</c> will be
		/// treated as fixed nodes whose position must be kept.
		/// </remarks>
		/// <seealso cref="ShuffleLayout.BarycenterMode" />
		public static readonly zaldaNia.Algorithms.NodeDpKey<bool> FixedNodeDpKey = new zaldaNia.Algorithms.NodeDpKey<bool>(typeof(ShuffleLayout), "FixedNodeDpKey");

		// the underlying layout algorithm
		private ILayoutAlgorithm layout = null;
		/// <summary>
		/// Each rectangle is padded by half of this on every side, so two padded rectangles that
		/// just touch leave their nodes this far apart.
		/// </summary>
		private double minimumNodeDistance = 5;
		/// <summary>
		/// Holds the value of SimpleMode, not of BarycenterMode.
		/// </summary>
		private bool barycenterMode = false;
		/// <summary>
		/// Holds a HorizontalOverlapCriterion as sbyte; the setter keeps it within 0..2, and
		/// OverlapHandler reads it for each overlapping pair.
		/// </summary>
		private sbyte overlapCriterion = 2;
		/// <summary>
		/// Padded integer boxes, addressed by Node.Index and changed in place by every pass; the
		/// array is null outside doLayout.
		/// </summary>
		private IntRectangle[] rectangles;
		/// <summary>
		/// SplitOverlaps saves each rectangle's width in prevX and its left coordinate in prevY
		/// before narrowing, and RestoreSplitRectangles puts them back.
		/// </summary>
		private int[] prevX;
		private int[] prevY;
		/// <summary>
		/// Reordered in place by each sort and by ReverseArray; this order is the order in which
		/// SweepVertically places the nodes.
		/// </summary>
		private zaldaNia.Algorithms.Node[] nodes;
		private IComparer<object> nodeComparator;
		/// <summary>
		/// When set, the default mode adds opposite-direction sweeps, but only if a FixedNodeDpKey
		/// provider is present.
		/// </summary>
		private bool barycenterButKeepFixed = true;
		/// <summary>
		/// Holds the value of BarycenterMode.
		/// </summary>
		private bool originalBarycenterMode;
		private zaldaNia.Algorithms.IDataProvider fixedNodes;

		/// <summary>
		/// Initializes a new <see cref="ShuffleLayout" /> instance.
		/// </summary>
		public ShuffleLayout()
		{
			minimumNodeDistance = 5;
			barycenterMode = false;
			overlapCriterion = 2;
		}

		//#############################################################
		// Implementation of ILayoutAlgorithm
		//#############################################################

		/// See Also <see cref="ILayoutAlgorithm.ApplyLayout" />
		public virtual void ApplyLayout(LayoutGraph graph)
		{
			// The core layout runs first, so its result is the arrangement whose overlaps get
			// removed.
			if(layout != null) 
			{
				layout.ApplyLayout(graph);
			}
			// An empty graph is left as the core layout produced it.
			if(graph.N > 0) 
			{
				doLayout(graph);
			}
		}

		//#############################################################
		// Public Properties
		//#############################################################
		
		/// <summary>
		/// Gets or sets the layout algorithm whose result shall serve as input
		/// for this algorithm.
		/// </summary>
		public virtual ILayoutAlgorithm CoreLayout
		{
			get
			{
				return layout;
			}      
			set
			{
				// update layout
				this.layout = value;
			}
		}

		/// <summary>
		/// Gets or sets the overlap criterion constant to use during layout.
		/// </summary>
		public virtual HorizontalOverlapCriterion HorizontalOverlapCriterion
		{
			get
			{
				return (HorizontalOverlapCriterion) overlapCriterion;
			}
			set
			{
					sbyte val = (sbyte) value;
					// Values outside 0..2 are rejected before the field changes.
					if(val < 0 || val > 2)
					{
						throw new System.ArgumentException("Unknown overlap criterion: " + ((sbyte) value));
					}
					overlapCriterion = (sbyte) value;
			}
		}

		/// <summary>
		/// Gets or sets the distance between neighboring (overlapping) nodes during layout.
		/// Also, a data provider to individually specify the minimum distance per node can be
		/// provided under the <see cref="ShuffleLayout.MinimumDistanceDpKey">MinimumDistanceDpKey</see>.
		/// </summary>
		public virtual double MinimumNodeDistance
		{
			get
			{
				return minimumNodeDistance;
			}
			set
			{
				// Zero is allowed; with no MinimumDistanceDpKey provider it makes doLayout build
				// unpadded rectangles.
				if(value < 0)
				{
					throw new System.ArgumentException("Minimum node distance must be " + "non-negative");
				}
				minimumNodeDistance = value;
			}
		}
		
		/// <summary>
		/// Gets or sets whether to use the simple mode, which removes overlaps by moving
		/// nodes vertically only.
		/// </summary>
		public virtual bool SimpleMode
		{
			get
			{
				return barycenterMode;
			}
			set
			{
				barycenterMode = value;
			}
		}

		private void doLayout(LayoutGraph graph)
		{
			// The rectangles, sizes and locations arrays are filled by array position here and
			// later read back through Node.Index.
			nodes = graph.GetNodeArray();
			rectangles = new IntRectangle[graph.N];
			// Width and height, and X and Y, are interleaved at positions 2i and 2i+1, so node i's
			// height is at sizes[2i+1].
			double[] sizes = new double[graph.N * 2];
			double[] locations = new double[graph.N * 2];
			fixedNodes = graph.GetDataProvider(FixedNodeDpKey);
			zaldaNia.Algorithms.IDataProvider distanceProvider = graph.GetDataProvider(MinimumDistanceDpKey);
			double distance = MinimumNodeDistance;
			double halfDistance;
			double nodeDistance;
			int i;
			INodeLayout nodeLayout;
			int left;
			int top;
			int right;
			int bottom;
			// With no padding at all, each rectangle is simply the node's bounds rounded outward
			// to whole units.
			if(distance == 0d && distanceProvider == null)
			{
				for(i = nodes.Length - 1; i >= 0; i--)
				{
					nodeLayout = graph.GetNodeLayout(nodes[i]);
					sizes[i << 1] = nodeLayout.Width;
					sizes[(i << 1) + 1] = nodeLayout.Height;
					locations[i << 1] = nodeLayout.X;
					locations[(i << 1) + 1] = nodeLayout.Y;
					left = LangSupport.TruncateToInt(System.Math.Floor(nodeLayout.X));
					top = LangSupport.TruncateToInt(System.Math.Floor(nodeLayout.Y));
					right = LangSupport.TruncateToInt(System.Math.Ceiling(nodeLayout.X + nodeLayout.Width));
					bottom = LangSupport.TruncateToInt(System.Math.Ceiling(nodeLayout.Y + nodeLayout.Height));
					rectangles[i] = new IntRectangle(left, top, right - left, bottom - top);
				}
			}
			else
			{
				// This value is used for every node unless the provider gives a node a positive
				// distance of its own.
				halfDistance = distance * 0.5;
				for(i = nodes.Length - 1; i >= 0; i--)
				{
					if(distanceProvider != null)
					{
						nodeDistance = distanceProvider.GetDouble(nodes[i]);
						if(nodeDistance > 0d)
						{
							halfDistance = nodeDistance * 0.5;
						}
						else
						{
							halfDistance = distance * 0.5;
						}
					}
					nodeLayout = graph.GetNodeLayout(nodes[i]);
					sizes[i << 1] = nodeLayout.Width;
					sizes[(i << 1) + 1] = nodeLayout.Height;
					locations[i << 1] = nodeLayout.X;
					locations[(i << 1) + 1] = nodeLayout.Y;
					// For example, X=10.3, Y=20, W=30, H=40 and halfDistance 2.5 give left 7, top
					// 17, right 43 and bottom 63, so the rectangle is (7,17,36,46).
					left = LangSupport.TruncateToInt(System.Math.Floor(nodeLayout.X - halfDistance));
					top = LangSupport.TruncateToInt(System.Math.Floor(nodeLayout.Y - halfDistance));
					right = LangSupport.TruncateToInt(System.Math.Ceiling(nodeLayout.X + nodeLayout.Width + halfDistance));
					bottom = LangSupport.TruncateToInt(System.Math.Ceiling(nodeLayout.Y + nodeLayout.Height + halfDistance));
					rectangles[i] = new IntRectangle(left, top, right - left, bottom - top);
				}
			}
			// The comparer reads the current rectangles at each comparison, which is why the nodes
			// are sorted again after each mirror or transpose.
			nodeComparator = new ShuffleLayout.NodeComparer(this);
			int[] oldX;
			int[] oldY;
			int[] newX;
			int[] newY;
			object[] nodeObjects;
			// Only top coordinates change in this branch, so nodes move vertically only.
			if(SimpleMode)
			{
				if(originalBarycenterMode)
				{
					oldX = new int[rectangles.Length];
					oldY = new int[rectangles.Length];
					newX = new int[rectangles.Length];
					newY = new int[rectangles.Length];
					// The downward result is saved, the rectangles go back to their start, an
					// upward sweep is done on the mirrored picture, and then the two results are
					// averaged.
					StoreLocations(rectangles, oldX, oldY);
					ArrayUtilities.SortArrayWithComparer(nodes, nodeComparator);
					SweepVertically();
					StoreLocations(rectangles, newX, newY);
					RestoreLocations(oldX, oldY, rectangles);
					MirrorVertically();
					nodeObjects = nodes;
					// Mirroring turns the sorted order upside down, so reversing the array makes
					// the second sweep place nodes from the old bottom upward.
					ReverseArray(nodeObjects);
					SweepVertically();
					MirrorVertically();
					AverageLocations(newX, newY, rectangles);
				}
				else
				{
					ArrayUtilities.SortArrayWithComparer(nodes, nodeComparator);
					SweepVertically();
				}
			}
			else if(originalBarycenterMode)
			{
				int[] startX = new int[rectangles.Length];
				int[] startY = new int[rectangles.Length];
				int[] sweptX = new int[rectangles.Length];
				int[] sweptY = new int[rectangles.Length];
				// Coordinates are doubled here and again before the horizontal pass; the two
				// HalveCoordinates calls at the end return them to the original scale, so the
				// averaging rounds on finer units.
				DoubleCoordinates(rectangles);
				SplitOverlaps();
				StoreLocations(rectangles, startX, startY);
				ArrayUtilities.SortArrayWithComparer(nodes, nodeComparator);
				SweepVertically();
				StoreLocations(rectangles, sweptX, sweptY);
				RestoreLocations(startX, startY, rectangles);
				MirrorVertically();
				nodeObjects = nodes;
				ReverseArray(nodeObjects);
				SweepVertically();
				MirrorVertically();
				AverageLocations(sweptX, sweptY, rectangles);
				// The vertical sweep changes only top coordinates, so restoring left and width
				// gives each node its full box at its new height before the sweep along x.
				RestoreSplitRectangles();
				DoubleCoordinates(rectangles);
				// After transposing, x and y are swapped, so SweepVertically moves nodes along the
				// original x axis.
				Transpose();
				StoreLocations(rectangles, startX, startY);
				ArrayUtilities.SortArrayWithComparer(nodes, nodeComparator);
				SweepVertically();
				StoreLocations(rectangles, sweptX, sweptY);
				RestoreLocations(startX, startY, rectangles);
				MirrorVertically();
				nodeObjects = nodes;
				ReverseArray(nodeObjects);
				SweepVertically();
				MirrorVertically();
				AverageLocations(sweptX, sweptY, rectangles);
				Transpose();
				HalveCoordinates(rectangles);
				HalveCoordinates(rectangles);
			}
			else
			{
				// Default mode: narrow split pairs, sweep down, then restore the widths and sweep
				// along x; each sweep only pushes rectangles further down or right.
				SplitOverlaps();
				ArrayUtilities.SortArrayWithComparer(nodes, nodeComparator);
				SweepVertically();
				bool keepFixed;
				if(barycenterButKeepFixed)
				{
					// With fixed nodes, each direction also gets a sweep on the mirrored picture,
					// so free nodes can be pushed up or left as well.
					keepFixed = fixedNodes != null;
					if(keepFixed)
					{
						MirrorVertically();
						ArrayUtilities.SortArrayWithComparer(nodes, nodeComparator);
						SweepVertically();
						MirrorVertically();
					}
				}
				else
				{
					keepFixed = false;
				}
				RestoreSplitRectangles();
				Transpose();
				ArrayUtilities.SortArrayWithComparer(nodes, nodeComparator);
				SweepVertically();
				if(keepFixed)
				{
					MirrorVertically();
					ArrayUtilities.SortArrayWithComparer(nodes, nodeComparator);
					SweepVertically();
					MirrorVertically();
				}
				Transpose();
				if(keepFixed)
				{
					ArrayUtilities.SortArrayWithComparer(nodes, nodeComparator);
					SweepVertically();
					MirrorVertically();
					ArrayUtilities.SortArrayWithComparer(nodes, nodeComparator);
					SweepVertically();
					MirrorVertically();
				}
			}
			// Sizes are restored from the unpadded values; moved nodes are centred on their
			// rectangles, which keeps the padding even on both sides.
			for(int pos = nodes.Length - 1; pos >= 0; pos--)
			{
				zaldaNia.Algorithms.Node node = nodes[pos];
				int index = node.Index;
				graph.SetSize(node, sizes[index << 1], sizes[(index << 1) + 1]);
				// Fixed nodes get back their exact original location, with no rounding from the
				// integer rectangles.
				if(IsFixed(node))
				{
					graph.SetLocation(node, locations[index << 1], locations[(index << 1) + 1]);
				}
				else
				{
					// For the rectangle (7,17,36,46) the centre is (25,40), while the original
					// centre was (25.3,40); the outward rounding can shift an unmoved node by
					// under one unit.
					graph.SetCenter(node, rectangles[index].left2 + rectangles[index].width2 * 0.5, rectangles[index].top2 + rectangles[index].height2 * 0.5);
				}
			}
			// The shared fields are cleared so they hold nothing between calls.
			nodes = null;
			rectangles = null;
			fixedNodes = null;
		}

		/// <summary>
		/// Swaps mirrored pairs from the middle outward; for length 5 it swaps 1 with 3 and 0 with
		/// 4, while index 2 swaps with itself.
		/// </summary>
		private void ReverseArray(object[] array)
		{
			for(int i = (array.Length - 1) / 2; i >= 0; i--)
			{
				object obj = array[i];
				array[i] = array[array.Length - 1 - i];
				array[array.Length - 1 - i] = obj;
			}
		}

		/// <summary>
		/// Undoes SplitOverlaps by resetting only width and left, the two values the split changes.
		/// </summary>
		private void RestoreSplitRectangles()
		{
			for(int i = nodes.Length - 1; i >= 0; i--)
			{
				rectangles[i].width2 = prevX[i];
				rectangles[i].left2 = prevY[i];
			}
			prevX = null;
			prevY = null;
		}

		/// <summary>
		/// A left shift by one doubles each value, scaling every rectangle about the origin.
		/// </summary>
		private void DoubleCoordinates(IntRectangle[] rects)
		{
			for(int i = rects.Length - 1; i >= 0; i--)
			{
				rects[i].left2 <<= 1;
				rects[i].top2 <<= 1;
				rects[i].width2 <<= 1;
				rects[i].height2 <<= 1;
			}
		}

		/// <summary>
		/// An arithmetic shift rounds toward negative infinity, so -3 becomes -2 and 3 becomes 1.
		/// </summary>
		private void HalveCoordinates(IntRectangle[] rects)
		{
			for(int i = rects.Length - 1; i >= 0; i--)
			{
				rects[i].left2 >>= 1;
				rects[i].top2 >>= 1;
				rects[i].width2 >>= 1;
				rects[i].height2 >>= 1;
			}
		}

		/// <summary>
		/// Narrows overlapping pairs along x so that the vertical sweep treats them as sharing no
		/// columns; the saved values let RestoreSplitRectangles undo this.
		/// </summary>
		private void SplitOverlaps()
		{
			prevX = new int[rectangles.Length];
			prevY = new int[rectangles.Length];
			ArrayUtilities.SortArrayWithComparer(nodes, nodeComparator);
			zaldaNia.Algorithms.YList yList = new zaldaNia.Algorithms.YList();
			for(int i = nodes.Length - 1; i >= 0; i--)
			{
				prevX[i] = rectangles[i].width2;
				prevY[i] = rectangles[i].left2;
				// The wrapper's bounding box is taken at this moment, so later narrowing by the
				// handler does not change what the intersection search sees.
				yList.Add(new ShuffleLayout.RectanglePlaneObject(rectangles[i]));
			}
			IntersectionAlgorithm.Intersect(yList, new ShuffleLayout.OverlapHandler(this));
		}

		/// <summary>
		/// Swaps the x and y values of each rectangle; applying it twice gives back the original
		/// rectangles.
		/// </summary>
		private void Transpose()
		{
			for(int i = rectangles.Length - 1; i >= 0; i--)
			{
				IntRectangle rect = rectangles[i];
				int left = rect.left2;
				int top = rect.top2;
				int width = rect.width2;
				int height = rect.height2;
				rect.left2 = top;
				rect.top2 = left;
				rect.width2 = height;
				rect.height2 = width;
			}
		}

		/// <summary>
		/// Addition binds tighter than the shift, so each value becomes (a + b) &gt;&gt; 1; for
		/// example, 7 and 10 average to 8.
		/// </summary>
		private void AverageLocations(int[] xs, int[] ys, IntRectangle[] rects)
		{
			for(int i = rects.Length - 1; i >= 0; i--)
			{
				rects[i].left2 = rects[i].left2 + xs[i] >> 1;
				rects[i].top2 = rects[i].top2 + ys[i] >> 1;
			}
		}

		private void StoreLocations(IntRectangle[] rects, int[] xs, int[] ys)
		{
			for(int i = rects.Length - 1; i >= 0; i--)
			{
				xs[i] = rects[i].left2;
				ys[i] = rects[i].top2;
			}
		}

		private void RestoreLocations(int[] xs, int[] ys, IntRectangle[] rects)
		{
			for(int i = rects.Length - 1; i >= 0; i--)
			{
				rects[i].left2 = xs[i];
				rects[i].top2 = ys[i];
			}
		}

		/// <summary>
		/// Mirrors about y = 0 by making the old bottom the new top: top 10 and height 5 become top
		/// -15, spanning -15..-10. A second call restores 10.
		/// </summary>
		private void MirrorVertically()
		{
			for(int i = rectangles.Length - 1; i >= 0; i--)
			{
				IntRectangle rect = rectangles[i];
				rect.top2 = -(rect.top2 + rect.height2);
			}
		}

		/// <summary>
		/// Places nodes in array order on a skyline of half-open x spans. Each span's Row is the
		/// lowest bottom reached so far over that span. A free node drops to the deepest Row under
		/// its x range if that lies below its top, and the skyline is then raised to its bottom.
		/// </summary>
		private void SweepVertically()
		{
			int minX = int.MaxValue;
			int minY = int.MaxValue;
			int maxX = int.MinValue;
			int maxY = int.MinValue;
			for(int i = rectangles.Length - 1; i >= 0; i--)
			{
				IntRectangle rect = rectangles[i];
				if(rect.left2 < minX)
				{
					minX = rect.left2;
				}
				if(rect.top2 < minY)
				{
					minY = rect.top2;
				}
				if(rect.left2 + rect.width2 > maxX)
				{
					maxX = rect.left2 + rect.width2;
				}
				if(rect.top2 + rect.height2 > maxY)
				{
					maxY = rect.top2 + rect.height2;
				}
			}
			IntRectangle bounds = new IntRectangle(minX, minY, maxX - minX, maxY - minY);
			zaldaNia.Algorithms.YList skyline = new zaldaNia.Algorithms.YList();
			// The first span covers the whole bounds plus 10 on each side, so every rectangle's x
			// range falls inside the skyline and both end cells are found.
			ShuffleLayout.Span span = new ShuffleLayout.Span(bounds.top2, bounds.left2 - 10, bounds.left2 + bounds.width2 + 10);
			skyline.Add(span);
			for(int j = 0; j < nodes.Length; j++)
			{
				IntRectangle rect = rectangles[nodes[j].Index];
				int top = rect.top2;
				int start = rect.left2;
				int end = rect.left2 + rect.width2;
				zaldaNia.Algorithms.ListCell firstCell = null;
				zaldaNia.Algorithms.ListCell lastCell = null;
				int maxRow = bounds.top2;
				zaldaNia.Algorithms.ListCell cell = skyline.FirstCell;
				// Skips spans lying wholly left of the rectangle; spans are half-open, so a span
				// ending exactly at start does not count.
				while(cell != null && start >= ((ShuffleLayout.Span)cell.Info).End)
				{
					cell = cell.Succ();
				}
				if(cell != null)
				{
					firstCell = cell;
					// Walks the covered spans, taking the deepest Row, up to the first span whose
					// end reaches the rectangle's right edge.
					while(cell != null)
					{
						span = (ShuffleLayout.Span)cell.Info;
						maxRow = Math.Max(maxRow, span.Row);
						if(end <= span.End)
						{
							lastCell = cell;
							break;
						}
						cell = cell.Succ();
					}
				}
				// A fixed node that meets the skyline is not moved; instead the skyline is lowered
				// to its bottom only where it is still above that bottom.
				if(IsFixed(nodes[j]) && maxRow > top)
				{
					int bottom = top + rect.height2;
					ShuffleLayout.Span newSpan = new ShuffleLayout.Span(bottom, start, end);
					ShuffleLayout.Span firstSpan = (ShuffleLayout.Span)firstCell.Info;
					ShuffleLayout.Span lastSpan = (ShuffleLayout.Span)lastCell.Info;
					if(firstCell == lastCell)
					{
						// The skyline changes only when the fixed node's bottom lies below the
						// span.
						if(firstSpan.Row < newSpan.Row)
						{
							if(firstSpan.Start == start && firstSpan.End == end)
							{
								firstCell.Info = newSpan;
							}
							else
							{
								lastSpan = new ShuffleLayout.Span(firstSpan.Row, end, firstSpan.End);
								firstSpan.End = start;
								lastCell = skyline.InsertAfter(lastSpan, firstCell);
								skyline.InsertAfter(newSpan, firstCell);
								if(firstSpan.End == firstSpan.Start)
								{
									skyline.RemoveCell(firstCell);
								}
								if(lastSpan.End == lastSpan.Start)
								{
									skyline.RemoveCell(lastCell);
								}
							}
						}
					}
					else
					{
						// Spans deeper than bottom keep their row. Interior spans raised to bottom
						// merge into a left neighbour already at bottom, so no two adjacent spans
						// share a row there.
						ShuffleLayout.Span previous = firstSpan;
						zaldaNia.Algorithms.ListCell next = firstCell.Succ();
						if(firstSpan.Row < newSpan.Row)
						{
							skyline.InsertAfter(previous = new ShuffleLayout.Span(bottom, start, firstSpan.End), firstCell);
							firstSpan.End = start;
						}
						if(lastSpan.Row < newSpan.Row)
						{
							skyline.InsertBefore(new ShuffleLayout.Span(bottom, lastSpan.Start, end), lastCell);
							lastSpan.Start = end;
						}
						for(cell = next; cell != lastCell; cell = cell.Succ())
						{
							ShuffleLayout.Span current = (ShuffleLayout.Span)cell.Info;
							if(current.Row > bottom)
							{
								previous = current;
							}
							else
							{
								current.Row = bottom;
								if(previous.Row == bottom)
								{
									skyline.RemoveCell(cell);
									previous.End = current.End;
								}
								else
								{
									previous = current;
								}
							}
						}
						if(firstSpan.End == firstSpan.Start)
						{
							skyline.RemoveCell(firstCell);
						}
						if(lastSpan.End == lastSpan.Start)
						{
							skyline.RemoveCell(lastCell);
						}
					}
				}
				else
				{
					// A free node only moves down: its new top is its own top or the deepest
					// covered Row, whichever is larger.
					int newTop = Math.Max(top, maxRow);
					int bottom = newTop + rect.height2;
					rect.top2 = newTop;
					ShuffleLayout.Span newSpan = new ShuffleLayout.Span(bottom, start, end);
					ShuffleLayout.Span firstSpan = (ShuffleLayout.Span)firstCell.Info;
					ShuffleLayout.Span lastSpan = (ShuffleLayout.Span)lastCell.Info;
					if(firstCell == lastCell)
					{
						if(firstSpan.Start == start && firstSpan.End == end)
						{
							firstCell.Info = newSpan;
						}
						else
						{
							// Splits one span into left rest, new span and right rest. With span
							// row 0 over [-10,110) and the node at x 20..50 with bottom 20, the
							// result is row 0 [-10,20), row 20 [20,50), and row 0 [50,110).
							lastSpan = new ShuffleLayout.Span(firstSpan.Row, end, firstSpan.End);
							firstSpan.End = start;
							lastCell = skyline.InsertAfter(lastSpan, firstCell);
							skyline.InsertAfter(newSpan, firstCell);
							if(firstSpan.End == firstSpan.Start)
							{
								skyline.RemoveCell(firstCell);
							}
							if(lastSpan.End == lastSpan.Start)
							{
								skyline.RemoveCell(lastCell);
							}
						}
					}
					else
					{
						// Trims the end spans to the rectangle's edges, drops the spans between
						// them, and puts one span at the node's bottom in their place; any end
						// span left with no length is removed.
						firstSpan.End = start;
						lastSpan.Start = end;
						for(cell = firstCell.Succ(); cell != lastCell; cell = cell.Succ())
						{
							skyline.RemoveCell(cell);
						}
						skyline.InsertAfter(newSpan, firstCell);
						if(firstSpan.End == firstSpan.Start)
						{
							skyline.RemoveCell(firstCell);
						}
						if(lastSpan.End == lastSpan.Start)
						{
							skyline.RemoveCell(lastCell);
						}
					}
				}
			}
		}

		/// <summary>
		/// Without a FixedNodeDpKey provider no node counts as fixed.
		/// </summary>
		internal bool IsFixed(zaldaNia.Algorithms.Node node)
		{
			return fixedNodes != null && fixedNodes.GetBool(node);
		}

		/// <summary>
		/// Gets or sets whether to keep the barycenter of the resulting layout the same
		/// as in the original layout.
		/// </summary>
		/// <value> If barycenter mode is enabled all nodes are allowed to be moved but avoid overlaps
		/// by trying to keep the barycenter for each node.</value>
		public virtual bool BarycenterMode
		{
			set
			{
					originalBarycenterMode = value;
			}
			get
			{
				return originalBarycenterMode;
			}
		}

		/// <summary>
		/// True only if both rectangles have positive width and height and inner lies within outer;
		/// edges may coincide.
		/// </summary>
		internal static bool IsContainedIn(IntRectangle outer, IntRectangle inner)
		{
			return outer.width2 > 0 && outer.height2 > 0 && inner.width2 > 0 && inner.height2 > 0 && inner.left2 >= outer.left2 && inner.left2 + inner.width2 <= outer.left2 + outer.width2 && inner.top2 >= outer.top2 && inner.top2 + inner.height2 <= outer.top2 + outer.height2;
		}

		/// <summary>
		/// Sorts nodes by the vertical centre of their current rectangles. A fixed node and a free
		/// node whose x ranges touch are ordered so that the fixed node comes first when the free
		/// node reaches down to or past its top.
		/// </summary>
		internal sealed class NodeComparer : IComparer<object>, zaldaNia.Algorithms.Util.Comparers.IOrderedComparer
		{
			private readonly ShuffleLayout owner;
			public int Compare(object edge1, object edge2)
			{
				zaldaNia.Algorithms.Node node = (zaldaNia.Algorithms.Node)edge1;
				IntRectangle rect = owner.rectangles[node.Index];
				zaldaNia.Algorithms.Node node2 = (zaldaNia.Algorithms.Node)edge2;
				IntRectangle rect2 = owner.rectangles[node2.Index];
				bool isFixed = owner.IsFixed(node);
				bool isFixed2 = owner.IsFixed(node2);
				if(isFixed != isFixed2 && rect.left2 <= rect2.left2 + rect2.width2 && rect.left2 + rect.width2 >= rect2.left2)
				{
					if(isFixed)
					{
						if(rect2.top2 + rect2.height2 >= rect.top2)
						{
							return -1;
						}
						return 1;
					}
					else
					{
						if(rect.top2 + rect.height2 >= rect2.top2)
						{
							return 1;
						}
						return -1;
					}
				}
				else
				{
					// Centres are compared as top + height/2 in doubles, so odd heights are not
					// rounded.
					int result = zaldaNia.Algorithms.Util.Comparers.Compare((double)rect.top2 + rect.height2 * 0.5, (double)rect2.top2 + rect2.height2 * 0.5);
					if(result != 0)
					{
						return result;
					}
					// Equal centres fall back to the higher Index first, which makes the order
					// total.
					return zaldaNia.Algorithms.Util.Comparers.CompareInts(((zaldaNia.Algorithms.Node)edge2).Index, ((zaldaNia.Algorithms.Node)edge1).Index);
				}
			}
			internal NodeComparer(ShuffleLayout owner)
			{
				this.owner = owner;
			}
		}

		/// <summary>
		/// Called for each pair of wrapped rectangles the intersection search reports; it narrows
		/// both rectangles along x when the pair is judged better separated side by side.
		/// </summary>
		private sealed class OverlapHandler : IntersectionAlgorithm.IIntersectionHandler
		{
			private readonly ShuffleLayout owner;
			public OverlapHandler(ShuffleLayout owner)
			{
				this.owner = owner;
			}
			public void CheckIntersection(object first, object second)
			{
				IntRectangle rect = ((ShuffleLayout.RectanglePlaneObject)first).Box;
				IntRectangle rect2 = ((ShuffleLayout.RectanglePlaneObject)second).Box;
				IntRectangle intersection = rect.IntersectWith(rect2);
				// Pairs that only touch give an empty intersection and are left alone.
				if(intersection.width2 != 0 && intersection.height2 != 0)
				{
					bool splitHorizontally;
					if(owner.overlapCriterion == (sbyte) HorizontalOverlapCriterion.IntersectionBox)
					{
						// A narrow, tall intersection means less movement is needed to separate
						// the pair along x.
						splitHorizontally = intersection.width2 < intersection.height2;
					}
					else if(owner.overlapCriterion == (sbyte) HorizontalOverlapCriterion.NodeCenter)
					{
						// Each side compares the difference of the two centres along that axis;
						// the pair splits along x when the centres lie further apart horizontally
						// than vertically.
						splitHorizontally = Math.Abs(rect.left2 - rect2.left2 + (rect.width2 - rect2.width2) / 2) > Math.Abs(rect.top2 - rect2.top2 + (rect.height2 - rect2.height2) / 2);
					}
					else if(ShuffleLayout.IsContainedIn(rect, rect2))
					{
						// When one rectangle contains the other, each min is the shorter distance
						// that moves the inner one out of the outer one along that axis, and the
						// axis with the shorter distance is chosen.
						int verticalOverlap = Math.Min(rect2.top2 + rect2.height2 - rect.top2, rect.top2 + rect.height2 - rect2.top2);
						splitHorizontally = Math.Min(rect2.left2 + rect2.width2 - rect.left2, rect.left2 + rect.width2 - rect2.left2) < verticalOverlap;
					}
					else if(ShuffleLayout.IsContainedIn(rect2, rect))
					{
						int verticalOverlap2 = Math.Min(rect.top2 + rect.height2 - rect2.top2, rect2.top2 + rect2.height2 - rect.top2);
						splitHorizontally = Math.Min(rect.left2 + rect.width2 - rect2.left2, rect2.left2 + rect2.width2 - rect.left2) < verticalOverlap2;
					}
					else
					{
						splitHorizontally = intersection.width2 < intersection.height2;
					}
					if(splitHorizontally)
					{
						if(rect2.left2 >= rect.left2 && rect2.left2 < rect.left2 + rect.width2)
						{
							// The overlap is shared, rounded up: rect 0..10 and rect2 from 6 give
							// shift (1+4)/2 = 2, ending rect at 8 and starting rect2 at 8. A shift
							// that would use up either width leaves both unchanged.
							int shift = (1 + rect.left2 + rect.width2 - rect2.left2) / 2;
							if(shift < rect.width2 && shift < rect2.width2)
							{
								rect.width2 -= shift;
								rect2.left2 += shift;
								rect2.width2 -= shift;
								return;
							}
						}
						else if(rect.left2 >= rect2.left2 && rect.left2 < rect2.left2 + rect2.width2)
						{
							int shift2 = (1 + rect2.left2 + rect2.width2 - rect.left2) / 2;
							if(shift2 < rect.width2 && shift2 < rect2.width2)
							{
								rect2.width2 -= shift2;
								rect.left2 += shift2;
								rect.width2 -= shift2;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A piece of the sweep skyline covering x in [Start, End), with Row as the lowest bottom
		/// placed over it so far.
		/// </summary>
		internal class Span
		{
			internal int Row;
			internal int Start;
			internal int End;
			internal Span(int row, int start, int end)
			{
				Row = row;
				Start = start;
				End = end;
			}
			public override string ToString()
			{
				return "y=" + Row + " x1=" + Start + " x2=" + End;
			}
		}

		/// <summary>
		/// Wraps a rectangle for IntersectionAlgorithm, giving its bounds as a YRectangle in
		/// doubles.
		/// </summary>
		internal class RectanglePlaneObject : IPlaneObject
		{
			public IntRectangle Box;
			private YRectangle boundingBox;
			internal RectanglePlaneObject(IntRectangle box)
			{
				Box = box;
				boundingBox = new YRectangle((double)box.left2, (double)box.top2, (double)box.width2, (double)box.height2);
			}
			public virtual YRectangle BoundingBox
			{
				get
				{
					return boundingBox;
				}
			}
		}
	}
}
