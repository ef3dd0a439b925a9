/*
 * Computes a grid-cell size and offset for each node of a graph. a8 must run first: it creates
 * three node maps, finds one grid scale from every included node's size, padding, margin and
 * per-side port data, then fills those maps. The accessors only read the maps, and Jy passes the
 * three maps to the graph's p() through NC once they are no longer needed.
 */
using System;

namespace M
{
	sealed class BKp : BKI
	{

		public BKp(int nominalNodeSize)
		{
			this.nominalNodeSize = nominalNodeSize;
		}

		public void a8( BGK inputG )
		{
			rM.m( this, "Prescribed size model !" );
			graph = inputG;
			rH ydm = (rH) (object) inputG.p();
			includedMap = ydm.Mr();
			cellSizeMap = ydm.Mr();
			cellOffsetMap = ydm.Mr();

			// The scale starts at the nominal node size and can only shrink below it in the first
			// pass.
			double scale = nominalNodeSize;
			Bx marginDp = ydm.gJ( HU.q );
			Bx paddingDp = ydm.gJ( (object) BKO.l );

			rG nodes = ydm.Mg();
			while( nodes.I )
			{
				rF node = nodes.a;
				if( inputG.kX( node ) )
				{
					includedMap.k( node, true );
					int[][] portsC = inputG.kD( node );
					// Sides 1 and 3 feed the vertical count and sides 0 and 2 the horizontal count
					// further down.
					int[] segmentCount = new int[ 4 ];
					for( int side = 0; side < 4; ++side )
					{
						int first = portsC[ side ][ 0 ];
						int last = portsC[ side ][ 2 ];
						// When the two outer entries of a side are equal, that value is used
						// directly as the side's count.
						if( first != last )
						{
							int upper = first < last ? last : first;
							segmentCount[ side ] = pC.Wuf.b( 0, upper - ( 1 - portsC[ side ][ 1 ] ), 410, 'Ǜ' );
						}
						else
						{
							segmentCount[ side ] = first;
						}
					}

					int margin = 0;
					if( marginDp != null ) margin = marginDp.r( node );

					int paddingTop = 0;
					int paddingBottom = 0;
					int paddingLeft = 0;
					int paddingRight = 0;
					if( paddingDp != null )
					{
						BKO.Wnn nodePadding = (BKO.Wnn) paddingDp.I( node );
						if( nodePadding != null )
						{
							paddingTop = nodePadding.a();
							paddingBottom = nodePadding.h();
							paddingLeft = nodePadding.c();
							paddingRight = nodePadding.b();
						}
					}

					int verticalSegments = segmentCount[ 1 ] > segmentCount[ 3 ] ? segmentCount[ 1 ] : segmentCount[ 3 ];
					int horizontalSegments = segmentCount[ 0 ] > segmentCount[ 2 ] ? segmentCount[ 0 ] : segmentCount[ 2 ];
					// In the first pass the usable half-extent excludes padding and then the
					// margin, so the scale fits the inner area.
					double halfWidth = ( ydm.Y( node ) - paddingLeft - paddingRight ) / 2.0;
					double halfHeight = ( ydm.K( node ) - paddingTop - paddingBottom ) / 2.0;
					if( margin > BGB.v( halfWidth, halfHeight, 986, 989 ) )
					{
						margin = re.JF( BBr.b( BGB.v( halfWidth, halfHeight, 770, 773 ), 910, 'Ϝ' ) );
					}
					halfWidth -= margin;
					halfHeight -= margin;

					// int.MaxValue stands for no constraint, so a side with zero segments never
					// lowers the scale.
					double widthScale = int.MaxValue;
					double heightScale = int.MaxValue;
					if( verticalSegments > 0 ) heightScale = halfHeight / verticalSegments;
					if( heightScale < scale ) scale = heightScale;
					if( horizontalSegments > 0 ) widthScale = halfWidth / horizontalSegments;
					if( widthScale < scale ) scale = widthScale;
				}
				else
				{
					includedMap.k( node, false );
				}
				nodes.X();
			}

			// A zero scale would divide by zero in the reciprocal and in the subdivision below.
			if( scale == 0 ) scale = 1;
			if( scale > 1 ) scale = BBr.b( scale, 705, 'ʓ' );
			else scale = 1 / CU.JH.F( 1 / scale, 452, 410 );

			// The nominal size is rounded up to a whole number of cells. For example, nominal 10
			// with scale 3 gives subdivision ceil(3.33) = 4, and the scale is then reset to 10 / 4
			// = 2.5 so that it divides the nominal size exactly.
			subdivision = re.JF( Math.Ceiling( nominalNodeSize / scale ) );
			scale = (double) nominalNodeSize / (double) subdivision;

			rG np = ydm.Mg();
			while( np.I )
			{
				rF nc = np.a;
				if( inputG.kX( nc ) )
				{
					int margin = 0;
					if( marginDp != null ) margin = marginDp.r( nc );

					int paddingTop = 0;
					int paddingBottom = 0;
					int paddingLeft = 0;
					int paddingRight = 0;
					if( paddingDp != null )
					{
						BKO.Wnn nodePadding = (BKO.Wnn) paddingDp.I( nc );
						if( nodePadding != null )
						{
							paddingTop = nodePadding.a();
							paddingBottom = nodePadding.h();
							paddingLeft = nodePadding.c();
							paddingRight = nodePadding.b();
						}
					}

					// This pass uses the full half-size without subtracting padding. Only the
					// margin check below takes padding into account.
					double halfWidth = ydm.Y( nc ) / 2.0;
					double halfHeight = ydm.K( nc ) / 2.0;
					// The count is doubled, so cellsX and cellsY are always even. That makes
					// cellsX * subdivision / 2 an exact integer division.
					int cellsX = re.JF( CU.JH.F( halfWidth / nominalNodeSize, 920, 966 ) ) * 2;
					int cellsY = re.JF( CU.JH.F( halfHeight / nominalNodeSize, 503, 425 ) ) * 2;
					if( margin > BGB.v( ( 2.0 * halfWidth - paddingLeft - paddingRight ) / 2.0, ( 2.0 * halfHeight - paddingTop - paddingBottom ) / 2.0, 221, 218 ) )
					{
						margin = re.JF( BBr.b( BGB.v( ( 2.0 * halfWidth - paddingLeft - paddingRight ) / 2.0, ( 2.0 * halfHeight - paddingTop - paddingBottom ) / 2.0, 733, 730 ), 274, 'ŀ' ) );
					}

					// The offset is half the node's cell span, counted in subdivisions, minus the
					// node's inner half-width measured in scale units.
					int offsetX = re.JF( cellsX * subdivision / 2 - BBr.b( ( halfWidth - margin ) / scale, 202, '\u0098' ) );
					int offsetY = re.JF( cellsY * subdivision / 2 - BBr.b( ( halfHeight - margin ) / scale, 793, '͋' ) );
					cellOffsetMap.E( nc, new BKW( offsetX, offsetY ) );
					cellSizeMap.E( nc, new BKW( cellsX, cellsY ) );
				}
				np.X();
			}
		}

		public bool a9()
		{
			return false;
		}
		public int DP( rF node )
		{
			BKW bkW = ( BKW ) cellOffsetMap.I( node );
			return bkW.J;
		}
		public int DX( rF node )
		{
			BKW bkW = ( BKW ) cellOffsetMap.I( node );
			return bkW.Y;
		}
		public bool Do( rF node )
		{
			return includedMap.z( node );
		}
		public int DB( rF node )
		{
			BKW bkW = ( BKW ) cellSizeMap.I( node );
			return bkW.J;
		}
		public int Dq( rF node )
		{
			BKW bkW = ( BKW ) cellSizeMap.I( node );
			return bkW.Y;
		}
		public bool DJ( rF node )
		{
			return Do( node );
		}

		public double bg()
		{
			return subdivision;
		}

		public int bh()
		{
			return 1;
		}

		public bool JM()
		{
			return true;
		}

		public void Jy()
		{
			graph.p().NC( includedMap );
			graph.p().NC( cellSizeMap );
			graph.p().NC( cellOffsetMap );
		}

		/// <summary>
		/// Set by a8. The accessors and Jy depend on that call, because before it these fields are
		/// still null.
		/// </summary>
		private BGK graph;
		private rS includedMap;
		private rS cellSizeMap;
		private rS cellOffsetMap;
		/// <summary>
		/// Number of grid units per nominal node size. bg returns it as the grid spacing.
		/// </summary>
		private int subdivision;
		private readonly int nominalNodeSize;
	}
}
