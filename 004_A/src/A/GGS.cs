/*
 * Computes a force vector for one element by walking every other element of the graph, measuring
 * the centre distance and the gap between their radii, and passing each offset to H.I after
 * scaling it by strength over gap raised to a configurable exponent. H is then returned.
 */
namespace A {
  using System;
  using System.Runtime.CompilerServices;
  using zaldaNia.jalsaTro.Algorithms;
  
  internal class GGS : LVN {
    /// <summary>
    /// The exponent picks the falloff in CN: 1 and 2 have inline formulas, and any other value goes
    /// through EMS.W.
    /// </summary>
    private int exponent=2;
    public GGS() {
    }
    public virtual int W() {
      return this.exponent;
    }
    public virtual void W(int W) {
      this.exponent=W;
    }
    public virtual A.MES CN(A.UOS W,A.NFS S,A.LES H) {
      VI self=W.LN();
      A.MES position=W.KN();
      KOS context=S.T();
      double radius=W.XN();
      QJ cursor=context.GN().LS();
      while (cursor.Q) {
        VI other=cursor.EN;
        // The element itself is skipped, so it never pushes on itself.
        if (other==self) {
          cursor.V();
          continue;
        }
        UOS otherElement=context.I(other);
        if (otherElement.WN()) {
          cursor.V();
          continue;
        }
        MES otherPosition=otherElement.KN();
        double dx=position.M()-otherPosition.M();
        double dy=position.L()-otherPosition.L();
        double dz=position.R()-otherPosition.R();
        double distance=Math.Sqrt(dx*dx+dy*dy+dz*dz);
        // Coincident centres give no direction and would divide by zero in every branch below, so
        // the pair is skipped.
        if (distance==0) {
          cursor.V();
          continue;
        }
        double otherRadius=otherElement.XN();
        // The gap is floored at 0.001, so overlapping or touching elements get a large but finite
        // factor instead of a zero or negative one.
        double gap=Math.Max(distance-(radius+otherRadius),0.001);
        double strength=S.WN();
        double factor=0;
        // Dividing by distance turns dx, dy and dz into a unit direction. For exponent 2, strength
        // 2, gap 0.5 and distance 4, the factor is 4/(0.25*4)=1, which gives a magnitude of
        // (2/0.5)^2=16.
        switch (this.exponent) {
        case 1:
          factor=strength/(gap*distance);
          break;
        case 2:
          factor=strength*strength/(gap*gap*distance);
          break;
        default:
          factor=EMS.W(strength/gap,this.exponent)/distance;
          break;
        }
        H.I(dx*factor,dy*factor,dz*factor);
        // Every path through the loop must call V, because a continue without it would never
        // advance the cursor.
        cursor.V();
      }
      return H;
    }
  }
}
