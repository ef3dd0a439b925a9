using System;
using System.Collections;
using zaldaNia;
namespace A
{
	
	/// <summary>
	/// Orders label boxes by their distance from the reference point along one axis, nearest first.
	/// </summary>
	internal class XKC : System.Collections.IComparer
	{
		
		private RY side; // Side of the object in source-target point direction.
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="direction">Direction of the original object.</param>
		public XKC(RY direction)
		{
			side = direction;
		}
		
		/// <summary>
		/// Setter method for the Object direction.
		/// </summary>
		/// <param name="value">The object direction to set.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(RY value)
		{
			side = value;
		}
		
		/// <summary>
		/// Implementation of the compare method defined by <see cref="System.Collections.IComparer"/> interface.
		/// </summary>
		/// <param name="o1">A DataProvider value of boxes1.</param>
		/// <param name="o2">A DataProvider value of boxes2.</param>
		/// <returns>An integer value to compare.</returns>
		public virtual int Compare(System.Object o1, System.Object o2)
		{
			JKC box1 = (JKC) o1;
			JKC box2 = (JKC) o2;
			
			
			// A null box sorts before any real box, and two nulls are equal.
			if (box1 == null && box2 == null)
			{
				return 0;
			}
			
			if (box1 == null)
			{
				return - 1;
			}
			if (box2 == null)
			{
				return 1;
			}
			
			double distance1;
			double distance2;
			
			// When CE is true the X distance to O() is used, otherwise the Y distance to G(). Two
			// boxes can be compared on different axes.
			if (box1.CE())
			{
				distance1 = System.Math.Abs(box1.O() - side.S);
			}
			else
			{
				distance1 = System.Math.Abs(box1.G() - side.P);
			}
			
			if (box2.CE())
			{
				distance2 = System.Math.Abs(box2.O() - side.S);
			}
			else
			{
				distance2 = System.Math.Abs(box2.G() - side.P);
			}
			
			
			if (distance1 < distance2)
				return - 1;
			else if (distance1 > distance2)
				return 1;
			
			
			return 0;
		}
	}
}
