/*
 * Derives one integer grid size from the base nodeSize, and a grid width, height and offset for
 * each node that context.uR accepts. a8 walks the nodes twice. The first pass lowers a scale
 * factor to the smallest ratio of half size to port count over all active nodes. The second pass
 * turns each node's half size into an even grid count and an offset against that scale. Results
 * are kept in three node maps taken from the graph, so a8 must run before any getter, and sa hands
 * the maps back. Insets come from the VeV objects that DLH registers under DLH.W.
 */
using System;
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics;
using global::System.Text;
using global::Ux.Ch;

namespace B {
  sealed class DLE : DLG {
    public DLE(int nodeSize) {
      this.nodeSize = nodeSize;
    }
    
    public void a8(DwS context) {
      wx.l(this, "Prescribed size model !");
      
      this.context = context;
      wa graph = (wa) context.p();
      activeNodes = graph.OQ();
      gridSizes = graph.OQ();
      gridOffsets = graph.OQ();

      // The scale starts at nodeSize and can only be lowered by the first loop, so a graph with no
      // ports leaves it at nodeSize.
      double scaleFactor = nodeSize;      
      // Either provider may be null, and then the offset and insets stay zero.
      DS gridIdProvider = (DS) graph.BF(NO.y);
      DS dPProvider = (DS) graph.BF(DLH.W);
      
      // Determine the scale factor from the ports of the active nodes:
      wU P = graph.OT();
      while (P.C) {
        wG v = P.f;
        if (!context.uR(v)) {
          activeNodes.p(v, false);
          P.T();
          continue;
        }
        activeNodes.p(v, true);
        
        int[][] xP = context.xJ(v);
        int[] b = new int[4];
        // For each of the four sides, equal entries 0 and 2 are used as they are. Otherwise the
        // larger one minus (1 - entry 1) goes with 0 to DK.dT.k: entries 3 and 5 give 4 with
        // middle entry 0, and 5 with middle entry 1.
        for (int i = 0; i < 4; i++) {
          int first = xP[i][0];
          int second = xP[i][2];
          if (first == second) {
            b[i] = first;
          } else {
            int larger = first < second ? second : first;
            b[i] = DK.dT.k(0, larger - (1 - xP[i][1]), 190, 189);
          }
        }
        
        int offset = 0;
        if (gridIdProvider != null) {
          offset = gridIdProvider.q(v);
        }
        
        int top = 0;
        int bottom = 0;
        int left = 0;
        int right = 0;
        if (dPProvider != null) {
          DLH.VeV variables = (DLH.VeV) dPProvider.m(v);
          if (variables != null) {
            top = variables.a();
            bottom = variables.h();
            left = variables.c();
            right = variables.b();
          }
        }

        // Sides 1 and 3 split the height and sides 0 and 2 the width; the larger count of each
        // pair is used.
        int vertical = b[1] > b[3] ? b[1] : b[3];
        int horizontal = b[0] > b[2] ? b[0] : b[2];
        
        // Half sizes leave out the DLH insets, so padding added around a node does not count
        // toward its port spacing.
        double width = (graph.oJ(v) - left - right) / 2.0d;
        double height = (graph.oM(v) - top - bottom) / 2.0d;
        // An offset too large for these half sizes, as judged through xb.A, is replaced by a value
        // derived from the same bound before it is subtracted.
        if (offset > xb.A(width, height, 970, 942)) {
          offset = wF.Lu(Ci.s(xb.A(width, height, 570, 606), 'Ľ', 366));
        }
        width -= offset;
        height -= offset;
        
        // Both start at int.MaxValue, so a dimension without ports never lowers the scale. Half
        // height 30 over 3 ports gives scY 10.
        double scX = 2.147483647E9;
        double scY = 2.147483647E9;
        if (vertical > 0) {
          scY = height / vertical;
        }
        if (scY < scaleFactor) {
          scaleFactor = scY;
        }
        if (horizontal > 0) {
          scX = width / horizontal;
        }
        if (scX < scaleFactor) {
          scaleFactor = scX;
        }
        P.T();
      }
      
      // A zero scale would divide by zero below, so it falls back to 1.
      if (scaleFactor == 0) {
        scaleFactor = 1.0;
      }
      
      // Scales above 1 are rounded directly; smaller ones are rounded through their reciprocal.
      if (scaleFactor > 1.0) {
        scaleFactor = Ci.s(scaleFactor, '͚', 777);
      } else {
        scaleFactor = 1.0 / bH.Oq.f(1.0d / scaleFactor, '³', 'Ù');
      }

      // With nodeSize 10 and scale 4, Math.Ceiling gives 3. The scale is then rederived from the
      // integer gridSize (10/3), so later divisions use the ratio the grid really has.
      gridSize = wF.Lu(System.Math.Ceiling(nodeSize / scaleFactor));
      scaleFactor = ((double) nodeSize / (double) gridSize);
      
      // transform constraints into final node sizes	
      wU N = graph.OT();
      while (N.C) {
        wG node = N.f;
        if (context.uR(node)) {
          int offset = 0;
          if (gridIdProvider != null) {
            offset = gridIdProvider.q(node);
          }
          
          int top = 0;
          int bottom = 0;
          int left = 0;
          int right = 0;
          if (dPProvider != null) {
            DLH.VeV variables = (DLH.VeV) dPProvider.m(node);
            if (variables != null) {
              top = variables.a();
              bottom = variables.h();
              left = variables.c();
              right = variables.b();
            }
          }
          
          double halfWidth = graph.oJ(node) / 2.0d;
          double halfHeight = graph.oM(node) / 2.0d;
          // Counts come from the full half sizes over nodeSize and are doubled, so they are always
          // even.
          int gridWidth = wF.Lu(bH.Oq.f(halfWidth / nodeSize, '˝', 'ʷ')) * 2;
          int gridHeight = wF.Lu(bH.Oq.f(halfHeight / nodeSize, 'ş', 'ĵ')) * 2;
          
          double innerWidth = (2.0d * halfWidth - left - right) / 2.0d;
          double innerHeight = (2.0d * halfHeight - top - bottom) / 2.0d;
          if (offset > xb.A(innerWidth, innerHeight, 317, 345)) {
            offset = wF.Lu(Ci.s(xb.A(innerWidth, innerHeight, 981, 945), 'Ȳ', 609));
          }
          
          // Because gridWidth is even, gridWidth * gridSize / 2 is exact (4 cells of 3 give 6).
          // The offset is the gap between that half extent and the node's half size less offset,
          // in scaled units.
          int offsetX = wF.Lu(gridWidth * gridSize / 2 - Ci.s((halfWidth - offset) / scaleFactor, 'ǧ', 436));
          int offsetY = wF.Lu(gridHeight * gridSize / 2 - Ci.s((halfHeight - offset) / scaleFactor, 'σ', 912));
          gridOffsets.m(node, new DLj(offsetX, offsetY));
          gridSizes.m(node, new DLj(gridWidth, gridHeight));
        }
        N.T();
      }
    }

    public bool a9() {
      return false;
    }
    
    /// <summary>
    /// Getters cast the stored DLj, and only nodes accepted by context.uR in a8 got entries.
    /// </summary>
    public int aR(wG v) {			
      DLj d = (DLj) gridOffsets.m(v);
      return d.B;
    }
    
    public int az(wG v) {
      DLj d = (DLj) gridOffsets.m(v);
      return d.G;
    }
    
    public bool aD(wG v) {
      return activeNodes.p(v);
    }
    
    public int aT(wG v) {
      DLj d = (DLj) gridSizes.m(v);
      return d.B;
    }
    
    public int ap(wG v) {
      DLj d = (DLj) gridSizes.m(v);
      return d.G;
    }
    
    public bool ao(wG v) {
      return aD(v);
    }

    public double bg() {
      return gridSize;
    }

    public int bh() {
      return 1;
    }
    
    public bool sx() {
      return true;
    }

    /// <summary>
    /// Hands back the three maps made in a8; call it after the last query.
    /// </summary>
    public void sa() {
      context.p().TG(activeNodes);
      context.p().TG(gridSizes);
      context.p().TG(gridOffsets);
    }

    private DwS context;
    private wV activeNodes;
    private wV gridSizes;
    private wV gridOffsets;
    private int nodeSize;
    private int gridSize;
  }
}
