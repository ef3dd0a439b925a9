using System;
using System.Collections;
using zaldaNia;
namespace A
{
	
	internal class BFC : System.Collections.IComparer
	{
		private RY side; // Side of the object in source-target point
		// direction.
		// fields
		private KSE labelOwner; // owner of labels
		private OBE boxProvider;
		
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="direction">Direction of the original object.</param>
		/// <param name="boxDP">DataProvider of boxes</param>
		public BFC(RY direction, OBE boxDP)
		{
			side = direction;
			boxProvider = boxDP;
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
		/// Setter method for LabelOwner.
		/// </summary>
		/// <param name="value">The new value for LabelOwner.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(KSE value)
		{
			labelOwner = value;
		}
		
		/// <summary>
		/// Setter method for boxDP.
		/// </summary>
		/// <param name="value">The new boxDP value to set.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(OBE value)
		{
			boxProvider = value;
		}
		
		/// <summary>
		/// Implementation of the compare method defined by <see cref="System.Collections.IComparer"/> interface.
		/// </summary>
		/// <param name="o1">A DataProvider value of boxes1.</param>
		/// <param name="o2">A DataProvider value of boxes2.</param>
		/// <returns>An integer value to compare.</returns>
		public virtual int Compare(System.Object o1, System.Object o2)
		{
			ABE edge1 = (ABE) o1;
			ABE edge2 = (ABE) o2;
			
			// The box is looked up for the edge's label at labelOwner. labelOwner has no value
			// from the constructor, so it must be set through S before sorting.
			JKC box1 = (JKC) boxProvider.Q(edge1.W(this.labelOwner));
			JKC box2 = (JKC) boxProvider.Q(edge2.W(this.labelOwner));
			
			if (box1 == null && box2 == null)
			{
				return 0;
			}
			
			// Edges without a box sort first.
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
			
			// Distance is measured on X when CE is true, else on Y. Example: O() 30, reference X
			// 10 gives 20.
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
			
			
			// Edges whose boxes lie closer to the reference point sort first; equal distances
			// compare equal.
			if (distance1 < distance2)
				return - 1;
			else if (distance1 > distance2)
				return 1;
			
			
			return 0;
		}
	}
}
