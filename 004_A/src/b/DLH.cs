/*
 * Pads nodes with insets before layout and undoes the padding afterwards. S stores a VeV with the
 * node's insets, rounded to the minimum distance, in a node map registered under W, where DLE
 * reads it, and grows the node by those insets. After layout, Y records each edge's end sides and
 * points. Each VeV then restores its node's earlier size, moves the node by its left and top
 * insets and shifts the recorded edge ends off the padding. Finally Y releases everything, so the
 * order is: constructor, S per node, layout, then one Y.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics;
using global::System.Text;
using global::Ux.Ch;

namespace B {
  internal sealed class DLH {
    public static readonly string W = "MIN_DIST_DP_KEY";
    
    public DLH(wa graph, int minimumDistancePixel) {
      this.graph = graph;
      minimumDistance = minimumDistancePixel;
      sourceSides = graph.OE();
      targetSides = graph.OE();
      sourcePoints = graph.OE();
      targetPoints = graph.OE();
      variablesMap = graph.OQ();
      graph.d(W, variablesMap);
    }
    
    public VeV S(wG node, double top, double bottom, double left, double right) {
      if (variablesMap == null) {
        return null;
      } else {
        VeV variables = new VeV(this, node, top, bottom, left, right);
        variablesMap.m(node, variables);
        // oldSize is captured in the VeV constructor before this call grows the node by g(), so U
        // can restore it later.
        graph.h(node, variables.g());
        return variables;
      }
    }

    /// <summary>
    /// Releases every map and the registered key. Afterwards, S returns null and Y does nothing.
    /// </summary>
    private void U() {
      graph.Tm(sourceSides);
      graph.Tm(targetSides);
      graph.Tm(sourcePoints);
      graph.Tm(targetPoints);
      graph.TO(W);
      graph.TG(variablesMap);
      variablesMap = null;
    }
    
    /// <summary>
    /// Classifies an edge end by comparing two DV points read in turn from info.H(). Equal V values
    /// pick n when the first b is not smaller and bxx otherwise; a smaller first V picks J and a
    /// larger one I. For the target end, info.U() is called before reading.
    /// </summary>
    private DUF f(Dz edge, bool source) {
      Dx info = graph.oa(edge);
      if (source) {
        DV sCoord = (DV) info.H();
        DV tCoord = (DV) info.H();
        if (sCoord.V == tCoord.V) {
          return sCoord.b >= tCoord.b ? DUF.n : DUF.bxx;
        } else if (sCoord.V < tCoord.V) {
          return DUF.J;
        } else {
          return DUF.I;
        }
      } else {
        info.U();
        DV sCoord = (DV) info.H();
        DV tCoord = (DV) info.H();
        if (sCoord.V == tCoord.V) {
          return sCoord.b >= tCoord.b ? DUF.n : DUF.bxx;
        } else if (sCoord.V < tCoord.V) {
          return DUF.J;
        } else {
          return DUF.I;
        }
      }
    }
            
    public void Y() {
      if (variablesMap == null) {
        return;
      }
      
      wa G = graph;
      
      // Step 1: Read configuration before layout
      wD A = G.OI();
      while (A.C) {
        Dz b = A.b;
        // All sides and points are taken before any node changes, because VeV.U reads these four
        // maps while it moves nodes and edge ends.
        sourceSides.m(b, f(b, true));
        targetSides.m(b, f(b, false));
        sourcePoints.m(b, G.on(b));
        targetPoints.m(b, G.od(b));
        A.T();
      }
      
      // Step 2: Restore the original node sizes
      wU M = G.OT();
      while (M.C) {
        wG node = M.f;
        VeV variables = (VeV) variablesMap.m(node);
        // Nodes without a VeV were never padded and stay as they are.
        if (variables != null) {
          variables.U();
        }
        M.T();
      }
      
      // Step 3: Clean up
      U();
    }
    
    private wa graph;
    private int minimumDistance;
    
    private wV variablesMap;
    private wM sourceSides;
    private wM targetSides;
    private wM sourcePoints;
    private wM targetPoints;
    
    public sealed class VeV {
      public VeV(DLH owner, wG node, double top, double bottom, double left, double right) {
       this.owner = owner;  
       this.node = node;
       insets = new int[4];
       int r = DK.dT.k(0, wF.Lu(bH.Oq.f(top, 'ψ', '\u03A2')), 465, 466);
       int s = DK.dT.k(0, wF.Lu(bH.Oq.f(bottom, 'Ǆ', 'Ʈ')), 5, 6);
       int t = DK.dT.k(0, wF.Lu(bH.Oq.f(left, '\n', '`')), 535, 532);
       int u = DK.dT.k(0, wF.Lu(bH.Oq.f(right, '\u0001', 'k')), 331, 328);
       // Each pad rounds an inset up to the next multiple of minimumDistance: with 10, an inset of
       // 13 gets 7 and one of 20 gets 0. A zero minimumDistance makes these remainders throw
       // DivideByZeroException.
       int w = r % owner.minimumDistance == 0 ? 0 : owner.minimumDistance - r % owner.minimumDistance;
       int x = s % owner.minimumDistance == 0 ? 0 : owner.minimumDistance - s % owner.minimumDistance;
       int y = t % owner.minimumDistance == 0 ? 0 : owner.minimumDistance - t % owner.minimumDistance;
       int z = u % owner.minimumDistance == 0 ? 0 : owner.minimumDistance - u % owner.minimumDistance;
      
        // Widen the padded height and width to an even multiple of the minimum distance.
        if ((r + w + s + x) / owner.minimumDistance % 2 == 1) {
          if (w <= x) {
            w += owner.minimumDistance;
          } else {
            x += owner.minimumDistance;
          }
        }
        if ((t + y + u + z) / owner.minimumDistance % 2 == 1) {
          if (y <= z) {
            y += owner.minimumDistance;
          } else {
            z += owner.minimumDistance;
          }
        }
        
        // Indices 0 to 3 hold top, bottom, left and right, which a, h, c and b read.
        insets[0] = r + w;
        insets[1] = s + x;
        insets[2] = t + y;
        insets[3] = u + z;
        oldSize = owner.graph.oL(node);
      }
      
      public int a() {
        return insets[0];
      }
      
      public int h() {
        return insets[1];
      }
      
      public int c() {
        return insets[2];
      }
      
      public int b() {
        return insets[3];
      }
      
      /// <summary>
      /// Adds top and bottom to the current height oM, and left and right to the current width oJ.
      /// </summary>
      public Dt g() {        
        wa E = (wa) node.x;
        double width = E.oJ(node);
        double height = E.oM(node);
        for (int n = 0; n < insets.Length; n++) {
          if (n == 0 || n == 1) {
            height += insets[n];
          } else {
            width += insets[n];
          }
        }
        return new Dt(width, height);
      } 
      
      public void U() {
        // Nothing moves when all insets are zero.
        if (l()) {
          wa x = owner.graph;
          DV old = x.oo(node);
          // The new position is taken from the padded node's oo, shifted by the left and top
          // insets, before the old size is put back.
          DV newTop = new DV(old.V + c(), old.b + a());
          x.h(node, oldSize);
          x.o(node, newTop);
                              
          wD J = node.rY();
          while (J.C) {
            Dz edge = J.b;
            DV sOld = (DV) owner.sourcePoints.m(edge);
            
            DUF sInfo = (DUF) owner.sourceSides.m(edge);
            if (sInfo.xL(DUF.n)) {
              x.S(edge, new DV(sOld.V, sOld.b + a()));
            } else if (sInfo.xL(DUF.bxx)) {
              x.S(edge, new DV(sOld.V, sOld.b - h()));
            } else if (sInfo.xL(DUF.I)) {
              x.S(edge, new DV(sOld.V + c(), sOld.b));
            } else if (sInfo.xL(DUF.J)) {
              x.S(edge, new DV(sOld.V - b(), sOld.b));
            }
            J.T();
          }

          wD R = node.rO();
          while (R.C) {
            Dz edge = R.b;
            DV tOld = (DV) owner.targetPoints.m(edge);
            
            DUF tInfo = (DUF) owner.targetSides.m(edge);
            // Incoming edges get the same shift on their recorded target points.
            if (tInfo.xL(DUF.n)) {
              x.b(edge, new DV(tOld.V, tOld.b + a()));
            } else if (tInfo.xL(DUF.bxx)) {
              x.b(edge, new DV(tOld.V, tOld.b - h()));
            } else if (tInfo.xL(DUF.I)) {
              x.b(edge, new DV(tOld.V + c(), tOld.b));
            } else if (tInfo.xL(DUF.J)) {
              x.b(edge, new DV(tOld.V - b(), tOld.b));
            }
            R.T();
          }
        }
      }
      
      public Dt d() {
        return oldSize;
      }
      
      public bool l() {
        for (int i = 0; i < insets.Length; i++) {
          if (insets[i] > 0) {
            return true;
          }
        }
        return false;
      }
      
      private wG node;
      private int[] insets;
      private Dt oldSize;
      private readonly DLH owner;
    }
  }
}
