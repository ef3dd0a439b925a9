namespace A 
{
	using zaldaNia.jalsaTro.Algorithms;

	/// <summary>
	/// Trivial self-contained implementation of NPL.
	/// </summary>
	public class UAL : NPL 
	{
		/// <summary>
		/// Node and edge label sets share labelLayouts, keyed by the element itself.
		/// </summary>
		internal JJX nodeLayouts;
		internal JJX edgeLayouts;
		internal JJX labelLayouts;

		/// <summary>
		/// Construct an empty instance.
		/// </summary>
		public UAL() 
		{
			nodeLayouts = new XZX();
			edgeLayouts = new XZX();
			labelLayouts = new XZX();
		}
		
		/// <summary>
		/// Attach a layout to a node.
		/// </summary>
		public virtual void TJ( object node, WOL layout ) 
		{
			this.nodeLayouts.V( node, layout );
		}

		/// <summary>
		/// Attach a layout to an edge.
		/// </summary>
		public virtual void QJ( object edge, GAL layout ) 
		{
			this.edgeLayouts.V( edge, layout );
		}

		/// <summary>
		/// Returns the layout attached to the specified edge.
		/// </summary>
		public virtual GAL IX( object edge ) 
		{
			return (GAL) edgeLayouts.H( edge );
		}

		/// <summary>
		/// Returns the layout attached to the specified node.
		/// </summary>
		public virtual WOL QX( object node ) 
		{
			return (WOL) this.nodeLayouts.H( node );
		}

		/// <summary>
		/// Attach a node label set to a node.
		/// </summary>
		public virtual void IJ( object node, YAL[] labels ) 
		{
			labelLayouts.V( node, labels );
		}

		/// <summary>
		/// Returns the node label set attached to the specified node.
		/// </summary>
		public virtual YAL[] HX( object node ) 
		{
			return (YAL[]) labelLayouts.H( node );
		}
	
		/// <summary>
		/// Attach an edge label set to an edge.
		/// </summary>
		public virtual void HJ( object edge, KOL[] labels ) 
		{
			labelLayouts.V( edge, labels );
		}

		/// <summary>
		/// Returns the edge label set attached to the specified edge.
		/// </summary>
		public virtual KOL[] VX( object edge ) 
		{
			return (KOL[]) labelLayouts.H( edge );
		}

		/// <summary>
		/// Determines a bounding box for this instance.
		/// </summary>
		public virtual EV CX() 
		{
			// These start values make the first point seen set all four bounds.
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			ZB nc = this.nodeLayouts.U().DL();
			while ( nc.T ) 
			{
				WOL nl = (WOL) nc.Q();
				double x = nl.Z, y = nl.P;
				double w = nl.O, h = nl.K;
				minX = System.Math.Min( x, minX );
				minY = System.Math.Min( y, minY );
				// Nodes count with their full extent, while edges count with their bend points
				// only; end points and labels are not included.
				maxX = System.Math.Max( x+w, maxX );
				maxY = System.Math.Max( y+h, maxY );
			}
			nc = edgeLayouts.U().DL();
			while ( nc.T ) 
			{
				GAL el = (GAL) nc.Q();
				for ( int i = 0; i < el.J(); i++ ) 
				{
					DH pos = el.Z( i );
					minX = System.Math.Min( pos.J, minX );
					minY = System.Math.Min( pos.Z, minY );
					maxX = System.Math.Max( pos.J, maxX );
					maxY = System.Math.Max( pos.Z, maxY );
				}
			}
			// With no nodes and no bend points the result is an empty box of width and height -1
			// at the origin.
			if ( minX == double.MaxValue &&
				minY == double.MaxValue ) 
			{
				return new EV( 0, 0, -1, -1 );
			}
			else 
			{
				// Rounding outward keeps every point inside. For example, x from 1.4 to 7.2 gives
				// left 1 and width 7.
				minX = System.Math.Floor( minX );
				minY = System.Math.Floor( minY );
				maxX = System.Math.Ceiling( maxX );
				maxY = System.Math.Ceiling( maxY );
				return new EV( AZX.W( minX ), AZX.W( minY ),
					AZX.W( maxX - minX ), AZX.W( maxY - minY ) );
			}
		}
	}
}
