/*
 * Picks nodes one at a time from a graph, and a candidate can be chosen only while no incoming
 * edge rated 1 by W.U is still counted against it. jW builds those counts per node, jE filters
 * candidates by them, and Hk lowers them as each chosen node's neighbors are released. fu must run
 * before jW so the count array exists, and b must set W before jW or Hk use it.
 */
using System;
using System.Collections.Generic;
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
	internal class KMH : KfH
	{
		protected Kg W;
		protected int[] i;

		[System.Runtime.CompilerServices.SpecialName]
		public override void fu(Graph graph)
		{
			base.fu(graph);
			// Sized by graph.J; entries are indexed by each node's X value.
			i = new int[graph.J];
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void b(Kg embedding)
		{
			this.W = embedding;
		}

		protected override void jW()
		{
			base.jW();
			for (int index = 0; index < A.l; index++)
				i[index] = 0;

			sK edges;
			for (edges = A.A(); edges.W; edges.V())
			{
				Kz edge = edges.D;
				if (this.W.U(edge) != 1)
					continue;

				i[edge.j.X]++;
			}
		}

		/// <summary>
		/// Keeps only candidates whose count in i is zero and, among those, every one that ties for
		/// the smallest V value; if all candidates are blocked, selection ends empty.
		/// </summary>
		protected override void jE(sl candidates, sl selection)
		{
			selection.Clear();
			int lowest = int.MaxValue;
			for (int index = 0; index < candidates.W; index++)
			{
				sH node = (sH)candidates.s(index);
				int degree = V[node.X];

				if (i[node.X] > 0)
					continue;

				if (degree < lowest)
				{
					lowest = degree;
					selection.Clear();
				}

				if (degree == lowest)
					selection.Add(node);
			}
		}

		public override void Hk(sl nodes, sl tips, sl newTips, ss selectedNodes)
		{
			sH selected;
			if (t)
				selected = a(tips);
			else
				selected = (sH)tips.s(0);

			int position = nodes.IndexOf(selected);
			if (position >= 0)
				nodes.Remove(position);

			selectedNodes.Add(selected);
			newTips.Clear();
			L[selected.X] = true;

			for (sK edges = selected.K(); edges.W; edges.V())
			{
				Kz edge = edges.D;
				sH neighbor = edge.g(selected);
				int id = neighbor.X;

				// Neighbors already marked in L are skipped, so neither their V value nor their
				// count in i is lowered again.
				if (L[id])
					continue;

				// Keeps i in step with V: a removed edge of value 1 into the neighbor releases one
				// blocking count on it, just as it lowers the neighbor's degree.
				if (this.W.U(edge) == 1 && edge.j.X == id)
					i[id]--;

				V[id]--;
				newTips.Add(neighbor);
			}
		}
	}
}
