/*
 * A mutable width and height pair in whole grid units, with value equality: two instances are
 * equal and hash alike when both dimensions match.
 */
using System;

namespace k
{
	/// <summary>
	/// Width and height in grid units.
	/// </summary>
	internal sealed class GridSize : ICloneable
	{
		public int height;
		public int width;

		public GridSize() : this(0, 0) {}

		public GridSize(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public int Height
		{
			get { return this.height; }
		}

		public int Width
		{
			get { return width; }
		}

		/// <summary>
		/// Copy and Clone each return a new instance, so changing the result leaves this one as it
		/// was.
		/// </summary>
		public GridSize Copy
		{
			get { return new GridSize(width, height); }
		}

		public GridSize Size
		{
			// Size can only be set; it copies the other instance's two numbers and keeps no
			// reference to it.
			set
			{
				this.width = value.Width;
				this.height = value.Height;
			}
		}

		public void setSize(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public void setSize(double width, double height)
		{
			this.width = Hr.GD(width);
			this.height = Hr.GD(height);
		}

		public override int GetHashCode()
		{
			// Width is mixed in before height, so swapped sizes hash differently; for width 2 and
			// height 3: 23*37+2 = 853, then 853*37+3 = 31564.
			int hash = 23;
			hash = 37 * hash + this.width;
			hash = 37 * hash + this.height;
			return hash;
		}

		public override bool Equals(object obj)
		{
			if (obj == this) return true;
			if (obj is GridSize)
			{
				GridSize other = (GridSize)obj;
				if (other.Width != width) return false;
				return other.Height == height;
			}
			return false;
		}

		public override string ToString()
		{
			return this.GetType().ToString() + "[width=" + width + ",height=" + height + "]";
		}

		public object Clone()
		{
			return new GridSize(Width, Height);
		}
	}
}
