/*
 * Treats every node accepted by context.uR as a point: sizes and offsets are zero for all nodes,
 * the cell size is 1 and a9 reports true. a8 only stores the context, which aD and ao need.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics;
using global::System.Text;

namespace B {
  internal sealed class DLb : DLG {
    public bool a9() {
      return true;
    }
    
    public void a8(DwS context) {
      wx.l(this, "Point Node Model !");            
      this.context = context;
    }
    
    public bool aD(wG v) {
      return this.context.uR(v);
    }
    
    public int aT(wG v) {
      return 0;
    }
    
    public int ap(wG v) {
      return 0;
    }
    
    public bool ao(wG v) {
      return this.context.uR(v);
    }

    public double bg() {
      return 1.0;
    }

    public int bh() {
      return 1;
    }
    
    public bool sx() {
      return true;
    }
    
    public int aR(wG v) {
      return 0;
    }

    public int az(wG v) {
      return 0;
    }
    
    public void sa() {
    }

    private DwS context = null;
  }
}
