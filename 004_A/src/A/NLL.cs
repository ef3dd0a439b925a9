/*
 * Takes out every edge whose XR flag is set and later puts each one back, telling the owner how to
 * re-link it.
 */
namespace A
{
	internal class NLL
	{

		private YXR removedEdges;
		private OEA owner;

		public NLL(OEA owner)
		{
			removedEdges = new YXR();
			this.owner = owner;
		}
		
		public virtual void  R()
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = owner.O();
			PXR edgeCursor = graph.GA();
			
			while (edgeCursor.Q)
			{
				if (edgeCursor.UR.XR)
				{
					removedEdges.RR(edgeCursor.UR);
					graph.BR(edgeCursor.UR);
				}
				edgeCursor.P();
			}
		}
		
		public virtual void  L()
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = owner.O();
			PXR edgeCursor = removedEdges.ZA();
			
			while (edgeCursor.Q)
			{
				OXR edge = edgeCursor.UR;
				// When the edge's Q still has edges, one of them becomes the partner: the last one
				// whose owner record has LR equal to 1, or else the first one. The partner is
				// chosen before ER re-adds the edge.
				if (edge.Q.VR != 0)
				{
					OXR partner = null;
					for (PXR cursor = edge.Q.QR(); cursor.Q; cursor.P())
					{
						if (partner == null)
						{
							partner = cursor.UR;
						}
						if (owner.P(cursor.UR).R().LR == 1)
						{
							partner = cursor.UR;
						}
					}
					graph.ER(edge);
					owner.L(partner, edge);
					owner.Q();
				}
				else
				{
					graph.ER(edge);
					owner.G(edge);
					owner.D();
					owner.U(owner.F().JR());
				}
				edgeCursor.P();
			}
		}
	}
}
