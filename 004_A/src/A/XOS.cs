namespace A
{
	/// <summary>
	/// Represents the four types of conflict solution.
	/// </summary>
	internal class XOS
	{
		private WOS first, second;
		private KOS constraints;

		/// <summary>
		/// Constructor: pref means the constraint added to the specific constraint list
		/// </summary>
		/// <param name="a"> one dependend segment </param>
		/// <param name="b"> the other segment </param>
		/// <param name="cl"> preference constraint list </param>
		public XOS(WOS a, WOS b, KOS cl)
		{
			first = a;
			second = b;
			constraints = cl;
		}

		/// <summary>
		/// Adds the constraint that orders the first segment before the second in the chosen list.
		/// </summary>
		public virtual void S()
		{
			constraints.L(first, second);
		}
		virtual public bool T()
		{
			return first.P();
		}
		virtual public WOS P()
		{
			return first;
		}
		virtual public WOS L()
		{
			return second;
		}
		public override string ToString()
		{
			return first + " -> " + second;
		}
	}
}
