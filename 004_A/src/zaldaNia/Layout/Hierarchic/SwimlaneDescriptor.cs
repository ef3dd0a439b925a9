using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grid;


namespace zaldaNia.Layout.Hierarchic
{
	/// A descriptor class to configure a certain swimlane.
	public class SwimlaneDescriptor: IComparable, Comparers.IOrderedComparer
	{
		/// <summary>
		/// Lane index range occupied by this descriptor within one row; a lane that spans a single
		/// index has equal min and max.
		/// </summary>
		internal class MinMaxSwimlaneIndex
		{
			private readonly int minIndex;
			private readonly int maxIndex;

			public virtual int GetMaxIndex()
			{
				return maxIndex;
			}

			public virtual int GetMinIndex()
			{
				return minIndex;
			}

			internal MinMaxSwimlaneIndex(int minIndex, int maxIndex)
			{
				this.minIndex = minIndex;
				this.maxIndex = maxIndex;
			}
		}


		/// <summary>
		/// Indexed by RowDescriptor.Index; entries may be null, in which case the computed lane
		/// index is used as both bounds.
		/// </summary>
		private SwimlaneDescriptor.MinMaxSwimlaneIndex[] row2MinMaxSwimlaneIndex = null;
		private double minimumLaneWidth = 0;
		private double leftLaneInset = 0;
		private double rightLaneInset = 0;
		private double computedLaneWidth = 0;
		private double computedLanePosition = 0;
		private double laneTightness = 0;
		/// <summary>
		/// Stays -1 until the layout assigns this descriptor to a lane; callers treat a negative
		/// value as "not placed".
		/// </summary>
		private int computedLaneIndex = -1;
		private bool indexFixed = true;
		private object clientObject = null;
		private IComparer<object> comparer = null;


		/// Creates a new instance for the given swimlane.
		/// The client object determines how the swimlane content is related to the other swimlanes.
		/// It must be comparable; otherwise a comparator has to be given explicitly via the other constructor.
		public SwimlaneDescriptor(IComparable clientObject)
		{
			if (clientObject == null)
			{
				throw new System.ArgumentException();
			}
			this.clientObject = clientObject;
			comparer = null;
		}

		/// Creates a new instance for the given swimlane.
		/// The client object determines how the swimlane content is related to the other swimlanes.
		/// If a comparator is used, the client object may be of any type.
		/// The comparator is used to compare two client objects.
		public SwimlaneDescriptor(object clientObject, IComparer<object> comparator)
		{
			if (clientObject == null)
			{
				throw new System.ArgumentException();
			}
			// Without a comparator, CompareTo casts the client object to IComparable, so a
			// non-comparable object is rejected here rather than failing later during sorting.
			if (!(clientObject is IComparable) && comparator == null)
			{
				throw new System.ArgumentException();
			}
			this.clientObject = clientObject;
			comparer = comparator;
		}

		internal virtual SwimlaneDescriptor.MinMaxSwimlaneIndex[] GetRow2MinMaxSwimlaneIndex()
		{
			return row2MinMaxSwimlaneIndex;
		}

		internal virtual void SetRow2MinMaxSwimlaneIndex(SwimlaneDescriptor.MinMaxSwimlaneIndex[] row2MinMaxSwimlaneIndex)
		{
			this.row2MinMaxSwimlaneIndex = row2MinMaxSwimlaneIndex;
		}

		/// Determines whether the position of the swimlane is fixed or is usable for rearranging lanes
		/// to minimize edge crossings, if possible.
		/// True (default) if the lane's position is fixed, meaning,
		/// the actual position of swimlanes is exactly the
		/// sequential order it appears in the list of swimlane descriptors.
		public virtual bool IndexFixed
		{
			get { return indexFixed; }
			set { indexFixed = value; }
		}

		/// Gets or sets the underlying client object for this swimlane.
		public virtual object ClientObject
		{
			get { return clientObject; }
			set
			{
				// Keeps the same rule as the constructor: once no comparator is set, every client
				// object must be comparable.
				if (Comparer == null && !(value is IComparable))
				{
					throw new System.ArgumentException("Object must be Comparable if no comparator is set!");
				}
				clientObject = value;
			}
		}

		/// Specifies how directly nodes in this lane and its neighboring lanes are
		/// related to each other.
		/// The tightness value (default 0).
		public virtual double LaneTightness
		{
			get { return laneTightness; }
			set
			{
				// Both ends are inclusive, so 0 and 1 are accepted.
				if (value < 0 || value > 1)
				{
					throw new System.ArgumentException("Tightness value should lie within [0,1] interval: " + value);
				}
				laneTightness = value;
			}
		}

		/// Gets or sets the client data comparator for clustering lanes to swimlanes.
		/// Throws an ArgumentException if the given comparator is null.
		public virtual IComparer<object> Comparer
		{
			get { return comparer; }
			set
			{
				// The comparator can never be reset to null through this setter, so once set,
				// client objects of any type stay valid.
				if (value == null)
				{
					throw new System.ArgumentException("The given comparator is null");
				}
				comparer = value;
			}
		}

		/// Gets or sets the minimum lane width for nodes in this swimlane.
		/// Throws an ArgumentException if the given value is negative.
		public virtual double MinimumLaneWidth
		{
			get { return minimumLaneWidth; }
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				minimumLaneWidth = value;
			}
		}
		/// Gets or sets the left lane inset for nodes mapped to this swimlane.
		/// Throws an ArgumentException if the given value is negative.
		public virtual double LeftLaneInset
		{
			get { return leftLaneInset; }
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				leftLaneInset = value;
			}
		}
		/// Gets or sets the right lane inset for nodes mapped to this swimlane.
		/// Throws an ArgumentException if the given value is negative.
		public virtual double RightLaneInset
		{
			get { return rightLaneInset; }
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				rightLaneInset = value;
			}
		}

		internal virtual void SetComputedLanePosition(double position)
		{
			this.computedLanePosition = position;
		}

		/// Determines the position of the lane in the final laid out graph.
		public virtual double ComputedLanePosition
		{
			get { return computedLanePosition; }
		}

		internal virtual void SetComputedLaneWidth(double width)
		{
			this.computedLaneWidth = width;
		}

		/// Determines the width of the lane in the final laid out graph.
		public virtual double ComputedLaneWidth
		{
			get { return computedLaneWidth; }
		}

		internal virtual void SetComputedLaneIndex(int index)
		{
			computedLaneIndex = index;
		}

		internal virtual SwimlaneDescriptor.MinMaxSwimlaneIndex GetMinMaxSwimlaneIndex(RowDescriptor rowDescriptor)
		{
			// Falls back to a single-index range when there is no row, no per-row table, the row
			// index is past the table's end, or the entry is null.
			if (rowDescriptor != null && row2MinMaxSwimlaneIndex != null)
			{
				if (rowDescriptor.Index < row2MinMaxSwimlaneIndex.Length && row2MinMaxSwimlaneIndex[rowDescriptor.Index] != null)
				{
					return row2MinMaxSwimlaneIndex[rowDescriptor.Index];
				}
			}
			int i = ComputedLaneIndex;
			return new SwimlaneDescriptor.MinMaxSwimlaneIndex(i, i);
		}

		/// Determines the final positional index of this swimlane in the list of generated swimlanes
		/// within the final laid out graph.
		/// -1 if the descriptor is not assigned to a lane, 0-based index otherwise.
		public virtual int ComputedLaneIndex
		{
			get { return computedLaneIndex; }
		}
		// target must be a SwimlaneDescriptor and compared by content
		public virtual int CompareTo(object target)
		{
			SwimlaneDescriptor other = (SwimlaneDescriptor) target;
			IComparer<object> comparer = this.Comparer;
			if (comparer == null)
			{
				return ((IComparable) this.ClientObject).CompareTo(other.ClientObject);
			}
			return comparer.Compare(this.ClientObject, other.ClientObject);
		}
	}
}
