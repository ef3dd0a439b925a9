/*
 * Holds per-partition routing state: a map from cells to caller-supplied values, rectangular
 * bounds, lazily created sets of blocked cells, reserved cells and nodes, a rank map, a suppressed
 * flag and start and end cells. Ranks are stored against each cell's mapped value rather than the
 * cell itself, so cells mapped to the same value share a rank. ResetState clears the sets, ranks,
 * bounds and endpoints but keeps the cell values, Level and the suppressed flag.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout.Router.Polyline;

internal class PartitionCellState
{
	internal int Level;

	private HashMap cellValues;

	private double leftBound;

	private double rightBound;

	private double topBound;

	private double bottomBound;

	private HashSet blockedCells;

	private HashSet nodes;

	private HashSet reservedCells;

	/// <summary>
	/// Stays null until the first rank is set; whether it is null drives GetCellRank,
	/// IsPreRoutingEnabled and HasFailed.
	/// </summary>
	private IDataMap ranks;

	private bool suppressed;

	private PartitionCell startCell;

	private PartitionCell endCell;

	public virtual void SetCellValue(PartitionCell cell, object value)
	{
		cellValues[cell] = value;
	}

	public virtual object GetCellValue(PartitionCell cell)
	{
		return cellValues[cell];
	}

	/// <summary>
	/// ResetState does not touch this map, so cell values survive a reset unless this is called.
	/// </summary>
	public virtual void ResetCellValues()
	{
		cellValues = new HashMap();
	}

	public virtual PartitionCell StartCell
	{
		get
		{
			return startCell;
		}
		set
		{
			startCell = value;
		}
	}

	public virtual PartitionCell EndCell
	{
		get
		{
			return endCell;
		}
		set
		{
			endCell = value;
		}
	}

	public virtual bool IsSuppressed
	{
		get
		{
			return suppressed;
		}
		set
		{
			suppressed = value;
		}
	}

	public virtual void ResetState()
	{
		blockedCells = null;
		nodes = null;
		ranks = null;
		reservedCells = null;
		leftBound = 0.0;
		rightBound = 0.0;
		topBound = 0.0;
		bottomBound = 0.0;
		startCell = null;
		endCell = null;
	}

	public virtual double LeftBound
	{
		get
		{
			return leftBound;
		}
		set
		{
			leftBound = value;
		}
	}

	public virtual double RightBound
	{
		get
		{
			return rightBound;
		}
		set
		{
			rightBound = value;
		}
	}

	public virtual double TopBound
	{
		get
		{
			return topBound;
		}
		set
		{
			topBound = value;
		}
	}

	public virtual double BottomBound
	{
		get
		{
			return bottomBound;
		}
		set
		{
			bottomBound = value;
		}
	}

	public virtual void AddBlockedCell(PartitionCell cell)
	{
		// Created on first add, so HasBlockedCells reports whether any cell was blocked since the
		// last reset, not whether the set is non-empty.
		if (blockedCells == null)
		{
			blockedCells = new HashSet();
		}
		blockedCells.TryAdd(cell);
	}

	public virtual bool IsCellBlocked(PartitionCell cell)
	{
		if (blockedCells != null)
		{
			return blockedCells.Contains(cell);
		}
		return false;
	}

	public virtual bool HasBlockedCells()
	{
		return blockedCells != null;
	}

	public virtual void AddReservedCell(PartitionCell cell)
	{
		if (reservedCells == null)
		{
			reservedCells = new HashSet();
		}
		reservedCells.TryAdd(cell);
	}

	public virtual bool IsCellReserved(PartitionCell cell)
	{
		if (reservedCells != null)
		{
			return reservedCells.Contains(cell);
		}
		return false;
	}

	public virtual bool HasReservedCells()
	{
		return reservedCells != null;
	}

	public virtual void AddNode(Node node)
	{
		if (nodes == null)
		{
			nodes = new HashSet();
		}
		nodes.TryAdd(node);
	}

	public virtual bool ContainsNode(Node node)
	{
		if (nodes != null)
		{
			return nodes.Contains(node);
		}
		return false;
	}

	public virtual void SetCellRank(PartitionCell cell, int rank)
	{
		// Ranks are keyed by the cell's mapped value, not the cell.
		object key = cellValues[cell];
		SetObjectRank(key, rank);
	}

	public virtual void SetObjectRank(object value, int rank)
	{
		if (ranks == null)
		{
			ranks = zaldaNia.Algorithms.Util.Maps.CreateHashedDataMap();
		}
		ranks.SetInt(value, rank);
	}

	public virtual int GetCellRank(PartitionCell cell)
	{
		// Returns 0 when suppressed or no rank was ever set; once ranks exist, an unranked value
		// gets 1. For example, after only SetCellRank(a, 3), a gives 3 and a cell with another
		// value gives 1.
		if (!suppressed && ranks != null)
		{
			object key = cellValues[cell];
			if (ranks.Get(key) != null)
			{
				return ranks.GetInt(key);
			}
			return 1;
		}
		return 0;
	}

	public virtual bool HasPositiveRank(PartitionCell cell)
	{
		// GetCellRank already yields 0 when suppressed, so this check only short-circuits.
		return !IsSuppressed && GetCellRank(cell) > 0;
	}

	internal static PartitionCellState Clone(PartitionCellState source)
	{
		// Bounds, ranks and start and end cells are not set here, so the clone has zero bounds, no
		// endpoints, and IsPreRoutingEnabled false until ranks are set.
		return new PartitionCellState
		{
			cellValues = ((source.cellValues != null) ? new HashMap(source.cellValues) : null),
			Level = source.Level,
			suppressed = source.suppressed,
			blockedCells = ((source.blockedCells != null) ? new HashSet(source.blockedCells) : null),
			reservedCells = ((source.reservedCells != null) ? new HashSet(source.reservedCells) : null),
			nodes = ((source.nodes != null) ? new HashSet(source.nodes) : null)
		};
	}

	/// <summary>Whether pre-routing ran for the current request and ranked a corridor of cells.</summary>
	public virtual bool IsPreRoutingEnabled()
	{
		return !suppressed && ranks != null;
	}

	/// <summary>IsSuppressed, under the name PreRouter asks by.</summary>
	public virtual bool IsPreRoutingSuppressed()
	{
		return IsSuppressed;
	}

	/// <summary>Whether pre-routing ran for the current request but found no corridor.</summary>
	public virtual bool HasFailed()
	{
		return !suppressed && startCell != null && ranks == null;
	}

	/// <summary>The number of cells that pre-routing reserved for the current request.</summary>
	public virtual int GetReservedCellCount()
	{
		return reservedCells != null ? reservedCells.Count : 0;
	}

	public PartitionCellState()
	{
		// Created up front so GetCellValue and SetCellRank have a map before any ResetCellValues
		// call.
		cellValues = new HashMap();
	}
}
