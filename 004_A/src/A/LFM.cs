/*
 * Lays out nested groups one level at a time. HEC assigns every node a level, then every edge and
 * node is passed to QC. For each level, only its own nodes and edges are passed to XC while
 * base.YL runs. The group enclosing that level gets a box from HFM, widened using the grid step.
 * Once all nodes and edges are passed to XC again, HQ places each level's content relative to its
 * group, from the second-last level down to level 0.
 */
using AWKGraph = zaldaNia.jalsaTro.Algorithms.Graph;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public class LFM : VFC
	{
		private IFM hierarchy;
		private HFM groupBounds;

		public LFM( VMC core ) : base(core)
		{
			groupBounds = new HFM();
		}

		public LFM() : base()
		{
			groupBounds = new HFM();
		}
        
		public override bool PL( OFC graph )
		{
			return base.PL(graph);
		}

		/// <summary>
		/// Levels start at -1 so SEC can spot unassigned nodes. Each group whose Z and J lists
		/// report Q numbers its unassigned descendants, and the root pass takes the rest; e.g. one
		/// such group G holding a and b puts a and b on level 0, G and every other node on level 1,
		/// and returns 2.
		/// </summary>
		protected virtual int HEC( OFC graph, OCC levels )
		{
			ABC nodes = hierarchy.K(hierarchy.D);
			nodes.GB();

			SCC it = graph.AB();
			while ( it.J )
			{
				levels.Q(it.LC, -1);
				it.Q();
			}

			int li = 0;

			for ( SCC E = nodes.XB(); E.J ; E.Q() )
			{
				DBC group = E.LC;
				if ( hierarchy.O(group) && hierarchy.Z(group).Q && hierarchy.J(group).Q )
				{
					if ( this.SEC( graph, group, levels, li ) > 0 )
						li++;
				}
			}
			if ( this.SEC( graph, null, levels, li ) > 0 )
				li++;

			return li;
		}

		/// <summary>
		/// Returns how many nodes it newly assigned, nested ones included; HEC advances the level
		/// only when this is positive, so no empty level is created.
		/// </summary>
		internal virtual int SEC( AWKGraph graph, DBC group, OCC levels, int level )
		{
			int li = 0;
			for ( SCC E = hierarchy.F(group).XB(); E.J; E.Q() )
			{
				DBC child = E.LC;
				if ( levels.W(child) < 0 )
				{
					levels.Q( child, level );
					li++;
					if ( hierarchy.O(child) ) 
						li += this.SEC( graph, child, levels, level );
				}
			} 
			
			return li;
		}

		public override void YL( OFC graph )
		{
			if ( graph.IB )
				return;

			double grid = this.SQ; // Schrittweite

			hierarchy = new IFM(graph);
			groupBounds.D = this.UQ;

			OCC levelOf = graph.CM();
			int levelCount = this.HEC( graph, levelOf );

			ABC[] levelNodes = new ABC[levelCount]; // nodes
			XGC[] levelEdges = new XGC[levelCount]; // edges		
			KZ[] levelBounds = new KZ[levelCount]; // rects
			DBC[] levelGroups = new DBC[levelCount];

			for ( int i = 0; i < levelCount; i++ )
			{
				levelNodes[i] = new ABC();
				levelEdges[i] = new XGC();
			}

			VGC ec = graph.KB();
			while ( ec.J )
			{
				KGC e = ec.EC;
				// An edge goes to the level of its e.J end.
				levelEdges[levelOf.W(e.J)].K( (object)e );
				graph.QC( e );
				ec.Q();
			}

			SCC nc = graph.AB();
			while ( nc.J )
			{
				DBC n = nc.LC;
				levelNodes[levelOf.W(n)].K( (object)n );
				graph.QC( n );
				nc.Q();
			}

			for ( int i = 0; i < levelCount; i++ )
			{
				for ( SCC it = levelNodes[i].XB(); it.J; it.Q() )
					graph.XC( it.LC );
				for ( VGC it = levelEdges[i].WB(); it.J; it.Q() )
					graph.XC( it.EC );

				base.YL( graph );

				// The level's group is the parent of its first node whose parent sits on a higher
				// level; on the last level no such parent exists and the entry stays null.
				for ( SCC it = graph.AB(); it.J; it.Q() )
				{
					DBC parent = hierarchy.S( it.LC );
					if ( parent != null && levelOf.W(parent) > i )
					{
						levelGroups[i] = parent;
						break;
					}
				}

				if ( levelGroups[i] != null )
				{
					QZ bounds = graph.NM();
					JZ box = groupBounds.S( graph, levelGroups[i], hierarchy.F( levelGroups[i] ) );
					// dx is the gap between box.UC and VSM.P(box.UC / grid) * grid; the box grows
					// by twice the gap, and a negative gap also moves box.J, e.g. dx = -3 moves J
					// by -6 and widens V by 6, while dx = 2 widens V by 4.
					double dx = grid > 0 ? VSM.P( box.UC / grid ) * grid - box.UC : 0;
					double dy = grid > 0 ? VSM.P( box.RC / grid ) * grid - box.RC : 0;

					if ( dx < 0 )
					{
						box.H( box.J + 2*dx, box.Q, box.V - 2*dx, box.BC );
					}
					else
					{
						box.H( box.J, box.Q, box.V + 2*dx, box.BC );
					}

					if ( dy < 0 ) 
					{
						box.H( box.J, box.Q + 2*dy, box.V, box.BC - 2*dy );
					}
					else
					{
						box.H( box.J, box.Q, box.V, box.BC + 2*dy );
					}

					// The stored rectangle keeps the box corner but takes its size from
					// graph.NM(), while the group itself gets the widened box size.
					levelBounds[i] = new KZ( box.J, box.Q, (double)bounds.P, (double)bounds.I );
					graph.EY( levelGroups[i], box.V, box.BC );
				}

				for ( VGC it = levelEdges[i].WB(); it.J; it.Q() )
					graph.QC( it.EC );
				for ( SCC it = levelNodes[i].XB(); it.J; it.Q() )
					graph.QC( it.LC );
			}

			for ( int i = 0; i < levelCount; i++ )
			{
				for ( SCC it = levelNodes[i].XB(); it.J; it.Q() )
					graph.XC( it.LC );
			}
			for ( int i = 0; i < levelCount; i++ )
			{
				for ( VGC it = levelEdges[i].WB(); it.J; it.Q() )
					graph.XC( it.EC );
			}

			// The last level has no group, so placement starts at levelCount - 2; without a grid
			// each level goes to CY of its group.
			if ( grid <= 0 )
			{
				for ( int i = levelCount - 2; i >= 0; i-- )
				{
					DBC group = levelGroups[i];
					this.HQ( graph, levelNodes[i], levelEdges[i], graph.CY( group ), levelBounds[i] );
				}
			}
			else
			{
				for ( int i = levelCount - 2; i >= 0; i-- )
				{
					DBC group = levelGroups[i];
					// With a grid, the offset from the stored corner to the group's VM/GY values
					// is passed through VSM.P in grid units and scaled back.
					double dx = VSM.P( ( graph.VM( group ) - levelBounds[i].HB ) / grid ) * grid;
					double dy = VSM.P( ( graph.GY( group ) - levelBounds[i].SB ) / grid ) * grid;
					double x = levelBounds[i].HB + dx;
					double y = levelBounds[i].SB + dy;
					this.HQ( graph, levelNodes[i], levelEdges[i], new SZ( x, y ), levelBounds[i] );
				}
			}

			hierarchy.V();

			// Pairs the CM() map made at the start of YL with MM(), after hierarchy.V() has done
			// the same for its own map.
			graph.MM( levelOf );
		}
	} // LFM
} // namespace A
