namespace A
{
	/// <summary>
	/// Public contract of seven members, in which L and H are settable JH properties.
	/// </summary>
	public interface VFK
	{
		int U();
		JH O(int K);
		void F(int K, double Z, double I);
		void S(double K, double Z);
		void T();
		JH L
		{
			get;
			set;
		}
		JH H
		{
			get;
			set;
		}

	}
}
