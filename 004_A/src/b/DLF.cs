/*
 * Sets each node accepted by context.uR to 1.5 times nodeSize on both sides through G.Y and gives
 * it a fixed 2-by-2 grid box. One port count, taken over all such nodes, serves as both offsets
 * and, doubled, as the cell size from bg.
 */
using System;
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics;
using global::System.Text;

namespace B {
  internal sealed class DLF : DLG {
    public DLF(int nodeSize) {
      this.nodeSize = nodeSize;
    }
    
    public bool a9() {
      return false;
    }

    public void a8(DwS context) {
      wx.l(this, "Kandinsky Node Model !");
            
      this.context = context;
      maxPortCount = 1;

      wa G = (wa)context.p();
      wU P = context.p().OT();
      while (P.C) {
        wG v = P.f;
        if (context.uR(v)) {
          G.Y(v, nodeSize * 1.5d, nodeSize * 1.5d);
          int[][] xP = context.xJ(v);                    
          // Entries 0 and 2 of all four sides are combined into maxPortCount one after another,
          // the last step through Math.Max.
          maxPortCount = DK.dT.k(maxPortCount, xP[0][0], 621, 622);
          maxPortCount = DK.dT.k(maxPortCount, xP[1][0], 195, 192);
          maxPortCount = DK.dT.k(maxPortCount, xP[2][0], 543, 540);
          maxPortCount = DK.dT.k(maxPortCount, xP[3][0], 400, 403);
          maxPortCount = DK.dT.k(maxPortCount, xP[0][2], 502, 501);
          maxPortCount = DK.dT.k(maxPortCount, xP[1][2], 143, 140);
          maxPortCount = DK.dT.k(maxPortCount, xP[2][2], 960, 963);
          maxPortCount = Math.Max(maxPortCount, xP[3][2]);
        }
        P.T();
      }
      sideSize = 2;
    }

    public bool aD(wG v) {
      return context.uR(v);
    }
    
    public int aT(wG v) {
      return sideSize;
    }
    
    public int ap(wG v) {
      return sideSize;
    }
    
    public bool ao(wG v) {
      return this.aD(v);
    }
    
    public double bg() {
      return (2.0d * maxPortCount);
    }

    public int bh() {
      return 2;
    }
    
    public bool sx() {
      return true;
    }
    
    /// <summary>
    /// Offsets are the same for every node and depend on a8 having run.
    /// </summary>
    public int aR(wG v) {
      return maxPortCount;
    }

    public int az(wG v) {
      return maxPortCount;
    }
    
    public void sa() {
    }

    private DwS context = null;
    private int sideSize;
    private int nodeSize;
    private int maxPortCount;
  }
}
