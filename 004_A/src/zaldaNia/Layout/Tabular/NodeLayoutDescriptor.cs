using System;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Tabular
{
	/// <summary>
	/// 	<para>
	/// Descriptor that specifies replacement and alignment of a node when its containing
	/// <see cref="TabularLayout"/> is laid out.
	/// </para>
	/// 	<para>
	/// For example, calling <see cref="zaldaNia.Layout.Tabular.Cell.VerticalAlignment"/> with value 1 will
	/// cause the respective node to be vertically aligned at the bottom.
	/// </para>
	/// </summary>
	/// <seealso cref="zaldaNia.Layout.Tabular.Cell.NodeLayoutDescriptor"/>
	public class NodeLayoutDescriptor
	{
		/// <summary>
		/// Sets/returns the vertical alignment of a node in its cell.
		/// </summary>
		/// <remarks>
		/// The vertical alignment has to be within the interval [0d, 1d], where a value of 0d results
		/// in a node that is 'north aligned' and a value of 1d results in a node that is 'south aligned'.
		/// Values between will result in alignments between.
		/// Other values will cause an <see cref="System.ArgumentException"/> being thrown.
		/// </remarks>
		public virtual double VerticalAlignment
		{
			get { return verticalAlignment; }
			set
			{
				// Both bounds are inclusive, and NaN passes this check because both comparisons
				// are false.
				if(value < 0 || value > 1)
				{
					throw new ArgumentException("Vertical alignment must be in [0,1]");
				}
				verticalAlignment = value;
			}
		}

		/// <summary>
		/// Sets/returns the horizontal alignment of a node in its cell.
		/// </summary>
		/// <remarks>
		/// The horizontal alignment has to be within the interval [0d, 1d], where a value of
		/// 0d results in a node that is 'west aligned' and a value of 1d results in a node that is
		/// 'east aligned'. Values between will result in alignments between.
		/// Other values will cause an <see cref="System.ArgumentException"/> being thrown.
		/// </remarks>
		public virtual double HorizontalAlignment
		{
			get { return horizontalAlignment; }
			set
			{
				// Same inclusive range as vertical: 0 is west, 1 is east.
				if(value < 0 || value > 1)
				{
					throw new ArgumentException("Horizontal alignment must be in [0,1]");
				}
				horizontalAlignment = value;
			}
		}
		/// <summary>
		/// Returns a copy of this descriptor.
		/// </summary>
		/// <returns>A copy of this descriptor.</returns>
		public virtual NodeLayoutDescriptor CreateCopy()
		{
			// The copy goes through the setters, so the range checks run again on values that have
			// already been checked.
			NodeLayoutDescriptor copy = new NodeLayoutDescriptor();
			copy.VerticalAlignment = VerticalAlignment;
			copy.HorizontalAlignment = HorizontalAlignment;
			return copy;
		}

		// Vertical and horizontal alignment (default values are center)
		private double verticalAlignment = 0.5d;
		/// <summary>
		/// A value of 0.5 centres the node in its cell on both axes until it is set otherwise.
		/// </summary>
		private double horizontalAlignment = 0.5d;
	}
}
