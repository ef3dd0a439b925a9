/*
 * Mutable integer pair, width in N and height in h, used as a value: Equals and GetHashCode
 * compare both fields, while c and Clone return a new copy.
 */
using System;

#pragma warning disable "618"

namespace S {
  internal sealed class DnP: ICloneable{
    public int h;
    public int N;
    
    /// <summary>
    /// a() returns the height and b() the width, the reverse of the constructor's argument order.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public int a (  ) {
      return h;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int b (  ) {
      return N;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public DnP c (  ) {
      return new DnP(N,h);
    }

    /// <summary>
    /// Overwrites this instance with the fields of source, whereas c builds a new object.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void a (DnP source) {
      N=source.b();
      h=source.a();
    }

    public void dG (int width, int height) {
      N=width;
      h=height;
    }

    /// <summary>
    /// Both doubles are converted to int through eC.De before storing.
    /// </summary>
    public void dG (double width, double height) {
      N=eC.De(width);
      h=eC.De(height);
    }

    /// <summary>
    /// Example: width 2 and height 3 give 37*(37*23+2)+3 = 31564.
    /// </summary>
    public override int GetHashCode (  ) {
      const int seed = 23;
      const int factor = 37;
      int result = seed;
      result = factor * result + N;
      result = factor * result + h;
      return result;
    }

    public override bool Equals (object obj) {
      if (this == obj) {
        return true;
      }
      else if (obj is DnP) {
        DnP other = (DnP) obj;
        if (other.b() != N) return false;
        if (other.a() != h) return false;
        return true;
      }
      return false;
    }

    public override string ToString (  ) {
      return 
          GetType() + "[width=" + N + 
          ",height=" + h + "]";
    }

    public DnP() : this(0, 0) {
    }

    public DnP(int width, int height) {
      N=width;
      h=height;
    }

    public object Clone() {
        return new DnP(b(), a());
    }
  }
}
