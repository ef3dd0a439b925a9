/*
 * Mutable pair of integer grid width and height with value equality, used as the grid box of a
 * node.
 */
using System;

namespace y.layout.orthogonal.general
{
    sealed class GridDimension : ICloneable
    {
        public int height;
        public int width;

        public GridDimension() : this(0, 0)
        {
        }

        public GridDimension(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int Height
        {
            get { return height; }
        }

        public int Width
        {
            get { return width; }
        }

        /// <summary>
        /// The getter hands out a new copy, so changing that copy leaves this instance alone. The
        /// setter copies both values in.
        /// </summary>
        public GridDimension Dimension
        {
            get { return new GridDimension(width, height); }
            set
            {
                width = value.Width;
                height = value.Height;
            }
        }

        public void SetSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void SetSize(double width, double height)
        {
            this.width = MathUtil.Round(width);
            this.height = MathUtil.Round(height);
        }

        /// <summary>
        /// Folds in width, then height, with multiplier 37 from seed 23, so equal dimensions hash
        /// alike. Example: width 2 and height 3 give 31564.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = 23;
            hash = 37 * hash + width;
            hash = 37 * hash + height;
            return hash;
        }

        /// <summary>
        /// Equal when the other object is a GridDimension with the same width and height.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == (object)this)
                return true;
            if (!(obj is GridDimension))
                return false;
            var other = (GridDimension)obj;
            if (other.Width != width)
                return false;
            return other.Height == height;
        }

        public override string ToString()
        {
            return string.Concat(new object[] { GetType().Name, "[width=", width, ",height=", height, "]" });
        }

        /// <summary>
        /// Returns a separate instance with the same width and height.
        /// </summary>
        public object Clone()
        {
            return new GridDimension(this.Width, Height);
        }
    }
}
