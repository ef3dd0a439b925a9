/*
 * For each node of the model's graph, splits the node's cyclic edge order into runs of labelled
 * edges and stores one entry per run in the result. Both setters must run before a(eX), and the
 * DRL setter also supplies the graph.
 */
using System;
using System.Runtime.CompilerServices;

using zaldaNia.jalsaTro.Algorithms;

namespace S
{
	internal sealed class DXP
	{
		protected Graph graph;
		protected DRL model;
		protected DnC edgeOrder;

		public DXP()
		{
		}

		[SpecialName]
		public void a(DRL value) 
		{
			model = value;
			graph = value.p();
		}

		[SpecialName]
		public void a(DnC value)
		{
			edgeOrder = value;
		}

		public void a(eX result)
		{
			Dz[] edges = graph.pQ();

			for (int index = 0; index < edges.Length; index++)
			{
				Dz edge = edges[index];
				// Labelled edges for which model.P is false go to model.cc before any node is
				// processed.
				if (!model.P(edge) && model.CG(edge) != null)
				{
					model.cc(edge);
				}
			}
			eR nodeCursor = graph.pL();
			while (nodeCursor.L)
			{
				eP node = nodeCursor.A;
				Dz first = edgeOrder.J(node);
				Dz second = edgeOrder.a(node);
				// The start edge is edgeOrder.J, then edgeOrder.a, then, only if model.CC holds,
				// the first labelled edge around the node; later matches are ignored.
				Dz start = null;
				if (first != null)
				{
					start = first;
				}
				else if (second != null)
				{
					start = second;
				}
				else if (model.CC(node))
				{
					eD cursor = node.I();
					while (cursor.L)
					{
						Dz candidate = cursor.h;
						if (model.CG(candidate) != null && start == null)
						{
							start = cursor.h;
						}
						((Df)cursor).h();
					}
				}
				DX entries = new DX();
				if (start != null)
				{
					eD around = node.I();
					MoveCursorTo(around, start);
					eM groups = CollectGroups(around);
					eD groupCursor = groups.c();
					Dz current = groupCursor.h;
					((Df)groupCursor).h();
					MoveCursorTo(around, start);
					while (groupCursor.L)
					{
						Dz previous = current;
						current = groupCursor.h;
						DRv entry = new DRv();
						entry.a(around.h);
						// The entry covers the edges from the previous boundary through current,
						// so neighbouring entries share a boundary edge.
						do
						{
							around.Ob();
							entry.a(around.h);
						}
						while (around.h != current);
						int steps = CountSteps(previous, current, start);
						entry.a(steps);
						// The priority is 5000 if model.CC is false for the node; otherwise it is
						// 0 for any nonzero step count, including -1, and 500 for exactly 0.
						if (!model.CC(node))
						{
							entry.a(new int?(5000));
						}
						else if (steps != 0)
						{
							entry.a(new int?(0));
						}
						else
						{
							entry.a(new int?(500));
						}
						entries.Add(entry);
						((Df)groupCursor).h();
					}
				}
				result.h(node, entries);
				nodeCursor.h();
			}
		}

		/// <summary>
		/// Walks once around from the cursor's edge and lists boundaries: start, then for each
		/// label change the old run's last edge (if not its first) and the new run's first edge,
		/// then the final run's end and start again. Unlabelled edges never open or close a run.
		/// </summary>
		private eM CollectGroups(eD cursor)
		{
			eM groups = new eM();
			Dz start = cursor.h;
			groups.Add(start);
			cursor.Ob();
			Dz last = start;
			Dz groupStart = start;
			while (cursor.h != start)
			{
				Dz edge = cursor.h;
				string label = model.CG(edge);
				if (label != null)
				{
					if (!DC.NM.J<string, string>(model.CG(groupStart), label, 473, 'Ǭ'))
					{
						if (last != groupStart)
						{
							groups.Add(last);
						}
						groups.Add(edge);
						groupStart = edge;
					}
					last = edge;
				}
				cursor.Ob();
			}
			if (last != groupStart)
			{
				groups.Add(last);
			}
			groups.Add(start);
			return groups;
		}

		/// <summary>
		/// Throws ArgumentException if a full turn comes back to the first edge without meeting
		/// target.
		/// </summary>
		private void MoveCursorTo(eD cursor, Dz target)
		{
			Dz first = cursor.h;
			while (cursor.h != target)
			{
				cursor.Ob();
				if (cursor.h == first)
				{
					throw new ArgumentException("edge is not in EdgeCursor");
				}
			}
		}

		/// <summary>
		/// The result is the number of h() steps from toSide to fromSide minus one, so equal sides
		/// give -1 and two steps give 1; -1 becomes 3 when to is start.
		/// </summary>
		private int CountSteps(Dz from, Dz to, Dz start)
		{
			DRs fromSide = model.X(from);
			DRs toSide = model.X(to);
			int steps = -1;
			while (fromSide != toSide)
			{
				toSide = toSide.h();
				steps++;
			}
			if (steps == -1 && to == start)
			{
				steps = 3;
			}
			return steps;
		}

		internal static string G<T0>(T0 exception, int keyA, int keyB) where T0 : Exception
		{
			return exception.Message;
		}
	}
}
