/*
 * Builds a port graph from an orthogonal representation and adds the edges that place nodes, bends
 * and edge ends on it. The constructor picks a drawer from an algorithm code, and the drawer
 * decides per node (RR) whether that node gets four port nodes or a single one. CreatePorts fills
 * portMap, which later steps read back as pOV. AssignEdgeNodes fills edgeNodeMap and
 * oppositeNodeMap, which the placement steps read. DoLayout then runs PlaceWithModel or
 * PlaceSimple; both walk the faces of every four-port node side by side and add port edges to
 * portRepresentation, and PlaceWithModel also records signed offsets in edgeOffsetMap.
 */
using System;
using Algorithms.B.Q.J;
using Algorithms.E;
using Algorithms.G;
using Algorithms.H.M;
using Algorithms.I.J;
using zaldaNia.Geometry;
using zaldaNia.Util;

namespace E
{
	/// <summary>
	/// Provides support for orthogonal graph layout.
	/// </summary>
	internal sealed partial class HoX
	{
		/// <summary>
		/// Performs the orthogonal layout algorithm on the given graph. 
		/// </summary>
		/// <param name="graph">the graph to be laid out</param>
		/// <param name="algorithm">the used orthogonal drawing algorithm</param>
		/// <param name="gridDistance">the distance between adjacent nodes</param>
		/// <exception cref="System.ArgumentException">if the grid distance is less than one or the algorithm code is unknown</exception>
		public HoX( Hoj graph, short algorithm, int gridDistance )
		{
			// baseGraph supplies the nodes and edges that later loops iterate, while
			// representation is queried for their face and side data.
			baseGraph = graph.p();
			representation = graph;
			this.gridDistance = gridDistance;
			// The check runs after assignment. A value of zero would make factor in PlaceWithModel
			// zero, and that factor is used as a divisor.
			if( this.gridDistance < 1 )
				throw new System.ArgumentException( "Invalid grid distance !" );
			// CreateDrawer reads the gridDistance field, so the field must be set first; an
			// unknown code yields null and the exception.
			drawer = CreateDrawer( algorithm );
			if( drawer == null )
				throw new System.ArgumentException( "Invalid node model !" );
			modelFlag = drawer.a9();
		}

		/// <summary>
		/// returns the orthogonal drawing algorithm matching the given code.
		/// </summary>
		protected HWF CreateDrawer( short algo )
		{
			// Codes 0, 1 and 2 create drawers that receive gridDistance; codes 3 and 4 do not. Any
			// other value falls through to null, which the constructor rejects.
			switch( algo )
			{
				case K3_ALGORITHM:
					return new Hua();
				case KNODEMODEL_ALGORITHM:
					return new HWZ( gridDistance );
				case MODEL_ONENODE_ALGORITHM:
					return new HuN( gridDistance );
				case SIMPLE_ALGORITHM:
					return new HuH();
				case STRICT_ALGORITHM:
					return new HuS( gridDistance );
			}
			return null;
		}

		/// <summary>
		/// enables or disables debug mode.
		/// </summary>
		public static void a( bool D ) 
		{
			// Both fields are static, so the setting applies to every instance at once.
			if( D )
			{
				debugLevel = 1;
				debugMode = true;     
			}
			else
			{
				debugLevel = 0;
				debugMode = false;
			}
		}

		/// <summary>
		/// Returns the option flag.
		/// </summary>
		public bool i() 
		{
			return option;
		}

		/// <summary>
		/// Sets the option flag.
		/// </summary>
		public void b( bool placeLabels ) 
		{
			option = placeLabels;
		}
		
		/// <summary>
		/// Returns the port representation.
		/// </summary>
		public HoT g()
		{
			return portRepresentation;
		}

		public ai h()
		{
			return bvx;
		}

		/// <summary>
		/// Every source and target of graph1's edges must already have a portMap entry, because
		/// TranslateEdge casts the looked-up value without a null check.
		/// </summary>
		private void CopyEdges( Hoj graph1, Hoj graph2 )
		{
			HI it = graph1.i();
			while( it.m )
			{
				Haa edge = ( Haa ) it.G;
				graph2.a( TranslateEdge( edge ) );
				it.J();
			}
		}
		
		/// <summary>
		/// The side of the edge selects which ports are joined. For example, side L runs from the
		/// source's IH port to the target's Ig port, and side bwe runs from Io to Ig. For a pOn
		/// node all four accessors give the same node, so the side has no effect there. The values
		/// d() and a() and the side itself are copied unchanged.
		/// </summary>
		private Haa TranslateEdge( Haa edge )
		{
			SN source = edge.e();
			SN target = edge.b();
			Haa result;
			HoX.pOV sp = ( HoX.pOV ) portMap.q( source );
			HoX.pOV tp = ( HoX.pOV ) portMap.q( target );
			HaS side1 = edge.c();
			if( side1 == HaS.L )
				result = new Haa( sp.IH(), tp.Ig(), edge.d(), edge.a(), side1 );
			else if( side1 == HaS.x )
				result = new Haa( sp.Ig(), tp.IH(), edge.d(), edge.a(), side1 );
			else if( side1 == HaS.bwe )
				result = new Haa( sp.Io(), tp.Ig(), edge.d(), edge.a(), side1 );
			else
				result = new Haa( sp.Ig(), tp.Io(), edge.d(), edge.a(), side1 );
			return result;
		} 

		/// <summary>
		/// performs the layout 
		/// </summary>
		protected void DoLayout()
		{
			// drawer.IN() selects the bend placement. PlaceWithModel uses the drawer's size values
			// and optional coordinates, while PlaceSimple only chains bends together.
			if( drawer.IN() )
				PlaceWithModel();
			else
				PlaceSimple();
		}
		
		#region MAIN_METHODS

		/// <summary>
		/// replaces each node by four ports or a single port in the port graph
		/// </summary>
		private void CreatePorts( )
		{
			// Must run before every method that casts portMap entries to pOV. For four-port nodes
			// the ports are created in the order first, fourth, third, second, and each one is
			// registered with Jg.
			So it = baseGraph.Rt();
			while( it.m )
			{
				SN v = it.w;
				if( drawer.RR( v ) )
				{
					// create 4 port nodes
					pOY pp = new pOY();
					SN p = portGraph.i();
					portRepresentation.Jg( p );
					pp.SetFirst( p );
					p = portGraph.i();
					portRepresentation.Jg( p );
					pp.SetFourth( p );
					p = portGraph.i();
					portRepresentation.Jg( p );
					pp.SetThird( p );
					p = portGraph.i();
					portRepresentation.Jg( p );
					pp.SetSecond( p );

					// store ports
					portMap.q( v, pp );
				}
				else
				{
					// A single-port node gets one new port node. Each property of v tested on
					// representation is forwarded to that port; both sX and sW lead to sU.
					SN p = portGraph.i();
					if( representation.sX( v ) )
						portRepresentation.sU( p );
					if( representation.sc( v ) )
						portRepresentation.sk( p );
					if( representation.sW( v ) )
						portRepresentation.sU( p );
					portMap.q( v, new pOn( p ) );
				}
				it.J();
			}
		}

		/// <summary>
		/// returns the edge at node v where the walk around its faces starts
		/// </summary>
		protected HZ GetStartEdge( SN v ) 
		{
			// Returns null when v.Q is zero. Otherwise f marks which face indices from ll occur,
			// and NrFace is the smallest of them. Every index must be 0..3, or f[i] goes out of
			// range.
			if( v.Q == 0 )
				return null;
			short[] f = new short[4];
			int NrFace = 4;
			HZ edge = null;
			SH adjs = v.pu();
			while( adjs.m )
			{
				edge = adjs.s;
				int i = representation.ll( edge );
				f[i] = 1;
				if( i < NrFace )
					NrFace = i;
				adjs.J();
			}
			bool ok = true;
			// With at least two distinct indices, the first loop steps past the first edge outside
			// the smallest face, and the second loop returns the next edge in it, which starts
			// that face's run. Example: indices 0,0,1,0 give NrFace 0; the first loop passes the
			// first three edges, and the fourth edge is returned.
			if( f[0] + f[1] + f[2] + f[3] != 1 )
			{
				adjs = v.pu();
				// pass the edges at the smallest face
				while( ok )
				{
					edge = adjs.s;
					if( representation.ll( edge ) != NrFace )
						ok = false;
					adjs.gW();
				}
				ok = true;
				// get the next edge at the smallest face
				while( ok )
				{
					edge = adjs.s;
					if( representation.ll( edge ) == NrFace )
						ok = false;
					adjs.gW();
				}
				return edge;
			}
			// When every edge shares one face index, the first edge for which representation.sU
			// gives 4 is returned.
			adjs = v.pu();
			while( ok )
			{
				edge = adjs.s;
				if( representation.sU( edge ) == 4 )
					ok = false;
				adjs.gW();
			}
			return edge;
		}
		
		/// <summary>
		/// Creates an edge from w to makestop carrying the direction dir, xplace and yplace. It
		/// then creates the reverse edge with the opposite direction opp, links the first edge to
		/// it through Fc, and returns the reverse. Null is returned when the HHM.X test holds.
		/// </summary>
		private HZ CreateEdgePair( SN v, SN w,
			SN makestop,
			int prop,
			double xplace,
			int yplace )
		{
			HaS dir;
			HaS opp;
			HZ result;
			if( HHM.X<object, object>( w, makestop, 6, 119 ) )
				return null;
			dir = HaS.G( prop ).c();
			opp = HaS.G( prop ).h();
			result = portGraph.X( w, makestop );      
			portRepresentation.Fc( result, HNu.C<object>( dir, 942, 'ν' ) );
			portRepresentation.Fc( result, xplace );
			portRepresentation.Fc( result, yplace );
			// construct a copy ( resCopy ) of result
			HZ resCopy;
			SH adjs = makestop.pu();
			// If makestop already has adjacent edges, the reverse is inserted relative to the edge
			// found after one step of its adjacency iterator; otherwise a plain edge is added.
			if( adjs.m )
			{
				adjs.J();
				HZ e = adjs.s;
				resCopy = portGraph.Q( makestop, e, w, null, Su.j, Su.x );
			}
			else
				resCopy = portGraph.X( makestop, w );

			portRepresentation.Fc( resCopy, HNu.C<object>( opp, 278, 'ą' ) );
			portRepresentation.Fc( resCopy, xplace );
			portRepresentation.Fc( resCopy, yplace );
			portRepresentation.Fc( result, resCopy );
			return resCopy;
		}

		/// <summary>
		/// assigns a port node to each edge and the port node of its reverse edge
		/// </summary>
		private void AssignEdgeNodes( )
		{
			// For each node, the walk starts at GetStartEdge and follows the aa successor for
			// degPFace[f] edges per face, four faces in turn, so it covers as many edges as
			// degPFace sums to. Each walked edge is mapped to its port node.
			So nIt = baseGraph.Rt();
			while( nIt.m )
			{
				SN node = nIt.w;
				int[] degPFace = representation.sl( node );
				HZ est = GetStartEdge( node );
				for( int itFace = 0 ; itFace < 4 ; itFace++ )
				{
					for( int itServe = 0 ; itServe < degPFace[itFace] ; itServe++ )
					{
						SN origin = GetEdgeNode( est );
						edgeNodeMap.q( est, origin );
						est = representation.o().aa( est );
					}
				}
				nIt.J();
			}
			// The opposite node of an edge is the port node of its reverse (sk). Both directions
			// must already be mapped by the first pass.
			SH eIt = baseGraph.RC();
			while( eIt.m )
			{
				HZ edge = eIt.s;
				HZ reverse = representation.sk( edge );
				oppositeNodeMap.q( edge, edgeNodeMap.q( reverse ) );
				oppositeNodeMap.q( reverse, edgeNodeMap.q( edge ) );
				eIt.J();
			}
		}

		private SN GetEdgeNode( HZ simple )
		{
			SN end;
			// Four-port nodes get a fresh port node for each edge, while all edges of a
			// single-port node share its one port.
			if( drawer.RR( simple.j ) )
			{
				end = portGraph.i();
				portRepresentation.sT( end );
			}
			else
			{
				HoX.pOV pert = ( HoX.pOV ) portMap.q( simple.j );
				end = pert.Ig();
			}
			return end;
		}
		
		/// <summary>
		/// Links the Ig port to the Ie port of each four-port node twice. One edge has side bwe and
		/// length RW, the other has side L and length Ry, and both carry prop 0 when Rk holds and 1
		/// otherwise.
		/// </summary>
		private void AddNodeEdges( )
		{
			So nIt = baseGraph.Rt();
			while( nIt.m ) 
			{
				SN node = nIt.w;
				if( !drawer.RR( node ) ) 
				{
					// The iterator must be advanced before continue, or the loop would revisit the
					// same node forever.
					nIt.J();
					continue;
				}
				HoX.pOV nodep = ( HoX.pOV ) portMap.q( node );
				SN bnw = nodep.Ig();
				SN bse = nodep.Ie();
				int prop = drawer.Rk( node ) ? 0 : 1;
				Haa edge = new Haa( bnw, bse, drawer.RW( node ), prop, HaS.bwe );
				portRepresentation.a( edge );
				Haa edge2 = new Haa( bnw, bse, drawer.Ry( node ), prop, HaS.L );
				portRepresentation.a( edge2 );
				nIt.J();
			}
		}

		/// <summary>
		/// For each face, the walk starts at its second edge and goes around until it is back
		/// there. Each edge's value from ll is replaced by the side index of its difference to the
		/// previous edge's direction, so the first edge is the reference for the second.
		/// </summary>
		private void NormalizeFaces( )
		{
			Haq it = portRepresentation.G();
			while( it.m )
			{
				HaC ft = it.hd();
				SH adjs = ft.IF();
				HZ pos = adjs.s;
				adjs.J();
				HZ begin = adjs.s;
				// go around face
				do
				{
					HZ edge = adjs.s;
					HaS fedge = portRepresentation.lG( pos ).d();
					int fp = fedge.i();
					int pedge = portRepresentation.ll( edge );
					portRepresentation.Fb( edge, HaS.G( pedge - fp ).i() );
					pos = edge;
					adjs.gW();
				}
				while( adjs.s != begin );
				it.J();
			}
		}

		/// <summary>
		/// connects the bends of each face side in a chain
		/// </summary>
		private void PlaceSimple( )
		{
			Sq.G(this, 1, "Do not center edges !");
			// Only four-port nodes are handled. For each of the four sides with a nonzero bend
			// count, the path is the ingoing bends, then the turn edge, then the outgoing bends.
			// Consecutive entries get their edge nodes joined by an edge of length 1. Example: two
			// ingoing bends, a turn and one outgoing bend give four entries and three chain edges.
			So fit = baseGraph.Rt();
			while( fit.m )
			{
				SN face = fit.w;
				if( drawer.RR( face ) )
				{
					int[][] faceDeg = representation.sd( face );
					for( int faceType = 0 ; faceType < 4 ; faceType++  )
					{
						HaS prop = HaS.G( faceType );
						int[] predicate = faceDeg[faceType];
						int sum = predicate[0] + predicate[1] + predicate[2];
						if( sum == 0 )
							continue;
						SW ingoingBends = new SW();
						SW outgoingBends = new SW();
						HZ turn = CollectBends( face, prop, ingoingBends, outgoingBends, predicate );
						// construct path
						SW path = new SW();
						path.P( (HI) ingoingBends.u() );
						path.Add( turn );
						path.P( (HI) outgoingBends.u() );
						// The side of each chain edge comes from the character '>' when prop.g()
						// holds, and from '_' otherwise.
						char sort=( prop.g() ? '>' : '_' );
						HZ previousPath = null;

						SH itPath = path.u();
						while( itPath.m )
						{
							HZ paths = itPath.s;
							if( previousPath != null )
							{
								SN source = ( SN )edgeNodeMap.q( previousPath );
								SN target = ( SN )edgeNodeMap.q( paths );
								Haa edge = new Haa( source, target, 1, 1, HaS.Q( sort ) );
								portRepresentation.a( edge );
							}
							previousPath = paths;
							itPath.J();
						}
					}	
				} 
				fit.J();
			}	
		}
		
		private void PlaceWithModel( ) 
		{
			HF orderFacesME = representation.p().gJ( FP.c );
			HF coords = representation.p().gJ( Huo.r );
			// Face ordering data is used only with the HuN drawer, and only when the
			// representation supplies FP.c data.
			bool useOrder = drawer is HuN && orderFacesME != null;
			So fit = baseGraph.Rt();
			while( fit.m )
			{
				SN face = fit.w;
				if( drawer.RR( face ) )
				{
					HoX.pOV wd = ( HoX.pOV ) portMap.q( face );
					int[][] faceDeg = representation.sd( face );
					for( int faceType = 0 ; faceType < 4 ; faceType++ )
					{
						HaS prop = HaS.G( faceType );
						int[] predicate = faceDeg[faceType];
						int sum = predicate[0] + predicate[1] + predicate[2];
						if( sum == 0 )
							continue;
						SW firstCoords = new SW();
						SW conserv = new SW();
						HZ le = CollectBends( face, prop, firstCoords, conserv, predicate );
						conserv.q();
						int xdir = 0;
						int ydir = 0;
						// prop.g() takes ydir and xdir from RU and RW, and prop.a() takes them
						// from RX and Ry.
						if( prop.g() )
						{
							ydir = drawer.RU( face );
							xdir = drawer.RW( face );
						}
						if( prop.a() )
						{
							ydir = drawer.RX( face );
							xdir = drawer.Ry( face );
						}
						int graphScale = SC.Eb( drawer.bg() );
						int space = SC.Eb( FN.K( (double)ydir / (double)graphScale, 60, 124 ) );
						int extraRefSumme = ydir;
						int extraVertSumme = ydir;
						int extraRef = space;
						int extraVert = space;
						// When coordinate data exists and sX holds for the node, the node's
						// extents divided by factor are added to both sums, and extraRef and
						// extraVert are then recomputed from those sums.
						if( coords != null && representation.sX( face ) )
						{
							Huo.pUX widthHeight = ( Huo.pUX ) coords.q( face );
							if( widthHeight != null )
							{
								double factor = (double)gridDistance / (double)graphScale;
								if( prop.g() )
								{
									extraRefSumme += SC.Eb( Hor.pOp.B( widthHeight.c() / factor, 'ƥ', 459 ) );
									extraVertSumme += SC.Eb( Hor.pOp.B( widthHeight.b() / factor, 'ϟ', 945 ) );
								}
								else if( prop.a() )
								{
									extraRefSumme += SC.Eb( Hor.pOp.B( widthHeight.a() / factor, 'Ē', 380 ) );
									extraVertSumme += SC.Eb( Hor.pOp.B( widthHeight.h() / factor, 'Ϩ', 902 ) );
								}
							}
							extraRef = SC.Eb( FN.K( (double)extraRefSumme / (double)graphScale, 963, 899 ) );
							extraVert = SC.Eb( FN.K( (double)extraVertSumme / (double)graphScale, 1000, 936 ) );
						}
						// Half of what is left after both extras; zero if the extras
						// exceed xdir.
						int offset = Math.Max( 0, SC.Eb( Hor.pOp.B( ( xdir - extraRef - extraVert ) * 0.5, 'Ź', 279 ) ) );
						// firstCoords is distributed with keepState true, then the turn edge gets
						// its port edges, and finally conserv is distributed with keepState false.
						DistributeBends( firstCoords, wd, xdir, offset, graphScale, extraVertSumme + extraRefSumme, extraRef, true );
						if( le != null )
						{
							// With ordering data, both ends start at offset + space. For example,
							// with offset 2 and space 1, a horizontal side with state.e set gets
							// from 6 and to 0; a vertical side with neither e nor K set gets from
							// 6 and to 0 as well. Without ordering data, from and to are offset
							// plus extraRef and offset plus extraVert.
							if( useOrder && orderFacesME.q( face ) != null )
							{
								Wl state = ( ( WC ) orderFacesME.q( face ) ).U;
								HaS side = representation.Q( le ) ? prop.d() : prop;
								bool horizontal = side == HaS.x || side == HaS.bwe;
								int from = offset + space;
								int to = offset + space;
								if( state.e )
								{
									from = horizontal ? 2 * from : 0;
									to = horizontal ? 0 : 2 * to;
								}
								else if( !state.K )
								{
									from = horizontal ? 0 : 2 * from;
									to = horizontal ? 2 * to : 0;
								}
								AddPortEdges( le, wd, from, to );
							}
							else
								AddPortEdges( le, wd, offset + extraRef, offset + extraVert );
						}
						DistributeBends( conserv, wd, xdir, offset, graphScale, extraVertSumme + extraRefSumme, extraRef, false );
					}
				}
				fit.J();
			}
		}

		private void DistributeBends( SW facePath,
			HoX.pOV supportest,
			int xdir,
			int offset,
			int gridDistance,
			int fixedextra,
			int extraRef,
			bool keepState ) 
		{
			// heightOfSeq holds offset + 1 levels, each giving how many bends share one port
			// distance. The gridDistance parameter hides the field; PlaceWithModel passes
			// graphScale here.
			int facePathCount = facePath.i;
			if( facePathCount == 0 )
				return;
			int sign = keepState ? 1 : -1;
			int[] heightOfSeq = new int[offset + 1];
			double step = 1d;
			if( offset > 0 )
			{
				int dist = SC.Eb( FN.K( (double)facePathCount / (double)offset, 753, 689 ) );
				// remain is how many more slots the levels hold than there are bends. For example,
				// with 5 bends, offset 2 and dist 3, remain is 1, so the count at level 0 is
				// lowered by one.
				int remain = dist * offset - facePathCount;
				heightOfSeq[0] = SC.Eb( FN.K( dist * 0.5, 987, 923 ) );
				heightOfSeq[offset] = SC.Eb( Hor.pOp.B( dist * 0.5, '\u008E', 224 ) );
				for( int con = 1 ; con < offset ; con++ )
					heightOfSeq[con] = dist;
				// reduce the sequences to the number of bends
				for( int con = 0 ; con < remain ; con++ )
					heightOfSeq[con]--;
				step = (double)gridDistance / (double)dist;
			}
			else
			{
				// With offset zero, all bends go on one level, and step spreads xdir *
				// gridDistance - fixedextra over twice the bend count. For example, xdir 4,
				// gridDistance 10, fixedextra 0 and 5 bends give a step of 4.
				heightOfSeq[0] = facePathCount;
				if( xdir != 0 )
					step = ( xdir * gridDistance - fixedextra ) / ( facePathCount * 2d );
				else
					step = 0d;
			}

			SH first = facePath.u();
			int init = extraRef + offset;
			// Level 0 starts its offsets at 0, middle levels start at minus half their count times
			// step, and the last level starts at minus its full count times step. Each bend then
			// adds one step.
			for( int level = 0 ; level < heightOfSeq.Length ; level++ )
			{
				double dir = 0d;
				if( level > 0 )
					dir = -SC.Eb( FN.K( ( heightOfSeq[level] - 1 ) / 2d, 476, 412 ) ) * step;
				if( level == heightOfSeq.Length - 1 )
					dir = -heightOfSeq[level] * step;
				for( int count = 0 ; count < heightOfSeq[level] ; count++ )
				{
					HZ respos = first.s;
					// newOrder runs from init - sign * offset at level 0 to init at the top level,
					// and from + to always equals xdir. With keepState true, level 0 gets
					// extraRef.
					int newOrder = init - sign * ( offset - level );
					AddPortEdges( respos, supportest, newOrder, xdir - newOrder );
					first.J();
					// The same signed offset goes to the edge and to its reverse (sk).
					edgeOffsetMap.r( respos, sign * dir );
					edgeOffsetMap.r( representation.sk( respos ), sign * dir );
					dir += step;
				}
			}
		}
		
		private void AddPortEdges( HZ edge, HoX.pOV outerface, int from, int to ) 
		{
			Haa inedge = null;
			Haa outedge = null;
			SN target = ( SN ) edgeNodeMap.q( edge );
			HaS sourcesRect = representation.lG( edge );
			// The tests run in order, so a later match replaces an earlier pair. Sides k and bwe
			// get L-type port edges, and sides x and L get bwe-type ones.
			if( sourcesRect.Je( HaS.k ) )
			{
				inedge = new Haa( outerface.Ig(), target, from, 1, HaS.L );
				outedge = new Haa( target, outerface.IH(), to, 1, HaS.L );
			}
			if( sourcesRect.Je( HaS.bwe ) )
			{
				inedge = new Haa( outerface.Io(), target, from, 1, HaS.L );
				outedge = new Haa( target, outerface.Ie(), to, 1, HaS.L );
			}
			if( sourcesRect.Je( HaS.x ) )
			{
				inedge = new Haa( outerface.Ig(), target, from, 1, HaS.bwe );
				outedge = new Haa( target, outerface.Io(), to, 1, HaS.bwe );
			}
			if( sourcesRect.Je( HaS.L ) )
			{
				inedge = new Haa( outerface.IH(), target, from, 1, HaS.bwe );
				outedge = new Haa( target, outerface.Ie(), to, 1, HaS.bwe );
			}
			portRepresentation.a( inedge );
			portRepresentation.a( outedge );
		}

		/// <summary>
		/// collects the bends at the given side of the face into the two lists and returns the turn edge
		/// </summary>
		protected HZ CollectBends( SN face, HaS prop, SW firstCoords, SW conserv, int[] ary )
		{
			// Walks the node's edge cycle from GetStartEdge and keeps the first degree edges whose
			// side matches prop. The first ary[2] of them go to before; if ary[1] is 1, the next
			// one is the turn; the rest go to after. Example: ary {1,0,2} gives two edges in
			// before, no turn and one in after.
			firstCoords.Clear();
			conserv.Clear();
			HZ quit = null;
			SH itb = face.L( GetStartEdge( face ) );
			int size = 0;
			int degree = ary[0] + ary[1] + ary[2];
			if( degree == 0 )
				return null;
			SW before = new SW();
			SW after = new SW();
			while( size < degree )
			{
				HZ itb_edge = itb.s;
				if( representation.lG( itb_edge ).Je( prop ) )
				{
					if( size < ary[2] )
						before.Add( itb_edge );
					else if( size == ary[2] && ary[1] == 1 )
						quit = itb_edge;
					else
						after.Add( itb_edge );
					size++;
				}
				itb.gW();
			}
			// For sides k and L, both lists pass through q and are swapped, so firstCoords
			// receives the after edges.
			if( prop.Je( HaS.k ) || prop.Je( HaS.L ) )
			{
				before.q();
				after.q();
				firstCoords.P( (HI) after.u() );
				conserv.P( (HI) before.u() );
			}
			else
			{
				firstCoords.P( (HI) before.u() );
				conserv.P( (HI) after.u() );
			}
			// Without an explicit turn, one edge is taken from firstCoords when it is strictly
			// longer, and otherwise from conserv.
			if( quit == null )
			{
				if( firstCoords.i > conserv.i )
				{
					quit = firstCoords.B();
					firstCoords.HW( firstCoords.V );
				}
				else
				{
					quit = conserv.h();
					conserv.HW( conserv.q );
				}
			}
			return quit;
		}

		private void AlignBends( Sk cb )
		{
			// Collects base edges that are not HV, are straight under cb, and have RP at both
			// ends.
			SW edges = new SW();
			HNu dmRep = (HNu)representation.o();
			SH seIt = baseGraph.RC();
			while( seIt.m )
			{
				HZ sEIt = seIt.s;
				if( !dmRep.HV( sEIt ) && IsStraight( sEIt, cb ) && dmRep.RP( sEIt.j ) && dmRep.RP( sEIt.L ) )
					edges.Add( sEIt );
				seIt.J();
			}

			SH it = edges.u();
			while( it.m )
			{
				HZ edge = it.s;
				SH adj = edge.j.pK();
				// At each end, the first adjacent edge is used, or the next one when the first is
				// HV. When Rg differs between the two ends, the edge whose end has Rg serves as
				// the model.
				if( adj.s != null )
				{
					if( dmRep.HV( adj.s ) )
						adj.gW();
					HZ first = adj.s;
					HZ firstPartner = dmRep.HC( first );
					adj = edge.L.pu();
					if( adj.s != null )
					{
						if( dmRep.HV( adj.s ) )
							adj.gW();
						HZ second = adj.s;
						HZ secondPartner = dmRep.HC( second );
						if( dmRep.Rg( first.j ) != dmRep.Rg( second.L ) )
						{
							if( !dmRep.Rg( first.j ) )
							{
								first = second;
								firstPartner = secondPartner;
							}
							// The new edge and its partner copy the model's offset, its sd values
							// and its node mappings, with the edge node and opposite node swapped
							// for the partner.
							dmRep.Re( edge.j );
							HZ created = dmRep.Re( edge.L );
							dmRep.Jl( created );
							HZ createdPartner = dmRep.HC( created );
							edgeOffsetMap.r( created, edgeOffsetMap.r( first ) );
							edgeOffsetMap.r( createdPartner, edgeOffsetMap.r( first ) );
							representation.Fc( created, representation.sd( first ) );
							representation.Fc( createdPartner, representation.sd( firstPartner ) );
							edgeNodeMap.q( created, edgeNodeMap.q( first ) );
							oppositeNodeMap.q( created, oppositeNodeMap.q( first ) );
							oppositeNodeMap.q( createdPartner, edgeNodeMap.q( first ) );
							edgeNodeMap.q( createdPartner, oppositeNodeMap.q( first ) );

							// follow the chain at the source side
							HZ current = created;
							// While Jd holds at the chain's end, the matching edge around that
							// node is found, and the model's offset is copied to it and its
							// partner before moving on.
							while( dmRep.Jd( current.j ) )
							{
								HZ reference = dmRep.Re( current );
								SH around = current.j.L( current );
								around.gW();
								HZ next = around.s;
								while( dmRep.Re( dmRep.HC( next ) ) != reference )
								{
									around.gW();
									next = around.s;
								}
								HZ partner = dmRep.HC( next );
								edgeOffsetMap.r( partner, edgeOffsetMap.r( first ) );
								edgeOffsetMap.r( next, edgeOffsetMap.r( first ) );
								current = partner;
							}

							// follow the chain at the target side
							current = created;
							while( dmRep.Jd( current.L ) )
							{
								HZ reference = dmRep.Re( current );
								SH around = current.L.L( current );
								around.gW();
								HZ next = around.s;
								while( dmRep.Re( next ) != reference )
								{
									around.gW();
									next = around.s;
								}
								HZ partner = dmRep.HC( next );
								edgeOffsetMap.r( next, edgeOffsetMap.r( first ) );
								edgeOffsetMap.r( partner, edgeOffsetMap.r( first ) );
								current = next;
							}
						}
					}
				}
				it.J();
			}
		}

		private bool IsStraight( HZ edge, Sk cb )
		{
			// True only when both cb values agree at the source and the target.
			return cb.wA( edge.j ) == cb.wA( edge.L ) &&
				cb.ww( edge.j ) == cb.ww( edge.L);
		}

		/// <summary>
		/// Returns the shiftable count.
		/// </summary>
		public int k() 
		{
			return shiftableCount;
		}
		
		/// <summary>
		/// Returns the port mode.
		/// </summary>
		public int m() 
		{
			return portMode;
		}

		/// <summary>
		/// Returns the size increment.
		/// </summary>
		public int l() 
		{
			return sizeIncrement;
		}
		#endregion
		// codes of the drawing algorithms
		private const short SIMPLE_ALGORITHM = 3; 
		private const short MODEL_ONENODE_ALGORITHM = 0;
		private const short KNODEMODEL_ALGORITHM = 2;
		private const short STRICT_ALGORITHM = 1;
		private const short K3_ALGORITHM = 4;
		/// <summary>
		/// Static, so shared by all instances and set through a.
		/// </summary>
		private static int debugLevel = 0;
		private static bool debugMode = false;
		protected Hoj representation;
		protected HWF drawer;
		protected zaldaNia.jalsaTro.Algorithms.Graph portGraph;
		protected zaldaNia.jalsaTro.Algorithms.Graph baseGraph;
		protected Mr nodeMapping;
		protected HoT portRepresentation;
		protected bool modelFlag = true;
		/// <summary>
		/// -1 until changed; k and m return these values unchanged.
		/// </summary>
		protected int shiftableCount = -1;
		protected int portMode = -1;
		protected int gridDistance;
		protected int sizeIncrement;
		private bool option = false;
		/// <summary>
		/// Maps each base node to its pOV ports; filled by CreatePorts.
		/// </summary>
		protected Sa portMap;
		/// <summary>
		/// Maps each base edge to the port node at its source end.
		/// </summary>
		protected SB edgeNodeMap;
		/// <summary>
		/// Maps each base edge to the port node of its reverse.
		/// </summary>
		protected SB oppositeNodeMap;
		/// <summary>
		/// Holds a signed offset per edge, written by DistributeBends and AlignBends.
		/// </summary>
		protected SB edgeOffsetMap;

		/// <summary>
		/// Gives a node's four border ports, so callers need not tell four-port nodes from
		/// single-port ones.
		/// </summary>
		internal interface pOV
		{
			SN Ig();
			SN IH();
			SN Ie();
			SN Io();
		}

		/// <summary>
		/// Ig, IH, Ie and Io return first, second, third and fourth; CreatePorts fills them in the
		/// order first, fourth, third, second.
		/// </summary>
		internal sealed class pOY : HoX.pOV
		{
			internal SN first;
			internal SN second;
			internal SN third;
			internal SN fourth;

			internal void SetFirst( SN C )
			{
				first = C;
			}
			
			internal void SetSecond( SN C )
			{
				second = C;
			}
			
			internal void SetThird( SN C )
			{
				third = C;
			}
			
			internal void SetFourth( SN C )
			{
				fourth = C;
			}

			public  SN Ig()
			{
				return first;
			}

			public  SN IH()
			{
				return second;
			}
			
			public  SN Ie()
			{
				return third;
			}
			
			public  SN Io()
			{
				return fourth;
			}
		}
		
		/// <summary>
		/// a simple node without ports that returns the node for all border ports
		/// </summary>
		internal sealed class pOn : HoX.pOV
		{
			/// <summary>
			/// The single port shared by all four border positions.
			/// </summary>
			internal SN node;
			
			internal pOn( SN v )
			{
				node = v;
			}
			
			public  SN Ig()
			{
				return node;
			}
			
			public  SN IH()
			{
				return node;
			}
			
			public  SN Ie()
			{
				return node;
			}
			
			public  SN Io()
			{
				return node;
			}
		}
	}
}
