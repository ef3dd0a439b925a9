/*
 * Lays out a layered graph as a tree when it has one node in the first layer, no node with more
 * than one in-edge, and ULR.I accepts it. Otherwise it hands the work to a fallback layouter,
 * whose spacing settings the setters keep in step. For trees, GYL builds shapes bottom-up with
 * UMR, using a placer that does nothing.
 */
namespace A
{
	public class WMR : NLR
	{
		private HLR fallback;
		public WMR()
		{
			this.fallback = new YWR();
		}
		public override double UK
		{
			set
			{
				base.UK = value;
				this.fallback.UK = value;
			}
		}
		public override double WK
		{
			set
			{
				base.WK = value;
				this.fallback.WK = value;
			}
		}
		public override double SK
		{
			set
			{
				this.AA = value;
				this.fallback.SK = value;
			}
		}
		public override double PI
		{
			set
			{
				this.LA = value;
				this.fallback.PI = value;
			}
		}
		public virtual HLR YQ
		{
			set
			{
				this.fallback = value;
			}
		}
		protected override void AK(TAR[] R, BXR L)
		{
			JCR graph = this.QR;
			if (this.fallback != null && this.WA != null)
			{
				this.fallback.LK = this.WA;
			}
			// A first layer without exactly one node means there is no single root.
			if (R[0].Count != 1)
			{
				ZDL.U(this, "Treedrawer: Not a tree !");
				this.fallback.AK(graph, R, L);
				return;
			}
			IRR nodes = graph.CA();
			while (nodes.Q)
			{
				if (nodes.IR.JR > 1)
				{
					ZDL.U(this, "Treedrawer: Not a tree !");
					this.fallback.AK(graph, R, L);
					return;
				}
				nodes.P();
			}
			bool isTree = false;
			// When SA is set, the tree check is skipped and the fallback is used.
			if (!this.QR.SA)
			{
				isTree = ULR.I(graph);
			}
			if (!isTree)
			{
				ZDL.U(this, "Treedrawer: Not a valid tree !");
				this.fallback.AK(graph, R, L);
				return;
			}
			ZDL.U(this, "Treedrawer: It's a tree !");
			IRR[] cursors = new IRR[R.Length];
			int layer = 0;
			while (layer < R.Length)
			{
				cursors[layer] = R[layer].EA();
				layer++;
			}
			this.IK(graph, cursors);
			GYL drawer = new GYL();
			drawer.BVR = new WMR.UMR(this.SK);
			MMR placer = new WMR.SMR();
			drawer.HVR = placer;
			drawer.RJ();
			drawer.AJ(graph);
		}
		private sealed class SMR : MMR
		{
			public SMR()
			{
			}
			public void O(JCR R, VAR L)
			{
			}
		}
		public class UMR : IMR
		{
			private readonly double spacing;
			public UMR(double R)
			{
				this.spacing = R;
			}
			/// <summary>
			/// Every child gets the same kind, -2.
			/// </summary>
			protected override sbyte SR(VAR R)
			{
				return -2;
			}
			protected override GYL.CYL UR(VAR R, MYL L)
			{
				if (R.TR == 0)
				{
					GYL.CYL leaf = this.IR(R);
					return leaf;
				}
				GYL.CYL first = null;
				GYL.CYL shape = this.IR(R);
				ZP bounds = shape.F;
				GY border = null;
				double center = 0.0;
				int median;
				// median is the middle child for odd counts, or the left of the two middle ones
				// for even counts. With 4 children it is 1, so center averages the D of children 1
				// and 2.
				if (R.TR % 2 == 1)
				{
					median = (R.TR - 1) / 2;
				}
				else
				{
					median = R.TR / 2 - 1;
				}
				bool even = R.TR % 2 == 0;
				int index = 0;
				OXR edge = R.OR;
				while (edge != null)
				{
					GYL.CYL child = this.MR(edge.P);
					child.AR(child.D, child.Z, child.D, 0.0);
					if (border != null)
					{
						// Each later child shifts right by spacing less border.KR of its VR(3)
						// border, then its VR(1) border joins the accumulated one.
						child.JR(-border.KR(child.VR(3)) + this.spacing, 0.0);
						border.XR(child.VR(1));
					}
					else
					{
						border = child.VR(1);
					}
					if (first != null)
					{
						first.SR(child);
					}
					else
					{
						first = child;
					}
					if (even)
					{
						if (index == median)
						{
							center = child.D;
						}
						else if (index == median + 1)
						{
							center += child.D;
							center *= 0.5;
						}
					}
					else if (index == median)
					{
						center = child.D;
					}
					edge = edge.AR;
					index++;
				}
				// Moves the parent so its bounds' WR sits at the children's center.
				shape.JR(center - bounds.WR, 0.0);
				shape.SR(first);
				return shape;
			}
		}
	}
}
