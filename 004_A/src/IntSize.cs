/*
 * A mutable pair of integer width and height with value equality. An instance can be built empty
 * (0 by 0), from two ints, or by copying another one. It can then be changed in place through
 * SetSize, SetSizeScaled or Assign. Equals and GetHashCode use only width and height, so changing
 * an instance that is used as a hash key changes its hash.
 */
using System;

internal class IntSize : ICloneable
{
    private int height;

    private int width;

    public IntSize()
        : this(0, 0)
    {
    }

    /// <summary>
    /// Reads through the other instance's accessors, so a null argument throws
    /// NullReferenceException.
    /// </summary>
    public IntSize(IntSize other)
        : this(other.Width(), other.Height())
    {
    }

    public IntSize(int width, int height)
    {
        this.width = width;
        this.height = height;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int Height()
    {
        return this.height;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int Width()
    {
        return this.width;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual IntSize Swapped()
    {
        return new IntSize(this.width, this.height);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void Assign(IntSize other)
    {
        this.width = other.Width();
        this.height = other.Height();
    }

    public virtual void SetSize(int width, int height)
    {
        this.width = width;
        this.height = height;
    }

    public virtual void SetSizeScaled(double width, double height)
    {
        this.width = LangSupport.TruncateToInt(width);
        this.height = LangSupport.TruncateToInt(height);
    }

    public override int GetHashCode()
    {
        // For width 3 and height 4: 851 + 3 = 854, then 37 * 854 + 4 = 31602.
        int num = 851 + this.width;
        return 37 * num + this.height;
    }

    public override bool Equals(object other)
    {
        if (other == this)
        {
            return true;
        }
        // The is test also accepts subclasses, and a null other returns false here.
        if (!(other is IntSize))
        {
            return false;
        }
        IntSize size = (IntSize)other;
        return size.Width() == this.width && size.Height() == this.height;
    }

    public override string ToString()
    {
        return this.GetType().FullName + "[width=" + this.width.ToString() + ",height=" + this.height.ToString() + "]";
    }

    public virtual object Clone()
    {
        // Returns a new, independent instance with the same dimensions.
        return new IntSize(this.Width(), this.Height());
    }
}
