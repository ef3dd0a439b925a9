/*
 * Raises upper bounds on cyclic groups of paired edges: in a group whose positive-supply edges
 * form four intervals, each partner inside them gets upper bound 10000. Calculate expects
 * successor, predecessor, supplies, edgePairs and groups to be filled, and intervalStarts and
 * intervalEnds to have 2 rows of at least 4. Statistics holds counters and a timer text for
 * GetStatistics.
 */
using System;

namespace p
{
	internal sealed class GlG : Gke
	{
		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		private int[] lowerBounds;

		private int[] upperBounds;

		private int[] flows;

		private int[] costs;

		private int[] supplies;

		private GkA[] edgePairs;

		private int nodeCount;

		private int edgeCount;

		private GlG.Statistics statistics;

		private kZ residualGraph;

		private WQ resultMap;

		private WX nodes;

		private WX groups;

		private GZ[] successor;

		private GZ[] predecessor;

		private GZ[][] intervalStarts;

		private GZ[][] intervalEnds;

		public GlG()
		{
			this.statistics = new GlG.Statistics();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetStatistics()
		{
			return this.statistics.ToString();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetResultMap(WQ dM)
		{
			this.resultMap = dM;
		}

		public void Calculate()
		{
			for (int i = 0; i < this.groups.get_Count(); i++)
			{
				WX wX = (WX)this.groups.H(i);
				if (wX.get_Count() == 0)
				{
					continue;
				}
				GkA gkA = (GkA)wX.H(0);
				GZ gZ = gkA.d().e;
				GZ start = null;
				GZ found = null;
				int steps = 0;
				// Follows successor from the group's first edge until a positive-supply edge has
				// been seen and the current edge's partner also has positive supply; if group size
				// plus 3 steps pass without that, the group is skipped.
				do
				{
					if (this.supplies[gZ.B] > 0)
					{
						found = gZ;
					}
					if (found != null && this.supplies[this.GetPartner(gZ).B] > 0)
					{
						start = this.GetPartner(gZ);
					}
					gZ = this.successor[gZ.B];
					steps++;
				}
				while (start == null && steps < wX.get_Count() + 3);
				if (start == null)
				{
					continue;
				}
				int num = 0;
				this.intervalStarts[0][0] = start;
				this.intervalEnds[0][0] = start;
				// Walking backward from start on side 0, a positive-supply edge extends the
				// current interval and a positive-supply partner opens a new interval on side 1;
				// on side 1 the roles swap. num rises only on a switch back to side 0, so it
				// indexes the newest side-0 interval and a fifth one throws.
				int side = 0;
				gZ = this.predecessor[start.B];
				while (gZ != start)
				{
					GZ gZ2;
					GZ gZ3;
					if (side != 0)
					{
						gZ3 = gZ;
						gZ2 = this.GetPartner(gZ);
					}
					else
					{
						gZ2 = gZ;
						gZ3 = this.GetPartner(gZ);
					}
					if (this.supplies[gZ2.B] > 0)
					{
						this.intervalEnds[side][num] = gZ2;
					}
					if (this.supplies[gZ3.B] > 0)
					{
						num += side;
						if (num > 3)
						{
							throw new Exception("Too many intervals !!!!");
						}
						side = 1 - side;
						this.intervalStarts[side][num] = gZ3;
						this.intervalEnds[side][num] = gZ3;
					}
					gZ = this.predecessor[gZ.B];
				}
				if (num != 3)
				{
					continue;
				}
				// Each walk stops at the edge that closes its interval, so that edge's partner
				// keeps its bound.
				for (int j = 0; j < 4; j++)
				{
					GZ gZ4 = this.intervalStarts[0][j];
					while (gZ4 != this.intervalEnds[0][j])
					{
						this.upperBounds[this.GetPartner(gZ4).B] = 10000;
						gZ4 = this.predecessor[gZ4.B];
					}
					GZ gZ5 = this.intervalEnds[1][j];
					while (gZ5 != this.intervalStarts[1][j])
					{
						this.upperBounds[this.GetPartner(gZ5).B] = 10000;
						gZ5 = this.successor[gZ5.B];
					}
				}
			}
		}

		/// <summary>
		/// If edge is neither of the pair stored at edge.B, array[0] is returned.
		/// </summary>
		private GZ GetPartner(GZ edge)
		{
			GZ[] array = this.edgePairs[edge.B].a();
			if (array[0] != edge)
			{
				return array[0];
			}
			return array[1];
		}

		private sealed class Statistics
		{
			private string time;

			private GM timer;

			internal int Augmentations;

			internal int ExtractMins;

			internal Statistics()
			{
				this.timer = new GM();
			}

			public void Reset()
			{
				this.Augmentations = 0;
				this.ExtractMins = 0;
				this.time = "0";
				this.timer.L();
				this.timer.B();
			}

			public void StopTime()
			{
				this.time = this.timer + "";
			}

			public override string ToString()
			{
				return string.Concat(new object[]
				{
					"\nMinCostFlow-Statistics:\n   Time: ",
					this.time,
					"\n   Augmentations : ",
					this.Augmentations,
					"\n   ExtractMins: ",
					this.ExtractMins
				});
			}
		}
	}
}
