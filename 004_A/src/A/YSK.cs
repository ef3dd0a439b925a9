namespace A
{
	/// <summary>
	/// Public contract of four read-only double properties and two void methods that each take two
	/// doubles.
	/// </summary>
	public interface YSK
	{
		double O
		{
			get;
		}
		double F
		{
			get;
		}
		double S
		{
			get;
		}
		double T
		{
			get;
		}
		void L(double K, double Z);
		void H(double K, double Z);
	}
}
