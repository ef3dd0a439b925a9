/*
 * Splits the edges around each node of the context's graph into groups bounded by changes of edge
 * label, and stores each node's groups in the result map. a(DwS) and a(DLq) must be called before
 * a(wV). It calls sA on each labelled edge that P rejects, then for each node picks a start edge,
 * collects the label borders in cyclic order, and emits one group per pair of consecutive borders.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace B
{
	
	internal sealed class Djj
	{
		protected Graph graph;
		
		protected DLq edgeProvider;
		
		protected DwS context;
		
		
		public Djj()
		{
		}
		
		public void a(DwS value)
		{
			this.context = value;
			this.graph = value.p();
		}
		
		
		public void a(DLq value)
		{
			this.edgeProvider = value;
		}
		
		
		public void a(wV result)
		{
			Dz[] edges = this.graph.Ol();
			for (int index = 0; index < edges.Length; index++)
			{
				Dz edge = edges[index];
				if (!this.context.P(edge) && this.context.xJ(edge) != null)
				{
					this.context.sA(edge);
				}
			}
			for (wU nodeCursor = this.graph.OT(); nodeCursor.C; nodeCursor.T())
			{
				wG node = nodeCursor.f;
				Dz firstCandidate = this.edgeProvider.l(node);
				Dz secondCandidate = this.edgeProvider.a(node);
				// The start edge comes from the provider's l, then its a, and only when xG holds,
				// from the first labelled edge around the node; a node with no start edge gets an
				// empty group list.
				Dz start = null;
				if (firstCandidate != null)
				{
					start = firstCandidate;
				}
				else if (secondCandidate != null)
				{
					start = secondCandidate;
				}
				else if (this.context.xG(node))
				{
					for (wD cursor = node.rY(); cursor.C; cursor.T())
					{
						if (this.context.xJ(cursor.b) != null && start == null)
						{
							start = cursor.b;
						}
					}
				}
				Dx groups = new Dx();
				if (start != null)
				{
					wD edgeCursor = node.rY();
					this.MoveTo(edgeCursor, start);
					wL borders = this.CollectBorders(edgeCursor);
					wD borderCursor = borders.h();
					Dz current = borderCursor.b;
					borderCursor.T();
					this.MoveTo(edgeCursor, start);
					while (borderCursor.C)
					{
						Dz previous = current;
						current = borderCursor.b;
						DUy group = new DUy();
						group.a(edgeCursor.b);
						// Consecutive groups share their border edge. With borders [s, s], one
						// group spans the whole rotation and holds s at both ends.
						do
						{
							edgeCursor.Bo();
							group.a(edgeCursor.b);
						}
						while (edgeCursor.b != current);
						int steps = this.CountSteps(previous, current, start);
						group.a(steps);
						// Priority is 5000 when xG fails, else 0 for any nonzero step count
						// including -1, and 500 only for zero steps.
						if (!this.context.xG(node))
						{
							group.a(new int?(5000));
						}
						else if (steps != 0)
						{
							group.a(new int?(0));
						}
						else
						{
							group.a(new int?(500));
						}
						groups.Add(group);
						borderCursor.T();
					}
				}
				result.m(node, groups);
			}
		}
		
		private wL CollectBorders(wD cursor)
		{
			wL borders = new wL();
			Dz first = cursor.b;
			borders.Add(first);
			// The result is the start edge, then the edges where a label run begins or ends, and
			// the start edge again. A run's last edge is added only if the run has more than one
			// edge, and unlabelled edges are skipped. The cursor ends back on the first edge.
			cursor.Bo();
			Dz runEnd = first;
			Dz runStart = first;
			while (cursor.b != first)
			{
				Dz edge = cursor.b;
				string label = this.context.xJ(edge);
				if (label != null)
				{
					if (!DLy.r<string, string>(this.context.xJ(runStart), label, 600, 533))
					{
						if (runEnd != runStart)
						{
							borders.Add(runEnd);
						}
						borders.Add(edge);
						runStart = edge;
					}
					runEnd = edge;
				}
				cursor.Bo();
			}
			if (runEnd != runStart)
			{
				borders.Add(runEnd);
			}
			borders.Add(first);
			return borders;
		}
		
		private void MoveTo(wD cursor, Dz edge)
		{
			Dz start = cursor.b;
			// If a full turn returns to the starting edge, the edge is absent and
			// ArgumentException is thrown.
			while (cursor.b != edge)
			{
				cursor.Bo();
				if (cursor.b == start)
				{
					throw new ArgumentException("edge is not in EdgeCursor");
				}
			}
		}
		
		
		private int CountSteps(Dz from, Dz to, Dz start)
		{
			DUF target = this.context.sE(from);
			DUF position = this.context.sE(to);
			// Equal sE values give -1, which becomes 3 when to is the start edge. The value for
			// from must be reachable from the value for to by repeated h().
			int count = -1;
			while (target != position)
			{
				position = position.h();
				count++;
			}
			if (count == -1 && to == start)
			{
				count = 3;
			}
			return count;
		}
		
	}
	
}
