/*
 * Holds the state of one run over a graph: its parameters, round number, last quality value,
 * random source and a start reading from RO.H() that GetElapsedTime measures against.
 */
namespace b
{
		internal sealed class YbG
		{
			internal YbG(Ybk graph, YbV parameters, bool deterministic)
			{
				this.graph = graph;
				this.parameters = parameters;
				this.startTime = RO.H();
				// deterministic picks an fU constructed with 1337; otherwise the parameterless
				// constructor is used.
				if (!deterministic)
				{
					this.random = new fU();
					return;
				}
				this.random = new fU(1337L);
			}

			internal YbV GetParameters()
			{
				return this.parameters;
			}

			public long GetStartTime()
			{
				return this.startTime;
			}

			public double GetQuality()
			{
				return this.quality;
			}

			internal void SetQuality(double quality)
			{
				this.quality = quality;
			}

			public YLh GetGraph()
			{
				return this.graph;
			}

			internal void SetGraph(Ybk graph)
			{
				this.graph = graph;
			}

			public int GetRound()
			{
				return this.round;
			}

			internal void SetRound(int round)
			{
				this.round = round;
			}

			public fU GetRandom()
			{
				return this.random;
			}

			/// <summary>
			/// Difference between a new RO.H() reading and the one taken in the constructor.
			/// </summary>
			public long GetElapsedTime()
			{
				return RO.H() - this.startTime;
			}

			internal Ybk GetLayoutGraph()
			{
				return this.graph;
			}

			public double GetFirstWeight()
			{
				return this.parameters.y();
			}

			public double GetSecondWeight()
			{
				return this.parameters.q();
			}

			private fU random;

			private long startTime;

			private Ybk graph;

			private YbV parameters;

			private int round;

			private double quality;
		}
}
