using System;
using System.Collections;

namespace E{
  /// <summary>Places all children of a node on a circle around a center and
  /// orders them by their angle.</summary>
  internal sealed partial class HBj  : oZ{
    internal bool j;
    internal double bqn;
    private double fixedRadius;
    private Sa placedMarker;
    private Ha center;
    internal double X;

    /// <summary>Returns the center around which the children are placed.</summary>
    /// <returns> the center</returns>
    public Ha b(){
      return center;
    }
    /// <summary>Sets the center around which the children are placed.</summary>
    public void a(Ha d){
      center = d;
    }

    internal bool bqm=true;

    /// <summary>Specifies whether the radius is determined from the current
    /// child positions instead of the fixed radius.</summary>
    /// <returns> whether the radius is determined from the child positions</returns>
    internal bool Q(){
      return bqm;
    }

    /// <summary>Specifies whether the radius is determined from the current
    /// child positions instead of the fixed radius.</summary>
    internal void a(bool d){
      bqm = d;
    }

    /// <summary>Returns the distance that is added to the radius.</summary>
    /// <returns> the distance that is added to the radius</returns>
    public double c(){
      return this.bqn;
    }

    /// <summary>Sets the distance that is added to the radius.</summary>
    public void a(double d){
      this.bqn = d;
    }

    internal void b(double d){
      fixedRadius = d;
    }

    /// <summary>Returns the placed children.</summary>
    /// <returns> the placed children</returns>
    public SS a(){
      return bqo;
    }

    private ai createCandidatePoints(Sk d, double radius, double x, double y){
      // The set of possible points
      ai points = new ai();
      points.Add(pointOnCircle(x, y, radius, 0, 0));
      SN[] children = d.RN();

      // The number of available places for the children nodes
      int n = 1;
      // Points are added by halving the spacing: first angle 0, then odd multiples of pi/n with n
      // doubling, until n reaches at least twice the child count; for 3 children n runs 1, 2, 4,
      // giving 1+1+2+4 = 8 points.
      while(n < 2 * children.Length) {
        for(int point = 1; point < 2 * n; point += 2) {
          Ha p = pointOnCircle(x, y, radius, point, n);
          points.Add(p);
        }
        n <<= 1;
      }
      return points;
    }

    private double computeAngle(double x, double y, double x1, double y1, double x2, double y2){
      double dx1 = x1 - x;
      double dy1 = y1 - y;
      double dx2 = x2 - x;
      double dy2 = y2 - y;

      double q = dx1 * dx2 + dy1 * dy2;
      double r = HHM.n(dx1 * dx1 + dy1 * dy1, 905, 1016) * HHM.n(dx2 * dx2 + dy2 * dy2, 250, 139);
      
      // A zero product means one of the points lies on the centre, and the angle is taken as 0 so
      // no division by zero occurs.
      if(r == 0){
        return 0;
      }

      // determine angle using an inner product
      double t = Math.Acos(q / r);
      return t;
    }
    
    private SN findClosestChild(Ha d, Sk g, SN[] h, Sa k, double l, double m){
      // Find the child which is the closest to the given point
      SN child = null;
      double min = double.MaxValue;

      for(int n = 0; n < h.Length; n++) {
        SN point = h[n];
        double qx = g.w(point);
        double qy = g.D(point);
        
        double ang = computeAngle(d.O, d.l, qx, qy, l, m);
        double dist = i(d.O, d.l, qx, qy, ang);
        if(!k.V(point) && dist < min) {
          min = dist;
          child = point;
        }
      }
      return child;
    }
    
    internal double i(double d, double g, double h, double k, double l){
      double m = Ha.M(d, g, h, k);
      
      // A zero distance is returned directly, since the angle term would not change it.
      if(m == 0.0) { // just a quicker calculation for a simple case
        return m;
      } else
      return m * (1f + SN.Vn.j((4 * l) / Math.PI, 8, 702, 'ˢ'));
    }

    private Ha pointOnCircle(double x, double y, double radius, int index, int count){
      double phi = 0;
      if(index != 0) {
        // With count n, index k gives the angle k*pi/n, so odd k covers the gaps left by coarser
        // rounds.
        phi = (Math.PI * index) / count;
      }

      double n = HHM.n(phi, 571, 585);
      double o = Hor.pOp.B(phi, 'é', 132);
      return new Ha(x + n * radius, y + o * radius);
    }

    /// <summary>Returns <code>true</code> if the given node can be handled by this
    /// layouter, <code>false</code> otherwise.</summary>
    /// <returns> false if this layouter cannot layout the node, true
    /// otherwise. </returns>
    public bool He(Sk d){
      return true;
    }
    /// <summary>Returns the radius used by the last placement.</summary>
    /// <returns>the radius</returns>
    public double f(){
      return X;
    }

    /// <summary>Specifies whether the children are only determined and not placed.</summary>
    /// <returns>whether the children are only determined</returns>
    public bool e(){
      return this.j;
    }

    /// <summary>Specifies whether the children are only determined and not placed.</summary>
    public void b(bool d){
      this.j = d;
    }

    public void Ho(Sk d){
      double g = center.m;
      double h = center.t;

      if(!bqm) {
        X = fixedRadius;
      } else {
        // determine the maximum neccessary distance by inspection
        X = maxChildDistance(d, g, h);
      }

      // The offset is added to the radius before the candidate points are built, so it also shapes
      // the stored radius only through X.
      ai points = createCandidatePoints(d, X + this.bqn, g, h);

      Sa used = d.RY();
      Sa positions = d.RY();

      SN[] children = d.RN();
      int ind = 0;

      bqo = new SS();

      HI iter = points.f();
      // Each candidate point claims the nearest child not yet used; the loop ends when the points
      // run out.
      while(iter.m && ind <= children.Length) {
        Ha point = (Ha)iter.G;
        SN child = this.findClosestChild(point, d, children, used, g, h);

        // findClosestChild skips children already placed, so each child gets at most one position.
        if(child != null) {
          positions.q(child, point);
          bqo.Add(child);

          if(placedMarker != null) {
            placedMarker.V(child, true);
          }
          ind++;
          used.V(child, true);
        }
        iter.J();
      }

      // Positions are applied and children sorted by angle only when the children are to be
      // placed, not just determined.
      if(!j) {
        So iter2 = d.Rt();
        while(iter2.m) {
          SN node = iter2.w;
          Ha pos = (Ha)positions.q(node);
          if(pos != null) {
            d.Y(node, pos);
          }
          iter2.J();
        }

        bqo.Hq(new AngleComparer(positions));
        eW layouter = new eW();
        layouter.Q = false;
        layouter.R = this.X;
        SN root = bqo.B();
        double totalDeltaPhi = HBB.pnR.W(d.ww(root), d.wA(root), 'Γ', 'ϱ');
        layouter.l = totalDeltaPhi;
        layouter.oH(bqo.D(), totalDeltaPhi);
      }

      // Both maps come from the graph and are handed back to it when the placement ends.
      d.oc(positions);
      d.oc(used);
    }

    private double maxChildDistance(Sk d, double g, double h){
      // Distances start at zero, so with no children the radius is zero.
      double ret = 0.0f;
      So cIter = d.Rt();
      while(cIter.m) {
        Ha pos = d.i(cIter.w);

        ret = HHM.d(ret, pos.M(g, h), 154, 232);

        cIter.J();
      }
      return ret;
    }

    public void a(Sa d){
      this.placedMarker = d;
    }

    public HBj() : base(){
      center = new Ha();
    }
  
    internal static bool A<T0, T1>(T0 d, T1 g, StringComparison h, short k, short l) where T0 : class where T1 : class{
      bool result = false;
      int step = 0;
      int state = 0;
      int[] s = Ta.tY;
      byte[] t = Hoo.tl;

      while(true) {
        switch(state){
          case 0:
          case 1:
            step = 0;
            state = 6;
            break;

          case 2:
            state = 6;
            break;

          case 3:
            result = ((string)(object)d).Equals((string)(object)g, h);
            state = 4;
            break;

          case 4:
          case 9:
            step++;
            state = 5;
            break;

          case 5:
            return result;

          case 6:
            if((((k ^ l) - 7) ^ step) == 0) {
              state = s[358] - 60831;
            } else {
              state = 8;
            }
            break;

          case 8:
          case 10:
            result = true;
            state = t[280] - 4;
            break;

          default:
            state = 1;
            break;
        }
      }
    }

    private sealed class AngleComparer : IComparer{
      private readonly Sa positions;

      public AngleComparer(Sa d){
        positions = d;
      }

      public int Compare(object d, object g){
        Ha pos1 = (Ha)(positions.q(d));
        Ha pos2 = (Ha)(positions.q(g));
      
        double theta1 = HBB.pnR.W(pos1.l, pos1.O, 'Ǥ', 'Ɔ');
        double theta2 = HBB.pnR.W(pos2.l, pos2.O, 'ņ', 'Ĥ');
      
        // Children are ordered by the angle of their assigned position, ascending.
        if(theta1 > theta2) {
          return 1;
        }
        if(theta1 < theta2) {
          return -1;
        }
        return 0;
      }
    }
  }
}
