using System;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Utils.Annotations;

namespace zaldaNia.Layout.Router.Polyline
{
	/// <summary>
	/// This class represents all knowledge about a path across a single partition cell.
	/// </summary>
	public class CellEntrance
	{
		/// <summary>
		/// Internal routing state that the router reads and writes directly. The copy constructor
		/// does not copy marked, linkedEntrance, locationMap, pendingSegments or fallBackQueueInfo.
		/// </summary>
		internal bool marked;
		internal ObjectArrayList entranceSegments;
		internal KeyedBinaryHeap.HeapNode routeState;
		internal CellEntrance linkedEntrance;
		internal HashMap locationMap;
		internal ObjectArrayList pendingSegments;
		
		
		/// <summary>
		/// Create a new instance for the given cell at the given position.
		/// </summary>
		/// <param name="cell">the partition grid cell that is entered</param>
		public CellEntrance([NotNull] PartitionCell cell)
		{
			this.cell = cell;
		}
		
		
		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="other">an instance to copy all fields from</param>
		public CellEntrance([NotNull] CellEntrance other):this(other.cell)
		{
			this.predecessor = other.predecessor;
			this.enterInterval = other.enterInterval;
			this.enterDirection = other.enterDirection;
			this.inQueue = other.inQueue;
			this.costs = other.costs;
			this.heuristicCosts = other.heuristicCosts;
			this.entranceSegments = other.entranceSegments;
			this.routeState = other.routeState;
			this.targetActive = other.targetActive;
			this.realizedBends = other.realizedBends;
			this.edgeCellInfo = other.edgeCellInfo;
		}
		
		/// <summary>
		/// <see cref="System.Object.ToString()"/>
		/// </summary>
		public override string ToString()
		{
			// Throws if cell is null, because the constructor does not check its argument.
			return "cellRect: " + this.cell.Id + 
				"\ndirection: " + (this.enterDirection != null ? this.enterDirection.ToString() : null) +
				"\ninterval: " + (this.enterInterval == null ? "-" : this.enterInterval.Range.ToString()) +
				"\ncosts: " + this.costs + "\n";
		}
		
		/// <summary>
		/// Gets the partition grid cell that this entrance uses.
		/// </summary>
		public virtual PartitionCell Cell
		{
			get
			{
				return this.cell;
			}			
		}
		
		/// <summary>
		/// Gets or sets the previous entrance for this entrance's cell.
		/// </summary>
		public virtual CellEntrance PreviousEntrance
		{
			get
			{
				return this.predecessor;
			}
			set
			{
				this.predecessor = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the interval for entering the grid cell.
		/// </summary>
		public virtual OrthogonalInterval EnterInterval
		{
			get
			{
				return this.enterInterval;
			}
			set
			{
				this.enterInterval = value;
			}
		}
		
		
		/// <summary>
		/// Gets or sets the direction that leads to this grid cell.
		/// </summary>
		public virtual Direction EnterDirection
		{
			get
			{
				return this.enterDirection;
			}
			set
			{
				this.enterDirection = value;
			}
		}
		
		internal virtual bool IsInQueue()
		{
			return this.inQueue;
		}
		
		internal virtual void  SetInQueue(bool inQueue)
		{
			this.inQueue = inQueue;
		}
		
		/// <summary>
		/// Gets or sets the costs to reach this grid cell.
		/// </summary>
		public virtual double Costs
		{
			get
			{
				return this.costs;
			}
			set
			{
				// Both cost values must be zero or more. Negative input throws and keeps the old
				// value.
				if (value < 0)
				{
					throw new System.ArgumentException("Costs must be non-negative: " + value);
				}
				this.costs = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the heuristic costs for using the given grid cell.
		/// </summary>
		public virtual double HeuristicCosts
		{
			get
			{
				return this.heuristicCosts;
			}
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException("Costs must be non-negative: " + value);
				}
				this.heuristicCosts = value;
			}
		}
		
		internal virtual bool IsTargetActive()
		{
			return this.targetActive;
		}
		
		internal virtual void  SetTargetActive(bool targetActive)
		{
			this.targetActive = targetActive;
		}
		
		internal virtual OrthogonalInterval GetClosestEnterInterval()
		{
			return enterIntervalClosestToSource;
		}
		
		internal virtual void  SetClosestEnterInterval(OrthogonalInterval closestEnterInterval)
		{
			this.enterIntervalClosestToSource = closestEnterInterval;
		}
		
		internal virtual bool HasRealizedBends()
		{
			return this.realizedBends;
		}
		
		internal virtual void  SetRealizedBends(bool hasRealizedBends)
		{
			this.realizedBends = hasRealizedBends;
		}
		
		internal virtual System.Object GetFallBackQueueInfo()
		{
			return this.fallBackQueueInfo;
		}
		
		/// <summary>
		/// Holds arbitrary data while a queue is in use. The copy constructor does not carry it
		/// over.
		/// </summary>
		internal virtual void  SetFallBackQueueInfo(System.Object fallBackQueueInfo)
		{
			this.fallBackQueueInfo = fallBackQueueInfo;
		}
		
		/// <summary>
		/// Gets or sets the predecessor EdgeCellInfo-instance.
		/// </summary>
		public virtual EdgeCellInfo PreviousEdgeCellInfo
		{
			get
			{
				return this.edgeCellInfo;
			}
			set
			{
				this.edgeCellInfo = value;
			}
		}
		
		
		
		/// <summary>
		/// The corresponding partition grid cell.
		/// </summary>
		private PartitionCell cell;
		/// <summary>
		/// The entrance associated with the preceding grid cell (if any).
		/// </summary>
		private CellEntrance predecessor;
		/// <summary>
		/// The interval for entering this grid cell.
		/// </summary>
		private OrthogonalInterval enterInterval;
		/// <summary>
		/// The direction that leads to this grid cell.
		/// </summary>
		private Direction enterDirection;
		/// <summary>
		/// Flag whether we are already in the queue.
		/// </summary>
		private bool inQueue;
		/// <summary>
		/// Costs so far.
		/// </summary>
		private double costs;
		/// <summary>
		/// Heuristic costs to the end of the path. Needed for A* search.
		/// </summary>
		private double heuristicCosts;
		
		private bool targetActive;
		
		/// <summary>
		/// The interval closest to the source port grid cell.
		/// </summary>
		private OrthogonalInterval enterIntervalClosestToSource;
		
		private bool realizedBends;
		
		
		/// <summary>
		/// the info for the predecessor edge-cell-info
		/// </summary>
		private EdgeCellInfo edgeCellInfo;
		
		/// <summary>
		/// information that is stored temporarily while a queue is being used
		/// </summary>
		private System.Object fallBackQueueInfo;
	}
}
