/*
 * Packs a node's child subtrees together with KR.J instead of placing them in a line. vt builds
 * one padded box per child and packs the array using aspectRatio and fillStyle. It then offsets
 * the parent from the packed area and each child from its box, and gives each child edge two
 * points. When horizontal is false, the box extents, the ratio and the box coordinates are
 * swapped, so the same packing is used rotated.
 */
using System;

namespace H {
public class CKt : II {
    private bool horizontal;
    private double aspectRatio;
    private sbyte fillStyle;

    /// <summary>
    /// The defaults are not horizontal, aspect ratio 1, fill style 1 and 40 for both distances.
    /// </summary>
    public CKt() : this( false , 1d , (CKs)1 , 40d , 40d ) {}

    private double horizontalDistance = 40d;
    private double verticalDistance = 40d;

    public CKt( bool horizontal , double aspectRatio , CKs fillStyle , double horizontalDistance , double verticalDistance ) {
        this.horizontal = horizontal;
        this.horizontalDistance = horizontalDistance;
        this.verticalDistance = verticalDistance;
        // Assigning through w runs its check, so a non-positive aspectRatio throws here too.
        w = aspectRatio;
        y = fillStyle;
    }
    
    /// <summary>
    /// Returns 3 for the vertical arrangement and 0 for the horizontal one.
    /// </summary>
    protected override sbyte sF( Ya a ) {
        if ( !horizontal ) {
            return 3;
        }
        return 0;
    }

    protected override Ij.QJ vt( Ya a , Io b ) 
    {
    double halfHorizontal = horizontalDistance * 0.5;
    double halfVertical = verticalDistance * 0.5;
    f.Pm( a );
    Ij.QJ bounds;
    if ( a.Y == 0 ) {
        bounds = L( a );
    } else {
        bounds = L( a );
        CE.KE[] boxes = new CE.KE[ a.Y ];
        CE.KE area = new CE.KE();
        int index = 0;
        for ( YC edge = a.u ; edge != null ; edge = edge.k ) {
            Ya child = edge.R;
            Ij.QJ childBounds = j( child );
            Yd edgeInfo = f.Ph( edge );
            edgeInfo.PA();
            CE childArea = childBounds.f;
            if ( horizontal ) {
                // A childArea.S of 100 with horizontalDistance 40 gives a box extent of 140. The
                // second loop adds halfHorizontal, which leaves 20 on each side.
                boxes[ index++ ] = new CE.KE( 0d , 0d , childArea.S + horizontalDistance , childArea.t + verticalDistance );
            } else {
                boxes[ index++ ] = new CE.KE( 0d , 0d , childArea.t + verticalDistance , childArea.S + horizontalDistance );
            }
        }
        if ( horizontal ) {
            KR.J( boxes , area , aspectRatio , (Bt)fillStyle );
        } else {
            // Vertical mode inverts the ratio to match the swapped extents: 2 becomes 0.5.
            KR.J( boxes , area , 1d / aspectRatio , (Bt)fillStyle );
        }
        if ( horizontal ) {
            bounds.Y( -bounds.o + area.c - halfHorizontal , -bounds.v + area.T - halfVertical );
        } else {
            bounds.Y( -bounds.o + area.T - halfHorizontal , -bounds.v + area.c - halfVertical );
        }
        index = 0;
        // Walks a.u in the same order as the first loop, because boxes is indexed by position.
        for ( YC edge = a.u ; edge != null ; edge = edge.k ) {
            Ya child = edge.R;
            Ij.QJ childBounds = j( child );
            CE.KE box = boxes[ index++ ];
            if ( horizontal ) {
                childBounds.Y( -childBounds.t + box.i + halfHorizontal , -childBounds.k + box.bw + halfVertical );
            } else {
                childBounds.Y( -childBounds.t + box.bw + halfHorizontal , -childBounds.k + box.i + halfVertical );
            }
            Yd edgeInfo = f.Ph( edge );
            edgeInfo.PA();
            // Both points share box.bw, one aligned with the edge's port and one with the child's
            // g (or p when vertical).
            if ( horizontal ) {
                edgeInfo.W( f.o( edge ).ar , box.bw );
                edgeInfo.W( childBounds.g , box.bw );
            } else {
                edgeInfo.W( box.bw , f.o( edge ).at );
                edgeInfo.W( box.bw , childBounds.p );
            }
            childBounds.T( edgeInfo );
            childBounds.E( f , edge );
            bounds.U( childBounds );
        }
    }
    // Only when a.C is above zero. Direction codes 2 and 1 each add one point and call w; any
    // other code leaves bounds unchanged.
    if ( a.C > 0 ) {
        CG inPort = f.z( a.O );
        switch ( (sbyte)b ) {
            case 2:
                bounds.K( bounds.t - halfHorizontal , inPort.at );
                bounds.w();
                break;
            case 1:
                bounds.K( inPort.ar , bounds.k - halfVertical );
                bounds.w();
                break;
        }
    }
    return bounds;
  }

    public virtual bool W {
      get {
        return horizontal;
      }
      set {
        horizontal = value;
      }
    }

    public virtual double R {
      get {
        return verticalDistance;
      }
      set {
        verticalDistance = value;
      }
    }

    public virtual double B {
      get {
        return horizontalDistance;
      }
      set {
        horizontalDistance = value;
      }
    }

    public virtual double w {
      get {
        return aspectRatio;
      }
      set {
        // Zero and negative ratios are rejected, so 1d / aspectRatio in vt never divides by zero.
        if ( value <= 0d ) {
          throw new ArgumentException();
        }
        aspectRatio = value;
      }
    }

    public virtual CKs y {
      get {
        return (CKs)fillStyle;
      }
      set {
        fillStyle = (sbyte)value;
      }
    }
}
}
