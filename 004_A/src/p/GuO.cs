/*
 * Holds the state of one run: a graph, a bounds object, a step count, a weight and a random
 * source. It also records a We.s() reading at construction, and a() reports the time elapsed since
 * then as the difference of two readings.
 */
namespace p
{
	internal sealed class GuO
	{
		private kP random;

		private long startTime;

		private Gut graph;

		private GQu bounds;

		private int stepCount;

		private double weight;

		internal GuO(Gut graph, GQu bounds, bool deterministic)
		{
			this.graph = graph;
			this.bounds = bounds;
			this.startTime = We.s();
			// With deterministic set, the generator gets the fixed seed 1337, so repeated runs
			// draw the same sequence; otherwise kP is built without a seed argument.
			if (deterministic)
			{
				this.random = new kP(1337L);
				return;
			}
			this.random = new kP();
		}

		internal GQu t()
		{
			return this.bounds;
		}

		public long f()
		{
			return this.startTime;
		}

		public double h()
		{
			return this.weight;
		}

		internal void Wf(double value)
		{
			this.weight = value;
		}

		public Gce d()
		{
			return this.graph;
		}

		internal void Wf(Gut value)
		{
			this.graph = value;
		}

		public int c()
		{
			return this.stepCount;
		}

		internal void Wf(int value)
		{
			this.stepCount = value;
		}

		public kP j()
		{
			return this.random;
		}

		public long a()
		{
			return We.s() - this.startTime;
		}

		internal Gut x()
		{
			return this.graph;
		}

		public double b()
		{
			return this.bounds.y();
		}

		public double i()
		{
			return this.bounds.q();
		}
	}
}
