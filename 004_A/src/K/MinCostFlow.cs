/*
 * Holds the working state of a min-cost flow run: per-node supply, demand, cost and potential
 * arrays, arc and edge tables, and a statistics record. The record counts augmentations and
 * extract-min steps and keeps the elapsed time as text, which StatisticsReport formats.
 */
namespace k
{
	/// <summary>
	/// MinCostFlow algorithm.
	/// </summary>
	internal sealed class MinCostFlow : clc
	{
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private int[] supply;
		private int[] demand;
		private int[] cost;
		private int[] potential;
		private int[] minPath;
		private cll[] arcs;
		private int arcCount;
		private int nodeCount;
		private MinCostFlow.Statistics statistics;
		private yO solver;
		private He nodeMap;
		private Xc nodeData;
		private Xc edgeData;
		private Hd[] pred;
		private Hd[] order;
		private Hd[][] inEdges;
		private Hd[][] outEdges;

		public MinCostFlow()
		{
			statistics = new MinCostFlow.Statistics();
		}

		public string StatisticsReport
		{
			get { return statistics.ToString(); }
		}

		public He NodeMap
		{
			set { this.nodeMap = value; }
		}

		private sealed class Statistics
		{
			/// <summary>
			/// Stays null until reset or record runs, so a report made before either shows an empty
			/// time.
			/// </summary>
			private string time;
			private HX timer;
			internal int augmentations;
			internal int extractMins;

			internal Statistics()
			{
				timer = new HX();
			}

			/// <summary>
			/// Zeroes both counters and sets the time to "0" before the timer's u and Q calls, so
			/// the report shows 0 until record is called again.
			/// </summary>
			public void reset()
			{
				augmentations = 0;
				extractMins = 0;
				time = "0";
				timer.u();
				timer.Q();
			}

			public void record()
			{
				// Replaces the stored time with the timer's text; the counters are not touched.
				time = timer.ToString();
			}

			public override string ToString()
			{
				string st = "\nMinCostFlow-Statistics:\n" +
						"   Time: " + time + "\n" +
						"   Augmentations : " + augmentations + "\n" +
						"   ExtractMins: " + extractMins;
				return st;
			}
		}
	}
}
