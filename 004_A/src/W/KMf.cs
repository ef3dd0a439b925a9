/*
 * Builds, for every node of a drawing's graph, a KY list of Kwd entries and stores it in the map
 * passed to a(si). Labeled edges are first passed to drawing.WU unless drawing.A holds for them.
 * For each node a start edge is chosen, Collect reduces the cyclic order around the node to the
 * edges where the label changes, and each consecutive pair of those edges becomes one entry. Both
 * setters must be called before a(si).
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
	internal sealed class KMf
	{
		private Graph graph;
		private Kwp drawing;

		private KXu sides;

		public KMf()
		{
		}

		#region Getter/Setter

		[System.Runtime.CompilerServices.SpecialName]
		public void a(Kwp b)
		{
			drawing = b;
			graph = b.p();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(KXu b)
		{
			sides = b;
		}

		#endregion

		public void a(si b)
		{
			Kz[] edges = graph.g();
			for (int index = 0; index < edges.Length; index++) {
				Kz edge = edges[index];
				if (drawing.A(edge)) {
					continue;
				}

				if (ReferenceEquals(drawing.iT(edge), null)) {
					continue;
				}

				drawing.WU(edge);
			}

			sc nodes = graph.S();

			for (; nodes.W; nodes.V()) {
				sH node = nodes.I;
				// Start edge: sides.L, else sides.a, else for an ii node the first outgoing edge
				// with an iT label; a node with none of these gets an empty list.
				Kz first = sides.L(node);
				Kz second = sides.a(node);

				Kz start = null;
				if (!ReferenceEquals(first, null)) {
					start = first;
				} else if (!ReferenceEquals(second, null)) {
					start = second;
				} else if (drawing.ii(node)) {
					sK outEdges = node.JJ();
					while ((outEdges.W)) {
						Kz outEdge = outEdges.D;
						if (!ReferenceEquals(drawing.iT(outEdge), null)) {
							if (ReferenceEquals(start, null)) {
								start = outEdges.D;
							}
						}
						outEdges.V();
					}
				}

				KY angles = new KY();

				if (!ReferenceEquals(start, null)) {
					sK around = node.JJ();
					MoveTo(around, start);
					se run = Collect(around);
					sK runCursor = run.d();
					Kz current = runCursor.D;
					runCursor.V();
					MoveTo(around, start);

					while ((runCursor.W)) {
						Kz previous = current;
						current = runCursor.D;
						// Each entry holds previous, every edge passed while stepping HE from it,
						// and current, then the step count and a weight: 5000 if the node is not
						// ii, 0 if steps is nonzero, 500 if it is zero.
						Kwd entry = new Kwd();
						entry.a(around.D);
						do {
							around.HE();
							entry.a(around.D);
						} while (!ReferenceEquals(around.D, current));

						int steps = CountSteps(previous, current, start);
						entry.a(steps);

						if (!drawing.ii(node)) {
							entry.a(5000);
						} else if (steps != 0) {
							entry.a(0);
						} else {
							entry.a(500);
						}
						angles.Add(entry);
						runCursor.V();
					}
				}
				b.V(node, angles);
			}
		}

		/// <summary>
		/// Walks once round the cyclic cursor from its current edge, skipping unlabeled edges. At
		/// each label change it records the last edge of the run that ends, if that is not the
		/// run's first edge, and then the edge that opens the new run. The list begins and ends
		/// with the first edge, so its consecutive pairs cover the whole cycle.
		/// </summary>
		private se Collect(sK cursor)
		{
			se result = new se();
			Kz first = cursor.D;
			result.Add(first);
			cursor.HE();
			Kz runStart = first, runEnd = first;
			for (; !ReferenceEquals(cursor.D, first); cursor.HE()) {
				Kz edge = cursor.D;
				String label = drawing.iT(edge);
				if (ReferenceEquals(label, null)) {
					continue;
				}

				if (!se.k<string, string>(drawing.iT(runEnd), label, 894, 782)) {
					if (!ReferenceEquals(runStart, runEnd)) {
						result.Add(runStart);
					}
					result.Add(edge);
					runEnd = edge;
				}
				runStart = edge;
			}
			if (!ReferenceEquals(runStart, runEnd)) {
				result.Add(runStart);
			}
			result.Add(first);
			return result;
		}

		/// <summary>
		/// Leaves the cursor where it is if it is already on edge; throws after one full turn
		/// without finding it.
		/// </summary>
		private void MoveTo(sK cursor, Kz edge)
		{
			Kz first = cursor.D;
			while ((!ReferenceEquals(cursor.D, edge))) {
				cursor.HE();
				if (ReferenceEquals(cursor.D, first)) {
					throw new ArgumentException("edge is not in EdgeCursor");
				}
			}
		}

		/// <summary>
		/// Counts h() rotations of to's direction until it equals from's, minus one: equal
		/// directions give -1, one rotation gives 0. A -1 result for the start edge becomes 3.
		/// </summary>
		private int CountSteps(Kz from, Kz to, Kz start)
		{
			KwM fromDirection = drawing.S(from);
			KwM toDirection = drawing.S(to);
			int steps = -1;
			while ((!ReferenceEquals(fromDirection, toDirection))) {
				toDirection = toDirection.h();
				steps++;
			}

			if (steps == -1 && ReferenceEquals(to, start)) {
				steps = 3;
			}
			return steps;
		}
	}
}
