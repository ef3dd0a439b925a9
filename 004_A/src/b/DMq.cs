/*
 * Runs an optional inner stage, then repeatedly runs a Gt instance over the nodes and spreads the
 * node centers apart while that run leaves nodes too far from where they started. Centers recorded
 * in m and p are compared after each run with the assistant's positions; the RMS distance is
 * measured against 2.5% of the square root of the bounding-box area. If it is too large, centers
 * are scaled away from their mean, written back through D, and the run repeats.
 */
using System;

namespace B {
  public class DMq : UN {
    public DMq(double minDistance) : this(new LU(42), minDistance) {
    }

    public DMq(LU random, double minDistance) {
      if(random==null) {
        random = new LU();
      }
      this.I = random;
      this.btw = minDistance;
    }

    public virtual bool Js(wa assistant) {
      return f==null || f.Js(assistant);
    }

    public virtual void JC(wa assistant) {
      if(f!=null) {
        f.JC(assistant);
      }
      // When assistant.e is below 1 nothing more is done, and the arrays keep their previous
      // contents.
      if(assistant.e<1) {
        return;
      }
      this.k = assistant;
      this.t = assistant.Ou();
      this.m = new double[t.Length];
      this.p = new double[t.Length];
      this.a = new double[t.Length];
      this.N = new double[t.Length];
      double sumX = 0;
      double sumY = 0;
      double minX = double.MaxValue;
      double maxX = double.MinValue;
      double minY = double.MaxValue;
      double maxY = double.MinValue;
      for(int loop = t.Length - 1; loop>= 0; loop--) {
        Uy nrect = assistant.Be(t[loop]);
        // Sizes are enlarged by the minimum distance only when it is positive.
        if(this.btw>0) {
          this.a[loop] = nrect.G + btw;
          this.N[loop] = nrect.x + btw;
        } else {
          this.a[loop] = nrect.G;
          this.N[loop] = nrect.x;
        }
        // center
        double x = nrect.n + nrect.G/2;
        double y = nrect.w + nrect.x/2;
        sumX += m[loop] = x;
        sumY += p[loop] = y;
        // extents
        double w = 0.5*nrect.G;
        double h = 0.5*nrect.x;
        if(x + w>maxX) {
          maxX = x + w;
        }
        if(y + h>maxY) {
          maxY = y + h;
        }
        if(x - w<minX) {
          minX = x - w;
        }
        if(y - h<minY) {
          minY = y - h;
        }
      }
      // At least 1, so the ratio below never divides by zero.
      double score = Math.Max((maxX - minX)*(maxY - minY), 1);
      Gt frame = new Gt();
      frame.C = btw;
      frame.i = false;
      frame.r = true;
      frame.G = tj.p;
      int maxIt = 10;
      bool run;
      do {
        frame.JC(assistant);
        double meanSquaredDist = 0;
        double maxSquaredDist = 0;
        for(int loop = t.Length - 1; loop>= 0; loop--) {
          double dx = m[loop] - assistant.P(t[loop]);
          double dy = p[loop] - assistant.U(t[loop]);
          meanSquaredDist += dx*dx + dy*dy;
          maxSquaredDist = Math.Max(maxSquaredDist, dx*dx + dy*dy);
        }
        meanSquaredDist /= t.Length;
        double ratio = Math.Sqrt(meanSquaredDist)/(Math.Sqrt(score)*0.025);
        // run as long as the nodes are moved too far
        run = ratio>1.01 && maxIt-->0 && Math.Sqrt(maxSquaredDist)>=btw;
        if(run) {
          double meanX = sumX/t.Length;
          double meanY = sumY/t.Length;
          sumX = sumY = 0;
          // Example: ratio 4 gives (1.05 + 0.1)^2 = 1.3225; distances from the mean grow by that
          // factor and the area by its square, about 1.75.
          double factor = Math.Pow(1.05 + Math.Sqrt(ratio)*0.05, 2.0);
          score *= factor*factor;
          for(int loop = t.Length - 1; loop>= 0; loop--) {
            sumX += m[loop] = meanX + (m[loop] - meanX)*factor;
            sumY += p[loop] = meanY + (p[loop] - meanY)*factor;
            assistant.D(t[loop], m[loop], p[loop]);
          }
        }
      } while(run);
    }
    /// <summary>
    /// Resynchronizes the recorded centers with the assistant's current positions.
    /// </summary>
    protected virtual void j() {
      for(int loop = t.Length - 1; loop>= 0; loop--) {
        m[loop] = k.P(t[loop]);
        p[loop] = k.U(t[loop]);
      }
    }

    public virtual Uz W {
      get {
        return f;
      }
      set {
        
        f = value;
      }
    }
    private Uz f;
    protected wa k;
    protected LU I;
    protected double[] m;
    protected double[] p;
    protected double[] a;
    protected double[] N;
    protected wG[] t;
    private double btw;
  }
}
