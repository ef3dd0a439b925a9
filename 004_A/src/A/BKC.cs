/*
 * Places a sequence of entries along one axis, each limited to a block from H.L to H.T.
 * smallestWidthLayout rebuilds a neighbour graph and a separation table, then runs alignment over
 * all entries in up to four stages of growing strictness, giving a YRC of positions, scores and
 * move suggestions. T tries suggested moves on helper.D() and keeps a move only when the
 * recomputed YRC ranks higher. R turns the chosen YRC into left and right bounds per entry and
 * fixes entries one at a time in the order an LLC keyed on slack gives, interpolating between
 * tight neighbours and narrowing the remaining bounds after each fix. The static S shifts entries
 * of two kinds toward limits set by their neighbours.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal partial class BKC
	{
		private const double Epsilon = 1e-06;
		
		/// <summary>
		/// Spacing used for graph edges, for the neighbour margin in alignment, and as the
		/// separation when up is set without straight steps.
		/// </summary>
		private const double MinDistance = 2.5;
		
		/// <summary>
		/// Adds half-layer margins at open ends in CalcPlanePosition; L reads it and P sets it.
		/// </summary>
		private bool debug = true;

		internal BKC(VO helper, AW layout)
		{
			
			this.helper = helper;
			this.layout = layout;
			this.horizontal = helper.M;
			this.sketch = layout.V.OF;
			this.upperRightFrameKeys = new GRC(this);
			this.nodeOrder = QX.EE(layout.K);
		}
		
		public virtual bool L()
		{
			return debug;
		}
		
		public virtual void P(bool value)
		{
			this.debug = value;
		}
		
		private readonly bool horizontal;
		
		private readonly VO helper;
		
		private readonly GG sketch;
		
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		
		private IEE nodeIndex;
		
		private KSE[] nodes;
		
		private AW layout;
		
		private double[] separationCache;
		
		private readonly GRC upperRightFrameKeys;
		
		private readonly QX nodeOrder;
		
		/// <summary>
		/// Greedy search that starts from the stage-by-stage result. It takes each usable
		/// suggestion in turn, applies it to helper.D(), recomputes, and keeps the move when YRC.S
		/// ranks the new result higher. The first success restarts the scan on the new result's
		/// suggestions. The search stops when no suggestion is usable, a full scan improves
		/// nothing, or limiter.O() returns true.
		/// </summary>
		public virtual BKC.YRC T()
		{
			DBE order = helper.D();
			YRC bestLayout = this.smallestWidthLayout(false);
			bool improved = true;
			QX limiter = QX.EE(layout.K);
			while (bestLayout.P() && improved && !limiter.O())
			{
				improved = false;
				IES conflicts = bestLayout.T;
				int next = 0;
				while (next < conflicts.get_Count())
				{
					XRC conflict = (XRC) conflicts.NS(next++);
					if (conflict == null)
					{
						break;
					}
					if (!conflict.S())
					{
						continue;
					}
					int from;
					int to;
					// A range move (T set) moves the entry at position L to position T; otherwise
					// the entry at bzx goes to P. alignmentSizeExtention only sets T to -1 or to a
					// value above L.
					if (conflict.T >= 0)
					{
						if (conflict.L < conflict.T)
						{
							from = conflict.L;
							to = conflict.T;
						}
						else
						{
							from = 0;
							to = 0;
						}
					}
					else
					{
						from = conflict.bzx;
						to = conflict.P;
					}
					YW moved = (YW) order.CS(from);
					order.M(to, (object) moved);
					YRC candidate = this.smallestWidthLayout(false);
					if (candidate.S(bestLayout))
					{
						bestLayout = candidate;
						improved = true;
						break;
					}
					// A rejected move is reversed with the same two calls, from and to swapped, so
					// the next suggestion starts from the unchanged order.
					YW restored = (YW) order.CS(to);
					order.M(from, (object) restored);
				}
			}
			return bestLayout;
		}
		
		/// <summary>
		/// Runs the stages in order: 0 (no up step), 1 (up), 2 (up and straight) and 3 (also with
		/// the sketch). Stage 0 is returned when it lists any suggestion, which there only failed
		/// entries produce. Each later stage runs only if the previous one had no failed entry. A
		/// failed stage is returned as it is when down is false, but when down is true the previous
		/// stage is returned instead. PrepareData and calculateSizes rerun on every call, so both
		/// follow the current helper.J values.
		/// </summary>
		private YRC smallestWidthLayout(bool down)
		{
			PrepareData();
			calculateSizes();
			YRC bestThreeLayout = this.smallestThreeLayoutSegmentLayout(null, false, false);
			if (bestThreeLayout.T.get_Count() != 0)
			{
				return bestThreeLayout;
			}
			
			YRC upLayout = this.smallestThreeLayoutSegmentLayout(null, false, true);
			if (upLayout.S())
			{
				return down ? bestThreeLayout : upLayout;
			}
			YRC straightLayout = this.smallestThreeLayoutSegmentLayout(null, true, true);
			if (sketch != null && !straightLayout.S())
			{
				YRC res = this.smallestThreeLayoutSegmentLayout(sketch, true, true);
				if (down && res.S())
				{
					return straightLayout;
				}
				return res;
			}
			if (down && straightLayout.S())
			{
				return upLayout;
			}
			return straightLayout;
		}
		
		/// <summary>
		/// One stage pass. It places entries 0 to helper.Q()-1 in order with the identity mapping,
		/// each seeing the positions already written to tuple, and sums their scores. Bit 32 marks
		/// the pass as failed, and each entry that compatibleSketch accepts gets a move suggestion.
		/// Here sketch is the parameter, and only stage 3 passes the field.
		/// </summary>
		private YRC smallestThreeLayoutSegmentLayout(GG sketch, bool allowStraight, bool up)
		{
			
			ORC[] layouts = new BKC.ORC[helper.Q()];
			int width = 0;
			bool allEquals1Size = false;
			IES list = new IES();
			double[] tuple = new double[helper.Q()];
			bool[] straight_contained = new bool[helper.Q()];
			for (int k = 0; k < helper.Q(); k++)
			{
				nodeOrder.O();
				ORC layout = this.alignment(k, tuple, sketch, allowStraight, up, upperRightFrameKeys);
				// tuple[k] must be written before entry k+1 is placed, because alignment reads
				// tuple[k] as that entry's predecessor and alignmentSizeExtention reads tuple up
				// to k.
				tuple[k] = layout.V();
				straight_contained[k] = layout.R();
				layouts[k] = layout;
				width += layout.I();
				if (layout.F())
				{
					allEquals1Size = true;
				}
				if (this.compatibleSketch(layout, sketch, allowStraight, up))
				{
					XRC edge = this.alignmentSizeExtention(k, tuple, straight_contained, sketch, allowStraight, up, layout.I());
					list.M(edge);
				}
			}
			int sizes;
			if (!up)
			{
				sizes = 0;
			}
			else if (!allowStraight)
			{
				sizes = 1;
			}
			else if (sketch != null)
			{
				sizes = 3;
			}
			else
			{
				sizes = 2;
			}
			YRC bestLayout = new YRC(layouts, sizes, width, allEquals1Size, list);
			return bestLayout;
		}
		
		/// <summary>
		/// Decides whether an entry fell short of what this stage allows. Failed entries always
		/// count and bit 16 never does. Bit 8 counts only with a sketch and without bit 1, bit 4
		/// only when straight steps are allowed, and an entry stuck at bit 2 only when up is set.
		/// Example: in stage 1, flags 2|4 give false and flags 2 alone give true.
		/// </summary>
		private bool compatibleSketch(ORC currentLayout, GG sketch, bool allowStraight, bool up)
		{
			if (currentLayout.F())
			{
				return true;
			}
			if (currentLayout.P())
			{
				return false;
			}
			if (currentLayout.K() && (sketch == null || currentLayout.L()))
			{
				return false;
			}
			if (currentLayout.T() && !allowStraight)
			{
				return false;
			}
			return !currentLayout.S() || up;
		}
		
		/// <summary>
		/// Builds a move suggestion for the entry at index. start is the first earlier position
		/// whose placed value already reaches this entry's H.T. From there, candidate steps down
		/// while placing this entry at candidate (through WRC) scores no better than prevWidth. The
		/// first better candidate sets first, which is pulled back to the nearest earlier entry
		/// that started at its block when the trial itself did not. If no candidate down to 1 is
		/// better, first and candidate end at 0.
		/// </summary>
		private XRC alignmentSizeExtention(int index, double[] tuple, bool[] straight_contained, GG sketch, bool allowStraight, bool up, int prevWidth)
		{
			YW al = helper.J(index);
			XG box = al.H;
			int start = index;
			for (int i = 0; i < index; i++)
			{
				if (tuple[i] >= box.T)
				{
					start = i;
					break;
				}
			}
			
			int first = 0;
			int candidate = start;
			while (candidate >= 1)
			{
				WRC swapped = new WRC(this, index, candidate);
				ORC alternative = this.alignment(candidate, tuple, sketch, allowStraight, up, swapped);
				if (alternative.I() <= prevWidth)
				{
					candidate--;
					continue;
				}
				first = candidate;
				if (!alternative.R())
				{
					for (int j = candidate - 1; j >= 0; j--)
					{
						first = j;
						if (straight_contained[j])
						{
							break;
						}
					}
				}
				break;
			}
			
			int swapIndex = first;
			// Finds the first position in first..candidate where moving the entry there raises
			// rangeWidth over the unchanged order; positions before swapIndex keep their placed
			// values.
			while (swapIndex <= candidate)
			{
				nodeOrder.O();
				WRC swapped = new WRC(this, index, swapIndex);
				if (this.rangeWidth(tuple, swapIndex, index, sketch, allowStraight, up, swapped) > this.rangeWidth(tuple, swapIndex, index, sketch, allowStraight, up, upperRightFrameKeys))
				{
					break;
				}
				swapIndex++;
			}
			if (swapIndex > candidate)
			{
				swapIndex = -1;
			}
			
			int baseWidth = this.rangeWidth(tuple, first, index, sketch, allowStraight, up, upperRightFrameKeys);
			// Finds the first position after first to which moving the entry at first raises the
			// score of first..index; -1 when none does.
			int end = first + 1;
			while (end <= index)
			{
				WRC swapped = new WRC(this, first, end);
				if (this.rangeWidth(tuple, first, index, sketch, allowStraight, up, swapped) > baseWidth)
				{
					break;
				}
				end++;
			}
			if (end > index)
			{
				end = -1;
			}
			
			return new XRC(index, swapIndex, first, end);
		}
		
		/// <summary>
		/// Rescores positions from..to under keyLocator without touching tuple. Positions before
		/// from are copied, each later one is placed after the previous recomputed one, and the
		/// scores are summed. Entries after to stay 0 in the copy, but alignment only reads
		/// positions before the one it places.
		/// </summary>
		private int rangeWidth(double[] tuple, int from, int to, GG sketch, bool allowStraight, bool up, GRC keyLocator)
		{
			double[] positions = new double[tuple.Length];
			for (int i = 0; i < from; i++)
			{
				positions[i] = tuple[i];
			}
			int width = 0;
			for (int i = from; i <= to; i++)
			{
				ORC layout = this.alignment(i, positions, sketch, allowStraight, up, keyLocator);
				positions[i] = layout.V();
				width += layout.I();
			}
			return width;
		}
		
		/// <summary>
		/// Places the entry at position index after tuple[index-1] within H.L..H.T and reports
		/// progress as cumulative bits. Bit 1 marks notEnclosing entries and bit 2 means the entry
		/// fits after its predecessor. Bit 4 means the farthest earlier neighbour plus MinDistance
		/// still fits, bit 8 that every earlier neighbour plus the larger separation fits, and bit
		/// 16 that the sketch gives a point inside the block. Each early return keeps the bits
		/// reached so far.
		/// </summary>
		private ORC alignment(int index, double[] tuple, GG sketch, bool allowStraight, bool up, GRC keyLocator)
		{
			
			int node = keyLocator.T(index);
			YW al = helper.J(node);
			bool hasSketch = BKC.notEnclosing(al);
			sbyte size = hasSketch ? (sbyte) 1 : (sbyte) 0;
			double separation = allowStraight ? separationCache[node] : (up ? MinDistance : 0d);
			double alignBlockStart = al.H.L;
			double alignBlockEnd = al.H.T;
			double previous = index > 0 ? tuple[index - 1] : double.MinValue;
			// The predecessor is already past the block end. A notEnclosing entry that overshoots
			// by less than Epsilon is pinned to H.T with bit 2; anything else fails with bit 32
			// and stays at previous. Example: H.T 10 and previous 10.0000005 pin a notEnclosing
			// entry to 10.
			if (previous > alignBlockEnd)
			{
				if (hasSketch && previous < alignBlockEnd + Epsilon)
				{
					return new ORC(alignBlockEnd, (sbyte) (size | 2), false);
				}
				return new ORC(previous, (sbyte) (size | 32), false);
			}
			size |= 2;
			if (!up)
			{
				if (alignBlockStart > previous)
				{
					return new ORC(alignBlockStart, size, true);
				}
				return new ORC(previous, size, false);
			}
			
			double max = Math.Max(previous, alignBlockStart);
			double maxNeighbour = double.MinValue;
			double maxRequired = double.MinValue;
			DBE neighbours = keyLocator.P(index);
			if (!neighbours.G)
			{
				HG it = neighbours.HE();
				while (it.I)
				{
					int other = MAC.P((IConvertible) it.Z());
					double otherPosition = tuple[keyLocator.R(other)];
					if (otherPosition > maxNeighbour)
					{
						maxNeighbour = otherPosition;
					}
					double otherSeparation = allowStraight ? separationCache[other] : (up ? MinDistance : 0d);
					double required = otherPosition + Math.Max(otherSeparation, separation);
					if (required > maxRequired)
					{
						maxRequired = required;
					}
				}
			}
			
			// With no earlier neighbours, maxNeighbour stays double.MinValue, so neighbourLimit is
			// just previous. Example: previous 10, one neighbour at 9, block 12..20 and no
			// straight step give neighbourLimit max(10, 11.5) = 11.5, which fits, so the bits are
			// 2|4. H.L 12 lies beyond 11.5, so the entry sits at 12 with startsAtBlock true and
			// scores 10.
			double neighbourLimit = Math.Max(previous, maxNeighbour + MinDistance);
			if (neighbourLimit > alignBlockEnd)
			{
				return new ORC(max, size, false);
			}
			size |= 4;
			if (!allowStraight)
			{
				if (alignBlockStart > neighbourLimit)
				{
					return new ORC(alignBlockStart, size, true);
				}
				return new ORC(neighbourLimit, size, false);
			}
			
			// Straight step: the target is the later of previous and every neighbour plus the
			// larger separation; max, used when a later check fails, also includes the MinDistance
			// limit.
			max = Math.Max(neighbourLimit, max);
			double layout_sep = Math.Max(previous, maxRequired);
			bool startsAtBlock = alignBlockStart > layout_sep;
			if (layout_sep > alignBlockEnd)
			{
				return new ORC(max, size, false);
			}
			size |= 8;
			// With a sketch and without bit 1, the sketch picks the point. A point past H.T leaves
			// the entry at max with score 15; otherwise the entry takes that point with bit 16 and
			// score 16.
			if (sketch != null && !hasSketch)
			{
				max = Math.Max(layout_sep, max);
				double next = sketch.S(max, new XG(max, double.MaxValue), horizontal);
				if (next > alignBlockEnd)
				{
					return new ORC(max, size, startsAtBlock);
				}
				size |= 16;
				return new ORC(next, size, startsAtBlock);
			}
			if (startsAtBlock)
			{
				return new ORC(alignBlockStart, size, true);
			}
			return new ORC(layout_sep, size, false);
		}
		
		private static bool notEnclosing(YW al)
		{
			return al.W || al.QE;
		}
		
		private double[] LeftCoordinates(YRC optLayout)
		{
			double[] left = new double[helper.Q()];
			for (int i = 0; i < helper.Q(); i++)
			{
				left[i] = optLayout.R[i].V();
			}
			return left;
		}

		private double[] RightCoordinates(YRC optLayout)
		{
			double[] right = new double[helper.Q()];
			KeyRightCoordinates(right, right.Length - 1, optLayout);
			return right;
		}
		
		/// <summary>
		/// Right-to-left pass that writes the latest position each entry from i down to 0 may take.
		/// Bit-1 entries get their H.T. Every other entry takes the bound of the entry after it,
		/// lowered for later neighbours, capped at H.T and, with bit 16, passed through the sketch.
		/// The last entry starts from double.MaxValue, so only its H.T binds. Entries above i are
		/// read from keys as given.
		/// </summary>
		private void KeyRightCoordinates(double[] keys, int i, YRC opt)
		{
			while (i >= 0)
			{
				ORC currentLayout = opt.R[i];
				if (currentLayout.L())
				{
					keys[i] = helper.J(i).H.T;
				}
				else
				{
					double point = double.MaxValue;
					if (i < helper.Q() - 1)
					{
						point = keys[i + 1];
						point = KeyPreviousStepBlockCoordinate(i, point, keys, opt);
					}
					point = Math.Min(point, helper.J(i).H.T);
					if (currentLayout.P())
						point = sketch.S(point, new XG(System.Double.MinValue, point), horizontal);
					keys[i] = point;
				}
				i--;
			}
		}
		
		/// <summary>
		/// Mirror of KeyRightCoordinates, running left to right from i and raising bounds instead
		/// of lowering them.
		/// </summary>
		private void KeyLeftCoordinates(double[] keys, int i, YRC opt)
		{
			while (i < helper.Q())
			{
				ORC currentLayout = opt.R[i];
				if (currentLayout.L())
				{
					keys[i] = helper.J(i).H.L;
				}
				else
				{
					double point = double.MinValue;
					if (i > 0)
					{
						point = keys[i - 1];
						point = KeyNextStepBlockCoordinate(i, point, keys, opt);
					}
					point = Math.Max(point, helper.J(i).H.L);
					if (currentLayout.P())
						point = sketch.S(point, new XG(point, System.Double.MaxValue), horizontal);
					keys[i] = point;
				}
				i++;
			}
		}
		
		/// <summary>
		/// Raises point so that entry i clears each earlier neighbour j by the larger of their two
		/// separations, but only when i has bit 8, the bit alignment sets once the separation limit
		/// fits. Example: keys[j] 10 with separations 3 and 4 gives at least 14.
		/// </summary>
		private double KeyNextStepBlockCoordinate(int i, double point, double[] keys, YRC opt)
		{
			bool igual = opt.R[i].K();
			if (igual)
			{
				double size = separationCache[i];
				HG it = upperRightFrameKeys.P(i).HE();
				while (it.I)
				{
					int j = MAC.P((IConvertible) it.Z());
					double separation = keys[j] + Math.Max(size, separationCache[j]);
					point = Math.Max(point, separation);
				}
			}
			return point;
		}
		
		/// <summary>
		/// Mirror for later neighbours, except that the bit-8 check is on each neighbour j, since
		/// in left-to-right placement j was the one placed against i.
		/// </summary>
		private double KeyPreviousStepBlockCoordinate(int i, double point, double[] keys, YRC opt)
		{
			double size = separationCache[i];
			HG it = upperRightFrameKeys.S(i).HE();
			while (it.I)
			{
				int j = MAC.P((IConvertible) it.Z());
				if (opt.R[j].K())
				{
					double separation = keys[j] - Math.Max(size, separationCache[j]);
					point = Math.Min(point, separation);
				}
			}
			return point;
		}
		
		/// <summary>
		/// Inserts every index into an LLC ordered by URC over keys and keeps each returned handle
		/// in pairIndices by index, so R can reorder an index after its key changes.
		/// </summary>
		private LLC AssignPairIndex(double[] keys, LLC.PLC[] pairIndices)
		{
			LLC array = new LLC(helper.Q(), new URC(keys));
			for (int i = 0; i < helper.Q(); i++)
			{
				pairIndices[i] = array.S((object) i, (object) helper.J(i));
			}
			return array;
		}
		
		/// <summary>
		/// Interpolates a position for entry i between the nearest tight entries on each side. It
		/// walks outward past entries whose slack exceeds Epsilon and takes left of the first tight
		/// entry on the left (x) and right of the first on the right (y), or the outermost entry
		/// when none is tight. i's share of the span is its layer count over the layer count at y.
		/// </summary>
		private double CalcPlanePosition(int i, double[] left, double[] right, double[] corrected)
		{
			double point = left[i];
			int x = i;
			int j = i - 1;
			for (; j >= 0; j--)
			{
				point = left[j];
				x = j;
				if (!(corrected[j] > Epsilon))
				{
					break;
				}
			}
			bool hitLeftEnd = j == - 1;
			double pointRight = right[i];
			int y = i;
			int k = i + 1;
			for (; k < helper.Q(); k++)
			{
				pointRight = right[k];
				y = k;
				if (!(corrected[k] > Epsilon))
				{
					break;
				}
			}
			bool hitRightEnd = k == helper.Q();

			// layout[z] counts layers over x..y: one more than the layer of each connected entry
			// pos at or after x found through nodes[z].DE(), and never less than layout[z-1], so
			// it never decreases along the range.
			int[] layout = new int[helper.Q()];
			for (int z = x; z <= y; z++)
			{
				YBE edgeIt = nodes[z].DE();
				while (edgeIt.O)
				{
					int pos = nodeIndex.J(((ABE) edgeIt.SE).O);
					if (pos >= x)
					{
						layout[z] = Math.Max(layout[z], layout[pos] + 1);
					}
					edgeIt.G();
				}
				if (z > 0)
				{
					layout[z] = Math.Max(layout[z], layout[z - 1]);
				}
			}
			int noOfLayers = layout[y];
			int adjustedLayerOfi = layout[i];
			double valueForNoOfLayers = noOfLayers;
			double value_for_i = adjustedLayerOfi;
			if (debug)
			{
				// In debug mode, each open end adds half a layer to the span, and an open left end
				// also shifts i by half a layer, keeping entries off the outermost bound.
				valueForNoOfLayers += hitLeftEnd ? 0.5 : 0;
				valueForNoOfLayers += hitRightEnd ? 0.5 : 0;
				value_for_i += hitLeftEnd ? 0.5 : 0;
			}
			// Example: point 0, pointRight 30 and 2 layers with i on layer 1 give 15. With both
			// ends open in debug, 1.5 of 3 layers also gives 15; with only the left end open, 1.5
			// of 2.5 gives 18. No layers puts i at the midpoint.
			double interpolated;
			if (valueForNoOfLayers == 0)
			{
				interpolated = point + (pointRight - point) / 2;
			}
			else
			{
				double unit = (pointRight - point) / valueForNoOfLayers;
				interpolated = point + unit * value_for_i;
			}
			return interpolated;

		}


		/// <summary>
		/// Adjusts the interpolated value for entry i. Bit-16 entries go straight to the sketch
		/// within left[i]..right[i]. Others pass through the interval's Q and are then narrowed to
		/// the separation bounds from left and right when those do not cross. The result goes to
		/// the sketch unless there is no sketch, the entry has bit 1, or the sketch returns a
		/// negative snap.
		/// </summary>
		private double RelocateNode(int i, double interpolated, double[] left, double[] right, YRC opt)
		{
			ORC layout = opt.R[i];
			XG interval = new XG(left[i], right[i]);
			if (layout.P())
			{
				return sketch.S(interpolated, interval, horizontal);
			}
			double corrected = interval.Q(interpolated);
			double minLeft = KeyNextStepBlockCoordinate(i, left[i], left, opt);
			double minRight = KeyPreviousStepBlockCoordinate(i, right[i], right, opt);
			if (minRight >= minLeft)
			{
				interval = new XG(minLeft, minRight);
				corrected = interval.Q(corrected);
			}
			if (sketch == null || layout.L())
			{
				return corrected;
			}
			int snap = sketch.S(interval, horizontal, 2);
			if (snap < 0)
			{
				return corrected;
			}
			return sketch.S(corrected, interval, horizontal, snap);
		}
		
		/// <summary>
		/// Two passes move entries whose O is UG.P toward larger values and entries whose O is UG.S
		/// toward smaller ones, each up to a limit set by neighbours' current BE values and the
		/// larger of the two optimum distances. The UG.P pass runs last to first and the UG.S pass
		/// first to last, so the neighbours read have already moved. An entry moves only when
		/// target lies strictly on the intended side of its current value.
		/// </summary>
		public static void S(VO helper, AW layout)
		{
			bool horizontal = helper.M;
			GG sketch = layout.V.OF;
			int size = helper.Q();
			int index = size - 1;
			while (index >= 0)
			{
				YW li = helper.J(index);
				if (li.O == UG.P)
				{
					double limit = li.H.T;
					double distance = calculateOptimumVerticalDistance(li, layout);
					for (int j = index + 1; j < size; j++)
					{
						YW other = helper.J(j);
						double required = Math.Max(distance, calculateOptimumVerticalDistance(other, layout));
						if (li.J.I(other.J) != 0d)
						{
							continue;
						}
						limit = Math.Min(limit, helper.BE(other) - required);
					}
					double y = helper.BE(li);
					double target;
					// Without a sketch, or for notEnclosing entries, the limit is used directly.
					// Otherwise the sketch picks a point in y..limit when sketch.P accepts that
					// range, and the entry stays at y when it does not.
					if (sketch == null || notEnclosing(li))
					{
						target = limit;
					}
					else if (sketch.P(new XG(y, limit), horizontal))
					{
						target = sketch.S(limit, new XG(y, limit), horizontal);
					}
					else
					{
						target = y;
					}
					if (target > y)
					{
						helper.EE(li, target);
					}
				}
				index--;
			}
			index = 0;
			while (index < size)
			{
				YW li = helper.J(index);
				if (li.O == UG.S)
				{
					double limit = li.H.L;
					double distance = calculateOptimumVerticalDistance(li, layout);
					for (int j = index - 1; j >= 0; j--)
					{
						YW other = helper.J(j);
						double required = Math.Max(distance, calculateOptimumVerticalDistance(other, layout));
						if (li.J.I(other.J) < required)
						{
							limit = Math.Max(limit, helper.BE(other) + required);
						}
					}
					double y = helper.BE(li);
					double target;
					if (sketch == null || notEnclosing(li))
					{
						target = limit;
					}
					else if (sketch.P(new XG(y, limit), horizontal))
					{
						target = sketch.S(limit, new XG(y, limit), horizontal);
					}
					else
					{
						target = y;
					}
					if (target < y)
					{
						helper.EE(li, target);
					}
				}
				index++;
			}
		}
		
		/// <summary>
		/// Distance that the layout's V gives for the entry's NE or, without NE, the largest such
		/// distance that size finds under TE.
		/// </summary>
		private static double calculateOptimumVerticalDistance(YW node, AW layout)
		{
			DG nodePlacement = layout.V;
			if (node.NE == null)
			{
				return size(node.TE, layout);
			}
			MCC vDp_Renamed = nodePlacement.VF(node.NE);
			return vDp_Renamed.D;
		}

		private void PrepareData()
		{
			this.graph = new zaldaNia.jalsaTro.Algorithms.Graph();
			this.nodeIndex = this.graph.XS();
			this.graph.LC("index", this.nodeIndex);
			this.nodes = new KSE[helper.Q()];
			
			int i = 0;
			while (i < helper.Q())
			{
				KSE node = this.graph.IE();
				this.nodes[i] = node;
				this.nodeIndex.G(node, i);
				i++;
			}
			
			XG[] alignBlocks = new XG[helper.Q()];
			for (int o = 0; o < helper.Q(); o++)
			{
				YW layout = helper.J(o);
				XG alignBlock = layout.J;
				alignBlocks[o] = alignBlock;
				KSE node = this.nodes[o];
				for (int j = 0; j < o; j++)
				{
					if (alignBlock.I(alignBlocks[j]) < MinDistance && (!layout.W || !helper.J(j).W))
					{
						this.graph.ZE(this.nodes[j], node);
					}
				}
			}
		}
		
		/// <summary>
		/// separationCache[i] holds entry i's IE() value, which alignment and the Key* helpers use
		/// as its separation.
		/// </summary>
		private void calculateSizes()
		{
			this.separationCache = new double[helper.Q()];
			int wordmaker = 0;
			while (true)
			{
				if (wordmaker >= helper.Q())
				{
					break;
				}
				separationCache[wordmaker] = helper.J(wordmaker).IE();
				wordmaker++;
			}
		}
		
		/// <summary>
		/// Final placement: takes the down-mode stage result and derives each entry's earliest
		/// (left) and latest (right) position and its slack. It then repeatedly fixes the entry the
		/// LLC yields, writes it through helper.EE, and narrows the bounds on both sides, requeuing
		/// any entry whose slack changed.
		/// </summary>
		public virtual void R()
		{
			YRC helperVar = this.smallestWidthLayout(true);
			nodeOrder.O();
			double[] left = LeftCoordinates(helperVar);
			double[] right = this.RightCoordinates(helperVar);
			double[] correct = new double[helper.Q()];
			for (int r = 0; r < helper.Q(); r++)
			{
				double d = right[r] - left[r];
				// Bounds crossed by less than Epsilon collapse onto left; a larger crossing falls
				// back to the full block H.L..H.T. Example: left 5 and right 4.9999995 give slack
				// 0 at 5.
				if (d < 0d)
				{
					if (-d < Epsilon)
					{
						right[r] = left[r];
						d = 0d;
					}
					else
					{
						XG al = helper.J(r).H;
						left[r] = al.L;
						right[r] = al.T;
						d = right[r] - left[r];
					}
				}
				correct[r] = Math.Max(0d, d);
			}
			nodeOrder.O();
			LLC.PLC[] requiredProperties = new LLC.PLC[helper.Q()];
			LLC order = this.AssignPairIndex(correct, requiredProperties);
			while (!order.S())
			{
				LLC.PLC pair = order.P();
				order.S(pair);
				int c = MAC.P((IConvertible) pair.P());
				// A null handle marks c as fixed, so later bound updates skip requeuing it.
				requiredProperties[c] = null;
				double interpolated = this.CalcPlanePosition(c, left, right, correct);
				YW al = helper.J(c);
				double interpolatedCorrected = this.RelocateNode(c, interpolated, left, right, helperVar);
				XG box = al.H;
				// A result more than Epsilon outside the block H.L..H.T is replaced by the block's
				// R.
				if (box.L > interpolatedCorrected + Epsilon || box.T + Epsilon < interpolatedCorrected)
				{
					interpolatedCorrected = box.R;
				}
				helper.EE(al, interpolatedCorrected);
				left[c] = right[c] = interpolatedCorrected;
				correct[c] = 0d;
				
				// newRight is a copy so that KeyRightCoordinates can rewrite the entries below c
				// from the fixed value at c while right keeps the old bounds. Only bounds that
				// shrink are taken, so bounds never widen and slack only drops.
				double[] newRight = new double[helper.Q()];
				for (int k = 0; k < helper.Q(); k++)
				{
					newRight[k] = right[k];
				}
				if (c > 0)
				{
					KeyRightCoordinates(newRight, c - 1, helperVar);
					for (int k = 0; k < c; k++)
					{
						if (newRight[k] < right[k])
						{
							right[k] = newRight[k];
							correct[k] = right[k] - left[k];
							if (requiredProperties[k] != null)
							{
								order.S(requiredProperties[k], (object) k);
							}
						}
					}
				}
				
				double[] newLeft = new double[helper.Q()];
				for (int k = 0; k < helper.Q(); k++)
				{
					newLeft[k] = left[k];
				}
				if (c >= helper.Q() - 1)
				{
					continue;
				}
				// The same narrowing runs upward for entries after c, taking only raised left
				// bounds.
				KeyLeftCoordinates(newLeft, c + 1, helperVar);
				for (int k = c + 1; k < helper.Q(); k++)
				{
					if (newLeft[k] > left[k])
					{
						left[k] = newLeft[k];
						correct[k] = right[k] - left[k];
						if (requiredProperties[k] != null)
						{
							order.S(requiredProperties[k], (object) k);
						}
					}
				}
			}
		}

		/// <summary>
		/// Largest D that the layout's V gives over the F entries of v that have NE; the TE of the
		/// other entries, except current itself, are queued and scanned too. Returns 0 when v is
		/// null or no entry found has NE.
		/// </summary>
		private static double size(UW v, AW layout)
		{
			if (v == null)
			{
				return 0;
			}
			double hDistance = 0;
			DG nodePlacement = layout.V;
			IES queue = new IES();
			queue.M(v);
			while (!queue.get_G())
			{
				UW current = (UW) queue.CS(queue.get_Count() - 1);
				HG vIt = current.F.HE();
				while (vIt.I)
				{
					YW node = (YW) vIt.Z();
					if (node.NE != null)
					{
						hDistance = Math.Max(hDistance, nodePlacement.VF(node.NE).D);
					}
					else if (node.TE != null && (object) node.TE != (object) current)
					{
						queue.M(node.TE);
					}
				}
			}
			return hDistance;
		}
	}
}
