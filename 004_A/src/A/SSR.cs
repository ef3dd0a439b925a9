using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	/// <summary> This decorator realizes vertical layer alignment. It reads the alignment point of
	/// each node from the data provider registered with <see cref="VA"/> and positions the nodes
	/// of each layer according to their alignment points.
	/// 
	/// </summary>
	/// <seealso cref="HLR">
	/// 
	/// </seealso>
	public class SSR:HLR
	{
		/// <param name="del">The layouter whose layouts will be aligned.
		/// 
		/// </param>
		public SSR(HLR del)
		{
			if (del == null)
			{
				// A wrapped layouter is required, since every call is forwarded to it.
				throw new System.ArgumentNullException();
			}
			this.innerLayouter = del;
		}
		
		/// <summary>Forwarded to the wrapped layouter.</summary>
		virtual public double PI
		{
			set
			{
				this.innerLayouter.PI = value;
			}
			
		}
		public static readonly System.Object VA = "y.layout.hierarchic.AlignmentDrawer.NODE_ALIGNMENT_POINT_DPKEY";
		
		/// <summary>Calculate the vertical layout for every level.</summary>
		protected virtual void buildVerticalLayout(JCR layout, TAR[] nodes)
		{
			double currentPosition = 0;
			for (int j = 0; j < nodes.Length; j++)
			{
				IRR node = nodes[j].EA();
				double topSpace = 0;
				double bottomSpace = 0;
				// These start at the extreme values so the first node always replaces them; for an
				// empty layer they stay there.
				double minX = System.Double.MaxValue;
				double maxX = System.Double.MinValue;
				for (node.XR(); node.Q; node.P())
				{
					VAR n = node.IR;
					JGR ip = layout.KL(n);
					minX = System.Math.Min(minX, ip.M);
					maxX = System.Math.Max(maxX, ip.M + ip.V);
					double al = getAlignmentPoint(n);
					// Space above and below the alignment line; with height 20 and alignment point
					// 4, 14 above and 6 below.
					topSpace = System.Math.Max(topSpace, ip.V * 0.5 + al);
					bottomSpace = System.Math.Max(bottomSpace, ip.V * 0.5 - al);
				}
				double layerHeight = topSpace + bottomSpace;
				// Nodes share one alignment line at this position, and each node is moved so that
				// its alignment point lies on it.
				double minPos = minX + currentPosition + topSpace;
				for (node.XR(); node.Q; node.P())
				{
					VAR n = node.IR;
					layout.US(n, layout.PL(n), minPos - getAlignmentPoint(n));
				}

				// Now update the position
				currentPosition += layerHeight - (maxX - minX);
			}
		}
		private static double getAlignmentPoint(VAR node)
		{
			// Without a provider every node aligns on an alignment point of 0.
			BXR alignmentProvider = node.D.IR(VA);
			if (alignmentProvider == null)
			{
				return 0;
			}
			else
			{
				return alignmentProvider.G(node);
			}
		}

		public virtual void AK(JCR layout, TAR[] nodes, BXR layerIDDPKey)
		{
			innerLayouter.AK(layout, nodes, layerIDDPKey);
			// The inner layouter places the nodes first, and this pass then repositions the layers
			// from those results.
			this.buildVerticalLayout(layout, nodes);
		}
		
		/// <summary>Forwarded to the wrapped layouter.</summary>
		virtual public KRR LK
		{
			set
			{
				this.innerLayouter.LK = value;
			}
			
		}
		/// <summary>Forwarded to the wrapped layouter.</summary>
		virtual public double SK
		{
			set
			{
				innerLayouter.SK = value;
			}
			
		}
		/// <summary>Forwarded to the wrapped layouter.</summary>
		virtual public double UK
		{
			set
			{
				this.innerLayouter.UK = value;
			}
			
		}
		/// <summary>Forwarded to the wrapped layouter.</summary>
		virtual public double WK
		{
			set
			{
				this.innerLayouter.WK = value;
			}
			
		}
		private HLR innerLayouter;
		
		public sealed class XSR:UB
		{
			public XSR()
			{
			}
			/// <summary>
			/// Each of these providers gives an alignment point as plus or minus half the node's
			/// height or width, read from the layout that owns the node.
			/// </summary>
			public override double G(System.Object obj)
			{
				VAR node = (VAR) obj;
				JCR layout = (JCR) node.D;
				double nodeHeight = layout.AS(node);
				return - 0.5 * nodeHeight;
			}
		}
		
		public sealed class RSR:UB
		{
			public RSR()
			{
			}
			public override double G(System.Object obj)
			{
				VAR node = (VAR) obj;
				JCR layout = (JCR) node.D;
				double nodeWidth = layout.RS(node);
				return - 0.5 * nodeWidth;
			}
		}
		
		public sealed class ASR:UB
		{
			public ASR()
			{
			}
			public override double G(System.Object obj)
			{
				VAR node = (VAR) obj;
				JCR layout = (JCR) node.D;
				double nodeWidth = layout.RS(node);
				return 0.5 * nodeWidth;
			}
		}
		
		public sealed class LSR:UB
		{
			public LSR()
			{
			}
			public override double G(System.Object obj)
			{
				VAR node = (VAR) obj;
				JCR layout = (JCR) node.D;
				double nodeHeight = layout.AS(node);
				return 0.5 * nodeHeight;
			}
		}
	}
}
