using zaldaNia.Algorithms.Util;
using zaldaNia.Utils.Annotations;
using System;
using System.Text;
namespace zaldaNia.Algorithms.Geometry
{
	/// <summary> Describes a one-dimensional, piecewise linear border.
	/// 
	/// A border line consists of a sequence of segments. Each segment starts at a
	/// position, has a value at its start and a slope, and ends where the next segment
	/// starts. The last segment only marks the end of the border line.
	/// The positions and values of all segments can be shifted by an offset on the
	/// x-axis and an offset on the y-axis.
	/// </summary>
	public class BorderLine
	{
		private const double delta = 0.001d;
		
		// offset on y-axis
		private double valueOffset;
		
		// the individual segments
		private YList segments;
		
		// offset on x-axis
		private double specialOffset;
		
		public BorderLine(double value)
            : this(double.MinValue, double.MaxValue, value)
		{
		}
		
		/// <summary> Constructs a BorderLine with given minimum and maximum and a
		/// constant value.
		/// </summary>
		/// <param name="min">
		/// the given minimum defining the first segment end.
		/// </param>
		/// <param name="max">
		/// the given maximum defining the last segment end.
		/// </param>
		/// <param name="value">
		/// the value for this BorderLine.
		/// </param>
		#region Constructor
		public BorderLine(double min, double max, double value)
		{
			if (min > max)
				throw new ArgumentException("min (" + min + ") must not be greater than max(" + max + ")");
			segments = new YList();
			Segment s = Segment.Create(min, value, 0);
			s.cell = segments.AddFirst(s);
			// The last segment only marks the end position; its value and slope are never read as
			// part of the line.
			s = Segment.Create(max, 0, 0);
			s.cell = segments.AddLast(s);
		}
		
		public BorderLine(double min, double max, double valueAtMin, double valueAtMax)
		{
			if (min > max)
				throw new ArgumentException("min (" + min + ") must not be greater than max(" + max + ")");
			segments = new YList();
			// For a zero-length range the slope is 0, so the division by zero is never evaluated.
			double slope = min != max? (valueAtMax - valueAtMin) / (max - min):0; 
			Segment s = Segment.Create(min, valueAtMin, slope);
			s.cell = segments.AddFirst(s);
			s = Segment.Create(max, 0, 0);
			s.cell = segments.AddLast(s);
		}
		#endregion

		internal static BorderLine CreateSloped(double min, double max, double value, double slope)
		{
			BorderLine bl = new BorderLine();
			bl.segments = new YList();
			Segment s = Segment.Create(min, value, slope);
			s.cell = bl.segments.AddFirst(s);
			s = Segment.Create(max, 0, 0);
			s.cell = bl.segments.AddLast(s);
			return bl;
		}

		private BorderLine()
		{
		}
		
		public virtual BorderLine CreateCopy(bool negateValues, bool negateOffsets)
		{
			YList copyList = new YList();
			if (negateOffsets)
			{
				// Mirroring on x turns the list around. Each segment's end becomes its negated
				// start, and the segments are stored in absolute values, because the copy has
				// offsets of 0.
				for (ListCell cell = segments.LastCell.Pred(); cell != null; cell = cell.Pred())
				{
					Segment s;
					if (negateValues)
					{
						// When values are negated as well as positions, the two sign flips cancel
						// out, so the slope keeps its sign.
						s = Segment.Create(- GetMax(cell), - GetValueAt(cell, GetMax(cell)), GetSlope(cell));
					}
					else
					{
						s = Segment.Create(- GetMax(cell), GetValueAt(cell, GetMax(cell)), - GetSlope(cell));
					}
					s.cell = copyList.AddLast(s);
				}
                Segment segment = Segment.Create(-this.Min, 0, 0);
                segment.cell = copyList.AddLast(segment);
			}
			else
			{
				for (ListCell cell = segments.FirstCell; cell != null; cell = cell.Succ())
				{
					Segment s;
					if (negateValues)
					{
						s = Segment.Create(GetMin(cell), - GetValue(cell), - GetSlope(cell));
					}
					else
					{
						s = Segment.Create(GetMin(cell), GetValue(cell), GetSlope(cell));
					}
					s.cell = copyList.AddLast(s);
				}
			}
			// The copy stores absolute coordinates, so both offsets are 0 and it shares no cells
			// with this line.
			return new BorderLine(){specialOffset = 0, valueOffset = 0, segments = copyList};
		}
		
		public virtual void SetMinValue(double min, double max, double value)
		{
			AssignMax(new BorderLine(min, max, value), false, true);
		}
		
		public virtual void SetMaxValue(double min, double max, double value)
		{
			AssignMax(new BorderLine(min, max, value), true, true);
		}
		
		/// <summary> Assigns the specified border line to this.
		/// This method efficiently copies the specified other BorderLine to this.
		/// </summary>
		/// <param name="other">
		/// the other BorderLine.
		/// </param>
		public virtual void AdoptValues(BorderLine other)
		{
			// The segment list is shared, not copied, so later changes to either line affect both
			// of them.
			segments = other.segments;
			specialOffset = other.specialOffset;
			valueOffset = other.valueOffset;
		}
		
		public virtual void SetValue(double min, double max, double value)
		{
			SetSloped(min, max, value, 0);
		}
		
		/// <summary> Defines the value and slope for a segment within the given range. 
		/// The specified segment overrides already defined segments in the specified range.
		/// 
		/// <pre>
		/// before assignment             : |..................................
		/// value to assign               : ----------------------------------
		/// segment order after assignment: |1111111111111111222222222222222..
		/// </pre>
		/// 
		/// </summary>
		/// <param name="min">the minimum for the segment.
		/// </param>
		/// <param name="max">the maximum for the segment.
		/// </param>
		/// <param name="value">the value for the segment.
		/// </param>
		/// <param name="slope">the slope for the segment.
		/// </param>
		public virtual void SetSloped(double min, double max, double value, double slope)
		{
			if (min > max)
				throw new ArgumentException("min (" + min + ") must not be greater than max(" + max + ")");

			ListCell startCell, endCell;
			// Positions are compared in absolute coordinates, and then translated into stored
			// coordinates by subtracting specialOffset.
			if (min <= this.Min)
			{
				if (max >= this.Max)
				{
					// re-initialize the segment list
					segments.Clear();
					Segment s = Segment.Create(min, value, slope);
					s.cell = segments.AddFirst(s);
					s = Segment.Create(max, 0, 0);
					s.cell = segments.AddLast(s);
					this.specialOffset = this.valueOffset = 0;
					return ;
				}
				else
				{
					startCell = null;
					endCell = GetListCellAt(max);
					max -= specialOffset;
					min -= specialOffset;
				}
			}
			else
			{
				startCell = GetListCellAt(min);
				min -= specialOffset;
				if (max >= this.Max)
				{
					endCell = segments.LastCell;
					max -= specialOffset;
				}
				else
				{
					endCell = startCell.Succ();
					max -= specialOffset;
					// This finds the last cell whose start is at or before max, which is the
					// segment that holds max.
					while (((Segment) endCell.Info).startPosition <= max)
					{
						endCell = endCell.Succ();
					}
					endCell = endCell.Pred();
				}
			}
			
			value -= valueOffset;
			
			// The range lies inside a single segment. That segment is split at max, keeping its
			// own line after max, and the new segment is inserted at min unless it starts exactly
			// at the segment start.
			if (startCell == endCell)
			{
				Segment s = (Segment) endCell.Info;
				Segment endSegment = Segment.Create(max, s.GetValueAt(max), s.slope);
				endSegment.cell = segments.InsertAfter(endSegment, s.cell);
				if (s.startPosition == min)
				{
					s.startValue = value;
					s.slope = slope;
				}
				else
				{
					Segment newSegment = Segment.Create(min, value, slope);
					newSegment.cell = segments.InsertAfter(newSegment, s.cell);
				}
			}
			else
			{
				if (startCell == null)
				{
					Segment startSegment = Segment.Create(min, value, slope);
					startCell = startSegment.cell = segments.AddFirst(startSegment);
				}
				else
				{
					Segment s = (Segment) startCell.Info;
					if (s.startPosition == min)
					{
						s.startValue = value;
						s.slope = slope;
					}
					else
					{
						Segment newSegment = Segment.Create(min, value, slope);
						startCell = newSegment.cell = segments.InsertAfter(newSegment, s.cell);
					}
				}
				if (endCell != null)
				{
					Segment endSegment = (Segment) endCell.Info;

                    // The segment holding max is trimmed so that it starts at max; its value there
                    // is kept, so the line stays continuous after the range.
                    endSegment.startValue = endSegment.GetValueAt(max);
                    endSegment.startPosition = max;
				}
				Segment currentSegment = startCell.Pred() != null?(Segment) startCell.Pred().Info:null;
				Segment newSeg = (Segment) startCell.Info;
					// When the previous segment already continues the new piece with the same
					// slope and an exactly equal value, the new start cell is removed as a
					// duplicate instead of kept.
					if ((currentSegment != null) && 
					    currentSegment.slope == newSeg.slope &&
                        currentSegment.GetValueAt(newSeg.startPosition) == newSeg.startValue)
					{
						startCell = startCell.Pred();
					}
				
				Segment afterEnd = (endCell == null || endCell.Pred() == null)? null:(Segment) endCell.Pred().Info;
				Segment endSeg = (endCell != null)? (Segment) endCell.Info:null;
				if ((endCell != null) && (endCell != this.segments.LastCell) &&
				    (afterEnd != null) && (afterEnd.slope == endSeg.slope) &&
                    afterEnd.GetValueAt(endSeg.startPosition) == endSeg.startValue)
				{
					endCell = endCell.Succ();
				}
                startCell = startCell.Succ();
				// Every cell strictly between the new start cell and the trimmed end cell is
				// covered by the new range and is removed.
				while (startCell != endCell)
				{
					segments.RemoveCell(startCell);
                    startCell = startCell.Succ();
				}
			}
		}
		
		/// <summary> Adds the given amount to the offset on the y-axis.</summary>
		/// <param name="delta">the amount to add.</param>
		public virtual void AddValueOffset(double delta)
		{
			valueOffset += delta;
		}
		
		/// <summary> Adds the given amount to the offset on the x-axis.</summary>
		/// <param name="delta">the amount to add.</param>
		public virtual void AddOffset(double delta)
		{
			specialOffset += delta;
		}
		
		/// <summary> Gets the minimum value for this border line.</summary>
		/// <returns>the current minimum.</returns>
		public virtual double Min
		{
			get
			{
				return ((Segment) segments.First).startPosition + specialOffset;
			}
			
		}
		/// <summary> Gets the maximum value for this border line.</summary>
		/// <returns>the current maximum.</returns>
		public virtual double Max
		{
			get
			{
				return ((Segment) segments.Last).startPosition + specialOffset;
			}
			
		}
		/// <summary> Gets the minimum value for this border line.</summary>
		/// <returns>the minumum value</returns>
		public virtual double MinValue
		{
            get
            {
                return GetMinValue(Min, Max);
            }			
		}
		
		/// <summary> Gets the maximum value for this border line.</summary>
		/// <returns>the maximum value</returns>
		public virtual double MaxValue
		{
            get
            {
                return GetMaxValue(Min, Max);
            }
		}
		
		/// <summary> Calculates the value of this border line at the specified position.
		/// 
		/// </summary>
		/// <param name="position">the position at which to look up the value
		/// </param>
		/// <returns> the value at the specified position
		/// </returns>
		public virtual double GetValueAt(double position)
		{
			ListCell s = GetListCellAt(position);
            return GetValueAt(s, position);
		}
		
		/// <summary> Calculates the value of this border line at the specified position.
		/// 
		/// </summary>
		/// <param name="cell">the cell that contains position.
		/// </param>
		/// <param name="position">the position at which to look up the value
		/// </param>
		/// <returns> the value at the specified position
		/// </returns>
		public virtual double GetValueAt([NotNull] ListCell cell, double position)
		{
			Segment s = ((Segment) cell.Info);
            return GetValueAt(s, position);
		}

        /// <summary>
        /// Retrieves the value at the given position within the given segment.
        /// </summary>
        /// <param name="segment">The segment in which to look up the value.</param>
        /// <param name="position">The position at which to look up the value.</param>
        /// <returns>The value at the specified position.</returns>
        /// <exception cref="T:System.ArgumentException" />
        public virtual double GetValueAt([NotNull] Segment segment, double position)
        {
            // be tolerant with small values, since we look up values at x-borders
            // -> that border is included in 2 segments, which must lead to the same value
            double diff = 0.01;

            position -= specialOffset;
            // A tolerance of 0.01 lets a breakpoint shared by two neighbouring segments be looked
            // up in either one.
            if (position - diff > segment.End || position + diff < segment.startPosition)
            {
                throw new ArgumentException(position + " is outside of " + segment);
            }
            return segment.GetValueAt(position) + valueOffset;
        }
		
		/// <summary> Creates a new border line that contains the maximum values of this
		/// and the given border line.
		/// 
		/// </summary>
		/// <param name="other">
		/// the border line with which to compare.
		/// </param>
		/// <returns> The resulting border line containing the maximum values of this and the other.
		/// </returns>
		public virtual BorderLine CreateMax(BorderLine other)
		{
			// The copy is made from the line with fewer segments, and the other line is merged
			// into it.
			if (segments.Count < other.segments.Count)
			{
				BorderLine newBorderLine = CreateCopy(false, false);
				newBorderLine.MergeWithMax(other);
				return newBorderLine;
			}
			else
			{
				BorderLine reference = other.CreateCopy(false, false);
				reference.MergeWithMax(this);
				return reference;
			}
		}
		
		/// <summary> Creates a new border line that contains the minimum values of this
		/// and the given border line.
		/// 
		/// </summary>
		/// <param name="other">
		/// the border line with which to compare.
		/// </param>
		/// <returns> The resulting border line containing the minimum values of this and the other.
		/// </returns>
		public virtual BorderLine CreateMin(BorderLine other)
		{
			if (segments.Count < other.segments.Count)
			{
				BorderLine newBorderLine = CreateCopy(false, false);
				newBorderLine.MergeWithMin(other);
				return newBorderLine;
			}
			else
			{
				BorderLine reference = other.CreateCopy(false, false);
				reference.MergeWithMin(this);
				return reference;
			}
		}
		
		public virtual void MergeWithMax(BorderLine other)
		{
			AssignMax(other, true, false);
		}
		
		public virtual void MergeWithMin(BorderLine other)
		{
			AssignMax(other, false, false);
		}
		
		/// <param name="other">
		/// the border line to merge into this one.
		/// </param>
		/// <param name="max">
		/// whether the maximum or the minimum of both border lines is kept.
		/// </param>
		/// <param name="removeAfterCopy">
		/// should the remaining segments (i.e. segment that do not overlap with this BorderLine) of the other BorderLine be removed from their list.
		/// </param>
		#region AssignMax
		private void AssignMax(BorderLine other, bool max, bool removeAfterCopy)
		{
			// align both segment lengths
			bool otherNotSmaller = (removeAfterCopy) && !(segments.Count > other.segments.Count);
			bool useOwnValue = otherNotSmaller;
			// deltaXThis and deltaYThis are the offsets of the coordinate system the merged
			// segments are stored in. Every segment added to copyList subtracts them, so that
			// GetMin and GetValue return absolute coordinates after the offsets are reassigned at
			// the end.
			double deltaXThis = (otherNotSmaller)?other.specialOffset:specialOffset;
			double deltaYThis = (useOwnValue)?other.valueOffset:valueOffset;

			// value used beyond the end of a border line
			double usedInfinity = (max)?double.MinValue:double.MaxValue;

            // start positions of both border lines
            double thisStart = Min;
            double otherStart = other.Min;

            // end positions of both border lines
            double thisEnd = Max;
            double otherEnd = other.Max;

			// get iterators to iterate the segments of both border lines sequentially
			YList thisSegmentList = segments;
			YList otherSegmentList = other.segments;

            ListCell thisCell = thisSegmentList.FirstCell;
            ListCell otherCell = otherSegmentList.FirstCell;

			YList copyList = new YList();

			// do some simple cases first
			if (thisEnd < otherStart)
			{
				if (useOwnValue)
				{
					// shift infinity according to new borderline
					while (thisCell != null)
					{
                        Segment s = (Segment)thisCell.Info;
						// The segments are rebased from this line's offsets to other's offsets, so
						// that after specialOffset and valueOffset are swapped the absolute
						// positions and values stay the same.
						s.startPosition += (specialOffset - other.specialOffset);
						s.startValue += (valueOffset - other.valueOffset);
						thisCell = thisCell.Succ();
					}
				}
				// fix value at infinity
				((Segment) thisSegmentList.Last).startValue = usedInfinity - deltaYThis;
                while (otherCell != null)
                {
                    ListCell otherSegmentCell = otherCell;
                    otherCell = otherCell.Succ();

                    if (removeAfterCopy)
                    {
                        otherSegmentList.RemoveCell(otherSegmentCell);
                        if (!useOwnValue)
                        {
                            // modify to match other
                            Segment s = (Segment)otherSegmentCell.Info;
                            // A moved cell is rewritten in absolute terms minus this line's
                            // offsets, because it now belongs to a list that is read with this
                            // line's offsets.
                            s.startValue = other.GetValue(otherSegmentCell) - valueOffset;
                            s.startPosition = other.GetMin(otherSegmentCell) - specialOffset;
                        }
                        thisSegmentList.AddLastCell(otherSegmentCell);
                    }
                    else
                    {
                        Segment s = Segment.Create(other.GetMin(otherSegmentCell) - deltaXThis, other.GetValue(otherSegmentCell) - deltaYThis, other.GetSlope(otherSegmentCell));
                        s.cell = thisSegmentList.AddLast(s);
                    }
                }
				specialOffset = deltaXThis;
				valueOffset = deltaYThis;
				return ;
			}
			else if (otherEnd < thisStart)
			{
				// fix value at infinity
				((Segment) otherSegmentList.Last).startValue = usedInfinity - deltaYThis;
                while (otherCell != null)
                {
                    ListCell otherSegmentCell = otherCell;
                    otherCell = otherCell.Succ();
                    // Other's end marker becomes a boundary cell with the losing value, and this
                    // line's segments follow after it.
                    double value = (otherCell == null) ? usedInfinity : other.GetValue(otherSegmentCell);

                    if (removeAfterCopy)
                    {
                        otherSegmentList.RemoveCell(otherSegmentCell);
                        if (!useOwnValue)
                        {
                            // modify to match other
                            Segment s = (Segment)otherSegmentCell.Info;
                            s.startValue = value - valueOffset;
                            s.startPosition = other.GetMin(otherSegmentCell) - specialOffset;
                        }
                        copyList.AddLastCell(otherSegmentCell);
                    }
                    else
                    {
                        Segment s = Segment.Create(other.GetMin(otherSegmentCell) - deltaXThis, value - deltaYThis, other.GetSlope(otherSegmentCell));
                        s.cell = copyList.AddLast(s);
                    }
                }
				if (useOwnValue)
				{
					// shift infinity according to new borderline
					while (thisCell != null)
					{
						Segment s = (Segment) thisCell.Info;
						s.startPosition += (specialOffset - other.specialOffset);
						s.startValue += (valueOffset - other.valueOffset);
						thisCell = thisCell.Succ();
					}
				}
				copyList.Splice(thisSegmentList);
				this.segments = copyList;

				specialOffset = deltaXThis;
				valueOffset = deltaYThis;
				return ;
			}
			else
			{
				Segment currentSegment, otherSegment;
				// for clipping in shifted coordinates
				if (Delta(thisStart, otherStart))
				{
					currentSegment = Segment.Create(thisStart, GetValue(thisCell), GetSlope(thisCell));
					otherSegment = Segment.Create(thisStart, other.GetValue(otherCell), other.GetSlope(otherCell));
				}
				else if (thisStart < otherStart)
				{
					// When this line starts earlier and the gap to other's start is at least the
					// distance from other's start to this line's end, the list is walked backwards
					// from the end. Which direction is cheaper is decided by these two distances.
					if (!useOwnValue && Math.Abs(thisStart - otherStart) >= Math.Abs(thisEnd - otherStart))
					{
						// keep the first part of current, move its last part back
						copyList.Splice(thisSegmentList);
						thisCell = copyList.LastCell;

						ListCell endCell = thisCell;
						thisCell = thisCell.Pred();
						copyList.RemoveCell(endCell);
						// Cells at or after otherStart are moved back into this line's list, in
						// order, so that the merge loop below sees them.
						thisSegmentList.AddFirstCell(endCell);

						ListCell first = copyList.FirstCell;
						while (thisCell != first)
						{
							if (GetMin(thisCell) < otherStart)
								break;
							endCell = thisCell;
							thisCell = thisCell.Pred();

							copyList.RemoveCell(endCell);
							thisSegmentList.AddFirstCell(endCell);
						}
						thisCell = endCell;
						ListCell last = copyList.LastCell;
						// currentSegment is a scratch copy in absolute coordinates, clipped to
						// begin where both lines overlap.
						currentSegment = Segment.Create(otherStart, GetValueAt(last, otherStart), GetSlope(last));
					}
					else
					{
						// shift first part of current
                        ListCell endCell = thisCell;
						if (useOwnValue)
						{
                            Segment s = (Segment)endCell.Info;
							s.startPosition += (specialOffset - other.specialOffset);
							s.startValue += (valueOffset - other.valueOffset);
						}
						thisCell = thisCell.Succ();
						thisSegmentList.RemoveCell(endCell);
						copyList.AddLastCell(endCell);

                        ListCell end = thisSegmentList.LastCell;
						while (thisCell != end)
						{
							if (GetMin(thisCell) >= otherStart)
								break;
                            endCell = thisCell;
							if (useOwnValue)
							{
								Segment s = (Segment) endCell.Info;
								s.startPosition += (specialOffset - other.specialOffset);
								s.startValue += (valueOffset - other.valueOffset);
							}
							thisCell = thisCell.Succ();

							thisSegmentList.RemoveCell(endCell);
							copyList.AddLastCell(endCell);
						}
						ListCell last = copyList.LastCell;
                        // When useOwnValue is set, the prefix has already been shifted to other's
                        // offsets, so the value is read with other's offsets.
                        currentSegment = Segment.Create(otherStart, useOwnValue ? other.GetValueAt(last, otherStart) : GetValueAt(last, otherStart), GetSlope(last));
					}
					otherSegment = Segment.Create(other.GetMin(otherCell), other.GetValue(otherCell), other.GetSlope(otherCell));
				}
				else
				{
					// copy first part of other
					ListCell end = otherSegmentList.LastCell;
					while (otherCell != end)
					{
						if (other.GetMin(otherCell) >= thisStart)
							break;
						ListCell otherSegmentCell = otherCell;
						otherCell = otherCell.Succ();
						if (removeAfterCopy)
						{
							otherSegmentList.RemoveCell(otherSegmentCell);
							if (!useOwnValue)
							{
								Segment s = (Segment) otherSegmentCell.Info;
								s.startValue = other.GetValue(otherSegmentCell) - valueOffset;
								s.startPosition = other.GetMin(otherSegmentCell) - specialOffset;
							}
							copyList.AddLastCell(otherSegmentCell);
						}
						else
						{
							Segment s = Segment.Create(other.GetMin(otherSegmentCell) - deltaXThis, other.GetValue(otherSegmentCell) - deltaYThis, other.GetSlope(otherSegmentCell));
							s.cell = copyList.AddLast(s);
						}
					}
					Segment lastCopied = (Segment) copyList.LastCell.Info;
					currentSegment = Segment.Create(thisStart, GetValueAt(thisCell, thisStart), GetSlope(thisCell));
					// The scratch segment for other continues the last copied prefix segment into
					// the overlap. Because the copy was stored relative to deltaXThis and
					// deltaYThis, those offsets are added back.
					otherSegment = Segment.Create(thisStart, lastCopied.GetValueAt(thisStart - deltaXThis) + deltaYThis, GetSlope(lastCopied));
				}
				// The merge loop walks the union of both lines' breakpoints in absolute
				// coordinates, from the later of the two starts.
				double currentEnd = Math.Max(thisStart, otherStart);
                while (thisCell != null && otherCell != null)
                {
                    double currentStart = currentEnd;
                    ListCell thisSegmentCell = null;
                    bool added = false;

                    double thisPos = GetMin(thisCell);
                    // Exact equality is required here: a breakpoint is consumed only when the
                    // sweep reaches it exactly. Otherwise the current piece ends at that
                    // breakpoint.
                    if (thisPos == currentStart)
                    {
                        // push
                        currentSegment.startPosition = currentStart;
                        currentSegment.startValue = GetValue(thisCell);
                        currentSegment.slope = GetSlope(thisCell);
                        thisSegmentCell = thisCell;
                        thisCell = thisCell.Succ();
                        // Consumed cells of this line are detached and may be reused as output
                        // cells, which saves allocations; added marks that the cell is available
                        // for reuse.
                        thisSegmentList.RemoveCell(thisSegmentCell);
                        added = true;
                        // After this line's end marker, the current piece extends to
                        // double.MaxValue and carries the losing value.
                        if (thisCell == null)
                        {
                            currentSegment.startValue = usedInfinity;
                            currentEnd = double.MaxValue;
                        }
                        else
                            currentEnd = this.GetMin(thisCell);
                    }
                    else
                    {
                        currentEnd = thisPos;
                    }

                    double otherPos = other.GetMin(otherCell);
                    if (otherPos == currentStart)
                    {
                        // push
                        otherSegment.startPosition = currentStart;
                        otherSegment.startValue = other.GetValue(otherCell);
                        otherSegment.slope = other.GetSlope(otherCell);

                        // Other's cell is reused only when no cell of this line was consumed at
                        // the same point, and only if it may be taken from other's list.
                        if ( thisSegmentCell == null)
                        {
                            thisSegmentCell = otherCell;
                            otherCell = otherCell.Succ();
                            if (removeAfterCopy)
                            {
                                otherSegmentList.RemoveCell(thisSegmentCell);
                                added = true;
                            }
                        }
                        else
                        {
                            if (removeAfterCopy)
                            {
                                ListCell temp = otherCell;
                                otherCell = otherCell.Succ();
                                otherSegmentList.RemoveCell(temp);
                            }
                            else
                            {
                                otherCell = otherCell.Succ();
                            }
                        }
                        if (otherCell == null)
                        {
                            otherSegment.startValue = usedInfinity;
                            otherSegment.slope = 0;
                        }
                        else
                            currentEnd = Math.Min(currentEnd, other.GetMin(otherCell));
                    }
                    else
                    {
                        currentEnd = Math.Min(currentEnd, otherPos);
                    }

                    // Only one line is left to run out, so the remaining tail is emitted as a
                    // closing segment with the losing value. This is skipped when this line really
                    // extends to double.MaxValue.
                    if (currentEnd == double.MaxValue && thisEnd != double.MaxValue)
                    {
                        Segment segment = (Segment)thisSegmentCell.Info;
                        if (added)
                        {
                            segment.startPosition = currentStart - deltaXThis;
                            segment.startValue = usedInfinity - deltaYThis;
                            segment.slope = 0;
                            copyList.AddLastCell(thisSegmentCell);
                        }
                        else
                        {
                            Segment newSegment = Segment.Create(segment.startPosition, segment.startValue, segment.slope);
                            newSegment.cell = copyList.AddLast(newSegment);
                        }
                    }
                    else
                    {
                        double valueAtCurrentStart = currentSegment.GetValueAt(currentStart);
                        double otherValueAtCurrentStart = otherSegment.GetValueAt(currentStart);
                        double valueAtCurrentEnd = currentSegment.GetValueAt(currentEnd);
                        double otherValueAtCurrentEnd = otherSegment.GetValueAt(currentEnd);

                        bool thisIsBetterAtStart;
                        bool thisIsBetterAtEnd;
                        if (max)
                        {
                            // On equal values this line wins, so ties never switch the envelope to
                            // other.
                            thisIsBetterAtStart = !(valueAtCurrentStart < otherValueAtCurrentStart);
                            thisIsBetterAtEnd = !(valueAtCurrentEnd < otherValueAtCurrentEnd);
                        }
                        else
                        {
                            thisIsBetterAtStart = valueAtCurrentStart <= otherValueAtCurrentStart;
                            thisIsBetterAtEnd = valueAtCurrentEnd <= otherValueAtCurrentEnd;
                        }

                        bool thisIsBetter;
                        if (thisIsBetterAtStart == thisIsBetterAtEnd)
                        {
                            thisIsBetter = thisIsBetterAtStart;
                        }
                        else if (Delta(valueAtCurrentStart, otherValueAtCurrentStart))
                        {
                            thisIsBetter = thisIsBetterAtEnd;
                        }
                        else if (Delta(valueAtCurrentEnd, otherValueAtCurrentEnd))
                        {
                            thisIsBetter = thisIsBetterAtStart;
                        }
                        else
                        {
                            // The pieces cross inside the interval. The current piece is cut at
                            // the crossing, and the next pass of the loop resumes from there with
                            // the other line winning.
                            YPoint intersection = GetIntersectionPoint(currentSegment, otherSegment);
                            if (intersection.X > currentStart)
                            {
                                currentEnd = intersection.X;
                            }
                            thisIsBetter = thisIsBetterAtStart;
                        }

                        double slope = thisIsBetter ? currentSegment.slope : otherSegment.slope;
                        double value = thisIsBetter ? valueAtCurrentStart : otherValueAtCurrentStart;
                        Segment last = copyList.IsEmpty() ? null : (Segment) copyList.Last;
                        // A new output segment is added only if it does not continue the previous
                        // one. For example, a last segment of value 5 with slope 1 at x=0 already
                        // gives 7 at x=2, so an incoming piece with value 7 and slope 1 at x=2 is
                        // absorbed.
                        if (last == null || last.slope != slope || !Delta(last.GetValueAt(currentStart - deltaXThis) + deltaYThis, value))
                        {
                            if (thisSegmentCell != null && added)
                            {
                                Segment segment = (Segment) thisSegmentCell.Info;
                                segment.startPosition = currentStart - deltaXThis;
                                segment.startValue = value - deltaYThis;
                                segment.slope = slope;
                                copyList.AddLastCell(thisSegmentCell);
                            }
                            else
                            {						
                                Segment newSegment = Segment.Create(currentStart - deltaXThis, value - deltaYThis, slope);
                                newSegment.cell = copyList.AddLast(newSegment);
                            }
                        }
                    }
                }
					
                if (thisCell != null)
                {
                    if (!useOwnValue)
                    {
                        // The rest of this line is already in the right coordinate system unless
                        // offsets are switching, so it can be spliced as a whole.
                        copyList.Splice(thisSegmentList);
                    }
                    else
                    {
                        while (thisCell != null)
                        {
                            Segment s = (Segment) thisCell.Info;
                            s.startPosition += (specialOffset - other.specialOffset);
                            s.startValue += (valueOffset - other.valueOffset);
                            ListCell member = thisCell;
                            thisCell = thisCell.Succ();
                            thisSegmentList.RemoveCell(member);
                            copyList.AddLastCell(member);
                        }
                    }
                }

                while (otherCell != null)
                {
                    ListCell member = otherCell;
                    otherCell = otherCell.Succ();
						
                    if (removeAfterCopy)
                    {
                        otherSegmentList.RemoveCell(member);
                        if (!useOwnValue)
                        {
                            Segment s = (Segment) member.Info;
                            // Moved cells of other are rebased from other's offsets to this line's
                            // offsets; the absolute values are preserved.
                            s.startPosition += (other.specialOffset - specialOffset);
                            s.startValue += (other.valueOffset - valueOffset);
                        }
                        copyList.AddLastCell(member);
                    }
                    else
                    {
                        Segment newSegment = Segment.Create(other.GetMin(member) - deltaXThis, other.GetValue(member) - deltaYThis, other.GetSlope(member));
                        newSegment.cell = copyList.AddLast(newSegment);
                    }
                }
				if (useOwnValue)
				{
					specialOffset = other.specialOffset;
					valueOffset = other.valueOffset;
				}
				
				// The lists of both lines may have lost cells to copyList, so the list that was
				// read during the merge must not be used again.
				segments = copyList;
            }
		}
		#endregion
		
		/// <summary> Gets whether the specified values are close to each other according to delta.</summary>
		/// <param name="a">the first value.</param>
		/// <param name="b">the second value.</param>
		/// <returns>true iff the values differ by less than delta</returns>
		private static bool Delta(double a, double b)
		{
			return Math.Abs(a - b) < delta;
		}
		
		private double GetValue(ListCell s)
		{
			return GetValue((Segment) s.Info);
		}
		
		private double GetMin(ListCell s)
		{
			return GetMin((Segment) s.Info);
		}
		
		private double GetSlope(ListCell s)
		{
			return GetSlope((Segment) s.Info);
		}
		
		private double GetMax(ListCell s)
		{
			if (s.Succ() == null)
			{
				throw new ArgumentException("Cell is unbound!");
			}
			return ((Segment) s.Succ().Info).startPosition + specialOffset;
		}
		
		private ListCell GetListCellAt(double position)
		{
			ListCell tmp = segments.FirstCell;
            double currentMin = ((Segment)tmp.Info).startPosition;
            double currentMax = ((Segment)segments.Last).startPosition;
            position -= specialOffset;

			// Null is returned outside [Min, Max]; exactly at Max, the end marker cell is
			// returned.
			if (position < currentMin || position > currentMax)
				return null;
			if (position == currentMax)
				return segments.LastCell;
			double limit = ((Segment) tmp.Succ().Info).startPosition;
			// The returned segment covers [start, next start): a position equal to a breakpoint
			// belongs to the later segment.
			while (position >= limit)
			{
				tmp = tmp.Succ();
				limit = ((Segment) tmp.Succ().Info).startPosition;
			}
			return tmp;
		}
		
		/// <summary> Gets the value of the given segment interval.
		/// 
		/// </summary>
		/// <param name="segment">the segment to determine the value for.
		/// </param>
		/// <returns> the value of the given segment.
		/// </returns>
		public virtual double GetValue(Segment segment)
		{
			return valueOffset + segment.startValue;
		}
		
		/// <summary> Gets the minimum for the given segment interval.
		/// 
		/// </summary>
		/// <param name="segment">the segment to determine the minimum for.
		/// </param>
		/// <returns> the minimum for the given segment.
		/// </returns>
		public virtual double GetMin(Segment segment)
		{
			return segment.startPosition + specialOffset;
		}
		
		/// <summary> Gets the slope of the given segment interval.
		/// 
		/// </summary>
		/// <param name="segment">the segment to determine the value for.
		/// </param>
		/// <returns> the slope of the given segment.
		/// </returns>
		public virtual double GetSlope(Segment segment)
		{
			return segment.slope;
		}
		
		/// <summary> Gets the segment which contains the given position. null is returned if
		/// position lies out of this interval.
		/// 
		/// </summary>
		/// <param name="position">the position to look up the segment for.
		/// </param>
		/// <returns>the segment containing the given position.
		/// </returns>
		public virtual Segment GetSegmentAt(double position)
		{
			ListCell s = GetListCellAt(position);
			if (s == null)
				return null;
			return (Segment) s.Info;
		}
		
		/// <summary> Gets the maximum for the given segment interval.
		/// 
		/// </summary>
		/// <param name="segment">the segment to calculate the maximum for.
		/// </param>
		/// <returns> the maximum for the given segment.
		/// </returns>
		public virtual double GetMax(Segment segment)
		{
			if (segment.cell.Succ() == null)
			{
				throw new ArgumentException("Segment is unbound!");
			}
			return ((Segment) segment.cell.Succ().Info).startPosition + specialOffset;
		}
		
		/// <summary> Gets the first segment of the structure.
		/// This method <u>must</u> be used to get the first segment of this BorderLine and
		/// <u>assumes</u> that the given parameter for other methods of the class is not null;
		/// It is used to allow extension of
		/// class BorderLine.
		/// </summary>
		/// <returns> the first segment of this BorderLine.
		/// </returns>
		public virtual Segment FirstSegment()
		{
			ListCell c = segments.FirstCell;
			if (c == null)
			{
				return null;
			}

			return (Segment)c.Info;
		}
		
		/// <summary> Gets the last segment of the structure.
		/// This method <u>could</u> be used to get the last segment of the structure and
		/// <u>assumes</u> that the given parameter for other methods of the class is not null;
		/// It is used to allow
		/// extension of class BorderLine.
		/// 
		/// </summary>
		/// <returns> the last segment of this BorderLine.
		/// </returns>
		public virtual Segment LastSegment()
		{
			// because there is an infinity segment at the end
			return (Segment) segments.LastCell.Pred().Info;
		}
		
		/// <summary> Gets the previous segment for the given segment.
		/// This method <u>could</u> be used to get the previous segment for the given
		/// segment and <u>assumes</u> that the given parameter for other methods of the class
		/// is not null; It is used to allow extension of class BorderLine.
		/// 
		/// </summary>
		/// <param name="segment">the segment to return the previous one.
		/// </param>
		/// <returns> the previous segment for the given segment.
		/// </returns>
		public virtual Segment Prev(Segment segment)
		{
			if ((segment.cell.Pred()) != null)
			{
				return (Segment) segment.cell.Pred().Info;
			}
			return null;
		}
		
		/// <summary> Gets the next segment for the given segment.
		/// This method <u>could</u> be used to get the next segment for the given
		/// segment and <u>assumes</u> that the given parameter for other methods of the class
		/// is not null; It is used to allow extension of class BorderLine.
		/// 
		/// </summary>
		/// <param name="segment">the segment to return the next one.
		/// </param>
		/// <returns> the next segment for the given segment.
		/// </returns>
		public virtual Segment Next(Segment segment)
		{
			if (segment.cell.Succ() != segments.LastCell)
			{
				return (Segment) segment.cell.Succ().Info;
			}
			return null;
		}

        public virtual double GetMaxValue(double from, double to)
        {
            double min = this.Min, max = this.Max;
            double start = from, end = to;
            if (max > min && end > start)
            {
                double minClip = Math.Max(min, start);
                double maxClip = Math.Min(max, end);
                if (minClip >= maxClip)
                {
                    // An interval that does not overlap the line yields double.MinValue, the
                    // neutral value for a maximum.
                    return double.MinValue;
                }
                double a = minClip;
                Segment current;
                // An interval that starts before this line is clipped to Min, so its first segment
                // is used.
                if (min == start)
                {
                    current = this.FirstSegment();
                }
                else if (min < start)
                {
                    current = this.GetSegmentAt(a);
                }
                else
                {
                    current = this.FirstSegment();
                }
                double value = current.GetValueAt(minClip - specialOffset) + valueOffset;
                // GetMax throws on the end marker, so current must be a real segment here.
                a = this.GetMax(current);

                if (a < maxClip)
                {
                    current = this.Next(current);
                }
                // Within the range, the extremes of each linear piece are at its ends, so only the
                // start and end values of each segment are sampled.
                while (a < maxClip && current != this.segments.Last)
                {
                    value = Math.Max(value, this.GetValue(current));
                    value = Math.Max(value, this.GetValueAt(current, this.GetMax(current)));
                    a = this.GetMax(current);
                    if (a >= maxClip)
                    {
                        break;
                    }
                    current = this.Next(current);
                }
                value = Math.Max(value, current.GetValueAt(maxClip - specialOffset) + valueOffset);
                return value;
            }
            return double.MinValue;
        }

		public virtual double GetMinValue(double from, double to)
        {
            double min = this.Min, max = this.Max;
            double start = from, end = to;
			if (max > min && end > start)
			{
				double minClip = Math.Max(min, start);
				double maxClip = Math.Min(max, end);
				if (minClip >= maxClip)
				{
					// An interval that does not overlap the line yields double.MaxValue, the
					// neutral value for a minimum.
					return double.MaxValue;
				}
				double a = minClip;
				Segment current;
				if (min == start)
				{
					current = this.FirstSegment();
				}
				else if (min < start)
				{
                    current = this.GetSegmentAt(a);
				}
				else
				{
                    current = this.FirstSegment();
				}
				double value = current.GetValueAt(minClip - specialOffset) + valueOffset;
                a = this.GetMax(current);

				if (a < maxClip)
				{
					current = this.Next(current);
				}
				while (a < maxClip && current != this.segments.Last)
				{
                    value = Math.Min(value, this.GetValue(current));
                    value = Math.Min(value, this.GetValueAt(current, this.GetMax(current)));
                    a = this.GetMax(current);
					if (a >= maxClip)
					{
						break;
					}
					current = this.Next(current);
				}
				value = Math.Min(value, current.GetValueAt(maxClip - specialOffset) + valueOffset);
				return value;
			}
			return double.MaxValue;
		}

		/// <summary> Gets the distance between this BorderLine to the given <code>greater</code>. 
		/// The result is the smallest distance of the BorderLines on the intersecting interval.
		/// If the intervals of both <code>BorderLines</code> do not intersect, the maximum 
		/// value is returned
		///
		/// </summary>
		/// <param name="greater">the border line to get the distance to.
		/// </param>
		/// <returns>the smallest distance between the BorderLines or double.MaxValue 
		/// if it does not exist
		/// </returns>
		public virtual double GetDistanceTo(BorderLine greater)
		{
			double thisMin = Min, 
			greaterMin = greater.Min,
			thisMax = Max,
			greaterMax = greater.Max;
			if (thisMax > thisMin && greaterMax > greaterMin)
			{
				double minClip = Math.Max(thisMin, greaterMin);
				double maxClip = Math.Min(thisMax, greaterMax);
				if (minClip >= maxClip)
				{
					return double.MaxValue;
				}
				double a = minClip;
				Segment currentThis, currentGreater;
				if (thisMin == greaterMin)
				{
					currentThis = this.FirstSegment();
					currentGreater = greater.FirstSegment();
				}
				else if (thisMin < greaterMin)
				{
					currentThis = this.GetSegmentAt(a);
					currentGreater = greater.FirstSegment();
				}
				else
				{
				    currentThis = this.FirstSegment();
					currentGreater = greater.GetSegmentAt(a);
				}

				double value = double.MaxValue;
				// Both lines are walked together from breakpoint to breakpoint; the distance of
				// two linear pieces is smallest at an interval end, so only breakpoints are
				// sampled.
				while (a < maxClip)
				{
					value = Math.Min(value, greater.GetValueAt(currentGreater, a) - this.GetValueAt(currentThis, a));
					if (greater.GetMax(currentGreater) < this.GetMax(currentThis))
					{
						a = greater.GetMax(currentGreater);
						value = Math.Min(value, greater.GetValueAt(currentGreater, a) - this.GetValueAt(currentThis, a));
						if (a < maxClip)
							currentGreater = greater.Next(currentGreater);
					}
					else
					{
						a = this.GetMax(currentThis);
						value = Math.Min(value, greater.GetValueAt(currentGreater, a) - this.GetValueAt(currentThis, a));
						if (a < maxClip)
							currentThis = this.Next(currentThis);
					}
				}
				value = Math.Min(value, greater.GetValueAt(currentGreater, a) - this.GetValueAt(currentThis, a));

				return value;
			}
			else if (thisMax == thisMin && greaterMax >= thisMax && greaterMin <= thisMax)
			{
                return greater.GetValueAt(thisMin) - GetValueAt(thisMax);
			}
			else if (greaterMax == greaterMin && thisMax >= greaterMin && thisMin <= greaterMax)
			{
                return greater.GetValueAt(greaterMin) - GetValueAt(greaterMin);
			}
			else
			{
				return double.MaxValue;
			}
		}
		
		/// <summary> Gets a String representation of this border line.
		/// </summary>
		/// <returns>the String representation of this border line.
		/// </returns>
		public override System.String ToString()
		{
			System.Text.StringBuilder buf = new System.Text.StringBuilder(segments.Count * 20);
            for (Segment s = (Segment)segments.First; s != null; s = Next(s))
			{
				buf.Append("Segment [").Append((s.startPosition + specialOffset).ToString()).Append(" - ").Append((s.End + specialOffset)).Append("], value=").Append((s.startValue + valueOffset)).Append(", slope=").Append(s.slope);
			}
			return buf.ToString();
		}
		
        private static double GetExtremeValue(Segment segment, bool ascending)
		{
			// For a rising segment the high end is at its end, and for a falling segment the high
			// end is at its start; ascending chooses which of the two is returned.
			if (segment.slope != 0 && ascending == (segment.slope > 0))
				return segment.GetValueAt(segment.End);
			return segment.startValue;
		}
		
		private static YList Merge(YList list1, YList list2)
		{
			YList result = new YList();
			while (!list1.IsEmpty())
			{
				if (list2.IsEmpty())
					break;
				SweepEvent sweepEvent = (SweepEvent) list1.First;
				SweepEvent otherEvent = (SweepEvent) list2.First;
				if (sweepEvent.position <= otherEvent.position)
				{
					result.Add(list1.Pop());
				}
				else
				{
					result.Add(list2.Pop());
				}
			}
			if (!list1.IsEmpty())
			{
				result.Splice(list1);
			}
			else if (!list2.IsEmpty())
			{
				result.Splice(list2);
			}
			return result;
		}

		/// <summary> Grows (shrinks) this border line by moving the start of each segment
		/// by toMin to the left and the end of each segment by toMax to the right.
		/// </summary>
		/// <param name="toMin">the amount by which each segment start is moved.</param>
		/// <param name="toMax">the amount by which each segment end is moved.</param>
		/// <param name="positive">whether overlapping segments keep their maximum or their minimum value.</param>
		#region Metric
		public virtual void Grow(double toMin, double toMax, bool positive)
		{
			YList startList = new YList(), endList = new YList();
			for (ListCell cell = segments.FirstCell; cell != null; cell = cell.Succ())
			{
                // The last cell is only the end marker and carries no value, so it produces no
                // sweep events.
                if (cell.Succ() == null)
                {
                    break;
                }
                
                Segment segment = (Segment)cell.Info;
                // Each segment is reduced to one constant bound, its highest value when positive
                // is true and its lowest otherwise, so the grown border line is built from flat
                // segments only.
                BoundValue bound = new BoundValue(GetExtremeValue(segment, positive));

                // Infinite sentinels at either end are kept as they are, because subtracting toMin
                // from double.MinValue or double.MaxValue would leave the value unchanged or push
                // a finite start past the sentinel; only finite starts move left by toMin.
                double value = segment.startPosition == double.MinValue || segment.startPosition == double.MaxValue ? segment.startPosition : segment.startPosition - toMin;
                startList.Add(new SweepEvent(value, 0, bound));
                double end = segment.End;
                // The open end of the final real segment stays at double.MaxValue; every finite
                // end moves right by toMax, so toMin=2 and toMax=3 turn a segment [10,20) into
                // [8,23).
                double valueEnd = end == double.MaxValue ? end : end + toMax;
                endList.Add(new SweepEvent(valueEnd, 1, bound));
			}
			// Start and end events are merged in position order; for equal positions the start
			// event comes first, because Merge takes from the first list on ties. At a position
			// where one bound ends and another begins, both are therefore briefly active.
			YList merged = Merge(startList, endList);
			ActiveSet sweepList = new ActiveSet(positive);
            // The sweep starts at the earliest start position, which is the grown Min.
            double position = ((SweepEvent)merged.First).position;
            Segment last = null;
            ListCell lastCell = segments.FirstCell;
			for (IToggleable it = merged.GetForwardIterator(); it.IsEnabled(); )
			{
				SweepEvent sweepEvent = (SweepEvent) it.GetValue();
                // A new flat segment is written only when the sweep moves past a distinct
                // position, so all events at the same position are applied before the extreme
                // value is sampled.
                if (position != sweepEvent.position)
				{
					double value = sweepList.GetExtreme();
                    // Adjacent ranges with an equal extreme value are coalesced into one segment
                    // instead of producing a new cell.
                    if (last == null || last.startValue != value)
					{
						// Existing cells are reused in order to avoid allocations; new cells are
						// appended only when the sweep yields more pieces than the list already
						// holds.
						if (lastCell == null)
						{
							last = new Segment(position, value, 0.0D);
							last.cell = segments.AddLast(last);
						}
						else
						{
							last = (Segment) lastCell.Info;
							last.startPosition = position;
							last.startValue = value;
							last.slope = 0D;
							lastCell = lastCell.Succ();
						}
					}
					position = sweepEvent.position;
				}
				if (sweepEvent.IsStart())
					sweepList.AddActive(sweepEvent.bound);
				else
					sweepList.RemoveActive(sweepEvent.bound);
			}
			// Cells left over from the old list after the last reused segment are removed, so that
			// only the new pieces and the end marker follow.
			while (last != null)
			{
				if (last.cell.Succ() == null)
				{
					break;
				}
                segments.RemoveCell(last.cell.Succ());
			}
			// The final sweep position becomes the new end marker, with value 0 and slope 0, as in
			// the constructors.
			Segment infinity = new Segment(position, 0.0D, 0.0D);
			infinity.cell = segments.AddLast(infinity);
		}
		private class BoundValue
		{
			internal readonly double value;
			internal ListCell activeCell;
			internal BoundValue(double value)
			{
				this.value = value;
			}
		}
		private class SweepEvent : System.IComparable
		{
			internal const sbyte Start = 0;
			internal const sbyte End = 1;
			internal readonly double position;
			private readonly sbyte type;
			internal readonly BoundValue bound;
			
            internal SweepEvent(double position, sbyte type, BoundValue bound)
            {
                this.position = position;
                this.type = type;
                this.bound = bound;
            }
			
			internal virtual bool IsStart()
			{
				return this.type == Start;
			}
			
			public virtual int CompareTo(object target)
			{
				SweepEvent sweepEvent = (SweepEvent) target;
				return Comparers.Compare(position, sweepEvent.position);
			}
		}
		private class ActiveSet
		{
			private readonly YList regardList;
			private readonly bool ascending;
			
            internal ActiveSet(bool ascending)
            {
                this.regardList = new YList();
                this.ascending = ascending;
            }
			
			internal virtual void AddActive(BoundValue bound)
			{
				bound.activeCell = regardList.AddLast(bound);
			}
			internal virtual void RemoveActive(BoundValue bound)
			{
				regardList.RemoveCell(bound.activeCell);
			}
			
			internal virtual double GetExtreme()
			{
                double value = ascending ? double.MinValue : double.MaxValue;
                for (ListCell it = regardList.FirstCell; it != null; it = it.Succ())
				{
					BoundValue bound = (BoundValue) it.Info;
					if ((ascending && bound.value > value) || (!ascending && bound.value < value))
						value = bound.value;
				}
				return value;
			}
		}
		#endregion

        /// <summary>
        /// Gets the intersection point of the lines through the two given segments.
        /// Returns null if the segments are parallel or if they do not meet at or after the
        /// later of their start positions (unless one of them is horizontal).
        /// </summary>
        /// <param name="first">the first segment.</param>
        /// <param name="second">the second segment.</param>
        /// <returns>the intersection point or null.</returns>
        private static YPoint GetIntersectionPoint(Segment first, Segment second)
        {
            if (first.slope == second.slope)
            {
                return null;
            }
            double intersectionX;
            if (first.slope == 0)
            {
                double intersectionY = first.startValue;
                double min = second.startPosition;
                double value = second.startValue;
                double slope = second.slope;
                // The intersection with a horizontal line is computed without regard to segment
                // bounds, so the crossing may lie before either segment's start.
                intersectionX = min + (intersectionY - value) / slope;
                return new YPoint(intersectionX, intersectionY);
            }
            if (second.slope == 0)
            {
                double intersectionY2 = second.startValue;
                double min2 = first.startPosition;
                double value2 = first.startValue;
                double slope2 = first.slope;
                intersectionX = min2 + (intersectionY2 - value2) / slope2;
                return new YPoint(intersectionX, intersectionY2);
            }
            double positionStart = Math.Max(first.startPosition, second.startPosition);
            double valueAtPosStart = first.GetValueAt(positionStart);
            double valueDiffAtPosStart = second.GetValueAt(positionStart) - valueAtPosStart;
            double slopeDiff = first.slope - second.slope;
            if (valueDiffAtPosStart == 0)
            {
                return new YPoint(positionStart, valueAtPosStart);
            }
            // When the gap at the common start would only grow, there is no crossing ahead and
            // null is returned.
            if (valueDiffAtPosStart * slopeDiff <= 0f)
            {
                return null;
            }
            intersectionX = positionStart + valueDiffAtPosStart / slopeDiff;
            return new YPoint(intersectionX, first.GetValueAt(intersectionX));
        }
        public class Segment
        {
            internal double startValue;
            internal ListCell cell;
            internal double startPosition;
            internal double slope;
            internal Segment(double position, double value, double slope)
            {
                this.startPosition = position;
                this.startValue = value;
                this.slope = slope;
            }
            public virtual double GetValueAt(double position)
            {
                // The start value is returned exactly at the start position, so breakpoint values
                // are not changed by rounding, even for infinite slopes or positions.
                if (position == startPosition)
                {
                    return startValue;
                }
                if (slope != 0)
                {
                    double temp = position - startPosition;
                    return startValue + (temp * slope);
                }
                return startValue;
            }
            internal static Segment Create(double position, double value, double slope)
            {
                return new Segment(position, value, slope);
            }
            public virtual double End
            {
                get
                {
                    ListCell test = cell.Succ();
                    if (test == null)
                    {
                        return double.MaxValue;
                    }
                    return ((Segment)test.Info).startPosition;
                }
            }
            public Segment Prev()
            {
                ListCell test = cell.Pred();
                if (test != null)
                {
                   return (Segment)test.Info;
                }
                return null;
            }
            public Segment Next()
            {
                ListCell test = cell.Succ();
                // The end marker is never returned as a next segment.
                if (test != null && test.Succ() != null)
                {
                    return (Segment) test.Info;
                }
                return null;
            }
            public override System.String ToString()
            {
                return "Segment [" + startPosition + " - " + End + "], value=" + startValue + ", slope=" + slope;
            }
        }
	}
}
