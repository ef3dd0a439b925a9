/*
 * Lays out layered graphs with a tree layout when the graph qualifies, and otherwise hands the
 * work to a fallback drawer, ULE by default. The spacing setters forward each value to the
 * fallback as well, so both drawers stay in step. For a tree, PTE places each parent over the
 * median of its children, and NTE is attached to the DUC before NF and PF run.
 */
namespace A
{
	public class LTE : XCE
	{
		private WCE fallbackDrawer;
		
		public LTE() : base()
		{
			this.fallbackDrawer = new ULE();
		}
		
		public override double KI
		{
			set
			{
				base.KI = value;
				this.fallbackDrawer.KI = value;
			}
			
		}
		
		public override double FI
		{
			set
			{
				base.FI = value;
				this.fallbackDrawer.FI = value;
			}
			
		}
		
		public override double RI
		{
			set
			{
				// Here the value is stored in ES and not passed to base.RI, unlike KI and FI.
				this.ES = value; this.fallbackDrawer.RI = value;
				
			}
			
		}
		
		public override double GR
		{
			set
			{
				this.SS = value; this.fallbackDrawer.GR = value;
				
			}
			
		}
		
		public virtual WCE UH
		{
			set
			{
				this.fallbackDrawer = value;
			}
			
		}
		
		protected override void LI(VSE[] layers, OBE layoutData)
		{
			FZE graph = JE;
			// Copied on every call, so the fallback sees the current PS.
			if (this.fallbackDrawer != null && this.PS != null)
			{
				this.fallbackDrawer.TI = PS;
			}
			
			// The fallback is used when the first layer does not hold exactly one node, when any
			// node has FE above 1, or when PCE.F rejects the graph.
			if (layers[0].Count != 1)
			{
				HDC.T(this, "Treedrawer: Not a tree !");
				this.fallbackDrawer.LI(graph, layers, layoutData);
				return;
			}
			
			REE e = graph.IS();
			while (e.O)
			{
				if (e.RE.FE > 1)
				{
					HDC.T(this, "Treedrawer: Not a tree !");
					this.fallbackDrawer.LI(graph, layers, layoutData);
					return;
				}
				
				e.G();
			}
			
			bool isTree = !JE.CS && PCE.F(graph);
			if (!isTree)
			{
				HDC.T(this, "Treedrawer: Not a valid tree !");
				this.fallbackDrawer.LI(graph, layers, layoutData);
				return;
			}
			
			HDC.T(this, "Treedrawer: It's a tree !");
			REE[] g = new REE[layers.Length]; for (int o = 0; o < layers.Length; o++)g[o] = layers[o].OS();
			
			AI(graph, g);
			DUC tree = new DUC();
			// Child spacing for PTE is read from RI when the layout starts.
			tree.OKE = new PTE(RI);
			TTE ltn = 
			new NTE();
			
			tree.WKE = ltn;
			tree.NF();
			tree.PF(graph);
		}
		
		
		
		
		public class PTE : RTE
		{
			private readonly double spacing;
			public PTE(double spacing) : base()
			{
				this.spacing = spacing;
			}
			
			protected override sbyte NE(KSE node)
			{
				return -2;
			}
			
			protected override DUC.MUC PE(KSE node, KUC context)
			{
				// A node with VE of 0 gets just its own shape.
				if (node.VE == 0)
				{
					return RE(node);
				}
				
				DUC.MUC first = null;
				DUC.MUC result = RE(node);
				JY bounds = result.J;
				QU contour = null;
				double medianX = 0.0;
				int index = 0;
				for (ABE edge = node.AE; edge != null; edge = edge.SE, index++)
				{
					DUC.MUC child = TE(edge.G);
					child.SE(child.H, child.U, child.H, 0.0);
					if (contour != null)
					{
						// Each child after the first is pushed right past the accumulated contour
						// plus spacing, and its contour is then merged in. Children end up side by
						// side in edge order.
						child.FE(-contour.IE(child.KE(3)) + spacing, 0.0);
						contour.BE(child.KE(1));
					}
					else
					{
						contour = child.KE(1);
					}
					
					if (first != null)
					{
						first.NE(child);
					}
					else
					{
						first = child;
					}
					
					bool even = node.VE % 2 == 0;
					// For odd VE, the median is the middle child; VE=3 gives index 1. For even VE,
					// it is the average of two children; VE=4 averages indices 1 and 2.
					int median = node.VE % 2 == 1 ? (node.VE - 1) / 2 : node.VE / 2 - 1;
					if (index == median)
					{
						medianX = child.H;
					}
					else if (even && index == median + 1)
					{
						medianX += child.H;
						medianX *= 0.5;
					}
				}

				// Shifts the parent so that its left bound, LE, lines up with the median child
				// position.
				result.FE(medianX - bounds.LE, 0.0);
				result.NE(first);
				return result;
			}
		}
		
		private sealed class NTE : TTE
		{
			public NTE() : base()
			{
			}
			public void Q(FZE graph, KSE node)
			{
			}
		}
	}
}
