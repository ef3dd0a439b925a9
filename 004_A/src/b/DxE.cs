/*
 * Orders edges by a score built from the marked set and from the constraints at both ends of each
 * edge; DC.X compares the two scores.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace B{
#pragma warning disable
	internal sealed class DxE : IComparer
	{
		private wa graph;
		private Ut marked;
		
		public DxE(wa graph, Ut marked)
		{
			this.graph = graph;
			this.marked = marked;
		}
		
		public int Compare(Object x, Object y)
		{
			return DC.X(Score((Dz) x), Score((Dz) y));
		}

		private int Score(Dz edge)
		{
			int score = 0;
			// An edge whose M end is marked gets -128 and skips the H check, so the -64 for a
			// marked H applies only when M is unmarked.
			if (marked.MM(edge.M))
			{
				score += -128;
			}
			else if (marked.MM(edge.H))
			{
				score += -64;
			}
			// Ui.w is asked once with true and once with false, and both constraint scores are
			// added to the marking score.
			score += ScoreConstraints(Ui.w((zaldaNia.jalsaTro.Algorithms.Graph) graph, edge, true));
			score += ScoreConstraints(Ui.w((zaldaNia.jalsaTro.Algorithms.Graph) graph, edge, false));
			return score;
		}

		private int ScoreConstraints(wi constraints)
		{
			int score = 0;
			if (constraints != null && !constraints.A) {
				wq iterator = constraints.B();
				while (iterator.M) {
					UP constraint = (UP) iterator.m();
					int value;
					// Each constraint starts at -16 when f is set and at -4 otherwise, then gains
					// 1 for each of the four UO flags it holds; for example, f set with two flags
					// gives -14.
					if (constraint.f) {
						value = -16;
					} else {
						value = -4;
					}
					if (constraint.U(UO.M)) {
						value += 1;
					}
					if (constraint.U(UO.o)) {
						value += 1;
					}
					if (constraint.U(UO.w)) {
						value += 1;
					}
					if (constraint.U(UO.L)) {
						value += 1;
					}
					score = DK.dT.k(value, score, 193, 195);
				}
			}
			return score;
		}
	}
}
