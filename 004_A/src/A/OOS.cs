/*
 * Compacts the two constraint lists alternately and stops once the total edge length no longer
 * falls. R() creates an FOS, whose constructor links segment ends, then alternates S() on the
 * second list and the first. S() sweeps the segments' start and end events in sorted order,
 * keeping active segments in a YOS. It constrains each newly started segment against its nearest
 * active neighbours, then runs the compaction the mode selects.
 */
namespace A
{
	/// <summary>
	/// Algorithm which compacts both directions alternately until the total
	/// edge length does not decrease any more.
	/// </summary>
	internal class OOS : AOS
	{
		public const int bcc = 0;
		public const int P = 1;
		public const int L = 2;
		/// <summary>
		/// Values 0, 1 and 2 select EGS, QOS or BGS at the end of S(graph, list, type); the default
		/// 1 picks QOS, and any other value skips compaction.
		/// </summary>
		private int compactionMode = 1;

		public OOS()
		{
		}
		virtual public int S()
		{
			return compactionMode;
		}
		virtual public void S(int mode)
		{
			compactionMode = mode;
		}
		public virtual void R(KGS kgs, KOS cl1, KOS cl2)
		{
			FOS allPairPath = new FOS(cl1, cl2);
			allPairPath.S(kgs);
			int min = int.MaxValue;
			int dir = 0;
			int oldDir = 1;

			int value = 0;
			bool start = true;
			QX cursor = QX.EE(kgs.Q());

			// Loops until no improvements are possible
			while (start)
			{
				cursor.O();
				HDC.T(this, "New Iteration: " + oldDir);
				start = false;
				// The first pass compacts cl2 with bdc, then passes alternate. min takes each
				// pass's total, so looping continues only if a pass beat the one before: totals
				// 100, 90, 90 stop after the third pass.
				switch (oldDir)
				{
					case 1:
						dir = 0;
						S(kgs, cl2, SGS.bdc);
						value = FOS.S(kgs, cl1, cl2);
						if (value < min)
						{
							start = true;
						}
						min = value;
						break;
					case 0:
						dir = 1;
						S(kgs, cl1, SGS.bdb);
						value = FOS.S(kgs, cl1, cl2);
						if (value < min)
						{
							start = true;
						}
						min = value;
						break;
				}

				oldDir = dir;
				HDC.T(this, "Total Edge Length: " + value);
			}
		}
		public virtual void S(KGS graph, KOS list, SGS type)
		{
			list.P();
			// Priority contains all segments
			MBE priority = this.S(list.S());
			// Compaction process
			JU strongsIt = priority.JE();
			OOS.HOS strong;
			OOS.YOS strongsArr = new OOS.YOS(list);
			while (strongsIt.O)
			{
				strong = (OOS.HOS) strongsIt.SE;
				WOS u;
				WOS[] twins;
				WOS t1, t2;
				switch (strong.P())
				{
					case 0:
						// "START" of a segment
						u = strong.L();
						twins = strongsArr.P(u);
						t1 = twins[0];
						t2 = twins[1];
						// Neighbours at the same position or already joined at a common end by an
						// edge get no constraint; otherwise list.S records the pair with the
						// lower-positioned segment first.
						if (t1 != null && t1.Q() != u.Q() && !S(graph, t1, u))
						{
							list.S(t1, u, 1);
						}
						if (t2 != null && u.Q() != t2.Q() && !S(graph, u, t2))
						{
							list.S(u, t2, 1);
						}
						break;
					// An end event only drops its segment from the active set.
					case 1:
						// "END" of segment
						strongsArr.S(strong.L());
						break;
				}
				strongsIt.G();
			}

			switch (compactionMode)
			{
				case 0:
					EGS eCompaction = new EGS();
					eCompaction.S(list);
					return;
				case 1:
					QOS flowCompaction = new QOS();
					flowCompaction.S(list);
					return;
				case 2:
					BGS bCompaction = new BGS();
					bCompaction.S(true);
					bCompaction.S(list);
					return;
			}
		}

		/// <summary>
		/// Computes a priority queue of Strongs. It sorts the start and end
		/// tuples of the segments by their positions.
		/// </summary>
		/// <param name="segments"> segment iterator </param>
		/// <returns> priority queue of strongs </returns>
		protected virtual MBE S(JU segments)
		{
			MBE priority = new MBE();
			while (segments.O)
			{
				WOS seg = (WOS) segments.SE;

				// Events sit at the position of the segment's first or second end, type 0 for
				// start and 1 for end.
				OOS.HOS start = new OOS.HOS(seg.I().Q(), 0, seg);
				OOS.HOS end = new OOS.HOS(seg.T().Q(), 1, seg);
				priority.M(start);
				priority.M(end);

				segments.G();
			}
			priority.XE(new OOS.UOS(this));
			return priority;
		}

		/// <summary>
		/// Returns whether the two segments meet at a common end and are
		/// connected by an edge.
		/// </summary>
		/// <param name="kgs"> global DG </param>
		/// <param name="twin1"> segment of this direction </param>
		/// <param name="twin2"> segment of other direction </param>
		protected static bool S(KGS kgs, WOS twin1, WOS twin2)
		{
			if (twin1.T() == twin2.I())
			{
				// Only a shared end in either order qualifies; then an edge lookup OE from one
				// segment's Z() node to the other's R() node decides.
				ABE emptyEdges = twin1.Z().OE(twin2.R());
				return !(emptyEdges == null);
			}
			else if (twin2.T() == twin1.I())
			{
				ABE emptyEdges = twin2.Z().OE(twin1.R());
				return !(emptyEdges == null);
			}
			return false;
		}
		internal class HOS
		{
			private double position;
			private int type;
			private WOS segment;
			public HOS(double position, int type, WOS segment)
			{
				this.segment = segment;
				this.position = position;
				this.type = type;
			}
			virtual public double S()
			{
				return position;
			}
			virtual public int P()
			{
				return type;
			}
			virtual public WOS L()
			{
				return segment;
			}
			public override string ToString()
			{
				if (type == 0)
				{
					return "S: " + position + " " + segment;
				}
				else if (type == 1)
				{
					return "E: " + position + " " + segment;
				}
				return null;
			}
		}
		public class UOS : System.Collections.IComparer
		{
			private readonly OOS outer;
			internal UOS(OOS outer)
			{
				this.outer = outer;
			}
			public virtual int Compare(object o1, object o2)
			{
				OOS.HOS a = (OOS.HOS) o1;
				OOS.HOS b = (OOS.HOS) o2;
				// Orders by position, then starts before ends, then by segment position; at
				// position 5 a start precedes an end, so touching segments overlap in the sweep
				// and can be constrained.
				if (a.S() < b.S())
				{
					return -1;
				}
				else if (a.S() > b.S())
				{
					return 1;
				}
				else
				{
					if (a.P() == 0 && b.P() == 1)
					{
						return -1;
					}
					else if (a.P() == 1 && b.P() == 0)
					{
						return 1;
					}
					else
					{
						if (a.L().Q() < b.L().Q())
						{
							return -1;
						}
						else if (a.L().Q() > b.L().Q())
						{
							return 1;
						}
					}
				}

				return 0;
			}
		}
		internal class YOS
		{
			internal KOS constraints;
			internal MBE activeSegments;

			internal YOS(KOS constraints)
			{
				activeSegments = new MBE();
				this.constraints = constraints;
			}
			// "Negative" neighbours
			public virtual WOS[] P(WOS segment)
			{
				WOS[] twinsPred = new WOS[2];
				twinsPred[0] = null;
				twinsPred[1] = null;
				QEE cell = activeSegments.LE;
				QEE tPred = null;
				// Walks past active segments positioned below the new one, inserts it at the stop
				// cell and returns the last skipped and the stop segment; with active 2, 5, 9 and
				// new 6 it returns 5 and 9, and an equal position becomes the successor.
				while (cell != null)
				{
					WOS current = (WOS) activeSegments.AE(cell);
					if (current.Q() < segment.Q())
					{
						tPred = cell;
						cell = activeSegments.RE(cell);
					}
					else
					{
						break;
					}
				}
				activeSegments.J(segment, cell);
				if (tPred != null)
				{
					twinsPred[0] = (WOS) activeSegments.AE(tPred);
				}
				if (cell != null)
				{
					twinsPred[1] = (WOS) activeSegments.AE(cell);
				}
				return twinsPred;
			}
			public virtual void S(WOS segment)
			{
				activeSegments.Remove(segment);
			}
		}

		internal static class JOS
		{
			public const int S = 0;
			public const int P = 1;
		}
	}
}
