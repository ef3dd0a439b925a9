/*
 * Assigns a layer number to each graph node and returns the layer count. The public PZ works on
 * each index up to the count that PEE.S gives for map a: VDC selects it, the inner PZ layers it,
 * and ReverseEdges records edges into reversedEdges. The mode in fw then picks extra passes, and
 * the largest count over all indices is returned. The map and VDC are released only after the
 * loop.
 */
using System;
namespace A
{
	public class CTE : PNE, RNE
	{
		/// <summary>
		/// Backing value of HH; only 1 (DownShiftNodes) and 2 (DownShiftNodes, then
		/// RankWithSimplex) add passes in PZ.
		/// </summary>
		internal sbyte fw;
		
		public CTE() : base()
		{
		}
		
		public virtual RPE HH
		{
			
			get
			{
				return (RPE) this.fw;
			}
			
			set
			{
				this.fw = (sbyte) value;
			}
			
		}
		
		public virtual int PZ(FZE graph, IEE layerIds, UBE reversedEdges)
		{
			HDC.T(this, "Topological layering ...");
			// In this case nothing is layered and no map is created or released.
			if (graph.CS)
			{
				return 0;
			}
			
			IEE a = graph.XS();
			int b = PEE.S(graph, a);
			VDC c = new VDC(graph, a);
			int o = 0;
			for (int i = 0; i < b; i++)
			{
				c.Q(i);
				int r = PZ(graph, layerIds);
				HDC.T(this, "Reverse edges ...");
				this.ReverseEdges(graph, layerIds, reversedEdges);
				switch (this.fw)
				{
					
					case 1: 
						HDC.T(this, "Downshift nodes ...");
						this.DownShiftNodes(graph, layerIds, r);
						break;
					
					case 2: 
						HDC.T(this, "doGanserStuff");
						this.DownShiftNodes(graph, layerIds, r);
						r = this.RankWithSimplex(graph, layerIds);
						break;
					}
				// Each index may give a different layer count, so the result is the largest of
				// them.
				o = System.Math.Max(o, r);
			}
			
			c.G();
			graph.EC(a);
			return o;
		}
		
		internal virtual int PZ(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE layerIds)
		{
			VSE q = ISE.P(graph); q.WE();
			int o = 0;
			REE r = q.OS();
			// Every node starts at -1 so that nodes not yet placed contribute nothing to the
			// maximum below.
			while (r.O)
			{
				layerIds.G(r.RE, -1); r.G();
			}
			
			r = q.OS();
			while (r.O)
			{
				// A node goes one layer below the highest of the nodes z.UE() yields, so those
				// nodes must come earlier in q; a node with none gets layer 0. For example, UE
				// layers 0 and 2 put z at 3.
				KSE z = r.RE; int n = -1; REE d = z.UE();
				while (d.O)
				{
					n = System.Math.Max(n, layerIds.J(d.RE)); d.G();
				}
				
				layerIds.G(z, n + 1); o = System.Math.Max(o, n + 1); r.G();
			}
			
			// Layers run from 0 to o, so the count is o+1; a chain of three gives 3.
			return o + 1;
		}
		
		private void ReverseEdges(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE layerIds, UBE reversedEdges)
		{
			reversedEdges.BS(XNE.P(graph, layerIds));
		}
		
		private void DownShiftNodes(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE layerIds, int layerCount)
		{
			MBE[] a = new MBE[layerCount + 1]; for (int i = 0; i < layerCount + 1; i++)a[i] = new MBE();
			REE q = graph.IS(); while (q.O)
			{
				a[layerIds.J(q.RE)].I(q.RE); q.G();
			}
			
			// Layers are walked from the bottom up, so the YE nodes a node reads may already have
			// been shifted. For example, a node at layer 2 whose YE nodes sit at 5 and 7 moves to
			// 4, but only if its VE is at least its FE.
			int o = layerCount - 1;
			while (o >= 0)
			{
				MBE r = a[o]; JU C = r.JE(); while (C.O)
				{
					KSE z = (KSE) C.SE;
					if (z.VE != 0)
					{
						int n = layerCount; REE d = z.YE(); while (d.O){n = System.Math.Min(n, layerIds.J(d.RE)); d.G();}
						if (n > layerIds.J(z) + 1 && z.VE >= z.FE) {layerIds.G(z, n - 1);}
					}
					C.G();
				}
				o--;
			}
		}
		
		private int RankWithSimplex(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE layerIds)
		{
			int[] a = new int[graph.XE]; REE r = graph.IS(); while (r.O)
			{
				KSE o = r.RE; a[o.U] = layerIds.J(o); r.G();
			}
			
			{
				// Ranks are copied into a by node index, and afterwards read back into layerIds,
				// so whatever OSE.P leaves in a becomes the layering. Its return value replaces
				// the layer count.
				int[] w = new int[graph.ES]; JVC.P(w, 1); int n = OSE.P(graph, a, w); r = graph.IS();
				while (r.O)
				{
					KSE z = r.RE; layerIds.G(z, a[z.U]); r.G();
				}
				return n;
			}
		}
		
		public virtual void AZ(FZE S, WVE P, GVE L)
		{
			new KAE(this).AZ(S, P, L);
		}
	}
}
