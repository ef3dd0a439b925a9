namespace A
{
	/// <summary>
	/// Public contract that re-declares Equals and GetHashCode with new, plus S, T and L.
	/// </summary>
	public interface XUZ
	{
		new bool Equals(object o);
		object S
		{
			get;
		}
		object T
		{
			get;
		}
		new int GetHashCode();
		object L(object K);
	}
}
