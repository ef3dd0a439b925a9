using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary> A column within a grid.
	/// </summary>
	public class ACE:System.IComparable
	{
		private double minWidth;
		private double leftInset;
		private double rightInset;
		private double border;
		private double position;
		private double relativeWidth; //relative columnsize
		private int index;
		private VCE grid;
		private double absoluteWidth; // absolute columnsize
		private double offset; //offset to xmin
		/// <summary>
		/// A new column is flexible until set otherwise. Only non-flexible columns trigger
		/// reordering in the grid.
		/// </summary>
		private bool flexible = true; // flexible
		
		/// <summary> Creates a column with the given index for the given grid.
		/// 
		/// </summary>
		internal ACE(int index, VCE grid)
		{
			// The index is assigned by the grid and may later be changed through D when the order
			// is recomputed.
			this.index = index;
			this.grid = grid;
		}
		
		/// <summary> Gets the index of the column.
		/// </summary>
		public virtual int M
		{
			get
			{
				return index;
			}
			
		}
		
		/// <summary> Sets the column index
		/// </summary>
		internal virtual void D(int newIndex)
		{
			index = newIndex;
		}
		
		/// <summary> Compares columns by their index.</summary>
		public virtual int CompareTo(System.Object o)
		{
			// This throws InvalidCastException if o is not a column.
			int i = ((ACE) o).index;
			
			if (index < i)
				return - 1;
			if (index == i)
				return 0;
			return 1;
		}
		
		/// <summary> Gets or sets the desired minimum width of the column.
		/// </summary>
		public virtual double J
		{
			set
			{
				// Negative widths are rejected, while zero is allowed.
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				minWidth = value;
			}
			
			get
			{
				return minWidth;
			}
			
		}
		
		/// <summary> Gets or sets the left inset of the column.
		/// </summary>
		public virtual double H
		{
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				leftInset = value;
			}
			
			get
			{
				return leftInset;
			}
			
		}
		/// <summary> Gets or sets the right inset of the column.
		/// </summary>
		public virtual double U
		{
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				rightInset = value;
			}
			
			get
			{
				return rightInset;
			}
			
		}
		
		public virtual double O
		{
			set
			{
				border = value;
			}
			
			get
			{
				return border;
			}
			
		}
		
		/// <summary> Gets or sets the offset of the column.
		/// </summary>
		public virtual double G
		{
			set
			{
				
				offset = value;
			}
			
			get
			{
				return offset;
			}
			
		}
		/// <summary> Gets or sets the absolute width of the column.
		/// </summary>
		public virtual double W
		{
			set
			{
				
				absoluteWidth = value;
			}
			
			get
			{
				return absoluteWidth;
			}
			
		}
		/// <summary> Gets or sets the position of the column's divider.
		/// </summary>
		public virtual double BE
		{
			// The value is in whichever coordinate system the grid last projected into or
			// unprojected from.
			set
			{
				position = value;
			}
			
			get
			{
				return position;
			}
			
		}
		
		/// <summary> Gets or sets the relative width of the column, normalized to a width of 1.
		/// </summary>
		public virtual double EE
		{
			set
			{
				// The value is a fraction of a total width of 1, so anything outside [0, 1] is
				// rejected. Both ends are allowed.
				if (value < 0 || value > 1)
				{
					throw new System.ArgumentException();
				}
				relativeWidth = value;
			}
			
			get
			{
				return relativeWidth;
			}
			
		}
		/// <summary> Gets or sets the flexible status of the column.
		/// </summary>
		public virtual bool SE
		{
			set
			{
				
				flexible = value;
			}
			
			get
			{
				return flexible;
			}
			
		}
	}
}
