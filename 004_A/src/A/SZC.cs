using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// Provides node bounds used during node placement.
	/// Nodes smaller than the minimum size are enlarged according to the alignment.
	/// </summary>
	public class SZC : BZC
	{
		/// <summary>
		/// Key of the data provider that holds the minimum sizes of the nodes.
		/// </summary>
		private object dataProviderKey;
		/// <summary>
		/// Minimum width used when no node specific value is available.
		/// </summary>
		private double minimumWidth = 0.0;
		/// <summary>
		/// Minimum height used when no node specific value is available.
		/// </summary>
		private double minimumHeight = 0.0;
		public SZC() : this(GIC.R)
		{
		}
		private double horizontalAlignment = 0.5;
		private double verticalAlignment = 0.5;
		public SZC(object dataProviderKey)
		{
			this.dataProviderKey = dataProviderKey;
		}
		/// <summary>
		/// Returns the base bounds, grown to the minimum size where too small; a node's own size
		/// from the data provider overrides the default minimum.
		/// </summary>
		public override JY I(FZE graph, KSE node, VSE nodes)
		{
			double x = this.minimumWidth;
			double x2 = this.minimumHeight;
			if (this.dataProviderKey != null)
			{
				OBE oBE = graph.RE(this.dataProviderKey);
				if (oBE != null)
				{
					// The cast assumes that the provider stores size values for nodes; any other
					// type throws here.
					LY lY = (LY)oBE.Q(node);
					if (lY != null)
					{
						x = lY.S;
						x2 = lY.P;
					}
				}
			}
			JY jY = base.I(graph, node, nodes);
			double num = jY.O;
			double num2 = jY.G;
			double num3 = jY.W;
			double num4 = jY.BE;
			if (num3 < x)
			{
				// The alignment sets where the extra space goes: 0 grows only to the right, 1 only
				// to the left, 0.5 evenly. With width 20, minimum 30 and alignment 0.5, x moves
				// back by 5.
				double num5 = x - num3;
				double num6 = this.horizontalAlignment * num5;
				num -= num6;
				num3 = x;
			}
			if (num4 < x2)
			{
				double num7 = x2 - num4;
				double num8 = this.verticalAlignment * num7;
				num2 -= num8;
				num4 = x2;
			}
			jY.V(num, num2, num3, num4);
			return jY;
		}
		/// <summary>
		/// Gets or sets the horizontal alignment of a node within its bounds.
		/// </summary>
		public virtual double O
		{
			get
			{
				return this.horizontalAlignment;
			}
			set
			{
				// Values outside 0 to 1 would move the box past its original edges, so they are
				// rejected and the old value stays.
				if (value < 0.0 || value > 1.0)
				{
					throw new System.ArgumentException("xAlignment must be between 0 and 1. Given alignment is: " + value);
				}
				this.horizontalAlignment = value;
			}
		}
		/// <summary>
		/// Gets or sets the vertical alignment of a node within its bounds.
		/// </summary>
		public virtual double G
		{
			get
			{
				return this.verticalAlignment;
			}
			set
			{
				if (value < 0.0 || value > 1.0)
				{
					throw new System.ArgumentException("yAlignment must be between 0 and 1. Given alignment is: " + value);
				}
				this.verticalAlignment = value;
			}
		}
		/// <summary>
		/// Gets or sets the key of the data provider from which to obtain
		/// the minimum node sizes.
		/// If this is not <code>null</code>, the respective nodes must provide
		/// size instances.
		/// </summary>
		public virtual object W
		{
			get
			{
				return this.dataProviderKey;
			}
			set
			{
				this.dataProviderKey = value;
			}
		}
		/// <summary>
		/// Gets or sets the minimum width and height used for all nodes
		/// that have no specific value.
		/// </summary>
		public virtual LY BE
		{
			get
			{
				return new LY(this.minimumWidth, this.minimumHeight);
			}
			// Stores copies of the two values, so later changes to the given size object have no
			// effect here.
			set
			{
				this.minimumWidth = value.S;
				this.minimumHeight = value.P;
			}
		}
	}
}
