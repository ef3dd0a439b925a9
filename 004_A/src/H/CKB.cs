/*
 * Lays out a node's children either as one row above or below it, or as one column beside it. It
 * then offsets the node itself along that row or column and adds points to the child edges. vt
 * drives the work. It stacks each child's bounds from j next to the previous ones and tracks a
 * median coordinate. It then picks an offset for the parent from the alignment code, and only
 * after that calls B on each child edge in a second pass. U adds points for the node's own edge
 * a.O, and H returns a comparator keyed to the same axis as the placement.
 */
using System;
using System.Collections;

namespace H {
public class CKB : II, Ix, ICloneable
  {
    /// <summary>
    /// In the row layout this is the gap between the parent and its children, half on each side of
    /// the shared reference profile; in the column layout it is the gap between consecutive
    /// children.
    /// </summary>
    private double verticalDistance;
    /// <summary>
    /// In the row layout this is the gap between consecutive children; in the column layout it is
    /// the parent-to-children gap, split in halves around the profile.
    /// </summary>
    private double horizontalDistance;

    /// <summary>
    /// Stored as an sbyte code: 0 puts the row below the parent, 2 above it, 1 a column on the
    /// right side, and any other value takes the column branch for the left side.
    /// </summary>
    private sbyte placement;

    /// <summary>
    /// Every shorter constructor chains to the five-argument one. The defaults used here are
    /// placement 0, alignment 2, routing style 1 and 40 for both distances.
    /// </summary>
    public CKB() : this( (CGM)0, (CGC)2, (CGY)1, 40d , 40d ) {}
    public CKB( CGM placement , double verticalDistance , double horizontalDistance ) : this( placement , (CGC)2 , (CGY)1 , verticalDistance , horizontalDistance ) {}
    public CKB( CGM placement , CGC alignment , double verticalDistance , double horizontalDistance ) : this( placement , alignment , (CGY)1 , verticalDistance , horizontalDistance ) {}
    private sbyte alignment = 1;
    private sbyte routingStyle = 1;
    public CKB( CGM placement , CGC alignment , CGY routingStyle , double verticalDistance , double horizontalDistance ) {
      this.placement = (sbyte)placement;
      this.alignment = (sbyte)alignment;
      this.routingStyle = (sbyte)routingStyle;
      this.verticalDistance = verticalDistance;
      this.horizontalDistance = horizontalDistance;
    }

    /// <summary>
    /// Returns the bounds of a merged with those of its children. The children are positioned
    /// first, the parent's bounds are offset next, and childrenBounds is merged only after that
    /// offset. This keeps the spacing the loop gave the children.
    /// </summary>
    protected override Ij.QJ vt( Ya a , Io b ) 
    {
      Ij.QJ bounds;
      Yl parentInfo = f.Pm( a );

      // With a.Y of zero nothing is stacked; the bounds from L go straight to the a.O step at the
      // end.
      if ( a.Y == 0 ) {
        bounds = L( a );
      } else {
        Ij.QJ childrenBounds = null;
        bounds = L( a );
        // insets is read from bounds before any shift and used later in the alignment switch.
        CE insets = bounds.f;
        if ( placement == 2 || placement == 0 ) {
          // children in a row above or below the parent
          CP profile = new CP( double.MinValue , double.MaxValue , 0d );
          bool below = placement == 0;
          CP rightBorder = null;
          double medianX = 0d;
          int index = 0;
          // Index of the middle child. With a.Y of 5 it is 2. With a.Y of 4 it is 1, and evenCount
          // makes the loop average the g values of indices 1 and 2.
          int median = a.Y % 2 == 1 ? ( a.Y - 1 ) / 2 : a.Y / 2 - 1;
          bool evenCount = a.Y % 2 == 0;
          // Below measures the parent's N(2) side against the profile and subtracts the half gap;
          // above measures the profile against N(0) and adds it. The child shifts in the loop
          // mirror both.
          if ( below ) {
            bounds.Y( 0d , bounds.N( 2 ).R( profile ) - verticalDistance * 0.5 );
          } else {
            bounds.Y( 0d , -profile.R( bounds.N( 0 ) ) + verticalDistance * 0.5 );
          }
          for ( YC edge = a.u ; edge != null ; edge = edge.k ) {
            Ij.QJ childBounds = j( edge.R );
            if ( below ) {
              childBounds.Y( 0d , -profile.R( childBounds.N( 0 ) ) + verticalDistance * 0.5 );
            } else {
              childBounds.Y( 0d , childBounds.N( 2 ).R( profile ) - verticalDistance * 0.5 );
            }
            childBounds.W( childBounds.g , childBounds.p , childBounds.g , 0d );
            // The first child only seeds rightBorder with its N(1) side. Each later child is first
            // shifted in x by horizontalDistance minus rightBorder.R of its N(3) side. Only then
            // is its N(1) side merged into rightBorder, so the next child is measured against
            // every child placed so far.
            if ( rightBorder != null ) {
              childBounds.Y( -rightBorder.R( childBounds.N( 3 ) ) + horizontalDistance , 0d );
              rightBorder.y( childBounds.N( 1 ) );
            } else {
              rightBorder = childBounds.N( 1 );
            }
            if ( childrenBounds != null ) {
              childrenBounds.U( childBounds );
            } else {
              childrenBounds = childBounds;
            }
            if ( evenCount ) {
              if ( index == median ) {
                medianX = childBounds.g;
              } else if ( index == median + 1 ) {
                medianX += childBounds.g;
                medianX *= 0.5;
              }
            } else if ( index == median ) {
              medianX = childBounds.g;
            }
            // p reads only the edge, so null is passed for parentInfo at this point.
            p( (Yl)null , childBounds , edge );
            index++;
          }

          double offsetX = 0d;
          double offsetY = 0d;
          // Cases 5 and 6 place the parent past childrenBounds.o by horizontalDistance, and 0 and
          // 7 place it before childrenBounds.t by it. Cases 1 and 4 line up an inset with one end,
          // and 3 uses the median g. Any other code, such as the default 2, centres on the mean of
          // o and t: with o 0, t 200 and insets.K 30, offsetX is 70. Cases 6 and 7 also offset y
          // by -f.E(a).
          switch ( alignment ) {
            case 5:
              offsetX = childrenBounds.o - insets.M + horizontalDistance;
              break;
            case 3:
              offsetX = medianX - insets.K;
              break;
            case 1:
              offsetX = childrenBounds.t - insets.c;
              break;
            case 0:
              offsetX = childrenBounds.t - insets.U - horizontalDistance;
              break;
            case 7:
              offsetX = childrenBounds.t - insets.U - horizontalDistance;
              offsetY = -f.E( a );
              break;
            case 6:
              offsetX = childrenBounds.o - insets.M + horizontalDistance;
              offsetY = -f.E( a );
              break;
            case 4:
              offsetX = childrenBounds.o - insets.U;
              break;
            default:
              offsetX = ( childrenBounds.o + childrenBounds.t ) * 0.5 - insets.K;
              break;
          }
          // The offset goes to bounds before childrenBounds is merged, so the children keep their
          // positions.
          bounds.Y( offsetX , offsetY );
          bounds.U( childrenBounds );
        } else {
          // children in a column left or right of the parent
          bool right = placement == 1;
          CP profile = new CP( double.MinValue , double.MaxValue , 0d );
          CP bottomBorder = null;
          double medianY = 0d;
          int index = 0;
          int median = a.Y % 2 == 1 ? ( a.Y - 1 ) / 2 : a.Y / 2 - 1;
          bool evenCount = a.Y % 2 == 0;
          if ( !right ) {
            bounds.Y( bounds.N( 1 ).R( profile ) - horizontalDistance * 0.5 , 0d );
          } else {
            bounds.Y( -profile.R( bounds.N( 3 ) ) + horizontalDistance * 0.5 , 0d );
          }
          for ( YC edge = a.u ; edge != null ; edge = edge.k ) {
            Ij.QJ childBounds = j( edge.R );
            if ( !right ) {
              childBounds.Y( -profile.R( childBounds.N( 3 ) ) + horizontalDistance * 0.5 , 0d );
            } else {
              childBounds.Y( childBounds.N( 1 ).R( profile ) - horizontalDistance * 0.5 , 0d );
            }
            childBounds.W( childBounds.g , childBounds.p , 0d , childBounds.p );
            if ( bottomBorder != null ) {
              // A later child is shifted in y by verticalDistance minus this overlap measure; only
              // then is its N(2) side merged into bottomBorder.
              double shift = bottomBorder.R( childBounds.N( 0 ) );
              childBounds.Y( 0d , -shift + verticalDistance );
              bottomBorder.y( childBounds.N( 2 ) );
            } else {
              bottomBorder = childBounds.N( 2 );
            }
            if ( childrenBounds != null ) {
              childrenBounds.U( childBounds );
            } else {
              childrenBounds = childBounds;
            }
            if ( evenCount ) {
              if ( index == median ) {
                medianY = childBounds.p;
              } else if ( index == median + 1 ) {
                medianY += childBounds.p;
                medianY *= 0.5;
              }
            } else if ( index == median ) {
              medianY = childBounds.p;
            }
            p( (Yl)null , childBounds , edge );
            index++;
          }

          double offsetX = 0d;
          double offsetY = 0d;
          // These are the same choices as the row switch, with y in place of x. Cases 6 and 7
          // offset x by -f.R(a), and the default centres on the mean of v and k minus insets.G.
          switch ( alignment ) {
            case 7:
              offsetY = childrenBounds.k - insets.V - verticalDistance;
              offsetX = -f.R( a );
              break;
            case 5:
              offsetY = childrenBounds.v - insets.C + verticalDistance;
              break;
            case 0:
              offsetY = childrenBounds.k - insets.V - verticalDistance;
              break;
            case 4:
              offsetY = childrenBounds.v - insets.V;
              break;
            case 3:
              offsetY = medianY - insets.G;
              break;
            case 1:
              offsetY = childrenBounds.k - insets.T;
              break;
            case 6:
              offsetY = childrenBounds.v - insets.C + verticalDistance;
              offsetX = -f.R( a );
              break;
            default:
              offsetY = ( childrenBounds.v + childrenBounds.k ) * 0.5 - insets.G;
              break;
          }
          bounds.Y( offsetX , offsetY );
          bounds.U( childrenBounds );
        }

        // This second pass runs after the parent offset. B is called once per child edge with the
        // parent's info, followed by bounds.E with f and the same edge.
        for ( YC edge = a.u ; edge != null ; edge = edge.k ) {
          Ij.QJ childBounds = j( edge.R );
          B( parentInfo , childBounds , edge );
          bounds.E( f , edge );
        }
      }

      // Only when a.O is set; the direction b is narrowed to sbyte for U.
      if ( a.O != null ) {
        Yd edgeInfo = f.Ph( a.O );
        U( f , a , parentInfo , bounds , a.O , edgeInfo , (sbyte)b );
      }
      return bounds;
    }

    /// <summary>
    /// Adds up to four points to bounds through K. The points are chosen by placement, by direction
    /// and by the first true sides flag in a fixed order. bounds.w runs at the end even when no
    /// case matched, such as direction 4 or an unlisted placement code.
    /// </summary>
    protected virtual void U( Ys graph , Ya node , Yl parentInfo , Ij.QJ bounds , YC inEdge 
          , Yd edgeInfo , sbyte direction ) 
    {
      // Directions -2 and -1 return before anything, including bounds.w. -2 is also what sF yields
      // for routing style 3.
      if ( direction == -2 || direction == -1 ) return;
      // When Uj.S gives null, Uj.d(Uo.M) supplies the flags, so sides is never null below.
      Uj sides = Uj.S( graph , inEdge );
      if ( sides == null ) {
        sides = Uj.d( Uo.M );
      }
      // With parentInfo.j 100, P 60, M 50 and S 30, right is 160 and bottom is 80. With the
      // default distances of 40, the half offsets are 20 and the quarter offsets 10.
      double right = parentInfo.j + parentInfo.P;
      double bottom = parentInfo.M + parentInfo.S;
      double halfVertical = verticalDistance * 0.5;
      double halfHorizontal = horizontalDistance * 0.5;
      double quarterVertical = verticalDistance * 0.25;
      double quarterHorizontal = horizontalDistance * 0.25;
      switch ( placement ) {
        case 0:
          switch ( direction ) {
            case 0:
              if ( sides.o ) {
                bounds.K( right + halfHorizontal , bounds.p );
              } else if ( sides.D ) {
                bounds.K( bounds.g , bottom + quarterVertical );
                bounds.K( parentInfo.j - halfHorizontal , bounds.p );
              } else if ( sides.n ) {
                bounds.K( parentInfo.j - halfHorizontal , bounds.p );
              }
              break;
            case 1:
              if ( sides.l ) {
                bounds.K( bounds.g , parentInfo.M - halfVertical );
              } else if ( sides.D ) {
                bounds.K( bounds.g , bottom + quarterVertical );
              } else if ( sides.n ) {
                bounds.K( parentInfo.j - halfHorizontal , bounds.p );
                bounds.K( bounds.g , bounds.k - halfVertical );
              }
              break;
            case 2:
            case 3:
              if ( sides.o ) {
                bounds.K( right + halfHorizontal , bounds.p );
                bounds.K( bounds.g , bounds.k - halfVertical );
              } else if ( sides.l ) {
                bounds.K( bounds.g , parentInfo.M - halfVertical );
              } else if ( sides.D ) {
                bounds.K( bounds.g , bottom + quarterVertical );
              }
              // Direction 2 adds two more points at bounds.t minus the half gap, after whichever
              // sides branch ran.
              if ( direction == 2 ) {
                bounds.K( bounds.t - halfHorizontal , bounds.p );
                bounds.K( bounds.t - halfHorizontal , bounds.v );
              }
              break;
          }
          break;
        case 2:
          switch ( direction ) {
            case 2:
              if ( sides.o ) {
                bounds.K( right + halfHorizontal , bounds.p );
              } else if ( sides.l ) {
                bounds.K( bounds.g , parentInfo.M - quarterVertical );
                bounds.K( parentInfo.j - halfHorizontal , bounds.p );
              } else if ( sides.n ) {
                bounds.K( parentInfo.j - halfHorizontal , bounds.p );
              }
              break;
            case 1:
              if ( sides.l ) {
                bounds.K( bounds.g , parentInfo.M - quarterVertical );
              } else if ( sides.D ) {
                bounds.K( bounds.g , bounds.v + halfVertical );
              } else if ( sides.n ) {
                bounds.K( parentInfo.j - halfHorizontal , bounds.p );
                bounds.K( bounds.g , bounds.v + halfVertical );
              }
              break;
            case 0:
            case 3:
              if ( sides.o ) {
                bounds.K( right + halfHorizontal , bounds.p );
                bounds.K( bounds.g , bounds.v + halfVertical );
              } else if ( sides.l ) {
                bounds.K( bounds.g , parentInfo.M - quarterVertical );
              } else if ( sides.D ) {
                bounds.K( bounds.g , bottom + halfVertical );
              }
              // Direction 0 adds two more points at bounds.t minus the half gap, mirroring
              // direction 2 for placement 0.
              if ( direction == 0 ) {
                bounds.K( bounds.t - halfHorizontal , bounds.p );
                bounds.K( bounds.t - halfHorizontal , bounds.k );
              }
              break;
          }
          break;
        case 3:
          // Placement 3 uses quarterHorizontal for points past right, where placements 0 and 2 use
          // halfHorizontal.
          switch ( direction ) { 
            case 3:
              if ( sides.l ) {
                bounds.K( bounds.g , parentInfo.M - halfVertical );
              } else if ( sides.D ) {
                bounds.K( bounds.g , bottom + halfVertical );
              } else if ( sides.o ) {
                bounds.K( right + quarterHorizontal , bounds.p );
                bounds.K( bounds.g , parentInfo.M - halfVertical );
              }
              break;
            case 2:
              if ( sides.o ) {
                bounds.K( right + quarterHorizontal , bounds.p );
              } else if ( sides.l ) {
                bounds.K( bounds.g , parentInfo.M - halfVertical );
                bounds.K( bounds.t - halfHorizontal , bounds.p );
              } else if ( sides.n ) {
                bounds.K( bounds.t - quarterHorizontal , bounds.p );
              }
              break;
            case 0:
            case 1:
              if ( sides.o ) {
                bounds.K( right + quarterHorizontal , bounds.p );
              } else if ( sides.D ) {
                bounds.K( bounds.g , bottom + halfVertical );
                bounds.K( bounds.t - halfHorizontal , bounds.p );
              } else if ( sides.n ) {
                bounds.K( parentInfo.j - halfHorizontal , bounds.p );
              }
              if ( direction == 1 ) {
                bounds.K( bounds.g , bounds.k - halfVertical );
                bounds.K( bounds.o , bounds.k - halfVertical );
              }
              break;
          }
          break;
        case 1:
          // Placement 1 anchors its side points at bounds.o plus the half gap instead of at right.
          switch ( direction ) { 
            case 2:
              if ( sides.o ) {
                bounds.K( bounds.o + halfHorizontal , bounds.p );
              } else if ( sides.l ) {
                bounds.K( bounds.g , parentInfo.M - halfVertical );
                bounds.K( bounds.o + halfHorizontal , bounds.p );
              } else if ( sides.n ) {
                bounds.K( parentInfo.j - quarterHorizontal , bounds.p );
              }
              break;
            case 1:
              if ( sides.l ) {
                bounds.K( bounds.g , parentInfo.M - halfVertical );
              } else if ( sides.D ) {
                bounds.K( bounds.g , bottom + halfVertical );
              } else if ( sides.n ) {
                bounds.K( parentInfo.j - quarterHorizontal , bounds.p );
                bounds.K( bounds.g , parentInfo.M - halfVertical );
              }
              break;
            case 0:
            case 3:
              if ( sides.o ) {
                bounds.K( bounds.o + halfHorizontal , bounds.p );
              } else if ( sides.D ) {
                bounds.K( bounds.g , bottom + halfVertical );
                bounds.K( bounds.o + halfHorizontal , bounds.p );
              } else if ( sides.n ) {
                bounds.K( parentInfo.j - quarterHorizontal , bounds.p );
              }
              if ( direction == 3 ) {
                bounds.K( bounds.g , bounds.k - halfVertical );
                bounds.K( bounds.t , bounds.k - halfVertical );
              }
              break;
          }
          break;
      }
      bounds.w();
    }

    /// <summary>
    /// Runs for every child edge while vt stacks the children; it only calls PA on the edge's Yd
    /// from f.Ph and ignores the other two arguments.
    /// </summary>
    protected virtual void p( Yl parentInfo , Ij.QJ childBounds , YC edge ) 
    {
      Yd edgeInfo = f.Ph( edge );
      edgeInfo.PA();
    }

    /// <summary>
    /// Routing style 3 returns before touching the edge, so its Yd keeps what p left. Style 2 adds
    /// one point lined up with the child's g in a row, or its p in a column. Style 1 adds two
    /// points on the reference line at 0, one under the port and one under the child. Any other
    /// style adds none, but childBounds.T still runs.
    /// </summary>
    protected virtual void B( Yl parentInfo , Ij.QJ childBounds , YC edge ) 
    {
      if ( routingStyle == 3 ) return;
      Yd edgeInfo = f.Ph( edge );
      edgeInfo.PA();
      switch ( routingStyle ) {
        case 2: {
          CG port = f.o( edge );
          if ( placement == 2 || placement == 0 ) {
            edgeInfo.W( childBounds.g , port.at );
          } else {
            edgeInfo.W( port.ar , childBounds.p );
          }
          break;
        }
        case 1: {
          CG port = f.o( edge );
          if ( placement == 2 || placement == 0 ) {
            edgeInfo.W( port.ar , 0d );
            edgeInfo.W( childBounds.g , 0d );
          } else {
            edgeInfo.W( 0d , port.at );
            edgeInfo.W( 0d , childBounds.p );
          }
          break;
        }
      }
      childBounds.T( edgeInfo );
    }

    #region Parameter accessors

    public virtual CGM M {
      get {
        return (CGM)placement;
      }
      set {
        placement = (sbyte)value;
      }
    }

    public virtual CGC P {
      get {
        return (CGC)alignment;
      }
      set {
        alignment = (sbyte)value;
      }
    }

    /// <summary>
    /// Routing style 3 yields -2 instead of the placement code.
    /// </summary>
    protected override sbyte sF( Ya a ) {
      if ( routingStyle == 3 ) {
        return -2;
      }
      return placement;
    }

    public virtual CGY C {
      get {
        return (CGY)routingStyle;
      }
      set {
        routingStyle = (sbyte)value;
      }
    }

    public virtual double A {
      get {
        return verticalDistance;
      }
      set {
        verticalDistance = value;
      }
    }

    public virtual double Q {
      get {
        return horizontalDistance;
      }
      set{
        horizontalDistance = value;
      }
    }

    #endregion

    #region Child comparators

    /// <summary>
    /// Rows (placement 0 or 2) get the comparator built with false, which compares graph.R of the
    /// edges' targets; every other placement compares graph.E. Both are shared static instances.
    /// </summary>
    public virtual IComparer H() 
    {
      if ( placement == 0 || placement == 2 ) return horizontalComparer;
      return verticalComparer;
    }
    
    private static readonly IComparer verticalComparer = new PositionComparer( true );
    private static readonly IComparer horizontalComparer = new PositionComparer( false );

    /// <summary>
    /// Orders YC items by graph.E or graph.R of each item's R. The graph is taken from the first
    /// argument's A only.
    /// </summary>
    internal sealed class PositionComparer : IComparer {
      private readonly bool vertical;

      public int Factor {
        set {
          factor = value;
        }
      }

      /// <summary>
      /// 1 unless changed through Factor.
      /// </summary>
      private int factor = 1;

      internal PositionComparer( bool vertical ) {
        this.vertical = vertical;
      }

      /// <summary>
      /// Only the sign of delta is kept and then multiplied by factor, so a factor of -1 reverses
      /// the order. A NaN delta fails both tests and compares as equal. Items that are not YC throw
      /// InvalidCastException at the cast.
      /// </summary>
      public int Compare( object x , object y ) {
        YC first = (YC) x;
        YC second = (YC) y;
        Ys graph = (Ys) first.A;
        double delta;
        if ( vertical ) {
          delta = graph.E( first.R ) - graph.E( second.R );
        } else {
          delta = graph.R( first.R ) - graph.R( second.R );
        }
        int result;
        if ( delta > 0d ) {
          result = 1;
        } else if ( delta < 0d ) {
          result = -1;
        } else {
          result = 0;
        }
        return factor * result;
      }
    }

  #endregion

  }


}
