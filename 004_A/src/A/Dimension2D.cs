/*
 * Holds a mutable integer width and height that can be copied, compared by value, hashed and
 * printed. The fields are public and can also be reached through virtual getters and setters, so a
 * subclass may override the reads. The copy constructor, SetSize(Dimension2D) and Equals read the
 * other object through its getters, while this object's own fields are used directly.
 */
using System;
using System.Runtime.CompilerServices;

namespace A {
  internal class Dimension2D : ICloneable {
    public int Height;

    public int Width;

    public Dimension2D()
      : this(0, 0) {
    }

    public Dimension2D(Dimension2D other)
      : this(other.GetWidth(), other.GetHeight()) {
    }

    public Dimension2D(int width, int height) {
      Width = width;
      Height = height;
    }

    [SpecialName]
    public virtual int GetHeight() {
      return Height;
    }

    [SpecialName]
    public virtual int GetWidth() {
      return Width;
    }

    [SpecialName]
    public virtual Dimension2D GetSize() {
      return new Dimension2D(Width, Height);
    }

    [SpecialName]
    public virtual void SetSize(Dimension2D size) {
      Width = size.GetWidth();
      Height = size.GetHeight();
    }

    public virtual void SetSize(int width, int height) {
      Width = width;
      Height = height;
    }

    public virtual void SetSize(double width, double height) {
      Width = MAC.S(width);
      Height = MAC.S(height);
    }

    /// <summary>
    /// Combines width and then height with the 23/37 scheme, so the hash depends on order. Width 3
    /// and height 4 give (23*37+3)*37+4 = 31602, while 4 by 3 gives 31638.
    /// </summary>
    public override int GetHashCode() {
      int hash = 23;
      hash = 37 * hash + Width;
      return 37 * hash + Height;
    }

    public override bool Equals(object obj) {
      if (obj != this) {
        if (obj is Dimension2D) {
          Dimension2D other = (Dimension2D)obj;
          if (other.GetWidth() != Width) {
            return false;
          }
          return other.GetHeight() == Height;
        }
        return false;
      }
      return true;
    }

    public override string ToString() {
      return string.Concat(GetType().FullName, "[width=", Width.ToString(), ",height=", Height.ToString(), "]");
    }

    public virtual object Clone() {
      return new Dimension2D(GetWidth(), GetHeight());
    }
  }
}
