/*
 * Holds the state of one run: the Ngv source and NgJ settings passed in, a start time read from
 * AM.v() at construction, an IU generator, and a count and a value that callers set through the AR
 * overloads. When deterministic is true the generator is built with 1337L, so runs draw the same
 * sequence; otherwise IU's parameterless constructor is used. a() gives the time passed since
 * construction, and b() and i() read straight through to the settings.
 */
namespace K
{
	internal sealed class NgC
	{
		private IU random;
		private long startTime;
		private Ngv source;
		private NgJ settings;
		private int count;
		private double value;
		internal NgC(Ngv source, NgJ settings, bool deterministic)
		{
			this.source = source;
			this.settings = settings;
			this.startTime = AM.v();
			if (deterministic)
			{
				this.random = new IU(1337L);
				return;
			}

			this.random = new IU();
		}
		internal NgJ G()
		{
			return settings;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public long f()
		{
			return this.startTime;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double h()
		{
			return this.value;
		}
		internal void AR(double value)
		{
			this.value = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public NAN d()
		{
			return this.source;
		}
		internal void AR(Ngv source)
		{
			this.source = source;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int c()
		{
			return this.count;
		}
		internal void AR(int count)
		{
			this.count = count;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public IU j()
		{
			return this.random;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public long a()
		{
			return AM.v() - startTime;
		}
		internal Ngv P()
		{
			return source;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return settings.y();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double i()
		{
			return settings.q();
		}
	}
}
