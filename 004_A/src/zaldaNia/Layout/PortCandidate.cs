using YPoint = zaldaNia.Algorithms.Geometry.YPoint;
using YOrientedRectangle = zaldaNia.Algorithms.Geometry.YOrientedRectangle;
using YDimension = zaldaNia.Algorithms.Geometry.YDimension;
using YRectangle = zaldaNia.Algorithms.Geometry.YRectangle;
using YInsets = zaldaNia.Algorithms.Geometry.Insets;
using YList = zaldaNia.Algorithms.YList;
using EdgeList = zaldaNia.Algorithms.EdgeList;
using NodeList = zaldaNia.Algorithms.NodeList;
using IEdgeCursor = zaldaNia.Algorithms.IEdgeCursor;
using IEdgeMap = zaldaNia.Algorithms.IEdgeMap;
using INodeCursor = zaldaNia.Algorithms.INodeCursor;
using INodeMap = zaldaNia.Algorithms.INodeMap;
using System.Collections.Generic;
using System.Text;
using zaldaNia.Algorithms;
namespace zaldaNia.Layout
{
	using Node = zaldaNia.Algorithms.Node;
	/// <summary>
	/// Describes a possible connection point for an external edge to a node.
	/// </summary>
	/// <para>
	/// Connection point are defined by:
	/// <ul>
	/// <li><em>Fixed or flexible position</em>: The coordinates of fixed positions cannot be changed by the
	/// layout algorithm while using a flexible position allows the algorithm to find a good position near
	/// the node boundary within the given side(s) of the node.</li>
	/// <li><em>Offset</em>: The <em>x-offset</em> and <em>y-offset</em> are the coordinates of
	/// connection points relative to the node's center. A connection with <em>x-offset = 20</em> and
	/// <em>y-offset = 0</em> specifies for example a point on the right of a node that is
	/// <em>20 pixels</em> away from the node's center.</li>
	/// <li><em>Possible edge direction</em>: For every connection point at which an edge can connect the
	/// edge direction can be specified.</li>
	/// </ul>
	/// </para>
	public class PortCandidate
	{
		/// <summary>
		/// Holds the relative, fixed position offset(s) of this PortCandidate.
		/// </summary>
		private readonly double xOffset;
		private readonly double yOffset;
		
		/// <summary>
		/// Tells whether this <see cref="PortCandidate"/> has a fixed position or not.
		/// </summary>
		private readonly bool fixedPort;

		/// <summary>
		/// Holds the North, South, East, West information.
		/// </summary>
		private readonly int direction;

		/// <summary>
		/// Holds cost associated to this PortCandidate.
		/// </summary>
		private readonly double cost;

		/// <summary>
		/// Only the low 8 bits of the direction are kept. This matches the 8-bit cache key.
		/// </summary>
		private PortCandidate(double xOffset, double yOffset, bool fixedPort, PortDirections direction, double cost)
		{
			this.xOffset = xOffset;
			this.yOffset = yOffset;
			this.fixedPort = fixedPort;
			this.direction = (int)direction & 0xff;
			this.cost = cost;
		}

		/// <summary>
		/// Determines whether this port candidate is valid for the given direction.
		/// </summary>
		/// <param name="directionMask">The direction(s) for which this port candidate should be queried.</param>
		/// <returns>true if the given direction is a possible direction for this port candidate, false otherwise.</returns>
		public virtual bool IsInDirection(PortDirections directionMask)
		{
			// Returns true if any bit is shared, so a multi-direction query matches when one
			// direction overlaps.
			return (direction & (int)directionMask) != 0;
		}

		/// <summary>
		/// The bitmask of the directions of this candidate.
		/// </summary>
		public virtual PortDirections Direction
		{
			get
			{
				return (PortDirections)(direction);
			}
		}

		/// <summary>
		/// Returns <code>true</code> if the port position is fixed.
		/// <para/>
		/// If the port position is not fixed, the port can be positioned in the directions
		/// that are returned by <see cref="Direction"/>.
		/// </summary>
		public virtual bool Fixed
		{
			get
			{
				return fixedPort;
			}
		}

		/// <summary>
		/// Returns the xOffset of the connection point
		/// </summary>
		public virtual double XOffset
		{
			get
			{
				return xOffset;
			}
		}

		/// <summary>
		/// Returns the yOffset of the connection point
		/// </summary>
		public virtual double YOffset
		{
			get
			{
				return yOffset;
			}
		}

		//  static access to commonly used instances
		//  --------------------------------------------------------

		/// <summary>
		/// Holds the cache for commonly used <see cref="PortCandidate"/>s without cost and with cost 1.
		/// The key is the direction mask.
		/// </summary>
		private static readonly PortCandidate[] cachedCandidates = new PortCandidate[256];
		private static readonly PortCandidate[] cachedUnitCostCandidates = new PortCandidate[256];

		/// <summary>
		/// Creates a <see cref="PortCandidate"/> with the given <code>directionMask</code>.
		/// This candidate will be cached for further accesses with that direction.
		/// </summary>
		/// <param name="directionMask">the bitmask of the available directions</param>
		/// <returns>the candidate</returns>
		public static PortCandidate CreateCandidate(PortDirections directionMask)
		{
			return CreateCandidate(directionMask, 0);
		}

		/// <summary>
		/// Creates a PortCandidate with the given direction and additional cost factor.
		/// <para/>
		/// For a cost of 0 or 1 this candidate will be cached for further accesses with that direction.
		/// </summary>
		/// <param name="directionMask">the bitmask of the available directions</param>
		/// <param name="cost">the cost factor of the candidate</param>
		/// <returns>the new instance</returns>
		public static PortCandidate CreateCandidate(PortDirections directionMask, double cost)
		{
			// The mask is cut to 8 bits so it fits the 256-slot caches.
			int key = ((int)directionMask) & 0xff;
			// Only a cost of exactly 0 or 1 shares cached instances; any other cost creates a new
			// object on every call. All fields are readonly, so shared instances cannot be changed
			// by callers.
			if (cost == 0)
			{
				PortCandidate c = cachedCandidates[key];
				if (c == null)
				{
					// Flexible candidates always have zero offsets.
					c = new PortCandidate(0, 0, false, directionMask, 0);
					cachedCandidates[key] = c;
				}
				return c;
			}
			else if (cost == 1)
			{
				PortCandidate c = cachedUnitCostCandidates[key];
				if (c == null)
				{
					c = new PortCandidate(0, 0, false, directionMask, 1);
					cachedUnitCostCandidates[key] = c;
				}
				return c;
			}
			else
			{
				return new PortCandidate(0, 0, false, directionMask, cost);
			}
		}

		/// <summary>
		/// Creates a PortCandidate at the given offset and with the specified direction.
		/// </summary>
		/// <param name="xOffset">the x-offset from the node's center</param>
		/// <param name="yOffset">the y-offset from the node's center</param>
		/// <param name="directionMask">the bitmask of the available directions</param>
		/// <param name="cost">the cost factor of the candidate</param>
		/// <returns>the new instance</returns>
		public static PortCandidate CreateCandidate(double xOffset, double yOffset, PortDirections directionMask, double cost = 0)
		{
			// The offset overload always creates a fixed candidate and never caches it.
			return new PortCandidate(xOffset, yOffset, true, directionMask, cost);
		}

		/// <summary>
		/// Creates a PortCandidate that has the same side as the given PortConstraint.
		/// </summary>
		public static PortCandidate CreateCandidate(PortConstraint fromPortConstraint)
		{
			// Any side maps to all four compass direction bits.
			if (fromPortConstraint.AtAnySide)
			{
				return CreateCandidate(PortDirections.North | PortDirections.East | PortDirections.West | PortDirections.South);
			}
			// The other sides are cast directly, so the four compass values must be equal in
			// PortSide and PortDirections.
			return CreateCandidate((PortDirections)fromPortConstraint.Side);
		}

		public override int GetHashCode()
		{
			return (fixedPort ? 0x1000 : 0x0) + direction + (int) (MathHelper.DoubleToLongBits(cost) + MathHelper.DoubleToLongBits(xOffset) + MathHelper.DoubleToLongBits(yOffset));
		}

		/// <summary>
		/// Converts this candidate to fixed or non-fixed port constraint at the
		/// single side represented by this instance. This method only works if the
		/// candidate does not have more than one direction.
		/// If the direction doesn't register a single side, a
		/// PortConstraint for PortSide.Any is returned.
		/// </summary>
		public virtual PortConstraint ToPortConstraint()
		{
			PortSide side;
			// Only a mask with exactly one bit maps to a side; any combination gives Any. Flow
			// directions are mapped to fixed compass sides without rotation; the LayoutOrientation
			// overload rotates first.
			switch ((PortDirections)direction)
			{
				case PortDirections.North:
				case PortDirections.South:
				case PortDirections.West:
				case PortDirections.East:
					side = (PortSide) (direction);
					break;
				case PortDirections.AgainstTheFlow:
					side = PortSide.North;
					break;
				case PortDirections.LeftInFlow:
					side = PortSide.East;
					break;
				case PortDirections.WithTheFlow:
					side = PortSide.South;
					break;
				case PortDirections.RightInFlow:
					side = PortSide.West;
					break;
				default:
					side = PortSide.Any;
					break;
			}
			return PortConstraint.Create(side, Fixed);
		}

		/// <summary>
		/// Converts this candidate to fixed or non-fixed port constraint at the
		/// single side represented by this instance. This method only works if the
		/// candidate does not have more than one direction.
		/// The given <see cref="LayoutOrientation"/> is considered.
		/// If the direction doesn't register a single side, a
		/// PortConstraint for PortSide.Any is returned.
		/// </summary>
		public virtual PortConstraint ToPortConstraintForLayoutOrientation(LayoutOrientation layoutOrientation)
		{
			PortSide side;
			// The compass bits are rotated for the orientation before being mapped to a side.
			PortDirections orientedDirection = GetDirectionForLayoutOrientation(layoutOrientation);
			switch (orientedDirection)
			{
				case PortDirections.North:
				case PortDirections.South:
				case PortDirections.West:
				case PortDirections.East:
					side = (PortSide) (orientedDirection);
					break;
				case PortDirections.AgainstTheFlow:
					side = PortSide.North;
					break;
				case PortDirections.LeftInFlow:
					side = PortSide.East;
					break;
				case PortDirections.WithTheFlow:
					side = PortSide.South;
					break;
				case PortDirections.RightInFlow:
					side = PortSide.West;
					break;
				default:
					side = PortSide.Any;
					break;
			}
			return PortConstraint.Create(side, Fixed);
		}

		public override bool Equals(object other)
		{
			if (this == other)
			{
				return true;
			}
			if (!(other is PortCandidate))
			{
				return false;
			}
			// An exact type match is required, so a subclass instance never equals a base
			// instance.
			if (other.GetType() != GetType())
			{
				return false;
			}
			PortCandidate pc = (PortCandidate)other;
			return 
				pc.fixedPort == fixedPort && 
				pc.xOffset == xOffset && 
				pc.cost == cost &&
				pc.yOffset == yOffset && 
				pc.direction == direction;
		}

		/// <summary>
		/// Current cost associated to this PortCandidate.
		/// </summary>
		public virtual double Cost
		{
			get
			{
				return cost;
			}
		}

		/// <summary>
		/// The PortCandidate directions transformed to the given layout orientation.
		/// </summary>
		public virtual PortDirections GetDirectionForLayoutOrientation(LayoutOrientation layoutOrientation)
		{
			switch (layoutOrientation)
			{
				case LayoutOrientation.TopToBottom:
					break;
				case LayoutOrientation.LeftToRight:
					// The upper four bits (flow directions) are kept. The lower four compass bits
					// are remapped through a 16-entry table indexed by that nibble. TopToBottom
					// and unknown orientations return the mask unchanged.
					return (PortDirections)((int)this.Direction & 0xf0 | leftToRightDirections[((int)this.Direction) & 0x0f]);
				case LayoutOrientation.BottomToTop:
					return (PortDirections)((int)this.Direction & 0xf0 | bottomToTopDirections[((int)this.Direction) & 0x0f]);
				case LayoutOrientation.RightToLeft:
					return (PortDirections)((int)this.Direction & 0xf0 | rightToLeftDirections[((int)this.Direction) & 0x0f]);
			}
			return this.Direction;
		}

		/// <summary>
		/// the layout orientation specific determination of the xOffset fitting to the layout orientation
		/// </summary>
		public virtual double GetXOffsetForLayoutOrientation(LayoutOrientation layoutOrientation, MirrorModes mirrorMask)
		{
			// The mirror flag for the active orientation flips the sign. For example, offset (5,3)
			// with LeftToRight gives x = -3 without mirroring and 3 with it.
			switch (layoutOrientation)
			{
				case LayoutOrientation.TopToBottom:
					break;
				case LayoutOrientation.LeftToRight:
					if ((mirrorMask & MirrorModes.LeftToRight) != 0)
					{
						return YOffset;
					}
					return - YOffset;
				case LayoutOrientation.BottomToTop:
					if ((mirrorMask & MirrorModes.BottomToTop) != 0)
					{
						return XOffset;
					}
					return - XOffset;
				case LayoutOrientation.RightToLeft:
					if ((mirrorMask & MirrorModes.RightToLeft) != 0)
					{
						return - YOffset;
					}
					return YOffset;
			}
			// For TopToBottom, or an unknown orientation, the mirror flag only negates x.
			if ((mirrorMask & MirrorModes.TopToBottom) != 0)
			{
				return -XOffset;
			}
			return XOffset;
		}

		/// <summary>
		/// the layout orientation specific determination of the yOffset fitting to the layout orientation
		/// </summary>
		public virtual double GetYOffsetForLayoutOrientation(LayoutOrientation layoutOrientation, MirrorModes mirrorMask)
		{
			// Mirroring never affects y; the result equals the overload without a mirror mask.
			switch (layoutOrientation)
			{
				case LayoutOrientation.TopToBottom:
					break;
				case LayoutOrientation.LeftToRight:
					return XOffset;
				case LayoutOrientation.BottomToTop:
					return - YOffset;
				case LayoutOrientation.RightToLeft:
					return - XOffset;
			}
			return YOffset;
		}

		/// <summary>
		/// the layout orientation specific determination of the xOffset fitting to the layout orientation
		/// </summary>
		public virtual double GetXOffsetForLayoutOrientation(LayoutOrientation layoutOrientation)
		{
			switch (layoutOrientation)
			{
				case LayoutOrientation.TopToBottom:
					break;
				case LayoutOrientation.LeftToRight:
					return - YOffset;
				case LayoutOrientation.BottomToTop:
					return XOffset;
				case LayoutOrientation.RightToLeft:
					return YOffset;
			}
			return XOffset;
		}

		/// <summary>
		/// the layout orientation specific determination of the yOffset fitting to the layout orientation
		/// </summary>
		public virtual double GetYOffsetForLayoutOrientation(LayoutOrientation layoutOrientation)
		{
			switch (layoutOrientation)
			{
				case LayoutOrientation.TopToBottom:
					break;
				case LayoutOrientation.LeftToRight:
					return XOffset;
				case LayoutOrientation.BottomToTop:
					return - YOffset;
				case LayoutOrientation.RightToLeft:
					return - XOffset;
			}
			return YOffset;
		}

		public override string ToString()
		{
			StringBuilder buffer = new StringBuilder(50);
			buffer.Append("PortCandidate(");
			buffer.Append('(').Append(xOffset).Append(':').Append(yOffset).Append(')');
			if (fixedPort)
			{
				buffer.Append("[fixed]");
			}
			else
			{
				buffer.Append("[free]");
			}
			if (IsInDirection(PortDirections.North))
			{
				buffer.Append(" NORTH");
			}
			if (IsInDirection(PortDirections.East))
			{
				buffer.Append(" EAST");
			}
			if (IsInDirection(PortDirections.South))
			{
				buffer.Append(" SOUTH");
			}
			if (IsInDirection(PortDirections.West))
			{
				buffer.Append(" WEST");
			}
			if (IsInDirection(PortDirections.AgainstTheFlow))
			{
				buffer.Append(" AGAINST_THE_FLOW");
			}
			if (IsInDirection(PortDirections.WithTheFlow))
			{
				buffer.Append(" WITH_THE_FLOW");
			}
			if (IsInDirection(PortDirections.LeftInFlow))
			{
				buffer.Append(" LEFT_IN_FLOW");
			}
			if (IsInDirection(PortDirections.RightInFlow))
			{
				buffer.Append(" RIGHT_IN_FLOW");
			}
			buffer.Append(", cost=");
			buffer.Append(cost);
			buffer.Append(')');
			return buffer.ToString();
		}

		/// <summary>
		/// LayoutOrientation specific inverse direction calculation.
		/// </summary>
		private static readonly sbyte[] bottomToTopDirections = new sbyte[]{
			0, 2, 1, 3, 4, 6, 5, 7, 8, 10, 9, 11, 12, 14, 13, 15
		};

		/// <summary>
		/// LayoutOrientation specific inverse direction calculation.
		/// </summary>
		private static readonly sbyte[] leftToRightDirections = new sbyte[]{
			0, 4, 8, 12, 2, 6, 10, 14, 1, 5, 9, 13, 3, 7, 11, 15
		};

		/// <summary>
		/// LayoutOrientation specific inverse direction calculation.
		/// </summary>
		private static readonly sbyte[] rightToLeftDirections = new sbyte[]{
			0, 8, 4, 12, 1, 9, 5, 13, 2, 10, 6, 14, 3, 11, 7, 15
		};

		/// <summary>
		/// The key for the <see cref="IDataProvider"/> that, when specified,
		/// supplies an <see cref="System.Collections.Generic.ICollection{T}"/> of <see cref="PortCandidate"/> instances
		/// for the source of each edge in the graph.
		/// </summary>
		public static readonly EdgeDpKey<ICollection<PortCandidate>> SourcePortCandidateCollectionDpKey = new EdgeDpKey<ICollection<PortCandidate>>(typeof(PortCandidate), "SourcePortCandidateCollectionDpKey");

		/// <summary>
		/// The key for the <see cref="IDataProvider"/> that, when specified,
		/// supplies an <see cref="System.Collections.Generic.ICollection{T}"/> of <see cref="PortCandidate"/> instances
		/// for the target of each edge in the graph.
		/// </summary>
		public static readonly EdgeDpKey<ICollection<PortCandidate>> TargetPortCandidateCollectionDpKey = new EdgeDpKey<ICollection<PortCandidate>>(typeof(PortCandidate), "TargetPortCandidateCollectionDpKey");
	}
}
