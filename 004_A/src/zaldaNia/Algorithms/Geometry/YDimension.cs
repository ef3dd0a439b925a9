using System;

namespace zaldaNia.Algorithms.Geometry
{
	/// <summary>
	/// A class describing dimensions of boxed areas.
	/// </summary>
	public class YDimension : IComparable
	{
		internal readonly double WidthValue;
		internal readonly double HeightValue;

		/// <summary>
		/// Constructs a new YDimension object with the specified width and height. 
		/// </summary>
		/// <param name="width">specifies the width of the dimension object.</param>
		/// <param name="height"> specifies the height of the dimension object.</param>
		public YDimension(double width, double height)
		{
			this.WidthValue = width;
			this.HeightValue = height;
		}


		/// <summary>
		/// gets the width of the dimension.
		/// </summary>
		public double Width 
		{
			get { return WidthValue; }
		}
		
		/// <summary>
		/// gets the height of the dimension.
		/// </summary>
		public double Height 
		{
			get { return HeightValue; }
		}
		
		/// <summary>
		/// Returns whether this YDimension is equal to the given YDimension.
		/// </summary>
		public override bool Equals(object other) 
		{
			if (this == other) 
			{
				return true;
			}
			if (!(other is YDimension)) 
			{
				return false;
			}
			YDimension d2 = (YDimension)other;
			return (d2.WidthValue == WidthValue) && (d2.HeightValue == HeightValue);
		}
		
		/// <summary>
		/// Returns the hashcode of this YDimension.
		/// </summary>
		public override int GetHashCode() 
		{
			// Width is shifted before mixing so swapped width and height usually hash differently.
			long bits = LangSupport.DoubleToLongBits(WidthValue) << 1 ^ LangSupport.DoubleToLongBits(HeightValue);
			return (int)(bits ^ (bits >> 32));
		}
		
		/// <summary>
		/// Returns a string representation of this YDimension.
		/// </summary>
		public override string ToString() 
		{
			return "W: " + WidthValue + " H: " + HeightValue;
		}
		
		/// <summary>
		///  See <see cref="IComparable.CompareTo"/>
		/// </summary>
		public virtual int CompareTo(object target) 
		{
			// A non-YDimension argument throws an invalid cast exception, and null throws when its
			// fields are read.
			YDimension dim = (YDimension)target;
			
			if(Equals(dim)) 
			{
				return 0;
			}
			// Ordered by width first, then height.
			if(dim.WidthValue > WidthValue) 
			{
				return -1;
			}
			else if(dim.WidthValue < WidthValue) 
			{
				return 1;
			}
			
			if(dim.HeightValue > HeightValue) 
			{
				return -1;
			}
			else if(dim.HeightValue < HeightValue) 
			{
				return 1;
			}
			
			return 0;    
		}
	}
}
