using System;
using System.Collections;
using y.geom;
using y.layout;
using y.util;
using y.layout.partial;
namespace y.layout.organic
{
	/// <summary> This layouter tries to make the bounding boxes of the nodes of a graph disjoint by moving nodes
	/// slightly against each other.
	/// 
	/// Nodes are swept from top to bottom against a skyline of the already placed nodes,
	/// and, unless the simple mode is set, also from left to right.
	/// </summary>
	public class ShuffleLayouter : BaseLayouter
	{
		public static readonly System.Object MINIMAL_DISTANCE_DPKEY = "y.layout.organic.ShuffleLayouter.MINIMAL_DISTANCE_DPKEY";
		public static readonly System.Object FIXED_NODE_DPKEY = "y.layout.organic.ShuffleLayouter.FIXED_NODE_DPKEY";
		
		/// <returns> the minimal distance of nodes.
		/// </returns>
		/// <summary> Sets the minimal distance of nodes (bounding boxes) in the result layout.
		/// A positive value from the data provider registered with MINIMAL_DISTANCE_DPKEY
		/// takes precedence for the single node.
		/// </summary>
		virtual public double MinimalDistance
		{
			set
			{
				// Zero is allowed and disables the global gap.
				if (value < 0)
					throw new System.ArgumentException("Minimal distance must be non-negative");
				
				this.minimalDistance = value;
			}
			
			get
			{
				return minimalDistance;
			}
		}
		/// <returns> whether only vertical sweeps are done.
		/// </returns>
		/// <summary> Sets whether only vertical sweeps are done, without reducing the overlaps
		/// of the bounding boxes beforehand.
		/// </summary>
		virtual public bool SimpleMode
		{
			get
			{
				return simpleMode;
			}
			
			set
			{
				this.simpleMode = value;
			}
		}
		/// <returns> the strategy used to decide whether two overlapping boxes are separated horizontally.
		/// </returns>
		/// <summary> Sets the strategy used to decide whether two overlapping boxes are separated horizontally.</summary>
		virtual public ShuffleStrategy OverlapStrategy
		{
			set
			{
				this.overlapStrategy = (sbyte) value;
			}
			
			get
			{
				return (ShuffleStrategy) overlapStrategy;
			}
		}
		/// <returns> whether each sweep is done in both directions and the results are averaged.
		/// </returns>
		/// <summary> Sets whether each sweep is done in both directions and the results are averaged.</summary>
		virtual public bool Balanced
		{
			get
			{
				return balanced;
			}
			
			set
			{
				this.balanced = value;
			}
		}
		
		private const bool MINIMIZE_INCREASE_OF_COVERED_AREA = false;
		
		private Layouter coreLayouter;
		private double minimalDistance = 5;
		private bool simpleMode = false;
		private sbyte overlapStrategy = (sbyte) ShuffleStrategy.Containment;
		private Rectangle[] bounds;
		
		/* widths and x-coordinates before the overlaps were reduced */
		private int[] orgWidths;
		private int[] orgX;
		private Node[] nodeArray;
		private IComparer comparer;
		private bool balanced = false;
		private DataProvider fixedNodes;
		private bool considerFixedNodes = true;

		public ShuffleLayouter()
		{
		}

		public virtual void  doLayout(LayoutGraph graph)
		{
			if (coreLayouter != null)
			{
				coreLayouter.doLayout(graph);
			}
			// An empty graph skips the separation step.
			if (graph.NodeCount > 0)
			{
				separateNodes(graph);
			}
		}
		
		public  virtual bool canLayout(LayoutGraph graph)
		{
			return (coreLayouter != null)?coreLayouter.canLayout(graph):graph != null;
		}
		
		/// <returns> the core layouter
		/// </returns>
		/// <summary> Sets the layouter that is invoked before the nodes are separated.</summary>
		virtual public Layouter CoreLayouter
		{
			set
			{
				this.coreLayouter = value;
			}
			
			get
			{
				return this.coreLayouter;
			}
		}
		
		private void  separateNodes(LayoutGraph graph)
		{
			nodeArray = graph.getNodeArray();
			bounds = new Rectangle[graph.NodeCount];
			double[] sizes = new double[graph.NodeCount * 2];
			double[] locations = new double[graph.NodeCount * 2];
			
			fixedNodes = graph.getDataProvider(FIXED_NODE_DPKEY);
			DataProvider minDistance = graph.getDataProvider(MINIMAL_DISTANCE_DPKEY);
			
			double mind = MinimalDistance;
			// With no gap required anywhere, the boxes are only rounded outward.
			if (mind == 0 && minDistance == null)
			{
				/* get bounds for all nodes - correct rounding issues by rounding up width and height */
				for (int i = nodeArray.Length - 1; i >= 0; i--)
				{
					YRectangle rect = graph.getBoundingBox(nodeArray[i]);
					// sizes and locations hold two entries per node, at 2*index and 2*index+1.
					// They are read back through v.Index because nodeArray gets reordered.
					sizes[i << 1] = rect.Width;
					sizes[(i << 1) + 1] = rect.Height;
					locations[i << 1] = rect.X;
					locations[(i << 1) + 1] = rect.Y;
					
					// Rounding outward makes the integer box always cover the real box.
					int xMin = YMath.toInt(Math.Floor(rect.X));
					int yMin = YMath.toInt(Math.Floor(rect.Y));
					int xMax = YMath.toInt(Math.Ceiling(rect.X + rect.Width));
					int yMax = YMath.toInt(Math.Ceiling(rect.Y + rect.Height));
					
					bounds[i] = new Rectangle(xMin, yMin, (xMax - xMin), (yMax - yMin));
				}
			}
			else
			{
				/* enlarge the bounds by half of the minimal distance on each side */
				for (int i = nodeArray.Length - 1; i >= 0; i--)
				{
					// Half the distance is added on every side, so two boxes kept apart end up at
					// least the full distance from each other.
					double halfMinDist = mind * 0.5;
					if (minDistance != null)
					{
						double nodeDistance = minDistance.getDouble(nodeArray[i]);
						// A zero or negative per-node value falls back to the global minimal
						// distance.
						if (nodeDistance > 0)
						{
							halfMinDist = nodeDistance * 0.5;
						}
					}
					
					YRectangle rect = graph.getBoundingBox(nodeArray[i]);
					sizes[i << 1] = rect.Width;
					sizes[(i << 1) + 1] = rect.Height;
					locations[i << 1] = rect.X;
					locations[(i << 1) + 1] = rect.Y;
					
					int xMin = YMath.toInt(Math.Floor(rect.X - halfMinDist));
					int yMin = YMath.toInt(Math.Floor(rect.Y - halfMinDist));
					int xMax = YMath.toInt(Math.Ceiling(rect.X + rect.Width + halfMinDist));
					int yMax = YMath.toInt(Math.Ceiling(rect.Y + rect.Height + halfMinDist));
					
					bounds[i] = new Rectangle(xMin, yMin, (xMax - xMin), (yMax - yMin));
				}
			}
			
			comparer = new NodeComparator(this);
			
			if (SimpleMode)
			{
				if (!balanced)
				{
					QuickSort.sort(nodeArray, comparer);
					sweep();
				}
				else
				{
					int[] startX = new int[bounds.Length];
					int[] startY = new int[bounds.Length];
					int[] downX = new int[bounds.Length];
					int[] downY = new int[bounds.Length];
					saveLocations(bounds, startX, startY);
					QuickSort.sort(nodeArray, comparer);
					sweep();
					saveLocations(bounds, downX, downY);
					restoreLocations(startX, startY, bounds);
					// After mirroring, the reversed node array is swept downwards again, which in
					// original coordinates is a bottom-to-top sweep. The reversal is done on the
					// sorted order without sorting again.
					mirrorVertically();
					swapXArray(nodeArray);
					sweep();
					mirrorVertically();
					averageLocations(downX, downY, bounds);
				}
			}
			else if (balanced)
			{
				int[] startX = new int[bounds.Length];
				int[] startY = new int[bounds.Length];
				int[] downX = new int[bounds.Length];
				int[] downY = new int[bounds.Length];
				
				/* vertical pass */
				scaleUp(bounds);
				reduceOverlaps();
				saveLocations(bounds, startX, startY);
				QuickSort.sort(nodeArray, comparer);
				sweep();
				saveLocations(bounds, downX, downY);
				restoreLocations(startX, startY, bounds);
				mirrorVertically();
				swapXArray(nodeArray);
				sweep();
				mirrorVertically();
				averageLocations(downX, downY, bounds);
				// The widths shrunk by reduceOverlaps only serve the vertical sweep. Width and x
				// go back to the stored values before the axes are transposed, while y keeps its
				// swept value.
				restoreWidths();
				
				/* horizontal pass */
				scaleUp(bounds);
				transpose();
				saveLocations(bounds, startX, startY);
				QuickSort.sort(nodeArray, comparer);
				sweep();
				saveLocations(bounds, downX, downY);
				restoreLocations(startX, startY, bounds);
				mirrorVertically();
				swapXArray(nodeArray);
				sweep();
				mirrorVertically();
				averageLocations(downX, downY, bounds);
				transpose();
				
				// scaleUp ran twice (before the vertical and the horizontal pass), so two halvings
				// are needed to return to the original scale. Doubling first keeps the halving in
				// averageLocations from losing a unit at every pass.
				scaleDown(bounds);
				scaleDown(bounds);
			}
			else
			{
				reduceOverlaps();
				QuickSort.sort(nodeArray, comparer);
				sweep();
				
				// Fixed nodes only raise the skyline and never move, so a downward sweep alone can
				// leave free nodes overlapping fixed ones above them. An extra mirrored sweep
				// pushes those nodes the other way.
				bool handleFixedNodes = considerFixedNodes ? fixedNodes != null : false;
				if (handleFixedNodes)
				{
					mirrorVertically();
					QuickSort.sort(nodeArray, comparer);
					sweep();
					mirrorVertically();
				}
				
				restoreWidths();
				transpose();
				QuickSort.sort(nodeArray, comparer);
				sweep();
				if (handleFixedNodes)
				{
					mirrorVertically();
					QuickSort.sort(nodeArray, comparer);
					sweep();
					mirrorVertically();
				}
				transpose();
				
				// A final down-and-up vertical sweep repairs overlaps with fixed nodes that the
				// horizontal pass may have created.
				if (handleFixedNodes)
				{
					QuickSort.sort(nodeArray, comparer);
					sweep();
					mirrorVertically();
					QuickSort.sort(nodeArray, comparer);
					sweep();
					mirrorVertically();
				}
			}
			
			/* write the result back, fixed nodes keep their location */
			for (int i = nodeArray.Length - 1; i >= 0; i--)
			{
				Node v = nodeArray[i];
				int index = v.Index;
				// The original sizes are written back, since the bounds were enlarged by the gaps
				// and rounded.
				graph.setSize(v, sizes[index << 1], sizes[(index << 1) + 1]);
				if (isFixed(v))
				{
					graph.setLocation(v, locations[index << 1], locations[(index << 1) + 1]);
				}
				else
				{
					// Free nodes are centered in their final box, which undoes the symmetric
					// enlargement.
					graph.setCenter(v, bounds[index].x + bounds[index].width * 0.5, bounds[index].y + bounds[index].height * 0.5);
				}
			}
			
			// References are dropped so that the graph's arrays are not kept after the run.
			nodeArray = null;
			bounds = null;
			fixedNodes = null;
		}
		
		private void  swapXArray(Object[] array)
		{
			// Reverses the array in place. Example: with length 5, i runs from 2, and the middle
			// element is swapped with itself.
			for (int i = (array.Length - 1) / 2; i >= 0; i--)
			{
				Object tmp = array[i];
				array[i] = array[array.Length - 1 - i];
				array[array.Length - 1 - i] = tmp;
			}
		}
		
		/// <summary> Revert widths and x-coordinates to the values stored by reduceOverlaps</summary>
		private void  restoreWidths()
		{
			for (int i = nodeArray.Length - 1; i >= 0; i--)
			{
				bounds[i].width = orgWidths[i];
				bounds[i].x = orgX[i];
			}
			orgWidths = null;
			orgX = null;
		}
		
		private void  scaleUp(Rectangle[] rects)
		{
			for (int i = rects.Length - 1; i >= 0; i--)
			{
				rects[i].x <<= 1;
				rects[i].y <<= 1;
				rects[i].width <<= 1;
				rects[i].height <<= 1;
			}
		}
		
		private void  scaleDown(Rectangle[] rects)
		{
			for (int i = rects.Length - 1; i >= 0; i--)
			{
				rects[i].x >>= 1;
				rects[i].y >>= 1;
				rects[i].width >>= 1;
				rects[i].height >>= 1;
			}
		}
		
		/// <summary> Store widths and x-coordinates and shrink the widths of overlapping boxes
		/// that are to be separated horizontally.
		/// </summary>
		private void  reduceOverlaps()
		{
			orgWidths = new int[bounds.Length];
			orgX = new int[bounds.Length];
			// Sorting before the intersection search fixes the order in which pairs are reported
			// to the handler.
			QuickSort.sort(nodeArray, comparer);
			
			YList list = new YList();
			for (int i = nodeArray.Length - 1; i >= 0; i--)
			{
				// orgWidths and orgX are indexed like bounds and hold the values from before any
				// shrinking, for use by restoreWidths.
				orgWidths[i] = bounds[i].width;
				orgX[i] = bounds[i].x;
				list.add(new RectangleItem(bounds[i]));
			}
			
			RectangleIntersection.findIntersections(list, new OverlapHandler(this));
		}
		
		/// <summary> Swap x and y coordinates as well as width and height of all bounds</summary>
		private void  transpose()
		{
			for (int i = bounds.Length - 1; i >= 0; i--)
			{
				Rectangle rect = bounds[i];
				int x = rect.x;
				int y = rect.y;
				int width = rect.width;
				int height = rect.height;
				rect.x = y;
				rect.y = x;
				rect.width = height;
				rect.height = width;
			}
		}
		
		private void  averageLocations(int[] xs, int[] ys, Rectangle[] rects)
		{
			for (int i = rects.Length - 1; i >= 0; i--)
			{
				// The shift binds weaker than the addition, so this is (a + b) >> 1, the floored
				// mean of the two runs. Example: 10 and 15 give 12.
				rects[i].x = rects[i].x + xs[i] >> 1;
				rects[i].y = rects[i].y + ys[i] >> 1;
			}
		}
		
		private void  saveLocations(Rectangle[] rects, int[] xs, int[] ys)
		{
			for (int i = rects.Length - 1; i >= 0; i--)
			{
				xs[i] = rects[i].x;
				ys[i] = rects[i].y;
			}
		}
		
		private void  restoreLocations(int[] xs, int[] ys, Rectangle[] rects)
		{
			for (int i = rects.Length - 1; i >= 0; i--)
			{
				rects[i].x = xs[i];
				rects[i].y = ys[i];
			}
		}
		
		private void  mirrorVertically()
		{
			for (int i = bounds.Length - 1; i >= 0; i--)
			{
				Rectangle rect = bounds[i];
				// Maps y to -(y + height), so top and bottom swap and the order along y is
				// reversed. Example: y=10, height=4 gives y=-14. Applying it twice restores the
				// box, which is why every mirror here is paired.
				rect.y = -(rect.y + rect.height);
			}
		}
		
		/// <summary> Moves the nodes in the order of nodeArray downwards until they lie on the
		/// skyline of the nodes placed before. Fixed nodes stay and raise the skyline.
		/// </summary>
		private void  sweep()
		{
			int minX, minY;
			minX = minY = int.MaxValue;
			int maxX, maxY;
			maxX = maxY = int.MinValue;
			for (int i = bounds.Length - 1; i >= 0; i--)
			{
				Rectangle rect = bounds[i];
				if (rect.x < minX)
				{
					minX = rect.x;
				}
				if (rect.y < minY)
				{
					minY = rect.y;
				}
				if (rect.x + rect.width > maxX)
				{
					maxX = rect.x + rect.width;
				}
				if (rect.y + rect.height > maxY)
				{
					maxY = rect.y + rect.height;
				}
			}
			
			Rectangle box = new Rectangle(minX, minY, maxX - minX, maxY - minY);
			YList skyline = new YList();
			// The first segment reaches 10 beyond the bounding box on both sides, so every node's
			// x range falls inside the skyline. Its bottom is the topmost y, so no node is ever
			// moved above the current topmost box.
			skyline.add(new LeftRightCluster(box.y, box.x - 10, box.x + box.width + 10));
			
			for (int i = 0; i < nodeArray.Length; i++)
			{
				Rectangle rect = bounds[nodeArray[i].Index];
				int top = rect.y;
				int left = rect.x;
				int right = rect.x + rect.width;
				ListCell first = null;
				ListCell last = null;
				// The starting level is box.y, so a node never rises above its own top (see
				// newTop), it only moves down.
				int level = box.y;
				
				/* find the skyline segments below the node */
				ListCell cell = skyline.FirstCell;
				// Skips the segments that end at or left of the node's left edge. A segment that
				// ends exactly at left does not lie below the node.
				while (cell != null && left >= ((LeftRightCluster) cell.Info).right)
				{
					cell = cell.succ();
				}
				if (cell != null)
				{
					first = cell;
					level = Math.Max(level, ((LeftRightCluster) cell.Info).bottom);
				}
				while (cell != null)
				{
					LeftRightCluster segment = (LeftRightCluster) cell.Info;
					level = Math.Max(level, segment.bottom);
					if (right > segment.right)
					{
						cell = cell.succ();
					}
					else
					{
						last = cell;
						break;
					}
				}
				
				// A fixed node that the skyline does not reach takes the normal branch, where
				// newTop equals top, so it keeps its place there as well.
				if (isFixed(nodeArray[i]) && level > top)
				{
					/* the node stays, the skyline is raised to its bottom where it is lower */
					int bottom = top + rect.height;
					LeftRightCluster covered = new LeftRightCluster(bottom, left, right);
					LeftRightCluster firstSegment = (LeftRightCluster) first.Info;
					LeftRightCluster lastSegment = (LeftRightCluster) last.Info;
					if (first != last)
					{
						LeftRightCluster previous = firstSegment;
						ListCell next = first.succ();
						if (firstSegment.bottom < bottom)
						{
							skyline.insertAfter(previous = new LeftRightCluster(bottom, left, firstSegment.right), first);
							firstSegment.right = left;
						}
						if (lastSegment.bottom < bottom)
						{
							skyline.insertBefore(new LeftRightCluster(bottom, lastSegment.left, right), last);
							lastSegment.left = right;
						}
						for (cell = next; cell != last; cell = cell.succ())
						{
							LeftRightCluster segment = (LeftRightCluster) cell.Info;
							if (segment.bottom <= bottom)
							{
								segment.bottom = bottom;
								// Neighbouring segments raised to the same bottom are merged, so
								// that no two adjacent segments share a bottom.
								if (previous.bottom == bottom)
								{
									skyline.removeCell(cell);
									previous.right = segment.right;
								}
								else
								{
									previous = segment;
								}
							}
							else
							{
								previous = segment;
							}
						}
						// Splitting can leave zero-width remnants at the ends; these are removed
						// so every segment keeps left < right.
						if (firstSegment.right == firstSegment.left)
						{
							skyline.removeCell(first);
						}
						if (lastSegment.right == lastSegment.left)
						{
							skyline.removeCell(last);
						}
					}
					else if (firstSegment.bottom < bottom)
					{
						if (firstSegment.left == left && firstSegment.right == right)
						{
							first.Info = covered;
						}
						else
						{
							LeftRightCluster rest = new LeftRightCluster(firstSegment.bottom, right, firstSegment.right);
							firstSegment.right = left;
							last = skyline.insertAfter(rest, first);
							skyline.insertAfter(covered, first);
							if (firstSegment.right == firstSegment.left)
							{
								skyline.removeCell(first);
							}
							if (rest.right == rest.left)
							{
								skyline.removeCell(last);
							}
						}
					}
				}
				else
				{
					/* move the node onto the skyline and replace the covered segments */
					int newTop = Math.Max(top, level);
					int bottom = newTop + rect.height;
					rect.y = newTop;
					LeftRightCluster covered = new LeftRightCluster(bottom, left, right);
					LeftRightCluster firstSegment = (LeftRightCluster) first.Info;
					LeftRightCluster lastSegment = (LeftRightCluster) last.Info;
					if (first != last)
					{
						firstSegment.right = left;
						lastSegment.left = right;
						for (cell = first.succ(); cell != last; cell = cell.succ())
						{
							skyline.removeCell(cell);
						}
						// The covered span replaces all segments between first and last, and its
						// bottom becomes the node's new bottom.
						skyline.insertAfter(covered, first);
						if (firstSegment.right == firstSegment.left)
						{
							skyline.removeCell(first);
						}
						if (lastSegment.right == lastSegment.left)
						{
							skyline.removeCell(last);
						}
					}
					else if (firstSegment.left == left && firstSegment.right == right)
					{
						first.Info = covered;
					}
					else
					{
						// The node lies inside a single segment, so that segment is split into
						// left remainder, covered part and right remainder.
						LeftRightCluster rest = new LeftRightCluster(firstSegment.bottom, right, firstSegment.right);
						firstSegment.right = left;
						last = skyline.insertAfter(rest, first);
						skyline.insertAfter(covered, first);
						if (firstSegment.right == firstSegment.left)
						{
							skyline.removeCell(first);
						}
						if (rest.right == rest.left)
						{
							skyline.removeCell(last);
						}
					}
				}
			}
		}
		
		internal  virtual bool isFixed(Node n)
		{
			return fixedNodes != null && fixedNodes.getBool(n);
		}
		
		internal sealed  class NodeComparator:IComparer, QuickSort.IndirectComparerTag
		{
			private readonly ShuffleLayouter enclosingInstance;
			
			internal NodeComparator(ShuffleLayouter enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public int Compare(System.Object o1, System.Object o2)
			{
				Node v1 = (Node) o1;
				Rectangle int1 = enclosingInstance.bounds[v1.Index];
				Node v2 = (Node) o2;
				Rectangle int2 = enclosingInstance.bounds[v2.Index];
				
				bool f1 = enclosingInstance.isFixed(v1);
				bool f2 = enclosingInstance.isFixed(v2);
				
				// The x ranges overlap or touch, and exactly one node is fixed. In that case the
				// order is decided by vertical position instead of by centers.
				if (f1 != f2 && int1.x <= int2.x + int2.width && int1.x + int1.width >= int2.x)
				{
					/* the fixed node comes first unless the other one lies completely above it */
					if (f1)
					{
						return (int2.y + int2.height < int1.y) ? 1 : - 1;
					}
					else
					{
						return (int1.y + int1.height < int2.y) ? - 1 : 1;
					}
				}
				
				// The main order is by center y, top first.
				int retValue = QuickSort.compare(int1.y + int1.height * 0.5, int2.y + int2.height * 0.5);
				
				if (retValue == 0)
				{
					/* make the comparator respect the id's */
					return QuickSort.compare(((Node) o2).Index, ((Node) o1).Index);
				}
				else
				{
					return retValue;
				}
			}
		}
		
		/// <summary> Shrinks the widths of two overlapping boxes if the strategy decides to separate them horizontally.</summary>
		private sealed class OverlapHandler : RectangleIntersection.IntersectionHandler
		{
			private readonly ShuffleLayouter enclosingInstance;
			
			public OverlapHandler(ShuffleLayouter enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public void checkIntersection(object o1, object o2)
			{
				Rectangle r1 = ((RectangleItem) o1).area;
				Rectangle r2 = ((RectangleItem) o2).area;
				Rectangle intersection = r1.intersection(r2);
				// Boxes that only touch along an edge are ignored.
				if (intersection.width == 0 || intersection.height == 0)
				{
					return;
				}
				
				bool horizontal;
				ShuffleStrategy strategy = (ShuffleStrategy) enclosingInstance.overlapStrategy;
				if (strategy == ShuffleStrategy.IntersectionSize)
				{
					horizontal = intersection.width < intersection.height;
				}
				else if (strategy == ShuffleStrategy.CenterOffset)
				{
					// Compares twice the center offsets in x and y, using integer halves of the
					// size differences.
					horizontal = Math.Abs(r1.x - r2.x + (r1.width - r2.width) / 2) > Math.Abs(r1.y - r2.y + (r1.height - r2.height) / 2);
				}
				else if (contains(r1, r2))
				{
					// The smaller distance in each axis a contained box would need to travel to
					// get out. Separation is horizontal when that is cheaper in x.
					int dy = Math.Min(r2.y + r2.height - r1.y, r1.y + r1.height - r2.y);
					int dx = Math.Min(r2.x + r2.width - r1.x, r1.x + r1.width - r2.x);
					horizontal = dx < dy;
				}
				else if (contains(r2, r1))
				{
					int dy = Math.Min(r1.y + r1.height - r2.y, r2.y + r2.height - r1.y);
					int dx = Math.Min(r1.x + r1.width - r2.x, r2.x + r2.width - r1.x);
					horizontal = dx < dy;
				}
				else
				{
					horizontal = intersection.width < intersection.height;
				}
				
				if (!horizontal)
				{
					return;
				}
				
				if (r2.x >= r1.x && r2.x < r1.x + r1.width)
				{
					// Half the overlap, rounded up, is cut from each box. Example: r1.x=0, width
					// 10, r2.x=6 gives overlap 4 and shift 2, so r1 ends at 8 and r2 starts at 8.
					// With an overlap of 5 the shift is 3.
					int shift = (1 + r1.x + r1.width - r2.x) / 2;
					// No box is shrunk to zero or negative width; such pairs stay overlapping and
					// are left to the sweeps.
					if (shift < r1.width && shift < r2.width)
					{
						r1.width -= shift;
						r2.x += shift;
						r2.width -= shift;
					}
				}
				else if (r1.x >= r2.x && r1.x < r2.x + r2.width)
				{
					int shift = (1 + r2.x + r2.width - r1.x) / 2;
					if (shift < r1.width && shift < r2.width)
					{
						r2.width -= shift;
						r1.x += shift;
						r1.width -= shift;
					}
				}
			}
		}
		
		/// <summary> A segment of the skyline: its bottom and its horizontal extent</summary>
		internal class LeftRightCluster
		{
			internal int bottom;
			internal int left;
			internal int right;
			internal LeftRightCluster(int bottom, int left, int right)
			{
				this.bottom = bottom;
				this.left = left;
				this.right = right;
			}
			public override System.String ToString()
			{
				return "y=" + bottom + " x1=" + left + " x2=" + right;
			}
		}
		
		internal class RectangleItem : IRectangleObject
		{
			public Rectangle area;
			private Rectangle2D aabb;
			internal RectangleItem(Rectangle area)
			{
				this.area = area;
				this.aabb = new Rectangle2D((double) area.x, (double) area.y, (double) area.width, (double) area.height);
			}
			public virtual Rectangle2D Bounds
			{
				get
				{
					return aabb;
				}
				
			}
		}

		/// <summary>
		/// Returns true if the second rectangle lies completely inside the first one and both
		/// have a positive width and height.
		/// </summary>
		internal static bool contains(Rectangle int1, Rectangle int2)
		{
			if (int1.width > 0)
			{
				if (int1.height > 0)
				{
					if (int2.width > 0)
					{
						if (int2.height > 0)
						{
							if (int2.x >= int1.x && int2.x + int2.width <= int1.x + int1.width)
							{
								if (int2.y >= int1.y)
								{
									return int2.y + int2.height <= int1.y + int1.height;
								}
							}
						}
					}
				}
			}
			return false;
		}
	}
}
