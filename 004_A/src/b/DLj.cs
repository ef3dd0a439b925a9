/*
 * Mutable pair of ints, B as width and G as height, with value equality, copying and cloning.
 */
using System;
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics;
using global::System.Text;

namespace B {
  internal sealed class DLj : global::System.ICloneable {
    public DLj() : this(0, 0) {
    }
    
    public DLj(int width, int height) {
      this.B = width;
      this.G = height;
    }
    
    /// <summary>
    /// The two accessors cross over: a() returns G (height) and b() returns B (width), and a(DLj)
    /// depends on that mapping.
    /// </summary>
    public int a() {
      return this.G;
    }
    
    public int b() {
      return this.B;
    }

    public DLj c() {
      return new DLj(this.B, this.G);      
    }
    
    public void a(DLj copyFrom) {
      this.B = copyFrom.b();
      this.G = copyFrom.a();
    }

    public void sq(int width, int height) {
      this.B = width;
      this.G = height;
    }

    public void sq(double width, double height) {
      this.B = wF.Lu(width);
      this.G = wF.Lu(height);
    }

    /// <summary>
    /// B 2 and G 3 give 37*23+2 = 853, then 37*853+3 = 31564. Equal pairs hash alike, which matches
    /// Equals.
    /// </summary>
    public override int GetHashCode() {
      int result = 23;
      result = 37 * result + B;
      result = 37 * result + G;
      return result;
    }
    
    public override bool Equals(object o) {
      if (o == this) {
        return true;
      }
      if (o is DLj) {
        DLj dim = (DLj) o;
        return ((dim.b() == B)
            && (dim.a() == G));
      }
      return false;
    }
    
    public override string ToString() {
      return EM.G<Type>(DVP.u<object>(this, 124, '^'), 735, 659) + "[width=" + B + ",height=" + G + "]";
    }

    public object Clone() {
      return new DLj(b(), a());
    }
    
    public int G;
    public int B;
  }
}
