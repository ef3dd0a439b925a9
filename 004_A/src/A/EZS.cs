using A;

namespace A
{
	/// <summary> 
	/// Rectangular cell of a quad tree that stores a set of nodes.
	/// </summary>
	internal class EZS
	{
		/// <summary>
		/// Vertices set containing all nodes in this cell.
		/// </summary>
		protected VSE apu;

		/// <summary>
		/// Center of the cell, Y coord.
		/// </summary>
		protected readonly double apv;
		/// <summary>
		/// Center of the cell, X coord.
		/// </summary>
		protected readonly double apw;
		/// <summary>
		/// Size along X axis.
		/// </summary>
		protected readonly double apx;
		/// <summary>
		/// Size along Y axis.
		/// </summary>
		protected readonly double apy;

		/// <summary> 
		/// Creates a cell with the given center and size.
		/// </summary>
		public EZS(double x, double y, double width, double height)
		{
			// The center and the spans are fixed, so a cell never moves or resizes.
			apu = new VSE();
			apx = width;
			apv = y;
			apw = x;
			apy = height;
		}

		/// <summary> 
		/// Adds a node to this cell.
		/// </summary>
		public virtual void K(KSE node)
		{
			// Only membership is tracked here, with no coordinate sums.
			apu.M(node);
		}

		/// <summary> 
		/// Removes a node from this cell.
		/// </summary>
		public virtual void F(KSE node)
		{
			apu.Remove(node);
		}

		/// <summary> 
		/// Returns the set of nodes stored in this cell.
		/// </summary>
		/// <returns> VertexSet of nodes
		/// </returns>   
		[System.Runtime.CompilerServices.SpecialName]
		public virtual VSE V()
		{
			return apu;
		}

		#region value access

		/// <summary> 
		/// Returns the X value of the top end of the range over which this cell
		/// stores nodes.
		/// </summary>
		/// <returns> The X Max
		/// </returns>   
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double I()
		{
			// The stored values are the center and the full span. A center of 10 with width 4
			// gives a maximum of 12.
			return apw + apx / 2;
		}

		/// <summary> 
		/// Returns the Y value of the top end of the range over which this cell
		/// stores nodes.
		/// </summary>
		/// <returns> The Y Max
		/// </returns>   
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double Z()
		{
			return apv + apy / 2;
		}

		/// <summary> 
		/// Returns the X value of the bottom end of the range over which this cell
		/// stores nodes.
		/// </summary>
		/// <returns> The X Min
		/// </returns>   
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double Q()
		{
			return apw - apx / 2;
		}

		/// <summary> 
		/// Returns the Y value of the bottom end of the range over which this cell
		/// stores nodes.
		/// </summary>
		/// <returns> The Y Min
		/// </returns>   
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double M()
		{
			return apv - apy / 2;
		}

		/// <summary> 
		/// Returns the Y value of the center of the range over which this cell
		/// stores nodes.
		/// </summary>
		/// <returns> The range's Y center
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double D()
		{
			return apv;
		}

		/// <summary> 
		/// Returns the X value of the center of the range over which this cell
		/// stores nodes.
		/// </summary>
		/// <returns> The range's X center
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double J()
		{
			return apw;
		}

		/// <summary> 
		/// Returns the X-span of the range over which this cell can hold data.
		/// </summary>
		/// <returns> X-Width of range
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double H()
		{
			return apx;
		}

		/// <summary> 
		/// Returns the Y-span of the range over which this cell can hold data.
		/// </summary>
		/// <returns> Y-Width of range
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double U()
		{
			return apy;
		}

		/// <summary> 
		/// Returns the number of nodes stored in this cell.
		/// </summary>
		/// <returns> VertexSet.size()
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int O()
		{
			// This count is what the aggregate force uses as the cell's weight.
			return apu.Count;
		}
		#endregion
	}
}
