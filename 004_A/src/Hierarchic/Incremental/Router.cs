/*
 * Collects the self-loop edges of a graph when it is built and routes each one as an orthogonal
 * polyline around its own node. The methods fit this order: removeSelfLoops hides the loops,
 * assignSlots files each weak end into a per-node slot chosen by side and turn, reserveSlots
 * claims offsets node by node, reinsertSelfLoops unhides the loops and clears their bends, and
 * calculateRouting writes new end points and bends. Calling reinsertSelfLoops after
 * calculateRouting would erase the bends it wrote. Per-node slot data lives in m_nodeSlots, is
 * created lazily by getNodeSlots and is shared by all these steps. freeResources drops every
 * reference, after which no other method can be used.
 */
using System;
using System.Collections;

namespace Hierarchic.Incremental
{
	/// <summary>
	/// Help class that computes an orthogonal routing for the self loops of a given graph.
	/// </summary>
	internal sealed partial class Router
	{
		/// <summary>
		/// Constructs a new router.
		/// </summary>
		/// <param name="graph">The graph structure to compute the routing for.</param>
		/// <param name="slots">The slot settings used for the routing.</param>
		public Router( LayoutGraph graph, SelfLoopSlots slots )
		{
			// assignSlots uses this comparator to keep each node's edge list ordered.
			m_comparator = new ComparatorAnonymousInnerClassHelper( this );
			m_slots = slots;
			m_graph = graph;
			m_edges = new EdgeList();
			m_nodeSlots = new HashedDataMap();
			// Only edges whose IsSelfLoop is true at construction are collected; m_edges is never
			// refreshed afterwards.
			EdgeCursor cursor = graph.GetEdgeCursor();
			while( cursor.Ok )
			{
				if( cursor.Edge.IsSelfLoop )
				{
					m_edges.AddEdge( cursor.Edge );
				}
				cursor.Next();
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_PreferredDistance( double val )
		{
			m_preferredDistance = val;
		}

		/// <summary>
		/// Determines whether the graph contains self loops.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool hasSelfLoops()
		{
			return ( m_edges.Count > 0 );
		}

		/// <summary>
		/// Hides the self loop edges in the graph.
		/// </summary>
		public void removeSelfLoops()
		{
			for( ListCell cell = ( (YList)m_edges ).FirstCell; cell != null; cell = cell.Succ() )
			{
				// The list itself is left unchanged, so reinsertSelfLoops restores exactly these
				// edges.
				m_graph.HideEdge( (Edge)cell.Info );
			}
		}

		/// <summary>
		/// Shows the self loop edges again and clears their bends.
		/// </summary>
		public void reinsertSelfLoops()
		{
			for( ListCell cell = ( (YList)m_edges ).FirstCell; cell != null; cell = cell.Succ() )
			{
				Edge edge = (Edge)cell.Info;
				m_graph.UnhideEdge( edge );
				// Old bends are cleared here. calculateRouting only adds bends, so it has to run
				// after this call.
				m_graph.GetEdgeLayout( edge ).ClearPoints();
			}
		}

		public void freeResources()
		{
			// Any later call that touches the graph or these lists fails on the null fields.
			m_graph = null;
			m_edges = null;
			m_nodeSlots = null;
			m_slots = null;
		}

		/// <summary>
		/// Gets the slot data of <paramref name="node"/>, creating it on first access.
		/// </summary>
		public SelfLoopSlots.NodeSlots getNodeSlots( Node node )
		{
			// On first request the slot data is built from the node's current layout and cached.
			// Later calls return the same object even if the node has moved, which is why
			// calculateRouting calls Update.
			SelfLoopSlots.NodeSlots slots = (SelfLoopSlots.NodeSlots)m_nodeSlots.Get( node );
			if( slots == null )
			{
				slots = new SelfLoopSlots.NodeSlots( m_graph.GetNodeLayout( node ) );
				m_nodeSlots.Set( node, slots );
			}
			return slots;
		}

		/// <summary>
		/// Determines whether slot data has been created for <paramref name="node"/>.
		/// </summary>
		public bool hasNodeSlots( Node node )
		{
			// Does not create data, so calculateRouting skips nodes that never had slots
			// requested.
			return m_nodeSlots.ContainsKey( node );
		}

		/// <summary>
		/// Assigns each self loop to the slots of its node.
		/// </summary>
		public void assignSlots()
		{
			for( ListCell cell = ( (YList)m_edges ).FirstCell; cell != null; cell = cell.Succ() )
			{
				Edge edge = (Edge)cell.Info;
				SelfLoopSlots.NodeSlots slots = getNodeSlots( edge.Source );
				slots.Edges.Add( edge );
				PortConstraint source = getSourcePortConstraint( edge );
				PortConstraint target = getTargetPortConstraint( edge );
				bool weakSource = !source.IsStrong;
				bool weakTarget = !target.IsStrong;
				// Directions index dx and dy: 0 steps toward -y, 1 toward +x, 2 toward +y and 3
				// toward -x.
				int sourceDir = SelfLoopSlots.ToDirection( (sbyte)source.Side, 2 );
				int targetDir = SelfLoopSlots.ToDirection( (sbyte)target.Side, 0 );
				// Index difference from the source side to the target side, modulo 4; adding 4
				// keeps it nonnegative. Example: sourceDir 3 and targetDir 0 give (4 + 0 - 3) & 3
				// = 1. Equal sides give 0 and opposite sides give 2.
				int turn = ( 4 + targetDir - sourceDir ) & 3;
				// Only an end without a strong constraint is placed in a slot. For turns 1 and 2
				// the source uses its side's left slot and the target its side's right slot; turn
				// 3 swaps these, and turn 0 uses the center slot.
				if( weakSource )
				{
					switch( turn )
					{
						case 0:
							slots.GetCenterSlot( sourceDir ).Items.Add( edge );
							break;
						case 1:
						case 2:
							slots.GetLeftSlot( sourceDir ).Items.Add( edge );
							break;
						case 3:
							slots.GetRightSlot( sourceDir ).Items.Add( edge );
							break;
					}
				}
				if( weakTarget )
				{
					switch( turn )
					{
						case 0:
							slots.GetCenterSlot( targetDir ).Items.Add( edge );
							break;
						case 1:
						case 2:
							slots.GetRightSlot( targetDir ).Items.Add( edge );
							break;
						case 3:
							slots.GetLeftSlot( targetDir ).Items.Add( edge );
							break;
					}
				}
				// The node's list is re-sorted after each insertion, so it is in comparator order
				// once every loop has been assigned.
				slots.Edges.Sort( m_comparator );
			}
		}

		/// <summary>
		/// Reserves the slot offsets needed by the self loops of <paramref name="node"/>.
		/// </summary>
		public void reserveSlots( Node node )
		{
			// Draws one offset from each slot the edge will use, with the same turn-based choices
			// as calculateRouting, walking the node's edges in their sorted order.
			SelfLoopSlots.NodeSlots slots = getNodeSlots( node );
			for( ListCell cell = slots.Edges.FirstCell; cell != null; cell = cell.Succ() )
			{
				Edge edge = (Edge)cell.Info;
				PortConstraint source = getSourcePortConstraint( edge );
				PortConstraint target = getTargetPortConstraint( edge );
				int sourceDir = SelfLoopSlots.ToDirection( (sbyte)source.Side, 2 );
				int targetDir = SelfLoopSlots.ToDirection( (sbyte)target.Side, 0 );
				int turn = ( 4 + targetDir - sourceDir ) & 3;
				switch( turn )
				{
					case 0:
						slots.GetCenterSlot( sourceDir ).NextOffset();
						break;
					case 1:
						slots.GetLeftSlot( sourceDir ).NextOffset();
						slots.GetRightSlot( targetDir ).NextOffset();
						break;
					case 2:
						slots.GetLeftSlot( sourceDir ).NextOffset();
						slots.GetExtent( ( sourceDir + 1 ) & 3 );
						slots.GetRightSlot( targetDir ).NextOffset();
						break;
					case 3:
						slots.GetRightSlot( sourceDir ).NextOffset();
						slots.GetLeftSlot( targetDir ).NextOffset();
						break;
				}
			}
		}

		/// <summary>
		/// Computes the orthogonal routing of the self loops and stores the bends
		/// in the edge layouts of the graph.
		/// </summary>
		public void calculateRouting()
		{
			// Visits every node but routes only those with slot data. For each, it refreshes the
			// slots from the current layout and resets their offsets, then routes the loops in
			// sorted order so that each takes the next offset.
			NodeCursor cursor = m_graph.GetNodeCursor();
			while( cursor.Ok )
			{
				Node node = cursor.Node;
				if( hasNodeSlots( node ) )
				{
					SelfLoopSlots.NodeSlots slots = getNodeSlots( node );
					slots.Update( m_graph.GetNodeLayout( node ) );
					slots.Reset();
					YList points = new YList();
					for( ListCell cell = slots.Edges.FirstCell; cell != null; cell = cell.Succ() )
					{
						Edge edge = (Edge)cell.Info;
						points.Clear();
						PortConstraint source = getSourcePortConstraint( edge );
						PortConstraint target = getTargetPortConstraint( edge );
						int sourceDir = SelfLoopSlots.ToDirection( (sbyte)source.Side, 2 );
						int targetDir = SelfLoopSlots.ToDirection( (sbyte)target.Side, 0 );
						YPoint sourcePoint;
						YPoint targetPoint;
						YPoint first = null;
						YPoint last = null;
						int turn = ( 4 + targetDir - sourceDir ) & 3;

						if( source.IsStrong )
						{
							sourcePoint = m_graph.GetSourcePoint( edge );
							// A strong end keeps its port position along the side and snaps the
							// other coordinate to the center slot's line: directions 0 and 2 step
							// in y, so y is replaced; 1 and 3 step in x, so x is replaced.
							if( ( sourceDir & 1 ) != 1 )
							{
								sourcePoint = new YPoint( sourcePoint.x, slots.GetCenterSlot( sourceDir ).Y );
							}
							else
							{
								sourcePoint = new YPoint( slots.GetCenterSlot( sourceDir ).X, sourcePoint.y );
							}
						}
						else
						{
							SelfLoopSlots.Slot sourceSlot;
							// A weak end picks the same slot that assignSlots used (center for
							// turn 0, right for turn 3, left otherwise), is placed at the slot's
							// middle, and is written back as the edge's source point.
							switch( turn )
							{
								case 0:
									sourceSlot = slots.GetCenterSlot( sourceDir );
									break;
								case 3:
									sourceSlot = slots.GetRightSlot( sourceDir );
									break;
								default:
									sourceSlot = slots.GetLeftSlot( sourceDir );
									break;
							}
							sourcePoint = sourceSlot.GetPoint( sourceSlot.GetMiddle(), 0 );
							m_graph.SetSourcePoint( edge, sourcePoint );
						}

						if( target.IsStrong )
						{
							targetPoint = m_graph.GetTargetPoint( edge );
							if( ( targetDir & 1 ) != 1 )
							{
								targetPoint = new YPoint( targetPoint.x, slots.GetCenterSlot( targetDir ).Y );
							}
							else
							{
								targetPoint = new YPoint( slots.GetCenterSlot( targetDir ).X, targetPoint.y );
							}
						}
						else
						{
							SelfLoopSlots.Slot targetSlot;
							// Mirror of the source choice: left for turn 3, right for turns 1 and
							// 2.
							switch( turn )
							{
								case 0:
									targetSlot = slots.GetCenterSlot( targetDir );
									break;
								case 3:
									targetSlot = slots.GetLeftSlot( targetDir );
									break;
								default:
									targetSlot = slots.GetRightSlot( targetDir );
									break;
							}
							targetPoint = targetSlot.GetPoint( targetSlot.GetMiddle(), 0 );
							m_graph.SetTargetPoint( edge, targetPoint );
						}

						switch( turn )
						{
							// Both ends are on the same side, so a single offset from the shared
							// center slot pushes them out equally, and Commit records it; first
							// and last then form a U with no extra bend.
							case 0:
							{
								SelfLoopSlots.Slot slot = slots.GetCenterSlot( sourceDir );
								double offset = slot.NextOffset();
								slot.Commit( offset );
								// Example: direction 0 with offset 15 moves the point 15 units
								// toward smaller y.
								first = new YPoint( sourcePoint.x + dx[ sourceDir ] * offset, sourcePoint.y + dy[ sourceDir ] * offset );
								last = new YPoint( targetPoint.x + dx[ targetDir ] * offset, targetPoint.y + dy[ targetDir ] * offset );
								break;
							}
							case 1:
							{
								double offset = slots.GetLeftSlot( sourceDir ).NextOffset();
								first = new YPoint( sourcePoint.x + dx[ sourceDir ] * offset, sourcePoint.y + dy[ sourceDir ] * offset );
								offset = slots.GetRightSlot( targetDir ).NextOffset();
								last = new YPoint( targetPoint.x + dx[ targetDir ] * offset, targetPoint.y + dy[ targetDir ] * offset );
								// Adjacent sides need one corner. Example: sourceDir 0 and
								// targetDir 1 place first offset units toward -y and last toward
								// +x; sourceDir is even, so the corner is (last.x, first.y).
								if( ( sourceDir & 1 ) != 0 )
								{
									points.Add( new YPoint( first.x, last.y ) );
								}
								else
								{
									points.Add( new YPoint( last.x, first.y ) );
								}
								break;
							}
							case 2:
							{
								// Opposite sides: the loop passes around the side one index after
								// sourceDir, using that side's right slot at the extent from
								// GetExtent. The two corners share its x when cornerDir is odd and
								// its y when it is even.
								int cornerDir = ( sourceDir + 1 ) & 3;
								double offset = slots.GetLeftSlot( sourceDir ).NextOffset();
								first = new YPoint( sourcePoint.x + dx[ sourceDir ] * offset, sourcePoint.y + dy[ sourceDir ] * offset );
								offset = slots.GetRightSlot( targetDir ).NextOffset();
								last = new YPoint( targetPoint.x + dx[ targetDir ] * offset, targetPoint.y + dy[ targetDir ] * offset );
								SelfLoopSlots.Slot corner = slots.GetRightSlot( cornerDir );
								double extent = slots.GetExtent( cornerDir );
								if( ( cornerDir & 1 ) != 0 )
								{
									double x = corner.GetX( 0, extent );
									points.Add( new YPoint( x, first.y ) );
									points.Add( new YPoint( x, last.y ) );
								}
								else
								{
									double y = corner.GetY( 0, extent );
									points.Add( new YPoint( first.x, y ) );
									points.Add( new YPoint( last.x, y ) );
								}
								break;
							}
							case 3:
							{
								double offset = slots.GetRightSlot( sourceDir ).NextOffset();
								first = new YPoint( sourcePoint.x + dx[ sourceDir ] * offset, sourcePoint.y + dy[ sourceDir ] * offset );
								offset = slots.GetLeftSlot( targetDir ).NextOffset();
								last = new YPoint( targetPoint.x + dx[ targetDir ] * offset, targetPoint.y + dy[ targetDir ] * offset );
								if( ( sourceDir & 1 ) != 0 )
								{
									points.Add( new YPoint( first.x, last.y ) );
								}
								else
								{
									points.Add( new YPoint( last.x, first.y ) );
								}
								break;
							}
						}

						// The final bend sequence is first, any corners, then last, all lying
						// between the source and target points set above.
						points.AddFirst( first );
						points.AddLast( last );
						IEdgeLayout layout = m_graph.GetEdgeLayout( edge );
						for( ListCell pointCell = points.FirstCell; pointCell != null; pointCell = pointCell.Succ() )
						{
							YPoint point = (YPoint)pointCell.Info;
							layout.AddPoint( point.x, point.y );
						}
					}
				}
				cursor.Next();
			}
		}

		internal PortConstraint getSourcePortConstraint( Edge edge )
		{
			// Uses the edge's own source constraint when it names a side. Otherwise it takes the
			// side of the target constraint, and falls back to North when there is no target
			// constraint or it allows any side.
			IDataProvider provider = m_graph.GetDataProvider( PortConstraintKeys.SourcePortConstraintKey );
			PortConstraint constraint = null;
			if( provider != null )
			{
				constraint = (PortConstraint)provider.Get( edge );
			}
			if( constraint != null && !constraint.IsAtAnySide )
			{
				return constraint;
			}
			IDataProvider opposite = m_graph.GetDataProvider( PortConstraintKeys.TargetPortConstraintKey );
			if( opposite == null )
			{
				return PortConstraint.Create( PortSide.North );
			}
			PortConstraint other = (PortConstraint)opposite.Get( edge );
			if( other == null || other.IsAtAnySide )
			{
				return PortConstraint.Create( PortSide.North );
			}
			if( other.IsAtWest )
			{
				return PortConstraint.Create( PortSide.West );
			}
			if( other.IsAtNorth )
			{
				return PortConstraint.Create( PortSide.North );
			}
			if( other.IsAtEast )
			{
				return PortConstraint.Create( PortSide.East );
			}
			if( other.IsAtSouth )
			{
				return PortConstraint.Create( PortSide.South );
			}
			return constraint;
		}

		internal PortConstraint getTargetPortConstraint( Edge edge )
		{
			// Same scheme for the target end with West as the fallback, so an edge with no
			// constraints at all gets North at the source and West at the target.
			IDataProvider provider = m_graph.GetDataProvider( PortConstraintKeys.TargetPortConstraintKey );
			PortConstraint constraint = null;
			if( provider != null )
			{
				constraint = (PortConstraint)provider.Get( edge );
			}
			if( constraint != null && !constraint.IsAtAnySide )
			{
				return constraint;
			}
			IDataProvider opposite = m_graph.GetDataProvider( PortConstraintKeys.SourcePortConstraintKey );
			if( opposite == null )
			{
				return PortConstraint.Create( PortSide.West );
			}
			PortConstraint other = (PortConstraint)opposite.Get( edge );
			if( other == null || other.IsAtAnySide )
			{
				return PortConstraint.Create( PortSide.West );
			}
			if( other.IsAtWest )
			{
				return PortConstraint.Create( PortSide.West );
			}
			if( other.IsAtNorth )
			{
				return PortConstraint.Create( PortSide.North );
			}
			if( other.IsAtEast )
			{
				return PortConstraint.Create( PortSide.East );
			}
			if( other.IsAtSouth )
			{
				return PortConstraint.Create( PortSide.South );
			}
			return constraint;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_MinimumDistance( double val )
		{
			m_minimumDistance = val;
		}

		private static readonly double[] dx = new double[]{0, 1, 0, -1};
		private static readonly double[] dy = new double[]{-1, 0, 1, 0};

		internal sealed class ComparatorAnonymousInnerClassHelper : IComparer
		{
			/// <summary>
			/// Rank of each turn for sorting: every entry is 0 except turn 2, which gets 1, so
			/// loops between opposite sides come after all other loops at a node.
			/// </summary>
			internal int[] order;
			private readonly Router outer;

			public int Compare( object n1, object n2 )
			{
				PortConstraint source1 = this.outer.getSourcePortConstraint( (Edge)n1 );
				PortConstraint source2 = this.outer.getSourcePortConstraint( (Edge)n2 );
				PortConstraint target1 = this.outer.getTargetPortConstraint( (Edge)n1 );
				PortConstraint target2 = this.outer.getTargetPortConstraint( (Edge)n2 );
				int sourceDir1 = SelfLoopSlots.ToDirection( (sbyte)source1.Side, 2 );
				int sourceDir2 = SelfLoopSlots.ToDirection( (sbyte)source2.Side, 2 );
				int targetDir1 = SelfLoopSlots.ToDirection( (sbyte)target1.Side, 0 );
				int targetDir2 = SelfLoopSlots.ToDirection( (sbyte)target2.Side, 0 );
				int n = ( 4 + targetDir1 - sourceDir1 ) & 3;
				int m = ( 4 + targetDir2 - sourceDir2 ) & 3;
				if( n == 2 && m == 2 )
				{
					// Two opposite-side loops are compared by IntUtil.Combine keys built from
					// their directions, with the second edge's key passed first.
					return Comparers.Compare( IntUtil.Combine( sourceDir2, targetDir2, 239, 'µ' ), IntUtil.Combine( sourceDir1, targetDir1, 787, '\u0349' ) );
				}
				n = order[ n ];
				m = order[ m ];
				if( n != m )
				{
					// Example: a turn 1 loop (rank 0) sorts before a turn 2 loop (rank 1); loops
					// of equal rank fall back to ascending sourceDir.
					return Comparers.Compare( n, m );
				}
				return Comparers.Compare( sourceDir1, sourceDir2 );
			}

			public ComparatorAnonymousInnerClassHelper( Router outer )
			{
				this.outer = outer;
				int[] values = new int[ 4 ];
				values[ 2 ] = 1;
				order = values;
			}
		}

		private LayoutGraph m_graph;
		private IDataMap m_nodeSlots;
		private SelfLoopSlots m_slots;
		/// <summary>
		/// Defaults to 20; set through set_PreferredDistance.
		/// </summary>
		private double m_preferredDistance = 20;
		private IComparer m_comparator;
		private double m_minimumDistance;
	}
}
