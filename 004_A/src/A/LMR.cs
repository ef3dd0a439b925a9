/*
 * Assigns layers per connected component by longest path from sources, then adds NSR.L's edges to
 * the given list. Depending on fw, it then downshifts nodes, or downshifts and re-layers with
 * BAR.L. TDL is given one component at a time, and the largest layer count among components is
 * returned.
 */
using System;
namespace A
{
	public class LMR : USR, ISR
	{
		internal sbyte fw;
		public LMR()
		{
		}
		public virtual IUR QQ
		{
			get
			{
				return (IUR)this.fw;
			}
			set
			{
				this.fw = (sbyte)value;
			}
		}
		public virtual int AC(JCR R, KRR L, YXR S)
		{
			ZDL.U(this, "Topological layering ...");
			if (R.SA)
			{
				return 0;
			}
			KRR components = R.XL();
			int componentCount = URR.R(R, components);
			TDL hider = new TDL(R, components);
			int maximum = 0;
			int component = 0;
			while (component < componentCount)
			{
				hider.O(component);
				// Each component is numbered from layer 0, so components share layer numbers.
				int layerCount = this.AC(R, L);
				ZDL.U(this, "Reverse edges ...");
				this.ReverseEdges(R, L, S);
				switch (this.fw)
				{
				case 1:
					ZDL.U(this, "Downshift nodes ...");
					this.DownshiftNodes(R, L, layerCount);
					break;
				case 2:
					ZDL.U(this, "doGanserStuff");
					this.DownshiftNodes(R, L, layerCount);
					layerCount = this.OptimizeLayering(R, L);
					break;
				}
				maximum = System.Math.Max(maximum, layerCount);
				component++;
			}
			hider.P();
			R.AL(components);
			return maximum;
		}
		internal virtual int AC(zaldaNia.jalsaTro.Algorithms.Graph R, KRR L)
		{
			// Nodes are visited in KAR.L's order after NR. A node sits one above its highest
			// predecessor, so sources land on 0, and the result is the highest layer plus 1.
			TAR order = KAR.L(R);
			order.NR();
			int maximum = 0;
			IRR cursor = order.EA();
			while (cursor.Q)
			{
				L.P(cursor.IR, -1);
				cursor.P();
			}
			IRR nodes = order.EA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				int layer = -1;
				for (IRR predecessors = node.PR(); predecessors.Q; predecessors.P())
				{
					layer = System.Math.Max(layer, L.F(predecessors.IR));
				}
				L.P(node, layer + 1);
				maximum = System.Math.Max(maximum, layer + 1);
				nodes.P();
			}
			return maximum + 1;
		}
		private void ReverseEdges(zaldaNia.jalsaTro.Algorithms.Graph R, KRR L, YXR S)
		{
			S.RA(NSR.L(R, L));
		}
		private void DownshiftNodes(zaldaNia.jalsaTro.Algorithms.Graph R, KRR L, int S)
		{
			FXR[] layers = new FXR[S + 1];
			int index = 0;
			while (index <= S)
			{
				layers[index] = new FXR();
				index++;
			}
			IRR nodes = R.CA();
			while (nodes.Q)
			{
				layers[L.F(nodes.IR)].J(nodes.IR);
				nodes.P();
			}
			// Runs from the second-to-last layer upward, so successors are already placed. A node
			// with outgoing edges and out-degree at least its in-degree moves to just above its
			// lowest successor: layer 2 with successors on 5 and 7 goes to 4.
			for (int layer = S - 1; layer >= 0; layer--)
			{
				for (ZY cursor = layers[layer].QR(); cursor.Q; cursor.P())
				{
					VAR node = (VAR)cursor.AR;
					if (node.TR == 0)
					{
						continue;
					}
					int lowest = S;
					IRR successors = node.BR();
					while (successors.Q)
					{
						lowest = System.Math.Min(lowest, L.F(successors.IR));
						successors.P();
					}
					if (lowest <= L.F(node) + 1 || node.TR < node.JR)
					{
						continue;
					}
					L.P(node, lowest - 1);
				}
			}
		}
		private int OptimizeLayering(zaldaNia.jalsaTro.Algorithms.Graph R, KRR L)
		{
			int[] layers = new int[R.XA];
			IRR nodes = R.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				layers[node.Z] = L.F(node);
				nodes.P();
			}
			int[] weights = new int[R.AA];
			QTL.L(weights, 1);
			// The value BAR.L returns becomes the layer count.
			int result = BAR.L(R, layers, weights);
			IRR cursor = R.CA();
			while (cursor.Q)
			{
				VAR node = cursor.IR;
				L.P(node, layers[node.Z]);
				cursor.P();
			}
			return result;
		}
		public virtual void VC(JCR R, HTR L, ETR S)
		{
			new VOR(this).VC(R, L, S);
		}
	}
}
