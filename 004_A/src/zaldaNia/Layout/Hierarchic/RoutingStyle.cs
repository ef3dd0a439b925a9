namespace zaldaNia.Layout.Hierarchic
{
	using System;

	/// <summary>
	/// Specifies the edge routing styles applied to the different kinds of edges.
	/// </summary>
	public class RoutingStyle
	{
		/// <summary>
		/// Styles are stored as sbyte; the setters cast the enum value to sbyte before they check
		/// it.
		/// </summary>
		private sbyte selfLoopStyle;

		private sbyte backLoopStyle;

		private sbyte defaultStyle;

		private sbyte edgeGroupStyle;

		private sbyte sameLayerStyle;

		/// <summary>
		/// Gets/sets the edge routing style to be applied for self-loops.
		/// </summary>
		public virtual EdgeRoutingStyle SelfLoopRoutingStyle
		{
			get
			{
				return (EdgeRoutingStyle) selfLoopStyle;
			}
			set
			{
				if (!IsSupportedStyle((sbyte) value))
				{
					throw new ArgumentException();
				}
				selfLoopStyle = (sbyte) value;
			}
		}

		/// <summary>
		/// Gets/sets the edge routing style to be applied for back loops.
		/// </summary>
		public virtual EdgeRoutingStyle BackLoopRoutingStyle
		{
			get
			{
				return (EdgeRoutingStyle) backLoopStyle;
			}
			set
			{
				if (!IsSupportedStyle((sbyte) value))
				{
					throw new ArgumentException();
				}
				backLoopStyle = (sbyte) value;
			}
		}

		private bool IsSupportedStyle(sbyte style)
		{
			// Only styles 0, 1 and 2 are accepted; every setter throws ArgumentException for any
			// other value.
			return style == 1 || style == 0 || style == 2;
		}

		/// <summary>
		/// Gets/sets the edge routing style to be applied for all other edges.
		/// </summary>
		public virtual EdgeRoutingStyle DefaultEdgeRoutingStyle
		{
			get
			{
				return (EdgeRoutingStyle) defaultStyle;
			}
			set
			{
				if (!IsSupportedStyle((sbyte) value))
				{
					throw new ArgumentException();
				}
				defaultStyle = (sbyte) value;
			}
		}

		/// <summary>
		/// Gets/sets the edge routing style to be applied for same-layer edges.
		/// </summary>
		public virtual EdgeRoutingStyle SameLayerEdgeRoutingStyle
		{
			get
			{
				return (EdgeRoutingStyle)sameLayerStyle;
			}
			set
			{
				if (!IsSupportedStyle((sbyte) value))
				{
					throw new ArgumentException();
				}
				sameLayerStyle = (sbyte) value;
			}
		}

		/// <summary>
		/// Gets/sets the edge routing style to be applied for all edges that enter any 
		/// of the edge groups.
		/// </summary>
		public virtual EdgeRoutingStyle EdgeGroupRoutingStyle
		{
			get
			{
				return (EdgeRoutingStyle) edgeGroupStyle;
			}
			set
			{
				if (!IsSupportedStyle((sbyte) value))
				{
					throw new ArgumentException();
				}
				edgeGroupStyle = (sbyte) value;
			}
		}

		/// <summary>
		/// Initializes a new routing style with every member set to the given value.
		/// </summary>
		/// <param name="routingStyle">Specifies the routing style to apply for all edges.</param>
		public RoutingStyle(EdgeRoutingStyle routingStyle)
		{
			// The constructor assigns through the validating setters, so an unsupported style
			// throws here too and no member holds an invalid value.
			SelfLoopRoutingStyle = routingStyle;
			BackLoopRoutingStyle = routingStyle;
			DefaultEdgeRoutingStyle = routingStyle;
			SameLayerEdgeRoutingStyle = routingStyle;
			EdgeGroupRoutingStyle = routingStyle;
		}
	}
}
