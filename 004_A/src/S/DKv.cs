/*
 * Turns graph events into Den commands passed to layouter.a, so the change to the wC graph happens
 * in each command's eT rather than inside wu. Node events of kind 0 or ML.k, edge events of ML.H
 * or ML.B, node events of ML.P and edge events of ML.M each choose one command. The ML.P and ML.M
 * commands first map the element through the wC graph and stop when there is no mapping. Otherwise
 * they change the wC graph and refresh a value for the affected nodes through layouter.h().ef.
 */
using System;



namespace S
{
	internal sealed class DKv:Me
	{
		private DeI layouter;
		private wC graph;
		/// <summary>
		/// Both arguments are required, and a null one throws ArgumentNullException.
		/// </summary>
		public DKv(DeI layouter, wC graph)
		{
			if (layouter == null)
			{
				throw new ArgumentNullException("layouter must not be null");
			}
			if (graph == null)
			{
				throw new ArgumentNullException("graph must not be null");
			}
			this.layouter = layouter;
			this.graph = graph;
		}
		public void wu(sz graphEvent)
		{
			if ((sbyte) graphEvent.b == 0 || graphEvent.b == ML.k)
			{
				this.M((eP) graphEvent.Q);
			}
			if (graphEvent.b == ML.H || graphEvent.b == ML.B)
			{
				this.Ce((Dz) graphEvent.Q);
			}
			if (graphEvent.b == ML.P)
			{
				this.Ce((eP) graphEvent.Q);
			}
			if (graphEvent.b == ML.M)
			{
				this.Cw((Dz) graphEvent.Q);
			}
		}
		protected void Cw(Dz edge)
		{
			layouter.a(new DenAnonymousInnerClassHelper(this, edge));
		}
		protected void el(Dz mappedEdge, Dz edge)
		{
			graph.H(mappedEdge);
			// Both ends of the original edge are refreshed after the mapped edge has been passed
			// to graph.H.
			this.Cw(edge.c);
			this.Cw(edge.J);
		}
		protected void Ce(eP node)
		{
			layouter.a(new Den_anonymous(this, node));
		}

		private class DenAnonymousInnerClassHelper : Den
		{
			public DenAnonymousInnerClassHelper(DKv outerInstance, Dz edge)
			{
				this.outerInstance = outerInstance;
				this.edge = edge;
			}

			private readonly DKv outerInstance;

			private readonly Dz edge;
			public void eT()
			{
				Dz mappedEdge = outerInstance.graph.E(edge);
				if (mappedEdge == null)
				{
					return;
				}
				// A mapped edge that fails graph.OR is ignored, so el runs only for mapped edges
				// that OR accepts.
				if (!outerInstance.graph.OR(mappedEdge))
				{
					return;
				}
				outerInstance.el(mappedEdge, edge);
			}
		}

		protected void el(eP mappedNode, eP node)
		{
			graph.X(mappedNode);
			this.Cw(node);
		}
		protected void Ce(Dz edge)
		{
			layouter.a(new Den_anonymous_0(this, edge));
		}
		protected void M(eP node)
		{
			layouter.a(new Den_anonymous_1(this, node));
		}
		protected void Cw(eP node)
		{
			// Each node from node.DL gets a value 0.5 above its info's h6, or 0.5 when it has no
			// info. DXH.S then combines that value with 1.0 before it is stored through ef.
			eR cursor = node.DL();
			for (;cursor.L;cursor.h())
			{
				eP current = cursor.A;
				double value = 0.0;
				DDj info = layouter.a(current);
				if (info != null)
				{
					value = info.h6();
				}
				double limited = DXH.S(1.0D, value + 0.5, 'ʷ', 690);
				layouter.h().ef(current, limited);
			}
		}

		private class Den_anonymous : Den
		{
			public Den_anonymous(DKv outerInstance, eP node)
			{
				this.outerInstance = outerInstance;
				this.node = node;
			}

			private readonly DKv outerInstance;

			private readonly eP node;
			public void eT()
			{
				eP mappedNode = outerInstance.graph.J(node);
				if (mappedNode == null)
				{
					return;
				}
				outerInstance.el(mappedNode, node);
			}
		}

		private class Den_anonymous_0 : Den
		{
			public Den_anonymous_0(DKv outerInstance, Dz edge)
			{
				this.outerInstance = outerInstance;
				this.edge = edge;
			}

			private readonly DKv outerInstance;

			private readonly Dz edge;
			public void eT()
			{
				outerInstance.graph.o(edge);
			}
		}

		private class Den_anonymous_1 : Den
		{
			public Den_anonymous_1(DKv outerInstance, eP node)
			{
				this.outerInstance = outerInstance;
				this.node = node;
			}

			private readonly DKv outerInstance;

			private readonly eP node;
			public void eT()
			{
				outerInstance.graph.K(node);
			}
		}

	}

}
