/*
 * Turns graph change operations into tasks handed to the model. eU reads each operation's kind and
 * passes the model a node or edge update or check that points back to this object. Update tasks
 * pass the element to graph, via i for nodes and s for edges. Check tasks look up the element's
 * counterpart in graph and, when one exists, remove it through RemoveNode, which then sends a
 * value to the model for each neighbor of the original node.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{

	internal sealed class FAK:Op
	{
		private Fcs model;
		private Kl graph;

		public FAK(Fcs aModel, Kl aGraph)
		{
			if (aModel == null)
			{
				throw new System.ArgumentNullException("layouter must not be null");
			}
			if (aGraph == null)
			{
				throw new System.ArgumentNullException("graph must not be null");
			}
			model = aModel;
			graph = aGraph;
		}

		public void eU(Ov operation)
		{
			// Kinds are tested in separate ifs, so a kind matching none of the listed values
			// produces no task, and the default kind counts as a node update.
			if (operation.c == default(Ox) || operation.c == Ox.V)
			{
				QueueNodeUpdate((uA) operation.L);
			}
			if (operation.c == Ox.W || operation.c == Ox.Q)
			{
				QueueEdgeUpdate((Fz) operation.L);
			}
			if (operation.c == Ox.S)
			{
				QueueNodeCheck((uA) operation.L);
			}
			if (operation.c == Ox.T)
			{
				QueueEdgeCheck((Fz) operation.L);
			}
		}

		protected void QueueEdgeCheck(Fz edge)
		{
			model.a(new FAK.EdgeCheck(this, edge));
		}

		protected void QueueNodeCheck(uA node)
		{
			model.a(new FAK.NodeCheck(this, node));
		}

		/// <summary>
		/// The copy is removed first, then the neighbors of the original rather than the copy
		/// receive their values.
		/// </summary>
		protected void RemoveNode(uA copy, uA original)
		{
			((Graph) graph).w(copy);
			UpdateNeighbors(original);
		}

		protected void QueueEdgeUpdate(Fz edge)
		{
			model.a(new FAK.EdgeUpdate(this, edge));
		}

		protected void QueueNodeUpdate(uA node)
		{
			model.a(new FAK.NodeUpdate(this, node));
		}

		protected void UpdateNeighbors(uA node)
		{
			uY neighbors = node.t();
			while (neighbors.l)
			{
				uA neighbor = neighbors.t;
				double weight = 0;
				FYJ layout = model.a((object) neighbor);
				// A neighbor with no layout from the model keeps weight 0, so its value is
				// computed from 1 and 0.5.
				if (layout != null)
				{
					weight = layout.h6();
				}
				model.h().MI(neighbor, Fec.O(1, weight + 0.5, '\u03DC', 964));
				neighbors.D();
			}
		}

		private sealed class EdgeCheck:Fct
		{
			private readonly Fz edge;
			private readonly FAK owner;

			public EdgeCheck(FAK anOwner, Fz anEdge)
			{
				owner = anOwner;
				edge = anEdge;
			}

			public void Mh()
			{
				Fz copy = owner.graph.yy(edge);
				if (copy == null)
				{
					return ;
				}
				// Unlike NodeCheck, an edge's copy is removed only when xA also reports true for
				// it.
				if (owner.graph.xA(copy))
				{
					owner.RemoveNode(copy, edge);
				}
			}
		}
		private sealed class NodeCheck:Fct
		{
			private readonly uA node;
			private readonly FAK owner;
			public NodeCheck(FAK anOwner, uA aNode)
			{
				this.owner = anOwner;
				node = aNode;
			}

			public void Mh()
			{
				uA copy = owner.graph.yv(node);
				if (copy == null)
				{
					return ;
				}
				owner.RemoveNode(copy, node);
			}
		}
		private sealed class EdgeUpdate:Fct
		{
			private readonly Fz edge;
			private readonly FAK owner;
			public EdgeUpdate(FAK anOwner, Fz anEdge)
			{
				owner = anOwner;
				edge = anEdge;
			}

			public void Mh()
			{
				owner.graph.s(edge);
			}
		}
		private sealed class NodeUpdate:Fct
		{
			private readonly uA node;
			private readonly FAK owner;
			public NodeUpdate(FAK anOwner, uA aNode)
			{
				this.owner = anOwner;
				node = aNode;
			}

			public void Mh()
			{
				owner.graph.i((object) node);
			}
		}
	}
}
