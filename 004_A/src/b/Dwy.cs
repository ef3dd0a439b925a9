/*
 * Reacts to graph events for a DDC layouter by queueing DDG tasks through layouter.a instead of
 * acting at once; each task's sB later works on the ON graph. vv maps five event kinds to four
 * task types. Two task types call graph.U or graph.X with the item. The other two look up a
 * counterpart with YY or Yl and, when one is found, pass it to Bm or S, then adjust values near
 * the original through layouter.h().vL.
 */
using System;

namespace B
{
	internal sealed class Dwy : bN
	{
		private sealed class PendingEdgeTask : DDG
		{
			private readonly Dz edge;

			private readonly Dwy owner;

			public PendingEdgeTask(Dwy owner, Dz edge)
			{
				this.owner = owner;
				this.edge = edge;
			}

			public void sB()
			{
				Dz dz = this.owner.graph.Yl(this.edge);
				if (dz == null)
				{
					return;
				}
				// A counterpart for which Bx returns false is dropped in the same way as a null
				// one.
				if (!this.owner.graph.Bx(dz))
				{
					return;
				}
				this.owner.ve(dz, this.edge);
			}
		}

		private sealed class PendingNodeTask : DDG
		{
			private readonly wG node;

			private readonly Dwy owner;

			public PendingNodeTask(Dwy owner, wG node)
			{
				this.owner = owner;
				this.node = node;
			}

			public void sB()
			{
				wG wG = this.owner.graph.YY(this.node);
				if (wG == null)
				{
					return;
				}
				this.owner.ve(wG, this.node);
			}
		}

		private sealed class EdgeTask : DDG
		{
			private readonly Dz edge;

			private readonly Dwy owner;

			public EdgeTask(Dwy owner, Dz edge)
			{
				this.owner = owner;
				this.edge = edge;
			}

			public void sB()
			{
				this.owner.graph.X(this.edge);
			}
		}

		private sealed class NodeTask : DDG
		{
			private readonly wG node;

			private readonly Dwy owner;

			public NodeTask(Dwy owner, wG node)
			{
				this.owner = owner;
				this.node = node;
			}

			public void sB()
			{
				this.owner.graph.U(this.node);
			}
		}

		private DDC layouter;

		private ON graph;

		public Dwy(DDC layouter, ON graph)
		{
			if (layouter == null)
			{
				// The message string goes to the parameter-name argument of ArgumentNullException.
				throw new ArgumentNullException("layouter must not be null");
			}
			if (graph == null)
			{
				throw new ArgumentNullException("graph must not be null");
			}
			this.layouter = layouter;
			this.graph = graph;
		}

		public void vv(bP graphEvent)
		{
			// bO.R and bO.p both queue an EdgeTask, and any other event kind is ignored.
			if (graphEvent.c == bO.c)
			{
				this.f((wG)graphEvent.R);
			}
			else if (graphEvent.c == bO.d)
			{
				this.uN((Dz)graphEvent.R);
			}
			else if (graphEvent.c == bO.N)
			{
				this.uk((wG)graphEvent.R);
			}
			else if (graphEvent.c == bO.R)
			{
				this.uk((Dz)graphEvent.R);
			}
			else if (graphEvent.c == bO.p)
			{
				this.uk((Dz)graphEvent.R);
			}
		}

		/// <summary>
		/// uN and uk are overloaded: uN(Dz) and both uk overloads queue work, while uN(wG) updates
		/// neighbours immediately, so the argument's type decides when things happen.
		/// </summary>
		protected void uN(Dz edge)
		{
			this.layouter.a(new Dwy.PendingEdgeTask(this, edge));
		}

		protected void ve(Dz copy, Dz original)
		{
			this.graph.S(copy);
			this.uN(original.M);
			this.uN(original.H);
		}

		protected void uk(wG node)
		{
			this.layouter.a(new Dwy.PendingNodeTask(this, node));
		}

		protected void ve(wG copy, wG original)
		{
			this.graph.Bm(copy);
			this.uN(original);
		}

		protected void uk(Dz edge)
		{
			this.layouter.a(new Dwy.EdgeTask(this, edge));
		}

		protected void f(wG node)
		{
			this.layouter.a(new Dwy.NodeTask(this, node));
		}

		protected void uN(wG node)
		{
			for (wU cursor = node.rl(); cursor.C; cursor.T())
			{
				wG neighbor = cursor.f;
				// Each neighbour gets h6 plus 0.5, or 0.5 when it has no DMV info, and this value
				// is passed with 1.0 to xb.A; for example, an h6 of 2.0 gives 2.5.
				double weight = 0.0;
				DMV info = this.layouter.a(neighbor);
				if (info != null)
				{
					weight = info.h6();
				}
				this.layouter.h().vL(neighbor, xb.A(1.0, weight + 0.5, 690, 726));
			}
		}
	}
}
