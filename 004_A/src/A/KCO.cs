/*
 * Bounds provider that enlarges the base class's node bounds to a minimum size. The minimum comes
 * from a graph data provider found under reference when it returns a size for the node, and from
 * the width and height fields otherwise.
 */
using System;

namespace A
{
	public class KCO : JCO
	{
		/// <summary>
		/// Key passed to graph.JU; the default constructor uses WCO.W, and null turns off the
		/// per-node lookup.
		/// </summary>
		object reference;
		// Stores the minimum width of the given node
		double width;
		// Stores the minimum height of the given node
		double height;

		public KCO() : this(WCO.W)
		{
		}

		double xAlignment = 0.5;
		double yAlignment = 0.5;

		public KCO(object reference)
		{
			this.reference = reference;
		}

		public override LR S(NCU graph, FP node, XP x)
		{
			double width = this.width;
			double height = this.height;
			if (reference != null) 
			{
				OB provider = graph.JU(reference);
				if (provider != null) 
				{
					YR size = (YR) provider.R(node);
					if (size != null)
					{
						width = size.T;
						height = size.U;
					}
				}
			}

			LR result = base.S(graph, node, x);
			double _nx = result.M;
			double _ny = result.L;
			double _w = result.Z;
			double _h = result.TU;

			// calculate x dimension
			if (_w < width)
			{
				// The shortfall is shared by alignment: minimum 100, base width 60 and alignment
				// 0.5 move x left by 20 and set width 100; 0 keeps the left edge fixed, 1 the
				// right.
				double delta = width - _w;
				double _xf = xAlignment * delta;
				_nx -= _xf;
				_w = width;
			}
			// calculate y dimension
			if (_h < height)
			{
				double delta = height - _h;
				double _yf = yAlignment * delta;
				_ny -= _yf;
				_h = height;
			}

			// set new bounds
			result.K(_nx, _ny, _w, _h);
			return result;
		}

		public virtual double M
		{
			get
			{
				return xAlignment;
			}
			set
			{
				if (value >= 0 && value <= 1)
				{
					this.xAlignment = value;
				}
				else
				{
					throw new ArgumentException("xAlignment must be between 0 and 1. Given alignment is: " + value);
				}
			}
		}

		public virtual double L
		{
			get
			{
				return yAlignment;
			}
			set
			{
				if (value >= 0 && value <= 1)
				{
					this.yAlignment = value;
				}
				else
				{
					throw new ArgumentException("yAlignment must be between 0 and 1. Given alignment is: " + value);
				}
			}
		}

		public virtual object Z
		{
			get
			{
				return reference;
			}
			set
			{
				reference = value;
			}
		}

		public virtual YR TU
		{
			get
			{
				// Returns a new YR on each read, so changing it leaves the fields alone; only the
				// setter changes them.
				return new YR(width, height);
			}
			set
			{
				width = value.T;
				height = value.U;
			}
		}
	}
}
