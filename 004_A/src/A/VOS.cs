namespace A
{
	/// <summary>
	/// Records for an "eight case" information about the dependencies
	/// </summary>
	internal class VOS
	{
		protected internal WOS wosA;
		protected internal WOS wosB;
		protected double len;

		public VOS(WOS u1, WOS u2, double len)
		{
			this.wosA = u1;
			this.wosB = u2;
			this.len = len;
		}
		virtual public WOS P()
		{
			return wosA;
		}
		virtual public WOS L()
		{
			return wosB;
		}
		virtual public double S()
		{
			return len;
		}
	}
}
