namespace A
{
	/// <summary>
	/// G builds an SZ from an OAC and four doubles.
	/// </summary>
	public interface OOC
	{
		SZ G(OAC G, double M, double I, double P, double U);
	}
}
