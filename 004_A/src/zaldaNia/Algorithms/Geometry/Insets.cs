using System;

namespace zaldaNia.Algorithms.Geometry
{
	/// <summary>
	/// Convenience type representing insets.
	/// </summary>
	public class Insets : ICloneable
	{
		/// <summary>
		/// Returns the top inset.
		/// </summary>
		public readonly double Top;

		internal double top { get { return this.Top; } }

		/// <summary>
		/// Returns the left inset.
		/// </summary>
		public readonly double left;

		/// <summary>
		/// Returns the bottom inset.
		/// </summary>
		public readonly double bottom;

		/// <summary>
		/// Returns the right inset.
		/// </summary>
		public readonly double right;

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public Insets(double top, double left, double bottom, double right)
		{
			this.Top = top;
			this.left = left;
			this.bottom = bottom;
			this.right = right;
		}

		/// <summary>
		/// Returns the integer hash code of this instance.
		/// </summary>
		public override int GetHashCode()
		{
			// Each double is truncated to int, so insets differing only in fractions share a hash;
			// equal insets still hash equally.
			int hash = (int)Top;
			hash =  (int)(31 * hash + left);
			hash =  (int)(31 * hash + bottom);
			hash =  (int)(31 * hash + right);
			return hash;
		}
	
		/// <summary>
		/// Returns <c>true</c> if the specified <see cref="Object"/>
		/// has the same values for insets as this object. Otherwise <c>false</c> is returned.
		/// </summary>
		/// <param name="other">The <c>Object</c> to test for equality with this instance.</param>
		/// <returns><c>true</c> if the specified object is an instance of <c>Insets</c> that has the same values
		///           for insets as this instance.</returns>
		public override bool Equals(Object other) 
		{
			if (other == this) 
			{
				return true;
			}
		    
			if (other is Insets) 
			{
				Insets in2 = (Insets)other;
				// Exact double comparison; NaN components make an instance unequal to a copy of
				// itself, though the reference check above still matches it to itself.
				return in2.left == left && in2.bottom == bottom && in2.right == right && in2.Top == Top;
			}
			return false;
		}

		/// <summary>
		/// Returns a clone of this <c>Insets</c> object.
		/// </summary>
		/// <returns>a clone of this instance.</returns>
		public virtual Object Clone()
		{
			return MemberwiseClone();	
		}
		
		/// <summary>
		/// Returns a <c>String</c> that represents this <c>Insets</c>.
		/// </summary>
		public override string ToString() 
		{
			return GetType().FullName + "[top=" + Top + ";left=" + left + ";bottom=" + bottom +
				";right=" + right + "]";
		}

		internal static int CompareValues(double value1, double value2)
		{
			return value1.CompareTo(value2);
		}
	}
}
