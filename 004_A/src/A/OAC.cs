namespace A
{
	/// <summary>
	/// U, R, L and H are read-only doubles; S and D each take two doubles.
	/// </summary>
	public interface OAC
	{
		double U { get; }
		double R { get; }
		double L { get; }
		double H { get; }
		void S(double G, double M);
		void D(double G, double M);
	}
}
