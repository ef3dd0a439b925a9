/*
 * Mirrors the context as a separate Graph, cez, with one node per nif from cex.W(). Each edge of a
 * nif becomes one directed edge to the node of the nif on the opposite side. Four maps link nodes
 * to nifs and auxiliary edges to original edges in both directions, and subclasses extend them
 * through the Oe overloads. Oi frees the maps and clears cez.
 */
namespace l
{
	using zaldaNia.jalsaTro.Algorithms;
	
	internal class nOl
	{
		protected niC cex;
		protected Graph cey;
		protected Graph cez;
		protected niH cfa;
		/// <summary>
		/// Keyed by cez edges and yields the cey edge each one stands for; auxiliaryEdges holds the
		/// reverse mapping.
		/// </summary>
		private Ds originalEdges;
		private Ds auxiliaryEdges;
		private pD groupNodes;
		private DC nodeGroups;

		public nOl(niC context)
		{
			cex = context;
			cey = cex.d();
			cfa = cex.e();
			cez = new Graph();
			originalEdges = cez.EM();
			auxiliaryEdges = pQ.A();
			groupNodes = new ps();
			nodeGroups = cez.EX();
		}

		public virtual void Oi()
		{
			cez.nr(originalEdges);
			cey.nr(auxiliaryEdges);
			groupNodes.nw();
			cez.nk(nodeGroups);
			cez.k();
		}

		public virtual Dp I(Dp auxiliaryEdge)
		{
			return (Dp)originalEdges.l(auxiliaryEdge);
		}

		public virtual Dp o(Dp originalEdge)
		{
			return (Dp)auxiliaryEdges.l(originalEdge);
		}

		public virtual DH an(nif group)
		{
			return (DH)groupNodes.nX(group);
		}

		public virtual nif an(DH node)
		{
			return (nif)nodeGroups.l(node);
		}

		protected virtual void Oe(Dp originalEdge, Dp auxiliaryEdge)
		{
			originalEdges.U(auxiliaryEdge, originalEdge);
			auxiliaryEdges.U(originalEdge, auxiliaryEdge);
		}

		protected virtual void Oe(nif group, DH node)
		{
			groupNodes.B(group, node);
			nodeGroups.U(node, group);
		}

		public virtual void I()
		{
			cez.k();
			groupNodes.nw();
			cex.J();
			nsz groups = cex.W();
			while (groups.r)
			{
				nif group = groups.hd();
				DH node = cez.F();
				Oe(group, node);
				groups.e();
			}
			// Every node already exists after the first loop, so an(...) finds the target of every
			// edge here.
			for (nsz cells = cex.W(); cells.r; cells.e())
			{
				nif cell = cells.hd();
				DH source = an(cell);
				for (Di edges = cell.r(); edges.r; edges.e())
				{
					Dp edge = edges.T;
					Dp opposite = cex.J(edge);
					DH target = an(cex.P(opposite));
					Dp auxiliaryEdge = cez.U(source, target);
					Oe(edge, auxiliaryEdge);
				}
			}
		}
	}
}
