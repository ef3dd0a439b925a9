namespace zaldaNia.Layout.Tree
{
	using System;

	/// <summary>
	/// Parameterizable class for describing multi-parent-layout styles in <see cref="MultiParentRootAlignmentNodePlacer"/>.
	/// </summary>
	/// <seealso cref="MultiParentRootAlignmentNodePlacer"/>
	public class MultiParentDescriptor
	{
		/// <summary>
		/// The style is stored as sbyte; the setter only accepts the three known routing styles.
		/// </summary>
		private sbyte edgeStyle = (sbyte) MultiParentRoutingStyle.Polyline;

		private double verticalAlignment = 0.5;

		private double minimumNodeDistance = 15;

		private double minimumBusDistance = 10;

		/// <summary>
		/// Creates a ready-to-use MultiParentDescriptor
		/// instance.
		/// </summary>
		public MultiParentDescriptor()
		{
		}

		/// <summary>
		/// Gets or sets the minimum node distance for nodes in the same layer. (default 15)
		/// </summary>
		/// <exception cref="ArgumentException">if value is negative.</exception>
		public virtual double MinimumNodeDistance
		{
			get
			{
				return minimumNodeDistance;
			}
			set
			{
				// Zero is allowed; only negative values are rejected.
				if (value < 0)
				{
					throw new System.ArgumentException("Negative minimum node distance: " + value);
				}
				minimumNodeDistance = value;
			}
		}

		/// <summary>
		/// Gets or sets the minimum bus distance. The tile busses (see <see cref="MultiParentRoutingStyle.Orthogonal"/>)
		/// will have at least this distance between edges. (default 10)
		/// </summary>
		/// <exception cref="ArgumentException">if value is negative.</exception>
		public virtual double MinimumBusDistance
		{
			get
			{
				return minimumBusDistance;
			}
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException("Negative minimum bus distance: " + value);
				}
				minimumBusDistance = value;
			}
		}

		/// <summary>
		/// Gets or sets the vertical alignment of nodes in the same layer - either nodes will be laid out
		/// with their tops aligned (value = 0), their bottoms aligned (value = 1), or somewhere in between.
		/// (default 0.5) </summary>
		public virtual double VerticalAlignment
		{
			get
			{
				return verticalAlignment;
			}
			// The value is not checked, so values outside 0 to 1 are stored as given.
			set
			{
				verticalAlignment = value;
			}
		}

		/// <summary>
		/// Gets or sets the ingoing <see cref="MultiParentRoutingStyle">routing style</see>.
		/// (default <see cref="MultiParentRoutingStyle.Polyline"/>) </summary>
		/// <exception cref="ArgumentException">if routing style is illegal.</exception>
		public virtual MultiParentRoutingStyle EdgeStyle
		{
			get
			{
				return (MultiParentRoutingStyle) edgeStyle;
			}
			set
			{
				// Validation runs on the sbyte form, so values are rejected here before any
				// assignment.
				sbyte style = (sbyte) value;
				switch (style)
				{
					case (sbyte) MultiParentRoutingStyle.Orthogonal:
					case (sbyte) MultiParentRoutingStyle.Polyline:
					case (sbyte) MultiParentRoutingStyle.Straight:
						edgeStyle = (sbyte) value;
						break;
					default:
						throw new System.ArgumentException("Unknown edge routing style: " + (sbyte) value);
				}
			}
		}
	}
}
