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
using System;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout
{
	using Edge = zaldaNia.Algorithms.Edge;
	/// <summary>
	/// Describes the constraint of the port connected to the source or the target of
	/// an edge after a layout has been completed. The constraint allows to
	/// specify which side of a node the edge should be connected to.
	/// <para>
	/// Two types of port constraints can be distinguished: <em>strong</em> and
	/// <em>weak</em> constraints. A strong constraint specifies on which side of the node the edge
	/// has to be connected. A weak constraint serves as a hint that specifies on which side
	/// the edge should be connected when all prerequisites of a layout algorithm are met.
	/// </para>
	/// <para>
	/// Acceptable side specifications are:
	/// <ul>
	/// <li><em>PortSide.East</em>,</li>
	/// <li><em>PortSide.North</em>,</li>
	/// <li><em>PortSide.West</em>,</li>
	/// <li><em>PortSide.South</em>, or</li>
	/// <li><em>PortSide.Any</em>.</li>
	/// </ul>
	/// Additionally a flag declares the constraint to be strong or not.
	/// </para>
	/// <para>
	/// The keys <em>SourcePortConstraintDpKey</em> and <em>TargetPortConstraintDpKey</em> of
	/// <see cref="PortConstraintKeys"/> are provided to map the edges of a graph to their constraints.
	/// </para>
	/// </summary>
	public class PortConstraint
	{
		/// <summary>
		/// The side constraint
		/// </summary>
		private readonly sbyte side;
		/// <summary>
		/// Specifies whether or not this constraint is strong
		/// </summary>
		private readonly bool strong;

		public virtual bool Strong
		{
			get
			{
				return strong;
			}
		}

		/// <summary>
		/// the actual side of this constraint
		/// </summary>
		/// <value>the side of this constraint</value>
		public virtual PortSide Side
		{
			get
			{
				return (PortSide)side;
			}
		}

		/// <summary>
		/// Whether the side is at north or not.
		/// </summary>
		public virtual bool AtNorth
		{
			get { return ((PortSide)side == PortSide.North); }
		}

		/// <summary>
		/// Whether the side is at south or not.
		/// </summary>
		public virtual bool AtSouth
		{
			get { return ((PortSide)side == PortSide.South); }
		}

		/// <summary>
		/// Whether the side is at east or not.
		/// </summary>
		public virtual bool AtEast 
		{
			get { return ((PortSide)side == PortSide.East); }
		}

		/// <summary>
		/// Whether the side is at west or not.
		/// </summary>
		public virtual bool AtWest
		{
			get { return ((PortSide)side == PortSide.West); }
		}

		/// <summary>
		/// Whether the side is at any side or not.
		/// </summary>
		public virtual bool AtAnySide 
		{
			get { return ((PortSide)side == PortSide.Any); }
		}
		
		/// <summary>
		/// Private, so instances come only from Create and its ten shared values.
		/// </summary>
		private PortConstraint(PortSide side, bool strong)
		{
			this.side = (sbyte) side;
			this.strong = strong;
		}

		/// <summary>
		/// This method is a convenience method that checks whether the specified edge in the given
		/// layout graph has a port constraint (either source or target) other than a weak
		/// <see cref="PortSide.Any"/> constraint.
		/// </summary>
		/// <param name="graph">The graph containing the edge.</param>
		/// <param name="edge">The edge in the graph.</param>
		public static bool HasPC(LayoutGraph graph, Edge edge)
		{
			return HasSPC(graph, edge) || HasTPC(graph, edge);
		}

		/// <summary>
		/// This method is a convenience method that checks whether the specified edge in the given
		/// layout graph has a source port constraint other than a weak <see cref="PortSide.Any"/> constraint.
		/// </summary>
		/// <param name="graph">The graph containing the edge.</param>
		/// <param name="edge">The edge in the graph.</param>
		public static bool HasSPC(LayoutGraph graph, Edge edge)
		{
			PortConstraint spc = PortConstraint.GetSPC(graph, edge);
			// A weak Any constraint counts as no constraint, while a strong Any does count.
			return spc != null && ((PortSide)spc.side != PortSide.Any || spc.Strong);
		}

		/// <summary>
		/// This method is a convenience method that checks whether the specified edge in the given
		/// layout graph has a target port constraint other than a weak <see cref="PortSide.Any"/> constraint.
		/// </summary>
		/// <param name="graph">The graph containing the edge.</param>
		/// <param name="edge">The edge in the graph.</param>
		public static bool HasTPC(LayoutGraph graph, Edge edge)
		{
			PortConstraint tpc = PortConstraint.GetTPC(graph, edge);
			return tpc != null && ((PortSide)tpc.side != PortSide.Any || tpc.Strong);
		}

		/// <summary>
		/// Convenience method to retrieve the source <see cref="PortConstraint"/> from the given graph for the given edge. 
		/// </summary>
		/// <param name="graph">The graph which holds the source <see cref="PortConstraint"/>s for its edges.</param>
		/// <param name="edge">The <see cref="Edge"/> for which the source <see cref="PortConstraint"/> should be retrieved.</param>
		/// <returns>The <see cref="PortConstraint"/> for the given <see cref="Edge"/> as found in the given graph</returns>
		public static PortConstraint GetSPC(LayoutGraph graph, Edge edge)
		{
			IDataProvider spcDp = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
			// Returns null if there is no provider or no value. The cast fails if the provider
			// returns another type.
			return spcDp == null ? null : (PortConstraint)spcDp.Get(edge);
		}

		/// <summary>
		/// Convenience method to retrieve the target <see cref="PortConstraint"/> from the given graph for the given edge.
		/// </summary>
		/// <param name="graph">The graph which holds the target <see cref="PortConstraint"/>s for its edges.</param>
		/// <param name="edge">The <see cref="Edge"/> for which the target <see cref="PortConstraint"/> should be retrieved.</param>
		/// <returns>The <see cref="PortConstraint"/> for the given <see cref="Edge"/> as found in the given graph</returns>
		public static PortConstraint GetTPC(LayoutGraph graph, Edge edge)
		{
			IDataProvider tpcDp = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
			return tpcDp == null ? null : (PortConstraint)tpcDp.Get(edge);
		}

		/// <summary>
		/// Returns a hash code value for the object.
		/// </summary>
		/// <returns> a hash code value for this object.</returns>
		/// <seealso cref="Equals(object)"/>
		public override int GetHashCode()
		{
			// Strong constraints are offset by 1024, so strong and weak constraints on the same
			// side hash differently.
			if (!strong)
			{
				return side;
			}
			else
			{
				return 1024 + side;
			}
		}

		/// <summary>
		/// Indicates whether some other object is "equal to" this one.
		/// </summary>
		/// <param name="other">the reference object with which to compare. </param>
		/// <returns> true if this object is the same as the obj argument; false otherwise.</returns>
		public override bool Equals(object other)
		{
			if (this == other)
			{
				return true;
			}
			if (!(other is PortConstraint))
			{
				return false;
			}
			// An exact type match is required, as in PortCandidate.
			if (other.GetType() != GetType())
			{
				return false;
			}
			PortConstraint o = (PortConstraint)other;
			return o.strong == strong && o.side == side;
		}


		/// <summary>
		/// factory method for port constraint generation
		/// </summary>
		/// <param name="side">side specification of the port constraint to create</param>
		/// <param name="strong">true if the constraint should restrict edge routers strongly, false otherwise</param>
		/// <returns>a port constraint with the specified side restriction and validity flag</returns>
		/// <exception cref="ArgumentException">if the side is not valid</exception>
		public static PortConstraint Create(PortSide side, bool strong = false)
		{
			// Returns shared instances, so equal constraints from Create are also the same
			// reference. An unknown side throws ArgumentException in both branches.
			if (strong)
			{
				switch (side)
				{
					case PortSide.Any:
						return strongAny;
					case PortSide.North:
						return strongNorth;
					case PortSide.South:
						return strongSouth;
					case PortSide.East:
						return strongEast;
					case PortSide.West:
						return strongWest;
					default:
						throw new ArgumentException("Unknown side value: " + (sbyte)side);
				}
			}
			else
			{
				switch (side)
				{
					case PortSide.Any:
						return weakAny;
					case PortSide.North:
						return weakNorth;
					case PortSide.South:
						return weakSouth;
					case PortSide.East:
						return weakEast;
					case PortSide.West:
						return weakWest;
					default:
						throw new ArgumentException("Unknown side value: " + (sbyte)side);
				}
			}
		}

		/// <summary>
		/// Returns a String object representing this Port Constraint's value.
		/// </summary>
		public override string ToString()
		{
			if ((PortSide)side == PortSide.Any)
			{
				if (strong)
				{
					return "ANY_SIDE [strong] [-]";
				}
				else
				{
					return "ANY_SIDE [-]";
				}
			}
			string sideStr = null;
			switch ((PortSide)side)
			{
				case PortSide.West:
					sideStr = "WEST";
					break;
				case PortSide.North:
					sideStr = "NORTH";
					break;
				case PortSide.South:
					sideStr = "SOUTH";
					break;
				case PortSide.East:
					sideStr = "EAST";
					break;
			}
			// Strong constraints get a suffix that includes a trailing space.
			if (strong)
			{
				sideStr = sideStr + " [strong] ";
			}
			return sideStr;
		}
		
		private static readonly PortConstraint weakAny = new PortConstraint(PortSide.Any, false);
		private static readonly PortConstraint weakNorth = new PortConstraint(PortSide.North, false);
		private static readonly PortConstraint weakSouth = new PortConstraint(PortSide.South, false);
		private static readonly PortConstraint weakEast = new PortConstraint(PortSide.East, false);
		private static readonly PortConstraint weakWest = new PortConstraint(PortSide.West, false);
		private static readonly PortConstraint strongAny = new PortConstraint(PortSide.Any, true);
		private static readonly PortConstraint strongEast = new PortConstraint(PortSide.East, true);
		private static readonly PortConstraint strongWest = new PortConstraint(PortSide.West, true);
		private static readonly PortConstraint strongNorth = new PortConstraint(PortSide.North, true);
		private static readonly PortConstraint strongSouth = new PortConstraint(PortSide.South, true);
	}
}
