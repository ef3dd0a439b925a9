using System;
using System.Collections;
using System.Collections.Generic;

using ygm = zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// One of the cells of a <see cref="IPartition"/> that subdivides the surface where
  /// edges can be routed.
  /// </summary>
  public class PartitionCell
  {
    private static int idCounter;

    private readonly int id;

    private readonly IPartition pg;
    private readonly HashMap data;
    private readonly ygm.YRectangle bounds;

    /// <summary>
    /// Eight side costs, indexed by callers; an index outside 0 to 7 throws.
    /// </summary>
    private readonly double[] cost = new double[8];
    private CellSegmentManager segmentManager;

    private HashMap neighborInfo;

    private PreRouter.RoutingCell routingGraphCell;

    /// <summary>
    /// Creates a new partition cell using the given parameters.
    /// </summary>
    /// <param name="bounds">The bounding rectangle of a partition cell</param>
    /// <param name="partition">The obstaclePartition of the graph the partition cell belongs to</param>
    public PartitionCell(ygm.YRectangle bounds, IPartition partition)
    {
      this.bounds = bounds;
      // Ids come from a static counter shared by all cells and are unique only until
      // ResetIdCounter is called; the counter is not synchronized.
      id = idCounter++;
      pg = partition;
      data = new HashMap();
    }

    /// <summary>
    /// Creates a new partition cell using the given parameters. 
    /// </summary>
    public PartitionCell(double minX, double minY, double width, double height, IPartition partition)
      : this(new ygm.YRectangle(minX, minY, width, height), partition)
    {
    }

    /// <summary>
    /// Maps additional data to this cell. Already mapped extra data might be replaced. 
    /// </summary>
    public virtual object PutData(object key, object data)
    {
      // Returns the new data, not the value that was replaced.
      return this.data[key] = data;
    }

    /// <summary>
    /// Returns the data element associated with <code>key</code>. 
    /// </summary>
    public virtual object GetData(object key)
    {
      return data[key];
    }

    /// <summary>
    /// Removes the data element mapped by <code>key</code> from this
    /// partition. 
    /// </summary>
    public virtual object RemoveData(object key)
    {
      return data.RemoveKey(key);
    }

    /// <summary>
    /// Clears the data map. 
    /// </summary>
    public virtual void ClearData()
    {
      data.Clear();
    }

    internal virtual CellSegmentManager GetCellEdgeSegmentManager()
    {
      return segmentManager;
    }

    internal virtual void SetCellEdgeSegmentManager(CellSegmentManager cellEdgeSegmentManager)
    {
      segmentManager = cellEdgeSegmentManager;
    }

    internal virtual HashMap GetNeighborInfo()
    {
      return neighborInfo;
    }

    internal virtual void SetNeighborInfo(HashMap neighborInfo)
    {
      this.neighborInfo = neighborInfo;
    }

    internal virtual double GetSideCost(int index)
    {
      return cost[index];
    }

    internal virtual void SetSideCost(int index, double cost)
    {
      this.cost[index] = cost;
    }

    internal virtual PreRouter.RoutingCell GetRoutingGraphCell()
    {
      return routingGraphCell;
    }

    internal virtual void SetRoutingGraphCell(PreRouter.RoutingCell routingGraphCell)
    {
      this.routingGraphCell = routingGraphCell;
    }

    public virtual IPartition Partition => pg;

    public virtual int Id => id;

    internal static void ResetIdCounter()
    {
      idCounter = 0;
    }

    /// <summary>
    /// Returns the bounds
    /// </summary>
    public virtual ygm.YRectangle Bounds => bounds;

    /// <summary>
    /// Returns the minimum x coordinate used by this cell. 
    /// </summary>
    public virtual double MinX => bounds.X;

    /// <summary>
    /// Returns the minimum y coordinate used by this cell. 
    /// </summary>
    public virtual double MinY => bounds.Y;

    /// <summary>
    /// Returns the maximum x coordinate used by this cell. 
    /// </summary>
    public virtual double MaxX => bounds.X + bounds.Width;

    /// <summary>
    /// Returns the maximum y coordinate used by this cell. 
    /// </summary>
    public virtual double MaxY => bounds.Y + bounds.Height;

    /// <summary>
    /// Returns the width of this cell.
    /// </summary>
    public virtual double Width => bounds.Width;

    /// <summary>
    /// Returns the height of this cell.
    /// </summary>
    public virtual double Height => bounds.Height;

    public virtual OrthogonalInterval CreateBorderInterval(PartitionCellBorder border)
    {
      if (PartitionCellBorder.North == border)
      {
        return new OrthogonalInterval(MinX, MaxX, MinY, false);
      }
      else if (PartitionCellBorder.South == border)
      {
        return new OrthogonalInterval(MinX, MaxX, MaxY, false);
      }
      else if (PartitionCellBorder.West == border)
      {
        return new OrthogonalInterval(MinY, MaxY, MinX, true);
      }
      else if (PartitionCellBorder.East == border)
      {
        return new OrthogonalInterval(MinY, MaxY, MaxX, true);
      }
      // Only reached for a null border, since the constructor is private and only the four
      // constants exist.
      return null;
    }

    /// <summary>
    /// Describes the four cell borders independent of their orientation.
    /// </summary>
    public class PartitionCellBorder
    {
      /// <summary>
      /// The constant for the northern direction.
      /// </summary>
      public static readonly PartitionCellBorder North = new PartitionCellBorder();

      /// <summary>
      /// The constant for the southern direction.
      /// </summary>
      public static readonly PartitionCellBorder South = new PartitionCellBorder();

      /// <summary>
      /// The constant for the eastern direction.
      /// </summary>
      public static readonly PartitionCellBorder East = new PartitionCellBorder();

      /// <summary>
      /// The constant for the western direction.
      /// </summary>
      public static readonly PartitionCellBorder West = new PartitionCellBorder();

      /// <summary>
      /// The constructor is private, so the four constants are the only instances and reference
      /// comparison is enough.
      /// </summary>
      private PartitionCellBorder()
      {
      }

      /// <summary>
      /// Returns the partition cell border corresponding to an exit direction.
      /// </summary>
      public static PartitionCellBorder ValueOfExitDirection(Direction direction)
      {
        if (Direction.Up == direction)
        {
          return North;
        }
        else if (Direction.Down == direction)
        {
          return South;
        }
        else if (Direction.Left == direction)
        {
          return West;
        }
        else if (Direction.Right == direction)
        {
          return East;
        }
        // Directions other than the four listed give null.
        return null;
      }

      /// <summary>
      /// Returns the partition cell border corresponding to an enter direction.
      /// </summary>
      public static PartitionCellBorder ValueOfEnterDirection(Direction direction)
      {
        // An edge entering downwards arrives through the north border, so the direction is
        // mirrored first.
        return ValueOfExitDirection(direction.Mirror);
      }

      /// <summary>
      /// Returns the partition cell border corresponding to a port constraint.
      /// </summary>
      public static PartitionCellBorder ValueOfPortConstraint(PortConstraint portConstraint)
      {
        if (portConstraint.AtNorth)
        {
          return North;
        }
        else if (portConstraint.AtSouth)
        {
          return South;
        }
        else if (portConstraint.AtEast)
        {
          return East;
        }
        else if (portConstraint.AtWest)
        {
          return West;
        }
        // A constraint at no side gives null.
        return null;
      }

      /// <summary>
      /// Returns the partition cell border corresponding to a port candidate.
      /// </summary>
      public static PartitionCellBorder ValueOfPortCandidate(PortCandidate portCandidate)
      {
        return ValueOfPortConstraint(portCandidate.ToPortConstraint());
      }

      public virtual PartitionCellBorder MirrorBorder
      {
        get
        {
          if (this == North)
          {
            return South;
          }
          if (this == South)
          {
            return North;
          }
          if (this == West)
          {
            return East;
          }
          if (this == East)
          {
            return West;
          }
          // Unreachable for the four constants, so in practice this getter never returns null.
          return null;
        }
      }
    }

    internal static PartitionCell CreateEnclosingCell(ICollection<object> cells)
    {
      // For an empty collection the bounds stay at these extremes, so the width and height are not
      // meaningful.
      double minX = double.MaxValue;
      double minY = double.MaxValue;
      double maxX = double.MinValue;
      double maxY = double.MinValue;
      IEnumerator it = cells.GetEnumerator();
      while (it.MoveNext())
      {
        var cell = (PartitionCell)it.Current;
        minX = Math.Min(minX, cell.MinX);
        maxX = Math.Max(maxX, cell.MaxX);
        minY = Math.Min(minY, cell.MinY);
        maxY = Math.Max(maxY, cell.MaxY);
      }

      // The enclosing cell belongs to no partition and still consumes an id.
      return new PartitionCell(minX, minY, maxX - minX, maxY - minY, null);
    }
  }
}
