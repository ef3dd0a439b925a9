/*
 * Listens to graph events and turns each one into a command queued on the layouter through
 * layouter.a, so a change reaches the copy graph only when that command's AQ runs. It handles node
 * additions, node removals, edge removals and two kinds of edge addition; other event kinds are
 * ignored. Removals first look up the copy of the item and then give each neighbour of the removed
 * item a new heat value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Xml.Serialization;
using y;

namespace k
{
	internal sealed class cPM : lE
	{
		private cTP layouter;

		private rl graph;

		/// <summary>
		/// Both arguments are required, and either null throws.
		/// </summary>
		public cPM(cTP layouter, rl graph)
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

		public void CC(lO evt)
		{
			if (evt.A == lU.t)
			{
				ScheduleNodeAddition((Mi)evt.M);
			}
			else
			{
				if (evt.A == lU.U)
				{
					ScheduleNodeRemoval((Mi)evt.M);
					return;
				}
				if (evt.A == lU.O)
				{
					ScheduleEdgeRemoval((MU)evt.M);
				}
				else if (evt.A == lU.N || evt.A == lU.P)
				{
					ScheduleEdgeAddition((MU)evt.M);
				}
			}
		}

		protected void ScheduleEdgeRemoval(MU edge)
		{
			layouter.a(new RemoveEdgeCommand(this, edge));
		}

		protected void RemoveEdge(MU copy, MU edge)
		{
			graph.vn(copy);
			// Both end nodes of the original edge are woken.
			WakeUpNeighbors(edge.b);
			WakeUpNeighbors(edge.c);
		}

		protected void ScheduleNodeRemoval(Mi node)
		{
			layouter.a(new RemoveNodeCommand(this, node));
		}

		protected void RemoveNode(Mi copy, Mi node)
		{
			graph.nZ(copy);
			WakeUpNeighbors(node);
		}

		protected void ScheduleEdgeAddition(MU edge)
		{
			layouter.a(new AddEdgeCommand(this, edge));
		}

		protected void ScheduleNodeAddition(Mi node)
		{
			layouter.a(new AddNodeCommand(this, node));
		}

		protected void WakeUpNeighbors(Mi node)
		{
			// Each neighbour of the original node gets the smaller of 1.0 and its current heat
			// plus 0.5, so 0.2 becomes 0.7 and 0.8 becomes 1.0. A neighbour with no layouter info
			// counts as heat 0.
			Mr neighbors = node.oX();
			while (neighbors.o)
			{
				Mi neighbor = neighbors.A;
				cNl info = layouter.a(neighbor);
				double heat = 0.0;
				if (info != null)
				{
					heat = info.h6();
				}
				double value = cjA.V(1.0, heat + 0.5, 676, 650);
				layouter.h().CC(neighbor, value);
				neighbors.s();
			}
		}

		private sealed class RemoveEdgeCommand : cMA
		{
			private readonly MU edge;

			private readonly cPM owner;

			public RemoveEdgeCommand(cPM owner, MU edge)
			{
				this.owner = owner;
				this.edge = edge;
			}

			public void AQ()
			{
				// The copy may already be gone, or out of the graph, by the time the command runs;
				// in that case nothing happens.
				MU copy = owner.graph.sp(edge);
				if (copy == null || !owner.graph.nK(copy))
				{
					return;
				}
				owner.RemoveEdge(copy, edge);
			}
		}

		private sealed class RemoveNodeCommand : cMA
		{
			private readonly Mi node;

			private readonly cPM owner;

			public RemoveNodeCommand(cPM owner, Mi node)
			{
				this.owner = owner;
				this.node = node;
			}

			public void AQ()
			{
				// Only a missing copy stops the removal here; unlike edge removal, there is no nK
				// check.
				Mi copy = owner.graph.so(node);
				if (copy == null)
				{
					return;
				}
				owner.RemoveNode(copy, node);
			}
		}

		private sealed class AddEdgeCommand : cMA
		{
			private readonly MU edge;

			private readonly cPM owner;

			public AddEdgeCommand(cPM owner, MU edge)
			{
				this.owner = owner;
				this.edge = edge;
			}

			public void AQ()
			{
				owner.graph.i(edge);
			}
		}

		private sealed class AddNodeCommand : cMA
		{
			private readonly Mi node;

			private readonly cPM owner;

			public AddNodeCommand(cPM owner, Mi node)
			{
				this.owner = owner;
				this.node = node;
			}

			public void AQ()
			{
				owner.graph.D(node);
			}
		}
	}
}
