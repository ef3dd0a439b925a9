/*
 * Gives zero sizes and offsets and a cell size of 1, like a point model, but ao and sx return
 * false. a8 must run before aD, which asks the stored context.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics;
using global::System.Text;

namespace B {
  internal sealed class DLx : DLG {
    public bool a9() {
      return true;
    }
    
    public void a8(DwS context) {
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
    
    /// <summary>
    /// ao is false for every node, even where aD is true.
    /// </summary>
    public bool ao(wG v) {
      return false;
    }

    public double bg() {
      return 1.0;
    }

    public int bh() {
      return 1;
    }
    
    public bool sx() {
      return false;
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
