/*
 * Decomposes each group of the graph into rectangles and merges them while a merge applies. R()
 * stores the graph and lists and runs S(), which builds each group's rectangles and hands them to
 * the merge loop. Each merge swaps four rectangles for two and calls MWS.S on two lines of one
 * list.
 */
namespace A
{
	using System;


	/// <summary>
	/// Provides an algorithm that find and manages overlaps.
	/// Overlaps are characterized that way, that rectangles, in which different
	/// eight-cases happened, are marked. These rectangles are
	/// again divided into not overlapping rectangles, which were
	/// solved by a "basic case" algorithm.
	/// </summary>
	internal class GOS : MOS
	{
		private KGS graph;
		private KOS firstList;
		private KOS secondList;

		public GOS()
		{

		}
		public virtual void R(KGS kgs, KOS first, KOS second)
		{
			graph = kgs;
			firstList = first;
			this.secondList = second;
			S();
		}
		public virtual void S()
		{
			QSC ec = graph.J();
			while (ec.O)
			{
				S(S(ec.FE()));
				ec.G();
			}
		}
		private void S(MBE rectangles)
		{
			int size = rectangles.Count;
			int changed = 0;
			// Tries P(), moving the BE() element to the back on failure; stops after size straight
			// failures, one full turn with no merge, and restarts the count after each merge,
			// which shrinks the list by two.
			while (changed < size)
			{
				if (!P(rectangles))
				{
					rectangles.M(rectangles.BE());
					++changed;
				}
				else
				{
					changed = 0;
					size = rectangles.Count;
				}
			}
		}
		private MBE S(ZSC candidates)
		{
			MBE rectangles = new MBE();
			YBE ec = candidates.S();
			while (ec.O)
			{
				ABE e = ec.PE;
				// Edges with V() of 2 make no rectangle; 4 makes two, 3 and 1 one each, and the
				// edge type picks which list supplies the vertical and horizontal segment.
				if (graph.V(e) != 2)
				{
					KOS twinsV, twinsH;
					if (graph.SE(e) == SGS.bda || graph.SE(e) == SGS.bdc)
					{
						twinsV = secondList;
						twinsH = firstList;
					}
					else
					{
						twinsV = firstList;
						twinsH = secondList;
					}
					WOS uH = twinsH.S(e);
					KSE srcH = e.O;
					MWS lD = new MWS(uH);
					WOS tw = twinsV.S(srcH);
					MWS lU = new MWS(tw);
					SWS rect;
					switch (graph.V(e))
					{
						case 4:
							SGS type = graph.SE(e).V();
							rect = new SWS(lD, lU, 1, type, 2);
							rectangles.M(rect);
							rect = new SWS(lU, lD, 1, graph.SE(e), 2);
							rectangles.M(rect);
							break;
						case 3:
							rect = new SWS(lU, lD, 1, graph.SE(e), 2);
							rectangles.M(rect);
							break;
						case 1:
							rect = new SWS(lU, lD, 0, graph.SE(e), 2);
							rectangles.M(rect);
							break;
						default:
							System.Console.Error.WriteLine("Impossible Angle !");
							break;
					}
				}
				ec.G();
			}
			return rectangles;
		}
		public virtual bool P(MBE rectangles)
		{
			if (rectangles.Count >= 4)
			{
				QEE a = rectangles.TE;
				SWS first = (SWS) a.K;
				a = a.R();
				SWS second = (SWS) a.K;
				a = a.R();
				SWS third = (SWS) a.K;
				a = a.R();
				SWS fourth = (SWS) a.K;

				// Merges only when the fourth rectangle has R() 1 and the second and third 0; the
				// new rectangle spans the fourth's F() line to the second's P() line.
				if (fourth.R() != 1 || third.R() != 0 || second.R() != 0)
				{
					return false;
				}

				rectangles.NE();
				rectangles.NE();
				rectangles.NE();
				rectangles.NE();
				SWS tNew = new SWS(fourth.F(), second.P(), 0, second.T(), 2);
				rectangles.M(tNew);
				rectangles.M(first);

				MWS fourthLine = fourth.F();
				MWS firstLine = first.P();
				// The fourth's type flag chooses the list and the order of the two lines; a
				// consistency error still returns true.
				if (fourth.T().P(SGS.bdd))
				{
					MWS.S(firstList, fourthLine, firstLine, 1);
				}
				else if (fourth.T().P(SGS.bdb))
				{
					MWS.S(firstList, firstLine, fourthLine, 1);
				}
				else if (fourth.T().P(SGS.bdc))
				{
					MWS.S(secondList, firstLine, fourthLine, 1);
				}
				else if (fourth.T().P(SGS.bda))
				{
					MWS.S(secondList, fourthLine, firstLine, 1);
				}
				else
				{
					HDC.T("Consistency Error in rect decomp.");
				}
				return true;
			}
			return false;
		}

	}
}
