/*
 * Reacts to graph change events by queuing one task per node or edge addition or removal on the
 * GcM graph. When a task runs, it applies that change to the Oc layouter. Removals also refresh a
 * value for each node that ww() yields from the affected nodes.
 */
using System;

namespace p {
	/// <summary>Helper class for tracking node and edge deletions</summary>
	sealed internal class GfX : Pb {
		private GcM graph;
		private Oc layouter;

		/// <summary>
		/// Both arguments are required; a null one throws ArgumentNullException before any field is
		/// set.
		/// </summary>
		public GfX(GcM graph, Oc layouter) {
			if (graph == null)
				throw new System.ArgumentNullException("graph must not be null");

			if (layouter == null)
				throw new System.ArgumentNullException("layouter must not be null");

			this.graph = graph;
			this.layouter = layouter;
		}

		/// <summary>Invoked when the graph has changed.</summary>
		public void ig(Pd e) {
			// Pe.N and Pe.l both lead to an edge addition; any other kind is ignored.
			if (e.A == Pe.o)
				ScheduleNodeAddition((Wc)e.s);
			else if (e.A == Pe.G)
				ScheduleNodeRemoval((Wc)e.s);
			else if (e.A == Pe.R)
				ScheduleEdgeRemoval((GZ)e.s);
			else if (e.A == Pe.N)
				ScheduleEdgeAddition((GZ)e.s);
			else if (e.A == Pe.l)
				ScheduleEdgeAddition((GZ)e.s);
		}


		protected void ScheduleEdgeRemoval(GZ edge)
		{
			graph.a(new EdgeRemovalTask(this, edge));
		}

		protected void RemoveEdge(GZ copy, GZ original) {
			((zaldaNia.jalsaTro.Algorithms.Graph)layouter).j(copy);
			UpdateNeighbors(original.X);
			UpdateNeighbors(original.s);
		}


		protected void ScheduleNodeRemoval(Wc node)
		{
			graph.a(new NodeRemovalTask(this, node));
		}

		protected void RemoveNode(Wc copy, Wc original) {
			((zaldaNia.jalsaTro.Algorithms.Graph)layouter).c(copy);
			UpdateNeighbors(original);
		}


		protected void ScheduleEdgeAddition(GZ e) {
			graph.a(new EdgeAdditionTask(this, e));
		}

		protected void ScheduleNodeAddition(Wc e) {
			graph.a(new NodeAdditionTask(this, e));
		}

		/// <summary>
		/// For each node from e.ww(), w is h6() of its GQG entry, or 0 when there is none, and qr
		/// receives GsV.l of 1 and w + 0.5; an h6() of 2 passes 2.5.
		/// </summary>
		protected void UpdateNeighbors(Wc e) {
		Wu j = e.ww();
		while (j.e)
		{
			Wc k = j.h;
			double w = 0;
			GQG a = graph.a((object)k);

			if (a != null)
				w = a.h6();
			graph.h().qr(k, GsV.l(1, w + 0.5, 152, 247));

			j.V();
		}
		}


		sealed class EdgeRemovalTask : GcW {
			private GZ edge;
			private GfX owner;

			public EdgeRemovalTask(GfX a, GZ b)  {
				this.owner = a;
				this.edge = b;
			}

			public void qe() {
				// Nothing happens unless a copy is found and la accepts it, so removing an edge
				// that has no copy is dropped.
				GZ copy = owner.layouter.A(edge);
				if (copy != null) {
					if (owner.layouter.la(copy))
						owner.RemoveEdge(copy, edge);
				}
			}
		}

		sealed class NodeRemovalTask : GcW {
			private Wc node;
			private GfX owner;

			public NodeRemovalTask(GfX a, Wc b)	{
				this.owner = a;
				this.node = b;
			}

			public void qe() {
				Wc copy = owner.layouter.t((object)node);
				if (copy == null)
					return;
				owner.RemoveNode(copy, node);
			}
		}


		sealed class EdgeAdditionTask : GcW {
			private GZ edge;
			private GfX owner;

			public EdgeAdditionTask(GfX a, GZ b)
			{
				this.owner = a;
				this.edge = b;
			}

			public void qe() {
				owner.layouter.L(edge);
			}
		}


		sealed class NodeAdditionTask : GcW {
			private Wc node;
			private GfX owner;


			public NodeAdditionTask(GfX a, Wc b)
			{
				this.owner = a;
				this.node = b;
			}


			public void qe() {
				owner.layouter.R(node);
			}
		}
	}
}
