using System;

namespace A
{
	/// <summary> A class that allows for annotation of Node elements with
	/// various properties used when setting up a partial order layout.
	/// </summary>
	public class WLR : System.IComparable
	{
		private TLR context;
		private double xSpacing;
		private double ySpacing;
		private double width;
		private double topPadding;
		private double rightPadding;
		private double relativePosition;
		private double bottomPadding;
		private double leftPadding;
		private int originalDescriptor;
		private bool xPositionFixed;

		/// <summary>
		/// Nodes start with a fixed X position. The relative position, spacings and paddings start
		/// at zero.
		/// </summary>
		internal WLR(int originalDescriptor, TLR context)
		{
			this.originalDescriptor = originalDescriptor;
			this.context = context;
			xPositionFixed = true;
		}



		/// <summary> Provides for a deterministic order for data sinks based on the
		/// sinks original descriptor.
		/// 
		/// </summary>
		/// <returns> The original data sink descriptor.
		/// </returns>
		public virtual int K
		{
			get
			{
				return originalDescriptor;
			}
			
		}

		/// <summary>
		/// The descriptor changes the order that CompareTo returns. Re-sort any sorted collection
		/// after calling this.
		/// </summary>
		internal virtual void G(int descriptor)
		{
			originalDescriptor = descriptor;
		}

		public virtual int CompareTo(object o)
		{
			// The argument is cast without a check, so a null or non-WLR argument throws.
			int otherDescriptor = ((WLR) o).originalDescriptor;
			
			// The order follows the original descriptor alone. Equal descriptors compare as 0 even
			// for distinct instances.
			if (originalDescriptor < otherDescriptor)
			{
				return - 1;
			}
			else if (originalDescriptor == otherDescriptor)
			{
				return 0;
			}
			return 1;
		}
		/// <summary> Sets and returns the horizontal spacing to use when placing
		/// this node relative to other nodes on the same layer.
		/// The value for this property must not be negative.
		/// 
		/// </summary>
		/// <returns> The horizontal spacing to use when placing
		/// this node relative to other nodes on the same layer.
		/// </returns>
		/// <param name="nodeXSpacing">the horizontal spacing. must be >= 0</param>
		/// <exception cref="System.ArgumentException">if nodeXSpacing &lt; 0</exception>
		public virtual double F
		{
			set
			{
				// Negative spacing is rejected, and zero is allowed.
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				xSpacing = value;
			}
			
			get
			{
				return xSpacing;
			}
			
		}
		/// <summary> Sets and returns the vertical spacing to use when placing this
		/// node relative to other nodes on the same layer.
		/// The value for this property must not be negative.
		/// 
		/// </summary>
		/// <returns> The vertical spacing to use when placing this
		/// node relative to other nodes on the same layer.
		/// </returns>
		/// <param name="nodeYSpacing">the vertical spacing. must be >= 0</param>
		/// <exception cref="System.ArgumentException">if nodeYSpacing &lt; 0</exception>
		public virtual double D
		{
			set
			{
				// Negative spacing is rejected, and zero is allowed.
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				ySpacing = value;
			}
			
			get
			{
				return ySpacing;
			}
			
		}
		/// <summary> Sets and returns the width of this node for partial layout
		/// purposes. This allows to adjust placement with respect to other
		/// nodes on the same layer. This value must not be negative.
		/// 
		/// </summary>
		/// <returns> The width of this node for placement on the same
		/// layer.
		/// </returns>
		/// <param name="nodeWidth">the width value. must be >= 0</param>
		/// <exception cref="System.ArgumentException">if nodeWidth &lt; 0</exception>
		public virtual double Z
		{
			set
			{
				// Negative width is rejected, and zero is allowed.
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				width = value;
			}
			
			get
			{
				return width;
			}
			
		}
		/// <summary> Sets and returns the top padding of this node for partial
		/// layout purposes.
		/// 
		/// </summary>
		/// <returns> The padding added to this nodes height when
		/// determining the layers height.
		/// </returns>
		/// <param name="topPadding">the value of the padding to add to the nodes height</param>
		public virtual double Q
		{
			// Unlike spacing and width, the paddings are not range-checked, so negative values are
			// stored as given.
			set
			{
				topPadding = value;
			}
			
			get
			{
				return topPadding;
			}
			
		}
		/// <summary> Sets and returns the bottom padding of this node for partial
		/// layout purposes.
		/// 
		/// </summary>
		/// <returns> The padding added to this nodes height when
		/// determining the layers height.
		/// </returns>
		/// <param name="bottomPadding">the value of the padding to add to the nodes height</param>
		public virtual double P
		{
			set
			{
				bottomPadding = value;
			}
			
			get
			{
				return bottomPadding;
			}
			
		}
		/// <summary> Sets and returns the left padding of this node for partial
		/// layout purposes.
		/// 
		/// </summary>
		/// <returns> The padding added to this nodes width when
		/// determining the layers width.
		/// </returns>
		/// <param name="leftPadding">the value of the padding to add to the nodes width</param>
		public virtual double H
		{
			set
			{
				leftPadding = value;
			}
			
			get
			{
				return leftPadding;
			}
			
		}
		/// <summary> Sets and returns the right padding of this node for partial
		/// layout purposes.
		/// 
		/// </summary>
		/// <returns> The padding added to this nodes width when
		/// determining the layers width.
		/// </returns>
		/// <param name="rightPadding">the value of the padding to add to the nodes width</param>
		public virtual double XR
		{
			set
			{
				rightPadding = value;
			}
			
			get
			{
				return rightPadding;
			}
			
		}
		/// <summary> Sets and returns the placement of this node within its layer
		/// when X position fixed is activated for this node. Value
		/// 0.0 means the node is place at the left margin of its layer.
		/// Value 1.0 means that the node is place at the right margin of
		/// its layer. This Value Must be in [0.0, 1.0].
		/// 
		/// </summary>
		/// <returns> The relative placement of this node within its
		/// layer when X position fixed is activated for this node.
		/// </returns>
		/// <param name="relativePosition">the relative position value</param>
		/// <exception cref="System.ArgumentException">
		/// if relative position not in [0.0, 1.0].
		/// </exception>
		public virtual double RR
		{
			set
			{
				// Both bounds are inclusive: 0.0 and 1.0 are accepted.
				if (value < 0.0 || value > 1.0)
				{
					throw new System.ArgumentException();
				}
				relativePosition = value;
			}
			
			get
			{
				return relativePosition;
			}
			
		}
		/// <summary> Sets and returns whether this node is to be assigned a fixed
		/// X position within its layer. Note that this fixture is
		/// implicitly broken in two cases:
		/// 
		/// <ul>
		/// <li>
		/// This nodes <see cref="AR"/> attribute is <c>true</c>
		/// and an adjacent node on the same layer as this one has its
		/// <see cref="AR"/> attribute also set to <c>true</c>.
		/// </li>
		/// <li>
		/// This nodes <see cref="AR"/> attribute is <c>true</c> and some crossing minimization
		/// strategy encounters an situation that leads to re-order of
		/// the positions of nodes on the same layer in order to reduce
		/// the number of crossings.
		/// </li>
		/// </ul>
		/// <br/>
		/// 
		/// </summary>
		/// <returns> <c>true</c> if this node has a fixed X position,
		/// <c>false</c> otherwise.
		/// </returns>
		public virtual bool AR
		{
			// This is true by default for new instances. See the constructor.
			set
			{
				xPositionFixed = value;
			}
			
			get
			{
				return xPositionFixed;
			}
			
		}
	}
}
